using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Contains information for loading included files.
	/// </summary>
	public class GetIncludeEventArgs : EventArgs
	{
		[Borrower]
		private readonly ExcelFile myExcelFile;
		/// <summary>
		/// Data and name stay writable so a handler can replace them after construction.
		/// </summary>
		private byte[] myIncludeData;

		private string myfileName;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="aExcelFile"></param>
		/// <param name="aFileName"></param>
		/// <param name="aIncludeData"></param>
		///<exclude/>
		public GetIncludeEventArgs(ExcelFile aExcelFile, string aFileName, byte[] aIncludeData)
		{
			myExcelFile = aExcelFile;
			// The byte array is kept by reference, and null is stored without complaint.
			myIncludeData = aIncludeData;
			myfileName = aFileName;
		}

		/// <summary>
		/// Document being generated.
		/// </summary>
		public ExcelFile File { get { return myExcelFile; } }

		/// <summary>
		/// Name of the include file to load.
		/// </summary>
		public string FileName
		{
			get { return myfileName; }
			set { myfileName = value; }
		}

		/// <summary>
		/// Contains the Excel file as an array of bytes.
		/// </summary>
		public byte[] IncludeData
		{
			get { return myIncludeData; }
			set { myIncludeData = value; }
		}
	}
}
