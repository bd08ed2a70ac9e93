/*
 * Helper types for the report engine. FileScanJob subclasses delete a row or column range from an
 * ExcelFile: they move their template coordinates by offsets taken from a DtoBase, delete the
 * range, then report the shift to a HostControl. FilterResult collects these jobs and sorts them.
 * The remaining types are small holders for formats, user formats, functions and SQL parameters,
 * plus a string splitter and a step function that tracks the highest value per position
 * (MotionBlurData). The formatters evaluate a TOneCellValue by passing it a fresh PluginLoader and
 * reading the result back from LazyGrid.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.Collections;

namespace FlexCel.Report
{
	#region TFileScanJob
	/// <summary>
	/// Abstract deletion job. It stores a JsonCodec kind and four integers; subclasses read the
	/// first as a row (LocationsBag) and the second as a column (Friend) before offsets are added
	/// in TestAscending1.
	/// </summary>
	internal abstract class FileScanJob : Int32ToEnum
	{
		/// <summary>
		/// The kind of deletion; NullableDate maps it to the TFlxInsertMode used when deleting.
		/// </summary>
		internal JsonCodec OffCod;

		protected int DefaultPooled;
		protected int LogDelegate;
		protected int CachedSettings;
		protected int LastDateTime;

		/// <summary>
		/// Deletes the job's range from MinSize after offsetting its coordinates with IsDeleted,
		/// then reports the change to MaxJsonLength.
		/// </summary>
		internal abstract void TestAscending1(ExcelFile MinSize, DtoBase IsDeleted, HostControl MaxJsonLength);

		internal FileScanJob(JsonCodec RetryText, int TypeUnderTest, int CallMethod, int OffsetLayer, int OrderItem)
		{
			OffCod = RetryText;
			DefaultPooled = TypeUnderTest; 
			LogDelegate = CallMethod;
			CachedSettings = OffsetLayer;
			LastDateTime = OrderItem;
		}

		/// <summary>
		/// Any codec not listed below, including the default value, falls through to ShiftRowDown.
		/// ReactiveList branches on this mapping both to build its range and to decide which
		/// HostControl counters to adjust.
		/// </summary>
		internal TFlxInsertMode NullableDate
		{
			get
			{
				switch (OffCod)
				{
					case JsonCodec.DetailColumn:
						return TFlxInsertMode.ShiftColRight;		
					case JsonCodec.HiddenForm:
						return TFlxInsertMode.ShiftRangeDown;
					case JsonCodec.InputBus:
						return TFlxInsertMode.ShiftRangeRight;
					case JsonCodec.Mscorlib:
						return TFlxInsertMode.NoneRight;
					case JsonCodec.Aggregates:
						return TFlxInsertMode.NoneDown;
					default:
						return TFlxInsertMode.ShiftRowDown;
				}
			}
		}

		/// <summary>
		/// Row coordinate as stored, before the DtoBase row offsets are applied.
		/// </summary>
		public int LocationsBag
		{
			get
			{
				return DefaultPooled;
			}
		}

		/// <summary>
		/// Column coordinate as stored, before the DtoBase column offsets are applied.
		/// </summary>
		public int Friend
		{
			get
			{
				return LogDelegate;
			}
		}
	}
	#endregion

	#region TBaseSource
	/// <summary>
	/// Deletes part of one row, columns Friend to AssertVar, always in HiddenForm mode, which
	/// NullableDate maps to ShiftRangeDown. ServiceTypes is passed twice to the base, so both the
	/// row and CachedSettings hold it.
	/// </summary>
	internal class BaseSource: FileScanJob
	{
		internal int AssertVar;
		private bool ImportLess;

		internal BaseSource(int ServiceTypes, int LongPrimitive, int SourceColumn, int AString)
			: base(JsonCodec.HiddenForm, ServiceTypes, LongPrimitive, ServiceTypes, AString)
		{
			AssertVar = SourceColumn;

			// True when the range starts at column 1 or before and reaches MaxColCount or beyond.
			// For example, LongPrimitive 1 with SourceColumn equal to MaxColCount gives true, and
			// the deletion then always spans the full row width, whatever the offsets.
			ImportLess = LongPrimitive <= 1 && !(SourceColumn < FlxConsts.MaxColCount);
		}

		internal override void TestAscending1(ExcelFile ValuePlusTwo, DtoBase Negotiate, HostControl InLock)
		{
			// The row is shifted by BaseClass, and once past WrappedObject it is shifted again by
			// EndFinally. For example, row 5 with BaseClass 10 gives 15; if WrappedObject is 12,
			// EndFinally 3 is added for 18.
			int LocRow = LocationsBag;
			LocRow += Negotiate.BaseClass;
			if (LocRow > Negotiate.WrappedObject)
			{
				LocRow += Negotiate.EndFinally;
			}

			// Columns follow the same two-step rule with LastCheckin, FIsAggregated and
			// HandledEof; ColTo below repeats it for AssertVar.
			int ColFrom = Friend;
			ColFrom += Negotiate.LastCheckin;
			if (ColFrom > Negotiate.FIsAggregated)
			{
				ColFrom += Negotiate.HandledEof;
			}


			int ColTo = AssertVar;
			ColTo += Negotiate.LastCheckin;
			if (ColTo > Negotiate.FIsAggregated)
			{
				ColTo += Negotiate.HandledEof;
			}

			// Clamps to 1..MaxColCount so the TXlsCellRange is never outside the sheet; ImportLess
			// overrides the computed span entirely.
			if (ImportLess || ColFrom < 1) ColFrom = 1;
			if (ImportLess || ColTo > FlxConsts.MaxColCount) ColTo = FlxConsts.MaxColCount;

			ValuePlusTwo.DeleteRange(new TXlsCellRange(LocRow, ColFrom, LocRow, ColTo), TFlxInsertMode.ShiftRangeDown);
			// The host is given -1 and a column span offset only by LastCheckin, without the
			// HandledEof step or the clamping applied to the deleted range, then its TaskGeneric
			// counter drops by one.
			InLock.WriteModifiers(-1, Friend + Negotiate.LastCheckin, AssertVar + Negotiate.LastCheckin, Negotiate.LastCheckin);
			InLock.TaskGeneric--;
		}
	}

	#endregion

	#region TModelDto
	/// <summary>
	/// Column counterpart of BaseSource. It deletes part of one column, rows LocationsBag to
	/// VisualColors, in InputBus mode (ShiftRangeRight); ArrayRank is passed twice to the base, so
	/// it becomes both the column and LastDateTime.
	/// </summary>
	internal class ModelDto2: FileScanJob
	{
		internal int VisualColors;
		private bool MagicHeader; //delete only 1 column

		internal ModelDto2(int ArrayRank, int CurrentLayer, int HasText, int Rollovers)
			: base(JsonCodec.InputBus, CurrentLayer, ArrayRank, Rollovers, ArrayRank)
		{
			VisualColors = HasText;
			// True when the rows start at 1 or before and reach MaxRowCount or beyond;
			// TestAscending1 then spans every row.
			MagicHeader = CurrentLayer <= 1 && !(HasText < FlxConsts.MaxRowCount);
		}

		internal override void TestAscending1(ExcelFile ExtraParsers, DtoBase DbAccessor, HostControl Conferences)
		{
			// Both row ends use BaseClass, then EndFinally once past WrappedObject; the column
			// uses the LastCheckin/HandledEof rule.
			int LocRow = LocationsBag;
			LocRow += DbAccessor.BaseClass;
			if (LocRow > DbAccessor.WrappedObject)
			{
				LocRow += DbAccessor.EndFinally;
			}

			int RowTo = VisualColors;
			RowTo += DbAccessor.BaseClass;
			if (RowTo > DbAccessor.WrappedObject)
			{
				RowTo += DbAccessor.EndFinally;
			}

			int ColFrom = Friend;
			ColFrom += DbAccessor.LastCheckin;
			if (ColFrom > DbAccessor.FIsAggregated)
			{
				ColFrom += DbAccessor.HandledEof;
			}

			// Row bounds are clamped to 1..MaxRowCount, or forced to the full height by
			// MagicHeader.
			if (MagicHeader || LocRow < 1) LocRow = 1;
			if (MagicHeader || RowTo > FlxConsts.MaxRowCount) RowTo = FlxConsts.MaxRowCount;

			ExtraParsers.DeleteRange(new TXlsCellRange(LocRow, ColFrom, RowTo, ColFrom), TFlxInsertMode.ShiftRangeRight);
			// CreateBlob gets -1 and the row span offset only by BaseClass, and GetConnection is
			// decremented once, mirroring BaseSource's WriteModifiers/TaskGeneric pair.
			Conferences.CreateBlob(-1, LocationsBag + DbAccessor.BaseClass, VisualColors + DbAccessor.BaseClass, DbAccessor.BaseClass);
			Conferences.GetConnection--;
		}

	}
	#endregion

	#region TGoToStatement
	/// <summary>
	/// General deletion job. ApplyOpacity computes the offset bounds, ApplyWrappers turns them into
	/// a range and mode, and the range is deleted on one sheet or on the sheet span
	/// SslStream..FakeDnsEntries.
	/// </summary>
	internal class ReactiveList : GoToStatement
	{
		internal ReactiveList(TOneCellValue AttributeCount, JsonCodec IsWriteable, int Readable, int NavigatePage)
			: base(AttributeCount, IsWriteable, Readable, NavigatePage)
		{
		}

		internal override void TestAscending1(ExcelFile CompareToValue, DtoBase CanSet, HostControl TryToken)
		{
			int RowFromV;
			int RowToV;
			int ColFromV;
			int ColToV;

			// Produces the four offset bounds used below; the order of the out arguments is row
			// from, col from, row to, col to.
			ApplyOpacity(CanSet, out RowFromV, out ColFromV, out RowToV, out ColToV);

			TFlxInsertMode TmpInsertMode;
			TXlsCellRange TmpRange;
			ApplyWrappers(RowFromV, ColFromV, RowToV, ColToV, out TmpInsertMode, out TmpRange);
			// NoneDown and NoneRight yield no range, so those modes delete nothing and leave the
			// HostControl untouched.
			if (TmpRange == null) return;

			// Only when both SslStream and FakeDnsEntries are positive is the overload taking them
			// as extra arguments used.
			if (SslStream > 0 && FakeDnsEntries > 0)
				CompareToValue.DeleteRange(SslStream, FakeDnsEntries, TmpRange, TmpInsertMode);
			else
				CompareToValue.DeleteRange(TmpRange, TmpInsertMode);

			// The host counters are adjusted only when no sheet span is given, or when the span
			// includes the active sheet.
			if (SslStream <= 0 || FakeDnsEntries <= 0 || (SslStream <= CompareToValue.ActiveSheet && FakeDnsEntries >= CompareToValue.ActiveSheet))
			{
				if (TryToken != null)
				{
					if (NullableDate == TFlxInsertMode.ShiftRangeDown || NullableDate == TFlxInsertMode.ShiftRowDown) //Delete Up && Delete Row.
					{
						// The count is negative, by the number of deleted rows; the column span
						// starts at Friend plus LastCheckin and is as wide as the deleted range.
						TryToken.WriteModifiers(-TmpRange.RowCount, Friend + CanSet.LastCheckin, Friend + CanSet.LastCheckin + TmpRange.ColCount - 1, CanSet.LastCheckin);
						TryToken.TaskGeneric -= TmpRange.RowCount;
					}
					if (NullableDate == TFlxInsertMode.ShiftColRight || NullableDate == TFlxInsertMode.ShiftRangeRight) //Delete Right && Delete Col.
					{
						// The count is negative, by the number of deleted columns; the row span
						// starts at LocationsBag plus BaseClass and is as tall as the deleted
						// range.
						TryToken.CreateBlob(-TmpRange.ColCount, LocationsBag + CanSet.BaseClass, LocationsBag + CanSet.BaseClass + TmpRange.RowCount - 1, CanSet.BaseClass);
						TryToken.GetConnection -= TmpRange.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// Chooses the range and insert mode for a NullableDate kind. For example, ShiftRowDown
		/// with rows 3 to 5 gives the range (3, 1, 5, Max_Columns + 1) with mode ShiftRangeDown;
		/// ShiftColRight builds the matching all-rows range.
		/// </summary>
		private void ApplyWrappers(int Scheduler, int Normal, int WebsiteUrl, int OnKeyword, out TFlxInsertMode HasFields, out TXlsCellRange RuntimeVersion)
		{
			HasFields = NullableDate;
			RuntimeVersion = null;

			switch (NullableDate)
			{
				case TFlxInsertMode.ShiftRowDown:
					HasFields = TFlxInsertMode.ShiftRangeDown;  //Optimization not necesary, but faster.
					RuntimeVersion = new TXlsCellRange(Scheduler, 1, WebsiteUrl, FlxConsts.Max_Columns + 1);
					break;

				case TFlxInsertMode.ShiftColRight:
					HasFields = TFlxInsertMode.ShiftRangeRight; //Optimization not necesary, but faster.
					RuntimeVersion = new TXlsCellRange(1, Normal, FlxConsts.Max_Rows + 1, OnKeyword);
					break;

				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
					RuntimeVersion = new TXlsCellRange(Scheduler, Normal, WebsiteUrl, OnKeyword);
					break;

				// RuntimeVersion stays null here, which makes TestAscending1 return before
				// deleting.
				case TFlxInsertMode.NoneDown:
				case TFlxInsertMode.NoneRight:
				default:
					break;
			}

		}
	}



	#endregion

	#region TFilterResult
	/// <summary>
	/// Ordered list of deletion jobs, with a count and an indexer.
	/// </summary>
	internal class FilterResult
	{
		List<FileScanJob> IsLocal;
		internal FilterResult() 
		{
			IsLocal = new List<FileScanJob>();
		}
		internal void AddArguments(FileScanJob FavoriteCheese)
		{
			IsLocal.Add(FavoriteCheese);
		}

		internal int IsFinal
		{
			get 
			{ 
				return IsLocal.Count; 
			}
		}

		internal FileScanJob this[int ToplevelTypes]
		{
			get	
			{ 
				return IsLocal[ToplevelTypes]; 
			}
		}

		/// <summary>
		/// Sorts in place with a Publicize comparer, so indices read through the indexer afterwards
		/// follow the new order.
		/// </summary>
		internal void RedirectToUrl()
		{
			Publicize order1 = new Publicize(); 
			IsLocal.Sort(order1);
		}
	}
	#endregion

    #region TJaggedArray
    /// <summary>
    /// List of RandomClass items, where GetBodyBytes processes only the items added since its
    /// previous call. TheFormatter marks how many items have already been processed.
    /// </summary>
    internal class JaggedArray : IEnumerable<RandomClass>
    {
        #region Variables
        private List<RandomClass> NestingLevel;
        private int TheFormatter;
        #endregion

        #region Constructor
        internal JaggedArray()
        {
            NestingLevel = new List<RandomClass>();
            TheFormatter = 0;
        }
        #endregion

        #region Methods
        internal void CreateString(RandomClass MaxPageSize)
        {
            // Stores what LoadClass returns for the argument, not the argument itself.
            NestingLevel.Add(MaxPageSize.LoadClass());
        }

        /// <summary>
        /// Example: with three items the first call runs WithTypeName on indices 0 to 2 and sets
        /// TheFormatter to 3; after two more additions the next call handles only indices 3 and 4.
        /// </summary>
        internal void GetBodyBytes(int IsUnsafe, int SelectedItem)
        {
            int count = NestingLevel.Count;
            for (int i = TheFormatter; i < count; i++)
            {
                NestingLevel[i].WithTypeName(IsUnsafe, SelectedItem);
            }

            TheFormatter = count;
        }
        #endregion 

        /// <summary>
        /// Public non-generic enumerator; the generic one below is reachable only through the
        /// interface, and both walk the list in insertion order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return NestingLevel.GetEnumerator();
        }

        IEnumerator<RandomClass> IEnumerable<RandomClass>.GetEnumerator()
        {
            return NestingLevel.GetEnumerator();
        }
    }
    #endregion

    #region TRedirectReport
    /// <summary>
    /// Holds two MediaType values and two TOneCellValue expressions as given to the constructor.
    /// </summary>
    internal class RedirectReport
    {
        #region Variables
        internal MediaType Event7commit;
        internal MediaType BlockSize;
        internal TOneCellValue NodesToDelete;
        internal TOneCellValue Pdbver;
        #endregion

        #region Constructor
        internal RedirectReport(MediaType FSNormalize, MediaType ExplicitWidth, TOneCellValue ShortValue, TOneCellValue LastModified)
        {
            Event7commit = FSNormalize;
            BlockSize = ExplicitWidth;
            NodesToDelete = ShortValue;
            Pdbver = LastModified;
        }
        #endregion

        #region Publics
        internal static double ActiveBuffer1(ExcelFile IsGuid, TOneCellValue DaysOfWeek)
        {
            if (DaysOfWeek == null) return 0;
            PluginLoader ctx = new PluginLoader();
            ctx.NoCode = IsGuid;
            DaysOfWeek.GetUnchecked(0, 0, 0, 0, ctx);

            return Convert.ToDouble(ctx.LazyGrid, CultureInfo.CurrentCulture);
        }
        #endregion
    }
    #endregion

    #region TBehaviorChain
    internal static class BehaviorChain
    {
        /// <summary>
        /// Splits Scalar on HandlerName with ordinal comparison. Unlike String.Split, a trailing
        /// separator adds no empty piece: "a,b," on "," gives ["a","b"], while ",a" gives ["","a"].
        /// An empty Scalar gives one empty string; a null input or an empty separator gives an
        /// empty array.
        /// </summary>
        internal static string[] KeySet(string Scalar, string HandlerName)
        {
            if (Scalar == null || HandlerName == null || HandlerName.Length == 0) return new string[0];
            List<string> NewArray = new List<string>();
            int StartPos = 0;
            do
            {
                int Ln = Scalar.IndexOf(HandlerName, StartPos, StringComparison.Ordinal);
                // No further separator: the rest of the string becomes the last piece and StartPos
                // moves past the end, which ends the loop.
                if (Ln < 0) Ln = Scalar.Length;
                NewArray.Add(Scalar.Substring(StartPos, Ln - StartPos));
                StartPos = Ln + HandlerName.Length;
            } while (StartPos < Scalar.Length);

            return NewArray.ToArray();
        }
    }
    #endregion

    #region TJobFile
    /// <summary>
    /// Settings holder with defaults: ServerInfo IpAddress, PassedCount 1, CursorZoom true,
    /// NewSizeRequest OnLastCell; DoKeywordRole stays 0.
    /// </summary>
    internal class JobFile
    {
        #region Variables
        internal MvxViewModel ServerInfo;
        internal double PassedCount;
        internal int DoKeywordRole;
        internal bool CursorZoom;
        internal TAutofitMerged NewSizeRequest;
        #endregion

        #region Constructor
        internal JobFile()
        {
            ServerInfo = MvxViewModel.IpAddress;
            PassedCount = 1;
            CursorZoom = true;
            NewSizeRequest = TAutofitMerged.OnLastCell;
        }
        #endregion
    }
    #endregion

    #region TSqlDataContext
    /// <summary>
    /// Three integers stored as given.
    /// </summary>
    internal class SqlDataContext
    {
        internal int Origin;
        internal int NullLogger;
        internal int OriginalValue;

        internal SqlDataContext(int InstanceType, int ShouldReset, int AreaName)
        {
            Origin = InstanceType;
            NullLogger = ShouldReset;
            OriginalValue = AreaName;
        }
    }
    #endregion

    #region TCreateBundles
    /// <summary>
    /// AllNodes and SchedType start at -1, and a JobFile with its default settings is created.
    /// </summary>
    internal class CreateBundles
    {
        #region Variables
        internal int AllNodes;
        internal int SchedType;
        internal JobFile Numerator;
        #endregion

        #region Constructor
        internal CreateBundles()
        {
            AllNodes = -1;
            SchedType = -1;
            Numerator = new JobFile();
        }
        #endregion
    }
    #endregion

    #region TByteConstant
    /// <summary>
    /// A cell format known either as an index in the file (GetCompletions, negative when unknown)
    /// or as a TFlxFormat (DbLock). The other form is resolved from an ExcelFile on first request
    /// and then cached, together with apply flags and two booleans.
    /// </summary>
    internal class ByteConstant
    {
        #region Variables
        internal int GetCompletions;
        internal TFlxFormat DbLock;
        internal TFlxApplyFormat GroupPopup;
        internal bool Attempt1;
        internal bool Overlay;
        #endregion

        #region Constructors
        /// <summary>
        /// Index-based form: DbLock starts null and is fetched later by PerformPaste.
        /// </summary>
        internal ByteConstant(int CommandMode, TFlxApplyFormat Counter6, bool RequestBody)
        {
            GetCompletions = CommandMode;
            DbLock = null;
            GroupPopup = Counter6;
            Attempt1 = RequestBody;
            Overlay = false;
        }

        /// <summary>
        /// Format-based form: the index is -1 until GetBufferSize adds the format to a file.
        /// </summary>
        internal ByteConstant(TFlxFormat MaxLevel, TFlxApplyFormat ValueAsInt, bool SomeCoolValues, bool Recoverable)
        {
            GetCompletions = -1;
            DbLock = MaxLevel;
            GroupPopup = ValueAsInt;
            Attempt1 = SomeCoolValues;
            Overlay = Recoverable;
        }
        #endregion

        #region Publics
        /// <summary>
        /// Adds DbLock to the file once and caches the index, so later calls reuse it even for a
        /// different ExcelFile.
        /// </summary>
        internal int GetBufferSize(ExcelFile AsBsonValue)
        {
            if (GetCompletions < 0) 
                GetCompletions = AsBsonValue.AddFormat(DbLock);

            return GetCompletions;
        }

        /// <summary>
        /// Loads the format for the cached index once; later calls return the stored object.
        /// </summary>
        internal TFlxFormat PerformPaste(ExcelFile NIndexesWas)
        {
            if (DbLock == null)
                DbLock = NIndexesWas.GetFormat(GetCompletions);

            return DbLock;
        }

        /// <summary>
        /// False only when neither form is present, for example when the first constructor got a
        /// negative index.
        /// </summary>
        internal bool SetUserAgent()
        {
            return DbLock != null || GetCompletions >= 0;
        }
        #endregion
    }
    #endregion

    #region TSqlQuery
    #region TFlexCelFormatDictionary
    /// <summary>
    /// User formats keyed by name, with case-insensitive ordinal matching.
    /// </summary>
    internal sealed class SqlQuery : Dictionary<string, TFlexCelUserFormat>
    {
        public SqlQuery() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion

    /// <summary>
    /// Resolves a format name, looking first in MapFunc and then in ExtraQuery.
    /// </summary>
    internal struct SomeRegistry
    {
        public TAutofitType MapFunc;
        public SqlQuery ExtraQuery;

        public SomeRegistry(TAutofitType FieldsToSend, SqlQuery InlineCssFiles)
        {
            MapFunc = FieldsToSend;
            ExtraQuery = InlineCssFiles;
        }

        /// <summary>
        /// True when either table, whichever is non-null, contains the name.
        /// </summary>
        internal bool Flipbit(string DoIndent)
        {
            if (MapFunc != null && MapFunc.ContainsKey(DoIndent)) return true;
            if (ExtraQuery != null && ExtraQuery.ContainsKey(DoIndent)) return true;
            return false;
        }

        /// <summary>
        /// A MapFunc entry is returned as stored. A user format is evaluated on every call against
        /// SchedulerName, NewItems and ListBox, and wrapped in a new ByteConstant with Overlay
        /// false; an entry that exists but is null raises ErrUndefinedUserFormat. An unknown name
        /// raises ErrInvalidFormat when MapFunc exists, and otherwise returns null.
        /// </summary>
        internal ByteConstant ShowBalloon(
            string DoubleValue,
            ExcelFile SchedulerName,
            TXlsCellRange NewItems,
            object[] ListBox)
        {
            ByteConstant rnFormat;
            if (MapFunc != null && MapFunc.TryGetValue(DoubleValue, out rnFormat)) return rnFormat;
            TFlexCelUserFormat UserFormat;
            if (ExtraQuery != null && ExtraQuery.TryGetValue(DoubleValue, out UserFormat))
            {
                if (UserFormat == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, DoubleValue);
                TFlxPartialFormat PartialFormat = UserFormat.Evaluate(SchedulerName, NewItems, ListBox);
                return new ByteConstant(PartialFormat.Format, PartialFormat.Apply, PartialFormat.ExternalBorders, false);
            }

            if (MapFunc != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, DoubleValue);
            return null;
        }

        /// <summary>
        /// Evaluates each expression at the given coordinates, each with its own fresh context
        /// bound to ServiceClient, and returns the results in the same order; a null array gives an
        /// empty one.
        /// </summary>
        internal static object[] WriteEnumValue(
            ExcelFile ServiceClient, int TargetResult, int CustomProperty, int JoinExpression, int IsSpecialCss, TOneCellValue[] LayoutName)
        {
            if (LayoutName == null) return new object[0];

            object[] toReturn = new object[LayoutName.Length];
            for (int i = 0; i < LayoutName.Length; i++)
            {
                PluginLoader ctx = new PluginLoader();
                ctx.NoCode = ServiceClient;
                LayoutName[i].GetUnchecked(TargetResult, CustomProperty, JoinExpression, IsSpecialCss, ctx);
                toReturn[i] = ctx.LazyGrid;
            }

            return toReturn;
        }
    }
    #endregion

    #region TSqlParameterCollection
    /// <summary>
    /// Name-to-TextMarker map with case-insensitive ordinal keys.
    /// </summary>
    internal sealed class LeafNestType : Dictionary<string, TextMarker>
    {
        public LeafNestType() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion

    #region TProcId
    /// <summary>
    /// String-to-string map with case-insensitive ordinal keys.
    /// </summary>
    internal sealed class ProcessState : Dictionary<string, string>
    {
        public ProcessState() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    #endregion

    #region TFunctions
    /// <summary>
    /// Case-insensitive registry of LayersPad entries by name; enumerating it yields the names.
    /// </summary>
    internal class GuidSerializer : IEnumerable<string>
    {
        private Dictionary<string, LayersPad> SnapshotHeader;

        internal GuidSerializer()
        {
            SnapshotHeader = new Dictionary<string, LayersPad>(StringComparer.OrdinalIgnoreCase);
        }

        internal void GetDouble()
        {
            SnapshotHeader.Clear();
        }

        /// <summary>
        /// Adding a name that already exists, in any casing, replaces the earlier entry.
        /// </summary>
        internal void Repeat2(string Journal, LayersPad BaseStream)
        {
            SnapshotHeader[Journal] = BaseStream;
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        internal LayersPad this[string QueryTimeout]
        {
            get
            {
                LayersPad sf = null;
                if (SnapshotHeader.TryGetValue(QueryTimeout, out sf)) return sf;
                return null;
            }
        }

        internal int CanThrow
        {
            get
            {
                return SnapshotHeader.Count;
            }
        }

        #region GetEnumerator
        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return SnapshotHeader.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SnapshotHeader.Keys.GetEnumerator();
        }
        #endregion

    }
    #endregion

    #region TSqlParameterCollection
    /// <summary>
    /// Case-insensitive registry of IDbDataParameter entries by name; enumerating it yields the
    /// names.
    /// </summary>
    internal class MethodTreeNode : IEnumerable<string>
    {
        private Dictionary<string, IDbDataParameter> Persistence2;

        internal MethodTreeNode()
        {
            Persistence2 = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
        }

        internal void AddDetails()
        {
            Persistence2.Clear();
        }

        /// <summary>
        /// Adding a name that already exists, in any casing, replaces the earlier parameter.
        /// </summary>
        internal void SetObject(string ToAbsolute, IDbDataParameter ParamTypes)
        {
            Persistence2[ToAbsolute] = ParamTypes;
        }

        /// <summary>
        /// Unlike GuidSerializer, an unknown name raises ErrSqlParameterNotFound.
        /// </summary>
        internal IDbDataParameter this[string SomeValuefff]
        {
            get
            {
                IDbDataParameter dd = null;
                if (!Persistence2.TryGetValue(SomeValuefff, out dd)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, SomeValuefff);
                return dd;
            }
        }

        internal int LongCaption
        {
            get
            {
                return Persistence2.Count;
            }
        }

        #region GetEnumerator
        public IEnumerator<string> GetEnumerator()
        {
            return Persistence2.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Persistence2.Keys.GetEnumerator();
        }
        #endregion
    }
    #endregion

    #region TMotionBlurData
    /// <summary>
    /// Step function over integer positions: each key holds the value from that position up to the
    /// next key. Logout adds an amount over a closed interval, ReleaseAll reads the highest value
    /// up to a position, and FindNextTool/Overloaded expose the breakpoints by index.
    /// </summary>
    internal class MotionBlurData
    {
        private SortedList<int, int> BlobMD5;

        /// <summary>
        /// Starts with one breakpoint at CurrentTab holding 0.
        /// </summary>
        public MotionBlurData(int CurrentTab)
        {
            BlobMD5 = new SortedList<int, int>();
            BlobMD5.Add(CurrentTab, 0);
        }

        /// <summary>
        /// Adds FloatGlobalId to every position from UniversalTime to Nester. Example: from {1:0},
        /// Logout(3,5,2) adds 6 and then 3, each copying the preceding value 0, raises 3 to 2 and
        /// stops at key 6, giving {1:0,3:2,6:0}. A zero amount returns early and adds no
        /// breakpoints.
        /// </summary>
        public void Logout(int UniversalTime, int Nester, int FloatGlobalId)
        {
            if (FloatGlobalId == 0) return;
            // A breakpoint just past Nester keeps the old value, so positions after the interval
            // are unchanged.
            if (!BlobMD5.ContainsKey(Nester + 1))
            {
                BlobMD5.Add(Nester + 1, 0);
                int i = BlobMD5.IndexOfKey(Nester + 1);
                if (i > 0) BlobMD5[Nester + 1] = BlobMD5.Values[i - 1];
            }

            int curVal = 0;
            // A new start breakpoint inherits the value in force before it; when it is the first
            // key it starts at 0.
            if (!BlobMD5.TryGetValue(UniversalTime, out curVal))
            {
                BlobMD5[UniversalTime] = 0;
                int i = BlobMD5.IndexOfKey(UniversalTime);
                if (i > 0) BlobMD5[UniversalTime] = BlobMD5.Values[i - 1];
            }

            BlobMD5[UniversalTime] += FloatGlobalId;

            // Also raises every later breakpoint that still lies inside the interval; the loop
            // stops at the first key past Nester.
            for (int i = BlobMD5.IndexOfKey(UniversalTime) + 1; i < BlobMD5.Count; i++)
            {
                if (BlobMD5.Keys[i] > Nester) break;
                BlobMD5[BlobMD5.Keys[i]] += FloatGlobalId;
            }
        }

        /// <summary>
        /// Highest value among breakpoints at or before ReservedSeats, or 0 if none exist. With
        /// {1:0,3:2,6:0}, position 4 gives 2 and position 2 gives 0.
        /// </summary>
        public int ReleaseAll(int ReservedSeats)
        {
            if (BlobMD5.Count == 0) return 0;
            if (BlobMD5.Keys[0] > ReservedSeats) return 0;
            int curVal = BlobMD5.Values[0];
            for (int i = 1; i < BlobMD5.Count; i++)
            {
                if (BlobMD5.Values[i] > curVal && BlobMD5.Keys[i] <= ReservedSeats) curVal = BlobMD5.Values[i];
            }
            return curVal;
        }

        /// <summary>
        /// Key at a sorted index; Overloaded gives the matching value and OAuthChannel the count,
        /// for walking the breakpoints.
        /// </summary>
        public int FindNextTool(int OptionalInput)
        {
            return BlobMD5.Keys[OptionalInput];
        }

        public int Overloaded(int IsCount)
        {
            return BlobMD5.Values[IsCount];
        }


        public int OAuthChannel
        {
            get
            {
                return BlobMD5.Count;
            }
        }
    }
    #endregion

    #region TReportTextFormatter
    /// <summary>
    /// Text formatter that wraps one TOneCellValue and produces its value when the report writes a
    /// cell.
    /// </summary>
    internal class Channel: SparkleRepo
    {
        #region Variables
        private TOneCellValue RaiseException;
        #endregion

        #region Constructor
        internal Channel(TOneCellValue HasMarshalInfo)
            :base(0)
        {
            RaiseException = HasMarshalInfo;
        }
        #endregion

        #region Overrides
        internal override EmbossEffect DefaultRadius2
        {
            get
            {
                return EmbossEffect.Any;
            }
        }

        /// <summary>
        /// Builds a context from NumberOfFiles, evaluates the expression at its coordinates, and
        /// passes the result and NumberOfFiles.Serialize to GetRedirect.
        /// </summary>
        internal override object MergeInto(
            NancyViewFile Business, 
            CloneStampTool NumberOfFiles, BundlePipeline Original, ReadPage ShouldRefresh, ParamTable IsInProgress)
        {
            PluginLoader Ctx = new PluginLoader();
            Ctx.MultiplyRole = NumberOfFiles.FdLiteral;
            Ctx.NoCode = NumberOfFiles.CommitTimeout;
            Ctx.Criteria = NumberOfFiles.DetermineMode;
            RaiseException.GetUnchecked(NumberOfFiles.TmpPath, NumberOfFiles.EndEventNumber, NumberOfFiles.IgnoreReturn, NumberOfFiles.ReceivingSpeed, Ctx);
            return GetRedirect(Ctx.LazyGrid, NumberOfFiles.Serialize);
        }

        /// <summary>
        /// Always false, whatever the other SparkleRepo is.
        /// </summary>
        internal override bool SetMargins(SparkleRepo PipelineHooks)
        {
            return false;
        }
        #endregion

        #region Publics
        /// <summary>
        /// Exposes the wrapped expression unchanged.
        /// </summary>
        internal TOneCellValue NotAsync()
        {
            return RaiseException;
        }
        #endregion
    }
    #endregion

    #region TReportFormulaFormatter
    /// <summary>
    /// Formula parser that recognises report tags inside formula text and replaces each tag with a
    /// Channel that evaluates it.
    /// </summary>
    internal class AllEventsSlice: LinearBase
    {
        #region Variables
        private HostControl DirectoryName;
        private FlexCelReport ProcId;
        private TextAnchorNode RxArray;
        #endregion

        #region Constructor
        internal AllEventsSlice(
            ExcelFile AllTargets, string HttpSession, 
            HostControl IsDestructor, FlexCelReport AccessorAdd, TextAnchorNode HasDynamic)
            : base(AllTargets, AllTargets.ActiveSheet, false, HttpSession, true)
        {
            TheAddress = 65535;
            DirectoryName = IsDestructor;
            ProcId = AccessorAdd;
            RxArray = HasDynamic;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// If the base parser handles the character, that result wins. Otherwise a tag is taken
        /// only when the remaining text, Website, starts with StrOpen and is longer than StrOpen
        /// plus StrClose.
        /// </summary>
        protected override bool AddPluralRule(char SubJoinQuery)
        {
            if (base.AddPluralRule(SubJoinQuery)) return true;
            string Cmd = Website;
            int TrueLen = 0;
            if (Cmd.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length 
                && Cmd.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                // TranslatedAdd sets TrueLen so that the first TrueLen+1 characters are the whole
                // tag, which AssertPoint parses into an expression.
                ProgressDialog.TranslatedAdd(Cmd, ref TrueLen, true);

                TOneCellValue ar2 = ProgressDialog.AssertPoint(Cmd.Substring(0, TrueLen + 1), LabelToCfNode, RxArray, -1, DirectoryName, ProcId);
                for (int i = 0; i < TrueLen + 1; i++)
                    TestNestedNor(); //eat the next chars so they are not parsed.

                VisitDeepAlias(new Channel(
                    ar2)
                    );

                return true;
            }

            return false;
        }
        #endregion  
    }
    #endregion

    #region TPluginLoader
    /// <summary>
    /// Context for one expression evaluation. It carries the file in NoCode, optional collectors
    /// and per-value outputs; LazyGrid receives the computed value.
    /// </summary>
    internal class PluginLoader
    {
        #region Variables
        internal int WaitTimeout;
        internal ByteConstant PencilTipSize;
        internal ByteConstant LocalConstant;
        internal object LazyGrid;
        internal TValueType Label5;
        internal int MultiplyRole;
        internal int FallbackValue;
        internal CV_Line RemovalLength;
        internal FooInputModel Binary;
        internal RedirectReport Dissoc;
        internal bool ANSIBStr;
        internal bool ClientCorrId;
        internal BecomeMaster Field1;
        internal JobFile Nearest;
        internal Settable Criteria;
        internal int ItemProperty;
        internal int LogToConsole;
        internal ExcelFile NoCode;
        internal FilterResult GetAllUrl;
        internal JaggedArray XriScheme;
        internal JaggedArray Button2;
        #endregion

        #region Constructor
        /// <summary>
        /// SimpleIntTest resets only the per-value fields, so the constructor also clears NoCode
        /// and the three collectors.
        /// </summary>
        internal PluginLoader()
        {
            SimpleIntTest();
            GetAllUrl = null;
            XriScheme = null;
            Button2 = null;
            NoCode = null;
        }

        /// <summary>
        /// Same as the parameterless constructor, plus a Criteria value.
        /// </summary>
        internal PluginLoader(Settable CanPage)
            : this()
        {
            Criteria = CanPage;
        }
        #endregion

        #region Publics
        /// <summary>
        /// Resets the per-value outputs: indices to -1, formats and values to null, Label5 to
        /// Comment and Field1 to TextBuffer. Fields it does not touch, such as NoCode, Criteria and
        /// the collectors, keep their values when a context is reused.
        /// </summary>
        internal void SimpleIntTest()
        {
            ItemProperty = -1;
            LogToConsole = -1;
            WaitTimeout = -1;
            PencilTipSize = null;
            LocalConstant = null;
            LazyGrid = null;
            Label5 = TValueType.Comment;
            MultiplyRole = 0;
            FallbackValue = 0;
            RemovalLength = null;
            ClientCorrId = false;
            Field1 = BecomeMaster.TextBuffer;
        }
        #endregion
    }
    #endregion

    #region TReportFormatter
    /// <summary>
    /// FormatCell template entry that carries a RandomClass and adds it to the context's Button2
    /// collector before the base writes the cell.
    /// </summary>
    internal class OperationBase : TemplateFile
    {
        #region Variables
        internal RandomClass PRIME2;
        #endregion

        #region Constructor
        internal OperationBase(string XamlSource, TOneCellValue GenericType, RandomClass InnerSelector)
            : base(XamlSource, TValueType.FormatCell, -1)
        {
            PRIME2 = InnerSelector;
        }
        #endregion

        #region Statics
        internal static OperationBase Grouping1(string NotAString, TOneCellValue BodyEnd, RandomClass Partitions)
        {
            return new OperationBase(NotAString, BodyEnd, Partitions);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The item is recorded only when the caller set Button2; the base write runs in either
        /// case.
        /// </summary>
        protected override void WriteMinKey(int ImageSize, int ObjectIdValue, int Members, int CanRedo, PluginLoader Background)
        {
            if (Background.Button2 != null) Background.Button2.CreateString(PRIME2);
            base.WriteMinKey(ImageSize, ObjectIdValue, Members, CanRedo, Background);
        }
        #endregion
    }
    #endregion

    #region TReportExpressionFormatter
    /// <summary>
    /// ImgSize template entry holding a size (CV_Line) and, optionally, an expression whose value
    /// replaces the stored width.
    /// </summary>
    internal class LeafFriendFcn : TemplateFile
    {
        internal CV_Line UseGrouping;
        private TOneCellValue MaxJsonLength;

        private LeafFriendFcn(string BrushWidth, TOneCellValue PropertyValue, double PropertyNotSet, double ScrollViewer, bool BooleanValue, TOneCellValue SourceVersion)
            : base(BrushWidth, TValueType.ImgSize, -1)
        {
            UseGrouping = new CV_Line(PropertyNotSet, ScrollViewer, BooleanValue);
            MaxJsonLength = SourceVersion;
        }

        /// <summary>
        /// Parses size text. Blank or missing IsConnecting gives a straight 0 by 0 size with no
        /// expression. Otherwise OnPaused splits the text into width and height; the width is
        /// either a number or an expression evaluated later.
        /// </summary>
        internal static LeafFriendFcn BackquotesWork(
            ExcelFile Schema,
            TextAnchorNode DateTimeField,
            HostControl Projector, FlexCelReport TableEndpoint,
            TOneCellValue CreatedForm, TRichString SeatInfoId, TRichString IsConnecting)
        {
            bool Straight = false;
            TOneCellValue ex = null;
            double Width = 0;
            double Height = 0;

            if (IsConnecting == null || IsConnecting.ToString().Trim().Length == 0)
            {
                Straight = true;
            }
            else
            {
                TRichString[] wh = new TRichString[2];
                ProgressDialog.OnPaused(SeatInfoId, IsConnecting, wh);

                int hc;
                // When RunStep2 yields an integer, the width is fixed; otherwise it stays 0 here
                // and the parsed expression provides it at write time.
                if (GeoNearOptions.RunStep2(wh[0].ToString(), out hc))
                {
                    Width = hc;
                }
                else
                {
                    // l starts at -1 and is passed by reference through TryHandlePaste to
                    // AssertPoint.
                    int l = -1;
                    ex = ProgressDialog.AssertPoint(ProgressDialog.TryHandlePaste(Schema, wh[0], ref l), Schema, DateTimeField, l, Projector, TableEndpoint);
                }

                // The height must be a number in the invariant culture. There is no expression
                // fallback for it.
                Height = Convert.ToDouble(wh[1].ToString(), CultureInfo.InvariantCulture);
            }

            return new LeafFriendFcn(SeatInfoId.ToString(), CreatedForm, Width, Height, Straight, ex);
        }

        /// <summary>
        /// With an expression, the value computed for this cell becomes the width, keeping
        /// ToolbarOrder and IsOnce from UseGrouping. Convert.ToInt32 rounds halves to even, so 2.5
        /// gives 2; otherwise the fixed UseGrouping is used.
        /// </summary>
        protected override void WriteMinKey(int ArrayIndex, int SlidingTimeout, int OpenImpl, int DefaultModel, PluginLoader Relations)
        {
            if (MaxJsonLength != null)
            {
                PluginLoader ctx = new PluginLoader();
                MaxJsonLength.GetUnchecked(ArrayIndex, SlidingTimeout, OpenImpl, DefaultModel, ctx);

                Relations.RemovalLength = new CV_Line(Convert.ToInt32(ctx.LazyGrid, CultureInfo.CurrentCulture), UseGrouping.ToolbarOrder, UseGrouping.IsOnce);
            }
            else
            {
                Relations.RemovalLength = UseGrouping;
            }

            base.WriteMinKey(ArrayIndex, SlidingTimeout, OpenImpl, DefaultModel, Relations);
        }
    }
    #endregion
}
