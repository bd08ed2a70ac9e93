/*
 * Turns brushes into SVG paint-server definitions (linearGradient, radialGradient and pattern
 * elements), reuses identical ones and gives each one an id. Each brush-specific builder describes
 * the definition as a GacEntry: an outer SimpleName holding the element name and its attribute
 * list, plus an array of child elements such as gradient stops or hatch shapes. AddFill then looks
 * the entry up by structural equality. A repeat gets back its existing id; a new entry is appended
 * to Fills and numbered from 1. Callers read the stored definitions back through CloseOutput and
 * the zero-based indexer, so id "fill01" is this[0].
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region ProcessEntry32
    /// <summary>
    /// Helper class to manipulate css data.
    /// </summary>
    internal class ProcessEntry32
    {
        #region Private Members
        /// <summary>
        /// Text put before every generated id; stored as an empty string when the constructor gets
        /// null.
        /// </summary>
        private readonly string IdPrefix;
        /// <summary>
        /// Maps each definition to its 1-based number. It relies on the value-based Equals and
        /// GetHashCode of GacEntry, SimpleName and ASomethingDoer, so two brushes with the same
        /// attributes and children share one id.
        /// </summary>
        private readonly Dictionary<GacEntry, int> FillIndex = new Dictionary<GacEntry, int>();
        /// <summary>
        /// Definitions in the order they were first added; position i holds the definition numbered
        /// i + 1.
        /// </summary>
        private readonly List<GacEntry> Fills = new List<GacEntry>();
        #endregion


        #region Constructors
        internal ProcessEntry32(string aPrefix)
        {
            if (aPrefix == null)
                this.IdPrefix = String.Empty;
            else
                this.IdPrefix = aPrefix;
      
        }
        #endregion

        #region Properties
        public int CloseOutput
        {
            get { return Fills.Count; }
        }

        #endregion

        #region AddFill
        private string AddFill(GacEntry Fill)
        {
            int index;
            // A repeated definition adds nothing and returns the id it was first given.
            if (FillIndex.TryGetValue(Fill, out index))
                return ValueTypes(index);

            Fills.Add(Fill);
            // The number is taken after Add, so the first definition is 1, not 0.
            FillIndex[Fill] = Fills.Count;
            return ValueTypes(Fills.Count);

        }
        #endregion

        #region CreateStops
        private SimpleName[] CreateStops(TUIColorBlend Blend, bool Reverse)
        {
            // Builds one "stop" child per blend entry, each with offset, stop-color and
            // stop-opacity. An empty blend gives an empty array.
            var Ret = new SimpleName[Blend.Count];
            for (int i = 0; i < Ret.Length; i++)
            {
                // With Reverse set, entries are written back to front and each position p becomes
                // offset 1 - p. So offsets still rise along the array: positions 0, 0.3, 1 become
                // offsets 0, 0.7, 1 at indexes 0, 1, 2.
                int k = Reverse ? Ret.Length - i - 1 : i;
                Ret[k] = new SimpleName();
                Ret[k].ExternAliases = "stop";
                Ret[k].StepSize = new ASomethingDoer[3];
                var Offset = Reverse ? 1 - Blend[i].Position : Blend[i].Position;
                Ret[k].StepSize[0] = new ASomethingDoer(BraceStyle.IsJson, Offset);
                Ret[k].StepSize[1] = new ASomethingDoer(BraceStyle.ApiLogger, Blend[i].Color);
                // Alpha is sent separately as a 0 to 1 opacity; alpha 128 gives about 0.502.
                Ret[k].StepSize[2] = new ASomethingDoer(BraceStyle.ConstKey, Blend[i].Color.A / 255d);
            }

            return Ret;
        }
        #endregion

        #region HasTransform
        private bool HasTransform(double[] Matrix)
        {
            // Exact comparison with the identity matrix [1, 0, 0, 1, 0, 0]. Any other value in the
            // first six elements counts as a transform.
            return Matrix[0] != 1 || Matrix[1] != 0 || Matrix[2] != 0 ||
                   Matrix[3] != 1 || Matrix[4] != 0 || Matrix[5] != 0;
        }
        #endregion

        #region TransformToString
        private string TransformToString(double[] Matrix)
        {
            // Produces "matrix(a b c ...)", one space-separated value per element, each formatted
            // by GroupByInfo.TestDivRem.
            System.Text.StringBuilder SB = new System.Text.StringBuilder("matrix(");
            for (int i = 0; i < Matrix.Length; i++)
            {
                if (i > 0) SB.Append(" ");
                SB.Append(GroupByInfo.TestDivRem(Matrix[i]));
            }

            SB.Append(")");
            return SB.ToString();
        }

        #endregion

        #region AllChars1
        /// <summary>
        /// Adds a linear gradient and returns its id. The transform is emitted only when the brush
        /// has one.
        /// </summary>
        internal string AllChars1(TUILinearGradientBrush Brush)
        {
            // The gradient vector runs horizontally from the rectangle's left edge to its right
            // edge at its vertical middle. For Top 10 and Bottom 30, both y1 and y2 are 20.
            // Coordinates are in user space.
            GacEntry ToAdd = new GacEntry();
            ToAdd.External = new SimpleName();
            ToAdd.External.ExternAliases = "linearGradient";
            if (HasTransform(Brush.TransformElements))
            {
                ToAdd.External.StepSize = new ASomethingDoer[6];
                var yvalue = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2d;

                ToAdd.External.StepSize[0] = new ASomethingDoer(BraceStyle.ScriptPipeline, Brush.Rectangle.Left);
                ToAdd.External.StepSize[1] = new ASomethingDoer(BraceStyle.References, yvalue);
                ToAdd.External.StepSize[2] = new ASomethingDoer(BraceStyle.UseCookies, Brush.Rectangle.Right);
                ToAdd.External.StepSize[3] = new ASomethingDoer(BraceStyle.Amazon, yvalue);
                // gradientTransform is only present when the matrix differs from identity, so the
                // attribute array has 6 entries instead of 5.
                ToAdd.External.StepSize[4] = new ASomethingDoer(BraceStyle.UriRouter, TransformToString(Brush.TransformElements));
                ToAdd.External.StepSize[5] = new ASomethingDoer(BraceStyle.Subtraction, "userSpaceOnUse");
            }
            else
            {
                ToAdd.External.StepSize = new ASomethingDoer[5];
                var yvalue = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2d;
                ToAdd.External.StepSize[0] = new ASomethingDoer(BraceStyle.ScriptPipeline, Brush.Rectangle.Left);
                ToAdd.External.StepSize[1] = new ASomethingDoer(BraceStyle.References, yvalue);
                ToAdd.External.StepSize[2] = new ASomethingDoer(BraceStyle.UseCookies, Brush.Rectangle.Right);
                ToAdd.External.StepSize[3] = new ASomethingDoer(BraceStyle.Amazon, yvalue);
                ToAdd.External.StepSize[4] = new ASomethingDoer(BraceStyle.Subtraction, "userSpaceOnUse");
            }

            // Stops keep the blend's order here; compare DoDisable, which reverses them.
            ToAdd.TargetRole = CreateStops(Brush.InterpolationColors, false);

            return AddFill(ToAdd);
        }
        #endregion

        #region DoDisable

        internal string DoDisable(TUIPathGradientBrush Brush)
        {
            GacEntry ToAdd = new GacEntry();
            ToAdd.External = new SimpleName();
            ToAdd.External.ExternAliases = "radialGradient";
            // The transform, when present, takes the last slot (4). Slots 0 to 3 are filled below
            // in both cases.
            if (HasTransform(Brush.TransformElements))
            {
                ToAdd.External.StepSize = new ASomethingDoer[5];
                ToAdd.External.StepSize[4] = new ASomethingDoer(BraceStyle.UriRouter, TransformToString(Brush.TransformElements));
            }
            else
                ToAdd.External.StepSize = new ASomethingDoer[4];
            ToAdd.External.StepSize[0] = new ASomethingDoer(BraceStyle.Subtraction, "userSpaceOnUse");
            ToAdd.External.StepSize[1] = new ASomethingDoer(BraceStyle.FixedYear, Brush.CenterPoint.X);
            ToAdd.External.StepSize[2] = new ASomethingDoer(BraceStyle.Labels, Brush.CenterPoint.Y);
            // The radius reaches the rectangle corner farthest from the center point, so the
            // gradient covers the whole rectangle.
            var radious = GetRadius(Brush);
            ToAdd.External.StepSize[3] = new ASomethingDoer(BraceStyle.Locker, radious);
            




            // Reversed stops turn each blend position p into offset 1 - p along the radius.
            ToAdd.TargetRole = CreateStops(Brush.InterpolationColors, true);

            return AddFill(ToAdd);
        }

        private static double GetRadius(TUIPathGradientBrush Brush)
        {
            TUIRectangle Rect = Brush.Rectangle;
            TPointF Midpnt = new TPointF(Rect.X + Rect.Width / 2, Rect.Y + Rect.Height / 2);
            // Half the size plus the center's distance from the midpoint on each axis. For a 100 x
            // 50 rectangle at the origin and center (20, 25): dx = 50 + 30 = 80, dy = 25 + 0 = 25,
            // radius = sqrt(7025) ≈ 83.8, the distance to corner (100, 0).
            var dx = Rect.Width / 2 + Math.Abs(Midpnt.X - Brush.CenterPoint.X);
            var dy = Rect.Height / 2 + Math.Abs(Midpnt.Y - Brush.CenterPoint.Y);
            return Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
        }
        #endregion
        #region CalcNewSizes

        internal string CalcNewSizes(TUITextureBrush Brush)
        {
            GacEntry ToAdd = new GacEntry();
            ToAdd.External = new SimpleName();
            ToAdd.External.ExternAliases = "pattern";
            // The pattern tile is one image in size at (0, 0) in user space. patternTransform,
            // when needed, goes in slot 5.
            if (HasTransform(Brush.TransformElements))
            {
                ToAdd.External.StepSize = new ASomethingDoer[6];
                ToAdd.External.StepSize[5] = new ASomethingDoer(BraceStyle.LineStart, TransformToString(Brush.TransformElements));
            }
            else
                ToAdd.External.StepSize = new ASomethingDoer[5];

            ToAdd.External.StepSize[0] = new ASomethingDoer(BraceStyle.SasKeySetting, 0);
            ToAdd.External.StepSize[1] = new ASomethingDoer(BraceStyle.AllWarnings, 0);
            ToAdd.External.StepSize[2] = new ASomethingDoer(BraceStyle.Minimized, Brush.Image.Width);
            ToAdd.External.StepSize[3] = new ASomethingDoer(BraceStyle.StartIndex, Brush.Image.Height);
            ToAdd.External.StepSize[4] = new ASomethingDoer(BraceStyle.Public, "userSpaceOnUse");

            ToAdd.TargetRole = new SimpleName[1];
            ToAdd.TargetRole[0] = new SimpleName();
            // An "image" child with the same box and this data as its xlink href is added only
            // when the call returns non-null.
            string data = GroupByInfo.ProcessOptions(Brush.Image, null, -1, false);



            if (data != null)
            {
                ToAdd.TargetRole[0].ExternAliases = "image";
                ToAdd.TargetRole[0].StepSize = new ASomethingDoer[5];
                ToAdd.TargetRole[0].StepSize[0] = new ASomethingDoer(BraceStyle.SasKeySetting, 0);
                ToAdd.TargetRole[0].StepSize[1] = new ASomethingDoer(BraceStyle.AllWarnings, 0);
                ToAdd.TargetRole[0].StepSize[2] = new ASomethingDoer(BraceStyle.Minimized, Brush.Image.Width);
                ToAdd.TargetRole[0].StepSize[3] = new ASomethingDoer(BraceStyle.StartIndex, Brush.Image.Height);
                ToAdd.TargetRole[0].StepSize[4] = new ASomethingDoer(BraceStyle.Megaphone, data);
            }

            return AddFill(ToAdd);
        }


        #endregion

        #region MatchStloc

        internal string MatchStloc(TUIHatchBrush Brush)
        {
            GacEntry ToAdd = new GacEntry();
            ToAdd.External = new SimpleName();
            ToAdd.External.ExternAliases = "pattern";
            // The children come first because the pattern's size is taken from them.
            ToAdd.TargetRole = CreateHatchElements(Brush.HatchStyle, Brush.ForegroundColor, Brush.BackgroundColor);

            ToAdd.External.StepSize = new ASomethingDoer[5];
            ToAdd.External.StepSize[0] = new ASomethingDoer(BraceStyle.Public, "userSpaceOnUse");
            // Element 0 is always the background rect from CreateHatchElements. Its first four
            // attributes are x, y, width and height, and they are copied so the tile matches that
            // square. This depends on the attribute order in CreateRect.
            SimpleName Hatch = ToAdd.TargetRole[0];
            for (int i = 0; i < 4; i++)
            {
                ToAdd.External.StepSize[1 + i] = Hatch.StepSize[i];
            }

            return AddFill(ToAdd);
        }
        #endregion

        #region CreateHatchElements

        private SimpleName[] CreateHatchElements(TUIHatchStyle Style, TUIColor ForeColor, TUIColor BackColor)
        {
            List<SimpleName> Elements = new List<SimpleName>();

            HoganCompiler source = FilterComparer.ProjectFields(Style);
            // Every hatch coordinate is scaled by 0.8, so the tile side is source.NavigateTo *
            // 0.8.
            double reduce = 0.8;
            double width = source.NavigateTo * reduce;
            for (int i = 0; i < source.BoundElement.Length; i++)
            {
                RuleBuilder hl = source.BoundElement[i];
                switch (hl.NumStloc)
                {
                    case TypeMap.InlineNone:
                        // The y axis is flipped within the tile: y = NavigateTo - Y - Height. For
                        // NavigateTo 8, Y 2 and Height 1, the rect starts at (8 - 2 - 1) * 0.8 =
                        // 4.
                        AddRect(Elements, ForeColor, new TUIRectangle((hl.UpdateInterval.X) * reduce, (source.NavigateTo - hl.UpdateInterval.Y - hl.UpdateInterval.Height) * reduce, (hl.UpdateInterval.Width) * reduce, (hl.UpdateInterval.Height) * reduce));
                        break;
                    case TypeMap.NancyAssembly:
                        // For this kind, the UpdateInterval fields act as line endpoints: Left as
                        // x1, NavigateTo - Top as y1, Width as x2 and NavigateTo - Height as y2.
                        // PropertyPtr gives the stroke width. All are scaled and flipped like
                        // rects.
                        AddLine(Elements, ForeColor, (hl.PropertyPtr) * reduce, (hl.UpdateInterval.Left) * reduce, (source.NavigateTo - hl.UpdateInterval.Top) * reduce, (hl.UpdateInterval.Width) * reduce, (source.NavigateTo - hl.UpdateInterval.Height) * reduce);

                        break;
                    // Any other element kind adds nothing to the pattern.
                    default:
                        break;

                }
            }
            // The background square is inserted after the loop at index 0, so it comes before the
            // hatch shapes and is the element MatchStloc reads its size from.
            Elements.Insert(0, CreateRect(BackColor, new TUIRectangle(0, 0, width, width)));
            return Elements.ToArray();

        }
        private void AddRect(List<SimpleName> Elements, TUIColor Color, TUIRectangle Rect)
        {
            SimpleName Add = CreateRect(Color, Rect);
            Elements.Add(Add);
        }


        #endregion

        #region CreateRect
        private static SimpleName CreateRect(TUIColor Color, TUIRectangle Rect)
        {
            SimpleName Ret = new SimpleName();
            Ret.ExternAliases = "rect";
            // Attribute order: x, y, width, height, fill, fill-opacity. MatchStloc depends on the
            // first four keeping these positions.
            Ret.StepSize = new ASomethingDoer[6];
            Ret.StepSize[0] = new ASomethingDoer(BraceStyle.SasKeySetting, Rect.X);
            Ret.StepSize[1] = new ASomethingDoer(BraceStyle.AllWarnings, Rect.Y);
            Ret.StepSize[2] = new ASomethingDoer(BraceStyle.Minimized, Rect.Width);
            Ret.StepSize[3] = new ASomethingDoer(BraceStyle.StartIndex, Rect.Height);
            Ret.StepSize[4] = new ASomethingDoer(BraceStyle.ClearOne, Color);
            Ret.StepSize[5] = new ASomethingDoer(BraceStyle.FnDo6, Color.A / 255d);
            return Ret;
        }

        #endregion

        #region AddLine

        private void AddLine(List<SimpleName> Elements, TUIColor Color, double LineWidth, double x1, double y1, double x2, double y2)
        {
            SimpleName Add = CreateLine(Color, LineWidth, x1, y1, x2, y2);
            Elements.Add(Add);
        }


        private static SimpleName CreateLine(TUIColor Color, double LineWidth, double x1, double y1, double x2, double y2)
        {
            SimpleName Ret = new SimpleName();
            Ret.ExternAliases = "line";
            // Attribute order: x1, y1, x2, y2, stroke-width, stroke, stroke-opacity. Opacity is
            // alpha / 255.
            Ret.StepSize = new ASomethingDoer[7];
            Ret.StepSize[0] = new ASomethingDoer(BraceStyle.ScriptPipeline, x1);
            Ret.StepSize[1] = new ASomethingDoer(BraceStyle.References, y1);
            Ret.StepSize[2] = new ASomethingDoer(BraceStyle.UseCookies, x2);
            Ret.StepSize[3] = new ASomethingDoer(BraceStyle.Amazon, y2);
            Ret.StepSize[4] = new ASomethingDoer(BraceStyle.MaxBufferPages, LineWidth);
            Ret.StepSize[5] = new ASomethingDoer(BraceStyle.IsConverting, Color);
            Ret.StepSize[6] = new ASomethingDoer(BraceStyle.MissingType, Color.A / 255d);
            return Ret;
        }
        #endregion

        #region ValueTypes

        internal string ValueTypes(int FillNumber)
        {
            // Numbers are zero-padded to at least two digits: 3 gives "fill03", 120 gives
            // "fill120". With prefix "a", 3 gives "afill03".
            return IdPrefix + "fill" + FillNumber.ToString("00");
        }
        #endregion

        #region Index
        public GacEntry this[int index]
        {
            get
            {
                // Zero-based, while ids start at 1, so the definition with id number n is at index
                // n - 1.
                return Fills[index];
            }
        }
        #endregion
    }
    #endregion
}
