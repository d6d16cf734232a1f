using System.Text.RegularExpressions;

namespace ValneTia.Common.HelperObjects
{
    /// <summary>
    /// Helper functions to properly parse IPs and DNS names.
    /// </summary>
    public class IPDNSHelper
    {
        /// <summary>
        /// The name must have a dot after a first label of 3 to 63 characters, so single-label
        /// hosts such as "localhost" do not match.
        /// </summary>
        public const string DNS_REGEX = @"^[a-zA-Z0-9\p{L}][a-zA-Z0-9\p{L}-\.]{1,61}[a-zA-Z0-9\p{L}]\.[a-zA-Z0-9\p{L}][a-zA-Z\p{L}-]*[a-zA-Z0-9\p{L}]+$";
        public const int DEFAULT_PORT = 48222;

        #region CanParseTo

        /// <summary>
        /// {Determines if a string can be validly parsed into an IP, with our without a port number.)
        /// </summary>
        /// <param name="ipAddress">The ip address.to validate.</param>
        /// <returns>When true, the passed in address can be parsed as an IP address.</returns>
        public static bool CanParseToIp(string ipAddress)
        {
            //Detect Port by splitting by colon
            string[] splitString = ipAddress.Split(':');
            // The split always gives at least one part, so the real limit is at most one colon;
            // IPv6 text is therefore rejected.
            if (splitString.Length > 0 && splitString.Length <= 2)
            {
                //Verify port
                string port = "0";
                if (splitString.Length > 1)
                    port = splitString[1];
                int portnum;
                if (int.TryParse(port, out portnum))
                {
                    if (portnum >= 0 && portnum <= 65535)
                    {
                        //Verify IP
                        string ip = splitString[0];
                        string[] partsofip = ip.Split('.');
                        if (partsofip.Length == 4)
                        {
                            bool isIp = true;
                            foreach (var part in partsofip)
                            {
                                // The port variable is reused here to parse each octet. Each octet
                                // must parse and fall in 0 to 255; int.TryParse accepts signs and
                                // spaces, so "+1" passes.
                                if (int.TryParse(part, out portnum))
                                {
                                    if (portnum < 0 || portnum > 255)
                                    {
                                        isIp = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    isIp = false;
                                    break;
                                }
                            }
                            return isIp;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if a string can be validly parsed into a DNS name, with our without a port number.)
        /// </summary>
        /// <param name="dnsname">The DNS name to validate.</param>
        /// <returns>When true, the passed in DNS name can be parsed as a DNS name</returns>
        public static bool CanParseToDNS(string dnsname)
        {
            //Detect Port by splitting by colon
            string[] splitString = dnsname.Split(':');
            if (splitString.Length > 0 && splitString.Length <= 2)
            {
                //Verify port
                string port = "0";
                if (splitString.Length > 1)
                    port = splitString[1];
                int portnum;
                if (int.TryParse(port, out portnum))
                {
                    if (portnum >= 0 && portnum <= 65535)
                    {
                        //Verify name
                        string ip = splitString[0];
                        if (Regex.IsMatch(ip, DNS_REGEX))
                            return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Get Info

        /// <summary>
        /// Gets the name and the port from an address, using the default port if one is not inlucded.
        /// </summary>
        /// <param name="address">The address to parse.</param>
        /// <returns>The address with port if not inlucded in the passed in address.</returns>
        public static string GetDNSAndPort(string address)
        {
            string returnString = null;

            //Get port
            string[] parts = address.Split(':');
            // One colon is taken as the port already being there. With no colon the default port
            // is added, and with more colons the result is null.
            if (parts.Length == 2)
                returnString = address;
            else if (parts.Length == 1)
                returnString = address + ":" + DEFAULT_PORT;

            return returnString;
        }

        /// <summary>
        /// Gets the name from an address, if it exists.
        /// </summary>
        /// <param name="address">The adddress to parse.</param>
        /// <returns>The DNS name of the address.</returns>
        public static string GetDNSOnly(string address)
        {
            string returnString = null;

            //Get name
            string[] parts = address.Split(':');
            if (parts.Length == 2)
                returnString = parts[0];
            else if (parts.Length == 1)
                returnString = address;

            return returnString;
        }

        /// <summary>
        /// Gets the port from an address if exists.
        /// </summary>
        /// <param name="address">The address to parse.</param>
        /// <returns>The port of the address.</returns>
        public static int GetPortOnly(string address)
        {
            int port = 0;

            //Get port
            string[] parts = address.Split(':');
            // An unparsable or missing port returns 0.
            if (parts.Length == 2)
                int.TryParse(parts[1], out port);

            return port;
        }
        #endregion
    }

}
