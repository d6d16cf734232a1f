/*
 * Holds a message queued from one user to another, along with its send time and a client ID, all
 * checked and set once in the constructor and read-only outside the class.
 */
using System;

namespace TurboVUi
{
    public class QueuedTMS
    {
        public string Message { get; private set; }
        public User FromUser { get; private set; }
        public User ToUser { get; private set; }
        public DateTime SendAtTime { get; private set; }
        public UInt32 ClientID { get; private set; }

        public QueuedTMS(User toUser, User fromUser, string message, DateTime scheduledSendTime, UInt32 clientID)
        {
            if (toUser == null) throw new ArgumentNullException("toUser");
            if (fromUser == null) throw new ArgumentNullException("fromUser");
            // An empty or whitespace-only message, not just null, throws ArgumentNullException;
            // the send time and client ID are stored without checks.
            if (String.IsNullOrWhiteSpace(message)) throw new ArgumentNullException("message");

            ClientID = clientID;
            ToUser = toUser;
            FromUser = fromUser;
            Message = message;
            SendAtTime = scheduledSendTime;
            
        }
        
    }
}
