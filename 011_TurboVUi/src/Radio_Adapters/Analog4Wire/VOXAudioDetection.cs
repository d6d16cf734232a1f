/*
 * Records 200 ms buffers from the DirectSound recording device and measures each buffer's level in
 * decibels. When the level crosses the threshold in either direction, OnStateChange is raised.
 */
using DSPUtility;
using SlimDirectSoundAudio;
using System;
using PriroDex;

namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class VOXAudioDetection : IAudioDetection
    {
        public event Action OnStateChange = () => { };
        /// <summary>
        /// Holds the result of the most recent buffer only, so a single quiet 200 ms buffer clears
        /// it.
        /// </summary>
        bool isReceiving = false;
        float threshold = 0;
        TurboVUiRecorder rec;

        public VOXAudioDetection(float threshold)
        {
            var items = DSRecorder.GetDevices();//force it, get the GUIDs 
            this.threshold = threshold;
            rec = DirectSoundAudioInput.CreateRecorder(
                DirectSoundAudioInput.GetRecordingDevice(),
                TimeSpan.FromMilliseconds(200),
                DirectSoundAudioInput.Format);
            rec.OnRecordNewData += rec_OnRecordNewData;
            rec.StartRecording(new AudioID());
        }

        void rec_OnRecordNewData(object sender, AudioID aid, byte[] data, int pNum)
        {
            var dBs = AudioUtil.GetDecibels(data, 16, 1);
            bool lastIsReceiving = isReceiving;
            // A level exactly equal to the threshold counts as receiving, and only the first entry
            // of the returned decibel array is used.
            isReceiving = dBs[0] >= threshold;
            Console.WriteLine(dBs[0]);
            // The event fires only on a transition, not on every buffer.
            if (isReceiving != lastIsReceiving)
            {
                OnStateChange();
            }
        }

        public bool IsReceiving()
        {
            return isReceiving;
        }

        public void Dispose()
        {
            rec.Dispose();
        }
    }
}
