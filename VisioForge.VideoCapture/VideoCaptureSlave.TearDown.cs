/*
 * Tears down a capture session by undoing what graph building left in this object's fields. It
 * first calls FilterGraphTools.SaveROTEnd and empties the main and picture-in-picture graphs. It
 * then releases the pin and control interfaces, clears (and mostly disposes) the filter wrappers,
 * and releases the graph builders and graphs last. Each step sits in its own try with an empty
 * catch, so a failure in one step never skips the steps after it and the method itself does not
 * throw. Most fields are set to null once handled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using VisioForge.Types.VideoCapture;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// This class is used to capture / preview video streams on a slave PC.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Works whether the graph was fully or only partly built: wrapper fields are skipped when
        /// null, and any exception from a step is swallowed. The steps therefore always run in the
        /// fixed order below. NoInlining keeps the method out of the JIT's inlining, so it stays
        /// its own frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TearDownCapture()
        {
            // Loop indices declared up front: o walks audioInputs and q walks pipDevices.
            int o, q;

            try
            {
                // Runs before any filter or interface is released, while eventWorker is still
                // intact.
                FilterGraphTools.SaveROTEnd(eventWorker);
            }
            catch
            {
            }

            try
            {
                // The casts to DSBaseFilter or DSSimpleBaseFilter choose which type's Clear or
                // Dispose is called. Where a derived type hides a base member of the same name
                // instead of overriding it, the cast decides which version runs, so keep the casts
                // as they are when editing these blocks.
                if (ffmpegEncoder != null)
                {
                    ((DSBaseFilter)ffmpegEncoder).Clear();
                    ffmpegEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                // Filters are removed from the main graph before any pin, interface or wrapper
                // below is released. The graph object itself stays alive until near the end of the
                // method.
                if (filterGraph != null)
                {
                    FilterGraphTools.RemoveAllFilters(filterGraph);
                }
            }
            catch
            {
            }

            try
            {
                // The picture-in-picture graph is a separate graph with its own builder. Both are
                // released only after the main pair, near the end.
                if (pipFilterGraph != null)
                {
                    FilterGraphTools.RemoveAllFilters(pipFilterGraph);
                }
            }
            catch
            {
            }

            try
            {
                // There is no null check here: ReleaseCOM receives the field whatever it holds,
                // and the catch absorbs any failure. If ReleaseCOM throws, the following null
                // assignment is skipped and the field keeps its old reference. The same holds for
                // every ReleaseCOM block below.
                DSHelper.ReleaseCOM(audioInPin);
                audioInPin = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(capturePin);
                capturePin = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(audioInputMixer);
                audioInputMixer = null;
            }
            catch
            {
            }

            try
            {
                // These control, window, event and audio/video interfaces are all released before
                // any filter wrapper is cleared. Their release order among themselves has no
                // dependency shown here.
                DSHelper.ReleaseCOM(mediaControl);
                mediaControl = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(separateControl);
                separateControl = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(videoWindow);
                videoWindow = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(mediaEvent);
                mediaEvent = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(basicVideo);
                basicVideo = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(basicAudio);
                basicAudio = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(extTransport);
                extTransport = null;
            }
            catch
            {
            }

            try
            {
                // Only the controller interface is released here; the bridge source and sink
                // wrappers are cleared and disposed further down.
                DSHelper.ReleaseCOM(bridgeController);
                bridgeController = null;
            }
            catch
            {
            }

            try
            {
                // Each audio input is cleared, disposed and its slot nulled, and then the list is
                // emptied. An empty list skips the block. A throw exits the whole loop: with three
                // inputs and the second failing, only slot 0 is nulled, slots 1 and 2 keep their
                // objects, and Count stays 3 because audioInputs.Clear is never reached.
                if (audioInputs.Count > 0)
                {
                    for (o = 0; o < audioInputs.Count; o++)
                    {
                        ((DSBaseFilter)audioInputs[o]).Clear();
                        ((DSSimpleBaseFilter)audioInputs[o]).Dispose();
                        audioInputs[o] = null;
                    }

                    audioInputs.Clear();
                }
            }
            catch
            {
            }

            try
            {
                // The common pattern starts here: Clear, then Dispose, then null. A throw from
                // Clear skips both the Dispose and the null assignment, so the field still holds
                // the object afterwards.
                if (audioSource != null)
                {
                    audioSource.Clear();
                    ((DSSimpleBaseFilter)audioSource).Dispose();
                    audioSource = null;
                }
            }
            catch
            {
            }

            try
            {
                if (audioInput != null)
                {
                    ((DSBaseFilter)audioInput).Clear();
                    audioInput.Dispose();
                    audioInput = null;
                }
            }
            catch
            {
            }

            try
            {
                if (bridgeSourceFilter != null)
                {
                    // The bridge source and sink are cleared after bridgeController was released
                    // above.
                    bridgeSourceFilter.Clear();
                    ((DSSimpleBaseFilter)bridgeSourceFilter).Dispose();
                    bridgeSourceFilter = null;
                }
            }
            catch
            {
            }

            try
            {
                if (bridgeSinkFilter != null)
                {
                    bridgeSinkFilter.Clear();
                    ((DSSimpleBaseFilter)bridgeSinkFilter).Dispose();
                    bridgeSinkFilter = null;
                }
            }
            catch
            {
            }

            try
            {
                if (audioOutput != null)
                {
                    audioOutput.Clear();
                    ((DSSimpleBaseFilter)audioOutput).Dispose();
                    audioOutput = null;
                }
            }
            catch
            {
            }

            try
            {
                // The picture-in-picture source wrapper is cleared and disposed here. Its graph is
                // released later, at the end with the other builders and graphs.
                if (pipSource != null)
                {
                    pipSource.Clear();
                    pipSource.Dispose();
                    pipSource = null;
                }
            }
            catch
            {
            }

            try
            {
                // The video effects wrapper is cleared through its DSBaseFilter base, disposed and
                // dropped.
                if (videoEffects != null)
                {
                    ((DSBaseFilter)videoEffects).Clear();
                    videoEffects.Dispose();
                    videoEffects = null;
                }
            }
            catch
            {
            }

            try
            {
                if (audioEffects != null)
                {
                    // The filter leaves the graph; the object and its effect list stay for the
                    // next Start.
                    audioEffects.Clear();
                    audioEffects.Dispose();
                }
            }
            catch
            {
            }

            try
            {
                // Each output encoder kind has its own block. Encoders that the build did not
                // create are null and are skipped, so only the encoders in use are cleared and
                // disposed.
                if (videoEncoder != null)
                {
                    ((DSSimpleBaseFilter)videoEncoder).Clear();
                    videoEncoder.Dispose();
                    videoEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (aviEncoder != null)
                {
                    ((DSSimpleBaseFilter)aviEncoder).Clear();
                    aviEncoder.Dispose();
                    aviEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (webMEncoder != null)
                {
                    webMEncoder.Clear();
                    ((DSSimpleBaseFilter)webMEncoder).Dispose();
                    webMEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (audioEncoder != null)
                {
                    audioEncoder.Clear();
                    audioEncoder.Dispose();
                    audioEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (customEncoder != null)
                {
                    customEncoder.Clear();
                    customEncoder.Dispose();
                    customEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (streamEncoder != null)
                {
                    streamEncoder.Clear();
                    ((DSSimpleBaseFilter)streamEncoder).Dispose();
                    streamEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (wmvEncoder != null)
                {
                    wmvEncoder.Clear();
                    ((DSSimpleBaseFilter)wmvEncoder).Dispose();
                    wmvEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                if (msMpegEncoder != null)
                {
                    msMpegEncoder.Clear();
                    msMpegEncoder = null;
                }
            }
            catch
            {
            }

            try
            {
                // The network sink is closed inside its own nested try. A failing Close therefore
                // still lets fileSink be released and the WMNSink wrapper be cleared and disposed.
                // When dsWMWriterNetworkSink is null, ReleaseCOM is not called on fileSink in this
                // block.
                if (WMNSink != null)
                {
                    if (WMNSink.dsWMWriterNetworkSink != null)
                    {
                        try
                        {
                            WMNSink.dsWMWriterNetworkSink.Close();
                        }
                        catch
                        {
                        }

                        DSHelper.ReleaseCOM(WMNSink.fileSink);
                        WMNSink.dsWMWriterNetworkSink = null;
                    }
                    // The wrapper is cleared and disposed only after its inner network sink has
                    // been handled.
                    WMNSink.Clear();
                    WMNSink.Dispose();
                    WMNSink = null;
                }
            }
            catch
            {
            }

            try
            {
                if (networkOutput != null)
                {
                    ((DSSimpleBaseFilter)networkOutput).Clear();
                    networkOutput = null;
                }
            }
            catch
            {
            }

            try
            {
                // The output sink follows the common pattern: Clear through the wrapper, then
                // Dispose through DSSimpleBaseFilter, then null.
                if (outputSink != null)
                {
                    outputSink.Clear();
                    ((DSSimpleBaseFilter)outputSink).Dispose();
                    outputSink = null;
                }
            }
            catch
            {
            }

            try
            {
                // The screen capture source and video processor are each cleared, disposed and
                // nulled, independently of each other.
                if (screenCapture != null)
                {
                    screenCapture.Clear();
                    screenCapture.Dispose();
                    screenCapture = null;
                }
            }
            catch
            {
            }

            try
            {
                if (videoProcessor != null)
                {
                    videoProcessor.Clear();
                    videoProcessor.Dispose();
                    videoProcessor = null;
                }
            }
            catch
            {
            }

            try
            {
                // The smart tee, preview tee and infinite tee are handled after the encoders,
                // sinks, grabbers and renderers.
                if (smartTee != null)
                {
                    ((DSBaseFilter)smartTee).Clear();
                    ((DSSimpleBaseFilter)smartTee).Dispose();
                    smartTee = null;
                }
            }
            catch
            {
            }

            try
            {
                // Both sample grabbers are handled here. The video grabber is disposed through
                // DSSimpleBaseFilter, and the other through its own Dispose.
                if (videoSampleGrabber != null)
                {
                    videoSampleGrabber.Clear();
                    ((DSSimpleBaseFilter)videoSampleGrabber).Dispose();
                    videoSampleGrabber = null;
                }
            }
            catch
            {
            }

            try
            {
                if (sampleGrabber != null)
                {
                    sampleGrabber.Clear();
                    sampleGrabber.Dispose();
                    sampleGrabber = null;
                }
            }
            catch
            {
            }

            try
            {
                if (videoRendererFilter != null)
                {
                    // The video renderer is cleared and disposed before dsMainScreen and before
                    // displayControl is invalidated at the end.
                    videoRendererFilter.Clear();
                    ((DSSimpleBaseFilter)videoRendererFilter).Dispose();
                    videoRendererFilter = null;
                }
            }
            catch
            {
            }

            try
            {
                if (audioRenderer != null)
                {
                    audioRenderer.Clear();
                    audioRenderer.Dispose();
                    audioRenderer = null;
                }
            }
            catch
            {
            }

            try
            {
                if (colorConverter != null)
                {
                    // The color converter follows the common Clear, Dispose, null pattern.
                    colorConverter.Clear();
                    ((DSSimpleBaseFilter)colorConverter).Dispose();
                    colorConverter = null;
                }
            }
            catch
            {
            }

            try
            {
                if (previewTee != null)
                {
                    ((DSBaseFilter)previewTee).Clear();
                    previewTee.Dispose();
                    previewTee = null;
                }
            }
            catch
            {
            }

            try
            {
                if (infTee != null)
                {
                    ((DSBaseFilter)infTee).Clear();
                    ((DSSimpleBaseFilter)infTee).Dispose();
                    infTee = null;
                }
            }
            catch
            {
            }

            try
            {
                // Picture-in-picture devices are only cleared: the entries stay in pipDevices and
                // the list keeps its count. A throw on one device skips the devices after it.
                if (pipDevices.Count > 0)
                {
                    for (q = 0; q < pipDevices.Count; q++)
                    {
                        ((DSVideoCaptureSource)pipDevices[q].dsDevice).Clear();
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Crossbar and source filter interfaces are released only after every wrapper that
                // may sit next to them has been cleared.
                DSHelper.ReleaseCOM(crossbar);
                crossbar = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(sourceFilter);
                sourceFilter = null;
            }
            catch
            {
            }

            try
            {
                // The capture source is cleared, disposed and nulled.
                if (captureSource != null)
                {
                    captureSource.Clear();
                    captureSource.Dispose();
                    captureSource = null;
                }
            }
            catch
            {
            }

            try
            {
                // The video capture source is only cleared; the field keeps its object after
                // teardown.
                if (videoCaptureSource != null)
                {
                    videoCaptureSource.Clear();
                }
            }
            catch
            {
            }

            try
            {
                // WPFMap is reset first inside this try, so it is zeroed even when dsMainScreen is
                // null or its Clear throws.
                WPFMap = IntPtr.Zero;

                if (dsMainScreen != null)
                {
                    dsMainScreen.Clear();
                    dsMainScreen.Dispose();
                    dsMainScreen = null;
                }
            }
            catch
            {
            }

            try
            {
                // Builders and graphs are released last, once every filter has been removed and
                // every wrapper cleared. Each builder goes before its own graph, the main pair
                // before the picture-in-picture pair.
                DSHelper.ReleaseCOM(captureGraphBuilder);
                captureGraphBuilder = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(filterGraph);
                filterGraph = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(pipCaptureGraphBuilder);
                pipCaptureGraphBuilder = null;
            }
            catch
            {
            }

            try
            {
                DSHelper.ReleaseCOM(pipFilterGraph);
                pipFilterGraph = null;
            }
            catch
            {
            }

            try
            {
                // Invalidate queues a WinForms repaint of the preview control now that the
                // renderer and main screen are gone. The control itself is left in place.
                if (displayControl != null)
                {
                    displayControl.Invalidate();
                }
            }
            catch
            {
            }

            try
            {
                // The last stored frame is disposed and dropped as the final step.
                if (currentFrame != null)
                {
                    currentFrame.Dispose();
                    currentFrame = null;
                }
            }
            catch
            {
            }
        }
    }
}
