// <summary>This module implements a set of methods for Video Capture Slave.</summary>

namespace VisioForge.VideoCapture
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using VisioForge.MediaFramework.DS;
    using VisioForge.MediaFramework.Classes;
    using VisioForge.Types;

    using DirectShowLib;
    using VisioForge.VideoCapture.Resources;

    /// <summary>
    /// This class implements a set of methods for video in slave mode capture tasks.
    /// </summary>
    public sealed partial class VideoCaptureSlave
    {
        /// <summary>
        /// This method prepares the WMV network encoder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private void BuildWmvNetworkEncoder()
        {
            // Any earlier network encoder is cleared and disposed first. Exceptions thrown while
            // tearing it down are caught and dropped, so a new encoder is still created below.
            try
            {
                if (this.networkWmvEncoder != null)
                {
                    this.networkWmvEncoder.Clear();
                    this.networkWmvEncoder.Dispose();
                    this.networkWmvEncoder = null;
                }
            }
            catch { }

            // Create WMV encoder
            this.networkWmvEncoder = new DSWMVEncoder { Name = "WMV Encoder" };
            // Encoder errors go to the same errorHandler delegate the class uses elsewhere, so
            // failures inside the encoder's own steps reach the caller without any handling in
            // this method.
            networkWmvEncoder.OnError += this.errorHandler;

            // When this flag is set, the stream reuses the file output's WMV configuration:
            // codecs, modes, bitrates, frame size and profile selection are copied field by field
            // from this object. Otherwise only a streaming profile file is supplied.
            if (this.Network_Streaming_WMV_UseMain_WMV_Settings)
            {
                // Prepare Encoder Settings
                networkWmvEncoder.WMV_Custom_Audio_Codec = this.WMV_Custom_Audio_Codec;
                networkWmvEncoder.WMV_Custom_Audio_Format = this.WMV_Custom_Audio_Format;
                networkWmvEncoder.WMV_Custom_Audio_Mode = this.WMV_Custom_Audio_Mode;
                networkWmvEncoder.WMV_Custom_Audio_PeakBitrate = this.WMV_Custom_Audio_PeakBitrate;
                networkWmvEncoder.WMV_Custom_Audio_PeakBufferSize = this.WMV_Custom_Audio_PeakBufferSize;
                networkWmvEncoder.WMV_Custom_Audio_LanguageID = this.WMV_Custom_Audio_LanguageID;
                networkWmvEncoder.WMV_Custom_Audio_StreamPresent = this.WMV_Custom_Audio_StreamPresent;

                networkWmvEncoder.WMV_Custom_Profile_Description = this.WMV_Custom_Profile_Description;
                networkWmvEncoder.WMV_Custom_Profile_Language = this.WMV_Custom_Profile_Language;
                networkWmvEncoder.WMV_Custom_Profile_Name = this.WMV_Custom_Profile_Name;

                // Custom video settings
                networkWmvEncoder.WMV_Custom_Video_Buffer_Size = this.WMV_Custom_Video_Buffer_Size;
                networkWmvEncoder.WMV_Custom_Video_Buffer_UseDefault = this.WMV_Custom_Video_Buffer_UseDefault;
                networkWmvEncoder.WMV_Custom_Video_Codec = this.WMV_Custom_Video_Codec;
                networkWmvEncoder.WMV_Custom_Video_Bitrate = this.WMV_Custom_Video_Bitrate;
                networkWmvEncoder.WMV_Custom_Video_FrameRate = this.WMV_Custom_Video_FrameRate;
                networkWmvEncoder.WMV_Custom_Video_Height = this.WMV_Custom_Video_Height;
                networkWmvEncoder.WMV_Custom_Video_KeyFrameInterval = this.WMV_Custom_Video_KeyFrameInterval;
                networkWmvEncoder.WMV_Custom_Video_Mode = this.WMV_Custom_Video_Mode;
                networkWmvEncoder.WMV_Custom_Video_PeakBitRate = this.WMV_Custom_Video_PeakBitRate;
                networkWmvEncoder.WMV_Custom_Video_PeakBufferSizeSeconds = this.WMV_Custom_Video_PeakBufferSizeSeconds;
                networkWmvEncoder.WMV_Custom_Video_Quality = this.WMV_Custom_Video_Quality;

                networkWmvEncoder.WMV_Custom_Video_SizeSameAsInput = this.WMV_Custom_Video_SizeSameAsInput;
                networkWmvEncoder.WMV_Custom_Video_Smoothness = this.WMV_Custom_Video_Smoothness;
                networkWmvEncoder.WMV_Custom_Video_StreamPresent = this.WMV_Custom_Video_StreamPresent;
                networkWmvEncoder.WMV_Custom_Video_TVSystem = this.WMV_Custom_Video_TVSystem;
                networkWmvEncoder.WMV_Custom_Video_Width = this.WMV_Custom_Video_Width;

                networkWmvEncoder.WMV_External_Profile_File_Name = this.WMV_External_Profile_File_Name;
                networkWmvEncoder.WMV_Internal_Profile_Name = this.WMV_Internal_Profile_Name;
                networkWmvEncoder.WMV_Mode = this.WMV_Mode;
                networkWmvEncoder.WMV_V8_Profile_Name = this.WMV_V8_Profile_Name;
                // Along with the scalar fields, the custom profile object and the internal and
                // version-8 profile name and description collections are handed over. That way,
                // whichever WMV_Mode was copied can resolve its profile inside the encoder.
                networkWmvEncoder.WMVProfile = this.wmvCustomProfile;
                networkWmvEncoder.WMVInternalProfilesData = this.ProfileDescriptions;
                networkWmvEncoder.WMVInternalProfilesNames = this.ProfileNames;
                networkWmvEncoder.WMV8Profiles = this.WmvProfiles;
            }
            else
            {
                // With separate streaming settings, the mode is forced to ExternalProfile and the
                // profile comes from Network_Streaming_WMV_Profile_FileName. None of the custom
                // fields are assigned on this path.
                networkWmvEncoder.WMV_Mode = VFWMVMode.ExternalProfile;
                networkWmvEncoder.WMV_External_Profile_File_Name = this.Network_Streaming_WMV_Profile_FileName;
            }

            // The client limit and port are set on both paths. The RTSP streamer also reads
            // Network_Streaming_Network_Port.
            networkWmvEncoder.Network_Streaming_Maximum_Clients = this.Network_Streaming_WMV_Maximum_Clients;
            networkWmvEncoder.Network_Streaming_Network_Port = this.Network_Streaming_Network_Port;

            // Temporary file for network translation
            string tempFile = Path.GetTempFileName();
            // If no temp path comes back, an error is raised and the build stops. The new encoder
            // stays assigned to networkWmvEncoder, but no filter has been added to the graph and
            // Network_Streaming_URL is not updated.
            if (string.IsNullOrEmpty(tempFile))
            {
                this.RaiseOnError(Resources.Resources.Unable_to_create_temp_WMV_file_for_WMV_network_translation__NS);
                return;
            }

            // The suffix makes the encoder write a different path from the empty file
            // GetTempFileName created, so that file is deleted.
            File.Delete(tempFile);
            // The suffix is appended to the full temp path. For example, tmp1A.tmp becomes
            // tmp1A.tmp_netstream in the same folder, so the encoder's file never collides with
            // the one just deleted.
            tempFile = tempFile + "_netstream";
            networkWmvEncoder.Filename = tempFile;

            // Audio is streamed only when an audio output pin exists and
            // Network_Streaming_Audio_Enabled is true. Video needs a capture pin and a mode other
            // than the two X_IAudioOutput modes, which carry no video to the encoder.
            networkWmvEncoder.AudioPresent = this.audioInPin != null && this.Network_Streaming_Audio_Enabled;
            networkWmvEncoder.VideoPresent = this.capturePin != null && this.Mode != VFVideoCaptureMode.X_IAudioOutput && this.Mode != VFVideoCaptureMode.X_IAudioOutputAndSmartTee;

            // The source frame size is passed on, so the encoder knows the input dimensions even
            // when WMV_Custom_Video_SizeSameAsInput was left unset on the streaming path.
            networkWmvEncoder.InputVideoWidth = this.VideoInWidth;
            
            networkWmvEncoder.InputVideoHeight = this.VideoInHeight;

            // If the filter cannot be created, the method returns without raising an error of its
            // own. No sink is set up, no pins are connected and the stream URL keeps its previous
            // value.
            if (!networkWmvEncoder.CreateFilter(this.filterGraph))
            {
                return;
            }

            // The profile is applied before the network sink is set up. The sink is then exposed
            // through WMNSink for use outside this method.
            networkWmvEncoder.ApplyProfile();
            networkWmvEncoder.SetupNetworkSink();
            WMNSink = networkWmvEncoder.NetworkSink;

            // Connect the video
            if (networkWmvEncoder.VideoPresent)
            {
                // A nonzero result from the connect counts as failure. The error is raised, but
                // the method carries on with audio and still publishes a stream URL.
                if (networkWmvEncoder.ConnectVideoIn(this.filterGraph, this.capturePin) != 0)
                {
                    this.RaiseOnError(Resources.Resources.Unable_to_connect_WMV_Encoder__NS__to_video_source);
                }
                else
                {
                    // The pin is released only after a successful connect, so a
                    // file encoder built later sees a null capturePin and disables its video
                    // input.
                    DSHelper.ReleaseCOM(this.capturePin);
                    this.capturePin = null;
                }
            }

            // Connect the audio
            if (networkWmvEncoder.AudioPresent)
            {
                // Unlike the capture pin, audioInPin is not released after a successful connect
                // here. It stays set for anything built afterwards.
                if (networkWmvEncoder.ConnectAudioIn(this.filterGraph, this.audioInPin) != 0)
                {
                    this.RaiseOnError(Resources.Resources.Unable_to_connect_WMV_Encoder_to_audio_source);
                }
            }

            // The published URL is whatever caption the encoder reports once its network sink
            // exists.
            this.Network_Streaming_URL = networkWmvEncoder.GetStreamCaption;
        }

        /// <summary>
        /// This method prepares the RTSP streamer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        private void BuildRtspStreamer()
        {
            // As with the WMV stream, any previous streamer is cleared and disposed, and teardown
            // exceptions are ignored so a fresh streamer is always built.
            try
            {
                if (this.rtspFilter != null)
                {
                    this.rtspFilter.Clear();
                    this.rtspFilter.Dispose();
                    this.rtspFilter = null;
                }
            }
            catch { }

            this.rtspFilter = new DSRTSPStreamer { Name = "RTSP Network Streamer" };
            rtspFilter.OnError += this.errorHandler;

            // Both the codec choice and the flag that says whether codecs come from the DirectShow
            // filter category are copied for video and audio before the filter exists.
            this.rtspFilter.VideoCodec = this.Network_Streaming_RTSP_Video_Codec;
            this.rtspFilter.VideoDS = this.Network_Streaming_RTSP_Video_Codec_Use_Filters_Category;

            this.rtspFilter.AudioCodec = this.Network_Streaming_RTSP_Audio_Codec;
            this.rtspFilter.AudioDS = this.Network_Streaming_RTSP_Audio_Codec_Use_Filters_Category;

            this.rtspFilter.Network_Streaming_Network_Port = this.Network_Streaming_Network_Port;

            // Inputs are enabled by the same rules as the WMV network encoder. Audio needs a pin
            // and the streaming audio flag; video needs a capture pin and a non audio-output mode.
            this.rtspFilter.AudioEnabled = this.audioInPin != null && this.Network_Streaming_Audio_Enabled;
            this.rtspFilter.VideoEnabled = this.capturePin != null && this.Mode != VFVideoCaptureMode.X_IAudioOutput && this.Mode != VFVideoCaptureMode.X_IAudioOutputAndSmartTee;

            // There are two setup stages, filter creation and Configure. Either can stop the build
            // silently, before any settings are applied, pins connected or URL set.
            if (!this.rtspFilter.CreateFilter(this.filterGraph))
            {
                return;
            }

            if (!this.rtspFilter.Configure())
            {
                return;
            }

            // Settings are applied only after Configure has succeeded, and before any input pin is
            // connected.
            this.rtspFilter.ApplySettings();

            if (this.rtspFilter.VideoEnabled)
            {
                // On a failed video connect the capture pin is kept and an error is raised. The
                // audio connect and the Build call below still run.
                if (rtspFilter.ConnectVideoIn(this.filterGraph, this.capturePin) != 0)
                {
                    this.RaiseOnError(Resources.Resources.Unable_to_connect_RTSP_Encoder__NS__to_video_source);
                }
                else
                {
                    // After a successful connect the capture pin is released and nulled. Any
                    // encoder built later sees no capture pin and leaves its video disabled.
                    DSHelper.ReleaseCOM(this.capturePin);
                    this.capturePin = null;
                }
            }

            if (this.rtspFilter.AudioEnabled)
            {
                // The audio pin is connected but not released, matching the WMV network path.
                if (this.rtspFilter.ConnectAudioIn(this.filterGraph, this.audioInPin) != 0)
                {
                    this.RaiseOnError(Resources.Resources.Unable_to_connect_RTSP_Encoder_to_audio_source);
                }
            }

            // Build runs after both inputs have been tried, using the capture graph builder rather
            // than the filter graph.
            this.rtspFilter.Build(this.captureGraphBuilder);

            // The URL is composed from the port rather than read back from the streamer. A port of
            // 554 gives a URL ending in :554/stream on localhost.
            this.Network_Streaming_URL = "rtsp://localhost:" + this.Network_Streaming_Network_Port + "/stream";
        }

        /// <summary>
        /// This method connects the main and additional audio sources to the WMV encoder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectAudioInputs()
        {
            // The main audio pin is connected to the file encoder inside audioGraph. Only on
            // success is the pin released and nulled. On failure it stays set until the
            // additional-input step below releases it.
            if (this.wmvEncoder.ConnectAudioIn(this.audioGraph, this.audioInPin) != 0)
            {
                this.RaiseOnError(Resources.Resources.Unable_to_connect_WMV_Encoder_to_audio_source);
            }
            else
            {
                DSHelper.ReleaseCOM(this.audioInPin);
                this.audioInPin = null;
            }

            // Additional audio streams
            List<DSAudioInput> additionalInputs = this.audioInputs;

            // With no additional inputs the method ends here. A failed main connect then leaves
            // audioInPin still assigned.
            if (additionalInputs.Count <= 0)
            {
                return;
            }

            // From here on, audioInPin serves as a scratch variable for each extra input's output
            // pin, so whatever it still holds is released first.
            DSHelper.ReleaseCOM(this.audioInPin);
            this.audioInPin = null;

            IPin encoderPin;

            foreach (DSAudioInput input in additionalInputs)
            {
                // Each pass places the input's output pin in audioInPin and looks up a free audio
                // input pin on the encoder filter. The two are then joined through filterGraph.
                input.FindOutput(out this.audioInPin);

                encoderPin = DSHelper.GetFreePinWithMediaType(this.wmvEncoder.Filter, PinDirection.Input, MediaType.Audio);

                // Connect audio input
                int hr = this.filterGraph.Connect(this.audioInPin, encoderPin);

                // A failed connect raises an error with the input's name appended, and the loop
                // moves on to the next input instead of stopping.
                if (hr != 0)
                {
                    this.RaiseOnError(Resources.Resources.Unable_to_connect_additional_audio_source_to_WMV_encoder + input.Name);
                }

                // Both pins are released on every pass, whether or not the connect worked. With at
                // least one extra input, audioInPin is therefore null when the loop ends.
                DSHelper.ReleaseCOM(this.audioInPin);
                this.audioInPin = null;

                DSHelper.ReleaseCOM(encoderPin);
                encoderPin = null;
            }
        }

        /// <summary>
        /// This method prepares the WMV file encoder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildWmvFileEncoder()
        {
            // With SizeSameAsInput set, this object's own custom width and height are overwritten
            // before they are copied. A 1280x720 source makes both the encoder settings and these
            // properties 1280 and 720, and the change stays after the call.
            if (this.WMV_Custom_Video_SizeSameAsInput)
            {
                this.WMV_Custom_Video_Width = this.VideoInWidth;
                this.WMV_Custom_Video_Height = this.VideoInHeight;
            }

            // Any previous file encoder is torn down with exceptions ignored, so the new encoder
            // is created regardless.
            try
            {
                if (this.wmvEncoder != null)
                {
                    wmvEncoder.Clear();
                    wmvEncoder.Dispose();

                    wmvEncoder = null;
                }
            }
            catch { }

            // The additional audio stream count is reset to 1 on every build, whatever value it
            // held before.
            this.WMV_External_Profile_Additional_Audio_Streams_Count = 1;

            this.wmvEncoder = new DSWMVEncoder { Name = "WMV Transcoder" };

            // Prepare Encoder Settings
            wmvEncoder.Filename = Output_Filename;
            wmvEncoder.WMV_Custom_Audio_Codec = this.WMV_Custom_Audio_Codec;
            wmvEncoder.WMV_Custom_Audio_Format = this.WMV_Custom_Audio_Format;
            wmvEncoder.WMV_Custom_Audio_Mode = this.WMV_Custom_Audio_Mode;
            
            wmvEncoder.WMV_Custom_Audio_PeakBitrate = this.WMV_Custom_Audio_PeakBitrate;
            wmvEncoder.WMV_Custom_Audio_PeakBufferSize = this.WMV_Custom_Audio_PeakBufferSize;
            wmvEncoder.WMV_Custom_Audio_LanguageID = this.WMV_Custom_Audio_LanguageID;
            wmvEncoder.WMV_Custom_Audio_StreamPresent = this.WMV_Custom_Audio_StreamPresent;
            
            wmvEncoder.WMV_Custom_Profile_Description = this.WMV_Custom_Profile_Description;
            wmvEncoder.WMV_Custom_Profile_Language = this.WMV_Custom_Profile_Language;
            wmvEncoder.WMV_Custom_Profile_Name = this.WMV_Custom_Profile_Name;
            
            wmvEncoder.WMV_Custom_Video_Buffer_Size = this.WMV_Custom_Video_Buffer_Size;
            wmvEncoder.WMV_Custom_Video_Buffer_UseDefault = this.WMV_Custom_Video_Buffer_UseDefault;
            wmvEncoder.WMV_Custom_Video_Codec = this.WMV_Custom_Video_Codec;
            wmvEncoder.WMV_Custom_Video_Bitrate = this.WMV_Custom_Video_Bitrate;
            wmvEncoder.WMV_Custom_Video_FrameRate = this.WMV_Custom_Video_FrameRate;
            wmvEncoder.WMV_Custom_Video_Height = this.WMV_Custom_Video_Height;
            wmvEncoder.WMV_Custom_Video_KeyFrameInterval = this.WMV_Custom_Video_KeyFrameInterval;
            wmvEncoder.WMV_Custom_Video_Mode = this.WMV_Custom_Video_Mode;
            wmvEncoder.WMV_Custom_Video_PeakBitRate = this.WMV_Custom_Video_PeakBitRate;
            wmvEncoder.WMV_Custom_Video_PeakBufferSizeSeconds = this.WMV_Custom_Video_PeakBufferSizeSeconds;
            wmvEncoder.WMV_Custom_Video_Quality = this.WMV_Custom_Video_Quality;
            wmvEncoder.WMV_Custom_Video_StreamPresent = this.WMV_Custom_Video_StreamPresent;
            wmvEncoder.WMV_Custom_Video_SizeSameAsInput = this.WMV_Custom_Video_SizeSameAsInput;
            wmvEncoder.WMV_Custom_Video_Smoothness = this.WMV_Custom_Video_Smoothness;
            wmvEncoder.WMV_Custom_Video_TVSystem = this.WMV_Custom_Video_TVSystem;
            wmvEncoder.WMV_Custom_Video_Width = this.WMV_Custom_Video_Width;
            wmvEncoder.WMV_External_Profile_File_Name = this.WMV_External_Profile_File_Name;
            
            wmvEncoder.WMV_Internal_Profile_Name = this.WMV_Internal_Profile_Name;
            wmvEncoder.WMV_Mode = this.WMV_Mode;
            wmvEncoder.WMV_V8_Profile_Name = this.WMV_V8_Profile_Name;
            wmvEncoder.WMVProfile = this.wmvCustomProfile;
            wmvEncoder.WMVInternalProfilesData = this.ProfileDescriptions;
            wmvEncoder.WMVInternalProfilesNames = this.ProfileNames;
            wmvEncoder.WMV8Profiles = this.WmvProfiles;

            // Audio is enabled only when an audio pin exists and Audio_RecordAudio is true. Video
            // depends only on the capture pin; unlike the network paths there is no capture mode
            // check.
            wmvEncoder.AudioPresent = this.audioInPin != null && this.Audio_RecordAudio;
            wmvEncoder.VideoPresent = this.capturePin != null;

            wmvEncoder.InputVideoWidth = this.VideoInWidth;
            wmvEncoder.InputVideoHeight = this.VideoInHeight;

            // The file encoder is added to audioGraph. The graph passed here must be the same one
            // used for ConnectVideoIn below.
            if (!wmvEncoder.CreateFilter(this.audioGraph))
            {
                return;
            }

            // The profile is applied before the file sink is set up. A sink setup failure returns
            // with the capture pin still held.
            wmvEncoder.ApplyProfile();

            if (!wmvEncoder.SetupFileSink())
            {
                return;
            }

            // Connect filters; video only when the encoder has a video stream.
            if (wmvEncoder.VideoPresent && wmvEncoder.ConnectVideoIn(this.audioGraph, this.capturePin) != 0)
            {
                // A failed video connect raises an error and returns early, so the capture pin is
                // not released.
                this.RaiseOnError(Resources.Resources.Unable_to_connect_WMV_Encoder_to_video_source);
                return;
            }

            // This line is reached either after a successful video connect or when video was not
            // present. The capture pin is released in both cases.
            DSHelper.ReleaseCOM(this.capturePin);
            this.capturePin = null;
        }
    }
}
