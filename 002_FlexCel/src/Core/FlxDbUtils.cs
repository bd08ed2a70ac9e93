/*
 * Defines formula tokens for a cell area with relative corners, for a two-part name that always
 * evaluates to #N/A, and for Excel structured table references such as
 * Table1[[#Data],[Qty]:[Price]]. The table token parses its bracket text into one ModulusRing.
 * That object holds the section flags, the first and last column ids and names, and spacing flags,
 * and both evaluation and text output read it. Column ids may be left at -1 when no table is known
 * at parse time. CreateLookupY fills them in from the stored names on first use and keeps them in
 * that same ModulusRing. Parsing, evaluation and TestTearDown first pass the workbook through
 * SetIsRootClass, which can switch to another workbook when the token's external index is
 * non-negative. Palette records hold a table token together with the numbers and text that
 * GetFormatters needs to parse it later.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Core
{
	#region Internal Records
	/// <summary>
	/// Area token whose four corner values are each kept as-is when their flag is set and shifted
	/// or resolved against a base cell when it is not. Escalate and BottomFiller are shifted by
	/// rows, and MethodMapKey and CONTINUE by columns.
	/// </summary>
	internal sealed class GuidGenerator: TheBuildMethod
	{
		/// <summary>
		/// Each corner value goes to the base through CastExpression: OnDelete is used for the two
		/// row values and GetDbCommand for the two column values, each with its own flag and the
		/// given controller.
		/// </summary>
		internal GuidGenerator(TParsedTokenKind RequestLimit, int EventStreamId, int PairwiseUnique, int IsPublicAPI, bool UseRegexText, bool Extension, int IsFull, int Updates, bool MemoSaveFail, bool TypeRequested, AtomController ExcludedDates)
			: base(RequestLimit, EventStreamId, CastExpression.OnDelete(PairwiseUnique, UseRegexText, ExcludedDates), CastExpression.GetDbCommand(IsPublicAPI, Extension, ExcludedDates), UseRegexText, Extension, CastExpression.OnDelete(IsFull, MemoSaveFail, ExcludedDates), CastExpression.GetDbCommand(Updates, TypeRequested, ExcludedDates), MemoSaveFail, TypeRequested)
		{
		}

		/// <summary>
		/// Shifts only the corners whose flag is false: rows by AllTasks and columns by
		/// VirtualPaths. The checked additions throw on overflow instead of wrapping, and the
		/// column results are narrowed to short inside checked.
		/// </summary>
		internal override void CreateTypeface(int AllTasks, int VirtualPaths, AtomController CookieName)
		{
			if (!WriteLine) Escalate = CastExpression.OnDelete(checked(Escalate + AllTasks), WriteLine, CookieName);
			if (!InsertModeImpl) MethodMapKey = checked((short)CastExpression.GetDbCommand(MethodMapKey + VirtualPaths, InsertModeImpl, CookieName));
			if (!CbRange) BottomFiller = CastExpression.OnDelete(checked(BottomFiller + AllTasks), CbRange, CookieName);
			if (!Pushr8) CONTINUE = checked((short)CastExpression.GetDbCommand(CONTINUE + VirtualPaths, Pushr8, CookieName));
		}

		/// <summary>
		/// When PageLocation is false, the three parts are summed and passed through Test2Keys with
		/// the default controller, so 3 + 2 + 1 gives Test2Keys(6). Otherwise the base handles it.
		/// </summary>
		internal override int TestDivRem(int IsTryCast, bool PageLocation, bool ModeKind, int IssuedUtc, int HasBeenSeeked)
		{
			if (PageLocation) return base.TestDivRem(IsTryCast, PageLocation, ModeKind, IssuedUtc, HasBeenSeeked);
			return CastExpression.Test2Keys(checked(IsTryCast + IssuedUtc + HasBeenSeeked), AtomController.Descriptor);
		}

		/// <summary>
		/// The column counterpart of TestDivRem: it uses SetBatchSize instead of Test2Keys and
		/// defers to the base when Exists is true.
		/// </summary>
		internal override int AddTerminal(int RefundAmount, bool Exists, bool MasterStatus, int Combine, int ColorOutLow)
		{
			if (Exists) return base.AddTerminal(RefundAmount, Exists, MasterStatus, Combine, ColorOutLow);
			return CastExpression.SetBatchSize(checked(RefundAmount + Combine + ColorOutLow), AtomController.Descriptor);
		}

		internal override bool LayoutProperty
		{
			get { return true; }
		}

		/// <summary>
		/// A plain TheBuildMethod with the same sheet index and each relative corner resolved against the given base
		/// row and column (a cell of a shared formula), as CacheItem does for an area without a sheet.
		/// </summary>
		internal override CastExpression ModelDirective(int Row, int Col, AtomController Controller)
		{
			return new TheBuildMethod(BloggerTab, LineEnding, WriteLine ? Escalate : CastExpression.Test2Keys(Escalate + Row, Controller), InsertModeImpl ? MethodMapKey : CastExpression.SetBatchSize(MethodMapKey + Col, Controller), WriteLine, InsertModeImpl,
				CbRange ? BottomFiller : CastExpression.Test2Keys(BottomFiller + Row, Controller), Pushr8 ? CONTINUE : CastExpression.SetBatchSize(CONTINUE + Col, Controller), CbRange, Pushr8);
		}

		/// <summary>
		/// Builds a new GuidGenerator from the current fields, with the default
		/// AtomController.Descriptor.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new GuidGenerator(BloggerTab, LineEnding, Escalate, MethodMapKey, WriteLine, InsertModeImpl, BottomFiller, CONTINUE, CbRange, Pushr8, AtomController.Descriptor);
		}
	}

	/// <summary>
	/// List of Palette entries, one for each table token that still has to be filled in through
	/// GetFormatters.
	/// </summary>
	internal sealed class ClientType : List<Palette>
	{
	}

	/// <summary>
	/// Pairs a table token with the values that GetFormatters reads: Resolvers, MaxRetries and
	/// RESERVERD go to GetTableName, and Hscale is the bracket text that gets parsed.
	/// </summary>
	internal sealed class Palette
	{
		[Borrower]
		internal readonly AsyncAction ProviderPrompt;
		internal readonly int Resolvers;
		internal readonly int MaxRetries;
		internal readonly int RESERVERD;
		internal readonly string Hscale;

		internal Palette(AsyncAction SourceFooValue, int CausedByTag, int IsString, int SelectedItem, string ChildrenTokens)
		{
			ProviderPrompt = SourceFooValue;
			Resolvers = CausedByTag;
			MaxRetries = IsString;
			RESERVERD = SelectedItem;
			Hscale = ChildrenTokens;
		}
	}
	#endregion

	#region ExcelConcatenateFormatter
	/// <summary>
	/// Token that stores two strings and reports itself as an error constant whose evaluation is
	/// always #N/A.
	/// </summary>
	internal sealed class ConferenceInfo: TParsedToken
	{
		/// <summary>
		/// First part of the printed text; IsIPv6Loopback puts the second part, TheMedia, inside
		/// brackets after it.
		/// </summary>
		readonly string AllVisualLines = null;
		readonly string TheMedia = null;

		#region ExcelConcatFormatter
		public ConferenceInfo(string Create, string MappingStore): base(0)
		{
			AllVisualLines = Create;
			TheMedia = MappingStore;
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get { return TParsedTokenKind.ErrorConst; }
		}

		/// <summary>
		/// Ignores every argument and returns #N/A, whatever the context.
		/// </summary>
		internal override object Evaluate(TParsedTokenList InDocument, TFormulaCellContext RoomId, TRangeAggregator AboutMe, TEvalState Religion, TEvaluationId AdoOptions)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		internal override TParsedTokenKind CommandNames
		{
			get {return TParsedTokenKind.MemoryReference;}
		}

		internal override TParsedTokenKind CacheManager
		{
			get {return TParsedTokenKind.MemoryReference;}
		}

        /// <summary>
        /// Joins the two stored parts, so "Book" and "Ref" give "Book[Ref]".
        /// </summary>
        public string IsIPv6Loopback()
        {
            return AllVisualLines + "[" + TheMedia + "]";
        }
		#endregion
	}

	#endregion

	#region ExcelStructRefFormatter
	/// <summary>
	/// Structured table reference token. Detector is the external index (-1 means none), Acquired
	/// is the table name, and SdkVersion is the parsed reference that evaluation and text output
	/// share.
	/// </summary>
	internal sealed class AsyncAction: TParsedToken
	{
		/// <summary>
		/// Value returned by SetIsRootClass and TestSetByName to mean no error; callers compare
		/// against it before using any result.
		/// </summary>
		const TFlxFormulaErrorValue NoErr = (TFlxFormulaErrorValue)255;

		readonly int Detector = -1;
		string Acquired = null;
		ModulusRing SdkVersion;

		#region ExcelTableFormatter
		/// <summary>
		/// Parses the bracket text at once unless Checksum is set. When it is set, SdkVersion stays
		/// null until GetFormatters fills it.
		/// </summary>
		internal AsyncAction(ExcelFile Disallow, int SuperProp, string ListingContext, string Base64Encoder, string GrandChildInt, int CurrentField, bool Checksum): base(0)
		{
			Detector = SuperProp;
			Acquired = ListingContext;

			if (!Checksum)
			{
				SdkVersion = FilterInput(Disallow, SuperProp, ListingContext, Base64Encoder, CurrentField, GrandChildInt);
			}
		}
		#endregion

		#region ExcelStructRefFormatter
		/// <summary>
		/// Takes an already parsed reference. When a workbook is given and the table exists, it
		/// turns the stored first and last column names into ids. A reference with only a first
		/// name gets the same id for its last column.
		/// </summary>
		internal AsyncAction(ExcelFile AsString, int MaxRecursions, string InLock, ModulusRing FullSystemPath): base(0)
		{
			Detector = MaxRecursions;
			Acquired = InLock;
			SdkVersion = FullSystemPath;

			if (AsString != null)
			{
				int sheet = AsString.GetTableSheet(ToolItem);
				TTableDefinition t = AsString.GetTable(ToolItem, true);
				if (t != null)
				{
					if (SdkVersion.ComImport != null)
						SdkVersion.ShouldEmbedUrl = t.ColumnFromName(SdkVersion.ComImport, AsString, sheet).Id;
					if (SdkVersion.KeyMap != null)
						SdkVersion.HTBOTTOMLEFT = t.ColumnFromName(SdkVersion.KeyMap, AsString, sheet).Id;
					else if (SdkVersion.ComImport != null)
						SdkVersion.HTBOTTOMLEFT = SdkVersion.ShouldEmbedUrl;
				}
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Resolves the workbook and the table, then parses. A missing table is an error only when
		/// the workbook was not switched. A table missing from another workbook is accepted, and
		/// its column ids are left at -1 for later resolution.
		/// </summary>
		public ModulusRing FilterInput(ExcelFile Instructions, int CommitID, string SslSettings, string Keyword, int HandleSize, string SelectionEnd)
		{
			ExcelFile file;
			var Err = SetIsRootClass(Instructions, LineEnding, out file);
			int sheet = file == null? -1 : file.GetTableSheet(ToolItem);
			TTableDefinition t = file == null? null : file.GetTable(ToolItem, true);
			if (t == null && file == Instructions) FlxMessages.ThrowException(FlxErr.ErrInvalidTable, SslSettings, HandleSize, SelectionEnd);
			return HasScore(Keyword, file, sheet, t);
		}

		internal override TParsedTokenKind TokenKind
		{
			get { return TParsedTokenKind.ErrorConst; }
		}

		internal override TParsedTokenKind CommandNames
		{
			get {return TParsedTokenKind.TableReference;}
		}

		internal override TParsedTokenKind CacheManager
		{
			get {return TParsedTokenKind.TableReference;}
		}

		/// <summary>
		/// External index read by SetIsRootClass; it is -1 unless a constructor set it.
		/// </summary>
		internal override int LineEnding
		{
			get { return Detector; }
		}

		/// <summary>
		/// Table name. It is used for lookups, for error positions through CreateMargin, and as the
		/// prefix of printed text, and GetFormatters and GetCaretLine can change it.
		/// </summary>
		public string ToolItem
		{
			get {return Acquired;}
			set {Acquired = value;}
		}

		public ModulusRing MappedId
		{
			get {return SdkVersion;}
		}
		#endregion

		/// <summary>
		/// Evaluates to a range through the aggregator, unlike ReadResolution, which returns the
		/// two corner cells.
		/// </summary>
		internal override object Evaluate(TParsedTokenList SendFailureIn, TFormulaCellContext PrivateSetter, TRangeAggregator Evidence, TEvalState QueryUrl, TEvaluationId Expand)
		{
			return CreateLookupY(false, PrivateSetter, Evidence, QueryUrl, Expand);
		}

		internal override object ReadResolution(TParsedTokenList CorDebug, TFormulaCellContext InPath,  TEvalState HasNestedTypes, TEvaluationId ListName)
		{
			return CreateLookupY(true, InPath, null, HasNestedTypes, ListName);
		}

		/// <summary>
		/// Works out the rows from the section flags and the columns from the cached or lazily
		/// resolved ids. It returns the corner pair when AspectRatio is set and hands the area to
		/// ResponseFlags otherwise. Missing tables give #N/A, and impossible sections or columns
		/// give #REF!.
		/// </summary>
		private object CreateLookupY(bool AspectRatio, TFormulaCellContext BestPhoto, TRangeAggregator ResponseFlags, TEvalState SelectionLayer, TEvaluationId WindowIsOpen)
		{	
			ExcelFile Xls;
			var Err = SetIsRootClass(BestPhoto.Workbook, LineEnding, out Xls);

			if (Err != NoErr) return Err; 
			if (Xls == null) return TFlxFormulaErrorValue.ErrNA;

			TTableDefinition t = Xls.GetTable(ToolItem, true);
			int sheet = Xls.GetTableSheet(ToolItem);

			if (t == null) return TFlxFormulaErrorValue.ErrNA;
			TStructRefSection EFlag = SdkVersion.StringEqual;
			// A reference with no section, such as Table1[Qty], counts as #Data.
			if (EFlag == 0) EFlag = TStructRefSection.Data;


			//Rows
			int RowFirst = -1;
			int RowLast = -1;
			// #All is checked first, so any combination that includes it covers the whole range.
			// For a table spanning rows 1 to 10 with a header and a totals row, that is rows 1 to
			// 10.
			if ((EFlag & TStructRefSection.All)!=0)
			{
				RowFirst = t.Range.Top;
				RowLast = t.Range.Bottom;
			}
			else if ((EFlag & TStructRefSection.Data)!=0)
			{
				// #Data drops the header row unless #Headers is also set, and drops the totals row
				// unless #Totals is also set. In the 1 to 10 example, [#Data] is rows 2 to 9 and
				// [[#Headers],[#Data]] is rows 1 to 9.
				RowFirst = t.Range.Top;
				if (t.HasHeaderRow && (EFlag & TStructRefSection.Headers) == 0) RowFirst = checked(RowFirst + 1);
				RowLast = t.Range.Bottom;
				if (t.HasTotalsRow && (EFlag & TStructRefSection.Totals)==0) RowLast = checked(RowLast - 1);
			}
			else if ((EFlag & TStructRefSection.Headers)!=0)
			{
				if (!t.HasHeaderRow) return TFlxFormulaErrorValue.ErrRef;
				RowFirst = t.Range.Top;
				RowLast = RowFirst;
			}
			else if ((EFlag & TStructRefSection.Totals)!=0)
			{
				if (!t.HasTotalsRow) return TFlxFormulaErrorValue.ErrRef;
				RowFirst = t.Range.Bottom;
				RowLast = RowFirst;
			}
			else if ((EFlag & TStructRefSection.ThisRow)!=0)
			{
				// #This Row works only when the formula's row, which is the context value plus
				// one, lies within the data rows; anywhere else it gives #VALUE!.
				int DataFirst = checked(t.Range.Top + (t.HasHeaderRow ? 1 : 0));
				int DataLast = checked(t.Range.Bottom - (t.HasTotalsRow ? 1 : 0));
				int ThisRow = checked(BestPhoto.Emails + 1);
				if (ThisRow < DataFirst || ThisRow > DataLast) return TFlxFormulaErrorValue.ErrValue;
				RowFirst = ThisRow;
				RowLast = ThisRow;
			}
			// Reached with -1 when no known section bit matched.
			if (RowFirst < 0 || RowLast < 0) return TFlxFormulaErrorValue.ErrRef;

			//Columns
			if (SdkVersion.ShouldEmbedUrl < 0)
			{
				if (SdkVersion.ComImport != null) SdkVersion.ShouldEmbedUrl = t.ColumnFromName(SdkVersion.ComImport, Xls, sheet).Id;
				else 
					SdkVersion.ShouldEmbedUrl = t.ColumnFromPos(0).Id;
			}

			if (SdkVersion.HTBOTTOMLEFT < 0)
			{
				if (SdkVersion.KeyMap != null) SdkVersion.HTBOTTOMLEFT = t.ColumnFromName(SdkVersion.KeyMap, Xls, sheet).Id;
				else if (SdkVersion.ComImport != null) SdkVersion.HTBOTTOMLEFT = SdkVersion.ShouldEmbedUrl;
				else SdkVersion.HTBOTTOMLEFT = t.ColumnFromPos(checked(t.ColumnCount - 1)).Id;
			}

			// Turns table column ids into grid columns; a negative result, for a column no longer
			// in the table, gives #REF!.
			int ColFirst1 = t.ColumnInGridFromId(SdkVersion.ShouldEmbedUrl);
			int ColLast1 = t.ColumnInGridFromId(SdkVersion.HTBOTTOMLEFT);
			if (ColFirst1 < 0 || ColLast1 < 0) return TFlxFormulaErrorValue.ErrRef;

			if (AspectRatio) return new TCellRef[] { new TCellRef(Xls, sheet, RowFirst, ColFirst1), new TCellRef(Xls, sheet, RowLast, ColLast1) };
			// The context returned by XorOperator has Xls passed to GetItemById before the
			// aggregator receives it with the sheet and the four bounds.
			TFormulaCellContext Cell = BestPhoto.XorOperator();
			Cell.GetItemById(Xls);
			return ResponseFlags.OnFailed(Cell, "", sheet, sheet, RowFirst, ColFirst1, RowLast, ColLast1, SelectionLayer, WindowIsOpen);
		}

		#region Public methods
		/// <summary>
		/// Fills a token built with Checksum set. If it has no table name, the name comes from
		/// GetTableName using the Palette numbers, the last two each plus one. The Palette text is
		/// then parsed with no workbook and sheet -1.
		/// </summary>
		public void GetFormatters(ExcelFile InnerContent, Palette InnerValidator)
		{
			if (string.IsNullOrEmpty(ToolItem)) ToolItem = checked(InnerContent.GetTableName(InnerValidator.Resolvers, InnerValidator.MaxRetries + 1, InnerValidator.RESERVERD + 1));

			ExcelFile file;
			var Err = SetIsRootClass(InnerContent, LineEnding, out file);
			TTableDefinition t = file == null? null : file.GetTable(ToolItem, true);
			SdkVersion = HasScore(InnerValidator.Hscale, null, -1, t);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the workbook to use. When CanSeek is negative that is the given one. Otherwise
		/// it comes from OnFocusItem's name through IsGlobal, and a failure returns the error with
		/// a null workbook.
		/// </summary>
		private static TFlxFormulaErrorValue SetIsRootClass(ExcelFile TenantId, int CanSeek, out ExcelFile IsSynchronized)
		{
			IsSynchronized = TenantId;
			if (CanSeek >= 0)
			{
				string TableName;
				int Sheet;
				int IndexExtSheet;
				var Err = TParsedToken.OnFocusItem(TenantId, CanSeek, out TableName, out Sheet, out IndexExtSheet);
				if (Err != NoErr)
				{
					IsSynchronized = null;
					return Err;
				}

                if (TableName != null) IsSynchronized = TenantId.IsGlobal(TableName);
			}
			return NoErr;
		}

		/// <summary>
		/// Parses the text inside the outer brackets. It starts from the whole table (first to last
		/// column, or -1 with no table), and FalseBlock records any leading or trailing whitespace
		/// so it can be written back. The first non-blank character selects a #This Row shorthand,
		/// a bracketed list, or a bare column name.
		/// </summary>
		private ModulusRing HasScore(string Booking, ExcelFile MacKey, int IsGeneral, TTableDefinition AllEvents1)
		{
			ModulusRing ret = new ModulusRing();

			if (AllEvents1 == null)
			{
				ret.ShouldEmbedUrl = -1;
				ret.HTBOTTOMLEFT = -1;
			}
			else
			{
				TTableColumnDefinition tc = AllEvents1.ColumnFromPos(0);
				ret.ShouldEmbedUrl = tc.Id;

				tc = AllEvents1.ColumnFromPos(checked(AllEvents1.ColumnCount - 1));
				ret.HTBOTTOMLEFT = tc.Id;
			}

			// Empty text, as in Table1[], keeps the defaults: no section and all columns.
			if (string.IsNullOrEmpty(Booking)) return ret;
			int IsStackoverflowAvailable = 0;
			OnInlineInt32(Booking, ref IsStackoverflowAvailable);
			if (IsStackoverflowAvailable > 0) ret.FalseBlock = true;
			
			if (IsStackoverflowAvailable >= Booking.Length)	return ret;

			char ch = Booking[IsStackoverflowAvailable];
			switch (ch)
			{
				// "@" sets #This Row and may be followed by a bracketed list or a bare column
				// name, so "@Qty" and "@[Qty]" both select Qty.
				case '@':
					IsStackoverflowAvailable = checked(IsStackoverflowAvailable + 1);
					ret.StringEqual |= TStructRefSection.ThisRow;

					OnInlineInt32(Booking, ref IsStackoverflowAvailable);
					// After "@", a bracket starts the usual specifier list and anything else is a
					// bare column name, as in Table[@Col]. Text ending right after "@" keeps
					// the default columns.
					if (IsStackoverflowAvailable >= Booking.Length) break;
					if (Booking[IsStackoverflowAvailable] == '[')  //.ThisRow is not meant to be inside []
					{
						BreakWords(Booking, MacKey, IsGeneral, ref IsStackoverflowAvailable, AllEvents1, ref ret);
					}
					else 
					{
						EnsureStopped(Booking, MacKey, IsGeneral, AllEvents1, ref ret, true, false, TestTwoStrings(Booking.Substring(IsStackoverflowAvailable)));
					}
					break;
				case '[':
					BreakWords(Booking, MacKey, IsGeneral, ref IsStackoverflowAvailable, AllEvents1, ref ret);
					break;
				default:
					// Bare text is one column name with apostrophe escapes removed, so "Qty"
					// behaves like "[Qty]".
					EnsureStopped(Booking, MacKey, IsGeneral, AllEvents1, ref ret, true, false, TestTwoStrings(Booking));
					break;
			}

			if (Booking.Length > 0 && char.IsWhiteSpace(Booking[Booking.Length - 1])) ret.FalseBlock = true;
			return ret;
		}

		/// <summary>
		/// Removes each escaping apostrophe and keeps the character after it literally. "it's"
		/// becomes "its" and "a''b" becomes "a'b", because each search starts past the escaped
		/// character.
		/// </summary>
		private string TestTwoStrings(string Verified)
		{
			int quote = Verified.IndexOf('\'');
			if (quote < 0) return Verified;
			int StartColumn = 0;
			string ret = "";
			while (quote >= 0)
			{
				ret += Verified.Substring(StartColumn, quote - StartColumn);
				StartColumn = checked(quote + 1);
				quote = StartColumn < Verified.Length ? Verified.IndexOf('\'', StartColumn + 1) : -1;
			}
			if (StartColumn < Verified.Length) ret += Verified.Substring(StartColumn);
			return ret;
		}

		/// <summary>
		/// Reads a list such as "[#Data], [Qty]:[Price]" item by item, checking the separators. A
		/// comma must follow an item, and only one colon is allowed, right after the first column.
		/// Two items without a separator throw. Items after the colon only set the last column.
		/// </summary>
		private void BreakWords(string InMainThread, ExcelFile RunningSince, int MessageFactory, ref int IsBsonDocument, TTableDefinition RelativePath, ref ModulusRing Projects)
		{
			bool FirstColumn = true;
			int TokenPos = -1;
			while (IsBsonDocument < InMainThread.Length)
			{
				int prevTokenPos = TokenPos;
				int PrCh = IsBsonDocument;
				string s = TransformNode(RelativePath, InMainThread, ref IsBsonDocument, out TokenPos,ref Projects.AssetLinks);

				switch (TokenPos)
				{
					case 1: //,
						if (prevTokenPos != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ',', CreateMargin(PrCh), TrySetValue3(InMainThread));
						break;
					case 2: //:
						if (!FirstColumn || prevTokenPos != 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, ':', CreateMargin(PrCh), TrySetValue3(InMainThread));
						FirstColumn = false;
						break;
					default:
						if (prevTokenPos == 0) FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, '[', CreateMargin(PrCh), TrySetValue3(InMainThread));
						EnsureStopped(InMainThread, RunningSince, MessageFactory, RelativePath, ref Projects, FirstColumn, !FirstColumn, s);
						break;
				}
				OnInlineInt32(InMainThread, ref IsBsonDocument);
			}
		}

		/// <summary>
		/// Section keywords are matched without regard to case and only add flags. Any other text
		/// is a column, which sets the first column and its name when CacheHits is set and always
		/// sets the last column id; ShouldShow also stores the name as the last column name.
		/// </summary>
		private void EnsureStopped(string AccelGroup, ExcelFile ScheduledAt, int DelaySign, TTableDefinition AcceptTypes, ref ModulusRing EqualValidator, bool CacheHits, bool ShouldShow, string Greeting)
		{
			switch(Greeting.ToLower())
			{
				case "#all":
					EqualValidator.StringEqual |= TStructRefSection.All;
					return;
				case "#data":
					EqualValidator.StringEqual |= TStructRefSection.Data;
					return;
				case "#headers":
					EqualValidator.StringEqual |= TStructRefSection.Headers;
					return;
				case "#this row":
					EqualValidator.StringEqual |= TStructRefSection.ThisRow;
					return;
				case "#totals":
					EqualValidator.StringEqual |= TStructRefSection.Totals;
					return;
			}

			Multiplication(AccelGroup, ScheduledAt, DelaySign, Greeting, AcceptTypes, out int WasCreated);
			if (CacheHits)
			{
				EqualValidator.ShouldEmbedUrl = WasCreated;
				EqualValidator.ComImport = Greeting;
			}

			EqualValidator.HTBOTTOMLEFT = WasCreated;
			if (ShouldShow) EqualValidator.KeyMap = Greeting;
		}

		/// <summary>
		/// Returns the next item and its kind: 0 for a name (empty at the end of the text), 1 for a
		/// comma and 2 for a colon. Whitespace after a comma sets the flag that makes output use ",
		/// ". A stray ], # or apostrophe throws with its position.
		/// </summary>
		private string TransformNode(TTableDefinition LinkMetaData, string Evaluating, ref int OpenDocuments, out int ServiceType, ref bool Indexes)
		{
			ServiceType = 0;
			OnInlineInt32(Evaluating, ref OpenDocuments);

			if (OpenDocuments >= Evaluating.Length) return "";

			switch(Evaluating[OpenDocuments])
			{
				case ',':
					ServiceType = 1;
					OpenDocuments = checked(OpenDocuments + 1);
					if (OpenDocuments < Evaluating.Length && char.IsWhiteSpace(Evaluating[OpenDocuments])) Indexes = true;

					return "";
				case ':':
					ServiceType = 2;
					OpenDocuments = checked(OpenDocuments + 1);
					return "";
				case '[':
					return TestSaveC(LinkMetaData, Evaluating, ref OpenDocuments);
				case ']': case '#': case '\'':
					break;
				default:
					// A column of an inner reference may also stand without brackets (Table[[#This Row],Qty]).
					int NameStart = OpenDocuments;
					while (OpenDocuments < Evaluating.Length && Evaluating[OpenDocuments] != ',' && Evaluating[OpenDocuments] != ':') OpenDocuments = checked(OpenDocuments + 1);
					return Evaluating.Substring(NameStart, OpenDocuments - NameStart).TrimEnd();
			}

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Evaluating[OpenDocuments], CreateMargin(OpenDocuments), TrySetValue3(Evaluating));
			return "";
		}

		/// <summary>
		/// Reads one bracketed item starting at its '[' and leaves the position after the closing
		/// ']'. An apostrophe copies the next character literally, so "[a']b]" yields "a]b". Text
		/// that runs out before a ']' throws.
		/// </summary>
		private string TestSaveC(TTableDefinition AllowEmpty, string BTreeMatches, ref int UpdateDelay)
		{
			UpdateDelay = checked(UpdateDelay + 1);
			string TableName = "";
			int Start = UpdateDelay;
			while (UpdateDelay < BTreeMatches.Length)
			{
				switch (BTreeMatches[UpdateDelay])
				{
					// An apostrophe escapes the next character, so ' followed by ] becomes a
					// literal ] in the name instead of closing it. An apostrophe as the last
					// character leaves the bracket unclosed.
					case '\'':
						if (checked(UpdateDelay + 1) >= BTreeMatches.Length) FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, TrySetValue3(BTreeMatches));
						int Count = checked(UpdateDelay - Start);
						if (Count > 0) TableName += BTreeMatches.Substring(Start, Count);
						TableName += BTreeMatches[checked(UpdateDelay + 1)];
						UpdateDelay = checked(UpdateDelay + 2);
						Start = UpdateDelay;
						break;
					case ']':
						Count = checked(UpdateDelay - Start);
						UpdateDelay = checked(UpdateDelay + 1);
						return TableName + BTreeMatches.Substring(Start, Count);
					default:
						UpdateDelay = checked(UpdateDelay + 1);
						break;
				}
			}
			FlxMessages.ThrowException(FlxErr.ErrMissingSquareBracket, TrySetValue3(BTreeMatches));
			return "";
		}

		/// <summary>
		/// Converts an offset inside the bracket text into a position in the whole reference by
		/// adding the table name length and one for the opening bracket. With table "T1" and offset
		/// 3 that gives 6.
		/// </summary>
		private int CreateMargin(int Param2)
		{
			return checked(Acquired.Length + 1 + Param2);
		}

		/// <summary>
		/// Only ids above zero count as found. With no table the id is -1 without an error, so
		/// parsing can finish before the table is known.
		/// </summary>
		private void Multiplication(string Frames, ExcelFile TrueBool, int RequestCountry, string HostScreen, TTableDefinition Jobdatamap, out int AddressLine)
		{
			if (Jobdatamap == null)
			{
				AddressLine = -1;
				return;
			}
			TTableColumnDefinition tc = Jobdatamap.ColumnFromName(HostScreen, TrueBool, RequestCountry);
			if (tc.Id > 0)
			{
				AddressLine = tc.Id;
				return;
			}
			AddressLine = -1;
			FlxMessages.ThrowException(FlxErr.ErrStructRefNoColumn, HostScreen, TrySetValue3(Frames));
		}

		/// <summary>
		/// Moves the position past whitespace and stops at the end of the text.
		/// </summary>
		private static void OnInlineInt32(string IsZero, ref int Orderings)
		{
			while(Orderings < IsZero.Length && char.IsWhiteSpace(IsZero[Orderings])) Orderings = checked(Orderings + 1);
		}
		
		/// <summary>
		/// Returns the error text when writing fails, and otherwise the table name followed by the
		/// written bracket contents.
		/// </summary>
		internal string TestCStringId(bool Quality, TTableDefinition Pooled, ExcelFile RoutePattern, int OptAttributes)
		{
			var Err = NoErr;
			string StructRef = TestSetByName(Quality, Pooled, RoutePattern, OptAttributes, out Err);
			if (Err != NoErr)	return TFormulaMessages.ErrString(Err);
			return TrySetValue3(StructRef);
		}

		/// <summary>
		/// Blank contents print as "Name[]", and anything else is wrapped in the formula's open and
		/// close tokens.
		/// </summary>
		private string TrySetValue3(string Manufacture)
		{
			if (Manufacture == null || Manufacture.Trim().Length == 0) return Acquired + "[]";
			return Acquired + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + Manufacture + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
		}

		/// <summary>
		/// Resolves the workbook, table and sheet the same way evaluation does, so the printed
		/// names come from the current table columns when it can be found.
		/// </summary>
		internal string TestTearDown(bool TrackingNumber, ExcelFile Permanant)
		{
			ExcelFile file;
			var Err = SetIsRootClass(Permanant, Detector, out file);
			TTableDefinition t = file == null? null: file.GetTable(ToolItem, true);
			int sheet = -1;
			if (file != null) sheet = file.GetTableSheet(ToolItem);

			return TestCStringId(TrackingNumber, t, file, sheet);
		}

		/// <summary>
		/// Writes sections in a fixed order, All, Headers, Data, Totals, then This Row, followed by
		/// the columns. "@" replaces "#This Row" when ProvenancePath is false. Column names come
		/// from the table by id, which reflects renamed columns, or from the stored names when
		/// there is no table or the id is unresolved.
		/// </summary>
		internal string TestSetByName(bool ProvenancePath, TTableDefinition Cancel, ExcelFile EventTimestamp, int Schedules, out TFlxFormulaErrorValue HandlePadding)
		{
			HandlePadding = NoErr;
			System.Text.StringBuilder f = new System.Text.StringBuilder();
			int NumArgs = 0;
			bool RequireBrackets = false;
			if ((SdkVersion.StringEqual & TStructRefSection.All) != 0) SetRole(ProvenancePath, f, "#All", false, ref NumArgs, ref RequireBrackets, false);
			if ((SdkVersion.StringEqual & TStructRefSection.Headers) != 0)	SetRole(ProvenancePath, f, "#Headers", false, ref NumArgs, ref RequireBrackets, false);
			if ((SdkVersion.StringEqual & TStructRefSection.Data) != 0)	SetRole(ProvenancePath, f, "#Data", false, ref NumArgs, ref RequireBrackets, false);
			if ((SdkVersion.StringEqual & TStructRefSection.Totals) != 0)	SetRole(ProvenancePath, f, "#Totals", false, ref NumArgs, ref RequireBrackets, false);
			
			if ((SdkVersion.StringEqual & TStructRefSection.ThisRow) != 0)
			{
				if (ProvenancePath) SetRole(ProvenancePath, f, "#This Row", false, ref NumArgs, ref RequireBrackets, false);
				else SetRole(ProvenancePath, f, "@", false, ref NumArgs, ref RequireBrackets, false);
			}

			if (!string.IsNullOrEmpty(SdkVersion.ComImport))
			{
				if (Cancel == null || SdkVersion.ShouldEmbedUrl < 0)
				{
					if (!string.IsNullOrEmpty(SdkVersion.ComImport))
					{
						SetRole(ProvenancePath, f, SdkVersion.ComImport, false, ref NumArgs, ref RequireBrackets, true);
						if (!string.IsNullOrEmpty(SdkVersion.KeyMap)) SetRole(ProvenancePath, f, SdkVersion.KeyMap, true, ref NumArgs, ref RequireBrackets, true);
					}
				}
				else
				{
					string n = ParseImpl(SdkVersion.ShouldEmbedUrl, Cancel, EventTimestamp, Schedules);
					// A stored id with no matching column now writes #REF! and reports ErrRef.
					if (string.IsNullOrEmpty(n))
					{
						HandlePadding = TFlxFormulaErrorValue.ErrRef;
						return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
					}

					SetRole(ProvenancePath, f, n, false, ref NumArgs, ref RequireBrackets, true);
					if (!string.IsNullOrEmpty(SdkVersion.KeyMap))
					{
						string n1 = ParseImpl(SdkVersion.HTBOTTOMLEFT, Cancel, EventTimestamp, Schedules);
						if (string.IsNullOrEmpty(n1))
						{
							HandlePadding = TFlxFormulaErrorValue.ErrRef;
							return TFormulaMessages.ErrString(TFlxFormulaErrorValue.ErrRef);
						}
						SetRole(ProvenancePath, f, n1, true, ref NumArgs, ref RequireBrackets, true);
					}
				}
			}
			// Adds back the surrounding spaces noted during parsing.
			if (SdkVersion.FalseBlock) return " " + f.ToString() + " ";
			return f.ToString();
		}

		private static string ParseImpl(int TokenNotFound, TTableDefinition Exporter, ExcelFile IsExpired, int IsLast)
		{
			return Exporter.ColumnFromId(TokenNotFound, IsExpired, IsLast).Name;
		}

		/// <summary>
		/// Appends one item. The first item is written bare, and bracketed only when it starts or
		/// ends with whitespace. The second item brackets the first (except "@") and each item
		/// after it is added as "[item]" after a separator. #Data then Qty gives "[#Data],[Qty]",
		/// and @ then Qty gives "@[Qty]".
		/// </summary>
		private void SetRole(bool MergeLayerDown, System.Text.StringBuilder Predicate, string RootElement, bool TextMarkers, ref int FeatureArgs, ref bool CuisinesIndian, bool ScanInterval)
		{
			if (FeatureArgs == 0)
			{
				string ColName = Assign(MergeLayerDown, RootElement, ScanInterval);

				if (ColName.Length > 0 && (char.IsWhiteSpace(ColName[0]) || char.IsWhiteSpace(ColName[checked(ColName.Length - 1)])))
				{
					ColName = "[" + ColName + "]";
					CuisinesIndian = true;
				}

				Predicate.Append(ColName);
				FeatureArgs = 1;
				return;
			}

			if (FeatureArgs == 1 && !CuisinesIndian && Predicate.ToString() != "@")
			{
				Predicate.Insert(0, "[");
				Predicate.Append(']');
			}

			FeatureArgs=checked(FeatureArgs+1);

			if (Predicate.ToString() != "@")
			{
				// A colon marks the last column; otherwise the comma style follows the spacing
				// seen when parsing.
				if (TextMarkers) Predicate.Append(':');
				else if (SdkVersion.AssetLinks) Predicate.Append(", ");
				else Predicate.Append(',');
			}
			
			Predicate.Append('[');
			Predicate.Append(Assign(MergeLayerDown, RootElement, ScanInterval));
			Predicate.Append(']');
		}

		/// <summary>
		/// Puts an apostrophe before each #, ', [, ] and @ in a column name, so "a#b" becomes
		/// "a'#b". When EventLogHTML is true, @ is left alone. Section keywords pass through
		/// unchanged.
		/// </summary>
		private string Assign(bool EventLogHTML, string ReadPreference, bool Accessor)
		{
			if (!Accessor) return ReadPreference;

			System.Text.StringBuilder BackINCloudF = null;
			int d = 0;
			for (int i = 0; i < ReadPreference.Length; i++)
			{
				switch (ReadPreference[i])
				{
					case '#':
					case '\'':
					case '@':
					case '[':
					case ']':
						if (EventLogHTML)
						{
							if (ReadPreference[i]!='@')
							{
								if (BackINCloudF == null) BackINCloudF = new System.Text.StringBuilder();
								BackINCloudF.Append(ReadPreference.Substring(d, checked(i - d)));
								BackINCloudF.Append('\'');
								// The segment start stays on the special character, so the next
								// copy includes it after the inserted apostrophe.
								d = i;
							}
						}
						else
						{
							if (BackINCloudF == null) BackINCloudF = new System.Text.StringBuilder();
							BackINCloudF.Append(ReadPreference.Substring(d, checked(i - d)));
							BackINCloudF.Append('\'');
							d=i;
						}
						break;
				}
			}

			if (BackINCloudF == null) return ReadPreference;

			if (d < ReadPreference.Length) BackINCloudF.Append(ReadPreference.Substring(d));
			return BackINCloudF.ToString();
		}

		/// <summary>
		/// Writes the value of ErrRef as a single byte to the stream.
		/// </summary>
		internal void Colours(Stream Relevant)
		{
			Relevant.WriteByte((byte)TFlxFormulaErrorValue.ErrRef);
		}

		#endregion
		
		/// <summary>
		/// Renames the table when the old name matches regardless of case, so later printing and
		/// lookups use the new name.
		/// </summary>
		internal override void GetCaretLine(string KnownTypes, string CustomerÆøå)
		{
			if (string.Equals(ToolItem, KnownTypes, StringComparison.OrdinalIgnoreCase)) ToolItem = CustomerÆøå;
		}
	}
#endregion
}
