/*
 * Declares three PIPMode values; nothing in these classes reads them.
 */
namespace VisioForge.MediaFramework.Classes
{
    public enum PIPMode
    {
        Static,
        Dynamic,
        Transparent
    }
}
