/*
 * Wraps a native network camera source filter. The property setters only record values through
 * Keep. Init creates the filter in the graph, InitIntf checks that it exposes IVFFilterSettings,
 * and Apply pushes every recorded value at once, so Apply has to follow Init.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSNetworkSource : DSCompositeFilter
    {
        public DSNetworkSource()
        {
            Name = "IP Camera Source";
        }

        public VFIPSource SourceType { set { Keep(value); } }

        public string URL { set { Keep(value); } }

        public bool UseFFMPEG { set { Keep(value); } }

        public bool DebugEnabled { set { Keep(value); } }

        public string DebugFilename { set { Keep(value); } }

        public VFIPHTTPCameraProtocol Protocol { set { Keep(value); } }

        public string Username { set { Keep(value); } }

        public string Password { set { Keep(value); } }

        public int VideoWidth { set { Keep(value); } }

        public int VideoHeight { set { Keep(value); } }

        public override bool Init(IFilterGraph2 graph)
        {
            return CreateMain(graph, VFNativeFilters.NetworkSource);
        }

        public override bool InitIntf()
        {
            return Filter is IVFFilterSettings;
        }

        public void Apply()
        {
            // Hands RaiseError to the native filter as a callback, so errors the filter reports
            // come back through this object's error path.
            Put("ErrorCallback", new Action<string>(RaiseError));
            // Any nonzero result from PushSettings counts as failure and is reported, but the
            // method still returns normally.
            if (PushSettings(Filter) != 0)
            {
                RaiseError("IP camera source interface is not available");
            }
        }
    }
}
