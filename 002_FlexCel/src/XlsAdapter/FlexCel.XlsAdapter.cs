/*
 * Declares FlexCel.XlsAdapter enumerations and the LevelsEffect interface, with no
 * implementations. LevelsEffect pairs WriteVersion, which takes three ints and a bool, with
 * methods that return ints, a SimpleCommand selected by an int, and a bool from ShowBubble.
 * MsfDirectory is a [Flags] set of four single bits. EventModel and LevelsDialog leave gaps in
 * their numbering.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal enum AtomicLong : int
    {
        CustomId = 0,
        SecondNameEnum = 1,
        GroupSelection = 2,
        Relaxed = 3,
    }
    internal enum CastEnumerator : int
    {
        UNSUCCESSFUL = 0,
        TryAgain = 1,
        MethodFilters = 2,
    }
    internal enum ChainUrlParams : int
    {
        IsAtEnd = 0,
        HourOfDay0 = 1,
    }
    internal enum ClassWithTitle : int
    {
        ActualSmtpHost = 0,
        InsertUtil = 1,
        IsPrimary = 2,
        Startpoint = 3,
    }
    internal enum ClipperBase : int
    {
        LocalityName = 0,
        MeasureTime = 1,
        FixedBoolArray = 2,
        EventB = 3,
        Reordering = 4,
    }
    internal enum EnumerableShim : int
    {
        PendingCalls = 0,
        CmapLength = 1,
        ToggleButton = 2,
    }
    /// <summary>
    /// The values 6, 13, 14 and 28 have no member, so casting them gives unnamed values. A table
    /// indexed by the value needs 31 entries, covering 0 to 30.
    /// </summary>
    internal enum EventModel : int
    {
        UserDocument = 0,
        VisualLocation = 1,
        LogsDescr = 2,
        Preserve = 3,
        WidthSpinner = 4,
        NoSuchClient = 5,
        TheFacility = 7,
        CmdLineList = 8,
        BlueChannel = 9,
        ArgListAccess = 10,
        RTSpecialName = 11,
        CursorZoomIn = 12,
        ColorOutHigh = 15,
        WriteThrough = 16,
        CreatorMap = 17,
        RedLevels = 18,
        IncludeRoot = 19,
        CharsLine = 20,
        QueryPath = 21,
        EngineWrapper = 22,
        Composer = 23,
        NestedPublic = 24,
        Google = 25,
        Aspect11 = 26,
        CurrentResult = 27,
        InNsSymbol = 29,
        SasKeySetting = 30,
    }
    internal enum ExpandCssUrls : int
    {
        Newline = 0,
        SavedIdx = 1,
        WebLink = 2,
    }
    internal enum HostExpr : int
    {
        PriClassBase = 0,
        StateAccessor = 1,
        Thisadjust = 2,
        Critical = 3,
        COMMITTED = 4,
        StartColumn = 5,
    }
    internal enum LabelLatLng : int
    {
        XmlEndInlineVB = 0,
        MaxFlushDelay = 1,
        Asset2 = 2,
        BannerStyle = 3,
        NullRoleId = 4,
    }
    /// <summary>
    /// Jumps from OriginalSize (2) to Contains (18). It then steps to 20, 24, 28 and Nominator
    /// (32), and runs consecutively from 33 to 36.
    /// </summary>
    internal enum LevelsDialog : int
    {
        RETURN = 0,
        Yellow = 1,
        OriginalSize = 2,
        Contains = 18,
        SymReader = 20,
        TOffset = 24,
        WriterBus = 28,
        Nominator = 32,
        Prepares3 = 33,
        InCall = 34,
        RepoHookWrite = 35,
        TheFubuRequest = 36,
    }
    internal interface LevelsEffect
    {
        void WriteVersion(int AnotherValue, int NotAString, int RemoteTrim, bool HeaderView);
        int ReadAcceptType();
        int EmitArrayNew();
        SimpleCommand SetLeasedState(int DnsSafeHost);
        bool ShowBubble();
    }
    internal enum MetroBinder : int
    {
        Resolving = 0,
        Shipped = 1,
        StateNumber = 2,
    }
    /// <summary>
    /// Four single-bit flags, 1, 2, 4 and 8, with no zero member. An empty combination therefore
    /// prints as 0, and all four flags together equal 15.
    /// </summary>
    [Flags]
    internal enum MsfDirectory : int
    {
        ConferenceCode = 1,
        IsCommitted = 2,
        YyNames = 4,
        UseMetadata = 8,
    }
}
