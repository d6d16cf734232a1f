/*
 * Captures mono PCM from a DirectSound capture device and passes each buffer through a DC offset
 * removal filter. Each result is raised to subscribers with the current AudioID and a packet
 * number that restarts at zero for every session. StartRecording creates and starts a DSRecorder.
 * StopRecording stops either at once or after RecordOvertimeMs through a timer, and ForceStop
 * performs the actual stop. With keepMicOpen, the capture device keeps running between sessions,
 * and the handler passes on only the buffers that arrive while recording plus the first one after
 * the stop; without keepMicOpen, the device is torn down on every stop. IsRecording drives the
 * state property through UpdateState, which raises its event only on a transition.
 */
using System;
using System.Collections.Generic;
using SlimDirectSoundAudio;
using System.Threading;
using TurboVUi;
using SlimDX.DirectSound;

namespace PriroDex
{
    public class TurboVUiRecorder : IAudioInput, IDisposable
    {
        public bool LogDebug = false;
        /// <summary>
        /// Reset to 0 at each StartRecording and advanced only after a non-empty filtered packet,
        /// so the first packet of a session is numbered 0.
        /// </summary>
        int packetCounter = 0;

        /// <summary>
        /// How long to keep recording after a StopRecording call.
        /// </summary>
        public int RecordOvertimeMs { get; set; }
        /// <summary>
        /// Holds the pending delayed stop from StopRecording; it is replaced or disposed only
        /// inside DestroyStopTimer under the instance lock.
        /// </summary>
        System.Threading.Timer stopTimer = null;
        /// <summary>
        /// Set on each non-empty buffer and by ForceStop; reset when a session starts.
        /// </summary>
        ManualResetEvent dataEvent = new ManualResetEvent(false);
        bool keepMicOpen = false;
        
        /// <summary>
        /// Used in keepMicOpen mode: it becomes true on the first buffer that arrives after
        /// recording stopped, and from then on buffers are dropped until the next StartRecording
        /// clears it.
        /// </summary>
        bool gotLastPacket = false;
        /// <summary>
        /// Time of the most recent capture callback, whether its data was passed on or not;
        /// StartRecording uses it to detect a silent device.
        /// </summary>
        DateTime lastPacketRx = DateTime.MinValue;


        /// <summary>
        /// Format of the audio for the recorder.
        /// </summary>
        public PCMAudioFormat AudioFormat { get; private set; }
        public bool IsRecording { get; private set; }


        /// <summary>
        /// Uses a 200 ms capture buffer.
        /// </summary>
        public TurboVUiRecorder(PCMAudioFormat audioFormat, bool keepMicOpen)
            : this(audioFormat, TimeSpan.FromMilliseconds(200), keepMicOpen)
        {
        }

        /// <summary>
        /// A single DC offset filter sized for the format's sample rate. It is reset at the start
        /// of each session, so filter state does not carry over from the previous recording.
        /// </summary>
        DSPUtility.Filters.AudioFilterCollection filterCollection = new DSPUtility.Filters.AudioFilterCollection();

        /// <param name="bufferLen">Length of audio buffer. 100ms is a good choice.</param>
        public TurboVUiRecorder(PCMAudioFormat audioFormat, TimeSpan bufferLen,bool keepMicOpen)
        {
            if (audioFormat == null)
            {
                throw new ArgumentNullException("AudioFormat cannot be null.");
            }
            // A zero length passes this check; only negative lengths are refused.
            if (bufferLen.TotalMilliseconds < 0)
            {
                throw new ArgumentOutOfRangeException("Buffer size cannot be negative.");
            }
            this.bufferLen = bufferLen;
            IsRecording = false;
            AudioFormat = audioFormat;

            IsRecording = false;
            state = RECORDERSTATE.IDLE;
            RecordOvertimeMs = 0;
            this.keepMicOpen = keepMicOpen;
            DeviceId = new DeviceInformation();
            // Each captured buffer passes through this filter, in ApplyFilters, before subscribers
            // see it.
            filterCollection.Add(new DSPUtility.Filters.DCOffsetRemoveFilter((int)audioFormat.sampleRate));

        }

        /// <summary>
        /// The finalizer runs the same teardown as an explicit Dispose.
        /// </summary>
        ~TurboVUiRecorder()
        {
            Dispose();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Suppressing finalization first means that after an explicit Dispose, the finalizer
            // does not repeat the stop and release.
            GC.SuppressFinalize(this);
            ForceStop();
            DisposeRecorder();
        }

        #endregion

        /// <summary>
        /// Returns a collection of devices.
        /// </summary>
        static public IEnumerable<DeviceInformation> GetDevices()
        {
            return DirectSoundCapture.GetDevices();
        }


        /// <summary>
        /// The unique ID used to identify an IAudioInput class.
        /// </summary>
        public int UID { get; set; }
        public DeviceInformation DeviceId { get; set; }


        public event OnRecordNewDataDel OnRecordNewData;

        private DSRecorder waveInRecorder;

        private delegate void StartRecordingDel(AudioID aid);

        /// <summary>
        /// Starts recording
        /// </summary>
        public void StartRecording(AudioID aid)
        {
            // A null AudioID is ignored: no session starts and no state event is raised.
            if (aid == null) return;

            lock (this)
            {
                // Ends any previous session and cancels a pending delayed stop. With keepMicOpen,
                // the existing recorder survives this call.
                ForceStop();

                // A kept-open device that has delivered nothing for more than 10 seconds (say, its
                // last buffer arrived 12 s ago) is thrown away here, and the block below then
                // builds a fresh one. A first start is unaffected because the recorder is still
                // null then.
                if (keepMicOpen &&
                    waveInRecorder != null &&
                    (DateTime.Now.Subtract(lastPacketRx).TotalSeconds > 10))
                {
                    FileLogLib.FileLog.Error("StartRecording_Internal: No data returned. Resetting mic");

                    DisposeRecorder();
                }

                IsRecording = true;
                gotLastPacket = false;
                packetCounter = 0;

                this.aid = aid;

                filterCollection.ResetFilters();
                try
                {
                    // A recorder is built only when none exists or the mic is not kept open.
                    // Otherwise, capture simply continues and only the session flags above change.
                    if (waveInRecorder == null || !keepMicOpen)
                    {
                        SlimDX.Multimedia.WaveFormat waveFormat = new SlimDX.Multimedia.WaveFormat();
                        waveFormat.FormatTag = SlimDX.Multimedia.WaveFormatTag.Pcm;
                        waveFormat.SamplesPerSecond = ( int )AudioFormat.sampleRate;
                        waveFormat.BitsPerSample = ( short )AudioFormat.bitsPerSample;
                        waveFormat.Channels = ( short )1;
                        // Here the division by 8 comes before the multiplication by channels: 16
                        // bits give 16/8*1 = 2 bytes, so at 8000 Hz the rate is 16000 bytes per
                        // second.
                        waveFormat.BlockAlignment = ( short )(waveFormat.BitsPerSample / 8 * waveFormat.Channels );
                        waveFormat.AverageBytesPerSecond = waveFormat.SamplesPerSecond * waveFormat.BlockAlignment;

                        // Three buffers of bufferLen are used, and callbacks arrive through the
                        // thread-pool notification manager. The data handler is attached before
                        // Start.
                        waveInRecorder = new DSRecorder(DeviceId, waveFormat, 
                            3, 
                            bufferLen, ThreadPoolNotificationManager.Instance);

                        this.waveInRecorder.OnRecordData += new OnRecordDataDel(this.waveInRecorder_OnRecordData);
                        if (LogDebug)
                        {
                            FileLogLib.FileLog.Debug("VOIP_Recorder.StartRecording()");
                        }

                        dataEvent.Reset();

                        waveInRecorder.Start();
                    }
                }
                catch (Exception err)
                {
                    // On failure, the partly built recorder is released before the exception is
                    // thrown again to the caller.
                    FileLogLib.FileLog.Error("VOIP_Recorder.StartRecording: " + err.ToString());
                    DisposeRecorder();
                    throw err;
                }

                dataEvent.Reset();
            }
            // Called outside the lock, this raises the RECORDING event when the state was IDLE.
            UpdateState();
        }

        /// <summary>
        /// Runs on the notification thread for every captured buffer.
        /// </summary>
        void waveInRecorder_OnRecordData(byte[] data)
        {
            lastPacketRx = DateTime.Now;
            // Without keepMicOpen, every buffer passes. With keepMicOpen, buffers pass while
            // recording, and after a stop exactly one more passes: that one finds IsRecording
            // false and gotLastPacket false, sets the flag, and later buffers then fail this test.
            if (!keepMicOpen || (keepMicOpen && (IsRecording || !gotLastPacket)))
            {
                if (!IsRecording)
                {
                    //stop recording after the last bit of data after we have stopped the recording
                    gotLastPacket = true;
                }

                // Empty buffers are skipped, and a filter result of zero length is neither raised
                // nor counted.
                if (data.Length > 0)
                {
                    dataEvent.Set();
                    byte[] pkt = filterCollection.ApplyFilters(data,(int)AudioFormat.bitsPerSample);
                    if (pkt.Length > 0)
                    {
                        if (OnRecordNewData != null)
                            OnRecordNewData(this, aid, pkt, packetCounter);
                        packetCounter++;
                    }
                }
            }
        }


        /// <summary>
        /// After waiting for RecordOverTimeMs, it will stop the mic.
        /// </summary>
        public void StopRecording()
        {
            // A positive delay keeps capture running: for 500 ms, the timer fires after 500 ms and
            // then calls ForceStop. Calling this again before then discards the old timer and
            // restarts the delay.
            if (RecordOvertimeMs > 0)
            {
                lock (this)
                {
                    DestroyStopTimer();
                    //start a timer that will stop the recording
                    stopTimer = new System.Threading.Timer(new TimerCallback(StopTimerCallback), null, RecordOvertimeMs, RecordOvertimeMs);
                }
            }
            else
            {
                // With a zero or negative delay, any pending timer is cancelled and the stop
                // happens immediately on the caller's thread.
                DestroyStopTimer();
                StopTimerCallback(null);
            }
        }

        /// <summary>
        /// Destroying the timer first means the periodic timer does not fire a second time after
        /// this callback.
        /// </summary>
        void StopTimerCallback(Object state)
        {
            DestroyStopTimer();
            ForceStop();
        }

        private void DestroyStopTimer()
        {
            // The lock is re-entrant, so this works both alone and from inside StopRecording's own
            // lock.
            lock (this)
            {
                if (stopTimer != null)
                {
                    stopTimer.Dispose();
                    stopTimer = null;
                }
            }
        }

        public void ForceStop()
        {
            if (LogDebug)
            {
                FileLogLib.FileLog.Debug("VOIP_Recorder.ForceStop()");
            }
            dataEvent.Set();
            DestroyStopTimer();

            IsRecording = false;

            try
            {
                // With keepMicOpen, the device keeps capturing, and waveInRecorder_OnRecordData
                // decides which late buffers still go out.
                if (!keepMicOpen)
                {
                    DisposeRecorder();
                }
            }
            catch (Exception err) { FileLogLib.FileLog.Error("ForceStop: " + err.ToString()); }

            UpdateState();
        }

        /// <summary>
        /// Detaches the handler before disposing, so no further buffers reach this instance. A
        /// failure in either step is logged, and the field is cleared regardless.
        /// </summary>
        private void DisposeRecorder()
        {
            lock (this)
            {
                try
                {
                    if (waveInRecorder != null)
                    {
                        waveInRecorder.OnRecordData -= this.waveInRecorder_OnRecordData;
                        waveInRecorder.Dispose();
                    }
                }
                catch (Exception err) { FileLogLib.FileLog.Error("DisposeRecorder: " + err.ToString()); }
                waveInRecorder = null;
            }
        }

        #region IAudioInput Members

        /// <summary>
        /// Starts as IDLE from the constructor and changes only inside UpdateState.
        /// </summary>
        public RECORDERSTATE state
        {
            get;
            private set;
        }

        public event OnRecorderStateChangeDel OnRecorderStateChange;


        /// <summary>
        /// Raises OnRecorderStateChange only when IsRecording and state disagree, so repeated calls
        /// after a transition raise nothing.
        /// </summary>
        public void UpdateState()
        {
            if (IsRecording && (state != RECORDERSTATE.RECORDING))
            {
                state = RECORDERSTATE.RECORDING;
                if (OnRecorderStateChange != null)
                    OnRecorderStateChange(state, aid);
            }
            if (!IsRecording && (state != RECORDERSTATE.IDLE))
            {
                this.state = RECORDERSTATE.IDLE;
                if (OnRecorderStateChange != null)
                    OnRecorderStateChange(state, aid);
            }
        }

        /// <summary>
        /// Replaced at each StartRecording and kept after the stop, so the IDLE event carries the
        /// id of the session that just ended.
        /// </summary>
        public AudioID aid { get; private set; }
        /// <summary>
        /// Set once in the constructor and reused each time a new DSRecorder is created.
        /// </summary>
        TimeSpan bufferLen;

        #endregion
    }

}
