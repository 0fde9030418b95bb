using System;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video Capture SDK .Net.
    /// </summary>
    /// <remarks>WPF API is not supported.</remarks>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Gets or sets output quality set manually.
        /// </summary>
        /// <value>The wmv_ custom_ video_ quality.</value>
        public byte WMV_Custom_Video_Quality
        {
            // Any byte from 0 to 255 is stored as given, and the getter returns that same byte.
            get { return wmvCustomVideoQuality; }
            set { wmvCustomVideoQuality = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether output resolution set manually or same with input.
        /// </summary>
        /// <value>The wm v_ custo m_ video_ size same as input.</value>
        public bool WMV_Custom_Video_SizeSameAsInput
        {
            // Only records the choice. WMV_Custom_Video_Width is not overwritten when this is set
            // to true.
            get { return wmvCustomVideoSizeSameAsInput; }
            set { wmvCustomVideoSizeSameAsInput = value; }
        }

        /// <summary>
        /// Gets or sets type of video algorithm processing.
        /// </summary>
        /// <value>The wmv_ custom_ video_ smoothness.</value>
        public byte WMV_Custom_Video_Smoothness
        {
            // The full byte range 0-255 is accepted. No clamping to a narrower range happens here.
            get { return wmvCustomVideoSmoothness; }
            set { wmvCustomVideoSmoothness = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether stream present in profile and is enabled.
        /// </summary>
        /// <value>The wm v_ custo m_ video_ stream present.</value>
        public bool WMV_Custom_Video_StreamPresent
        {
            // A plain flag. Clearing it keeps all the other custom video settings as they are.
            get { return wmvCustomVideoStreamPresent; }
            set { wmvCustomVideoStreamPresent = value; }
        }

        /// <summary>
        /// Gets or sets the type of the TV system: NTSC or PAL.
        /// </summary>
        /// <value>The wm v_ custo m_ video_ T v_ system.</value>
        public VFWMVTVSystem WMV_Custom_Video_TVSystem
        {
            // Any value of VFWMVTVSystem is stored, including values that are not named members of
            // the enum.
            get { return wmvCustomVideoTvSystem; }
            set { wmvCustomVideoTvSystem = value; }
        }

        /// <summary>
        /// Gets or sets output resolution.
        /// </summary>
        /// <value>The width of the wm v_ custo m_ video_.</value>
        public int WMV_Custom_Video_Width
        {
            // Any int is stored, including zero or negative values. Building the WMV file encoder
            // replaces it with VideoInWidth when WMV_Custom_Video_SizeSameAsInput is true.
            get { return wmvCustomVideoWidth; }
            set { wmvCustomVideoWidth = value; }
        }

        /// <summary>
        /// Gets or sets WMV profiles file name.
        /// </summary>
        /// <value>The name of the wm v_ exter nal_ profile_ file.</value>
        public string WMV_External_Profile_File_Name
        {
            // The file name is stored as a plain string. The file is not opened or checked for
            // existence when this is set.
            get { return wmvExternalProfileFileName; }
            set { wmvExternalProfileFileName = value; }
        }

        /// <summary>
        /// Gets or sets additional audio streams count.
        /// </summary>
        /// <value>The wm v_ exter nal_ profil e_ additio n al_ audi o_ streams_ count.</value>
        public int WMV_External_Profile_Additional_Audio_Streams_Count
        {
            // Zero and negative counts are stored unchanged.
            get { return wmvExternalProfileAdditionalAudioStreamsCount; }
            set { wmvExternalProfileAdditionalAudioStreamsCount = value; }
        }

        /// <summary>
        /// Gets or sets profile name: some standart profiles.
        /// </summary>
        /// <value>The name of the wm v_ intern al_ profile.</value>
        [System.ComponentModel.Localizable(false)]
        public string WMV_Internal_Profile_Name
        {
            // Null and empty strings are stored as given. The name is not checked against any list
            // of profiles.
            get { return wmvInternalProfileName; }
            set { wmvInternalProfileName = value; }
        }

        /// <summary>
        /// Gets or sets output mode: multi, standart, custom or templates.
        /// </summary>
        /// <value>The wm v_ mode.</value>
        public VFWMVMode WMV_Mode
        {
            // Only records the mode. The profile name, file and custom fields are all kept
            // whichever mode is chosen.
            get { return wmvMode; }
            set { wmvMode = value; }
        }

        /// <summary>
        /// Gets or sets WMV profile name (Windows Vista and above).
        /// </summary>
        /// <value>The name of the wm v_ v8_ profile.</value>
        public string WMV_V8_Profile_Name
        {
            // Null and empty strings are stored unchanged. This value is kept apart from
            // WMV_Internal_Profile_Name and WMV_External_Profile_File_Name.
            get { return wmvV8ProfileName; }
            set { wmvV8ProfileName = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether audio sample grabber enabled.
        /// </summary>
        /// <value><c>true</c> if audio_ sample_ grabber_ enabled; otherwise, <c>false</c>.</value>
        public bool Audio_Sample_Grabber_Enabled
        {
            // A plain flag. Setting it does not attach or detach a grabber by itself.
            get { return audioSampleGrabberEnabled; }
            set { audioSampleGrabberEnabled = value; }
        }

        /// <summary>
        /// Gets or sets audio bitrate.
        /// </summary>
        /// <value>The ffmpe g_ audi o_ bitrate.</value>
        public int FFMPEG_AudioBitrate
        {
            get { return ffmpegAudioBitrate; }
            set { ffmpegAudioBitrate = value; }
        }

        /// <summary>
        /// Gets or sets audio sample rate.
        /// </summary>
        /// <value>The ffmpe g_ audi o_ sample rate.</value>
        public int FFMPEG_AudioSampleRate
        {
            // Any int is kept as given. No list of supported sample rates is checked here.
            get { return ffmpegAudioSampleRate; }
            set { ffmpegAudioSampleRate = value; }
        }

        /// <summary>
        /// Gets or sets audio channels count.
        /// </summary>
        /// <value>The ffmpe g_ audi o_ channel s_ count.</value>
        public int FFMPEG_AudioChannels
        {
            get { return ffmpegAudioChannels; }
            set { ffmpegAudioChannels = value; }
        }

        /// <summary>
        /// Gets or sets video frame width.
        /// </summary>
        /// <value>The width of the ffmpe g_ video_.</value>
        public int FFMPEG_VideoWidth
        {
            // Width and height are independent of VideoInWidth and VideoInHeight. Setting one pair
            // never changes the other.
            get { return ffmpegVideoWidth; }
            set { ffmpegVideoWidth = value; }
        }

        /// <summary>
        /// Gets or sets video frame height.
        /// </summary>
        /// <value>The height of the ffmpe g_ video_.</value>
        public int FFMPEG_VideoHeight
        {
            get { return ffmpegVideoHeight; }
            set { ffmpegVideoHeight = value; }
        }

        /// <summary>
        /// Gets or sets aspect ratio width.
        /// </summary>
        /// <value>The ffmpe g_ aspect_ rati o_ w.</value>
        public int FFMPEG_AspectRatioW
        {
            // The aspect ratio is two separate ints with no reduction. 16:9 and 32:18 are stored
            // differently, and a zero in either part is accepted.
            get { return ffmpegAspectRatioW; }
            set { ffmpegAspectRatioW = value; }
        }

        /// <summary>
        /// Gets or sets aspect ratio height.
        /// </summary>
        /// <value>The ffmpe g_ aspect_ rati o_ h.</value>
        public int FFMPEG_AspectRatioH
        {
            get { return ffmpegAspectRatioH; }
            set { ffmpegAspectRatioH = value; }
        }

        /// <summary>
        /// Gets or sets video average bitrate value.
        /// </summary>
        /// <value>The ffmpe g_ video_ bitrate.</value>
        public int FFMPEG_VideoBitrate
        {
            get { return ffmpegVideoBitrate; }
            set { ffmpegVideoBitrate = value; }
        }

        /// <summary>
        /// Gets or sets video maximum bitrate value.
        /// </summary>
        /// <value>The ffmpe g_ video_ max bitrate.</value>
        public int FFMPEG_VideoMaxBitrate
        {
            get { return ffmpegVideoMaxBitrate; }
            set { ffmpegVideoMaxBitrate = value; }
        }

        /// <summary>
        /// Gets or sets video minimum bitrate value.
        /// </summary>
        /// <value>The ffmpe g_ video_ min bitrate.</value>
        public int FFMPEG_VideoMinBitrate
        {
            // Min, average and max video bitrates are not checked against one another. For
            // example, min 5000 with max 1000 would be kept as written.
            get { return ffmpegVideoMinBitrate; }
            set { ffmpegVideoMinBitrate = value; }
        }

        /// <summary>
        /// Gets or sets video buffer size value.
        /// </summary>
        /// <value>The ffmpe g_ video_ buffe r_ size.</value>
        public int FFMPEG_VideoBufferSize
        {
            // Not derived from the average, minimum or maximum bitrate. Each of these four numbers
            // is stored on its own.
            get { return ffmpegVideoBufferSize; }
            set { ffmpegVideoBufferSize = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether output video much be interlaced.
        /// </summary>
        /// <value><c>true</c> if ffmpe g_ interlace; otherwise, <c>false</c>.</value>
        public bool FFMPEG_Interlace
        {
            get { return ffmpegInterlace; }
            set { ffmpegInterlace = value; }
        }

        /// <summary>
        /// Gets or sets the video system (TV system, NTSC or PAL).
        /// </summary>
        /// <value>The ffmpe g_ T v_ system.</value>
        public VFFFMPEGTVSystem FFMPEG_TVSystem
        {
            get { return ffmpegTvSystem; }
            set { ffmpegTvSystem = value; }
        }

        /// <summary>
        /// Gets or sets output file format.
        /// </summary>
        /// <value>The ffmpe g_ outpu t_ format.</value>
        public VFFFMPEGOutputFormat FFMPEG_OutputFormat
        {
            // Any value of VFFFMPEGOutputFormat is stored, including values that are not named
            // members of the enum.
            get { return ffmpegOutputFormat; }
            set { ffmpegOutputFormat = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether AForge motion detection is enabled.
        /// </summary>
        /// <value><c>true</c> if AForg e_ moti o n_ detectio n_ enabled; otherwise, <c>false</c>.</value>
        public bool AForge_Motion_Detection_Enabled
        {
            // Only a flag. Setting it does not create or reset a detector or processor.
            get { return afMotionEnabled; }
            set { afMotionEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the type of the AForge motion processor.
        /// </summary>
        /// <value>The type of the AForg e_ moti o n_ detectio n_ processor.</value>
        public AFMotionProcessorType AForge_Motion_Detection_ProcessorType
        {
            get { return motionProcessorType; }
            set { motionProcessorType = value; }
        }

        /// <summary>
        /// Gets or sets the type of the AForge motion detector.
        /// </summary>
        /// <value>The type of the AForg e_ moti o n_ detectio n_ detector.</value>
        public AFMotionDetectorType AForge_Motion_Detection_DetectorType
        {
            get { return motionDetectorType; }
            set { motionDetectorType = value; }
        }

        /// <summary>
        /// Gets or sets the AForge difference threshold.
        /// </summary>
        /// <value>The AForg e_ moti o n_ detectio n_ difference threshold.</value>
        public int AForge_Motion_Detection_DifferenceThreshold
        {
            // Any int is accepted, including negative values. The setter applies no lower or upper
            // bound.
            get { return motionDifferenceThreshold; }
            set { motionDifferenceThreshold = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AForge suppress noise.
        /// </summary>
        /// <value><c>true</c> if AForg e_ moti o n_ detectio n_ suppres s_ noise; otherwise, <c>false</c>.</value>
        public bool AForge_Motion_Detection_SuppressNoise
        {
            get { return afMotionSuppressNoise; }
            set { afMotionSuppressNoise = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AForge keep edges of reported movements.
        /// </summary>
        /// <value><c>true</c> if AForg e_ moti o n_ detectio n_ keep objects edges; otherwise, <c>false</c>.</value>
        public bool AForge_Motion_Detection_KeepObjectsEdges
        {
            get { return afMotionKeepObjectsEdges; }
            set { afMotionKeepObjectsEdges = value; }
        }

        /// <summary>
        /// Gets or sets the color of AForge highlight.
        /// </summary>
        /// <value>The color of the AForg e_ moti o n_ detectio n_ highlight.</value>
        public System.Drawing.Color AForge_Motion_Detection_HighlightColor
        {
            // Color is a struct, so the stored value is a copy of the one assigned. Color.Empty is
            // accepted.
            get { return afMotionHighlightColor; }
            set { afMotionHighlightColor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AForge highlight motion regions.
        /// </summary>
        /// <value><c>true</c> if AForg e_ moti o n_ detectio n_ highlight motio n_ regions; otherwise, <c>false</c>.</value>
        public bool AForge_Motion_Detection_HighlightMotionRegions
        {
            // Independent of AForge_Motion_Detection_HighlightMotionGrid, so both highlight flags
            // can be true at the same time.
            get { return afMotionHighlightMotionRegions; }
            set { afMotionHighlightMotionRegions = value; }
        }

        /// <summary>
        /// Gets or sets the AForge minimum objects height.
        /// </summary>
        /// <value>The AForg e_ moti o n_ detectio n_ mi n_ objects height.</value>
        public int AForge_Motion_Detection_MinObjectsHeight
        {
            get { return motionMinObjectsHeight; }
            set { motionMinObjectsHeight = value; }
        }

        /// <summary>
        /// Gets or sets the AForge minimum objects width.
        /// </summary>
        /// <value>The AForg e_ moti o n_ detectio n_ mi n_ objects width.</value>
        public int AForge_Motion_Detection_MinObjectsWidth
        {
            // The minimum object width and height are independent. Neither one is compared with
            // the grid size or the frame size.
            get { return motionMinObjectsWidth; }
            set { motionMinObjectsWidth = value; }
        }

        /// <summary>
        /// Gets or sets the AForge grid height.
        /// </summary>
        /// <value>The AForg e_ moti o n_ detectio n_ gri d_ height.</value>
        public int AForge_Motion_Detection_GridHeight
        {
            get { return motionGridHeight; }
            set { motionGridHeight = value; }
        }

        /// <summary>
        /// Gets or sets the AForge width of the grid.
        /// </summary>
        /// <value>The width of the AForg e_ moti o n_ detectio n_ gri d_.</value>
        public int AForge_Motion_Detection_GridWidth
        {
            // Grid width and grid height are separate fields. Zero is accepted here.
            get { return motionGridWidth; }
            set { motionGridWidth = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AForge highlight motion grid.
        /// </summary>
        /// <value><c>true</c> if AForg e_ moti o n_ detectio n_ highlight motio n_ grid; otherwise, <c>false</c>.</value>
        public bool AForge_Motion_Detection_HighlightMotionGrid
        {
            get { return afMotionHighlightMotionGrid; }
            set { afMotionHighlightMotionGrid = value; }
        }

        /// <summary>
        /// Gets or sets the AForge amount of the motion to highlight.
        /// </summary>
        /// <value>The AForg e_ moti o n_ detectio n_ motio n_ amoun t_ t o_ highlight.</value>
        public float AForge_Motion_Detection_MotionAmountToHighlight
        {
            // A float is stored without a range check, so NaN, negatives and values above 1 are
            // all kept.
            get { return motionAmountToHighlight; }
            set { motionAmountToHighlight = value; }
        }

        /// <summary>
        /// Gets or sets WebM audio output mode.
        /// </summary>
        /// <value>The WebM_ Audio_ Mode.</value>
        public VFVorbisMode WebM_Audio_Mode
        {
            get { return vorbisMode; }
            set { vorbisMode = value; }
        }

        /// <summary>
        /// Gets or sets WebM audio bitrate average in kbps.
        /// </summary>
        /// <value>The WebM_ Audi o_ AvgBitRate.</value>
        public int WebM_Audio_AvgBitRate
        {
            get { return webMAudioAvgBitrate; }
            set { webMAudioAvgBitrate = value; }
        }

        /// <summary>
        /// Gets or sets WebM audio bitrate maximum in kbps.
        /// </summary>
        /// <value>The WebM_ Audi o_ MaxBitRate.</value>
        public int WebM_Audio_MaxBitRate
        {
            get { return webMAudioMaxBitrate; }
            set { webMAudioMaxBitrate = value; }
        }

        /// <summary>
        /// Gets or sets WebM audio bitrate minimum in kbps.
        /// </summary>
        /// <value>The WebM_ Audi o_ MinBitRate.</value>
        public int WebM_Audio_MinBitRate
        {
            // The minimum, average and maximum bitrates are three independent fields. Nothing here
            // enforces min <= avg <= max, so 128/96/64 would be kept exactly as written.
            get { return webMAudioMinBitrate; }
            set { webMAudioMinBitrate = value; }
        }

        /// <summary>
        /// Gets or sets WebM audio target quality (bv +25).
        /// </summary>
        /// <value>The WebM_ Audi o_ Quality.</value>
        public int WebM_Audio_Quality
        {
            // Stored without clamping, so whatever quality number is written is the number read
            // back. Per the summary, this is a quality target and not a bitrate in kbps.
            get { return webMAudioQuality; }
            set { webMAudioQuality = value; }
        }

        /// <summary>
        /// Gets or sets WebM video threads count.
        /// </summary>
        /// <value>The WebM_ Vide o_ threa d_ count.</value>
        public int WebM_Video_ThreadCount
        {
            // Zero and negative counts are stored unchanged.
            get { return webMVideoThreadCount; }
            set { webMVideoThreadCount = value; }
        }

        /// <summary>
        /// Gets or sets WebM video bitrate in kbps.
        /// </summary>
        /// <value>The WebM_ Vide o_ Bitrate.</value>
        public int WebM_Video_Bitrate
        {
            get { return webMVideoBitrate; }
            set { webMVideoBitrate = value; }
        }

        /// <summary>
        /// Gets or sets WebM video quality mode.
        /// </summary>
        /// <value>The WebM_ Vide o_ Mode.</value>
        public VP8QualityMode WebM_Video_Mode
        {
            get { return vp8Quality; }
            set { vp8Quality = value; }
        }

        /// <summary>
        /// Gets or sets WebM video encoding usage mode.
        /// </summary>
        /// <value>The WebM_ Vide o_ EndUsage.</value>
        public VP8EndUsageMode WebM_Video_EndUsage
        {
            get { return vp8EndUsage; }
            set { vp8EndUsage = value; }
        }

        /// <summary>
        /// Gets or sets BDA source name.
        /// </summary>
        /// <value>The BD a_ Source_ Name.</value>
        public string BDA_Source_Name
        {
            // Null and empty strings are stored as given. No device lookup happens when this is
            // set.
            get { return bdaSourceName; }
            set { bdaSourceName = value; }
        }

        /// <summary>
        /// Gets or sets BDA receiver name.
        /// </summary>
        /// <value>The BD a_ Receive r_ Name.</value>
        public string BDA_Receiver_Name
        {
            // Null and empty strings are stored as given, with the same rule as BDA_Source_Name.
            get { return bdaReceiverName; }
            set { bdaReceiverName = value; }
        }

        /// <summary>
        /// Gets or sets current BDA tuning parameters.
        /// </summary>
        /// <value>The BD a_ Tuning_ Parameters.</value>
        public VFBDATuningParameters BDA_TuningParameters
        {
            // Keeps the reference that was passed in; nothing is copied here. Null is accepted and
            // returned unchanged.
            get { return bdaTuningParameters; }
            set { bdaTuningParameters = value; }
        }

        /// <summary>
        /// Gets or sets value indicating type of BDA device (DVB-C or DVB-T).
        /// </summary>
        /// <value>The type of the B da_ source.</value>
        public VFBDAType BDA_SourceType
        {
            // Any value of VFBDAType is stored, including values that are not named members of the
            // enum.
            get { return bdaSourceType; }
            set { bdaSourceType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether separate capture enabled.
        /// </summary>
        /// <value><c>true</c> if separate_ capture_ enabled; otherwise, <c>false</c>.</value>
        public bool SeparateCapture_Enabled
        {
            // A plain flag with no side effects. Changing it starts or stops nothing by itself.
            get { return separateCaptureEnabled; }
            set { separateCaptureEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatically start capture.
        /// </summary>
        /// <value><c>true</c> if separate_ capture_ autostart capture; otherwise, <c>false</c>.</value>
        public bool SeparateCapture_AutostartCapture
        {
            // This flag is stored separately from SeparateCapture_Enabled. Setting it does not
            // turn on separate capture, and clearing SeparateCapture_Enabled does not clear it.
            get { return separateCaptureAutostart; }
            set { separateCaptureAutostart = value; }
        }

        /// <summary>
        /// Gets or sets the video in height.
        /// </summary>
        /// <value>The height of the video in.</value>
        public int VideoInHeight
        {
            // Any int is stored as given, including zero or negative values. The input frame size
            // is kept only as these two independent numbers.
            get { return videoInHeight; }
            set { videoInHeight = value; }
        }

        /// <summary>
        /// Gets or sets the video in width.
        /// </summary>
        /// <value>The width of the video in.</value>
        public int VideoInWidth
        {
            // Any int is stored as given, including zero or negative values, and the getter
            // returns that same value. No link to VideoInHeight is kept, so each dimension has to
            // be set on its own.
            get { return videoInWidth; }
            set { videoInWidth = value; }
        }

        /// <summary>
        /// Gets or sets the WPF map handle.
        /// </summary>
        /// <value>The WPF map.</value>
        public IntPtr WPFMap
        {
            // Stores the handle as given, with no check. IntPtr.Zero is accepted, and the getter
            // returns exactly the handle that was last set.
            get { return wpfMap; }
            set { wpfMap = value; }
        }
    }
}
