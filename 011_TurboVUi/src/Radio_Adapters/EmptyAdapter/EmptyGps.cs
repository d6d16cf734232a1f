/*
 * Provides an IRadioGPS that does nothing: the three request methods return at once and none of
 * the five events is ever raised, so subscribers receive no position data.
 */
using System;

namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
	public class EmptyGps : TurboVUi.IRadioGPS
	{
		#region Events

		public event OnReceiveGPSDel OnReceiveGPS;

		public event OnRequestPositionReply OnRequestPositionReply;

		public event OnTriggeredPositionReply OnTriggeredPositionReply;

		public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;

		public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;

		#endregion

		#region Methods

		public void RequestPositionAsync( uint radioId )
		{
		}

		public void RequestTriggeredPositionUpdates( uint radioId, TimeSpan pushFrequency )
		{
		}

		public void StopTriggeredPositionUpdates( uint radioId )
		{
		}

		#endregion
	}
}
