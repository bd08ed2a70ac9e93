using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Contains information on the generated workbook.
	/// </summary>
	public class GenerateEventArgs : EventArgs
	{
		[Borrower]
		private readonly ExcelFile myExcelFile;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="aExcelFile"></param>
		public GenerateEventArgs(ExcelFile aExcelFile)
		{
			// The workbook is stored as given and never replaced after construction.
			myExcelFile = aExcelFile;
		}

		/// <summary>
		/// Generated file.
		/// </summary>
		public ExcelFile File { get { return myExcelFile; } }
	}
}
