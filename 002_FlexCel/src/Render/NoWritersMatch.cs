using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.Render
{
	/// <summary>
	/// Caches the formats returned by ExcelFile, and optionally the final format and conditional format of every cell in a range.
	/// </summary>
	internal class NoWritersMatch
	{
		private JaggedArray cellWidths;
		
		private Dictionary<int,TFlxFormat> formats;

		public NoWritersMatch()
		{
			formats = new Dictionary<int, TFlxFormat>();
		}

		/// <summary>
		/// A cell counts as visible only when both its row height and column width are positive.
		/// Inside the cached range the answer is stored per row and column, so each is asked of xls
		/// only once.
		/// </summary>
		private bool UsesVariable(ExcelFile xls, int row, int col)
		{
            byte usesRh = 0;
            byte usesCw = 0;
            bool dontAlsoSave = false;

			if (cellWidths != null && cellWidths.InArray(row, col))
			{
				usesRh = cellWidths.GetRh(row);
                usesCw = cellWidths.GetCw(col);
                dontAlsoSave = true;
			}

			// A stored 0 is the "unknown" marker. It is also the value used for cells outside the
			// range, which forces a lookup every time.
			if (usesRh == 0)
			{
				if (xls.GetRowHeight(row, true) > 0)
					usesRh = 1;
				else
					usesRh = 2;

                // The result is only written back when the cell is inside the cached range.
                // Outside it there is no slot to write to.
                if (dontAlsoSave)
                {
                    cellWidths.SetRh(row, usesRh);
                }
			}

            if (usesCw == 0)
            {
                if (xls.GetColWidth(col, true) > 0)
                    usesCw = 1;
                else
                    usesCw = 2;

                if (dontAlsoSave)
                    cellWidths.SetCw(col, usesCw);
            }


			return usesCw == 1 && usesRh == 1;

		}

		/// <summary>
		/// Return the actual format used for cell Row,Col, with conditional formats applied.
        /// Be aware that formats returned by this method are cached on a Dictionary, so they are not completely new. Don't modify them.
		/// </summary>
		/// <param name="xls"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
		/// <param name="force">If true, the cell format is read even when the row or column is hidden.</param>
		/// <returns></returns>
		public TFlxFormat FindFile(ExcelFile xls, int row, int col, bool force)
		{
			TDrawingConditionalFormat ignore;
			return CleanUp(xls, row, col, force, true, out ignore);
		}

		/// <summary>
		/// Return the actual format used for cell Row,Col, and the conditional format that must be applied to it.
        /// Be aware that formats returned by this method are cached on a Dictionary, so they are not completely new. Don't modify them.
		/// </summary>
        /// <param name="xls"></param>
		/// <param name="row">Row to get the format from</param>
		/// <param name="col">Column to get the format from</param>
		/// <param name="force">If true, the cell format is read even when the row or column is hidden.</param>
		/// <param name="doCf">If true, conditional formats are applied to the result.</param>
		/// <param name="cf">The resulting CF</param>
		public TFlxFormat CleanUp(ExcelFile xls, int row, int col, bool force, bool doCf, out TDrawingConditionalFormat cf)
		{
			cf = null;
			int formatId = xls.DefaultFormatId;
			
			// Hidden cells skip the real lookup and fall back to DefaultFormatId, unless force is
			// set.
			bool usesVariable = force || UsesVariable(xls, row, col);
			
			if (usesVariable)
			{
                // A cached entry already holds the final format with conditional formats applied.
                // Returning it here avoids both the format lookup and re-evaluating conditional
                // formats.
                if (cellWidths != null && cellWidths.FormatExists(row, col))
                {
                    cf = cellWidths.GetCF(row, col);
                    return cellWidths.GetFormat(row, col);
                }

				formatId = xls.GetCellVisibleFormat(row, col);
			}


			TFlxFormat format;
			// Formats are shared by id across calls, so callers must not modify the returned
			// object.
			if (!formats.TryGetValue(formatId, out format))
			{
				format = xls.GetFormat(formatId);
				formats[formatId] = format;
			}

            
			// Conditional formats are still evaluated when doCf is false if a range is cached.
			// This way the cache always stores final formats for later doCf calls.
			if (doCf || cellWidths != null)
			{
                if (usesVariable)
                {
                    TFlxFormat f;
                    f = xls.ConditionallyModifyFormat(format, row, col, out cf);
                    if (f != null || cf != null)
                    {
                        if (cellWidths != null && usesVariable)
                        {
                            if (f != null) cellWidths.SetFormat(row, col, f);
                            if (cf != null) cellWidths.SetCF(row, col, cf);
                        }

                        // A non-null f replaces the base format. When only cf came back, the base
                        // format is cached and returned below.
                        if (f != null) return f;
                    }
                }
			}

            if (cellWidths != null && usesVariable)
                cellWidths.SetFormat(row, col, format);

			return format;
		}

		/// <summary>
		/// Clear cached formats. Use it when the formats matrix may change.
		/// </summary>
		public void GetSlice()
		{
			formats.Clear();
		}


		/// <summary>
		/// Tells the object if there is a range for which the caller is interested in obtaining precalculated values.
		/// This will make the call to <see cref="FindFile(ExcelFile,int,int,bool)"/> faster in the sector indicated, at the cost of more memory.
        /// Be sure to call it with the most restrictive range possible.
		/// </summary>
		/// <param name="range"></param>
		public void ToNullableType(TXlsCellRange range)
		{
			// Replaces any earlier range, which drops every per-cell value cached so far.
			cellWidths = new JaggedArray(range.Top, range.Left, range.RowCount, range.ColCount);
		}

        public void TestObject()
        {
            cellWidths = null;
        }

	}
}
