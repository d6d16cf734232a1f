/*
 * Declares a callback type that takes an AsyncMulticastSocket and a byte array.
 */
namespace AsyncSocket
{
    public delegate void ReceiveDataHandler(AsyncMulticastSocket socket, byte[] data);
}
