// Stands in for the maker's native audio effects (DSP) filter: keeps the effect chain it is given (IVFAudioEffects),
// hands each PCM buffer to the registered callback and passes the audio on unchanged; it applies no effect itself.
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.AudioEffects;
using VisioForge.MediaFramework.Classes;

namespace VisioForge.NativeFilters
{
    [Guid(DSAudioEffects.ClsidString)]
    [StandInFilter("VisioForge Audio Effects", null)]
    public class AudioEffectsFilter : TransformStandIn, IVFAudioEffects
    {
        private VFDSPFilter[] filters = new VFDSPFilter[0];

        private VFPCMCallback callback;

        public AudioEffectsFilter() : base("VisioForge Audio Effects", MediaType.Audio)
        {
        }

        public void set_filters(VFDSPFilter[] list)
        {
            filters = list ?? new VFDSPFilter[0];
        }

        public VFDSPFilter[] get_filters()
        {
            return (VFDSPFilter[])filters.Clone();
        }

        public void set_pcm_callback(VFPCMCallback pcmCallback)
        {
            callback = pcmCallback;
        }

        protected override void Transform(MediaSample sample)
        {
            VFPCMCallback cb = callback;
            AMMediaType type = Input.ConnectedType;
            if (cb == null || type == null || type.formatType != FormatType.WaveEx || type.formatPtr == IntPtr.Zero)
            {
                return;
            }

            var wf = (WaveFormatEx)Marshal.PtrToStructure(type.formatPtr, typeof(WaveFormatEx));
            GCHandle handle = GCHandle.Alloc(sample.Buffer, GCHandleType.Pinned);
            try
            {
                cb(handle.AddrOfPinnedObject(), sample.Length, wf.nSamplesPerSec, wf.nChannels, wf.wBitsPerSample);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
