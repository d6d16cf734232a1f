/*
 * Adapts the static Mototrbo_Controller to IRadioConnection and forwards its connect and
 * disconnect events with the wrapped IRadio as the argument. A 5-second TaskTimer reads the
 * MOTOTRBO network adapters, reapplies routing parameters when they change, and reconnects when
 * the derived radio IP changes. A 10-second timer re-adds routes that are missing from the route
 * table. Only the first adapter found is used to derive the radio IP. A connect-attempt hook
 * restarts the radio through iRadio.Functions every fifteenth attempt while a watchdog exists.
 */
using System;
using System.Linq;

using Shared;
using mototrbo_lib;
using System.Net;

using MototrboProtocols;
using FileLogLib;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    public class MotoTrboConnection : IRadioConnection
    {
        public event IRadioDel Connected;
        public event IRadioDel Disconnected;

        IRadio iRadio;
        MototrboConnectionSettings settings;

        TaskTimer reconnectRadioTimer;
        TaskTimer checkRoutingTableTimer;

        public MotoTrboConnection(IRadio iRadio, MototrboConnectionSettings settings)
        {
            this.iRadio = iRadio;
            this.settings = settings;

            reconnectRadioTimer = new TaskTimer(ReconnectRadioTimer_Elapsed, TimeSpan.FromSeconds(5));
            checkRoutingTableTimer = new TaskTimer(CheckRoutingTable, TimeSpan.FromSeconds(10));

            Mototrbo_Controller.OnRadioConnect += Mototrbo_Controller_OnRadioConnect;
            Mototrbo_Controller.OnRadioDisconnect += Mototrbo_Controller_OnRadioDisconnect;


            //Whenever there's a connect attempt, see if we need to restart Mototrbo via the ignition sense line
            //This can be necessary if the Mototrbo radio is not behaving properly
            ((XNL_Layer)Mototrbo_Controller.mototrbo).OnConnectAttempt += new Action<int>(mototrbo_OnConnectAttempt);
        }

        private void mototrbo_OnConnectAttempt(int reconnectCount)
        {
            // Matches attempt counts that are multiples of 15: a count of 30 gives 30 % 15 == 0
            // and triggers a restart, 31 does not, and a count of 0 also matches.
            if (reconnectCount % 15 == 0)
            {
                // If no watchdog is present, the restart is skipped.
                if (Mototrbo_Controller.Watchdog != null)
                {
                    FileLog.Debug("No connection to radio, triggering radio ignition sense line.");
                    iRadio.Functions.RestartRadio();
                }
            }
        }

        void Mototrbo_Controller_OnRadioConnect()
        {
            if (Connected != null)
                Connected(iRadio);
        }

        void Mototrbo_Controller_OnRadioDisconnect()
        {
            if (Disconnected != null)
                Disconnected(iRadio);
        }

        public bool IsRadioConnected()
        {
            return Mototrbo_Controller.IsRadioConnected();
        }

        public uint GetRadioId()
        {
            return (uint)Mototrbo_Controller.BaseStationMototrboId;
        }

        public string GetRadioModel()
        {
            // No model or serial number is available from this connection, so both methods return
            // empty strings.
            return "";
        }

        public string GetRadioSerialNumber()
        {
            return "";
        }

        public RadioVersion GetRadioVersion()
        {
            FirmwareVersion fw = Mototrbo_Controller.GetRadioFirmware();
            // The text form joins the three numbers with dots, e.g. 2, 8 and 1 give "2.8.1".
            return new RadioVersion(fw.major, fw.minor, fw.build, string.Join(".", new int[] { fw.major, fw.minor, fw.build }));
        }

        public void Dispose()
        {
            // This closes the static controller, which is shared by everything that uses
            // Mototrbo_Controller.
            Mototrbo_Controller.Close();
        }
              
        private void ReconnectRadioTimer_Elapsed()
        {
            try
            {
                NetworkInfo[] networkInfo = null;
                networkInfo = NetworkManagement.GetMultipleNetworkSettings("MOTOTRBO");

                UpdateRoutingConfig(networkInfo);
                UpdateVoiceRadioIP(networkInfo);
            }
            catch (Exception ex)
            {
                // Errors from reading adapters, parsing addresses or connecting are logged here
                // and do not propagate out of the timer callback.
                FileLog.Error("ReconnectRadioTimer_Elapsed: " + ex.ToString());
            }
        }

        private void UpdateVoiceRadioIP(NetworkInfo[] networkInfo)
        {
            if (networkInfo != null && networkInfo.Length > 0)
            {
                // Only the first adapter's address is used; IPAddress.Parse throws on a malformed
                // string, and the caller's catch logs it.
                IPAddress localIP = IPAddress.Parse(networkInfo[0].IpAddress);
                IPAddress newLocalRadioIP = MototrboNetworkConfig.GetRadioIpFromLocalInterface(localIP);

                //Only reconnect radio if we have an IP change
                if (!IsRadioConnected() || Mototrbo_Controller.GetRadioIP() != newLocalRadioIP.ToString())
                {
                    Mototrbo_Controller.Connect(newLocalRadioIP);
                }
            }
        }


        /// <summary>
        /// Holds the last adapter list applied to routing. It starts empty, so an empty first
        /// reading counts as unchanged and does nothing.
        /// </summary>
        NetworkInfo[] lastTrboNetworkInfo = new NetworkInfo[0];
        private void UpdateRoutingConfig(NetworkInfo[] networkInfo)
        {
            if (!AreNetworkArraysSame(lastTrboNetworkInfo, networkInfo))
            {
                lastTrboNetworkInfo = networkInfo;

                // After a change to an empty list, the new list is stored but no network
                // parameters are set.
                if (networkInfo.Length > 0)
                {
                    IPAddress localMototrboNetwork = MototrboNetworkConfig.GetRadioIpFromLocalInterface(IPAddress.Parse(networkInfo[0].IpAddress));
                    MototrboNetworkConfig.SetRadioNetworkParams(localMototrboNetwork, settings.CAINetwork, settings.CAIGroupNetwork);
                }
            }
        }

        /// <summary>
        /// Arrays are compared by length and by IpAddress at each index, so the same addresses in a
        /// different order count as a change; two nulls are equal, and a single null is not.
        /// </summary>
        private bool AreNetworkArraysSame(NetworkInfo[] a1, NetworkInfo[] a2)
        {
            if (a1 == null && a2 == null)
            {
                return true;
            }
            else if (a1 != null && a2 != null)
            {
                if (a1.Length != a2.Length) return false;

                for (int i = 0; i < a1.Length; i++)
                {
                    if (a1[i].IpAddress != a2[i].IpAddress) return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        //Check if route entries are missing (Docking,Undocking removes entries)
        public void CheckRoutingTable()
        {
            // Runs only while the radio is connected; if the table cannot be read, the error is
            // logged and the check ends.
            if (IsRadioConnected())
            {
                RouteTableRow[] table = null;
                try
                {
                    table = NetworkManagement.GetRouteTable();
                }
                catch (Exception)
                {
                    FileLog.Error("Error gettings network routing table.");
                }

                if (table != null)
                {
                    string dest1 = settings.CAINetwork + ".0.0.0";
                    string dest2 = settings.CAIGroupNetwork + ".0.0.0";



                    bool hasLocalEntry = false;
                    bool hasLocalGroupEntry = false;

                    foreach (RouteTableRow tbrow in table)
                    {
                        if (tbrow.ForwardDest.ToString() == dest1) hasLocalEntry = true;
                        if (tbrow.ForwardDest.ToString() == dest2) hasLocalGroupEntry = true;
                    }


                    // If either route is missing, the network parameters are reapplied, taking
                    // CAINetwork and CAIGroupNetwork from GlobalServerSettings.ServerSettings
                    // rather than from the settings passed to the constructor.
                    if (!hasLocalEntry || !hasLocalGroupEntry)
                    {
                        FileLog.Warning("Detected missing routes in route table");

                        NetworkInfo[] ni = NetworkManagement.GetMultipleNetworkSettings("MOTOTRBO");
                        if (ni.Length > 0)
                        {
                            IPAddress radioIp = MototrboNetworkConfig.GetRadioIpFromLocalInterface(IPAddress.Parse(ni[0].IpAddress));
                            MototrboNetworkConfig.SetRadioNetworkParams(radioIp, GlobalServerSettings.ServerSettings.CAINetwork, GlobalServerSettings.ServerSettings.CAIGroupNetwork);
                            FileLog.Warning("Updated routing table.");
                        }
                        else
                        {
                            FileLog.Error("Can't update routing table, Mototrbo adapter not found.");
                        }
                    }
                }
            }
        }
    }
}
