/*
 * Declares a large enumeration with default numbering and a one-method interface that maps a
 * string to a DbUtil.
 */
namespace FlexCel.Report
{
    /// <summary>
    /// Values take consecutive numbers from 0 in declaration order, so Converters is 0 and
    /// Disposable is 66. Inserting or reordering a member shifts every later value.
    /// </summary>
    internal enum TableIndex
    {
        Converters,
        ChunkRecs,
        OpenId11,
        StateDisplay,
        IsStruct,
        FFunction,
        MaxQueueSize,
        FireNow,
        JobDataMap,
        OriginalSize,
        LessCompiler,
        IsOpen,
        ColumnEndTime,
        CSByte,
        FCVTCIL,
        GenericTypes,
        IsStatic,
        FlagAbstract,
        DeleteStream,
        MapDefined,
        DbConfig,
        StateSelected,
        Unreachable,
        Written,
        Static,
        EmailRow,
        LockedValue,
        ColumnLockName,
        Variable,
        PrepareRecord,
        PendingWaits,
        TokenExpired,
        InitArray,
        Modifiers,
        TheFactory,
        Margin,
        TaskOfT,
        D2sLookupY,
        Waiting,
        Points,
        TheWriterDef,
        RenamedField,
        GetModules,
        LastPrepareId,
        SyncingUp,
        ReadImmediate,
        EmptyRuleSet,
        Completed,
        SButton,
        Regex,
        TextSource,
        ForcedBreak,
        FSharp,
        Security,
        TheHeaders,
        PlaceHolder1,
        XmlCData,
        ChunkEndNumber,
        FilePath,
        FallbackBinder,
        PrefixLength,
        WrappedBusMock,
        EndTimeUtc,
        SendSignal,
        InOptions,
        RoundTrip,
        Disposable,
    };

    /// <summary>
    /// Contract with a single lookup from a string argument to a DbUtil.
    /// </summary>
    internal interface NetworkTarget
    {
        DbUtil GetAllMessages(string IsExpired);
    }
}
