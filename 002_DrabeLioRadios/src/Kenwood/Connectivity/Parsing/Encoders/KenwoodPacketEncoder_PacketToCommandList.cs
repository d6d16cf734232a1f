using System;
using System.Collections.Generic;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;

namespace DrabeLio.Radios.Kenwood.Connectivity.Parsing.Encoders
{
    /// <summary>
    /// Represents a list of outgoing packet types and their command characters.
    /// </summary>
    public class KenwoodPacketEncoder_PacketToCommandList
    {
        #region Constructors

        public KenwoodPacketEncoder_PacketToCommandList()
        {
            root_commands = new List<char>();
            list = new Dictionary<Type, char>();
        }

        #endregion

        #region Root Command Methods

        List<char> root_commands;

        /// <summary>
        /// Adds a parent root command to the command. Such as adding "D". e.g.: D007.
        /// </summary>
        /// <param name="command_char">The character that will be put at the start of all commands encoded by this list.</param>
        public void AddRootCommand(char command_char)
        {
            root_commands.Add(command_char);
        }

        /// <summary>
        /// Adds a parent root command to the command. Such as adding "D". e.g.: D007.
        /// </summary>
        /// <param name="command">The character that will be put at the start of all commands encoded by this list.</param>
        public void AddRootCommand(CommandCode command)
        {
            // The enum value is used as a character code, so each CommandCode must fit a single
            // char.
            char character = (char)(int)command;
            AddRootCommand(character);
        }

        /// <summary>
        /// Prepends the root commands to a command.
        /// </summary>
        /// <param name="command">The command character.</param>
        /// <returns>The command prefixed with the root commands.</returns>
        public string AppendRootToCommand(char command)
        {
            // Roots are joined in the order added. For example, roots D and X with command 7 give
            // "DX7", and with no roots the result is just "7".
            string root = new string(root_commands.ToArray());
            return root + command.ToString();
        }

        /// <summary>
        /// Prepends the root commands to a command.
        /// </summary>
        /// <param name="command">The command code.</param>
        /// <returns>The command prefixed with the root commands.</returns>
        public string AppendRootToCommand(CommandCode command)
        {
            char character = (char)(int)command;
            return AppendRootToCommand(character);
        }

        #endregion

        #region Packet Class Type Methods

        readonly Dictionary<Type, char> list;

        /// <summary>
        /// Adds the command to the list with it's command character. 
        /// This type of list is preferable as it's faster.
        /// </summary>
        /// <param name="packet_type">The packet type.</param>
        /// <param name="command_char">The character that this packet's command represents.</param>
        public void Add(Type packet_type, char command_char)
        {
            // Only KenwoodTxPacket subtypes are accepted, and a duplicate type throws rather than
            // replacing its mapping. Two types may still share one character.
            if (!typeof(KenwoodTxPacket).IsAssignableFrom(packet_type)) throw new ArgumentException("The packet must be an outgoing packet type.");

            if(!list.ContainsKey(packet_type))
                list.Add(packet_type, command_char);
            else throw new InvalidOperationException("The packet cannot be added because it already exists in the list.");
        }

        /// <summary>
        /// Adds the command to the list with it's command character.
        /// This type of list is preferable as it's faster.
        /// </summary>
        /// <param name="packet_type">The packet type.</param>
        /// <param name="command">The command that this packet represents.</param>
        public void Add(Type packet_type, CommandCode command)
        {
            char character = (char)(int)command;
            Add(packet_type, character);
        }

        /// <summary>
        /// Gets if the packet type is assigned to the this command.
        /// </summary>
        /// <param name="packet_type">The packet type to look for.</param>
        /// <returns></returns>
        public bool Contains(Type packet_type)
        {
            return list.ContainsKey(packet_type);
        }

        /// <summary>
        /// Returns true if the character command is found in the list.
        /// The input command can be the entire command line or just the command character.
        /// </summary>
        /// <param name="command">The command character or full command line.</param>
        /// <returns></returns>
        public bool Contains(string command)
        {
            bool boss = false;
            char me;

            // A single character is matched against the registered characters alone, ignoring the
            // roots. An empty string throws when indexed below.
            if (command.Length == 1)
            {
                //Command is a character
                me = command[0];
                boss = list.ContainsValue(me);
            }
            else
            {
                // A longer string must be exactly the roots followed by a registered character.
                // With root D, "D7" matches but "X7" does not, and with no roots no longer string
                // ever matches.
                me = command[command.Length - 1];
                if (command == this.AppendRootToCommand(me))
                {
                    if (list.ContainsValue(me))
                        boss = true;
                }
                
            }

            return boss;
        }

        /// <summary>
        /// Gets the command from the packet type.
        /// </summary>
        /// <param name="packet_type">The packet type.</param>
        /// <returns>The command of the packet type as a computer ready string.</returns>
        public string GetCommandFromPacketType(Type packet_type)
        {
            // An unregistered type throws instead of returning null. A returned command always
            // carries the root prefix.
            string command = null;
            if (this.Contains(packet_type))
            {
                command = AppendRootToCommand(list[packet_type]);
            }
            else
            {
                throw new InvalidOperationException("The given encoder cannot encode the packet type specified.");
            }
            return command;
        }

        #endregion
    }
}
