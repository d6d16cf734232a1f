/*
 * Pairs a repeater server configuration, settable only by the constructor, with a GPS trigger
 * travel distance kept as a public field.
 */
using Calviria.Repeater;

namespace TurboVUi.Radio_Adapters.Calviria.Repeater
{
    public class CalviriaRepeaterTurboConfig
    {
        public CalviriaRepeaterConfig ServerConfig { get; private set; }
        public uint GpsTriggerTravelDistance = 0;

        public CalviriaRepeaterTurboConfig(CalviriaRepeaterConfig serverConfig, uint gpsTriggerTravelDistance)
        {
            ServerConfig = serverConfig;
            GpsTriggerTravelDistance = gpsTriggerTravelDistance;
        }
    }
}
