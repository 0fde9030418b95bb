// Stands in for the WebM project VP8 video encoder filter: keeps its settings, passes the video on.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.VP8Encoder), StandInFilter("WebM VP8 Encoder Filter", null)]
    public class VP8EncoderFilter : NativeFilter
    {
        public VP8EncoderFilter() : base("WebM VP8 Encoder Filter")
        {
            AddPassThrough(MediaType.Video);
        }
    }
}
