namespace VisioForge.MediaFramework.AudioEffects
{
    // Interface of the audio effects (DSP) filter: the effect chain it applies and a PCM callback.
    public interface IVFAudioEffects
    {
        void set_filters(VFDSPFilter[] filters);

        VFDSPFilter[] get_filters();

        void set_pcm_callback(VFPCMCallback callback);
    }
}
