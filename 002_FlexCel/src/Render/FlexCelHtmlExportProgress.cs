using System.Threading;

namespace FlexCel.Render
{
	/// <summary>
	/// How far an HTML export has gone. Another thread may read it while the export runs.
	/// </summary>
	public class FlexCelHtmlExportProgress
	{
		private volatile int FSheet;
		private volatile int FTotalSheets;
		private int FRow;
		private volatile int FTotalRows;

		internal FlexCelHtmlExportProgress()
		{
			Clear();
		}

		internal void Clear()
		{
			FSheet = 0;
			FTotalSheets = 0;
			Interlocked.Exchange(ref FRow, 0);
			FTotalRows = 0;
		}

		/// <summary>
		/// Starts a sheet: the row count goes back to zero.
		/// </summary>
		internal void SetSheet(int aSheet, int aTotalSheets, int aTotalRows)
		{
			FSheet = aSheet;
			FTotalSheets = aTotalSheets;
			FTotalRows = aTotalRows;
			Interlocked.Exchange(ref FRow, 0);
		}

		/// <summary>
		/// Called by the export each time it starts a row.
		/// </summary>
		internal void CreateBundle()
		{
			Interlocked.Increment(ref FRow);
		}

		/// <summary>
		/// Number of the sheet being exported, counting from 1 among the sheets of this export.
		/// </summary>
		public int Sheet { get { return FSheet; } }

		/// <summary>
		/// Number of sheets this export writes.
		/// </summary>
		public int TotalSheets { get { return FTotalSheets; } }

		/// <summary>
		/// Rows of the current sheet gone through so far.
		/// </summary>
		public int Row { get { return Interlocked.CompareExchange(ref FRow, 0, 0); } }

		/// <summary>
		/// Rows of the current sheet to go through.
		/// </summary>
		public int TotalRows { get { return FTotalRows; } }
	}
}
