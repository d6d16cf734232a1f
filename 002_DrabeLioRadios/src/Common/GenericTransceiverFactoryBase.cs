/*
 * Builds a transceiver in two stages: a subclass opens the connections through CreateConnection,
 * then assembles them through CreateTransceiver. Create opens the voice connection first and
 * retries it once a second until it succeeds. It then makes a single attempt at the optional data
 * connection, and finally retries transceiver construction. Both retry loops block the calling
 * thread and have no attempt limit.
 */
using System;
using System.Collections.Generic;
using DrabeLio.Radios.Common.Connectivity;
using DrabeLio.Radios.Common.Exceptions;
using DrabeLio.Radios.Common.Models;
using DrabeLio.Radios.Common.Models.Config;
using ValneTia.Logging;

namespace DrabeLio.Radios.Common
{
	public abstract class GenericTransceiverFactoryBase<TTransceiverType, TModelInfoObjectType, TCommandResponseType, TConnectionType, TRxPacketType, TTxPacketType, TTxResponsePacketType>
		: IGenericTransceiverFactory<TTransceiverType>
		where TTransceiverType : GenericTransceiver<TModelInfoObjectType, TCommandResponseType, TConnectionType, TRxPacketType, TTxPacketType, TTxResponsePacketType>
		where TConnectionType : class, IConnection<TRxPacketType, TTxPacketType, TTxResponsePacketType>
		where TCommandResponseType : struct, IConvertible
		where TModelInfoObjectType : class
		where TRxPacketType : class
		where TTxPacketType : class
		where TTxResponsePacketType : class
	{
		protected abstract TConnectionType CreateConnection(IConnectionConfig config);
		protected abstract TTransceiverType CreateTransceiver(TConnectionType voiceConnection, TConnectionType dataConnection, List<Zone> zones, object radioConfig);

		public TTransceiverType Create(GenericRadioConfig config, List<Zone> zones, object radioConfig)
		{
			Logger.Debug("Creating voice connection...");
			// Retries stop only when CreateConnection returns without throwing, so a null return
			// is accepted as a result and ends the loop.
			TConnectionType voiceConnection = TryCreateConnectionUntilSuccess(config.VoiceConnection);
			Logger.Debug("Voice connection created!");
			Console.WriteLine();
			Logger.Debug("Creating data connection...");
			// Null when no data connection is configured; there is only one attempt here, so any
			// exception goes straight to the caller of Create.
			TConnectionType dataConnection = config.DataConnection == null ? null : CreateConnection(config.DataConnection);
			Logger.Debug("Data connection created!");
			Console.WriteLine();

			return TryCreateTransceiverUntilSuccess(voiceConnection, dataConnection, zones, radioConfig);
		}

		private TConnectionType TryCreateConnectionUntilSuccess(IConnectionConfig config)
		{
			TConnectionType conn = null;
			bool initFailed = true;

			while(initFailed)
			{
				try
				{
					conn = CreateConnection(config);
					initFailed = false;
				}
				catch(Exception ex)
				{
					// Every exception type is caught here, logged with its stack trace, and
					// followed by a one-second pause before the next attempt.
					Logger.Error("There was an error while trying to create the radio connection!\n\n" + ex.Message + ex.StackTrace);
					System.Threading.Thread.Sleep(1000);
				}
			}

			return conn;
		}

		private TTransceiverType TryCreateTransceiverUntilSuccess(TConnectionType voiceConnection, TConnectionType dataConnection, List<Zone> zones, object radioConfig)
		{
			TTransceiverType transceiver = null;
			bool initFailed = true;

			while(initFailed)
			{
				try
				{
					// Only GenericRadioException is retried; any other exception escapes the loop
					// and propagates out of Create.
					transceiver = CreateTransceiver(voiceConnection, dataConnection, zones, radioConfig);
					initFailed = false;
				}
				catch(GenericRadioException ex)
				{
					Logger.Error("There was an error while trying to create the radio transceiver!\n\n" + ex.Message + ex.StackTrace);
					System.Threading.Thread.Sleep(1000);
				}
			}

			return transceiver;
		}
	}
}
