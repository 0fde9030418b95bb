/*
 * Records video to a DV AVI file. The DV encoder is the main filter, followed by a DV mux for type
 * 1 (nothing for type 2), then an AVI mux and a file writer. Init creates the encoder, sends it
 * frame size, frame rate and type through the settings dictionary, and adds the other parts.
 * ConnectVideoIn and ConnectAudioIn wire the sources, and Build links the muxes to the writer.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSDVEncoder : DSCompositeFilter
    {
        private IBaseFilter dvMux;

        private IBaseFilter aviMux;

        private IBaseFilter fileWriter;

        public DSDVEncoder()
        {
            Name = "DV Video Encoder";
        }

        public string Filename { get; set; }

        public bool Type2 { get; set; }

        public VFDVVideoFormat VideoFormat { get; set; }

        public bool AudioEnabled { get; set; }

        public bool ForceVideoFormat { get; set; }

        public double ForcedVideoFrameRate { get; set; }

        private bool NTSC
        {
            // The video standard is read from the enum member's name: any name containing NTSC, in
            // any case, counts.
            get { return VideoFormat.ToString().IndexOf("NTSC", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        public int ForcedVideoWidth
        {
            get { return 720; }
        }

        public int ForcedVideoHeight
        {
            // Height is 480 for NTSC and 576 otherwise, while the width stays 720.
            get { return NTSC ? 480 : 576; }
        }

        public override bool Init(IFilterGraph2 graph)
        {
            if (!CreateMain(graph, VFNativeFilters.DVEncoder))
            {
                return false;
            }

            Put("VideoFormat", VideoFormat.ToString());
            Put("Width", ForcedVideoWidth);
            Put("Height", ForcedVideoHeight);
            // The forced rate is used only when forcing is on and the rate is positive. Otherwise
            // NTSC gives 29.97 and anything else gives 25.
            Put("FrameRate", ForceVideoFormat && ForcedVideoFrameRate > 0 ? ForcedVideoFrameRate : NTSC ? 29.97 : 25.0);
            Put("Type2", Type2);
            PushSettings(Filter);

            aviMux = AddPart(graph, typeof(AviDest).GUID, "AVI Mux");
            fileWriter = AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            if (!Type2)
            {
                // Type 2 has no DV mux, so the encoder and the audio feed the AVI mux directly.
                dvMux = AddPart(graph, VFNativeFilters.DVMux, "DV Mux");
            }

            return aviMux != null && fileWriter != null && (Type2 || dvMux != null) && SetFile(fileWriter, Filename) == 0;
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            if (Filter == null || pin == null)
            {
                return unchecked((int)0x80004003);
            }

            // The encoder acts as the codec in the chain pin → encoder → mux.
            return ConnectThrough(graph, pin, Filter, Type2 ? aviMux : dvMux, MediaType.Video);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            if (!AudioEnabled || pin == null)
            {
                return 0;
            }

            int hr = ConnectPin(graph, pin, Type2 ? aviMux : dvMux, MediaType.Audio);
            if (hr != 0)
            {
                RaiseError("Unable to connect audio to DV encoder");
            }

            return hr;
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (aviMux == null || fileWriter == null)
            {
                return false;
            }

            // This parses as (!Type2 && the DV mux link fails) || the AVI mux link fails, so type
            // 2 only links the AVI mux to the writer.
            if (!Type2 && ConnectFilters(graph, dvMux, aviMux, Guid.Empty) != 0 || ConnectFilters(graph, aviMux, fileWriter, Guid.Empty) != 0)
            {
                RaiseError("Unable to build DV encoder graph");
                return false;
            }

            return true;
        }

        public override void Clear()
        {
            dvMux = aviMux = fileWriter = null;
            base.Clear();
        }
    }
}
