using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Arguments of <see cref="ExcelFile.VirtualCellRead"/>.
	/// </summary>
	public class VirtualCellReadEventArgs : EventArgs
	{
		/// <summary>
		/// Creates the arguments for a cell read.
		/// </summary>
		public VirtualCellReadEventArgs(CellValue cell, string nextSheet, string[] sheetNames)
		{
			Cell = cell;
			NextSheet = nextSheet;
			SheetNames = sheetNames;
		}

		/// <summary>
		/// The cell read.
		/// </summary>
		public CellValue Cell { get; }

		/// <summary>
		/// Sheet to read after this one. Set it to null or empty to stop reading.
		/// </summary>
		public string NextSheet { get; set; }

		/// <summary>
		/// Names of the sheets of the file.
		/// </summary>
		public string[] SheetNames { get; }
	}
}
