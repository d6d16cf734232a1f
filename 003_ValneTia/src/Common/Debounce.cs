using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValneTia.Common
{
    /// <summary>
    /// Removes jitters from a sensor.
    /// </summary>
    public class Debounce
    {
        #region "Events"

        /// <summary>
        /// An event that is raised when the 'stabilized' value changes.  
        /// That is, when are sensor has settled into a new input state.
        /// </summary>
        public event Action<Debounce, bool> DebounceChange;

        #endregion

        #region "Member Variables"
        readonly TimeSpan debounceTime;                     //How long to wait before declaring the input to have finished a state change
        private readonly AutoResetEvent resetEvent;         //Used to cancel the previous debounce timer.
        private bool value;                                 //The stabilized value you are trying to get
        private bool toggleValue;                           //During a debounce time, indicate what state we are debouncing to
        private bool initialState;                          //Indicates the starting state
        private Task debounceTimer;                         //Used to count down the stable state
        private CancellationTokenSource cancelToken;        //Used to cancel the timer when a state change occurs
        #endregion


        /// <summary>
        /// Constructs a new debounce object.
        /// </summary>
        /// <param name="debounceTime">The length of time required to wait before transitioning to a new state.</param>
        public Debounce(TimeSpan debounceTime) : this(debounceTime, false)
        {
        }
        /// <summary>
        /// Constructs a new debounce object.
        /// </summary>
        /// <param name="debounceTime">The length of time required to wait before transitioning to a new state.</param>
        /// <param name="initialState">The initial state of the sensor.</param>
        public Debounce(TimeSpan debounceTime, bool initialState)
        {
            this.initialState = initialState;
            value = initialState;
            toggleValue = false;
            this.debounceTime = debounceTime;
            //Setup the reset event.  Used to cancel the presious debounce tiemr when the input changes
            resetEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// The stabilized value you are trying to get
        /// </summary>
        public bool State => value;

        /// <summary>
        /// Reset this debounce object to its initial state, and it's no longer in debounce; which may trigger an event.
        /// </summary>
        public void Reset()
        {
            // Any pending transition is dropped before the value is restored, so a late timer
            // cannot flip the value after the reset.
            CancelTask();
            //Tell the world there's a new state
            if (value != initialState)
            {
                value = initialState;
                OnDebounceChange();
            }
        }

        /// <summary>
        /// Sets the sensor's value.
        /// If the sensor value is debouncing (that is, changing states), this will cancel the process an reset the timer.
        /// </summary>
        /// <param name="value">The input state of the sensor.</param>
        public void SetValue(bool value)
        {
            // Only a false input is debounced; a true input takes effect at once and cancels any
            // pending transition, so the delay applies only on the way down.
            bool originalvalue;

            lock (this)
            {
                //Remember if we detect a change
                originalvalue = this.value;

                if (value)
                {
                    //Set the value right away
                    this.value = true;
                    CancelTask();
                }
                else
                {
                    // A debounce starts only when the input differs from the stabilized value and
                    // no transition is already pending, so repeated false inputs do not restart
                    // the timer.
                    if (this.value != value && !toggleValue)                  //Detect a change from our current state?
                    {
                        ChangeStateRequested();
                    }
                    else if (this.value == value && toggleValue)                   //Detected a change back to the start state?
                    {
                        CancelTask();
                    }
                }
            }

            //Tell the world there's a new state
            if (this.value != originalvalue)
            {
                OnDebounceChange();
            }
        }

        /// <summary>
        /// Begin a state transition sequence
        /// </summary>
        private void ChangeStateRequested()
        {
            lock (this)
            {
                // Cancel our current task
                CancelTask();

                //Clear any signal left over from a timer that was not waiting when it was cancelled
                resetEvent.Reset();

                //Mark that we are starting a toggle
                toggleValue = true;

                //Creat the cancellation token
                cancelToken = new CancellationTokenSource();

                //Run the thread
                debounceTimer = new Task(RunTask, cancelToken, cancelToken.Token);
                debounceTimer.Start();
            }
        }

        /// <summary>
        /// Cancels the possible state transition that may be happening.
        /// </summary>
        private void CancelTask()
        {
            // The token and the reset event are touched only while a transition is pending; with
            // no pending transition, cancelToken may be null and this call does nothing.
            lock (this)
            {
                if (toggleValue)
                {
                    toggleValue = false;
                    // Cancelling marks the running timer as stale, and setting the reset event
                    // wakes it early so it does not sleep out the full debounce time.
                    cancelToken.Cancel();
                    cancelToken = null;
                    //Tell the old task we are cancelling it
                    resetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Starts our debounce state transition.
        /// </summary>
        private void RunTask(object cancelToken)
        {
            // The token source is passed in as task state, so each timer checks its own token even
            // after the field has been replaced by a newer one.
            CancellationTokenSource cts = (CancellationTokenSource)cancelToken;
            if (!(cts.IsCancellationRequested))
            {
                //Wait for the debounce time and look for a reset event at the same time
                var reset = resetEvent.WaitOne(debounceTime);
                // A second check is made after the wait, because a cancel can arrive at the very
                // end of the wait.
                if (!cts.IsCancellationRequested)
                {
                    lock (this)
                    {
                        //A cancel may have arrived just before the lock was taken
                        reset = reset || cts.IsCancellationRequested;
                        //Change the state if we didn't reset
                        if (!reset)
                        {
                            //Debounce has completed so update the value.
                            toggleValue = false;
                            // The value is flipped rather than set to a stored target, because a
                            // transition always moves away from the current stabilized value.
                            value = !value;
                        }
                    }

                    //Tell the world there's a new state
                    if (!reset)
                    {
                        OnDebounceChange();
                    }
                }
            }
        }

        /// <summary>
        /// Event handler that runs off the event after the debounce timer has completed.
        /// </summary>
        protected void OnDebounceChange()
        {
            DebounceChange?.Invoke(this, value);
        }
    }
}
