namespace VisioForge.MediaFramework.VisioForge
{
    public static class EffectTypes
    {
        public const int evTextLogo = EffectType.TextLogo;
    }
}
