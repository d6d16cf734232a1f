/*
 * Checks the radio adapter wrappers using fakes built on the empty adapters. The proxy radio
 * re-raises connection events as itself and logs failed calls. The limbo connection holds
 * subscribers until it gets a component. The demo GPS adapter answers some radio ids from
 * simulated paths and forwards the rest. Each fake re-lists the interface it implements, so the
 * new event and the explicit members it declares are the ones the interface maps to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PriroDex;
using TurboVUi;
using TurboVUi.Radio_Adapters;
using TurboVUi.Radio_Adapters.EmptyAdapter;
using TurboVUi.Radio_Adapters.GenericRadio.LimboComponents;
using TurboVUi.Radio_Adapters.ProxyAdapter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A radio connection the test drives: raises Connected on demand, fails on GetRadioModel.
    /// </summary>
    class FakeConnection : EmptyConnection, IRadioConnection
    {
        public new event IRadioDel Connected;
        /// <summary>
        /// This needs at least one subscriber; with none, the null event delegate throws.
        /// </summary>
        public void RaiseConnected() { Connected(null); }
        bool IRadioConnection.IsRadioConnected() { return true; }
        /// <summary>
        /// Throwing here lets the test see how a wrapper handles a failing call.
        /// </summary>
        string IRadioConnection.GetRadioModel() { throw new InvalidOperationException("radio model unreadable"); }
    }

    /// <summary>
    /// A radio GPS the test drives: records requests, raises positions on demand.
    /// </summary>
    class FakeGps : EmptyGps, IRadioGPS
    {
        public readonly List<uint> Requests = new List<uint>();
        public new event OnReceiveGPSDel OnReceiveGPS;
        void IRadioGPS.RequestPositionAsync(uint radioId) { Requests.Add(radioId); }
        /// <summary>
        /// The position values are fixed; only the sender and the radio id matter to the tests.
        /// </summary>
        public void Raise(uint radioId) { OnReceiveGPS(this, radioId, new GPSLocation(DateTime.UtcNow, 1, 2, 3, 0)); }
    }

    class FakeRadio : EmptyRadio, IRadio
    {
        public FakeRadio(IRadioConnection connection) : base(new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE)) { Connection = connection; }
        public new IRadioConnection Connection { get; private set; }
    }

    public class RadioTests
    {
        [Fact]
        public void ProxyRadioReRaisesWithItselfAsSenderAndLogsFailures()
        {
            var connection = new FakeConnection();
            // The demo adapter has no demo ids here, so it passes requests through.
            var proxy = new ProxyRadio(new FakeRadio(connection), new DemoDataGpsAdapter(new EmptyGps(), new DemoDataGpsAdapter.RadioPathAndId[0]));
            IRadio sender = null;
            proxy.Connection.Connected += r => sender = r;

            connection.RaiseConnected();
            Assert.Same(proxy, sender);
            Assert.True(proxy.Connection.IsRadioConnected());

            // The exception does not reach the caller. The proxy returns an empty string and
            // writes the message to the day's log file under logs in the working directory.
            Assert.Equal("", proxy.Connection.GetRadioModel());
            // Flushing first makes any buffered log lines appear in the file before it is read.
            FileLogLib.FileLog.FlushAllFiles();
            string log = File.ReadAllText(Path.Combine("logs", "Log " + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
            Assert.Contains("radio model unreadable", log);
        }

        [Fact]
        public void LimboPartMovesSubscribersToItsComponent()
        {
            var limbo = new LimboConnection();
            int connected = 0;
            limbo.Connected += r => connected++;
            Assert.True(limbo.IsInLimbo);
            Assert.False(limbo.IsRadioConnected());

            var connection = new FakeConnection();
            limbo.SetComponent(connection);
            // The subscriber added before SetComponent is now called by the component's event.
            connection.RaiseConnected();
            Assert.Equal(1, connected);
            Assert.False(limbo.IsInLimbo);
            Assert.True(limbo.IsRadioConnected());
        }

        [Fact]
        public void DemoGpsAnswersDemoIdsOnTheirPathAndPassesOthersThrough()
        {
            var radioGps = new FakeGps();
            var path = new CircularRadioPath(39.1, -84.5, 30, 5, 0);
            var demo = new DemoDataGpsAdapter(radioGps, new[] { new DemoDataGpsAdapter.RadioPathAndId(5, path) });
            var positions = new List<Tuple<IRadioGPS, uint, GPSLocation>>();
            demo.OnReceiveGPS += (gps, id, loc) => { lock (positions) positions.Add(Tuple.Create(gps, id, loc)); };

            // Id 7 is not a demo id, so the request goes to the radio's GPS. The answer raised
            // next comes back with the demo adapter as sender.
            demo.RequestPositionAsync(7);
            Assert.Equal(new uint[] { 7 }, radioGps.Requests);
            radioGps.Raise(7);

            demo.RequestPositionAsync(5);
            // Demo answers arrive asynchronously, and the wait allows up to 16 s.
            Assert.True(Net.WaitFor(() => { lock (positions) return positions.Any(p => p.Item2 == 5); }, 16000));
            lock (positions)
            {
                Assert.Same(demo, positions.First(p => p.Item2 == 7).Item1);
                GPSLocation loc = positions.First(p => p.Item2 == 5).Item3;
                // The longitude difference is scaled by cos(39.1°) so both axes are in latitude
                // degrees. The point must lie within 0.1% of RadiusDegrees from the centre.
                double dLat = loc.Latitude - 39.1, dLon = (loc.Longitude + 84.5) * Math.Cos(39.1 * Math.PI / 180);
                Assert.InRange(Math.Sqrt(dLat * dLat + dLon * dLon), CircularRadioPath.RadiusDegrees * 0.999, CircularRadioPath.RadiusDegrees * 1.001);
                Assert.InRange(loc.SpeedMph, 25, 35);
            }
            // The request for id 5 never reached the radio's GPS.
            Assert.Equal(new uint[] { 7 }, radioGps.Requests);
        }
    }
}
