/*
 * Describes one crossbar output with its label, pin index, routed input, related pin and the
 * inputs listed for it; RoutedTo and RelatedPinIndex start at -1.
 */
using System.Collections.Generic;

namespace VisioForge.MediaFramework.DS
{
    public class VFCrossBarOutputPin
    {
        public string Name { get; set; }

        public int PinIndex { get; set; }

        public int RoutedTo { get; set; } = -1;

        public int RelatedPinIndex { get; set; } = -1;

        public List<VFCrossBarInputPin> InputPins { get; } = new List<VFCrossBarInputPin>();

        /// <summary>
        /// Names beginning with "Audio" get an audio suffix; every other name, including null, gets
        /// a video suffix.
        /// </summary>
        public override string ToString()
        {
            return Name + (Name != null && Name.StartsWith("Audio") ? " Audio Output" : " Video Output");
        }
    }
}
