using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AsyncSocket;
using FileLogLib;
using mototrbo_lib.XCMP;
using TurboVUi.Radio_Adapters;
using TurboVUi.Radio_Adapters.ProxyAdapter;

namespace TurboVUi
{
    /// <summary>
    /// The server between the clients and the radio: client messages drive iRadioProxy, and the
    /// radio's state, display, indicators, emergencies, availability and GPS go to the dispatchers
    /// through the listener's send paths (and so through its login and client-mode gates).
    /// </summary>
    public partial class TurboVUi_Gateway_Server
    {
        readonly Dictionary<IndicatorIdType, bool> indicators = new Dictionary<IndicatorIdType, bool>();
        Timer refreshRadioStateTimer;

        void JoinClients()
        {
            var l = Listener;
            l.OnUserAvailable += OnUserAvailable;
            l.OnUserUnavailable += info => l.SendObjectToAllDispatchers(new PCUserExUnavailableMsg(info.User));
            UserAvailabilityManager.OnUserStatusChange += status => SendToDispatchers(new UserStatusChangeMsgV2(status, true));

            JoinAudio();
            JoinText();
            l.RegisterObject<PressButtonMsg>((c, m, d) => PressButton(m.id));
            l.RegisterObject<ChannelZoneStateMsg>((c, m, d) => iRadioProxy.Functions.SetZoneChan(m.zone, m.chan));
            l.RegisterObject<ScanStateMsg>((c, m, d) => iRadioProxy.Functions.SetScanMode(m.enabled));
            l.RegisterObject<MonitorStateMsg>((c, m, d) => iRadioProxy.Functions.SetMonitorMode(m.enabled));
            l.RegisterObject<PwrStateMsg>((c, m, d) => iRadioProxy.Functions.SetPowerlevel(m.level == XCMP_PWR_LEVEL.HIGH ? RadioPowerLevel.High : RadioPowerLevel.Low));
            l.RegisterObject<EmergencyStateMsg>((c, m, d) => iRadioProxy.Functions.SetEmergencyMode(m.enabled));
            l.RegisterObject<SendEmergencyMsg>((c, m, d) => SendEmergency(m));
            l.RegisterObject<RestartRadioMsg>((c, m, d) => iRadioProxy.Functions.RestartRadio());
            l.RegisterObject<CallStatsMsg>((c, m, d) => FileLog.Debug("Call stats from " + m.loginUser + " on " + m.computerName + ": key-up " + m.timeForRadioKeyUp + " ms, packet times " + string.Join(",", m.packetRxTimeList)));
        }

        /// <summary>
        /// A client that logs in gets the radio's state at once, and every dispatcher (it with
        /// them) the current list of logged-in clients.
        /// </summary>
        void OnUserAvailable(UserInformation info)
        {
            var to = info.Sockconn;
            foreach (var msg in RadioMessages(iRadioProxy.Connection.IsRadioConnected()))
                Listener.SendObjectTo(to, msg);
            Listener.SendObjectTo(to, new UserStatusChangeMsgV2(UserAvailabilityManager.GetAllUserStatusV2(), true));
            var others = Listener.GetDispatchConnections().Where(c => c != to);
            Listener.SendObjectTo(others.Concat(new[] { to }).ToArray(), new PCUserExAvailableMsg(Listener.GetAllClientUsers(), true));
        }

        /// <summary>
        /// What a client gets of the radio at its login, and the dispatchers when it connects.
        /// </summary>
        IEnumerable<object> RadioMessages(bool connected)
        {
            yield return new RadioStateChangeMsg(connected);
            foreach (var msg in DisplayMessages())
                yield return msg;
            yield return IndicatorsMessage();
            yield return RadioState();
        }

        void SendToDispatchers(object msg)
        {
            Listener.SendObjectToAllDispatchers(msg);
        }

        void JoinRadio(ProxyRadio radio)
        {
            JoinRadioAudio(radio);
            JoinRadioText(radio);
            radio.Connection.Connected += r => { foreach (var msg in RadioMessages(true)) SendToDispatchers(msg); };
            radio.Connection.Disconnected += r => SendToDispatchers(new RadioStateChangeMsg(false));
            radio.Functions.OnDisplayChange += r => { foreach (var msg in DisplayMessages()) SendToDispatchers(msg); };
            radio.Functions.OnIndicatorUpdate += (r, ids, states) =>
            {
                lock (indicators)
                    for (int i = 0; i < ids.Length; i++)
                        indicators[ids[i]] = states[i];
                SendToDispatchers(new IndicatorsUpdateMsgV2(ids.Select((id, i) => new IndicatorUpdateMsgV2(id, states[i])).ToArray()));
            };
            radio.Functions.OnIndicatorGaugeUpdate += (r, ids, values) =>
                SendToDispatchers(new IndicatorGaugesUpdateMsg(ids.Select((id, i) => new IndicatorGaugeUpdateMsg(id, values[i])).ToArray()));
            IRadioDel stateChange = r => SendToDispatchers(RadioState());
            radio.Functions.OnZoneChannelChange += stateChange;
            radio.Functions.OnScanChange += stateChange;
            radio.Functions.OnMonitorChange += stateChange;
            radio.Functions.OnPowerLevelChange += stateChange;
            radio.Functions.OnEmergencyChange += stateChange;
            radio.RemoteRadioControl.OnReceiveEmergency += (r, id) => SendToDispatchers(new EmergencyReceiveMsg(ToUser(id)));
            radio.RemoteRadioControl.OnAvailabilityChange += (id, availability) => UserAvailabilityManager.ChangeUserStatus(ToUser(id),
                availability == RadioAvailabilityEnum.AVAILABLE ? USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE : USER_AVAILABILITY_STATUS.UA_STATUS_OFFLINE);
            radio.GPS.OnReceiveGPS += (gps, id, location) => UserAvailabilityManager.ChangeUserStatus(ToUser(new RadioId(id, RadioIdType.Private, RadioIdDisplayType.Dec)),
                USER_AVAILABILITY_STATUS.UA_STATUS_ONLINE, (float)location.Latitude, (float)location.Longitude, (float)location.SpeedMph);
        }

        static User ToUser(RadioId id)
        {
            var user = id.IdType == RadioIdType.Group ? User.CreateGroupId(id.Id, "") : User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, id.Id, "");
            return radioAliasManager.GetRadioName(user);
        }

        /// <summary>
        /// The demo radios (GPSUseDemoData) are the radio aliases that are not groups, each going
        /// round its own start of a circle at DemoDataGpsAdapter's test centre.
        /// </summary>
        static DemoDataGpsAdapter.RadioPathAndId[] DemoPaths()
        {
            if (!GlobalServerSettings.ServerSettings.GPSUseDemoData)
                return new DemoDataGpsAdapter.RadioPathAndId[0];
            return GlobalServerSettings.ServerSettings.radioAliases.Where(a => !a.isGroup).Select(a => (uint)a.mototrboId).Distinct()
                .Select((id, i) => new DemoDataGpsAdapter.RadioPathAndId(id, new CircularRadioPath(39.098290, -84.508896, 60.0, 10.0, i))).ToArray();
        }

        /// <summary>
        /// The display, a message per line: line i is region LINE_1 + i.
        /// </summary>
        IEnumerable<RadioDisplayMsg> DisplayMessages()
        {
            return iRadioProxy.Functions.GetRadioDisplay().Lines.Select((line, i) => new RadioDisplayMsg(DISPLAY_REGION.LINE_1 + i, line.Text,
                line.Style.Flags.HasFlag(RadioDisplayStyleFlags.Invert), line.Style.Align, line.Style.Flags.HasFlag(RadioDisplayStyleFlags.Bold), line.Style.Size));
        }

        IndicatorsUpdateMsgV2 IndicatorsMessage()
        {
            lock (indicators)
                return new IndicatorsUpdateMsgV2(indicators.Select(i => new IndicatorUpdateMsgV2(i.Key, i.Value)).ToArray());
        }

        UpdateRadioStateMsg RadioState()
        {
            var f = iRadioProxy.Functions;
            return new UpdateRadioStateMsg
            {
                monitorState = f.IsMonitorEnabled(),
                scanState = f.IsScanEnabled(),
                pwrLevel = f.GetPowerLevel() == RadioPowerLevel.High ? XCMP_PWR_LEVEL.HIGH : XCMP_PWR_LEVEL.LOW,
                emergencyState = f.IsEmergencyEnabled(),
            };
        }

        /// <summary>
        /// The keys that the MotoTrbo functions press for channel up and down (P2, P3) and for the
        /// menu (previous, next), pressed by a client, ask the radio for the same; a key with no
        /// radio function (P5, OK) is logged. PUI_STATE has only the single click.
        /// </summary>
        void PressButton(PUI_ID id)
        {
            var f = iRadioProxy.Functions;
            switch (id)
            {
                case PUI_ID.P2: f.ChannelUp(); break;
                case PUI_ID.P3: f.ChannelDown(); break;
                case PUI_ID.MENU_PREVIOUS: case PUI_ID.MENU_LEFT: f.PreviousMenuButton(); break;
                case PUI_ID.MENU_NEXT: case PUI_ID.MENU_RIGHT: f.NextMenuButton(); break;
                default: FileLog.Debug("No radio function for button " + id); break;
            }
        }

        /// <summary>
        /// As the message's fields name it: to the revert channel, an emergency transmission of
        /// EmergencyTimeMs, then to the return channel.
        /// </summary>
        void SendEmergency(SendEmergencyMsg msg)
        {
            var radio = iRadioProxy;
            radio.Functions.SetZoneChan(msg.RevertZone, msg.RevertChan);
            if (radio.Call.DefaultCall())
            {
                Thread.Sleep(msg.EmergencyTimeMs);
                radio.Call.EndCall();
            }
            radio.Functions.SetZoneChan(msg.ReturnZone, msg.ReturnChan);
        }
    }
}
