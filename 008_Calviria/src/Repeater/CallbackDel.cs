/*
 * Generic callback carrying a sender, the ServiceType it concerns, and typed data.
 */
namespace Calviria.Repeater
{
    public delegate void CallbackDel<in T, in S>(T sender, ServiceType key, S data);
}
