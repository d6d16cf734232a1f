using System;
using ValneTia.Audio;
using SlimDX.DirectSound;
using SlimDirectSoundAudio;
using SlimDX.Multimedia;

namespace ValneTia.Windows.Audio
{
    /// <summary>
    /// Creates DirectSound players that all share this factory's format, buffer count and buffer
    /// length.
    /// </summary>
    public class DSAudioPlayerFactory : DrabeLio.Core.Client.IAudioPlayerFactory
    {
        /// <summary>
        /// Gets the number of audio player buffers.
        /// </summary>
        public int NumberBuffers 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Gets the buffer length of the audio player buffers.
        /// </summary>
        public TimeSpan BufferLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the pcm audio format of the audio player buffers.
        /// </summary>
        public PCMFormat PCMFormat
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates a new directsound audio player factory.
        /// </summary>
        /// <param name="format">The pcm audio format of the player buffers.</param>
        /// <param name="buffers">The number of audio player buffers.</param>
        /// <param name="bufferLength">The buffer length of the audio player buffers.</param>
        public DSAudioPlayerFactory(PCMFormat format, int buffers, TimeSpan bufferLength)
        {
            if (format == null) throw new ArgumentNullException("format");
            // A zero buffer length passes this check. Only negative lengths are rejected.
            if (buffers < 1) throw new ArgumentOutOfRangeException("number buffers must be greater than 0");
            if (bufferLength < TimeSpan.Zero) throw new ArgumentOutOfRangeException("buffer length must be greater than 0");

            PCMFormat = format;
            NumberBuffers = buffers;
            BufferLength = bufferLength;
        }

        /// <summary>
        /// Creates an audio player based on the provided uid.
        /// </summary>
        /// <param name="uid">The guid id of the audio player.</param>
        /// <returns>The provided audio player with the specified id.</returns>
        public ValneTia.Audio.IAudioPlayer CreateAudioPlayer(string uid)
        {
            // The uid only selects DriverGuid. Every other field stays as constructed.
            DeviceInformation device = new DeviceInformation();

            // if uid isnt specified, then the default player is created on the default device
            if (!string.IsNullOrEmpty(uid))
            {
                try
                {
                    // The uid must be in a format accepted by the Guid(string) constructor.
                    device.DriverGuid = new Guid(uid);
                }
                catch (Exception e)
                {
                    // On a malformed uid the error is logged and DriverGuid is left unset, so no
                    // exception reaches the caller.
                    Logging.Logger.Error("DSAudioPlayerFactory.CreateAudioPlayer : Creating default player instead, " + e);
                }

                // Both branches build the same adapter. They differ only in whether DriverGuid was
                // set.
                return new DSAudioPlayerAdapter(device, PCMFormat, NumberBuffers, BufferLength);
            }
            else
                return new DSAudioPlayerAdapter(device, PCMFormat, NumberBuffers, BufferLength);
        }

        /// <summary>
        /// Gets a collection of all the registered audio devices available for playback.
        /// </summary>
        /// <returns>A collection of all the registered audio devices available for playback.</returns>
        public static DeviceCollection ListDevices()
        {
            return DSPlayer.GetDevices();
        }
    }
}
