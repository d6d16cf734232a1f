/*
 * Forwards every IRadioCall operation to a wrapped call and catches and logs any exception it
 * throws. After a caught exception, callers get false, or a parameterless RadioCallInfo, instead
 * of an error. The wrapped call's OnCurrentCallInfoChange is raised again with the ProxyRadio as
 * argument, so subscribers see the proxy rather than the inner radio.
 */
using FileLogLib;
using System;
namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
	public class ProxyCall : IRadioCall
	{
		private ProxyRadio proxyRadio = null;
		private IRadioCall radioCall = null;
		public event IRadioDel OnCurrentCallInfoChange;

		public ProxyCall(ProxyRadio radio, IRadioCall radioCall)
		{
			proxyRadio = radio;
			this.radioCall = radioCall;
			// radioCall must be non-null; this subscription is made once, in the constructor.
			radioCall.OnCurrentCallInfoChange += RadioCall_OnCurrentCallInfoChange;
		}

		private void RadioCall_OnCurrentCallInfoChange(IRadio radio)
		{
			try
			{
				if (OnCurrentCallInfoChange != null)
				{
					// An exception thrown by a subscriber is logged here rather than passed back
					// to the inner call.
					OnCurrentCallInfoChange(proxyRadio);
				}
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
		}

		public bool DefaultCall()
		{
			try
			{
				return radioCall.DefaultCall();
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			// A caught exception yields the same false as a refused request from the inner call.
			return false;
		}

		public bool PrivateCall(uint privateId)
		{
			try
			{
				return radioCall.PrivateCall(privateId);
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}

		public bool GroupCall(uint groupId)
		{
			try
			{
				return radioCall.GroupCall(groupId);
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}

		public bool AllCall()
		{
			try
			{
				return radioCall.AllCall();
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}

		public bool EndCall()
		{
			try
			{
				return radioCall.EndCall();
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}

		public bool CallAlert(uint privateId)
		{
			try
			{
				return radioCall.CallAlert(privateId);
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}

		public RadioCallInfo GetCurrentCallInfo()
		{
			try
			{
				return radioCall.GetCurrentCallInfo();
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			// On failure the parameterless RadioCallInfo is returned in place of the inner call's
			// data.
			return new RadioCallInfo();
		}

		public bool IsCalling()
		{
			try
			{
				return radioCall.IsCalling();
			}
			catch (Exception ex)
			{
                FileLog.Error(ex.ToString());
			}
			return false;
		}
	}
}
