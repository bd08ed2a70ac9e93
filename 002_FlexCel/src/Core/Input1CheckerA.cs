/*
 * Builds the tile description for a hatch fill style: a new FromString whose first argument is the
 * repeat size (2, 4 or 8) and whose entries are TAddToken shapes in that tile. GradientOutput
 * entries take four numbers; the Percent40 and Plaid loops step the first two over a grid while
 * fixing the last two at 1, so they read as a position and an extent. Weight entries take a
 * leading value followed by two coordinate pairs, and several styles differ only in that leading
 * value. Every call allocates new objects, so a caller may change the result without affecting
 * other calls.
 */
namespace FlexCel.Core
{
    internal static class Input1CheckerA
    {
        public static FromString LinkClicked(TUIHatchStyle DisableCaches)
        {
            switch (DisableCaches)
            {
                case TUIHatchStyle.Horizontal:
                    // The extent equals the tile size in one direction (8 by 1 here, 1 by 8 for
                    // Vertical), so the single entry spans the whole tile along that axis.
                    return new FromString(8, new TAddToken(Target1.GradientOutput, 0, 0, 8, 1));
                case TUIHatchStyle.Vertical:
                    return new FromString(8, new TAddToken(Target1.GradientOutput, 0, 0, 1, 8));
                case TUIHatchStyle.ForwardDiagonal:
                    // Three segments: (-1,9)-(9,-1) lies on x+y=8 and overshoots the tile by one
                    // unit at each end, while (-1,1)-(1,-1) and (7,9)-(9,7) lie on x+y=0 and
                    // x+y=16, eight units away on either side, covering the two opposite corners.
                    // BackwardDiagonal below is the same set mirrored.
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, -1, 9, 9, -1), new TAddToken(Target1.Weight, .5, -1, 1, 1, -1), new TAddToken(Target1.Weight, .5, 7, 9, 9, 7));
                case TUIHatchStyle.BackwardDiagonal:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, -1, -1, 9, 9), new TAddToken(Target1.Weight, .5, -1, 7, 1, 9), new TAddToken(Target1.Weight, .5, 7, -1, 9, 1));
                case TUIHatchStyle.Cross:
                    // Holds the Horizontal and Vertical entries together in one tile.
                    return new FromString(8, new TAddToken(Target1.GradientOutput, 0, 0, 8, 1),
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 8));
                case TUIHatchStyle.DiagonalCross:
                    // The segments reach a full tile beyond each edge, from -8 to 16.
                    // OutlinedDiamond uses identical values, and Percent30 uses the same layout on
                    // a 4 tile with leading value 1.
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, -8, -8, 16, 16), new TAddToken(Target1.Weight, .5, 16, -8, -8, 16));
                case TUIHatchStyle.Percent05:
                    // Two single cells on a 64-cell tile, at (0,0) and (4,4).
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 4, 4, 1, 1));
                case TUIHatchStyle.Percent10:
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 4, 2, 1, 1), new TAddToken(Target1.GradientOutput, 0, 4, 1, 1), new TAddToken(Target1.GradientOutput, 4, 6, 1, 1));
                case TUIHatchStyle.Percent20:
                    // The tile shrinks to 4, with cells (0,0) and (2,2).
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 2, 2, 1, 1));
                case TUIHatchStyle.Percent25:
                    // One cell on each row 0 to 3, alternating between columns 0 and 2.
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 2, 1, 1, 1), new TAddToken(Target1.GradientOutput, 0, 2, 1, 1), new TAddToken(Target1.GradientOutput, 2, 3, 1, 1));
                case TUIHatchStyle.Percent30:
                    return new FromString(4,
                        new TAddToken(Target1.Weight, 1, -4, -4, 8, 8), new TAddToken(Target1.Weight, 1, 8, -4, -4, 8));
                case TUIHatchStyle.Percent40:
                    {
                        // The 30-slot array must match the loop exactly: 8 rows times 4 columns is
                        // 32 cells, less the two skipped ones. Changing the skip test without
                        // resizing either leaves null slots or runs past the array.
                        FromString DiagCross = new FromString(8, new TAddToken[30]);

                        int k = 0;
                        for (int i = 0; i < 8; i++)
                        {
                            for (int j = 0; j < 4; j++)
                            {
                                // Trace: row 0 places x 0, 2, 4, 6. Row 1 would start at 1, but
                                // j=0 is skipped, leaving 3, 5, 7. Row 5 skips j=2, so x=5 is
                                // missing and 1, 3, 7 remain.
                                if ((i == 1 && j == 0) || (i == 5 && j == 2)) continue;
                                // i % 2 shifts odd rows by one, so neighbouring rows form a
                                // checkerboard of single cells.
                                DiagCross.Content[k] = new TAddToken(Target1.GradientOutput, (i % 2) + j * 2, i, 1, 1);
                                k++;
                            }
                        }

                        return DiagCross;
                    }
                case TUIHatchStyle.Percent50:
                    // The smallest tile, 2: cells (0,0) and (1,1) form a checkerboard.
                    return new FromString(2,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 1, 1, 1, 1));
                case TUIHatchStyle.Percent60:
                    // Each entry is one unit high and describes a run on one row. Rows 0 and 2
                    // hold two single cells, row 1 a run of 3 from column 0, and row 3 a cell at 0
                    // plus a run of 2 from column 2.
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 1, 0, 1, 1), new TAddToken(Target1.GradientOutput, 3, 0, 1, 1), new TAddToken(Target1.GradientOutput, 0, 1, 3, 1), new TAddToken(Target1.GradientOutput, 1, 2, 1, 1), new TAddToken(Target1.GradientOutput, 3, 2, 1, 1), new TAddToken(Target1.GradientOutput, 0, 3, 1, 1), new TAddToken(Target1.GradientOutput, 2, 3, 2, 1));
                case TUIHatchStyle.Percent70:
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 2, 1), new TAddToken(Target1.GradientOutput, 3, 0, 1, 1), new TAddToken(Target1.GradientOutput, 1, 1, 3, 1), new TAddToken(Target1.GradientOutput, 0, 2, 2, 1), new TAddToken(Target1.GradientOutput, 3, 2, 1, 1), new TAddToken(Target1.GradientOutput, 1, 3, 3, 1));
                case TUIHatchStyle.Percent75:
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 1, 0, 3, 1), new TAddToken(Target1.GradientOutput, 0, 1, 4, 1), new TAddToken(Target1.GradientOutput, 0, 2, 2, 1), new TAddToken(Target1.GradientOutput, 3, 2, 1, 1), new TAddToken(Target1.GradientOutput, 0, 3, 4, 1));
                case TUIHatchStyle.Percent80:
                    // Rows 1, 3, 5 and 7 are full-width runs of 8. Rows 2 and 6 are split around
                    // column 4, and rows 0 and 4 start at column 1.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 1, 0, 7, 1), new TAddToken(Target1.GradientOutput, 0, 1, 8, 1), new TAddToken(Target1.GradientOutput, 0, 2, 4, 1), new TAddToken(Target1.GradientOutput, 5, 2, 3, 1), new TAddToken(Target1.GradientOutput, 0, 3, 8, 1), new TAddToken(Target1.GradientOutput, 1, 4, 7, 1), new TAddToken(Target1.GradientOutput, 0, 5, 8, 1), new TAddToken(Target1.GradientOutput, 0, 6, 4, 1), new TAddToken(Target1.GradientOutput, 5, 6, 3, 1), new TAddToken(Target1.GradientOutput, 0, 7, 8, 1));
                case TUIHatchStyle.Percent90:
                    // Only two gaps remain, column 0 on row 0 and column 4 on row 4; every other
                    // row is a single full-width run.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 1, 0, 7, 1), new TAddToken(Target1.GradientOutput, 0, 1, 8, 1), new TAddToken(Target1.GradientOutput, 0, 2, 8, 1), new TAddToken(Target1.GradientOutput, 0, 3, 8, 1), new TAddToken(Target1.GradientOutput, 0, 4, 4, 1), new TAddToken(Target1.GradientOutput, 5, 4, 3, 1), new TAddToken(Target1.GradientOutput, 0, 5, 8, 1), new TAddToken(Target1.GradientOutput, 0, 6, 8, 1), new TAddToken(Target1.GradientOutput, 0, 7, 8, 1));
                case TUIHatchStyle.LightDownwardDiagonal:
                    // LightDownwardDiagonal and DarkDownwardDiagonal share the same coordinates on
                    // a 4 tile and differ only in the leading value, .5 versus 1; the two Upward
                    // styles pair the same way. WideDownwardDiagonal reuses the 8-tile layout of
                    // ForwardDiagonal with 1.5.
                    return new FromString(4,
                        new TAddToken(Target1.Weight, .5, -1, 5, 5, -1), new TAddToken(Target1.Weight, .5, -1, 1, 1, -1), new TAddToken(Target1.Weight, .5, 3, 5, 5, 3));
                case TUIHatchStyle.LightUpwardDiagonal:
                    return new FromString(4,
                        new TAddToken(Target1.Weight, .5, -1, -1, 5, 5), new TAddToken(Target1.Weight, .5, -1, 3, 1, 5), new TAddToken(Target1.Weight, .5, 3, -1, 5, 1));
                case TUIHatchStyle.DarkDownwardDiagonal:
                    return new FromString(4,
                        new TAddToken(Target1.Weight, 1, -1, 5, 5, -1), new TAddToken(Target1.Weight, 1, -1, 1, 1, -1), new TAddToken(Target1.Weight, 1, 3, 5, 5, 3));
                case TUIHatchStyle.DarkUpwardDiagonal:
                    return new FromString(4,
                        new TAddToken(Target1.Weight, 1, -1, -1, 5, 5), new TAddToken(Target1.Weight, 1, -1, 3, 1, 5), new TAddToken(Target1.Weight, 1, 3, -1, 5, 1));
                case TUIHatchStyle.WideDownwardDiagonal:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1.5, -1, 9, 9, -1), new TAddToken(Target1.Weight, 1.5, -1, 1, 1, -1), new TAddToken(Target1.Weight, 1.5, 7, 9, 9, 7));
                case TUIHatchStyle.WideUpwardDiagonal:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1.5, -1, -1, 9, 9), new TAddToken(Target1.Weight, 1.5, -1, 7, 1, 9), new TAddToken(Target1.Weight, 1.5, 7, -1, 9, 1));
                case TUIHatchStyle.LightVertical:
                    // Light covers one line in a 4 tile. Narrow uses a 2 tile, giving one line in
                    // two. Dark keeps the 4 tile but widens the entry to 2.
                    return new FromString(4, new TAddToken(Target1.GradientOutput, 0, 0, 1, 4));
                case TUIHatchStyle.LightHorizontal:
                    return new FromString(4, new TAddToken(Target1.GradientOutput, 0, 0, 4, 1));
                case TUIHatchStyle.NarrowVertical:
                    return new FromString(2, new TAddToken(Target1.GradientOutput, 0, 0, 1, 2));
                case TUIHatchStyle.NarrowHorizontal:
                    return new FromString(2, new TAddToken(Target1.GradientOutput, 0, 0, 2, 1));
                case TUIHatchStyle.DarkVertical:
                    return new FromString(4, new TAddToken(Target1.GradientOutput, 0, 0, 2, 4));
                case TUIHatchStyle.DarkHorizontal:
                    return new FromString(4, new TAddToken(Target1.GradientOutput, 0, 0, 4, 2));
                case TUIHatchStyle.DashedDownwardDiagonal:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1, 0, 4, 4, 0), new TAddToken(Target1.Weight, 1, 4, 4, 8, 0));
                case TUIHatchStyle.DashedUpwardDiagonal:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1, 0, 0, 4, 4), new TAddToken(Target1.Weight, 1, 4, 0, 8, 4));
                case TUIHatchStyle.DashedHorizontal:
                    // Half-width runs: columns 0 to 3 on row 0 and columns 4 to 7 on row 4, so the
                    // dashes on successive lines are offset. DashedVertical swaps the axes.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 4, 1), new TAddToken(Target1.GradientOutput, 4, 4, 4, 1));
                case TUIHatchStyle.DashedVertical:
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 4), new TAddToken(Target1.GradientOutput, 4, 4, 1, 4));
                case TUIHatchStyle.SmallConfetti:
                    // Eight single cells, one per row, in columns 0, 3, 6, 1, 5, 2, 7, 4, so each
                    // column is used exactly once.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 3, 1, 1, 1), new TAddToken(Target1.GradientOutput, 6, 2, 1, 1), new TAddToken(Target1.GradientOutput, 1, 3, 1, 1), new TAddToken(Target1.GradientOutput, 5, 4, 1, 1), new TAddToken(Target1.GradientOutput, 2, 5, 1, 1), new TAddToken(Target1.GradientOutput, 7, 6, 1, 1), new TAddToken(Target1.GradientOutput, 4, 7, 1, 1));
                case TUIHatchStyle.LargeConfetti:
                    // Six 2-by-2 blocks; the furthest, starting at 6, ends exactly at the tile
                    // edge 8.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 2, 2), new TAddToken(Target1.GradientOutput, 2, 2, 2, 2), new TAddToken(Target1.GradientOutput, 5, 1, 2, 2), new TAddToken(Target1.GradientOutput, 1, 5, 2, 2), new TAddToken(Target1.GradientOutput, 4, 6, 2, 2), new TAddToken(Target1.GradientOutput, 6, 4, 2, 2));
                case TUIHatchStyle.ZigZag:
                    // The twelve entries are one six-step path repeated: each of the last six
                    // equals one of the first six with its second number raised by 4, for example
                    // (0,0,2,1) and (0,4,2,1).
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 2, 1), new TAddToken(Target1.GradientOutput, 2, 1, 1, 1), new TAddToken(Target1.GradientOutput, 3, 2, 1, 1), new TAddToken(Target1.GradientOutput, 4, 3, 2, 1), new TAddToken(Target1.GradientOutput, 6, 2, 1, 1), new TAddToken(Target1.GradientOutput, 7, 1, 1, 1), new TAddToken(Target1.GradientOutput, 0, 4, 2, 1), new TAddToken(Target1.GradientOutput, 2, 5, 1, 1), new TAddToken(Target1.GradientOutput, 3, 6, 1, 1), new TAddToken(Target1.GradientOutput, 4, 7, 2, 1), new TAddToken(Target1.GradientOutput, 6, 6, 1, 1), new TAddToken(Target1.GradientOutput, 7, 5, 1, 1));
                case TUIHatchStyle.Wave:
                    // Likewise two copies of a five-entry curve, the second with its second number
                    // raised by 4.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 4, 0, 2, 1), new TAddToken(Target1.GradientOutput, 0, 1, 1, 1), new TAddToken(Target1.GradientOutput, 3, 1, 1, 1), new TAddToken(Target1.GradientOutput, 6, 1, 1, 1), new TAddToken(Target1.GradientOutput, 1, 2, 2, 1), new TAddToken(Target1.GradientOutput, 4, 4, 2, 1), new TAddToken(Target1.GradientOutput, 0, 5, 1, 1), new TAddToken(Target1.GradientOutput, 3, 5, 1, 1), new TAddToken(Target1.GradientOutput, 6, 5, 1, 1), new TAddToken(Target1.GradientOutput, 1, 6, 2, 1));
                case TUIHatchStyle.DiagonalBrick:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1, -8, -8, 16, 16), new TAddToken(Target1.Weight, 1, 4, 4, 0, 8));
                case TUIHatchStyle.HorizontalBrick:
                    // Coordinates sit on .5 offsets. There are two full-width segments at 0.5 and
                    // 4.5, plus vertical pieces at x=4.5 (from 4.5 to 8) and x=.5 (from 0 to 4.5).
                    // The two vertical pieces therefore fall in different halves of the tile, 4
                    // apart horizontally.
                    return new FromString(8,
                        new TAddToken(Target1.Weight, 1, 0, .5, 8, .5), new TAddToken(Target1.Weight, 1, 0, 4.5, 8, 4.5), new TAddToken(Target1.Weight, 1, 4.5, 4.5, 4.5, 8), new TAddToken(Target1.Weight, 1, .5, 0, .5, 4.5));
                case TUIHatchStyle.Weave:
                    // The first four segments chain end to end, (0,6) to (2,8) to (8,2) to (6,0)
                    // and back to (0,6), closing a loop. The last three are shorter strokes, two
                    // of them starting outside the tile at -1.
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, 0, 6, 2, 8), new TAddToken(Target1.Weight, .5, 2, 8, 8, 2), new TAddToken(Target1.Weight, .5, 8, 2, 6, 0), new TAddToken(Target1.Weight, .5, 6, 0, 0, 6), new TAddToken(Target1.Weight, .5, -1, 1, 2.2, 4.1), new TAddToken(Target1.Weight, .5, 1, -1, 4.1, 2.2), new TAddToken(Target1.Weight, .5, 6, 4.1, 9, 7));
                case TUIHatchStyle.Plaid:
                    {
                        // 17 slots: one 4-by-4 block plus 4 rows of 4 single cells.
                        FromString Plaid = new FromString(8, new TAddToken[17]);

                        int k = 0;
                        Plaid.Content[k] = new TAddToken(Target1.GradientOutput, 0, 0, 4, 4);

                        k = 1;
                        for (int i = 4; i < 8; i++)
                        {
                            for (int j = 0; j < 4; j++)
                            {
                                // (i + 1) % 2 starts row 4 at column 1 and row 5 at column 0, so
                                // rows 4 to 7 alternate between 1, 3, 5, 7 and 0, 2, 4, 6.
                                Plaid.Content[k] = new TAddToken(Target1.GradientOutput, ((i + 1) % 2) + j * 2, i, 1, 1);
                                k++;
                            }
                        }
                        return Plaid;
                    }
                case TUIHatchStyle.Divot:
                    // Two three-cell groups, (0,0), (1,1), (0,2) and the mirrored (5,4), (4,5),
                    // (5,6), offset by 4 rows.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 1, 1, 1, 1), new TAddToken(Target1.GradientOutput, 0, 2, 1, 1), new TAddToken(Target1.GradientOutput, 5, 4, 1, 1), new TAddToken(Target1.GradientOutput, 4, 5, 1, 1), new TAddToken(Target1.GradientOutput, 5, 6, 1, 1));
                case TUIHatchStyle.DottedGrid:
                    // Seven cells: four along row 0 at columns 0, 2, 4, 6 and three down column 0
                    // at rows 2, 4, 6. The shared cell (0,0) is listed once.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 1, 1), new TAddToken(Target1.GradientOutput, 2, 0, 1, 1), new TAddToken(Target1.GradientOutput, 4, 0, 1, 1), new TAddToken(Target1.GradientOutput, 6, 0, 1, 1), new TAddToken(Target1.GradientOutput, 0, 2, 1, 1), new TAddToken(Target1.GradientOutput, 0, 4, 1, 1), new TAddToken(Target1.GradientOutput, 0, 6, 1, 1));
                case TUIHatchStyle.DottedDiamond:
                    // Ten short segments, each one unit across, placed every two units along the
                    // diagonals from (-.5,-.5) to (8.5,8.5) and from (-.5,8.5) to (8.5,-.5).
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, -.5, -.5, .5, .5), new TAddToken(Target1.Weight, .5, 1.5, 1.5, 2.5, 2.5), new TAddToken(Target1.Weight, .5, 3.5, 3.5, 4.5, 4.5), new TAddToken(Target1.Weight, .5, 5.5, 5.5, 6.5, 6.5), new TAddToken(Target1.Weight, .5, 7.5, 7.5, 8.5, 8.5), new TAddToken(Target1.Weight, .5, -.5, 8.5, .5, 7.5), new TAddToken(Target1.Weight, .5, 1.5, 6.5, 2.5, 5.5), new TAddToken(Target1.Weight, .5, 3.5, 4.5, 4.5, 3.5), new TAddToken(Target1.Weight, .5, 5.5, 2.5, 6.5, 1.5), new TAddToken(Target1.Weight, .5, 7.5, .5, 8.5, -.5));
                case TUIHatchStyle.Shingle:
                    // Nine cells and short runs; (0,5,1,3) is the only entry taller than one unit.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 7, 0, 1, 1), new TAddToken(Target1.GradientOutput, 5, 1, 2, 1), new TAddToken(Target1.GradientOutput, 3, 2, 2, 1), new TAddToken(Target1.GradientOutput, 2, 3, 1, 1), new TAddToken(Target1.GradientOutput, 1, 4, 1, 1), new TAddToken(Target1.GradientOutput, 0, 5, 1, 3), new TAddToken(Target1.GradientOutput, 5, 3, 1, 1), new TAddToken(Target1.GradientOutput, 6, 4, 1, 1), new TAddToken(Target1.GradientOutput, 7, 5, 1, 1));
                case TUIHatchStyle.Trellis:
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 2, 2), new TAddToken(Target1.GradientOutput, 2, 1, 2, 3), new TAddToken(Target1.GradientOutput, 0, 3, 2, 1));
                case TUIHatchStyle.Sphere:
                    // Eleven entries, none reaching past 8; (4,0,4,2) ends exactly at the edge.
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 1, 7, 3, 1), new TAddToken(Target1.GradientOutput, 5, 7, 3, 1), new TAddToken(Target1.GradientOutput, 0, 6, 1, 1), new TAddToken(Target1.GradientOutput, 3, 6, 2, 1), new TAddToken(Target1.GradientOutput, 0, 4, 5, 2), new TAddToken(Target1.GradientOutput, 1, 3, 3, 1), new TAddToken(Target1.GradientOutput, 5, 3, 3, 1), new TAddToken(Target1.GradientOutput, 0, 0, 1, 3), new TAddToken(Target1.GradientOutput, 4, 2, 1, 1), new TAddToken(Target1.GradientOutput, 7, 2, 1, 1), new TAddToken(Target1.GradientOutput, 4, 0, 4, 2));
                case TUIHatchStyle.SmallGrid:
                    // The LightHorizontal and LightVertical entries in one 4 tile. Both start at
                    // (0,0), so that cell is covered twice.
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 4, 1), new TAddToken(Target1.GradientOutput, 0, 0, 1, 4));
                case TUIHatchStyle.SmallCheckerBoard:
                    // Two diagonal blocks fill half the tile: 2-by-2 on a 4 tile here, and 4-by-4
                    // on an 8 tile for LargeCheckerBoard.
                    return new FromString(4,
                        new TAddToken(Target1.GradientOutput, 0, 0, 2, 2), new TAddToken(Target1.GradientOutput, 2, 2, 2, 2));
                case TUIHatchStyle.LargeCheckerBoard:
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 0, 0, 4, 4), new TAddToken(Target1.GradientOutput, 4, 4, 4, 4));
                case TUIHatchStyle.OutlinedDiamond:
                    return new FromString(8,
                        new TAddToken(Target1.Weight, .5, -8, -8, 16, 16), new TAddToken(Target1.Weight, .5, 16, -8, -8, 16));
                case TUIHatchStyle.SolidDiamond:
                    return new FromString(8,
                        new TAddToken(Target1.GradientOutput, 3, 0, 1, 1), new TAddToken(Target1.GradientOutput, 2, 1, 3, 1), new TAddToken(Target1.GradientOutput, 1, 2, 5, 1), new TAddToken(Target1.GradientOutput, 0, 3, 7, 1), new TAddToken(Target1.GradientOutput, 1, 4, 5, 1), new TAddToken(Target1.GradientOutput, 2, 5, 3, 1), new TAddToken(Target1.GradientOutput, 3, 6, 1, 1));
                default:
                    // Any style not listed gets an empty tile of size 4 with no entries.
                    return new FromString(4);
            }
        }
    }
}
