using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using FileLogLib;
using RTPProtocol;
using RTPProtocol.Codec;
using SpriteBox;
using Shared.GlobalAudioSettings;
using TurboVUi.MultiSpeak;
using TurboVUi.RTP;

namespace TurboVUi
{
    /// <summary>
    /// The voice recorder feed and the MultiSpeak GPS push (licence options): every call's audio,
    /// the radio's and the clients', as RTP to each destination of the settings; every radio
    /// position to the GIS server.
    /// </summary>
    public partial class TurboVUi_Gateway_Server
    {
        readonly List<TurboRTPClient> rtpClients = new List<TurboRTPClient>();

        /// <summary>
        /// A client per destination "ip:port" (a multicast address gets the multicast socket), in
        /// the destination's encoding; a destination that does not parse is logged and skipped.
        /// </summary>
        internal void StartRecorderFeed()
        {
            var format = new PCMFormat(AudioSettings.SamplesPerSecond, AudioSettings.BitsPerSample, 1);
            foreach (var destination in GlobalServerSettings.ServerSettings.RTPSettings.Desintations)
            {
                try
                {
                    int colon = destination.ipAndPort.LastIndexOf(':');
                    var endpoint = new IPEndPoint(IPAddress.Parse(destination.ipAndPort.Substring(0, colon)), int.Parse(destination.ipAndPort.Substring(colon + 1)));
                    byte first = endpoint.Address.GetAddressBytes()[0];
                    ISocket socket = first >= 224 && first <= 239 ? (ISocket)new MulticastSocket(endpoint) : new UDPSocket(endpoint);
                    IRTPCodec codec = destination.encoding == RTPEncodingType.GSM ? (IRTPCodec)new GSMRTPCodec(format) : new L16RtpCodec(format);
                    lock (rtpClients)
                        rtpClients.Add(new TurboRTPClient(codec, UserAvailabilityManager, iRadioProxy.Functions, socket));
                }
                catch (Exception e)
                {
                    FileLog.Error("RTP destination \"" + destination.ipAndPort + "\" skipped: " + e.Message);
                }
            }
        }

        void SendToRecorder(byte[] pcm, User txUser, User rxUser, AudioID aid)
        {
            TurboRTPClient[] clients;
            lock (rtpClients)
                clients = rtpClients.ToArray();
            foreach (var client in clients)
            {
                try
                {
                    client.Send(pcm, txUser, rxUser, (uint)aid.GetHashCode());
                }
                catch (Exception e)
                {
                    FileLog.Error("RTP send: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Each position the availability manager takes goes, in order on a thread of its own, to
        /// the GIS server as an AVL location (the client's 2 s timeout); failures are logged.
        /// </summary>
        internal void StartMultiSpeakPush()
        {
            var s = GlobalServerSettings.ServerSettings.MultiSpeak;
            var gis = new GISClientFactory { Url = s.Url, UserId = s.UserID, Password = s.Password };
            var positions = new BlockingCollection<UserAvailabilityStructV2>();
            UserAvailabilityManager.OnUserStatusChange += status =>
            {
                if (status.latitude != 0 || status.longitude != 0)
                    positions.Add(status);
            };
            new Thread(() =>
            {
                foreach (var status in positions.GetConsumingEnumerable())
                {
                    try
                    {
                        var location = new AVLLocationFactory().Create((uint)status.user.id, status.user.name, status.lastUpdated, status.latitude, status.longitude);
                        gis.Create().AVLChangedNotification(new[] { location });
                    }
                    catch (Exception e)
                    {
                        FileLog.Error("MultiSpeak push: " + e.Message);
                    }
                }
            }) { IsBackground = true, Name = "MultiSpeak" }.Start();
        }

        SpriteServiceWithSimulation sprite;

        /// <summary>
        /// The Sprite telemetry box's service (simulated radios with TelemetryUseDemoData): each
        /// report makes its radio available, with its position when it has one.
        /// </summary>
        void StartSprite()
        {
            var s = GlobalServerSettings.ServerSettings;
            sprite = new SpriteServiceWithSimulation(new SpriteService(s.NordafenSpritePort)) { ShouldSimulate = s.TelemetryUseDemoData };
            // Raised on the simulation's timer thread, where an exception would end the program.
            sprite.OnReceivedSpriteUpdate += report => RunLogged(() =>
            {
                var user = ToUser(new RadioId(report.RadioID, RadioIdType.Private, RadioIdDisplayType.Dec));
                if (report.LatLng.HasValue)
                    UserAvailabilityManager.ChangeUserStatus(user, USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE, report.LatLng.Value.X, report.LatLng.Value.Y, (float)(report.SpeedKPH.GetValueOrDefault() / 1.609344));
                else
                    UserAvailabilityManager.ChangeUserStatus(user, USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE);
            });
            sprite.Start();
        }

        /// <summary>
        /// Windows: the motherboard's audio configuration, then the saved mixer state.
        /// </summary>
        static void ConfigureWindowsAudio()
        {
            try
            {
                ConfigByMotherboard.Config();
                new MixerState("MixerState.txt").LoadMixerState();
            }
            catch (Exception e)
            {
                FileLog.Error("Windows audio setup: " + e.Message);
            }
        }
    }
}
