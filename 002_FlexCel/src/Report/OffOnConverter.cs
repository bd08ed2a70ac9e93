/*
 * Merges cells when the report writes this tag's cell. The range comes either from a named range
 * found at construction or from an expression evaluated at output to a name or an address such as
 * A1 or A1:B2. The stored bounds are offset by the output position and merged, and then the base
 * output runs.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	#region OffOnConverter
	internal class OffOnConverter: ResolveOptions 
	{
		#region Private
        private readonly TOneCellValue dynamicId;

        /// <summary>
        /// Bounds of the range to merge; they are rewritten by TryGetNamedRange or by each
        /// evaluated address.
        /// </summary>
        int top = 0;
        int left = 0;
        int bottom = 0;
        int right = 0;

		internal OffOnConverter(ExcelFile xls, CInt32Id sessionId, Sprite activeParent, FlexCelReport report, string fieldName, TOneCellValue columnExpresion, string options)
            : base(fieldName, TValueType.MergeRange, -1)
        {
			// A named range found here makes the expression unnecessary, so dynamicId stays null.
			if (TryGetNamedRange(xls, options)) return;

            int margin = -1;
            dynamicId = TextboxHelper.AtomHat1(TextboxHelper.GetMaster(xls, new TRichString(options), ref margin), xls, sessionId, margin, activeParent, report);
        }
		private bool TryGetNamedRange(ExcelFile xls, string range)
		{
			// The active sheet is searched first, then sheet 0.
			TXlsNamedRange namedRange = xls.GetNamedRange(range, -1, xls.ActiveSheet);
			if (namedRange == null)
				namedRange = xls.GetNamedRange(range, -1, 0);

			if (namedRange != null)
			{
				top = namedRange.Top;
				left = namedRange.Left;
				bottom = namedRange.Bottom;
				right = namedRange.Right;
				return true;
			}
			return false;
		}

		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
			if (dynamicId != null)
			{
				ExecutionState stateAux = new ExecutionState();
				dynamicId.SaveSettings(x, y, 0, 0, stateAux);

				string s = Native32.LastSearch2(stateAux.OnesComplement);
				
				// A name takes precedence over an address. With a single cell, bottom and right
				// repeat top and left.
				if (state.EndTimeOfDay != null && !TryGetNamedRange(state.EndTimeOfDay, s))
				{
					string[] address = s.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (address == null || address.Length != 2 && address.Length != 1)
						FlxMessages.ThrowException(FlxErr.ErrInvalidRef, s);

					TCellAddress ca = new TCellAddress(address[0]);
					this.top = ca.Row;
					this.left = ca.Col;
					if (address.Length > 1)
						ca = new TCellAddress(address[1]);
					this.bottom = ca.Row;
					this.right = ca.Col;
				}
			}

			if (state.EndTimeOfDay != null)
				state.EndTimeOfDay.MergeCells(this.top + top, this.left + right, this.bottom + top, this.right + right);
			base.DumpOptions(x, y, top, right, state);
		}
	}
	#endregion
}
