/*
 * Converts call state in both directions between the XCMP library's CurrentCallState and the
 * gateway's RadioCallInfo, using UserConverter for individual ids. The two mappings are not exact
 * inverses. CD_CLEAR and CD_HANG both become Hang, and a destination that is not in decimal form
 * comes back as a group call to an unknown id.
 */
using System;
using mototrbo_lib.XCMP;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    class CallStateConverter
    {
        public static RadioCallInfo ToRadioCallInfo(CurrentCallState callstate)
        {
            // Any call direction not tested below stays None.
            RadioCallDirection direction = RadioCallDirection.None;
            if (callstate.callDirection == CALL_DIRECTION.CD_NO_CALL)
                direction = RadioCallDirection.None;
            else if (callstate.callDirection == CALL_DIRECTION.CD_MONITOR)
                direction = RadioCallDirection.Rx;
            else if (callstate.callDirection == CALL_DIRECTION.CD_TRANSMIT)
                direction = RadioCallDirection.Tx;
            else if (callstate.callDirection == CALL_DIRECTION.CD_HANG || callstate.callDirection == CALL_DIRECTION.CD_CLEAR)
                direction = RadioCallDirection.Hang;

            RadioId src = UserConverter.ToRadioId(callstate.callFrom);
            RadioId dst = null;

            // A nonzero group number marks a group call. Otherwise the call initiator is used as
            // the destination.
            if (callstate.group != 0)
            {
                dst = new RadioId(callstate.group, RadioIdType.Group, RadioIdDisplayType.Dec);
            }
            else
            {
                dst = UserConverter.ToRadioId(callstate.callInit);
            }

            RadioCallInfo info = new RadioCallInfo(direction, src, dst);
            return info;
        }

        public static CurrentCallState ToCurrentCallState(RadioCallInfo callinfo)
        {
            CurrentCallState state = new CurrentCallState();
            // The start time is set to the moment of conversion, not to when the call actually
            // began.
            state.beginTime = DateTime.UtcNow;

            // Only decimal ids are carried over. For a group destination, the group number is
            // taken back from the converted user's id.
            if (callinfo.DstId.IdType == RadioIdType.Group && callinfo.DstId.DisplayType == RadioIdDisplayType.Dec)
            {
                state.callType = XCMP_CALLCTRL_CALLTYPE.XCMP_CALLCTRL_GROUP_CALL;
                state.callInit = UserConverter.ToUser(callinfo.DstId);
                state.group = (uint)state.callInit.id;
            }
            else if (callinfo.DstId.IdType == RadioIdType.Private && callinfo.DstId.DisplayType == RadioIdDisplayType.Dec)
            {
                state.callType = XCMP_CALLCTRL_CALLTYPE.XCMP_CALLCTRL_USER_TO_USER_CALL;
                state.callInit = UserConverter.ToUser(callinfo.DstId);
                state.group = 0;
            }
            else
            {
                // Any other id type or display type is sent as a group call to an unknown user
                // with group 0.
                state.callType = XCMP_CALLCTRL_CALLTYPE.XCMP_CALLCTRL_GROUP_CALL;
                state.callInit = User.CreateUnknownId();
                state.group = 0;
            }

            if (callinfo.CallDirection == RadioCallDirection.None)
            {
                state.callDirection = CALL_DIRECTION.CD_NO_CALL;
            }

            // The Monitor direction matches none of these branches, so callDirection keeps
            // whatever value a new CurrentCallState holds.
            if (callinfo.CallDirection == RadioCallDirection.Rx)//local is rx
            {
                state.callDirection = CALL_DIRECTION.CD_MONITOR;
            }
            else if (callinfo.CallDirection == RadioCallDirection.Tx)
            {
                state.callDirection = CALL_DIRECTION.CD_TRANSMIT;
            }
            else if (callinfo.CallDirection == RadioCallDirection.Hang)
            {
                state.callDirection = CALL_DIRECTION.CD_HANG;
            }

            state.callFrom = UserConverter.ToUser(callinfo.SrcId);
            return state;
        }
    }
}
