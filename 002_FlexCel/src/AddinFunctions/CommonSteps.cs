/*
 * Computes an exclusive-or over boolean values from three sources: a rectangular block of cells
 * across a range of sheets, two single values, or an in-memory array. The only instance is the
 * shared ForceOneLine. In each path, values that convert to boolean are folded with ^, error
 * values stop the result or are skipped depending on option flags, and ErrValue is returned when
 * no boolean was seen.
 */
using System;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Logical helper: the range, pairwise and array methods XOR booleans.
    /// </summary>
    internal class CommonSteps : LocalTemporary
    {
		public static readonly CommonSteps ForceOneLine = new CommonSteps();

		private CommonSteps()
		{
		}

		/// <summary>
		/// The first two ints bound the outer loop, the next pair bound the rows, and
		/// TotalSize..MinimumChildSize bound the sheet index. When all three pairs collapse to one
		/// cell, that cell's resolved value is returned as it is, without conversion. Otherwise
		/// each sheet index found at each visible cell is folded in; e.g. true, true, false gives
		/// false.
		/// </summary>
		internal override Object TestDistinctS(
															Country wb,
															int FiscalMonth, int UseLegacyColLength, int UseLegacyRowLength, int TotalSize, int MinimumChildSize, int forceDataset,
															OAuthTools TemplateHash,
															CoreTick MockBackend)
		{
			bool HaveValue = false;
			bool FinalOr = false;
			EndOfLine2(ref FiscalMonth, ref UseLegacyColLength, ref UseLegacyRowLength, ref TotalSize, ref MinimumChildSize, ref forceDataset);
			if (FiscalMonth == UseLegacyColLength && UseLegacyRowLength == forceDataset && TotalSize == MinimumChildSize)
				return SwitchMode4(wb.TagCache.ResolveValue(FiscalMonth, UseLegacyRowLength, TotalSize, -1, TemplateHash, MockBackend), wb.MethodTable);

			for (int col = FiscalMonth; col <= UseLegacyColLength; col++)
			{
				int MaxRow = wb.TagCache.GetRowCount(col);
				for (int row = UseLegacyRowLength; row <= forceDataset; row++)
				{
					if (row > MaxRow) break;
					// Rows reported hidden are skipped only when the Placeholder option is set.
					if (TemplateHash.Placeholder && wb.TagCache.GetRowHidden(col, row)) continue;

					// Indexes are visited from high to low, so an index below TotalSize ends the
					// scan of this cell, while one above MinimumChildSize or zero is only skipped.
					for (int n = wb.TagCache.ColToIndex(col, row, MinimumChildSize); n > 0; n--)
					{
						int TIndex = wb.TagCache.ColFromIndex(col, row, n);
						if (TIndex > MinimumChildSize || TIndex == 0) continue;
						if (TIndex < TotalSize) break;

						object value = SwitchMode4(wb.TagCache.ResolveValue(col, row, TIndex, n, TemplateHash, MockBackend), wb.MethodTable);
						if (value is TFlxFormulaErrorValue)
						{
							if (TemplateHash.Foreground) continue;
							return value;
						}

						// With BufferWriter set, the first non-error value ends the scan with
						// ErrNA.
						if (TemplateHash.BufferWriter) return TFlxFormulaErrorValue.ErrNA;

						bool bVal;
						if (AccessDialect.RoundTrip(value, out bVal))
						{
							FinalOr ^= bVal;
							HaveValue = true;
						}
					}
				}
			}

			if (HaveValue) return FinalOr;
			return TFlxFormulaErrorValue.ErrValue;
		}

        /// <summary>
        /// Errors win, with value1 checked first. A null on either side returns the other argument
        /// unchanged, but value1 must still convert to boolean before a null value2 is accepted.
        /// E.g. true and false gives true; "x" and null gives ErrValue.
        /// </summary>
        internal override object EmptyIf(object value1, object value2, bool SetOnSQL)
        {
            if (value1 is TFlxFormulaErrorValue) return value1;
            if (value2 is TFlxFormulaErrorValue) return value2;

            bool Value1Bool = false;
            bool Value2Bool = false;

            if (value1 == null) return value2;

            if (!AccessDialect.RoundTrip(value1, out Value1Bool)) return TFlxFormulaErrorValue.ErrValue;
            if (value2 == null) return value1;

            if (!AccessDialect.RoundTrip(value2, out Value2Bool)) return TFlxFormulaErrorValue.ErrValue;

            return Value1Bool ^ Value2Bool;
        }

        /// <summary>
        /// Only true flips the result, so an array of true, true, false gives false; an array with
        /// no booleans gives ErrValue.
        /// </summary>
        internal override Object VariadicArgs3c(object[,] FirstValue)
        {
            bool HaveBool = false, TrueFound = false;
            for (int i = 0; i < FirstValue.GetLength(0); i++)
            {
                for (int j = 0; j < FirstValue.GetLength(1); j++)
                {
                    if (FirstValue[i, j] is bool)
                    {
                        // Each true flips the result; only booleans count, other values are
                        // skipped.
                        TrueFound ^= (bool)FirstValue[i, j];
                        HaveBool = true;
                    }
                }
            }

            if (HaveBool) return TrueFound;
            return TFlxFormulaErrorValue.ErrValue;
        }
	}
}
