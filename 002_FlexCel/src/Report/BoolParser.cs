/*
 * Builds a cell reference value for a report tag, either from a named range or from a pair of row
 * and column offsets. The constructor checks for one to three arguments and stores either
 * per-sheet anchor addresses or numeric offsets. ProcessStream combines that state with the
 * current cell position into a full reference string, and adds the sheet name only when it differs
 * from the active sheet.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class BoolParser : Model3
    {
		int Row = 0;
		int Col = 0;
		/// <summary>
		/// Indexed by the sheet index of each matching name. It stays null in the two-argument
		/// offset form, and ProcessStream uses that null to tell the two forms apart.
		/// </summary>
		TCellAddress[] CellReferences = null;
		string Name = string.Empty;

		/// <summary>
		/// When true, the anchor's row is used without the current row offset, and the reference is
		/// marked absolute in that direction.
		/// </summary>
		bool IsRow = false;
		bool IsCol = false;

		internal BoolParser (ExcelFile xls, TOneCellValue Item, string MinRange, List<TRichString> Args):
			base(MinRange, TValueType.Ref)
		{
			if (Args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MinRange);
			if (Args.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, MinRange);

			Row = 0;
			Col = 0;
			CellReferences = null;
			Name = string.Empty;

			if (Args.Count == 1 || Args.Count == 3)
			{
				Name = MetaWrapper.LogInternal(Args[0]);
				// Holds one slot per sheet plus slot 0, which ProcessStream falls back to when the
				// active sheet has no entry. Matching names with the same sheet index overwrite
				// each other, so the last one wins.
				CellReferences = new TCellAddress[xls.SheetCount + 1];

				bool fnd = false;
				for (int i = 1; i <= xls.NamedRangeCount; i++)
				{
					TXlsNamedRange n = xls.GetNamedRange(i);
					if (string.Equals(Name, n.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						CellReferences[n.NameSheetIndex] = new TCellAddress(xls.GetSheetName(n.SheetIndex), n.Top, n.Left, false, false);
						fnd = true;
					}
				}
				if (!fnd)
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);

				if (Args.Count == 3) 
				{
					string s = MetaWrapper.LogInternal(Args[1]).Trim();
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
						IsRow = true;
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

					s = MetaWrapper.LogInternal(Args[2]).Trim();
					if (string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
						IsCol = true;
					else if (!string.Equals(s, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
				}
			}

			if (Args.Count == 2)
			{
				double rw = 0;
				if (! TextLayer.ParseScript(MetaWrapper.LogInternal(Args[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out rw))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, MetaWrapper.LogInternal(Args[0]));
				// Offsets are floored, so "2.7" gives 2 and "-1.5" gives -2.
				Row = (int)Math.Floor(rw);

				double cw = 0;
				if (! TextLayer.ParseScript(MetaWrapper.LogInternal(Args[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out cw))
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, MetaWrapper.LogInternal(Args[1]));
				Col = (int)Math.Floor(cw);
			}

		}

		protected override void ProcessStream(int CompleteCalled, int Classification, int IsGeneral, int VisualElement, FieldRVATable Humidity)
		{
			TCellAddress ca;
			Humidity.ParentFactory = CacheEntries;

			if (CellReferences == null)
			{
				// Offset form: for example, CompleteCalled 4, IsGeneral 2 and Row 1 give row 8.
				ca = new TCellAddress(CompleteCalled + IsGeneral + Row + 1, Classification + VisualElement + Col + 1);
			}
			else
			{
				TCellAddress og = CellReferences[Humidity.HoverLogic.ActiveSheet];
				if (og == null) og = CellReferences[0];
				if (og == null)
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);


				string newSheet = string.Empty;

				// The sheet name is left empty when it matches the active sheet, so the reference
				// stays local.
				if (!string.Equals(og.Sheet, Humidity.HoverLogic.SheetName, StringComparison.CurrentCultureIgnoreCase))
					newSheet = og.Sheet;
				int newRow = IsRow ? 0 : IsGeneral;
				int newCol = IsCol ? 0 : VisualElement;

				ca = new TCellAddress(newSheet, newRow + og.Row, newCol + og.Col, IsRow, IsCol);
			}
			Humidity.Initobj = ca.CellRef; //We want the whole address, with the sheet.
		}

	}
}
