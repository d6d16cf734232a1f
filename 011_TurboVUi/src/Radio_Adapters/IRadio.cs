/*
 * Declares the delegate types that the radio parts raise their changes through; most of them carry
 * the owning IRadio, so one listener attached to many radios can tell the radios apart. Next to
 * the interfaces sit the enums and small value classes that adapters build and the gateway reads.
 * Every property of these classes has a private setter, so each object is fixed by its
 * constructor.
 */
using System;
using System.Drawing;

namespace TurboVUi
{
    // The radio abstraction: the gateway drives every radio type through IRadio and its parts.

    public delegate void IRadioDel(IRadio radio);
    /// <summary>
    /// Ids and states are two parallel arrays: state i belongs to id i, so the two are read as
    /// pairs by index.
    /// </summary>
    public delegate void OnBoolIndicatorUpdateDel(IRadio radio, IndicatorIdType[] indicatorIds, bool[] indicatorStates);
    public delegate void OnIndicatorGaugeUpdateDel(IRadio radio, IndicatorIdType[] indicatorIds, short[] indicatorValues);
    /// <summary>
    /// Availability is keyed by a RadioId rather than an IRadio, because it concerns a remote unit
    /// and not the local radio.
    /// </summary>
    public delegate void OnAvailabilityChangeDel(RadioId radioId, RadioAvailabilityEnum availability);
    public delegate void OnReceiveEmergencyDel(IRadio radio, RadioId radioId);
    public delegate void OnReceiveRadioTextMessageDel(RadioId srcRadio, string text);
    public delegate void OnReceivedRadioGroupTextMessageDel(RadioId srcRadio, RadioId groupId, string text);
    /// <summary>
    /// The tmsId pairs an acknowledgement with the id that SendPrivateTextMessage handed out
    /// through its out parameter.
    /// </summary>
    public delegate void OnReceiveTextMessageAckDel(bool success, RadioId id, ushort tmsId);
    /// <summary>
    /// The GPS delegates carry the GPS part as sender and the remote unit as a bare uint id.
    /// </summary>
    public delegate void OnReceiveGPSDel(IRadioGPS gps, uint radioId, GPSLocation location);
    public delegate void OnRequestPositionReply(IRadioGPS gps, uint radioId);
    public delegate void OnTriggeredPositionReply(IRadioGPS gps, uint radioId, bool wasConfigured);
    public delegate void OnTriggeredPositionStopReply(IRadioGPS gps, uint radioId, bool wasCanceled);
    public delegate void OnTriggeredPositionUpdate(IRadioGPS gps, uint radioId);

    /// <summary>
    /// Each capability is reached as its own part object, and the Proxy and Limbo wrappers
    /// implement these part interfaces one by one.
    /// </summary>
    public interface IRadio
    {
        IRadioConnection Connection { get; }
        IRadioCall Call { get; }
        IRadioFunctions Functions { get; }
        IRadioRemoteControl RemoteRadioControl { get; }
        IRadioTextMsg TextMsg { get; }
        IRadioGPS GPS { get; }
        PriroDex.IAudioOutputStreamFactory IAudioOutputStreamFactory { get; }
        PriroDex.IAudioInput AudioInput { get; }
    }

    /// <summary>
    /// Among the parts of IRadio, only the connection is declared IDisposable at the interface
    /// level.
    /// </summary>
    public interface IRadioConnection : IDisposable
    {
        event IRadioDel Connected;
        event IRadioDel Disconnected;
        bool IsRadioConnected();
        uint GetRadioId();
        string GetRadioModel();
        string GetRadioSerialNumber();
        RadioVersion GetRadioVersion();
    }

    public interface IRadioCall
    {
        event IRadioDel OnCurrentCallInfoChange;
        bool DefaultCall();
        bool PrivateCall(uint privateId);
        /// <summary>
        /// Calls are addressed by bare uint ids; the method chosen, not the id, decides whether the
        /// target is a unit or a group.
        /// </summary>
        bool GroupCall(uint groupId);
        bool AllCall();
        bool EndCall();
        bool CallAlert(uint privateId);
        RadioCallInfo GetCurrentCallInfo();
        bool IsCalling();
    }

    public interface IRadioFunctions
    {
        event IRadioDel OnZoneChannelChange;
        event IRadioDel OnMonitorChange;
        event IRadioDel OnScanChange;
        event IRadioDel OnEmergencyChange;
        event IRadioDel OnPowerLevelChange;
        event IRadioDel OnDisplayChange;
        event OnBoolIndicatorUpdateDel OnIndicatorUpdate;
        event OnIndicatorGaugeUpdateDel OnIndicatorGaugeUpdate;
        RadioZone[] GetAllZonesChans();
        RadioChannel GetCurrentChan();
        RadioZone GetCurrentZone();
        void ChannelUp();
        void ChannelDown();
        void ZoneUp();
        void ZoneDown();
        void PreviousMenuButton();
        void NextMenuButton();
        bool SetZoneChan(uint zoneId, uint chanId);
        bool SetMonitorMode(bool enabled);
        bool IsMonitorEnabled();
        bool SetScanMode(bool enabled);
        bool IsScanEnabled();
        bool SetEmergencyMode(bool enabled);
        bool IsEmergencyEnabled();
        /// <summary>
        /// This file's RadioPowerLevel has only two values, so adapters with other levels map them
        /// onto Low and High.
        /// </summary>
        bool SetPowerlevel(RadioPowerLevel power);
        RadioPowerLevel GetPowerLevel();
        RadioLCDDisplay GetRadioDisplay();
        bool RestartRadio();
    }

    public interface IRadioRemoteControl
    {
        event OnAvailabilityChangeDel OnAvailabilityChange;
        event OnReceiveEmergencyDel OnReceiveEmergency;
        bool RemoteMonitor(uint id);
        bool RemoteEnable(uint id);
        bool RemoteDisable(uint id);
        bool RemoteRadioCheck(uint id);
    }

    public interface IRadioTextMsg
    {
        event OnReceiveRadioTextMessageDel OnReceivePrivateTextMessage;
        event OnReceivedRadioGroupTextMessageDel OnReceivedGroupText;
        event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;
        /// <summary>
        /// The id assigned to the message comes back through tmsId. Group messages return neither
        /// an id nor a result.
        /// </summary>
        bool SendPrivateTextMessage(uint privateId, string text, out ushort tmsId);
        void SendGroupTextMessage(uint groupId, string text);
    }

    public interface IRadioGPS
    {
        event OnReceiveGPSDel OnReceiveGPS;
        event OnRequestPositionReply OnRequestPositionReply;
        event OnTriggeredPositionReply OnTriggeredPositionReply;
        event OnTriggeredPositionStopReply OnTriggeredPositionStopReply;
        event OnTriggeredPositionUpdate OnTriggeredPositionUpdate;
        void RequestPositionAsync(uint radioId);
        /// <summary>
        /// pushFrequency is the interval asked of the remote unit between position updates.
        /// </summary>
        void RequestTriggeredPositionUpdates(uint radioId, TimeSpan pushFrequency);
        void StopTriggeredPositionUpdates(uint radioId);
    }

    /// <summary>
    /// A part that answers as an empty part until its real component is set.
    /// </summary>
    public interface ILimboComponent
    {
        /// <summary>
        /// The property can be written as well as read, so the owner can move a part into and out
        /// of limbo while subscribers keep the same object.
        /// </summary>
        bool IsInLimbo { get; set; }
    }

    /// <summary>
    /// Tells whether audio is being received (COR line or voice level).
    /// </summary>
    public interface IAudioDetection : IDisposable
    {
        event Action OnStateChange;
        bool IsReceiving();
    }

    public enum RadioCallDirection
    {
        None,
        Rx,
        Tx,
        Hang,
        Monitor,
        Incomming,
        Outgoing,
    }

    public enum RadioIdType
    {
        Default,
        Private,
        Group,
    }

    public enum RadioIdDisplayType
    {
        None,
        Dec,
    }

    public enum RadioPowerLevel
    {
        Low,
        High,
    }

    /// <summary>
    /// Offline and Online are aliases with the same values as NOT_AVAILABLE and AVAILABLE, so they
    /// compare equal; ToString on such a value may return either name.
    /// </summary>
    public enum RadioAvailabilityEnum
    {
        NOT_AVAILABLE,
        Offline = NOT_AVAILABLE,
        AVAILABLE,
        Online = AVAILABLE,
    }

    /// <summary>
    /// Styles combine by bitwise OR; for example, Bold | Invert is 3, and None (0) means plain
    /// text.
    /// </summary>
    [Flags]
    public enum RadioDisplayStyleFlags
    {
        None = 0,
        Bold = 1,
        Invert = 2,
    }

    public class RadioVersion
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int Build { get; private set; }
        public string Text { get; private set; }

        public RadioVersion(int major, int minor, int build, string text)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Text = text;
        }
    }

    public class RadioChannel
    {
        public uint Id { get; private set; }
        public string Name { get; private set; }

        public RadioChannel(uint id, string name)
        {
            Id = id;
            Name = name;
        }
    }

    /// <summary>
    /// Channels is stored as the array passed in; the placeholders elsewhere use an empty array
    /// rather than null.
    /// </summary>
    public class RadioZone
    {
        public uint Id { get; private set; }
        public string Name { get; private set; }
        public RadioChannel[] Channels { get; private set; }

        public RadioZone(uint id, string name, RadioChannel[] channels)
        {
            Id = id;
            Name = name;
            Channels = channels;
        }
    }

    public class RadioDisplayLine
    {
        public string Text { get; private set; }
        public RadioDisplayStyle Style { get; private set; }

        /// <summary>
        /// A line given only a color gets normal size, left alignment and no style flags.
        /// </summary>
        public RadioDisplayLine(string text, Color color)
            : this(text, new RadioDisplayStyle(color, TextSize.Normal, TextAlign.Left, RadioDisplayStyleFlags.None))
        {
        }

        public RadioDisplayLine(string text, RadioDisplayStyle style)
        {
            Text = text;
            Style = style;
        }
    }

    public class RadioLCDDisplay
    {
        public Color BackColor { get; private set; }
        public RadioDisplayLine[] Lines { get; private set; }

        public RadioLCDDisplay(Color backColor, RadioDisplayLine[] lines)
        {
            BackColor = backColor;
            Lines = lines;
        }
    }

    public class GPSLocation
    {
        /// <summary>
        /// Time is in UTC and speed in miles per hour, as the names give; the coordinates and
        /// altitude are stored without any checks.
        /// </summary>
        public DateTime TimeUtc { get; private set; }
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public double SpeedMph { get; private set; }
        public double Altitude { get; private set; }

        public GPSLocation(DateTime timeUtc, double latitude, double longitude, double speedMph, double altitude)
        {
            TimeUtc = timeUtc;
            Latitude = latitude;
            Longitude = longitude;
            SpeedMph = speedMph;
            Altitude = altitude;
        }
    }
}
