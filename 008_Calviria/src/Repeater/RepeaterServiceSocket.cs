/*
 * Shares one UDP socket between two protocols. Incoming datagrams whose first two bytes pass
 * HSTRPHeader.IsMagicNumber are parsed as HSTRP packets and raised through PacketReceived.
 * Everything else goes to the RTP session, whose AudioReceived this class re-raises with itself as
 * sender. An outgoing HSTRP packet becomes one datagram, while a voice packet may serialize into
 * several RTP datagrams, each sent to the same endpoint. Both handlers are attached in the
 * constructor, and Dispose closes the socket.
 */
using System;
using System.Net;
using RTPProtocol;

namespace Calviria.Repeater
{
    public class RepeaterServiceSocket : ICalviriaRepeaterServiceSocket, IDisposable
    {
        public event ReceivedAudio AudioReceived;
        public event ReceivedHstrpPacket PacketReceived;

        readonly HSTRPPacketSerializer repeaterSerializer;
        readonly IUDPSocket socket;
        readonly CalviriaRTPSession rtpSerializer;

        public RepeaterServiceSocket(IUDPSocket socket)
        {
            if (socket == null)
                throw new ArgumentNullException("socket");

            this.socket = socket;
            this.rtpSerializer = new CalviriaRTPSession();
            this.repeaterSerializer = new HSTRPPacketSerializer();

            // The RTP session reports decoded audio only through this event, so it must be
            // subscribed for the Unserialize call in socket_DataReceived to reach any listener.
            rtpSerializer.AudioReceived += new Action<byte[], IPEndPoint>(this.rtpSerializer_AudioReceived);
            this.socket.DataReceived += new ReceivedUdpData(this.socket_DataReceived);
        }

        //Forwards along the received audio packets
        private void rtpSerializer_AudioReceived(byte[] data, IPEndPoint endpoint)
        {
            // With no subscribers the audio is dropped without error.
            if (AudioReceived != null)
            {
                AudioReceived(this, data, endpoint);
            }
        }

        public void SendAudioTo(VoicePacket voicePacket, IPEndPoint endpoint)
        {
            var audioPackets = rtpSerializer.Serialize(voicePacket);
            // Each serialized packet is sent as its own datagram, in the order the session
            // returned them.
            foreach (var soundpacket in audioPackets)
            {
                byte[] dataToSend = soundpacket.PacketData;
                socket.SendTo(dataToSend, 0, dataToSend.Length, endpoint);
            }
        }

        public void SendTo(HSTRPPacket packet, IPEndPoint endpoint)
        {
            byte[] dataToSend = repeaterSerializer.Serialize(packet);
            socket.SendTo(dataToSend, 0, dataToSend.Length, endpoint);
        }

        private void socket_DataReceived(byte[] data, IPEndPoint endpoint)
        {
            // The length guard keeps data[0] and data[1] in range; datagrams shorter than two
            // bytes, including empty ones, fall through to the RTP path.
            if (data.Length >= 2 && HSTRPHeader.IsMagicNumber(data[0], data[1]))
            {
                HSTRPPacket packet = repeaterSerializer.Unserialize(data);
                OnPacketReceived(packet, endpoint);
            }
            else
            {
                // This path raises nothing directly; any audio comes back through
                // rtpSerializer_AudioReceived.
                rtpSerializer.Unserialize(data, endpoint);
            }
        }

        protected void OnPacketReceived(HSTRPPacket packet, IPEndPoint endpoint)
        {
            if (PacketReceived != null)
            {
                PacketReceived(this, packet, endpoint);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only the socket is closed; event subscriptions on this object and the RTP session
            // stay attached.
            socket.Close();
        }

        #endregion
    }
}
