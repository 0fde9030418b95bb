using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSAudioInput : DSBaseFilter
    {
        public Guid Category { get; set; } = FilterCategory.AudioInputDevice;

        public string DeviceName { get; set; }

        public override bool Init(IFilterGraph2 graph)
        {
            Clear();
            Graph = graph;
            string device = DeviceName ?? Name;
            Filter = DSHelper.CreateDeviceFilter(graph, DSHelper.FindDevice(Category, device), Name ?? device);
            if (Filter == null)
            {
                RaiseError("Unable to find audio input device " + device);
                return false;
            }

            return true;
        }
    }
}
