/*
 * Exposes the current time through a single Now property.
 */
using System;

namespace Calviria
{
    public interface ITimeSource
    {
        DateTime Now { get; }
    }
}
