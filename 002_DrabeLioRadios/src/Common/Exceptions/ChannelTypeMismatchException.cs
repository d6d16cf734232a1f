/*
 * Exception for a command that the current channel doesn't support; the public constructors always
 * use the fixed message, and only the private ones take a custom message.
 */
using System;

namespace DrabeLio.Radios.Common.Exceptions
{
    public class ChannelTypeMismatchException : GenericRadioException
    {
        public ChannelTypeMismatchException() : base("The command provided isn't supported on the current channel.") { }
        public ChannelTypeMismatchException(Exception innerException) : base("The command provided isn't supported on the current channel.", innerException) { }
        private ChannelTypeMismatchException(string message) : base(message) { }
        private ChannelTypeMismatchException(string message, Exception innerException) : base(message, innerException) { }
    }
}
