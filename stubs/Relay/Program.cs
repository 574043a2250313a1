// Replaces the product's relay server, which is not here: see RelayServer.
using System;
using System.Threading;

namespace Relay
{
    public static class Program
    {
        /// <summary>
        /// Relay PORT CERT_FILE: serves TLS 1.2 on 127.0.0.1:PORT and writes its certificate to
        /// CERT_FILE, for the clients' SSL_CERT_FILE.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("Usage: Relay PORT CERT_FILE");
                return 1;
            }

            var relay = new RelayServer(port, args[1]);
            relay.Start();
            Console.WriteLine($"Relay listening on 127.0.0.1:{relay.Port}, certificate in {args[1]}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
