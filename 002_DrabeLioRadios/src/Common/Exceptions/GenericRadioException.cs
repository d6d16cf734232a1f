using System;

namespace DrabeLio.Radios.Common.Exceptions
{
    /// <summary>
    /// A radio failed or refused; the transceiver factory retries on it.
    /// </summary>
    public class GenericRadioException : Exception
    {
        public GenericRadioException() { }
        public GenericRadioException(string message) : base(message) { }
        public GenericRadioException(string message, Exception innerException) : base(message, innerException) { }
    }
}
