using System;
using System.IO;
using Calviria.Repeater;
using Calviria.Services.RadioControl;
using PriroDex;
using RTPProtocol;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    /// <summary>
    /// Plays gateway audio (the global format, 11025 Hz 16-bit mono) on the repeater: it is
    /// resampled to 8 kHz, scaled by the volume, and sent on the voice connection in whole 20 ms
    /// frames addressed to the current call. StopWhenEmpty sends what is left (at least one
    /// frame) marked as the last packet, then raises OnPlayerStopped.
    /// </summary>
    public class CalviriaRTPOutputStream : IAudioOutputStream
    {
        private const int FrameBytes = 320;

        public event Action OnPlayerStopped;

        private readonly CalviriaRepeaterCallControl callControl;
        private readonly ICalviriaRepeaterServiceConnection voiceConnection;
        private readonly byte slot;
        private readonly PCMConverter converter = new PCMConverter(new PCMFormat(Shared.GlobalAudioSettings.AudioSettings.SamplesPerSecond, 16, 1), new PCMFormat(8000, 16, 1));
        private readonly MemoryStream pending = new MemoryStream();
        private float volume = 1;
        private bool stopped;

        public CalviriaRTPOutputStream(CalviriaRepeaterCallControl callControl, ICalviriaRepeaterServiceConnection voiceConnection, byte slot)
        {
            this.callControl = callControl;
            this.voiceConnection = voiceConnection;
            this.slot = slot;
        }

        public bool HasDataToPlay()
        {
            lock (pending) return pending.Length > 0;
        }

        public void SetLeftRightVolume(float left, float right)
        {
            volume = Math.Max(left, right);
        }

        public void Write(byte[] data)
        {
            lock (pending)
            {
                if (stopped)
                    return;
                var audio = converter.Downsample(data);
                for (int i = 0; i + 1 < audio.Length; i += 2)
                {
                    var sample = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, (short)(audio[i] | audio[i + 1] << 8) * volume));
                    pending.WriteByte((byte)sample);
                    pending.WriteByte((byte)(sample >> 8));
                }
                Send(false);
            }
        }

        public void StopWhenEmpty()
        {
            lock (pending)
            {
                if (stopped)
                    return;
                stopped = true;
                if (pending.Length == 0)
                    pending.Write(new byte[FrameBytes], 0, FrameBytes);
                Send(true);
            }
            if (OnPlayerStopped != null)
                OnPlayerStopped();
        }

        /// <summary>
        /// Sends the whole frames pending, or everything when this is the last packet.
        /// </summary>
        private void Send(bool last)
        {
            var length = last ? (int)pending.Length : (int)pending.Length / FrameBytes * FrameBytes;
            if (length == 0)
                return;
            var all = pending.ToArray();
            var audio = new byte[length];
            Array.Copy(all, audio, length);
            pending.SetLength(0);
            pending.Write(all, length, all.Length - length);
            var call = callControl.CurrentCallInfo;
            try
            {
                voiceConnection.SendPacket(HSTRPType.None, new VoicePacket(audio, last, slot, call.DstId, call.CallType ?? CallType.Group));
            }
            catch (IOException ex)
            {
                FileLogLib.FileLog.Debug("CalviriaRTPOutputStream: " + ex.Message);
            }
        }

        public void Dispose()
        {
            lock (pending) stopped = true;
        }
    }
}
