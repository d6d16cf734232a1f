/*
 * Handles five on/off notifications (squelch, audio mute, horn alert, stun and emergency) in one
 * decoder, because each carries a single flag byte.
 */
using System;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class Radio_StateChangeDecoder : KenwoodPacketDecoder
    {
        protected override KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands()
        {
            KenwoodPacketDecoder_CommandToPacketList list = new KenwoodPacketDecoder_CommandToPacketList();
            list.Add(CommandCode.SquelchOpen, typeof(Radio_SquelchStatePacket));
            list.Add(CommandCode.AudioMute, typeof(Radio_AudioMuteStatePacket));
            list.Add(CommandCode.HornAlert, typeof(Status_HornAlertStatePacket));
            list.Add(CommandCode.Stun, typeof(Status_StunStatePacket));
            list.Add(CommandCode.EmergencyReport, typeof(Status_EmergencyStatePacket));
            return list;
        }

        /// <summary>
        /// Activator selects the constructor that takes one bool, so every registered packet type
        /// needs a public (bool) constructor. For example, an AudioMute command yields new
        /// Radio_AudioMuteStatePacket(status). A type registered without that constructor fails
        /// only at decode time, with MissingMethodException.
        /// </summary>
        public override KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data)
        {
            bool status = (bool)KenwoodObjectDecoder.DecodeObject(data.Crop(0, 1), typeof(bool));

            return (KenwoodRxPacket)Activator.CreateInstance(packet_type, status);
        }


    }
}
