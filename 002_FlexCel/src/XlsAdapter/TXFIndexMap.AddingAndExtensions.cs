using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal sealed partial class TXFIndexMap
	{
		#region Adding
		/// <summary>
		/// Adds the next XF record of the file, which takes the next XF index.
		/// </summary>
		internal void GetFoldingsAt(TXFRecord xf)
		{
			if (xf.IsStyle)
			{
				OwnIndex.Add(StyleCount);
				StyleCount++;
			}
			else
			{
				OwnIndex.Add(CellFormatCount);
				CellFormatCount++;
			}
			IsStyle.Add(xf.IsStyle);
		}
		#endregion

		#region Extensions
		/// <summary>
		/// Applies the format extension records of the file to the cell formats and styles they name.
		/// Each record gives the XF index of the file, which is mapped to the style or cell format it
		/// became; a record naming no XF read is skipped. The lists that changed look their formats up again.
		/// </summary>
		internal void CompareField(List<TableOperation> extensions, TWorkbookGlobals workbook)
		{
			bool cellFormatsChanged = false;
			bool stylesChanged = false;
			foreach (TableOperation ext in extensions)
			{
				int fileXf = ext.FORMATTING_EXCEPTION_UPPER_LEFT_CELL;
				if (fileXf < 0 || fileXf >= OwnIndex.Count) continue;

				bool isStyle;
				int index = GetUsedFields(fileXf, out isStyle);
				TXFRecordList formats = isStyle ? workbook.StyleFormats : workbook.CellFormats;
				if (index >= formats.Count) continue;

				formats[index].WhenAny(ext, workbook);
				if (isStyle) stylesChanged = true; else cellFormatsChanged = true;
			}

			if (cellFormatsChanged) workbook.CellFormats.MoveCaretRight();
			if (stylesChanged) workbook.StyleFormats.MoveCaretRight();
		}
		#endregion
	}
}
