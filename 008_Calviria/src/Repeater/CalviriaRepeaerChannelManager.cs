/*
 * Tracks the repeater's zone, channel and alias through a two-step exchange on one repeater
 * service connection. Both requests go through SendLogged, so a send that fails is only logged. A
 * failed read or a failed alias reply ends the exchange quietly and the previous info stays.
 * CurrentChannelInfo is replaced whole and never changed in place, so a reader holding one
 * ChannelInfo sees a zone, channel and alias that belong together.
 */
using System;
using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    /// <summary>
    /// Keeps the repeater's current zone, channel and channel alias. Each time call control connects
    /// it reads the zone and channel
    /// (ZoneAndChannelOperationRequest Read) and then asks for that channel's alias; the alias
    /// reply raises ChannelUpdate.
    /// </summary>
    public class CalviriaRepeaerChannelManager : IDisposable
    {
        /// <summary>
        /// This is an immutable snapshot, built only from the fields of an alias reply.
        /// </summary>
        public class ChannelInfo
        {
            public uint ZoneNum { get; private set; }
            public uint ChannelNum { get; private set; }
            public string ChannelAlias { get; private set; }

            public ChannelInfo(uint zoneNum, uint channelNum, string channelAlias)
            {
                ZoneNum = zoneNum;
                ChannelNum = channelNum;
                ChannelAlias = channelAlias;
            }
        }

        public event ChannelUpdate ChannelUpdate;

        private readonly ICalviriaRepeaterServiceConnection connection;

        public ChannelInfo CurrentChannelInfo { get; private set; }

        public CalviriaRepeaerChannelManager(ICalviriaRepeaterServiceConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            this.connection = connection;
            // This is a placeholder until the first successful alias reply; zone 0, channel 0 and
            // an empty alias do not name a real channel.
            CurrentChannelInfo = new ChannelInfo(0, 0, "");
            connection.ConnectionStateChanged += connection_ConnectionStateChanged;
            connection.PacketReceived += connection_PacketReceived;
            // The repeater may have connected before this manager was made.
            connection_ConnectionStateChanged(connection);
        }

        private void connection_ConnectionStateChanged(ICalviriaRepeaterServiceConnection sender)
        {
            // A Read carries zeros for zone and channel; the Zone and Channel in the reply are
            // what feed the alias request.
            if (sender.IsConnected)
                connection.SendLogged(new ZoneAndChannelOperationRequest(ZoneAndChannelOperationRequest.Operation.Read, 0, 0), this);
        }

        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection sender, HSTRPPacket packet)
        {
            var zoneChannel = packet.Payload as ZoneAndChannelOperationReply;
            var alias = packet.Payload as ChannelAliasReply;
            if (zoneChannel != null && zoneChannel.ResultCode == ZoneAndChannelOperationReply.Result.Success)
            {
                // The alias request takes its zone and channel from the read reply, so the alias
                // asked for belongs to the channel just read.
                connection.SendLogged(new ChannelAliasRequest(zoneChannel.Zone, zoneChannel.Channel), this);
            }
            else if (alias != null && alias.Success)
            {
                // Zone and channel are taken from the alias reply itself, not from the earlier
                // read reply.
                CurrentChannelInfo = new ChannelInfo(alias.ZoneNumber, alias.ChannelNumber, alias.ChannelName);
                if (ChannelUpdate != null)
                    ChannelUpdate(this);
            }
        }


        public void Dispose()
        {
            connection.ConnectionStateChanged -= connection_ConnectionStateChanged;
            // The connection is not disposed here; only the handlers are removed.
            connection.PacketReceived -= connection_PacketReceived;
        }
    }
}
