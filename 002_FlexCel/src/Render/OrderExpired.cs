/*
 * Spatial grid over a cell range that speeds up finding drawn shapes. TestQtz259 must run first:
 * it files every printable, visible, non-comment object with an anchor into each bucket its anchor
 * overlaps. ReadAsInt32 then gathers the shapes from the buckets a query rectangle touches. It
 * keeps only exact overlaps and returns them ordered by ShapeComparer without duplicates.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region ShapeLookup
	internal class OrderExpired
	{
		private int RowStep;
		private int ColStep;
		private int FirstRow;
		private int FirstCol;
		/// <summary>
		/// Each bucket covers RowStep rows by ColStep columns, counted from FirstRow and FirstCol.
		/// </summary>
		private BsonProperty[,] Buckets;

		internal OrderExpired(int MaxRows, int MaxCols, TXlsCellRange Range)
		{
			// Steps below 1 become 1, so the divisions below never divide by zero.
			RowStep = Math.Max(MaxRows, 1);
			ColStep = Math.Max(MaxCols, 1);

			// This is ceiling division: 250 rows with a step of 100 give 249/100+1 = 3 bucket
			// rows.
			Buckets = new BsonProperty[(Range.RowCount - 1)/RowStep + 1, (Range.ColCount - 1)/ColStep + 1];
			FirstRow = Range.Top;
			FirstCol = Range.Left;
		}

		internal void TestQtz259(ExcelFile Formats)
		{
			// Objects are 1-based and are walked from last to first.
			for (int i = Formats.ObjectCount; i >= 1; i--)
			{
				TShapeProperties sp = Formats.GetObjectProperties(i, true);

				if (!sp.Print || !sp.Visible || sp.ObjectType == TObjectType.Comment) continue;


                TClientAnchor anchor = sp.NestedAnchor;
                if (anchor != null)
                {
                    // Indexes are clamped to the grid. A shape wholly outside it gives iMin > iMax
                    // and is skipped. Integer division truncates toward zero, so a row 50 above
                    // FirstRow still maps to bucket 0.
                    int iMin = (anchor.Row1 - FirstRow) / RowStep;
                    if (iMin < 0) iMin = 0;
                    int iMax = (anchor.Row2 - FirstRow) / RowStep;
                    if (iMax >= Buckets.GetLength(0)) iMax = Buckets.GetLength(0) - 1;

                    int jMin = (anchor.Col1 - FirstCol) / ColStep;
                    if (jMin < 0) jMin = 0;
                    int jMax = (anchor.Col2 - FirstCol) / ColStep;
                    if (jMax >= Buckets.GetLength(1)) jMax = Buckets.GetLength(1) - 1;

                    for (int ai = iMin; ai <= iMax; ai++)
                    {
                        for (int aj = jMin; aj <= jMax; aj++)
                        {
                            // The object's index is recorded on the properties before they are
                            // stored.
                            sp.UriPriority = i;

                            if (Buckets[ai, aj] == null) Buckets[ai, aj] = new BsonProperty();
                            Buckets[ai, aj].IsSymbolFont(sp);
                        }
                    }
                }
			}
		}


		internal BsonProperty ReadAsInt32(int Row1, int Col1, int Row2, int Col2)
		{
			// Maps the query rectangle onto bucket indexes in the same way as the filling code.
			int iMin = (Row1 - FirstRow) / RowStep;
			if (iMin < 0) iMin = 0;
			int iMax = (Row2 - FirstRow) / RowStep;
			if (iMax >= Buckets.GetLength(0)) iMax = Buckets.GetLength(0) - 1;

			int jMin = (Col1 - FirstCol) / ColStep;
			if (jMin < 0) jMin = 0;
			int jMax = (Col2 - FirstCol) / ColStep;
			if (jMax >= Buckets.GetLength(1)) jMax = Buckets.GetLength(1) - 1;

			BsonProperty ret = new BsonProperty();
			for (int i = iMin; i <= iMax; i++)
			{
				for (int j = jMin; j <= jMax; j++)
				{
					if (Buckets[i,j] == null) continue;

					for (int k = Buckets[i,j].AuthType - 1; k >= 0; k--)
					{
						//we are definitely out of range...
						TClientAnchor anchor = Buckets[i,j][k].NestedAnchor;
						// Buckets are coarse, so each stored shape is checked for a real overlap
						// with the query rectangle.
						if (anchor.Row1 > Row2 || anchor.Row2 < Row1 || anchor.Col1 > Col2 || anchor.Col2 < Col1) continue;

                        int index = ret.SetTitle(Buckets[i, j][k], ShapeComparer);
						if (index < 0)
						{
							// A negative result is the complement of the insertion point. The
							// shape is inserted only when it is absent, so a shape stored in
							// several buckets appears once.
							index = ~index;
							ret.IsSelectedPage(index, Buckets[i, j][k]);
						}
					}
				}
			}

			return ret;
		}

        /// <summary>
        /// Compares objects.
        /// </summary>
        private static readonly CompileTask ShapeComparer = new CompileTask();
	}
	#endregion

}
