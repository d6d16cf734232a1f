/*
 * Wraps a TurboVUiRecorder and forwards its data and state events, but holds back data once the
 * input has been silent for five seconds. A buffer at or below -60 dB counts as silent. The first
 * silent buffer records a start time, and a non-silent buffer clears it. Once silence has lasted 5
 * seconds or more, each further silent buffer raises VoiceNotDetected instead of being forwarded.
 * Recording control and format pass straight through to the wrapped recorder.
 */
using DSPUtility;
using System;
using PriroDex;

namespace TurboVUi.Radio_Adapters.GenericRadio.Sound
{
	public class VoiceDetectingInputStream : IAudioInput
	{
		private TurboVUiRecorder recorder;

		private bool detectedSilence;
		private DateTime startedSilence;

		public VoiceDetectingInputStream(TurboVUiRecorder recorder)		
		{
			this.recorder = recorder;
			this.recorder.OnRecordNewData += VoiceDetectingOutputStream_OnRecordNewData;
			this.recorder.OnRecorderStateChange += recorder_OnRecorderStateChange;
		}


		public event VoiceNotDetectedHandler VoiceNotDetected = null;

		public event OnRecordNewDataDel OnRecordNewData = null;

		public event OnRecorderStateChangeDel OnRecorderStateChange = null;

		private void VoiceDetectingOutputStream_OnRecordNewData(object sender, AudioID aid, byte[] data, int pNum)
		{
			// Uses the first element of the level array computed for this buffer.
			double dbs = AudioUtil.GetDecibels(data, AudioFormat.bitsPerSample, 1)[0];

			bool currSilence = dbs <= -60.0d;

			//Started Silence
			if (currSilence && !detectedSilence)
			{
				startedSilence = DateTime.Now;
				detectedSilence = true;
			}

			//Ended Silence
			if (!currSilence && detectedSilence)
			{
				detectedSilence = false;
			}
			
			//Check if time elapsed
			if (detectedSilence)
			{
				// Example: silence began at 10:00:00 and a silent buffer arrives at 10:00:05,
				// giving 5 seconds, so VoiceNotDetected fires and the buffer is not forwarded.
				var timeelapsed = DateTime.Now - startedSilence;

				//Time can go into the past for some reason
				if (timeelapsed.TotalSeconds < 0.0)
				{
					// A negative elapsed time restarts the silence timer, and this buffer is
					// dropped.
					startedSilence = DateTime.Now;
					return;
				}

				if (timeelapsed.TotalSeconds >= 5.0)
				{
					if (VoiceNotDetected != null)
						VoiceNotDetected();
					return;
				}
			}

			if (OnRecordNewData != null)
				OnRecordNewData(sender, aid, data, pNum);
		}

		#region Delegate Invocations

		void recorder_OnRecorderStateChange(RECORDERSTATE state, AudioID aid)
		{
			if (OnRecorderStateChange != null)
				OnRecorderStateChange(state, aid);
		}

		#endregion

		#region IAudioRecorder Members

		public PCMAudioFormat AudioFormat
		{
			get { return recorder.AudioFormat; }
		}

		public void StartRecording(AudioID audioId)
		{
			// Clears the silence flag so silence from an earlier recording does not count against
			// the new one.
			detectedSilence = false;
			recorder.StartRecording(audioId);
		}

		public void StopRecording()
		{
			recorder.StopRecording();
		}

		public void ForceStop()
		{
			recorder.ForceStop();
		}

		public bool IsRecording
		{
			get { return recorder.IsRecording; }
		}

		#endregion
	}
}
