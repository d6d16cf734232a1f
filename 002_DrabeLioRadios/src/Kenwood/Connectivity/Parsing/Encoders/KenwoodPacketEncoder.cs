/*
 * Base class for turning outgoing Kenwood packets into bytes. Each subclass supplies a map from
 * packet types to command codes when it is constructed. Encode checks that the packet's type is
 * mapped and that its sequence number is in range, writes the mapped command onto the packet, and
 * then concatenates the encoded command, the packet's data and the sequence number. Subclasses
 * override EncodePacketData when the default per-object encoding of packet.Data does not fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    public abstract class KenwoodPacketEncoder
    {
        protected readonly KenwoodPacketEncoder_PacketToCommandList registered_commands;

        protected abstract KenwoodPacketEncoder_PacketToCommandList GetRegisteredCommands();

        public KenwoodPacketEncoder()
        {
            // This virtual call runs before any subclass constructor body. A null result is
            // replaced with an empty list, which makes CanEncodePacket false for every packet.
            registered_commands = GetRegisteredCommands();
            if (registered_commands == null) registered_commands = new KenwoodPacketEncoder_PacketToCommandList();
        }

        ///<summary>Checks to see if the given packet can be encoded by this Encoder.</summary>
        public bool CanEncodePacket(KenwoodTxPacket packet)
        {
            if (packet == null) throw new ArgumentNullException("packet");

            // The lookup uses the packet's runtime type, not the declared KenwoodTxPacket type.
            return registered_commands.Contains(packet.GetType());
        }
        
        ///<summary>Encodes the given KenwoodTxPacket.</summary>
        public byte[] Encode(KenwoodTxPacket packet)
        {
            if (packet == null) throw new ArgumentNullException("packet");
            // Sequence numbers run from 0 to 99 inclusive; for example, 100 throws before anything
            // is encoded.
            if (packet.Seq < 0 || packet.Seq > 99) throw new KenwoodEncodeErrorException("The sequence number for the given packet is invalid. Sequence numbers can only be between 0 and 99.");

            byte[] result = null;
            
            if (CanEncodePacket(packet))
            {
                // The command is stored on the packet itself, so the packet still carries it after
                // encoding.
                packet.Command = registered_commands.GetCommandFromPacketType(packet.GetType());
                result = GetPacketAsBytes(packet);
            }
            else
            {
                throw new KenwoodEncodeErrorException("The given encoder cannot encode the packet specified.");
            }

            return result;
        }

        ///<summary>Gets the packet as a byte array: the command code, followed by the encoded data and the sequence number.</summary>
        private byte[] GetPacketAsBytes(KenwoodTxPacket packet)
        {
            var bytes = new List<byte>();

            //Command Code
            byte[] arr = KenwoodObjectEncoder.EncodeObject(packet.Command);
            foreach (byte b in arr) bytes.Add(b);

            //Data
            arr = EncodePacketData(packet);
            foreach (byte b in arr) bytes.Add(b);
            
            //Seq
            arr = KenwoodObjectEncoder.EncodeObject(packet.Seq, 2);
            foreach (byte b in arr) bytes.Add(b);
            
            return bytes.ToArray();
        }
        
        ///<summary>Returns the encoded data for the given packet (as a byte array).</summary>
        protected virtual byte[] EncodePacketData(KenwoodTxPacket packet)
        {
            var bytes = new List<byte>();

            byte[] arr;
            // Each object in packet.Data is encoded on its own and appended in list order; an
            // empty Data list yields no data bytes.
            foreach (object obj in packet.Data)
            {
                arr = KenwoodObjectEncoder.EncodeObject(obj);
                foreach (byte b in arr) bytes.Add(b);
            }
            
            return bytes.ToArray();
        }
    }
}
