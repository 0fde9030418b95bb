/*
 * Creates the bridge COM object when the wrapper is constructed and forwards each
 * IGMFBridgeController call to it. When creation failed, the inner object is null and every call
 * returns E_FAIL with any out filter set to null. Callers therefore check the returned HRESULT
 * rather than catch exceptions.
 */
using System;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    public class GMFBridgeController : IGMFBridgeController
    {
        public static readonly Guid CLSID = new Guid("08E3287F-3A5C-47E9-8179-A9E9221A5CDE");

        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Created once per wrapper; null when the class ID cannot be instantiated.
        /// </summary>
        private readonly IGMFBridgeController bridge = DSHelper.CreateFilter(CLSID) as IGMFBridgeController;

        public int AddStream(bool isVideo, eFormatType allowedTypes, bool discardUnconnected)
        {
            return bridge == null ? E_FAIL : bridge.AddStream(isVideo, allowedTypes, discardUnconnected);
        }

        public int InsertSinkFilter(IFilterGraph graph, out IBaseFilter filter)
        {
            // The out value is cleared first so it is null on the E_FAIL path too.
            filter = null;
            return bridge == null ? E_FAIL : bridge.InsertSinkFilter(graph, out filter);
        }

        public int InsertSourceFilter(IBaseFilter sinkFilter, IGraphBuilder graph, out IBaseFilter filter)
        {
            filter = null;
            return bridge == null ? E_FAIL : bridge.InsertSourceFilter(sinkFilter, graph, out filter);
        }

        public int BridgeGraphs(IBaseFilter sourceGraphSinkFilter, IBaseFilter renderGraphSourceFilter)
        {
            return bridge == null ? E_FAIL : bridge.BridgeGraphs(sourceGraphSinkFilter, renderGraphSourceFilter);
        }
    }
}
