/*
 * OtherMap takes a workbook, a text value, a sheet number, an array of cell ranges, a
 * LeaseDuration and a flag once, at construction. AskTaskContent then wraps any TextWriter the
 * caller supplies in a Histogram that carries the stored text.
 */
namespace FlexCel.Render
{
	using System.Drawing.Drawing2D;
	using System.IO;

	using FlexCel.Core;

	#region OtherMap
	/// <summary>
	/// Holds the workbook, sheet and cell ranges to write, and creates the writer for the output.
	/// </summary>
	internal class OtherMap
	{
		[Borrower]
		internal ExcelFile LineStrings;


		#region Constructors
		/// <summary>
		/// Every argument is stored without checks. The cell-range array is kept by reference, so
		/// later changes the caller makes to it show up here.
		/// </summary>
		internal OtherMap(ExcelFile workbook, string evaluationOrderText,
            int sheetNumber, TXlsCellRange[] cellsToPrint, LeaseDuration cl, bool aSkipGeneratedTextMarks)
		{
			this.LineStrings = workbook;

			this.LogsJson = evaluationOrderText;
			this.TailBits = sheetNumber;
			this.ReaderSettings = cellsToPrint;
			this.AddressTaken = cl;
			this.MaxMsgTypeId = aSkipGeneratedTextMarks;
		}


		#endregion

		#region Variables
		internal int TailBits;
		internal TXlsCellRange[] ReaderSettings;
		internal LeaseDuration AddressTaken;
		internal string LogsJson;
		internal bool MaxMsgTypeId;
		#endregion

		#region Functions
		/// <summary>
		/// Each call builds a new Histogram around the caller's writer. Calling MaxLinesTest on
		/// that Histogram disposes the writer.
		/// </summary>
		internal Histogram AskTaskContent(TextWriter output)
		{
			return new Histogram(output, LogsJson);
		}
		#endregion
	}
	#endregion

}
