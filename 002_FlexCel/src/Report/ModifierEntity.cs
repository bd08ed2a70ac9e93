/*
 * Builds a cell reference string for a report tag. With one or three arguments the tag names a
 * workbook named range, optionally followed by true/false flags that make its row and column
 * absolute. With two arguments it gives row and column offsets added to the current cell. The
 * constructor resolves the range or parses the offsets once, and each evaluation turns them into
 * an address relative to the cell being filled.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Report
{
 	internal class ModifierEntity: SearchPanel
	{
		private readonly int RowOffset;
		private readonly int ColOffset;
		private readonly TCellAddress[] RangeAddresses;
		private readonly string RangeName;
		private readonly bool RowAbsolute;
		private readonly bool ColAbsolute;

		internal ModifierEntity(ExcelFile Workbook, TOneCellValue aCellValue, string TagText, System.Collections.Generic.List<TRichString> Args) : base(TagText, TValueType.Ref, - 1)
		{
			if (Args.Count <= 0)
			{
				FlxMessages.ThrowException (FlxErr.ErrMissingArgs, TagText);
			}
			if (Args.Count > 3)
			{
				FlxMessages.ThrowException (FlxErr.ErrTooMuchArgs, TagText);
			}

			RowOffset = 0;
			ColOffset = 0;
			RangeAddresses = null;
			RangeName = string.Empty;
			if (Args.Count == 1 || Args.Count == 3)
			{
				RangeName = SearchPane.AddScope(Args[0]);
				// Slots are indexed by the name's sheet index, sized so index SheetCount fits. A
				// name that matches more than once for the same slot keeps the last match, and no
				// match at all is an error.
				RangeAddresses = new TCellAddress[Workbook.SheetCount + 1];
				bool Found = false;
				for (int i = 1; i <= Workbook.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = Workbook.GetNamedRange(i);
					if (string.Equals(RangeName, nr.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						RangeAddresses[nr.NameSheetIndex] = new TCellAddress(Workbook.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						Found = true;
					}
				}
				if (!Found)
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);
				}

				if (Args.Count == 3)
				{
					// Both flags are trimmed and compared, ignoring case, with the formula tokens
					// for true and false. Any other text is rejected.
					string boolText = SearchPane.AddScope(Args[1]).Trim();
					if (string.Equals(boolText, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						RowAbsolute = true;
					}
					else if (!string.Equals(boolText, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, boolText,
							TFormulaMessages.TokenString(TFormulaToken.fmTrue),
							TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}

					boolText = SearchPane.AddScope(Args[2]).Trim();
					if (string.Equals(boolText, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
					{
						ColAbsolute = true;
					}
					else if (!string.Equals(boolText, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, boolText,
							TFormulaMessages.TokenString(TFormulaToken.fmTrue),
							TFormulaMessages.TokenString(TFormulaToken.fmFalse));
					}
				}

			}
			if (Args.Count == 2)
			{
				double RowValue;
				if (!AsyncSemaphore.AddChange(SearchPane.AddScope(Args[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out RowValue))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, SearchPane.AddScope(Args[0]));
				}
				// Offsets are parsed with the invariant culture and floored, so 2.7 gives 2 and
				// -0.5 gives -1.
				RowOffset = (int)Math.Floor(RowValue);
				
				double ColValue;
				if (!AsyncSemaphore.AddChange(SearchPane.AddScope(Args[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out ColValue))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, SearchPane.AddScope(Args[1]));
				}
				ColOffset = (int)Math.Floor(ColValue);
			}
		}

		protected override void IsNullOrZero(int RowAbs, int ColAbs, int RowOfs, int ColOfs, DynamicDrop Result)
		{
			Result.GetOnly = FOrdinal;
			TCellAddress ta;
		    if (RangeAddresses == null)
				ta = new TCellAddress(RowAbs +RowOfs + RowOffset + 1, ColAbs + ColOfs + ColOffset + 1);
			else
			{
				TCellAddress td = RangeAddresses[Result.RequestPath.ActiveSheet];
				if (td == null)
					td = RangeAddresses[0]; //same for all sheets

				if (td == null)
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);

				// The sheet name is left out when the range lies on the sheet being written, so
				// the reference stays on the current sheet.
				string Sheet = string.Empty;
				if (!string.Equals(td.Sheet, Result.RequestPath.SheetName, StringComparison.CurrentCultureIgnoreCase))
					Sheet = td.Sheet;

				// An absolute axis drops the offset. With td.Row 5 and RowOfs 3, the row is 8 when
				// relative and 5 when absolute.
				int Row = RowAbsolute? 0: RowOfs;
				int Col = ColAbsolute?0: ColOfs;
				ta = new TCellAddress(Sheet, Row + td.Row, Col + td.Col, RowAbsolute, ColAbsolute);
			}
			Result.NextRoleIndex = ta.CellRef;
		}
	}
}
