/*
 * Checks that video effects, chroma key, logos, resize and crop, and added or blacklisted
 * DirectShow filters reach a preview graph, both when set before Start and when changed while
 * running. Preview builds the capture with effects switched on, and Filter pulls the private
 * effects filter out of it. Effects reads back that filter's effect list keyed by ID, and Param
 * reads back one named setting. Renderer returns the first graph filter that can report a video
 * size. Each test compares these readings with the values it passed to the setters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.MediaFramework.VisioForge;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class VideoEffectsTests
    {
        /// <summary>
        /// CallerMemberName passes the calling test's name to SlaveRun.Make without writing it at
        /// each call.
        /// </summary>
        private static VideoCaptureSlave Preview(Panel panel, [CallerMemberName] string test = null)
        {
            VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview, test: test);
            capture.Audio_PlayAudio = false;
            capture.Video_Effects_Enabled = true;
            return capture;
        }

        private static DSVideoEffectsPro Filter(VideoCaptureSlave capture)
        {
            return SlaveRun.Field<DSVideoEffectsPro>(capture, "videoEffects");
        }

        private static Dictionary<int, VFVideoEffect.Settings> Effects(VideoCaptureSlave capture)
        {
            VFEffectList list = Filter(capture).EffectsIntf.effect;
            // Keys the list by effect ID. ToDictionary throws on a repeated ID, so if setting an
            // existing ID added a second entry, this read would fail.
            return Enumerable.Range(0, list.Count).Select(i => list[i]).ToDictionary(e => e.ID);
        }

        private static object Param(VideoCaptureSlave capture, string name)
        {
            ((IVFFilterSettings)Filter(capture).Filter).GetParam(name, out object value);
            return value;
        }

        [Fact]
        public void EffectsReachTheFilterAtStartAndLive()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                // IDs 100–102 are set before Start and must all be in the filter once it runs.
                capture.Video_Effects_Filter_Red(100, 0, 0, true, 10, 200, false);
                capture.Video_Effects_Marble(101, 0, 0, true, 2.5, 3);
                capture.Video_Effects_Deinterlace_CAVT(102, 0, 0, true, 9);
                capture.Start();
                var atStart = Effects(capture);
                Assert.Equal(new[] { 100, 101, 102 }, atStart.Keys.OrderBy(k => k).ToArray());
                Assert.Equal((int)VFVideoEffectType.RedFilter, atStart[100].Type);
                Assert.Equal(200, atStart[100].MaxI);
                Assert.Equal(2.5, atStart[101].ScaleD);
                Assert.Equal(9, atStart[102].DeintCAVTThreshold);

                // Live changes: 103 and 104 are added, 101 is set again with scale 4.0 and 100 is
                // removed. The list should become 101–104, with 101 updated in place.
                capture.Video_Effects_ShakeDown(103, 0, 0, true, 7);
                capture.Video_Effect_Ex(104, 0, 0, true, VFVideoEffectType.GreenFilter, 12.5);
                capture.Video_Effects_Marble(101, 0, 0, true, 4.0, 3);
                capture.Video_Effects_Remove(100);
                var live = Effects(capture);
                capture.Stop();
                Assert.Equal(new[] { 101, 102, 103, 104 }, live.Keys.OrderBy(k => k).ToArray());
                Assert.Equal(7, live[103].FactorI);
                Assert.Equal(12.5, live[104].AmountD);
                Assert.Equal(4.0, live[101].ScaleD);
            }
        }

        [Fact]
        public void ChromaKeyReachesTheFilterFromStartAndFromTheSetters()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                capture.ChromaKey_Enabled = true;
                capture.ChromaKey_ContrastHigh = 80;
                capture.ChromaKey_ContrastLow = 15;
                capture.ChromaKey_Color = VFChromaColor.Blue;
                capture.Start();
                // Settings are read back in the order of the names, so that order must match the
                // expected values.
                Assert.Equal(new object[] { true, 80, 15, VFChromaColor.Blue }, new[] { "ChromaKeyEnabled", "ChromaContrastHigh", "ChromaContrastLow", "ChromaColor" }.Select(n => Param(capture, n)).ToArray());
                // Setters called while running must reach the filter without a restart.
                capture.ChromaKey_ContrastHigh = 60;
                capture.ChromaKey_ContrastLow = 20;
                capture.ChromaKey_Color = VFChromaColor.Green;
                Assert.Equal(new object[] { 60, 20, VFChromaColor.Green }, new[] { "ChromaContrastHigh", "ChromaContrastLow", "ChromaColor" }.Select(n => Param(capture, n)).ToArray());
                capture.Stop();
            }
        }

        [Fact]
        public void LogosReachTheFilter()
        {
            string picture = SlaveRun.Temp("logo.png");
            // A blank 16x8 bitmap is enough for the logo file; only its file name is checked.
            using (var bmp = new Bitmap(16, 8))
            {
                bmp.Save(picture);
            }

            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                var errors = new List<string>();
                // Debug_Mode plus the OnError handler collect any reported problem, and the list
                // must stay empty.
                capture.Debug_Mode = true;
                capture.OnError += (s, e) => errors.Add(e.Message);
                capture.Video_Effects_Text_Logo(200, 0, 0, true, "Hello", 5, 6, "Arial", 20, true, false, false, false, Color.Red);
                capture.Video_Effects_Picture_Logo(201, 0, 0, true, picture, 7, 8);
                capture.Start();
                var atStart = Effects(capture);
                Assert.Equal("Hello", atStart[200].TextLogo.Text);
                Assert.Equal(picture, atStart[201].GraphicalLogo.Filename);

                // The text logo is added while running with the longer overload. The next call
                // disables 200 without removing it, and the Ex overload's transparency 50 must
                // show up as TranspLevel.
                capture.Video_Effects_Text_Logo(202, 0, 0, true, "Live", 1, 2, false, "Arial", 12, false, true, false, false, Color.White, Color.Black);
                capture.Video_Effects_Text_Logo_Parameters_Update(200, false);
                capture.Video_Effects_Picture_Logo_Ex(picture, 203, 0, 0, true, 3, 4, null, 50, Color.Black, true);
                var live = Effects(capture);
                capture.Stop();
                Assert.Equal("Live", live[202].TextLogo.Text);
                Assert.False(live[200].Enabled);
                Assert.Equal(50, live[203].GraphicalLogo.TranspLevel);
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void AMissingLogoFileIsReportedAndTheRunGoesOn()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                var errors = new List<string>();
                capture.Debug_Mode = true;
                capture.OnError += (s, e) => errors.Add(e.Message);
                // One missing file is given before Start and one while running. Each must raise an
                // error mentioning .png while the capture stays Started and keeps delivering
                // frames.
                capture.Video_Effects_Picture_Logo(300, 0, 0, true, "/nonexistent/before.png", 0, 0);
                capture.Start();
                capture.Video_Effects_Picture_Logo(301, 0, 0, true, "/nonexistent/live.png", 0, 0);
                Assert.Equal(VFVideoCaptureStatus.Started, capture.Status);
                Assert.Equal(2, errors.Count(e => e.Contains(".png")));
                Assert.True(SlaveRun.WaitFor(() => capture.Frame_GetCurrent() != null));
                capture.Stop();
            }
        }

        [Theory]
        [InlineData(VFResizeMode.SaveRatio, 0, 0, 320, 200)]
        [InlineData(VFResizeMode.Default, 10, 20, 620, 460)]
        public void ResizeAndCropGiveFramesOfTheNewSize(VFResizeMode mode, int cropX, int cropY, int width, int height)
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                capture.Video_ResizeOrCrop_Enabled = true;
                capture.Video_Resize_Mode = mode;
                capture.Video_Resize_NewWidth = 320;
                capture.Video_Resize_NewHeight = 200;
                capture.Video_Resize_LetterBox = true;
                // The same value goes to both Left and Right; Bottom stays at its default.
                capture.Video_Crop_Left = capture.Video_Crop_Right = cropX;
                capture.Video_Crop_Top = cropY;
                capture.Start();
                // Gives the running graph 200 ms before the renderer is asked for its size.
                Thread.Sleep(200);
                Renderer(capture).GetVideoSize(out int w, out int h);
                capture.Stop();
                Assert.Equal(new[] { width, height }, new[] { w, h });
            }
        }

        /// <summary>
        /// Walks the graph's filters and returns the first one the enumerator yields that
        /// implements IBasicVideo, or null. Next returns 0 (S_OK) only while it still fetches a
        /// filter.
        /// </summary>
        private static IBasicVideo Renderer(VideoCaptureSlave capture)
        {
            SlaveRun.Field<IFilterGraph2>(capture, "filterGraph").EnumFilters(out IEnumFilters filters);
            var one = new IBaseFilter[1];
            while (filters.Next(1, one, IntPtr.Zero) == 0)
            {
                if (one[0] is IBasicVideo video)
                {
                    return video;
                }
            }

            return null;
        }

        [Fact]
        public void ThirdPartyFiltersJoinTheGraphAndTheBlacklistKeepsFiltersOut()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = Preview(panel))
            {
                // Each call starts a graph with the current settings, records its text and stops,
                // so one capture object can be compared across three configurations.
                Func<string> graphOfARun = () =>
                {
                    capture.Start();
                    string graph = SlaveRun.Graph(capture);
                    capture.Stop();
                    return graph;
                };
                capture.Video_Filters_Add("Virtual Video Processor");
                capture.Video_Filters_Add("DV Video Encoder");
                string both = graphOfARun();
                Assert.True(capture.Video_Filters_Delete("Virtual Video Processor"));
                // Once Virtual Video Processor is removed, Color Space Converter is blacklisted.
                // The second graph must do without it, and AVI Decompressor is expected in its
                // place.
                capture.DirectShow_Filters_Blacklist_Add("Color Space Converter");
                string blocked = graphOfARun();
                capture.DirectShow_Filters_Blacklist_Clear();
                // Clearing both lists returns to a graph with no added filters, so DV Video
                // Encoder no longer appears.
                capture.Video_Filters_Clear();
                string none = graphOfARun();

                Assert.Contains("Virtual Video Processor / Input", both);
                Assert.Contains("Color Space Converter", both);
                Assert.DoesNotContain("Virtual Video Processor", blocked);
                Assert.DoesNotContain("Color Space Converter", blocked);
                Assert.Contains("AVI Decompressor", blocked);
                Assert.DoesNotContain("DV Video Encoder", none);
            }
        }
    }
}
