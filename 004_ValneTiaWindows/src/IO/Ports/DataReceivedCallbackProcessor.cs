/*
 * Hands byte arrays queued from any thread to one background thread, which raises DataReceived for
 * each array in the order QueueData received them. A lock guards the queue, and a ManualResetEvent
 * stays set while the queue holds data so the worker can sleep while it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ValneTia.Windows.IO.Ports {
    public class DataReceivedCallbackProcessor : IDisposable {
        #region Public Members
        public event ByteDataEventHandler DataReceived;

        #endregion

        #region Constructors

        public DataReceivedCallbackProcessor() {
            has_data_blocker = new ManualResetEvent(false);
            received_queue = new Queue<byte[]>();

            is_running = true;
            callback_processor = new Thread(ProcessCallbacks);
            callback_processor.Name = "DataReceivedCallbackProcessor";
            callback_processor.IsBackground = true;
            
            callback_processor.Start();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handlers run on this worker thread one array at a time, outside the queue lock, so
        /// QueueData is not blocked while they run.
        /// </summary>
        void ProcessCallbacks() {
            while (is_running) {
                byte[] data = GetNextDataSet();
                if (data == null) {
                    // The one-second timeout makes the loop recheck is_running at least that
                    // often, even if no data or wake-up arrives.
                    has_data_blocker.WaitOne(1000);
                }
                else {
                    if (DataReceived != null)
                        DataReceived(this, data);
                }
            }
        }

        byte[] GetNextDataSet() {
            byte[] result = null;
            lock (queue_lock) {
                if (received_queue.Count > 0) {
                    result = received_queue.Dequeue();
                    if (received_queue.Count <= 0) {
                        has_data_blocker.Reset(); // Causes wait handle to block again.
                    }
                }
            }
            return result;
        }

        public void QueueData(byte[] data) {
            lock (queue_lock) {
                received_queue.Enqueue(data);
                has_data_blocker.Set(); // Causes wait handle to continue because we have data.
            }
        }


        /// <summary>
        /// The event is set after the queue is cleared, so a waiting worker wakes, finds no data
        /// and sees is_running false. Join then blocks until the thread has left its loop, so a
        /// handler already running finishes first.
        /// </summary>
        public void Dispose() {
            is_running = false;

            received_queue.Clear();
            has_data_blocker.Set();  // In case we are waiting for new data, will invoke exit, because is_running = false.
            callback_processor.Join(); 
        }


        #endregion

        #region Private Members
        Queue<byte[]> received_queue;
        Thread callback_processor;
        bool is_running;
        readonly object queue_lock = new object();
        
        ManualResetEvent has_data_blocker;
        #endregion
    }
}
