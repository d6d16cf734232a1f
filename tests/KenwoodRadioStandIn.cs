using ValneTia.Windows.IO;
using ValneTia.Windows.IO.Ports;

namespace Tests
{
    /// <summary>
    /// One end of an in-memory byte link; what one end writes, the other receives on its own thread.
    /// </summary>
    public class MemoryLink : IConnectionMedium
    {
        public event ByteDataEventHandler DataReceived;
        public event ByteDataEventHandler DataSent;
        readonly DataReceivedCallbackProcessor inbox = new DataReceivedCallbackProcessor();
        MemoryLink peer;

        MemoryLink()
        {
            inbox.DataReceived += (s, d) => { if (DataReceived != null) DataReceived(this, d); };
        }

        public static MemoryLink[] Pair()
        {
            var a = new MemoryLink();
            var b = new MemoryLink();
            a.peer = b;
            b.peer = a;
            return new[] { a, b };
        }

        public void Open() { IsOpen = true; }
        public void Close() { IsOpen = false; }
        public void Dispose() { IsOpen = false; }
        public bool IsOpen { get; private set; }
        public string DisplayString { get { return "memory"; } }

        public void Write(byte[] data)
        {
            peer.inbox.QueueData(data);
            if (DataSent != null)
                DataSent(this, data);
        }
    }

    /// <summary>
    /// The Kenwood radio stand-in (stubs/KenwoodRadio.cs) at the far end of a memory link; Pc is the
    /// PC's end.
    /// </summary>
    public class MemoryKenwoodRadio : Stubs.KenwoodRadioStandIn
    {
        public readonly IConnectionMedium Pc;

        public MemoryKenwoodRadio() : this(MemoryLink.Pair()) { }

        MemoryKenwoodRadio(MemoryLink[] link) : base(link[1].Write)
        {
            Pc = link[0];
            link[1].Open();
            link[1].DataReceived += (s, data) => Receive(data);
        }
    }
}
