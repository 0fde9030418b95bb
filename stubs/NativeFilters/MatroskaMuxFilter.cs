// Stands in for the Matroska muxer filter (MKV output): passes what reaches it to the file writer.
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.MatroskaMux), StandInFilter("Matroska Muxer", "083863F1-70DE-11D0-BD40-00A0C911CE86")]
    public class MatroskaMuxFilter : MuxFilter
    {
        public MatroskaMuxFilter() : base("Matroska Muxer", Formats.Stream(new System.Guid(VFNativeFilters.MatroskaMux)))
        {
        }
    }
}
