/*
 * Creates a video capture device filter and builds the helpers around it. CreateDevice finds the
 * device by path or name and caches the result per name and path. It then picks the capture pin,
 * works out whether the device is DV, HDV or MPEG, reads the current frame size and finds a TV
 * tuner name. The other entry points call it first, so they work in any order. Formats_Fill and
 * SetVideoFormat read the capture pin's stream capabilities. FindVideoOutputPin and
 * GetCompressorOutPin insert DV, MPEG or encoder filters as needed. Clear removes every added and
 * upstream filter before releasing the device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSVideoCaptureSource : DSBaseFilter
    {
        public static readonly Guid LookUpstreamOnly = new Guid("AC798BE0-98E3-11D1-B3F1-00AA003761C5");

        public static readonly Guid CLSID_DVSplitter = new Guid("4EB31670-9FC6-11CF-AF6E-00AA00B67A42");

        public static readonly Guid CLSID_DVVideoDecoder = new Guid("B1B77C00-C3E4-11CF-AF79-00AA00B67A42");

        /// <summary>
        /// Filters this class added to the graph: DV splitter and decoder, MPEG decoder, encoder.
        /// Clear removes and releases each one.
        /// </summary>
        private readonly List<IBaseFilter> extraFilters = new List<IBaseFilter>();

        /// <summary>
        /// Capture graph builder reused by FindUpstream. builderGraph records the graph it was
        /// attached to, so a new builder is made when a different graph comes in.
        /// </summary>
        private ICaptureGraphBuilder2 builder;

        private IFilterGraph2 builderGraph;

        private IPin capturePin;

        private IPin audioPin;

        private IPin compressorPin;

        private VFDeviceType deviceType;

        /// <summary>
        /// Name and DevicePath of the device the current filter was made for, joined by a bar;
        /// CreateDevice compares it to avoid recreating the same device.
        /// </summary>
        private string createdFor;

        public string Device
        {
            get => Name;
            set => Name = value;
        }

        public string DevicePath { get; set; }

        public List<DSDeviceProfile> DevicesProfiles { get; set; } = new List<DSDeviceProfile>();

        public bool TempMode { get; set; }

        public bool VideoCaptureMode { get; set; }

        public bool DirectStreamDV { get; set; }

        public bool DirectStreamMPEG { get; set; }

        public string OutputFilename { get; set; }

        public string Filename
        {
            get => OutputFilename;
            set => OutputFilename = value;
        }

        public string VideoFile
        {
            get => OutputFilename;
            set => OutputFilename = value;
        }

        public VFDVVideoResolution DV_Decoder_Video_Resolution { get; set; }

        public VFDVVideoResolution DV_Decoder_Resolution
        {
            get => DV_Decoder_Video_Resolution;
            set => DV_Decoder_Video_Resolution = value;
        }

        public VFDVVideoResolution DVDecVideoRes
        {
            get => DV_Decoder_Video_Resolution;
            set => DV_Decoder_Video_Resolution = value;
        }

        public string VideoCapturePreferInternalMPEGEncoderName { get; set; }

        public string InternalMPEGEncoder
        {
            get => VideoCapturePreferInternalMPEGEncoderName;
            set => VideoCapturePreferInternalMPEGEncoderName = value;
        }

        public string MPEGAudioDecoder { get; set; }

        public string MPEGVideoDecoder { get; set; }

        public string AudioDevice { get; set; }

        public string CrossbarVideoInput { get; set; }

        public bool PlayAudioWhileRecord { get; set; }

        public bool AddDVDecoder { get; set; } = true;

        public bool AddMSDVDecoder { get; set; }

        public List<string> VideoFormats { get; } = new List<string>();

        public List<string> VideoFrameRates { get; } = new List<string>();

        public List<string> AudioFormats { get; } = new List<string>();

        public string TVTuner { get; private set; } = string.Empty;

        public bool DVAvailable { get; private set; }

        public int VideoInWidth { get; private set; }

        public int VideoInHeight { get; private set; }

        public IPin dsVideoOutputPin { get; private set; }

        public IPin dsOutputPin => dsVideoOutputPin;

        public IPin AudioOutPin => audioPin;

        public DSBaseFilter dsVideoIn => this;

        public VFDeviceType DeviceType => deviceType;

        /// <summary>
        /// The first profile whose CaptureDevice or Name equals this device's Name, or null when
        /// none does.
        /// </summary>
        private DSDeviceProfile Profile => DevicesProfiles?.Find(p => p != null && (p.CaptureDevice == Name || p.Name == Name));

        private void UseBuilder(ICaptureGraphBuilder2 captureBuilder, IFilterGraph2 graph)
        {
            // A null builder leaves the cached one in place.
            if (captureBuilder != null)
            {
                builder = captureBuilder;
                builderGraph = graph;
            }
        }

        private ICaptureGraphBuilder2 Builder(IFilterGraph2 graph)
        {
            // A new builder is made when none exists or the graph changed; with a null graph,
            // whatever builder is cached is returned.
            if ((builder == null || builderGraph != graph) && graph != null)
            {
                builder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
                builder?.SetFiltergraph(graph);
                builderGraph = graph;
            }

            return builder;
        }

        private object FindUpstream(Guid iid)
        {
            object result = null;
            ICaptureGraphBuilder2 b = Builder(Graph);
            // Any failing HRESULT from the search becomes null.
            if (b != null && Filter != null && b.FindInterface(LookUpstreamOnly, null, Filter, iid, out result) != 0)
            {
                result = null;
            }

            return result;
        }

        public void CreateDevice(IFilterGraph2 graph)
        {
            // The same filter, graph and device key means the device is already in place, so
            // repeated calls from other entry points do nothing.
            if (Filter != null && Graph == graph && createdFor == Name + "|" + DevicePath)
            {
                return;
            }

            // Clear releases the previous device and all helper filters before another one is
            // created.
            Clear();
            Graph = graph;
            createdFor = Name + "|" + DevicePath;
            // A device whose path equals DevicePath is preferred; when there is none, or
            // DevicePath is empty, the lookup falls back to the name.
            DsDevice device = (string.IsNullOrEmpty(DevicePath) ? null : Array.Find(DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice) ?? new DsDevice[0], d => d.DevicePath == DevicePath))
                ?? DSHelper.FindDevice(FilterCategory.VideoInputDevice, Name);
            Filter = DSHelper.CreateDeviceFilter(graph, device, Name);
            if (Filter == null)
            {
                RaiseError("Unable to create video capture device " + Name);
                return;
            }

            // The capture-category pin is preferred, then the first output pin carrying video,
            // interleaved or stream data, in that order.
            capturePin = DSHelper.GetPinByCategory(Filter, PinDirection.Output, PinCategory.Capture) ?? FindPin(MediaType.Video) ?? FindPin(MediaType.Interleaved) ?? FindPin(MediaType.Stream);
            DetectDeviceType();
            ReadCurrentSize();
            TVTuner = Profile?.TVTuner ?? string.Empty;
            // A tuner name from the profile wins; otherwise an upstream filter exposing IAMTVTuner
            // supplies its name.
            if (string.IsNullOrEmpty(TVTuner) && FindUpstream(typeof(IAMTVTuner).GUID) is IBaseFilter tuner)
            {
                TVTuner = FilterGraphTools.GetFilterName(tuner) ?? string.Empty;
            }

            // TempMode fills the format and frame rate lists right away.
            if (TempMode)
            {
                Formats_Fill(graph);
            }
        }

        private IPin FindPin(Guid majorType)
        {
            return DSHelper.GetPins(Filter, PinDirection.Output).Find(p => DSHelper.PinHasMajorType(p, majorType));
        }

        private void DetectDeviceType()
        {
            // Reset to the enum's zero value, so a device with no recognised type does not keep
            // one from an earlier device.
            deviceType = 0;
            string profileType = Profile?.DeviceType;
            // A device type named in the profile, matched ignoring case, overrides detection from
            // media types.
            if (!string.IsNullOrEmpty(profileType) && Enum.TryParse(profileType, true, out VFDeviceType parsed))
            {
                deviceType = parsed;
                return;
            }

            using (var types = new VFEnumMediaType())
            {
                types.AcquirePinTypes(capturePin);
                for (int i = 0; i < types.Count; i++)
                {
                    Guid sub = types.Items(i).subType;
                    // Every media type is checked and later matches overwrite earlier ones, so the
                    // last recognised type decides: a pin listing a DV subtype and then MPEG2
                    // video ends up MPEG.
                    if (types.Items(i).majorType == MediaType.Interleaved || sub == MediaSubType.DVSD || sub == MediaSubType.dvsl || sub == MediaSubType.dvhd || sub == MediaSubType.dv25 || sub == MediaSubType.dv50)
                    {
                        deviceType = VFDeviceType.DV;
                    }
                    else if (sub == MediaSubType.MPEG2_TRANSPORT)
                    {
                        deviceType = VFDeviceType.HDV;
                    }
                    else if (sub == MediaSubType.MPEG2_PROGRAM || sub == MediaSubType.MPEG2_VIDEO)
                    {
                        deviceType = VFDeviceType.MPEG;
                    }
                }
            }
        }

        private void ReadCurrentSize()
        {
            // The pin's current format is read first, and its media type is freed once the size is
            // taken.
            if (capturePin is IAMStreamConfig config && config.GetFormat(out AMMediaType mt) == 0 && mt != null)
            {
                SetSize(DSHelper.GetVideoInfo(mt));
                DsUtils.FreeAMMediaType(mt);
            }

            // Only if that left the width at zero are all output pins scanned, and the first type
            // on any pin with a positive width ends the search.
            foreach (IPin pin in VideoInWidth > 0 ? new List<IPin>() : DSHelper.GetPins(Filter, PinDirection.Output))
            {
                using (var types = new VFEnumMediaType())
                {
                    types.AcquirePinTypes(pin);
                    for (int i = 0; i < types.Count && VideoInWidth == 0; i++)
                    {
                        SetSize(DSHelper.GetVideoInfo(types.Items(i)));
                    }
                }
            }
        }

        private void SetSize(VideoInfoHeader vih)
        {
            if (vih?.BmiHeader != null && vih.BmiHeader.Width > 0)
            {
                VideoInWidth = vih.BmiHeader.Width;
                // Height is stored as an absolute value because bitmap headers use negative
                // heights for top-down images.
                VideoInHeight = Math.Abs(vih.BmiHeader.Height);
            }
        }

        public void Initialize(IFilterGraph2 graph)
        {
            CreateDevice(graph);
        }

        public void InitSimple(IFilterGraph2 graph)
        {
            CreateDevice(graph);
            Formats_Fill(graph);
        }

        public void Build(IFilterGraph2 graph)
        {
            CreateDevice(graph);
        }

        /// <summary>
        /// The audio pin must be found before GetCaptureSettings can list its formats, hence this
        /// order.
        /// </summary>
        public void FillProperies(IFilterGraph2 graph)
        {
            Formats_Fill(graph);
            FillAudioInputPin();
            GetCaptureSettings();
        }

        public override bool InitIntf()
        {
            // Looks up the audio pin only when it is missing, and reports success whenever a
            // device filter exists.
            if (audioPin == null)
            {
                FillAudioInputPin();
            }

            return Filter != null;
        }

        public bool Init(IFilterGraph2 graph, ICaptureGraphBuilder2 captureBuilder, out IAMCrossbar crossbar)
        {
            crossbar = null;
            CreateDevice(graph);
            // A builder passed in replaces the cached one, so the crossbar search uses the
            // caller's builder.
            UseBuilder(captureBuilder, graph);
            if (Filter == null)
            {
                return false;
            }

            GetCrossbarIntf(graph, builder, out crossbar);
            // The crossbar is routed before the formats are read.
            RouteCrossbar(crossbar);
            Formats_Fill(graph);
            return true;
        }

        private void RouteCrossbar(IAMCrossbar crossbar)
        {
            // Nothing is routed without a crossbar, a requested input name and a successful pin
            // count.
            if (crossbar == null || string.IsNullOrEmpty(CrossbarVideoInput) || crossbar.get_PinCounts(out int outputs, out int inputs) != 0)
            {
                return;
            }

            // Only outputs of type Video_VideoDecoder are considered. The first input whose
            // physical name equals CrossbarVideoInput and that can be routed gets connected, and
            // routing stops there.
            for (int o = 0; o < outputs; o++)
            {
                crossbar.get_CrossbarPinInfo(false, o, out int _, out PhysicalConnectorType outType);
                if (outType != PhysicalConnectorType.Video_VideoDecoder)
                {
                    continue;
                }

                for (int i = 0; i < inputs; i++)
                {
                    crossbar.get_CrossbarPinInfo(true, i, out int _, out PhysicalConnectorType inType);
                    if (DSHelper.Crossbar_GetPhysicalPinName(inType) == CrossbarVideoInput && crossbar.CanRoute(o, i) == 0)
                    {
                        crossbar.Route(o, i);
                        return;
                    }
                }
            }
        }

        public void GetCrossbarIntf(IFilterGraph2 graph, ICaptureGraphBuilder2 captureBuilder, out IAMCrossbar crossbar)
        {
            if (Filter == null)
            {
                CreateDevice(graph);
            }

            UseBuilder(captureBuilder, graph);

            // Null when no upstream filter exposes IAMCrossbar.
            crossbar = FindUpstream(typeof(IAMCrossbar).GUID) as IAMCrossbar;
        }

        public void GetTVTunerInterfaces(ICaptureGraphBuilder2 captureBuilder, out IAMTVTuner tuner)
        {
            GetTVTunerInterfaces(captureBuilder, out tuner, out IAMTVAudio _, out IAMAnalogVideoDecoder _);
        }

        public void GetTVTunerInterfaces(ICaptureGraphBuilder2 captureBuilder, out IAMTVTuner tuner, out IAMTVAudio tvAudio, out IAMAnalogVideoDecoder decoder)
        {
            // The builder is tied to Graph here, the graph the device was created in.
            UseBuilder(captureBuilder, Graph);
            tuner = FindUpstream(typeof(IAMTVTuner).GUID) as IAMTVTuner;
            tvAudio = FindUpstream(typeof(IAMTVAudio).GUID) as IAMTVAudio;
            // The analog decoder interface is taken from the capture filter itself first, then
            // from upstream filters.
            decoder = Filter as IAMAnalogVideoDecoder ?? FindUpstream(typeof(IAMAnalogVideoDecoder).GUID) as IAMAnalogVideoDecoder;
        }

        public void Formats_Fill(IFilterGraph2 graph)
        {
            // Both lists are cleared first, so each call rebuilds them; each capability's media
            // type is freed after use.
            CreateDevice(graph);
            VideoFormats.Clear();
            VideoFrameRates.Clear();
            var rates = new List<double>();
            foreach (KeyValuePair<AMMediaType, VideoStreamConfigCaps> cap in GetCaps())
            {
                string name = VFEnumMediaType.Describe(cap.Key);
                if (!VideoFormats.Contains(name))
                {
                    VideoFormats.Add(name);
                }

                VideoInfoHeader vih = DSHelper.GetVideoInfo(cap.Key);
                // Frame rates come from the format's own frame interval, the capability's minimum
                // and maximum intervals, and any common rate lying strictly between those bounds.
                AddRate(rates, vih?.AvgTimePerFrame ?? 0);
                long min = cap.Value?.MinFrameInterval ?? 0;
                long max = cap.Value?.MaxFrameInterval ?? 0;
                AddRate(rates, min);
                AddRate(rates, max);
                // With min 333333 and max 2000000 (30 and 5 fps in 100-ns units), 25 fps gives
                // 400000 and is added, while 30 and 5 come from the bounds. 60 fps gives 166666,
                // which is below the minimum, so it is skipped.
                foreach (double common in new[] { 60, 50, 30, 25, 24, 20, 15, 10, 5 })
                {
                    long interval = (long)(10000000 / common);
                    if (min > 0 && interval > min && interval < max)
                    {
                        AddRate(rates, interval);
                    }
                }

                DsUtils.FreeAMMediaType(cap.Key);
            }

            // Rates are sorted highest first and formatted with at most two decimals in the
            // current culture.
            rates.Sort((a, b) => b.CompareTo(a));
            foreach (double rate in rates)
            {
                VideoFrameRates.Add(rate.ToString("0.##", CultureInfo.CurrentCulture));
            }
        }

        private static void AddRate(List<double> rates, long interval)
        {
            // Intervals are in 100-ns units, and zero or negative intervals are ignored. 333333
            // gives 30.00003, rounded to 30, and the rounded value is compared, so near-equal
            // intervals are listed once.
            if (interval > 0)
            {
                double rate = Math.Round(10000000.0 / interval, 2);
                if (!rates.Contains(rate))
                {
                    rates.Add(rate);
                }
            }
        }

        private List<KeyValuePair<AMMediaType, VideoStreamConfigCaps>> GetCaps()
        {
            var list = new List<KeyValuePair<AMMediaType, VideoStreamConfigCaps>>();
            // The caller owns every returned media type and must free it.
            if (!(capturePin is IAMStreamConfig config) || config.GetNumberOfCapabilities(out int count, out int size) != 0)
            {
                return list;
            }

            // The caps buffer is at least the size of VideoStreamConfigCaps, even if the device
            // reports less, and it is reused for every index.
            IntPtr caps = Marshal.AllocCoTaskMem(Math.Max(size, Marshal.SizeOf(typeof(VideoStreamConfigCaps))));
            try
            {
                for (int i = 0; i < count; i++)
                {
                    if (config.GetStreamCaps(i, out AMMediaType mt, caps) == 0 && mt != null)
                    {
                        // Caps are parsed only for video types; other entries carry null.
                        VideoStreamConfigCaps vscc = size > 0 && mt.majorType == MediaType.Video ? (VideoStreamConfigCaps)Marshal.PtrToStructure(caps, typeof(VideoStreamConfigCaps)) : null;
                        list.Add(new KeyValuePair<AMMediaType, VideoStreamConfigCaps>(mt, vscc));
                    }
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(caps);
            }

            return list;
        }

        /// <summary>
        /// The DV resolution value is clamped to 0..3 and used as a right shift: 0 keeps full size,
        /// and each step halves both dimensions.
        /// </summary>
        private int DVShift => Math.Max(0, Math.Min(3, (int)DV_Decoder_Video_Resolution));

        public void InitDevice(IFilterGraph2 graph, out IAMExtTransport transport, string format)
        {
            CreateDevice(graph);
            transport = Filter as IAMExtTransport ?? FindUpstream(typeof(IAMExtTransport).GUID) as IAMExtTransport;
            // DV decoding is set up only for DV devices that are not streamed directly; other
            // devices keep their size.
            DVAvailable = deviceType == VFDeviceType.DV && !DirectStreamDV;
            if (DVAvailable)
            {
                VideoInWidth = VideoInHeight = 0;
                ReadCurrentSize();
                // A 576-line frame with shift 1 becomes 360x288; if no height was read, 480 is
                // assumed, giving 360x240.
                int height = VideoInHeight > 0 ? VideoInHeight : 480;
                VideoInWidth = 720 >> DVShift;
                VideoInHeight = height >> DVShift;
            }
        }

        public bool InitDeviceSimple(IFilterGraph2 graph)
        {
            InitDevice(graph, out IAMExtTransport _, null);
            return Filter != null;
        }

        public bool Connect(IFilterGraph2 graph)
        {
            CreateDevice(graph);
            return FindVideoOutputPin();
        }

        private IBaseFilter AddExtra(Guid clsid, string name)
        {
            // Added filters are tracked so that Clear can remove them.
            IBaseFilter filter = FilterGraphTools.AddFilterFromClsid(Graph, clsid, name);
            if (filter != null)
            {
                extraFilters.Add(filter);
            }

            return filter;
        }

        private IBaseFilter AddExtraByName(Guid category, string name)
        {
            IBaseFilter filter = FilterGraphTools.AddFilterByName(Graph, category, name);
            if (filter != null)
            {
                extraFilters.Add(filter);
            }

            return filter;
        }

        private IPin ConnectThrough(IPin output, IBaseFilter filter, Guid majorType)
        {
            // Connects output to the filter's first free input. It returns the filter's free
            // output of the given major type, or else any free output, and returns null after
            // raising an error if the connection fails.
            IPin input = DSHelper.GetFreePin(filter, PinDirection.Input);
            if (output == null || input == null || Graph.Connect(output, input) != 0)
            {
                RaiseError("Unable to connect " + FilterGraphTools.GetFilterName(filter));
                return null;
            }

            return DSHelper.GetFreePinWithMediaType(filter, PinDirection.Output, majorType) ?? DSHelper.GetFreePin(filter, PinDirection.Output);
        }

        public bool FindVideoOutputPin()
        {
            // The output pin is found once and cached until Clear.
            if (dsVideoOutputPin != null)
            {
                return true;
            }

            if (Filter == null)
            {
                return false;
            }

            IPin pin = capturePin;
            // A DV device not streamed directly gets a DV decoder when either decoder flag is set.
            // An interleaved pin first goes through a DV splitter, and if that step fails no
            // decoder is added and no pin results.
            if (deviceType == VFDeviceType.DV && !DirectStreamDV && (AddDVDecoder || AddMSDVDecoder))
            {
                if (DSHelper.PinHasMajorType(pin, MediaType.Interleaved))
                {
                    IBaseFilter splitter = AddExtra(CLSID_DVSplitter, "DV Splitter");
                    pin = splitter != null ? ConnectThrough(pin, splitter, MediaType.Video) : null;
                }

                // The decoder's display resolution follows DVShift, and the frame size is then
                // read from the first media type on the decoder's output.
                IBaseFilter decoder = pin != null ? AddExtra(CLSID_DVVideoDecoder, "DV Video Decoder") : null;
                (decoder as IIPDVDec)?.put_IPDisplay(DVDecoderResolution.Full + DVShift);
                pin = decoder != null ? ConnectThrough(pin, decoder, MediaType.Video) : pin;
                using (var types = new VFEnumMediaType())
                {
                    types.AcquirePinTypes(decoder != null ? pin : null);
                    if (types.Count > 0)
                    {
                        SetSize(DSHelper.GetVideoInfo(types.Items(0)));
                    }
                }
            }
            else if ((deviceType == VFDeviceType.MPEG || deviceType == VFDeviceType.HDV) && !DirectStreamMPEG && !string.IsNullOrEmpty(MPEGVideoDecoder))
            {
                // MPEG and HDV devices go through the named MPEG video decoder unless streamed
                // directly; if it cannot be added, the capture pin is used as it is.
                IBaseFilter decoder = AddExtraByName(FilterCategory.LegacyAmFilterCategory, MPEGVideoDecoder);
                pin = decoder != null ? ConnectThrough(pin, decoder, MediaType.Video) : pin;
            }

            // A pin that is already connected is not offered, so the method fails rather than
            // return a pin in use.
            dsVideoOutputPin = pin != null && !DSHelper.IsPinConnected(pin) ? pin : null;
            return dsVideoOutputPin != null;
        }

        public object GetCompressorOutPin()
        {
            // The pin is cached after the first success, and nothing is tried without a device or
            // an encoder name.
            if (compressorPin != null || Filter == null || string.IsNullOrEmpty(VideoCapturePreferInternalMPEGEncoderName))
            {
                return compressorPin;
            }

            // The encoder is searched by name among streaming encoder devices first, then among
            // video compressors.
            IBaseFilter encoder = AddExtraByName(FilterCategory.WDMStreamingEncoderDevices, VideoCapturePreferInternalMPEGEncoderName)
                ?? AddExtraByName(FilterCategory.VideoCompressorCategory, VideoCapturePreferInternalMPEGEncoderName);
            if (encoder != null)
            {
                // If the capture pin cannot be connected, the encoder's first free output is still
                // returned.
                compressorPin = ConnectThrough(capturePin, encoder, MediaType.Stream) ?? DSHelper.GetFreePin(encoder, PinDirection.Output);
            }

            return compressorPin;
        }

        public void FindDroppedFramesIntf(ICaptureGraphBuilder2 captureBuilder, out IAMDroppedFrames droppedFrames)
        {
            // The capture pin is tried first, then the filter, then the builder's search along the
            // capture video path.
            droppedFrames = capturePin as IAMDroppedFrames ?? Filter as IAMDroppedFrames;
            if (droppedFrames == null && captureBuilder != null && Filter != null
                && captureBuilder.FindInterface(PinCategory.Capture, MediaType.Video, Filter, typeof(IAMDroppedFrames).GUID, out object o) == 0)
            {
                droppedFrames = o as IAMDroppedFrames;
            }
        }

        public void SetVideoFormat(string format, bool useBest, double frameRate)
        {
            if (!(capturePin is IAMStreamConfig config))
            {
                return;
            }

            AMMediaType chosen = null;
            long bestArea = -1;
            int rank = 0;
            foreach (KeyValuePair<AMMediaType, VideoStreamConfigCaps> cap in GetCaps())
            {
                VideoInfoHeader vih = DSHelper.GetVideoInfo(cap.Key);
                long area = vih?.BmiHeader != null ? (long)vih.BmiHeader.Width * Math.Abs(vih.BmiHeader.Height) : 0;
                string name = VFEnumMediaType.Describe(cap.Key);
                // An exact description match scores 3 and beats everything else. A description
                // starting with the format plus a space scores 2, but only until a prefix or exact
                // match has been taken, so the first prefix match wins: for format X, "X a" is
                // kept over a later "X b" and replaced by "X". With no format and useBest, each
                // type larger in area than the best so far scores 1 and replaces it.
                int r = string.IsNullOrEmpty(format) ? (useBest && area > bestArea ? 1 : 0) : name == format ? 3 : rank < 2 && name.StartsWith(format + " ", StringComparison.OrdinalIgnoreCase) ? 2 : 0;
                if (r > rank || (r == 1 && rank == 1))
                {
                    if (chosen != null)
                    {
                        DsUtils.FreeAMMediaType(chosen);
                    }

                    chosen = cap.Key;
                    bestArea = area;
                    rank = r;
                }
                else
                {
                    // Each media type that is not kept is freed here, and a replaced choice is
                    // freed when it is replaced.
                    DsUtils.FreeAMMediaType(cap.Key);
                }
            }

            // With no match, the current format is reapplied, so a frame rate can still be set on
            // it.
            if (chosen == null && config.GetFormat(out chosen) != 0)
            {
                return;
            }

            VideoInfoHeader info = DSHelper.GetVideoInfo(chosen);
            // The frame rate is written only for VideoInfo formats. 25 fps becomes 400000 in
            // 100-ns units and is written back into the format block before SetFormat.
            if (info != null && frameRate > 0 && chosen.formatType == FormatType.VideoInfo)
            {
                info.AvgTimePerFrame = (long)(10000000 / frameRate);
                Marshal.StructureToPtr(info, chosen.formatPtr, false);
            }

            int hr = config.SetFormat(chosen);
            if (hr < 0)
            {
                RaiseError("Unable to set video format " + format + ": " + DsError.GetErrorText(hr));
            }

            // The chosen type is freed after use, and the size is read again from the new format.
            DsUtils.FreeAMMediaType(chosen);
            ReadCurrentSize();
        }

        public void VideoFormat(string format, bool useBest, double frameRate)
        {
            SetVideoFormat(format, useBest, frameRate);
        }

        public void ApplyVideoFormat(string format, bool useBest, double frameRate)
        {
            SetVideoFormat(format, useBest, frameRate);
        }

        public void FillAudioInputPin()
        {
            if (audioPin == null && Filter != null)
            {
                // The device's own audio pin is preferred, then the first free audio output of any
                // added filter.
                audioPin = DSHelper.GetFreePinWithMediaType(Filter, PinDirection.Output, MediaType.Audio);
                foreach (IBaseFilter filter in extraFilters)
                {
                    audioPin = audioPin ?? DSHelper.GetFreePinWithMediaType(filter, PinDirection.Output, MediaType.Audio);
                }
            }
        }

        public void GetCaptureSettings()
        {
            AudioFormats.Clear();
            using (var types = new VFEnumMediaType())
            {
                types.AcquirePinTypes(audioPin);
                for (int i = 0; i < types.Count; i++)
                {
                    // Each format is listed once, in the order the pin reports it.
                    if (!AudioFormats.Contains(types[i]))
                    {
                        AudioFormats.Add(types[i]);
                    }
                }
            }

            ReadCurrentSize();
        }

        public bool SignalIsPresent()
        {
            GetTVTunerInterfaces(builder, out IAMTVTuner tuner, out IAMTVAudio _, out IAMAnalogVideoDecoder decoder);
            // The analog decoder's horizontal lock is tested first, then the tuner's signal
            // strength; with neither available, the presence of a device filter counts as a
            // signal.
            if (decoder != null && decoder.get_HorizontalLocked(out bool locked) == 0)
            {
                return locked;
            }

            if (tuner != null && tuner.SignalPresent(out AMTunerSignalStrength strength) == 0)
            {
                return strength != AMTunerSignalStrength.NoSignal;
            }

            return Filter != null;
        }

        private IAMVideoProcAmp ProcAmp => Filter as IAMVideoProcAmp;

        public bool VideoAdjust_GetRanges(VFVideoHardwareAdjustment adjustment, out int min, out int max, out int step, out int defaultValue, out bool auto)
        {
            min = max = step = defaultValue = 0;
            auto = false;
            // The adjustment value is cast straight to VideoProcAmpProperty, so the two enums must
            // share their numbering.
            if (ProcAmp == null || ProcAmp.GetRange((VideoProcAmpProperty)adjustment, out min, out max, out step, out defaultValue, out VideoProcAmpFlags flags) != 0)
            {
                return false;
            }

            // auto reports whether automatic control is among the flags the device returned for
            // this property.
            auto = (flags & VideoProcAmpFlags.Auto) != 0;
            return true;
        }

        public bool VideoAdjust_GetValue(VFVideoHardwareAdjustment adjustment, out int value, out bool auto)
        {
            value = 0;
            auto = false;
            if (ProcAmp == null || ProcAmp.Get((VideoProcAmpProperty)adjustment, out value, out VideoProcAmpFlags flags) != 0)
            {
                return false;
            }

            auto = flags == VideoProcAmpFlags.Auto;
            return true;
        }

        public bool VideoAdjust_SetValue(VFVideoHardwareAdjustment adjustment, int value, bool auto)
        {
            return ProcAmp != null && ProcAmp.Set((VideoProcAmpProperty)adjustment, value, auto ? VideoProcAmpFlags.Auto : VideoProcAmpFlags.Manual) == 0;
        }

        private void RemoveUpstream(IBaseFilter filter)
        {
            // Without a graph nothing is removed.
            foreach (IPin pin in Graph != null ? DSHelper.GetPins(filter, PinDirection.Input) : new List<IPin>())
            {
                pin.ConnectedTo(out IPin other);
                // Walks upstream depth first. Both ends of each link are disconnected, the feeding
                // filter's own upstream filters are removed, and then that filter is removed and
                // released.
                if (other != null && other.QueryPinInfo(out PinInfo info) == 0 && info.filter != null)
                {
                    Graph.Disconnect(other);
                    Graph.Disconnect(pin);
                    RemoveUpstream(info.filter);
                    Graph.RemoveFilter(info.filter);
                    DSHelper.ReleaseCOM(info.filter);
                }
            }
        }

        public override void Clear()
        {
            // Errors while removing helper filters are ignored, so every filter is still released.
            foreach (IBaseFilter filter in extraFilters)
            {
                try
                {
                    Graph?.RemoveFilter(filter);
                }
                catch
                {
                }

                DSHelper.ReleaseCOM(filter);
            }

            extraFilters.Clear();
            // Filters feeding the device's inputs, such as a crossbar, are removed before the base
            // class removes the device itself.
            RemoveUpstream(Filter);
            capturePin = audioPin = compressorPin = null;
            dsVideoOutputPin = null;
            DVAvailable = false;
            deviceType = 0;
            base.Clear();
        }
    }
}
