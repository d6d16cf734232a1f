/*
 * Maps the external start-call and end-call notifications to their packet types. Neither carries
 * fields, so the payload is ignored.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_ExternalPttNotificationDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.Add(CommandCode.StartCall, typeof(Radio_StartExternalPttPacket));
            list.Add(CommandCode.EndCall, typeof(Radio_EndExternalPttPacket));
            return list;
        }

        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            // packet_type is whichever registered type matched, so both packet classes need a
            // public parameterless constructor, or CreateInstance throws MissingMethodException.
            return (KenwoodRxPacket)Activator.CreateInstance(packet_type);
        }
    }
}
