/*
 * Roots the Kenwood errors in GenericRadioException. A handler for that radio-neutral type
 * therefore also catches GenericKenwoodException and KenwoodConnectionException, which derives
 * from it.
 */
using System;
using DrabeLio.Radios.Common.Exceptions;

namespace DrabeLio.Radios.Kenwood.Exceptions
{
    public class GenericKenwoodException : GenericRadioException
    {
        public GenericKenwoodException() { }
        public GenericKenwoodException(string message) : base(message) { }
        public GenericKenwoodException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// The radio cannot be reached or speaks another protocol version.
    /// </summary>
    public class KenwoodConnectionException : GenericKenwoodException
    {
        public KenwoodConnectionException() { }
        public KenwoodConnectionException(string message) : base(message) { }
        public KenwoodConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
