/*
 * A radio connection with fixed answers. It always reports the radio as connected, returns empty
 * model and serial strings, id 0 and an all-zero version, and never raises Connected or
 * Disconnected itself.
 */
namespace TurboVUi.Radio_Adapters.Analog4Wire
{
    public class Analog4WireConnection : IRadioConnection
    {
        public event IRadioDel Connected;
        public event IRadioDel Disconnected;

        public Analog4WireConnection()
        {
        }

        public bool IsRadioConnected()
        {
            return true;
        }

        public string GetRadioModel()
        {
            return "";
        }

        public string GetRadioSerialNumber()
        {
            return "";
        }

        public void Dispose()
        {
        }

        public uint GetRadioId()
        {
            return 0;
        }

        public RadioVersion GetRadioVersion()
        {
            // The numeric fields and the version text both read zero.
            return new RadioVersion(0, 0, 0, "0.0.0");
        }
    }
}
