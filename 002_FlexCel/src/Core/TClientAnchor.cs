using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Where an object sits in a sheet: its top-left and bottom-right corners, each given as a cell and an offset
	/// inside it (Dx in 1/1024 of the width of the column, Dy in 1/256 of the height of the row).
	/// </summary>
	public partial class TClientAnchor : ICloneable
	{
		#region Fields
		/// <summary>How the object moves and sizes with the cells.</summary>
		public TFlxAnchorType AnchorType;
		/// <summary>First row (1-based).</summary>
		public int Row1;
		/// <summary>Offset inside the first row, in 1/256 of its height.</summary>
		public int Dy1;
		/// <summary>First column (1-based).</summary>
		public int Col1;
		/// <summary>Offset inside the first column, in 1/1024 of its width.</summary>
		public int Dx1;
		/// <summary>Last row (1-based).</summary>
		public int Row2;
		/// <summary>Offset inside the last row, in 1/256 of its height.</summary>
		public int Dy2;
		/// <summary>Last column (1-based).</summary>
		public int Col2;
		/// <summary>Offset inside the last column, in 1/1024 of its width.</summary>
		public int Dx2;
		/// <summary>True when the coordinates are in 1/4000 of the area of a chart instead of cells.</summary>
		public bool ChartCoords;
		/// <summary>Position inside the group that holds the object, or null for objects not in a group.</summary>
		public TChildAnchor ChildAnchor;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates an anchor at A1 with no size.
		/// </summary>
		public TClientAnchor()
		{
		}

		/// <summary>
		/// Creates an anchor from its corners.
		/// </summary>
		public TClientAnchor(TFlxAnchorType anchorType, int row1, int dy1, int col1, int dx1, int row2, int dy2, int col2, int dx2)
			: this(false, anchorType, row1, dy1, col1, dx1, row2, dy2, col2, dx2)
		{
		}

		/// <summary>
		/// Creates an anchor from its corners; with chartCoords they are in 1/4000 of the area of a chart.
		/// </summary>
		public TClientAnchor(bool chartCoords, TFlxAnchorType anchorType, int row1, int dy1, int col1, int dx1, int row2, int dy2, int col2, int dx2)
		{
			ChartCoords = chartCoords;
			AnchorType = anchorType;
			Row1 = row1;
			Dy1 = dy1;
			Col1 = col1;
			Dx1 = dx1;
			Row2 = row2;
			Dy2 = dy2;
			Col2 = col2;
			Dx2 = dx2;
		}
		#endregion

		#region Copies
		/// <summary>
		/// A copy with rows and columns one more (from 0-based to 1-based).
		/// </summary>
		public TClientAnchor Inc()
		{
			TClientAnchor result = (TClientAnchor)Clone();
			if (!ChartCoords)
			{
				result.Row1++; result.Col1++; result.Row2++; result.Col2++;
			}
			return result;
		}

		/// <summary>
		/// A copy with rows and columns one less (from 1-based to 0-based).
		/// </summary>
		public TClientAnchor Dec()
		{
			TClientAnchor result = (TClientAnchor)Clone();
			if (!ChartCoords)
			{
				result.Row1--; result.Col1--; result.Row2--; result.Col2--;
			}
			return result;
		}

		/// <summary>
		/// Returns a copy of this anchor; the child anchor is copied too.
		/// </summary>
		public object Clone()
		{
			TClientAnchor result = (TClientAnchor)MemberwiseClone();
			if (ChildAnchor != null) result.ChildAnchor = (TChildAnchor)ChildAnchor.Clone();
			return result;
		}
		#endregion
	}
}
