using System;
using System.Windows.Forms;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;
using Xunit.Abstractions;

namespace VisioForge.Tests
{
    public class DeviceListTests
    {
        readonly ITestOutputHelper o;
        public DeviceListTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            using (Panel panel = new Panel())
            using (VideoCaptureSlave c = new VideoCaptureSlave(panel))
            {
                o.WriteLine("V: " + string.Join("|", c.Video_CaptureDevices()));
                o.WriteLine("A: " + string.Join("|", c.Audio_CaptureDevices()));
                o.WriteLine("O: " + string.Join("|", c.Audio_OutputDevices()));
                o.WriteLine("AC: " + string.Join("|", c.Audio_Codecs()));
                o.WriteLine("VC: " + string.Join("|", c.Video_Codecs()));
                o.WriteLine("F: " + string.Join("|", c.DirectShow_Filters()));
                c.Special_Filters_Fill();
                foreach (VFSpecialFilterType t in Enum.GetValues(typeof(VFSpecialFilterType)))
                    o.WriteLine("SF " + t + ": " + string.Join("|", c.Special_Filters(t)));
                o.WriteLine("BDA: " + string.Join("|", VideoCaptureSlave.BDA_Sources()) + " / " + string.Join("|", VideoCaptureSlave.BDA_Receivers()));
                o.WriteLine("TVC: " + c.TVTuner_Countries().Count + " " + string.Join("|", c.TVTuner_Countries().GetRange(0, Math.Min(5, c.TVTuner_Countries().Count))));
                o.WriteLine("MKV " + c.Filter_Exists_Matroska_Muxer() + " EVR " + VideoCaptureSlave.Filter_Supported_EVR() + " VMR9 " + VideoCaptureSlave.Filter_Supported_VMR9());
                c.Video_Renderer = VFVideoRenderer.VMR9;
                c.Video_Renderer_Deinterlace_Modes_Fill();
                o.WriteLine("DI: " + string.Join("|", c.Video_Renderer_Deinterlace_Modes()));
                for (int i = -1; i < 5; i++) o.WriteLine("path " + i + ": " + c.Video_CaptureDevice_GetDevicePath(i));
                foreach (string d in new[] { "Virtual Camera 1", "Virtual Camera 2", "Virtual DV Camcorder", "Nope" })
                {
                    c.Video_CaptureDevice = d;
                    c.Video_CaptureDevice_Formats_Fill();
                    c.Video_CaptureDevice_FrameRates_Fill();
                    o.WriteLine(d + " formats: " + string.Join("|", c.Video_CaptureDevice_Formats()));
                    o.WriteLine(d + " rates: " + string.Join("|", c.Video_CaptureDevice_FrameRates()));
                    o.WriteLine(d + " type " + c.Video_CaptureDevice_Detect_Type() + " audio " + c.Video_CaptureDevice_HasInternalAudioOutput() + " tuner '" + c.Video_CaptureDevice_TV_Tuner_Name() + "'");
                }
            }
        }
    }
}
