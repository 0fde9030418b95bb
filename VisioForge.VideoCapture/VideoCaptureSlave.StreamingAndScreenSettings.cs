namespace VisioForge.VideoCapture
{
    using System;
    using System.Runtime.CompilerServices;
    using VisioForge.Types;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Set vertical frame size for IP camera in pixels
        /// </summary>
        public int IP_Camera_Height
        {
            // Every accessor in this file is marked NoInlining, so each get and set runs as a
            // real method call instead of being folded into the caller by the JIT.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The IP camera height is stored as given, with no check for zero or negative
                // pixel counts.
                return this.ipCameraHeight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ipCameraHeight = value;
            }
        }

        /// <summary>
        /// Enable or disable IP camera debugging
        /// </summary>
        public bool IP_Camera_Debug_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ipCameraDebugEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ipCameraDebugEnabled = value;
            }
        }

        /// <summary>
        /// Set IP camera debug log file name
        /// </summary>
        public string IP_Camera_Debug_Filename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ipCameraDebugFilename;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.ipCameraDebugFilename = value;
            }
        }

        /// <summary>
        /// Set capture mode
        /// </summary>
        public VFVideoCaptureMode Mode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// enable or disable compare to blue
        /// </summary>
        public bool MotionDetection_Compare_Blue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionCompareBlue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionCompareBlue = value;
            }
        }

        /// <summary>
        /// enable or disable compare to green
        /// </summary>
        public bool MotionDetection_Compare_Green
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionCompareGreen;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionCompareGreen = value;
            }
        }

        /// <summary>
        /// Enable or disable compare to greyscale
        /// </summary>
        public bool MotionDetection_Compare_Greyscale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionCompareGreyscale;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionCompareGreyscale = value;
            }
        }

        /// <summary>
        /// enable or disable compare to red
        /// </summary>
        public bool MotionDetection_Compare_Red
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionCompareRed;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionCompareRed = value;
            }
        }

        /// <summary>
        /// Video frames can be quite large (640x480x2 bytes)
        /// This is why you may want to drop frames with no motion as soon as possible.
        /// C# client can decide if it needs the frame based on differences metric.
        /// </summary>
        public bool MotionDetection_DropFrames_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionDropFramesEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionDropFramesEnabled = value;
            }
        }

        /// <summary>
        /// If C# asks to drop frames that have low amount of differences, set the threshold here
        /// </summary>
        public int MotionDetection_DropFrames_Threshold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionDropFramesThreshold;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionDropFramesThreshold = value;
            }
        }

        /// <summary>
        /// Enable or disable motion detection (only works with IP camera and webcam and screen capture)
        /// </summary>
        public bool MotionDetection_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionEnabled = value;
            }
        }

        /// <summary>
        /// If there is not enough time gap between two frames, the frame is not processed
        /// </summary>
        public int MotionDetection_FrameInterval
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionFrameInterval;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionFrameInterval = value;
            }
        }

        /// <summary>
        /// Set highlight color for differences
        /// </summary>
        public int MotionDetection_Highlight_Color
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionHighlightColor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionHighlightColor = value;
            }
        }

        /// <summary>
        /// if enabled, differences will be highlighted instead of counted
        /// </summary>
        public bool MotionDetection_Highlight_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionHighlightEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionHighlightEnabled = value;
            }
        }

        /// <summary>
        /// The minimum number of differences required to trigger highlight
        /// </summary>
        public int MotionDetection_Highlight_Threshold
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionHighlightThreshold;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionHighlightThreshold = value;
            }
        }

        /// <summary>
        /// Set motion detection matrix height (number of rows in the matrix)
        /// </summary>
        public int MotionDetection_Matrix_Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionMatrixHeight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionMatrixHeight = value;
            }
        }

        /// <summary>
        /// Set motion detection matrix width (number of columns in the matrix)
        /// </summary>
        public int MotionDetection_Matrix_Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.motionMatrixWidth;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.motionMatrixWidth = value;
            }
        }

        /// <summary>
        /// Set MPEG-1 audio decoder source filter name
        /// </summary>
        public string MPEG_Audio_Decoder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mpegAudioDecoder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.mpegAudioDecoder = value;
            }
        }

        /// <summary>
        /// Set MPEG-1 video decoder source filter name
        /// </summary>
        public string MPEG_Video_Decoder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mpegVideoDecoder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.mpegVideoDecoder = value;
            }
        }

        /// <summary>
        /// Enable or disable multiple monitor option. Slave video capture can capture complete virtual desktop/multiple monitors (Windows 98 or higher).
        /// </summary>
        public bool MultiScreen_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.multiScreenEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.multiScreenEnabled = value;
            }
        }

        /// <summary>
        /// Enable or disable audio
        /// </summary>
        public bool Network_Streaming_Audio_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingAudioEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingAudioEnabled = value;
            }
        }

        /// <summary>
        /// Enable or disable network streaming
        /// </summary>
        public bool Network_Streaming_Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingEnabled = value;
            }
        }

        /// <summary>
        /// Set network streaming format. Note: on Windows Vista or XP SP2 or higher, MPEG-1 network streaming is not supported.
        /// </summary>
        public VFNetworkStreamingFormat Network_Streaming_Format
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingFormat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingFormat = value;
            }
        }

        /// <summary>
        /// Maximum clients connections for WMV network streaming
        /// </summary>
        public int Network_Streaming_WMV_Maximum_Clients
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingWmvMaxClients;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingWmvMaxClients = value;
            }
        }

        /// <summary>
        /// Set network streaming port. Port must be opened on the firewall
        /// </summary>
        public int Network_Streaming_Network_Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingPort;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingPort = value;
            }
        }

        /// <summary>
        /// Set network | IP URL for network streaming
        /// </summary>
        public string Network_Streaming_URL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingUrl;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingUrl = value;
            }
        }

        /// <summary>
        /// Enable or disable WMV settings
        /// </summary>
        public bool Network_Streaming_WMV_UseMain_WMV_Settings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingWmvUseMainSettings;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingWmvUseMainSettings = value;
            }
        }

        /// <summary>
        /// Load WMV profile from file (if network streaming and WMV and WMV settings is not used)
        /// </summary>
        public string Network_Streaming_WMV_Profile_FileName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingWmvProfileFileName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingWmvProfileFileName = value;
            }
        }

        /// <summary>
        /// network streaming audio codec
        /// </summary>
        public string Network_Streaming_RTSP_Audio_Codec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingRtspAudioCodec;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingRtspAudioCodec = value;
            }
        }

        /// <summary>
        /// This flag selects how the RTSP audio codec name is looked up; it is stored with no other
        /// side effect.
        /// </summary>
        public bool Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingRtspAudioCodecUseFilters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingRtspAudioCodecUseFilters = value;
            }
        }

        /// <summary>
        /// network streaming video codec
        /// </summary>
        public string Network_Streaming_RTSP_Video_Codec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingRtspVideoCodec;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingRtspVideoCodec = value;
            }
        }

        /// <summary>
        /// This flag selects how the RTSP video codec name is looked up; it is stored with no other
        /// side effect.
        /// </summary>
        public bool Network_Streaming_RTSP_Video_Codec_Use_Filters_Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.networkStreamingRtspVideoCodecUseFilters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.networkStreamingRtspVideoCodecUseFilters = value;
            }
        }

        /// <summary>
        /// Set output filename for your captured video
        /// </summary>
        public string Output_Filename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.outputFilename;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.outputFilename = value;
            }
        }

        /// <summary>
        /// Set output format to WMV, AVI, etc
        /// </summary>
        public VFVideoCaptureOutputFormat Output_Format
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.outputFormat;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.outputFormat = value;
            }
        }

        /// <summary>
        /// Set PIP mode (none, only video source, only PIP layer, or both)
        /// </summary>
        public VFPIPMode PIP_Mode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pipMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.pipMode = value;
            }
        }

        /// <summary>
        /// The PIP type is stored separately from PIP_Mode, and neither setter checks whether the
        /// other holds a matching value.
        /// </summary>
        public VFPIPType PIP_Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pipType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.pipType = value;
            }
        }

        /// <summary>
        /// Set PIP transparency (0-255)
        /// </summary>
        public int PIP_Layer_Transparency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pipLayerTransparency;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.pipLayerTransparency = value;
            }
        }

        /// <summary>
        /// flip X axis of the PIP layer
        /// </summary>
        public bool PIP_Layer_FlipX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pipLayerFlipX;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.pipLayerFlipX = value;
            }
        }

        /// <summary>
        /// flip Y axis of the PIP layer
        /// </summary>
        public bool PIP_Layer_FlipY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.pipLayerFlipY;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.pipLayerFlipY = value;
            }
        }

        /// <summary>
        /// Set capture bottom in pixels for screen capture
        /// </summary>
        public int Screen_Capture_Bottom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureBottom;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureBottom = value;
            }
        }

        /// <summary>
        /// Set capture framerate for screen capture
        /// </summary>
        public double Screen_Capture_FrameRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureFrameRate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureFrameRate = value;
            }
        }

        /// <summary>
        /// Enable or disable fullscreen mode for screen capture
        /// </summary>
        public bool Screen_Capture_FullScreen
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureFullScreen;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureFullScreen = value;
            }
        }

        /// <summary>
        /// Grab mouse cursor
        /// </summary>
        public bool Screen_Capture_Grab_Mouse_Cursor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureGrabMouseCursor;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureGrabMouseCursor = value;
            }
        }

        /// <summary>
        /// Set capture left in pixels for screen
        /// </summary>
        public int Screen_Capture_Left
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureLeft;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureLeft = value;
            }
        }

        /// <summary>
        /// Set capture right in pixels for screen capture
        /// </summary>
        public int Screen_Capture_Right
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureRight;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureRight = value;
            }
        }

        /// <summary>
        /// Set capture top in pixels for screen capture
        /// </summary>
        public int Screen_Capture_Top
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenCaptureTop;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenCaptureTop = value;
            }
        }

        /// <summary>
        /// Set this propertiy to true, if you need video flip (on x axis)
        /// </summary>
        public bool Screen_Flip_Horizontal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenFlipHorizontal;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenFlipHorizontal = value;
            }
        }

        /// <summary>
        /// Set this propertiy to true, if you need video flip (on y axis)
        /// </summary>
        public bool Screen_Flip_Vertical
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenFlipVertical;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenFlipVertical = value;
            }
        }

        /// <summary>
        /// Set stretching for selected screen area. Use only with Screen_Zoom_Ratio = 0
        /// </summary>
        public bool Screen_Stretch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenStretch;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.screenStretch = value;
            }
        }

        /// <summary>
        /// Set zoom ratio in percents (0 is disabled, 100 = 2x, 200 = 3x, 400 = 5x, etc)
        /// </summary>
        public int Screen_Zoom_Ratio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.screenZoomRatio;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Negative zoom ratios are ignored and the previous ratio stays in effect, but the
                // screen refresh below still runs, so a rejected value still triggers an update. A
                // value of 0 is accepted and turns zoom off; per the ratio scale, 100 gives 2x and
                // 400 gives 5x, so the factor is 1 + value / 100.
                if (value >= 0)
                {
                    this.screenZoomRatio = value;
                }

                // The capture view is refreshed only while the component is not in the Work
                // status. During an active capture the new ratio is stored but not applied here,
                // so it takes effect only through whatever reads the field later.
                if (this.Status != VFVideoCaptureStatus.Work)
                {
                    this.Screen_Update();
                }
            }
        }

        /// <summary>
        /// Set X position for zoom offset. Valid only is Screen_Zoom_Ratio > 0.
        /// </summary>
        public int Screen_Zoom_ShiftX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.zoomShiftX;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // As with the zoom ratio, a negative shift is silently dropped and the old offset
                // is kept, while the refresh below still happens. Zero is a valid offset.
                if (value >= 0)
                {
                    this.zoomShiftX = value;
                }

                // The offset is pushed to the screen view only outside the Work status; while
                // capturing, only the stored value changes.
                if (this.Status != VFVideoCaptureStatus.Work)
                {
                    this.Screen_Update();
                }
            }
        }

        /// <summary>
        /// Set Y position for zoom offset. Valid only is Screen_Zoom_Ratio > 0.
        /// </summary>
        public int Screen_Zoom_ShiftY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.zoomShiftY;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A negative vertical shift is ignored and the previous offset is kept; zero is
                // allowed. The refresh below runs whether or not the value was accepted.
                if (value >= 0)
                {
                    this.zoomShiftY = value;
                }

                // Same rule as the other zoom setters: the view refresh is skipped while the
                // status is Work.
                if (this.Status != VFVideoCaptureStatus.Work)
                {
                    this.Screen_Update();
                }
            }
        }

        /// <summary>
        /// Get current capture status
        /// </summary>
        public VFVideoCaptureStatus Status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.status;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// Get TV Tuner audio frequency
        /// </summary>
        public int TVTuner_AudioFrequency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The frequency is the one read back from the tuner after TVTuner_Apply.
                return this.tunerAudioFrequency;
            }
        }

        /// <summary>
        /// Get TV tuner audio sub channel
        /// </summary>
        public VFTVTunerSubChannel TVTuner_AudioSubChannel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This property is read-only here; the sub channel is returned from the stored
                // field and has no public setter in this class.
                return this.audioSubChannel;
            }
        }
    }
}
