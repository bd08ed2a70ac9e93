using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Arguments of <see cref="FlexCelHtmlExport.NamedRangeExport"/>: a named range that starts at a cell of the export, and the id that the page gives the anchor of that cell. A handler may change the id.
	/// </summary>
	public class NamedRangeExportEventArgs : EventArgs
	{
		private readonly ExcelFile FWorkbook;
		private readonly int FSheet;
		private readonly int FRow;
		private readonly int FCol;
		private readonly TXlsNamedRange FNamedRange;
		private string FNameId;

		/// <summary>
		/// Creates the arguments.
		/// </summary>
		public NamedRangeExportEventArgs(ExcelFile aWorkbook, int aSheet, int aRow, int aCol, TXlsNamedRange aNamedRange, string aNameId)
		{
			FWorkbook = aWorkbook;
			FSheet = aSheet;
			FRow = aRow;
			FCol = aCol;
			FNamedRange = aNamedRange;
			FNameId = aNameId;
		}

		/// <summary>
		/// Workbook that is exported.
		/// </summary>
		public ExcelFile Workbook { get { return FWorkbook; } }

		/// <summary>
		/// Sheet that is exported (1-based).
		/// </summary>
		public int Sheet { get { return FSheet; } }

		/// <summary>
		/// Row of the cell where the range starts (1-based).
		/// </summary>
		public int Row { get { return FRow; } }

		/// <summary>
		/// Column of the cell where the range starts (1-based).
		/// </summary>
		public int Col { get { return FCol; } }

		/// <summary>
		/// The named range.
		/// </summary>
		public TXlsNamedRange NamedRange { get { return FNamedRange; } }

		/// <summary>
		/// Id of the anchor written for the range. Set it to null to write no anchor.
		/// </summary>
		public string NameId { get { return FNameId; } set { FNameId = value; } }
	}
}
