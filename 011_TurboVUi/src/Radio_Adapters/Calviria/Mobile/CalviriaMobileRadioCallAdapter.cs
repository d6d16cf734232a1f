/*
 * Exposes a Calviria mobile call manager through the IRadioCall interface. Call requests pass
 * straight through to the manager, except call alerts, which go to radio control. The manager's
 * call-info notifications are logged and re-raised as OnCurrentCallInfoChange, with the wrapped
 * radio as the sender. GetCurrentCallInfo translates the manager's current call status and call
 * type into a direction and typed radio ids. Dispose removes the subscription made in the
 * constructor.
 */
using System;
using Calviria.Mobile;
using Calviria.Services.RadioControl;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
	// Adapter to call the Calviria Mobile Call Manager
	public class CalviriaMobileRadioCallAdapter : IRadioCall, IDisposable
	{
		#region IRadioCall Members

		public event IRadioDel OnCurrentCallInfoChange;

		#endregion

		private readonly IRadio radio;
        private readonly CalviriaMobileCallManager callManager;
        private readonly CalviriaMobileRadioControl radioControl;

        public CalviriaMobileRadioCallAdapter(IRadio radio, CalviriaMobileCallManager callManager, CalviriaMobileRadioControl radioControl)
		{
			if (radio == null)
				throw new ArgumentNullException("radio");
			if (radioControl == null)
				throw new ArgumentNullException("radioControl");
			if (callManager == null)
				throw new ArgumentNullException("callManager");
		    this.radioControl = radioControl;
		    this.radio = radio;
			this.callManager = callManager;
			// The subscription made here is removed in Dispose; until then the manager holds a
			// reference to this adapter.
			this.callManager.CallInfoChanged += new CallInfoChanged(callManager_CallInfoChanged);
		}

		private void callManager_CallInfoChanged(CalviriaMobileCallManager manager)
		{
			Console.WriteLine("CalviriaMobileRadioCallAdapter.callInfoChanged: callInfo=" + GetCurrentCallInfo());
			if (this.OnCurrentCallInfoChange != null)
			{
				// Subscribers receive the wrapped radio, not this adapter or the manager.
				this.OnCurrentCallInfoChange(this.radio);
			}
		}

		#region IRadioCall Members

		public bool DefaultCall()
		{
			return this.callManager.PressPTT();
		}

		public bool PrivateCall(uint privateId)
		{
			return this.callManager.RequestToPTT(CallType.Private, privateId);
		}

		public bool GroupCall(uint groupId)
		{
			return this.callManager.RequestToPTT(CallType.Group, groupId);
		}

		public bool AllCall()
		{
			// All calls are requested with a fixed target id of 1.
			return this.callManager.RequestToPTT(CallType.AllCall, 1);
		}

		public bool EndCall()
		{
			return this.callManager.DekeyCall();
		}

		public bool CallAlert(uint privateId)
		{
			return this.radioControl.SendAlertCall(privateId);
		}

		public RadioCallInfo GetCurrentCallInfo()
		{
			var info = this.callManager.CurrentCallInfo;
			RadioCallDirection direction;
			// Only four statuses are mapped; any other status throws instead of returning call
			// info.
			switch (info.CallStatus)
			{
				case CalviriaMobileCallManager.CallStatus.Started:
					direction = RadioCallDirection.Tx;
					break;
				case CalviriaMobileCallManager.CallStatus.Receiving:
					direction = RadioCallDirection.Rx;
					break;
				case CalviriaMobileCallManager.CallStatus.NotInCall:
					direction = RadioCallDirection.None;
					break;
				case CalviriaMobileCallManager.CallStatus.FinalReleased:
					direction = RadioCallDirection.Hang;
					break;
				default:
					throw new ArgumentException("unhandled calviria call status " + info.CallStatus);
			}

			// The source is always typed as private; the destination stays private except in a
			// started or receiving call. For example, receiving a group call from 100 to 9 yields
			// an Rx call from private 100 to group 9, both shown in decimal.
			RadioIdType src = RadioIdType.Private;
			RadioIdType dst = RadioIdType.Private;

			if (info.CallStatus == CalviriaMobileCallManager.CallStatus.Started)
			{
				src = RadioIdType.Private;
				dst = this.GetRadioIdType(info.CallType);
			}
			else if (info.CallStatus == CalviriaMobileCallManager.CallStatus.Receiving)
			{
				src = RadioIdType.Private;
				dst = this.GetRadioIdType(info.CallType);
			}

			var fromRadioId = new RadioId(info.SrcId, src, RadioIdDisplayType.Dec);
			var toRadioId = new RadioId(info.DstId, dst, RadioIdDisplayType.Dec);
			var call = new RadioCallInfo(direction, fromRadioId, toRadioId);
			return call;
		}

		private RadioIdType GetRadioIdType(CallType type)
		{
			switch (type)
			{
				case CallType.Group:
				case CallType.AllCall:
				case CallType.EmergencyGroup:
				case CallType.PriorityGroup:
				case CallType.PriorityAllCall:
					return RadioIdType.Group;
				case CallType.Private:
				case CallType.PriorityPrivate:
				case CallType.RemoteMonitor:
					return RadioIdType.Private;
				// Reserve calls are classed as group calls, alongside the other group-style types.
				case CallType.Reserve:
					return RadioIdType.Group;
				default:
					throw new ArgumentException("unhandled call type " + type);
			}
		}

		public bool IsCalling()
		{
			var info = this.callManager.CurrentCallInfo;
			// Only a started (transmitting) call counts; a receiving call returns false.
			return info.CallStatus == CalviriaMobileCallManager.CallStatus.Started;
		}

		#endregion

		public void Dispose()
		{
			// A new delegate over the same method and instance is equal to the one added, so this
			// removes the earlier subscription.
			this.callManager.CallInfoChanged -= new CallInfoChanged(callManager_CallInfoChanged);
		}
	}
}
