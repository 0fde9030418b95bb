/*
 * Builds a DirectShow filter graph for the capture or preview mode set on the class, connects the
 * source, processing, tee, encoder, audio and renderer branches, then runs it. BuildAndRunGraph
 * does the stages in a fixed order and hands the current end of each chain between them through
 * the shared fields capturePin, previewPin and audioInPin. A stage that inserts a filter releases
 * the pin it consumed and stores that filter's output pin in the field, so the next stage attaches
 * after it. When separate capture is on for a video, screen, IP or BDA capture mode, a second
 * graph is created and the additional audio inputs go into it, with bridge calls linking it to the
 * main graph. Any exception during the build is logged, shown in a message box and followed by
 * Stop(). The private helpers below write a device stream directly, fan video out to several
 * screens, connect the audio renderer, add audio sources and insert audio effects.
 */
using System;
using System.Windows.Forms;
using DirectShowLib;

using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{ 
    public sealed partial class VideoCaptureSlave : IDisposable
    { 
        /// <summary>
        /// Stage order matters: sources first, then video processing, audio processing, network
        /// tees, smart tees, encoders, renderers, and Run last. Each later stage reads the pin
        /// fields left by the earlier ones.
        /// </summary>
        private void BuildAndRunGraph()
        { 
            // Used only for the debug graph dumps saved after the graph starts.
            string graphPath = null;
             
            try
            { 
                try
                {
                    // Releases the mixer left from a previous build. Failures are ignored so a
                    // stale or already released object cannot stop the new build.
                    DSHelper.ReleaseCOM(audioInputMixer);
                }
                catch
                {
                }
                 
                try
                {
                    // A frame rate below 0.1 counts as unset and is replaced by the first rate the
                    // device reports. For example, 0 with a list starting at "30" gives 30.0. An
                    // empty list throws, the catch swallows it, and the frame rate stays
                    // unchanged.
                    if (Video_FrameRate < 0.1)
                    { 
                        Video_CaptureDevice_FrameRates_Fill();

                        Video_FrameRate = Convert.ToDouble(Video_CaptureDevice_FrameRates()[0]);
                    }
                }
                catch
                {
                }

                try
                {
                    // OpenCL is initialised only when it is enabled and the object exists. The
                    // enabled but null case is only logged later, in the video stage.
                    if (OpenCL_Enabled && openCL != null)
                    {
                        InitOpenCL();
                    }
                }
                catch
                {
                }
                 
                // Surrounding spaces would stop the device name from matching during source
                // creation.
                Video_CaptureDevice = Video_CaptureDevice.Trim();
                 
                if (Mode == VFVideoCaptureMode.Audio_Capture)
                { 
                    // Audio-only capture always records audio, so the audio branch below is always
                    // built in this mode.
                    Audio_RecordAudio = true;
                }

                // Control, seeking and event below are interfaces of this same graph object. The
                // graph is registered with the callbacks before any filter is added.
                filterGraph = new FilterGraph() as IFilterGraph2;
                graphCallbacks.Register(filterGraph);
                
                captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

                captureGraphBuilder.SetFiltergraph(filterGraph);

                mediaControl = (filterGraph as IMediaControl);

                mediaSeeking = (filterGraph as IMediaSeeking);

                mediaEvent = (filterGraph as IMediaEvent);
                 
                // Audio capture and all preview modes never use the separate graph, even when
                // SeparateCapture_Enabled is set.
                if (SeparateCapture_Enabled && (Mode == VFVideoCaptureMode.BDA_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.Video_Capture))
                { 
                    InitializeGMFBridge();

                    separateGraph = new FilterGraph() as IFilterGraph2;
                    
                    separateGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

                    separateGraphBuilder.SetFiltergraph(separateGraph);

                    separateControl = (separateGraph as IMediaControl);

                    // audioGraph and audioGraphBuilder are aliases, so every later use of them
                    // targets whichever graph was chosen here.
                    audioGraph = separateGraph;
                    audioGraphBuilder = separateGraphBuilder;
                }
                else
                { 
                    // Without separate capture, audio sources share the main graph.
                    audioGraph = filterGraph;
                    audioGraphBuilder = captureGraphBuilder;
                }
                 
                // In audio modes the video capture device is still opened when it also supplies
                // the audio. Otherwise audio modes get no video source here.
                if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Video_Preview || ((Mode == VFVideoCaptureMode.Audio_Capture || Mode == VFVideoCaptureMode.Audio_Preview) && Video_CaptureDevice_IsAudioSource))
                { 
                    BuildVideoCaptureSource();
                } 
                else if (Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.Screen_Preview)
                { 
                    ConfigureScreenCapture();
                } 
                else if (Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.IP_Preview)
                { 
                    InitIpCamera();
                } 
                else if (Mode == VFVideoCaptureMode.BDA_Capture || Mode == VFVideoCaptureMode.BDA_Preview)
                { 
                    InitBdaSource();
                } 
                 
                // The video stages run in order: stream PIP, effects (skipped for BDA), resizer,
                // third-party filter, motion detector. Each one builds on the pin left by the
                // stage before it.
                if (Mode != VFVideoCaptureMode.Audio_Capture && Mode != VFVideoCaptureMode.Audio_Preview)
                { 
                    if (pipDevices.Count > 0 && PIP_Type == VFPIPType.Stream)
                    { 
                        ConfigurePip();
                    }

                    if (Mode != VFVideoCaptureMode.BDA_Capture && Mode != VFVideoCaptureMode.BDA_Preview)
                    { 
                        ConfigureVideoEffects();
                    }
                     
                    if (Debug_Mode)
                    { 
                        // With debug mode on, text snapshots before and after the resizer show
                        // what that stage changed.
                        FilterGraphTools.SaveGraphAsText(filterGraph, System.IO.Path.Combine(Debug_Dir, "graph.txt"));
                    } 
                    
                    if (Video_ResizeOrCrop_Enabled)
                    {
                        BuildVideoResizer();
                    }

                    if (Debug_Mode)
                    { 
                        FilterGraphTools.SaveGraphAsText(filterGraph, System.IO.Path.Combine(Debug_Dir, "graph_resize.txt"));
                    } 
                     
                    if (OpenCL_Enabled && openCL == null)
                    {
                        // Reached when OpenCL was requested but no OpenCL object exists.
                        Log(Resources.Resources.SVCOpenCL);
                    }
                     
                    AddThirdPartyFilter();
                     
                    InitializeMotionDetector();
                } 
                 
                // The audio branch is built when any consumer needs audio: recording, local
                // playback or network audio.
                if (Audio_RecordAudio || Audio_PlayAudio || Network_Streaming_Audio_Enabled)
                { 
                    // IP cameras that deliver their own audio, and BDA sources, skip adding a
                    // local audio source.
                    if ((!IP_Camera_Audio_Capture || (Mode != VFVideoCaptureMode.IP_Preview && Mode != VFVideoCaptureMode.IP_Capture)) && (Mode != VFVideoCaptureMode.BDA_Preview && Mode != VFVideoCaptureMode.BDA_Capture))
                    {
                        // A separate audio source is built unless the video capture source exists,
                        // reports DV and is also the audio source. In that one case its own audio
                        // output pin is taken.
                        if (captureSource == null || !captureSource.DVAvailable || !Video_CaptureDevice_IsAudioSource)
                        {
                            if (Debug_Mode)
                                Log(Resources.Resources.Adding_audio_source);
                            
                            BuildAudioSource();
                            
                            if (audioInputs.Count > 0)
                            { 
                                AddAudioSources();
                            } 
                            
                            if (Debug_Mode)
                                Log(Resources.Resources.Done);
                        }
                        else
                        { 
                            // The old pin is released before the field is replaced so its COM
                            // reference is not leaked.
                            DSHelper.ReleaseCOM(audioInPin);
                            
                            audioInPin = null;
                            
                            audioInPin = GetAudioOutputPin(captureSource);
                        } 
                    }
                     
                    // Sample grabber, effects and volume meter are chained in this order. Each one
                    // may replace audioInPin with its own output pin.
                    if (audioInPin != null)
                    {
                        if (Audio_VUMeter_Enabled || Audio_Sample_Grabber_Enabled)
                        {
                            BuildSampleGrabber();
                        }

                        if (Audio_Effects_Enabled)
                        {
                            ConfigureAudioEffects();
                        }

                        if (Audio_VUMeter_Enabled)
                        {
                            ConfigureVolumeMeter();
                        }
                    }
                } 
                
                // hr is shared by the later tee connections. The smart tee's result decides,
                // further down, whether the capture pin moves to the tee.
                int hr = 0;

                if (Network_Streaming_Enabled)
                { 
                    // For network streaming, an infinite tee splits the video. While the stream
                    // builder is called, capturePin holds tee output 1.
                    if (capturePin != null && Mode != VFVideoCaptureMode.Audio_Capture && Mode != VFVideoCaptureMode.Audio_Preview)
                    { 
                        try
                        {
                            // A tee left from an earlier build is cleared and disposed first.
                            // Errors there are ignored.
                            if (videoInfTee != null)
                            {
                                videoInfTee.Clear();
                                videoInfTee.Dispose();
                                videoInfTee = null;
                            }
                        }
                        catch
                        {
                        }

                        videoInfTee = new DSInfTee();
                        videoInfTee.Name = Resources.Resources.SVC_VideoInfTee;
                        videoInfTee.Init(filterGraph);
                         
                        hr = videoInfTee.ConnectIn(filterGraph, capturePin);
                        // A failed connect is only logged, and the build continues with whatever
                        // pins the tee returns.
                        if (hr != 0)
                        {
                            Log(Resources.Resources.Unable_to_connect_VideoOutput_pin_to_VideoInfTee_input__NS);
                        }
                        
                        DSHelper.ReleaseCOM(capturePin);
                        
                        capturePin = null;
                        
                        videoInfTee.GetOutPin(1, out capturePin);
                    }

                    // The audio is split the same way, through previewTee, when network audio is
                    // enabled and an audio pin exists.
                    if (audioInPin != null && Network_Streaming_Audio_Enabled)
                    { 
                        previewTee = new DSInfTee();
                        previewTee.Name = Resources.Resources.SVC_AudioInfTee;
                        previewTee.Init(filterGraph);
                        
                        hr = previewTee.ConnectIn(filterGraph, audioInPin);
                        
                        if (hr != 0)
                        { 
                            Log(Resources.Resources.SVCUTCN);
                        } 
                        
                        DSHelper.ReleaseCOM(audioInPin);
                        audioInPin = null;
                        
                        previewTee.GetOutPin(1, out audioInPin);
                    } 
                    
                    // WMV format uses the WMV network encoder; every other format goes to the RTSP
                    // streamer.
                    if (Network_Streaming_Format == VFNetworkStreamingFormat.WMV)
                    {
                        BuildWmvNetworkEncoder();
                    } 
                    else
                    { 
                        BuildRtspStreamer();
                    } 
                     
                    // After the streamer is built, capture and preview are both pointed at tee
                    // output 2.
                    if (videoInfTee != null)
                    { 
                        DSHelper.ReleaseCOM(capturePin);
                        
                        capturePin = null;
                        
                        videoInfTee.GetOutPin(2, out capturePin);

                        DSHelper.ReleaseCOM(previewPin);
                        
                        previewPin = null;
                        
                        videoInfTee.GetOutPin(2, out previewPin);
                    } 
                    
                    if (capturePin != null && (Mode != VFVideoCaptureMode.Audio_Capture && Mode != VFVideoCaptureMode.Audio_Preview) && videoInfTee != null)
                    {
                        // If the tee's connections do not check out, capture and preview fall back
                        // to output 1 and the fallback is logged. Otherwise they stay on output 2.
                        if (videoInfTee.CheckConnection(filterGraph) == false)
                        { 
                            DSHelper.ReleaseCOM(capturePin);
                            capturePin = null;
                            
                            videoInfTee.GetOutPin(1, out capturePin);

                            Log(Resources.Resources.NSToVS);

                            DSHelper.ReleaseCOM(previewPin);
                            previewPin = null;

                            videoInfTee.GetOutPin(1, out previewPin);
                        }
                        else
                        { 
                            DSHelper.ReleaseCOM(capturePin);
                            capturePin = null;
                            
                            videoInfTee.GetOutPin(2, out capturePin);
                            
                            DSHelper.ReleaseCOM(previewPin);
                            previewPin = null;
                            
                            videoInfTee.GetOutPin(2, out previewPin);
                        } 
                    }

                    if (audioInPin != null && Network_Streaming_Audio_Enabled)
                    { 
                        // The audio tee uses the same rule: output 1 after a failed connection
                        // check, otherwise output 2.
                        if (previewTee.CheckConnection(filterGraph) == false)
                        {
                            DSHelper.ReleaseCOM(audioInPin);

                            audioInPin = null;
                            
                            previewTee.GetOutPin(1, out audioInPin);
                            
                            Log(Resources.Resources.NSToAS);
                        }
                        else
                        { 
                            DSHelper.ReleaseCOM(audioInPin);
                            audioInPin = null;
                            
                            previewTee.GetOutPin(2, out audioInPin);
                        } 
                    } 
                } 
                 
                // In capture modes without network streaming, a smart tee splits the capture pin
                // into a capture output and a preview output. Video_Capture with DirectCapture_DV
                // or DirectCapture_MPEG skips it because the device stream is written unchanged.
                if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    if (!Network_Streaming_Enabled)
                    {
                        if (Mode != VFVideoCaptureMode.Video_Capture || (Output_Format != VFVideoCaptureOutputFormat.DirectCapture_DV && Output_Format != VFVideoCaptureOutputFormat.DirectCapture_MPEG))
                        {
                            videoSmartTee = new DSSmartTee();
                            videoSmartTee.Name = Resources.Resources.SVC_SmartTee;

                            videoSmartTee.Init(filterGraph);
                             
                            hr = videoSmartTee.ConnectIn(filterGraph, capturePin);

                            // On failure capturePin stays the device pin and hr stays non-zero,
                            // which blocks the pin move below.
                            if (hr != 0)
                            {
                                Log(Resources.Resources.SVC_SmartTeeError);
                            }
                            else
                            {
                                DSHelper.ReleaseCOM(capturePin);
                                capturePin = null;
                                
                                // Output 2 of the smart tee is the preview branch rendered later
                                // in capture modes.
                                videoSmartTee.GetOutPin(2, out previewPin);
                            }
                        }
                    }

                    // The capture pin moves to the smart tee's capture output only when the tee took
                    // it; otherwise it stays the device pin.
                    if (Output_Format != VFVideoCaptureOutputFormat.DirectCapture_DV && Output_Format != VFVideoCaptureOutputFormat.DirectCapture_MPEG && Network_Streaming_Enabled == false && hr == 0)
                    { 
                        DSHelper.ReleaseCOM(capturePin);
                        capturePin = null;
                        
                        // GetOut returns the smart tee's capture output, which the encoders below
                        // connect from.
                        videoSmartTee.GetOut(out capturePin);
                    } 
                     
                    if (SeparateCapture_Enabled)
                    {
                        // The bridge takes the video output first. The bridge source is created
                        // here only when no audio is recorded; otherwise the audio step below
                        // creates it.
                        ConnectBridgeToVideoOutput();
                        
                        if (Audio_RecordAudio == false && bridgeSourceFilter == null)
                        {
                            InitializeBridgeSource();
                        }
                    }
                } 
                 
                if (Debug_Mode)
                    Log(Resources.Resources.SVCSTDone);
                 
                if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.Audio_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    // When both network streaming and network audio are on, the audio is already
                    // split by previewTee, so no audio smart tee is added.
                    if (!Network_Streaming_Enabled || !Network_Streaming_Audio_Enabled)
                    {
                        if (Audio_RecordAudio && Audio_PlayAudio && audioInPin != null)
                        {
                            // && binds tighter than ||, so this reads: any mode other than
                            // Video_Capture, or Video_Capture without a direct-capture format.
                            if (Mode != VFVideoCaptureMode.Video_Capture || Output_Format != VFVideoCaptureOutputFormat.DirectCapture_DV && Output_Format != VFVideoCaptureOutputFormat.DirectCapture_MPEG)
                            {
                                if (Debug_Mode)
                                    Log(Resources.Resources.Adding_audio_smart_tee);

                                smartTee = new DSSmartTee();
                                smartTee.Name = Resources.Resources.Audio_smart_tee;
                                smartTee.Init(filterGraph);

                                // The connect result is not checked. The audio pin is replaced by
                                // tee output 1 either way.
                                smartTee.ConnectIn(filterGraph, audioInPin);

                                DSHelper.ReleaseCOM(audioInPin);

                                audioInPin = null;
                                 
                                // Output 1 carries the recorded audio. Output 2 is left for the
                                // playback branch in ConnectTeeOutputs.
                                smartTee.GetOutPin(1, out audioInPin);
                                
                                if (Debug_Mode)
                                    Log(Resources.Resources.SVCAASTDone);
                            }
                        }
                    } 
                     
                    if (Audio_RecordAudio)
                    {
                        if (Debug_Mode)
                            Log(Resources.Resources.SVCAA);

                        if (SeparateCapture_Enabled)
                        { 
                            // Under separate capture the recorded audio also goes through the
                            // bridge. The bridge source is created once, and its audio output pin
                            // is found afterwards.
                            ConnectBridgeToAudio();
                             
                            if (bridgeSourceFilter == null)
                            {
                                InitializeBridgeSource();
                            } 
                            
                            FindBridgeAudioOutputPin();
                        } 
                    }
                } 
                 
                if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.BDA_Capture)
                { 
                    // With separate capture, the encoders below attach to the bridge's video
                    // output pin.
                    if (SeparateCapture_Enabled)
                        FindBridgeVideoOutputPin();
                    
                    // The video encoder is chosen by format, with AVI and MKV sharing one path.
                    // MP3, WMA and PCM_ACM reach the last branch but match none of its formats, so
                    // no video encoder is built for them.
                    if (Output_Format == VFVideoCaptureOutputFormat.AVI || Output_Format == VFVideoCaptureOutputFormat.MKV)
                    {
                        CreateAviEncoder();
                    }
                    else if (Output_Format == VFVideoCaptureOutputFormat.WMV)
                    {
                        BuildWmvFileEncoder();
                    }
                    else if (Output_Format == VFVideoCaptureOutputFormat.Custom)
                    {
                        CreateCustomEncoder();
                    }
                    else if (Output_Format == VFVideoCaptureOutputFormat.DV)
                    { 
                        InitDvCapture();
                    }
                    else if (Output_Format != VFVideoCaptureOutputFormat.DirectCapture_DV && Output_Format != VFVideoCaptureOutputFormat.DirectCapture_MPEG)
                    {
                        if (Output_Format == VFVideoCaptureOutputFormat.FFMPEG)
                        {
                            CreateFfmpegEncoder(Output_Filename);
                        }
                        else if (Output_Format == VFVideoCaptureOutputFormat.WebM)
                        {
                            BuildWebMEncoder();
                        }
                        else if (Output_Format == VFVideoCaptureOutputFormat.MPEG2)
                        {
                            CreateMsMpegEncoder();
                        }
                    }
                    else
                    {
                        // Only DirectCapture_DV and DirectCapture_MPEG get here.
                        WriteDeviceStream();
                    }
                } 
                 
                // The audio step runs after the video encoder step, so each format's audio call
                // comes after its video call. Audio_Capture mode skips the video step and only
                // reaches this one.
                if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.Audio_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.BDA_Capture)
                { 
                    if (Audio_RecordAudio)
                    {
                        // Formats without a case, such as the direct-capture ones, add no audio
                        // stream here.
                        switch (Output_Format)
                        {
                            case VFVideoCaptureOutputFormat.AVI:
                            case VFVideoCaptureOutputFormat.MKV:
                                AddAviAudioStream();
                                break;
                            case VFVideoCaptureOutputFormat.WMV:
                                ConnectAudioInputs();
                                break;
                            case VFVideoCaptureOutputFormat.Custom:
                                BuildCustomEncoderWithAudio();
                                break;
                            case VFVideoCaptureOutputFormat.MP3:
                                CreateLameAudioEncoder(true);
                                break;
                            case VFVideoCaptureOutputFormat.WMA:
                                ConfigureWmvEncoder();
                                break;
                            case VFVideoCaptureOutputFormat.PCM_ACM:
                                CreateAcmAudioEncoder();
                                break;
                            case VFVideoCaptureOutputFormat.DV:
                                BuildDvEncoderWithAudio();
                                break;
                            case VFVideoCaptureOutputFormat.FFMPEG:
                                ConnectEncoderInput();
                                break;
                            case VFVideoCaptureOutputFormat.WebM:
                                ConnectWebMEncoder();
                                break;
                            case VFVideoCaptureOutputFormat.MPEG2:
                                ConnectMsMpegEncoderInput();
                                break;
                        } 
                         
                        if (Debug_Mode)
                            Log(Resources.Resources.Adding_audio_stream_to_output_file____Done);
                    }
                } 
                 
                if (Audio_PlayAudio)
                { 
                    if (Debug_Mode)
                        Log(Resources.Resources.SVCAB);
                     
                    // The audio renderer is chosen by moniker from the audio renderer category. It
                    // is connected only if its filter was created; otherwise the failure is
                    // logged.
                    audioOutput = new DSAudioOutput();
                    audioOutput.FilterCategory = FilterCategory.AudioRendererCategory;
                    audioOutput.DeviceMoniker = Audio_OutputDevice;
                    
                    audioOutput.Init(filterGraph);
                     
                    if (audioOutput.Filter != null)
                    {
                        ConnectTeeOutputs();
                    } 
                    else
                    {
                        Log(Resources.Resources.SVCAIA);
                    } 
                     
                    if (Debug_Mode)
                        Log(Resources.Resources.Adding_audio_output___Done);
                } 
                 
                if (Debug_Mode)
                    Log(Resources.Resources.SVCVR);
                 
                // Preview modes never insert a smart tee, so capturePin itself is rendered.
                if (Mode == VFVideoCaptureMode.Video_Preview || Mode == VFVideoCaptureMode.Screen_Preview || Mode == VFVideoCaptureMode.IP_Preview || Mode == VFVideoCaptureMode.BDA_Preview)
                {
                    ApplyVideoSettings();
                    
                    if (additionalScreens.Count == 0)
                    {
                        RenderToScreen(dsMainScreen, filterGraph, capturePin);
                    }
                    else
                    {
                        ConnectMainRenderer(capturePin);
                    }
                }
                else if (Mode == VFVideoCaptureMode.Video_Capture || Mode == VFVideoCaptureMode.Screen_Capture || Mode == VFVideoCaptureMode.IP_Capture || Mode == VFVideoCaptureMode.BDA_Capture)
                {
                    if (Network_Streaming_Enabled)
                    {
                        // With network streaming, preview is moved to video tee output 3, separate
                        // from the outputs used for streaming and capture.
                        DSHelper.ReleaseCOM(previewPin);

                        previewPin = null;
                        
                        videoInfTee.GetOutPin(3, out previewPin);
                    }

                    ApplyVideoSettings();
                    
                    // With no extra screens the pin goes straight to the main screen. Otherwise
                    // ConnectMainRenderer fans it out through an infinite tee.
                    if (additionalScreens.Count == 0)
                    { 
                        RenderToScreen(dsMainScreen, filterGraph, previewPin);
                    } 
                    else
                    {
                        ConnectMainRenderer(previewPin);
                    }
                } 
                 
                // Each renderer type receives the input size before its update call. Renderer
                // types not listed are left as they are, and errors are swallowed.
                if (dsMainScreen != null && dsMainScreen.dsVideoRenderer != null && Mode != VFVideoCaptureMode.Audio_Capture && Mode != VFVideoCaptureMode.Audio_Preview)
                {
                    try
                    {
                        switch (Video_Renderer)
                        { 
                            case VFVideoRenderer.VideoRenderer:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                dsMainScreen.Update_VR(filterGraph);
                                break;
                            case VFVideoRenderer.VMR9:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                dsMainScreen.Update_VMR9(filterGraph);
                                break;
                            case VFVideoRenderer.EVR:
                                dsMainScreen.VideoInWidth = VideoInWidth;
                                dsMainScreen.VideoInHeight = VideoInHeight;
                                dsMainScreen.Update_EVR(filterGraph);
                                break;
                        } 
                    } 
                    catch
                    {
                    } 
                } 
                    
                if (Debug_Mode)
                    Log(Resources.Resources.Updating_video_renderer___Done);
                    
                if (Mode != VFVideoCaptureMode.Audio_Capture && Mode != VFVideoCaptureMode.Audio_Preview)
                {
                    if (Mode != VFVideoCaptureMode.Screen_Capture && Mode != VFVideoCaptureMode.Screen_Preview && Mode != VFVideoCaptureMode.IP_Capture && Mode != VFVideoCaptureMode.IP_Preview && Mode != VFVideoCaptureMode.BDA_Capture && Mode != VFVideoCaptureMode.BDA_Preview)
                    {
                        // The dropped-frames interface is looked up only for device video sources,
                        // not for screen, IP or BDA sources.
                        captureSource.FindDroppedFramesIntf(captureGraphBuilder, out droppedFrames);
                    }

                    if (Video_Effects_Enabled)
                    {
                        if (Debug_Mode)
                            Log(Resources.Resources.Initiating_video_effects);

                        // Each effect in effectList is added through the shared effects interface,
                        // in list order.
                        for (int i = 0; i < effectList.Count; i++)
                        {
                            AddVideoEffect(videoEffects.EffectsIntf, effectList[i].smp);
                        } 
                         
                        if (Debug_Mode)
                            Log(Resources.Resources.Initiating_video_effects___Done);
                    }
                } 
                 
                if (audioOutput != null)
                {
                    // Volume and mute are applied only when the renderer filter supports
                    // IBasicAudio. Volume is set first, so a later mute overrides it with 0.
                    if (InitBasicAudio(audioOutput, filterGraph))
                    {
                        audioOutput.Volume = volume;

                        SetMute(audioOutput, mute);
                    } 
                    else
                    {
                        Log(Resources.Resources.Unable_to_get_IBasicAudio_interface);
                    } 
                } 
                 
                // Simple PIP is set up after the main video path is rendered, with the layout
                // applied last.
                if (pipDevices.Count > 0 && PIP_Type == VFPIPType.Simple)
                {
                    InitPipDevices();
                    
                    ApplyPipLayout();
                } 
                 
                if (Debug_Mode)
                {
                    Log(Resources.Resources.SVCGFA);

                    string path = System.IO.Path.Combine(Debug_Dir, "graph_full.grf".Replace("__", "_"));

                    FilterGraphTools.SaveGraphFile(filterGraph, path);

                    path = System.IO.Path.Combine(Debug_Dir, "graph_full.txt".Replace("__", "_"));
                    FilterGraphTools.SaveGraphAsText(filterGraph, path);
                } 
                 
                // Run is called only after every filter is connected. Filters added after this
                // point would need the graph to be stopped first. A failure code is thrown into
                // the error handling below.
                System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(mediaControl.Run());
                 
                // The separate graph is started only after the main graph runs, and only when
                // autostart is set.
                if (SeparateCapture_Enabled && separateControl != null && SeparateCapture_AutostartCapture)
                {
                    SeparateCapture_Start();
                } 
                 
                if (Debug_Mode)
                    Log(Resources.Resources.SVCGS);

                // Started is set only if Run did not fail.
                Status = VFVideoCaptureStatus.Started;

                // Dump errors after the start are ignored, so a failed debug write cannot undo the
                // Started status.
                try
                { 
                    if (Debug_Mode == true)
                    { 
                        graphPath = System.IO.Path.Combine(Debug_Dir, "graph_run.grf".Replace("__", "_"));
                         
                        FilterGraphTools.SaveGraphFile(filterGraph, graphPath);

                        graphPath = System.IO.Path.Combine(Debug_Dir, "graph_run.txt".Replace("__", "_"));
                        FilterGraphTools.SaveGraphAsText(filterGraph, graphPath);
                    } 
                } 
                catch
                {
                } 
            } 
            catch (Exception exception)
            { 
                // The message box is modal and blocks this thread until it is dismissed. Stop is
                // then called to tear the graph down.
                Log(Resources.Resources.SVCError);
                Log(Resources.Resources.SVCException + exception.ToString());
                MessageBox.Show(Resources.Resources.SVCException + exception.ToString());
                Stop();
            } 
        } 

        /// <summary>
        /// Direct capture writes the device's own stream as it is: DV through the AVI mux, MPEG
        /// straight to a file writer.
        /// </summary>
        private void WriteDeviceStream()
        {
            // A null target marks the DV path. MPEG gets a plain file writer instead.
            IBaseFilter target = Output_Format == VFVideoCaptureOutputFormat.DirectCapture_DV ? null : new FileWriter();
            if (target == null)
            {
                // For DV, the builder adds an AVI mux with a file writer and returns the mux as
                // target, so capturePin connects to the mux.
                captureGraphBuilder.SetOutputFileName(MediaSubType.Avi, Output_Filename, out target, out IFileSinkFilter _);
            }
            else if (filterGraph.AddFilter(target, "File writer") != 0 || ((IFileSinkFilter)target).SetFileName(Output_Filename, null) != 0)
            {
                target = null;
            }

            // capturePin is connected to the first input pin of the target. A failure raises an
            // error event but does not throw, so the build goes on.
            if (target == null || filterGraph.Connect(capturePin, DsFindPin.ByDirection(target, PinDirection.Input, 0)) != 0)
            {
                RaiseOnError("Unable to write the device stream to " + Output_Filename);
            }
        }

        /// <summary>
        /// Direct capture writes the device stream as it is and has no preview pin to render.
        /// </summary>
        private static void RenderToScreen(DSScreen screen, IFilterGraph2 graph, IPin pin)
        {
            // A null pin, as in direct capture, means nothing is connected and no error is
            // reported.
            if (pin != null)
            {
                screen.ConnectIn(graph, pin);
            }
        }

        /// <summary>
        /// With additional screens, the video goes through an infinite tee to the main screen and
        /// to a renderer for each additional screen.
        /// </summary>
        private void ConnectMainRenderer(IPin pin)
        {
            IPin output;
            // A new infinite tee is made on each call. Each FindOutput after a connection gives
            // the next free output, so there is one per screen.
            infTee = new DSInfTee();
            infTee.Init(filterGraph);
            infTee.ConnectIn(filterGraph, pin);
            infTee.FindOutput(out output);
            RenderToScreen(dsMainScreen, filterGraph, output);
            // After connecting, only the local reference is released; the connection stays in the
            // graph.
            DSHelper.ReleaseCOM(output);

            foreach (DSScreen screen in additionalScreens)
            {
                // Each extra screen loads the same renderer type, gets the input size and no
                // window, is connected to its own tee output and then updated.
                screen.Init_Lib(Video_Renderer);
                screen.VideoInWidth = VideoInWidth;
                screen.VideoInHeight = VideoInHeight;
                screen.SetWindow(null, filterGraph, 0);
                infTee.FindOutput(out output);
                RenderToScreen(screen, filterGraph, output);
                DSHelper.ReleaseCOM(output);
                screen.Update_Renderer(filterGraph);
            }
        }

        /// <summary>
        /// Connects the audio renderer to the playback branch: output 2 of the audio smart tee
        /// when audio is also recorded, otherwise the audio pin itself.
        /// </summary>
        private void ConnectTeeOutputs()
        {
            IPin pin = null;
            // The first tee that was created decides the pin: the audio smart tee's output 2, a
            // free output of previewTee, or the bare audio pin.
            if (smartTee != null && smartTee.Created)
            {
                smartTee.GetOutPin(2, out pin);
            }
            else if (previewTee != null && previewTee.Created)
            {
                previewTee.FindOutput(out pin);
            }
            else
            {
                pin = audioInPin;
                // The field is cleared because this method now owns the pin and releases it below,
                // so nothing else uses or releases it again.
                audioInPin = null;
            }

            if (audioOutput.ConnectIn(filterGraph, pin) != 0)
            {
                Log("Unable to connect audio renderer.");
            }

            // The pin is released whatever the connect result, in all three cases.
            DSHelper.ReleaseCOM(pin);
        }

        /// <summary>
        /// Adds the additional audio inputs to the graph that records the audio.
        /// </summary>
        private void AddAudioSources()
        {
            foreach (DSAudioInput input in audioInputs)
            {
                // audioGraph is the separate graph under separate capture, otherwise the main
                // graph.
                input.Init(audioGraph);
            }
        }

        /// <summary>
        /// Puts the audio effects filter after the audio pin; its settings were added to it before.
        /// </summary>
        private void ConfigureAudioEffects()
        {
            // On failure audioInPin is left unchanged, so later stages connect to the audio
            // without effects.
            if (!audioEffects.Init(filterGraph) || audioEffects.ConnectIn(filterGraph, audioInPin) != 0)
            {
                Log("Unable to add audio effects filter.");
                return;
            }

            // The pin consumed by the effects filter is released and replaced with the filter's
            // output.
            DSHelper.ReleaseCOM(audioInPin);
            audioEffects.GetOut(out audioInPin);
        }

        /// <summary>
        /// Returns a free output pin with the audio media type on the capture source filter, as
        /// chosen by the helper.
        /// </summary>
        private static IPin GetAudioOutputPin(DSVideoCaptureSource source)
        {
            return DSHelper.GetFreePinWithMediaType(source.Filter, PinDirection.Output, MediaType.Audio);
        }

        /// <summary>
        /// Only checks whether the renderer filter implements IBasicAudio; no other setup is done
        /// here.
        /// </summary>
        private static bool InitBasicAudio(DSAudioOutput output, IFilterGraph2 graph)
        {
            return output.Filter is IBasicAudio;
        }

        /// <summary>
        /// Muting sets the volume to 0. Unmuting does nothing here, so the volume set just before
        /// remains.
        /// </summary>
        private static void SetMute(DSAudioOutput output, bool mute)
        {
            if (mute)
            {
                output.SetVolume(0);
            }
        }
    } 
}
