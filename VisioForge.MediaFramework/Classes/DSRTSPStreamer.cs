/*
 * Wraps a native RTSP sink. CreateFilter adds it to the graph and Configure checks for the
 * settings interface. ApplySettings records the port, stream flags, codec names and an error
 * callback, then pushes them. ConnectVideoIn and ConnectAudioIn link upstream pins to the sink,
 * with an optional codec filter in between, and Build only checks that some input pin is
 * connected.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSRTSPStreamer : DSCompositeFilter
    {
        public DSRTSPStreamer()
        {
            Name = "RTSP Streamer";
        }

        public string VideoCodec { get; set; }

        public bool VideoDS { get; set; }

        public string AudioCodec { get; set; }

        public bool AudioDS { get; set; }

        public int Network_Streaming_Network_Port { get; set; }

        public bool AudioEnabled { get; set; }

        public bool VideoEnabled { get; set; }

        public bool CreateFilter(IFilterGraph2 graph)
        {
            return CreateMain(graph, VFNativeFilters.RTSPSink);
        }

        public bool Configure()
        {
            if (!(Filter is IVFFilterSettings))
            {
                RaiseError("RTSP streamer interface is not available");
                return false;
            }

            return true;
        }

        public void ApplySettings()
        {
            Put("ErrorCallback", new Action<string>(RaiseError));
            // The codec names recorded here are the same ones ConnectStream uses to insert codec
            // filters, so they are set before the streams are connected.
            Put("Port", Network_Streaming_Network_Port);
            Put("VideoEnabled", VideoEnabled);
            Put("AudioEnabled", AudioEnabled);
            Put("VideoCodec", VideoCodec);
            Put("AudioCodec", AudioCodec);
            if (PushSettings(Filter) != 0)
            {
                RaiseError("Unable to apply RTSP streamer settings");
            }
        }

        private int ConnectStream(IFilterGraph2 graph, IPin pin, bool video)
        {
            string codecName = video ? VideoCodec : AudioCodec;
            // An empty codec name means no codec filter is added; otherwise the name goes to
            // AddCodec together with the VideoDS or AudioDS flag.
            IBaseFilter codec = string.IsNullOrEmpty(codecName) ? null : AddCodec(graph, codecName, video ? VideoDS : AudioDS, video);
            // A named codec that could not be added returns a failing HRESULT instead of
            // connecting the pin without it.
            if (codec == null && !string.IsNullOrEmpty(codecName))
            {
                return unchecked((int)0x80004005);
            }

            return ConnectThrough(graph, pin, codec, Filter, video ? MediaType.Video : MediaType.Audio);
        }

        public int ConnectVideoIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectStream(graph, pin, true);
        }

        public int ConnectAudioIn(IFilterGraph2 graph, IPin pin)
        {
            return ConnectStream(graph, pin, false);
        }

        public void Build(ICaptureGraphBuilder2 builder)
        {
            if (!DSHelper.IsConnected(Filter, PinDirection.Input))
            {
                RaiseError("RTSP streamer has no connected input");
            }
        }
    }
}
