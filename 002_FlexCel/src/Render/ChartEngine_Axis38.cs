/*
 * Holds data types for chart rendering. BaseEntity indexes FilterInput records first by a (series,
 * chart-options) key and then by data point index, falling back from series-specific entries to
 * chart-options defaults and caching the copy it makes. FilterInput and FnMethod are mutable
 * layout records whose clone methods give a copy its own label, line options and nested record, so
 * the copy can change without touching its source. GsaslProperty scans all series once at
 * construction and then answers, per point, which index and count to use along with the -1 and
 * per-point series options.
 */
#pragma warning disable 1591
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Render
{
#region New data type wrappers

internal class BaseEntity: Dictionary<TParsedToken, QueryOperator>
{
	/// <summary>
	/// Builds entries in two passes. First, the default label of each chart options object is
	/// stored under (-1, options index), with its point and series indexes forced to -1. Then every
	/// label linked as a data label is stored under (series index, -1) and keyed inside by its own
	/// DataPointIndex. All records start with an empty rectangle.
	/// </summary>
	internal BaseEntity(TDataLabel[] IsGenericTask, TChartOptions[] DateTime1)
	{
		for (int AntProject = 0; AntProject < DateTime1.Length; AntProject++)
		{
			if (DateTime1[AntProject].DefaultLabel != null)
			{
				DateTime1[AntProject].DefaultLabel.DataPointIndex = -1;
				DateTime1[AntProject].DefaultLabel.SeriesIndex = -1;

				FinishFetcher(-1, new FilterInput(TUIRectangle.Empty, DateTime1[AntProject].DefaultLabel, 0, false, null), AntProject);
			}
		}

        foreach (TDataLabel BadFileHash in IsGenericTask)
        {
            if (BadFileHash.LinkedTo == TLinkOption.DataLabel)
                FinishFetcher(BadFileHash.SeriesIndex, new FilterInput(TUIRectangle.Empty, BadFileHash, 0, false, null), -1);
        }
	}

    /// <summary>
    /// Reuses the entry that ReadUInt32 finds, or adds a new one under (UserAgent, PageCount). The
    /// inner add goes through Dictionary.Add, so a second label with the same point index under the
    /// same key throws ArgumentException.
    /// </summary>
    private void FinishFetcher(int UserAgent, FilterInput SingleEntry, int PageCount)
	{
		QueryOperator ValueID = ReadUInt32(UserAgent, PageCount);
		if (ValueID == null)
		{
			ValueID = new QueryOperator();
			Add(new TParsedToken(UserAgent, PageCount), ValueID);
		}
		ValueID.ModifyRoute(SingleEntry.StateData.DataPointIndex, SingleEntry);
	}

    /// <summary>
    /// Tries (PostComments, -1) first. Otherwise the options entry (-1, AssertMessage) is copied
    /// record by record with RangeHeader, and each copied label's SeriesIndex is set to
    /// PostComments. The copy is cached under (PostComments, -1), so later calls for that series
    /// take the first branch and edits to it leave the options defaults untouched. Returns null
    /// when neither key exists.
    /// </summary>
    internal QueryOperator ReadUInt32(int PostComments, int AssertMessage)
	{
		//If a label is not in this dictionary, we need to go to the linked entries, in the order 
		//specified by LinkedTo, to see if we can get a base...
		QueryOperator ValueID;
		if (TryGetValue(new TParsedToken(PostComments, -1), out ValueID))
		{
			return ValueID;
		}

		if (TryGetValue(new TParsedToken(-1, AssertMessage), out ValueID))
		{
			if (ValueID != null)
			{
				QueryOperator NewBase = new QueryOperator();
				foreach (int FinallyNestedBlock in ValueID.Keys)
				{
					FilterInput SrvType = ValueID[FinallyNestedBlock].RangeHeader();
					if (SrvType.StateData != null) SrvType.StateData.SeriesIndex = PostComments;

					NewBase.ModifyRoute(FinallyNestedBlock, SrvType);
				}

				ValueID = NewBase;

				Add(new TParsedToken(PostComments, -1), ValueID);

				return ValueID;
			}
		}

		return null;
	}
}

internal class QueryOperator: Dictionary<int, FilterInput>
{
	/// <summary>
	/// Hides the base indexer, so a missing point index yields null instead of throwing
	/// KeyNotFoundException.
	/// </summary>
	internal FilterInput this[int Finallyblock]
	{
		get
		{
			FilterInput Value;
			if (!TryGetValue(Finallyblock, out Value))
				return null;

			return Value;
		}
	}

	/// <summary>
	/// Largest point index added so far. It starts at 0, so the -1 key of a default label never
	/// raises it; adding keys -1, 3 and 1 leaves it at 3.
	/// </summary>
	internal int CModReqD = 0;
	internal void ModifyRoute(int NegativeOne, FilterInput Domain)
	{
		if (NegativeOne > CModReqD) CModReqD = NegativeOne;

		Add(NegativeOne, Domain);
	}
}

internal struct IntRect
{
	internal TUIRectangle ProcessedOuput;
    internal bool CurrentValue;
    internal bool HashCodeMethod;

    public IntRect(TUIRectangle AllowEmpty, bool Frames, bool Participant)
	{
		ProcessedOuput = AllowEmpty;
		CurrentValue = Frames;
        HashCodeMethod = Participant;
	}

    /// <summary>
    /// Both flags start false.
    /// </summary>
    public IntRect(TUIRectangle IsNestedFamily)
        : this(IsNestedFamily, false, false)
	{
	}
}

internal class FilterInput
{
	internal IntRect TypeMembers;
	internal TDataLabel StateData;
	internal double CatchingUp = 0;
	internal bool ColorInHigh = false;

	[Borrower]
	internal ChartLineOptions Opacity = null;
	internal BatchRequest Newest;
	internal CookieValue NoAuth;
	internal double IsClosed = 0;
	internal double Openidnp = 0;
	internal TPointF SetMethod;
	internal TUIRectangle Field100;
	internal bool ReadTime = false;
	internal int OffsetComparer = 0;

	[Borrower]
	internal ActionJackson Scope;

	[Borrower]
	internal ActionJackson NetType;

	internal FnMethod ParentBlock = null;
	/// <summary>
	/// Newest and NoAuth always start at the same fixed enum values, and every field not set here
	/// keeps its declared default.
	/// </summary>
	internal FilterInput(TUIRectangle ReservedSeats, TDataLabel HResult, double NewRangeStart, bool RemovedText, ChartLineOptions CanTransform)
	{
		TypeMembers = new IntRect(ReservedSeats);
		StateData = HResult;
		CatchingUp = NewRangeStart;
		Newest = BatchRequest.BackButton;
		NoAuth = CookieValue.DeleteRequest;
		ColorInHigh = RemovedText;
		Opacity = CanTransform;
	}

	/// <summary>
	/// MemberwiseClone copies fields as they are, so Scope, NetType and the other reference fields
	/// still point at the source's objects. Only the label, line options and nested FnMethod get
	/// their own copies.
	/// </summary>
	public FilterInput RangeHeader()
	{
		FilterInput Result = (FilterInput)MemberwiseClone();
		if (StateData != null) Result.StateData = (TDataLabel)StateData.Clone();
		if (Opacity != null) Result.Opacity = (ChartLineOptions)Opacity.Clone();
		if (ParentBlock != null) Result.ParentBlock = ParentBlock.GetSpaceAsync();
		return Result;
	}

} 

internal class FnMethod
{
	internal double HtmlRe = 0;
	internal double Foldings = 0;
	internal double ReadDouble = 0;
	internal double Unicode = 0;
	internal double UncheckedFunc = 0;
	internal TUIRectangle SourceType;
	internal BatchRequest SelectedPlugin;
	internal CookieValue Fingerprint;
	internal double ContactName = 0;
	internal double DbTransaction = 0;

	/// <summary>
	/// Parameters are not stored in declaration order: the first goes to Foldings, the second to
	/// ReadDouble and the third to HtmlRe.
	/// </summary>
	public FnMethod(double Shared, double GridFS, double BeginLine, double Evaluator, double CompensationId)
	{
		Foldings = Shared;
		ReadDouble = GridFS;
		HtmlRe = BeginLine;
		Unicode = Evaluator;
		UncheckedFunc = CompensationId;
	}

	/// <summary>
	/// A shallow copy; the double fields are copied by value.
	/// </summary>
	public FnMethod GetSpaceAsync()
	{
		return (FnMethod)MemberwiseClone();
	}
}

internal class MediaFixture
{
	internal TPointF[] EncodingLookup = null;
	internal TPointF[] WebRequest = null;
	internal TPointF[] FIsAggregate = null;
	internal TPointF[] EventCalls = null;
	internal bool[] SchemaChngd = null;
	internal bool[] TextMiddle = null;
	internal double LastFlushed = 0;

	[Borrower]
	internal TChartDropBars Latitude = null;
}

/// <summary>
/// Bundles a series with its points, chart options and two ActionJackson values; InformationDto
/// collects these in insertion order.
/// </summary>
internal struct WidgetId1
{
    internal ChartSeries HexFloatUpper;
    internal TPointF[] StateClient;
    internal TChartOptions PreJitGrant;
    internal ActionJackson EscapePressed;
    internal ActionJackson Subtype;
    internal WidgetId1(ChartSeries RequiresAmount, TPointF[] RuntimeVersion, TChartOptions IndexCounters, ActionJackson TestStream, ActionJackson Navigate)
    {
        HexFloatUpper = RequiresAmount;
        StateClient = RuntimeVersion;
        PreJitGrant = IndexCounters;
        EscapePressed = TestStream;
        Subtype = Navigate;
    }
}

/// <summary>
/// Append-only list. SafePaths is its count, and the indexer throws ArgumentOutOfRangeException
/// outside 0 to count-1.
/// </summary>
internal class InformationDto
{
    private readonly List<WidgetId1> Extensions;

    internal InformationDto()
    {
        Extensions = new List<WidgetId1>();
    }

    public void InsertLayer(WidgetId1 CanAccept)
    {
        Extensions.Add(CanAccept);
    }

    public WidgetId1 this[int ControllerName]
    {
        get { return Extensions[ControllerName]; }
    }

    public int SafePaths
    {
        get { return Extensions.Count; }
    }
}

internal struct SecurityHooks : IComparable
{
	internal int ErrorLabel;
	internal double DataOffset;

	internal SecurityHooks(int Longitude, double CancelDelegate)
	{
		ErrorLabel = Longitude;
		DataOffset = CancelDelegate;
	}

	/// <summary>
	/// Orders only by DataOffset, so ErrorLabel plays no part, and an unstable sort such as
	/// List.Sort may put ties in any order. Passing anything other than a boxed SecurityHooks
	/// throws on the cast.
	/// </summary>
	public int CompareTo(object VariableType)
	{
		return DataOffset.CompareTo(((SecurityHooks)VariableType).DataOffset);
	}
}

internal struct PropertyNode
{
    public double SignedExpiry;
    public double AppVirtualPath;
    public double Prior;
    public double TextBlock;
    public double Fiber;

    public PropertyNode(double ValueInt, double TargetObject, double MaxColor, double SomeList, double ReadOutEvents)
    {
        SignedExpiry = ValueInt;
        AppVirtualPath = TargetObject;
        Prior = MaxColor;
        TextBlock = SomeList;
        Fiber = ReadOutEvents;
    }
}

internal class GsaslProperty
{
    private readonly ChartSeries[] Level2;
    private readonly int SutProvider;
    /// <summary>
    /// True only when, for every series, ChartOptionsIndex is at most 0 and ReadOver returns false.
    /// When set, AssertError reads everything from the first series.
    /// </summary>
    internal readonly bool CommitCount;

    public GsaslProperty(TChartOptions[] Version1, ChartSeries[] OsVersion)
    {
        Level2 = OsVersion;
        AddCheckpoint(Version1, Level2, out SutProvider, out CommitCount);
    }

    /// <summary>
    /// With CommitCount set, the first series supplies both option entries. The index is the point
    /// index and the count is that series' number of data values when OperatorType is null or
    /// ChangeColorsOnEachSeries is on; otherwise the index is its SeriesNumber and the count is 1.
    /// Without CommitCount, the given series supplies its SeriesNumber and the count is
    /// SutProvider, and LongPrimitiveN is read only in this case.
    /// </summary>
    public LogWriterUtils AssertError(TChartOptions OperatorType, int ShowWarnings, ChartSeries LongPrimitiveN)
    {
        int LookupValue, PropertyId;
        ChartSeriesOptions NativeArrayN, AllSymbol;
        if (CommitCount)
        {
            NativeArrayN = Level2[0].Options[ShowWarnings];
            LookupValue = OperatorType == (TChartOptions)null || OperatorType.ChangeColorsOnEachSeries ? ShowWarnings : Level2[0].SeriesNumber;
            PropertyId = OperatorType == (TChartOptions)null || OperatorType.ChangeColorsOnEachSeries ? Level2[0].DataValues.Length : 1;
            AllSymbol = Level2[0].Options[-1];
        }
        else
        {
            LookupValue = LongPrimitiveN.SeriesNumber;
            PropertyId = SutProvider;
            AllSymbol = LongPrimitiveN.Options[-1];
            NativeArrayN = LongPrimitiveN.Options[ShowWarnings];
        }
        return new LogWriterUtils(LookupValue, PropertyId, AllSymbol, NativeArrayN);
    }

    /// <summary>
    /// SummaryEvents becomes the larger of the series count and the highest SeriesNumber. Three
    /// series numbered 0, 1 and 5 give 5; numbered 0, 1 and 2 they give 3. With no series it is 0
    /// and IconFile stays true.
    /// </summary>
    private static void AddCheckpoint(TChartOptions[] IsSharedKey, ChartSeries[] ShippingCode, out int SummaryEvents, out bool IconFile)
    {
        SummaryEvents = ShippingCode.Length;
        IconFile = true;
        for (int UserFinish = 0; UserFinish < ShippingCode.Length; UserFinish++)
        {
            if (ShippingCode[UserFinish].SeriesNumber > SummaryEvents) SummaryEvents = ShippingCode[UserFinish].SeriesNumber;

            int SubscriberOffice = ShippingCode[UserFinish].ChartOptionsIndex;
            if (ReadOver(IsSharedKey, SubscriberOffice, ShippingCode[UserFinish].Options, ShippingCode.Length)) IconFile = false;
            if (SubscriberOffice > 0) IconFile = false;
        }
    }

    /// <summary>
    /// Returns false for a pie chart. It also returns false when there is one options object and
    /// one series and either ChangeColorsOnEachSeries is set or, for a non-area chart with an
    /// options list, the list has several entries or exactly one entry whose -1 lookup is null.
    /// Every other case returns true and clears the caller's flag.
    /// </summary>
    private static bool ReadOver(TChartOptions[] Divide, int Exponent, TSeriesOptionsList AskForLocation, int InvalidUri)
    {
        if (Divide[Exponent].ChartType == TChartType.Pie) return false;

        if (Divide.Length == 1 && InvalidUri == 1)
        {
            if (Divide[Exponent].ChangeColorsOnEachSeries) return false;
            if (AskForLocation != null && Divide[Exponent].ChartType != TChartType.Area)
            {
                if (AskForLocation.Count > 1 || (AskForLocation.Count == 1 && AskForLocation[-1] == null)) return false;
            }
        }
        return true;
    }
}

/// <summary>
/// Result of AssertError: the index, the count, the series' -1 options, then the per-point options.
/// </summary>
internal struct LogWriterUtils
{
    public readonly int SignOutCalled;
    public readonly int Thens;
    public readonly ChartSeriesOptions Inclock;
    public readonly ChartSeriesOptions TaggerKey;
    public LogWriterUtils(int MaximumAge, int Messaging, ChartSeriesOptions TcpPort, ChartSeriesOptions OutputFiles)
    {
        SignOutCalled = MaximumAge;
        Thens = Messaging;
        Inclock = TcpPort;
        TaggerKey = OutputFiles;
    }
}

#endregion

internal struct LeafUOct
{
    internal readonly int NsKey;
    internal readonly int Public;
	public LeafUOct(int Unread, int BinaryValue)
	{
		NsKey = Unread;
		Public = BinaryValue;
	}
}

}
