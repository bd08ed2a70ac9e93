/*
 * Defines report tag objects that fill a result holder (ByteConstant) in WriteCommit, plus a
 * parser subclass that replaces tags embedded in text with their values. Static factory methods
 * split a tag's raw argument text with InsertedNode helpers, compile sub-expressions with
 * HasCondition or into Topics, check literal arguments, and pass the results to constructors. At
 * write time most overrides set fields on the holder and call PdbSource.WriteCommit. The constant,
 * message and aggregate tags set StartValue and JustAInt32 themselves instead. The aggregate tags
 * read rows of a table reached through a StubBehavior, filtering and evaluating expressions per
 * row.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Data.Common;
using FlexCel.Core;

#pragma warning disable 219, 162
namespace FlexCel.Report
{
	#region Writer Classes

	#region Expressions
	/// <summary>
	/// Parser over a cell's text. When it reaches a report tag, it evaluates the tag and pushes the
	/// value in the tag's place. The StubBehavior, FlexCelReport and RequestTrace given here are
	/// the context used to evaluate every embedded tag.
	/// </summary>
	internal class SaveAssembly:TypeConvertKey
	{
		StubBehavior TheEncoders;
		FlexCelReport ListParent;
		RequestTrace Accelerometer;

		internal SaveAssembly(ExcelFile Myxls, string MyPath, StubBehavior TheData, FlexCelReport LongDataTable, RequestTrace RecordInfo):base(Myxls, Myxls.ActiveSheet, false, MyPath, true)
		{
			Processes = 0xFFFF;
			TheEncoders = TheData;
			ListParent = LongDataTable;
			this.Accelerometer = RecordInfo;
		}

		//<summary>
		//Returns true if HandleIt has handled the char corectly. This is used in subclasses.
		//If a char is not handled by any way, we try to read the tag. </summary>
		protected override bool Handles(char Text)
		{
			// The state is saved before ParseCode reads ahead. Text that turns out not to be a tag
			// is then handed to MultipleTags with that saved state.
			if (base.Handles(Text)) return true;
			int SavedState = this.SetupRequired;
			this.ParseCode();
			string CurStr = this.TabStrip;
			int WhiteSpace = 0;
			// The text must be longer than the open and close markers together, so a bare pair of
			// markers is not read as a tag.
			if (CurStr.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length
				&& CurStr.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				// ParseTypeName leaves WhiteSpace at the tag's last character, so the tag is the
				// first WhiteSpace+1 characters. The loop below consumes exactly that many before
				// the value is pushed.
				InsertedNode.ParseTypeName(CurStr, ref WhiteSpace, true);
				TOneCellValue TheResults = InsertedNode.HasCondition(CurStr.Substring(0, WhiteSpace + 1), this.Commiting, this.Accelerometer, -1, this.TheEncoders, this.ListParent);
				for (int i = 0; i < WhiteSpace + 1; i++) this.ChunkedSend();
				JTokenReader(new FlexCel.Core.QueryArguments(TheResults));
				return true;
			}
			else MultipleTags(SavedState);
			return false;
		}

	}
	#endregion

	#region Aggregate 2007.12.19
	/// <summary>
	/// Tag with a fixed value. The object given at construction is written unchanged, together with
	/// this tag's LineKey, without calling the base write.
	/// </summary>
	internal class XshdElement: PdbSource
	{
		internal object TotalLength;
		
		internal XshdElement(TOneCellValue TheTotal, object TheNum):
			base("Constant", TValueType.Const, -1)
		{
			this.TotalLength = TheNum;
		}

		protected override void WriteCommit(int TestField, int DefaultListMode, int TupleToRemove, int DyntestRef, ByteConstant RecReader)
		{
			RecReader.StartValue = this.TotalLength;
			RecReader.JustAInt32 = this.LineKey;
		}
	}
	#endregion

	#region IIf
	/// <summary>
	/// Tag that carries the three values of a MsgMessage. The first is a number that may instead
	/// come from an expression evaluated at each write, the second is a number, and the third is a
	/// flag set when no arguments were given.
	/// </summary>
	internal class SanityCheck: PdbSource
	{
		internal MsgMessage VisualColors;
		private TOneCellValue CurrentStream;

		private SanityCheck(string Nom, TOneCellValue Acc1, double Acc2, double Max, bool IsEmpty, TOneCellValue Dissolve):
			base(Nom, TValueType.ImgSize, -1)
		{
			VisualColors = new MsgMessage(Acc2, Max, IsEmpty);
			this.CurrentStream = Dissolve;
		}

		internal static SanityCheck PublishByType(ExcelFile SubjectName, RequestTrace GetKeyPath, StubBehavior FormulaFirst, FlexCelReport EnumBaseType, TOneCellValue ToCompile,
			TRichString FromBinary, TRichString PushDown)
		{
			bool IsEmpty = false;
			TOneCellValue SpinToWin = null;
			double DailyAmounts = 0;
			double MonthlyAmounts = 0;

			// With missing or blank argument text, both numbers stay 0 and only IsEmpty is set.
			if (PushDown == null || PushDown.ToString().Trim().Length == 0)
				IsEmpty = true;
			else
			{
				TRichString[] Data = new TRichString[2];
				InsertedNode.OnToolRemoved(FromBinary, PushDown, Data);
				int FloatValue;
				// A first argument that reads as an integer is kept as a constant, so "12" is
				// stored as 12.0. Any other text is compiled into SpinToWin and evaluated at each
				// write.
				if (PatternMatcher.AppendDigit(Data[0].ToString(), out FloatValue)) DailyAmounts = FloatValue;
				else
				{
					int PropertiesArgsNumber = -1;
					SpinToWin = InsertedNode.HasCondition(InsertedNode.TypeForward2(SubjectName, Data[0], ref PropertiesArgsNumber), SubjectName, GetKeyPath, PropertiesArgsNumber, FormulaFirst, EnumBaseType);
				}
				// The second argument uses the invariant culture, so its decimal separator does not
				// depend on the machine settings.
				MonthlyAmounts = Convert.ToDouble(Data[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}

			return new SanityCheck(FromBinary.ToString(), ToCompile, DailyAmounts, MonthlyAmounts, IsEmpty, SpinToWin);
		}
		
		protected override void WriteCommit(int DefaultKey, int TestKeyDown, int DemandPriority, int ChildAddress, ByteConstant OrderFullName)
		{
			if (this.CurrentStream != null)
			{
				// The expression writes into a separate holder, leaving the caller's holder
				// untouched. Its result is converted to an integer with the current culture and
				// replaces only the first value; the second number and the flag come from
				// construction.
				ByteConstant IsMain = new ByteConstant();
				this.CurrentStream.PopLast(DefaultKey, TestKeyDown, DemandPriority, ChildAddress, IsMain);
				OrderFullName.ResourceMan = new MsgMessage(Convert.ToInt32(IsMain.StartValue, System.Globalization.CultureInfo.CurrentCulture), this.VisualColors.ClrType, this.VisualColors.CanRemove);
			}
			else OrderFullName.ResourceMan = this.VisualColors;
			base.WriteCommit(DefaultKey, TestKeyDown, DemandPriority, ChildAddress, OrderFullName);
		}
	}
	#endregion

	#region Image
	/// <summary>
	/// Tag that places an image. It stores vertical and horizontal alignment and optional width and
	/// height expressions in an Accent, which WriteCommit attaches to the holder.
	/// </summary>
	internal class Source:PdbSource
	{
		internal FlexCel.Core.Accent Keyword;

		private Source(string Nom, TOneCellValue Value, PdbSlot DataRead, FlowBranching LifeRating, TOneCellValue Width, TOneCellValue Height):
			base(Nom, TValueType.ImgPos, -1)
		{
			this.Keyword = new FlexCel.Core.Accent(DataRead, LifeRating, Width, Height);
		}

		internal static Source InsertScanbeam(ExcelFile Resource, RequestTrace Cascaded, StubBehavior TheContext, FlexCelReport Result,
			TOneCellValue Binding, TRichString TheGuid, TRichString Parent)
		{
			PdbSlot VarGet = PdbSlot.WriteCount;
			FlowBranching MemberType = FlowBranching.StreamLock;
			TOneCellValue Width = null;
			TOneCellValue Height = null;

			TRichString[] Data = new TRichString[4];
			// Up to four arguments are read. Any missing one stays null and keeps the default set
			// above.
			InsertedNode.GetObject(Parent, TheGuid, Data, true);

			if (Data[0] != null) VarGet = ToSteps(Data[0].ToString());
			if (Data[1] != null) MemberType = TestCNoId(Data[1].ToString());

			int PropertiesArgsNumber = -1;
			// Width and Height each get their own counter starting at -1, so the count found while
			// parsing one does not carry into the other.
			if (Data[2] != null) Width = InsertedNode.HasCondition(InsertedNode.TypeForward2(Resource, Data[2], ref PropertiesArgsNumber), Resource, Cascaded, PropertiesArgsNumber, TheContext, Result);

			int GetteArgsNumber = -1;
			if (Data[3] != null) Height = InsertedNode.HasCondition(InsertedNode.TypeForward2(Resource, Data[3], ref GetteArgsNumber), Resource, Cascaded, GetteArgsNumber, TheContext, Result);

			return new Source(Parent.ToString(), Binding, VarGet, MemberType, Width, Height);
		}

		private static PdbSlot ToSteps(string UriElements)
		{
			// Blank text gives the default. Otherwise the text must equal StrAlignTop,
			// StrAlignCenter or StrAlignBottom, compared ignoring case but not surrounding spaces,
			// or ErrInvalidImgPosParameter is thrown naming all three choices.
			if (UriElements == null || UriElements.Trim().Length == 0) return PdbSlot.WriteCount;
			if (string.Equals(UriElements, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase)) return PdbSlot.Strong;
			if (string.Equals(UriElements, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return PdbSlot.ColumnJobName;
			if (string.Equals(UriElements, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase)) return PdbSlot.RootUsingScope;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, UriElements, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);return PdbSlot.WriteCount;
		}

		private static FlowBranching TestCNoId(string MarkMap)
		{
			// Follows the same rule as ToSteps, with StrAlignLeft, StrAlignCenter and
			// StrAlignRight and the same error code.
			if (MarkMap == null || MarkMap.Trim().Length == 0) return FlowBranching.StreamLock;
			if (string.Equals(MarkMap, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase)) return FlowBranching.IsCachePublic;
			if (string.Equals(MarkMap, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase)) return FlowBranching.Assemblies;
			if (string.Equals(MarkMap, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase)) return FlowBranching.Dispatcher;
			FlxMessages.ThrowException(FlxErr.ErrInvalidImgPosParameter, MarkMap, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);return FlowBranching.StreamLock;
		}

		protected override void WriteCommit(int Property, int CurrentDoc, int ParseViewModels, int RunTestBefore, ByteConstant AttributeObject)
		{
			AttributeObject.NodeLength = this.Keyword;
			base.WriteCommit (Property, CurrentDoc, ParseViewModels, RunTestBefore, AttributeObject);
		}
	}
	#endregion

	#region Merge
	/// <summary>
	/// Tag that keeps none of its arguments; it only sets Friction on the holder before the base
	/// write.
	/// </summary>
	internal class DebuggerObject: PdbSource
	{
		internal DebuggerObject(string Nom, TOneCellValue Number):
			base(Nom, TValueType.ImgDelete, -1)
		{
		}

		protected override void WriteCommit(int ModuleInstance, int IsOutOfDate, int CommitterWhenDateTime, int LastName1, ByteConstant WindowClosed)
		{
			WindowClosed.Friction = true;
			base.WriteCommit(ModuleInstance, IsOutOfDate, CommitterWhenDateTime, LastName1, WindowClosed);
		}
	}
	#endregion

	#region BuildChart 2008.07.17
	internal class XmlContentType:PdbSource
	{
		ProdTypeB GetDirectory;
		internal XmlContentType(string SortFly, TOneCellValue AuthMethod, ProdTypeB Dir):
			base(SortFly, TValueType.DeleteRow, -1)
		{
			this.GetDirectory = Dir;
		}

		protected override void WriteCommit(int InefficientStmts, int QueueNames, int Dvar, int People, ByteConstant FestivalType)
		{
			if (FestivalType.File1 != null)
			{
				// File1 receives a copy of the stored ProdTypeB whose first value is WriteCommit's
				// first argument plus one (4 becomes 5), with the other two fields unchanged. When
				// File1 is null nothing is handed over, but the base write still runs.
				ProdTypeB NewPos = new ProdTypeB(InefficientStmts + 1, GetDirectory.FinallyToken, GetDirectory.FileIsDirty);
				FestivalType.File1.TryParse(NewPos);
			}
			base.WriteCommit(InefficientStmts, QueueNames, Dvar, People, FestivalType);
		}
	}
	#endregion

	#region BeforeRowInsert 2008.07.18
	internal class CustomerDTO:PdbSource
	{
		internal JsonException VanityUriSsl;
		internal CustomerDTO(string SortFly, TOneCellValue OpenWorksheets, JsonException HolidayDesc):
			base(SortFly, TValueType.DeleteRange, -1)
		{
			this.VanityUriSsl = HolidayDesc;
		}

		protected override void WriteCommit(int Securityok, int AfterStartDate, int PopSD, int EventDate, ByteConstant ChangeDate)
		{
			// The stored value is passed to File1 only when File1 is set; the base write runs
			// either way.
			if (ChangeDate.File1 != null) ChangeDate.File1.TryParse(VanityUriSsl);
			base.WriteCommit(Securityok, AfterStartDate, PopSD, EventDate, ChangeDate);
		}
	}
	#endregion

	#region FreeRange 2008.09.30
	/// <summary>
	/// Tag that stores two whole numbers, each checked to lie in 0..100, and writes them into the
	/// holder after the base write.
	/// </summary>
	internal class GenDelegate: PdbSource
	{
		private int LastTicks; //0..100
		private int Pop; //0..100

		internal GenDelegate(string SortFly, TOneCellValue OpenSheetNames, string PageScaleStr, string FitToPagesWideStr):
			base(SortFly, TValueType.AutoPageBreaks, -1)
		{
			// Pop comes from the first argument and defaults to 20. LastTicks comes from the
			// second and defaults to 95.
			this.Pop = GetAge(PageScaleStr, 20, FlxErr.ErrInvalidAutoPageBreaksPercent);
			this.LastTicks = GetAge(FitToPagesWideStr, 95, FlxErr.ErrInvalidAutoPageBreaksPageScale); 
		}

		/// <summary>
		/// Parses with the invariant culture and truncates toward zero, so "33.9" gives 33. A null
		/// or empty string gives the default. Text that does not parse, or a result outside 0..100
		/// such as "-5", throws the given error with the original text.
		/// </summary>
		private static int GetAge(string CurrentValue, int TimeZone, FlxErr NewVal)
		{
			int Val = -1;
			if (CurrentValue == null || CurrentValue.Length == 0) Val = TimeZone;
			else
			{
				double Delegate1 = 0;
				if (PatternMatcher.ArgumentsAll(CurrentValue, System.Globalization.CultureInfo.InvariantCulture, out Delegate1)) Val = (int)Delegate1;
				else FlxMessages.ThrowException(NewVal, CurrentValue);
			}

			if (Val < 0 || Val > 100)  FlxMessages.ThrowException(NewVal, CurrentValue);
			return Val;
		}

		internal static GenDelegate SetIndexerTest(TRichString Customer, TOneCellValue UploadMsg, TRichString ObjBook) 
		{
			List<TRichString> Args = new List<TRichString>();
			InsertedNode.Trivial(Customer, ObjBook, Args);
			// At most two arguments are accepted; missing ones become null below and fall back to
			// GetAge's defaults.
			if (Args.Count > 2) 
				FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Customer);

			string PageScaleStr = Args.Count >= 1 ? TypeOf.CloseBlock(Args[0])  : null;
			string FitToPagesWideStr = Args.Count >= 2 ? TypeOf.CloseBlock(Args[1])  : null;

			return new GenDelegate(Customer.ToString(), UploadMsg, PageScaleStr, FitToPagesWideStr);
		}

		protected override void WriteCommit(int Pdc, int Dvar, int PopPD, int ShelveSD, ByteConstant ReuseCD)
		{
			// The base write runs first, and the two values are set afterwards.
			base.WriteCommit (Pdc, Dvar, PopPD, ShelveSD, ReuseCD);
			ReuseCD.VariableInfo = Pop;
			ReuseCD.InstanceSeed = LastTicks;
		}
	}
	#endregion

	#region ShowMessage
	internal class ExportSym:PdbSource
	{
		internal object PollDelay;
		internal ExportSym(string SortFly, TOneCellValue TheContext, object ThValue, int Count):
			base(SortFly, TValueType.Property, Count)
		{
			// Carriage returns in a string value become spaces, so "a\r\nb" is stored as "a \nb".
			// Line feeds are kept, and non-string values are stored as given.
			object Val = ThValue;
			string StrVal = Val as string;
			if (StrVal != null && StrVal.IndexOf('\r') >= 0) 
				Val = StrVal.Replace('\r', ' ');

			this.PollDelay = Val;
		}

		protected override void WriteCommit(int ExecuteId, int MojeIme, int CreatesType, int DelegateToken, ByteConstant IsInternalCall)
		{
			// Like XshdElement, writes the value and LineKey directly without the base write.
			IsInternalCall.StartValue = this.PollDelay;
			IsInternalCall.JustAInt32 = this.LineKey;
		}
	}
	#endregion

	#region UpdateCmd Preview 2008.08.19
	#region Aggregate
	/// <summary>
	/// Shared base for tags that walk the rows of the table behind Hypothesis. Each row's value
	/// comes from VariableRefA or from the fixed column TryCast, and the optional NoRepeat
	/// expression filters rows.
	/// </summary>
	internal abstract class UpdateCommand: PdbSource
	{
		protected int TryCast;
		protected StubBehavior Hypothesis;

		protected Topics VariableRefA;
		protected Topics NoRepeat;
		protected string ListName;
		
		protected UpdateCommand(string SortFly, TOneCellValue Icesevice, StubBehavior OpenConn, int Count, Topics TheK1, Topics Pred, string SortGridFops, TValueType CDbl):
			base(SortFly, CDbl, -1)
		{
			this.TryCast = Count;
			this.Hypothesis = OpenConn;

			this.VariableRefA = TheK1;
			this.NoRepeat = Pred;
			this.ListName = SortGridFops;
		}

		/// <summary>
		/// Uses the value expression when there is one. Otherwise it reads the column given by
		/// LoadTestModule from the current row through ResolveForIL.
		/// </summary>
		protected object CreateClient(TableEntity NumberToTake, int TypeInstance, int NonSerialized, int DayEntryHTML, int EventLogHTML, ByteConstant PreviousLevel)
		{
			if (VariableRefA != null)
				return VariableRefA.CtorBlank(TypeInstance, NonSerialized, DayEntryHTML, EventLogHTML, PreviousLevel.Unauthorized, PreviousLevel.HintedFields);

			int Count = this.LoadTestModule(PreviousLevel);
			return NumberToTake.ResolveForIL(Count);
		}

		protected int LoadTestModule(ByteConstant NameFullPath)
		{
			// A negative TryCast is returned as is. Otherwise the holder's HintedFields offset is
			// added, so TryCast 2 with HintedFields 3 gives 5.
			int RowIndex = TryCast < 0 ? TryCast : TryCast + NameFullPath.HintedFields;
			return RowIndex;
		}
		/// <summary>
		/// Returns true when the row must be skipped because the filter evaluated to false. With no
		/// filter, no row is skipped. A filter result that is not boolean throws
		/// ErrAggFilterMustReturnABooleanValue naming ListName.
		/// </summary>
		protected bool ToEditSpan(TableEntity LineId, int WriteRole, int Value3, int MethodFlags, int ConverterType, ByteConstant IsWrapper)
		{
			if (NoRepeat == null) return false;
			object FlgTestObj = NoRepeat.CtorBlank(WriteRole, Value3, MethodFlags, ConverterType, IsWrapper.Unauthorized, IsWrapper.HintedFields);
			bool FlgTest;
			if (UlongParser.ResolveTypeId(FlgTestObj, out FlgTest))
				return !FlgTest;

			FlxMessages.ThrowException(FlxErr.ErrAggFilterMustReturnABooleanValue, this.ListName);
			return false;
		}
	}
	#endregion

	#region CallBack
	/// <summary>
	/// Tag that joins the values of the rows passing the filter into one string, with a separator
	/// between them.
	/// </summary>
	internal class EmittedLinkTo:UpdateCommand
	{
		private string IpEndPoint;

		private EmittedLinkTo(string SortFly, TOneCellValue GetDetect, StubBehavior OnInput, int AutoVal, Topics Zoom, Topics ValChr, string SpinValue1, string UpdateMillis, TValueType KindName):
			base(SortFly, GetDetect, OnInput, AutoVal, Zoom, ValChr, SpinValue1, KindName)
		{
			this.IpEndPoint = UpdateMillis;
		}

		internal static PdbSource AsAddSetting(ExcelFile LoadAssets, RequestTrace Data, int Report, TOneCellValue Main, 
			TRichString TheNumber, TRichString DeleteSD, 
			StubBehavior Reset, FlexCelReport OrderPlaced)
		{
			TRichString[] Data1 = new TRichString[4];
			InsertedNode.GetObject(TheNumber, DeleteSD, Data1, true);

			string TaskNo;
			string PropertyValue;
			TRichString PropertyReturn;
			// The first argument is split into a name, which TestUpdateAll resolves to the
			// StubBehavior to walk, and a field name. The flag tells AsNamespaced whether a value
			// expression was given as the third argument.
			FormInput.AsNamespaced(Data1[0], out TaskNo, out PropertyValue, out PropertyReturn, Data1[2] != null);
			// The separator is a single space when the second argument is absent. Otherwise it is
			// that argument's value as invariant text.
			string Asset = Data1[1] == null ? " " : Convert.ToString(InsertedNode.Assert404(Data1[1]), CultureInfo.InvariantCulture);
			StubBehavior OpenConn = OrderPlaced.TestUpdateAll(Reset, TaskNo, TheNumber.ToString());

			Topics MainCell = null;
			if (Data1[2] != null && Data1[2].ToString().Trim().Length > 0) 
				MainCell = new Topics(Data1[2].ToString(), LoadAssets, OpenConn, OrderPlaced, Data);

			Topics NewTime = null;
			if (Data1[3] != null && Data1[3].ToString().Trim().Length > 0) 
				NewTime = new Topics(Data1[3].ToString(), LoadAssets, OpenConn, OrderPlaced, Data);

			// The fixed column is looked up only when there is no value expression; otherwise it
			// stays -1.
			int AutoVal = -1;
			if (MainCell == null) 
				AutoVal = OpenConn.Personal.ReadAsDecimal(PropertyValue);

            return new EmittedLinkTo(Convert.ToString(TheNumber, CultureInfo.CurrentCulture), Main, OpenConn, AutoVal, MainCell, 
				NewTime, TypeOf.CloseBlock(Data1[2]), Asset, TValueType.Aggregate);
		}

		protected override void WriteCommit(int WriteCount, int MethodFlags, int ReadFromPublic, int ConverterType, ByteConstant IsWrapper)
		{
			IsWrapper.JustAInt32 = LineKey;
			TableEntity Line = Hypothesis.Personal;
			Line.InvokeToString();

			System.Text.StringBuilder Id = new System.Text.StringBuilder();
			bool FlushData = true;

			// Each pass checks the filter before evaluating the value and skips rows whose value
			// is null or matched by BeforeMethod. The separator goes before every appended value
			// except the first, since FlushData stays true until something is appended. With
			// values "a", null and "b" and separator ", ", the result is "a, b".
			while (!Line.CollapseText())
			{
				try
				{
					if (ToEditSpan(Line, WriteCount, MethodFlags, ReadFromPublic, ConverterType, IsWrapper)) continue;
					
					object Result = CreateClient(Line, WriteCount, MethodFlags, ReadFromPublic, ConverterType, IsWrapper);
					if (PatternMatcher.BeforeMethod(Result) || Result == null) continue;

					if (!FlushData && IpEndPoint != null)
						Id.Append(IpEndPoint);

					Id.Append(Result.ToString());
					FlushData = false;
				}
				finally 
				{
					// Runs on every pass, including passes ended by continue, so skipped rows go
					// through it as well.
					Line.WhenStopped();
				}
			}
			IsWrapper.StartValue = Id.ToString();
		}
	}
	#endregion

	#region AggObs 2007.08.18
	/// <summary>
	/// Tag that returns one cell of a table found by name, chosen by row and column expressions,
	/// with an optional default for positions outside the table.
	/// </summary>
	internal class ColdObservable: PdbSource
	{
		protected StubBehavior Temporary;
		protected Topics Indexer;
		protected Topics StringField4;
		TRichString LastPrepareId;

		protected ColdObservable(string Foo, TOneCellValue Bat, StubBehavior OnCB, Topics Zup, Topics Off, TRichString Baz, TValueType Fab):
			base(Foo, Fab, -1)
		{
			Temporary = OnCB;
			Indexer = Off;
			StringField4 = Zup;
			LastPrepareId = Baz;
		}

		internal static PdbSource RunInference(ExcelFile Resource, RequestTrace Cascaded, int BinaryMin, TOneCellValue SetBound, 
			TRichString TheNumber, TRichString DeleteSD, 
			StubBehavior Reset, FlexCelReport OrderPlaced)
		{
			TRichString[] Data1 = new TRichString[4];
			InsertedNode.GetObject(TheNumber, DeleteSD, Data1, true);

			// The table name, row and column arguments must be present, and the name and column
			// must be non-blank. A blank row argument leaves no row expression, so WriteCommit
			// takes the row from the table's Extrainfo.
			if (Data1[0] == null || Data1[1] == null || (Data1[2] == null))
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TheNumber.ToString());

			String Tableid = Data1[0].ToString().Trim();
			String PropertyValues = Data1[1].ToString().Trim();
			String QueueListId = Data1[2].ToString().Trim();

			if (Tableid.Length == 0 || QueueListId.Length == 0)
				FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TheNumber.ToString());

			StubBehavior Tree = Reset;
			// Searches the chain from Reset through BuiltinType for a Navigate matching the name,
			// ignoring case. If none matches, or the match has no table, a new source is obtained
			// from the report and registered on Reset.TheGuid2.
			while (Tree != null && !string.Equals(Tree.Navigate, Tableid, StringComparison.CurrentCultureIgnoreCase))
				Tree = Tree.BuiltinType;

			if (Tree == null || Tree.Personal == null)
			{
				Tree = OrderPlaced.TestUpdateAll(Reset, Tableid, TheNumber.ToString());
				Reset.TheGuid2.TestLinqCount(Tree);
			}

			Topics Zup = String.IsNullOrEmpty(PropertyValues) ? null : new Topics(PropertyValues, Resource, Reset, OrderPlaced, Cascaded);
			Topics Cell = new Topics(QueueListId, Resource, Reset, OrderPlaced, Cascaded);
			
			// The row expression goes to StringField4 and the column expression to Indexer,
			// following the constructor's parameter order.
			return new ColdObservable(Convert.ToString(TheNumber, CultureInfo.CurrentCulture),
				SetBound, Tree, Zup, Cell, Data1[3], TValueType.Aggregate);
		}

		protected override void WriteCommit(int SimpleInts, int Structs, int SetTot, int OpenWorkbooks, ByteConstant ThreadValue)
		{
			ThreadValue.JustAInt32 = LineKey;
			TableEntity Line = Temporary.Personal;

			// Without a row expression, Extrainfo is boxed as a double so the check below passes.
			// An evaluated row that is not a double throws ErrInvalidRow.
			object Xval = this.StringField4 == null ? (object)(double)Temporary.Personal.Extrainfo : this.StringField4.CtorBlank(SimpleInts, Structs, SetTot, OpenWorkbooks, ThreadValue.Unauthorized, ThreadValue.HintedFields);
			if (!(Xval is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, TypeOf.CloseBlock(Xval));
			// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives 2 and
			// 3.5 gives 4.
			int Tmp1 = Convert.ToInt32(Xval, CultureInfo.CurrentCulture);

			int Tmp2 = -1;
			object Yval = this.Indexer.CtorBlank(SimpleInts, Structs, SetTot, OpenWorkbooks, ThreadValue.Unauthorized, ThreadValue.HintedFields);
			// A numeric column result is used as an index. Any other result is treated as a column
			// name and looked up with ReadAsDecimal.
			if (Yval is double) Tmp2 = Convert.ToInt32(Yval, CultureInfo.CurrentCulture);
			else Tmp2 = Line.ReadAsDecimal(TypeOf.CloseBlock(Yval));

			// Valid rows are 0 to OtherGuid-1 and valid columns 0 to TileHeight-1, so with
			// OtherGuid 10 a row of 10 is outside. The default is written only when one was given;
			// with no default, the read below still runs with those indexes.
			if (Tmp1 < 0 || Tmp1 >= Line.OtherGuid || Tmp2 < 0 || Tmp2 >= Line.TileHeight)
				if (this.LastPrepareId != null)
				{
					ThreadValue.StartValue = this.LastPrepareId;
					return;
				}

			ThreadValue.StartValue = Line.TearDownBase(Tmp1, Tmp2);
		}
	}
	#endregion

	#region IfErr 2008.07.17
	/// <summary>
	/// Conditional tag that holds a condition and two compiled branches, and at write time hands
	/// over to whichever branch the condition selects.
	/// </summary>
	internal class TextChanged:PdbSource
	{
		string CheckBlue;

		Topics IsHealthy;

		TOneCellValue Architecture;
		TOneCellValue Mutator;

		internal TextChanged(string SortFly, TOneCellValue NewVal, string FormulaParam, Topics Else, TOneCellValue IsErrorAction, TOneCellValue OnError):
			base(SortFly, TValueType.IF, -1)
		{
			this.IsHealthy = Else;

			this.Architecture = IsErrorAction;
			this.Mutator = OnError;

			this.CheckBlue = FormulaParam;
		}

		internal static TextChanged Separator2(ExcelFile Resource, RequestTrace Stream, int Binding, StubBehavior TheContext, FlexCelReport Result, TOneCellValue TheTotal,
			TRichString IdxResult, TRichString StrNameRes)
		{
			TRichString[] Data = new TRichString[3];
			InsertedNode.OnToolRemoved(IdxResult, StrNameRes, Data);
			// Each branch gets its own counter starting from Binding, so parsing one branch does
			// not shift the other's count.
			int R2Count = Binding;
			int RFCount = Binding;
			return new TextChanged(IdxResult.ToString(), TheTotal, Data[0].ToString(), new Topics(Data[0].ToString(), Resource, TheContext, Result, Stream),
				InsertedNode.HasCondition(InsertedNode.TypeForward2(Resource, Data[1], ref RFCount), Resource, Stream, RFCount, TheContext, Result),
				InsertedNode.HasCondition(InsertedNode.TypeForward2(Resource, Data[2], ref R2Count), Resource, Stream, R2Count, TheContext, Result));
		}

		//<summary>Notice that this method disposes items if disposing==true.</summary>
		protected override void Dispose(bool Calendarname)
		{
			// base.Dispose sits in finally so it still runs if disposing a branch throws.
			try
			{
				if (Calendarname)
				{
					if (this.Architecture != null) this.Architecture.Dispose();
					if (this.Mutator != null) this.Mutator.Dispose();
				}
			}
			finally
			{
				base.Dispose(Calendarname);
			}
		}

		protected override void WriteCommit(int BlackMethodFlags, int NewEndpointsToken, int GetDateConverterType, int EventDateWhenIsWrapper, ByteConstant SetCurrentPos)
		{
			// The base write runs first, then the chosen branch writes into the same holder. When
			// Unauthorized is present, it records the condition text and whether the true branch
			// was taken. The casts to object make that test a reference comparison.
			base.WriteCommit(BlackMethodFlags, NewEndpointsToken, GetDateConverterType, EventDateWhenIsWrapper, SetCurrentPos);
			TOneCellValue CompTocompile = this.HybridGcd(BlackMethodFlags, NewEndpointsToken, GetDateConverterType, EventDateWhenIsWrapper, SetCurrentPos.Unauthorized, SetCurrentPos.HintedFields);
			if (SetCurrentPos.Unauthorized != null)
				SetCurrentPos.Unauthorized.TestAdd(this.CheckBlue, (object)CompTocompile == (object)Architecture);

			CompTocompile.PopLast(BlackMethodFlags, NewEndpointsToken, GetDateConverterType, EventDateWhenIsWrapper, SetCurrentPos);
		}

		internal override TOneCellValue HybridGcd(int QueryParam, int PageSizeSelection, int FlxqtyVariant, int FlxType2, MongoUser ScanPageExtenders, int ProcChain)
		{
			// Returns the branch from the second argument when ReadScope is true, otherwise the
			// branch from the third.
			if (IsHealthy.ReadScope(QueryParam, PageSizeSelection, FlxqtyVariant, FlxType2, ScanPageExtenders, ProcChain))
				return Architecture;
			return Mutator;
		}
	}
	#endregion
	#endregion
	
	#endregion
}
#pragma warning restore 162
