// Stands in for the network side of the Windows Media network sink and the RTSP server: a TCP listener on 127.0.0.1
// that answers each client's request and then sends it every sample that reaches the sink.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VisioForge.NativeFilters
{
    public sealed class StreamServer
    {
        private readonly List<NetworkStream> streaming = new List<NetworkStream>();

        private readonly List<TcpClient> clients = new List<TcpClient>();

        private readonly Func<string, string> respond;

        private readonly Func<string, bool> startsStream;

        private TcpListener listener;

        private int maxClients;

        public StreamServer(Func<string, string> respond, Func<string, bool> startsStream)
        {
            this.respond = respond;
            this.startsStream = startsStream;
        }

        public int Port { get; private set; }

        public bool Start(int port, int maxClients)
        {
            Stop();
            this.maxClients = maxClients > 0 ? Math.Min(maxClients, 16) : 16;
            try
            {
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.BeginAcceptTcpClient(OnAccept, listener);
                return true;
            }
            catch (SocketException)
            {
                listener = null;
                return false;
            }
        }

        private void OnAccept(IAsyncResult result)
        {
            TcpListener owner = (TcpListener)result.AsyncState;
            TcpClient client;
            try
            {
                client = owner.EndAcceptTcpClient(result);
                owner.BeginAcceptTcpClient(OnAccept, owner);
            }
            catch (Exception)
            {
                return;
            }

            lock (clients)
            {
                if (clients.Count >= maxClients || listener != owner)
                {
                    client.Close();
                    return;
                }

                clients.Add(client);
            }

            new Thread(() => Serve(client)) { IsBackground = true, Name = "StreamServer client" }.Start();
        }

        private void Serve(TcpClient client)
        {
            NetworkStream stream = null;
            try
            {
                stream = client.GetStream();
                stream.WriteTimeout = 2000;
                StringBuilder request = new StringBuilder();
                byte[] buffer = new byte[4096];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    string text = request.ToString();
                    int end;
                    while ((end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal)) >= 0)
                    {
                        string head = text.Substring(0, end);
                        text = text.Substring(end + 4);
                        byte[] reply = Encoding.ASCII.GetBytes(respond(head));
                        lock (streaming)
                        {
                            stream.Write(reply, 0, reply.Length);
                            if (startsStream(head) && !streaming.Contains(stream))
                            {
                                streaming.Add(stream);
                            }
                        }
                    }

                    request.Clear().Append(text);
                }
            }
            catch (Exception)
            {
            }

            lock (streaming)
            {
                streaming.Remove(stream);
            }

            lock (clients)
            {
                clients.Remove(client);
            }

            client.Close();
        }

        public void Send(byte[] data, int length)
        {
            lock (streaming)
            {
                foreach (NetworkStream stream in streaming.ToArray())
                {
                    try
                    {
                        stream.Write(data, 0, length);
                    }
                    catch (Exception)
                    {
                        streaming.Remove(stream);
                    }
                }
            }
        }

        public void Stop()
        {
            TcpListener old = listener;
            listener = null;
            Port = 0;
            if (old != null)
            {
                old.Stop();
            }

            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }

                clients.Clear();
            }

            lock (streaming)
            {
                streaming.Clear();
            }
        }
    }
}
