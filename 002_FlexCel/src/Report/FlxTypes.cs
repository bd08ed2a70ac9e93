/*
 * Declares value types for report code: enumerations of named int codes, the SchemaScope struct,
 * and the RefCmp interface. SchemaScope groups a string with an ActionQueue and a TOneCellValue.
 * RefCmp turns a string into an AccountStrings result through its single method. None of these
 * types holds shared state or logic of its own. The using directives bring OleDb, security policy,
 * FlexCel.Core and FlexCel.XlsAdapter names into scope.
 */
using System.Data.OleDb;
using System.Security.Policy;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
    /// <summary>
    /// Has no explicit base type, so it is backed by int. Both members are negative and none is 0,
    /// so default(ActionOption) is an unnamed value that matches neither member.
    /// </summary>
    internal enum ActionOption
    {
        TheInput = -1,
        MyRole = -2,
    }
    internal enum AstBuilder: int
    {
        StackBefore = 0,
        InvokeBuilder = 1,
        Doubleclick = 2,
    }
    /// <summary>
    /// Values run 0 to 71 without gaps, 72 members in all, so a value can index a 72-element array;
    /// for example, Trigger (41) selects element 41.
    /// </summary>
    internal enum Model11: int
    {
        CursorZoom = 0,
        CurSizeSize = 1,
        Explicit = 2,
        Scanners = 3,
        FieldInits = 4,
        NewParameter = 5,
        InsideGrip = 6,
        SlotAttribute = 7,
        QueryOrLambda = 8,
        Registrations = 9,
        ServiceName = 10,
        Deflate = 11,
        StatementStart = 12,
        TagLine = 13,
        HasUnread = 14,
        EventsRateName = 15,
        IsDismissed = 16,
        Initobj = 17,
        AuthRequest = 18,
        LinkHtml = 19,
        UNSUPPORTED = 20,
        TheRouteValues = 21,
        Connecting = 22,
        AclMetaRead = 23,
        SessionKey = 24,
        SubmitButton = 25,
        SignInButton = 26,
        UpdateContent = 27,
        KeyValueRegex = 28,
        DefinesEnv = 29,
        CommonShPaths = 30,
        Sizeof = 31,
        CorThread = 32,
        FindParking = 33,
        LineVar = 34,
        DaysOfWeek = 35,
        TagSet = 36,
        ClaimedIdLabel = 37,
        ScheduleJobs = 38,
        MinColumn = 39,
        GlobalId = 40,
        Trigger = 41,
        RowSize = 42,
        FieldMapped = 43,
        Unaligned = 44,
        OffColumnEnd = 45,
        TcpPortEnv = 46,
        COMMITTING = 47,
        IfRequired = 48,
        Unwrappers = 49,
        MaxGeneration = 50,
        YyRindex = 51,
        RedoStack = 52,
        ResolveLinkTos = 53,
        Latitude = 54,
        ListParent = 55,
        Routes = 56,
        StateInactive = 57,
        BtnConnect = 58,
        RecordLength = 59,
        SizeFactor = 60,
        FakeDnsCmd = 61,
        Gen2ItemsCount = 62,
        ErrorException = 63,
        ScopeOption = 64,
        FileStreams = 65,
        PopReceipt = 66,
        Expected = 67,
        ThisName = 68,
        GetCompletions = 69,
        CtorInfo = 70,
        BuildInEvent = 71,
    }
    internal enum Model6: int
    {
        ImplMap = 0,
        Fingerprint = 1,
        ArrayOfArrays = 2,
        SignInPrompt = 3,
        VERSIONS = 4,
    }
    /// <summary>
    /// Members are declared out of order. The values 0 to 5 form a contiguous block, while
    /// ShowAllMembers and BufferManager sit apart at 1000 and 1001, so a check such as value &lt;=
    /// 5 keeps only the low block.
    /// </summary>
    internal enum MvxFullBinding: int
    {
        ShowAllMembers = 1000,
        IsAvailable = 2,
        StagedEvents = 4,
        MyAmbrosia = 3,
        ReadRoles = 5,
        Hashing = 0,
        BehaviorIds = 1,
        BufferManager = 1001,
    }
    internal enum NoneClass: int
    {
        Active = 0,
        StreamLock = 1,
        Minimized = 2,
    }
    internal enum RecordedOutput: int
    {
        LogsDescr = 0,
        LoadQueue = 1,
        UselessOption1 = 2,
    }
    /// <summary>
    /// Single-method contract: CreateComboBox takes one string and returns an AccountStrings.
    /// </summary>
    internal interface RefCmp
    {
        AccountStrings CreateComboBox(string InvalidDSig);
    }
    /// <summary>
    /// EnumValue is a string, so it is null in a default instance.
    /// </summary>
    internal struct SchemaScope
    {
        public string EnumValue;
        public ActionQueue LineComment;
        public TOneCellValue Watch;
    }
    /// <summary>
    /// Values run 0 to 3, and Count (3) is an ordinary member; an unset field reads as
    /// QueueDisabled.
    /// </summary>
    internal enum SocketProxy: int
    {
        QueueDisabled = 0,
        BsonType = 1,
        XmlMetadata2 = 2,
        Count = 3,
    }
    internal enum TextEditor: int
    {
        Inspector = 0,
        INTERNAL = 1,
        ChunkPool = 2,
        LineMiddle = 3,
    }
    internal enum TimeExtensions: int
    {
        PasswordLength = 0,
        ReceivePort = 1,
        Excluded = 2,
    }
}
