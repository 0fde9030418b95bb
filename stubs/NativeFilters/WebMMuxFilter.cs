// Stands in for the WebM muxer filter: passes what reaches it to the file writer.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.WebMMux), StandInFilter("WebM Muxer", null)]
    public class WebMMuxFilter : MuxFilter
    {
        public WebMMuxFilter() : base("WebM Muxer", Formats.Stream(new System.Guid(VFNativeFilters.WebMMux)))
        {
        }
    }
}
