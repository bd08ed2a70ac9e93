namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Where a chart axis sits (axPos: l, r, t, b), numbered as TChartAxisPos (Left, Right, Top, Bottom), which
    /// XlsxChart casts it to and from, under the names the chart reader, writer and XlsxChart use.
    /// </summary>
    enum TXlsxAxisPos
    {
        Default,
        Low,
        Medium,
        High,
        l = Default,
        r = Low,
        t = Medium,
        b = High,
        if4565d9511f74fdaad36154fa4b96cd2 = b,
        gf43a7c77f136477e883d2aa0036426c5 = l,
        hafe57839a7c3437880211a267a096d90 = r,
        l0fe1d08333674f3690c9bd761c6e238f = t,
    }

	/// <summary>
	/// How a picture fills a chart element (pictureFormat), in the schema's order: stretch, stack, stackScale, under the
	/// names the chart reader (TXlsxChartReader) and writer (TXlsxChartWriter) use.
	/// </summary>
	enum TXlsxPictureFormat
    {
        Basic,
        Standard,
        Extended,
        h7da0cc1783d14d17b810eaf36d1b7d52 = Basic,
        y96a783b321f94aaf8b21d8fd7b698802 = Standard,
        d780f353459bb49c6a2b71f54bbe1c483 = Extended,
    }

    /// <summary>
    /// Every value is explicit, so the order of the members does not change any number.
    /// </summary>
    enum ImageReader
    {
        None = 0,
		Code534 = 534,
        Code980 = 980,
		Code1346 = 1346,
		Code1760 = 1760,
		Code1130 = 1130,
		Code1960 = 1960,
        Code2048 = 2048,

		// The values under the names the picture store (BlogModel.CredRead) gives them: the instance of
		// an EMF, WMF, JPEG, PNG and DIB picture record, and of any other kind.
		f6c795df9460e4166839a17bb7de9d3dd = Code980,
		j2e3c7d26a2b54208a38f8813500bbeb7 = Code534,
		s5530796124cd4238bb69aaaedbf70aed = Code1130,
		k1a164ada29514c8b90077582a8d9a2c8 = Code1760,
		y3cd1313c19814535983e90dd309d72e6 = Code1960,
		g27ed83bd2a6749f4b8f4a6be55da33fe = Code2048,
	}

    /// <summary>
    /// There is no member for 12, and none below 4, so default(TXFExtPropertyType) is 0 and is not a
    /// named value.
    /// </summary>
    enum TXFExtPropertyType
    {
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7,
        Kind8 = 8,
        /// <summary>
        /// Kind9 to Kind11 take their values only because Kind8 is explicitly 8 just before them.
        /// </summary>
        Kind9, //value is 9
        Kind10, //value is 10
        Kind11, //value is 11
        Kind13 = 13,
        Kind14 = 14,
        Kind15 = 15,

        // The same values under the names the cell format (TXFRecord) applies the extended
        // properties of an XFEXT record by.
        ForegroundColor = Kind4,
        BackgroundColor = Kind5,
        Gradient = Kind6,
        TopBorderColor = Kind7,
        BottomBorderColor = Kind8,
        LeftBorderColor = Kind9,
        RightBorderColor = Kind10,
        DiagonalBorderColor = Kind11,
        FontColor = Kind13,
        FontScheme = Kind14,
        Indent = Kind15
    }

	/// <summary>
	/// The kind of an of-pie chart (ofPieType): pie (the default) or bar, under the names the chart reader and writer use.
	/// </summary>
	enum TXlsxOfPieType
    {
        Default,
        Alternate,
        c7913c8d3c66d48e088c43a08c18545cb = Default,
        xe8d3f76e71d1425e9605f6fc0daf8d59 = Alternate
    }

    enum ProcSym32
    {
        SessionAware,
        Shared,
        Exclusive,
        // The chart reader's names: a plain spPr (k5926...), the spPr of a data label's extension, which only adds
        // what the label's own spPr lacks (kfe72...), and the label's own spPr (k0e0a...).
        k5926ab7c8f694a219aea634c7d1c05f0 = SessionAware,
        kfe72f773c6224b0e8eac0f969e208e21 = Shared,
        k0e0aca71a49f44e38945477d030db225 = Exclusive
    }

    /// <summary>
    /// The style of a radar chart (radarStyle): standard (the default), marker, filled, under the names the chart
    /// reader, writer and XlsxChart use.
    /// </summary>
    enum TXlsxRadarStyle
    {
        None,
        Topic,
        Target,
        gc13472e5923f48e8a9d394203cad6508 = None,
        ub1758bf0e3424099aae4097dd38860e7 = Topic,
        s01261ccc9c0646e6acaac9f6f3b0d21b = Target,
        MultipleCategories = ub1758bf0e3424099aae4097dd38860e7,
        SharedCategories = s01261ccc9c0646e6acaac9f6f3b0d21b
    }

    /// <summary>
    /// Result is 0, and 1 to 3 have no member. Input takes 5 and the rest count on to ModeSwitch at
    /// 21.
    /// </summary>
    enum RestfulService
    {
        Result,
        LocalFilePath = 4,
        Input,
        ErrMsgFormat, //6
        ExternalHttp, //7
        ResultExpr, //8
        RedLevels, //9
        OnStopped, //10
        EqualTo, //11
        Unspecified, //12
        LockScope, //13
        Optimized, //14
        ShiftRightRole, //15
        Upgrade, //16
        TestRunTime, //17
        DataFromFake, //18
        TheResult, //19
        StdInStream, //20
        ModeSwitch, //21
    }

    /// <summary>
    /// Values 8 to 15 have no member, and TimerPeriod takes 17 from PrivateCache.
    /// </summary>
    enum SparkleInvite
    {
        None, //0
        Basic, //1
        VimRaw,     //2
        DoDeleteTask,    //3
        TypedByRef, //4
        NotAcceptable, //5
        FreePageMap, //6
        WriteRes, //7
        PrivateCache = 16,
        TimerPeriod, //17

        // The kind BlogModel.CreateCallback gives a picture of a kind it does not list: unknown.
        k442e7183dc2240af8d923c5a710fa1b5 = Basic,
    }

    /// <summary>
    /// The kind of the data source of chart categories (cat, xVal), in the schema's order: multiLvlStrRef,
    /// numRef, numLit, strRef, strLit, under the names the chart reader, writer and series use.
    /// </summary>
    enum TXlsxCategoryDataKind
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        zad67ad4a0144430084233923613e4ad0 = First,
        o383423224a4b48bf9645884e8c7b4480 = Second,
        s7702ca9f8ef642ccabbb6d8c3739dae6 = Third,
        wb503cf0a4b194751be21cc548cc9bb5f = Fourth,
        wf76c3b9f30ca4439ad095e4f10eb8df2 = Fifth
    }

    /// <summary>
    /// The value type of chart error bars (errValType), in the schema's order: cust, fixedVal, percentage,
    /// stdDev, stdErr, under the names the chart reader, writer and series use.
    /// </summary>
    enum TXlsxErrorValueType
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        o63a42e5835de4bdf982c361826802833 = First,
        i7aa645272a874d68a028b3053919ee1b = Second,
        f6fffcf39b98d4612937ff1e7a8c5fdf2 = Third,
        u2fbe5f477ae1424e957180dc78493eae = Fourth,
        eb2392dc109914134876af8c297458bcc = Fifth
    }

    /// <summary>
    /// How the labels of a category axis are aligned (lblAlgn), in the schema's order: ctr (the default), l, r, under the
    /// names the chart reader and writer use.
    /// </summary>
    enum TXlsxLabelAlign
    {
        Back,
        Middle,
        Front,
        ctr = Back,
        l = Middle,
        r = Front,
        mf1edd302f95d4ace952d2b6326fc4057 = ctr,
        a544833ccb3774ca4844f666f08f07260 = l,
        q9714da8094e84c4bbb0c21072a33beda = r
    }

    /// <summary>
    /// How an of-pie chart splits its points (splitType), in the schema's order: auto (the default, which the writer
    /// leaves out as Empty), cust, percent, pos, val, under the names the chart reader and writer use.
    /// </summary>
    enum TXlsxOfPieSplitType
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Empty = First,
        nc36bec74529049078805fa30a2a7e18d = First,
        o2b31bfcafece433a969bde9ef5e26855 = Second,
        l728168699c6640fe972e652a743defff = Third,
        y0b4d1f70b30f41be92fe8dc916535e41 = Fourth,
        q5566c953334c4ab886cc8cc5d7c35fc6 = Fifth
    }

    enum ToDoUtterances
    {
        First,
        Second,
        Third,

        // The source of a table's data (its tableType), as the xlsx reader and writer name the
        // same values.
        Worksheet = First,
        Xml = Second,
        QueryTable = Third
    }

    enum TXlsxAxisCrosses
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,

        // Where an axis of an xlsx chart crosses the other (crosses, or crossesAt for a value),
        // under the names the chart reader uses and those the chart writer and XlsxChart use. A
        // new axis has no crossing of its own, which writes no crossing element.
        none = First,
        autoZero = Second,
        max = Third,
        min = Fourth,
        value = Fifth,
        e2c06e4332dbb4824ac96108eb916aae5 = First,
        n9a42f8eed2704714b20440f46cc44ff5 = Second,
        m490c399fe395429cbd95fa5075f082d0 = Third,
        c85795df8f31f468e98f733fe52240f4e = Fourth,
        m9d5e923cd7b34665a04940e17fd81754 = Fifth
    }

    /// <summary>
    /// No member is 0, so an unset field of this type holds a value that is not named here.
    /// </summary>
    enum TStringLengthType
    {
        OneByte = 1,
        TwoBytes
    }

    enum TFormulaKind
    {
        Receiver,
        Watches,
        Thrown,
        StateLoaded,
        ArgList
    }

    /// <summary>
    /// The type of a chart trendline (trendlineType): exp, linear, log, movingAvg, poly, power in the schema's order,
    /// under the names the chart reader, writer and TXlsxTrendline use.
    /// </summary>
    enum TXlsxTrendlineType
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth,
        Sixth,
        i5677b97fb85b4a268d91a7bb763f46fd = First,
        qcfea85e3f32147fc90e5c5b331a10142 = Second,
        pf601ef5233e24c408c2385d2d301f7aa = Third,
        nad7ae88ab0374a97861572032d78ff4a = Fourth,
        f28805cf760ee471093ab3b8ae8f89c1d = Fifth,
        idcaf15f952f4440aa159f57e28adce06 = Sixth
    }

    enum OutRec
    {
        EventCalls = 5,
        InternalStore = 16,
        CSharp = 32,
        NoActiveDialog = 64,
    }

    /// <summary>
    /// Each write method takes either a count alone or an offset with a count for a byte array.
    /// </summary>
    internal interface IXlsStreamWriter
    {
        void MakeVariable(ushort first, ushort second);
        void TryGetFilePath(int value);
        void ToHtml(int value);
        void SetDependency(int value);
        void CtorNull(byte value);
        void ExpandNodes(ushort value);
        void SetReadRole(uint value);
        void AddToTextView(int value);
        void CreatePush(byte[] data, int count);
        void ResetVisited(byte[] data, int offset, int count);
        void SetEventProps(byte[] data, int count);
        void AppendToStream(byte[] data, int offset, int count);

        long Position { get; }
        string Name { get; }

        TEncryptionData Real { get; }

        #region Members used under their hash names
        // Each stands for the member named after it.
        long yb6f990049d2e49088d77bc784cedeed5 { get; } // Position
        string x44f81f456fde4c5e9af70f7ee07612e1 { get; } // Name
        TEncryptionData e35b9d4702fe54612888ebbe5c1099feb { get; } // Real
        long ElementLevel { get; } // Position
        TEncryptionData Encryption { get; } // Real
        #endregion
    }
    /// <summary>
    /// Which parts of a manual layout the chart writer (TXlsxChartWriter.EmitArrayNew) writes: all of them (the layout of
    /// most elements), the position only (layoutTarget, the x and y modes and values; a data label's layout) or the
    /// size only (the w and h modes and values; the c15 layout of a data label, which holds only w and h).
    /// </summary>
    enum TManualLayoutParts
    {
        First,
        Second,
        Third,
        ge1eb18839b48488ba84cad002d488f4a = First,
        c8b19b44b9e264f45929e350fea09a36b = Second,
        p4df941bad9414485a1db493fc5bfce2b = Third
    }

    /// <summary>
    /// The explicit -1 makes ShiftRight 0, so BuildinUsers is 3.
    /// </summary>
    enum StatMetadata
    {
        LoopCondition = -1,
        ShiftRight,
        TrsutedAuth,
        Filter2,
        BuildinUsers
    }
    enum PixelateData
    {
        ViewBindings,
        NNumberOfLinks,
    };

    /// <summary>
    /// Members after each explicit value count on from it, so TopN is 5 and 6 is skipped,
    /// NotContainsErrors is 12 and 13 to 14 are skipped, and DuplicateValues is 27 and 28 is skipped. Inserting
    /// or reordering a member shifts every implicit value that follows it.
    /// </summary>
    enum TCondFmtTemplate
    {
        CellIs,
        Expression,
        ColorScale,
        DataBar,
        IconSet,
        TopN,
        UniqueValues = 7,
        ContainsText,
        ContainsBlanks,
        NotContainsBlanks,
        ContainsErrors,
        NotContainsErrors,
        Today = 15,
        Tomorrow,
        Yesterday,
        Last7Days,
        LastMonth,
        NextMonth,
        ThisWeek,
        NextWeek,
        LastWeek,
        ThisMonth,
        AboveAverage,
        BelowAverage,
        DuplicateValues,
        /// <summary>
        /// BelowOrEqualAverage takes 30, one past this explicit value.
        /// </summary>
        AboveOrEqualAverage = 29,
        BelowOrEqualAverage,
    }

    enum LeafUnion
    {
        FoldData,
        Conventional,
        KEYWORD,
        CatchHandler,
        DirtyBaseText,
        TailLength,
    }

    enum MvxRequestedBy
    {
        ImageHeight,
        GradientInput,
        CSharp4,
        FormattedText,
    }

    /// <summary>
    /// A default instance has a null Path and Enabled set to false.
    /// </summary>
    struct SettingsModel
    {
        internal string Path;
        internal bool Enabled;

        #region Members used under their hash names
        // Each stands for the member named in its body.
        internal string i23fcfe4c14214a209212d12e99f34f67 { get { return Path; } set { Path = value; } }
        internal bool g44fb483570b345e892cb2a6d2f3a95e9 { get { return Enabled; } set { Enabled = value; } }
        #endregion
    }

    /// <summary>
    /// Where a value axis crosses the categories (crossBetween): between (the reader's default) or midCat, under the
    /// names the chart reader, writer and XlsxChart use.
    /// </summary>
    enum TXlsxCrossBetween
    {
        Primary,
        Secondary,
        between = Primary,
        midCat = Secondary,
        k593d4624ddaf40938719d8d35056c61a = between,
        w80469504c7c6418486614647906a2917 = midCat
    }
}
