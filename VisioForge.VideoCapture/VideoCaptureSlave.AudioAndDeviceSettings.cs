using VisioForge.MediaFramework.Classes;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Video capture component.
    /// </summary>
    public sealed partial class VideoCaptureSlave : System.IDisposable
    {
        /// <summary>
        /// Gets or sets the filter for MP3 LAME's Recommended Settings - CRC Protected feature.
        /// </summary>
        /// <value>The audio LAM e_ CR c_ protected.</value>
        public bool Audio_LAME_CRC_Protected
        {
            get
            {
                return this.audioLameCrcProtected;
            }

            set
            {
                // Stored in audioLameCrcProtected. Setting it has no other effect in this setter.
                this.audioLameCrcProtected = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output to Disable Short Blocks mode.
        /// </summary>
        /// <value>The audio LAM e_ disabl e_ shor t_ blocks.</value>
        public bool Audio_LAME_Disable_Short_Blocks
        {
            get
            {
                return this.audioLameDisableShortBlocks;
            }

            set
            {
                // Stored in audioLameDisableShortBlocks. Nothing else is updated when it changes.
                this.audioLameDisableShortBlocks = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output Enable Xing VBR to Tag.
        /// </summary>
        /// <value>The audio LAM e_ enabl e_ xin g_ VB r_ tag.</value>
        public bool Audio_LAME_Enable_Xing_VBR_Tag
        {
            get
            {
                return this.audioLameEnableXingVbrTag;
            }

            set
            {
                // Stored in audioLameEnableXingVbrTag and read back unchanged by the getter.
                this.audioLameEnableXingVbrTag = value;
            }
        }

        /// <summary>
        /// Gets or sets the output Audio LAME Encoding Quality.
        /// </summary>
        /// <value>The audio LAM e_ encodin g_ quality.</value>
        public int Audio_LAME_Encoding_Quality
        {
            get
            {
                return this.audioLameEncodingQuality;
            }

            // Stored in audioLameEncodingQuality with no range check. Zero, negative and large values are kept
            // as given.
            set
            {
                this.audioLameEncodingQuality = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to Audio LAME Force Mono.
        /// </summary>
        /// <value>The audio LAM e_ forc e_ mono.</value>
        public bool Audio_LAME_Force_Mono
        {
            get
            {
                return this.audioLameForceMono;
            }

            set
            {
                // Stored in audioLameForceMono. The setter has no side effects.
                this.audioLameForceMono = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME to Keep All Frequencies.
        /// </summary>
        /// <value>The audio LAM e_ kee p_ al l_ frequencies.</value>
        public bool Audio_LAME_Keep_All_Frequencies
        {
            get
            {
                return this.audioLameKeepAllFrequencies;
            }

            set
            {
                // Stored in audioLameKeepAllFrequencies. The setter has no side effects.
                this.audioLameKeepAllFrequencies = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to Audio LAME output Mode Fixed.
        /// </summary>
        /// <value>The audio LAM e_ mode_ fixed.</value>
        public bool Audio_LAME_Mode_Fixed
        {
            get
            {
                return this.audioLameModeFixed;
            }

            set
            {
                // Stored in audioLameModeFixed. The setter has no side effects.
                this.audioLameModeFixed = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME is Original.
        /// </summary>
        /// <value>The original.</value>
        public bool Audio_LAME_Original
        {
            get
            {
                return this.audioLameOriginal;
            }

            set
            {
                // Stored in audioLameOriginal. The setter has no side effects.
                this.audioLameOriginal = value;
            }
        }

        /// <summary>
        /// Gets or sets the Audio LAME Sample Rate.
        /// </summary>
        /// <value>The audio LAM e_ sampl e_ rate.</value>
        public int Audio_LAME_Sample_Rate
        {
            get
            {
                return this.audioLameSampleRate;
            }

            set
            {
                // Stored in audioLameSampleRate as any int. No sample rate is validated here, so 0 or a
                // negative value is accepted.
                this.audioLameSampleRate = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output to Strictly Enforce VBR Mi Bitrate mode.
        /// </summary>
        /// <value>The audio LAM e_ strictl y_ enforc e_ v b r_ mi n_ bitrate.</value>
        public bool Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate
        {
            get
            {
                return this.audioLameStrictlyEnforceVbrMinBitrate;
            }

            set
            {
                // Stored in audioLameStrictlyEnforceVbrMinBitrate. The setter has no side effects.
                this.audioLameStrictlyEnforceVbrMinBitrate = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output to Strict ISO Compliance mode.
        /// </summary>
        /// <value>The audio LAM e_ stric t_ is o_ compliance.</value>
        public bool Audio_LAME_Strict_ISO_Compliance
        {
            get
            {
                return this.audioLameStrictIsoCompliance;
            }

            set
            {
                // Stored in audioLameStrictIsoCompliance. The setter has no side effects.
                this.audioLameStrictIsoCompliance = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME will be used in AVI.
        /// </summary>
        /// <value>The audio LAM e_ use in AVI.</value>
        public bool Audio_LAME_UseInAVI
        {
            get
            {
                return this.audioLameUseInAvi;
            }

            set
            {
                // Stored in audioLameUseInAvi. The setter has no side effects.
                this.audioLameUseInAvi = value;
            }
        }

        /// <summary>
        /// Gets or sets the Audio LAME output VBR Max Bitrate.
        /// </summary>
        /// <value>The audio LAM e_ VB r_ ma x_ bitrate.</value>
        public int Audio_LAME_VBR_Max_Bitrate
        {
            get
            {
                return this.audioLameVbrMaxBitrate;
            }

            set
            {
                // Stored in audioLameVbrMaxBitrate. It is not compared with Audio_LAME_VBR_Min_Bitrate, so a
                // max below the min is kept as given.
                this.audioLameVbrMaxBitrate = value;
            }
        }

        /// <summary>
        /// Gets or sets the Audio LAME output VBR Min Bitrate.
        /// </summary>
        /// <value>The audio LAM e_ VB r_ mi n_ bitrate.</value>
        public int Audio_LAME_VBR_Min_Bitrate
        {
            get
            {
                return this.audioLameVbrMinBitrate;
            }

            set
            {
                // Stored in audioLameVbrMinBitrate. It is not compared with Audio_LAME_VBR_Max_Bitrate, and any int
                // is accepted.
                this.audioLameVbrMinBitrate = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output to VBR mode.
        /// </summary>
        /// <value>The audio LAM e_ VB r_ mode.</value>
        public bool Audio_LAME_VBR_Mode
        {
            get
            {
                return this.audioLameVbrMode;
            }

            set
            {
                // Stored in audioLameVbrMode. The setter has no side effects.
                this.audioLameVbrMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the Audio LAME output VBR Quality.
        /// </summary>
        /// <value>The audio LAM e_ VB r_ quality.</value>
        public int Audio_LAME_VBR_Quality
        {
            get
            {
                return this.audioLameVbrQuality;
            }

            set
            {
                // Stored in audioLameVbrQuality with no range check.
                this.audioLameVbrQuality = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Audio LAME output to Voice Encoding Mode.
        /// </summary>
        /// <value>The audio LAM e_ voic e_ encodin g_ mode.</value>
        public bool Audio_LAME_Voice_Encoding_Mode
        {
            get
            {
                return this.audioLameVoiceEncodingMode;
            }

            set
            {
                // Stored in audioLameVoiceEncodingMode. The setter has no side effects.
                this.audioLameVoiceEncodingMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the output name of the Audio device.
        /// </summary>
        /// <value>The name of the audio output device.</value>
        [System.ComponentModel.Localizable(false)]
        public string Audio_OutputDevice
        {
            get
            {
                return this.audioOutputDevice;
            }

            set
            {
                // Kept in audioOutputDevice as given. Null and empty names are not rejected, and the
                // device is not looked up here.
                this.audioOutputDevice = value;
            }
        }

        /// <summary>
        /// Gets or sets if audio should played to the speakers.
        /// </summary>
        /// <value><c>true</c> if audio should palyed to speakers; otherwise, <c>false</c>.</value>
        public bool Audio_PlayAudio
        {
            get
            {
                return this.audioPlayAudio;
            }

            set
            {
                // Stored in audioPlayAudio. Changing it here does not start or stop playback by
                // itself.
                this.audioPlayAudio = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to record audio.
        /// </summary>
        /// <value><c>true</c> if audio should be recorded to file; otherwise, <c>false</c>.</value>
        public bool Audio_RecordAudio
        {
            get
            {
                return this.audioRecordAudio;
            }

            set
            {
                // Stored in audioRecordAudio. Changing it here does not start or stop recording by itself.
                this.audioRecordAudio = value;
            }
        }

        /// <summary>
        /// Gets or sets if compression should be used in the audio renderer.
        /// </summary>
        /// <value><c>true</c> if audio compression is used; otherwise, <c>false</c>.</value>
        public bool Audio_Use_Compression
        {
            get
            {
                return this.audioUseCompression;
            }

            set
            {
                // Stored in audioUseCompression. The setter has no side effects.
                this.audioUseCompression = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use VU (Volume Unit) Meter.
        /// </summary>
        /// <value>
        /// <c>true</c> if Volume Unit (VU) Meter should be used; otherwise, <c>false</c>.
        /// </value>
        public bool Audio_VUMeter_Enabled
        {
            get
            {
                return this.audioVuMeterEnabled;
            }

            set
            {
                // Stored in audioVuMeterEnabled. The setter has no side effects.
                this.audioVuMeterEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the high contrast value for chroma key.
        /// </summary>
        /// <value>The chroma key contrast high.</value>
        public int ChromaKey_ContrastHigh
        {
            get
            {
                return this.chromaKeyContrastHigh;
            }

            // The field is written before the effects filter is checked, so the getter returns the
            // new value even when no filter exists yet.
            set
            {
                this.chromaKeyContrastHigh = value;
                // With no effects filter, the value is only kept in chromaKeyContrastHigh and nothing
                // is pushed to video processing.
                if (this.videoEffects != null)
                {
                    // The filter gets the same int the caller passed, with no clamping or range
                    // check on the way.
                    this.videoEffects.ChromaContrastHigh = value;
                    // Update runs after every single change. Setting high contrast, low contrast
                    // and color one after another calls it three times.
                    this.videoEffects.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the low contrast value for chroma key.
        /// </summary>
        /// <value>The chroma key contrast low.</value>
        public int ChromaKey_ContrastLow
        {
            get
            {
                return this.chromaKeyContrastLow;
            }

            set
            {
                // Written before the filter check, so the getter reflects the new value whether or
                // not the filter exists.
                this.chromaKeyContrastLow = value;
                // With no effects filter, the value is only kept in chromaKeyContrastLow.
                if (this.videoEffects != null)
                {
                    // The value is not compared with ChromaKey_ContrastHigh, so a low value above
                    // the high one is passed through as given.
                    this.videoEffects.ChromaContrastLow = value;
                    // A separate Update per property, as in the other chroma key setters.
                    this.videoEffects.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ChromaKey is enabled.
        /// </summary>
        /// <value><c>true</c> if chroma key is enabled; otherwise, <c>false</c>.</value>
        public bool ChromaKey_Enabled
        {
            get
            {
                return this.chromaKeyEnabled;
            }

            set
            {
                // Only stored in chromaKeyEnabled. Unlike the contrast and color setters, this
                // setter does not touch videoEffects or call Update.
                this.chromaKeyEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the color value for chroma key.
        /// </summary>
        /// <value>The chroma key color.</value>
        public VisioForge.Types.VFChromaColor ChromaKey_Color
        {
            get
            {
                return this.chromaKeyColor;
            }

            set
            {
                // Kept in the field first, so the getter returns the new color even before an
                // effects filter exists.
                this.chromaKeyColor = value;
                
                // Without an effects filter, nothing beyond chromaKeyColor changes.
                if (this.videoEffects != null)
                {
                    this.videoEffects.ChromaColor = value;
                    // Applies the color at once. Each chroma key setter triggers its own Update.
                    this.videoEffects.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image filename for chroma key.
        /// </summary>
        /// <value>The image filename.</value>
        public string ChromaKey_ImageFilename
        {
            get
            {
                return this.chromaKeyImageFilename;
            }

            set
            {
                // Stored in chromaKeyImageFilename as given. A null or empty name is not rejected, and the
                // path is not checked for existence.
                this.chromaKeyImageFilename = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom audio codec's filter name.
        /// </summary>
        /// <value>The name of the custom output audio codec.</value>
        public string Custom_Output_Audio_Codec
        {
            get
            {
                return this.customOutputAudioCodec;
            }

            set
            {
                // Kept in customOutputAudioCodec as given. The filter name is not looked up or validated
                // here.
                this.customOutputAudioCodec = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ['Audio Compressors Category'] should be used for audio codec.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ['Audio Compressors Category'] should be used for audio codec; otherwise, <c>false</c>.
        /// </value>
        public bool Custom_Output_Audio_Codec_Use_Filters_Category
        {
            get
            {
                return this.customOutputAudioCodecUseFiltersCategory;
            }

            set
            {
                // Stored in customOutputAudioCodecUseFiltersCategory. The setter has no side effects.
                this.customOutputAudioCodecUseFiltersCategory = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ['External Muxer Is Encoder'] should be used for multiplexer.
        /// </summary>
        /// <value><c>true</c> if ['External Muxer Is Encoder'] should be used for multiplexer; otherwise, <c>false</c>.</value>
        public bool Custom_Output_Mux_Filter_Is_Encoder
        {
            get
            {
                return this.customOutputMuxFilterIsEncoder;
            }

            set
            {
                // Stored in customOutputMuxFilterIsEncoder. The setter has no side effects.
                this.customOutputMuxFilterIsEncoder = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom multiplexer filter name.
        /// </summary>
        /// <value>The name of the custom output multiplexer filter.</value>
        public string Custom_Output_Mux_Filter_Name
        {
            get
            {
                return this.customOutputMuxFilterName;
            }

            set
            {
                // Kept in customOutputMuxFilterName as given. Null and empty names are not rejected.
                this.customOutputMuxFilterName = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom FileWriter filter name.
        /// </summary>
        /// <value>The name of the custom output FileWriter filter.</value>
        public string Custom_Output_Special_FileWriter_Filter_Name
        {
            get
            {
                return this.customOutputSpecialFileWriterFilterName;
            }

            set
            {
                // Kept in customOutputSpecialFileWriterFilterName as given. Null and empty names are not rejected.
                this.customOutputSpecialFileWriterFilterName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ['Special FileWriter Filter Needed'] should be used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ['Special FileWriter Filter Needed'] should be used; otherwise, <c>false</c>.
        /// </value>
        public bool Custom_Output_Special_FileWriter_Needed
        {
            get
            {
                return this.customOutputSpecialFileWriterNeeded;
            }

            set
            {
                // Stored in customOutputSpecialFileWriterNeeded. The setter has no side effects.
                this.customOutputSpecialFileWriterNeeded = value;
            }
        }

        /// <summary>
        /// Gets or sets the custom video codec's filter name.
        /// </summary>
        /// <value>The name of the custom output video codec.</value>
        public string Custom_Output_Video_Codec
        {
            get
            {
                return this.customOutputVideoCodec;
            }

            set
            {
                // Kept in customOutputVideoCodec as given. The filter name is not looked up or validated
                // here.
                this.customOutputVideoCodec = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ['Video Compressor Category'] should be used for video codec.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ['Video Compressor Category'] should be used for video codec; otherwise, <c>false</c>.
        /// </value>
        public bool Custom_Output_Video_Codec_Use_Filters_Category
        {
            get
            {
                return this.customOutputVideoCodecUseFiltersCategory;
            }

            set
            {
                // Stored in customOutputVideoCodecUseFiltersCategory. The setter has no side effects.
                this.customOutputVideoCodecUseFiltersCategory = value;
            }
        }

        /// <summary>
        /// Gets or sets the debug directory.
        /// </summary>
        /// <value>The debug dir.</value>
        [System.ComponentModel.Localizable(false)]
        public string Debug_Dir
        {
            get
            {
                return this.debugDir;
            }

            set
            {
                // Kept in debugDir as given. The directory is neither created nor checked here.
                this.debugDir = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether debug mode is active.
        /// </summary>
        /// <value><c>true</c> if debug mode is active; otherwise, <c>false</c>.</value>
        public bool Debug_Mode
        {
            get
            {
                return this.debugMode;
            }

            set
            {
                // Stored in debugMode. The setter has no side effects.
                this.debugMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the DV capture audio channels.
        /// </summary>
        /// <value>The DV capture audio channels.</value>
        public int DV_Capture_Audio_Channels
        {
            get
            {
                return this.dvCaptureAudioChannels;
            }

            set
            {
                // Stored in dvCaptureAudioChannels with no check. A channel count of 0 or a negative value is
                // accepted.
                this.dvCaptureAudioChannels = value;
            }
        }

        /// <summary>
        /// Gets or sets the DV capture audio sample rate.
        /// </summary>
        /// <value>The DV capture audio sample rate.</value>
        public int DV_Capture_Audio_SampleRate
        {
            get
            {
                return this.dvCaptureAudioSampleRate;
            }

            set
            {
                // Stored in dvCaptureAudioSampleRate with no check on the rate.
                this.dvCaptureAudioSampleRate = value;
            }
        }

        /// <summary>
        /// Gets or sets the kind of DV capture.
        /// </summary>
        /// <value>The kind of DV capture.</value>
        public bool DV_Capture_Type2
        {
            get
            {
                return this.dvCaptureType2;
            }

            set
            {
                // Stored in dvCaptureType2. The setter has no side effects.
                this.dvCaptureType2 = value;
            }
        }

        /// <summary>
        /// Gets or sets the DV capture video format (NTSC/PAL).
        /// </summary>
        /// <value>The DV capture video format.</value>
        public VFDVVideoFormat DV_Capture_Video_Format
        {
            get
            {
                return this.dvVideoFormat;
            }

            set
            {
                // C# enums accept any cast underlying value, and the setter does not check that it
                // names a defined member.
                this.dvVideoFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the DV decoder video resolution.
        /// </summary>
        /// <value>The DV decoder video resolution.</value>
        public VFDVVideoResolution DV_Decoder_Video_Resolution
        {
            get
            {
                return this.dvResolution;
            }

            set
            {
                // Stored without checking that the value is a defined VFDVVideoResolution member.
                this.dvResolution = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use resize when saving still frames.
        /// </summary>
        /// <value><c>true</c> if frame should be resized when saving to disk; otherwise, <c>false</c>.</value>
        public bool Frame_Save_Resize
        {
            get
            {
                return this.frameSaveResize;
            }

            set
            {
                // Stored in frameSaveResize. The width and height below are kept whether or not
                // this is true.
                this.frameSaveResize = value;
            }
        }

        /// <summary>
        /// Gets or sets the height for resizing still frames.
        /// </summary>
        /// <value>The frame resize to height.</value>
        public int Frame_Save_Resize_Height
        {
            get
            {
                return this.frameSaveResizeHeight;
            }

            set
            {
                // Stored in frameSaveResizeHeight with no check. A height of 0 or a negative value is
                // accepted.
                this.frameSaveResizeHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the width for resizing still frames.
        /// </summary>
        /// <value>The frame resize to width.</value>
        public int Frame_Save_Resize_Width
        {
            get
            {
                return this.frameSaveResizeWidth;
            }

            set
            {
                // Stored in frameSaveResizeWidth with no check. A width of 0 or a negative value is
                // accepted.
                this.frameSaveResizeWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the frame zoom ratio.
        /// </summary>
        /// <value>The frame zoom ratio.</value>
        public double Frame_Save_ZoomRatio
        {
            get
            {
                return this.zoomFactor;
            }

            set
            {
                // Any double is stored in zoomFactor, including 0, negative values and NaN.
                this.zoomFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets the IP camera type.
        /// </summary>
        /// <value>The type of the IP camera.</value>
        public VFIPSource IP_Camera_Type
        {
            get
            {
                return this.ipSource;
            }

            set
            {
                // Stored without checking that the value is a defined VFIPSource member.
                this.ipSource = value;
            }
        }

        /// <summary>
        /// Gets or sets the IP camera URL.
        /// </summary>
        /// <value>The IP camera URL.</value>
        public string IP_Camera_URL
        {
            get
            {
                return this.ipCameraUrl;
            }

            set
            {
                // Kept in ipCameraUrl as given. The URL is not parsed or validated here.
                this.ipCameraUrl = value;
            }
        }

        /// <summary>
        /// Gets or sets the login name for IP camera.
        /// </summary>
        /// <value>The IP camera login name.</value>
        public string IP_Camera_Login
        {
            get
            {
                return this.ipCameraLogin;
            }

            set
            {
                // Kept in ipCameraLogin as given. Null and empty are accepted.
                this.ipCameraLogin = value;
            }
        }

        /// <summary>
        /// Gets or sets the password for IP camera.
        /// </summary>
        /// <value>The IP camera password.</value>
        public string IP_Camera_Password
        {
            get
            {
                return this.ipCameraPassword;
            }

            set
            {
                // Kept in ipCameraPassword as a plain string, exactly as passed.
                this.ipCameraPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to capture audio from IP camera.
        /// </summary>
        /// <value><c>true</c> if audio should be captured from IP camera; otherwise, <c>false</c>.</value>
        public bool IP_Camera_Audio_Capture
        {
            get
            {
                return this.ipCameraAudioCapture;
            }

            set
            {
                // Stored in ipCameraAudioCapture. The setter has no side effects.
                this.ipCameraAudioCapture = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether FFMPEG is used as a capture engine.
        /// </summary>
        /// <value><c>true</c> if FFMPEG is used as a capture engine; otherwise, <c>false</c>.</value>
        public bool IP_Camera_FFMPEG_Capture
        {
            get
            {
                return this.ipCameraFfmpegCapture;
            }

            set
            {
                // Stored in ipCameraFfmpegCapture. The setter has no side effects.
                this.ipCameraFfmpegCapture = value;
            }
        }

        /// <summary>
        /// Gets or sets the IP camera width.
        /// </summary>
        /// <value>The width of the IP camera.</value>
        public int IP_Camera_Width
        {
            get
            {
                return this.ipCameraWidth;
            }

            set
            {
                // Stored in ipCameraWidth with no check. A width of 0 or a negative value is accepted.
                this.ipCameraWidth = value;
            }
        }
    }
}
