// Stands in for the maker's screen capture source filter: frames of the set region (or the full screen) at the set
// frame rate, grabbed with Graphics.CopyFromScreen when a local X display is there (Mono crashes without one), else a
// moving test pattern of the region's size; Left/Top/Right/Bottom may change while it runs (the frame size stays).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.ScreenCapture), StandInFilter("Screen Capture", null)]
    public class ScreenCaptureFilter : NativeSource
    {
        private readonly StandInPin output;

        private bool screenWorks = DisplayAvailable();

        public ScreenCaptureFilter() : base("Screen Capture")
        {
            output = AddOutputPin("Output", Formats.Video(MediaSubType.RGB24, 640, 480, 24, 1000000));
        }

        private static bool DisplayAvailable()
        {
            string display = Environment.GetEnvironmentVariable("DISPLAY") ?? string.Empty;
            int colon = display.IndexOf(':');
            if (colon != 0)
            {
                return false;
            }

            string number = display.Substring(1).Split('.')[0];
            return System.IO.File.Exists("/tmp/.X11-unix/X" + number);
        }

        private Rectangle Region
        {
            get
            {
                if (Get("FullScreen", false))
                {
                    return new Rectangle(0, 0, Get("ScreenWidth", 1024), Get("ScreenHeight", 768));
                }

                int left = Get("Left", 0), top = Get("Top", 0);
                return new Rectangle(left, top, Math.Max(Get("Right", 640) - left, 16), Math.Max(Get("Bottom", 480) - top, 16));
            }
        }

        private double Rate
        {
            get { return Math.Max(Get("FrameRate", 10.0), 0.1); }
        }

        protected override void OnParam(string name, object value)
        {
            if (name == "Apply" && !output.IsConnected)
            {
                Rectangle region = Region;
                output.MediaTypes.Clear();
                output.MediaTypes.Add(Formats.Video(MediaSubType.RGB24, region.Width, region.Height, 24, (long)(10000000 / Rate)));
            }
        }

        protected override void Loop()
        {
            VideoInfoHeader info = Formats.GetVideoInfo(output.ConnectedType);
            int width = info.BmiHeader.Width, height = Math.Abs(info.BmiHeader.Height), stride = (width * 3 + 3) & ~3;
            long frameTime = info.AvgTimePerFrame > 0 ? info.AvgTimePerFrame : (long)(10000000 / Rate);
            byte[] frame = new byte[stride * height];
            int number = 0;
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                while (!Stopping)
                {
                    DateTime due = DateTime.UtcNow.AddTicks(frameTime);
                    if (!Grab(bitmap, frame, stride))
                    {
                        Pattern(frame, width, height, stride, number);
                    }

                    Push(output, frame, frame.Length, frameTime);
                    number++;
                    TimeSpan wait = due - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero)
                    {
                        Thread.Sleep(wait);
                    }
                }
            }
        }

        private bool Grab(Bitmap bitmap, byte[] frame, int stride)
        {
            if (!screenWorks)
            {
                return false;
            }

            try
            {
                Rectangle region = Region;
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(region.Left, region.Top, 0, 0, bitmap.Size);
                }

                BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + data.Stride * (bitmap.Height - 1 - y), frame, y * stride, Math.Min(stride, data.Stride));
                }

                bitmap.UnlockBits(data);
                return true;
            }
            catch (Exception)
            {
                // After the first failure, capture stays off for the life of this filter object.
                // Every later frame is the test pattern, even if the display becomes usable again,
                // where a real screen grab would keep trying.
                screenWorks = false;
                return false;
            }
        }

        private static void Pattern(byte[] frame, int width, int height, int stride, int number)
        {
            for (int y = 0; y < height; y++)
            {
                int row = y * stride;
                for (int x = 0; x < width; x++)
                {
                    int i = row + x * 3;
                    frame[i] = (byte)(x + number * 4);
                    frame[i + 1] = (byte)(y + number * 2);
                    frame[i + 2] = (byte)((x ^ y) + number);
                }
            }
        }
    }
}
