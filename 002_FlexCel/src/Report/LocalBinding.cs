/*
 * Merges a block of cells in the output sheet. If the tag text names a range in the template, the
 * bounds are fixed when the object is built. Otherwise the text becomes a cell value that
 * VisitBinary evaluates each time. That result is either a range name in the target file or one or
 * two addresses. The bounds are shifted by the row and column offsets before the merge.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class LocalBinding: Migration
	{
		private int top, left, bottom, right;
		private readonly TOneCellValue OriginRange;
		internal LocalBinding(ExcelFile ctx, PdbFile prevContext, DefaultImpl src, FlexCelReport report, string dataField, TOneCellValue rangeCell, string textRange)
			: base(dataField, TValueType.MergeRange, -1)
		{
			// When a named range is found, OriginRange stays null and every visit merges the
			// stored bounds.
			if (TryReadNamedRange(ctx, textRange)) return;

			int sheet = -1;
            OriginRange = DenialReason.EnsureSize(DenialReason.GroupEquals(ctx, new TRichString(textRange), ref sheet), ctx, prevContext, sheet, src, report);
		}

        private bool TryReadNamedRange(ExcelFile xls, string rangeName)
        {
            // The lookup checks the active sheet first and then falls back to sheet index 0.
            TXlsNamedRange nr = xls.GetNamedRange(rangeName, -1, xls.ActiveSheet);			
			if (nr == null) nr = xls.GetNamedRange(rangeName, -1, 0);

            if (nr != null)
            {
                top = nr.Top;
                left = nr.Left;
                bottom = nr.Bottom;
                right = nr.Right;
                return true;
            }
            return false;
        }

		protected override void VisitBinary(int row, int col, int rowOffset, int colOffset, CaseLabel nf)
		{
			if (OriginRange != null)
			{
				CaseLabel c = new CaseLabel();
				OriginRange.CanBeVolatile(row, col, 0, 0, c);
				string r = DtoChildObject.DetachDragDrop(c.Doers);

                // The bounds are fields, so each visit overwrites the ones left by the previous
                // visit.
                if (nf.CorFunction != null && !TryReadNamedRange(nf.CorFunction, r))
                {
                    string[] sp = r.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));

                    // One part means a single cell, whose address then serves as both corners.
                    if (sp == null || (sp.Length != 2 && sp.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, r);
                    TCellAddress ca = new TCellAddress(sp[0]);
                    top = ca.Row;
                    left = ca.Col;

                    if (sp.Length > 1) ca = new TCellAddress(sp[1]);
                    bottom = ca.Row;
                    right = ca.Col;
                }
			}

			// For bounds rows 2 to 3 and columns 2 to 4 with rowOffset 10, the merge covers rows
			// 12 to 13. Without a target file, nothing is merged.
			if (nf.CorFunction != null)
				nf.CorFunction.MergeCells(top + rowOffset, left + colOffset, bottom + rowOffset, right + colOffset);

			base.VisitBinary(row, col, rowOffset, colOffset, nf);
		}


	}
}
