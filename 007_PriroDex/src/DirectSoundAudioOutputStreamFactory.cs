/*
 * Creates DirectSound output streams for whatever device each request names, with sample rate and
 * bit depth fixed when the factory is built. The constructor accepts only 11025 Hz and 16 bits.
 * Create requires a DeviceInfo and passes its DirectSound device description to the new stream,
 * together with one notification manager that is shared by every stream from every factory.
 */
using System;
using core.audio;
using HILO_HIHIVoice;
using SlimDirectSoundAudio;

namespace PriroDex
{
    public class DirectSoundAudioOutputStreamFactory : IAudioOutputStreamFactory
    {
        /// <summary>
        /// This is static, so all factory instances and all the streams they create share one
        /// dedicated-thread notification manager.
        /// </summary>
        static INotificationManager notificationManager = new DedicatedThreadNotificationManager();




        private Int32 samplesPerSecond = 0;
        private UInt16 bitsPerSample = 0;

        public DirectSoundAudioOutputStreamFactory(
            Int32 samplesPerSecond,
            UInt16 bitsPerSample)
        {
            // Any other rate or depth is rejected here; for example, 8000 Hz throws before
            // anything is stored.
            if (samplesPerSecond != 11025) throw new ArgumentOutOfRangeException("samplesPerSecond");
            if (bitsPerSample != 16) throw new ArgumentOutOfRangeException("bitsPerSample");
            this.samplesPerSecond = samplesPerSecond;
            this.bitsPerSample = bitsPerSample;

            
        }

        #region IAudioOutputStreamFactory Members

        public IAudioOutputStream Create(object state)
        {
            if (state == null) throw new ArgumentNullException("state");
            // A null state gets ArgumentNullException from the line above; any object that is not
            // a DeviceInfo gets ArgumentException here.
            if (!(state is DeviceInfo)) throw new ArgumentException("state must be DeviceInfo type", "state");
            DeviceInfo deviceInfo = state as DeviceInfo;
            return new DirectSoundAudioOutputStream(
                deviceInfo.DirectSoundId,
                samplesPerSecond,
                bitsPerSample,
                notificationManager);
        }

        #endregion
    }
}
