/*
 * Wires the audio source, a WebM encoder, the audio input of an AVI encoder and a bridge between
 * two DirectShow graphs into the capture pipeline. Audio comes from the video capture device's own
 * audio pin or from a separate audio input filter, and the chosen pin is kept in audioInPin for
 * later connection to an encoder or the bridge. The bridge has a sink filter in filterGraph and a
 * source filter in separateGraph: capturePin and audioInPin are connected to the sink, then the
 * Find methods release them and replace them with free output pins of the source. The sink must
 * exist before the Connect methods and InitializeBridgeSource run, and the source must exist
 * before the Find methods run. Failures are reported through RaiseOnError rather than thrown, and
 * several methods silently swallow exceptions.
 */
using System;
using DirectShowLib;
using VisioForge.Types;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        private void BuildAudioSource()
        {
            // A pin that was already found is kept, so calling this again does nothing until
            // audioInPin is cleared.
            if (audioInPin != null)
            {
                return;
            }

            // The video capture filter also supplies the audio, so its audio output pin is reused
            // instead of adding a second device.
            if (this.Video_CaptureDevice_IsAudioSource)
            {
                // The capture filter may already have been built for video, and it is only created
                // and added to filterGraph here when it is missing.
                if (captureSource == null)
                {
                    // Capture Device for Video
                    captureSource = new DSVideoCaptureSource();
                    captureSource.DevicesProfiles = deviceProfiles;
                    captureSource.Name = Video_CaptureDevice;
                    // The device's audio is played during recording only in VideoPreview mode.
                    captureSource.PlayAudioWhileRecord = Mode == VFVideoCaptureMode.VideoPreview;
                    captureSource.AddDVDecoder = (Output_Format == VFVideoCaptureOutputFormat.DV);
                    captureSource.AddMSDVDecoder = (Output_Format == VFVideoCaptureOutputFormat.MSDV);
                    captureSource.VideoFile = Output_Filename;
                    captureSource.DVDecVideoRes = DV_Decoder_Video_Resolution;
                    captureSource.InternalMPEGEncoder = Video_CaptureDevice_InternalMPEGEncoder_Name;
                    captureSource.OnError += errorHandler;

                    captureSource.Build(filterGraph);
                    captureSource.FillProperies(filterGraph);
                }

                // InitIntf runs whether or not the filter was just built, so the pins are read
                // from an initialised source.
                captureSource.InitIntf();

                audioInPin = captureSource.AudioOutPin;
                // A missing pin is reported, but the method still returns with audioInPin left
                // null.
                if (audioInPin == null)
                {
                    this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_find_audio_input_device__output_pin___2);
                }

                return;
            }

            // With no device name nothing is built, and audioInPin stays null.
            if (string.IsNullOrEmpty(this.Audio_CaptureDevice))
            {
                this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.AudioInputDeviceOutputPinError);
                return;
            }

            // Any earlier audio filter is cleared and disposed first, and errors there are ignored
            // so the rebuild can go on.
            try
            {
                if (audioInput != null)
                {
                    audioInput.Clear();
                    audioInput.Dispose();
                    audioInput = null;
                }
            }
            catch
            {
            }

            // Capture Device for Audio
            audioInput = new DSAudioInput();
            audioInput.Category = FilterCategory.AudioInputDevice;
            audioInput.Name = Audio_CaptureDevice;
            audioInput.DeviceName = Audio_CaptureDevice;

            audioInput.Filter = FilterGraphTools.AddFilterByName(filterGraph, FilterCategory.AudioInputDevice, Audio_CaptureDevice);
            // FindOutput assigns the device's output pin to audioInPin, which is the pin every
            // later audio connection uses.
            audioInput.FindOutput(out audioInPin);
            // A named format is applied only when UseBest is off, and otherwise the device's
            // default format stays in effect.
            if (!Audio_CaptureFormat_UseBest && !string.IsNullOrEmpty(Audio_CaptureFormat))
            {
                audioInput.SetAudioFormat(audioInPin, Audio_CaptureFormat);
            }

            // The volume goes to the mixer of the selected line, or to the device's own mixer.
            IPin line = string.IsNullOrEmpty(Audio_CaptureLine) || audioInput.Filter == null ? null : DsFindPin.ByName(audioInput.Filter, Audio_CaptureLine);
            // If neither the line pin nor the filter exposes the mixer interface, audioInputMixer
            // ends up null.
            audioInputMixer = line as IAMAudioInputMixer ?? audioInput.Filter as IAMAudioInputMixer;
        }

        /// <summary>
        /// Used only when audio is recorded: audio must be connected before the file writer, which
        /// BuildWebMEncoder leaves unconnected in that case.
        /// </summary>
        private void ConnectWebMEncoder()
        {
            webMEncoder.ConnectAudio(audioGraph, audioInPin);
            webMEncoder.ConnectFileWriter(audioGraph);
        }

        private void BuildWebMEncoder()
        {
            try
            {
                // A previous encoder is torn down first, and failures are ignored so a new one is
                // always created.
                if (webMEncoder != null)
                {
                    webMEncoder.Clear();
                    webMEncoder.Dispose();
                    webMEncoder = null;
                }
            }
            catch
            {
            }

            webMEncoder = new DSWebMEncoder();
            webMEncoder.Filename = Output_Filename;
            webMEncoder.RecordAudio = this.Audio_RecordAudio;
            webMEncoder.VideoBitrate = WebM_Video_Bitrate;
            webMEncoder.VP8_VideoRateControlMode = WebM_Video_Mode;
            webMEncoder.VP8_VideoEndUsageMode = WebM_Video_EndUsage;
            webMEncoder.VP8_ThreadCount = WebM_Video_ThreadCount;

            // Audio encoder settings are applied only when audio is recorded, and otherwise the
            // encoder's defaults stay.
            if (this.Audio_RecordAudio)
            {
                webMEncoder.WebM_AudioMode = WebM_Audio_Mode;
                webMEncoder.WebM_AudioQuality = WebM_Audio_Quality;
                webMEncoder.WebM_AudioAvgBitRate = WebM_Audio_AvgBitRate;
                webMEncoder.WebM_AudioMinBitRate = WebM_Audio_MinBitRate;
                webMEncoder.WebM_AudioMaxBitRate = WebM_Audio_MaxBitRate;
            }

            // When the build succeeds the video comes from capturePin, which is then released and
            // set to null, so no later step can reuse it. If the build fails, capturePin is kept.
            if (webMEncoder.Build(audioGraph))
            {
                webMEncoder.InitIntf();
                webMEncoder.ConnectVideo(audioGraph, capturePin);

                DSHelper.ReleaseCOM(capturePin);
                capturePin = null;
            }

            // Without audio the file writer is connected right after the video, and with audio
            // ConnectWebMEncoder does this after connecting the audio.
            if (!this.Audio_RecordAudio)
            {
                webMEncoder.ConnectFileWriter(audioGraph);
            }
        }

        /// <summary>
        /// Creates the bridge controller, adds a video stream in the capture modes (the only ones
        /// with separate capture) and an audio stream when audio is recorded or previewed, then
        /// inserts the sink filter into filterGraph.
        /// </summary>
        private void InitializeGMFBridge()
        {
            try
            {
                bridgeController = (IGMFBridgeController)new GMFBridgeController();

                int hr;

                if (this.Mode == VFVideoCaptureMode.VideoCapture || this.Mode == VFVideoCaptureMode.ScreenCapture || this.Mode == VFVideoCaptureMode.IPCapture || this.Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    // A nonzero HRESULT is reported, but setup continues, so the audio stream and
                    // the sink are still attempted.
                    hr = bridgeController.AddStream(true, eFormatType.eMuxInputs, true);
                    if (hr != 0)
                    {
                        this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_add_GMF_bridge_video_stream);
                    }
                }

                // This condition is the same one used by ConnectBridgeToAudio and
                // FindBridgeAudioOutputPin, so the stream count and the connections match.
                if (this.Audio_RecordAudio || this.Mode == VFVideoCaptureMode.AudioPreview)
                {
                    hr = bridgeController.AddStream(false, eFormatType.eMuxInputs, true);
                    if (hr != 0)
                    {
                        this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_add_GMF_bridge_audio_stream);
                    }
                }

                bridgeSinkFilter = new DSBaseFilter();

                // The sink filter is written into the new wrapper's Filter field through the out
                // parameter.
                hr = bridgeController.InsertSinkFilter((IFilterGraph)filterGraph, out bridgeSinkFilter.Filter);
                if (hr != 0)
                {
                    this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_insert_GMF_bridge_sink_filter);
                }
            }
            catch
            {
                // Any exception, including a failure to create the COM controller, is reported
                // with this single message.
                this.RaiseOnError("Unable to create GMF bridge.");
            }
        }

        private void ConnectBridgeToVideoOutput()
        {
            try
            {
                if (this.Mode == VFVideoCaptureMode.VideoCapture || this.Mode == VFVideoCaptureMode.ScreenCapture || this.Mode == VFVideoCaptureMode.IPCapture || this.Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    // Video always uses sink input 1, since InitializeGMFBridge adds the video
                    // stream first.
                    int hr = bridgeSinkFilter.ConnectInX(filterGraph, 1, capturePin);
                    if (hr != 0)
                    {
                        this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_connect_GMF_bridge_to_video_output_pin);
                    }
                }
            }
            catch
            {
            }
        }

        private void ConnectBridgeToAudio()
        {
            try
            {
                if (this.Audio_RecordAudio || this.Mode == VFVideoCaptureMode.AudioPreview)
                {
                    // The audio stream is input 2 in the capture modes, where InitializeGMFBridge
                    // added the video stream as input 1, and input 1 otherwise.
                    bool hasVideoStream = this.Mode == VFVideoCaptureMode.VideoCapture || this.Mode == VFVideoCaptureMode.ScreenCapture || this.Mode == VFVideoCaptureMode.IPCapture || this.Mode == VFVideoCaptureMode.BDA_Capture;
                    int hr = bridgeSinkFilter.ConnectInX(filterGraph, hasVideoStream ? 2 : 1, audioInPin);
                    if (hr != 0)
                    {
                        this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_connect_GMF_bridge_to_audio_output_pin);
                    }
                }
            }
            catch
            {
            }
        }

        private void FindBridgeVideoOutputPin()
        {
            try
            {
                if (this.Mode == VFVideoCaptureMode.VideoCapture || this.Mode == VFVideoCaptureMode.ScreenCapture || this.Mode == VFVideoCaptureMode.IPCapture || this.Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    // The previous pin is released before being replaced, and from here on
                    // capturePin is the bridge's output in separateGraph.
                    DSHelper.ReleaseCOM(capturePin);

                    // Only a free pin carrying video is taken, and a null result is reported and
                    // leaves capturePin null.
                    capturePin = DSHelper.GetFreePinWithMediaType(bridgeSourceFilter.Filter, PinDirection.Output, MediaType.Video);
                    if (capturePin == null)
                    {
                        this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_get_video_output_pin_from_GMF_bridge);
                    }
                }
            }
            catch
            {
            }
        }

        private void FindBridgeAudioOutputPin()
        {
            try
            {
                if (this.Audio_RecordAudio || this.Mode == VFVideoCaptureMode.AudioPreview)
                {
                    // The old audio pin is released and replaced by the bridge's free audio
                    // output, so later audio connections are made in separateGraph.
                    DSHelper.ReleaseCOM(audioInPin);

                    audioInPin = DSHelper.GetFreePinWithMediaType(bridgeSourceFilter.Filter, PinDirection.Output, MediaType.Audio);
                    if (audioInPin == null)
                    {
                        this.RaiseOnError("Capture filter does not have free audio output pin.");
                    }
                }
            }
            catch
            {
            }
        }

        private void InitializeBridgeSource()
        {
            try
            {
                // A new wrapper is created on each call, and the previous bridgeSourceFilter
                // reference is dropped.
                bridgeSourceFilter = new DSBaseFilter();

                int hr;
                // The source filter is created in separateGraph and tied to the sink inserted
                // earlier, so InitializeGMFBridge must run first.
                hr = bridgeController.InsertSourceFilter(bridgeSinkFilter.Filter, (IGraphBuilder)separateGraph, out bridgeSourceFilter.Filter);

                if (hr != 0)
                {
                    this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_insert_source_filter_to_GMF_bridge);
                }
            }
            catch
            {
                this.RaiseOnError(VisioForge.VideoCapture.Resources.Resources.Unable_to_create_GMF_bridge_ssource_for_video_capture);
            }
        }

        private void AddAviAudioStream()
        {
            // Audio is connected before the encoder is built, and each failure is reported without
            // stopping the later steps.
            if (aviEncoder.ConnectAudio(audioGraph, audioInPin) != 0)
            {
                this.RaiseOnError("Unable to connect AVI encoder audio input.");
            }

            if (!aviEncoder.Build(audioGraph))
            {
                this.RaiseOnError("Unable to build AVI encoder.");
            }

            // In ScreenPreview mode the input size is taken from the encoder's forced width and
            // height after the build.
            if (this.Mode == VFVideoCaptureMode.ScreenPreview)
            {
                this.VideoInWidth = aviEncoder.ForcedVideoWidth;
                this.VideoInHeight = aviEncoder.ForcedVideoHeight;
            }
        }
    }
}
