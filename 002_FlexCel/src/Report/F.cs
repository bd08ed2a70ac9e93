/*
 * Provides report helpers that turn a cell-value expression into a rectangular range, shift it by
 * row and column offsets, and apply a named or user-defined format to it. UsersSample resolves the
 * expression through GetLineNumber, either once in its constructor or again on every
 * SetBreakpoints call, and CObjectId builds on it. CObjectId normalizes the four bounds, evaluates
 * the format name and its arguments, looks the format up through ReduceProduct.GetTimeBefore, and
 * writes it with SetCellFormat. The rest are small holders, case-insensitive dictionaries, a
 * string splitter, and a SortedList-based level map (LeafList). BazView wraps a cell value as a
 * parsed token, and SCM_ACCESS produces BazView tokens from tagged text.
 */
namespace FlexCel.Report {
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System;
	using System.Linq;
	using FlexCel.Core;
	using System.Data;
	using FlexCel.Render;

	/// <summary>
	/// Base for range-driven actions; the bounds live in the inherited start fields plus the fields
	/// below, and SetBreakpoints must be called to get offset-adjusted values.
	/// </summary>
	internal abstract class UsersSample: ObjChain1, IDisposable
	{
		/// <summary>
		/// Expression kept for resolving again on every SetBreakpoints call; stays null when the
		/// constructor already resolved it or got null, and is disposed by Dispose(true).
		/// </summary>
		[Borrower]
		protected TOneCellValue CancelMessages;
		/// <summary>
		/// End row of the resolved range; the start row and column go into the inherited
		/// AccountWrite and Synchronizer.
		/// </summary>
		protected int StaticField;
		protected int RotationsCount;
		/// <summary>
		/// Sheet index of the first address, -1 when it has no sheet or the named range is on the
		/// active sheet.
		/// </summary>
		protected int HexChars;
		/// <summary>
		/// Sheet index of the second address; it takes HexChars when the second part names no
		/// sheet.
		/// </summary>
		protected int Obsolete;
		/// <summary>
		/// Absolute flags for start row, start column, end row and end column; SetBreakpoints adds
		/// offsets only where a flag is false.
		/// </summary>
		protected bool SecondEvent;
		protected bool CompletionList;
		protected bool Waiters;
		protected bool BannerStyle;

		internal UsersSample(TOneCellValue CallCount, NativeJob VolumeInfo, int ContentPreview, int TokensList):
			base(VolumeInfo, 0, 0, ContentPreview, TokensList)  //Row & Col will always be 0, so when you read again you will get the actual cell value.
		{
			// A null expression leaves every bound at its default and CancelMessages null.
			if (CallCount != null)
			{
				// A value with exactly one item whose NetFxNotFound is FormulaError.Null is
				// resolved at once and not kept; any other value is kept and resolved later.
				if (CallCount.BusinessPhones == 1 && CallCount[0].NetFxNotFound == FormulaError.Null)
				{
					this.GetLineNumber(CallCount);
					return;
				}
				else
					CancelMessages = CallCount;
			}
		}

		/// <summary>
		/// Evaluates the expression to text and resolves it first as a named range and then as
		/// cell-address text, filling all bounds, sheet indices and absolute flags.
		/// </summary>
		protected void GetLineNumber(TOneCellValue HasNamed)
		{
			DataApi UpstreamName = new DataApi();
			UpstreamName.AttachToByte = HasNamed.AutoHideDelay;
			// Row and column arguments are one less than BasicName and WorkProfile, inside checked
			// so an int overflow throws instead of wrapping.
			checked {HasNamed.ReferenceClass(BasicName - 1, WorkProfile - 1, 0, 0, UpstreamName);}
			// Looks the name up with the active sheet as sheet argument first, and with 0 only
			// when that finds nothing.
			TXlsNamedRange LanguageData = UpstreamName.AttachToByte.GetNamedRange(CustomLanguage.GetSecondaries(UpstreamName.Visitor), -1, UpstreamName.AttachToByte.ActiveSheet);
			if (LanguageData == null)
			{
				LanguageData = UpstreamName.AttachToByte.GetNamedRange(CustomLanguage.GetSecondaries(UpstreamName.Visitor), -1, 0);
			}

			if (LanguageData != null) 
			{
				this.AccountWrite = LanguageData.Top;
				this.Synchronizer = LanguageData.Left;
				this.StaticField = LanguageData.Bottom;
				this.RotationsCount = LanguageData.Right;

				// A named range on the active sheet stores -1, the same marker used for addresses
				// without a sheet.
				if (LanguageData.SheetIndex != UpstreamName.AttachToByte.ActiveSheet)
				{
					this.HexChars = LanguageData.SheetIndex;
					this.Obsolete = LanguageData.SheetIndex;
				}
				else
				{
					this.HexChars = -1;
					this.Obsolete = -1;
				}
				// Named-range bounds count as relative, so SetBreakpoints shifts all four of them.
				this.SecondEvent = false;
				this.CompletionList = false;
				this.Waiters = false;
				this.BannerStyle = false;
				return;
			}

			// Not a name, so the text is split at the range separator into one or two cell
			// addresses.
			string [] CustomVar = CustomLanguage.GetSecondaries(UpstreamName.Visitor).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
			// Any count other than one or two parts throws ErrInvalidRef with the evaluated text.
			if (CustomVar == null || (CustomVar.Length != 2 && CustomVar.Length != 1))
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef, CustomLanguage.GetSecondaries(UpstreamName.Visitor));

			TCellAddress Editor = new TCellAddress(CustomVar[0]);
			if (Editor.Sheet == null || Editor.Sheet.Length == 0)
				this.HexChars = -1;
			else
				this.HexChars = HasNamed.AutoHideDelay.GetSheetIndex(Editor.Sheet);
			this.AccountWrite = Editor.Row;
			this.Synchronizer = Editor.Col;
			this.SecondEvent = Editor.RowAbsolute;
			this.CompletionList = Editor.ColAbsolute;

			// With a single part Editor still holds the first address, so the end equals the start
			// and a one-cell range results with the same flags.
			if (CustomVar.Length > 1)
			{
				Editor = new TCellAddress(CustomVar[1]);
			}

			// If the second part names no sheet it inherits the first part's sheet index.
			if (Editor.Sheet == null || Editor.Sheet.Length == 0)
				this.Obsolete = HexChars;
			else
				this.Obsolete = HasNamed.AutoHideDelay.GetSheetIndex(Editor.Sheet);
			this.StaticField = Editor.Row;
			this.RotationsCount = Editor.Col;
			this.Waiters = Editor.RowAbsolute;
			this.BannerStyle = Editor.ColAbsolute;
		}

		/// <summary>
		/// Returns first row, first column, last row and last column in that order of outputs
		/// (TestValue, BufferState, RefireCount, IntoIdentifier), each shifted by the Joiner
		/// offsets unless marked absolute.
		/// </summary>
		protected void SetBreakpoints(Joiner KeepFileOpen, out int TestValue, out int BufferState, out int RefireCount, out int IntoIdentifier)
		{
			// A kept expression is evaluated again here, so every call can produce a different
			// range.
			if (CancelMessages != null)
			{
				GetLineNumber(CancelMessages);
			}

			// Starts from the inherited BaseDeleteTask. Example: value 5, HasFieldRVA 2,
			// AppsReadonly 6 gives 7, and since 7 > 6 Synchronized (say 3) is also added, giving
			// 10.
			TestValue = BaseDeleteTask;
			if (!SecondEvent)
			{
				TestValue = checked(TestValue + KeepFileOpen.HasFieldRVA);
				if (TestValue > KeepFileOpen.AppsReadonly)
					TestValue = checked(TestValue + KeepFileOpen.Synchronized);
			}

			RefireCount = StaticField;
			if (!Waiters)
			{
				RefireCount = checked(RefireCount + KeepFileOpen.HasFieldRVA);
				if (RefireCount > KeepFileOpen.AppsReadonly)
					RefireCount = checked(RefireCount + KeepFileOpen.Synchronized);
			}

			// Columns use NoSuchClient, HInstance and Newobj in the same way rows use HasFieldRVA,
			// AppsReadonly and Synchronized.
			BufferState = NewEventStatus;
			if (!CompletionList)
			{
				BufferState = checked(BufferState + KeepFileOpen.NoSuchClient);
				if (BufferState > KeepFileOpen.HInstance)
					BufferState = checked(BufferState + KeepFileOpen.Newobj);
			}

			IntoIdentifier = RotationsCount;
			if (!BannerStyle)
			{
				IntoIdentifier = checked(IntoIdentifier + KeepFileOpen.NoSuchClient);
				if (IntoIdentifier > KeepFileOpen.HInstance)
					IntoIdentifier = checked(IntoIdentifier + KeepFileOpen.Newobj);
			}
		}

		/// <summary>
		/// Only the disposing path releases the kept expression; setting it to null makes a second
		/// call do nothing.
		/// </summary>
		protected virtual void Dispose(bool ModifierType)
		{
			if (ModifierType)
			{
				if (CancelMessages != null)
				{
					CancelMessages.Dispose();
				}

				this.CancelMessages = null;
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Use SupressFinalize in case a subclass
			// of this type implements a finalizer.
			GC.SuppressFinalize(this);
		}

		#endregion

	}

	//------------------------------------------------
	internal class ClusterExample
	{
		/// <summary>
		/// Entries stay in insertion order until TryHandle sorts them; the indexer reads by
		/// position and throws on an out-of-range index.
		/// </summary>
		readonly List<ObjChain1> CallQueue;

		internal ClusterExample()
		{
			CallQueue = new List<ObjChain1>();
		}

		internal void Sanity(ObjChain1 PublicBlobName)
		{
			CallQueue.Add(PublicBlobName);
		}

		internal int NewAction{get{return CallQueue.Count;}}

        internal ObjChain1 this[int DBProvider]
        {
            get{return CallQueue[DBProvider];}
        }

		/// <summary>
		/// Sorts in place with a CurvesEffect comparer; List.Sort is not stable, so entries that
		/// compare equal may swap places.
		/// </summary>
		internal void TryHandle()
		{
			CurvesEffect Filter = new CurvesEffect();
			CallQueue.Sort(Filter);
		}
	}
	//------------------------------------------------
	internal class CObjectId: UsersSample
	{
		/// <summary>
		/// Format tables used to turn the evaluated name into a CsvLayout.
		/// </summary>
		ReduceProduct CommandLog;
		/// <summary>
		/// Expression whose value is the format name.
		/// </summary>
		TOneCellValue ThisName;
		/// <summary>
		/// Argument expressions evaluated and passed to user-defined formats; may be null.
		/// </summary>
		TOneCellValue[] Int32Null;

		internal CObjectId(ReduceProduct DefaultAccents, TOneCellValue MediaBlocks, TOneCellValue IsRecurContext, TOneCellValue[] AllPlans, int IsDebuggable, int TopIntentScore): 
			base(MediaBlocks, NativeJob.ChatWrite, IsDebuggable, TopIntentScore)
		{
			CommandLog = DefaultAccents;
			ThisName = IsRecurContext;
			Int32Null = AllPlans;
		}

		/// <summary>
		/// Applies the format named by ThisName to the shifted range; the last parameter is not
		/// read here.
		/// </summary>
		internal override void ValidateFloat(ExcelFile OnOverflow, Joiner NumberOfHits, BsonBinaryType ItemIdPrompt)
		{
			int Asynchronously;
			int String;
			int NextWidth;
			int ShallowCloneTag;
			this.SetBreakpoints(NumberOfHits, out Asynchronously, out String, out NextWidth, out ShallowCloneTag);

			// Min and Max normalize a reversed range, so rows 8 and 3 become top 3 and bottom 8.
			int TestConcurrent = Math.Min(Asynchronously, NextWidth);
			int StoreLogFile = Math.Min(String, ShallowCloneTag);
			int Calc = Math.Max(Asynchronously, NextWidth);
			int IncCounter = Math.Max(String, ShallowCloneTag);

			DataApi UpstreamName = new DataApi();
			UpstreamName.AttachToByte = OnOverflow;
			checked {ThisName.ReferenceClass(BasicName - 1, WorkProfile - 1, 0, 0, UpstreamName);}
			TXlsCellRange Numerator = new TXlsCellRange(TestConcurrent, StoreLogFile, Calc, IncCounter);
			// Arguments are evaluated with the same row and column offsets as the name.
			var ManualWriteHits = checked(ReduceProduct.IsNumeric(OnOverflow, BasicName - 1, WorkProfile - 1, 0, 0, Int32Null));
			CsvLayout DisableSthread = this.CommandLog.GetTimeBefore(CustomLanguage.GetSecondaries(UpstreamName.Visitor), OnOverflow, Numerator, ManualWriteHits);
			// Without an apply mask the whole format is set through a format index; with one, the
			// format, mask and ObjectTypes flag are passed together.
			if (DisableSthread.HashCodeUpper == null)
			{
				// ParseResult is false when the layout has neither an index nor a format, and then
				// nothing is written.
				if (DisableSthread.ParseResult())
				{
					OnOverflow.SetCellFormat(TestConcurrent, StoreLogFile, Calc, IncCounter, DisableSthread.ReplyNotFound(OnOverflow));
				}
			}
			else if (DisableSthread.ParseResult())
			{
				OnOverflow.SetCellFormat(TestConcurrent, StoreLogFile, Calc, IncCounter, DisableSthread.Decrypt(OnOverflow), DisableSthread.HashCodeUpper, DisableSthread.ObjectTypes);
			}
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares ThisName, Int32Null,
		/// CancelMessages and the tables, and disposing either copy disposes those shared values.
		/// </summary>
		internal CObjectId AddBreakOrigin()
		{
			return (CObjectId)this.MemberwiseClone();
		}

		/// <summary>
		/// Sets start and end to the same cell; flags are unchanged, and a kept expression
		/// overwrites these values on the next SetBreakpoints call.
		/// </summary>
		internal void WriteEnd(int LengthInMeters, int IsRetryable)
		{
			this.AccountWrite = LengthInMeters;
			this.StaticField = LengthInMeters;
			this.Synchronizer = IsRetryable;
			this.RotationsCount = IsRetryable;
		}

		/// <summary>
		/// Wraps the two numbers in a Joiner with the other four arguments zero and passes null as
		/// the last parameter.
		/// </summary>
		internal void TestBsonString(ExcelFile OrderItem, int SchemaProvider, int DomainWildcard)
		{
			this.ValidateFloat(OrderItem, new Joiner(SchemaProvider, DomainWildcard, 0, 0, 0, 0), null);
		}

		/// <summary>
		/// Releases the name and every non-null argument expression before the base releases its
		/// own expression.
		/// </summary>
		protected override void Dispose(bool Asserted)
		{
			if (Asserted)
			{
				if (ThisName != null) ThisName.Dispose();
				ThisName = null;
				if (Int32Null != null) for (int Oldlen = 0; Oldlen < Int32Null.Length; Oldlen = checked(Oldlen + 1)) if (Int32Null[Oldlen] != null) Int32Null[Oldlen].Dispose();
				Int32Null = null;
			}
			base.Dispose(Asserted);
		}
	}
	//------------------------------------------------
	internal class MediaRange
	{
		/// <summary>
		/// Backing field for ResourceLoader, never negative once set through the property.
		/// </summary>
		double Position1;
		double UpperBounds;
		bool SpeedOrders;
		internal MediaRange(double ValidationData, double CodeValue1, bool Attendees)
		{
			this.ResourceLoader = ValidationData;
			this.QueryOperators = CodeValue1;
			this.JsonConvert = Attendees;
		}

		/// <summary>
		/// Negative values are clamped to 0, so -2.5 is stored as 0; the constructor sets the value
		/// through this property and gets the same clamp.
		/// </summary>
		public double ResourceLoader
		{
			get{return Position1;}
			set
			{
				if (value < 0)
				{
					Position1 = 0;
					return;
				}
				Position1 = value;
			}
		}

		/// <summary>
		/// No clamp here, unlike ResourceLoader.
		/// </summary>
		public double QueryOperators
		{
			get{return UpperBounds;}
			set{UpperBounds = value;}
		}

		public bool JsonConvert
		{
			get{return SpeedOrders;}
			set{SpeedOrders = value;}
		}
	}
	//------------------------------------------------
	internal class DotClass
	{
		internal JobStoreCMT MetaField;
		internal LocalTemporary EventBus;
		internal TOneCellValue IdDictionary;
		internal TOneCellValue ReturnToArgs;

		internal DotClass(JobStoreCMT AcceptTypes, LocalTemporary IsReplicaSet, TOneCellValue ExplicitWidth, TOneCellValue CanPage)
		{
			MetaField = AcceptTypes;
			EventBus = IsReplicaSet;
			IdDictionary = ExplicitWidth;
			ReturnToArgs = CanPage;
		}

		/// <summary>
		/// Delegates to FindCommand.AsReadFile, so a null value gives 0.
		/// </summary>
		internal static double GetFile(ExcelFile Instagram, TOneCellValue SelectedThread)
		{
			return FindCommand.AsReadFile(Instagram, SelectedThread);
		}
	}
	//------------------------------------------------
	internal class FindCommand
	{
		internal VectorParent Applied;
		internal VectorParent Unidentified;
		internal TOneCellValue DelayInMs;
		internal TOneCellValue VNodeEndPoint;

		internal FindCommand(VectorParent Succeeded, VectorParent UsingScope, TOneCellValue DesiredValue, TOneCellValue EndpointFilter)
		{
			Applied = Succeeded;
			Unidentified = UsingScope;
			DelayInMs = DesiredValue;
			VNodeEndPoint = EndpointFilter;
		}

		/// <summary>
		/// Evaluates the value at offsets 0,0,0,0 and converts the result to double with the
		/// current culture, so text numbers must use that culture's decimal separator; text that
		/// cannot be converted throws.
		/// </summary>
		internal static double AsReadFile(ExcelFile RefNum, TOneCellValue FirstChild)
		{
			// A missing expression gives 0 without evaluating anything.
			if (FirstChild == null) return 0;
			DataApi UpstreamName = new DataApi();
			UpstreamName.AttachToByte = RefNum;
			FirstChild.ReferenceClass(0, 0, 0, 0, UpstreamName);
			return Convert.ToDouble(UpstreamName.Visitor, CultureInfo.CurrentCulture);
		}
	}

	//------------------------------------------------
	internal class TypeIcon
	{
		internal string[] Importer;
		internal object QuickEdit;
		internal bool AddMethod;

		public TypeIcon(string[] SqlDbType, object LibraryVersion)
		{
			Importer = SqlDbType;
			QuickEdit = LibraryVersion;
			AddMethod = false;
		}

		public TypeIcon(string[] Cached, object TableEndpoint, bool ReadTimeout)
		{
			Importer = Cached;
			QuickEdit = TableEndpoint;
			AddMethod = ReadTimeout;
		}

		/// <summary>
		/// Returns a copy with AddMethod true that shares the same array and object instance.
		/// </summary>
		internal TypeIcon StartManually()
		{
			return new TypeIcon(Importer, QuickEdit, true);
		}
	}
	//------------------------------------------------
	internal static class StringSeq
	{
		/// <summary>
		/// Splits text at each ordinal occurrence of the separator string. Example: "a,,b" with ","
		/// gives "a", "", "b"; ",a" gives "", "a"; a trailing separator adds no empty last piece,
		/// so "a," gives only "a".
		/// </summary>
		internal static string[] UnsetPrimary(string AnyChar, string SeatInfo)
		{
			// Null text or a null or empty separator returns BadJob2.TestUseSsl<string>() instead
			// of splitting.
			if (AnyChar == null || SeatInfo == null || SeatInfo.Length == 0)
			{
				return BadJob2.TestUseSsl<string>();
			}

			var FPOffset = new List<string>();
			int SocketManager = 0;

			// A do loop so empty text still yields one empty piece: IndexOf fails, the end becomes
			// 0 and "" is added.
			do
			{
				int ByteStreamSS = AnyChar.IndexOf(SeatInfo, SocketManager, StringComparison.Ordinal);
				// No further match takes the rest of the text as the last piece.
				if (ByteStreamSS < 0) ByteStreamSS = AnyChar.Length;

				FPOffset.Add(AnyChar.Substring(SocketManager, checked(ByteStreamSS - SocketManager)));
				SocketManager = checked(ByteStreamSS + SeatInfo.Length);
			} while (SocketManager < AnyChar.Length);

			return FPOffset.ToArray();
		}
    }


	//------------------------------------------------
	internal struct LongOps
	{
		internal int Numerator;
		internal TExcelObjectList LabelPoint;

	    /// <summary>
	    /// Only this constructor creates the list; default(LongOps) leaves LabelPoint null.
	    /// </summary>
	    internal LongOps(int Contacts)
		{
			Numerator = 0;
			LabelPoint = new TExcelObjectList(true);
		}

		/// <summary>
		/// Passes the current Numerator to the list's WriteComment and returns its result.
		/// </summary>
		internal long[] FixWhitespace()
		{
			return LabelPoint.WriteComment(Numerator);
		}
	}
	//------------------------------------------------
	internal class ImageMetadata
	{
		internal TheConstructor NoAction;
		internal double MinusAssign;
		internal int ClipFillType;
		internal bool AnyCPU;
		internal TAutofitMerged LogFinal;

		/// <summary>
		/// ClipFillType is left at 0 and only the four listed fields get values.
		/// </summary>
		internal ImageMetadata()
		{
			NoAction = TheConstructor.BiPowersOfTen;
			MinusAssign = 1;
			AnyCPU = true;
			LogFinal = TAutofitMerged.OnLastCell;
		}
	}
	//------------------------------------------------
	internal class LeafShort
	{
		internal int Priority;
		internal int Bindings;
		internal int Handler1Mock;

		internal LeafShort(int IsFire, int AllNodes, int ArrayOfArrays)
		{
			Priority = IsFire;
			Bindings = AllNodes;
			Handler1Mock = ArrayOfArrays;
		}
	}
	//------------------------------------------------
	internal class LabelSym32
	{
		internal int HostBrowser;
		internal int EnumeratorCtor;
		internal ImageMetadata Dictionary;

		internal LabelSym32()
		{
			// Both indices start at -1 instead of 0.
			HostBrowser = -1;
			EnumeratorCtor = -1;
			Dictionary = new ImageMetadata();
		}
	}
	//------------------------------------------------
	internal class CsvLayout
	{
		/// <summary>
		/// Format index in the workbook, -1 when only a TFlxFormat is known.
		/// </summary>
		internal int AllowableChars;
		internal TFlxFormat RoomTypeName;
		internal TFlxApplyFormat HashCodeUpper;
		internal bool ObjectTypes;
		internal bool IntResult;

		/// <summary>
		/// Index-based layout; the TFlxFormat is fetched later by Decrypt.
		/// </summary>
		internal CsvLayout(int EraseSelection, TFlxApplyFormat Tasklist, bool AcceptLanguage)
		{
			AllowableChars = EraseSelection;
			RoomTypeName = null;
			HashCodeUpper = Tasklist;
			ObjectTypes = AcceptLanguage;
			IntResult = false;
		}

		/// <summary>
		/// Format-based layout; the index is computed later by ReplyNotFound.
		/// </summary>
		internal CsvLayout(TFlxFormat NotLike, TFlxApplyFormat SenderName, bool ReturnToken, bool IsLarge)
		{
			AllowableChars = -1;
			RoomTypeName = NotLike;
			HashCodeUpper = SenderName;
			ObjectTypes = ReturnToken;
			IntResult = IsLarge;
		}

		/// <summary>
		/// Adds the format to the file on first use and caches the index; later calls return the
		/// cached index even when a different file is passed.
		/// </summary>
		internal int ReplyNotFound(ExcelFile DigitsValue)
		{
			if (AllowableChars < 0)
			{
				AllowableChars = DigitsValue.AddFormat(RoomTypeName);
			}

			return AllowableChars;
		}

		/// <summary>
		/// Fetches the format by index on first use and caches it in the same way.
		/// </summary>
		internal TFlxFormat Decrypt(ExcelFile NickNames)
		{
			if (RoomTypeName == null)
			{
				RoomTypeName = NickNames.GetFormat(AllowableChars);
			}
			return RoomTypeName;
		}

		/// <summary>
		/// True when either the format or a non-negative index is available.
		/// </summary>
		internal bool ParseResult()
		{
			return RoomTypeName != null || AllowableChars >= 0;
		}
	}
	//------------------------------------------------
	internal sealed class BookingPlace: Dictionary<string, CsvLayout>
	{
        /// <summary>
        /// Keys are compared with OrdinalIgnoreCase, so names differing only in case collide.
        /// </summary>
        public BookingPlace(): base(StringComparer.OrdinalIgnoreCase)
        {
        }

		/// <summary>
		/// Throws ErrInvalidFormat with the name when it is not present.
		/// </summary>
		public CsvLayout AlertAll(string AsBsonNull)
		{
			CsvLayout GetData;
			if (!TryGetValue(AsBsonNull, out GetData)) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, AsBsonNull);
			return GetData;
		}
	}
	//------------------------------------------------
	internal sealed class LeafReal80: Dictionary<string, TFlexCelUserFormat>
	{
        public LeafReal80(): base(StringComparer.OrdinalIgnoreCase)
        {
        }

    }
	//------------------------------------------------
	internal struct ReduceProduct
	{
		public BookingPlace FStatement;
		public LeafReal80 PostTitleBox;

		public ReduceProduct(BookingPlace DoubleNull, LeafReal80 Underscores)
		{
			FStatement = DoubleNull;
			PostTitleBox = Underscores;
		}

		/// <summary>
		/// True if either table holds the name; null tables count as empty.
		/// </summary>
		internal bool TestLogicalNot(string SaveAll)
		{
			if (FStatement != null && FStatement.ContainsKey(SaveAll)) return true;
			if (PostTitleBox != null && PostTitleBox.ContainsKey(SaveAll)) return true;
			return false;
		}

		/// <summary>
		/// Fixed formats win over user formats with the same name; a user format is evaluated each
		/// time with the file, range and argument values.
		/// </summary>
		internal CsvLayout GetTimeBefore(string Conversation, ExcelFile CompareToValue, TXlsCellRange CorArrayValue, object[] DefaultFlags)
		{
			CsvLayout AsSent;
			if (FStatement != null && FStatement.TryGetValue(Conversation, out AsSent)) return AsSent;

			TFlexCelUserFormat Option_inference;
			if (PostTitleBox != null && PostTitleBox.TryGetValue(Conversation, out Option_inference))
			{
				// A user-format entry whose value is null throws ErrUndefinedUserFormat.
				if (Option_inference == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, Conversation);
				var ShowHidden = Option_inference.Evaluate(CompareToValue, CorArrayValue, DefaultFlags);

				// The new layout carries no index, so ReplyNotFound adds the format to the file
				// for each layout built here.
				return new CsvLayout(
					ShowHidden.Format, 
					ShowHidden.Apply, 
					ShowHidden.ExternalBorders,
					false);
            }

			// An unknown name throws only when the fixed-format table exists; otherwise the caller
			// gets null.
			if (FStatement != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Conversation);
			return null;
		}

		/// <summary>
		/// Evaluates each argument expression at the given offsets with a fresh DataApi and returns
		/// the values in the same order.
		/// </summary>
		internal static object[] IsNumeric(ExcelFile IsProcessed, int ReadOnlyProxy, int BookPrice, int MsDateLocal, int AsBsonMinKey, TOneCellValue[] CountryRegion)
		{
			// A null argument list returns BadJob2.TestUseSsl<object>() instead of a new array.
			if (CountryRegion == null) return BadJob2.TestUseSsl<object>();

			object[] Witnesses = new object[CountryRegion.Length];
			for (int Compression = 0; Compression < CountryRegion.Length; Compression = checked(Compression + 1))
			{
				DataApi UpstreamName = new DataApi();
				UpstreamName.AttachToByte = IsProcessed;
				CountryRegion[Compression].ReferenceClass(ReadOnlyProxy, BookPrice, MsDateLocal, AsBsonMinKey, UpstreamName);
                Witnesses[Compression] = UpstreamName.Visitor;
			}

			return Witnesses;
		}
	}
	//------------------------------------------------
	internal sealed class SymbolicValue: Dictionary<string, object>
	{
        public SymbolicValue(): base(StringComparer.OrdinalIgnoreCase)
        {
        }

    }
	//------------------------------------------------
	internal sealed class EventProps: Dictionary<string, TOneCellValue>
	{
        public EventProps(): base(StringComparer.OrdinalIgnoreCase)
        {
        }

    }
	//------------------------------------------------
	internal sealed class CharSerializer: Dictionary<string, TFlexCelUserFunction>
	{
        public CharSerializer(): base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
	//------------------------------------------------
	internal sealed class LayersPad: Dictionary<string, TypeIcon>
	{
        public LayersPad(): base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
	//------------------------------------------------
	internal class NonceDataTable
	{
		internal int RecoveryMode;
		internal EventProps DivInteger;

		internal NonceDataTable(int AdoOptions, EventProps RemovedItems)
		{
			RecoveryMode = AdoOptions;
			// The same dictionary instance is kept, so changes made through either reference are
			// seen through both.
			DivInteger = RemovedItems; //not cloned.
		}
	}
	//------------------------------------------------
	internal class DetailDto
	{
		internal IDbDataAdapter MatcherCache;
        internal IDbCommand Array0;
		internal CultureInfo ResourceUrlBox;
		internal bool TableCalendars;

		/// <summary>
		/// Adapter-based entry; Array0 stays null.
		/// </summary>
		internal DetailDto(IDbDataAdapter CheckpointData, CultureInfo LinesRenderer, bool CssRule)
		{
			MatcherCache = CheckpointData;
			ResourceUrlBox = LinesRenderer;
			TableCalendars = CssRule;
		}

		/// <summary>
		/// Command-based entry; MatcherCache stays null.
		/// </summary>
		internal DetailDto(IDbCommand IsAutoInc, CultureInfo Int32Value, bool LineContent)
		{
			Array0 = IsAutoInc;
			ResourceUrlBox = Int32Value;
			TableCalendars = LineContent;
		}
	}
	//------------------------------------------------
	internal class SessionMock: IEnumerable<string>
	{
		readonly Dictionary<string, DetailDto> UpdateLock;

		internal SessionMock()
		{
			UpdateLock = new Dictionary<string, DetailDto>(StringComparer.OrdinalIgnoreCase);
		}

		internal void ResizeItem()
		{
			UpdateLock.Clear();
		}

		/// <summary>
		/// Overwrites an existing entry with the same name, compared without case.
		/// </summary>
		internal void CreateChannel(string Clippy, DetailDto Subtract)
		{
			UpdateLock[Clippy] = Subtract;
		}

		/// <summary>
		/// Returns null for an unknown name instead of throwing, unlike BinderWrapper.
		/// </summary>
		internal DetailDto this[string MemberContext]
		{
			get
			{
				DetailDto Http2Push = null;
				if (UpdateLock.TryGetValue(MemberContext, out Http2Push)) return Http2Push;
				return null;
			}
		}

		internal int Clients{get{return UpdateLock.Count;}}

        #region IEnumerable<string> Members

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return UpdateLock.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return UpdateLock.Keys.GetEnumerator();
		}

		#endregion
	}
	//------------------------------------------------
	internal class BinderWrapper: IEnumerable<string>
	{
        readonly Dictionary<string, IDbDataParameter> GenericRead;

		internal BinderWrapper()
		{
			GenericRead = new Dictionary<string, IDbDataParameter>(StringComparer.OrdinalIgnoreCase);
		}

		internal void TestWhere()
		{
			GenericRead.Clear();
		}

		internal void InitHash(string AsLocalTime, IDbDataParameter Allocation)
		{
			GenericRead[AsLocalTime] = Allocation;
		}

		/// <summary>
		/// Throws ErrSqlParameterNotFound for an unknown name.
		/// </summary>
		internal IDbDataParameter this[string Int64Property]
		{
			get
			{
				IDbDataParameter GetData;
				if (!GenericRead.TryGetValue(Int64Property, out GetData)) FlxMessages.ThrowException(FlxErr.ErrSqlParameterNotFound, Int64Property);
				return GetData;
			}
		}

		internal int MaxRecursions{get{return GenericRead.Count;}}

        #region IEnumerable<string> Members

        public IEnumerator<string> GetEnumerator()
		{
			return GenericRead.Keys.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GenericRead.Keys.GetEnumerator();
		}

		#endregion
	}
	//------------------------------------------------
	internal class LeafList
	{
		/// <summary>
		/// Maps a position to a level; each key's value holds from that key up to the next key.
		/// </summary>
		readonly SortedList<int, int> Chain2;

		/// <summary>
		/// Starts with one key at the given position with level 0.
		/// </summary>
		public LeafList(int CurrentPath)
		{
			Chain2 = new SortedList<int, int>();
			Chain2.Add(CurrentPath, 0);
		}

		/// <summary>
		/// Adds the level change to every key from ServerHi through PreviousChar, first adding keys
		/// at both ends when they are missing so the level after the end stays unchanged. A change
		/// of 0 does nothing.
		/// </summary>
		public void IsArray(int ServerHi, int PreviousChar, int WindowIsOpen)
		{
			if (WindowIsOpen == 0) return;

			int ParseParameter;
			int ContactLevel;

			//AddRow the start and end nodes with the minimum value if they don't exist.
			if (!Chain2.ContainsKey(checked(PreviousChar+1)))
			{
				// The new key after the end copies the level of the key before it, which closes
				// the range. Example: from {0:0}, IsArray(2,5,3) adds 6:0 here.
				Chain2.Add(checked(PreviousChar+1), 0);
				ContactLevel = Chain2.IndexOfKey(checked(PreviousChar+1));
				if (ContactLevel > 0) {checked{Chain2[PreviousChar+1] = Chain2.Values[ContactLevel-1];}}
			}

			ParseParameter = 0;
			// A missing start key also copies the level before it; the example then gains 2:0.
			if (!Chain2.TryGetValue(ServerHi, out ParseParameter))
			{
				Chain2[ServerHi] = 0;
				ContactLevel = Chain2.IndexOfKey(ServerHi);
				if (ContactLevel > 0) {Chain2[ServerHi] = Chain2.Values[checked(ContactLevel-1)];}
			}

			//Add the new levels.
			Chain2[ServerHi] = checked(Chain2[ServerHi] + WindowIsOpen);
			for (int MergeProp = checked(Chain2.IndexOfKey(ServerHi) + 1); MergeProp < Chain2.Count; MergeProp = checked(MergeProp + 1))
			{
				if (Chain2.Keys[MergeProp] > PreviousChar) break;
				Chain2[Chain2.Keys[MergeProp]] = checked(Chain2[Chain2.Keys[MergeProp]] + WindowIsOpen);
			}
		}


		/// <summary>
		/// Returns the largest value among keys not above MarkerType, or 0 when the map is empty or
		/// its first key is larger. Example: for {0:0, 2:3, 4:4, 6:1} and 7 the result is 4, not
		/// the 1 stored at key 6.
		/// </summary>
		public int IsUTF8(int MarkerType)
		{
			if (Chain2.Count == 0) return 0;
			if (Chain2.Keys[0] > MarkerType) return 0;

			int ImplementationTypeInferring = Chain2.Values[0];
			for (int Upper = 1; Upper < Chain2.Count; Upper = checked(Upper + 1))
			{
				if (Chain2.Values[Upper] > ImplementationTypeInferring && Chain2.Keys[Upper] <= MarkerType) ImplementationTypeInferring = Chain2.Values[Upper];
			}

			return ImplementationTypeInferring;
		}

		public int NotOutputJson3(int JustAInt32)
		{
			return Chain2.Keys[JustAInt32];
		}

        public int RunRedo(int NavigateBack)
        {
            return Chain2.Values[NavigateBack];
        }

        public int SpaRoom8{get{return Chain2.Count;}}
    }

	/// <summary>
	/// Token that evaluates a wrapped cell value when the formula runs.
	/// </summary>
	internal class BazView: TParsedToken
	{
	    private readonly TOneCellValue RawImports;

        internal BazView(TOneCellValue NancyEngine):
            base(0)
		{
            RawImports = NancyEngine;
		}

		internal override LoggerCacheKey DummyProp{get{return (LoggerCacheKey)255;}}
		/// <summary>
		/// Evaluates the wrapped value with the sheet, offsets and context taken from
		/// WarningAssert, then passes the result with ExtraLow to BuildRoute.
		/// </summary>
		internal override object ReadUInt16(CommandScript AsByteArray, LeafMethodList WarningAssert, DataReportBase PrivateSetter, PintaCore IsNonVariant, Manifest CtorParams)
		{
			DataApi UpstreamName = new DataApi();
			UpstreamName.IsPersistent = WarningAssert.DataReplay;
			UpstreamName.AttachToByte = WarningAssert.Executors;
			UpstreamName.PackManager = WarningAssert.UsedNamespaces;
			this.RawImports.ReferenceClass(WarningAssert.Disconnected, WarningAssert.ProxyDefault, WarningAssert.TenantTypeName, WarningAssert.CallConvMask, UpstreamName);
			return BuildRoute(UpstreamName.Visitor, WarningAssert.ExtraLow);
		}

		/// <summary>
		/// Returns false for every argument.
		/// </summary>
		internal override bool TimeEncode(TParsedToken PurgingStore)
		{
			return false;
		}

		#region Ranges

		/// <summary>
		/// Evaluates through Extends; a TCellAddress result becomes a reference on its named sheet,
		/// or on the active sheet when the sheet is empty, and any other result gives #N/A.
		/// </summary>
		internal override object QuotedString(CommandScript IsEmptyTag, LeafMethodList Values4, PintaCore HasFixedSize, Manifest DataType)
		{
			DataApi UpstreamName = new DataApi();
			UpstreamName.IsPersistent = Values4.DataReplay;
			UpstreamName.AttachToByte = Values4.Executors;
			UpstreamName.PackManager = Values4.UsedNamespaces;
			this.RawImports.Extends(Values4.Disconnected, Values4.ProxyDefault, Values4.TenantTypeName, Values4.CallConvMask, UpstreamName);
			TCellAddress Editor = UpstreamName.Visitor as TCellAddress;
			if (Editor != null)
			{
				int AddHardBreak = string.IsNullOrEmpty(Editor.Sheet) ? Values4.Executors.ActiveSheet : Values4.Executors.GetSheetIndex(Editor.Sheet);
				return new ResolveResult(Values4.Executors, AddHardBreak, Editor.Row, Editor.Col);
			}

			return TFlxFormulaErrorValue.ErrNA;
		}

		#endregion

        internal TOneCellValue SeqReturnsASeq()
        {
            return this.RawImports;
        }
	}
	//------------------------------------------------
	internal class SCM_ACCESS : ETagDto
	{
		[Borrower]
		readonly BsonBinaryType GoChain;
		[Borrower]
		readonly FlexCelReport Expected;
		[Borrower]
		readonly NonceDataTable Rvtype;
		
		internal SCM_ACCESS(ExcelFile DebugMessages, string SetOnly, BsonBinaryType TheGuid1, FlexCelReport IsFreeOfCharge, NonceDataTable ExpectedType)
			: base(DebugMessages, DebugMessages.ActiveSheet, false, SetOnly, true)
		{
			// Locale is given a fixed value right after the base constructor has run.
			this.Locale = 65535;
			this.GoChain = TheGuid1;
			this.Expected = IsFreeOfCharge;
			this.Rvtype = ExpectedType;
		}

		/// <summary>
		/// When the base parser does not handle the character, tries to read a tagged expression at
		/// the start of the pending text and push it as one BazView token.
		/// </summary>
		protected override bool EndDelete(char ByExpressions)
		{
			if (base.EndDelete(ByExpressions)) return true;

			string NodeClass = this.Statements;
			int Valuestring = 0;
			if (NodeClass.Length > checked(ReportTag.StrOpen.Length + ReportTag.StrClose.Length) && NodeClass.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal)) //pre-test. Don't enter if the script is obviously invalid.
			{
				// Sets Valuestring to an end index in the text; the expression spans indices 0
				// through Valuestring.
				ClassMapBase.GetMessageById(NodeClass, ref Valuestring, true);
				TOneCellValue ValueDataType = ClassMapBase.SafelyDispose(NodeClass.Substring(0, checked(Valuestring + 1)), Handles, Rvtype, -1, GoChain, Expected);
				// Calls DeleteFold1 once per character of that substring, for example 10 times
				// when Valuestring is 9.
				for (int Compression = 0; Compression < checked(Valuestring + 1); Compression = checked(Compression + 1)) DeleteFold1();
				base.TestVarType(new BazView(ValueDataType));
				return true;
			}
			return false;
		}

	}
}
