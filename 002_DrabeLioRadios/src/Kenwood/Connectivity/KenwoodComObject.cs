using System.IO.Ports;
using ValneTia.Windows.IO.Ports;

namespace DrabeLio.Radios.Kenwood.Connectivity
{
    /// <summary>
    /// The serial port of a Kenwood radio: 9600 baud, 8 data bits, no parity, 2 stop bits unless
    /// given.
    /// </summary>
    public class KenwoodComObject : ManagedComPort
    {
        public KenwoodComObject() : this(9600, StopBits.Two) { }

        public KenwoodComObject(int baudRate, StopBits stopBits)
        {
            BaudRate = baudRate;
            StopBits = stopBits;
            DataBits = 8;
            Parity = Parity.None;
        }
    }
}
