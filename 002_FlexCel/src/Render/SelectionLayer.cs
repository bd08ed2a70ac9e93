/*
 * Sorts printable, visible shapes into a coarse grid of buckets over a clip range, so that shapes
 * overlapping a block of cells can be found without checking every object. Collect must run first:
 * it walks objects from the highest index down and adds each anchored shape to every bucket its
 * anchor spans. BuildGraph then maps a cell range to buckets, rechecks each stored shape's anchor
 * against the exact range, and gathers the matches into a new CodeBlockEntry.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class SelectionLayer
	{
		/// <summary>
		/// Rows and columns covered by one bucket; the offsets below are the clip range's top-left
		/// cell, subtracted before dividing.
		/// </summary>
		private readonly int RowAspect;
		private readonly int ColAspect;

		private readonly int RowOffset;
        private readonly int ColOffset;

		private readonly CodeBlockEntry[,] Ranges;

		internal SelectionLayer(int rowAspect, int colAspect, TXlsCellRange clipRange)
		{
			RowAspect = Math.Max(rowAspect, 1);
			ColAspect = Math.Max(colAspect, 1);
			// One bucket per RowAspect x ColAspect block of the clip range; e.g. 100 rows with
			// aspect 8 gives (99/8)+1 = 13 bucket rows. The divisor is the clamped field, so an
			// aspect of 0 acts as 1.
			Ranges = new CodeBlockEntry[(clipRange.RowCount - 1) / RowAspect + 1, (clipRange.ColCount - 1) / ColAspect + 1];

            RowOffset = clipRange.Top;
            ColOffset = clipRange.Left;
		}

		internal void Collect(ExcelFile xls)
		{
			for (int i = xls.ObjectCount; i >= 1; i--)
			{
				TShapeProperties sp = xls.GetObjectProperties(i, true);
                if (!sp.IsPrintable || !sp.Visible) continue;
                // Comments are skipped unless the workbook prints comments as displayed.
                if (sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;
                
                TClientAnchor anchor = sp.NestedAnchor;
				if (anchor != null)
				{
					// Anchors outside the clip range are clamped into the edge buckets; with
					// offset 10, aspect 8 and 13 bucket rows, Row2 120 gives 110/8 = 13, clamped
					// to 12. BuildGraph's exact test filters such shapes out later.
					int r1 = (anchor.Row1 - RowOffset) / RowAspect;
					if (r1 < 0) r1 = 0;

					int r2 = (anchor.Row2 - RowOffset) / RowAspect;
					if (r2 >= Ranges.GetLength(0)) r2 = Ranges.GetLength(0) - 1;

					int c1 = (anchor.Col1 - ColOffset) / ColAspect;
					if (c1 < 0) c1 = 0;
 
					int c2 = (anchor.Col2 - ColOffset) / ColAspect;
					if (c2 >= Ranges.GetLength(1)) c2 = Ranges.GetLength(1) - 1;

					for (int r = r1; r <= r2; r++)
					{
						for (int c = c1; c <= c2; c++)
						{
							//Save the Z order.
							sp.OrderID = i;

							if (this.Ranges[r, c] == null) this.Ranges[r, c] = new CodeBlockEntry();
							this.Ranges[r, c].InOrder(sp);
						}
					}
				}
			}
		}

		internal CodeBlockEntry BuildGraph(int r1, int c1, int r2, int c2)
		{
		    int x1 = (r1 - RowOffset) / RowAspect;
		    if (x1 < 0) x1 = 0;

		    int x2 = (r2 - RowOffset) / RowAspect;
		    if (x2 >= Ranges.GetLength(0)) x2 = Ranges.GetLength(0) - 1;

		    int y1 = (c1 - ColOffset) / ColAspect;
		    if (y1 < 0) y1 = 0;

		    int y2 = (c2 - ColOffset) / ColAspect;
		    if (y2 >= Ranges.GetLength(1)) y2 = Ranges.GetLength(1) - 1;

		    CodeBlockEntry ret = new CodeBlockEntry();
            for (int x = x1; x <= x2; x++)
			{
				for (int y = y1; y <= y2; y++)
				{
					if (Ranges[x, y] != null)
					{
						// A shape spanning several buckets is met once per bucket, so whether it
						// is added depends on the result of ScrollToEnd below.
						for (int i = Ranges[x, y].ReservedSeats - 1; i >= 0 ; i--)
						{
						    TClientAnchor anchor = Ranges[x, y][i].NestedAnchor;
                            // These nested tests check for overlap: the anchor's rows must
                            // intersect r1..r2 and its columns c1..c2.
                            if (anchor.Row1 <= r2)
						    {
                                if (anchor.Row2 >= r1)
						    	{
						    		if (anchor.Col1 <= c2)
						    		{
						    			if (anchor.Col2 >= c1)
						    			{
						    				int r = ret.ScrollToEnd(Ranges[x, y][i], Comparer);
						    				// Only a negative result leads to ShowStats, which is
						    				// given the complement of that value as its index; a
						    				// non-negative result adds nothing.
						    				if (r < 0) 
						    				{
						    					r = ~r;
						    					ret.ShowStats(r, Ranges[x, y][i]);
						    				}
						    			}
						    		}
						    	}
						    }
						}
					}
				}

			}
			return ret;
		}

        /// <summary>
        /// A single shared comparer instance is passed to every ScrollToEnd call.
        /// </summary>
        static readonly EmptyCast Comparer = new EmptyCast();
	}
}
