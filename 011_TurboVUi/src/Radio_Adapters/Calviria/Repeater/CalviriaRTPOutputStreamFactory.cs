/*
 * Holds a call control, a repeater voice connection and a slot id. Each Create call builds a new
 * CalviriaRTPOutputStream from those same three values and ignores the state argument.
 */
using Calviria.Repeater;
using System;
using PriroDex;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
	public class CalviriaRTPOutputStreamFactory : IAudioOutputStreamFactory
	{
		readonly CalviriaRepeaterCallControl callControl;
		readonly ICalviriaRepeaterServiceConnection voiceConnection;
		readonly byte slotId;

		public CalviriaRTPOutputStreamFactory(CalviriaRepeaterCallControl callControl, ICalviriaRepeaterServiceConnection voiceConnection, byte slotId)
		{
			// Nulls are rejected here, so Create never hands a null to the stream.
			if (callControl == null)  throw new ArgumentNullException("callControl");
			if (voiceConnection == null)  throw new ArgumentNullException("voiceConnection");

			this.callControl = callControl;
			this.voiceConnection = voiceConnection;
			this.slotId = slotId;
		}

		public IAudioOutputStream Create(object state)
		{
			var ret = new CalviriaRTPOutputStream(callControl, voiceConnection, slotId);
			return ret;
		}
	}
}
