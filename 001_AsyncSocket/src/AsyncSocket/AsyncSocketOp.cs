/*
 * Drives one repeating asynchronous socket operation through a single SocketAsyncEventArgs with a
 * fixed buffer. Start marks the op as started and runs a loop that asks the OnAsyncOpAction
 * handler to issue an operation. When that operation completes synchronously,
 * OnAsyncOpActionComplete is called inline and the loop goes around again. When it is pending, the
 * loop exits and eventArgs_Completed later calls the complete handler and re-enters the loop. The
 * isStarted flag ensures Start launches a new loop only when none is running.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;

namespace AsyncSocket
{
    public class AsyncSocketOp : IDisposable
    {
        SocketAsyncEventArgs EventArgs;
        public event OnAsyncOpActionDel OnAsyncOpAction;
        public event OnAsyncOpActionCompleteDel OnAsyncOpActionComplete;
        /// <summary>
        /// True from Start until the loop ends or Stop is called; while it is true, further Start
        /// calls do nothing.
        /// </summary>
        private volatile bool isStarted = false;
        byte[] buffer = null;

        public string DebugStr { get; set; }

        public AsyncSocketOp(int bufferSize)
        {
            buffer = new byte[bufferSize];
            EventArgs = new SocketAsyncEventArgs();
            EventArgs.SetBuffer(buffer, 0, buffer.Length);
            EventArgs.Completed +=new EventHandler<SocketAsyncEventArgs>(eventArgs_Completed);
        }

        /// <summary>
        /// The finalizer shares Dispose, and Dispose suppresses finalization, so the cleanup runs
        /// at most once through this path.
        /// </summary>
        ~AsyncSocketOp()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            lock (this)
            {
                if (EventArgs != null)
                {
                    EventArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(eventArgs_Completed);
                    EventArgs.Dispose();
                    EventArgs = null;
                }
                // Clearing the events means a completion that arrives after disposal calls no
                // handlers.
                OnAsyncOpAction = null;
                OnAsyncOpActionComplete = null;
            }
        }

        public int BufferSize
        {
            get { return buffer.Length; }
        }

        public void Start()
        {
            bool shouldStart = false;
            lock (this)
            {
                if (!isStarted && EventArgs != null)
                {
                    isStarted = true;
                    shouldStart = true;
                }
            }

            if (shouldStart)
            {
                StartAsyncOp(EventArgs);
            }
        }

        /// <summary>
        /// Only clears the flag; an operation already issued is not cancelled and may still
        /// complete.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                isStarted = false;
            }
        }

        private void StartAsyncOp(SocketAsyncEventArgs asyncArgs)
        {
            Debug("StartAsyncOp");

            bool raiseEvents = false;
            bool shouldContinue = true;
            bool opWasPerformed = true;
            if (asyncArgs != null)
            {
                // Loops while each operation finishes synchronously, successfully and actually
                // runs. For example, a receive that returns false with data calls the complete
                // handler and issues another receive, while one that returns true ends the loop
                // and leaves isStarted set until Completed fires.
                while (!raiseEvents && opWasPerformed && shouldContinue)
                {
                    // The flags are reset so that a handler which does nothing, or which throws
                    // before setting them, ends the loop.
                    raiseEvents = false;
                    shouldContinue = false;
                    opWasPerformed = false;
                    try
                    {
                        lock (this)
                        {
                            if (OnAsyncOpAction != null)
                            {
                                OnAsyncOpAction(asyncArgs, ref raiseEvents, ref opWasPerformed);
                                Debug("OnAsyncOpAction, willraiseEvents=" + raiseEvents + ", opWasPerformed=" + opWasPerformed + ", SockerError=" + EventArgs.SocketError);

                                shouldContinue = (asyncArgs.SocketError == SocketError.Success);

                                if (opWasPerformed && !raiseEvents)
                                {
                                    if (OnAsyncOpActionComplete != null) OnAsyncOpActionComplete(asyncArgs);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // success was false or sync operation
            if (!shouldContinue || !opWasPerformed)
            {
                Stop();
            }
        }

        /// <summary>
        /// Continues the loop after a pending operation completes, or stops it on error.
        /// </summary>
        void eventArgs_Completed(object sender, SocketAsyncEventArgs e)
        {
            if (e != null)
            {
                Debug("OnAsyncComplete, SockerError=" + e.SocketError + ", BytesTransferred=" + e.BytesTransferred);
                if (OnAsyncOpActionComplete != null) OnAsyncOpActionComplete(e);

                bool isMessage = false;
                // For a datagram receive, a zero-byte result is a valid empty message; for other
                // operations, zero bytes ends the loop.
                if(e.LastOperation == SocketAsyncOperation.ReceiveFrom || e.LastOperation == SocketAsyncOperation.ReceiveMessageFrom)
                {
                    isMessage = true; //udp or ipmulticast messeage socket - let's not worry about stream transfered 
                }

                if (e.SocketError == SocketError.Success && (isMessage || (!isMessage && e.BytesTransferred > 0)))
                {
                    StartAsyncOp(e);
                }
                else
                {
                    Stop();
                }
            }
        }

        private void Debug(string str)
        {
        }
    }
}
