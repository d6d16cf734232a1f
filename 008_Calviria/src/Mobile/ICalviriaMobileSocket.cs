/*
 * Contract for the mobile radio link: it raises connection and data events, sends payloads
 * returning a ushort, reboots, and sends then waits up to a time span for a typed reply,
 * optionally filtered by a predicate.
 */
using System;
using Calviria.Services;

namespace Calviria.Mobile
{
    public interface ICalviriaMobileSocket : IDisposable
    {
        event MobileConnectChangedHandler ConnectionChange;
        event MobileDataReceived DataReceived;
        bool IsConnected();
        ushort Send(object payload);
        void Reboot();

        T SendAndWaitForReply<T>(object payload, TimeSpan waitTime);
        T SendAndWaitForReply<T>(object payload, TimeSpan waitTime, IsDesiredReply<T> reply);
    }
}
