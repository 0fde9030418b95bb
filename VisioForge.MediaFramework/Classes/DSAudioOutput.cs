/*
 * Creates an audio renderer and maps a 0–100 volume and a -100..100 balance onto the renderer's
 * IBasicAudio scale. The two fields hold the last requested values, so the setters work before
 * Init, and Init replays them onto the new filter through Apply. The getters refresh the fields
 * from the filter whenever it answers, and Apply returns quietly when the filter lacks
 * IBasicAudio.
 */
using System;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.MediaFramework.Classes
{
    public class DSAudioOutput : DSBaseFilter
    {
        private int volume = 100;

        private int balance;

        public Guid FilterCategory { get; set; } = DirectShowLib.FilterCategory.AudioRendererCategory;

        public string DeviceMoniker { get; set; }

        public override bool Init(IFilterGraph2 graph)
        {
            Clear();
            Graph = graph;
            DsDevice device = DSHelper.FindDevice(FilterCategory, DeviceMoniker);
            // The code falls back to the first device of the category only when no moniker was
            // given. A moniker that matches nothing is not replaced.
            if (device == null && string.IsNullOrEmpty(DeviceMoniker))
            {
                DsDevice[] all = DsDevice.GetDevicesOfCat(FilterCategory);
                device = all != null && all.Length > 0 ? all[0] : null;
            }

            Filter = DSHelper.CreateDeviceFilter(graph, device, Name ?? device?.Name);
            if (Filter == null)
            {
                RaiseError("Unable to create audio renderer " + DeviceMoniker);
                return false;
            }

            // Pushes any volume and balance that were set before the filter existed.
            Apply();
            return true;
        }

        private IBasicAudio BasicAudio => Filter as IBasicAudio;

        public int Volume
        {
            get
            {
                if (BasicAudio != null && BasicAudio.get_Volume(out int db) == 0)
                {
                    // IBasicAudio volume is in hundredths of a decibel, with -10000 meaning
                    // silence. This is the inverse of Apply's formula, so -602 gives round(100 ×
                    // 10^-0.301) = 50.
                    volume = db <= -10000 ? 0 : (int)Math.Round(100 * Math.Pow(10, db / 2000.0));
                }

                return volume;
            }

            set => SetVolume(value);
        }

        public int Balance
        {
            get
            {
                if (BasicAudio != null && BasicAudio.get_Balance(out int b) == 0)
                {
                    // Integer division truncates toward zero, so -150 becomes -1.
                    balance = b / 100;
                }

                return balance;
            }

            set
            {
                balance = Math.Max(-100, Math.Min(100, value));
                Apply();
            }
        }

        public void SetVolume(int value)
        {
            volume = Math.Max(0, Math.Min(100, value));
            Apply();
        }

        private void Apply()
        {
            IBasicAudio audio = BasicAudio;
            if (audio == null)
            {
                return;
            }

            // Volume 50 gives round(2000 × log10 0.5) = -602 and volume 1 gives -4000. Volume 0
            // maps straight to -10000 because log10 0 is undefined.
            int db = volume <= 0 ? -10000 : Math.Max(-10000, (int)Math.Round(2000 * Math.Log10(volume / 100.0)));
            int hr = audio.put_Volume(db);
            if (hr >= 0)
            {
                // Balance is written only when the volume call succeeded. Multiplying by 100 maps
                // -100..100 onto -10000..10000.
                hr = audio.put_Balance(balance * 100);
            }

            if (hr < 0)
            {
                RaiseError("Unable to set audio volume: " + DsError.GetErrorText(hr));
            }
        }
    }
}
