/*
 * Maps incoming command characters to the packet types that decode them, and keeps a prefix of
 * root command characters. A full command string is the root characters, in the order they were
 * added, followed by one command character. The string lookups accept a command only in that exact
 * form and then look up its last character. The char and CommandCode lookups skip the root check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Decoders
{
    public class KenwoodPacketDecoder_CommandToPacketList
    {
        private List<char> root_commands;
        private Dictionary<char, Type> list;

        public KenwoodPacketDecoder_CommandToPacketList()
        {
            root_commands = new List<char>();
            list = new Dictionary<char, Type>();
        }

        public void Add(char command_char, Type packet_type)
        {
            // Only types assignable to KenwoodRxPacket are accepted; adding the same command
            // character twice throws instead of replacing the entry.
            if (!typeof(KenwoodRxPacket).IsAssignableFrom(packet_type))
                throw new ArgumentException("The packet must be an incoming packet type.");

            if (!list.ContainsKey(command_char))
                list.Add(command_char, packet_type);
            else
                throw new InvalidOperationException("The packet cannot be added because it already exists in the list.");
        }

        public void Add(CommandCode command, Type packet_type)
        {
            var char_command = (char)command;
            this.Add(char_command, packet_type);
        }

        public bool Contains(Type packet_type)
        {
            return list.ContainsValue(packet_type);
        }

        public bool Contains(string command)
        {
            var contains = false;

            // With roots 'A' and 'B' added, "ABx" is accepted only if 'x' is registered, while
            // "Bx" fails the prefix test. An empty string throws at this index.
            var command_char = command[command.Length - 1];
            if (command == AppendRootToCommand(command_char))
            {
                if (list.ContainsKey(command_char))
                {
                    contains = true;
                }
            }

            return contains;
        }

        /// <summary>
        /// Throws InvalidOperationException instead of returning null when the command is not
        /// accepted.
        /// </summary>
        public Type GetPacketTypeFromCommand(string command)
        {
            Type type = null;

            if (this.Contains(command))
            {
                var command_char = command[command.Length - 1];
                type = list[command_char];
            }
            else
            {
                throw new InvalidOperationException("The given decoder cannot decode the packet type specified.");
            }

            return type;
        }

        public Type GetPacketTypeFromCommand(CommandCode command)
        {
            var command_char = (char)command;
            return GetPacketTypeFromCommand(command_char);
        }

        /// <summary>
        /// Looks up the bare character without checking any root prefix.
        /// </summary>
        public Type GetPacketTypeFromCommand(char command_char)
        {
            Type type = null;

            if (list.ContainsKey(command_char))
            {
                type = list[command_char];
            }
            else
            {
                throw new InvalidOperationException("The given decoder cannot decode the packet specified.");
            }

            return type;
        }

        public void AddRootCommand(char command_char)
        {
            // Roots are kept in call order and duplicates are not removed, so adding a root twice
            // repeats it in the prefix.
            root_commands.Add(command_char);
        }

        public void AddRootCommand(CommandCode command)
        {
            var command_char = (char)command;
            AddRootCommand(command_char);
        }

        public string AppendRootToCommand(char command)
        {
            var val = new string(root_commands.ToArray()) + command.ToString();
            return val;
        }

        public string AppendRootToCommand(CommandCode command)
        {
            var command_char = (char)command;
            return AppendRootToCommand(command_char);
        }
    }
}
