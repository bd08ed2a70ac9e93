/*
 * Produces a cell reference in one of three forms chosen by argument count. Two numbers give row
 * and column offsets from the current cell, while one or three arguments name a range, optionally
 * followed by whether row and column are absolute. When no argument contains a nested tag,
 * everything is parsed in the constructor and each named range is resolved per sheet up front;
 * otherwise the arguments are kept as values and evaluated for every cell. ExecuteResult picks the
 * path and writes a TCellAddress into the result.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Returns a cell reference, either as an offset from the current cell or relative to a named range.
	/// </summary>
	internal class VersionClass: SkipException
	{
        #region IDisposable Members
        /// <summary>
        /// Releases the unmanaged resources, disposes the nested call and the nested parameter arguments and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Values is only set in nested-tag mode, so it may be null here.
                if (disposing && Values != null)
                {
                    for (int i = 0; i < Values.Length; i++)
                    {
                        if (Values[i] != null) Values[i].Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        private readonly int AddRows;
        private readonly int AddCols;
        /// <summary>
        /// Indexed by the sheet a name is scoped to; slot 0 is the fallback used when the active
        /// sheet has no entry.
        /// </summary>
        private readonly TCellAddress[] RangeAddresses;
        private readonly string RangeName;
        private readonly bool RowAbsolute;
		private readonly bool ColAbsolute;
		private readonly TOneCellValue[] Values;


        internal VersionClass(ExcelFile Xls, FuncUtil Funcs, PowerSetting Config, FlexCelReport Owner, TOneCellValue DefaultValue, string TagText, List<TRichString> Args):
			base(TagText, TValueType.Ref)
		{			
			// Between one and three arguments are allowed.
			if (Args.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TagText);
			if (Args.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, TagText);

			AddRows = 0;
			AddCols = 0;
			RangeAddresses = null;
			RangeName = string.Empty;

			// If any argument holds an opening tag, all arguments are evaluated later per cell and
			// the fixed fields keep their defaults.
			if (HasNestedTags(Args))
			{
			    Values = ReadValues(Xls, Funcs, Config, Owner, Args);
				return;
			}

            if (Args.Count == 1 || Args.Count == 3)
            {
				RangeName = LogWriter.RemoveHandlers(Args[0]);
				// One slot per sheet plus slot 0; checked makes an overflowing size throw.
				RangeAddresses = new TCellAddress[checked(Xls.SheetCount + 1)];

				bool found = false;
				for (int i = 1; i <= Xls.NamedRangeCount; i++)
				{
					TXlsNamedRange name = Xls.GetNamedRange(i);
					// Every name that matches, ignoring case, fills the slot for its scope, so a
					// later duplicate in the same slot overwrites an earlier one.
					if (String.Equals(RangeName, name.Name, StringComparison.OrdinalIgnoreCase))
					{
						RangeAddresses[name.NameSheetIndex] = new TCellAddress(Xls.GetSheetName(name.SheetIndex), name.Top, name.Left, false, false);
						found = true;
					}
				}

				// A name that matches no defined range fails at parse time.
				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);

				if (Args.Count == 3)
				{
					string s = LogWriter.RemoveHandlers(Args[1]);
					RowAbsolute = ParseBool(s);
					s = LogWriter.RemoveHandlers(Args[2]);
					ColAbsolute = ParseBool(s);
				}
			}

            // Two arguments are numeric offsets parsed with the invariant culture; they are
            // floored, so 2.7 gives 2 and -1.5 gives -2, and checked throws if the result does not
            // fit an int.
            if (Args.Count == 2)
			{
				double row = 0;
				if (!FlexCel.Core.KVPair.FixUpOldFormat(LogWriter.RemoveHandlers(Args[0]).Trim(), CultureInfo.InvariantCulture, out row))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, LogWriter.RemoveHandlers(Args[0]));
				}
				AddRows = checked((int)Math.Floor(row));

				double col = 0;
				if (!FlexCel.Core.KVPair.FixUpOldFormat(LogWriter.RemoveHandlers(Args[1]).Trim(), CultureInfo.InvariantCulture, out col))
				{
					FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, LogWriter.RemoveHandlers(Args[1]));
				}
				AddCols = checked((int)Math.Floor(col));
			}
		}

		private TOneCellValue[] ReadValues(ExcelFile Xls, FuncUtil Funcs, PowerSetting Config, FlexCelReport Owner, List<TRichString> Args)
		{
			TOneCellValue[] result = new TOneCellValue[Args.Count];

			for (int i = 0; i < Args.Count; i++)
			{
				int tc = -1;
				result[i] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(Xls, Args[i], ref tc), Xls, Funcs, tc, Config, Owner);
			}

			return result;
		}

		private static bool HasNestedTags(List<TRichString> s)
		{
			for (int i = 0; i < s.Count; i++)
			{
				if (s[i].Value.Contains(ReportTag.StrOpen)) return true;
			}

			return false;
		}


		/// <summary>
		/// Forwards straight to ExecuteResult, so both entry points produce the same reference.
		/// </summary>
		protected override void InitProducers(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			ExecuteResult(RowBase, ColBase, RowOffset, ColOffset, Result);
		}


		protected override void ExecuteResult(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			Result.ConvertVisitor = AdtTokenHeader;

			if (Values != null)
			{
				EvalFromValues(RowBase, ColBase, RowOffset, ColOffset, Result);
				return;
			}

			TCellAddress CellAddress;
			if (RangeAddresses == null) 
			{
				// Offset mode: row is RowBase + RowOffset + AddRows + 1, so RowBase 2, RowOffset 3
				// and AddRows 1 give row 7; columns work the same way.
				CellAddress = checked(new TCellAddress(RowBase + RowOffset + AddRows + 1, ColBase + ColOffset + AddCols + 1));
			}
			else
			{
				// Prefers the entry for the active sheet and falls back to slot 0; with neither,
				// the tag throws.
				TCellAddress cAddr = RangeAddresses[Result.WcfAccessToken.ActiveSheet] ?? RangeAddresses[0];
                if (cAddr == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RangeName);

				string sh = string.Empty;
				// The sheet name is kept only when the range lives on another sheet than the
				// current one.
				if (!string.Equals(cAddr.Sheet, Result.WcfAccessToken.SheetName, StringComparison.OrdinalIgnoreCase)) sh = cAddr.Sheet;

				// An absolute row ignores RowOffset: a range at row 5 with RowOffset 3 gives row 8
				// when relative and row 5 when absolute. RowBase is not added in this mode.
				int row = RowAbsolute ? 0 : RowOffset;
				int col = ColAbsolute ? 0 : ColOffset;

				CellAddress = checked(new TCellAddress(sh, row + cAddr.Row, col + cAddr.Col, RowAbsolute, ColAbsolute));
			}
			
			Result.Committed2 = CellAddress;
		}
		private void EvalFromValues(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			// Same argument-count rule as the constructor: one or three values mean a named range,
			// two mean offsets.
			if (Values.Length == 1 || Values.Length == 3)
			{
				EvalNamedRange(Values, RowBase, ColBase, RowOffset, ColOffset, Result);
				return;
			}

			EvalOffsets(RowBase, ColBase, RowOffset, ColOffset, Result);
		}

		private void EvalOffsets(int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			int rr = EvalInt(Values[0], RowBase, ColBase, RowOffset, ColOffset, Result);
			int cc = EvalInt(Values[1], RowBase, ColBase, RowOffset, ColOffset, Result);
			Result.Committed2 = checked(new TCellAddress(RowBase + RowOffset + rr + 1, ColBase + ColOffset + cc + 1));
		}
		private static int EvalInt(TOneCellValue Value, int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			TimerMessage tr = new TimerMessage(Result.TimesTriggered);
			Value.OpenSCManager(RowBase, ColBase, RowOffset, ColOffset, tr);

			double dblRow;
			// A numeric result is used directly; any other result is read as text, trimmed and
			// parsed with the invariant culture, and unparsable text throws.
			if (!FlxUtils.IsValType<double>(tr.Committed2, out dblRow))
			{
				if (!FlexCel.Core.KVPair.FixUpOldFormat(LogWriter.RemoveHandlers(tr.Committed2).Trim(), CultureInfo.InvariantCulture, out dblRow)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, LogWriter.RemoveHandlers(LogWriter.RemoveHandlers(tr.Committed2).Trim()));
			}
			// Floored like the constructor's offsets, with checked conversion to int.
			return checked((int)Math.Floor(dblRow));
		}
		private static void EvalNamedRange(TOneCellValue[] TheseValues, int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			TimerMessage nn_name = new TimerMessage(Result.TimesTriggered);
			TheseValues[0].OpenSCManager(RowBase, ColBase, RowOffset, ColOffset, nn_name);

			// Looks the name up for the active sheet first, then again with sheet 0, and throws
			// only if both fail.
			TXlsNamedRange name = Result.WcfAccessToken.GetNamedRange(LogWriter.RemoveHandlers(nn_name.Committed2), -1, Result.WcfAccessToken.ActiveSheet);
			if (name == null) name = Result.WcfAccessToken.GetNamedRange(LogWriter.RemoveHandlers(nn_name.Committed2), -1, 0);
			if (name == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, LogWriter.RemoveHandlers(nn_name.Committed2));

			bool rowAbsolute = false;
			bool colAbsolute = false;
			// Without the two flags both parts stay relative.
			if (TheseValues.Length == 3)
			{
				rowAbsolute = EvalBool(TheseValues[1], RowBase, ColBase, RowOffset, ColOffset, Result);
				colAbsolute = EvalBool(TheseValues[2], RowBase, ColBase, RowOffset, ColOffset, Result);
			}

			// Only the range's top-left cell is used as the anchor.
			TCellAddress cAddr = new TCellAddress(Result.WcfAccessToken.GetSheetName(name.SheetIndex), name.Top, name.Left, false, false);

			string sh = string.Empty;
			if (!string.Equals(cAddr.Sheet, Result.WcfAccessToken.SheetName, StringComparison.OrdinalIgnoreCase)) sh = cAddr.Sheet;

			int row = rowAbsolute ? 0 : RowOffset;
			int col = colAbsolute ? 0 : ColOffset;

			Result.Committed2 = checked(new TCellAddress(sh, row + cAddr.Row, col + cAddr.Col, rowAbsolute, colAbsolute));
		}
		private static bool EvalBool(TOneCellValue Value, int RowBase, int ColBase, int RowOffset, int ColOffset, TimerMessage Result)
		{
			TimerMessage evaluated = new TimerMessage(Result.TimesTriggered);
			Value.OpenSCManager(RowBase, ColBase, RowOffset, ColOffset, evaluated);

			return ParseBool(LogWriter.RemoveHandlers(evaluated.Committed2));
		}
		/// <summary>
		/// Accepts only the formula tokens for true and false, trimmed and ignoring case; any other
		/// text throws.
		/// </summary>
		private static bool ParseBool(string s)
		{
			if (string.Equals(s.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
			if (!string.Equals(s.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, s, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
			return false;
		}
	}
}
