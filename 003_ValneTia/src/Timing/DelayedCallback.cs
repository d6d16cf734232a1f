using System;
using System.Threading;

namespace ValneTia.Timing
{
    /// <summary>
    /// Calls a delegate once, with the given arguments, after a delay, unless stopped first.
    /// </summary>
    public class DelayedCallback
    {
        readonly Timer timer;

        DelayedCallback(TimeSpan delay, Delegate callback, object[] args)
        {
            timer = new Timer(state =>
            {
                timer.Dispose();
                callback.DynamicInvoke(args);
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public static DelayedCallback Invoke(TimeSpan delay, Delegate callback, params object[] args)
        {
            return new DelayedCallback(delay, callback, args);
        }

        public void Stop()
        {
            timer.Dispose();
        }
    }
}
