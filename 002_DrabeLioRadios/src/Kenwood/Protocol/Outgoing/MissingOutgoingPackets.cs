/*
 * Command packets the program sends to the radio. Field-less requests leave Data empty, so only
 * their type tells them apart. Targeted packets let their base constructor add the target first
 * and then append their own fields. Their getters read fixed indices, so those indices depend on
 * the order of the Add calls.
 */
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /// <summary>
    /// Asks for the current channel's mode and system (answered by a Channel_TypePacket).
    /// </summary>
    public class Channel_GetTypePacket : KenwoodTxPacket { }

    /// <summary>
    /// These requests carry no fields, so nothing but the packet type separates them on the way to
    /// the encoder.
    /// </summary>
    public class StatusReport_DisableAllPacket : KenwoodTxPacket { }
    public class StatusReport_DisableFunctionPacket : KenwoodTxPacket { }
    public class StatusReport_DisableDisplayPacket : KenwoodTxPacket { }
    public class StatusReport_EnableVolumePacket : KenwoodTxPacket { }

    public class Radio_RequestStartDigitalSelectiveCallPacket : _TargetedDigitalTxPacket
    {
        /// <summary>
        /// Only the target goes into Data: its id type at Data[0] and its id at Data[1].
        /// </summary>
        public Radio_RequestStartDigitalSelectiveCallPacket(DigitalIdType target_type, int target_id) : base(target_type, target_id) { }
    }

    /// <summary>
    /// Sets how often an analog radio reports its position: ignition on, ignition off and time
    /// mark intervals.
    /// </summary>
    public class Gps_SetUpdateIntervalPacket : _TargetedTxPacket
    {
        public Gps_SetUpdateIntervalPacket(int ign_on_interval, int ign_off_interval, int time_mark_interval, int fleet_id, int unit_id)
            : base(fleet_id, unit_id)
        {
            // The getters below read these three values at Data[2] to Data[4], the slots right
            // after the base's fleet and unit entries. Changing the order of the Add calls changes
            // what each getter returns.
            Data.Add(ign_on_interval);
            Data.Add(ign_off_interval);
            Data.Add(time_mark_interval);
        }

        public int IgnOnInterval { get { return (int)Data[2]; } }
        public int IgnOffInterval { get { return (int)Data[3]; } }
        public int TMarkInterval { get { return (int)Data[4]; } }
    }

    public class Gps_DigitalSetUpdateIntervalPacket : _TargetedDigitalTxPacket
    {
        public Gps_DigitalSetUpdateIntervalPacket(int ign_on_interval, int ign_off_interval, int time_mark_interval, DigitalIdType target_type, int target_id)
            : base(target_type, target_id)
        {
            // _TargetedDigitalTxPacket fills Data[0] with the id type and Data[1] with the id, so
            // these three intervals land at indices 2, 3 and 4.
            Data.Add(ign_on_interval);
            Data.Add(ign_off_interval);
            Data.Add(time_mark_interval);
        }

        public int IgnOnInterval { get { return (int)Data[2]; } }
        public int IgnOffInterval { get { return (int)Data[3]; } }
        public int TMarkInterval { get { return (int)Data[4]; } }
    }
}
