using System;
using System.Threading;
using Calviria.Repeater;
using Calviria.Services.RadioControl;
using System.Diagnostics;
using Calviria;
using System.Net;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
	/// <summary>
	/// Provides remote control capabilities for the Calviria Repeater radios.
	/// </summary>
	public class CalviriaRepeaterRemoteControlAdapter : IRadioRemoteControl, IDisposable
	{
		/// <summary>
		/// Raised when availability change occurs.
		/// </summary>
		public event OnAvailabilityChangeDel OnAvailabilityChange;

		/// <summary>
		/// Raised when radio receives an emergency.
		/// Not raised.
		/// </summary>
		public event OnReceiveEmergencyDel OnReceiveEmergency;

		/// <summary>
		/// Enable, disable and monitor each block the calling thread for up to this long. If no
		/// matching ack arrives in time, the call returns false.
		/// </summary>
		private readonly TimeSpan RemoteOpWaitTime = TimeSpan.FromSeconds(10);
		private readonly TimeSpan WaitTimeForRemoteRadioCheck = TimeSpan.FromSeconds(10);

		private readonly CalviriaRepeaterRadioRegistrationService registration;
		private readonly CalviriaRadioControlService radioControlService;
		private readonly byte caiNetworkId;

		/// <summary>
		/// Initializes a new instance of CalviriaRepeaterRemoteControlAdapter class.
		/// </summary>
		/// <param name="caiNetworkId">CAI network ID of the radio system.</param>
		/// <param name="registration">Radio registration service.</param>
		/// <param name="radioControlService">Radio control service.</param>
		public CalviriaRepeaterRemoteControlAdapter(byte caiNetworkId, CalviriaRepeaterRadioRegistrationService registration, CalviriaRadioControlService radioControlService)
		{
			if (registration == null)
				throw new ArgumentNullException("registration");

			if (radioControlService == null)
				throw new ArgumentNullException("radioControlService");

			this.registration = registration;
			this.radioControlService = radioControlService;
			// This handler stays attached until Dispose removes it. Without that call the
			// registration service keeps this adapter reachable and keeps raising availability
			// changes through it.
			this.registration.RadioStatusUpdate += new RadioOnlineUpdateHandler(registration_RadioStatusUpdate);
			this.caiNetworkId = caiNetworkId;
		}

		//Map HSTRP radio registration and unregistration events to CDT radio
		//availability change events.
		void registration_RadioStatusUpdate(CalviriaRepeaterRadioRegistrationService manager, IPAddress radioIp, bool isOnline)
		{
			// The same instance is passed to += in the constructor and to -= in Dispose, and both
			// wrap this one method. Removal in Dispose works because delegates that wrap the same
			// target and method compare equal.
			Console.WriteLine("Radio " + radioIp + " online? " + isOnline);

			if (OnAvailabilityChange != null)
			{
				// The radio ID is recovered from the radio's IP address, which
				// CalviriaUtil.RadioIdToIp builds from an ID and a network ID. It is always reported
				// as a private ID shown in decimal.
				uint id = CalviriaUtil.RadioIdFromIp(radioIp);
				RadioId rid = new RadioId(id, RadioIdType.Private, RadioIdDisplayType.Dec);
				RadioAvailabilityEnum availability = isOnline ? RadioAvailabilityEnum.Online : RadioAvailabilityEnum.Offline;

				OnAvailabilityChange(rid, availability);
			}
		}

		private void Log(string message)
		{
			FileLogLib.FileLog.Debug(message);
		}

		/// <summary>
		/// Remote monitors specified radio by the radio ID.
		/// </summary>
		/// <param name="id">ID of the radio to remote monitor.</param>
		/// <returns></returns>
		public bool RemoteMonitor(uint id)
		{
			// The AutoResetEvent is disposed when this method returns. An ack that arrives late
			// could still reach the handler on another thread, so the handler is detached in the
			// finally block before disposal.
			using (AutoResetEvent signal = new AutoResetEvent(false))
			{
				bool success = false;

				Action<CalviriaRadioControlService, RemoteMonitorAck> del = (service, ack) =>
				{
					// Acks for other radios are ignored, so several calls for different radios can
					// run at once. A second concurrent call for the same radio would also take
					// that radio's ack.
					if (ack.RadioId == id)
					{
						if (ack.Result == RCPResultCode.OK)
							success = true;
						else
						{
							success = false;
							Log("CalviriaRepeaterRemoteControlAdapter.RemoteMonitor: ack=" + ack.Result + " remote monitor on " + ack.RadioId);
						}

						signal.Set();
					}
				};

				this.radioControlService.RemoteMonitorAckReceived += del;

				try
				{
					// The handler is attached before the request is sent, so an ack that comes
					// back immediately is not missed.
					this.radioControlService.RemoteMonitorAsync(id);
					// The timeout result is ignored. success stays false unless a matching Success
					// ack was received.
					signal.WaitOne(RemoteOpWaitTime);
				}
				finally
				{
					this.radioControlService.RemoteMonitorAckReceived -= del;
				}

				return success;
			}
		}

		/// <summary>
		/// Enables specified radio on Calviria Repeater radio system by the radio ID.
		/// </summary>
		/// <param name="id">ID of the radio to enable.</param>
		/// <returns></returns>
		public bool RemoteEnable(uint id)
		{
			using (AutoResetEvent signal = new AutoResetEvent(false))
			{
				bool success = false;

				Action<CalviriaRadioControlService, RadioEnableAck> del = (service, ack) =>
				{
					if (ack.RadioId == id)
					{
						if (ack.Result == RCPResultCode.OK)
							success = true;
						else
						{
							success = false;
							Log("CalviriaRepeaterRemoteControlAdapter.RemoteEnable: ack=" + ack.Result + " enabling " + ack.RadioId);
						}

						signal.Set();
					}
				};

				this.radioControlService.RemoteEnableAckReceived += del;

				try
				{
					this.radioControlService.RemoteEnableAsync(id);
					signal.WaitOne(RemoteOpWaitTime);
				}
				finally
				{
					this.radioControlService.RemoteEnableAckReceived -= del;
				}

				return success;
			}
		}

		/// <summary>
		/// Disables specified radio on Calviria Repeater radio system by the radio ID.
		/// </summary>
		/// <param name="id">ID of the radio to disable.</param>
		/// <returns></returns>
		public bool RemoteDisable(uint id)
		{
			using (AutoResetEvent signal = new AutoResetEvent(false))
			{
				bool success = false;

				Action<CalviriaRadioControlService, RadioDisableAck> del = (service, ack) =>
				{
					if (ack.RadioId == id)
					{
						if (ack.Result == RCPResultCode.OK)
							success = true;
						else
						{
							success = false;
							Log("CalviriaRepeaterRemoteControlAdapter.RemoteDisable: ack=" + ack.Result + " disabling " + ack.RadioId);
						}

						signal.Set();
					}
				};

				this.radioControlService.RemoteDisableAckReceived += del;

				try
				{
					this.radioControlService.RemoteDisableAsync(id);
					signal.WaitOne(RemoteOpWaitTime);
				}
				finally
				{
					this.radioControlService.RemoteDisableAckReceived -= del;
				}

				return success;
			}
		}

		/// <summary>
		/// Determines if specified radio is online in Calviria Repeater radio system.
		/// </summary>
		/// <param name="id">ID of the radio to check.</param>
		/// <returns></returns>
		public bool RemoteRadioCheck(uint id)
		{
			IPAddress ip = CalviriaUtil.RadioIdToIp(id, caiNetworkId);
			// The check request is sent here and again inside the try block, after the handler is
			// attached, so an ack that comes back at once is not missed.
			this.radioControlService.RemoteRadioCheck(id);

			bool isOnline = false;

			using (AutoResetEvent signal = new AutoResetEvent(false))
			{
				Action<CalviriaRadioControlService, RadioCheckAck> del = (rcs, ack) =>
				{
					// Acks for other radios are ignored, as in the other remote operations.
					if (ack.RadioId == id)
					{
						isOnline = ack.Result == RCPResultCode.OK;
						signal.Set();
					}
				};

				try
				{
					this.radioControlService.RemoteRadioCheckAckReceived += del;
					this.radioControlService.RemoteRadioCheck(id);
					signal.WaitOne(WaitTimeForRemoteRadioCheck);
				}
				finally
				{
					this.radioControlService.RemoteRadioCheckAckReceived -= del;
				}
			}

			return isOnline;
		}

		/// <summary>
		/// Releases all resources used.
		/// </summary>
		public void Dispose()
		{
			registration.RadioStatusUpdate -= new RadioOnlineUpdateHandler(registration_RadioStatusUpdate);
		}
	}
}
