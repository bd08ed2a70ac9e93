/*
 * Supporting types for compiling and evaluating report expressions and tags against an ExcelFile.
 * Expression atoms derived from Endpoint write their result into a FieldGetter, which carries the
 * value, its type and side data such as image size, format operators and positions while an
 * expression is evaluated. HtmlElement prefixes a source string with the formula start token and
 * parses it with TypeSpec. It then evaluates the compiled result by rewriting one reused
 * Comparison context before each call. TableOperators turns an evaluated format into a
 * SetCellFormat call on a normalized range, and DifferentItem2 gathers copies of them and stamps
 * positions onto newly added ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Growable list of BsonDocument entries with count, indexed access and in-place sorting;
	/// positions read through the indexer change after GenVar sorts.
	/// </summary>
	internal class Viewport
	{
		private readonly List<BsonDocument> AcceptRanges;

		internal Viewport()
		{
			AcceptRanges = new List<BsonDocument>();
		}

		/// <summary>
		/// Appends without checking for duplicates, so the same document can be stored more than
		/// once.
		/// </summary>
		internal void DoSecondPhase(BsonDocument EffectData)
		{
			AcceptRanges.Add(EffectData);
		}

		internal int IsFreeOfCharge
		{ 
			get{return AcceptRanges.Count;}
		}

		/// <summary>
		/// Uses List indexing, so an index below zero or at or past IsFreeOfCharge throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal BsonDocument this[int TimeAcquiring]
		{
			get{return AcceptRanges[TimeAcquiring];}
		}

		/// <summary>
		/// Sorts in place with the YubikeyResult comparer; List.Sort is not stable, so entries that
		/// compare equal may swap places.
		/// </summary>
		internal void GenVar()
		{
			AcceptRanges.Sort(new YubikeyResult());
		}
	}

	/// <summary>
	/// Deferred format operation: it keeps the value to evaluate, its parameters and the
	/// LevelsDialog that turns them into a format, and applies that format to a cell range when
	/// DeleteStreams runs.
	/// </summary>
	internal class TableOperators: LeafUShort
	{
		private LevelsDialog Geography;
		private TOneCellValue TOffset;
		private TOneCellValue [] TheHttpMethod;

		internal TableOperators(LevelsDialog Member4, TOneCellValue NullOne, TOneCellValue Value1, TOneCellValue[] IsPointer, int Whatever, int TrackingCommit)
			:base(NullOne, ProcSymIa64.FlushLocker, Whatever, TrackingCommit)
		{
			Geography = Member4;
			TOffset = Value1;
			TheHttpMethod = IsPointer;
		}

		/// <summary>
		/// Gets the two corners from CompileLayout and normalizes them, so Row1=5, Row2=2 gives
		/// rows 2..5. It evaluates TOffset one row and column before HttpForm and CurrentEncoder,
		/// builds the parameters, and lets DrawGrid produce the ImageWriter that is applied.
		/// </summary>
		internal override void DeleteStreams(FlexCel.Core.ExcelFile DefaultWidth, BadJob1 VimTextBuffer, SeatUnassigned ValueDouble)
		{
			int Row1; int Col1; int Row2; int Col2;
			CompileLayout(VimTextBuffer, out Row1, out Col1, out Row2, out Col2);

			int MinRow = Math.Min(Row1, Row2);
			int MinCol = Math.Min(Col1, Col2);
			int MaxRow = Math.Max(Row1, Row2);
			int MaxCol = Math.Max(Col1, Col2);

			FieldGetter f = new FieldGetter();
			f.ModeImpl = DefaultWidth;

			TOffset.VisitNewLine(HttpForm - 1, CurrentEncoder - 1, 0, 0, f);
			TXlsCellRange range = new TXlsCellRange(MinRow, MinCol, MaxRow, MaxCol);
			object[] RepeatLevel1 = LevelsDialog.ToHttpCall(DefaultWidth, HttpForm - 1, CurrentEncoder - 1, 0, 0, TheHttpMethod);
			ImageWriter fmt = Geography.DrawGrid(FlexCel.Core.ReturnSym.SendPlotPoints(f.SatFactor), DefaultWidth, range, RepeatLevel1);
			// With no apply mask the whole format is set by its id; GetFieldType registers the
			// format in the file first when it only holds a format object.
			if (fmt.CorDebug == null) //a plain format id.
			{
				if (fmt.GetAssemblies())
				{
					DefaultWidth.SetCellFormat(MinRow, MinCol, MaxRow, MaxCol, fmt.GetFieldType(DefaultWidth));
				}
				return;
			}

			// With an apply mask only the parts selected by CorDebug are changed, passing the
			// AuthorityUrl flag along; when GetAssemblies is false nothing is written in either
			// branch.
			if (fmt.GetAssemblies())
			{
				DefaultWidth.SetCellFormat(MinRow, MinCol, MaxRow, MaxCol, fmt.QueryParts(DefaultWidth), fmt.CorDebug, fmt.AuthorityUrl);
			}
		}

		/// <summary>
		/// MemberwiseClone gives a shallow copy: value fields are copied, while TOffset,
		/// TheHttpMethod and Geography are shared with the original.
		/// </summary>
		internal TableOperators MakeReadOnly()
		{
			return (TableOperators) MemberwiseClone();
		}

		#region NotDocumentedAPI
		/// <summary>
		/// Writes the first argument to both RWithMeta and HttpsProxy and the second to both
		/// Timestamps and Elemtype.
		/// </summary>
		internal void PopLocalMinima(int CountyName, int IsExtracted)
		{
			RWithMeta = CountyName;
			HttpsProxy = CountyName;

			Timestamps = IsExtracted;
			Elemtype = IsExtracted;
		}

		/// <summary>
		/// Shortcut that applies the format at a single row and column by wrapping them in a
		/// BadJob1 whose other four values are zero.
		/// </summary>
		internal void SameContents(ExcelFile CanBeSet, int NumberMoved, int OneTimeMode)
		{
			DeleteStreams(CanBeSet, new BadJob1(NumberMoved, OneTimeMode, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Disposes the owned value and every non-null parameter only when called with true, then
		/// nulls the references so a repeated call skips them.
		/// </summary>
		protected override void Dispose(bool JsonConvert)
		{
			if (JsonConvert)
			{
				if (TOffset != null)
				{
					TOffset.Dispose();
				}
				TOffset = null;

				if (TheHttpMethod != null)
				{
					for (int i = 0; i < TheHttpMethod.Length; i++)
					{
						if (TheHttpMethod[i] != null)
						{
							TheHttpMethod[i].Dispose();
						}
					}
				}
				TheHttpMethod = null;
			}

			base.Dispose(JsonConvert);
		}

		#endregion
	}

	/// <summary>
	/// Collection of TableOperators copies that remembers how many entries already received their
	/// position, so ToCommand only updates the new ones.
	/// </summary>
	internal class DifferentItem2:System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<TableOperators>
	{
		private readonly List<TableOperators> JobFiles;
		private int Development;

		internal DifferentItem2()
		{
			JobFiles = new List<TableOperators>();
			Development = 0;
		}

		/// <summary>
		/// Stores a MakeReadOnly copy, so later PopLocalMinima calls on the stored entry leave the
		/// caller's instance unchanged.
		/// </summary>
		internal void TypeForward3(TableOperators IsSharedKey)
		{
			JobFiles.Add(IsSharedKey.MakeReadOnly());
		}

		/// <summary>
		/// Updates entries from the Development marker up to the current count and then moves the
		/// marker. With 3 entries already done and 2 added since, indexes 3 and 4 get the values
		/// and the marker becomes 5; a second call with no new entries changes nothing.
		/// </summary>
		internal void ToCommand(int AbsoluteUrl, int BuilderStack)
		{
			int Count = JobFiles.Count;

			for (int i = Development; i < Count; i++)
			{
				JobFiles[i].PopLocalMinima(AbsoluteUrl, BuilderStack);
			}

			Development = Count;
		}

		#region IEnumerable Members

		/// <summary>
		/// Both enumerators return the List enumerator, so adding entries during enumeration throws
		/// InvalidOperationException.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return JobFiles.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator<TableOperators> IEnumerable<TableOperators>.GetEnumerator()
		{
			return JobFiles.GetEnumerator();
		}

		#endregion
	}

	#region NotDocumentedAPI

	/// <summary>
	/// Holds two numbers and a flag for an image size; the first number is never negative.
	/// </summary>
	internal class EventField
	{
		private double ClientType;
		private double SyncDown;
		private bool IpBoth;

		internal EventField(double TimeExecution, double Aggregator, bool PropertyMapped)
		{
			// Assigns through the properties so the negative clamp of OpenRecent also applies to
			// constructor input.
			OpenRecent = TimeExecution;
			LoginLinkText = Aggregator;
			OtherIds = PropertyMapped;
		}


		public double OpenRecent
		{
			get { return ClientType; }
			// Negative input is stored as zero, so -2.5 reads back as 0, while 0 and positive
			// values are kept.
			set
			{
				if (value < 0)
				{
					ClientType = 0;
				}
				else
				{
					ClientType = value;				
				}
			}
		}

		public double LoginLinkText
		{
			get { return SyncDown; }
			set { SyncDown = value; }
		}

		public bool OtherIds
		{
			get { return IpBoth; }
			set { IpBoth = value; }
		}
	}


	/// <summary>
	/// Plain holder of a merge result, a condition type and two cell values; GetFrameType only
	/// forwards to BaseLuisAction.SetConsoleMode.
	/// </summary>
	internal class AttrRegRel
	{
		internal MergeResult CharacterSet;
		internal ConditionType TheObject;
		internal TOneCellValue SparseFile;
		internal TOneCellValue CorStepper;

		internal AttrRegRel(MergeResult Parents, ConditionType LinkedId, TOneCellValue PersistNull, TOneCellValue SenderName)
		{
			CharacterSet = Parents;
			TheObject = LinkedId;
			SparseFile = PersistNull;
			CorStepper = SenderName;
		}

		internal static double GetFrameType(ExcelFile ModifierTokens, TOneCellValue UserQuestion)
		{
			return BaseLuisAction.SetConsoleMode(ModifierTokens, UserQuestion);
		}
	}


	internal class Executor
	{
		#region Variables
		internal string[] FInlSpec;
		internal object WebRequest;
		internal bool LastFrameSize;
		#endregion

		#region ForInternalUseOnly
		/// <summary>
		/// Returns a new Executor sharing the same array and object reference but with the flag set
		/// to true; the current instance is left unchanged.
		/// </summary>
		internal Executor ReleaseLock()
		{
			return new Executor(FInlSpec, WebRequest, true);
		}
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// The two-argument form leaves LastFrameSize false.
		/// </summary>
		public Executor(string[] DatabaseSchema, object BaseURI)
		{
			FInlSpec = DatabaseSchema;
			WebRequest = BaseURI;
			LastFrameSize = false;
		}


		public Executor(string[] TextArea, object OldPlan, bool NumberToTake)
		{
			FInlSpec = TextArea;
			WebRequest = OldPlan;
			LastFrameSize = NumberToTake;
		}
		#endregion
	}
	internal static class NewInitialize
	{
		/// <summary>
		/// Splits ItemType at each ordinal occurrence of LastEvent. "a,,b" with "," gives "a", ""
		/// and "b"; a trailing separator adds no final empty piece, so "a," gives only "a". An
		/// empty ItemType gives one empty string, and a null input or empty separator gives an
		/// empty array.
		/// </summary>
		internal static string[] ZoomManually(string ItemType, string LastEvent)
		{
			if (ItemType == null || LastEvent == null || LastEvent.Length == 0) return new string[0];

			List<string> Result = new List<string>();
			int LastPos = 0;
			do
			{
				int CurrPost = ItemType.IndexOf(LastEvent, LastPos, StringComparison.Ordinal);
				// When no further separator exists the rest of the string up to its end becomes
				// the last piece.
				if (CurrPost < 0) CurrPost = ItemType.Length;

				Result.Add(ItemType.Substring(LastPos, CurrPost - LastPos));
				// Jumping past the whole separator lets multi-character separators work; the loop
				// stops once this passes the end of ItemType.
				LastPos = CurrPost + LastEvent.Length;

			} while (LastPos < ItemType.Length);

			return Result.ToArray();
		}
	}

	/// <summary>
	/// Struct pairing an int with an object list; a default instance has a null ChangedSubject, so
	/// AddValues only works on values built with the constructor.
	/// </summary>
	internal struct ActionCallBase
	{
		#region NotDocumentedAPI
		internal int NestedPrivate;
		internal TExcelObjectList ChangedSubject;

		internal ActionCallBase(int TrimWhiteSpace)
		{
			NestedPrivate = 0;
			ChangedSubject = new FlexCel.Core.TExcelObjectList(true);
		}

		/// <summary>
		/// Asks the list for the protocol data at the index held in NestedPrivate, which the
		/// constructor sets to zero.
		/// </summary>
		internal long[] AddValues()
		{
			return ChangedSubject.GetProtocol(NestedPrivate);
		}
		#endregion
	}

	internal class MyService
	{
		internal AfterPipeline GitHub;
		internal double Sublocation;
		internal int NoOverwrite;
		internal bool MonitorExit;
		internal TAutofitMerged SelectMatch;

		/// <summary>
		/// NoOverwrite is not set here and stays at its default of 0.
		/// </summary>
		internal MyService()
		{
			GitHub = AfterPipeline.DbPathDefault;
			Sublocation = 1;
			MonitorExit = true;
			SelectMatch = TAutofitMerged.OnLastCell;
		}
	}

	internal class ByteCode
	{
		internal int HostBrowser;
		internal int BadUserName;
		internal int ConfigPrefix;

		internal ByteCode(int SubProperty2, int Milestone, int CurrentView)
		{
			HostBrowser = SubProperty2;
			BadUserName = Milestone;
			ConfigPrefix = CurrentView;
		}
	}

	/// <summary>
	/// Both ints start at -1, and each instance gets its own MyService.
	/// </summary>
	internal class NullType
	{
		internal int IsFirst;
		internal int ChunkEdge;

		internal MyService LiteralDouble;

		internal NullType()
		{
			IsFirst = -1;
			ChunkEdge = -1;
			LiteralDouble = new MyService();
		}
	}

	/// <summary>
	/// Describes a format either by an id in the file or by a TFlxFormat object, and converts
	/// lazily between the two; CorDebug holds the optional apply mask.
	/// </summary>
	internal class ImageWriter
	{
		internal int ExpectedHash;
		internal TFlxFormat Buckets;
		internal TFlxApplyFormat CorDebug;
		internal bool AuthorityUrl;
		internal bool Factor;

		/// <summary>
		/// Id form: Buckets stays null until QueryParts fetches it from the file.
		/// </summary>
		internal ImageWriter(int ClientMode, TFlxApplyFormat DirectlyToMe, bool CorModule2)
		{
			ExpectedHash = ClientMode;
			Buckets = null;
			CorDebug = DirectlyToMe;
			AuthorityUrl = CorModule2;
			Factor = false;
		}

		/// <summary>
		/// Object form: the id is -1 until GetFieldType registers the format in the file.
		/// </summary>
		internal ImageWriter(TFlxFormat Writable, TFlxApplyFormat WrappedNode, bool BestPhoto, bool InMemory)
		{
			ExpectedHash = -1;
			Buckets = Writable;
			CorDebug = WrappedNode;
			AuthorityUrl = BestPhoto;
			Factor = InMemory;
		}

		/// <summary>
		/// Adds the format to the file only on the first call and caches the id, so later calls
		/// return it without adding a duplicate.
		/// </summary>
		internal int GetFieldType(ExcelFile DateTime2)
		{
			if (ExpectedHash < 0)
			{
				ExpectedHash = DateTime2.AddFormat(Buckets);
			}
			return ExpectedHash;
		}

		/// <summary>
		/// Reads the format from the file once and keeps it; later calls return the cached object.
		/// </summary>
		internal TFlxFormat QueryParts(ExcelFile BusinessPhones)
		{
			if (Buckets == null)
			{
				Buckets = BusinessPhones.GetFormat(ExpectedHash);
			}
			return Buckets;
		}

		/// <summary>
		/// True when either the format object or a non-negative id is present, which is what
		/// DeleteStreams checks before writing.
		/// </summary>
		internal bool GetAssemblies()
		{
			return Buckets != null || ExpectedHash >= 0;
		}
	}

	/// <summary>
	/// A case-insensitive dictionary for string-TFlexCelUserFormat pairs.
	/// </summary>
	internal sealed class DoNext: Dictionary<string, TFlexCelUserFormat>
	{ 
		/// <summary>
		/// OrdinalIgnoreCase compares culture-independently, so "Name" and "NAME" are one key and
		/// adding both with Add throws ArgumentException.
		/// </summary>
		public DoNext(): base(System.StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// A case-insensitive dictionary for the string-TFlexCelUserFunction pair.
	/// </summary>
	internal sealed class PlainScript: Dictionary<string, TFlexCelUserFunction>
	{
		public PlainScript() : base(System.StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	/// <summary>
	/// A case-insensitive dictionary for string-Executor pairs.
	/// </summary>
	internal sealed class HslaFixture: Dictionary<string, Executor>
	{
		public HslaFixture() : base(System.StringComparer.OrdinalIgnoreCase)
		{
		}
	}
	/// <summary>
	/// Case-insensitive map from name to AssignExpr that enumerates only its keys.
	/// </summary>
	internal class DatabaseTarget: System.Collections.Generic.IEnumerable<string>
	{
		private readonly Dictionary<string, AssignExpr> WriteOps;

		internal DatabaseTarget()
		{
			WriteOps = new Dictionary<string, AssignExpr>(StringComparer.OrdinalIgnoreCase);
		}

		internal void AssertMap()
		{
			WriteOps.Clear();
		}

		/// <summary>
		/// Indexer assignment replaces any earlier entry under the same name, ignoring case,
		/// instead of throwing.
		/// </summary>
		internal void GetTypeToken(string TimeDefault, AssignExpr ShortName)
		{
			WriteOps[TimeDefault] = ShortName;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing KeyNotFoundException.
		/// </summary>
		internal AssignExpr this[string ParentNode]
		{
			get
			{
				AssignExpr S;
				if (WriteOps.TryGetValue(ParentNode, out S))
				{
					return S;
				}
				return null;
			}
		}

		internal int StartsWithAny
		{ 
			get {return WriteOps.Count;}
		}

		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return WriteOps.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return WriteOps.Keys.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Sorted map of position to a cumulative count. Each key holds the running total for positions
	/// from it up to the next key, and a new key starts with the value of the key before it.
	/// </summary>
	internal class PosConverter
	{
		private readonly SortedList<int, int> LocalCount;

		/// <summary>
		/// Seeds the map with the starting position and a count of zero.
		/// </summary>
		public PosConverter(int NamespaceToken)
		{
			LocalCount = new SortedList<int, int>();
			LocalCount.Add(NamespaceToken, 0);
		}

		/// <summary>
		/// Adds IsIdentity to positions IsDisplayClass through MapPath. Starting from {0:0},
		/// HasHeader(5, 10, 2) adds key 11 with 0, then key 5 with 0, raises key 5 to 2, and stops
		/// at 11 because 11 &gt; 10, giving {0:0, 5:2, 11:0}. A zero amount returns early and
		/// changes nothing.
		/// </summary>
		public void HasHeader(int IsDisplayClass, int MapPath, int IsIdentity)
		{
			if (IsIdentity == 0) return;
			// A boundary at MapPath+1 is created first, copying the value before it, so positions
			// after the range keep their old total.
			if (!LocalCount.ContainsKey(MapPath + 1))
			{
				LocalCount.Add(MapPath + 1, 0);
				int Index = LocalCount.IndexOfKey(MapPath + 1);
				if (Index > 0)
				{
					LocalCount[MapPath + 1] = LocalCount.Values[Index - 1];
				}
			}

			int ACount;
			if (!LocalCount.TryGetValue(IsDisplayClass, out ACount))
			{
				LocalCount[IsDisplayClass] = 0;
				int Index = LocalCount.IndexOfKey(IsDisplayClass);
				if (Index > 0)
				{
					LocalCount[IsDisplayClass] = LocalCount.Values[Index - 1];
				}
			}
			LocalCount[IsDisplayClass] += IsIdentity;
			// Raises every later key that is still inside the range; the first key past MapPath
			// ends the loop.
			for (int i = LocalCount.IndexOfKey(IsDisplayClass) + 1; i < LocalCount.Count; i++)
			{
				if (LocalCount.Keys[i] > MapPath) break;
				LocalCount[LocalCount.Keys[i]] += IsIdentity;
			}
		}

		/// <summary>
		/// Returns the largest value among keys at or below Durable, not simply the nearest key's
		/// value. With {0:0, 5:2, 11:0}, ReadName(7) and ReadName(12) both give 2, while a position
		/// below the first key gives 0.
		/// </summary>
		public int ReadName(int Durable)
		{
			if (LocalCount.Count == 0) return 0;
			if (LocalCount.Keys[0] > Durable) return 0;
			int Result = LocalCount.Values[0];
			for (int i = 1; i < LocalCount.Count; i++)
			{
				if (LocalCount.Values[i] > Result && LocalCount.Keys[i] <= Durable)
				{
					Result = LocalCount.Values[i];
				}
			}
			return Result;
		}

		/// <summary>
		/// DequeueBatch and NotExists read the key and the value at a sorted index; an index
		/// outside 0..IsUnicodeClass-1 throws ArgumentOutOfRangeException.
		/// </summary>
		public int DequeueBatch(int MinusOne)
		{
			return LocalCount.Keys[MinusOne];
		}

		public int NotExists(int BaseClassValue)
		{
			return LocalCount.Values[BaseClassValue];
		}

		public int IsUnicodeClass
		{
			get
			{
				return LocalCount.Count;
			}
		}
	}
	internal class HtmlElement
	{
		private readonly MemberBookmark AskForTime;
		private readonly Comparison InternalError;

		internal HtmlElement(string ScheduledAt, ExcelFile FontWeight, SeatUnassigned Forename, FlexCelReport Backend, Enable Dockerfile)
		{
			// we have to ensure that all expressions start with "=", 
			// or they will be taken as strings.
			if (ScheduledAt != null && !ScheduledAt.StartsWith(FlexCel.Core.TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
			{
				ScheduledAt = FlexCel.Core.TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + ScheduledAt;
			}

			TypeSpec compiler = new TypeSpec(FontWeight, ScheduledAt, Forename, Backend, Dockerfile);
			// A single Comparison context on the active sheet is kept and rewritten by each
			// evaluation, so calls on the same instance overwrite each other's position values.
			InternalError = new FlexCel.Core.Comparison(FontWeight, FontWeight.ActiveSheet, 0, 0, 0, 0, 0, 0, false);

			// Parses the expression first, and TestMaxKey then supplies the compiled result used
			// by every later call.
			compiler.MethodCallTest();
			AskForTime = compiler.TestMaxKey();
		}

		/// <summary>
		/// Loads the row, column, offsets, parameter model and the last argument into the shared
		/// context, evaluates, and converts the result to bool with the current culture.
		/// </summary>
		internal bool GetPrimaryKeys(int LoginCommand, int EmptyGuid, int IsInNativeCode, int WindowIsOpen, FlexCel.Core.ParamModel MemberName, int DocType)
		{
			InternalError.SpanStack = LoginCommand;
			InternalError.CommitIdIndex = EmptyGuid;
			InternalError.TestEndMarker = IsInNativeCode;
			InternalError.Waiters = WindowIsOpen;
			InternalError.MAKEREF = DocType;
			InternalError.ColumnIndex = MemberName;

			return Convert.ToBoolean(AskForTime.ToCSharp(InternalError, new WithContainer(), default(ToDoSkill)), CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Same setup as GetPrimaryKeys but returns the raw evaluated object without conversion.
		/// </summary>
		internal object GetTestBitmap(int AddNewLines, int CuisinesGerman, int BackContent, int HasRows, FlexCel.Core.ParamModel AverageColor, int TabCount)
		{
			InternalError.SpanStack = AddNewLines;
			InternalError.CommitIdIndex = CuisinesGerman;
			InternalError.TestEndMarker = BackContent;
			InternalError.Waiters = HasRows;
			InternalError.MAKEREF = TabCount;
			InternalError.ColumnIndex = AverageColor;

			return AskForTime.ToCSharp(InternalError, new WithContainer(), default(ToDoSkill));
		}

		/// <summary>
		/// Walks the compiled tokens from the start and returns the first TableResult whose value
		/// has an element of type DataSet, or null when none does.
		/// </summary>
		internal TOneCellValue Compile1()
		{
			int RemovedCount = AskForTime.Test1x2x0();
			try
			{
				AskForTime.PerformRight();
				while (!AskForTime.SetupDocuments())
				{
					TableResult pls = AskForTime.EvaluateImage() as TableResult;
					if (pls != null)
					{
						TOneCellValue Result = pls.FindOnPath();
						for (int i = 0; i < Result.HttpBadRequest; i++)
						{
							if (Result[i].CurrentStatus == TValueType.DataSet)
							{
								return Result;
							}
						}
					}
				}
			}
			finally
			{
				// Runs on the early return and on exceptions alike, passing back the value read
				// before the walk began.
				AskForTime.TryHandlePaste(RemovedCount);
			}
			return null;
		}
	}

	/// <summary>
	/// Token that wraps a TOneCellValue so a tag value can sit inside a compiled formula and be
	/// evaluated at the current position.
	/// </summary>
	internal class TableResult:LeafUOct
	{
		internal TableResult(TOneCellValue XrdElements):base(0)
		{
			DecrementRole = XrdElements;
		}

		private readonly TOneCellValue DecrementRole;
		internal override ExitKind Optimization
		{
			get
			{
				// Returns byte.MaxValue cast to ExitKind.
				return (ExitKind)byte.MaxValue;
			}
		}

		#region Evaluate

		/// <summary>
		/// Copies the last argument, the file and the parameter model from the context into a new
		/// FieldGetter, evaluates the wrapped value at the context's position, and passes the
		/// result with StateInEquals to TestNotNull.
		/// </summary>
		internal override object CompileStub(MemberBookmark UserFlags, Comparison Inventory, ActionGroups CommandNames, WithContainer TriggerKey, ToDoSkill CommentTags)
		{
			FieldGetter s = new FieldGetter();
			s.ColorOutHigh = Inventory.MAKEREF;
			s.ModeImpl = Inventory.OutlookTaskUrl;
			s.ButtonDummy = Inventory.ColumnIndex;
			DecrementRole.VisitNewLine(Inventory.SpanStack, Inventory.CommitIdIndex, Inventory.TestEndMarker, Inventory.Waiters, s);
			return LeafUOct.TestNotNull(s.SatFactor, Inventory.StateInEquals);
		}
		#endregion

		#region Match
		/// <summary>
		/// Always false, so this token is never treated as equal to another one.
		/// </summary>
		internal override bool AddHorzJoin(LeafUOct Anonymous)
		{
			return false;
		}
		#endregion

		internal TOneCellValue FindOnPath()
		{
			return DecrementRole;
		}
	}

	internal class TypeSpec:SparkleRepo
	{

		#region Variables
		[Borrower]
		private readonly SeatUnassigned ThirdEvent;
		[Borrower]
		private readonly FlexCelReport ArgLocals;
		[Borrower]
		private readonly Enable SpecialOpCode;
		#endregion

		#region ForInternalUseOnly

		/// <summary>
		/// Only tokens the base parser rejects are considered. The current token must be longer
		/// than the open and close markers together and start with the open marker; then
		/// HandleSeeAlso sets ArgCount, the first ArgCount+1 characters are compiled as a tag,
		/// exactly that many characters are consumed, and a TableResult is pushed in their place.
		/// </summary>
		protected override bool SignOutAsync(char DigitsValue)
		{
			if (base.SignOutAsync(DigitsValue)) return true;			
			//custom functions trapped here.
			string FirstToken = SuperProp;

			int ArgCount = 0;
			if (FirstToken.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && FirstToken.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				DefaultImpl.HandleSeeAlso(FirstToken, ref ArgCount, true);
				TOneCellValue argArray = DefaultImpl.NameConflict(FirstToken.Substring(0, ArgCount + 1), 
					GrfStateBits, SpecialOpCode, -1, ThirdEvent, ArgLocals);

				for (int i = 0; i < ArgCount + 1; i++)
				{
					GetConstant();
				}
				NextQueueHash(new TableResult(argArray));	
				return true;
			}
			return false;
		}
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// Parses against the file's active sheet, and InCall is set to ushort.MaxValue before the
		/// report, culture and settings references are stored.
		/// </summary>
		internal TypeSpec(ExcelFile xls, string s, SeatUnassigned iss, FlexCelReport Back, Enable CultInfo): base(xls, xls.ActiveSheet, false, s, true)
		{
			InCall = ushort.MaxValue;
			ThirdEvent = iss;
			ArgLocals = Back;
			SpecialOpCode = CultInfo;
		}
		#endregion
	}

	/// <summary>
	/// Mutable carrier filled while an expression is evaluated: the value and its type, cell
	/// positions, image size, format operators and the collections that gather format entries.
	/// </summary>
	internal class FieldGetter
	{
		internal int CurveG;
		internal ImageWriter CompiledType;
		internal ImageWriter Scavenged;
		internal object SatFactor;
		internal TValueType Function;

		internal int ColorOutHigh;
		internal int PackageNumber;
		[Borrower]
		internal EventField AsyncMoveNext;
		[Borrower]
		internal AttrRegRel VarName;
		[Borrower]
		internal BaseLuisAction ToAs2Pattern;

		internal bool Metadata;
		internal bool WarningLevel;
		internal VaryByResource NextRoleIndex;

		[Borrower]
		internal MyService Forwarder;

		[Borrower]
		internal ParamModel ButtonDummy;
		internal int ContentBuilder;
		internal int Threading;
		[Borrower]
		internal ExcelFile ModeImpl;
		[Borrower]
		internal Viewport HZTerms;
		[Borrower]
		internal DifferentItem2 EofReached;
		[Borrower]
		internal DifferentItem2 CompileLock;

		internal FieldGetter()
		{
			// The constructor also nulls HZTerms, EofReached, CompileLock and ModeImpl;
			// PrepareRequest alone leaves those four untouched.
			PrepareRequest();
			HZTerms = null;
			EofReached = null;
			CompileLock = null;
			ModeImpl = null;
		}

		internal FieldGetter(ParamModel Boolean2):this()
		{
			ButtonDummy = Boolean2;
		}

		/// <summary>
		/// Clears per-evaluation results to -1, null, zero or their defaults; VarName,
		/// ToAs2Pattern, Forwarder, ButtonDummy, Metadata and the four collection and file
		/// references keep their values when an instance is reused.
		/// </summary>
		internal void PrepareRequest()
		{
			ContentBuilder = -1;
			Threading = -1;
			CurveG = -1;
			CompiledType = null;
			Scavenged = null;
			SatFactor = null;
			Function = TValueType.Comment;
			ColorOutHigh = 0;
			PackageNumber = 0;
			AsyncMoveNext = null;
			WarningLevel = false;
			NextRoleIndex = VaryByResource.MaskType;
		}

	}

	#region Atoms

	/// <summary>
	/// Base expression atom: AddTags evaluates it into a FieldGetter, and subclasses override
	/// CtorNullStore to supply their value.
	/// </summary>
	internal class Endpoint: IDisposable
	{
		internal TValueType CurrentStatus;
		internal int GcRequested;
		internal string PreActions;

		internal Endpoint(string GlobalLock, TValueType DaysExcluded, int DbPath)
		{
			PreActions = GlobalLock;
			CurrentStatus = DaysExcluded;
			GcRequested = DbPath;
		}

		/// <summary>
		/// Only with a parameter model present: records the atom's name with the value held before
		/// evaluation and returns the resulting entry, otherwise null.
		/// </summary>
		private TImageVAlign CollectMethods(FieldGetter OpenDocuments)
		{
			TImageVAlign BreakRequested = null;
			if (OpenDocuments.ButtonDummy != null)
			{
				BreakRequested = OpenDocuments.ButtonDummy.WriteTrace(PreActions, OpenDocuments.SatFactor);
				OpenDocuments.ButtonDummy.QuoteWraps2();
			}
			return BreakRequested;
		}

		/// <summary>
		/// Clears the value and stamps the atom's own type, which is all the default evaluation
		/// does.
		/// </summary>
		internal void OnLogout(FieldGetter PaddingLeft)
		{
			PaddingLeft.SatFactor = null;
			PaddingLeft.Function = CurrentStatus;
		}

		protected virtual void CtorNullStore(int StrokeColor, int NewItems, int FixedInstances, int IDoWork, FieldGetter DefaultIntent)
		{
			OnLogout(DefaultIntent);
		}

		/// <summary>
		/// The entry is created before evaluation and filled with the new value after it, so it
		/// holds both; with no parameter model only the evaluation runs.
		/// </summary>
		internal void AddTags(int Restaurants, int FoldersPath, int EmailValidator, int ResultType, FieldGetter RegisterUrl)
		{
			TImageVAlign BreakRequested = CollectMethods(RegisterUrl);

			CtorNullStore(Restaurants, FoldersPath, EmailValidator, ResultType, RegisterUrl);

			if (BreakRequested != null)
			{
				BreakRequested.Created = RegisterUrl.SatFactor;
				RegisterUrl.ButtonDummy.EchoValue();
			}
		}

		internal virtual TOneCellValue GenCode(int IsLiteral, int JustADouble, int IsEditing, int ToPath, ParamModel Member3, int MarshalInfo)
		{
			return null;
		}

		/// <summary>
		/// Evaluates GenCode with every position at zero and no parameter model; the base GenCode
		/// returns null.
		/// </summary>
		internal virtual TOneCellValue CallReset()
		{
			return GenCode(0, 0, 0, 0, null, 0);
		}

		internal virtual SeatUnassigned StructComplex()
		{
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool RotateCW)
		{
		}
	}

	#region ValuesAtoms

	/// <summary>
	/// A Constant value
	/// </summary>
	internal class AnyActionMatch: Endpoint
	{
		internal object ErrDist; //constant to return

		/// <summary>
		/// Named "Constant" with type Const and -1 as its third value.
		/// </summary>
		internal AnyActionMatch(TOneCellValue AddressType, object WindowCommands) : base("Constant", TValueType.Const, -1)
		{
			ErrDist = WindowCommands;
		}

		/// <summary>
		/// Ignores all position arguments and writes the stored constant with the Const type.
		/// </summary>
		protected override void CtorNullStore(int TokenNotFound, int UsingScopes, int NestedSource, int IsZeroInteger, FieldGetter FillText)
		{
			FillText.SatFactor = ErrDist;
			FillText.Function = CurrentStatus;
		}
	}


	internal class BrushSorter: Endpoint
	{
		internal TableOperators Outlining;

		/// <summary>
		/// Format atom of type FormatCell that carries a TableOperators to be collected during
		/// evaluation.
		/// </summary>
		internal BrushSorter(string ReadCallCount, TOneCellValue EncodedName, TableOperators ForToken): base(ReadCallCount, TValueType.FormatCell, -1)
		{
			Outlining = ForToken;
		}

		internal static BrushSorter TestFlow(string StockCount, TOneCellValue RewriteHtml, TableOperators RotateCCW)
		{
			return new BrushSorter(StockCount, RewriteHtml, RotateCCW);
		}

		/// <summary>
		/// When the carrier has a CompileLock collection, a read-only copy of the format operation
		/// is added to it; the value is then cleared as in the base class.
		/// </summary>
		protected override void CtorNullStore(int Deletejob, int IsMethodOwned, int CastTypeToken, int IsInstance, FieldGetter XrdsUrl)
		{
			if (XrdsUrl.CompileLock != null)
			{
				XrdsUrl.CompileLock.TypeForward3(Outlining);
			}
			base.CtorNullStore(Deletejob, IsMethodOwned, CastTypeToken, IsInstance, XrdsUrl);
		}
	}

	internal class SafeModeResult: Endpoint
	{
		internal EventField GoodXri;
		private readonly TOneCellValue CompletedTask;

		private SafeModeResult(string SQLite, TOneCellValue IsDoubleColon, double WriteCount, double Reverse, bool CurrentLocale, TOneCellValue HandlerType): base(SQLite,  TValueType.ImgSize, -1)
		{
			GoodXri = new EventField(WriteCount, Reverse, CurrentLocale);
			CompletedTask = HandlerType;
		}

		/// <summary>
		/// A blank or null size text sets the flag and leaves both numbers at 0. Otherwise the text
		/// is split in two: a first part that parses as an int, such as "3", sets the first number
		/// to 3, and anything else is compiled as an expression evaluated later. The second part is
		/// read with the invariant culture, so "1.5" gives 1.5 and non-numeric text throws
		/// FormatException.
		/// </summary>
		internal static SafeModeResult IsAltGr(ExcelFile FrameIndex, Enable CountryRegion,
			SeatUnassigned MessageVersion, FlexCelReport ErrorStream, TOneCellValue FooterView, 
			TRichString Runner, TRichString TopMessage)
		{
			bool IsAsync = false;
			TOneCellValue Size= null;
			double Id= 0;
			double Element=0;
			if (TopMessage == null || TopMessage.ToString().Trim().Length == 0)
			{
				IsAsync = true;
			}
			else
			{
				TRichString[] Posts = new TRichString[2];
				DefaultImpl.MergeStatus(Runner, TopMessage, Posts);

				int Pid;
				if (StatsStorage.MakePlural(Posts[0].ToString(), out Pid))
				{
					Id = Pid;
				}
				else
				{
					int UrlParam = -1;
					Size =DefaultImpl.NameConflict(DefaultImpl.TestSetAliases(FrameIndex, Posts[0], ref UrlParam), FrameIndex, CountryRegion, UrlParam, MessageVersion, ErrorStream);				
				}

				Element = Convert.ToDouble(Posts[1].ToString(), CultureInfo.InvariantCulture);
			}
			return new SafeModeResult(Runner.ToString(), FooterView, Id, Element, IsAsync, Size);
		}

		/// <summary>
		/// With an expression, a fresh EventField takes its evaluated value converted with
		/// Convert.ToInt32, which rounds 2.5 to 2, and keeps the other two fields; without one, the
		/// stored EventField is shared. The base call then clears the value and sets the ImgSize
		/// type.
		/// </summary>
		protected override void CtorNullStore(int GenericList, int AllTasks, int ValueTwo, int InputProperty, FieldGetter TheImage)
		{
			if (CompletedTask != null)
			{
				FieldGetter a = new FieldGetter();
				CompletedTask.VisitNewLine(GenericList, AllTasks, ValueTwo, InputProperty, a);
				TheImage.AsyncMoveNext = new EventField(Convert.ToInt32(a.SatFactor, CultureInfo.CurrentCulture), GoodXri.LoginLinkText, GoodXri.OtherIds);
			}
			else
			{
				TheImage.AsyncMoveNext = GoodXri;
			}
			base.CtorNullStore(GenericList, AllTasks, ValueTwo, InputProperty, TheImage);
		}
	}
	#endregion
	#endregion
}
#endregion Not Documented API
