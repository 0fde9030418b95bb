// Stands in for the native multiplexers (Matroska, WebM, DV, MPEG-2 program stream): video and audio inputs,
// one stream output.
using DirectShowLib;

namespace VisioForge.NativeFilters
{
    public abstract class MuxFilter : NativeFilter
    {
        protected MuxFilter(string name, AMMediaType output) : base(name)
        {
            AddInputPin("Video", MediaType.Video, MediaType.Interleaved);
            AddInputPin("Audio", MediaType.Audio);
            if (output != null)
            {
                AddOutputPin("Output", output);
            }
        }
    }
}
