/*
 * Declares rendering code enumerations, most numbered sequentially from 0. The exception is
 * PollInterval, whose members are written as sums of powers of two. Each sum is evaluated at
 * compile time into a plain int constant.
 */
namespace FlexCel.Render
{
    /// <summary>
    /// Source order does not follow value order: EventDeleted = 1051 comes after Accuracy = 1352,
    /// and Compgenx = 30 comes after ColorOutLow = 1565. Writing each value as a sum shows its
    /// bits, e.g. NistTypeUri = 256 + 4 + 2 + 1 = 0x107. Going through every sum, no two members
    /// share a value, so a switch over them needs no duplicate labels.
    /// </summary>
    internal enum PollInterval : int
    {
        InternalStore = 0x0,
        /// <summary>
        /// Framer is 53 and DefaultMod is 55. Apart from these, only InternalStore, Compgenx (30)
        /// and INFINITE (247) lie below 256.
        /// </summary>
        Framer = 35 + 18,
        DefaultMod = 35 + 20,
        /// <summary>
        /// ReadRes through SchedName are 258, 259, 260, 261, 262, 263 and 264.
        /// </summary>
        ReadRes = 256 + 2,
        NewProxy = 256 + 2 + 1,
        PopupHeight = 256 + 4,
        ExtendedData = 256 + 4 + 1,
        Transactional = 256 + 4 + 2,
        NistTypeUri = 256 + 4 + 2 + 1,
        SchedName = 256 + 8,
        /// <summary>
        /// 128 + 128 + 32 + 4 + 2 + 1 = 295, or 0x127; the two 128s together are 256.
        /// </summary>
        ExecuteImpl = 128 + 128 + 32 + 4 + 2 + 1,
        SendQueue = 256 + 32 + 16 + 8 + 1,
        SubSource = 256 + 64 + 2,
        ModuleName = 256 + 64 + 8 + 1,
        SendEmail = 0x200 + 1,
        TextProvider = 0x200 + 8 + 1,
        LBracket = 0x200 + 16 + 1,
        Popref = 0x200 + 16 + 2 + 1,
        ThenExpr = 0x200 + 16 + 4,
        FixedTo = 0x200 + 32,
        GcRequested = 0x200 + 32 + 8,
        SkillMode = 0x200 + 32 + 16 + 1,
        BufferPool = 0x200 + 32 + 16 + 4,
        /// <summary>
        /// 0x300 is 768, so RetryStrategy is 804 and RefOutMask is 805.
        /// </summary>
        RetryStrategy = 0x300 + 32 + 4,
        RefOutMask = 0x300 + 32 + 4 + 1,
        /// <summary>
        /// StartingFrom to Filetype are the consecutive values 522 to 527.
        /// </summary>
        StartingFrom = 512 + 10,
        WriteLong = 512 + 11,
        AppsReadonly = 512 + 12,
        ConfigItems = 512 + 13,
        FieldBuilders = 512 + 14,
        Filetype = 512 + 15,
        Pinned = 1024 + 16,
        Semicolon = 1024 + 18,
        DefaultRadius = 1024 + 21,
        V11TypeUris = 1024 + 22,
        ScriptPacks = 1024 + 24,
        AbStreams = 1024 + 25,
        SocketError = 1024 + 41,
        JoinInfo = 1024 + 32 + 16 + 4 + 2,
        Emit1Data = 1024 + 256 + 32 + 1,
        JobExecDates = 1024 + 256 + 32 + 16 + 8,
        /// <summary>
        /// 0x500 is 1280, so Accuracy is 1352.
        /// </summary>
        Accuracy = 0x500 + 64 + 8,
        /// <summary>
        /// EventDeleted is a bare literal, 1051. The comma separating it from AvailWorkers (1024 +
        /// 31 = 1055) starts the next line, which C# accepts.
        /// </summary>
        EventDeleted = 1051
        , AvailWorkers = 1024 + 31,
        LastFlush = 1024 + 512 + 16 + 8 + 4,
        ColorOutLow = 1024 + 512 + 16 + 8 + 4 + 1,
        Compgenx = 16 + 8 + 4 + 2,
        ConfigNoSystem = 2048 + 16 + 8 + 2,
        Hseparator2 = 2048 + 512 + 256 + 32 + 2 + 1,
        Setupv1 = 1024 + 512 + 32 + 4 + 2,
        /// <summary>
        /// TimedOut to FieldLayouts are the consecutive values 298 to 302.
        /// </summary>
        TimedOut = 256 + 32 + 10,
        MovableWidth = 256 + 32 + 11,
        GradientInput = 256 + 32 + 12,
        Snippet = 256 + 32 + 13,
        FieldLayouts = 256 + 32 + 14,
        PopReceipt = 2048 + 16 + 4 + 2 + 1,
        CronEx = 2048 + 32 + 16,
        ZeroPad = 2048 + 256 + 32 + 2,
        AskForDuration = 2048 + 512 + 32 + 16 + 2,
        ReadByte = 2048 + 1024 + 256 + 32 + 16 + 2 + 1,
        LoginButton = 2048 + 256 + 64,
        LoggerType = 2048 + 512 + 256 + 64 + 1,
        /// <summary>
        /// 0xF00 is 3840, so ToggleButton is 3907, the largest value in the enum.
        /// </summary>
        ToggleButton = 0xF00 + 64 + 3,
        DocumentLine = 256 + 128 + 64 + 32 + 16,
        /// <summary>
        /// INFINITE is 247 (0xF7), lower than DocumentLine (496) even though it is listed after it.
        /// </summary>
        INFINITE = 128 + 64 + 32 + 16 + 4 + 2 + 1,
        SpinOrbitals = 256 + 128 + 64 + 32 + 16 + 8 + 1,
        CaretDisplay = 512 + 128 + 64 + 32 + 16 + 8 + 2,
        BlockMD5 = 512 + 128 + 64 + 32 + 16 + 8 + 2 + 1,
        MinBackoff = 512 + 128 + 64 + 32 + 16 + 8 + 4,
        /// <summary>
        /// 1791, or 0x6FF: every bit from 0x1 to 0x400 is set except 0x100.
        /// </summary>
        Brightness = 1024 + 512 + 128 + 64 + 32 + 16 + 8 + 4 + 2 + 1
    }

    internal enum SensorData
    {
        PopupWidth = 0x0,
        UsernameLength = 0x1,
        EnvVar2Key = 0x2
    }

    internal enum SimpleQuantity
    {
        Define = 0,
        IsSet = 1,
        MapSize = 2,
        ForceNewLine = 3
    }

    internal enum SpaceAlert
    {
        Terminating = 0x0,
        AccessTokens = 0x1,
        SubtractRole = 0x2,
        Sender = 0x3,
        SingletonLock = 0x4,
        AsyncState = 0x5,
        SuperTypes = 0x6,
        Database = 0x7,
        RequestFormKey = 0x8,
        LimitType = 0x9,
        Executor = 0xA,
        AllowContinue = 0xB
    }

    /// <summary>
    /// Nineteen codes, numbered 0 to 0x12 without gaps.
    /// </summary>
    internal enum SpritePackage
    {
        HasQuery = 0x0,
        StartLocation = 0x1,
        FieldsBuilder = 0x2,
        TopLevel = 0x3,
        NewBodyPos = 0x4,
        MaskType = 0x5,
        Layouts = 0x6,
        PrevSibling = 0x7,
        SecurePrompt = 0x8,
        ProxyType = 0x9,
        PendingKeys = 0xA,
        EmptyArray = 0xB,
        Strong = 0xC,
        FromPositions = 0xD,
        Paths = 0xE,
        ShortInlineR = 0xF,
        Sub2ProperName = 0x10,
        BundlePath = 0x11,
        CurComment = 0x12

    }

    internal enum StoreColor
    {
        AssemblyRefOS = 0x0,
        InCall = 0x1,
        ColumnContext = 0x2,
        Registration = 0x3
    }

    internal enum TextEditor : int
    {
        Subject = 0x0,
        FilePath = 0x1,
        CheckpointBuf = 0x2
    }

    /// <summary>
    /// Twenty-four codes, numbered 0 to 0x17 without gaps.
    /// </summary>
    internal enum UnfocusEffect
    {
        Google = 0x0,
        JoinMeeting = 0x1,
        WidthSpinner = 0x2,
        WindowsDash = 0x3,
        NumberToGet = 0x4,
        NullType = 0x5,
        Newval = 0x6,
        OrderedStage = 0x7,
        AdoAdapter = 0x8,
        AuthDeny403 = 0x9,
        Blendmode = 0xA,
        KeyMap = 0xB,
        Worker = 0xC,
        ScrollOffset = 0xD,
        CreateIndexes = 0xE,
        OriginalBounds = 0xF,
        DeletePrompt = 0x10,
        FnDo17 = 0x11,
        Lambda = 0x12,
        TestClass = 0x13,
        PrefixText = 0x14,
        BuiltInLibs = 0x15,
        DelegateEqual = 0x16,
        OperatorsUnary = 0x17
    }
}
