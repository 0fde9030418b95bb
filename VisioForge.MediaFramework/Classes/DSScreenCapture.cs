/*
 * Wraps a native screen capture filter. Its region, cursor, frame rate and full-screen flags are
 * recorded by the property setters through Keep and read back through Value. Init creates the
 * filter and drops the cached settings interface, and InitIntf fetches that interface; until then
 * Update and ApplyParameters send nothing. Update resends only the region and cursor values
 * already recorded, while ApplyParameters pushes all recorded settings and then sends an Apply
 * command.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSScreenCapture : DSCompositeFilter
    {
        private IVFFilterSettings intf;

        public DSScreenCapture()
        {
            Name = "Screen Capture";
        }

        public bool IntfAvailable
        {
            get { return intf != null; }
        }

        public object Intf2
        {
            get { return intf; }
        }

        public int Left { get { return Value<int>(); } set { Keep(value); } }

        public int Top { get { return Value<int>(); } set { Keep(value); } }

        public int Right { get { return Value<int>(); } set { Keep(value); } }

        public int Bottom { get { return Value<int>(); } set { Keep(value); } }

        public bool GrabMouseCursor { set { Keep(value); } }

        public double FrameRate { set { Keep(value); } }

        public bool FullScreen { set { Keep(value); } }

        public override bool Init(IFilterGraph2 graph)
        {
            intf = null;
            return CreateMain(graph, VFNativeFilters.ScreenCapture);
        }

        public override bool InitIntf()
        {
            intf = Filter as IVFFilterSettings;
            return intf != null;
        }

        public void SetFrameRate(double frameRate)
        {
            FrameRate = frameRate;
        }

        public void SetFullScreen(bool fullScreen)
        {
            FullScreen = fullScreen;
        }

        public void Update()
        {
            if (intf == null)
            {
                return;
            }

            // Names missing from Settings are skipped, so values that were never set are not sent
            // as defaults.
            foreach (string name in new[] { "Left", "Top", "Right", "Bottom", "GrabMouseCursor" })
            {
                object value;
                if (Settings.TryGetValue(name, out value))
                {
                    intf.SetParam(name, value);
                }
            }
        }

        public void ApplyParameters()
        {
            // The primary screen size is recorded only for full-screen capture. A failure to read
            // it is reported, but the other settings are still pushed.
            if (Get<bool>("FullScreen"))
            {
                try
                {
                    Rectangle bounds = Screen.PrimaryScreen.Bounds;
                    Put("ScreenWidth", bounds.Width);
                    Put("ScreenHeight", bounds.Height);
                }
                catch (Exception)
                {
                    RaiseError("Unable to read the screen size");
                }
            }

            // Because of short-circuiting, a missing interface skips both the push and the Apply
            // command, and Apply is sent only after a successful push.
            if (intf == null || PushSettings(Filter) != 0 || intf.SetParam("Apply", true) != 0)
            {
                RaiseError("Unable to apply screen capture parameters");
            }
        }

        public override void Clear()
        {
            intf = null;
            base.Clear();
        }
    }
}
