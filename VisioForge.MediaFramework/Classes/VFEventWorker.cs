using System;
using System.Windows.Forms;
using DirectShowLib;

namespace VisioForge.MediaFramework.Classes
{
    public class VFEventWorker : Control
    {
        public const int WM_GRAPHNOTIFY = 0x8000 + 1;

        private IMediaEventEx mediaEvent;

        public event EventHandler<EventCode> OnGraphEvent;

        public void Attach(IMediaEventEx events)
        {
            mediaEvent = events;
            if (events != null && IsHandleCreated)
            {
                events.SetNotifyWindow(Handle, WM_GRAPHNOTIFY, IntPtr.Zero);
            }
        }

        public void Detach()
        {
            if (mediaEvent != null && IsHandleCreated)
            {
                mediaEvent.SetNotifyWindow(IntPtr.Zero, 0, IntPtr.Zero);
            }

            mediaEvent = null;
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GRAPHNOTIFY)
            {
                DispatchEvents();
            }

            base.WndProc(ref m);
        }

        public void DispatchEvents()
        {
            IMediaEventEx events = mediaEvent;
            while (events != null && events.GetEvent(out EventCode code, out IntPtr p1, out IntPtr p2, 0) == 0)
            {
                events.FreeEventParams(code, p1, p2);
                OnGraphEvent?.Invoke(this, code);
            }
        }

        protected override void Dispose(bool disposing)
        {
            Detach();
            base.Dispose(disposing);
        }
    }
}
