// Replaces the product's download server, which is not here: a small HTTP server on 127.0.0.1
// that answers each GET, also a proxy's `GET http://host/path`, with the file at that path under
// its folder, and 404 when there is none. Clients reach it as their http_proxy. Not the real one.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Relay
{
    public class DownloadServer
    {
        private readonly TcpListener listener;
        private readonly string folder;

        public DownloadServer(int port, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.folder = folder;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        try
                        {
                            Serve(client.GetStream());
                        }
                        catch (IOException)
                        {
                            // The client went away
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
                // Headers are not needed
            }

            string target = requestLine.Length > 1 ? requestLine[1] : "/";
            string path = Uri.UnescapeDataString(target.StartsWith("http://") ? new Uri(target).AbsolutePath : target);
            string file = Path.Combine(folder, path.TrimStart('/'));

            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
            string status = File.Exists(file) ? "200 OK" : "404 Not Found";
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }
}
