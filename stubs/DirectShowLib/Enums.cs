// Stands in for the DirectShow enumerations (strmif.h, axextend.idl, vmr9.h, xprtdefs.h) of DirectShowLib.
using System;

namespace DirectShowLib
{
    public enum FilterState { Stopped = 0, Paused = 1, Running = 2 }

    public enum PinDirection { Input = 0, Output = 1 }

    /// <summary>
    /// Only three event codes exist here, where DirectShowLib defines many, so code naming any
    /// other event, such as an error abort or device loss, will not build.
    /// </summary>
    public enum EventCode
    {
        None = 0, Complete = 1, UserAbort = 2
    }

    public enum OABool { False = 0, True = -1 }

    [Flags]
    public enum WindowStyle
    {
        Overlapped = 0x00000000, Child = 0x40000000, ClipSiblings = 0x04000000, ClipChildren = 0x02000000,
        Caption = 0x00C00000, SysMenu = 0x00080000, ThickFrame = 0x00040000
    }

    [Flags]
    public enum AMTunerModeType { Default = 0, TV = 1, FMRadio = 2, AMRadio = 4, Dss = 8 }

    /// <summary>
    /// Only Default is defined, while DirectShowLib also has NoTune.
    /// </summary>
    public enum AMTunerSubChannel { Default = -1 }

    public enum AMTunerSignalStrength { NoSignal = 0, SignalPresent = 1 }

    public enum TunerInputType { Cable = 0, Antenna = 1 }

    [Flags]
    public enum AnalogVideoStandard
    {
        None = 0, NTSC_M = 0x1, NTSC_M_J = 0x2, NTSC_433 = 0x4, PAL_B = 0x10, PAL_D = 0x20, PAL_G = 0x40, PAL_H = 0x80,
        PAL_I = 0x100, PAL_M = 0x200, PAL_N = 0x400, PAL_60 = 0x800, SECAM_B = 0x1000, SECAM_D = 0x2000,
        SECAM_G = 0x4000, SECAM_H = 0x8000, SECAM_K = 0x10000, SECAM_K1 = 0x20000, SECAM_L = 0x40000,
        SECAM_L1 = 0x80000, PAL_N_COMBO = 0x100000
    }

    public enum PhysicalConnectorType
    {
        Video_Tuner = 1, Video_Composite, Video_SVideo, Video_RGB, Video_YRYBY, Video_SerialDigital, Video_ParallelDigital,
        Video_SCSI, Video_AUX, Video_1394, Video_USB, Video_VideoDecoder, Video_VideoEncoder, Video_SCART, Video_Black,
        Audio_Tuner = 0x1000, Audio_Line, Audio_Mic, Audio_AESDigital, Audio_SPDIFDigital, Audio_SCSI, Audio_AUX,
        Audio_1394, Audio_USB, Audio_AudioDecoder
    }

    public enum VideoProcAmpProperty
    {
        Brightness = 0, Contrast, Hue, Saturation, Sharpness, Gamma, ColorEnable, WhiteBalance, BacklightCompensation, Gain
    }

    [Flags]
    public enum VideoProcAmpFlags { None = 0, Auto = 1, Manual = 2 }

    public enum ExtTransportModes
    {
        ETM_PLAY = 4296, ETM_STOP = 4297, ETM_FREEZE = 4298, ETM_FF = 4300, ETM_REW = 4301, ETM_RECORD = 4302,
        ETM_STEP_FWD = 4304, ETM_RECORD_FREEZE = 4904, ETM_STEP_REV = 4905, ETM_PLAY_FASTEST_FWD = 5029,
        ETM_PLAY_SLOWEST_FWD = 5030, ETM_PLAY_FASTEST_REV = 5031, ETM_PLAY_SLOWEST_REV = 5032, ETM_REV_PLAY = 5035,
        ETM_PLAY_SLOW_FWD_6 = 5097, ETM_PLAY_SLOW_FWD_5, ETM_PLAY_SLOW_FWD_4, ETM_PLAY_SLOW_FWD_3, ETM_PLAY_SLOW_FWD_2,
        ETM_PLAY_SLOW_FWD_1, ETM_PLAY_FAST_FWD_1 = 5103, ETM_PLAY_FAST_FWD_2, ETM_PLAY_FAST_FWD_3, ETM_PLAY_FAST_FWD_4,
        ETM_PLAY_FAST_FWD_5, ETM_PLAY_FAST_FWD_6, ETM_PLAY_SLOW_REV_6 = 5109, ETM_PLAY_SLOW_REV_5, ETM_PLAY_SLOW_REV_4,
        ETM_PLAY_SLOW_REV_3, ETM_PLAY_SLOW_REV_2, ETM_PLAY_SLOW_REV_1, ETM_PLAY_FAST_REV_1 = 5115, ETM_PLAY_FAST_REV_2,
        ETM_PLAY_FAST_REV_3, ETM_PLAY_FAST_REV_4, ETM_PLAY_FAST_REV_5, ETM_PLAY_FAST_REV_6, ETM_REVERSE_FREEZE = 5121
    }

    [Flags]
    public enum VMR9AlphaBitmapFlags { None = 0, Disable = 1, EntireDDS = 4 }

    public enum VMR9AspectRatioMode { None = 0, LetterBox = 1 }

    /// <summary>
    /// The Windowed and Renderless modes of DirectShowLib are missing, so only windowless rendering
    /// can be named.
    /// </summary>
    [Flags]
    public enum VMR9Mode { None = 0, Windowless = 2 }

    public enum VMR9SampleFormat
    {
        None = 0, FieldInterleavedEvenFirst = 3
    }

    [Flags]
    public enum VMR9DeinterlaceTech
    {
        Unknown = 0, BOBLineReplicate = 0x1, BOBVerticalStretch = 0x2, MedianFiltering = 0x4, PixelAdaptive = 0x40
    }

    [Flags]
    public enum VMR9DeinterlacePrefs { None = 0, NextBest = 1 }
}
