// Older copies of EmptyTextMsg and EmptyGps, for an earlier IRadioTextMsg/IRadioGPS; kept out of
// the build (README): EmptyTextMsg.cs and EmptyGps.cs hold the current ones.
using System.Collections.Generic;
using System.Windows.Forms;

namespace TurboVUi.Radio_Adapters.EmptyAdapter
{
    #region Empty TextMsg Class

    /// <summary>
    /// A text-message part that does nothing: every send reports failure, and no messages are ever
    /// held.
    /// </summary>
    public class EmptyTextMsg : IRadioTextMsg
    {
        public bool SendTextMsgToRadio(uint id, string msg)
        {
            return false;
        }

        public bool SendGpsTextMsgToRadio(uint id)
        {
            return false;
        }

        public List<RadioTextMessage> GetAllReceivedMessages()
        {
            return new List<RadioTextMessage>();
        }

        public bool SendTextMsgToDispatcher(string msg)
        {
            return false;
        }

        #region IRadioTextMsg Members

        /// <summary>
        /// The event accessors drop the handlers, so no subscriber is kept and neither event can be
        /// raised.
        /// </summary>
        public event OnSentTextDel OnSentTextMsg
        {
            add { }
            remove { }
        }

        public event OnReceieveTextDel OnReceivedTextMsg
        {
            add { }
            remove { }
        }

        #endregion
    }
    #endregion

    #region Empty GPS Class

    /// <summary>
    /// A GPS part with no fix: it reports no GPS and no new data.
    /// </summary>
    public class EmptyGps : IRadioGPS
    {
        public EmptyGps()
        {
        }

        #region IRadioGPS Members

        public RadioGPSlatlon GetGpsLocation()
        {
            // A zero position is returned even though isGPSAvailable says none exists.
            return new RadioGPSlatlon(0.000, 0.0000);
        }

        public bool isGPSAvailable()
        {
            return false;
        }

        public bool HasNewGps()
        {
            return false;
        }

        /// <summary>
        /// The handler is only stored, and nothing here invokes it.
        /// </summary>
        public OnGPSchangeDel OnGPSchange { get; set; }

        #endregion
    }
    #endregion

}
