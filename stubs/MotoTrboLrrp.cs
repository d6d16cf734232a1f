// Stand-in for the MotoTrbo SDK's location protocol (LRRP) and radio network helpers
// (MototrboProtocols, not to be had). Requests are built with this stand-in's own tokens and
// encodings; documents come only from radios, and no radio talks to this stand-in, so none is
// ever decoded. Radio addresses are the radio id in the CAI network that SetRadioNetworkParams
// names; this stand-in changes no routes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MototrboProtocols
{
    public enum LRRPDocumentMsg
    {
        Report,
        TriggerStart,
        TriggerStop,
        ImmLocReq,
        TriggeredLocReq,
        TriggeredLocStop,
    }

    public enum LRRPDocumentType
    {
        Request,
        Response,
    }

    public enum LRRPReportResultCode
    {
        Success,
        Failure,
    }

    public delegate void OnLocationReceiveDel(uint radioId, LRRPDocumentMsg msg, LRRPDocumentType type, LRRPReportDocumentBody body);
    public delegate void OnLocationSendDel(uint radioId, LRRPDocumentMsg msg, LRRPDocumentType type);

    public class LRRPReportDocumentBody
    {
        public double Lat { get; set; }
        public double Long { get; set; }
        public double SpeedMph { get; set; }
        public LRRPReportResultCode ResultCode { get; set; }
    }

    public class LRRPDocumentDef
    {
        public LRRPDocumentMsg Msg { get; set; }
        public LRRPDocumentType Type { get; set; }

        /// <summary>
        /// The document's first byte: its message in the high bits, response and the flag below.
        /// </summary>
        public static byte GetToken(LRRPDocumentMsg msg, LRRPDocumentType type, bool flag)
        {
            return (byte)(((int)msg << 2) | ((int)type << 1) | (flag ? 1 : 0));
        }
    }

    public class LRRPDocument
    {
        public LRRPDocumentDef DocumentDef { get; private set; }
        public object DocumentBody { get; private set; }

        public LRRPDocument(byte[] data)
        {
            throw new NotSupportedException("LRRP documents come from a radio; this stand-in has none");
        }
    }

    public static class LRRPBinaryEncoding
    {
        /// <summary>
        /// A length byte, then the value's bytes, big-endian, without leading zeros.
        /// </summary>
        public static byte[] OpaqueValToBytes(uint value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().SkipWhile(b => b == 0).ToList();
            if (bytes.Count == 0)
                bytes.Add(0);
            bytes.Insert(0, (byte)bytes.Count);
            return bytes.ToArray();
        }

        /// <summary>
        /// Seven bits a byte, most significant first, the high bit set on all but the last.
        /// </summary>
        public static byte[] UIntVarToBytes(uint value)
        {
            var bytes = new List<byte> { (byte)(value & 0x7F) };
            while ((value >>= 7) != 0)
                bytes.Insert(0, (byte)(0x80 | (value & 0x7F)));
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// What the GPS poller keeps of a radio (a class: the poller changes it in place).
    /// </summary>
    public class RadioPollStruct
    {
        public DateTime lastPolled;
        public LRRPReportDocumentBody locationReport;
        public DateTime lastReponseTime;
        public DateTime lastTriggeredLocationTime;
    }

    public static class MototrboNetworkConfig
    {
        static int caiNetwork = -1;

        /// <summary>
        /// The radio's address on its USB network: the .1 of the PC's /24 there.
        /// </summary>
        public static IPAddress GetRadioIpFromLocalInterface(IPAddress local)
        {
            byte[] b = local.GetAddressBytes();
            b[3] = 1;
            return new IPAddress(b);
        }

        /// <summary>
        /// This machine's address in the radio's /24, or null.
        /// </summary>
        public static IPAddress GetLocalInterfaceFromRadioIp(IPAddress radio)
        {
            byte[] r = radio.GetAddressBytes();
            return NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && a.GetAddressBytes().Take(3).SequenceEqual(r.Take(3)));
        }

        /// <summary>
        /// Keeps the CAI network the radio addresses are in (the SDK would also set the routes).
        /// </summary>
        public static void SetRadioNetworkParams(IPAddress radioIp, int cai, int caiGroup)
        {
            caiNetwork = cai;
        }

        public static string GetPrivateAddress(uint radioId)
        {
            if (caiNetwork < 0)
                throw new InvalidOperationException("no radio network");
            return caiNetwork + "." + ((radioId >> 16) & 0xFF) + "." + ((radioId >> 8) & 0xFF) + "." + (radioId & 0xFF);
        }

        public static uint GetRadioIdFromAddress(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return (uint)(b[1] << 16 | b[2] << 8 | b[3]);
        }
    }
}
