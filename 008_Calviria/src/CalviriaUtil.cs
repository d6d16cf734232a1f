/*
 * Maps a 24-bit radio ID into the last three octets of an IPv4 address behind a subnet octet, and
 * back again, using host-order BitConverter bytes.
 */
using System;
using System.Text;
using System.Net;

namespace Calviria
{
    public static class CalviriaUtil
    {
        public static IPAddress RadioIdToIp(uint radioId, byte subnet)
        {
            var ipBytes = new byte[4];
            ipBytes[0] = subnet;
            byte[] radioBytes = BitConverter.GetBytes(radioId);
            for (int i = 0; i < 3; i++)
            {
                ipBytes[ipBytes.Length - 1 - i] = radioBytes[i];
            }
            return new IPAddress(ipBytes);
        }

        public static uint RadioIdFromIp(IPAddress address)
        {
            byte[] temp = address.GetAddressBytes();
            var reverseRange = new byte[4];
            reverseRange[0] = temp[3];
            reverseRange[1] = temp[2];
            reverseRange[2] = temp[1];
            byte[] ipBytes = reverseRange;
            return BitConverter.ToUInt32(ipBytes, 0);
        }
    }
}
