/*
 * Turns drawing calls into an SVG document written through an XmlWriter: text, lines, rectangles,
 * Bezier paths, polygons, images and hyperlinks each become SVG elements. Every transform and clip
 * opens a g element that stays open, and TagsOpen counts them, while mtx tracks the same
 * transforms as a matrix so Transform and GetMatrix can answer without reading the output.
 * SaveState and RestoreState push and pop pairs of tag count and matrix, and clips are undone by
 * closing the groups opened since the last save. Clip shapes and non-solid fills are referenced by
 * url(#id) as they are drawn, and they are written out in one defs block in FinishRenderer.
 * CreateSFormat pushes the base state. InicializeRenderer opens the root svg element, which
 * FinishRenderer closes.
 */
using System;
using System.Text;
using System.Xml;
using C = FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;
using System.IO;



namespace FlexCel.Render
{

	#region SampleWcf2
	internal class SampleWcf2: C.TBaseGraphics
	{
        /// <summary>
        /// Everything is written in call order, so an element's attributes must be written right
        /// after its start tag and before any text or child element.
        /// </summary>
        private readonly XmlWriter sw;
        /// <summary>
        /// Set by InicializeRenderer. PageRectPath reads it to build the page outline that exclude
        /// clips cut their shape out of.
        /// </summary>
        private C.TUISize sz;

        /// <summary>
        /// Holds the last rectangle given to SetClipReplace. It is Empty after intersect, shape or
        /// reset clips, so ClipBounds then reports Empty and SetClipReplace's same-rectangle
        /// shortcut cannot fire.
        /// </summary>
        private C.TUIRectangle clip = C.TUIRectangle.Empty;
        /// <summary>
        /// True while a clip group opened since the last reset may still be open. ResetClip and
        /// SetClipReplace only unwind saved state when it is set.
        /// </summary>
        private bool ClipIsPath;
        /// <summary>
        /// Counts the g elements opened for transforms and clips that are not yet closed. SaveState
        /// records it, and RestoreState closes everything above the recorded value.
        /// </summary>
        private int TagsOpen;
        private readonly SeatType Ng;
        /// <summary>
        /// WriteBrush gets the fill id of every non-solid brush from this object. FinishRenderer
        /// writes its entries, IsLastPage of them, into defs.
        /// </summary>
        private readonly OsFlavor Grm;
        /// <summary>
        /// When true, hyperlinks also get xlink:show="new".
        /// </summary>
        private readonly bool xlink;

        /// <summary>
        /// Saved pairs of open-tag count and matrix copy, pushed by SaveState and popped by
        /// RestoreState.
        /// </summary>
        private readonly Stack<ConverterList> stk = new Stack<ConverterList>();
        /// <summary>
        /// The six-element transform kept in step with every emitted transform group. It starts as
        /// the identity {1,0,0,1,0,0}.
        /// </summary>
        private double[] mtx;

        /// <summary>
        /// Namespace for href, title and show attributes. InicializeRenderer binds it to the xlink
        /// prefix on the root element.
        /// </summary>
        internal const string xlinkns = "http://www.w3.org/1999/xlink";

        /// <summary>
        /// Both id-giving helpers are built from fileName, and the matrix starts as the identity.
        /// </summary>
        internal SampleWcf2(XmlWriter streamWriter, string fileName, bool xlink)
		{
			sw = streamWriter;
            Ng = new SeatType(fileName);
            Grm = new OsFlavor(fileName);
            this.xlink = xlink;
            mtx = new[] { 1.0, 0, 0, 1, 0, 0 };
        }

        /// <summary>
        /// Resets the open-tag count and the matrix, then pushes this base state. ResetClip and
        /// SetClipReplace later pop and re-push it. Without it, their first RestoreState would pop
        /// an empty Stack and throw InvalidOperationException.
        /// </summary>
        public override void CreateSFormat()
		{
            base.CreateSFormat();
            TagsOpen = 0;
            mtx = new[] { 1.0, 0, 0, 1, 0, 0 };
            SaveState();
        }

        #region 2D Rendering
        /// <summary>
        /// Opens the root svg element. Each default attribute is written only when the caller gives
        /// no un-namespaced attribute with that name, and then every caller attribute is written.
        /// For a size of 595.3 by 841.9, the root gets viewBox "0 0 595.3 841.9", width "595.3pt"
        /// and height "841.9pt", so one user unit is one point.
        /// </summary>
        public void InicializeRenderer(string title, string description, C.TUISize size, IEnumerable<C.TSVGAttribute> svgAtt)
        {
            sz = size;
            sw.WriteStartElement("svg", "http://www.w3.org/2000/svg");
            // Binding the prefix on the root lets every later attribute in xlinkns be written with
            // the xlink prefix instead of a fresh declaration on each element.
            sw.WriteAttributeString("xmlns", "xlink", null, xlinkns);
            if (!HasAttribute(svgAtt, "version")) sw.WriteAttributeString("version", "1.1");

            if (!HasAttribute(svgAtt, "viewBox")) sw.WriteAttributeString("viewBox", "0 0 " + Convert(size.Width) + " " + Convert(size.Height));
            if (!HasAttribute(svgAtt, "width")) sw.WriteAttributeString("width", Convert(size.Width) + "pt");
            if (!HasAttribute(svgAtt, "height")) sw.WriteAttributeString("height", Convert(size.Height) + "pt");
            if (svgAtt != null)
            {
                // Caller attributes come after the defaults, so a namespaced attribute is written
                // even when a default with the same local name was already written.
                foreach (C.TSVGAttribute a in svgAtt)
                {
                    sw.WriteAttributeString(a.Name, a.Namespace, a.Value);
                }
            }
            // Title and desc go in as the first children of svg, before any drawing element.
            if (!string.IsNullOrEmpty(title))
            {
                sw.WriteElementString("title", title);
            }
            if (!string.IsNullOrEmpty(description))
            {
                sw.WriteElementString("desc", description);
            }

        }

        /// <summary>
        /// Matches only on name with an empty namespace. A null list counts as having no
        /// attributes.
        /// </summary>
        private static bool HasAttribute(IEnumerable<C.TSVGAttribute> attributes, string name)
        {
            if (attributes == null) return false;
            foreach (C.TSVGAttribute att in attributes)
            {
                if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
            }
            return false;
        }

        /// <summary>
        /// Closes every open group first, so defs lands directly inside svg after the drawing. Defs
        /// is written only when at least one clip shape or fill has been registered.
        /// </summary>
        public void FinishRenderer()
        {
            CloseMatrix(TagsOpen);
            if (Ng.RootElement > 0 || Grm.IsLastPage > 0)
            {
                sw.WriteStartElement("defs");
                WriteClipPaths();
                WriteGradients();
                sw.WriteEndElement();

            }
            sw.WriteEndElement();
        }

        /// <summary>
        /// Closes the innermost open elements and lowers the count. It must only run when those
        /// innermost elements are the counted g groups, because otherwise it would close a drawing
        /// element or the root. A count of zero writes nothing.
        /// </summary>
        private void CloseMatrix(int times)
        {
            for (int i = 0; i < times; i++)
            {
                sw.WriteEndElement();
            }
            TagsOpen -= times;
        }

        /// <summary>
        /// Returns the rectangle from SetClipReplace, or Empty when the active clip is a shape or
        /// an intersection.
        /// </summary>
        public override C.TUIRectangle ClipBounds
        {
            get { return clip; }
        }

        /// <summary>
        /// The emitted transform is rotate(-angle), and the tracked matrix uses cos and sin of
        /// -angle. Transform follows whatever convention RotateMatrix applies to those values.
        /// </summary>
        public override void Rotate(double centerX, double centerY, double angle)
        {
            // This group stays open until a RestoreState or FinishRenderer closes it, so
            // everything drawn afterwards is rotated.
            sw.WriteStartElement("g");
            TagsOpen++;
            // For center (100,50) and angle 30, the transform is "translate(100,50) rotate(-30)
            // translate(-100,-50)", which rotates about the center.
            sw.WriteAttributeString("transform", "translate(" + Convert(centerX) + "," + Convert(centerY) + ") rotate(" + Convert(-angle) + ") translate(" + Convert(-centerX) + "," + Convert(-centerY) + ")");

            // Converts degrees to radians and negates the angle to match the emitted
            // rotate(-angle). For angle 90, rx is -π/2, so a is about 0 and b is -1.
            double rx = -angle * Math.PI / 180;

            double a = Math.Cos(rx);
            double b = Math.Sin(rx);

            // Applies the same translate, rotate, translate order as the emitted string, so the
            // tracked matrix matches what the SVG viewer applies.
            TranslateMatrix(ref mtx, centerX, centerY);
            RotateMatrix(ref mtx, a, b);
            TranslateMatrix(ref mtx, -centerX, -centerY);
        }


        public override void Scale(double centerX, double centerY, double scaleX, double scaleY)
        {
            // Like Rotate, this opens a group that stays open until state is restored.
            sw.WriteStartElement("g");
            TagsOpen++;
            // For center (10,20) and scale 2,3, the point (10,20) stays where it is and other
            // points spread away from it.
            sw.WriteAttributeString("transform", "translate(" + Convert(centerX) + "," + Convert(centerY) + ") scale(" + Convert(scaleX) + "," + Convert(scaleY) + ") translate(" + Convert(-centerX) + "," + Convert(-centerY) + ")");

            TranslateMatrix(ref mtx, centerX, centerY);
            ScaleMatrix(ref mtx, scaleX, scaleY);
            TranslateMatrix(ref mtx, -centerX, -centerY);

        }

        /// <summary>
        /// Scales about the origin with one open group and one matrix update.
        /// </summary>
        public override void Scale(double sx, double sy)
        {
            sw.WriteStartElement("g");
            TagsOpen++;
            sw.WriteAttributeString("transform", "scale(" + Convert(sx) + "," + Convert(sy) + ")");

            ScaleMatrix(ref mtx, sx, sy);
        }

        /// <summary>
        /// Maps a point through every transform group currently open.
        /// </summary>
        public override C.TPointF Transform([C.byval] C.TPointF point)
        {
            return Transform(point, mtx);
        }

        /// <summary>
        /// Returns a copy, so a snapshot kept by SaveState does not change when the live matrix is
        /// updated later.
        /// </summary>
        public override double[] GetMatrix()
        {
            return (double[])mtx.Clone();
        }

        #region Render Info

        /// <summary>
        /// Formats with the invariant culture and at most four decimals, with no trailing zeros:
        /// 1.23456 gives "1.2346" and 2.0 gives "2". A tiny negative such as -0.00001 rounds to
        /// "-0", which is turned into "0".
        /// </summary>
        public static string Convert(double val)
        {
            string res = val.ToString("0.####", CultureInfo.InvariantCulture);
            if (res == "-0") return "0";
            return res;
        }

        /// <summary>
        /// Gives only the color text. Callers write alpha separately as an opacity attribute.
        /// </summary>
        public static string Convert(C.TUIColor c)
        {
            return C.THtmlColors.GetColor(c);
        }

        /// <summary>
        /// Joins the dash lengths with spaces, so [3,1] gives "3 1". A null dash array gives an
        /// empty string, which makes WritePen leave stroke-dasharray out.
        /// </summary>
        private static string GetDashes(C.TUIDashStyle ds, double penWidth, C.TLineCap penCap)
        {
            double[] dasharray = C.DashCalculator.GetDashStyle(ds, penWidth, penCap, true);
            if (dasharray == null) return string.Empty;

            var result = new StringBuilder();
            for (int i = 0; i < dasharray.Length; i++)
            {
                if (i > 0) result.Append(' ');
                result.Append(Convert(dasharray[i]));
            }

            return result.ToString();
        }

        /// <summary>
        /// Flat and any unlisted cap map to "butt", which is SVG's default. WritePen skips the
        /// attribute for Flat.
        /// </summary>
        private static string GetLineCap(C.TLineCap cap)
        {
            switch (cap)
            {
                case C.TLineCap.Round:
                    return "round";
                case C.TLineCap.Square:
                    return "square";
                case C.TLineCap.Flat:
                default:
                    return "butt";
            }
        }

        /// <summary>
        /// Miter and any unlisted join map to "miter", which WritePen leaves out as the default.
        /// </summary>
        private static string GetLineJoin(C.TLineJoin join)
        {
            switch (join)
            {
                case C.TLineJoin.Bevel:
                    return "bevel";
                case C.TLineJoin.Round:
                    return "round";
                case C.TLineJoin.Miter:
                default:
                    return "miter";
            }
        }

        /// <summary>
        /// The point size is written in px, which are user units here, and the root viewBox maps
        /// one user unit to one point.
        /// </summary>
        private void WriteFontInfo(C.TUIFont font, C.TUITextDecoration decoration)
        {
            sw.WriteAttributeString("font-family", font.Name);
            if (font.Italic) sw.WriteAttributeString("font-style", "italic");
            if (font.Bold) sw.WriteAttributeString("font-weight", "bold");
            sw.WriteAttributeString("font-size", Convert(font.SizeInPoints) + "px");
            string td = "";

            // Single and double underline both give "underline". With a strikeout as well, the
            // value becomes "underline line-through".
            switch (decoration.Underline)
            {
                case C.TUIUnderline.Single:
                    td = "underline";
                    break;
                case C.TUIUnderline.Double:
                    td = "underline";
                    break;
            }
            if (decoration.Strikeout != C.TUIStrikeout.None)
            {
                if (td != "") td += " ";
                td += "line-through";
            }

            if (td != "")
            {
                sw.WriteAttributeString("text-decoration", td);
            }
        }

        /// <summary>
        /// A solid brush writes its color and opacity directly. Gradient, path-gradient, texture
        /// and hatch brushes are each given an id and referenced by url(#id), which FinishRenderer
        /// later defines. A null brush or any other type gives fill "none".
        /// </summary>
        private void WriteBrush(C.TUIBrush brush)
        {
            if (brush is C.TUISolidBrush sBrush)
            {
                WriteSolidBrush(sBrush.Color);
            }
            else if (brush is C.TUILinearGradientBrush linearGradBrush)
            {
                string url = Grm.ToFloat64(linearGradBrush);
                sw.WriteAttributeString("fill", "url(#" + url + ")");
            }
            else if (brush is C.TUIPathGradientBrush pathGrad)
            {
                string url = Grm.TestDistinct(pathGrad);
                sw.WriteAttributeString("fill", "url(#" + url + ")");
            }
            else if (brush is C.TUITextureBrush textBrush)
            {
                string url = Grm.AddOptional(textBrush);
                sw.WriteAttributeString("fill", "url(#" + url + ")");
            }
            else if (brush is C.TUIHatchBrush hatchBrush)
            {
                string url = Grm.GetTypeInfo(hatchBrush);
                sw.WriteAttributeString("fill", "url(#" + url + ")");
            }
            else
            {
                sw.WriteAttributeString("fill", "none");
            }
        }

        /// <summary>
        /// Alpha 0..255 becomes an opacity of 0..1, so A=128 gives 0.502 and A=255 gives 1.
        /// </summary>
        private void WriteSolidBrush(C.TUIColor c)
        {
            sw.WriteAttributeString("fill", Convert(c));
            sw.WriteAttributeString("fill-opacity", Convert(c.A / 255.0));
        }

        /// <summary>
        /// Writes each registered fill as one element with its attributes and child elements. Each
        /// id comes from AssertGlobal with the 1-based index, so entry 0 gets the id for 1.
        /// </summary>
        private void WriteGradients()
        {
            for (int i = 0; i < Grm.IsLastPage; i++)
            {
                PdbFile gd = Grm[i];
                sw.WriteStartElement(gd.SyncingUp.TileSize);
                sw.WriteAttributeString("id", Grm.AssertGlobal(i + 1));
                foreach (TSVGFillAttribute at in gd.SyncingUp.NextPos)
                {
                    sw.WriteAttributeString(at.TimeSpanTest(), at.OneWayBind(), at.NormalMode1());
                }

                foreach (QiskitDriver el in gd.ApproveOnSetup)
                {
                    sw.WriteStartElement(el.TileSize);
                    foreach (TSVGFillAttribute at in el.NextPos)
                    {
                        sw.WriteAttributeString(at.TimeSpanTest(), at.OneWayBind(), at.NormalMode1());
                    }
                    sw.WriteEndElement();
                }
                sw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes "x,y" pairs separated by spaces, so (0,0) and (10,5) give "0,0 10,5". An empty
        /// array writes an empty points attribute.
        /// </summary>
        private void WritePoints(C.TPointF[] points)
        {
            StringBuilder data = new StringBuilder();

            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0) data.Append(' ');

                data.Append(Convert(points[i].X));
                data.Append(',');
                data.Append(Convert(points[i].Y));
            }
            sw.WriteAttributeString("points", data.ToString());
        }
        #endregion


        #region ClipPaths

        /// <summary>
        /// Looks up the id for the shape and opens a g that references it. The group stays open, so
        /// every later drawing is clipped until a RestoreState closes it.
        /// </summary>
        private void BeginClip(LeafEnumerate clipPath)
        {
            string id = Ng.GetIndexName(clipPath);
            sw.WriteStartElement("g");
            TagsOpen++;
            sw.WriteAttributeString("clip-path", "url(#" + id + ")");
        }
        /// <summary>
        /// Writes one clipPath per registered shape, with ids from the 1-based index. Include
        /// shapes are written as they are and Exclude shapes as the page minus the shape. A style
        /// of None leaves the clipPath empty.
        /// </summary>
        private void WriteClipPaths()
        {
            for (int i = 0; i < Ng.RootElement; i++)
            {
                LeafEnumerate clipPath = Ng[i];
                sw.WriteStartElement("clipPath");
                sw.WriteAttributeString("id", Ng.GDCTest(i + 1));

                switch (clipPath.ArgType)
                {
                    case C.TClippingStyle.Include:
                        GetEvenoddSingle(clipPath);
                        break;
                    case C.TClippingStyle.Exclude:
                        WriteExcludeClip(clipPath);
                        break;
                    case C.TClippingStyle.None:
                        break;
                }
                sw.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the shape by its kind. Plugin holds two corners in Underlying[0], Thisadjust
        /// holds Bezier subpaths and MaxValue holds one polygon. Any other kind raises an internal
        /// error.
        /// </summary>
        private void GetEvenoddSingle(LeafEnumerate clip)
        {
            var type = clip.FirstCheckIn;
            if (type == VenueSearch.Plugin)
            {
                sw.WriteStartElement("rect");
                // The corners are top-left then bottom-right, so (10,20) and (110,70) give x 10, y
                // 20, width 100 and height 50.
                WriteRect(C.TUIRectangle.FromLTRB(clip.Underlying[0][0].X,clip.Underlying[0][0].Y,clip.Underlying[0][1].X,clip.Underlying[0][1].Y));
                sw.WriteEndElement();
            }
            else if (type == VenueSearch.Thisadjust)

            {
                sw.WriteStartElement("path");
                var sb = new StringBuilder();
                string prefix = "";
                for (int i = 0; i < clip.Underlying.Length; i++)
                {
                    // Null or empty subpaths are skipped, and a space separates each written
                    // subpath from the one before.
                    if (clip.Underlying[i] != null && clip.Underlying[i].Length >= 1)
                    {
                        TexteSvgPath(ref sb, clip.Underlying[i], prefix);
                        prefix = " ";
                    }
                }
                sw.WriteAttributeString("d", sb.ToString());
                sw.WriteEndElement();
            }
            else if (type == VenueSearch.MaxValue)
            {
                sw.WriteStartElement("polygon");
                WritePoints(clip.Underlying[0]);
                sw.WriteEndElement();
            }
            else
            {
                C.FlxMessages.ThrowException(C.FlxErr.ErrInternal);
            }
        }

        /// <summary>
        /// The even-odd rule is set on the clipPath, and its child path starts with the whole page
        /// outline. Points inside the shape are enclosed twice, so they fall outside the clip and
        /// only the rest of the page is drawn.
        /// </summary>
        private void WriteExcludeClip(LeafEnumerate clip)
        {
            sw.WriteAttributeString("clip-rule", "evenodd");
            var type = clip.FirstCheckIn;

            if (type == VenueSearch.Plugin)
            {
                sw.WriteStartElement("path");
                // With a 600 by 800 page and corners (10,20) and (110,70), d becomes "M0,0 L600,0
                // L600,800 L0,800 Z M10,20 L10,70 L110,70 L110,20 Z".
                sw.WriteAttributeString("d", PageRectPath() + " M" + Convert(clip.Underlying[0][0].X) + "," + Convert(clip.Underlying[0][0].Y) + " L" + Convert(clip.Underlying[0][0].X) + "," + Convert(clip.Underlying[0][1].Y) + " L" + Convert(clip.Underlying[0][1].X) + "," + Convert(clip.Underlying[0][1].Y) + " L" + Convert(clip.Underlying[0][1].X) + "," + Convert(clip.Underlying[0][0].Y) + " Z");
                sw.WriteEndElement();
            }
            else if (type == VenueSearch.Thisadjust)
            {
                sw.WriteStartElement("path");
                var sb = new StringBuilder();
                // The page outline precedes only the first subpath, so every curve is cut out of
                // the page under the even-odd rule.
                string prefix = PageRectPath();
                for (int i = 0; i < clip.Underlying.Length; i++)
                {
                    if (clip.Underlying[i] != null && clip.Underlying[i].Length >= 1)
                    {
                        TexteSvgPath(ref sb, clip.Underlying[i], prefix);
                        prefix = " ";
                    }
                }
                
                sw.WriteAttributeString("d", sb.ToString());
                sw.WriteEndElement();
            }
            else if (type == VenueSearch.MaxValue)
            {
                sw.WriteStartElement("path");
                // CreatePath's polygon is not closed with Z, but fill and clip geometry treat an
                // open subpath as closed.
                sw.WriteAttributeString("d", PageRectPath() + CreatePath(clip.Underlying[0]));
                sw.WriteEndElement();
            }
            else
            {
                C.FlxMessages.ThrowException(C.FlxErr.ErrInternal);
            }
        }


        /// <summary>
        /// Starts with M and follows with L commands, with no separators between commands. For
        /// example, (0,0), (5,0) and (5,5) give "M0,0L5,0L5,5". An empty array gives "".
        /// </summary>
        private static string CreatePath(C.TPointF[] points)
        {
            if (points.Length == 0) return "";
            var result = new StringBuilder();
            result.Append("M" + Convert(points[0].X) + "," + Convert(points[0].Y));
            for (int i = 1; i < points.Length; i++)
            {
                result.Append("L" + Convert(points[i].X) + "," + Convert(points[i].Y));
            }

            return result.ToString();
        }

        /// <summary>
        /// A closed rectangle from 0,0 to the page size set in InicializeRenderer.
        /// </summary>
        private string PageRectPath()
        {
            return "M0,0 L" + Convert(sz.Width) + ",0 L" + Convert(sz.Width) + "," + Convert(sz.Height) + " L0," + Convert(sz.Height) + " Z";

        }

        /// <summary>
        /// Writes the rectangle as x, y, width and height attributes on the element currently open.
        /// </summary>
        private void WriteRect(C.TUIRectangle r)
        {
            sw.WriteAttributeString("x", Convert(r.X));
            sw.WriteAttributeString("y", Convert(r.Y));
            sw.WriteAttributeString("width", Convert(r.Width));
            sw.WriteAttributeString("height", Convert(r.Height));
        }
        #endregion


        #endregion
        

        #region Text

        /// <summary>
        /// The first point is the move-to, and every later point goes after one C command, three
        /// per cubic segment. A line break goes before points 13, 25 and so on, which SVG accepts
        /// as whitespace. Callers pass arrays with at least one point, since points[0] is read.
        /// </summary>
        private static void TexteSvgPath(ref StringBuilder data, C.TPointF[] points, string space) 
        {
            if (space != null) data.Append(space);
            data.Append('M');
            data.Append(Convert(points[0].X));
            data.Append(' ');
            data.Append(Convert(points[0].Y));
            data.Append('C');

            for (int i = 1; i < points.Length; i++)
            {

                if (i>1)
                {
                    if (i % 12 == 1)
                    {
                        data.Append('\n');
                    }
                    else
                    {
                        data.Append(' ');
                    }

                }
                data.Append(Convert(points[i].X));
                data.Append(' ');
                data.Append(Convert(points[i].Y));
            }

            // Pads the point list with copies of the last point until the count is 4 plus a
            // multiple of 3. Five points give toLen 7, so two copies are added. Three points give
            // toLen 4, so one copy is added. A single point also ends up with three copies.
            if (points.Length < 4 || (points.Length - 4) % 3 != 0)
            {
                int toLen = 4;
                if (points.Length > toLen)
                {
                    toLen = 4 + 3 + ((points.Length - 4)/3)*3;
                }

                for (int i = points.Length; i < toLen; i++)
                {
                    data.Append(' ');
                    data.Append(Convert(points[points.Length - 1].X));
                    data.Append(' ');
                    data.Append(Convert(points[points.Length - 1].Y));
                }
            }
        }




        /// <summary>
        /// Passes on the call with no border pen.
        /// </summary>
        public override void DrawString(C.TTextAndUnicodeInfo text, C.TUIFont font, C.TUITextDecoration decoration, C.TUIBrush brush, ref double Xpoint, double Ypoint, bool UpdateCharPos, double stringWidth, C.TUIInfo xAxis)
        {
            DrawString(text, font, decoration, null, brush, ref Xpoint, Ypoint, UpdateCharPos, stringWidth, xAxis);
        }

        public override void DrawString(C.TTextAndUnicodeInfo srt, C.TUIFont font, C.TUITextDecoration decoration, C.TUIPen borderPen, C.TUIBrush brush, ref double currPos, double yBaseline, bool drawText, double stringWidth, C.TUIInfo xAxis)
        {
            // Draws nothing when CheckOnly reports the position, or when the text is empty.
            // Newlines are removed, so the text stays on one line.
            if (C.PointOutside.CheckOnly(currPos, yBaseline)) return;
            C.TFlxReadingOrder ReadingOrder = srt.DefinedReadingOrder();
            if (string.IsNullOrEmpty(srt.Text.Value)) return;
            string text = srt.Text.Value.Replace("\n", "");

            double xPos = currPos;
            // A right-to-left run is anchored at its right end. With currPos 10 and width 50, x is
            // 60.
            if (ReadingOrder == C.TFlxReadingOrder.RightToLeft) xPos = currPos + stringWidth;

            sw.WriteStartElement("text");
            sw.WriteAttributeString("x", Convert(xPos));
            // Writes the baseline minus the font descent as y, so a baseline of 100 with a descent
            // of 3 gives 97.
            double ypos = yBaseline - FontDescent(font);
            sw.WriteAttributeString("y", Convert(ypos));

            // Without rich runs, or without xAxis, the text goes out as a single run. Both paths
            // advance currPos when drawText is set; IncX makes the step negative for right-to-left.
            if (srt.Text.RTFRunCount == 0 || xAxis == null)
            {
                DrawSingleString(text, font, decoration, borderPen, brush, ReadingOrder, ypos, ypos);
                sw.WriteEndElement();
				
                if (drawText)
                {
                    currPos += IncX(MeasureString(srt, font, new C.TPointF(xPos, yBaseline), xAxis).Width, ReadingOrder);
                }
                return;
            }
			
            // The direction goes on the outer text element before any run is written.
            ExplicitAdjust(ReadingOrder);
            // The wrapper gets the writer, the axis info, the y position and two callbacks into
            // DrawSingleString and FontDescent. UnicodeBreak is given the wrapper, and the text
            // element is closed only after it returns.
            var wr = new JobWrapper(sw, xAxis, ypos, font, decoration, borderPen, brush, ReadingOrder, ypos, (runText, runFont, runDecoration, runPen, runBrush, runOrder, yStart, yRun) => DrawSingleString(runText, runFont, runDecoration, runPen, runBrush, runOrder, yStart, yRun), runFont => FontDescent(runFont));

            srt.UnicodeBreak(false, wr);
			
            sw.WriteEndElement();
            // The advance is measured on the whole string with the base font, whatever the runs
            // were.
            if (drawText)
            {
                currPos += IncX(MeasureString(srt, font, new C.TPointF(xPos, yBaseline), xAxis).Width, ReadingOrder);
            }

        }

        /// <summary>
        /// Writes attributes and then the text into the element the caller left open. Every
        /// attribute must come before WriteValue. Y is written only when yStart differs from YPos,
        /// because the single-run path has already written y on this element.
        /// </summary>
        private void DrawSingleString(string txt, C.TUIFont font, C.TUITextDecoration decoration, C.TUIPen borderPen, C.TUIBrush brush, C.TFlxReadingOrder ReadingOrder, double yStart, double YPos)
        {
            bool preserveSpaces;
            string text = CleanText(txt, out preserveSpaces);
            if (yStart != YPos) sw.WriteAttributeString("y", Convert(yStart));
            if (preserveSpaces)
            {
                sw.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            }
            WriteFontInfo(font, decoration);
            WritePen(borderPen);
            WriteBrush(brush);
            ExplicitAdjust(ReadingOrder);
            sw.WriteValue(text);
        }


        /// <summary>
        /// Makes the advance negative for right-to-left, so 12 becomes -12.
        /// </summary>
        public override double IncX(double dx, C.TFlxReadingOrder rd)
        {
            if (rd == C.TFlxReadingOrder.RightToLeft) return -dx;
            return dx;
        }

        /// <summary>
        /// Only right-to-left writes anything, as both a direction and a dir attribute. LeftToRight
        /// and Context leave the direction to the viewer.
        /// </summary>
        private void ExplicitAdjust(C.TFlxReadingOrder readingOrder)
        {
            switch (readingOrder)
            {
                case C.TFlxReadingOrder.LeftToRight:
                case C.TFlxReadingOrder.Context:
                    break;
                case C.TFlxReadingOrder.RightToLeft:
                    sw.WriteAttributeString("direction", "rtl");
                    sw.WriteAttributeString("dir", "rtl");
                    break;
            }
        }

        /// <summary>
        /// Replaces every character at or below 0x20, or above 0xFFFD, with a space, except space,
        /// tab and newline, which are kept. preserveSpaces is set when the text starts with space,
        /// tab or newline, or when two of them are adjacent. For example, " a" and "a  b" set it,
        /// while "a b" does not. When nothing needs replacing, the original string is returned
        /// without building a new one.
        /// </summary>
        private string CleanText(string srt, out bool preserveSpaces)
        {
            preserveSpaces = false;
            if (string.IsNullOrEmpty(srt)) return srt;

            StringBuilder sb = null;
            int lastIndex = 0;
            bool startOfString = true;
            for (int i = 0; i < srt.Length; i++)
            {
                if (srt[i] > 0xFFFD ||
                    srt[i] <= 0x20)
                {
                    if (srt[i] == ' ' ||
                        srt[i] == '\t' ||
                        srt[i] == '\n')
                    {
                        if (startOfString) preserveSpaces = true;
                        else startOfString = true;
                        continue;
                    }
                    startOfString = false;
                }
                else
                {
                    startOfString = false;
                    continue; //Common fast case. 
                }


                if (startOfString) preserveSpaces = true;

                if (sb == null)
                {
                    sb = new StringBuilder(srt.Length + 30);
                }

                sb.Append(srt, lastIndex, i - lastIndex);
                sb.Append(' ');
                lastIndex = i + 1;

            }

            if (sb == null) return srt; //fast case, no control chars.

            sb.Append(srt, lastIndex, srt.Length - lastIndex);
            return sb.ToString();
        }

        /// <summary>
        /// The origin is ignored.
        /// </summary>
        public override C.TUISize MeasureString(C.TTextAndUnicodeInfo text, C.TUIFont font, C.TPointF origin, C.TUIInfo xAxis)
        {
            return MeasureString(text, font, xAxis);
        }

        /// <summary>
        /// Null or empty text is measured as a sample string with its width set to 0, so an empty
        /// line still gets a line height.
        /// </summary>
        public override C.TUISize MeasureStringEmptyHasHeight(C.TTextAndUnicodeInfo text, C.TUIFont font, C.TUIInfo xAxis)
        {

            if (text == null || text.Text.Length == 0)
            {
                C.TUISize sz2 = MeasureString(C.TTextAndUnicodeInfo.Mg, font, xAxis);
                sz2.Width = 0;
                return sz2;
            }
			
            return MeasureString(text, font, xAxis);
        }

        /// <summary>
        /// Measures at 72 dpi, which gives points, the unit the root viewBox uses. xAxis is not
        /// used.
        /// </summary>
        public override C.TUISize MeasureString(C.TTextAndUnicodeInfo text, C.TUIFont font, C.TUIInfo xAxis)
        {
            return new C.TUISize(font.GetWidth((string)text.Text, 72, text.DefinedReadingOrder()), font.GetHeight(72));
        }

        public override double FontDescent(C.TUIFont font)
        {
            return font.FontDescent();
        }


        public override double FontLinespacing(C.TUIFont font)
        {
            return font.FontLinespacing();
        }
        #endregion

        #region Line Primitives

        /// <summary>
        /// A null pen or fewer than two points draws nothing. Fill is set to "none", so the open
        /// polyline is not filled.
        /// </summary>
        public override void DrawLinesWithoutArrows(C.TUIPen pen, C.TPointF[] points)
        {
            if (pen == null || points == null || points.Length < 2) return;

            sw.WriteStartElement("polyline");
            WritePen(pen);
            WriteBrush(null);
            WritePoints(points);
            sw.WriteEndElement();
        }
        #endregion


        #region Rectangle Primitives

        /// <summary>
        /// A null brush draws nothing. WritePen(null) sets stroke-width 0, so no outline is drawn.
        /// </summary>
        public override void FillRectangle(C.TUIBrush brush, [C.byval]C.TUIRectangle r)
        {
            if (brush == null) return;
            sw.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(brush);
            WriteRect(r);
            sw.WriteEndElement();
        }

        /// <summary>
        /// With a style of None, the rectangle is filled without any stroke attribute. With any
        /// other style, nothing is drawn. A clip group for the rectangle is opened and left open
        /// instead, so later drawing is clipped until state is restored.
        /// </summary>
        public override void FillRectangle(C.TUIBrush brush, [C.byval]C.TUIRectangle r, C.TClippingStyle filterType)
        {
            if (brush == null) return;
            if (filterType == C.TClippingStyle.None)
            {
                sw.WriteStartElement("rect");
                WriteBrush(brush);
                WriteRect(r);
                sw.WriteEndElement();
                return;
            }

            BeginClip(new LeafEnumerate(VenueSearch.Plugin, filterType, new[] { new C.TPointF(r.Left, r.Top), new C.TPointF(r.Right, r.Bottom) }));
            ClipIsPath = true;
            clip = C.TUIRectangle.Empty;
        }

        /// <summary>
        /// Same as the rectangle overload, built from the separate coordinates.
        /// </summary>
        public override void FillRectangle(C.TUIBrush brush, [C.byval]double x, [C.byval]double y, [C.byval]double width, [C.byval]double height)
        {
            if (brush == null) return;
            sw.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(brush);
            WriteRect(new C.TUIRectangle(x, y, width, height));
            sw.WriteEndElement();
        }

        /// <summary>
        /// A null pen draws nothing, and fill "none" leaves only the outline.
        /// </summary>
        public override void DrawRectangle(C.TUIPen pen, [C.byval]double x, [C.byval]double y, [C.byval]double width, [C.byval]double height)
        {
            if (pen == null) return;
            sw.WriteStartElement("rect");
            WritePen(pen);
            WriteBrush(null);
            WriteRect(new C.TUIRectangle(x, y, width, height));
            sw.WriteEndElement();
        }

        /// <summary>
        /// Draws nothing only when both the pen and the brush are null. A missing pen gives
        /// stroke-width 0, and a missing brush gives fill "none".
        /// </summary>
        public override void DrawAndFillRectangle(C.TUIPen pen, C.TUIBrush brush, [C.byval]double x, [C.byval]double y, [C.byval]double width, [C.byval]double height)
        {
            if (pen == null && brush == null) return;
            sw.WriteStartElement("rect");
            WritePen(pen);
            WriteBrush(brush);
            WriteRect(new C.TUIRectangle(x, y, width, height));
            sw.WriteEndElement();
        }


        #endregion

        #region Bezier Primitives

        /// <summary>
        /// With a style of None, all subpaths are drawn as one path. close must have an entry for
        /// each index whose points are not empty, and a true entry adds Z. With any other style and
        /// a brush, the subpaths become a clip group that stays open, and the pen is ignored. With
        /// no brush, nothing happens.
        /// </summary>
        public override void DrawAndFillBeziersWithoutArrows(C.TUIPen pen, C.TUIBrush brush, C.TPointF[][] points, bool[] close, C.TClippingStyle filterType)
        {
            if (points == null || points.Length < 1) return;
            if (filterType == C.TClippingStyle.None)
            {
                sw.WriteStartElement("path");
                WritePen(pen);
                WriteBrush(brush);
                var data = new StringBuilder();
                string prefix = "";
                for (int i = 0; i < points.Length; i++)
                {
                    if (points[i] != null && points[i].Length >= 1)
                    {
                        TexteSvgPath(ref data, points[i], prefix);
                        prefix = " ";
                        if (close[i])
                        {
                            data.Append(" Z");
                        }
                    }
                }

                var s = data.ToString();
                sw.WriteAttributeString("d", s);
                sw.WriteEndElement();
                return;
            }
            if (brush != null)
            {
                BeginClip(new LeafEnumerate(VenueSearch.Thisadjust, filterType, points));
                ClipIsPath = true;
                clip = C.TUIRectangle.Empty;
            }
        }
        #endregion


        #region Figure Primitives
        /// <summary>
        /// Works like the Bezier case, but with a single point list written as a polygon or as a
        /// polygon clip.
        /// </summary>
        public override void DrawAndFillPolygon(C.TUIPen pen, C.TUIBrush brush, C.TPointF[] points, C.TClippingStyle filterType)
        {
            if (filterType == C.TClippingStyle.None)
            {
                sw.WriteStartElement("polygon");
                WritePen(pen);
                WriteBrush(brush);
                WritePoints(points);
                sw.WriteEndElement();
                return;
            }
            if (brush != null)
            {
                BeginClip(new LeafEnumerate(VenueSearch.MaxValue, filterType, points));
                ClipIsPath = true;
                clip = C.TUIRectangle.Empty;
            }
        }
        #endregion

        #region Image Primitives

        /// <summary>
        /// Draws nothing when the source part's width or height rounds to zero or less, so a width
        /// of 0.4 is skipped. An adjusted image is needed when brightness, contrast (other than
        /// 65536), alpha or a transparent color is set. It is also needed when the image is not a
        /// JPEG and has a drawing id other than -1.
        /// </summary>
        public override void DrawImage(C.TUIImage orImage, [C.byval]C.TUIRectangle bounds, [C.byval]C.TUIRectangle OriginalImagePart, long ImageMemberDrawingId, int ImageContrast, int ImageBrightness, int dwXAlpha, C.TUIColor transparentColor, Stream Image, Stream AlternativeSvgImage)
        {
            if (System.Convert.ToInt32(OriginalImagePart.Width) <= 0 || System.Convert.ToInt32(OriginalImagePart.Height) <= 0) return;

            bool loadAdjustedImage = ImageBrightness != 0 || ImageContrast != 65536 || dwXAlpha != 0 || transparentColor != C.TUIColor.Empty;
            loadAdjustedImage = loadAdjustedImage || (orImage.RawFormat != C.TXlsImgType.Jpeg && ImageMemberDrawingId != -1);

            // An unadjusted image drawn whole embeds the given stream as is, using the alternative
            // SVG stream when there is one.
            if (!loadAdjustedImage && OriginalImagePart.Top == 0 && OriginalImagePart.Left == 0 && OriginalImagePart.Width == orImage.Width && OriginalImagePart.Height == orImage.Height)
            {
                Stream orSvgImage = AlternativeSvgImage ?? Image;
                ImageMain(AlternativeSvgImage != null, orImage, bounds, orSvgImage, ImageMemberDrawingId, orImage.RawFormat == C.TXlsImgType.Jpeg);
                return;
            }

            // Crops or adjusts the image. If that gives null, the original stream is embedded.
            // Otherwise the new bitmap is re-encoded, as JPEG when the source was JPEG.
            using (C.TUIImage bmp = orImage.GetImageWithAtts(OriginalImagePart, ImageMemberDrawingId, ImageContrast, ImageBrightness, dwXAlpha, transparentColor, loadAdjustedImage))
            {
                if (bmp == null)
                {
                    ImageMain(false, orImage, bounds, Image, ImageMemberDrawingId, orImage.RawFormat == C.TXlsImgType.Jpeg);
                    return;
                }
                bool preferJpg = orImage.RawFormat == C.TXlsImgType.Jpeg;
                ImageMain(false, bmp, bounds, null, -1, preferJpg);
            }
        }

        /// <summary>
        /// Draws nothing when the image or the bounds have no area. preserveAspectRatio "none"
        /// stretches the image to fill the bounds exactly, and the data URI goes in xlink:href.
        /// </summary>
        private void ImageMain(bool buildSVGImage, C.TUIImage img, C.TUIRectangle bounds, Stream orImage, long SVGImage, bool prferJpg)
        {
            if (img.Width <= 0 || img.Height <= 0) return;
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            string stringBase64 = GetImageDataUri(buildSVGImage && orImage != null, img, orImage, SVGImage, prferJpg);

            if (stringBase64 == null) return;
            sw.WriteStartElement("image");
            WriteRect(bounds);
            sw.WriteAttributeString("preserveAspectRatio", "none");
            sw.WriteAttributeString("href", xlinkns, stringBase64);
            sw.WriteEndElement();

        }

        /// <summary>
        /// Tries the sources in order: the SVG stream, then the original bytes when the format is
        /// PNG or JPEG, then a re-encode to JPEG if preferred, or otherwise to PNG. ImageMain only
        /// asks for SVG when a stream is present, so it never reaches the "" result.
        /// </summary>
        public static string GetImageDataUri(bool buildSVGImage, C.TUIImage img, Stream orImage, long SVGImage, bool prferJpg)
        {
            if (buildSVGImage)
            {
                if (orImage == null) return "";
                return C.THtmlDataUri.GetUriBase64("image/svg+xml", ReadStreamBytes(orImage));
            }

            if (orImage != null)
            {
                if (img.RawFormat == C.TXlsImgType.Png)
                {
                    return C.THtmlDataUri.GetUriBase64("image/png", ReadStreamBytes(orImage));
                }

                if (img.RawFormat == C.TXlsImgType.Jpeg)
                {
                    return C.THtmlDataUri.GetUriBase64("image/jpeg", ReadStreamBytes(orImage));
                }
            }

            using (var s = new MemoryStream())
            {
                if (prferJpg)
                {
                    img.Save(s, C.TXlsImgType.Jpeg);
                    return C.THtmlDataUri.GetUriBase64("image/jpeg", s.ToArray());
                }
                img.Save(s, C.TXlsImgType.Png);
                return C.THtmlDataUri.GetUriBase64("image/png", s.ToArray());
            }
        }

        /// <summary>
        /// Rewinds to the start and reads Length bytes, so the stream must be seekable.
        /// </summary>
        private static byte[] ReadStreamBytes(Stream s)
        {
            s.Position = 0;
            byte[] Data = new byte[s.Length];
            C.Sh.Read(s, Data, 0, Data.Length);
            return Data;
        }
        #endregion

        #region Lines and Pens
        /// <summary>
        /// A null pen draws nothing. A line has no area, so only stroke attributes are written.
        /// </summary>
        public override void DrawLineWithoutArrows(C.TUIPen pen, [C.byval]double x1, [C.byval]double y1, [C.byval]double x2, [C.byval]double y2)
        {
            if (pen == null) return;
            sw.WriteStartElement("line");
            WritePen(pen);
            sw.WriteAttributeString("x1", Convert(x1));
            sw.WriteAttributeString("y1", Convert(y1));
            sw.WriteAttributeString("x2", Convert(x2));
            sw.WriteAttributeString("y2", Convert(y2));
            sw.WriteEndElement();
        }

        /// <summary>
        /// A null pen writes only stroke-width 0. Otherwise the width is kept at 0.12 or more, so
        /// 0.001 becomes 0.12, but dashes are computed from the unclamped width. Cap and join
        /// attributes are written only when they differ from SVG's defaults, butt and miter. A
        /// miter limit is written only for miter joins with a non-negative limit.
        /// </summary>
        private void WritePen(C.TUIPen pen)
        {
            if (pen == null)
            {
                sw.WriteAttributeString("stroke-width", "0");
                return;
            }

            sw.WriteAttributeString("stroke", Convert(pen.Color));
            sw.WriteAttributeString("stroke-opacity", Convert(pen.Color.A / 255.0));
            sw.WriteAttributeString("stroke-width", Convert(Math.Max(0.12, pen.Width))); //Chrome does not display 0 width lines and FlexCel uses 0.001 as 1px.
            string dashes = GetDashes(pen.DashStyle, pen.Width, pen.LineCap);
            if (!string.IsNullOrEmpty(dashes))	sw.WriteAttributeString("stroke-dasharray", dashes);
            if (pen.LineCap != C.TLineCap.Flat) sw.WriteAttributeString("stroke-linecap", GetLineCap(pen.LineCap));
            if (pen.LineJoin != C.TLineJoin.Miter) sw.WriteAttributeString("stroke-linejoin", GetLineJoin(pen.LineJoin));
            if (pen.LineJoin == C.TLineJoin.Miter && pen.MiterLimit >= 0) sw.WriteAttributeString("stroke-miterlimit", Convert(pen.MiterLimit));
        }
        #endregion

        #region Clip

        /// <summary>
        /// The clip rectangle is stored as its top-left and bottom-right corners, the layout
        /// GetEvenoddSingle and WriteExcludeClip read.
        /// </summary>
        private void SetClipNewRect([C.byval]C.TUIRectangle rect)
        {
            C.TPointF p1 = new C.TPointF(rect.Left, rect.Top);
            C.TPointF p2 = new C.TPointF(rect.Right, rect.Bottom);
            BeginClip(new LeafEnumerate(VenueSearch.Plugin, C.TClippingStyle.Include, new[] { p1, p2 }));
        }

        /// <summary>
        /// Nests a new clip group inside any groups already open, so the visible area is the
        /// intersection of all of them.
        /// </summary>
        public override void SetClipIntersect([C.byval]C.TUIRectangle rect)
        {
            SetClipNewRect(rect);
            ClipIsPath = true;
            clip = C.TUIRectangle.Empty;
        }

        public override void SetClipReplace([C.byval]C.TUIRectangle rect)
        {
            // The same non-empty rectangle set twice in a row is skipped, so no second group is
            // opened.
            if (clip != C.TUIRectangle.Empty && clip == rect) return; //Setting the same clip twice, ie, when we write empty headers

            // Restoring and then saving again closes every group opened since the last save,
            // including transforms opened after that save. This drops the old clip before the new
            // one opens, so the two do not intersect.
            if (ClipIsPath)
            {
                RestoreState();
                SaveState();
            }

            SetClipNewRect(rect);
            ClipIsPath = true;
            clip = rect;
        }

        /// <summary>
        /// Does nothing unless a clip is active. Otherwise it closes back to the last saved state,
        /// re-saves it and clears the clip fields.
        /// </summary>
        public override void ResetClip()
        {
            if (!ClipIsPath) return;

            RestoreState();
            SaveState();

            ClipIsPath = false;
            clip = C.TUIRectangle.Empty;
        }

        /// <summary>
        /// The matrix goes in as a copy, so later transforms do not change the saved snapshot.
        /// </summary>
        public override void SaveState()
        {
            stk.Push(new ConverterList(TagsOpen, GetMatrix()));
        }

        /// <summary>
        /// Closes every group opened since the matching save and puts the saved matrix back.
        /// Popping an empty stack throws InvalidOperationException.
        /// </summary>
        public override void RestoreState()
        {
            ConverterList savedState = stk.Pop();
            CloseMatrix(TagsOpen - savedState.AmbiguousMatch);
            mtx = savedState.EpochPosition;
        }


        #endregion


        /// <summary>
        /// Wraps a rectangle the size of the link area in an a element. Its white fill at zero
        /// opacity stays invisible, but the area is still painted, so it remains clickable.
        /// </summary>
        public override void AddHyperlink(double xBox, double Ypos, double width, double height, string url, string title)
        {
            sw.WriteStartElement("a");
            sw.WriteAttributeString("href", xlinkns, url);
            if (!string.IsNullOrEmpty(title))
            {
                sw.WriteAttributeString("title", xlinkns, title);

            }
            if (xlink)
            {
                sw.WriteAttributeString("show", xlinkns, "new");

            }
            sw.WriteStartElement("rect");
            sw.WriteAttributeString("fill", "white");
            sw.WriteAttributeString("fill-opacity", "0");
            WriteRect(new C.TUIRectangle(xBox, Ypos, width, height));
            sw.WriteEndElement();
            sw.WriteEndElement();

        }

        /// <summary>
        /// Rich text is drawn run by run through the UnicodeBreak path in DrawString.
        /// </summary>
        public override bool CanRenderRichText { get { return true; } }


	}
	#endregion
}
