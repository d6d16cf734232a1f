/*
 * Packet types the radio sends: a squelch state, the end of an individual call, the zone and
 * channel number, analog and digital status messages, and display reports. Each keeps its
 * constructor arguments in read-only properties. The two status packets turn their numeric id into
 * a StatusMessageType. Display_StatusInfoPacket derives from Display_FuncDataPacket, so code that
 * tests a packet for the function-data type also matches a status-info packet.
 */
using System;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol.Incoming.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Incoming
{
    public class Radio_SquelchStatePacket : _StateChangePacket
    {
        /// <summary>
        /// Passes the state on to _StateChangePacket and adds no fields of its own.
        /// </summary>
        public Radio_SquelchStatePacket(bool state) : base(state) { }
    }

    public class Radio_IndividualCallEndedPacket : _AddressedRxPacket
    {
        /// <summary>
        /// Carries only the sender's fleet and id through _AddressedRxPacket.
        /// </summary>
        public Radio_IndividualCallEndedPacket(int source_fleet, int source_id) : base(source_fleet, source_id) { }
    }

    /// <summary>
    /// The zone and channel the radio is on.
    /// </summary>
    public class Channel_NumberPacket : KenwoodRxPacket
    {
        public Channel_NumberPacket(int zone_number, int channel_number)
        {
            ZoneNumber = zone_number;
            ChannelNumber = channel_number;
        }

        public int ZoneNumber { get; private set; }
        public int ChannelNumber { get; private set; }
    }

    public class Data_StatusMessagePacket : _AddressedRxPacket
    {
        public Data_StatusMessagePacket(int source_fleet, int source_id, int status_id) : base(source_fleet, source_id)
        {
            StatusId = status_id;
        }

        public int StatusId { get; private set; }

        /// <summary>
        /// Numbers below 80 are user-defined; the others name their type.
        /// </summary>
        public StatusMessageType StatusType
        {
            // Enum.Parse on the decimal text of the id returns the enum value with that number,
            // even when no member is named for it. For example, an id of 12 gives UserDefined, and
            // an id of 85 gives (StatusMessageType)85.
            get { return StatusId < 80 ? StatusMessageType.UserDefined : (StatusMessageType)Enum.Parse(typeof(StatusMessageType), StatusId.ToString()); }
        }
    }

    public class Data_DigitalStatusMessagePacket : _TargetedAddressedDigitalRxPacket
    {
        public Data_DigitalStatusMessagePacket(DigitalIdType source_type, int source_id, DigitalIdType target_type, int target_id, int status_id)
            : base(source_type, source_id, target_type, target_id)
        {
            StatusId = status_id;
        }

        public int StatusId { get; private set; }

        /// <summary>
        /// Numbers up to 207 are user-defined; the others name their type.
        /// </summary>
        public StatusMessageType StatusType
        {
            // The limit is inclusive: an id of 207 gives DigitalUserDefined, and 208 is parsed as
            // "208" into the enum value with that number.
            get { return StatusId <= 207 ? StatusMessageType.DigitalUserDefined : (StatusMessageType)Enum.Parse(typeof(StatusMessageType), StatusId.ToString()); }
        }
    }

    /// <summary>
    /// The LED and the function icons.
    /// </summary>
    public class Display_FuncDataPacket : KenwoodRxPacket
    {
        public Display_FuncDataPacket(Display_Led led, Display_FuncData funcData)
        {
            Led = led;
            FuncData = funcData;
        }

        public Display_Led Led { get; private set; }
        public Display_FuncData FuncData { get; private set; }
    }

    public class Display_IconDataPacket : KenwoodRxPacket
    {
        public Display_IconDataPacket(Display_IconData iconData)
        {
            IconData = iconData;
        }

        public Display_IconData IconData { get; private set; }
    }

    /// <summary>
    /// The icons together with the LED and function icons.
    /// </summary>
    public class Display_StatusInfoPacket : Display_FuncDataPacket
    {
        /// <summary>
        /// The LED and function data go to the base, and the icons are kept here, so a status-info
        /// packet carries all three.
        /// </summary>
        public Display_StatusInfoPacket(Display_Led led, Display_FuncData funcData, Display_IconData iconData) : base(led, funcData)
        {
            IconData = iconData;
        }

        /// <summary>
        /// This is a separate property from Display_IconDataPacket.IconData, because the two
        /// classes are unrelated.
        /// </summary>
        public Display_IconData IconData { get; private set; }
    }
}
