/*
 * Callback receiving the mobile socket, the HRNP header and the decoded payload object.
 */
namespace Calviria.Mobile
{
    public delegate void MobileDataReceived(ICalviriaMobileSocket socket, HRNPHeader header, object data);
}
