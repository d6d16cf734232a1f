using System;
using System.Linq;

namespace TurboVUi
{
    /// <summary>
    /// The gateway's licence and clock. The licence key format is not known here, so no key is
    /// accepted and the gateway runs unlicensed: radio type None, no solo licences, no options,
    /// activation expired (so every login is a demo login).
    /// </summary>
    public class SettingsManager
    {
        /// <summary>
        /// How long a demo login lasts, in minutes.
        /// </summary>
        const int DemoTimeoutMinutes = 30;

        string key = "";

        /// <summary>
        /// The gateway's clock: UTC moved by the settings' DateTimeOffset (ticks).
        /// </summary>
        public static DateTime GetUniversalDateTime()
        {
            return DateTime.UtcNow.AddTicks(GlobalServerSettings.ServerSettings.DateTimeOffset);
        }

        /// <summary>
        /// Sets the gateway's clock (the settings' offset); the machine's clock is not touched.
        /// </summary>
        public static void SetDateTime(DateTime utc)
        {
            GlobalServerSettings.ServerSettings.DateTimeOffset = (utc - DateTime.UtcNow).Ticks;
        }

        public string GetKey()
        {
            return key;
        }

        /// <summary>
        /// Refuses every key: no key format is known.
        /// </summary>
        public bool SetKey(string newKey)
        {
            return false;
        }

        public RadioConnectionType GetRadioConnectionType()
        {
            return RadioConnectionType.None;
        }

        public int GetSoloClientLicenses()
        {
            return 0;
        }

        public bool IsActivationExpired()
        {
            return true;
        }

        public int GetDemoTimeout()
        {
            return DemoTimeoutMinutes;
        }

        public bool MobileMappingEnabled()
        {
            return false;
        }

        public bool AllowVoiceRecorder()
        {
            return false;
        }

        public bool AllowMultispeak()
        {
            return false;
        }

        public bool AllowPersistentPatch()
        {
            return false;
        }

        /// <summary>
        /// This gateway's MAC address (of its network adapter).
        /// </summary>
        public string GetGatewaySerialNumber()
        {
            NetworkInfo ni = NetworkManagement.GetNetworkSettings(GlobalServerSettings.ServerSettings.NetworkAdapter);
            return ni == null ? "" : ni.MACAddress;
        }
    }
}
