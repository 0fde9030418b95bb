// Stands in for the maker's IP camera source filter: connects to the camera URL (127.0.0.1 only) with a real socket,
// sends an HTTP GET and turns what it receives into video frames of the set size (the bytes tiled over the frame, no
// decoding) plus silent PCM audio; connection failures go to the wrapper's error callback and the debug log.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using DirectShowLib;
using DirectShowLib.StandIn;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.NetworkSource), StandInFilter("IP Camera Source", null)]
    public class NetworkSourceFilter : NativeSource
    {
        private const long FrameTime = 400000;

        private readonly StandInPin video;

        private readonly StandInPin audio;

        public NetworkSourceFilter() : base("IP Camera Source")
        {
            video = AddOutputPin("Video", Formats.Video(MediaSubType.RGB24, 640, 480, 24, FrameTime));
            audio = AddOutputPin("Audio", Formats.Audio(44100, 2, 16));
        }

        protected override void OnParam(string name, object value)
        {
            if ((name == "VideoWidth" || name == "VideoHeight") && !video.IsConnected)
            {
                int width = Get("VideoWidth", 0), height = Get("VideoHeight", 0);
                video.MediaTypes.Clear();
                video.MediaTypes.Add(Formats.Video(MediaSubType.RGB24, width > 0 ? width : 640, height > 0 ? height : 480, 24, FrameTime));
            }
        }

        private void Log(string text)
        {
            string file = Get<string>("DebugFilename");
            if (Get("DebugEnabled", false) && !string.IsNullOrEmpty(file))
            {
                try
                {
                    File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss.fff") + " " + text + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }

        private void Fail(string text)
        {
            Log(text);
            Report(text);
        }

        protected override void Loop()
        {
            Uri uri;
            if (!Uri.TryCreate(Get<string>("URL") ?? string.Empty, UriKind.Absolute, out uri))
            {
                Fail("IP camera URL is incorrect");
                return;
            }

            IPAddress address;
            if (!uri.IsLoopback && !(IPAddress.TryParse(uri.Host, out address) && IPAddress.IsLoopback(address)))
            {
                Fail("IP camera " + uri.Host + " is not reachable: only 127.0.0.1 is served on this machine");
                return;
            }

            using (TcpClient client = new TcpClient())
            {
                try
                {
                    int port = uri.IsDefaultPort || uri.Port <= 0 ? 80 : uri.Port;
                    Log("Connecting to " + uri);
                    if (!client.ConnectAsync(IPAddress.Loopback, port).Wait(3000) || !client.Connected)
                    {
                        Fail("Unable to connect to IP camera " + uri);
                        return;
                    }

                    NetworkStream stream = client.GetStream();
                    string login = Get<string>("Username");
                    string request = "GET " + uri.PathAndQuery + " HTTP/1.0\r\nHost: " + uri.Authority + "\r\n"
                        + (string.IsNullOrEmpty(login) ? string.Empty : "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + Get<string>("Password"))) + "\r\n")
                        + "\r\n";
                    byte[] bytes = Encoding.ASCII.GetBytes(request);
                    stream.Write(bytes, 0, bytes.Length);
                    Log("Connected");
                    Receive(client.Client, stream);
                }
                catch (Exception e)
                {
                    Fail("IP camera connection failed: " + (e.InnerException ?? e).Message);
                }
            }
        }

        private void Receive(Socket socket, NetworkStream stream)
        {
            byte[] buffer = new byte[65536];
            byte[] frame = null;
            byte[] silence = new byte[44100 * 4 * FrameTime / 10000000];
            DateTime next = DateTime.UtcNow;
            int received = 0;
            while (!Stopping)
            {
                if (!socket.Poll(100000, SelectMode.SelectRead))
                {
                    continue;
                }

                int read = stream.Read(buffer, 0, buffer.Length);

                if (read == 0)
                {
                    Fail("IP camera closed the connection");
                    return;
                }

                // Bytes are only counted and tiled here, never parsed. The HTTP status line and
                // headers end up in the frames just as the body does. Because `next` starts at the
                // current time, the first read becomes a frame, so an error reply from the camera
                // still yields pictures; an HTTP client would check the status first.
                received += read;
                if (DateTime.UtcNow < next || !video.IsConnected)
                {
                    continue;
                }

                next = DateTime.UtcNow.AddTicks(FrameTime);
                int size = video.ConnectedType.sampleSize;
                if (frame == null || frame.Length != size)
                {
                    frame = new byte[size];
                }

                for (int i = 0; i < size; i += read)
                {
                    Buffer.BlockCopy(buffer, 0, frame, i, Math.Min(read, size - i));
                }

                Push(video, frame, size, FrameTime);
                Push(audio, silence, silence.Length, FrameTime);
            }

            Log("Stopped after " + received + " bytes");
        }
    }
}
