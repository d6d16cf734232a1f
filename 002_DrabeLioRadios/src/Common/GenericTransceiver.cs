/*
 * Wraps a required voice connection and an optional data connection to a radio. It tracks whether
 * each is connected through their ConnectedChanged events and raises TransceiverConnected and
 * TransceiverDisconnected based on the voice link. Subclasses supply the protocol-specific work
 * through abstract hooks: session refresh, loading, cancel, reboot, model-info reads and identity
 * values. After construction a subclass calls Initialize to read model info. Cancel and reboot go
 * to the voice connection first and then to the data connection, and their results are combined.
 * Dispose detaches the handlers and disposes both connections.
 */
using System;

using ValneTia.Logging;

using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Exceptions;
using DrabeLio.Radios.Common.IO;
using DrabeLio.Core.ApplicationModels.Objects;

namespace DrabeLio.Radios.Common
{
    /// <summary>
    /// One connection type serves both links, so the voice and data connections share the same
    /// packet types and the same IConnection contract.
    /// </summary>
    public abstract class GenericTransceiver<TModelInfoObjectType, TCommandResponseType, TConnectionType, TRxPacketType, TTxPacketType, TTxResponsePacketType> : IGenericTransceiver, IDisposable
        where TModelInfoObjectType : class
        where TCommandResponseType : struct, IConvertible
        where TConnectionType : class, IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType>
        where TRxPacketType : class
        where TTxPacketType : class
        where TTxResponsePacketType : class
    {
        protected TConnectionType voiceConnection;
        protected TConnectionType dataConnection;

        /// <summary>
        /// Both flags start from each connection's IsOpen, are updated by
        /// connection_ConnectedChanged, and are set to false on dispose.
        /// </summary>
        private bool voiceIsConnected;
        private bool dataIsConnected;

        /// <summary>
        /// Set by GetModelInfo. A null voice value after Initialize makes Initialize throw. The
        /// data value stays null when there is no data connection or when reading it fails.
        /// </summary>
        private TModelInfoObjectType voiceModelInfo;
        private TModelInfoObjectType dataModelInfo;

        protected abstract void RefreshVoiceSession();
        protected abstract void RefreshDataSession();
        protected abstract void DoLoad();

        protected abstract bool DoCancelCurrentCommand(TConnectionType connection);
        protected abstract bool DoRebootRadio(TConnectionType connection);
        protected abstract TModelInfoObjectType DoGetModelInfoForConnection(TConnectionType connection);

        protected abstract IGenericRadioId GetRadioId();
        protected abstract string GetRadioSerial();
        protected abstract string GetRadioModel();
        protected abstract string GetDataRadioModel();
        protected abstract FirmwareVersion GetRadioVersion();

        public event TransceiverConnectionChangeHandler TransceiverConnected;
        public event TransceiverConnectionChangeHandler TransceiverDisconnected;

        /// <summary>
        /// Only the voice connection is required; passing null for dataConnection means the radio
        /// has a voice link alone.
        /// </summary>
        public GenericTransceiver(TConnectionType voiceConnection, TConnectionType dataConnection)
        {
            if (voiceConnection == null) throw new ArgumentNullException("voiceConnection");

            this.voiceConnection = voiceConnection;
            this.dataConnection = dataConnection;

            // Both connections share one handler, which tells them apart by comparing the sender
            // with voiceConnection.
            this.voiceConnection.ConnectedChanged += new Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ConnectedChangedHandler(connection_ConnectedChanged);
            voiceIsConnected = this.voiceConnection.IsOpen;

            if (dataConnection != null)
            {
                this.dataConnection.ConnectedChanged += new Connection<TRxPacketType, TTxPacketType, TTxResponsePacketType>.ConnectedChangedHandler(connection_ConnectedChanged);
                dataIsConnected = this.dataConnection.IsOpen;
            }

            DetectDisconnection();
        }

        /// <summary>
        /// Closes any open comm ports.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Work is done only when disposing is true, so a finalizer call releases nothing here. The
        /// voice connection is unhooked and disposed before the data connection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                voiceConnection.ConnectedChanged -= connection_ConnectedChanged;
                voiceConnection.Dispose();

                if (dataConnection != null)
                {
                    dataConnection.ConnectedChanged -= connection_ConnectedChanged;
                    dataConnection.Dispose();
                }

                voiceIsConnected = false;
                dataIsConnected = false;
                Logger.Debug("Radio Transceiver closed.");
            }            
        }

        /// <summary>
        /// Only the voice state counts, so a lost data link on its own never raises
        /// TransceiverDisconnected.
        /// </summary>
        private void DetectDisconnection()
        {
            if (!voiceIsConnected)
            {
                if (TransceiverDisconnected != null) TransceiverDisconnected();
            }
        }

        /// <summary>
        /// A sender that is not the voice connection by reference is treated as the data
        /// connection. When voice reconnects and there is no data connection, the data session is
        /// refreshed too. For example, a data link coming back runs RefreshDataSession only and
        /// raises no event.
        /// </summary>
        private void connection_ConnectedChanged(object sender, bool isConnected)
        {
            bool changedConnectionIsVoice = voiceConnection == sender;
            if (changedConnectionIsVoice) voiceIsConnected = isConnected;
            else dataIsConnected = isConnected;

            if (!isConnected) //disconnect
            {
                Logger.Debug("The " + (changedConnectionIsVoice ? "voice" : "data") + " connection is disconnected.");
                DetectDisconnection();
                return;
            }
            else //connect
            {
                Logger.Debug("The " + (changedConnectionIsVoice ? "voice" : "data") + " connection is connected.");
                if (changedConnectionIsVoice)
                {
                    RefreshVoiceSession();
                    if (dataConnection == null) RefreshDataSession();
                }
                else
                {
                    RefreshDataSession();
                }

                if (changedConnectionIsVoice && TransceiverConnected != null)
                    TransceiverConnected();
            }
        }

        /// <summary>
        /// Failures are rethrown to the caller after the handlers are detached, but the connections
        /// are left open. Either a thrown read or a missing voice model info triggers this.
        /// </summary>
        protected void Initialize()
        {
            //try to get model info
            //if it fails, detach the connection handlers
            try
            {
                GetModelInfo();
            }
            catch
            {
                voiceConnection.ConnectedChanged -= connection_ConnectedChanged;
                if (dataConnection != null) dataConnection.ConnectedChanged -= connection_ConnectedChanged;
                throw;
            }

            //if there's no model info, throw an exception
            if (voiceModelInfo == null)
            {
                voiceConnection.ConnectedChanged -= connection_ConnectedChanged;
                if (dataConnection != null) dataConnection.ConnectedChanged -= connection_ConnectedChanged;
                throw new GenericRadioException("Unable to communicate with the voice radio.");
            }

        }

        /// <summary>
        /// TransceiverConnected is raised only if DoLoad returns without throwing.
        /// </summary>
        public void Load()
        {
            DoLoad();
            if (TransceiverConnected != null)
                TransceiverConnected();
        }

        /// <summary>
        /// The &amp;= operator does not short-circuit, so the data connection is still cancelled
        /// when the voice cancel fails. For example, voice false and data true gives false.
        /// </summary>
        public bool CancelCurrentCommand()
        {
            bool ret = true;
            ret &= DoCancelCurrentCommand(voiceConnection);
            if (dataConnection != null)
                ret &= DoCancelCurrentCommand(dataConnection);
            return ret;
        }

        public bool RebootRadio()
        {
            bool ret = true;
            // As with cancel, both radios get the reboot request, and the result is true only if
            // every attempted reboot returned true.
            ret &= DoRebootRadio(voiceConnection);
            if (dataConnection != null)
                ret &= DoRebootRadio(dataConnection);
            return ret;
        }

        private void GetModelInfo()
        {
            Logger.Debug("Getting model info...");

            // Exceptions from the voice read are not caught here, so they reach Initialize.
            voiceModelInfo = DoGetModelInfoForConnection(voiceConnection);
            Logger.Debug("    Voice:\t" + GetRadioModel());

            //if the data modem is connected, read that too
            bool dataRadioConnected = false;
            // Any exception from the data read is swallowed. It leaves dataRadioConnected false
            // and dataModelInfo unchanged, and the log shows the data radio as disconnected.
            try
            {
                if (this.dataConnection != null) dataModelInfo = DoGetModelInfoForConnection(this.dataConnection);
                dataRadioConnected = true;
            }
            catch
            {
                //no data radio to process
            }

            Logger.Debug("    Data:\t" + (dataRadioConnected ? GetDataRadioModel() : "-disconnected-"));
            Console.WriteLine();
        }

        public TModelInfoObjectType VoiceRadioModelInfo
        {
            get
            {
                return voiceModelInfo;
            }
        }

        public TModelInfoObjectType DataRadioModelInfo
        {
            get
            {
                return dataModelInfo;
            }
        }

        /// <summary>
        /// Reflects the voice link only; the data link's state does not affect this value.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return voiceIsConnected;
            }
        }

        /// <summary>
        /// These properties call the subclass hooks on every read, so they return whatever the
        /// subclass currently reports.
        /// </summary>
        public IGenericRadioId RadioId
        {
            get
            {
                return GetRadioId();
            }
        }

        public string RadioSerialNumber
        {
            get
            {
                return GetRadioSerial();
            }
        }

        public string RadioModel
        {
            get
            {
                return GetRadioModel();
            }
        }

        public FirmwareVersion RadioVersion
        {
            get
            {
                return GetRadioVersion();
            }
        }
    }
}
