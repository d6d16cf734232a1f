/*
 * Base class for outgoing status requests, which carry one TransceiverStatus_OptionCode in Data[0]
 * and default to IncludeNone; StatusOption reads and writes that slot.
 */
using DrabeLio.Radios.Kenwood.DataTypes;

namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets
{
    public abstract class _Status_RequestInfoPacket : KenwoodTxPacket
    {
        public _Status_RequestInfoPacket()
        {
            //Default to include None
            this.Data.Add(TransceiverStatus_OptionCode.IncludeNone);
        }

        /// <summary>
        /// Calls this() first so the default entry exists before StatusOption overwrites it.
        /// </summary>
        public _Status_RequestInfoPacket(TransceiverStatus_OptionCode option) : this()
        {
            this.StatusOption = option;
        }

        public TransceiverStatus_OptionCode StatusOption
        {
            get { return (TransceiverStatus_OptionCode)Data[0]; }
            private set { Data[0] = value; }
        }
    }
}
