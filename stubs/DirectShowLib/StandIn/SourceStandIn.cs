// Stands in for a live DirectShow source (CSource / a WDM capture driver): while running, one bounded thread per filter
// pushes synthetic samples on every connected output pin at the connected rate (video: moving colour pattern, bottom-up
// RGB24/RGB32 or packed YUV; audio: PCM tone), counting delivered and dropped frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace DirectShowLib.StandIn
{
    public abstract class SourceStandIn : StandInFilter
    {
        private readonly Dictionary<StandInPin, long> indexes = new Dictionary<StandInPin, long>();
        private Thread thread;
        private volatile bool running;
        private bool restart;
        private readonly ManualResetEvent wake = new ManualResetEvent(false);

        protected SourceStandIn(string name) : base(name)
        {
        }

        public int Delivered { get; private set; }

        public int Dropped { get; private set; }

        public int GetNumDropped(out int plDropped)
        {
            plDropped = Dropped;
            return 0;
        }

        public int GetNumNotDropped(out int plNotDropped)
        {
            plNotDropped = Delivered;
            return 0;
        }

        protected virtual long Period(StandInPin pin)
        {
            var v = Formats.GetVideoInfo(pin.ConnectedType);
            if (v != null)
            {
                return v.AvgTimePerFrame > 0 ? v.AvgTimePerFrame : 333333;
            }

            return 1000000;
        }

        protected virtual MediaSample CreateSample(StandInPin pin, long index, long start, long period)
        {
            var mt = pin.ConnectedType;
            byte[] buffer;
            var v = Formats.GetVideoInfo(mt);
            var w = Formats.GetWaveFormat(mt);
            if (v != null)
            {
                var h = v.BmiHeader;
                buffer = new byte[h.ImageSize > 0 ? h.ImageSize : Formats.ImageSize(mt.subType, h.Width, h.Height, h.BitCount)];
                Synthetic.FillVideo(buffer, mt.subType, h.Width, Math.Abs(h.Height), h.BitCount, index);
            }
            else if (w != null)
            {
                int samples = (int)(w.nSamplesPerSec * period / 10000000);
                buffer = new byte[samples * Math.Max(1, (int)w.nBlockAlign)];
                Synthetic.FillTone(buffer, w, index * samples);
            }
            else
            {
                buffer = new byte[mt.sampleSize > 1 ? mt.sampleSize : 120000];
                Synthetic.FillBytes(buffer, index);
            }

            return new MediaSample(buffer, buffer.Length, start, start + period, mt);
        }

        protected override void OnRun()
        {
            if (restart)
            {
                Delivered = Dropped = 0;
                restart = false;
            }

            running = true;
            wake.Reset();
            thread = new Thread(Loop) { IsBackground = true, Name = Name + " source" };
            thread.Start();
        }

        protected override void OnPause()
        {
            EndThread();
        }

        protected override void OnStop()
        {
            EndThread();
            lock (indexes)
            {
                indexes.Clear();
            }

            restart = true;
        }

        private void EndThread()
        {
            running = false;
            wake.Set();
            var t = thread;
            if (t != null && t != Thread.CurrentThread)
            {
                t.Join(5000);
            }

            thread = null;
        }

        /// <summary>
        /// Timestamps come from a stopwatch started with this thread, in 100 ns units, not from the
        /// graph's reference clock and stream start time as in a real live source, so each run
        /// starts them again from zero.
        /// </summary>
        private void Loop()
        {
            var clock = Stopwatch.StartNew();
            var due = new Dictionary<StandInPin, long>();
            while (running)
            {
                var pins = Outputs.Where(p => p.IsConnected).ToList();
                if (pins.Count == 0)
                {
                    wake.WaitOne(100);
                    continue;
                }

                foreach (var p in pins.Where(p => !due.ContainsKey(p)))
                {
                    due[p] = clock.Elapsed.Ticks;
                }

                var next = pins.OrderBy(p => due[p]).First();
                long wait = (due[next] - clock.Elapsed.Ticks) / 10000;
                if (wait > 0 && wake.WaitOne((int)Math.Min(wait, 1000)))
                {
                    break;
                }

                if (!running || clock.Elapsed.Ticks < due[next])
                {
                    continue;
                }

                long period = Math.Max(10000, Period(next));
                long index;
                lock (indexes)
                {
                    indexes.TryGetValue(next, out index);
                    indexes[next] = index + 1;
                }

                // Unlike CSourceStream, which ends its loop when delivery fails, an exception here
                // is only traced and the loop goes on; such a frame counts neither as delivered
                // nor as dropped.
                try
                {
                    next.Deliver(CreateSample(next, index, due[next], period));
                    Delivered++;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(Name + ": " + ex.Message);
                }

                due[next] += period;
                // Dropped counts periods skipped when delivery falls more than one second behind,
                // not frames a driver reports losing; each skip also advances the pin's index so
                // the pattern or tone keeps pace.
                while (clock.Elapsed.Ticks - due[next] > 10000000)
                {
                    due[next] += period;
                    Dropped++;
                    lock (indexes)
                    {
                        indexes[next]++;
                    }
                }
            }
        }
    }

    public static class Synthetic
    {
        private static readonly byte[][] Bars =
        {
            new byte[] { 235, 235, 235 }, new byte[] { 16, 235, 235 }, new byte[] { 235, 235, 16 }, new byte[] { 16, 235, 16 },
            new byte[] { 235, 16, 235 }, new byte[] { 16, 16, 235 }, new byte[] { 235, 16, 16 }, new byte[] { 16, 16, 16 }
        };

        public static void FillVideo(byte[] buffer, Guid subType, int width, int height, int bitCount, long frame)
        {
            if (!Formats.IsRgb(subType) || (bitCount != 24 && bitCount != 32))
            {
                if (subType == MediaSubType.YUY2 || subType == MediaSubType.UYVY)
                {
                    FillYuy2(buffer, width, height, frame, subType == MediaSubType.UYVY);
                }
                else
                {
                    FillBytes(buffer, frame);
                }

                return;
            }

            int bpp = bitCount / 8;
            int stride = ((width * bitCount + 31) / 32) * 4;
            var row = new byte[stride];
            int shift = (int)(frame * 4 % Math.Max(1, width));
            for (int x = 0; x < width; x++)
            {
                var c = Bars[((x + shift) % width) * 8 / width];
                row[x * bpp] = c[0];
                row[x * bpp + 1] = c[1];
                row[x * bpp + 2] = c[2];
                if (bpp == 4)
                {
                    row[x * bpp + 3] = 255;
                }
            }

            for (int y = 0; y < height && (y + 1) * stride <= buffer.Length; y++)
            {
                Buffer.BlockCopy(row, 0, buffer, y * stride, stride);
            }

            int box = Math.Max(4, Math.Min(width, height) / 6);
            int bx = (int)(frame * 3 % Math.Max(1, width - box));
            int by = (int)(frame * 2 % Math.Max(1, height - box));
            byte shade = (byte)(frame * 8 % 256);
            for (int y = by; y < by + box && y < height; y++)
            {
                int o = y * stride + bx * bpp;
                for (int x = 0; x < box && o + bpp <= buffer.Length; x++, o += bpp)
                {
                    buffer[o] = shade;
                    buffer[o + 1] = (byte)(255 - shade);
                    buffer[o + 2] = 255;
                }
            }
        }

        private static void FillYuy2(byte[] buffer, int width, int height, long frame, bool uyvy)
        {
            int stride = width * 2;
            int box = Math.Max(4, Math.Min(width, height) / 6);
            int bx = (int)(frame * 3 % Math.Max(1, width - box));
            int by = (int)(frame * 2 % Math.Max(1, height - box));
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x + 1 < width && y * stride + x * 2 + 3 < buffer.Length; x += 2)
                {
                    bool inBox = y >= by && y < by + box && x >= bx && x < bx + box;
                    byte luma = inBox ? (byte)235 : (byte)(16 + ((x + frame * 4) % width) * 219 / width);
                    byte u = (byte)(inBox ? 128 : 128 + (x * 64 / width) - 32), v = (byte)(128 + (y * 64 / height) - 32);
                    int o = y * stride + x * 2;
                    buffer[o + (uyvy ? 1 : 0)] = luma;
                    buffer[o + (uyvy ? 0 : 1)] = u;
                    buffer[o + (uyvy ? 3 : 2)] = luma;
                    buffer[o + (uyvy ? 2 : 3)] = v;
                }
            }
        }

        public static void FillBytes(byte[] buffer, long index)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte)(i + index * 7);
            }
        }

        public static void FillTone(byte[] buffer, WaveFormatEx format, long firstSample, double frequency = 440)
        {
            int channels = Math.Max(1, (int)format.nChannels);
            int bytes = Math.Max(1, format.wBitsPerSample / 8);
            int frames = buffer.Length / (channels * bytes);
            for (int i = 0; i < frames; i++)
            {
                double s = 0.3 * Math.Sin(2 * Math.PI * frequency * (firstSample + i) / Math.Max(1, format.nSamplesPerSec));
                for (int c = 0; c < channels; c++)
                {
                    int o = (i * channels + c) * bytes;
                    if (bytes == 1)
                    {
                        buffer[o] = (byte)(128 + s * 127);
                    }
                    else
                    {
                        short v = (short)(s * short.MaxValue);
                        buffer[o + bytes - 2] = (byte)v;
                        buffer[o + bytes - 1] = (byte)(v >> 8);
                    }
                }
            }
        }
    }
}
