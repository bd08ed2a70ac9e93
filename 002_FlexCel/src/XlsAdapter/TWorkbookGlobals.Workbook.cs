namespace FlexCel.XlsAdapter;

using System;
using FlexCel.Core;

/// <summary>
/// The parts of the workbook data that the workbook (<see cref="TWorkbook"/>) calls around reading a file,
/// deleting sheets and taking over the data read from a Pocket Excel or BIFF2-4 file.
/// </summary>
internal partial class TWorkbookGlobals
{
	#region Reading
	/// <summary>
	/// Starts reading a file into this data (<see cref="FieldSpec"/>): the map of the file's XF indexes to
	/// the style and cell formats they become (<see cref="HandleStale"/>, which the loaders and the record
	/// target fill and read) is made, and the lookups of fonts and formats kept from before are dropped, as
	/// the file gives its own lists.
	/// </summary>
	internal void TestMultiply()
	{
		XFIndexMap = new TXFIndexMap();
		DropFormatLookups();
	}

	/// <summary>
	/// Ends reading a file into this data: the map of the file's XF indexes is dropped, and the lookups of
	/// fonts and formats are made again from the lists read when they are next needed.
	/// </summary>
	internal void OutputXml()
	{
		XFIndexMap = null;
		DropFormatLookups();
	}

	private void DropFormatLookups()
	{
		FontList.GetSourceRange();
		CellFormats.MoveCaretRight();
		StyleFormats.MoveCaretRight();
	}

	/// <summary>
	/// Completes the data read from a BIFF2-4 or xlsx file, which may have no style formats (BIFF2), no
	/// style names (an xlsx without cellStyles) and no cell format: a workbook needs the Normal style that
	/// cell formats inherit (the first style format, or one made from the default font), and a default
	/// cell format that inherits it. Only the formats are completed here.
	/// </summary>
	internal void DieMessage(TWorkbook workbook)
	{
		if (StyleNames.InvokeGcm(TFlxFormat.NormalStyleName) < 0)
		{
			int style = 0;
			if (StyleFormats.Count == 0)
			{
				TFlxFormat normal = new TFlxFormat();
				normal.Font = TraceFailTest();
				normal.IsStyle = true;
				style = ReadEndArray(normal, TFlxFormat.NormalStyleName);
			}
			StyleNames.GetLines2(TFlxFormat.NormalStyleName, style);
		}

		if (CellFormats.Count == 0)
		{
			TFlxFormat cell = OpenUndoGroup(StyleNames.InvokeGcm(TFlxFormat.NormalStyleName));
			cell.IsStyle = false;
			cell.ParentStyle = TFlxFormat.NormalStyleName;
			CellFormats.Teardown(new TXFRecord(cell, true, this, false));
		}
	}

	/// <summary>
	/// The cell formats, under the name the Pocket Excel loader reads their count by: the cell formats of the
	/// file are added after these (<see cref="TXFIndexMap.OutputTypes"/>, <see cref="WriteTimestamp"/>).
	/// </summary>
	internal TXFRecordList RawImageStream => CellFormats;

	/// <summary>
	/// Takes over the workbook-wide data that was read from a Pocket Excel file into the data of another
	/// workbook (other). This workbook was made new for the file, with one sheet for each sheet read; the
	/// sheets take the cells read in the same way (<see cref="TSheetList.PeekChar"/>). The cells of the
	/// file point at the cell formats of the file after the ones this workbook had when the file was read
	/// (<see cref="RawImageStream"/>), so each cell format read is added at the end of this workbook's list,
	/// with its font, number format, border and fill found or added in this workbook's lists. The begin
	/// record, the shared strings, the references to sheets, the windows, the code page and country records,
	/// and the names and visibility of the sheets are those read (as the twin OwinHttpWriter.TestPushAll takes
	/// them). The names were read into this workbook's list already.
	/// </summary>
	internal void WriteTimestamp(TWorkbookGlobals other)
	{
		if (other.SheetCount != SheetCount) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

		for (int i = 0; i < other.CellFormats.Count; i++)
		{
			TFlxFormat format = other.CellFormats[i].SplitAfter(other.StyleNames, other.FontList,
				other.Formats, other.Borders, other.Fills);
			format.IsStyle = false;
			CellFormats.Teardown(new TXFRecord(format, false, this, false));
		}

		if (other.k23234df6a00049d59619bdab6c99a5ba != null) k23234df6a00049d59619bdab6c99a5ba = other.k23234df6a00049d59619bdab6c99a5ba;
		SharedStrings = other.SharedStrings;
		ExternalReferences = other.ExternalReferences;
		if (other.ClauseHandlers != null && other.ClauseHandlers.Length > 0) ClauseHandlers = other.ClauseHandlers;
		if (other.SizeElement != null) SizeElement = other.SizeElement;
		if (other.Attempt2 != null) Attempt2 = other.Attempt2;

		for (int i = 0; i < SheetCount; i++)
		{
			DrawTab(i, other.MakeSelection(i));
			Test2x1x1(i, other.ChannelGetter(i));
		}
		DropFormatLookups();
	}
	#endregion

	#region Deleting sheets
	/// <summary>
	/// Sheets firstSheet to firstSheet + sheetCount - 1 of workbook are being deleted: the names declared
	/// on them go, the other names and the references to sheets follow the sheets after them, and their
	/// entries leave the sheet list. The sheet objects are removed by the caller.
	/// </summary>
	internal void ReadBig(int firstSheet, int sheetCount, TWorkbook workbook)
	{
		// A workbook with a macro project (the OBPROJ record) keeps its sheets, as the macros may name them.
		if (IsClosed != null) XlsMessages.ThrowException(XlsErr.ErrCantDeleteSheetWithMacros);

		Names.GetContentNode(firstSheet, sheetCount, workbook);
		for (int i = 0; i < sheetCount; i++) SheetList.AddBoxing(firstSheet);
		ExternalReferences.TestAddToSet(firstSheet, -sheetCount);
	}
	#endregion
}
