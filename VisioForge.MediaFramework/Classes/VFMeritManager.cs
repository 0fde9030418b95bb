/*
 * Empty class with no fields, properties or methods.
 */
namespace VisioForge.MediaFramework.Classes
{
    public class VFMeritManager
    {
    }
}
