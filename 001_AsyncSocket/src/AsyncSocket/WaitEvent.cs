/*
 * Hands one result from one thread to another: Wait blocks until SetData stores a value and
 * signals the AutoResetEvent.
 */
using System;
using System.Threading;

namespace AsyncSocket
{
	public class WaitEvent : IDisposable
	{
		AutoResetEvent resetEvent;
        public object Data { get; private set; }
        public DateTime CreateTime { get; private set; }

		public WaitEvent()
		{
			resetEvent = new AutoResetEvent(false);
			CreateTime = DateTime.UtcNow;
		}

		~WaitEvent()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Signals with null, so a blocked waiter wakes with no data.
            SetData(null);
        }

		public bool Wait(TimeSpan millisecondTimeout)
		{
			// Returns false on timeout; the event resets after releasing one waiter.
			return resetEvent.WaitOne( millisecondTimeout, false);
		}
		
		public void SetData( object data)
		{
			this.Data = data;
			resetEvent.Set();
		}
	}
}
