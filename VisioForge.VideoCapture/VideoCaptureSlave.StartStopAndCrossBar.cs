/*
 * Gathers filter names into lists by category, starts and stops a capture session, and records
 * crossbar routes for a capture device. Special_Filters_Fill sorts the names in
 * directShowFilterNames by keyword through FindMatchingFilters and reads DMO names from the
 * system, while Special_Filters and Video_CaptureDevices hand out the stored lists. Start stops a
 * running session, works out captureState from four key checks plus the mode and format, probes
 * the output path, raises the started handler, then tears down and rebuilds the graph. Stop
 * detaches frame handlers and callbacks, stops the graphs, frees effects, tears down and raises
 * the stopped handler. The crossbar methods only change the RoutedTo of output pin objects and the
 * crossBarConnections list, and most failures are swallowed or reported through RaiseOnError
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using File = System.IO.File;

namespace VisioForge.VideoCapture
{
    /// <summary>
    /// This class represents a video capture slave.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Public methods

        /// <summary>
        /// This method fills special filters list.
        /// </summary>
        public void Special_Filters_Fill()
        {
            // Any exception here is swallowed and nothing is reported, so a failure partway leaves
            // the earlier lists refilled and the later ones as they were.
            try
            {
                DsDevice[] devices;
                int num;

                // Each call replaces the field with a new list through ref, so a list handed out
                // earlier by Special_Filters keeps its old contents. A name holding two keywords,
                // such as both "MP3" and "ACM", lands in both lists.
                FindMatchingFilters(VFSpecialFilterType.SFT_VIDEO, directShowFilterNames, ref videoSourceFilters);
                FindMatchingFilters(VFSpecialFilterType.SFT_AUDIO, directShowFilterNames, ref audioSourceFilters);
                FindMatchingFilters(VFSpecialFilterType.SFT_VIDEOCOMPRESSOR, directShowFilterNames, ref videoCompressorFilters);
                FindMatchingFilters(VFSpecialFilterType.SFT_ACM, directShowFilterNames, ref audioCompressorFilters);
                FindMatchingFilters(VFSpecialFilterType.SFT_MP3, directShowFilterNames, ref mp3Filters);
                FindMatchingFilters(VFSpecialFilterType.SFT_EXT_AUDIO, directShowFilterNames, ref extAudioFilters);
                FindMatchingFilters(VFSpecialFilterType.SFT_EXT_VIDEO, directShowFilterNames, ref extVideoFilters);

                // Unlike the keyword lists, the DMO list is cleared and refilled in place, so a
                // reference returned earlier by Special_Filters(SFT_DMO) sees the new names.
                dmoFilters.Clear();

                Guid clsidDMOCategory = new Guid(CLSID.Dmo);

                // DMO names come straight from the DirectShow device category, not from
                // directShowFilterNames.
                devices = DsDevice.GetDevicesOfCat(clsidDMOCategory);

                for (num = 0; num < devices.Length; num++)
                {
                    dmoFilters.Add(devices[num].FriendlyName);
                }

                devices = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts into result the names that carry the keyword of the filter type.
        /// </summary>
        private static void FindMatchingFilters(VFSpecialFilterType filterType, List<string> names, ref List<string> result)
        {
            // Matching is a case-insensitive substring test: for example "Sample MP3 Encoder"
            // matches SFT_MP3 because it contains "MP3", and "Mp3" in a name would match too.
            string keyword;
            switch (filterType)
            {
                case VFSpecialFilterType.SFT_VIDEO: keyword = "Video Source"; break;
                case VFSpecialFilterType.SFT_AUDIO: keyword = "Audio Source"; break;
                case VFSpecialFilterType.SFT_VIDEOCOMPRESSOR: keyword = "Video Encoder"; break;
                case VFSpecialFilterType.SFT_ACM: keyword = "ACM"; break;
                case VFSpecialFilterType.SFT_MP3: keyword = "MP3"; break;
                case VFSpecialFilterType.SFT_EXT_VIDEO: keyword = "Video Processor"; break;
                case VFSpecialFilterType.SFT_EXT_AUDIO: keyword = "Audio Processor"; break;
                // SFT_DMO and any other type fall here and give an empty list, since DMO names are
                // gathered separately.
                default: keyword = null; break;
            }

            // result is assigned before the early return, so callers always get a non-null,
            // possibly empty, list.
            result = new List<string>();
            if (keyword == null || names == null)
            {
                return;
            }

            foreach (string name in names)
            {
                if (name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    result.Add(name);
                }
            }
        }

        /// <summary>
        /// This method returns special filters list.
        /// </summary>
        /// <param name="filterType">Filter type.</param>
        /// <returns>List of names.</returns>
        public List<string> Special_Filters(VFSpecialFilterType filterType)
        {
            try
            {
                // The stored list itself is returned, not a copy, so changes a caller makes show
                // up in later calls until Special_Filters_Fill replaces it; an unhandled type gets
                // a fresh empty list.
                switch (filterType)
                {
                    case VFSpecialFilterType.SFT_AUDIO:
                        return audioSourceFilters;

                    case VFSpecialFilterType.SFT_VIDEO:
                        return videoSourceFilters;

                    case VFSpecialFilterType.SFT_MP3:
                        return mp3Filters;

                    case VFSpecialFilterType.SFT_ACM:
                        return audioCompressorFilters;

                    case VFSpecialFilterType.SFT_VIDEOCOMPRESSOR:
                        return videoCompressorFilters;

                    case VFSpecialFilterType.SFT_EXT_VIDEO:
                        return extVideoFilters;

                    case VFSpecialFilterType.SFT_EXT_AUDIO:
                        return extAudioFilters;

                    case VFSpecialFilterType.SFT_DMO:
                        return dmoFilters;
                }
            }
            catch
            {
                return new List<string>();
            }

            return new List<string>();
        }
        
        /// <summary>
        /// This method starts capturing and previewing video.
        /// </summary>
        [Localizable(false)]
        public void Start()
        {
            try
            {
                try
                {
                    // A running session is stopped first so the rebuild below starts from a
                    // stopped graph; errors from Stop are ignored here.
                    if (Status == VFVideoCaptureStatus.Started)
                    {
                        Stop();
                    }
                }
                catch
                {
                }

                // captureState is recomputed on every Start and stays 0 unless a branch below sets
                // it.
                captureState = 0;

                // Each check collapses to 1 for a positive result and 0 otherwise; all four run
                // every time, in this order, before any branch is chosen.
                var isFirstKeyValid = ValidateSerialKeyFirst(captureDeviceId) > 0 ? 1 : 0;
                var isThirdKeyValid = ValidateSerialKeyThird(captureDeviceId) > 0 ? 1 : 0;
                var isFourthKeyValid = ValidateSerialKeyFourth(captureDeviceId) > 0 ? 1 : 0;
                var isSecondKeyValid = ValidateSerialKeySecond(captureDeviceId) > 0 ? 1 : 0;

                // The branches are tried in order, so only the first failing check among second,
                // first and third decides the state; when only the fourth fails, captureState
                // stays 0.
                if ((isFirstKeyValid == 1) && (isThirdKeyValid == 1) && (isFourthKeyValid == 1) && (isSecondKeyValid == 1))
                {
                    captureState = 1;
                }
                else if (isSecondKeyValid == 0)
                {
                    // Example: with the second check failing, VideoPreview or VideoCapture to
                    // F_AVI leave the state at 0, while VideoCapture to F_MP4 gives 4 and clears
                    // all video and audio effects before the graph is built.
                    if ((Mode != VFVideoCaptureMode.VideoPreview) && ((Mode != VFVideoCaptureMode.VideoCapture) || (Output_Format != VFVideoCaptureOutputFormat.F_AVI)))
                    {
                        captureState = 4;
                        Video_Effects_Clear();
                        Audio_Effects_Clear();
                    }
                }
                else if (isFirstKeyValid == 0)
                {
                    // The right-hand group matches regardless of format, so when the first check
                    // fails, an IPPreview session gives 2, as does any mode with
                    // MotionDetection_Enabled or OpenCL_Enabled, and so does VideoCapture to
                    // F_MKV; VideoCapture to F_AVI without those options stays 0.
                    if (((Mode == VFVideoCaptureMode.VideoCapture) || (Mode == VFVideoCaptureMode.ScreenCapture) || (Mode == VFVideoCaptureMode.IPCapture)) && ((Output_Format == VFVideoCaptureOutputFormat.F_WMV) || (Output_Format == VFVideoCaptureOutputFormat.F_MP4) || (Output_Format == VFVideoCaptureOutputFormat.F_MOV) || (Output_Format == VFVideoCaptureOutputFormat.F_FLV) || (Output_Format == VFVideoCaptureOutputFormat.F_WEBM) || (Output_Format == VFVideoCaptureOutputFormat.F_OGV) || (Output_Format == VFVideoCaptureOutputFormat.F_MKV)) || ((Mode == VFVideoCaptureMode.IPPreview) || (Mode == VFVideoCaptureMode.IPCapture) || MotionDetection_Enabled || OpenCL_Enabled))
                    {
                        captureState = 2;
                    }
                }
                else if (isThirdKeyValid == 0)
                {
                    // Reached only when the first and second checks pass; for example
                    // ScreenCapture to F_WEBM gives 3, but ScreenCapture to F_MP4 stays 0.
                    if ((Mode == VFVideoCaptureMode.VideoCapture) || (Mode == VFVideoCaptureMode.ScreenCapture) || (Mode == VFVideoCaptureMode.IPCapture))
                    {
                        if ((Output_Format == VFVideoCaptureOutputFormat.F_WEBM) || (Output_Format == VFVideoCaptureOutputFormat.F_OGV) || (Output_Format == VFVideoCaptureOutputFormat.F_MKV))
                        {
                            captureState = 3;
                        }
                    }
                }

                // For audio-only modes a nonzero state shows a modal message on the calling
                // thread, and Start carries on once the message is dismissed.
                if (captureState > 0)
                {
                    if ((Mode == VFVideoCaptureMode.AudioCapture) || (Mode == VFVideoCaptureMode.AudioPreview))
                    {
                        MessageBox.Show(MsgInvalidVideoSource);
                    }
                }

                // The preview modes write no file, so the delete and the probe apply only to these
                // four capture modes.
                if ((Mode == VFVideoCaptureMode.VideoCapture) || (Mode == VFVideoCaptureMode.AudioCapture) || (Mode == VFVideoCaptureMode.ScreenCapture) || (Mode == VFVideoCaptureMode.IPCapture))
                {
                    // delete exist file
                    if (File.Exists(Output_Filename))
                    {
                        // An existing file at the path is deleted before the probe, so it is gone
                        // even if Start fails afterwards.
                        File.Delete(Output_Filename);
                    }

                    try
                    {
                        // This write probe proves the output path can be created and written
                        // before any graph is built. If it fails, the error is reported and Start
                        // returns without calling the started handler or touching the graphs.
                        FileInfo fileInfo = new FileInfo(Output_Filename);
                        StreamWriter writer = fileInfo.CreateText();
                        writer.WriteLine("test");
                        writer.Close();
                    }
                    catch
                    {
                        RaiseOnError(ResourceStrings.OutputFileError);
                        return;
                    }

                    // The probe file is removed again so the graph begins with no file at the
                    // output path.
                    if (File.Exists(Output_Filename))
                    {
                        File.Delete(Output_Filename);
                    }
                }

                // The started handler fires after the output file is checked but before the graph
                // exists. Handlers therefore cannot rely on the graph running yet.
                if (startedHandler != null)
                {
                    startedHandler(this, new EventArgs());
                }

                // TearDownCapture runs before BuildAndRunGraph so any remains of a previous graph
                // are cleared first.
                TearDownCapture();
                BuildAndRunGraph();
            }
            catch (Exception exception)
            {
                // Exceptions from any step, including the file deletes and the started handler,
                // end here as an error event, and Start returns normally.
                RaiseOnError(exception.Message);
            }
        }

        /// <summary>
        /// This method stops output. It can block GUI thread for some time.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Status changes to Stopping before anything is released, so other code can see
                // the transition.
                Status = VFVideoCaptureStatus.Stopping;

                try
                {
                    // The frame events are unhooked first so no frame handler runs while the graph
                    // is being torn down.
                    if (videoEffects != null)
                    {
                        videoEffects.OnBufferEvent24 -= HandleVideoFrameBitmap;
                        videoEffects.OnBufferEvent32 -= HandleVideoFrameBuffer;
                    }
                }
                catch { }

                isStopping = true;

                // Only the VFDirectX renderer gets the close handler, and it runs before the graph
                // is stopped.
                if ((Video_Renderer == VFVideoRenderer.VFDirectX) && (wpfCloseHandler != null))
                {
                    wpfCloseHandler(this, new EventArgs());
                }

                try
                {
                    // Both filter callbacks are cleared before the graph stops; each cleanup block
                    // has its own try, so a failure in one does not skip the next.
                    if (videoEffects != null)
                    {
                        videoEffects.MainIntf.set_sg_callback_24(null);
                        ResetFirstCallback(GetFirstCallbackTarget(videoEffects), null);
                        ResetSecondCallback(GetSecondCallbackTarget(videoEffects), null);
                    }
                }
                catch { }

                try
                {
                    if (mediaControl != null)
                    {
                        mediaControl.Stop();
                        mediaControl.Stop();
                    }
                }
                catch { }

                // With separate capture, the bridge is disconnected by passing null for both
                // graphs before the separate graph is stopped and its COM object released.
                if (SeparateCapture_Enabled && (separateControl != null) && (bridgeController != null))
                {
                    bridgeController.BridgeGraphs(null, null);
                    separateControl.Stop();
                    DSHelper.ReleaseCOM(separateControl);
                }

                try
                {
                    if (audioEffects != null)
                    {
                        DSHelper.FreeDSLibrary(audioEffects);
                    }
                }
                catch { }

                // This is the same teardown Start runs before building; afterwards the display
                // control is invalidated so it repaints.
                TearDownCapture();
                if (displayControl != null)
                {
                    displayControl.Invalidate();
                }
            }
            catch
            {
            }

            // This sits outside the try, so the stopped handler is raised after every Stop,
            // whether or not a step threw.
            if (stoppedHandler != null)
            {
                stoppedHandler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Both target helpers return the same MainIntf object; the two reset helpers differ only
        /// in which callback setter they call.
        /// </summary>
        private static object GetFirstCallbackTarget(DSVideoEffectsPro effects)
        {
            return effects.MainIntf;
        }

        private static object GetSecondCallbackTarget(DSVideoEffectsPro effects)
        {
            return effects.MainIntf;
        }

        /// <summary>
        /// The cast throws if target is not IVFVideoEffectsPro; in Stop that exception is swallowed
        /// by the surrounding try.
        /// </summary>
        private static void ResetFirstCallback(object target, VFFrameCallback callback)
        {
            ((IVFVideoEffectsPro)target).set_sg_callback_24(callback);
        }

        /// <summary>
        /// Sets the 32-bit callback slot, while ResetFirstCallback sets the 24-bit one.
        /// </summary>
        private static void ResetSecondCallback(object target, VFFrameCallback callback)
        {
            ((IVFVideoEffectsPro)target).set_sg_callback_32(callback);
        }
        
        /// <summary>
        /// Test.
        /// </summary>
        public void Test()
        {
        }

        /// <summary>
        /// This method get the list of capture devices.
        /// </summary>
        /// <return>Capture devices list.</return>
        public List<string> Video_CaptureDevices()
        {
            try
            {
                // Returns the stored list itself, so callers share it with this object.
                return captureDeviceNames;
            }
            catch
            {
                return new List<string>();
            }
        }

        #region Crossbar: methods

        /// <summary>
        /// The method clears all cross bar connections.
        /// </summary>
        public void Video_CaptureDevice_CrossBar_ClearConnections()
        {
            // Only the recorded pairs are removed; the RoutedTo values already set on output pins
            // stay as they are.
            crossBarConnections.Clear();
        }

        /// <summary>
        /// This method is used to connect inputs/outputs of crossbar connector.
        /// </summary>
        /// <param name="inputPin">The name of input PIN to connect.</param>
        /// <param name="outputPin">The name of output PIN to connect.</param>
        /// <param name="connectRelated">connect related PINs</param>
        /// <returns>True if connected, else false.</returns>
        public bool Video_CaptureDevice_CrossBar_Connect(string inputPin, string outputPin, bool connectRelated)
        {
            // The output is found by exact, case-sensitive name, and its index is used in both
            // crossBarOutputNames and crossBarOutputPins, so those two lists must stay in the same
            // order.
            int outputIndex = crossBarOutputNames.IndexOf(outputPin);

            try
            {
                int inputIndex = -1;

                // Routes can only be changed while the session is not Started; an error event is
                // raised as well as returning false.
                if (Status == VFVideoCaptureStatus.Started)
                {
                    RaiseOnError(ResourceStrings.CrossBarConnectError);
                    return false;
                }

                if (outputIndex == -1)
                {
                    return false;
                }

                // Input pins are matched by exact Name, and the first match wins.
                for (int ii = 0; ii < crossBarInputPins.Count; ii++)
                {
                    if (crossBarInputPins[ii].Name == inputPin)
                    {
                        inputIndex = ii;
                        break;
                    }
                }
            
                if (inputIndex == -1)
                {
                    return false;
                }

                VFCrossBarConnections pair;

                // This throws when the output cannot take this input; the catch then returns false
                // and no pair is recorded.
                ConnectCrossBarPins(crossBarOutputPins[outputIndex], inputIndex);

                pair = new VFCrossBarConnections();

                pair.InPin = inputIndex;
                pair.OutPin = outputIndex;

                // Pairs are appended without a duplicate check, so connecting the same route twice
                // records it twice.
                crossBarConnections.Add(pair);

                // The related pair, for example the audio route matching a video route, is
                // connected as well. If its output or input is not found, false is returned but the
                // first connection stays in place.
                if (connectRelated)
                {
                    String relatedOutput;
                    String relatedInput;

                    // FindRelatedPinName supplies the partner names, which go through the same
                    // name lookups and the same route check as the first pair.
                    FindRelatedPinName(inputPin, outputPin, out relatedInput, out relatedOutput);

                    outputIndex = crossBarOutputNames.IndexOf(relatedOutput);
                    if (outputIndex == -1)
                    {
                        return false;
                    }

                    inputIndex = -1;
                    for (int i = 0; i < crossBarInputPins.Count; i++)
                    {
                        if (relatedInput == crossBarInputPins[i].Name)
                        {
                            inputIndex = i;
                            break;
                        }
                    }

                    if (inputIndex == -1)
                    {
                        return false;
                    }

                    ConnectCrossBarPins(crossBarOutputPins[outputIndex], inputIndex);

                    pair = new VFCrossBarConnections();

                    pair.InPin = inputIndex;
                    pair.OutPin = outputIndex;

                    crossBarConnections.Add(pair);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Routes the output to the input, which must be one the output can take; the route
        /// reaches the device at Start.
        /// </summary>
        private static void ConnectCrossBarPins(VFCrossBarOutputPin output, int inputIndex)
        {
            // The position of the pin in crossBarInputPins is compared with each allowed pin's
            // InputIndex, so the two numberings must agree. Example: if an output lists allowed
            // inputs 0 and 2, inputIndex 1 throws and RoutedTo keeps its old value.
            if (!output.InputPins.Exists(pin => pin.InputIndex == inputIndex))
            {
                throw new ArgumentOutOfRangeException(nameof(inputIndex));
            }

            // Only the pin object changes here; nothing is sent to the device yet.
            output.RoutedTo = inputIndex;
        }

        private static int GetConnectedInputIndex(VFCrossBarOutputPin output)
        {
            return output.RoutedTo;
        }

        /// <summary>
        /// This method returns connected crossbar input pin name for output pin.
        /// </summary>
        /// <param name="outputPin">The name of output pin.</param>
        /// <returns>Name of connected input pin or empty string if not connected.</returns>
        public string Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(string outputPin)
        {
            // An unknown output name gives an empty string without reaching the try.
            int outputIndex = crossBarOutputNames.IndexOf(outputPin);
            if (outputIndex == -1)
            {
                return string.Empty;
            }

            try
            {
                // RoutedTo is used directly as a position in crossBarInputPins; a value that is
                // not a valid position throws, and the method returns an empty string.
                int inputIndex = GetConnectedInputIndex(crossBarOutputPins[outputIndex]);
                string inputName = crossBarInputPins[inputIndex].Name;
                return inputName;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This method returns connected crossbar inputs for output.
        /// </summary>
        /// <param name="outputPin">The name of output pin.</param>
        /// <returns>List of names.</returns>
        public List<string> Video_CaptureDevice_CrossBar_GetInputsForOutput(string outputPin)
        {
            int index = crossBarOutputNames.IndexOf(outputPin);
            if (index == -1)
            {
                return new List<string>();
            }

            try
            {
                // A new list is built on each call, holding the names of the inputs this output
                // can take in InputPins order, whether or not any of them is routed.
                List<string> lc = new List<string>();

                foreach (VFCrossBarInputPin inputPin in crossBarOutputPins[index].InputPins)
                {
                    lc.Add(inputPin.Name);
                }
                
                return lc;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// This method searches relation between PINs.
        /// </summary>
        /// <param name="inputPin">Input PIN name.</param>
        /// <param name="outputPin">Output PIN name.</param>
        /// <param name="relatedInputPin">Related input pin name.</param>
        /// <param name="relatedOutputPin">Related output PIN name.</param>
        public void Video_CaptureDevice_CrossBar_GetRelated(string inputPin, string outputPin, out string relatedInputPin, out string relatedOutputPin)
        {
            // Both outputs are set to empty first, so callers get empty strings if
            // FindRelatedPinName throws.
            relatedInputPin = string.Empty;
            relatedOutputPin = string.Empty;

            try
            {
                string relatedInput;
                string relatedOutput;

                FindRelatedPinName(inputPin, outputPin, out relatedInput, out relatedOutput);

                {
                    relatedInputPin = relatedInput;
                    relatedOutputPin = relatedOutput;
                }
            }
            catch
            {
            }
        }

        #endregion Crossbar: methods

        #endregion Public methods
    }
}
