using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AsyncSocket;
using AudioCodecManager;
using FileLogLib;
using PriroDex;
using Shared.GlobalAudioSettings;
using TurboVUi.Radio_Adapters.ProxyAdapter;

namespace TurboVUi
{
    /// <summary>
    /// Calls and their audio: a client's (or a patched gateway's) call keys the radio, plays on its
    /// output and goes to the other dispatchers and the patches; the radio's received audio goes
    /// to the dispatchers and the patches. Each client gets a stream in the compression it asked
    /// for at login. Audio from a patch is not sent on to the patches, which would send it back.
    /// </summary>
    public partial class TurboVUi_Gateway_Server
    {
        /// <summary>
        /// A stream to a set of clients, with a GSM encoder for each client that asked for GSM.
        /// </summary>
        class ClientStream
        {
            public SocketConnection[] To;
            public readonly Dictionary<SocketConnection, ACMConvertStream> Encoders = new Dictionary<SocketConnection, ACMConvertStream>();
        }

        class TxCall
        {
            public SocketConnection Source;
            public Timer Timeout;
            public ClientStream Stream;
            public AudioStreamBeginMsg Begin;
        }

        readonly Dictionary<AudioID, TxCall> txCalls = new Dictionary<AudioID, TxCall>();
        ZenroBexAudioManager audioManager;
        AudioID rxAid;
        AudioStreamBeginMsg rxBegin;
        ClientStream rxStream;
        ushort rxStreamId;
        Timer audioLogCleanupTimer;

        void JoinAudio()
        {
            var l = Listener;
            l.RegisterObject<RequestToSendAudioMsg>(OnRequestToSendAudio);
            // In order: the default dispatch is asynchronous.
            l.RegisterObject<AudioStreamBeginMsg>(OnAudioStreamBegin, false);
            l.RegisterObject<AudioStreamDataMsg>(OnAudioStreamData, false);
            l.RegisterObject<AudioStreamEndMsg>((c, m, d) => EndTxCall(m.aid, c), false);
            l.RegisterObject<CallAlertMsg>((c, m, d) => l.SendObjectTo(c, new CallAlertReplyMsg(iRadioProxy.Call.CallAlert((uint)m.user.id))));
            l.RegisterObject<ExitCallAlertMsg>((c, m, d) => iRadioProxy.Call.EndCall());
            l.RegisterObject<PatchUpdateMsg>((c, m, d) => patchManager.UpdatePatch(m.patchId, m.connections));

            // The audio log keeps AudioLogSaveFileHours of calls, checked every AudioLogCleanupPeriodMins.
            var s = GlobalServerSettings.ServerSettings;
            audioLogCleanupTimer = new Timer(Logged(() =>
            {
                if (Directory.Exists(s.AudioLogPath))
                    foreach (var file in new DirectoryInfo(s.AudioLogPath).GetFiles("*.wav").Where(f => f.LastWriteTimeUtc < DateTime.UtcNow.AddHours(-s.AudioLogSaveFileHours)))
                        file.Delete();
            }), null, TimeSpan.Zero, TimeSpan.FromMinutes(s.AudioLogCleanupPeriodMins));
        }

        /// <summary>
        /// The persistent patch of the settings (licence option), under the gateway's own id.
        /// </summary>
        internal void StartPersistentPatch()
        {
            patchManager.UpdatePatch(Listener.GatewayId.id, GlobalServerSettings.ServerSettings.PatchConnections);
        }

        /// <summary>
        /// Work on a thread of a timer, device or queue, its failures logged (an exception there
        /// would end the program).
        /// </summary>
        static void RunLogged(Action work)
        {
            try { work(); }
            catch (Exception e) { FileLog.Error(e.ToString()); }
        }

        static TimerCallback Logged(Action work)
        {
            return state => RunLogged(work);
        }

        bool FromPatch(SocketConnection c)
        {
            var info = Listener.GetUserInformation(c);
            return info != null && info.License_type == LICENSE_TYPE.CONTROL_ROOM;
        }

        void JoinRadioAudio(ProxyRadio radio)
        {
            audioManager = new ZenroBexAudioManager(new AudioOutputProcessing(radio.IAudioOutputStreamFactory), true) { AudioLogPath = GlobalServerSettings.ServerSettings.AudioLogPath };
            audioManager.OnSetAudioProperties += data => data.leftVol = data.rightVol = GlobalServerSettings.ServerSettings.AudioTxLevel;
            radio.Call.OnCurrentCallInfoChange += r => { if (r == iRadioProxy) OnCallInfoChange(); };
            // Raised on the sound device's timer thread, where an exception would end the program.
            radio.AudioInput.OnRecordNewData += (s, aid, data, pNum) => RunLogged(() =>
            {
                lock (txCalls)
                    if (!aid.Equals(rxAid))
                        return;
                StreamData(rxStream, aid, (ushort)pNum, data);
                patchManager.PatchAudioData(aid, data);
                SendToRecorder(data, rxBegin.fromUser, rxBegin.toUser, aid);
            });
        }

        /// <summary>
        /// The call's state to the dispatchers; while the radio receives (or monitors, with
        /// RecordMonitor) its audio input is a stream to them.
        /// </summary>
        void OnCallInfoChange()
        {
            var radio = iRadioProxy;
            var info = radio.Call.GetCurrentCallInfo();
            var dir = info.CallDirection;
            SendToDispatchers(new CallStatusChangeMsg(ToCallDirection(dir), ToUser(info.DstId), info.DstId.IdType == RadioIdType.Group ? info.DstId.Id : 0,
                ToUser(info.SrcId), 0, (ushort)radio.Functions.GetCurrentChan().Id, (ushort)radio.Functions.GetCurrentZone().Id));
            bool receiving = dir == RadioCallDirection.Rx || dir == RadioCallDirection.Incomming || (dir == RadioCallDirection.Monitor && GlobalServerSettings.ServerSettings.RecordMonitor);
            lock (txCalls)
            {
                if (receiving && rxAid == null)
                {
                    rxAid = new AudioID { SourceMAC = Listener.MAC, SourceStreamId = ++rxStreamId };
                    rxBegin = new AudioStreamBeginMsg(rxAid, new PCMAudioFormat(AudioSettings.SamplesPerSecond, AudioSettings.BitsPerSample, AudioFormatCompression.NONE),
                        default(AudioStreamType), ToUser(info.DstId), ToUser(info.SrcId), 0, 0);
                    rxStream = StreamBegin(Listener.GetDispatchConnections(), rxBegin);
                    patchManager.PatchCallBegin(rxAid);
                    radio.AudioInput.StartRecording(rxAid);
                }
                else if (!receiving && rxAid != null)
                {
                    radio.AudioInput.StopRecording();
                    StreamEnd(rxStream, rxAid);
                    patchManager.PatchCallEnd();
                    rxAid = null;
                }
            }
        }

        /// <summary>
        /// The reverse of the MotoTrbo call state conversion.
        /// </summary>
        static CALL_DIRECTION ToCallDirection(RadioCallDirection dir)
        {
            switch (dir)
            {
                case RadioCallDirection.Rx: case RadioCallDirection.Monitor: return CALL_DIRECTION.CD_MONITOR;
                case RadioCallDirection.Tx: return CALL_DIRECTION.CD_TRANSMIT;
                case RadioCallDirection.Hang: return CALL_DIRECTION.CD_HANG;
                case RadioCallDirection.Incomming: return CALL_DIRECTION.INBOUND;
                case RadioCallDirection.Outgoing: return CALL_DIRECTION.OUTBOUND;
                default: return CALL_DIRECTION.CD_NO_CALL;
            }
        }

        /// <summary>
        /// The radio call for the user: none named is the default call, a group a group call, id 0
        /// the all-call, else a private call. The reply gives the rate the radio plays; a call the
        /// radio refused is not kept.
        /// </summary>
        void OnRequestToSendAudio(SocketConnection c, RequestToSendAudioMsg m, ReceiveMessageData<RequestToSendAudioMsg> d)
        {
            var call = iRadioProxy.Call;
            var to = m.user;
            bool keyed = to == null || to.IsUnknown ? call.DefaultCall() : to.isGroup ? call.GroupCall((uint)to.id) : to.id == 0 ? call.AllCall() : call.PrivateCall((uint)to.id);
            var timeout = TimeSpan.FromSeconds(GlobalServerSettings.ServerSettings.TransmitTimeout);
            if (keyed)
                lock (txCalls)
                {
                    TxCall replaced;
                    if (txCalls.TryGetValue(m.audioId, out replaced))
                        replaced.Timeout.Dispose();
                    txCalls[m.audioId] = new TxCall { Source = c, Timeout = new Timer(Logged(() => EndTxCall(m.audioId, c)), null, timeout, Timeout.InfiniteTimeSpan) };
                }
            Listener.SendObjectTo(c, new RequestToSendAudioReplyMsg(keyed, AudioSettings.SamplesPerSecond, m.audioDir, to, m.audioId));
            if (keyed && !FromPatch(c))
                patchManager.PatchCallBegin(m.audioId);
        }

        void OnAudioStreamBegin(SocketConnection c, AudioStreamBeginMsg m, ReceiveMessageData<AudioStreamBeginMsg> d)
        {
            TxCall tx;
            lock (txCalls)
                if (!txCalls.TryGetValue(m.aid, out tx) || tx.Source != c || tx.Stream != null)
                    return;
            audioManager.BeginAudio(m.aid, m.audioFormat, true, null, 0, 0, false);
            tx.Begin = m;
            tx.Stream = StreamBegin(Listener.GetDispatchConnections().Where(x => x != c).ToArray(), m);
        }

        /// <summary>
        /// Data of a stream that has not begun, or of another client's, is dropped.
        /// </summary>
        void OnAudioStreamData(SocketConnection c, AudioStreamDataMsg m, ReceiveMessageData<AudioStreamDataMsg> d)
        {
            TxCall tx;
            lock (txCalls)
                if (!txCalls.TryGetValue(m.aid, out tx) || tx.Source != c || tx.Stream == null)
                    return;
            audioManager.AddToPlaybackStream(m.aid, m.data, m.idx);
            StreamData(tx.Stream, m.aid, m.idx, m.data);
            SendToRecorder(m.data, Listener.GetUserInformation(c).User, tx.Begin.toUser, m.aid);
            if (!FromPatch(c))
                patchManager.PatchAudioData(m.aid, m.data);
        }

        /// <summary>
        /// The end of client c's call: from its stream end, or TransmitTimeout after its request.
        /// The radio's call ends with the last client call.
        /// </summary>
        void EndTxCall(AudioID aid, SocketConnection c)
        {
            TxCall tx;
            bool last;
            lock (txCalls)
            {
                if (!txCalls.TryGetValue(aid, out tx) || tx.Source != c)
                    return;
                txCalls.Remove(aid);
                last = txCalls.Count == 0;
            }
            tx.Timeout.Dispose();
            if (last)
                iRadioProxy.Call.EndCall();
            if (tx.Stream != null)
            {
                audioManager.EndAudio(aid);
                StreamEnd(tx.Stream, aid);
            }
            if (!FromPatch(tx.Source))
                patchManager.PatchCallEnd();
        }

        ClientStream StreamBegin(SocketConnection[] to, AudioStreamBeginMsg begin)
        {
            var stream = new ClientStream { To = to };
            var gsmBegin = new AudioStreamBeginMsg(begin.aid, new PCMAudioFormat(begin.audioFormat.sampleRate, 16, AudioFormatCompression.MSGSM610),
                begin.type, begin.toUser, begin.fromUser, begin.radioGroup, begin.crossMuteId);
            foreach (var c in to)
            {
                var info = Listener.GetUserInformation(c);
                bool gsm = info != null && info.RecieveAudioCompression == AudioFormatCompression.MSGSM610;
                if (gsm)
                {
                    var pcm = new ACM_Native.WaveFormatEx { wFormatTag = ACM_Native.WAVE_FORMAT_PCM, nChannels = 1, nSamplesPerSec = begin.audioFormat.sampleRate, wBitsPerSample = 16, nBlockAlign = 2, nAvgBytesPerSec = 2 * begin.audioFormat.sampleRate };
                    lock (stream.Encoders)
                        stream.Encoders[c] = new ACMConvertStream(pcm, ACM.FormatSuggest(pcm, (ushort)ACM_Native.WAVE_FORMAT_GSM610));
                }
                Listener.SendObjectTo(c, gsm ? gsmBegin : begin);
            }
            return stream;
        }

        void StreamData(ClientStream stream, AudioID aid, ushort idx, byte[] pcm)
        {
            foreach (var c in stream.To)
            {
                ACMConvertStream encoder;
                lock (stream.Encoders)
                    stream.Encoders.TryGetValue(c, out encoder);
                byte[] data = encoder == null ? pcm : encoder.ConvertData(pcm);
                if (data != null && data.Length > 0)
                    Listener.SendObjectTo(c, new AudioStreamDataMsg(aid, idx, data));
            }
        }

        void StreamEnd(ClientStream stream, AudioID aid)
        {
            lock (stream.Encoders)
            {
                foreach (var encoder in stream.Encoders.Values)
                    encoder.Dispose();
                stream.Encoders.Clear();
            }
            foreach (var c in stream.To)
                Listener.SendObjectTo(c, new AudioStreamEndMsg(aid));
        }
    }
}
