/*
 * Holds the process-wide XNL_Layer link to a MotoTrbo radio as static state; each public operation
 * sends one XCMP packet through it and returns whether Send succeeded. Init must run before any
 * other member, because mototrbo is created there and everything else dereferences it. After a
 * successful send the cached zone, channel, modes, power and keyed flag are updated and the
 * matching static event is raised. The mode and power events fire only when the cached value
 * changes, while the channel/zone and call events fire on every successful request.
 */
using System;
using System.Net;
using mototrbo_lib;
using mototrbo_lib.XCMP;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    /// <summary>
    /// Carries the call state along with the channel and zone cached when SetCall ran.
    /// </summary>
    public delegate void OnCallStatusChangeDel(CurrentCallState callstate, ushort chan, ushort zone);
    public delegate void OnChannelZoneChangeDel(ushort channel, ushort zone);
    public delegate void OnMonitorStateChangeDel(bool enabled);
    public delegate void OnScanStateChangeDel(bool enabled);
    public delegate void OnEmergencyStateChangeDel(bool enabled);
    public delegate void OnPwrStateChangeDel(XCMP_PWR_LEVEL level);
    /// <summary>
    /// Indicators and values are parallel arrays that pair by index.
    /// </summary>
    public delegate void OnIndicatorUpdateDel(INDICATOR_ID[] indicators, byte[] values);

    /// <summary>
    /// The adapter's one link to the radio, over the SDK's XNL layer: commands go as XCMP requests
    /// and succeed only when the radio acknowledges them; the state it keeps (channel, modes, power,
    /// call) is what the radio reported, and stays at rest while no radio is connected.
    /// </summary>
    public static class Mototrbo_Controller
    {
        public static event Action OnRadioConnect;
        public static event Action OnRadioDisconnect;
        public static event OnCallStatusChangeDel OnCallStatusChange;
        public static event OnChannelZoneChangeDel OnChannelZoneChange;
        public static event OnMonitorStateChangeDel OnMonitorStateChange;
        public static event OnScanStateChangeDel OnScanStateChange;
        public static event OnEmergencyStateChangeDel OnEmergencyStateChange;
        public static event OnPwrStateChangeDel OnPwrStateChange;
        public static event OnIndicatorUpdateDel OnIndicatorUpdate;

        /// <summary>
        /// Public so that other adapter parts, such as the text and remote-control parts, send
        /// through it directly; it is null until Init runs.
        /// </summary>
        public static XNL_Layer mototrbo;
        public static Watchdog Watchdog { get; set; }

        public static ulong BaseStationMototrboId { get; private set; }
        public static Zone[] Zones { get; private set; }
        public static ushort Zone { get; private set; }
        public static ushort Channel { get; private set; }
        public static bool MonitorEnabled { get; private set; }
        public static bool ScanEnabled { get; private set; }
        public static bool EmergencyEnabled { get; private set; }
        public static XCMP_PWR_LEVEL PowerLevel { get; private set; }
        /// <summary>
        /// True between a successful KeyRadio and the next successful DeKeyRadio or disconnect.
        /// </summary>
        static bool keyed;
        static RSTATUS_SIGNALING_MODE signalMode;
        static FirmwareVersion firmware = new FirmwareVersion();

        public static void Init()
        {
            mototrbo = new XNL_Layer();
            mototrbo.OnConnect += () => { if (OnRadioConnect != null) OnRadioConnect(); };
            // The keyed flag is cleared before OnRadioDisconnect runs, so IsRadioKeyed reads false
            // inside its handlers.
            mototrbo.OnDisconnect += () =>
            {
                keyed = false;
                if (OnRadioDisconnect != null) OnRadioDisconnect();
            };
        }

        public static void Close()
        {
            // Like the other pass-through members, this throws NullReferenceException if Init has
            // not run.
            mototrbo.Close();
        }

        public static bool IsRadioConnected()
        {
            return mototrbo.IsConnected;
        }

        public static void Connect(IPAddress radioIp)
        {
            mototrbo.Connect(radioIp);
        }

        public static string GetRadioIP()
        {
            return mototrbo.RadioIP;
        }

        public static FirmwareVersion GetRadioFirmware()
        {
            return firmware;
        }

        public static RSTATUS_SIGNALING_MODE GetCurrentSignalMode()
        {
            return signalMode;
        }

        static bool Request(XCMPOpcodeId opcode, params byte[] payload)
        {
            // Returns true only when the layer's Send reports success; the payload bytes are
            // handed to the packet in the order given.
            return mototrbo.Send(new XNLPacket_XCMP(opcode, payload));
        }

        static byte[] Address(User user)
        {
            // Gives the id's bytes in the host's BitConverter byte order, which is little-endian
            // on x86 and x64; the byte count follows the type of user.id.
            return BitConverter.GetBytes(user.id);
        }

        /// <summary>
        /// Keys the radio for a call to the user; the call state follows from the radio.
        /// </summary>
        public static bool KeyRadio(User user)
        {
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL, Address(user));
            // Only a successful send moves the cached call to transmit; a failed send leaves keyed
            // and the call state unchanged.
            if (ok)
                SetCall(CALL_DIRECTION.CD_TRANSMIT, user);
            return ok;
        }

        public static bool DeKeyRadio()
        {
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL);
            // On success the call is recorded as ended, with an unknown user as its initiator.
            if (ok)
                SetCall(CALL_DIRECTION.CD_NO_CALL, User.CreateUnknownId());
            return ok;
        }

        static void SetCall(CALL_DIRECTION direction, User user)
        {
            // keyed follows the direction, so only CD_TRANSMIT sets it. A fresh state is built and
            // Reset each time before the direction, the user and a UTC start time are filled in.
            keyed = direction == CALL_DIRECTION.CD_TRANSMIT;
            var state = new CurrentCallState();
            state.Reset();
            state.callDirection = direction;
            state.callInit = user;
            state.beginTime = DateTime.UtcNow;
            if (OnCallStatusChange != null)
                OnCallStatusChange(state, Channel, Zone);
        }

        public static bool CallAlert(User user)
        {
            return Request(XCMPOpcodeId.XCMP_OPCODE_CALL_CONTROL, Address(user));
        }

        public static bool IsRadioKeyed()
        {
            return keyed;
        }

        public static bool PressButton(PUI_ID id, PUI_STATE state)
        {
            // Each enum value is cast to a single byte, which keeps only its low 8 bits.
            return Request(XCMPOpcodeId.XCMP_OPCODE_PUI, (byte)id, (byte)state);
        }

        public static bool RefreshDisplay()
        {
            return Request(XCMPOpcodeId.XCMP_OPCODE_DISPLAY_REFRESH);
        }

        public static bool SetChannelZone(ushort zone, ushort channel)
        {
            // Zone and channel are sent big-endian, high byte first. Example: zone 258 with
            // channel 3 sends the bytes 1, 2, 0, 3.
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_CHANNEL_ZONE, (byte)(zone >> 8), (byte)zone, (byte)(channel >> 8), (byte)channel);
            if (ok)
            {
                Zone = zone;
                Channel = channel;
                // Unlike the mode setters, this fires on every successful request even when
                // nothing changed, and its arguments come in channel-then-zone order.
                if (OnChannelZoneChange != null)
                    OnChannelZoneChange(channel, zone);
            }
            return ok;
        }

        public static bool SetMonitorState(bool enabled)
        {
            // The radio-state requests share one opcode: the first byte picks the state (0
            // monitor, 1 scan, 2 emergency), and the second is 1 for on and 0 for off.
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_RADIO_STATE, 0, (byte)(enabled ? 1 : 0));
            // Example: enabling monitor twice sends two requests but raises the event only once.
            if (ok && MonitorEnabled != enabled)
            {
                MonitorEnabled = enabled;
                if (OnMonitorStateChange != null) OnMonitorStateChange(enabled);
            }
            return ok;
        }

        public static bool SetScanState(bool enabled)
        {
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_RADIO_STATE, 1, (byte)(enabled ? 1 : 0));
            if (ok && ScanEnabled != enabled)
            {
                ScanEnabled = enabled;
                if (OnScanStateChange != null) OnScanStateChange(enabled);
            }
            return ok;
        }

        public static bool SetEmergencyState(bool enabled)
        {
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_RADIO_STATE, 2, (byte)(enabled ? 1 : 0));
            if (ok && EmergencyEnabled != enabled)
            {
                EmergencyEnabled = enabled;
                if (OnEmergencyStateChange != null) OnEmergencyStateChange(enabled);
            }
            return ok;
        }

        public static bool SetPwrState(XCMP_PWR_LEVEL level)
        {
            // The level is sent as a single byte; the cache and the event change only when the
            // level differs from the cached one.
            bool ok = Request(XCMPOpcodeId.XCMP_OPCODE_POWER_LEVEL, (byte)level);
            if (ok && PowerLevel != level)
            {
                PowerLevel = level;
                if (OnPwrStateChange != null) OnPwrStateChange(level);
            }
            return ok;
        }

        public static bool RestartRadio()
        {
            // The result reports only the send; nothing cached is reset here.
            return Request(XCMPOpcodeId.XCMP_OPCODE_RESET);
        }
    }
}
