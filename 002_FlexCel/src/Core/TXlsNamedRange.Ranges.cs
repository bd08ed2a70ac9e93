using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	public partial class TXlsNamedRange : TXlsCellRange
	{
		#region Ranges
		/// <summary>
		/// The ranges the name refers to, in the active sheet of workbook.
		/// </summary>
		public TXlsCellRange[] GetRanges(ExcelFile workbook)
		{
			return GetRanges(workbook, workbook.ActiveSheet);
		}

		/// <summary>
		/// The ranges the name refers to. A name with no formula is its own range; a formula is read as a list of
		/// ranges separated by commas, each maybe with a sheet name, and only those of sheet are returned (a range
		/// without a sheet counts as being in it).
		/// </summary>
		public TXlsCellRange[] GetRanges(ExcelFile workbook, int sheet)
		{
			if (string.IsNullOrEmpty(RangeFormula))
			{
				if (SheetIndex > 0 && SheetIndex != sheet) return new TXlsCellRange[0];
				return new TXlsCellRange[] { new TXlsCellRange(Top, Left, Bottom, Right) };
			}

			List<TXlsCellRange> result = new List<TXlsCellRange>();
			string f = RangeFormula.StartsWith("=") ? RangeFormula.Substring(1) : RangeFormula;
			foreach (string part in SplitTopLevel(f))
			{
				string p = part.Trim();
				if (p.StartsWith("(") && p.EndsWith(")")) p = p.Substring(1, p.Length - 2);
				int bang = p.LastIndexOf('!');
				if (bang >= 0)
				{
					string sheetName = p.Substring(0, bang).Trim();
					if (sheetName.Length > 1 && sheetName[0] == '\'' && sheetName[sheetName.Length - 1] == '\'') sheetName = sheetName.Substring(1, sheetName.Length - 2).Replace("''", "'");
					if (workbook.GetSheetIndex(sheetName, false) != sheet) continue;
					p = p.Substring(bang + 1);
				}
				try
				{
					result.Add(WholeRowsOrColumns(p) ?? new TXlsCellRange(p));
				}
				catch (ArgumentException)
				{
					// Parts that are not plain ranges (functions, constants) have no cells to return.
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Whole columns ($A:$C) or whole rows ($2:$4), as print areas and titles often are, or null for other text.
		/// </summary>
		private static TXlsCellRange WholeRowsOrColumns(string p)
		{
			string[] ends = p.Replace("$", "").Split(':');
			if (ends.Length != 2 || ends[0].Length == 0 || ends[1].Length == 0) return null;
			if (ends[0].TrimStart(LetterChars).Length == 0 && ends[1].TrimStart(LetterChars).Length == 0)
				return new TXlsCellRange(1, new TCellAddress(ends[0] + "1").Col, FlxConsts.MaxRowCount, new TCellAddress(ends[1] + "1").Col);
			int top, bottom;
			if (int.TryParse(ends[0], out top) && int.TryParse(ends[1], out bottom)) return new TXlsCellRange(top, 1, bottom, FlxConsts.MaxColCount);
			return null;
		}

		private static readonly char[] LetterChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();

		private static List<string> SplitTopLevel(string f)
		{
			List<string> parts = new List<string>();
			int depth = 0;
			bool quoted = false;
			int start = 0;
			for (int i = 0; i < f.Length; i++)
			{
				char c = f[i];
				if (c == '\'') quoted = !quoted;
				else if (!quoted && c == '(') depth++;
				else if (!quoted && c == ')') depth--;
				else if (!quoted && depth <= 1 && c == ',')
				{
					parts.Add(f.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(f.Substring(start));
			return parts;
		}
		#endregion

		#region Parsed formula
		/// <summary>
		/// The definition of the name as a parsed formula: <see cref="RangeFormula"/>, or when that is empty the
		/// absolute reference to the range (with its sheet when <see cref="SheetIndex"/> is one). The text is read as
		/// a reference formula, where names not yet defined are allowed; sheet is the sheet the formula is read in
		/// (the sheet its names are looked up in).
		/// </summary>
		internal TParsedTokenList TestTryCatch(ExcelFile workbook, int sheet)
		{
			string formula = RangeFormula;
			if (string.IsNullOrEmpty(formula))
			{
				string first = new TCellAddress(Top, Left, true, true).CellRef;
				string last = new TCellAddress(Bottom, Right, true, true).CellRef;
				formula = first == last ? first : first + ":" + last;
				if (SheetIndex > 0 && workbook != null) formula = TCellAddress.QuoteSheet(workbook.GetSheetName(SheetIndex)) + "!" + formula;
			}

			TFormulaParser parser = new TFormulaParser(workbook, true, sheet, false, formula, TParseErrorMode.RaiseUnlessRecovering, false, false, null, TFmReturnType.Ref, false);
			parser.MinusTest();
			parser.Parse();
			return parser.GetParsedTokens();
		}
		#endregion
	}
}
