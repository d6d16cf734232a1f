/*
 * Talks to radios over UDP to request GPS locations and to read their location reports. Connect
 * opens the socket on a port that is also used as the destination port for every request, so it
 * must run before any send method; otherwise the send fails on a null socket. Each request is
 * built as a byte message, addressed to the radio's private address and announced through
 * OnLocationSend. Incoming datagrams are parsed into LRRPDocument objects, matched to a radio by
 * source address and reported through OnLocationReceive. pollRadioHash holds per-radio polling
 * times and the last report, and every access to it is locked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MototrboProtocols;
using System.Timers;
using System.Net;
using AsyncSocket;
using FileLogLib;
using System.Threading;
using System.IO;

namespace TurboVUi.Radio_Adapters.MotoTrbo
{
    /// <summary>
    /// This class is not thread safe, so ensure consumers of this class use appropriate locking techniques
    /// </summary>
    public class MotoTrboGPS
    {
        private const string GPS_LOG = "GPS";

        public event MototrboProtocols.OnLocationReceiveDel OnLocationReceive;
        public event MototrboProtocols.OnLocationSendDel OnLocationSend;

        private readonly Dictionary<uint, RadioPollStruct> pollRadioHash;//hash of (radioid, RadioPollStruct) for manual gps polling
        private readonly Random random;
        private readonly System.Timers.Timer maintenanceTimer;
        private AsyncSocket.UDPAsyncSocket socket;
        private int port;

        public MotoTrboGPS()
        {
            this.maintenanceTimer = new System.Timers.Timer();
            this.pollRadioHash = new Dictionary<uint, RadioPollStruct>();
            random = new Random();
            port = 0;

            maintenanceTimer.Interval = 4000;
            maintenanceTimer.Start();
        }

        public void Dispose()
        {
            Disconnect();
        }

        public void Disconnect()
        {
            // The handler is removed before disposing and the field is cleared. Repeated calls,
            // including the one Connect makes first, then do nothing when no socket is open.
            if (this.socket != null)
            {
                socket.OnReceiveData -= new OnUDPAsyncSocketReceiveDataDel(socket_OnReceiveData);
                socket.Dispose();
                socket = null;
            }
        }

        public void Connect(int port)
        {
            // Dropping the old socket first means a second Connect moves to the new port instead
            // of leaving two listeners raising events.
            Disconnect();
            this.port = port;

            socket = new UDPAsyncSocket(port);
            socket.OnReceiveData += new OnUDPAsyncSocketReceiveDataDel(socket_OnReceiveData);
        }

        public void ImmediateLocationRequest(uint radioId)
        {
            string msg = "Tx GPS Immediate Request: " + radioId;

            System.Console.WriteLine(msg);
            FileLog.Debug(GPS_LOG, msg);

            //Update polling hash - polling isn't needed for immediate requests, but do this so that we know that the radio may be issuing triggered responses and we
            //will treat their responses appropriately (consider them triggered responses until we stop the trigger or the radio becomes unreachable)
            lock (pollRadioHash)
            {
                // Only radios already in the hash get their poll time refreshed; nothing is added
                // here.
                if (pollRadioHash.ContainsKey(radioId))
                {
                    RadioPollStruct poll = pollRadioHash[radioId];

                    poll.lastPolled = DateTime.Now;
                }
            }

            string privateAddress = MototrboProtocols.MototrboNetworkConfig.GetPrivateAddress(radioId);

            byte[] data = new byte[] { 0x05, 0x08, 0x22, 0x04, 0x00, 0x00, 0x00, 0x00, 0x51, 0x62 };

            // The random request id fills bytes 4 to 7 in the reverse of BitConverter's order. On
            // a little-endian host this puts the most significant byte first.
            byte[] idBytes = BitConverter.GetBytes(GetUniqueRequestId());

            data[4] = idBytes[3];
            data[5] = idBytes[2];
            data[6] = idBytes[1];
            data[7] = idBytes[0];

            IPEndPoint end = new IPEndPoint(IPAddress.Parse(privateAddress), port);

            socket.SendAsync(data, end);

            // The event fires once the send call returns, so it records that a request was issued,
            // not that the radio answered.
            if (OnLocationSend != null)
            {
                OnLocationSend(radioId, MototrboProtocols.LRRPDocumentMsg.Report, MototrboProtocols.LRRPDocumentType.Request);
            }
        }

        //unique for this instance
        private uint GetUniqueRequestId()
        {
            // Random.Next gives 0 up to int.MaxValue - 1, so the top bit of the id is never set
            // and ids can repeat.
            return (uint)random.Next();
        }

        public void SendTriggeredLocationRequest(uint radioId, TimeSpan triggerFrequency)
        {
            string msg = "Tx GPS Triggered Request: " + radioId;

            System.Console.WriteLine(msg);
            FileLog.Debug(GPS_LOG, msg);

            string privateAddress = MototrboProtocols.MototrboNetworkConfig.GetPrivateAddress(radioId);

            // The message is built in a MemoryStream because the encoded trigger period varies in
            // length. The size byte is only known once all bytes are written.
            using (MemoryStream stream = new MemoryStream())
            {
                //create a short data trigger message
                stream.WriteByte(LRRPDocumentDef.GetToken(LRRPDocumentMsg.TriggerStart, LRRPDocumentType.Request, false));
                stream.WriteByte(0x00);//overwrite size later
                stream.WriteByte(0x22);
                byte[] opaqueBytes = LRRPBinaryEncoding.OpaqueValToBytes(this.TriggeredPollRequestId);
                stream.Write(opaqueBytes, 0, opaqueBytes.Length);
                stream.WriteByte(0x52); //header 2
                stream.WriteByte(0x62); //body 1
                stream.WriteByte(0x34); //body 2
                stream.WriteByte(0x31); //body 3
                // The period is sent in whole seconds because the cast truncates TotalSeconds:
                // 90.7 s becomes 90, and anything under one second becomes 0.
                byte[] uintBytes = LRRPBinaryEncoding.UIntVarToBytes((uint)triggerFrequency.TotalSeconds);
                stream.Write(uintBytes, 0, uintBytes.Length); //length
                byte[] returnArray = stream.ToArray();

                // The second byte counts the bytes after the first two. For example, a 12-byte
                // message gets 10.
                returnArray[1] = (byte)(returnArray.Length - 2); //Set the length byte (based on the array length)
                IPEndPoint end = new IPEndPoint(IPAddress.Parse(privateAddress), port);

                socket.SendAsync(returnArray, end);
            }

            if (OnLocationSend != null)
            {
                OnLocationSend(radioId, LRRPDocumentMsg.TriggerStart, LRRPDocumentType.Request);
            }
        }

        public void SendTriggeredLocationStop(uint radioId)
        {
            string msg = "Tx GPS Trigger Stop: " + radioId;

            System.Console.WriteLine(msg);
            FileLog.Debug(GPS_LOG, msg);

            string privateAddress = MototrboProtocols.MototrboNetworkConfig.GetPrivateAddress(radioId);

            using (MemoryStream stream = new MemoryStream())
            {
                //overwrite length byte later
                //create a short data trigger message
                stream.WriteByte(LRRPDocumentDef.GetToken(LRRPDocumentMsg.TriggerStop, LRRPDocumentType.Request, false));
                stream.WriteByte(0x00);
                stream.WriteByte(0x22);
                // Carries the same opaque value the start message sends, so both messages name the
                // same triggered request.
                byte[] opaqueBytes = LRRPBinaryEncoding.OpaqueValToBytes(this.TriggeredPollRequestId);
                stream.Write(opaqueBytes, 0, opaqueBytes.Length);
                byte[] returnArray = stream.ToArray();

                returnArray[1] = (byte)(returnArray.Length - 2); //Set the length byte (based on the array length)
                IPEndPoint end = new IPEndPoint(IPAddress.Parse(privateAddress), port);

                socket.SendAsync(returnArray, end);
            }

            if (OnLocationSend != null)
            {
                OnLocationSend(radioId, LRRPDocumentMsg.TriggerStop, LRRPDocumentType.Request);
            }
        }

        /// <summary>
        /// This is the opaque value used for triggered structures
        /// </summary>
        private uint TriggeredPollRequestId
        {
            get
            {
                // This fixed value is shared by the triggered start and stop messages, so changing
                // it changes both.
                return 250;
            }
        }

        private void ProcessIncomingData(uint srcRadioId, LRRPDocument doc)
        {
            string msg = "Rx GPS (" + srcRadioId + "):  " + doc;

            FileLog.Debug(GPS_LOG, msg);
            System.Console.WriteLine(msg);

            // Only responses whose body is a location report go further. Requests and other bodies
            // are logged above and then dropped.
            if (doc.DocumentDef.Type == LRRPDocumentType.Response && doc.DocumentBody is LRRPReportDocumentBody)
            {
                LRRPReportDocumentBody body = (LRRPReportDocumentBody)doc.DocumentBody;

                if (doc.DocumentDef.Msg == LRRPDocumentMsg.Report || doc.DocumentDef.Msg == LRRPDocumentMsg.TriggerStart)
                {
                    //persist poll stuff
                    lock (pollRadioHash)
                    {
                        // Reports from radios not in the hash still raise OnLocationReceive below;
                        // only the stored state is skipped.
                        if (pollRadioHash.ContainsKey(srcRadioId))
                        {//tracking this radioId

                            RadioPollStruct poll = pollRadioHash[srcRadioId];

                            poll.locationReport = body;
                            poll.lastReponseTime = DateTime.Now;

                            // TriggerStart responses also stamp lastTriggeredLocationTime. Report
                            // responses set only the stored report and the response time.
                            if (doc.DocumentDef.Msg == LRRPDocumentMsg.TriggerStart && doc.DocumentDef.Type == LRRPDocumentType.Response)
                            {//this is a triggered location report
                                poll.lastTriggeredLocationTime = DateTime.Now;
                            }
                        }
                    }

                    //notify major event
                    if (OnLocationReceive != null) OnLocationReceive(srcRadioId, doc.DocumentDef.Msg, doc.DocumentDef.Type, body);
                }
            }
        }

        private void socket_OnReceiveData(AsyncSocket.UDPAsyncSocket asyncSocket, byte[] data, IPEndPoint remoteEndPoint, IPAddress interfaceIP)
        {
            // Empty datagrams are logged to the GPS log and skipped before any parsing.
            if (data.Length > 0)
            {
                // The try also covers ProcessIncomingData and the event handlers it calls. An
                // exception from a subscriber is therefore logged here as a parse failure, to the
                // default log rather than GPS_LOG.
                try
                {
                    // Only the sender's IP address decides which radio the report belongs to; the
                    // source port is not used.
                    uint srcRadioId = MototrboProtocols.MototrboNetworkConfig.GetRadioIdFromAddress(remoteEndPoint.Address);

                    LRRPDocument doc = new LRRPDocument(data);

                    ProcessIncomingData(srcRadioId, doc);
                }
                catch (Exception e)
                {
                    FileLog.Error("LRRPDocument parse failure: " + e.Message);
                }
            }
            else
            {
                FileLog.Warning(GPS_LOG, "Received empty packet from " + remoteEndPoint);
            }
        }
    }
}
