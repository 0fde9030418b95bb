// Stands in for OLE's property frame (OleCreatePropertyFrame, olepro32.dll) and the filters' property pages: a plain
// modal window listing the filter's name, its page CLSIDs and its pins with their formats, closed by the user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DirectShowLib.StandIn
{
    public static class PropertyFrame
    {
        /// <summary>
        /// Unlike the OLE call, no property pages are loaded or shown: x, y and lcid are ignored,
        /// only the one object in ppUnk is listed, and 0 is returned once the window is closed.
        /// </summary>
        public static int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y, string lpszCaption, int cObjects, ref object ppUnk, int cPages, IntPtr pPageClsID, int lcid, int dwReserved, IntPtr pvReserved)
        {
            var lines = new List<string> { lpszCaption };
            for (int i = 0; i < cPages; i++)
            {
                var bytes = new byte[16];
                Marshal.Copy(pPageClsID + i * 16, bytes, 0, 16);
                lines.Add("Page " + new Guid(bytes).ToString("B"));
            }

            foreach (var pin in DsFindPin.Pins(ppUnk as IBaseFilter))
            {
                pin.QueryPinInfo(out PinInfo info);
                var mt = new AMMediaType();
                bool connected = pin.ConnectionMediaType(mt) == 0;
                lines.Add(info.dir + " pin " + info.name + ": " + (connected ? Describe(mt) : pin is StandInPin p && p.MediaTypes.Count > 0 ? Describe(p.MediaTypes[0]) : "-"));
            }

            using (var form = new Form { Text = lpszCaption + " Properties", Width = 420, Height = 300, StartPosition = FormStartPosition.CenterParent })
            {
                var list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(lines.ToArray());
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.ShowDialog(hwndOwner == IntPtr.Zero ? null : Control.FromHandle(hwndOwner));
            }

            return 0;
        }

        private static string Describe(AMMediaType mt)
        {
            string sub = typeof(MediaSubType).GetFields().FirstOrDefault(f => f.FieldType == typeof(Guid) && (Guid)f.GetValue(null) == mt.subType)?.Name ?? mt.subType.ToString("B");
            var v = Formats.GetVideoInfo(mt);
            var a = Formats.GetWaveFormat(mt);
            return sub + (v != null ? $" {v.BmiHeader.Width}x{Math.Abs(v.BmiHeader.Height)}" : a != null ? $" {a.nSamplesPerSec} Hz {a.nChannels} ch {a.wBitsPerSample} bit" : string.Empty);
        }
    }
}
