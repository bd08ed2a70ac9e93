/*
 * Builds a coarse grid over a cell window, where each bucket spans Slice rows by MappingSource
 * columns, and files into each bucket the printable, visible, non-comment shapes whose anchor
 * touches it. ListViews fills the grid and must run before ReadNDigits, which gathers shapes from
 * the buckets touching a visible range. ReadNDigits keeps only the shapes whose anchor truly
 * intersects that range, ordered through TypeSpec by the object index stamped on each shape.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BlobBehaviors
	{
		internal BlobBehaviors(int GitCommitId, int InvalidScheme, TXlsCellRange Window)
		{
			// Clamping to at least 1 prevents division by zero; for 100 rows and a value of 10,
			// (99)/10+1 gives 10 row buckets.
			Slice = Math.Max(GitCommitId, 1);
			MappingSource = Math.Max(InvalidScheme, 1);
			tempCells = new MongoMaxKey[(Window.RowCount - 1)/Slice + 1, (Window.ColCount - 1)/MappingSource + 1];
			Top = Window.Top;
			Left = Window.Left;
		}

		internal void ListViews(ExcelFile xls)
		{
			for (int i = xls.ObjectCount; i >= 1; i--)
			{
				TShapeProperties sp = xls.GetObjectProperties(i, true);
				if (!sp.Print || !sp.Visible) continue;
				if (sp.ObjectType == TObjectType.Comment) continue;

				TClientAnchor pos = sp.NestedAnchor;
				if (pos == null) continue;

				// Anchors starting above or left of the window give negative bucket numbers, so
				// they are clamped to the first bucket.
				int startRow = (pos.Row1 - Top)/ Slice;
				if (startRow < 0) startRow = 0;
				int endRow = (pos.Row2 - Top)/ Slice;
				if (endRow >= tempCells.GetLength(0)) endRow = tempCells.GetLength(0) - 1;

				int startCol = (pos.Col1 - Left)/ MappingSource;
				if (startCol < 0) startCol = 0;
				int endCol = (pos.Col2 - Left)/ MappingSource;
				if (endCol >= tempCells.GetLength(1)) endCol = tempCells.GetLength(1) - 1;

				for (int iCell = startRow; iCell <= endRow; iCell++)
					for (int jCell = startCol; jCell <= endCol; jCell++)
					{
						// Stamps the object index used as the sort key by TypeSpec.
						sp.IsDBNullMethod = i;

						if (tempCells[iCell, jCell] == null) tempCells[iCell, jCell] = new MongoMaxKey();
						tempCells[iCell, jCell].SetMaxSize(sp);
					}
			}
		}

		private static readonly TypeSpec TypeSpecInstance = new TypeSpec();
		internal MongoMaxKey ReadNDigits (int visibleTop, int visibleLeft, int visibleBottom, int visibleRight)
		{
			int startRow = (visibleTop - Top)/ Slice;
			if (startRow < 0) startRow = 0;
			int endRow = (visibleBottom - Top)/ Slice;
			if (endRow >= tempCells.GetLength(0)) endRow = tempCells.GetLength(0) - 1;

			int startCol = (visibleLeft - Left)/ MappingSource;
			if (startCol < 0) startCol = 0;
			int endCol = (visibleRight - Left)/ MappingSource;
			if (endCol >= tempCells.GetLength(1)) endCol = tempCells.GetLength(1) - 1;

			MongoMaxKey retVal = new MongoMaxKey();

			for (int iCell = startRow; iCell <= endRow; iCell++)
				for (int jCell = startCol; jCell <= endCol; jCell++)
					if (tempCells[iCell, jCell] != null)
					{
						for (int z = tempCells[iCell, jCell].StatusValue - 1; z >= 0; z--)
						{
							TClientAnchor pos = tempCells[iCell, jCell][z].NestedAnchor;

							// Buckets are coarse, so this exact test drops shapes that only share
							// a bucket with the range.
							if (pos.Row1 <= visibleBottom && pos.Row2 >= visibleTop && pos.Col1 <= visibleRight && pos.Col2 >= visibleLeft)
							{
								int index = retVal.EscapeHtml(tempCells[iCell, jCell][z], TypeSpecInstance);								
								// A negative result is treated as the complement of an insertion
								// position, so a shape found in several buckets is added once.
								if (index < 0)
								{
									index = ~index;
									retVal.StartsWith(index, tempCells[iCell, jCell][z]);									
								}							
							}
						}									

					}
			
			return retVal;
		}

		int Slice;
		int MappingSource;
		int Top;
		int Left;

		MongoMaxKey[,] tempCells;
	}
}
