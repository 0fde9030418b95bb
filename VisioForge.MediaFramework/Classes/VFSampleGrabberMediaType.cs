/*
 * Names the three ways a sample grabber's media type can be specified.
 */
namespace VisioForge.MediaFramework.Classes
{
    public enum VFSampleGrabberMediaType
    {
        MajorType,
        Subtype,
        Full
    }
}
