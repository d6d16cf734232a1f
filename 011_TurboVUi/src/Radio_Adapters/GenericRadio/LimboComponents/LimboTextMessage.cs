/*
 * Stands in for a text-message component that may not exist yet. While the object is in limbo,
 * sends go to an EmptyTextMsg and that object's events are relayed. Once SetComponent supplies a
 * real IRadioTextMsg, the event handlers move to it and sends are forwarded there. Subscribers
 * attach to this object's own events, which stay the same across the switch. The isInLimbo flag
 * decides which inner object holds the handlers, so it should change only through the IsInLimbo
 * setter, which detaches from the old target before attaching to the new one.
 */
using System;
using TurboVUi.Radio_Adapters.GenericRadio;
using FileLogLib;
using TurboVUi.Radio_Adapters.EmptyAdapter;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
    public class LimboTextMessage : IRadioTextMsg, ILimboComponent, IDisposable
    {
        #region IRadioTextMsg Members

        public event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;

        public event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;

        public event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        #endregion

        private IRadioTextMsg tms;
        private EmptyTextMsg empty;
        private bool isInLimbo = true;

        public LimboTextMessage()
            : this(null)
        {
        }

        public LimboTextMessage(IRadioTextMsg tms)
        {
            this.tms = tms;
            empty = new EmptyTextMsg();
            RegisterEvents();
        }

        void UnregisterEvents()
        {
            // Reads the raw flag rather than the IsInLimbo property, so the target is the one that
            // RegisterEvents last attached to.
            IRadioTextMsg current = isInLimbo ? empty : tms;
            current.OnReceivePrivateTextMessage -= new OnReceiveRadioTextMessageDel(component_OnReceiveTextMessage);
            current.OnReceivedGroupText -= new OnReceivedRadioGroupTextMessageDel(component_OnReceivedGroupText);
            current.OnReceiveTextMessageAck -= new OnReceiveTextMessageAckDel(component_OnReceiveTextMessageAck);
        }

        void RegisterEvents()
        {
            IRadioTextMsg current = isInLimbo ? empty : tms;
            current.OnReceivePrivateTextMessage += new OnReceiveRadioTextMessageDel(component_OnReceiveTextMessage);
            current.OnReceiveTextMessageAck += new OnReceiveTextMessageAckDel(component_OnReceiveTextMessageAck);
            current.OnReceivedGroupText += new OnReceivedRadioGroupTextMessageDel(component_OnReceivedGroupText);
        }

        void component_OnReceivedGroupText(RadioId srcRadio, RadioId groupId, string text)
        {
            if (OnReceivedGroupText != null)
            {
                OnReceivedGroupText(srcRadio, groupId, text);
            }
        }

        #region IRadioTextMsg Members

        void component_OnReceiveTextMessage(RadioId id, string text)
        {
            if (OnReceivePrivateTextMessage != null) OnReceivePrivateTextMessage(id, text);
        }

        void component_OnReceiveTextMessageAck(bool success, RadioId id, ushort tmsId)
        {
            if (OnReceiveTextMessageAck != null) OnReceiveTextMessageAck(success, id, tmsId);
        }



        public bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            // Goes through the property, so a null tms falls back to the empty sender even when
            // the flag is false.
            return IsInLimbo ? empty.SendPrivateTextMessage(privateId, text, out tmsId) : tms.SendPrivateTextMessage(privateId, text, out tmsId);
        }

        public void SendGroupTextMessage(uint groupId, string text)
        {
            if (IsInLimbo) empty.SendGroupTextMessage(groupId, text); else tms.SendGroupTextMessage(groupId, text);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // A null tms fails the is check and is skipped.
            if (empty is IDisposable) ((IDisposable)empty).Dispose();
            if (tms is IDisposable) ((IDisposable)tms).Dispose();
        }

        #endregion

        #region ILimboComponent Members

        public bool IsInLimbo
        {
            get
            {
                // True when the flag is set or no component exists. For example, after the
                // parameterless constructor, tms is null and this stays true.
                return isInLimbo || tms == null ? true : false;
            }
            set
            {
                // Setting false while tms is null makes RegisterEvents attach to a null target, so
                // a component must be supplied first.
                UnregisterEvents();
                isInLimbo = value;
                RegisterEvents();
            }
        }

        public void SetComponent(IRadioTextMsg component)
        {
            // This detach must happen before tms is replaced; otherwise the setter's own detach
            // would target the new component and leave the handlers on the old one.
            UnregisterEvents();
            this.tms = component;
            IsInLimbo = false;
        }

        #endregion
    }
}
