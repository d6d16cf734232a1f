// Stand-in for the MotoTrbo SDK's LRRP (location protocol) types (MototrboProtocols, not to be
// had): the location report that the demo GPS paths produce.
namespace MototrboProtocols
{
    public class LRRPReportDocumentBody
    {
        public double Lat { get; set; }
        public double Long { get; set; }
        public double SpeedMph { get; set; }
    }
}
