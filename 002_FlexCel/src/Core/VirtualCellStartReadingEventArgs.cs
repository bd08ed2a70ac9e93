using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Arguments of <see cref="ExcelFile.VirtualCellStartReading"/>.
	/// </summary>
	public class VirtualCellStartReadingEventArgs : EventArgs
	{
		/// <summary>
		/// Creates the arguments for the workbook being read.
		/// </summary>
		public VirtualCellStartReadingEventArgs(ExcelFile workbook)
		{
			Workbook = workbook;
		}

		/// <summary>
		/// The workbook being read.
		/// </summary>
		public ExcelFile Workbook { get; }

		/// <summary>
		/// Sheet to read. Left null, no sheet is read.
		/// </summary>
		public string NextSheet { get; set; }
	}
}
