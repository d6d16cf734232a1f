using System;
using System.Diagnostics;

namespace Shared
{
    public static class Explorer
    {
        /// <summary>
        /// Restarts the machine (Windows; the motherboard setup that calls it runs only there).
        /// </summary>
        public static void Restart()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start("shutdown", "/r /t 0");
        }
    }
}
