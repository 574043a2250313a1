// Replaces the product's relay and download servers, which are not here: see RelayServer and
// DownloadServer.
using System;
using System.Threading;

namespace Relay
{
    public static class Program
    {
        /// <summary>
        /// Relay PORT CERT_FILE [HTTP_PORT FOLDER]: serves TLS 1.2 on 127.0.0.1:PORT and writes its
        /// certificate to CERT_FILE, for the clients' SSL_CERT_FILE; with HTTP_PORT, also serves
        /// the files of FOLDER on 127.0.0.1:HTTP_PORT, for the clients' http_proxy.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: Relay PORT CERT_FILE [HTTP_PORT FOLDER]");
                return 1;
            }

            var relay = new RelayServer(port, args[1]);
            relay.Start();
            Console.WriteLine($"Relay listening on 127.0.0.1:{relay.Port}, certificate in {args[1]}");
            if (args.Length > 3 && int.TryParse(args[2], out int httpPort))
            {
                new DownloadServer(httpPort, args[3]).Start();
                Console.WriteLine($"Download server listening on 127.0.0.1:{httpPort}, serving {args[3]}");
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
