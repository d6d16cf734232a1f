/*
 * Plays mono PCM audio through a DirectSound device by wrapping a DSStreamPlayer, which the
 * constructor builds from the device, a derived wave format, two 100 ms buffers and the given
 * notification manager, and then starts at once. Write, HasDataToPlay, SetLeftRightVolume and
 * StopWhenEmpty each forward straight to that player. When the player reports that it has stopped,
 * the event is raised again to this class's own subscribers. Dispose releases the player and
 * clears the field, so a second Dispose does nothing.
 */
using System;
using SlimDX;
using SlimDX.DirectSound;
using SlimDX.Multimedia;
using Shared;
using SlimDirectSoundAudio;
using core.audio;
using HILO_HIHIVoice;

namespace PriroDex
{
    public class DirectSoundAudioOutputStream : IAudioOutputStream, IDisposable
    {
        /// <summary>
        /// The player gets two buffers of bufferLen each, about 200 ms of audio in all.
        /// </summary>
        private const int bufferCount = 2;

        public event Action OnPlayerStopped;

        private readonly TimeSpan bufferLen = TimeSpan.FromMilliseconds(100);
        private readonly INotificationManager notificationManager;




        private DSStreamPlayer player = null;



        private Int32 samplesPerSecond = 0;
        private UInt16 bitsPerSample = 0;

        public DirectSoundAudioOutputStream(
            DeviceInformation deviceInfo,
            Int32 samplesPerSecond,
            UInt16 bitsPerSample,
            INotificationManager notificationManager)
        {
            if (deviceInfo == null) throw new ArgumentNullException("deviceInfo");
            if (notificationManager == null) throw new ArgumentNullException("notificationManager");
            this.notificationManager = notificationManager;


            this.samplesPerSecond = samplesPerSecond;
            this.bitsPerSample = bitsPerSample;

            player = new DSStreamPlayer(
                deviceInfo,
                CreateWaveFormat(),
                bufferCount,
                bufferLen,
                notificationManager);


            // The handler is attached before Start, so a stop that the player reports after
            // starting still reaches subscribers.
            player.OnPlayerStopped += new SlimDirectSoundAudio.PlayerStopped(player_OnPlayerStopped);
            player.Start();
        }

        /// <summary>
        /// Passes the player's stop notification on without the player argument; if nothing is
        /// subscribed, the stop is silently dropped.
        /// </summary>
        private void player_OnPlayerStopped(DSPlayer player)
        {
            if (OnPlayerStopped != null)
            {
                OnPlayerStopped();
            }
        }

        /// <summary>
        /// Builds a single-channel PCM format from the stored rate and depth. For example, 16 bits
        /// and 11025 Hz give a block alignment of 16*1/8 = 2 bytes and 2*11025 = 22050 bytes per
        /// second.
        /// </summary>
        private WaveFormat CreateWaveFormat()
        {
            WaveFormat waveFormat = new WaveFormat();
            waveFormat.FormatTag = WaveFormatTag.Pcm;
            waveFormat.SamplesPerSecond = samplesPerSecond;
            waveFormat.BitsPerSample = ( Int16 )bitsPerSample;
            waveFormat.Channels = 1;
            // The multiplication happens before the division by 8, so the channel count takes part
            // before any truncation.
            waveFormat.BlockAlignment = ( short )(waveFormat.BitsPerSample * waveFormat.Channels / 8);
            waveFormat.AverageBytesPerSecond = waveFormat.BlockAlignment * waveFormat.SamplesPerSecond;
            return waveFormat;
        }



        #region IAudioOutputStream Members

        public bool HasDataToPlay()
        {
            return player.HasDataToPlay();
        }

        public void SetLeftRightVolume(float left, float right)
        {
            player.SetLeftRightVolume(left, right);
        }

        public void StopWhenEmpty()
        {
            player.StopWhenEmpty();
        }

        public virtual void Write(byte[] data)
        {
            player.Write(data);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (player != null)
            {
                player.Dispose();
                player = null;
            }
        }

        #endregion
    }
}
