using System;

namespace DrabeLio.Radios.Kenwood.Exceptions
{
    /// <summary>
    /// Represents an error that has occurred as a result of working with Kenwood Packets.
    /// </summary>
    public class KenwoodPacketErrorException : GenericKenwoodException
    {
        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public KenwoodPacketErrorException() : base()
        {
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="message"></param>
        public KenwoodPacketErrorException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public KenwoodPacketErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
