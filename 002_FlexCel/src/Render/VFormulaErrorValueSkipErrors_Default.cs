/*
 * Declares four independent enumerations whose members are numbered consecutively from 0:
 * PendingEvent has three values, HttpMangler seven, DarkenBlendOp four and ContextImpl four.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal enum PendingEvent
    {
        PROTOCOL = 0,
        PerfCounter = 1,
        ErrorText = 2,
    }

    internal enum HttpMangler
    {
        MappedStrings = 0,
        StatsSelector = 1,
        ChunkId = 2,
        AuthDeny403 = 3,
        CbLines = 4,
        IsSelected = 5,
        ItemsControl = 6,
    }

    internal enum DarkenBlendOp
    {
        VALUETYPE = 0,
        DbPathDefault = 1,
        RoomsPerFloor = 2,
        ParseError = 3,
    }

    internal enum ContextImpl
    {
        CurrentResults = 0,
        ShiftLeftRole = 1,
        NonceLength = 2, 
        SourceLevel = 3,
    }
}
