/*
 * Polls the watchdog's COR input every 200 ms on a timer thread and turns it into a receiving flag
 * based on the configured active level. OnStateChange is raised only when the flag changes, and
 * IsReceiving returns the last polled value.
 */
using Calviria.Repeater;
using System;
using System.Timers;

namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class CORInputAudioDetection : IAudioDetection
    {
        public event Action OnStateChange = () => { };

        private IOActiveState rxActiveState;
        private Timer receiveTimer;
        private Watchdog watchdog = null;
        /// <summary>
        /// Starts false, so the first poll raises the event only if the input already reads as
        /// receiving.
        /// </summary>
        private bool lastRxState = false;

        public CORInputAudioDetection(IOActiveState rxActiveState, Watchdog watchdog)
        {
            this.rxActiveState = rxActiveState;
            this.watchdog = watchdog;

            //Start Receive timer
            receiveTimer = new Timer(200);
            receiveTimer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            receiveTimer.Start();
        }

        bool GetReceivingState()
        {
            // With Low the raw COR bit is returned as is, and any other active state inverts it.
            if (rxActiveState == IOActiveState.Low)
            {
                return watchdog.GetCorIOState();
            }
            else
            {
                return !watchdog.GetCorIOState();
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool state = GetReceivingState();
            // Comparing with the previous poll means an unchanged input raises no event.
            if (state != lastRxState)
            {
                lastRxState = state;
                Console.WriteLine("Analog4Wire Input = " + lastRxState);
                OnStateChange();
            }
        }

        public bool IsReceiving()
        {
            return lastRxState;
        }

        public void Dispose()
        {
            receiveTimer.Dispose();
        }
    }
}
