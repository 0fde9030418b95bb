// Stands in for the LAME MP3 audio encoder filter: keeps its settings, passes the audio on.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.LameEncoder), StandInFilter("LAME Audio Encoder", null)]
    public class LameEncoderFilter : NativeFilter
    {
        public LameEncoderFilter() : base("LAME Audio Encoder")
        {
            AddPassThrough(MediaType.Audio);
        }
    }
}
