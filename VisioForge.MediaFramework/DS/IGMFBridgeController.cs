/*
 * Declares the bridge controller's COM interface by its IID. PreserveSig makes every method return
 * its raw HRESULT instead of throwing, so negative results must be checked by callers.
 */
using System.Runtime.InteropServices;
using DirectShowLib;

namespace VisioForge.MediaFramework.DS
{
    [Guid("8C4D8054-FCBA-4783-865A-7E8B3C814011")]
    public interface IGMFBridgeController
    {
        [PreserveSig]
        int AddStream(bool isVideo, eFormatType allowedTypes, bool discardUnconnected);

        [PreserveSig]
        int InsertSinkFilter(IFilterGraph graph, out IBaseFilter filter);

        [PreserveSig]
        int InsertSourceFilter(IBaseFilter sinkFilter, IGraphBuilder graph, out IBaseFilter filter);

        [PreserveSig]
        int BridgeGraphs(IBaseFilter sourceGraphSinkFilter, IBaseFilter renderGraphSourceFilter);
    }
}
