/*
 * Puts a capture engine into a known starting state. The constructor keeps the display control and
 * then calls ResetSettingsToDefaults. Unless feature flag 40 is on, that method clears the codec,
 * tuner, screen, streaming, motion detection and audio settings to zero, false or an empty string,
 * and gives a few settings fixed non-zero values. It then allocates the empty name and device
 * lists, creates a hidden event worker control and runs the loading steps in a fixed order.
 * ApplyPresetDefaults is called from the end of that reset and acts only when flag 48 is on.
 * Because it runs after the blanket reset, its values replace the zeros written earlier.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Creates the engine. Video is shown in displayControl, which may be null.
        /// </summary>
        public VideoCaptureSlave(System.Windows.Forms.Control displayControl)
        {
            // The control is stored before the reset runs, and a null control is accepted without
            // any check.
            this.displayControl = displayControl;
            this.ResetSettingsToDefaults();
        }

        /// <summary>
        /// Brings the settings back to base values. NoInlining keeps the JIT from folding this body
        /// into the constructor. The steps run in this order: scalar settings, fixed non-zero
        /// defaults, new empty lists, the hidden event worker, WMV profile loading, list refresh,
        /// preset defaults, and finally TV format, country and device profile loading.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetSettingsToDefaults()
        {
            // When flag 40 is on, the method returns at once: no field below is written, no list
            // is allocated and ApplyPresetDefaults is never reached.
            if (FeatureFlags.FeatureFlags.IsEnabled(40))
            {
                return;
            }

            // default() of an enum is the member whose value is 0.
            this.Network_Streaming_Format = default(VFNetworkStreamingFormat);
            // The custom WMV profile fields start empty or zero, and nothing here checks that
            // width, height or bitrate are non-zero.
            this.WMV_V8_Profile_Name = string.Empty;
            this.WMV_Internal_Profile_Name = string.Empty;
            this.WMV_External_Profile_File_Name = string.Empty;
            this.WMV_Custom_Video_Width = 0;
            this.WMV_Custom_Video_StreamPresent = false;
            this.WMV_Custom_Video_Smoothness = 0;
            this.WMV_Custom_Video_SizeSameAsInput = false;
            this.WMV_Custom_Video_Quality = 0;
            this.WMV_Custom_Video_PeakBufferSizeSeconds = 0;
            this.WMV_Custom_Video_PeakBitRate = 0;
            this.WMV_Custom_Video_Height = 0;
            this.WMV_Custom_Video_KeyFrameInterval = 0;
            this.WMV_Custom_Video_FrameRate = 0.0;
            this.WMV_Custom_Video_Codec = string.Empty;
            this.WMV_Custom_Video_Buffer_UseDefault = false;
            this.WMV_Custom_Video_Buffer_Size = 0;
            this.WMV_Custom_Video_Bitrate = 0;
            this.WMV_Custom_Profile_Name = string.Empty;
            this.WMV_Custom_Profile_Language = string.Empty;
            this.WMV_Custom_Profile_Description = string.Empty;
            this.WMV_Custom_Audio_StreamPresent = false;
            this.WMV_Custom_Audio_LanguageID = string.Empty;
            this.WMV_Custom_Audio_PeakBufferSize = 0;
            this.WMV_Custom_Audio_PeakBitrate = 0;
            this.WMV_Custom_Audio_Format = string.Empty;
            this.WMV_Custom_Audio_Codec = string.Empty;

            this.Video_Use_Compression_DecodeUncompressedToRGB = false;
            this.Video_Use_Compression = false;
            this.Video_Effects_Enabled = false;
            this.Video_Resize_NewWidth = 0;
            this.Video_Resize_NewHeight = 0;
            // SaveRatio is only the starting value; ApplyPresetDefaults switches it to Custom when
            // flag 48 is on.
            this.Video_Resize_Mode = VFResizeMode.SaveRatio;
            this.Video_Resize_LetterBox = false;
            this.Video_ResizeOrCrop_Enabled = false;
            this.Video_Renderer_Deinterlace_UseDefault = false;
            this.Video_Renderer_Deinterlace_Mode = string.Empty;
            // 25.0 is the only non-zero value in the video group, and ApplyPresetDefaults leaves
            // it unchanged.
            this.Video_FrameRate = 25.0;
            this.Video_Crop_Top = 0;
            this.Video_Crop_Right = 0;
            this.Video_Crop_Left = 0;
            this.Video_Crop_Bottom = 0;
            this.Video_Codec = string.Empty;
            this.Video_CaptureFormat_UseBest = false;
            this.Video_CaptureFormat = string.Empty;
            this.Video_CaptureDevice_IsAudioSource = false;
            this.Video_CaptureDevice = string.Empty;
            this.Video_CaptureDevice_InternalMPEGEncoder_Name = string.Empty;

            this.TVTuner_TVFormat = VFTVTunerVideoFormat.PAL_D;
            this.TVTuner_Name = string.Empty;
            this.TVTuner_Mode = string.Empty;
            this.TVTuner_InputType = string.Empty;
            this.TVTuner_FM_Tuning_Step = 0;
            this.TVTuner_FM_Tuning_StartFrequency = 0;
            this.TVTuner_Country = string.Empty;

            this.Screen_Stretch = false;
            this.Screen_Flip_Vertical = false;
            this.Screen_Flip_Horizontal = false;
            this.Screen_Capture_Top = 0;
            this.Screen_Capture_Right = 0;
            this.Screen_Capture_Left = 0;
            this.Screen_Capture_Grab_Mouse_Cursor = false;
            this.Screen_Capture_FullScreen = false;
            // A zero frame rate and a zero capture rectangle are the base values; with flag 48 on,
            // the preset replaces them with 10.0 and a 640 by 480 area.
            this.Screen_Capture_FrameRate = 0.0;
            this.Screen_Capture_Bottom = 0;

            this.Output_Filename = string.Empty;
            this.Network_Streaming_WMV_Profile_FileName = string.Empty;
            this.Network_Streaming_WMV_UseMain_WMV_Settings = false;
            this.Network_Streaming_URL = string.Empty;
            this.Network_Streaming_Network_Port = 0;
            this.Network_Streaming_WMV_Maximum_Clients = 0;
            this.Network_Streaming_Enabled = false;
            this.Network_Streaming_Audio_Enabled = false;
            this.MultiScreen_Enabled = false;

            this.MPEG_Video_Decoder = string.Empty;
            this.MPEG_Audio_Decoder = string.Empty;

            this.MotionDetection_Matrix_Width = 0;
            this.MotionDetection_Matrix_Height = 0;
            this.MotionDetection_Highlight_Threshold = 0;
            this.MotionDetection_Highlight_Enabled = false;
            this.MotionDetection_Highlight_Color = 0;
            this.MotionDetection_FrameInterval = 0;
            this.MotionDetection_Enabled = false;
            this.MotionDetection_DropFrames_Threshold = 0;
            this.MotionDetection_DropFrames_Enabled = false;
            this.MotionDetection_Compare_Red = false;
            this.MotionDetection_Compare_Greyscale = false;
            this.MotionDetection_Compare_Green = false;
            this.MotionDetection_Compare_Blue = false;
            this.IP_Camera_URL = string.Empty;

            this.Custom_Output_Mux_Filter_Name = string.Empty;
            this.Custom_Output_Mux_Filter_Is_Encoder = false;
            this.Custom_Output_Audio_Codec_Use_Filters_Category = false;
            this.Custom_Output_Audio_Codec = string.Empty;
            this.Custom_Output_Video_Codec = string.Empty;
            this.Custom_Output_Special_FileWriter_Needed = false;
            this.Custom_Output_Special_FileWriter_Filter_Name = string.Empty;
            this.Custom_Output_Video_Codec_Use_Filters_Category = false;

            this.Debug_Mode = false;
            this.Debug_Dir = string.Empty;
            this.DV_Capture_Type2 = false;
            this.DV_Capture_Audio_SampleRate = 0;
            this.DV_Capture_Audio_Channels = 0;
            this.ChromaKey_Enabled = false;

            this.Audio_Use_Compression = false;
            this.Audio_Codec_SampleRate = 0;
            this.Audio_RecordAudio = false;
            this.Audio_PlayAudio = false;
            this.Audio_OutputDevice = string.Empty;
            this.Audio_LAME_Voice_Encoding_Mode = false;
            this.Audio_LAME_VBR_Quality = 0;
            this.Audio_LAME_VBR_Mode = false;
            this.Audio_LAME_VBR_Min_Bitrate = 0;
            this.Audio_LAME_VBR_Max_Bitrate = 0;
            this.Audio_LAME_UseInAVI = false;
            this.Audio_LAME_Strict_ISO_Compliance = false;
            this.Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate = false;
            this.Audio_LAME_Sample_Rate = 0;
            this.Audio_LAME_Original = false;
            this.Audio_LAME_Mode_Fixed = false;
            this.Audio_LAME_Keep_All_Frequencies = false;
            this.Audio_LAME_Force_Mono = false;
            this.Audio_LAME_Encoding_Quality = 0;
            this.Audio_LAME_Enable_Xing_VBR_Tag = false;
            this.Audio_LAME_Disable_Short_Blocks = false;
            this.Audio_LAME_CRC_Protected = false;
            this.Audio_LAME_Copyright = false;
            this.Audio_LAME_CBR_Bitrate = 0;
            this.Audio_Effects_Enabled = false;
            this.Audio_Codec_Name = string.Empty;
            this.Audio_Codec_Channels = 0;
            this.Audio_CaptureLine = string.Empty;
            this.Audio_CaptureFormat_UseBest = false;
            this.Audio_CaptureFormat = string.Empty;
            this.Audio_Codec_BPS = 0;
            this.Audio_CaptureDevice = string.Empty;

            // The AForge motion settings get working values rather than zeros: a 16 by 16 grid,
            // objects of at least 10 by 10, a difference threshold of 15 and 0.15 as the amount of
            // motion to highlight.
            this.AForge_Motion_Detection_Enabled = false;
            this.AForge_Motion_Detection_ProcessorType = AFMotionProcessorType.Histogram;
            this.AForge_Motion_Detection_DetectorType = AFMotionDetectorType.SimpleBackgroundModeling;
            this.AForge_Motion_Detection_DifferenceThreshold = 15;
            this.AForge_Motion_Detection_SuppressNoise = true;
            this.AForge_Motion_Detection_KeepObjectsEdges = false;
            this.AForge_Motion_Detection_HighlightColor = GetDefaultHighlightColor();
            this.AForge_Motion_Detection_HighlightMotionRegions = true;
            this.AForge_Motion_Detection_MinObjectsHeight = 10;
            this.AForge_Motion_Detection_MinObjectsWidth = 10;
            this.AForge_Motion_Detection_GridHeight = 16;
            this.AForge_Motion_Detection_GridWidth = 16;
            this.AForge_Motion_Detection_HighlightMotionGrid = true;
            this.AForge_Motion_Detection_MotionAmountToHighlight = 0.15f;

            // The WebM audio rates keep minimum 128 below average 192 below maximum 224, with
            // quality set to 80.
            this.WebM_Audio_Mode = VFVorbisMode.HighQuality;
            this.WebM_Audio_MaxBitRate = 224;
            this.WebM_Audio_AvgBitRate = 192;
            this.WebM_Audio_MinBitRate = 128;
            this.WebM_Audio_Quality = 80;
            this.WebM_Video_Bitrate = 2000;
            // The encoder thread count follows the machine; for example, it is 8 where
            // Environment.ProcessorCount reports 8.
            this.WebM_Video_ThreadCount = Environment.ProcessorCount;
            this.WebM_Video_Mode = VP8QualityMode.Good;
            this.WebM_Video_EndUsage = VP8EndUsageMode.Unknown;

            this.SeparateCapture_Enabled = false;
            this.SeparateCapture_AutostartCapture = false;
            this.overlayTarget = this.CreateOverlayTarget();
            // Each reset replaces these collections with new empty ones, so names and devices from
            // an earlier enumeration are dropped. The callbacks, capture source, effects, WMV
            // profile, tuning parameters and OpenCL objects below are replaced in the same way.
            this.codecNames = new List<string>();
            this.audioCodecNames = new List<string>();
            this.videoCompressorNames = new List<string>();
            this.directShowFilterNames = new List<string>();
            this.audioCaptureDeviceNames = new List<string>();
            this.captureDeviceNames = new List<string>();
            this.audioRendererNames = new List<string>();
            this.audioFormats = new List<string>();
            this.tunerModeNames = new List<string>();
            this.tunerNames = new List<string>();
            this.tunerModes = new List<string>();
            this.formatNames = new List<string>();
            this.crossBarOutputPins = new List<VFCrossBarOutputPin>();
            this.crossBarOutputNames = new List<string>();
            this.crossBarInputPins = new List<VFCrossBarInputPin>();
            this.crossBarConnections = new List<VFCrossBarConnections>();
            this.crossBarInputList = new List<string>();
            this.crossBarOutputList = new List<string>();
            this.crossbarInputNames = new List<string>();
            this.deviceProfiles = new List<DSDeviceProfile>();
            this.videoCompressorFilters = new List<string>();
            this.audioCompressorFilters = new List<string>();
            this.videoSourceFilters = new List<string>();
            this.audioSourceFilters = new List<string>();
            this.mp3Filters = new List<string>();
            this.extAudioFilters = new List<string>();
            this.extVideoFilters = new List<string>();
            this.dmoFilters = new List<string>();
            this.effectList = new List<VFVideoEffect>();
            this.countries = new List<DSTVCountry>();
            this.additionalScreens = new List<DSScreen>();
            this.graphCallbacks = new VFGraphCallbacks();
            this.videoCaptureSource = new DSVideoCaptureSource();
            this.audioEffects = new DSAudioEffects();
            this.wmvCustomProfile = new DSWMVCustomProfile();
            this.ProfileNames = new List<string>();
            this.ProfileDescriptions = new List<string>();
            this.WmvProfiles = new List<DSWMV8Profile>();
            this.inputNames = new List<string>();
            this.audioInputNames = new List<string>();
            this.audioInputs = new List<DSAudioInput>();
            this.categoryFilters = new List<DSCatFilter>();
            this.BDA_TuningParameters = new VFBDATuningParameters();
            this.openCL = new DSOpenCL();

            // Windows Forms CreateControl does nothing for a control whose Visible is false. The
            // worker is therefore made visible first so that its handle and child controls get
            // created, and it is hidden only afterwards.
            this.eventWorker = new VFEventWorker();
            this.eventWorker.Visible = true;
            this.eventWorker.CreateControl();
            SetControlVisible(this.eventWorker, false);
            // Profile loading comes after ProfileNames, ProfileDescriptions and WmvProfiles are
            // allocated above, and before BuildWmvProfiles runs.
            this.LoadWmProfileLists();
            this.DoNothing();
            this.BuildWmvProfiles();

            // These three lists are allocated just before RefreshLists, which is called with all
            // three flags set.
            this.videoFilterNames = new List<string>();
            this.pipDevices = new List<VFPIP>();
            this.osdLayers = new List<VFOSDLayer>();
            this.RefreshLists(true, true, true);
            // Presets are applied after the lists are refreshed and before TV formats, countries
            // and device profiles are loaded, so they overwrite the zero values written earlier in
            // this method.
            this.ApplyPresetDefaults();
            this.LoadTvFormats();
            this.LoadCountryCodes();
            this.LoadDeviceProfiles();
        }

        /// <summary>
        /// Replaces many of the base values with working defaults, but only when flag 48 is on;
        /// with it off, the zero and empty values from the reset stay. It runs from the end of
        /// ResetSettingsToDefaults, so from there it is skipped whenever flag 40 makes the reset
        /// return early.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyPresetDefaults()
        {
            if (!FeatureFlags.FeatureFlags.IsEnabled(48))
            {
                return;
            }

            this.Screen_Flip_Vertical = false;
            this.Screen_Flip_Horizontal = false;
            this.Screen_Stretch = false;
            // The FM tuning range runs from 80,000,000 to 160,000,000 in steps of 50,000, which
            // gives (160,000,000 − 80,000,000) / 50,000 = 1,600 steps.
            this.TVTuner_FM_Tuning_Step = 50000;
            this.TVTuner_FM_Tuning_StartFrequency = 80000000;
            this.TVTuner_FM_Tuning_StopFrequency = 160000000;
            // The internal WMV profile name and, further down, the audio output device are read
            // through FeatureFlags.GetString rather than set as literals.
            this.WMV_Internal_Profile_Name = FeatureFlags.FeatureFlags.GetString(90);
            // The codec defaults describe 44,100 samples per second, 16 bits and 2 channels, which
            // is 44,100 × 16 × 2 = 1,411,200 bits of uncompressed audio per second.
            this.Audio_Codec_SampleRate = 44100;
            this.Audio_Codec_BPS = 16;
            this.Audio_Codec_Channels = 2;
            // LAME VBR runs between 128 and 192, the CBR rate is also 192, and the LAME sample
            // rate matches the codec's 44,100.
            this.Audio_LAME_CBR_Bitrate = 192;
            this.Audio_LAME_Encoding_Quality = 10;
            this.Audio_LAME_Sample_Rate = 44100;
            this.Audio_LAME_VBR_Max_Bitrate = 192;
            this.Audio_LAME_VBR_Min_Bitrate = 128;
            this.Audio_LAME_VBR_Quality = 10;
            this.Audio_OutputDevice = FeatureFlags.FeatureFlags.GetString(194);
            this.Audio_PlayAudio = true;
            this.Audio_RecordAudio = true;
            this.Debug_Dir = string.Empty;
            this.DV_Capture_Audio_Channels = 2;
            this.DV_Capture_Audio_SampleRate = 44100;
            this.MotionDetection_Highlight_Threshold = 25;
            this.MotionDetection_Compare_Greyscale = true;
            this.MotionDetection_DropFrames_Threshold = 5;
            // Screen capture starts at 10 frames per second over the area from left 0 and top 0,
            // both set by the reset, to right 640 and bottom 480, giving 640 by 480.
            this.Screen_Capture_FrameRate = 10.0;
            this.Screen_Capture_Grab_Mouse_Cursor = true;
            this.Screen_Capture_Right = 640;
            this.Screen_Capture_Bottom = 480;
            this.screenZoomRatio = 0;
            this.zoomShiftX = 0;
            this.zoomShiftY = 0;
            this.ChromaKey_Enabled = false;
            this.chromaKeyColor = VFChromaColor.Red;
            this.chromaKeyContrastHigh = 70;
            this.chromaKeyContrastLow = 110;
            this.Video_CaptureFormat_UseBest = true;
            this.Audio_CaptureFormat_UseBest = true;
            // The renderer is VMR9 only when Filter_Supported_VMR9 reports support; otherwise it
            // takes the enum member with value 0.
            if (Filter_Supported_VMR9())
            {
                this.Video_Renderer = VFVideoRenderer.VMR9;
            }
            else
            {
                this.Video_Renderer = default(VFVideoRenderer);
            }

            this.Video_Resize_LetterBox = true;
            // Status is set to Created only here in this document, so with flag 48 off the reset
            // leaves Status as it was.
            this.Status = VFVideoCaptureStatus.Created;
            this.Network_Streaming_Enabled = false;
            this.Network_Streaming_WMV_Profile_FileName = string.Empty;
            // Streaming stays disabled while its limits default to 10 clients and port 100.
            this.Network_Streaming_WMV_Maximum_Clients = 10;
            this.Network_Streaming_Network_Port = 100;
            this.Network_Streaming_URL = string.Empty;
            this.effectParameterFour = 700;
            this.effectParameterThree = 0;
            this.Audio_LAME_UseInAVI = false;
            this.Video_ResizeOrCrop_Enabled = false;
            // Resize mode becomes Custom while the new size is 0 by 0 and resize-or-crop stays
            // disabled.
            this.Video_Resize_Mode = VFResizeMode.Custom;
            this.Video_Resize_NewWidth = 0;
            this.Video_Resize_NewHeight = 0;
            this.Video_Crop_Left = 0;
            this.Video_Crop_Top = 0;
            this.Video_Crop_Right = 0;
            this.Video_Crop_Bottom = 0;
            this.Debug_Mode = false;
            // Compression is turned on for both video and audio, reversing the false values the
            // reset wrote.
            this.Video_Use_Compression = true;
            this.Audio_Use_Compression = true;
            this.Video_Use_Compression_DecodeUncompressedToRGB = true;
            this.Video_AVI_Interleaving = default(VFAVIInterleaving);
            // The motion detection matrix becomes 8 by 8, which is 64 cells.
            this.MotionDetection_Matrix_Width = 8;
            this.MotionDetection_Matrix_Height = 8;
        }

        /// <summary>
        /// Supplies the AForge highlight colour used by the reset and returns red on every call.
        /// </summary>
        private static System.Drawing.Color GetDefaultHighlightColor()
        {
            return System.Drawing.Color.Red;
        }

        /// <summary>
        /// Sets Visible through one helper; the reset uses it to hide the event worker after its
        /// control has been created.
        /// </summary>
        private static void SetControlVisible(System.Windows.Forms.Control control, bool visible)
        {
            control.Visible = visible;
        }

        private void DoNothing()
        {
        }
    }
}
