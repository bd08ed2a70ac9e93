/*
 * Assigns int codes to render values, mixing decimal and hex literals. A member without an
 * initializer takes the previous member's value plus one, so numeric order differs from
 * declaration order.
 */
using System;





namespace FlexCel.Render
{
    internal enum TRenderCodes : int
    {
        Aspect34,
        LastException = 53,
        FakeDnsIpsEnv = 55,
        OptionPages = 258,
        /// <summary>
        /// Semicolon through GettingContent follow OptionPages and take 259 to 263.
        /// </summary>
        Semicolon,
        CryptoPassword,
        Ordinal,
        ErrorType,
        HeaderLength,
        GettingContent,
        TestType = 0x127,
        Button1 = 0x139,
        Checkpoints = 0x142,
        SubjFillType = 0x149,
        Strength = 513,
        CexTryCount = 0x209,
        TheSimpleChain = 0x211,
        Tracks = 0x213,
        /// <summary>
        /// Three follows Tracks, so it is 0x214.
        /// </summary>
        Three,
        Invariant = 0x220,
        BoolPrimitiveN = 0x228,
        CbSyms = 0x231,
        RetryCount = 0x234,
        AllVisualLines = 0x324,
        UsingVariable,
        /// <summary>
        /// DisplayName starts at 0x20a, just past CexTryCount at 0x209, so FileIsDirty through
        /// WorkingSet take 0x20b to 0x20f.
        /// </summary>
        DisplayName = 0x20a,
        FileIsDirty,
        Declarators,
        Hseparator,
        AlreadyUsed,
        WorkingSet,
        Restrictions = 0x410,
        StaticClass = 0x412,
        CacheAction = 0x415,
        Sequence,
        BannerStyle = 0x418,
        ExecutionCount,
        TheFormatter = 0x429,
        PRIME4 = 0x436,
        SpeedOrders = 0x521,
        WriterType = 0x538,
        Canvas = 0x548,
        IdStrategy = 0x41b,
        Discriminator = 0x41f,
        BuffPosition = 0x61c,
        CoreQueues,
        /// <summary>
        /// CoreQueues takes 0x61d from BuffPosition before MD5Size sets the value back to 30.
        /// </summary>
        MD5Size = 30,
        LastMouseXY = 0x81a,
        Scavenge = 0xb23,
        DomainLength = 0x626,
        FnDo12 = 298,
        /// <summary>
        /// Anchors through PeekToken follow FnDo12 and take 299 to 302.
        /// </summary>
        Anchors,
        ExplicitTarget,
        Reflect,
        PeekToken,
        RuleSets = 0x817,
        StreamingData = 0x830,
        Md5Mismatch = 0x922,
        ResponseFlags = 0xa32,
        DefaultFlags = 0xd33,
        FakeEngine = 0x940,
        ResolveLinkTos = 0xb41,
        CsDemo1 = 0xf43,
        CLSCompliant = 496,
        QuotedRegEx = 247,
        HexFloatUpper = 505,
        AdditionMask = 0x2fa,
        /// <summary>
        /// ResolveCache and Label4 follow AdditionMask and become 0x2fb and 0x2fc.
        /// </summary>
        ResolveCache,
        Label4,
        BaseRuleSet = 0x6ff,
    }
}
