using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using Calviria;
using Calviria.Repeater;
using Calviria.Services.RadioControl;
using CalviriaStandIn;
using mototrbo_lib.XCMP;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Calviria repeater radio past the licence check, against the repeater stand-in on
    /// loopback at the settings' slot 1 ports.
    /// </summary>
    public class CalviriaRepeaterRadioTests : IClassFixture<InProcessGateway>, IDisposable
    {
        /// <summary>
        /// Comes from the class fixture, which xUnit creates once and shares across this class's
        /// tests; the test switches the gateway's radio with StartRadio.
        /// </summary>
        readonly TurboVUi_Gateway_Server server;
        readonly List<IDisposable> disposables = new List<IDisposable>();

        public CalviriaRepeaterRadioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
        }

        public void Dispose()
        {
            foreach (var d in disposables)
                try { d.Dispose(); } catch (Exception e) { Console.WriteLine(e); }
        }

        CalviriaRepeaterStandIn StandIn()
        {
            var slot = GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.DigitalSlot1;
            var ports = new RepeaterNetworkInfo.SlotConfig { RRS = slot.RRSPort, GPS = slot.GPSPort, Telemetry = slot.TelemetryPort, TMS = slot.TMSPort, CallControl = slot.CallControlPort, Voice = slot.VoicePort };
            var standIn = new CalviriaRepeaterStandIn(IPAddress.Loopback, ports, 1, 1, 10);
            disposables.Add(standIn);
            return standIn;
        }

        /// <summary>
        /// How much of the signal is a tone of the given frequency (1 for a pure tone); over a
        /// second, a pitch 1 Hz off gives almost nothing.
        /// </summary>
        internal static double ToneShare(short[] samples, double frequency, int rate)
        {
            // Projects the samples onto a sine and a cosine at the frequency and compares that
            // energy with the total. For a pure tone A·sin over whole periods, the sine sum is
            // A·N/2, the cosine sum is near 0 and the power is A²·N/2, so 2·(A²N²/4)/N/(A²N/2) =
            // 1. An empty or all-zero signal gives 0/0, which is NaN and fails any > comparison.
            double sin = 0, cos = 0, power = samples.Sum(s => (double)s * s);
            for (int i = 0; i < samples.Length; i++)
            {
                sin += samples[i] * Math.Sin(2 * Math.PI * frequency * i / rate);
                cos += samples[i] * Math.Cos(2 * Math.PI * frequency * i / rate);
            }
            return 2 * (sin * sin + cos * cos) / samples.Length / power;
        }

        [Fact]
        public void RepeaterConnectsCallsTextsRegistersLocatesAndReconnects()
        {
            var standIn = StandIn();
            server.StartRadio(RadioConnectionType.CalviriaRepeater);
            var radio = TurboVUi_Gateway_Server.iRadioProxy;
            Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected() && standIn.IsConnected, 15000), "not connected");
            Assert.True(Net.WaitFor(() => radio.Functions.GetCurrentChan().Name == "CH 1" && radio.Connection.GetRadioModel() == "RD985", 5000));

            var online = new List<uint>();
            // Availability events arrive on the gateway's threads, so the list is locked both here
            // and in the wait below.
            radio.RemoteRadioControl.OnAvailabilityChange += (id, availability) => { if (availability == RadioAvailabilityEnum.Online) lock (online) online.Add((uint)id.Id); };
            GPSLocation position = null;
            // Only radio 20's report is kept; the polling wait reads position once it is set.
            radio.GPS.OnReceiveGPS += (gps, id, location) => { if (id == 20) position = location; };
            standIn.Register(20);
            Assert.True(Net.WaitFor(() => { lock (online) return online.Contains(20); }, 5000), "not online");
            // Goes out as a triggered report on the GPS link; the latitude and longitude are
            // compared to three decimal places.
            standIn.Gps(20, 39.1, -84.5);
            Assert.True(Net.WaitFor(() => position != null, 5000), "no position");
            Assert.Equal(39.1, position.Latitude, 3);
            Assert.Equal(-84.5, position.Longitude, 3);
            Assert.True(radio.RemoteRadioControl.RemoteMonitor(20) && radio.RemoteRadioControl.RemoteEnable(20) && radio.RemoteRadioControl.RemoteDisable(20) && radio.RemoteRadioControl.RemoteRadioCheck(20));

            // A console session for the call, audio and text steps, disposed before the repeater
            // is taken down.
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-c");
                // A call from the gateway: keyed to the default call, its audio decodable at the repeater.
                var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 3 };
                Assert.True(Call.Request(client, aid).success, "not keyed");
                Assert.Equal(CallType.Private, standIn.Keyed.CallType);
                Call.Stream(client, aid, 100);
                Assert.True(Net.WaitFor(() => { lock (standIn.Voice) return standIn.CallsEnded == 1; }, 5000), "call not ended");
                short[] heard;
                // Copied under the lock because the receive thread may still be writing decoded
                // PCM.
                lock (standIn.Voice) heard = AudioTests.Samples(standIn.Voice.ToArray());
                // At least 4000 samples, which is half a second at 8 kHz.
                Assert.True(heard.Length >= 8000 * 0.5, "only " + heard.Length + " samples");
                // More than 70% of the heard energy must be at 440 Hz.
                Assert.True(ToneShare(heard, 440, 8000) > 0.7);

                // A call from a radio: Rx with its caller id, and its audio to the client.
                var tone = Enumerable.Range(0, 8000).Select(i => (short)(6000 * Math.Sin(2 * Math.PI * 440 * i / 8000))).ToArray();
                // The tone is one second of 440 Hz at 8 kHz: 8000 samples at amplitude 6000. Call
                // spaces its RTP packets 20 ms apart, so it takes about a second; running it on
                // its own thread lets the test wait for the client's messages meanwhile.
                var rx = new Thread(() => standIn.Call(77, 5, AudioTests.Bytes(tone)));
                rx.Start();
                Assert.NotNull(client.Wait<CallStatusChangeMsg>(m => m.dir == CALL_DIRECTION.CD_MONITOR && m.fromUser.id == 77 && m.group == 5, 10000));
                // The begin message carries the stream id that the audio is collected by below.
                var begin = client.Wait<AudioStreamBeginMsg>(5000);
                // Joining first makes sure the whole tone has gone out before the client's audio
                // for the stream is read.
                rx.Join();
                var received = AudioTests.Samples(Call.Received(client, begin.aid));
                // The client gets the audio at 11025 Hz: more than 5512 samples (11025/2 in
                // integer division), with over 90% of the energy at 440 Hz.
                Assert.True(received.Length > 11025 / 2 && ToneShare(received, 440, 11025) > 0.9);

                // Texts both ways, each acked.
                client.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 20, ""), "hello"));
                Assert.True(client.Wait<AckTextMsg>(10000).success);
                Assert.Contains("20: hello", standIn.Texts);
                standIn.Text(20, "hi there");
                var text = client.Wait<ReceiveTextMsg>();
                // The user id is a ulong, hence 20ul: the object arrays compare boxed values, and
                // an int 20 would not be equal to it.
                Assert.Equal(new object[] { 20ul, "hi there" }, new object[] { text.user.id, text.text });
                Assert.True(Net.WaitFor(() => { lock (standIn.TextAcks) return standIn.TextAcks.Count == 1; }, 5000), "text not acked");
                // A radio that never registered: the repeater reports no contact, and the text fails.
                client.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 21, ""), "anyone"));
                // The filter on user 21 skips any other ack. Radio 21 was never registered, so its
                // ack must report failure.
                Assert.False(client.Wait<AckTextMsg>(m => m.user.id == 21, 20000).success);
            }

            // The repeater gone: disconnected; back: connected again.
            standIn.Dispose();
            // Disposing stopped the timer and closed every socket, so the gateway hears no more
            // heartbeats and must report disconnected.
            Assert.True(Net.WaitFor(() => !radio.Connection.IsRadioConnected(), 10000), "still connected");
            StandIn();
            Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 10000), "not reconnected");

            // Replaced: its ports are free.
            server.StartRadio(RadioConnectionType.None);
            var slot1 = GlobalServerSettings.ServerSettings.CalviriaRepeater.NetworkSettings.DigitalSlot1;
            Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners(), e => e.Port == slot1.CallControlPort || e.Port == slot1.VoicePort);
        }
    }
}

namespace Tests
{
    public class CalviriaHstrpTests
    {
        /// <summary>
        /// The connection reads its time from here, so tests move Now forward to trigger resends
        /// and the timeout without waiting.
        /// </summary>
        class Clock : ITimeSource
        {
            public DateTime Now { get; set; } = DateTime.UtcNow;
        }

        /// <summary>
        /// The connection's socket, in memory: what the connection sends is kept, and packets are
        /// handed to it as if they came from the repeater.
        /// </summary>
        class MemorySocket : ICalviriaRepeaterServiceSocket
        {
            /// <summary>
            /// Sent is locked because the connection also sends from its own timer, as the resends
            /// checked below show.
            /// </summary>
            public readonly List<HSTRPPacket> Sent = new List<HSTRPPacket>();
            public readonly List<VoicePacket> Voice = new List<VoicePacket>();
            public event ReceivedAudio AudioReceived;
            public event ReceivedHstrpPacket PacketReceived;

            public void SendTo(HSTRPPacket packet, IPEndPoint endpoint) { lock (Sent) Sent.Add(packet); }
            public void SendAudioTo(VoicePacket voicePacket, IPEndPoint endpoint) { Voice.Add(voicePacket); }
            /// <summary>
            /// Raises PacketReceived on the caller's thread; the test reads Sent right after each
            /// call.
            /// </summary>
            public void Receive(HSTRPPacket packet, IPEndPoint from) { PacketReceived(this, packet, from); }
            public int Count(Func<HSTRPPacket, bool> match) { lock (Sent) return Sent.Count(match); }
            public void Dispose() { }
        }

        static readonly IPEndPoint Repeater = new IPEndPoint(IPAddress.Parse("127.0.0.9"), 30001);

        /// <summary>
        /// A repeater link that answers a radio check at once, with the checked radio's ack (OK
        /// for the online radio) and then another radio's OK.
        /// </summary>
        class CheckAnsweringConnection : ICalviriaRepeaterServiceConnection
        {
            public uint Online;
            public event AudioReceivedHandler AudioReceived;
            public event PacketReceivedHandler PacketReceived;
            public event ConnectionStateChangedHandler ConnectionStateChanged;
            public ServiceType ServiceType { get { return ServiceType.RadioControlProtocol; } }
            public bool IsConnected { get { return true; } }
            /// <summary>
            /// Both acks are raised inside SendPacket, before it returns, so a service that only
            /// starts waiting after sending has to be listening already. Anything other than a
            /// RadioCheck is ignored.
            /// </summary>
            public void SendPacket(HSTRPType type, object packet)
            {
                var check = packet as RadioCheck;
                if (check == null) return;
                PacketReceived(this, Packet(HSTRPType.None, 1, new RadioCheckAck(check.RadioId == Online ? RCPResultCode.OK : RCPResultCode.NoContact, check.RadioId)));
                PacketReceived(this, Packet(HSTRPType.None, 2, new RadioCheckAck(RCPResultCode.OK, check.RadioId + 100)));
            }
            public void Dispose() { }
        }

        static HSTRPPacket Packet(HSTRPType type, ushort sequence, object payload = null, uint? repeaterId = null)
        {
            var header = new HSTRPHeader(type, sequence);
            if (repeaterId != null)
                header.Options[HSTRPHeaderOption.RepeaterId] = new[] { (byte)(repeaterId >> 24), (byte)(repeaterId >> 16), (byte)(repeaterId >> 8), (byte)repeaterId };
            return new HSTRPPacket(header, payload);
        }

        [Fact]
        public void PacketsFrameTheirHeaderOptionsAndServiceMessage()
        {
            var serializer = new HSTRPPacketSerializer();
            var packet = Packet(HSTRPType.Connect, 0x0102, null, 7);
            packet.Header.Options[HSTRPHeaderOption.SlotId] = new byte[] { 2 };
            // The magic 0x32 0x42 comes first, and sequence 0x0102 sits big-endian in bytes 4 and
            // 5. The repeater-id option carries length 4 and then 0,0,0,7; the slot option carries
            // length 1 and then 2.
            Assert.Equal(new byte[] { 0x32, 0x42, 0x00, 0x24, 0x01, 0x02, 0x83, 4, 0, 0, 0, 7, 0x04, 1, 2 }, serializer.Serialize(packet));
            var read = serializer.Unserialize(serializer.Serialize(packet));
            Assert.Equal(HSTRPType.Connect, read.Header.Type);
            Assert.Equal(new byte[] { 2 }, read.Header.Options[HSTRPHeaderOption.SlotId]);
            Assert.Null(read.Payload);

            // A data packet: the header with sequence 9, then the payload framed by the
            // service-layer serializer; reading it back gives the AlertCall again.
            byte[] data = serializer.Serialize(Packet(HSTRPType.None, 9, new AlertCall(20)));
            Assert.Equal(new byte[] { 0x32, 0x42, 0x00, 0x00, 0x00, 0x09, 0x02, 0x35, 0x08 }, data.Take(9));
            Assert.Equal(20u, ((AlertCall)serializer.Unserialize(data).Payload).RadioId);
            // A broken option or a datagram that is not HSTRP is refused.
            Assert.Throws<ArgumentException>(() => serializer.Unserialize(new byte[] { 0x32, 0x42, 0x00, 0x20, 0, 1, 0x03, 4, 0 }));
            Assert.Throws<ArgumentException>(() => serializer.Unserialize(new byte[] { 0x80, 0x00, 0, 0, 0, 0 }));
        }

        [Fact]
        public void ConnectionAcksRejectsDropsRepeatsResendsAndTimesOut()
        {
            var socket = new MemorySocket();
            var clock = new Clock();
            // Expects repeater 7. Nothing may be sent before a connect, hence the IOException
            // below.
            using (var connection = new CalviriaRepeaterServiceConnection(socket, clock, new CalviriaRepeaterServiceConnection.ConnectionInfo(7, 1, ServiceType.RadioControlProtocol)))
            {
                var changes = new List<bool>();
                var received = new List<object>();
                connection.ConnectionStateChanged += c => changes.Add(c.IsConnected);
                connection.PacketReceived += (c, p) => received.Add(p.Payload);
                Assert.Throws<IOException>(() => connection.SendPacket(HSTRPType.None, new AlertCall(1)));

                // Another repeater is rejected; this one is acked and connected.
                socket.Receive(Packet(HSTRPType.Connect, 1, null, 8), Repeater);
                // A connect from repeater 8 draws a Reject and leaves the connection down.
                Assert.Equal(HSTRPType.Reject, socket.Sent.Last().Header.Type);
                Assert.False(connection.IsConnected);
                // The connect from 7 is acked with its own sequence number and raises exactly one
                // state change.
                socket.Receive(Packet(HSTRPType.Connect, 2, null, 7), Repeater);
                Assert.Equal(new object[] { HSTRPType.Ack, (ushort)2 }, new object[] { socket.Sent.Last().Header.Type, socket.Sent.Last().Header.SequenceNumber });
                Assert.Equal(new[] { true }, changes);

                // Data is acked each time and raised once; a stranger gets nothing.
                socket.Receive(Packet(HSTRPType.None, 5, new AlertCall(3)), Repeater);
                // Sequence 5 arrives twice: both copies are acked, but the payload is raised once.
                socket.Receive(Packet(HSTRPType.None, 5, new AlertCall(3)), Repeater);
                // Sequence 6 comes from another address, so it gets no ack and is not raised.
                socket.Receive(Packet(HSTRPType.None, 6, new AlertCall(4)), new IPEndPoint(IPAddress.Parse("127.0.0.10"), 30001));
                Assert.Equal(2, socket.Count(p => p.Header.Type == HSTRPType.Ack && p.Header.SequenceNumber == 5));
                Assert.Equal(0, socket.Count(p => p.Header.SequenceNumber == 6));
                Assert.Single(received);

                // Sent data goes again until acked, at most three times; voice goes as audio.
                connection.SendPacket(HSTRPType.None, new AlertCall(10));
                // Two sends, and only the first is acked next.
                connection.SendPacket(HSTRPType.None, new AlertCall(11));
                var first = socket.Sent.Single(p => p.Payload is AlertCall && ((AlertCall)p.Payload).RadioId == 10).Header.SequenceNumber;
                socket.Receive(Packet(HSTRPType.Ack, first), Repeater);
                Func<uint, int> sends = id => socket.Count(p => p.Payload is AlertCall && ((AlertCall)p.Payload).RadioId == id);
                // The repeater's heartbeats keep the connection while the clock runs.
                Assert.True(Net.WaitFor(() => { clock.Now += TimeSpan.FromSeconds(1); socket.Receive(Packet(HSTRPType.Heartbeat, 7), Repeater); return sends(11) == 3; }, 5000));
                // The wait before this moved the clock a second on each poll and fed a heartbeat,
                // keeping the connection up while AlertCall 11 was resent until it had gone three
                // times. The pause leaves time for a fourth send to show up, so the counts prove
                // both the cap of three and that the acked packet went only once.
                Thread.Sleep(600);
                Assert.Equal(new[] { 1, 3 }, new[] { sends(10), sends(11) });
                // Voice goes through SendAudioTo, not into Sent.
                connection.SendPacket(HSTRPType.None, new VoicePacket(new byte[320], true, 1, 5, CallType.Group));
                Assert.Single(socket.Voice);

                // Nothing heard for the timeout: disconnected.
                clock.Now += CalviriaRepeaterServiceConnection.Timeout + TimeSpan.FromSeconds(1);
                // With the clock past the timeout and no heartbeat, the connection's own timer
                // drops it and raises the second change.
                Assert.True(Net.WaitFor(() => !connection.IsConnected, 5000));
                Assert.Equal(new[] { true, false }, changes);
            }
        }

        [Fact]
        public void RadioCheckTakesItsOwnRadiosAckThoughItComesAtOnce()
        {
            var connection = new CheckAnsweringConnection { Online = 20 };
            var remote = new TurboVUi.Radio_Adapters.Calviria.Repeater.CalviriaRepeaterRemoteControlAdapter(10,
                new CalviriaRepeaterRadioRegistrationService(connection, TimeSpan.Zero, 10), new CalviriaRadioControlService(connection));
            // The connection answers 20 with OK and 21 with NoContact, each followed by an OK for
            // that id plus 100. True for 20 shows the adapter catches an ack raised before
            // SendPacket returned; false for 21 shows it matches acks by radio id.
            Assert.True(remote.RemoteRadioCheck(20));
            Assert.False(remote.RemoteRadioCheck(21));
        }

        [Fact]
        public void VoiceGoesIn20MsPcmuPacketsWithTheCallExtension()
        {
            var session = new CalviriaRTPSession();
            var pcm = AudioTests.Bytes(Enumerable.Range(0, 350).Select(i => (short)(4000 * Math.Sin(i / 3.0))).ToArray());
            var packets = session.Serialize(new VoicePacket(pcm, true, 2, 0x01020304, CallType.Group));
            var read = packets.Select(p => new RTPProtocol.RTPSerializer().Unserialize(p.PacketData)).ToList();
            // 350 samples make 700 PCM bytes, and mu-law gives one byte per sample: 160, 160 and
            // 30, so a full packet is 20 ms at 8 kHz. Payload type 0 is PCMU.
            Assert.Equal(new[] { 160, 160, 30 }, read.Select(p => p.Audio.Length));
            Assert.All(read, p => Assert.Equal(new object[] { 0, (ushort)0x15, (ushort)3 }, new object[] { (int)p.Header.PayloadType, p.Extension.ProfileDefined, p.Extension.LengthIn32BitWords }));
            // The 3-word extension holds 12 data bytes: slot 2 first, a flag set only on the last
            // packet second, the call type third, and the target 0x01020304 big-endian in the last
            // four.
            Assert.Equal(new byte[] { 2, 0, (byte)CallType.Group, 0, 0, 0, 0, 0, 1, 2, 3, 4 }, read[0].Extension.Data);
            Assert.Equal(new byte[] { 0, 0, 1 }, read.Select(p => p.Extension.Data[1]));

            // Back through the session: mu-law decoded to 16-bit PCM close to what went in.
            byte[] decoded = null;
            // The test reads decoded right after Unserialize, relying on AudioReceived being
            // raised within that call; only the first packet's 160 samples are compared.
            session.AudioReceived += (audio, from) => decoded = audio;
            session.Unserialize(packets[0].PacketData, Repeater);
            Assert.True(AudioTests.Correlation(AudioTests.Samples(pcm).Take(160).ToArray(), AudioTests.Samples(decoded)) > 0.99);
        }
    }
}
