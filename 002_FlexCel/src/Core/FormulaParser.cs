/*
 * Formula function tokens for a worksheet formula evaluator. Each one reads its arguments from a
 * TParsedTokenList, through EvaluateNext for values or TestMonthShift for references. It returns a
 * number, bool, array, reference or TFlxFormulaErrorValue. Single-argument predicates share
 * MagicProperty, which applies one per-value test to each element when the argument is an array.
 * HttpWorkItems validates a shifted reference once in Recycle, then either reads its cells
 * (Evaluate) or returns the reference itself (ReadResolution). GrantType reads its arguments in a
 * fixed order and dispatches to one of four abstract members, chosen by whether the target is an
 * array or a range and by a flag argument.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Returns a week number for a serial date: weeks start on Monday, and week 1 is the week that
	/// holds the year's first Thursday.
	/// </summary>
	internal sealed class BigDecimal : TUnaryNumberFunction
	{
		internal BigDecimal(TParsedTokenKind CreatorMaps, TFunctionAndCache TokenGenerator): base(CreatorMaps, TokenGenerator)
		{
		}

		protected override object MinusKey1(double TargetKeyword, bool Repeatcount)
		{
			// Negative serials give #NUM!, and the bool flag is handed on to FromOADate unchanged.
			if (TargetKeyword < 0) return TFlxFormulaErrorValue.ErrNum;
			DateTime date = FlxDateTime.FromOADate(TargetKeyword, Repeatcount);
			return BeginUpdate(date);
		}

		static object BeginUpdate(DateTime HeaderText)
		{
			// Subtracting Day-1 days lands on the 1st of the month, and subtracting Month-1 months
			// from that lands on January 1st.
			DateTime jan1 = HeaderText.AddDays(-HeaderText.Day + 1).AddMonths(-HeaderText.Month + 1);
			DateTime dec31 = jan1.AddYears(1).AddDays(-1);
			// Offset added to the zero-based day of the year, indexed by the DayOfWeek of January
			// 1st, where Sunday is 0. If January 1st is a Monday the offset is 7, so days 0 to 6
			// give week 1; if it is a Friday the offset is 4, so days 0 to 2 give week 0.
			int[] days = new int[] {6, 7, 8, 9, 10, 4, 5};
			int result = (HeaderText.Subtract(jan1).Days + days[(int)jan1.DayOfWeek]) / 7;
			switch (result)
			{
				// Week 0 means the date lies in the previous year's last week, so the week of that
				// year's December 31st is computed recursively.
				case 0:
					return BeginUpdate(jan1.AddDays(-1));
				// A 53rd week stands only when December 31st falls on a Thursday, Friday or
				// Saturday; otherwise the date is reported as week 1.
				case 53:
					if (dec31.DayOfWeek < DayOfWeek.Thursday) return 1;
					return result;
				default:
					return result;
			}
		}
	}
	/// <summary>
	/// Returns true when its single argument evaluates to a ServiceAdded value, and false for
	/// anything else, errors included.
	/// </summary>
	internal class NoRootModule : TFunctionToken
	{

		internal NoRootModule(TParsedTokenKind MailService, TFunctionAndCache IsOriginalFile): base(1, MailService, IsOriginalFile)
		{
		}

		internal override object Evaluate(TParsedTokenList ListenPrefixes, TFormulaCellContext EmailPrompt, TRangeAggregator FromPosition, TEvalState LogOnToolTip, TEvaluationId NoConflicts)
		{
			return ListenPrefixes.EvaluateNext(EmailPrompt, LogOnToolTip, NoConflicts) is ServiceAdded;
		}
	}
	/// <summary>
	/// Base for one-argument functions: the argument is evaluated once and BitwiseOrTest is applied
	/// to it, or to every element when CanProcess2 unpacks it into arrays, so derived classes
	/// supply only the per-value test.
	/// </summary>
	internal abstract class MagicProperty : TFunctionToken
	{
		abstract protected object BitwiseOrTest(object InlineCssFiles);

		protected MagicProperty(TParsedTokenKind RemoteTrim, TFunctionAndCache Addresses): base(1, RemoteTrim, Addresses)
		{
		}

		internal override object Evaluate(TParsedTokenList AllowOverflow, TFormulaCellContext RunTicks, TRangeAggregator Basename, TEvalState Trashcan, TEvaluationId MessageOrdinal)
		{
			object arg = AllowOverflow.EvaluateNext(RunTicks, Trashcan, MessageOrdinal);
			object[,] arr, vals;
			// The loop takes its bounds from arr, reads vals at the same indices and writes each
			// result over arr's slot; SetFullName then wraps the filled array as the return value.
			if (TParsedToken.CanProcess2(arg, out arr, out vals))
			{
				for (int i = 0; i < arr.GetLength(0); i++)
					for (int j = 0; j < arr.GetLength(1); j++)
						arr[i, j] = BitwiseOrTest(vals[i, j]);
				return TParsedToken.SetFullName(arr);
			}
			// Non-array arguments, error values included, go straight to the test, so each derived
			// class decides how errors are treated.
			return BitwiseOrTest(arg);
		}
	}

	internal sealed class MvxTypeCache : MagicProperty
	{

		internal MvxTypeCache(TParsedTokenKind IsSingleLine, TFunctionAndCache ScopeOption): base(IsSingleLine, ScopeOption)
		{
		}

		protected override object BitwiseOrTest(object ReadWindow)
		{
			// Maps each error value to its ERROR.TYPE code from 1 to 14. Any value that is not an
			// error, including an error not listed here, gives #N/A rather than a number.
			if (ReadWindow is TFlxFormulaErrorValue)
				switch ((TFlxFormulaErrorValue)ReadWindow)
				{
					case TFlxFormulaErrorValue.ErrNull:
						return 1.0;
					case TFlxFormulaErrorValue.ErrDiv0:
						return 2.0;
					case TFlxFormulaErrorValue.ErrValue:
						return 3.0;
					case TFlxFormulaErrorValue.ErrRef:
						return 4.0;
					case TFlxFormulaErrorValue.ErrName:
						return 5.0;
					case TFlxFormulaErrorValue.ErrNum:
						return 6.0;
					case TFlxFormulaErrorValue.ErrNA:
						return 7.0;
					case TFlxFormulaErrorValue.ErrGettingData:
						return 8.0;
					case TFlxFormulaErrorValue.ErrCalc:
						return 14.0;
					case TFlxFormulaErrorValue.ErrSpill:
						return 9.0;
					case TFlxFormulaErrorValue.ErrField:
						return 13.0;
				}

			return TFlxFormulaErrorValue.ErrNA;
		}
	}

	/// <summary>
	/// True only for a null value; any other value, including zero or an error, gives false.
	/// </summary>
	internal sealed class FieldMapper : MagicProperty
	{

		internal FieldMapper(TParsedTokenKind PurgingStore, TFunctionAndCache BaseMarkTask): base(PurgingStore, BaseMarkTask)
		{
		}

		protected override object BitwiseOrTest(object Asserted)
		{
			return Asserted == null;
		}
	}
	/// <summary>
	/// True for every error value except #N/A; #N/A and non-error values give false.
	/// </summary>
	internal sealed class ArgbFixture : MagicProperty
	{

		internal ArgbFixture(TParsedTokenKind Verified, TFunctionAndCache PrimaryKey): base(Verified, PrimaryKey)
		{
		}
		protected override object BitwiseOrTest(object PreComments)
		{
			return PreComments is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)PreComments != TFlxFormulaErrorValue.ErrNA;
		}
	}
	/// <summary>
	/// True for any TFlxFormulaErrorValue, #N/A included.
	/// </summary>
	internal sealed class StringCoda : MagicProperty
	{
		internal StringCoda(TParsedTokenKind NavPage3, TFunctionAndCache AccessorAdd): base(NavPage3, AccessorAdd)
		{
		}

		protected override object BitwiseOrTest(object ColumnNumber)
		{
			return ColumnNumber is TFlxFormulaErrorValue;
		}
	}
	/// <summary>
	/// True only when the value already is a bool; no conversion is tried.
	/// </summary>
	internal sealed class BsonNull : MagicProperty
	{
		internal BsonNull(TParsedTokenKind FieldType, TFunctionAndCache ArrowVisible): base(FieldType, ArrowVisible)
		{
		}

		protected override object BitwiseOrTest(object PausedReason)
		{
			return PausedReason is bool;
		}
	}

	/// <summary>
	/// Converts the value with ReadFile(value, false) and returns true when the result is not a
	/// string, which is the negation of CommandC's test on the same input.
	/// </summary>
	internal sealed class SubClassMap : MagicProperty
	{
		internal SubClassMap(TParsedTokenKind GotDefault, TFunctionAndCache ShowLogo): base(GotDefault, ShowLogo)
		{
		}
		protected override object BitwiseOrTest(object DirectionToken)
		{
			return !(TParsedToken.ReadFile(DirectionToken, false) is string);
		}
	}
	/// <summary>
	/// Evaluates its argument as a reference and reports, per cell, whether BlobTraffic finds a
	/// TFormula there. A single reference gives one bool, a two-part reference on one Defaulto and
	/// FireMethod gives a bool array, and any other shape gives #NAME?.
	/// </summary>
	internal sealed class SizeOf : TFunctionToken
	{
		internal SizeOf(TParsedTokenKind Int32N, TFunctionAndCache MethodToken): base(1, Int32N, MethodToken)
		{
		}

		/// <summary>
		/// A reference with no Defaulto gives false without a lookup; otherwise GetKey is asked for
		/// the cell at FireMethod, GetterRole and Scrollable, with -1 as the fourth argument.
		/// </summary>
		private static object BlobTraffic(EventQuery ColumnTemplate, TEvalState RootUrl, TEvaluationId Endtime)
		{
			if (ColumnTemplate.Defaulto == null) return false;
			return ColumnTemplate.Defaulto.GetKey(ColumnTemplate.FireMethod, ColumnTemplate.GetterRole, ColumnTemplate.Scrollable, -1, RootUrl, Endtime) is TFormula;
		}

		internal override object Evaluate(TParsedTokenList AsGuid, TFormulaCellContext WriteRole, TRangeAggregator JoinType, TEvalState Ancestors, TEvaluationId OptAttributes)
		{
			// TestMonthShift is used instead of EvaluateNext so the argument arrives as EventQuery
			// objects rather than cell values.
			object c = AsGuid.TestMonthShift(WriteRole, Ancestors, OptAttributes);
			EventQuery rArea = c as EventQuery;
			if (rArea != null)
			{
				return BlobTraffic(rArea, Ancestors, OptAttributes);
			}

			EventQuery[] rAreas = c as EventQuery[];
			// Both ends are compared by reference on Defaulto and by value on FireMethod, so a
			// reference spanning two Defaulto objects or two FireMethod values falls through to
			// #NAME?.
			if (rAreas != null && rAreas.Length == 2 && (object)rAreas[0].Defaulto == (object)rAreas[1].Defaulto && rAreas[0].FireMethod == rAreas[1].FireMethod)
			{
				int r1 = rAreas[0].FireMethod;
				int r2 = rAreas[1].FireMethod;
				int col1 = rAreas[0].GetterRole;
				int col2 = rAreas[1].GetterRole;
				int row1 = rAreas[0].Scrollable;
				int row2 = rAreas[1].Scrollable;

				checked
				{
					// SendRunnerPage gets all six bounds by ref before the array sizes are taken;
					// inside checked, an overflowing subtraction throws instead of wrapping.
					TParsedToken.SendRunnerPage(ref r1, ref r2, ref col1, ref row1, ref col2, ref row2);
					object[,] result = new object[col2 - col1 + 1, row2 - row1 + 1];
					// One EventQuery is reused, with GetterRole and Scrollable overwritten for
					// each cell, so the first array dimension follows GetterRole and the second
					// follows Scrollable. For example, GetterRole 3 to 4 with Scrollable 1 to 3
					// gives a 2 by 3 array.
					EventQuery r = new EventQuery(rAreas[0].Defaulto, r1, 0, 0);
					for (int j = col1; j <= col2; j++)
					{
						for (int i = row1; i <= row2; i++)
						{
							r.GetterRole = j;
							r.Scrollable = i;
							result[j - col1, i - row1] = BlobTraffic(r, Ancestors, OptAttributes);
						}
					}
					return result;
				}
			}
			return TFlxFormulaErrorValue.ErrName;
		}
	}

	/// <summary>
	/// True when ReadFile(value, false) yields a string; SubClassMap returns the negation of this
	/// test.
	/// </summary>
	internal sealed class CommandC : MagicProperty
	{
		internal CommandC(TParsedTokenKind IsResuming, TFunctionAndCache XmlEncode): base(IsResuming, XmlEncode)
		{
		}

		protected override object BitwiseOrTest(object ChildProperty)
		{
			return TParsedToken.ReadFile(ChildProperty, false) is string;
		}
	}

	/// <summary>
	/// Returns a type code for its argument: 128 for FnExpr, 64 for any Array, 1 for a double or
	/// null, 2 for a string, 4 for a bool and 16 for everything else.
	/// </summary>
	internal sealed class Output2 : TFunctionToken
	{
		internal Output2(TParsedTokenKind ModelResult, TFunctionAndCache CssClass): base(1, ModelResult, CssClass)
		{
		}

		internal override object Evaluate(TParsedTokenList OnMono, TFormulaCellContext BufferState, TRangeAggregator EolMarker, TEvalState SomeCoolValue, TEvaluationId FooDependency)
		{
			object c;
			try
			{
				object arg = OnMono.EvaluateNext(BufferState, SomeCoolValue, FooDependency);
				// The FnExpr and Array checks run on the raw evaluated result, before ReadFile
				// converts it.
				if (arg is FnExpr) return 128;
				if (arg is Array) return 64;
				c = TParsedToken.ReadFile(arg, false);
			}
			catch (Exception)
			{
				// Any exception raised while evaluating or converting is caught and reported as
				// 16, the same code that unmatched values get.
				return 16;
			}

			if (c is double || c == null) return 1;
			if (c is string) return 2;
			if (c is bool) return 4;
			return 16;
		}
	}
	/// <summary>
	/// Takes no arguments and always returns #N/A.
	/// </summary>
	internal sealed class WithSym32 : TFunctionToken
	{
		internal WithSym32(TParsedTokenKind SerializedData, TFunctionAndCache DefaultKey): base(0, SerializedData, DefaultKey)
		{
		}
		internal override object Evaluate(TParsedTokenList NullString, TFormulaCellContext CounterType, TRangeAggregator MaxStackSize, TEvalState Author, TEvaluationId AllPlans)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
	}

	/// <summary>
	/// Returns a sheet number: the context's Sheet when there are no arguments; otherwise the
	/// FireMethod of a reference argument, or the index GetSheetIndex finds for a text argument.
	/// </summary>
	internal sealed class EventA : TFunctionToken
	{
		internal EventA(int CardText, TParsedTokenKind MergePolicy, TFunctionAndCache ShadowSize): base(CardText, MergePolicy, ShadowSize)
		{
		}

		internal override object Evaluate(TParsedTokenList IfToken, TFormulaCellContext LeafChildren, TRangeAggregator InnerValidator, TEvalState Delete, TEvaluationId Int64N)
		{
			if (this.FArgCount < 1) return LeafChildren.Sheet;
			// The value from AssignTest is handed back to FillProperties before the argument is
			// read again with EvaluateNext, so an #N/A reference read can be retried as a plain
			// value.
			int x = IfToken.AssignTest();
			object result = IfToken.TestMonthShift(LeafChildren, Delete, Int64N);

			// Errors other than #N/A from the reference read are returned as they are; only #N/A
			// leads to the sheet-name lookup.
			if (result is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)result != TFlxFormulaErrorValue.ErrNA) return result;
				IfToken.FillProperties(x);
				result = IfToken.EvaluateNext(LeafChildren, Delete, Int64N);
				string vText = ReactiveList.ValueToText(result);
				int index = LeafChildren.Workbook.GetSheetIndex(vText, false);
				// GetSheetIndex results of zero or below become #N/A.
				if (index <= 0) return TFlxFormulaErrorValue.ErrNA;
				return index;
			}

			EventQuery rArea = result as EventQuery;
			if (rArea != null) return rArea.FireMethod;

			EventQuery[] rAreas = result as EventQuery[];
			// For a two-part reference, only the first FireMethod is returned, and only when both
			// parts share the same Defaulto object.
			if (rAreas != null && rAreas.Length == 2 && (object)rAreas[0].Defaulto == (object)rAreas[1].Defaulto)
			{
				return rAreas[0].FireMethod;
			}
			return TFlxFormulaErrorValue.ErrName;
		}
	}

	/// <summary>
	/// Counts sheets: with no arguments it returns the workbook's SheetCount, for a single
	/// reference it returns 1, and for a two-part reference on one Defaulto it returns the span of
	/// FireMethod values.
	/// </summary>
	internal sealed class DarkenBlendOp : TFunctionToken
	{

		internal DarkenBlendOp(int DesiredValue, TParsedTokenKind Multiply, TFunctionAndCache DefaultWidth): base(DesiredValue, Multiply, DefaultWidth)
		{
		}

		internal override object Evaluate(TParsedTokenList AuthorCountry, TFormulaCellContext Handled, TRangeAggregator SmtpUserName, TEvalState IsRuntime, TEvaluationId ShippingCode)
		{
			if (this.FArgCount < 1) return Handled.Workbook.SheetCount;
			int x = AuthorCountry.AssignTest();
			object result = AuthorCountry.TestMonthShift(Handled, IsRuntime, ShippingCode);

			if (result is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)result != TFlxFormulaErrorValue.ErrNA) return result;
				AuthorCountry.FillProperties(x);

				result = AuthorCountry.EvaluateNext(Handled, IsRuntime, ShippingCode);
				// After an #N/A reference read, a string or TRichString argument gives #VALUE!,
				// and any other value gives #N/A.
				if (result is TRichString || result is string) return TFlxFormulaErrorValue.ErrValue;
				return TFlxFormulaErrorValue.ErrNA;
			}

			if (result is EventQuery) return 1;

			EventQuery[] rAreas = result as EventQuery[];
			if (rAreas != null && rAreas.Length == 2 && (object)rAreas[0].Defaulto == (object)rAreas[1].Defaulto)
			{
				checked 
				{
					// The span counts both ends: FireMethod values 2 and 5 give |2 - 5| + 1 = 4,
					// in either order; checked makes an overflowing difference throw.
					return Math.Abs(rAreas[0].FireMethod - rAreas[1].FireMethod) + 1;
				}
			}
			return TFlxFormulaErrorValue.ErrName;
		}
	}

	/// <summary>
	/// Builds a shifted and resized reference from a base reference and up to four numbers. Recycle
	/// does the shared validation, Evaluate reads the resulting cells and ReadResolution returns
	/// the reference itself.
	/// </summary>
	internal class HttpWorkItems : TFunctionToken
	{

		internal HttpWorkItems(int Contact, TParsedTokenKind IsBsonNull, TFunctionAndCache Keyboard): base(Contact, IsBsonNull, Keyboard)
		{
		}

		/// <summary>
		/// Returns null on success, after filling both out files and all six ref ints, or else the
		/// first error found. Optional values are read first: shift1 exists only with more than
		/// four arguments and shift2 with more than three, and the base reference is read last.
		/// </summary>
		private object Recycle(TParsedTokenList NotIgnored, TFormulaCellContext AsBsonDocument, TEvalState Member3, TEvaluationId UriElements, out ExcelFile IsComment, out ExcelFile NullableDate, ref int Categories, ref int InstanceCache, ref int CurrentIndent, ref int RenderResult, ref int PromptText, ref int Boundary)
		{
			IsComment = null;
			NullableDate = null;

			TFlxFormulaErrorValue err;

			int shift1 = 0;
			if (FArgCount > 4)
			{
				object shifto = NotIgnored.EvaluateNext(AsBsonDocument, Member3, UriElements);
				if (shifto is TFlxFormulaErrorValue) return shifto;
				// A ServiceAdded value leaves the shift at 0, as if the argument were absent,
				// whereas an explicit 0 is rejected with #REF!.
				if (!(shifto is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(shifto, out shift1, out err)) return err;
					if (shift1 == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			int shift2 = 0;
			if (FArgCount > 3)
			{
				object shifto = NotIgnored.EvaluateNext(AsBsonDocument, Member3, UriElements);
				if (shifto is TFlxFormulaErrorValue) return shifto;
				if (!(shifto is ServiceAdded))
				{
					if (!TParsedToken.SpecTestSub(shifto, out shift2, out err)) return err;
					if (shift2 == 0) return TFlxFormulaErrorValue.ErrRef;
				}
			}

			object o = NotIgnored.EvaluateNext(AsBsonDocument, Member3, UriElements);
			if (o is TFlxFormulaErrorValue) return o;

			// If a shift evaluates to a non-empty 2D array, only its top-left element is used.
			object[,] arrayOfShifts = o as object[,];
			if (arrayOfShifts != null && arrayOfShifts.GetLength(0) > 0 && arrayOfShifts.GetLength(1) > 0)
			{
				o = arrayOfShifts[0, 0];
			}
			if (!TParsedToken.SpecTestSub(o, out int rShift, out err)) return err;

			object o2 = NotIgnored.EvaluateNext(AsBsonDocument, Member3, UriElements);
			if (o2 is TFlxFormulaErrorValue) return o2;

			object[,] arrayOfShifts2 = o2 as object[,];
			if (arrayOfShifts2 != null && arrayOfShifts2.GetLength(0) > 0 && arrayOfShifts2.GetLength(1) > 0)
			{
				o2 = arrayOfShifts2[0, 0];
			}
			if (!TParsedToken.SpecTestSub(o2, out int cShift, out err)) return err;

			checked
			{
				// A negative size moves the start back and keeps the magnitude. For example,
				// rShift 0 with shift1 -3 becomes rShift -2 and shift1 3, so the span covers three
				// slots and ends at the original start.
				if (shift1 < 0) 
				{
					rShift += shift1 + 1;
					shift1 = Math.Abs(shift1);
				}

				if (shift2 < 0) 
				{
					cShift += shift2 + 1;
					shift2 = Math.Abs(shift2);
				}
			}

			EventQuery r1 = null, r2 = null;
			object[,] arrayRefs3 = null;
			var errref = TParsedToken.Error1599(NotIgnored, AsBsonDocument, Member3, UriElements, out r1, out r2, out arrayRefs3, false);
			// Any result from Error1599 other than the value cast from 255 is returned as the
			// error; only that value lets the bounds be computed.
			if (errref != (TFlxFormulaErrorValue)(byte)255) return errref;

			// Each start bound is the base start plus a shift: GetterRole plus cShift must land in
			// 1 to Max_Rows + 1, and Scrollable plus rShift in 1 to Max_Columns + 1, otherwise the
			// result is #REF!.
			checked{CurrentIndent = r1.GetterRole + cShift;}
			if (CurrentIndent < 1 || CurrentIndent > Math.Min(FlxConsts.Max_Rows + 1, FlxConsts.Max_Rows + 1)) return TFlxFormulaErrorValue.ErrRef;

			checked{RenderResult = r1.Scrollable + rShift;}
			if (RenderResult < 1 || RenderResult > Math.Min(FlxConsts.Max_Columns + 1, FlxConsts.Max_Columns + 1)) return TFlxFormulaErrorValue.ErrRef;

			// The end bound is the base reference's end shifted the same way, unless a size was
			// given; then it is start + size - 1, so start 5 with shift2 3 gives end 7.
			checked{PromptText = r2.GetterRole + cShift;}
			if (shift2 != 0)
				checked{PromptText = CurrentIndent + shift2 - 1;};

			if (PromptText < 1 || PromptText > Math.Min(FlxConsts.Max_Rows + 1, FlxConsts.Max_Rows + 1)) return TFlxFormulaErrorValue.ErrRef;

			checked{Boundary = r2.Scrollable + rShift;}
			if (shift1 != 0)
				checked{Boundary = RenderResult + shift1 - 1;}

			if (Boundary < 1 || Boundary > Math.Min(FlxConsts.Max_Columns + 1, FlxConsts.Max_Columns + 1)) return TFlxFormulaErrorValue.ErrRef;

			// The outputs are written only after every check passes, so on error the ref ints keep
			// their incoming values and the files stay null.
			IsComment = r1.Defaulto;
			NullableDate = r2.Defaulto;
			Categories = r1.FireMethod;
			InstanceCache = r2.FireMethod;

			return null;
		}

		/// <summary>
		/// The six ints receive, in order, the FireMethod of each end, the start GetterRole and
		/// Scrollable, and the end GetterRole and Scrollable, so the local names row1, row2, col1,
		/// col2, rShift and cShift do not describe what they hold.
		/// </summary>
		internal override object Evaluate(TParsedTokenList SampleSize, TFormulaCellContext MailAddress, TRangeAggregator HasOutModifier, TEvalState AutoHideDelay, TEvaluationId Actions)
		{
			int row1 = 0;
			int row2 = 0;

			int col1 = 0;
			int col2 = 0;

			ExcelFile r1, r2;

			int rShift = 0;
			int cShift = 0;


			object err = Recycle(SampleSize, MailAddress, AutoHideDelay, Actions, out r1, out r2, ref row1, ref row2, ref col1, ref col2, ref rShift, ref cShift);
			if (err != null) return err;

			// Ends on different ExcelFile objects give #VALUE!.
			if ((object)r1 != (object)r2) return TFlxFormulaErrorValue.ErrValue;

			bool parAsValues = HasOutModifier is LeafCmplx80;

			// When T1CommitPos is set and the aggregator is not a LeafCmplx80, the cells are
			// copied into an array here; otherwise the range is handed to the aggregator.
			if (MailAddress.T1CommitPos && !parAsValues)
			{
				// This path accepts only a single FireMethod value.
				if (row1 != row2) return TFlxFormulaErrorValue.ErrValue;

				TParsedToken.SendRunnerPage(ref row1, ref row2, ref col1, ref col2, ref rShift, ref cShift);

				// The array is sized by the GetterRole span and the Scrollable span after
				// SendRunnerPage; for example, GetterRole 2 to 4 with Scrollable 1 to 1 gives a 3
				// by 1 array.
				object[,] result = checked(new object[rShift - col1 + 1, cShift - col2 + 1]);

				for (int i = 0; i < result.GetLength(0); i++)
				{
					for (int j = 0; j < result.GetLength(1); j++)
					{
						result[i, j] = checked(r1.Adjust(row1, col1 + i, col2 + j, -1, AutoHideDelay, Actions));
						// StateDef is checked after each cell read, and when it is set the whole
						// array is abandoned with #N/A.
						if (AutoHideDelay.StateDef) return TFlxFormulaErrorValue.ErrNA;
					}
				}
				return TParsedToken.SetFullName(result);
			}

			// The aggregator gets the context returned by XorOperator, with Sheet and the file set
			// to the target, together with the two FireMethod values and the four bounds.
			TFormulaCellContext c = MailAddress.XorOperator();
			c.Sheet = row1;
			c.GetItemById(r1);

			return HasOutModifier.OnFailed(c, "", row1, row2, col1, col2, rShift, cShift, AutoHideDelay, Actions);
		}

		/// <summary>
		/// Returns the shifted reference itself: one EventQuery when both ends are on the same file
		/// with equal FireMethod, GetterRole and Scrollable, otherwise a two-element array of start
		/// and end.
		/// </summary>
		internal override object ReadResolution(TParsedTokenList PrivateWrite, TFormulaCellContext ActiveText, TEvalState InputCount, TEvaluationId ProfileName)
		{
			int row1 = 0;
			int row2 = 0;

			int col1 = 0;
			int col2 = 0;

			ExcelFile r1, r2;

			int rShift = 0;
			int cShift = 0;

			object err = Recycle(PrivateWrite, ActiveText, InputCount, ProfileName, out r1, out r2, ref row1, ref row2, ref col1, ref col2, ref rShift, ref cShift);
			if (err != null) return err;

			if ((object)r1 == (object)r2 && row1 == row2 && col1 == rShift && col2 == cShift) return new EventQuery(r1, row1, col1, col2);
			return new EventQuery[] {new EventQuery(r1, row1, col1, col2), new EventQuery(r2, row2, rShift, cShift)};
		}
	}


	/// <summary>
	/// Objects that can produce a value.
	/// </summary>
	[Alias("Object", "TFormulaValue")]
	internal abstract class GrantType : TFunctionToken
	{
		internal GrantType(int BaseClassMap, TParsedTokenKind SkillIds, TFunctionAndCache DateTime3): base(BaseClassMap, SkillIds, DateTime3)
		{
		}

		/// <summary>
		/// Null matches only null. Two strings compare case-insensitively, through
		/// Accent.SmartParse with the current culture when CommandRunner is set and ordinally
		/// otherwise; every other pair uses Equals.
		/// </summary>
		static internal bool TestCAsA(object NextPage, object FixedLength, bool CommandRunner)
		{
			if (NextPage == null) return FixedLength ==null;

			string nextStr = NextPage as string;
			if (nextStr != null)
			{
				string valueStr = FixedLength as string;
				if (valueStr != null)
				{
					if (CommandRunner)
						return Accent.SmartParse(valueStr, nextStr, StringComparison.CurrentCultureIgnoreCase, true);
					return String.Equals(valueStr, nextStr, StringComparison.OrdinalIgnoreCase);
				}
			}

			return NextPage.Equals(FixedLength);
		}

		
		/// <summary>
		/// PInvokeImpl searches with direction 1 and PermToken with -1; any other WindowTitle
		/// returns Workspaces unchanged and leaves WasProcessed untouched.
		/// </summary>
		protected static object EnsureVisible(HtmlResponse WindowTitle, object Workspaces, object ExplicitHeight, object ReplayFrom, ref int WasProcessed, int TreeNodes)
		{
			switch (WindowTitle)
			{
				case HtmlResponse.PInvokeImpl:
					Workspaces = TestEditGreen(ExplicitHeight, ReplayFrom, Workspaces, 1, ref WasProcessed, TreeNodes);
					break;
				case HtmlResponse.PermToken:
					Workspaces = TestEditGreen(ExplicitHeight, ReplayFrom, Workspaces, -1, ref WasProcessed, TreeNodes);
					break;
			}

			return Workspaces;
		}

		/// <summary>
		/// Keeps the best candidate seen so far. Frames replaces DataForSpan when SetMin against
		/// AnIEnumerable has the sign opposite to OutputMode and, if a candidate already exists,
		/// SetMin against that candidate has the same sign as OutputMode. DateEntered records
		/// SeatName whenever a candidate is taken.
		/// </summary>
		private static object TestEditGreen(object Frames, object AnIEnumerable, object DataForSpan, int OutputMode, ref int DateEntered, int SeatName)
		{
			TFlxFormulaErrorValue err = TFlxFormulaErrorValue.ErrNA;
			// A null Frames gives result 0 and leaves err at #N/A, so it never becomes a
			// candidate.
			int result = Frames == null ? 0 : TParsedToken.SetMin(Frames, AnIEnumerable, out err);

			// With direction -1, a null Frames still stores SeatName in DateEntered while
			// DateEntered is -1.
			if (Frames == null && OutputMode == -1 && DateEntered == -1) DateEntered = SeatName;

			// Only the value cast from 255 counts as a successful comparison; with OutputMode 1, a
			// SetMin result of -1 gives -1 * 1 < 0 and makes Frames a candidate.
			if (err == (TFlxFormulaErrorValue)(byte)255 && checked(result * OutputMode) < 0)
			{
				if (DataForSpan == null)
				{
					DataForSpan = Frames;
					DateEntered = SeatName;
				}
				else
				{
					TFlxFormulaErrorValue err2 = TFlxFormulaErrorValue.ErrNA;
					int result2 = Frames == null ? 0 : TParsedToken.SetMin(Frames, DataForSpan, out err2);
					if (err2 == (TFlxFormulaErrorValue)(byte)255 && checked(result2 * OutputMode) > 0)
					{
						DataForSpan = Frames;
						DateEntered = SeatName;
					}
				}
			}

			return DataForSpan;
		}

		/// <summary>
		/// The two members taking ExcelFile and bounds handle a range target, and the two taking
		/// object[,] handle an array target; SetStrictMode and Orientation run when createNewArray
		/// is true, TestTwoMinKeys and CreateManager otherwise.
		/// </summary>
		abstract protected object TestTwoMinKeys(ExcelFile LogOutput, int MultiMedia, int IntProperty3, int LengthLength, int SubValue, int Intent, object Sprites, int Copyright, TEvalState LockToken, TEvaluationId IconForeground);
		abstract protected object CreateManager(object[,] OutputFiles, object PropertyA, int UserMapper, bool HasGet);
		abstract protected object SetStrictMode(ExcelFile ModFlags, int KnownTypeCode, int ImageId, int WebRootUrl, int PurgeStorage, int Values1, object ReaderType, int SubProp, TEvalState GrocerySynonym, TEvaluationId DateTimeUtc);
		abstract protected object Orientation(object[,] OnceProperties, object EffectiveName, int Conference, bool OrderDate);

		internal override object Evaluate(TParsedTokenList IsLast, TFormulaCellContext WebMethod, TRangeAggregator TypeSystem, TEvalState Conneg, TEvaluationId ImageSource)
		{
			bool createNewArray = true;

			// With more than three arguments, the first value read is a flag parsed by
			// UpdateSeats; without it createNewArray stays true, and a value UpdateSeats cannot
			// parse gives #VALUE!.
			if (this.FArgCount > 3)
			{
				object preserve = IsLast.EvaluateNext(WebMethod, Conneg, ImageSource);
				if (preserve is TFlxFormulaErrorValue) return preserve;
				if (!TParsedToken.UpdateSeats(preserve, out createNewArray)) return TFlxFormulaErrorValue.ErrValue;
			}

			object ArraySize = IsLast.EvaluateNext(WebMethod, Conneg, ImageSource);
			if (ArraySize is TFlxFormulaErrorValue) return ArraySize;
			// The size must parse as an int of at least 1.
			if (!TParsedToken.SpecTestSub(ArraySize, out int sz, out TFlxFormulaErrorValue err) || sz < 1) return err;

			EventQuery r1 = null;
			EventQuery r2 = null;
			object[,] arrayRefs2 = null;

			// The target comes back either as an array in arrayRefs2 or as the two ends r1 and r2;
			// any result other than the value cast from 255 ends evaluation with that error.
			TFlxFormulaErrorValue errref = TParsedToken.GetStackValue(IsLast, WebMethod, Conneg, ImageSource, out r1, out r2, out arrayRefs2, TFlxFormulaErrorValue.ErrValue, true, false, true);
			if (errref != (TFlxFormulaErrorValue)(byte)255) return errref;

			// A range target must stay on one Defaulto object and one FireMethod, otherwise the
			// result is #REF!.
			if (r1 != null)
			{
				if ((object)r1.Defaulto != (object)r2.Defaulto || r1.FireMethod != r2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
			}
			// GetPageRanges receives both ends by ref before their bounds are read below.
			TParsedToken.GetPageRanges(ref r1, ref r2);

			object bytes = IsLast.EvaluateNext(WebMethod, Conneg, ImageSource);
			if (bytes is TFlxFormulaErrorValue) return bytes;

			if (arrayRefs2 != null)
			{
				if (createNewArray) return Orientation(arrayRefs2, bytes, sz, WebMethod.Dates1904);
				// When no new array is made, a null or ServiceAdded value gives #N/A; with
				// createNewArray such values are passed on unchanged.
				if (bytes == null || bytes is ServiceAdded) return TFlxFormulaErrorValue.ErrNA;
				return CreateManager(arrayRefs2, bytes, sz, WebMethod.Dates1904);
			}

			if (createNewArray) return SetStrictMode(r1.Defaulto, r1.FireMethod, r1.GetterRole, r1.Scrollable, r2.GetterRole, r2.Scrollable, bytes, sz, Conneg, ImageSource);
			if (bytes == null || bytes is ServiceAdded) return TFlxFormulaErrorValue.ErrNA;
			return TestTwoMinKeys(r1.Defaulto, r1.FireMethod, r1.GetterRole, r1.Scrollable, r2.GetterRole, r2.Scrollable, bytes, sz, Conneg, ImageSource);
		}

	}
}
