using System;
using TurboVUi.Radio_Adapters.EmptyAdapter;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
    /// <summary>
    /// A call component that forwards to the real call when one is set, and to an EmptyCall while
    /// in limbo, so that subscribers keep one object while the radio comes and goes.
    /// </summary>
    public class LimboCall : IRadioCall, ILimboComponent, IDisposable
    {
        public event IRadioDel OnCurrentCallInfoChange;

        IRadioCall call;
        readonly EmptyCall empty = new EmptyCall();
        bool isInLimbo = true;

        public LimboCall()
        {
            RegisterEvents();
        }

        // Unregistering must pick the source that registering picked, so it runs before the flag
        // changes, as in the other limbo components.
        IRadioCall Active { get { return isInLimbo ? empty : call; } }

        void RegisterEvents() { Active.OnCurrentCallInfoChange += component_OnCurrentCallInfoChange; }
        void UnregisterEvents() { Active.OnCurrentCallInfoChange -= component_OnCurrentCallInfoChange; }

        void component_OnCurrentCallInfoChange(IRadio radio)
        {
            if (OnCurrentCallInfoChange != null) OnCurrentCallInfoChange(radio);
        }

        IRadioCall Current { get { return IsInLimbo ? empty : call; } }

        public bool DefaultCall() { return Current.DefaultCall(); }
        public bool PrivateCall(uint privateId) { return Current.PrivateCall(privateId); }
        public bool GroupCall(uint groupId) { return Current.GroupCall(groupId); }
        public bool AllCall() { return Current.AllCall(); }
        public bool EndCall() { return Current.EndCall(); }
        public bool CallAlert(uint privateId) { return Current.CallAlert(privateId); }
        public RadioCallInfo GetCurrentCallInfo() { return Current.GetCurrentCallInfo(); }
        public bool IsCalling() { return Current.IsCalling(); }

        public void Dispose()
        {
            if (call is IDisposable) ((IDisposable)call).Dispose();
        }

        public bool IsInLimbo
        {
            get { return isInLimbo || call == null; }
            set
            {
                UnregisterEvents();
                isInLimbo = value;
                RegisterEvents();
            }
        }

        public void SetComponent(IRadioCall component)
        {
            UnregisterEvents(); //Unhook the previous source before it is replaced
            call = component;
            IsInLimbo = false;
        }
    }
}
