using System;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
	/// <summary>
	/// Buckets drawing objects into a coarse grid of cell blocks so a region query only scans
	/// nearby objects.
	/// </summary>
	internal class IndexOptions
	{
		int RowsPerCell;
		int ColsPerCell;
		int FirstRow;
		int FirstCol;
		
		AddWriter[,] Cells;

		/// <summary>
		/// Constructs an empty index. 
		/// </summary>
		/// <param name="RectWidth">The row width of each cell in the quad tree</param>
		/// <param name="RectHeight">The col width of each cell in the quad tree.</param>
		/// <param name="Range">The range of cells to be observed.</param>
		internal IndexOptions(int RectWidth, int RectHeight, TXlsCellRange Range)
		{
			// Clamped to 1 to avoid division by zero. RectWidth sets rows per bucket and
			// RectHeight sets columns.
			RowsPerCell = Math.Max(RectWidth, 1);
			ColsPerCell = Math.Max(RectHeight, 1);
			// Ceiling division. For example 100 rows at 32 per bucket gives (99)/32+1 = 4 buckets.
			Cells = new AddWriter[(Range.RowCount - 1) / RowsPerCell + 1, (Range.ColCount - 1) / ColsPerCell + 1];
			FirstRow = Range.Top;
			FirstCol = Range.Left;
		}

		/// <summary>
		/// Organizes the z-index.
		/// </summary>
		/// <param name="Workbook"></param>
		internal void TriggerInvoke(ExcelFile Workbook)
		{
			// Walks from the last object to the first and stamps each one with its index z, which
			// the comparer later uses to keep stacking order.
			for (int z = Workbook.ObjectCount; z >= 1; z--)
			{
				TShapeProperties sp = Workbook.GetObjectProperties(z, true);
				if (sp.Print && sp.Visible && sp.ObjectType != TObjectType.Comment)
				{
					TClientAnchor anchor = sp.NestedAnchor;
					if (anchor == null) continue;

					// Integer division truncates toward zero, so anchors slightly above FirstRow
					// still land in bucket 0. The clamps keep objects partly outside the range in
					// edge buckets.
					int Row1 = (anchor.Row1 - FirstRow) / RowsPerCell;
					if (Row1 < 0) Row1 = 0;
					int Row2 = (anchor.Row2 - FirstRow) / RowsPerCell;
					if (Row2 >= Cells.GetLength(0)) Row2 = Cells.GetLength(0) - 1;

					int Col1 = (anchor.Col1 - FirstCol) / ColsPerCell;
					if (Col1 < 0) Col1 = 0;
					int Col2 = (anchor.Col2 - FirstCol) / ColsPerCell;
					if (Col2 >= Cells.GetLength(1)) Col2 = Cells.GetLength(1) - 1;

					for (int row = Row1; row <= Row2 ; row++)
					{
						for (int col = Col1; col <= Col2; col++)
						{
							sp.EqualityRole = z;
							if (Cells[row, col] == null) Cells[row, col] = new AddWriter();
							Cells[row, col].Normalize(sp);
						}
					}
				}

			}
		}
		
		/// <summary>
		/// Gives an idea of the objects that are close to the region given.
		/// </summary>
		/// <param name="row1">Top rectangle.</param>
		/// <param name="col1">Left rectangle.</param>
		/// <param name="row2">Bottom rectangle.</param>
		/// <param name="col2">Rigth rectangle.</param>
		/// <returns></returns>
		internal AddWriter DrawPixbuf(int row1, int col1, int row2, int col2)
		{
			// Buckets are coarse, so candidates are filtered below with an exact overlap test on
			// the real anchor coordinates.
			int Row1 = (row1 - FirstRow) / RowsPerCell;
			if (Row1 < 0) Row1 = 0;
			int Row2 = (row2 - FirstRow) / RowsPerCell;
			if (Row2 >= Cells.GetLength(0)) Row2 = Cells.GetLength(0) - 1;

			int Col1 = (col1 - FirstCol) / ColsPerCell;
			if (Col1 < 0) Col1 = 0;
			int Col2 = (col2 - FirstCol) / ColsPerCell;
			if (Col2 >= Cells.GetLength(1)) Col2 = Cells.GetLength(1) - 1;

			AddWriter str = new AddWriter();
			for (int row = Row1; row <= Row2; row++)
			{
				for (int col = Col1; col <= Col2; col++)
				{
					if (Cells[row, col] == null) continue;

					for (int i = Cells[row, col].IsConfigurable - 1; i >= 0; i--)
					{
						TClientAnchor anchor = Cells[row, col][i].NestedAnchor;

						if (anchor.Row1 <= row2 && anchor.Row2 >= row1 && anchor.Col1 <= col2 && anchor.Col2 >= col1)
						{
							// An object spanning several buckets is met more than once. The binary
							// search finds it so it is added only once, and ~Pos gives the sorted
							// insert point.
							int Pos = str.IsKeyDown1(Cells[row, col][i], ObjectComparer);
							if (Pos < 0)
							{
								Pos = ~Pos;
								str.OnPreVisiting(Pos, Cells[row, col][i]);
							}
						}
					}
				}
			}

			return str;
		}

		private static readonly  MainPage ObjectComparer = new MainPage();
	}	
}
