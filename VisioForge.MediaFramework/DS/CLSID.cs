/*
 * Holds one class identifier constant as a braced GUID string.
 */
namespace VisioForge.MediaFramework.DS
{
    public static class CLSID
    {
        public const string Dmo = "{D990EE14-776C-4723-BE46-3DA2F56F10B9}";
    }
}
