/*
 * Numbers 44 members consecutively from 0 to 43 with no gaps and no repeats, so each integer in
 * that range maps to exactly one name and can be used directly as an index into a 44-slot array.
 */
using System;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal enum TXlsxUriSlot
    {
        ResultEmitter = 0,
        MaxPosition = 1,
        AgeLabel = 2,
        BuildinUsers = 3,
        IsSingleton = 4,
        MethodHasThis = 5,
        OneWay = 6,
        Pixels = 7,
        ParamDef = 8,
        AllBundles = 9,
        BindingParser = 10,
        RemovalLength = 11,
        JsonMetadata2 = 12,
        InlinePhi = 13,
        SubType = 14,
        Streaming = 15,
        WidthSpinner = 16,
        FormatterType = 17,
        StubFullUrl = 18,
        MethodImpl = 19,
        NullableRole = 20,
        Ellipsized = 21,
        Units = 22,
        NoCheckpoints = 23,
        DetermineMode = 24,
        CLSCompliant = 25,
        WatchSlowMsg = 26,
        Event7 = 27,
        YuiLoaderHttp = 28,
        MoveAllForward = 29,
        FixedBoolArray = 30,
        ControlCTrap = 31,
        NameProperty = 32,
        Catalog = 33,
        SecondToFirst = 34,
        NoNamespace = 35,
        StateNormal = 36,
        HashSize = 37,
        ProcedureName = 38,
        LineBreak = 39,
        EventAccepted = 40,
        MaxSpin = 41,
        Responding = 42,
        /// <summary>
        /// NewText holds the highest value, 43; adding a member after it keeps the run without
        /// gaps.
        /// </summary>
        NewText = 43
    }
}
