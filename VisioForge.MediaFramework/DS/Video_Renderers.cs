namespace VisioForge.MediaFramework.DS
{
    public static class Video_Renderers
    {
        public const string EVR_Name = "Enhanced Video Renderer";

        /// <summary>
        /// The CLSID constants carry braces, unlike those in VFNativeFilters.
        /// </summary>
        public const string VMR9_Clsid = "{51B4ABF3-748F-4E3B-A276-C828330E926A}";

        public const string VMR9_Name = "Video Mixing Renderer 9";

        public const string VR_Clsid = "{6BC1CFFA-8FC1-4261-AC22-CFB4CC38DB50}";

        public const string VR_Name = "Video Renderer";
    }
}
