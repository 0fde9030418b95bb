using System;
using System.Runtime.InteropServices;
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

        public void SetAudioFormat(IPin pin, string format)
        {
            if (!(pin is IAMStreamConfig config) || config.GetNumberOfCapabilities(out int count, out int size) != 0)
            {
                return;
            }

            IntPtr caps = Marshal.AllocCoTaskMem(Math.Max(size, Marshal.SizeOf(typeof(AudioStreamConfigCaps))));
            try
            {
                for (int i = 0; i < count; i++)
                {
                    if (config.GetStreamCaps(i, out AMMediaType mt, caps) == 0 && mt != null)
                    {
                        bool match = VFEnumMediaType.Describe(mt) == format;
                        if (match && config.SetFormat(mt) < 0)
                        {
                            RaiseError("Unable to set audio format " + format);
                        }

                        DsUtils.FreeAMMediaType(mt);
                        if (match)
                        {
                            return;
                        }
                    }
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(caps);
            }
        }
    }
}
