/*
 * Writes one SVG page through an XmlWriter, turning drawing calls for text, lines, rectangles,
 * polygons, Bezier paths, images and links into SVG elements. The calls need this order: FindToken
 * resets state, NormalIf2 opens the root svg element, drawing calls follow, EnterFaulted closes
 * every open group and the root, and DispatchTo disposes the cached pens and brushes. Rotations,
 * scales and clips each open a nested g element counted in OpenGroups. Matrix mirrors the combined
 * transform so MatchEvaluator can map points, and EndOfLine4 and EndPeekMessage save and restore
 * both together. Clip shapes and non-solid fills are registered in ClipList and FillList during
 * drawing, referenced by url(#id), and written once in a closing defs block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Reflection: GuidGenerator
	{
		/// <summary>
		/// Namespace bound to the xlink prefix on the root element and used for the href attributes
		/// of images and links.
		/// </summary>
		internal const string Keyword = "http://www.w3.org/1999/xlink";
		private const string SvgNamespace = "http://www.w3.org/2000/svg";

		private XmlWriter Writer;
        private TUISize PageSize;
		private bool ClipActive;
		/// <summary>
		/// Rectangle set by the last LongMinValue call, or Empty when no clip is active or the clip
		/// was opened some other way, so LongMinValue never skips re-clipping in that case.
		/// </summary>
		private TUIRectangle LastClip = TUIRectangle.Empty;
        /// <summary>
        /// Save points pushed by EndOfLine4, each holding the open group count and a copy of Matrix
        /// at that moment.
        /// </summary>
        private Stack<RefTypeExpr> SavedStates = new Stack<RefTypeExpr>();

        private TUIBrush BlackBrush;
        private TUIBrush WhiteBrush;
        private TUIPen BlackPen;

        /// <summary>
        /// Number of g elements opened by rotations, scales and clips and not yet closed;
        /// CloseGroups and EndPeekMessage keep it in step with the writer.
        /// </summary>
        private int OpenGroups;
        /// <summary>
        /// Collects clip shapes during drawing; they are emitted as clipPath elements in defs by
        /// WriteClipDefs.
        /// </summary>
        private StreamMetadata ClipList;
		/// <summary>
		/// Collects gradient, texture and hatch fills during drawing; they are emitted in defs by
		/// WriteFillDefs.
		/// </summary>
		private RegSym FillList;
		
		/// <summary>
		/// Affine transform as six numbers a,b,c,d,e,f, mapping (x,y) to (a*x+c*y+e, b*x+d*y+f) as
		/// in MatchEvaluator; it starts as the identity.
		/// </summary>
		private double[] Matrix;

		internal Reflection(System.Xml.XmlWriter AlphaOnly, string HasLayoutInfo)
		{
			Writer = AlphaOnly;
			ClipList = new StreamMetadata(HasLayoutInfo);
			FillList = new RegSym(HasLayoutInfo);
		}

        /// <summary>
        /// Resets per-page state and pushes a base save point, so a later EndPeekMessage on this
        /// page has a state to return to.
        /// </summary>
        public void FindToken()
        {
            BlackBrush = TUISolidBrush.Create(Colors.Black);
            WhiteBrush = TUISolidBrush.Create(Colors.White);
            BlackPen = TUIPen.Create(Colors.Black);
			OpenGroups = 0;
			Matrix = new double[]{1, 0, 0, 1, 0, 0};
			EndOfLine4();
		}

		public void DispatchTo()
		{
			// Each field is set to null after disposal, so calling this twice, or before
			// FindToken, does nothing harmful.
			if (BlackBrush != null) BlackBrush.Dispose(); BlackBrush = null;
			if (WhiteBrush != null) WhiteBrush.Dispose(); WhiteBrush = null;
			if (BlackPen != null) BlackPen.Dispose(); BlackPen = null;
		}

        /// <summary>
        /// PageSize is stored here because exclusion clips trace the whole page rectangle when defs
        /// are written at the end.
        /// </summary>
        public void NormalIf2(string CssResponse, string Default, TUISize HasOverloads, IEnumerable<TSVGAttribute> TokenValue)
        {
            PageSize = HasOverloads;
			Writer.WriteStartElement("svg", SvgNamespace);
			Writer.WriteAttributeString("xmlns", "xlink", null, Keyword);

			// Defaults are written only when the caller's attributes lack an unnamespaced
			// attribute of the same name, so each of these appears once. The viewBox matches the
			// pt width and height, so one user unit equals one point.
			if (!HasAttribute(TokenValue, "version")) Writer.WriteAttributeString("version", "1.1");
			if (!HasAttribute(TokenValue, "viewBox")) Writer.WriteAttributeString("viewBox", "0 0 " + CreateFromType(HasOverloads.Width) + " " + CreateFromType(HasOverloads.Height));
			if (!HasAttribute(TokenValue, "width")) Writer.WriteAttributeString("width", CreateFromType(HasOverloads.Width) + "pt");
			if (!HasAttribute(TokenValue, "height")) Writer.WriteAttributeString("height", CreateFromType(HasOverloads.Height) + "pt");
			if (TokenValue != null)
			{
				foreach (TSVGAttribute a in TokenValue)
				{
					Writer.WriteAttributeString(a.Name, a.Namespace, a.Value);
				}
			}

			// Title and description are child elements, so they must come after all attributes of
			// the svg element.
			if (!string.IsNullOrEmpty(CssResponse))
			{
				Writer.WriteElementString("title", CssResponse);
			}

			if (!string.IsNullOrEmpty(Default))
			{
				Writer.WriteElementString("desc", Default);
			}
		}

		/// <summary>
		/// Closes the page. Open groups are closed first so defs becomes a direct child of svg.
		/// Defs come last because their entries are collected while drawing, and the element is
		/// skipped when both lists are empty.
		/// </summary>
		public void EnterFaulted()
		{
			CloseGroups(OpenGroups);

			if (ClipList.CommandType > 0 || FillList.MapReduce > 0)
			{
				Writer.WriteStartElement("defs");

				WriteClipDefs();
				WriteFillDefs();
	
				Writer.WriteEndElement();
			}


			Writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one end element per group and lowers OpenGroups by the same count; the caller
		/// must not pass more than are open.
		/// </summary>
		private void CloseGroups(int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				Writer.WriteEndElement();
			}

			OpenGroups -= Count;
		}

        /// <summary>
        /// Returns LastClip, which is Empty unless LongMinValue set a rectangle clip.
        /// </summary>
        public TUIRectangle Navigate
		{
			get
			{
				return LastClip;
			}
		}

		/// <summary>
		/// Post-multiplies Matrix by a translation. Example: from the identity, Translate(10,5)
		/// sets e=10 and f=5, so (1,1) maps to (11,6).
		/// </summary>
		private void Translate(double dx, double dy)
		{
			Matrix[4] += dx * Matrix[0] + dy * Matrix[2];
			Matrix[5] += dx * Matrix[1] + dy * Matrix[3];
		}

		/// <summary>
		/// Post-multiplies Matrix by a rotation, replacing the first column with col0*Cos+col1*Sin
		/// and the second with -col0*Sin+col1*Cos. Example: angle -90 degrees (Cos 0, Sin -1) turns
		/// the identity into 0,-1,1,0, mapping (1,0) to (0,-1) as SVG rotate(-90) does.
		/// </summary>
		private void Rotate(double Cos, double Sin)
		{
			double temp;
			for (int i = 0; i < 2; i++)
			{
				temp = Matrix[i] * Cos + Matrix[2 + i] * Sin;
				Matrix[2 + i] = -Matrix[i] * Sin + Matrix[2 + i] * Cos;
				Matrix[i] = temp;
			}		
		}

		/// <summary>
		/// Rotates by -LineHeight degrees about (TakeCount, OptionType), writing it as translate,
		/// rotate, translate on a new g element. The same three steps are applied to Matrix in the
		/// same order so the two stay equal. The group stays open until a restore or EnterFaulted
		/// closes it.
		/// </summary>
		public void TrueAndFalse(double TakeCount, double OptionType, double LineHeight)
		{
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("transform", "translate(" + CreateFromType(TakeCount) + "," + CreateFromType(OptionType) + ") rotate(" + CreateFromType(-LineHeight) + ") translate(" + CreateFromType(-TakeCount) + "," + CreateFromType(-OptionType) + ")");

			double angle = -LineHeight * Math.PI/180;
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);

			Translate(TakeCount, OptionType);
			Rotate(cos, sin);
			Translate(- TakeCount, - OptionType);
		}

		/// <summary>
		/// Opens a scaling group and scales the x column (a,b) and y column (c,d) of Matrix; the
		/// translation part is left unchanged, as with SVG scale.
		/// </summary>
		public void PutIfAbsent(double Int64Property, double NotNullOne)
		{
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("transform","scale(" + CreateFromType(Int64Property) + "," + CreateFromType(NotNullOne) + ")");
			Matrix[0] *= Int64Property;
			Matrix[1] *= Int64Property;
			Matrix[2] *= NotNullOne;
			Matrix[3] *= NotNullOne;
		}

        /// <summary>
        /// Maps a point from current user space to page coordinates with the accumulated Matrix.
        /// </summary>
        public TPointF MatchEvaluator(TPointF Siblings)
		{
			return new TPointF(Matrix[0] * Siblings.X + Matrix[2] * Siblings.Y + Matrix[4], Matrix[1] * Siblings.X + Matrix[3] * Siblings.Y + Matrix[5]);
		}

		public void TestQueryNotIn()
		{
			EndOfLine4();
		}

		public void SimpleEdit1()
		{
			EndPeekMessage();
		}

		/// <summary>
		/// Returns a copy because Translate, Rotate and PutIfAbsent change Matrix in place; a saved
		/// reference would follow those later changes.
		/// </summary>
		public double[] CreateSeed()
		{
			return (double[])Matrix.Clone();
		}

		/// <summary>
		/// Invariant culture keeps a dot as the decimal separator on every locale. At most four
		/// decimals are written with no trailing zeros, so 2.0 gives "2" and 1.23456 gives
		/// "1.2346".
		/// </summary>
		public static string CreateFromType(double SingleEntry)
		{
			return SingleEntry.ToString("0.####", CultureInfo.InvariantCulture);
		}

        public static string Complete1(TUIColor DetailKey)
		{
			return THtmlColors.GetColor(DetailKey);
		}

        /// <summary>
        /// Dash pattern lengths are fixed user units and do not scale with pen width; solid and
        /// other styles give an empty string so no dasharray is written.
        /// </summary>
        private string GetDashArray(TUIDashStyle DashStyle)
		{
			switch (DashStyle)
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

        /// <summary>
        /// A null pen writes only a zero stroke width, with no stroke colour. Opacity comes from
        /// the alpha channel, so A=128 gives 0.502.
        /// </summary>
        private void WritePen(TUIPen Pen)
		{
			if (Pen == null)
			{
				Writer.WriteAttributeString("stroke-width", "0");
				return;
			}

			Writer.WriteAttributeString("stroke", Complete1(Pen.Color));
			Writer.WriteAttributeString("stroke-opacity", CreateFromType(Pen.Color.A/255.0));
			Writer.WriteAttributeString("stroke-width", CreateFromType(Pen.Width));
			string DashArray = GetDashArray(Pen.DashStyle);
			if (!string.IsNullOrEmpty(DashArray))
			{
				Writer.WriteAttributeString("stroke-dasharray", DashArray); 
			}
		}

        /// <summary>
        /// The size uses px, which here equals points because the root viewBox maps one user unit
        /// to one point. Underline plus strikeout gives "underline line-through".
        /// </summary>
        private void WriteFont(TUIFont Font)
		{
			Writer.WriteAttributeString("font-family", Font.Name); 
			if(Font.Italic)
				Writer.WriteAttributeString("font-style", "italic");

			if (Font.Bold)
				Writer.WriteAttributeString("font-weight", "bold");

			Writer.WriteAttributeString("font-size", CreateFromType(Font.SizeInPoints) + "px");

			string Decoration = "";
			if (Font.Underline) Decoration = "underline";
			if (Font.Strikeout)
			{
				if (Decoration != "") Decoration += " ";
				Decoration += "line-through";
			}

			if (Decoration != "")
				Writer.WriteAttributeString("text-decoration", Decoration); 
		}

        /// <summary>
        /// Solid colours are written inline. Each other brush kind is registered in FillList, and
        /// the returned id is referenced by url(#id). A null or unrecognised brush gives fill none,
        /// which stops SVG's default black fill.
        /// </summary>
        private void WriteBrush(TUIBrush Brush)
		{
			TUISolidBrush Solid = Brush as TUISolidBrush;
			if (Solid != null)
			{
				Writer.WriteAttributeString("fill", Complete1(Solid.Color));
				Writer.WriteAttributeString("fill-opacity", CreateFromType(Solid.Color.A/255.0));
				return;
			}

            TUILinearGradientBrush Linear = Brush as TUILinearGradientBrush;
			if (Linear != null)
			{
				string Grad = FillList.TestPushTwice(Linear);
				Writer.WriteAttributeString("fill", "url(#" + Grad + ")");
				return;
			}

            TUIPathGradientBrush PathGrad = Brush as TUIPathGradientBrush;
			if (PathGrad != null)
			{
				string Grad = FillList.TestSizeAndAll(PathGrad);
				Writer.WriteAttributeString("fill", "url(#" + Grad + ")");
				return;
			}

            TUITextureBrush Texture = Brush as TUITextureBrush;
			if (Texture != null)
			{
				string Grad = FillList.StartSSH(Texture);
				Writer.WriteAttributeString("fill", "url(#" + Grad + ")");
				return;
			}

            TUIHatchBrush Hatch = Brush as TUIHatchBrush;
			if (Hatch != null)
			{
				string Grad = FillList.ParseFontStyle(Hatch);
				Writer.WriteAttributeString("fill", "url(#" + Grad + ")");
				return;
			}

			Writer.WriteAttributeString("fill", "none");
		}

		/// <summary>
		/// Writes each registered fill as an element named by its NistTypeUri, with an id from
		/// ResolveMember on the 1-based position, then one empty child element per Description
		/// entry carrying its attributes.
		/// </summary>
		private void WriteFillDefs()
		{
			for (int i = 0; i < FillList.MapReduce; i++)
			{
				SimpleBehavior ObjGrad = FillList[i];

				Writer.WriteStartElement(ObjGrad.NistTypeUri.FNaked);
				Writer.WriteAttributeString("id", FillList.ResolveMember(i + 1));
				foreach (TSVGAttribute a in ObjGrad.NistTypeUri.ContextName)
				{
					Writer.WriteAttributeString(a.Name, a.Namespace, a.Value);
				}

				foreach (AlphaFixture c in ObjGrad.Description)
				{
					Writer.WriteStartElement(c.FNaked);

					foreach (TSVGAttribute b in c.ContextName)
						Writer.WriteAttributeString(b.Name, b.Namespace, b.Value);

					Writer.WriteEndElement();

				}

				Writer.WriteEndElement();
			}
		}

        /// <summary>
        /// Builds the space-separated "x,y" list for polyline and polygon elements; (1,2) and
        /// (3.5,4) give "1,2 3.5,4".
        /// </summary>
        private void WritePoints(TPointF[] Pts)
        {
            StringBuilder Points = new StringBuilder();
            for (int i = 0; i < Pts.Length; i++)
            {
                if (i > 0) Points.Append(" ");

                Points.Append(CreateFromType(Pts[i].X));
                Points.Append(",");
                Points.Append(CreateFromType(Pts[i].Y));
            }
            Writer.WriteAttributeString("points", Points.ToString());
        }

        /// <summary>
        /// Only unnamespaced attributes count, so a namespaced attribute with the same local name
        /// does not suppress a default.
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

		/// <summary>
		/// Registers the clip shape and opens a g that uses it. The clip covers everything drawn
		/// until this group is closed by a restore or EnterFaulted.
		/// </summary>
		private void OpenClip(ClaimsResponse Clip)
		{
			string Id = ClipList.GetDiagnostics(Clip);

			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("clip-path", "url(#" + Id + ")");
		}

		/// <summary>
		/// Writes one clipPath per registered clip, with ids from DoubleValue on the 1-based
		/// position. Styles other than Include and Exclude produce an empty clipPath.
		/// </summary>
		private void WriteClipDefs()
		{
			for (int i = 0; i < ClipList.CommandType; i++)
			{
				ClaimsResponse ClipA = ClipList[i];

				Writer.WriteStartElement("clipPath");
				Writer.WriteAttributeString("id", ClipList.DoubleValue(i + 1));

				switch (ClipA.Conventions)
				{
					case TClippingStyle.Include:
						WriteIncludeClip(ClipA);
						break;

					case TClippingStyle.Exclude:
						WriteExcludeClip(ClipA);
						break;
				}

				Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The shape kind picks the element: two corner points for a rectangle, Bezier points for a
		/// path, or polygon vertices. Any other kind throws an internal error.
		/// </summary>
		private void WriteIncludeClip(ClaimsResponse Clip)
		{
			switch (Clip.LogsEnabled)
			{
				case Input1CheckerB.CurrentTarget:
					Writer.WriteStartElement("rect");
					WriteRect(TUIRectangle.FromLTRB(Clip.AccessResult[0].X, Clip.AccessResult[0].Y,
						Clip.AccessResult[1].X, Clip.AccessResult[1].Y));
					Writer.WriteEndElement();
					break;

				case Input1CheckerB.IMPLICIT:
					Writer.WriteStartElement("path");
					WriteBezierPath(Clip.AccessResult, null);
					Writer.WriteEndElement();
					break;

				case Input1CheckerB.AtLineStart:
					Writer.WriteStartElement("polygon");
					WritePoints(Clip.AccessResult);
					Writer.WriteEndElement();
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

        /// <summary>
        /// The evenodd rule is set on the clipPath before its child starts. The child path traces
        /// the page rectangle and then the shape, so the area inside both is left out and the clip
        /// keeps the page minus the shape.
        /// </summary>
        private void WriteExcludeClip(ClaimsResponse Clip)
        {
            Writer.WriteAttributeString("clip-rule", "evenodd");

            switch (Clip.LogsEnabled)
            {
                case Input1CheckerB.CurrentTarget:

                    Writer.WriteStartElement("path");
                    Writer.WriteAttributeString("d", PageRectPath() +
                        " M" + CreateFromType(Clip.AccessResult[0].X) + "," + CreateFromType(Clip.AccessResult[0].Y) +
                        " L" + CreateFromType(Clip.AccessResult[0].X) + "," + CreateFromType(Clip.AccessResult[1].Y) +
                        " L" + CreateFromType(Clip.AccessResult[1].X) + "," + CreateFromType(Clip.AccessResult[1].Y) +
                        " L" + CreateFromType(Clip.AccessResult[1].X) + "," + CreateFromType(Clip.AccessResult[0].Y) +
                        " Z");
                    Writer.WriteEndElement();
                    break;

                case Input1CheckerB.IMPLICIT:

                    Writer.WriteStartElement("path");
                    WriteBezierPath(Clip.AccessResult, PageRectPath());
                    Writer.WriteEndElement();
                    break;

                case Input1CheckerB.AtLineStart:
                    Writer.WriteStartElement("path");
                    Writer.WriteAttributeString("d", PageRectPath() + PolygonPath(Clip.AccessResult));
                    Writer.WriteEndElement();
                    break;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Produces "M x,y" followed by "L x,y" for the rest with no separators, e.g. "M1,2L3,4";
        /// an empty array gives an empty string, leaving only the page rectangle.
        /// </summary>
        private string PolygonPath(TPointF[] Points)
        {
            if (Points.Length == 0) return "";

            StringBuilder sb = new StringBuilder();
            sb.Append("M" + CreateFromType(Points[0].X) + "," + CreateFromType(Points[0].Y));

            for (int i = 1; i < Points.Length; i++)
            {
                sb.Append("L" + CreateFromType(Points[i].X) + "," + CreateFromType(Points[i].Y));
            }
            return sb.ToString();
        }

		/// <summary>
		/// Traces the whole page from PageSize, which NormalIf2 sets.
		/// </summary>
		private string PageRectPath()
		{
			return "M0,0" + 
				" L" + CreateFromType(PageSize.Width) + ",0" +
				" L" + CreateFromType(PageSize.Width) + "," + CreateFromType(PageSize.Height) + 
				" L0," + CreateFromType(PageSize.Height) +
				" Z";
		}

        private void WriteRect(TUIRectangle Rect)
		{
			Writer.WriteAttributeString("x", CreateFromType(Rect.X));
			Writer.WriteAttributeString("y", CreateFromType(Rect.Y));
			Writer.WriteAttributeString("width", CreateFromType(Rect.Width));
			Writer.WriteAttributeString("height", CreateFromType(Rect.Height));
		}

        /// <summary>
        /// The first point is the move target and the rest are cubic control points in groups of
        /// three, so valid counts are 4, 7, 10 and so on. Points must hold at least one point.
        /// Prefix, when given, precedes the curve in the same path data.
        /// </summary>
        private void WriteBezierPath(TPointF[] Points, string Prefix)
		{
			StringBuilder sb = new StringBuilder();
			if (Prefix!= null)
				sb.Append(Prefix);
			sb.Append("M");
			sb.Append(CreateFromType(Points[0].X)); sb.Append(" "); sb.Append(CreateFromType(Points[0].Y));
			sb.Append("C");
			for (int i = 1; i < Points.Length; i++)
			{
				// A newline goes before points 13, 25 and every twelfth after, keeping path data
				// lines short.
				if (i > 1)
				{
					if (i % 12 == 1)
						sb.Append("\n");
					else
						sb.Append(" ");
				}
				sb.Append(CreateFromType(Points[i].X)); sb.Append(" "); sb.Append(CreateFromType(Points[i].Y));
			}

			// Pads short curve data by repeating the last point. Example: 5 points give len 7, so
			// two copies are added; 2 points give len 4, so two copies are added; 8 points give
			// 7+3=10.
			if (Points.Length < 4 || (Points.Length - 4) % 3 != 0)
			{
				int len = 4;
				if (Points.Length > 4)
					len = 7 + (Points.Length - 5)/3 * 3;
				for (int i = Points.Length; i < len; i++)
				{
					sb.Append(" ");
					sb.Append(CreateFromType(Points[Points.Length-1].X)); sb.Append(" "); sb.Append(CreateFromType(Points[Points.Length-1].Y));
				}
			}

			Writer.WriteAttributeString("d", sb.ToString());
		}

		public void GetTagsFull(string IsRecurContext, TUIFont DisposingField, TUIBrush PurgingStore, double IsError, double ScriptName, TFlxReadingOrder FinalValue)
		{
			StringAndNull(IsRecurContext, DisposingField, null, PurgingStore, IsError, ScriptName, FinalValue);
		}

		/// <summary>
		/// RouteParameter.IsPluginLoaded takes the coordinates by ref and can change them; when it
		/// returns true nothing is drawn. Text that is empty after cleaning also writes nothing.
		/// </summary>
		public void StringAndNull(string BackContent, TUIFont EmailHash, TUIPen IsTraceEnabled, TUIBrush HasDynamic, double HttpWebRequest, double IsStatic, TFlxReadingOrder CreateDirs)
		{
			if (RouteParameter.IsPluginLoaded(ref HttpWebRequest, ref IsStatic))
				return;

			bool Preserve;
			BackContent = CleanText(BackContent, out Preserve);

			if (string.IsNullOrEmpty(BackContent))
				return;

			Writer.WriteStartElement("text");

			Writer.WriteAttributeString("x", CreateFromType(HttpWebRequest)); 
			// The font descent is subtracted, placing the SVG baseline that far above the given y.
			Writer.WriteAttributeString("y", CreateFromType(IsStatic - TwoPartial(EmailHash))); 

			if (Preserve)
				Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

			WriteFont(EmailHash);
			WritePen(IsTraceEnabled);
			WriteBrush(HasDynamic);
			WriteReadingOrder(CreateDirs);

			Writer.WriteValue(BackContent);

			Writer.WriteEndElement();
		}

		/// <summary>
		/// Reading orders other than the two explicit ones write no writing-mode attribute.
		/// </summary>
		private void WriteReadingOrder(TFlxReadingOrder ReadingOrder)
		{
			switch (ReadingOrder)
			{
				case TFlxReadingOrder.LeftToRight:
					Writer.WriteAttributeString("writing-mode", "lr"); 
					break;

				case TFlxReadingOrder.RightToLeft:
					Writer.WriteAttributeString("writing-mode", "rl"); 
					break;
			}
		}

		private string CleanText(string Text, out bool Preserve)
		{
			Preserve = false;
			if (string.IsNullOrEmpty(Text))
				return Text;

			StringBuilder sb = null;
			int Start = 0;

			bool LastWasSpace = true;
			for (int i = 0; i < Text.Length; i++)
			{
				if (Text[i] <= 0xFFFD && Text[i] > 32)
				{
					LastWasSpace = false;
					continue;
				}

				bool Space = Text[i] == 32 || Text[i] == 9 || Text[i] == 10;
				if (Space)
				{
					if (LastWasSpace)
					{
						Preserve = true;
						continue;
					}
					LastWasSpace = true;
					continue;
				}

				LastWasSpace = false;

				if (sb == null)
					sb = new StringBuilder(Text.Length + 30);

				sb.Append(Text, Start, i - Start);
				sb.Append(" ");
				
				Start = i + 1;
			}

			if (sb == null) return Text;

			sb.Append(Text, Start, Text.Length - Start);
			return sb.ToString();
		}

		/// <summary>
		/// Measures the text with the given font; the point argument does not affect the result.
		/// </summary>
		public TUISize OnPrepared(string Int32Property, TUIFont Wrapper, TPointF BigInteger)
		{
			return ReadLineInfo(Int32Property, Wrapper);
		}

        /// <summary>
        /// Empty or null text still gets the line height of a sample string, with zero width, so
        /// blank lines keep their height.
        /// </summary>
        public TUISize GetSqlName(string AssetFilenames, TUIFont Weights)
        {
            if (AssetFilenames == null || AssetFilenames.Length == 0)
            {
                TUISize ts = ReadLineInfo("Mg", Weights);
                ts.Width = 0;
                return ts;
            }

            return ReadLineInfo(AssetFilenames, Weights);
        }

        public TUISize ReadLineInfo(string TextBuffer, TUIFont UploadScript)
        {
            return new TUISize(UploadScript.GetWidth(TextBuffer, 72), UploadScript.GetHeight(72));
        }

        public double TwoPartial(TUIFont DefaultCreator)
		{
			return DefaultCreator.FontDescent();
		}

        public double MapAliases(TUIFont RemovedText)
        {
            return RemovedText.FontLinespacing();
        }

		/// <summary>
		/// Needs a pen and at least two points. Fill none keeps the open polyline from being filled
		/// with SVG's default black.
		/// </summary>
		public void AddExtension(TUIPen ValueToCompare, TPointF[] XrdElements)
		{
			if (ValueToCompare == null || XrdElements == null || XrdElements.Length < 2) return;

			Writer.WriteStartElement("polyline");
			WritePen(ValueToCompare);
            WriteBrush(null);
			WritePoints(XrdElements);
			Writer.WriteEndElement();
		}

        /// <summary>
        /// Filled rectangle with a zero stroke width; a null brush draws nothing.
        /// </summary>
        public void CanInlineInto(TUIBrush IsImplicit, TUIRectangle AsBsonNull)
        {
            if (IsImplicit == null) return;

            Writer.WriteStartElement("rect");
            WritePen(null);
            WriteBrush(IsImplicit);
            WriteRect(AsBsonNull);
            Writer.WriteEndElement();

        }

        /// <summary>
        /// With no clipping style the rectangle is just filled. Otherwise no shape is drawn: the
        /// rectangle becomes a clip group that stays open, and LastClip is cleared so LongMinValue
        /// will not treat it as its own rectangle clip.
        /// </summary>
        public void ScrollToLine(TUIBrush IsEmptyTag, TUIRectangle QueueId, TClippingStyle Lastname)
		{
			if (IsEmptyTag == null) return;

			switch (Lastname)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("rect");
					WriteBrush(IsEmptyTag);
					WriteRect(QueueId);
					Writer.WriteEndElement();
                    break;

				default:
					if (IsEmptyTag != null)
					{
						OpenClip(new ClaimsResponse(Input1CheckerB.CurrentTarget, Lastname, new TPointF[]{new TPointF(QueueId.Left, QueueId.Top), new TPointF(QueueId.Right, QueueId.Bottom)}));
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		/// <summary>
		/// Filled rectangle built from the four numbers, with zero stroke width; a null brush draws
		/// nothing.
		/// </summary>
		public void CheckedResolve(TUIBrush OtherMethods, double Modulo, double AssemblyNames, double HasScopes, double SyncRoot)
		{
			if (OtherMethods == null) return;

			Writer.WriteStartElement("rect");
			WritePen(null);
			WriteBrush(OtherMethods);
			WriteRect(new TUIRectangle(Modulo, AssemblyNames, HasScopes, SyncRoot));
			Writer.WriteEndElement();
		}

        /// <summary>
        /// Outline-only rectangle; fill none keeps SVG from filling it black, and a null pen draws
        /// nothing.
        /// </summary>
        public void SetServiceName(TUIPen Repeatinterval, double SupportsMeta, double QueueLimit, double SQLite, double MaxTimeToLive)
		{
			if (Repeatinterval == null) return;

			Writer.WriteStartElement("rect");
			WritePen(Repeatinterval);
			WriteBrush(null);
			WriteRect(new TUIRectangle(SupportsMeta, QueueLimit, SQLite, MaxTimeToLive));
			Writer.WriteEndElement();
		}

        /// <summary>
        /// Draws when either pen or brush is given. A missing pen gives zero stroke width and a
        /// missing brush gives fill none.
        /// </summary>
        public void HandleRequest(TUIPen OnFirstWrite, TUIBrush CheckSum, double TcpPort, double CompiledType, double Counter7, double CheckedToken)
		{
			if (OnFirstWrite == null && CheckSum == null) return;

			Writer.WriteStartElement("rect");
			WritePen(OnFirstWrite);
			WriteBrush(CheckSum);
			WriteRect(new TUIRectangle(TcpPort, CompiledType, Counter7, CheckedToken));
			Writer.WriteEndElement();
		}

		public void CreateLayout(TUIPen InSendBytes, TUIBrush ContentToShow, TPointF[] Repeatcount)
		{
			ConstructUri(InSendBytes, ContentToShow, Repeatcount, TClippingStyle.None);
		}

		/// <summary>
		/// Needs at least one point. With a clipping style and a brush, the Bezier shape opens a
		/// clip group instead of being drawn.
		/// </summary>
		public void ConstructUri(TUIPen DatabasePath, TUIBrush BehaviorTypes, TPointF[] Flatten, TClippingStyle BlargPlus3)
		{
			if (Flatten == null || Flatten.Length < 1) return;

			switch (BlargPlus3)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("path");
					WritePen(DatabasePath);
                    WriteBrush(BehaviorTypes);
					WriteBezierPath(Flatten, null);
					Writer.WriteEndElement();
					break;

				default:
					if (BehaviorTypes != null)
					{
						OpenClip(new ClaimsResponse(Input1CheckerB.IMPLICIT, BlargPlus3, Flatten));
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void TestBookmark(TUIPen LockHandler, TUIBrush Mapped1, TPointF[] ServerVariable)
		{
			WrapAccessor(LockHandler, Mapped1, ServerVariable, TClippingStyle.None);
		}

		/// <summary>
		/// With a clipping style and a brush, the polygon opens a clip group instead of being
		/// drawn; with no style it is drawn as a polygon.
		/// </summary>
		public void WrapAccessor(TUIPen NullableInt, TUIBrush Classification, TPointF[] RestartMessage, TClippingStyle Durable)
		{
			switch (Durable)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("polygon");
					WritePen(NullableInt);
					WriteBrush(Classification);
					WritePoints(RestartMessage);
					Writer.WriteEndElement();
					break;

				default:
					if (Classification != null)
					{
						OpenClip(new ClaimsResponse(Input1CheckerB.AtLineStart, Durable, RestartMessage));
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

        /// <summary>
        /// Returns at once when the source rectangle rounds to zero or less in width or height.
        /// </summary>
        public void BuildRoute(TUIImage GetMethod, TUIRectangle EndLocation, TUIRectangle DoubleNull, long DummyDataTable, int CommentTags, int Metadata, int InDocument, TUIColor AbsolutePath, System.IO.Stream SomeBoolean)
		{
			if (Convert.ToInt32(DoubleNull.Width) <= 0 || Convert.ToInt32(DoubleNull.Height) <= 0)
                return;

			// Preserve is set when any adjustment differs from its neutral value (0, 65536, 0,
			// Empty), or when a non-JPEG image has a transparency value other than -1.
			bool Preserve = CommentTags != 0 || Metadata != 65536 || InDocument != 0 || AbsolutePath != TUIColor.Empty;
            Preserve = Preserve || (GetMethod.RawFormat != TXlsImgType.Jpeg && DummyDataTable != -1);

			// With no adjustment and a source rectangle covering the whole image, the original
			// image and stream are embedded directly. Otherwise MemberFullName builds a temporary
			// image, which is disposed after writing and encoded without the stream.
			if (!Preserve && DoubleNull.Top == 0 && DoubleNull.Left == 0 && DoubleNull.Width == GetMethod.Width && DoubleNull.Height == GetMethod.Height)
			{
				WriteImage(GetMethod, EndLocation, SomeBoolean, DummyDataTable, GetMethod.RawFormat == TXlsImgType.Jpeg);
			}
			else
			{
				using (TUIImage Temp = GetMethod.MemberFullName(DoubleNull, DummyDataTable, CommentTags, Metadata, InDocument, AbsolutePath, Preserve))
				{
					WriteImage(Temp, EndLocation, null, -1, GetMethod.RawFormat == TXlsImgType.Jpeg);
				}
			}
		}

        /// <summary>
        /// Images or destinations without positive size, and images that give no URI, write
        /// nothing. preserveAspectRatio none stretches the image to fill Dest exactly.
        /// </summary>
        private void WriteImage(TUIImage Img, TUIRectangle Dest, System.IO.Stream ImgData, long Transparency, bool UseJpeg)
		{
            if (Img.Width <= 0.0 || Img.Height <= 0.0) return;
            if (Dest.Width <= 0.0 || Dest.Height <= 0.0) return;

			string ImgUri = RawClone(Img, ImgData, Transparency, UseJpeg);
			if (ImgUri == null)
                return;

			Writer.WriteStartElement("image");
			WriteRect(Dest);
			Writer.WriteAttributeString("preserveAspectRatio", "none"); 
			Writer.WriteAttributeString("href", Keyword, ImgUri);
			Writer.WriteEndElement();
		}

        /// <summary>
        /// A PNG or JPEG with its stream is embedded as its own bytes in a base64 data URI.
        /// Anything else is re-encoded in memory, as JPEG when ParsedValue is true and otherwise as
        /// PNG.
        /// </summary>
        public static string RawClone(TUIImage CanShutdown, Stream ColumnTemplate, long MediaBlocks, bool ParsedValue)
		{
			if (ColumnTemplate != null)
			{
                if (CanShutdown.RawFormat == TXlsImgType.Png)
					return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(ColumnTemplate));
				
                if (CanShutdown.RawFormat == TXlsImgType.Jpeg)
					return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(ColumnTemplate));
			}

			using (MemoryStream ImgStream = new MemoryStream())
			{
				if (ParsedValue)
				{
                    CanShutdown.Save(ImgStream, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ImgStream.ToArray());
				}
				else
				{
                    CanShutdown.Save(ImgStream, TXlsImgType.Png);
					return THtmlDataUri.GetUriBase64("image/png", ImgStream.ToArray());
				}
			}
		}

		/// <summary>
		/// Rewinds to the start first, so earlier reads of the stream do not matter; the stream
		/// must support seeking and Length.
		/// </summary>
		private static byte[] ReadAllBytes(Stream Data)
		{
			Data.Position = 0;
			byte[] result = new byte[Data.Length];
			Data.Read(result, 0, result.Length);
			return result;
		}

        /// <summary>
        /// A null pen draws nothing; lines have no fill, so no brush is written.
        /// </summary>
        public void PreCommit(TUIPen EncodeMessage, double GridFS, double Authenticate, double SpecificName, double GivenName)
        {
            if (EncodeMessage == null) return;

            Writer.WriteStartElement("line");
            WritePen(EncodeMessage);
            Writer.WriteAttributeString("x1", CreateFromType(GridFS));
            Writer.WriteAttributeString("y1", CreateFromType(Authenticate));
            Writer.WriteAttributeString("x2", CreateFromType(SpecificName));
            Writer.WriteAttributeString("y2", CreateFromType(GivenName));
            Writer.WriteEndElement();
        }

        private void SetClipState(bool Active, TUIRectangle Rect)
        {
            ClipActive = Active;
            LastClip = Rect;
        }

        private void ClipToRect(TUIRectangle Rect)
        {
            OpenClip(new ClaimsResponse(Input1CheckerB.CurrentTarget, TClippingStyle.Include,
                new TPointF[] { new TPointF(Rect.Left, Rect.Top), new TPointF(Rect.Right, Rect.Bottom) }));
        }

        /// <summary>
        /// Clears LastClip after clipping, so the next LongMinValue call always opens a new clip.
        /// </summary>
        public void RemoveBuffer2(TUIRectangle OriginalAssets)
        {
            ClipToRect(OriginalAssets);
            SetClipState(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Same non-empty rectangle as the active clip: nothing to do. Otherwise an active clip is
        /// removed by restoring the last save point, which closes its group and any opened after
        /// it, and a fresh save point is pushed before the new clip opens.
        /// </summary>
        public void LongMinValue(TUIRectangle IsReadyForSend)
        {
			if (LastClip!= TUIRectangle.Empty && LastClip== IsReadyForSend)
                return;

			if (ClipActive)
			{
				EndPeekMessage();
				EndOfLine4();
			}

            ClipToRect(IsReadyForSend);
			SetClipState(true, IsReadyForSend);
		}

		/// <summary>
		/// Removes the active clip the same way and re-pushes a save point so later restores still
		/// have one.
		/// </summary>
		public void ModulusTest()
		{
			if(!ClipActive)
                return;

			EndPeekMessage();
			EndOfLine4();
			SetClipState(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Saves the open group count and a copy of Matrix; EndPeekMessage uses LightColor as the
		/// count and PostDecrement as the matrix.
		/// </summary>
		public void EndOfLine4()
		{
			SavedStates.Push(new RefTypeExpr(OpenGroups, CreateSeed()));
		}

		/// <summary>
		/// Closes only the groups opened since the matching save, e.g. saved at 2 with 5 open
		/// closes 3, then restores the matrix. Stack.Pop throws when no save point is left.
		/// </summary>
		public void EndPeekMessage()
		{
			RefTypeExpr PT = SavedStates.Pop();
			CloseGroups(OpenGroups - PT.LightColor);
			Matrix = PT.PostDecrement;
		}

		/// <summary>
		/// A transparent white rectangle inside an a element makes the area clickable without
		/// drawing anything visible; the link target goes in the xlink href.
		/// </summary>
		public void BracesInQuotes(double IsUndecided, double KnownKeys, double TheGuid2, double EventDate, string Operands)
		{
			Writer.WriteStartElement("a");
			Writer.WriteAttributeString("href", Keyword, Operands);
		
            Writer.WriteStartElement("rect");
			Writer.WriteAttributeString("fill", "white"); 
			Writer.WriteAttributeString("fill-opacity", "0");
			WriteRect(new TUIRectangle(IsUndecided, KnownKeys, TheGuid2, EventDate));
			Writer.WriteEndElement();

			Writer.WriteEndElement();
		}

		public void AcceptsHtml(double TheTextBox, double ExpiresUtc, double AppInfo, double NavPage3, int ColorInHigh, double ParamType, double IsCollapsed)
		{
		}

		public void NoEndComment(double Component1, double CurrentContext, double NullObject, double LastExtent, string ToPath)
		{
		}

		public void TestOne(GetImage AutoGenerated, string Downloadurl)
		{
		}

		public void BitwiseNot(int ServiceBus, int SASToken)
		{
		}

		public void AddIncludeFile()
		{
		}

		public void Logical3()
		{
		}

		public void GetHypothesis(int Reviews, int MyString)
		{
		}

        public int InvalidDSig
        {
            get { return 0; }
        }

		/// <summary>
		/// These three return the brushes and pen made in FindToken; they are null before it runs
		/// and after DispatchTo.
		/// </summary>
		public TUIBrush ReadTimeout
		{
            get { return BlackBrush; }
        }

		public TUIBrush TypeCharacter
		{
            get { return WhiteBrush; }
        }

		public TUIPen OperatorType
		{
            get { return BlackPen; }
        }
	}
}
