/*
 * Performs one replace step per cell. ParseResult decides from the search value and the cell's
 * content what to write, lets an optional callback change or skip each write, and counts the cells
 * it handled in FFunction. Expando orders cell values: nulls go last, error values just before
 * them, and every other pair is left to UrlStatus.WithFlags. Two shared Expando instances cover
 * value mode and formula mode.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class ParseResult : FlexCel.Core.ObjChain3
	{
		private readonly Object Val;
		private readonly Core.TRichString Keyword;

		public int FFunction;
		public Action<Core.TReplaceAction> Castclass;

		internal ParseResult(bool CompileRequired, Object NothingOrNull, Object ObjectValue, bool BooleanValue, bool DoTryAgain, bool CheckFile, Action<FlexCel.Core.TReplaceAction> OnReplace):
			base(CompileRequired, NothingOrNull, BooleanValue, DoTryAgain, CheckFile)
		{
			this.Castclass = OnReplace;


			// DateTime values are kept as they are, so IsSameDatatype can match them against
			// date-formatted cells; other values go through ConvertToAllowedObject.
			if (ObjectValue is DateTime) Val = ObjectValue;
			else Val = Core.TExcelTypes.ConvertToAllowedObject(ObjectValue, CompileRequired);

			// Keyword always ends up non-null: it is the value itself when that is a rich string,
			// its ToString text otherwise, or an empty rich string for null.
			Keyword = ObjectValue as FlexCel.Core.TRichString;
			if (Keyword == null && ObjectValue != null) Keyword = new FlexCel.Core.TRichString(ObjectValue.ToString());
			if (Keyword == null) Keyword = new FlexCel.Core.TRichString();
		}

		internal override bool IsNotSet(Core.ExcelFile Xls, Object s, int Row, int Col, bool FormulaMode)
		{
			FlexCel.Core.TFormula f = s as Core.TFormula;
			int XF = Xls.GetCellFormat(Row, Col);

			// Unless DoMarkTask is set, formula cells are left untouched.
			if (!DoMarkTask)
			{	
				if (f != null) return false; //we need to keep a formula.
			}

			if (s == null) return false; //empty cells are like unset ones.

			// In value mode with matching types the cell gets Val as a whole; otherwise
			// replacement text is built and then interpreted.
			if (!FormulaMode && IsSameDatatype(s, Val, Xls, Row, Col))
			{
				Object cellValue = Val;
				if (!ProcessReplacementAction(Xls, Row, Col, ref XF, ref cellValue))
				{
					Xls.SetCellValue(Row,Col, cellValue, XF);
				}
			}
			else
			{
				Core.TRichString v = GetReplacementText(Xls, s, Row, Col, FormulaMode);
				// Text that begins with the formula start token becomes a new formula. That
				// formula keeps the old formula's span, or gets a default span when the cell held
				// no formula.
				if (v != null && v.Value != null && v.Length > 0 && v.Value.StartsWith(Core.TFormulaMessages.TokenString(Core.TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				{
					Core.TFormulaSpan s1 = f == null ? new Core.TFormulaSpan() : f.Span;

					Object v2 = new Core.TFormula(v.Value, null, s1);
					if (!ProcessReplacementAction(Xls, Row, Col, ref XF, ref v2))
					{
						Xls.SetCellValue(Row, Col, v2, XF);
					}
				}
				else
				{
					if (f != null)
					{
						Core.TFormulaSpan s1 = f.Span;
						// A formula whose span is not a single cell is left alone rather than
						// being overwritten with plain text.
						if (!s1.IsOneCell) return false;
					}

					Object v3 = Xls.ConvertString(v, ref XF, null);
					if (!ProcessReplacementAction(Xls, Row, Col, ref XF, ref v3))
					{
						Xls.SetCellValue(Row, Col, v3, XF);
					}
				}
			}

			// The counter grows even when the callback skipped the write, and every path of this
			// method returns false.
			FFunction++;
			return false;
		}


		private bool ProcessReplacementAction(Core.ExcelFile Xls, int Row, int Col, ref int XF, ref Object CellValue)
		{
			if (Castclass != null)
			{
				// FFunction + 1 is the number this replacement will have, for example 1 for the
				// first cell. The callback may change the format and the value, or set
				// SkipReplacement.
				Core.TReplaceAction Action = new Core.TReplaceAction(Xls, Row, Col, FFunction + 1, XF, CellValue);
				Castclass(Action);
				XF = Action.XF;
				CellValue = Action.CellValue;
				return Action.SkipReplacement;
			}
			return false;
		}

		private Core.TRichString GetReplacementText(Core.ExcelFile Xls, Object s, int Row, int Col, bool FormulaSearch)
		{
			// Outside formula search the whole cell becomes Keyword. In formula search the cell's
			// own text is kept, and Replace is called on it with Keyword's text and the inherited
			// CurrentSize and BottomMargin.
			if (!FormulaSearch) return Keyword;

			Core.TRichString v = s as FlexCel.Core.TRichString;
			if (v == null) v = new Core.TRichString(Core.SearchPane.AddScope(s)); 
			return v.Replace(CurrentSize, Keyword.ToString(), BottomMargin);
		}

		private static bool IsSameDatatype(Object v1, Object v2, Core.ExcelFile Xls, int Row, int Col)
		{
			if ((v1 is bool) && (v2 is bool)) return true;
			if ((v1 is Double) && (v2 is Double)) return true;
			// A DateTime search value matches a cell holding a number or date whose format
			// shows a date or time.
			if ((v2 is DateTime) && IsDateOrTime(v1, Xls,Row, Col)) return true;
			return false;
		}

		private static bool IsDateOrTime(Object v, Core.ExcelFile Xls, int Row, int Col)
		{
			if (!(v is Double || v is DateTime)) return false;

			FlexCel.Core.TXFormat f = Xls.GetFormat(Xls.GetCellFormat(Row, Col));
			return Core.TFlxNumberFormat.HasDateOrTime(f.Format);
		}

		internal override void SetOptions()
		{
		}

	}

	/// <summary>
	/// Compares cell values for ordering.
	/// </summary>
	internal class Expando : System.Collections.IComparer
	{
		private readonly bool UseFormula;

		/// <summary>
		/// Creates a new comparer. True for formulas.
		/// </summary>
		internal Expando(bool useFormula)
		{
			UseFormula = useFormula;
		}

		/// <summary>
		/// Returns a negative number if a minor than b, 0 if they're equal and a positive number if a greater than b.
		/// </summary>
		public int Compare(Object a, Object b)
		{
			a = Core.TExcelTypes.ConvertToAllowedObject(a, UseFormula);
			b = Core.TExcelTypes.ConvertToAllowedObject(b, UseFormula);

			// Nulls sort after every other value, so Compare(null, 5) is 1 and Compare(5, null) is
			// -1.
			if (a == null)
			{
				if (b == null) return 0;
				return 1;
			}
			if (b == null) return -1;

			if (a is Core.TFlxFormulaErrorValue)
			{//error values are larger than any other.
				// Two error values compare by their numeric codes.
				if (b is Core.TFlxFormulaErrorValue) return ((int)a).CompareTo((int)b);
				return 1;
			}
			if (b is Core.TFlxFormulaErrorValue) return -1;

			Object o = Core.UrlStatus.WithFlags(a, b);
			// Any result from WithFlags that is not an int counts as equal.
			if (o is int) return (int)o;
			return 0;
		}
		internal static readonly Expando ElseExpr = new Expando(false);
		internal static readonly Expando GitBinPath = new Expando(true);

	}
}
