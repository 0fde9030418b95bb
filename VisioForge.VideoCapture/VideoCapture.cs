namespace VisioForge.VideoCapture
{
    public static class VideoCapture
    {
        public static bool RegistrySearchOnly { get; set; }
    }
}
