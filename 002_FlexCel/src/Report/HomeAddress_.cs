/*
 * Turns report tags into cell reference text or HTML output blocks. HomeAddress parses its
 * arguments once in the constructor: either a named range with optional absolute flags, or two
 * numeric offsets. When EmitGetVar runs later, it combines these with the current position offsets
 * and writes the reference text to Master.ObjectType. ElementRule only picks an EventReference
 * value from its mode flag and hands it to the logger before the base emission runs.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using System.Globalization;
using FlexCel.Pdf;
using FlexCel.Render;
using FlexCel.XlsAdapter;
	
namespace FlexCel.Report
{
	#region HomeAddress
	internal class HomeAddress: ExplicitBlock
	{
		private int Top;
		private int Left;
		/// <summary>
		/// Indexed by each name's NameSheetIndex, so it holds one slot per sheet plus slot 0. Slots
		/// with no matching name stay null, and the array stays null in the two-offset form.
		/// </summary>
		private TCellAddress[] Address;
		private string NamedRange = string.Empty;
		private bool IsAbsoluteRow = false;
		private bool IsAbsoluteCol = false;
		
		internal HomeAddress(ExcelFile xls, TOneCellValue OneCellValue, string OriginalFormula, List<TRichString> Formula)
			:base(OriginalFormula, TValueType.Ref, -1)
		{
			// Accepted counts are 1 or 3 (a named range, optionally followed by row and column
			// absolute flags) and 2 (row and column offsets).
			if (Formula.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, OriginalFormula);
			if (Formula.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, OriginalFormula);
			Top = 0;
			Left = 0;
			Address = null;
			NamedRange = string.Empty;
			if (Formula.Count == 1 || Formula.Count == 3)
			{
				NamedRange = IntRect.RemoveAt(Formula[0]);
				Address = new TCellAddress[xls.SheetCount + 1];
				
				bool Found = false;

				// Names match case-insensitively and every match is stored, so a name defined on
				// several sheets fills several slots. A later match with the same sheet index
				// overwrites the earlier one.
				for (int i = 1; i <= xls.NamedRangeCount; i++)
				{
					TXlsNamedRange Nr = xls.GetNamedRange(i);
					if (string.Equals(NamedRange, Nr.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						Address[Nr.NameSheetIndex] = new TCellAddress(xls.GetSheetName(Nr.SheetIndex), Nr.Top, Nr.Left, false, false);
						Found = true;
					}
				}

				if (!Found)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, NamedRange);
				}

				if (Formula.Count == 3)
				{
					string s = IntRect.RemoveAt(Formula[1]).Trim();
					// Only the TRUE or FALSE token text is accepted, ignoring case and surrounding
					// spaces; anything else throws.
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						IsAbsoluteRow = true;
					}
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}
					s = IntRect.RemoveAt(Formula[2]).Trim();
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						IsAbsoluteCol = true;
					}
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}
				}
			}

			if (Formula.Count == 2)
			{
				double Dtop = 0;
				if (!HomogenizeEx.ReferenceLocal(IntRect.RemoveAt(Formula[0]).Trim(), CultureInfo.InvariantCulture, out Dtop))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, IntRect.RemoveAt(Formula[0]));
				}
				// Offsets are floored, so 2.7 becomes 2 and -0.5 becomes -1.
				Top = (int)Math.Floor(Dtop);

				double Dleft = 0;
				if (!HomogenizeEx.ReferenceLocal(IntRect.RemoveAt(Formula[1]).Trim(), CultureInfo.InvariantCulture, out Dleft))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, IntRect.RemoveAt(Formula[1]));
				}
				Left = (int)Math.Floor(Dleft);
			}
		}
		
		protected override void EmitGetVar(int TopLeft, int Layout, int Unit, int Alignment, MyLogger Master)
		{
			Master.AutoSort = RandomLock;
			TCellAddress a;
			if (Address == null)
			{
				// Example: TopLeft 10, Unit 2 and Top 3 give row 16.
				a = new TCellAddress(TopLeft + Unit + Top + 1, Layout + Alignment + Left + 1);
			}
			else
			{
				// The active sheet's own slot is preferred, with slot 0 as the fallback. If both
				// are empty, the name is reported as invalid.
				TCellAddress CellAddress = Address[Master.PointerHover.ActiveSheet];
                if (CellAddress == null)
                {
                    CellAddress = Address[0];
                }
                if (CellAddress == null)
                {
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, NamedRange);
                }
				string Sheet = string.Empty;

				// The sheet prefix is left out when the name points to the current sheet, so the
				// reference stays local.
				if (!string.Equals(CellAddress.Sheet, Master.PointerHover.SheetName, StringComparison.CurrentCultureIgnoreCase))
				{
					Sheet = CellAddress.Sheet;
				}

				// Absolute parts ignore the current offset: a name at row 5 with Unit 2 gives row
				// 7, or row 5 when the row is absolute.
				int Row = IsAbsoluteRow ? 0 : Unit;
				int Col = IsAbsoluteCol ? 0 : Alignment;

				a = new TCellAddress(Sheet, Row + CellAddress.Row, Col + CellAddress.Col, IsAbsoluteRow, IsAbsoluteCol);
			}
			Master.ObjectType = a.CellRef;
		}
	}
	#endregion

	#region ElementRule
	internal class ElementRule : ExplicitBlock
	{
		private EventReference Family;

		internal ElementRule(string originalFormula, TOneCellValue displayValue, bool sgmlMode)
			: base(originalFormula, TValueType.Html, -1)
		{
			Family = sgmlMode ? EventReference.ExternKeyword : EventReference.CharSetTypeRef;
		}

		protected override void EmitGetVar(int pp, int level, int index, int arg, MyLogger il)
		{
			// Set before the base emission so the chosen value is already in place when the base
			// call runs.
			il.InstanceFields = Family;
			base.EmitGetVar(pp, level, index, arg, il);
		}
	}
	#endregion
}
