/*
 * Start brings the gateway up in a fixed sequence. It creates the settings manager, runs the
 * Windows audio setup on Windows only, then builds the account, alias and availability managers
 * and starts the watchdog. Next come the client listener, the patch manager and the radio,
 * followed by ICU, the IP proxy service and the optional feeds, and last a timer that sends the
 * radio state to dispatchers. StartRadio builds the radio of the given type through CreateRadio
 * and publishes it in the static iRadioProxy for other code to read; ICU re-runs StartRadio
 * whenever new settings are applied. ConfigureProxy turns the proxy service on only for a
 * repeater, and Stop releases what Start created.
 */
using System;
using FileLogLib;
using TurboVUi.Radio_Adapters;
using System.Net;
using WCF_IPProxyService;
using TurboVUi.Radio_Adapters.Analog4Wire;
using TurboVUi.Radio_Adapters.Calviria.Mobile;
using TurboVUi.Radio_Adapters.Calviria.Repeater;
using TurboVUi.Radio_Adapters.EmptyAdapter;
using TurboVUi.Radio_Adapters.Kenwood;
using TurboVUi.Radio_Adapters.MotoTrbo;
using TurboVUi.Radio_Adapters.ProxyAdapter;
using Shared.GlobalAudioSettings;

namespace TurboVUi
{
    /// <summary>
    /// The gateway: its managers, the client listener and the radio, started in the order their
    /// uses need. The statics are what the other parts read.
    /// </summary>
    public partial class TurboVUi_Gateway_Server
    {
        /// <summary>
        /// Read once, when the type is initialised; Start writes them to the log as
        /// major.minor.build.
        /// </summary>
        public static readonly int MajVersion = GatewayVersion.Major;
        public static readonly int MinVersion = GatewayVersion.Minor;
        public static readonly int BuildVersion = GatewayVersion.Build;

        /// <summary>
        /// Static fields stay null until Start assigns them, so any code that reads them before
        /// then sees null.
        /// </summary>
        public static SettingsManager settingsManager;
        public static AccountManager accountManager;
        public static RadioAliasManager radioAliasManager;
        public static PatchManager patchManager;
        /// <summary>
        /// StartRadio replaces this on every call, and it disposes the previous proxy first.
        /// </summary>
        public static ProxyRadio iRadioProxy;

        /// <summary>
        /// CreateRadio hands this to the Analog4Wire and MotoTrbo radios, and its kick timer is
        /// started in Start before any radio is created.
        /// </summary>
        readonly Watchdog watchdog = new Watchdog();
        IpProxyServiceController proxyServiceController;
        ICU icu;

        public UserAvailabilityManager UserAvailabilityManager { get; private set; }
        public TurboVUiSocketListener Listener { get; private set; }

        public void Start()
        {
            FileLog.Debug("Starting gateway " + MajVersion + "." + MinVersion + "." + BuildVersion);
            MessageTypes.RegisterAll();
            // Created first because almost every later step reads permissions or the radio type
            // from it.
            settingsManager = new SettingsManager();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                ConfigureWindowsAudio();
            else
                FileLog.Debug("Windows-only setup (motherboard audio config, mixer state) skipped");
            accountManager = new AccountManager();
            radioAliasManager = new RadioAliasManager();
            // Depends on radioAliasManager, so it must follow the line above.
            UserAvailabilityManager = new UserAvailabilityManager(radioAliasManager);
            watchdog.StartKickTimer();

            Listener = new TurboVUiSocketListener();
            JoinClients();
            // Needs Listener.MAC, so the listener must be constructed first, although it only
            // starts accepting on the port further down.
            patchManager = new PatchManager(Listener.MAC);
            if (settingsManager.AllowPersistentPatch())
                StartPersistentPatch();
            // Clients are joined and any persistent patch is started before the port opens.
            Listener.Start(GlobalServerSettings.ServerSettings.ServerPort);

            // On this first call proxyServiceController is still null, so StartRadio skips
            // ConfigureProxy; the explicit call below does that step.
            StartRadio(settingsManager.GetRadioConnectionType());
            icu = new ICU(this);
            // New settings: the radio part again, for the licensed type.
            icu.OnApplyICUSettings += () => StartRadio(settingsManager.GetRadioConnectionType());
            proxyServiceController = new IpProxyServiceController();
            ConfigureProxy(settingsManager.GetRadioConnectionType());
            USB_Update.Init();
            // Both checks must pass: the licence has to allow the recorder and RTP has to be
            // enabled in the server settings.
            if (settingsManager.AllowVoiceRecorder() && GlobalServerSettings.ServerSettings.RTPSettings.RTPEnabled)
                StartRecorderFeed();
            if (settingsManager.AllowMultispeak() && GlobalServerSettings.ServerSettings.MultiSpeak.Enabled)
                StartMultiSpeakPush();
            StartSprite();
            // The setting is in seconds and serves as both the first delay and the period, so 5
            // gives 5000 ms. A value of 0 makes System.Threading.Timer fire once, immediately, and
            // never again.
            int refresh = GlobalServerSettings.ServerSettings.RefreshRadioStateInterval * 1000;
            // Each tick builds RadioState() and sends it to the dispatchers.
            refreshRadioStateTimer = new System.Threading.Timer(Logged(() => SendToDispatchers(RadioState())), null, refresh, refresh);
            FileLog.Debug("Gateway started: radio " + settingsManager.GetRadioConnectionType() + ", clients on port " + Listener.Port);
        }

        /// <summary>
        /// The part of the start past the licence check: the radio of the given type (Start passes
        /// the licensed one) behind iRadioProxy, in place of the one it replaces.
        /// </summary>
        internal void StartRadio(RadioConnectionType type)
        {
            // Null only on the first call, from Start.
            if (iRadioProxy != null)
                iRadioProxy.Dispose();
            IRadio radio = CreateRadio(type);
            // The radio's own GPS is wrapped in a DemoDataGpsAdapter, and the proxy is built over
            // that wrapper together with the raw radio.
            iRadioProxy = new ProxyRadio(radio, new DemoDataGpsAdapter(radio.GPS, DemoPaths()));
            // The proxy, not the raw radio, is what gets joined, so the rest of the gateway works
            // only through the proxy.
            JoinRadio(iRadioProxy);
            // The call state is the new radio's: a receive of the one replaced ends.
            OnCallInfoChange();
            // At the start the proxy service is set later, once ICU is up.
            if (proxyServiceController != null)
                ConfigureProxy(type);
        }

        /// <summary>
        /// Only a repeater is reached through the proxy service.
        /// </summary>
        void ConfigureProxy(RadioConnectionType type)
        {
            var repeater = GlobalServerSettings.ServerSettings.CalviriaRepeater;
            // Slot2 in the file settings maps to proxy Slot2, and any other slot value maps to
            // Slot1. IPAddress.Parse throws on a malformed or null address, and that exception
            // propagates out of Start or StartRadio.
            if (type == RadioConnectionType.CalviriaRepeater)
                proxyServiceController.ConfigureCalviriaSettings(repeater.NetworkSettings.SlotTarget == FileRepeaterSlot.Slot2 ? CalviriaProxySlot.Slot2 : CalviriaProxySlot.Slot1,
                    IPAddress.Parse(repeater.RepeaterIp), IPAddress.Parse(repeater.SecondaryGatewayIp));
            else
                proxyServiceController.DisableProxy();
        }

        IRadio CreateRadio(RadioConnectionType type)
        {
            var settings = GlobalServerSettings.ServerSettings;
            // A type with no case here falls to the default branch and gets an EmptyRadio that
            // uses the global PCM rate and sample size without compression.
            switch (type)
            {
                case RadioConnectionType.Analog4Wire:
                    return new Analog4WireRadio(watchdog, settings.Analog4Wire);
                case RadioConnectionType.MotoTrbo:
                    // The TMS and ARS ports are cast to ushort, so they must lie between 0 and
                    // 65535.
                    return new MotoTrboRadio(watchdog, new MototrboSettings(new MototrboConnectionSettings(settings.CAINetwork, settings.CAIGroupNetwork), settings.Zones,
                        new MotoTrboTMSSettings((ushort)settings.TMSPort), new MotoTrboARSSettings((ushort)settings.ARSPort, settings.ARSRefreshRate)));
                case RadioConnectionType.Kenwood:
                    return new KenwoodRadioFactory().Create(settings.GenericRadio, settings.KenwoodRadio);
                case RadioConnectionType.CalviriaRepeater:
                    return CalviriaRepeaterRadio.CreateFromSettings(settings.CalviriaRepeater);
                case RadioConnectionType.CalviriaMobile:
                    return CalviriaMobileRadio.CreateMobileRadio(settings.CalviriaMobile);
                default:
                    return new EmptyRadio(new PCMAudioFormat(AudioSettings.SamplesPerSecond, AudioSettings.BitsPerSample, AudioFormatCompression.None));
            }
        }

        /// <summary>
        /// Closes the client port and every client connection, and ends the patches.
        /// </summary>
        public void Stop()
        {
            // Stop expects Start to have completed, because every field disposed here is assigned
            // there. The state-refresh timer stops before any client is disconnected.
            refreshRadioStateTimer.Dispose();
            audioLogCleanupTimer.Dispose();
            textMessageManager.Dispose();
            icu.Dispose();
            proxyServiceController.Stop();
            sprite.Stop();
            // Every active connection is told why it is closing before the listener is disposed,
            // and the patches are cleared afterwards.
            foreach (var connection in Listener.GetActiveConnections())
                Listener.DisconnectClient(connection, "Gateway stopped");
            Listener.Dispose();
            patchManager.ClearAllPatches();
            FileLog.Debug("Gateway stopped");
            // Flushed last so that the stop message above reaches the files.
            FileLog.FlushAllFiles();
        }
    }
}
