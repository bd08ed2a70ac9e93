/*
 * Turns linear, path, texture and hatch brushes into SVG fill definitions (linearGradient,
 * radialGradient or pattern) and returns an id for each. Each builder makes a new ArrayNode, fills
 * its header element SnNewFPO with TSVGFillAttribute values and its children SubLoaders with
 * DockItem elements, then registers it through GetFillId. GetFillId numbers nodes from 1 in
 * insertion order and prefixes them with the id prefix. RawValue and the 0-based indexer let a
 * caller read the registered nodes back later.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{
    internal class PowerProfiles
    {
        private readonly string Prefix;
        /// <summary>
        /// FillIndex maps a node to its 1-based number, while FillList keeps insertion order, so
        /// number N is stored at FillList[N-1].
        /// </summary>
        private readonly Dictionary<ArrayNode, int> FillIndex = new Dictionary<ArrayNode, int>();
        private readonly List<ArrayNode> FillList = new List<ArrayNode>();


        internal PowerProfiles(string IdPrefix)
        {
            // A null prefix becomes empty, so ids then start directly with "fill".
            if (IdPrefix == null) Prefix = ""; else Prefix = IdPrefix;
        }

        public int RawValue
        {
            get { return FillList.Count; }
        }


        /// <summary>
        /// A node already in FillIndex gets its existing number back. Otherwise it is appended and
        /// numbered by the new count, so the third new node becomes prefix + "fill03".
        /// </summary>
        private string GetFillId(ArrayNode Fill)
        {
            int Result;
            if (FillIndex.TryGetValue(Fill, out Result)) return ReadRecordType(Result);

            FillList.Add(Fill);
            FillIndex[Fill] = FillList.Count;
            return ReadRecordType(FillList.Count);
        }

        /// <summary>
        /// Builds one "stop" element per blend entry, carrying offset, color and opacity. When
        /// Reversed is set, both slot order and offsets are mirrored: entry i goes to slot
        /// Count-1-i with offset 1-position. Blend positions 0, 0.3 and 1 therefore come out as
        /// offsets 0, 0.7 and 1, still ascending.
        /// </summary>
        private DockItem[] GetStops(FlexCel.Core.TUIColorBlend Blend, bool Reversed)
        {
            DockItem[] Result = new DockItem[Blend.Count];
            for (int i = 0; i < Result.Length; i++)
            {
                int Idx = Reversed ? Result.Length - i - 1 : i;
                Result[Idx] = new DockItem();
                Result[Idx].LocationResult = "stop";
                Result[Idx].CreateHandler = new TSVGFillAttribute[3];

                double p = Reversed ? 1 - Blend[i].Position : Blend[i].Position;
                Result[Idx].CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.PopupHeight, p);
                Result[Idx].CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.Semantics, Blend[i].Color);
                // Alpha 0..255 becomes an opacity of 0..1; for example, 128 gives about 0.502.
                Result[Idx].CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.BlockComment, Blend[i].Color.A / 255.0);

            }
            return Result;
        }

        /// <summary>
        /// Compares against the identity [1,0,0,1,0,0] in six-element order, so Matrix must hold at
        /// least six entries.
        /// </summary>
        private bool HasTransform(double[] Matrix)
        {
            return Matrix[0] != 1 || Matrix[1] != 0 || Matrix[2] != 0 || Matrix[3] != 1 || Matrix[4] != 0 || Matrix[5] != 0;
        }

        /// <summary>
        /// Joins every entry, formatted by LocalVarSig.AddBeforeStart, with single spaces inside
        /// "matrix(" and ")".
        /// </summary>
        private string GetMatrixString(double[] Matrix)
        {
            StringBuilder sb = new StringBuilder("matrix(");
            for (int i = 0; i < Matrix.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(LocalVarSig.AddBeforeStart(Matrix[i]));
            }
            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// Builds a linear gradient in user-space units whose stops keep the blend's order. The
        /// optional matrix makes the header six attributes instead of five.
        /// </summary>
        internal string ReleaseLease(TUILinearGradientBrush Brush)
        {
            ArrayNode Result;
            Result = new ArrayNode();
            Result.SnNewFPO = new DockItem();
            Result.SnNewFPO.LocationResult = "linearGradient";

            // The gradient line runs horizontally across the rectangle at its vertical midpoint,
            // in user space; with a transform, the matrix rotates it.
            if (HasTransform(Brush.TransformElements))
            {

                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[6];
                // For a rectangle with Top 10 and Bottom 30, Medium is 20, giving endpoints (Left,
                // 20) and (Right, 20).
                double Medium = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2;
                Result.SnNewFPO.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.BestCandidate, Brush.Rectangle.Left);
                Result.SnNewFPO.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.H0123Terms, Medium);
                Result.SnNewFPO.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.OnPrepared, Brush.Rectangle.Right);
                Result.SnNewFPO.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.Aliases, Medium);
                Result.SnNewFPO.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.Escaped, GetMatrixString(Brush.TransformElements));
                Result.SnNewFPO.CreateHandler[5] = new TSVGFillAttribute(DtoChildObject.InitCollection, "userSpaceOnUse");
            }
            else
            {
                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[5];
                double Medium = (Brush.Rectangle.Top + Brush.Rectangle.Bottom) / 2;
                Result.SnNewFPO.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.BestCandidate, Brush.Rectangle.Left);
                Result.SnNewFPO.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.H0123Terms, Medium);
                Result.SnNewFPO.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.OnPrepared, Brush.Rectangle.Right);
                Result.SnNewFPO.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.Aliases, Medium);
                Result.SnNewFPO.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.InitCollection, "userSpaceOnUse");
            }

            Result.SubLoaders = GetStops(Brush.InterpolationColors, false);

            return GetFillId(Result);
        }

        /// <summary>
        /// Builds a radial gradient centered on the brush's CenterPoint in user-space units. SVG
        /// radial offsets run from the center (0) out to the radius (1), so reversing the stops
        /// puts blend position 1 at the center and position 0 at the outer edge.
        /// </summary>
        internal string Modify(TUIPathGradientBrush Brush)
        {
            ArrayNode Result;
            Result = new ArrayNode();
            Result.SnNewFPO = new DockItem();
            Result.SnNewFPO.LocationResult = "radialGradient";


            if (HasTransform(Brush.TransformElements))
            {
                // The matrix goes in the last slot so the units, center and radius keep slots 0
                // to 3 in both branches.
                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[5];
                Result.SnNewFPO.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.Escaped, GetMatrixString(Brush.TransformElements));
            }
            else
            {
                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[4];
            }


            Result.SnNewFPO.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.InitCollection, "userSpaceOnUse");
            Result.SnNewFPO.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.Postfixes, Brush.CenterPoint.X);
            Result.SnNewFPO.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.NiCompiler, Brush.CenterPoint.Y);

            // The radius reaches the rectangle corner farthest from the center point, so the whole
            // rectangle is covered by the gradient.
            double Radius = GetRadius(Brush);
            Result.SnNewFPO.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.Associations, Radius);

            Result.SubLoaders = GetStops(Brush.InterpolationColors, true);

            return GetFillId(Result);
        }

        /// <summary>
        /// Each half-size is enlarged by how far the center point lies from the rectangle's middle,
        /// and the result is the diagonal. For a rectangle 0,0,100,50 with center (60,25), the
        /// middle is (50,25), w is 60 and h is 25, giving sqrt(3600+625) = 65, the distance to
        /// corner (0,0).
        /// </summary>
        private static double GetRadius(TUIPathGradientBrush Brush)
        {
            TUIRectangle br = Brush.Rectangle;
            // Despite its name, focus is the rectangle's geometric middle, not a brush property.
            TPointF focus = new TPointF(br.X + br.Width / 2, br.Y + br.Height / 2);
            double w = br.Width / 2 + Math.Abs(focus.X - Brush.CenterPoint.X);
            double h = br.Height / 2 + Math.Abs(focus.Y - Brush.CenterPoint.Y);
            return Math.Sqrt(Math.Pow(w, 2) + Math.Pow(h, 2));
        }

        /// <summary>
        /// Builds a pattern tile at the origin, sized to the image, holding one child that draws
        /// the image at the same size. The optional matrix goes in slot 5 and uses a different
        /// attribute key from the gradients' matrix.
        /// </summary>
        internal string CallReset(TUITextureBrush Brush)
        {
            ArrayNode Result;
            Result = new ArrayNode();
            Result.SnNewFPO = new DockItem();
            Result.SnNewFPO.LocationResult = "pattern";


            if (HasTransform(Brush.TransformElements))
            {
                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[6];
                Result.SnNewFPO.CreateHandler[5] = new TSVGFillAttribute(DtoChildObject.FInlSpec, GetMatrixString(Brush.TransformElements));
            }
            else
            {
                Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[5];
            }

            Result.SnNewFPO.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.Sha1Secret, 0.0);
            Result.SnNewFPO.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.SwitchProxy, 0.0);
            Result.SnNewFPO.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.InvalidMarker, Brush.Image.Width);
            Result.SnNewFPO.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.EndNode, Brush.Image.Height);
            Result.SnNewFPO.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.ArrayAccess, "userSpaceOnUse");

            Result.SubLoaders = new DockItem[1];
            Result.SubLoaders[0] = new DockItem();

            // The child only becomes an "image" element when this call returns a name. On null,
            // the child DockItem stays in SubLoaders with no tag name or attributes set.
            string innerFileName = LocalVarSig.SetError(false, Brush.Image, null, -1, false);
            if (innerFileName != null)
            {
                Result.SubLoaders[0].LocationResult = "image";
                Result.SubLoaders[0].CreateHandler = new TSVGFillAttribute[5];
                Result.SubLoaders[0].CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.Sha1Secret, 0.0);
                Result.SubLoaders[0].CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.SwitchProxy, 0.0);
                Result.SubLoaders[0].CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.InvalidMarker, Brush.Image.Width);
                Result.SubLoaders[0].CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.EndNode, Brush.Image.Height);
                Result.SubLoaders[0].CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.ByNameLookup, innerFileName);
            }

            return GetFillId(Result);
        }

        /// <summary>
        /// Builds a hatch pattern. GetHatchItems must run before the header is filled, because the
        /// header copies its four geometry attributes from the first child.
        /// </summary>
        internal string TestIdentifier(TUIHatchBrush Brush)
        {
            ArrayNode Result;
            Result = new ArrayNode();
            Result.SnNewFPO = new DockItem();
            Result.SnNewFPO.LocationResult = "pattern";

            Result.SubLoaders = GetHatchItems(Brush.HatchStyle, Brush.ForegroundColor, Brush.BackgroundColor);

            Result.SnNewFPO.CreateHandler = new TSVGFillAttribute[5];
            Result.SnNewFPO.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.ArrayAccess, "userSpaceOnUse");
            // GetHatchItems always inserts the background rect at index 0, with x, y, width and
            // height in slots 0 to 3. The tile is therefore Size by Size at the origin.
            DockItem inner = Result.SubLoaders[0];
            for (int i = 0; i < 4; i++)
            {
                Result.SnNewFPO.CreateHandler[1 + i] = inner.CreateHandler[i];
            }
            return GetFillId(Result);
        }

        private void AddRect(System.Collections.Generic.List<DockItem> Items, TUIColor FillColor, TUIRectangle Coords)
        {
            DockItem Item = CreateRect(FillColor, Coords);
            Items.Add(Item);
        }

        /// <summary>
        /// Kept separate from AddRect so GetHatchItems can build the background rect and insert it
        /// at the front instead of appending it.
        /// </summary>
        private static DockItem CreateRect(TUIColor FillColor, TUIRectangle Coords)
        {
            DockItem Item;
            Item = new DockItem();
            Item.LocationResult = "rect";
            Item.CreateHandler = new TSVGFillAttribute[6];
            Item.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.Sha1Secret, Coords.X);
            Item.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.SwitchProxy, Coords.Y);
            Item.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.InvalidMarker, Coords.Width);
            Item.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.EndNode, Coords.Height);
            Item.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.BlockElement, FillColor);
            // Both fill color and opacity are set, with alpha scaled to 0..1 as for gradient
            // stops.
            Item.CreateHandler[5] = new TSVGFillAttribute(DtoChildObject.ContainerJobs, FillColor.A / 255.0);
            return Item;
        }



        private void AddLine(System.Collections.Generic.List<DockItem> Items, TUIColor LineColor, double LineWidth, double X1, double Y1, double X2, double Y2)
        {
            DockItem Item = CreateLine(LineColor, LineWidth, X1, Y1, X2, Y2);
            Items.Add(Item);
        }

        /// <summary>
        /// Builds a "line" element with its two endpoints, stroke width, stroke color and stroke
        /// opacity scaled from alpha.
        /// </summary>
        private static DockItem CreateLine(TUIColor LineColor, double LineWidth, double X1, double Y1, double X2, double Y2)
        {
            DockItem Item;
            Item = new DockItem();
            Item.LocationResult = "line";
            Item.CreateHandler = new TSVGFillAttribute[7];
            Item.CreateHandler[0] = new TSVGFillAttribute(DtoChildObject.BestCandidate, X1);
            Item.CreateHandler[1] = new TSVGFillAttribute(DtoChildObject.H0123Terms, Y1);
            Item.CreateHandler[2] = new TSVGFillAttribute(DtoChildObject.OnPrepared, X2);
            Item.CreateHandler[3] = new TSVGFillAttribute(DtoChildObject.Aliases, Y2);
            Item.CreateHandler[4] = new TSVGFillAttribute(DtoChildObject.SharedKey, LineWidth);
            Item.CreateHandler[5] = new TSVGFillAttribute(DtoChildObject.CenterBefore, LineColor);
            Item.CreateHandler[6] = new TSVGFillAttribute(DtoChildObject.CaretBrush, LineColor.A / 255.0);
            return Item;
        }

        /// <summary>
        /// Converts the hatch definition's commands into rect and line elements, scaled by 0.8 and
        /// mirrored vertically within the MatrixSize square. Commands whose action is neither
        /// Rectangle nor Line add nothing.
        /// </summary>
        private DockItem[] GetHatchItems(TUIHatchStyle Style, TUIColor ForeColor, TUIColor BackColor)
        {
            List<DockItem> Result = new List<DockItem>();
            TUIHatchDef HatchDef = TUIHatchFactory.GetHatch(Style);

            double Scale = 0.8;
            double Size = HatchDef.MatrixSize * Scale;

            for (int i = 0; i < HatchDef.Command.Length; i++)
            {
                TUIHatchCommand HatchCommand = HatchDef.Command[i];
                switch (HatchCommand.Action)
                {
                    case TUIHatchAction.Rectangle:
                        // The Y flip places a rect's top at MatrixSize - Y - Height. With
                        // MatrixSize 8, Y 1 and Height 2, the top becomes (8-1-2)*0.8 = 4.
                        this.AddRect(Result, ForeColor, new TUIRectangle(HatchCommand.Rect.X * Scale, (HatchDef.MatrixSize - HatchCommand.Rect.Y - HatchCommand.Rect.Height) * Scale, HatchCommand.Rect.Width * Scale, HatchCommand.Rect.Height * Scale));
                        break;
                    case TUIHatchAction.Line:
                        // Here Rect holds two points rather than a size: (Left, Top) is the first
                        // endpoint and (Width, Height) is the second, both flipped on Y. With
                        // MatrixSize 8, Top 0 and Height 8, the endpoints run from y 6.4 to y 0.
                        this.AddLine(Result, ForeColor, HatchCommand.LineWidth * Scale, HatchCommand.Rect.Left * Scale, (HatchDef.MatrixSize - HatchCommand.Rect.Top) * Scale, HatchCommand.Rect.Width * Scale, (HatchDef.MatrixSize - HatchCommand.Rect.Height) * Scale);
                        break;
                }


            }
            // The background is inserted first so it paints beneath the hatch strokes, which SVG
            // draws in document order. TestIdentifier also depends on finding it at index 0.
            Result.Insert(0, CreateRect(BackColor, new TUIRectangle(0, 0, Size, Size)));
            return Result.ToArray();
        }

        /// <summary>
        /// The "00" format pads to at least two digits, so 7 gives "fill07" and 123 gives
        /// "fill123".
        /// </summary>
        internal string ReadRecordType(int Index)
        {
            return Prefix + "fill" + Index.ToString("00");
        }

        /// <summary>
        /// The index is 0-based, so the node with id "fill01" is at index 0.
        /// </summary>
        public ArrayNode this[int Index]
        {
            get { return FillList[Index]; }
        }
    }


}
