/*
 * Writes a page of vector drawing as SVG through an XmlWriter. Callers open the root element with
 * the page size, then draw rectangles, lines, polylines, polygons, Bezier paths, text, images and
 * links, and finally close the document. A six-entry affine matrix mirrors every rotate and scale
 * group that is opened. A stack of saved states pairs that matrix with the count of open groups,
 * so a restore closes exactly the groups opened since the matching save. Clip shapes and non-solid
 * fills are only registered while drawing and referenced by id; their definitions go into a defs
 * block when the document is closed, and clipping works by opening a group with a clip-path
 * attribute that stays open until a saved state is restored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Xml;
using System.Drawing;
using System.Globalization;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    #region InternalClasses
    /// <summary>
    /// SetLength must run before any transform or state call, because the matrix and the first
    /// saved state exist only after it. AddHeader must run before exclusion clips, since they
    /// outline the page from the size it records.
    /// </summary>
    internal class IndexHelper : LeafCmplx128
    {
        /// <summary>
        /// XLink namespace URI. It is declared on the root element and used for the href, title and
        /// show attributes of images and links.
        /// </summary>
        internal const string NameComparer = "http://www.w3.org/1999/xlink";
        /// <summary>
        /// SVG namespace URI of the root element.
        /// </summary>
        private const string StreamSettings = "http://www.w3.org/2000/svg";

        /// <summary>
        /// True while a clip group opened through AddRow, InfoMessage, SetSkip, GetResolver or
        /// ForwardTo is still active, so ForwardTo and PositionMenu know a saved state must be
        /// restored to close it.
        /// </summary>
        private bool ClosesExprs;
        /// <summary>
        /// Destination writer; every element and attribute goes straight to it, so the order of
        /// calls is the order of the output.
        /// </summary>
        private XmlWriter DateFormats;
        /// <summary>
        /// Rectangle of the clip set by ForwardTo. It is Empty when the active clip came from
        /// another call or no clip is active, and it lets ForwardTo skip re-clipping to the same
        /// rectangle.
        /// </summary>
        private TUIRectangle DataFromFake = TUIRectangle.Empty;
        /// <summary>
        /// Page size from AddHeader; MakeJsonPost uses it to outline the whole page for exclusion
        /// clips.
        /// </summary>
        private TUISize BannerStyle;
        private TUIBrush ReferencedType;
        private TUIBrush TokenList;
        private TUIPen AndHasValue;
        /// <summary>
        /// Number of "g" elements currently open; each transform and clip group increments it, and
        /// BitNotTest lowers it while closing them.
        /// </summary>
        private int LogsCmd;
        /// <summary>
        /// Saved states; each entry holds the open group count and a copy of the matrix at the time
        /// of the push.
        /// </summary>
        private Stack<AudienceScope> ColumnPriority = new Stack<AudienceScope>();
        /// <summary>
        /// Registry of clip shapes; each registration returns the id that EmitDispose later writes
        /// on the matching clipPath.
        /// </summary>
        private TryCatch SpinButton;
        /// <summary>
        /// Registry of gradient, texture and hatch fills, referenced by id and written out by
        /// AsCharacter.
        /// </summary>
        private PropertyTarget ColumnStrProp2;
        /// <summary>
        /// When true, every link written by SetCairoColor gets xlink:show="new".
        /// </summary>
        private bool Buttons;
        /// <summary>
        /// Current transform as {a, b, c, d, e, f}: a point (x, y) maps to (a*x + c*y + e, b*x +
        /// d*y + f), the same layout as an SVG matrix().
        /// </summary>
        private Double[] EndNodeDict;

        /// <summary>
        /// The string is handed to both registries; the bool controls whether links ask for a new
        /// window.
        /// </summary>
        internal IndexHelper(XmlWriter SequentialId, string IsAtLineBegin, bool ForeignKeys)
        {
            this.DateFormats = SequentialId;
            this.SpinButton = new TryCatch(IsAtLineBegin);
            this.ColumnStrProp2 = new PropertyTarget(IsAtLineBegin);
            this.Buttons = ForeignKeys;
        }

        /// <summary>
        /// Resets the drawing state: default black and white brushes, a black pen, no open groups
        /// and the identity matrix.
        /// </summary>
        public void SetLength()
        {
            this.ReferencedType = TUISolidBrush.Create(Colors.Black);
            this.TokenList = TUISolidBrush.Create(Colors.White);
            this.AndHasValue = TUIPen.Create(Colors.Black);
            this.LogsCmd = 0;
            this.EndNodeDict = new Double[] { 1, 0, 0, 1, 0, 0 };
            // The push records LogsCmd 0 with the identity matrix, so a later GetPayload can
            // return to this point.
            this.GenTypedArgs();
        }

        /// <summary>
        /// Disposes the default brushes and pen; afterwards OptionSet, ExtentCount and CursorId
        /// return null until SetLength runs again.
        /// </summary>
        public void RemoveAt()
        {
            if (ReferencedType != null) ReferencedType.Dispose();
            ReferencedType = null;

            if (TokenList != null) TokenList.Dispose();
            TokenList = null;

            if (AndHasValue != null) AndHasValue.Dispose();
            AndHasValue = null;
        }

        /// <summary>
        /// Opens the root svg element, which stays open until Sorted closes it.
        /// </summary>
        public void AddHeader(string Postpend, string ColorInLow, TUISize LabelIndent, IEnumerable<TSVGAttribute> DbProvider)
        {
            // Stored so exclusion clips can outline the page.
            BannerStyle = LabelIndent;
            DateFormats.WriteStartElement("svg", StreamSettings); 
            DateFormats.WriteAttributeString("xmlns", "xlink", null, NameComparer);
            
            DateFormats.WriteAttributeString("version", "1.1");
            // viewBox and the size in points use the same numbers, so one user unit equals one
            // point. A 595 by 842 page gives viewBox "0 0 595 842", width "595pt" and height
            // "842pt".
            DateFormats.WriteAttributeString("viewBox", "0 0 " + GetSetter(LabelIndent.Width) + " " + GetSetter(LabelIndent.Height));
            DateFormats.WriteAttributeString("width", GetSetter(LabelIndent.Width) + "pt");
            DateFormats.WriteAttributeString("height", GetSetter(LabelIndent.Height) + "pt");
            // Extra attributes are written as given, after the fixed ones.
            if (DbProvider != null)
                foreach (var a in DbProvider)
                {
                    DateFormats.WriteAttributeString(a.Name, a.Namespace, a.Value);
                }

            // title and desc follow the attributes as the first children; null or empty values are
            // left out.
            if (!string.IsNullOrEmpty(Postpend))
                DateFormats.WriteElementString("title", Postpend);

            if (!string.IsNullOrEmpty(ColorInLow))
                DateFormats.WriteElementString("desc", ColorInLow);
        }

		/// <summary>
		/// Closes the document: every open group, then the defs block when anything was registered,
		/// then the root element.
		/// </summary>
		public void Sorted()
		{
			// Closing every open group first puts defs and the closing tag directly under the
			// root; LogsCmd drops to zero.
			BitNotTest(LogsCmd);

			// The defs block comes last because clip shapes and fills are only known after
			// drawing; elements drawn earlier refer to them by url(#id).
			if (SpinButton.KeyboardId > 0 || ColumnStrProp2.IsRetryable > 0)
			{
				DateFormats.WriteStartElement("defs");
				this.EmitDispose();
				this.AsCharacter();

				DateFormats.WriteEndElement();
			}
			
			DateFormats.WriteEndElement();
		}
		
		/// <summary>
		/// Writes Reverse end tags and lowers the open group count by the same amount; a Reverse of
		/// zero writes nothing.
		/// </summary>
		private void BitNotTest(int Reverse)
		{
			for (int Saved = 0; Saved < Reverse; Saved++)
				DateFormats.WriteEndElement();
			LogsCmd -= Reverse;
		}

        /// <summary>
        /// Rectangle of the current clip set by ForwardTo; Empty when none is tracked.
        /// </summary>
        public TUIRectangle AnyChar
        {
            get
            {
                return DataFromFake;
            }
        }

        /// <summary>
        /// Applies translate(x, y) after the current transform: the offset is mapped through the
        /// linear part and added to e and f. From the identity matrix, translate(10, 5) gives e =
        /// 10 and f = 5.
        /// </summary>
        private void ShowInternal(Double IsNotNull, Double MojePrezime)
        {
            EndNodeDict[4] += IsNotNull * EndNodeDict[0] + MojePrezime * EndNodeDict[2];
            EndNodeDict[5] += IsNotNull * EndNodeDict[1] + MojePrezime * EndNodeDict[3];
        }

        /// <summary>
        /// Applies a rotation with the given cosine and sine after the current transform by
        /// updating the columns {a, b} and {c, d}; e and f are untouched. Each pass keeps the new
        /// first-column value in c until the second column has been computed from the old one.
        /// </summary>
        private void RotateImage180(Double DbTransaction, Double ReceivedEvents)
        {
            for (int Count = 0; Count < 2; Count++)
            {
                Double c = EndNodeDict[Count] * DbTransaction + EndNodeDict[2 + Count] * ReceivedEvents;
                EndNodeDict[2 + Count] = -EndNodeDict[Count] * ReceivedEvents + EndNodeDict[2 + Count] * DbTransaction;
                EndNodeDict[Count] = c;
            }
        }

        /// <summary>
        /// Opens a group rotated by -ContentToShow degrees about (Cancelled, IsExecuting) and
        /// applies the same change to the matrix.
        /// </summary>
        public void FromOrdinal(Double Cancelled, Double IsExecuting, Double ContentToShow)
        {
            this.DateFormats.WriteStartElement("g");
            // The group stays open until a saved state is restored or the document is closed.
            this.LogsCmd++;

            // Turns around the pivot by moving it to the origin, rotating and moving it back. The
            // angle is negated to match the rotation applied to the matrix below.
            this.DateFormats.WriteAttributeString("transform",
                    "translate(" + GetSetter(Cancelled) + "," + GetSetter(IsExecuting) + ") "
                     + "rotate(" + GetSetter(-ContentToShow) + ") "
                     + "translate(" + GetSetter(-Cancelled) + "," + GetSetter(-IsExecuting) + ")");

            double Angle = (Double)ContentToShow * Math.PI / 180.0;
            double c = (Double)Math.Cos(Angle);
            double s = (Double)Math.Sin(Angle);

            // Uses the same translate, rotate, translate order as the attribute. A 90 degree turn
            // about (10, 0) from the identity has cos 0 and sin 1 and gives {0, -1, 1, 0, 10, 10},
            // which leaves (10, 0) in place and sends (11, 0) to (10, -1).
            ShowInternal(Cancelled, IsExecuting);
            // Passing the negated sine turns the matrix by -ContentToShow degrees, as in the
            // attribute.
            RotateImage180(c, -s);
            ShowInternal(-Cancelled, -IsExecuting);
        }

        /// <summary>
        /// Opens a scaled group and multiplies a and b by the x factor and c and d by the y factor.
        /// Since e and f stay, the scale acts before any existing translation; scaling the identity
        /// by (2, 3) gives {2, 0, 0, 3, 0, 0}.
        /// </summary>
        public void AssignValue(Double EventType, Double IsAtSafePoint)
        {
            this.DateFormats.WriteStartElement("g");
            this.LogsCmd++;
            this.DateFormats.WriteAttributeString("transform", "scale(" + GetSetter(EventType) + "," + GetSetter(IsAtSafePoint) + ")");

            EndNodeDict[0] *= EventType;
            EndNodeDict[1] *= EventType;
            EndNodeDict[2] *= IsAtSafePoint;
            EndNodeDict[3] *= IsAtSafePoint;
        }

        /// <summary>
        /// Maps a point through the current transform, giving its position in page units.
        /// </summary>
        public TPointF BlobTypeHeader(TPointF BoolNull)
        {
            return LoggerTest(BoolNull, EndNodeDict);
        }
        /// <summary>
        /// Applies the given six-entry matrix to a point; with {2, 0, 0, 3, 5, 7}, the point (1, 1)
        /// becomes (7, 10).
        /// </summary>
        public TPointF LoggerTest(TPointF DifferentProp, Double[] RowKey)
        {
            return new TPointF(
                RowKey[0] * DifferentProp.X + RowKey[2] * DifferentProp.Y + RowKey[4],
                RowKey[1] * DifferentProp.X + RowKey[3] * DifferentProp.Y + RowKey[5]);
        }

        /// <summary>
        /// Saves the current state; pair each call with OutputTypes.
        /// </summary>
        public void TestMod()
        {
            GenTypedArgs();
        }

        /// <summary>
        /// Restores the last saved state, closing groups opened since then and putting its matrix
        /// back. The stack must not be empty, as Stack.Pop throws then.
        /// </summary>
        public void OutputTypes()
        {
            GetPayload();
        }

        /// <summary>
        /// Returns a copy, so a saved state is not changed by later transforms.
        /// </summary>
        public Double[] UnclosedTest()
        {
            return (Double[])EndNodeDict.Clone();
        }

        /// <summary>
        /// Formats a number with at most four decimals and a dot separator, dropping trailing
        /// zeros: 1.23456 gives "1.2346" and 2.0 gives "2".
        /// </summary>
        public static string GetSetter(Double JobTitle)
        {
            return JobTitle.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string Parenthesize(TUIColor IsConstant)
        {
            return THtmlColors.GetColor(IsConstant);
        }

        /// <summary>
        /// Maps a dash style to a stroke-dasharray value. Styles not listed, solid ones included,
        /// get an empty string, so no dash attribute is written.
        /// </summary>
        private String IllegalAsync(TUIDashStyle Synthesized)
        {
            switch (Synthesized)
            {
                case TUIDashStyle.Dot: return "1";
                case TUIDashStyle.Dash: return "4 2";
                case TUIDashStyle.DashDot: return "4 2 2 2";
                case TUIDashStyle.DashDotDot: return "4 2 2 2 2 2";               
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Writes the stroke attributes of a pen; a null pen writes only a zero stroke width, so
        /// the shape gets no visible outline.
        /// </summary>
        private void GetContent(TUIPen MojeIme)
        {
            if (MojeIme == null)
            {
                DateFormats.WriteAttributeString("stroke-width", "0");
                return;
            }

            DateFormats.WriteAttributeString("stroke", Parenthesize(MojeIme.Color));
            // Alpha 0 to 255 becomes opacity 0 to 1; alpha 128 gives "0.502".
            DateFormats.WriteAttributeString("stroke-opacity", GetSetter(((double)MojeIme.Color.A) / 255));
            DateFormats.WriteAttributeString("stroke-width", GetSetter(MojeIme.Width));
            var ds = IllegalAsync(MojeIme.DashStyle);
            if (!string.IsNullOrEmpty(ds))
                DateFormats.WriteAttributeString("stroke-dasharray", ds); //Dash style
        }

        /// <summary>
        /// Writes font attributes for text. font-size is written in px, which maps to user units,
        /// and with the viewBox from AddHeader one user unit is a point.
        /// </summary>
        private void SetPath(TUIFont IsManaged)
        {
            DateFormats.WriteAttributeString("font-family", IsManaged.Name);
            if (IsManaged.Italic) DateFormats.WriteAttributeString("font-style", "italic");
            if (IsManaged.Bold) DateFormats.WriteAttributeString("font-weight", "bold");
            DateFormats.WriteAttributeString("font-size", GetSetter(IsManaged.SizeInPoints) + "px");

            // Underline and strikeout combine into one text-decoration value, "underline
            // line-through" when both are set; when neither is set the attribute is left out.
            string s = "";
            if (IsManaged.Underline) s = "underline";
            if (IsManaged.Strikeout) { if (s != "") s += " "; s += "line-through"; }
            if (s != "") DateFormats.WriteAttributeString("text-decoration", s);
        }

        /// <summary>
        /// Writes the fill for a brush. Solid colors go inline, while gradient, texture and hatch
        /// brushes become references to definitions registered in ColumnStrProp2; null or any other
        /// brush type gives fill "none".
        /// </summary>
        private void AddCssAsset(TUIBrush Contrast)
        {
            var sb = Contrast as TUISolidBrush;
            if (sb != null)
            {
                IsSome(sb.Color);
                return;
            }

            var lgb = Contrast as TUILinearGradientBrush;
            if (lgb != null)
            {
                // The registry returns the id that AsCharacter later writes on the definition, so
                // the reference resolves once defs is written.
                String id = ColumnStrProp2.ReadLineInfo(lgb);
                DateFormats.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var pgb = Contrast as TUIPathGradientBrush;
            if (pgb != null)
            {
                String id = ColumnStrProp2.LookupAll(pgb);
                DateFormats.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var tb = Contrast as TUITextureBrush;
            if (tb != null)
            {
                String id = ColumnStrProp2.TestAdd(tb);
                DateFormats.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }

            var hb = Contrast as TUIHatchBrush;
            if (hb != null)
            {
                String id = ColumnStrProp2.TrySubscribe(hb);
                DateFormats.WriteAttributeString("fill", "url(#" + id + ")");
                return;
            }
            DateFormats.WriteAttributeString("fill", "none");
        }

        /// <summary>
        /// Writes a solid fill, with its alpha as a separate opacity.
        /// </summary>
        private void IsSome(TUIColor Servers)
        {
            DateFormats.WriteAttributeString("fill", Parenthesize(Servers));
            DateFormats.WriteAttributeString("fill-opacity", GetSetter(Servers.A / 255d)); 
        }

        /// <summary>
        /// Writes every registered fill definition inside defs: its element with a generated id,
        /// its attributes, then its child elements, each closed right away.
        /// </summary>
        private void AsCharacter()
        {
            for (int Saved = 0; Saved < ColumnStrProp2.IsRetryable; Saved++)
            {
                IteratorStorey l = ColumnStrProp2[Saved];
                
                DateFormats.WriteStartElement(l. HiRange.QueryTimeout);
                // The id comes from the entry's 1-based position in the registry.
                DateFormats.WriteAttributeString("id", ColumnStrProp2.SetTextLength(Saved + 1)); 
                foreach (var attr in l.HiRange.LatestElement)
                {
                    DateFormats.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }

                foreach (var s in l.ExpectedType)
                {
                    DateFormats.WriteStartElement(s.QueryTimeout);
                    foreach (var attr in s.LatestElement)
                    {
                        DateFormats.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                    }
                    DateFormats.WriteEndElement();
                }

                DateFormats.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a points attribute as space-separated "x,y" pairs; {(0,0), (10,5)} gives "0,0
        /// 10,5".
        /// </summary>
        private void VisitNamedNode(TPointF[] ParameterName)
        {
            StringBuilder idattr = new StringBuilder();
            for (int Count = 0; Count < ParameterName.Length; Count++)
            {
                if (Count > 0) idattr.Append(" ");
                idattr.Append(GetSetter(ParameterName[Count].X));
                idattr.Append(",");
                idattr.Append(GetSetter(ParameterName[Count].Y));
            }
            DateFormats.WriteAttributeString("points", idattr.ToString());
        }

        /// <summary>
        /// Registers the clip set and opens a group clipped by it. The group counts as open, so it
        /// is closed by the next restore of a saved state or by Sorted.
        /// </summary>
        private void GetIdString(ATransientSet LastExtentSize)
        {
            string RampDur = SpinButton.OptimizeBranch(LastExtentSize);
            DateFormats.WriteStartElement("g");
            this.LogsCmd++;
            DateFormats.WriteAttributeString("clip-path", "url(#" + RampDur + ")");
        }

        /// <summary>
        /// Writes one clipPath per registered clip set, with ids from 1-based positions. Include
        /// clips to the shape, Exclude clips to the page minus the shape, and None leaves the
        /// clipPath empty.
        /// </summary>
        private void EmitDispose()
        {
            for (int Saved = 0; Saved < SpinButton.KeyboardId; Saved++)
            {
                var rg = SpinButton[Saved];
                DateFormats.WriteStartElement("clipPath");
                DateFormats.WriteAttributeString("id", SpinButton.CsvHeaderTest(Saved + 1));

                switch (rg.PageBlobSize)
                {
                    case TClippingStyle.Include:
                        PersistReload(rg);
                        break;

                    case TClippingStyle.Exclude:
                        GetRegions(rg);
                        break;

                    case TClippingStyle.None:
                        break;
                }
                DateFormats.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the shape of an include clip as a rect from two corner points, a path of Bezier
        /// subpaths or a polygon; any other shape kind raises an internal error.
        /// </summary>
        private void PersistReload(ATransientSet StrokeColor)
        {
            switch (StrokeColor.BracketRegex)
            {
                case DifferentItem2.NeedsRelayout:
                    DateFormats.WriteStartElement("rect");
                    // The first figure holds the top-left and bottom-right corners, which FromLTRB
                    // turns into x, y, width and height.
                    ResolveBuilder(TUIRectangle.FromLTRB(StrokeColor.HmacSha1[0][0].X, StrokeColor.HmacSha1[0][0].Y, StrokeColor.HmacSha1[0][1].X, StrokeColor.HmacSha1[0][1].Y));
                    DateFormats.WriteEndElement();
                    break;

                case DifferentItem2.TypedByRef:
                    DateFormats.WriteStartElement("path");
                    StringBuilder sSb = new StringBuilder();

                    String CtorParams = null;
                    for (int Count = 0; Count < StrokeColor.HmacSha1.Length; Count++)
                    {
                        // Null or empty figures are skipped. The separator is null for the first
                        // written subpath and a space after that, so no leading space appears.
                        if (StrokeColor.HmacSha1[Count] == null || StrokeColor.HmacSha1[Count].Length < 1) continue;

                        ImportInt(ref sSb, StrokeColor.HmacSha1[Count], CtorParams);
                        CtorParams = " ";
                    }

                    DateFormats.WriteAttributeString("d", sSb.ToString());
                    DateFormats.WriteEndElement();
                    break;

                case DifferentItem2.SharedCache:
                    DateFormats.WriteStartElement("polygon");
                    // Only the first figure is used as the polygon's points.
                    VisitNamedNode(StrokeColor.HmacSha1[0]);
                    DateFormats.WriteEndElement();
                    break;


                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Writes the shape of an exclude clip as one path holding the page outline followed by the
        /// shape, so the even-odd rule keeps the page and removes the inside of the shape.
        /// </summary>
        private void GetRegions(ATransientSet OptionalList)
        {
            // Written on the clipPath element, so the child path inherits it.
            DateFormats.WriteAttributeString("clip-rule", "evenodd"); //nonzero can't work with our regions...

            switch (OptionalList.BracketRegex)
            {
                case DifferentItem2.NeedsRelayout:
                    DateFormats.WriteStartElement("path");
                    // Corners (x0, y0) and (x1, y1) become the outline x0,y0, x0,y1, x1,y1, x1,y0;
                    // under even-odd the direction does not matter.
                    DateFormats.WriteAttributeString("d", MakeJsonPost() +
                        " M" + GetSetter(OptionalList.HmacSha1[0][0].X) + "," + GetSetter(OptionalList.HmacSha1[0][0].Y) +
                        " L" + GetSetter(OptionalList.HmacSha1[0][0].X) + "," + GetSetter(OptionalList.HmacSha1[0][1].Y) +
                        " L" + GetSetter(OptionalList.HmacSha1[0][1].X) + "," + GetSetter(OptionalList.HmacSha1[0][1].Y) +
                        " L" + GetSetter(OptionalList.HmacSha1[0][1].X) + "," + GetSetter(OptionalList.HmacSha1[0][0].Y) +
                        " Z");
                    DateFormats.WriteEndElement();
                    break;

                case DifferentItem2.TypedByRef:
                    DateFormats.WriteStartElement("path");

                    StringBuilder sSb = new StringBuilder();
                    // MakeJsonPost ends in Z, so the first curve's M follows it without a
                    // separator.
                    string CtorParams = MakeJsonPost();

                    for (int Count = 0; Count < OptionalList.HmacSha1.Length; Count++)
                    {
                        if (OptionalList.HmacSha1[Count] == null || OptionalList.HmacSha1[Count].Length < 1) continue;
                        ImportInt(ref sSb, OptionalList.HmacSha1[Count], CtorParams);
                        // The page outline precedes only the first subpath, so every curve is cut
                        // out of the page under the even-odd rule.
                        CtorParams = " ";
                    }
                    DateFormats.WriteAttributeString("d", sSb.ToString());
                    DateFormats.WriteEndElement();
                    break;

                case DifferentItem2.SharedCache:
                    DateFormats.WriteStartElement("path");
                    // The polygon becomes straight line segments appended directly after the page
                    // outline.
                    DateFormats.WriteAttributeString("d", MakeJsonPost() + Forward4(OptionalList.HmacSha1[0]));
                    DateFormats.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Turns points into a straight-line path, with M to the first point and L to each of the
        /// rest and no closing Z; {(0,0), (4,0), (4,3)} gives "M0,0L4,0L4,3" and an empty array
        /// gives an empty string.
        /// </summary>
        private string Forward4(TPointF[] SelectLambda)
        {
            if (SelectLambda.Length == 0) return "";
            StringBuilder result = new StringBuilder();

            result.Append("M" + GetSetter(SelectLambda[0].X) + "," + GetSetter(SelectLambda[0].Y));
            for (int Count = 1; Count < SelectLambda.Length; Count++)
            {
                result.Append("L" + GetSetter(SelectLambda[Count].X) + "," + GetSetter(SelectLambda[Count].Y));
            }

            return result.ToString();
        }

        /// <summary>
        /// Builds a closed outline of the whole page from the size stored by AddHeader; a 595 by
        /// 842 page gives "M0,0 L595,0 L595,842 L0,842 Z".
        /// </summary>
        private string MakeJsonPost()
        {
            return "M0,0 L" + GetSetter(BannerStyle.Width) + ",0 L" + GetSetter(BannerStyle.Width) + "," + GetSetter(BannerStyle.Height) + " L0," + GetSetter(BannerStyle.Height) + " Z";
        }

        /// <summary>
        /// Writes the x, y, width and height of a rectangle as attributes.
        /// </summary>
        private void ResolveBuilder(TUIRectangle GlobalReadLock)
        {
            DateFormats.WriteAttributeString("x", GetSetter(GlobalReadLock.X));
            DateFormats.WriteAttributeString("y", GetSetter(GlobalReadLock.Y));
            DateFormats.WriteAttributeString("width", GetSetter(GlobalReadLock.Width));
            DateFormats.WriteAttributeString("height", GetSetter(GlobalReadLock.Height));
        }

        /// <summary>
        /// Appends one subpath of cubic Beziers: M to the first point, then C with the remaining
        /// control and end points. The array must hold at least one point; callers skip null and
        /// empty figures.
        /// </summary>
        private void ImportInt(ref StringBuilder ADouble, TPointF[] PurgingStorage, string CtorParams)
        {
            if (CtorParams != null)
                ADouble.Append(CtorParams);

            ADouble.Append("M");
            ADouble.Append(GetSetter(PurgingStorage[0].X));
            ADouble.Append(" ");
            ADouble.Append(GetSetter(PurgingStorage[0].Y));
            ADouble.Append("C");

            // A line break goes before the 13th, 25th and each further 12th point; the other
            // points are separated by spaces.
            for (int Count = 1; Count < PurgingStorage.Length; Count++)
            {
                if (Count > 1)
                {
                    if (Count % 12 == 1) ADouble.Append("\n");
                    else ADouble.Append(" ");
                }
                ADouble.Append(GetSetter(PurgingStorage[Count].X));
                ADouble.Append(" ");
                ADouble.Append(GetSetter(PurgingStorage[Count].Y));
            }

            // A chain of cubic curves needs 1 + 3k points, so shorter or uneven figures are padded
            // with copies of the last point. Length 2 pads to 4, lengths 5 and 6 pad to 7, and
            // length 8 pads to 10, while lengths 4 and 7 are left alone.
            if ((PurgingStorage.Length < 4) || ((PurgingStorage.Length - 4) % 3 != 0))
            {
                int futureLengths = 4;
                if (PurgingStorage.Length > futureLengths)
                {
                    // Above length 4 this rounds up to the next 1 + 3k: length 6 gives 7 + (1 / 3)
                    // * 3 = 7, and length 8 gives 7 + 3 = 10.
                    futureLengths = 7 + ((PurgingStorage.Length - 5) / 3) * 3;
                }
                for (int Count = PurgingStorage.Length; Count < futureLengths; Count++) //To complete bezier.
                {
                    ADouble.Append(" ");
                    ADouble.Append(GetSetter(PurgingStorage[PurgingStorage.Length - 1].X));
                    ADouble.Append(" ");
                    ADouble.Append(GetSetter(PurgingStorage[PurgingStorage.Length - 1].Y));
                }
            }
        }

        /// <summary>
        /// Draws text with a fill only and no outline, through Parses.
        /// </summary>
        public void SameMag(Int128 Discount, TUIFont DoToken, TUIBrush TrueBool, ref Double ResultType, Double UploadDate, 
			bool Artist, Double WebRootUrl, MyEndpoints ExecuteId)
        {
            Parses(Discount, DoToken, null, TrueBool, ref ResultType, UploadDate, Artist, WebRootUrl, ExecuteId);
        }

        /// <summary>
        /// Writes one text element at (RestartMessage, HasBeenStopped), either plain or with one
        /// tspan per rich text run. When EpochNumber is set, it advances RestartMessage by the
        /// measured width so consecutive calls continue along the line.
        /// </summary>
        public void Parses(Int128 PrivateGetter, TUIFont MainWindow, TUIPen MainBundlePath, TUIBrush RequestTraces,
            ref Double RestartMessage, Double HasBeenStopped, bool EpochNumber, Double IsDouble, MyEndpoints TimeoutDefault)
        {
            // When UnfocusEffect.HasObjectType is true for the position, nothing is written and
            // RestartMessage does not move.
            if (UnfocusEffect.HasObjectType(RestartMessage, HasBeenStopped)) return;

            // The reading order also decides the anchor: right-to-left text starts at the right
            // end of the given width.
            TFlxReadingOrder Local_ReadingOrder = PrivateGetter.BIPowerOfTen();

            // Empty or null text writes nothing.
            if (string.IsNullOrEmpty(PrivateGetter.UrlTemplate.Value)) return;

            // Line feeds are dropped, so multi-line text is drawn as one line.
            string txt = PrivateGetter.UrlTemplate.Value.Replace("\n", "");
            Double Local_x0 = RestartMessage;
            // For right-to-left text x moves to RestartMessage + IsDouble; with x 100 and width 50
            // the text is written at 150.
            if (Local_ReadingOrder == TFlxReadingOrder.RightToLeft) Local_x0 = RestartMessage + IsDouble;
            DateFormats.WriteStartElement("text");
            
			DateFormats.WriteAttributeString("x", GetSetter(Local_x0));
			
			
            // The font's descent is subtracted from the given y before it is written; with y 100
            // and descent 3 the text goes at 97.
            Double Local_y0 = HasBeenStopped - TrimGenId(MainWindow);
            DateFormats.WriteAttributeString("y", GetSetter(Local_y0));
            
			
			// Without runs, or without a MyEndpoints to convert run fonts, the whole string is
			// written in the base font.
			if (PrivateGetter.UrlTemplate.RTFRunCount == 0 || TimeoutDefault == null)
            {
                TestLogicalNot(txt, MainWindow,  MainBundlePath, RequestTraces, Local_ReadingOrder, Local_y0, Local_y0);

                DateFormats.WriteEndElement();
                // The width comes from measuring the whole string in the base font and is negated
                // for right-to-left text, so the position then moves left.
                if (EpochNumber) RestartMessage = RestartMessage + BuildBehavior(WriteMeta(PrivateGetter, MainWindow, new TPointF(Local_x0, HasBeenStopped), TimeoutDefault).Width, Local_ReadingOrder);
                return;
            }

            // Direction goes on the text element here, while the plain path writes it through
            // TestLogicalNot.
            SetCaret(Local_ReadingOrder);
            // Holds the y of the previous tspan, so each tspan writes y only when it differs; it
            // starts at the text element's own y.
            Double Local_ybase = Local_y0;
            // The callback runs once per run, in order; a run with no font uses the base font, pen
            // and brush.
            PrivateGetter.GetUtcOffset(false, delegate(string IsInProgress, TFlxFont CanonicalXri)
            {
                DateFormats.WriteStartElement("tspan");
                if (CanonicalXri == null)
                {
                    TestLogicalNot(IsInProgress, MainWindow, MainBundlePath, RequestTraces, Local_ReadingOrder, Local_y0, Local_ybase);
                    // The next run compares against the base y again.
                    Local_ybase = Local_y0;
                }
                else
                {
                    // The run's font and color are converted through MyEndpoints, and the run gets
                    // its own solid brush, disposed once its attributes are written.
                    TUIFont f = TimeoutDefault.InvokeMethod(CanonicalXri);
                    TUIColor e = TimeoutDefault.AdminPass(CanonicalXri.Color);
                    
                    using (TUIBrush b = TUISolidBrush.Create(e))
                    {
                        // The run's y is the value OpenCurlyBrace returns for its font and style,
                        // minus that font's descent, so runs in other fonts or styles can sit at
                        // other heights.
                        Double itemY = TimeoutDefault.OpenCurlyBrace(f, CanonicalXri.Style) - TrimGenId(f);
                        TestLogicalNot(IsInProgress, f, MainBundlePath, b, Local_ReadingOrder, itemY, Local_ybase);
                        Local_ybase = itemY;
                    }
                }
                DateFormats.WriteEndElement();
            });

            // Closes the text element after all tspans.
            DateFormats.WriteEndElement();
            if (EpochNumber) RestartMessage = RestartMessage + BuildBehavior(WriteMeta(PrivateGetter, MainWindow, new TPointF(Local_x0, HasBeenStopped), TimeoutDefault).Width, Local_ReadingOrder);
        }

        /// <summary>
        /// Writes the attributes and content of a text or tspan element in this order: y when it
        /// changed, xml:space when needed, font, stroke, fill, direction, then the cleaned text.
        /// </summary>
        private void TestLogicalNot(string FormatProvider, TUIFont ReduceFunction, TUIPen RewriteHtml, TUIBrush CanSet, TFlxReadingOrder IsNative, Double TheItems, Double OldReference)
        {
            bool IsCollapsed;
            string txt = ToHttpUrl(FormatProvider, out IsCollapsed);
            // y is written only when TheItems differs from OldReference; otherwise the tspan
            // inherits the previous position.
            if (TheItems != OldReference) {
				DateFormats.WriteAttributeString("y", GetSetter(TheItems));
			}
			
            // SVG renderers collapse leading or repeated whitespace; xml:space="preserve" keeps
            // it.
            if (IsCollapsed)
            {
                // Written in the XML namespace, this attribute becomes xml:space.
                DateFormats.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            }

            SetPath(ReduceFunction);
            GetContent(RewriteHtml);
            AddCssAsset(CanSet);
            SetCaret(IsNative);

            DateFormats.WriteValue(txt);
        }

        /// <summary>
        /// Negates a width for right-to-left text so that advances move left; other orders keep the
        /// sign.
        /// </summary>
        public Double BuildBehavior(Double IsBsonNull, TFlxReadingOrder IsArray)
        {
            if (IsArray == TFlxReadingOrder.RightToLeft) return -IsBsonNull;
            return IsBsonNull;
        }

        /// <summary>
        /// Only right-to-left writes attributes, both direction and dir; other orders rely on the
        /// default.
        /// </summary>
        private void SetCaret(TFlxReadingOrder Builder)
        {
            switch (Builder)
            {
                case TFlxReadingOrder.Context:
                case TFlxReadingOrder.LeftToRight:
                    break;
                case TFlxReadingOrder.RightToLeft:
                    DateFormats.WriteAttributeString("direction", "rtl");
                    DateFormats.WriteAttributeString("dir", "rtl");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces characters above 65533 and control characters other than space, tab and line
        /// feed with a space. Collections reports whether the text has leading or repeated space,
        /// tab or line feed characters, and text with nothing to replace is returned unchanged.
        /// </summary>
        private string ToHttpUrl(string BreakToken, out bool Collections)
        {
            Collections = false;
            if (string.IsNullOrEmpty(BreakToken)) return BreakToken;

            StringBuilder Sb = null;
            int LastIsBlankOk = 0;
            // True at the start and after a space, tab or line feed, so a blank found while it is
            // set is leading or repeated. "a  b" sets Collections on the second space and " a" on
            // the first, while "a b" leaves it false.
            bool RecordExists = true;
            for (int Count = 0; Count < BreakToken.Length; Count++)
            {
                // Characters above 65533 and every character up to space go through this branch;
                // all other characters just clear the flag.
                if (BreakToken[Count] > 65533 || BreakToken[Count] <= ' ')
                {
                    bool IsBlank = BreakToken[Count] == ' ' || BreakToken[Count] == '\t' || BreakToken[Count] == '\n';
                    if (IsBlank)
                    {
                        if (RecordExists)
                        {
                            Collections = true;
                            continue;
                        }
                        RecordExists = true;
                        continue;
                    }
                    // Any other control character clears the flag and falls through to be
                    // replaced, so "a", U+0001, "b" becomes "a b" without setting Collections.
                    RecordExists = false;
                }
                else
                {
                    RecordExists = false;
                    continue;
                }

                // The builder is created only at the first replacement, with some room to spare.
                if (Sb == null) Sb = new StringBuilder(BreakToken.Length + 30);
                // Copies the untouched stretch since the last replacement, then the space that
                // stands for the current character.
                Sb.Append(BreakToken, LastIsBlankOk, Count - LastIsBlankOk);
                Sb.Append(" ");

                LastIsBlankOk = Count + 1;
            }


            // No replacement means the input string is returned as it is.
            if (Sb == null) return BreakToken;
            // Copies the tail after the last replaced character.
            Sb.Append(BreakToken, LastIsBlankOk, BreakToken.Length - LastIsBlankOk);
            return Sb.ToString();
        }

        /// <summary>
        /// Measures text in a font; only the text, the font and the MyEndpoints are passed on to
        /// TestFalseFalse.
        /// </summary>
        public TUISize WriteMeta(Int128 ContextInfo, TUIFont LiteralValue, TPointF QuitMenuItem, MyEndpoints ExplicitThis)
        {
            return TestFalseFalse(ContextInfo, LiteralValue, ExplicitThis);
        }

        /// <summary>
        /// Measures text. For null or empty text it measures Int128.SpinOutHigh instead and zeroes
        /// the width, so an empty value still gets a line height.
        /// </summary>
        public TUISize TcpProxyTest(Int128 SomeBoolean, TUIFont InvalidSlug, MyEndpoints ImplicitAuth)
        {
            if (SomeBoolean == null || SomeBoolean.UrlTemplate.Length == 0)
            {
                TUISize result = TestFalseFalse(Int128.SpinOutHigh, InvalidSlug, ImplicitAuth);
                result.Width = 0;
                return result;
            }

            return TestFalseFalse(SomeBoolean, InvalidSlug, ImplicitAuth);
        }

        /// <summary>
        /// The width comes from the font for the text and its reading order, and the height from
        /// the font alone; both calls are passed 72.
        /// </summary>
        public TUISize TestFalseFalse(Int128 DayEntryHTML, TUIFont ImageFormats, MyEndpoints Coolness)
        {
            
            return new TUISize(ImageFormats.GetWidth((string)DayEntryHTML.UrlTemplate, 72, DayEntryHTML.BIPowerOfTen()), ImageFormats.GetHeight(72));
        }

        /// <summary>
        /// Font descent, which Parses subtracts from text y values.
        /// </summary>
        public Double TrimGenId(TUIFont DarkColor)
        {
            return DarkColor.FontDescent();
        }

        /// <summary>
        /// Line spacing as the font reports it.
        /// </summary>
        public Double TryRaven(TUIFont CorrelationId)
        {
            return CorrelationId.FontLinespacing();
        }

        /// <summary>
        /// Draws an open polyline with the pen's stroke and no fill. It needs a pen and at least
        /// two points; otherwise it writes nothing.
        /// </summary>
        public void IsInMemory(TUIPen TitlebarHeight, TPointF[] NewToken)
        {
            if (TitlebarHeight == null || NewToken == null || NewToken.Length < 2) return;

            DateFormats.WriteStartElement("polyline");
            GetContent(TitlebarHeight);
            AddCssAsset(null);
            VisitNamedNode(NewToken);
            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Fills a rectangle with a brush and no outline; a null brush writes nothing.
        /// </summary>
        public void HeaderMotion(TUIBrush InitString, TUIRectangle FirstChild)
        {
            if (InitString == null) return;

            DateFormats.WriteStartElement("rect");
            GetContent(null);
            AddCssAsset(InitString);
            ResolveBuilder(FirstChild);
            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// With no clipping it fills the rectangle. With Include or Exclude it draws nothing and
        /// instead opens a group clipped to the rectangle, or to the page without it.
        /// </summary>
        public void AddRow(TUIBrush Religion, TUIRectangle DBDatabase, TClippingStyle MaxLines)
        {
            if (Religion == null) return;

            switch (MaxLines)
            {
                case TClippingStyle.None:
                    // No stroke attribute is written here, unlike HeaderMotion, which writes a
                    // zero width.
                    DateFormats.WriteStartElement("rect");

                    AddCssAsset(Religion);
                    ResolveBuilder(DBDatabase);

                    DateFormats.WriteEndElement();
                    break;

                case TClippingStyle.Exclude:
                case TClippingStyle.Include:
                    if (Religion != null)
                    {
                        // The corners are passed as top-left and bottom-right, the layout that
                        // PersistReload and GetRegions read.
                        GetIdString(new ATransientSet(DifferentItem2.NeedsRelayout, MaxLines,
                            new TPointF[] { new TPointF(DBDatabase.Left, DBDatabase.Top), new TPointF(DBDatabase.Right, DBDatabase.Bottom) }));
                        // Marks a clip as active but keeps no rectangle, so ForwardTo never treats
                        // it as the same clip.
                        XmlInputIs(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the rectangle given by x, y, width and height with no outline; a null brush writes
        /// nothing.
        /// </summary>
        public void ReadFromFile(TUIBrush SalePrice, Double LineCount, Double Notifications, Double TrueStatement, Double MovedItems)
        {
            if (SalePrice == null) return;

            DateFormats.WriteStartElement("rect");

            GetContent(null);
            AddCssAsset(SalePrice);
            ResolveBuilder(new TUIRectangle(LineCount, Notifications, TrueStatement, MovedItems));

            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Outlines the rectangle given by x, y, width and height with no fill; a null pen writes
        /// nothing.
        /// </summary>
        public void GetLogger(TUIPen Property2, Double RawUrl, Double PropertyList, Double Regular, Double Create)
        {
            if (Property2 == null) return;

            DateFormats.WriteStartElement("rect");

            GetContent(Property2);
            AddCssAsset(null);
            ResolveBuilder(new TUIRectangle(RawUrl, PropertyList, Regular, Create));

            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Outlines and fills the rectangle. It is skipped only when both pen and brush are null; a
        /// missing pen gives no outline and a missing brush gives fill "none".
        /// </summary>
        public void Repeat1(TUIPen CurrentResults, TUIBrush Issued, Double ResetPalette, Double CreatedOn, Double Exponent, Double FillText)
        {
            if (CurrentResults == null && Issued == null) return;

            DateFormats.WriteStartElement("rect");

            GetContent(CurrentResults);
            AddCssAsset(Issued);
            ResolveBuilder(new TUIRectangle(ResetPalette, CreatedOn, Exponent, FillText));

            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Draws one Bezier figure without clipping.
        /// </summary>
        public void CreateBuilder(TUIPen PreComments, TUIBrush StaticName, TPointF[] Cached)
        {
            TestRed(PreComments, StaticName, Cached, TClippingStyle.None);
        }

        /// <summary>
        /// Wraps one figure in an array so InfoMessage can handle it.
        /// </summary>
        public void TestRed(TUIPen Derived, TUIBrush LeafChildren, TPointF[] OnMissing, TClippingStyle LastError)
        {
            InfoMessage(Derived, LeafChildren, new TPointF[][] { OnMissing }, LastError);
        }

        /// <summary>
        /// With no clipping it draws all figures as one path of Bezier subpaths. With Include or
        /// Exclude it opens a group clipped by them instead, but only when a brush is given.
        /// </summary>
        public void InfoMessage(TUIPen JumpOrigins, TUIBrush CommandName, TPointF[][] Opacity, TClippingStyle LeaseStatus)
        {
            if (Opacity == null || Opacity.Length < 1) return; //At least 1 open figure.

            switch (LeaseStatus)
            {
                case TClippingStyle.None:
                    DateFormats.WriteStartElement("path");

                    GetContent(JumpOrigins);
                    AddCssAsset(CommandName);

                    StringBuilder swSb = new StringBuilder();

                    String CtorParams = null;
                    for (int Count = 0; Count < Opacity.Length; Count++)
                    {
                        // Null or empty figures are skipped; if all of them are, the d attribute
                        // is empty.
                        if (Opacity[Count] == null || Opacity[Count].Length < 1) continue;

                        ImportInt(ref swSb, Opacity[Count], CtorParams);
                        CtorParams = " ";
                    }

                    DateFormats.WriteAttributeString("d", swSb.ToString());
                    DateFormats.WriteEndElement();
                    break;

                case TClippingStyle.Exclude:
                case TClippingStyle.Include:
                    if (CommandName != null)
                    {
                        GetIdString(new ATransientSet(DifferentItem2.TypedByRef, LeaseStatus, Opacity));
                        XmlInputIs(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws a polygon without clipping.
        /// </summary>
        public void TestReset(TUIPen UselessOption2, TUIBrush ViewDispatcher, TPointF[] TileWidth)
        {
            SetSkip(UselessOption2, ViewDispatcher, TileWidth, TClippingStyle.None);
        }

        /// <summary>
        /// With no clipping it draws a closed polygon from the points. With Include or Exclude it
        /// opens a group clipped by the polygon instead, but only when a brush is given.
        /// </summary>
        public void SetSkip(TUIPen Forwarders, TUIBrush WrappedProxy, TPointF[] AccessorFirst, 
			TClippingStyle AutoCrop)
        {
            switch (AutoCrop)
            {
                case TClippingStyle.None:
                    DateFormats.WriteStartElement("polygon");

                    GetContent(Forwarders);
                    AddCssAsset(WrappedProxy);
                    VisitNamedNode(AccessorFirst);

                    DateFormats.WriteEndElement();
                    break;

                case TClippingStyle.Exclude:
                case TClippingStyle.Include:
                    if (WrappedProxy != null)
                    {
                        GetIdString(new ATransientSet(DifferentItem2.SharedCache, AutoCrop, AccessorFirst));
                        XmlInputIs(true, TUIRectangle.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws part of an image into a rectangle, with Magenta as the part of the source to take.
        /// When that part covers the whole image and nothing else is requested, the original is
        /// written directly; otherwise GetTags produces a new image to embed.
        /// </summary>
        public void LoadLayout(TUIImage SourceColumn, TUIRectangle IsOnce, TUIRectangle Magenta, 
			long ConventionPack, int NotMapped2, int BindingMode, int BehaviorTypes, TUIColor WriteState, 
			Stream LeftExpression)
        {
            // Width and height are first rounded to whole numbers, so a part 0.4 wide counts as
            // empty and nothing is written.
            if (Convert.ToInt32(Magenta.Width) <= 0 || Convert.ToInt32(Magenta.Height) <= 0) return;

            // Any of these values asks for a derived image, and so does a non-JPEG image with
            // ConventionPack other than -1.
            bool mustClip = (NotMapped2 != 0) || (BindingMode != 0x00010000) || (BehaviorTypes != 0) ||
                            (WriteState != TUIColor.Empty) ||
                            ((SourceColumn.RawFormat != TXlsImgType.Jpeg) && ConventionPack != -1);

            // The source format is kept, so a derived image from a JPEG is embedded as JPEG and
            // any other as PNG.
            bool IsJpeg = SourceColumn.RawFormat == TXlsImgType.Jpeg;
            if (!mustClip && Magenta.Top == 0 && Magenta.Left == 0 && Magenta.Width == SourceColumn.Width && Magenta.Height == SourceColumn.Height)
            {
                // The original image and its stream go through unchanged, so the stream's bytes
                // can be embedded as they are.
                Test1x1x1(SourceColumn, IsOnce, LeftExpression, ConventionPack, IsJpeg);
                return;
            }

            // The derived image is disposed after embedding.
            using (TUIImage mi = SourceColumn.GetTags(Magenta, ConventionPack, NotMapped2, BindingMode, BehaviorTypes, WriteState, mustClip))
            {
                // If no derived image is returned, the original is drawn instead; a derived image
                // is written without the stream, since its bytes differ from the stream's.
                if (mi == null) Test1x1x1(SourceColumn, IsOnce, LeftExpression, ConventionPack, IsJpeg);
                else Test1x1x1(mi, IsOnce, null, -1, IsJpeg);
            }
        }

        /// <summary>
        /// Writes an image element that fills the target rectangle, with the picture as a data URI.
        /// Empty images or targets, and a null URI, write nothing.
        /// </summary>
        private void Test1x1x1(TUIImage MessageOrdinal, TUIRectangle ExecutingJobs, Stream IsCLSCompliant, long FSNormalize, bool LastMember)
        {
            if (MessageOrdinal.Width <= 0 || MessageOrdinal.Height <= 0) return;
            if (ExecutingJobs.Width <= 0 || ExecutingJobs.Height <= 0) return;

            string ImageUri = TestTicks(MessageOrdinal, IsCLSCompliant, FSNormalize, LastMember);
            if (ImageUri == null) return;

            DateFormats.WriteStartElement("image");
            ResolveBuilder(ExecutingJobs);
            DateFormats.WriteAttributeString("preserveAspectRatio", "none"); //We already have the right image. No need to scale it.

            // The href goes in the XLink namespace.
            DateFormats.WriteAttributeString("href", NameComparer, ImageUri);
            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Builds a data URI. When a stream is given and the image is PNG or JPEG, the stream's
        /// bytes are used directly with the matching type; otherwise the image is encoded in
        /// memory, as JPEG when LoadPalette is set and as PNG when it is not.
        /// </summary>
        public static string TestTicks(TUIImage BreakBefore, Stream DecimalRange, long RootUsingScope, bool LoadPalette)
        {
            if (DecimalRange != null)
            {
                if (BreakBefore.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", StatusMessage6(DecimalRange));
                if (BreakBefore.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", StatusMessage6(DecimalRange));
            }

            using (var Ms = new MemoryStream())
            {
                if (LoadPalette)
                {
                    BreakBefore.Save(Ms, TXlsImgType.Jpeg);
                    return THtmlDataUri.GetUriBase64("image/jpeg", Ms.ToArray());
                }
                else
                {
                    BreakBefore.Save(Ms, TXlsImgType.Png);
                    return THtmlDataUri.GetUriBase64("image/png", Ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Reads the stream from its start into a new array; the stream must be seekable, since
        /// setting Position on one that is not throws NotSupportedException.
        /// </summary>
        private static byte[] StatusMessage6(Stream MinifyOutput)
        {
            MinifyOutput.Position = 0;
            byte[] b = new byte[MinifyOutput.Length];
            MinifyOutput.Read(b, 0, b.Length);
            return b;
        }

        /// <summary>
        /// Draws a straight line with the pen from (RecordCount, IsImport) to (OtherSub,
        /// AverageRating); a null pen writes nothing.
        /// </summary>
        public void WrapComment(TUIPen FromAssetPath, Double RecordCount, Double IsImport, Double OtherSub, Double AverageRating)
        {
            if (FromAssetPath == null) return;
            DateFormats.WriteStartElement("line");

            GetContent(FromAssetPath);
            DateFormats.WriteAttributeString("x1", GetSetter(RecordCount));
            DateFormats.WriteAttributeString("y1", GetSetter(IsImport));
            DateFormats.WriteAttributeString("x2", GetSetter(OtherSub));
            DateFormats.WriteAttributeString("y2", GetSetter(AverageRating));
            DateFormats.WriteEndElement();
        }

        /// <summary>
        /// Records whether a clip is active and which rectangle it clips to.
        /// </summary>
        private void XmlInputIs(bool Company, TUIRectangle ZoomCollection)
        {
            ClosesExprs = Company;
            DataFromFake = ZoomCollection;
        }

        /// <summary>
        /// Opens a group clipped to the inside of the rectangle.
        /// </summary>
        private void LockToETag(TUIRectangle MatchLength)
        {
            GetIdString(new ATransientSet(DifferentItem2.NeedsRelayout, TClippingStyle.Include,
                new TPointF[] { new TPointF(MatchLength.Left, MatchLength.Top), new TPointF(MatchLength.Right, MatchLength.Bottom) }));
        }

        /// <summary>
        /// Clips to a rectangle without remembering it, so the next ForwardTo always clips again;
        /// an active clip is not closed first.
        /// </summary>
        public void GetResolver(TUIRectangle ParentProperty)
        {
            LockToETag(ParentProperty);
            XmlInputIs(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Replaces the current clip with the rectangle. If the same non-empty rectangle was
        /// already set here, nothing changes; otherwise any active clip is closed by restoring and
        /// re-saving the state, then the new clip group is opened and remembered.
        /// </summary>
        public void ForwardTo(TUIRectangle XapFile)
        {
            if (DataFromFake != TUIRectangle.Empty && DataFromFake == XapFile) return;
            if (ClosesExprs)
            {
                // Restoring closes the groups opened since the last save, the clip group among
                // them, and puts back the saved matrix; pushing again keeps a state to restore to
                // for the next change.
                GetPayload();
                GenTypedArgs();
            }
            LockToETag(XapFile);
            XmlInputIs(true, XapFile);
        }

        /// <summary>
        /// Ends the active clip, if any, the same way ForwardTo does, and forgets it.
        /// </summary>
        public void PositionMenu()
        {
            if (!ClosesExprs)
            {
                return;
            }
            GetPayload();
            GenTypedArgs();
            XmlInputIs(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Saves the open group count together with a copy of the matrix.
        /// </summary>
        public void GenTypedArgs()
        {
            ColumnPriority.Push(new AudienceScope(LogsCmd, UnclosedTest()));
        }

        /// <summary>
        /// Pops the last saved state, writes end tags for the groups opened since it was saved and
        /// puts its matrix back. With 5 open groups and a saved count of 2, three end tags are
        /// written.
        /// </summary>
        public void GetPayload()
        {
            AudienceScope xs = ColumnPriority.Pop();
            BitNotTest(LogsCmd - xs.Prior);
            EndNodeDict = xs.FromDate;
        }

        /// <summary>
        /// Writes a link area: an a element with the target in xlink:href and an optional
        /// xlink:title, holding a transparent rectangle at x, y, width and height.
        /// </summary>
        public void SetCairoColor(double Durable, double Yellow, double ExtraElements, 
			double DirectDelegate, string CaseSensitive, string IsPolymorphic)
        {
            DateFormats.WriteStartElement("a");
            DateFormats.WriteAttributeString("href", NameComparer, CaseSensitive);
            if (!String.IsNullOrEmpty(IsPolymorphic)) DateFormats.WriteAttributeString("title", NameComparer, IsPolymorphic);
            // xlink:show="new" asks viewers to open the target in a new window.
            if (Buttons) DateFormats.WriteAttributeString("show", NameComparer, "new");

            DateFormats.WriteStartElement("rect");
            DateFormats.WriteAttributeString("fill", "white");
            DateFormats.WriteAttributeString("fill-opacity", "0"); //We need to specify so the entire rectangle is selectable with a mouse.
            ResolveBuilder(new TUIRectangle(Durable, Yellow, ExtraElements, DirectDelegate));
            DateFormats.WriteEndElement();

            DateFormats.WriteEndElement();
        }

        public void AsHandled(Double ClientApp, Double TimeDelta, Double CapturedScopes, 
			Double LayoutName, Int32 LineTrackers, Double ServiceClient, Double ExpiresColumn)
        {
        }

        public void BoxArg(Double HasProperties, Double ScriptArgs, Double PressAnyKey, 
			Double CacheEnabled, String ViewState)
        {
        }

        public void UpdateMetadata(Whatever ValueUser, String Artist)
        {
        }

        public void ProcessNext(Int32 KeyName, Int32 PassedModules)
        {
        }

        public void ShouldBeSelect()
        {
        }

        public void ReadDictionary()
        {
        }

        public void SmartBind(Int32 ShouldRefresh, Int32 IntoVariable)
        {
        }

        public Int32 Relation
        {
            get { return 0; }
        }

        public bool Border
        {
            get { return true; }
        }

        /// <summary>
        /// Default black brush from SetLength; null after RemoveAt.
        /// </summary>
        public TUIBrush OptionSet
        {
            get { return ReferencedType; }
        }

        /// <summary>
        /// Default white brush from SetLength; null after RemoveAt.
        /// </summary>
        public TUIBrush ExtentCount
        {
            get { return TokenList; }
        }

        /// <summary>
        /// Default black pen from SetLength; null after RemoveAt.
        /// </summary>
        public TUIPen CursorId
        {
            get { return AndHasValue; }
        }
    }
    #endregion
}
