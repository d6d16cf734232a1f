using System.Windows.Forms;

namespace AsyncSocket
{
    /// <summary>
    /// Represents an <see cref="AsyncSocket"/> event handler that is fired whenever a message has 
    /// been successfully read from the socket. 
    /// </summary>
    /// <param name="sockconn">The socket that has sent the message.</param>
    /// <param name="obj">The message object.</param>
    /// <param name="packetHeader">The header of the message.</param>
    /// <param name="data">The raw data of the message.</param>
    public delegate void OnReceiveMessageDel(SocketConnection sockconn, object obj, PacketHeader packetHeader, byte[] data);

    /// <summary>
    /// Typed handler. data carries the header, so the handler can answer the sender through
    /// data.Reply.
    /// </summary>
    public delegate void OnReceiveMessageDel<T>(SocketConnection sockconn, T msg, ReceiveMessageData<T> data);

    /// <summary>
    /// Represents message-specific data that is received when a new message has been deserialized from
    /// a given <see cref="SocketConnection"/>. It provides the object that sent the message, the 
    /// deserialized message, the message header, and the raw data for the message. It is also possible
    /// to reply to the original sender of the message, by using the <see cref="Reply(object)"/> function.
    /// </summary>
    public class ReceiveMessageData<T>
    {
        /// <summary>
        /// Gets the <see cref="SocketConnection"/> over which this message was received.
        /// </summary>
        public SocketConnection SocketConnection { get; private set; }

        /// <summary>
        /// Gets the deserialized message object.
        /// </summary>
        public T Msg { get; private set; }

        /// <summary>
        /// Kept only for Reply, which needs its uid.
        /// </summary>
        PacketHeader header;

        /// <summary>
        /// Gets the raw, received data in bytes of the message object.
        /// </summary>
        public byte[] RawData { get; private set; }

        /// <summary>
        /// Initializes the message data that is provided at the handling of a message.
        /// </summary>
        public ReceiveMessageData(SocketConnection sockconn, T msg, PacketHeader header, byte[] data)
        {
            this.SocketConnection = sockconn;
            this.Msg = msg;
            this.header = header;
            RawData = data;
        }

        /// <summary>
        /// Sends a reply to the original sender through <see cref="AsyncSocket.SocketConnection"/>.
        /// </summary>
        public void Reply(object replyObj)
        {
            // Does nothing without a connection or with a null reply. The uid of the received
            // header goes out with the reply.
            if (this.SocketConnection != null && replyObj != null)
            {
                this.SocketConnection.SendObject(replyObj, header.uid, true);
            }
        }
    }

    /// <summary>
    /// Represents an interface that holds a delegate with information about handling
    /// a certain kind of message.
    /// </summary>
    public abstract class MessageHandleAbs
    {
        /// <summary>
        /// Defines the function that is used to call the delegate of the message handle.
        /// </summary>
        /// <param name="sockconn">The <see cref="SocketConnection"/> over which the message was received.</param>
        /// <param name="msg">The message that was received.</param>
        /// <param name="header">The message header that describes the message.</param>
        /// <param name="data">The raw data of the received message.</param>
        public abstract void Call(SocketConnection sockconn, object msg, PacketHeader header, byte[] data);
    }

    /// <summary>
    /// Represents a generic message handle that contains a handle to a function
    /// that can call a specific callback function that is tied to messages of a
    /// certain type.
    /// </summary>
    public class MessageHandle<T> : MessageHandleAbs
    {
        /// <summary>
        /// The callback function that is invoked when a message of type
        /// <code>T</code> arrives.
        /// </summary>
        OnReceiveMessageDel<T> callback;
        /// <summary>
        /// When set, callbacks made from another thread are marshalled onto the thread of this
        /// control.
        /// </summary>
        Control control;

        /// <summary>
        /// These overloads default callAsync to true.
        /// </summary>
        public MessageHandle(OnReceiveMessageDel<T> callback) : this(null, callback, true) { }
        public MessageHandle(Control control, OnReceiveMessageDel<T> callback) : this(control, callback, true) { }
        public MessageHandle(OnReceiveMessageDel<T> callback, bool callAsync) : this(null, callback, callAsync) { }

        /// <summary>
        /// Default callback behavior is to call the main callback on another thread
        /// </summary>
        bool callAsync = true;

        public MessageHandle(Control control, OnReceiveMessageDel<T> callback, bool callAsync)
        {
            this.callback = callback;
            this.control = control;
            this.callAsync = callAsync;
        }
        
        /// <summary>
        /// Invokes the handler associated with this message handle.
        /// </summary>
        /// <param name="sockconn">The connection through which the message was retrived</param>
        /// <param name="msg">The message object received.</param>
        /// <param name="header">The message header that describes the message.</param>
        /// <param name="rawData">The raw data of the received message.</param>
        public override void Call(SocketConnection sockconn, object msg, PacketHeader header, byte[] rawData)
        {
            // The cast runs even when callback is null. A msg that is not a T throws
            // InvalidCastException here.
            ReceiveMessageData<T> msgData = new ReceiveMessageData<T>(sockconn, (T)msg, header, rawData);

            if (callback != null)
            {
                // InvokeRequired is also false when the handle of the control has not been
                // created. In that case the callback runs off the UI thread.
                if (control != null && control.InvokeRequired)
                {
                    // BeginInvoke queues the callback and returns. Invoke blocks the calling
                    // thread until the handler finishes on the UI thread.
                    if (callAsync)
                        control.BeginInvoke(callback, sockconn, (T)msg, msgData);
                    else
                        control.Invoke(callback, sockconn, (T)msg, msgData);
                }
                else
                {
                    // Runs on a thread-pool thread. EndInvoke is never called, so exceptions from
                    // the handler never reach this caller.
                    if (callAsync)
                        callback.BeginInvoke(sockconn, (T)msg, msgData, null, null);
                    else
                        callback.Invoke(sockconn, (T)msg, msgData);
                }
            }
        }
    }
}
