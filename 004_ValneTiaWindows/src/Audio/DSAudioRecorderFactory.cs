/*
 * Builds DSAudioRecorderAdapter recorders that share one PCM format, buffer count and buffer
 * length, all fixed at construction. CreateAudioRecorder turns an optional device id string into a
 * DeviceInformation for the adapter. ListDevices exposes the capture devices that can be chosen.
 */
using System;
using SlimDX.DirectSound;

using ValneTia.Audio;
using ValneTia.Logging;

namespace ValneTia.Windows.Audio
{
    /// <summary>
    /// Represents a factory class which provides ValneTia.Audio.IAudioRecorder creation methods using 
    /// the SlimDX.DirectSound system
    /// </summary>
    public class DSAudioRecorderFactory : DrabeLio.Core.Client.IAudioRecorderFactory
    {
        public DSAudioRecorderFactory(PCMFormat format, int numBuffers, TimeSpan bufferLength)
        {
            // A null format, fewer than one buffer, or a zero or negative buffer length is
            // rejected here, so no adapter is ever built with those values.
            if (format == null) throw new ArgumentNullException("format");
            if (numBuffers < 1) throw new ArgumentOutOfRangeException("numBuffers must be greater than 0");
            if (bufferLength <= TimeSpan.Zero) throw new ArgumentOutOfRangeException("bufferLength must be greater than 0");

            this.PCMFormat = format;
            this.NumberBuffers = numBuffers;
            this.BufferLength = bufferLength;
        }

        //DrabeLio.Core.Client.IAudioRecorderFactory implementation
        public IAudioRecorder CreateAudioRecorder(string uid)
        {
            DeviceInformation info = new DeviceInformation();

            // A non-empty uid must parse as a Guid and becomes the DriverGuid; a null or empty uid
            // leaves DriverGuid unset.
            if (!String.IsNullOrEmpty(uid))
            {
                try
                {
                    info.DriverGuid = new Guid(uid);
                }
                catch (Exception ex)
                {
                    // A uid that is not a valid Guid is logged and null is returned, so callers
                    // must be ready for a null recorder.
                    Logger.Error("DSAudioRecorderFactory.CreateAudioRecorder : Creating default device instead, " + ex.Message);
                    return null;
                }

                return new DSAudioRecorderAdapter(info, this.PCMFormat, this.NumberBuffers, this.BufferLength);
            }
            else
            {
                // Use null GUID for default device, supported by SlimDX.DirectSound
                return new DSAudioRecorderAdapter(info, this.PCMFormat, this.NumberBuffers, this.BufferLength);
            }

        }

        //Properties
        public PCMFormat PCMFormat
        {
            get;
            private set;
        }

        public int NumberBuffers
        {
            get;
            private set;
        }

        public TimeSpan BufferLength
        {
            get;
            private set;
        }

        //Utility methods
        public static DeviceCollection ListDevices()
        {
            // The DriverGuid of an entry, in string form, is what CreateAudioRecorder accepts as
            // uid.
            return SlimDirectSoundAudio.DSRecorder.GetDevices();
        }
    }
}
