/*
 * Loads a whole WAV file into memory as PCM and replays it on a background thread in 4000-byte
 * packets, sleeping between packets so they go out at about the file's byte rate. PCM files are
 * used as they are, GSM 6.10 files are decoded through an ACM conversion into 11025 Hz 16-bit
 * mono, and any other encoding yields no data. Each instance registers itself in a static table
 * keyed by AudioID, so the static Stop and SetPosition can reach a streamer by id. Position is a
 * fraction between 0 and 1 of the byte buffer, and state changes are reported through UpdateState
 * only on transitions.
 */
using System;
using System.Text;
using NAudio.Wave;
using TurboVUi;
using System.Threading;

namespace PriroDex
{
    public class VOIP_FileStreamer
    {
        public TurboVUi.AudioID audioId = new TurboVUi.AudioID();
        /// <summary>
        /// Byte offset of the next packet in pcmData. SetPosition keeps it on a whole-sample
        /// boundary.
        /// </summary>
        uint recordingPosition = 0;
        public FILESTREAMERSTATE state = FILESTREAMERSTATE.STOPPED;
        int packetCounter = 0;

        /// <summary>
        /// Static, so every instance shares one table; access is serialised by locking the table
        /// itself.
        /// </summary>
        static System.Collections.Hashtable fileStreamsHash = new System.Collections.Hashtable();
        public static void RegisterFileStream(AudioID aid, VOIP_FileStreamer fileStreamer)
        {
            lock (fileStreamsHash)
            {
                // The indexer assignment replaces an earlier streamer registered under the same id
                // instead of throwing.
                fileStreamsHash[aid] = fileStreamer;
            }
        }

        public static void Stop(AudioID aid)
        {
            VOIP_FileStreamer fileStreamer = null;

            lock (fileStreamsHash)
            {
                // A missing id gives null here, so Stop and SetPosition do nothing. The call on
                // the streamer is made outside the table lock.
                fileStreamer = fileStreamsHash[aid] as VOIP_FileStreamer;
            }
            if (fileStreamer != null)
            {
                fileStreamer.Stop();
            }
        }
        public static void SetPosition(AudioID aid, float pos)
        {
            VOIP_FileStreamer fileStreamer = null;
            lock (fileStreamsHash)
            {
                fileStreamer = fileStreamsHash[aid] as VOIP_FileStreamer;
            }
            if (fileStreamer != null)
            {
                // A streamer that is not running is first started at position 0 and then moved to
                // the requested position.
                if (!fileStreamer.IsStreaming)
                {
                    fileStreamer.StartStreaming();
                }
                fileStreamer.SetPosition(pos);
            }
        }


        /// <summary>
        /// Raised on the streamer thread, once per non-empty packet.
        /// </summary>
        public event OnFileStreamerNewDataDel OnFileStreamerNewData;

        /// <summary>
        /// Replaced in the constructor by the PCM format that pcmData actually holds.
        /// </summary>
        public WaveFormat waveFormat = new WaveFormat();
        public VOIP_FileStreamer(TurboVUi.AudioID aid, string filePath)
        {
            IsStreaming = false;
            pcmData = null;
            this.audioId = aid;

            RegisterFileStream(aid, this);

            WaveFormat nwaveFormat = new WaveFormat();
            byte[] rawBuffer = null;

            using (WaveFileReader waveFileReader = new WaveFileReader(filePath))
            {
                nwaveFormat = waveFileReader.WaveFormat;

                // Reads the whole audio data into one buffer, so the entire file sits in memory.
                rawBuffer = new byte[waveFileReader.Length];
                waveFileReader.Read(rawBuffer, 0, ( int )waveFileReader.Length);
                waveFileReader.Close();
            }

            // Only PCM and GSM 6.10 are handled. For any other encoding pcmData is left empty and
            // nothing is streamed.
            if (nwaveFormat.Encoding == WaveFormatEncoding.Pcm)
            {
                // no conversion needed
                waveFormat = new NAudio.Wave.WaveFormat(
                                        nwaveFormat.SampleRate,
                                        nwaveFormat.BitsPerSample,
                                        nwaveFormat.Channels);
                pcmData = rawBuffer;
            }
            else
                if (nwaveFormat.Encoding == WaveFormatEncoding.Gsm610)
                {
                    // The input description copies the file's GSM header fields and carries two
                    // extra format bytes, declared by cbSize.
                    AudioCodecManager.ACM_Native.WaveFormatEx waveFormatEx_PT64 = new AudioCodecManager.ACM_Native.WaveFormatEx();

                    waveFormatEx_PT64.wFormatTag = (short)nwaveFormat.Encoding;
                    waveFormatEx_PT64.nSamplesPerSec = nwaveFormat.SampleRate;
                    waveFormatEx_PT64.nChannels = (short)nwaveFormat.Channels;
                    waveFormatEx_PT64.wBitsPerSample = (short)nwaveFormat.BitsPerSample;
                    waveFormatEx_PT64.nBlockAlign = (short)nwaveFormat.BlockAlign;
                    waveFormatEx_PT64.nAvgBytesPerSec = nwaveFormat.AverageBytesPerSecond;
                    waveFormatEx_PT64.cbSize = 2;

                    unsafe
                    {
                        // The extra bytes go into the fixed-size xData buffer, which can only be
                        // written in an unsafe block.
                        waveFormatEx_PT64.xData[0] = 64;
                        waveFormatEx_PT64.xData[1] = 1;
                    }

                    AudioCodecManager.ACM_Native.WaveFormatEx waveFormatEx = new AudioCodecManager.ACM_Native.WaveFormatEx(); //format of the uncompressed pcm format

                    waveFormatEx.wFormatTag = (short)WaveFormatEncoding.Pcm;// For pcm, this has to be exactly 1
                    // Decoded output is 11025 Hz, 16-bit mono: block alignment 1*16/8 = 2 and
                    // 2*11025 = 22050 bytes per second.
                    waveFormatEx.nSamplesPerSec = 11025;
                    waveFormatEx.wBitsPerSample = (short)16;
                    waveFormatEx.nChannels = (short)1;
                    waveFormatEx.nBlockAlign = ( short )(waveFormatEx.nChannels * waveFormatEx.wBitsPerSample / 8);
                    waveFormatEx.nAvgBytesPerSec = waveFormatEx.nBlockAlign * waveFormatEx.nSamplesPerSec;

                    using (AudioCodecManager.ACMConvertStream acmConvertStream = new AudioCodecManager.ACMConvertStream(waveFormatEx_PT64, waveFormatEx))
                    {
                        byte[] convertedBuffer = acmConvertStream.ConvertData(rawBuffer);

                        waveFormat = new NAudio.Wave.WaveFormat(
                                            waveFormatEx.nSamplesPerSec,
                                            ( int )waveFormatEx.wBitsPerSample,
                                            ( int )waveFormatEx.nChannels);
                        pcmData = convertedBuffer;
                    }
                }
                else
                {
                    // For an empty buffer, the streaming loop exits at once because 0 < 0 is
                    // false.
                    pcmData = new byte[0];
                }
        }
        #region IAudioInput Members


        public void StartStreaming() 
        {
            StartStreaming(0);
        }
        /// <summary>
        /// The seek is applied first, whether or not a thread is already running.
        /// </summary>
        public void StartStreaming(float pos)
        {
            SetPosition(pos);

            // Only the seek is applied when a thread is already running. An older thread that has
            // not yet exited stops once it is no longer the current one.
            lock (this)
            {
                // Checked and set under the lock so that two concurrent calls start only one
                // thread. Storing the new thread in streamerThread makes any older thread stop at
                // its next loop check.
                if (!IsStreaming)
                {
                    IsStreaming = true;
                    Thread thread = new Thread(FileStreamerThread);
                    streamerThread = thread;

                    thread.Name = "VOIP_Alvas FileStreamerThread";
                    // A background thread does not keep the process alive after the foreground
                    // threads end.
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
        }

        bool IsStreaming = false;
        Thread streamerThread = null;
        private void FileStreamerThread(Object obj)
        {
            FileLogLib.FileLog.Debug("Thread Start: FileStreamerThread");



            // Raises the STREAMING state event from the streamer thread.
            IsStreaming = true;
            UpdateState();

            packetCounter = 0;
            // Pacing example: 16-bit mono at 11025 Hz is 22050 bytes per second, and 22050/4000 =
            // 5.5125 packets per second, so packetMS is about 181.4 and the thread sleeps 181 ms
            // per packet.
            int sizeInBytesToTx = 4000;
            float bytespersec = waveFormat.AverageBytesPerSecond;
            float packetspersec = bytespersec / sizeInBytesToTx;
            float packetMS = 1000 / packetspersec;
            int sleepMS = (int)packetMS;

            // The loop ends at the end of the data, when Stop clears IsStreaming, or when a newer
            // thread has taken over.
            while ((recordingPosition < pcmData.Length) && IsStreaming && (streamerThread == Thread.CurrentThread))
            {
                // The sleep comes before each send, so the first packet leaves one interval after
                // start.
                System.Threading.Thread.Sleep(sleepMS);


                // Copies min(4000, bytes left); for example, with 2000 bytes left the final packet
                // is 2000 bytes long.
                uint copyPosition = recordingPosition;
                uint bytestoCopy = (uint)((sizeInBytesToTx < (pcmData.Length - copyPosition)) ? sizeInBytesToTx : (pcmData.Length - copyPosition));
                byte[] data = new byte[bytestoCopy];
                System.Array.Copy(pcmData, copyPosition, data, 0, bytestoCopy);
                if (data.Length > 0)
                {
                    if (OnFileStreamerNewData != null)
                    {
                        // The reported position is taken before recordingPosition advances, so it
                        // marks the start of this packet.
                        OnFileStreamerNewData(this, audioId, data, packetCounter, GetPosition());
                    }
                }
                recordingPosition += bytestoCopy;
                packetCounter++;
            }
            // Only the thread that is still current clears IsStreaming and raises STOPPED; a
            // superseded thread exits without touching the state.
            lock (this)
            {
                if (streamerThread == Thread.CurrentThread)
                {
                    IsStreaming = false;
                    UpdateState();
                }
            }
        }

        public void SetPosition(float pos)
        {
            // Out-of-range fractions are clamped to 0 and 1.
            if (pos < 0) pos = 0;
            if (pos > 1.0) pos = 1.0F;
            // Counts whole samples and rounds down before scaling back to bytes. For 16-bit data
            // of 10000 bytes and pos 0.5: 5000 samples, 2500, times 2 = byte 5000.
            float totalSamples = pcmData.Length / (waveFormat.BitsPerSample / 8);
            recordingPosition = (uint)(totalSamples * pos);
            recordingPosition *= ( uint )(waveFormat.BitsPerSample / 8);
        }

        /// <summary>
        /// Fraction of the buffer already sent: 0 at the start and 1 after the last packet.
        /// </summary>
        public float GetPosition()
        {
            return (float)recordingPosition / ( float )pcmData.Length;
        }

        /// <summary>
        /// Only clears the flag; the thread sees it after its current sleep and then raises
        /// STOPPED.
        /// </summary>
        public void Stop()
        {
            IsStreaming = false;
        }

        byte[] pcmData = null;
        #endregion



        #region IAudioInput Members
       
        public event OnFileStreamerStateChangeDel OnFileStreamerStateChange;

        #endregion


        /// <summary>
        /// Raises OnFileStreamerStateChange only when IsStreaming and state disagree, so repeated
        /// calls raise nothing new.
        /// </summary>
        public void UpdateState()
        {
            if (IsStreaming && (state != FILESTREAMERSTATE.STREAMING))
            {
                state = FILESTREAMERSTATE.STREAMING;
                if (OnFileStreamerStateChange != null)
                    OnFileStreamerStateChange(this, audioId, state);
            }
            if (!IsStreaming && (state != FILESTREAMERSTATE.STOPPED))
            {
                this.state = FILESTREAMERSTATE.STOPPED;
                if (OnFileStreamerStateChange != null)
                    OnFileStreamerStateChange(this, audioId, state);
            }
        }
    }
}
