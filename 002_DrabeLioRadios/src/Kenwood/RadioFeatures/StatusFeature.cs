/*
 * Listens on up to two Kenwood connections and picks out analog and digital status messages and
 * GPS responses. These become the base class's emergency and online/offline events. Both
 * connections feed one handler, which dispatches on the packet's exact runtime type. A status
 * packet raises an emergency event when its type is an emergency kind. It raises an online or
 * offline event when its status number matches the numbers set in the config. GPS responses can
 * only raise the emergency event, and Dispose detaches the handler from both connections.
 */
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using ValneTia.Logging;
using System;
using DrabeLio.Radios.Common.RadioFeatures;

namespace DrabeLio.Radios.Kenwood.RadioFeatures
{
    public class StatusFeature : Common.RadioFeatures.StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>, IDisposable
    {
        
        /// <summary>
        /// Either connection may be null; the constructor and Dispose both skip a null one.
        /// </summary>
        private KenwoodManagedConnection voiceConnection;
        private KenwoodManagedConnection dataConnection;
        /// <summary>
        /// Holds the status numbers that mean online or offline for analog and digital radios. It
        /// is not null-checked and is read for every status packet.
        /// </summary>
        private RadioConfig config;

        public StatusFeature(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, RadioConfig config)
        {
            this.voiceConnection = voiceConnection;
            this.dataConnection = dataConnection;
            if (this.voiceConnection != null)
                this.voiceConnection.DataReceived += new Common.Connectivity.Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);
            if (this.dataConnection != null)
                this.dataConnection.DataReceived += new Common.Connectivity.Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);
            this.config = config;
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates for the same method on the same
        /// instance compare equal, so this detaches the handler added in the constructor. The
        /// connections themselves are left open.
        /// </summary>
        public void Dispose()
        {
            if (voiceConnection != null)
                voiceConnection.DataReceived -= new Common.Connectivity.Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);
            if (dataConnection != null)
                dataConnection.DataReceived -= new Common.Connectivity.Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);
        }

        /// <summary>
        /// The exact GetType comparison means a subclass of one of these packet types matches no
        /// branch. Because the four types differ, at most one branch runs, and any other packet is
        /// ignored.
        /// </summary>
        private void connection_DataReceived(object sender, KenwoodRxPacket packet)
        {
            if (packet.GetType() == typeof(Data_StatusMessagePacket))
            {
                ProcessAnalogStatusUpdate((Data_StatusMessagePacket)packet);
            }
            if (packet.GetType() == typeof(Data_DigitalStatusMessagePacket))
            {
                ProcessDigitalStatusUpdate((Data_DigitalStatusMessagePacket)packet);
            }
            if (packet.GetType() == typeof(Gps_AnalogResponsePacket))
            {
                ProcessAnalogGpsUpdate((Gps_AnalogResponsePacket)packet);
            }
            if (packet.GetType() == typeof(Gps_DigitalResponsePacket))
            {
                ProcessDigitalGpsUpdate((Gps_DigitalResponsePacket)packet);
            }
        }

        private void ProcessAnalogStatusUpdate(Data_StatusMessagePacket packet)
        {
            // An analog source is identified by fleet plus unit, and the digital id fields keep
            // their defaults.
            KenwoodRadioId statusSource = new KenwoodRadioId();
            statusSource.AnalogFleetId = packet.SourceFleet;
            statusSource.AnalogUnitId = packet.SourceId;

            int newStatusId = packet.StatusId;
            StatusMessageType statusType = packet.StatusType;

            StatusMessage statusMessage = new StatusMessage(statusSource, newStatusId, statusType, DateTime.UtcNow);

            // Only the five analog emergency kinds count here; the digital emergency kinds are
            // handled in the digital method.
            if(statusType == StatusMessageType.Emergency || statusType == StatusMessageType.Emergency_LoneWorker || statusType == StatusMessageType.Emergency_ManDown || statusType == StatusMessageType.Emergency_Motion || statusType == StatusMessageType.Emergency_Stationary)
            {
                Logger.Debug("Emergency! Radio " + statusSource.AnalogFleetId + "-" + statusSource.AnalogUnitId + " is set to " + statusType.ToString() + " Status #" + newStatusId.ToString() + ".");
                OnEmergencyStatusReceived(statusSource);
            }

            // These checks are independent of the emergency check. If AnalogOnlineStatus is 5, any
            // packet with StatusId 5 raises online true, so an emergency packet numbered 5 raises
            // both events. If the online and offline numbers are equal, online fires first, then
            // offline.
            if(newStatusId == config.AnalogOnlineStatus)
            {
                Logger.Debug("Radio " + statusSource.AnalogFleetId + "-" + statusSource.AnalogUnitId + " is online.");
                OnRadioOnlineChanged(statusSource, true);
            }

            if(newStatusId == config.AnalogOfflineStatus)
            {
                Logger.Debug("Radio " + statusSource.AnalogFleetId + "-" + statusSource.AnalogUnitId + " is offline.");
                OnRadioOnlineChanged(statusSource, false);
            }
        }

        private void ProcessDigitalStatusUpdate(Data_DigitalStatusMessagePacket packet)
        {
            // A digital source is identified by unit id alone, tagged as a unit id, and the analog
            // fleet and unit fields are left unset.
            KenwoodRadioId statusSource = new KenwoodRadioId();
            statusSource.DigitalUnitIdType = DigitalIdType.Unit;
            statusSource.DigitalUnitId = packet.SourceId;

            int newStatusId = packet.StatusId;
            StatusMessageType statusType = packet.StatusType;

            StatusMessage statusMessage = new StatusMessage(statusSource, newStatusId, statusType, DateTime.UtcNow);

            // Only the five Digital emergency kinds count here, mirroring the analog list.
            if (statusType == StatusMessageType.DigitalEmergency || statusType == StatusMessageType.DigitalEmergency_LoneWorker || statusType == StatusMessageType.DigitalEmergency_ManDown || statusType == StatusMessageType.DigitalEmergency_Motion || statusType == StatusMessageType.DigitalEmergency_Stationary)
            {
                Logger.Debug("Emergency! Unit " + statusSource.DigitalUnitId + " is set to " + statusType.ToString() + " Status #" + newStatusId.ToString() + ".");
                OnEmergencyStatusReceived(statusSource);
            }

            // Matches the same way as the analog path, but against the digital numbers in config.
            if (newStatusId == config.DigitalOnlineStatus)
            {
                Logger.Debug("Unit " + statusSource.DigitalUnitId + " is online.");
                OnRadioOnlineChanged(statusSource, true);
            }

            if (newStatusId == config.DigitalOfflineStatus)
            {
                Logger.Debug("Unit " + statusSource.DigitalUnitId + " is offline.");
                OnRadioOnlineChanged(statusSource, false);
            }
        }

        /// <summary>
        /// A GPS response also carries a status, but only its emergency kind is checked. Online and
        /// offline numbers are not compared, and nothing is logged.
        /// </summary>
        private void ProcessAnalogGpsUpdate(Gps_AnalogResponsePacket packet)
        {
            KenwoodRadioId statusSource = new KenwoodRadioId();
            statusSource.AnalogFleetId = packet.SourceFleet;
            statusSource.AnalogUnitId = packet.SourceId;

            int newStatusId = packet.StatusId;
            StatusMessageType statusType = packet.StatusType;

            StatusMessage statusMessage = new StatusMessage(statusSource, newStatusId, statusType, DateTime.UtcNow);

            if (statusType == StatusMessageType.Emergency || statusType == StatusMessageType.Emergency_LoneWorker || statusType == StatusMessageType.Emergency_ManDown || statusType == StatusMessageType.Emergency_Motion || statusType == StatusMessageType.Emergency_Stationary)
            {
                OnEmergencyStatusReceived(statusSource);
            }
        }

        /// <summary>
        /// This is the digital counterpart of the analog GPS path and also raises only the
        /// emergency event.
        /// </summary>
        private void ProcessDigitalGpsUpdate(Gps_DigitalResponsePacket packet)
        {
            KenwoodRadioId statusSource = new KenwoodRadioId();
            statusSource.DigitalUnitIdType = DigitalIdType.Unit;
            statusSource.DigitalUnitId = packet.SourceId;


            int newStatusId = packet.StatusId;
            StatusMessageType statusType = packet.StatusType;

            StatusMessage statusMessage = new StatusMessage(statusSource, newStatusId, statusType, DateTime.UtcNow);

            if (statusType == StatusMessageType.DigitalEmergency || statusType == StatusMessageType.DigitalEmergency_LoneWorker || statusType == StatusMessageType.DigitalEmergency_ManDown || statusType == StatusMessageType.DigitalEmergency_Motion || statusType == StatusMessageType.DigitalEmergency_Stationary)
            {
                OnEmergencyStatusReceived(statusSource);
            }
        }
    }
}
