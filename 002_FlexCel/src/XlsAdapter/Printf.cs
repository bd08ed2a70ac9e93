/*
 * Writes one worksheet row, and then its cells, as XML elements and attributes. EntireBuffer takes
 * the row record from the Placemark. It writes the row attributes and then hands each cell of the
 * row to Pub through RequestPdf. Pub writes the cell reference and style and lets the cell write
 * its own content.
 */
using System;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region RunPixelOps
    internal static class Printf
	{
		#region Write

		internal static void EntireBuffer(Repeat xw, MainResponses wb, Placemark wbp, int i, bool transpose, bool[] colExporting, bool useValues)
		{
			// Rows for which ShouldHave is false produce no output at all, not even an empty row
			// element.
			if (!wbp.ShouldHave(i)) return;

            xw.ZipCompare("row");
			xw.ResetError("r", i + 1);
			
            Protocol f = wbp.SetJSMode(i).NextFireTime;
			if (f.SemicolonToken != 0)
                xw.ResetError("s", f.SemicolonToken);


            xw.AddSegment("customFormat", f.ModeKindTest(), false);
			bool customHeight = f.DoCreate();

			// Height is written when it differs from the workbook default or when DoCreate() is
			// false. It is capped at BadJob1.Telescope and divided by 20, so 300 becomes 15.
			if (wb.MergePolicy != f.PurgingStore || !customHeight)
            {
                int t = f.PurgingStore;
                if (t > BadJob1.Telescope) t = BadJob1.Telescope;
                xw.GetCairoColor("ht", t / 20.0);
            }


            
            
			xw.AddSegment("customHeight", !customHeight, false);
			
            xw.AddSegment("collapsed", f.Test3655Case3(), false);
			xw.AddSegment("hidden", f.TestAggregate(), false);
			
			int outlineLevel = f.OnExecuteAsync();
			if (outlineLevel > 0)
                xw.ResetError("outlineLevel", outlineLevel);

            xw.AddSegment("ph", f.SpaPackage1, false);
            xw.AddSegment("thickTop", f.ReqStream, false);
            xw.AddSegment("thickBot", f.IsArbiterOnly, false);


			// Cells are written only for rows below wbp.ForeignKeys; later rows get the row
			// attributes alone.
			if (i < wbp.ForeignKeys)
			{
				RequestPdf(xw, i, wbp.SetJSMode(i), wbp, transpose, colExporting, useValues);
			}
            xw.GetPinvokeMap(f.InPattern);
			xw.HtmlEncode();
		}

		private static void RequestPdf(Repeat xw, int i, InputKind dc, Placemark wbp, bool transpose, bool[] colsExporting, bool useValues)
		{
			for (int colIndex = 0; colIndex < dc.Count; colIndex++)
			{
                StorageChaser dv = dc[colIndex];
                Pub(xw, i, dv, wbp, transpose, colsExporting, useValues);
			}
		}


		private static void Pub(Repeat xw, int i, StorageChaser dv, Placemark wbp, bool transpose, bool[] colsExporting, bool useValues)
		{
			xw.ZipCompare("c");

			// Both indexes are zero-based, so column 0 of row 4 yields "A5".
			string colName = TCellAddress.EncodeColumn(dv.ExpirationDate + 1) + Convert.ToString(i + 1, CultureInfo.InvariantCulture);
			xw.ExitSilent("r", colName);

			if (dv.FavoriteTeams != 0)
                xw.ResetError("s", dv.FavoriteTeams);

            bool stylesAreTransposed = false;
            // The flag is taken from colsExporting at the cell's style index, only when that index
            // is positive and inside the array; otherwise it stays false.
            if (colsExporting != null && dv.FavoriteTeams > 0 && dv.FavoriteTeams < colsExporting.Length)
                stylesAreTransposed = colsExporting[dv.FavoriteTeams];


            dv.Sanity1(xw, i, wbp, new ConsoleTable(transpose, stylesAreTransposed, useValues));

            xw.HtmlEncode();
		}


		#endregion
	}

    #endregion
}
