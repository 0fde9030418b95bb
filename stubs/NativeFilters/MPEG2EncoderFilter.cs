// Stands in for the Microsoft MPEG-2 video/audio encoder and multiplexer: one program stream for the file writer.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.MPEG2Encoder), StandInFilter("MPEG-2 Encoder", null)]
    public class MPEG2EncoderFilter : MuxFilter
    {
        public MPEG2EncoderFilter() : base("MPEG-2 Encoder", Formats.Stream(MediaSubType.MPEG2_PROGRAM))
        {
        }
    }
}
