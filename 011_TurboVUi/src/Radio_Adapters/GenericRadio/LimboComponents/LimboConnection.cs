/*
 * Wraps an IRadioConnection so callers hold one stable object while the real connection comes and
 * goes. While in limbo, every query is answered by an EmptyConnection placeholder; otherwise the
 * real connection answers. Connected and Disconnected events from the active source are re-raised
 * as this object's events, so handlers attached here survive switches between the two sources.
 */
using System;

namespace TurboVUi.Radio_Adapters.GenericRadio.LimboComponents
{
    public class LimboConnection : IRadioConnection, ILimboComponent, IDisposable
    {
        public event IRadioDel Connected;
        public event IRadioDel Disconnected;        

        public LimboConnection()
            : this(null)
        {
        }

        public LimboConnection(IRadioConnection connection)
        {
            // Starts in limbo even when a connection is supplied, so the placeholder answers until
            // IsInLimbo is set false or SetComponent runs.
            this.isInLimbo = true;
            this.connection = connection;            
            this.empty = new EmptyAdapter.EmptyConnection();
            RegisterEvents();
        }

        void UnregisterEvents()
        {
            // Chooses the source by the raw flag, as RegisterEvents does, so it detaches from the
            // same source that was attached earlier.
            IRadioConnection component = isInLimbo ? empty : connection;
            component.Connected -= component_Connected;
            component.Disconnected -= component_Disconnected;
        }

        void RegisterEvents()
        {
            IRadioConnection component = isInLimbo ? empty : connection;
            component.Connected += component_Connected;
            component.Disconnected += component_Disconnected;
        }

        void component_Connected(IRadio radio) { if (Connected != null) Connected(radio); }
        void component_Disconnected(IRadio radio) { if (Disconnected != null) Disconnected(radio); }        

        public bool IsRadioConnected()
        {
            // IsInLimbo also treats a null connection as limbo, so queries fall back to the
            // placeholder.
            return IsInLimbo ? empty.IsRadioConnected() : connection.IsRadioConnected();
        }
        public UInt32 GetRadioId()
        {
            return IsInLimbo ? empty.GetRadioId() : connection.GetRadioId();
        }
        public string GetRadioModel()
        {
            return IsInLimbo ? empty.GetRadioModel() : connection.GetRadioModel();
        }
        public string GetRadioSerialNumber()
        {
            return IsInLimbo ? empty.GetRadioSerialNumber() : connection.GetRadioSerialNumber();
        }
        public RadioVersion GetRadioVersion()
        {
            return IsInLimbo ? empty.GetRadioVersion() : connection.GetRadioVersion();
        }
        /// <summary>
        /// Disposes the placeholder, and the current connection if one is set.
        /// </summary>
        public void Dispose()
        {
            this.empty.Dispose();
            if (this.connection != null)
                this.connection.Dispose();
        }

        #region ILimboComponent Members

        bool isInLimbo;
        IRadioConnection connection;
        EmptyAdapter.EmptyConnection empty;

        public bool IsInLimbo
        {
            get { return isInLimbo || connection == null; }
            // Detach, flip, then reattach: handlers move from the old source to the new one in
            // that order, so the two sources never both feed these events.
            set { 
                UnregisterEvents();
                isInLimbo = value;
                RegisterEvents();
            }
        }

        public void SetComponent(IRadioConnection component)
        {
            // The connection must be assigned before leaving limbo, so events register on the new
            // component. A previously set connection is unsubscribed and replaced without being
            // disposed.
            UnregisterEvents();
            this.connection = component;
            this.IsInLimbo = false;            
        }

        #endregion
    }
}
