using System;
using FileLogLib;
using TurboVUi.Radio_Adapters;
using TurboVUi.Radio_Adapters.EmptyAdapter;
using TurboVUi.Radio_Adapters.ProxyAdapter;
using Shared.GlobalAudioSettings;

namespace TurboVUi
{
    /// <summary>
    /// The gateway: its managers, the client listener and the radio, started in the order their
    /// uses need. The statics are what the other parts read.
    /// </summary>
    public class TurboVUi_Gateway_Server
    {
        public static readonly int MajVersion = GatewayVersion.Major;
        public static readonly int MinVersion = GatewayVersion.Minor;
        public static readonly int BuildVersion = GatewayVersion.Build;

        public static SettingsManager settingsManager;
        public static AccountManager accountManager;
        public static RadioAliasManager radioAliasManager;
        public static PatchManager patchManager;
        public static ProxyRadio iRadioProxy;

        public UserAvailabilityManager UserAvailabilityManager { get; private set; }
        public TurboVUiSocketListener Listener { get; private set; }

        public void Start()
        {
            FileLog.Debug("Starting gateway " + MajVersion + "." + MinVersion + "." + BuildVersion);
            MessageTypes.RegisterAll();
            settingsManager = new SettingsManager();
            accountManager = new AccountManager();
            radioAliasManager = new RadioAliasManager();
            UserAvailabilityManager = new UserAvailabilityManager(radioAliasManager);

            Listener = new TurboVUiSocketListener();
            patchManager = new PatchManager(Listener.MAC);
            Listener.Start(GlobalServerSettings.ServerSettings.ServerPort);

            IRadio radio = CreateRadio(settingsManager.GetRadioConnectionType());
            iRadioProxy = new ProxyRadio(radio, new DemoDataGpsAdapter(radio.GPS, new DemoDataGpsAdapter.RadioPathAndId[0]));
            FileLog.Debug("Gateway started: radio " + settingsManager.GetRadioConnectionType() + ", clients on port " + Listener.Port);
        }

        /// <summary>
        /// The radio of the licensed type.
        /// </summary>
        static IRadio CreateRadio(RadioConnectionType type)
        {
            switch (type)
            {
                default:
                    return new EmptyRadio(new PCMAudioFormat(AudioSettings.SamplesPerSecond, AudioSettings.BitsPerSample, AudioFormatCompression.None));
            }
        }

        /// <summary>
        /// Closes the client port and every client connection, and ends the patches.
        /// </summary>
        public void Stop()
        {
            foreach (var connection in Listener.GetActiveConnections())
                Listener.DisconnectClient(connection, "Gateway stopped");
            Listener.Dispose();
            patchManager.ClearAllPatches();
            FileLog.Debug("Gateway stopped");
            FileLog.FlushAllFiles();
        }
    }
}
