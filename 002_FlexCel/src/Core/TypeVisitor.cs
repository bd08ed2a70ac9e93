/*
 * Names 130 int-backed values numbered in sequence from 512 to 641 in declaration order, and only
 * the first member is given an explicit number.
 */
using System;
using System.Threading;

namespace FlexCel.Core
{
    internal enum TypeVisitor : int
    {
        /// <summary>
        /// Starting at 512 leaves 0 through 511 without names, so a default-valued field of this
        /// type holds 0, which matches no member.
        /// </summary>
        History = 512,
        /// <summary>
        /// Each member without an initializer is one more than the member above it, so Paths is 513
        /// and ExactArity is 514.
        /// </summary>
        Paths,
        ExactArity,
        CacheManager,
        NonceStore,
        VerifierBox,
        CountdownEvent,
        Point,
        OrigSeq,
        TreeFlattener,
        StepOver,
        EntryPoint,
        InEqualityRole,
        CheckedFunc,
        CharacterData,
        Revision,
        Predicate,
        TaggerKey,
        RolesAttribute,
        RxPair,
        Parse64,
        Virtual,
        HandlerAMock,
        IsParams,
        FINALLY,
        Publisher,
        FakeDnsIpsCmd,
        ColumnIntProp2,
        OnError,
        BulkInsertTask,
        Extension,
        TypeMembers,
        PeakWorkingSet,
        AsyncAwait,
        ReadType,
        AllowDocking,
        NumOfMessages,
        CurrentVersion,
        DurableField,
        INTERNAL,
        RootClass,
        Wrapped,
        Selected,
        NodeProvider,
        Aspect11,
        NoData,
        CmapLength,
        AsyncWaitEvent,
        Behavior,
        Lookup36,
        Locations,
        Pattern,
        ActionEntries,
        GitPath,
        Function,
        Acquire,
        PostLiteral,
        DisposedPool,
        BoundElement,
        AssignSym,
        CurrentEncoder,
        FoldDataRaw,
        TestRunner,
        Details,
        AdditionRole,
        /// <summary>
        /// Counting from History at 512, TimerThread is the 66th member and so equals 577.
        /// </summary>
        TimerThread,
        EnqueuedKeys,
        ResponseTo,
        FieldNames,
        AuthKey,
        UsernameLabel,
        Faulted,
        ExcludeRules,
        PrivateKey,
        Poly1Idx,
        MdHideBySig,
        AutoSort,
        HEADER,
        ConstantType,
        Ldarga,
        Strong,
        MyType,
        PartitionAt,
        ReconnInfo,
        CatchBlockRole,
        AssemblyTable,
        FormatterType,
        DefTag,
        Unspecified,
        GroupNames,
        FieldList,
        Reserved,
        PageUp,
        CurveB,
        FdFamANDAssem,
        Allowed,
        MemoizedStats,
        Insertion,
        WriteOnly,
        JsonData2,
        CopyFailed,
        Enabled,
        ToolbarBottom,
        Definitions,
        LiteralContent,
        StartReturn,
        FeedPageSize,
        PreReplica,
        RegisterMap,
        Soap12,
        ElementType,
        UserBinPath,
        IsTopLevel,
        ZoomFactor,
        InvalidScope,
        External,
        TextLine,
        Pipeline,
        CmapIndex,
        PQTermType,
        LogsDirectory,
        ToDelete,
        ErrorReason,
        RunnerRaw,
        CastConverters,
        SchedSignaler,
        RequireMaster,
        IsNullable,
        ShouldHandle,
        /// <summary>
        /// TheGraph is the 130th member, so its value is 512 + 129 = 641; inserting a member
        /// anywhere above shifts it and every member that follows.
        /// </summary>
        TheGraph
    }
}
