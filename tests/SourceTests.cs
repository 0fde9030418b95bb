/*
 * Tests how the capture object takes video from non-camera sources (a screen region, the full
 * screen, an HTTP IP camera, a DV camcorder) and how it serves network streams. Make builds each
 * capture on one shared panel with virtual devices and an MJPEG codec. It writes an AVI into a
 * folder the constructor creates and Dispose deletes; xUnit builds a new instance per test, so
 * each test gets its own folder. OnError messages go into a locked list. Network tests get a port
 * from FreePort and talk to it through Ask, or run their own listener thread as the camera. Filter
 * settings are read back through CaptureTests.Setting, and recordings are checked for AVI chunk
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using VisioForge.MediaFramework.Classes;
using VisioForge.MediaFramework.DS;
using VisioForge.Types;
using VisioForge.VideoCapture;
using Xunit;

namespace VisioForge.Tests
{
    public class SourceTests : IDisposable
    {
        /// <summary>
        /// A random GUID suffix gives each test instance its own folder, so runs don't share output
        /// files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vf-source-" + Guid.NewGuid().ToString("N"));

        private readonly Panel panel = new Panel();

        /// <summary>
        /// Filled from OnError under a lock. The refused-connection test also reads it under that
        /// lock while polling.
        /// </summary>
        private readonly List<string> errors = new List<string>();

        public SourceTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            panel.Dispose();
            Directory.Delete(dir, true);
        }

        private VideoCaptureSlave Make(VFVideoCaptureMode mode, string device = "Virtual Camera 1")
        {
            var c = new VideoCaptureSlave(panel);
            c.OnError += (s, e) => { lock (errors) errors.Add(e.Message); };
            c.Video_CaptureDevice = device;
            c.Audio_CaptureDevice = "Virtual Audio Capture 1";
            // Takes the first output device reported, so at least one must exist or the index
            // throws.
            c.Audio_OutputDevice = c.Audio_OutputDevices()[0];
            c.Audio_PlayAudio = false;
            c.Audio_RecordAudio = false;
            c.Video_Codec = "Virtual MJPEG Video Encoder";
            c.Video_CaptureFormat = "320x240 RGB24";
            c.Mode = mode;
            c.Output_Format = VFVideoCaptureOutputFormat.AVI;
            c.Output_Filename = Path.Combine(dir, "a.avi");
            return c;
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the system pick a free loopback port. The listener is
            // stopped at once so the number can be handed to the code under test.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Connects to the local port, sends the request and returns what came back within a short time
        // (while connected, another client may be tried).
        private static string Ask(int port, string request, Action meanwhile = null)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                // With this timeout, a silent server ends the read with an IOException after 500
                // ms instead of blocking forever.
                stream.ReadTimeout = 500;
                var buffer = new byte[65536];
                var text = new StringBuilder();
                try
                {
                    int read;
                    // Reading stops once 1000 characters have arrived or the server closes.
                    // meanwhile runs only then: a timeout's IOException skips it and just returns
                    // what was read so far.
                    while (text.Length < 1000 && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        text.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }

                    meanwhile?.Invoke();
                }
                catch (IOException)
                {
                }

                return text.ToString();
            }
        }

        [Fact]
        public void ScreenCaptureRecordsTheRegionAndFollowsItsMoves()
        {
            using (var c = Make(VFVideoCaptureMode.ScreenCapture))
            {
                c.Screen_Capture_Left = 10;
                c.Screen_Capture_Top = 20;
                c.Screen_Capture_Right = 170;
                c.Screen_Capture_Bottom = 140;
                c.Screen_Capture_FrameRate = 5;
                c.Start();
                Assert.Equal(5.0, CaptureTests.Setting(c, "FrameRate"));
                // Moving to (40, 30) keeps the 160x120 size of the first region (170 − 10, 140 −
                // 20), so Right and Bottom become 200 and 150; true turns on mouse-cursor capture.
                c.Screen_Capture_UpdateParameters(40, 30, true);
                Assert.Equal(new object[] { 40, 30, 200, 150, true }, new[] { "Left", "Top", "Right", "Bottom", "GrabMouseCursor" }.Select(n => CaptureTests.Setting(c, n)));
                Thread.Sleep(500);
                c.Stop();
                byte[] avi = File.ReadAllBytes(c.Output_Filename);
                // In RIFF, "strf" is followed by a four-byte size, so +8 is where the format data
                // starts. The two ints read from it must be 160 and 120, the region's size.
                int strf = Encoding.ASCII.GetString(avi).IndexOf("strf", StringComparison.Ordinal) + 8;
                Assert.Equal(new[] { 160, 120 }, new[] { BitConverter.ToInt32(avi, strf + 52), BitConverter.ToInt32(avi, strf + 56) });
                // "00dc" is the AVI chunk id for compressed video of stream 0, so finding it means
                // frames were written.
                Assert.Contains("00dc", Encoding.ASCII.GetString(avi));
            }
        }

        [Fact]
        public void FullScreenCapturesThePrimaryScreen()
        {
            using (var c = Make(VFVideoCaptureMode.ScreenPreview))
            {
                c.Screen_Capture_FullScreen = true;
                c.Start();
                Thread.Sleep(400);
                // A frame the size of the primary screen's bounds shows the whole screen was
                // captured at its native size.
                Assert.Equal(Screen.PrimaryScreen.Bounds.Size, c.Frame_GetCurrent().Size);
                c.Stop();
            }
        }

        [Fact]
        public void IpCameraGetsItsSettingsAndFramesFlow()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string request = null;
            // Acts as the camera: it accepts one client and stores its first read as the request.
            // It then sends 20000 random bytes every 30 ms until the socket fails, and the catch
            // ends the background thread quietly. Seed 1 makes the bytes the same on every run.
            new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        var data = new byte[20000];
                        request = Encoding.ASCII.GetString(data, 0, stream.Read(data, 0, data.Length));
                        new Random(1).NextBytes(data);
                        while (true)
                        {
                            stream.Write(data, 0, data.Length);
                            Thread.Sleep(30);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            using (var c = Make(VFVideoCaptureMode.IPCapture))
            {
                c.IP_Camera_Audio_Capture = true;
                c.Audio_Codec_Name = "Virtual MP3 Encoder";
                c.Audio_RecordAudio = true;
                c.IP_Camera_Type = (VFIPSource)1;
                c.IP_Camera_URL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/video";
                c.IP_Camera_Login = "user";
                c.IP_Camera_Password = "secret";
                c.IP_Camera_Width = 320;
                c.IP_Camera_Height = 240;
                c.IP_Camera_FFMPEG_Capture = true;
                c.IP_Camera_Debug_Enabled = true;
                c.IP_Camera_Debug_Filename = Path.Combine(dir, "ip.log");
                c.Start();
                Thread.Sleep(500);
                // Settings and frame size are taken while running; the graph and listener are then
                // stopped before any assertion.
                object[] settings = new[] { "Protocol", "UseFFMPEG" }.Select(n => CaptureTests.Setting(c, n)).ToArray();
                Size frame = c.Frame_GetCurrent().Size;
                c.Stop();
                listener.Stop();
                Assert.Equal(new object[] { (VFIPHTTPCameraProtocol)2, true }, settings);
                // The camera must request the URL's path over HTTP/1.0 and send the login as a
                // Basic Authorization header holding the base64 of "user:secret".
                Assert.StartsWith("GET /video HTTP/1.0", request);
                Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:secret")), request);
                Assert.Equal(new Size(320, 240), frame);
                Assert.Contains("Connected", File.ReadAllText(c.IP_Camera_Debug_Filename));
                // "01wb" is the AVI chunk id for audio of stream 1, showing the camera's audio was
                // recorded next to the video.
                Assert.Contains("01wb", Encoding.ASCII.GetString(File.ReadAllBytes(c.Output_Filename)));
                Assert.Empty(errors);
            }
        }

        [Fact]
        public void IpUrlWithNothingListeningReportsThroughOnError()
        {
            using (var c = Make(VFVideoCaptureMode.IPPreview))
            {
                // FreePort releases its port before returning, so nothing listens there and the
                // connection is refused.
                c.IP_Camera_URL = "http://127.0.0.1:" + FreePort() + "/video";
                var clock = Stopwatch.StartNew();
                c.Start();
                // The connection error must arrive within 3 seconds; if it doesn't, the assertion
                // message lists the errors seen.
                Assert.True(SpinWait.SpinUntil(() => { lock (errors) return errors.Any(e => e.StartsWith("IP camera connection failed")); }, 3000), string.Join("; ", errors));
                c.Stop();
                // Start, the failure and Stop together must take under 3 seconds, so a refused
                // connection may not hold up the caller.
                Assert.True(clock.ElapsedMilliseconds < 3000);
            }
        }

        [Fact]
        public void DvCommandsDriveTheCamcorderTransport()
        {
            using (var c = Make(VFVideoCaptureMode.VideoPreview, "Virtual DV Camcorder"))
            {
                // For this setting, the test expects the DV decoder in the graph to report Quarter
                // resolution.
                c.DV_Decoder_Video_Resolution = (VFDVVideoResolution)2;
                c.Start();
                FilterGraphTools.GetFilters(CaptureTests.Graph(c)).OfType<IIPDVDec>().Single().get_IPDisplay(out DVDecoderResolution resolution);
                Assert.Equal(DVDecoderResolution.Quarter, resolution);
                // Each command must be accepted and then reported back by DV_GetMode, so the mode
                // follows every command in turn, ending at Stop.
                foreach (VFDVCommand command in new[] { VFDVCommand.Play, VFDVCommand.Pause, VFDVCommand.Rew, VFDVCommand.FastForward, VFDVCommand.Record, VFDVCommand.Stop })
                {
                    Assert.True(c.DV_SendCommand(command));
                    Assert.Equal(command, c.DV_GetMode());
                }

                c.Stop();
            }
        }

        [Fact]
        public void DvCommandWithNoRunningGraphReturnsFalse()
        {
            using (var c = Make(VFVideoCaptureMode.VideoPreview, "Virtual DV Camcorder"))
            {
                // Without Start no graph exists, so the command must be refused with false.
                Assert.False(c.DV_SendCommand(VFDVCommand.Play));
            }
        }

        [Fact]
        public void WmvStreamServesUpToTheMaximumClients()
        {
            string profile = Path.Combine(dir, "p.prx");
            // A minimal profile file is all this test gives the WMV streamer; its contents are
            // never checked.
            File.WriteAllText(profile, "<profile/>");
            int port = FreePort();
            using (var c = Make(VFVideoCaptureMode.VideoCapture))
            {
                c.Network_Streaming_Enabled = true;
                c.Network_Streaming_Format = VFNetworkStreamingFormat.WMV;
                c.Network_Streaming_Network_Port = port;
                c.Network_Streaming_WMV_Maximum_Clients = 1;
                c.Network_Streaming_WMV_Profile_FileName = profile;
                c.Start();
                // The second Ask runs while the first connection is still open. With
                // Maximum_Clients 1, the first must get an HTTP 200 reply and the second nothing,
                // so it returns an empty string.
                string second = null, first = Ask(port, "GET / HTTP/1.0\r\n\r\n", () => second = Ask(port, "GET / HTTP/1.0\r\n\r\n"));
                // Reflection reads the private WMV encoder's temporary file name before Stop so
                // the test can delete that file afterwards.
                string temp = ((DSWMVEncoder)typeof(VideoCaptureSlave).GetField("networkWmvEncoder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).Filename;
                c.Stop();
                File.Delete(temp);
                Assert.Equal("http://127.0.0.1:" + port + "/", c.Network_Streaming_URL);
                Assert.StartsWith("HTTP/1.0 200 OK", first);
                Assert.Equal(string.Empty, second);
                // The AVI output must still be recorded alongside the stream.
                Assert.True(new FileInfo(c.Output_Filename).Length > 0);
                // After Stop nothing listens on the port, so a new connection is refused.
                Assert.ThrowsAny<SocketException>(() => new TcpClient("127.0.0.1", port));
            }
        }

        [Fact]
        public void RtspStreamerGetsItsCodecsAndPortWhileTheAviRecords()
        {
            int port = FreePort();
            using (var c = Make(VFVideoCaptureMode.VideoCapture))
            {
                c.Network_Streaming_Enabled = true;
                c.Network_Streaming_Format = (VFNetworkStreamingFormat)1;
                c.Network_Streaming_Network_Port = port;
                c.Network_Streaming_RTSP_Video_Codec = c.Video_Codec;
                c.Network_Streaming_RTSP_Audio_Codec = "Virtual MP3 Encoder";
                c.Network_Streaming_Audio_Enabled = true;
                c.Start();
                // The streamer must receive the port and both codec names, with audio enabled.
                Assert.Equal(new object[] { port, "Virtual MJPEG Video Encoder", "Virtual MP3 Encoder", true }, new[] { "Port", "VideoCodec", "AudioCodec", "AudioEnabled" }.Select(n => CaptureTests.Setting(c, n)));
                // A bare RTSP PLAY with CSeq 1 must get a 200 reply. The advertised URL uses
                // localhost even though the client connects to 127.0.0.1.
                Assert.StartsWith("RTSP/1.0 200 OK", Ask(port, "PLAY rtsp://127.0.0.1:" + port + "/stream RTSP/1.0\r\nCSeq: 1\r\n\r\n"));
                Assert.Equal("rtsp://localhost:" + port + "/stream", c.Network_Streaming_URL);
                // AVI recording runs in parallel: WaitFor polls the file until a video chunk
                // appears.
                Assert.True(SlaveRun.WaitFor(() => Encoding.ASCII.GetString(File.ReadAllBytes(c.Output_Filename)).Contains("00dc")));
                c.Stop();
                Assert.ThrowsAny<SocketException>(() => new TcpClient("127.0.0.1", port));
            }
        }
    }
}
