/*
 * Pairs a crossbar input pin index with an output pin index; InputPin and OutputPin are aliases
 * over the same two values.
 */
namespace VisioForge.MediaFramework.DS
{
    public class VFCrossBarConnections
    {
        public int InPin { get; set; }

        public int OutPin { get; set; }

        public int InputPin
        {
            get => InPin;
            set => InPin = value;
        }

        public int OutputPin
        {
            get => OutPin;
            set => OutPin = value;
        }
    }
}
