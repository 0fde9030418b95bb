// Stands in for the DirectShow enumerations (strmif.h, axextend.idl, vmr9.h, xprtdefs.h) of DirectShowLib.
using System;

namespace DirectShowLib
{
    public enum FilterState { Stopped = 0, Paused = 1, Running = 2 }

    public enum PinDirection { Input = 0, Output = 1 }

    [Flags]
    public enum AMRenderExFlags { None = 0, RenderToExistingRenderers = 1 }

    [Flags]
    public enum NotifyFlags { None = 0, NoNotify = 1 }

    public enum EventCode
    {
        None = 0, Complete = 1, UserAbort = 2, ErrorAbort = 3, Time = 4, Repaint = 5, StErrStopped = 6, StErrStPlaying = 7,
        ErrorStPlaying = 8, PaletteChanged = 9, VideoSizeChanged = 0x0A, QualityChange = 0x0B, ShuttingDown = 0x0C,
        ClockChanged = 0x0D, Paused = 0x0E, OpeningFile = 0x10, BufferingData = 0x11, FullScreenLost = 0x12, Activate = 0x13,
        NeedRestart = 0x14, WindowDestroyed = 0x15, DisplayChanged = 0x16, Starvation = 0x17, OleEvent = 0x18,
        NotifyWindow = 0x19, StreamControlStopped = 0x1A, StreamControlStarted = 0x1B, EndOfSegment = 0x1C,
        SegmentStarted = 0x1D, LengthChanged = 0x1E, DeviceLost = 0x1F, StepComplete = 0x24, GraphChanged = 0x50,
        ClockUnset = 0x51, VMRRenderDeviceSet = 0x53, VMRSurfaceFlipped = 0x54, VMRReconnectionFailed = 0x55
    }

    [Flags]
    public enum AMSeekingSeekingCapabilities
    {
        None = 0, CanSeekAbsolute = 0x001, CanSeekForwards = 0x002, CanSeekBackwards = 0x004, CanGetCurrentPos = 0x008,
        CanGetStopPos = 0x010, CanGetDuration = 0x020, CanPlayBackwards = 0x040, CanDoSegments = 0x080, Source = 0x100
    }

    [Flags]
    public enum AMSeekingSeekingFlags
    {
        NoPositioning = 0x00, AbsolutePositioning = 0x01, RelativePositioning = 0x02, IncrementalPositioning = 0x03,
        PositioningBitsMask = 0x03, SeekToKeyFrame = 0x04, ReturnTime = 0x08, Segment = 0x10, NoFlush = 0x20
    }

    public enum OABool { False = 0, True = -1 }

    [Flags]
    public enum WindowStyle
    {
        Overlapped = 0x00000000, Popup = unchecked((int)0x80000000), Child = 0x40000000, Minimize = 0x20000000,
        Visible = 0x10000000, Disabled = 0x08000000, ClipSiblings = 0x04000000, ClipChildren = 0x02000000,
        Maximize = 0x01000000, Caption = 0x00C00000, Border = 0x00800000, DlgFrame = 0x00400000, VScroll = 0x00200000,
        HScroll = 0x00100000, SysMenu = 0x00080000, ThickFrame = 0x00040000, Group = 0x00020000, TabStop = 0x00010000,
        MinimizeBox = 0x00020000, MaximizeBox = 0x00010000
    }

    [Flags]
    public enum WindowStyleEx
    {
        None = 0, DlgModalFrame = 0x00000001, NoParentNotify = 0x00000004, Topmost = 0x00000008, AcceptFiles = 0x00000010,
        Transparent = 0x00000020, ToolWindow = 0x00000080, WindowEdge = 0x00000100, ClientEdge = 0x00000200,
        AppWindow = 0x00040000, Layered = 0x00080000
    }

    public enum WindowState { Hide = 0, Normal = 1, ShowMinimized = 2, ShowMaximized = 3, ShowNoActivate = 4, Show = 5, Minimize = 6, ShowMinNoActive = 7, ShowNA = 8, Restore = 9 }

    [Flags]
    public enum AMFileSinkFlags { None = 0, OverWrite = 1 }

    public enum InterleavingMode { None = 0, Capture = 1, Full = 2, NoneBuffered = 3 }

    public enum VfwCompressDialogs { Config = 1, About = 2, QueryConfig = 4, QueryAbout = 8 }

    [Flags]
    public enum CompressionCaps { None = 0, CanQuality = 1, CanCrunch = 2, CanKeyFrame = 4, CanBFrame = 8, CanWindow = 0x10 }

    public enum DVEncoderVideoFormat { NTSC = 2000, PAL = 2001 }

    public enum DVEncoderFormat { DVSD = 2007, DVHD = 2008, DVSL = 2009, DV25 = 2010, DV50 = 2011 }

    public enum DVEncoderResolution { r720x480 = 2012, r360x240 = 2013, r180x120 = 2014, r88x60 = 2015 }

    [Flags]
    public enum KSPropertySupport { Get = 1, Set = 2 }

    [Flags]
    public enum AMFilterMiscFlags { None = 0, IsRenderer = 1, IsSource = 2 }

    [Flags]
    public enum AMTunerModeType { Default = 0, TV = 1, FMRadio = 2, AMRadio = 4, Dss = 8, DTV = 0x10 }

    public enum AMTunerSubChannel { NoTune = -2, Default = -1 }

    public enum AMTunerSignalStrength { HasNoSignalStrength = -1, NoSignal = 0, SignalPresent = 1 }

    [Flags]
    public enum AMTunerEventType { None = 0, Changed = 1 }

    public enum TunerInputType { Cable = 0, Antenna = 1 }

    [Flags]
    public enum TVAudioMode
    {
        None = 0, Mono = 0x0001, Stereo = 0x0002, LangA = 0x0010, LangB = 0x0020, LangC = 0x0040,
        PresetStereo = 0x0200, PresetLangA = 0x1000, PresetLangB = 0x2000, PresetLangC = 0x4000
    }

    [Flags]
    public enum AnalogVideoStandard
    {
        None = 0, NTSC_M = 0x1, NTSC_M_J = 0x2, NTSC_433 = 0x4, PAL_B = 0x10, PAL_D = 0x20, PAL_G = 0x40, PAL_H = 0x80,
        PAL_I = 0x100, PAL_M = 0x200, PAL_N = 0x400, PAL_60 = 0x800, SECAM_B = 0x1000, SECAM_D = 0x2000, SECAM_G = 0x4000,
        SECAM_H = 0x8000, SECAM_K = 0x10000, SECAM_K1 = 0x20000, SECAM_L = 0x40000, SECAM_L1 = 0x80000, PAL_N_COMBO = 0x100000,
        NTSCMask = 0x7, PALMask = 0x100FF0, SECAMMask = 0xFF000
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
    public enum VMR9AlphaBitmapFlags { None = 0, Disable = 1, hDC = 2, EntireDDS = 4, SrcColorKey = 8, SrcRect = 0x10, FilterMode = 0x20 }

    public enum VMR9AspectRatioMode { None = 0, LetterBox = 1 }

    [Flags]
    public enum VMR9Mode { None = 0, Windowed = 1, Windowless = 2, Renderless = 4 }

    [Flags]
    public enum VMR9RenderPrefs { None = 0, DoNotRenderBorder = 1, Mask = 1 }

    [Flags]
    public enum VMR9MixerPrefs
    {
        None = 0, NoDecimation = 0x1, DecimateOutput = 0x2, ARAdjustXorY = 0x4, NonSquareMixing = 0x8,
        BiLinearFiltering = 0x10, PointFiltering = 0x20, RenderTargetRGB = 0x100, RenderTargetYUV = 0x1000
    }

    public enum VMR9SampleFormat
    {
        None = 0, ProgressiveFrame = 2, FieldInterleavedEvenFirst = 3, FieldInterleavedOddFirst = 4, FieldSingleEven = 5, FieldSingleOdd = 6
    }

    [Flags]
    public enum VMR9DeinterlaceTech
    {
        Unknown = 0, BOBLineReplicate = 0x1, BOBVerticalStretch = 0x2, MedianFiltering = 0x4, EdgeFiltering = 0x10,
        FieldAdaptive = 0x20, PixelAdaptive = 0x40, MotionVectorSteered = 0x80
    }

    [Flags]
    public enum VMR9DeinterlacePrefs { None = 0, NextBest = 1, BOB = 2, Weave = 4, Mask = 7 }
}
