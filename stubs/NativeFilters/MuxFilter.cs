// Stands in for the native multiplexers (Matroska, WebM, DV, MPEG-2 program stream): video and audio inputs, one stream output.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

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
