namespace VisioForge.MediaFramework.VisioForge
{
    // Effect list interface of the video effects filter. `effect += settings` adds an effect, `effect -= id` removes one.
    public interface IVFEffects45
    {
        VFVideoEffect.Settings effect_settings { set; }

        VFEffectList effect { get; set; }

        void add_effect(VFVideoEffect.Settings settings);

        void remove_effect(int id);

        int get_effect_count();

        VFVideoEffect.Settings get_effect(int index);
    }
}
