// Stands in for the machine's capture hardware and its WDM/VfW drivers: a fixed virtual device set (two video capture
// devices, one with crossbar, TV tuner and TV audio; a DV camcorder; two audio capture devices with input mixers; BDA
// source and receiver). Settings are kept and reported back; the sources push synthetic samples while running.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using DirectShowLib.StandIn;

namespace DirectShowLib
{
    internal static class PropertyPages
    {
        public static int Get(out DsCAUUID pages, params Guid[] ids)
        {
            pages = new DsCAUUID { cElems = ids.Length, pElems = Marshal.AllocCoTaskMem(16 * Math.Max(1, ids.Length)) };
            for (int i = 0; i < ids.Length; i++)
            {
                Marshal.Copy(ids[i].ToByteArray(), 0, pages.pElems + i * 16, 16);
            }

            return 0;
        }
    }

    public abstract class VideoCaptureDevice : SourceStandIn, IAMVideoProcAmp, IAMDroppedFrames, ISpecifyPropertyPages
    {
        private class Setting
        {
            public int Min, Max, Step, Default, Value, Flags, Caps;
        }

        private readonly Dictionary<VideoProcAmpProperty, Setting> procAmp = new Dictionary<VideoProcAmpProperty, Setting>
        {
            { VideoProcAmpProperty.Brightness, new Setting { Min = -64, Max = 64, Step = 1, Default = 0, Caps = 2 } },
            { VideoProcAmpProperty.Contrast, new Setting { Min = 0, Max = 100, Step = 1, Default = 50, Caps = 2 } },
            { VideoProcAmpProperty.Hue, new Setting { Min = -180, Max = 180, Step = 1, Default = 0, Caps = 2 } },
            { VideoProcAmpProperty.Saturation, new Setting { Min = 0, Max = 200, Step = 1, Default = 100, Caps = 2 } },
            { VideoProcAmpProperty.Sharpness, new Setting { Min = 0, Max = 10, Step = 1, Default = 5, Caps = 2 } },
            { VideoProcAmpProperty.Gamma, new Setting { Min = 72, Max = 500, Step = 1, Default = 100, Caps = 2 } },
            { VideoProcAmpProperty.WhiteBalance, new Setting { Min = 2800, Max = 6500, Step = 10, Default = 4600, Caps = 3, Flags = 1 } },
            { VideoProcAmpProperty.BacklightCompensation, new Setting { Min = 0, Max = 2, Step = 1, Default = 1, Caps = 2 } },
            { VideoProcAmpProperty.Gain, new Setting { Min = 0, Max = 100, Step = 1, Default = 0, Caps = 2 } }
        };

        protected VideoCaptureDevice(string name, int defaultWidth, int defaultHeight, long minInterval, long maxInterval, Guid[] subTypes, Size[] sizes, bool preview)
            : base(name)
        {
            foreach (var s in procAmp.Values)
            {
                s.Value = s.Default;
            }

            CapturePin = AddOutputPin("Capture", null);
            CapturePin.Category = PinCategory.Capture;
            FillFormats(CapturePin, defaultWidth, defaultHeight, minInterval, maxInterval, subTypes, sizes);
            if (preview)
            {
                PreviewPin = AddOutputPin("Preview", null);
                PreviewPin.Category = PinCategory.Preview;
                FillFormats(PreviewPin, defaultWidth, defaultHeight, minInterval, maxInterval, subTypes, sizes);
            }
        }

        public StandInPin CapturePin { get; }

        public StandInPin PreviewPin { get; }

        private static void FillFormats(StandInPin pin, int w0, int h0, long minInterval, long maxInterval, Guid[] subTypes, Size[] sizes)
        {
            var list = subTypes.SelectMany(s => sizes.Select(z => new { s, z }))
                .OrderBy(x => x.z.Width == w0 && x.z.Height == h0 ? 0 : 1).ToList();
            foreach (var x in list)
            {
                int bpp = x.s == MediaSubType.RGB32 ? 32 : x.s == MediaSubType.RGB24 || x.s == MediaSubType.MJPG ? 24 : 16;
                pin.MediaTypes.Add(Formats.Video(x.s, x.z.Width, x.z.Height, bpp, minInterval));
                int bits = Formats.ImageSize(x.s, x.z.Width, x.z.Height, bpp) * 8;
                pin.Caps.Add(new VideoStreamConfigCaps
                {
                    guid = FormatType.VideoInfo, VideoStandard = AnalogVideoStandard.None, InputSize = x.z, MinCroppingSize = x.z,
                    MaxCroppingSize = x.z, CropGranularityX = 1, CropGranularityY = 1, CropAlignX = 1, CropAlignY = 1,
                    MinOutputSize = x.z, MaxOutputSize = x.z, OutputGranularityX = 1, OutputGranularityY = 1,
                    MinFrameInterval = minInterval, MaxFrameInterval = maxInterval,
                    MinBitsPerSecond = (int)Math.Min(int.MaxValue, bits * (10000000L / maxInterval)),
                    MaxBitsPerSecond = (int)Math.Min(int.MaxValue, bits * (10000000L / minInterval))
                });
            }
        }

        public int GetRange(VideoProcAmpProperty Property, out int pMin, out int pMax, out int pSteppingDelta, out int pDefault, out VideoProcAmpFlags pCapsFlags)
        {
            pMin = pMax = pSteppingDelta = pDefault = 0;
            pCapsFlags = VideoProcAmpFlags.None;
            if (!procAmp.TryGetValue(Property, out var s))
            {
                return unchecked((int)0x80070490);
            }

            pMin = s.Min;
            pMax = s.Max;
            pSteppingDelta = s.Step;
            pDefault = s.Default;
            pCapsFlags = (VideoProcAmpFlags)s.Caps;
            return 0;
        }

        public int Set(VideoProcAmpProperty Property, int lValue, VideoProcAmpFlags Flags)
        {
            bool auto = (Flags & VideoProcAmpFlags.Auto) != 0;
            if (!procAmp.TryGetValue(Property, out var s))
            {
                return unchecked((int)0x80070490);
            }

            if (auto ? (s.Caps & 1) == 0 : lValue < s.Min || lValue > s.Max)
            {
                return HResult.E_INVALIDARG;
            }

            if (!auto)
            {
                s.Value = lValue;
            }

            s.Flags = (int)Flags;
            return 0;
        }

        public int Get(VideoProcAmpProperty Property, out int lValue, out VideoProcAmpFlags Flags)
        {
            lValue = 0;
            Flags = VideoProcAmpFlags.None;
            if (!procAmp.TryGetValue(Property, out var s))
            {
                return unchecked((int)0x80070490);
            }

            lValue = s.Value;
            Flags = (VideoProcAmpFlags)(s.Flags == 0 ? 2 : s.Flags);
            return 0;
        }

        public int GetPages(out DsCAUUID pPages) => PropertyPages.Get(out pPages, new Guid("71f96464-78f3-11d0-a18c-00a0c9118956"), new Guid("71f96465-78f3-11d0-a18c-00a0c9118956"));
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a01")]
    [StandInFilter("Virtual Camera 1", Cat.VideoInput)]
    public class VirtualCamera1 : VideoCaptureDevice
    {
        public VirtualCamera1() : base(
            "Virtual Camera 1", 640, 480, 333333, 2000000,
            new[] { MediaSubType.RGB24, MediaSubType.YUY2, MediaSubType.MJPG },
            new[] { new Size(320, 240), new Size(640, 480), new Size(1280, 720), new Size(1920, 1080) }, false)
        {
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a02")]
    [StandInFilter("Virtual Camera 2", Cat.VideoInput)]
    public class VirtualCamera2 : VideoCaptureDevice, IAMAnalogVideoDecoder, IUpstreamProvider
    {
        private readonly StandInPin analogIn;

        public VirtualCamera2() : base(
            "Virtual Camera 2", 720, 576, 333333, 1000000,
            new[] { MediaSubType.RGB24, MediaSubType.RGB32, MediaSubType.YUY2 },
            new[] { new Size(320, 240), new Size(640, 480), new Size(720, 576) }, true)
        {
            analogIn = AddInputPin("Analog Video In", MediaType.AnalogVideo);
            analogIn.Category = PinCategory.AnalogVideoIn;
        }

        public void AddUpstream(IFilterGraph2 graph)
        {
            if (analogIn.IsConnected || Graph == null)
            {
                return;
            }

            var crossbar = new VirtualCrossbar();
            var tuner = new VirtualTVTuner();
            var audio = new VirtualTVAudio();
            graph.AddFilter(crossbar, crossbar.Name);
            graph.AddFilter(tuner, tuner.Name);
            graph.AddFilter(audio, audio.Name);
            graph.ConnectDirect(crossbar.Outputs.First(), analogIn, null);
            graph.ConnectDirect(tuner.Outputs.First(), crossbar.Inputs.First(), null);
            graph.ConnectDirect(tuner.Outputs.Last(), audio.Inputs.First(), null);
            graph.ConnectDirect(audio.Outputs.First(), crossbar.Inputs.ElementAt(3), null);
        }

        public int put_TVFormat(AnalogVideoStandard lAnalogVideoStandard)
        {
            if ((lAnalogVideoStandard & VirtualTVTuner.Standards) == 0)
            {
                return HResult.E_INVALIDARG;
            }

            VirtualTVTuner.Standard = lAnalogVideoStandard;
            return 0;
        }

        public int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard)
        {
            plAnalogVideoStandard = VirtualTVTuner.Standard;
            return 0;
        }

        public int get_HorizontalLocked(out bool plLocked)
        {
            // Lock follows only the shared crossbar route and tuner state. Any input other than
            // the tuner reports locked, and the tuner input is locked only when Signal holds,
            // unlike a real decoder, which reports the incoming signal.
            plLocked = !VirtualCrossbar.VideoFromTuner || VirtualTVTuner.Signal;
            return 0;
        }
    }

    // The routes, like the tuner's settings below, are the card's: every filter instance shares them.
    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a03")]
    [StandInFilter("Virtual Crossbar", Cat.Crossbar)]
    public class VirtualCrossbar : StandInFilter, IAMCrossbar
    {
        private static readonly PhysicalConnectorType[] InputTypes =
        {
            PhysicalConnectorType.Video_Tuner, PhysicalConnectorType.Video_Composite, PhysicalConnectorType.Video_SVideo,
            PhysicalConnectorType.Audio_Tuner, PhysicalConnectorType.Audio_Line
        };

        private static readonly int[] InputRelated = { 3, 4, 4, 0, 1 };
        private static readonly PhysicalConnectorType[] OutputTypes = { PhysicalConnectorType.Video_VideoDecoder, PhysicalConnectorType.Audio_AudioDecoder };
        private static readonly int[] routes = { 0, 3 };

        public VirtualCrossbar() : base("Virtual Crossbar")
        {
            for (int i = 0; i < InputTypes.Length; i++)
            {
                bool video = (int)InputTypes[i] < 0x1000;
                AddInputPin($"{i}: {InputTypes[i].ToString().Replace('_', ' ')} In", video ? MediaType.AnalogVideo : MediaType.AnalogAudio);
            }

            AddOutputPin("0: Video Decoder Out", Formats.Of(MediaType.AnalogVideo, MediaSubType.None));
            AddOutputPin("1: Audio Decoder Out", Formats.Of(MediaType.AnalogAudio, MediaSubType.None));
        }

        private static bool IsVideo(PhysicalConnectorType t) => (int)t < 0x1000;

        // Whether the video decoder output is routed to the tuner input.
        internal static bool VideoFromTuner => routes[0] == 0;

        public int get_PinCounts(out int OutputPinCount, out int InputPinCount)
        {
            OutputPinCount = OutputTypes.Length;
            InputPinCount = InputTypes.Length;
            return 0;
        }

        public int CanRoute(int OutputPinIndex, int InputPinIndex)
        {
            if (OutputPinIndex < 0 || OutputPinIndex >= OutputTypes.Length || InputPinIndex < -1 || InputPinIndex >= InputTypes.Length)
            {
                return HResult.E_INVALIDARG;
            }

            return InputPinIndex == -1 || IsVideo(OutputTypes[OutputPinIndex]) == IsVideo(InputTypes[InputPinIndex]) ? 0 : 1;
        }

        public int Route(int OutputPinIndex, int InputPinIndex)
        {
            int hr = CanRoute(OutputPinIndex, InputPinIndex);
            if (hr != 0)
            {
                return hr < 0 ? hr : HResult.E_INVALIDARG;
            }

            routes[OutputPinIndex] = InputPinIndex;
            return 0;
        }

        public int Connect(int OutputPinIndex, int InputPinIndex) => Route(OutputPinIndex, InputPinIndex);

        public int get_IsRoutedTo(int OutputPinIndex, out int InputPinIndex)
        {
            InputPinIndex = -1;
            if (OutputPinIndex < 0 || OutputPinIndex >= OutputTypes.Length)
            {
                return HResult.E_INVALIDARG;
            }

            InputPinIndex = routes[OutputPinIndex];
            return 0;
        }

        public int get_CrossbarPinInfo(bool IsInputPin, int PinIndex, out int PinIndexRelated, out PhysicalConnectorType PhysicalType)
        {
            var types = IsInputPin ? InputTypes : OutputTypes;
            PinIndexRelated = -1;
            PhysicalType = 0;
            if (PinIndex < 0 || PinIndex >= types.Length)
            {
                return HResult.E_INVALIDARG;
            }

            PhysicalType = types[PinIndex];
            PinIndexRelated = IsInputPin ? InputRelated[PinIndex] : 1 - PinIndex;
            return 0;
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a04")]
    [StandInFilter("Virtual TV Tuner", Cat.TVTuner)]
    public class VirtualTVTuner : StandInFilter, IAMTVTuner
    {
        public const AnalogVideoStandard Standards = AnalogVideoStandard.NTSC_M | AnalogVideoStandard.PAL_B | AnalogVideoStandard.PAL_D
            | AnalogVideoStandard.PAL_G | AnalogVideoStandard.PAL_I | AnalogVideoStandard.SECAM_D | AnalogVideoStandard.SECAM_K | AnalogVideoStandard.SECAM_L;

        private static readonly int[] SignalChannels = { 3, 4, 8, 12, 21, 33, 45 };
        private static readonly TunerInputType[] inputTypes = { TunerInputType.Cable, TunerInputType.Antenna };
        private static int country = 1, channel = 4, fmFrequency = 100000000;
        private static AMTunerModeType mode = AMTunerModeType.TV;

        // The card's analog video standard, also set through the capture filter's video decoder.
        internal static AnalogVideoStandard Standard = AnalogVideoStandard.PAL_B;

        public VirtualTVTuner() : base("Virtual TV Tuner")
        {
            AddOutputPin("Analog Video", Formats.Of(MediaType.AnalogVideo, MediaSubType.None));
            AddOutputPin("Analog Audio", Formats.Of(MediaType.AnalogAudio, MediaSubType.None));
        }

        public int put_Channel(int lChannel, AMTunerSubChannel lVideoSubChannel, AMTunerSubChannel lAudioSubChannel)
        {
            ChannelMinMax(out var min, out var max);
            if (lChannel < min || lChannel > max)
            {
                return HResult.E_INVALIDARG;
            }

            if (mode == AMTunerModeType.TV)
            {
                channel = lChannel;
            }
            else
            {
                fmFrequency = lChannel;
            }

            return 0;
        }

        public int get_Channel(out int plChannel, out AMTunerSubChannel plVideoSubChannel, out AMTunerSubChannel plAudioSubChannel)
        {
            plChannel = mode == AMTunerModeType.TV ? channel : fmFrequency;
            plVideoSubChannel = plAudioSubChannel = AMTunerSubChannel.Default;
            return 0;
        }

        public int ChannelMinMax(out int lChannelMin, out int lChannelMax)
        {
            bool tv = mode == AMTunerModeType.TV;
            // The range follows inputTypes[0] only, since get_ConnectInput always reports input 0.
            // Cable gives 1 to 125, antenna 2 to 69, and FM 87500000 to 108000000 Hz, whatever the
            // country code, unlike a real tuner, whose range follows the country's channel table.
            lChannelMin = tv ? (inputTypes[0] == TunerInputType.Cable ? 1 : 2) : 87500000;
            lChannelMax = tv ? (inputTypes[0] == TunerInputType.Cable ? 125 : 69) : 108000000;
            return 0;
        }

        public int put_CountryCode(int lCountryCode)
        {
            country = lCountryCode;
            // Any code is accepted and only picks the shared video standard: 1 and 81 give NTSC_M,
            // 33 and 7 give SECAM_L, and every other code gives PAL_B. No per-country channel
            // table is loaded.
            Standard = country == 1 || country == 81 ? AnalogVideoStandard.NTSC_M : country == 33 || country == 7 ? AnalogVideoStandard.SECAM_L : AnalogVideoStandard.PAL_B;
            return 0;
        }

        public int get_CountryCode(out int plCountryCode)
        {
            plCountryCode = country;
            return 0;
        }

        // Whether a station is on the current channel (TV) or frequency (FM).
        internal static bool Signal => mode == AMTunerModeType.TV ? SignalChannels.Contains(channel) : fmFrequency % 1000000 == 0;

        public int SignalPresent(out AMTunerSignalStrength plSignalStrength)
        {
            // Strength comes from Signal, which is a fixed list of TV channels or, in FM mode,
            // whole megahertz: 100000000 Hz has a station, 100500000 Hz none. Real hardware
            // measures the signal.
            plSignalStrength = Signal ? AMTunerSignalStrength.SignalPresent : AMTunerSignalStrength.NoSignal;
            return 0;
        }

        public int put_Mode(AMTunerModeType lMode)
        {
            if (lMode != AMTunerModeType.TV && lMode != AMTunerModeType.FMRadio)
            {
                return HResult.E_INVALIDARG;
            }

            mode = lMode;
            return 0;
        }

        public int get_Mode(out AMTunerModeType plMode)
        {
            plMode = mode;
            return 0;
        }

        public int GetAvailableModes(out AMTunerModeType plModes)
        {
            plModes = AMTunerModeType.TV | AMTunerModeType.FMRadio;
            return 0;
        }

        public int get_TVFormat(out AnalogVideoStandard plAnalogVideoStandard)
        {
            plAnalogVideoStandard = Standard;
            return 0;
        }

        public int get_NumInputConnections(out int plNumInputConnections)
        {
            plNumInputConnections = inputTypes.Length;
            return 0;
        }

        public int put_InputType(int lIndex, TunerInputType InputType)
        {
            if (lIndex < 0 || lIndex >= inputTypes.Length)
            {
                return HResult.E_INVALIDARG;
            }

            inputTypes[lIndex] = InputType;
            return 0;
        }

        public int get_InputType(int lIndex, out TunerInputType pInputType)
        {
            pInputType = TunerInputType.Cable;
            if (lIndex < 0 || lIndex >= inputTypes.Length)
            {
                return HResult.E_INVALIDARG;
            }

            pInputType = inputTypes[lIndex];
            return 0;
        }

        public int get_ConnectInput(out int plIndex)
        {
            plIndex = 0;
            return 0;
        }

        public int get_VideoFrequency(out int lFreq)
        {
            // One 6 MHz raster from 55.25 MHz serves every country and input. Channel 4 gives
            // 55250000 + 2 × 6000000 = 67250000 Hz, with sound 4500000 Hz above at 71750000 Hz. A
            // real tuner looks channels up in per-country frequency tables.
            lFreq = mode == AMTunerModeType.TV ? 55250000 + (channel - 2) * 6000000 : 0;
            return 0;
        }

        public int get_AudioFrequency(out int lFreq)
        {
            lFreq = mode == AMTunerModeType.TV ? 55250000 + (channel - 2) * 6000000 + 4500000 : fmFrequency;
            return 0;
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a05")]
    [StandInFilter("Virtual TV Audio", Cat.TVAudio)]
    public class VirtualTVAudio : StandInFilter, IAMTVAudio
    {
        public VirtualTVAudio() : base("Virtual TV Audio")
        {
            AddInputPin("TVAudio In", MediaType.AnalogAudio);
            AddOutputPin("TVAudio Out", Formats.Of(MediaType.AnalogAudio, MediaSubType.None));
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a06")]
    [StandInFilter("Virtual DV Camcorder", Cat.VideoInput)]
    public class VirtualDVCamcorder : SourceStandIn, IAMExtTransport, IAMDroppedFrames
    {
        private ExtTransportModes mode = ExtTransportModes.ETM_STOP;

        public VirtualDVCamcorder() : base("Virtual DV Camcorder")
        {
            var pin = AddOutputPin("DV A/V Out", new AMMediaType
            {
                majorType = MediaType.Interleaved, subType = MediaSubType.DVSD, formatType = FormatType.DvInfo, fixedSizeSamples = true, sampleSize = 144000
            });
            Formats.SetFormat(pin.MediaTypes[0], new DVInfo());
            pin.Category = PinCategory.Capture;
            AddOutputPin("DV Vid Out", Formats.Video(MediaSubType.DVSD, 720, 576, 24, 400000)).Category = PinCategory.Preview;
        }

        protected override long Period(StandInPin pin) => 400000;

        public int put_Mode(ExtTransportModes Mode)
        {
            if (!Enum.IsDefined(typeof(ExtTransportModes), Mode))
            {
                return HResult.E_INVALIDARG;
            }

            // Any defined mode is stored and read back by get_Mode, and nothing else in this class
            // uses it. A real camcorder moves its tape on these commands.
            mode = Mode;
            return 0;
        }

        public int get_Mode(out ExtTransportModes pMode)
        {
            pMode = mode;
            return 0;
        }
    }

    public class AudioMixerPin : StandInPin, IAMAudioInputMixer
    {
        public AudioMixerPin(StandInFilter filter, string name) : base(filter, name, PinDirection.Input)
        {
            AcceptedMajorTypes.Add(MediaType.AnalogAudio);
        }

        public double MixLevel { get; private set; } = 1;

        public bool AutoGain { get; private set; }

        public int put_MixLevel(double Level)
        {
            if (Level == -1)
            {
                AutoGain = true;
                return 0;
            }

            if (Level < 0 || Level > 1)
            {
                return HResult.E_INVALIDARG;
            }

            AutoGain = false;
            MixLevel = Level;
            return 0;
        }
    }

    public abstract class AudioCaptureDevice : SourceStandIn, IAMAudioInputMixer, ISpecifyPropertyPages
    {
        private readonly AudioMixerPin master;

        protected AudioCaptureDevice(string name, params string[] inputs) : base(name)
        {
            CapturePin = AddOutputPin("Capture", null);
            CapturePin.Category = PinCategory.Capture;
            foreach (var f in new[] { (44100, 2, 16), (48000, 2, 16), (22050, 2, 16), (44100, 1, 16), (11025, 1, 8) })
            {
                CapturePin.MediaTypes.Add(Formats.Audio(f.Item1, f.Item2, f.Item3));
                CapturePin.Caps.Add(new AudioStreamConfigCaps
                {
                    guid = MediaType.Audio, MinimumChannels = 1, MaximumChannels = 2, ChannelsGranularity = 1, MinimumBitsPerSample = 8,
                    MaximumBitsPerSample = 16, BitsPerSampleGranularity = 8, MinimumSampleFrequency = 11025, MaximumSampleFrequency = 48000,
                    SampleFrequencyGranularity = 1
                });
            }

            foreach (var input in inputs)
            {
                AddPin(new AudioMixerPin(this, input));
            }

            master = new AudioMixerPin(this, "Master");
        }

        public StandInPin CapturePin { get; }

        protected override long Period(StandInPin pin) => 1000000;

        protected override MediaSample CreateSample(StandInPin pin, long index, long start, long period)
        {
            var sample = base.CreateSample(pin, index, start, period);
            var wf = Formats.GetWaveFormat(pin.ConnectedType);
            // Automatic gain counts as full level, and only 16-bit samples are scaled, so an 8-bit
            // format ignores the level. At level 0.5 a sample of 1000 becomes 500. A real device
            // applies gain in its hardware mixer.
            double level = master.AutoGain ? 1 : master.MixLevel;
            if (wf != null && wf.wBitsPerSample == 16 && level < 1)
            {
                for (int i = 0; i + 1 < sample.Length; i += 2)
                {
                    short v = (short)(BitConverter.ToInt16(sample.Buffer, i) * level);
                    sample.Buffer[i] = (byte)v;
                    sample.Buffer[i + 1] = (byte)(v >> 8);
                }
            }

            return sample;
        }

        public int put_MixLevel(double Level) => master.put_MixLevel(Level);

        public int GetPages(out DsCAUUID pPages) => PropertyPages.Get(out pPages, new Guid("71f96462-78f3-11d0-a18c-00a0c9118956"));
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a07")]
    [StandInFilter("Virtual Audio Capture 1", Cat.AudioInput)]
    public class VirtualAudioCapture1 : AudioCaptureDevice
    {
        public VirtualAudioCapture1() : base("Virtual Audio Capture 1", "Microphone", "Line In", "CD Audio")
        {
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a08")]
    [StandInFilter("Virtual Audio Capture 2", Cat.AudioInput)]
    public class VirtualAudioCapture2 : AudioCaptureDevice
    {
        public VirtualAudioCapture2() : base("Virtual Audio Capture 2", "Line In", "Stereo Mix")
        {
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a09")]
    [StandInFilter("Virtual BDA DVB-T Tuner", Cat.BdaSource)]
    public class VirtualBdaTuner : StandInFilter
    {
        public VirtualBdaTuner() : this("Virtual BDA DVB-T Tuner")
        {
        }

        protected VirtualBdaTuner(string name) : base(name)
        {
            AddInputPin("Input0", new Guid("71985f41-1ca1-11d3-9cc8-00c04f7971e0"));
            AddOutputPin("MPEG2 Transport", Formats.Stream(MediaSubType.MPEG2_TRANSPORT));
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a0a")]
    [StandInFilter("Virtual BDA DVB-S Tuner", Cat.BdaSource)]
    public class VirtualBdaSatelliteTuner : VirtualBdaTuner
    {
        public VirtualBdaSatelliteTuner() : base("Virtual BDA DVB-S Tuner")
        {
        }
    }

    [Guid("2f1e0b7a-3c5d-4e6f-8a9b-0c1d2e3f4a0b")]
    [StandInFilter("Virtual BDA Digital Capture", Cat.BdaReceiver)]
    public class VirtualBdaReceiver : TransformStandIn
    {
        public VirtualBdaReceiver() : base("Virtual BDA Digital Capture", MediaType.Stream)
        {
        }
    }
}
