/*
 * Records to files in several output formats and checks that each file grows and that the chosen
 * settings reach the filters. Each test gets a fresh temp folder, which Dispose removes, and a
 * VideoCaptureSlave from Make with virtual devices at 10 fps and 320x240 whose errors are
 * collected. Record starts the engine while closing any window, samples the file size twice, reads
 * named settings through IVFFilterSettings from the capture and separate graphs, keeps the graph
 * dump in graph, and stops. Other tests switch files, pause, run a separate capture, dispose an
 * engine and write debug dumps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class CaptureTests : IDisposable
    {
        /// <summary>
        /// Format N gives 32 hex digits without hyphens, so each instance has its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vf-capture-" + Guid.NewGuid().ToString("N"));

        private readonly Panel panel = new Panel();

        /// <summary>
        /// Filled by every engine's OnError; Record prints it on failure and some tests assert its
        /// exact contents.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        /// <summary>
        /// Set only by Record, so a test must call Record before checking it.
        /// </summary>
        private string graph;

        public CaptureTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            panel.Dispose();
            // Deletes the folder and every output in it; it runs after the test's using has
            // already disposed the engine.
            Directory.Delete(dir, true);
        }

        private VideoCaptureSlave Make(VFVideoCaptureOutputFormat format, string name, bool audio = true)
        {
            var c = new VideoCaptureSlave(panel);
            c.OnError += (s, e) => errors.Add(e.Message);
            c.Video_CaptureDevice = "Virtual Camera 1";
            c.Audio_CaptureDevice = "Virtual Audio Capture 1";
            c.Audio_OutputDevice = c.Audio_OutputDevices()[0];
            c.Audio_PlayAudio = false;
            // Passing false leaves recording off, which the direct DV test needs.
            c.Audio_RecordAudio = audio;
            c.Video_Codec = "Virtual MJPEG Video Encoder";
            c.Audio_Codec_Name = "Virtual MP3 Encoder";
            c.Video_FrameRate = 10;
            c.Video_CaptureFormat = "320x240 RGB24";
            c.Mode = VFVideoCaptureMode.VideoCapture;
            c.Output_Format = format;
            c.Output_Filename = Path.Combine(dir, name);
            return c;
        }

        // Runs the capture and checks the file grows; returns the named encoder settings read while it runs.
        private object[] Record(VideoCaptureSlave c, params string[] settings)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // Each tick closes every open form on this thread while Start may show one; unlike
                // SlaveRun, the closed windows are not counted.
                timer.Tick += (s, e) => Application.OpenForms.OfType<Form>().ToList().ForEach(f => f.Close());
                timer.Start();
                c.Start();
            }

            Assert.Equal(VFVideoCaptureStatus.Started, c.Status);
            // Two sizes taken 300 ms apart must show the file growing; the check waits until after
            // Stop and prints any OnError messages.
            Thread.Sleep(300);
            long first = Size(c.Output_Filename);
            Thread.Sleep(300);
            long second = Size(c.Output_Filename);
            // ToArray reads the settings now, while the graph runs; a lazy Select would only be
            // evaluated after Stop.
            object[] values = settings.Select(n => Setting(c, n)).ToArray();
            // The dump is kept in the field for the caller's own assertions.
            graph = FilterGraphTools.GraphAsText(Graph(c));
            c.Stop();
            Assert.True(first > 0 && second > first, first + " then " + second + "; " + string.Join("; ", errors));
            return values;
        }

        private static long Size(string file)
        {
            // A file that does not exist counts as empty, so growth checks fail instead of
            // throwing.
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        internal static IFilterGraph2 Graph(VideoCaptureSlave c, string field = "filterGraph")
        {
            // Reads a private graph field by name; as gives null when the field holds null, which
            // the unwritable-output test relies on.
            return typeof(VideoCaptureSlave).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c) as IFilterGraph2;
        }

        // The first value kept under this name by a filter of the capture or separate graph.
        internal static object Setting(VideoCaptureSlave c, string name)
        {
            object value = null;
            // Filters of both graphs are searched in order; Any stops at the first one whose
            // GetParam returns 0, which leaves that filter's value in value, and null is returned
            // when no filter knows the name.
            return FilterGraphTools.GetFilters(Graph(c)).Concat(FilterGraphTools.GetFilters(Graph(c, "separateGraph"))).OfType<IVFFilterSettings>().Any(f => f.GetParam(name, out value) == 0) ? value : null;
        }

        [Fact]
        public void AviRecordsThroughTheChosenCodecAndLame()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                c.Audio_LAME_UseInAVI = true;
                c.Audio_LAME_CBR_Bitrate = 192;
                // The CBR bitrate of 192 must show up as some filter's CBRBitrate during
                // recording, and the chosen MJPEG codec must be in the graph.
                Assert.Equal(new object[] { 192 }, Record(c, "CBRBitrate"));
                Assert.Contains("Filter: Virtual MJPEG Video Encoder", graph);
            }
        }

        [Fact]
        public void AviAudioKeepsTheCodecsTag()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                Record(c);
                byte[] file = File.ReadAllBytes(c.Output_Filename);
                // ASCII decoding keeps one char per byte, so string positions are byte offsets.
                string text = Encoding.ASCII.GetString(file);
                // The strf chunk after auds is the audio stream's format; skipping its 4-byte id
                // and 4-byte size reaches the 16-bit format tag, which must be 0x55.
                Assert.Equal(0x55, BitConverter.ToInt16(file, text.IndexOf("strf", text.IndexOf("auds")) + 8));
            }
        }

        [Fact]
        public void WmvGetsItsModeAndProfile()
        {
            string profile = Path.Combine(dir, "p.prx");
            // The profile file's text must reach the filter unchanged as its Profile setting, next
            // to the mode by name.
            File.WriteAllText(profile, "<profile name=\"test\"/>");
            using (var c = Make(VFVideoCaptureOutputFormat.WMV, "a.wmv"))
            {
                c.WMV_Mode = VFWMVMode.ExternalProfile;
                c.WMV_External_Profile_File_Name = profile;
                Assert.Equal(new object[] { "ExternalProfile", "<profile name=\"test\"/>" }, Record(c, "WMV_Mode", "Profile"));
            }
        }

        [Fact]
        public void CustomUsesTheNamedMuxAndCodecs()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.Custom, "a.mkv"))
            {
                // Custom output uses the named mux and codecs, and all three are checked by name
                // in the dump.
                c.Custom_Output_Mux_Filter_Name = "Matroska Muxer";
                c.Custom_Output_Video_Codec = "Virtual H.264 Video Encoder";
                c.Custom_Output_Audio_Codec = "Virtual ADPCM Audio Encoder";
                Record(c);
                Assert.Contains("Filter: Matroska Muxer", graph);
                Assert.Contains("Filter: Virtual H.264 Video Encoder", graph);
                Assert.Contains("Filter: Virtual ADPCM Audio Encoder", graph);
            }
        }

        [Fact]
        public void DvGetsItsFormatAndType()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.DV, "a.avi"))
            {
                c.DV_Capture_Video_Format = VFDVVideoFormat.NTSC;
                c.DV_Capture_Type2 = true;
                // NTSC is expected to give a height of 480, alongside the format name and the
                // Type2 flag.
                Assert.Equal(new object[] { "NTSC", true, 480 }, Record(c, "VideoFormat", "Type2", "Height"));
            }
        }

        [Fact]
        public void FfmpegGetsItsBitratesAndSize()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.FFMPEG, "a.mpg"))
            {
                c.FFMPEG_VideoBitrate = 2000;
                c.FFMPEG_AudioBitrate = 128;
                c.FFMPEG_VideoWidth = 352;
                // All three FFMPEG values must be read back exactly as set.
                Assert.Equal(new object[] { 2000, 128, 352 }, Record(c, "VideoBitrate", "AudioBitrate", "VideoWidth"));
            }
        }

        [Fact]
        public void WebMGetsItsVideoAndAudioSettings()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.WebM, "a.webm"))
            {
                c.WebM_Video_Bitrate = 900;
                c.WebM_Audio_Quality = 7;
                // Video bitrate and audio quality are read back under two differently styled
                // setting names.
                Assert.Equal(new object[] { 900, 7 }, Record(c, "VideoBitrate", "WebM_AudioQuality"));
            }
        }

        [Fact]
        public void Mpeg2RecordsVideoAndAudio()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.MPEG2, "a.mpg"))
            {
                // Only the growth checks inside Record apply here.
                Record(c);
            }
        }

        [Fact]
        public void DirectCaptureWritesTheDeviceStreamAsItIs()
        {
            // Audio is off, and the camcorder's stream is expected to be written as delivered.
            using (var c = Make(VFVideoCaptureOutputFormat.DirectCapture_DV, "a.avi", false))
            {
                c.Video_CaptureDevice = "Virtual DV Camcorder";
                Record(c);
                // No filter name may contain coder, which rules out any encoder or decoder.
                Assert.DoesNotContain("coder", graph);
                // The file must hold a 00dc video chunk whose 32-bit little-endian size is 144000;
                // its bytes 80 32 02 00 decode under ASCII with 0x80 turned into ?, the same on
                // both sides, so the match still holds.
                Assert.Contains("00dc" + Encoding.ASCII.GetString(BitConverter.GetBytes(144000)), Encoding.ASCII.GetString(File.ReadAllBytes(c.Output_Filename)));
            }
        }

        [Fact]
        public void UnwritableOutputReportsAndBuildsNoGraph()
        {
            // The subfolder missing does not exist, so the output file cannot be created.
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "missing/a.avi"))
            {
                // Start is called without closing windows; it must fail, leave no graph, and
                // report exactly one error with this text.
                c.Start();
                Assert.NotEqual(VFVideoCaptureStatus.Started, c.Status);
                Assert.Null(Graph(c));
                Assert.Equal(new[] { "Unable to write to the output file" }, errors);
            }
        }

        // Whether the file grows during a short wait.
        private static bool Grows(string file)
        {
            // Waits 250 ms; a file missing at both reads gives 0 > 0, so it counts as not growing.
            long before = Size(file);
            Thread.Sleep(250);
            return Size(file) > before;
        }

        [Fact]
        public void ChangeOnTheFlySendsTheRestToTheNewFile()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                string second = Path.Combine(dir, "b.avi");
                c.Start();
                Thread.Sleep(200);
                // Switching while running must succeed, and afterwards only the new file grows.
                Assert.True(c.OutputFilename_ChangeOnTheFly(second));
                Assert.True(Grows(second));
                Assert.False(Grows(c.Output_Filename));
                Assert.False(c.OutputFilename_ChangeOnTheFly(Path.Combine(second, "c.avi")), "a file cannot hold a folder");
                c.Stop();
                // Output_Filename still names the first file after the switch, and that file must
                // keep what was written before it.
                Assert.True(Size(c.Output_Filename) > 0);
            }
        }

        [Fact]
        public void PauseHoldsTheFileAndResumeGoesOn()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                c.Start();
                Thread.Sleep(200);
                c.Pause();
                // The short wait lets samples already in flight arrive, so Grows sees only the
                // paused state.
                Thread.Sleep(100);
                Assert.False(Grows(c.Output_Filename));
                c.Resume();
                Assert.True(Grows(c.Output_Filename));
                c.Stop();
            }
        }

        [Fact]
        public void SeparateCaptureStartsAndStopsTheFileWhilePreviewRuns()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                // With autostart off, Start runs only the preview, and the file stays unchanged
                // until SeparateCapture_Start.
                c.SeparateCapture_Enabled = true;
                c.SeparateCapture_AutostartCapture = false;
                c.Start();
                Assert.False(Grows(c.Output_Filename));
                Assert.True(c.SeparateCapture_Start());
                Assert.True(Grows(c.Output_Filename));
                Assert.True(c.SeparateCapture_Pause());
                Thread.Sleep(100);
                Assert.False(Grows(c.Output_Filename));
                Assert.True(c.SeparateCapture_Resume());
                Assert.True(Grows(c.Output_Filename));
                Assert.True(c.SeparateCapture_Stop());
                Thread.Sleep(100);
                Assert.False(Grows(c.Output_Filename));
                // After the file capture stops, the engine still counts as started and preview
                // frames can still be taken, with no error raised along the way.
                Assert.Equal(VFVideoCaptureStatus.Started, c.Status);
                Assert.NotNull(c.Frame_GetCurrent());
                c.Stop();
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void AutostartedSeparateCaptureRecordsFromTheStart()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                c.SeparateCapture_Enabled = true;
                // With autostart on, a plain Start must already record, so Record's growth checks
                // pass.
                c.SeparateCapture_AutostartCapture = true;
                Record(c);
            }
        }

        [Fact]
        public void DisposeReleasesEverythingForANewEngine()
        {
            // The first engine is disposed while running, without Stop; the second reuses the same
            // file name and devices, so Record passing shows that Dispose released them.
            var first = Make(VFVideoCaptureOutputFormat.AVI, "a.avi");
            first.Start();
            first.Dispose();
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                Record(c);
            }
        }

        [Fact]
        public void DebugModeWritesTheGraphDumpsAndLog()
        {
            using (var c = Make(VFVideoCaptureOutputFormat.AVI, "a.avi"))
            {
                // With debug mode on and dir as the target, each of the seven files must exist
                // with content; the assertion message names the one that is missing.
                c.Debug_Mode = true;
                c.Debug_Dir = dir;
                Record(c);
                foreach (string name in new[] { "graph.txt", "graph_resize.txt", "graph_full.grf", "graph_full.txt", "graph_run.grf", "graph_run.txt", "log.txt" })
                {
                    Assert.True(Size(Path.Combine(dir, name)) > 0, name);
                }
            }
        }
    }
}
