/*
 * Builds a mobile radio adapter around one UDP control socket. The socket is aimed at an address
 * derived from the radio and network ids and handed to a CalviriaMobileServer. The server's
 * managers and radio control are then wrapped by the connection, functions, text, remote-control
 * and call adapters exposed through IRadio. CreateMobileRadio turns settings into a
 * MobileServerConfig, and the constructor wires everything in a fixed order because every adapter
 * reads members of the already-built server. Dispose closes the socket first, then the adapters,
 * then the server.
 */
using System;
using TurboVUi.Radio_Adapters;
using System.Net;
using DrabeLio.Radios;
using Calviria;
using Calviria.Mobile;

namespace TurboVUi.Radio_Adapters.Calviria.Mobile
{
    public class CalviriaMobileRadio
        : IRadio, IDisposable
    {
        #region Constructors & Destructors
        public CalviriaMobileRadio(MobileServerConfig mobileConfig)
        {
            if (mobileConfig == null) throw new ArgumentNullException("mobileConfig");

            //Client socket for mobile radio communication.
            rcpSocket = CreateRCPSocket(mobileConfig);

            //Server socket for all other mobile radio communication.
            var rxOnlyUdpSocketFactory = new CalviriaMobileRxOnlySocketFactory();
            server = new CalviriaMobileServer(rcpSocket, rxOnlyUdpSocketFactory, mobileConfig);

            #region Radio Adapter Components

            // Connection, Functions and Call are given this instance alongside the server's
            // managers; Functions passes it as the argument of every event it raises.
            Connection = new CalviriaMobileConnectionAdapter(
                this,
                mobileConfig.MobileRadioId,
                mobileConfig.CaiGroupId,
                mobileConfig.CaiNetworkId,
                server.RadioInfoManager,
                server.RadioControl);

            Functions = new CalviriaMobileRadioFuncAdapter(this, server.ChannelManager, server.RadioControl);

            TextMsg = new CalviriaMobileTextMsgAdapter(server.TextManager);

            RemoteRadioControl = new CalviriaMobileRemoteControlAdapter(server.RegistrationManager, server.RadioControl);

            Call = new CalviriaMobileRadioCallAdapter(this, server.CallManager, server.RadioControl);

            // Unlike the other components, audio input does not come from the server; it is a
            // recorder created by device name.
            AudioInput = DirectSoundAudioInput.CreateRecorder("Microphone");

            #endregion
        }
        #endregion

        #region Creates
        public static CalviriaMobileRadio CreateMobileRadio(CalviriaMobileSettings serverMobileSettings)
        {
            if(serverMobileSettings == null) throw new ArgumentNullException("serverMobileSettings");

            // The three ids go through the constructor and the five ports are assigned afterwards.
            // All of them must be set before the radio is constructed, because the constructor
            // immediately derives the RCP endpoint and builds the server from this config.
            var mobileServerConfig = new MobileServerConfig(serverMobileSettings.CaiNetworkId, serverMobileSettings.CaiGroupId, serverMobileSettings.MobileRadioId);

            mobileServerConfig.GPSPort = serverMobileSettings.GPSPort;
            mobileServerConfig.RCPPort = serverMobileSettings.RCPPort;
            mobileServerConfig.RRSPort = serverMobileSettings.RRSPort;
            mobileServerConfig.TelemetryPort = serverMobileSettings.TelemetryPort;
            mobileServerConfig.TMSPort = serverMobileSettings.TMSPort;

            var mobileRadio = new CalviriaMobileRadio(mobileServerConfig);

            return mobileRadio;
        }
        #endregion Creates

        #region Private Create Logic
        private ICalviriaMobileSocket CreateRCPSocket(MobileServerConfig config)
        {
            // The remote address is computed from the radio id and the network id, and the same
            // RCPPort value is used both for the remote endpoint and for constructing the local
            // UDP socket.
            var address = CalviriaUtil.RadioIdToIp(config.MobileRadioId, config.CaiNetworkId);
            var port = config.RCPPort;
            var endpoint = new IPEndPoint(address, port);

            var socket = new UdpAsycSocketImpl(port);
            var mobileSocket = new CalviriaMobileSocket(socket, endpoint);
            
            return mobileSocket;
        }
        #endregion Private Create Logic

        #region Mobile Server Fields
        readonly CalviriaMobileServer server;
        readonly ICalviriaMobileSocket rcpSocket;
        #endregion Mobile Server Fields

        #region IRadio Implementation
        public IRadioConnection Connection
        { get; private set; }

        public IRadioCall Call
        { get; private set; }

        public IRadioFunctions Functions
        { get; private set; }

        public IRadioTextMsg TextMsg
        { get; private set; }

        /// <summary>
        /// Mobile GPS is not provided here: each read returns a new EmptyGps, so nothing is shared
        /// between two reads of this property.
        /// </summary>
        public IRadioGPS GPS
        {
            get
            {
                return new TurboVUi.Radio_Adapters.EmptyAdapter.EmptyGps();
            }
        }

        public IRadioRemoteControl RemoteRadioControl
        { get; private set; }

        public PriroDex.IAudioOutputStreamFactory IAudioOutputStreamFactory
        {
            get
            {
                // A new factory is created on each read, using the sample rate and bit depth held
                // in the global audio settings at that moment; the bit depth is narrowed to
                // ushort.
                return new PriroDex.DirectSoundAudioOutputStreamFactory(
                    Shared.GlobalAudioSettings.AudioSettings.SamplesPerSecond,
                    (ushort) Shared.GlobalAudioSettings.AudioSettings.BitsPerSample);
            }
        }

        public PriroDex.IAudioInput AudioInput
        { get; private set; }

        /// <summary>
        /// The casts rely on the constructor having assigned these concrete adapter types, and the
        /// setters are private to this class. The socket is disposed before the server that was
        /// built on it.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)rcpSocket).Dispose();

            Connection.Dispose();
            ((CalviriaMobileRadioFuncAdapter)Functions).Dispose();
            ((CalviriaMobileTextMsgAdapter)TextMsg).Dispose();
            ((CalviriaMobileRemoteControlAdapter)RemoteRadioControl).Dispose();
            server.Dispose();
        }
        #endregion
    }
}
