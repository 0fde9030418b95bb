/*
 * Exposes the tuner, capture-device, video processing and custom WMV encoding settings of
 * VideoCaptureSlave as public properties, each reading or writing exactly one private field of the
 * class. No accessor validates, converts or acts on a value. A setter stores what it receives,
 * null strings and out-of-range numbers included, and a getter returns what the field holds at
 * that moment. Five tuner properties have only getters: the channel bounds, the signal, the video
 * frequency and the sub-channel. Their fields change only through other code of the class. Every
 * accessor carries NoInlining, so the JIT compiles each one as its own method and calls it on
 * every access.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;


using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        // TVTuner
        public int TVTuner_Channel
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the stored channel as it is. It is not compared with TVTuner_ChannelMin
                // or TVTuner_ChannelMax, so a number set outside that span comes back unchanged.
                return activeChannel;
            }
        // Stores the channel number with no range check and without retuning anything. For
        // example, with a minimum of 1 and a maximum of 69, setting 100 leaves 100 in
        // activeChannel. As on every accessor here, NoInlining keeps the JIT from folding this
        // body into the caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                activeChannel = value;
            }
        }

        /// <summary>
        /// Upper channel bound, read-only from outside: only the class itself writes maxChannel. No
        /// code in this file ties the bound to TVTuner_Channel.
        /// </summary>
        public int TVTuner_ChannelMax
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return maxChannel;
            }
        }

        /// <summary>
        /// Lower channel bound, read-only from outside in the same way as TVTuner_ChannelMax;
        /// minChannel is written only inside the class.
        /// </summary>
        public int TVTuner_ChannelMin
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return minChannel;
            }
        }

        /// <summary>
        /// Returns signalLocked without querying the device. It reports whatever value the class
        /// last stored, not a fresh reading.
        /// </summary>
        public bool TVTuner_Signal
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return signalLocked;
            }
        }

        /// <summary>
        /// Read-only frequency kept in tunerVideoFrequency. This is a different field from
        /// tunerFrequency behind the writable TVTuner_Frequency, so setting that property does not
        /// change this one.
        /// </summary>
        public int TVTuner_VideoFrequency
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerVideoFrequency;
            }
        }

        /// <summary>
        /// Read-only VFTVTunerSubChannel value held in primarySubChannel; callers cannot assign it
        /// through this class.
        /// </summary>
        public VisioForge.Types.VFTVTunerSubChannel TVTuner_VideoSubChannel
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return primarySubChannel;
            }
        }

        /// <summary>
        /// Localizable(false) from System.ComponentModel tells design-time serialization not to
        /// move this string into localized resources. The setter stores any string, null included.
        /// </summary>
        [Localizable(false)]
        public string TVTuner_Country
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerCountry;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerCountry = value;
            }
        }

        /// <summary>
        /// Start, step and stop are three independent ints. Nothing here checks that start is below
        /// stop or that step is positive, so a start of 108000 with a stop of 87500 is kept exactly
        /// as set.
        /// </summary>
        public int TVTuner_FM_Tuning_StartFrequency
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerFmStartFrequency;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerFmStartFrequency = value;
            }
        }

        /// <summary>
        /// A step of zero or a negative step is stored like any other value, since the setter does
        /// no check.
        /// </summary>
        public int TVTuner_FM_Tuning_Step
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerFmStep;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerFmStep = value;
            }
        }

        /// <summary>
        /// Stop frequency of the FM range, stored without comparison to
        /// TVTuner_FM_Tuning_StartFrequency.
        /// </summary>
        public int TVTuner_FM_Tuning_StopFrequency
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerFmStopFrequency;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerFmStopFrequency = value;
            }
        }

        /// <summary>
        /// Writable frequency in tunerFrequency. It is separate from the read-only
        /// TVTuner_VideoFrequency, and assigning it only updates the field.
        /// </summary>
        public int TVTuner_Frequency
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerFrequency;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerFrequency = value;
            }
        }

        /// <summary>
        /// Input type is held as a plain string and marked Localizable(false) like TVTuner_Country;
        /// an empty or null string is stored unchanged.
        /// </summary>
        [Localizable(false)]
        public string TVTuner_InputType
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerInputType;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerInputType = value;
            }
        }

        /// <summary>
        /// Tuner mode is also a free string with Localizable(false). The setter does not restrict
        /// it to any set of values.
        /// </summary>
        [Localizable(false)]
        public string TVTuner_Mode
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerMode;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerMode = value;
            }
        }

        /// <summary>
        /// Unlike TVTuner_Country, TVTuner_InputType and TVTuner_Mode, this string has no
        /// Localizable attribute. Its setter likewise stores any value.
        /// </summary>
        public string TVTuner_Name
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerName;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerName = value;
            }
        }

        /// <summary>
        /// The setter accepts any value of the enum's underlying type, so a cast number that
        /// matches no named member of VFTVTunerVideoFormat is stored too.
        /// </summary>
        public VFTVTunerVideoFormat TVTuner_TVFormat
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return tunerTvFormat;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                tunerTvFormat = value;
            }
        }

        /// <summary>
        /// Plain flag kept in videoAvi10Compatibility; setting it has no effect beyond the field.
        /// </summary>
        public bool Video_AVI_10_Compatibility
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoAvi10Compatibility;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoAvi10Compatibility = value;
            }
        }

        /// <summary>
        /// VFAVIInterleaving value stored as given, with no link to the AVI 1.0 compatibility flag
        /// above.
        /// </summary>
        public VFAVIInterleaving Video_AVI_Interleaving
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoAviInterleaving;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoAviInterleaving = value;
            }
        }

        /// <summary>
        /// Device name and Video_CaptureDevice_Path are two unrelated strings. Setting one does not
        /// update or clear the other.
        /// </summary>
        public string Video_CaptureDevice
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureDevice;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureDevice = value;
            }
        }

        /// <summary>
        /// Device path string, stored independently of the device name and never checked for format
        /// or existence.
        /// </summary>
        public string Video_CaptureDevice_Path
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureDevicePath;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureDevicePath = value;
            }
        }

        /// <summary>
        /// MPEG encoder name of the capture device, kept as a free string.
        /// </summary>
        public string Video_CaptureDevice_InternalMPEGEncoder_Name
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureDeviceMpegEncoderName;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureDeviceMpegEncoderName = value;
            }
        }

        /// <summary>
        /// Flag stored in videoCaptureDeviceIsAudioSource. No code in this file links it to the
        /// device name or path.
        /// </summary>
        public bool Video_CaptureDevice_IsAudioSource
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureDeviceIsAudioSource;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureDeviceIsAudioSource = value;
            }
        }

        /// <summary>
        /// Capture format string. Video_CaptureFormat_UseBest is kept separately, and setting
        /// either one leaves the other as it was.
        /// </summary>
        public string Video_CaptureFormat
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureFormat;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureFormat = value;
            }
        }

        /// <summary>
        /// Setting this flag does not clear or overwrite Video_CaptureFormat; both values stay
        /// stored side by side.
        /// </summary>
        public bool Video_CaptureFormat_UseBest
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCaptureFormatUseBest;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCaptureFormatUseBest = value;
            }
        }

        /// <summary>
        /// Codec name string, stored apart from Video_Use_Compression, so it keeps its value
        /// whatever that flag is.
        /// </summary>
        public string Video_Codec
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCodec;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCodec = value;
            }
        }

        /// <summary>
        /// The four crop edges are independent ints with no lower bound. A bottom crop of -10 is
        /// stored as -10.
        /// </summary>
        public int Video_Crop_Bottom
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCropBottom;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCropBottom = value;
            }
        }

        /// <summary>
        /// Left crop edge; like the other edges it is not checked against any frame width.
        /// </summary>
        public int Video_Crop_Left
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCropLeft;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCropLeft = value;
            }
        }

        /// <summary>
        /// Right crop edge, stored independently of Video_Crop_Left with no check that the two
        /// leave any width.
        /// </summary>
        public int Video_Crop_Right
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCropRight;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCropRight = value;
            }
        }

        /// <summary>
        /// Top crop edge. Setting crop values does not turn on Video_ResizeOrCrop_Enabled, which is
        /// its own flag.
        /// </summary>
        public int Video_Crop_Top
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoCropTop;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoCropTop = value;
            }
        }

        /// <summary>
        /// Stored as a double without checks, so zero, a negative rate or NaN is kept as assigned.
        /// </summary>
        public double Video_FrameRate
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoFrameRate;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoFrameRate = value;
            }
        }

        /// <summary>
        /// VFVideoRenderer value stored as given; changing it only updates videoRenderer.
        /// </summary>
        public VFVideoRenderer Video_Renderer
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoRenderer;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoRenderer = value;
            }
        }

        /// <summary>
        /// Deinterlace mode string. It sits beside Video_Renderer_Deinterlace_UseDefault, and
        /// neither setter changes the other.
        /// </summary>
        public string Video_Renderer_Deinterlace_Mode
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoRendererDeinterlaceMode;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoRendererDeinterlaceMode = value;
            }
        }

        /// <summary>
        /// Flag in videoRendererDeinterlaceUseDefault, stored independently of the mode string.
        /// </summary>
        public bool Video_Renderer_Deinterlace_UseDefault
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoRendererDeinterlaceUseDefault;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoRendererDeinterlaceUseDefault = value;
            }
        }

        /// <summary>
        /// Flag only. The crop and resize values above and below keep their contents whether it is
        /// true or false.
        /// </summary>
        public bool Video_ResizeOrCrop_Enabled
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoResizeOrCropEnabled;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoResizeOrCropEnabled = value;
            }
        }

        /// <summary>
        /// Flag in openClEnabled, changed by nothing else in this file.
        /// </summary>
        public bool OpenCL_Enabled
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return openClEnabled;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                openClEnabled = value;
            }
        }

        /// <summary>
        /// Letterbox flag for resizing, stored without reference to the resize mode or dimensions.
        /// </summary>
        public bool Video_Resize_LetterBox
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoResizeLetterBox;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoResizeLetterBox = value;
            }
        }

        /// <summary>
        /// VFResizeMode value stored in videoResizeMode as given.
        /// </summary>
        public VFResizeMode Video_Resize_Mode
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoResizeMode;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoResizeMode = value;
            }
        }

        /// <summary>
        /// Target height and width are separate ints with no check for zero or negative values. A
        /// height of 0 is stored as 0.
        /// </summary>
        public int Video_Resize_NewHeight
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoResizeNewHeight;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoResizeNewHeight = value;
            }
        }

        /// <summary>
        /// Target width, stored independently of Video_Resize_NewHeight, so no aspect ratio is
        /// enforced here.
        /// </summary>
        public int Video_Resize_NewWidth
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoResizeNewWidth;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoResizeNewWidth = value;
            }
        }

        /// <summary>
        /// Flag in videoEffectsEnabled; setting it has no other effect in this file.
        /// </summary>
        public bool Video_Effects_Enabled
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoEffectsEnabled;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoEffectsEnabled = value;
            }
        }

        /// <summary>
        /// Compression flag. Video_Codec keeps its string whatever this is set to.
        /// </summary>
        public bool Video_Use_Compression
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoUseCompression;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoUseCompression = value;
            }
        }

        /// <summary>
        /// Second flag beside Video_Use_Compression; it is stored even when compression is off.
        /// </summary>
        public bool Video_Use_Compression_DecodeUncompressedToRGB
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return videoUseCompressionDecodeUncompressedToRgb;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                videoUseCompressionDecodeUncompressedToRgb = value;
            }
        }

        /// <summary>
        /// Audio codec and format for the custom WMV profile are two free strings, set and stored
        /// independently.
        /// </summary>
        public string WMV_Custom_Audio_Codec
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioCodec;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioCodec = value;
            }
        }

        /// <summary>
        /// Audio format string, not checked against WMV_Custom_Audio_Codec.
        /// </summary>
        public string WMV_Custom_Audio_Format
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioFormat;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioFormat = value;
            }
        }

        /// <summary>
        /// VFWMVStreamMode for the audio stream, independent of WMV_Custom_Video_Mode.
        /// </summary>
        public VFWMVStreamMode WMV_Custom_Audio_Mode
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioMode;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioMode = value;
            }
        }

        /// <summary>
        /// Peak audio bitrate as an int, with no check against any other bitrate value.
        /// </summary>
        public int WMV_Custom_Audio_PeakBitrate
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioPeakBitrate;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioPeakBitrate = value;
            }
        }

        /// <summary>
        /// Held in a byte, so the range is 0 to 255. Assigning an int needs an explicit cast, and
        /// in an unchecked context (byte)300 becomes 44, which this setter stores.
        /// </summary>
        public byte WMV_Custom_Audio_PeakBufferSize
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioPeakBufferSize;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioPeakBufferSize = value;
            }
        }

        /// <summary>
        /// Language identifier string, stored as given for the audio stream.
        /// </summary>
        public string WMV_Custom_Audio_LanguageID
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioLanguageId;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioLanguageId = value;
            }
        }

        /// <summary>
        /// Flag in wmvCustomAudioStreamPresent. The other audio settings keep their values when it
        /// is false.
        /// </summary>
        public bool WMV_Custom_Audio_StreamPresent
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomAudioStreamPresent;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomAudioStreamPresent = value;
            }
        }

        /// <summary>
        /// Profile description, language and name are three free strings, each with its own field.
        /// </summary>
        public string WMV_Custom_Profile_Description
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomProfileDescription;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomProfileDescription = value;
            }
        }

        /// <summary>
        /// Profile language string, stored independently of WMV_Custom_Audio_LanguageID.
        /// </summary>
        public string WMV_Custom_Profile_Language
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomProfileLanguage;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomProfileLanguage = value;
            }
        }

        /// <summary>
        /// Profile name string; an empty or null name is stored unchanged.
        /// </summary>
        public string WMV_Custom_Profile_Name
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomProfileName;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomProfileName = value;
            }
        }

        /// <summary>
        /// Video bitrate and WMV_Custom_Video_PeakBitRate are separate ints, and nothing here
        /// requires the peak to be at least the bitrate.
        /// </summary>
        public int WMV_Custom_Video_Bitrate
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoBitrate;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoBitrate = value;
            }
        }

        /// <summary>
        /// Buffer size is kept even when WMV_Custom_Video_Buffer_UseDefault is true, since neither
        /// setter touches the other field.
        /// </summary>
        public int WMV_Custom_Video_Buffer_Size
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoBufferSize;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoBufferSize = value;
            }
        }

        /// <summary>
        /// Flag in wmvCustomVideoBufferUseDefault, independent of the stored buffer size.
        /// </summary>
        public bool WMV_Custom_Video_Buffer_UseDefault
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoBufferUseDefault;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoBufferUseDefault = value;
            }
        }

        /// <summary>
        /// Video codec name for the custom WMV profile, separate from Video_Codec.
        /// </summary>
        public string WMV_Custom_Video_Codec
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoCodec;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoCodec = value;
            }
        }

        /// <summary>
        /// Double frame rate for the WMV profile, stored apart from Video_FrameRate with no checks.
        /// </summary>
        public double WMV_Custom_Video_FrameRate
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoFrameRate;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoFrameRate = value;
            }
        }

        /// <summary>
        /// Output height int for the WMV profile, separate from Video_Resize_NewHeight.
        /// </summary>
        public int WMV_Custom_Video_Height
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoHeight;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoHeight = value;
            }
        }

        /// <summary>
        /// Byte field, so the interval is 0 to 255. An int larger than 255 must be cast and wraps,
        /// as with WMV_Custom_Audio_PeakBufferSize.
        /// </summary>
        public byte WMV_Custom_Video_KeyFrameInterval
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoKeyFrameInterval;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoKeyFrameInterval = value;
            }
        }

        /// <summary>
        /// VFWMVStreamMode for the video stream, stored independently of the audio stream mode.
        /// </summary>
        public VFWMVStreamMode WMV_Custom_Video_Mode
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoMode;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoMode = value;
            }
        }

        /// <summary>
        /// Peak video bitrate int, not compared with WMV_Custom_Video_Bitrate.
        /// </summary>
        public int WMV_Custom_Video_PeakBitRate
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoPeakBitRate;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoPeakBitRate = value;
            }
        }

        /// <summary>
        /// Byte field, so the largest storable value is 255. A cast of 256 stores 0 in an unchecked
        /// context.
        /// </summary>
        public byte WMV_Custom_Video_PeakBufferSizeSeconds
        {
        [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return wmvCustomVideoPeakBufferSizeSeconds;
            }
        [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wmvCustomVideoPeakBufferSizeSeconds = value;
            }
        }

    }
}
