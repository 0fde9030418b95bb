/*
 * Describes one crossbar input: its label, input index, a related pin index defaulting to -1, and
 * availability. ToString returns the label.
 */
namespace VisioForge.MediaFramework.DS
{
    public class VFCrossBarInputPin
    {
        public string Name { get; set; }

        public int InputIndex { get; set; }

        public int RelatedPinIndex { get; set; } = -1;

        public bool Available { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
