/*
 * Reads information from a DirectShow video capture device: crossbar routing, stream type, video
 * formats, frame rates, audio outputs, dropped frames, signal state and property pages.
 * CrossBar_Init, Formats_Fill and FrameRates_Fill do their work only while Status is Created, and
 * they share the videoCaptureSource, filterGraph and captureGraphBuilder fields. When the selected
 * device differs from the one already loaded, these methods clear the old source, release its
 * graph and builder, and build a new graph for the selected device in TempMode. Their results stay
 * in fields and are read back by companion getters, so each Init or Fill call has to run before
 * its getter. Detect_Type and HasInternalAudioOutput instead build a throwaway graph and release
 * it in a finally block. Most public methods catch every exception and then return false, zero
 * counts or an empty list, or simply return.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace VisioForge.VideoCapture
{
    /// <summary>
    /// Represents video capture helper.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_CrossBar_Init()
        {
            // Only crossbar is assigned in this method; the other three locals stay null up to
            // their ReleaseCOM calls at the end.
            DirectShowLib.IAMCrossbar crossbar = null;
            DirectShowLib.IAMTVTuner TVTuner = null;
            DirectShowLib.IAMTVAudio pTVAudio = null;
            DirectShowLib.IAMAnalogVideoDecoder pAnalogVideoDecoder = null;
            bool result;
            try
            {
                // All four lists are cleared before any check, so every early return below leaves
                // them empty rather than holding the previous device's data; crossBarConnections
                // is cleared here but not refilled anywhere in this method.
                crossBarOutputPins.Clear();
                crossBarOutputNames.Clear();
                crossBarInputPins.Clear();
                crossBarConnections.Clear();

                List<string> tmpnames = new List<string>();
                result = false;
                try
                {
                    // With no device selected, the method returns false and the lists are already
                    // empty.
                    if (string.IsNullOrEmpty(Video_CaptureDevice))
                    {
                        return false;
                    }

                    // Crossbar data is read only while Status is Created (no live graph). Otherwise the
                    // method returns false with the lists already cleared.
                    if (Status != Types.VFVideoCaptureStatus.Created)
                    {
                        return false;
                    }

                    // The same device is already loaded, so its existing graph and builder are
                    // reused to query the crossbar without building a new graph, unless Stop has
                    // released that graph.
                    if (videoCaptureSource.Name == Video_CaptureDevice && filterGraph != null)
                    {
                        videoCaptureSource.GetCrossbarIntf(filterGraph, captureGraphBuilder, out crossbar);
                    }
                    else
                    {
                        // A different device was loaded before, so its source is cleared and its
                        // graph and builder are released before new ones replace them in the
                        // fields.
                        if (!string.IsNullOrEmpty(videoCaptureSource.Name))
                        {
                            videoCaptureSource.Clear();
                            if (filterGraph != null)
                            {
                                MediaFramework.DS.DSHelper.ReleaseCOM(filterGraph);
                                filterGraph = null;
                            }
                            if (captureGraphBuilder != null)
                            {
                                MediaFramework.DS.DSHelper.ReleaseCOM(captureGraphBuilder);
                                captureGraphBuilder = null;
                            }
                        }

                        videoCaptureSource = new MediaFramework.Classes.DSVideoCaptureSource();

                        // The new graph and builder become the shared fields, so later calls such
                        // as Formats_Fill compare against this source's Name and reuse or replace
                        // this graph.
                        filterGraph = (DirectShowLib.IFilterGraph2) new DirectShowLib.FilterGraph();
                        captureGraphBuilder = (DirectShowLib.ICaptureGraphBuilder2) new DirectShowLib.CaptureGraphBuilder2();
                        // The builder has to be attached to the graph before Init, because Init
                        // receives both and works through the builder on this graph.
                        captureGraphBuilder.SetFiltergraph((DirectShowLib.IGraphBuilder) filterGraph);

                        // These are cast with 'as' from the new graph, so they belong to it and
                        // are null if it lacks the interface.
                        mediaControl = filterGraph as DirectShowLib.IMediaControl;
                        mediaEvent = filterGraph as DirectShowLib.IMediaEvent;
                        ConfigureVideoSource(ref videoCaptureSource);

                        // TempMode is set before Init so that it is already in effect while Init
                        // runs.
                        videoCaptureSource.TempMode = true;
                        videoCaptureSource.Init(filterGraph, captureGraphBuilder, out crossbar);
                    }
                }
                catch
                {
                }

                // A crossbar interface alone makes the result true, even if it reports zero pins.
                if (crossbar != null)
                {
                    result = true;
                    int inputsCount;
                    int outputsCount;

                    // IAMCrossbar reports the output count first and the input count second, so
                    // the out arguments are in that order.
                    crossbar.get_PinCounts(out outputsCount, out inputsCount);

                    tmpnames.Clear();
                    int iRelated;
                    DirectShowLib.PhysicalConnectorType iPhysicalType;
                    // This first pass fills crossBarInputPins with one entry per input pin, in
                    // index order.
                    for (int input = 0; input < inputsCount; input++)
                    {
                        MediaFramework.DS.VFCrossBarInputPin item2 = new MediaFramework.DS.VFCrossBarInputPin { InputIndex = input };
                        crossbar.get_CrossbarPinInfo(true, input, out iRelated, out iPhysicalType);
                        item2.RelatedPinIndex = iRelated;
                        var name = MediaFramework.DS.DSHelper.Crossbar_GetPhysicalPinName(iPhysicalType);
                        // Duplicate names get a numeric suffix. If two inputs both map to name N,
                        // the first stays N, the second becomes "N 2" and a third "N 3", with
                        // suffixes tried from 2 up to 20.
                        if (tmpnames.IndexOf(name) == -1)
                        {
                            tmpnames.Add(name);
                        }
                        else
                        {
                            for (int i = 2; i <= 20; i++)
                            {
                                if (tmpnames.IndexOf(name + ' ' + i) == -1)
                                {
                                    name = name + ' ' + i;
                                    tmpnames.Add(name);
                                    break;
                                }
                            }
                        }
                        item2.Name = name;
                        crossBarInputPins.Add(item2);
                    }

                    // For each output pin, this loop records its type name, related pin, the input
                    // currently routed to it, and the inputs that can be routed to it.
                    for (int outputIndex = 0; outputIndex < outputsCount; outputIndex++)
                    {
                        MediaFramework.DS.VFCrossBarOutputPin item = new MediaFramework.DS.VFCrossBarOutputPin { PinIndex = outputIndex };
                        crossbar.get_CrossbarPinInfo(false, outputIndex, out iRelated, out iPhysicalType);

                        item.Name = MediaFramework.DS.DSHelper.Crossbar_GetPhysicalPinName(iPhysicalType);
                        item.RelatedPinIndex = iRelated;
                        int routedInputIndex;
                        crossbar.get_IsRoutedTo(outputIndex, out routedInputIndex);
                        item.RoutedTo = routedInputIndex;

                        // crossBarOutputNames gets one string per output, in output index order,
                        // which is the list that Video_CaptureDevice_CrossBar_Outputs returns.
                        crossBarOutputNames.Add(item.ToString());

                        // tmpnames is reset for every output so that the suffix numbering restarts
                        // from the first input. This gives each output's input list the same
                        // suffixed names as crossBarInputPins.
                        tmpnames.Clear();
                        // The name is computed for every input, including inputs that cannot be
                        // routed, so the numbering matches the full input list even when some
                        // inputs are skipped below.
                        for (int inputIndex = 0; inputIndex < inputsCount; inputIndex++)
                        {
                            MediaFramework.DS.VFCrossBarInputPin item2 = new MediaFramework.DS.VFCrossBarInputPin { InputIndex = inputIndex };

                            crossbar.get_CrossbarPinInfo(true, inputIndex, out iRelated, out iPhysicalType);
                            item2.RelatedPinIndex = iRelated;
                            // The per-output lists use the same names as the input list, so a name
                            // listed here can be passed to Connect.
                            var name = MediaFramework.DS.DSHelper.Crossbar_GetPhysicalPinName(iPhysicalType);
                            if (tmpnames.IndexOf(name) == -1)
                            {
                                tmpnames.Add(name);
                            }
                            else
                            {
                                for (int i = 2; i <= 20; i++)
                                {
                                    if (tmpnames.IndexOf(name + ' ' + i) == -1)
                                    {
                                        name = name + ' ' + i;
                                        tmpnames.Add(name);
                                        break;
                                    }
                                }
                            }
                            item2.Name = name;

                            // CanRoute returns 0 (S_OK) when this output can take that input. Any
                            // other value leaves the input out of this output's list.
                            int canRoute = crossbar.CanRoute(outputIndex, inputIndex);
                            if (canRoute == 0)
                            {
                                item2.Available = true;
                                item2.InputIndex = inputIndex;
                                // Only routable inputs are added, so a position in InputPins can
                                // differ from the pin's index. For example, if only inputs 0 and 2
                                // can be routed, InputPins[1] holds InputIndex 2.
                                item.InputPins.Add(item2);
                            }
                        }
                        
                        crossBarOutputPins.Add(item);
                    }
                }

                tmpnames.Clear();
                // The crossbar interface is released here after both loops. The shared graph,
                // builder and source stay in their fields.
                MediaFramework.DS.DSHelper.ReleaseCOM(crossbar);
                MediaFramework.DS.DSHelper.ReleaseCOM(TVTuner);
                MediaFramework.DS.DSHelper.ReleaseCOM(pTVAudio);
                MediaFramework.DS.DSHelper.ReleaseCOM(pAnalogVideoDecoder);
            }
            catch
            {
                // A failure after the crossbar was obtained, for example while reading pin info,
                // turns the result back to false, even though the lists may already be partly
                // filled.
                result = false;
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Video_CaptureDevice_CrossBar_Outputs()
        {
            try
            {
                // The list object held in the field is returned, not a copy, so the next
                // CrossBar_Init call clears and refills the same list a caller is holding.
                return crossBarOutputNames;
            }
            catch
            {
                return new List<string>();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Types.VFDeviceType Video_CaptureDevice_Detect_Type()
        {
            DirectShowLib.IFilterGraph2 tmpGraph = null;
            DirectShowLib.ICaptureGraphBuilder2 tmpGraphBuilder = null;
            DirectShowLib.IBaseFilter tmpDevice = null;
            DirectShowLib.DsDevice[] list;
            try
            {
                // A temporary graph and builder are created just to load the device filter; the
                // finally block releases them, and the shared fields are left untouched.
                tmpGraph = (DirectShowLib.IFilterGraph2) new DirectShowLib.FilterGraph();
                tmpGraphBuilder = (DirectShowLib.ICaptureGraphBuilder2)new DirectShowLib.CaptureGraphBuilder2();
                tmpGraphBuilder.SetFiltergraph((DirectShowLib.IGraphBuilder) tmpGraph);

                list = videoInputDevices;
                // The selected device is matched by display name against videoInputDevices, and
                // only the first match is loaded. If nothing matches, tmpDevice stays null and
                // GetDeviceType returns 0.
                for (int i = 0; i < list.Length; i++)
                {
                    var item = list[i];
                    if (item.Name == Video_CaptureDevice)
                    {
                        tmpGraph.AddSourceFilterForMoniker(item.Mon, null, Video_CaptureDevice, out tmpDevice);
                        break;
                    }
                }
                return GetDeviceType(tmpDevice, Video_CaptureDevice);
            }
            finally
            {
                // The finally block releases the device, then the builder, then the graph, on
                // success and on exception alike. Exceptions are not caught here, so they reach
                // the caller.
                MediaFramework.DS.DSHelper.ReleaseCOM(tmpDevice);
                MediaFramework.DS.DSHelper.ReleaseCOM(tmpGraphBuilder);
                MediaFramework.DS.DSHelper.ReleaseCOM(tmpGraph);
            }
        }

        /// <summary>
        /// A DV stream on an output pin means DV, an MPEG-2 transport stream HDV, an MPEG-2 program
        /// stream MPEG; anything else, or no device, is an ordinary device (0).
        /// </summary>
        private static Types.VFDeviceType GetDeviceType(DirectShowLib.IBaseFilter device, string name)
        {
            if (device == null)
            {
                return 0;
            }

            // Output pins are checked in the order GetPins returns them. The first media type that
            // matches one of the three checks decides the result.
            foreach (DirectShowLib.IPin pin in MediaFramework.DS.DSHelper.GetPins(device, DirectShowLib.PinDirection.Output))
            {
                DirectShowLib.IEnumMediaTypes types;
                // A pin whose media types cannot be enumerated (non-zero HRESULT) is skipped
                // instead of failing the whole detection.
                if (pin.EnumMediaTypes(out types) != 0)
                {
                    continue;
                }

                DirectShowLib.AMMediaType[] mediaTypes = new DirectShowLib.AMMediaType[1];
                // Next returns 0 while it fetched a type, so the loop visits one media type at a
                // time until the enumerator is exhausted.
                while (types.Next(1, mediaTypes, IntPtr.Zero) == 0)
                {
                    // The DV check runs first, so a pin that offers both an interleaved or DVSD
                    // type and an MPEG-2 type is reported as DV.
                    if (mediaTypes[0].majorType == DirectShowLib.MediaType.Interleaved || mediaTypes[0].subType == DirectShowLib.MediaSubType.DVSD)
                    {
                        return Types.VFDeviceType.DV;
                    }

                    if (mediaTypes[0].subType == DirectShowLib.MediaSubType.MPEG2_TRANSPORT)
                    {
                        return Types.VFDeviceType.HDV;
                    }

                    if (mediaTypes[0].subType == DirectShowLib.MediaSubType.MPEG2_PROGRAM)
                    {
                        return Types.VFDeviceType.MPEG;
                    }
                }
            }

            return 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_Formats_Fill()
        {
            try
            {
                if (string.IsNullOrEmpty(Video_CaptureDevice))
                {
                    return;
                }

                if (Status != Types.VFVideoCaptureStatus.Created)
                {
                    return;
                }

                // If the selected device is already loaded, nothing is rebuilt and the previously
                // filled formats stay as they are.
                if (videoCaptureSource.Name == Video_CaptureDevice)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(videoCaptureSource.Name))
                {
                    // remove old device...
                    videoCaptureSource.Clear();
                    if (filterGraph != null)
                    {
                        MediaFramework.DS.DSHelper.ReleaseCOM(filterGraph);
                        filterGraph = null;
                    }
                    if (captureGraphBuilder != null)
                    {
                        MediaFramework.DS.DSHelper.ReleaseCOM(captureGraphBuilder);
                        captureGraphBuilder = null;
                    }
                }
                // The same rebuild sequence as in CrossBar_Init, except that it ends with
                // Formats_Fill on the new graph instead of Init, so no crossbar is queried.
                videoCaptureSource = new MediaFramework.Classes.DSVideoCaptureSource();
                filterGraph = (DirectShowLib.IFilterGraph2) new DirectShowLib.FilterGraph();
                captureGraphBuilder = (DirectShowLib.ICaptureGraphBuilder2) new DirectShowLib.CaptureGraphBuilder2();
                captureGraphBuilder.SetFiltergraph(filterGraph);
                ConfigureVideoSource(ref videoCaptureSource);
                videoCaptureSource.TempMode = true;

                videoCaptureSource.Formats_Fill(filterGraph);
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Video_CaptureDevice_Formats()
        {
            try
            {
                // If videoCaptureSource is null, reading VideoFormats throws and the catch returns
                // a new empty list; otherwise the source's own list is returned.
                return videoCaptureSource.VideoFormats;
            }
            catch
            {
                return new List<string>();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_FrameRates_Fill()
        {
            // The device name is read once into capDevice for the empty check, while the
            // comparison below reads the property again.
            var capDevice = Video_CaptureDevice;
            try
            {
                if (string.IsNullOrEmpty(capDevice))
                {
                    return;
                }

                if (Status != Types.VFVideoCaptureStatus.Created)
                {
                    return;
                }

                // An already loaded matching device keeps its frame rate list unchanged.
                if (videoCaptureSource.Name == Video_CaptureDevice)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(videoCaptureSource.Name))
                {
                    videoCaptureSource.Clear();
                    if (filterGraph != null)
                    {
                        MediaFramework.DS.DSHelper.ReleaseCOM(filterGraph);
                        filterGraph = null;
                    }
                    if (captureGraphBuilder != null)
                    {
                        MediaFramework.DS.DSHelper.ReleaseCOM(captureGraphBuilder);
                        captureGraphBuilder = null;
                    }
                }

                videoCaptureSource = new MediaFramework.Classes.DSVideoCaptureSource();
                filterGraph = (DirectShowLib.IFilterGraph2) new DirectShowLib.FilterGraph();
                captureGraphBuilder = (DirectShowLib.ICaptureGraphBuilder2) new DirectShowLib.CaptureGraphBuilder2();
                captureGraphBuilder.SetFiltergraph(filterGraph);

                ConfigureVideoSource(ref videoCaptureSource);
                videoCaptureSource.TempMode = true;
                // InitSimple sets up the source on the graph without being given the builder,
                // unlike the Init call in CrossBar_Init.
                videoCaptureSource.InitSimple(filterGraph);
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> Video_CaptureDevice_FrameRates()
        {
            try
            {
                // If videoCaptureSource is null, the exception from reading VideoFrameRates is
                // caught and an empty list is returned.
                return videoCaptureSource.VideoFrameRates;
            }
            catch
            {
                return new List<string>();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Video_CaptureDevice_GetDevicePath(int index)
        {
            // Indexes run from 0 to Length - 1. With three devices, index 3 or -1 returns an empty
            // string instead of throwing.
            if (index >= videoInputDevices.Length || index < 0)
            {
                return string.Empty;
            }
            return videoInputDevices[index].DevicePath;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_Get_DroppedFramesCountFromDevice(out int dropped, out int notDropped)
        {
            // Both outputs are zeroed first, so they stay 0 when there is no capture source or no
            // dropped-frames interface.
            dropped = 0;
            notDropped = 0;
            try
            {
                if (captureSource != null)
                {
                    if (droppedFrames != null)
                    {
                        // If GetNumDropped succeeds and GetNumNotDropped then throws, dropped
                        // keeps its value and notDropped stays 0, because the catch leaves both as
                        // they are.
                        droppedFrames.GetNumDropped(out dropped);
                        droppedFrames.GetNumNotDropped(out notDropped);
                    }
                }
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_HasInternalAudioOutput()
        {
            var result = false;
            DirectShowLib.IBaseFilter pBaseFilter = null;
            DirectShowLib.IFilterGraph2 graph = null;
            try
            {
                // A separate graph is used only to look up the filter by name. It is released
                // with the filter once the try block ends, whether or not it threw.
                graph = (DirectShowLib.IFilterGraph2) new DirectShowLib.FilterGraph();

                // With no device selected, no filter is looked up and the method returns false.
                if (!string.IsNullOrEmpty(Video_CaptureDevice))
                {
                    pBaseFilter = (DirectShowLib.IBaseFilter)MediaFramework.DS.DSHelper.GetDeviceByName(graph,
                        DirectShowLib.FilterCategory.VideoInputDevice, this.Video_CaptureDevice);

                    VisioForge.MediaFramework.DS.VFPinList pinlist = new MediaFramework.DS.VFPinList(pBaseFilter);
                    VisioForge.MediaFramework.DS.VFEnumMediaType pinmt = new MediaFramework.DS.VFEnumMediaType();
                    for (int i = 0; i < pinlist.Count; i++)
                    {
                        // Only output pins are checked; input pins never count as an audio output.
                        if (pinlist.PinInfo(i).dir != DirectShowLib.PinDirection.Output)
                            continue;

                        pinmt.AcquirePinTypes(pinlist.Pin(i));
                        for (int k = 0; k < pinmt.Count; k++)
                        {
                            // Any one matching major type on any output pin makes the result true:
                            // audio, analog audio, MIDI, interleaved, or one of two further major
                            // types given by GUID.
                            if (pinmt.Items(k).majorType == DirectShowLib.MediaType.Audio ||
                                pinmt.Items(k).majorType == DirectShowLib.MediaType.AnalogAudio ||
                                pinmt.Items(k).majorType == DirectShowLib.MediaType.Midi ||
                                pinmt.Items(k).majorType == DirectShowLib.MediaType.Interleaved ||
                                pinmt.Items(k).majorType == new Guid("{cdea2bd0-7997-11d1-85bb-006008039e37}") ||
                                pinmt.Items(k).majorType == new Guid("{e436eb8a-524f-11ce-9f53-0020af0ba770}"))
                            {
                                result = true;
                                break;
                            }
                        }

                        // This break leaves the pin loop as soon as one pin has matched, so the
                        // remaining pins are not enumerated.
                        if (result)
                            break;
                    }

                    pinlist.Clear();
                    pinmt.FreeFormatBlock();
                }
            }
            catch
            {
            }
            finally
            {
                // The finally block releases the filter and the throwaway graph even when the
                // search threw. Errors leave the result false unless a match was already found.
                MediaFramework.DS.DSHelper.ReleaseCOM(pBaseFilter);
                MediaFramework.DS.DSHelper.ReleaseCOM(graph);
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_InternalMPEGEncoder_ShowDialog()
        {
            try
            {
                // The encoder filter is looked up by Video_CaptureDevice_InternalMPEGEncoder_Name
                // together with this category. IntPtr.Zero passes no owner window for the dialog.
                Guid encoderCategory = new Guid("{4BDDCA25-5D8D-47C4-B307-27E9979DCCAD}");
                // Any exception while showing the dialog is swallowed, and this method has no
                // return value to report the failure.
                MediaFramework.DS.DSHelper.ShowFilterPropertyPage(IntPtr.Zero, Video_CaptureDevice_InternalMPEGEncoder_Name, encoderCategory, Types.VFPropertyPage.General);
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_SettingsDialog_Exists()
        {
            try
            {
                // The filter is looked up by the selected device name in the video input category.
                // Any exception is treated as having no property page.
                return MediaFramework.DS.DSHelper.HaveFilterPropertyPage(Video_CaptureDevice,
                    DirectShowLib.FilterCategory.VideoInputDevice, Types.VFPropertyPage.General);
            }
            catch
            {
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Video_CaptureDevice_SettingsDialog_Show()
        {
            try
            {
                // This uses the same call as the encoder dialog, but with the selected device and
                // the video input category. Failures are ignored.
                MediaFramework.DS.DSHelper.ShowFilterPropertyPage(IntPtr.Zero, Video_CaptureDevice,
                    DirectShowLib.FilterCategory.VideoInputDevice, Types.VFPropertyPage.General);
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Video_CaptureDevice_SignalPresent()
        {
            // With no capture source, the method returns false. Otherwise SignalIsPresent is
            // called without a try block, so any exception it throws reaches the caller.
            if (captureSource == null)
                return false;
            return captureSource.SignalIsPresent();
        }
    }
}
