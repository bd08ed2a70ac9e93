using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A cell address together with the file it is in, for references to other workbooks.
	/// </summary>
	public class TCellAddressWithFileName
	{
		#region Variables
		private readonly string FFileName;
		private readonly TCellAddress FCellAddress;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates a cell address of a file.
		/// </summary>
		/// <param name="aFileName">File of the cell; null or empty for the workbook itself.</param>
		/// <param name="aCellAddress">The cell.</param>
		public TCellAddressWithFileName(string aFileName, TCellAddress aCellAddress)
		{
			FFileName = aFileName;
			FCellAddress = aCellAddress;
		}
		#endregion

		#region Properties
		/// <summary>File of the cell; null or empty for the workbook itself.</summary>
		public string FileName { get { return FFileName; } }

		/// <summary>The cell.</summary>
		public TCellAddress CellAddress { get { return FCellAddress; } }
		#endregion
	}
}
