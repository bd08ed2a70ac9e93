/*
 * Report tags that parse their arguments once into expression nodes and then produce a value each
 * time they are evaluated. The tags are a row/column lookup in a named item, an array of values,
 * IF, IFS, SWITCH, repeated evaluation of an expression, the content of another cell, and an
 * include of another report part. Each class has a static factory that splits the tag text with
 * MockBuilder helpers, checks the arguments, throws an FlxMessages error when they are wrong, and
 * builds the node. ExecuteResult later does the work, mostly by filling Committed2 of the
 * TimerMessage it is given. The branching nodes pick their child in AddBuilder, which also writes
 * a trace to the TextTool when one is present.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Looks up one cell of a named item by row and column. The row expression is optional, the
	/// column may be a number or a column name, and an optional fallback text is used for
	/// out-of-range positions.
	/// </summary>
	internal class MvxStopWatch : SkipException
	{
		/// <summary>
		/// The item found by name. It is only referenced here and is not disposed by this node.
		/// </summary>
		[FlexCel.Core.Borrower]
		protected PowerSetting ItemsAdded;
		/// <summary>
		/// Intersect holds the column expression. StatsPeriodCmd holds the row expression and is
		/// null when the row argument was blank.
		/// </summary>
		protected UrlStatus Intersect, StatsPeriodCmd;
		/// <summary>
		/// Optional fourth argument. It is returned instead of a lookup when the row or column is
		/// outside the item.
		/// </summary>
		private readonly FlexCel.Core.TRichString NonceLength;

		/// <summary>
		/// Mind the parameter order: RequestGender becomes the row expression and KeyContainer the
		/// column expression, which matches how GetDirectories passes them.
		/// </summary>
		protected MvxStopWatch(string SASToken, TOneCellValue TextLength, PowerSetting DocComment, UrlStatus RequestGender, UrlStatus KeyContainer, FlexCel.Core.TRichString StatusBarText, TValueType OfficeLocation): base(SASToken, OfficeLocation, -1)	{
			this.ItemsAdded = DocComment;
			this.Intersect = KeyContainer;
			this.StatsPeriodCmd = RequestGender;
			this.NonceLength = StatusBarText;
		}

		/// <summary>
		/// Splits the tag text into at most four slots: item name, row, column and fallback. The
		/// item is searched in the PowerSetting chain that starts at IsNotNull, following
		/// EventTimestamp and comparing DataForSpan case-insensitively.
		/// </summary>
		internal static SkipException GetDirectories(FlexCel.Core.ExcelFile SnapshotTime, FuncUtil MoveTimeSpan, int IsInvalid, TOneCellValue HttpOnly, FlexCel.Core.TRichString SourceTypes, FlexCel.Core.TRichString RemovedItems, PowerSetting IsNotNull, FlexCelReport DateRangeType)
		{
			FlexCel.Core.TRichString[] Arguments = new FlexCel.Core.TRichString[4];
			MockBuilder.ClickAndWait(SourceTypes, RemovedItems, Arguments, true);
			// The first three slots must be filled; the fallback slot may stay null.
			if (Arguments[0] == null || Arguments[1] == null || Arguments[2] == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, SourceTypes.ToString());
			string R1CCount = Arguments[0].ToString().Trim();
			string NonceLife = Arguments[1].ToString().Trim();
			string NodeType = Arguments[2].ToString().Trim();

			// The name and the column must be non-blank, while the row alone may be blank.
			if (R1CCount.Length == 0 || NodeType.Length == 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, SourceTypes.ToString());

			PowerSetting RemainingWidth = IsNotNull;
			while (RemainingWidth != null)
			{
				if (string.Equals(RemainingWidth.DataForSpan, R1CCount, StringComparison.OrdinalIgnoreCase)) break;
				RemainingWidth = RemainingWidth.EventTimestamp;
			}
			// Also taken when the name matched but that entry has no Int32N, so TagSelector
			// resolves the name instead.
			if (RemainingWidth == null || RemainingWidth.Int32N == null) RemainingWidth = DateRangeType.TagSelector(IsNotNull, R1CCount, SourceTypes.ToString()); //not found

			// A blank row argument leaves the row expression null, and ExecuteResult then takes
			// the row from the item itself.
			UrlStatus NonceHeader = NonceLife.Length == 0 ? null : new UrlStatus(NonceLife, SnapshotTime, IsNotNull, DateRangeType, MoveTimeSpan);
			UrlStatus ActionType = new UrlStatus(NodeType, SnapshotTime, IsNotNull, DateRangeType, MoveTimeSpan);

			return new MvxStopWatch(Convert.ToString((string)SourceTypes, System.Globalization.CultureInfo.CurrentCulture), HttpOnly, RemainingWidth, NonceHeader, ActionType, Arguments[3], TValueType.Aggregate);
		}

		/// <summary>
		/// Example: a row evaluating to 2.0 and a column "Name" give R1C = 2 and MapFactory =
		/// TestUsername("Name"). The cell is then read with ImportAssembly.
		/// </summary>
		protected override void ExecuteResult(int CallLocation, int HasInput, int Regular, int WriteRole, TimerMessage InsertedText)
		{
			InsertedText.ConvertVisitor = AdtTokenHeader;
			AccessToken Ct = ItemsAdded.Int32N;

			// Without a row expression the row comes from ResizePalette, boxed as double so both
			// paths pass the same type check below.
			object ByteOffset = StatsPeriodCmd == null ? (double)ItemsAdded.Int32N.ResizePalette : StatsPeriodCmd.ArrayEnum(CallLocation, HasInput, Regular, WriteRole, InsertedText.TimesTriggered, InsertedText.EqualTo);
			// A row that is not a number, such as text or an error, throws ErrInvalidRow with the
			// value's text.
			if(!(ByteOffset is double)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRow, FlexCel.Core.LogWriter.RemoveHandlers(ByteOffset));
			// Convert.ToInt32 on a double rounds to the nearest integer, with halves going to the
			// even one: 2.5 gives 2 and 3.5 gives 4.
			int R1C = Convert.ToInt32(ByteOffset, System.Globalization.CultureInfo.CurrentCulture);

			int MapFactory = -1;
			object ConcurrentQueues = Intersect.ArrayEnum(CallLocation, HasInput, Regular, WriteRole, InsertedText.TimesTriggered, InsertedText.EqualTo);
			// A number is used directly as the column index. Any other value is turned into text
			// and resolved as a column name by TestUsername.
			if (ConcurrentQueues is double)
			{
				MapFactory = Convert.ToInt32(ConcurrentQueues, System.Globalization.CultureInfo.CurrentCulture);
			}
			else
			{
				MapFactory = Ct.TestUsername(FlexCel.Core.LogWriter.RemoveHandlers(ConcurrentQueues));
			}

			// Valid rows are 0 to ApiVersion-1 and valid columns 0 to UniqueKey-1. For example,
			// with ApiVersion 10 a row of 10 is out of range.
			if (R1C < 0 || R1C >= Ct.ApiVersion || MapFactory < 0 || MapFactory >= Ct.UniqueKey)
			{
				// The fallback replaces the lookup only when a fourth argument was given.
				if (NonceLength != null)
				{
					InsertedText.Committed2 = NonceLength;
					return;
				}
			}

			InsertedText.Committed2 = Ct.ImportAssembly(R1C, MapFactory);
		}
	}

	/// <summary>
	/// Evaluates a list of expressions and returns their results together as one object array.
	/// </summary>
	internal class AnonymousType : SkipException
	{
		/// <summary>
		/// One parsed expression per argument, in argument order.
		/// </summary>
		internal TOneCellValue[] Hseparator;

		internal AnonymousType(string LastSegment, TOneCellValue RemovePrefix, TOneCellValue[] Symmetry): base(LastSegment, TValueType.Array, -1)
		{
			Hseparator = Symmetry;
		}

		/// <summary>
		/// Each split entry is parsed with ShowMenu and ReadGuid. Index starts at -1 and is passed
		/// by ref through all entries, so the position left by one entry is the start for the next.
		/// </summary>
		internal static AnonymousType CanProcess1(FlexCel.Core.ExcelFile IsPolymorphic, FuncUtil PointerAddress, PowerSetting PointerRank, FlexCelReport StringA, TOneCellValue LastEvent, FlexCel.Core.TRichString FoundAsset, FlexCel.Core.TRichString CurrentPalette)
		{
			List<FlexCel.Core.TRichString> Cols = new List<FlexCel.Core.TRichString>();
			int Index = -1;
			MockBuilder.TestOfTypeB(FoundAsset, CurrentPalette, Cols);
			TOneCellValue[] Arguments = new TOneCellValue[Cols.Count];
			for(int i = 0; i < Arguments.Length; i++) Arguments[i] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(IsPolymorphic, Cols[i], ref Index), IsPolymorphic, PointerAddress, Index, PointerRank, StringA);

			return new AnonymousType(FoundAsset.ToString(), LastEvent, Arguments);
		}

		protected override void ExecuteResult(int ContextKey, int TimeAcquiring, int LanguageParser, int ResolutionUsec, TimerMessage IsAuthorized)
		{
			// The array length equals the number of arguments, so zero arguments give an empty
			// array.
			object[] Result = new object[Hseparator.Length];

			// One scratch message serves all elements. TestOneMinKey resets it before each
			// element, and TimesTriggered is copied from the caller so nested nodes trace into the
			// caller's TextTool.
			TimerMessage Message = new TimerMessage();
			for(int i = 0; i < Result.Length; i++)
			{
				Message.TestOneMinKey();
				Message.TimesTriggered = IsAuthorized.TimesTriggered;
				Hseparator[i].OpenSCManager(ContextKey, TimeAcquiring, LanguageParser, ResolutionUsec, Message);
				Result[i] = Message.Committed2;
			}
			IsAuthorized.Committed2 = Result;
			IsAuthorized.ConvertVisitor = AdtTokenHeader;
		}
	}

	/// <summary>
	/// Two-way conditional that evaluates its condition and then only the selected branch.
	/// </summary>
	internal class PendingEvent : SkipException
	{
		/// <summary>
		/// ZoomFactor is the branch for a true condition, BitwiseOrRole the branch for a false one.
		/// </summary>
		readonly TOneCellValue ZoomFactor, BitwiseOrRole;
		readonly UrlStatus Pdbver;
		/// <summary>
		/// The condition text, written to the trace together with the outcome.
		/// </summary>
		readonly String TypeDef;

		internal PendingEvent(string Backend, TOneCellValue ReflectionEx, string IntRange, UrlStatus BirthdayDT, TOneCellValue HttpSession, TOneCellValue MySyntaxErrors): base(Backend, TValueType.IF, -1)
		{
			Pdbver = BirthdayDT;
			ZoomFactor = HttpSession;
			BitwiseOrRole = MySyntaxErrors;
			TypeDef = IntRange;
		}

		/// <summary>
		/// Three slots: the condition, which is required and non-blank, then the true branch and
		/// the false branch. Each branch is parsed from its own copy of OptionTwo, so parsing the
		/// first branch cannot move the start position used for the second.
		/// </summary>
		internal static PendingEvent OnPostScavenge(FlexCel.Core.ExcelFile Layouts, FuncUtil IsSpecialName, int OptionTwo, PowerSetting Editor, FlexCelReport OpenMethods, TOneCellValue Projects, FlexCel.Core.TRichString IsStaticCall, FlexCel.Core.TRichString FormsAuth)
		{
			FlexCel.Core.TRichString[] a = new FlexCel.Core.TRichString[3];
			MockBuilder.ClickAndWait(IsStaticCall, FormsAuth, a, true);
			if (a[0] == null || string.IsNullOrEmpty(a[0].ToString().Trim())) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, IsStaticCall.ToString());

			int ReportPath = OptionTwo;
			int TableHelper = OptionTwo;
			return new PendingEvent(IsStaticCall.ToString(), Projects, a[0].ToString(), new UrlStatus(a[0].ToString(), Layouts, Editor, OpenMethods, IsSpecialName), MockBuilder.ReadGuid(MockBuilder.ShowMenu(Layouts, a[1], ref ReportPath), Layouts, IsSpecialName, ReportPath, Editor, OpenMethods), MockBuilder.ReadGuid(MockBuilder.ShowMenu(Layouts, a[2], ref TableHelper), Layouts, IsSpecialName, TableHelper, Editor, OpenMethods));
		}

		/// <summary>
		/// Both branches are disposed only on explicit disposal. base.Dispose sits in finally so it
		/// still runs if a branch's Dispose throws.
		/// </summary>
		protected override void Dispose(bool LoginName)
		{
			try
			{
				if (LoginName)
				{
					if (ZoomFactor != null) ZoomFactor.Dispose();
					if (BitwiseOrRole != null) BitwiseOrRole.Dispose();
				}
			}
			finally
			{
				base.Dispose(LoginName);
			}
		}

		protected override void ExecuteResult(int AllTypes, int Chrome, int InstanceName, int ValueIndex, TimerMessage FallbackValue)
		{
			base.ExecuteResult(AllTypes, Chrome, InstanceName, ValueIndex, FallbackValue);
			// The branch is chosen once per evaluation; the branch not chosen is never evaluated.
			TOneCellValue ChildCount = AddBuilder(AllTypes, Chrome, InstanceName, ValueIndex, FallbackValue.TimesTriggered, FallbackValue.EqualTo);

			// The trace gets the condition text and true when the true branch was picked.
			if (FallbackValue.TimesTriggered != null) FallbackValue.TimesTriggered.ReplaceWith(TypeDef, ReferenceEquals(ChildCount, ZoomFactor));

			// The chosen branch writes its result into the same message, so this node adds no
			// value of its own.
			ChildCount.OpenSCManager(AllTypes, Chrome, InstanceName, ValueIndex, FallbackValue);
		}

		/// <summary>
		/// LoadInputFile evaluates the condition, and a true result selects ZoomFactor.
		/// </summary>
		internal override TOneCellValue AddBuilder(int OptionSet, int Frames, int CommandSuffix, int CallbackHash, FlexCel.Core.TextTool LongPrimitiveN, int MailSourceType)
		{
			if (Pdbver.LoadInputFile(OptionSet, Frames, CommandSuffix, CallbackHash, LongPrimitiveN, MailSourceType))
			{
				return ZoomFactor;
			}
			else
			{
				return BitwiseOrRole;
			}
		}
	}

	/// <summary>
	/// Multi-condition tag made of condition/value pairs, where the first true condition supplies
	/// the result.
	/// </summary>
	internal class AssociationRow : SkipException
	{
		/// <summary>
		/// One entry per pair: Underlying is the condition text, CommandBus the parsed condition
		/// and StartWord the value.
		/// </summary>
		readonly GeneralDTO[] MaxKey;

		internal AssociationRow(string MemoSaveFail, TOneCellValue TypeSystem, GeneralDTO[] IsInteger): base(MemoSaveFail, TValueType.IFS, -1)
		{
			MaxKey = IsInteger;
		}

		/// <summary>
		/// Needs an even count of at least two. Example: "a&gt;1, x, b&gt;2, y" gives two entries,
		/// (a&gt;1 → x) and (b&gt;2 → y), while three arguments throw ErrArgsMustBeEven.
		/// </summary>
		internal static AssociationRow GetQueryString(FlexCel.Core.ExcelFile LockOwners, FuncUtil ChangeSets, int DefaultAnswer, PowerSetting Values4, FlexCelReport SetIsSpecified, TOneCellValue OpenFailed, FlexCel.Core.TRichString AsDateTime, FlexCel.Core.TRichString WeeklyToken)
		{
			List<FlexCel.Core.TRichString> Cols = new List<FlexCel.Core.TRichString>();
			MockBuilder.TestOfTypeB(AsDateTime, WeeklyToken, Cols);
			if (Cols.Count < 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, AsDateTime.ToString());
			if (Cols.Count % 2 != 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrArgsMustBeEven, AsDateTime.ToString());

			GeneralDTO[] MaxKey = new GeneralDTO[Cols.Count / 2];
			for (int i = 0; i < MaxKey.Length; i++)
			{
				MaxKey[i].Underlying = Cols[i * 2].ToString();

				MaxKey[i].CommandBus = new UrlStatus(Cols[i * 2].ToString(), LockOwners, Values4, SetIsSpecified, ChangeSets);
				// A fresh copy of DefaultAnswer for every value, so parse positions do not carry
				// over between pairs.
				int i2 = DefaultAnswer;
				MaxKey[i].StartWord = MockBuilder.ReadGuid(MockBuilder.ShowMenu(LockOwners, Cols[i * 2 + 1], ref i2), LockOwners, ChangeSets, i2, Values4, SetIsSpecified);
			}
			return new AssociationRow(AsDateTime.ToString(), OpenFailed, MaxKey);
		}
		protected override void Dispose(bool Topics)
		{
			try
			{
				if (Topics && MaxKey != null)
				{
					for (int i = 0; i < MaxKey.Length; i++)
					{
						if (MaxKey[i].StartWord != null) MaxKey[i].StartWord.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(Topics);
			}
		}

		protected override void ExecuteResult(int Preferred, int OffsetWidth, int CurrentHeader, int IsModified, TimerMessage IsMissing)
		{
			base.ExecuteResult(Preferred, OffsetWidth, CurrentHeader, IsModified, IsMissing);
			TOneCellValue DubDTools = AddBuilder(Preferred, OffsetWidth, CurrentHeader, IsModified, IsMissing.TimesTriggered, IsMissing.EqualTo);
			// No condition was true, so the result is #N/A.
			if (DubDTools == null)
			{
				IsMissing.Committed2 = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
				return;
			}
			DubDTools.OpenSCManager(Preferred, OffsetWidth, CurrentHeader, IsModified, IsMissing);
		}

		/// <summary>
		/// Conditions are tested in order, and later ones are not evaluated once one is true. The
		/// matching condition's text goes to the trace.
		/// </summary>
		internal override TOneCellValue AddBuilder(int XamlSource, int ConnectionType, int NElectrons, int HoistedReturn, FlexCel.Core.TextTool DefaultPoint, int Value5)
		{
			for (int i = 0; i < MaxKey.Length; i++)
			{
				if (MaxKey[i].CommandBus.LoadInputFile(XamlSource, ConnectionType, NElectrons, HoistedReturn, DefaultPoint, Value5))
				{
					if (DefaultPoint != null) DefaultPoint.ReplaceWith(MaxKey[i].Underlying, true);
					return MaxKey[i].StartWord;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Compares one selector value with case values and returns the value of the first equal case,
	/// or of the trailing default.
	/// </summary>
	internal class ModuleWriter : SkipException
	{
		/// <summary>
		/// Selector expression parsed from the first argument.
		/// </summary>
		readonly TOneCellValue RequestMinimum;
		readonly GeneralDTO[] ResizePos;
		/// <summary>
		/// The workbook's OptionsDates1904 flag, read at parse time and passed to
		/// ConvertToAllowedObject for both compared values.
		/// </summary>
		readonly bool TextArea;

		internal ModuleWriter(string DateTimeField, TOneCellValue LabeledLatLngs, TOneCellValue TestProperty1, GeneralDTO[] ForwardEmails, bool OtherId): base(DateTimeField, TValueType.SWITCH, -1)
		{
			RequestMinimum = TestProperty1;
			ResizePos = ForwardEmails;
			TextArea = OtherId;
		}

		/// <summary>
		/// Arguments are the selector, then case/value pairs, then an optional default. Example
		/// with four arguments (sel, c1, v1, d): entry 0 has j=1 as its case and Cols[2] as its
		/// value. Entry 1 has j=3, which is not below 3, so it is the default with value Cols[3].
		/// With five arguments both entries are cases and there is no default.
		/// </summary>
		internal static ModuleWriter ValueFor(FlexCel.Core.ExcelFile SchemaProvider, FuncUtil OkCommand, int IsSetter, PowerSetting HasConstraints, FlexCelReport RelSeqPos, TOneCellValue IncludeDeleted, FlexCel.Core.TRichString OhlohUser, FlexCel.Core.TRichString StrokeColor)
		{
			List<FlexCel.Core.TRichString> Cols = new List<FlexCel.Core.TRichString>();
			MockBuilder.TestOfTypeB(OhlohUser, StrokeColor, Cols);
			// Fewer than three arguments leave no case/value pair at all.
			if (Cols.Count < 3) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, OhlohUser.ToString());

			GeneralDTO[] ForwardEmails = new GeneralDTO[Cols.Count / 2];

			int i;
			for (i = 0; i < ForwardEmails.Length; i++)
			{
				int j = 1 + i * 2;
				// j below Count-1 means both a case and a value follow. Otherwise Cols[j] is the
				// lone default value.
				if (j < Cols.Count - 1)
				{
					ForwardEmails[i].Underlying = Cols[j].ToString();
					ForwardEmails[i].CommandBus = new UrlStatus(Cols[j].ToString(), SchemaProvider, HasConstraints, RelSeqPos, OkCommand);
					j++;
				}
				else
				{
					// Default entries leave CommandBus null, which AddBuilder treats as always
					// matching.
					ForwardEmails[i].Underlying = "(default)";
				}

				int i2 = IsSetter;
				ForwardEmails[i].StartWord = MockBuilder.ReadGuid(MockBuilder.ShowMenu(SchemaProvider, Cols[j], ref i2), SchemaProvider, OkCommand, i2, HasConstraints, RelSeqPos);
			}
			// The selector is parsed last, from Cols[0], with its own copy of IsSetter.
			i = IsSetter;
			return new ModuleWriter(OhlohUser.ToString(), IncludeDeleted, MockBuilder.ReadGuid(MockBuilder.ShowMenu(SchemaProvider, Cols[0], ref i), SchemaProvider, OkCommand, i, HasConstraints, RelSeqPos), ForwardEmails, SchemaProvider.OptionsDates1904);
		}

		protected override void Dispose(bool ShowAsPopup)
		{
			try
			{
				if (ShowAsPopup)
				{
					if (RequestMinimum != null) RequestMinimum.Dispose();
					if (ResizePos != null)
					{
						for (int i = 0; i < ResizePos.Length; i++)
						{
							if (ResizePos[i].StartWord != null) ResizePos[i].StartWord.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(ShowAsPopup);
			}
		}

		protected override void ExecuteResult(int IsRecording, int ValueIndexes, int BirthYear, int WindowTitle, TimerMessage IsSingleton)
		{
			base.ExecuteResult(IsRecording, ValueIndexes, BirthYear, WindowTitle, IsSingleton);
			TOneCellValue IsPolling = AddBuilder(IsRecording, ValueIndexes, BirthYear, WindowTitle, IsSingleton.TimesTriggered, IsSingleton.EqualTo);
			// No case matched and there is no default, so the result is #N/A.
			if (IsPolling == null)
			{
				IsSingleton.Committed2 = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
				return;
			}
			IsPolling.OpenSCManager(IsRecording, ValueIndexes, BirthYear, WindowTitle, IsSingleton);
		}

		/// <summary>
		/// The selector is evaluated once into a message tied to the trace tool, then the cases are
		/// tried in order. A default always matches, but since it comes last it wins only when no
		/// earlier case did. The trace reads "(switch)" + selector + " = " + the case text, or
		/// "(default)".
		/// </summary>
		internal override TOneCellValue AddBuilder(int ItemConverter, int HasCoordinates, int SizeOfToken, int SubtypeId, FlexCel.Core.TextTool IndexCount, int CreatedOnUtc)
		{
			TimerMessage iMessage = new TimerMessage(IndexCount);
			RequestMinimum.OpenSCManager(ItemConverter, HasCoordinates, SizeOfToken, SubtypeId, iMessage);
			for (int i = 0; i < ResizePos.Length; i++) //We treat else as default.
			{
				if (ResizePos[i].CommandBus == null || CreateKey(iMessage.Committed2, ResizePos[i].CommandBus.ArrayEnum(ItemConverter, HasCoordinates, SizeOfToken, SubtypeId, IndexCount, CreatedOnUtc)))
				{
					if(IndexCount != null) IndexCount.ReplaceWith("(switch)"+FlexCel.Core.LogWriter.RemoveHandlers(iMessage.Committed2) + " = " + ResizePos[i].Underlying, true);
					return ResizePos[i].StartWord;
				}
			}
			return null;
		}

		/// <summary>
		/// Both values are converted, then compared with ReplaceNumber. Any comparison error counts
		/// as no match, and a match needs c to be 0.
		/// </summary>
		bool CreateKey(object QuitMenuItem, object SecurePassword)
		{
			FlexCel.Core.TFlxFormulaErrorValue toBeReturned;
			int c = FlexCel.Core.NotFound.ReplaceNumber(FlexCel.Core.TExcelTypes.ConvertToAllowedObject(QuitMenuItem, TextArea), FlexCel.Core.TExcelTypes.ConvertToAllowedObject(SecurePassword, TextArea), out toBeReturned);
			if (toBeReturned != FlexCel.Core.TFlxFormulaErrorValue.ErrNone) return false;
			return c == 0;
		}
	}

	/// <summary>
	/// Evaluates an expression, optionally turning each result back into text and parsing that as a
	/// new expression, repeated up to the loop count.
	/// </summary>
	internal class LevelsEffect : SkipException
	{
		readonly UrlStatus EnvVar2Key, DoNotChange;

		/// <summary>
		/// The workbook, settings and report are kept only so that new expressions can be parsed
		/// during evaluation; they are not disposed here.
		/// </summary>
		[FlexCel.Core.Borrower]
		readonly FlexCel.Core.ExcelFile CheckPeriodMs;

		[FlexCel.Core.Borrower]
		readonly PowerSetting DbConfig;

		[FlexCel.Core.Borrower]
		readonly FlexCelReport ArrayStart;

		/// <summary>
		/// This node's nesting depth, one above the context it was parsed in, and checked against
		/// ExpressionRecursionLimit.
		/// </summary>
		readonly int ExitProcess;
		
		internal LevelsEffect(string HasMethods, TOneCellValue IsConfigurable, UrlStatus ViewportHeight, UrlStatus HttpSource, FlexCel.Core.ExcelFile IsHoisted, PowerSetting Synthesized, FlexCelReport IsWindows, int InnerContent): base(HasMethods, TValueType.Evaluate, -1)
		{
			EnvVar2Key = ViewportHeight;
			DoNotChange = HttpSource;
			CheckPeriodMs = IsHoisted;
			DbConfig = Synthesized;
			ArrayStart = IsWindows;
			ExitProcess = InnerContent;
		}

		/// <summary>
		/// One or two arguments: the expression and an optional loop count. Both are parsed as
		/// expressions.
		/// </summary>
		internal static LevelsEffect MetastreamOf(string CreateDirs, FlexCel.Core.TRichString MemberMapping, TOneCellValue LinkedId, FlexCel.Core.ExcelFile ExampleUrl, PowerSetting RemoteUrl, FlexCelReport EmployerIds, FuncUtil TypeConverters)
		{
			List<FlexCel.Core.TRichString> Cols = new List<FlexCel.Core.TRichString>();
			MockBuilder.TestOfTypeB((FlexCel.Core.TRichString)CreateDirs, MemberMapping, Cols);
			if (Cols.Count < 1) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrMissingArgs, CreateDirs);
			if (Cols.Count > 2) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrTooMuchArgs, CreateDirs);
			UrlStatus DoNotChange = null;
			if (Cols.Count > 1)
			{
				DoNotChange = new UrlStatus(Cols[1].ToString(), ExampleUrl, RemoteUrl, EmployerIds, TypeConverters);
			}

			UrlStatus ActionType = new UrlStatus(Cols[0].ToString(), ExampleUrl, RemoteUrl, EmployerIds, TypeConverters);
			return new LevelsEffect(CreateDirs, LinkedId, ActionType, DoNotChange, ExampleUrl, RemoteUrl, EmployerIds, TypeConverters.SessionId + 1);
		}

		protected override void ExecuteResult(int IntoVariable, int BlogDate, int DatabaseReset, int RangeStop, TimerMessage PropertyFunc)
		{
			// Example with a loop count of 3: a is evaluated, and its text is parsed as a new a.
			// That happens twice, and the third evaluation is the result, so the expression chain
			// is evaluated three times in all.
			int LoopCount = 1;
			if (DoNotChange != null)
			{
				object Count = DoNotChange.ArrayEnum(IntoVariable, BlogDate, DatabaseReset, RangeStop, PropertyFunc.TimesTriggered, PropertyFunc.EqualTo);
				if (!(Count is double)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidValue3, "loop-count", FlexCel.Core.LogWriter.RemoveHandlers(Count));
				// The checked cast throws OverflowException for doubles outside the int range.
				// Fractions truncate toward zero, so 2.9 gives 2.
				LoopCount = checked((int)(double)Count);
				// The allowed range is 0 to 20. Both 0 and 1 end in a single evaluation, because
				// the loop below runs LoopCount-1 times.
				if (LoopCount < 0 || LoopCount > 20) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidValue, "loop-count", LoopCount, 0, 20);
			}

			// Depth beyond the report's limit is reported as a circular reference.
			if (ExitProcess > ArrayStart.ExpressionRecursionLimit) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrCircularReference, "<#evaluate>");
			// Text produced by results is parsed in a context carrying this node's depth.
			FuncUtil Ctx = new FuncUtil(ExitProcess, null);
			UrlStatus a = EnvVar2Key;
			for (int i = 0; i < LoopCount - 1; i++)
			    a = new UrlStatus(FlexCel.Core.LogWriter.RemoveHandlers(a.ArrayEnum(IntoVariable, BlogDate, DatabaseReset, RangeStop, PropertyFunc.TimesTriggered, PropertyFunc.EqualTo)), CheckPeriodMs, DbConfig, ArrayStart, Ctx);
			PropertyFunc.Committed2 = a.ArrayEnum(IntoVariable, BlogDate, DatabaseReset, RangeStop, PropertyFunc.TimesTriggered, PropertyFunc.EqualTo);
			PropertyFunc.ConvertVisitor = AdtTokenHeader;
		}

		/// <summary>
		/// Delegates to the main expression.
		/// </summary>
		internal override TOneCellValue MakeMethod()
		{
			return EnvVar2Key.WriteBytes();
		}
	}

	/// <summary>
	/// Reads another cell's content, parses it as an expression and evaluates that in place of this
	/// tag.
	/// </summary>
	internal class ConnectionData : SkipException
	{
		/// <summary>
		/// The expression parsed from the referenced cell's value, owned and disposed by this node.
		/// </summary>
		readonly TOneCellValue BadPipe;

		internal ConnectionData(string ExpectedUser, TOneCellValue ExternToken, TOneCellValue AgeSpecified, int AllTasks): base(ExpectedUser, TValueType.Equal, AllTasks)
		{
			BadPipe = AgeSpecified;
		}

		/// <summary>
		/// The cell text may start with a sheet name and the external-reference token. Example:
		/// "Data", the token, then "B3" reads B3 on sheet Data. SessionId is raised while the
		/// content is parsed and lowered afterwards.
		/// </summary>
		internal static ConnectionData OnEnterScript(FlexCel.Core.ExcelFile NoDefaultValue, FuncUtil FailureReason, int RatingSignals, PowerSetting RequestOptions, FlexCelReport FontColor, string DerivedPerson, TOneCellValue HandlerDef, FlexCel.Core.TRichString AggregateId, int AmountChanged)
		{
			string Cell = AggregateId.ToString();

			// Remembered so the finally block can restore the active sheet, even when parsing
			// throws.
			int ActiveSheet = NoDefaultValue.ActiveSheet;

			try
			{
				string FromExcel = FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmExternalRef);
				int m = Cell.IndexOf(FromExcel, StringComparison.Ordinal);
				if (m >= 0)
				{
					NoDefaultValue.ActiveSheetByName = Cell.Substring(0, m);
					// The remainder starts one character after the token's position.
					Cell = Cell.Substring(m + 1);
				}

				FlexCel.Core.TCellAddress Tmp = new FlexCel.Core.TCellAddress(Cell);

				FailureReason.SessionId++;
				// Too deep a chain of cell references throws a circular-reference error naming the
				// upper-cased sheet and the cell.
				if (FailureReason.SessionId > FontColor.ExpressionRecursionLimit)
				{
					string TooLong = NoDefaultValue.SheetName.ToUpperInvariant() + FromExcel + Tmp.CellRef;
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrCircularReference, TooLong);
				} 
				
				// GetCellValue reads from the active sheet, which is the named sheet when a prefix
				// was given. AmountChanged goes to the base constructor, where the other nodes
				// pass -1.
				ConnectionData Result = new ConnectionData(DerivedPerson, HandlerDef, MockBuilder.ReadGuid(NoDefaultValue.GetCellValue(Tmp.Row, Tmp.Col), NoDefaultValue, FailureReason, RatingSignals, RequestOptions, FontColor), AmountChanged);
				FailureReason.SessionId--;

				return Result;
			}
			finally 
			{
				NoDefaultValue.ActiveSheet = ActiveSheet;
			}
		}

		protected override void Dispose(bool CurrentPolicy)
		{
			try
			{
				if (CurrentPolicy && BadPipe != null)
				{
					BadPipe.Dispose();
				}
			}
			finally
			{
				base.Dispose(CurrentPolicy);
			}
		}

		/// <summary>
		/// The whole result comes from the parsed cell content.
		/// </summary>
		protected override void ExecuteResult(int IncludeLinks, int Member4, int Orderings, int RequestCount, TimerMessage IsInt32)
		{
			IsInt32.ConvertVisitor = AdtTokenHeader;
			BadPipe.OpenSCManager(IncludeLinks, Member4, Orderings, RequestCount, IsInt32);
		}

		/// <summary>
		/// Always returns the parsed content, with no condition.
		/// </summary>
		internal override TOneCellValue AddBuilder(int StatusUrl, int IsDestructor, int ObjectsLoaded, int ChildNodes, FlexCel.Core.TextTool JobStoreClass, int OuterSelector)
		{
			return BadPipe;
		}
	}

	/// <summary>
	/// Include of another report part: the source and parameters are resolved at parse time, and
	/// evaluation reports the include to BinderTarget.
	/// </summary>
	internal class MergeEntity : SkipException
	{
		/// <summary>
		/// Owned include data; Dispose sets it to null after disposing it.
		/// </summary>
		internal SpecialPath NullObject;
		/// <summary>
		/// FalseValue asks for copying rows and KeywordTable for copying columns.
		/// </summary>
		readonly bool FalseValue, KeywordTable;

		internal MergeEntity(string BodyOnly, TOneCellValue GrandChildInt, SpecialPath ByteValue, bool FillText, bool OpCounters): base(BodyOnly, TValueType.Include, -1)
		{
			NullObject = ByteValue;
			FalseValue = FillText;
			KeywordTable = OpCounters;
		}

		/// <summary>
		/// These attributes make trimming and native AOT analyzers warn at the call sites of this
		/// method.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("Part of FlexCelReport")]
		[System.Diagnostics.CodeAnalysis.RequiresDynamicCode("Part of FlexCelReport")]
		internal static MergeEntity Birthdates(FlexCel.Core.ExcelFile SnapshotAge, FuncUtil RootNamespace, PowerSetting Occupied, FlexCelReport ReplayFrom, TOneCellValue SpaRoom10, FlexCel.Core.TRichString PreviousUrl, FlexCel.Core.TRichString PresetValues)
		{
			// Five slots: source name, two required parameters, static/dynamic mode, and copy
			// rows/cols mode.
			FlexCel.Core.TRichString[] a = new FlexCel.Core.TRichString[5];
			MockBuilder.ClickAndWait(PreviousUrl, PresetValues, a, true);

			// If a slot's text parses to an expression, it is evaluated with all coordinates 0 and
			// replaced by the result's text. Otherwise the literal text stays.
			for(int i = 0; i < 3; i++)
			{
				if (a[i] == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrNullParameter, "<#include>[" + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]");
				TOneCellValue ChildEq1 = MockBuilder.ReadGuid(a[i].ToString(), SnapshotAge, RootNamespace, -1, Occupied, ReplayFrom);
				if (ChildEq1 != null)
				{
					TimerMessage Server = new TimerMessage();
					ChildEq1.OpenSCManager(0, 0, 0, 0, Server);
					if (Server != null) a[i] = new FlexCel.Core.TRichString(Convert.ToString(Server.Committed2, System.Globalization.CultureInfo.CurrentCulture));
				}
			}
			// Handlers of OnGetInclude may supply the data. If none do, Complete2 loads it from
			// the name; if one does, FileName is cleared.
			GetIncludeEventArgs iea = new GetIncludeEventArgs(SnapshotAge, a[0].ToString(), null);
			ReplayFrom.OnGetInclude(iea);
			if (iea.IncludeData == null)
			{
				iea.IncludeData = SpecialPath.Complete2(iea, SnapshotAge);
			}
			else //if an event was called, do not try to get the filename.
			{
				iea.FileName = string.Empty;
			}
			// Mode: empty or the dynamic keyword means dynamic, the static keyword means static,
			// both compared case-insensitively. Anything else throws.
			string StaticInclude = a[3] == null ? string.Empty : a[3].ToString(System.Globalization.CultureInfo.InvariantCulture);
			bool StaticInclude_bool = string.Equals(StaticInclude, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			bool DynamicInclude_bool = StaticInclude.Length == 0 || string.Equals(StaticInclude, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!StaticInclude_bool && ! DynamicInclude_bool) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIncludeStatic, StaticInclude, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			// Copy mode: empty sets neither flag, and the rows-and-columns keyword sets both.
			string CopyRowsCols_s = a[4] == null ? string.Empty : a[4].ToString(System.Globalization.CultureInfo.InvariantCulture);
			bool CopyRows_bool = string.Equals(CopyRowsCols_s, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool CopyCols_bool = string.Equals(CopyRowsCols_s, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool CopyRowsAndCols_bool = string.Equals(CopyRowsCols_s, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);

			if (CopyRowsCols_s.Length > 0 && !CopyRows_bool && !CopyCols_bool && !CopyRowsAndCols_bool) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidIncludeRowCol, CopyRowsCols_s, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			// The include gets depth ClassSize+1, and a[2] passes through SimulateData together
			// with the tag text.
			return new MergeEntity(PreviousUrl.ToString(), SpaRoom10, new SpecialPath(iea.IncludeData, a[1].ToString(), MockBuilder.SimulateData(a[2].ToString(), PreviousUrl.ToString()), Occupied, PresetValues.ToString(), ReplayFrom.ClassSize + 1, ReplayFrom.TestMatches(), iea.FileName, StaticInclude_bool, ReplayFrom), CopyRows_bool || CopyRowsAndCols_bool, CopyCols_bool || CopyRowsAndCols_bool);
		}

		/// <summary>
		/// Clearing NullObject keeps a second Dispose call from disposing it again.
		/// </summary>
		protected override void Dispose(bool ObjectIdType)
		{
			try
			{
				if (ObjectIdType)
				{
					if (NullObject != null) 
					{
						NullObject.Dispose();
						NullObject = null;
					}
				}
			}
			finally
			{
				base.Dispose(ObjectIdType);
			}
		}

		/// <summary>
		/// No Committed2 is set here. After the base step, the include is reported through
		/// FireChanged with the first two coordinates plus one and the copy flags; without a
		/// BinderTarget nothing is reported.
		/// </summary>
		protected override void ExecuteResult(int VerticalRuler, int ChildProperty, int WasSuccessful, int InvalidEmail, TimerMessage ShowTitleBar)
		{
			base.ExecuteResult(VerticalRuler, ChildProperty, WasSuccessful, InvalidEmail, ShowTitleBar);

			if (ShowTitleBar.BinderTarget != null)
			{
				ShowTitleBar.BinderTarget.FireChanged(new LeafFriendCls(NullObject, VerticalRuler + 1, ChildProperty + 1, FalseValue, KeywordTable));
			}
		}
	}
}
