/*
 * Base class for outgoing auto-report toggles; Status is a view over slot 0 of the packet's Data
 * list.
 */
namespace DrabeLio.Radios.Kenwood.Protocol.Outgoing.BasePackets
{
    public abstract class _AutoReportTogglePacket : KenwoodTxPacket
    {
        public _AutoReportTogglePacket()
        {
            //Default is true.
            this.Data.Add(true);
        }

        /// <summary>
        /// Chains to this() first so that Data[0] exists before the Status setter writes to it.
        /// </summary>
        public _AutoReportTogglePacket(bool status) : this()
        {
            this.Status = status;
        }

        public bool Status
        {
            get { return (bool)Data[0]; }
            private set { Data[0] = value; }
        }
    }
}
