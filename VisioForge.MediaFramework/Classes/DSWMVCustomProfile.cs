/*
 * Empty class; DSWMVEncoder only holds an instance in WMVProfile.
 */
namespace VisioForge.MediaFramework.Classes
{
    public class DSWMVCustomProfile
    {
    }
}
