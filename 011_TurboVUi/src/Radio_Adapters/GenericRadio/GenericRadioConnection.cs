/*
 * Adapts a generic transceiver to IRadioConnection. The transceiver's connect and disconnect
 * notifications are raised again as Connected and Disconnected, carrying the parent IRadio instead
 * of the transceiver. Model, serial number and version are read from the transceiver, and its ID
 * is turned into a uint by the supplied IGenericRadioIdConverter. Dispose detaches the two
 * handlers that the constructor attached.
 */
using System;
using TurboVUi.Serialization;
using TurboVUi.Tones;

namespace TurboVUi.Radio_Adapters.GenericRadio
{
    public class GenericRadioConnection : IRadioConnection, IDisposable
    {
        public event IRadioDel Connected;
        public event IRadioDel Disconnected;

        private IRadio parent;
        DrabeLio.Radios.Common.IGenericTransceiver transceiver;

		private IGenericRadioIdConverter idConverter;

        public GenericRadioConnection( IRadio parent, DrabeLio.Radios.Common.IGenericTransceiver transceiver, IGenericRadioIdConverter idConverter )
        {
            this.parent = parent;
            this.transceiver = transceiver;

			this.transceiver.TransceiverConnected += new DrabeLio.Radios.Common.Connectivity.TransceiverConnectionChangeHandler( transceiver_TransceiverConnected );
			this.transceiver.TransceiverDisconnected += new DrabeLio.Radios.Common.Connectivity.TransceiverConnectionChangeHandler( transceiver_TransceiverDisconnected );

			this.idConverter = idConverter;
        }

        public void Dispose()
        {
			// Removing a newly built delegate works because delegate equality compares target and
			// method, so this matches the handlers added in the constructor.
			transceiver.TransceiverConnected -= new DrabeLio.Radios.Common.Connectivity.TransceiverConnectionChangeHandler( transceiver_TransceiverConnected );
			transceiver.TransceiverDisconnected -= new DrabeLio.Radios.Common.Connectivity.TransceiverConnectionChangeHandler( transceiver_TransceiverDisconnected );
        }

		private void transceiver_TransceiverConnected()
		{
			if( Connected != null ) Connected( parent );
		}

		private void transceiver_TransceiverDisconnected()
		{
			if( Disconnected != null ) Disconnected( parent );
		}

		/// <summary>
		/// Lets a caller report a connection change directly; it raises the same events that the
		/// transceiver handlers raise.
		/// </summary>
		public void OnTransceiverConnectionChanged( bool isConnected )
		{
			if( isConnected )
			{
				if( Connected != null ) Connected( parent );
			}
			else
			{
				if( Disconnected != null ) Disconnected( parent );
			}
		}

        public bool IsRadioConnected()
        {
            return transceiver.IsConnected;
        }

        public uint GetRadioId()
        {
			DrabeLio.Radios.Common.RadioFeatures.IChannelEnabledRadio ic = transceiver as DrabeLio.Radios.Common.RadioFeatures.IChannelEnabledRadio;
			// The transceiver must implement IChannelEnabledRadio, because ic is used without a
			// null check; its IsCurrentlyDigital flag lets the converter map the ID according to
			// the current mode.
			return idConverter.ConvertIdToUInt32( transceiver.RadioId, ic.IsCurrentlyDigital );
        }

        public string GetRadioModel()
        {
            return transceiver.RadioModel;
        }

        public string GetRadioSerialNumber()
        {
            return transceiver.RadioSerialNumber;
        }

        public RadioVersion GetRadioVersion()
        {
			DrabeLio.Core.ApplicationModels.Objects.FirmwareVersion fw = transceiver.RadioVersion;
            // Example: firmware 2.10.345 gives RadioVersion(2, 10, 345, "2.10.345").
            return new RadioVersion( fw.Major, fw.Minor, fw.BuildNum, string.Format( "{0}.{1}.{2}", fw.Major, fw.Minor, fw.BuildNum ) );
        }
    }
}
