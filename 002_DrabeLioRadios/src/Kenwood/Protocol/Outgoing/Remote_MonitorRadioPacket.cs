/*
 * Outgoing remote-monitor request for a target radio; it adds a silent flag and a duration to the
 * fleet and unit ids.
 */
using DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing
{
    public class Remote_MonitorRadioPacket : _TargetedTxPacket
    {
        #region Constructors

        /// <summary>
        /// Defaults to silent with a 5-second duration, stored in Data slots 2 and 3 after the base
        /// ids.
        /// </summary>
        public Remote_MonitorRadioPacket(int fleet_id, int unit_id) : base(fleet_id, unit_id)
        {
            Data.Add(true);
            Data.Add(5);
        }

        public Remote_MonitorRadioPacket(int fleet_id, int unit_id, bool silent, int time_in_seconds) : base(fleet_id, unit_id)
        {
            if (time_in_seconds < 1 || time_in_seconds > 255)
                throw new KenwoodPacketErrorException("Invalid value for TimeInSeconds. Time can only be between 1 and 255 seconds.");

            // The defaults are appended first so that Data[2] and Data[3] exist for the setters.
            // For example, (120, 1500, false, 30) ends with Data = [120, 1500, false, 30].
            Data.Add(true);
            Data.Add(5);

            Silent = silent;
            TimeInSeconds = time_in_seconds;
        }

        #endregion

        #region Properties

        public bool Silent
        {
            get { return (bool)Data[2]; }
            private set { Data[2] = value; }
        }

        public int TimeInSeconds
        {
            get { return (int)Data[3]; }
            private set { Data[3] = value; }
        }

        #endregion
    }
}
