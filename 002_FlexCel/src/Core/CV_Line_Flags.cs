/*
 * Implements worksheet functions as formula tokens: building references from text, row and column
 * queries, rounding and hyperbolic math, text case and code-point functions, concatenation,
 * currency text and number-in-words text. Each class overrides either a full Evaluate that pulls
 * its arguments from the token list, or a per-value hook that its base class calls after
 * converting the argument. Errors travel as TFlxFormulaErrorValue results, and
 * TFlxFormulaErrorValue.ErrorCode serves as the "no error" result of helper calls. CV_Line_Flags
 * turns text into one TCellRef or a pair of them, and AddPrefix reads the cells they span.
 * LabelSym32 reuses AddPrefix and relies on CV_Line_Flags.ReadResolution setting MapDefined on the
 * shared TEvalState when it returns an array of references.
 */
using System;

namespace FlexCel.Core
{


	/// <summary>
	/// Resolves text (a reference string, a defined name or a table reference) into cell
	/// references, and optionally into the values they hold.
	/// </summary>
	internal class CV_Line_Flags: TFunctionToken
	{
		internal CV_Line_Flags(int ChildPopup, TParsedTokenKind BufferSize, TFunctionAndCache UnderlyingList)
			: base(ChildPopup, BufferSize, UnderlyingList)
		{	}

		internal override object Evaluate(TParsedTokenList SelectionBrush, TFormulaCellContext SelectedIndex, TRangeAggregator TextProvider, TEvalState InnerScheduler, TEvaluationId Unique)
		{
			// ReadResolution yields either an array (one entry per input when evaluated in array
			// mode) or a single reference result that still has to be dereferenced.
			object a = ReadResolution(SelectionBrush, SelectedIndex, InnerScheduler, Unique);
			if (a is object[,])
			{
				return (object[,])a;
			}

			return AddPrefix(SelectedIndex, TextProvider, InnerScheduler, Unique, a);
		}

		/// <summary>
		/// Splits a reference result into its two corner cells and asks the range aggregator to
		/// read that block. Both corners must come from the same workbook, otherwise the result is
		/// #REF!; an error passed in is returned unchanged.
		/// </summary>
		public static object AddPrefix(TFormulaCellContext ClassOrder, TRangeAggregator DataWorkQ, TEvalState BaseDate, TEvaluationId Issuer, object Briefcase)
		{
			TCellRef TheColsTop;
			TCellRef TheRowsTop;
			TFlxFormulaErrorValue TEr = TParsedToken.UnApply(Briefcase, out TheColsTop, out TheRowsTop, TFlxFormulaErrorValue.ErrRef);
			if (TEr != TFlxFormulaErrorValue.ErrorCode) return TEr;

			// The child context is switched to the workbook of the first corner, so names and
			// values are read from the file the reference points into rather than from the calling
			// cell's file.
			TFormulaCellContext newAr = ClassOrder.CreateMenu();
			newAr.Bootstrapper(TheColsTop.Defaulto);

			if (TheColsTop.Defaulto != TheRowsTop.Defaulto) return TFlxFormulaErrorValue.ErrRef;

			return DataWorkQ.RunProcess(newAr, TheColsTop.ProgramStart, TheColsTop.FireMethod, TheRowsTop.FireMethod,
				TheColsTop.GetterRole, TheColsTop.Scrollable, TheRowsTop.GetterRole, TheRowsTop.Scrollable, BaseDate, Issuer);
		}
		/// <summary>
		/// Splits a name at its last external-reference separator. A sheet prefix sets AppContainer
		/// to that sheet's index and marks the name as sheet-local; a prefix that is not a sheet
		/// but matches a namespace swaps SymReader to that workbook with sheet 0. A prefix matching
		/// neither returns false. A separator at position 0 or no separator leaves the whole string
		/// as the name, not local.
		/// </summary>
		private static bool DoEdge1(ref ExcelFile SymReader, string ContextKey, ref int AppContainer, out string TextBrush, out bool PeopleList)
		{

			TextBrush = null;
			int TheSheetName = ContextKey.LastIndexOf(ClientBase.Within(TFormulaToken.fmExternalRef), StringComparison.Ordinal);
			if (TheSheetName > 0)
			{ //local ref
				PeopleList = true;
				string TheNameSpace = ContextKey.Substring(0, TheSheetName);
				AppContainer = SymReader.GetSheetIndex(TheNameSpace, false);

				if (AppContainer < 1)
				{ //maybe its a namespace
					ExcelFile TempBook = SymReader.GetNamespaces(TheNameSpace);
					if (TempBook != null)
					{
						SymReader = TempBook;
						AppContainer = 0;
						PeopleList = false;
						TextBrush = ContextKey.Substring(TheSheetName + 1);
						return true;
					}
					return false;
				}
				TextBrush = ContextKey.Substring(TheSheetName + 1);
			}
			else
			{
				PeopleList = false;
				TextBrush = ContextKey;
			}
			return true;
		}

		/// <summary>
		/// Looks up a defined name, trying the cell's sheet scope first, then global scope only
		/// when the name was not sheet-qualified, then a table reference. A book part that names no
		/// known namespace gives null, which the caller turns into #REF!.
		/// </summary>
		private static object TestPopFirst(TFormulaCellContext IsEmptyTag, out ExcelFile MapPathsToWeb, string ReadOnly)
		{
			MapPathsToWeb = IsEmptyTag.Workbook;
			string Book;
			string Name;
			StepOutCommand.MockMethod(ReadOnly, out Book, out Name);

			if (Book != null)
			{
				MapPathsToWeb = IsEmptyTag.Workbook.GetNamespaces(Book);
			}

			if (MapPathsToWeb == null) return null;

			int ActiveSheet = IsEmptyTag.AlwaysShowUi;
			string TheTableName;
			bool PeopleList;
			if (!DoEdge1(ref MapPathsToWeb, Name, ref ActiveSheet, out TheTableName, out PeopleList)) return null;

			object TheRangeName = MapPathsToWeb.GetNamedRange(TheTableName, -1, ActiveSheet);
			if (TheRangeName == null && !PeopleList) TheRangeName = MapPathsToWeb.GetNamedRange(TheTableName, -1, 0);
			if (TheRangeName == null) TheRangeName = OnInlineSByte(IsEmptyTag, MapPathsToWeb, TheTableName, ReadOnly);

			return TheRangeName;
		}

		/// <summary>
		/// Resolves a table-style reference by evaluating a Reflector on the table, with a fresh
		/// evaluation state so the caller's array flags are untouched. Only a two-corner result
		/// becomes a named range, with its sheet taken from the first corner; anything else that is
		/// not an error gives null.
		/// </summary>
		private static object OnInlineSByte(TFormulaCellContext LongPrimitiveN, ExcelFile IsNonVariant, string IsLiteral, string SortDirection)
		{
			if (string.IsNullOrEmpty(SortDirection)) return null;
			string ColumnName;
			string KeyColumnName;
			// The full original text in SortDirection is passed to the Reflector, while the split
			// parts come from the name alone.
			OnUpdate(IsLiteral, out ColumnName, out KeyColumnName);
			if (!IsNonVariant.HasTable(ColumnName)) return null;

			Reflector newCols = new Reflector(IsNonVariant, -1, ColumnName, KeyColumnName, SortDirection, 0, false);
			TFormulaCellContext c = LongPrimitiveN.CreateMenu();
			c.Bootstrapper(IsNonVariant);
			object r = newCols.ReadResolution(null, c, new TEvalState(), default(TEvaluationId));
			if (r is TFlxFormulaErrorValue) return r;
			TCellRef[] a = r as TCellRef[];

			if (a != null && a.Length == 2)
			{
				return new TXlsNamedRange(string.Empty, 0, a[0].FireMethod, a[0].GetterRole, a[0].Scrollable, a[1].GetterRole, a[1].Scrollable, 0);
			}
			return null;
		}

		/// <summary>
		/// Cuts the text at the first fmWorkbookOpen token character and drops the final character
		/// of the rest. Example: length 9 with the separator at index 3 gives the first 3
		/// characters as the table part and the 4 characters at indexes 4 to 7 as the key part.
		/// Without the separator the key part is empty.
		/// </summary>
		private static void OnUpdate(string EmitCount, out string HeaderFontSize, out string KeyUpdates)
		{
			int MinDigits = EmitCount.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen));
			if (MinDigits < 0)
			{
				HeaderFontSize = EmitCount;
				KeyUpdates = string.Empty;
				return;
			}

			HeaderFontSize = EmitCount.Substring(0, MinDigits);
			KeyUpdates = EmitCount.Substring(MinDigits + 1, EmitCount.Length - MinDigits - 2);
		}

		/// <summary>
		/// With two arguments the token list yields the style flag before the reference text, so
		/// the flag is evaluated first. An error in the flag takes precedence over an error in the
		/// text.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList RequestEmail, TFormulaCellContext OnKeyword, TEvalState LastMember, TEvaluationId TrackingCommit)
		{
			bool FirstWildRow = true;
			object CountT = null;
			if (FArgCount > 1)
			{
				object TheReference = RequestEmail.EvaluateNext(OnKeyword, LastMember, TrackingCommit);
				if (TheReference is TFlxFormulaErrorValue) CountT = TheReference;

				if (CountT == null)
				{
					// A flag that cannot be read as a boolean becomes #VALUE!, but evaluation
					// continues so the text argument is still consumed from the list.
					if (!TParsedToken.UpdateSeats(TheReference, out FirstWildRow))
					{
						CountT = TFlxFormulaErrorValue.ErrValue;
					}
				}
			}

			object TheArea = RequestEmail.EvaluateNext(OnKeyword, LastMember, TrackingCommit);
			if (TheArea is TFlxFormulaErrorValue)
			{
				if (CountT != null) return CountT;
				return TheArea;
			}

			// In array mode each element of an array of texts is resolved on its own. A flag error
			// fills every slot. MapDefined tells callers such as LabelSym32 that the array holds
			// references rather than values.
			if (OnKeyword.TimerMessages && LastMember.Unrecognized)
			{
				object[,] refs = TheArea as object[,];
				if (refs != null)
				{
					object[,] resultArray = new object[refs.GetLength(0), refs.GetLength(1)];
					for (int r = 0; r < resultArray.GetLength(0); r++)
					{
						for (int c = 0; c < resultArray.GetLength(1); c++)
						{
							if (CountT != null)
							{
								resultArray[r, c] = CountT;
							}
							else
							{
								resultArray[r, c] = SetSortMode(OnKeyword, FirstWildRow, refs[r, c]);
							}
						}
					}
					LastMember.MapDefined = true;
					return resultArray;
				}
			}

			if (CountT != null) return CountT;
			return SetSortMode(OnKeyword, FirstWildRow, TheArea);
		}

		/// <summary>
		/// Parses one value as an A1 or R1C1 reference, falling back to defined names and table
		/// references. A single cell gives one TCellRef and a block gives a two-element array. Any
		/// failure or exception ends as #REF!.
		/// </summary>
		private static object SetSortMode(TFormulaCellContext SourceVersion, bool BottomFrames, object GridFileInfo)
		{
			//If we have an error lets end immediately;
			if (GridFileInfo is TFlxFormulaErrorValue) return GridFileInfo;

			GridFileInfo = TParsedToken.ReadFile(GridFileInfo, SourceVersion.Dates1904);
			try
			{
				string ColumnOperator = ReactiveList.ValueToText(GridFileInfo);
				int SheetIndex;
				int FirstSheetIndex;
				int Top;
				int Left;
				int Bottom;
				int Right;
				ExcelFile File;
				string ErrChar;

				TCellRef GivenCodeThen;
				TCellRef GivenCodeThen2;

				// The two base offsets are the calling cell's 1-based row and column, which
				// relative R1C1 text is resolved against.
				if (!StepOutCommand.InSearch1(SourceVersion.Workbook, ColumnOperator, SourceVersion.AlwaysShowUi, out File,
					out ErrChar, out SheetIndex, out FirstSheetIndex, out Top, out Left, out Bottom, out Right,
					BottomFrames ? TReferenceStyle.A1 : TReferenceStyle.R1C1,
					SourceVersion.Emails + SourceVersion.GssymStream + 1,
					SourceVersion.EmptyTypes + SourceVersion.IsAbstract + 1))
				{
					object n;
					TXlsNamedRange ExList;
					n = TestPopFirst(SourceVersion, out File, ColumnOperator);
					if (n is TFlxFormulaErrorValue) return n;
					ExList = n as TXlsNamedRange;
					// A name counts only when it is bound to a sheet (SheetIndex above 0), so
					// names without a sheet give #REF!.
					if (ExList != null && ExList.SheetIndex > 0)
					{
						SheetIndex = ExList.SheetIndex;
						FirstSheetIndex = ExList.SheetIndex;
						Top = ExList.Top;
						Left = ExList.Left;
						Bottom = ExList.Bottom;
						Right = ExList.Right;

					}
					else
					{
						return TFlxFormulaErrorValue.ErrRef;
					}
				}

				// Both corners are range-checked before any TCellRef is built, so out-of-bounds
				// text never produces a reference.
				if (!TParsedToken.ReadUTF8String(SheetIndex, Top, Left)) return TFlxFormulaErrorValue.ErrRef;
				if (!TParsedToken.ReadUTF8String(FirstSheetIndex, Bottom, Right)) return TFlxFormulaErrorValue.ErrRef;

				GivenCodeThen = new TCellRef(File, SheetIndex, Top, Left);
				if (SheetIndex == FirstSheetIndex && Top == Bottom && Left == Right) return GivenCodeThen;
				GivenCodeThen2 = new TCellRef(File, FirstSheetIndex, Bottom, Right);

				return new TCellRef[] { GivenCodeThen, GivenCodeThen2 };
			}
			catch (Exception)
			{
			}
			return TFlxFormulaErrorValue.ErrRef;
		}
	}

	/// <summary>
	/// Returns row numbers. With no argument it gives the calling cell's row, or a column of
	/// consecutive rows when MockLog asks for more than one row.
	/// </summary>
	internal sealed class MiscExtensions : TFunctionToken
	{
		internal MiscExtensions(int LinesRenderer, TParsedTokenKind NotBetween, TFunctionAndCache SpaRoom14)
			: base(LinesRenderer, NotBetween, SpaRoom14)
		{	}

		internal override object Evaluate(TParsedTokenList MainAssembly, TFormulaCellContext HasInput, TRangeAggregator Network, TEvalState Privacy, TEvaluationId ToolName)
		{
			if (FArgCount == 0)
			{
				int ColCount = 1;
				int RowCount = HasInput.MockLog;
				// ColCount is fixed at 1, so the array is built only when MockLog is 2 or more.
				// Example: a base of 4 and MockLog 3 give {5;6;7}.
				if (RowCount <= 0 || ColCount == 1 && RowCount == 1)
				{
					return (double)(HasInput.Emails + HasInput.GssymStream + 1); //This is called ROW(), with no args
				}

				object[,] RowArray = new object[RowCount, ColCount];
				for (int r = 0; r < RowCount; r++)
				{
					for (int c = 0; c < ColCount; c++)
					{
						RowArray[r, c] = (double)(HasInput.Emails + HasInput.GssymStream + r + 1);
					}
				}
				return RowArray;
			}

			TCellRef GivenCodeThen;
			TCellRef GivenCodeThen2;
			object[,] InArray;
			TFlxFormulaErrorValue TEr = TParsedToken.CloseTarget(MainAssembly, HasInput, Privacy, ToolName, out GivenCodeThen, out GivenCodeThen2, out InArray, false);

			if (TEr != TFlxFormulaErrorValue.ErrorCode) return TEr;
			// In array mode it returns every row from the first corner to the last as a one-column
			// array; otherwise only the first corner's row.
			if (HasInput.TimerMessages)
			{
				object[,] ar = new object[GivenCodeThen2.GetterRole - GivenCodeThen.GetterRole + 1, 1];
				for (int i = GivenCodeThen.GetterRole; i <= GivenCodeThen2.GetterRole; i++)
				{
					ar[i - GivenCodeThen.GetterRole, 0] = (double)i;
				}
				return TParsedToken.SetFullName(ar);
			}
			return (double)GivenCodeThen.GetterRole;
		}
	}


	/// <summary>
	/// Returns the Master value of the argument's CastExpression, with null or 0 reported as
	/// #NULL!.
	/// </summary>
	internal sealed class FieldGetter : TFunctionToken
	{
		internal FieldGetter(int DefaultAccents, TParsedTokenKind AddReferences, TFunctionAndCache IsUnrealized)
			: base(DefaultAccents, AddReferences, IsUnrealized)
		{	}

		internal override object Evaluate(TParsedTokenList AdjustLocation, TFormulaCellContext ConferenceDao, TRangeAggregator WriteRole, TEvalState CurrentMember, TEvaluationId IsParameter)
		{
			CastExpression InArg;
			object[,] inputArray = null;
			TFlxFormulaErrorValue TEr = TParsedToken.RunEmbedded(AdjustLocation, ConferenceDao, CurrentMember, IsParameter, out InArg, out inputArray, false);
			if (TEr != TFlxFormulaErrorValue.ErrorCode) return TEr;

			if (InArg == null || InArg.Master == 0) return TFlxFormulaErrorValue.ErrNull;
			return InArg.Master;
		}
	}

	/// <summary>
	/// Counts columns: the corner span for a reference, or the second dimension of an array
	/// argument.
	/// </summary>
	internal sealed class OutputWriter : TFunctionToken
	{
		internal OutputWriter(TParsedTokenKind Sources, TFunctionAndCache Mimetypes)
			: base(1, Sources, Mimetypes)
		{	}

		internal override object Evaluate(TParsedTokenList PreviousNodes, TFormulaCellContext NumberUpdated, TRangeAggregator HasCoordinates, TEvalState ClassSize, TEvaluationId NameStyle)
		{
			TCellRef FirstCell = null;
			TCellRef LastCell = null;
			object[,] refs = null;
			TFlxFormulaErrorValue TEr = TParsedToken.CloseTarget(PreviousNodes, NumberUpdated, ClassSize, NameStyle, out FirstCell, out LastCell, out refs, true);
			if (TEr != TFlxFormulaErrorValue.ErrorCode) return TEr;
			if (FirstCell != null)
			{
				// A span across workbooks or sheets has no single column count, so it is #REF!.
				// Abs keeps the count positive when the corners come in reverse order, e.g.
				// columns 7 and 3 give 5.
				if (FirstCell.Defaulto != LastCell.Defaulto || FirstCell.FireMethod != LastCell.FireMethod) return TFlxFormulaErrorValue.ErrRef;
				return Math.Abs(LastCell.Scrollable - FirstCell.Scrollable) + 1;
			}
			else if (refs != null)
			{
				return refs.GetLength(1);
			}
			return TFlxFormulaErrorValue.ErrRef;
		}
	}

	/// <summary>
	/// Reads up to three numbers by array position and passes them on to
	/// SecurityBuffer.SetForeground, short-circuiting to 0 when either r or c is zero.
	/// </summary>
	internal sealed class UnamespaceSym : NullExpression
	{
		internal UnamespaceSym(int IsInitialized, TParsedTokenKind Buttons, TFunctionAndCache ByStreams)
			: base(IsInitialized, Buttons, ByStreams)
		{	}

		protected override object VisitFieldSig(double[] HandlerDef, bool NewScreenshot)
		{
			double r;
			double c = 1;
			bool SVInitNoIndex = false;
			// With three values, index 2 is r, index 1 is c and index 0 is the flag. With two,
			// index 1 is r and index 0 is c. With one, c stays 1.
			if (HandlerDef.Length > 2)
			{
				r = HandlerDef[2];
				c = HandlerDef[1];
				SVInitNoIndex = HandlerDef[0] != 0;
			}
			else if (HandlerDef.Length > 1)
			{
				r = HandlerDef[1];
				c = HandlerDef[0];
			}
			else
			{
				r = HandlerDef[0];
			}
			if (c == 0) return 0;
			if (r == 0) return 0;
			return SecurityBuffer.SetForeground(c, r, SVInitNoIndex);
		}
	}

	/// <summary>
	/// Rounds away from zero to a whole number.
	/// </summary>
	internal sealed class IntHashTable : Point2D
	{
		internal IntHashTable(TParsedTokenKind AsBsonNull, TFunctionAndCache YieldToken)
			: base(AsBsonNull, YieldToken)
		{ }
		/// <exclude/>
		protected override double ToDocument(double DotToken)
		{
			// Inside these bounds the value goes through decimal, which keeps at most 15
			// significant digits, so binary noise such as 2.0000000000000004 becomes 2 and rounds
			// to 2 instead of 3. The bounds keep the value within what decimal can hold; zero and
			// extreme values skip the conversion.
			if (DotToken > -1E20 && DotToken < 1E20 && (DotToken > 1E-20 || DotToken < -1E-20))
			{
				decimal r1 = Convert.ToDecimal(DotToken);
				if (r1 > 0) return Math.Ceiling(Convert.ToDouble(r1));
				return Math.Floor(Convert.ToDouble(r1));
			}

			if (DotToken > 0) return Math.Ceiling(Convert.ToDouble(DotToken));
			return Math.Floor(Convert.ToDouble(DotToken));
		}
	}

	/// <summary>
	/// Rounds away from zero to a whole number, then moves one more step away from zero whenever
	/// the subclass predicate StartDelayed accepts that whole number.
	/// </summary>
	internal abstract class GenericImpl : TUnaryNumberFunction
	{
		internal GenericImpl(TParsedTokenKind HookFormSubmit, TFunctionAndCache SigningHost)
			: base(HookFormSubmit, SigningHost)
		{	}

		protected abstract bool StartDelayed(double EventSourcing);
		protected override object MinusKey1(double UrlCategory, bool Overview)
		{
			double r = 0;
			if (UrlCategory > 0)
			{
				r = Math.Ceiling(UrlCategory);
			}
			else
			{
				r = Math.Floor(UrlCategory);
			}
			// Example: -2.5 floors to -3; if StartDelayed(-3) is true the result is -4. Zero
			// counts as non-negative, so an accepted 0 becomes 1.
			if (StartDelayed(r))
			{
				if (r < 0)
				{
					r--;
				}
				else
				{
					r++;
				}
			}
			return r;
		}
	}

	internal sealed class UIRequest : TUnaryNumberFunction
	{
		internal UIRequest(TParsedTokenKind LogsDir, TFunctionAndCache NotMapped2)
			: base(LogsDir, NotMapped2)
		{	}

		protected override object MinusKey1(double SubName, bool DataType)
		{
			// 0 is rejected too, as Log would return negative infinity for it.
			if (SubName <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log(SubName);
		}
	}

	/// <summary>
	/// Base-10 logarithm, with the same rule as UIRequest: zero and negatives give #NUM!.
	/// </summary>
	internal sealed class NullIdChecker : TUnaryNumberFunction
	{
		internal NullIdChecker(TParsedTokenKind ServerHi, TFunctionAndCache LoggerOrdinal)
			: base(ServerHi, LoggerOrdinal)
		{	}

		protected override object MinusKey1(double LocalVariables, bool IsBackground)
		{
			if (LocalVariables <= 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log10(LocalVariables);
		}
	}

	internal sealed class SqlBlobStorage : TUnaryNumberFunction
	{
		internal SqlBlobStorage(TParsedTokenKind EventId, TFunctionAndCache ExtentWidth)
			: base(EventId, ExtentWidth)
		{	}

		protected override object MinusKey1(double Browser, bool RegisterText)
		{
			// Math.Sign returns an int, so it is cast to keep the result a double like the other
			// numeric results.
			return (double)Math.Sign(Browser);
		}
	}

	/// <summary>
	/// Truncates toward zero, keeping the number of decimals given by the optional second argument.
	/// As in CV_Line_Flags, the optional argument comes off the token list first.
	/// </summary>
	internal sealed class ProxyOptions : TFunctionToken
	{
		internal ProxyOptions(int PathResolver, TParsedTokenKind Window, TFunctionAndCache Surname)
			: base(PathResolver, Window, Surname)
		{	}

		internal override object Evaluate(TParsedTokenList StartingFrom, TFormulaCellContext Requires, TRangeAggregator CreateStream, TEvalState Manager, TEvaluationId KeyContainer)
		{
			double digits = 0;
			if (FArgCount > 1)
			{
				object o2 = StartingFrom.EvaluateNext(Requires, Manager, KeyContainer);
				if (o2 is TFlxFormulaErrorValue) return o2;
				if (!TParsedToken.Whitespace(o2, out digits, Requires.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			}

			object o1 = StartingFrom.EvaluateNext(Requires, Manager, KeyContainer);
			if (o1 is TFlxFormulaErrorValue) return o1;
			double n;
			if (!TParsedToken.Whitespace(o1, out n, Requires.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// A zero divisor means plain integer truncation. Otherwise the magnitude is scaled,
			// floored and scaled back in decimal, then the sign is restored. Example: a divisor of
			// 100 turns -3.14159 into floor(314.159)/100 = 3.14, then -3.14.
			decimal div = TParsedToken.PrintString(digits);
			if (div == 0) return (double)(Math.Floor(Math.Abs(n))) * Math.Sign(n);

			return (double)(decimal.Floor((decimal)(Math.Abs(n)) * div) / div) * Math.Sign(n);
		}
	}

	internal sealed class GenDelegate : Magazine
	{
		internal GenDelegate(TParsedTokenKind Option, TFunctionAndCache UsingAliases)
			: base(Option, UsingAliases)
		{	}

		/// <summary>
		/// Rejects a zero first argument with a positive second one. Example: 3 and 2 become
		/// RemoveFlag(4, 2).
		/// </summary>
		protected override object OnAgeChanged(long Normal, long RedirectUrl)
		{
			if (Normal == 0 && RedirectUrl > 0) return TFlxFormulaErrorValue.ErrNum;
			return NormalRequest.RemoveFlag(Normal + RedirectUrl - 1, Normal - 1);
		}
	}

	/// <summary>
	/// Spells an amount as Thai-language words for a currency unit and its hundredth sub-unit,
	/// built from the digit-word and place-value-word tables below.
	/// </summary>
	internal sealed class GeoNearOptions : TUnaryNumberFunction
	{
		/// <summary>
		/// Digit words indexed by digit value; index 0 is empty because zero digits are skipped.
		/// </summary>
		private static readonly string[] OffTarget = new string[] { "", "หนึ่ง", "สอง", "สาม", "สี่", "ห้า", "หก", "เจ็ด", "แปด", "เก้า" };
		/// <summary>
		/// Place-value words indexed by position from the right, up to 6. Index 6 also separates
		/// 6-digit groups.
		/// </summary>
		private static readonly string[] VarName = new string[] { "", "สิบ", "ร้อย", "พัน", "หมื่น", "แสน", "ล้าน" };

		private const string YyRindex="บาท";
        private const string ReceiveQueue = "สตางค์";
        private const string BusyWatch = "ลบ";
        private const string INTERFACE = "ถ้วน";
        private const string IfPossible = "ศูนย์";
        private const string RoleId = "เอ็ด";
        private const string CacheAction = "ยี่";

		internal GeoNearOptions(TParsedTokenKind InvalidSlug, TFunctionAndCache Converted)
			: base(InvalidSlug, Converted)
		{	}

		protected override object MinusKey1(double FixedValue, bool ManagedType)
		{
			return OpenViewStream(FixedValue);
		}

		/// <summary>
		/// Writes one group of at most six digits. "0" alone becomes the zero word. Zero digits are
		/// skipped. A final 1 in a multi-digit group takes the special RoleId word. In the tens
		/// place, 2 takes the CacheAction word and 1 takes no digit word. Each nonzero digit is
		/// followed by its place word. Example: "21" gives CacheAction, the tens place word, then
		/// RoleId and an empty place word.
		/// </summary>
		private static void TestUnsetArray(string RequestedScope, System.Text.StringBuilder IsInUpdate)
		{
			if (RequestedScope == "0")
			{
				IsInUpdate.Append(IfPossible);
				return;
			}

			for (int i = 0; i < RequestedScope.Length; i++)
			{
				int p = RequestedScope[i] - '0';
				if (p != 0)
				{
					if (i == RequestedScope.Length - 1 && p == 1 && RequestedScope.Length > 1)
					{
						IsInUpdate.Append(RoleId);
					}
					else if (i == RequestedScope.Length - 2 && p <=2)
					{
						if (p == 2) IsInUpdate.Append(CacheAction);
					}
					else
					{
						IsInUpdate.Append(OffTarget[p]);
					}
					IsInUpdate.Append(VarName[RequestedScope.Length - i - 1]);
				}
			}
		}

		/// <summary>
		/// Splits a digit string into six-digit groups from the right, with the leftmost group
		/// holding the remainder. Example: 8 digits give l = ((8-1)%6)+1 = 2, so "12" is written,
		/// then VarName[6], then "345678".
		/// </summary>
		private static void LogicalOrTest(string OnDeserialized, System.Text.StringBuilder ProjectionId)
		{
			if (OnDeserialized.Length == 0) return;
			int l = ((OnDeserialized.Length - 1) % 6) + 1;
			int p = 0;
			for (;;)
			{
				TestUnsetArray(OnDeserialized.Substring(p, l), ProjectionId);
				p += l;
				if (p >= OnDeserialized.Length) break;
				l = 6;
				ProjectionId.Append(VarName[6]);
			}
		}

	    public static object OpenViewStream(double BindableWidth)
		{
			System.Text.StringBuilder Output = new System.Text.StringBuilder();
			if (BindableWidth < 0) Output.Append(BusyWatch);

			// Formatting with "0.00" in the invariant culture rounds to two decimals and
			// guarantees a '.' separator. Any non-digit in either part gives #NUM!.
			string tmp = Math.Abs(BindableWidth).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			int intDigits = tmp.IndexOf('.');
			string intPart = tmp.Substring(0, intDigits);
			for (int i = 0; i < intPart.Length; i++)
			{
				if (!Char.IsDigit(intPart[i])) return TFlxFormulaErrorValue.ErrNum;
			}
			string decPart = tmp.Substring(intDigits + 1);

			for (int i = 0; i < decPart.Length; i++)
			{
                if (!char.IsDigit(decPart[i])) return TFlxFormulaErrorValue.ErrNum;
			}

			// The integer words are skipped for amounts below 1 that have a fraction, so 0.50 has
			// only sub-unit words, while 0.00 still writes the zero word and the unit word.
			if (intPart != "0" || decPart == "00")
			{
				LogicalOrTest(intPart, Output);
				if (Output.Length > 0) Output.Append(YyRindex);
			}

			if (decPart == "00") Output.Append(INTERFACE); //special case for no decimals
			else
			{
				// A leading zero is removed so that "05" is read as a single 5 and not as a tens
				// digit.
				if (decPart.StartsWith("0")) decPart = decPart.Substring(1);
				LogicalOrTest(decPart, Output);
				Output.Append(ReceiveQueue);
			}

			return Output.ToString();
		}
	}


	/// <summary>
	/// Converts degrees to radians; 180 gives pi.
	/// </summary>
	internal sealed class ReplyMessage : TUnaryNumberFunction
	{
		internal ReplyMessage(TParsedTokenKind Variables, TFunctionAndCache NetType)
			: base(Variables, NetType)
		{	}

		protected override object MinusKey1(double InToken, bool AppSecret)
		{
			return (InToken * Math.PI) / 180;
		}
	}

	/// <summary>
	/// Converts radians to degrees; pi gives 180.
	/// </summary>
	internal sealed class MapperRegistry : TUnaryNumberFunction
	{
		internal MapperRegistry(TParsedTokenKind UpdateDelay, TFunctionAndCache IsString)
			: base(UpdateDelay, IsString)
		{	}

		protected override object MinusKey1(double Executor, bool JobTitle)
		{
			return (Executor / Math.PI) * 180;
		}
	}

	internal sealed class HostBase : TUnaryNumberFunction
	{
		internal HostBase(TParsedTokenKind ShowLogo, TFunctionAndCache HasSecurity)
			: base(ShowLogo, HasSecurity)
		{	}

		/// <summary>
		/// Inverse hyperbolic sine by ln(x + sqrt(1 + x^2)).
		/// </summary>
		protected override object MinusKey1(double FalseBool, bool IsIterator)
		{
			return Math.Log(FalseBool + Math.Sqrt(1 + (FalseBool * FalseBool)));
		}
	}

	internal sealed class HslColor : TUnaryNumberFunction
	{
		internal HslColor(TParsedTokenKind SpaWaxing, TFunctionAndCache OffsetWidth)
			: base(SpaWaxing, OffsetWidth)
		{	}

		/// <summary>
		/// Hyperbolic cotangent. The two exponentials are equal only at 0, where the denominator
		/// would be zero, so that case returns #DIV/0!.
		/// </summary>
		protected override object MinusKey1(double CacheFilename, bool TotalBytesSent)
		{
			double expp = Math.Exp(CacheFilename);
			double expn = Math.Exp(-CacheFilename);
			if (expp == expn) return TFlxFormulaErrorValue.ErrDiv0;

			return (expp + expn) / (expp - expn);
		}
	}

	internal sealed class RogueUser : TUnaryNumberFunction
	{
		internal RogueUser(TParsedTokenKind PurgingStore, TFunctionAndCache BrokerID)
			: base(PurgingStore, BrokerID)
		{	}

		protected override object MinusKey1(double DefaultLayout, bool IsSubClass)
		{
			// Inverse hyperbolic cotangent, defined only for |x| > 1; 1, -1 and everything between
			// give #NUM!.
			if (Math.Abs(DefaultLayout) <= 1) return TFlxFormulaErrorValue.ErrNum;

			return Math.Log((1 + DefaultLayout) / (DefaultLayout - 1)) / 2;
		}
	}

	/// <summary>
	/// Base for functions taking an optional text argument and an optional integer argument.
	/// </summary>
	internal abstract class Callback : TFunctionToken
	{
		protected Callback(int EffectData, TParsedTokenKind ParsedValue, TFunctionAndCache ColonToken)
			: base(EffectData, ParsedValue, ColonToken)
		{	}

		internal override object Evaluate(TParsedTokenList Scores, TFormulaCellContext HardwareId, TRangeAggregator FoldingManager, TEvalState DECREASING, TEvaluationId CanAccept)
		{
			// defValues is passed by reference to DeployElevated with a string at index 0 and the
			// int 1 at index 1, matching the casts made in SetPinvokeMap.
			object[] defValues = new object[] { string.Empty, 1 };
			return DeployElevated(Scores, HardwareId, DECREASING, CanAccept, FArgCount, ref defValues, new Wrapper1[] {Wrapper1.HttpPortJson, Wrapper1.AllowMutiple}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext TextAlignment, object[] MergePolicy)
		{
			return GetRealObject((string)MergePolicy[0], (int)MergePolicy[1]);
		}

		internal abstract object GetRealObject(string EndPointIndex, int Negotiate);
	}

	internal sealed class PersonOne : TwoExtension
	{
		internal PersonOne(TParsedTokenKind Secure, TFunctionAndCache RefNum)
			: base(Secure, RefNum)
		{	}

		protected override object WriteModifiers(string DisplayTime, bool KeepFileOpen)
		{
			// ToUpper with no culture uses the current culture's casing rules.
			return DisplayTime.ToUpper();
		}
	}

	internal sealed class PingController : TwoExtension
	{
		internal PingController(TParsedTokenKind ConnectionPool, TFunctionAndCache TestCollection)
			: base(ConnectionPool, TestCollection)
		{	}

		protected override object WriteModifiers(string SiteBase, bool Folder)
		{
			// Capitalises the first character of each run of letters and lowercases the rest of
			// the run. Example: "hello wORLD o'neil" becomes "Hello World O'Neil", since the
			// apostrophe is not a letter. Changing case never changes IsLetter, so reading the
			// already modified previous character is fine.
			char[] Res = SiteBase.ToCharArray();
			for (int i = 0; i < Res.Length; i++)
			{
				if (i > 0 && char.IsLetter(Res[i - 1]))
				{
					Res[i] = char.ToLower(Res[i]);
				}
				else
				{
					Res[i] = char.ToUpper(Res[i]);
				}
			}
			return new string(Res);
		}
	}

	internal sealed class AstNode : TwoExtension
	{
		internal AstNode(TParsedTokenKind RequestGender, TFunctionAndCache Scopes)
			: base(RequestGender, Scopes)
		{	}

		protected override object WriteModifiers(string IsReachable, bool MasterKey)
		{
			// String.Trim removes only leading and trailing white space; runs of spaces inside the
			// text stay as they are.
			return IsReachable.Trim();
		}
	}

	internal sealed class FieldAccessor : TwoExtension
	{
		internal FieldAccessor(TParsedTokenKind IndexBounds, TFunctionAndCache Longitude)
			: base(IndexBounds, Longitude)
		{	}

		protected override object WriteModifiers(string Matchers, bool EmailHash)
		{
			return Matchers;
		}
	}

	internal sealed class SslSettings : TwoExtension
	{
		internal SslSettings(TParsedTokenKind RouteIterator, TFunctionAndCache MiddleName)
			: base(RouteIterator, MiddleName)
		{	}

		protected override object WriteModifiers(string SmtpPort, bool CacheControl)
		{
			// Returns the code point of the first character, combining a surrogate pair into one
			// value; empty text gives #VALUE!.
			if (SmtpPort == null || SmtpPort.Length <= 0) return TFlxFormulaErrorValue.ErrValue;
			return char.ConvertToUtf32(SmtpPort, 0);
		}
	}

	internal sealed class SetExpr : TUnaryNumberFunction
	{
		internal SetExpr(TParsedTokenKind SomeString, TFunctionAndCache CodeColumn)
			: base(SomeString, CodeColumn)
		{	}

		protected override object MinusKey1(double CurrentObject, bool CurrentTab)
		{
			// A fractional input is truncated by the casts below, so 65.7 is treated as 65.
			if (CurrentObject <= 0 || CurrentObject > 0x10FFFF) return TFlxFormulaErrorValue.ErrValue;
			// Surrogates, private-use code points and noncharacters give #N/A. Zero, negative values and values above the last code point give #VALUE!.
			if (CurrentObject >= 0xD800 && CurrentObject <= 0xDFFF) return TFlxFormulaErrorValue.ErrNA;

			// The private-use check runs on the double and the noncharacter check on the truncated
			// value; either one gives #N/A.
			if (DefineDocument(CurrentObject)) return TFlxFormulaErrorValue.ErrNA;
			if (AddFieldLayout((long)CurrentObject)) return TFlxFormulaErrorValue.ErrNA;
			return char.ConvertFromUtf32((int)CurrentObject);
		}

		/// <summary>
		/// Noncharacters: the block FDD0 to FDEF, plus the last two code points of every plane,
		/// found by masking the low 16 bits against FFFE and FFFF.
		/// </summary>
		private bool AddFieldLayout(long LastPoint)
		{
			if (LastPoint >= 0xFDD0 && LastPoint <= 0xFDEF) return true;

			if ((LastPoint & 0xFFFF) == 0xFFFE || (LastPoint & 0xFFFF) == 0xFFFF) return true;

			return false;
		}

		/// <summary>
		/// Private-use ranges: the one in the basic plane and those in the two last planes, each
		/// excluding that plane's final two noncharacters.
		/// </summary>
		private bool DefineDocument(double MaximumValue)
		{
			if (MaximumValue >= 0xE000 && MaximumValue <= 0xF8FF) return true;
			if (MaximumValue >= 0xF0000 && MaximumValue <= 0xFFFFD) return true;
			if (MaximumValue >= 0x100000 && MaximumValue <= 0x10FFFD) return true;

			return false;
		}
	}

	/// <summary>
	/// Joins the text form of every argument in order.
	/// </summary>
	internal sealed class Assigner : TFunctionToken
	{
		internal Assigner(int FavoriteCheese, TParsedTokenKind Cancelled, TFunctionAndCache TheImage) : base(FavoriteCheese, Cancelled, TheImage)
		{	}

		internal override object Evaluate(TParsedTokenList BsonNull, TFormulaCellContext CreatorMaps, TRangeAggregator CreatingStream, TEvalState HasStackTrace, TEvaluationId IsoDateUtc)
		{
			// Each argument gets a text type and an empty-string default.
			object[] defValues = new object[FArgCount];
			Wrapper1[] paramTypes = new Wrapper1[FArgCount];
			for (int i = 0; i < paramTypes.Length; i++)
			{
				paramTypes[i] = Wrapper1.HttpPortJson;
				defValues[i] = string.Empty;
			}
			return DeployElevated(BsonNull, CreatorMaps, HasStackTrace, IsoDateUtc, FArgCount, ref defValues, paramTypes, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext Int32Null, object[] CommitID)
		{
			System.Text.StringBuilder Res = new System.Text.StringBuilder();
			for (int i = 0; i < CommitID.Length; i++)
			{
				Res.Append(ReactiveList.ValueToText(CommitID[i]));
			}
			return Res.ToString();
		}
	}



	internal sealed class CodeAction : TFunctionToken
	{
		internal CodeAction(int DataPath, TParsedTokenKind ToPath, TFunctionAndCache InnerRoot)
			: base(DataPath, ToPath, InnerRoot)
		{	}

		/// <summary>
		/// Formats a number as currency text with a given number of decimals, defaulting to 2; the
		/// decimals argument is read first. More than 127 decimals gives #VALUE!.
		/// </summary>
		internal override object Evaluate(TParsedTokenList OnceProperties, TFormulaCellContext MappingStore, TRangeAggregator NativeType, TEvalState AddressLine, TEvaluationId BaseDeleteTask)
		{
			int decs = 2;
			if (FArgCount > 1)
			{               
				object o2 = OnceProperties.EvaluateNext(MappingStore, AddressLine, BaseDeleteTask);
				if (o2 is TFlxFormulaErrorValue) return o2;
				if (!TParsedToken.SpecTestSub(o2, out decs, out TFlxFormulaErrorValue TEr)) return TEr;
			}

			if (decs > 127) return TFlxFormulaErrorValue.ErrValue;

			object o1 = OnceProperties.EvaluateNext(MappingStore, AddressLine, BaseDeleteTask);
			if (o1 is TFlxFormulaErrorValue) return o1;
			double n;
			if (!TParsedToken.TryHandleChar(o1, out n, MappingStore.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			// The format string accepts only 0 to 15 decimals here, so decsa is clamped, while
			// TParsedToken.Delete still uses the requested decs.
			int decsa = decs;
			if (decsa < 0) decsa = 0;
			if (decsa > 15) decsa = 15;

			n = TParsedToken.Delete(n, decs);

			// The current culture is cloned so that the negative pattern can be changed without
			// touching the shared culture object.
			System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();

			if (FlxConsts.Hidden == TExcelVersion.v97_2003) ci.NumberFormat.CurrencyNegativePattern = 12;
			string rs = n.ToString("C" + decsa.ToString(System.Globalization.CultureInfo.InvariantCulture), ci);
			// Decimals above 15 are padded with zeros. Example: 18 decimals format with "C15" and
			// then append "000".
			if (decs > decsa)
			{
				rs = rs + new string('0', decs - decsa);
			}
			return rs;
		}
	}

	/// <summary>
	/// Converts its single argument to a number: booleans become 1 or 0, dates become serial
	/// numbers, numbers pass through and anything else becomes 0.
	/// </summary>
	internal sealed class LabelSym32 : TFunctionToken
	{
		internal LabelSym32(TParsedTokenKind HardwareId, TFunctionAndCache IsFire)
			: base(1, HardwareId, IsFire)
		{	}

		internal override object Evaluate(TParsedTokenList RawBytes, TFormulaCellContext ExplainEndKey, TRangeAggregator LastSegment, TEvalState IndexLocals, TEvaluationId RatingSignals)
		{
			object Arg;
			// Array evaluation is forced while the argument is evaluated and restored in finally,
			// even when evaluation throws or returns early.
			bool OldArrays = IndexLocals.Unrecognized;
			IndexLocals.Unrecognized = true;
			try
			{
				// MapDefined is cleared first so it reflects only this argument, for example an
				// array of references produced by CV_Line_Flags.ReadResolution.
				IndexLocals.MapDefined = false;

				Arg = RawBytes.EvaluateNext(ExplainEndKey, IndexLocals, RatingSignals);
				if (Arg is TFlxFormulaErrorValue) return Arg;
			}
			finally
			{
				IndexLocals.Unrecognized = OldArrays;
			}

			object[,] Refs = Arg as object[,];

			// When the array holds references, each one is dereferenced through
			// CV_Line_Flags.AddPrefix before conversion, so each slot gets the referenced cell's
			// value rather than the reference.
			if (Refs != null && IndexLocals.MapDefined  && TParsedToken.EscapesSpaces(Refs))
			{
				object[,] resultArray = new object[Refs.GetLength(0), Refs.GetLength(1)];
				for (int i = 0; i < Refs.GetLength(0); i++)
				{
					for (int j = 0; j < Refs.GetLength(1); j++)
					{
						resultArray[i, j] = WordBoundary4(ExplainEndKey, CV_Line_Flags.AddPrefix(ExplainEndKey, LastSegment, IndexLocals, RatingSignals, Refs[i, j]));
					}
				}
				return resultArray;
			}
			return WordBoundary4(ExplainEndKey, Arg);
		}

		private static object WordBoundary4(TFormulaCellContext PropertyMap, object Actions)
		{
			// ReadFile is applied first, with the workbook's 1904 date setting. A true boolean
			// returns the int 1, not the double 1.0.
			object TheArg = TParsedToken.ReadFile(Actions, PropertyMap.Dates1904);
			if (TheArg is bool)
			{
				return (bool)TheArg ? 1 : 0;
			}

			if (TheArg is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)TheArg, PropertyMap.Dates1904);
			}

			if (TheArg is double)
			{
				return TheArg;
			}
			return 0;
		}
	}

}
