/*
 * Drives the in-process gateway shared by the class fixture through its recorder feed and its
 * MultiSpeak push, each time with a receiver on loopback. The RTP test points the feed at three
 * destinations, keys an analog radio and streams a tone from a logged-in console. It then checks
 * what each recorder gets: L16 packets are byte-swapped and compared exactly, GSM packets are
 * decoded with libgsm and compared by correlation, and the header extension is read back as
 * protobuf. The GIS test serves one HTTP request, checks the SOAP AVL notification in it and
 * answers it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RTPProtocol;
using RTPProtocol.Protobuf;
using TurboVUi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence options started past their checks on the in-process gateway: the RTP feed to
    /// a recorder on loopback, the MultiSpeak push to a GIS server on loopback.
    /// </summary>
    public class RecorderFeedTests : IClassFixture<InProcessGateway>
    {
        /// <summary>
        /// This is the fixture's server instance, shared by every test in the class, so global
        /// settings changed in one test remain for the next.
        /// </summary>
        readonly TurboVUi_Gateway_Server server;

        public RecorderFeedTests(InProcessGateway gateway) { server = gateway.Server; }

        static List<RTPPacket> Receive(UdpClient recorder, int count)
        {
            var packets = new List<RTPPacket>();
            // Each receive waits up to 5 s. A missing packet throws SocketException and fails the
            // test instead of hanging it.
            recorder.Client.ReceiveTimeout = 5000;
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (packets.Count < count)
                packets.Add(new RTPSerializer().Unserialize(recorder.Receive(ref from)));
            return packets;
        }

        [Fact]
        public void ACallGoesToEachRecorderInItsEncodingWithItsUsersAndGateway()
        {
            using (var gsmRecorder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var l16Recorder = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The middle entry holds no address. The asserts below need the other two
                // recorders served regardless.
                GlobalServerSettings.ServerSettings.RTPSettings.Desintations = new[]
                {
                    new RTPDesintationFileSettings("127.0.0.1:" + ((IPEndPoint)gsmRecorder.Client.LocalEndPoint).Port, RTPEncodingType.GSM),
                    new RTPDesintationFileSettings("no-address", RTPEncodingType.GSM),
                    new RTPDesintationFileSettings("127.0.0.1:" + ((IPEndPoint)l16Recorder.Client.LocalEndPoint).Port, RTPEncodingType.CT_16HI),
                };
                server.StartRecorderFeed();
                // A radio that keys for the call: analog, its COR line (the board stand-in's, 0) idle.
                GlobalServerSettings.ServerSettings.Analog4Wire.RxActiveState = IOActiveState.Low;
                GlobalServerSettings.ServerSettings.Analog4Wire.EnableVOX = false;
                server.StartRadio(RadioConnectionType.Analog4Wire);
                using (var client = new GatewaySession())
                {
                    client.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-r");
                    var aid = new AudioID { SourceMAC = "00005E005301", SourceStreamId = 9 };
                    // The console requests a call on this stream id, then streams Call.Tone on it.
                    Assert.True(Call.Request(client, aid).success);
                    Call.Stream(client, aid);

                    // 16-bit: the samples as sent, big-endian; sequence and timestamp advance.
                    var l16 = Receive(l16Recorder, 5);
                    // 11 is the static RTP payload type for 16-bit linear mono audio.
                    Assert.All(l16, p => Assert.Equal(11, p.Header.PayloadType));
                    // Swap turns the big-endian payloads back into little-endian bytes so they can
                    // equal the tone as sent.
                    Assert.Equal(AudioTests.Bytes(Call.Tone), l16.SelectMany(p => Swap(p.Audio)).ToArray());
                    // Sequence numbers must rise by one per packet, and the first two timestamps
                    // must differ by 1280.
                    Assert.Equal(Enumerable.Range(0, 5).Select(i => (ushort)(l16[0].Header.SequenceNumber + i)), l16.Select(p => p.Header.SequenceNumber));
                    Assert.Equal(1280u, l16[1].Header.Timestamp - l16[0].Header.Timestamp);

                    // GSM: the frames decode to the call's audio at 8 kHz; the header names the users.
                    var gsm = Receive(gsmRecorder, 5);
                    Assert.All(gsm, p => Assert.Equal(3, p.Header.PayloadType));
                    IntPtr decoder = RTPTests.gsm_create();
                    var decoded = new List<short>();
                    // A GSM payload can hold several 33-byte frames. The split keeps whole frames
                    // only, dropping any trailing bytes.
                    foreach (var frame in gsm.SelectMany(p => Enumerable.Range(0, p.Audio.Length / 33).Select(i => p.Audio.Skip(i * 33).Take(33).ToArray())))
                    {
                        var samples = new short[160];
                        RTPTests.gsm_decode(decoder, frame, samples);
                        decoded.AddRange(samples);
                    }
                    // The reference is the tone downsampled from 11025 Hz to 8 kHz, the rate GSM
                    // frames decode at.
                    var reference = AudioTests.Samples(new PCMConverter(new PCMFormat(11025, 16, 1), new PCMFormat(8000, 16, 1)).Downsample(AudioTests.Bytes(Call.Tone)));
                    int n = Math.Min(reference.Length, decoded.Count);
                    // n is the shorter of the two lengths. The first 160 samples, one frame, are
                    // skipped, and the correlation must exceed 0.8.
                    Assert.True(AudioTests.Correlation(reference.Skip(160).Take(n - 160).ToArray(), decoded.Skip(160).Take(n - 160).ToArray()) > 0.8);
                    var map = new TypeMap();
                    map.AddType(typeof(TrboRTPHeaderExtension), 1);
                    // Only the first GSM packet's extension is read, using the same id 1 mapping
                    // as in RTPTests.
                    var header = (TrboRTPHeaderExtension)new ProtobufSerializer(map).Deserialize(new MemoryStream(gsm[0].Extension.Data)).Single();
                    Assert.Equal(HeaderExtUser.UserType.PC, header.TransmittingUser.TypeOfUser);
                    Assert.Equal("admin", header.TransmittingUser.Name);
                    Assert.Equal(GlobalServerSettings.ServerSettings.GatewayName, header.GatewayInfo.GatewayName);
                }
            }
        }

        static IEnumerable<byte> Swap(byte[] pcm)
        {
            // Swaps each byte pair. With an odd length the last byte is dropped, so {1, 2, 3}
            // gives {2, 1}.
            for (int i = 0; i + 1 < pcm.Length; i += 2)
            {
                yield return pcm[i + 1];
                yield return pcm[i];
            }
        }

        [Fact]
        public void ARadioPositionIsPushedToTheGisServer()
        {
            var gis = new HttpListener();
            int port = Net.FreeTcpPort();
            // HttpListener prefixes must end with a slash. The same URL goes into the MultiSpeak
            // settings.
            gis.Prefixes.Add("http://127.0.0.1:" + port + "/gis/");
            gis.Start();
            try
            {
                var s = GlobalServerSettings.ServerSettings;
                s.MultiSpeak.Url = "http://127.0.0.1:" + port + "/gis/";
                s.MultiSpeak.UserID = "gateway";
                server.StartMultiSpeakPush();
                var alias = new RadioAlias { mototrboId = 101, name = "Truck 1" };
                // The alias gives radio 101 the name Truck 1, which the pushed notification must
                // carry.
                TurboVUi_Gateway_Server.radioAliasManager.AddRadioAlias(alias, false);
                // Marking the named radio online with a position is the change the push must
                // report; the latitude and longitude are checked below.
                server.UserAvailabilityManager.ChangeUserStatus(TurboVUi_Gateway_Server.radioAliasManager.GetRadioName(
                    User.CreateRadioId(mototrbo_lib.XCMP.XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 101, "")), USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE, 39.1f, -84.5f, 20f);

                var request = gis.BeginGetContext(null, null);
                // One request is awaited for up to 15 s, and if none comes the test fails with the
                // message "no push".
                Assert.True(request.AsyncWaitHandle.WaitOne(15000), "no push");
                var context = gis.EndGetContext(request);
                string soap = new StreamReader(context.Request.InputStream).ReadToEnd();
                Assert.Contains("AVLChangedNotification", context.Request.Headers["SOAPAction"]);
                Assert.Contains("UserID=\"gateway\"", soap);
                Assert.Contains("<AVLID>101</AVLID>", soap);
                Assert.Contains("<name>Truck 1</name>", soap);
                Assert.Contains("<latitude>39.1</latitude>", soap);
                Assert.Contains("<longitude>-84.5</longitude>", soap);
                // The listener replies with an empty AVLChangedNotificationResponse envelope and
                // closes the response, which ends the exchange for the sender.
                byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<AVLChangedNotificationResponse xmlns=\"http://www.multispeak.org/Version_3.0\"/></soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            finally
            {
                // Stopping the listener frees the port whether the asserts passed or not.
                gis.Stop();
            }
        }
    }
}
