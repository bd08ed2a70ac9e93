/*
 * Maps each TUIHatchStyle value to a newly built TUIHatchDef, made of a cell size followed by an
 * array of Rectangle or Line commands. Most styles are literal command lists. Percent40 and Plaid
 * are filled by loops into arrays sized in advance. Nothing is cached or shared, so every call
 * allocates new objects and a caller may change what it gets back. Any style without its own case
 * falls to the default, which returns an empty command list.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Helper class that creates the patterns for FillHatch.
	/// </summary>
	internal static class TUIHatchFactory
	{
        /// <summary>
        /// Returns the pattern for a hatch style.
        /// </summary>
        /// <param name="hatchStyle">Hatch style to return.</param>
        public static TUIHatchDef GetHatch(TUIHatchStyle hatchStyle)
        {
            // Each case returns directly, so there is no fall-through between cases. The first
            // TUIHatchDef argument is 8, 4 or 2, and in the rectangle-only patterns every
            // coordinate plus extent stays within 0 up to that number.
            switch (hatchStyle)
            {
                #region Horizontal
                case TUIHatchStyle.Horizontal:
                    // One strip with extents 8 and 1. Vertical below swaps them to 1 and 8, which
                    // shows the last two numbers are the extents along each axis.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 8, 1)});
                #endregion

                #region Vertical
                case TUIHatchStyle.Vertical:
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 8)});
                #endregion

                #region ForwardDiagonal
                case TUIHatchStyle.ForwardDiagonal:
                    // Read the last four numbers as two endpoints. The three lines are then
                    // parallel, on x + y = 8, 0 and 16, so they are spaced exactly one cell size
                    // apart. The main line runs from -1 to 9, past both ends of the 0..8 range.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 9, 9, -1),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 1, 1, -1), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 7, 9, 9, 7)});
                #endregion

                #region BackwardDiagonal
                case TUIHatchStyle.BackwardDiagonal:
                    // Mirror of ForwardDiagonal. The endpoints lie on y - x = 0, 8 and -8, which
                    // gives the same spacing of 8 in the other direction.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, -1, 9, 9),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 7, 1, 9), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 7, -1, 9, 1)});
                #endregion

                #region Cross
                case TUIHatchStyle.Cross:
                    // The Horizontal and Vertical strips together. They overlap only in the unit
                    // at the origin.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 8, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 8)});
                #endregion

                #region DiagonalCross
                case TUIHatchStyle.DiagonalCross:
                    // Two lines running through the whole cell and far beyond it, on y = x and x +
                    // y = 8, crossing at (4, 4). OutlinedDiamond uses the same commands.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -8, -8, 16, 16),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 16, -8, -8, 16)});
                #endregion

                #region Percent05
                case TUIHatchStyle.Percent05:
                    // Two single units, at (0,0) and (4,4), so 2 of the 64 units in the 8 by 8
                    // cell are set.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 4, 1, 1)});
                #endregion

                #region Percent10
                case TUIHatchStyle.Percent10:
                    // Four single units, 4 of 64. The columns alternate between 0 and 4 while the
                    // rows step by 2.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 2, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 4, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 6, 1, 1)});
                #endregion

                #region Percent20
                case TUIHatchStyle.Percent20:
                    // Cell size 4 with two units on the diagonal, 2 of 16.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 2, 1, 1)});
                #endregion

                #region Percent25
                case TUIHatchStyle.Percent25:
                    // Four units in a 4 cell, one per row, with columns alternating 0 and 2: 4 of
                    // 16.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 3, 1, 1)});
                #endregion

                #region Percent30
                case TUIHatchStyle.Percent30:
                    // Same crossing geometry as DiagonalCross, scaled to a 4 cell: the lines lie
                    // on y = x and x + y = 4. The first line argument is 1 instead of 0.5.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, -4, -4, 8, 8),
                        new TUIHatchCommand(TUIHatchAction.Line, 1, 8, -4, -4, 8)});
                #endregion

                #region Percent40
                case TUIHatchStyle.Percent40:
                    {
                        // The array length 30 must equal the number of loop iterations that pass
                        // the test below: 8 rows times 4 columns is 32, minus 2 excluded
                        // positions. If the exclusions change but the length does not, entries are
                        // left null or IndexOutOfRangeException is thrown.
                        TUIHatchDef Result = new TUIHatchDef(8, new TUIHatchCommand[30]);
                        int iCurrentRect = 0;
                        // Each row places four units two columns apart. y % 2 shifts odd rows by
                        // one, so row 0 uses columns 0, 2, 4, 6 and row 1 uses 1, 3, 5, 7, forming
                        // a checkerboard.
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 4; x++)
                                if (!((y == 1) && (x == 0) || (y == 5) && (x == 2)))
                                {
                                    // Because && binds tighter than ||, the test skips exactly
                                    // (y=1, x=0) and (y=5, x=2). Those are the units at column 1
                                    // of row 1 and column 1 + 4 = 5 of row 5.
                                    Result.Command[iCurrentRect] = new TUIHatchCommand(TUIHatchAction.Rectangle, y % 2 + x * 2, y, 1, 1);
                                    // The counter advances only when an entry is written, so the
                                    // array is filled without gaps and the counter ends at 30.
                                    iCurrentRect++;
                                }

                        // By this point all 30 slots have been assigned.
                        return Result;
                    }
                #endregion

                #region Percent50
                case TUIHatchStyle.Percent50:
                    // Cell 2 with two diagonal units, 2 of 4, making the smallest checkerboard.
                    return new TUIHatchDef(2, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 1, 1, 1)});
                #endregion

                #region Percent60
                case TUIHatchStyle.Percent60:
                    // Seven rectangles covering 10 of the 16 units, with no overlaps.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 0, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 1, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 2, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 3, 2, 1)});
                #endregion

                #region Percent70
                case TUIHatchStyle.Percent70:
                    // Six rectangles covering 12 of the 16 units. Rows 0 and 2 are identical, and
                    // so are rows 1 and 3.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 0, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 1, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 2, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 3, 3, 1)});
                #endregion

                #region Percent75
                case TUIHatchStyle.Percent75:
                    // Five rectangles covering 14 of the 16 units. Only (0,0) and (2,2) are left
                    // unset.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 0, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 1, 4, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 2, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 4, 1)});
                #endregion

                #region Percent80
                case TUIHatchStyle.Percent80:
                    // Ten rectangles covering 60 of the 64 units. The unset units are (0,0),
                    // (4,2), (0,4) and (4,6).
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 0, 7, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 1, 8, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 4, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 2, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 8, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 4, 7, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 5, 8, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 6, 4, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 6, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 7, 8, 1)});
                #endregion

                #region Percent90
                case TUIHatchStyle.Percent90:
                    // Nine rectangles covering 62 of the 64 units. Only (0,0) and (4,4) are left
                    // unset.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 0, 7, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 1, 8, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 8, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 8, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 4, 4, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 4, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 5, 8, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 6, 8, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 7, 8, 1)});
                #endregion

                #region LightDownwardDiagonal
                case TUIHatchStyle.LightDownwardDiagonal:
                    // Same three-line layout as ForwardDiagonal in a 4 cell. The endpoints lie on
                    // x + y = 4, 0 and 8.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 5, 5, -1),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 1, 1, -1), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 3, 5, 5, 3)});
                #endregion

                #region LightUpwardDiagonal
                case TUIHatchStyle.LightUpwardDiagonal:
                    // Mirror of LightDownwardDiagonal, with endpoints on y - x = 0, 4 and -4.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, -1, 5, 5), new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 3, 1, 5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 3, -1, 5, 1)});
                #endregion

                #region DarkDownwardDiagonal
                case TUIHatchStyle.DarkDownwardDiagonal:
                    // Endpoints identical to LightDownwardDiagonal. Only the first line argument
                    // changes, from 0.5 to 1.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, -1, 5, 5, -1),
                        new TUIHatchCommand(TUIHatchAction.Line, 1, -1, 1, 1, -1), new TUIHatchCommand(TUIHatchAction.Line, 1, 3, 5, 5, 3)});
                #endregion

                #region DarkUpwardDiagonal
                case TUIHatchStyle.DarkUpwardDiagonal:
                    // Endpoints identical to LightUpwardDiagonal, with first argument 1.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, -1, -1, 5, 5), new TUIHatchCommand(TUIHatchAction.Line, 1, -1, 3, 1, 5),
                        new TUIHatchCommand(TUIHatchAction.Line, 1, 3, -1, 5, 1)});
                #endregion

                #region WideDownwardDiagonal
                case TUIHatchStyle.WideDownwardDiagonal:
                    // Same endpoints as ForwardDiagonal, with first argument 1.5 instead of 0.5.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1.5, -1, 9, 9, -1),
                        new TUIHatchCommand(TUIHatchAction.Line, 1.5, -1, 1, 1, -1), new TUIHatchCommand(TUIHatchAction.Line, 1.5, 7, 9, 9, 7)});
                #endregion

                #region WideUpwardDiagonal
                case TUIHatchStyle.WideUpwardDiagonal:
                    // Same endpoints as BackwardDiagonal, with first argument 1.5.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1.5, -1, -1, 9, 9),
                        new TUIHatchCommand(TUIHatchAction.Line, 1.5, -1, 7, 1, 9), new TUIHatchCommand(TUIHatchAction.Line, 1.5, 7, -1, 9, 1)});
                #endregion

                #region LightVertical
                case TUIHatchStyle.LightVertical:
                    // One strip 1 unit wide and 4 long in a 4 cell. LightHorizontal swaps the
                    // extents.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 4)});
                #endregion

                #region LightHorizontal
                case TUIHatchStyle.LightHorizontal:
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 1)});
                #endregion

                #region NarrowVertical
                case TUIHatchStyle.NarrowVertical:
                    // Cell 2 with a 1 by 2 strip, so every other column is set.
                    return new TUIHatchDef(2, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 2)});
                #endregion

                #region NarrowHorizontal
                case TUIHatchStyle.NarrowHorizontal:
                    return new TUIHatchDef(2, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 1)});
                #endregion

                #region DarkVertical
                case TUIHatchStyle.DarkVertical:
                    // A 2 by 4 strip in a 4 cell, so half the units are set.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 4)});
                #endregion

                #region DarkHorizontal
                case TUIHatchStyle.DarkHorizontal:
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 2)});
                #endregion

                #region DashedDownwardDiagonal
                case TUIHatchStyle.DashedDownwardDiagonal:
                    // Two short segments: (0,4)-(4,0) on x + y = 4 and (4,4)-(8,0) on x + y = 8.
                    // Each spans half the cell width.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, 0, 4, 4, 0), new TUIHatchCommand(TUIHatchAction.Line, 1, 4, 4, 8, 0)});
                #endregion

                #region DashedUpwardDiagonal
                case TUIHatchStyle.DashedUpwardDiagonal:
                    // Mirror of DashedDownwardDiagonal, with segments on y = x and y = x - 4.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, 0, 0, 4, 4), new TUIHatchCommand(TUIHatchAction.Line, 1, 4, 0, 8, 4)});
                #endregion

                #region DashedHorizontal
                case TUIHatchStyle.DashedHorizontal:
                    // Two 4-unit dashes. The second is moved by 4 along both axes, so the dashes
                    // alternate between rows 0 and 4.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 4, 4, 1)});
                #endregion

                #region DashedVertical
                case TUIHatchStyle.DashedVertical:
                    // Same as DashedHorizontal with the extents swapped.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 4), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 4, 1, 4)});
                #endregion

                #region SmallConfetti
                case TUIHatchStyle.SmallConfetti:
                    // Eight single units, one per row. Their columns are 0, 3, 6, 1, 5, 2, 7, 4,
                    // all different, so each column also gets exactly one.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 3, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 4, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 5, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 6, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 7, 1, 1)});
                #endregion

                #region LargeConfetti
                case TUIHatchStyle.LargeConfetti:
                    // Six 2 by 2 squares that do not overlap, covering 24 of the 64 units.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 2), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 2, 2, 2),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 1, 2, 2), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 5, 2, 2),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 6, 2, 2), new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 4, 2, 2)});
                #endregion

                #region ZigZag
                case TUIHatchStyle.ZigZag:
                    // Twelve rectangles. The first six trace one zigzag through rows 0 to 3, and
                    // the last six repeat them with y increased by 4.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 3, 2, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 4, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 5, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 6, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 7, 2, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 6, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 5, 1, 1)});
                #endregion

                #region Wave
                case TUIHatchStyle.Wave:
                    // Ten rectangles. The first five form a wave in rows 0 to 2, and the last five
                    // repeat the same x positions 4 rows lower.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 0, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 1, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 1, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 2, 2, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 4, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 5, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 5, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 5, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 6, 2, 1)});
                #endregion

                #region DiagonalBrick
                case TUIHatchStyle.DiagonalBrick:
                    // A line on y = x that crosses and overruns the cell, plus a short segment
                    // from (4,4) to (0,8) that leaves it along x + y = 8.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, -8, -8, 16, 16), new TUIHatchCommand(TUIHatchAction.Line, 1, 4, 4, 0, 8)});
                #endregion

                #region HorizontalBrick
                case TUIHatchStyle.HorizontalBrick:
                    // Two full-width lines at y 0.5 and 4.5. They are joined by a vertical piece
                    // at x 0.5 from y 0 to 4.5 and another at x 4.5 from y 4.5 to 8, so the joints
                    // alternate between the two bands.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 1, 0, 0.5, 8, 0.5), new TUIHatchCommand(TUIHatchAction.Line, 1, 0, 4.5, 8, 4.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 1, 4.5, 4.5, 4.5, 8), new TUIHatchCommand(TUIHatchAction.Line, 1, 0.5, 0, 0.5, 4.5)});
                #endregion

                #region Weave
                case TUIHatchStyle.Weave:
                    // The first four lines form a closed loop: (0,6) to (2,8) to (8,2) to (6,0)
                    // and back to (0,6). The other three are separate shorter segments.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, 0, 6, 2, 8), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 2, 8, 8, 2),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 8, 2, 6, 0), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 6, 0, 0, 6),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, -1, 1, 2.2, 4.1), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 1, -1, 4.1, 2.2),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 6, 4.1, 9, 7)});
                #endregion

                #region Plaid
                case TUIHatchStyle.Plaid:
                    {
                        // The length 17 is one command written before the loop plus 4 rows times 4
                        // columns written inside it. That is why iCurrentRect starts at 1 rather
                        // than 0.
                        TUIHatchDef Result = new TUIHatchDef(8, new TUIHatchCommand[17]);
                        // A solid 4 by 4 block at the origin, covering 16 units.
                        Result.Command[0] = new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 4);
                        int iCurrentRect = 1;
                        for (int y = 4; y < 8; y++)
                            for (int x = 0; x < 4; x++)
                            {
                                // (y + 1) % 2 shifts even rows instead of odd ones. Row 4 gets
                                // columns 1, 3, 5, 7 and row 5 gets 0, 2, 4, 6, giving a
                                // checkerboard over rows 4 to 7 only.
                                Result.Command[iCurrentRect] = new TUIHatchCommand(TUIHatchAction.Rectangle, (y + 1) % 2 + x * 2, y, 1, 1);
                                iCurrentRect++;
                            }

                        // The counter ends at 17, so every slot is filled.
                        return Result;
                    }
                #endregion

                #region Divot
                case TUIHatchStyle.Divot:
                    // Six single units in two groups of three: (0,0), (1,1), (0,2) and (5,4),
                    // (4,5), (5,6).
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 1, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 4, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 5, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 6, 1, 1)});
                #endregion

                #region DottedGrid
                case TUIHatchStyle.DottedGrid:
                    // Seven dots: four on row 0 at even columns and three on column 0 at rows 2, 4
                    // and 6. (0,0) is listed once and serves both.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 0, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 2, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 4, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 6, 1, 1)});
                #endregion

                #region DottedDiamond
                case TUIHatchStyle.DottedDiamond:
                    // Ten unit-long segments centred on the two diagonals. Five are centred at
                    // (0,0), (2,2), (4,4), (6,6), (8,8) along y = x, and five at (0,8), (2,6),
                    // (4,4), (6,2), (8,0) along x + y = 8. Both sets have a segment centred on
                    // (4,4).
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -0.5, -0.5, 0.5, 0.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 1.5, 1.5, 2.5, 2.5), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 3.5, 3.5, 4.5, 4.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 5.5, 5.5, 6.5, 6.5), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 7.5, 7.5, 8.5, 8.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, -0.5, 8.5, 0.5, 7.5), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 1.5, 6.5, 2.5, 5.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 3.5, 4.5, 4.5, 3.5), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 5.5, 2.5, 6.5, 1.5),
                        new TUIHatchCommand(TUIHatchAction.Line, 0.5, 7.5, 0.5, 8.5, -0.5)});
                #endregion

                #region Shingle
                case TUIHatchStyle.Shingle:
                    // Nine rectangles. The first six step from (7,0) across to a 3-unit column at
                    // x 0, rows 5 to 7. The last three form a second run from (5,3) to (7,5).
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 1, 2, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 2, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 3, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 4, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 5, 1, 3), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 3, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 6, 4, 1, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 5, 1, 1)});
                #endregion

                #region Trellis
                case TUIHatchStyle.Trellis:
                    // Three rectangles that do not overlap, covering 4 + 6 + 2 = 12 of the 16
                    // units.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 2), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 1, 2, 3),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 2, 1)});
                #endregion

                #region Sphere
                case TUIHatchStyle.Sphere:
                    // Eleven rectangles listed roughly from row 7 towards row 0.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 7, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 7, 3, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 6, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 6, 2, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 4, 5, 2),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 3, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 5, 3, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 3),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 7, 2, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 0, 4, 2)});
                #endregion

                #region SmallGrid
                case TUIHatchStyle.SmallGrid:
                    // Horizontal and vertical strips in a 4 cell, the same layout as Cross at half
                    // the size.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 1, 4)});
                #endregion

                #region SmallCheckerBoard
                case TUIHatchStyle.SmallCheckerBoard:
                    // Two 2 by 2 squares on the diagonal, covering 8 of 16 units.
                    return new TUIHatchDef(4, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 2, 2), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 2, 2, 2)});
                #endregion

                #region LargeCheckerBoard
                case TUIHatchStyle.LargeCheckerBoard:
                    // The same layout at double size, covering 32 of 64 units.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 0, 4, 4), new TUIHatchCommand(TUIHatchAction.Rectangle, 4, 4, 4, 4)});
                #endregion

                #region OutlinedDiamond
                case TUIHatchStyle.OutlinedDiamond:
                    // Same commands as DiagonalCross.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Line, 0.5, -8, -8, 16, 16), new TUIHatchCommand(TUIHatchAction.Line, 0.5, 16, -8, -8, 16)});
                #endregion

                #region SolidDiamond
                case TUIHatchStyle.SolidDiamond:
                    // Rows 0 to 6 have widths 1, 3, 5, 7, 5, 3, 1, each centred on column 3
                    // because start + (width - 1) / 2 = 3 in every row. Row 7 stays empty, and 25
                    // units are set in total.
                    return new TUIHatchDef(8, new TUIHatchCommand[] {new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 0, 1, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 1, 3, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 2, 5, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 0, 3, 7, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 1, 4, 5, 1),
                        new TUIHatchCommand(TUIHatchAction.Rectangle, 2, 5, 3, 1), new TUIHatchCommand(TUIHatchAction.Rectangle, 3, 6, 1, 1)});
                #endregion

                default:
                    // Any style without a case, including values outside the named enum members,
                    // gets cell size 4 and an empty command array instead of an exception.
                    return new TUIHatchDef(4, new TUIHatchCommand[0]);
            }
        }
    }
}
