using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FileLogLib;
using TurboVUi.Radio_Adapters.ProxyAdapter;

namespace TurboVUi
{
  public class TextMessageManager : IDisposable
  {
    private static readonly TimeSpan AckTimeout = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan WaitBetweenFailedSend = TimeSpan.FromSeconds(15);
    private static readonly TimeSpan WaitBetweenTextMessages = TimeSpan.FromSeconds(3);

    private const int MaxAttemptCount = 3;

    /// <summary>
    /// Keeps track of the maximum number of text messages this class will store.
    /// </summary>
    public const int MaxBufferSize = 100;

    private ushort statusID = 0;


    public event TmsStatusUpdateHandler TmsStatusUpdate;
    /// <summary>
    /// Raised when a text message is received on this radio or a slave radio that we are observing.
    /// </summary>
    public event OnReceiveRadioTextMessageDel ReceiveTextMessage;

    private bool active;
    readonly Thread thread;
    private ProxyRadio proxyRadio;
    readonly List<QueuedMessageWrapper> messages;
    readonly ManualResetEvent stopSignal;
    readonly AutoResetEvent receivedAckForTmsID;
    private ushort TmsIDLookingForAckOn;
    /// <summary>
    /// Builds a new TextMessageManager object with the associated radio.
    /// </summary>
    /// <param name="radio">The radio that is attached to this TMS Sender.</param>
    public TextMessageManager(ProxyRadio radio)
    {
      if (radio == null)
        throw new ArgumentNullException("radio");

      this.ProxyRadio = radio;
      this.messages = new List<QueuedMessageWrapper>();
      this.receivedAckForTmsID = new AutoResetEvent(false);
      this.stopSignal = new ManualResetEvent(false);
      this.active = true;
      this.thread = new Thread(tmsThread);
      this.thread.IsBackground = true;
      this.thread.Name = "TMSManager";
      this.thread.Start();
    }
    /// <summary>
    /// The ProxyRadio that future messages will be sent through.
    /// </summary>
    public ProxyRadio ProxyRadio
    {
      get
      {
        return this.proxyRadio;
      }
      set
      {
        if (value == null)
          throw new ArgumentException("ProxyRadio");
        //Unsubscribe from radio events
        if (this.proxyRadio != null)
        {
          // Handlers on the old radio are removed first, so its messages and acks are no longer
          // forwarded once a new radio is set.
          this.proxyRadio.TextMsg.OnReceivePrivateTextMessage -= tmsSender_OnReceiveTextMessage;
          this.proxyRadio.TextMsg.OnReceiveTextMessageAck -= tmsSender_OnReceiveTextMessageAck;
        }
        this.proxyRadio = value;
        this.proxyRadio.TextMsg.OnReceivePrivateTextMessage += tmsSender_OnReceiveTextMessage;
        this.proxyRadio.TextMsg.OnReceiveTextMessageAck += tmsSender_OnReceiveTextMessageAck;

      }
    }

    private void tmsThread(object obj)
    {
      while (this.active)
      {
        //1. Get first message that is available to be sent
        //2. Attempt to send it
        //	a. If no ack is supposed to be expected, repeat attempt until success or max attempts made
        //	b. If ack is expected (private messages), for each attempt, wait until timeout and check during timeout if ack has been received
        //		if not, try another attempt

        QueuedMessageWrapper nextMessage = GetNextMessage();
        if (nextMessage != null)
        {
          QueuedTMS messageToSend = nextMessage.QueuedTMS;
          // A message to a recipient that is not a Mototrbo radio has already been removed from
          // the queue. It is dropped here with no further status update.
          if (messageToSend.ToUser.isMototrboRadio)
            TrySendMessageWithRetries(nextMessage);
        }

        // The 3 s pause also runs when nothing was sent. Waiting on stopSignal rather than
        // sleeping lets Dispose end the pause at once.
        if (this.active)
          this.stopSignal.WaitOne(WaitBetweenTextMessages);
      }
    }

    /// <summary>
    /// Iterates over all the messages and determines if one should now be available to send
    /// for a scheduled send. This is done just by adjusting the status of the message.
    /// </summary>
    private void UpdateScheduledStatus()
    {
      lock (this.messages)
      {
        //and scheduled message needs to be made available
        IEnumerable<QueuedMessageWrapper> scheduledMessages =
            from message in this.messages
            where message.Status == GwTMSSStatus.tmsstScheduled
            select message;
        DateTime now = SettingsManager.GetUniversalDateTime();
        foreach (QueuedMessageWrapper wrapper in scheduledMessages)
        {
          if (wrapper.QueuedTMS.SendAtTime <= now)
          {
            // Only Status changes here. The message stays in the list until GetNextMessage takes
            // it.
            wrapper.Status = GwTMSSStatus.tmsstQueued;
          }
        }
      }
    }

    protected void OnTmsStatusUpdate(QueuedTMS msg, ushort id, Int32 retryCount, GwTMSSStatus status, uint clientID)
    {
      if (this.TmsStatusUpdate != null)
      {
        this.TmsStatusUpdate(msg, id, retryCount, status, clientID);
      }
    }

    private void tmsSender_OnReceiveTextMessageAck(bool success, RadioId id, ushort tmsId)
    {
      // Only a successful ack for the ID currently awaited releases the waiting sender. Acks for
      // other IDs, and failed acks, are ignored.
      if (tmsId == TmsIDLookingForAckOn && success)
        receivedAckForTmsID.Set();
    }

    private void tmsSender_OnReceiveTextMessage(RadioId id, string text)
    {
      if (this.ReceiveTextMessage != null)
      {
        this.ReceiveTextMessage(id, text);
      }
    }
    /// <summary>
    /// Removes the QueuedTMS that has the given meesage id from the queue.
    /// </summary>
    /// <param name="messageId">The id of the message to remove.</param>
    /// <returns>True if the message was found and removed, false otherwise.</returns>
    public bool RemoveMessage(ushort messageId)
    {
      QueuedMessageWrapper message;
      lock (this.messages)
      {
        message = this.messages.FirstOrDefault(wrapper => wrapper.ID == messageId);
        if (message != null)
        {
          return this.messages.Remove(message);
        }
      }
      return false;
    }

    /// <summary>
    /// Adds the given message to the end of the queue.
    /// </summary>
    /// <remarks>If the queue exceeds the set max buffer size, the message will not be added.</remarks>
    /// <param name="message">The QueuedTMS to add to the queue.</param>
    /// <returns>True if the message was added, false if the queue was full.</returns>
    public bool AddMessage(QueuedTMS message)
    {
      if (message == null)
        throw new ArgumentNullException("message");
      QueuedMessageWrapper wrapper = null;
      ushort id;
      lock (this.messages)
      {
        // When MaxBufferSize (100) entries are already held, the message is rejected and no status
        // event is raised.
        if (this.messages.Count < MaxBufferSize)
        {
          id = this.statusID;
          // The ID is a ushort, so after 65535 it wraps to 0. IDs can repeat once 65536 messages
          // have been added, and RemoveMessage then removes the first match.
          this.statusID++;
          wrapper = new QueuedMessageWrapper(SettingsManager.GetUniversalDateTime(), message, id);
          this.messages.Add(wrapper);
        }
      }
      // The event is raised outside the lock, so handlers may call AddMessage, RemoveMessage or
      // GetMessages without deadlocking.
      if (wrapper != null)
        OnTmsStatusUpdate(message, wrapper.ID, wrapper.RetryCount, wrapper.Status, wrapper.QueuedTMS.ClientID);
      return wrapper != null;
    }

    /// <summary>
    /// Returns a snapshot of all the currently queued messages.
    /// </summary>
    /// <returns>An IEnumerable &lt; QueuedTMS &gt; containing a copy of all the messages.</returns>
    public IEnumerable<QueuedMessageWrapper> GetMessages()
    {
      lock (this.messages)
        return this.messages.ToArray();
    }

    private void TrySendMessageWithRetries(QueuedMessageWrapper wrapper)
    {
      SendMessageResult result = new SendMessageResult();
      int retryAttempt = 1;
      QueuedTMS message = wrapper.QueuedTMS;
      ushort id = wrapper.ID;
      for (retryAttempt = 1; retryAttempt <= MaxAttemptCount; retryAttempt++)
      {
        wrapper.RetryCount = retryAttempt;
        //After this point we know we are making an attempt to send it
        OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstSending, wrapper.QueuedTMS.ClientID);

        if (message.ToUser.isGroup)
        {
          result = TrySendGroupMessage(message);
        }
        else
        {
          // The out argument writes straight into TmsIDLookingForAckOn, so the ack handler always
          // compares against the ID from the latest attempt. A failed attempt sets it to 0.
          this.receivedAckForTmsID.Reset();
          result = TrySendPrivateMessage(message, retryAttempt, out TmsIDLookingForAckOn);
        }

        //if just sending, don't retry
        if (result.SentSuccess)
        {
          break;
        }
        // This also runs after the last failed attempt, so a message that fails all three times
        // takes at least 3 × 15 s before its fail status. Setting the stop signal ends the wait
        // and the retry loop at once.
        bool stopped = this.stopSignal.WaitOne(WaitBetweenFailedSend);
        if (stopped)
        {
          break;
        }
      }

      if(result.SentSuccess)
      {
        if (result.ExpectAck)
        {
          OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstWaitingAck, wrapper.QueuedTMS.ClientID);
          // Dispose also sets this event, so a true result alone does not prove an ack arrived.
          // The active check below tells the two cases apart.
          bool gotMessage = this.receivedAckForTmsID.WaitOne(AckTimeout);
          if (this.active)//if we didn't break out of loop by deactivating program
          {
            if (gotMessage)
            {
              OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstSuccess, wrapper.QueuedTMS.ClientID);
            }
            else
            {
              OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstFailAckTimeout, wrapper.QueuedTMS.ClientID);
            }
          }
        }
        else
        {
          OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstSuccess, wrapper.QueuedTMS.ClientID);
        }
      }
      else
      {
        // If every attempt failed, the for loop has stepped past the limit, so retryAttempt
        // reported here is MaxAttemptCount + 1, which is 4.
        OnTmsStatusUpdate(message, id, retryAttempt, GwTMSSStatus.tmsstFail, wrapper.QueuedTMS.ClientID);
      }
    }

    private bool ShouldAttemptToSend()
    {
      RadioCallDirection currentCallDirection = this.proxyRadio.Call.GetCurrentCallInfo().CallDirection;
      // Sending is allowed only while the radio is idle or just monitoring. Any other call
      // direction means the channel is busy.
      return (currentCallDirection == RadioCallDirection.Monitor || currentCallDirection == RadioCallDirection.None);
    }

    private bool WaitTillCanSend()
    {
      while (!ShouldAttemptToSend())
      {
        // While a call is in progress this polls once a second. It returns false only when Dispose
        // signals stop.
        bool stopped = this.stopSignal.WaitOne(1000);
        if (stopped)
          return false;
      }
      return true;
    }

    private SendMessageResult TrySendGroupMessage(QueuedTMS messageToSend)
    {
      bool sufficientlySafeToSend = WaitTillCanSend();
      if (sufficientlySafeToSend)
      {
        try
        {
          this.proxyRadio.TextMsg.SendGroupTextMessage((uint)messageToSend.ToUser.id, messageToSend.Message);
          return new SendMessageResult { SentSuccess = true, ExpectAck = false };
        }
        catch (Exception e)
        {
          FileLog.Error("TMSManager.TrySendGroupMessage : " + e.Message);
        }
      }
      return new SendMessageResult();
    }

    private SendMessageResult TrySendPrivateMessage(QueuedTMS messageToSend, int sendAttemptCount, out ushort tmsID)
    {
      bool sufficientlySafeToSend = WaitTillCanSend();
      if (sufficientlySafeToSend)
      {
        try
        {
          // False: the radio did not send it. A sent private message reports a fail-ack-timeout
          // status unless its ack arrives within AckTimeout (10 s) of the send.
          bool sent = this.proxyRadio.TextMsg.SendPrivateTextMessage((uint)messageToSend.ToUser.id, messageToSend.Message, out tmsID);
          return new SendMessageResult { ExpectAck = sent, SentSuccess = sent };
        }
        catch (Exception e)
        {
          FileLog.Error("TMSManager.TrySendPrivateMessage : " + e.Message);
        }
      }
      tmsID = 0;
      return new SendMessageResult { ExpectAck = false, SentSuccess = false };
    }

    private QueuedMessageWrapper GetNextMessage()
    {
      lock (this.messages)
      {
        DateTime now = SettingsManager.GetUniversalDateTime();
        IEnumerable<QueuedMessageWrapper> messagesReadyForSending =
            from wrapper in this.messages
            where (wrapper.QueuedTMS.SendAtTime <= now)
            select wrapper;

        IOrderedEnumerable<QueuedMessageWrapper> groupMessages =
          from s in messagesReadyForSending
          where s.QueuedTMS.ToUser.isGroup
          orderby s.QueuedAt
          select s;
        // Group messages that are due always go before private ones, however long the private ones
        // have been queued. Within each kind, messages go oldest QueuedAt first.
        if (groupMessages.Any())
        {
          QueuedMessageWrapper wrapper = groupMessages.First();
          // The message leaves the list before it is sent. From then on GetMessages no longer
          // shows it, and RemoveMessage cannot cancel it.
          this.messages.Remove(wrapper);
          return wrapper;
        }

        IOrderedEnumerable<QueuedMessageWrapper> nonGroupMessages =
          from s in messagesReadyForSending
          where !s.QueuedTMS.ToUser.isGroup
          orderby s.QueuedAt
          select s;
        QueuedMessageWrapper nonGroupWrapper = nonGroupMessages.FirstOrDefault();
        if (nonGroupWrapper != null)
        {
          this.messages.Remove(nonGroupWrapper);
        }
        return nonGroupWrapper;
      }
    }

    private class SendMessageResult
    {
      public bool SentSuccess = false;
      public bool ExpectAck = false;
    }

    public class QueuedMessageWrapper
    {
      public int RetryCount { get; set; }
      public GwTMSSStatus Status { get; set; }
      public DateTime QueuedAt { get; private set; }
      public ushort ID { get; private set; }
      public QueuedTMS QueuedTMS { get; private set; }
      public QueuedMessageWrapper(DateTime queuedAt, QueuedTMS message, ushort id)
      {
        if (message == null)
          throw new ArgumentNullException("message");
        this.QueuedAt = queuedAt;
        this.QueuedTMS = message;
        this.ID = id;
        // The status is fixed against the time at construction: scheduled if SendAtTime is still
        // in the future, otherwise queued at once.
        if (this.QueuedTMS.SendAtTime > SettingsManager.GetUniversalDateTime())
          this.Status = GwTMSSStatus.tmsstScheduled;
        else
          this.Status = GwTMSSStatus.tmsstQueued;
      }
    }

    /// <summary>
    /// Performs cleanup of associated resources. 
    /// </summary>
    public void Dispose()
    {
      this.active = false;
      this.stopSignal.Set();
      this.receivedAckForTmsID.Set();
      // Join waits until the worker has left its loop, so clearing the list afterwards cannot race
      // with a dequeue.
      this.thread.Join();
      lock (this.messages)
      {
        this.messages.Clear();
      }
    }

  }
}
