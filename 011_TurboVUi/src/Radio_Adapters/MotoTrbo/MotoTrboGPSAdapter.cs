/*
 * Turns MotoTrbo location traffic into the IRadioGPS event model. The constructor opens the
 * MotoTrboGPS link on port 4001 and subscribes to its callbacks, and the public request methods
 * pass straight through to that link. Each incoming location report is sorted by its message type
 * to raise the matching reply event. Then, only if the report succeeded, it is forwarded as a
 * GPSLocation through OnReceiveGPS.
 */
using System;
using MototrboProtocols;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    public class MotoTrboGPSAdapter : IRadioGPS
    {
        public event OnReceiveGPSDel OnReceiveGPS;
        public event OnRequestPositionReply OnRequestPositionReply;
        public event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;
        public event OnTriggeredPositionReply OnTriggeredPositionReply;
        public event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;

        readonly MotoTrboGPS motoTrboGPS;

        /// <summary>
        /// The port and callbacks are set once here, so each adapter instance owns one connected
        /// MotoTrboGPS until Dispose releases it.
        /// </summary>
        public MotoTrboGPSAdapter()
        {
            motoTrboGPS = new MotoTrboGPS();
            motoTrboGPS.Connect(4001); //4001 = GPS Port
            motoTrboGPS.OnLocationReceive += motoTrboGPS_OnLocationReceive;
            motoTrboGPS.OnLocationSend += motoTrboGPS_OnLocationSend;
        }

        protected void FireOnPushReply(uint radioId, bool pushConfiguredSuccessfully)
        {
            if (OnTriggeredPositionReply != null) OnTriggeredPositionReply.Invoke(this, radioId, pushConfiguredSuccessfully);
        }

        protected void FireOnRequestPositionReply(uint radioId)
        {
            if (OnRequestPositionReply != null) OnRequestPositionReply.Invoke(this, radioId);
        }

        protected void FireOnCancelPushReply(uint radioid, bool cancelled)
        {
            if (OnTriggeredPositionStopReply != null) OnTriggeredPositionStopReply.Invoke(this, radioid, cancelled);
        }

        protected void FireOnPushedLocationUpdate(uint radioid)
        {
            if (OnTriggeredPositionUpdate != null) OnTriggeredPositionUpdate.Invoke(this, radioid);
        }

        /// <summary>
        /// Reports the stop with the cancelled flag hard-wired to true.
        /// </summary>
        protected void FireOnPushLocationStopReply(uint radioid)
        {
            if (OnTriggeredPositionStopReply != null) OnTriggeredPositionStopReply.Invoke(this, radioid, true);
        }
        
        void motoTrboGPS_OnLocationSend(uint radio, LRRPDocumentMsg docMsg, LRRPDocumentType docType)
        {

        }

        /// <summary>
        /// A null report raises nothing. Otherwise the reply event is chosen by docMsg before the
        /// result code is checked, so a failed triggered update still raises
        /// OnTriggeredPositionUpdate but no OnReceiveGPS. Message types other than the three listed
        /// raise no reply event.
        /// </summary>
        void motoTrboGPS_OnLocationReceive(uint radio, LRRPDocumentMsg docMsg, LRRPDocumentType docType, LRRPReportDocumentBody locationReport)
        {
            if (locationReport != null)
            {
                // The timestamp is the receiver's universal time, not a time read from the report,
                // and the last argument is always 0.
                GPSLocation r =
                    new GPSLocation
                    (
                     SettingsManager.GetUniversalDateTime(),
                     locationReport.Lat,
                     locationReport.Long,
                     locationReport.SpeedMph,
                    0
                     );

                if (docMsg == LRRPDocumentMsg.ImmLocReq)
                    FireOnRequestPositionReply(radio);
                else if (docMsg == LRRPDocumentMsg.TriggeredLocReq)
                    FireOnPushedLocationUpdate(radio);
                else if (docMsg == LRRPDocumentMsg.TriggeredLocStop)
                    FireOnPushLocationStopReply(radio);

                if (locationReport.ResultCode == LRRPReportResultCode.Success)
                {
                    if (OnReceiveGPS != null) OnReceiveGPS.Invoke(this,
                        radio, r);
                }
            }
        }

        public void RequestPositionAsync(uint id)
        { motoTrboGPS.ImmediateLocationRequest(id); }

        public void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency)
        { motoTrboGPS.SendTriggeredLocationRequest(radioId, pushFrequency); }

        public void StopTriggeredPositionUpdates(uint radioId)
        { motoTrboGPS.SendTriggeredLocationStop(radioId); }

        public void Dispose()
        { motoTrboGPS.Dispose(); }

    }
}
