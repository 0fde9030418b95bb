// Stands in for the DV video encoder: keeps its settings (format, size, frame rate), passes the video on.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.DVEncoder), StandInFilter("DV Video Encoder", null)]
    public class DVEncoderFilter : NativeFilter
    {
        public DVEncoderFilter() : base("DV Video Encoder")
        {
            AddPassThrough(MediaType.Video);
        }
    }
}
