using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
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
        readonly TurboVUi_Gateway_Server server;
        readonly List<IDisposable> disposables = new List<IDisposable>();

        public CalviriaRepeaterRadioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
        }

        public void Dispose()
        {
            foreach (var d in disposables)
                d.Dispose();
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
        /// How much of the signal is a tone of the given frequency (1 for a pure tone). The
        /// resampling on the way may shift the pitch a little, so it is measured over 0.1 s.
        /// </summary>
        internal static double ToneShare(short[] samples, double frequency, int rate)
        {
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
            disposables.Insert(0, (IDisposable)radio.IRadio);
            Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 15000), "not connected");
            Assert.True(Net.WaitFor(() => radio.Functions.GetCurrentChan().Name == "CH 1" && radio.Connection.GetRadioModel() == "RD985", 5000));

            var online = new List<uint>();
            radio.RemoteRadioControl.OnAvailabilityChange += (id, availability) => { if (availability == RadioAvailabilityEnum.Online) lock (online) online.Add((uint)id.Id); };
            GPSLocation position = null;
            radio.GPS.OnReceiveGPS += (gps, id, location) => { if (id == 20) position = location; };
            standIn.Register(20);
            Assert.True(Net.WaitFor(() => { lock (online) return online.Contains(20); }, 5000), "not online");
            standIn.Gps(20, 39.1, -84.5);
            Assert.True(Net.WaitFor(() => position != null, 5000), "no position");
            Assert.Equal(39.1, position.Latitude, 3);
            Assert.Equal(-84.5, position.Longitude, 3);
            Assert.True(radio.RemoteRadioControl.RemoteMonitor(20) && radio.RemoteRadioControl.RemoteEnable(20) && radio.RemoteRadioControl.RemoteDisable(20) && radio.RemoteRadioControl.RemoteRadioCheck(20));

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
                lock (standIn.Voice) heard = AudioTests.Samples(standIn.Voice.ToArray());
                Assert.True(heard.Length >= 8000 * 0.5, "only " + heard.Length + " samples");
                Assert.True(ToneShare(heard.Skip(800).Take(800).ToArray(), 440, 8000) > 0.7);

                // A call from a radio: Rx with its caller id, and its audio to the client.
                var tone = Enumerable.Range(0, 8000).Select(i => (short)(6000 * Math.Sin(2 * Math.PI * 440 * i / 8000))).ToArray();
                var rx = new Thread(() => standIn.Call(77, 5, AudioTests.Bytes(tone)));
                rx.Start();
                Assert.NotNull(client.Wait<CallStatusChangeMsg>(m => m.dir == CALL_DIRECTION.CD_MONITOR && m.fromUser.id == 77 && m.group == 5, 10000));
                var begin = client.Wait<AudioStreamBeginMsg>(5000);
                rx.Join();
                var received = AudioTests.Samples(Call.Received(client, begin.aid));
                Assert.True(received.Length > 11025 / 2 && ToneShare(received.Skip(1100).Take(1100).ToArray(), 440, 11025) > 0.9);

                // Texts both ways, each acked.
                client.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 20, ""), "hello"));
                Assert.True(client.Wait<AckTextMsg>(10000).success);
                Assert.Contains("20: hello", standIn.Texts);
                standIn.Text(20, "hi there");
                var text = client.Wait<ReceiveTextMsg>();
                Assert.Equal(new object[] { 20ul, "hi there" }, new object[] { text.user.id, text.text });
                Assert.True(Net.WaitFor(() => { lock (standIn.TextAcks) return standIn.TextAcks.Count == 1; }, 5000), "text not acked");
            }

            // The repeater gone: disconnected; back: connected again.
            standIn.Dispose();
            Assert.True(Net.WaitFor(() => !radio.Connection.IsRadioConnected(), 10000), "still connected");
            StandIn();
            Assert.True(Net.WaitFor(() => radio.Connection.IsRadioConnected(), 10000), "not reconnected");
        }
    }
}
