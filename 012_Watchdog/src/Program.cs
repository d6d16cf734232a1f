/*
 * Writes a native watchdog library from embedded resources, opens the watchdog through it and
 * stops its thread watchdogs, then pulses the serial port forever. The DllImport entries load the
 * library by file name on their first call, so the write must come before WatchdogOpen. Each loop
 * pass waits 2 seconds, then holds RTS and DTR high on com2 for 250 ms.
 */
using System;
using System.IO;
using System.Threading;


namespace Watchdog
{
    class Program
    {
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "Open")] public extern static unsafe int WatchdogOpen(int* RevInOut, int ct);
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "Config")] public extern static bool WatchdogConfig(float fMaxTime, float fMinTime, float fRstHold, float[] fMaxOutTime);
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "SetWdBits")] public extern static unsafe bool WatchdogSetWdBits(char* bits);
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "ThreadStartWd")] public extern static ushort WatchdogThreadStartWd();
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "ThreadStopWd")] public extern static void WatchdogThreadStopWd(ushort id);
        [System.Runtime.InteropServices.DllImport("WdInterface.dll", EntryPoint = "ThreadKeepAliveWd")] public extern static bool WatchdogThreadKeepAliveWd(ushort threadId);

        static unsafe void Main(string[] args)
        {
            try
            {
                // Major version 6 or higher selects the WdInterface7 resource. Write failures are
                // swallowed, so any file already on disk is used as it is.
                if (Environment.OSVersion.Version.Major >= 6)
                    File.WriteAllBytes("WdInterface.dll", Properties.Resources.WdInterface7);
                else
                    File.WriteAllBytes("WdInterface.dll", Properties.Resources.WdInterface);
            }
            catch
            {
            }

            int ct = 100;
            // ct is passed by address, so Open can write back into it.
            int revOut = WatchdogOpen(&ct, 0);

            // Stops thread ids 0 through 19.
            for (ushort i = 0; i < 20; i++)
                WatchdogThreadStopWd(i);

            string portName = "com2";
            System.IO.Ports.SerialPort port = null;
            while(true)
            {
                System.Threading.Thread.Sleep(2000);
                try
                {
                    if (port == null)
                        port = new System.IO.Ports.SerialPort(portName);
                    if (!port.IsOpen)
                        port.Open();
                    port.RtsEnable = true;
                    port.DtrEnable = true;
                    System.Threading.Thread.Sleep(250);
                    port.RtsEnable = false;
                    port.DtrEnable = false;
                }
                catch (Exception)
                {
                    // The port is disposed and nulled, so the next pass builds and opens a new
                    // instance.
                    try { if (port != null) port.Dispose(); } catch { }
                    port = null;
                }
            }
        }
    }
}
