namespace VisioForge.MediaFramework.OpenCL
{
    public enum DSOpenCLEffect
    {
        Grayscale,
        Invert,
        Sepia,
        Blur
    }
}
