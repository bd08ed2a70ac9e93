using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using System.Xml;
using System.IO;
using System.Globalization;

////    Calling Convention:
////A-Render should always set the clip.
////B-Render parameters must never be modified.
////C-Warnings and errors should be done on the API level.
////E-Both Brush and Pen can be null and no error should be raised.

namespace FlexCel.Render
{
    /// <summary>
    /// This class encapsulates several functions used by TBaseRenderer to draw objects. 
    /// Using this class you can write your own renderers and draw spreadsheets to almost any 
    /// object that supports those graphics methods.
    /// </summary>
    /// <remarks>Instead of inheriting from TBaseRenderer, you can consider writing your own functions around this class. That will
    /// give you more flexibility.
    /// </remarks>
    internal class Actions: TBaseGraphics
    {
        XmlWriter w;

        TUISize DisplayArea;
        TUIRectangle CurrentClip = TUIRectangle.Empty;
        bool HasClip = false;

        Stack<HelpActions> SavedStates = new Stack<HelpActions>();
        int OpenGroups = 0;
        readonly AdhocOutliner Clips;
        readonly FindByCommand Brushes;
        readonly bool LinksInNewWindow;

        double[] CurrentMatrix;

        internal const string StaticFields = "http://www.w3.org/1999/xlink";
        const string SvgNamespace = "http://www.w3.org/2000/svg";

        internal Actions(XmlWriter w, string ErrorSubcode, bool ReqTimedOut)
        {
            this.w = w;
            Clips = new AdhocOutliner(ErrorSubcode);
            Brushes = new FindByCommand(ErrorSubcode);
            LinksInNewWindow = ReqTimedOut;
            CurrentMatrix = new double[]{1.0, 0.0, 0.0, 1.0, 0.0, 0.0};
        }

        /// <summary>
        /// Creates a standard string format and resets the clip. Before you can use this function, you need to set ClipBounds.<br/>
        /// This function must be called at the beginning of the drawing operation.
        /// </summary>
        public override void CreateSFormat()
        {
            base.CreateSFormat();
            OpenGroups = 0;
            CurrentMatrix = new double[]{1.0, 0.0, 0.0, 1.0, 0.0, 0.0};
            // This pushes the base state with zero open groups. ResetClip and SetClipReplace
            // restore to it and then push it again, so the stack is never left empty.
            SaveState();
        }

        public void ArrayULong(string Title, string Description, TUISize Viewbox, IEnumerable<TSVGAttribute> Attributes)
        {
            DisplayArea = Viewbox;
            w.WriteStartElement("svg", SvgNamespace);
            w.WriteAttributeString("xmlns", "xlink", null, StaticFields);
            if (!HasAttribute(Attributes, "version")) w.WriteAttributeString("version", "1.1");
            // The viewBox is in the same units as the width and height in points, so one drawing
            // unit equals one point.
            if (!HasAttribute(Attributes, "viewBox")) w.WriteAttributeString("viewBox", "0 0 " + IntToHex(Viewbox.Width) + " " + IntToHex(Viewbox.Height));
            if (!HasAttribute(Attributes, "width")) w.WriteAttributeString("width", IntToHex(Viewbox.Width) + "pt");
            if (!HasAttribute(Attributes, "height")) w.WriteAttributeString("height", IntToHex(Viewbox.Height) + "pt");
            if (Attributes != null) 
                foreach(TSVGAttribute Att in Attributes)
                    w.WriteAttributeString(Att.Name, Att.Namespace, Att.Value);

            if (!string.IsNullOrEmpty(Title)) w.WriteElementString("title", Title);
            if (!string.IsNullOrEmpty(Description)) w.WriteElementString("desc", Description);
        }

        private static bool HasAttribute(IEnumerable<TSVGAttribute> attributes, string name)
        {
            if (attributes == null) return false;
            foreach (TSVGAttribute att in attributes)
            {
                if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
            }
            return false;
        }

        public void CaretOpacity1()
        {
            // Any groups still open are closed before the defs and the root element. Otherwise the
            // later WriteEndElement calls would close the wrong elements.
            SetLevel(OpenGroups);
            // Clip and brush definitions are gathered while drawing and written only at the end.
            // Their ids are referenced by url(#...) earlier in the document, which SVG allows.
            if (Clips.TrackingLink > 0 || Brushes.OpenRecent > 0)
            {
                w.WriteStartElement("defs");
                WriteClipDefs();
                WriteBrushDefs();
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        private void SetLevel(int HasNoValue)
        {
            for (int i = 0; i < HasNoValue; i++) w.WriteEndElement();
            OpenGroups -= HasNoValue;
        }

        public override TUIRectangle ClipBounds
        {
            get { return CurrentClip; }
        }


        /// <summary>
        /// Saves the current graphics coordinate system and rotates it around a specified angle in degrees.
        /// </summary>
        /// <param name="Left">Left coordinate.</param>
        /// <param name="Top">Top coordinate.</param>
        /// <param name="Angle">Angle in degrees to rotate.</param>
        public override void Rotate(double Left, double Top, double Angle)
        {
            w.WriteStartElement("g");
            OpenGroups++;
            // SVG rotate turns clockwise in y-down coordinates, so the angle is negated to match
            // the caller's counterclockwise degrees. The translations make (Left, Top) the pivot.
            w.WriteAttributeString("transform", "translate(" + IntToHex(Left) + "," + IntToHex(Top) + ") rotate(" + IntToHex(-Angle) + ") translate(" + IntToHex(-Left) + "," + IntToHex(-Top) + ")");
            double ang = -Angle * Math.PI/180.0;

            double cos = Math.Cos(ang);
            double sin = Math.Sin(ang);

            // The tracked matrix mirrors the SVG transform in the same order, so Transform and
            // GetMatrix report the coordinates actually drawn.
            TranslateMatrix(ref CurrentMatrix, Left, Top);

            RotateMatrix(ref CurrentMatrix, cos, sin);

            TranslateMatrix(ref CurrentMatrix, -Left, -Top);
        }

        /// <summary>
        /// Saves the current graphics coordinate system and scales it around a given point by a factor.
        /// </summary>
        /// <param name="CenterX">X coordinate of the center of the scaling.</param>
        /// <param name="CenterY">Y coordinate of the center of the scaling.</param>
        /// <param name="ScaleX">Horizontal Scale Factor.</param>
        /// <param name="ScaleY">Vertical Scale Factor.</param>
        public override void Scale(double CenterX, double CenterY, double ScaleX, double ScaleY)
        {
            w.WriteStartElement("g");
            OpenGroups++;
            w.WriteAttributeString("transform", "translate(" + IntToHex(CenterX) + "," + IntToHex(CenterY) + ") scale(" + IntToHex(ScaleX) + "," + IntToHex(ScaleY) + ") translate(" + IntToHex(-CenterX) + "," + IntToHex(-CenterY) + ")");
            TranslateMatrix(ref CurrentMatrix, CenterX, CenterY);
            ScaleMatrix(ref CurrentMatrix, ScaleX, ScaleY);
            TranslateMatrix(ref CurrentMatrix, -CenterX, -CenterY);
        }

        /// <summary>
        /// Saves the current graphics coordinate system and scales it by a given factor.
        /// </summary>
        /// <param name="ScaleX">Horizontal Scale Factor.</param>
        /// <param name="ScaleY">Vertical Scale Factor.</param>
        public override void Scale(double ScaleX, double ScaleY)
        {
            w.WriteStartElement("g");
            OpenGroups++;
            w.WriteAttributeString("transform", "scale(" + IntToHex(ScaleX) + "," + IntToHex(ScaleY) + ")");
            ScaleMatrix(ref CurrentMatrix, ScaleX, ScaleY);
        }

        /// <summary>
        /// Converts a point in the current graphics coordinate system to graphics coordinates.
        /// </summary>
        /// <param name="P">A point in the current graphics coordinate system.</param>
        public override TPointF Transform(TPointF P)
        {
            return Transform(P, CurrentMatrix);
        }
        public override double[] GetMatrix()
        {
            return (double[])CurrentMatrix.Clone();
        }


        public static string IntToHex(double aValue)
        {
            // The invariant culture guarantees a '.' decimal separator, which SVG requires, and at
            // most four decimals are kept. Example: 1.23456 becomes "1.2346".
            string Result = aValue.ToString("0.####", CultureInfo.InvariantCulture);
            // Small negative values round to "-0" with this format, for example -0.00001. That is
            // rewritten to "0" for cleaner output.
            if (Result == "-0") Result = "0"; 
            return Result;
        }

        public static string TestFreeze(TUIColor Color)
        {
            return THtmlColors.GetColor(Color);
        }

        static string GetDashArray(TUIDashStyle DashStyle, double Width, TLineCap LineCap)
        {
            double[] Style = DashCalculator.GetDashStyle(DashStyle, Width, LineCap, true);

            if (Style == null) return string.Empty;
            StringBuilder Add = new StringBuilder();
            for (int i=0; i < Style.Length; i++)
            {
                if (i>0) Add.Append(' ');
                Add.Append(IntToHex(Style[i]));
            }
            return Add.ToString();
        }

        private void WritePen(TUIPen Pen)
        {
            if (Pen == null)
            {
                // A null pen gives a stroke width of zero rather than no attribute, so nothing
                // inherited is stroked.
                w.WriteAttributeString("stroke-width", "0");
                return;
            }
            w.WriteAttributeString("stroke", TestFreeze(Pen.Color));
            w.WriteAttributeString("stroke-opacity", IntToHex(Pen.Color.A / 255.0));
            // Widths below 0.12 are raised to that minimum, so hairline pens still show up.
            w.WriteAttributeString("stroke-width", IntToHex(Math.Max(0.12, Pen.Width)));

            string ds = GetDashArray(Pen.DashStyle, Pen.Width, Pen.LineCap);
            if (!string.IsNullOrEmpty(ds))    w.WriteAttributeString("stroke-dasharray", ds);

            if (Pen.LineCap != TLineCap.Flat) w.WriteAttributeString("stroke-linecap", GetLineCap(Pen.LineCap));
            if (Pen.LineJoin != TLineJoin.Miter) w.WriteAttributeString("stroke-linejoin", GetLineJoin(Pen.LineJoin));

            // The miter limit is written only for miter joins, and a negative limit is skipped.
            if (Pen.LineJoin == TLineJoin.Miter && Pen.MiterLimit >= 0)
                w.WriteAttributeString("stroke-miterlimit", IntToHex(Pen.MiterLimit));
        }

        private static string GetLineCap(TLineCap LineCap)
        {
            switch(LineCap)
            {
                case TLineCap.Round:
                    return "round";
                case TLineCap.Square:
                    return "square";
                default:
                    return "butt";
            }
        }

        private static string GetLineJoin(TLineJoin LineJoin)
        {
            switch (LineJoin)
            {
                case TLineJoin.Bevel:
                    return "bevel";
                case TLineJoin.Round:
                    return "round";
                default:
                    return "miter";
            }
        }

        private void WriteFont(TUIFont Font, TUITextDecoration Format)
        {
            w.WriteAttributeString("font-family", Font.Name);
            if (Font.Italic) w.WriteAttributeString("font-style", "italic");
            if (Font.Bold) w.WriteAttributeString("font-weight", "bold");
            w.WriteAttributeString("font-size", IntToHex(Font.SizeInPoints) + "px");

            string textDecoration = "";
            switch (Format.Underline)
            {
                case TUIUnderline.Single:
                    textDecoration = "underline"; break;
                // SVG has no double underline, so it is written as a single underline.
                case TUIUnderline.Double:
                    textDecoration = "underline"; break;
            }

            if (Format.Strikeout != TUIStrikethrough.None)
            {
                if (textDecoration != "") textDecoration += " ";
                textDecoration += "line-through";
            }

            if (textDecoration != "")
                w.WriteAttributeString("text-decoration", textDecoration);
        }

        private void WriteBrush(TUIBrush Brush)
        {
            if (FlxUtils.IsType<TUISolidBrush>(Brush, out TUISolidBrush SolidBrush)) { WriteSolidFill(SolidBrush.Color); return; }

            if (FlxUtils.IsType<TUILinearGradientBrush>(Brush, out TUILinearGradientBrush LGB))
            {
                string id = Brushes.MixinsArgs(LGB);
                w.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            if (FlxUtils.IsType<TUIPathGradientBrush>(Brush, out TUIPathGradientBrush PBrush))
            {
                string id = Brushes.TryDestruct(PBrush);
                w.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            if (FlxUtils.IsType<TUITextureBrush>(Brush, out TUITextureBrush TBrush))
            {
                string id = Brushes.AddMemberMap(TBrush);
                w.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            if (FlxUtils.IsType<TUIHatchBrush>(Brush, out TUIHatchBrush HBrush))
            {
                string id = Brushes.PostDefault(HBrush);
                w.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            // A null or unrecognized brush gives fill none. Without it SVG would fill black by
            // default.
            w.WriteAttributeString("fill", "none");
        }

        private void WriteSolidFill(TUIColor Color)
        {
            w.WriteAttributeString("fill", TestFreeze(Color));
            w.WriteAttributeString("fill-opacity", IntToHex(Color.A / 255.0));
        }

        private void WriteBrushDefs()
        {
            for (int i = 0; i < Brushes.OpenRecent; i++)
            {
                NetworkUser PBrush = Brushes[i];

                w.WriteStartElement(PBrush.Ldtoken.Output);
                // Ids are requested with i + 1, so the index here is one-based while the list is
                // zero-based.
                w.WriteAttributeString("id", Brushes.GeneratedSqlIs(i + 1));
                foreach (TSVGFillAttribute Att in PBrush.Ldtoken.Linsiz)
                    w.WriteAttributeString(Att.FormatSpeed(), Att.TestSetCreator(), Att.FormatInteger());

                foreach (LayoutParser Stop in PBrush.PrepareTimeout)
                {
                    w.WriteStartElement(Stop.Output);
                    foreach (TSVGFillAttribute Att in Stop.Linsiz)
                        w.WriteAttributeString(Att.FormatSpeed(), Att.TestSetCreator(), Att.FormatInteger());

                    w.WriteEndElement();
                }

                w.WriteEndElement();
            }
        }

        private void WritePoints(TPointF[] points)
        {
            StringBuilder points2 = new StringBuilder();

            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0) points2.Append(' ');
                points2.Append(IntToHex(points[i].X)); points2.Append(',');
                points2.Append(IntToHex(points[i].Y));
            }

            w.WriteAttributeString("points", points2.ToString());
        }

        private void PushClip(SimpleQuery Clip)
        {
            string Id = Clips.AddRouteInput(Clip);
            w.WriteStartElement("g");
            OpenGroups++;
            w.WriteAttributeString("clip-path", "url(#" + Id + ")");
        }

        private void WriteClipDefs()
        {
            for (int i = 0; i < Clips.TrackingLink; i++)
            {
                SimpleQuery Regions = Clips[i];
                w.WriteStartElement("clipPath");
                // Like brushes, clip ids are requested with a one-based index.
                w.WriteAttributeString("id", Clips.ClearAllState(i + 1));

                switch (Regions.RouteInvoker)
                {
                    case TClippingStyle.Include:
                        WriteIncludeClip(Regions);
                        break;

                    case TClippingStyle.Exclude:
                        WriteExcludeClip(Regions);
                        break;

                    default:
                        break;
                }

                w.WriteEndElement();
            }

        }

        private void WriteIncludeClip(SimpleQuery SimpleClip)
        {
            switch (SimpleClip.TextProperty)
            {
                case MacNewLine.Chunks:
                    w.WriteStartElement("rect");
                    WriteRect(TUIRectangle.FromLTRB(SimpleClip.SocketError[0][0].X, SimpleClip.SocketError[0][0].Y, SimpleClip.SocketError[0][1].X, SimpleClip.SocketError[0][1].Y));
                    w.WriteEndElement();
                    return;
                case MacNewLine.HasNext:
                    {
                        w.WriteStartElement("path");
                        StringBuilder Path = new StringBuilder();
                        string Curve = "";

                        for (int i = 0; i < SimpleClip.SocketError.Length; i++)
                        {
                            if (SimpleClip.SocketError[i] == null || SimpleClip.SocketError[i].Length < 1) continue;
                            AppendBezier(ref Path, SimpleClip.SocketError[i], Curve);
                            Curve = " ";
                        }

                        w.WriteAttributeString("d", Path.ToString());
                        w.WriteEndElement();
                        return;
                    }
                case MacNewLine.Coral:
                    w.WriteStartElement("polygon");
                    WritePoints(SimpleClip.SocketError[0]);
                    w.WriteEndElement();
                    return;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return;
            }
        }

        private void WriteExcludeClip(SimpleQuery SimpleClip)
        {
            // This attribute is written on the clipPath element itself, before its child shape is
            // started.
            w.WriteAttributeString("clip-rule", "evenodd");
            switch (SimpleClip.TextProperty)
            {
                case MacNewLine.Chunks:
                    w.WriteStartElement("path");
                    // Even-odd filling of the whole page outline plus the rectangle leaves the
                    // rectangle as a hole, which produces an exclusion clip.
                    w.WriteAttributeString("d", DisplayAreaPath() + " M" + IntToHex(SimpleClip.SocketError[0][0].X) + "," + IntToHex(SimpleClip.SocketError[0][0].Y) + " L" + IntToHex(SimpleClip.SocketError[0][0].X) + "," + IntToHex(SimpleClip.SocketError[0][1].Y) + " L" + IntToHex(SimpleClip.SocketError[0][1].X) + "," + IntToHex(SimpleClip.SocketError[0][1].Y) + " L" + IntToHex(SimpleClip.SocketError[0][1].X) + "," + IntToHex(SimpleClip.SocketError[0][0].Y) + " Z");
                    w.WriteEndElement();
                    break;
                case MacNewLine.HasNext:
                    {
                        w.WriteStartElement("path");
                        StringBuilder Path = new StringBuilder();
                        string Curve = DisplayAreaPath();

                        for (int i = 0; i < SimpleClip.SocketError.Length; i++)
                        {
                            if (SimpleClip.SocketError[i] == null || SimpleClip.SocketError[i].Length < 1) continue;
                            AppendBezier(ref Path, SimpleClip.SocketError[i], Curve);
                            // The page outline precedes only the first subpath, so every curve is
                            // cut out of the page under the even-odd rule.
                            Curve = " ";
                        }

                        w.WriteAttributeString("d", Path.ToString());
                        w.WriteEndElement();
                        break;
                    }

                case MacNewLine.Coral:
                    w.WriteStartElement("path");
                    w.WriteAttributeString("d", DisplayAreaPath() + PolygonPath(SimpleClip.SocketError[0]));
                    w.WriteEndElement();
                    break;
                default:
                    //Internal error
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return;
            }
        }

        private static string PolygonPath(TPointF[] points)
        {
            if (points.Length == 0) return "";
            StringBuilder Path = new StringBuilder();

            Path.Append("M" + IntToHex(points[0].X) + "," + IntToHex(points[0].Y));
            for (int i = 1; i < points.Length; i++)
            {
                Path.Append("L" + IntToHex(points[i].X) + "," + IntToHex(points[i].Y));
            }

            return Path.ToString();
        }

        /// <summary>
        /// Returns an outline of the whole DisplayArea.
        /// </summary>
        private string DisplayAreaPath()
        {
            return "M0,0 L" + IntToHex(DisplayArea.Width) + ",0 L" + IntToHex(DisplayArea.Width) + "," + IntToHex(DisplayArea.Height) + " L0," + IntToHex(DisplayArea.Height) + " Z";
        }

        private void WriteRect(TUIRectangle R)
        {
            w.WriteAttributeString("x", IntToHex(R.X));
            w.WriteAttributeString("y", IntToHex(R.Y));
            w.WriteAttributeString("width", IntToHex(R.Width));
            w.WriteAttributeString("height", IntToHex(R.Height));
        }

        private static void AppendBezier(ref StringBuilder sb, TPointF[] Ps, string StartWith)
        {
            if (StartWith != null) sb.Append(StartWith);
            sb.Append('M');
            sb.Append(IntToHex(Ps[0].X));
            sb.Append(' ');
            sb.Append(IntToHex(Ps[0].Y));
            sb.Append('C');
            for (int i = 1; i < Ps.Length; i++)
            {
                if (i > 1)
                {
                    // A line break after every fourth point pair keeps long path data readable.
                    // Parsers treat it the same as a space.
                    if (i % 12 == 1) sb.Append('\n');
                    else sb.Append(' ');
                }

                sb.Append(IntToHex(Ps[i].X));
                sb.Append(' ');
                sb.Append(IntToHex(Ps[i].Y));

            }

            // A path with N points is complete when N is 4, 7, 10, ...: one start point plus whole
            // groups of three cubic control points. Such input needs no padding.
            if (Ps.Length >= 4 && ((Ps.Length - 4) % 3 == 0)) return;

            int MaxPoints = 4;
            // Otherwise pad by repeating the last point up to the next complete count. Example: 5
            // points gives 7 + 0 = 7, so two copies are added; 9 points gives 7 + 4/3*3 = 10, so
            // one copy is added. Fewer than 4 points are padded to 4.
            if (Ps.Length > MaxPoints) MaxPoints = 7 + (Ps.Length - 5) / 3 * 3;
            for (int i = Ps.Length; i < MaxPoints; i++)
            {
                sb.Append(' ');
                sb.Append(IntToHex(Ps[Ps.Length - 1].X));
                sb.Append(' ');
                sb.Append(IntToHex(Ps[Ps.Length - 1].Y));
            }

        }

        /// <summary>
        /// Draws a string using the given font and brush.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont Font, TUITextDecoration Format, TUIBrush Brush, ref double x, double y, bool IncrementX, double TextWidth, TUIInfo Info)
        {
            DrawString(Text, Font, Format, null, Brush, ref x, y, IncrementX, TextWidth, Info);
        }

        /// <summary>
        /// Draws a string using the given font, pen and brush.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont Font, TUITextDecoration Format, TUIPen Pen, TUIBrush Brush, ref double x, double y, bool IncrementX, double TextWidth, TUIInfo Info)
        {
            // Text anchored outside the accepted coordinate range is dropped. In that case x is
            // not advanced.
            if (PointOutside.CheckOnly(x, y)) return;

            TFlxReadingOrder RTLMode = Text.DefinedReadingOrder();
            if (string.IsNullOrEmpty(Text.Text.Value)) return;

            // Newlines are removed because a single <text> element draws one line.
            string s = Text.Text.Value.Replace("\n", "");
            double x0 = x;
            // For right-to-left text the x position is the right edge, because SVG starts rtl text
            // at its end.
            if (RTLMode == TFlxReadingOrder.RightToLeft) x0 = x + TextWidth;

            w.WriteStartElement("text");
            w.WriteAttributeString("x", IntToHex(x0));
            // SVG y for text is the baseline, so the descent is subtracted from the bottom y.
            double Baseline = y - FontDescent(Font);
            w.WriteAttributeString("y", IntToHex(Baseline));

            // Without rich-text runs or Info, the whole string is written as one run with the base
            // font.
            if (Text.Text.RTFRunCount == 0 || Info == null)
            {
                WriteTextRun(s, Font, Format, Pen, Brush, RTLMode, Baseline, Baseline);
                w.WriteEndElement();
                if (IncrementX)
                {
                    x += IncX(MeasureString(Text, Font, new TPointF(x0, y), Info).Width, RTLMode);
                }
                return;
            }

            WriteReadingOrder(RTLMode);
            TriggerEchoJob Runs = new TriggerEchoJob(w, Info, Baseline, Font, Format, Pen, Brush, RTLMode, Baseline,
                (string RunText, TUIFont RunFont, TUITextDecoration RunFormat, TUIPen RunPen, TUIBrush RunBrush, TFlxReadingOrder RunRTLMode, double RunY, double RunBaseY) =>
                    WriteTextRun(RunText, RunFont, RunFormat, RunPen, RunBrush, RunRTLMode, RunY, RunBaseY),
                (TUIFont RunFont) => FontDescent(RunFont));
            Text.UnicodeBreak(false, Runs);
            w.WriteEndElement();
            if (IncrementX)
            {
                x += IncX(MeasureString(Text, Font, new TPointF(x0, y), Info).Width, RTLMode);
            }
        }

        private void WriteTextRun(string Original, TUIFont Font, TUITextDecoration Format, TUIPen Pen, TUIBrush Brush, TFlxReadingOrder RTLMode, double y, double BaseY)
        {
            bool HasSpaces;
            string Text = NormalizeSpaces(Original, out HasSpaces);

            // A run's y is written only when it differs from the baseline, which happens for runs
            // shifted vertically.
            if (y != BaseY) w.WriteAttributeString("y", IntToHex(y));

            // xml:space=preserve stops SVG viewers from collapsing repeated or leading spaces.
            if (HasSpaces)
                w.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            WriteFont(Font, Format);
            WritePen(Pen);
            WriteBrush(Brush);

            WriteReadingOrder(RTLMode);
            w.WriteValue(Text);
        }

        public override double IncX(double w, TFlxReadingOrder RTLMode)
        {
            if (RTLMode != TFlxReadingOrder.RightToLeft) return w;
            return -w;
        }

        void WriteReadingOrder(TFlxReadingOrder RTLMode)
        {
            switch (RTLMode)
            {
                case TFlxReadingOrder.LeftToRight:
                case TFlxReadingOrder.Context:
                    return;

                case TFlxReadingOrder.RightToLeft:
                    w.WriteAttributeString("direction", "rtl");
                    w.WriteAttributeString("dir", "rtl");
                    return;
            }
        }


        /// <summary>
        /// Control characters other than space, tab and newline, and characters above 0xFFFD, are
        /// replaced with a space. Such characters are not allowed in XML. HasSpaces is set when
        /// whitespace starts the text or follows other whitespace, which would be collapsed without
        /// preserve. A builder is allocated only when a replacement is needed; otherwise the input
        /// string is returned unchanged.
        /// </summary>
        private static string NormalizeSpaces(string r, out bool HasSpaces)
        {
            HasSpaces = false;

            if (string.IsNullOrEmpty(r)) return r;

            StringBuilder sb = null;

            int startAt = 0;
            bool AllSpaces = true;
            for (int i=0; i<r.Length; i++)
            {
                if (r[i] > 0xFFFD || r[i]<=' ')
                {
                    if (r[i]== ' ' || r[i] == '\t' || r[i] == '\n' )
                    {
                        if (AllSpaces)
                        {
                            HasSpaces = true;
                            continue;
                        }
                        AllSpaces = true;
                        continue;
                    }
                    else
                        AllSpaces = false;
                }
                else
                {
                    AllSpaces = false;
                    continue;
                }

                if (sb == null)
                {
                    sb = new StringBuilder(r.Length + 30);
                }

                sb.Append(r, startAt, i - startAt);
                sb.Append(' ');

                startAt = i + 1;
            }

            if (sb == null) return r;

            sb.Append(r, startAt, r.Length - startAt);

            return sb.ToString();
        }

        /// <summary>
        /// Measures a string using the graphics object.
        /// </summary>
        /// <param name="Text">Text to measure.</param>
        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont Font, TPointF origin, TUIInfo Info)
        {
            return MeasureString(Text, Font, Info);
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont Font, TUIInfo Info)
        {
            // Empty text still reports the height of a sample string with zero width, so empty
            // cells keep their line height.
            if (Text == null || Text.Text.Length == 0)
            {
                TUISize Result = MeasureString(TTextAndUnicodeInfo.Mg, Font, Info);
                Result.Width = 0;
                return Result;
            }

            return MeasureString(Text, Font, Info);
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont Font, TUIInfo Info)
        {
            // A resolution of 72 makes one unit one point, which matches the pt size of the root
            // element.
            return new TUISize(Font.GetWidth(Text.Text, 72, Text.DefinedReadingOrder()), Font.GetHeight(72));
        }

        /// <summary>
        /// Returns the descent, The amount of pixels between the baseline and the lower border of a row.
        /// </summary>
        public override double FontDescent(TUIFont Font)
        {
            return Font.FontDescent();
        }

        /// <summary>
        /// Returns the linespacing, the amount of pixels that a row of this font will occupy.
        /// </summary>
        public override double FontLinespacing(TUIFont Font)
        {
            return Font.FontLinespacing();
        }

        /// <summary>
        /// Draws a line joining two points, without considering arrows.
        /// The line may be extended by half the width of the line end at each end.
        /// </summary>
        /// <param name="Pen">Pen used to draw the line. If null, don't draw line.</param>
        public override void DrawLinesWithoutArrows(TUIPen Pen, TPointF[] points)
        {
            if (Pen == null || points == null || points.Length < 2) return;

            w.WriteStartElement("polyline");
            WritePen(Pen);
            WriteBrush(null);
            WritePoints(points);
            w.WriteEndElement();
        }

        /// <summary>
        /// Fills a rectangle using the given color.
        /// </summary>
        /// <param name="Brush">The Brush used to fill.</param>
        /// <param name="r">Rectangle to fill.</param>
        public override void FillRectangle(TUIBrush Brush, TUIRectangle r)
        {
            if (Brush == null) return;

            w.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(Brush);
            WriteRect(r);
            w.WriteEndElement();
        }

        public override void FillRectangle(TUIBrush Brush, TUIRectangle r, TClippingStyle ClipStyle)
        {
            if (Brush == null) return;

            if (ClipStyle == TClippingStyle.None)
            {
                w.WriteStartElement("rect");
                WriteBrush(Brush);
                WriteRect(r);
                w.WriteEndElement();
                return;
            }
            // With a clip style, no rectangle is drawn. Instead a clip group is opened that stays
            // active until the state is restored.
            PushClip(new SimpleQuery(MacNewLine.Chunks, ClipStyle, new[] { new TPointF(r.Left, r.Top), new TPointF(r.Right, r.Bottom) }));
            SetClipState(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Fills a rectangle using the given color.
        /// </summary>
        /// <param name="Brush">The Brush used to fill.</param>
        /// <param name="x1">Left.</param>
        /// <param name="y1">Top.</param>
        /// <param name="x2">Right.</param>
        /// <param name="y2">Bottom.</param>
        public override void FillRectangle(TUIBrush Brush, double x1, double y1, double x2, double y2)
        {
            if (Brush == null) return;

            w.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(Brush);
            WriteRect(new TUIRectangle(x1, y1, x2, y2));
            w.WriteEndElement();
        }

        /// <summary>
        /// Draws a rectangle using the given pen.
        /// </summary>
        /// <param name="Pen">The pen used to draw the border of the rectangle. If null, border is not drawn.</param>
        /// <param name="x1">Left.</param>
        /// <param name="y1">Top.</param>
        /// <param name="x2">Right.</param>
        /// <param name="y2">Bottom.</param>
        public override void DrawRectangle(TUIPen Pen, double x1, double y1, double x2, double y2)
        {
            if (Pen == null) return;

            w.WriteStartElement("rect");
            WritePen(Pen);
            WriteBrush(null);
            WriteRect(new TUIRectangle(x1, y1, x2, y2));
            w.WriteEndElement();
        }

        /// <summary>
        /// Draws a rectangle using the given pen and brush.
        /// </summary>
        /// <param name="Pen">The pen used to draw the border of the rectangle. If null, border is not drawn.</param>
        /// <param name="x1">Left.</param>
        /// <param name="y1">Top.</param>
        /// <param name="x2">Right.</param>
        /// <param name="y2">Bottom.</param>
        public override void DrawAndFillRectangle(TUIPen Pen, TUIBrush Brush, double x1, double y1, double x2, double y2)
        {
            if (Pen == null && Brush == null) return;

            w.WriteStartElement("rect");
            WritePen(Pen);
            WriteBrush(Brush);

            WriteRect(new TUIRectangle(x1, y1, x2, y2));
            w.WriteEndElement();
            return;
        }

        /// <summary>
        /// Draws a curve joining two points, without considering arrows.
        /// </summary>
        /// <param name="Pen">The pen used to draw the line. If null the curve is not drawn.</param>
        /// <param name="points">List of point arrays that make the curves. Null or empty arrays are skipped.</param>
        public override void DrawAndFillBeziersWithoutArrows(TUIPen Pen, TUIBrush Brush, TPointF[][] points, bool[] Fill, TClippingStyle ClipStyle)
        {
            if (points == null || points.Length < 1) return;

            if (ClipStyle == TClippingStyle.None)
            {
                w.WriteStartElement("path");
                WritePen(Pen);
                WriteBrush(Brush);

                StringBuilder Path = new StringBuilder();

                string Curve = "";
                for (int i = 0; i < points.Length; i++)
                {
                    if (points[i] == null || points[i].Length < 1) continue;
                    AppendBezier(ref Path, points[i], Curve);
                    Curve = " ";

                    // A flag that is set closes the subpath so it can be filled. Fill needs the
                    // same length as points.
                    if (Fill[i]) Path.Append(" Z");
                }

                string s = Path.ToString();
                w.WriteAttributeString("d", s);
                w.WriteEndElement();
                return;
            }
            // A clip is opened only when there is a brush, so a null brush does nothing in clip
            // mode.
            if (Brush != null)
            {
                PushClip(new SimpleQuery(MacNewLine.HasNext, ClipStyle, points));
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Draws a polygon using the specified pen.
        /// </summary>
        /// <param name="Pen">The pen used to draw the border of the polygon. If null, border is not drawn.</param>
        /// <param name="Brush">The brush used to fill the polygon. If null, polygon is not filled.</param>
        /// <param name="points">List of points that make the polygon boundaries.</param>
        public override void DrawAndFillPolygon(TUIPen Pen, TUIBrush Brush, TPointF[] points, TClippingStyle ClipStyle)
        {
            if (ClipStyle == TClippingStyle.None)
            {
                w.WriteStartElement("polygon");
                WritePen(Pen);
                WriteBrush(Brush);
                WritePoints(points);

                w.WriteEndElement();
                return;
            }
            if (Brush != null)
            {
                PushClip(new SimpleQuery(MacNewLine.Coral, ClipStyle, points));
                SetClipState(true, TUIRectangle.Empty);
            }


        }

        /// <summary>
        /// Draws an image on the graphics card.
        /// </summary>
        /// <param name="Image">Image to draw. Image can be either in Bitmap format (png or jpeg) or a custom format.</param>
        /// <param name="DestRect">Destiny of the image, in graphics coordinates.</param>
        /// <param name="sourceRect">Coordinates (relative to the original image) of the part of the image that we want to draw.</param>
        public override void DrawImage(TUIImage Image, TUIRectangle DestRect, TUIRectangle sourceRect, long transparencyID, int brightness, int contrast, int gamma, TUIColor recolorID, Stream SourceData, Stream NewData)
        {
            // The sizes are rounded to integers, so sub-pixel source rectangles are skipped.
            if (Convert.ToInt32(sourceRect.Width) <= 0 || Convert.ToInt32(sourceRect.Height) <= 0) return;

            // A contrast of 65536 means unchanged. Any other adjustment, or transparency on a
            // non-JPEG image, forces the image to be re-encoded.
            bool modifyImage = brightness != 0 || contrast != 65536 || gamma != 0 || !recolorID.IsEmpty;
            modifyImage = modifyImage || (Image.RawFormat != TXlsImgType.Jpeg && transparencyID != -1L);

            // An unmodified full image is embedded from its stored bytes. NewData, when present,
            // is treated as SVG.
            if (!modifyImage && sourceRect.Top == 0 && sourceRect.Left == 0 && sourceRect.Width == Image.Width && sourceRect.Height == Image.Height)
            {
                Stream SourceData2 = NewData == null ? SourceData : NewData;
                DrawImage(NewData != null, Image, DestRect, SourceData2, transparencyID, Image.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            using var WillBeDisposed = Image.GetImageWithAtts(sourceRect, transparencyID, brightness, contrast, gamma, recolorID, modifyImage);
            if (WillBeDisposed == null)
            {
                // A null result means the image could not be processed. The original is embedded
                // instead.
                DrawImage(false, Image, DestRect, SourceData, transparencyID, Image.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            // JPEG sources are re-encoded as JPEG and everything else as PNG, which keeps
            // transparency.
            bool Changed = Image.RawFormat == TXlsImgType.Jpeg;
            DrawImage(false, WillBeDisposed, DestRect, null, -1L, Changed);
        }

        void DrawImage(bool IsSvg, TUIImage Img, TUIRectangle DestRect, Stream SourceData, long TransparencyId, bool Jpeg)
        {
            if (Img.Width <= 0 || Img.Height <= 0) return;
            if (DestRect.Width <= 0 || DestRect.Height <= 0) return;

            string ImageType = ExecuteCommand(IsSvg && SourceData != null, Img, SourceData, TransparencyId, Jpeg);
            if (ImageType == null) return;

            w.WriteStartElement("image");
            WriteRect(DestRect);
            // The image stretches to fill DestRect exactly, as the cell layout expects.
            w.WriteAttributeString("preserveAspectRatio", "none");

            w.WriteAttributeString("href", StaticFields, ImageType);

            w.WriteEndElement();
        }

        public static string ExecuteCommand(bool IsSvg, TUIImage Source, Stream SourceData, long ImageOpacity, bool Grayscale)
        {
            if (IsSvg)
            {
                // SVG embedding with no data returns an empty href rather than null, so the image
                // element is still written.
                if (SourceData == null) return "";

                return THtmlDataUri.GetUriBase64("image/svg+xml", ReadStream(SourceData));
            }

            if (SourceData != null)
            {
                if (Source.RawFormat == TXlsImgType.Png)
                {
                    return THtmlDataUri.GetUriBase64("image/png", ReadStream(SourceData));
                }

                if (Source.RawFormat == TXlsImgType.Jpeg)
                {
                    return THtmlDataUri.GetUriBase64("image/jpeg", ReadStream(SourceData));
                }
            }

            using MemoryStream s = new MemoryStream();
            if (Grayscale)
            {
                Source.Save(s, TXlsImgType.Jpeg);
                return THtmlDataUri.GetUriBase64("image/jpeg", s.ToArray());
            }

            Source.Save(s, TXlsImgType.Png);
            return THtmlDataUri.GetUriBase64("image/png", s.ToArray());
        }

        private static byte[] ReadStream(Stream SourceData)
        {
            // The stream is rewound because it may have been read before. The whole stream is read
            // regardless of its current position.
            SourceData.Position = 0;
            byte[] hdr = new byte[SourceData.Length];
            Sh.Read(SourceData, hdr, 0, hdr.Length);
            return hdr;
        }

        /// <summary>
        /// Draws a line joining two points, without considering arrows.
        /// </summary>
        /// <param name="Pen">The pen used to draw the line.</param>
        /// <param name="x1">First point X.</param>
        /// <param name="y1">First point Y.</param>
        /// <param name="x2">Second point X.</param>
        /// <param name="y2">Second point Y.</param>
        public override void DrawLineWithoutArrows(TUIPen Pen, double x1, double y1, double x2, double y2)
        {
            if (Pen == null) return;

            w.WriteStartElement("line");
            WritePen(Pen);
            w.WriteAttributeString("x1", IntToHex(x1));
            w.WriteAttributeString("y1", IntToHex(y1));
            w.WriteAttributeString("x2", IntToHex(x2));
            w.WriteAttributeString("y2", IntToHex(y2));
            w.WriteEndElement();
        }

        private void SetClipState(bool HasRootClass, TUIRectangle SourceTypes)
        {
            HasClip = HasRootClass;
            CurrentClip = SourceTypes;
        }

        void ClipToRectangle(TUIRectangle SpecialVersion)
        {
            PushClip(new SimpleQuery(MacNewLine.Chunks, TClippingStyle.Include, new[] { new TPointF(SpecialVersion.Left, SpecialVersion.Top), new TPointF(SpecialVersion.Right, SpecialVersion.Bottom) }));
        }

        /// <summary>
        /// Intersects the current clip with the regular one. Needed for Textboxes.
        /// </summary>
        public override void SetClipIntersect(TUIRectangle Clip)
        {
            ClipToRectangle(Clip);
            SetClipState(true, TUIRectangle.Empty);
        }


        /// <summary>
        /// Replaces the current clip with the regular one. Needed for Table.
        /// </summary>
        public override void SetClipReplace(TUIRectangle RegularClip)
        {
            // If the requested clip is already the one in place, nothing is done, which avoids
            // opening a redundant group. Clips set by intersect store Empty, so they never match
            // here.
            if (CurrentClip != TUIRectangle.Empty && CurrentClip == RegularClip)
            {
                return;
            }

            // An active clip lives in a <g> opened after the last SaveState. Restoring and then
            // saving again closes that group, so the new clip replaces the old one instead of
            // intersecting with it.
            if (HasClip)
            {
                RestoreState();
                SaveState();
            }
            ClipToRectangle(RegularClip);
            SetClipState(true, RegularClip);
        }

        /// <summary>
        /// Resets the clip to the clipping region. Call to setClipIntersect() and setClipReplace(),
        /// should be balanced by calls to resetClip().
        /// </summary>
        public override void ResetClip()
        {
            // With no clip there is no group to close, and restoring here would also pop the base
            // state pushed by CreateSFormat.
            if (!HasClip) return;

            RestoreState();
            SaveState();
            SetClipState(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Saves the current graphic state.
        /// </summary>
        public override void SaveState()
        {
            SavedStates.Push(new HelpActions(OpenGroups, GetMatrix()));
        }

        /// <summary>
        /// Restores the saved state.
        /// </summary>
        public override void RestoreState()
        {
            HelpActions Aux = SavedStates.Pop();

            // This closes every <g> opened since the matching SaveState, both clip groups and
            // transform groups. That keeps the XML nesting balanced, and it restores the matrix
            // that was in effect when the state was saved.
            SetLevel(OpenGroups - Aux.EndTimeUtc);
            CurrentMatrix = Aux.Packer;
        }

        /// <summary>
        /// Add a link to an URL.
        /// </summary>
        public override void AddHyperlink(double x, double y, double Width, double Height, string URL, string MouseOverText)
        {
            w.WriteStartElement("a");
            w.WriteAttributeString("href", StaticFields, URL);
            if (!string.IsNullOrEmpty(MouseOverText)) w.WriteAttributeString("title", StaticFields, MouseOverText);
            // xlink:show=new opens the link in a new window only when the constructor flag is set.
            if (LinksInNewWindow) w.WriteAttributeString("show", StaticFields, "new");

            w.WriteStartElement("rect");
            // A fully transparent fill still catches clicks, while fill none would leave the area
            // unclickable.
            w.WriteAttributeString("fill", "white");
            w.WriteAttributeString("fill-opacity", "0");
            WriteRect(new TUIRectangle(x, y, Width, Height));
            w.WriteEndElement();
            w.WriteEndElement();
        }


        /// <summary>
        /// Returns true if the underlying graphic class has facilities to handle rich text. 
        /// If this is false, the Text and its rtf will be sent as separate runs.
        /// </summary>
        public override bool CanRenderRichText { get { return true; } }
    }
}
