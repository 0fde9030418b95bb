namespace VisioForge.VideoCapture
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using DirectShowLib;

    using VisioForge.MediaFramework.Classes;
    using VisioForge.MediaFramework.DS;
    using VisioForge.Types;

    /// <summary>
    /// Encapsulates a DirectShow graph for video capture purposes.
    /// Can be used to capture, preview and record video and audio on PC.
    /// </summary>
    public sealed partial class VideoCaptureSlave
    {
        /// <summary>
        /// Displays the settings (window) for selected audio device.
        /// </summary>
        /// <param name="parent"> Parent window handle.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_CaptureDevice_SettingsDialog_Show(IntPtr parent)
        {
            try
            {
                // The default page type is passed, and any failure, including an unset device, is
                // silently ignored.
                DSHelper.ShowFilterPropertyPage(parent, this.Audio_CaptureDevice, FilterCategory.AudioInputDevice, default(VFPropertyPage));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set volume and auto gain for selected audio device.
        /// </summary>
        /// <param name="volume">volume in %.</param>
        /// <param name="autoGain">Enable or disable auto gain.</param>
        /// <returns>Returns false if the volume could not be set; otherwise, true.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Audio_CaptureDevice_SetVolume(int volume, bool autoGain)
        {
            int hr;
            try
            {
                // The percentage becomes the 0..1 mix level. For example, 75 gives 0.75, and
                // values above 100 pass through unclamped.
                double newVol = (double)volume / 100;
                if (this.audioInputMixer != null)
                {
                    // Auto gain ignores the volume and requests mix level -1.
                    hr = autoGain ? this.audioInputMixer.put_MixLevel(-1) : this.audioInputMixer.put_MixLevel(newVol);

                    if (hr == 0)
                    {
                        return true;
                    }

                    // This HRESULT and E_NOTIMPL below both report that auto gain is not
                    // supported, even when autoGain was false.
                    if (hr == -2147483645)
                    {
                        this.RaiseOnError(Resources.Resources.Unable_to_set_audio_recording_volume__auto_gain_not_supported);
                    }
                    else if (hr == -2147467263) // E_NOTIMPL
                    {
                        this.RaiseOnError(Resources.Resources.Unable_to_set_audio_recording_volume__auto_gain_not_supported);
                    }
                    else
                    {
                        this.RaiseOnError(Resources.Resources.Unable_to_set_audio_recording_volume);
                    }

                    // Every non-zero HRESULT returns false after raising an error.
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // Returns true without setting anything when no input mixer exists.
            return true;
        }

        /// <summary>
        /// Executes the Audio_Codecs operation.
        /// </summary>
        /// <returns>A List&lt;System.String&gt; value.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> Audio_Codecs()
        {
            try
            {
                // This returns the internal list itself, not a copy, so callers that modify it
                // change the component's state. The catch cannot fire for a plain field read.
                return this.audioCodecNames;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Check if codec has property page.
        /// </summary>
        /// <param name="name">The name of codec.</param>
        /// <param name="pageType">The filter property page type.</param>
        /// <returns>True if codec has property page; otherwise, false.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Audio_Codec_Has_Dialog(string name, VFPropertyPage pageType)
        {
            try
            {
                // Any exception is treated as "no page".
                return DSHelper.HasFilterPropertyPage(name, FilterCategory.AudioCompressorCategory, pageType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Executes the Audio_Codec_Show_Dialog operation.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="name">The name.</param>
        /// <param name="pageType">Type of the page.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Audio_Codec_Show_Dialog(IntPtr parent, string name, VFPropertyPage pageType)
        {
            try
            {
                // Static, so this works without an instance. Errors are swallowed, and nothing
                // shows if the codec name is not found.
                DSHelper.ShowFilterPropertyPage(parent, name, FilterCategory.AudioCompressorCategory, pageType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get audio output devices.
        /// </summary>
        /// <returns>Returns array of DirectSound output devices (WaveOut).</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Localizable(false)]
        public List<string> Audio_OutputDevices()
        {
            try
			{
			    // A new list is built, so callers can change it without affecting
			    // audioRendererNames.
			    var list = new List<string>();

                for (int i = 0; i < this.audioRendererNames.Count; i++)
                {
                    // Names containing "VFSound2" are left out. The match is ordinal, so it is
                    // case-sensitive.
                    if (this.audioRendererNames[i].IndexOf("VFSound2", StringComparison.Ordinal) == -1)	// skip internal renderer
                    {
                        list.Add(this.audioRendererNames[i]);
                    }
                }

                return list;
			}
			catch
			{
				return new List<string>();
			}
        }

        /// <summary>
        /// Gets the audio output balance.
        /// </summary>
        /// <returns>Balance value (-100;100).</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Audio_OutputDevice_GetBalance()
        {
            if (this.audioOutput != null)
            {
                // This is passed through as is. The documented range is -100 to 100.
                return this.audioOutput.Balance;
            }

            // With no output object, both getters report 0, which cannot be told apart from a real
            // zero setting.
            return 0;
        }

        /// <summary>
        /// Gets the audio output volume.
        /// </summary>
        /// <returns>Volume value (0-100).</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int Audio_OutputDevice_GetVolume()
        {
            if (this.audioOutput != null)
            {
                return this.audioOutput.Volume;
            }

            return 0;
        }

        /// <summary>
        /// Sets the audio output balance.
        /// </summary>
        /// <param name="balance">Volume value (-100;100).</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_OutputDevice_SetBalance(int balance)
        {
            if (this.audioOutput != null)
            {
                // Nothing is clamped here, and with no output object the call does nothing.
                this.audioOutput.Balance = balance;
            }
        }

        /// <summary>
        /// Sets the audio output volume.
        /// </summary>
        /// <param name="volume">Volume value (0-100).</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_OutputDevice_SetVolume(int volume)
        {
            if (this.audioOutput != null)
            {
                // The value goes to SetVolume unchanged. The documented range is 0 to 100.
                this.audioOutput.SetVolume(volume);
            }
        }

        /// <summary>
        /// Get audio capture devices.
        /// </summary>
        /// <returns>Returns array of audio capture devices.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> Audio_CaptureDevices()
        {
            try
            {
                // This exposes the internal list, the same as Audio_Codecs.
                return this.audioCaptureDeviceNames;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Gets the available audio format list for selected audio or video device.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Audio_CaptureDevice_Formats_Fill()
        {
            try
            {
                // The list is always cleared first. If neither device is selected, or any step
                // throws, callers see an empty list, or a partial one when the error comes
                // mid-way.
                this.audioFormats.Clear();

                // Entering this block needs only one of the two device names. Which branch runs is
                // decided by Video_CaptureDevice_IsAudioSource, not by which name is set.
                if (!string.IsNullOrEmpty(this.Audio_CaptureDevice) || !string.IsNullOrEmpty(this.Video_CaptureDevice))
                {
                    if (this.Video_CaptureDevice_IsAudioSource)
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(this.Video_CaptureDevice))
                            {
                                return;
                            }

                            // Format reading from the video device builds a temporary graph, so it
                            // only goes ahead while no graph is live. Otherwise the method returns
                            // with audioFormats already cleared, so callers get an empty list.
                            if (this.Status != VFVideoCaptureStatus.Created)
                            {
                                return;
                            }

                            // The source is rebuilt only when a different video device is now
                            // selected. If the name already matches, the existing source and its
                            // cached formats are reused.
                            if (this.videoCaptureSource.Name != this.Video_CaptureDevice)
                            {
                                // An empty name means no source was ever initialized, so there is
                                // nothing to dispose or release.
                                if (!string.IsNullOrEmpty(this.videoCaptureSource.Name))
                                {
                                    this.videoCaptureSource.Dispose();

                                    if (this.filterGraph != null)
                                    {
                                        // The old graph and builder are released and nulled before
                                        // new ones are created. This keeps the fields from
                                        // pointing at freed COM objects.
                                        DSHelper.ReleaseCOM(this.filterGraph);
                                        this.filterGraph = null;
                                    }

                                    if (this.captureGraphBuilder != null)
                                    {
                                        DSHelper.ReleaseCOM(this.captureGraphBuilder);
                                        this.captureGraphBuilder = null;
                                    }
                                }

                                this.videoCaptureSource = new DSVideoCaptureSource();

                                this.filterGraph = new FilterGraph() as IFilterGraph2;
                                this.captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                                // The builder must be bound to the new graph before the source
                                // initializes into it.
                                this.captureGraphBuilder.SetFiltergraph(this.filterGraph);

                                this.ConfigureVideoSource(ref this.videoCaptureSource);
                                // TempMode is set after ConfigureVideoSource and before
                                // Initialize, so the source is set up only to be queried.
                                this.videoCaptureSource.TempMode = true;

                                this.videoCaptureSource.Initialize(this.filterGraph);
                            }
                        }
                        catch
                        {
                            this.RaiseOnError(Resources.Resources.Error_while_reading_audio_capture_format);
                            return;
                        }

                        // Formats are read lazily: the input pin is filled and the settings
                        // queried only when the cached list is empty. A failure in the rebuild
                        // above is reported and ends the call, so no half-built source is read.
                        if (this.videoCaptureSource.AudioFormats.Count == 0)
                        {
                            this.videoCaptureSource.FillAudioInputPin();

                            this.videoCaptureSource.GetCaptureSettings();
                        }

                        for (int i = 0; i < this.videoCaptureSource.AudioFormats.Count; i++)
                        {
                            this.audioFormats.Add(this.videoCaptureSource.AudioFormats[i]);
                        }
                    }
                    else // classic audio device as source
                    {
                        var capGraph = new FilterGraph() as IFilterGraph2;

                        IBaseFilter baseSourceFilter = null;

                        // add audio device here
                        foreach (var device in this.audioDevices)
                        {
                            if (device.Name == this.Audio_CaptureDevice)
                            {
                                // The moniker is added to a throwaway graph only so its pins can
                                // be listed. If no device name matches, baseSourceFilter stays
                                // null and the pin list is built from null.
                                capGraph.AddSourceFilterForMoniker(device.Mon, null, this.Audio_CaptureDevice, out baseSourceFilter);
                                break;
                            }
                        }

                        // baseSourceFilter - audio device
                        var capFilterPins = new VFPinList(baseSourceFilter);

                        var mt = new VFEnumMediaType();
                        bool bFound = false;
                        for (int i = 0; i < capFilterPins.Count; i++)
                        {
                            if (capFilterPins[i].dir == PinDirection.Output)
                            {
                                mt.Assign(capFilterPins[i]);

                                for (int j = 0; j < mt.Count; j++)
                                {
                                    // Any one of these five major types marks the pin as an audio
                                    // output. The first output pin that has one supplies the whole
                                    // list, and later pins are not examined.
                                    if (mt.Items(j).majorType == MediaType.Audio ||
                                        mt.Items(j).majorType == MediaType.AnalogAudio ||
                                        mt.Items(j).majorType == MediaType.Midi ||
                                        mt.Items(j).majorType == new Guid("{92BF0A02-B3B3-47CF-8171-B291707E91C0}") ||
                                        mt.Items(j).majorType == new Guid("{F72A76A0-EB0A-11D0-ACE4-0000C0CC16BA}"))
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }

                                if (bFound)
                                {
                                    // Every media type of the matched pin is added, not just the
                                    // audio ones that matched, so the list can include other major
                                    // types the pin offers.
                                    for (int j = 0; j < mt.Count; j++)
                                    {
                                        this.audioFormats.Add(mt[j]);
                                    }

                                    break;
                                }
                            }
                        }

                        // Both wrappers are disposed before the COM filter is released, so they
                        // finish with the filter while it is still alive.
                        capFilterPins.Dispose();
                        mt.Dispose();

                        // The filter is released when one was created, and the temporary graph
                        // always.
                        if (baseSourceFilter != null)
                        {
                            DSHelper.ReleaseCOM(baseSourceFilter);
                        }

                        DSHelper.ReleaseCOM(capGraph);
                    }
                }
            }
            catch
            {
                // Failures are reported through the error event instead of being thrown to the
                // caller.
                this.RaiseOnError(Resources.Resources.Error_while_reading_audio_capture_format);
            }
        }

        /// <summary>
        /// Gets the audio format list filled by Audio_CaptureDevice_Formats_Fill.
        /// </summary>
        /// <returns>The audio formats.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> Audio_CaptureDevice_Formats()
        {
            return this.audioFormats;
        }

        /// <summary>
        /// Add new filter for filtering.
        /// </summary>
        /// <param name="filter">The filter name.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DirectShow_Filters_Blacklist_Add(string filter)
        {
            // Names are appended without a duplicate check. The list is used by the graph
            // callbacks.
            this.graphCallbacks.BlackList.Add(filter);
        }

        /// <summary>
        /// Clear filter list to block.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DirectShow_Filters_Blacklist_Clear()
        {
            this.graphCallbacks.BlackList.Clear();
        }

        /// <summary>
        /// Get installed on machine DirectShow filters (aka codecs).
        /// </summary>
        /// <returns>Returns System.Collections.Generic.List`1[System.String].</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<string> DirectShow_Filters()
        {
            try
            {
                // This returns the internal list instance.
                return this.directShowFilterNames;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Get BDA sources like a Digital TV adapters.
        /// </summary>
        /// <returns>Returns System.Collections.Generic.List`1[System.String].</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> BDA_Sources()
        {
            try
            {
                // The devices are enumerated on every call, so the result reflects the current
                // hardware. Friendly names are not unique, so duplicates are possible.
                var list = DsDevice.GetDevicesOfCat(FilterCategory.BDASourceFiltersCategory);
                var devs = new List<string>();
                foreach (var d in list)
                {
                    devs.Add(d.FriendlyName);
                }

                return devs;
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Get BDA receivers like a satellite or terrestial.
        /// </summary>
        /// <returns>Returns System.Collections.Generic.List`1[System.String].</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> BDA_Receivers()
        {
            try
            {
                // Same as BDA_Sources, but for receiver components. Errors yield an empty list.
                var list = DsDevice.GetDevicesOfCat(FilterCategory.BDAReceiverComponentsCategory);
                var devs = new List<string>();
                foreach (var d in list)
                {
                    devs.Add(d.FriendlyName);
                }

                return devs;
            }
            catch
            {
                return new List<string>();
            }
        }
    }
}
