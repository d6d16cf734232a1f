using System.Threading;
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.IO;
using TurboVUi.Properties;
using Shared;

namespace TurboVUi
{
    /// <summary>
    /// Keeps a hardware watchdog alive over USB and a serial port, and reads and sets its I/O
    /// lines.
    /// </summary>
    public class Watchdog
    {
        #region constants

        /// <summary>
        /// Watchdog timings in seconds, passed straight to WatchdogConfig on first open.
        /// </summary>
        const float MaxTime = 40.0f;
		const float MinTime = 0.1f;
		const float PollTime = 2.0f;
		const float ResetHold = 3.0f;

        #endregion

        #region private fields

        public event Action OnAfterInitialize = () => { };
		// Keeps track of useful resource - USB watchdog thread
		ushort watchdogThreadId = 0;
		// Keeps track of useful resource - USB watchdog device
		int WatchdogHandle = -1;
        // Last watchdog kick time
        DateTime lastWatchdogKick = DateTime.MinValue;
        // Watchdog timer task
        TaskTimer WatchDogTimer = null;
        // Used for COM port/Air Beam
        SerialPort ComPort = null;
        private object wdLock = new object();
		#endregion

		#region ctor
		public Watchdog()
		{
			try
			{
				//For Windows 7 or above
				if (Environment.OSVersion.Version.Major >= 6)
				{
					// The native DLL is written next to the program before any WatchdogNative call
					// so it can be loaded; a failed write is only logged.
					File.WriteAllBytes("WdInterface.dll", Resources.WdInterface7);
				}
				//For Windows Xp
				else
				{
					File.WriteAllBytes("WdInterface.dll", Resources.WdInterfaceXP);
				}
			}
			catch (System.Exception)
			{
				FileLogLib.FileLog.Error("Cannot write file WdInterface.dll");
			}
		}
		#endregion


		public void StartKickTimer()
        {
			// Create a timer that is called every N seconds
			if (this.WatchDogTimer == null)
			{
				float freq = Watchdog.PollTime;
				// The timer is created once; later calls do nothing, so the kick period stays at
				// PollTime (2 s).
				this.WatchDogTimer = new TaskTimer(WatchDogTimerElapsed, TimeSpan.FromSeconds((double)freq));
			}
		}

		void WatchDogTimerElapsed()
		{
            // Each kick is wrapped on its own so a USB failure does not stop the serial kick, and
            // the reverse.
            if (GlobalServerSettings.ServerSettings.EnableWatchdog)
            {
                try
                {
                    KickUSB();
                }
                catch { }
                try
                {
                    KickComm();
                }
                catch { }
            }
        }

        void KickUSB()
        {
            // No prior handle, either first time or USB was disconnected
            if (this.WatchdogHandle == -1)
            {
                // Passed by ref, so the native open may change it.
                int UsbDeviceId = 100;
                this.WatchdogHandle = WatchdogNative.WatchdogOpen(ref UsbDeviceId);
                // Successful open
                if (this.WatchdogHandle != -1)
                {
                    // Handle first time initialization
                    this.ConfigUSBWatchdog();
                }
            }
            // We have previously opened the watchdog
            else
            {
                // The "Thread" API in the Dorlevan Windows DLL is quite unstable, and can result in lost threads
                bool KickResult = WatchdogNative.WatchdogThreadKeepAliveWd(this.watchdogThreadId);
                // If the thread is lost, invalidate our watchdog handle
                if (KickResult == false)
                    this.WatchdogHandle = -1;
            }
        }

        void ConfigUSBWatchdog()
        {
            // A value of -1 disables the IO2 logic; the second threshold is the configured IO2
            // reset time.
            float minIO2Time = -1f; //Disable IO2 Logic
            float io2Reset = (float)GlobalServerSettings.ServerSettings.WatchdogInterface.IO2Reset;
            float[] ioThresholds = { minIO2Time, io2Reset };

            bool result = WatchdogNative.WatchdogConfig(Watchdog.MaxTime, Watchdog.MinTime, Watchdog.ResetHold, ioThresholds);

			//Start thread and get thread ID so we may keep it alive
			watchdogThreadId = WatchdogNative.WatchdogThreadStartWd();
            Console.WriteLine("ConfigWatchdog: " + watchdogThreadId);
            // First time initialization
            this.OnAfterInitialize();
        }


        void KickComm()
        {
            try
            {
                // The port is touched only while it is listed by the system, so an unplugged
                // adapter is skipped rather than opened.
                if (IsCommAvailable(GlobalServerSettings.ServerSettings.WatchdogCommPort))
                {
                    if (ComPort == null)
                        ComPort = new SerialPort(GlobalServerSettings.ServerSettings.WatchdogCommPort); ;
                    if (!ComPort.IsOpen)
                        ComPort.Open();
                    // One kick is a 250 ms high pulse on RTS and DTR; this blocks the timer
                    // callback for that time.
                    ComPort.RtsEnable = true;
                    ComPort.DtrEnable = true;
                    Thread.Sleep(250);
                    ComPort.RtsEnable = false;
                    ComPort.DtrEnable = false;
                }
            }
            catch (Exception ex)
            {
                // Dropping the port makes the next tick build a new SerialPort from the current
                // setting.
                ComPort = null;
            }
        }

        private bool IsCommAvailable(string port)
        {
            if (!string.IsNullOrEmpty(port))
            {
                // Names are compared trimmed and case-insensitively, so "com3 " matches "COM3".
                port = port.Trim().ToLower();
                foreach (string s in SerialPort.GetPortNames())
                {
                    if (port == s.Trim().ToLower())
                        return true;
                }
            }
            return false;
        }


        #region Watchdog IO

        WatchdogNative.WD_STATUS GetWDStatus()
        {
            // Waits at most one second for the lock; on timeout the caller gets an exception
            // instead of blocking.
            if (Monitor.TryEnter(wdLock, 1000))
		    {
                try
                {
                    WatchdogNative.WD_STATUS wdStruct = new WatchdogNative.WD_STATUS();
                    IntPtr ptrWDStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WatchdogNative.WD_STATUS)));
                    // The struct is copied into unmanaged memory, filled by the native call, then
                    // copied back and the buffer freed.
                    Marshal.StructureToPtr(wdStruct, ptrWDStruct, false);
                    WatchdogNative.WatchdogGetStatus(ptrWDStruct);
                    wdStruct = (WatchdogNative.WD_STATUS)Marshal.PtrToStructure(ptrWDStruct, typeof(WatchdogNative.WD_STATUS));
                    Marshal.FreeHGlobal(ptrWDStruct);
                    return wdStruct;
                }
                finally
                {
                    Monitor.Exit(wdLock);
                }
            }
            else
		        throw new Exception("GetWDStatus failed");
        }

        public Byte GetIOBits()
        {
            return GetWDStatus().IO;
        }

        public bool GetIOBit(int bit)
        {
            Byte iobits = GetIOBits();

            // Extract bit and return state
            int iovar = (iobits >> bit) & 1;
            return iovar == 1;
        }

        public bool GetCorIOState()
        {
             return this.GetIOBit(0);
        }

        public void SetOutputBits(Byte bits)
        {
            // Output the bits
            WatchdogNative.WatchdogSetWdBits(ref bits);
            
        }

        public void SetOutputBit(int bit, bool value)
        {
			// Get current output state
			int bits = GetIOBits();

            // Set bit mask parameter
            int bitmask = 1 << bit;

            // Apply desired bit state to bitmask
            if (value)
            {
                bits |= bitmask;
            }
            else
            {
                bits &= ~bitmask;
            }

            // Output the bits
            this.SetOutputBits((Byte)bits);
        }

        public void SetOutputPTTState(bool value)
        {
            // Bit 5 is PTT, bit 4 the COR high/low output, bit 6 ignition sense, bit 0 the COR
            // input.
            this.SetOutputBit(5, value);
        }


        public void SetOutputCORHighLowState(bool value)
        {
            this.SetOutputBit(4, value);
        }
        public void SetIgnitionSenseState(bool value)
        {
            this.SetOutputBit(6, value);
        }

        #endregion

    }
}
