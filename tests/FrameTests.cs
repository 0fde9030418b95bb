/*
 * Runs preview and capture graphs on the virtual camera and checks what the engine delivers frame
 * by frame. It covers grabbed frames and their saved files, frame events whose edits reach the
 * recording, the WPF map after an OpenCL invert, and the levels of both motion detectors. SlaveRun
 * supplies configured engines, temp paths, polling and access to engine fields. Each test starts a
 * graph, waits for frames, reads its results and stops the graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.OpenCL;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// Names the engine after the calling test through CallerMemberName and turns audio
        /// playback off.
        /// </summary>
        private static VideoCaptureSlave Preview(Panel panel, [CallerMemberName] string test = null)
        {
            VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview, test: test);
            capture.Audio_PlayAudio = false;
            return capture;
        }

        [Fact]
        public void TheCurrentFrameIsGrabbedSavedAndCopied()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                var errors = new List<string>();
                capture.OnError += (s, e) => errors.Add(e.Message);
                capture.Start();
                // Polls until a frame can be grabbed as a buffer; without a run the buffer is
                // null.
                Assert.True(SlaveRun.WaitFor(() => capture.Frame_GetCurrentAsBuffer() != null));
                Bitmap frame = new Bitmap(capture.Frame_GetCurrent());
                // Each call returns a new Image, which is why the frame is copied once into its
                // own Bitmap above.
                Assert.NotSame(capture.Frame_GetCurrent(), capture.Frame_GetCurrent());
                Assert.Equal(new Size(640, 480), frame.Size);
                // 24-bit RGB: 640 * 3 * 480 = 921,600 bytes.
                Assert.Equal(640 * 3 * 480, capture.Frame_GetCurrentAsBuffer().Length);
                // Samples 64 pixels of row 240 at x = 0, 10, ..., 630. More than two distinct
                // colours rules out a blank or two-tone frame.
                Assert.True(Enumerable.Range(0, 64).Select(x => frame.GetPixel(x * 10, 240)).Distinct().Count() > 2, "the frame holds the camera's picture");

                // Each engine format is saved at quality 85 and read back. The file's RawFormat
                // GUID must match the paired System.Drawing format, and the size must stay
                // 640x480.
                var formats = new Dictionary<VFImageFormat, ImageFormat> { { VFImageFormat.BMP, ImageFormat.Bmp }, { VFImageFormat.JPEG, ImageFormat.Jpeg }, { VFImageFormat.PNG, ImageFormat.Png }, { VFImageFormat.GIF, ImageFormat.Gif }, { VFImageFormat.TIFF, ImageFormat.Tiff } };
                foreach (var format in formats)
                {
                    string file = SlaveRun.Temp("frame." + format.Key);
                    capture.Frame_Save(file, format.Key, 85);
                    using (Image saved = Image.FromFile(file))
                    {
                        Assert.Equal(format.Value.Guid, saved.RawFormat.Guid);
                        Assert.Equal(new Size(640, 480), saved.Size);
                    }
                }

                // With resizing on, later saves are scaled to 160x100; the small file is checked
                // after Stop.
                capture.Frame_Save_Resize = true;
                capture.Frame_Save_Resize_Width = 160;
                capture.Frame_Save_Resize_Height = 100;
                string small = SlaveRun.Temp("frame-small.png");
                capture.Frame_Save(small, VFImageFormat.PNG, 85);
                // Saving into a folder that does not exist is the only failure so far, so exactly
                // one OnError message is expected. Frame_Save must not throw here.
                capture.Frame_Save(Path.Combine(SlaveRun.Temp("no-such-folder"), "frame.png"), VFImageFormat.PNG, 85);
                Assert.Single(errors);

                // A network path keeps its leading pair; here, on Linux, it names a file in the working folder.
                string share = @"\\vf-tests-server\frame.png", cwd = Environment.CurrentDirectory;
                // Saving relative to the temp folder keeps the file out of the test's own folder.
                // The working folder is restored before the assert, so a failure does not leave it
                // changed.
                Environment.CurrentDirectory = Path.GetTempPath();
                capture.Frame_Save(share, VFImageFormat.PNG, 85);
                bool shareSaved = File.Exists(share);
                File.Delete(share);
                Environment.CurrentDirectory = cwd;
                Assert.True(shareSaved);
                // Text is placed on the clipboard first, so ContainsImage can only be true if the
                // copy replaced it.
                Clipboard.SetText("before");
                capture.Frame_CopyToClipboard();
                // Read while the graph still runs and asserted after Stop, so Stop happens even if
                // the copy failed.
                bool copied = Clipboard.ContainsImage();
                capture.Stop();
                using (Image saved = Image.FromFile(small))
                {
                    Assert.Equal(new Size(160, 100), saved.Size);
                }

                Assert.True(copied, "the frame is on the clipboard (Mono's X11 clipboard gives no image back in-process)");
            }
        }

        [Fact]
        public void NothingToGrabWithoutARun()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                string file = SlaveRun.Temp("none.png");
                Assert.Null(capture.Frame_GetCurrent());
                Assert.Null(capture.Frame_GetCurrentAsBuffer());
                capture.Frame_Save(file, VFImageFormat.PNG, 85);
                Assert.False(File.Exists(file));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FrameEventsSeeTheFramesAndUpdateDataChangesTheRecording(bool viaBitmap)
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoCapture, test: "FrameEvents" + viaBitmap))
            {
                int buffers = 0;
                // 0x5A in every byte gives the same colour as Color.FromArgb(0x5A, 0x5A, 0x5A), so
                // both ways of editing must leave pixel (10, 10) grey.
                Color seen = Color.Empty, grey = Color.FromArgb(0x5A, 0x5A, 0x5A);
                // In buffer mode every byte of the frame becomes 0x5A and UpdateData asks for the
                // edit to be kept. In bitmap mode the loop condition ends the loop at once and
                // UpdateData is false, leaving the change to the bitmap handler.
                capture.OnVideoFrameBuffer += (s, e) =>
                {
                    buffers++;
                    for (int i = 0; i < e.BufferLen && !viaBitmap; i++)
                    {
                        e.Frame[i] = 0x5A;
                    }

                    e.UpdateData = !viaBitmap;
                };
                capture.OnVideoFrameBitmap += (s, e) =>
                {
                    if (viaBitmap)
                    {
                        using (Graphics g = Graphics.FromImage(e.Frame))
                        {
                            g.Clear(grey);
                        }

                        e.UpdateData = true;
                    }

                    // Read in both modes; in buffer mode it is grey only if the bitmap event sees
                    // the buffer handler's edit.
                    seen = e.Frame.GetPixel(10, 10);
                };
                capture.Start();
                Assert.True(SlaveRun.WaitFor(() => buffers > 3));
                capture.Stop();
                Assert.Equal(grey.ToArgb(), seen.ToArgb());
                // 0x5A is ASCII 'Z', so one whole edited frame shows up in the file as 921,600 'Z'
                // characters in a row.
                string avi = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(capture.Output_Filename));
                Assert.Contains(new string('Z', 640 * 3 * 480), avi);
            }
        }

        [Fact]
        public void TheWpfMapGetsEachFrameAfterTheOpenCLStep()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                // 640 * 480 * 4 = 1,228,800 bytes: the map holds four bytes per pixel, unlike the
                // three-byte grabbed buffer.
                IntPtr map = Marshal.AllocHGlobal(640 * 480 * 4);
                int frames = 0, inverted = 0;
                capture.Video_Renderer = VFVideoRenderer.WPF;
                capture.OpenCL_Enabled = true;
                // The map pointer is handed over when the engine asks for WPF parameters.
                capture.OnWPFFillParameters += (s, e) => capture.WPFMap = map;
                capture.WPFNewFrameArrived += (s, e) =>
                {
                    frames++;
                    byte[] grabbed = capture.Frame_GetCurrentAsBuffer();
                    // For the first 640 pixels, the map's green byte (offset 1 of 4) must be 255
                    // minus the grabbed frame's green byte (offset 1 of 3), e.g. 200 becomes 55. A
                    // frame counts as inverted only when all 640 match.
                    inverted += Enumerable.Range(0, 640).All(x => Marshal.ReadByte(map, x * 4 + 1) == 255 - grabbed[x * 3 + 1]) ? 1 : 0;
                };
                // The invert effect is added to the engine's OpenCL object before Start.
                SlaveRun.Field<DSOpenCL>(capture, "openCL").Effects.Add(DSOpenCLEffect.Invert);
                capture.Start();
                Assert.True(SlaveRun.WaitFor(() => frames > 2));
                capture.Stop();
                // The map is freed only after Stop, so no frame is written into released memory.
                Marshal.FreeHGlobal(map);
                // Every delivered frame must have been inverted, not just some of them.
                Assert.Equal(frames, inverted);
            }
        }

        [Fact]
        public void BuiltInMotionDetectionRaisesOnMotion()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                var levels = new List<float>();
                capture.MotionDetection_Enabled = true;
                capture.OnMotion += (s, e) => levels.Add(e.Level);
                capture.Start();
                // Waits for at least three motion events, the last one with a level above zero.
                Assert.True(SlaveRun.WaitFor(() => levels.Count > 2 && levels.Last() > 0));
                capture.MotionDetection_Matrix_Width = 4;
                capture.MotionDetection_Matrix_Height = 3;
                // A matrix size set while running is applied by MotionDetection_Update. The
                // filter's MotionMatrix parameter is read back before Stop and must be {4, 3}.
                capture.MotionDetection_Update();
                var filter = (IVFFilterSettings)SlaveRun.Field<DSVideoEffectsPro>(capture, "videoEffects").Filter;
                filter.GetParam("MotionMatrix", out object matrix);
                capture.Stop();
                Assert.Equal(new[] { 4, 3 }, (int[])matrix);
            }
        }

        [Fact]
        public void AForgeMotionIsHigherWhileThePictureMoves()
        {
            // Runs one graph in the given mode and returns its average motion level. The camera
            // preview supplies the moving picture and the screen preview the still one.
            Func<VFVideoCaptureMode, float> level = mode =>
            {
                using (Panel panel = new Panel())
                using (VideoCaptureSlave capture = SlaveRun.Make(panel, mode, test: "AForge" + mode))
                {
                    var levels = new List<float>();
                    capture.Audio_PlayAudio = false;
                    capture.AForge_Motion_Detection_Enabled = true;
                    capture.OnAForgeMotionDetection += (s, e) => levels.Add(e.Level);
                    capture.Start();
                    // The threshold is changed after Start, so the check below shows that
                    // UpdateSettings pushes it into the running detector.
                    capture.AForge_Motion_Detection_DifferenceThreshold = 20;
                    capture.AForge_Motion_Detection_UpdateSettings();
                    Assert.Equal(20, SlaveRun.Field<VisioForge.MediaFramework.AForge.AFMotionDetector>(capture, "motionDetector").DifferenceThreshold);
                    Assert.True(SlaveRun.WaitFor(() => levels.Count > 6));
                    capture.Stop();
                    // Averages the readings from the third one on; the first two are left out.
                    return levels.Skip(2).Average();
                }
            };

            float moving = level(VFVideoCaptureMode.VideoPreview), still = level(VFVideoCaptureMode.ScreenPreview);
            Assert.True(moving > still, moving + " > " + still);
        }
    }
}
