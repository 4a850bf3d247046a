// Stand-in for the public web service that PlayerManager.GetIP asks for this machine's address: an
// HTTP endpoint on this machine that answers each request with the caller's address as it sees it,
// followed by a newline.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AddressService
{
    public sealed class AddressServer : IDisposable
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        /// <summary>Starts answering on a free port of this machine.</summary>
        public AddressServer()
        {
            _listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/";
            Task.Run(Serve);
        }

        /// <summary>The service's address, for PlayerManager's _ipService.</summary>
        public string Url { get; }

        async Task Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException) { return; }
                try
                {
                    using (client)
                    {
                        NetworkStream stream = client.GetStream();
                        var request = new StreamReader(stream, Encoding.ASCII);
                        while (!string.IsNullOrEmpty(await request.ReadLineAsync())) { }
                        byte[] body = Encoding.ASCII.GetBytes(((IPEndPoint)client.Client.RemoteEndPoint).Address + "\n");
                        await stream.WriteAsync(Encoding.ASCII.GetBytes(
                            $"HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                        await stream.WriteAsync(body);
                    }
                }
                catch (IOException) { }
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
