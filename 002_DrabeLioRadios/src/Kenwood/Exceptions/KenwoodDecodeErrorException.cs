/*
 * Signals that incoming bytes could not be decoded. Its three constructors pass their arguments
 * unchanged to GenericKenwoodException.
 */
using System;

namespace DrabeLio.Radios.Kenwood.Exceptions
{
	public class KenwoodDecodeErrorException : GenericKenwoodException
	{
		public KenwoodDecodeErrorException() : base()
		{}
		
		public KenwoodDecodeErrorException(string message) : base(message)
		{}
		
		public KenwoodDecodeErrorException(string message, Exception innerException) :
			base(message, innerException)
		{}
	}
}
