// Stands in for the WM ASF Writer (Windows Media Format SDK): keeps the profile and stream settings, creates one input
// per profile stream, writes what reaches it to its file and hands it to an attached network sink (closed on Stop).
using System.Linq;
using System.Runtime.InteropServices;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.ASFWriter), StandInFilter("WM ASF Writer", null)]
    public class ASFWriterFilter : NativeFilter
    {
        public ASFWriterFilter() : base("WM ASF Writer")
        {
            AddInputPin("Audio Input 01", MediaType.Audio);
        }

        protected override void OnParam(string name, object value)
        {
            if (name == "VideoStreams" || name == "AudioStreams")
            {
                bool video = name == "VideoStreams";
                string prefix = video ? "Video Input " : "Audio Input ";
                StandInPin[] pins = Inputs.Where(p => p.Name.StartsWith(prefix)).ToArray();
                for (int i = pins.Length; i < (int)value; i++)
                {
                    AddInputPin(prefix + (i + 1).ToString("00"), video ? MediaType.Video : MediaType.Audio);
                }

                for (int i = pins.Length - 1; i >= (int)value && !pins[i].IsConnected; i--)
                {
                    RemovePin(pins[i]);
                }
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            WMNetworkSink sink = Get<WMNetworkSink>("NetworkSink");
            if (sink != null)
            {
                sink.Close();
            }
        }

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            base.OnReceive(input, sample);
            WMNetworkSink sink = Get<WMNetworkSink>("NetworkSink");
            if (sink != null)
            {
                sink.Send(sample.Buffer, sample.Length);
            }
        }
    }
}
