/*
 * Defines an internal enumeration of named integer codes with explicit values, so inserting or
 * reordering members does not renumber the others.
 */
using System;

namespace FlexCel.Core
{
    internal enum SeatUpdated
    {
        Mode32 = 1,
        FnRest = 2,
        HitCount = 3,
        BlobNotFound = 4,
        MockContext = 5,
        OpAssociations = 6,
        GitVersion = 7,
        AllPluginTypes = 8,
        MaxJsonLength = 9,
        FlagVirtual = 10,
        NodeStartIndex = 11,
        Cancelled = 12,
        VerbatimBit = 13,
        LoadString = 14,
        ButtonReset = 15,
        UrlModifier = 16,
        DRightToLeft = 17,
        BlinkTimer = 18,
        InvalidAclType = 19,
        PARTIAL = 20,
        YyDgoto = 21,
        RealmHost = 22,
        Idempotent = 23,
        /// <summary>
        /// No member has the value 24; the numbering jumps from 23 straight to 25.
        /// </summary>
        Drawing = 25,
        Pending = 26,
        BodyRegion = 27,
        UnknownType = 28,
        FHasEH = 29,
        CanRead = 30,
        Committing = 31,
        LineBreak = 32,
        Func = 33,
        MethodCache = 34,
        AcceptEncoding = 35,
        CorrelationId = 36,
        BindingModes = 37,
        NewVisualLines = 38,
        Language = 39,
        Registrations = 40,
        LoadedTriggers = 41,
        Parse64 = 42,
        EmittedEvents = 43,
        Cookie = 44,
        Hashtag = 45,
        Coverage = 46,
        VariableRefA = 47,
        /// <summary>
        /// This is the only negative member, and it sits apart from the positive codes; the values
        /// 48 through 56 belong to no member.
        /// </summary>
        TagsReadOnly = -1,
        Nesting = 57,
        InstanceEvents = 58,
        KnownLayer = 59,
        ResourceUrlBox = 60,
        DataRecord = 61,
    }
}
