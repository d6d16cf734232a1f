/*
 * Tests the gateway's Calviria mobile radio support at two levels. CalviriaMobileRadioTests runs
 * the shared gateway against a CalviriaMobileStandIn radio across two linked network namespaces.
 * Through the radio proxy and a console session, it drives the zone, channel, scan, emergency,
 * power, calls, texts, registration, reboot and reconnection. CalviriaHrnpTests checks HRNP
 * framing and the CalviriaMobileSocket session over an in-memory UDP socket, and the channel
 * scanner over a scripted radio, both without any network.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Calviria;
using Calviria.Mobile;
using Calviria.Services.RadioControl;
using CalviriaStandIn;
using mototrbo_lib.XCMP;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Calviria mobile radio past the licence check. Its sockets live in a network namespace
    /// of their own, linked to the radio stand-in's: the radio's address is its id (0x4F0001) in
    /// CAI network 10, 10.79.0.1, which exists only there.
    /// </summary>
    public class CalviriaMobileRadioTests : IClassFixture<InProcessGateway>
    {
        const uint RadioId = 0x4F0001;
        readonly TurboVUi_Gateway_Server server;

        public CalviriaMobileRadioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
        }

        [Fact]
        public void MobileRadioScansIsDrivenCallsTextsRegistersAndReconnects()
        {
            // These are the process-wide server settings, so the radio id is set before the radio
            // is started and persists after this test.
            var settings = GlobalServerSettings.ServerSettings.CalviriaMobile;
            settings.MobileRadioId = RadioId;
            using (var gatewayNs = new Netns("tvmg"))
            using (var radioNs = new Netns("tvmr"))
            {
                Netns.Link(gatewayNs, "10.79.0.2", radioNs, "10.79.0.1");
                // Building the radio inside its namespace opens its sockets there. The delegate is
                // kept so the same radio can be rebuilt for the reconnect step.
                Func<CalviriaMobileStandIn> standIn = () => radioNs.Run(() => new CalviriaMobileStandIn(RadioId, 10, settings.RCPPort, settings.RRSPort, settings.TMSPort));
                var mobile = standIn();
                gatewayNs.Run(() => { server.StartRadio(RadioConnectionType.CalviriaMobile); return 0; });
                // The proxy is a static of the server class and is read only after the radio was
                // started.
                var radio = TurboVUi_Gateway_Server.iRadioProxy;
                try
                {
                    try
                    {
                        Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 15000), "not connected");
                        // Zones are compared as "Zone: channel, channel" strings, in order: CH 1
                        // and CH 2 in zone 1, and CH 3 in zone 2.
                        Assert.Equal(new[] { "Zone 1: CH 1, CH 2", "Zone 2: CH 3" }, radio.Functions.GetAllZonesChans().Select(z => z.Name + ": " + string.Join(", ", z.Channels.Select(c => c.Name))));
                        Assert.True(Net.WaitFor(() => radio.Connection.GetRadioModel() == "MD785" && radio.Functions.GetCurrentChan().Name == "CH 1", 5000));

                        // Zone and channel, scan, emergency and power reach the radio.
                        Assert.True(radio.Functions.SetZoneChan(2, 1));
                        // Zone 2, channel 1 is CH 3, and the current channel follows once the
                        // radio reports the change.
                        Assert.True(Net.WaitFor(() => radio.Functions.GetCurrentChan().Name == "CH 3", 5000));
                        Assert.True(radio.Functions.SetScanMode(true) && radio.Functions.SetEmergencyMode(true) && radio.Functions.SetPowerlevel(RadioPowerLevel.Low));
                        // Checked on the radio's side: zone 2, scan and emergency on, and low
                        // power, which shows as HighPower false.
                        Assert.Equal(new object[] { 2, true, true, false }, new object[] { (int)mobile.Zone, mobile.Scan, mobile.Emergency, mobile.HighPower });

                        // A call keys it, and its call state comes back.
                        Assert.True(radio.Call.GroupCall(5));
                        Assert.True(Net.WaitFor(() => radio.Call.GetCurrentCallInfo().CallDirection == RadioCallDirection.Tx, 5000));
                        // The radio records the call it was keyed with, a group call to 5, and
                        // ending the call must bring the direction back to None.
                        Assert.Equal(new object[] { CallType.Group, 5u }, new object[] { mobile.Keyed.CallType, mobile.Keyed.TargetId });
                        Assert.True(radio.Call.EndCall());
                        Assert.True(Net.WaitFor(() => radio.Call.GetCurrentCallInfo().CallDirection == RadioCallDirection.None, 5000));

                        // A registration shows the radio online; texts both ways.
                        var online = new List<ulong>();
                        // The handler may run on another thread, so the list is locked both here
                        // and in the wait below.
                        radio.RemoteRadioControl.OnAvailabilityChange += (id, availability) => { if (availability == RadioAvailabilityEnum.Online) lock (online) online.Add(id.Id); };
                        mobile.Register(20);
                        Assert.True(Net.WaitFor(() => { lock (online) return online.Contains(20); }, 5000), "not online");
                        using (var client = new GatewaySession())
                        {
                            client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-m");
                            // A text to radio 20 must be acknowledged to the console and must
                            // arrive at the radio as "20: hello".
                            client.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 20, ""), "hello"));
                            Assert.True(client.Wait<AckTextMsg>(15000).success);
                            Assert.Contains("20: hello", mobile.Texts);
                            mobile.Text(20, "hi there");
                            // The radio's text must reach the console from sender 20, and the
                            // gateway must acknowledge it back to the radio exactly once.
                            var text = client.Wait<ReceiveTextMsg>();
                            Assert.Equal(new object[] { 20ul, "hi there" }, new object[] { text.user.id, text.text });
                            Assert.True(Net.WaitFor(() => { lock (mobile.TextAcks) return mobile.TextAcks.Count == 1; }, 5000), "text not acked");
                        }

                        // A reboot restarts the session; the radio gone: disconnected; back: connected.
                        Assert.True(radio.Functions.RestartRadio());
                        // A restart must reboot the radio once and leave a new session open, after
                        // which the gateway reports the radio connected again.
                        Assert.True(Net.WaitFor(() => mobile.Reboots == 1 && mobile.SessionOpen, 5000), "not rebooted");
                        Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 10000), "not back after the reboot");
                        // Disposing the radio takes it off the link. A new one built in the same
                        // namespace must then be picked up without restarting the gateway.
                        mobile.Dispose();
                        Assert.True(Net.WaitFor(() => !radio.Connection.IsRadioConnected(), 10000), "still connected");
                        mobile = standIn();
                        Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 15000), "not reconnected");
                    }
                    finally
                    {
                        // Disposes whichever radio is current, which is the rebuilt one if the
                        // test got that far.
                        mobile.Dispose();
                    }
                }
                finally
                {
                    // Leaves the shared fixture server with no radio, even after a failed
                    // assertion, so the next test starts clean.
                    server.StartRadio(RadioConnectionType.None);
                }
            }
        }
    }
}

namespace Tests
{
    public class CalviriaHrnpTests
    {
        /// <summary>
        /// UDP socket with no network behind it. SendTo records a copy of each sent slice. Receive
        /// raises DataReceived on the caller's thread, so assertions right after a Receive already
        /// see the socket's reaction.
        /// </summary>
        class MemoryUdp : IUDPSocket
        {
            public readonly List<byte[]> Sent = new List<byte[]>();
            public event ReceivedUdpData DataReceived;
            public void SendTo(byte[] data, int offset, int length, IPEndPoint endpoint) { lock (Sent) Sent.Add(data.Skip(offset).Take(length).ToArray()); }
            public void Receive(byte[] data, IPEndPoint from) { DataReceived(data, from); }
            public void Close() { }
        }

        /// <summary>
        /// A radio that answers channel aliases from a list of zones (or not at all).
        /// </summary>
        class AliasRadio : ICalviriaMobileSocket
        {
            public List<string[]> Zones;
            /// <summary>
            /// With Answers false, every alias query goes unanswered. Connected is what IsConnected
            /// reports.
            /// </summary>
            public bool Answers = true, Connected;
            /// <summary>
            /// Counts alias queries, answered or not. It is incremented atomically because the
            /// scanner may query from another thread.
            /// </summary>
            public int Queries;
            public event MobileConnectChangedHandler ConnectionChange;
            /// <summary>
            /// Subscriptions are ignored, so this radio never pushes data of its own.
            /// </summary>
            public event MobileDataReceived DataReceived { add { } remove { } }
            public bool IsConnected() { return Connected; }
            public ushort Send(object payload) { return 0; }
            public void Reboot() { }
            public T SendAndWaitForReply<T>(object payload, TimeSpan waitTime) { return SendAndWaitForReply<T>(payload, waitTime, r => true); }
            /// <summary>
            /// Handles only ChannelAliasRequest payloads, with 1-based zone and channel numbers. A
            /// channel is known if its zone exists and has that many channels, and this is checked
            /// before indexing. Zone 5, or channel 3 of a two-channel zone, gives an unknown reply
            /// with an empty alias. With Answers false, or a reply the caller rejects, it returns
            /// default(T) as if no reply came.
            /// </summary>
            public T SendAndWaitForReply<T>(object payload, TimeSpan waitTime, IsDesiredReply<T> desired)
            {
                var request = (ChannelAliasRequest)payload;
                Interlocked.Increment(ref Queries);
                bool known = request.ZoneNumber <= Zones.Count && request.ChannelNumber <= Zones[request.ZoneNumber - 1].Length;
                object reply = new ChannelAliasReply(known, request.ZoneNumber, request.ChannelNumber, known ? Zones[request.ZoneNumber - 1][request.ChannelNumber - 1] : "");
                return Answers && desired((T)reply) ? (T)reply : default(T);
            }
            /// <summary>
            /// Raises ConnectionChange before returning, so the scanner reacts synchronously.
            /// </summary>
            public void SetConnected(bool connected) { Connected = connected; ConnectionChange(this); }
            public void Dispose() { }
        }

        [Fact]
        public void HrnpFramesChecksSessionsAcksAndDropsRepeats()
        {
            var serializer = new HRNPPacketSerializer();
            Assert.Equal(new byte[] { 0x7E, 0x04, 0x00, 0xFD, 0x10, 0x10, 0x01, 0x02, 0x00, 0x0C, 0x6F, 0xE0 }, serializer.Serialize(0, HRNPOpCode.Accept, 0x10, 0x0102, null));
            // A data frame numbered 7 that carries an acknowledgement for radio 3 must unserialize
            // to the same opcode and payload.
            var data = serializer.Serialize(0, HRNPOpCode.Data, 0x10, 7, new AlertCallAck(RCPResultCode.OK, 3));
            object payload;
            Assert.Equal(HRNPOpCode.Data, serializer.Unserialize(data, out payload).OpCode);
            Assert.Equal(3u, ((AlertCallAck)payload).RadioId);
            // Flipping one bit in byte 13, or dropping the last byte, must make Unserialize throw
            // InvalidDataException rather than return a payload.
            var corrupt = (byte[])data.Clone();
            corrupt[13] ^= 1;
            Assert.Throws<InvalidDataException>(() => serializer.Unserialize(corrupt, out payload));
            Assert.Throws<InvalidDataException>(() => serializer.Unserialize(data.Take(data.Length - 1).ToArray(), out payload));

            var udp = new MemoryUdp();
            var radio = new IPEndPoint(IPAddress.Parse("10.79.0.1"), 3005);
            // Counts sent frames by the opcode in byte 3 and the 16-bit number in bytes 6 and 7,
            // high byte first.
            Func<HRNPOpCode, ushort, int> sent = (op, number) => { lock (udp.Sent) return udp.Sent.Count(d => d[3] == (byte)op && (d[6] << 8 | d[7]) == number); };
            using (var socket = new CalviriaMobileSocket(udp, radio))
            {
                var received = new List<object>();
                socket.DataReceived += (s, h, d) => received.Add(d);
                // Sending before the radio accepts fails at once. Meanwhile the socket sends a
                // Connect numbered 0 on its own.
                Assert.Throws<IOException>(() => socket.Send(new AlertCall(1)));
                // Connect until the radio accepts.
                Assert.True(Net.WaitFor(() => sent(HRNPOpCode.Connect, 0) == 1, 2000));
                udp.Receive(serializer.Serialize(0, HRNPOpCode.Accept, 0x10, 0, null), radio);
                Assert.True(socket.IsConnected());
                // Data is acked each time and raised once; a stranger gets nothing.
                udp.Receive(data, radio);
                udp.Receive(data, radio);
                udp.Receive(serializer.Serialize(0, HRNPOpCode.Data, 0x10, 8, new AlertCallAck(RCPResultCode.OK, 4)), new IPEndPoint(IPAddress.Parse("10.79.0.3"), 3005));
                Assert.Equal(new[] { 2, 0 }, new[] { sent(HRNPOpCode.DataAck, 7), sent(HRNPOpCode.DataAck, 8) });
                Assert.Single(received);
                // The radio closes: acked, and the session ends.
                udp.Receive(serializer.Serialize(0, HRNPOpCode.Close, 0x10, 9, null), radio);
                Assert.Equal(1, sent(HRNPOpCode.CloseAck, 9));
                Assert.False(socket.IsConnected());
            }
        }

        [Fact]
        public void ScanReadsChannelsUntilRefusedKeepsZonesWhenUnansweredAndForgetsThemOnDisconnect()
        {
            // Zone 3 is empty while zone 4 has a channel, which shows that the scan stops at the
            // first zone with no channel.
            var radio = new AliasRadio { Zones = new List<string[]> { new[] { "A1", "A2" }, new[] { "B1" }, new string[0], new[] { "D1" } } };
            var scanner = new CalviriaMobileChannelScanner(radio);
            int changes = 0;
            scanner.ChannelsChanged += s => Interlocked.Increment(ref changes);
            Func<string[]> zones = () => scanner.GetChannels().Select(z => z.Alias + ": " + string.Join(", ", z.Channels)).ToArray();
            radio.SetConnected(true);
            // Connecting starts a scan by itself, and the first ChannelsChanged marks the scan
            // done.
            Assert.True(Net.WaitFor(() => changes == 1, 5000));
            // Zone 3 has no channel, so zone 4 is never reached.
            Assert.Equal(new[] { "Zone 1: 1=A1, 2=A2", "Zone 2: 1=B1" }, zones());
            // Six queries: channels 1, 2 and the refused 3 of zone 1; channel 1 and the refused 2
            // of zone 2; and the refused channel 1 of zone 3.
            Assert.Equal(6, radio.Queries);

            // An unanswered first query ends the rescan after one query, raises no change and
            // keeps the zones found before.
            radio.Answers = false;
            scanner.ScanChannels();
            Assert.True(Net.WaitFor(() => radio.Queries == 7, 5000));
            Assert.Equal(1, changes);
            Assert.Equal(2, zones().Length);

            // Disconnecting clears the zones and raises a change at once, which is checked with no
            // wait.
            radio.SetConnected(false);
            Assert.Equal(2, changes);
            Assert.Empty(zones());
        }
    }
}
