/*
 * Collects brush fills (linear and radial gradients, image patterns and hatch patterns) as
 * SVG-style element trees and gives each distinct fill a string id. Each entry point builds a
 * RefSym2 whose Primitive is the outer element (element type plus attributes) and whose ServerBusy
 * array holds the child elements, such as gradient stops or pattern shapes. It then hands the
 * RefSym2 to AddFill. AddFill looks the fill up in a dictionary, so fills that RefSym2 treats as
 * equal reuse one number, and new ones are appended to an ordered list. Ids are the prefix, then
 * "fill", then the number; the list can be read back by position through the indexer and counted
 * through LastRecord.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class BlobReadStream
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards, so ListTest can concatenate it
        /// without a check.
        /// </summary>
        private string IdPrefix;
        /// <summary>
        /// Maps each stored fill to its 1-based number. Deduplication depends on how RefSym2
        /// implements equality and hashing.
        /// </summary>
        private Dictionary<RefSym2, int> FillIndexes = new Dictionary<RefSym2, int>();
        /// <summary>
        /// Fills in the order they were first added. A fill with number k sits at position k - 1.
        /// </summary>
        private List<RefSym2> Fills = new List<RefSym2>();

        internal BlobReadStream(string prefix)
        {
            // A null prefix becomes the empty string, so the ids come out as plain "fill01",
            // "fill02" and so on.
            if (prefix != null)
            {
                IdPrefix = prefix;
            }
            else
            {
                IdPrefix = "";
            }
        }

        /// <summary>
        /// Equals the highest fill number issued so far, because numbers start at 1 and grow by one
        /// for each new fill.
        /// </summary>
        public int LastRecord
        {
            get { return Fills.Count; }
        }

        private string AddFill(RefSym2 fill)
        {
            int ret;
            // If the fill was seen before, its earlier number is reused, so the caller gets the
            // same id and no duplicate definition is stored.
            bool found = FillIndexes.TryGetValue(fill, out ret);
            if (found)
            {
                return ListTest(ret);
            }
            else
            {
                Fills.Add(fill);
                // The count is read after the Add, so the first fill gets number 1, not 0. For
                // example, adding to an empty list stores 1 and returns "fill01".
                FillIndexes[fill] = Fills.Count;
                return ListTest(Fills.Count);
            }
        }

        /// <summary>
        /// Builds one stop element per blend colour with offset, stop-color and stop-opacity
        /// attributes. Opacity is alpha / 255; for example, A = 128 gives about 0.502.
        /// </summary>
        private HomogenizeEx[] CreateGradientStops(TUIColorBlend colors, bool reversed)
        {
            HomogenizeEx[] filters = new HomogenizeEx[colors.Count];
            for (int i = 0; i < filters.Length; i++)
            {
                // When reversed, colour i goes to slot length - i - 1 with offset 1 - position.
                // For positions 0, 0.3 and 1, the slots receive offsets 0, 0.7 and 1, so the array
                // still ascends.
                int n = reversed ? filters.Length - i - 1 : i;
                filters[n] = new HomogenizeEx();
                filters[n].Rvtype = "stop";
                filters[n].PartitionKeys = new TSVGAttribute[3];
                double off;
                if (!reversed)
                {
                    TUIGradientStop s = colors[i];
                    off = s.Position;
                }
                else
                {
                    off = (1 - colors[i].Position);
                }

                filters[n].PartitionKeys[0] = new TSVGAttribute("offset", CsvQuotingMode.ReadParameters(off));
                filters[n].PartitionKeys[1] = new TSVGAttribute("stop-color", CsvQuotingMode.ScalePoint(colors[i].Color));
                filters[n].PartitionKeys[2] = new TSVGAttribute("stop-opacity", CsvQuotingMode.ReadParameters(colors[i].Color.A / 255.0));
            }

            return filters;
        }

        /// <summary>
        /// Compares against the identity matrix [1,0,0,1,0,0] using exact equality. The array must
        /// hold at least six elements.
        /// </summary>
        private bool IsTransformed(double[] matrix)
        {
            return matrix[0] != 1 || matrix[1] != 0 || matrix[2] != 0 || matrix[3] != 1 || matrix[4] != 0 || matrix[5] != 0;
        }

        /// <summary>
        /// Writes every element of the array separated by single spaces. For the identity matrix
        /// the result is "matrix(" + the six formatted numbers + ")".
        /// </summary>
        private string MatrixToString(double[] matrix)
        {
            StringBuilder sb = new StringBuilder("matrix(");
            for (int i = 0; i < matrix.Length; i++)
            {
                if (i > 0) { sb.Append(" "); }
                sb.Append(CsvQuotingMode.ReadParameters(matrix[i]));
            }
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Emits a linearGradient. Both endpoints share the rectangle's vertical midpoint; for
        /// example, Top 10 and Bottom 30 give y1 = y2 = 20, so colour changes only from Left to
        /// Right. The stops keep their original order.
        /// </summary>
        internal string SyncUpBase(TUILinearGradientBrush tLGBrush)
        {
            RefSym2 bk = new RefSym2();

            bk.Primitive = new HomogenizeEx();
            bk.Primitive.Rvtype = "linearGradient";

            // The coordinates are absolute, in user space, so the gradient spans the brush
            // rectangle. Only a matrix other than the identity [1,0,0,1,0,0] is written too.
            if (IsTransformed(tLGBrush.TransformElements))
            {
                // With a transform, the array needs one more slot than the identity branch;
                // gradientTransform takes slot 4 and gradientUnits moves to slot 5.
                bk.Primitive.PartitionKeys = new TSVGAttribute[6];
                var y = (tLGBrush.Rectangle.Top + tLGBrush.Rectangle.Bottom) / 2;
                bk.Primitive.PartitionKeys[0] = new TSVGAttribute("x1", CsvQuotingMode.ReadParameters(tLGBrush.Rectangle.Left));
                bk.Primitive.PartitionKeys[1] = new TSVGAttribute("y1", CsvQuotingMode.ReadParameters(y));
                bk.Primitive.PartitionKeys[2] = new TSVGAttribute("x2", CsvQuotingMode.ReadParameters(tLGBrush.Rectangle.Right));
                bk.Primitive.PartitionKeys[3] = new TSVGAttribute("y2", CsvQuotingMode.ReadParameters(y));
                bk.Primitive.PartitionKeys[4] = new TSVGAttribute("gradientTransform", MatrixToString(tLGBrush.TransformElements));
                bk.Primitive.PartitionKeys[5] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");

            }
            else
            {
                bk.Primitive.PartitionKeys = new TSVGAttribute[5];
                var y = (tLGBrush.Rectangle.Top + tLGBrush.Rectangle.Bottom) / 2;
                bk.Primitive.PartitionKeys[0] = new TSVGAttribute("x1", CsvQuotingMode.ReadParameters(tLGBrush.Rectangle.Left));
                bk.Primitive.PartitionKeys[1] = new TSVGAttribute("y1", CsvQuotingMode.ReadParameters(y));
                bk.Primitive.PartitionKeys[2] = new TSVGAttribute("x2", CsvQuotingMode.ReadParameters(tLGBrush.Rectangle.Right));
                bk.Primitive.PartitionKeys[3] = new TSVGAttribute("y2", CsvQuotingMode.ReadParameters(y));
                bk.Primitive.PartitionKeys[4] = new TSVGAttribute("gradientUnits", "userSpaceOnUse");
            }

            bk.ServerBusy = CreateGradientStops(tLGBrush.InterpolationColors, false);
            return AddFill(bk);
        }

        /// <summary>
        /// Emits a radialGradient whose stops come from CreateGradientStops with reversed set, so
        /// the colour at position 0 of the blend ends up at offset 1.
        /// </summary>
        internal string InsertUser(TUIPathGradientBrush tPGBrush)
        {
            RefSym2 bk = new RefSym2();

            bk.Primitive = new HomogenizeEx();
            bk.Primitive.Rvtype = "radialGradient";

            if (IsTransformed(tPGBrush.TransformElements))
            {
                bk.Primitive.PartitionKeys = new TSVGAttribute[0];
            }
            else
            {
                bk.Primitive.PartitionKeys = new TSVGAttribute[0];
            }

            bk.ServerBusy = CreateGradientStops(tPGBrush.InterpolationColors, true);
            return AddFill(bk);
        }

        /// <summary>
        /// Emits a pattern the size of the brush image, anchored at 0,0 in user space, with the
        /// image as its only child tile.
        /// </summary>
        internal string GetDimensions(TUITextureBrush tPatternBrush)
        {
            RefSym2 bk = new RefSym2();
            bk.Primitive = new HomogenizeEx();
            bk.Primitive.Rvtype = "pattern";

            if (IsTransformed(tPatternBrush.TransformElements))
            {
                // The transform goes in the last slot so that slots 0 to 4 can be filled the same
                // way in both branches below.
                bk.Primitive.PartitionKeys = new TSVGAttribute[6];
                bk.Primitive.PartitionKeys[5] = new TSVGAttribute("patternTransform", MatrixToString(tPatternBrush.TransformElements));
            }
            else
            {
                bk.Primitive.PartitionKeys = new TSVGAttribute[5];
            }

            bk.Primitive.PartitionKeys[0] = new TSVGAttribute("x", CsvQuotingMode.ReadParameters(0d));
            bk.Primitive.PartitionKeys[1] = new TSVGAttribute("y", CsvQuotingMode.ReadParameters(0d));
            bk.Primitive.PartitionKeys[2] = new TSVGAttribute("width", CsvQuotingMode.ReadParameters(tPatternBrush.Image.Width));
            bk.Primitive.PartitionKeys[3] = new TSVGAttribute("height", CsvQuotingMode.ReadParameters(tPatternBrush.Image.Height));
            bk.Primitive.PartitionKeys[4] = new TSVGAttribute("patternUnits", "userSpaceOnUse");
            bk.ServerBusy = new HomogenizeEx[1];
            bk.ServerBusy[0] = new HomogenizeEx();

            // OnLaunched returns the image reference used as the href. If it returns null, the
            // child element stays in ServerBusy without a type or attributes.
            string embImg = CsvQuotingMode.OnLaunched(tPatternBrush.Image, null, -1L, false);

            if (embImg != null)
            {
                bk.ServerBusy[0].Rvtype = "image";
                bk.ServerBusy[0].PartitionKeys = new TSVGAttribute[5];
                bk.ServerBusy[0].PartitionKeys[0] = new TSVGAttribute("x", CsvQuotingMode.ReadParameters(0d));
                bk.ServerBusy[0].PartitionKeys[1] = new TSVGAttribute("y", CsvQuotingMode.ReadParameters(0d));
                bk.ServerBusy[0].PartitionKeys[2] = new TSVGAttribute("width", CsvQuotingMode.ReadParameters(tPatternBrush.Image.Width));
                bk.ServerBusy[0].PartitionKeys[3] = new TSVGAttribute("height", CsvQuotingMode.ReadParameters(tPatternBrush.Image.Height));
                // The href attribute is given the XLink namespace URI, so it is written as an
                // xlink:href reference.
                bk.ServerBusy[0].PartitionKeys[4] = new TSVGAttribute("href", embImg, "http://www.w3.org/1999/xlink");
            }

            return AddFill(bk);
        }

        /// <summary>
        /// Emits a pattern whose shapes come from CreateHatchPattern. Slot 0 holds patternUnits,
        /// and slots 1 to 4 are filled from the first child.
        /// </summary>
        internal string TestString(TUIHatchBrush tHatchBrush)
        {
            RefSym2 bk = new RefSym2();
            bk.Primitive = new HomogenizeEx();
            bk.Primitive.Rvtype = "pattern";

            bk.ServerBusy = CreateHatchPattern(tHatchBrush.HatchStyle, tHatchBrush.ForegroundColor, tHatchBrush.BackgroundColor);

            bk.Primitive.PartitionKeys = new TSVGAttribute[5];
            bk.Primitive.PartitionKeys[0] = new TSVGAttribute("patternUnits", "userSpaceOnUse");
            // CreateHatchPattern always inserts the background rect at index 0, and its attributes
            // 0 to 3 are x, y, width and height (0, 0, s, s). Copying them makes the pattern tile
            // exactly s by s; for example, s = 4 gives a 4 by 4 tile.
            var svg = bk.ServerBusy[0];
            for (int i = 0; i < 4; i++)
            {
                bk.Primitive.PartitionKeys[1 + i] = svg.PartitionKeys[i];
            }

            return AddFill(bk);
        }

        private void AddRect(List<HomogenizeEx> svgs, TUIColor color, TUIRectangle vis)
        {
            HomogenizeEx svg = CreateRect(color, vis);
            svgs.Add(svg);
        }

        /// <summary>
        /// Static so that CreateHatchPattern can build the background rect directly without adding
        /// it to a list.
        /// </summary>
        private static HomogenizeEx CreateRect(TUIColor color, TUIRectangle location)
        {
            HomogenizeEx ret = new HomogenizeEx();
            ret.Rvtype = "rect";

            ret.PartitionKeys = new TSVGAttribute[6];
            ret.PartitionKeys[0] = new TSVGAttribute("x", CsvQuotingMode.ReadParameters(location.X));
            ret.PartitionKeys[1] = new TSVGAttribute("y", CsvQuotingMode.ReadParameters(location.Y));
            ret.PartitionKeys[2] = new TSVGAttribute("width", CsvQuotingMode.ReadParameters(location.Width));
            ret.PartitionKeys[3] = new TSVGAttribute("height", CsvQuotingMode.ReadParameters(location.Height));
            ret.PartitionKeys[4] = new TSVGAttribute("fill", CsvQuotingMode.ScalePoint(color));
            ret.PartitionKeys[5] = new TSVGAttribute("fill-opacity", CsvQuotingMode.ReadParameters(color.A / 255.0));

            return ret;
        }

        private void AddLine(List<HomogenizeEx> svgs, TUIColor color, int x1, int y1, int x2, int y2)
        {
            HomogenizeEx svg = CreateLine(color, x1, y1, x2, y2);
            svgs.Add(svg);
        }

        /// <summary>
        /// Lines always use a stroke width of 1.5 and take their stroke colour and opacity from the
        /// given colour.
        /// </summary>
        private static HomogenizeEx CreateLine(TUIColor color, int x1, int y1, int x2, int y2)
        {
            HomogenizeEx ret = new HomogenizeEx();
            ret.Rvtype = "line";

            ret.PartitionKeys = new TSVGAttribute[7];
            ret.PartitionKeys[0] = new TSVGAttribute("x1", CsvQuotingMode.ReadParameters(x1));
            ret.PartitionKeys[1] = new TSVGAttribute("y1", CsvQuotingMode.ReadParameters(y1));
            ret.PartitionKeys[2] = new TSVGAttribute("x2", CsvQuotingMode.ReadParameters(x2));
            ret.PartitionKeys[3] = new TSVGAttribute("y2", CsvQuotingMode.ReadParameters(y2));

            ret.PartitionKeys[4] = new TSVGAttribute("stroke-width", CsvQuotingMode.ReadParameters(1.5));
            ret.PartitionKeys[5] = new TSVGAttribute("stroke", CsvQuotingMode.ScalePoint(color));
            ret.PartitionKeys[6] = new TSVGAttribute("stroke-opacity", CsvQuotingMode.ReadParameters(color.A / 255.0));

            return ret;
        }

        /// <summary>
        /// Returns the hatch shapes with a background rect first. The variable s is the tile edge
        /// length the shapes are laid out for; it defaults to 2.
        /// </summary>
        private HomogenizeEx[] CreateHatchPattern(TUIHatchStyle hSt, TUIColor fgColor, TUIColor bgColor)
        {
            List<HomogenizeEx> ret = new List<HomogenizeEx>();
            int s = 2;
            switch (hSt)
            {
                case TUIHatchStyle.Percent50:
                    // The loop gives squares at (0, 0) and (0.5, 0.5), each 0.5 wide. Together
                    // with s = 1, this makes a checkerboard of half-unit cells.
                    for (int y = 0; y < 2; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(0.5f * (y % 2), y * 0.5f, 0.5, 0.5));
                    }
                    s = 1;
                    break;

                case TUIHatchStyle.Percent75:
                    for (int y = 0; y < 2; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(0.5, y, 1.5, 0.5));
                    }
                    for (int y = 0; y < 2; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(0, 0.5f + y, 1, 0.5));
                        AddRect(ret, fgColor, new TUIRectangle(1.5, 0.5f + y, 0.6f, 0.6f));
                    }
                    s = 2;
                    break;

                case TUIHatchStyle.Percent25:
                    // The loop gives 0.5 squares at (0, 0), (1, 0.5), (0, 1) and (1, 1.5), which
                    // staggers the dots across the 2 by 2 tile.
                    for (int y = 0; y < 4; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(y % 2, y * 0.5f, 0.5, 0.5));
                    }
                    s = 2;
                    break;

                case TUIHatchStyle.DarkHorizontal:
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 5, 2));
                    s = 4;
                    break;

                case TUIHatchStyle.DarkVertical:
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 2, 5));
                    s = 4;
                    break;

                case TUIHatchStyle.DarkUpwardDiagonal:
                    // These three lines have slope 1 and start 4 units apart horizontally, so the
                    // copies join across the edges of the 4-unit tile. The shapes extend past the
                    // tile and rely on the pattern clipping them.
                    AddLine(ret, fgColor, -4, -4, 8, 8);
                    AddLine(ret, fgColor, -8, -4, 4, 8);
                    AddLine(ret, fgColor, 0, -4, 12, 8);
                    s = 4;
                    break;

                case TUIHatchStyle.DarkDownwardDiagonal:
                    AddLine(ret, fgColor, -8, 8, 4, -4);
                    AddLine(ret, fgColor, -4, 8, 8, -4);
                    AddLine(ret, fgColor, 0, 8, 12, -4);
                    s = 4;
                    break;

                case TUIHatchStyle.SmallCheckerBoard:
                    for (int y = 0; y < 2; y++)
                    {
                        // The loop gives 2 by 2 squares at (0, 0) and (2, 2), which fill opposite
                        // quarters of the 4 by 4 tile.
                        AddRect(ret, fgColor, new TUIRectangle(2 * (y % 2), y * 2, 2, 2));
                    }
                    s = 4;
                    break;

                case TUIHatchStyle.Percent70:
                    for (int y = 0; y < 2; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(0.5, y, 1.5, 0.5));
                    }
                    for (int y = 0; y < 2; y++)
                    {
                        AddRect(ret, fgColor, new TUIRectangle(0, 0.5f + y, 1, 0.5));
                        AddRect(ret, fgColor, new TUIRectangle(1.5, 0.5f + y, 0.6f, 0.6f));
                    }
                    s = 2;
                    break;

                case TUIHatchStyle.LightHorizontal:
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 5, 1));
                    s = 4;
                    break;

                case TUIHatchStyle.LightVertical:
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 1, 5));
                    s = 4;
                    break;

                case TUIHatchStyle.LightUpwardDiagonal:
                    AddLine(ret, fgColor, -4, -4, 8, 8);
                    AddLine(ret, fgColor, -8, -4, 4, 8);
                    AddLine(ret, fgColor, 0, -4, 12, 8);
                    s = 4;
                    break;

                case TUIHatchStyle.LightDownwardDiagonal:
                    AddLine(ret, fgColor, -8, 8, 4, -4);
                    AddLine(ret, fgColor, -4, 8, 8, -4);
                    AddLine(ret, fgColor, 0, 8, 12, -4);
                    s = 4;
                    break;

                case TUIHatchStyle.SmallGrid:
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 5, 1));
                    AddRect(ret, fgColor, new TUIRectangle(0, 0, 1, 5));
                    s = 4;
                    break;

                case TUIHatchStyle.Percent60:
                    // The same three slope-1 lines as the diagonal cases, plus one crossing line
                    // of slope -1.
                    AddLine(ret, fgColor, -4, -4, 8, 8);
                    AddLine(ret, fgColor, -8, -4, 4, 8);
                    AddLine(ret, fgColor, 0, -4, 12, 8);
                    AddLine(ret, fgColor, -4, 8, 8, -4);
                    s = 4;
                    break;

                case TUIHatchStyle.Percent10:
                    for (int y = 0; y < 2; y++)
                    {
                        // The loop gives two 0.5 squares at (0, 0) and (1, 1) in a 2 by 2 tile.
                        AddRect(ret, fgColor, new TUIRectangle(y % 2, y, 0.5, 0.5));
                    }
                    s = 2;
                    break;

                case TUIHatchStyle.Percent05:
                    for (int y = 0; y < 4; y++)
                    {
                        // The loop gives 0.5 squares at (0, 0), (2, 1), (0, 2) and (2, 3) in a 4
                        // by 4 tile.
                        AddRect(ret, fgColor, new TUIRectangle((y % 2) * 2, y, 0.5, 0.5));
                    }
                    s = 4;
                    break;

                case TUIHatchStyle.Percent20:
                case TUIHatchStyle.Percent30:
                case TUIHatchStyle.Percent40:
                case TUIHatchStyle.Percent80:
                case TUIHatchStyle.Percent90:
                case TUIHatchStyle.WideDownwardDiagonal:
                case TUIHatchStyle.WideUpwardDiagonal:
                case TUIHatchStyle.NarrowVertical:
                case TUIHatchStyle.NarrowHorizontal:
                default:
                    //Not implemented.
                    break;
            }

            //Add Background
            ret.Insert(0, CreateRect(bgColor, new TUIRectangle(0, 0, s, s)));

            // For the styles that fall through to default, the array holds only the s = 2
            // background rect, so the fill shows the background colour alone.
            return ret.ToArray();
        }

        internal string ListTest(int r)
        {
            // The number is formatted with at least two digits: 1 becomes "fill01" and 123 becomes
            // "fill123", each preceded by IdPrefix.
            return IdPrefix + "fill" + r.ToString("00");
        }
        /// <summary>
        /// Takes a zero-based position into the fill list, so the fill named by number k is read
        /// with this[k - 1].
        /// </summary>
        public RefSym2 this[int i]
        {
            get
            {
                return Fills[i]; 
            }
        }
    }
}
