/*
 * Adapts a Kenwood radio, reached over a voice connection and a data connection, to the generic
 * radio interfaces. It does this by composing nine feature objects (display, buttons, channels,
 * voice, data, status, state, remote and GPS) and forwarding calls and events to them. The
 * constructor builds the features in a fixed order; if any step throws, it disposes what was built
 * and rethrows, and Dispose tears them down in exactly the reverse order. Events raised by the
 * features are re-raised here with the transceiver as sender. Each generic interface method casts
 * its id to KenwoodRadioId and reports true only for ResponseCode.Success. DoLoad sends setup
 * packets that must all succeed, DoGetModelInfoForConnection waits up to a second for an ESN reply
 * that arrives through a connection event, and the two Refresh methods reload the features tied to
 * each connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrabeLio.Core.ApplicationModels.Objects;
using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Kenwood.Connectivity;
using DrabeLio.Radios.Kenwood.DataTypes;
using DrabeLio.Radios.Kenwood.Exceptions;
using DrabeLio.Radios.Kenwood.Models;
using DrabeLio.Radios.Kenwood.Models.Received;
using DrabeLio.Radios.Kenwood.Protocol;
using DrabeLio.Radios.Kenwood.Protocol.Incoming;
using DrabeLio.Radios.Kenwood.Protocol.Outgoing;
using DrabeLio.Radios.Kenwood.RadioFeatures;
using System.Threading;
using ValneTia.Logging;
using System.Diagnostics;

namespace DrabeLio.Radios.Kenwood
{
/// <summary>
/// Feature members dereference their backing fields without null checks, so they rely on the
/// constructor having completed; the fields are null only while the constructor is still building
/// them.
/// </summary>
public class KenwoodTransceiver : GenericTransceiver<ESNData_Kenwood, ResponseCode, KenwoodManagedConnection, KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>,
                                    IChannelEnabledRadio,
                                    IGenericRemoteEnabledRadio<KenwoodRadioId, ResponseCode>,
                                    IGenericButtonEnabledRadio<KeyCode, KeyAction, ResponseCode>,
                                    IStateEnabledRadio,
                                    IGenericDataEnabledRadio<KenwoodRadioId, StatusMessage, ESNData_Kenwood,ResponseCode>,
                                    IGenericGpsEnabledRadio<KenwoodRadioId, ResponseCode>,
                                    IGenericVoiceEnabledRadio<KenwoodRadioId, ResponseCode>,
                                    IGenericDisplayEnabledRadio<Display>,
                                    IGenericStatusEnabledRadio<KenwoodRadioId, StatusMessage,ResponseCode>
{
    #region Events
    ////////////////////////////////////////////
    /// Generic Transceiver event:
    ////////////////////////////////////////////
    public event ChannelChangedHandler ChannelChanged;

    #endregion

    #region Channel Enabled Radio

    /// <summary>
    /// Created by InitializeChannels on the voice connection only, and reloaded by
    /// RefreshVoiceSession.
    /// </summary>
    private ChannelFeature channels;

    /// <summary>
    /// Loads the zones and channels and initializes the channel functions
    /// </summary>
    private void InitializeChannels(List<Zone> zones)
    {
        //IF we weren't provided zones, then get them from the radio
        if (zones == null || (zones != null && zones.Count == 0))
        {
            // A null list and an empty list both send the loader to the radio over the voice
            // connection; a non-empty list from the caller is used as is and the radio is not
            // asked. The using block disposes the loader as soon as the zones are read.
            using (KenwoodTransceiver_ChannelLoader loader = new KenwoodTransceiver_ChannelLoader(this.voiceConnection, this))
                zones = loader.GetZonesAndChannels();
        }
        
        // The feature receives the final zone list, either the caller's or the one read from the
        // radio, together with the voice connection.
        channels = new ChannelFeature(this.voiceConnection,
                                      zones,
                                      this, this);
        // This subscription is what lets channel changes reach consumers; DisposeChannels removes
        // it before disposing the feature.
        channels.ChannelChanged += channels_ChannelChanged;
    }

    private void DisposeChannels()
    {
        // Null when construction failed before InitializeChannels ran, since the constructor's
        // catch block calls Dispose.
        if (channels != null)
        {
            channels.ChannelChanged -= channels_ChannelChanged;
            channels.Dispose();
        }
    }

    /// <summary>
    /// Re-raises with the transceiver as sender, so consumers never see the internal
    /// ChannelFeature; nothing is raised when no one has subscribed. The other forwarding handlers
    /// in this class follow the same pattern.
    /// </summary>
    private void channels_ChannelChanged(object sender)
    {
        if (this.ChannelChanged != null)
            ChannelChanged(this);
    }

    //radio functions
    public bool GetChannelNumber()
    {
        // Each navigation call goes through the IChannelEnabledRadio cast, which reaches the
        // member whether ChannelFeature implements it publicly or explicitly; the bool comes
        // straight from the feature.
        return ((IChannelEnabledRadio)this.channels).GetChannelNumber();
    }

    public bool GoToChannel(int channel_num)
    {
        return ((IChannelEnabledRadio)this.channels).GoToChannel(channel_num);
    }

    public bool GoToChannel(string channel_name)
    {
        return ((IChannelEnabledRadio)this.channels).GoToChannel(channel_name);
    }

    public bool GoToZone(int zone_num)
    {
        return ((IChannelEnabledRadio)this.channels).GoToZone(zone_num);
    }

    public bool GoToZone(string zone_name)
    {
        return ((IChannelEnabledRadio)this.channels).GoToZone(zone_name);
    }

    public bool GoToZoneAndChannel(int zone_num, int channel_num)
    {
        return ((IChannelEnabledRadio)this.channels).GoToZoneAndChannel(zone_num, channel_num);
    }

    public bool GoToZoneAndChannel(string zone_name, string channel_name)
    {
        return ((IChannelEnabledRadio)this.channels).GoToZoneAndChannel(zone_name, channel_name);
    }

    #region Extended Channel Functions

    /// <summary>
    /// Unlike the navigation calls, these go to the concrete ChannelFeature and return no result.
    /// </summary>
    public void VerifyAnalog()
    {
        this.channels.VerifyAnalog();
    }

    public void VerifyDigital()
    {
        this.channels.VerifyDigital();
    }

    #endregion

    #region Channel Features Exposed

    /// <summary>
    /// These properties read from ChannelFeature on every access; the transceiver caches none of
    /// them.
    /// </summary>
    public Common.Models.Channel CurrentChannel
    {
        get
        {
            return this.channels.CurrentChannel;
        }
    }

    public Common.Models.Zone CurrentZone
    {
        get
        {
            return this.channels.CurrentZone;
        }
    }

    public bool IsAniConfigured_BOT
    {
        get
        {
            return this.channels.IsAniConfigured_BOT;
        }
    }

    public bool IsAniConfigured_EOT
    {
        get
        {
            return this.channels.IsAniConfigured_EOT;
        }
    }

    public bool IsCurrentlyDigital
    {
        get
        {
            return this.channels.IsCurrentlyDigital;
        }
    }

    public bool RequiresCallAck
    {
        get
        {
            return this.channels.RequiresCallAck;
        }
    }

    public ReadOnlyCollection<Zone> Zones
    {
        get
        {
            return this.channels.Zones;
        }
    }

    /// <summary>
    /// Explicit implementation, reachable only through IChannelEnabledRadio; RefreshVoiceSession
    /// calls the same reload directly on the feature.
    /// </summary>
    void IChannelEnabledRadio.ReloadChannelSession()
    {
        this.channels.ReloadChannelSession();
    }

    #endregion

    #endregion


    #region Remote Enabled Radio

    /// <summary>
    /// Built with both connections and the config, and reloaded by RefreshDataSession, not
    /// RefreshVoiceSession.
    /// </summary>
    private RemoteFeature remote;

    private void InitializeRemote(RadioConfig config)
    {
        remote = new RemoteFeature(this.voiceConnection, this.dataConnection, this, config);
    }

    private void DisposeRemote()
    {
        if (remote != null)
            remote.Dispose();
    }

    #region remote funtions

    /// <summary>
    /// The Kenwood-typed entry points return the feature's ResponseCode unchanged, so callers can
    /// tell Stunned or other codes apart from Success.
    /// </summary>
    public ResponseCode Alert(KenwoodRadioId targetId)
    {
        return this.remote.Alert(targetId);
    }

    public ResponseCode Monitor(KenwoodRadioId targetId)
    {
        return this.remote.Monitor(targetId);
    }

    public ResponseCode Monitor(KenwoodRadioId targetId, bool silent, int timeoutInSeconds)
    {
        return this.remote.Monitor(targetId, silent, timeoutInSeconds);
    }

    public ResponseCode Revive(KenwoodRadioId targetId)
    {
        return this.remote.Revive(targetId);
    }

    public ResponseCode Stun(KenwoodRadioId targetId)
    {
        return this.remote.Stun(targetId);
    }

    public ResponseCode Stun(KenwoodRadioId targetId, bool txOnly)
    {
        return this.remote.Stun(targetId, txOnly);
    }


    public ResponseCode GetRemoteRadioStatus(KenwoodRadioId targetId)
    {
        return this.remote.GetRemoteRadioStatus(targetId);
    }

    /// <summary>
    /// The generic overloads convert with 'as', so an id that is not a KenwoodRadioId reaches the
    /// feature as null. The detailed code collapses to true only for Success, so every other code
    /// reads as false.
    /// </summary>
    bool IRemoteEnabledRadio.Alert(Common.Models.IGenericRadioId targetId)
    {
        ResponseCode result = this.remote.Alert(targetId as KenwoodRadioId);
        return (result == ResponseCode.Success);
    }

    bool IRemoteEnabledRadio.Monitor(Common.Models.IGenericRadioId targetId)
    {
        ResponseCode result = this.remote.Monitor(targetId as KenwoodRadioId);
        return (result == ResponseCode.Success);
    }

    bool IRemoteEnabledRadio.Monitor(Common.Models.IGenericRadioId targetId, bool silent, int timeoutInSeconds)
    {
        ResponseCode result = this.remote.Monitor(targetId as KenwoodRadioId, silent, timeoutInSeconds);
        return (result == ResponseCode.Success);
    }


    bool IRemoteEnabledRadio.Revive(Common.Models.IGenericRadioId targetId)
    {
        ResponseCode result = this.remote.Revive(targetId as KenwoodRadioId);
        return (result == ResponseCode.Success);
    }

    bool IRemoteEnabledRadio.Stun(Common.Models.IGenericRadioId targetId)
    {
        ResponseCode result = this.remote.Stun(targetId as KenwoodRadioId);
        return (result == ResponseCode.Success);
    }

    bool IRemoteEnabledRadio.Stun(Common.Models.IGenericRadioId targetId, bool txOnly)
    {
        ResponseCode result = this.remote.Stun(targetId as KenwoodRadioId, txOnly);
        return (result == ResponseCode.Success);
    }

    bool IRemoteEnabledRadio.GetRemoteRadioStatus(Common.Models.IGenericRadioId targetId)
    {
        ResponseCode result = this.remote.GetRemoteRadioStatus(targetId as KenwoodRadioId);
        return (result == ResponseCode.Success);
    }

    /// <summary>
    /// Reloads only the remote feature; the combined reload for the data side is
    /// RefreshDataSession.
    /// </summary>
    void IRemoteEnabledRadio.ReloadRemoteSession()
    {
        this.remote.ReloadRemoteSession();
    }

    #endregion

    #endregion

    #region Button Enabled Radio

    /// <summary>
    /// Built on the voice connection alone, without the config.
    /// </summary>
    private ButtonFeature buttons;

    public event ButtonEnabledRadioBase<KeyCode, KeyAction, ResponseCode>.ButtonStateChangedHandler ButtonStateChanged;

    private void InitializeButtons()
    {
        this.buttons = new ButtonFeature(this.voiceConnection);
        this.buttons.ButtonStateChanged += new ButtonEnabledRadioBase<KeyCode, KeyAction, ResponseCode>.ButtonStateChangedHandler(buttons_ButtonStateChanged);
    }

    private void DisposeButtons()
    {
        if (this.buttons != null)
        {
            // Removing a freshly created delegate works because delegate removal matches on target
            // and method, not on the delegate instance.
            this.buttons.ButtonStateChanged -= new ButtonEnabledRadioBase<KeyCode, KeyAction, ResponseCode>.ButtonStateChangedHandler(buttons_ButtonStateChanged);
            this.buttons.Dispose();
        }
    }

    /// <summary>
    /// The third argument is a ResponseCode even though it is named action; it is passed on
    /// untouched, with the transceiver as sender.
    /// </summary>
    private void buttons_ButtonStateChanged(object sender, KeyCode key, ResponseCode action)
    {
        if (ButtonStateChanged != null)
            ButtonStateChanged(this, key, action);
    }

    #region Button Functions

    public string[] GetKeys()
    {
        return buttons.GetKeys();
    }

    public ResponseCode SetButtonState(KeyCode key, KeyAction state)
    {
        return buttons.SetButtonState(key, state);
    }

    /// <summary>
    /// Every key operation comes as a KeyCode overload and a string overload. Both forward to the
    /// ButtonFeature method of the same name and return its code unchanged.
    /// </summary>
    public ResponseCode DoKeyPress(KeyCode key)
    {
        return this.buttons.DoKeyPress(key);
    }

    public ResponseCode DoKeyPress(string key)
    {
        return this.buttons.DoKeyPress(key);
    }

    public ResponseCode DoKeyHold(KeyCode key)
    {
        return this.buttons.DoKeyHold(key);
    }

    public ResponseCode DoKeyHold(string key)
    {
        return this.buttons.DoKeyHold(key);
    }

    public ResponseCode DoKeyHold2(KeyCode key)
    {
        return this.buttons.DoKeyHold2(key);
    }

    public ResponseCode DoKeyHold2(string key)
    {
        return this.buttons.DoKeyHold2(key);
    }

    public ResponseCode DoKeyHold3(KeyCode key)
    {
        return this.buttons.DoKeyHold3(key);
    }

    public ResponseCode DoKeyHold3(string key)
    {
        return this.buttons.DoKeyHold3(key);
    }

    public ResponseCode DoKeyRelease(KeyCode key)
    {
        return this.buttons.DoKeyRelease(key);
    }

    public ResponseCode DoKeyRelease(string key)
    {
        return this.buttons.DoKeyRelease(key);
    }


    /// <summary>
    /// The WithResponse variants are separate ButtonFeature methods; this class adds nothing to
    /// them.
    /// </summary>
    public ResponseCode DoKeyPressWithResponse(KeyCode key)
    {
        return this.buttons.DoKeyPressWithResponse(key);
    }

    public ResponseCode DoKeyPressWithResponse(string key)
    {
        return this.buttons.DoKeyPressWithResponse(key);
    }


    public ResponseCode DoKeyHoldWithResponse(KeyCode key)
    {
        return this.buttons.DoKeyHoldWithResponse(key);
    }

    public ResponseCode DoKeyHoldWithResponse(string key)
    {
        return this.buttons.DoKeyHoldWithResponse(key);
    }

    public ResponseCode DoKeyReleaseWithResponse(KeyCode key)
    {
        return this.buttons.DoKeyReleaseWithResponse(key);
    }

    public ResponseCode DoKeyReleaseWithResponse(string key)
    {
        return this.buttons.DoKeyReleaseWithResponse(key);
    }

    #endregion

    #region Button Feature implementation

    /// <summary>
    /// Generic button entry point: it uses the string overload, so buttonId is passed as text, and
    /// any code other than Success becomes false.
    /// </summary>
    public bool PressButton(string buttonId)
    {
        ResponseCode result = DoKeyPress(buttonId);
        return (result == ResponseCode.Success);
    }

    void IButtonEnabledRadio.ReloadButtonSession()
    {
        this.buttons.ReloadButtonSession();
    }

    #endregion

    #endregion

    #region State Enabled Radio

    /// <summary>
    /// Built from the voice connection and the transceiver; the config passed to InitializeState is
    /// not handed on.
    /// </summary>
    private StateFeature state;

    /// <summary>
    /// Implementations of events that are propogated to consumers
    /// </summary>
    public event RadioStateChangeHandler EmergencyStatusChange;
    public event RadioStateChangeHandler AlertStatusChange;
    public event RadioStateChangeHandler StunStatusChange;
    public event RadioStateChangeHandler ScanStatusChange;
    public event RadioStateChangeHandler MonitorStatusChange;

    private void InitializeState(RadioConfig config)
    {
        state = new StateFeature(this.voiceConnection, this);
        // Five state events are forwarded; each handler below re-raises with the transceiver as
        // sender.
        state.EmergencyStatusChange += new RadioStateChangeHandler(state_EmergencyStatusChange);
        state.AlertStatusChange += new RadioStateChangeHandler(state_AlertStatusChange);
        state.StunStatusChange += new RadioStateChangeHandler(state_StunStatusChange);
        state.ScanStatusChange += new RadioStateChangeHandler(state_ScanStatusChange);
        state.MonitorStatusChange += new RadioStateChangeHandler(state_MonitorStatusChange);
    }

    private void DisposeState()
    {
        if (state != null)
        {
            // Subscriptions are removed before the feature is disposed.
            state.EmergencyStatusChange -= new RadioStateChangeHandler(state_EmergencyStatusChange);
            state.AlertStatusChange -= new RadioStateChangeHandler(state_AlertStatusChange);
            state.StunStatusChange -= new RadioStateChangeHandler(state_StunStatusChange);
            state.Dispose();
        }
    }

    private void state_EmergencyStatusChange(object sender, bool state)
    {
        if (this.EmergencyStatusChange != null)
            EmergencyStatusChange(this, state);
    }

    private void state_AlertStatusChange(object sender, bool state)
    {
        if (this.AlertStatusChange != null)
            AlertStatusChange(this, state);
    }

    private void state_StunStatusChange(object sender, bool state)
    {
        if (this.StunStatusChange != null)
            StunStatusChange(this, state);
    }

    private void state_ScanStatusChange(object sender, bool state)
    {
        if (this.ScanStatusChange != null)
            ScanStatusChange(this, state);
    }

    private void state_MonitorStatusChange(object sender, bool state)
    {
        if (this.MonitorStatusChange != null)
            MonitorStatusChange(this, state);
    }

    #region State Feature Accessors

    /// <summary>
    /// State Feature Access bindings
    /// </summary>
    public bool IsEmergency
    {
        // Read from StateFeature on each access; neither this flag nor PowerLevel is cached here.
        get
        {
            return this.state.IsEmergency;
        }
    }

    public bool IsAlerted
    {
        get
        {
            return this.state.IsAlerted;
        }
    }

    public bool IsStunned
    {
        get
        {
            return this.state.IsStunned;
        }
    }

    public bool IsScanning
    {
        get
        {
            return this.state.IsScanning;
        }
    }

    public bool IsMonitoring
    {
        get
        {
            return this.state.IsMonitoring;
        }
    }

    public RadioPowerLevel PowerLevel
    {
        get
        {
            return this.state.PowerLevel;
        }
    }

    void IStateEnabledRadio.ReloadStateSession()
    {
        this.state.ReloadStateSession();
    }

    #endregion

    #endregion

    #region Generic Data Enabled Radio

    /// <summary>
    /// Built with both connections, the transceiver and the config; reloaded by RefreshDataSession.
    /// </summary>
    private DataFeature data;

    public event DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.StatusMessageReceivedHandler StatusMessageReceived;
    public event DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.TextMessageReceivedHandler TextMessageReceived;
    public event DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.ModelInfoReceivedHandler ModelInfoReceived;
    public event GenericStatusMessageReceivedHandler GenericStatusMessageReceived;
    public event GenericTextMessageReceivedHandler GenericTextMessageReceived;
    public event TextMessageAcknowledgedHandler TextMessageAcknowledged;
    
    private void InitializeData(RadioConfig config)
    {
        // Status and text traffic arrives through the feature's events, which are forwarded here
        // in two forms: Kenwood-typed, and generic with IGenericRadioId.
        data = new DataFeature(this.voiceConnection, this.dataConnection, this, config);
        data.StatusMessageReceived += new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.StatusMessageReceivedHandler(data_StatusMessageReceived);
        data.TextMessageReceived += new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.TextMessageReceivedHandler(data_TextMessageReceived);
        data.ModelInfoReceived += new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.ModelInfoReceivedHandler(data_ModelInfoReceived);
        data.GenericStatusMessageReceived += new GenericStatusMessageReceivedHandler(data_GenericStatusMessageReceived);
        data.GenericTextMessageReceived += new GenericTextMessageReceivedHandler(data_GenericTextMessageReceived);
        data.TextMessageAcknowledged += new TextMessageAcknowledgedHandler(data_TextMessageAcknowledged);
        
    }

    private void DisposeData()
    {
        if (data != null)
        {
            // All six subscriptions are removed before Dispose so the feature holds no reference
            // back to the transceiver's handlers.
            data.StatusMessageReceived -= new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.StatusMessageReceivedHandler(data_StatusMessageReceived);
            data.TextMessageReceived -= new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.TextMessageReceivedHandler(data_TextMessageReceived);
            data.ModelInfoReceived -= new DataEnabledRadioBase<KenwoodRadioId, StatusMessage, ESNData_Kenwood, ResponseCode>.ModelInfoReceivedHandler(data_ModelInfoReceived);
            data.GenericStatusMessageReceived -= new GenericStatusMessageReceivedHandler(data_GenericStatusMessageReceived);
            data.GenericTextMessageReceived -= new GenericTextMessageReceivedHandler(data_GenericTextMessageReceived);
            data.TextMessageAcknowledged -= new TextMessageAcknowledgedHandler(data_TextMessageAcknowledged);
            data.Dispose();
        }
    }


    void data_StatusMessageReceived(object sender, KenwoodRadioId sourceId, StatusMessage statusMessage)
    {
        if (this.StatusMessageReceived != null)
            StatusMessageReceived(this, sourceId, statusMessage);
    }

    void data_TextMessageReceived(object sender, KenwoodRadioId sourceId, string message)
    {
        if (this.TextMessageReceived != null)
            TextMessageReceived(this, sourceId, message);
    }

    void data_ModelInfoReceived(object sender, KenwoodRadioId sourceId, ESNData_Kenwood modelInfo)
    {
        if (this.ModelInfoReceived != null)
            ModelInfoReceived(this, sourceId, modelInfo);
    }

    /// <summary>
    /// Passes statusCode and isSystemCode through unchanged.
    /// </summary>
    void data_GenericStatusMessageReceived(object sender, IGenericRadioId sourceId, int statusCode, bool isSystemCode)
    {
        if (this.GenericStatusMessageReceived != null)
            GenericStatusMessageReceived(this, sourceId, statusCode, isSystemCode);
    }

    void data_GenericTextMessageReceived(object sender, IGenericRadioId sourceId, string message)
    {
        if (this.GenericTextMessageReceived != null)
            GenericTextMessageReceived(this, sourceId, message);
    }

    /// <summary>
    /// Forwards whether the text message was acknowledged successfully, keyed by the source id.
    /// </summary>
    void data_TextMessageAcknowledged(object sender, IGenericRadioId sourceId, bool success)
    {
        if (this.TextMessageAcknowledged != null)
            TextMessageAcknowledged(this, sourceId, success);
    }

    #region Data Feature Accessors

    /// <summary>
    /// Data Feature Access bindings
    /// </summary>
    public ResponseCode RequestModelInfo(KenwoodRadioId targetId)
    {
        // The Kenwood-typed data calls return the raw ResponseCode; the explicit IDataEnabledRadio
        // versions below wrap them.
        return data.RequestModelInfo(targetId);
    }

    public ResponseCode RequestStatusMessage(KenwoodRadioId targetId)
    {
        return data.RequestStatusMessage(targetId);
    }

    public ResponseCode SendStatusMessage(KenwoodRadioId targetId, StatusMessage statusMessage)
    {
        return data.SendStatusMessage(targetId, statusMessage);
    }

    public ResponseCode SendTextMessage(KenwoodRadioId targetId, string message)
    {
        return data.SendTextMessage(targetId, message);
    }

    bool IDataEnabledRadio.RequestModelInfo(Common.Models.IGenericRadioId targetId)
    {
        // The inner call resolves to the KenwoodRadioId overload because the 'as' expression has
        // that static type; a non-Kenwood id arrives there as null.
        return DetermineIfResultIsSuccess(RequestModelInfo(targetId as KenwoodRadioId));
    }

    bool IDataEnabledRadio.RequestStatusMessage(Common.Models.IGenericRadioId targetId)
    {
        return DetermineIfResultIsSuccess(RequestStatusMessage(targetId as KenwoodRadioId));
    }

    bool IDataEnabledRadio.SendStatusMessage(Common.Models.IGenericRadioId targetId, int statusCode)
    {
        // The generic API carries only a code, so the StatusMessage is assembled here from the
        // target, the code, StatusMessageType.Unspecified and the current UTC time.
        StatusMessage message = new StatusMessage(targetId as KenwoodRadioId, statusCode, StatusMessageType.Unspecified, DateTime.UtcNow);
        return DetermineIfResultIsSuccess(SendStatusMessage(targetId as KenwoodRadioId, message));
    }

    bool IDataEnabledRadio.SendTextMessage(Common.Models.IGenericRadioId targetId, string message)
    {
        return DetermineIfResultIsSuccess(SendTextMessage(targetId as KenwoodRadioId, message));
    }

    void IDataEnabledRadio.ReloadDataSession()
    {
        this.data.ReloadDataSession();
    }

    #endregion

    #endregion

    #region Generic Gps Enabled Radio

    /// <summary>
    /// Built with both connections, the transceiver and the config; reloaded by RefreshDataSession.
    /// </summary>
    private GpsFeature gps;

    public event GpsdataReceivedHandler GpsDataReceived;

    private void InitializeGps(RadioConfig config)
    {
        gps = new GpsFeature(voiceConnection, dataConnection, this, config);
        gps.GpsDataReceived += new GpsdataReceivedHandler(gps_GpsDataReceived);
    }

    private void DisposeGps()
    {
        if (gps != null)
        {
            gps.GpsDataReceived -= new GpsdataReceivedHandler(gps_GpsDataReceived);
            gps.Dispose();
        }
    }

    void gps_GpsDataReceived(object sender, GpsData gpsData)
    {
        if (GpsDataReceived != null)
            GpsDataReceived(this, gpsData);
    }

    public ResponseCode RequestGpsUpdate(KenwoodRadioId targetId)
    {
        return gps.RequestGpsUpdate(targetId);
    }

    public ResponseCode RequestAutoGpsUpdates(KenwoodRadioId targetId)
    {
        return gps.RequestAutoGpsUpdates(targetId);
    }

    public ResponseCode CancelAutoGpsUpdates(KenwoodRadioId targetId)
    {
        return gps.CancelAutoGpsUpdates(targetId);
    }

    public ResponseCode SetAutoUpdateInterval(KenwoodRadioId targetId, int onlineInterval, int offlineInterval, int timeOffset)
    {
        // The three interval values reach GpsFeature as given; no range is checked here.
        return gps.SetAutoUpdateInterval(targetId, onlineInterval, offlineInterval, timeOffset);
    }

    #region IGpsEnabledRadio Functions

    /// <summary>
    /// These public overloads differ from the typed ones only in parameter type. The inner call
    /// picks the KenwoodRadioId overload because of the static type of the 'as' expression, so it
    /// does not recurse.
    /// </summary>
    public bool RequestGpsUpdate(IGenericRadioId targetId)
    {
        return DetermineIfResultIsSuccess(RequestGpsUpdate(targetId as KenwoodRadioId));
    }

    public bool RequestAutoGpsUpdates(IGenericRadioId targetId)
    {
        return DetermineIfResultIsSuccess(RequestAutoGpsUpdates(targetId as KenwoodRadioId));
    }

    public bool CancelAutoGpsUpdates(IGenericRadioId targetId)
    {
        return DetermineIfResultIsSuccess(CancelAutoGpsUpdates(targetId as KenwoodRadioId));
    }

    public bool SetAutoUpdateInterval(IGenericRadioId targetId, int onlineInterval, int offlineInterval, int timeOffset)
    {
        return DetermineIfResultIsSuccess(SetAutoUpdateInterval(targetId as KenwoodRadioId, onlineInterval, offlineInterval, timeOffset));
    }

    /// <summary>
    /// Explicit implementation reachable through IGpsEnabledRadio; RefreshDataSession reloads GPS
    /// the same way.
    /// </summary>
    void IGpsEnabledRadio.ReloadGpsSession()
    {
        this.gps.ReloadGpsSession();
    }

    #endregion

    #endregion

    #region Generic Voice

    /// <summary>
    /// Built from the voice connection, the transceiver and the config; reloaded by
    /// RefreshVoiceSession.
    /// </summary>
    private VoiceFeature voice;

    public event VoiceEnabledRadioBase<KenwoodRadioId, ResponseCode>.CallerIdChangedHandler CallerIdChanged;
    public event SoundStateChangedHandler SoundStateChanged;
    public event GenericCallerIdChangedHandler GenericCallerIdChanged;

    private void InitializeVoice(RadioConfig config)
    {
        voice = new VoiceFeature(voiceConnection, this, config);
        // Caller-id changes are forwarded in both the Kenwood-typed and the generic form, and
        // sound-state changes on their own.
        voice.CallerIdChanged += new VoiceEnabledRadioBase<KenwoodRadioId, ResponseCode>.CallerIdChangedHandler(voice_CallerIdChanged);
        voice.GenericCallerIdChanged += new GenericCallerIdChangedHandler(voice_GenericCallerIdChanged);
        voice.SoundStateChanged += new SoundStateChangedHandler(voice_SoundStateChanged);
    }

    private void DisposeVoice()
    {
        if (voice != null)
        {
            voice.GenericCallerIdChanged -= new GenericCallerIdChangedHandler(voice_GenericCallerIdChanged);
            voice.CallerIdChanged -= new VoiceEnabledRadioBase<KenwoodRadioId, ResponseCode>.CallerIdChangedHandler(voice_CallerIdChanged);
            voice.SoundStateChanged -= new SoundStateChangedHandler(voice_SoundStateChanged);
            voice.Dispose();
        }
    }

    void voice_CallerIdChanged(object sender, KenwoodRadioId fromRadioId, KenwoodRadioId toRadioId, CallType type, bool isActivated, bool isIncoming)
    {
        if (this.CallerIdChanged != null)
            CallerIdChanged(this, fromRadioId, toRadioId, type, isActivated, isIncoming);
    }

    void voice_GenericCallerIdChanged(object sender, IGenericRadioId fromRadioId, IGenericRadioId toRadioId, CallType type, bool isActivated, bool isIncoming)
    {
        if (this.GenericCallerIdChanged != null)
            GenericCallerIdChanged(this, fromRadioId, toRadioId, type, isActivated, isIncoming);
    }

    /// <summary>
    /// This event type has no sender, so only the new SoundState is passed on.
    /// </summary>
    void voice_SoundStateChanged(SoundState state)
    {
        if (this.SoundStateChanged != null)
            SoundStateChanged(state);
    }

    #region IVoiceEnabledRadio Functions

    /// <summary>
    /// Read from VoiceFeature on every access.
    /// </summary>
    public SoundState State
    {
        get
        {
            return this.voice.State;
        }
    }

    public void StopListeningToCall()
    {
        voice.StopListeningToCall();
    }
    
    /// <summary>
    /// Returns a nullable code: null means the feature produced no code, which the generic wrapper
    /// treats as failure.
    /// </summary>
    public ResponseCode? KeyRadio()
    {
        return voice.KeyRadio();
    }

    /// <summary>
    /// Tries to de-key up to twice. The first result is kept only if it is Success. Anything else,
    /// including null (a lifted comparison with null is false), triggers one more attempt, and that
    /// second result is returned whatever it is. Example: failure then Success returns Success; two
    /// failures return the second code.
    /// </summary>
    public ResponseCode? DeKeyRadio()
    {
        ResponseCode? retVal = voice.DeKeyRadio();
        if (retVal == ResponseCode.Success)
            return retVal;
        else
        {
            retVal = voice.DeKeyRadio();
            return retVal;
        }
    }

    public ResponseCode? StartDefaultCall()
    {
        return voice.StartDefaultCall();
    }

    public ResponseCode? StartResponseCall()
    {
        return voice.StartResponseCall();
    }


    public ResponseCode? StartSelectiveCall(KenwoodRadioId radioId)
    {
        return voice.StartSelectiveCall(radioId);
    }

    #endregion

    #region IGenericVoiceEnabledRadio Functions

    /// <summary>
    /// The single place that maps a ResponseCode to the generic bool; only Success gives true, so
    /// Stunned, None and every other code give false.
    /// </summary>
    private bool DetermineIfResultIsSuccess(ResponseCode response)
    {
        return (response == ResponseCode.Success);
    }

    bool IVoiceEnabledRadio.KeyRadio()
    {
        ResponseCode? response = KeyRadio();
        // The HasValue check turns a null code into false instead of letting Value throw
        // InvalidOperationException.
        return (response.HasValue) ? DetermineIfResultIsSuccess(response.Value) : false;
    }

    bool IVoiceEnabledRadio.DeKeyRadio()
    {
        // Goes through DeKeyRadio above, so generic callers also get its one retry.
        ResponseCode? response = DeKeyRadio();
        return (response.HasValue) ? DetermineIfResultIsSuccess(response.Value) : false;
    }

    bool IVoiceEnabledRadio.StartDefaultCall()
    {
        ResponseCode? response = StartDefaultCall();
        return (response.HasValue) ? DetermineIfResultIsSuccess(response.Value) : false;
    }

    bool IVoiceEnabledRadio.StartResponseCall()
    {
        ResponseCode? response = StartResponseCall();
        return (response.HasValue) ? DetermineIfResultIsSuccess(response.Value) : false;
    }

    /// <summary>
    /// Public rather than explicit, like the GPS wrappers; a non-Kenwood id reaches the typed
    /// overload as null.
    /// </summary>
    public bool StartSelectiveCall(IGenericRadioId radioId)
    {
        ResponseCode? response = StartSelectiveCall(radioId as KenwoodRadioId);
        return (response.HasValue) ? DetermineIfResultIsSuccess(response.Value) : false;
    }

    void IVoiceEnabledRadio.ReloadVoiceSession()
    {
        this.voice.ReloadVoiceSession();
    }

    #endregion
    #endregion

    #region Display Enabled Radio

    /// <summary>
    /// Built on the voice connection only; it is the first feature created and the last one
    /// disposed.
    /// </summary>
    private DisplayFeature display;

    public event DisplayUpdatedHandler DisplayUpdated;


    private void InitializeDisplay()
    {
        display = new DisplayFeature(this.voiceConnection);
        display.DisplayUpdated += new DisplayUpdatedHandler(display_DisplayUpdated);
    }

    private void DisposeDisplay()
    {
        if (display != null)
        {
            display.DisplayUpdated -= new DisplayUpdatedHandler(display_DisplayUpdated);
            display.Dispose();
        }
    }

    /// <summary>
    /// Re-raises with only the transceiver as argument; consumers read the new contents through
    /// DisplayObject or GetDisplayLines.
    /// </summary>
    private void display_DisplayUpdated(object sender)
    {
        if (this.DisplayUpdated != null)
            DisplayUpdated(this);
    }

    #region Accessors

    /// <summary>
    /// Both accessors read from DisplayFeature on every access.
    /// </summary>
    public Display DisplayObject
    {
        get
        {
            return this.display.DisplayObject;
        }
    }

    public bool IsMenuOpen
    {
        get
        {
            return this.display.IsMenuOpen;
        }
    }

    #endregion

    #region Display Feature

    /// <summary>
    /// Returns DisplayObject typed as object for the untyped display interface.
    /// </summary>
    public object GetDisplay()
    {
        return this.DisplayObject;
    }

    public bool RefreshDisplay()
    {
        return this.display.RefreshDisplay();
    }

    public string[] GetDisplayLines()
    {
        return this.display.GetDisplayLines();
    }

    #endregion

    void IDisplayEnabledRadio.ReloadDisplaySession()
    {
        this.display.ReloadDisplaySession();
    }
    #endregion

    #region Generic Status Enabled Radio

    /// <summary>
    /// Built with both connections and the config but without the transceiver, unlike the data,
    /// remote and GPS features.
    /// </summary>
    private StatusFeature status;

    public event StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.EmergencyStatusReceivedHandler EmergencyStatusReceived;
    public event StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.RadioOnlineChangedHandler RadioOnlineChanged;
    public event GenericStatusChangeReceivedHandler GenericEmergencyStatusReceived;
    public event GenericStatusChangeReceivedHandler GenericRadioOnlineChanged;

    private void InitializeStatus(RadioConfig config)
    {
        status = new StatusFeature(this.voiceConnection, this.dataConnection, config);
        // The typed and generic forms of the emergency and online events are subscribed
        // separately.
        status.EmergencyStatusReceived += new StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.EmergencyStatusReceivedHandler(status_EmergencyStatusReceived);
        status.RadioOnlineChanged += new StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.RadioOnlineChangedHandler(status_RadioOnlineChanged);
        status.GenericEmergencyStatusReceived += new GenericStatusChangeReceivedHandler(status_GenericEmergencyStatusReceived);
        status.GenericRadioOnlineChanged += new GenericStatusChangeReceivedHandler(status_GenericRadioOnlineChanged);
    }

    private void DisposeStatus()
    {
        if (status != null)
        {
            status.EmergencyStatusReceived -= new StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.EmergencyStatusReceivedHandler(status_EmergencyStatusReceived);
            status.RadioOnlineChanged -= new StatusEnabledRadioBase<KenwoodRadioId, StatusMessage, ResponseCode>.RadioOnlineChangedHandler(status_RadioOnlineChanged);
            status.Dispose();
        }
    }

    /// <summary>
    /// The typed emergency event carries only the source id; the generic form below also carries a
    /// bool state.
    /// </summary>
    void status_EmergencyStatusReceived(object sender, KenwoodRadioId sourceId)
    {
        if (this.EmergencyStatusReceived != null)
            EmergencyStatusReceived(this, sourceId);
    }


    void status_RadioOnlineChanged(object sender, KenwoodRadioId sourceId, bool state)
    {
        if (this.RadioOnlineChanged != null)
            RadioOnlineChanged(this, sourceId, state);
    }

    void status_GenericEmergencyStatusReceived(object sender, IGenericRadioId sourceId, bool state)
    {
        if (this.GenericEmergencyStatusReceived != null)
            GenericEmergencyStatusReceived(this, sourceId, state);
    }

    void status_GenericRadioOnlineChanged(object sender, IGenericRadioId sourceId, bool state)
    {
        if (this.GenericRadioOnlineChanged != null)
            GenericRadioOnlineChanged(this, sourceId, state);
    }

    #region Status Feature

    /// <summary>
    /// Explicit implementation; RefreshDataSession performs the same reload.
    /// </summary>
    void IStatusEnabledRadio.ReloadStatusSession()
    {
        this.status.ReloadStatusSession();
    }

    #endregion

    #endregion

    #region Private Members

    /// <summary>
    /// Starts unsignaled. connection_DataReceived sets it when an ESN packet arrives, and
    /// DoGetModelInfoForConnection waits on it. As an AutoResetEvent, one Set releases one wait and
    /// then resets itself.
    /// </summary>
    private readonly AutoResetEvent command_blocker;
    /// <summary>
    /// Written by connection_DataReceived and read by DoGetModelInfoForConnection after the wait;
    /// it is cleared to null before each request so an older reply is not taken as the new one.
    /// </summary>
    private ESNData_Kenwood modelInfoFetcher;
    /// <summary>
    /// Stored as given; InitializeChannels receives the constructor argument directly.
    /// </summary>
    private List<Zone> zones;
    /// <summary>
    /// Read by GetRadioId for the transceiver's own fleet and unit ids.
    /// </summary>
    private RadioConfig config;

    #endregion

    #region Constructors

    /// <summary>
    /// Features are created in the order display, buttons, channels, voice, data, status, state,
    /// remote, GPS; channels may query the radio for zones, so a connection fault can surface at
    /// that step. Any exception is logged, whatever was already built is disposed, and the
    /// exception is rethrown.
    /// </summary>
    public KenwoodTransceiver(KenwoodManagedConnection voiceConnection, KenwoodManagedConnection dataConnection, List<Zone> zones, RadioConfig config)
        : base(voiceConnection, dataConnection)
    {
        #region Fields Initialization

        this.zones = zones; this.config = config;
        this.command_blocker = new AutoResetEvent(false);

        #endregion

        #region Initialize Features

        Initialize();

        #region Load

        Logger.Debug("Loading radio...");
        try
        {
            //create enabled modules
            InitializeDisplay();
            InitializeButtons();
            InitializeChannels(zones);
            InitializeVoice(config);
            InitializeData(config);
            InitializeStatus(config);
            InitializeState(config);
            InitializeRemote(config);
            InitializeGps(config);
        }
        catch(Exception e)
        {
            Logger.Error("Error building Kenwood Radio. " + e.Message);
            Logger.Error(e.StackTrace);
            // Each Dispose method null-checks its feature, so the features not yet created are
            // skipped.
            Dispose();
            // A bare throw keeps the original stack trace for the caller.
            throw;
        }

        Logger.Debug("    ...Done!");
        Console.WriteLine();

        #endregion

        #endregion
    }

    /// <summary>
    /// Features are disposed in the exact reverse of their creation order, and only when disposing
    /// is true; the base Dispose always runs afterward.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            //remove enabled modules
            DisposeGps();
            DisposeRemote();
            DisposeState();
            DisposeStatus();
            DisposeData();
            DisposeVoice();
            DisposeChannels();
            DisposeButtons();
            DisposeDisplay();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Only writes a debug log line; it raises no event and changes no state.
    /// </summary>
    private void pacemaker_Disconnected()
    {
        //if it disconnects at any time, let us know about it!
        Logger.Debug("The radio connection has been disconnected.");
    }

    #endregion

    #region Load / Unload / Reboot

    /// <summary>
    /// Sends the setup packets one at a time over the voice connection, in list order, and stops at
    /// the first response that is not Success because ProcessCommandResponse throws. Example: if
    /// the squelch toggle returns Stunned, the later packets are never sent and a
    /// GenericKenwoodException propagates.
    /// </summary>
    protected override void DoLoad()
    {
        #region Initialize Adhoc Messages

        // The list order is the send order; the channel-number request goes last, after reports
        // and display data are enabled.
        List<KenwoodTxPacket> preCommands = new List<KenwoodTxPacket>();

        //KilllCall
        preCommands.Add(new Radio_EndCallPacket());

        //There may be a case where Squelch level is messed up:
        preCommands.Add(new Report_ToggleSquelchPacket());

        //set themselves to default:
        preCommands.Add(new StatusReport_EnableKeysPacket());

        //enable automatic display reports
        preCommands.Add(new StatusReport_EnableDisplayPacket());

        //enable automatic function reports
        preCommands.Add(new StatusReport_EnableFunctionPacket());

        //Needed for menu usage
        preCommands.Add(new Status_GetIconDataPacket());

        //Needed for menu refresh
        preCommands.Add(new Status_GetDisplayDataPacket());


        //get Channel Number
        preCommands.Add(new Channel_GetNumberPacket());

        #endregion

        //send packets to radio:
        KenwoodTxPacketResponse response;

        foreach (KenwoodTxPacket command in preCommands)
        {
            response = voiceConnection.Send(command);
            ProcessCommandResponse(response);
        }
    }

    /// <summary>
    /// Turns a response into an exception, checked in order: null or None means no contact
    /// (KenwoodConnectionException), Stunned gets its own GenericKenwoodException message, and any
    /// other non-Success code a general one. Success returns normally.
    /// </summary>
    private void ProcessCommandResponse(KenwoodTxPacketResponse response)
    {
        if (response == null || response.Response == ResponseCode.None)
            throw new KenwoodConnectionException("Unable to communicate with the transceiver.");

        if(response.Response ==  ResponseCode.Stunned)
            throw new GenericKenwoodException("Unable to load the transceiver due to stunned state.");

        if(response.Response != ResponseCode.Success)
            throw new GenericKenwoodException("There was a problem loading the transceiver.");
    }
    
    protected override bool DoCancelCurrentCommand(KenwoodManagedConnection connection)
    {
        // The result is logged and returned but not checked with ProcessCommandResponse, so a
        // failed cancel does not throw. A null response from Send counts as a failed cancel.
        KenwoodTxPacketResponse response = connection.Send(new Status_CancelCommandPacket());
        if (response == null)
            return false;
        Logger.Debug("Cancelling current command... " + response.Response.ToString() + ".");
        return (response.Response == ResponseCode.Success);
    }

    /// <summary>
    /// Same handling as the cancel: a null response or any non-Success code gives false, and
    /// nothing throws.
    /// </summary>
    protected override bool DoRebootRadio(KenwoodManagedConnection connection)
    {
        KenwoodTxPacketResponse response = connection.Send(new Status_RebootRadioCommandPacket());
        if (response == null)
            return false;
        Logger.Debug("Rebooting radio... " + response.Response.ToString() + ".");
        return (response.Response == ResponseCode.Success);
    }

    /// <summary>
    /// The ESN data arrives as a separate packet, not in the Send response, so the handler is
    /// attached before Send and the method then blocks for up to 1000 ms. A timeout leaves
    /// modelInfoFetcher null and throws KenwoodConnectionException, as does a reply whose ModelName
    /// is "Unknown".
    /// </summary>
    protected override ESNData_Kenwood DoGetModelInfoForConnection(KenwoodManagedConnection connection)
    {
        modelInfoFetcher = null;
        connection.DataReceived += new Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);

        KenwoodTxPacketResponse response = connection.Send(new Status_GetEsnDataPacket(EsnTypeCode.Kenwood));
        ProcessCommandResponse(response);

        // The return value of WaitOne is ignored; the null check below decides whether a reply
        // arrived.
        command_blocker.WaitOne(1000);

        // Detached after the wait so later packets on this connection no longer overwrite
        // modelInfoFetcher.
        connection.DataReceived -= new Connection<KenwoodRxPacket, KenwoodTxPacket, KenwoodTxPacketResponse>.PacketDataReceivedHandler(connection_DataReceived);

        if (modelInfoFetcher == null || modelInfoFetcher.ModelName == "Unknown")
            throw new KenwoodConnectionException("Unable to communicate with the transceiver.");

        return modelInfoFetcher;
    }

    private void connection_DataReceived(object sender, KenwoodRxPacket packet)
    {
        // Exact type comparison: only packets whose runtime type is exactly
        // Status_ESN_KenwoodDataPacket count, not subclasses, and all other packets are ignored.
        if (packet.GetType() == typeof(Status_ESN_KenwoodDataPacket))
        {
            Status_ESN_KenwoodDataPacket p = (Status_ESN_KenwoodDataPacket)packet;
            // The field is written before Set, so the waiting thread sees the new value once it is
            // released.
            modelInfoFetcher = p.ESN_Data;
            command_blocker.Set();
        }
    }

    /// <summary>
    /// Builds a new id from the config on every call; the digital id is always marked as a Unit id.
    /// </summary>
    protected override IGenericRadioId GetRadioId()
    {
        return new KenwoodRadioId()
        {
            AnalogFleetId = this.config.OwnAnalogFleet,
            AnalogUnitId = this.config.OwnAnalogIid,
            DigitalUnitId = this.config.OwnDigitalId,
            DigitalUnitIdType = DigitalIdType.Unit
        };
    }

    protected override string GetRadioSerial()
    {
        // Empty string while no voice model info is known.
        return (this.VoiceRadioModelInfo != null) ? this.VoiceRadioModelInfo.SerialNumber : "";
    }

    protected override string GetRadioModel()
    {
        // Model name and market code are joined with no separator; for example, name "AB" and code
        // "K" give "ABK". Without info the text is "Unknown", the same value
        // DoGetModelInfoForConnection rejects.
        return (this.VoiceRadioModelInfo != null) ? this.VoiceRadioModelInfo.ModelName + this.VoiceRadioModelInfo.MarketCode : "Unknown";
    }

    protected override string GetDataRadioModel()
    {
        // Same rule as GetRadioModel, applied to the radio on the data connection.
        return (this.DataRadioModelInfo != null) ? this.DataRadioModelInfo.ModelName + this.DataRadioModelInfo.MarketCode : "Unknown";
    }

    protected override FirmwareVersion GetRadioVersion()
    {
        // A fixed version string parsed on every call; it is not read from the radio.
        return new FirmwareVersion.Builder("2.0.1").Build();
    }

    #endregion

    #region Session Restore

    /// <summary>
    /// Reloads the features built on the voice connection: state, voice, channels, buttons and
    /// display. The null checks let this run even when some features do not exist.
    /// </summary>
    protected override void RefreshVoiceSession()
    {
        if (this.state != null)
            this.state.ReloadStateSession();

        if (this.voice != null)
            this.voice.ReloadVoiceSession();

        if (this.channels != null)
            this.channels.ReloadChannelSession();

        if (this.buttons != null)
            this.buttons.ReloadButtonSession();

        if (this.display != null)
            this.display.ReloadDisplaySession();
    }

    /// <summary>
    /// Reloads the features that were given the data connection: data, status, remote and GPS.
    /// </summary>
    protected override void RefreshDataSession()
    {
        if(this.data != null)
            this.data.ReloadDataSession();

        if (this.status != null)
            this.status.ReloadStatusSession();

        if(this.remote != null)
            this.remote.ReloadRemoteSession();

        if(this.gps != null)
            this.gps.ReloadGpsSession();
    }

    #endregion
}
}
