namespace TurboVUi
{
    /// <summary>
    /// RadioCallInfo
    /// This object holds and provides information about a radios call.
    /// </summary>
    public class RadioCallInfo
    {
        /// <summary>
        /// The Direction of the call
        /// </summary>
        public RadioCallDirection CallDirection { get; private set; }

        /// <summary>
        /// The radio id of the radio making the call
        /// </summary>
        public RadioId SrcId { get; private set; }
        
        /// <summary>
        /// The radio id of the radio that is being called
        /// </summary>
        public RadioId DstId { get; private set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RadioCallInfo()
        {
            // Fresh RadioId objects keep ToString from reading Id through a null reference.
            CallDirection = RadioCallDirection.None;
            SrcId = new RadioId();
            DstId = new RadioId();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dir">Radio Call Direction</param>
        /// <param name="srcId">Radio Id Source</param>
        /// <param name="dstId">Radio Id Destination</param>
        public RadioCallInfo(RadioCallDirection dir, RadioId srcId, RadioId dstId)
        {
            // srcId and dstId are stored as given. ToString reads Id from both, so neither may be
            // null.
            CallDirection = dir;
            SrcId = srcId;
            DstId = dstId;
        }

        public override string ToString()
        {
            return ("[callDir=" + CallDirection + ", src=" + SrcId.Id + ", dst=" + DstId.Id + "]");
        }
    }
}
