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
                return this.isPreviewEnabled;
            }

            set
            {
                // Stored in isPreviewEnabled. Setting it has no other effect in this setter.
                this.isPreviewEnabled = value;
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
                return this.useHardwareEncoder;
            }

            set
            {
                // Stored in useHardwareEncoder. Nothing else is updated when it changes.
                this.useHardwareEncoder = value;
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
                return this.isScreenCapture;
            }

            set
            {
                // Stored in isScreenCapture and read back unchanged by the getter.
                this.isScreenCapture = value;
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
                return this.brightness;
            }

            // Stored in brightness with no range check. Zero, negative and large values are kept
            // as given.
            set
            {
                this.brightness = value;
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
                return this.isDeinterlaced;
            }

            set
            {
                // Stored in isDeinterlaced. The setter has no side effects.
                this.isDeinterlaced = value;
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
                return this.isMirrored;
            }

            set
            {
                // Stored in isMirrored. The setter has no side effects.
                this.isMirrored = value;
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
                return this.isFlipped;
            }

            set
            {
                // Stored in isFlipped. The setter has no side effects.
                this.isFlipped = value;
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
                return this.isRotated;
            }

            set
            {
                // Stored in isRotated. The setter has no side effects.
                this.isRotated = value;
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
                return this.contrast;
            }

            set
            {
                // Stored in contrast as any int. No sample rate is validated here, so 0 or a
                // negative value is accepted.
                this.contrast = value;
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
                return this.isSubtitleEnabled;
            }

            set
            {
                // Stored in isSubtitleEnabled. The setter has no side effects.
                this.isSubtitleEnabled = value;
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
                return this.c4kQYMigoK;
            }

            set
            {
                // Stored in c4kQYMigoK. The setter has no side effects.
                this.c4kQYMigoK = value;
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
                return this.isDrawing;
            }

            set
            {
                // Stored in isDrawing. The setter has no side effects.
                this.isDrawing = value;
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
                return this.saturation;
            }

            set
            {
                // Stored in saturation. It is not compared with Audio_LAME_VBR_Min_Bitrate, so a
                // max below the min is kept as given.
                this.saturation = value;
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
                return this.hue;
            }

            set
            {
                // Stored in hue. It is not compared with Audio_LAME_VBR_Max_Bitrate, and any int
                // is accepted.
                this.hue = value;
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
                return this.isRecordingAudio;
            }

            set
            {
                // Stored in isRecordingAudio. The setter has no side effects.
                this.isRecordingAudio = value;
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
                return this.gamma;
            }

            set
            {
                // Stored in gamma with no range check.
                this.gamma = value;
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
                return this.isProcessing;
            }

            set
            {
                // Stored in isProcessing. The setter has no side effects.
                this.isProcessing = value;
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
                return this.sourceUrl;
            }

            set
            {
                // Kept in sourceUrl as given. Null and empty names are not rejected, and the
                // device is not looked up here.
                this.sourceUrl = value;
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
                return this.isConnected;
            }

            set
            {
                // Stored in isConnected. Changing it here does not start or stop playback by
                // itself.
                this.isConnected = value;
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
                return this.isLocked;
            }

            set
            {
                // Stored in isLocked. Changing it here does not start or stop recording by itself.
                this.isLocked = value;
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
                return this.isStreaming;
            }

            set
            {
                // Stored in isStreaming. The setter has no side effects.
                this.isStreaming = value;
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
                return this.isMultiThreaded;
            }

            set
            {
                // Stored in isMultiThreaded. The setter has no side effects.
                this.isMultiThreaded = value;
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
                return this.effectParameterOne;
            }

            // The field is written before the effects filter is checked, so the getter returns the
            // new value even when no filter exists yet.
            set
            {
                this.effectParameterOne = value;
                // With no effects filter, the value is only kept in effectParameterOne and nothing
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
                return this.effectParameterTwo;
            }

            set
            {
                // Written before the filter check, so the getter reflects the new value whether or
                // not the filter exists.
                this.effectParameterTwo = value;
                // With no effects filter, the value is only kept in effectParameterTwo.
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
                return this.isSnapshotEnabled;
            }

            set
            {
                // Only stored in isSnapshotEnabled. Unlike the contrast and color setters, this
                // setter does not touch videoEffects or call Update.
                this.isSnapshotEnabled = value;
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
                return this.snapshotFolder;
            }

            set
            {
                // Stored in snapshotFolder as given. A null or empty name is not rejected, and the
                // path is not checked for existence.
                this.snapshotFolder = value;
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
                return this.snapshotPrefix;
            }

            set
            {
                // Kept in snapshotPrefix as given. The filter name is not looked up or validated
                // here.
                this.snapshotPrefix = value;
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
                return this.isTimestampEnabled;
            }

            set
            {
                // Stored in isTimestampEnabled. The setter has no side effects.
                this.isTimestampEnabled = value;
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
                return this.isFullScreen;
            }

            set
            {
                // Stored in isFullScreen. The setter has no side effects.
                this.isFullScreen = value;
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
                return this.logoPath;
            }

            set
            {
                // Kept in logoPath as given. Null and empty names are not rejected.
                this.logoPath = value;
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
                return this.fontName;
            }

            set
            {
                // Kept in fontName as given. Null and empty names are not rejected.
                this.fontName = value;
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
                return this.isBorderless;
            }

            set
            {
                // Stored in isBorderless. The setter has no side effects.
                this.isBorderless = value;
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
                return this.textOverlay;
            }

            set
            {
                // Kept in textOverlay as given. The filter name is not looked up or validated
                // here.
                this.textOverlay = value;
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
                return this.isAlwaysOnTop;
            }

            set
            {
                // Stored in isAlwaysOnTop. The setter has no side effects.
                this.isAlwaysOnTop = value;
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
                return this.captionText;
            }

            set
            {
                // Kept in captionText as given. The directory is neither created nor checked here.
                this.captionText = value;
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
                return this.isAudioMixed;
            }

            set
            {
                // Stored in isAudioMixed. The setter has no side effects.
                this.isAudioMixed = value;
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
                return this.posX;
            }

            set
            {
                // Stored in posX with no check. A channel count of 0 or a negative value is
                // accepted.
                this.posX = value;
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
                return this.posY;
            }

            set
            {
                // Stored in posY with no check on the rate.
                this.posY = value;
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
                return this.isCropped;
            }

            set
            {
                // Stored in isCropped. The setter has no side effects.
                this.isCropped = value;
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
                return this.isDvWidescreen;
            }

            set
            {
                // Stored in isDvWidescreen. The width and height below are kept whether or not
                // this is true.
                this.isDvWidescreen = value;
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
                return this.timeoutMs;
            }

            set
            {
                // Stored in timeoutMs with no check. A height of 0 or a negative value is
                // accepted.
                this.timeoutMs = value;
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
                return this.retryLimit;
            }

            set
            {
                // Stored in retryLimit with no check. A width of 0 or a negative value is
                // accepted.
                this.retryLimit = value;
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
                return this.ipAddress;
            }

            set
            {
                // Kept in ipAddress as given. The URL is not parsed or validated here.
                this.ipAddress = value;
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
                return this.multicastAddress;
            }

            set
            {
                // Kept in multicastAddress as given. Null and empty are accepted.
                this.multicastAddress = value;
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
                return this.streamUrl;
            }

            set
            {
                // Kept in streamUrl as a plain string, exactly as passed.
                this.streamUrl = value;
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
                return this.isIpVideoEnabled;
            }

            set
            {
                // Stored in isIpVideoEnabled. The setter has no side effects.
                this.isIpVideoEnabled = value;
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
                return this.isTtlEnabled;
            }

            set
            {
                // Stored in isTtlEnabled. The setter has no side effects.
                this.isTtlEnabled = value;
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
                return this.ttl;
            }

            set
            {
                // Stored in ttl with no check. A width of 0 or a negative value is accepted.
                this.ttl = value;
            }
        }
    }
}
