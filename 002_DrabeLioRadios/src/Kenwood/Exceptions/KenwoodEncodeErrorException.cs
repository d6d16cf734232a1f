using System;

namespace DrabeLio.Radios.Kenwood.Exceptions
{
    /// <summary>
    /// Throws generated when an exception occurs during encoding of a KWD packet.
    /// </summary>
    public class KenwoodEncodeErrorException : GenericKenwoodException
    {
        #region Constructors (Inherited)
        /// <summary>
        /// The constructors pass straight through to GenericKenwoodException, so handlers can catch
        /// all Kenwood errors together.
        /// </summary>
        public KenwoodEncodeErrorException()
            : base()
        {

        }
        public KenwoodEncodeErrorException(string message)
            : base(message)
        {

        }
        public KenwoodEncodeErrorException(string message, System.Exception innerException)
            : base(message, innerException)
        {

        }
        #endregion
    }
}
