/*
 * Builds RTP packets that carry audio together with a header extension describing the sending
 * user, the receiving user and the gateway, then writes them to a socket. Send drives the whole
 * path: it builds the extension from both users, serializes it with the audio through the session
 * into a shared stream, copies the bytes out and hands them to the socket. Each user's location
 * comes from the availability manager, and the channel and zone come from the radio functions. All
 * constructor arguments are required.
 */
using System;

using RTPProtocol;
using RTPProtocol.Protobuf;
using Shared;

namespace TurboVUi.RTP
{
    public class TurboRTPClient : IDisposable
    {
        /// <summary>
        /// Serializer built from the supplied codec; it is the only user of the codec.
        /// </summary>
        private readonly TurboRTPSession session;
        private readonly UserAvailabilityManager availabilityManager;
        /// <summary>
        /// One stream is reused for every packet, so access to it is serialized in
        /// getRTPPacketBytes.
        /// </summary>
        private readonly LinkedListStream stream;
        private readonly IRadioFunctions radioFunctions;
        private readonly ISocket socket;

        public TurboRTPClient(IRTPCodec codec, UserAvailabilityManager availabilityManager, IRadioFunctions radioFunctions, ISocket socket)
        {
            if (codec == null)
                throw new ArgumentNullException("codec");
            if (availabilityManager == null)
                throw new ArgumentNullException("availabilityManager");
            if (radioFunctions == null)
                throw new ArgumentNullException("radioFunctions");
            if (socket == null)
                throw new ArgumentNullException("socket");
            this.availabilityManager = availabilityManager;
            this.session = new TurboRTPSession(codec);
            this.stream = new LinkedListStream();
            this.radioFunctions = radioFunctions;
            this.socket = socket;
        }

        private HeaderExtUser adaptUser(User user)
        {
            string name = user.ToString();
            HeaderExtUser.UserType type;
            // The checks run in order, so a user that is both a client and a group is typed as PC;
            // an unknown user is treated as a radio, and any other kind throws.
            if (user.isClient)
                type = HeaderExtUser.UserType.PC;
            else if (user.isGroup)
                type = HeaderExtUser.UserType.GroupOfDevices;
            else if (user.isMototrboRadio || user.IsUnknown)
                type = HeaderExtUser.UserType.Radio;
            else
            {
                throw new ArgumentException("failed to adapt user");
            }
            UserAvailabilityStructV2 status = availabilityManager.GetUserStatusV2(user);
            // GPS stays null when the manager has no status for the user, so the header then
            // carries no position.
            GPSData gps = null;
            if (status != null)
            {
              gps = new GPSData(((UserAvailabilityStruct)status).latitude, ((UserAvailabilityStruct)status).longitude, status.speed);
            }
            HeaderExtUser result = new HeaderExtUser(name, type, gps);            
            return result;
        }

        private ChannelInfo getChannelInfo()
        {
            RadioChannel channel = radioFunctions.GetCurrentChan();
            RadioZone zone = radioFunctions.GetCurrentZone();
            ChannelInfo ret = null;
            // Returns null unless both zone and channel are known; the gateway info then holds no
            // channel.
            if (zone != null && channel != null)
            {
              ret = new ChannelInfo(channel.Name, zone.Name);
            }
            return ret;
        }

        private TrboRTPHeaderExtension buildHeaderExtPayload(User txUser, User rxUser)
        {
            HeaderExtUser tx = adaptUser(txUser);
            HeaderExtUser rx = adaptUser(rxUser);
            ChannelInfo channel = getChannelInfo();
            GatewayInfo gateway = new GatewayInfo(GlobalServerSettings.ServerSettings.GatewayName, channel);
            TrboRTPHeaderExtension result = new TrboRTPHeaderExtension(tx, rx, gateway);
            return result;
        }               

        private byte[] getRTPPacketBytes(byte[] audio, User txUser, User rxUser, uint sourceID)
        {
            TrboRTPHeaderExtension headerExt = buildHeaderExtPayload(txUser, rxUser);
            byte[] bytes = null;
            // The lock covers serialize, read and clear together, so a concurrent sender cannot
            // serialize into the stream before this packet's bytes have been read out and the
            // stream cleared.
            lock (stream)
            {
                session.Serialize(headerExt, audio, sourceID, stream);
                bytes = new byte[stream.Length];
                stream.Read(bytes, bytes.Length);
                stream.Clear();
            }            
            return bytes;
        }

        public void Send(byte[] audio, User txUser, User rxUser, uint sourceID)
        {
            byte[] bytes = getRTPPacketBytes(audio, txUser, rxUser, sourceID);
            socket.Send(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Only the socket is disposed; the session and stream are left alone.
        /// </summary>
        public void Dispose()
        {
            socket.Dispose();
        }
    }
}
