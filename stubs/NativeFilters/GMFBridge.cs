// Stands in for the GMFBridge controller (GMFBridge.dll): creates the bridge sink in the capture graph and the bridge
// source in the recording graph, and while the two are bridged hands every sample of a sink input to the matching
// source output (delivered only while the recording graph runs).
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid("08E3287F-3A5C-47E9-8179-A9E9221A5CDE"), StandInFilter("GMFBridge Controller", null)]
    public class GMFBridge : IGMFBridgeController
    {
        private readonly List<bool> streams = new List<bool>();

        private readonly List<BridgeSinkFilter> sinks = new List<BridgeSinkFilter>();

        public int AddStream(bool isVideo, eFormatType allowedTypes, bool discardUnconnected)
        {
            streams.Add(isVideo);
            return 0;
        }

        public int InsertSinkFilter(IFilterGraph graph, out IBaseFilter filter)
        {
            BridgeSinkFilter sink = new BridgeSinkFilter(streams);
            filter = sink;
            sinks.Add(sink);
            return graph == null ? HResult.E_POINTER : graph.AddFilter(sink, "GMFBridge Sink");
        }

        public int InsertSourceFilter(IBaseFilter sinkFilter, IGraphBuilder graph, out IBaseFilter filter)
        {
            filter = null;
            BridgeSinkFilter sink = sinkFilter as BridgeSinkFilter;
            if (sink == null || graph == null)
            {
                return HResult.E_INVALIDARG;
            }

            BridgeSourceFilter source = new BridgeSourceFilter(sink);
            filter = source;
            return graph.AddFilter(source, "GMFBridge Source");
        }

        public int BridgeGraphs(IBaseFilter sourceGraphSinkFilter, IBaseFilter renderGraphSourceFilter)
        {
            if (sourceGraphSinkFilter == null)
            {
                foreach (BridgeSinkFilter sink in sinks)
                {
                    sink.Target = null;
                }

                return 0;
            }

            BridgeSinkFilter bridged = sourceGraphSinkFilter as BridgeSinkFilter;
            if (bridged == null)
            {
                return HResult.E_INVALIDARG;
            }

            bridged.Target = renderGraphSourceFilter as BridgeSourceFilter;
            return 0;
        }
    }
}
