/*
 * Checks crossbar routing, TV tuning, hardware video adjustments, signal and drop counts, and
 * property dialogs of the second virtual camera, which has a crossbar and a tuner. WithCamera2
 * gives each test a preview-only engine without audio and disposes it afterwards. ClosingWindows
 * runs an action while a timer closes each window opened on this thread, recording its title and
 * list box items. Tune sets the tuner's mode, input, country and channel and then applies them.
 * Results taken while the engine runs are mostly asserted only after Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class CrossbarTunerTests
    {
        /// <summary>
        /// Names of the crossbar's two outputs, as the device lists them.
        /// </summary>
        private const string VideoOut = "Video Decoder Video Output", AudioOut = "Audio Decoder Audio Output";

        private static void WithCamera2(Action<VideoCaptureSlave> test)
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = new VideoCaptureSlave(panel))
            {
                // Only the camera is set; play and record are off and the mode is preview, so no
                // output file is needed.
                capture.Video_CaptureDevice = "Virtual Camera 2";
                capture.Audio_PlayAudio = false;
                capture.Audio_RecordAudio = false;
                capture.Mode = VFVideoCaptureMode.VideoPreview;
                test(capture);
            }
        }

        // Runs the action while a WinForms timer closes, as a user would, each window it opens on this thread; returns what they showed.
        private static List<string> ClosingWindows(Action action)
        {
            var seen = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Forms owned by other threads are skipped, since touching them from here
                    // would be a cross-thread call. The title and list box items are read before
                    // Close, giving entries such as Virtual Camera 2 Properties: Output pin
                    // Preview: RGB24 720x576.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                    {
                        seen.Add(form.Text + ": " + string.Join(", ", form.Controls.OfType<ListBox>().SelectMany(l => l.Items.Cast<object>())));
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }

            return seen;
        }

        private static void Tune(VideoCaptureSlave capture, string country, int channel)
        {
            capture.TVTuner_Mode = "TV";
            capture.TVTuner_InputType = "Antenna";
            capture.TVTuner_Country = country;
            capture.TVTuner_Channel = channel;
            // The values set above take effect on Apply; the tests read them back only after this
            // call.
            capture.TVTuner_Apply();
        }

        [Fact]
        public void CrossbarRoutesAreListedConnectedAndAppliedAtStart()
        {
            WithCamera2(capture =>
            {
                // Init must succeed before outputs and inputs can be listed.
                Assert.True(capture.Video_CaptureDevice_CrossBar_Init());
                Assert.Equal(new[] { VideoOut, AudioOut }, capture.Video_CaptureDevice_CrossBar_Outputs());
                Assert.Equal(new[] { "Tuner", "Composite", "SVideo" }, capture.Video_CaptureDevice_CrossBar_GetInputsForOutput(VideoOut));
                Assert.Equal(new[] { "Audio Tuner", "Audio Line" }, capture.Video_CaptureDevice_CrossBar_GetInputsForOutput(AudioOut));
                // Picks whichever of Composite and SVideo is not routed now, so the connect below
                // really changes the route.
                string input = capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(VideoOut) == "Composite" ? "SVideo" : "Composite";
                capture.Video_CaptureDevice_CrossBar_GetRelated(input, VideoOut, out string relatedInput, out string relatedOutput);
                // Both video inputs are expected to pair with Audio Line on the audio output.
                Assert.Equal(new[] { "Audio Line", AudioOut }, new[] { relatedInput, relatedOutput });

                // With true the related route is made too, so the audio output moves to Audio
                // Line.
                Assert.True(capture.Video_CaptureDevice_CrossBar_Connect(input, VideoOut, true));
                Assert.Equal(input, capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(VideoOut));
                Assert.Equal("Audio Line", capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(AudioOut));
                capture.Start();
                // A route change while running must be refused; the result is kept and asserted
                // after Stop.
                bool connectedWhileRunning = capture.Video_CaptureDevice_CrossBar_Connect("Tuner", VideoOut, true);
                capture.Stop();
                // Even after ClearConnections and a new Init, the route chosen before Start is
                // still reported, and the Tuner route did not take.
                capture.Video_CaptureDevice_CrossBar_ClearConnections();

                Assert.False(connectedWhileRunning);
                Assert.True(capture.Video_CaptureDevice_CrossBar_Init());
                Assert.Equal(input, capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(VideoOut));
                Assert.Equal("Audio Line", capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(AudioOut));
            });
        }

        [Fact]
        public void CrossbarInputTheOutputCannotTakeIsRefused()
        {
            WithCamera2(capture =>
            {
                capture.Video_CaptureDevice_CrossBar_Init();
                string before = capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(VideoOut);
                // Audio Line is not an input of the video output, and the second output name does
                // not exist; both calls must fail and leave the route as it was.
                Assert.False(capture.Video_CaptureDevice_CrossBar_Connect("Audio Line", VideoOut, false));
                Assert.False(capture.Video_CaptureDevice_CrossBar_Connect("Composite", "No Such Output", false));
                Assert.Equal(before, capture.Video_CaptureDevice_CrossBar_GetConnectedInputForOutput(VideoOut));
            });
        }

        [Fact]
        public void TunerIsTunedAndReadBack()
        {
            WithCamera2(capture =>
            {
                // The tuner name is taken from the capture device.
                capture.TVTuner_Name = capture.Video_CaptureDevice_TV_Tuner_Name();
                Tune(capture, "Germany", 8);
                Assert.True(capture.TVTuner_Signal);
                // Germany channel 8 must give a range of 2 to 69, video and audio at 91.25 and
                // 95.75 MHz (4.5 MHz apart), and a signal.
                Assert.Equal(new[] { 8, 2, 69, 91250000, 95750000 }, new[] { capture.TVTuner_Channel, capture.TVTuner_ChannelMin, capture.TVTuner_ChannelMax, capture.TVTuner_VideoFrequency, capture.TVTuner_AudioFrequency });
                Assert.Equal(new[] { "Germany", "Antenna", "TV" }, new[] { capture.TVTuner_Country, capture.TVTuner_InputType, capture.TVTuner_Mode });

                // France channel 9 has no signal here, and tuning to France also switches the TV
                // format to SECAM_L.
                Tune(capture, "France", 9);
                Assert.False(capture.TVTuner_Signal);
                Assert.Equal(97250000, capture.TVTuner_VideoFrequency);
                Assert.Equal("France", capture.TVTuner_Country);
                Assert.Equal(VFTVTunerVideoFormat.SECAM_L, capture.TVTuner_TVFormat);
            });
        }

        [Fact]
        public void TVFormatGoesThroughTheVideoDecoderWhileRunning()
        {
            WithCamera2(capture =>
            {
                capture.TVTuner_Name = capture.Video_CaptureDevice_TV_Tuner_Name();
                capture.Start();
                // The format is set while running, which goes through the video decoder, and it
                // must survive the Tune that follows.
                capture.TVTuner_TVFormat = VFTVTunerVideoFormat.SECAM_D;
                Tune(capture, "Germany", 12);
                capture.Stop();

                Assert.Equal(VFTVTunerVideoFormat.SECAM_D, capture.TVTuner_TVFormat);
                Assert.True(capture.TVTuner_Signal);
            });
        }

        [Fact]
        public void ChannelOutOfRangeLeavesThePreviousChannel()
        {
            WithCamera2(capture =>
            {
                capture.TVTuner_Name = capture.Video_CaptureDevice_TV_Tuner_Name();
                Tune(capture, "Germany", 21);
                // 500 is outside Germany's 2 to 69, so one message window must appear and be
                // closed, and channel 21 stays tuned with its signal.
                Assert.Single(ClosingWindows(() => Tune(capture, "Germany", 500)));
                Assert.Equal(21, capture.TVTuner_Channel);
                Assert.True(capture.TVTuner_Signal);
            });
        }

        [Fact]
        public void VideoAdjustmentsAreReadBackWithinTheDevicesRanges()
        {
            WithCamera2(capture =>
            {
                // Camera 1 is added as a stream PIP source, so PIP adjustment calls have a second
                // device to act on.
                capture.PIP_Type = VFPIPType.Stream;
                capture.PIP_Devices_Add("Virtual Camera 1", string.Empty, true, 10);
                Assert.True(capture.Video_CaptureDevice_VideoAdjust_GetRanges(VFVideoHardwareAdjustment.Brightness, out int min, out int max, out int step, out int def, out bool auto));
                // Brightness ranges can be read before Start and must be -64 to 64, with step 1
                // and default 0.
                Assert.Equal(new[] { -64, 64, 1, 0 }, new[] { min, max, step, def });
                // The main camera can also be named in the PIP calls.
                Assert.True(capture.PIP_Video_CaptureDevice_VideoAdjust_GetRanges("Virtual Camera 2", VFVideoHardwareAdjustment.Brightness, out min, out max, out step, out def, out auto));
                Assert.False(auto);
                // Setting a value before Start must fail.
                Assert.False(capture.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Brightness, 10, false));
                capture.Start();
                // Each adjustment the device reports a range for is set to max - step and read
                // back, for example 63 for brightness; the others are skipped. min, max, step, def
                // and auto are reused across calls.
                foreach (VFVideoHardwareAdjustment adjust in Enum.GetValues(typeof(VFVideoHardwareAdjustment)))
                {
                    if (capture.Video_CaptureDevice_VideoAdjust_GetRanges(adjust, out min, out max, out step, out def, out auto))
                    {
                        Assert.True(capture.Video_CaptureDevice_VideoAdjust_SetValue(adjust, max - step, false));
                        Assert.True(capture.Video_CaptureDevice_VideoAdjust_GetValue(adjust, out int value, out auto));
                        Assert.Equal(max - step, value);
                    }
                }

                // Contrast on the PIP camera is set to its maximum and read back; the value is
                // asserted after Stop.
                Assert.True(capture.PIP_Video_CaptureDevice_VideoAdjust_GetRanges("Virtual Camera 1", VFVideoHardwareAdjustment.Contrast, out min, out max, out step, out def, out auto));
                Assert.True(capture.PIP_Video_CaptureDevice_VideoAdjust_SetValue("Virtual Camera 1", VFVideoHardwareAdjustment.Contrast, max, false));
                Assert.True(capture.PIP_Video_CaptureDevice_VideoAdjust_GetValue("Virtual Camera 1", VFVideoHardwareAdjustment.Contrast, out int pipValue, out auto));
                // max still holds the PIP contrast maximum, and 1000 above it must be refused for
                // brightness.
                Assert.False(capture.Video_CaptureDevice_VideoAdjust_SetValue(VFVideoHardwareAdjustment.Brightness, max + 1000, false));
                capture.Stop();
                Assert.Equal(max, pipValue);
            });
        }

        [Fact]
        public void SignalAndDroppedFramesComeFromTheRunningDevice()
        {
            WithCamera2(capture =>
            {
                // Before Start there is no running device, so no signal is reported.
                Assert.False(capture.Video_CaptureDevice_SignalPresent());
                capture.TVTuner_Name = capture.Video_CaptureDevice_TV_Tuner_Name();
                capture.Video_CaptureDevice_CrossBar_Init();
                // The tuner is routed to the video output and tuned to France 9, which has no
                // station.
                capture.Video_CaptureDevice_CrossBar_Connect("Tuner", VideoOut, true);
                Tune(capture, "France", 9);
                capture.Start();
                // Gives frames time to flow before querying.
                Thread.Sleep(300);
                bool noStation = capture.Video_CaptureDevice_SignalPresent();
                Tune(capture, "Germany", 8);
                // Retuning to Germany 8 while running must bring the signal right away.
                bool signal = capture.Video_CaptureDevice_SignalPresent();
                // Drop counts come from the running device; none dropped and some delivered are
                // expected.
                capture.Video_CaptureDevice_Get_DroppedFramesCountFromDevice(out int dropped, out int delivered);
                capture.Stop();

                Assert.False(noStation);
                Assert.True(signal);
                Assert.Equal(0, dropped);
                Assert.True(delivered > 0);
            });
        }

        [Fact]
        public void PropertyDialogsOpenForTheFilterAndAreClosedByTheUser()
        {
            WithCamera2(capture =>
            {
                // The static checks need no running engine, and an unknown codec name reports no
                // dialog.
                Assert.True(VideoCaptureSlave.Video_Codec_Has_Dialog("Virtual MJPEG Video Encoder", VFPropertyPage.General));
                Assert.True(VideoCaptureSlave.Audio_Codec_Has_Dialog("Virtual MP3 Encoder", VFPropertyPage.General));
                Assert.False(VideoCaptureSlave.Video_Codec_Has_Dialog("No Such Codec", VFPropertyPage.General));
                Assert.True(capture.Video_CaptureDevice_SettingsDialog_Exists());
                capture.Audio_CaptureDevice = "Virtual Audio Capture 1";
                // The audio device and MPEG encoder are named so their dialogs can be opened
                // below.
                capture.Video_CaptureDevice_InternalMPEGEncoder_Name = "Virtual MPEG-2 Hardware Encoder";

                List<string> windows = ClosingWindows(() =>
                {
                    VideoCaptureSlave.Video_Codec_Show_Dialog(IntPtr.Zero, "Virtual MJPEG Video Encoder", VFPropertyPage.General);
                    VideoCaptureSlave.Audio_Codec_Show_Dialog(IntPtr.Zero, "Virtual MP3 Encoder", VFPropertyPage.General);
                    capture.Video_CaptureDevice_SettingsDialog_Show();
                    capture.Audio_CaptureDevice_SettingsDialog_Show(IntPtr.Zero);
                    capture.Video_CaptureDevice_InternalMPEGEncoder_ShowDialog();
                    // An unknown codec opens no window, so five windows are expected, not six.
                    VideoCaptureSlave.Video_Codec_Show_Dialog(IntPtr.Zero, "No Such Codec", VFPropertyPage.General);
                });

                // Each title must contain Properties, or IndexOf gives -1 and Substring throws;
                // the part before it is the filter name, listed in the order the dialogs were
                // opened.
                Assert.Equal(new[] { "Virtual MJPEG Video Encoder", "Virtual MP3 Encoder", "Virtual Camera 2", "Virtual Audio Capture 1", "Virtual MPEG-2 Hardware Encoder" }, windows.Select(w => w.Substring(0, w.IndexOf(" Properties"))));
                // The third window, the camera's, must list its preview pin format.
                Assert.Contains("Output pin Preview: RGB24 720x576", windows[2]);
            });
        }
    }
}
