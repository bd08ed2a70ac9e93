/*
 * Turns gradient, texture and hatch brushes into SVG definition elements and hands back an id
 * string that drawing code can use to refer to each definition. Each public builder (ReadLineInfo,
 * LookupAll, TestAdd, TrySubscribe) fills an IteratorStorey key: HiRange is the outer element, and
 * ExpectedType holds its child elements, such as gradient stops, an image or hatch shapes.
 * AddResource then stores the key once and names it with SetTextLength. The stored list and the
 * dictionary grow together, so a position in Resources and its one-based number in ResourceIndex
 * always point at the same definition. The count and the indexer let callers write out every
 * stored definition afterwards.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{
    internal class PropertyTarget
    {
        /// <summary>
        /// Goes in front of every id that SetTextLength builds. It is never null, so two targets
        /// with different prefixes give ids that do not collide.
        /// </summary>
        private string Prefix;

        #region Resource management
        /// <summary>
        /// Maps each stored key to its one-based number, so an equal brush added again reuses its
        /// first id. The match uses the key type's own equality and hash.
        /// </summary>
        private Dictionary<IteratorStorey, int> ResourceIndex = new Dictionary<IteratorStorey, int>();
        /// <summary>
        /// Keeps definitions in the order they were first added. Entry n-1 here belongs to the id
        /// built from number n.
        /// </summary>
        private List<IteratorStorey> Resources = new List<IteratorStorey>();
        
        //prefix can be null
        internal PropertyTarget(string prefix)
        {
            // A null prefix becomes an empty string, so ids then start directly with "fill".
            if (prefix == null) 
            {
                Prefix = "";
                return;
            }
            Prefix = prefix;
        }

        /// <summary>
        /// Returns the number of distinct definitions stored so far, which is also the highest
        /// number used in an id.
        /// </summary>
        public int IsRetryable
        {
            get { return Resources.Count; }
        }
        /// <summary>
        /// Zero-based, unlike the numbers in the ids: the definition named "fill01" (with an empty
        /// prefix) is this[0].
        /// </summary>
        public IteratorStorey this[int index]
        {
            get { return Resources[index]; }
        }

        /// <summary>
        /// Returns the id of an existing equal key without adding anything. Otherwise it appends
        /// the key and records its number as the new count. For example, the third distinct key
        /// gets number 3 and an id ending in "fill03".
        /// </summary>
        private string AddResource(IteratorStorey resource)
        {
            int index;

            if (ResourceIndex.TryGetValue(resource, out index)) return SetTextLength(index);

            Resources.Add(resource);
            ResourceIndex[resource] = Resources.Count;
            return SetTextLength(Resources.Count);
        }

        /// <summary>
        /// Builds one "stop" element for each blend entry, each with offset, colour and opacity.
        /// When invert is true, both the order and the offsets are mirrored, so the offsets still
        /// rise. For positions 0, 0.3 and 1, entry i=0 goes to slot 2 with offset 1, i=1 to slot 1
        /// with offset 0.7, and i=2 to slot 0 with offset 0.
        /// </summary>
        private HslColor[] GetStops(FlexCel.Core.TUIColorBlend blend, bool invert)
        {
            HslColor[] Stops = new HslColor[blend.Count];
            for (int i = 0; i < Stops.Length; i++)
            {
                int idx = invert ? Stops.Length - i - 1 : i;

                Stops[idx] = new HslColor();
                Stops[idx].QueryTimeout = "stop";
                Stops[idx].LatestElement = new FlexCel.Core.TSVGAttribute[3];
                double ofs;
                if (!invert)
                {
                    ofs = blend[i].Position;
                }
                else
                {
                    ofs = 1 - blend[i].Position;
                }
                Stops[idx].LatestElement[0] = new FlexCel.Core.TSVGAttribute("offset", IndexHelper.GetSetter(ofs));
                Stops[idx].LatestElement[1] = new FlexCel.Core.TSVGAttribute("stop-color", IndexHelper.Parenthesize(blend[i].Color));
                // Alpha is scaled from 0–255 down to the 0–1 range SVG expects, so an alpha of 255
                // gives 1 and 0 gives 0.
                Stops[idx].LatestElement[2] = new FlexCel.Core.TSVGAttribute("stop-opacity", IndexHelper.GetSetter(blend[i].Color.A/255d));

            }

            return Stops;
        }

        /// <summary>
        /// Reads the first six entries as an affine matrix a, b, c, d, e, f. It is the identity
        /// only when these are 1, 0, 0, 1, 0, 0. An array shorter than six throws here.
        /// </summary>
        private bool IsNotIdentity(double[] matrix)
        {
            return matrix[0] != 1
                || matrix[1] != 0
                || matrix[2] != 0
                || matrix[3] != 1
                || matrix[4] != 0
                || matrix[5] != 0;
        }

        /// <summary>
        /// Joins every entry with single spaces inside "matrix(...)", the SVG transform syntax. For
        /// example, scaling x by 2 gives "matrix(2 0 0 1 0 0)".
        /// </summary>
        private string GetTransform(double[] matrix)
        {
            StringBuilder sbTransform = new StringBuilder("matrix(");
            for (int i = 0; i < matrix.Length; i++)
            {
                if (i > 0) sbTransform.Append(" ");
                sbTransform.Append(IndexHelper.GetSetter(matrix[i]));
            }
            sbTransform.Append(")");

            return sbTransform.ToString();
        }

        /// <summary>
        /// Builds a linearGradient that runs from the left edge to the right edge of the brush
        /// rectangle, at its vertical middle. For example, Top 10 and Bottom 30 give y1 = y2 = 20.
        /// Coordinates are in user space, so they are the rectangle's own drawing coordinates, not
        /// fractions of the filled shape.
        /// </summary>
        internal string ReadLineInfo(FlexCel.Core.TUILinearGradientBrush brush)
        {
            var key = new IteratorStorey();
            key.HiRange = new HslColor();
            key.HiRange.QueryTimeout = "linearGradient";

            // Coordinates are always written; the transform only when the brush matrix is not
            // the identity.
            if (IsNotIdentity(brush.TransformElements))
            {
                key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[6];
                double y = ((brush.Rectangle.Top + brush.Rectangle.Bottom) / 2);
                key.HiRange.LatestElement[0] = new FlexCel.Core.TSVGAttribute("x1", IndexHelper.GetSetter(brush.Rectangle.Left));
                key.HiRange.LatestElement[1] = new FlexCel.Core.TSVGAttribute("y1", IndexHelper.GetSetter(y));
                key.HiRange.LatestElement[2] = new FlexCel.Core.TSVGAttribute("x2", IndexHelper.GetSetter(brush.Rectangle.Right));
                key.HiRange.LatestElement[3] = new FlexCel.Core.TSVGAttribute("y2", IndexHelper.GetSetter(y));
                key.HiRange.LatestElement[4] = new FlexCel.Core.TSVGAttribute("gradientTransform", GetTransform(brush.TransformElements));
                key.HiRange.LatestElement[5] = new FlexCel.Core.TSVGAttribute("gradientUnits", "userSpaceOnUse");
            }
            else
            {
                key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[5];
                double y = ((brush.Rectangle.Top + brush.Rectangle.Bottom) / 2);
                key.HiRange.LatestElement[0] = new FlexCel.Core.TSVGAttribute("x1", IndexHelper.GetSetter(brush.Rectangle.Left));
                key.HiRange.LatestElement[1] = new FlexCel.Core.TSVGAttribute("y1", IndexHelper.GetSetter(y));
                key.HiRange.LatestElement[2] = new FlexCel.Core.TSVGAttribute("x2", IndexHelper.GetSetter(brush.Rectangle.Right));
                key.HiRange.LatestElement[3] = new FlexCel.Core.TSVGAttribute("y2", IndexHelper.GetSetter(y));
                key.HiRange.LatestElement[4] = new FlexCel.Core.TSVGAttribute("gradientUnits", "userSpaceOnUse");
            }

            // Stops keep the blend order, unlike the radial case, which mirrors them.
            key.ExpectedType = GetStops(brush.InterpolationColors, false);

            // The returned id is shared with any earlier equal gradient.
            return AddResource(key);
        }

        /// <summary>
        /// Builds a radialGradient definition with no attributes on the element itself. Its stops
        /// come from the brush blend.
        /// </summary>
        internal string LookupAll(FlexCel.Core.TUIPathGradientBrush brush)
        {
            IteratorStorey key = new IteratorStorey();

            key.HiRange = new HslColor();
            key.HiRange.QueryTimeout = "radialGradient";
            if (IsNotIdentity(brush.TransformElements))
            {
                key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[0];
            }
            else
            {
                    key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[0];
            }

            // The stops are inverted, so blend position p becomes offset 1 - p and the list still
            // runs from the lowest offset to the highest.
            key.ExpectedType = GetStops(brush.InterpolationColors, true);

            return AddResource(key);
        }
                
        /// <summary>
        /// Builds a pattern whose tile is exactly the image size and starts at 0,0, so the image
        /// repeats without gaps. A patternTransform is added only for a non-identity brush matrix,
        /// which is why the array has six slots instead of five.
        /// </summary>
        internal string TestAdd(FlexCel.Core.TUITextureBrush brush)
        {
            var key = new IteratorStorey();

            key.HiRange = new HslColor();
            key.HiRange.QueryTimeout = "pattern";
            if (IsNotIdentity(brush.TransformElements))
            {
                key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[6];
                // Filled before slots 0–4 are set. The order does not matter because each slot is
                // written once.
                key.HiRange.LatestElement[5] = new FlexCel.Core.TSVGAttribute("patternTransform", GetTransform(brush.TransformElements));
            }
            else
            {
                key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[5];
            }

            key.HiRange.LatestElement[0] = new FlexCel.Core.TSVGAttribute("x", IndexHelper.GetSetter(0));
            key.HiRange.LatestElement[1] = new FlexCel.Core.TSVGAttribute("y", IndexHelper.GetSetter(0));
            key.HiRange.LatestElement[2] = new FlexCel.Core.TSVGAttribute("width", IndexHelper.GetSetter(brush.Image.Width));
            key.HiRange.LatestElement[3] = new FlexCel.Core.TSVGAttribute("height", IndexHelper.GetSetter(brush.Image.Height));
            key.HiRange.LatestElement[4] = new FlexCel.Core.TSVGAttribute("patternUnits", "userSpaceOnUse");

            key.ExpectedType = new HslColor[1]; 
            key.ExpectedType[0] = new HslColor();

            // The image data for the href comes from IndexHelper.TestTicks. When it returns null,
            // the single child element keeps no name and no attributes.
            string imgBase64 = IndexHelper.TestTicks(brush.Image, null, -1, false);
            
            if (imgBase64!=null)
            {
                key.ExpectedType[0].QueryTimeout = "image";
                key.ExpectedType[0].LatestElement = new FlexCel.Core.TSVGAttribute[5];
                key.ExpectedType[0].LatestElement[0] = new FlexCel.Core.TSVGAttribute("x", IndexHelper.GetSetter(0));
                key.ExpectedType[0].LatestElement[1] = new FlexCel.Core.TSVGAttribute("y", IndexHelper.GetSetter(0));
                key.ExpectedType[0].LatestElement[2] = new FlexCel.Core.TSVGAttribute("width", IndexHelper.GetSetter(brush.Image.Width));
                key.ExpectedType[0].LatestElement[3] = new FlexCel.Core.TSVGAttribute("height", IndexHelper.GetSetter(brush.Image.Height));
                // The href goes in the XLink namespace, the namespace SVG 1.1 uses for image
                // links.
                key.ExpectedType[0].LatestElement[4] = new FlexCel.Core.TSVGAttribute("href", imgBase64, "http://www.w3.org/1999/xlink");
            }

            return AddResource(key);
        }
        /// <summary>
        /// Builds a hatch pattern from GetHatchPattern's shapes. Slot 0 is patternUnits, and slots
        /// 1–4 copy x, y, width and height from the first child. That first child is always the
        /// background rect, so the tile is Size by Size.
        /// </summary>
        internal string TrySubscribe (FlexCel.Core.TUIHatchBrush brush)
        {
            IteratorStorey key = new IteratorStorey();
            key.HiRange = new HslColor();
            key.HiRange.QueryTimeout = "pattern";

            key.ExpectedType = GetHatchPattern(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);

            key.HiRange.LatestElement = new FlexCel.Core.TSVGAttribute[5];
            key.HiRange.LatestElement[0] = new FlexCel.Core.TSVGAttribute("patternUnits", "userSpaceOnUse");
            var src = key.ExpectedType[0];
            // This depends on CreateRect writing x, y, width and height as its first four
            // attributes, and on the background rect sitting at index 0. Changing either would
            // give the pattern the wrong tile geometry.
            for (int i= 0;i<4;i++)
            {
                key.HiRange.LatestElement[1 + i] = src.LatestElement[i];
            }
            return AddResource(key);
        }
        /// <summary>
        /// Wraps CreateRect and appends the result, so each hatch style case can add rectangles in
        /// one line.
        /// </summary>
        private void AddRect(System.Collections.Generic.List<HslColor> rects, FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle bounds)
        {
            HslColor rect = CreateRect(color, bounds);

            rects.Add(rect);
        }

        /// <summary>
        /// Builds a filled rect whose fill-opacity comes from the colour's alpha. The attribute
        /// order here is what TrySubscribe relies on.
        /// </summary>
        private static HslColor CreateRect(FlexCel.Core.TUIColor color, FlexCel.Core.TUIRectangle bounds)
        {
            HslColor rect = new HslColor();
            rect.QueryTimeout = "rect";
            rect.LatestElement = new FlexCel.Core.TSVGAttribute[6];
            rect.LatestElement[0] = new FlexCel.Core.TSVGAttribute("x", IndexHelper.GetSetter(bounds.X));
            rect.LatestElement[1] = new FlexCel.Core.TSVGAttribute("y", IndexHelper.GetSetter(bounds.Y));
            rect.LatestElement[2] = new FlexCel.Core.TSVGAttribute("width", IndexHelper.GetSetter(bounds.Width));
            rect.LatestElement[3] = new FlexCel.Core.TSVGAttribute("height", IndexHelper.GetSetter(bounds.Height));
            rect.LatestElement[4] = new FlexCel.Core.TSVGAttribute("fill", IndexHelper.Parenthesize(color));
            rect.LatestElement[5] = new FlexCel.Core.TSVGAttribute("fill-opacity", IndexHelper.GetSetter(color.A/255d));
            return rect;
        }

        /// <summary>
        /// Wraps CreateLine and appends the result, so hatch style cases can add stroked lines in
        /// one line.
        /// </summary>
        private void AddLine(System.Collections.Generic.List<HslColor> items, FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
        {
            HslColor rect = CreateLine(color, x1, y1, x2, y2);
            items.Add(rect);
        }

        /// <summary>
        /// Builds a line with a fixed 1.5-unit stroke, coloured and faded by the colour's alpha the
        /// same way as rect fills.
        /// </summary>
        private static HslColor CreateLine(FlexCel.Core.TUIColor color, int x1, int y1, int x2, int y2)
        {
            HslColor line = new HslColor();
            line.QueryTimeout = "line";
            line.LatestElement = new FlexCel.Core.TSVGAttribute[7];
            line.LatestElement[0] = new FlexCel.Core.TSVGAttribute("x1", IndexHelper.GetSetter(x1));
            line.LatestElement[1] = new FlexCel.Core.TSVGAttribute("y1", IndexHelper.GetSetter(y1));
            line.LatestElement[2] = new FlexCel.Core.TSVGAttribute("x2", IndexHelper.GetSetter(x2));
            line.LatestElement[3] = new FlexCel.Core.TSVGAttribute("y2", IndexHelper.GetSetter(y2));
            line.LatestElement[4] = new FlexCel.Core.TSVGAttribute("stroke-width", IndexHelper.GetSetter(1.5));
            line.LatestElement[5] = new FlexCel.Core.TSVGAttribute("stroke", IndexHelper.Parenthesize(color));
            line.LatestElement[6] = new FlexCel.Core.TSVGAttribute("stroke-opacity", IndexHelper.GetSetter(color.A / 255d));
            return line;
        }

        /// <summary>
        /// Returns the shapes for one hatch tile of Size by Size units, with the background rect
        /// first. Size starts at 2, so any style without its own case gets a plain 2x2 background
        /// and no foreground.
        /// </summary>
        private HslColor[] GetHatchPattern(FlexCel.Core.TUIHatchStyle style, FlexCel.Core.TUIColor foreground, FlexCel.Core.TUIColor background)
        {
            List<HslColor> Rects = new List<HslColor>();

            int Size = 2;
            switch (style)
            {
                // A 1x1 tile with two half-unit squares at (0,0) and (0.5,0.5) makes a
                // checkerboard of single half-unit cells.
                case FlexCel.Core.TUIHatchStyle.Percent50:
                    Size = 1;
                    // i % 2 and i * 0.5 step along the diagonal of the tile.
                    for (int i = 0; i < 2; i++) AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0.5f * (i % 2), i * 0.5f, 0.5, 0.5));
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent75:
                    Size = 2;
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0.5, i, 1.5, 0.5));
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5));
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(1.5, i + 0.5f, 1f*3/5, 1f*3/5));
                    }
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent25:
                    Size = 2;
                    // Loop values i=0..3 put half-unit squares at (0,0), (1,0.5), (0,1) and
                    // (1,1.5), giving one square in each half-row of the 2x2 tile.
                    for (int i = 0; i < 4; i++) AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(i % 2, i * 0.5f, 0.5, 0.5));
                    break;

                case FlexCel.Core.TUIHatchStyle.DarkHorizontal:
                    Size = 4;
                    // The rect is 5 wide in a 4-wide tile, so the band spans the full tile width.
                    // Bands then meet across neighbouring tiles.
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 5, 2));
                    break;

                case FlexCel.Core.TUIHatchStyle.DarkVertical:
                    Size = 4;
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 2, 5));
                    break;

                case FlexCel.Core.TUIHatchStyle.DarkUpwardDiagonal:
                    Size = 4;
                    // The three parallel lines are 4 units apart, the tile size, and reach past
                    // the tile edges. This makes the diagonals of neighbouring tiles line up into
                    // continuous stripes.
                    AddLine(Rects, foreground, -4, -4, 8, 8);
                    AddLine(Rects, foreground, -8, -4, 4, 8);
                    AddLine(Rects, foreground, 0, -4, 12, 8);
                    break;

                case FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal:
                    Size = 4;
                    // These are the same three-line layout with y flipped, so the stripes slope
                    // the other way.
                    AddLine(Rects, foreground, -8, 8, 4, -4);
                    AddLine(Rects, foreground, -4, 8, 8, -4);
                    AddLine(Rects, foreground, 0, 8, 12, -4);
                    break;

                case FlexCel.Core.TUIHatchStyle.SmallCheckerBoard:
                    Size = 4;
                    // Two 2x2 squares at (0,0) and (2,2) in a 4x4 tile form the checkerboard.
                    for (int i = 0; i < 2; i++) AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(2 * (i % 2), i * 2, 2, 2));
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent70:
                    Size = 2;
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0.5, i, 1.5, 0.5));
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, i + 0.5f, 1, 0.5));
                        AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(1.5, i + 0.5f, 1f * 3 / 5, 1f * 3 / 5));
                    }
                    break;

                case FlexCel.Core.TUIHatchStyle.LightHorizontal:
                    Size = 4;
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
                    break;

                case FlexCel.Core.TUIHatchStyle.LightVertical:
                    Size = 4;
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
                    break;

                case FlexCel.Core.TUIHatchStyle.LightUpwardDiagonal:
                    Size = 4;
                    AddLine(Rects, foreground, -4, -4, 8, 8);
                    AddLine(Rects, foreground, -8, -4, 4, 8);
                    AddLine(Rects, foreground, 0, -4, 12, 8);
                    break;

                case FlexCel.Core.TUIHatchStyle.LightDownwardDiagonal:
                    Size = 4;
                    AddLine(Rects, foreground, -8, 8, 4, -4);
                    AddLine(Rects, foreground, -4, 8, 8, -4);
                    AddLine(Rects, foreground, 0, 8, 12, -4);
                    break;

                case FlexCel.Core.TUIHatchStyle.SmallGrid:
                    Size = 4;
                    // One row band and one column band, each 1 unit thick, cross at the tile
                    // corner and form the grid lines.
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 5, 1));
                    AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(0, 0, 1, 5));
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent60:
                    Size = 4;
                    AddLine(Rects, foreground, -4, -4, 8, 8);
                    AddLine(Rects, foreground, -8, -4, 4, 8);
                    AddLine(Rects, foreground, 0, -4, 12, 8);

                    // The upward diagonals plus one line in the opposite direction give the
                    // crossing pattern.
                    AddLine(Rects, foreground, -4, 8, 8, -4);
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent10:
                    Size = 2;
                    // Half-unit dots at (0,0) and (1,1) in a 2x2 tile.
                    for (int i = 0; i < 2; i++) AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle(i % 2, i, 0.5, 0.5));
                    break;

                case FlexCel.Core.TUIHatchStyle.Percent05:
                    Size = 4;
                    // i=0..3 puts dots at (0,0), (2,1), (0,2) and (2,3), one per row, alternating
                    // between columns.
                    for (int i = 0; i < 4; i++) AddRect(Rects, foreground, new FlexCel.Core.TUIRectangle((i % 2) * 2, i, 0.5, 0.5));
                    break;

                // These styles add no foreground shapes, so the pattern shows only the 2x2
                // background.
                case FlexCel.Core.TUIHatchStyle.Percent20:
                case FlexCel.Core.TUIHatchStyle.Percent30:
                case FlexCel.Core.TUIHatchStyle.Percent40:

                case FlexCel.Core.TUIHatchStyle.Percent80:
                case FlexCel.Core.TUIHatchStyle.Percent90:

                case FlexCel.Core.TUIHatchStyle.WideDownwardDiagonal:
                case FlexCel.Core.TUIHatchStyle.WideUpwardDiagonal:

                case FlexCel.Core.TUIHatchStyle.NarrowVertical:
                case FlexCel.Core.TUIHatchStyle.NarrowHorizontal:
                    break;
            }
            // Inserted at index 0 so it is painted first (SVG paints in document order) and the
            // foreground shapes cover it. It is also where TrySubscribe reads the tile geometry.
            Rects.Insert(0, CreateRect(background, new FlexCel.Core.TUIRectangle(0, 0, Size, Size)));

            return Rects.ToArray();
        }

        /// <summary>
        /// The number is padded to at least two digits: 3 gives "fill03", and 123 gives "fill123".
        /// The prefix goes in front, so with prefix "a" the id is "afill03".
        /// </summary>
        internal string SetTextLength(int index)
        {
            return Prefix + "fill" + index.ToString("00");
        }
        #endregion
    }
}
