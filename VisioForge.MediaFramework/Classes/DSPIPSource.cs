/*
 * Drives a native picture-in-picture mixing filter. Geometry and layer properties are recorded
 * through Keep and pushed in groups: UpdatePIPPosition sends only X, Y, Width and Height,
 * UpdatePIPLayer sends only names starting with PIPLayer, and ApplyMode sends Mode on its own as
 * its name string. Reset drops all recorded values, returns Mode to Static and sends a Reset
 * command.
 */
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSPIPSource : DSCompositeFilter
    {
        public DSPIPSource()
        {
            Name = "PIP";
        }

        public IBaseFilter BaseFilter
        {
            get { return Filter; }
        }

        public PIPMode Mode { get; set; }

        public int X { set { Keep(value); } }

        public int Y { set { Keep(value); } }

        public int Width { set { Keep(value); } }

        public int Height { set { Keep(value); } }

        public int PIPLayerAlpha { set { Keep(value); } }

        /// <summary>
        /// Transparency, FlipX and FlipY just forward to the PIPLayer setters, which are the values
        /// UpdatePIPLayer selects.
        /// </summary>
        public int Transparency { set { PIPLayerAlpha = value; } }

        public bool PIPLayerFlipX { set { Keep(value); } }

        public bool FlipX { set { PIPLayerFlipX = value; } }

        public bool PIPLayerFlipY { set { Keep(value); } }

        public bool FlipY { set { PIPLayerFlipY = value; } }

        public override bool Init(IFilterGraph2 graph)
        {
            return CreateMain(graph, VFNativeFilters.PIP);
        }

        public void Reset()
        {
            Settings.Clear();
            Mode = PIPMode.Static;
            Apply("Reset", true);
        }

        private void Apply(string name, object value)
        {
            IVFFilterSettings settings = Filter as IVFFilterSettings;
            // One error covers both cases: the settings interface is missing, or the filter
            // rejects the parameter.
            if (settings == null || settings.SetParam(name, value) != 0)
            {
                RaiseError("PIP filter interface is not available");
            }
        }

        public void ApplyMode()
        {
            // Mode is a plain property rather than a recorded setting, so it reaches the filter
            // only through this call.
            Apply("Mode", Mode.ToString());
        }

        public int ConnectInput(IFilterGraph2 graph, IPin pin)
        {
            return ConnectIn(graph, pin);
        }

        public int ConnectInput(IFilterGraph2 graph, int index, IPin pin)
        {
            return ConnectInX(graph, index, pin);
        }

        public void UpdatePIPPosition()
        {
            PushSettings(Filter, name => name == "X" || name == "Y" || name == "Width" || name == "Height");
        }

        public void UpdatePosition()
        {
            UpdatePIPPosition();
        }

        public void UpdatePIPLayer()
        {
            PushSettings(Filter, name => name.StartsWith("PIPLayer"));
        }
    }
}
