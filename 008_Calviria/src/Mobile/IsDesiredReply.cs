/*
 * Predicate deciding whether a received reply of type T is the awaited one.
 */
namespace Calviria.Mobile
{
    public delegate bool IsDesiredReply<in T>(T obj);
}
