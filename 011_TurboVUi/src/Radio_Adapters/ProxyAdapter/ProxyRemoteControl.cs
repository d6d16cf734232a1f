/*
 * Passes remote-control commands and events between callers and an inner IRadioRemoteControl. Each
 * of the four commands is forwarded with the same id, and any exception is logged and turned into
 * false. Events from the inner control are re-raised from this object, and the emergency event
 * names the proxy radio as its sender.
 */
using System;
using FileLogLib;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    public class ProxyRemoteControl : IRadioRemoteControl
    {
        public event OnAvailabilityChangeDel OnAvailabilityChange;
        public event OnReceiveEmergencyDel OnReceiveEmergency;

        ProxyRadio proxyRadio;
        IRadioRemoteControl remoteControl;

        /// <summary>
        /// Subscribes to the inner control's events here, so events flow through this object from
        /// construction on; a null remoteControl makes these subscriptions throw.
        /// </summary>
        public ProxyRemoteControl(ProxyRadio radio, IRadioRemoteControl remoteControl)
        {
            proxyRadio = radio;
            this.remoteControl = remoteControl;

            remoteControl.OnAvailabilityChange +=new OnAvailabilityChangeDel(remoteControl_OnAvailabilityChange);
            remoteControl.OnReceiveEmergency += new OnReceiveEmergencyDel(remoteControl_OnReceiveEmergency);
        }

       

        /// <summary>
        /// Sends proxyRadio instead of the incoming iradio, so subscribers see the proxy rather
        /// than the wrapped radio; radioid is passed on unchanged.
        /// </summary>
        void remoteControl_OnReceiveEmergency(IRadio iradio, RadioId radioid)
        {
            try
            {
                if (OnReceiveEmergency != null)
                    OnReceiveEmergency(proxyRadio, radioid);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Passed on as is, since neither argument refers to a radio object.
        /// </summary>
        void remoteControl_OnAvailabilityChange(RadioId radioId, RadioAvailabilityEnum status)
        {
            try
            {
                if (OnAvailabilityChange != null)
                    OnAvailabilityChange(radioId, status);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
        }

        /// <summary>
        /// A false result covers both a refused command and one that threw and was logged.
        /// </summary>
        public bool RemoteMonitor(uint id)
        {
            try
            {
                return remoteControl.RemoteMonitor(id);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Same log-and-return-false handling as RemoteMonitor.
        /// </summary>
        public bool RemoteEnable(uint id)
        {
            try
            {
                return remoteControl.RemoteEnable(id);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Same log-and-return-false handling as RemoteMonitor.
        /// </summary>
        public bool RemoteDisable(uint id)
        {
            try
            {
                return remoteControl.RemoteDisable(id);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Same log-and-return-false handling as RemoteMonitor.
        /// </summary>
        public bool RemoteRadioCheck(uint id)
        {
            try
            {
                return remoteControl.RemoteRadioCheck(id);
            }
            catch (Exception ex)
            {
                FileLog.Error(ex.ToString());
            }
            return false;
        }
    }
}
