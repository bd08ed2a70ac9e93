/*
 * Base for steps whose target is a range address given by an expression. ToResultType resolves the
 * address, either once in the constructor or, when the expression is kept in Buffers, again on
 * every CompileLayout call. CompileLayout then applies the counters to each relative edge.
 * Resolved corners land in RWithMeta, Timestamps, HttpsProxy and Elemtype, and sheet bounds land
 * in SpeedOrders and GenericTypes. The four flags mark which edges are absolute.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Represents a command with a Range (rangeAddress).
	/// </summary>
	internal abstract class LeafUShort: BsonDocument, IDisposable
	{
        [Borrower]
        protected TOneCellValue Buffers;
		protected int HttpsProxy;
		protected int Elemtype;
		protected int SpeedOrders;
		protected int GenericTypes;
		protected bool OnlyNancy;
		protected bool SignOutCalled;
		protected bool TimeSpanField;
		protected bool DebitedAmount;
		
		internal LeafUShort(TOneCellValue argDataExpr, ProcSymIa64 argDataType, int argrowOffset, int argColOffset)
			:base(argDataType, 0, 0, argrowOffset, argColOffset)
		{
			if (argDataExpr == null) return;

			// When HttpBadRequest is 1 and the first item's CurrentStatus is 0, the address is
			// fixed once here; otherwise the expression is kept and re-evaluated on each run.
			if (argDataExpr.HttpBadRequest == 1 && argDataExpr[0].CurrentStatus == 0)
			{
				ToResultType(argDataExpr);
			}
			else
			{
				Buffers = argDataExpr;
			}
		
		}

        protected void ToResultType(TOneCellValue appliesToContext)
		{
            FieldGetter rfc = new FieldGetter();
            rfc.ModeImpl = appliesToContext.SourcePathVar;
            appliesToContext.VisitNewLine(HttpForm - 1, CurrentEncoder - 1, 0, 0, rfc); // -1 to change to xls Rows/Cols
            // A named range scoped to the active sheet is tried first, then one with sheet 0.
            TXlsNamedRange nr = rfc.ModeImpl.GetNamedRange(FlexCel.Core.ReturnSym.SendPlotPoints(rfc.SatFactor), -1, rfc.ModeImpl.ActiveSheet);
            if (nr == null) nr = rfc.ModeImpl.GetNamedRange(FlexCel.Core.ReturnSym.SendPlotPoints(rfc.SatFactor), -1, 0);

            if (nr != null)
            {
                RWithMeta = nr.Top;
                Timestamps = nr.Left;
                HttpsProxy = nr.Bottom;
                Elemtype = nr.Right;

                // A named range on the active sheet stores -1 for both sheet bounds, which callers
                // treat as the active sheet.
                if (nr.SheetIndex != rfc.ModeImpl.ActiveSheet)
                {
                    SpeedOrders = nr.SheetIndex;
                    GenericTypes = nr.SheetIndex;
                }
                else
                {
                    SpeedOrders = -1;
                    GenericTypes = -1;
                }

                OnlyNancy = false;
                SignOutCalled = false;
                TimeSpanField = false;
                DebitedAmount = false;
            }
            else
            {

                // When the text is not a name, it is split on the range separator into one or two
                // cell addresses. A single address serves as both corners because ca is reused
                // below.
                string[] s = FlexCel.Core.ReturnSym.SendPlotPoints(rfc.SatFactor).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
                if (s == null || s.Length != 2 && s.Length != 1)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FlexCel.Core.ReturnSym.SendPlotPoints(rfc.SatFactor));
                }
                TCellAddress ca = new TCellAddress(s[0]);
                // An address without a sheet gets -1; the second corner inherits the first
                // corner's sheet when it names none.
                if (ca.Sheet == null || ca.Sheet.Length == 0)
                {
                    SpeedOrders = -1;
                }
                else
                {
                    SpeedOrders = appliesToContext.SourcePathVar.GetSheetIndex(ca.Sheet);
                }
                RWithMeta = ca.Row;
                Timestamps = ca.Col;
                OnlyNancy = ca.RowAbsolute;
                SignOutCalled = ca.ColAbsolute;   

                if (s.Length > 1)
                    ca = new TCellAddress(s[1]);
                
                if (ca.Sheet == null || ca.Sheet.Length == 0)
                {
                    GenericTypes = SpeedOrders;
                }
                else
                {
                    GenericTypes = appliesToContext.SourcePathVar.GetSheetIndex(ca.Sheet);
                }
                HttpsProxy = ca.Row;
                Elemtype = ca.Col;
                TimeSpanField = ca.RowAbsolute;
                DebitedAmount = ca.ColAbsolute;
            }
		
		}
		protected void CompileLayout(BadJob1 counters, out int row1, out int row2, out int col1, out int col2)
		{
			if (Buffers != null) ToResultType(Buffers);

			row1 = RWithMeta;
			// Absolute edges stay as written. Relative ones get the row offset and then, if past
			// DynamicResult, LowLink too. Example: row 5 with SomeLocalTime 2 gives 7, and with
			// DynamicResult 6 and LowLink 3 it becomes 10.
			if (!OnlyNancy) 
			{
				row1 += counters.SomeLocalTime;
				if (row1 > counters.DynamicResult) row1 += counters.LowLink;
			}

			row2 = HttpsProxy;
			if (!TimeSpanField) 
			{
				row2 += counters.SomeLocalTime;
				if (row2 > counters.DynamicResult) row2 += counters.LowLink;
			}

			col1 = Timestamps;
			if (!SignOutCalled) 
			{
				col1 += counters.EventDeleted;
				if (col1 > counters.NamesBuilder) col1 += counters.OldNode;
			}

			col2 = Elemtype;
			if (!DebitedAmount) 
			{
				col2 += counters.EventDeleted;
				if (col2 > counters.NamesBuilder) col2 += counters.OldNode;
			}
		}

		
		/// <summary>
		/// Buffers is disposed and cleared only when disposing is true.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Buffers != null) Buffers.Dispose();
				Buffers = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
