/*
 * Checks that without an accepted licence the engine marks its output. A preview with a made-up
 * key shows white watermark text in the grabbed frame, and an unlicensed RGB32 recording holds it
 * in the AVI's first video frame. HasWatermark searches one fixed region for pure white through
 * any pixel reader it is given.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class LicenceTests
    {
        // Whether the watermark's white text is where the engine draws it.
        private static bool HasWatermark(Func<int, int, Color> pixel)
        {
            // Scans x 120 to 319 and y 30 to 53, which is 200 * 24 = 4,800 pixels, and stops at
            // the first pure-white one.
            for (int x = 120; x < 320; x++)
            {
                for (int y = 30; y < 54; y++)
                {
                    Color c = pixel(x, y);
                    if (c.R == 255 && c.G == 255 && c.B == 255)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [Fact]
        public void MadeUpKeyRunsRestrictedWithTheWatermark()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = new VideoCaptureSlave(panel))
            {
                capture.SetLicenseKey("ABCDE-FGHIJ-KLMNO-PQRST-1234");
                capture.Video_CaptureDevice = "Virtual Camera 1";
                capture.Audio_PlayAudio = false;
                capture.Audio_RecordAudio = false;
                capture.Mode = VFVideoCaptureMode.VideoPreview;
                capture.Start();
                // A fixed wait instead of polling leaves time for frames to arrive before the
                // grab.
                Thread.Sleep(300);
                Bitmap frame = new Bitmap(capture.Frame_GetCurrent());
                capture.Stop();

                // Right after Stop this engine reports Stopping, not a fully stopped status.
                Assert.Equal(VFVideoCaptureStatus.Stopping, capture.Status);
                Assert.True(HasWatermark(frame.GetPixel), "the watermark's white text is in the frame");
            }
        }

        [Fact]
        public void UnlicensedRgb32RecordingCarriesTheWatermark()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoCapture))
            {
                capture.Video_CaptureDevice = "Virtual Camera 2";
                capture.Video_CaptureFormat = "320x240 RGB32";
                capture.Start();
                Thread.Sleep(300);
                capture.Stop();
                byte[] avi = File.ReadAllBytes(capture.Output_Filename);
                // Finds the first "00dc" chunk id. Its 4-byte size field follows, so the frame
                // data starts 8 bytes after the id.
                int frame = Encoding.ASCII.GetString(avi).IndexOf("00dc") + 8;
                // RGB32 frames are stored bottom-up as blue, green, red and a fourth byte, so
                // pixel (x, y) sits at ((239 - y) * 320 + x) * 4. For example, (120, 30) gives
                // (209 * 320 + 120) * 4 = 268,000 bytes into the frame.
                Assert.True(HasWatermark((x, y) => Color.FromArgb(avi[frame + ((239 - y) * 320 + x) * 4 + 2], avi[frame + ((239 - y) * 320 + x) * 4 + 1], avi[frame + ((239 - y) * 320 + x) * 4])));
            }
        }
    }
}
