using System;
using System.Threading;

namespace AsyncSocket
{
    public class TaskTimer : IDisposable
    {        
        private Timer timer;
        private TaskTimerDelegate taskTimerDelegate;
        private bool lockCallback = false;

        public TaskTimer(TaskTimerDelegate taskTimerDelegate, int interval)
        {
            this.taskTimerDelegate = taskTimerDelegate;
            timer = new Timer(Callback, null, 0, interval);
        }

        public TaskTimer(TaskTimerDelegate taskTimerDelegate, TimeSpan interval)
            : this(taskTimerDelegate, (int)interval.TotalMilliseconds)
        {
        }

        private void Callback(object obj)
        {
            if (taskTimerDelegate != null)
            {
                if (!lockCallback)
                {
                    try
                    {
                        lockCallback = true;
                        taskTimerDelegate();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        lockCallback = false;
                    }
                }
            }
        }

        public void Dispose()
        { 
            
        }
    }
}
