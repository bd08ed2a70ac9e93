/*
 * Declares UserDatabase, a long code list starting at 1, and ErrorModel, an interface of geometry
 * operations over FlexCel.Core ranges, rectangles and anchors. LeafShort follows. A second
 * namespace block adds the BotStrings interface to FlexCel.XlsAdapter. Only signatures appear
 * here; implementers supply all behavior, and the types share no state.
 */
namespace FlexCel.Render
{
    /// <summary>
    /// Numbering starts at 1, so default(UserDatabase), which is 0, has no name. Three numbers
    /// inside the range are skipped: 0x45 (between Readonly and Dinosaur), 0x6B (between
    /// EmitEnabled and Markup) and 0x75 (between OrdinaryUser and ModeImpl). Casting one of these,
    /// or 0, or anything above 0x7A, still gives a value, but Enum.IsDefined reports it as
    /// undefined.
    /// </summary>
    internal enum UserDatabase
    {
        Variance = 0x1,
        StatementStart = 0x2,
        CatchUpError = 0x3,
        StringCache = 0x4,
        TheUrlResolver = 0x5,
        IsArg = 0x6,
        BlobHeap = 0x7,
        TwoWay = 0x8,
        VersionString = 0x9,
        NoResponse = 0xA,
        Chunks = 0xB,
        MyVidoop = 0xC,
        StateNoItems = 0xD,
        RedirectUrl = 0xE,
        EncryptionKey = 0xF,
        OptionTypeRole = 0x10,
        GetNameButton = 0x11,
        DbProvider = 0x12,
        IntResult = 0x13,
        ParentModels = 0x14,
        MajorVersion = 0x15,
        OffPad = 0x16,
        VboxOutputSpin = 0x17,
        XmlMetadata2 = 0x18,
        GpmodiSize = 0x19,
        Label2 = 0x1A,
        PostRequest = 0x1B,
        CurrentSection = 0x1C,
        FormatterCtor = 0x1D,
        Intersect = 0x1E,
        BlobsElement = 0x1F,
        LastRecordType = 0x20,
        CanonicalXri = 0x21,
        MasterName = 0x22,
        ThePredicate = 0x23,
        ToTime = 0x24,
        CancelPrompt = 0x25,
        CurrentLayout = 0x26,
        LabelInputHist = 0x27,
        BlankBuffer = 0x28,
        Covariant = 0x29,
        Pdbver = 0x2A,
        Event5 = 0x2B,
        AllRequired = 0x2C,
        RemovalLength = 0x2D,
        IsDictionary = 0x2E,
        PrettyPrinter = 0x2F,
        PerfJob = 0x30,
        StateDeleted = 0x31,
        FullnameRow = 0x32,
        BinderTypeName = 0x33,
        IsFrozen = 0x34,
        UserDocument = 0x35,
        BaseCommit = 0x36,
        PrevPos = 0x37,
        Unloaded = 0x38,
        VisitedFile = 0x39,
        Steppers = 0x3A,
        Statements = 0x3B,
        CommandReject = 0x3C,
        OrgWrite = 0x3D,
        Template = 0x3E,
        BtnDown = 0x3F,
        Subtraction = 0x40,
        InnerCache = 0x41,
        LicenseLines = 0x42,
        ResourceXml = 0x43,
        Readonly = 0x44,
        Dinosaur = 0x46,
        Lightness = 0x47,
        ImageHelper = 0x48,
        Cancelled = 0x49,
        CallQueue = 0x4A,
        SrcPtrs = 0x4B,
        DbPathDescr = 0x4C,
        ContentBuilder = 0x4D,
        LastRealChar = 0x4E,
        Property2 = 0x4F,
        IsInitialized = 0x50,
        ChainStack = 0x51,
        TheFiles = 0x52,
        InlineArg = 0x53,
        PngOptimizer = 0x54,
        AccountId = 0x55,
        LoggedInPanel = 0x56,
        UndoStack = 0x57,
        OneWayToSource = 0x58,
        UnitTests = 0x59,
        TryAgain = 0x5A,
        DateTimeRange = 0x5B,
        TestCase = 0x5C,
        CurveB = 0x5D,
        ResizeCursorH = 0x5E,
        DwMinor = 0x5F,
        TypeRef = 0x60,
        Length = 0x61,
        Encoders = 0x62,
        ResolveVisitor = 0x63,
        MinDateTime = 0x64,
        Capture = 0x65,
        Visuals = 0x66,
        StaticClass = 0x67,
        Initialize = 0x68,
        OpenId20 = 0x69,
        EmitEnabled = 0x6A,
        Markup = 0x6C,
        MaxToken = 0x6D,
        FindContact = 0x6E,
        CaretOpacity = 0x6F,
        Coefficient = 0x70,
        EnclosingClass = 0x71,
        DirectoryName = 0x72,
        Iterator = 0x73,
        OrdinaryUser = 0x74,
        ModeImpl = 0x76,
        AllCredentials = 0x77,
        LightColor = 0x78,
        LoadCalled = 0x79,
        MdFamANDAssem = 0x7A
    }

    internal interface ErrorModel
    {
        /// <summary>
        /// Takes a cell range, a rectangle and a client anchor, and returns its result as a new
        /// TUIRectangle rather than through a ref parameter.
        /// </summary>
        FlexCel.Core.TUIRectangle GetScriptSite(FlexCel.Core.TXlsCellRange RenewalDate, FlexCel.Core.TUIRectangle MarshalInfo, FlexCel.Core.TClientAnchor TagName);
        /// <summary>
        /// Returns a nullable TPointF, so an implementation can report that there is no point by
        /// returning null. Callers must test HasValue before using the result.
        /// </summary>
        FlexCel.Core.TPointF? ParseOrderBy(FlexCel.Core.TXlsCellRange SomeBoolean, FlexCel.Core.TUIRectangle IsFolded, int NestingLevel, int ILStart);
        /// <summary>
        /// Returns nothing directly. Results come back through ThirdItem and DeviceId, which are
        /// ref parameters, so the caller must pass initialized variables and then sees whatever the
        /// implementation assigns. MinLength takes an Analytics code.
        /// </summary>
        void TestMapGuid(int ConferenceName, int InsertMode, SharedSteps IsConstructor, Analytics MinLength, ref FlexCel.Core.TUIRectangle ThirdItem, ref FlexCel.Core.TUIRectangle DeviceId);
    }


    internal enum LeafShort
    {
        UserUpdated = 0x0,
        IUnknown = 0x1,
        CommandAction = 0x2,
        UselessOption1 = 0x3
    }



}

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Both methods return void, so callers get no result value from either call.
    /// </summary>
    internal interface BotStrings
    {
        void VerifyArgument(JReMatcher Antonym, CompletionData IsReuseSlot, int TestDataFile);
        void CsvNonAgnostic(OidGenerator UserFlags, int ConfigLock, WriteDelegate InReceive);
    }
}
