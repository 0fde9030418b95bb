// Stands in for the Windows Media writer network sink (IWMWriterNetworkSink): serves the ASF writer's samples over HTTP
// on 127.0.0.1 to at most the set number of clients.
using System.Runtime.InteropServices;
using DirectShowLib;
using VisioForge.MediaFramework.DS;

namespace VisioForge.NativeFilters
{
    [Guid(VFNativeFilters.WMNetworkSink), StandInFilter("WM Writer Network Sink", null)]
    public class WMNetworkSink : IWMWriterNetworkSink
    {
        private readonly StreamServer server = new StreamServer(
            request => "HTTP/1.0 200 OK\r\nContent-Type: video/x-ms-asf\r\nServer: WM Network Sink stand-in\r\n\r\n",
            request => true);

        private int maxClients = 5;

        private bool open;

        public int SetMaximumClients(int maxClients)
        {
            this.maxClients = maxClients;
            return 0;
        }

        public int Open(ref int port)
        {
            if (!server.Start(port, maxClients))
            {
                return HResult.E_FAIL;
            }

            port = server.Port;
            open = true;
            return 0;
        }

        public int GetHostURL(out string url)
        {
            url = open ? "http://127.0.0.1:" + server.Port + "/" : null;
            return open ? 0 : HResult.E_UNEXPECTED;
        }

        public int Close()
        {
            open = false;
            server.Stop();
            return 0;
        }

        public void Send(byte[] data, int length)
        {
            if (open)
            {
                server.Send(data, length);
            }
        }
    }
}
