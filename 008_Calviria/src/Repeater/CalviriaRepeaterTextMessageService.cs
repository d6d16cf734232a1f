/*
 * Connects a repeater service connection to application code for private and group text messages.
 * The constructor subscribes to the connection's PacketReceived event. Incoming payloads are
 * routed by type into four events: received private texts, received group texts, and send results
 * built from private and group acks. Outgoing texts take a number from a lock-guarded counter and
 * go out through safeSend. The caller matches a later result event to its send by that sequence
 * number. Dispose detaches the handler again.
 */
using System;
using Calviria.Repeater;
using System.Net;
using Calviria.Services.TextMessaging;
using Calviria.Services;

namespace Calviria.Repeater
{
    public class CalviriaRepeaterTextMessageService : IDisposable
    {
        /// <summary>
        /// Outcome of a group send, reported through SendGroupTextResult; GroupId and
        /// SequenceNumber come from the group ack, or from the request itself when the connection
        /// was down.
        /// </summary>
        public class GroupTextSendResult
        {
            public uint GroupId
            {
                get;
                private set;
            }

            public uint SequenceNumber
            {
                get;
                private set;
            }

            public GroupTextSendResult(uint groupId, uint sequenceNumber)
            {
                GroupId = groupId;
                SequenceNumber = sequenceNumber;
            }
        }

        /// <summary>
        /// A group text as received, where To is the numeric group id rather than an address.
        /// </summary>
        public class GroupTextMessageInfo
        {
            public string Message
            {
                get;
                private set;
            }

            public IPAddress From
            {
                get;
                private set;
            }

            public uint To
            {
                get;
                private set;
            }

            public uint SequenceNumber
            {
                get;
                private set;
            }

            public GroupTextMessageInfo(string msg, IPAddress from, uint to, uint sequence)
            {
                Message = msg;
                From = from;
                To = to;
                SequenceNumber = sequence;
            }
        }

        /// <summary>
        /// Outcome of a private send; From and To are taken from the ack's source and destination,
        /// or from this service's address and the requested destination on the disconnected path.
        /// </summary>
        public class PrivateTextSendResult
        {
            public IPAddress From
            {
                get;
                private set;
            }

            public IPAddress To
            {
                get;
                private set;
            }

            public uint SequenceNumber
            {
                get;
                private set;
            }

            public PrivateTextSendResult(IPAddress from, IPAddress to, uint sequence)
            {
                From = from;
                To = to;
                SequenceNumber = sequence;
            }
        }

        /// <summary>
        /// A private text as received; it is built only after this service has already answered the
        /// sender with an OK ack.
        /// </summary>
        public class PrivateTextMessageInfo
        {
            public string Message
            {
                get;
                private set;
            }

            public IPAddress From
            {
                get;
                private set;
            }

            public IPAddress To
            {
                get;
                private set;
            }

            public uint SequenceNumber
            {
                get;
                private set;
            }

            public PrivateTextMessageInfo(string msg, IPAddress from, IPAddress to, uint sequence)
            {
                Message = msg;
                From = from;
                To = to;
                SequenceNumber = sequence;
            }
        }

        public event ReceivedCalviriaTextMessageHandler PrivateTextReceived;
        public event SendPrivateMessageResultHandler SendPrivateTextResult;

        public event ReceivedCalviriaGroupTextMessageHandler GroupTextReceived;
        public event SendGroupMessageResultHandler SendGroupTextResult;


        private readonly ICalviriaRepeaterServiceConnection connection;
        private readonly IPAddress srcAddress;

        /// <summary>
        /// Next number handed out by nextSequence; it starts at 1 and is shared by private and
        /// group sends.
        /// </summary>
        private uint sequenceNumber;

        /// <summary>
        /// Subscribes at once, so packets arriving before any handler is attached are still
        /// processed and private texts are still acked, but no event fires for them.
        /// </summary>
        public CalviriaRepeaterTextMessageService(ICalviriaRepeaterServiceConnection connection, IPAddress srcAddress)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            if (srcAddress == null) throw new ArgumentNullException("srcAddress");

            this.connection = connection;
            this.srcAddress = srcAddress;

            sequenceNumber = 1;

            RegisterListeners();
        }



        private void RegisterListeners()
        {
            connection.PacketReceived += connection_PacketReceived;
        }


        private void UnregisterListeners()
        {
            connection.PacketReceived -= connection_PacketReceived;
        }



        /// <summary>
        /// Dispatches on the runtime type of the payload; payloads of any other type are ignored
        /// without logging.
        /// </summary>
        private void connection_PacketReceived(ICalviriaRepeaterServiceConnection connection, HSTRPPacket packet)
        {
            object payload = packet.Payload;
            if (payload is Calviria.Services.TextMessaging.PrivateMessageAck)
            {
                Calviria.Services.TextMessaging.PrivateMessageAck pcktAck = payload as Calviria.Services.TextMessaging.PrivateMessageAck;

                // Only TmsResultCode.OK counts as acknowledged; every other code reports false and
                // is logged with its sequence and destination.
                bool textWasAcknowledged = true;
                if (pcktAck.ResultCode != TmsResultCode.OK)
                {
                    textWasAcknowledged = false;
                    log("CalviriaTextMessageManager: text was not acknowledged, seq=" + pcktAck.SequenceId + " dst=" + pcktAck.DestinationIp + " result=" + pcktAck.ResultCode);
                }

                OnSendPrivateTextResult(new PrivateTextSendResult(pcktAck.SourceIp, pcktAck.DestinationIp, pcktAck.SequenceId), textWasAcknowledged);
            }
            else if (payload is Calviria.Services.TextMessaging.PrivateMessageTransmission)
            {
                Calviria.Services.TextMessaging.PrivateMessageTransmission pcktTransmission = payload as Calviria.Services.TextMessaging.PrivateMessageTransmission;

                // Replies to the sender's SourceIp with this service's own address and an OK code,
                // echoing the sender's sequence id so the sender can match it.
                Calviria.Services.TextMessaging.PrivateMessageAck resp = new Calviria.Services.TextMessaging.PrivateMessageAck(pcktTransmission.SequenceId, pcktTransmission.SourceIp, srcAddress, TmsResultCode.OK);
                // The ack is sent before handlers run, so acknowledgment does not depend on what
                // subscribers do or whether any exist.
                safeSend(resp);

                PrivateTextMessageInfo info = new PrivateTextMessageInfo(pcktTransmission.TextMessage, pcktTransmission.SourceIp, pcktTransmission.DestinationIp, pcktTransmission.SequenceId);

                OnPrivateTextMessageReceived(info);
            }
            else if (payload is Calviria.Services.TextMessaging.GroupMessageTransmission)
            {
                Calviria.Services.TextMessaging.GroupMessageTransmission grpTrans = payload as Calviria.Services.TextMessaging.GroupMessageTransmission;
                
                
                // Group transmissions get no ack reply here; they are only surfaced to
                // subscribers.
                GroupTextMessageInfo info = new GroupTextMessageInfo(grpTrans.TextMessage, grpTrans.SourceIp, grpTrans.GroupId, grpTrans.SequenceId);
                OnGroupTextMessageReceived(info);
            }
            else if (payload is Calviria.Services.TextMessaging.GroupMessageAck)
            {
                Calviria.Services.TextMessaging.GroupMessageAck grpAck = payload as Calviria.Services.TextMessaging.GroupMessageAck;
                
                bool sentSuccessfull = true;
                
                if(grpAck.Result != TmsResultCode.OK )
                {
                    sentSuccessfull = false;
                    log("CalviriaTextMessageManager: Failed to send group message : " + grpAck.Result);
                }

                GroupTextSendResult info = new GroupTextSendResult(grpAck.GroupId, grpAck.SequenceNumber);

                OnSendGroupTextResult(info, sentSuccessfull);
            }

        }



        /// <summary>
        /// synchronized sequence number
        /// </summary>
        /// <returns></returns>
        private uint nextSequence()
        {
            // Returns the current value and then increments, so the first call yields 1 and the
            // second 2; the lock keeps concurrent senders from getting the same number.
            uint result;
            lock (this)
            {
                result = sequenceNumber;
                sequenceNumber++;
            }
            return result;
        }



        /// <summary>
        /// When disconnected the payload is dropped with no log and no result event, and only
        /// IOException is caught, so any other exception from SendPacket reaches the caller or the
        /// packet handler.
        /// </summary>
        private void safeSend(object payload)
        {
            if (connection.IsConnected)
            {
                try
                {
                    connection.SendPacket(HSTRPType.None, payload);
                }
                catch (System.IO.IOException ex)
                {
                    log("CalviriaRepeaterTextMessageManager.safeSend: Exception sending " + payload + "\n" + ex);
                }
            }
        }

        private void log(string msg)
        {
            CalviriaLogger.Debug(msg);
        }

        /// <summary>
        /// Sends a text to the specified destination address.
        /// </summary>
        /// <param name="dstAddress">destination address</param>
        /// <param name="text">message to send</param>
        /// <returns>the sequence id number of the sent message. Use this number to keep track
        /// of whether the message was acknowledged by the destination radio.</returns>
        public uint? SendPrivateText(IPAddress dstAddress, string text)
        {
            // The number is taken before the connection check, so a failed send still uses one up
            // and the failure event carries it.
            uint seq = nextSequence();
            if (!connection.IsConnected)
            {
                log("CalviriaTextMessageManager: tried to send private text when Text service disconnected");
                // A disconnected send is reported twice: once as a false result event, and once as
                // the null return value.
                OnSendPrivateTextResult(new PrivateTextSendResult(srcAddress, dstAddress, seq), false);
                return null;
            }
            PrivateMessageTransmission text_to_send = new PrivateMessageTransmission(seq, dstAddress, srcAddress, text);
            safeSend(text_to_send);
            // A non-null return only means the packet was handed to safeSend; delivery is
            // confirmed later through SendPrivateTextResult with this same number.
            return seq;
        }


        /// <summary>
        /// Sends the text to the specified group id.
        /// </summary>
        /// <param name="groupId">group id</param>
        /// <param name="text">message to send</param>
        public void SendGroupText( uint groupId, string text) {
            // Nothing is returned, so the caller learns the sequence number only from the
            // SendGroupTextResult event.
            uint seq = nextSequence() ;
            if (!connection.IsConnected)
            {
                log("CalviriaTextMessageManager: tried to send group text when Text service disconnected");
                OnSendGroupTextResult( new GroupTextSendResult(groupId, seq) , false );
            }
            else
            {
                GroupMessageTransmission group_to_send = new GroupMessageTransmission(seq, groupId , srcAddress , text );
                safeSend(group_to_send);
            }
        }

        /// <summary>
        /// Each On method raises its event only when a handler is attached; being protected,
        /// subclasses can raise the events too.
        /// </summary>
        protected void OnPrivateTextMessageReceived(PrivateTextMessageInfo info)
        {
            if (PrivateTextReceived != null)
            {
                PrivateTextReceived(this, info);
            }
        }

        protected void OnSendPrivateTextResult(PrivateTextSendResult info, bool acknowledged)
        {
            if (SendPrivateTextResult != null)
            {
                SendPrivateTextResult(this, info, acknowledged);
            }
        }

        protected void OnGroupTextMessageReceived(GroupTextMessageInfo info)
        {
            if (GroupTextReceived != null)
            {
                GroupTextReceived(this, info);
            }
        }

        protected void OnSendGroupTextResult(GroupTextSendResult info, bool sentSuccessfully)
        {
            if (SendGroupTextResult != null)
            {
                SendGroupTextResult(this, info, sentSuccessfully);
            }
        }



        /// <summary>
        /// Only detaches from the connection's PacketReceived event; the connection itself is left
        /// open, and results for messages still in flight are no longer reported.
        /// </summary>
        public void Dispose()
        {
            UnregisterListeners();
        }
    }

}
