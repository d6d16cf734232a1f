/*
 * Bridges the application's radio remote-control interface to a generic transceiver. The
 * constructor checks once which optional capabilities the transceiver has (status, remote and
 * data) and keeps only those it implements. Incoming transceiver events have their ids turned into
 * RadioId values by the id converter and are raised again as availability or emergency events.
 * Outgoing monitor, enable, disable and radio-check requests turn a numeric id into a private
 * generic id before calling the remote capability. The radio check pairs a request with a later
 * status message, and RemoteRadioCheck shares a reset event and the awaited id with the status
 * handler.
 */
using System;
using System.Threading;

using DrabeLio.Radios.Common;
using DrabeLio.Radios.Common.RadioFeatures;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Connectivity;

using TurboVUi;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    public class GenericRadioRemoteControl : IRadioRemoteControl, IDisposable
    {
        #region Events

        public event OnAvailabilityChangeDel OnAvailabilityChange;
        public event OnReceiveEmergencyDel OnReceiveEmergency;

        #endregion Events

        #region Variables

        /// <summary>
        /// The radio passed as the sender of OnReceiveEmergency; nothing else here uses it.
        /// </summary>
        private IRadio parent;
        private IGenericTransceiver transceiver;
        /// <summary>
        /// The capability fields hold the same object as transceiver, cast with 'as', so each is
        /// null when the transceiver lacks that interface; every use here checks for null first.
        /// </summary>
        private IStatusEnabledRadio transceiverStatus;
        private IRemoteEnabledRadio transceiverRemote;
        private IDataEnabledRadio transceiverData;

        /// <summary>
        /// Converts between the application's numeric ids and the transceiver's generic ids in both
        /// directions; every conversion here also passes whether the current channel is digital.
        /// </summary>
        private IGenericRadioIdConverter idConverter;

        #endregion Variables

        #region Constructors

        public GenericRadioRemoteControl(IRadio parent, DrabeLio.Radios.Common.IGenericTransceiver transceiver, IGenericRadioIdConverter idConverter)
        {
            this.parent = parent;
            this.transceiver = transceiver;

            this.transceiverStatus = (transceiver as IStatusEnabledRadio);
            this.transceiverRemote = (transceiver as IRemoteEnabledRadio);
            this.transceiverData = (transceiver as IDataEnabledRadio);

            this.idConverter = idConverter;

            //Register Events
            if (transceiverStatus != null) this.transceiver.TransceiverConnected += new TransceiverConnectionChangeHandler(transceiver_TransceiverConnected);
            // Like the status hook above, this is registered only when the transceiver
            // implements IDataEnabledRadio.
            if (transceiverData != null) transceiverData.GenericStatusMessageReceived += new GenericStatusMessageReceivedHandler(transceiverData_GenericStatusMessageReceived);

            //Check if the radio is already connected; if it is, the 
            //function that checks for the 'Connected' event won't catch
            //that.
            if (transceiver.IsConnected) transceiver_TransceiverConnected();
        }

        #endregion Constructors

        #region IDisposable

        /// <summary>
        /// Event removal matches on target and method, so the new delegates created here detach the
        /// handlers attached earlier. Removing a handler that was never attached does nothing, so
        /// Dispose also works before the transceiver has ever connected.
        /// </summary>
        public void Dispose()
        {
            if (transceiverStatus != null)
            {
                transceiverStatus.GenericRadioOnlineChanged -= new GenericStatusChangeReceivedHandler(transceiverData_GenericRadioOnlineChanged);
                transceiverStatus.GenericEmergencyStatusReceived -= new GenericStatusChangeReceivedHandler(transceiverStatus_GenericEmergencyStatusReceived);
            }

            if (transceiver != null) transceiver.TransceiverConnected -= new TransceiverConnectionChangeHandler(transceiver_TransceiverConnected);
            if (transceiverData != null) transceiverData.GenericStatusMessageReceived -= new GenericStatusMessageReceivedHandler(transceiverData_GenericStatusMessageReceived);
        }

        #endregion IDisposable

        #region Receive Events

        /// <summary>
        /// Runs on each connect event, and once from the constructor when the transceiver is
        /// already connected. Removing each handler before adding it leaves exactly one
        /// subscription, so a reconnect, or the constructor call followed by a connect event, never
        /// makes one status change raise twice.
        /// </summary>
        private void transceiver_TransceiverConnected()
        {
            if (transceiverStatus != null)
            {
                //Register events making sure events aren't already registered to
                transceiverStatus.GenericRadioOnlineChanged -= new GenericStatusChangeReceivedHandler(transceiverData_GenericRadioOnlineChanged);
                transceiverStatus.GenericRadioOnlineChanged += new GenericStatusChangeReceivedHandler(transceiverData_GenericRadioOnlineChanged);

                transceiverStatus.GenericEmergencyStatusReceived -= new GenericStatusChangeReceivedHandler(transceiverStatus_GenericEmergencyStatusReceived);
                transceiverStatus.GenericEmergencyStatusReceived += new GenericStatusChangeReceivedHandler(transceiverStatus_GenericEmergencyStatusReceived);
            }
        }

        /// <summary>
        /// A true state maps to AVAILABLE and false to NOT_AVAILABLE; the id is whatever the
        /// converter makes of the source id under the channel's current digital mode.
        /// </summary>
        private void transceiverData_GenericRadioOnlineChanged(object sender, IGenericRadioId sourceId, bool state)
        {
            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            RadioId id = idConverter.ConvertToRadioId(sourceId, channelRadio.IsCurrentlyDigital);
            RadioAvailabilityEnum availability = state ? RadioAvailabilityEnum.AVAILABLE : RadioAvailabilityEnum.NOT_AVAILABLE;

            FileLogLib.FileLog.Debug("Kenwood Radio OnAvailabilityChange:  " + availability);

            if (OnAvailabilityChange != null) OnAvailabilityChange(id, availability);
        }

        /// <summary>
        /// Raises the emergency event with the owning radio and the converted source id; the state
        /// flag is not passed on, so subscribers get the same call whether it is true or false.
        /// </summary>
        private void transceiverStatus_GenericEmergencyStatusReceived(object sender, IGenericRadioId sourceId, bool state)
        {
            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            RadioId id = idConverter.ConvertToRadioId(sourceId, channelRadio.IsCurrentlyDigital);

            if (OnReceiveEmergency != null) OnReceiveEmergency(parent, id);
        }

        #endregion Receive Events

        #region Request Events

        /// <summary>
        /// Each remote request returns false at once when the transceiver has no remote capability.
        /// Otherwise the numeric id is converted as a private id in the current digital mode, and
        /// the transceiver's result is returned unchanged.
        /// </summary>
        public bool RemoteMonitor(uint id)
        {
            if (transceiverRemote == null) return false;

            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            IGenericRadioId targetId = idConverter.ConvertToGenericRadioId(id, RadioIdType.Private, channelRadio.IsCurrentlyDigital);

            return transceiverRemote.Monitor(targetId);
        }

        public bool RemoteEnable(uint id)
        {
            if (transceiverRemote == null) return false;

            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            IGenericRadioId targetId = idConverter.ConvertToGenericRadioId(id, RadioIdType.Private, channelRadio.IsCurrentlyDigital);

            // Enable maps to the transceiver's Revive call.
            return transceiverRemote.Revive(targetId);
        }

        public bool RemoteDisable(uint id)
        {
            if (transceiverRemote == null) return false;

            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            IGenericRadioId targetId = idConverter.ConvertToGenericRadioId(id, RadioIdType.Private, channelRadio.IsCurrentlyDigital);

            // Disable maps to the transceiver's Stun call.
            return transceiverRemote.Stun(targetId);
        }

        /// <summary>
        /// Shared with the status handler: RemoteRadioCheck resets it and the handler sets it when
        /// the awaited reply arrives.
        /// </summary>
        private ManualResetEvent radioCheckEvent = new ManualResetEvent(false);
        /// <summary>
        /// The id whose reply is awaited; 0 means no check has started, and the handler ignores
        /// messages while it is 0. It is not cleared after a check, so later matching messages
        /// still set the event until the next check resets it.
        /// </summary>
        private uint radioCheckId = 0;
        public bool RemoteRadioCheck(uint id)
        {
            if (transceiverRemote == null) return false;

            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            IGenericRadioId targetId = idConverter.ConvertToGenericRadioId(id, RadioIdType.Private, channelRadio.IsCurrentlyDigital);

            // Reset the event and store the id before sending. A reply that arrives while
            // GetRemoteRadioStatus is still running then leaves the manual-reset event set, and
            // WaitOne returns at once instead of missing it.
            radioCheckEvent.Reset();
            radioCheckId = id;

            FileLogLib.FileLog.Debug("Kenwood Sending RadioCheck: id = " + id);

            // A false result returns false without waiting for any reply.
            bool result = transceiverRemote.GetRemoteRadioStatus(targetId);

            if (result)
            {
                // Blocks the caller for up to 10 seconds. Example: RemoteRadioCheck(1234) stores
                // 1234, and a status message from id 1234 with code 80 sets the event, so WaitOne
                // and the method both return true. Code 5 from 1234, or code 80 from 99, leaves
                // the event unset, and the call returns false after the timeout.
                bool invoked = radioCheckEvent.WaitOne(TimeSpan.FromSeconds(10));

                if (invoked)
                {
                    return true; //status code 207 or 80 received
                }
            }
            return false;
        }
        /// <summary>
        /// Every status message is converted and logged; only one from the awaited id with code 207
        /// or 80 completes a pending radio check. The isSystem flag is not examined.
        /// </summary>
        private void transceiverData_GenericStatusMessageReceived(object sender, IGenericRadioId sourceId, int statusCode, bool isSystem)
        {
            IChannelEnabledRadio channelRadio = (transceiver as IChannelEnabledRadio);

            RadioId id = idConverter.ConvertToRadioId(sourceId, channelRadio.IsCurrentlyDigital);

            FileLogLib.FileLog.Debug("Kenwood Radio Status Message:  id = " + id.Id + "  status = " + statusCode);
            // Because radioCheckId must be non-zero, a check started for id 0 is never signalled
            // and ends by timeout.
            if (radioCheckId != 0 && radioCheckId == id.Id && (statusCode == 207 || statusCode == 80))
            {
                radioCheckEvent.Set();
            }
        }

        #endregion Request Events
    }
}
