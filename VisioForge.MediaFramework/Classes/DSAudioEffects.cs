using System;
using System.Collections.Generic;
using System.Linq;
using DirectShowLib;
using VisioForge.MediaFramework.AudioEffects;

namespace VisioForge.MediaFramework.Classes
{
    // Wrapper of the audio effects (DSP) filter: the effect chain pushed to the filter, equalizer presets, and the
    // dynamic amplifier's gain followed from the PCM the filter passes on.
    public class DSAudioEffects : DSBaseFilter
    {
        public const string ClsidString = "7A1C5C2E-4B1D-4E0F-9B57-0E6C2B1A7F02";

        public static readonly Guid CLSID = new Guid(ClsidString);

        private readonly List<VFDSPFilter> filters = new List<VFDSPFilter>();

        private readonly VFPCMCallback pcmCallback;

        private readonly VUMeter meter = new VUMeter();

        public DSAudioEffects()
        {
            Name = "VisioForge Audio Effects";
            ClassID = CLSID;
            pcmCallback = OnPCM;
        }

        public List<string> EqualizerPresets { get; } = new List<string>(VFDSPFilter.EqualizerPresetTable.Keys);

        public IVFAudioEffects Intf { get; private set; }

        public VFDSPFilter this[int index] => Filters_Get(index);

        public void Filters_Add(VFDSPFilter filter)
        {
            lock (filters)
            {
                filters.Add(filter);
            }

            Push();
        }

        public VFDSPFilter Filters_Get(int id)
        {
            lock (filters)
            {
                return filters[id];
            }
        }

        public int Filters_Count()
        {
            lock (filters)
            {
                return filters.Count;
            }
        }

        public void Filters_Clear()
        {
            lock (filters)
            {
                filters.Clear();
            }

            Push();
        }

        public override bool Init(IFilterGraph2 graph)
        {
            return base.Init(graph) && InitIntf();
        }

        public override bool InitIntf()
        {
            Intf = Filter as IVFAudioEffects;
            if (Intf == null)
            {
                RaiseError("Audio effects filter interface not available");
                return false;
            }

            Intf.set_pcm_callback(pcmCallback);
            Push();
            return true;
        }

        public override void Clear()
        {
            try
            {
                Intf?.set_pcm_callback(null);
            }
            catch
            {
            }

            Intf = null;
            base.Clear();
        }

        private void Push()
        {
            try
            {
                VFDSPFilter[] list;
                lock (filters)
                {
                    list = filters.ToArray();
                }

                Intf?.set_filters(list);
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message);
            }
        }

        private void OnPCM(IntPtr buffer, int bufferLen, int sampleRate, int channels, int bitsPerSample)
        {
            VFDSPFilter[] dynamic;
            lock (filters)
            {
                dynamic = filters.Where(f => f.Enabled && f.FilterType == DCFilterType.DynamicAmplify).ToArray();
            }

            int bytesPerSecond = sampleRate * channels * bitsPerSample / 8;
            if (dynamic.Length == 0 || bytesPerSecond <= 0)
            {
                return;
            }

            meter.SampleRate = sampleRate;
            meter.Channels = channels;
            meter.BitsPerSample = bitsPerSample;
            meter.BlockAlign = channels * bitsPerSample / 8;
            meter.ProcessPCM(buffer, bufferLen);
            double peak = meter.Levels.DefaultIfEmpty(0).Max();
            foreach (VFDSPFilter filter in dynamic)
            {
                filter.UpdateDynamicAmplify(peak, bufferLen * 1000.0 / bytesPerSecond);
            }
        }
    }
}
