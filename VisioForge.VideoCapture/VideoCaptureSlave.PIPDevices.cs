using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using VisioForge.VideoCapture.Resources;

namespace VisioForge.VideoCapture
{
    #region VideoCaptureSlave subclass

    /// <summary>
    /// This is a slave class for the main video capture class.
    /// </summary>
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        #region Methods

        #region PIP

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitPipDevices()
        {
            IAMCrossbar crossbar = null;
            IAMTVTuner tvTuner = null;
            IAMTVAudio tvAudio = null;
            IAMAnalogVideoDecoder videoDecoder = null;

            try
            {
                if (pipDevices.Count > 0)
                {
                    // Insets are mixed by the VMR-9 renderer. With any other renderer no PIP
                    // device is connected, and the error is reported once for the whole list.
                    if (Video_Renderer != VFVideoRenderer.VMR9)
                    {
                        RaiseOnError(Resources.Resources.VMR_9_is_required_for_PIP);
                    }
                    else
                    {
                        for (int i = 0; i < pipDevices.Count; i++)
                        {
                            // Each device has its own try block, so a failure on one device does
                            // not stop the devices after it.
                            try
                            {
                                // The previous device's crossbar is released before Init hands
                                // out this device's one.
                                DSHelper.ReleaseCOM(crossbar);
                                crossbar = null;

                                // get original video device
                                VFPIP pip = pipDevices[i];

                                // The graph device takes the name stored in the PIP entry, which
                                // may differ from the name set when it was added.
                                pip.dsDevice.Name = pip.Name;

                                // initialize new device
                                pip.dsDevice.DevicesProfiles = deviceProfiles;
                                pip.dsDevice.VideoCaptureMode = false;
                                pip.dsDevice.DirectStreamDV = false;
                                pip.dsDevice.DirectStreamMPEG = false;

                                pip.dsDevice.Filename = string.Empty;
                                pip.dsDevice.DVDecVideoRes = DV_Decoder_Video_Resolution;

                                pip.dsDevice.InternalMPEGEncoder = string.Empty;
                                pip.dsDevice.MPEGAudioDecoder = MPEG_Audio_Decoder;
                                pip.dsDevice.MPEGVideoDecoder = MPEG_Video_Decoder;

                                // connect new device to the all-in-one component
                                // and Fill VideoCaps,AudioCaps,TVFormatsList
                                if (pip.dsDevice.Init(filterGraph, captureGraphBuilder, out crossbar))
                                {
                                    if (pip.dsDevice.InitDeviceSimple(filterGraph))
                                    {
                                        // apply video format
                                        pip.dsDevice.VideoFormat(pip.Format, pip.UseBestFormat, pip.FrameRate);
                                    }
                                    else
                                    {
                                        RaiseOnError(Resources.Resources.Unable_to_perform_PIP_device_InitDevice);
                                    }
                                }
                                else
                                {
                                    RaiseOnError(Resources.Resources.Unable_to_initialize_PIP_device);
                                }

                                // Crossbar routing is applied after Init whether or not Init
                                // succeeded, because Init may still have returned the crossbar.
                                if (crossbar != null)
                                {
                                    // get crossbar - connections
                                    pip.CrossbarConnections.Clear();
                                    pip.CrossBar_Fill();

                                    // connect
                                    if (pip.CrossbarConnections.Count > 0)
                                    {
                                        // Route failures are ignored, so one bad connection stops
                                        // the remaining routes for this device but does not abort
                                        // setting it up.
                                        try
                                        {
                                            for (int j = 0; j < pip.CrossbarConnections.Count; j++)
                                            {
                                                crossbar.Route(pip.CrossbarConnections[j].OutPin, pip.CrossbarConnections[j].InPin);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                if (pip.dsDevice.dsVideoOutputPin == null)
                                {
                                    pip.dsDevice.FindVideoOutputPin();
                                }

                                // A device with no output pin is disposed and skipped. Its list
                                // entry stays, so the pin numbering for later devices still
                                // follows their list index.
                                if (pip.dsDevice.dsOutputPin == null)
                                {
                                    RaiseOnError("PIP: Static image was used as PIP because no output PIN was found.");
                                    pip.dsDevice.Dispose();
                                    continue;
                                }

                                // add new device to the graph and connect to the VMR-9 XCode input pin
                                if (dsMainScreen.ConnectInX(filterGraph, i + 2, pip.dsDevice.dsOutputPin) != 0)
                                {
                                    RaiseOnError(Resources.Resources.Unable_to_connect_PIP_video_out_to_Video_Renderer);
                                }
                            }
                            catch (Exception exception)
                            {
                                RaiseOnError(exception.Message);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // remove temp objects
            DSHelper.ReleaseCOM(crossbar);
            DSHelper.ReleaseCOM(tvTuner);
            DSHelper.ReleaseCOM(tvAudio);
            DSHelper.ReleaseCOM(videoDecoder);
        }

        /// <summary>
        /// Method adds device for PIP picture.
        /// </summary>
        /// <param name="device">Input device.</param>
        /// <param name="format">Format number.</param>
        /// <param name="useBestFormat">Use best format.</param>
        /// <param name="frameRate">Frame rate. 0 - default</param>
        /// <returns>Returns true if device was added.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PIP_Devices_Add(string device, string format, bool useBestFormat, double frameRate)
        {
            try
            {
                // Only the name, format, frame rate and best-format flag are set here. Position
                // and crossbar keep the defaults of VFPIP.
                VFPIP mydev = new VFPIP();

                mydev.dsDevice.Name = device;

                mydev.Name = device;

                // set video format (size)
                mydev.Format = format;

                // set frame rate for PIP device
                mydev.FrameRate = frameRate;

                mydev.UseBestFormat = useBestFormat;

                // Duplicate names are allowed. Delete and SetPosition act only on the first entry
                // with a matching name.
                pipDevices.Add(mydev);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Method adds device for PIP picture.<br/>
        /// Experimental function.
        /// </summary>
        /// <param name="device">Input device.</param>
        /// <param name="format">Format number.</param>
        /// <param name="useBestFormat">Use best format.</param>
        /// <param name="frameRate">Frame rate. 0 - default</param>
        /// <param name="input">Crossbar input.</param>
        /// <param name="left">Left position.</param>
        /// <param name="top">Top position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns>Returns true if device was added.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PIP_Devices_Add_Ex(string device, string format, bool useBestFormat, double frameRate, string input, int left, int top, int width, int height)
        {
            try
            {
                VFPIP mydev = new VFPIP {Name = device};

                // set video format (size)
                mydev.Format = format;

                // set PIP crossbar
                mydev.Input = input;

                // set position and size for PIP device
                mydev.Width = width;
                mydev.Height = height;
                mydev.Left = left;
                mydev.Top = top;

                mydev.FrameRate = frameRate;
                mydev.UseBestFormat = useBestFormat;

                // The crossbar is loaded now, so the connections are ready when InitPipDevices
                // routes them.
                TryLoadCrossbar(mydev.Name, mydev.Crossbar, mydev.CrossbarOutputs, mydev.CrossbarInputs, mydev.CrossbarConnections);

                pipDevices.Add(mydev);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Method clears list with PIP devices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PIP_Devices_Clear()
        {
            pipDevices.Clear();
        }

        /// <summary>
        /// Method deletes PIP device.
        /// </summary>
        /// <param name="device">Input device.</param>
        /// <returns>Returns true if device was deleted.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PIP_Devices_Delete(string device)
        {
            bool result = false;

            try
            {
                int i = 0;
                // Only the first entry whose name matches is removed; without one the result is false.
                while (i < pipDevices.Count)
                {
                    if (pipDevices[i].Name == device)
                    {
                        pipDevices.RemoveAt(i);
                        result = true;
                        break;
                    }
                    i++;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Method gets PIP device <bold> Crossbar,CrossbarOutputs,CrossbarInputs,CrossbarConnections - parameters.</bold>
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public bool PIP_Devices_GetCrossbar(string deviceName)
        {
            List<VFCrossBarOutputPin> crossbarOutputs = new List<VFCrossBarOutputPin>();
            List<string> crossbarOutputNames = new List<string>();
            List<VFCrossBarInputPin> crossbarInputs = new List<VFCrossBarInputPin>();
            List<VFCrossBarConnections> crossbarConnections = new List<VFCrossBarConnections>();
            bool result = TryLoadCrossbar(deviceName, crossbarOutputs, crossbarOutputNames, crossbarInputs, crossbarConnections);
            // If no matching output is found, the method returns early and the input names from an
            // earlier call are kept.
            int iOutput = crossbarOutputNames.IndexOf("Video Decoder Video Output");
            int n;

            if (iOutput == -1)
            {
                return result;
            }

            // The list is cleared and refilled in place, so a list returned earlier by
            // PIP_Devices_GetCrossbarInputs shows the new names.
            crossbarInputNames.Clear();

            for (n = 0; n < crossbarOutputs[iOutput].InputPins.Count; n++)
            {
                crossbarInputNames.Add(crossbarOutputs[iOutput].InputPins[n].Name);
            }

            crossbarOutputs.Clear();
            crossbarOutputNames.Clear();
            crossbarInputs.Clear();
            crossbarConnections.Clear();

            return result;
        }

        /// <summary>
        /// Reads the crossbar of the named device into the lists, in a graph of its own: the
        /// outputs with the inputs each can take, their names, and the inputs. False when the
        /// device has no crossbar.
        /// </summary>
        private bool TryLoadCrossbar(string deviceName, List<VFCrossBarOutputPin> outputs, List<string> outputNames, List<VFCrossBarInputPin> inputs, List<VFCrossBarConnections> connections)
        {
            IFilterGraph2 graph = (IFilterGraph2)new FilterGraph();
            ICaptureGraphBuilder2 builder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            DSVideoCaptureSource source = new DSVideoCaptureSource { DevicesProfiles = deviceProfiles, Device = deviceName, TempMode = true };
            IAMCrossbar crossbar = null;
            try
            {
                builder.SetFiltergraph(graph);
                source.Init(graph, builder, out crossbar);
                if (crossbar == null)
                {
                    return false;
                }

                outputs.Clear();
                outputNames.Clear();
                inputs.Clear();
                connections.Clear();

                int outputCount, inputCount, related, routedTo;
                PhysicalConnectorType type;
                crossbar.get_PinCounts(out outputCount, out inputCount);
                for (int i = 0; i < inputCount; i++)
                {
                    crossbar.get_CrossbarPinInfo(true, i, out related, out type);
                    inputs.Add(new VFCrossBarInputPin { InputIndex = i, RelatedPinIndex = related, Name = DSHelper.Crossbar_GetPhysicalPinName(type), Available = true });
                }

                for (int o = 0; o < outputCount; o++)
                {
                    crossbar.get_CrossbarPinInfo(false, o, out related, out type);
                    crossbar.get_IsRoutedTo(o, out routedTo);
                    VFCrossBarOutputPin output = new VFCrossBarOutputPin { PinIndex = o, RelatedPinIndex = related, RoutedTo = routedTo, Name = DSHelper.Crossbar_GetPhysicalPinName(type) };
                    output.InputPins.AddRange(inputs.FindAll(input => crossbar.CanRoute(o, input.InputIndex) == 0));
                    outputs.Add(output);
                    outputNames.Add(output.ToString());
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                source.Clear();
                DSHelper.ReleaseCOM(crossbar);
                DSHelper.ReleaseCOM(builder);
                DSHelper.ReleaseCOM(graph);
            }
        }

        /// <summary>
        /// Method returns crossbar inputs of the PIP device.
        /// </summary>
        /// <returns>List of crossbar inputs.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> PIP_Devices_GetCrossbarInputs()
        {
            // This is the live list, not a copy. Callers see later updates and can change the
            // stored names.
            return crossbarInputNames;
        }

        /// <summary>
        /// Method sets size (position in main screen) of the PIP device.<br/>
        /// If it's called when recording started, you need name of the device
        /// and it's position in main screen.<br/>
        /// If it's called when recording does not start, you need only name of the device.<br/>
        /// In this case function gets PIP_Left,PIP_Top,PIP_Width,PIP_Height.
        /// </summary>
        /// <param name="device">Device name.</param>
        /// <param name="left">Left position.</param>
        /// <param name="top">Top position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PIP_Devices_SetPosition(string device, int left, int top, int width, int height)
        {
            VFPIP pip = null;
            NormalizedRect rcNormalizedRect = new NormalizedRect();
            IVMRMixerControl9 mixerControl = null;
            int iPip = 0;

            try
            {
                // While no capture runs, only the stored position changes; Start applies it.
                if (Status != VFVideoCaptureStatus.Running)
                {
                    // go trought PIP devices
                    for (int i = 0; i < pipDevices.Count; i++)
                    {
                        // if device was found
                        if (pipDevices[i].Name == device)
                        {
                            // get PIP device
                            pip = pipDevices[i];
                            pip.Left = left;
                            pip.Top = top;
                            pip.Width = width;
                            pip.Height = height;
                            return true;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Layer-based (stream) PIP moves the single pipSource regardless of the
                        // device name. The mixer path (VMR9 and Simple) looks the device up by name.
                        if (PIP_Type == VFPIPType.Stream)
                        {
                            if (pipSource != null && pipSource.BaseFilter != null)
                            {
                                pipSource.X = left;
                                pipSource.Y = top;
                                pipSource.Width = width;
                                pipSource.Height = height;

                                pipSource.UpdatePosition();
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // we need Overlay Mixer to change size and position
                            mixerControl = dsMainScreen.VideoRenderer as IVMRMixerControl9;

                            // This path needs the renderer to expose IVMRMixerControl9. Otherwise
                            // nothing is changed and false is returned.
                            if (mixerControl == null)
                            {
                                return false;
                            }

                            // calculate PIP device position
                            for (iPip = 0; iPip < pipDevices.Count; iPip++)
                            {
                                // if device was found
                                if (pipDevices[iPip].Name == device)
                                {
                                    // get PIP device
                                    pip = pipDevices[iPip];
                                    pip.Left = left;
                                    pip.Top = top;
                                    pip.Width = width;
                                    pip.Height = height;

                                    // set new position to PIP device
                                    rcNormalizedRect.left = (float)pip.Left / (float)dsMainScreen.Width;
                                    rcNormalizedRect.top = (float)pip.Top / (float)dsMainScreen.Height;
                                    rcNormalizedRect.right = (float)pip.Width / (float)dsMainScreen.Width + rcNormalizedRect.left;
                                    rcNormalizedRect.bottom = (float)pip.Height / (float)dsMainScreen.Height + rcNormalizedRect.top;

                                    // set rectangle in Overlay Mixer
                                    mixerControl.SetOutputRect(iPip + 1, ref rcNormalizedRect);

                                    return true;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                return false;
            }

            // Reached when no device matches, when pipSource is not ready, or after an exception
            // in the inner block.
            return false;
        }

        /// <summary>
        /// Re-apply the Layer's parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PIP_Layer_Update()
        {
            try
            {
                if (pipSource != null)
                {
                    // The layer properties are copied to pipSource before UpdatePIPLayer, which
                    // applies them together. When pipSource is null, the call does nothing.
                    pipSource.Transparency = PIP_Layer_Transparency;
                    pipSource.FlipX = PIP_Layer_FlipX;
                    pipSource.FlipY = PIP_Layer_FlipY;

                    pipSource.UpdatePIPLayer();
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Method sets size and position of the main screen.<br/>
        /// Attention: If called, it resets position and sizes of PIP devices.
        /// </summary>
        /// <param name="left">Left position.</param>
        /// <param name="top">Top position.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="enabled">Enables/disables PIP on main device.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PIP_MainScreen_SetRect(int left, int top, int width, int height, bool enabled)
        {
            VFRect rect = new VFRect();

            try
            {
                dsMainScreen.Enabled = enabled;
                // Negative values wrap around to large unsigned numbers when cast to uint. The
                // caller must pass non-negative values that fit.
                rect.Left = (uint)left;
                rect.Top = (uint)top;
                rect.Right = (uint)(left + width);
                rect.Bottom = (uint)(top + height);

                dsMainScreen.ForcedRect = rect;

                if (pipDevices.Count > 0)
                {
                    // The layout of the insets is recomputed after the main rectangle changes.
                    // This is where the stored PIP positions get reset.
                    ApplyPipLayout();
                }
            }
            catch
            {
            }
        }

        #endregion

        #endregion
    }

    #endregion
}
