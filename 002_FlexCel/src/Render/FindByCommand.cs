/*
 * Turns gradient, texture and hatch brushes into SVG-style element trees, each a NetworkUser
 * holding a root element and its children, and hands out a string id for each. Every builder
 * assembles its tree and passes it to GetFillId, which looks it up by value in FillIds. An equal
 * tree seen before gets its earlier id, and a new one is appended to Fills. Ids are 1-based in
 * creation order, while the indexer reads Fills 0-based, so the fill whose id ends in "01" is
 * this[0].
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class FindByCommand
    {
        #region Privates

        /// <summary>
        /// Put in front of every generated id so ids from separate instances can be told apart.
        /// </summary>
        private readonly string IdPrefix;

        /// <summary>
        /// Maps each distinct fill, compared by value, to its 1-based position in Fills.
        /// </summary>
        private readonly Dictionary<NetworkUser, int>
            FillIds = new Dictionary<NetworkUser, int>();
        /// <summary>
        /// Distinct fills in first-seen order; position i holds the fill whose id number is i + 1.
        /// </summary>
        private readonly List<NetworkUser> Fills 
            = new List<NetworkUser>();
        #endregion

        #region Constructors

        internal FindByCommand(string prefix)
        {
            // A null prefix becomes empty, so ids then start directly with "fill".
            IdPrefix = prefix ?? "";
        }

        #endregion

        #region Properties
        /// <summary>
        /// Number of distinct fills registered so far, which is also the highest id number handed
        /// out.
        /// </summary>
        public int OpenRecent => Fills.Count;
        #endregion

        /// <summary>
        /// Returns the existing id for a fill equal to one already registered, otherwise registers
        /// it and returns a new id.
        /// </summary>
        private string GetFillId(NetworkUser fill)
        {

            if (FillIds.TryGetValue(fill, out int index))
            {
                return GeneratedSqlIs(index);
            }
            else
            {
                Fills.Add(fill);
                // Count is read after Add, so the first fill gets 1, not 0.
                FillIds[fill] = Fills.Count;
                return GeneratedSqlIs(Fills.Count);
            }


        }

        /// <summary>
        /// Builds one "stop" element per blend entry with offset, color and opacity attributes in
        /// that order. With reverse set, entry i is written to slot Count - i - 1 with offset 1 -
        /// Position, so for 3 entries the entry at position 0.2 lands last with offset 0.8. Opacity
        /// is alpha / 255, so A = 128 gives about 0.502.
        /// </summary>
        private static LayoutParser[] CreateStops(TUIColorBlend blend, bool reverse)
        {

            LayoutParser[] stop = new LayoutParser[blend.Count];
            for (int i = 0; i < stop.Length; i++)
            {
                int index = reverse ? stop.Length - i - 1 : i;

                stop[index] = new LayoutParser();
                stop[index].Output = "stop";
                stop[index].Linsiz = new TSVGFillAttribute[3];
                double offset = reverse ? (1 - blend[i].Position) : blend[i].Position;
                stop[index].Linsiz[0] = new TSVGFillAttribute(Reporting.ProcessingLag, offset);
                stop[index].Linsiz[1] = new TSVGFillAttribute(Reporting.Event7prepare, blend[i].Color);
                stop[index].Linsiz[2] = new TSVGFillAttribute(Reporting.Instructions, blend[i].Color.A / 255d);
            }

            return stop;
        }

        /// <summary>
        /// True unless the first six entries are exactly the identity matrix 1,0,0,1,0,0; the array
        /// needs at least six elements.
        /// </summary>
        private static bool HasTransform(double[] m)
        {
            return m[0] != 1 || m[1] != 0 || m[2] != 0 || m[3] != 1 || m[4] != 0 || m[5] != 0;
        }

        /// <summary>
        /// Writes "matrix(" followed by every entry through Actions.IntToHex, separated by single
        /// spaces, and then ")".
        /// </summary>
        private static string MatrixToString(double[] m)
        {
            var sb = new System.Text.StringBuilder("matrix(");

            for (int i = 0; i < m.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(Actions.IntToHex(m[i]));
            }
            sb.Append(')');

            return sb.ToString();
        }

        /// <summary>
        /// Builds a linearGradient running horizontally across the brush rectangle at its vertical
        /// middle: with Top 10 and Bottom 30 both end points get y = 20.
        /// </summary>
        internal string MixinsArgs(TUILinearGradientBrush brush)
        {
            var lg = new NetworkUser();

            lg.Ldtoken = new LayoutParser();
            lg.Ldtoken.Output = "linearGradient";
            // The transform attribute is added only for a non-identity matrix. The array is
            // therefore one slot shorter without it, and equal brushes still produce equal
            // attribute arrays.
            if (HasTransform(brush.TransformElements))
            {
                lg.Ldtoken.Linsiz = new TSVGFillAttribute[6];
                double y = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
                lg.Ldtoken.Linsiz[0] = new TSVGFillAttribute(Reporting.MaxQueueSize, brush.Rectangle.Left);
                lg.Ldtoken.Linsiz[1] = new TSVGFillAttribute(Reporting.ImplAttributes, y);
                lg.Ldtoken.Linsiz[2] = new TSVGFillAttribute(Reporting.HttpUserAgent, brush.Rectangle.Right);
                lg.Ldtoken.Linsiz[3] = new TSVGFillAttribute(Reporting.DELEGATE, y);
                lg.Ldtoken.Linsiz[4] = new TSVGFillAttribute(Reporting.CurBufPages, MatrixToString(brush.TransformElements));
                lg.Ldtoken.Linsiz[5] = new TSVGFillAttribute(Reporting.InstanceExpr, "userSpaceOnUse");
            }
            else
            {
                lg.Ldtoken.Linsiz = new TSVGFillAttribute[5];
                double y = (brush.Rectangle.Top + brush.Rectangle.Bottom) / 2;
                lg.Ldtoken.Linsiz[0] = new TSVGFillAttribute(Reporting.MaxQueueSize, brush.Rectangle.Left);
                lg.Ldtoken.Linsiz[1] = new TSVGFillAttribute(Reporting.ImplAttributes, y);
                lg.Ldtoken.Linsiz[2] = new TSVGFillAttribute(Reporting.HttpUserAgent, brush.Rectangle.Right);
                lg.Ldtoken.Linsiz[3] = new TSVGFillAttribute(Reporting.DELEGATE, y);
                lg.Ldtoken.Linsiz[4] = new TSVGFillAttribute(Reporting.InstanceExpr, "userSpaceOnUse");
            }

            lg.PrepareTimeout = CreateStops(brush.InterpolationColors, false);
            return GetFillId(lg);
        }

        /// <summary>
        /// Builds a radialGradient centered on the brush center point, with its stops reversed so
        /// that offset 0 of the blend ends up at the outer edge.
        /// </summary>
        internal string TryDestruct(TUIPathGradientBrush brush)
        {
            var rg = new NetworkUser();

            rg.Ldtoken = new LayoutParser();
            rg.Ldtoken.Output = "radialGradient";
            // The transform goes in the last slot (4) when present, and slots 0 to 3 are filled
            // below in both cases.
            if (HasTransform(brush.TransformElements))
            {
                rg.Ldtoken.Linsiz = new TSVGFillAttribute[5];
                rg.Ldtoken.Linsiz[4] = new TSVGFillAttribute(Reporting.CurBufPages, MatrixToString(brush.TransformElements));
            }
            else
            {
                rg.Ldtoken.Linsiz = new TSVGFillAttribute[4];
            }

            rg.Ldtoken.Linsiz[0] = new TSVGFillAttribute(Reporting.InstanceExpr, "userSpaceOnUse");
            rg.Ldtoken.Linsiz[1] = new TSVGFillAttribute(Reporting.MODIFIER, brush.CenterPoint.X);
            rg.Ldtoken.Linsiz[2] = new TSVGFillAttribute(Reporting.WindowInput, brush.CenterPoint.Y);
            double r = GetRadius(brush);

            rg.Ldtoken.Linsiz[3] = new TSVGFillAttribute(Reporting.Required32Bit, r);
            rg.PrepareTimeout = CreateStops(brush.InterpolationColors, true);
            return GetFillId(rg);
        }

        /// <summary>
        /// Gives the distance from the brush center point to the farthest corner of the rectangle,
        /// so the circle covers the whole rectangle. Example: rectangle 0,0,100,50 with center
        /// point (70,25) gives x = 50 + 20 = 70 and y = 25 + 0 = 25, so r = sqrt(5525), about 74.3.
        /// </summary>
        private static double GetRadius(TUIPathGradientBrush brush)
        {
            TUIRectangle rect = brush.Rectangle;
            var cen = new TPointF(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            double x = rect.Width / 2 + System.Math.Abs(cen.X - brush.CenterPoint.X);
            double y = rect.Height / 2 + System.Math.Abs(cen.Y - brush.CenterPoint.Y);

            return System.Math.Sqrt(System.Math.Pow(x, 2) + System.Math.Pow(y, 2));
        }

        /// <summary>
        /// Builds a pattern tile the size of the brush image at 0,0, holding a single image child
        /// drawn at the same size.
        /// </summary>
        internal string AddMemberMap(TUITextureBrush brush)
        {
            var tb = new NetworkUser();

            tb.Ldtoken = new LayoutParser();
            tb.Ldtoken.Output = "pattern";
            // With a transform the pattern gets six attributes and the matrix goes last.
            if (HasTransform(brush.TransformElements))
            {
                tb.Ldtoken.Linsiz = new TSVGFillAttribute[6];
                tb.Ldtoken.Linsiz[5] = new TSVGFillAttribute(Reporting.ViewResolver, MatrixToString(brush.TransformElements));
            }
            else
            {
                tb.Ldtoken.Linsiz = new TSVGFillAttribute[5];
            }

            tb.Ldtoken.Linsiz[0] = new TSVGFillAttribute(Reporting.PtrType, 0d);
            tb.Ldtoken.Linsiz[1] = new TSVGFillAttribute(Reporting.DoRTBootstrap, 0d);
            tb.Ldtoken.Linsiz[2] = new TSVGFillAttribute(Reporting.BitsPerDigit, brush.Image.Width);
            tb.Ldtoken.Linsiz[3] = new TSVGFillAttribute(Reporting.GcRequested, brush.Image.Height);
            tb.Ldtoken.Linsiz[4] = new TSVGFillAttribute(Reporting.CreatedTime, "userSpaceOnUse");
            // The child element is created before the image string is known. If ExecuteCommand
            // returns null, the child keeps its unset default fields.
            tb.PrepareTimeout = new LayoutParser[] { new LayoutParser()  };
            string image = Actions.ExecuteCommand(false, brush.Image, null, -1L, false);
            if (image != null)
            {
                tb.PrepareTimeout[0].Output = "image";
                tb.PrepareTimeout[0].Linsiz = new TSVGFillAttribute[5];
                tb.PrepareTimeout[0].Linsiz[0] = new TSVGFillAttribute(Reporting.PtrType, 0d);
                tb.PrepareTimeout[0].Linsiz[1] = new TSVGFillAttribute(Reporting.DoRTBootstrap, 0d);
                tb.PrepareTimeout[0].Linsiz[2] = new TSVGFillAttribute(Reporting.BitsPerDigit, brush.Image.Width);
                tb.PrepareTimeout[0].Linsiz[3] = new TSVGFillAttribute(Reporting.GcRequested, brush.Image.Height);
                tb.PrepareTimeout[0].Linsiz[4] = new TSVGFillAttribute(Reporting.Culture, image);
            }

            return GetFillId(tb);
        }

        /// <summary>
        /// Builds a pattern from the hatch drawing and reuses the background rectangle's x, y,
        /// width and height as the pattern's own position and size, so the tile is exactly one
        /// hatch cell.
        /// </summary>
        internal string PostDefault(TUIHatchBrush brush)
        {
            var hb = new NetworkUser();
            hb.Ldtoken = new LayoutParser();
            hb.Ldtoken.Output = "pattern";

            hb.PrepareTimeout = CreateHatchPattern(brush.HatchStyle, brush.ForegroundColor, brush.BackgroundColor);
            hb.Ldtoken.Linsiz = new TSVGFillAttribute[5];
            hb.Ldtoken.Linsiz[0] = new TSVGFillAttribute(Reporting.CreatedTime, "userSpaceOnUse");
            // CreateHatchPattern always puts the background rectangle first, which is what makes
            // index 0 valid here.
            LayoutParser rect_bg = hb.PrepareTimeout[0];
            for (int i = 0; i < 4; i++)
            {
                hb.Ldtoken.Linsiz[i + 1] = rect_bg.Linsiz[i];
            }

            return GetFillId(hb);
        }

        private static void AddRect(List<LayoutParser> items, TUIColor color, TUIRectangle rect)
        {
            LayoutParser item = CreateRect(color, rect);

            items.Add(item);
        }

        /// <summary>
        /// Makes a "rect" element with x, y, width, height, color and opacity (alpha / 255), in
        /// that order.
        /// </summary>
        private static LayoutParser CreateRect(TUIColor color, TUIRectangle rect)
        {
            LayoutParser item = new LayoutParser();
            item.Output = "rect";
            item.Linsiz = new TSVGFillAttribute[6];
            item.Linsiz[0] = new TSVGFillAttribute(Reporting.PtrType, rect.X);
            item.Linsiz[1] = new TSVGFillAttribute(Reporting.DoRTBootstrap, rect.Y);
            item.Linsiz[2] = new TSVGFillAttribute(Reporting.BitsPerDigit, rect.Width);
            item.Linsiz[3] = new TSVGFillAttribute(Reporting.GcRequested, rect.Height);
            item.Linsiz[4] = new TSVGFillAttribute(Reporting.ResolveLinkTos, color);
            item.Linsiz[5] = new TSVGFillAttribute(Reporting.Installers, color.A / 255d);
            return item;
        }



        private static void AddLine(List<LayoutParser> items, TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)

        {
            LayoutParser item = CreateLine(color, lineWidth, x1, y1, x2, y2);

            items.Add(item);
        }

        /// <summary>
        /// Makes a "line" element with both end points, the width, the color and the opacity (alpha
        /// / 255), in that order.
        /// </summary>
        private static LayoutParser CreateLine(TUIColor color, double lineWidth, double x1, double y1, double x2, double y2)
        {
            LayoutParser item = new LayoutParser();
            item.Output = "line";
            item.Linsiz = new TSVGFillAttribute[7];
            item.Linsiz[0] = new TSVGFillAttribute(Reporting.MaxQueueSize, x1);
            item.Linsiz[1] = new TSVGFillAttribute(Reporting.ImplAttributes, y1);
            item.Linsiz[2] = new TSVGFillAttribute(Reporting.HttpUserAgent, x2);
            item.Linsiz[3] = new TSVGFillAttribute(Reporting.DELEGATE, y2);
            item.Linsiz[4] = new TSVGFillAttribute(Reporting.CellRenderer, lineWidth);
            item.Linsiz[5] = new TSVGFillAttribute(Reporting.DocumentPane, color);
            item.Linsiz[6] = new TSVGFillAttribute(Reporting.StateInEquals, color.A / 255d);
            return item;
        }

        /// <summary>
        /// Scales every hatch command by 0.8 and flips it vertically inside a cell of MatrixSize
        /// units. Commands whose action is neither Rectangle nor Line are skipped.
        /// </summary>
        private static LayoutParser[] CreateHatchPattern(TUIHatchStyle hatchStyle, TUIColor foreColor, TUIColor backColor)
        {
            List<LayoutParser> items = new List<LayoutParser>();
            TUIHatchDef hd = TUIHatchFactory.GetHatch(hatchStyle);
            double size = 0.8;
            double res = hd.MatrixSize * size;
            for (int i = 0; i < hd.Command.Length; i++)
            {
                TUIHatchCommand cmd = hd.Command[i];

                switch (cmd.Action)
                {
                    case TUIHatchAction.Rectangle:
                        // Flips the rectangle vertically: with MatrixSize 8, Y 1 and Height 2, the
                        // top becomes (8 - 1 - 2) * 0.8 = 4.
                        AddRect(items, foreColor, new TUIRectangle(cmd.Rect.X * size, (hd.MatrixSize - cmd.Rect.Y - cmd.Rect.Height) * size, cmd.Rect.Width * size, cmd.Rect.Height * size));
                        break;

                    case TUIHatchAction.Line:
                        // For lines, Rect carries the end points: Left and Top give the start, and
                        // Width and Height give the end x and y. Both y values are flipped against
                        // MatrixSize.
                        AddLine(items, foreColor, cmd.LineWidth * size , cmd.Rect.Left * size, (hd.MatrixSize - cmd.Rect.Top) * size, cmd.Rect.Width * size, (hd.MatrixSize - cmd.Rect.Height) * size);
                        break;
                }
            }

            // The background is inserted at index 0 after the loop so that it is drawn beneath the
            // hatch marks and PostDefault can find it first. Its size is res, so MatrixSize 8
            // gives a 6.4 square.
            items.Insert(0, CreateRect(backColor, new TUIRectangle(0, 0, res, res)));

            return items.ToArray();
        }
        /// <summary>
        /// Formats the id with at least two digits: prefix "p" and index 3 give "pfill03", while
        /// index 123 gives "pfill123".
        /// </summary>
        internal string GeneratedSqlIs(int index)
        {
            return IdPrefix + "fill" + index.ToString("00");
        }

        /// <summary>
        /// The index is 0-based, one less than the number in the fill's id.
        /// </summary>
        public NetworkUser this[int index]
        {
            get
            {
                return Fills[index];
            }
        }
    }

}
