/*
 * Contract for one repeater service connection: it exposes its ServiceType and connection state,
 * sends typed HSTRP packets, and raises audio, packet and state events.
 */
namespace Calviria.Repeater
{
    using System;

	public interface ICalviriaRepeaterServiceConnection : IDisposable
    {
        event AudioReceivedHandler AudioReceived;
        event PacketReceivedHandler PacketReceived;
        event ConnectionStateChangedHandler ConnectionStateChanged;

        ServiceType ServiceType { get; }
        bool IsConnected { get; }
        void SendPacket(HSTRPType type, object packet);
    }
}
