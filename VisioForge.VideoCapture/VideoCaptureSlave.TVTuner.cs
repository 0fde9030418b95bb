/*
 * Configures and reads back an analog TV tuner through DirectShow interfaces.
 * ApplyTunerSettingsCore pushes the TVTuner_* settings (country, input type, mode, video standard,
 * channel or frequency) to the device. ReadTunerState pulls the device's current values back into
 * those same properties and into cached fields such as channel range, frequencies and signal lock.
 * Both reach the tuner either through a temporary graph built only for the call while capture is
 * idle, or through the running capture source's interfaces. TVTuner_Apply runs the two in that
 * order, and the countries list from LoadCountryCodes translates between country names and numeric
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.VideoCapture
{
    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Compares most settings with the device's current value before writing. Failed writes of
        /// country, input type, channel or frequency are reported through MessageBoxOnce rather
        /// than thrown.
        /// </summary>
        private void ApplyTunerSettingsCore()
        {
            // With VideoCapture.RegistrySearchOnly set, no graph is built and the device is left
            // untouched.
            if (VideoCapture.RegistrySearchOnly)
            {
                return;
            }

            IAMTVTuner tuner = null;
            IAMTVAudio tunerAudio = null;
            IAMAnalogVideoDecoder tunerVideo = null;
            IFilterGraph2 graph = null;
            ICaptureGraphBuilder2 builder = null;
            IBaseFilter tunerFilter = null;
            bool ownGraph = false;

            int hr;

            // Without a tuner name there is no filter to open by name, so the method ends before
            // any COM object is created and nothing needs releasing.
            if (string.IsNullOrEmpty(this.TVTuner_Name))
            {
                return;
            }

            // While capture is not running, there is no live graph. The tuner is reached through a
            // separate graph and builder built here. ownGraph marks these objects as ones this
            // method must release.
            if (Status != VFVideoCaptureStatus.Running)
            {
                ownGraph = true;
                graph = (IFilterGraph2)new FilterGraph();
                builder = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                // The builder is bound to the graph first so that FindInterface can search from
                // the tuner filter added next.
                builder.SetFiltergraph(graph);

                tunerFilter = FilterGraphTools.AddFilterByName(graph, FilterCategory.AMKSTVTuner, this.TVTuner_Name);

                object obj;
                // The HRESULT of this lookup is not checked. A missing decoder leaves tunerVideo
                // null, and the TV format step below skips a null decoder.
                builder.FindInterface(null, null, tunerFilter, typeof(IAMAnalogVideoDecoder).GUID, out obj);
                tunerVideo = obj as IAMAnalogVideoDecoder;

                hr = builder.FindInterface(null, null, tunerFilter, typeof(IAMTVTuner).GUID, out obj);
                tuner = obj as IAMTVTuner;
            }
            else
            {
                // While running, the main graph objects must already exist. Otherwise there is
                // nothing to configure yet.
                if (this.captureGraphBuilder == null || this.filterGraph == null || this.captureSource == null)
                {
                    return;
                }

                this.captureSource.GetTVTunerInterfaces(this.captureGraphBuilder, out tuner, out tunerAudio, out tunerVideo);

                // On this path both the tuner and its analog video decoder are required, while the
                // idle path continues with only the tuner.
                if (tuner == null || tunerVideo == null)
                {
                    return;
                }

                hr = 0;
            }

            try
            {
                // In the idle case, hr holds the FindInterface result for IAMTVTuner. The
                // running branch sets hr to 0 so that only the null check applies there.
                if (hr != 0 || tuner == null)
                {
                    return;
                }

                int value;
                tuner.get_CountryCode(out value);

                // The country is matched by display name against the list from LoadCountryCodes
                // and the first match is used. An unknown or empty name leaves the device's code
                // unchanged.
                foreach (var item in this.countries)
                {
                    if (item.Name == this.TVTuner_Country)
                    {
                        if (value != item.Code)
                        {
                            hr = tuner.put_CountryCode(item.Code);
                            if (hr != 0)
                            {
                                MessageBoxOnce(Resources.Resources.Unable_to_set_TV_Tuner_country_code);
                            }
                        }

                        break;
                    }
                }

                TunerInputType inputType;
                // Only the Tuner resource string selects cable, and any other value, including an
                // empty one, selects antenna. ReadTunerState maps the device's input type back to
                // these strings in the same way.
                if (this.TVTuner_InputType == Resources.Resources.Tuner)
                    inputType = TunerInputType.Cable;
                else
                    inputType = TunerInputType.Antenna;

                // Only input index 0 is configured, and only when the tuner reports at least one
                // input connection.
                tuner.get_NumInputConnections(out value);
                if (value > 0)
                {
                    hr = tuner.put_InputType(0, inputType);
                    if (hr != 0)
                    {
                        MessageBoxOnce(Resources.Resources.Unable_to_set_TV_tuner_input_type);
                    }
                }

                AMTunerModeType mode;
                // A mode name that matches none of the resource strings falls back to Default.
                if (this.TVTuner_Mode == Resources.Resources.Default)
                    mode = AMTunerModeType.Default;
                else if (this.TVTuner_Mode == Resources.Resources.TV)
                    mode = AMTunerModeType.TV;
                else if (this.TVTuner_Mode == Resources.Resources.Radio)
                    mode = AMTunerModeType.FMRadio;
                else if (this.TVTuner_Mode == Resources.Resources.FMRadio)
                    mode = AMTunerModeType.AMRadio;
                else if (this.TVTuner_Mode == Resources.Resources.AutoSearch)
                    mode = AMTunerModeType.Dss;
                else
                    mode = AMTunerModeType.Default;

                // set mode if different from current value
                AMTunerModeType currentMode;
                tuner.get_Mode(out currentMode); // current mode
                if (currentMode != mode)
                {
                    tuner.put_Mode(mode);
                }

                if (tunerVideo != null)
                {
                    AnalogVideoStandard format;
                    tuner.get_TVFormat(out format);
                    // Both sides are compared as integers, so VFTVTunerVideoFormat and
                    // AnalogVideoStandard must share numbering. The current standard is read from
                    // the tuner, but the new one is written through the analog video decoder.
                    if ((int)format != (int)TVTuner_TVFormat)
                    {
                        tunerVideo.put_TVFormat((AnalogVideoStandard)TVTuner_TVFormat);
                    }
                }

                AMTunerSubChannel subChannel, subChannelAudio;

                // A TVTuner_Channel of -1 switches from channel tuning to frequency tuning, which
                // is attempted only when the tuner is in FMRadio mode.
                if (this.TVTuner_Channel != -1)
                {
                    tuner.get_Channel(out value, out subChannel, out subChannelAudio);
                    // The sub-channels are cached from the device before any change. The new
                    // channel is then set with default sub-channels, so these cached values
                    // describe the state before the write until ReadTunerState refreshes them.
                    this.primarySubChannel = (VFTVTunerSubChannel)subChannel;
                    this.audioSubChannel = (VFTVTunerSubChannel)subChannelAudio;

                    if (value != this.TVTuner_Channel)
                    {
                        hr = tuner.put_Channel(this.TVTuner_Channel, AMTunerSubChannel.Default, AMTunerSubChannel.Default);
                        if (hr != 0)
                        {
                            MessageBoxOnce(Resources.Resources.Unable_to_set_TV_tuner_channel);
                        }
                    }
                }
                else
                {
                    // The mode is read again because put_Mode above may have just changed it.
                    tuner.get_Mode(out currentMode); // current mode

                    if (currentMode != AMTunerModeType.FMRadio)
                    {
                        MessageBoxOnce(Resources.Resources.Set_FM_Radio_mode_first);
                    }
                    else
                    {
                        tuner.get_Channel(out value, out subChannel, out subChannelAudio);
                        this.primarySubChannel = (VFTVTunerSubChannel)subChannel;
                        this.audioSubChannel = (VFTVTunerSubChannel)subChannelAudio;

                        // TVTuner_Frequency is passed to put_Channel in place of a channel number.
                        // For example, in FMRadio mode with a current value that differs from
                        // TVTuner_Frequency, the frequency is written, and a nonzero HRESULT is
                        // reported.
                        if (value != this.TVTuner_Frequency)
                        {
                            hr = tuner.put_Channel(this.TVTuner_Frequency, AMTunerSubChannel.Default, AMTunerSubChannel.Default);
                            if (hr != 0)
                            {
                                MessageBoxOnce(Resources.Resources.Unable_to_set_TV_tuner_frequency);
                            }
                        }
                    }
                }
            }
            catch
            {
                // An exception stops the remaining steps, and any settings already written stay
                // applied to the device.
                MessageBoxOnce(Resources.Resources.Unable_to_apply_TV_tuner_parameters);
            }
            finally
            {
                // Only objects created in the idle case are released, on every path.
                // Interfaces from the capture source belong to the main graph and must stay alive.
                if (ownGraph)
                {
                    DSHelper.ReleaseCOM(tunerFilter);
                    DSHelper.ReleaseCOM(tuner);
                    DSHelper.ReleaseCOM(tunerAudio);
                    DSHelper.ReleaseCOM(tunerVideo);
                    DSHelper.ReleaseCOM(graph);
                    DSHelper.ReleaseCOM(builder);
                }
            }
        }

        /// <summary>
        ///  Reads available TV country codes for TV tuner.
        /// </summary>
        private void LoadCountryCodes()
        {
            // Fills countries by reference, and every country lookup in this file iterates that
            // list.
            DSHelper.TVTunerGetTVCountryCodes(ref this.countries);
        }

        [System.ComponentModel.Localizable(false)]
        private void LoadTvFormats()
        {
            // formatNames is cleared and refilled in a fixed order, so each name keeps the same
            // index on every call. When RegistrySearchOnly is set, the list is left as it was.
            if (!VideoCapture.RegistrySearchOnly)
            {
                try
                {
                    this.formatNames.Clear();

                    this.formatNames.Add(Resources.Resources.PAL_B);
                    this.formatNames.Add(Resources.Resources.PAL_D);
                    this.formatNames.Add(Resources.Resources.PAL_G);
                    this.formatNames.Add(Resources.Resources.PAL_H);
                    this.formatNames.Add(Resources.Resources.PAL_I);
                    this.formatNames.Add(Resources.Resources.PAL_M);
                    this.formatNames.Add(Resources.Resources.PAL_N);
                    this.formatNames.Add(Resources.Resources.NTSC_M);
                    this.formatNames.Add(Resources.Resources.NTSC_M_J);
                    this.formatNames.Add(Resources.Resources.NTSC_433);
                    this.formatNames.Add(Resources.Resources.SECAM_B);
                    this.formatNames.Add(Resources.Resources.SECAM_D);
                    this.formatNames.Add(Resources.Resources.SECAM_G);
                    this.formatNames.Add(Resources.Resources.SECAM_H);
                    this.formatNames.Add(Resources.Resources.SECAM_K);
                    this.formatNames.Add(Resources.Resources.SECAM_K1);
                    this.formatNames.Add(Resources.Resources.SECAM_L);
                    this.formatNames.Add(Resources.Resources.SECAM_L1);
                    this.formatNames.Add(Resources.Resources.PAL_60);
                    this.formatNames.Add(Resources.Resources.PAL_N_COMBO);
                }
                catch
                {
                    MessageBoxOnce(Resources.Resources.Unable_to_read_TV_formats);
                }
            }
        }

        /// <summary>
        /// Audio frequency last read from the tuner by ReadTunerState.
        /// </summary>
        private int tunerAudioFrequency;

        /// <summary>
        /// Overwrites the TVTuner_* properties and cached tuner fields with the device's current
        /// values, so a property change not yet applied is replaced by what the device reports.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private void ReadTunerState()
        {
            if (VideoCapture.RegistrySearchOnly)
            {
                return;
            }

            IAMTVTuner tuner = null;
            IBaseFilter tunerFilter = null;
            IFilterGraph2 graph = null;
            bool ownGraph = false;

            if (string.IsNullOrEmpty(this.TVTuner_Name))
            {
                return;
            }

            // While not running, the tuner filter is opened in a separate graph, as in
            // ApplyTunerSettingsCore. Here the tuner interface is taken straight from the filter,
            // not found through a builder.
            if (Status != VFVideoCaptureStatus.Running)
            {
                ownGraph = true;
                graph = (IFilterGraph2)new FilterGraph();
                tunerFilter = FilterGraphTools.AddFilterByName(graph, FilterCategory.AMKSTVTuner, this.TVTuner_Name);
                // If the filter does not expose IAMTVTuner, tuner stays null, and the check inside
                // try then returns while finally still releases the graph.
                tuner = tunerFilter as IAMTVTuner;
            }
            else
            {
                if (this.captureGraphBuilder == null || this.captureSource == null)
                {
                    return;
                }

                this.captureSource.GetTVTunerInterfaces(this.captureGraphBuilder, out tuner);
            }

            try
            {
                if (tuner == null)
                {
                    return;
                }

                tuner.get_VideoFrequency(out this.tunerVideoFrequency);
                tuner.get_AudioFrequency(out this.tunerAudioFrequency);

                // Cleared first, so it stays empty when the device's country code has no entry in
                // countries.
                this.TVTuner_Country = string.Empty;

                int countryCode;
                tuner.get_CountryCode(out countryCode);

                foreach (var item in this.countries)
                {
                    if (item.Code == countryCode)
                    {
                        this.TVTuner_Country = item.Name;
                        break;
                    }
                }

                int inputCount;
                tuner.get_NumInputConnections(out inputCount);

                AMTunerSubChannel subChannel, subChannelAudio;
                tuner.get_Channel(out this.activeChannel, out subChannel, out subChannelAudio);
                this.primarySubChannel = (VFTVTunerSubChannel)subChannel;
                this.audioSubChannel = (VFTVTunerSubChannel)subChannelAudio;

                int input;
                TunerInputType inputType;
                // The input type is read for the currently connected input, not for input 0 as
                // written in ApplyTunerSettingsCore.
                tuner.get_ConnectInput(out input);
                tuner.get_InputType(input, out inputType);
                if (inputType == TunerInputType.Cable)
                    this.TVTuner_InputType = Resources.Resources.Tuner;
                else
                    this.TVTuner_InputType = Resources.Resources.Antenna;

                tuner.ChannelMinMax(out this.minChannel, out this.maxChannel);

                AMTunerSignalStrength signal;
                tuner.SignalPresent(out signal);
                // Only SignalPresent counts as locked, and any other reported strength clears the
                // flag.
                this.signalLocked = signal == AMTunerSignalStrength.SignalPresent;

                // tunerModes is rebuilt from scratch on each read and lists the supported mode
                // names.
                this.tunerModes.Clear();

                AMTunerModeType modes;
                tuner.GetAvailableModes(out modes);

                // The available modes arrive as a set of flags, which are taken off from the
                // highest down by division and subtraction. For example, TV|FMRadio (3) adds Radio
                // and leaves 1, then adds TV and leaves 0, and that remainder then adds Default as
                // well.
                if ((int)modes / 8 > 0)
                {
                    this.tunerModes.Add(Resources.Resources.AutoSearch);
                    modes -= AMTunerModeType.Dss;
                }

                if ((int)modes / 4 > 0)
                {
                    this.tunerModes.Add(Resources.Resources.FMRadio);
                    modes -= AMTunerModeType.AMRadio;
                }

                if ((int)modes / 2 > 0)
                {
                    this.tunerModes.Add(Resources.Resources.Radio);
                    modes -= AMTunerModeType.FMRadio;
                }

                if ((int)modes > 0)
                {
                    this.tunerModes.Add(Resources.Resources.TV);
                    modes -= AMTunerModeType.TV;
                }

                if (modes == AMTunerModeType.Default)
                {
                    this.tunerModes.Add(Resources.Resources.Default);
                }

                AMTunerModeType currentMode;
                tuner.get_Mode(out currentMode);
                // A mode outside these cases leaves TVTuner_Mode unchanged.
                switch (currentMode)
                {
                    case AMTunerModeType.TV:
                        this.TVTuner_Mode = Resources.Resources.TV;
                        break;

                    case AMTunerModeType.FMRadio:
                        this.TVTuner_Mode = Resources.Resources.Radio;
                        break;

                    case AMTunerModeType.AMRadio:
                        this.TVTuner_Mode = Resources.Resources.FMRadio;
                        break;

                    case AMTunerModeType.Dss:
                        this.TVTuner_Mode = Resources.Resources.AutoSearch;
                        break;

                    case AMTunerModeType.Default:
                        this.TVTuner_Mode = Resources.Resources.Default;
                        break;
                }

                AnalogVideoStandard format;
                tuner.get_TVFormat(out format);
                // The cast relies on the two enums sharing numeric values, as the comparison in
                // ApplyTunerSettingsCore does.
                this.TVTuner_TVFormat = (VFTVTunerVideoFormat)format;
            }
            catch
            {
                MessageBoxOnce(Resources.Resources.Unable_to_read_TV_tuner_information);
            }
            finally
            {
                // Only the separate graph's objects are released, on every path. Interfaces from
                // the capture source stay with the main graph.
                if (ownGraph)
                {
                    DSHelper.ReleaseCOM(tuner);
                    DSHelper.ReleaseCOM(tunerFilter);
                    DSHelper.ReleaseCOM(graph);
                }
            }
        }

        /// <summary>
        /// Applies the TV tuner settings.
        /// </summary>
        public void TVTuner_Apply()
        {
            // Exceptions are swallowed here, so callers never see a failure. Only the message
            // boxes raised inside report problems. The tuner's state is read back afterwards.
            try
            {
                ApplyTunerSettingsCore();
                ReadTunerState();
            }
            catch
            {
            }
        }

        /// <summary>
        ///  Gets the list of TV tuner countries codes.
        /// </summary>
        /// <returns>Countries</returns>
        public List<string> TVTuner_Countries()
        {
            // A new list of names is returned in the order of countries, so callers can change it
            // without affecting the stored list.
            var retVal = new List<string>();

            foreach (var country in this.countries)
            {
                retVal.Add(country.Name);
            }

            return retVal;
        }
    }
}
