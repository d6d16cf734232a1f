using System;

namespace TurboVUi.Configuration
{
    /// <summary>
    /// The gateway's clock: UTC moved by the offset that SetDateTime sets.
    /// </summary>
    public class SettingsManager
    {
        static long offsetTicks;

        public static DateTime GetUniversalDateTime()
        {
            return DateTime.UtcNow.AddTicks(offsetTicks);
        }

        /// <summary>
        /// Makes the gateway's clock read utc now, without touching the machine's clock.
        /// </summary>
        public static void SetDateTime(DateTime utc)
        {
            offsetTicks = (utc - DateTime.UtcNow).Ticks;
        }
    }
}
