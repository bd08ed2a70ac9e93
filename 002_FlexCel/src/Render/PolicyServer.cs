/*
 * Renders drawing calls as SVG markup through an XmlWriter and keeps a 2D affine matrix that
 * copies every transform it writes. FindAllValues opens the svg root. ExactInference closes it
 * after it closes any groups still open and writes a defs block with the clip paths and brush
 * definitions gathered while drawing, so shapes can refer to them by url(#id) before they are
 * defined. Rotations, scalings and clips each open a g element counted in ExpiresUtc. GetParents
 * pushes that count with a copy of the matrix, and BuildEvent pops it, closing the groups opened
 * since then and restoring the matrix. DeleteFile must run before drawing, because the matrix and
 * the first saved state are only created there.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Text;

namespace FlexCel.Render
{
    /// <summary>
    /// Overrides the base drawing methods with SVG output. Each drawing call closes every element
    /// it opens, except the g groups that transforms and clips leave open, which ExpiresUtc counts.
    /// </summary>
    internal class PolicyServer : DockerOutline
    {

        #region Fields
        /// <summary>
        /// Writer that receives all output; every method writes straight into it in call order.
        /// </summary>
        private readonly System.Xml.XmlWriter TadaFace;
        /// <summary>
        /// Rectangle of the clip last opened by TestCtor. It is Empty when the current clip came
        /// from another call or was ended; TestCtor compares against it to skip reopening an
        /// identical clip.
        /// </summary>
        private TUIRectangle SlotAttribute = TUIRectangle.Empty;

        /// <summary>
        /// Page size given to FindAllValues; FillRegion builds the page outline for exclude clips
        /// from it.
        /// </summary>
        private TUISize CygwinPath;
        /// <summary>
        /// True while a clip group opened by ForeachLine, TestCtor, MakeSafe, TestElement or
        /// GetCommit is open; TestCtor and RunTask restore the saved state only when it is set.
        /// </summary>
        private bool LoginName1;
        /// <summary>
        /// Number of g elements opened by transforms or clips and not yet closed; Compensate lowers
        /// it as it closes them.
        /// </summary>
        private int ExpiresUtc;
        /// <summary>
        /// Clip registry: ImportRegex adds clips and gets their ids, and CloseSocket later writes
        /// them as clipPath elements.
        /// </summary>
        private readonly BsonChunkPool JoinType;
        /// <summary>
        /// Brush registry: MvxWrap adds gradient, texture and hatch brushes, and EmbedFonts later
        /// writes their definitions.
        /// </summary>
        private readonly ClassWithEnum ResultBar;
        /// <summary>
        /// When true, Finish marks each hyperlink with xlink:show="new".
        /// </summary>
        private readonly bool AzureAccess;
        /// <summary>
        /// Six-value affine matrix in SVG matrix(a,b,c,d,e,f) order: the updates below treat a,b as
        /// the x axis, c,d as the y axis and e,f as the offset.
        /// </summary>
        private double[] TrimLock;
        /// <summary>
        /// Saved states, each an open-group count with a matrix copy, pushed by GetParents and
        /// popped by BuildEvent.
        /// </summary>
        private readonly Stack<AttrSlotSym> IsPost = new Stack<AttrSlotSym>();
        /// <summary>
        /// XLink namespace; attributes written with it get the xlink prefix declared on the svg
        /// root.
        /// </summary>
        internal const string Commits = "http://www.w3.org/1999/xlink";
        private const string VolatileInt = "http://www.w3.org/2000/svg";
        #endregion

        /// <summary>
        /// Stores the writer and link flag and hands the same Indexes string to both registries;
        /// the matrix stays null until DeleteFile runs.
        /// </summary>
        internal PolicyServer(System.Xml.XmlWriter FixedToken, string Indexes, bool IsExecuting)
        {
            TadaFace = FixedToken;

            JoinType = new BsonChunkPool(Indexes);
            ResultBar = new ClassWithEnum(Indexes);
            AzureAccess = IsExecuting;
        }

        /// <summary>
        /// Resets state before a new drawing and saves the initial state, which the first TestCtor
        /// or RunTask restore will pop.
        /// </summary>
        public override void DeleteFile()
        {
            base.DeleteFile();
            // No groups are open at the start, so later counts are measured from zero.
            ExpiresUtc = 0;

            // Identity matrix, so ResolveAsType maps points to themselves until a transform is
            // applied.
            TrimLock = new double[] { 1, 0, 0, 1, 0, 0 };

            // Pushes the base state with zero groups and identity matrix; BuildEvent relies on an
            // entry being there.
            GetParents();
        }

        /// <summary>
        /// Starts the svg root element, which stays open until ExactInference, and writes its
        /// attributes and optional title and desc.
        /// </summary>
        public void FindAllValues(string SkipReason, string CacheEnabled, TUISize SmallInteger, IEnumerable<TSVGAttribute> CustomerÆøå)
        {

            // Kept for FillRegion, so exclude clips need this call to have run first.
            CygwinPath = SmallInteger;
            TadaFace.WriteStartElement("svg", VolatileInt);
            // Declares the xlink prefix on the root so href, title and show attributes written
            // later with Commits use it.
            TadaFace.WriteAttributeString("xmlns", "xlink", null, Commits);
            if (!HasAttribute(CustomerÆøå, "version")) TadaFace.WriteAttributeString("version", "1.1");
            // Defaults are skipped when the caller supplies the same attribute without a
            // namespace. A 200 by 100 size gives viewBox "0 0 200 100", width "200pt" and height
            // "100pt", so one user unit is one point.
            if (!HasAttribute(CustomerÆøå, "viewBox")) TadaFace.WriteAttributeString("viewBox", "0 0 " + ToEventInfo(SmallInteger.Width) + " " + ToEventInfo(SmallInteger.Height));
            if (!HasAttribute(CustomerÆøå, "width")) TadaFace.WriteAttributeString("width", ToEventInfo(SmallInteger.Width) + "pt");
            if (!HasAttribute(CustomerÆøå, "height")) TadaFace.WriteAttributeString("height", ToEventInfo(SmallInteger.Height) + "pt");


            if (CustomerÆøå != null)
            {
                // Caller attributes come after the defaults; the HasAttribute checks keep an
                // unqualified attribute from being written twice.
                foreach (TSVGAttribute attr in CustomerÆøå)
                {
                    TadaFace.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
            }

            // title and desc come after every attribute, since XmlWriter cannot add attributes to
            // the root once child content has started.
            if (!String.IsNullOrEmpty(SkipReason))
            {
                TadaFace.WriteElementString("title", SkipReason);
            }

            if (!String.IsNullOrEmpty(CacheEnabled))
            {
                TadaFace.WriteElementString("desc", CacheEnabled);
            }
        }

        /// <summary>
        /// Case-sensitive name match that counts only attributes with a null or empty namespace; a
        /// null list counts as no attributes.
        /// </summary>
        private static bool HasAttribute(IEnumerable<TSVGAttribute> attributes, string name)
        {
            if (attributes == null) return false;
            foreach (TSVGAttribute att in attributes)
            {
                if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
            }
            return false;
        }

        public void ExactInference()
        {
            // Closes leftover transform and clip groups first, so defs becomes a direct child of
            // svg and not of a group.
            Compensate(ExpiresUtc);


            // A defs element is written only when at least one clip or brush definition was
            // registered.
            if (JoinType.ChildRules > 0 || ResultBar.SessionMode > 0)
            {
                TadaFace.WriteStartElement("defs");

                // Clip paths first, then brush definitions; both registries keep every entry made
                // during drawing.
                CloseSocket();
                EmbedFonts();

                TadaFace.WriteEndElement();
            }

            TadaFace.WriteEndElement(); //Close svg
        }


        /// <summary>
        /// Closes GrandChildInt elements and lowers the open-group count by the same amount. Zero
        /// does nothing, and the caller must not pass more than are open, or XmlWriter would close
        /// enclosing elements such as svg.
        /// </summary>
        private void Compensate(int GrandChildInt)
        {
            for (int i = 0; i < GrandChildInt; i++)
            {
                TadaFace.WriteEndElement(); //g or clip
            }
            ExpiresUtc -= GrandChildInt;
        }

        /// <summary>
        /// Exposes the rectangle of the clip opened by TestCtor, or Empty.
        /// </summary>
        public override TUIRectangle ValuePlusTwo => SlotAttribute;

        /// <summary>
        /// Applies a translation in local coordinates, so the offset moves along the current axes.
        /// For example, with matrix [2,0,0,2,0,0] a move of (3,4) gives e=6 and f=8.
        /// </summary>
        private void AddLocal(double ErrorsCount, double GotDefault)
        {
            TrimLock[4] += ErrorsCount * TrimLock[0] + GotDefault * TrimLock[2];
            TrimLock[5] += ErrorsCount * TrimLock[1] + GotDefault * TrimLock[3];
        }

        /// <summary>
        /// Post-multiplies a rotation given its cosine and sine, updating the x-axis pair and the
        /// y-axis pair together for each row. The temporary holds the new value because TrimLock[i]
        /// is still needed on the next line. With identity, cos 0 and sin -1, the matrix becomes
        /// [0,-1,1,0,0,0].
        /// </summary>
        private void AddAutoMapper(double TestLogger, double IsDefaultPort)
        {
            for (int i = 0; i < 2; i++)
            {

                double ExtraFocalFactNum = TrimLock[i] * TestLogger + TrimLock[2 + i] * IsDefaultPort;
                TrimLock[2 + i] = -TrimLock[i] * IsDefaultPort + TrimLock[2 + i] * TestLogger;
                TrimLock[i] = ExtraFocalFactNum;
            }
        }




        /// <summary>
        /// Emits a rotation about (BaseDate, UserSetupUrl) as translate, rotate, translate-back,
        /// and mirrors the same three steps on the tracked matrix so that ResolveAsType keeps
        /// matching what SVG will draw. The angle is negated in the SVG text and in the tracked
        /// matrix.
        /// </summary>
        public override void OnStateChanged(double BaseDate, double UserSetupUrl, double Company)
        {
            TadaFace.WriteStartElement("g");
            // The group stays open until Compensate closes it through BuildEvent or
            // ExactInference, so the rotation covers all drawing that follows.
            ExpiresUtc++;

            TadaFace.WriteAttributeString("transform",
            "translate(" + ToEventInfo(BaseDate) + "," + ToEventInfo(UserSetupUrl) + ") " +
            "rotate(" + ToEventInfo(-Company) + ") " +
            "translate(" + ToEventInfo(-BaseDate) + "," + ToEventInfo(-UserSetupUrl) + ")");

            // Degrees to radians. For example, 90 degrees gives cos 0 and sin -1.
            double Rads = -Company * Math.PI / 180;
            double x = Math.Cos(Rads);
            double y = Math.Sin(Rads);

            // Same order as the transform text: translate to the pivot, rotate, translate back, so
            // the pivot point maps onto itself.
            AddLocal(BaseDate, UserSetupUrl);
            AddAutoMapper(x, y);
            AddLocal(-BaseDate, -UserSetupUrl);
        }

        /// <summary>
        /// Scales by (TypeCount, CacheDecorator) about the point (DatabaseReset, Ellipsis) and
        /// updates the tracked matrix in the same three steps. From identity with pivot (10,10) and
        /// scale 2, the matrix ends as [2,0,0,2,-10,-10], and (10,10) still maps to (10,10).
        /// </summary>
        public override void Capitalize(double DatabaseReset, double Ellipsis, double TypeCount, double CacheDecorator)
        {

            TadaFace.WriteStartElement("g");
            ExpiresUtc++;

            TadaFace.WriteAttributeString("transform",
                "translate(" + ToEventInfo(DatabaseReset) + "," + ToEventInfo(Ellipsis) + ") " +
                "scale(" + ToEventInfo(TypeCount) + "," + ToEventInfo(CacheDecorator) + ") " +
                "translate(" + ToEventInfo(-DatabaseReset) + "," + ToEventInfo(-Ellipsis) + ")");

            AddLocal(DatabaseReset, Ellipsis);
            LoadComments(TypeCount, CacheDecorator);
            AddLocal(-DatabaseReset, -Ellipsis);
        }

        /// <summary>
        /// Scales about the origin in a new open group; the tracked matrix gets the same scaling.
        /// </summary>
        public override void HasClaims(double SpaRoom14, double RegexValidator)
        {
            TadaFace.WriteStartElement("g");
            ExpiresUtc++;

            TadaFace.WriteAttributeString("transform",
                "scale(" + ToEventInfo(SpaRoom14) + "," + ToEventInfo(RegexValidator) + ")");

            LoadComments(SpaRoom14, RegexValidator);
        }

        /// <summary>
        /// Scales the x-axis pair by Endpoints and the y-axis pair by Dialect and leaves the offset
        /// as it is.
        /// </summary>
        private void LoadComments(double Endpoints, double Dialect)
        {

            TrimLock[0] *= Endpoints;
            TrimLock[1] *= Endpoints;
            TrimLock[2] *= Dialect;
            TrimLock[3] *= Dialect;
        }


        /// <summary>
        /// Maps a point through the tracked matrix by passing it to the base DoSend, so callers see
        /// where SVG will draw it.
        /// </summary>
        public override TPointF ResolveAsType([EventSpec] TPointF ParentItem)
        {
            return base.DoSend(ParentItem, TrimLock);
        }

        /// <summary>
        /// Returns a copy, because AddLocal and the other updates change TrimLock in place and
        /// would otherwise also change a saved state.
        /// </summary>
        public override double[] GetStatus()
        {
            return (double[])TrimLock.Clone();
        }

        /// <summary>
        /// Formats a number with up to four decimals and the invariant culture, so the decimal mark
        /// is always "." as SVG needs. For example, 1.23456 gives "1.2346" and 3.0 gives "3".
        /// </summary>
        public static string ToEventInfo(double ExceptionType)
        {
            return ExceptionType.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string IsSameDate(TUIColor IsAddOn)
        {
            return THtmlColors.GetColor(IsAddOn);
        }

        /// <summary>
        /// Joins the dash lengths from TypeDefTable.IsOnSurface with spaces; a null result gives an
        /// empty string, which makes CreateConstant leave out stroke-dasharray.
        /// </summary>
        private string ReadImage(TUIDashStyle AuthType, double DBProvider, TLineCap NumberOne)
        {
            double[] a = TypeDefTable.IsOnSurface(AuthType, DBProvider, NumberOne, true);
            if (a == null) return string.Empty;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < a.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(ToEventInfo(a[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the stroke attributes for a pen on the element that is open.
        /// </summary>
        private void CreateConstant(TUIPen OriginalXri)
        {
            // With no pen, stroke-width 0 keeps fill-only shapes from getting an outline.
            if (OriginalXri == null)
            {
                TadaFace.WriteAttributeString("stroke-width", "0");
                return;
            }

            TadaFace.WriteAttributeString("stroke", IsSameDate(OriginalXri.Color));
            // Turns alpha 0 to 255 into an opacity from 0 to 1; for example, alpha 128 gives
            // "0.502".
            TadaFace.WriteAttributeString("stroke-opacity", ToEventInfo(OriginalXri.Color.A / 255.0));
            // Widths under 0.12, including zero, are raised to 0.12, so a thin pen still draws a
            // visible line.
            TadaFace.WriteAttributeString("stroke-width", ToEventInfo(Math.Max(0.12, OriginalXri.Width)));

            string PenPattern = ReadImage(OriginalXri.DashStyle, OriginalXri.Width, OriginalXri.LineCap);
            if (!String.IsNullOrEmpty(PenPattern))
            {
                TadaFace.WriteAttributeString("stroke-dasharray", PenPattern);
            }

            // Flat matches the SVG default butt, so the attribute is written only for other caps;
            // the Miter check below does the same for the default miter join.
            if (OriginalXri.LineCap != TLineCap.Flat)
            {
                TadaFace.WriteAttributeString("stroke-linecap", MapProperty(OriginalXri.LineCap));
            }

            if (OriginalXri.LineJoin != TLineJoin.Miter)
            {
                TadaFace.WriteAttributeString("stroke-linejoin", CastNegation(OriginalXri.LineJoin));
            }

            // The miter limit only matters for miter joins, and negative limits are not written.
            if (OriginalXri.LineJoin == TLineJoin.Miter)

            {
                if (OriginalXri.MiterLimit >= 0)
                {
                    TadaFace.WriteAttributeString("stroke-miterlimit", ToEventInfo(OriginalXri.MiterLimit));
                }
            }
        }

        /// <summary>
        /// Maps a line cap to its SVG name; values not listed fall back to butt.
        /// </summary>
        private string MapProperty(TLineCap JustAInt32)
        {
            switch (JustAInt32)
            {
                case TLineCap.Flat:
                default:
                    return "butt";
                case TLineCap.Round:
                    return "round";
                case TLineCap.Square:
                    return "square";
            }
        }

        /// <summary>
        /// Maps a line join to its SVG name; values not listed fall back to miter.
        /// </summary>
        private string CastNegation(TLineJoin Updated)
        {
            switch (Updated)
            {
                case TLineJoin.Miter:
                default:
                    return "miter";
                case TLineJoin.Bevel:
                    return "bevel";
                case TLineJoin.Round:
                    return "round";
            }
        }

        /// <summary>
        /// Writes font and text-decoration attributes. The size in points is written as px, which
        /// SVG takes as user units, and the root viewBox makes one user unit one point.
        /// </summary>
        private void TestEnum(TUIFont IsInteger, TUITextDecoration InternalName)
        {

            TadaFace.WriteAttributeString("font-family", IsInteger.Name);
            if (IsInteger.Italic) { TadaFace.WriteAttributeString("font-style", "italic"); }
            if (IsInteger.Bold) { TadaFace.WriteAttributeString("font-weight", "bold"); }
            TadaFace.WriteAttributeString("font-size", ToEventInfo(IsInteger.SizeInPoints) + "px");

            string underline = "";
            // Double underline becomes a single "underline", since SVG text-decoration has one
            // underline keyword.
            switch (InternalName.Underline)
            {
                case TUIUnderline.Single:
                    underline = "underline";
                    break;
                case TUIUnderline.Double:
                    underline = "underline";
                    break;
            }

            // Any strikeout other than None adds "line-through"; with an underline the value
            // becomes "underline line-through".
            switch (InternalName.Strikeout)
            {
                case TUIStrikeout.None:
                    break;
                default:
                    if (underline != "") underline += " ";
                    underline += ("line-through");
                    break;
            }

            if (underline != "") TadaFace.WriteAttributeString("text-decoration", underline);
        }

        /// <summary>
        /// Writes the fill for a brush. A solid brush gives a color and opacity. Gradient, texture
        /// and hatch brushes are registered in ResultBar and referenced by url(#id). A null or
        /// unknown brush gives fill="none".
        /// </summary>
        private void MvxWrap(TUIBrush PageLocation)
        {

            if (PageLocation is TUISolidBrush tz)
            {
                OnEventAsync(tz.Color);
                return;
            }

            if (PageLocation is TUILinearGradientBrush tm)
            {
                // The id points to a definition that EmbedFonts writes later inside defs at the
                // end of the document.
                string FinalName = ResultBar.ForAccessToken(tm);
                TadaFace.WriteAttributeString("fill", "url(#" + FinalName + ")");
                return;
            }

            if (PageLocation is TUIPathGradientBrush tn)
            {
                string IsSession = ResultBar.MakeLookupKey(tn);
                TadaFace.WriteAttributeString("fill", "url(#" + IsSession + ")");
                return;
            }

            if (PageLocation is TUITextureBrush to)
            {
                string ObjectData = ResultBar.JobDeleted(to);
                TadaFace.WriteAttributeString("fill", "url(#" + ObjectData + ")");
                return;
            }

            if (PageLocation is TUIHatchBrush tp)
            {
                string ClaimPath = ResultBar.Calculate(tp);
                TadaFace.WriteAttributeString("fill", "url(#" + ClaimPath + ")");
                return;
            }

            TadaFace.WriteAttributeString("fill", "none");
        }

        /// <summary>
        /// Writes a solid fill color and its opacity, worked out from alpha as in CreateConstant.
        /// </summary>
        private void OnEventAsync(TUIColor FindBy)
        {
            TadaFace.WriteAttributeString("fill", IsSameDate(FindBy));
            TadaFace.WriteAttributeString("fill-opacity", ToEventInfo(FindBy.A / 255.0));
        }

        /// <summary>
        /// Writes each registered brush as an element named by its own definition, with ids
        /// numbered from 1. Its attributes come first and then one child element per Verify entry,
        /// each with its own attributes.
        /// </summary>
        private void EmbedFonts()
        {
            for (int i = 0; i < ResultBar.SessionMode; i++)
            {
                Expando bl = ResultBar[i];

                TadaFace.WriteStartElement(bl.NewEnd.LambdaStart);
                TadaFace.WriteAttributeString("id", ResultBar.TestInit(i + 1));

                foreach (ViewInput ast in bl.NewEnd.HasErrors)
                {
                    TadaFace.WriteAttributeString(ast.IsCacheFile(), ast.StringTest1(), ast.ReadEmail());
                }

                foreach (TableQuery mem in bl.Verify)
                {
                    TadaFace.WriteStartElement(mem.LambdaStart);
                    foreach (ViewInput ast in mem.HasErrors)
                    {
                        TadaFace.WriteAttributeString(ast.IsCacheFile(), ast.StringTest1(), ast.ReadEmail());
                    }

                    TadaFace.WriteEndElement();
                }

                TadaFace.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes a points attribute as space-separated "x,y" pairs. For example, (0,0) and
        /// (10,5.5) give "0,0 10,5.5", and an empty array gives an empty value.
        /// </summary>
        private void ToBufferPool(TPointF[] FilePattern)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < FilePattern.Length; i++)
            {
                if (i > 0) sb.Append(" ");
                sb.Append(ToEventInfo(FilePattern[i].X));
                sb.Append(",");
                sb.Append(ToEventInfo(FilePattern[i].Y));
            }

            TadaFace.WriteAttributeString("points", sb.ToString());
        }
        /// <summary>
        /// Registers the clip, then opens a g that references it. The group is counted and stays
        /// open, so everything drawn until it is closed is clipped.
        /// </summary>
        private void ImportRegex(TextType ReleaseDate)
        {
            string intToken = JoinType.ReadReference(ReleaseDate);
            TadaFace.WriteStartElement("g");
            ExpiresUtc++;
            TadaFace.WriteAttributeString("clip-path", "url(#" + intToken + ")");
        }

        /// <summary>
        /// Writes one clipPath per registered clip, with ids numbered from 1. An include clip draws
        /// its shape, an exclude clip draws the page minus the shape, and a None clip leaves the
        /// clipPath empty.
        /// </summary>
        private void CloseSocket()
        {
            for (int i = 0; i < JoinType.ChildRules; i++)
            {
                TextType svgClip = JoinType[i];

                TadaFace.WriteStartElement("clipPath");
                TadaFace.WriteAttributeString("id", JoinType.AddInterface(i + 1));

                switch (svgClip.SessionKey)
                {
                    case TClippingStyle.Include:
                        Test1747Case2(svgClip);
                        break;

                    case TClippingStyle.Exclude:
                        RunGateCount(svgClip);
                        break;
                    case TClippingStyle.None:
                        break;
                }
                TadaFace.WriteEndElement();
            }
        }

        /// <summary>
        /// Include clip: the shape itself is the visible area.
        /// </summary>
        private void Test1747Case2(TextType ResourceFiles)
        {
            switch (ResourceFiles.PriorityClass)
            {
                // The rectangle's two corners are CurrentLine[0][0] (left, top) and
                // CurrentLine[0][1] (right, bottom).
                case Variable.PRIME1:
                    TadaFace.WriteStartElement("rect");
                    Quoted(TUIRectangle.FromLTRB(ResourceFiles.CurrentLine[0][0].X, ResourceFiles.CurrentLine[0][0].Y,
                        ResourceFiles.CurrentLine[0][1].X, ResourceFiles.CurrentLine[0][1].Y));
                    TadaFace.WriteEndElement();
                    break;

                case Variable.Pdbver2:
                    TadaFace.WriteStartElement("path");

                    StringBuilder sb = new StringBuilder();
                    string sPrefix = null;
                    // Null or empty subpaths are skipped; the prefix is null for the first one, so
                    // the path data does not start with a space.
                    for (int i = 0; i < ResourceFiles.CurrentLine.Length; i++)
                    {
                        if (ResourceFiles.CurrentLine[i] != null && ResourceFiles.CurrentLine[i].Length >= 1)
                        {
                            GetLanguage(ref sb, ResourceFiles.CurrentLine[i], sPrefix);
                            sPrefix = " ";
                        }
                    }
                    TadaFace.WriteAttributeString("d", sb.ToString());
                    TadaFace.WriteEndElement();
                    break;

                case Variable.ReadyForStage:
                    TadaFace.WriteStartElement("polygon");
                    ToBufferPool(ResourceFiles.CurrentLine[0]);
                    TadaFace.WriteEndElement();
                    break;

                // Any other shape kind is reported as an internal error.
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Exclude clip: the page outline and the shape go in one path under the even-odd rule, so
        /// the visible area is the page with the shape cut out.
        /// </summary>
        private void RunGateCount(TextType ContentMd5)
        {
            // Written before the child starts, so it lands on the clipPath element and applies to
            // the path inside.
            TadaFace.WriteAttributeString("clip-rule", "evenodd");
            switch (ContentMd5.PriorityClass)
            {
                // The rectangle is traced as its own closed subpath after the page outline.
                case Variable.PRIME1:
                    TadaFace.WriteStartElement("path");
                    TadaFace.WriteAttributeString("d",
                        FillRegion() + " M" +
                        ToEventInfo(ContentMd5.CurrentLine[0][0].X) + "," + ToEventInfo(ContentMd5.CurrentLine[0][0].Y) + " L" +
                        ToEventInfo(ContentMd5.CurrentLine[0][0].X) + "," + ToEventInfo(ContentMd5.CurrentLine[0][1].Y) + " L" +
                        ToEventInfo(ContentMd5.CurrentLine[0][1].X) + "," + ToEventInfo(ContentMd5.CurrentLine[0][1].Y) + " L" +
                        ToEventInfo(ContentMd5.CurrentLine[0][1].X) + "," + ToEventInfo(ContentMd5.CurrentLine[0][0].Y) + " Z");
                    TadaFace.WriteEndElement();
                    break;

                case Variable.Pdbver2:
                    TadaFace.WriteStartElement("path");
                    StringBuilder sb = new StringBuilder();
                    // The page outline precedes only the first subpath, so every curve is cut out
                    // of the page under the even-odd rule.
                    string sPrefix = FillRegion();
                    for (int i = 0; i < ContentMd5.CurrentLine.Length; i++)
                    {
                        if (ContentMd5.CurrentLine[i] != null && ContentMd5.CurrentLine[i].Length >= 1)
                        {
                            GetLanguage(ref sb, ContentMd5.CurrentLine[i], sPrefix);
                            sPrefix = " ";
                        }
                    }
                    TadaFace.WriteAttributeString("d", sb.ToString());
                    TadaFace.WriteEndElement();
                    break;

                // An empty point list leaves only the page outline, so the whole page stays
                // visible.
                case Variable.ReadyForStage:
                    TadaFace.WriteStartElement("path");
                    TadaFace.WriteAttributeString("d", FillRegion() + ClearTypeMap(ContentMd5.CurrentLine[0]));
                    TadaFace.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Builds "M" for the first point and "L" for each later one, for example "M0,0L10,0L10,5";
        /// an empty array gives "".
        /// </summary>
        private string ClearTypeMap(TPointF[] BirthMonth)
        {
            if (BirthMonth.Length == 0) return "";
            StringBuilder sb = new StringBuilder();
            sb.Append("M" + ToEventInfo(BirthMonth[0].X) + "," + ToEventInfo(BirthMonth[0].Y));
            for (int i = 1; i < BirthMonth.Length; i++)
            {
                sb.Append("L" + ToEventInfo(BirthMonth[i].X) + "," + ToEventInfo(BirthMonth[i].Y));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Closed path around the whole page; for a 200 by 100 page it is "M0,0 L200,0 L200,100
        /// L0,100 Z".
        /// </summary>
        private string FillRegion()
        {
            return "M0,0 L" + ToEventInfo(CygwinPath.Width) + ",0 L" + ToEventInfo(CygwinPath.Width) + "," + ToEventInfo(CygwinPath.Height) +
                " L0," + ToEventInfo(CygwinPath.Height) + " Z";
        }

        /// <summary>
        /// Writes the position and size of a rectangle onto the element that is open.
        /// </summary>
        private void Quoted(TUIRectangle Entries)
        {
            TadaFace.WriteAttributeString("x", ToEventInfo(Entries.X));
            TadaFace.WriteAttributeString("y", ToEventInfo(Entries.Y));
            TadaFace.WriteAttributeString("width", ToEventInfo(Entries.Width));
            TadaFace.WriteAttributeString("height", ToEventInfo(Entries.Height));
        }

        /// <summary>
        /// Appends one subpath: a moveto to the first point and then the other points as cubic
        /// Bezier control points after a single "C".
        /// </summary>
        private void GetLanguage(ref StringBuilder IsInt32, TPointF[] ContextInfo, string HeaderView)
        {
            if (HeaderView != null) IsInt32.Append(HeaderView);
            IsInt32.Append("M");
            IsInt32.Append(ToEventInfo(ContextInfo[0].X));
            IsInt32.Append(" ");
            IsInt32.Append(ToEventInfo(ContextInfo[0].Y));
            IsInt32.Append("C");
            for (int i = 1; i < ContextInfo.Length; i++)
            {
                if (i > 1)
                {
                    // For i greater than 1, every twelfth point (i = 13, 25, ...) starts a new
                    // line and the rest are separated by spaces, which keeps long path data in
                    // short lines.
                    if ((i % 12) == 1)
                        IsInt32.Append("\n");
                    else
                        IsInt32.Append(" ");

                }
                IsInt32.Append(ToEventInfo(ContextInfo[i].X));
                IsInt32.Append(" ");
                IsInt32.Append(ToEventInfo(ContextInfo[i].Y));
            }

            //close the path repeating last point.
            if (ContextInfo.Length < 4 || (ContextInfo.Length - 4) % 3 != 0)
            {
                // A cubic curve needs three points per segment after the start, so the last point
                // is repeated until the count is 4, 7, 10 and so on. For example, 2 points get 2
                // copies, 5 points get 2 copies to reach 7, and 8 points get 2 copies to reach 10.
                int MinPoints = 4;
                if (ContextInfo.Length > MinPoints) MinPoints = 7 + ((ContextInfo.Length - 5) / 3) * 3;
                for (int i = ContextInfo.Length; i < MinPoints; i++)
                {
                    IsInt32.Append(" ");
                    IsInt32.Append(ToEventInfo(ContextInfo[ContextInfo.Length - 1].X));
                    IsInt32.Append(" ");
                    IsInt32.Append(ToEventInfo(ContextInfo[ContextInfo.Length - 1].Y));
                }
            }
        }

        /// <summary>
        /// Draws text with no outline pen by passing null to GetBinder.
        /// </summary>
        public override void HeaderExpose(UnassignSeat RatingCount, TUIFont SecretColumn, TUITextDecoration MapPath, TUIBrush Stylesheet, ref double OsVersion, double Lifetime, bool Optimisation, double WriteWindow, MethodSpec ListItemValue)
        {
            GetBinder(RatingCount, SecretColumn, MapPath, null, Stylesheet, ref OsVersion, Lifetime, Optimisation, WriteWindow, ListItemValue);
        }

        /// <summary>
        /// Writes a text element at (EventId, PreviousNodes). Plain text goes straight into the
        /// element, rich text becomes one tspan per run, and when IpAddress is set EventId is moved
        /// past the text.
        /// </summary>
        public override void GetBinder(UnassignSeat PingWindow, TUIFont RefNum, TUITextDecoration InvalidEmail, TUIPen RootUsingScope, TUIBrush LowerCase, ref double EventId, double PreviousNodes, bool IpAddress, double ReplayFrom, MethodSpec FooBar)
        {

            // When CaretLayer.CancelStart returns true, nothing is written and EventId is not
            // moved.
            if (CaretLayer.CancelStart(EventId, PreviousNodes)) return;
            var Local_ReadMode_FlowDirection = PingWindow.TransSt();

            if (String.IsNullOrEmpty(PingWindow.PTable.Value)) return;
            // Newlines are removed, so the text is drawn as one line.
            string TreeNodes = PingWindow.PTable.Value.Replace("\n", "");

            double x = EventId;
            // The rtl direction written later makes SVG begin the text at x and run leftward, so
            // right-to-left text starts ReplayFrom further along.
            if (Local_ReadMode_FlowDirection == TFlxReadingOrder.RightToLeft) x += ReplayFrom;

            TadaFace.WriteStartElement("text");
            TadaFace.WriteAttributeString("x", ToEventInfo(x));
            // SVG y is the baseline, so the font descent is subtracted; for example, 100 with
            // descent 3 gives 97.
            double Local_y0 = PreviousNodes - HandleChanged(RefNum);
            TadaFace.WriteAttributeString("y", ToEventInfo(Local_y0));

            // Text without rich runs, or without a run source, goes out as a single text node with
            // the base font.
            if (PingWindow.PTable.RTFRunCount == 0 || FooBar == null)
            {
                UIHasLoaded(TreeNodes, RefNum, InvalidEmail, RootUsingScope, LowerCase, Local_ReadMode_FlowDirection, Local_y0, Local_y0);
                TadaFace.WriteEndElement();

                if (IpAddress)
                {
                    // The advance is the measured width, made negative for right-to-left text by
                    // AddTerminal.
                    EventId += AddTerminal(GetSlice(PingWindow, RefNum, new TPointF(x, PreviousNodes), FooBar).Width, Local_ReadMode_FlowDirection);
                }
                return;
            }

            // Direction is set on the text element here because the tspans carry the runs.
            TestSize(Local_ReadMode_FlowDirection);
            // y of the previous tspan, so a tspan writes y only when its baseline differs.
            double Local_ybase = Local_y0;
            Action<string, TFlxFont> sg = new Action<string, TFlxFont>((String TreeNodes, TFlxFont CanDragDrop) =>
            {
                TadaFace.WriteStartElement("tspan");

                // A run with no font of its own uses the base font, and its y goes back to
                // Local_y0 if the previous run had moved it.
                if (CanDragDrop == null)
                {
                    UIHasLoaded(TreeNodes, RefNum, InvalidEmail, RootUsingScope, LowerCase, Local_ReadMode_FlowDirection, Local_y0, Local_ybase);
                    Local_ybase = Local_y0;
                }
                else
                {
                    TUIFont csNewFont = FooBar.Pushref(CanDragDrop);
                    TUITextDecoration csNewDecoration = FooBar.TheFiles(CanDragDrop);
                    using TUIBrush csNewBrush = TUISolidBrush.Create(FooBar.LastFlushed(CanDragDrop.Color));
                    // The run's baseline comes from LineText for its font and style, less that
                    // font's descent.
                    double Local_y1 = FooBar.LineText(csNewFont, CanDragDrop.Style) - HandleChanged(csNewFont);
                    UIHasLoaded(TreeNodes, csNewFont, csNewDecoration, RootUsingScope, csNewBrush, Local_ReadMode_FlowDirection, Local_y1, Local_ybase);
                    Local_ybase = Local_y1;
                }
                TadaFace.WriteEndElement();
            });

            // sg goes to GenerateDocker; each call writes one tspan inside the text element that
            // is still open.
            PingWindow.GenerateDocker(false, sg);
            TadaFace.WriteEndElement();
            if (IpAddress) EventId += AddTerminal(GetSlice(PingWindow, RefNum, new TPointF(x, PreviousNodes), FooBar).Width, Local_ReadMode_FlowDirection);
        }

        /// <summary>
        /// Writes the attributes and then the text of the text or tspan element that is open. Every
        /// attribute must come before WriteValue, since XmlWriter cannot add attributes after
        /// content.
        /// </summary>
        private void UIHasLoaded(String Inherited, TUIFont NameFullPath, TUITextDecoration JustADouble, TUIPen PocoProperty, TUIBrush BagType, TFlxReadingOrder AssertMessage, double ServiceBus, double NumParams)
        {
            bool readOnly;
            string ReadingMode = ReadChars(Inherited, out readOnly);

            // An absolute y on a tspan also moves the text after it, so y is written whenever the
            // baseline differs from the previous one, including when it goes back to base.
            if (ServiceBus != NumParams)
            {
                TadaFace.WriteAttributeString("y", ToEventInfo(ServiceBus));
            }

            // Leading or repeated spaces would be collapsed by the default XML space handling, so
            // xml:space="preserve" keeps them.
            if (readOnly) TadaFace.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

            TestEnum(NameFullPath, JustADouble);
            CreateConstant(PocoProperty);
            MvxWrap(BagType);
            TestSize(AssertMessage);
            TadaFace.WriteValue(ReadingMode);
        }

        /// <summary>
        /// Returns the advance signed by reading order: negative for right-to-left and unchanged
        /// otherwise.
        /// </summary>
        public override double AddTerminal(double FindCoffeeShop, TFlxReadingOrder RunningSince)
        {
            if (RunningSince == TFlxReadingOrder.RightToLeft) return -FindCoffeeShop;
            return FindCoffeeShop;
        }

        /// <summary>
        /// Context and LeftToRight write nothing; right-to-left writes both SVG direction and dir.
        /// </summary>
        private void TestSize(TFlxReadingOrder AvatarUrl)
        {
            switch (AvatarUrl)
            {
                case TFlxReadingOrder.Context:
                case TFlxReadingOrder.LeftToRight:
                    return;

                case TFlxReadingOrder.RightToLeft:
                    TadaFace.WriteAttributeString("direction", "rtl");
                    TadaFace.WriteAttributeString("dir", "rtl");
                    break;
            }
        }

        private string ReadChars(string TypeName, out bool ReadingMode)
        {
            ReadingMode = false;
            if (String.IsNullOrEmpty(TypeName)) return TypeName;
            StringBuilder sb = null;
            int j = 0;
            bool ContainsAllSpaces = true;
            for (int i = 0; i < TypeName.Length; i++)
            {
                if (TypeName[i] <= 65533 && TypeName[i] > ' ')
                {
                    ContainsAllSpaces = false;
                    continue;
                }

                if (TypeName[i] == ' ' || TypeName[i] == '\t' || TypeName[i] == '\n')
                {
                    // ContainsAllSpaces is true at the start and after whitespace, so reaching
                    // here means leading or repeated whitespace.
                    if (ContainsAllSpaces)
                    {
                        ReadingMode = true;
                    }
                    else
                    {
                        ContainsAllSpaces = true;
                    }
                    continue;
                }

                ContainsAllSpaces = false;

                // The builder is only made once a character has to be replaced; text without one
                // is returned as the same string.
                if (sb == null)
                {
                    sb = new StringBuilder(TypeName.Length + 30);
                }
                // Copies the unchanged stretch since the last replacement and puts a space in
                // place of the character at i.
                sb.Append(TypeName, j, i - j);
                sb.Append(" ");

                j = i + 1;
            }
            if (sb == null) return TypeName;
            sb.Append(TypeName, j, TypeName.Length - j);
            return sb.ToString();
        }

        /// <summary>
        /// Size depends only on the text, font and run source; the position is not used.
        /// </summary>
        public override TUISize GetSlice(UnassignSeat IsLast, TUIFont Ruleset, TPointF MovementType, MethodSpec BlobName)
        {
            return GetNode(IsLast, Ruleset, BlobName);
        }

        /// <summary>
        /// Null or empty text gets the line height from measuring UnassignSeat.CbFrame, with width
        /// set to 0.
        /// </summary>
        public override TUISize CheckColor(UnassignSeat Geolocation, TUIFont SpecialChars, MethodSpec ExtraParam)
        {
            if (Geolocation == null || Geolocation.PTable.Length == 0)
            {
                TUISize titItemSize = GetNode(UnassignSeat.CbFrame, SpecialChars, ExtraParam);
                titItemSize.Width = 0;
                return titItemSize;
            }

            return GetNode(Geolocation, SpecialChars, ExtraParam);
        }

        /// <summary>
        /// Width comes from the font's measure of the text in its reading order, and height from
        /// the font alone, both at 72.
        /// </summary>
        public override TUISize GetNode(UnassignSeat NextInChain, TUIFont LocalInstance, MethodSpec ColonToken)
        {
            return new TUISize(LocalInstance.GetWidth(NextInChain.PTable, 72, NextInChain.TransSt()), LocalInstance.GetHeight(72));
        }

        public override double HandleChanged(TUIFont TokenGenerator)
        {
            return TokenGenerator.FontDescent();
        }

        public override double RunEmbedded(TUIFont Supplier)
        {
            return Supplier.FontLinespacing();
        }

        public override void IsBaseOf(TUIPen Topics, TPointF[] INCREASING)
        {
            // A polyline needs a pen and at least two points, or nothing is written.
            if (Topics == null || INCREASING == null || INCREASING.Length < 2) return;

            TadaFace.WriteStartElement("polyline");

            CreateConstant(Topics);
            // fill="none" stops SVG from filling the polyline with its default black.
            MvxWrap(null);
            ToBufferPool(INCREASING);

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Filled rectangle with stroke-width 0 and no outline; a null brush draws nothing.
        /// </summary>
        public override void MakeJoinText(TUIBrush LogOutput, [EventSpec] TUIRectangle ViewModelType)
        {
            if (LogOutput == null) return;
            TadaFace.WriteStartElement("rect");

            CreateConstant(null);
            MvxWrap(LogOutput);
            Quoted(ViewModelType);

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// With no clipping style this fills the rectangle. Otherwise nothing is painted: the
        /// rectangle becomes an include or exclude clip that stays open for the drawing after it.
        /// </summary>
        public override void MakeSafe(TUIBrush Exterior, [EventSpec]TUIRectangle BearerToken, TClippingStyle TheImage)
        {
            if (Exterior == null) return;
            if (TheImage == TClippingStyle.None)
            {
                TadaFace.WriteStartElement("rect");

                MvxWrap(Exterior);
                Quoted(BearerToken);

                TadaFace.WriteEndElement();
                return;
            }

            ImportRegex(new TextType(Variable.PRIME1, TheImage, new TPointF[] { new TPointF(BearerToken.Left, BearerToken.Top), new TPointF(BearerToken.Right, BearerToken.Bottom) }));
            GetMember(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Like MakeJoinText, but with the rectangle given as four numbers.
        /// </summary>
        public override void GetSearchUrl(TUIBrush UserBinPath, [EventSpec]double Responses, [EventSpec]double ShowNext, [EventSpec]double IsPointer, [EventSpec]double AllowEmpty)
        {
            if (UserBinPath == null) return;
            TadaFace.WriteStartElement("rect");

            CreateConstant(null);
            MvxWrap(UserBinPath);
            Quoted(new TUIRectangle(Responses, ShowNext, IsPointer, AllowEmpty));

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Outline-only rectangle; fill="none" stops the default black fill.
        /// </summary>
        public override void OnDrop(TUIPen InMemory, [EventSpec]double AppDomainID, [EventSpec]double RequiresAmount, [EventSpec]double CompensateId, [EventSpec]double ResizePalette)
        {

            if (InMemory == null) return;
            TadaFace.WriteStartElement("rect");

            CreateConstant(InMemory);
            MvxWrap(null);
            Quoted(new TUIRectangle(AppDomainID, RequiresAmount, CompensateId, ResizePalette));

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Rectangle with an outline, a fill or both; nothing is written when both are null.
        /// </summary>
        public override void ObjectEquals(TUIPen ShowTabs, TUIBrush LastStatus, [EventSpec]double OpCounters, [EventSpec]double MessageCount, [EventSpec]double PropertyMaps, [EventSpec]double ResultType)
        {
            if (ShowTabs == null && LastStatus == null) return;
            TadaFace.WriteStartElement("rect");

            CreateConstant(ShowTabs);
            MvxWrap(LastStatus);
            Quoted(new TUIRectangle(OpCounters, MessageCount, PropertyMaps, ResultType));

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Draws curve subpaths as one path, or with a clipping style opens a clip shaped like
        /// them. AllocSize runs alongside ActiveText, and where an entry is true that subpath is
        /// closed with Z.
        /// </summary>
        public override void TestElement(TUIPen ExternToken, TUIBrush PrecedingQuery, TPointF[][] ActiveText, bool[] AllocSize, TClippingStyle NoMatches)
        {
            if (ActiveText == null || ActiveText.Length < 1) return;

            if (NoMatches == TClippingStyle.None)
            {
                TadaFace.WriteStartElement("path");

                CreateConstant(ExternToken);
                MvxWrap(PrecedingQuery);
                StringBuilder sb = new StringBuilder();
                string sPrefix = null;
                for (int i = 0; i < ActiveText.Length; i++)
                {
                    if (ActiveText[i] != null && ActiveText[i].Length >= 1)
                    {
                        GetLanguage(ref sb, ActiveText[i], sPrefix);
                        sPrefix = " ";
                        if (AllocSize[i]) sb.Append(" Z");
                    }
                }
                string d = sb.ToString();
                TadaFace.WriteAttributeString("d", d);

                TadaFace.WriteEndElement();
                return;
            }

            // In clip mode a clip is opened only when a brush is given.
            if (PrecedingQuery != null)
            {
                ImportRegex(new TextType(Variable.Pdbver2, NoMatches, ActiveText));
                GetMember(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Draws a polygon, or with a clipping style and a brush opens a clip shaped like it; a
        /// null pen gives no outline through CreateConstant.
        /// </summary>
        public override void GetCommit(TUIPen OpenImpl, TUIBrush InnerStream, TPointF[] WriteCallCount, TClippingStyle EndKey)
        {
            if (EndKey == TClippingStyle.None)
            {
                TadaFace.WriteStartElement("polygon");

                CreateConstant(OpenImpl);
                MvxWrap(InnerStream);
                ToBufferPool(WriteCallCount);

                TadaFace.WriteEndElement();
                return;
            }

            if (InnerStream != null)
            {
                ImportRegex(new TextType(Variable.ReadyForStage, EndKey, WriteCallCount));
                GetMember(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Draws the CurrentHealth part of an image into PersistIfNull. When the source area rounds
        /// to zero width or height, nothing is drawn.
        /// </summary>
        public override void SetWithBuffer(TUIImage SeatInfoId, [EventSpec]TUIRectangle PersistIfNull, [EventSpec]TUIRectangle CurrentHealth, long AccessorAdd, int BtmRightPoint, int MetricsLevel, int NumberOfYields, TUIColor Restarted, Stream Translation)
        {
            if (Convert.ToInt32(CurrentHealth.Width) <= 0 || Convert.ToInt32(CurrentHealth.Height) <= 0) return;

            // The image must be rebuilt if any of the values after the area differ from 0, 65536,
            // 0 and Empty, or if it is not JPEG and AccessorAdd is not -1.
            bool fullCopy = (BtmRightPoint != 0 || MetricsLevel != 65536 || NumberOfYields != 0 || Restarted != TUIColor.Empty);
            fullCopy = (fullCopy || (SeatInfoId.RawFormat != TXlsImgType.Jpeg && AccessorAdd != -1));
            // When the whole image is used without changes, the original, with its stream if there
            // is one, is embedded directly.
            if (!fullCopy && CurrentHealth.Top == 0 && CurrentHealth.Left == 0 && CurrentHealth.Width == SeatInfoId.Width && CurrentHealth.Height == SeatInfoId.Height)
            {
                SendMessage(SeatInfoId, PersistIfNull, Translation, AccessorAdd, SeatInfoId.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            using TUIImage csNew = SeatInfoId.SetDefinition(CurrentHealth, AccessorAdd, BtmRightPoint, MetricsLevel, NumberOfYields, Restarted, fullCopy);
            // When SetDefinition gives back no image, the original is embedded.
            if (csNew == null)
            {
                SendMessage(SeatInfoId, PersistIfNull, Translation, AccessorAdd, SeatInfoId.RawFormat == TXlsImgType.Jpeg);
                return;
            }

            bool savestarted = SeatInfoId.RawFormat == TXlsImgType.Jpeg;
            // The rebuilt image is sent without the stream so it is encoded again, as JPEG only
            // when the source was JPEG.
            SendMessage(csNew, PersistIfNull, null, -1, savestarted);
        }

        /// <summary>
        /// Writes an image element stretched to OffsetLayer. Images or targets of zero size, and a
        /// null URI, write nothing.
        /// </summary>
        private void SendMessage(TUIImage DbMetadata, TUIRectangle OffsetLayer, Stream HmacLength, long NewStartTime, bool TextForeground)
        {
            if (DbMetadata.Width <= 0 || DbMetadata.Height <= 0) return;
            if (OffsetLayer.Width <= 0 || OffsetLayer.Height <= 0) return;

            string strPath = ComputeStart(DbMetadata, HmacLength, NewStartTime, TextForeground);
            if (strPath == null) return;

            TadaFace.WriteStartElement("image");
            Quoted(OffsetLayer);
            // preserveAspectRatio="none" stretches the image to fill the rectangle exactly.
            TadaFace.WriteAttributeString("preserveAspectRatio", "none");
            TadaFace.WriteAttributeString("href", Commits, strPath);

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Builds a base64 data URI. Stream bytes are used as they are for PNG or JPEG sources.
        /// Otherwise the image is saved to memory as JPEG when Resource is true and as PNG when it
        /// is false.
        /// </summary>
        public static string ComputeStart(TUIImage Import, Stream Iterator, long FloatProperty, bool Resource)
        {
            if (Iterator != null)
            {
                if (Import.RawFormat == TXlsImgType.Png)
                    return THtmlDataUri.GetUriBase64("image/png", ParseAndRun(Iterator));

                if (Import.RawFormat == TXlsImgType.Jpeg)
                    return THtmlDataUri.GetUriBase64("image/jpeg", ParseAndRun(Iterator));
            }

            using MemoryStream ms = new MemoryStream();
            if (Resource)
            {
                Import.Save(ms, TXlsImgType.Jpeg);
                return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
            }

            Import.Save(ms, TXlsImgType.Png);
            return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
        }


        /// <summary>
        /// Rewinds the stream and reads Length bytes into a new array, so the stream must be
        /// seekable.
        /// </summary>
        private static byte[] ParseAndRun(Stream XapFile)
        {
            XapFile.Position = 0;
            byte[] result = new byte[XapFile.Length];
            XapFile.Read(result, 0, result.Length);
            return result;
        }

        public override void IsMaxima(TUIPen Author, [EventSpec]double WindowTitle, [EventSpec]double AppliesTo, [EventSpec]double StartOffset, [EventSpec]double StartIndex)
        {
            // A line needs a pen; no fill is written, since it would have nothing to fill.
            if (Author == null) return;
            TadaFace.WriteStartElement("line");

            CreateConstant(Author);
            TadaFace.WriteAttributeString("x1", ToEventInfo(WindowTitle));
            TadaFace.WriteAttributeString("y1", ToEventInfo(AppliesTo));
            TadaFace.WriteAttributeString("x2", ToEventInfo(StartOffset));
            TadaFace.WriteAttributeString("y2", ToEventInfo(StartIndex));

            TadaFace.WriteEndElement();
        }

        /// <summary>
        /// Records whether a clip group is active and which rectangle TestCtor opened it for.
        /// </summary>
        private void GetMember(bool StatusBarText, TUIRectangle AuthorSummary)
        {
            LoginName1 = StatusBarText;
            SlotAttribute = AuthorSummary;
        }

        /// <summary>
        /// Opens an include clip for the rectangle, given by its top-left and bottom-right corners.
        /// </summary>
        private void TestSize12(TUIRectangle AdoUtil)
        {
            ImportRegex(new TextType(Variable.PRIME1, TClippingStyle.Include, new TPointF[] { new TPointF(AdoUtil.Left, AdoUtil.Top), new TPointF(AdoUtil.Right, AdoUtil.Bottom) }));
        }

        /// <summary>
        /// Opens a rectangle clip and marks a clip active. The recorded rectangle is Empty, so a
        /// later TestCtor with the same rectangle still reopens it.
        /// </summary>
        public override void ForeachLine([EventSpec]TUIRectangle CommitCalled)
        {
            TestSize12(CommitCalled);
            GetMember(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Replaces the current clip with a rectangle clip, and returns early when it is the same
        /// non-empty rectangle TestCtor set last time.
        /// </summary>
        public override void TestCtor([EventSpec]TUIRectangle RoleName)
        {
            if (SlotAttribute != TUIRectangle.Empty && SlotAttribute == RoleName)
            {
                return;
            }

            if (LoginName1)
            {
                // BuildEvent closes the previous clip and any transforms opened after the save,
                // and GetParents saves again, so the stack keeps one entry for the next restore.
                BuildEvent();
                GetParents();
            }

            TestSize12(RoleName);
            GetMember(true, RoleName);
        }

        /// <summary>
        /// Ends an active clip: it restores the saved state, saves it again and clears the flag;
        /// with no active clip it does nothing.
        /// </summary>
        public override void RunTask()
        {
            if (!LoginName1) return;
            BuildEvent();
            GetParents();
            GetMember(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Saves the open-group count and a copy of the matrix.
        /// </summary>
        public override void GetParents()
        {
            IsPost.Push(new AttrSlotSym(ExpiresUtc, GetStatus()));
        }

        /// <summary>
        /// Pops the last saved state and closes the groups opened since it. For example, a saved
        /// count of 1 with 4 open closes 3, then puts the saved matrix back.
        /// </summary>
        public override void BuildEvent()
        {
            AttrSlotSym saved = IsPost.Pop();
            Compensate(ExpiresUtc - saved.ValueOption);
            TrimLock = saved.Alignment1;
        }

        /// <summary>
        /// Writes an invisible link area: an a element with xlink href, an optional xlink title and
        /// show="new" when AzureAccess is set.
        /// </summary>
        public override void Finish(double DisplayTime, double Combine, double ObjectIdType, double Increment, string NextActionTime, string ComboBox)
        {
            TadaFace.WriteStartElement("a");
            TadaFace.WriteAttributeString("href", Commits, NextActionTime);
            if (!String.IsNullOrEmpty(ComboBox)) TadaFace.WriteAttributeString("title", Commits, ComboBox);
            if (AzureAccess) TadaFace.WriteAttributeString("show", Commits, "new");
            TadaFace.WriteStartElement("rect");
            // A white fill with opacity 0 cannot be seen but, unlike fill="none", still counts as
            // painted, so the rectangle can take clicks.
            TadaFace.WriteAttributeString("fill", "white");
            TadaFace.WriteAttributeString("fill-opacity", "0");
            Quoted(new TUIRectangle(DisplayTime, Combine, ObjectIdType, Increment));

            TadaFace.WriteEndElement();
            TadaFace.WriteEndElement();
        }

        public override bool Localization => true;
    }
}
