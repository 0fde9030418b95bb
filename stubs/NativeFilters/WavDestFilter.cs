// Stands in for the WAV Dest filter: passes the audio on as a WAVE stream to the file writer, a RIFF/WAVE header with
// its input's format first; on Stop the header is written again with the sizes, through the file writer pin's IStream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.WavDest), StandInFilter("WAV Dest", null)]
    public class WavDestFilter : NativeFilter
    {
        private readonly StandInPin input;
        private readonly StandInPin output;
        private long dataBytes = -1;

        public WavDestFilter() : base("WAV Dest")
        {
            input = AddInputPin("In", MediaType.Audio);
            output = AddOutputPin("Out", Formats.Stream(MediaSubType.WAVE));
        }

        private byte[] Header()
        {
            AMMediaType mt = input.ConnectedType;
            var format = new byte[mt.formatSize];
            Marshal.Copy(mt.formatPtr, format, 0, format.Length);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write((int)(20 + format.Length + dataBytes));
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(format.Length);
            w.Write(format);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write((int)dataBytes);
            return ms.ToArray();
        }

        protected override void OnReceive(StandInPin pin, MediaSample sample)
        {
            if (dataBytes < 0)
            {
                dataBytes = 0;
                byte[] header = Header();
                output.Deliver(new MediaSample(header, header.Length, 0, 0, output.ConnectedType));
            }

            dataBytes += sample.Length;
            base.OnReceive(pin, sample);
        }

        protected override void OnStop()
        {
            if (dataBytes >= 0 && output.ConnectedPin is IStream stream)
            {
                byte[] header = Header();
                stream.Seek(0, 0, IntPtr.Zero);
                stream.Write(header, header.Length, IntPtr.Zero);
                stream.Seek(0, 2, IntPtr.Zero);
            }

            dataBytes = -1;
            base.OnStop();
        }
    }
}
