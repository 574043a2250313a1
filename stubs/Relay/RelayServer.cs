// Replaces the product's relay server, which is not here: a small relay on 127.0.0.1 that puts
// each connection in the room its connection message names, answers room user list requests and
// passes every other message unchanged to the room's other members. Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common.Client.Messages;

namespace Relay
{
    public class RelayServer
    {
        private class Member
        {
            public SslStream Stream;
            public string Name;
            public string RoomId;
        }

        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly List<Member> members = new List<Member>();

        /// <summary>
        /// Makes a self-signed certificate for localhost and writes its public part as PEM to
        /// certFile, for the clients to trust. Port 0 takes any free port.
        /// </summary>
        public RelayServer(int port, string certFile)
        {
            var request = new CertificateRequest("CN=localhost", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            var alternativeNames = new SubjectAlternativeNameBuilder();
            alternativeNames.AddDnsName("localhost");
            request.CertificateExtensions.Add(alternativeNames.Build());
            certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            File.WriteAllText(certFile, certificate.ExportCertificatePem());

            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closes every client connection, as when the relay drops its links; it keeps listening.
        /// </summary>
        public void DropConnections()
        {
            lock (members)
            {
                members.ForEach(member => member.Stream.Close());
            }
        }

        private void Serve(TcpClient client)
        {
            var member = new Member { Stream = new SslStream(client.GetStream()) };
            try
            {
                member.Stream.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                switch (GenericMessage.Parse(Read(member.Stream)))
                {
                    case SharerConnectionMessage sharer:
                        (member.Name, member.RoomId) = (sharer.DisplayName, sharer.RoomId);
                        break;
                    case ViewerConnectionMessage viewer:
                        (member.Name, member.RoomId) = (viewer.Username, viewer.RoomId);
                        break;
                    default:
                        return;
                }
                lock (members)
                {
                    members.Add(member);
                }
                Console.WriteLine($"{member.Name} joined room {member.RoomId}");

                while (true)
                {
                    byte[] message = Read(member.Stream);
                    if (message[1] == (byte)MessageType.GetRoomUsernames)
                    {
                        var names = RoomMembers(member.RoomId).ConvertAll(m => m.Name).ToArray();
                        Write(member, new GetRoomUsernamesMessage(GetRoomUsernamesReason.UpdateRoomUserList, names).GetRawMessage());
                        continue;
                    }
                    foreach (var other in RoomMembers(member.RoomId))
                    {
                        if (other != member)
                        {
                            Write(other, message);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The connection is closed or sent something that isn't a message
            }
            finally
            {
                lock (members)
                {
                    members.Remove(member);
                }
                member.Stream.Close();
                client.Close();
                if (member.RoomId != null)
                {
                    Console.WriteLine($"{member.Name} left room {member.RoomId}");
                }
            }
        }

        private List<Member> RoomMembers(string roomId)
        {
            lock (members)
            {
                return members.FindAll(m => m.RoomId == roomId);
            }
        }

        private static byte[] Read(Stream stream)
        {
            byte[] header = new byte[GenericMessage.HeaderLength];
            stream.ReadExactly(header);
            byte[] message = new byte[Math.Max(GenericMessage.ParseMessageLength(header), header.Length)];
            header.CopyTo(message, 0);
            stream.ReadExactly(message, header.Length, message.Length - header.Length);
            return message;
        }

        private static void Write(Member member, byte[] message)
        {
            try
            {
                lock (member)
                {
                    member.Stream.Write(message);
                    member.Stream.Flush();
                }
            }
            catch (Exception)
            {
                // That member's connection is closing; its own thread removes it
            }
        }
    }
}
