/*
 * Checks the device, codec, filter and format lists that a VideoCaptureSlave exposes against the
 * virtual device set. It covers what the constructor lists, what RefreshLists leaves out and
 * keeps, and which device each format fill reads. It also shows that fills return nothing while a
 * preview graph runs, and that unknown devices and out-of-range indexes come back empty or false.
 * Every test gets its engine through WithCapture. Formats is the shared way to select a video
 * device and read its formats and frame rates as one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class DeviceListTests
    {
        /// <summary>
        /// Gives each test a fresh engine on its own Panel and disposes both after the test body,
        /// even when an assertion throws, so no engine outlives its test.
        /// </summary>
        private static void WithCapture(Action<VideoCaptureSlave> test)
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = new VideoCaptureSlave(panel))
            {
                test(capture);
            }
        }

        /// <summary>
        /// The device is set first because both fills read the current Video_CaptureDevice. Frame
        /// rates get an " fps" suffix so one list can be searched for both kinds, e.g. a rate of 5
        /// shows up as "5 fps" next to "1920x1080 MJPG".
        /// </summary>
        private static List<string> Formats(VideoCaptureSlave capture, string device)
        {
            capture.Video_CaptureDevice = device;
            capture.Video_CaptureDevice_Formats_Fill();
            capture.Video_CaptureDevice_FrameRates_Fill();
            return capture.Video_CaptureDevice_Formats().Concat(capture.Video_CaptureDevice_FrameRates().Select(r => r + " fps")).ToList();
        }

        [Fact]
        public void ConstructorListsTheMachinesDevicesCodecsFiltersAndFormats()
        {
            WithCapture(capture =>
            {
                // The constructor alone fills these lists, and the order of the three cameras is
                // part of what is checked.
                Assert.Equal(new[] { "Virtual Camera 1", "Virtual Camera 2", "Virtual DV Camcorder" }, capture.Video_CaptureDevices());
                Assert.Equal(new[] { "Virtual Audio Capture 1", "Virtual Audio Capture 2" }, capture.Audio_CaptureDevices());
                Assert.Equal(new[] { "Virtual Speakers 1", "Virtual Speakers 2" }, capture.Audio_OutputDevices());
                Assert.Contains("Virtual MP3 Encoder", capture.Audio_Codecs());
                Assert.Contains("Virtual H.264 Video Encoder", capture.Video_Codecs());
                Assert.Contains("Smart Tee", capture.DirectShow_Filters());
                // The test fills the special filters explicitly before reading them, one list for
                // each VFSpecialFilterType asked for below.
                capture.Special_Filters_Fill();
                Assert.Equal(new[] { "Virtual Video Source Filter" }, capture.Special_Filters(VFSpecialFilterType.SFT_VIDEO));
                Assert.Equal(new[] { "Virtual Audio Processor" }, capture.Special_Filters(VFSpecialFilterType.SFT_EXT_AUDIO));
                // For DMO filters only the count is fixed, not the names.
                Assert.Equal(2, capture.Special_Filters(VFSpecialFilterType.SFT_DMO).Count);
                // BDA sources and receivers are static and need no engine instance.
                Assert.Equal(new[] { "Virtual BDA DVB-T Tuner", "Virtual BDA DVB-S Tuner" }, VideoCaptureSlave.BDA_Sources());
                Assert.Equal(new[] { "Virtual BDA Digital Capture" }, VideoCaptureSlave.BDA_Receivers());
                Assert.Contains("Germany", capture.TVTuner_Countries());
                Assert.True(capture.Filter_Exists_Matroska_Muxer() && VideoCaptureSlave.Filter_Supported_EVR() && VideoCaptureSlave.Filter_Supported_VMR9());

                // Detect_Type and the tuner name are read right after Formats, so they answer for
                // the device Formats just selected. Camera 1 has the zero device type and no
                // tuner, while Camera 2 names its tuner.
                List<string> camera1 = Formats(capture, "Virtual Camera 1");
                Assert.Equal((VFDeviceType)0, capture.Video_CaptureDevice_Detect_Type());
                Assert.Equal(string.Empty, capture.Video_CaptureDevice_TV_Tuner_Name());
                List<string> camera2 = Formats(capture, "Virtual Camera 2");
                Assert.Equal("Virtual TV Tuner", capture.Video_CaptureDevice_TV_Tuner_Name());
                Assert.Contains("1920x1080 MJPG", camera1);
                Assert.Contains("5 fps", camera1);
                Assert.Contains("720x576 RGB32", camera2);
                // Each camera's formats must be its own. Camera 1 may not list "720x576 RGB32",
                // and Camera 2 may list neither "1920x1080 MJPG" nor "5 fps", so a fill that kept
                // the previous device's entries fails here.
                Assert.Empty(camera1.Intersect(new[] { "720x576 RGB32" }).Concat(camera2.Intersect(new[] { "1920x1080 MJPG", "5 fps" })));

                // Setting the device without any fill is enough for type detection and the
                // internal-audio check.
                capture.Video_CaptureDevice = "Virtual DV Camcorder";
                Assert.Equal(VFDeviceType.DV, capture.Video_CaptureDevice_Detect_Type());
                Assert.True(capture.Video_CaptureDevice_HasInternalAudioOutput());
                DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
                // Video_CaptureDevice_GetDevicePath(i) must follow DirectShow's enumeration order
                // for indexes 0 to 2. The Distinct check below makes sure the three paths differ,
                // so this comparison cannot pass with one repeated path.
                Assert.Equal(devices.Select(d => d.DevicePath), Enumerable.Range(0, 3).Select(capture.Video_CaptureDevice_GetDevicePath));
                Assert.Equal(3, devices.Select(d => d.DevicePath).Distinct().Count());
            });
        }

        [Fact]
        public void RefreshListsLeavesOutTheMakersOwnCodecsAndFiltersAndRepeatsNothing()
        {
            WithCapture(capture =>
            {
                // Maps a DirectShow filter category to the friendly names of the devices
                // registered in it.
                Func<Guid, IEnumerable<string>> names = category => DsDevice.GetDevicesOfCat(category).Select(d => d.Name);
                string[] audio = { "string_1716", "string_1738" }, video = { "string_1748", "string_1770" }, filter = { "string_1780" };
                // The intersections must equal the whole arrays, so every name is registered with
                // DirectShow. Their absence from the engine's lists below therefore comes from the
                // engine leaving them out, not from the registry.
                Assert.Equal(audio, names(FilterCategory.AudioCompressorCategory).Intersect(audio));
                Assert.Equal(video, names(FilterCategory.VideoCompressorCategory).Intersect(video));
                Assert.Equal(filter, names(FilterCategory.LegacyAmFilterCategory).Intersect(filter));
                // This total comes from the constructor's lists. Comparing it after RefreshLists
                // shows that a refresh neither adds entries twice nor brings back left-out ones;
                // if refresh appended to the existing lists, the count would double.
                int count = capture.Audio_Codecs().Count + capture.Video_Codecs().Count + capture.DirectShow_Filters().Count;

                capture.RefreshLists(true, true, true);

                Assert.Empty(capture.Audio_Codecs().Intersect(audio).Concat(capture.Video_Codecs().Intersect(video)).Concat(capture.DirectShow_Filters().Intersect(filter)));
                Assert.Equal(count, capture.Audio_Codecs().Count + capture.Video_Codecs().Count + capture.DirectShow_Filters().Count);
                // Capture devices stay at three after the refresh, as the constructor listed them.
                Assert.Equal(3, capture.Video_CaptureDevices().Count);
            });
        }

        [Fact]
        public void FillsReadTheDeviceOnlyWhileNoGraphRuns()
        {
            WithCapture(capture =>
            {
                // A running preview on Camera 2, whose formats and tuner name are shown to be
                // non-empty once the graph stops.
                capture.Video_CaptureDevice = "Virtual Camera 2";
                capture.Audio_PlayAudio = false;
                capture.Audio_RecordAudio = false;
                capture.Mode = VFVideoCaptureMode.VideoPreview;
                capture.Start();
                // Read while the graph runs; the results are kept and asserted only after Stop.
                List<string> whileRunning = Formats(capture, "Virtual Camera 2");
                string tunerWhileRunning = capture.Video_CaptureDevice_TV_Tuner_Name();
                // The engine's filter graph object is captured so the audio fill below can be
                // shown to leave the running graph in place rather than replace it.
                IFilterGraph2 graph = SlaveRun.Field<IFilterGraph2>(capture, "filterGraph");
                capture.Video_CaptureDevice_IsAudioSource = true;
                capture.Audio_CaptureDevice_Formats_Fill();
                Assert.Same(graph, SlaveRun.Field<IFilterGraph2>(capture, "filterGraph"));
                capture.Stop();

                // While running, the format list and tuner name came back empty; after Stop the
                // same calls read the device again.
                Assert.Empty(whileRunning);
                Assert.Equal(string.Empty, tunerWhileRunning);
                Assert.Contains("720x576 RGB32", Formats(capture, "Virtual Camera 2"));
                Assert.Equal("Virtual TV Tuner", capture.Video_CaptureDevice_TV_Tuner_Name());
            });
        }

        [Fact]
        public void DeinterlaceModesComeOnlyFromVMR9()
        {
            WithCapture(capture =>
            {
                // Each renderer change needs its own Video_Renderer_Deinterlace_Modes_Fill. VMR9
                // lists modes such as "PixelAdaptive", while EVR leaves the list empty.
                capture.Video_Renderer = VFVideoRenderer.VMR9;
                capture.Video_Renderer_Deinterlace_Modes_Fill();
                Assert.Contains("PixelAdaptive", capture.Video_Renderer_Deinterlace_Modes());

                capture.Video_Renderer = VFVideoRenderer.EVR;
                capture.Video_Renderer_Deinterlace_Modes_Fill();
                Assert.Empty(capture.Video_Renderer_Deinterlace_Modes());
            });
        }

        [Fact]
        public void UnknownDeviceGivesEmptyListsAndFalse()
        {
            WithCapture(capture =>
            {
                // Filling for a known camera first puts entries in the lists. The empty result for
                // an unknown name then shows that the fill clears old entries instead of keeping
                // them.
                Formats(capture, "Virtual Camera 1");
                Assert.Empty(Formats(capture, "No Such Camera"));
                capture.Audio_CaptureDevice = "No Such Microphone";
                capture.Audio_CaptureDevice_Formats_Fill();
                Assert.Empty(capture.Audio_CaptureDevice_Formats());
                Assert.Equal((VFDeviceType)0, capture.Video_CaptureDevice_Detect_Type());
                Assert.False(capture.Video_CaptureDevice_HasInternalAudioOutput());
                Assert.Equal(string.Empty, capture.Video_CaptureDevice_TV_Tuner_Name());
                // Index 3 is one past the three cameras and -1 is below the range; both give an
                // empty string rather than an exception.
                Assert.Equal(string.Empty, capture.Video_CaptureDevice_GetDevicePath(3));
                Assert.Equal(string.Empty, capture.Video_CaptureDevice_GetDevicePath(-1));
            });
        }
    }
}
