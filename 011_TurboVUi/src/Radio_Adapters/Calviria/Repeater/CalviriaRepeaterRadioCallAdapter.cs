/*
 * Adapts a Calviria repeater's call control to the generic IRadioCall interface. Outgoing call
 * requests go straight to RequestToKey, RequestToDekey or SendAlertCall. Status reports come back
 * through the RepeaterCallStatus event, which the constructor subscribes to. Each report replaces
 * currentCallInfo with a new RadioCallInfo and then raises OnCurrentCallInfoChange with the owning
 * radio, so listeners can read the new state through GetCurrentCallInfo or IsCalling. Until the
 * first report arrives, the stored call info is an empty RadioCallInfo.
 */
using System;
using Calviria.Services.RadioControl;
using Calviria.Repeater;
using FileLogLib;
using TurboVUi.Radio_Adapters.GenericRadio;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    public class CalviriaRepeaterRadioCallAdapter : IRadioCall, IDisposable
    {
        public event IRadioDel OnCurrentCallInfoChange;

        private readonly CalviriaRepeaterCallControl callControl;
        /// <summary>
        /// Replaced wholesale on each status report and never changed in place, so a reference
        /// handed out by GetCurrentCallInfo keeps the state it had when it was read.
        /// </summary>
        private RadioCallInfo currentCallInfo;
        private readonly CallType defaultCallType;
        private readonly uint defaultCallId;
        private readonly byte caiNetworkId;
        private readonly IRadio radio;

        public CalviriaRepeaterRadioCallAdapter(
            IRadio radio,
            CalviriaRepeaterCallControl callControl,
            byte caiNetworkId,
            uint defaultCallId,
            CallType callType)
        {
            if (callControl == null)
                throw new ArgumentNullException("callControl");

            if (radio == null)
                throw new ArgumentNullException("radio");

            this.caiNetworkId = caiNetworkId;
            this.radio = radio;
            currentCallInfo = new RadioCallInfo();
            this.callControl = callControl;
            // Subscribing here means status reports can arrive as soon as construction finishes,
            // so currentCallInfo is set just before this line.
            this.callControl.RepeaterCallStatus += new RepeaterCallStatusHandler(callControl_RepeaterCallStatus);
            this.defaultCallId = defaultCallId;
            this.defaultCallType = callType;
        }

        private void callControl_RepeaterCallStatus(uint srcId, uint dstId, CalviriaRepeaterCallControl.RadioStatus status, CallType callType)
        {
            // Call types that no case below lists keep RadioIdType.Default for the destination.
            RadioIdType mtype = RadioIdType.Default;
            switch (callType)
            {
                case CallType.Group:
                case CallType.EmergencyGroup:
                case CallType.PriorityGroup:
                case CallType.AllCall:
                case CallType.PriorityAllCall:
                    mtype = RadioIdType.Group;
                    break;
                case CallType.Private:
                case CallType.RemoteMonitor:
                case CallType.PriorityPrivate:
                    mtype = RadioIdType.Private;
                    break;
            }
            // The source is always treated as an individual radio, whatever the call type.
            RadioId src = new RadioId(srcId, RadioIdType.Private, RadioIdDisplayType.Dec);
            RadioId dst = new RadioId(dstId, mtype, RadioIdDisplayType.Dec);
            // Remote monitor calls are reported as Monitor whatever the repeater status is, so the
            // status switch is skipped for them.
            if (callType == CallType.RemoteMonitor)
            {
                currentCallInfo = new RadioCallInfo(RadioCallDirection.Monitor, src, dst);
            }
            else
            {
                // A status value with no case here leaves currentCallInfo as it was, but the
                // change event below still fires.
                switch (status)
                {
                    case CalviriaRepeaterCallControl.RadioStatus.Idle:
                        currentCallInfo = new RadioCallInfo(RadioCallDirection.None, src, dst);
                        break;
                    case CalviriaRepeaterCallControl.RadioStatus.Tx:
                        currentCallInfo = new RadioCallInfo(RadioCallDirection.Tx, src, dst);
                        break;
                    case CalviriaRepeaterCallControl.RadioStatus.Rx:
                        currentCallInfo = new RadioCallInfo(RadioCallDirection.Rx, src, dst);
                        break;
                    case CalviriaRepeaterCallControl.RadioStatus.HangTime:
                        currentCallInfo = new RadioCallInfo(RadioCallDirection.Hang, src, dst);
                        break;

                }


            }
            if (OnCurrentCallInfoChange != null)
            {
                OnCurrentCallInfoChange(radio);
            }
        }

        public bool DefaultCall()
        {
            // Uses the call id and type given to the constructor, so the repeater keys up on the
            // configured default target.
            return callControl.RequestToKey(defaultCallId, defaultCallType);
        }

        public bool PrivateCall(uint privateId)
        {
            return callControl.RequestToKey(privateId, CallType.Private);
        }

        public bool GroupCall(uint groupId)
        {
            return callControl.RequestToKey(groupId, CallType.Group);
        }

        public bool AllCall()
        {
            // All calls carry destination id 0.
            return callControl.RequestToKey(0, CallType.AllCall);
        }

        public bool EndCall()
        {
            return callControl.RequestToDekey();
        }

        public bool CallAlert(uint privateId)
        {
            return callControl.SendAlertCall(privateId);
        }


        public RadioCallInfo GetCurrentCallInfo()
        {
            return currentCallInfo;
        }

        public bool IsCalling()
        {
            // True only while this side is transmitting; Rx, Hang and Monitor all count as not
            // calling.
            return currentCallInfo.CallDirection == RadioCallDirection.Tx;
        }

        public void Dispose()
        {
            callControl.Dispose();
        }
    }
}
