/*
 * Writes drawing calls as SVG markup through an XmlWriter, acting as a TBaseGraphics back end for
 * the renderer. DoMiter opens the root svg element. The drawing methods then emit shapes, text,
 * images and links in call order. SetDescription closes any open groups, appends a defs block and
 * ends the root, so calls must follow that order. Transforms and clips never change earlier
 * output: each one opens a nested g element counted in OpenGroups, and a six-number matrix mirrors
 * the transforms for point mapping. SaveState and RestoreState push and pop the group count and
 * matrix, closing groups to undo clips and transforms.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Globalization;
using System.Xml;

namespace FlexCel.Render
{
    /// <summary>
    /// Output is an SVG document, not a raster surface, so each transform or clip is a nested
    /// element that stays open until RestoreState or SetDescription ends it.
    /// </summary>
    internal class EnumValues : TBaseGraphics
    {
        /// <summary>
        /// Every method writes at the writer's current position, so the writer must be inside the
        /// root svg element started by DoMiter.
        /// </summary>
        private readonly XmlWriter Writer;
        /// <summary>
        /// Collects clip shapes during drawing; WriteClipPaths writes them as clipPath elements at
        /// the end, and both collections receive the caller's idPrefix.
        /// </summary>
        private readonly Channel ClipList;
        /// <summary>
        /// Collects gradient, texture and hatch fills; SetFill takes an id from it at draw time and
        /// WriteFillDefs writes the matching elements into defs.
        /// </summary>
        private readonly NormHiLoKey FillDefs;
        private readonly bool OpenLinksInNewWindow;
        /// <summary>
        /// Set by DoMiter; GetPageRectPath uses it to build the outer rectangle of exclude clips.
        /// </summary>
        private TUISize CanvasSize;

        /// <summary>
        /// The known clip rectangle, reported through ClipBounds. Empty means either no clip or a
        /// clip whose bounds are not tracked, such as intersections and shape clips.
        /// </summary>
        private TUIRectangle CurrentClip = TUIRectangle.Empty;

        /// <summary>
        /// Each entry holds the OpenGroups count and a matrix copy taken by SaveState; RestoreState
        /// closes groups back to that count.
        /// </summary>
        private readonly Stack<VarReader> SavedStates = new Stack<VarReader>();
        /// <summary>
        /// True while a clip group opened here is active; SetClipReplace and ResetClip use it to
        /// decide whether to unwind to the last saved state first.
        /// </summary>
        private bool HasClip;
        /// <summary>
        /// Number of g elements started by Rotate, Scale and AddClip that have not been ended yet;
        /// CloseGroups lowers it.
        /// </summary>
        private int OpenGroups; //Count opened and closed groups.
        /// <summary>
        /// Six-number affine matrix mirroring every transform written so far. It starts as the
        /// identity {1, 0, 0, 1, 0, 0}, and Transform and GetMatrix read it.
        /// </summary>
        private double[] Matrix;

        /// <summary>
        /// idPrefix goes to both id collections; linksInNewWindow makes AddHyperlink add
        /// show="new".
        /// </summary>
        internal EnumValues(XmlWriter writer, string idPrefix, bool linksInNewWindow)
        {
            Writer = writer;
            ClipList = new Channel(idPrefix);
            FillDefs = new NormHiLoKey(idPrefix);
            OpenLinksInNewWindow = linksInNewWindow;
            Matrix = new double[] { 1, 0, 0, 1, 0, 0 };
        }

        /// <summary>
        /// Resets the group count and matrix, then pushes that state so the first RestoreState has
        /// a base to return to.
        /// </summary>
        public override void CreateSFormat()
        {
            base.CreateSFormat();
            OpenGroups = 0;
            Matrix = new double[]{1, 0, 0, 1, 0, 0};
            SaveState();
        }

        /// <summary>
        /// Starts the root svg element and must be called once before any drawing. Width and height
        /// use pt units, while the viewBox uses the same numbers without units, so one user unit
        /// maps to one point. Example: a size of 200 by 100 gives viewBox "0 0 200 100", width
        /// "200pt" and height "100pt".
        /// </summary>
        public void DoMiter(string OutputMode, string ToolbarOrder, TUISize BufferedOutput, IEnumerable<TSVGAttribute> Jobtype)
        {
            CanvasSize = BufferedOutput;
            Writer.WriteStartElement("svg", SvgNamespace);
            // Declares the xlink prefix so href, title and show on images and links can be written
            // in that namespace.
            Writer.WriteAttributeString("xmlns", "xlink", null, LastTotalTime);
            Writer.WriteAttributeString("version", "1.1");
            Writer.WriteAttributeString("viewBox", "0 0 " + CreateEventB(BufferedOutput.Width) + " " + CreateEventB(BufferedOutput.Height));
            Writer.WriteAttributeString("width", CreateEventB(BufferedOutput.Width) + "pt");
            Writer.WriteAttributeString("height", CreateEventB(BufferedOutput.Height) + "pt");
            // Extra attributes from Jobtype go on the root after the fixed ones; a null sequence
            // adds none.
            if (Jobtype != null)
            {
                foreach (TSVGAttribute attr in Jobtype)
                {
                    Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
            }

            // The title and desc child elements are written only for non-empty strings.
            if (!string.IsNullOrEmpty(OutputMode)) Writer.WriteElementString("title", OutputMode);
            if (!string.IsNullOrEmpty(ToolbarOrder)) Writer.WriteElementString("desc", ToolbarOrder);
        }

        /// <summary>
        /// Ends the document. First it closes every open group so defs sits directly under the
        /// root. It then writes defs only if there is at least one clip or fill entry, and ends the
        /// svg element started by DoMiter. Defs come last because ids are only handed out during
        /// drawing, and SVG resolves url(#id) references to elements that come later.
        /// </summary>
        public void SetDescription()
        {
            CloseGroups(OpenGroups);
            if (ClipList.ValueString > 0 || FillDefs.CancelRoute > 0)
            {
                Writer.WriteStartElement("defs");
                WriteClipPaths();
                WriteFillDefs();
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Ends count elements and lowers OpenGroups by the same amount; count must not be larger
        /// than the number of g elements still open.
        /// </summary>
        private void CloseGroups(int count)
        {
            for (int i = 0; i < count; i++)
                Writer.WriteEndElement();
            OpenGroups -= count;
        }

        /// <summary>
        /// Returns the last rectangle set by SetClipReplace, or Empty when the clip is absent or
        /// its bounds are not tracked.
        /// </summary>
        public override TUIRectangle ClipBounds
        {
            get { return CurrentClip; }
        }

        /// <summary>
        /// Rotates by TimeExecution degrees about (RecordCount, IsWrapper), with the sign flipped,
        /// as a translate, rotate and translate back. Example: point 10,20 and angle 90 write
        /// "translate(10,20) rotate(-90) translate(-10,-20)".
        /// </summary>
        public override void Rotate(double RecordCount, double IsWrapper, double TimeExecution)
        {
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("transform", "translate(" + CreateEventB(RecordCount) + "," + CreateEventB(IsWrapper) + ") rotate(" + CreateEventB(-TimeExecution) + ") translate(" + CreateEventB(-RecordCount) + "," + CreateEventB(-IsWrapper) + ")");
            // The matrix is updated in the same order with the same negated angle in radians, so
            // Transform agrees with what the viewer draws.
            double angle = -TimeExecution * Math.PI / 180;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            TranslateMatrix(ref Matrix, RecordCount, IsWrapper);
            RotateMatrix(ref Matrix, cos, sin);
            TranslateMatrix(ref Matrix, -RecordCount, -IsWrapper);
        }

        /// <summary>
        /// Scales about a fixed point (IsSecure, JobHasFired) by SpeechKey horizontally and
        /// TheImage vertically, leaving that point in place. Example: with center 5,5 and factor 2,
        /// point 6,5 maps to 7,5.
        /// </summary>
        public override void Scale(double IsSecure, double JobHasFired, double SpeechKey, double TheImage)
        {
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("transform", "translate(" + CreateEventB(IsSecure) + "," + CreateEventB(JobHasFired) + ") scale(" + CreateEventB(SpeechKey) + "," + CreateEventB(TheImage) + ") translate(" + CreateEventB(-IsSecure) + "," + CreateEventB(-JobHasFired) + ")");
            TranslateMatrix(ref Matrix, IsSecure, JobHasFired);
            ScaleMatrix(ref Matrix, SpeechKey, TheImage);
            TranslateMatrix(ref Matrix, -IsSecure, -JobHasFired);
        }

        /// <summary>
        /// Scales about the origin; like the other transforms it opens a g element counted by
        /// OpenGroups.
        /// </summary>
        public override void Scale(double RouteInvoker, double LuisResult)
        {
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("transform", "scale(" + CreateEventB(RouteInvoker) + "," + CreateEventB(LuisResult) + ")");
            ScaleMatrix(ref Matrix, RouteInvoker, LuisResult);
        }

        /// <summary>
        /// Maps a point through the accumulated matrix, giving where it lands in output
        /// coordinates.
        /// </summary>
        public override TPointF Transform(TPointF NumberOfFiles)
        {
            return Transform(NumberOfFiles, Matrix);
        }

        /// <summary>
        /// Returns a copy of the array, so callers and saved states cannot change the live matrix.
        /// </summary>
        public override double[] GetMatrix()
        {
            return (double[])Matrix.Clone();
        }

        /// <summary>
        /// Makes sure we don't use exponential form of numbers.
        /// </summary>
        public static string CreateEventB(double AsBsonMaxKey)
        {
            // Rounds to at most four decimals with the invariant culture, so the separator is
            // always a dot and no exponent appears. Example: 1.234567 gives "1.2346" and 1e-7
            // gives "0". Small negatives can format as "-0", which the next line turns into "0".
            string s = AsBsonMaxKey.ToString("0.####", CultureInfo.InvariantCulture);
            if (s == "-0") return "0";
            return s;
        }

        /// <summary>
        /// Converts a color to the HTML color string used for fill and stroke; alpha is written
        /// separately as an opacity.
        /// </summary>
        public static string GetImagePath(TUIColor AdditionalKeys)
        {
            return THtmlColors.GetColor(AdditionalKeys);
        }

        /// <summary>
        /// Builds space-separated dash lengths for stroke-dasharray from DashCalculator, based on
        /// the pen width and cap. An empty string means a solid line, so the attribute is left out.
        /// </summary>
        private static string GetDashArray(TUIDashStyle dashStyle, double width, TLineCap lineCap)
        {
            double[] dstyle = DashCalculator.GetDashStyle(dashStyle, width, lineCap, true);
            
            if (dstyle == null) return String.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < dstyle.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(CreateEventB(dstyle[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes stroke attributes on the current element, and a null pen writes only stroke-width
        /// 0. Width is raised to at least 0.12, so a zero-width pen still draws a thin line. Alpha
        /// becomes stroke-opacity from 0 to 1; for example A=128 gives 0.502. A flat cap and a
        /// miter join are the SVG defaults and are not written.
        /// </summary>
        private void SetStroke(TUIPen pen)
        {
            if (pen == null)
            {
                Writer.WriteAttributeString("stroke-width", "0");
                return;
            }

            Writer.WriteAttributeString("stroke", GetImagePath(pen.Color));
            Writer.WriteAttributeString("stroke-opacity", CreateEventB(pen.Color.A / 255.0));
            Writer.WriteAttributeString("stroke-width", CreateEventB(Math.Max(0.12, pen.Width)));

            string dasharray = GetDashArray(pen.DashStyle, pen.Width, pen.LineCap);
            if (!string.IsNullOrEmpty(dasharray)) Writer.WriteAttributeString("stroke-dasharray", dasharray);

            if (pen.LineCap != TLineCap.Flat) Writer.WriteAttributeString("stroke-linecap", GetLineCap(pen.LineCap));

            if (pen.LineJoin != TLineJoin.Miter) Writer.WriteAttributeString("stroke-linejoin", GetLineJoin(pen.LineJoin));

            // stroke-miterlimit is written only for miter joins; a negative MiterLimit leaves the
            // viewer default.
            if (pen.LineJoin == TLineJoin.Miter && pen.MiterLimit >= 0) Writer.WriteAttributeString("stroke-miterlimit", CreateEventB(pen.MiterLimit));
        }


        /// <summary>
        /// Maps line caps to SVG names; Flat and any unlisted value become butt.
        /// </summary>
        private static string GetLineCap(TLineCap lineCap)
        {
            switch (lineCap)
            {
                case TLineCap.Round:
                    return "round";
                case TLineCap.Square:
                    return "square";
                case TLineCap.Flat :
                default:
                    return "butt";
            }
        }


        /// <summary>
        /// Maps line joins to SVG names; Miter and any unlisted value give miter.
        /// </summary>
        private static string GetLineJoin(TLineJoin lineJoin)
        {
            switch (lineJoin)
            {
                case TLineJoin.Bevel:
                    return "bevel";
                case TLineJoin.Round:
                    return "round";
                case TLineJoin.Miter:
                default:
                    return "miter";
            }
        }

        /// <summary>
        /// The size is written in px with the point value; this matches because the root's viewBox
        /// makes one unit one point.
        /// </summary>
        private void SetFontStyle(TUIFont font, TUITextDecoration decoration)
        {
            Writer.WriteAttributeString("font-family", font.Name);
            if (font.Italic) Writer.WriteAttributeString("font-style", "italic");
            if (font.Bold) Writer.WriteAttributeString("font-weight", "bold");
            Writer.WriteAttributeString("font-size", CreateEventB(font.SizeInPoints) + "px");

            string textDecoration = "";
            // Single and double underlines both become a plain underline. A strikeout is appended
            // after a space so both can appear together, as in "underline line-through".
            switch (decoration.Underline)
            {
                case TUIUnderline.Single:
                    textDecoration = "underline";
                    break;

                case TUIUnderline.Double:
                    textDecoration = "underline";
                    break;
            }

            if (decoration.Strikeout != TUIStrikeout.None)
            {
                if (textDecoration != "") textDecoration += " ";
                textDecoration += "line-through";
            }

            if (textDecoration != "") Writer.WriteAttributeString("text-decoration", textDecoration);
        }

        /// <summary>
        /// Solid brushes write color and opacity inline. The four other brush kinds are registered
        /// in FillDefs, which returns the id used in a url(#id) reference, and their elements
        /// appear in defs at the end. Any other brush falls through to fill none.
        /// </summary>
        private void SetFill(TUIBrush brush)
        {
            TUISolidBrush sb;
            if (FlxUtils.IsType<TUISolidBrush>(brush, out sb)) { SetSolidFill(sb.Color); return; }

            TUILinearGradientBrush lgb;
            TUIPathGradientBrush pgb;
            TUITextureBrush tgb;
            TUIHatchBrush hb;
            if (FlxUtils.IsType<TUILinearGradientBrush>(brush, out lgb))
            {
                string gradient = FillDefs.TestDivRem(lgb);
                Writer.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            if (FlxUtils.IsType<TUIPathGradientBrush>(brush, out pgb))
            {
                string gradient = FillDefs.ParseImpl(pgb);
                Writer.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            if (FlxUtils.IsType<TUITextureBrush>(brush, out tgb))
            {
                string gradient = FillDefs.NoPrefix(tgb);
                Writer.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            if (FlxUtils.IsType<TUIHatchBrush>(brush, out hb))
            {
                string gradient = FillDefs.DoEscapeTest(hb);
                Writer.WriteAttributeString("fill", "url(#" + gradient + ")");
                return;
            }

            Writer.WriteAttributeString("fill", "none");
        }

        private void SetSolidFill(TUIColor color)
        {
            Writer.WriteAttributeString("fill", GetImagePath(color));
            Writer.WriteAttributeString("fill-opacity", CreateEventB(color.A / 255.0));
        }

        /// <summary>
        /// Writes one element per fill entry with the id from MakeArc(i + 1), so numbering starts
        /// at 1 and must match the ids SetFill handed out. Each entry has its own element name and
        /// attributes in BaseUri, and child elements in RunAs.
        /// </summary>
        private void WriteFillDefs()
        {
            for (int i = 0; i < FillDefs.CancelRoute; i++)
            {
                ClassA h = FillDefs[i];
                Writer.WriteStartElement(h.BaseUri.WriteByte);
                Writer.WriteAttributeString("id", FillDefs.MakeArc(i + 1));
                foreach (TSVGFillAttribute a in h.BaseUri.Baseline)
                {
                    Writer.WriteAttributeString(a.BindAggregate(), a.MigrateTable(), a.Measure());
                }

                foreach (Exceptions s in h.RunAs)
                {
                    Writer.WriteStartElement(s.WriteByte);
                    foreach (TSVGFillAttribute c in s.Baseline)
                    {
                        Writer.WriteAttributeString(c.BindAggregate(), c.MigrateTable(), c.Measure());
                    }
                    Writer.WriteEndElement();
                }

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds the points attribute as "x,y x,y"; for example (1,2),(3.5,4) gives "1,2 3.5,4".
        /// </summary>
        private void WritePoints(TPointF[] points)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(CreateEventB(points[i].X));
                sb.Append(',');
                sb.Append(CreateEventB(points[i].Y));
            }

            Writer.WriteAttributeString("points", sb.ToString());
        }
    
        /// <summary>
        /// Registers the clip shape and opens a g element that references it, so every later
        /// element is clipped until that group closes. Nested clip groups intersect.
        /// </summary>
        private void AddClip(CssFixture clip)
        {
             string idPath = ClipList.FillList(clip);
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("clip-path", "url(#" + idPath + ")");
        }

        /// <summary>
        /// Writes one clipPath per registered clip with ids from AddBorder(i + 1), starting at 1. A
        /// clip with style None gives an empty clipPath.
        /// </summary>
        private void WriteClipPaths()
        {
            for (int i = 0; i < ClipList.ValueString; i++)
            {
                CssFixture cora = ClipList[i];
                Writer.WriteStartElement("clipPath");
                Writer.WriteAttributeString("id", ClipList.AddBorder(i+1));

                switch (cora.TestScopes)
                {
                    case TClippingStyle.Include:
                        WriteIncludeClip(cora);
                        break;

                    case TClippingStyle.Exclude:
                        WriteExcludeClip(cora);
                        break;
                    
                    case TClippingStyle.None:
                        break;
                }

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Include clips draw the shape itself. Section is a rectangle from two corner points,
        /// OneMillis is a set of Bezier subpaths in one path, and HandlerBMock is a polygon from
        /// the first point list. Any other kind raises an internal error.
        /// </summary>
        private void WriteIncludeClip(CssFixture clip)
        {
            switch (clip.ClusterDns)
            {
                case GMailService.Section:
                    Writer.WriteStartElement("rect");
                    WriteRect(TUIRectangle.FromLTRB(clip.FieldsBuilder[0][0].X, clip.FieldsBuilder[0][0].Y, clip.FieldsBuilder[0][1].X, clip.FieldsBuilder[0][1].Y));
                    Writer.WriteEndElement();
                    break;
                
                case GMailService.OneMillis:
                    Writer.WriteStartElement("path");
                    StringBuilder sb = new StringBuilder();
                    string p = "";
                    for (int i = 0; i < clip.FieldsBuilder.Length; i++)
                    {
                        // Skips null or empty subpaths; p is empty before the first written
                        // subpath and a space before the others.
                        if (clip.FieldsBuilder[i] == null || clip.FieldsBuilder[i].Length < 1) continue;
                        AppendBezierPath(ref sb, clip.FieldsBuilder[i], p);
                        p = " ";
                    }

                    Writer.WriteAttributeString("d", sb.ToString());
                    Writer.WriteEndElement();
                    break;

                case GMailService.HandlerBMock:
                    Writer.WriteStartElement("polygon");
                    WritePoints(clip.FieldsBuilder[0]);
                    Writer.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }
        /// <summary>
        /// Exclude clips keep everything outside the shape. The path starts with the whole page
        /// rectangle and then adds the shape, and the even-odd rule makes the overlap a hole.
        /// clip-rule is set on the clipPath and is inherited by its child path.
        /// </summary>
        private void WriteExcludeClip(CssFixture clip)
        {
            Writer.WriteAttributeString("clip-rule", "evenodd");
            switch (clip.ClusterDns)
            {
                case GMailService.Section:
                    Writer.WriteStartElement("path");
                    // The rectangle is traced from its two corners after the page outline; for
                    // example (1,2) and (5,6) give "M1,2 L1,6 L5,6 L5,2 Z".
                    Writer.WriteAttributeString("d", GetPageRectPath() + " M" + CreateEventB(clip.FieldsBuilder[0][0].X) + "," + CreateEventB(clip.FieldsBuilder[0][0].Y) + " L" + CreateEventB(clip.FieldsBuilder[0][0].X) + "," + CreateEventB(clip.FieldsBuilder[0][1].Y) + " L" + CreateEventB(clip.FieldsBuilder[0][1].X) + "," + CreateEventB(clip.FieldsBuilder[0][1].Y) + " L" + CreateEventB(clip.FieldsBuilder[0][1].X) + "," + CreateEventB(clip.FieldsBuilder[0][0].Y) + " Z");
                    Writer.WriteEndElement();
                    break;
                
                case GMailService.OneMillis:
                    Writer.WriteStartElement("path");
                    StringBuilder sb = new StringBuilder();
                    string p = GetPageRectPath();
                    for (int i = 0; i < clip.FieldsBuilder.Length; i++)
                    {
                        if (clip.FieldsBuilder[i] == null || clip.FieldsBuilder[i].Length < 1) continue;
                        AppendBezierPath(ref sb, clip.FieldsBuilder[i], p);
                        // The page outline precedes only the first subpath, so every curve is cut
                        // out of the page under the even-odd rule.
                        p = " ";
                    }

                    Writer.WriteAttributeString("d", sb.ToString());
                    Writer.WriteEndElement();
                    break;

                case GMailService.HandlerBMock:
                    Writer.WriteStartElement("path");
                    // GetPolygonPath adds no leading space, so its M directly follows the Z of the
                    // page outline.
                    Writer.WriteAttributeString("d", GetPageRectPath() + GetPolygonPath(clip.FieldsBuilder[0]));
                    Writer.WriteEndElement();
                    break;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Builds "Mx,yLx,y..." with no closing Z, and an empty array gives an empty string.
        /// Example: (0,0),(2,0),(2,2) gives "M0,0L2,0L2,2".
        /// </summary>
        private static string GetPolygonPath(TPointF[] points)
        {
            if (points.Length == 0) return "";
            StringBuilder sb = new StringBuilder();
            sb.Append("M" + CreateEventB(points[0].X) + "," + CreateEventB(points[0].Y));
            for (int i = 1; i < points.Length; i++)
            {
                sb.Append("L" + CreateEventB(points[i].X) + "," + CreateEventB(points[i].Y));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Outline of the whole canvas set by DoMiter; for example 200 by 100 gives "M0,0 L200,0
        /// L200,100 L0,100 Z".
        /// </summary>
        private string GetPageRectPath()
        {
             return "M0,0 L" + CreateEventB(CanvasSize.Width) + ",0 L" + CreateEventB(CanvasSize.Width) + "," + CreateEventB(CanvasSize.Height) + " L0," + CreateEventB(CanvasSize.Height) + " Z";
        }

        /// <summary>
        /// Writes x, y, width and height on the current element; used by rectangles, images, links
        /// and include clips.
        /// </summary>
        private void WriteRect(TUIRectangle rect)
        {
            Writer.WriteAttributeString("x", CreateEventB(rect.X));
            Writer.WriteAttributeString("y", CreateEventB(rect.Y));
            Writer.WriteAttributeString("width", CreateEventB(rect.Width));
            Writer.WriteAttributeString("height", CreateEventB(rect.Height));
        }

        /// <summary>
        /// Writes one subpath: a move to the first point, then "C" followed by the remaining points
        /// as cubic control and end points. The array must not be empty, since points[0] is read.
        /// </summary>
        private static void AppendBezierPath(ref StringBuilder sb, TPointF[] points, string prefix)
        {
            // The prefix separates subpaths that share one "d" attribute. In exclude clips it also
            // carries the page rectangle before the first subpath.
            if (prefix != null) sb.Append(prefix);
            sb.Append('M');
            sb.Append(CreateEventB(points[0].X));
            sb.Append(' ');
            sb.Append(CreateEventB(points[0].Y));
            sb.Append('C');

            for (int i = 1; i < points.Length; i++)
            {
                if (i > 1)
                {
                    // A newline replaces the separating space before points 13, 25, 37 and so on,
                    // and a space is used everywhere else.
                    if (i % 12 == 1)
                        sb.Append('\n');
                    else
                        sb.Append(' ');
                }

                sb.Append(CreateEventB(points[i].X));
                sb.Append(' ');
                sb.Append(CreateEventB(points[i].Y));
            }

            // A chain of cubic segments needs 1 + 3k points with k at least 1; if the count
            // already fits, nothing is added.
            if (points.Length >= 4 && (points.Length - 4) % 3 == 0) return;
            // Otherwise the last point is repeated to reach the next valid count. Examples: 2
            // points pad to 4, 3 to 4, 5 to 7, 6 to 7 and 8 to 10.
            int dest = 4;

            if (points.Length > dest)
                dest = 7 + (points.Length - 5) / 3 * 3;
            
            for (int i = points.Length; i < dest; i++)
            {
                sb.Append(' ');
                sb.Append(CreateEventB(points[points.Length - 1].X));
                sb.Append(' ');
                sb.Append(CreateEventB(points[points.Length - 1].Y));
            }
        }

        /// <summary>
        /// Same as the overload with a pen, passing no pen.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo UserErrorIcon, TUIFont Version1, TUITextDecoration WholeSalePrice, TUIBrush WrittenEvents, ref double HasLayoutInfo, double InStandbyMode, bool AvatarUrl, double Lastname, TUIInfo IsBsonMaxKey)
        {
            DrawString(UserErrorIcon, Version1, WholeSalePrice, null, WrittenEvents, ref HasLayoutInfo, InStandbyMode, AvatarUrl, Lastname, IsBsonMaxKey);
        }

        /// <summary>
        /// Writes one text element. Nothing is drawn if the PointOutside check on the position
        /// returns true or if the text is empty. Newlines are removed because an SVG text element
        /// does not break lines. For right-to-left text, x moves right by CustomProperty so the rtl
        /// run starts at the right edge. y is raised by the font descent to give the baseline.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo NamespaceUri, TUIFont SupportsMeta, TUITextDecoration CurrentObject, TUIPen NumberUpdated, TUIBrush CompleteCalled, ref double ShowSpinner, double SerializerType, bool CryptoKey, double CustomProperty, TUIInfo HadErrors)
        {
            if (PointOutside.CheckOnly(ShowSpinner, SerializerType)) return;

            TFlxReadingOrder rawReadingOrder = NamespaceUri.DefinedReadingOrder();
            if (string.IsNullOrEmpty(NamespaceUri.Text.Value)) return;
            string s = NamespaceUri.Text.Value.Replace("\n", "");

            double x = ShowSpinner;
            if (rawReadingOrder == TFlxReadingOrder.RightToLeft)
                x = ShowSpinner + CustomProperty;

            Writer.WriteStartElement("text");
            Writer.WriteAttributeString("x", CreateEventB(x));
            var y = SerializerType - FontDescent(SupportsMeta);
            Writer.WriteAttributeString("y", CreateEventB(y));

            // Plain path: a single run with all attributes on the text element; WriteTextRun gets
            // equal y values and writes no extra y.
            if (NamespaceUri.Text.RTFRunCount == 0 || HadErrors == null)
            {
                WriteTextRun(s, SupportsMeta, CurrentObject, NumberUpdated, CompleteCalled, rawReadingOrder, y, y);
                Writer.WriteEndElement();

                // When CryptoKey is set, ShowSpinner moves by the measured width, and IncX makes
                // the move leftward for rtl text.
                if (CryptoKey)
                    ShowSpinner = ShowSpinner + IncX(MeasureString(NamespaceUri, SupportsMeta, new TPointF(x, SerializerType), HadErrors).Width, rawReadingOrder);
            }
            else
            {
                // Rich path: Type1Point3 receives the writer, the info, the base y and callbacks
                // for writing a run and for font descent, and is handed to UnicodeBreak, so runs
                // go through WriteTextRun inside this text element.
                WriteDirection(rawReadingOrder);
                Type1Point3 g = new Type1Point3(Writer, HadErrors, y, SupportsMeta, CurrentObject, NumberUpdated, CompleteCalled, rawReadingOrder, y, (text, font, decoration, pen, brush, readingOrder, runY, baseY) => WriteTextRun(text, font, decoration, pen, brush, readingOrder, runY, baseY), runFont => FontDescent(runFont));
                NamespaceUri.UnicodeBreak(false, g);
                Writer.WriteEndElement();

                if (CryptoKey)
                    ShowSpinner = ShowSpinner + IncX(MeasureString(NamespaceUri, SupportsMeta, new TPointF(x, SerializerType), HadErrors).Width, rawReadingOrder);
            }
        }

        /// <summary>
        /// Writes the attributes and content of one run into the element already open. y is written
        /// only when it differs from baseY, the baseline already on the text element. xml:space
        /// preserve is added when NormalizeSpaces reports leading or repeated whitespace, which SVG
        /// would otherwise collapse. Font, stroke, fill and direction follow, and the text comes
        /// last.
        /// </summary>
        private void WriteTextRun(string text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, TFlxReadingOrder readingOrder, double y, double baseY)
        {
            bool hasSpace;
            string t = NormalizeSpaces(text, out hasSpace);
            
            if (y != baseY) Writer.WriteAttributeString("y", CreateEventB(y));
            if (hasSpace) Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            
            SetFontStyle(font, decoration);
            SetStroke(pen);

            SetFill(brush);
            WriteDirection(readingOrder);
            Writer.WriteValue(t);
        }


        /// <summary>
        /// Signed advance: the width moves x right for left-to-right text and left for
        /// right-to-left text, so 30 becomes -30.
        /// </summary>
        public override double IncX(double ToolBar, TFlxReadingOrder SubProp)
        {
            if (SubProp == TFlxReadingOrder.RightToLeft) return -ToolBar;
            return ToolBar;
        }

        /// <summary>
        /// Only right-to-left writes attributes, both the SVG direction property and dir; context
        /// and left-to-right use the default.
        /// </summary>
        private void WriteDirection(TFlxReadingOrder readingOrder)
        {
            switch (readingOrder)
            {
                case TFlxReadingOrder.Context:
                case TFlxReadingOrder.LeftToRight:
                    break;

                case TFlxReadingOrder.RightToLeft:
                    Writer.WriteAttributeString("direction", "rtl");
                    Writer.WriteAttributeString("dir", "rtl");
                    break;
            }
        }

        private static string NormalizeSpaces(string text, out bool preserveSpace)
        {
            preserveSpace = false;
            if (string.IsNullOrEmpty(text)) return text;

            StringBuilder sb = null;
            int st = 0;
            bool start = true;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 65533 || text[i] <= ' ')
                {
                    if (text[i] == ' ' || text[i] == '\t' || text[i] == '\n')
                    {
                        if (start)
                        {
                            preserveSpace = true;
                            continue;
                        }

                        start = true;
                        continue;
                    }

                    start = false;
                }
                else
                {
                    start = false;
                    continue;
                }

                if (start) preserveSpace = true;
                if (sb == null) sb = new StringBuilder(text.Length + 30);
                sb.Append(text, st, i - st);
                sb.Append(' ');
                st = i + 1;
            }

            if (sb == null) return text;
            sb.Append(text, st, text.Length - st);
            return sb.ToString();
        }

        /// <summary>
        /// The position does not change the measure; the call delegates to the three-argument
        /// overload.
        /// </summary>
        public override TUISize MeasureString(TTextAndUnicodeInfo IsEditable, TUIFont Metrics, TPointF LastIntent, TUIInfo OpenRecent)
        {
            return MeasureString(IsEditable, Metrics,  OpenRecent);
        }

        /// <summary>
        /// Empty or null text still reports a line height: the Mg sample is measured and only its
        /// width is set to zero.
        /// </summary>
        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo VaryByType, TUIFont ExternalHttpIp, TUIInfo SiteBase)
        {
            if (VaryByType == null || VaryByType.Text.Length == 0)
            {
                TUISize sz = MeasureString(TTextAndUnicodeInfo.Mg, ExternalHttpIp, SiteBase);
                sz.Width = 0;
                return sz;
            }

            return MeasureString(VaryByType, ExternalHttpIp, SiteBase);
        }

        /// <summary>
        /// Width and height come from the font at 72 dpi, so one unit is one point, matching the
        /// root's pt sizing.
        /// </summary>
        public override TUISize MeasureString(TTextAndUnicodeInfo Tenant, TUIFont TokenAccessKey, TUIInfo FileSummaries)
        {
            return new TUISize(TokenAccessKey.GetWidth(Tenant.Text, 72, Tenant.DefinedReadingOrder()), TokenAccessKey.GetHeight(72));
        }

        public override double FontDescent(TUIFont Int16Property)
        {
            return Int16Property.FontDescent();
        }

        public override double FontLinespacing(TUIFont CatchBlocks)
        {
            return CatchBlocks.FontLinespacing();
        }

        /// <summary>
        /// Needs a pen and at least two points; the result is written as an unfilled polyline.
        /// </summary>
        public override void DrawLinesWithoutArrows(TUIPen FontSize, TPointF[] RequiresAmount)
        {
            if (FontSize == null || RequiresAmount == null || RequiresAmount.Length < 2)
                return;

            Writer.WriteStartElement("polyline");
            SetStroke(FontSize);
            SetFill(null);

            WritePoints(RequiresAmount);
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Fills without a stroke, and a null brush draws nothing.
        /// </summary>
        public override void FillRectangle(TUIBrush ResourceId, TUIRectangle PrefixString)
        {
            if (ResourceId == null) return;
            Writer.WriteStartElement("rect");
            SetStroke(null);
            SetFill(ResourceId);
            WriteRect(PrefixString);
            Writer.WriteEndElement();
        }

        /// <summary>
        /// With no clipping style this paints the rectangle. Any other style paints nothing and
        /// opens a clip group from the rectangle's two corners, which clips everything drawn after
        /// it. CurrentClip becomes Empty because the result is not tracked as a rectangle.
        /// </summary>
        public override void FillRectangle(TUIBrush DatabasePath, TUIRectangle RunTicks, TClippingStyle Values1)
        {
            if (DatabasePath == null) return;

            switch (Values1)
            {
                case TClippingStyle.None:
                    Writer.WriteStartElement("rect");
                    SetFill(DatabasePath);
                    WriteRect(RunTicks);
                    Writer.WriteEndElement();
                    break;

                default :
                    AddClip(new CssFixture(GMailService.Section, Values1, new TPointF[] { new TPointF(RunTicks.Left, RunTicks.Top), new TPointF(RunTicks.Right, RunTicks.Bottom) }));
                    SetClipState(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Same as the rectangle overload, but built from a position and size.
        /// </summary>
        public override void FillRectangle(TUIBrush IsBinary, double RequestHeaders, double SomeDate, double IsUnhandled, double TagSet)
        {
            if (IsBinary == null) return;
            Writer.WriteStartElement("rect");
            SetStroke(null);
            SetFill(IsBinary);
            WriteRect(new TUIRectangle(RequestHeaders, SomeDate, IsUnhandled, TagSet));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Draws an outline only, and a null pen draws nothing.
        /// </summary>
        public override void DrawRectangle(TUIPen Updates, double Privacy, double FieldMap, double BackgroundFill, double RelatedSymbols)
        {
            if (Updates == null) return;
            Writer.WriteStartElement("rect");
            SetStroke(Updates);
            SetFill(null);
            WriteRect(new TUIRectangle(Privacy, FieldMap, BackgroundFill, RelatedSymbols));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Draws when either the pen or the brush is given; SetStroke and SetFill handle the one
        /// that is null.
        /// </summary>
        public override void DrawAndFillRectangle(TUIPen Extrainfo, TUIBrush AllLanguages, double IsFromFile, double IsPrivate, double DefaultIntent, double GenderEnum)
        {
            if (Extrainfo == null && AllLanguages == null) return;
            Writer.WriteStartElement("rect");
            SetStroke(Extrainfo);
            SetFill(AllLanguages);
            WriteRect(new TUIRectangle(IsFromFile, IsPrivate, DefaultIntent, GenderEnum));
            Writer.WriteEndElement();
       }

        /// <summary>
        /// Without clipping, all non-empty subpaths go into one d attribute, and CorArrayValue[i]
        /// adds Z to close subpath i, so CorArrayValue must be at least as long as ExpiresColumn.
        /// With a clipping style, the shapes become a clip group instead, and only when a brush is
        /// given.
        /// </summary>
        public override void DrawAndFillBeziersWithoutArrows(TUIPen UserStackFrame, TUIBrush PressAnyKey, TPointF[][] ExpiresColumn, bool[] CorArrayValue, TClippingStyle Placement)
        {
            if (ExpiresColumn == null || ExpiresColumn.Length < 1) return;
            switch (Placement)
            {
                case TClippingStyle.None:
                    Writer.WriteStartElement("path");
                    SetStroke(UserStackFrame);
                    SetFill(PressAnyKey);
                    
                    StringBuilder sb = new StringBuilder();
                    string pre = "";
                    for (int i = 0; i < ExpiresColumn.Length; i++)
                    {
                        if (ExpiresColumn[i] == null || ExpiresColumn[i].Length < 1) continue;
                        AppendBezierPath(ref sb, ExpiresColumn[i], pre);
                        pre = " ";
                        if (CorArrayValue[i]) sb.Append(" Z");
                    }

                    string s = sb.ToString();
                    Writer.WriteAttributeString("d", s);
                    Writer.WriteEndElement();
                    break;

                default:
                    if (PressAnyKey == null) break;
                    AddClip(new CssFixture(GMailService.OneMillis, Placement, ExpiresColumn));
                    SetClipState(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Same split as the Bezier method: it draws a polygon, or with a clipping style and a
        /// brush it opens a clip group from the points.
        /// </summary>
        public override void DrawAndFillPolygon(TUIPen DefaultAccents, TUIBrush Hierarchical, TPointF[] HasProperties, TClippingStyle DataDirectory)
        {
            switch (DataDirectory)
            {
                case TClippingStyle.None:
                    Writer.WriteStartElement("polygon");
                    SetStroke(DefaultAccents);
                    SetFill(Hierarchical);

                    WritePoints(HasProperties);
                    Writer.WriteEndElement();
                    break;

                default:
                    if (Hierarchical == null) break;
                    AddClip(new CssFixture(GMailService.HandlerBMock, DataDirectory, HasProperties));
                    SetClipState(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Skips source rectangles whose rounded width or height is zero or less. The original
        /// bytes are embedded unchanged only when no adjustment is needed and the source rectangle
        /// covers the whole image; ForumId is preferred there and marks the data as SVG. Otherwise
        /// GetImageWithAtts builds a cropped or adjusted copy, which is disposed after writing.
        /// </summary>
        public override void DrawImage(TUIImage ClientSample, TUIRectangle HasEvents, TUIRectangle IsReference, long Altitude, int Surrounding, int PersistCommit, int WriterList, TUIColor LockStatistics, Stream PageSize, Stream ForumId)
        {
            if (Convert.ToInt32(IsReference.Width) <= 0 || Convert.ToInt32(IsReference.Height) <= 0) return;

            //Check if needs to be rendered or we can just pass-through.
            bool needsRender = Surrounding != 0 || PersistCommit != 65536 || WriterList != 0 || LockStatistics != TUIColor.Empty;
            needsRender |= ClientSample.RawFormat != TXlsImgType.Jpeg && Altitude != -1;  //Bitmap may ignore transparent background.
            
            if (!needsRender && IsReference.Top == 0 && IsReference.Left == 0 && IsReference.Width == ClientSample.Width && IsReference.Height == ClientSample.Height)
            {
                Stream usedStream = ForumId ?? PageSize;
                WriteImage(ForumId != null, ClientSample, HasEvents, usedStream, Altitude, ClientSample.RawFormat == TXlsImgType.Jpeg);
            }
            else
            {
                using (TUIImage img = ClientSample.GetImageWithAtts(IsReference, Altitude, Surrounding, PersistCommit, WriterList, LockStatistics, needsRender))
                {
                    if (img == null)
                    {
                        // A null copy falls back to embedding the PageSize bytes of the source
                        // image.
                        WriteImage(false, ClientSample, HasEvents, PageSize, Altitude, ClientSample.RawFormat == TXlsImgType.Jpeg);
                    }
                    else
                    {
                        bool useJpeg = ClientSample.RawFormat == TXlsImgType.Jpeg;
                        // The new image already carries the adjustments, so no transparent color
                        // is passed on, and JPEG sources stay JPEG.
                        WriteImage(false, img, HasEvents, null, -1, useJpeg);
                    }
                }
            }
        }

        /// <summary>
        /// Skips empty images, empty destinations and a null href. preserveAspectRatio none
        /// stretches the image to fill destRect exactly.
        /// </summary>
        private void WriteImage(bool isSvg, TUIImage image, TUIRectangle destRect, Stream imageData, long transparentColor, bool useJpeg)
        {
            if (image.Width <= 0 || image.Height <= 0) return;
            if (destRect.Width <= 0 || destRect.Height <= 0) return;

            string href = GetProjection(isSvg && imageData != null, image, imageData, transparentColor, useJpeg);
            if (href == null) return;

            Writer.WriteStartElement("image");
            WriteRect(destRect);
            Writer.WriteAttributeString("preserveAspectRatio", "none");
            Writer.WriteAttributeString("href", LastTotalTime, href);
            Writer.WriteEndElement();
        }


        /// <summary>
        /// Returns a data URI. With RawBytes the stream is embedded as SVG, or an empty string is
        /// returned if there is no stream. Otherwise PNG and JPEG streams are embedded as they are,
        /// and anything else is encoded from the image, as JPEG when DefaultTimeout is set and as
        /// PNG if it is not.
        /// </summary>
        public static string GetProjection(bool RawBytes, TUIImage Translation, Stream EventType, long LastSendTime, bool DefaultTimeout)
        {
            if (RawBytes)
            {
                if (EventType == null) return "";
                return THtmlDataUri.GetUriBase64("image/svg+xml", ReadAllBytes(EventType));
            }

            if (EventType != null)
            {
                if (Translation.RawFormat == TXlsImgType.Png) 
                    return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(EventType));
                if (Translation.RawFormat == TXlsImgType.Jpeg) 
                    return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(EventType));
            }

            using (MemoryStream ms = new MemoryStream())
            {
                if (DefaultTimeout)
                {
                    Translation.Save(ms, TXlsImgType.Jpeg);
                    return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
                }

                Translation.Save(ms, TXlsImgType.Png);
                return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
            }
        }

        /// <summary>
        /// Rewinds and reads the whole stream into an array of its Length, so the stream must be
        /// seekable.
        /// </summary>
        private static byte[] ReadAllBytes(Stream data)
        {
            data.Position = 0;
            byte[] stringBytes = new byte[data.Length];
            Sh.Read(data, stringBytes, 0, stringBytes.Length);
            return stringBytes;
        }

        /// <summary>
        /// A null pen draws nothing; a line gets stroke attributes only.
        /// </summary>
        public override void DrawLineWithoutArrows(TUIPen SortBy, double ExtraParsers, double ZipCode, double ParentProperty, double IsVirtual)
        {
            if (SortBy == null) return;
            Writer.WriteStartElement("line");
            SetStroke(SortBy);
            Writer.WriteAttributeString("x1", CreateEventB(ExtraParsers));
            Writer.WriteAttributeString("y1", CreateEventB(ZipCode));
            Writer.WriteAttributeString("x2", CreateEventB(ParentProperty));
            Writer.WriteAttributeString("y2", CreateEventB(IsVirtual));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Keeps HasClip and CurrentClip in step; an Empty rectangle means the bounds are unknown.
        /// </summary>
        private void SetClipState(bool hasClip, TUIRectangle clipRect)
        {
            HasClip = hasClip;
            CurrentClip = clipRect;
        }

        /// <summary>
        /// Adds an include clip from the rectangle's top-left and bottom-right corners.
        /// </summary>
        private void AddClipRect(TUIRectangle rect)
        {
            AddClip(new CssFixture(GMailService.Section, TClippingStyle.Include, new TPointF[] {new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
         }

        /// <summary>
        /// Nests a new clip inside the current ones, which intersects them. The resulting bounds
        /// are not computed, so CurrentClip becomes Empty.
        /// </summary>
        public override void SetClipIntersect(TUIRectangle LoginValidator)
        {
            AddClipRect(LoginValidator);
            SetClipState(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Returns early when the same rectangle is already the clip. If a clip is active, popping
        /// and re-pushing the last saved state closes every group opened since then, clip groups
        /// and transforms alike, and restores the matrix before the new clip group opens.
        /// </summary>
        public override void SetClipReplace(TUIRectangle Session)
        {
            if (CurrentClip != TUIRectangle.Empty && CurrentClip == Session) return;

            if (HasClip)
            {
                RestoreState();
                SaveState();
            }

            AddClipRect(Session);
            SetClipState(true, Session);            
        }

        /// <summary>
        /// Unwinds the same way without adding a new clip, and does nothing when no clip is active.
        /// </summary>
        public override void ResetClip()
        {
            if (!HasClip) return;
            RestoreState();
            SaveState();
            SetClipState(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Records the current group count and a copy of the matrix.
        /// </summary>
        public override void SaveState()
        {
            SavedStates.Push(new VarReader(OpenGroups, GetMatrix()));
        }

        /// <summary>
        /// Pops the latest state, ends the groups opened since it was saved and restores its
        /// matrix. Each call needs an earlier SaveState, because Stack.Pop throws
        /// InvalidOperationException on an empty stack.
        /// </summary>
        public override void RestoreState()
        {
            VarReader gs = SavedStates.Pop();
            CloseGroups(OpenGroups - gs.StepOver);
            Matrix = gs.Writelog;
        }

        /// <summary>
        /// Writes an a element with an xlink href, an optional xlink title and, when set, show new.
        /// It wraps a rectangle with zero fill opacity over the given area, so the area is
        /// clickable without changing what is seen.
        /// </summary>
        public override void AddHyperlink(double BookRestaurant, double CustomerName, double Immediate, double GrocerySynonym, string FciEnergy, string GivenName)
        {
            Writer.WriteStartElement("a");
            Writer.WriteAttributeString("href", LastTotalTime, FciEnergy);

            if (!string.IsNullOrEmpty(GivenName))
                Writer.WriteAttributeString("title", LastTotalTime, GivenName);
            if (OpenLinksInNewWindow)
                Writer.WriteAttributeString("show", LastTotalTime, "new");

            Writer.WriteStartElement("rect");
            Writer.WriteAttributeString("fill", "white");
            Writer.WriteAttributeString("fill-opacity", "0");
            WriteRect( new TUIRectangle(BookRestaurant, CustomerName, Immediate, GrocerySynonym));
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }


        /// <summary>
        /// Lets callers pass rich text, which DrawString writes as separate runs.
        /// </summary>
        public override bool CanRenderRichText
        {
            get { return true; }
        }
        /// <summary>
        /// XLink namespace for the href, title and show attributes on images and links.
        /// </summary>
        internal const string LastTotalTime = "http://www.w3.org/1999/xlink";
        private const string SvgNamespace = "http://www.w3.org/2000/svg";
    }
}
