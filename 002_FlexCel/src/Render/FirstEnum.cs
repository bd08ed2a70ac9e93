/*
 * Turns drawing calls into SVG markup on an XmlWriter: shapes, text, images and links become
 * elements, while gradient, texture and hatch fills and clip shapes are collected in Patterns and
 * ClipPaths and written in one defs block when the document closes. Transforms and clips are
 * expressed as nested g elements counted in OpenGroups, and a 3x2 matrix tracks the same
 * transforms so callers can map points to page coordinates. SavedStates stacks pairs of group
 * count and matrix copy, so a restore closes exactly the groups opened since the matching save.
 * The expected order is RestoreAsync, ProcessExtends, the drawing calls, ResolveAlias and then
 * Equality to dispose the default brushes. Numbers are written with up to four decimals in
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    internal class FirstEnum: SimpleProperty
    {
        
        private XmlWriter Writer;
        /// <summary>
        /// XLink namespace URI, used for the xmlns:xlink declaration and for the href, title and
        /// show attributes of images and links.
        /// </summary>
        internal const string DefaultWidth="http://www.w3.org/1999/xlink";
        private const string SvgNamespace="http://www.w3.org/2000/svg";
        
        /// <summary>
        /// Set by ProcessExtends; PageRectPath uses it to build the page outline for exclusion
        /// clips.
        /// </summary>
        private TUISize PageSize;

        /// <summary>
        /// True while a clip group opened by a clip method is open; PeekTriggers and GetBookmarks
        /// check it to know whether a restore must close that group first.
        /// </summary>
        private bool HasClip;

        /// <summary>
        /// Rectangle last set by PeekTriggers; it is Empty after shape clips, ErrorMessage4 and
        /// GetBookmarks, so PeekTriggers' same-rectangle shortcut can't fire then.
        /// </summary>
        private TUIRectangle CurrentClip=TUIRectangle.Empty;

        private TUIBrush BlackBrush;
        private TUIBrush WhiteBrush;
        private TUIPen BlackPen;

        /// <summary>
        /// Each entry holds the OpenGroups count and a copy of Transform at the time of a save;
        /// GatherComments pops one and returns to it.
        /// </summary>
        private readonly Stack<TableMapping> SavedStates=new Stack<TableMapping>();

        
        /// <summary>
        /// Number of g elements currently open, whether transform, scale or clip groups. All must
        /// end before the root closes, which ResolveAlias does.
        /// </summary>
        private int OpenGroups;
        /// <summary>
        /// Clip shapes referenced by clip groups while drawing; WriteClipPaths writes their
        /// clipPath definitions into defs when the document closes.
        /// </summary>
        private ListOfIds ClipPaths;

        /// <summary>
        /// Only stores settings; RestoreAsync must run before drawing, because it creates the
        /// matrix and pushes the base saved state.
        /// </summary>
        internal FirstEnum(XmlWriter aWriter, string idPrefix, bool linksInNewWindow)
        {
            Writer=aWriter;
            ClipPaths=new ListOfIds(idPrefix);
            Patterns=new MockRealm(idPrefix);
            LinksInNewWindow=linksInNewWindow;
        }

        /// <summary>
        /// Resets per-document state: identity matrix [1,0,0,1,0,0], zero open groups, new default
        /// brushes, and a base save that later clip resets pop and push again.
        /// </summary>
        public void RestoreAsync() {
            BlackBrush=TUISolidBrush.Create(Colors.Black);
            WhiteBrush=TUISolidBrush.Create(Colors.White);
            BlackPen =TUIPen.Create(Colors.Black);
            OpenGroups=0;
            Transform=new double[] {1,0,0,1,0,0};
            GetTriggerKeys();
        }
        /// <summary>
        /// Disposes the default brushes and nulls them, so RedirectUrl, LeaseStatus and
        /// UnsavedValue return null afterwards; a second call does nothing because of the null
        /// checks.
        /// </summary>
        public void Equality() {
            if (BlackBrush!=null) BlackBrush.Dispose();
            BlackBrush=null;
            if (WhiteBrush!=null) WhiteBrush.Dispose();
            WhiteBrush=null;
            if (BlackPen!=null) BlackPen.Dispose();
            BlackPen=null;
        }

        /// <summary>
        /// Opens the svg root, which stays open until ResolveAlias. The viewBox and the width and
        /// height in pt use the same numbers, so one user unit equals one point; size 595.3 x 841.9
        /// gives viewBox "0 0 595.3 841.9" and width "595.3pt".
        /// </summary>
        public void ProcessExtends(string title, string description, TUISize size, IEnumerable<TSVGAttribute> attributes) {
            PageSize=size;

            Writer.WriteStartElement("svg", SvgNamespace);
            Writer.WriteAttributeString("xmlns", "xlink", null, DefaultWidth);
            Writer.WriteAttributeString("version", "1.1");
            Writer.WriteAttributeString("viewBox", "0 0 "+TrySettingId(size.Width)+" "+TrySettingId(size.Height));
            Writer.WriteAttributeString("width", TrySettingId(size.Width)+"pt");
            Writer.WriteAttributeString("height", TrySettingId(size.Height)+"pt");
            // Caller attributes come after the fixed ones, so they must not repeat a name already
            // written on the root.
            if (attributes!=null) foreach(TSVGAttribute attr in attributes) {
                    Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
            // title and desc are written only when non-empty, as the first children of the root.
            if (!string.IsNullOrEmpty(title)) Writer.WriteElementString("title", title);
            if (!string.IsNullOrEmpty(description)) Writer.WriteElementString("desc", description);
        }

        /// <summary>
        /// Closes every open group first so defs lands directly under svg, after all drawing. The
        /// url(#id) references written earlier point forward to these definitions, which SVG
        /// allows. defs is skipped when no clip path or pattern was used.
        /// </summary>
        public void ResolveAlias() {
            PopTransformGroup(OpenGroups);
            if (ClipPaths.Desription>0 || Patterns.SessionState>0) {
                Writer.WriteStartElement("defs");
                WriteClipPaths();
                WritePatterns();
                Writer.WriteEndElement();
            }

            Writer.WriteEndElement();
        }

        /// <summary>
        /// Ends count elements and lowers OpenGroups to match; count must not exceed the open
        /// groups, or the root itself would be closed.
        /// </summary>
        private void PopTransformGroup(int count) {
            for(int i = 0;i<count;i++) Writer.WriteEndElement();
            OpenGroups-=count;
        }

        public TUIRectangle Values6 {
            get {return CurrentClip;}
        }
        
        /// <summary>
        /// Matrix [a,b,c,d,e,f] in SVG order, mapping (x,y) to (a*x+c*y+e, b*x+d*y+f). It mirrors
        /// the transform attributes of the open groups and is changed in place, so saves must hold
        /// copies.
        /// </summary>
        private double[] Transform;
        /// <summary>
        /// Post-multiplies by a translation, so the shift is in the current local axes: under a
        /// scale of 2, dx=5 raises e by 10.
        /// </summary>
        private void TranslateMatrix(double dx, double dy)
        {
            Transform[4]+=dx*Transform[0]+dy*Transform[2];
            Transform[5]+=dx*Transform[1]+dy*Transform[3];
        }

        /// <summary>
        /// Post-multiplies by the rotation [cos, sin, -sin, cos]. tmp keeps the old a or b because
        /// the update of c or d still needs it; pass 0 updates a and c, pass 1 updates b and d.
        /// </summary>
        private void RotateMatrix(double cos, double sin)
        {
            for(int i=0;i<2;i++)
            {
                double tmp=Transform[i]*cos+Transform[2+i]*sin;
                Transform[2+i]=-Transform[i]*sin+Transform[2+i]*cos;
                Transform[i]=tmp;
            }
        }

        /// <summary>
        /// Opens a group rotating by -angle about (x,y) and applies the same translate, rotate,
        /// translate to the matrix. Passing -sin matches the negative angle in the attribute: angle
        /// 90 about the origin turns the identity into [0,-1,1,0,0,0], sending (1,0) to (0,-1),
        /// which is upward on the y-down page.
        /// </summary>
        public void BindCommand(double x, double y, double angle) {
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("transform", "translate("+TrySettingId(x)+","+TrySettingId(y)+") rotate("+TrySettingId(-angle)+") translate("+TrySettingId(-x)+","+TrySettingId(-y)+")");
            
            double radians=angle*Math.PI/180;
            double cos=Math.Cos(radians);
            double sin=Math.Sin(radians);
            TranslateMatrix(x, y);
            RotateMatrix(cos, -sin);
            TranslateMatrix(-x, -y);
        }
        /// <summary>
        /// Opens a scale group and scales the matrix to match, a and b by scaleX and c and d by
        /// scaleY. The group stays open until a restore or ResolveAlias.
        /// </summary>
        public void TestReverse(double scaleX, double scaleY) {
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("transform", "scale("+TrySettingId(scaleX)+","+TrySettingId(scaleY)+")");
            Transform[0]*=scaleX;
            Transform[1]*=scaleX;
            Transform[2]*=scaleY;
            Transform[3]*=scaleY;
        }

        /// <summary>
        /// Maps a local point to page coordinates; with matrix [2,0,0,3,10,20], (1,1) becomes
        /// (12,23).
        /// </summary>
        public TPointF ColorCompare(TPointF point)
        {
            return GetBookmark(point, Transform);
        }

        /// <summary>
        /// Applies any matrix in Transform's layout; it must have at least six entries.
        /// </summary>
        public TPointF GetBookmark(TPointF point, double[] matrix)
        {
            return new TPointF(
                matrix[0]*point.X+
                    matrix[2]*point.Y+matrix[4], 
                matrix[1]*point.X+
                    matrix[3]*point.Y+matrix[5]);
        }

        /// <summary>
        /// Save: records the group count and a matrix copy. Each call needs a matching SoftWait,
        /// which closes whatever groups were opened in between.
        /// </summary>
        public void NameEquals() {
            GetTriggerKeys();
        }

        /// <summary>
        /// Restore to the last save; Stack.Pop throws InvalidOperationException if nothing was
        /// saved.
        /// </summary>
        public void SoftWait() {
            GatherComments();
        }

        /// <summary>
        /// Returns a copy so later in-place changes to Transform don't alter saved states or the
        /// caller's array.
        /// </summary>
        public double[] RegisterVar() {
            return (double[])Transform.Clone();
        }

        /// <summary>
        /// Up to four decimals, trailing zeros dropped and a dot separator whatever the thread
        /// culture: 1.23456 gives "1.2346" and 2.0 gives "2".
        /// </summary>
        public static string TrySettingId(double value) {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string CalculateMode(TUIColor color) 
        {
            return THtmlColors.GetColor(color);
        }

        /// <summary>
        /// Dash lengths in user units. Solid and any style not listed give an empty string, and
        /// WritePen then omits stroke-dasharray.
        /// </summary>
        private string GetDashArray(TUIDashStyle dashStyle)
        {
            switch(dashStyle)
            {
                case TUIDashStyle.Dot: return "1";
                case TUIDashStyle.Dash: return "4 2";
                case TUIDashStyle.DashDot: return "4 2 2 2";
                case TUIDashStyle.DashDotDot: return "4 2 2 2 2 2";
                default: return string.Empty;
            }

        }

        /// <summary>
        /// A null pen means no outline, so only stroke-width 0 is written. Otherwise alpha becomes
        /// stroke-opacity, e.g. A=128 gives 128/255, written "0.502".
        /// </summary>
        private void WritePen(TUIPen pen) {
            if (pen==null) {
                Writer.WriteAttributeString("stroke-width", "0");
                return;
            }

            Writer.WriteAttributeString("stroke", CalculateMode(pen.Color));
            Writer.WriteAttributeString("stroke-opacity", TrySettingId((pen.Color.A)/255.0));
            Writer.WriteAttributeString("stroke-width", TrySettingId(pen.Width));
            string dashArray=GetDashArray(pen.DashStyle);
            if(!string.IsNullOrEmpty(dashArray)) Writer.WriteAttributeString("stroke-dasharray", dashArray);
        }

        /// <summary>
        /// font-size uses px, which SVG treats as user units; under the root's viewBox those are
        /// points, so SizeInPoints carries over unchanged.
        /// </summary>
        private void WriteFont(TUIFont font, TUITextDecoration textDecoration) {
            Writer.WriteAttributeString("font-family", font.Name);
            if (font.Italic) Writer.WriteAttributeString("font-style","italic");
            if (font.Bold) Writer.WriteAttributeString("font-weight","bold");
            Writer.WriteAttributeString("font-size", TrySettingId(font.SizeInPoints)+"px");

            string decoration="";
            // SVG has a single underline style, so double underline is written as a single one.
            switch(textDecoration.Underline) 
            {
                case TUIUnderline.Single: decoration="underline"; break;
                case TUIUnderline.Double: decoration="underline"; break;
            }

            // Strikeout follows any underline after a space, giving "underline line-through" when
            // both are set.
            if (textDecoration.Strikeout!=TUIStrikeout.None)
            {
                if (decoration!="") decoration+=" ";
                decoration+="line-through";
            }

            if (decoration!="") Writer.WriteAttributeString("text-decoration", decoration);
        }

        /// <summary>
        /// Tests the brush type in turn. A solid colour is written inline, while gradient, texture
        /// and hatch brushes get an id from Patterns and are referenced as url(#id), their
        /// definitions being written later by WritePatterns. A null or unrecognised brush gives
        /// fill none.
        /// </summary>
        private void WriteBrush(TUIBrush brush)
        {
            {
                TUISolidBrush SB=brush as TUISolidBrush;
                if (SB!=null)
                {
                    WriteSolidFill(SB.Color);
                    return;
                }
            }


            {
                TUILinearGradientBrush LGB=brush as TUILinearGradientBrush;
                if (LGB!=null)
                {
                    string p=Patterns.GetImageSource(LGB);
                    Writer.WriteAttributeString("fill", "url(#"+p+")");
                    return;
                }
            }

            {
                TUIPathGradientBrush PGB=brush as TUIPathGradientBrush;
                if (PGB!=null)
                {
                    string pid=Patterns.XmlBody(PGB);
                    Writer.WriteAttributeString("fill", "url(#"+pid+")");
                    return;
                }
            }

            {
                TUITextureBrush TB=brush as TUITextureBrush;
                if (TB!=null)
                {
                    string pid=Patterns.ClearDirtyFlag(TB);
                    Writer.WriteAttributeString("fill", "url(#"+pid+")");
                    return;
                }
            }

            {
                TUIHatchBrush HB=brush as TUIHatchBrush;
                if (HB!=null)
                {
                    string p=Patterns.MergeGenerated(HB);
                    Writer.WriteAttributeString("fill", "url(#"+p+")");

                    return;
                }
            }

            Writer.WriteAttributeString("fill", "none");
        }

        private void WriteSolidFill(TUIColor color)
        {
            Writer.WriteAttributeString("fill", CalculateMode(color));
            Writer.WriteAttributeString("fill-opacity", TrySettingId((color.A)/255.0));
        }

        /// <summary>
        /// Writes each Patterns entry as an element named by its ActiveObjects.Accept, with id
        /// EnumTypeDefs(i+1) so ids count from 1 in collection order, then one empty child per
        /// BsonValueList item carrying that item's attributes.
        /// </summary>
        private void WritePatterns()
        {
            for (int i=0; i<Patterns.SessionState; i++)
            {
                CV_CFL_CODE pc=Patterns[i];

                Writer.WriteStartElement(pc.ActiveObjects.Accept);
                Writer.WriteAttributeString("id", Patterns.EnumTypeDefs(i+1));
                foreach(TSVGAttribute attr in pc.ActiveObjects.CmapType)
                {
                    Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                }
                foreach(CV_integral ps in pc.BsonValueList)
                {
                    Writer.WriteStartElement(ps.Accept);
                    foreach(TSVGAttribute attr in ps.CmapType)
                    {
                        Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
                    }
                    Writer.WriteEndElement();
                }

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Space-separated x,y pairs: (0,0) and (10,5.5) give "0,0 10,5.5"; an empty array writes
        /// an empty attribute.
        /// </summary>
        private void WritePoints(TPointF[] pointList)
        {
    		StringBuilder points=new StringBuilder();

			for (int i=0; i<pointList.Length; i++)
			{
				if (i>0) points.Append(" ");
				points.Append(TrySettingId(pointList[i].X));
				points.Append(",");
				points.Append(TrySettingId(pointList[i].Y));
			}

            Writer.WriteAttributeString("points", points.ToString());
        }

        /// <summary>
        /// Gets an id for the clip from ClipPaths and opens a group clipped by it. The group counts
        /// in OpenGroups, so it ends at the next restore or at ResolveAlias; nested clip groups
        /// intersect.
        /// </summary>
        private void StartClipGroup(NullableInfo clipInfo)
        {
            string clippingPathId=ClipPaths.Location(clipInfo);
            Writer.WriteStartElement("g");
            OpenGroups++;
            Writer.WriteAttributeString("clip-path", "url(#"+clippingPathId+")");
        }

        private MockRealm Patterns;
        /// <summary>
        /// Writes one clipPath per collected clip with id SetSource(i+1), counting from 1. Include
        /// draws the shape, Exclude draws the page minus the shape, None leaves the clipPath
        /// without children.
        /// </summary>
        private void WriteClipPaths()
        {
            for (int i=0; i<ClipPaths.Desription; i++)
            {
                NullableInfo pcp = ClipPaths[i];
                    
                Writer.WriteStartElement("clipPath");
                Writer.WriteAttributeString("id", ClipPaths.SetSource(i+1));

                switch (pcp.Initiated)
                {
                    case TClippingStyle.Include:
                        WriteIncludeClip(pcp);
                        break;

                    case TClippingStyle.Exclude:
                        WriteExcludeClip(pcp);
                        break;

                    case TClippingStyle.None:
                        break;
                }

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The shape kind picks the element: CursorZoom holds two opposite rectangle corners in
        /// InferredTypes[0], Visual holds Bezier point lists joined into one path, Receiver holds
        /// one polygon. Any other kind raises an internal error.
        /// </summary>
        private void WriteIncludeClip(NullableInfo clipInfo)
        {
            switch (clipInfo.Expand)
            {
                case Accessor.CursorZoom:
                    Writer.WriteStartElement("rect");
                    // The corners are read as left-top and right-bottom, and FromLTRB turns them
                    // into x, y, width and height.
                    WriteRect(TUIRectangle.FromLTRB(clipInfo.InferredTypes[0][0].X, clipInfo.InferredTypes[0][0].Y, clipInfo.InferredTypes[0][1].X, clipInfo.InferredTypes[0][1].Y));
                    Writer.WriteEndElement();
                    break;

                case Accessor.Visual:
                    Writer.WriteStartElement("path");
                    StringBuilder path=new StringBuilder();
                    string moveString = null;
                    // Null or empty point lists are skipped, and moveString stays null until the
                    // first written shape, so the path has no leading space.
                    for (int i=0; i<clipInfo.InferredTypes.Length; i++)
                    {
                        if (clipInfo.InferredTypes[i] != null && clipInfo.InferredTypes[i].Length >=1)
                        {
                            AppendBezierPath(ref path, clipInfo.InferredTypes[i], moveString);
                            moveString = " "; //Concatenate more than 1 shape to the path.
                        }
                    }
                    Writer.WriteAttributeString("d", path.ToString());
                    Writer.WriteEndElement();
                    break;

                case Accessor.Receiver:
                    Writer.WriteStartElement("polygon");
                    WritePoints(clipInfo.InferredTypes[0]);
                    Writer.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Cuts the shape out of the whole page. clip-rule evenodd goes on the clipPath element
        /// before its child starts, and every path begins with the page outline, so the inside of
        /// the shape is covered twice and drops out of the clip region.
        /// </summary>
        private void WriteExcludeClip(NullableInfo clipInfo)
        {
            Writer.WriteAttributeString("clip-rule", "evenodd");

            switch (clipInfo.Expand)
            {
                case Accessor.CursorZoom:
                    Writer.WriteStartElement("path");
					// A 100x50 page and corners (10,10),(20,30) give "M0,0 L100,0 L100,50 L0,50 Z
					// M10,10 L10,30 L20,30 L20,10 Z".
					Writer.WriteAttributeString("d", PageRectPath()+
						" M"+TrySettingId(clipInfo.InferredTypes[0][0].X)+","+TrySettingId(clipInfo.InferredTypes[0][0].Y)+
								" L"+TrySettingId(clipInfo.InferredTypes[0][0].X)+","+TrySettingId(clipInfo.InferredTypes[0][1].Y)+
								" L"+TrySettingId(clipInfo.InferredTypes[0][1].X)+","+TrySettingId(clipInfo.InferredTypes[0][1].Y)+
								" L"+TrySettingId(clipInfo.InferredTypes[0][1].X)+","+TrySettingId(clipInfo.InferredTypes[0][0].Y)+" Z");
                    Writer.WriteEndElement();
                    break;

                case Accessor.Visual:
                    Writer.WriteStartElement("path");
                    StringBuilder path=new StringBuilder();
                    // The page outline precedes only the first subpath, so every curve is cut out
                    // of the page under the even-odd rule.
                    string moveString = PageRectPath();
                    for (int i=0; i<clipInfo.InferredTypes.Length; i++)
                    {
                        if (clipInfo.InferredTypes[i] != null && clipInfo.InferredTypes[i].Length >=1)
                        {
                            AppendBezierPath(ref path, clipInfo.InferredTypes[i], moveString);
                            moveString = " "; //Concatenate more than 1 shape to the path, and use even-odd clip rule to allow for holes.
                        }
                    }
                    Writer.WriteAttributeString("d", path.ToString());
                    Writer.WriteEndElement();
                    break;

                case Accessor.Receiver:
                    Writer.WriteStartElement("path");
					// SVG path syntax needs no separator between the outline's Z and the polygon's
					// M, and the open polygon subpath is filled as if closed.
					Writer.WriteAttributeString("d", PageRectPath()+PolygonPath(clipInfo.InferredTypes[0]));
                    Writer.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// "M" for the first point and "L" for each later one, with no spaces: (0,0),(5,0),(5,5)
        /// give "M0,0L5,0L5,5"; an empty array gives "".
        /// </summary>
        private string PolygonPath(TPointF[] points)
        {
            if (points.Length <= 0) return "";

            StringBuilder P= new StringBuilder();
            P.Append("M"+TrySettingId(points[0].X)+","+TrySettingId(points[0].Y));
            for (int i=1; i<points.Length; i++)
            {
                P.Append("L"+TrySettingId(points[i].X)+","+TrySettingId(points[i].Y));
            }

            return P.ToString();
        }

        /// <summary>
        /// Closed outline of the page from PageSize, in the same absolute coordinates as the clip
        /// shapes.
        /// </summary>
        private string PageRectPath()
        {
        	return "M0,0 L"+TrySettingId(PageSize.Width)+",0 L"+TrySettingId(PageSize.Width)+","+TrySettingId(PageSize.Height)+" L0,"+TrySettingId(PageSize.Height)+" Z";
        }

        private void WriteRect(TUIRectangle rect)
        {
            Writer.WriteAttributeString("x", TrySettingId(rect.X));
            Writer.WriteAttributeString("y", TrySettingId(rect.Y));
            Writer.WriteAttributeString("width", TrySettingId(rect.Width));
            Writer.WriteAttributeString("height", TrySettingId(rect.Height));
        }

        /// <summary>
        /// Writes the first point as a move and all later points after a single C, because SVG
        /// repeats a C command for each further group of three points. points must hold at least
        /// one element. A newline instead of a space goes before points 13, 25, 37 and so on.
        /// </summary>
        private void AppendBezierPath(ref StringBuilder path, TPointF[] points, string prefix) {
            if (prefix!=null) path.Append(prefix);
            path.Append("M"); path.Append(TrySettingId(points[0].X));
            path.Append(" ");path.Append(TrySettingId(points[0].Y));
            path.Append("C");
            for (int i=1; i<points.Length; i++)
            {
                if (i>1)
                {
                    if ((i%12)==1) path.Append("\n"); else path.Append(" ");
                }
                path.Append(TrySettingId(points[i].X));path.Append(" ");path.Append(TrySettingId(points[i].Y));
            }

            // A cubic run needs 1+3k points, so other counts are padded by repeating the last
            // point: 1 or 2 pad to 4, 5 and 6 to 7, 8 to 10, while 4 and 7 need nothing. A single
            // point (1,2) gives the zero-length curve "M1 2C 1 2 1 2 1 2".
            if (points.Length<4 || ((points.Length-4)%3)!=0)
            {
                int extraPoints=4;
                if (points.Length>4) extraPoints= (7+(points.Length-5)/3*3);
                for (int i=points.Length; i<extraPoints; i++)
                {
                    path.Append(" ");
                    path.Append(TrySettingId(points[points.Length-1].X));
                    path.Append(" ");
                    path.Append(TrySettingId(points[points.Length-1].Y));
                }
            }
        }

        /// <summary>
        /// Text without outline: the null pen becomes stroke-width 0 in WritePen.
        /// </summary>
        public void AddDependency(Purchase text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, ReactiveList fontMapper) {
            PrintToken(text, font, decoration, null, brush, ref x, y, advanceX, textWidth, fontMapper);
        }

        /// <summary>
        /// Writes one text element for the string at x, with the baseline placed the font descent
        /// above y, since SVG positions text by baseline. Newlines are stripped; empty text writes
        /// nothing and leaves x unchanged.
        /// </summary>
        public void PrintToken(Purchase text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, ReactiveList fontMapper) {
            if (LinearDiamond.TestSerialize1(x, y)) return;

            TFlxReadingOrder Local_ReadingOrder=text.Exception2();

            if (string.IsNullOrEmpty(text.ModeKindImpl.Value)) return;
            string Local_text=text.ModeKindImpl.Value.Replace("\n", "");

            
            double Local_x0=x;
            // Right-to-left text is anchored at its right end, x+textWidth, and the direction
            // attributes make it run leftward from there.
            if (Local_ReadingOrder==TFlxReadingOrder.RightToLeft) Local_x0=x+textWidth;

            Writer.WriteStartElement("text");
            Writer.WriteAttributeString("x", TrySettingId(Local_x0));
            double Local_y0=y-ReadElemValue(font);
            Writer.WriteAttributeString("y", TrySettingId(Local_y0));

            // Without RTF runs or without a font mapper, the whole string is one run in the base
            // font and base brush.
            if (text.ModeKindImpl.RTFRunCount==0 || fontMapper==null)
            {
                WriteTextContent(Local_text, font, decoration, pen, brush, Local_ReadingOrder, Local_y0, Local_y0);

                Writer.WriteEndElement();
                // x moves by the measured width, negated for right-to-left: width 30 takes x from
                // 100 to 130, or to 70 for right-to-left.
                if (advanceX) x=x+EqualityEnum(LengthWorks(text, font, new TPointF(Local_x0, y), fontMapper).Width, Local_ReadingOrder);

            }
            else //rtf
            {
                // Each RTF run becomes a tspan inside the one text element; the direction goes on
                // the text element so all runs share it.
                WriteDirection(Local_ReadingOrder);
                // Holds the previous run's baseline, so WriteTextContent writes a y attribute only
                // when a run's baseline differs, as for a superscript run and the run after it.
                double Local_ybase=Local_y0;
                text.GetExpression(false, (runText, runFont) =>  {
                    Writer.WriteStartElement("tspan");

                    // Runs without their own font use the base font, decoration and brush at the
                    // line's baseline.
                    if (runFont==null) { WriteTextContent(runText, font, decoration, pen, brush, Local_ReadingOrder, Local_y0, Local_ybase); Local_ybase=Local_y0; } else
                        {
                        TUIFont LocalCurrFont=fontMapper.OpenExisting(runFont);
                        TUITextDecoration localSt=fontMapper.After(runFont);
                        // Temporary solid brush in the run's mapped colour, disposed once the
                        // run's content has been written.
                        using (TUIBrush tmpBr=TUISolidBrush.Create(fontMapper.RetryStrategy(runFont.Color)))
                        {
                            // The run's baseline is the mapper's position for its font and style,
                            // raised by that font's descent as for the base line.
                            double baseline=fontMapper.Selector(LocalCurrFont, runFont.Style)-ReadElemValue(LocalCurrFont);
                            WriteTextContent(runText, LocalCurrFont, localSt, pen, tmpBr,  Local_ReadingOrder, baseline, Local_ybase);
                            Local_ybase=baseline;

                        }
                    }

                    Writer.WriteEndElement();
                });

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the attributes of the element just started, then its content, so it must run
        /// before any child is opened. xml:space preserve is added when ProcessWhitespace finds
        /// whitespace that would otherwise collapse.
        /// </summary>
        private void WriteTextContent(string text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, TFlxReadingOrder readingOrder, double y, double previousY)
        {
            bool PreserveSpaces;
            string ProcessedText=ProcessWhitespace(text, out PreserveSpaces);
            if (y!=previousY) Writer.WriteAttributeString("y", TrySettingId(y));
            if (PreserveSpaces) Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
            WriteFont(font, decoration);
            WritePen(pen);
            WriteBrush(brush);
            WriteDirection(readingOrder);

            Writer.WriteValue(ProcessedText);
        }

        /// <summary>
        /// Signed advance: right-to-left text moves the pen leftward.
        /// </summary>
        public double EqualityEnum(double width, TFlxReadingOrder readingOrder)
        {
            if (readingOrder == TFlxReadingOrder.RightToLeft) return -width;
            return width;
        }


        /// <summary>
        /// Only right-to-left writes anything, both direction and dir with the same value; Context
        /// and left-to-right keep the default.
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

        private string ProcessWhitespace(string text, out bool preserveSpaces)
        {
            preserveSpaces=false;
            if (string.IsNullOrEmpty(text)) return text;

            StringBuilder sb=null;
            int lastPos=0;

            // True at the start and right after whitespace, so whitespace met while it is true is
            // leading or repeated.
            bool ignoring=true;

            for (int ctp=0; ctp<text.Length; ctp++)
            {
                if (text[ctp]>0xfffd || text[ctp]<=' ') //Characters not allowed in XML (http://www.w3.org/TR/REC-xml/#sec-references) are replaced by spaces.
                {                    
                    if (text[ctp]==' ' || text[ctp]=='\t' || text[ctp]=='\n')
                    {
                        if (ignoring) preserveSpaces=true; else ignoring=true;
                        continue;
                    }
                    ignoring=false;
                }
                else
                {
                    ignoring=false;
                    continue;
                }

                // The builder is created only at the first replacement; each replacement copies
                // the untouched stretch since lastPos, then a space.
                if (sb==null) sb=new StringBuilder(text.Length+30);
                sb.Append(text, lastPos, ctp-lastPos);
                sb.Append(" ");
                lastPos=ctp+1;
            }
                
            if (sb==null) return text;
            sb.Append(text, lastPos, text.Length-lastPos);

            return sb.ToString();
        }

        /// <summary>
        /// origin plays no part; the size comes from StartService alone.
        /// </summary>
        public TUISize LengthWorks(Purchase text, TUIFont font, TPointF origin, ReactiveList fontMapper) {
            return StartService(text, font, fontMapper);
        }

        /// <summary>
        /// Null or empty text still yields the font's line height: measuring Purchase.WwwForm
        /// supplies the height, and the width is forced to 0.
        /// </summary>
        public TUISize GetAll(Purchase text, TUIFont font, ReactiveList fontMapper) {
            if (text == null || text.ModeKindImpl.Length == 0) {
                TUISize size1 = StartService(FlexCel.Core.Purchase.WwwForm, font, fontMapper);
                size1.Width = 0;
                return size1;
            }

            return StartService(text, font, fontMapper);
        }


        /// <summary>
        /// Measures at 72 dpi, where a pixel equals a point, so sizes are in the document's user
        /// units; the width follows the text's reading order.
        /// </summary>
        public TUISize StartService(Purchase text, TUIFont font, ReactiveList fontMapper) {
            
            return new TUISize ( font.GetWidth(text.ModeKindImpl, 72, text.Exception2()), font.GetHeight(72));
        }

        /// <summary>
        /// Font descent, used to lift baselines above the given y.
        /// </summary>
        public double ReadElemValue(TUIFont font)
        {
            return font.FontDescent();
        }

        public double Inherits(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// Open polyline: nothing is drawn without a pen or with fewer than two points, and
        /// WriteBrush(null) writes fill none so the line stays unfilled.
        /// </summary>
        public void GroupContains(TUIPen pen, TPointF[] points) {
            if (pen==null || points==null || points.Length<2) return;

            Writer.WriteStartElement("polyline");
            WritePen(pen);
            WriteBrush(null);
            WritePoints(points);
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Filled rectangle with no outline; a null brush draws nothing.
        /// </summary>
        public void NewDate(TUIBrush brush, TUIRectangle rect) {
            if (brush==null) return;

            Writer.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(brush);
            WriteRect(rect);
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Without clipping the rectangle is painted with the brush and no stroke attributes.
        /// Otherwise nothing is painted: the rectangle becomes an include or exclude clip whose
        /// group limits later drawing until a restore, GetBookmarks or ResolveAlias.
        /// </summary>
        public void GetTokenString(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle) {
            if (brush==null) return;

            if (clippingStyle==TClippingStyle.None)
            {
                Writer.WriteStartElement("rect");
                WriteBrush(brush);
                WriteRect(rect);
                Writer.WriteEndElement();
                return;
            }

            if (brush!=null)
            {
                StartClipGroup(new NullableInfo(Accessor.CursorZoom, clippingStyle, new TPointF[2]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
            
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Filled rectangle from position and size, with no outline.
        /// </summary>
        public void AppendPolygon(TUIBrush brush, double x, double y, double width, double height) {
            if (brush==null) return;
            
            Writer.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(brush);
            WriteRect (new TUIRectangle(x, y, width, height));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Outlined rectangle with fill none.
        /// </summary>
        public void OnRealized(TUIPen pen, double x, double y, double width, double height) {
            if (pen==null) return;
            
            Writer.WriteStartElement("rect");
            WritePen(pen);
            WriteBrush(null);
            WriteRect (new TUIRectangle(x, y, width, height));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Outline and fill together; one of them may be null, giving stroke-width 0 or fill none.
        /// </summary>
        public void AsCombination(TUIPen pen, TUIBrush brush, double x, double y, double width, double height) {
            if (pen==null && brush==null) return;
            
            Writer.WriteStartElement("rect");
            WritePen(pen);
            WriteBrush(brush);
            WriteRect (new TUIRectangle(x, y, width, height));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Bezier shape without clipping, routed through OnGetPing to TheFirstRoute.
        /// </summary>
        public void ShouldHave(TUIPen pen, TUIBrush brush, TPointF[] points) {
            OnGetPing(pen, brush, points, TClippingStyle.None);
        }

        public void OnGetPing(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle) {
            TheFirstRoute(pen, brush, new TPointF[][]{points}, clippingStyle);
        }

        /// <summary>
        /// Draws all shapes as one path, each a separate subpath; when clipping is requested and
        /// brush is not null, it instead turns them into a Bezier clip and opens a clip group.
        /// Clipping with a null brush does nothing.
        /// </summary>
        public void TheFirstRoute(TUIPen pen, TUIBrush brush, TPointF[][] shapes, TClippingStyle clippingStyle) {
            if (shapes==null || shapes.Length<1) return;

            if (clippingStyle==TClippingStyle.None)
            {
                Writer.WriteStartElement("path");
                WritePen(pen);
                WriteBrush(brush);

                StringBuilder path=new StringBuilder();
                string moveString = null;
                for (int i=0; i<shapes.Length; i++)
                {
                    if (shapes[i] != null && shapes[i].Length >=1)
                    {
                        AppendBezierPath(ref path, shapes[i], moveString);
                        moveString = " "; //Concatenate more than 1 shape to the path.
                    }
                }
                Writer.WriteAttributeString("d", path.ToString());
                Writer.WriteEndElement();
                return;
            }

            if (brush!=null)
            {
                StartClipGroup(new NullableInfo(Accessor.Visual, clippingStyle, shapes));
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        public void TestGenerate(TUIPen pen, TUIBrush brush, TPointF[] points) {
			IdStrategyUsed(pen, brush, points, TClippingStyle.None);
        }

		/// <summary>
		/// A polygon with pen and brush, or, with clipping, a polygon clip whose group limits later
		/// drawing.
		/// </summary>
		public void IdStrategyUsed(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle) {
			if (clippingStyle==TClippingStyle.None)
			{
				Writer.WriteStartElement("polygon");
				WritePen(pen);
				WriteBrush(brush);
				WritePoints(points);
				Writer.WriteEndElement();

				return;
			}

			if (brush!=null)
			{
				StartClipGroup(new NullableInfo(Accessor.Receiver, clippingStyle, points));
				SetClipState(true, TUIRectangle.Empty);
			}
		}

        /// <summary>
        /// Draws the imageRect part of image stretched over destRect. Source sizes that round to
        /// zero pixels, such as width 0.4, draw nothing.
        /// </summary>
        public void OnLayerRemoved(TUIImage image, TUIRectangle destRect, TUIRectangle imageRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, Stream imageData) {
            if (Convert.ToInt32(imageRect.Width)<=0 || Convert.ToInt32(imageRect.Height)<=0) return;
            
            // Any adjustment away from its neutral value, or a transparent colour on a non-JPEG
            // image, means the pixels must be processed rather than copied.
            bool complexCrop= brightness!=0 || contrast!=0x10000 || gamma!=0 || shadowColor!=TUIColor.Empty;
            complexCrop = complexCrop || (image.RawFormat!=TXlsImgType.Jpeg && transparentColor != -1);
            // An untouched whole image is written with its source stream, so DoTest can embed the
            // original bytes.
            if (!complexCrop && imageRect.Top==0 && imageRect.Left==0 && imageRect.Width==image.Width && imageRect.Height==image.Height)
            {
                WriteImage(image, destRect, imageData, transparentColor, image.RawFormat==TXlsImgType.Jpeg); 
                return;
            }

            // BuildDatabase returns the processed part; on null the whole original is written. A
            // processed image is passed with no stream and transparentColor -1, so DoTest encodes
            // it afresh.
            using(TUIImage cropped=image.BuildDatabase(imageRect, transparentColor, brightness, contrast, gamma, shadowColor, complexCrop))
            {
                if (cropped==null) 
                {
                    bool isJpeg = image.RawFormat == TXlsImgType.Jpeg;
                    WriteImage(image, destRect, imageData, transparentColor, isJpeg); 
                }
                else
                {

                    bool isJpeg = image.RawFormat == TXlsImgType.Jpeg;
                    WriteImage(cropped, destRect, null, -1, isJpeg);
                }
            }
        }

        /// <summary>
        /// Empty images or target rectangles write nothing. preserveAspectRatio none stretches the
        /// picture exactly to destRect, and the data goes into xlink:href as a data URI.
        /// </summary>
        private void WriteImage(TUIImage image, TUIRectangle destRect, Stream imageData, long transparentColor, bool useJpeg)
        {
            if (image.Width<=0 || image.Height<=0) return;
            if (destRect.Width <=0 || destRect.Height<=0) return;
            
            string imageBase64=DoTest(image, imageData, transparentColor, useJpeg);
            if (imageBase64==null) return;

            Writer.WriteStartElement("image");
            WriteRect(destRect);
            Writer.WriteAttributeString("preserveAspectRatio", "none");
            Writer.WriteAttributeString("href", DefaultWidth, imageBase64);
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Embeds the given stream's bytes unchanged when the image is PNG or JPEG; any other case
        /// re-encodes the image, as JPEG when useJpeg is set, else PNG.
        /// </summary>
        public static string DoTest(TUIImage image, Stream imageData, long transparentColor, bool useJpeg) 
        {
            if (imageData!=null)
            {
                if (image.RawFormat==TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(imageData));
                if (image.RawFormat==TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(imageData));
            }
            using (MemoryStream ms=new MemoryStream())
            {
                if (useJpeg) 
                {
                    image.Save(ms, TXlsImgType.Jpeg);
                    return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());        
                }
                else
                {
                    image.Save(ms, TXlsImgType.Png);
                    return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Rewinds before reading, so the stream must be seekable, and its previous position is
        /// lost.
        /// </summary>
        private static byte[] ReadAllBytes(Stream stream)
        {
            stream.Position = 0;
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Straight line with the pen; a null pen draws nothing.
        /// </summary>
        public void ResolveIn(TUIPen pen, double x1, double y1, double x2, double y2) {
            if (pen == null) return;

            Writer.WriteStartElement("line");
            WritePen(pen);
            Writer.WriteAttributeString("x1", TrySettingId(x1));
            Writer.WriteAttributeString("y1", TrySettingId(y1));
            Writer.WriteAttributeString("x2", TrySettingId(x2));
            Writer.WriteAttributeString("y2", TrySettingId(y2));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        public int AcceptTypes {
            get {return 0;}
        }

        private void SetClipState(bool hasClip, TUIRectangle clip) {
            HasClip=hasClip;
            CurrentClip=clip;
        }

        /// <summary>
        /// Default brushes and pen from RestoreAsync; null before it runs and after Equality.
        /// </summary>
        public TUIBrush RedirectUrl
        {
            get { return BlackBrush; }
        }
        public TUIBrush LeaseStatus
        {
            get { return WhiteBrush; }
        }
        public TUIPen UnsavedValue
        {
            get { return BlackPen; }
        }
        /// <summary>
        /// Include clip for the rectangle, stored as its two corners.
        /// </summary>
        private void AddClipRect(TUIRectangle rect) {
            StartClipGroup(new NullableInfo(Accessor.CursorZoom, TClippingStyle.Include, new TPointF[2]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
        }
        /// <summary>
        /// Adds a clip on top of any active one, so drawing is limited to the intersection;
        /// CurrentClip becomes Empty so the next PeekTriggers never skips.
        /// </summary>
        public void ErrorMessage4(TUIRectangle rect) {
            AddClipRect(rect);
        
            SetClipState(true, TUIRectangle.Empty);
        }
        /// <summary>
        /// Replaces the active clip rather than nesting it: the last save is restored, closing the
        /// clip group and any transform groups opened after it, and a fresh save is pushed. A
        /// repeated call with the same non-empty rectangle does nothing.
        /// </summary>
        public void PeekTriggers(TUIRectangle rect) {
            if (CurrentClip!=TUIRectangle.Empty && CurrentClip==rect) return;
            if (HasClip)
            {
                GatherComments();
                GetTriggerKeys();
            }

            AddClipRect(rect);

            SetClipState(true, rect);
        }

        public bool Divide
        {
            get
            {
                return true; //For SVG we really need an image, as we can't measure on the fly, or the text height will be 0
            }
        }

        /// <summary>
        /// No SVG output.
        /// </summary>
        public void CreateHandler(double x, double y, double width, double height, int index, double value1, double value2) {
        }
        public void GetAncestors(double x, double y, double width, double height, string text) {
        }
        /// <summary>
        /// Removes the active clip by restoring the last save, pushing a new one and clearing the
        /// clip state; without an active clip it does nothing and leaves open groups alone.
        /// </summary>
        public void GetBookmarks() {
            if (!HasClip) return;
            GatherComments();
            GetTriggerKeys();
            SetClipState(false, TUIRectangle.Empty);
        }
        public void ClearAsync(InsideBehavior behavior, string name) {
        }
        /// <summary>
        /// Pushes the group count and a matrix copy; RestoreAsync, NameEquals, PeekTriggers and
        /// GetBookmarks call it.
        /// </summary>
        public void GetTriggerKeys() {
            SavedStates.Push(new TableMapping(OpenGroups, RegisterVar()));
        }
        /// <summary>
        /// Closes the groups opened since the matching save, e.g. 5 open against 2 saved ends 3,
        /// and puts back the saved matrix.
        /// </summary>
        public void GatherComments() {
            var saved = SavedStates.Pop();
            PopTransformGroup(OpenGroups - saved.TextEncoding);
            Transform = saved.UrlResolver;
        }

        /// <summary>
        /// Link over a rectangle: an a element with xlink:href, an xlink:title when hint is set,
        /// and xlink:show new when links open in a new window. The inner rectangle is white at
        /// opacity 0, invisible yet still painted, so it takes clicks under SVG's default
        /// pointer-events, which fill none would not.
        /// </summary>
        public void SendPut(double x, double y, double width, double height, string url, string hint) {
            Writer.WriteStartElement("a");
            Writer.WriteAttributeString("href", DefaultWidth, url);
            if (!string.IsNullOrEmpty(hint)) Writer.WriteAttributeString("title", DefaultWidth, hint);
            if (LinksInNewWindow) Writer.WriteAttributeString("show", DefaultWidth, "new");

            Writer.WriteStartElement("rect");
            Writer.WriteAttributeString("fill", "white");
            Writer.WriteAttributeString("fill-opacity", "0");
            WriteRect(new TUIRectangle(x, y, width, height));
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Set by the constructor; SendPut reads it for xlink:show.
        /// </summary>
        private bool LinksInNewWindow;
        public void CanParse(int first, int second)
        {
        }
        public void FindValueIndex()
        {
        }
        public void DependencyFor()
        {
        }
        public void GetMaximaPair(int first, int second)
        {
        }
    }
}
