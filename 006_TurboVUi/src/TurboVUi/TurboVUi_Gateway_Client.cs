using System;
using System.Threading;
using AsyncSocket;
using ValneTia.IO.Streaming;

namespace TurboVUi
{
    public delegate void OnConnectDel(TurboVUi_Gateway_Client client, LoginReply reply);

    /// <summary>
    /// A client of another gateway, as a patch uses it: it logs in as CONTROL_ROOM with its patch
    /// id, keeps the link alive with pings, and sends call audio (request, begin, data, end).
    /// </summary>
    public class TurboVUi_Gateway_Client
    {
        /// <summary>
        /// How the gateway is asked to send audio to clients of this process (at login).
        /// </summary>
        public static AudioFormatCompression AudioFormatCompression = AudioFormatCompression.MSGSM610;

        /// <summary>
        /// The MAC address this client logs in with (a patch gives its own gateway's).
        /// </summary>
        public string MACOverride { get; set; }

        /// <summary>
        /// Whether this client takes the gateway's audio and texts; it has no output for either,
        /// so a patch turns both off.
        /// </summary>
        public bool AllowAudio { get; set; }
        public bool AllowTexts { get; set; }

        /// <summary>
        /// Raised with the gateway's answer to the login.
        /// </summary>
        public event OnConnectDel OnConnect;

        readonly TurboVUiEndPoint endPoint;
        readonly ulong patchId;
        SocketConnection connection;
        Timer pingTimer;

        AudioID transmitAid;
        User transmitTo;
        ushort transmitSampleRate;
        bool streamBegun;
        ushort packetIdx;

        public TurboVUi_Gateway_Client(TurboVUiEndPoint endPoint, ulong patchId)
        {
            MessageTypes.RegisterAll();
            this.endPoint = endPoint;
            this.patchId = patchId;
            MACOverride = "";
            AllowAudio = true;
            AllowTexts = true;
        }

        public bool IsConnected()
        {
            SocketConnection c = connection;
            return c != null && !c.Closed;
        }

        /// <summary>
        /// Connects in the background and logs in; OnConnect follows the gateway's reply.
        /// </summary>
        public void Connect()
        {
            Disconnect();
            var socket = new TCPAsyncSocket(10000, new LinkedListStream());
            socket.OnConnectAttempt += Socket_OnConnectAttempt;
            socket.ConnectAsync(endPoint.Address, endPoint.Port, TimeSpan.FromSeconds(3));
        }

        void Socket_OnConnectAttempt(TCPAsyncSocket socket)
        {
            if (!socket.Connected)
                return;
            var conn = new SocketConnection(socket, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(3));
            conn.OnReceiveMessage += Connection_OnReceiveMessage;
            lock (this)
            {
                connection = conn;
                // The gateway drops a client it has not heard from for 10 s.
                pingTimer = new Timer(state =>
                {
                    if (DateTime.UtcNow - conn.LastTx >= conn.TransmitPingRate)
                        conn.SendPing();
                }, null, 1000, 1000);
            }

            var login = new LoginRequest(LICENSE_TYPE.CONTROL_ROOM, "", "", Environment.UserName, Environment.MachineName,
                new[] { conn.LocalEndPoint.Address.ToString() }, MACOverride, GatewayVersion.Major, GatewayVersion.Minor);
            login.patchId = patchId;
            login.receiveAudioCompression = AudioFormatCompression;
            conn.SendObject(login);
        }

        void Connection_OnReceiveMessage(SocketConnection sockconn, object obj, PacketHeader header, byte[] data)
        {
            LoginReply reply = obj as LoginReply;
            if (reply != null && OnConnect != null)
                OnConnect(this, reply);

            RequestToSendAudioReplyMsg grant = obj as RequestToSendAudioReplyMsg;
            if (grant != null)
            {
                lock (this)
                {
                    if (grant.audioId != null && grant.audioId.Equals(transmitAid))
                    {
                        if (grant.success)
                            transmitSampleRate = grant.sampleRate;
                        else
                            transmitAid = null;
                    }
                }
            }
        }

        public void Disconnect()
        {
            lock (this)
            {
                if (pingTimer != null)
                    pingTimer.Dispose();
                pingTimer = null;
                if (connection != null)
                    connection.Dispose();
                connection = null;
                transmitAid = null;
            }
        }

        /// <summary>
        /// Asks to send the stream aid to toUser. Asking again for the stream already asked for
        /// does nothing; data waits for the gateway's grant, which gives the sample rate.
        /// </summary>
        public void TransmitRequest(AUDIO_DIRECTION direction, User toUser, AudioID aid, object state)
        {
            lock (this)
            {
                if (aid.Equals(transmitAid))
                    return;
                transmitAid = aid;
                transmitTo = toUser;
                transmitSampleRate = 0;
                streamBegun = false;
                packetIdx = 0;
            }
            SendObject(new RequestToSendAudioMsg(direction, toUser, aid));
        }

        /// <summary>
        /// Sends 16-bit PCM of the granted stream; dropped while there is no grant.
        /// </summary>
        public void TransmitData(byte[] pcmData)
        {
            lock (this)
            {
                if (transmitAid == null || transmitSampleRate == 0)
                    return;
                if (!streamBegun)
                {
                    SendObject(new AudioStreamBeginMsg(transmitAid, new PCMAudioFormat(transmitSampleRate, 16, AudioFormatCompression.NONE),
                        default(AudioStreamType), transmitTo, User.CreateUnknownId(), 0, 0));
                    streamBegun = true;
                }
                SendObject(new AudioStreamDataMsg(transmitAid, packetIdx++, pcmData));
            }
        }

        public void EndTransmit()
        {
            lock (this)
            {
                if (streamBegun)
                    SendObject(new AudioStreamEndMsg(transmitAid));
                transmitAid = null;
                streamBegun = false;
            }
        }

        public void SendObject(object obj)
        {
            SocketConnection c = connection;
            if (c != null)
                c.SendObject(obj);
        }
    }
}
