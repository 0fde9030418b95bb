namespace VisioForge.MediaFramework.VisioForge
{
    // Main interface of the video effects filter: frame callbacks (its parameters go through DS.IVFFilterSettings).
    public interface IVFVideoEffectsPro
    {
        void set_sg_callback_24(VFFrameCallback callback);

        void set_sg_callback_32(VFFrameCallback callback);
    }
}
