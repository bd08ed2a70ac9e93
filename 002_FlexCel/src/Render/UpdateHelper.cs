/*
 * Stores a workbook, a string, an integer, cell ranges, an HTML export state and a flag given to
 * its constructor, and creates THtmlOutput objects that write to a caller's TextWriter using the
 * stored string.
 */
using System.IO;



namespace FlexCel.Render
{
	internal class UpdateHelper
	{
	    [FlexCel.Core.Borrower]
		internal FlexCel.Core.ExcelFile ReceiveQueue;
		internal int Varpop;
		internal FlexCel.Core.TXlsCellRange[] Nothing;
		internal THtmlExportState WindowBounds;
		internal string TotalSend;
		internal bool LatestTasks;

		internal UpdateHelper(FlexCel.Core.ExcelFile workbook, string totalSend, int varpop, FlexCel.Core.TXlsCellRange[] ranges, THtmlExportState windowBounds, bool latestTasks)
		{
			this.ReceiveQueue = workbook;
			this.TotalSend = totalSend;
			this.Varpop = varpop;
			// Keeps a reference to the caller's array rather than a copy, so later changes to its
			// elements show here.
			this.Nothing = ranges;
			this.WindowBounds = windowBounds;
			this.LatestTasks = latestTasks;
		}

		/// <summary>
		/// Each call builds a new THtmlOutput on the given writer, always passing TotalSend.
		/// </summary>
		internal FlexCel.Render.THtmlOutput RecordLogging(TextWriter writer)
		{
			return new THtmlOutput(writer, this.TotalSend);
		}
	}
}
