using System.Net;

namespace ValneTia.Windows.IO.Sockets
{
    /// <summary>
    /// Pairs a byte payload with a remote end point. Both are set only in the constructor, and the
    /// array reference is stored as given.
    /// </summary>
    public class TargetedDataPacket
    {
        /// <summary>
        /// Gets the connection byte array.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the connection end point.
        /// </summary>
        public EndPoint RemoteEndPoint { get; private set; }

        /// <summary>
        /// Creates a new targeted data packet.
        /// </summary>
        /// <param name="data">The packet data.</param>
        /// <param name="target">The packet target end point.</param>
        public TargetedDataPacket(byte[] data, EndPoint target)
        {
            Data = data;
            RemoteEndPoint = target;
        }
    }
}
