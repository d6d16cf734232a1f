// Stand-in for a Calviria repeater (a device): it plays the repeater's side of HSTRP on UDP with
// 008's own serializers. It opens one connection per service port of the gateway (connect with
// its repeater id and slot, heartbeat every 2 s, ack every data packet) and answers call
// control, text, location, registration and remote control from its own state: its zone,
// channel and alias, its model, serial number and firmware, the radios registered through it,
// and the call the gateway keyed. Voice goes both ways as RTP (G.711 mu-law). Each link sends
// from the gateway's port less 10000 (30001-30012 for slot 1), as a field repeater's ports are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Calviria;
using Calviria.Repeater;
using Calviria.Services.LocationProtocol;
using Calviria.Services.RadioControl;
using Calviria.Services.RadioRegistration;
using Calviria.Services.TextMessaging;
using g711audio;
using RTPProtocol;

namespace CalviriaStandIn
{
    /// <summary>
    /// A 250 ms timer and one background receive thread per link drive it. The timer sends a
    /// connect with the repeater id and slot once a second until a packet flagged as an ack marks
    /// the link connected, then heartbeats every 2 s, and clears Connected once nothing has been
    /// heard for the connection's timeout. Receive threads pass HSTRP datagrams to Handle, which
    /// acks each data packet but answers a sequence number equal to the last one only once, and
    /// pass any other datagram to the RTP voice decoder. The links dictionary is the lock for link
    /// state and for every HSTRP send.
    /// </summary>
    public class CalviriaRepeaterStandIn : IDisposable
    {
        private class Link
        {
            public ServiceType Service;
            public UdpClient Udp;
            public IPEndPoint Gateway;
            public ushort Sequence;
            public bool Connected;
            public DateTime LastHeard, LastSent;
            public int LastData = -1;
        }

        public string Alias = "CH 1";
        public ushort Zone = 1, Channel = 1;
        public string Model = "RD985", SerialNumber = "SN0001", Firmware = "1.0.2.3";
        public readonly HashSet<uint> Registered = new HashSet<uint>();
        public readonly List<string> Texts = new List<string>();
        public readonly List<uint> TextAcks = new List<uint>();
        /// <summary>Voice from the gateway, decoded to 8 kHz 16-bit PCM, and its calls that ended.</summary>
        public readonly MemoryStream Voice = new MemoryStream();
        public int CallsEnded;
        public CallRequest Keyed;
        public event Action<string> Log = Console.WriteLine;

        private readonly uint repeaterId;
        private readonly byte slot, caiNetwork;
        private readonly Dictionary<ServiceType, Link> links = new Dictionary<ServiceType, Link>();
        private readonly HSTRPPacketSerializer serializer = new HSTRPPacketSerializer();
        private readonly CalviriaRTPSession rtp = new CalviriaRTPSession();
        private readonly RTPSerializer rtpReader = new RTPSerializer();
        private readonly Timer timer;
        private uint textSequence;
        /// <summary>Rx status is broadcast once the gateway asks for it.</summary>
        private volatile bool rxStatus;

        public CalviriaRepeaterStandIn(IPAddress gateway, RepeaterNetworkInfo.SlotConfig ports, uint repeaterId, byte slot, byte caiNetwork)
        {
            this.repeaterId = repeaterId;
            this.slot = slot;
            this.caiNetwork = caiNetwork;
            Add(ServiceType.RRS, gateway, ports.RRS);
            Add(ServiceType.GPS, gateway, ports.GPS);
            Add(ServiceType.Telemetry, gateway, ports.Telemetry);
            Add(ServiceType.TMS, gateway, ports.TMS);
            Add(ServiceType.RadioControlProtocol, gateway, ports.CallControl);
            Add(ServiceType.Voice, gateway, ports.Voice);
            timer = new Timer(Tick, null, 0, 250);
        }

        public bool IsConnected
        {
            get { lock (links) foreach (var link in links.Values) if (!link.Connected) return false; return true; }
        }

        private void Add(ServiceType service, IPAddress gateway, ushort port)
        {
            var link = new Link { Service = service, Udp = new UdpClient(new IPEndPoint(gateway, port - 10000)), Gateway = new IPEndPoint(gateway, port) };
            links[service] = link;
            new Thread(() => Receive(link)) { IsBackground = true }.Start();
        }

        private void Tick(object state)
        {
            var now = DateTime.UtcNow;
            lock (links)
                foreach (var link in links.Values)
                {
                    if (link.Connected && now - link.LastHeard > CalviriaRepeaterServiceConnection.Timeout)
                        link.Connected = false;
                    if (now - link.LastSent < TimeSpan.FromSeconds(link.Connected ? 2 : 1))
                        continue;
                    var header = new HSTRPHeader(link.Connected ? HSTRPType.Heartbeat : HSTRPType.Connect, link.Sequence++);
                    if (!link.Connected)
                    {
                        header.Options[HSTRPHeaderOption.RepeaterId] = new[] { (byte)(repeaterId >> 24), (byte)(repeaterId >> 16), (byte)(repeaterId >> 8), (byte)repeaterId };
                        header.Options[HSTRPHeaderOption.SlotId] = new[] { slot };
                    }
                    SendRaw(link, serializer.Serialize(new HSTRPPacket(header, null)));
                }
        }

        private void SendRaw(Link link, byte[] data)
        {
            link.LastSent = DateTime.UtcNow;
            try { link.Udp.Send(data, data.Length, link.Gateway); }
            catch (SocketException) { }
        }

        private void Send(ServiceType service, object payload)
        {
            var link = links[service];
            lock (links)
                SendRaw(link, serializer.Serialize(new HSTRPPacket(new HSTRPHeader(HSTRPType.None, link.Sequence++), payload)));
        }

        private void Receive(Link link)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] data;
                try { data = link.Udp.Receive(ref from); }
                catch (Exception) { return; }
                try
                {
                    if (data.Length >= 2 && HSTRPHeader.IsMagicNumber(data[0], data[1]))
                        Handle(link, serializer.Unserialize(data));
                    else
                        HandleVoice(data);
                }
                catch (Exception ex)
                {
                    Log(link.Service + ": " + ex.Message);
                }
            }
        }

        private void Handle(Link link, HSTRPPacket packet)
        {
            var type = packet.Header.Type;
            lock (links)
            {
                link.LastHeard = DateTime.UtcNow;
                if ((type & HSTRPType.Reject) != 0)
                    Log(link.Service + ": connection rejected");
                else if ((type & HSTRPType.Ack) != 0 && !link.Connected)
                    Log(link.Service + ": connected");
                link.Connected = (type & (HSTRPType.Reject | HSTRPType.Close)) == 0 && (link.Connected || (type & HSTRPType.Ack) != 0);
                if (type != HSTRPType.None)
                    return;
                SendRaw(link, serializer.Serialize(new HSTRPPacket(new HSTRPHeader(HSTRPType.Ack, packet.Header.SequenceNumber), null)));
                if (packet.Header.SequenceNumber == link.LastData || packet.Payload == null)
                    return;
                link.LastData = packet.Header.SequenceNumber;
            }
            foreach (var answer in Answer(packet.Payload))
                Send(link.Service, answer);
        }

        /// <summary>
        /// The repeater's answers to one message from the gateway, from its own state.
        /// </summary>
        private IEnumerable<object> Answer(object message)
        {
            var button = message as ButtonAndKeyboardOperationRequest;
            var privateText = message as PrivateMessageTransmission;
            var groupText = message as GroupMessageTransmission;
            var location = message as StandardLocationImmediateRequest;
            var trigger = message as ConditionTriggeredReportingRequest;
            var zoneChannel = message as ZoneAndChannelOperationRequest;
            var info = message as RadioMessageQueryRequest;
            var ack = RadioAnswers.RemoteControl(message, Registered);
            if (ack != null)
                yield return ack;
            else if (message is BroadcastStatusConfigRequest config)
            {
                rxStatus = config.Configuration.Any(c => c.ShouldNotify && c.ConfigTarget == BroadcastStatusConfigRequest.BroadcastConfiguration.Target.BroadcastRxStatus);
                yield return new BroadcastStatusConfigReply(true);
            }
            else if (message is AnalogBroadcastStatusConfigRequest)
                yield return new AnalogBroadcastStatusConfigReply(true);
            else if (zoneChannel != null)
            {
                if (zoneChannel.ZoneChannelOperation == ZoneAndChannelOperationRequest.Operation.Set)
                {
                    Zone = zoneChannel.Zone;
                    Channel = zoneChannel.Channel;
                }
                yield return new ZoneAndChannelOperationReply(ZoneAndChannelOperationReply.Result.Success, Zone, Channel);
            }
            else if (message is ChannelAliasRequest)
                yield return new ChannelAliasReply(true, Zone, Channel, Alias);
            else if (message is RadioIdAndIpQuery)
                yield return new RadioIdAndIpReply(true, RadioIdAndIpQuery.Target.RadioIP, 0, CalviriaUtil.RadioIdToIp(repeaterId, caiNetwork));
            else if (info != null)
                yield return RadioAnswers.Identity(info, Model, SerialNumber, Firmware);
            else if (message is CallRequest)
            {
                Keyed = (CallRequest)message;
                yield return new CallReply(true);
            }
            else if (button != null)
            {
                yield return new ButtonAndKeyboardOperationReply(Keyed != null, button.TargetButton, button.Operation);
                if (Keyed != null)
                    yield return new RepeaterBroadcastTxStatus(RepeaterBroadcastTxStatus.Mode.SingleConectionMoe,
                        button.Operation == ButtonAndKeyboardOperationRequest.ButtonOperation.Press ? RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTTTx : RepeaterBroadcastTxStatus.RepeaterStatus.RepeaterRemotePTTTTxEnd,
                        RepeaterBroadcastTxStatus.ServiceTypeCode.Voice, Keyed.CallType, Keyed.TargetId, repeaterId);
            }
            else if (privateText != null)
                RadioAnswers.DeliverText(privateText, Texts, Registered, reply => Send(ServiceType.TMS, reply));
            else if (groupText != null)
            {
                lock (Texts) Texts.Add("group " + groupText.GroupId + ": " + groupText.TextMessage);
                yield return new GroupMessageAck(groupText.SequenceId, groupText.GroupId, TmsResultCode.OK);
            }
            else if (message is PrivateMessageAck)
                lock (TextAcks) TextAcks.Add(((PrivateMessageAck)message).SequenceId);
            else if (message is RadioOnlineStatusCheckRequest)
            {
                var ip = ((RadioOnlineStatusCheckRequest)message).RadioIp;
                yield return new RadioOnlineStatusCheckAnswer(ip, RadioAnswers.Result(CalviriaUtil.RadioIdFromIp(ip), Registered) == RCPResultCode.OK);
            }
            else if (location != null)
                yield return new StandardLocationImmediateReport(location.RequestId, location.RadioIp, GPSResultCode.OK, Position(0, 0));
            else if (trigger != null)
                yield return new ConditionTriggeredLocationReportReply(trigger.RequestId, trigger.RadioIp, GPSResultCode.OK);
        }


        private static GPSData Position(double lat, double lon)
        {
            return new GPSData { GPSAvailable = true, Date = new DateTime(2026, 12, 13, 12, 0, 0), Latitude = lat, Longitude = lon, Direction = GPSData.CardinalDir.North };
        }

        private void HandleVoice(byte[] data)
        {
            var packet = rtpReader.Unserialize(data);
            byte[] pcm;
            MuLawDecoder.MuLawDecode(packet.Audio, out pcm);
            lock (Voice)
            {
                Voice.Write(pcm, 0, pcm.Length);
                if (packet.Extension != null && packet.Extension.Data[1] == 1)
                    CallsEnded++;
            }
        }

        /// <summary>A radio of this repeater registers.</summary>
        public void Register(uint radioId)
        {
            lock (Registered) Registered.Add(radioId);
            Send(ServiceType.RRS, new RadioOnlineRegistrationRequest(CalviriaUtil.RadioIdToIp(radioId, caiNetwork)));
        }

        /// <summary>A radio talks to a group: 8 kHz 16-bit PCM, sent in real time.</summary>
        public void Call(uint source, uint group, byte[] pcm)
        {
            if (rxStatus)
                Send(ServiceType.RadioControlProtocol, new BroadcastRxStatus(BroadcastRxStatus.Process.VoiceRx, CallType.Group, group, source));
            var voice = links[ServiceType.Voice];
            foreach (var packet in rtp.Serialize(new VoicePacket(pcm, true, slot, group, CallType.Group)))
            {
                SendRaw(voice, packet.PacketData);
                Thread.Sleep(20);
            }
            if (rxStatus)
                Send(ServiceType.RadioControlProtocol, new BroadcastRxStatus(BroadcastRxStatus.Process.CallEnd, CallType.Group, group, source));
        }

        /// <summary>A radio sends a text to the gateway.</summary>
        public void Text(uint source, string text)
        {
            Send(ServiceType.TMS, new PrivateMessageTransmission(++textSequence, CalviriaUtil.RadioIdToIp(repeaterId, caiNetwork), CalviriaUtil.RadioIdToIp(source, caiNetwork), text));
        }

        /// <summary>A radio reports where it is.</summary>
        public void Gps(uint radioId, double lat, double lon)
        {
            Send(ServiceType.GPS, new TriggeredLocationReport(0, CalviriaUtil.RadioIdToIp(radioId, caiNetwork), GPSResultCode.OK, Position(lat, lon)));
        }

        public void Dispose()
        {
            timer.Dispose();
            foreach (var link in links.Values)
                link.Udp.Close();
        }
    }
}
