// Stand-in for DevConLib, a Windows library that lists and enables the machine's devices (here:
// the serial ports). There is no Windows device manager here: it lists no device.
using System.Collections.Generic;

namespace DevConLib
{
    public class Device
    {
        public string FriendlyName { get; set; }

        public void Enable()
        {
        }
    }

    public class DevCon
    {
        public IEnumerable<Device> GetDevices()
        {
            return new Device[0];
        }
    }
}
