using System;
using System.Globalization;
using mototrbo_lib.XCMP;

namespace TurboVUi
{
    // Field order is the wire format (CompactSerializer writes public fields in declaration order,
    // a derived class's before its base's) and the settings-file format: do not reorder.

    /// <summary>
    /// Messages a client may send or receive before it has logged in.
    /// </summary>
    public interface IgnoreLoginBaseMessage { }

    /// <summary>
    /// Messages a client in BACKGROUND mode still receives.
    /// </summary>
    public interface AudioOnlyClientModeMessage { }

    /// <summary>
    /// Messages only an admin account may send.
    /// </summary>
    public interface AdminBaseMessage { }

    /// <summary>
    /// Tags the import group a settings field belongs to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ImportSettingGroupAttribute : Attribute
    {
        public ImportSettingGroup Group { get; private set; }

        public ImportSettingGroupAttribute(ImportSettingGroup group)
        {
            Group = group;
        }
    }

    /// <summary>
    /// A party of a call or a message: a client, a radio, a talk group or the all-call. Equal
    /// users have the same id and kind.
    /// </summary>
    public class User
    {
        public ulong id;
        public string name = "";
        public bool isAdmin;
        public bool isClient;
        public bool isGroup;
        public bool isMototrboRadio;
        public bool isMDC;
        public XCMP_CALLCTRL_REMOTE_ADDR_TYPE addressType;

        /// <summary>
        /// No one in particular: id 0 and no kind.
        /// </summary>
        public bool IsUnknown
        {
            get { return id == 0 && !isClient && !isGroup && !isMototrboRadio && !isMDC; }
        }

        public static User CreateUnknownId()
        {
            return new User();
        }

        /// <summary>
        /// The gateway's own id is its MAC address (48 bits); its clients' ids add a counter above it.
        /// </summary>
        public static User CreateGatewayId(NetworkInfo networkInfo, string name)
        {
            string hex = networkInfo.MACAddress.Replace(":", "").Replace("-", "");
            return new User { id = ulong.Parse(hex, NumberStyles.HexNumber), name = name };
        }

        public static User CreateClientId(ulong clientId, string name)
        {
            return new User { id = clientId, name = name, isClient = true };
        }

        public static User CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE addressType, uint radioId, string name)
        {
            return new User { id = radioId, name = name, isMototrboRadio = true, addressType = addressType };
        }

        public static User CreateGroupId(uint groupId, string name)
        {
            return new User { id = groupId, name = name, isGroup = true };
        }

        /// <summary>
        /// A call to every radio: id 0, not a group.
        /// </summary>
        public static User CreateAllCall()
        {
            return new User { name = "All Call", isMototrboRadio = true };
        }

        public override bool Equals(object obj)
        {
            User other = obj as User;
            return other != null && other.id == id && other.isClient == isClient && other.isGroup == isGroup
                && other.isMototrboRadio == isMototrboRadio && other.isMDC == isMDC;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode() ^ (isClient ? 1 : 0) ^ (isGroup ? 2 : 0) ^ (isMototrboRadio ? 4 : 0) ^ (isMDC ? 8 : 0);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(name) ? id.ToString() : name;
        }
    }

    /// <summary>
    /// A logged-in client as other clients see it.
    /// </summary>
    public class PCUserEx : User
    {
        public DateTime loginTime;
        public string computerName = "";
        public string computerUser = "";
        public string[] ip = new string[0];
        public byte priority;

        public PCUserEx() { }

        /// <summary>
        /// user may be null (a failed login); the user's fields are copied.
        /// </summary>
        public PCUserEx(User user, DateTime loginTime, string computerName, string computerUser, string[] ip, byte priority)
        {
            if (user != null)
            {
                id = user.id;
                name = user.name;
                isAdmin = user.isAdmin;
                isClient = user.isClient;
                isGroup = user.isGroup;
                isMototrboRadio = user.isMototrboRadio;
                isMDC = user.isMDC;
                addressType = user.addressType;
            }
            this.loginTime = loginTime;
            this.computerName = computerName;
            this.computerUser = computerUser;
            this.ip = ip;
            this.priority = priority;
        }
    }

    public class UserAccount
    {
        public string user = "";
        public string password = "";
        public bool isAdmin;
        public byte priority;

        public UserAccount() { }

        public UserAccount(string user, string password, bool isAdmin)
        {
            this.user = user;
            this.password = password;
            this.isAdmin = isAdmin;
        }
    }

    /// <summary>
    /// A name for a radio or talk group, by its MotoTrbo id or its MDC id.
    /// </summary>
    public class RadioAlias
    {
        public ulong mototrboId;
        public ulong mdc;
        public bool isGroup;
        public string name = "";

        public User CreateUser(XCMP_CALLCTRL_REMOTE_ADDR_TYPE addressType)
        {
            if (isGroup)
                return User.CreateGroupId((uint)mototrboId, name);
            return User.CreateRadioId(addressType, (uint)mototrboId, name);
        }
    }

    public class NetworkInfo
    {
        public bool DHCP;
        public string IpAddress = "";
        public string SubnetMask = "";
        public string Gateway = "";
        public string DNS = "";
        public string MACAddress = "";

        public NetworkInfo() { }

        public NetworkInfo(bool dhcp, string ipAddress, string subnetMask, string gateway, string dns)
        {
            DHCP = dhcp;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            DNS = dns;
        }
    }

    public class Zone
    {
        public ushort id;
        public string name = "";
        public bool visible;
        public Channel[] channels = new Channel[0];

        public Zone() { }

        public Zone(ushort id, string name, bool visible, Channel[] channels)
        {
            this.id = id;
            this.name = name;
            this.visible = visible;
            this.channels = channels;
        }
    }

    public class Channel
    {
        public ushort id;
        public string name = "";
        public bool visible;
        public CHANNEL_TYPE type;

        public Channel() { }

        public Channel(ushort id, string name, bool visible, CHANNEL_TYPE type)
        {
            this.id = id;
            this.name = name;
            this.visible = visible;
            this.type = type;
        }
    }

    /// <summary>
    /// Names one audio stream: who sends it (the sender's MAC and user) and its number there.
    /// </summary>
    public class AudioID
    {
        public string SourceMAC = "";
        public ulong SourceUserId;
        public ushort SourceStreamId;

        public override bool Equals(object obj)
        {
            AudioID other = obj as AudioID;
            return other != null && other.SourceMAC == SourceMAC && other.SourceUserId == SourceUserId && other.SourceStreamId == SourceStreamId;
        }

        public override int GetHashCode()
        {
            return (SourceMAC ?? "").GetHashCode() ^ SourceUserId.GetHashCode() ^ SourceStreamId;
        }

        /// <summary>
        /// Also used as a file name.
        /// </summary>
        public override string ToString()
        {
            return (SourceMAC ?? "").Replace(":", "") + "_" + SourceUserId + "_" + SourceStreamId;
        }
    }

    public class PCMAudioFormat
    {
        public ushort sampleRate;
        public ushort bitsPerSample;
        public AudioFormatCompression compression;

        public PCMAudioFormat() { }

        public PCMAudioFormat(ushort sampleRate, ushort bitsPerSample, AudioFormatCompression compression)
        {
            this.sampleRate = sampleRate;
            this.bitsPerSample = bitsPerSample;
            this.compression = compression;
        }
    }
}
