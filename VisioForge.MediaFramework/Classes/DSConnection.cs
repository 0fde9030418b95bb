/*
 * Holds the names of a source filter and pin and of a destination filter and pin, as stored in
 * DSDeviceProfile's connection lists.
 */
namespace VisioForge.MediaFramework.Classes
{
    public class DSConnection
    {
        public string SrcFilter { get; set; }

        public string SrcPin { get; set; }

        public string DestFilter { get; set; }

        public string DestPin { get; set; }
    }
}
