#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using System.IO;
using System.Text;
using FlexCel.Render;
using System.Xml;

#endregion

namespace FlexCel.Render
{
    /// <summary>
    /// Writes drawing primitives as an SVG document.
    /// 
    ///  All units are in points, and thickness is in points too.
    ///  All operations are on a XML stream.
    /// </summary>
    internal class WindowShell: OAuthPrincipal
    {
        internal const string XmlnsProperty = "http://www.w3.org/1999/xlink";

        //Default values
        private const string SvgNamespace = "http://www.w3.org/2000/svg";
        private XmlWriter xmlWriter;

        private TUISize documentSize;

        private bool isClipped;
        private TUIBrush blackBrush;
        private TUIBrush whiteBrush;
        private TUIPen blackPen;
        private int openContainers;
        private Invert clipPaths;
        private SourceRecorder patterns;
        private bool openLinksInNewWindow;
        private double[] matrix;

        private TUIRectangle lastClipRect = TUIRectangle.Empty;
        private Stack<MouseLLHook> savedStates = new Stack<MouseLLHook>();

        /// <summary>
        /// Remembers whether we have just clipped, and to which region.
        /// </summary>
        private void SetClipState(bool clipped, TUIRectangle clipRect)
        {
            isClipped = clipped;
            lastClipRect = clipRect;

        }

        /// <summary>
        /// Use it only to debug, this is a way to access the xml stream directly.
        /// </summary>
        public XmlWriter Xml
        {
            get
            {
                return xmlWriter;
            }
        }

        internal WindowShell(XmlWriter writer, string idPrefix, bool newWindowLinks)
        {
            xmlWriter = writer;
            clipPaths = new Invert(idPrefix);
            patterns = new SourceRecorder(idPrefix);
            openLinksInNewWindow = newWindowLinks;
        }

        /// <summary>
        /// Creates the default brushes and pen, and resets the transformation matrix.
        /// </summary>
        public void ArrayOrder()
        {
            blackBrush = TUISolidBrush.Create(Colors.Black);
            whiteBrush = TUISolidBrush.Create(Colors.White);
            blackPen = TUIPen.Create(Colors.Black);
            openContainers = 0;
            // This is the identity matrix. The initial state is pushed right after, so the base
            // state has zero open groups and no transform.
            matrix = new double[] { 1, 0, 0, 1, 0, 0 };
            CountedWrap();
        }

        /// <summary>
        /// Releases the default brushes and pen.
        /// </summary>
        public void RemoveApiKey()
        {
            // Each default brush and pen is disposed at most once and then cleared, so calling
            // this again does nothing.
            if (blackBrush != null) blackBrush.Dispose();
            blackBrush = null;
            if (whiteBrush != null) whiteBrush.Dispose();
            whiteBrush = null;
            if (blackPen != null) blackPen.Dispose();
            blackPen = null;
        }

        /// <summary>
        /// Inits the document. Call it before drawing anything.
        /// </summary>
        /// <param name="PersistCommit">Document Title.</param>
        /// <param name="SequencePoint">A description of the document.</param>
        /// <param name="AllocSize">Size of the drawing in points (1/72 of an inch = 20 twips).</param>
        /// <param name="IsAtLineBegin">List of properties of the svg tag.</param>
        public void IsInputKey(string PersistCommit, string SequencePoint, TUISize AllocSize, IEnumerable<TSVGAttribute> IsAtLineBegin)
        {
            documentSize = AllocSize;

            xmlWriter.WriteStartElement("svg", SvgNamespace);
            xmlWriter.WriteAttributeString("xmlns", "xlink", null, XmlnsProperty);
            if (!HasAttribute(IsAtLineBegin, "version")) xmlWriter.WriteAttributeString("version", "1.1");
            // The viewBox matches the pt width and height, so one user unit is one point.
            if (!HasAttribute(IsAtLineBegin, "viewBox")) xmlWriter.WriteAttributeString("viewBox", "0 0 " + TestNotExists(AllocSize.Width) + " " + TestNotExists(AllocSize.Height));
            if (!HasAttribute(IsAtLineBegin, "width")) xmlWriter.WriteAttributeString("width", TestNotExists(AllocSize.Width) + "pt");
            if (!HasAttribute(IsAtLineBegin, "height")) xmlWriter.WriteAttributeString("height", TestNotExists(AllocSize.Height) + "pt");
            if (IsAtLineBegin != null)
            {
                foreach (TSVGAttribute attr in IsAtLineBegin)
                {
                    xmlWriter.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
            }

            if (!string.IsNullOrEmpty(PersistCommit)) xmlWriter.WriteElementString("title", PersistCommit);
            if (!string.IsNullOrEmpty(SequencePoint)) xmlWriter.WriteElementString("desc", SequencePoint);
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

        /// <summary>
        /// Finishes the document. Call it at the end.
        /// </summary>
        public void RoundToOdd()
        {
            // Every group still open is closed first, so the defs element ends up as a direct
            // child of the svg root.
            CloseContainer(openContainers);

            // Clip paths and patterns are only known once drawing is done, so their defs are
            // written at the end and referenced by id earlier.
            if (clipPaths.IsRunningDebug > 0 || patterns.FillSelection > 0)
            {
                xmlWriter.WriteStartElement("defs");
                WriteClipPaths();
                WritePatterns();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        private void CloseContainer(int count)
        {
            for (int i = 0; i < count; i++)
            {
                xmlWriter.WriteEndElement();
            }
            openContainers -= count;
        }

        /// <summary>
        /// Returns the extension of the used area.
        /// </summary>
        public TUIRectangle AnyElement
        {
            // Gives the rectangle of the last ToPercent clip, or Empty after other clips or after
            // SortBundles.
            get
            {
                return lastClipRect;
            }
        }

        #region Transformation of coordinates
        private void TranslateMatrix(double dx, double dy)
        {
            // The offset is mapped through the current linear part, so it is expressed in the
            // current coordinate system rather than the page.
            matrix[4] += dx * matrix[0] + dy * matrix[2];
            matrix[5] += dx * matrix[1] + dy * matrix[3];
        }

        private void RotateMatrix(double cos, double sin)
        {
            double a;
            for (int i = 0; i < 2; i++)
            {
                // Each column is rotated using the old values. The temporary keeps matrix[i]
                // unchanged until matrix[2 + i] has used it.
                a = matrix[i] * cos + matrix[2 + i] * sin;
                matrix[2 + i] = -matrix[i] * sin + matrix[2 + i] * cos;
                matrix[i] = a;
            }
        }

        /// <summary>
        /// Adds a new matrix to the transformation matrix of the coordinate system.
        /// </summary>
        /// <param name="AnotherInt">Horizontal offset of the coordinate system in points.</param>
        /// <param name="DisabledMode">Vertical offset of the coordinate system in points.</param>
        /// <param name="StatusBarText">Rotation of the coordinate system in degrees.</param>
        /// <remarks>
        ///  Any MoveTo operation will be added to the already existing transform. 
        ///  A <see cref="AddDependency"/> after this method, will restore the coordinate system to its previous state.
        /// </remarks>
        public void AfterTestRun(double AnotherInt, double DisabledMode, double StatusBarText)
        {

            xmlWriter.WriteStartElement("g");
            // Every opened group is counted so that CloseContainer and CreateRegex can close the
            // right number of elements.
            openContainers++;
            // SVG rotates clockwise for positive angles, so the angle is negated to turn the given
            // degrees the other way, around the point (x, y). For example, 90 degrees becomes
            // rotate(-90).
            xmlWriter.WriteAttributeString("transform", "translate(" + TestNotExists(AnotherInt) + "," + TestNotExists(DisabledMode) + ") rotate(" + TestNotExists(-StatusBarText) + ") translate(" + TestNotExists(-AnotherInt) + "," + TestNotExists(-DisabledMode) + ")");

            double a = -StatusBarText * Math.PI / 180;
            double iCos = Math.Cos(a);
            double iSin = Math.Sin(a);
            // The tracked matrix follows the same translate, rotate, translate order as the
            // written transform, so FindView agrees with what is drawn.
            TranslateMatrix(AnotherInt, DisabledMode);
            RotateMatrix(iCos, iSin);
            TranslateMatrix(-AnotherInt, -DisabledMode);
        }

        /// <summary>
        /// Adds a new matrix to the transformation matrix of the coordinate system.
        /// </summary>
        /// <param name="IterationCount">Horizontal scale.</param>
        /// <param name="EndOffset">Vertical scale.</param>
        /// <remarks>
        /// Any MoveTo operation will be added to the already existing transform. 
        /// A <see cref="AddDependency"/> after this method, will restore the coordinate system to its previous state.
        /// </remarks>
        public void InitNew(double IterationCount, double EndOffset)
        {
            xmlWriter.WriteStartElement("g");
            openContainers++;
            xmlWriter.WriteAttributeString("transform", "scale(" + TestNotExists(IterationCount) + "," + TestNotExists(EndOffset) + ")");

            // Scaling multiplies the x column by the horizontal factor and the y column by the
            // vertical factor; the translation part is left as it is.
            matrix[0] *= IterationCount;
            matrix[1] *= IterationCount;
            matrix[2] *= EndOffset;
            matrix[3] *= EndOffset;
        }

        /// <summary>
        /// Transforms a point to the current coordinate system.
        /// </summary>
        /// <param name="NSDiag">Point to transform.</param>
        /// <returns>Transformed point.</returns>
        public TPointF FindView(TPointF NSDiag)
        {
            // Applies the affine matrix [a b c d e f] as x' = a*x + c*y + e and y' = b*x + d*y +
            // f.
            return new TPointF(matrix[0] * NSDiag.X + matrix[2] * NSDiag.Y + matrix[4],
                               matrix[1] * NSDiag.X + matrix[3] * NSDiag.Y + matrix[5]);
        }
        #endregion

        #region States

        /// <summary>
        /// Saves the current state of the document, including the transform.
        /// </summary>
        /// <remarks>
        /// LIMITATIONS: This method doesn't save clipping regions. 
        /// If we clip the region inside this state, it will exit the clipping, and will not get back to the value when this
        /// method was called, but to the un-clipped document.
        /// </remarks>
        public void IsEndToken()
        {
            CountedWrap();
        }

        /// <summary>
        /// Restores the document to its last saved state.
        /// </summary>
        public void AddDependency()
        {
            CreateRegex();
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Returns a copy of the current transformation matrix.
        /// </summary>
        public double[] RecordEvents()
        {
            return (double[])matrix.Clone();
        }

        /// <summary>
        /// Converts a double into a string that can be written to a html file.
        /// </summary>
        /// <param name="IsOptional">Number to convert to string.</param>
        /// <returns>A string representation of the number, that can be added to a css or html document.</returns>
        public static string TestNotExists(double IsOptional)
        {
            // At most four decimals, with the invariant culture so the decimal point is always
            // '.'. For example, 1.23456 becomes "1.2346" and 2.0 becomes "2".
            return IsOptional.ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the name of a TUIColor.
        /// If the color has the same name as a predefined color, it will return that name.
        /// If not, it will return a hex number preceded by a #.
        /// </summary>
        /// <param name="DefaultClosed">Color to get the name.</param>
        /// <returns>Name of the color.</returns>
        public static string GetPersistNull(TUIColor DefaultClosed)
        {
            return THtmlColors.GetColor(DefaultClosed);
        }

        private string GetDashArray(TUIDashStyle dashStyle)
        {
            switch (dashStyle)
            {
                case TUIDashStyle.Dot:
                    return "1";
                case TUIDashStyle.Dash:
                    return "4 2";

                case TUIDashStyle.DashDot:
                    return "4 2 2 2";
                case TUIDashStyle.DashDotDot:
                    return "4 2 2 2 2 2";


                default:
                    return string.Empty;
            }
        }

        private void WritePen(TUIPen pen)
        {
            if (pen == null)
            {
                // A null pen writes a zero stroke width, so nothing is outlined.
                xmlWriter.WriteAttributeString("stroke-width", "0");
                return;
            }

            xmlWriter.WriteAttributeString("stroke", GetPersistNull(pen.Color));
            // Alpha from 0 to 255 becomes an opacity from 0 to 1. For example, 128 gives 0.502.
            xmlWriter.WriteAttributeString("stroke-opacity", TestNotExists(pen.Color.A / 255.0));

            xmlWriter.WriteAttributeString("stroke-width", TestNotExists(pen.Width));

            string dashArray = GetDashArray(pen.DashStyle);
            // Solid and unknown styles give no dash array, so the line stays solid.
            if (!string.IsNullOrEmpty(dashArray)) xmlWriter.WriteAttributeString("stroke-dasharray", dashArray);
        }

        private void WriteFont(TUIFont font)
        {
            xmlWriter.WriteAttributeString("font-family", font.Name);
            if (font.Italic) xmlWriter.WriteAttributeString("font-style", "italic");
            if (font.Bold) xmlWriter.WriteAttributeString("font-weight", "bold");
            // The size is written in px. Because the viewBox uses points, one user unit is one
            // point.
            xmlWriter.WriteAttributeString("font-size", TestNotExists(font.SizeInPoints) + "px");
            string deco = string.Empty;
            if (font.Underline) deco = "underline";
            if (font.Strikeout)
            {
                if (deco != string.Empty) deco += " ";
                deco += "line-through";
            }

            if (deco != string.Empty)
            {
                xmlWriter.WriteAttributeString("text-decoration", deco);
            }
        }

        private void WriteBrush(TUIBrush brush)
        {
            var solid = brush as TUISolidBrush;
            if (solid != null)
            {
                xmlWriter.WriteAttributeString("fill", GetPersistNull(solid.Color));
                xmlWriter.WriteAttributeString("fill-opacity", TestNotExists(solid.Color.A / 255.0));
                return;
            }

            var lg = brush as TUILinearGradientBrush;
            if (lg != null)
            {
                string id = patterns.BuildCreator(lg);
                xmlWriter.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var pg = brush as TUIPathGradientBrush;
            if (pg != null)
            {
                string id = patterns.IsDefault(pg);
                xmlWriter.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var tx = brush as TUITextureBrush;
            if (tx != null)
            {
                string id = patterns.EnableMenuItem(tx);
                xmlWriter.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var hb = brush as TUIHatchBrush;
            if (hb != null)
            {
                string id = patterns.SetMainQueue(hb);
                xmlWriter.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            // A null brush or an unsupported brush type gives no fill.
            xmlWriter.WriteAttributeString("fill", "none");
        }

        private void WritePatterns()
        {
            for (int i = 0; i < patterns.FillSelection; i++)
            {
                VisualLineText en = patterns[i];
                xmlWriter.WriteStartElement(en.StateExecuting.TrimmedLength); //Linear or radial
                // Ids are built from the 1-based position, matching the order in which patterns
                // were registered.
                xmlWriter.WriteAttributeString("id", patterns.TryReadBoolean(i + 1));
                foreach (TSVGAttribute attr in en.StateExecuting.SubClassMaps)
                {
                    xmlWriter.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
                foreach (FieldRVATable stop in en.InnerFactory)
                {
                    xmlWriter.WriteStartElement(stop.TrimmedLength); //stop
                    foreach (TSVGAttribute attr in stop.SubClassMaps)
                    {
                        xmlWriter.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
        }

        private void WritePoints(TPointF[] points)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < points.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(TestNotExists(points[i].X));
                sb.Append(",");
                sb.Append(TestNotExists(points[i].Y));
            }

            xmlWriter.WriteAttributeString("points", sb.ToString());
        }

        private void StartClip(TaggerUtil clipPath)
        {
            string id = clipPaths.TryWithKey(clipPath);
            xmlWriter.WriteStartElement("g");
            openContainers++;
            xmlWriter.WriteAttributeString("clip-path", "url(#" + id + ")");

        }

        private void WriteClipPaths()
        {
            for (int i = 0; i < clipPaths.IsRunningDebug; i++)
            {
                TaggerUtil cp = clipPaths[i];
                xmlWriter.WriteStartElement("clipPath");
                // Ids are 1-based here too, so they match the ids that StartClip put in clip-path
                // references.
                xmlWriter.WriteAttributeString("id", clipPaths.ReadUTF8String(i + 1));

                switch (cp.OpenIdProvider)
                {
                    case TClippingStyle.None:
                        break;
                    case TClippingStyle.Include:
                        WriteIncludeClip(cp);
                        break;

                    case TClippingStyle.Exclude:
                        WriteExcludeClip(cp);
                        break;
                }
                xmlWriter.WriteEndElement();
            }
        }

        private void WriteIncludeClip(TaggerUtil clipPath)
        {
            switch (clipPath.NullRoleId)
            {
                case FakePolicy2.FromParameter:
                    xmlWriter.WriteStartElement("rect");
                    WriteRect(TUIRectangle.FromLTRB(clipPath.ThreadId[0].X, clipPath.ThreadId[0].Y, clipPath.ThreadId[1].X, clipPath.ThreadId[1].Y));
                    xmlWriter.WriteEndElement();
                    break;
                case FakePolicy2.Blogger:
                    xmlWriter.WriteStartElement("path");
                    WriteBezierPath(clipPath.ThreadId, null);
                    xmlWriter.WriteEndElement();
                    break;
                case FakePolicy2.Conventional:
                    xmlWriter.WriteStartElement("polygon");
                    WritePoints(clipPath.ThreadId);
                    xmlWriter.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        private void WriteExcludeClip(TaggerUtil clipPath)
        {
            // With even-odd filling, the page rectangle combined with the shape leaves a hole, so
            // everything except the shape stays visible.
            xmlWriter.WriteAttributeString("clip-rule", "evenodd");
            switch (clipPath.NullRoleId)
            {
                case FakePolicy2.FromParameter:
                    xmlWriter.WriteStartElement("path");
                    // The outer page rectangle comes first; the inner rectangle follows as a
                    // separate subpath that cuts the hole.
                    xmlWriter.WriteAttributeString("d", GetDocumentRectPath()
                            + " M" + TestNotExists(clipPath.ThreadId[0].X) + "," + TestNotExists(clipPath.ThreadId[0].Y)
                            + " L" + TestNotExists(clipPath.ThreadId[0].X) + "," + TestNotExists(clipPath.ThreadId[1].Y)
                            + " L" + TestNotExists(clipPath.ThreadId[1].X) + "," + TestNotExists(clipPath.ThreadId[1].Y)
                            + " L" + TestNotExists(clipPath.ThreadId[1].X) + "," + TestNotExists(clipPath.ThreadId[0].Y) + " Z"
                        );
                    xmlWriter.WriteEndElement();
                    break;
                case FakePolicy2.Blogger:
                    xmlWriter.WriteStartElement("path");
                    WriteBezierPath(clipPath.ThreadId, GetDocumentRectPath());
                    xmlWriter.WriteEndElement();
                    break;
                case FakePolicy2.Conventional:
                    xmlWriter.WriteStartElement("path");
                    xmlWriter.WriteAttributeString("d", GetDocumentRectPath() + GetPolygonPath(clipPath.ThreadId));
                    xmlWriter.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        private string GetPolygonPath(TPointF[] points)
        {
            if (points.Length == 0) return string.Empty;
            StringBuilder result = new StringBuilder();
            result.Append("M" + TestNotExists(points[0].X) + "," + TestNotExists(points[0].Y));
            for (int i = 1; i < points.Length; i++)
            {
                result.Append("L" + TestNotExists(points[i].X) + "," + TestNotExists(points[i].Y));
            }

            return result.ToString();
        }

        private string GetDocumentRectPath()
        {
            return "M0,0 L" + TestNotExists(documentSize.Width) + ",0" +
                   " L" + TestNotExists(documentSize.Width) + "," + TestNotExists(documentSize.Height) +
                   " L0," + TestNotExists(documentSize.Height) + " Z";
        }

        private void WriteRect(TUIRectangle rect)
        {
            xmlWriter.WriteAttributeString("x", TestNotExists(rect.X));
            xmlWriter.WriteAttributeString("y", TestNotExists(rect.Y));
            xmlWriter.WriteAttributeString("width", TestNotExists(rect.Width));
            xmlWriter.WriteAttributeString("height", TestNotExists(rect.Height));
        }

        private void WriteBezierPath(TPointF[] points, string prefix)
        {
            StringBuilder sb = new StringBuilder();

            if (prefix != null)
            {
                sb.Append(prefix);
            }

            // Only the first point goes to the move command; every later point is a control or end
            // point of the cubic command that follows.
            sb.Append("M");
            sb.Append(TestNotExists(points[0].X));
            sb.Append(" ");
            sb.Append(TestNotExists(points[0].Y));
            sb.Append("C");
            for (int i = 1; i < points.Length; i++)
            {
                if (i > 1)
                {
                    // A newline goes before points 13, 25 and so on, which keeps the path data
                    // from forming one very long line.
                    if ((i % 12) == 1)
                        sb.Append("\n");
                    else
                        sb.Append(" ");
                }

                sb.Append(TestNotExists(points[i].X));
                sb.Append(" ");
                sb.Append(TestNotExists(points[i].Y));
            }

            // A point count of 4, 7, 10 and so on already forms whole cubic segments and needs no
            // padding.
            if ((points.Length < 4) || ((((points.Length - 4) % 3) != 0)))
            {
                int middle = 4;
                if (points.Length > middle)
                {
                    // Pads the control points so the count is 1 + 3k, since each cubic segment
                    // after the move needs exactly three points. With 5 points the result is 3*0+7
                    // = 7, so two copies of the last point are added; with 2 or 3 points it pads
                    // up to 4.
                    middle = 3 * ((points.Length - 5) / 3) + 7;
                }

                for (int i = points.Length; i < middle; i++)
                {
                    sb.Append(" ");
                    sb.Append(TestNotExists(points[points.Length - 1].X));
                    sb.Append(" ");
                    sb.Append(TestNotExists(points[points.Length - 1].Y));
                }
            }

            xmlWriter.WriteAttributeString("d", sb.ToString());
        }
        #endregion

        #region Text

        /// <summary>
        /// Writes aligned text on the document.
        /// </summary>
        /// <param name="Exponent">What text to write.</param>
        /// <param name="Component2">Font for the text.</param>
        /// <param name="ConceptId">Brush for the text</param>
        /// <param name="MenuIcon">Horizontal coordinate in points.</param>
        /// <param name="SubString">Vertical coordinate in points.</param>
        /// <param name="EndLocation">Reading order of the text.</param>
        public void GetRequestId(string Exponent, TUIFont Component2, TUIBrush ConceptId, double MenuIcon, double SubString, TFlxReadingOrder EndLocation)
        {
            ResolveOrThrow(Exponent, Component2, null, ConceptId, MenuIcon, SubString, EndLocation);
        }

        /// <summary>
        /// Writes aligned text on the document.
        /// </summary>
        /// <param name="DoToken">What text to write.</param>
        /// <param name="IsChildContext">Font for the text.</param>
        /// <param name="TraceLog">Pen for the border of the text.</param>
        /// <param name="IsComplete">Brush for the text.</param>
        /// <param name="OPIdentifier">Horizontal coordinate in points.</param>
        /// <param name="CurrentContent">Vertical coordinate in points.</param>
        /// <param name="PathResolver">Reading order of the text.</param>
        public void ResolveOrThrow(string DoToken, TUIFont IsChildContext, TUIPen TraceLog, TUIBrush IsComplete, double OPIdentifier, double CurrentContent, TFlxReadingOrder PathResolver)
        {
            // When this returns true, nothing is drawn; the coordinates are passed by reference
            // and may be changed.
            if (Whatever.AssertLog(ref OPIdentifier, ref CurrentContent)) return;

            bool preserveSpace;
            DoToken = NormalizeText(DoToken, out preserveSpace);
            if (string.IsNullOrEmpty(DoToken)) return;

            xmlWriter.WriteStartElement("text");
            xmlWriter.WriteAttributeString("x", TestNotExists(OPIdentifier));
            // The descent is subtracted from y, which moves the text up from the given position so
            // the text renders where it was measured.
            xmlWriter.WriteAttributeString("y", TestNotExists(CurrentContent - NewDate(IsChildContext)));
            // Sets xml:space so repeated or leading spaces are not collapsed by the viewer.
            if (preserveSpace) xmlWriter.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

            WriteFont(IsChildContext);
            WritePen(TraceLog);
            WriteBrush(IsComplete);
            WriteReadingOrder(PathResolver);

            xmlWriter.WriteValue(DoToken);
            xmlWriter.WriteEndElement();
        }

        private void WriteReadingOrder(TFlxReadingOrder readingOrder)
        {
            switch (readingOrder)
            {
                case TFlxReadingOrder.Context:
                    //nothing to do.
                    break;
                case TFlxReadingOrder.LeftToRight:
                    xmlWriter.WriteAttributeString("writing-mode", "lr");
                    break;
                case TFlxReadingOrder.RightToLeft:
                    xmlWriter.WriteAttributeString("writing-mode", "rl");
                    break;
            }
        }

        private string NormalizeText(string text, out bool preserveSpace)
        {
            preserveSpace = false;
            if (string.IsNullOrEmpty(text)) return text;
            StringBuilder sb = null;
            int skipped = 0;
            // Starting as true means a leading space or tab counts as a repeat and turns on
            // preservation.
            bool lastSpace = true;
            for (int i = 0; i < text.Length; i++)
            {
                // Only control characters, space and characters above U+FFFD are handled; anything
                // else is copied unchanged. Such characters cannot appear in XML text.
                if (text[i] > 0xFFFD || text[i] <= ' ')
                {
                    // Space, tab and newline are dropped. Any run of two of them, or one at the
                    // start, asks for space preservation.
                    bool nl = text[i] == ' ' || text[i] == '\t' || text[i] == '\n';
                    if (nl)
                    {
                        if (lastSpace) preserveSpace = true;
                        else lastSpace = true;
                        continue;
                    }
                    lastSpace = false;
                }
                else
                {
                    lastSpace = false;
                    continue;
                }
                // Other control characters are replaced by a single space.
                if (lastSpace) preserveSpace = true;

                if (sb == null)
                {
                    sb = new StringBuilder(text.Length + 30);
                }

                sb.Append(text, skipped, i - skipped);
                sb.Append(" ");
                skipped = i + 1;
                
            }
            // The original string is returned when no character had to be replaced.
            if (sb == null) return text;
            sb.Append(text, skipped, text.Length - skipped);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the dimensions in points of a string. (We need at least a white space for 72 dpi)
        /// </summary>
        /// <param name="NominalType">String that will be written.</param>
        /// <param name="Previous">Font for the string.</param>
        /// <param name="Primitive">Size of the space in points.</param>
        /// <returns></returns>
        public TUISize GetLanguage(string NominalType, TUIFont Previous, TPointF Primitive)
        {
            return ToLongString(NominalType, Previous);
        }

        /// <summary>
        /// Returns the dimensions in points of a string. You may need to add -<see cref="NewDate(TUIFont)"/> to your writing position to ensure
        /// that the text renders exactly as calculated.
        /// </summary>
        public TUISize LoadSession(string InputProperty, TUIFont PInvokeInfo)
        {
            if (InputProperty == null || InputProperty.Length == 0) 
            {
				// For empty text, the height of a sample string is kept but the width is set to 0,
				// so empty lines still take up line height.
				var sr0 = ToLongString("Mg", PInvokeInfo);
                sr0.Width = 0;
                return sr0;	
            }
            
            return ToLongString(InputProperty, PInvokeInfo);
        }

        /// <summary>
        /// Returns the dimensions in points of a string. You may need to add -<see cref="NewDate(TUIFont)"/> to your writing position to ensure
        /// that the text renders exactly as calculated.
        /// </summary>
        public TUISize ToLongString(string CurrentLayer, TUIFont IsNoMangle)
        {
            // The font is measured at 72 dpi, so one pixel equals one point, which matches the
            // document units.
            return new TUISize(IsNoMangle.GetWidth(CurrentLayer, 72), IsNoMangle.GetHeight(72));
        }

        /// <summary>
        /// Returns the distance between the top (baseline) of a text in this font, to the bottom.
        /// </summary>
        public double NewDate(TUIFont SelectLambda)
        {
            return SelectLambda.FontDescent();
        }

        /// <summary>
        /// Returns the linespacing in points for this font.
        /// </summary>
        public double GetJMCStatus(TUIFont RegisterUrl)
        {
            return RegisterUrl.FontLinespacing();
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws a polyline on the document.
        /// </summary>
        /// <param name="Counter6">Pen to draw the polyline.</param>
        /// <param name="Employer">Points to draw.</param>
        public void NestedParens(TUIPen Counter6, TPointF[] Employer)
        {
            if (Counter6 == null || Employer == null || Employer.Length < 2) return;
            xmlWriter.WriteStartElement("polyline");
            WritePen(Counter6);
            WriteBrush(null);

            WritePoints(Employer);
            xmlWriter.WriteEndElement();
        }


        /// <summary>
        /// Draws and fills a rectangle on the document.
        /// </summary>
        /// <param name="Journal">Brush to fill the rectangle.</param>
        /// <param name="Matching">Rectangle to fill.</param>
        public void CreateModel(TUIBrush Journal, TUIRectangle Matching)
        {
            if (Journal == null) return;

            xmlWriter.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(Journal);
            WriteRect(Matching);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Starts clipping the document to a rectangle with optional background color.
        /// </summary>
        /// <param name="Threads">Color of the background.</param>
        /// <param name="IsPointer">The clipping region.</param>
        /// <param name="DoFlowAnalysis">Type of clipping.</param>
        /// <remarks>
        /// Make sure to call <see cref="AddDependency"/> to cancel the clipping.
        /// </remarks>
        public void ToMont(TUIBrush Threads, TUIRectangle IsPointer, TClippingStyle DoFlowAnalysis)
        {
            // A null brush does nothing, even when only clipping is asked for.
            if (Threads == null) return;

            switch (DoFlowAnalysis)
            {
                case TClippingStyle.None:
                    xmlWriter.WriteStartElement("rect");
                    WriteBrush(Threads);
                    WriteRect(IsPointer);
                    xmlWriter.WriteEndElement();
                    break;

                default:
                    if (Threads != null)
                    {
                        StartClip(new TaggerUtil(FakePolicy2.FromParameter, DoFlowAnalysis, new[] { new TPointF(IsPointer.Left, IsPointer.Top), new TPointF(IsPointer.Right, IsPointer.Bottom) })); 
                        // The clip rectangle is recorded as empty, so a later ToPercent with any
                        // rectangle will not be skipped as a repeat.
                        SetClipState(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills a rectangle.
        /// </summary>
        /// <param name="DateTime3">Brush to fill.</param>
        /// <param name="IsMethodOwned">Left coordinate of the rectangle in points.</param>
        /// <param name="UsingToken">Top coordinate of the rectangle in points.</param>
        /// <param name="NumberMoved">Third value of the rectangle in points.</param>
        /// <param name="OpenImpl">Fourth value of the rectangle in points.</param>
        public void ResumeJob(TUIBrush DateTime3, double IsMethodOwned, double UsingToken, double NumberMoved, double OpenImpl)
        {
            if (DateTime3 == null) return;

            xmlWriter.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(DateTime3);
            WriteRect(new TUIRectangle(IsMethodOwned, UsingToken, NumberMoved, OpenImpl));
            xmlWriter.WriteEndElement();
        }
        /// <summary>
        /// Draws the outline of a rectangle.
        /// </summary>
        /// <param name="FormValues">Pen to draw.</param>
        /// <param name="IsThis">Left coordinate of the rectangle in points.</param>
        /// <param name="IsFixedSize">Top coordinate of the rectangle in points.</param>
        /// <param name="LogsDirectory">Third value of the rectangle in points.</param>
        /// <param name="ToolItem">Fourth value of the rectangle in points.</param>
        public void TryReadNull(TUIPen FormValues, double IsThis, double IsFixedSize, double LogsDirectory, double ToolItem)
        {
            if (FormValues == null) return;

            xmlWriter.WriteStartElement("rect");
            WritePen(FormValues);
            WriteBrush(null);
            WriteRect(new TUIRectangle(IsThis, IsFixedSize, LogsDirectory, ToolItem));
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        /// <param name="PreviousUrl">Pen to draw the outline of the rectangle.</param>
        /// <param name="CommentUri">Brush to fill the rectangle.</param>
        /// <param name="LastAccessDate">Left coordinate of the rectangle in points.</param>
        /// <param name="CorEval2">Top coordinate of the rectangle in points.</param>
        /// <param name="Aggregator">Right coordinate of the rectangle in points.</param>
        /// <param name="ExpiredMessage">Bottom coordinate of the rectangle in points.</param>
        public void StripQuotes(TUIPen PreviousUrl, TUIBrush CommentUri, double LastAccessDate, double CorEval2, double Aggregator, double ExpiredMessage)
        {
            if (PreviousUrl == null && CommentUri == null) return;

            xmlWriter.WriteStartElement("rect");
            WritePen(PreviousUrl);
            WriteBrush(CommentUri);
            WriteRect(new TUIRectangle(LastAccessDate, CorEval2, Aggregator, ExpiredMessage));
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Draws and fills a region defined by list of points.
        /// </summary>
        /// <param name="ModelResult">The border of the region</param>
        /// <param name="EpochPosition">Brush to fill the region.</param>
        /// <param name="GroupHeight">The points to define the periphery of the region. If the first and last point are not the same, they will be connected.</param>
        public void MakeArray(TUIPen ModelResult, TUIBrush EpochPosition, TPointF[] GroupHeight)
        {
            BetterFunction(ModelResult, EpochPosition, GroupHeight, TClippingStyle.None);
        }

        /// <summary>
        /// Draws and fills a region defined by list of points.
        /// </summary>
        /// <param name="RestartMessage">The border of the region</param>
        /// <param name="IsIndexer">Brush to fill the region or ClipType != None.</param>
        /// <param name="IsClosed">The points to define the periphery of the region.</param>
        /// <param name="IsImported">ClipType to apply.</param>
        /// <remarks>If ClipType != None, After the call you must call <see cref="AddDependency"/> to cancel the clipping.</remarks>
        public void BetterFunction(TUIPen RestartMessage, TUIBrush IsIndexer, TPointF[] IsClosed, TClippingStyle IsImported)
        {
            // An empty point list is ignored. WriteBezierPath needs at least one point.
            if (IsClosed == null || IsClosed.Length < 1) return;

            switch (IsImported)
            {
                case TClippingStyle.None:
                    xmlWriter.WriteStartElement("path");
                    WritePen(RestartMessage);
                    WriteBrush(IsIndexer);
                    WriteBezierPath(IsClosed, null);
                    xmlWriter.WriteEndElement();
                    break;

                default:
                    // Clipping happens only when a brush is given; the brush is used as a flag and
                    // is not drawn.
                    if (IsIndexer != null)
                    {
                        StartClip(new TaggerUtil(FakePolicy2.Blogger, IsImported, IsClosed));
                        SetClipState(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws and fills a polygon defined by list of points.
        /// </summary>
        /// <param name="SymbolStream">The border of the polygon. If the polygon is not closed, the polygon will be closed automatically.</param>
        /// <param name="InvalidSlug">Brush to fill the polygon.</param>
        /// <param name="Scores">The points to define the polygon. If the first and last point are not the same, they will be connected.</param>
        public void ReallyFindType(TUIPen SymbolStream, TUIBrush InvalidSlug, TPointF[] Scores)
        {
            TestUnsetTwice(SymbolStream, InvalidSlug, Scores, TClippingStyle.None);
        }

        /// <summary>
        /// Draws and fills a polygon defined by list of points.
        /// </summary>
        /// <param name="IsResolved">The border of the polygon. If the polygon is not closed, the polygon will be closed automatically.</param>
        /// <param name="IsCovariant">Brush to fill the polygon or ClipType != None.</param>
        /// <param name="CollectionType">The points to define the polygon. If the first and last point are not the same, they will be connected.</param>
        /// <param name="AverageColor">ClipType to apply.</param>
        /// <remarks>
        /// If ClipType != None, After the call you must call <see cref="AddDependency"/> to cancel the clipping.
        /// </remarks>
        public void TestUnsetTwice(TUIPen IsResolved, TUIBrush IsCovariant, TPointF[] CollectionType, TClippingStyle AverageColor)
        {
            switch (AverageColor)
            {
                case TClippingStyle.None:
                    xmlWriter.WriteStartElement("polygon");
                    WritePen(IsResolved);
                    WriteBrush(IsCovariant);
                    WritePoints(CollectionType);
                    xmlWriter.WriteEndElement();
                    break;

                default:
                    if (IsCovariant != null)
                    {
                        StartClip(new TaggerUtil(FakePolicy2.Conventional, AverageColor, CollectionType)); 
                        SetClipState(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws an image on the document.
        /// </summary>
        /// <param name="SelectAll">Image to draw.</param>
        /// <param name="PathExample">The rectangle where the image should be drawn.</param>
        /// <param name="ProcessName">The area of the image to draw (in pixels).</param>
        /// <param name="Existing">The background color of the canvas that will be used to overlay the image.</param>
        /// <param name="DBHost">Bright value between -1024 (black) and 1024 (white)</param>
        /// <param name="ItemConverter">Contrast value between -1024 (gray) and 1024 (high contrast)</param>
        /// <param name="TabStrip">Gamma value in 1/1024 (511) (from -16 to 14.98'046875)</param>
        /// <param name="LastLineNumber">Color passed to the image transformation, or TUIColor.Empty for none.</param>
        /// <param name="MsDateLocal">Stream with the original image data, or null.</param>
        public void Throws(TUIImage SelectAll, TUIRectangle PathExample, TUIRectangle ProcessName, long Existing, int DBHost, int ItemConverter, int TabStrip, TUIColor LastLineNumber, Stream MsDateLocal)
        {
            // Source sizes that round to zero or less are skipped.
            if (Convert.ToInt32(ProcessName.Width) <= 0 || Convert.ToInt32(ProcessName.Height) <= 0) return;

            //SVG does not support image smasking, so if the image is of those types, we will have to draw an smaller one.
            bool transform = (DBHost != 0 || ItemConverter != 65536 || TabStrip != 0 || LastLineNumber != TUIColor.Empty ||
                              (SelectAll.RawFormat != TXlsImgType.Jpeg && Existing != -1)); //not sure jpeg supports alpha, let it pass.
                            
            // An unchanged image shown in full is written straight from its original data, without
            // resampling.
            if (!transform && ProcessName.Top == 0 && ProcessName.Left == 0 && ProcessName.Width == SelectAll.Width && ProcessName.Height == SelectAll.Height)
            {
                WriteImage(SelectAll, PathExample, MsDateLocal, Existing, (SelectAll.RawFormat == TXlsImgType.Jpeg));
                return;
            }
            
            using (TUIImage imgAux = SelectAll.TestMix(ProcessName, Existing, DBHost, ItemConverter, TabStrip, LastLineNumber, transform))
            {
                bool jpeg = SelectAll.RawFormat == TXlsImgType.Jpeg;
                // The new image no longer matches the original stream, so none is passed and it is
                // encoded again.
                WriteImage(imgAux, PathExample, null, -1, jpeg);
            }
        }

        private void WriteImage(TUIImage image, TUIRectangle destRect, Stream imageData, long imageDataPosition, bool useJpeg)
        {
            if (image.Width <= 0 || image.Height <= 0) return;
            if (destRect.Width <= 0 || destRect.Height <= 0) return;

            string data = CreateCaret(image, imageData, imageDataPosition, useJpeg);
            if (data == null) return;
            
            xmlWriter.WriteStartElement("image");
            WriteRect(destRect);
            // The image is stretched to fill the destination rectangle exactly.
            xmlWriter.WriteAttributeString("preserveAspectRatio", "none");
            xmlWriter.WriteAttributeString("href", XmlnsProperty, data);
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Creates a data uri for the image.
        /// </summary>
        /// <param name="PreField">Image to draw</param>
        /// <param name="SemicolonToken">If the original data was in a stream, this can be set with that stream, to convert it directly
        /// to base64. That will make no resampling of the image, saving quality.</param>
        /// <param name="ErrorMessages">Not used.</param>
        /// <param name="IsStaticCache">If the stream is not used, true saves the image as jpeg and false as png.</param>
        /// <returns></returns>
        public static string CreateCaret(TUIImage PreField, Stream SemicolonToken, long ErrorMessages, bool IsStaticCache)
        {
            if (SemicolonToken != null)
            {
                // The original bytes are copied only for PNG and JPEG; other formats fall through
                // to being encoded again.
                if (PreField.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(SemicolonToken));
                if (PreField.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(SemicolonToken));
            }

            using (MemoryStream ms = new MemoryStream())
            {
                if (IsStaticCache)
                {
                    PreField.Save(ms, TXlsImgType.Jpeg);
                    return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
                }

                PreField.Save(ms, TXlsImgType.Png);
                return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
            }
        }


        private static byte[] ReadAllBytes(Stream stream)
        {
            // Reads from the start whatever the current position is. A single Read call is used,
            // so it assumes the stream returns every byte at once.
            stream.Position = 0;
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Draws a straight line on the document.
        /// </summary>
        /// <param name="Easting">Pen to draw.</param>
        /// <param name="ShowRoot">Horizontal coordinate of the starting point in points.</param>
        /// <param name="IsSharedKey">Vertical coordinate of the starting point in points.</param>
        /// <param name="ProjectionId">Horizontal coordinate of the ending point in points.</param>
        /// <param name="SkipDbVerify">Vertical coordinate of the ending point in points.</param>
        public void WindowClosing(TUIPen Easting, double ShowRoot, double IsSharedKey, double ProjectionId, double SkipDbVerify)
        {
            if (Easting == null) return;

            xmlWriter.WriteStartElement("line");
            WritePen(Easting);
            xmlWriter.WriteAttributeString("x1", TestNotExists(ShowRoot));
            xmlWriter.WriteAttributeString("y1", TestNotExists(IsSharedKey));
            xmlWriter.WriteAttributeString("x2", TestNotExists(ProjectionId));
            xmlWriter.WriteAttributeString("y2", TestNotExists(SkipDbVerify));

            xmlWriter.WriteEndElement();
        }

        #endregion

        #region IFlxWhenAndIf
        /// <summary>
        /// Clips the drawing to a rectangle.
        /// </summary>
        /// <param name="clipRect">Area to clip</param>
        private void ClipToRect(TUIRectangle clipRect)
        {
            StartClip(new TaggerUtil(FakePolicy2.FromParameter, TClippingStyle.Include, new[] { new TPointF(clipRect.Left, clipRect.Top), new TPointF(clipRect.Right, clipRect.Bottom) }));
        }

        /// <summary>
        /// Clips the drawing to a region.
        /// </summary>
        /// <param name="ShouldValidate">View area</param>
        /// <remarks>
        /// After the call you must cancel the clipping using Restore.
        /// </remarks>
        public void GetExtent(TUIRectangle ShouldValidate)
        {
            ClipToRect(ShouldValidate);
            SetClipState(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Clips the drawing to a region.
        /// </summary>
        /// <param name="AnotherThing">View area</param>
        /// <remarks>
        /// If the last Clip had the same clipping region, and there is no <see cref="AddDependency"/> call between them,
        /// nothing happens assuming that we want to keep on drawing on the current clipping region.
        /// If there is a restore call between them, or the clipping region changes, it will be like two ClipRects were made.
        /// <para>You must cancel the clipping using <see cref="AddDependency"/>.</para>
        /// </remarks>
        public void ToPercent(TUIRectangle AnotherThing)
        {
            // Clipping to the same rectangle again does nothing. Restoring and clipping again can
            // leave anti-aliasing seams in some outputs.
            if (lastClipRect != TUIRectangle.Empty && lastClipRect == AnotherThing) //we do not need to make multiple clips with the same region.
                //some output backends are causing some graphic artifacts (due to anti aliasing) when making successive restore/clips
                return;
            // A clip made earlier is undone first, so clips replace each other instead of nesting.
            // Popping and pushing again brings back the state saved just before that clip.
            if (isClipped)
            {
                CreateRegex();
                CountedWrap();
            }

            ClipToRect(AnotherThing);
            SetClipState(true, AnotherThing);
        }

        /// <summary>
        /// Restores the state of shape or clip to the state just after the last shape or clip was made.
        /// </summary>
        public void SortBundles()
        {
            // If nothing is clipped, the state stack is left as it is.
            if (!isClipped) return; //just for backends that do not really clip.
            CreateRegex();
            CountedWrap();
            SetClipState(false, TUIRectangle.Empty);

        }
        #endregion
        #region .Net Specific


        /// <summary>
        /// Saves the current graphic state.
        /// </summary>
        public void CountedWrap()
        {
            // Stores how many groups are open and a copy of the matrix, so that CreateRegex can
            // return to this point.
            savedStates.Push(new MouseLLHook(openContainers, RecordEvents()));
        }

        /// <summary>
        /// Restores a graphic state to the last value stored with CountedWrap.
        /// </summary>
        public void CreateRegex()
        {
            MouseLLHook iStk = savedStates.Pop();
            // Closes exactly the groups opened since the matching save, so clips and transforms
            // made after it are undone together. An extra pop on an empty stack throws.
            CloseContainer(openContainers - iStk.AvailableBytes);
            // The saved array was copied by RecordEvents, so later changes to the current matrix
            // never reach a saved state.
            matrix = iStk.EpochId;
        }
        #endregion

        #region XML Specific
        /// <inheritdoc />
        public void ClearBackStack(double MainMenu, double Reviews, double CursorPosition, double CacheHits, string HasBounds)
        {
            xmlWriter.WriteStartElement("a");
            xmlWriter.WriteAttributeString("href", XmlnsProperty, HasBounds);
            // The "new" value of xlink:show asks the viewer to open the link in a new window.
            if (openLinksInNewWindow) xmlWriter.WriteAttributeString("show", XmlnsProperty, "new");

            xmlWriter.WriteStartElement("rect");
            xmlWriter.WriteAttributeString("fill", "white");
            // A fully transparent rectangle gives the link an area that can be clicked without
            // hiding anything beneath it.
            xmlWriter.WriteAttributeString("fill-opacity", "0");
            WriteRect(new TUIRectangle(MainMenu, Reviews, CursorPosition, CacheHits));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        /// <inheritdoc />
        public void ReadEventAsync(double TokenAccessKey, double AsDateTime, double Balance, double ThisVariable, int IsDelegate, double BlobEndpoint, double FormattingMode)
        {
            
        }

        /// <inheritdoc />
        public void FailMismatch(double OrderDetails, double BirthDay, double MetaReadRole, double Streamable, string RotationZ)
        {
            
        }

        #endregion

        #region XlsWriter Specific

        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public void ToCookie(ScopeFixture ProvenancePath, string LocalEndPoint)
        {
        }



        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public void OnViewCreate(int AccessorSecond, int SkipLockedRows)
        {
            
        }
        #endregion

        #region Version 5.x API
        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public void EndpointForNew()
        {
        }

        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public void CleanName()
        {
        }

        #endregion

        #region CF Specific
        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public void SetFontStyle(int IsNewSlot, int TraceEventType)
        {
        }

		#endregion

        /// <summary>
        /// Version of the class, some methods behavior could change from version to version.
        /// </summary>
        public int Version1
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public TUIBrush TargetForm
        {
            get
            {
                return blackBrush;

            }
        }

        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public TUIBrush ScanAndOrder
        {
            get
            {
                return whiteBrush;
            }
        }

        /// <summary>
        /// NOT FOR PUBLIC USE
        /// </summary>
        public TUIPen IsComImport
        {
            get
            {
                return blackPen;
            }
        }

    }
}
