using System;
using System.Net;
using System.Text;
using Calviria.Services.RadioControl;

namespace Calviria.Repeater
{
    /// <summary>
    /// The repeater's own IP, model, serial number and firmware. Each time call control
    /// connects, the IP is asked with RadioIdAndIpQuery and the three texts with
    /// RadioMessageQueryRequest, whose replies carry them as ASCII. The message numbers
    /// (0 model, 1 serial number, 2 firmware) are not in the code; the stand-in uses the same.
    /// Until the replies come the IP is the one the repeater id gives in its CAI network and
    /// the texts are empty.
    /// </summary>
    public class CalviriaRepeaterInfoManager : IDisposable
    {
        public const byte ModelNumberMessage = 0;
        public const byte SerialNumberMessage = 1;
        public const byte FirmwareVersionMessage = 2;

        private readonly ICalviriaRepeaterServiceConnection connection;

        public IPAddress RadioIp { get; private set; }
        public string ModelNumber { get; private set; }
        public string SerialNumber { get; private set; }
        public string FirmwareVersion { get; private set; }

        public CalviriaRepeaterInfoManager(byte caiNetworkId, uint repeaterId, ICalviriaRepeaterServiceConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            this.connection = connection;
            RadioIp = CalviriaUtil.RadioIdToIp(repeaterId, caiNetworkId);
            ModelNumber = SerialNumber = FirmwareVersion = "";
            connection.ConnectionStateChanged += connection_ConnectionStateChanged;
            connection.PacketReceived += connection_PacketReceived;
            // The repeater may have connected before this manager was made.
            connection_ConnectionStateChanged(connection);
        }

        private void connection_ConnectionStateChanged(ICalviriaRepeaterServiceConnection sender)
        {
            if (!sender.IsConnected)
                return;
            try
            {
                sender.SendPacket(HSTRPType.None, new RadioIdAndIpQuery(RadioIdAndIpQuery.Target.RadioIP));
                foreach (var message in new[] { ModelNumberMessage, SerialNumberMessage, FirmwareVersionMessage })
                    sender.SendPacket(HSTRPType.None, new RadioMessageQueryRequest(message));
            }
            catch (Exception ex)
            {
                CalviriaLogger.Error("CalviriaRepeaterInfoManager: " + ex.Message);
            }
        }

        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection sender, HSTRPPacket packet)
        {
            var ip = packet.Payload as RadioIdAndIpReply;
            var message = packet.Payload as RadioMessageQueryReply;
            if (ip != null && ip.Success && ip.Target == RadioIdAndIpQuery.Target.RadioIP)
            {
                RadioIp = ip.RadioIp;
            }
            else if (message != null && message.Success)
            {
                var text = Encoding.ASCII.GetString(message.Data).TrimEnd('\0');
                switch (message.Target)
                {
                    case ModelNumberMessage: ModelNumber = text; break;
                    case SerialNumberMessage: SerialNumber = text; break;
                    case FirmwareVersionMessage: FirmwareVersion = text; break;
                }
            }
        }

        public void Dispose()
        {
            connection.ConnectionStateChanged -= connection_ConnectionStateChanged;
            connection.PacketReceived -= connection_PacketReceived;
        }
    }
}
