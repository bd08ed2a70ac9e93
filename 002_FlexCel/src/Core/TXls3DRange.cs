using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A range of cells over one or more sheets, maybe of another workbook, as a formula reference
	/// such as Sheet1:Sheet3!A1:B2 gives it. Rows, columns and sheets are 1 based.
	/// </summary>
	public class TXls3DRange
	{
		#region Variables
		private readonly string FFileName;
		private readonly int FSheet1;
		private readonly int FSheet2;
		private readonly int FTop;
		private readonly int FLeft;
		private readonly int FBottom;
		private readonly int FRight;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a range of this workbook.
		/// </summary>
		public TXls3DRange(int aSheet1, int aSheet2, int aTop, int aLeft, int aBottom, int aRight)
			: this(null, aSheet1, aSheet2, aTop, aLeft, aBottom, aRight)
		{
		}

		/// <summary>
		/// Creates a range of a workbook.
		/// </summary>
		/// <param name="aFileName">File of the range when it is in another workbook; null for this one.</param>
		/// <param name="aSheet1">First sheet.</param>
		/// <param name="aSheet2">Last sheet.</param>
		/// <param name="aTop">First row.</param>
		/// <param name="aLeft">First column.</param>
		/// <param name="aBottom">Last row.</param>
		/// <param name="aRight">Last column.</param>
		public TXls3DRange(string aFileName, int aSheet1, int aSheet2, int aTop, int aLeft, int aBottom, int aRight)
		{
			FFileName = aFileName;
			FSheet1 = aSheet1;
			FSheet2 = aSheet2;
			FTop = aTop;
			FLeft = aLeft;
			FBottom = aBottom;
			FRight = aRight;
		}
		#endregion

		#region Properties
		/// <summary>File of the range when it is in another workbook; null or empty for this one.</summary>
		public string FileName { get { return FFileName; } }

		/// <summary>First sheet of the range.</summary>
		public int Sheet1 { get { return FSheet1; } }

		/// <summary>Last sheet of the range.</summary>
		public int Sheet2 { get { return FSheet2; } }

		/// <summary>First row of the range.</summary>
		public int Top { get { return FTop; } }

		/// <summary>First column of the range.</summary>
		public int Left { get { return FLeft; } }

		/// <summary>Last row of the range.</summary>
		public int Bottom { get { return FBottom; } }

		/// <summary>Last column of the range.</summary>
		public int Right { get { return FRight; } }

		/// <summary>Number of rows of the range.</summary>
		public int RowCount { get { return FBottom - FTop + 1; } }

		/// <summary>Number of columns of the range.</summary>
		public int ColCount { get { return FRight - FLeft + 1; } }

		/// <summary>True when the range is a single cell on a single sheet.</summary>
		public bool IsOneCell { get { return FSheet1 == FSheet2 && FTop == FBottom && FLeft == FRight; } }
		#endregion

		#region Methods
		/// <summary>
		/// Returns the sheets and corners of the range, for debugging.
		/// </summary>
		public override string ToString()
		{
			return String.Format("[{0}]{1}:{2}!R{3}C{4}:R{5}C{6}", FFileName, FSheet1, FSheet2, FTop, FLeft, FBottom, FRight);
		}
		#endregion
	}
}
