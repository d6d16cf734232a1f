using Calviria;
using System;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    /// <summary>
    /// Gives the Calviria library the server's universal time instead of the machine clock.
    /// </summary>
    public class ServerTimeSource : ITimeSource
    {
        public DateTime Now
        {
            get
            {
                return SettingsManager.GetUniversalDateTime();
            }
        }
    }
}
