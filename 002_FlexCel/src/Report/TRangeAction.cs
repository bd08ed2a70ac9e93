using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Base for steps whose range comes from a cell value, given either as a named range or as a
	/// reference.
	/// </summary>
	internal abstract class TRangeAction : TDeferredAction, IDisposable
	{
		[FlexCel.Core.Borrower]
		protected TOneCellValue ProxyAuthorize;

		protected int BooleanUpper;
		
		protected int OAuthPanel;
		protected int DefSym;
		protected int RcWork;

		protected bool VS2010Solution;
		protected bool FrameReg;
		protected bool CntThreads;
		protected bool ClusterDnsJson;

		internal TRangeAction(TOneCellValue cellValue, TBandType kind, int orderRow, int orderCol) : base(kind, 0, 0, orderRow, orderCol)
		{
			if (cellValue != null)
			{
				// A cell value holding a single constant entry is resolved once, here; any other
				// value is kept and resolved again on each run in JoinInto.
				if (cellValue.Count == 1 && cellValue[0].ValueType == TValueType.Const)
				{
					ProcessAlpha(cellValue);
				}
				else
				{
					this.ProxyAuthorize = cellValue;
				}
			}
		}

		protected void ProcessAlpha(TOneCellValue cellValue)
		{
			TReportValue state = new TReportValue();
			state.Xls = cellValue.Xls;
			cellValue.Evaluate(this.FOrderRow - 1, this.FOrderCol - 1, 0, 0, state);

			// The name is looked up on the active sheet first, then as a workbook name.
			TXlsNamedRange nr = state.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(state.Value), -1, state.Xls.ActiveSheet);
			if (nr == null)
			{
				nr = state.Xls.GetNamedRange(FlexCel.Core.ReactiveList.ValueToText(state.Value), -1, 0);
			}

			if (nr != null)
			{
				this.FRow = nr.Top;
				this.FCol = nr.Left;
				this.BooleanUpper = nr.Bottom;
				this.OAuthPanel = nr.Right;
				// Sheets stay at -1 when the name is on the active sheet, so deletion works on the
				// current sheet.
				if (nr.SheetIndex != state.Xls.ActiveSheet)
				{
					DefSym = nr.SheetIndex;
					RcWork = nr.SheetIndex;
				}
				else
				{
					DefSym = -1;
					RcWork = -1;
				}
				VS2010Solution = false;
				FrameReg = false;
				CntThreads = false;
				ClusterDnsJson = false;
				return;
			}

			// Splits "A1:B2" into two parts; a single cell gives one part, used for both corners.
			string[] refPart = FlexCel.Core.ReactiveList.ValueToText(state.Value).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
			if (refPart == null || refPart.Length != 2 && refPart.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FlexCel.Core.ReactiveList.ValueToText(state.Value));

			TCellAddress c = new TCellAddress(refPart[0]);
			if (c.Sheet == null || c.Sheet.Length == 0)
			{
				DefSym = -1;
			}
			else
			{
				DefSym = cellValue.Xls.GetSheetIndex(c.Sheet);
			}

			this.FRow = c.Row;
			this.FCol = c.Col;
			// Absolute parts are not moved by the shifts applied in JoinInto.
			VS2010Solution = c.RowAbsolute;
			FrameReg = c.ColAbsolute;
			if (refPart.Length > 1) c = new TCellAddress(refPart[1]);

			if (c.Sheet == null || c.Sheet.Length == 0)
			{
				// A second corner with no sheet inherits the first corner's sheet.
				RcWork = DefSym;
			}
			else
			{
				RcWork = cellValue.Xls.GetSheetIndex(c.Sheet);
			}

			this.BooleanUpper = c.Row;
			this.OAuthPanel = c.Col;
			CntThreads = c.RowAbsolute;
			ClusterDnsJson = c.ColAbsolute;
		}

		/// <summary>
		/// Turns the stored corners into report coordinates, adding the row and column offsets made
		/// by earlier steps to each relative part.
		/// </summary>
		protected void JoinInto(TWaitingCoords iteratedPaths, out int rowStart, out int colStart, out int rowEnd, out int colEnd)
		{
			if (ProxyAuthorize != null)
			{
				ProcessAlpha(ProxyAuthorize);
			}

			rowStart = FRow;
			if (!VS2010Solution)
			{
				rowStart += iteratedPaths.RowOffset;
				if (rowStart > iteratedPaths.RowsInMaster)
				{
					rowStart += iteratedPaths.InternalRows;
				}
			}

			rowEnd = this.BooleanUpper;
			if (!CntThreads)
			{
				rowEnd += iteratedPaths.RowOffset;
				if (rowEnd > iteratedPaths.RowsInMaster)
				{
					rowEnd += iteratedPaths.InternalRows;
				}
			}

			colStart = FCol;
			if (!FrameReg)
			{
				colStart += iteratedPaths.ColOffset;
				if (colStart > iteratedPaths.ColumnsInMaster)
				{
					colStart += iteratedPaths.InternalColumns;
				}
			}

			colEnd = this.OAuthPanel;
			if (!ClusterDnsJson)
			{
				colEnd += iteratedPaths.ColOffset;
				if (colEnd > iteratedPaths.ColumnsInMaster)
				{
					colEnd += iteratedPaths.InternalColumns;
				}
			}
		}

		/// <summary>
		/// Frees the kept cell value; it is set to null so a second call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (ProxyAuthorize != null)
				{
					ProxyAuthorize.Dispose();
				}
				ProxyAuthorize = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
