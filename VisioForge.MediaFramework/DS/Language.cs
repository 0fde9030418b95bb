/*
 * Holds a user-facing error message for picture-in-picture setup.
 */
namespace VisioForge.MediaFramework.DS
{
    public static class Language
    {
        public const string LIB_VIDCAP_PIP_EVR_REQUIRED = "Picture-in-picture needs the VMR-9 video renderer.";
    }
}
