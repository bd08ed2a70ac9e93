/*
 * Builds fill definitions for gradient, texture and hatch brushes as small element trees with
 * attribute lists, using SVG element and attribute names such as linearGradient, stop, pattern and
 * userSpaceOnUse, and returns an id string for each. Each public builder creates a HostExpr whose
 * DependsOn is the outer element and whose HasNull holds its child elements, then passes it to
 * AddFill. AddFill reuses the id of an equal fill already stored, or appends the new one. Ids are
 * the constructor's prefix plus "fill" plus a 1-based number, and the stored fills can be read
 * back through the indexer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{
    internal class QueryArguments
    {
        /// <summary>
        /// Prepended to every id built by OpenFile; never null, because the constructor turns null
        /// into "".
        /// </summary>
        string FillPrefix;
        /// <summary>
        /// Maps each stored fill to its 1-based id so that a repeated equal fill gets the same id
        /// instead of a second entry.
        /// </summary>
        Dictionary<HostExpr, int> FillIndex = new Dictionary<HostExpr, int>();
        /// <summary>
        /// Stored fills in insertion order; the fill with id n sits at index n - 1.
        /// </summary>
        List<HostExpr> Fills = new List<HostExpr>();
        
        internal QueryArguments(string prefix)
        {
            // A null prefix is stored as "" so OpenFile can concatenate without a null check.
            if (prefix == null) FillPrefix = ""; else FillPrefix = prefix;
        }

        /// <summary>
        /// Returns the number of distinct fills stored so far, which is also the highest id handed
        /// out.
        /// </summary>
        public int DebugModule
        {
            get
            {
                return Fills.Count;
            }
        }
        /// <summary>
        /// Looks the fill up in FillIndex first. On a hit it returns the existing id and the list
        /// is left unchanged; on a miss it appends the fill and records its new id.
        /// </summary>
        private string AddFill(HostExpr fill)
        {
            int id;
            if (FillIndex.TryGetValue(fill, out id))
                return OpenFile(id);

            Fills.Add(fill);
            // The id is the count after Add, so the first fill is 1, the second 2, and so on.
            FillIndex[fill] = Fills.Count;
            return OpenFile(Fills.Count);
        }

        /// <summary>
        /// Turns each blend entry into a "stop" element with three attributes: position, color and
        /// an opacity from the alpha channel. With reverse set, entry i is written to slot Count -
        /// 1 - i and its position is mirrored.
        /// </summary>
        private DebugLogger[] GetStops(FlexCel.Core.TUIColorBlend blend, bool reverse)
        {
            DebugLogger[] ret = new DebugLogger[blend.Count];

            for (int i = 0; i < ret.Length; i++)
            {
                int index = reverse ? ret.Length - i - 1 : i;

                ret[index] = new DebugLogger();
                ret[index].ErrorCount = "stop";
                ret[index].OrderingRole = new General[3];
                // Reversed example: positions 0, 0.3 and 1 land in slots 2, 1 and 0 as 0, 0.7 and
                // 1, so the output positions still rise from slot 0 upward.
                double pos = reverse ? 1 - blend[i].Position : blend[i].Position;
                ret[index].OrderingRole[0] = new General(ValueParser.Tokens, pos);
                ret[index].OrderingRole[1] = new General(ValueParser.GenderLabel, blend[i].Color);
                // Alpha 255 gives 1.0 and alpha 128 gives about 0.502; the division by 255.0 keeps
                // it floating point.
                ret[index].OrderingRole[2] = new General(ValueParser.DefaultSchema, blend[i].Color.A / 255.0);
            }
            return ret;
        }
        
        /// <summary>
        /// Compares the six values against the affine identity 1, 0, 0, 1, 0, 0; any difference
        /// counts as a transform. The array needs at least six elements.
        /// </summary>
        private bool IsNotIdentity(double[] matrix)
        {
            return matrix[0] != 1 || matrix[1] != 0 || matrix[2] != 0 || matrix[3] != 1 || matrix[4] != 0 || matrix[5] != 0;
        }

        /// <summary>
        /// Writes "matrix(" followed by every element formatted by NoiseData.ToHexString, separated
        /// by single spaces, then ")".
        /// </summary>
        private string GetMatrix(double[] matrix)
        {
            StringBuilder sb = new StringBuilder("matrix(");
            for (int i = 0; i < matrix.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(NoiseData.ToHexString(matrix[i]));
            }
            sb.Append(")");
            return sb.ToString();
        }
    
        #region public
        /// <summary>
        /// Builds a linearGradient whose end points are the left and right edges of the brush
        /// rectangle at its vertical middle, with stops in their given order. A transform matrix
        /// attribute is added only when IsNotIdentity is true, so the array holds six attributes
        /// with a transform and five without.
        /// </summary>
        internal string UsesFormatter(FlexCel.Core.TUILinearGradientBrush brush)
        {
            HostExpr thefill = new HostExpr();
            thefill.DependsOn = new DebugLogger();
            thefill.DependsOn.ErrorCount = "linearGradient";
            // The gradient gets explicit user-space end points, plus the matrix when there is a
            // transform.
            if (IsNotIdentity(brush.TransformElements))
            {
                thefill.DependsOn.OrderingRole = new General[6];
                // Example: Top 10 and Bottom 30 give YPos 20, so the gradient runs from (Left, 20)
                // to (Right, 20).
                double YPos = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
                thefill.DependsOn.OrderingRole[0] = new General(ValueParser.OrderHelper, brush.Rectangle.Left);
                thefill.DependsOn.OrderingRole[1] = new General(ValueParser.TypeIdentity, YPos);
                thefill.DependsOn.OrderingRole[2] = new General(ValueParser.CompilePathVar, brush.Rectangle.Right);
                thefill.DependsOn.OrderingRole[3] = new General(ValueParser.GroupLocked, YPos);
                thefill.DependsOn.OrderingRole[4] = new General(ValueParser.Label4, GetMatrix(brush.TransformElements));
                thefill.DependsOn.OrderingRole[5] = new General(ValueParser.TimeDefault, "userSpaceOnUse");
            }
            else
            {
                thefill.DependsOn.OrderingRole = new General[5];
                double YPos = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
                thefill.DependsOn.OrderingRole[0] = new General(ValueParser.OrderHelper, brush.Rectangle.Left);
                thefill.DependsOn.OrderingRole[1] = new General(ValueParser.TypeIdentity, YPos);
                thefill.DependsOn.OrderingRole[2] = new General(ValueParser.CompilePathVar, brush.Rectangle.Right);
                thefill.DependsOn.OrderingRole[3] = new General(ValueParser.GroupLocked, YPos);
                thefill.DependsOn.OrderingRole[4] = new General(ValueParser.TimeDefault, "userSpaceOnUse");
            }

            // Stops are written unreversed, so positions and order match the brush's
            // InterpolationColors.
            thefill.HasNull = GetStops(brush.InterpolationColors, false);

            return AddFill(thefill);
        }

        /// <summary>
        /// Builds a radialGradient with an empty attribute list whatever the transform, holding
        /// only the stops.
        /// </summary>
        internal string IsDeleteLeft(FlexCel.Core.TUIPathGradientBrush brush)
        {
            HostExpr thefill = new HostExpr();
            thefill.DependsOn = new DebugLogger();
            thefill.DependsOn.ErrorCount = "radialGradient";
            if (IsNotIdentity(brush.TransformElements))
            {
                thefill.DependsOn.OrderingRole = new General[0];
            }
            else
            {
                thefill.DependsOn.OrderingRole = new General[0];
            }

            // Stops go through GetStops with reverse set, so both their order and their positions
            // are mirrored (position p becomes 1 - p).
            thefill.HasNull = GetStops(brush.InterpolationColors, true);

            return AddFill(thefill);

        }
       
        /// <summary>
        /// Builds a pattern whose tile starts at 0, 0 and is the image's width by height. One child
        /// is drawn per tile, and a matrix attribute is added when the brush has a transform.
        /// </summary>
        internal string RemoveFor(FlexCel.Core.TUITextureBrush brush)
        {
            HostExpr thefill = new HostExpr();
            thefill.DependsOn = new DebugLogger();
            thefill.DependsOn.ErrorCount = "pattern";
            if (IsNotIdentity(brush.TransformElements))
            {
                thefill.DependsOn.OrderingRole = new General[6];
                // Slot 5 can be set before slots 0 to 4 because the whole array is already
                // allocated; those are filled below for both branches.
                thefill.DependsOn.OrderingRole[5] = new General(ValueParser.CastPattern, GetMatrix(brush.TransformElements));
            }
            else
            {
                thefill.DependsOn.OrderingRole = new General[5];
            }
            thefill.DependsOn.OrderingRole[0] = new General(ValueParser.ConfigMember, 0);
            thefill.DependsOn.OrderingRole[1] = new General(ValueParser.TagNoWrap, 0);
            thefill.DependsOn.OrderingRole[2] = new General(ValueParser.VisualBuffer, brush.Image.Width);
            thefill.DependsOn.OrderingRole[3] = new General(ValueParser.ErrorException, brush.Image.Height);
            thefill.DependsOn.OrderingRole[4] = new General(ValueParser.MapSize, "userSpaceOnUse");

            // The single child is always created, but it only gets a name and attributes when the
            // image yields a non-null href.
            thefill.HasNull = new DebugLogger[1];
            thefill.HasNull[0] = new DebugLogger();

            // When SelectTrigger returns null, the child stays an empty DebugLogger with no name
            // or attributes, while the pattern is still stored and given an id.
            string href = NoiseData.SelectTrigger(brush.Image, null, -1, false);
            if (href != null)
            {
                thefill.HasNull[0].ErrorCount = "image";
                thefill.HasNull[0].OrderingRole = new General[5];
                thefill.HasNull[0].OrderingRole[0] = new General(ValueParser.ConfigMember, 0);
                thefill.HasNull[0].OrderingRole[1] = new General(ValueParser.TagNoWrap, 0);
                thefill.HasNull[0].OrderingRole[2] = new General(ValueParser.VisualBuffer, brush.Image.Width);
                thefill.HasNull[0].OrderingRole[3] = new General(ValueParser.ErrorException, brush.Image.Height);
                thefill.HasNull[0].OrderingRole[4] = new General(ValueParser.Prepare3, href);
            }

            return AddFill(thefill);
        }

        /// <summary>
        /// Builds a pattern from the hatch shapes. Its tile size is copied from the background
        /// rectangle that GetHatchPattern always puts first.
        /// </summary>
        internal string TestParam(FlexCel.Core.TUIHatchBrush brush)
        {
            HostExpr thefill = new HostExpr();
            thefill.DependsOn = new DebugLogger();
            thefill.DependsOn.ErrorCount = "pattern";
            thefill.HasNull = GetHatchPattern(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);
            thefill.DependsOn.OrderingRole = new General[5];
            thefill.DependsOn.OrderingRole[0] = new General(ValueParser.MapSize, "userSpaceOnUse");
            // The first shape is the background rect at 0, 0 with size Width by Width. Its first
            // four attributes (x, y, width, height) become pattern attributes 1 to 4, after the
            // units attribute in slot 0.
            DebugLogger First = thefill.HasNull[0];
            for (int i = 0; i < 4; i++)
            {
                thefill.DependsOn.OrderingRole[i + 1] = First.OrderingRole[i];
            }

            return AddFill(thefill);
        }

       
        #endregion

        #region Hatch Styles

        void AddRect(List<DebugLogger> shapes, FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle rect)
        {
            DebugLogger cc = CreateRect(color, rect);
            shapes.Add(cc);
        }

        /// <summary>
        /// Builds a "rect" element with the rectangle's position and size, a fill color and an
        /// opacity of alpha / 255.0. AddRect appends its result to the shape list.
        /// </summary>
        static DebugLogger CreateRect(FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle rect)
        {
            DebugLogger cc = new DebugLogger();
            cc.ErrorCount = "rect";
            cc.OrderingRole = new General[6];
            cc.OrderingRole[0] = new General(ValueParser.ConfigMember, rect.X);
            cc.OrderingRole[1] = new General(ValueParser.TagNoWrap, rect.Y);
            cc.OrderingRole[2] = new General(ValueParser.VisualBuffer, rect.Width);
            cc.OrderingRole[3] = new General(ValueParser.ErrorException, rect.Height);
            cc.OrderingRole[4] = new General(ValueParser.SparseFile, color);			
            cc.OrderingRole[5] = new General(ValueParser.PInvokeMethod, color.A / 255.0);
            return cc;
        }

        void AddLine(List<DebugLogger> shapes, FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
        {
            DebugLogger cc = CreateLine(color, x1, y1, x2, y2);
            shapes.Add(cc);
        }

        /// <summary>
        /// Builds a "line" element from integer end points widened to double, with a fixed value of
        /// 1.5 in slot 4 and the color plus alpha / 255.0 opacity. AddLine appends its result.
        /// </summary>
        static DebugLogger CreateLine(FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
        {
            DebugLogger cc = new DebugLogger();
            cc.ErrorCount = "line";
            cc.OrderingRole = new General[7];
            cc.OrderingRole[0] = new General(ValueParser.OrderHelper, (double)x1);
            cc.OrderingRole[1] = new General(ValueParser.TypeIdentity, (double)y1);
            cc.OrderingRole[2] = new General(ValueParser.CompilePathVar, (double)x2);
            cc.OrderingRole[3] = new General(ValueParser.GroupLocked, (double)y2);
            cc.OrderingRole[4] = new General(ValueParser.ReadBytes, 1.5);
            cc.OrderingRole[5] = new General(ValueParser.RetryPolicies, color);			
            cc.OrderingRole[6] = new General(ValueParser.HTBOTTOM, color.A / 255.0);
            return cc;
        }

        /// <summary>
        /// Produces the shapes for one hatch tile measuring Width by Width units. The background
        /// rect comes first, followed by foreground shapes that depend on the style.
        /// </summary>
        private DebugLogger[] GetHatchPattern(FlexCel.Core.TUIHatchStyle style, FlexCel.Core.TUIColor foreColor, FlexCel.Core.TUIColor backColor)
        {
            List<DebugLogger> shapes = new List<DebugLogger>();
            // Styles that set no width of their own, including the unsupported ones, keep a 2 by 2
            // tile.
            int Width = 2;

            switch (style)
            {
                case FlexCel.Core.TUIHatchStyle.Percent50:
                    Width = 1;
                    // Gives rects (0, 0) and (0.5, 0.5), each 0.5 square, in a 1 by 1 tile, which
                    // makes a half-unit checker.
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle((i % 2) * 0.5f, i * 0.5f, 0.5f, 0.5f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent75:
                    Width = 2;
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0.5, i, 1.5, 0.5));
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5));
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent25:
                    Width = 2;
                    // i from 0 to 3 gives 0.5 squares at (0, 0), (1, 0.5), (0, 1) and (1, 1.5)
                    // inside the 2 by 2 tile.
                    for (int i = 0; i < 4; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(i % 2, i * 0.5f, 0.5f, 0.5f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.DarkHorizontal:
                    Width = 4;
                    // The bar is 5 wide in a 4-wide tile, so it spans the full tile width; the
                    // vertical and light variants use the same overhang.
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 2));
                    break;
                case FlexCel.Core.TUIHatchStyle.DarkVertical:
                    Width = 4;
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 2, 5));
                    break;
                case FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal:
                    Width = 4;
                    // Each line spans 12 units against a 4-unit tile and starts outside it. The
                    // three copies are shifted 4 units apart, so the stripe meets itself across
                    // tile edges.
                    AddLine(shapes, foreColor, -4, -4, 8, 8);
                    AddLine(shapes, foreColor, -8, -4, 4, 8);
                    AddLine(shapes, foreColor, 0, -4, 12, 8);
                    break;
                case FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal:
                    Width = 4;
                    AddLine(shapes, foreColor, -8, 8, 4, -4);
                    AddLine(shapes, foreColor, -4, 8, 8, -4);
                    AddLine(shapes, foreColor, 0, 8, 12, -4);
                    break;
                case FlexCel.Core.TUIHatchStyle.SmallCheckerBoard:
                    Width = 4;
                    // Squares at (0, 0) and (2, 2), each 2 by 2, fill opposite quarters of the 4
                    // by 4 tile.
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(2 * (i % 2), i * 2, 2, 2));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent70:
                    Width = 2;
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0.5, i, 1.5, 0.5));
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5));
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(1.5, i + 0.5f, 0.6f, 0.6f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.LightHorizontal:
                    Width = 4;
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
                    break;
                case FlexCel.Core.TUIHatchStyle.LightVertical:
                    Width = 4;
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
                    break;
                case FlexCel.Core.TUIHatchStyle.LightUpwardDiagonal:
                    Width = 4;
                    AddLine(shapes, foreColor, -4, -4, 8, 8);
                    AddLine(shapes, foreColor, -8, -4, 4, 8);
                    AddLine(shapes, foreColor, 0, -4, 12, 8);
                    break;
                case FlexCel.Core.TUIHatchStyle.LightDownwardDiagonal:
                    Width = 4;
                    AddLine(shapes, foreColor, -8, 8, 4, -4);
                    AddLine(shapes, foreColor, -4, 8, 8, -4);
                    AddLine(shapes, foreColor, 0, 8, 12, -4);
                    break;
                case FlexCel.Core.TUIHatchStyle.SmallGrid:
                    Width = 4;
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
                    AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent60:
                    Width = 4;
                    // Three upward lines as in the diagonal styles plus one downward line give a
                    // crossed diagonal.
                    AddLine(shapes, foreColor, -4, -4, 8, 8);
                    AddLine(shapes, foreColor, -8, -4, 4, 8);
                    AddLine(shapes, foreColor, 0, -4, 12, 8);
                    AddLine(shapes, foreColor, -4, 8, 8, -4);
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent10:
                    Width = 2;
                    for (int i = 0; i < 2; i++)
                    {
                        // Places 0.5 squares at (0, 0) and (1, 1) in the 2 by 2 tile.
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle(i % 2, i, 0.5f, 0.5f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent05:
                    Width = 4;
                    for (int i = 0; i < 4; i++)
                    {
                        // i from 0 to 3 gives 0.5 squares at (0, 0), (2, 1), (0, 2) and (2, 3) in
                        // the 4 by 4 tile.
                        AddRect(shapes, foreColor, new FlexCel.Core.TUIRectangle((i % 2) * 2, i, 0.5f, 0.5f));
                    }
                    break;
                case FlexCel.Core.TUIHatchStyle.Percent20:
                case FlexCel.Core.TUIHatchStyle.Percent30:
                case FlexCel.Core.TUIHatchStyle.Percent40:
                case FlexCel.Core.TUIHatchStyle.Percent80:
                case FlexCel.Core.TUIHatchStyle.Percent90:
                case FlexCel.Core.TUIHatchStyle.WideDownwardDiagonal:
                case FlexCel.Core.TUIHatchStyle.WideUpwardDiagonal:
                case FlexCel.Core.TUIHatchStyle.NarrowVertical:
                case FlexCel.Core.TUIHatchStyle.NarrowHorizontal:
                    // These styles, and any value not listed, add no foreground shapes, so the
                    // result is just the background rect of a 2 by 2 tile.
                    break; //no support.
            }
            // The background is inserted at index 0 after the switch so it precedes the foreground
            // shapes and always exists. TestParam relies on it being first.
            shapes.Insert(0, CreateRect(backColor, new FlexCel.Core.TUIRectangle(0, 0, Width, Width)));
            return shapes.ToArray();
        }
        #endregion
        /// <summary>
        /// Formats the id with at least two digits: prefix "p" and id 1 give "pfill01", id 12 gives
        /// "pfill12", and 123 stays "pfill123".
        /// </summary>
        internal string OpenFile(int id)
        {
            return FillPrefix + "fill" + id.ToString("00");
        }

        /// <summary>
        /// Zero-based, so the fill whose id ends in n is this[n - 1]; an index outside the list
        /// throws as List indexing does.
        /// </summary>
        public HostExpr this[int index]
        {
            get
            {
                return Fills[index];
            }
        }
    }
}
