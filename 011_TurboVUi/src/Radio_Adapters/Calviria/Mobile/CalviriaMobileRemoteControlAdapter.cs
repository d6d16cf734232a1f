/*
 * Exposes the Calviria mobile registration manager and radio control through IRadioRemoteControl.
 * Remote monitor, enable, disable and radio-check calls pass straight to the radio control and
 * return its result. The adapter subscribes to the manager's status updates on construction and
 * unsubscribes in Dispose. Neither injected object is disposed here.
 */
using System;
using System.Net;
using Calviria.Mobile;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{    
    /// <summary>
    /// Adapts Calviria mobile registration and control to IRadioRemoteControl, turning IP-based
    /// status into radio ids.
    /// </summary>
    public class CalviriaMobileRemoteControlAdapter : IRadioRemoteControl, IDisposable
    {
        private readonly MobileRadioRegistrationManager radioRegistration;
        private readonly CalviriaMobileRadioControl radioControl;

        public event OnAvailabilityChangeDel OnAvailabilityChange;
        public event OnReceiveEmergencyDel OnReceiveEmergency;

        public CalviriaMobileRemoteControlAdapter(MobileRadioRegistrationManager radioRegistration, CalviriaMobileRadioControl radioControl)
        {
            // Both dependencies are required, so a null fails at construction rather than at first
            // use.
            if (radioRegistration == null)
                throw new ArgumentNullException("radioRegistration");
            if (radioControl == null)
                throw new ArgumentNullException("radioControl");

            this.radioRegistration = radioRegistration;
            this.radioControl = radioControl;

            this.radioRegistration.RadioStatusUpdate += radioRegistration_RadioStatusUpdate;
        }

        /// <summary>
        /// Does nothing when there are no subscribers. Otherwise the IP is converted to a radio id
        /// and reported as a private id shown in decimal, with isOnline mapped to Online or
        /// Offline.
        /// </summary>
        void radioRegistration_RadioStatusUpdate(IPAddress radioIP, bool isOnline)
        {
            if (OnAvailabilityChange != null)
            {
                uint radioId = global::Calviria.CalviriaUtil.RadioIdFromIp(radioIP);
                RadioId rId = new RadioId(radioId,RadioIdType.Private,RadioIdDisplayType.Dec);
                RadioAvailabilityEnum status = (isOnline) ? RadioAvailabilityEnum.Online : RadioAvailabilityEnum.Offline;
                OnAvailabilityChange(rId, status);
            }
        }

        public bool RemoteMonitor(uint id)
        {
            return this.radioControl.RemoteMonitor(id);
        }

        public bool RemoteEnable(uint id)
        {
            return this.radioControl.RemoteEnable(id);
        }

        public bool RemoteDisable(uint id)
        {
            return this.radioControl.RemoteDisable(id);
        }

        public bool RemoteRadioCheck(uint id)
        {
            return this.radioControl.RemoteRadioCheck(id);                
        }

        public void Dispose()
        {
            this.radioRegistration.RadioStatusUpdate -= radioRegistration_RadioStatusUpdate;
        }
    }
}
