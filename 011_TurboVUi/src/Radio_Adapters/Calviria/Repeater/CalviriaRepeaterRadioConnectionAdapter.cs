/*
 * Wraps a CalviriaRepeaterServer as an IRadioConnection that counts as connected only while both
 * its radio-control and voice services report connected. The constructor takes both flags from the
 * server's current state and subscribes to ServiceConnectionChanged. The handler updates one flag
 * and raises Connected or Disconnected only when the combined state flips. Identity queries read
 * the server's RepeaterInfo.
 */
using System;

using Calviria.Repeater;
using Calviria;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using FileLogLib;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    public class CalviriaRepeaterRadioConnectionAdapter : IRadioConnection
    {
        public event IRadioDel Connected;
        public event IRadioDel Disconnected;

        readonly CalviriaRepeaterServer server;

        bool isRadioControlServiceConnected;
        bool isVoiceServiceConnected;

        public CalviriaRepeaterRadioConnectionAdapter(CalviriaRepeaterServer server)
        {
            if (server == null)
                throw new ArgumentNullException("server");

            this.server = server;

            isRadioControlServiceConnected = server.RadioControl.IsConnected;
            isVoiceServiceConnected = server.VoiceConnection.IsConnected;

            this.server.ServiceConnectionChanged += new CalviriaRepeaterServiceConnectionChanged(server_ServiceConnectionChanged);
        }

        void server_ServiceConnectionChanged(CalviriaRepeaterServer server, ServiceType serviceType, bool connected)
        {
            // The combined state is read before the flag is updated so that a change can be
            // detected. For example, if voice is already up and radio control becomes connected,
            // the state goes from false to true and Connected is raised. Other service types
            // change neither flag and raise no event.
            bool wasConnected = IsRadioConnected();

            if (serviceType == ServiceType.RadioControlProtocol)
                isRadioControlServiceConnected = connected;

            else if (serviceType == ServiceType.Voice)
                isVoiceServiceConnected = connected;


            if (!wasConnected && IsRadioConnected())
            {
                OnRadioConnected();
            }
            else if (wasConnected && !IsRadioConnected())
            {
                OnRadioDisconnected();
            }
        }
 

        public bool IsRadioConnected()
        {
            return isRadioControlServiceConnected && isVoiceServiceConnected;
        }

        public uint GetRadioId()
        {
            IPAddress radioIp = server.RepeaterInfo.RadioIp;
            // The radio ID is derived from the repeater's radio IP address.
            uint radioId = CalviriaUtil.RadioIdFromIp(radioIp);

            return radioId;
        }

        public string GetRadioModel()
        {
            return server.RepeaterInfo.ModelNumber;
        }

        public string GetRadioSerialNumber()
        {
            return server.RepeaterInfo.SerialNumber;
        }

        public RadioVersion GetRadioVersion()
        {
            string firmwareString = server.RepeaterInfo.FirmwareVersion;

            // The numeric version parts are zero, so only the firmware string carries the version.
            RadioVersion ver = new RadioVersion(0,0,0,firmwareString);

            return ver;
        }



        public void Dispose()
        {
        }




        protected void OnRadioConnected()
        {
            if (Connected != null)
            {
                // Both events are raised with a null argument.
                Connected(null);
            }
        }

        protected void OnRadioDisconnected()
        {
            if (Disconnected != null)
            {
                Disconnected(null);
            }
        }


    }
}
