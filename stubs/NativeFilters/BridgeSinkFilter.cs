// Stands in for the GMFBridge sink filter: one input per bridged stream, forwards samples to the bridged source.
using System.Collections.Generic;
using System.Linq;
using DirectShowLib;
using DirectShowLib.StandIn;

namespace VisioForge.NativeFilters
{
    public class BridgeSinkFilter : StandInFilter
    {
        public BridgeSinkFilter(IEnumerable<bool> streams) : base("GMFBridge Sink")
        {
            int number = 1;
            foreach (bool video in streams)
            {
                AddInputPin((video ? "Video " : "Audio ") + number++, video ? MediaType.Video : MediaType.Audio);
            }
        }

        public volatile BridgeSourceFilter Target;

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            BridgeSourceFilter target = Target;
            if (target != null)
            {
                target.Forward(Inputs.ToList().IndexOf(input), sample);
            }
        }
    }
}
