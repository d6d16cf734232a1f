/*
 * Turns audio from a Calviria repeater voice connection into recorder events. The constructor
 * subscribes to the connection's AudioReceived and ConnectionStateChanged events, and Dispose
 * removes both handlers. Between StartRecording and StopRecording or ForceStop, each received
 * buffer is upsampled and raised through OnRecordNewData with a rising packet number. Losing the
 * connection while recording stops it and reports STOPPED.
 */
using System;

using PriroDex;
using Calviria.Repeater;
using RTPProtocol;
using Shared;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
	public class RepeaterAudioInput : IAudioInput, IDisposable
	{
		public event OnRecordNewDataDel OnRecordNewData = null;
		public event OnRecorderStateChangeDel OnRecorderStateChange = null;

		private readonly ICalviriaRepeaterServiceConnection voiceService;
		private readonly PCMConverter pcmConverter;
		private int packetNumber;

		private AudioID AudioId { get; set; }

		public RepeaterAudioInput(ICalviriaRepeaterServiceConnection voiceService, PCMAudioFormat recorderFormat)
		{
			if (voiceService == null) throw new ArgumentNullException("voiceService");
			if (recorderFormat == null) throw new ArgumentNullException("recorderFormat");

			// The conversion is fixed at 8000 Hz to 11025 Hz, 16-bit mono; recorderFormat is only
			// reported through AudioFormat.
			pcmConverter = new PCMConverter(new PCMFormat(8000, 16, 1),
													new PCMFormat(11025, 16, 1));

			this.voiceService = voiceService;
			AudioFormat = recorderFormat;
			AudioId = null;
			packetNumber = 0;
			

			this.voiceService.AudioReceived += voiceService_AudioReceived;
			this.voiceService.ConnectionStateChanged += voiceService_ConnectionStateChanged;
		}

		void voiceService_ConnectionStateChanged(ICalviriaRepeaterServiceConnection connection)
		{
			// STOPPED is raised only when a recording was active, so repeated disconnect notices
			// give one event.
			if (IsRecording && !connection.IsConnected)
			{
				IsRecording = false;
				packetNumber = 0;
				FireOnRecorderStateChange(RECORDERSTATE.STOPPED, AudioId);
			}
		}
		private void FireOnRecorderStateChange(RECORDERSTATE state, AudioID audioID)
		{
			if (OnRecorderStateChange != null)
			{
				OnRecorderStateChange(state, audioID);
			}
		}

		private void FireOnRecorderNewData(byte[] data, int packetNumber)
		{
			if (OnRecordNewData != null)
			{
				OnRecordNewData.Invoke(this, AudioId, data, packetNumber);
			}
		}

		void voiceService_AudioReceived(ICalviriaRepeaterServiceConnection client, byte[] audio)
		{
			// Audio that arrives while not recording, or before an AudioId is set, is dropped.
			if (IsRecording && AudioId != null)
			{
				var convertedAudio = pcmConverter.Upsample(audio);
				FireOnRecorderNewData(convertedAudio, GetPacketNumber());
			}
		}

		/// <summary>
		/// Returns the current number, then increments it under a lock; the first buffer after a
		/// reset gets 0 and the next gets 1.
		/// </summary>
		private int GetPacketNumber()
		{
			lock (this)
			{
				int packet = packetNumber;
				packetNumber++;
				return packet;
			}
		}

		#region Public Members

		#region IAudioRecorder Members

		public PCMAudioFormat AudioFormat { get; private set; }

		/// <summary>
		/// IsRecording is set before AudioId, so a buffer arriving between the two steps fails the
		/// check above and is dropped.
		/// </summary>
		public void StartRecording(AudioID audioId)
		{
			IsRecording = true;
			AudioId = audioId;

			FireOnRecorderStateChange(RECORDERSTATE.RECORDING, AudioId);
		}

		/// <summary>
		/// Unlike a disconnect, this resets the counter without raising a STOPPED event.
		/// </summary>
		public void StopRecording()
		{
			IsRecording = false;
			packetNumber = 0;
		}

		public void ForceStop()
		{
			IsRecording = false;
			packetNumber = 0;
		}

		public bool IsRecording { get; private set; }

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			voiceService.AudioReceived -= voiceService_AudioReceived;
			voiceService.ConnectionStateChanged -= voiceService_ConnectionStateChanged;
		}

		#endregion

		#endregion
	}
}
