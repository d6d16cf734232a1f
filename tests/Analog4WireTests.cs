/*
 * Drives the Analog 4-wire radio of the shared in-process gateway server through files. Inputs
 * writes the board's input bits as a number to the file named by WDINTERFACE_INPUT, and Ptt reads
 * the output bits back from the last SetWdBits line of the log named by WDINTERFACE_LOG.
 * TURBOVUI_AUDIO_DIR points at the same temporary folder, so a capture.wav written there becomes
 * the radio's recorded audio. Each test sets the global Analog4Wire settings and starts a radio
 * through StartRadio, then polls the proxy's call direction with WaitDirection until the expected
 * state appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using NAudio.Wave;
using TurboVUi;
using TurboVUi.Radio_Adapters.ProxyAdapter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The analog 4-wire radio started by the (in-process) server's radio part past the licence check, over the
    /// watchdog board stand-in (stubs/native/libWdInterface.so): its input lines come from a file,
    /// its output bits are read from its log.
    /// </summary>
    public class Analog4WireTests : IClassFixture<InProcessGateway>, IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so each test gets a new folder, and the
        /// constructor points all three environment variables at it.
        /// </summary>
        readonly string dir = Programs.NewTempDir();
        readonly TurboVUi_Gateway_Server server;

        public Analog4WireTests(InProcessGateway gateway)
        {
            server = gateway.Server;
            Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", Path.Combine(dir, "input"));
            Environment.SetEnvironmentVariable("WDINTERFACE_LOG", Path.Combine(dir, "wd.log"));
            Environment.SetEnvironmentVariable("TURBOVUI_AUDIO_DIR", dir);
        }

        public void Dispose()
        {
            // Unsets the variables so that code running after this test no longer reads or writes
            // this test's folder.
            foreach (var name in new[] { "WDINTERFACE_INPUT", "WDINTERFACE_LOG", "TURBOVUI_AUDIO_DIR" })
                Environment.SetEnvironmentVariable(name, null);
        }

        /// <summary>
        /// Writes the settings before starting, so each call starts a radio with exactly these
        /// options; with no VOX threshold, VOX is off and the threshold is stored as 0. Returns the
        /// static proxy as it stands after the start.
        /// </summary>
        ProxyRadio StartRadio(IOActiveState rx, bool transmitInterrupt = false, float? voxThresholdDb = null)
        {
            var settings = GlobalServerSettings.ServerSettings.Analog4Wire;
            settings.RxActiveState = rx;
            settings.TransmitInterrupt = transmitInterrupt;
            settings.EnableVOX = voxThresholdDb.HasValue;
            settings.VOXThresholdDb = voxThresholdDb ?? 0;
            server.StartRadio(RadioConnectionType.Analog4Wire);
            return TurboVUi_Gateway_Server.iRadioProxy;
        }

        void Inputs(int bits) { File.WriteAllText(Path.Combine(dir, "input"), bits.ToString()); }

        bool Ptt() { return Ptt(dir); }

        /// <summary>
        /// The PTT output bit (5) of the board stand-in's last write, logged in dir/wd.log.
        /// </summary>
        internal static bool Ptt(string dir)
        {
            // Takes the second space-separated field of the last SetWdBits line as a decimal
            // number and tests mask 0x20: "SetWdBits 32" gives true, "SetWdBits 31" gives false.
            // Last throws if the log holds no such line yet.
            string last = File.ReadAllLines(Path.Combine(dir, "wd.log")).Last(l => l.StartsWith("SetWdBits"));
            return (int.Parse(last.Split(' ')[1]) & 0x20) != 0;
        }

        internal static bool WaitDirection(ProxyRadio radio, RadioCallDirection direction)
        {
            // Polls every 50 ms for up to 5 seconds; false means the direction was not reached in
            // time.
            return Net.WaitFor(() => radio.Call.GetCurrentCallInfo().CallDirection == direction, 5000);
        }

        [Fact]
        public void CorInputGivesReceiveAndCallsKeyPtt()
        {
            Inputs(0);
            var radio = StartRadio(IOActiveState.Low);
            int displayChanges = 0;
            // Counts display changes from here on; the check below expects three across the
            // transmit and the receive.
            radio.Functions.OnDisplayChange += r => displayChanges++;

            Assert.True(radio.Call.DefaultCall());
            Assert.True(Ptt());
            Assert.Equal("Transmitting", radio.Functions.GetRadioDisplay().Lines[0].Text);
            Assert.True(radio.Call.EndCall());
            Assert.False(Ptt());

            // With active state Low, the test expects bit 0 set to mean COR active, which gives
            // Rx, and bit 0 cleared to end it.
            Inputs(1);
            Assert.True(WaitDirection(radio, RadioCallDirection.Rx));
            Assert.Equal("Receiving", radio.Functions.GetRadioDisplay().Lines[0].Text);
            Assert.True(Net.WaitFor(() => displayChanges == 3, 5000));
            Inputs(0);
            Assert.True(WaitDirection(radio, RadioCallDirection.None));
        }

        [Fact]
        public void PolarityAndTransmitInterruptRules()
        {
            // Active high: COR is active while the board reads bit 0 low.
            Inputs(1);
            var radio = StartRadio(IOActiveState.ActiveHigh);
            // Gives the radio time to read the input, so that a reversed polarity would show up
            // here as Rx.
            Thread.Sleep(500);
            Assert.Equal(RadioCallDirection.None, radio.Call.GetCurrentCallInfo().CallDirection);
            Inputs(0);
            Assert.True(WaitDirection(radio, RadioCallDirection.Rx));
            // Receiving, and TransmitInterrupt off: no keying.
            Assert.False(radio.Call.DefaultCall());
            Assert.False(Ptt());

            Inputs(1);
            // This radio uses active state Low, so bit 0 set is COR active, the reverse of the
            // radio before.
            radio = StartRadio(IOActiveState.Low, transmitInterrupt: true);
            Assert.True(WaitDirection(radio, RadioCallDirection.Rx));
            // With TransmitInterrupt on, a call keys PTT even while receiving.
            Assert.True(radio.Call.GroupCall(5));
            Assert.True(Ptt());
            Assert.True(radio.Call.EndCall());
            // Drops COR so the radio returns to idle.
            Inputs(0);
        }

        [Fact]
        public void VoxReceivesWhileCaptureIsOverTheThreshold()
        {
            // One second of a tone at about -9 dB, then the capture stand-in's silence.
            using (var wav = new WaveFileWriter(Path.Combine(dir, "capture.wav"), new WaveFormat(11025, 16, 1)))
                for (int i = 0; i < 11025; i++)
                    wav.WriteSample((float)(0.5 * Math.Sin(2 * Math.PI * 440 * i / 11025)));

            var quiet = StartRadio(IOActiveState.Low, voxThresholdDb: -3);
            Assert.False(WaitDirection(quiet, RadioCallDirection.Rx));
            // -20 dB is below the tone, so Rx comes; after the 11025 samples, which last one
            // second at 11025 Hz, the silence ends the call.
            var loud = StartRadio(IOActiveState.Low, voxThresholdDb: -20);
            Assert.True(WaitDirection(loud, RadioCallDirection.Rx));
            Assert.True(WaitDirection(loud, RadioCallDirection.None));
        }

        /// <summary>
        /// A radio started again (as an ICU apply does) replaces the one before: one COR change gives
        /// one display and one stream.
        /// </summary>
        [Fact]
        public void ARadioStartedAgainReplacesTheOneBefore()
        {
            Inputs(0);
            StartRadio(IOActiveState.Low);
            StartRadio(IOActiveState.Low);
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-w");
                Assert.NotNull(client.Wait<PCUserExAvailableMsg>());
                // Drops the login's messages so the counts below cover only the COR change.
                client.Clear();
                Inputs(1);
                Assert.NotNull(client.Wait<AudioStreamBeginMsg>(10000));
                // Leaves time for a second display or stream begin from a leftover radio to
                // arrive.
                Thread.Sleep(1000);
                Assert.Single(client.Received().OfType<RadioDisplayMsg>(), m => m.region == mototrbo_lib.XCMP.DISPLAY_REGION.LINE_1);
                Assert.Single(client.Received().OfType<AudioStreamBeginMsg>());
                // Drops COR before the session closes.
                Inputs(0);
            }
        }
    }
}
