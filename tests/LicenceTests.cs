using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class LicenceTests
    {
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
                Thread.Sleep(300);
                Bitmap frame = new Bitmap(capture.Frame_GetCurrent());
                capture.Stop();

                Assert.Equal(VFVideoCaptureStatus.Stopping, capture.Status);
                bool white = false;
                for (int x = 120; x < 320 && !white; x++)
                {
                    for (int y = 30; y < 54 && !white; y++)
                    {
                        Color c = frame.GetPixel(x, y);
                        white = c.R == 255 && c.G == 255 && c.B == 255;
                    }
                }

                Assert.True(white, "the watermark's white text is in the frame");
            }
        }
    }
}
