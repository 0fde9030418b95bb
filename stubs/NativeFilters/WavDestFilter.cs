// Stands in for the WAV Dest filter: passes the audio on as a WAVE stream to the file writer.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.WavDest), StandInFilter("WAV Dest", null)]
    public class WavDestFilter : NativeFilter
    {
        public WavDestFilter() : base("WAV Dest")
        {
            AddInputPin("In", MediaType.Audio);
            AddOutputPin("Out", Formats.Stream(MediaSubType.WAVE));
        }
    }
}
