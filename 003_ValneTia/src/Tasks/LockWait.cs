using System;
using System.Threading;

namespace ValneTia.Tasks
{
    /// <summary>
    /// A locking mechanism that uses a time out as a guard to error.
    /// </summary>
    public class LockWait
    {
        /// <summary>
        /// A locking mechanism that uses a time out as a guard to error.
        /// </summary>
        /// <param name="obj">The object to lock on.</param>
        /// <param name="timeout">The length of time to wait before declaring a time out, and indicating failure to obtain a lock.</param>
        /// <param name="body">The code that will run if the lock is obtained.</param>
        public LockWait(Object obj, TimeSpan timeout, Action<bool> body)
        {
            // When the lock is not taken within the timeout, body is still called and
            // receives false.
            bool lockWasTaken = Monitor.TryEnter(obj, timeout);
            if (lockWasTaken)
            {
                try
                {
                    body(lockWasTaken);
                }
                finally
                {
                    // The lock is released even when body throws.
                    Monitor.Exit(obj);
                }
            }
            else
            {
                body(lockWasTaken);
            }
        }
    }
}
