using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets
{
    /// <summary>
    /// Represents a Tx Packet that has a target FleetId and UnitId.
    /// </summary>
    public abstract class _TargetedTxPacket : KenwoodTxPacket
    {
        #region Constructors

        /// <summary>
        /// Creates a new Tx Packet with FleetId and UnitId target variables.
        /// </summary>
        /// <param name="fleet_id">The Fleet Id of the Targeted Radio.</param>
        /// <param name="unit_id">The Unit Id of the Targeted Radio.</param>
        public _TargetedTxPacket(int fleet_id, int unit_id)
        {
            // Zero is accepted for either id besides the ranges. Fleet is 0 or 100–349 and unit is
            // 0 or 1000–4999, so for example fleet 99 or 350 throws.
            if (fleet_id != 0 && (fleet_id < 100 || fleet_id > 349))
                throw new KenwoodPacketErrorException("Invalid value for FleetId. FleetId can only be 0 or between 100 and 349.");

            //If the radio id is valid, add it. Else throw exception.
            if (unit_id != 0 && (unit_id < 1000 || unit_id > 4999))
                throw new KenwoodPacketErrorException("Invalid value for UnitId. FleetId can only be 0 or between 1000 and 4999.");

            // Placeholders reserve Data slots 0 and 1 so the private setters below can index them.
            // Subclasses append their own fields from slot 2 on, so this order must not change.
            Data.Add(-1);//Position 0
            Data.Add(-1);//Position 1

            FleetId = fleet_id;
            UnitId = unit_id;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the Fleet Id of the Targeted Radio.
        /// </summary>
        public int FleetId
        {
            get { return (int)Data[0]; }
            private set { Data[0] = value; }
        }

        /// <summary>
        /// Gets the Unit Id of the Targeted Radio.
        /// </summary>
        public int UnitId
        {
            get { return (int)Data[1]; }
            private set { Data[1] = value; }
        }

        #endregion
    }
}
