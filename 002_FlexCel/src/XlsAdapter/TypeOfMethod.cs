/*
 * Writes one worksheet row as a row element with its attributes and, for rows below FirstRun, its
 * cells as c elements. LookupField handles the row, then hands the row's record to WriteContents.
 * That overload loops over the children and writes each cell's address, style and value through
 * BatchInsert.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class TypeOfMethod
	{
		internal static void LookupField(StatController writer, IndexStreams wbData, ObjectName rows, int rowIndex, bool writeCellRanges, bool[] formulaInClipboard, bool initialized)
		{
			if (!rows.AllowAccess(rowIndex)) return;

			writer.GetModuleName("row");
			// Rows are zero-based here and one-based in the output, so rowIndex 0 writes r="1".
			writer.GetCref("r", rowIndex + 1);
			RestFnImpl row = rows.ClearWith(rowIndex).CurrentNSVar;
			if (row.IsPrimitive != 0)
				writer.GetCref("s", row.IsPrimitive);

			writer.RemoveNodes("customFormat", row.EnsureContains(), false);

			bool hasHeight = row.TestMaxUtc();
			// Height is written when it differs from wbData.IsModifiable or when TestMaxUtc is
			// false. It is capped at MvxCommand.CallbackHash and divided by 20, so 300 becomes
			// ht="15".
			if (wbData.IsModifiable != row.CurrentDomain || !hasHeight)
			{
				int height = row.CurrentDomain;
				if (height > MvxCommand.CallbackHash) height = MvxCommand.CallbackHash;

				writer.Compress("ht", height / 20.0);
			}
			writer.RemoveNodes("customHeight", !hasHeight, false);
			writer.RemoveNodes("collapsed", row.AllText(), false);
			writer.RemoveNodes("hidden", row.WhenTest(), false);

			int outlineLevel = row.GetIsSkip();
			if (outlineLevel > 0) writer.GetCref("outlineLevel", outlineLevel);

			writer.RemoveNodes("ph", row.Iterations, false);
			writer.RemoveNodes("thickTop", row.NumberOfYields, false);
			writer.RemoveNodes("thickBot", row.Downloadurl, false);

			if (rowIndex < rows.FirstRun)
				WriteContents(writer, rowIndex, rows.ClearWith(rowIndex), rows, writeCellRanges, formulaInClipboard, initialized);

			writer.GetMotion(row.MultiLine);
			writer.CreateJson();
		}

		private static void WriteContents(StatController writer, int rowIndex, CircleBrush child, ObjectName rows, bool writeCellRanges, bool[] formulaInClipboard, bool initialized)
		{
			for(int j = 0; j < child.Count; j++)
			{
				WriteContents(writer, rowIndex, child[j], rows, writeCellRanges, formulaInClipboard, initialized);
			}
		}

		private static void WriteContents(StatController writer, int rowIndex, InvalidFilter3 cnt, ObjectName rows, bool writeCellRanges, bool[] formulaInClipboard, bool initialized)
		{
			writer.GetModuleName ("c");
			// Column and row both shift by one: IsZero 0 with rowIndex 4 gives "A5".
			string r = TCellAddress.EncodeColumn(cnt.IsZero +1) + Convert.ToString(rowIndex + 1, CultureInfo.InvariantCulture);
			writer.AsyncGet("r", r);
			if (cnt.BaseCodec != 0) writer.GetCref("s", cnt.BaseCodec);

			bool showFormula = false;
			// Style 0 and styles past the array's end never show a formula, and a null array means
			// no style does.
			if (formulaInClipboard != null && cnt.BaseCodec > 0 && cnt.BaseCodec < formulaInClipboard.Length)
			{
				showFormula = formulaInClipboard[cnt.BaseCodec];
			}
			cnt.BatchInsert(writer, rowIndex, rows, new TimeExtensions(writeCellRanges, showFormula, initialized));
			writer.CreateJson();
		}
	}
}
