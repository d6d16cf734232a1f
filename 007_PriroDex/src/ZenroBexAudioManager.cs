/*
 * Tracks a PlayerData per incoming AudioID and routes each stream's PCM packets to
 * AudioOutputProcessing, optionally also writing a GSM 6.10 WAV file under AudioLogPath. A stream
 * runs BeginAudio, then AddToPlaybackStream for each packet, then EndAudio. OnSetAudioProperties
 * subscribers set priority, volumes and device on each PlayerData. A System.Timers.Timer fires
 * every 10 seconds on a pool thread, concurrent with packet calls, and ends streams that went
 * quiet or removes ones long disabled; lock(this) guards the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TurboVUi;
using NAudio.Wave;
using System.IO;
using AudioCodecManager;
using System.Timers;
using System.Diagnostics;
using Shared;
using FileLogLib;

namespace PriroDex
{
    /// <summary>
    /// Handlers receive the live PlayerData and change it in place.
    /// </summary>
    public delegate void OnSetAudioPropertiesDel(PlayerData data);

    public class ZenroBexAudioManager
    {
        public string AudioLogPath = "";
        /// <summary>
        /// Audio id cannot be null
        /// </summary>
        Dictionary<AudioID, PlayerData> hash = new Dictionary<AudioID, PlayerData>();
        bool SaveAudioToFile = false;
        bool Debug = false;
        /// <summary>
        /// The timer starts at once and nothing here stops it, so cleanup runs for the manager's
        /// lifetime.
        /// </summary>
        public ZenroBexAudioManager(AudioOutputProcessing audioOutputProcessing, bool SaveAudioToFile)
        {
            if (audioOutputProcessing == null) throw new ArgumentNullException("audioOutputProcessing");
            this.audioOutputProcessing = audioOutputProcessing;
            this.SaveAudioToFile = SaveAudioToFile;
            timer = new System.Timers.Timer(10000);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Start();
        }

        AudioOutputProcessing audioOutputProcessing = null;

        public event OnSetAudioPropertiesDel OnSetAudioProperties;

        /// <summary>
        /// Find an existing stream that has the same source as the offered AudioID, but a different userId
        /// </summary>
        /// <param name="aid"></param>
        /// <returns>The PlayerData of the stream that has the same source as the offered AudioID, but a different userId</returns>
        PlayerData GetCopyOfPreviousAudioStream(AudioID aid)
        {
            // Matches on source MAC and stream id with a different user id, and the first match in
            // dictionary order wins. The stored instance itself is returned, so BeginAudio's edits
            // change the existing stream.
            lock (this)
            {
                foreach (AudioID existingItem in hash.Keys)
                {
                    if (existingItem.SourceMAC == aid.SourceMAC && existingItem.SourceStreamId == aid.SourceStreamId
                         && existingItem.SourceUserId != aid.SourceUserId)
                    {
                        //found a stream with the same source mac and stream id, but a different user id, return a copy of the found PlayerData.
                        return hash[existingItem];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// If the same source already plays for another user, no entry is made for aid; the
        /// existing one only takes this listener's settings if they rank higher. A repeat call for
        /// a still-enabled id is logged and ignored.
        /// </summary>
        public void BeginAudio(AudioID aid, PCMAudioFormat audioFormat, bool playAudio, object objdata, uint crossMuteId, uint fromRadioId, bool isIntercom)
        {
            try
            {
                var copyOfPlayerData = GetCopyOfPreviousAudioStream(aid);
                if (copyOfPlayerData != null)
                {
                    //found an audio that has the same source id, but a different user id, return a copy of it
                    var identicalPlayerData = new PlayerData();
                    // A blank PlayerData run through the handler yields this listener's priority
                    // and volumes. For example, if the existing priority is 5 and the handler
                    // gives 2, then 2 < 5, so the existing stream adopts 2, the new volumes and
                    // objdata.
                    if (OnSetAudioProperties != null) OnSetAudioProperties(identicalPlayerData);
                    if (identicalPlayerData.priority < copyOfPlayerData.priority)
                    {
                        copyOfPlayerData.priority = identicalPlayerData.priority;
                        copyOfPlayerData.leftVol = identicalPlayerData.leftVol;
                        copyOfPlayerData.rightVol = identicalPlayerData.rightVol;
                        copyOfPlayerData.obj = objdata;
                    }
                    // Packets sent under this aid find no entry and are dropped.
                    return;
                }

                PlayerData data = GetPlayerData(aid, true);
                // An entry made earlier by SetProperty is not enabled, so it is armed here and
                // keeps its properties.
                if(data != null && !data.enabled)
                {
                    if(Debug) Console.WriteLine("Start: " + aid);
                    data.enabled = true;
                    data.playAudio = playAudio;
                    data.audioFormat = audioFormat;
                    data.totalBytes = 0;
                    data.lastDataPacket = -1;
                    data.obj = objdata;
                    data.pcCrossMuteId = crossMuteId;
                    data.fromRadioId = fromRadioId;
                    data.isIntercom = isIntercom;
                    // This runs after enabled and fromRadioId are set, so the count includes this
                    // stream. For example, one other enabled stream from radio 7 gives 2, so the
                    // flag is true. A radio id of 0 never counts.
                    data.hasDuplicateFromRadioId = fromRadioId != 0 ? GetAllPlayers().Count(d => d.enabled && d.fromRadioId == fromRadioId) >= 2 : false;
                    // The handler is called after every field is filled so it can base priority
                    // and volume on them.
                    if (OnSetAudioProperties != null) OnSetAudioProperties(data);
                    if (SaveAudioToFile && AudioLogPath != "")
                    {
                        if (Directory.Exists(AudioLogPath))
                        {
                            try
                            {
                                var filePath = System.IO.Path.Combine(AudioLogPath, aid.ToString() + ".wav");


                                ACM_Native.WaveFormatEx pcmFormat = new ACM_Native.WaveFormatEx();
                                // Tag 1 is plain PCM. The header is mono whatever the incoming
                                // format says, so with 16 bits block align is 1 × 16 / 8 = 2, and
                                // 8000 Hz gives 16000 bytes per second.
                                pcmFormat.wFormatTag = 1;
                                pcmFormat.nSamplesPerSec = audioFormat.sampleRate;
                                pcmFormat.wBitsPerSample = (short)audioFormat.bitsPerSample;
                                pcmFormat.nChannels = 1;
                                pcmFormat.nBlockAlign = (short)(pcmFormat.nChannels * pcmFormat.wBitsPerSample / 8);
                                pcmFormat.nAvgBytesPerSec = pcmFormat.nBlockAlign * pcmFormat.nSamplesPerSec;

                                // The suggested format supplies the GSM header's byte rate, block
                                // align and sample rate, so the converter and the file header
                                // agree.
                                var gsm = AudioCodecManager.ACM.FormatSuggest(pcmFormat, (ushort)49);

                                var pcmWaveFormat = new WaveFormat(pcmFormat.nSamplesPerSec, (int)pcmFormat.wBitsPerSample, (int)pcmFormat.nChannels);
                                var gsmFormat = new Gsm610WaveFormat(gsm.nAvgBytesPerSec, gsm.nBlockAlign, gsm.nSamplesPerSec, 320);

                                data.PcmToGsmStream = new ACMConvertStream(pcmFormat, gsm);
                                data.audioFile = new WaveFileWriter(filePath, gsmFormat);
                            }
                            catch (Exception err)
                            {
                                // After a failure the file or converter stays unset, and playback
                                // goes on without recording.
                                FileLog.Error(err.ToString());
                            }
                        }
                        else
                        {
                            FileLog.Error("Directory does not exist: " + AudioLogPath);
                        }

                    }
                }
                else
                {
                    var e = "VOIP_AudioManager.BeginAudio(): AudioId already in use.  " + aid;
                    FileLog.Error(e);
                }
            }
            catch(Exception err)
            {
                FileLog.Error(err.ToString());
            }
        }

        /// <summary>
        /// Drops packets for unknown or ended streams and any whose number is not above
        /// lastDataPacket. lastDataPacket only advances when playAudio is set, so for an unplayed
        /// stream any non-negative number passes.
        /// </summary>
        public void AddToPlaybackStream(AudioID aid, byte[] buff, int pNum)
        {
            PlayerData data = GetPlayerData(aid);
            if(data != null && data.enabled && pNum > data.lastDataPacket)
            {
                // Restarting the stopwatch marks the stream as alive for the timer's 5-second
                // check.
                data.lastSeenData.Reset();
                data.lastSeenData.Start();
                // The bytes are counted even when not played, because GetAudioLength derives the
                // duration from this total.
                data.totalBytes += buff.Length;
                if (data.playAudio)
                {
                    // The bytes are read as 16-bit samples, so a 320-byte packet becomes 160
                    // samples.
                    short[] outBuff = new short[buff.Length / 2];
                    Buffer.BlockCopy(buff, 0, outBuff, 0, buff.Length);

                    data.lastDataPacket = pNum;

                    // playDeviceId becomes the factory state, and it is used only when aid's
                    // output stream is first created.
                    audioOutputProcessing.AddAudioData(aid, outBuff, pNum, data.playDeviceId, data.leftVol, data.rightVol);

                }

                if (SaveAudioToFile)
                {

                    // Recording errors are swallowed so they never interrupt playback.
                    try
                    {
                        if (data.audioFile != null)
                        {
                            
                            // With a converter the file gets GSM data and an empty or null result
                            // is skipped; without one, the raw PCM is written.
                            if(data.PcmToGsmStream != null)
                            {
                                byte[] pcmData = data.PcmToGsmStream.ConvertData(buff);
                                if(pcmData != null && pcmData.Length > 0)
                                    data.audioFile.Write(pcmData, 0, pcmData.Length);
                            }
                            else
                            {
                                data.audioFile.Write(buff, 0, buff.Length);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Disables the stream, releases the converter and WAV file, then lets the output stop
        /// after its buffered audio. The entry stays until the timer removes it. Returns false only
        /// for an unknown id.
        /// </summary>
        public bool EndAudio(AudioID aid)
        {
            PlayerData data = GetPlayerData(aid);
            if(data != null)
            {
                data.enabled = false;
                if (Debug) Console.WriteLine("Stop: " + aid);
                try
                {
                    if (data.PcmToGsmStream != null)
                    {
                        data.PcmToGsmStream.Dispose();
                        data.PcmToGsmStream = null;
                    }
                }
                catch (Exception err)
                {
                }
                try
                {
                    if (data.audioFile != null)
                    {
                        data.audioFile.Flush();
                        data.audioFile.Close();
                        data.audioFile.Dispose();
                        data.audioFile = null;
                    }
                }
                catch (Exception err)
                {
                }

                audioOutputProcessing.EndAudioStream(aid);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Re-runs OnSetAudioProperties on a snapshot of every stream; new volumes reach the output
        /// with each stream's next packet.
        /// </summary>
        public void AdjustAllAudioStreamData()
        {
            PlayerData[] all = GetAllPlayers();
            foreach(PlayerData data in all)
            {
                if(OnSetAudioProperties != null)
                    OnSetAudioProperties(data);
            }
        }

        /// <summary>
        /// Get the current incomplete duration of an audio stream.  Because 
        /// the returned value is incomplete, it is usefull for only viewing completed endless streams, like intercom
        /// </summary>
        /// <param name="aid"></param>
        /// <returns></returns>
        public TimeSpan GetAudioLength(AudioID aid)
        {
            // Assumes mono: ms = 1000 × totalBytes / bytes per sample / sample rate. For example,
            // 16000 bytes of 16-bit audio at 8000 Hz gives 16,000,000 / 2 / 8000 = 1000 ms. A zero
            // divisor throws, which is logged, and a zero TimeSpan is returned.
            try
            {
                PlayerData data = GetPlayerData(aid);
                if (data != null)
                {
                    if (data.audioFormat != null)
                    {
                        //calc time
                        int ms = (int)((1000 * data.totalBytes) / (data.audioFormat.bitsPerSample / 8) / data.audioFormat.sampleRate);
                        TimeSpan time = new TimeSpan(0, 0, 0, 0, ms);
                        return time;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }

            return new TimeSpan();
        }

        /// <summary>
        /// Get playing audio stream format
        /// </summary>
        /// <param name="aid"></param>
        /// <returns>null if the stream does not exist</returns>
        public PCMAudioFormat GetAudioFormat(AudioID aid)
        {
            var data = GetPlayerData(aid);
            if (data != null)
            {
                return data.audioFormat;
            }
            return null;
        }

        /// <summary>
        /// Creates the PlayerData if it is missing, so properties can be set before BeginAudio arms
        /// the stream.
        /// </summary>
        public void SetProperty<T>(AudioID aid, string key, T value)
        {
            PlayerData data = GetPlayerData(aid, true);
            if (data != null)
            {
                lock (data.properties)
                {
                    data.properties[key] = value;
                }
            }
        }
        /// <summary>
        /// Returns default(T) for an unknown stream, a missing key or a value of another type.
        /// </summary>
        public T GetProperty<T>(AudioID aid, string key)
        {
            PlayerData data = GetPlayerData(aid);
            if (data != null)
            {
                lock (data.properties)
                {
                    if (data.properties.ContainsKey(key))
                    {
                        object d = data.properties[key];
                        if (d is T)
                        {
                            return (T)d;
                        }
                    }
                }
            }
            return default(T);
        }

        #region private methods
        PlayerData GetPlayerData(AudioID aid)
        {
            return GetPlayerData(aid, false);
        }

        /// <summary>
        /// A null aid yields null. A new entry's stopwatch starts at creation, so an entry that is
        /// never armed is removed by the timer after about 60 seconds.
        /// </summary>
        PlayerData GetPlayerData(AudioID aid, bool createIfNotExists)
        {
            lock (this)
            {
                if (aid != null)
                {
                    if (hash.ContainsKey(aid))
                    {
                        return hash[aid];
                    }
                    else if (createIfNotExists)
                    {
                        hash[aid] = new PlayerData();
                        hash[aid].lastSeenData.Reset();
                        hash[aid].lastSeenData.Start();
                        return hash[aid];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Copies the values under the lock so callers can iterate and run handlers without holding
        /// it.
        /// </summary>
        PlayerData[] GetAllPlayers()
        {
            List<PlayerData> d = new List<PlayerData>();
            lock (this)
            {
                foreach (PlayerData dd in hash.Values)
                {
                    d.Add(dd);
                }

            }
            return d.ToArray();

        }
        System.Timers.Timer timer;

        /// <summary>
        /// Ids are collected under the lock and handled afterwards, since removing keys while
        /// enumerating them would throw. Enabled streams silent for 5 seconds are ended but kept;
        /// disabled ones idle for 60 seconds are removed. For example, a stream last fed 7 seconds
        /// ago is ended at one tick and dropped at the first tick 60 seconds after its last packet.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                List<AudioID> noAudioAndLongerTho60Sec = new List<AudioID>();
                List<AudioID> noDataAndLongerTho5Sec = new List<AudioID>();

                lock (this)
                {
                    foreach (AudioID aid in hash.Keys)
                    {
                        var player = hash[aid];
                        var elapsed = player.lastSeenData.Elapsed;
                        if (player.enabled && elapsed.TotalSeconds >= 5)
                        {
                            noDataAndLongerTho5Sec.Add(aid); //if enabled and no data for 5 seconds, remove it
                        }
                        else if (!player.enabled && elapsed.TotalSeconds >= 60)
                        {
                            noAudioAndLongerTho60Sec.Add(aid);//if not enabled and no data for 1 minute, remove it
                        }
                        else if (elapsed.Seconds < 0) //clock reset?
                        {
                            noAudioAndLongerTho60Sec.Add(aid);//if negitive time elapsed, remove it
                        }
                    }
                }

                foreach (var aid in noDataAndLongerTho5Sec)
                {
                    EndAudio(aid);
                }

                foreach (var aid in noAudioAndLongerTho60Sec)
                {
                    EndAudio(aid);

                    lock (this)
                    {
                        hash.Remove(aid);
                    }
                }
            }
            catch (Exception err)
            {
                FileLog.Error("VOIP_AudioManager.CheckAudio \n" + err.ToString());
            }
        }
        #endregion



    }
}
