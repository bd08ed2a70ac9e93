/*
 * Builds SVG definitions for clip paths and brush fills, and gives each distinct one a short id.
 * FLOAT10 and RawFileCopier each keep a dictionary from value to a 1-based number, plus a list in
 * insertion order. An equal clip or fill asked for twice gets the same id, and the definitions can
 * later be read back through Count and the indexer. The fill methods turn a linear, path, texture
 * or hatch brush into a TSVGFillDefinition tree of elements and TSVGFillAttribute values before
 * registering it. TSVGClip and TSVGFillDefinition provide the value equality and hashing that
 * these dictionaries depend on.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{
    /// <summary>
    /// Key for a clip in FLOAT10. The single-array constructor wraps one polygon as a one-element
    /// jagged array, so callers with one polygon use the same layout as those with several.
    /// </summary>
    internal struct TSVGClip
    {
        public TSVGClipShape Shape;
        public TClippingStyle Clipping;
        public TPointF[][]      Points;

      public TSVGClip(TSVGClipShape document, TClippingStyle unlocked, TPointF[][] expanderLabel)
        {
            Shape = document;
            Clipping = unlocked;
            Points = expanderLabel;
        }

        public TSVGClip(TSVGClipShape document, TClippingStyle unlocked, TPointF[] expanderLabelp) : this(document, unlocked, new TPointF[][]{expanderLabelp})
        {
        }

        #region Eq
        /// <summary>
        /// Shape and the number of point arrays must match first, then each pair of arrays is
        /// compared with != in order.
        /// </summary>
        public static bool operator ==(TSVGClip x, TSVGClip y)
        {
            if (x.Shape != y.Shape)
                return false;

            if (x.Points.Length != y.Points.Length)
                return false;

            for (int i = 0; i < x.Points.Length; i++)
            {
                if (x.Points[i] != y.Points[i])
                    return false;
            }

            return true;
        }

        public static bool operator !=(TSVGClip x, TSVGClip y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TSVGClip))
                return false;

            return ((TSVGClip)obj) == this;
        }

        public override int GetHashCode()
        {
            // The jagged array is passed as object[] through array covariance, and Shape is mixed
            // in as an int.
            object[] points = Points;
            return HashCombiner.FromStream(HashCombiner.ValidateFloat(points), (int)Shape);
        }
        #endregion
    }

    /// <summary>
    /// Registry of distinct clips. Ids are numbered from 1 while the indexer is 0-based, so the
    /// clip with id clip01 is this[0].
    /// </summary>
    internal class FLOAT10
    {
        private readonly string IdPrefix;
        private readonly Dictionary<TSVGClip, int> ClipIndex = new Dictionary<TSVGClip, int>();
        private readonly List<TSVGClip> ClipList = new List<TSVGClip>();

        internal FLOAT10(string prefix)
        {
            // A null prefix becomes empty, so the ids are just "clip" plus the number.
            if (prefix == null)
            {
                IdPrefix = "";
            }
            else
            {
                IdPrefix = prefix;
            }
        }

        internal string TemplateId(TSVGClip shape)
        {
            int ret;
            // A clip equal to one already registered reuses its number and is not added again.
            if (ClipIndex.TryGetValue(shape, out ret))
                return OnSeatAssigned(ret);

            ClipList.Add(shape);
            // The count after Add is the new 1-based number, so the first clip stored gets 1.
            ClipIndex[shape] = ClipList.Count;

            return OnSeatAssigned(ClipList.Count);
        }

        public string OnSeatAssigned(int index)
        {
            // Format "00" pads to at least two digits: 1 gives "clip01" and 123 gives "clip123".
            // With prefix "a", the first id is "aclip01".
            return IdPrefix + "clip" + index.ToString("00");
        }

        public int Count { get { return ClipList.Count; } }
        public TSVGClip this[int index] { get { return ClipList[index]; } }
    }

    /// <summary>
    /// The same registry pattern for fills. Each brush kind builds a TSVGFillDefinition, GetFillId
    /// stores it once and returns a "fill" id counted from 1, and this[idx] reads the list 0-based.
    /// </summary>
    internal class RawFileCopier
    {
        private readonly Dictionary<TSVGFillDefinition, int> FillIndex = new Dictionary<TSVGFillDefinition, int>();
        private readonly string IdPrefix;
        private readonly List<TSVGFillDefinition> FillList = new List<TSVGFillDefinition>();
        internal RawFileCopier(string prefix)
        {
            if (prefix == null)
            {
                IdPrefix = "";
            }
            else
            {
                IdPrefix = prefix;
            }
        }

        public int Count { get { return FillList.Count; } }

        private string GetFillId(TSVGFillDefinition shape)
        {
            int ret;
            // Returns the existing id for an equal definition. Otherwise it appends the definition
            // and numbers it FillList.Count, so the first fill is fill01.
            if (FillIndex.TryGetValue(shape, out ret))
                return VisitOrderBy(ret);

            FillList.Add(shape);
            FillIndex[shape] = FillList.Count;

            return VisitOrderBy(FillList.Count);
        }

        /// <summary>
        /// Builds one stop per blend entry, with offset, color and opacity A/255 (A = 128 gives
        /// about 0.502). With reverse, each position p becomes 1 - p and goes into the mirrored
        /// slot, so offsets still rise: positions 0 and 0.3 give 0.7 at index 0 and 1 at index 1.
        /// </summary>
        static TSVGFillElement[] CreateStops(TUIColorBlend c, bool reverse)
        {
            TSVGFillElement[] x = new TSVGFillElement[c.Count];

            for (int i = 0; i < x.Length; i++)
            {
                int idx = reverse ? x.Length - i - 1 : i;
                x[idx] = new TSVGFillElement();
                x[idx].Name = "stop";
                x[idx].Attributes = new TSVGFillAttribute[3];

                double f = reverse ? 1 - c[i].Position : c[i].Position;
                x[idx].Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.DefaultWeight, f);
                x[idx].Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.ResultFoo, c[i].Color);
                x[idx].Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Truncator, c[i].Color.A / 255.0);
            }
            
            return x;
        }

        /// <summary>
        /// True unless the matrix is the identity 1, 0, 0, 1, 0, 0. It reads the first six entries,
        /// so the array needs at least six.
        /// </summary>
        static bool HasTransform(double[] transform)
        {
            return transform[0] != 1 || transform[1] != 0 || transform[2] != 0 || transform[3] != 1 || transform[4] != 0 || transform[5] != 0;
        }

        /// <summary>
        /// Writes matrix(a b c d e f), with each number formatted by TSVGGraphics.MapVirtualKey and
        /// a single space between numbers.
        /// </summary>
        static string TransformToString(double[] transform)
        {
            StringBuilder sb = new StringBuilder("matrix(");
            for (int i = 0; i < transform.Length; i++)
            {
                if (i > 0)
                    sb.Append(' ');

                sb.Append(TSVGGraphics.MapVirtualKey(transform[i]));
            }

            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// Describes a horizontal linear gradient from the middle of the brush rectangle's left
        /// edge to the middle of its right edge. For Top 10 and Bottom 30, both ends have y 20.
        /// Stops keep the blend order, and equal brushes share an id through GetFillId.
        /// </summary>
        internal string GetLineEnd(TUILinearGradientBrush b)
        {
            TSVGFillDefinition shape = new TSVGFillDefinition();
            shape.Element = new TSVGFillElement();
            shape.Element.Name = "linearGradient";

            // A transform attribute is added only when the matrix is not the identity, which makes
            // the array 6 slots long instead of 5.
            if (HasTransform(b.TransformElements))
            {
                // The line ends are given in user space, so the gradient spans the brush rectangle
                // and not the bounding box of each filled element.
                shape.Element.Attributes = new TSVGFillAttribute[6];
                double y = (b.Rectangle.Top + b.Rectangle.Bottom) / 2.0;

                shape.Element.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.TooBig, b.Rectangle.Left);
                shape.Element.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.ShowFullPaths, y);
                shape.Element.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Holes, b.Rectangle.Right);
                shape.Element.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.IgnoredObject, y);
                shape.Element.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.BlobIndex, TransformToString(b.TransformElements));
                shape.Element.Attributes[5] = new TSVGFillAttribute(TSVGFillAttributeName.Binders, "userSpaceOnUse");
            }
            else
            {
                shape.Element.Attributes = new TSVGFillAttribute[5];
                double y = (b.Rectangle.Top + b.Rectangle.Bottom) / 2.0;

                shape.Element.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.TooBig, b.Rectangle.Left);
                shape.Element.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.ShowFullPaths, y);
                shape.Element.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Holes, b.Rectangle.Right);
                shape.Element.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.IgnoredObject, y);
                shape.Element.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.Binders, "userSpaceOnUse");
            }

            shape.Children = CreateStops(b.InterpolationColors, false);
            return GetFillId(shape);
        }

        /// <summary>
        /// Four attributes are always written, plus a fifth for the brush transform when one exists.
        /// </summary>
        internal string GetCodeBlocks(TUIPathGradientBrush b)
        {
            // Builds a radialGradient in user space, centered on the brush center point, with its
            // radius taken from GetRadius.
            TSVGFillDefinition shape = new TSVGFillDefinition();
            shape.Element = new TSVGFillElement();
            shape.Element.Name = "radialGradient";
            if (HasTransform(b.TransformElements))
            {
                shape.Element.Attributes = new TSVGFillAttribute[5];
                // Slot 4 is set first because the array length depends on the transform. Slots 0
                // to 3 are written the same way in both cases below.
                shape.Element.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.BlobIndex, TransformToString(b.TransformElements));
            }
            else
            {
                shape.Element.Attributes = new TSVGFillAttribute[4];
            }
            shape.Element.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.Binders, "userSpaceOnUse");

            shape.Element.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.SavedIdx, b.CenterPoint.X);
            shape.Element.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.NoCodec, b.CenterPoint.Y);
            double radius = GetRadius(b);
            shape.Element.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.BindingMap, radius);

            // Reversing maps blend position p to offset 1 - p, so the color at blend position 0
            // lands at offset 1, the circle's edge.
            shape.Children = CreateStops(b.InterpolationColors, true);
           
            return GetFillId(shape);
        }

        /// <summary>
        /// The radius is the distance from the center point to the rectangle corner farthest from
        /// it. For rect 0,0,100,50 and center point (70,25): rx = 50 + 20 = 70, ry = 25, and r =
        /// sqrt(4900 + 625) ≈ 74.33.
        /// </summary>
        private static double GetRadius(TUIPathGradientBrush self)
        {
            TUIRectangle rc = self.Rectangle;
            TPointF center = new TPointF(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);

            double rx = rc.Width / 2 + Math.Abs(center.X - self.CenterPoint.X);
            double ry = rc.Height / 2 + Math.Abs(center.Y - self.CenterPoint.Y);

            return Math.Sqrt(Math.Pow(rx, 2) + Math.Pow(ry, 2));
        }

        internal string LocatePosRange(TUITextureBrush b)
        {
            // Builds a pattern tile the size of the brush image, at origin 0,0 in user space, with
            // an optional patternTransform in slot 5.
            TSVGFillDefinition shape = new TSVGFillDefinition();
            shape.Element = new TSVGFillElement();
            shape.Element.Name = "pattern";
            if (HasTransform(b.TransformElements))
            {
                shape.Element.Attributes = new TSVGFillAttribute[6];
                shape.Element.Attributes[5] = new TSVGFillAttribute(TSVGFillAttributeName.NameLabel, TransformToString(b.TransformElements));
            }
            else
            {
                shape.Element.Attributes = new TSVGFillAttribute[5];
            }
            shape.Element.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.RootRole, 0d);
            shape.Element.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.InSingleQuote, 0d);
            shape.Element.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Soap12, b.Image.Width);
            shape.Element.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.KeyValueForm, b.Image.Height);
            shape.Element.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.CallerFilePath, "userSpaceOnUse");
            shape.Children = new TSVGFillElement[1];
            shape.Children[0] = new TSVGFillElement();

            // If TSVGGraphics.AboutClicked returns null, the child keeps no name and no
            // attributes. Otherwise it becomes an image of the same size, with the returned string
            // as its href.
            string x = TSVGGraphics.AboutClicked(false, b.Image, null, -1L, false);
            if (x != null)
            {
                shape.Children[0].Name = "image";
                shape.Children[0].Attributes = new TSVGFillAttribute[5];
                shape.Children[0].Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.RootRole, 0d);
                shape.Children[0].Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.InSingleQuote, 0d);
                shape.Children[0].Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Soap12, b.Image.Width);
                shape.Children[0].Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.KeyValueForm, b.Image.Height);
                shape.Children[0].Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.UrlGenerator, x);
            }

            return GetFillId(shape);

        }

        internal string SlopesEqual(TUIHatchBrush b)
		{
            // The pattern takes its x, y, width and height from the first child, which
            // CreateHatchElements places as the background rect. The tile therefore matches that
            // rect, and slot 0 sets patternUnits.
            TSVGFillDefinition shape = new TSVGFillDefinition();
            shape.Element = new TSVGFillElement();
            shape.Element.Name = "pattern";
            shape.Children = CreateHatchElements(b.HatchStyle, b.ForegroundColor, b.BackgroundColor);

            shape.Element.Attributes = new TSVGFillAttribute[5];
            shape.Element.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.CallerFilePath, "userSpaceOnUse");
            TSVGFillElement patternElement = shape.Children[0];
            // Copies attributes 0 to 3 of that rect, which CreateRect fills with x, y, width and
            // height in that order.
            for (int i = 0; i < 4; i++)
            {
                shape.Element.Attributes[1 + i] = patternElement.Attributes[i];
            }

            return GetFillId(shape);
		}
        private static void AddRect(List<TSVGFillElement> elements, TUIColor foreground, TUIRectangle rect)
        {
            TSVGFillElement x = CreateRect(foreground, rect);
            elements.Add(x);
        }

        /// <summary>
        /// A rect with x, y, width and height, then a fill color and fill-opacity A/255.
        /// SlopesEqual relies on the first four slots keeping this order.
        /// </summary>
        private static TSVGFillElement CreateRect(TUIColor foreground, TUIRectangle rect)
        {
            TSVGFillElement req = new TSVGFillElement();
            req.Name = "rect";
            req.Attributes = new TSVGFillAttribute[6];

            req.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.RootRole, rect.X);
            req.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.InSingleQuote, rect.Y);
            req.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Soap12, rect.Width);
            req.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.KeyValueForm, rect.Height);

            req.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.MockAdapter, foreground);
            req.Attributes[5] = new TSVGFillAttribute(TSVGFillAttributeName.BlockType, foreground.A / 255.0);
            return req;
        }

        private static void AddLine(List<TSVGFillElement> elements, TUIColor color, double width, double x1, double y1, double x2, double y2)
        {
            TSVGFillElement x = CreateLine(color, width, x1, y1, x2, y2);
            elements.Add(x);
        }

        /// <summary>
        /// A line from (x1, y1) to (x2, y2), drawn with stroke, stroke-width and stroke-opacity
        /// A/255.
        /// </summary>
        private static TSVGFillElement CreateLine(TUIColor color, double width, double x1, double y1, double x2, double y2)
        {
            TSVGFillElement req = new TSVGFillElement();
            req.Name = "line";
            req.Attributes = new TSVGFillAttribute[7];

            req.Attributes[0] = new TSVGFillAttribute(TSVGFillAttributeName.TooBig, x1);
            req.Attributes[1] = new TSVGFillAttribute(TSVGFillAttributeName.ShowFullPaths, y1);
            req.Attributes[2] = new TSVGFillAttribute(TSVGFillAttributeName.Holes, x2);
            req.Attributes[3] = new TSVGFillAttribute(TSVGFillAttributeName.IgnoredObject, y2);
            req.Attributes[4] = new TSVGFillAttribute(TSVGFillAttributeName.CancelMessages, width);
            req.Attributes[5] = new TSVGFillAttribute(TSVGFillAttributeName.Local, color);
            req.Attributes[6] = new TSVGFillAttribute(TSVGFillAttributeName.MaxSpin, color.A / 255.0);

            return req;
        }

        /// <summary>
        /// Turns the hatch definition for a style into SVG shapes in the foreground color, over a
        /// background rect that covers the whole scaled tile.
        /// </summary>
        private static TSVGFillElement[] CreateHatchElements(TUIHatchStyle hatchStyle, TUIColor foreground, TUIColor background)
        {
            List<TSVGFillElement>  elements = new List<TSVGFillElement>();
            TUIHatchDef def = TUIHatchFactory.GetHatch(hatchStyle);

            // Every hatch coordinate is scaled by 0.8, so a MatrixSize of 8 gives a tile 6.4 units
            // wide.
            double ratio = 0.8;

            double patternSize = def.MatrixSize * ratio;
            for (int i = 0; i < def.Command.Length; i++)
            {
                TUIHatchCommand cmd = def.Command[i];
                // Commands with any other action add nothing.
                switch (cmd.Action)
                {
                    case TUIHatchAction.Rectangle:
                        // Y is flipped within the matrix: Y 0 and Height 2 in an 8-unit matrix
                        // give a top of (8 - 0 - 2) * 0.8 = 4.8.
                        AddRect(elements, foreground, new TUIRectangle(cmd.Rect.X * ratio, (def.MatrixSize - cmd.Rect.Y - cmd.Rect.Height) * ratio, cmd.Rect.Width * ratio, cmd.Rect.Height * ratio));
                        break;

                    case TUIHatchAction.Line:
                        // For lines, Rect holds the two ends: Left and Top are the start, while
                        // Width and Height are the end point's x and y. Each y is flipped as
                        // MatrixSize minus the value.
                        AddLine(elements, foreground, cmd.LineWidth * ratio, cmd.Rect.Left * ratio, (def.MatrixSize - cmd.Rect.Top) * ratio, cmd.Rect.Width * ratio, (def.MatrixSize - cmd.Rect.Height) * ratio);
                        break;

                }
            }
            // The background rect is inserted after the loop at index 0, so it comes before every
            // hatch mark and SlopesEqual finds it as Children[0].
            elements.Insert(0, CreateRect(background, new TUIRectangle(0, 0, patternSize, patternSize)));
            return elements.ToArray();
        }

        internal string VisitOrderBy(int formatRaw)
        {
            // Same format as the clip ids: the prefix, "fill", and the number padded to at least
            // two digits.
            return IdPrefix + "fill" + formatRaw.ToString("00");
        }
     
        public TSVGFillDefinition this[int idx] { get { return FillList[idx]; } }
    }

    /// <summary>
    /// Key for a fill definition: the outer element plus its children. TSVGFillElement equality decides
    /// whether two fills share an id.
    /// </summary>
    internal struct TSVGFillDefinition
    {
        public TSVGFillElement Element;
        public TSVGFillElement[] Children;

        #region Eq
        /// <summary>
        /// Equal when the outer elements match and the children match one by one in order. Both
        /// Children arrays must be non-null, since their Length is read.
        /// </summary>
        public static bool operator ==(TSVGFillDefinition x, TSVGFillDefinition y)
        {
            if (x.Element != y.Element)
                return false;

            if (x.Children.Length != y.Children.Length)
                return false;

            for (int i = 0; i < x.Children.Length; i++)
            {
                if (x.Children[i] != y.Children[i])
                    return false;
            }

            return true;
        }
        public static bool operator !=(TSVGFillDefinition x, TSVGFillDefinition y)
        {
            return !(x == y);
        }
        public override bool Equals(object obj)
        {
            if (!(obj is TSVGFillDefinition))
                return false;

            return ((TSVGFillDefinition)obj) == this;
        }
        /// <summary>
        /// Hashes the contents of the child array, as == compares them.
        /// </summary>
        public override int GetHashCode()
        {
            // Children is copied into an object[] before hashing, so the child contents go into
            // the hash, consistent with how == compares them.
            object[] stops = new object[Children.Length];
            Array.Copy(Children, stops, Children.Length);
            return HashCombiner.FromStream(Element.GetHashCode(), HashCombiner.ValidateFloat(stops));
        }

        #endregion
    }

}
