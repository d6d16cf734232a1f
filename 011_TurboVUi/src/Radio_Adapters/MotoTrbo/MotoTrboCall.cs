/*
 * Implements IRadioCall by forwarding each call request to the static Mototrbo_Controller and
 * caching the latest call state that the controller reports. The constructor subscribes to the
 * controller's static OnCallStatusChange event, converts each new state into a RadioCallInfo and
 * raises OnCurrentCallInfoChange with the owning IRadio. In analog signaling mode, private, group
 * and all calls fall back to DefaultCall, which keys the radio with an unknown user ID.
 */
namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    public class MotoTrboCall : IRadioCall
    {
        private IRadio iradio = null;
        public event IRadioDel OnCurrentCallInfoChange;

        private RadioCallInfo radioCallInfo = new RadioCallInfo();


        public MotoTrboCall( IRadio iradio )
        {
            this.iradio = iradio;
            // Because the event is static, every MotoTrboCall that has been constructed is
            // notified of every status change.
            Mototrbo_Controller.OnCallStatusChange += new OnCallStatusChangeDel( Mototrbo_Controller_OnCallStatusChange );
        }

        /// <summary>
        /// Channel and zone are ignored; the converted state is stored before handlers run, so
        /// GetCurrentCallInfo called from a handler already returns the new value.
        /// </summary>
        void Mototrbo_Controller_OnCallStatusChange( CurrentCallState callstate, ushort chan, ushort zone )
        {
            radioCallInfo = CallStateConverter.ToRadioCallInfo( callstate );

            if( OnCurrentCallInfoChange != null ) OnCurrentCallInfoChange( iradio );
        }

        public bool DefaultCall()
        {
            return Mototrbo_Controller.KeyRadio( User.CreateUnknownId() );
        }

        /// <summary>
        /// In analog mode the privateId is dropped and a default call is made; otherwise the ID is
        /// tagged with the address type from GetRadioTypeFromSignalMode.
        /// </summary>
        public bool PrivateCall( uint privateId )
        {
            //For Analog, if the private option is chosen, change to unknown
            if( Mototrbo_Controller.GetCurrentSignalMode() == mototrbo_lib.XCMP.RSTATUS_SIGNALING_MODE.ANALOG )
                return ( (IRadioCall)this ).DefaultCall();
            else
                return Mototrbo_Controller.KeyRadio( User.CreateRadioId( GetRadioTypeFromSignalMode(), privateId, "" ) );
        }

        /// <summary>
        /// Picks the remote address type by signaling mode: ZONE_CHANNEL_PATCH in analog,
        /// RADIO_ID_ALIAS otherwise; CallAlert relies on this as well, since it has no analog
        /// fallback of its own.
        /// </summary>
        private mototrbo_lib.XCMP.XCMP_CALLCTRL_REMOTE_ADDR_TYPE GetRadioTypeFromSignalMode()
        {
            //For MotoTrbo, check to see if we are in Analog.  If so, we want to use a different ADDDR_TYPE to match what the radio expects
            if( Mototrbo_Controller.GetCurrentSignalMode() == mototrbo_lib.XCMP.RSTATUS_SIGNALING_MODE.ANALOG )
            {
                return mototrbo_lib.XCMP.XCMP_CALLCTRL_REMOTE_ADDR_TYPE.ZONE_CHANNEL_PATCH;
            }
            else
            {
                return mototrbo_lib.XCMP.XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO_ID_ALIAS;
            }
        }

        public bool GroupCall( uint groupId )
        {
            //For Analog, if the group option is chosen, change to unknown
            if( Mototrbo_Controller.GetCurrentSignalMode() == mototrbo_lib.XCMP.RSTATUS_SIGNALING_MODE.ANALOG )
                return ( (IRadioCall)this ).DefaultCall();
            else
                return Mototrbo_Controller.KeyRadio( User.CreateGroupId( groupId, "" ) );
        }

        public bool AllCall()
        {
            //For Analog, if the All option is chosen, change to unknown
            if( Mototrbo_Controller.GetCurrentSignalMode() == mototrbo_lib.XCMP.RSTATUS_SIGNALING_MODE.ANALOG )
                return ( (IRadioCall)this ).DefaultCall();
            else
                return Mototrbo_Controller.KeyRadio( User.CreateAllCall() );
        }

        /// <summary>
        /// Every call type is ended the same way, by de-keying; the result is whatever the
        /// controller reports.
        /// </summary>
        public bool EndCall()
        {
            return Mototrbo_Controller.DeKeyRadio();
        }

        public bool CallAlert( uint privateId )
        {
            return Mototrbo_Controller.CallAlert( User.CreateRadioId( GetRadioTypeFromSignalMode(), privateId, "" ) );
        }

        /// <summary>
        /// Returns the state cached from the last status event, or the initial empty RadioCallInfo
        /// if no event has arrived yet.
        /// </summary>
        public RadioCallInfo GetCurrentCallInfo()
        {
            return radioCallInfo;
        }

        public bool IsCalling()
        {
            return Mototrbo_Controller.IsRadioKeyed();
        }
    }
}
