using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models;
using Xunit;

namespace Tests
{
    public class KenwoodTests
    {
        static KenwoodRadioStandIn Radio()
        {
            var radio = new KenwoodRadioStandIn();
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
        static KenwoodTransceiver Transceiver(KenwoodRadioStandIn radio)
        {
            var connection = new KenwoodConnection(radio.Pc);
            connection.Open();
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
            Assert.Equal(2, radio.ZoneNumber);

            int displayUpdates = 0;
            transceiver.DisplayUpdated += s => Interlocked.Increment(ref displayUpdates);
            transceiver.Load();
            Assert.True(Net.WaitFor(() => transceiver.DisplayObject.Text == "CH B1", 3000));
            Assert.Equal(Display_LedColor(), transceiver.DisplayObject.Led.Color);
            Assert.True(transceiver.IsScanning);

            Assert.True(transceiver.GoToZoneAndChannel(1, 2));
            Assert.Equal(new[] { 1, 2 }, new[] { radio.ZoneNumber, radio.ChannelNumber });
            Assert.Equal("CH A2", transceiver.CurrentChannel.Name);
            Assert.True(transceiver.IsCurrentlyDigital);

            var voice = (IVoiceEnabledRadio)transceiver;
            Assert.True(voice.KeyRadio());
            Assert.True(radio.Keyed);
            Assert.Equal(SoundState.Sending, transceiver.State);
            Assert.True(voice.DeKeyRadio());
            Assert.False(radio.Keyed);

            Assert.Equal(ResponseCode.Success, transceiver.SendTextMessage(new KenwoodRadioId { DigitalUnitIdType = DigitalIdType.Unit, DigitalUnitId = 5 }, "hello"));
            Assert.Contains("dSU00005hello", radio.Commands);

            var calls = new List<Tuple<KenwoodRadioId, KenwoodRadioId, bool>>();
            transceiver.CallerIdChanged += (s, from, to, type, active, incoming) => { lock (calls) calls.Add(Tuple.Create(from, to, active)); };
            radio.Unsolicited("dB1G00010U00020");
            Assert.True(Net.WaitFor(() => calls.Count > 0, 3000));
            Assert.Equal(20, calls[0].Item1.DigitalUnitId);
            Assert.Equal(DigitalIdType.Group, calls[0].Item2.DigitalUnitIdType);
            Assert.Equal(SoundState.Receiving, transceiver.State);

            string text = null;
            transceiver.TextMessageReceived += (s, from, message) => text = from.DigitalUnitId + ":" + message;
            radio.Unsolicited("dSU00020U00001hi there");
            Assert.True(Net.WaitFor(() => text != null, 3000));
            Assert.Equal("20:hi there", text);

            int before = displayUpdates;
            radio.Unsolicited("TE0NEW TEXT\0\0ZONE A");
            Assert.True(Net.WaitFor(() => transceiver.DisplayObject.Text == "NEW TEXT", 3000));
            Assert.True(displayUpdates > before);
            transceiver.Dispose();
        }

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
            Assert.True(transceiver.GoToZoneAndChannel(1, 1));
            // A Fail reply: the radio stays where it was.
            Assert.False(transceiver.GoToZoneAndChannel(3, 1));
            Assert.Equal(new[] { 1, 1 }, new[] { radio.ZoneNumber, radio.ChannelNumber });
            Assert.Equal("CH A1", transceiver.CurrentChannel.Name);
            transceiver.Dispose();

            // A version 1 radio is refused; a silent one is taken for version 2 but cannot be loaded.
            var v1 = Radio();
            v1.V1 = true;
            Assert.Throws<KenwoodConnectionException>(() => new KenwoodConnection(v1.Pc).Open());
            var silent = Radio();
            silent.Silent = true;
            Assert.Throws<KenwoodConnectionException>(() => Transceiver(silent));
        }
    }
}
