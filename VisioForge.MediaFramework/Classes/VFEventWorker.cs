/*
 * A Windows Forms Control subclass that adds no members of its own.
 */
using System.Windows.Forms;

namespace VisioForge.MediaFramework.Classes
{
    public class VFEventWorker : Control
    {
    }
}
