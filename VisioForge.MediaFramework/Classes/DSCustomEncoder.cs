/*
 * Writes captured streams to a file through a mux chosen by friendly name, with optional video and
 * audio compressors, also found by name, placed in front of it. Init creates the mux as the main
 * filter and, unless the mux writes the file itself, a file writer. ConnectVideoIn and
 * ConnectAudioIn then wire each source pin into the mux, through a codec when compression is on.
 * Build finally links the mux to the writer.
 */
using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    public class DSCustomEncoder : DSCompositeFilter
    {
        private IBaseFilter writer;

        public DSCustomEncoder()
        {
            Name = "Custom Encoder";
        }

        public bool AudioEnabled { get; set; }

        public int AudioBPS { get; set; }

        public int AudioChannels { get; set; }

        public int AudioSampleRate { get; set; }

        public string AudioCodec { get; set; }

        public string VideoCodec { get; set; }

        public bool AudioCodecUseFiltersCategory { get; set; }

        public bool VideoCodecUseFiltersCategory { get; set; }

        public bool AudioUseCompression { get; set; }

        public bool VideoUseCompression { get; set; }

        public string MuxFilterName { get; set; }

        public bool MuxFilterIsEncoder { get; set; }

        public string SpecialFileWriterFilterName { get; set; }

        public bool SpecialFileWriterNeeded { get; set; }

        public string Filename { get; set; }

        public override bool Init(IFilterGraph2 graph)
        {
            IBaseFilter mux = AddPartByName(graph, FilterCategory.LegacyAmFilterCategory, MuxFilterName);
            if (mux == null)
            {
                return false;
            }

            // The mux is both Filter and an entry in Parts, which is why the base Clear skips the
            // main filter.
            Filter = mux;
            if (MuxFilterIsEncoder)
            {
                // An encoding mux takes the file name itself and no writer is created, so Build
                // has nothing to link.
                return SetFile(mux, Filename) == 0;
            }

            // A named special writer replaces the stock File Writer when SpecialFileWriterNeeded
            // is set.
            writer = SpecialFileWriterNeeded
                ? AddPartByName(graph, FilterCategory.LegacyAmFilterCategory, SpecialFileWriterFilterName)
                : AddPart(graph, typeof(FileWriter).GUID, "File Writer");
            return writer != null && SetFile(writer, Filename) == 0;
        }

        private int ConnectStream(IFilterGraph2 graph, IPin pin, bool video)
        {
            if (Filter == null || pin == null)
            {
                return unchecked((int)0x80004003);
            }

            bool compress = video ? VideoUseCompression : AudioUseCompression;
            string codecName = video ? VideoCodec : AudioCodec;
            // A codec is added only when compression is on and a codec name is given. Otherwise
            // the stream goes straight into the mux.
            IBaseFilter codec = compress && !string.IsNullOrEmpty(codecName)
                ? AddCodec(graph, codecName, video ? VideoCodecUseFiltersCategory : AudioCodecUseFiltersCategory, video)
                : null;
            if (!video)
            {
                // Runs even when codec is null; SetAudioFormat then finds no pin and does nothing.
                SetAudioFormat(codec, AudioBPS, AudioChannels, AudioSampleRate, AudioCodec);
            }

            int hr = ConnectThrough(graph, pin, codec, Filter, video ? MediaType.Video : MediaType.Audio);
            if (hr != 0)
            {
                RaiseError("Unable to connect " + (video ? "video" : "audio") + " stream to " + MuxFilterName);
            }

            return hr;
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectStream(graph, pin, true);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            // When audio is disabled, this reports success without connecting anything.
            return AudioEnabled ? ConnectStream(graph, pin, false) : 0;
        }

        public bool Build(IFilterGraph2 graph)
        {
            if (Filter == null)
            {
                return false;
            }

            if (writer != null && ConnectFilters(graph, Filter, writer, Guid.Empty) != 0)
            {
                RaiseError("Unable to connect " + MuxFilterName + " to file writer");
                return false;
            }

            return true;
        }

        public override void Clear()
        {
            // Only the reference is dropped here; the base Clear removes and releases the writer
            // itself through Parts.
            writer = null;
            base.Clear();
        }
    }
}
