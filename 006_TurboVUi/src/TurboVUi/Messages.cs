using System;
namespace TurboVUi
{
    public class SetClientModeMsg
    {
        public ClientMode Mode;

        public SetClientModeMsg() { }
        public SetClientModeMsg(ClientMode mode) { Mode = mode; }
    }

    /// <summary>
    /// A notice the client shows its user.
    /// </summary>
    public class ClientNotifyMsg : IgnoreLoginBaseMessage
    {
        public string message = "";

        public ClientNotifyMsg() { }
        public ClientNotifyMsg(string message) { this.message = message; }
    }

    /// <summary>
    /// Tells a client to close; sent also to clients not logged in and to background clients.
    /// </summary>
    public class ExitClientApplicationMsg : IgnoreLoginBaseMessage, AudioOnlyClientModeMessage
    {
    }

    /// <summary>
    /// The gateways ("ip[:port]") a patch links, under its id.
    /// </summary>
    public class PatchUpdateMsg
    {
        public ulong patchId;
        public string[] connections = new string[0];

        public PatchUpdateMsg() { }
        public PatchUpdateMsg(ulong patchId, string[] connections)
        {
            this.patchId = patchId;
            this.connections = connections;
        }
    }

    // Text-message kinds a background client still receives. No code gives their fields: a V2 is
    // its V1, and a gateway history event is what the gateway's text queue reports, by its id
    // (RemoveHistoryEventMsg names the event to remove by it).
    public class SendTextMsgV2 : SendTextMsg { }
    public class TextHistoryEvent { }
    public class TextHistoryEventV2 { }

    public class GWHistoryEvent
    {
        public ushort id;
        public DateTime dateTime;
    }

    public class GWTextHistoryEvent : GWHistoryEvent
    {
        public User fromUser = new User();
        public User toUser = new User();
        public string text = "";
        public GwTMSSStatus status;
    }

    public class GWTextHistoryEventV2 : GWTextHistoryEvent { }

    /// <summary>
    /// Asks every interface unit on the network to answer with an ICUProbeResponse.
    /// </summary>
    public class ICUProbe
    {
        public ushort CTIProtocolId;
        public byte CTIProtocolVersion;
    }

    public class ICUProbeResponse
    {
        public ushort CTIProtocolId;
        public byte CTIProtocolVersion;
        public NetworkInfo NetworkInfo = new NetworkInfo();
        public string Name = "";
        public ushort ServerPort;
        public string SoftwareVersion = "";
        public RadioConnectionType RadioType;
    }

    /// <summary>
    /// Asks the unit whose MAC is DestMac (or any, when empty) for its settings.
    /// </summary>
    public class ICUGetSettings
    {
        public ushort CTIProtocolId;
        public byte CTIProtocolVersion;
        public string LoginPassword = "";
        public string DestMac = "";
    }
}
