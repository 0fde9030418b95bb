// Stands in for the GMFBridge source filter: one output per sink input, with the media type the sink input has.
using System.Collections.Generic;
using System.Linq;
using DirectShowLib;
using DirectShowLib.StandIn;

namespace VisioForge.NativeFilters
{
    public class BridgeSourceFilter : StandInFilter
    {
        private readonly BridgeSinkFilter sink;

        public BridgeSourceFilter(BridgeSinkFilter sink) : base("GMFBridge Source")
        {
            this.sink = sink;
            foreach (StandInPin input in sink.Inputs)
            {
                AddOutputPin(input.Name, input.IsConnected ? Formats.Copy(input.ConnectedType) : null);
            }
        }

        protected override IList<AMMediaType> GetOutputTypes(StandInPin pin)
        {
            StandInPin input = sink.Inputs.ElementAtOrDefault(Outputs.ToList().IndexOf(pin));
            return input != null && input.IsConnected ? new[] { input.ConnectedType } : base.GetOutputTypes(pin);
        }

        public void Forward(int index, MediaSample sample)
        {
            StandInPin output = Outputs.ElementAtOrDefault(index);
            if (State == FilterState.Running && output != null && output.IsConnected)
            {
                MediaSample copy = sample.Clone();
                copy.MediaType = output.ConnectedType;
                output.Deliver(copy);
            }
        }
    }
}
