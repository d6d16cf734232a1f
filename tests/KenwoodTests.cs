/*
 * Drives Kenwood radio support end to end against simulated radios. KenwoodTests joins a
 * KenwoodConnection and KenwoodTransceiver to a MemoryKenwoodRadio over an in-memory link. It
 * checks zone loading, channel changes, keying, text, caller id and display updates, then reply
 * matching, version refusal and GPS decoding. KenwoodRadioTests instead starts the server's
 * Kenwood radio part on a pty serial pair served by KenwoodRadioStandIn, and checks connecting,
 * losing and regaining the radio, plus the id and button converters. Those tests share the
 * ComPortConfig.dat file in the working directory and the static iRadioProxy, and Dispose resets
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;
using Stubs;
using Xunit;

namespace Tests
{
    public class KenwoodTests
    {
        static MemoryKenwoodRadio Radio()
        {
            var radio = new MemoryKenwoodRadio();
            var a = new KenwoodRadioStandIn.Zone { Name = "ZONE A" };
            a.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH A1", Mode = '0' });
            a.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH A2", Mode = '1' });
            var b = new KenwoodRadioStandIn.Zone { Name = "ZONE B" };
            b.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH B1", Mode = '0' });
            radio.Zones.Add(a);
            radio.Zones.Add(b);
            radio.ZoneNumber = 2;
            return radio;
        }

        /// <summary>
        /// As the transceiver factory joins them: connection (with the version probe), managed
        /// connection, transceiver (reads the ESN, loads zones from the radio).
        /// </summary>
        static KenwoodTransceiver Transceiver(MemoryKenwoodRadio radio)
        {
            // Open performs the version probe; a version 1 radio makes it throw
            // KenwoodConnectionException.
            var connection = new KenwoodConnection(radio.Pc);
            connection.Open();
            // The constructor reads the serial number and loads zones over the link, so a radio
            // that never answers makes it throw.
            return new KenwoodTransceiver(new KenwoodManagedConnection(connection), null, null, new RadioConfig(100, 1000, 1, 10, 10));
        }

        [Fact]
        public void TransceiverLoadsZonesThenDrivesAndHearsTheRadio()
        {
            var radio = Radio();
            var transceiver = Transceiver(radio);
            Assert.Equal("TK-5720K2", transceiver.RadioModel);
            Assert.Equal("B1234567", transceiver.RadioSerialNumber);
            Assert.Equal(new[] { "ZONE A", "ZONE B" }, transceiver.Zones.Select(z => z.Name));
            Assert.Equal(new[] { "CH A1", "CH A2" }, transceiver.Zones[0].Channels.Select(c => c.Name));
            Assert.Equal(ChannelMode.Digital, transceiver.Zones[0].Channels[1].Type);
            // Loading the zones did not move the radio off zone 2.
            Assert.Equal(2, radio.ZoneNumber);

            int displayUpdates = 0;
            // DisplayUpdated may be raised off the test thread, so the count is changed with
            // Interlocked and read as a before/after pair further down.
            transceiver.DisplayUpdated += s => Interlocked.Increment(ref displayUpdates);
            // After Load, the display shows the radio's current channel on zone 2, a green LED,
            // and scanning on.
            transceiver.Load();
            Assert.True(Net.WaitFor(() => transceiver.DisplayObject.Text == "CH B1", 3000));
            Assert.Equal(Display_LedColor(), transceiver.DisplayObject.Led.Color);
            Assert.True(transceiver.IsScanning);

            // Zone and channel numbers are 1-based: (1, 2) selects CH A2, the digital channel, and
            // the memory radio records 1 and 2.
            Assert.True(transceiver.GoToZoneAndChannel(1, 2));
            Assert.Equal(new[] { 1, 2 }, new[] { radio.ZoneNumber, radio.ChannelNumber });
            Assert.Equal("CH A2", transceiver.CurrentChannel.Name);
            Assert.True(transceiver.IsCurrentlyDigital);

            var voice = (IVoiceEnabledRadio)transceiver;
            // Keying goes through IVoiceEnabledRadio. The transceiver state becomes Sending while
            // the radio is keyed.
            Assert.True(voice.KeyRadio());
            Assert.True(radio.Keyed);
            Assert.Equal(SoundState.Sending, transceiver.State);
            Assert.True(voice.DeKeyRadio());
            Assert.False(radio.Keyed);

            // Worked case: unit 5 appears in the command as "U00005", the id zero-padded to five
            // digits, followed directly by the text.
            Assert.Equal(ResponseCode.Success, transceiver.SendTextMessage(new KenwoodRadioId { DigitalUnitIdType = DigitalIdType.Unit, DigitalUnitId = 5 }, "hello"));
            Assert.Contains("dSU00005hello", radio.Commands);

            // CallerIdChanged is raised off the test thread, so the list is locked on both add and
            // read.
            var calls = new List<Tuple<KenwoodRadioId, KenwoodRadioId, bool>>();
            transceiver.CallerIdChanged += (s, from, to, type, active, incoming) => { lock (calls) calls.Add(Tuple.Create(from, to, active)); };
            // Per the asserts below, this report is a call from unit 20 to a group, and it puts
            // the transceiver into Receiving.
            radio.Unsolicited("dB1G00010U00020");
            // The radio's mute report after the dekey may still come first, with no caller.
            Func<Tuple<KenwoodRadioId, KenwoodRadioId, bool>> call = () => { lock (calls) return calls.FirstOrDefault(c => c.Item1 != null && c.Item3); };
            Assert.True(Net.WaitFor(() => call() != null, 3000));
            Assert.Equal(20, call().Item1.DigitalUnitId);
            Assert.Equal(DigitalIdType.Group, call().Item2.DigitalUnitIdType);
            Assert.Equal(SoundState.Receiving, transceiver.State);

            string text = null;
            transceiver.TextMessageReceived += (s, from, message) => text = from.DigitalUnitId + ":" + message;
            // Per the assert below, this report is a text from unit 20 whose message is "hi
            // there".
            radio.Unsolicited("dSU00020U00001hi there");
            Assert.True(Net.WaitFor(() => text != null, 3000));
            Assert.Equal("20:hi there", text);

            // Records the count so the wait below needs an update raised after this point, not an
            // earlier one.
            int before = displayUpdates;
            radio.Unsolicited("TE0NEW TEXT\0\0ZONE A");
            // The text is set before the update is raised: wait for both.
            Assert.True(Net.WaitFor(() => transceiver.DisplayObject.Text == "NEW TEXT" && displayUpdates > before, 3000));
            transceiver.Dispose();
        }

        /// <summary>
        /// The LED colour the display is expected to report after Load.
        /// </summary>
        static DrabeLio.Radios.Kenwood.Models.Received.Display_Led.LedColor Display_LedColor()
        {
            return DrabeLio.Radios.Kenwood.Models.Received.Display_Led.LedColor.Green;
        }

        [Fact]
        public void RepliesTakeTheirPaths()
        {
            var radio = Radio();
            var transceiver = Transceiver(radio);

            // A reply with another sequence number is not the answer; the right one is.
            radio.WrongSequenceFirst = true;
            // With WrongSequenceFirst set, success means the transceiver passed over the reply
            // with the wrong sequence number and waited for the matching one.
            Assert.True(transceiver.GoToZoneAndChannel(1, 1));
            // A Fail reply: the radio stays where it was.
            Assert.False(transceiver.GoToZoneAndChannel(3, 1));
            // Zone 3 does not exist; after the failed change both the radio and CurrentChannel are
            // still on zone 1, channel 1.
            Assert.Equal(new[] { 1, 1 }, new[] { radio.ZoneNumber, radio.ChannelNumber });
            Assert.Equal("CH A1", transceiver.CurrentChannel.Name);
            transceiver.Dispose();

            // A version 1 radio is refused; a silent one is taken for version 2 but cannot be loaded.
            var v1 = Radio();
            v1.V1 = true;
            // Open alone throws for a version 1 radio.
            Assert.Throws<KenwoodConnectionException>(() => new KenwoodConnection(v1.Pc).Open());
            var silent = Radio();
            silent.Silent = true;
            // For a silent radio Open succeeds, since silence is taken for version 2, and the
            // exception comes from loading in the transceiver constructor.
            Assert.Throws<KenwoodConnectionException>(() => Transceiver(silent));
        }

        [Fact]
        public void GpsDegreesEndTwoDigitsBeforeThePointAndNoFixIsNoPosition()
        {
            // Decode takes the command string by ref; the test passes an empty one and ignores
            // what it becomes.
            Func<string, Gps_ResponsePacket> decode = sentence =>
            {
                string command = "";
                return (Gps_ResponsePacket)new Gps_ResponseDecoder().Decode(ref command, typeof(Gps_ResponsePacket), Encoding.ASCII.GetBytes(sentence));
            };
            // Worked case: "4807.0380" is 48 degrees plus 07.0380 minutes, 48 + 7.038 / 60 ≈
            // 48.1173. "01131.000" is 11 + 31 / 60 ≈ 11.5167.
            var fix = decode("PKNDS,123519,A,4807.0380,N,01131.000,E,022.4,084.4,230394,003.1,W,U00042,001,V,*6A");
            Assert.Equal(new[] { 48.1173, 11.5167 }, new[] { Math.Round(fix.Latitude, 4), Math.Round(fix.Longitude, 4) });
            // Status V and empty coordinate fields give a packet with HasPosition false.
            Assert.False(decode("PKNDS,123519,V,,,,,,,230394,,,U00042,001,V,*6A").HasPosition);
        }
    }
}

namespace Tests
{
    using System.Diagnostics;
    using System.IO;
    using TurboVUi;
    using TurboVUi.Radio_Adapters.GenericRadio;
    using TurboVUi.Radio_Adapters.Kenwood;
    using TurboVUi.Radio_Adapters.ProxyAdapter;

    /// <summary>
    /// The Kenwood radio started by the server's radio part past the licence check, on the serial
    /// port ComPortConfig.dat names (in the working directory): a pty pair whose other end the
    /// stand-in radio serves.
    /// </summary>
    public class KenwoodRadioTests : IClassFixture<InProcessGateway>, IDisposable
    {
        /// <summary>
        /// pty pair processes started by StandIn; xUnit disposes each test class instance, so
        /// Dispose stops them after every test.
        /// </summary>
        readonly List<Process> processes = new List<Process>();
        readonly TurboVUi_Gateway_Server server;

        public KenwoodRadioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
        }

        /// <summary>
        /// Sets the radio part to None before stopping the pty processes, then removes the port
        /// configuration file.
        /// </summary>
        public void Dispose()
        {
            server.StartRadio(RadioConnectionType.None);
            foreach (var p in processes)
                Programs.Stop(p);
            File.Delete("ComPortConfig.dat");
        }

        ProxyRadio StartRadio(string port)
        {
            return StartRadio(server, port);
        }

        /// <summary>
        /// The server's radio part started as Kenwood (past the licence check) on the port.
        /// </summary>
        internal static ProxyRadio StartRadio(TurboVUi_Gateway_Server server, string port)
        {
            // The file is written before StartRadio so the Kenwood radio part finds the port name
            // as it starts.
            File.WriteAllText("ComPortConfig.dat", "Voice=" + port + "\n");
            server.StartRadio(RadioConnectionType.Kenwood);
            // Returns the static proxy, which StartRadio has just replaced.
            return TurboVUi_Gateway_Server.iRadioProxy;
        }

        KenwoodRadioStandIn StandIn(string port)
        {
            return StandIn(port, processes);
        }

        /// <summary>
        /// The stand-in radio on the far end of a pty pair in the working directory, with two zones
        /// (ZONE B's first channel digital).
        /// </summary>
        internal static KenwoodRadioStandIn StandIn(string port, List<Process> processes)
        {
            // Creates the pty pair in the working directory: the radio part opens port, and the
            // simulated radio serves port + "peer".
            processes.Add(Programs.StartSerialPair(Directory.GetCurrentDirectory(), port));
            var radio = KenwoodRadioStandIn.Serve(port + "peer");
            var zone = new KenwoodRadioStandIn.Zone { Name = "ZONE A" };
            zone.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH A1", Mode = '0' });
            radio.Zones.Add(zone);
            zone = new KenwoodRadioStandIn.Zone { Name = "ZONE B" };
            zone.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH B1", Mode = '1' });
            zone.Channels.Add(new KenwoodRadioStandIn.Channel { Name = "CH B2", Mode = '0' });
            radio.Zones.Add(zone);
            return radio;
        }

        [Fact]
        public void ConnectsLoadsChangesChannelAndKeys()
        {
            // The pty pair and its simulated radio are set up before the radio part starts on the
            // same port.
            var standIn = StandIn("com5");
            var radio = StartRadio("com5");
            IRadio connected = null;
            radio.Connection.Connected += r => connected = r;
            // Waits up to 30 s for the Connected event, since the radio part connects and loads
            // zones in the background.
            Assert.True(Net.WaitFor(() => connected != null, 30000), "not connected");
            Assert.True(radio.Connection.IsRadioConnected());
            Assert.Equal("TK-5720K2", radio.Connection.GetRadioModel());
            Assert.Equal("B1234567", radio.Connection.GetRadioSerialNumber());
            Assert.Equal(new[] { "ZONE A", "ZONE B" }, radio.Functions.GetAllZonesChans().Select(z => z.Name));
            Assert.True(Net.WaitFor(() => radio.Functions.GetRadioDisplay().Lines[1].Text == "CH A1", 5000));

            int zoneChannelChanges = 0;
            radio.Functions.OnZoneChannelChange += r => zoneChannelChanges++;
            // Zone 2, channel 1 is CH B1, the digital channel that the call and text below need.
            Assert.True(radio.Functions.SetZoneChan(2, 1));
            Assert.Equal(new[] { 2, 1 }, new[] { standIn.ZoneNumber, standIn.ChannelNumber });
            Assert.Equal("CH B1", radio.Functions.GetCurrentChan().Name);
            Assert.True(zoneChannelChanges > 0);

            // DefaultCall keys the simulated radio and EndCall releases it.
            Assert.True(radio.Call.DefaultCall());
            Assert.True(standIn.Keyed);
            Assert.True(radio.Call.EndCall());
            Assert.False(standIn.Keyed);

            // On the digital channel: a group call and a text from unit 20.
            RadioCallInfo call = null;
            radio.Call.OnCurrentCallInfoChange += r => call = r.Call.GetCurrentCallInfo();
            standIn.Unsolicited("dB1G00010U00020");
            // Waits for the call direction the generic layer reports for a received call
            // (Incomming, spelled as the enum spells it).
            Assert.True(Net.WaitFor(() => call != null && call.CallDirection == RadioCallDirection.Incomming, 5000));
            string text = null;
            radio.TextMsg.OnReceivePrivateTextMessage += (id, message) => text = id.Id + ":" + message;
            standIn.Unsolicited("dSU00020U00001hello");
            Assert.True(Net.WaitFor(() => text != null, 5000));
            Assert.Equal("20:hello", text);
        }

        [Fact]
        public void LimboAndConverterRules()
        {
            // A port that does not exist: retried in the background, and until then the radio
            // answers as an empty one.
            var missing = StartRadio("com-missing");
            // Gives the background retry 2 s; with no port, the radio still reports disconnected,
            // no zones, and refuses a call.
            Thread.Sleep(2000);
            Assert.False(missing.Connection.IsRadioConnected());
            Assert.Empty(missing.Functions.GetAllZonesChans());
            Assert.False(missing.Call.DefaultCall());

            // Attached once loaded; back in limbo when the radio stops answering (the heartbeat
            // after 10 s of silence fails), attached again when it answers.
            var standIn = StandIn("com6");
            // A port name different from the other test's, with its own pty pair.
            var radio = StartRadio("com6");
            int connects = 0, disconnects = 0;
            radio.Connection.Connected += r => connects++;
            radio.Connection.Disconnected += r => disconnects++;
            // The counts must be exact: one connect, then one disconnect after silence, then a
            // second connect.
            Assert.True(Net.WaitFor(() => connects == 1, 30000), "not connected");
            standIn.Silent = true;
            Assert.True(Net.WaitFor(() => disconnects == 1, 30000), "not disconnected");
            // The parts go back to limbo right after the event.
            Assert.True(Net.WaitFor(() => radio.Functions.GetAllZonesChans().Length == 0, 5000));
            Assert.False(radio.Connection.IsRadioConnected());
            standIn.Silent = false;
            Assert.True(Net.WaitFor(() => connects == 2, 30000), "not reconnected");
            // After reconnecting, both zones of the simulated radio are loaded again.
            Assert.Equal(2, radio.Functions.GetAllZonesChans().Length);

            // Ids: digital private ids take U, all-call 0xFFFFFF is group 0; analog fleet 0 is a group.
            var ids = new KenwoodRadioIdConverter();
            // Worked cases: private id 20 becomes "U00020" and group 0xFFFFFF becomes "G00000". In
            // the other direction AllCall becomes 0xFFFFFF.
            Assert.Equal("U00020", ((KenwoodRadioId)ids.ConvertToGenericRadioId(20, RadioIdType.Private, true)).DigitalID);
            Assert.Equal("G00000", ((KenwoodRadioId)ids.ConvertToGenericRadioId(0xFFFFFF, RadioIdType.Group, true)).DigitalID);
            var analogGroup = ids.ConvertToRadioId(new KenwoodRadioId { AnalogID = "0001020" }, false);
            Assert.Equal(RadioIdType.Group, analogGroup.IdType);
            Assert.Equal(0xFFFFFFu, ids.ConvertToRadioId(new KenwoodRadioId { DigitalUnitIdType = DigitalIdType.AllCall }, true).Id);
            // Buttons: the radio has one power key, a toggle.
            var buttons = new KenwoodRadioButtonConverter();
            // High and low power convert to the same button id because the radio's single power
            // key toggles.
            Assert.Equal(buttons.ConvertRadioButtonId(GenericButtonId.PowerLevelHigh), buttons.ConvertRadioButtonId(GenericButtonId.PowerLevelLow));
        }
    }
}
