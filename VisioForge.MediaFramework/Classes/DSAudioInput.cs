/*
 * Creates an audio capture filter from a device of the chosen category and lets a caller pick one
 * of a pin's formats by its listed name. SetAudioFormat only acts on pins that expose
 * IAMStreamConfig and silently ignores all others.
 */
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
            // DeviceName wins for the device lookup, with Name as the fallback. For the filter's
            // own name the order is reversed.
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
            if (!(pin is IAMStreamConfig config))
            {
                return;
            }

            // The names are those Audio_CaptureDevice_Formats_Fill lists from the same pin's media types.
            using (var types = new VFEnumMediaType())
            {
                types.AcquirePinTypes(pin);
                for (int i = 0; i < types.Count; i++)
                {
                    // Names must match exactly and the first match wins. If no name matches,
                    // nothing is set and no error is raised.
                    if (types[i] == format)
                    {
                        if (config.SetFormat(types.Items(i)) < 0)
                        {
                            RaiseError("Unable to set audio format " + format);
                        }

                        return;
                    }
                }
            }
        }
    }
}
