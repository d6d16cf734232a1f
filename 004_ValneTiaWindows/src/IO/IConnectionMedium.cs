using System;

namespace ValneTia.Windows.IO
{
    public delegate void ByteDataEventHandler(object sender, byte[] data);

    /// <summary>
    /// A byte link to a device (a serial port, for one): raises DataReceived with what arrives and
    /// DataSent with what was written.
    /// </summary>
    public interface IConnectionMedium : IDisposable
    {
        event ByteDataEventHandler DataReceived;
        event ByteDataEventHandler DataSent;
        void Open();
        void Close();
        void Write(byte[] data);
        bool IsOpen { get; }
        string DisplayString { get; }
    }
}

// Named by a using line of ManagedComPort.cs; it holds no types.
namespace ValneTia.IO.Ports
{
}
