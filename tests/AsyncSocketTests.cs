/*
 * Holds Net, the socket helpers the test classes share, and tests of the socket layer. Net's
 * static constructor registers the echo message types with CompactSerializer under ids 60001 and
 * 60002. Calling the empty RegisterTestTypes is enough to run that constructor, because a static
 * constructor runs before the first access to a static member. The tests cover a request and its
 * reply through SocketListener, dropping a silent connection, rejecting a damaged frame on decode,
 * and receiving a UDP datagram.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AsyncSocket;
using CustomSerializer;
using ValneTia.IO.Streaming;
using Xunit;

namespace Tests
{
    public class EchoRequest { public string Text; public int Number; }
    public class EchoReply { public string Text; public int Number; }

    public static class Net
    {
        static Net()
        {
            CompactSerializer.RegisterType(60001, typeof(EchoRequest));
            CompactSerializer.RegisterType(60002, typeof(EchoReply));
        }

        public static void RegisterTestTypes() { }

        public static int FreeTcpPort()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped again so the caller can
            // bind the number it returns.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A client as the gateway's clients make one: TCPAsyncSocket + SocketConnection. A
        /// receiver given is there before the first message can arrive.
        /// </summary>
        public static SocketConnection Connect(int port, IPAddress address = null, OnReceiveMessageDel receiver = null)
        {
            var sock = new TCPAsyncSocket(10000, new LinkedListStream());
            var connection = new SocketConnection(sock, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3));
            if (receiver != null)
                connection.OnReceiveMessage += receiver;
            var connected = new ManualResetEvent(false);
            // OnConnectAttempt marks the end of the attempt either way; sock.Connected below tells
            // success from failure, and the assertion fails the test after 5 seconds.
            sock.OnConnectAttempt += s => connected.Set();
            sock.ConnectAsync(address ?? IPAddress.Loopback, port, TimeSpan.FromSeconds(3));
            Assert.True(connected.WaitOne(5000) && sock.Connected, "client did not connect");
            return connection;
        }

        public static bool WaitFor(Func<bool> condition, int ms)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            // Polls every 50 ms; the condition is checked once more after the deadline, so it
            // decides the result even if it became true during the last sleep.
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(50);
            return condition();
        }
    }

    public class AsyncSocketTests
    {
        /// <summary>
        /// Runs Net's static constructor so the echo types are registered before any frame is
        /// built.
        /// </summary>
        public AsyncSocketTests() { Net.RegisterTestTypes(); }

        [Fact]
        public void RequestReachesHandlerAndReplyComesBack()
        {
            int port = Net.FreeTcpPort();
            var listener = new SocketListener(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3));
            listener.Start(port);
            // The handler replies with the text plus " back" and the number plus one: "hello" and
            // 41 come back as "hello back" and 42.
            listener.RegisterObject<EchoRequest>((conn, msg, data) =>
                data.Reply(new EchoReply { Text = msg.Text + " back", Number = msg.Number + 1 }));

            var client = Net.Connect(port);
            // The listener reads an accepted socket before it joins its connection to it: a
            // request sent before the join is not seen until more data comes.
            Assert.True(Net.WaitFor(() => listener.GetActiveConnections().Length == 1, 5000));
            var reply = client.SendObjectToServerWait(new EchoRequest { Text = "hello", Number = 41 }, TimeSpan.FromSeconds(5)) as EchoReply;

            Assert.NotNull(reply);
            Assert.Equal("hello back", reply.Text);
            Assert.Equal(42, reply.Number);
            client.Dispose();
            listener.Dispose();
        }

        [Fact]
        public void SilentConnectionIsDroppedWhilePingingOneStays()
        {
            int port = Net.FreeTcpPort();
            // Both time spans are one second here; the test expects a connection that sends
            // nothing to be closed within the 9 seconds waited below.
            var listener = new SocketListener(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            listener.Start(port);
            var silent = Net.Connect(port);
            var pinging = Net.Connect(port);
            // Pings every 300 ms from the start, which keeps this connection open while the silent
            // one is dropped.
            using (var pinger = new Timer(_ => pinging.SendPing(), null, 0, 300))
            {
                Assert.True(Net.WaitFor(() => silent.Closed, 9000), "silent connection was not dropped");
                Assert.False(pinging.Closed);
                Assert.Single(listener.GetActiveConnections());
            }
            pinging.Dispose();
            listener.Dispose();
        }

        [Fact]
        public void BadMagicNumberOrChecksumIsRejected()
        {
            // Decoding the unchanged frame first shows that the damaged copies below fail only
            // because of the byte changed in each.
            byte[] frame = TurboVUiProtocol.ToBytes(new EchoRequest { Text = "x" }, 7, false);
            var good = new LinkedListStream();
            good.Write(frame);
            var decoded = TurboVUiProtocol.DecodePackets(good);
            Assert.Equal("x", ((EchoRequest)Assert.Single(decoded).Object).Text);

            byte[] badMagic = (byte[])frame.Clone();
            // Flips every bit of the first byte; the test relies on that byte being part of the
            // magic number.
            badMagic[0] ^= 0xFF;
            var s1 = new LinkedListStream();
            s1.Write(badMagic);
            Assert.Contains("magic", Assert.ThrowsAny<Exception>(() => TurboVUiProtocol.DecodePackets(s1)).Message);

            byte[] badSum = (byte[])frame.Clone();
            // Flips the lowest bit of the last byte; the test relies on that byte being part of
            // the checksum.
            badSum[badSum.Length - 1] ^= 0x01;
            var s2 = new LinkedListStream();
            s2.Write(badSum);
            Assert.Contains("Checksum", Assert.ThrowsAny<Exception>(() => TurboVUiProtocol.DecodePackets(s2)).Message);
        }

        [Fact]
        public void UdpSocketReceivesDatagramOnLoopback()
        {
            // Binding port 0 finds a free UDP port; the probe is closed so that UDPAsyncSocket can
            // bind it.
            var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();

            var socket = new UDPAsyncSocket(port);
            byte[] got = null;
            // got is set from the socket's event and polled below for up to 3 seconds.
            socket.OnReceiveData += (s, data, from, iface) => got = data;
            using (var sender = new UdpClient())
                sender.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Loopback, port));

            Assert.True(Net.WaitFor(() => got != null, 3000), "no datagram received");
            Assert.Equal(new byte[] { 1, 2, 3 }, got);
            socket.Dispose();
        }
    }
}
