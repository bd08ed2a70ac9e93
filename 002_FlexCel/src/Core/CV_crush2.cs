/*
 * Formula evaluation helpers and a font cache. ArrayMapper folds integers or object hashes into
 * one order-dependent hash. ReduceProduct caches scaled UI fonts behind a reference count, and
 * disposes them all when the count reaches zero. The evaluator classes override TestAsObjectId and
 * pull their arguments through EventBus and FileActions helpers. They return a
 * TFlxFormulaErrorValue as soon as an argument fails; otherwise they compute a text extraction, a
 * sum of squared-deviation terms, a per-period growth rate, the longest run of equal values, or a
 * geometrically declining amount.
 */
using System;
using System.Security;

namespace FlexCel.Core
{
	/// <summary>
	/// Provides some helper methods to get Array calculations.
	/// </summary>
	internal static class ArrayMapper
    {
		/// <summary>
		/// Folds the values into one hash: start at 17, then for each value multiply by a prime
		/// taken cyclically from This and add the value, letting overflow wrap. Example: (1, 2)
		/// gives (17*23+1)*47+2 = 18426; an empty list returns 17.
		/// </summary>
		internal static int ParseJoin(params int[] RatingsCount)
		{
			int Cum = 17;
			for (int i = 0; i < RatingsCount.Length; i++)
			{
				Cum = unchecked(Cum * This[i % This.Length] + RatingsCount[i]);
			}
			return Cum;
		}

		/// <summary>
		/// Hashes each object, with null counting as 0, and combines the hashes with ParseJoin, so
		/// the result depends on the order as well as the values.
		/// </summary>
		internal static int IsShiftPressed(params Object[] ReadRole)
		{
			int[] Hc = new int[ReadRole.Length];
			for (int i = 0; i < Hc.Length; i++) Hc[i] = ReadRole[i] == null ? 0 : ReadRole[i].GetHashCode();
			return ParseJoin(Hc);
		}

		/// <summary>
		/// Multipliers for ParseJoin; input i uses entry i modulo the length, wrapping after the
		/// last entry.
		/// </summary>
		private static readonly int[] This = new int[]
		{
			23, 47, 53, 59, 61, 67, 71, 73, 79, 83, 89, 97, 101, 103, 107, 109, 113, 127, 131
		};
	}

    /// <summary>
    /// Font cache shared by reference count: the creator holds the first reference, AsUInt64Test
    /// adds one and SetJMCStatus releases one.
    /// </summary>
    internal class ReduceProduct : IDisposable
	{
		/// <summary>
		/// Maps a size, name and style key to an entry holding the created font and a counter;
		/// CastValid disposes every font held here.
		/// </summary>
		private Invert WcfAge;
		/// <summary>
		/// Reference count, set to 1 by the constructor.
		/// </summary>
		private int HorzPadding;
		private const int NestedClass = 20;

		internal ReduceProduct()
		{
			WcfAge = new Invert();
			HorzPadding = 1;
		}

		internal void CastValid()
		{
			foreach (var f in WcfAge.Values)
			{
				f.Dispose();
			}
			WcfAge.Clear();
		}

		internal void AsUInt64Test()
		{
			HorzPadding++;
		}

		/// <summary>
		/// Releases one reference; at zero it disposes all fonts and returns null, so callers
		/// should store the returned value in place of their own reference. Once at zero the count
		/// stays there and each further call disposes again.
		/// </summary>
		internal ReduceProduct SetJMCStatus()
		{
			if (HorzPadding > 0) HorzPadding--;
			if (HorzPadding == 0)
			{
				Dispose();
				return null;
			}
			return this;
		}

		/// <summary>
		/// Returns a font for ActivityType scaled by EvalContext, creating one only on a cache
		/// miss. Size20 is divided by 20, multiplied by the scale and clamped to at least 1: Size20
		/// 220 with scale 0.05 gives 0.55, raised to 1. Fonts returned here belong to the cache and
		/// are disposed with it.
		/// </summary>
		internal TUIFont GetJson(TFlxFont ActivityType, double EvalContext)
		{
			double NewSize = ActivityType.Size20/20.0*EvalContext;
			if (NewSize < 1) NewSize = 1;
			TUIFontStyle IsLaunching = ExcelFont.ConvertFontStyle(ActivityType);
			WarpData Instane = new WarpData(NewSize, ActivityType.Name, IsLaunching);

			WhileStatement CeModuleJspPackage = null;

			if (WcfAge.TryGetValue(Instane, out CeModuleJspPackage))
			{
				// A hit only bumps the entry counter and hands out the same font instance again.
				CeModuleJspPackage.Complex++;
				return CeModuleJspPackage.Controls;
			}
			else
			{
				TUIFont NewFont = ExcelFont.CreateFont(ActivityType.Name, NewSize, IsLaunching);
				WcfAge[Instane] = new WhileStatement(NewFont);
				return NewFont;
			}
		}

		public void Dispose()
		{
			CastValid();
			GC.SuppressFinalize(this);
		}
	}

    /// <summary>
    /// Three-argument evaluator that extracts part of a text, either once or cell by cell when any
    /// argument arrives as an array.
    /// </summary>
    internal sealed class Faulted : HtmlStylizer
	{
		public Faulted(TryFinally Padding, AXmlTag IsLaunchingNew) : base(3, Padding, IsLaunchingNew) {}

		internal override object TestAsObjectId(EventBus InvertedList, NotHandled UnderlyingName, IndexEventArgs LetKeyword, RedBranch EmptyMember, MyCustomDate ApprovedScope)
		{
			object[,] StringInterner = null;
			object[,] StartTag = null;
			object[,] Indent = null;
			int IndentXml = 0;

			int StringTable = 0;

			// IndentXml is read first and later used as the character count, StringTable as the
			// 1-based start and OutputsTable as the text; each fetch returns early on a non-null
			// result.
			object Current = FileActions.GetStaticType(InvertedList, UnderlyingName, EmptyMember, ApprovedScope, ref IndentXml, out StringInterner); //the order here does matter.
			if (Current != null) return Current;

			Current = FileActions.GetStaticType(InvertedList, UnderlyingName, EmptyMember, ApprovedScope, ref StringTable, out StartTag);
			if (Current != null) return Current;

			string OutputsTable = String.Empty;

			Current = FileActions.ConvertIndexer(InvertedList, UnderlyingName, EmptyMember, ApprovedScope, ref OutputsTable, out Indent);
			if (Current != null) return Current;

			// At least one argument is an array, so the result becomes an array whose shape
			// WithBehavior decides.
			if (StringInterner != null || Indent != null || StartTag != null)
			{
				object[,] Result;
				FileActions.WithBehavior(ref StringInterner, ref Indent, ref StartTag, IndentXml, OutputsTable, StringTable, out Result);

				for (int r = 0; r < Result.GetLength(0); r++)
				{
					for (int c = 0; c < Result.GetLength(1); c++)
					{
						// For each cell all three values are taken from their sources; a cell is
						// only computed when every extraction succeeds, otherwise it keeps what
						// WithBehavior put there.
						if (FileActions.Export(ref Result, ref StringInterner, r, c, out IndentXml) 
							&& FileActions.Export(ref Result, ref StartTag, r, c, out StringTable) 
							&& FileActions.GetWatermark(ref Result, ref Indent, r, c, out OutputsTable))
						{
							Result[r, c] = InOrder(OutputsTable, StringTable, IndentXml);
						}
					}
				}

				return FileActions.SimpleUri(Result);
			}

			return InOrder(OutputsTable, StringTable, IndentXml);
		}

		/// <summary>
		/// Returns up to Primitive characters of CanSplit from the 1-based position CacheManager. A
		/// start below 1 or a negative count is an error, a start past the end gives an empty
		/// string, and the count is cut at the end: text abcdef, start 3, count 10 trims the count
		/// to 4 and gives cdef.
		/// </summary>
		private static object InOrder(string CanSplit, int CacheManager, int Primitive)
		{
			if (CacheManager < 1 || Primitive < 0) return TFlxFormulaErrorValue.ErrValue;
			if (CacheManager-1 < 0 || CacheManager-1 >= CanSplit.Length) return String.Empty;
			if (CacheManager - 1 + Primitive > CanSplit.Length)  Primitive = CanSplit.Length - (CacheManager - 1);

			return CanSplit.Substring(CacheManager - 1, Primitive);
		}
	}

    internal sealed class StartOption : LinesRenderer
	{
		internal StartOption(int SourceTypes, TryFinally FillText, AXmlTag FromAssetPath): base (SourceTypes, FillText, FromAssetPath, 0, true) {}
	}

    internal sealed class LeafVFuncOff : Harness
	{
		internal LeafVFuncOff(TryFinally RepeatCount, AXmlTag DayEntryHTML) : base(2, RepeatCount, DayEntryHTML, true) {} 
		protected override double TestNestedOr(double HasBeenSeeked)
		{
			return HasBeenSeeked;
		}

		/// <summary>
		/// Term for one pair: squared difference divided by the first value, e.g. 10 and 13 give
		/// 9/10 = 0.9.
		/// </summary>
		protected override double TestPullQuery(double SeatName, double LastSendTime)
		{
			return (LastSendTime - SeatName)*(LastSendTime - SeatName)/SeatName;
		}

		internal override object TestAsObjectId(EventBus ViewportHeight, NotHandled FixedInstances, IndexEventArgs IndentXml, RedBranch SequenceID, MyCustomDate StreamRevision)
		{
			bool[,] TrailingHeaderDoc = null;
			double[,] MapKeys = null;

			// Fills the skip flags and the value grid, or returns a non-null result that ends the
			// evaluation.
			object Current = ReadElementEnd(ViewportHeight, FixedInstances, SequenceID, StreamRevision, ref TrailingHeaderDoc, ref MapKeys);
			if (Current != null) return Current;

			// Only cells whose flag in TrailingHeaderDoc is false are added.
			double TotalSumOfX = 0;
			int C = MapKeys.GetLength(0);
			int R = MapKeys.GetLength(1);
			for (int c = 0; c < C; c++)
				for (int r = 0; r < R; r++)
					if (!TrailingHeaderDoc[c,r]) TotalSumOfX += MapKeys[c,r];

			if (Double.IsInfinity(TotalSumOfX)) return TFlxFormulaErrorValue.ErrDiv0;

			if (TotalSumOfX == 0) return TFlxFormulaErrorValue.ErrDiv0;	//avoids x=0 and x=-0 being different.

			// Degrees of freedom: (C-1)*(R-1) for a full grid, or the other dimension minus one
			// when one dimension is 1, e.g. a 3 by 1 grid gives 2; a single cell gives N/A.
			double N = (C-1)*(R-1);
			if (C <= 1) 
				if (R > 1) N = (R-1);
				else return TFlxFormulaErrorValue.ErrNA;
			else if (R <= 1) N = (C-1);

			// Both N and the sum are halved before the call; an infinite or NaN result becomes a
			// number error.
			double Ret = ExPolygon.GetLogger(N / 2, TotalSumOfX/2);
			if (Double.IsInfinity(Ret) || Double.IsNaN(Ret)) return TFlxFormulaErrorValue.ErrNum;
			return Ret;
		}
	}

    internal sealed class CharSerializer : CultureChange
	{
		internal CharSerializer(TryFinally InitCount, AXmlTag MinHistory) : base(3, InitCount, MinHistory)
		{
		}

		/// <summary>
		/// Returns (TileWidth[0]/TileWidth[1])^(1/TileWidth[2]) - 1; e.g. 121, 100 and 2 give 1.1 -
		/// 1 = 0.1. A zero exponent divisor is an error, both values zero give 0, and a zero
		/// TileWidth[1] alone is an error.
		/// </summary>
		protected override object ToDecimal(double[] TileWidth, bool TheCookie)
		{
			double Periods = TileWidth[2];
			double Present = TileWidth[1];
            double Past = TileWidth[0];
            if (Periods == 0) return TFlxFormulaErrorValue.ErrNum;
            if (Present == 0 && Past == 0) return 0;
            if (Present == 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Pow(Past/Present, 1.0/Periods) - 1;
        }
	}

    internal sealed class MethodDefSig : HtmlStylizer
	{
		internal MethodDefSig(int SiteBase, TryFinally HmacLength, AXmlTag IsBsonMaxKey) : base(SiteBase, HmacLength, IsBsonMaxKey){}

		internal override object TestAsObjectId(EventBus TrueExpr, NotHandled ShouldValidate, IndexEventArgs Timezone, RedBranch VerifyMD5, MyCustomDate NoSpellCheck)
		{
			return TranslateLast(IsDependency, TrueExpr, ShouldValidate, VerifyMD5, NoSpellCheck); //will resolve naked variables as arrays
		}

		/// <summary>
		/// Collects the argument values into a Pipelines list; an error value passes through, and
		/// any other non-list result becomes N/A.
		/// </summary>
		internal static object TranslateLast(int Constraints, EventBus Updated, NotHandled NamespaceID, RedBranch IsReadyForSend, MyCustomDate Duration)
		{
			object Current = RepositoryStub.ShouldNotExist(Updated, NamespaceID, IsReadyForSend, Duration, Constraints);
			if (Current is TFlxFormulaErrorValue) return Current;

			Pipelines FontDescent = Current as Pipelines;
			if (FontDescent == null) return TFlxFormulaErrorValue.ErrNA;

			return Replay(FontDescent);
		}

		/// <summary>
		/// Returns the value of the longest run of equal adjacent entries; ties keep the earlier
		/// run, and equal values that are not adjacent count as separate runs. Example: 1, 2, 2, 3,
		/// 3 gives 2. Fewer than two entries, or no run longer than 1, gives N/A.
		/// </summary>
		private static object Replay(Pipelines StreamId)
		{
			if (StreamId.TypeInstance <= 1) return TFlxFormulaErrorValue.ErrNA;

			int MaxLength = 0;
			double MaxI = 0;
			int i = 0;

			while (i < StreamId.TypeInstance)
			{
				int Length = 1;
				while (i + Length < StreamId.TypeInstance && StreamId[i+Length] == StreamId[i]) Length++;
			
				if (Length > MaxLength)
				{
					MaxLength = Length;
					MaxI = StreamId[i];
				}
				i += Length;
			}

			if (MaxLength <= 1) return TFlxFormulaErrorValue.ErrNA;
			return MaxI;
		}
	}

    internal abstract class ElementMatch : HtmlStylizer
	{
		protected ElementMatch(int LastSegment, TryFinally SlidingTimeout, AXmlTag StartPoint) : base(LastSegment, SlidingTimeout, StartPoint) {}
				
		/// <summary>
		/// Reads four numbers into the outputs in order, or three when IsDependency is below 4, in
		/// which case IsExecuting stays 0. Each value goes through ChunkMessage and GetHotkey; an
		/// error value is returned as is and a failed conversion becomes a value error. With
		/// IsPrimary, IsExecuting must be above 0 and IsWarning and IsMapReduce not negative;
		/// RequestTracing has no sign check. Returns null on success.
		/// </summary>
		protected object WithDefault(EventBus Int64N, NotHandled ActiveText, RedBranch IndentBlocks, MyCustomDate VisualLine, bool IsPrimary, out double IsExecuting, out double IsWarning, out double IsMapReduce, out double RequestTracing)
		{
			IsExecuting = 0; IsWarning = 0; IsMapReduce = 0; RequestTracing = 0;
			if (IsDependency >= 4)
			{
				object TmpNum = Int64N.ChunkMessage(ActiveText, IndentBlocks, VisualLine);
				if (TmpNum is TFlxFormulaErrorValue) return TmpNum;
				if (!FileActions.GetHotkey(TmpNum, out IsExecuting, ActiveText.EventsXml)) return TFlxFormulaErrorValue.ErrValue;
				if (IsPrimary && IsExecuting <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			object TmpCost = Int64N.ChunkMessage(ActiveText, IndentBlocks, VisualLine);
			if (TmpCost is TFlxFormulaErrorValue) return TmpCost;
			if (!FileActions.GetHotkey(TmpCost, out IsWarning, ActiveText.EventsXml)) return TFlxFormulaErrorValue.ErrValue;
			if (IsPrimary && IsWarning < 0) return TFlxFormulaErrorValue.ErrNum;

			object timeVal = Int64N.ChunkMessage(ActiveText, IndentBlocks, VisualLine);
			if (timeVal is TFlxFormulaErrorValue) return timeVal;
			if (!FileActions.GetHotkey(timeVal, out IsMapReduce, ActiveText.EventsXml)) return TFlxFormulaErrorValue.ErrValue;
			if (IsPrimary && IsMapReduce < 0) return TFlxFormulaErrorValue.ErrNum;

			object finalVal = Int64N.ChunkMessage(ActiveText, IndentBlocks, VisualLine);
			if (finalVal is TFlxFormulaErrorValue) return finalVal;
			if (!FileActions.GetHotkey(finalVal, out RequestTracing, ActiveText.EventsXml)) return TFlxFormulaErrorValue.ErrValue;
            return null;
		}
	}

    internal sealed class Browser : ElementMatch
	{
		internal Browser(int ProjectItems, TryFinally OriginalObject, AXmlTag IfRange) : base(ProjectItems, OriginalObject, IfRange) {}

		internal override object TestAsObjectId(EventBus Guilty, NotHandled PublishedDate, IndexEventArgs XamlSource, RedBranch ReceiveCalls, MyCustomDate Description)
		{
			// Rate multiplier: 2 unless more than four values are given, in which case it is read
			// first and must be positive.
			double Life = 2;

			if (IsDependency > 4)
			{
				object TmpNum = Guilty.ChunkMessage(PublishedDate, ReceiveCalls, Description);
				if (TmpNum is TFlxFormulaErrorValue) return TmpNum;
				if (!FileActions.GetHotkey(TmpNum, out Life, PublishedDate.EventsXml)) return TFlxFormulaErrorValue.ErrValue;
				if (Life <= 0) return TFlxFormulaErrorValue.ErrNum;
			}

			double OriginalValue; double DepreciationCost; double CurrentPeriod; double LoginTime;
		
			object Result = WithDefault(Guilty, PublishedDate, ReceiveCalls, Description, true, out OriginalValue, out DepreciationCost, out CurrentPeriod, out LoginTime);
			if (Result != null) return Result;

			// LoginTime must not be negative and OriginalValue may not exceed DepreciationCost; a
			// zero LoginTime returns 0 at once.
			if (LoginTime < 0) return TFlxFormulaErrorValue.ErrNum;
			if (OriginalValue > DepreciationCost) return TFlxFormulaErrorValue.ErrNum;
			if (LoginTime == 0) return 0;

			return IsTypeOf(LoginTime, CurrentPeriod, DepreciationCost, OriginalValue, Life);		
		}

		/// <summary>
		/// With IsDefinition below 2, or equal to 2 with SkipLockedRows at most 1, the result is
		/// ProvenancePath - WithException; equal to 2 with SkipLockedRows above 1 gives 0.
		/// </summary>
		private static object IsTypeOf(double ProvenancePath, double WithException, double IsDefinition, double SkipLockedRows, double ReportedError)
		{
			if (IsDefinition < 2)
			{
				return ProvenancePath - WithException;
			}
			else if (IsDefinition == 2)
			{
				if (SkipLockedRows > 1) return 0;
				return ProvenancePath - WithException;
			}
			else
			{
				if (SkipLockedRows <= 1)
				{
					// First step: ProvenancePath*ReportedError/IsDefinition, capped at
					// ProvenancePath - WithException.
					return Math.Min(ProvenancePath * ReportedError / IsDefinition, ProvenancePath - WithException);
				}
				else
				{
					// Later steps scale the first-step amount by the ratio raised to
					// SkipLockedRows-1, subtract whatever would push the remainder below
					// WithException, and clamp at 0. Example: ProvenancePath 1000, WithException
					// 100, IsDefinition 10, ReportedError 2, step 2: ratio 0.8, Num 160, Limit
					// -540 so nothing is subtracted, result 160.
					double PreviousLocales = (IsDefinition - ReportedError) / IsDefinition;
					double Num = ReportedError * ProvenancePath / IsDefinition * Math.Pow(PreviousLocales, (SkipLockedRows - 1));
					double Limit = -ProvenancePath * Math.Pow(PreviousLocales, SkipLockedRows) + WithException;
					if (Limit > 0) Num -= Limit;

					if (Num >= 0) return Num;
					return 0;
				}
			}
		}

	}
}
