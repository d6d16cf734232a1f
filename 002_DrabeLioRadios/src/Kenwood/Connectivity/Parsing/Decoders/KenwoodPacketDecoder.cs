using System;
using System.Linq;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using ValneTia.Common.ExtensionMethods;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    /// <summary>
    /// Base for reply decoders. It matches the leading command bytes against the registered
    /// commands and hands the rest of the bytes to the subclass.
    /// </summary>
    public abstract class KenwoodPacketDecoder
    {
        protected readonly KenwoodPacketDecoder_CommandToPacketList registered_commands;

        protected abstract KenwoodPacketDecoder_CommandToPacketList GetRegisteredCommands();

        /// <summary>
        /// Unlike the encoder, a null list from GetRegisteredCommands is kept as null, so Contains
        /// would then throw.
        /// </summary>
        public KenwoodPacketDecoder()
        {
            registered_commands = GetRegisteredCommands();
        }
        
        ///<summary>Checks to see if the data given can be decoded by this decoder.</summary>
        public bool CanDecodeData(byte[] data)
        {
            string command = ParseCommand(data);
            return command != null;
        }

        public KenwoodRxPacket Decode(byte[] data)
        {
            KenwoodRxPacket packet = null;

            if (CanDecodeData(data))
            {
                string command = ParseCommand(data);

                var packet_type = registered_commands.GetPacketTypeFromCommand(command);
                try
                {
                    // Only the bytes after the command are passed to the subclass. A subclass may
                    // change the command through ref, and the final value is what gets stored on
                    // the packet.
                    packet = Decode(ref command, packet_type, data.Crop(command.Length));
                }
                catch (Exception)
                {
                }
                if (packet != null) packet.Command = command;
            }
                       
            return packet;
        }

        public abstract KenwoodRxPacket Decode(ref string command, Type packet_type, byte[] data);

        protected static object DecodeObject(byte[] data, Type type)
        {
            return KenwoodObjectDecoder.DecodeObject(data, type);
        }

        ///<summary>Parses the command from the given byte array.
        /// <para>This method uses a variable length history to increase the accuracy of a command being correctly derived.</para></summary>
        private string ParseCommand(byte[] data)
        {
            //Commands are 1-3 bytes long.
            string command = null;
            // Lengths 1, 2 and 3 are tried in order, capped at the data length, and the shortest
            // registered match wins. Empty data runs no iterations and returns null.
            for (int i = data.Length > 3 ? 3 : data.Length, j = 1; j <= i; j++)
            {
                if (TryParseCommand(out command, data, j) && registered_commands.Contains(command))
                {
                    break;
                }
            }
            // This check is repeated because, when no length matched, the loop leaves command
            // holding the last attempt.
            if (registered_commands.Contains(command)) return command; else return null;
        }

        ///<summary>Checks to see if a command can be parsed from the given data byte array with the specified command length.</summary>
        private bool TryParseCommand(out string command, byte[] data, int command_length)
        {
            bool valid = false;

            command = null;
            try
            {
                // A crop or decode failure only marks this length as invalid; it does not throw.
                byte[] arr = data.Crop(0, command_length);

                command = (string)KenwoodObjectDecoder.DecodeObject(arr, typeof(string));
                valid = true;
            }
            catch { }

            return valid;
        }
    }
}
