/*
 * Builds the report tag nodes that turn a template tag and its arguments into a value, each
 * subclassing FileParameter. Static factory methods or constructors split the tag's argument text,
 * check the argument counts and turn nested arguments into TOneCellValue trees through
 * OutputVisitor. Evaluation happens later in RunProcess, which writes the value into the PersonTwo
 * result's Parentheses, and in most tags sets Secret to CbStkMax. The conditional tags pick a
 * child value in FindReferences, report the chosen condition to the tracker and then realize that
 * child. Each tag disposes the child values it owns before calling the base Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;

using FlexCel.Core;

namespace FlexCel.Report{
	#region Tag Calcs

	/// <summary>
	/// A tag returning a cell reference.
	/// </summary>
	internal class RgbColor : FileParameter
	{
        /// <summary>
        /// Row and column offsets used only in the two-argument form; they stay 0 when a named
        /// range is given.
        /// </summary>
        int Col;
        int Row;
        /// <summary>
        /// Indexed by the named range's NameSheetIndex; slot 0 is the fallback when the active
        /// sheet has no entry of its own.
        /// </summary>
        TCellAddress[] CellAddrs; //null when offsets are given.
        string RangeName;
        /// <summary>
        /// Set only by the three-argument form; an absolute axis ignores the offsets passed to
        /// RunProcess.
        /// </summary>
        bool ColAbsolute;
        bool RowAbsolute;

        /// <summary>
        /// Accepts one argument (a named range), two (numeric row and column offsets) or three (a
        /// named range plus row-absolute and column-absolute flags, in that order); zero or more
        /// than three throw.
        /// </summary>
        internal RgbColor(ExcelFile xls, TOneCellValue formatValue, string name, List<TRichString> param)
            : base (name, TValueType.Ref, -1)
        {
            if (param.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name);
            if (param.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, name);

            Col = 0;
            Row = 0;
            CellAddrs = null;
            RangeName = string.Empty;

            if (param.Count == 1 || param.Count == 3)
            {
                RangeName = FromDateTime.TestHue(param[0]);
				// Sized SheetCount + 1 so that sheet indexes 1..SheetCount and slot 0 all fit.
				CellAddrs = new TCellAddress[xls.SheetCount + 1];

				bool found = false;
				// Every name is scanned, so a name defined on several sheets fills several slots;
				// a later match for the same slot overwrites an earlier one.
				for (int i = 1; i <= xls.NamedRangeCount; i++)
				{
					TXlsNamedRange nr = xls.GetNamedRange(i);
					if (string.Equals(RangeName, nr.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						CellAddrs[nr.NameSheetIndex] = new TCellAddress(xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						found = true;
					}
				}

				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);
				if (param.Count == 3)
				{
					// The flags must match the formula true or false token after trimming,
					// ignoring case; any other text throws.
					string strTrue = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
					string strFalse = TFormulaMessages.TokenString(TFormulaToken.fmFalse);

					string s = FromDateTime.TestHue(param[1]).Trim();
					if (string.Equals(s, strTrue, StringComparison.OrdinalIgnoreCase)) RowAbsolute = true;
					else if (!string.Equals(s, strFalse, StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, strTrue, strFalse);
					}

					s = FromDateTime.TestHue(param[2]).Trim();
					if (string.Equals(s, strTrue, StringComparison.OrdinalIgnoreCase)) ColAbsolute = true;
					else if (!string.Equals(s, strFalse, StringComparison.OrdinalIgnoreCase))
					{
						FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, strTrue, strFalse);
					}
				}
            }

            // Offsets are parsed with the invariant culture and floored, so "2.7" gives 2 and
            // "-0.5" gives -1; text the parse call rejects throws.
            if (param.Count == 2)
            {
                double dRow;
                if (!ArglistAccess.InsertCalendar(FromDateTime.TestHue(param[0]).Trim(), CultureInfo.InvariantCulture, out dRow))
                    FlxMessages.ThrowException (FlxErr.ErrInvalidRefTag2, FromDateTime.TestHue(param[0]));
                Row = (int)Math.Floor(dRow);
                double dCol;
                if (!ArglistAccess.InsertCalendar(FromDateTime.TestHue(param[1]).Trim(), CultureInfo.InvariantCulture, out dCol))
                    FlxMessages.ThrowException (FlxErr.ErrInvalidRefTag2, FromDateTime.TestHue(param[1]));
                Col = (int)Math.Floor(dCol);
            }
        }

		/// <summary>
		/// Offset form: row 4, rowOffset 1, Row 2 give reference row 4 + 1 + 2 + 1 = 8, always
		/// relative. Named form: the named range's address plus the offsets on the axes that are
		/// not absolute.
		/// </summary>
		protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo result)
		{
			result.Secret = CbStkMax;
			TCellAddress ret;
			if (CellAddrs == null)
				ret = new TCellAddress(row + rowOffset + Row + 1, col + colOffset + Col + 1);
			else
			{
				// The address for the active sheet wins, then slot 0; if both are empty the tag
				// throws.
				TCellAddress ca = CellAddrs[result.ToolTip.ActiveSheet];
                if (ca == null) ca = CellAddrs[0];
                if (ca == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);

				// The sheet name is written only when it differs from the current sheet, compared
				// ignoring case, so same-sheet references stay unqualified.
				string sheet = string.Empty;
				if (!string.Equals(ca.Sheet, result.ToolTip.SheetName, StringComparison.CurrentCultureIgnoreCase))
					sheet = ca.Sheet;

				// With RowAbsolute false, a named range at row 5 and rowOffset 3 give row 8; with
				// it true the row stays 5.
				int c = ColAbsolute ? 0 : colOffset;
				int r = RowAbsolute ? 0 : rowOffset;

				ret = new TCellAddress (sheet, r + ca.Row, c + ca.Col, RowAbsolute, ColAbsolute);
			}
			result.Parentheses = ret.CellRef;
		}

    }

	/// <summary>
	/// A tag returning whether a name or a data field is defined.
	/// </summary>
	internal class ParentPrivate : FileParameter
	{
		/// <summary>
		/// Computed once in the constructor; RunProcess only returns it, so the answer reflects the
		/// names and data sets that exist at parse time.
		/// </summary>
		private bool val;

        /// <summary>
        /// Takes the expression and an optional scope word, which must equal StrDefinedGlobal or
        /// StrDefinedLocal ignoring case; the scope defaults to global.
        /// </summary>
        internal ParentPrivate(TOneCellValue formatValue, TRichString tagName, TRichString tagParams, CSharpAssembly config, FlexCelReport report, FileActions band)
			: base (tagName.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> param = new  List<TRichString>();
			string fname = tagName.ToString();
			OutputVisitor.BlockCopyChars(tagName, tagParams, param);
			if (param.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, fname);
			if (param.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, fname);

			bool global = true;
			if (param.Count >= 2)
			{
				string sg = FromDateTime.TestHue(param[1]);
				if (string.Equals(sg, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase)) global = true;
				else if (string.Equals(sg, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase)) global = false;
				else FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, sg, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}
            val = IsDefined(FromDateTime.TestHue(param[0]), global, config, report, band);
		}
        
        protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo result)
		{
			result.Secret = CbStkMax;
			result.Parentheses = val;
		}

        /// <summary>
        /// An expression without DbSeparator is a plain name: the part before ParamDelim is looked
        /// up in config.BackwardReader, then report.Waiters, UsedNonces and Drawing, and the first
        /// hit returns true. With a null report only the config is checked. An expression with a
        /// separator is treated as a field.
        /// </summary>
        private static bool IsDefined(string expression, bool global, CSharpAssembly config, FlexCelReport report, FileActions band)
        {
            if (expression.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
            {
                string s = expression;
                int pos = s.IndexOf(ReportTag.ParamDelim);
                string name = pos < 0 ? s : s.Substring(0, pos);

                LeafULong usedNonces = null;
                if (report != null) usedNonces = report.UsedNonces;

                TcpServiceType waiters = null;
                if (report != null)  waiters = report.Waiters;

                ExpressionNode drawing = null;
                if (report != null) drawing = report.Drawing;

                if (config.BackwardReader != null && config.BackwardReader.ContainsKey(name))  return true;
                if (waiters != null && waiters.ContainsKey(name))  return true;
                if (usedNonces != null && usedNonces.ContainsKey(name))  return true;
                if (drawing != null && drawing.ContainsKey(name)) return true;
                return false;
            }
            else
            {
                return IsFieldDefined(expression, global, band, report);
            }
        }

        /// <summary>
        /// Splits at the last separator, so "a.b.c" gives data set "a.b" and field "c". Global
        /// scope looks the data set up through the report; local scope walks the band and its
        /// Supplier chain. A missing data set returns false before any field is checked.
        /// </summary>
        private static bool IsFieldDefined(string expression, bool global, FileActions band, FlexCelReport report)
        {
            FileActions part =  band;
            int posDot = expression.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);
            if (posDot < 0) return false;
            
            string dataSetName = expression.Substring(0, posDot);
            string fieldPart = expression.Substring(posDot + 1);
            int pos = fieldPart.IndexOf(ReportTag.ParamDelim);
            string name = pos < 0 ? fieldPart : fieldPart.Substring(0, pos);

            int columnIndex = -1;

            if (global)
            {
                ClassCast link = FindDataSet(dataSetName, report);
                if (link == null) return false;
                columnIndex = link.InterestedIn.GetColumn(name);
            }
            else
            {
                // Matches the band's EndpointOrder against the data set name, ignoring case in the
                // current culture.
                while (part != null && !string.Equals(part.EndpointOrder, dataSetName, StringComparison.CurrentCultureIgnoreCase))
                {
                    part = part.Supplier;
                }

                if (part == null || part.CallMethod == null) return false;
                columnIndex = part.CallMethod.SetTypeface(name);
            }

            // These special column names count as defined whenever the data set was found, even if
            // it has no column of that name.
            if (string.Equals(name, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(name, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(name, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(name, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)) return true;

            return columnIndex >= 0;
        }

        /// <summary>
        /// A null report yields null, which makes a global field lookup report false.
        /// </summary>
        private static ClassCast FindDataSet(string name, FlexCelReport report)
        {
            if (report == null) return null;
            return report.AddNonceRow(name);
        }        

    }

	/// <summary>
	/// A tag returning the value of another cell.
	/// </summary>
	internal class APersistentMap : FileParameter
	{
		/// <summary>
		/// The parsed content of the referenced cell, owned by this tag and disposed with it.
		/// </summary>
		TOneCellValue Value;

        internal APersistentMap(string name, TOneCellValue formatValue, TOneCellValue value, int index) : base(name, TValueType.Equal, index)
		{
			Value = value;
		}

		protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo result)
		{
			result.Secret = CbStkMax;
			Value.OnRealized(row, col, rowOffset, colOffset, result);
		}

        /// <summary>
        /// Parses the text of another cell as template content. Text before the first
        /// external-reference separator selects the sheet and the rest is the cell. The active
        /// sheet is changed while reading and is restored in the outer finally, even when parsing
        /// throws.
        /// </summary>
        internal static APersistentMap AsDecimalTest(ExcelFile xls, CSharpAssembly config, int valuePos, FileActions band, FlexCelReport report, string name, TOneCellValue formatValue, TRichString param, int index)
		{
			string cellName = param.ToString();
			int sheet = xls.ActiveSheet;
			try
			{
				string sep = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef);
				int pos = cellName.IndexOf(sep, StringComparison.Ordinal);
				if (pos >= 0)
				{
					xls.ActiveSheetByName = cellName.Substring(0, pos);
					cellName = cellName.Substring(pos + 1);
				}
				TCellAddress ca = new TCellAddress(cellName);
				// The key is the upper-cased sheet name plus the cell, so the same cell reached
				// again while it is still being parsed is detected as a circular reference.
				string sname = xls.SheetName.ToUpperInvariant() + sep + ca.CellRef;
				if (config.TheHttpRequest.ContainsKey(sname)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, sname);
				// The key is removed in the finally below, so only nested visits to a cell count
				// as circular; two sibling tags that read the same cell both succeed.
				config.TheHttpRequest.Add(sname, sname);
				try
				{
					// The referenced cell is read on the sheet selected above, then parsed with
					// the caller's config, band and report.
					return new APersistentMap(name, formatValue, OutputVisitor.SetEndpoint(xls.GetCellValue(ca.Row, ca.Col), xls, config, valuePos, band, report), index);
				}
				finally
				{
					config.TheHttpRequest.Remove(sname);
				}
			}
			finally
			{
				xls.ActiveSheet = sheet;
			}
		}

		/// <summary>
		/// Returns the wrapped value directly, so callers see the referenced cell's content rather
		/// than this wrapper.
		/// </summary>
		internal override TOneCellValue FindReferences(int row, int col, int rowOffset, int colOffset, Gender tracker, int flags)
		{
			return Value;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (Value != null)
					{
						Value.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	/// <summary>
	/// A tag matching or replacing text with a regular expression.
	/// </summary>
	internal class Selection : FileParameter
	{
		/// <summary>
		/// Built once at construction from the pattern and options and reused on every evaluation.
		/// </summary>
		internal Regex regex;
		internal TOneCellValue value;
		internal TOneCellValue replace;

        internal Selection(string name, TOneCellValue formatValue, string pattern, RegexOptions options, TOneCellValue aValue, TOneCellValue aReplace)
			: base (name, TValueType.Regex, -1)
		{
			regex = new Regex(pattern, options);
			value = aValue;
			replace = aReplace;
		}

        /// <summary>
        /// Expects three or four arguments: the ignore-case flag, the pattern, the value to search
        /// and an optional replacement. The flag is checked only after the other arguments are
        /// parsed and must be exactly "0" or "1" after trimming. The value and the replacement are
        /// each parsed starting from position -1, independently of valuePos.
        /// </summary>
        internal static Selection TestCInt32Id(ExcelFile xls, CSharpAssembly config, int valuePos, FileActions band, FlexCelReport report, TOneCellValue formatValue, TRichString tagName, TRichString tagParams)
        {
            List<TRichString> param = new List<TRichString>();
            OutputVisitor.BlockCopyChars(tagName, tagParams, param);
            if (param.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagName.ToString());
            if (param.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tagName.ToString());

            string pattern = FromDateTime.TestHue(OutputVisitor.GetChunkName(xls, param[1], ref valuePos));
            RegexOptions options = RegexOptions.None;

            int pos = -1;
            TOneCellValue aValue = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(xls, param[2], ref pos), xls, config, pos, band, report);
            TOneCellValue aReplace = null;
            pos = -1;
            if (param.Count > 3) aReplace = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(xls, param[3], ref pos), xls, config, pos, band, report);

            string ignorecase = param[0].ToString((IFormatProvider)CultureInfo.CurrentCulture).Trim();
            if (ignorecase == "1") options |= RegexOptions.IgnoreCase;
            else if (ignorecase != "0")
                FlxMessages.ThrowException(FlxErr.ErrInvalidValue, FlxParam.IgnoreCase.ToString(), ignorecase, 0, 1);
            return new Selection(tagName.ToString(), formatValue, pattern, options, aValue, aReplace);
        }

		/// <summary>
		/// The source value is realized into a scratch result that shares the caller's LowerCase.
		/// With a replacement, every match is replaced; without one, the text of the first match is
		/// returned, which is an empty string when nothing matches.
		/// </summary>
		protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo output)
		{
			string result = null;
			PersonTwo temp = new PersonTwo(output.LowerCase);

			this.value.OnRealized(row, col, rowOffset, colOffset, temp);
			if (replace != null)
			{
				PersonTwo r = new PersonTwo(output.LowerCase);
				this.replace.OnRealized(row, col, rowOffset, colOffset, r);
				result = regex.Replace(FromDateTime.TestHue(temp.Parentheses), FromDateTime.TestHue(r.Parentheses));
			}
			else result = regex.Match(FromDateTime.TestHue(temp.Parentheses)).ToString();

			output.Parentheses = result;
			output.Secret = CbStkMax;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (value != null)
					{
						value.Dispose();
					}
					if (replace != null)
					{
						replace.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	/// <summary>
	/// Holds two lists of cell values and a number.
	/// </summary>
	internal class SortBy : IDisposable
	{
		public SortBy()
		{
		}

		internal TOneCellValue[] Value;
		internal int Min;
		internal TOneCellValue[] Max;

		/// <summary>
		/// Disposes each non-null element of both arrays; either array may be null.
		/// </summary>
		public void Dispose()
		{
			if (Value != null)
			{
				foreach (TOneCellValue arg in Value)
				{
					if (arg != null) arg.Dispose();
				}
			}

			if (Max != null)
			{
				foreach (TOneCellValue arg in Max)
				{
					if (arg != null) arg.Dispose();
				}
			}
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// A tag marking a formula.
	/// </summary>
	internal class WebHost : FileParameter
	{
        internal WebHost(string name, TOneCellValue formatValue) : base (name, TValueType.Formula, -1)
		{
		}

		/// <summary>
		/// Sets result.Initializing before the base processing runs, so the flag is already set
		/// while the base writes the result.
		/// </summary>
		protected override void RunProcess(int row, int col, int totalRows, int totalCols, PersonTwo result)
		{
			result.Initializing = true;
			base.RunProcess(row, col, totalRows, totalCols, result);
		}
    }
	/// <summary>
	/// A tag returning the value of the first condition that holds.
	/// </summary>
	internal class KVPair : FileParameter
	{
		/// <summary>
		/// One entry per condition and value pair, holding the condition text, its compiled
		/// condition and the parsed value.
		/// </summary>
		private PintaCore[] val;

        internal KVPair(string name, TOneCellValue formatValue, PintaCore[] values) : base(name, TValueType.IFS, -1)
		{
			val = values;
		}

        /// <summary>
        /// Arguments alternate condition and value, so there must be at least two and an even
        /// count; four arguments give two pairs, kv[0] with kv[1] and kv[2] with kv[3]. Each value
        /// is parsed from its own copy of valuePos.
        /// </summary>
        internal static KVPair CleanDB(ExcelFile xls, CSharpAssembly config, int valuePos, FileActions band, FlexCelReport report, TOneCellValue formatValue, TRichString tagName, TRichString tagParams)
        {
            List<TRichString> kv = new List<TRichString>();
            OutputVisitor.BlockCopyChars(tagName, tagParams, kv);
            if (kv.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagName.ToString());
            if (kv.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, tagName.ToString());

            PintaCore[] val = new PintaCore[kv.Count / 2];
            for (int i = 0; i < val.Length; i++)
            {
                val[i].Ensures = kv[i * 2].ToString();
                val[i].BorderFrame = new ChainImported(kv[i * 2].ToString(), xls, band, report, config);

                int pos = valuePos;
                val[i].ClauseRole = OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(xls, kv[i * 2 + 1], ref pos), xls, config, pos, band, report);
            }

            return new KVPair(tagName.ToString(), formatValue, val);
        }

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (val != null)
					{
						for (int i = 0; i < val.Length; i++)
						{
							if (val[i].ClauseRole != null) val[i].ClauseRole.Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// When no condition holds, the result becomes the #N/A error value instead of any branch.
		/// </summary>
		protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo result)
		{
			base.RunProcess(row, col, rowOffset, colOffset, result);

			TOneCellValue res = this.FindReferences(row, col, rowOffset, colOffset, result.LowerCase, result.FlagsOffset);

			if (res == null)
			{
				result.Parentheses = TFlxFormulaErrorValue.ErrNA;
				return;
			}

			res.OnRealized(row, col, rowOffset, colOffset, result);
		}

		/// <summary>
		/// Conditions are tested in order and the first one that holds wins; only the winning
		/// condition's text is sent to the tracker, with true.
		/// </summary>
		internal override TOneCellValue FindReferences(int row, int col, int rowOffset, int colOffset, Gender tracker, int flags)
		{
			for (int i = 0; i < val.Length; i++)
			{
				if (val[i].BorderFrame.AddBeforeStop(row, col, rowOffset, colOffset, tracker, flags))
				{
					if (tracker != null) tracker.WriteRegex(this.val[i].Ensures, true);
					return val[i].ClauseRole;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// A tag returning one of two values depending on a condition.
	/// </summary>
	internal class SparkleLogger : FileParameter
	{
		/// <summary>
		/// The raw condition text, kept only to report to the tracker which branch was taken.
		/// </summary>
		private string ConditionText;
		private ChainImported Condition;
		private TOneCellValue TrueValue;
		private TOneCellValue FalseValue;

        internal SparkleLogger(string name, TOneCellValue formatValue, string conditionText, ChainImported condition, TOneCellValue trueValue, TOneCellValue falseValue)
			: base (name, TValueType.IF, -1)
		{
			Condition = condition;
			TrueValue = trueValue;
			FalseValue = falseValue;
			ConditionText = conditionText;
		}

        /// <summary>
        /// Splits the arguments into at most three parts: the condition, the true value and the
        /// false value. A missing or blank condition throws. Both branches are parsed starting from
        /// the same valuePos.
        /// </summary>
        internal static SparkleLogger MakeRef(ExcelFile xls, CSharpAssembly config, int valuePos, FileActions band, FlexCelReport report, TOneCellValue formatValue, TRichString tagName, TRichString tagParams)
        {
            TRichString[] ret = new TRichString[3];
            OutputVisitor.TestClass(tagName, tagParams, ret, true);

            if (ret[0] == null || string.IsNullOrEmpty(ret[0].ToString().Trim()))
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagName.ToString());

            int pos1 = valuePos;
            int pos2 = valuePos;
            return new SparkleLogger(tagName.ToString(), formatValue, ret[0].ToString(), new ChainImported(ret[0].ToString(), xls, band, report, config),
                OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(xls, ret[1], ref pos1), xls, config, pos1, band, report),
                OutputVisitor.SetEndpoint(OutputVisitor.GetChunkName(xls, ret[2], ref pos2), xls, config, pos2, band, report));
        }

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (TrueValue != null)
					{
						TrueValue.Dispose();
					}
					if (FalseValue != null)
					{
						FalseValue.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The tracker records the condition text with true when the chosen value is the TrueValue
		/// object itself, compared by reference, and false otherwise.
		/// </summary>
		protected override void RunProcess(int row, int col, int rowOffset, int colOffset, PersonTwo result)
		{
			base.RunProcess(row, col, rowOffset, colOffset, result);
			TOneCellValue res = this.FindReferences(row, col, rowOffset, colOffset, result.LowerCase, result.FlagsOffset);
			if (result.LowerCase != null) result.LowerCase.WriteRegex(this.ConditionText, ReferenceEquals(res, this.TrueValue));
			res.OnRealized(row, col, rowOffset, colOffset, result);
		}

		/// <summary>
		/// The condition is evaluated on every call, with the same offsets, tracker and flags as
		/// the surrounding evaluation.
		/// </summary>
		internal override TOneCellValue FindReferences(int row, int col, int rowOffset, int colOffset, Gender tracker, int flags)
		{
			if (this.Condition.AddBeforeStop(row, col, rowOffset, colOffset, tracker, flags))
			{
				return TrueValue;
			}

			return this.FalseValue;
		}
	}

	#endregion
}
