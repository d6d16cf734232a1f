namespace Calviria.Mobile
{
    /// <summary>
    /// Handler to signify that a packet has been completed and it has been decided to move it forward through the stack.
    /// </summary>
    public delegate void PacketCompleteHandler(HRNPHeader header, byte[] payload);
}
