/*
 * Holds the per-instance state of the slave capture class: handler slots for its events,
 * DirectShow graphs with the filters and pins placed in them, cached device and name lists, and
 * plain fields for capture, encoder, tuner, motion and streaming settings. Nothing here runs by
 * itself; the class's build methods read and change these fields. In the encoder builders,
 * capturePin and audioInPin act as shared handoff slots. Each builder checks whether a pin is
 * still non-null to decide if its video or audio stream is present. A successful connect releases
 * the pin and nulls the field, so the order in which the builders run decides which encoder gets
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using DirectShowLib;
using DirectShowLib.DirectX;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.AForge;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
     public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Being readonly, this can only be assigned in a field initializer or a constructor, so
        /// the same control stays bound for the whole life of the instance.
        /// </summary>
        private readonly Control displayControl;
        /// <summary>
        /// Every handler field starts as null, meaning no subscriber. Raising an event through one
        /// of these must first check for null, or it will throw a NullReferenceException.
        /// </summary>
        private EventHandler<VisioForge.Types.ErrorsEventArgs> errorHandler = null;
        /// <summary>
        /// These slots work like errorHandler, which the encoder builders attach to each new
        /// encoder's OnError with +=. Adding a null delegate with += leaves an event unchanged, so
        /// an encoder built while a slot is still null reports to no one.
        /// </summary>
        private EventHandler<AudioFrameBufferEventArgs> audioFrameBufferHandler = null;
        private EventHandler<VideoFrameBufferEventArgs> videoFrameBufferHandler = null;
        private EventHandler<VideoFrameBitmapEventArgs> videoFrameBitmapHandler = null;
        private EventHandler<VUMeterEventArgs> vuMeterHandler = null;
        private EventHandler<MotionDetectionEventArgs> motionDetectedHandler = null;
        private EventHandler<TVTunerTuneChannelsEventArgs> tunerChannelsHandler = null;
        private EventHandler<EventArgs> startedHandler = null;
        private EventHandler<EventArgs> stoppedHandler = null;
        private EventHandler<EventArgs> wpfFillParametersHandler = null;
        private EventHandler<EventArgs> wpfPropertiesChangedHandler = null;
        private EventHandler<EventArgs> pausedHandler = null;
        private EventHandler<EventArgs> wpfCloseHandler = null;
        private EventHandler<AFMotionDetectionEventArgs> afMotionHandler = null;
        private EventHandler<EventArgs> wpfNewFrameArrivedHandler = null;
        private Bitmap overlayTarget;
        /// <summary>
        /// Filters that only the teardown names; nothing in this version creates them.
        /// </summary>
        private DSBaseFilter audioEncoder, audioRenderer, audioSource, colorConverter, networkOutput, outputSink, streamEncoder, videoEncoder, videoProcessor, videoRendererFilter;
        /// <summary>
        /// This grabber is a separate object from sampleGrabber further down, and audioFormat reads
        /// only sampleGrabber.
        /// </summary>
        private DSSampleGrabber videoSampleGrabber;
        private IBasicAudio basicAudio;
        private IBasicVideo basicVideo;
        private IVideoWindow videoWindow;
        private IBaseFilter sourceFilter;
        private IFilterGraph2 pipFilterGraph;
        private ICaptureGraphBuilder2 pipCaptureGraphBuilder;
        /// <summary>
        /// The network WMV builder assigns this from its encoder's NetworkSink after
        /// SetupNetworkSink. If a rebuild returns early at CreateFilter, this field still holds the
        /// previous encoder's sink.
        /// </summary>
        private DSWMNetworkSink WMNSink;
        private VideoInfoHeader capturePinInfo;
        private AMMediaType capturePinFormat;

        /// <summary>
        /// The grabbed audio format is the one the audio sample grabber reports.
        /// </summary>
        private DSSampleGrabber audioFormat => this.sampleGrabber;
        /// <summary>
        /// All six lists are declared in one statement without initializers, so each starts null.
        /// </summary>
        private List<string> codecNames, inputNames, audioInputNames, tunerModeNames, crossBarInputList, crossBarOutputList;
        /// <summary>
        /// These ints start at 0, and the bools on the next line start at false, until they are
        /// assigned.
        /// </summary>
        private int effectParameterThree, effectParameterFour, ipCameraHeight, ffmpegVideoHeight;
        private bool audioLameStrictIsoCompliance, audioSampleGrabberEnabled;
        private string wmvCustomAudioLanguageId;
        /// <summary>
        /// The audio renderer's volume (0 to 100) and mute applied at Start.
        /// </summary>
        private int volume = 100;
        /// <summary>
        /// With mute at false and volume at 100, a new instance starts unmuted at the top of the
        /// volume range.
        /// </summary>
        private bool mute;
        private int activeChannel = 0;
        /// <summary>
        /// bdaTuningParameters and acmEncoder are created along with the instance, so they are
        /// non-null from the start. Neither is readonly, so either can be replaced later.
        /// </summary>
        private VFBDATuningParameters bdaTuningParameters = new VFBDATuningParameters();
        private DSACMEncoder acmEncoder = new DSACMEncoder();
        /// <summary>
        /// DsDevice arrays have no initializer, so they stay null until they are assigned.
        /// </summary>
        private DsDevice[] audioDevices;
        private DsDevice[] audioCompressorDevices;
        private DSAudioInput audioInput = null;
        private DSInfTee previewTee = null;
        private IAMAudioInputMixer audioInputMixer = null;
        private DSAudioOutput audioOutput = null;
        private DsDevice[] audioRendererDevices;
        /// <summary>
        /// This is the main audio source pin. Both network builders read it only to set their audio
        /// flag and never release it. ConnectAudioInputs releases it after a successful main
        /// connect. When additional inputs exist, that method also reuses this field for each extra
        /// filter's output pin, so it is null once the method finishes.
        /// </summary>
        private IPin audioInPin = null;
        private DSSmartTee smartTee = null;
        private DSAVIEncoder aviEncoder = null;
        /// <summary>
        /// The bridge fields and the separate graph, builder and control make up a second graph set
        /// apart from filterGraph. The encoder builders never use them.
        /// </summary>
        private IGMFBridgeController bridgeController = null;
        private DSBaseFilter bridgeSinkFilter;
        private DSBaseFilter bridgeSourceFilter;
        private IFilterGraph2 separateGraph;
        private ICaptureGraphBuilder2 separateGraphBuilder;
        private IMediaControl separateControl;
        /// <summary>
        /// The WMV file encoder is created in this graph, and its video and main audio connects go
        /// through it as well.
        /// </summary>
        private IFilterGraph2 audioGraph;
        private ICaptureGraphBuilder2 audioGraphBuilder;
        private DSWebMEncoder webMEncoder;
        /// <summary>
        /// The RTSP builder passes this to the streamer's Build, after both of its inputs have been
        /// attempted.
        /// </summary>
        private ICaptureGraphBuilder2 captureGraphBuilder;
        private DSCustomEncoder customEncoder;
        private DSAudioEffects audioEffects;
        private DSDVEncoder dvEncoder;
        /// <summary>
        /// This starts at 0 until it is assigned.
        /// </summary>
        private int captureState;
        private DsDevice[] filterDevices;
        /// <summary>
        /// This is the main graph. The network WMV encoder and the RTSP streamer are created in it
        /// and connected through it. ConnectAudioInputs also uses its Connect for each additional
        /// audio input.
        /// </summary>
        private IFilterGraph2 filterGraph;
        private IAMCrossbar crossbar;
        private IAMDroppedFrames droppedFrames;
        private IAMExtTransport extTransport;
        private VFGraphCallbacks graphCallbacks;
        private DSNetworkSource networkSource;
        private DSCatFilter catFilter;
        private DSLameEncoder lameEncoder;
        private IMediaControl mediaControl;
        private IMediaEvent mediaEvent;
        private IMediaSeeking mediaSeeking;
        private DSPIPSource pipSource;
        private DSResize videoResizer = null;
        private DSBaseFilter intermediateFilter = null;
        /// <summary>
        /// audioFormat is an expression-bodied property, so it reads this field on every access.
        /// Replacing or nulling sampleGrabber changes what audioFormat returns from then on.
        /// </summary>
        private DSSampleGrabber sampleGrabber = null;
        private VUMeter audioVuMeter = null;
        private DSScreenCapture screenCapture = null;
        private DSInfTee infTee = null;
        private DSInfTee videoInfTee = null;
        private DSNullRenderer nullRenderer = null;
        private DSVideoCaptureSource videoCaptureSource;
        private DsDevice[] tunerDevices;
        private DSVideoCaptureSource captureSource;
        private DsDevice[] videoInputDevices;
        private DsDevice[] videoCompressorDevices;
        private DSFFMPEGEncoder ffmpegEncoder = null;
        private DSMSMPEGEncoder msMpegEncoder = null;
        private DSVideoEffectsPro videoEffects = null;
        private DSOpenCL openCL = null;
        private DSInfTee infTeeC = null;
        /// <summary>
        /// This is the video source pin shared by the network WMV, RTSP and WMV file builders. The
        /// first builder to connect it successfully releases it and sets it to null. Any builder
        /// that runs later finds it null and builds its encoder without video.
        /// </summary>
        private IPin capturePin = null;
        /// <summary>
        /// Like capturePin, these pin fields start null and hold a pin only after one is assigned.
        /// </summary>
        private IPin outputPin = null;
        private IPin previewPin = null;
        private DSSmartTee videoSmartTee = null;
        /// <summary>
        /// The WMV file encoder. ConnectAudioInputs calls methods on this encoder and searches its
        /// Filter for free audio pins, so BuildWmvFileEncoder has to run first. Each rebuild clears
        /// and disposes the previous instance and ignores any exception that teardown throws.
        /// </summary>
        private DSWMVEncoder wmvEncoder;
        /// <summary>
        /// The network WMV encoder is rebuilt the same way. It takes the main WMV settings only
        /// when the network flag asks for them; otherwise it is switched to ExternalProfile mode
        /// with the network profile file.
        /// </summary>
        private DSWMVEncoder networkWmvEncoder = null;
        /// <summary>
        /// After CreateFilter, the RTSP streamer also has to pass Configure before ApplySettings
        /// and the pin connects. If either step fails, the streaming URL property keeps its earlier
        /// value.
        /// </summary>
        private DSRTSPStreamer rtspFilter = null;
        /// <summary>
        /// The explicit 0 matches the int default.
        /// </summary>
        private int bufferedFrames = 0;
        /// <summary>
        /// This and the other list fields set to null have no storage until something fills them.
        /// Callers must handle null, not just an empty list.
        /// </summary>
        private List<string> audioFormats = null;
        private List<string> deviceNames3 = null;
        private List<string> audioCaptureDeviceNames = null;
        private List<string> audioCodecNames = null;
        private List<string> audioRendererNames = null;
        private int outputWidth;
        private int chromaKeyContrastHigh;
        private int chromaKeyContrastLow;

        private VFChromaColor chromaKeyColor = new VFChromaColor();
        private List<DSTVCountry> countries = null;
        private List<VFCrossBarOutputPin> crossBarOutputPins = null;
        private List<VFCrossBarConnections> crossBarConnections = null;
        private List<VFCrossBarInputPin> crossBarInputPins = null;
        private List<string> crossBarOutputNames = null;
        private Bitmap currentFrame = null;

        /// <summary>
        /// Both arrays start null. Reading Length or indexing them throws until they are allocated.
        /// </summary>
        private byte[] frameBuffer = null;
        private byte[] previousFrame = null;
        private int frameWidth;
        private int frameHeight;
        /// <summary>
        /// Until it is assigned, this holds the enum's zero value, PixelFormat.Undefined.
        /// </summary>
        private PixelFormat framePixelFormat;

        /// <summary>
        /// As an nint, this is pointer-sized: 32 bits in a 32-bit process and 64 bits in a 64-bit
        /// one. Zero stands for no handle.
        /// </summary>
        private nint windowHandle = 0;
        /// <summary>
        /// D3DDISPLAYMODE is a struct. Assigning this field or passing it by value copies it, so a
        /// change to a copy is not seen here.
        /// </summary>
        private DirectShowLib.DirectX.D3DDISPLAYMODE displayMode;
        /// <summary>
        /// D3DPRESENT_PARAMETERS is a struct too. Changes must be made to this field itself, not to
        /// a local copy, to take effect.
        /// </summary>
        private DirectShowLib.DirectX.D3DPRESENT_PARAMETERS presentParameters;

        /// <summary>
        /// Without initializers, these three lists start null.
        /// </summary>
        private List<DSDeviceProfile> deviceProfiles;
        private List<string> directShowFilterNames;
        private List<VFVideoEffect> effectList;

        /// <summary>
        /// This starts null until a worker is assigned.
        /// </summary>
        private VFEventWorker eventWorker = null;

        /// <summary>
        /// Being readonly and created inline, one VFMeritManager exists per instance and can never
        /// be replaced, though its own state may still change.
        /// </summary>
        private readonly VFMeritManager meritManager = new VFMeritManager();
        /// <summary>
        /// As a public field, any code holding the instance can read or replace this screen object
        /// directly, with no property in between to check the value.
        /// </summary>
        public DSScreen dsMainScreen = null;
        private byte[] frameBytes;
        private List<VFOSDLayer> osdLayers = null;
        /// <summary>
        /// These Direct3D interfaces start null until a device is created and stored in them.
        /// </summary>
        private IDirect3D9 direct3D;
        private IDirect3DDevice9 direct3DDevice;
        /// <summary>
        /// Unlike most list fields here, this one starts as an empty list. It can be enumerated or
        /// added to straight away, without a null check.
        /// </summary>
        private List<VFPIP> pipDevices = new List<VFPIP>();
        private List<string> screenNames;
        private List<DSScreen> additionalScreens;
        private int screenZoomRatio;
        private int zoomShiftX;
        private int zoomShiftY;
        private string captureDeviceId;
        private List<string> videoCompressorFilters = null;
        private List<string> audioCompressorFilters = null;
        private List<string> videoSourceFilters = null;
        private List<string> audioSourceFilters = null;
        private List<string> mp3Filters = null;
        private List<string> extAudioFilters = null;
        private List<string> extVideoFilters = null;
        private List<string> dmoFilters = null;
        /// <summary>
        /// This starts false, so a new instance is not treated as stopping.
        /// </summary>
        private bool isStopping;
        private List<string> crossbarInputNames = null;
        private List<string> countryCodes = null;
        /// <summary>
        /// Each sub-channel is created with the instance as its own object. Changing one does not
        /// affect the other.
        /// </summary>
        private VFTVTunerSubChannel primarySubChannel = new VFTVTunerSubChannel();
        private VFTVTunerSubChannel audioSubChannel = new VFTVTunerSubChannel();
        private int maxChannel;
        private int minChannel;
        private List<string> tunerNames = null;
        private List<string> tunerModes = null;
        private bool signalLocked;
        private List<string> formatNames = null;
        private int tunerVideoFrequency;
        private List<string> captureDeviceNames = null;
        private List<string> videoCompressorNames = null;
        private List<string> videoFilterNames = null;
        private int videoInHeight;
        private int videoInWidth;
        /// <summary>
        /// This starts as an empty list rather than null, so it can be enumerated or added to at
        /// once.
        /// </summary>
        private List<string> deinterlaceModes = new List<string>();
        /// <summary>
        /// The WMV file builder hands these profile collections to its encoder. The network WMV
        /// builder does so only when it uses the main settings. ProfileDescriptions has no
        /// initializer, so it starts null just like the three fields set to null explicitly.
        /// </summary>
        private List<DSWMV8Profile> WmvProfiles = null;
        private List<string> ProfileNames = null;
        private List<string> ProfileDescriptions;
        private DSWMVCustomProfile wmvCustomProfile = null;
        private AFMotionDetector motionDetector = null;
        private List<string> motionZones = null;
        private List<string> motionLabels = null;
        /// <summary>
        /// ConnectAudioInputs reads Count on this list without a null check, so a list must be
        /// assigned before that method runs. An empty list makes the method return right after the
        /// main audio connect.
        /// </summary>
        private List<DSAudioInput> audioInputs = null;
        private List<DSCatFilter> categoryFilters = null;

        /// <summary>
        /// The explicit 0 matches the int default, and the other codec values below start at 0 or
        /// null as well.
        /// </summary>
        private int audioCodecBps = 0;
        private int audioCodecChannels;
        private string audioCodecName;
        private int audioCodecSampleRate;
        private string audioCaptureDevice;
        private string audioCaptureFormat;
        private bool audioCaptureFormatUseBest;
        private string audioCaptureLine;
        private bool audioEffectsEnabled;
        /// <summary>
        /// Every LAME int below starts at 0 and every LAME bool at false until assigned.
        /// </summary>
        private int audioLameCbrBitrate;
        private VFLameChannelsMode lameChannelsMode;
        private bool audioLameCopyright;
        private bool audioLameCrcProtected;
        private bool audioLameDisableShortBlocks;
        private bool audioLameEnableXingVbrTag;
        private int audioLameEncodingQuality;
        private bool audioLameForceMono;
        private bool audioLameKeepAllFrequencies;
        private bool audioLameModeFixed;
        private bool audioLameOriginal;
        private int audioLameSampleRate;
        private bool audioLameStrictlyEnforceVbrMinBitrate;
        private bool isTextEnabled;
        private bool audioLameUseInAvi;
        private int audioLameVbrMaxBitrate;
        private int audioLameVbrMinBitrate;
        private bool audioLameVbrMode;
        private int audioLameVbrQuality;
        private bool audioLameVoiceEncodingMode;
        private string audioOutputDevice;
        private bool audioPlayAudio;
        private bool audioRecordAudio;
        private bool audioUseCompression;
        private bool audioVuMeterEnabled;
        private bool chromaKeyEnabled;
        private string chromaKeyImageFilename;
        private string customOutputAudioCodec;
        private bool customOutputAudioCodecUseFiltersCategory;
        private bool customOutputMuxFilterIsEncoder;
        private string customOutputMuxFilterName;
        private string customOutputSpecialFileWriterFilterName;
        private bool customOutputSpecialFileWriterNeeded;
        private string customOutputVideoCodec;
        private bool customOutputVideoCodecUseFiltersCategory;
        private string debugDir;
        private bool debugMode;
        private int dvCaptureAudioChannels;
        private int dvCaptureAudioSampleRate;
        private bool dvCaptureType2;
        private VFDVVideoFormat dvVideoFormat;
        private VFDVVideoResolution dvResolution;
        private bool frameSaveResize;
        private int frameSaveResizeHeight;
        private int frameSaveResizeWidth;
        /// <summary>
        /// A double defaults to 0.0, so any size multiplied by an unset zoomFactor comes out as 0.
        /// </summary>
        private double zoomFactor;
        private VFIPSource ipSource;
        private string ipCameraUrl;
        private string ipCameraLogin;
        private string ipCameraPassword;
        private bool ipCameraAudioCapture;
        private bool ipCameraFfmpegCapture;
        private int ipCameraWidth;
        private int ipPort;
        private bool ipCameraDebugEnabled;
        private string ipCameraDebugFilename;
        /// <summary>
        /// An enum field with no initializer holds the member whose value is 0, or plain 0 if the
        /// enum has no such member.
        /// </summary>
        private VFVideoCaptureMode mode;
        private bool motionCompareBlue;
        private bool motionCompareGreen;
        private bool motionCompareGreyscale;
        private bool motionCompareRed;
        private bool motionDropFramesEnabled;
        private int motionDropFramesThreshold;
        private bool motionEnabled;
        private int motionFrameInterval;
        private int motionHighlightColor;
        private bool motionHighlightEnabled;
        private int motionHighlightThreshold;
        private int motionMatrixHeight;
        private int motionMatrixWidth;
        private string mpegAudioDecoder;
        private string mpegVideoDecoder;
        private bool multiScreenEnabled;
        private bool networkStreamingAudioEnabled;
        private bool networkStreamingEnabled;
        private VFNetworkStreamingFormat networkStreamingFormat;
        private int networkStreamingWmvMaxClients;
        private int networkStreamingPort;
        private string networkStreamingUrl;
        private bool networkStreamingWmvUseMainSettings;
        private string networkStreamingWmvProfileFileName;
        private string networkStreamingRtspAudioCodec;
        private bool networkStreamingRtspAudioCodecUseFilters;
        private string networkStreamingRtspVideoCodec;
        private bool networkStreamingRtspVideoCodecUseFilters;
        private string outputFilename;
        private VFVideoCaptureOutputFormat outputFormat;
        private VFPIPMode pipMode;
        private VFPIPType pipType;
        private int pipLayerTransparency;
        private bool pipLayerFlipX;
        private bool pipLayerFlipY;
        private int screenCaptureBottom;
        /// <summary>
        /// This double starts at 0.0.
        /// </summary>
        private double screenCaptureFrameRate;
        private bool screenCaptureFullScreen;
        private bool screenCaptureGrabMouseCursor;
        private int screenCaptureLeft;
        private int screenCaptureRight;
        private int screenCaptureTop;
        private bool screenFlipHorizontal;
        private bool screenFlipVertical;
        private bool screenStretch;
        /// <summary>
        /// Like mode, this status starts at the enum's zero value.
        /// </summary>
        private VFVideoCaptureStatus status;
        private string tunerCountry;
        private int tunerFmStartFrequency;
        private int tunerFmStep;
        private int tunerFmStopFrequency;
        private int tunerFrequency;
        private string tunerInputType;
        private string tunerMode;
        private string tunerName;
        private VFTVTunerVideoFormat tunerTvFormat;
        private bool videoAvi10Compatibility;
        private VFAVIInterleaving videoAviInterleaving;
        private string videoCaptureDevice;
        private string videoCaptureDevicePath;
        private string videoCaptureDeviceMpegEncoderName;
        private bool videoCaptureDeviceIsAudioSource;
        private string videoCaptureFormat;
        private bool videoCaptureFormatUseBest;
        private string videoCodec;
        /// <summary>
        /// All four crop margins start at 0.
        /// </summary>
        private int videoCropBottom;
        private int videoCropLeft;
        private int videoCropRight;
        private int videoCropTop;
        private double videoFrameRate;
        private VFVideoRenderer videoRenderer;
        private string videoRendererDeinterlaceMode;
        private bool videoRendererDeinterlaceUseDefault;
        private bool videoResizeOrCropEnabled;
        private bool openClEnabled;
        private bool videoResizeLetterBox;
        private VFResizeMode videoResizeMode;
        private int videoResizeNewHeight;
        private int videoResizeNewWidth;
        private bool videoEffectsEnabled;
        private bool videoUseCompression;
        private bool videoUseCompressionDecodeUncompressedToRgb;
        private string wmvCustomAudioCodec;
        private string wmvCustomAudioFormat;
        private VFWMVStreamMode wmvCustomAudioMode;
        /// <summary>
        /// An int bitrate tops out at 2,147,483,647. A larger value computed in long has to be
        /// checked before it is cast down, or it will wrap.
        /// </summary>
        private int wmvCustomAudioPeakBitrate;
        /// <summary>
        /// As a byte, this holds only 0 to 255. Casting a larger int into it keeps only the low 8
        /// bits, so 300 becomes 44.
        /// </summary>
        private byte wmvCustomAudioPeakBufferSize;
        private string wmvCustomAudioQuality;
        private bool wmvCustomAudioStreamPresent;
        private string wmvCustomProfileDescription;
        private string wmvCustomProfileLanguage;
        private string wmvCustomProfileName;
        private int wmvCustomVideoBitrate;
        private int wmvCustomVideoBufferSize;
        private bool wmvCustomVideoBufferUseDefault;
        private string wmvCustomVideoCodec;
        private double wmvCustomVideoFrameRate;
        private int wmvCustomVideoHeight;
        /// <summary>
        /// This is byte-typed, so the interval is limited to 0–255. Larger values wrap when cast,
        /// for example 256 becomes 0.
        /// </summary>
        private byte wmvCustomVideoKeyFrameInterval;
        private VFWMVStreamMode wmvCustomVideoMode;
        private int wmvCustomVideoPeakBitRate;
        /// <summary>
        /// The byte type caps this at 255.
        /// </summary>
        private byte wmvCustomVideoPeakBufferSizeSeconds;
        /// <summary>
        /// Byte range 0–255. Any input scale beyond that must be mapped down before it is stored.
        /// </summary>
        private byte wmvCustomVideoQuality;
        private bool wmvCustomVideoSizeSameAsInput;
        /// <summary>
        /// This is also a byte, so it is limited to 0–255.
        /// </summary>
        private byte wmvCustomVideoSmoothness;
        private bool wmvCustomVideoStreamPresent;
        /// <summary>
        /// This enum starts at its zero value, as do the other enum settings in this class.
        /// </summary>
        private VFWMVTVSystem wmvCustomVideoTvSystem;

        /// <summary>
        /// It is set to 0 explicitly, which matches the default for int.
        /// </summary>
        private int wmvCustomVideoWidth = 0;
        private string wmvExternalProfileFileName;
        private int wmvExternalProfileAdditionalAudioStreamsCount;
        private string wmvInternalProfileName;
        private VFWMVMode wmvMode;
        private string wmvV8ProfileName;
        private bool ffmpegAudioEnabled;
        /// <summary>
        /// These FFmpeg ints start at 0 until they are assigned.
        /// </summary>
        private int ffmpegAudioBitrate;
        private int ffmpegAudioSampleRate;
        private int ffmpegAudioChannels;
        private int ffmpegVideoWidth;
        private int ffmpegGopSize;
        private int ffmpegAspectRatioW;
        private int ffmpegAspectRatioH;
        private int ffmpegVideoBitrate;
        private int ffmpegVideoMaxBitrate;
        private int ffmpegVideoMinBitrate;
        private int ffmpegVideoBufferSize;
        private bool ffmpegInterlace;
        private VFFFMPEGTVSystem ffmpegTvSystem;
        private VFFFMPEGOutputFormat ffmpegOutputFormat;
        private bool afMotionEnabled;
        private AFMotionProcessorType motionProcessorType;
        private AFMotionDetectorType motionDetectorType;
        private int motionDifferenceThreshold;
        private bool afMotionSuppressNoise;
        private bool afMotionKeepObjectsEdges;
        /// <summary>
        /// This is a Color, separate from the int motionHighlightColor field. Setting one does not
        /// update the other.
        /// </summary>
        private Color afMotionHighlightColor;
        private bool afMotionHighlightMotionRegions;
        private int motionMinObjectsHeight;
        private int motionMinObjectsWidth;
        private int motionGridHeight;
        private int motionGridWidth;
        private bool afMotionHighlightMotionGrid;
        /// <summary>
        /// Float precision is about 7 significant digits.
        /// </summary>
        private float motionAmountToHighlight;
        /// <summary>
        /// This starts at the zero value of VFVorbisMode.
        /// </summary>
        private VFVorbisMode vorbisMode;
        private int webMAudioAvgBitrate;
        private int webMAudioMaxBitrate;
        private int webMAudioMinBitrate;
        private int webMAudioQuality;
        private int webMVideoThreadCount;
        private int webMVideoBitrate;
        private VP8QualityMode vp8Quality;
        private VP8EndUsageMode vp8EndUsage;
        /// <summary>
        /// Unlike the other string fields, which start null, these two start as empty strings.
        /// Calling instance methods on them before assignment therefore does not throw.
        /// </summary>
        private string bdaSourceName = "";
        private string bdaReceiverName = "";

        /// <summary>
        /// This starts at the zero value of VFBDAType.
        /// </summary>
        private VFBDAType bdaSourceType;
        /// <summary>
        /// Separate capture starts disabled, while separateCaptureAutostart below starts true. The
        /// autostart flag is therefore already set before separate capture is turned on.
        /// </summary>
        private bool separateCaptureEnabled = false;
        private bool separateCaptureAutostart = true;
        /// <summary>
        /// This is pointer-sized like windowHandle, and 0 marks it as not yet set.
        /// </summary>
        private nint wpfMap = 0;

    }
}
