using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    /* Represents a Long Distance Monitor command issued to a KWD radio (enables remote listen-only mode for a particular radio).
     */
    public class Remote_DigitalMonitorRadioPacket : _TargetedDigitalTxPacket
    {
        /* Constructor using the default values (silent, 5 seconds).
         */
        public Remote_DigitalMonitorRadioPacket(int target_id)
            : base(DigitalIdType.Unit, target_id)
        {
            Data.Add(true);
            Data.Add(5);
        }
        /* Constructor to use when ENABLING Remote Monitoring.
         */
        public Remote_DigitalMonitorRadioPacket(int target_id, bool silent, int time_in_seconds)
            : base(DigitalIdType.Unit, target_id)
        {
            // The range 1-255 is enforced here, so TimeInSeconds always fits in a single byte.
            if (time_in_seconds < 1 || time_in_seconds > 255)
                throw new KenwoodPacketErrorException("Invalid value for TimeInSeconds. Time can only be between 1 and 255 seconds.");

            // Placeholder entries are added before the property setters run. The setters index
            // into Data and would fail on missing entries.
            Data.Add(true);
            Data.Add(5);

            Silent = silent;
            TimeInSeconds = time_in_seconds;
        }
        #region Properties
        /* Whether or not the radio will be silent when monitoring the channel.
         */
        public bool Silent
        {
            // Silent and TimeInSeconds read Data at positions 2 and 3, so the order of items in
            // Data must not change.
            get { return (bool)Data[2]; }
            private set { Data[2] = value; }
        }
        /* Time in seconds that the target radio will be remote-monitored. Can be any value between 1 and 255 seconds.
         */
        public int TimeInSeconds
        {
            get { return (int)Data[3]; }
            private set { Data[3] = value; }
        }
        #endregion
    }
}
