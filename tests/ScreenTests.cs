/*
 * Tests a capture object's on-screen output: OSD layers, picture-in-picture mixing, extra screens
 * and renderer display settings. Each test builds a shown form and a panel through Make and
 * configures the capture before or after Start. It then inspects the renderer filter, either
 * exposed as dsMainScreen or read from private fields through SlaveRun. Rectangles, pixels and
 * graph text are compared against values worked out from the 320x240 preview. Rect reads the
 * mixer's normalized output rectangle, where 0 and 1 are the window's left/top and right/bottom
 * edges. The last two tests check calls that must return false on bad input.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DirectShowLib;
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using VisioForge.MediaFramework.Classes;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class ScreenTests
    {
        // A 320x240 panel on a shown form, previewing Virtual Camera 1 at 320x240.
        private static VideoCaptureSlave Make(Form form, VFVideoRenderer renderer)
        {
            // The panel size equals the capture format size, which is why the expected rectangles
            // later use 320 and 240 for both the video and the window.
            var panel = new Panel { Size = new Size(320, 240) };
            form.Controls.Add(panel);
            // Show creates the form's and panel's window handles before the capture object is
            // built around the panel.
            form.Show();
            return new VideoCaptureSlave(panel) { Video_CaptureDevice = "Virtual Camera 1", Video_CaptureFormat = "320x240 RGB24", Audio_PlayAudio = false, Audio_RecordAudio = false, Video_Renderer = renderer, Mode = VFVideoCaptureMode.VideoPreview };
        }

        /// <summary>
        /// Reads the normalized rectangle the VMR-9 mixer holds for one input stream: 0 is the main
        /// camera and 1 the first mixed-in source. Callers must have chosen the VMR9 renderer for
        /// the cast to work.
        /// </summary>
        private static NormalizedRect Rect(VideoCaptureSlave capture, int stream)
        {
            ((IVMRMixerControl9)capture.dsMainScreen.Filter).GetOutputRect(stream, out NormalizedRect rect);
            return rect;
        }

        [Fact]
        public void OsdLayerHoldsWhatWasDrawnAndApplyHandsItToTheMixer()
        {
            // A solid-blue 20x20 PNG lets the later pixel checks look for exact blue wherever the
            // image was drawn.
            string image = SlaveRun.Temp("osd.png");
            using (var blue = new Bitmap(20, 20))
            {
                Graphics.FromImage(blue).Clear(Color.Blue);
                blue.Save(image, ImageFormat.Png);
            }

            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.VMR9))
            {
                capture.Start();
                var vmr = (VideoMixingRenderer9)capture.dsMainScreen.Filter;
                Assert.True(capture.OSD_Init());
                // Layer 0 sits at (10, 20) with size 200x100. The 8x8 layer exists only to be
                // deleted, which leaves layer 0 as the only one.
                Assert.True(capture.OSD_Layers_Create(10, 20, 200, 100));
                Assert.True(capture.OSD_Layers_Create(0, 0, 8, 8));
                Assert.True(capture.OSD_Layers_Delete(1));
                Assert.True(capture.OSD_Layers_Draw_Text(0, 0, 0, "OSD", new Font(FontFamily.GenericSansSerif, 30), Color.Red));
                // The plain draw puts the image's top-left at (100, 10), so layer pixel (110, 20)
                // falls inside its 20x20 area. The Ex draw is checked at (185, 85), inside the
                // 40x40 box that starts at (150, 50).
                Assert.True(capture.OSD_Layers_Draw_ImageFromFile(0, image, 100, 10, false, Color.Black));
                Assert.True(capture.OSD_Layers_Draw_ImageFromFileEx(0, image, 0, 0, 10, 10, 150, 50, 40, 40, false, Color.Black));
                Assert.True(capture.OSD_Layers_SetTransparency(0, 128));
                Assert.True(capture.OSD_Layers_GetBitmap(0, out Bitmap layer));
                Assert.Equal(Color.Blue.ToArgb(), layer.GetPixel(110, 20).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), layer.GetPixel(185, 85).ToArgb());
                // (195, 5) is outside the text and both images, so alpha 0 there shows that
                // undrawn parts of a layer start transparent.
                Assert.Equal(0, layer.GetPixel(195, 5).A);
                // Contains tolerates any text shape; it only needs one exactly red pixel somewhere
                // in the top-left 90x50 block.
                Assert.Contains(Color.Red.ToArgb(), Pixels(layer, new Rectangle(0, 0, 90, 50)));

                // Apply hands the layer to the mixer as an alpha bitmap. Transparency 128 arrives
                // as 128 / 255 ≈ 0.502 in fAlpha.
                Assert.True(capture.OSD_Layers_Apply(0));
                Assert.True(vmr.HasAlphaBitmap);
                Assert.Equal(128 / 255f, vmr.AlphaBitmap.fAlpha);
                // The surface spans the whole 320x240 video and the layer is placed at its origin.
                // Layer pixel (110, 20) plus the origin (10, 20) gives surface pixel (120, 40),
                // and the text block moves to (10, 20).
                Bitmap surface = vmr.AlphaBitmap.pDDS.Bitmap;
                Assert.Equal(new Size(320, 240), surface.Size);
                Assert.Equal(Color.Blue.ToArgb(), surface.GetPixel(120, 40).ToArgb());
                Assert.Contains(Color.Red.ToArgb(), Pixels(surface, new Rectangle(10, 20, 90, 50)));

                // Clearing the layers also takes the alpha bitmap off the mixer, as the next
                // assertion checks.
                capture.OSD_Layers_Clear();
                Assert.False(vmr.HasAlphaBitmap);
                Assert.True(capture.OSD_Destroy());
                capture.Stop();
            }
        }

        /// <summary>
        /// Collects the ARGB value of every pixel in the area, column by column, so callers can
        /// test whether a colour appears anywhere in it. Right and Bottom are exclusive, so a 90x50
        /// area yields 4500 values.
        /// </summary>
        private static List<int> Pixels(Bitmap bitmap, Rectangle area)
        {
            var pixels = new List<int>();
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    pixels.Add(bitmap.GetPixel(x, y).ToArgb());
                }
            }

            return pixels;
        }

        [Fact]
        public void PipDeviceIsMixedBesideTheMainCameraAtItsPosition()
        {
            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.VMR9))
            {
                capture.PIP_Type = VFPIPType.Simple;
                capture.PIP_Mode = VFPIPMode.MainScreenOnly;
                // The crossbar lists Virtual Camera 2's inputs as Tuner, Composite, SVideo, so
                // Composite is input index 1, which the routing check later expects.
                Assert.True(capture.PIP_Devices_GetCrossbar("Virtual Camera 2"));
                Assert.Equal(new[] { "Tuner", "Composite", "SVideo" }, capture.PIP_Devices_GetCrossbarInputs());
                // Adding and then clearing Virtual Camera 1 checks that Clear empties the list,
                // leaving only Virtual Camera 2 with its Composite input at Start.
                Assert.True(capture.PIP_Devices_Add("Virtual Camera 1", "320x240 RGB24", false, 0));
                capture.PIP_Devices_Clear();
                Assert.True(capture.PIP_Devices_Add_Ex("Virtual Camera 2", "320x240 RGB24", false, 0, "Composite", 0, 0, 80, 60));
                // Positions are in window pixels. (160, 120) with size 160x120 normalizes to left
                // 160/320 = 0.5, top 120/240 = 0.5, right 320/320 = 1 and bottom 240/240 = 1,
                // replacing the 80x60 box given to Add_Ex.
                Assert.True(capture.PIP_Devices_SetPosition("Virtual Camera 2", 160, 120, 160, 120));
                capture.Start();

                // The PIP camera's capture pin feeds the mixer's second input, which is why its
                // rectangle is read as stream 1.
                Assert.Contains("VMR Input1 -> Virtual Camera 2 / Capture", SlaveRun.Graph(capture));
                IBaseFilter crossbar;
                SlaveRun.Field<IFilterGraph2>(capture, "filterGraph").FindFilterByName("Virtual Crossbar", out crossbar);
                ((IAMCrossbar)crossbar).get_IsRoutedTo(0, out int routed);
                Assert.Equal(1, routed);
                Assert.Equal(new NormalizedRect(0.5f, 0.5f, 1, 1), Rect(capture, 1));

                capture.PIP_MainScreen_SetRect(0, 0, 160, 120, true);
                // A position change while running reaches the mixer at once: (160, 0, 160, 120)
                // gives (0.5, 0, 1, 0.5).
                Assert.True(capture.PIP_Devices_SetPosition("Virtual Camera 2", 160, 0, 160, 120));
                Assert.Equal(new NormalizedRect(0.5f, 0, 1, 0.5f), Rect(capture, 1));
                // The main-screen rectangle (0, 0, 160, 120) is checked only after Screen_Update
                // and must read (0, 0, 0.5, 0.5). The PIP rectangle must come through the update
                // unchanged.
                capture.Screen_Update();
                Assert.Equal(new NormalizedRect(0, 0, 0.5f, 0.5f), Rect(capture, 0));
                Assert.Equal(new NormalizedRect(0.5f, 0, 1, 0.5f), Rect(capture, 1));
                capture.Stop();
            }
        }

        [Fact]
        public void EachAddedScreenGetsItsOwnRendererBehindATee()
        {
            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.EVR))
            {
                var screen = new Panel { Size = new Size(200, 100) };
                form.Controls.Add(screen);
                // Two extra screens are registered before Start, each with its own window and
                // size: the panel at 200x100 and the form itself at 100x100.
                capture.MultiScreen_AddScreen(screen.Handle, 200, 100);
                capture.MultiScreen_AddScreen(form.Handle, 100, 100);
                capture.Start();

                string graph = SlaveRun.Graph(capture);
                // With the main screen and two extra screens, the tee's third output must feed the
                // renderer carrying the 0002 suffix.
                Assert.Contains("Output3 -> Enhanced Video Renderer 0002 / Input", graph);
                // Index 0 of the private additionalScreens list is expected to be the first screen
                // added, whose video window must be the panel's handle.
                var second = (EnhancedVideoRenderer)SlaveRun.Field<List<DSScreen>>(capture, "additionalScreens")[0].Filter;
                Assert.Equal(screen.Handle, second.VideoWindow);
                // WaitFor polls until this renderer reports frames, showing that the tee branch
                // carries video.
                Assert.True(SlaveRun.WaitFor(() => second.FramesRendered > 0));

                // After these settings and a resize to 80x60, screen 0's renderer must report
                // source left 1 and right 0 (a horizontally mirrored source), a target ending at
                // (80, 60) and no aspect-ratio mode.
                capture.MultiScreen_SetParameters(0, true, true, false);
                capture.MultiScreen_UpdateSize(0, 80, 60);
                var source = new MFVideoNormalizedRect();
                var target = new MFRect();
                second.GetVideoPosition(source, target);
                second.GetAspectRatioMode(out MFVideoAspectRatioMode aspect);
                Assert.Equal(MFVideoAspectRatioMode.None, aspect);
                Assert.Equal(new[] { 1f, 0f, 80, 60 }, new[] { source.left, source.right, target.right, target.bottom });
                capture.Stop();

                // Clear takes effect at the next Start: with no extra screens, the rebuilt graph
                // has no Infinite Pin Tee.
                capture.MultiScreen_Clear();
                capture.Start();
                Assert.DoesNotContain("Infinite Pin Tee", SlaveRun.Graph(capture));
                capture.Stop();
            }
        }

        [Fact]
        public void ScreenSettingsReachTheRenderer()
        {
            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.VMR9))
            {
                int filled = 0;
                // Counts OnWPFFillParameters so the test can check that a single Screen_Update
                // raises it exactly once.
                capture.OnWPFFillParameters += (s, e) => filled++;
                capture.Screen_Flip_Horizontal = true;
                // The expected source (100, 70, 160, 120) is a 160x120 window centered in the
                // 320x240 frame at (80, 60), moved by the shifts (20, 10).
                capture.Screen_Zoom_Ratio = 100;
                capture.Screen_Zoom_ShiftX = 20;
                capture.Screen_Zoom_ShiftY = 10;
                capture.Video_Renderer_Deinterlace_UseDefault = false;
                capture.Video_Renderer_Deinterlace_Mode = "PixelAdaptive";
                capture.Start();

                var vmr = (VideoMixingRenderer9)capture.dsMainScreen.Filter;
                DsRect source = new DsRect(), target = new DsRect();
                vmr.GetVideoPosition(source, target);
                Assert.Equal(new Rectangle(100, 70, 160, 120), source.ToRectangle());
                Assert.Equal(new Rectangle(0, 0, 320, 240), target.ToRectangle());
                // Horizontal flip shows in the mixer rectangle as swapped left and right: (1, 0,
                // 0, 1).
                Assert.Equal(new NormalizedRect(1, 0, 0, 1), Rect(capture, 0));
                vmr.GetAspectRatioMode(out VMR9AspectRatioMode aspect);
                Assert.Equal(VMR9AspectRatioMode.LetterBox, aspect);
                // The renderer must report the deinterlace GUID the test pairs with the
                // PixelAdaptive name.
                vmr.GetDeinterlaceMode(-1, out System.Guid mode);
                Assert.Equal(new System.Guid("0e85cb93-3046-4ff0-aecc-d58cb5f035fd"), mode);

                int before = filled;
                capture.Screen_Stretch = true;
                capture.Screen_Flip_Horizontal = false;
                capture.Screen_Flip_Vertical = true;
                // One Screen_Update applies stretch and both flips together. The aspect mode
                // becomes None, and vertical flip swaps top and bottom: (0, 1, 1, 0).
                capture.Screen_Update();
                Assert.Equal(before + 1, filled);
                vmr.GetAspectRatioMode(out aspect);
                Assert.Equal(VMR9AspectRatioMode.None, aspect);
                Assert.Equal(new NormalizedRect(0, 1, 1, 0), Rect(capture, 0));
                capture.Stop();
            }
        }

        [Fact]
        public void DrawingAMissingImageFileReturnsFalse()
        {
            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.VMR9))
            {
                // The layer is made without OSD_Init or Start. The draw call must still report a
                // missing file by returning false.
                capture.OSD_Layers_Create(0, 0, 100, 100);
                Assert.False(capture.OSD_Layers_Draw_ImageFromFile(0, SlaveRun.Temp("missing.png"), 0, 0, false, Color.Black));
            }
        }

        [Fact]
        public void DeletingAPipDeviceNeverAddedReturnsFalse()
        {
            using (var form = new Form())
            using (VideoCaptureSlave capture = Make(form, VFVideoRenderer.VMR9))
            {
                // Only Virtual Camera 2 is in the list, so deleting Virtual Camera 1 names a
                // device never added and must return false.
                capture.PIP_Devices_Add("Virtual Camera 2", "320x240 RGB24", false, 0);
                Assert.False(capture.PIP_Devices_Delete("Virtual Camera 1"));
            }
        }
    }
}
