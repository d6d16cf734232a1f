/*
 * Takes a one-time snapshot of the current user name, machine name, local IP addresses and MAC
 * address at construction; the values are not refreshed afterwards.
 */
using System;
using System.Collections.ObjectModel;

using ValneTia.Windows.Networking;

namespace ValneTia.Windows.Environment
{
    /// <summary>
    /// Encapsulates information about the user settings relevant to the users PC environment
    /// </summary>
    public class PcSettings
    {
        public PcSettings()
        {
            this.ComputerUser = System.Environment.UserName;
            this.ComputerName = System.Environment.MachineName;

            //Addresses
            this.IpAddresses = new ReadOnlyCollection<string>(NetworkManagement.GetLocalIpAddressList());

            //Network information
            ValneTia.Networking.NetworkInfo info = NetworkManagement.GetNetworkSettings(null);
            // When no network settings come back, MacAddress keeps its default of null.
            if (info != null)
            {
                this.MacAddress = info.MACAddress;
            }
        }

        public string ComputerUser { get; private set; }
        public string ComputerName { get; private set; }
        public string MacAddress { get; private set; }
        public ReadOnlyCollection<string> IpAddresses { get; private set; }
    }
}
