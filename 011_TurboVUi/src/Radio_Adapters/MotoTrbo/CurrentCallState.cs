using System;
using mototrbo_lib;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    /// <summary>
    /// Contains information about the current state of a call.
    /// </summary>
    public struct CurrentCallState
    {
        /// <summary>
        /// Indicates whether the call is outbound (originated by this radio) or inbound (initiated by another radio or network device)
        /// Possible values are:
        /// CALL_DIRECTION.OUTBOUND
        /// CALL_DIRECTION.INBOUND
        /// </summary>
        public CALL_DIRECTION callDirection;

        public User callInit;

        public User callFrom;
        
        /// <summary>
        /// Zero after Reset.
        /// </summary>
        public uint group;
        
        /// <summary>
        /// The instant at which the call was either initiated or answered
        /// </summary>
        public DateTime beginTime;

        public XCMP.XCMP_CALLCTRL_CALLTYPE callType;

        /// <summary>
        /// Copies each field into a fresh struct; User fields are copied as values, so a
        /// reference-type User stays shared with the source state.
        /// </summary>
        public CurrentCallState(CurrentCallState copy) : this()
        {
            callDirection = copy.callDirection;
            callInit = copy.callInit;
            callFrom = copy.callFrom;
            group = copy.group;
            beginTime = copy.beginTime;
            callType = copy.callType;
        }

        /// <summary>
        /// Returns every field to its idle default; beginTime of DateTime.MinValue marks that no
        /// call has begun.
        /// </summary>
        public void Reset()
        {
            callDirection = CALL_DIRECTION.OUTBOUND;
            callInit = User.CreateUnknownId();
            callFrom = User.CreateUnknownId();
            group = 0;
            beginTime = DateTime.MinValue;
            callType = default(XCMP.XCMP_CALLCTRL_CALLTYPE);
        }

        public override string ToString()
        {
            // String building may call ToString on callInit and callFrom; any exception yields an
            // empty string so logging never throws.
            try
            {
                return callType + " " + callDirection + " Init=" + callInit + " From=" + callFrom + " Group=" + group;
            }
            catch
            {
                return "";
            }
        }
    }
}
