/*
 * Keeps two routes present in the host routing table by checking it once on construction and again
 * every ten seconds on a timer thread. Each check looks for route destinations built from the CAI
 * network ID and the group ID. When either is missing, it takes the first address of the named
 * adapter, derives the radio address from it and asks for the radio network parameters to be set.
 * Dispose stops further checks.
 */
using System.Linq;
using System;
using FileLogLib;
using MototrboProtocols;
using System.Net;
using System.Timers;

namespace TurboVUi
{
    public class CAIRouteTableConfigurator:IDisposable
    {
        /// <summary>
        /// Fires every 10,000 ms. As a System.Timers.Timer it raises Elapsed on a thread-pool
        /// thread, so a check that runs longer than the interval can overlap the next one.
        /// </summary>
        private readonly Timer configTimer;
        private readonly byte caiGroup;
        private readonly byte caiNetworkId;
        private readonly string adapterName;

        public CAIRouteTableConfigurator(string adapterName, byte caiGroup, byte caiNetworkId)
        {
            if (adapterName == null) throw new ArgumentNullException("adapterName");

            this.adapterName = adapterName;
            this.caiGroup = caiGroup;
            this.caiNetworkId = caiNetworkId;

            configTimer = new Timer(TimeSpan.FromSeconds(10).TotalMilliseconds);
            configTimer.Elapsed += configTimer_Elapsed;

            // The first check runs synchronously in the constructor, before the timer starts, so a
            // missing route is handled without waiting ten seconds.
            ConfigureRouteTable();
            configTimer.Start();
        }

        private void configTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ConfigureRouteTable();
        }

        private void ConfigureRouteTable()
        {
            RouteTableRow[] rows = null;
            try
            {
                // If the table cannot be read, the error is logged and this check ends with no
                // repair attempted. The next timer tick tries again.
                rows = NetworkManagement.GetRouteTable();
            }
            catch
            {
                FileLog.Error("Error gettings network routing table.");
            }

            if (rows != null)
            {
                string caiIp = caiNetworkId + ".0.0.0";
                string caiGrp = caiGroup + ".0.0.0";

                bool foundCaiNetworkRoute = rows.Any(s => s.ForwardDest.ToString() == caiIp);
                bool foundGroupNetworkRoute = rows.Any(s => s.ForwardDest.ToString() == caiGrp);

                if (!foundCaiNetworkRoute || !foundGroupNetworkRoute)
                {
                    FileLog.Warning("Detected missing routes in route table");
                    var settings = NetworkManagement.GetMultipleNetworkSettings(adapterName);
                    if (settings.Length > 0)
                    {
                        // Only the first settings entry is used, and its IpAddress text must parse
                        // as an address or Parse throws.
                        IPAddress radioIp = MototrboNetworkConfig.GetRadioIpFromLocalInterface(IPAddress.Parse(settings[0].IpAddress));
                        MototrboNetworkConfig.SetRadioNetworkParams(radioIp, caiNetworkId, caiGroup);
                        FileLog.Warning("Updated routing table for adapter '" + adapterName + "'");
                    }
                    else
                    {
                        FileLog.Error("Failed to update routing table, adapter '" + adapterName + "' not found.");
                    }
                }
            }
        }

        public void Dispose()
        {
            configTimer.Elapsed -= configTimer_Elapsed;
            configTimer.Dispose();
        }
    }
}
