/*
 * Runs client audio through a gateway whose analog four-wire radio plays into and records from WAV
 * files. The radio keys PTT and reads COR through files named by environment variables. Call sends
 * a call the way a client does (request, begin, five data packets, end) and collects what a client
 * received of it. GatewayRadioAudioTests uses Call to check playback, capture, relaying to other
 * clients as raw PCM or GSM, call ownership and the transmit timeout. DomainGateway hosts a second
 * gateway in its own application domain, so GatewayPatchTests can patch a call from one gateway to
 * the other across two linked network namespaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using AudioCodecManager;
using NAudio.Wave;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A call's audio as a client sends it: the request, then begin, data and end.
    /// </summary>
    static class Call
    {
        /// <summary>
        /// 6,400 samples, which is five packets of 1,280 samples (2,560 bytes each), or 20 GSM
        /// blocks of 320 samples.
        /// </summary>
        public static readonly short[] Tone = AudioTests.Tone(320 * 20, 0);

        /// <summary>
        /// Waits for the reply carrying this AudioID, so replies for other calls on the same
        /// session are passed over.
        /// </summary>
        public static RequestToSendAudioReplyMsg Request(GatewaySession client, AudioID aid)
        {
            client.Connection.SendObject(new RequestToSendAudioMsg(AUDIO_DIRECTION.D2C, User.CreateUnknownId(), aid));
            return client.Wait<RequestToSendAudioReplyMsg>(m => aid.Equals(m.audioId));
        }

        /// <summary>
        /// The tone in five packets, pause ms apart.
        /// </summary>
        public static void Stream(GatewaySession client, AudioID aid, int pause = 0)
        {
            // Packets are numbered 0 to 4. The pause also follows the last packet, before the end
            // message.
            client.Connection.SendObject(new AudioStreamBeginMsg(aid, new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE), default(AudioStreamType), User.CreateUnknownId(), User.CreateUnknownId(), 0, 0));
            for (int i = 0; i < 5; i++)
            {
                client.Connection.SendObject(new AudioStreamDataMsg(aid, (ushort)i, AudioTests.Bytes(Tone.Skip(i * 1280).Take(1280).ToArray())));
                Thread.Sleep(pause);
            }
            client.Connection.SendObject(new AudioStreamEndMsg(aid));
        }

        /// <summary>
        /// What a client received of the stream once it ended.
        /// </summary>
        public static byte[] Received(GatewaySession client, AudioID aid)
        {
            // Data is taken in arrival order. The 10 s wait fails the test if the stream never
            // ends.
            Assert.NotNull(client.Wait<AudioStreamEndMsg>(m => aid.Equals(m.aid), 10000));
            return client.Received().OfType<AudioStreamDataMsg>().Where(m => aid.Equals(m.aid)).SelectMany(m => m.data).ToArray();
        }
    }

    /// <summary>
    /// The analog radio past the licence check, with its sound on the file stand-in and its lines
    /// on the watchdog board stand-in.
    /// </summary>
    public class GatewayRadioAudioTests : IClassFixture<InProcessGateway>, IDisposable
    {
        readonly TurboVUi_Gateway_Server server;
        readonly string dir = Programs.NewTempDir();

        public GatewayRadioAudioTests(InProcessGateway gateway)
        {
            server = gateway.Server;
            // Each test gets a new instance, so the audio folder, input file and board log all
            // point into a fresh folder. The input file starts at "0", which is COR down in these
            // tests.
            Environment.SetEnvironmentVariable("TURBOVUI_AUDIO_DIR", dir);
            Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", Path.Combine(dir, "input"));
            Environment.SetEnvironmentVariable("WDINTERFACE_LOG", Path.Combine(dir, "wd.log"));
            File.WriteAllText(Path.Combine(dir, "input"), "0");
            // The analog settings are process-wide, so they are set before any test starts the
            // radio.
            var settings = GlobalServerSettings.ServerSettings.Analog4Wire;
            settings.RxActiveState = IOActiveState.Low;
            settings.EnableVOX = false;
            settings.TransmitInterrupt = false;
        }

        public void Dispose()
        {
            // Restores the timeout that TransmitTimeoutEndsTheCall lowers, because the settings
            // outlive this instance.
            GlobalServerSettings.ServerSettings.TransmitTimeout = 180;
            foreach (var name in new[] { "TURBOVUI_AUDIO_DIR", "WDINTERFACE_INPUT", "WDINTERFACE_LOG" })
                Environment.SetEnvironmentVariable(name, null);
        }

        /// <summary>
        /// PTT state as Analog4WireTests reads it from this test's folder.
        /// </summary>
        bool Ptt() { return Analog4WireTests.Ptt(dir); }

        [Fact]
        public void ClientAudioKeysAndPlaysOnTheRadioAndCapturedAudioReachesTheClient()
        {
            // The same tone is what the client sends and what the radio captures, so both
            // directions are checked against Call.Tone.
            using (var wav = new WaveFileWriter(Path.Combine(dir, "capture.wav"), new WaveFormat(11025, 16, 1)))
                wav.WriteSamples(Call.Tone, 0, Call.Tone.Length);
            server.StartRadio(RadioConnectionType.Analog4Wire);
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-t");
                var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 1 };
                Assert.True(Call.Request(client, aid).success, "not keyed");
                // A granted request alone keys PTT, before any audio is sent, and the end message
                // must drop it again.
                Assert.True(Ptt(), "no PTT");
                Call.Stream(client, aid);
                Assert.True(Net.WaitFor(() => !Ptt(), 5000), "PTT still keyed");
                string played = null;
                // Waits until the file holds the 12,800 sample bytes plus 46 bytes allowed for the
                // header.
                Assert.True(Net.WaitFor(() => (played = Directory.GetFiles(dir, "playback-*.wav").FirstOrDefault()) != null && new FileInfo(played).Length >= 46 + Call.Tone.Length * 2, 5000), "not played");
                // The samples after the WAV header's data chunk id and size.
                byte[] file = File.ReadAllBytes(played);
                // Searches the first 100 bytes for the "data" chunk id. The 4-byte id and 4-byte
                // size come before the samples, hence the + 8.
                int data = Enumerable.Range(0, 100).First(i => System.Text.Encoding.ASCII.GetString(file, i, 4) == "data") + 8;
                Assert.True(AudioTests.Correlation(Call.Tone, AudioTests.Samples(file.Skip(data).Take(Call.Tone.Length * 2).ToArray())) > 0.99);

                // COR raised: the capture is a stream to the client until COR drops.
                File.WriteAllText(Path.Combine(dir, "input"), "1");
                var begin = client.Wait<AudioStreamBeginMsg>(10000);
                Assert.NotNull(begin);
                // COR stays raised until the client holds a full tone's worth of data, 12,800
                // bytes, for this stream.
                Assert.True(Net.WaitFor(() => client.Received().OfType<AudioStreamDataMsg>().Where(m => begin.aid.Equals(m.aid)).Sum(m => m.data.Length) >= Call.Tone.Length * 2, 10000));
                File.WriteAllText(Path.Combine(dir, "input"), "0");
                byte[] received = Call.Received(client, begin.aid);
                // The received audio can be longer than the tone, so only its first 6,400 samples
                // are scored.
                Assert.True(AudioTests.Correlation(Call.Tone, AudioTests.Samples(received).Take(Call.Tone.Length).ToArray()) > 0.9);
                // The receive is also reported to the client as a call status in the monitor
                // direction.
                Assert.NotNull(client.Wait<CallStatusChangeMsg>(m => m.dir == CALL_DIRECTION.CD_MONITOR));
            }
        }

        [Fact]
        public void ClientCallAudioReachesTheOtherClientsRawOrGsm()
        {
            server.StartRadio(RadioConnectionType.Analog4Wire);
            using (var sender = new GatewaySession())
            using (var raw = new GatewaySession())
            using (var gsm = new GatewaySession())
            {
                sender.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-s");
                raw.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-p");
                // This client asks for GSM 6.10, and the other two get raw PCM.
                gsm.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-g", AudioFormatCompression.MSGSM610);

                // Data of a stream that never began is dropped.
                var stray = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 99 };
                sender.Connection.SendObject(new AudioStreamDataMsg(stray, 0, new byte[640]));

                var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 7 };
                var reply = Call.Request(sender, aid);
                Assert.True(reply.success);
                // The grant reports 11,025 Hz, which matches the format in the begin message
                // Stream sends.
                Assert.Equal(11025, reply.sampleRate);
                Call.Stream(sender, aid);

                // The raw client gets the sender's bytes unchanged.
                Assert.Equal(AudioTests.Bytes(Call.Tone), Call.Received(raw, aid));
                Assert.Equal(AudioFormatCompression.MSGSM610, gsm.Wait<AudioStreamBeginMsg>(m => aid.Equals(m.aid)).audioFormat.compression);
                byte[] coded = Call.Received(gsm, aid);
                // 6,400 samples encode to 20 blocks of ACM.BlockBytes each.
                Assert.Equal(20 * ACM.BlockBytes, coded.Length);
                // 16-bit mono PCM at 11,025 Hz: 2-byte blocks and 22,050 bytes a second. The GSM
                // side is whatever format ACM suggests for this PCM.
                var pcm = new ACM_Native.WaveFormatEx { wFormatTag = ACM_Native.WAVE_FORMAT_PCM, nChannels = 1, nSamplesPerSec = 11025, wBitsPerSample = 16, nBlockAlign = 2, nAvgBytesPerSec = 22050 };
                using (var decoder = new ACMConvertStream(ACM.FormatSuggest(pcm, (ushort)ACM_Native.WAVE_FORMAT_GSM610), pcm))
                    Assert.True(AudioTests.Correlation(Call.Tone, AudioTests.Samples(decoder.ConvertData(coded))) > 0.9);
                // Checked only after the whole call was received, by which time the stray packet,
                // sent earlier on the same connection, would have been relayed.
                Assert.DoesNotContain(raw.Received(), m => m is AudioStreamDataMsg && stray.Equals(((AudioStreamDataMsg)m).aid));
            }
        }

        /// <summary>
        /// A call is its client's: another's end or data for it changes nothing; a refused request
        /// keeps no call; the radio dekeys when the last call ends.
        /// </summary>
        [Fact]
        public void CallsBelongToTheirClientsAndTheLastEndDekeys()
        {
            string input = Path.Combine(dir, "input");
            server.StartRadio(RadioConnectionType.Analog4Wire);
            using (var s = new GatewaySession())
            using (var r = new GatewaySession())
            {
                s.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-s");
                r.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-r");
                // COR up: r is refused.
                File.WriteAllText(input, "1");
                Assert.True(Analog4WireTests.WaitDirection(TurboVUi_Gateway_Server.iRadioProxy, RadioCallDirection.Rx));
                // While the radio receives, a call request is refused.
                Assert.False(Call.Request(r, new AudioID { SourceMAC = "00005E005302", SourceStreamId = 1 }).success);
                File.WriteAllText(input, "0");
                Assert.True(Analog4WireTests.WaitDirection(TurboVUi_Gateway_Server.iRadioProxy, RadioCallDirection.None));

                var sAid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 1 };
                Assert.True(Call.Request(s, sAid).success);
                s.Connection.SendObject(new AudioStreamBeginMsg(sAid, new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE), default(AudioStreamType), User.CreateUnknownId(), User.CreateUnknownId(), 0, 0));
                // Waiting until r sees the begin makes sure s's call exists before r tries to send
                // data for it or end it.
                Assert.NotNull(r.Wait<AudioStreamBeginMsg>(m => sAid.Equals(m.aid)));
                r.Connection.SendObject(new AudioStreamDataMsg(sAid, 0, new byte[640]));
                r.Connection.SendObject(new AudioStreamEndMsg(sAid));
                // r's own call, granted once r's messages before it were handled.
                var rAid = new AudioID { SourceMAC = "00005E005302", SourceStreamId = 2 };
                // The grant comes after r's earlier messages were handled, so the check below for
                // relayed data or an end of s's call is final.
                Assert.True(Call.Request(r, rAid).success);
                Assert.True(Ptt());
                Assert.DoesNotContain(r.Received(), m => m is AudioStreamDataMsg && sAid.Equals(((AudioStreamDataMsg)m).aid) || m is AudioStreamEndMsg && sAid.Equals(((AudioStreamEndMsg)m).aid));

                // s ends: r's call keeps the radio keyed; r ends: it dekeys.
                s.Connection.SendObject(new AudioStreamEndMsg(sAid));
                // The end is relayed once it comes from s, the call's owner.
                Assert.NotNull(r.Wait<AudioStreamEndMsg>(m => sAid.Equals(m.aid)));
                Assert.True(Ptt());
                r.Connection.SendObject(new AudioStreamEndMsg(rAid));
                Assert.True(Net.WaitFor(() => !Ptt(), 5000), "PTT still keyed");
            }
        }

        [Fact]
        public void TransmitTimeoutEndsTheCall()
        {
            // Lowered so that the timeout ends the call within the 5 s wait. Dispose restores 180.
            GlobalServerSettings.ServerSettings.TransmitTimeout = 1;
            server.StartRadio(RadioConnectionType.Analog4Wire);
            using (var client = new GatewaySession())
            {
                client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-u");
                var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 2 };
                Assert.True(Call.Request(client, aid).success);
                Assert.True(Ptt());
                // No end message is sent, so only the timeout can drop PTT.
                Assert.True(Net.WaitFor(() => !Ptt(), 5000), "not ended");
            }
        }
    }
}

namespace Tests
{
    /// <summary>
    /// A gateway in an application domain of its own, so that its statics (the radio among them)
    /// are not the other gateway's: its analog radio and persistent patch started past the
    /// licence check.
    /// </summary>
    public sealed class DomainGateway : MarshalByRefObject
    {
        /// <summary>
        /// Created inside the new domain, so this server and the settings it uses belong to that
        /// domain.
        /// </summary>
        readonly TurboVUi_Gateway_Server server = new TurboVUi_Gateway_Server();

        public static DomainGateway Create()
        {
            // Uses this domain's setup, so assemblies and configuration load from the same place.
            var domain = AppDomain.CreateDomain("gateway", null, AppDomain.CurrentDomain.SetupInformation);
            // As a MarshalByRefObject, the instance stays in the new domain, and this domain gets
            // a proxy whose calls run there.
            return (DomainGateway)domain.CreateInstanceAndUnwrap(typeof(DomainGateway).Assembly.FullName, typeof(DomainGateway).FullName);
        }

        public void Start(string adapter, string patchTo)
        {
            // These are the new domain's own process-wide settings, separate from the test
            // domain's.
            var s = GlobalServerSettings.ServerSettings;
            s.NetworkAdapter = adapter;
            s.Analog4Wire.RxActiveState = IOActiveState.Low;
            s.Analog4Wire.EnableVOX = false;
            s.PatchConnections = new[] { patchTo };
            server.Start();
            server.StartRadio(RadioConnectionType.Analog4Wire);
            server.StartPersistentPatch();
        }

        public void Stop()
        {
            server.StartRadio(RadioConnectionType.None);
            server.Stop();
        }
    }

    public class GatewayPatchTests
    {
        /// <summary>
        /// Gateway A (in a domain of its own, patched to B) and gateway B (in this process), each
        /// with its analog radio on the board stand-in, in a network namespace of its own with its
        /// own adapter.
        /// </summary>
        [Fact]
        public void PatchCarriesACallToTheOtherGatewaysClients()
        {
            string dir = Programs.NewTempDir();
            // Environment variables are per process, so the radios of both domains use the same
            // input and log files.
            Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", Path.Combine(dir, "input"));
            Environment.SetEnvironmentVariable("WDINTERFACE_LOG", Path.Combine(dir, "wd.log"));
            File.WriteAllText(Path.Combine(dir, "input"), "0");
            // Saved for restoring at the end, because B is started with this domain's adapter set
            // to vb.
            string adapter = GlobalServerSettings.ServerSettings.NetworkAdapter;
            var b = new TurboVUi_Gateway_Server();
            var a = DomainGateway.Create();
            using (var nsA = new Netns("tvpa"))
            using (var nsB = new Netns("tvpb"))
            {
                Netns.Link(nsA, "10.78.0.1", nsB, "10.78.0.2");
                GlobalServerSettings.ServerSettings.NetworkAdapter = "vb";
                // B's sockets open in nsB. A's gateway, its patch included, is started from nsA.
                nsB.Run(() => { b.Start(); return 0; });
                try
                {
                    GlobalServerSettings.ServerSettings.Analog4Wire.RxActiveState = IOActiveState.Low;
                    GlobalServerSettings.ServerSettings.Analog4Wire.EnableVOX = false;
                    b.StartRadio(RadioConnectionType.Analog4Wire);
                    // The console is created in nsB so it can reach B.
                    using (var atB = nsB.Run(() => new GatewaySession()))
                    {
                        atB.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-b");
                        nsA.Run(() => { a.Start("va", "10.78.0.2"); return 0; });
                        try
                        {
                            // A's patch logs in to B.
                            Assert.True(Net.WaitFor(() => b.Listener.GetLoggedInUserCount() == 2, 15000), "no patch login");
                            // Created in nsB, this session reaches A across the link at 10.78.0.1.
                            using (var atA = nsB.Run(() => new GatewaySession(IPAddress.Parse("10.78.0.1"))))
                            {
                                atA.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-a");
                                var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 3 };
                                Assert.True(Call.Request(atA, aid).success);
                                // B grants the patched call, and its clients get it.
                                Call.Stream(atA, aid, 200);
                                // Data is collected under the begin's AudioID, which need not be
                                // the one sent to A.
                                var begin = atB.Wait<AudioStreamBeginMsg>(10000);
                                Assert.NotNull(begin);
                                byte[] received = Call.Received(atB, begin.aid);
                                byte[] tone = AudioTests.Bytes(Call.Tone);
                                // At least three of the five packets (3 × 2,560 bytes) must
                                // arrive. What arrives must be exactly the end of the tone, so
                                // packets may be missing only at the start.
                                Assert.True(received.Length >= 3 * 2560, "received " + received.Length);
                                Assert.Equal(tone.Skip(tone.Length - received.Length), received);
                            }
                        }
                        finally
                        {
                            // A stops before B, even when an assertion fails.
                            a.Stop();
                        }
                    }
                }
                finally
                {
                    // Stops B, restores the adapter and clears the variables even after a failed
                    // assertion. The namespaces are removed as the using blocks close.
                    b.Stop();
                    GlobalServerSettings.ServerSettings.NetworkAdapter = adapter;
                    Environment.SetEnvironmentVariable("WDINTERFACE_INPUT", null);
                    Environment.SetEnvironmentVariable("WDINTERFACE_LOG", null);
                }
            }
        }
    }
}
