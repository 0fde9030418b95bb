/*
 * Four unsigned edges, with no validation or relation enforced between them.
 */
namespace VisioForge.MediaFramework.Classes
{
    public class VFRect
    {
        public uint Left { get; set; }

        public uint Top { get; set; }

        public uint Right { get; set; }

        public uint Bottom { get; set; }
    }
}
