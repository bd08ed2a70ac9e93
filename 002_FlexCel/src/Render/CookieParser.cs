/*
 * An internal enum with one member, BusyWorkers, equal to zero.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum CookieParser
    {
        BusyWorkers = 0
    }
}
