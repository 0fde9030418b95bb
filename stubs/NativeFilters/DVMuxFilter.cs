// Stands in for the DV muxer (type 1 DV): interleaves DV video and audio into one stream for the AVI mux.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.DVMux), StandInFilter("DV Muxer", null)]
    public class DVMuxFilter : MuxFilter
    {
        public DVMuxFilter() : base("DV Muxer", Formats.Of(MediaType.Interleaved, MediaSubType.DVSD))
        {
        }
    }
}
