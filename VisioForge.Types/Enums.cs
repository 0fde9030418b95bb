namespace VisioForge.Types
{
    public enum VFVideoCaptureMode
    {
        VideoPreview = 0,
        VideoCapture = 1,
        AudioPreview = 2,
        AudioCapture = 3,
        ScreenCapture = 4,
        ScreenPreview = 5,
        IPPreview = 6,
        IPCapture = 7,
        BDA_Preview = 8,
        BDA_Capture = 9,
        DecklinkSourcePreview = 11,
        DecklinkSourceCapture = 12,
        GraphWithCallback = 15,
        GraphWithoutCallback = 16,
        X_IAudioOutput = 17,
        X_IAudioOutputAndSmartTee = 18,
        Video_Preview = VideoPreview,
        Video_Capture = VideoCapture,
        Audio_Preview = AudioPreview,
        Audio_Capture = AudioCapture,
        Screen_Capture = ScreenCapture,
        Screen_Preview = ScreenPreview,
        IP_Preview = IPPreview,
        IP_Capture = IPCapture,
        View = VideoCapture,
        Preview = VideoPreview
    }

    public enum VFVideoCaptureStatus
    {
        // No graph is live: after construction and after Stop.
        Created = 0,
        Stopping = Created,
        started = Created,

        // A graph is live: branches that reach the running filters.
        Started = 1,
        Work = Started,
        Free = Started,
        vfcsRunning = Started,
        Running = Started,
        Stopped = Started
    }

    public enum VFVideoCaptureOutputFormat
    {
        AVI = 0,
        MKV = 1,
        WMV = 2,
        Custom = 3,
        MP3 = 4,
        WMA = 5,
        PCM_ACM = 6,
        DV = 7,
        FFMPEG = 8,
        WebM = 9,
        MPEG2 = 10,
        MP4 = 11,
        F_MOV = 12,
        F_FLV = 13,
        F_OGV = 14,
        FFMPEG_DLL = 15,
        MSDV = 16,
        DirectCapture_DV = 17,
        DirectCapture_MPEG = 18,
        F_AVI = AVI,
        F_MKV = MKV,
        F_WMV = WMV,
        F_WEBM = WebM,
        F_MP4 = MP4
    }

    public enum VFVideoRenderer
    {
        VideoRenderer = 0,
        VMR9 = 1,
        EVR = 2,
        VFDirectX = 3,
        WPF = 4,
        QuickTime = 5,
        Default = VideoRenderer,
        VideoMixingRenderer9 = VMR9,
        VMR_9_Windowed = VMR9,
        EnhancedVideoRenderer = EVR,
        EnhancedVideoRenderer_Windowed = EVR
    }

    public enum VFResizeMode
    {
        Default,
        SaveRatio,
        Custom
    }

    public enum VFDeviceType
    {
        DV = 1,
        HDV = 2,
        MPEG = 3
    }

    public enum VFPropertyPage
    {
        General
    }

    public enum VFChromaColor
    {
        Red,
        Green,
        Blue
    }

    // Values of DirectShow's AMTunerSubChannel.
    public enum VFTVTunerSubChannel
    {
        NoTune = -2,
        Default = -1
    }

    // Values of DirectShow's AnalogVideoStandard.
    public enum VFTVTunerVideoFormat
    {
        None = 0,
        NTSC_M = 0x1,
        NTSC_M_J = 0x2,
        NTSC_433 = 0x4,
        PAL_B = 0x10,
        PAL_D = 0x20,
        PAL_G = 0x40,
        PAL_H = 0x80,
        PAL_I = 0x100,
        PAL_M = 0x200,
        PAL_N = 0x400,
        PAL_60 = 0x800,
        SECAM_B = 0x1000,
        SECAM_D = 0x2000,
        SECAM_G = 0x4000,
        SECAM_H = 0x8000,
        SECAM_K = 0x10000,
        SECAM_K1 = 0x20000,
        SECAM_L = 0x40000,
        SECAM_L1 = 0x80000,
        PAL_N_COMBO = 0x100000
    }

    // Values of DirectShow's VideoProcAmpProperty.
    public enum VFVideoHardwareAdjustment
    {
        Brightness = 0,
        Contrast = 1,
        Hue = 2,
        Saturation = 3,
        Sharpness = 4,
        Gamma = 5,
        ColorEnable = 6,
        WhiteBalance = 7,
        BacklightCompensation = 8,
        Gain = 9
    }

    public enum VFIPHTTPCameraProtocol
    {
    }

    public enum VFIPSource
    {
    }

    // The DSP filter type of an effect is its value plus one.
    public enum VFAudioEffectType
    {
        Amplify, BandPass, ChannelOrder, DS_Chorus, DS_Compressor, DS_Distortion, DS_Echo, DS_Flanger, DS_Gargle, DS_ParamEQ, DS_Reverb, DS_WavesReverb, DynamicAmplify, EchoDelay,
        Equalizer, Flanger, HighPass, LowPass, Notch, ParametricEQ, PhaseInvert, Phaser, PitchScale, PitchShift, Sound3D, Tempo, TrebleEnhancer, TrueBass
    }

    // Effect ids of the effects filter; 0 (text), 1 (image logo) and 30 (denoise) are taken.
    public enum VFVideoEffectType
    {
        RedFilter = 40,
        RedFilterAlt = 41,
        GreenFilter = 42,
        GreenFilterAlt = 43,
        BlueFilter = 44,
        BlueFilterAlt = 45,
        Marble = 46,
        ShakeDown = 47
    }

    public enum VFSpecialFilterType
    {
        SFT_VIDEO,
        SFT_AUDIO,
        SFT_VIDEOCOMPRESSOR,
        SFT_ACM,
        SFT_MP3,
        SFT_EXT_AUDIO,
        SFT_EXT_VIDEO,
        SFT_DMO
    }

    public enum VFImageFormat
    {
        BMP,
        JPEG,
        PNG,
        GIF,
        TIFF
    }

    public enum VFDVCommand
    {
        Stop,
        Play,
        Pause,
        Rew,
        FastForward,
        StepFw,
        StepRev,
        PlayFastestFwd,
        PlaySlowestFwd,
        PlayFastestRev,
        PlaySlowestRev,
        Record,
        RecordPause,
        PlaySlowFwd1,
        PlaySlowFwd2,
        PlaySlowFwd3,
        PlaySlowFwd4,
        PlaySlowFwd5,
        PlaySlowFwd6,
        PlayFastFwd1,
        PlayFastFwd2,
        PlayFastFwd3,
        PlayFastFwd4,
        PlayFastFwd5,
        PlayFastFwd6,
        PlaySlowRev1,
        PlaySlowRev2,
        PlaySlowRev3,
        PlaySlowRev4,
        PlaySlowRev5,
        PlaySlowRev6,
        PlayFastRev1,
        PlayFastRev2,
        PlayFastRev3,
        PlayFastRev4,
        PlayFastRev5,
        PlayFastRev6,
        Reverse,
        ReverseFreeze
    }

    public enum VFPIPMode
    {
        MainScreenOnly,
        LeftPanel50,
        RightPanel50,
        TopPanel50,
        BottomPanel50,
        PIP_1_3,
        PIP_1_4,
        PIP_1_5,
        PIP_2x2,
        PIP_3x3,
        PIP_4x4,
        PIP_5x5,
        Top1_3_SideBar,
        Left1_4_SideBar,
        Left1_5_SideBar,
        Vertical_Bottom,
        Horizontal_Left
    }

    public enum VFPIPType
    {
        VMR9,
        Simple,
        Stream
    }

    public enum VFNetworkStreamingFormat
    {
        WMV
    }

    public enum VFVorbisMode
    {
        HighQuality
    }

    public enum VFWMVMode
    {
        ExternalProfile
    }

    public enum VP8EndUsageMode
    {
        Unknown
    }

    public enum VP8QualityMode
    {
        Good
    }

    public enum AFMotionDetectorType
    {
        SimpleBackgroundModeling
    }

    public enum AFMotionProcessorType
    {
        Histogram
    }

    public enum VFBDAType
    {
        DVBT,
        DVBC
    }

    public enum VFFFMPEGTVSystem
    {
    }

    public enum VFWMVTVSystem
    {
    }

    public enum VFDVVideoFormat
    {
        NTSC,
        PAL
    }

    public enum VFAVIInterleaving
    {
    }

    public enum VFFFMPEGOutputFormat
    {
    }

    public enum VFFFTSize
    {
    }

    public enum VFLameChannelsMode
    {
    }

    public enum VFWMVStreamMode
    {
    }

    public enum VFDVVideoResolution
    {
    }

    public enum VFTextEffectMode
    {
    }

    public enum VFTextGradientMode
    {
    }

    public enum VFTextRotationMode
    {
    }

    public enum VFTextFlipMode
    {
    }

    public enum VFTextShapeType
    {
    }

    public enum VFTextAlign
    {
    }

    public enum VFTextAntialiasingMode
    {
    }

    public enum VFTextDrawMode
    {
    }
}
