// Stand-in for a Calviria mobile radio on its USB network (a device): it answers HRNP sessions
// on its RCP port with 008's own serializers and the RCP, text, registration and information
// messages from its own zones, channel, scan, emergency and power state and the call it was
// keyed for; radios registering and texts arrive from it on the gateway's registration and text
// ports, as plain service frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Calviria;
using Calviria.Mobile;
using Calviria.Services;
using Calviria.Services.RadioControl;
using Calviria.Services.RadioRegistration;
using Calviria.Services.TextMessaging;

namespace CalviriaStandIn
{
    public class CalviriaMobileStandIn : IDisposable
    {
        /// <summary>The channel aliases of each zone; zones and channels count from 1.</summary>
        public readonly List<string[]> Zones = new List<string[]> { new[] { "CH 1", "CH 2" }, new[] { "CH 3" } };
        public ushort Zone = 1, Channel = 1;
        public bool Scan, Emergency, HighPower = true;
        public int Reboots;
        public CallRequest Keyed;
        public string Model = "MD785", SerialNumber = "SN0002", Firmware = "A.1.2.3";
        public readonly HashSet<uint> Registered = new HashSet<uint>();
        public readonly List<string> Texts = new List<string>();
        public readonly List<uint> TextAcks = new List<uint>();
        public event Action<string> Log = Console.WriteLine;

        private readonly IPAddress address;
        private readonly uint radioId;
        private readonly byte caiNetwork;
        private readonly int rrsPort, tmsPort;
        private readonly UdpClient rcp, frames;
        private readonly HRNPPacketSerializer serializer = new HRNPPacketSerializer();
        private readonly CalviriaServiceLayerSerializer serviceSerializer = new CalviriaServiceLayerSerializer();
        private IPEndPoint gateway;
        private ushort packetNumber;
        private int lastData = -1;
        private uint textSequence;

        public CalviriaMobileStandIn(uint radioId, byte caiNetwork, int rcpPort, int rrsPort, int tmsPort)
        {
            this.radioId = radioId;
            this.caiNetwork = caiNetwork;
            this.rrsPort = rrsPort;
            this.tmsPort = tmsPort;
            address = CalviriaUtil.RadioIdToIp(radioId, caiNetwork);
            rcp = new UdpClient(new IPEndPoint(address, rcpPort));
            frames = new UdpClient(new IPEndPoint(address, 0));
            new Thread(Receive) { IsBackground = true }.Start();
        }

        public bool SessionOpen { get { return gateway != null; } }

        private void Receive()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] data;
                try { data = rcp.Receive(ref from); }
                catch (Exception) { return; }
                try
                {
                    object payload;
                    var header = serializer.Unserialize(data, out payload);
                    Handle(header, payload, from);
                }
                catch (Exception ex)
                {
                    Log("HRNP: " + ex.Message);
                }
            }
        }

        private void Handle(HRNPHeader header, object payload, IPEndPoint from)
        {
            switch (header.OpCode)
            {
                case HRNPOpCode.Connect:
                    gateway = from;
                    lastData = -1;
                    Send(HRNPOpCode.Accept, header.PacketNumber, null);
                    break;
                case HRNPOpCode.Close:
                    Send(HRNPOpCode.CloseAck, header.PacketNumber, null);
                    gateway = null;
                    Reboots++;
                    Log("rebooted");
                    break;
                case HRNPOpCode.Data:
                    if (gateway == null)
                        return;
                    Send(HRNPOpCode.DataAck, header.PacketNumber, null);
                    if (header.PacketNumber == lastData || payload == null)
                        return;
                    lastData = header.PacketNumber;
                    foreach (var answer in Answer(payload))
                        Send(answer);
                    break;
            }
        }

        private void Send(HRNPOpCode opCode, ushort number, object payload)
        {
            var to = gateway;
            if (to == null)
                return;
            var data = serializer.Serialize(0, opCode, HRNPHeader.ExpectedDestID, number, payload);
            rcp.Send(data, data.Length, to);
        }

        private void Send(object payload)
        {
            // Text acks go out from a timer, alongside the answers.
            lock (rcp)
                Send(HRNPOpCode.Data, packetNumber++, payload);
        }

        private string Alias(ushort zone, ushort channel)
        {
            return zone >= 1 && zone <= Zones.Count && channel >= 1 && channel <= Zones[zone - 1].Length ? Zones[zone - 1][channel - 1] : null;
        }

        /// <summary>
        /// The radio's answers to one message from the gateway, from its own state.
        /// </summary>
        private IEnumerable<object> Answer(object message)
        {
            var alias = message as ChannelAliasRequest;
            var zoneChannel = message as ZoneAndChannelOperationRequest;
            var function = message as FunctionEnableDisable;
            var button = message as ButtonAndKeyboardOperationRequest;
            var info = message as RadioMessageQueryRequest;
            var text = message as PrivateMessageTransmission;
            var ack = RadioAnswers.RemoteControl(message, Registered);
            if (ack != null)
                yield return ack;
            else if (alias != null)
                yield return new ChannelAliasReply(Alias(alias.ZoneNumber, alias.ChannelNumber) != null, alias.ZoneNumber, alias.ChannelNumber, Alias(alias.ZoneNumber, alias.ChannelNumber) ?? "");
            else if (zoneChannel != null)
            {
                bool known = zoneChannel.ZoneChannelOperation == ZoneAndChannelOperationRequest.Operation.Read || Alias(zoneChannel.Zone, zoneChannel.Channel) != null;
                if (known && zoneChannel.ZoneChannelOperation == ZoneAndChannelOperationRequest.Operation.Set)
                {
                    Zone = zoneChannel.Zone;
                    Channel = zoneChannel.Channel;
                }
                yield return new ZoneAndChannelOperationReply(known ? ZoneAndChannelOperationReply.Result.Success : ZoneAndChannelOperationReply.Result.Failure, Zone, Channel);
            }
            else if (message is RadioStatusConfigRequest)
                yield return new RadioStatusConfigReply(true);
            else if (message is BroadcastStatusConfigRequest)
                yield return new BroadcastStatusConfigReply(true);
            else if (message is AnalogBroadcastStatusConfigRequest)
                yield return new AnalogBroadcastStatusConfigReply(true);
            else if (info != null)
                yield return RadioAnswers.Identity(info, Model, SerialNumber, Firmware);
            else if (function != null)
            {
                if (function.Target == FunctionEnableDisable.FuncTarget.Scan)
                    Scan = function.Enable;
                else
                    Emergency = function.Enable;
                yield return new FunctionEnableDisableReply(true, function.Target);
            }
            else if (message is CallRequest)
            {
                Keyed = (CallRequest)message;
                yield return new CallReply(true);
            }
            else if (button != null)
            {
                bool press = button.Operation == ButtonAndKeyboardOperationRequest.ButtonOperation.Press;
                if (button.TargetButton == ButtonAndKeyboardOperationRequest.Button.PowerLevelUp && press)
                    HighPower = !HighPower;
                yield return new ButtonAndKeyboardOperationReply(true, button.TargetButton, button.Operation);
                if (button.TargetButton == ButtonAndKeyboardOperationRequest.Button.PTT)
                {
                    var call = Keyed ?? new CallRequest(CallType.Group, 1);
                    yield return new BroadcastTxStatus(press ? BroadcastTxStatus.Process.VoiceTx : BroadcastTxStatus.Process.CallEnd, call.CallType, call.TargetId, radioId);
                    if (!press)
                        Keyed = null;
                }
            }
            else if (text != null)
                RadioAnswers.DeliverText(text, Texts, Registered, Send);
            else if (message is GroupMessageTransmission)
                lock (Texts) Texts.Add("group " + ((GroupMessageTransmission)message).GroupId + ": " + ((GroupMessageTransmission)message).TextMessage);
            else if (message is PrivateMessageAck)
                lock (TextAcks) TextAcks.Add(((PrivateMessageAck)message).SequenceId);
        }


        /// <summary>A plain service frame to one of the gateway's receive-only ports.</summary>
        private void SendFrame(int port, object payload)
        {
            var to = gateway;
            if (to == null)
                return;
            var data = serviceSerializer.Serialize(payload);
            frames.Send(data, data.Length, new IPEndPoint(to.Address, port));
        }

        /// <summary>A radio registers through this one.</summary>
        public void Register(uint id)
        {
            lock (Registered) Registered.Add(id);
            SendFrame(rrsPort, new RadioOnlineRegistrationRequest(CalviriaUtil.RadioIdToIp(id, caiNetwork)));
        }

        /// <summary>A radio sends a text to this one.</summary>
        public void Text(uint source, string text)
        {
            SendFrame(tmsPort, new PrivateMessageTransmission(++textSequence, address, CalviriaUtil.RadioIdToIp(source, caiNetwork), text));
        }

        public void Dispose()
        {
            rcp.Close();
            frames.Close();
        }
    }
}
