namespace VisioForge.MediaFramework.VisioForge
{
    // Effect ids of the effects filter (smp.Type). 0 text logo, 1 image logo, 40..47 VFVideoEffectType.
    public static class EffectType
    {
        public const int TextLogo = 0;
        public const int DeinterlaceBlend = 20;
        public const int DeinterlaceTriangle = 21;
        public const int DeinterlaceCAVT = 22;
        public const int DenoiseCAST = 30;
        public const int DenoiseAdaptive = 31;
        public const int DenoiseMosquito = 32;
    }
}
