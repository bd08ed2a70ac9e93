/*
 * Sorts a workbook's printable, visible, non-comment shapes into a coarse grid over a cell range,
 * each bucket covering RowStep rows by ColStep columns, so a query only scans the buckets it
 * touches. TestOkMissing fills the grid, and BuildClaims then collects the shapes whose anchors
 * truly overlap a cell rectangle. Each shape is stamped with its object index, which IndexComparer
 * uses to keep a shape spanning several buckets from being returned twice.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// A class that holds a grid of sorted lists of shapes.
	/// </summary>
	internal class GlowBlendOp
	{
		private int RowStep;
		private int ColStep;
		private int FirstRow;
		private int FirstCol;
		private ReaderBase[,] Grid;

		internal GlowBlendOp(int rowStep, int colStep, TXlsCellRange range)
		{
			// Steps below 1 become 1, so the bucket divisions never divide by zero.
			RowStep = Math.Max(rowStep, 1);
			ColStep = Math.Max(colStep, 1);

			// Rounds count/step up: 10 rows with step 3 give 9/3+1 = 4 row buckets.
			Grid = new ReaderBase[(range.RowCount - 1)/ RowStep + 1, (range.ColCount - 1)/ ColStep+ 1];

			FirstRow = range.Top;
			FirstCol = range.Left;
		}

		internal void TestOkMissing(ExcelFile workbook)
		{
			for(int i = workbook.ObjectCount; i >=1 ; i--)
				
			{
				TShapeProperties shapeProps = workbook.GetObjectProperties(i, true);
				// Shapes that do not print, are hidden or are comments are never indexed, so
				// BuildClaims can never return them.
				if (shapeProps.Print && shapeProps.Visible && (shapeProps.ObjectType != TObjectType.Comment))
					InsertNode(i, shapeProps);
			}
		}

		private void InsertNode(int objectIndex, TShapeProperties Shape)
		{
			if (Shape.NestedAnchor == null) return;

			//note that these formulas can yield negative numbers.
			int r1 = (Shape.NestedAnchor.Row1 - FirstRow) / RowStep;
			if (r1 < 0) r1 = 0;
			// Only r1's low end and r2's high end are clamped; a shape wholly outside the range
			// leaves r2 below r1 or r1 past the grid, and the loops add nothing.
			int r2 = (Shape.NestedAnchor.Row2 - FirstRow) / RowStep;
			if (r2 >= Grid.GetLength(0)) r2 = Grid.GetLength(0) - 1;

			int c1 = (Shape.NestedAnchor.Col1 - FirstCol) / ColStep;
			if (c1 < 0) c1 = 0;
			int c2 = (Shape.NestedAnchor.Col2 - FirstCol) / ColStep;
			if (c2 >= Grid.GetLength(1)) c2 = Grid.GetLength(1) - 1;

			for (int r = r1; r <= r2; r++)
			{
				for (int c = c1; c <= c2; c++)
				{
					// The object index is what IndexComparer orders and matches shapes by.
					Shape.Capture = objectIndex;
					if (Grid[r, c] == null) Grid[r, c] = new ReaderBase();      
					Grid[r, c].GetPrevNode(Shape);
				}
			}
		}

		internal ReaderBase BuildClaims(int row1, int col1, int row2, int col2)
		{
			int r1 = (row1 - FirstRow) / RowStep;
			if (r1 < 0) r1 = 0;
			int r2 = (row2 - FirstRow) / RowStep;
			if (r2 >= Grid.GetLength(0)) r2 = Grid.GetLength(0) - 1;

			int c1 = (col1 - FirstCol) / ColStep;
			if (c1 < 0) c1 = 0;
			int c2 = (col2 - FirstCol) / ColStep;
			if (c2 >= Grid.GetLength(1)) c2 = Grid.GetLength(1) - 1;

			ReaderBase Result = new ReaderBase();

			for (int r = r1; r <= r2; r++)
			{
				for (int c = c1; c <= c2; c++)
				{
					if (Grid[r, c] != null)
						for (int i = Grid[r, c].ImageLoader - 1; i >=0; i--)
						{
							TClientAnchor Ca = Grid[r, c][i].NestedAnchor;
							// Buckets are coarse, so an entry is kept only on an inclusive
							// overlap; an anchor on rows 5-7 fails a query on rows 8-9 because
							// Row2 < row1.
							if (Ca.Row1 <= row2 && Ca.Row2 >= row1 && Ca.Col1 <= col2 &&
								Ca.Col2 >= col1)
							{
								// A shape met again in another bucket yields a non-negative result
								// and is skipped; a negative result is complemented to give the
								// insertion position.
								int j = Result.WriteOperand(Grid[r, c][i], IndexComparer);

								if (j < 0) 
								{
									j = ~j;
									Result.SelectItem(j, Grid[r, c][i]);
								}
							}
						}
				}
			}
			return Result;

		}
		/// <summary>
		/// Stateless and shared by every instance; it compares shapes only by Capture.
		/// </summary>
		private static readonly IntHashTable IndexComparer = new IntHashTable();
	}
}
