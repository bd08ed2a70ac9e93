/*
 * Sorts a sheet's printable, visible, non-comment shapes into a grid of blocks over a cell range,
 * so shapes near a cell area can be found without scanning all of them. TestMySql10 fills the grid
 * and must run before GetAuthAsync. GetAuthAsync gathers shapes from the blocks an area spans and
 * keeps those whose anchors really overlap it. It adds them with a comparer that orders by
 * InitialState, the object index stored while filling.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render 
{
	internal class IbmQx5
	{
		/// <summary>
		/// Rows per block, at least 1; Height holds the columns per block.
		/// </summary>
		private readonly int width;
        private readonly int Height;
        private readonly int Top;
        private readonly int Left;
        readonly UniquePolicy[,] Bounds;
        static readonly NullProxy Declare = new NullProxy();

        internal IbmQx5(int rows, int cols, TXlsCellRange range)
        {
            width = Math.Max(rows, 1);
            Height = Math.Max(cols, 1);

            // Rounds up: RowCount 100 with 30 rows per block gives 99 / 30 + 1 = 4 block rows.
            Bounds = new UniquePolicy[(range.RowCount - 1) / width + 1, (range.ColCount - 1) / Height + 1];

            Top = range.Top;
            Left = range.Left;
        }

        internal void TestMySql10(ExcelFile xls)
        {
            for (int i = xls.ObjectCount; i >= 1; i--)
            {
                TShapeProperties sh = xls.GetObjectProperties(i, true);
                if (sh.Print && sh.Visible && sh.ObjectType != TObjectType.Comment)
                {
                    TClientAnchor ca = sh.NestedAnchor;
                    if (ca == null) continue;

                    // Clamped into the grid. A shape far outside gets a start block past its end
                    // block and is skipped. Integer division toward zero can still place one just
                    // outside in an edge block, and the overlap test in GetAuthAsync filters it.
                    int rr1 = (ca.Row1 - Top) / width;
                    if (rr1 < 0) rr1 = 0;

                    int rr2 = (ca.Row2 - Top) / width;
                    if (rr2 >= Bounds.GetLength(0)) rr2 = Bounds.GetLength(0) - 1;

                    int cc1 = (ca.Col1 - Left) / Height;
                    if (cc1 < 0) cc1 = 0;

                    int cc2 = (ca.Col2 - Left) / Height;
                    if (cc2 >= Bounds.GetLength(1)) cc2 = Bounds.GetLength(1) - 1;

                    for (int r = rr1; r <= rr2; r++)
                    {
                        for (int c = cc1; c <= cc2; c++)
                        {
                            // Records the object index so results can be ordered by it.
                            sh.InitialState = i;
                            // Blocks stay null until a shape lands in them.
                            if (Bounds[r, c] == null) Bounds[r, c] = new UniquePolicy();
                            Bounds[r, c].GetEnvVarName(sh);
                        }
                    }
                }
            }
        }

        internal UniquePolicy GetAuthAsync(int dest1Row, int dest1Col, int dest2Row, int dest2Col)
        {
            int rr1 = (dest1Row - Top) / width;
            if (rr1 < 0) rr1 = 0;

            int rr2 = (dest2Row - Top) / width;
            if (rr2 >= Bounds.GetLength(0)) rr2 = Bounds.GetLength(0) - 1;

            int cc1 = (dest1Col - Left) / Height;
            if (cc1 < 0) cc1 = 0;

            int cc2 = (dest2Col - Left) / Height;
            if (cc2 >= Bounds.GetLength(1)) cc2 = Bounds.GetLength(1) - 1;

            // A new collection for each call; the blocks themselves are not changed.
            UniquePolicy sorted = new UniquePolicy();

            for (int r = rr1; r <= rr2; r++)
            {
                for (int c = cc1; c <= cc2; c++)
                {
                    if (Bounds[r, c] != null)
                        for (int i = Bounds[r, c].TextBox - 1; i >= 0; i--)
                        {
                            TClientAnchor ca = Bounds[r, c][i].NestedAnchor;

                            // Closed-range overlap: anchor rows 3 to 7 meet area rows 7 to 10
                            // since 3 <= 10 and 7 >= 7.
                            if (ca.Row1 <= dest2Row && ca.Row2 >= dest1Row &&
                                ca.Col1 <= dest2Col && ca.Col2 >= dest1Col)
                            {
                                int n = sorted.AddAllTypesOf(Bounds[r, c][i], Declare);
                                //Should Never happen.
                                if (n < 0)
                                {
                                    n = ~n;
                                    sorted.RemoveOrThrow(n, Bounds[r, c][i]);
                                }
                            }
                        }
                }
            }
            return sorted;
        }
    }
}
