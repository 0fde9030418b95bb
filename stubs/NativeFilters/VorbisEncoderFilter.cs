// Stands in for the Vorbis audio encoder filter: keeps its settings, passes the audio on.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.VorbisEncoder), StandInFilter("Vorbis Encoder", null)]
    public class VorbisEncoderFilter : NativeFilter
    {
        public VorbisEncoderFilter() : base("Vorbis Encoder")
        {
            AddPassThrough(MediaType.Audio);
        }
    }
}
