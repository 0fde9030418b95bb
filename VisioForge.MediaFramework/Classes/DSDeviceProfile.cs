/*
 * Describes a capture device setup by name: the capture device, tuner, crossbars, mux and
 * encoders, plus TV, radio and BDA flags. It also holds two lists of filter and pin links, one for
 * the source section and one for the encoder section. StringToBool converts text flags.
 */
using System;
using System.Collections.Generic;
using VisioForge.Types;

namespace VisioForge.MediaFramework.Classes
{
    public class DSDeviceProfile
    {
        public string CaptureDevice { get; set; }

        public string Name { get; set; }

        public string DeviceType { get; set; }

        public bool TV { get; set; }

        public bool Radio { get; set; }

        public VFBDAType? BDA { get; set; }

        public bool BDAAnalogTV { get; set; }

        public bool CrossbarAutoRoute { get; set; }

        public string TVTuner { get; set; }

        public string CrossbarFilter { get; set; }

        public string AudioCrossbarFilter { get; set; }

        public string Mux { get; set; }

        public string VideoEncoder { get; set; }

        public string AudioEncoder { get; set; }

        public List<DSConnection> ConnectionsEnc { get; } = new List<DSConnection>();

        public List<DSConnection> ConnectionsSrc { get; } = new List<DSConnection>();

        public static bool StringToBool(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            value = value.Trim();
            // After trimming, only "1", "true" and "yes" in any case are true. So " Yes " is true,
            // while "0", "on" and null are false.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }
    }
}
