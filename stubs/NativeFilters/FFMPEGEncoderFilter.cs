// Stands in for the FFMPEG encoder filter: video and audio inputs, writes what reaches it to its own file.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.FFMPEGEncoder), StandInFilter("FFMPEG Encoder", null)]
    public class FFMPEGEncoderFilter : MuxFilter
    {
        public FFMPEGEncoderFilter() : base("FFMPEG Encoder", null)
        {
        }
    }
}
