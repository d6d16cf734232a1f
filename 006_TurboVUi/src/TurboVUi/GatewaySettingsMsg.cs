/*
 * GatewaySettingsMsg holds gateway settings as plain public fields, and GetGatewaySettingsMsg and
 * SetGatewaySettingsMsg inherit all of them unchanged, adding only AdminBaseMessage.
 * GatewaySettingsReplyMsg carries back just a single response value.
 */
using System;

namespace TurboVUi
{
    public class GatewaySettingsReplyMsg
    {
        public GatewaySettingsReplyEnum response;
        public GatewaySettingsReplyMsg() { }
        public GatewaySettingsReplyMsg(GatewaySettingsReplyEnum response)
        {
            this.response = response;
        }
    }

    public class GatewaySettingsMsg
    {
        public int RadioId = 0;
        public NetworkInfo NetworkInfo = new NetworkInfo();
        public byte CAINetwork;
        public byte CAIGroupNetwork;
        public ushort ARSPort;
        public ushort TMSPort;
        public string RadioIp = "";
        public float AudioTx = 0.0f;
        public float AudioRx = 0.0f;

        public DateTime DateTime;
        public byte TimeZoneOffset;

        // Gateway license info
        public int GatewayLicenses;

        public string GatewayVersion = "";

        /// <summary>
        /// Starts as an empty array rather than null, as does aliases below, so a default-built
        /// message has no accounts to iterate and nothing to null-check.
        /// </summary>
        public UserAccount[] accounts = new UserAccount[0];

        public string ActivationExpiration = "";

        public RadioAlias[] aliases = new RadioAlias[0];
    }

    #region Pre-ICU Server Messages
    public class GetGatewaySettingsMsg : GatewaySettingsMsg, AdminBaseMessage
    {
    }

    public class SetGatewaySettingsMsg : GatewaySettingsMsg, AdminBaseMessage
    {
    }
    #endregion
}
