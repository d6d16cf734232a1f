/*
 * Adapts a PCM audio stream to a DirectSound stream player. The constructor translates the
 * PCMFormat into a WaveFormat and creates the player. Write holds incoming audio back until about
 * 0.2 seconds has gathered before passing anything on, and after that first flush every Write goes
 * straight to the player. Stop hands over any audio still held back, then asks the player to stop
 * once drained. Every public method except Dispose throws ObjectDisposedException once Dispose has
 * run.
 */
using System;
using System.Collections.Generic;
using ValneTia.Audio;
using SlimDirectSoundAudio;
using SlimDX.DirectSound;
using SlimDX.Multimedia;

namespace ValneTia.Windows.Audio
{
    public class DSAudioPlayerAdapter : IAudioPlayer, IDisposable {
        
        // Create a DSAudioPlayerAdapter
        public DSAudioPlayerAdapter(PCMFormat format, int buffers, TimeSpan bufferLength)
            : this(new DeviceInformation(), format, buffers, bufferLength) { }

        /// <summary>
        /// Each wave header field is copied from the matching PCMFormat value. The player receives
        /// the buffers count and bufferLength unchanged, with the shared
        /// ThreadPoolNotificationManager instance for notifications.
        /// </summary>
        public DSAudioPlayerAdapter(DeviceInformation info, PCMFormat format, int buffers, TimeSpan bufferLength) {
            if (format == null) throw new ArgumentNullException("format");
            if (buffers < 1) throw new ArgumentException("buffers must be greater than 0");
            if (bufferLength <= TimeSpan.Zero) throw new ArgumentException("buffer length must be greater than 0");

            this.PCMFormat  = format;
            isDisposed      = false;

            var format2 = new WaveFormat();
            format2.BitsPerSample = (short)format.BitSize;
            format2.Channels = (short)format.NumberChannels;
            format2.SamplesPerSecond = format.SampleRateInHz;
            format2.BlockAlignment = (short)format.FrameSize;
            format2.FormatTag = WaveFormatTag.Pcm;
            format2.AverageBytesPerSecond = format.BytesPerSecond;

            player = new DSStreamPlayer(info, format2, buffers, bufferLength, ThreadPoolNotificationManager.Instance);
            needsToBuffer = true;
            bufferStream = new LinkedListStream();
            timeToBuffer = TimeSpan.FromSeconds(.2);
        }

        public double Volume {
            get { return player.Volume; }
            set { player.Volume = value; }
        }

        public PCMFormat PCMFormat { get; private set; }

        public static IEnumerable<DeviceInformation> GetDevices() {
            return DSPlayer.GetDevices();
        }


        private void CheckNotDisposed() {
            if (isDisposed) {
                throw new ObjectDisposedException("DSAudioPlayerAdapter");
            }
        }

        public void Write(byte[] audio) {
            CheckNotDisposed();

            if (needsToBuffer) {
                bufferStream.Write(audio);

                // Threshold for the first flush: at 176400 bytes per second, 0.2 seconds gives
                // 35280 bytes. Smaller writes keep accumulating in bufferStream until the total
                // reaches it, and the whole backlog then goes to the player in one write.
                var buffTimeInBytes = (int)(PCMFormat.BytesPerSecond * timeToBuffer.TotalSeconds);

                if (bufferStream.Length >= buffTimeInBytes) {
                    // needsToBuffer is set true only in the constructor, so this prebuffering
                    // happens once per instance.
                    needsToBuffer = false;
                    var tBytes = new byte[bufferStream.Length];
                    bufferStream.Read(tBytes);
                    player.Write(tBytes);
                }
            }
            else {
                player.Write(audio);
            }
        }

        public void Start() {
            CheckNotDisposed();
            player.Start();
        }

        public void Stop() {
            CheckNotDisposed();
            // Audio still held back is passed to the player first.
            if (needsToBuffer && bufferStream.Length > 0) {
                needsToBuffer = false;
                var tBytes = new byte[bufferStream.Length];
                bufferStream.Read(tBytes);
                player.Write(tBytes);
            }
            player.StopWhenEmpty();
        }

        public void Dispose() {
            player.Dispose();
            isDisposed = true;
        }

        #region Private fields
        private readonly DSStreamPlayer player;
        private bool isDisposed;
        private LinkedListStream bufferStream;
        private bool needsToBuffer;
        private TimeSpan timeToBuffer;
        #endregion
    }
}
