/*
 * Drives DTServer and DTClient over loopback TCP and checks what reaches their callbacks. Each
 * test wires its callbacks into an Events queue, so callbacks become items the test thread takes
 * in arrival order and compares with Assert.Equal; a callback that never comes fails the test
 * after WaitTime. Ports come from FreePort, so tests don't depend on a fixed number. Where a test
 * closes a server or client, it does so in finally, so a failed assertion still releases the port.
 * One test speaks the handshake by hand with a raw TcpClient and RSA to control how the bytes are
 * split.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DataTransfer.Client;
using DataTransfer.Server;
using Xunit;

namespace Conan_Stats.Tests
{
    public class DataTransferTests
    {
        /// <summary>
        /// Milliseconds that Next waits for a callback; it also bounds how long the idle timeout in
        /// IdleClientsAreDisconnected may take to fire.
        /// </summary>
        const int WaitTime = 10000;

        /// <summary>
        /// Binding port 0 lets the OS pick an unused port; the listener reads which one it got,
        /// then releases it for the test to use.
        /// </summary>
        public static int FreePort()
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }

        /// <summary>
        /// Every callback of a server or a client, in the order they came.
        /// </summary>
        class Events : BlockingCollection<object>
        {
            /// <summary>
            /// Blocks until a callback adds an item or WaitTime ms pass. The BlockingCollection's
            /// default queue keeps items in the order they were added, so successive calls follow
            /// the callbacks' order.
            /// </summary>
            public object Next()
            {
                object Event;
                Assert.True(TryTake(out Event, WaitTime), "no callback came");
                return Event;
            }
        }

        /// <summary>
        /// Every callback becomes something Assert.Equal can compare: connects and disconnects as
        /// text with the client ID, errors as their enErrorDetails value, and data as the raw byte
        /// array. MaxIdleTime defaults to 15; IdleClientsAreDisconnected passes 1 so the timeout
        /// fires within WaitTime.
        /// </summary>
        static DTServer StartServer(Events ServerEvents, int Port, int MaxIdleTime = 15)
        {
            DTServer Server = new DTServer();
            Server.UseUTF8Strings = true;
            Server.MaxIdleTime = MaxIdleTime;
            Server.CallBackOnConnect = (ID, EndPoint) => ServerEvents.Add("connect " + ID);
            Server.CallBackOnDisconnect = (ID, EndPoint) => ServerEvents.Add("disconnect " + ID);
            Server.CallBackOnError = (ID, Error) => ServerEvents.Add(Error.Details);
            Server.CallbackDataRecived = (ID, Data) => ServerEvents.Add(Data);
            Server.ListenForConnections("127.0.0.1", Port);
            return Server;
        }

        /// <summary>
        /// Same as StartServer for the client side, whose callbacks carry no client ID.
        /// </summary>
        static DTClient MakeClient(Events ClientEvents)
        {
            DTClient Client = new DTClient();
            Client.UseUTF8Strings = true;
            Client.CallBackOnConnect = () => ClientEvents.Add("connect");
            Client.CallBackOnDisconnect = () => ClientEvents.Add("disconnect");
            Client.CallBackOnError = Error => ClientEvents.Add(Error.Details);
            Client.CallbackDataRecived = Data => ClientEvents.Add(Data);
            return Client;
        }

        [Fact]
        public void ClientAndServerTalkEncryptedBothWays()
        {
            Events ServerEvents = new Events(), ClientEvents = new Events();
            int Port = FreePort();
            DTServer Server = StartServer(ServerEvents, Port);
            DTClient Client = MakeClient(ClientEvents);
            try
            {
                Client.Connect("127.0.0.1", Port);
                Assert.Equal("connect", ClientEvents.Next());
                Assert.Equal("connect 0", ServerEvents.Next());

                // Strings arrive as bytes through CallbackDataRecived; the non-ASCII æ checks that
                // UseUTF8Strings on both ends keeps it intact.
                Client.SendString("version:1.0.0.0|Hæro");
                Assert.Equal("version:1.0.0.0|Hæro", Encoding.UTF8.GetString((byte[])ServerEvents.Next()));
                Client.SendBytes(new byte[] { 0, 1, 2, 255 });
                Assert.Equal(new byte[] { 0, 1, 2, 255 }, ServerEvents.Next());

                Server.SendString(0, "UserNameOk");
                Assert.Equal("UserNameOk", Encoding.UTF8.GetString((byte[])ClientEvents.Next()));
                // 100000 random bytes from a fixed seed make a payload far larger than the short
                // messages, and the test expects it whole in a single callback.
                byte[] Large = new byte[100000];
                new Random(1).NextBytes(Large);
                Server.SendBytes(0, Large);
                Assert.Equal(Large, ClientEvents.Next());

                // The server's disconnect reaches the client.
                Server.DisconnectClient(0);
                Assert.Equal("disconnect", ClientEvents.Next());
            }
            finally
            {
                Client.CloseConnection();
                Server.CloseConnection();
            }
        }

        [Fact]
        public void ServerReadsASizeThatComesInPieces()
        {
            Events ServerEvents = new Events();
            int Port = FreePort();
            DTServer Server = StartServer(ServerEvents, Port);
            try
            {
                using (TcpClient Raw = new TcpClient("127.0.0.1", Port))
                {
                    // The server's size, '!' and "Encrypted:" with its public key.
                    NetworkStream Stream = Raw.GetStream();
                    string Hello = "";
                    // Casting each byte to char reads the hello as single-byte text; stopping at
                    // the closing tag keeps the read from going past the key.
                    while (!Hello.EndsWith("</RSAKeyValue>"))
                        Hello += (char)Stream.ReadByte();
                    RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider();
                    // Skips the size, '!' and "Encrypted:" in front, so only the XML public key is
                    // parsed.
                    Rsa.FromXmlString(Hello.Substring(Hello.IndexOf("<RSAKeyValue>")));
                    // false selects PKCS#1 v1.5 padding rather than OAEP; the 83 ASCII bytes of
                    // "ok:" plus 80 key characters must fit in one RSA block.
                    byte[] Key = Rsa.Encrypt(Encoding.ASCII.GetBytes("ok:" + new string('k', 80)), false);

                    // The size of the key message comes one byte first.
                    byte[] Size = Encoding.ASCII.GetBytes(Key.Length + "!");
                    // The cipher text is as long as the RSA modulus, e.g. 128 bytes for a 1024 bit
                    // key, so Size is "128!" and goes out as "1", a 300 ms pause, then "28!"; the
                    // server has to keep the partial size until the rest arrives.
                    Stream.Write(Size, 0, 1);
                    Thread.Sleep(300);
                    Stream.Write(Size, 1, Size.Length - 1);
                    Stream.Write(Key, 0, Key.Length);
                    Assert.Equal("connect 0", ServerEvents.Next());
                }
            }
            finally
            {
                Server.CloseConnection();
            }
        }

        [Fact]
        public void IdleClientsAreDisconnected()
        {
            Events ServerEvents = new Events(), ClientEvents = new Events();
            int Port = FreePort();
            DTServer Server = StartServer(ServerEvents, Port, 1);
            DTClient Client = MakeClient(ClientEvents);
            try
            {
                Client.Connect("127.0.0.1", Port);
                Assert.Equal("connect", ClientEvents.Next());
                Assert.Equal("connect 0", ServerEvents.Next());

                // The expected order is the idle error, then the server's disconnect, then the
                // client's; Next fails if any of them is late or they come out of order.
                Assert.Equal(DTServer.enErrorDetails.ClientIdleToLong, ServerEvents.Next());
                Assert.Equal("disconnect 0", ServerEvents.Next());
                Assert.Equal("disconnect", ClientEvents.Next());
            }
            finally
            {
                Client.CloseConnection();
                Server.CloseConnection();
            }
        }

        [Fact]
        public void ListeningAgainReleasesTheFirstPort()
        {
            int First = FreePort();
            DTServer Server = StartServer(new Events(), First);
            try
            {
                // Listening again on a second port has to let go of the first one.
                Server.ListenForConnections("127.0.0.1", FreePort());
                // TcpListener.Start throws a SocketException if the first port is still bound,
                // which fails the test.
                TcpListener Again = new TcpListener(IPAddress.Loopback, First);
                Again.Start();
                Again.Stop();
            }
            finally
            {
                Server.CloseConnection();
            }
        }

        [Fact]
        public void ConnectWhereNothingListensIsRefused()
        {
            Events ClientEvents = new Events();
            DTClient Client = MakeClient(ClientEvents);

            // FreePort has just released this port, so nothing listens on it; the refusal is
            // expected through the error callback, not as an exception from Connect.
            Client.Connect("127.0.0.1", FreePort());

            Assert.Equal(DTClient.enErrorDetails.ConnectionRefused, ClientEvents.Next());
        }

        [Fact]
        public void ConnectWithoutEveryCallbackIsAnError()
        {
            Events ClientEvents = new Events();
            DTClient Client = new DTClient();
            Client.CallBackOnError = Error => ClientEvents.Add(Error.Details);
            // Only the error callback is set, so Connect reports NotAllCallbacksSetup through it.
            Client.Connect("127.0.0.1", FreePort());
            Assert.Equal(DTClient.enErrorDetails.NotAllCallbacksSetup, ClientEvents.Next());

            Events ServerEvents = new Events();
            DTServer Server = new DTServer();
            Server.CallBackOnError = (ID, Error) => ServerEvents.Add(Error.Details);
            Server.ListenForConnections("127.0.0.1", FreePort());
            Assert.Equal(DTServer.enErrorDetails.NotAllCallbacksSetup, ServerEvents.Next());

            // With no error callback to report to, a bad network card index throws as above.
            Exception Thrown = Assert.Throws<Exception>(() => new DTServer().ListenForConnections(-1, FreePort()));
            // Assert.Throws<Exception> matches only the exact Exception type, and the test pins
            // the message, which names Connect even for the server.
            Assert.Equal("Setup all the callback before calling Connect", Thrown.Message);
        }

        [Fact]
        public void ServerOnAPortInUseSaysSo()
        {
            TcpListener Other = new TcpListener(IPAddress.Loopback, 0);
            Other.Start();
            Events ServerEvents = new Events();
            try
            {
                StartServer(ServerEvents, ((IPEndPoint)Other.LocalEndpoint).Port);
                Assert.Equal(DTServer.enErrorDetails.PortAllreadyInUse, ServerEvents.Next());
            }
            finally
            {
                Other.Stop();
            }
        }
    }
}
