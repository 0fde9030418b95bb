/*
 * Drives the capture engine's audio paths end to end through VideoCaptureSlave, using a virtual
 * camera, microphone, codecs and speakers. SlaveRun builds each engine with an output file in the
 * temp folder named after the calling test, starts it while a WinForms timer closes any window
 * Start opens, reads the engine's private fields by reflection, dumps the running graph as text
 * and polls conditions. Each AudioTests test then starts an engine, acts on it while it runs, and
 * checks file bytes, graph text, read-back values or event data, several of them asserted only
 * after Stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.AudioEffects;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    // Shared by the audio, video effects and frame tests.
    internal static class SlaveRun
    {
        /// <summary>
        /// The test name comes from CallerMemberName and the extension from the format's enum name,
        /// so each test and theory row gets its own file, such as
        /// vf-tests-AudioCaptureWritesAGrowingFileAndPlays.MP3; callers never pass test. Speakers
        /// are on in every mode except VideoCapture, and recording stays off until a test turns it
        /// on.
        /// </summary>
        public static VideoCaptureSlave Make(Panel panel, VFVideoCaptureMode mode, VFVideoCaptureOutputFormat format = VFVideoCaptureOutputFormat.AVI, [CallerMemberName] string test = null)
        {
            var capture = new VideoCaptureSlave(panel);
            capture.Video_CaptureDevice = "Virtual Camera 1";
            capture.Video_CaptureFormat = "640x480 RGB24";
            capture.Audio_CaptureDevice = "Virtual Audio Capture 1";
            // The first listed output device is used; an empty list makes this index throw before
            // the test body runs.
            capture.Audio_OutputDevice = capture.Audio_OutputDevices()[0];
            capture.Audio_PlayAudio = mode != VFVideoCaptureMode.VideoCapture;
            capture.Audio_RecordAudio = false;
            capture.Video_Codec = "Virtual MJPEG Video Encoder";
            capture.Audio_Codec_Name = "Virtual MP3 Encoder";
            capture.Output_Format = format;
            capture.Output_Filename = Temp(test + "." + format);
            capture.Mode = mode;
            return capture;
        }

        // Starts the capture; a message box the code shows first is closed as a user would close it.
        public static int StartClosingMessageBox(VideoCaptureSlave capture)
        {
            // The count is returned so a test can assert how many windows Start opened; the lambda
            // adds one for each form it closes.
            int closed = 0;
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // A WinForms timer ticks only while this thread pumps messages, which happens
                // while Start shows a modal box; each tick closes every open form. ToList copies
                // the collection first, since closing a form removes it from OpenForms during the
                // loop.
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.OfType<Form>().ToList())
                    {
                        f.Close();
                        closed++;
                    }
                };
                timer.Start();
                // Disposing the timer right after Start returns stops it, so windows opened later
                // are left alone.
                capture.Start();
            }

            return closed;
        }

        public static string Temp(string name)
        {
            // Any file left by an earlier run is deleted, and File.Delete does nothing when the
            // file is missing, so each test starts without old output.
            string file = Path.Combine(Path.GetTempPath(), "vf-tests-" + name);
            File.Delete(file);
            return file;
        }

        public static T Field<T>(object o, string name)
        {
            // Reads a private instance field of the object's runtime type by name; a wrong name
            // makes GetField return null and GetValue throw, and a wrong T makes the cast throw.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // The running graph as text, one filter and its pin connections a line each.
        public static string Graph(VideoCaptureSlave capture)
        {
            // A fresh GUID name keeps repeated calls from sharing one dump file, which is deleted
            // once it has been read.
            string file = Temp(Guid.NewGuid() + ".txt");
            FilterGraphTools.SaveGraphAsText(Field<IFilterGraph2>(capture, "filterGraph"), file);
            string graph = File.ReadAllText(file);
            File.Delete(file);
            return graph;
        }

        /// <summary>
        /// Polls every 20 ms until the condition holds or ms have passed, then checks once more, so
        /// the result is the state at the end; with the default 3000 ms that is at most 150 sleeps.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int ms = 3000)
        {
            for (int t = 0; t < ms && !condition(); t += 20)
            {
                Thread.Sleep(20);
            }

            return condition();
        }
    }

    public class AudioTests
    {
        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.MP3)]
        [InlineData(VFVideoCaptureOutputFormat.WMA)]
        [InlineData(VFVideoCaptureOutputFormat.PCM_ACM)]
        public void AudioCaptureWritesAGrowingFileAndPlays(VFVideoCaptureOutputFormat format)
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.AudioCapture, format))
            {
                // Exactly one window is expected during Start for each of the three audio formats.
                Assert.Equal(1, SlaveRun.StartClosingMessageBox(capture));
                Assert.Equal(VFVideoCaptureStatus.Started, capture.Status);
                // Volume and balance are set on the running renderer and read back below, after
                // the file has had time to grow.
                capture.Audio_OutputDevice_SetVolume(40);
                capture.Audio_OutputDevice_SetBalance(-30);
                Thread.Sleep(300);
                // The size is taken twice, 400 ms apart; the comparison waits until after Stop and
                // prints both values, as in 2048 then 6144.
                long first = new FileInfo(capture.Output_Filename).Length;
                Thread.Sleep(400);
                long second = new FileInfo(capture.Output_Filename).Length;
                Assert.Equal(40, capture.Audio_OutputDevice_GetVolume());
                Assert.Equal(-30, capture.Audio_OutputDevice_GetBalance());
                // Audio_PlayAudio is on in AudioCapture mode, so the speaker renderer must appear
                // in the graph dump.
                Assert.Contains("Virtual Speakers", SlaveRun.Graph(capture));
                capture.Stop();
                Assert.True(first > 0 && second > first, first + " then " + second);
            }
        }

        [Fact]
        public void PcmAcmWritesAWaveFileInTheCodecsFormat()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.AudioCapture, VFVideoCaptureOutputFormat.PCM_ACM))
            {
                // The codec is swapped after Make, so the file carries this encoder's format block
                // instead of the MP3 one.
                capture.Audio_Codec_Name = "Virtual ADPCM Audio Encoder";
                SlaveRun.StartClosingMessageBox(capture);
                Thread.Sleep(300);
                // The file is read only after Stop, when its header sizes are expected to be
                // final.
                capture.Stop();
                byte[] file = File.ReadAllBytes(capture.Output_Filename);
                // The 32-bit value at offset 16 is the fmt chunk's size, which places every later
                // field: the format block starts at 20, the data id at 20 + fmt and the data size
                // at 24 + fmt.
                int fmt = BitConverter.ToInt32(file, 16);
                Assert.Equal("RIFFWAVEfmt data", Encoding.ASCII.GetString(file, 0, 4) + Encoding.ASCII.GetString(file, 8, 8) + Encoding.ASCII.GetString(file, 20 + fmt, 4));
                // The RIFF size must be the file length minus 8, the 16-bit format tag at 20 must
                // be 2, and the data size must cover the rest; with fmt 20 and a 10048-byte file
                // that gives 10040 and 10048 − 48 = 10000 bytes of samples.
                Assert.Equal(new[] { file.Length - 8, 2, file.Length - 28 - fmt }, new[] { BitConverter.ToInt32(file, 4), BitConverter.ToInt16(file, 20), BitConverter.ToInt32(file, 24 + fmt) });
            }
        }

        [Theory]
        [InlineData(VFVideoCaptureOutputFormat.AVI, "01wb")]
        [InlineData(VFVideoCaptureOutputFormat.WMV, "Capture -> WMV Transcoder / Audio Input 01")]
        public void VideoCaptureRecordsTheAudio(VFVideoCaptureOutputFormat format, string audio)
        {
            // The expected text is searched in the graph dump and the file bytes together: for
            // AVI, 01wb is the RIFF AVI chunk id for stream 1's audio and is found in the file;
            // for WMV it is a pin connection line of the dump.
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoCapture, format))
            {
                // Recording is turned on here because Make leaves it off, and Start is called
                // without closing any windows.
                capture.Audio_RecordAudio = true;
                capture.Start();
                Thread.Sleep(400);
                // The dump is taken while the graph runs, before Stop.
                string graph = SlaveRun.Graph(capture);
                capture.Stop();
                Assert.Contains(audio, graph + Encoding.ASCII.GetString(File.ReadAllBytes(capture.Output_Filename)));
            }
        }

        [Fact]
        public void AudioEffectsReachTheFilterBeforeAndDuringTheRun()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview))
            {
                // Two effects are added before Start and take ids 0 and 1 in that order; the
                // amplifier volume and the Rock preset must be in the filter once the graph is
                // built.
                capture.Audio_Effects_Enabled = true;
                capture.Audio_Effects_Add(VFAudioEffectType.Amplify, true);
                capture.Audio_Effects_Add(VFAudioEffectType.Equalizer, true);
                capture.Audio_Effects_Amplify(0, 500, true);
                capture.Audio_Effects_Equalizer_Preset_Set(1, "Rock");
                capture.Start();
                // The effects filter is reached through the engine's private audioEffects field,
                // so the test reads what the running filter holds.
                var filter = (IVFAudioEffects)SlaveRun.Field<DSAudioEffects>(capture, "audioEffects").Filter;
                Assert.Equal(500, filter.get_filters()[0].Amplify_Volume);
                // The Rock preset is expected to put -5 on band 3 of effect 1.
                Assert.Equal(-5, capture.Audio_Effects_Equalizer_Band_Get(1, 3));

                // These calls happen while the graph runs: a new volume, a new band value, a third
                // effect at id 2, and effect 0 turned off.
                capture.Audio_Effects_Amplify(0, 300, false);
                capture.Audio_Effects_Equalizer_Band_Set(1, 3, 7);
                capture.Audio_Effects_Add(VFAudioEffectType.DynamicAmplify, true);
                capture.Audio_Effects_DynamicAmplify(2, 10, 4000, 10);
                capture.Audio_Effects_Enable(0, false);
                VFDSPFilter[] live = filter.get_filters();
                Assert.Equal(3, capture.Audio_Effects_Count());
                // The list must stay in the order the effects were added, so ids and list
                // positions match.
                Assert.Equal(new[] { DCFilterType.Amplify, DCFilterType.Equalizer, DCFilterType.DynamicAmplify }, live.Select(f => f.FilterType).ToArray());
                Assert.Equal(300, live[0].Amplify_Volume);
                Assert.False(live[0].Enabled);
                Assert.Equal(7, live[1].GetEqualizer_Band(3));
                Assert.Equal(7, capture.Audio_Effects_Equalizer_Band_Get(1, 3));
                // The dynamic amplifier's current gain must move away from 1000 within three
                // seconds, which shows it reacts to the samples.
                Assert.True(SlaveRun.WaitFor(() => capture.Audio_Effects_DynamicAmplify_GetCurrentAmp(2) != 1000), "the dynamic amplifier follows the PCM");
                capture.Stop();
            }
        }

        [Fact]
        public void AnEffectIdPastTheListIsIgnored()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview))
            {
                // Only effect 0 exists and the engine is never started, so ids 1 and 5 point past
                // the list.
                capture.Audio_Effects_Add(VFAudioEffectType.Amplify, true);
                capture.Audio_Effects_Amplify(1, 500, true);
                capture.Audio_Effects_Equalizer_Band_Set(5, 0, 3);
                // Calls on those ids must neither throw nor touch effect 0: the band reads as 0
                // and the amplifier keeps 1000, the volume expected right after Add.
                Assert.Equal(0, capture.Audio_Effects_Equalizer_Band_Get(5, 0));
                Assert.Equal(1000, SlaveRun.Field<DSAudioEffects>(capture, "audioEffects").Filters_Get(0).Amplify_Volume);
            }
        }

        [Fact]
        public void VUMeterAndAudioFramesFollowTheSamples()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview))
            {
                double peak = 0;
                int bytes = 0, rate = 0;
                capture.Audio_VUMeter_Enabled = true;
                capture.Audio_Sample_Grabber_Enabled = true;
                // The handlers run as samples arrive and write the captured locals that WaitFor
                // polls.
                capture.OnAudioVUMeter += (s, e) => peak = e.Levels.Max();
                capture.OnAudioFrameBuffer += (s, e) => { bytes += e.BufferLen; rate = e.SampleRate; };
                capture.Start();
                // A peak above 0.1 and some grabbed bytes within three seconds show that both
                // features follow the samples; the message prints the values seen.
                Assert.True(SlaveRun.WaitFor(() => peak > 0.1 && bytes > 0), peak + " " + bytes);
                capture.Stop();
                // The sample rate of the last buffer is checked after Stop.
                Assert.True(rate > 0);
            }
        }

        [Fact]
        public void ChosenCaptureFormatIsTheOneTheDeviceDelivers()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview))
            {
                int rate = 0, channels = 0;
                // Fill must run first so the list holds the device's formats, expected to run from
                // 44100 Hz stereo first to 11025 Hz mono last.
                capture.Audio_CaptureDevice_Formats_Fill();
                List<string> formats = capture.Audio_CaptureDevice_Formats();
                Assert.Equal(new[] { "44100 Hz, 16 bits, Stereo", "11025 Hz, 8 bits, Mono" }, new[] { formats[0], formats.Last() });
                // Best-format choice is turned off so that the named last format is the one under
                // test.
                capture.Audio_CaptureFormat_UseBest = false;
                capture.Audio_CaptureFormat = formats.Last();
                capture.Audio_Sample_Grabber_Enabled = true;
                capture.OnAudioFrameBuffer += (s, e) => { rate = e.SampleRate; channels = e.Channels; };
                capture.Start();
                Assert.True(SlaveRun.WaitFor(() => rate > 0));
                capture.Stop();
                // The grabbed buffers must report the chosen 11025 Hz mono, not the device's first
                // format.
                Assert.Equal(new[] { 11025, 1 }, new[] { rate, channels });
            }
        }

        [Fact]
        public void CaptureVolumeReachesTheDevice()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = SlaveRun.Make(panel, VFVideoCaptureMode.VideoPreview))
            {
                double peak = 0;
                capture.Audio_VUMeter_Enabled = true;
                capture.OnAudioVUMeter += (s, e) => peak = e.Levels.Max();
                capture.Start();
                Assert.True(SlaveRun.WaitFor(() => peak > 0.1));
                // The peak at full volume is the reference; after the volume drops to 10 the peak
                // must fall below a fifth of it, for example from 0.8 to under 0.16.
                double full = peak;
                Assert.True(capture.Audio_CaptureDevice_SetVolume(10, false));
                Assert.True(SlaveRun.WaitFor(() => peak < full * 0.2), full + " then " + peak);
                capture.Stop();
            }
        }
    }
}
