/*
 * Checks the engine's basic life cycle on the virtual devices. The constructor lists cameras and
 * audio devices, and a preview Start and Stop each raise their event once and move Status. A
 * failing OnStart handler is reported through OnError instead of escaping from Start.
 */
using System;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

// The engines share one virtual device set and one COM registry: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisioForge.Tests
{
    public class EngineStartTests
    {
        [Fact]
        public void ConstructorListsTheVirtualDevices()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = new VideoCaptureSlave(panel))
            {
                Assert.Contains("Virtual Camera 1", capture.Video_CaptureDevices());
                Assert.Contains("Virtual Audio Capture 1", capture.Audio_CaptureDevices());
                Assert.NotEmpty(capture.Audio_OutputDevices());
            }
        }

        [Fact]
        public void PreviewStartsAndStops()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave capture = new VideoCaptureSlave(panel))
            {
                // Counting the events lets the test require exactly one OnStart per Start and one
                // OnStop per Stop.
                int started = 0, stopped = 0;
                capture.OnStart += (s, e) => started++;
                capture.OnStop += (s, e) => stopped++;
                capture.Video_CaptureDevice = "Virtual Camera 1";
                capture.Audio_PlayAudio = false;
                capture.Audio_RecordAudio = false;
                capture.Mode = VFVideoCaptureMode.VideoPreview;

                capture.Start();
                Assert.Equal(VFVideoCaptureStatus.Started, capture.Status);
                Assert.Equal(1, started);

                capture.Stop();
                Assert.Equal(1, stopped);
                // The test only requires that Status leaves Started; the exact status after Stop
                // is not fixed here.
                Assert.NotEqual(VFVideoCaptureStatus.Started, capture.Status);

                string error = null;
                capture.OnError += (s, e) => error = e.Message;
                // Start must catch the handler's exception and pass its message to OnError. If the
                // exception escaped, the test would fail at the call below.
                capture.OnStart += (s, e) => throw new InvalidOperationException("start handler failed");
                capture.Start();
                Assert.Equal("start handler failed", error);
            }
        }
    }
}
