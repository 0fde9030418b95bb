// Stands in for the RTSP server sink filter: keeps codec and port settings, answers RTSP requests on 127.0.0.1:port
// while the graph runs and sends the samples that reach it to every client that sent PLAY.
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.RTSPSink), StandInFilter("RTSP Sink", null)]
    public class RTSPSinkFilter : NativeFilter
    {
        private readonly StreamServer server = new StreamServer(Respond, request => request.StartsWith("PLAY", StringComparison.Ordinal));

        public RTSPSinkFilter() : base("RTSP Sink")
        {
            AddInputPin("Video", MediaType.Video);
            AddInputPin("Audio", MediaType.Audio);
        }

        private static string Respond(string request)
        {
            string cseq = Regex.Match(request, @"CSeq:\s*(\d+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string reply = "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\n";
            if (request.StartsWith("OPTIONS", StringComparison.Ordinal))
            {
                return reply + "Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n";
            }

            if (request.StartsWith("DESCRIBE", StringComparison.Ordinal))
            {
                const string sdp = "v=0\r\no=- 0 0 IN IP4 127.0.0.1\r\ns=stream\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\nm=video 0 RTP/AVP 96\r\n";
                return reply + "Content-Type: application/sdp\r\nContent-Length: " + sdp.Length + "\r\n\r\n" + sdp;
            }

            return reply + (request.StartsWith("SETUP", StringComparison.Ordinal) ? "Session: 1\r\nTransport: RTP/AVP/TCP;interleaved=0-1\r\n" : string.Empty) + "\r\n";
        }

        protected override void OnRun()
        {
            base.OnRun();
            if (server.Port == 0 && !server.Start(Get("Port", 554), 16))
            {
                Report("Unable to open RTSP port " + Get("Port", 554));
            }
        }

        protected override void OnStop()
        {
            server.Stop();
            base.OnStop();
        }

        protected override void OnReceive(StandInPin input, MediaSample sample)
        {
            // Sample bytes go to PLAY clients as they are. They carry no RTP packets and no
            // '$'-prefixed interleaved framing, although the SETUP reply announces the RTP/AVP/TCP
            // transport, which calls for them under the RTSP standard.
            server.Send(sample.Buffer, sample.Length);
        }
    }
}
