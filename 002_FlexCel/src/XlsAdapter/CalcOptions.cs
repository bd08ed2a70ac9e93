namespace FlexCel.XlsAdapter;

using FlexCel.Core;

/// <summary>
/// The calculation options of a workbook: calculation mode, reference style, iteration and
/// recalculation on save. The defaults are those a file uses when it leaves the options out.
/// </summary>
internal class CalcOptions
{
	/// <summary>calcMode.</summary>
	internal TSheetCalcMode DevOpsScope = TSheetCalcMode.Automatic;

	/// <summary>True for A1 references, false for R1C1 (refMode).</summary>
	internal bool GuidField = true;

	/// <summary>Iterative calculation is on (iterate).</summary>
	internal bool HtmlFeedCodec;

	/// <summary>The most iterations (iterateCount).</summary>
	internal int Aspect11 = 100;

	/// <summary>The largest change that stops iterating (iterateDelta).</summary>
	internal double DataFormat = 0.001;

	/// <summary>Recalculates before saving (calcOnSave).</summary>
	internal bool GetByOid = true;

	/// <summary>
	/// The size of what <see cref="WriteSheetRecords"/> writes: five records of 2 bytes and one of
	/// 8, each with its 4-byte header.
	/// </summary>
	internal const int SheetRecordsSize = 5 * (4 + 2) + 4 + 8;

	/// <summary>
	/// Writes the options as the records that every worksheet of an xls file repeats near its
	/// start, in file order: CALCMODE (0 manual, 1 automatic, -1 automatic except tables),
	/// CALCCOUNT, REFMODE (1 for A1, 0 for R1C1), ITERATION, DELTA and SAVERECALC.
	/// </summary>
	internal void WriteSheetRecords(IXlsStreamWriter writer)
	{
		writer.MakeVariable(0x000D, 2);
		writer.ExpandNodes(unchecked((ushort)(short)DevOpsScope));
		writer.MakeVariable(0x000C, 2);
		writer.ExpandNodes(unchecked((ushort)Aspect11));
		writer.MakeVariable(0x000F, 2);
		writer.ExpandNodes(GuidField ? (ushort)1 : (ushort)0);
		writer.MakeVariable(0x0011, 2);
		writer.ExpandNodes(HtmlFeedCodec ? (ushort)1 : (ushort)0);
		writer.MakeVariable(0x0010, 8);
		writer.CreatePush(System.BitConverter.GetBytes(DataFormat), 8);
		writer.MakeVariable(0x005F, 2);
		writer.ExpandNodes(GetByOid ? (ushort)1 : (ushort)0);
	}
}
