using System;
using TurboVUi.Radio_Adapters;

namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
	/// <summary>
	/// Stands in when no radio is attached: it always reports disconnected, zero ids and empty
	/// strings, and never raises its events.
	/// </summary>
	public class EmptyConnection : IRadioConnection
	{
		public event IRadioDel Connected;
		public event IRadioDel Disconnected;

		#region IRadioConnection Members

		public bool IsRadioConnected()
		{
			return false;
		}

		public string GetRadioModel()
		{
			return "";
		}

		public string GetRadioSerialNumber()
		{
			return "";
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		#region IRadioConnection Members


		public uint GetRadioId()
		{
			return 0;
		}

		public RadioVersion GetRadioVersion()
		{
			return new RadioVersion(0, 0, 0, "");
		}

		#endregion
	}
}
