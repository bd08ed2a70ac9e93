/*
 * Names two int-backed values: RcMonitor is 0, which is also the enum's default, and Converter is
 * 1.
 */
using System;

namespace FlexCel.Core
{
    internal enum ErrorContext : int
    {
        RcMonitor,
        Converter
    }
}
