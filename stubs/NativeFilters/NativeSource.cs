// Stands in for the push thread of the maker's native source filters (CSource): one bounded thread per running source.
using System.Threading;
using DirectShowLib.StandIn;

namespace VisioForge.NativeFilters
{
    public abstract class NativeSource : NativeFilter
    {
        private Thread thread;

        private volatile bool stopping;

        protected NativeSource(string name) : base(name)
        {
        }

        protected bool Stopping
        {
            get { return stopping; }
        }

        protected override void OnRun()
        {
            base.OnRun();
            if (thread == null)
            {
                stopping = false;
                thread = new Thread(Loop) { IsBackground = true, Name = Name };
                thread.Start();
            }
        }

        protected override void OnStop()
        {
            stopping = true;
            Thread old = thread;
            thread = null;
            if (old != null && old != Thread.CurrentThread)
            {
                // Waits at most 3 s for the push thread; DirectShow's CSource waits for its thread
                // with no time limit.
                old.Join(3000);
            }

            base.OnStop();
        }

        protected abstract void Loop();

        protected void Push(StandInPin pin, byte[] data, int length, long duration)
        {
            if (pin.IsConnected && !stopping)
            {
                long start = StreamTime;
                pin.Deliver(new MediaSample(data, length, start, start + duration, pin.ConnectedType));
            }
        }
    }
}
