namespace VisioForge.MediaFramework.VisioForge
{
    // The effect list of an effects filter, as IVFEffects45.effect: `+` adds an effect to the filter, `-` removes one by id.
    public sealed class VFEffectList
    {
        private readonly IVFEffects45 owner;

        public VFEffectList(IVFEffects45 owner)
        {
            this.owner = owner;
        }

        public int Count => owner.get_effect_count();

        public VFVideoEffect.Settings this[int index] => owner.get_effect(index);

        public static VFEffectList operator +(VFEffectList list, VFVideoEffect.Settings settings)
        {
            list.owner.add_effect(settings);
            return list;
        }

        public static VFEffectList operator -(VFEffectList list, int id)
        {
            list.owner.remove_effect(id);
            return list;
        }
    }
}
