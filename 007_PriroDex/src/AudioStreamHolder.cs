/*
 * Wraps one IAudioOutputStream for a single AudioID, guarding every use of it with lock(this); a
 * null player means the holder is disposed. It remembers the requested left/right volume and mute
 * flag and applies zero volume while muted, so unmuting restores the stored levels. When the
 * stream reports that it stopped, the holder disposes itself and raises the static OnAudioStopped
 * event that AudioOutputProcessing listens to.
 */
using System;
using NAudio.Wave;
using TurboVUi;
namespace PriroDex
{
    class AudioStreamHolder : IDisposable
    {
        public static event Action<AudioStreamHolder> OnAudioStopped;
        IAudioOutputStream player;

        public TurboVUi.AudioID AudioId { get; private set; }

        public AudioStreamHolder(TurboVUi.AudioID aid, IAudioOutputStream outputStream, bool muted)
        {
            AudioId = aid;
            player = outputStream;
            outputStream.OnPlayerStopped += player_OnPlayerStopped;
            SetMute(muted);
        }

        ~AudioStreamHolder()
        {
            Dispose();
        }

        /// <summary>
        /// Can be called repeatedly: after the first call player is null and later calls do
        /// nothing. The finalizer also calls it, and SuppressFinalize stops that once disposal is
        /// explicit.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            lock (this)
            {
                if (player != null)
                {
                    try
                    {
                        player.Dispose();
                        player.OnPlayerStopped -= player_OnPlayerStopped;
                        player = null;
                    }
                    catch (Exception) { }
                }
            }

        }

        public bool IsDisposed()
        {
            lock (this) { return player == null; }
        }

        public void WriteData(byte[] data)
        {
            lock (this)
            {
                if (player != null)
                {
                    player.Write(data);
                }
            }
        }

        public void EndAudioWhenFinished()
        {
            lock (this)
            {
                if (player != null)
                {
                    player.StopWhenEmpty();
                }
            }
        }

        float leftVol = 1.0F;
        float rightVol = 1.0F;
        public void SetLeftRightVolume(float left, float right)
        {
            leftVol = left;
            rightVol = right;
            UpdateAudioVolume();
        }

        bool muted = false;
        public void SetMute(bool mute)
        {
            muted = mute;
            UpdateAudioVolume();
        }

        /// <summary>
        /// The fields are set before this runs, so the last SetMute or SetLeftRightVolume call
        /// wins; without a player nothing is applied.
        /// </summary>
        void UpdateAudioVolume()
        {
            lock (this)
            {
                if (player != null)
                {
                    if (muted)
                    {
                        player.SetLeftRightVolume(0, 0);
                    }
                    else
                    {
                        player.SetLeftRightVolume(leftVol, rightVol);
                    }
                }
            }
        }

        /// <summary>
        /// Disposing before raising OnAudioStopped makes IsDisposed already true when listeners
        /// react, so GetHolder treats the id as free.
        /// </summary>
        void player_OnPlayerStopped()
        {
            Dispose();
            if (OnAudioStopped != null)
            {
                OnAudioStopped(this);
            }
        }

        public bool HasDataToPlay()
        {
            lock (this)
            {
                if (player != null)
                {
                    return player.HasDataToPlay();
                }
                return false;
            }
        }
    }
}
