namespace VisioForge.MediaFramework.VisioForge
{
    public static class EffectTypes
    {
        public const int evTextLogo = EffectType.TextLogo;
        public const int evGraphicalLogo = EffectType.GraphicalLogo;
    }
}
