/*
 * Writes one sheet row and its cells as XML, and writes nothing if FindMethodNode finds no row at
 * the index. The row and each cell are begun with AddCandidates and ended with Contains, with
 * their attributes set in between. Each cell writes its own content through EnterCallback.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal static class Override
	{
        internal static void EmitEvents(ScriptCsArgs xr, GrandChild vr, Planerator sdata, int index, bool check)
        {
            if (!sdata.FindMethodNode(index)) return;
            xr.AddCandidates("row");

            xr.SetLimit("r", index + 1);
            LoginFixture rd = sdata.EvaluateNode(index).SdkVersion;

            if (rd.HasError != 0) xr.SetLimit("s", rd.HasError);
            xr.IsDotNet("customFormat", rd.ReadUndefined(), false);
            // Height is written only when it differs from AsyncState. It is capped at 8192 and
            // divided by 20, so 300 gives 15 and the cap gives 409.6.
            if (vr.AsyncState != rd.NumParams)
            {
                int a = rd.NumParams;
                if (a > 8192) a = 8192;

                xr.StatusMessage5("ht", a / 20.0);
            }
            xr.IsDotNet("customHeight", !rd.TestArray(), false);
            xr.IsDotNet("collapsed", rd.IsBaseType(), false);
            xr.IsDotNet("hidden", rd.ZeroInZeroOut(), false);
            int l = rd.ReassignValue();
            if (l > 0) xr.SetLimit("outlineLevel", l);
            xr.IsDotNet("ph", rd.PaymentId, false);
            xr.IsDotNet("thickTop", rd.Flatten, false);
            xr.IsDotNet("thickBot", rd.WriteSymbols, false);

            // Rows at or beyond Longitude still get their attributes but no cells.
            if (index < sdata.Longitude)
            {
                WriteCells(xr, index, sdata.EvaluateNode(index), sdata, check);
            }

            xr.ObjectConstant(rd.OnNext);

            xr.Contains();
        }

		private static void WriteCells(ScriptCsArgs xr, int rowIndex,  FlagsHandle rdata, Planerator sdata, bool check)
		{		
			for (int i = 0; i < rdata.Count; i++)
			{
				WriteCell(xr, rowIndex, rdata[i], sdata, check);
			}
		}

		 private static void WriteCell(ScriptCsArgs xr, int rowIndex,  MongoDatabase cd, Planerator sdata, bool check)
		{
			xr.AddCandidates("c");
			// Column and row are zero-based, so both are shifted by one; row index 4 gives the
			// suffix 5. Invariant culture keeps the digits free of culture-specific formatting.
			string s = TCellAddress.EncodeColumn(cd.MarkerColor + 1) + Convert.ToString(rowIndex + 1, CultureInfo.InvariantCulture);
			xr.NotSupported("r", s);			
			if (cd.PathInfo != 0) xr.SetLimit("s", cd.PathInfo);

			cd.EnterCallback(xr, rowIndex, sdata, check);						
				
			xr.Contains();
		}

	}
}
