/*
 * A report value that yields a cell reference as text: either a fixed offset from the cell being
 * filled, or the top-left cell of a named range. The constructor checks and parses its one to
 * three arguments once. ExpandCapacity then builds the reference for each position, shifting it by
 * the block's first row and column unless that axis was marked absolute.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CryptoKey: BrushSorter
	{
		private int NameEscaped, Referer;
		private TCellAddress[] SourceProperty;
		private string NistTypeUri;
        private bool MethodVar;
        private bool ForceDefault;

		internal CryptoKey(ExcelFile xls, TOneCellValue AutoRoot, string serial, List<TRichString> str)
            : base(serial, TValueType.Ref, -1)
		{
			// One argument names a range, two give row and column offsets, and three give a range
			// name plus absolute-row and absolute-column flags. Zero arguments, or more than
			// three, throw.
			if (str.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, serial);
			if (str.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, serial);

			NameEscaped = 0;
			Referer = 0;
			SourceProperty = null;
			NistTypeUri = string.Empty;

			if (str.Count == 1 || str.Count == 3)
			{
				NistTypeUri = CV_special.EnumeratorTest(str[0]);
				// Slots are indexed by NameSheetIndex, so SheetCount + 1 entries cover indexes 0
				// to SheetCount. Every named range whose name matches, ignoring case, fills its
				// slot, and a later match for the same index overwrites an earlier one.
				SourceProperty = new TCellAddress[xls.SheetCount + 1];
				bool Found = false;
				for (int i = 1; i <= xls.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = xls.GetNamedRange(i);
					if (string.Equals(NistTypeUri, nr.Name, StringComparison.CurrentCultureIgnoreCase)) 
					{
						SourceProperty[nr.NameSheetIndex] = new TCellAddress(xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						Found = true;
					}
				}
				// A name that matches no named range throws at once rather than at fill time.
				if (!Found) 
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, NistTypeUri);

				if (str.Count == 3)
				{
					string s = CV_special.EnumeratorTest(str[1]).Trim();
					// Each flag must be the formula text for true or false, compared ignoring case
					// after trimming; anything else throws.
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						MethodVar = true;
					}
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}

					s = CV_special.EnumeratorTest(str[2]).Trim();
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						ForceDefault = true;
					}
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}
				}
			}

			if (str.Count == 2)
			{
				double d = 0;
				// Offsets parse with the invariant culture and are floored, so 1.7 becomes 1 and
				// -0.5 becomes -1.
				if (!BlowUpModule.EnumToString(CV_special.EnumeratorTest(str[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out d)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CV_special.EnumeratorTest(str[0]));
				NameEscaped = (int)Math.Floor(d);

				double d1 = 0;
				if (!BlowUpModule.EnumToString(CV_special.EnumeratorTest(str[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out d1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CV_special.EnumeratorTest(str[1]));
				Referer = (int)Math.Floor(d1);
			}
		}

		protected override void ExpandCapacity(int CurrentRow, int CurrentCol, int rFirst, int cFirst, RootDest Result)
		{
			Result.CsrfHookName = TestFileInput;
			TCellAddress ToRef;
			if (SourceProperty == null)
			{
				// The reference sums the current position, the block start, the offset and one:
				// CurrentRow 2, rFirst 3 and a row offset of 1 give row 2 + 3 + 1 + 1 = 7.
				ToRef = new TCellAddress(CurrentRow + rFirst + NameEscaped + 1, CurrentCol + cFirst + Referer + 1);
			}
			else
			{
				// A range defined for the active sheet wins; otherwise slot 0 is used, and if
				// neither is set the tag throws.
				TCellAddress BookRef = SourceProperty[Result.ExactArity.ActiveSheet];
				if (BookRef == null) BookRef = SourceProperty[0];
				if (BookRef == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, NistTypeUri);
				
				string BookSource = string.Empty;
				// The sheet name is written only when the range lives on a different sheet than
				// the one being filled.
				if (!string.Equals(BookRef.Sheet, Result.ExactArity.SheetName, StringComparison.CurrentCultureIgnoreCase))
					BookSource = BookRef.Sheet;

                // An absolute axis keeps the range's own row or column. A relative axis is shifted
                // by the block's first row or column. The same flags mark the resulting reference
                // absolute.
                int newRow = (MethodVar) ? 0 : rFirst;
                int newCol = (ForceDefault) ? 0 : cFirst;

				ToRef = new TCellAddress(BookSource,
                                                newRow + BookRef.Row,
                                                newCol + BookRef.Col,
						                        MethodVar, 
                                                ForceDefault);
			}
			Result.DayMap = ToRef.CellRef;
		}
	}
}
