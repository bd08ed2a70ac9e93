/*
 * Holds records tied to chart types (line, scatter, pie, bar, surface) and a trendline record.
 * Each record has a copy method that builds a new instance and fills it from this one. The
 * abstract bases pass their TChartType to the base constructor and copy their shared fields in a
 * helper. Subclasses call that helper from their own copy method, which their OutlineMethod
 * override returns. Each base keeps one optional TableAttribute list: CryptHashData counts it,
 * HasMoreData grows it, ReadMethodBody trims it and CreateBinding indexes it. OneNoteService
 * converts a TChartTrendline to and from its stored fields, and FullInput forwards calls to an
 * optional DoubleParser.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

/// <summary>
/// Base for the line-type records. AsOperator fills a given target with this object's fields, and
/// TextEditor and WikisSample call it from their own copy methods before adding their extra fields.
/// </summary>
internal abstract class RogueUser : OrderDTO
{
    internal TStackedMode IsJson;
    internal bool KeepAlive;
    internal TableAttribute<PasteAction> Hseparator1;
    internal TObjectProperties SendingBytes;

    protected RogueUser() : base(TChartType.Line) { }

    /// <summary>
    /// DeleteList gets the target first. The two value fields are then assigned directly, and the
    /// reference fields only when set, so a null list or property object stays null in the target.
    /// </summary>
    public void AsOperator(RogueUser CharValue)
    {
        DeleteList(CharValue);
        CharValue.IsJson = IsJson;
        CharValue.KeepAlive = KeepAlive;
        if (Hseparator1 != null)
            CharValue.Hseparator1 = Hseparator1.ExceptWith();
        if (SendingBytes != null)
            CharValue.SendingBytes = (TObjectProperties)SendingBytes.Clone();
    }

    /// <summary>
    /// Reports how many entries the list holds, treating a list that was never created as empty and
    /// returning 0 rather than reading a null reference.
    /// </summary>
    public override int CryptHashData()
    {
        if (Hseparator1 == null)
            return 0;
        return Hseparator1.Disposition;
    }

    /// <summary>
    /// Creates the list on first use, then passes a new default PasteAction to PreOrder, so
    /// repeated calls keep adding entries to the same list.
    /// </summary>
    public override void HasMoreData()
    {
        if (Hseparator1 == null)
            Hseparator1 = new TableAttribute<PasteAction>();
        Hseparator1.PreOrder(new PasteAction());
    }

    /// <summary>
    /// Calls InsertReadable only for an index below Disposition. With three entries, index 1 is
    /// passed on, while index 3 or a missing list is ignored.
    /// </summary>
    public override void ReadMethodBody(int Favicon)
    {
        if (Hseparator1 != null && Hseparator1.Disposition > Favicon)
            Hseparator1.InsertReadable(Favicon);

    }

    /// <summary>
    /// Indexes the list with no null check, so it relies on HasMoreData having created it; the
    /// entry is returned as a HealthDTO.
    /// </summary>
    public override HealthDTO CreateBinding(int RequiresAmount)
    {
        return Hseparator1[RequiresAmount];
    }
}
/// <summary>
/// Record with a double that defaults to 1.5, two optional property objects and a LeafChar.
/// GetNativeCode builds a new instance, taking each property object from Clone() when it is set.
/// </summary>
internal class IndexEntry
{
    internal double BsonType = 1.5;
    internal TObjectProperties MissingType;
    internal TObjectProperties Luminosity;
    public LeafChar NewPassword;

    public IndexEntry GetNativeCode()
    {
        var result = new IndexEntry();
        result.BsonType = this.BsonType;
        if (MissingType != null)
            result.MissingType = (TObjectProperties)MissingType.Clone();
        if (Luminosity != null)
            result.Luminosity = (TObjectProperties)Luminosity.Clone();
        // The LeafChar goes through LeafChar.BindSingle rather than plain assignment, the same
        // pattern QueryOperation and OneNoteService use for theirs.
        result.NewPassword = LeafChar.BindSingle(NewPassword);
        return result;
    }
    /// <summary>
    /// Passes the field by ref, so LeafChar.HandleInclude can replace it using the given
    /// CachedResource.
    /// </summary>
    internal void MarkAsInvalid(CachedResource GotoToken)
    {
        LeafChar.HandleInclude(ref NewPassword, GotoToken);
    }
}

/// <summary>
/// Line-type record that adds a property object, an IndexEntry and two flags to what RogueUser
/// holds.
/// </summary>
internal class TextEditor : RogueUser
{
    internal TObjectProperties NoTasksMessage;
    internal IndexEntry ModelParent;
    internal bool ExitTime;
    internal bool ObjectLock;

    /// <summary>
    /// AsOperator runs first so the inherited fields are set. Then the property object and
    /// IndexEntry are copied when present, and the two flags are assigned.
    /// </summary>
    public TextEditor GetBytesLE()
    {
        var result = new TextEditor();
        AsOperator(result);
        if (NoTasksMessage != null)
            result.NoTasksMessage = (TObjectProperties)NoTasksMessage.Clone();
        if (ModelParent != null)
            result.ModelParent = ModelParent.GetNativeCode();
        result.ExitTime = ExitTime;
        result.ObjectLock = ObjectLock;
        return result;
    }

    /// <summary>
    /// Exposes the typed copy through the StagedTask-returning override, so callers holding the
    /// base type get a TextEditor.
    /// </summary>
    public override StagedTask OutlineMethod()
    {
        return GetBytesLE();
    }
}
/// <summary>
/// Line-type record that adds one double, defaulting to 1.5, which TestOneDouble copies after
/// AsOperator.
/// </summary>
internal class WikisSample : RogueUser
{
    internal double NoNewTime = 1.5;

    public WikisSample TestOneDouble()
    {
        var result = new WikisSample();
        AsOperator(result);
        result.NoNewTime = NoNewTime;
        return result;
    }

    public override StagedTask OutlineMethod()
    {
        return TestOneDouble();
    }
}
/// <summary>
/// Scatter record. Unlike the others, it is concrete with a public constructor and copies itself in
/// TestMySql10, calling DeleteList directly rather than through a shared helper. Its MethodFactory
/// list follows the same count, grow, trim and index pattern.
/// </summary>
internal class ValSeq : OrderDTO
{
    /// <summary>
    /// Starts as InfoNode.AttrRe and is copied by value in TestMySql10.
    /// </summary>
    internal InfoNode MinPosition = InfoNode.AttrRe;
    internal bool ReadBufferSize;
    internal TableAttribute<MethodFactory> BtnClose;

    public ValSeq() : base(TChartType.Scatter) { }

    public ValSeq TestMySql10()
    {
        var result = new ValSeq();
        DeleteList(result);
        result.MinPosition = MinPosition;
        result.ReadBufferSize = ReadBufferSize;
        if (BtnClose != null)
            result.BtnClose = BtnClose.ExceptWith();
        return result;
    }

    public override StagedTask OutlineMethod()
    {
        return TestMySql10();
    }

    /// <summary>
    /// Zero when the list was never created, otherwise its Disposition.
    /// </summary>
    public override int CryptHashData()
    {
        if (BtnClose == null)
            return 0;
        return BtnClose.Disposition;
    }

    public override void HasMoreData()
    {
        if (BtnClose == null)
            BtnClose = new TableAttribute<MethodFactory>();
        BtnClose.PreOrder(new MethodFactory());
    }

    /// <summary>
    /// Same bound as the other records: an index equal to or past the count, or a missing list,
    /// leaves the list unchanged.
    /// </summary>
    public override void ReadMethodBody(int FireTimestamp)
    {
        if (BtnClose != null && BtnClose.Disposition > FireTimestamp)
            BtnClose.InsertReadable(FireTimestamp);

    }

    public override HealthDTO CreateBinding(int SupportedTypes)
    {
        return BtnClose[SupportedTypes];
    }
}
/// <summary>
/// Pie base derived straight from StagedTask. Its shared-field helper ConfigureJoin therefore hands
/// the target to MAsync instead of DeleteList, then copies the flag and the list.
/// </summary>
internal abstract class LengthAdapter : StagedTask
{
    internal bool WriteEncoding;
    internal TableAttribute<NodeReplaced> StorageKey;

    protected LengthAdapter() : base(TChartType.Pie) { }

    public void ConfigureJoin(LengthAdapter HasIntent)
    {
        MAsync(HasIntent);
        HasIntent.WriteEncoding = WriteEncoding;
        if (StorageKey != null)
            HasIntent.StorageKey = StorageKey.ExceptWith();
    }

    public override int CryptHashData()
    {
        if (StorageKey == null)
            return 0;
        return StorageKey.Disposition;
    }

    /// <summary>
    /// Grows the NodeReplaced list by one default entry, creating the list on the first call.
    /// </summary>
    public override void HasMoreData()
    {
        if (StorageKey == null)
            StorageKey = new TableAttribute<NodeReplaced>();
        StorageKey.PreOrder(new NodeReplaced());
    }

    public override void ReadMethodBody(int AllPlans)
    {
        if (StorageKey != null && StorageKey.Disposition > AllPlans)
            StorageKey.InsertReadable(AllPlans);

    }

    public override HealthDTO CreateBinding(int CurrentHeader)
    {
        return StorageKey[CurrentHeader];
    }
}
/// <summary>
/// Pie record with one integer, which GetEventsImpl copies after ConfigureJoin.
/// </summary>
internal class TFChunkWriter : LengthAdapter
{
    internal int ReplyIndex;

    public TFChunkWriter GetEventsImpl()
    {
        var result = new TFChunkWriter();
        ConfigureJoin(result);
        result.ReplyIndex = ReplyIndex;
        return result;
    }

    public override StagedTask OutlineMethod()
    {
        return GetEventsImpl();
    }
}
/// <summary>
/// Bar base. WhenLoop copies TypeLoadHelper, which defaults to MvxGeoLocation.NoDuration, along
/// with the other fields after DeleteList.
/// </summary>
internal abstract class TileData : OrderDTO
{
    internal TStackedMode CurrentOffset;
    internal bool ShowVersionEnv;
    internal TableAttribute<TraceTarget> PocoChild;
    internal MvxGeoLocation TypeLoadHelper = MvxGeoLocation.NoDuration;

    protected TileData() : base(TChartType.Bar) { }

    public void WhenLoop(TileData SQLite)
    {
        DeleteList(SQLite);
        SQLite.TypeLoadHelper = TypeLoadHelper;
        SQLite.CurrentOffset = CurrentOffset;
        SQLite.ShowVersionEnv = ShowVersionEnv;
        if (PocoChild != null)
            SQLite.PocoChild = PocoChild.ExceptWith();
    }

    public override int CryptHashData()
    {
        if (PocoChild == null)
            return 0;
        return PocoChild.Disposition;
    }

    public override void HasMoreData()
    {
        if (PocoChild == null)
            PocoChild = new TableAttribute<TraceTarget>();
        PocoChild.PreOrder(new TraceTarget());
    }

    public override void ReadMethodBody(int Privacy)
    {
        if (PocoChild != null && PocoChild.Disposition > Privacy)
            PocoChild.InsertReadable(Privacy);

    }

    public override HealthDTO CreateBinding(int AdjustDuration)
    {
        return PocoChild[AdjustDuration];
    }
}
/// <summary>
/// Element of the BecomeMaster array, holding a long and an optional property object. AllChars2
/// builds a new instance and fills it, taking the property object from Clone().
/// </summary>
internal class OneEndpoint
{
    internal long ReplicaNumber;
    internal TObjectProperties TaskFolderIds;

    internal OneEndpoint AllChars2()
    {
        var result = new OneEndpoint();
        result.ReplicaNumber = ReplicaNumber;
        if (TaskFolderIds != null)
            result.TaskFolderIds = (TObjectProperties)TaskFolderIds.Clone();
        return result;
    }
}
/// <summary>
/// Surface base with the same list pattern, plus an OneEndpoint array that RunGateCount rebuilds
/// element by element through OnBuildToolBar.
/// </summary>
internal abstract class BecomeMaster : OrderDTO
{
    internal bool StandardValues;
    internal TableAttribute<SimpleRecord> FRAMEDATA;
    internal OneEndpoint[] Matcher;

    protected BecomeMaster() : base(TChartType.Surface) { }

    /// <summary>
    /// A null array gives null and an empty one gives an empty array. Otherwise each slot gets
    /// AllChars2 of the matching element, so a null element inside the array throws.
    /// </summary>
    public OneEndpoint[] OnBuildToolBar(OneEndpoint[] Counter7)
    {
        if (Counter7 == null)
            return null;
        var result = new OneEndpoint[Counter7.Length];
        for (int i = 0; i < Counter7.Length; i++)
            result[i] = Counter7[i].AllChars2();
        return result;
    }

    /// <summary>
    /// DeleteList runs first, then the flag, the list when present, and the rebuilt array are set
    /// on the target.
    /// </summary>
    public void RunGateCount(BecomeMaster MaxRecursions)
    {
        DeleteList(MaxRecursions);
        MaxRecursions.StandardValues = StandardValues;
        if (FRAMEDATA != null)
            MaxRecursions.FRAMEDATA = FRAMEDATA.ExceptWith();
        // Assigned unconditionally, because OnBuildToolBar itself handles a null array.
        MaxRecursions.Matcher = OnBuildToolBar(Matcher);
    }

    public override int CryptHashData()
    {
        if (FRAMEDATA == null)
            return 0;
        return FRAMEDATA.Disposition;
    }

    public override void HasMoreData()
    {
        if (FRAMEDATA == null)
            FRAMEDATA = new TableAttribute<SimpleRecord>();
        FRAMEDATA.PreOrder(new SimpleRecord());
    }

    public override void ReadMethodBody(int SpaPackage1)
    {
        if (FRAMEDATA != null && FRAMEDATA.Disposition > SpaPackage1)
            FRAMEDATA.InsertReadable(SpaPackage1);

    }

    public override HealthDTO CreateBinding(int IsAccepted)
    {
        return FRAMEDATA[IsAccepted];
    }
}
/// <summary>
/// Surface record with no fields of its own. Its copy is just RunGateCount on a new instance, as in
/// ReplayGui.
/// </summary>
internal class VersionClass : BecomeMaster
{
    public VersionClass CreateFileW()
    {
        var result = new VersionClass();
        RunGateCount(result);
        return result;
    }

    public override StagedTask OutlineMethod()
    {
        return CreateFileW();
    }
}
internal class ReplayGui : BecomeMaster
{
    public ReplayGui BeforeMethod()
    {
        var result = new ReplayGui();
        RunGateCount(result);
        return result;
    }

    public override StagedTask OutlineMethod()
    {
        return BeforeMethod();
    }
}
/// <summary>
/// Trendline label data that keeps the label's FormatCode and SourceLinked in CommandBus, plus
/// optional members that AddFile copies through each type's own method.
/// </summary>
internal class QueryOperation
{
    internal PersonModel NameOfMonth;
    internal OffOnConverter FirstLineStart;
    internal InnerDest CommandBus;
    internal TObjectProperties IncrementRole;
    internal InNamespaceFn Setupv1;
    public LeafChar TypeNamePrefix;

    public QueryOperation() { }

    internal QueryOperation AddFile()
    {
        var result = new QueryOperation();
        if (NameOfMonth != null)
            result.NameOfMonth = NameOfMonth.FindFieldInfo();
        if (FirstLineStart != null)
            result.FirstLineStart = FirstLineStart.GetXrdElements();
        // CommandBus is assigned directly, with no null check and no copy method.
        result.CommandBus = CommandBus;
        if (IncrementRole != null)
            result.IncrementRole = (TObjectProperties)IncrementRole.Clone();
        // Setupv1 is copied only when set, like the other reference fields.
        if (Setupv1 != null)
            result.Setupv1 = Setupv1.SaveResult();
        result.TypeNamePrefix = LeafChar.BindSingle(TypeNamePrefix);
        return result;
    }
    internal void GenAssign(CachedResource CallLocation)
    {
        LeafChar.HandleInclude(ref TypeNamePrefix, CallLocation);
    }
    /// <summary>
    /// Stores the label's FormatCode and SourceLinked in CommandBus. RemovePaging reads the same
    /// two members back into a new TChartTrendlineLabel, so only those two survive a round trip.
    /// </summary>
    public QueryOperation(TChartTrendlineLabel CurrentLayer)
    {
        CommandBus.Direct = CurrentLayer.FormatCode;
        CommandBus.ScheduledTasks = CurrentLayer.SourceLinked;
    }
    public TChartTrendlineLabel RemovePaging()
    {
        return new TChartTrendlineLabel
                { FormatCode = CommandBus.Direct, SourceLinked = CommandBus.ScheduledTasks };
    }
}
/// <summary>
/// Stored form of a chart trendline. The TChartTrendline constructor fills it, and StopService
/// rebuilds a TChartTrendline, mapping the type through two switch tables that must stay inverse to
/// each other.
/// </summary>
internal class OneNoteService
{
    internal string FixedText;
    internal TObjectProperties ThirdEvent;
    /// <summary>
    /// The default PendingWaits maps to TChartTrendlineType.Linear in SameSign. The integer and
    /// long fields start at 2.
    /// </summary>
    internal StaticVisitor ThePattern = StaticVisitor.PendingWaits;
    internal int PositionEvent = 0x2;
    internal long SortedEdges = 0x2L;
    internal double AppSettings;
    internal double InternalField;
    internal double? SpacesPath;
    internal bool Tablename;
    internal bool CShort;
    internal QueryOperation FirstToSecond;
    public LeafChar DialogId;

    public OneNoteService() { }

    /// <summary>
    /// Rejects a null trendline through FlxMessages.ThrowException before reading it. ThirdEvent is
    /// always created but receives a ShapeBorder only when LineOptions is set. FirstToSecond stays
    /// null when there is no LineLabel.
    /// </summary>
    public OneNoteService(TChartTrendline RequestGender)
    {
        if (RequestGender == null) { FlxMessages.ThrowException(FlxErr.ErrNullParameter, "trendline"); }
        FixedText = RequestGender.Name;
        ThirdEvent = new TObjectProperties();
        if (RequestGender.LineOptions != null)
            ThirdEvent.ShapeBorder = RequestGender.LineOptions.Line;
        // An unknown trendline type makes TestAsBsonNull throw, so construction stops here.
        ThePattern = TestAsBsonNull(RequestGender.TrendlineType);
        PositionEvent = RequestGender.Order;
        SortedEdges = RequestGender.Period;
        AppSettings = RequestGender.Forward;
        InternalField = RequestGender.Backward;
        SpacesPath = RequestGender.Intercept;
        Tablename = RequestGender.DisplayRSquared;
        CShort = RequestGender.DisplayEquation;
        if (RequestGender.LineLabel != null)
            FirstToSecond = new QueryOperation(RequestGender.LineLabel);
    }

    /// <summary>
    /// Copies every field: ThirdEvent via Clone(), FirstToSecond via AddFile, DialogId via
    /// LeafChar.BindSingle, and the rest by assignment.
    /// </summary>
    public OneNoteService PageData()
    {
        var result = new OneNoteService();
        result.FixedText = this.FixedText;
        if (ThirdEvent != null)
            result.ThirdEvent = (TObjectProperties)ThirdEvent.Clone();
        result.ThePattern = this.ThePattern;
        result.PositionEvent = this.PositionEvent;
        result.SortedEdges = this.SortedEdges;
        result.AppSettings = this.AppSettings;
        result.InternalField = this.InternalField;
        result.SpacesPath = this.SpacesPath;
        result.Tablename = this.Tablename;
        result.CShort = this.CShort;
        if (FirstToSecond != null)
            result.FirstToSecond = FirstToSecond.AddFile();
        result.DialogId = LeafChar.BindSingle(DialogId);
        return result;
    }
    internal void PrependToUrl(CachedResource CurrentLocale)
    {
        LeafChar.HandleInclude(ref DialogId, CurrentLocale);
    }
    public TChartTrendline StopService()
    {
        var result = new TChartTrendline();
        result.Name = this.FixedText;
        // A null ThirdEvent gives null LineOptions. After the TChartTrendline constructor
        // ThirdEvent is never null, so a trendline that had no LineOptions comes back with one
        // built from the default ShapeBorder.
        result.LineOptions = (ThirdEvent == null ? null : new ChartLineOptions(ThirdEvent.ShapeBorder));
        result.TrendlineType = SameSign(this.ThePattern);
        result.Order = this.PositionEvent;
        result.Period = this.SortedEdges;
        result.Forward = this.AppSettings;
        result.Backward = this.InternalField;
        result.Intercept = this.SpacesPath;
        result.DisplayRSquared = this.Tablename;
        result.DisplayEquation = this.CShort;
        if (FirstToSecond != null)
            result.LineLabel = FirstToSecond.RemovePaging();
        return result;
    }

    /// <summary>
    /// Inverse of TestAsBsonNull. For example, Polynomial becomes NotEqualValues on the way in and
    /// Polynomial again here. Any other value reaches FlxMessages.ThrowException, and the trailing
    /// return only completes the method.
    /// </summary>
    private TChartTrendlineType SameSign(StaticVisitor SpaDuration)
    {
        switch (SpaDuration)
        {
            case StaticVisitor.Writable: return TChartTrendlineType.Exponential;
            case StaticVisitor.PendingWaits: return TChartTrendlineType.Linear;
            case StaticVisitor.ReadForStage: return TChartTrendlineType.Logarithmic;
            case StaticVisitor.Soap12: return TChartTrendlineType.MovingAverage;
            case StaticVisitor.NotEqualValues: return TChartTrendlineType.Polynomial;
            case StaticVisitor.UNQUOTE: return TChartTrendlineType.Power;
        }
        FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType",
            (int)SpaDuration, "TXlsxChartTrendlineType.Exp", "TXlsxChartTrendlineType.Power");
        return TChartTrendlineType.Linear; //never reached.
    }
    /// <summary>
    /// Maps each of the six TChartTrendlineType values to its StaticVisitor counterpart. A value
    /// added on one side needs a case in both methods, or it throws.
    /// </summary>
    private StaticVisitor TestAsBsonNull(TChartTrendlineType Coffeescript)
    {
        switch (Coffeescript)
        {
            case TChartTrendlineType.Exponential: return StaticVisitor.Writable;
            case TChartTrendlineType.Linear: return StaticVisitor.PendingWaits;
            case TChartTrendlineType.Logarithmic: return StaticVisitor.ReadForStage;
            case TChartTrendlineType.MovingAverage: return StaticVisitor.Soap12;
            case TChartTrendlineType.Polynomial: return StaticVisitor.NotEqualValues;
            case TChartTrendlineType.Power: return StaticVisitor.UNQUOTE;
        }
        FlxMessages.ThrowException(FlxErr.ErrInvalidValue, "trendlineType",
            (int)Coffeescript, "TChartTrendlineType.Exponential", "TChartTrendlineType.Power");
        return StaticVisitor.PendingWaits; //never reached.
    }
}
/// <summary>
/// Holds a readonly CustomProfile2 set once in the constructor and an optional DoubleParser. Each
/// method forwards its arguments to the parser and does nothing when none is set.
/// </summary>
internal class FullInput
{
    internal readonly CustomProfile2 BytesRead;
    internal DoubleParser TimeZoneLabel;

    public FullInput(CustomProfile2 IsPInvokeImpl)
    {
        BytesRead = IsPInvokeImpl;
    }

    /// <summary>
    /// The copy gets the same BytesRead reference, while the parser, when present, is replaced by
    /// the result of IsMemberMatch.
    /// </summary>
    internal FullInput GetInnermost()
    {
        var result = new FullInput(BytesRead);
        if (TimeZoneLabel != null)
            result.TimeZoneLabel = TimeZoneLabel.IsMemberMatch();
        return result;
    }
    internal void WriteEnum(TXlsCellRange RotateCCW, int EndDateTime, int EndRegexType, CreateBug MaximumLength)
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.CommitAll(RotateCCW, EndDateTime, EndRegexType, MaximumLength);
    }
    internal void HandleLineEnd(TXlsCellRange ScrolledWindow, int VisualLines, int Street2, CreateBug AuthorSummary)
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.ReadInterfaces(ScrolledWindow, VisualLines, Street2, AuthorSummary);
    }
    internal void CreateChannel(string DateFormat, string UtcInstance)
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.CreateTextNode(DateFormat, UtcInstance);
    }
    internal void BinaryOperator(CreateBug NameChanged)
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.ToLineRange(NameChanged);
    }
    internal void ValidateXml()
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.GetChangesTo();
    }
    internal void Inverse(int TestStream, int SortFly, CreateBug JoinKeyword)
    {
        if (TimeZoneLabel != null)
            TimeZoneLabel.NoContinuation(TestStream, SortFly, JoinKeyword);
    }
    /// <summary>
    /// Returns false when no parser is set, otherwise whatever GetPeopleTest reports.
    /// </summary>
    internal bool OnDismissed()
    {
        if (TimeZoneLabel != null && TimeZoneLabel.GetPeopleTest())
            return true;
        return false;
    }
}
