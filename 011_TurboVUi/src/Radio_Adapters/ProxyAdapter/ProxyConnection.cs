/*
 * Wraps an IRadioConnection so that failures in the wrapped connection are logged instead of
 * thrown. Connected and Disconnected are re-raised with the proxy radio as the sender, so
 * listeners see the proxy and not the inner radio. Every query catches any exception, logs it and
 * returns a fallback: false, an empty string, zero or a version of all zeros with an empty label.
 */
using System;

namespace TurboVUi.Radio_Adapters.ProxyAdapter
{
    public class ProxyConnection : IRadioConnection
    {
        ProxyRadio proxyRadio;
        IRadioConnection connection;

        public ProxyConnection(ProxyRadio radio, IRadioConnection connection)
        {
            this.proxyRadio = radio;
            this.connection = connection;
            // A null connection fails here with a NullReferenceException, since the argument is
            // not checked before these subscriptions.
            connection.Connected += connection_Connected;
            connection.Disconnected += connection_Disconnected;
        }

        private void connection_Disconnected(IRadio radio)
        {
            try
            {
                // Exceptions thrown by subscribers are caught and logged, so they do not propagate
                // into the wrapped connection's event-raising code.
                if (Disconnected != null)
                {
                    Disconnected(proxyRadio);
                }
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
        }

        private void connection_Connected(IRadio radio)
        {
            try
            {
                if (Connected != null)
                {
                    Connected(proxyRadio);
                }
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
        }


        public bool IsRadioConnected()
        {
            try
            {
                return connection.IsRadioConnected();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
            // A failed check reads as disconnected.
            return false;
        }

        public string GetRadioModel()
        {
            try
            {
                return connection.GetRadioModel();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
            return "";
        }

        public string GetRadioSerialNumber()
        {
            try
            {
                return connection.GetRadioSerialNumber();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
            return "";
        }

        public event IRadioDel Connected;

        public event IRadioDel Disconnected;

        /// <summary>
        /// Disposes the wrapped connection but does not remove the two event subscriptions made in
        /// the constructor.
        /// </summary>
        public void Dispose()
        {
            try
            {
                connection.Dispose();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
        }

        public uint GetRadioId()
        {
            try
            {
                return connection.GetRadioId();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
            return 0;
        }

        public RadioVersion GetRadioVersion()
        {
            try
            {
                return connection.GetRadioVersion();
            }
            catch (Exception ex)
            {
                FileLogLib.FileLog.Error(ex.ToString());
            }
            return new RadioVersion(0,0,0,"");
        }
    }
}
