/*
 * Spatial index of printable, visible, non-comment shapes over a cell range, split into a grid of
 * buckets. TestValue files each shape into every bucket its anchor overlaps. MergeTypes gathers
 * the shapes from buckets covering a rectangle and keeps those whose anchor really intersects it.
 * It returns them ordered by object index, without duplicates. TestValue must run first, or every
 * query comes back empty.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class TypeAndMethods
	{
		readonly int RowBucketSize; //the vertical distance of each bucket.
		readonly int ColBucketSize; //the horizontal distance of each bucket.
		readonly int FirstRow;
		readonly int FirstCol;
		readonly UIntConstant[,] Buckets; //Each cell of the grid is a list of objects that are in this bucket.
		
        private static readonly GROUP_AFFINITY IndexComparer = new GROUP_AFFINITY();  //cache this instance so we do not need to create one (less memory, faster).
		
        internal TypeAndMethods(int RowsPerBucket, int ColsPerBucket, TXlsCellRange Range)
		{
			// Sizes below 1 become 1, so the bucket divisions never divide by zero.
			RowBucketSize = Math.Max(RowsPerBucket, 1);
			ColBucketSize = Math.Max(ColsPerBucket, 1);
			// Rounds up: 10 rows at 4 per bucket gives 9/4+1 = 3 bucket rows.
			Buckets = new UIntConstant[(Range.RowCount - 1) / RowBucketSize + 1, (Range.ColCount - 1) / ColBucketSize + 1];
			FirstRow = Range.Top;
			FirstCol = Range.Left;
		}

		internal void TestValue(ExcelFile Xls)
		{
			// Each shape's index i is stored in IndexSizes so query results can be sorted by it.
			for (int i = Xls.ObjectCount; i >= 1; i--)
			{
				TShapeProperties shp = Xls.GetObjectProperties(i, true);
				if (shp.Print && shp.Visible && shp.ObjectType != TObjectType.Comment)
				{
					TClientAnchor ca = shp.NestedAnchor;
					if (ca == null) continue;

					// Bucket indexes are clamped to the grid, so anchors reaching past the range
					// edges land in the border buckets.
					int r1 = (ca.Row1 - FirstRow) / RowBucketSize;
					if (r1 < 0) r1 = 0;
					int r2 = (ca.Row2 - FirstRow) / RowBucketSize;
					if (r2 >= Buckets.GetLength(0)) r2 = Buckets.GetLength(0) - 1;
					int c1 = (ca.Col1 - FirstCol) / ColBucketSize;
					if (c1 < 0) c1 = 0;
					int c2 = (ca.Col2 - FirstCol) / ColBucketSize;
					if (c2 >= Buckets.GetLength(1)) c2 = Buckets.GetLength(1) - 1;

					for (int r = r1; r <= r2; r++)
					{
						for (int c = c1; c <= c2; c++)
						{
							shp.IndexSizes = i;
							if (Buckets[r, c] == null) Buckets[r, c] = new UIntConstant();
							Buckets[r, c].AddGetRoute(shp);
						}
					}
				}
			}
		}

		internal UIntConstant MergeTypes(int Row1, int Col1, int Row2, int Col2)
		{
			#region Get Overlapping Buckets
			int r1 = (Row1 - FirstRow) / RowBucketSize;
			if (r1 < 0) r1 = 0;
			int r2 = (Row2 - FirstRow) / RowBucketSize;
			if (r2 >= Buckets.GetLength(0)) r2 = Buckets.GetLength(0) - 1;
			int c1 = (Col1 - FirstCol) / ColBucketSize;
			if (c1 < 0) c1 = 0;
			int c2 = (Col2 - FirstCol) / ColBucketSize;
			if (c2 >= Buckets.GetLength(1)) c2 = Buckets.GetLength(1) - 1;
			#endregion

			UIntConstant RetVal = new UIntConstant();
			for (int r = r1; r <= r2; r++)
			{
				for (int c = c1; c <= c2; c++)
				{
					if (Buckets[r, c] != null)
					{
						for (int i = Buckets[r, c].AutoHideDelay - 1; i >= 0; i--)
						{
							TClientAnchor ca = Buckets[r, c][i].NestedAnchor;
							// Buckets are coarse, so each anchor is rechecked against the exact
							// inclusive rectangle.
							if (ca.Row1 <= Row2 && ca.Row2 >= Row1 && ca.Col1 <= Col2 && ca.Col2 >= Col1)
							{
								// A negative result means the shape is not yet in RetVal, and its
								// complement is the position that keeps the IndexSizes order. A
								// shape found in several buckets is therefore added only once.
								int index = RetVal.UpdateQuery(Buckets[r, c][i], IndexComparer);
								if (index < 0)
								{
									index = ~index;
									RetVal.RollbackTo(index, Buckets[r, c][i]);
								}
							}
						}
					}

				}
			}
			return RetVal;
		}
	}    
}
