/*
 * Pending operation that deletes part of one row in the output workbook and then updates the band
 * bookkeeping.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class StructData : TimedLock
	{
		internal int XmlIdentifier;

		internal StructData(int From, int Index, int Size)
			: base(MimeType.PhysicalPath, From, Index)
		{
			XmlIdentifier = Size;
		}

		internal override void FinalizeResult(ExcelFile ExcelFile, XshdRegexType Offsets, SkipAttribute Stripped)
		{
			// The range is one row, IndentXml plus the row offset, and spans columns Signum
			// through XmlIdentifier shifted by the column offset. The bookkeeping then records one
			// row fewer for those columns.
			ExcelFile.DeleteRange(new TXlsCellRange(IndentXml + Offsets.Sizeof, Signum + Offsets.FromParameter, IndentXml + Offsets.Sizeof, XmlIdentifier + Offsets.FromParameter), TFlxInsertMode.ShiftRangeDown);
			Stripped.EnsurePositive(-1, Signum + Offsets.FromParameter, XmlIdentifier + Offsets.FromParameter, Offsets.FromParameter);
			Stripped.Friend--;
		}
	}
}
