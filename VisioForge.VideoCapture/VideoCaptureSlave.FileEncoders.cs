/*
 * Sets up the DirectShow filters that write captured media to an output file (AVI, custom and DV
 * encoders) and the network source that can feed them. Each encoder method disposes any previous
 * encoder of its kind, copies the current settings into a new filter, initialises it in audioGraph
 * and connects the shared capturePin as video input, then releases and nulls the pin once
 * connected. Without audio the encoder is built at once. With audio the build waits for a
 * *WithAudio method, which first connects audioInPin. The IP camera path fills capturePin and
 * audioInPin from a network source in filterGraph and routes the video through a cat filter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using DirectShowLib;

using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Every mode check below compares against this value. Screen capture is the only mode that
        /// forces the encoder's video format and copies the forced size into
        /// VideoInWidth/VideoInHeight.
        /// </summary>
        private const VFVideoCaptureMode ScreenCaptureMode = VFVideoCaptureMode.ScreenCapture;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAviEncoder()
        {
            // When flag 264 is enabled the method returns before doing anything, so aviEncoder,
            // capturePin and the video size keep their previous values.
            if (FeatureFlags.FeatureFlags.IsEnabled(264))
            {
                return;
            }

            // Removing the previous encoder is best effort: an exception from stopping or
            // disposing it is swallowed and a new encoder is still created, replacing the
            // reference below.
            try
            {
                if (aviEncoder != null)
                {
                    StopFilter(aviEncoder);
                    DisposeFilter(aviEncoder);
                    aviEncoder = null;
                }
            }
            catch
            {
            }

            DSAVIEncoder o = new DSAVIEncoder();
            o.Filename = Output_Filename;
            o.VideoUseCompression = Video_Use_Compression;
            o.VideoUseCompressionDecodeUncompressedToRGB = Video_Use_Compression_DecodeUncompressedToRGB;
            SetAviAudioEnabled(o, Audio_RecordAudio);
            aviEncoder = o;

            ((DSSimpleBaseFilter)aviEncoder).OnError += errorHandler;
            // The codec is assigned only when compression is on; otherwise VideoCodec is not set
            // here.
            if (Video_Use_Compression)
            {
                aviEncoder.VideoCodec = Video_Codec;
            }

            // Screen capture forces the encoder's video format and frame rate, with or without
            // audio, since both paths read the forced size back after building.
            if (Mode == ScreenCaptureMode)
            {
                aviEncoder.ForceVideoFormat = true;
                aviEncoder.ForcedVideoFrameRate = Screen_Capture_FrameRate;
            }

            // The audio format settings apply only when audio is recorded, and the LAME settings
            // apply only when LAME is also selected for AVI.
            if (Audio_RecordAudio)
            {
                aviEncoder.AudioBPS = Audio_Codec_BPS;
                SetAviAudioChannels(aviEncoder, Audio_Codec_Channels);
                aviEncoder.AudioSampleRate = Audio_Codec_SampleRate;
                aviEncoder.AudioCodec = Audio_Codec_Name;
                aviEncoder.AudioUseCompression = Audio_Use_Compression;
                aviEncoder.AudioUseLame = Audio_LAME_UseInAVI;

                if (Audio_LAME_UseInAVI)
                {
                    SetAviLameCbrBitrate(aviEncoder, Audio_LAME_CBR_Bitrate);
                    aviEncoder.AudioLameChannelsMode = Audio_LAME_Channels_Mode;
                    SetAviLameCopyright(aviEncoder, Audio_LAME_Copyright);
                    SetAviLameCrcProtected(aviEncoder, Audio_LAME_CRC_Protected);
                    SetAviLameDisableShortBlocks(aviEncoder, Audio_LAME_Disable_Short_Blocks);
                    aviEncoder.AudioLameEnableXingVbrTag = Audio_LAME_Enable_Xing_VBR_Tag;
                    aviEncoder.AudioLameEncodingQuality = Audio_LAME_Encoding_Quality;
                    SetAviLameForceMono(aviEncoder, Audio_LAME_Force_Mono);
                    aviEncoder.AudioLameKeepAllFrequencies = Audio_LAME_Keep_All_Frequencies;
                    SetAviLameModeFixed(aviEncoder, Audio_LAME_Mode_Fixed);
                    SetAviLameOriginal(aviEncoder, Audio_LAME_Original);
                    aviEncoder.AudioLameSampleRate = Audio_LAME_Sample_Rate;
                    SetAviLameStrictlyEnforceVbrMinBitrate(aviEncoder, Audio_LAME_Strictly_Enforce_VBR_Min_Bitrate);
                    aviEncoder.AudioLameStrictIsoCompliance = Audio_LAME_Strict_ISO_Compliance;
                    aviEncoder.AudioLameVbrMaxBitrate = Audio_LAME_VBR_Max_Bitrate;
                    aviEncoder.AudioLameVbrMinBitrate = Audio_LAME_VBR_Min_Bitrate;
                    SetAviLameVbrMode(aviEncoder, Audio_LAME_VBR_Mode);
                    aviEncoder.AudioLameVbrQuality = Audio_LAME_VBR_Quality;
                    aviEncoder.AudioLameVoiceEncodingMode = Audio_LAME_Voice_Encoding_Mode;
                }
            }

            // The video connection is attempted only if InitAviEncoder succeeds. If it fails,
            // nothing is reported here and the no-audio Build below still runs.
            if (InitAviEncoder(aviEncoder, audioGraph))
            {
                PrepareAviEncoder(aviEncoder);
                // A result of 0 counts as success. The pin now feeds the encoder, so it is
                // released and nulled. On failure capturePin stays held and an error is raised.
                if (ConnectAviVideoIn(aviEncoder, audioGraph, capturePin) == 0)
                {
                    ReleasePin(capturePin);
                    capturePin = null;
                }
                else
                {
                    RaiseOnError((string)GetAviConnectErrorText());
                }
            }

            // With audio recording, the build is deferred so the audio pin can be connected first.
            if (Audio_RecordAudio)
            {
                return;
            }

            aviEncoder.Build(audioGraph);

            // The forced size exists only in screen capture mode, where ForceVideoFormat was set,
            // and it is read only after Build.
            if (Mode == ScreenCaptureMode)
            {
                VideoInWidth = GetAviForcedVideoWidth(aviEncoder);
                VideoInHeight = GetAviForcedVideoHeight(aviEncoder);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildCustomEncoderWithAudio()
        {
            // Finishes a custom encoder that CreateCustomEncoder left unbuilt because audio was
            // on. The audio pin is connected, released and nulled, and then the encoder is built.
            // The connect result is not checked.
            ConnectCustomAudioIn(customEncoder, audioGraph, audioInPin);
            DSHelper.ReleaseCOM(audioInPin);
            audioInPin = null;
            customEncoder.Build(audioGraph);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateCustomEncoder()
        {
            // The custom encoder is set up only when flag 268 is enabled.
            if (!FeatureFlags.FeatureFlags.IsEnabled(268))
            {
                return;
            }

            // Same best-effort teardown as for AVI, except that Dispose is called directly instead
            // of DisposeFilter.
            try
            {
                if (customEncoder != null)
                {
                    StopFilter(customEncoder);
                    ((DSSimpleBaseFilter)customEncoder).Dispose();
                    customEncoder = null;
                }
            }
            catch
            {
            }

            DSCustomEncoder o = new DSCustomEncoder();
            // The audio format values are copied whether or not audio is recorded; only the
            // enabled flag depends on Audio_RecordAudio.
            SetCustomAudioEnabled(o, Audio_RecordAudio);
            o.AudioBPS = Audio_Codec_BPS;
            SetCustomAudioChannels(o, Audio_Codec_Channels);
            SetCustomAudioSampleRate(o, Audio_Codec_SampleRate);
            SetCustomAudioCodec(o, Custom_Output_Audio_Codec);
            SetCustomVideoCodec(o, Custom_Output_Video_Codec);
            o.MuxFilterName = Custom_Output_Mux_Filter_Name;
            o.SpecialFileWriterFilterName = Custom_Output_Special_FileWriter_Filter_Name;
            SetCustomAudioCodecUseFiltersCategory(o, Custom_Output_Audio_Codec_Use_Filters_Category);
            // Compression is forced on for both streams, ignoring Video_Use_Compression and
            // Audio_Use_Compression.
            o.AudioUseCompression = true;
            o.VideoUseCompression = true;
            o.MuxFilterIsEncoder = Custom_Output_Mux_Filter_Is_Encoder;
            o.SpecialFileWriterNeeded = Custom_Output_Special_FileWriter_Needed;
            o.Filename = Output_Filename;
            SetCustomVideoCodecUseFiltersCategory(o, Custom_Output_Video_Codec_Use_Filters_Category);
            customEncoder = o;
            // Unlike the AVI and DV paths, the video connection below follows initialisation
            // whatever its outcome.
            InitCustomEncoder(customEncoder, audioGraph);

            // The capture pin is released only when the video connection returns 0; on failure
            // an error is reported instead, as for the AVI encoder.
            if (customEncoder.ConnectVideoIn(audioGraph, capturePin) == 0)
            {
                DSHelper.ReleaseCOM(capturePin);
                capturePin = null;
            }
            else
            {
                RaiseOnError("Unable to connect custom encoder video input.");
            }

            // Without audio the encoder is built now. With audio, BuildCustomEncoderWithAudio
            // builds it after connecting the audio pin.
            if (!Audio_RecordAudio)
            {
                customEncoder.Build(audioGraph);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildDvEncoderWithAudio()
        {
            // This is the deferred DV build: the audio pin is connected before BuildDvEncoder, and
            // the forced screen-capture size is read back afterwards. Unlike the custom path,
            // audioInPin is not released here.
            ConnectDvAudioIn(dvEncoder, audioGraph, audioInPin);
            BuildDvEncoder(dvEncoder, audioGraph);

            if (Mode == ScreenCaptureMode)
            {
                VideoInWidth = dvEncoder.ForcedVideoWidth;
                VideoInHeight = dvEncoder.ForcedVideoHeight;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitDvCapture()
        {
            // DV capture is set up only when flag 272 is enabled.
            if (!FeatureFlags.FeatureFlags.IsEnabled(272))
            {
                return;
            }

            // Unlike the other encoders, teardown here is not wrapped in try/catch. An exception
            // escapes the method and no new encoder is created.
            if (dvEncoder != null)
            {
                StopDvEncoder(dvEncoder);
                DisposeFilter(dvEncoder);
                dvEncoder = null;
            }

            DSDVEncoder o = new DSDVEncoder();
            SetDvFilename(o, Output_Filename);
            SetDvType(o, DV_Capture_Type2);
            SetDvVideoFormat(o, DV_Capture_Video_Format);
            o.AudioEnabled = Audio_RecordAudio;
            dvEncoder = o;

            // With audio, the shared Audio_Codec_* properties are overwritten: BPS becomes 0, and
            // channels and sample rate take the DV values. Settings previously chosen for other
            // encoders are replaced.
            if (Audio_RecordAudio)
            {
                Audio_Codec_BPS = 0;
                Audio_Codec_Channels = DV_Capture_Audio_Channels;
                Audio_Codec_SampleRate = DV_Capture_Audio_SampleRate;
            }

            // As for AVI, screen capture forces the video format with or without audio.
            if (Mode == ScreenCaptureMode)
            {
                dvEncoder.ForceVideoFormat = true;
                dvEncoder.ForcedVideoFrameRate = Screen_Capture_FrameRate;
            }

            // If Init fails, no connection or error is attempted, but the no-audio build below
            // still runs.
            if (dvEncoder.Init(audioGraph))
            {
                if (ConnectDvVideoIn(dvEncoder, audioGraph, capturePin) == 0)
                {
                    DSHelper.ReleaseCOM(capturePin);
                    capturePin = null;
                }
                else
                {
                    RaiseOnError((string)GetDvConnectErrorText());
                }
            }

            // With audio, BuildDvEncoderWithAudio performs both the build and the size read-back
            // later.
            if (Audio_RecordAudio)
            {
                return;
            }

            dvEncoder.Build(audioGraph);

            if (Mode == ScreenCaptureMode)
            {
                VideoInWidth = dvEncoder.ForcedVideoWidth;
                VideoInHeight = dvEncoder.ForcedVideoHeight;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitIpCamera()
        {
            // The IP source is set up only while flag 276 is disabled.
            if (FeatureFlags.FeatureFlags.IsEnabled(276))
            {
                return;
            }

            // A new network source is created and subscribed before the URL check, so
            // networkSource is replaced even when setup then stops.
            networkSource = new DSNetworkSource();
            networkSource.OnError += errorHandler;

            // A null, empty or whitespace-only URL stops setup with an error before anything is
            // initialised.
            if (IsUrlMissing(IP_Camera_URL))
            {
                RaiseOnError(Resources.Resources.IP_Camera_URL_is_incorrect);
                return;
            }

            networkSource.SourceType = IP_Camera_Type;
            networkSource.URL = IP_Camera_URL;
            networkSource.UseFFMPEG = IP_Camera_FFMPEG_Capture;
            networkSource.DebugEnabled = IP_Camera_Debug_Enabled;
            networkSource.DebugFilename = IP_Camera_Debug_Filename;

            // Init must succeed before the protocol and credentials are set. On failure the
            // message gets the source type's enum name appended in parentheses.
            if (!networkSource.Init(filterGraph))
            {
                RaiseOnError(string.Concat(GetIpInitErrorText(), '(', IP_Camera_Type, ')'));
                return;
            }

            // Each of the five handled source types gets its own protocol value plus login,
            // password and frame size. Type 3 assigns Username directly instead of calling
            // SetIpLogin. Any other type value skips all of these settings.
            switch (IP_Camera_Type)
            {
                case (VFIPSource)0:
                    networkSource.Protocol = (VFIPHTTPCameraProtocol)1;
                    SetIpLogin(networkSource, IP_Camera_Login);
                    SetIpPassword(networkSource, IP_Camera_Password);
                    networkSource.VideoWidth = IP_Camera_Width;
                    networkSource.VideoHeight = IP_Camera_Height;
                    break;
                case (VFIPSource)1:
                    networkSource.Protocol = (VFIPHTTPCameraProtocol)2;
                    SetIpLogin(networkSource, IP_Camera_Login);
                    SetIpPassword(networkSource, IP_Camera_Password);
                    networkSource.VideoWidth = IP_Camera_Width;
                    networkSource.VideoHeight = IP_Camera_Height;
                    break;
                case (VFIPSource)2:
                    networkSource.Protocol = (VFIPHTTPCameraProtocol)4;
                    SetIpLogin(networkSource, IP_Camera_Login);
                    SetIpPassword(networkSource, IP_Camera_Password);
                    networkSource.VideoWidth = IP_Camera_Width;
                    networkSource.VideoHeight = IP_Camera_Height;
                    break;
                case (VFIPSource)3:
                    networkSource.Protocol = (VFIPHTTPCameraProtocol)3;
                    networkSource.Username = IP_Camera_Login;
                    SetIpPassword(networkSource, IP_Camera_Password);
                    networkSource.VideoWidth = IP_Camera_Width;
                    networkSource.VideoHeight = IP_Camera_Height;
                    break;
                case (VFIPSource)4:
                    networkSource.Protocol = (VFIPHTTPCameraProtocol)5;
                    SetIpLogin(networkSource, IP_Camera_Login);
                    SetIpPassword(networkSource, IP_Camera_Password);
                    networkSource.VideoWidth = IP_Camera_Width;
                    networkSource.VideoHeight = IP_Camera_Height;
                    break;
            }

            // Interface setup follows the switch. Failure reports the source type the same way and
            // stops.
            if (!networkSource.InitIntf())
            {
                RaiseOnError(string.Concat(GetIpInterfaceErrorText(), '(', IP_Camera_Type, ')'));
                return;
            }

            ConfigureNetworkSource(networkSource);
            // The previous capture pin is released before being replaced by a free video output of
            // the network source.
            DSHelper.ReleaseCOM(capturePin);

            capturePin = ((DSBaseFilter)networkSource).GetFreePinByMediaType(PinDirection.Output, MediaType.Video);
            // Without a video output pin, setup stops and audioInPin is left as it was.
            if (capturePin == null)
            {
                RaiseOnError((string)GetIpNoVideoPinErrorText());
                return;
            }

            // The audio pin is looked up only when camera audio capture is requested. The result
            // is not checked for null here.
            if (IP_Camera_Audio_Capture)
            {
                DSHelper.ReleaseCOM(audioInPin);
                audioInPin = ((DSBaseFilter)networkSource).GetFreePinByMediaType(PinDirection.Output, MediaType.Audio);
            }

            // The video info and format are taken from the network source's own pin, before it is
            // routed through the cat filter.
            DSHelper.GetPinVideoInfo(capturePin, out capturePinInfo, out capturePinFormat);

            // The cat filter is inserted after the source, and the name from string 2280 is given
            // to both Name and FilterName.
            catFilter = new DSCatFilter();
            string name = FeatureFlags.FeatureFlags.GetString(2280);
            ((DSSimpleBaseFilter)catFilter).Name = name;
            catFilter.FilterName = name;
            SetFilterCategory(catFilter, FilterCategory.LegacyAmFilterCategory);

            catFilter.Init(filterGraph);
            // Any nonzero result stops with an error, leaving capturePin on the network source's
            // pin.
            int hr = ConnectCatFilter(catFilter, filterGraph, capturePin);
            if (hr != 0)
            {
                RaiseOnError(FeatureFlags.FeatureFlags.GetString(2326));
                return;
            }

            // On success the source pin is released and capturePin becomes the cat filter's
            // output, which the encoder methods take as their video input.
            ReleasePin(capturePin);
            ((DSBaseFilter)catFilter).GetOut(out capturePin);
        }

        /// <summary>
        /// Returns true for null, empty or whitespace-only strings.
        /// </summary>
        private static bool IsUrlMissing(string url)
        {
            return string.IsNullOrWhiteSpace(url);
        }
    }
}
