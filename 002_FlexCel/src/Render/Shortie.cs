/*
 * Writes a drawing as SVG through an XmlWriter. Each drawing call becomes an element: rect, path,
 * polygon, polyline, line, text, image or a link. ToSteps sets default brushes, an identity matrix
 * and a first saved state. GetBehaviors opens the svg root, drawing calls follow, and FlushLog
 * closes every open group, writes the collected clip paths and pattern fills into defs, and closes
 * the root. Transform and clip calls open g elements that stay open, and m_Matrix mirrors the
 * transforms. A stack of saved states (open-group count plus matrix) lets a restore close the
 * groups opened since the matching save and bring back the matrix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class Shortie: LocalBinding
	{
		/// <summary>
		/// Every element goes straight to this writer, so start and end calls must stay balanced
		/// across methods.
		/// </summary>
		private XmlWriter m_Writer;
		/// <summary>
		/// Rectangle of the active rectangular clip from GetWatermark. It is Empty when the clip
		/// came from a shape or from GetTextLine, or when no clip is active.
		/// </summary>
		private TUIRectangle m_ClipRect = TUIRectangle.Empty;
		private TUISize m_Size;
		/// <summary>
		/// True while a clip group opened by a clip call is still open, so the next clip change or
		/// ComputeFlags knows it must close it through a restore.
		/// </summary>
		private bool m_HasClip;
		private TUIBrush m_DefaultBrush;
		private TUIBrush m_DefaultBackBrush;
		private TUIPen m_DefaultPen;
		/// <summary>
		/// Number of g elements (transform or clip groups) written but not yet closed.
		/// </summary>
		private int m_OpenGroups;
		/// <summary>
		/// Saved states pushed by ToDictionaries and popped by FindAndRemove. Each holds the group
		/// count and a matrix copy from the time of the save.
		/// </summary>
		private Stack<StringExpr> m_GroupStack = new Stack<StringExpr>();
		/// <summary>
		/// Clip shapes that get ids while drawing and are written as clipPath elements in defs by
		/// FlushLog.
		/// </summary>
		private JsonMessage m_ClipPaths;
		/// <summary>
		/// Gradient, texture and hatch fills that get ids while drawing and are written into defs
		/// by FlushLog.
		/// </summary>
		private GradientTool m_Fills;
		private bool m_IsHyperlink;
		/// <summary>
		/// Affine matrix {a, b, c, d, e, f}. It maps (x, y) to (a*x + c*y + e, b*x + d*y + f), the
		/// same order SVG uses for matrix().
		/// </summary>
		private double[] m_Matrix;
		internal const string xLink = "http://www.w3.org/1999/xlink";
		private const string svg = "http://www.w3.org/2000/svg";

		internal Shortie(XmlWriter xmlWriter, string imageFileName, bool isHyperlink)
		{
			m_Writer = xmlWriter;
			m_ClipPaths = new JsonMessage(imageFileName);
			m_Fills = new GradientTool(imageFileName);
			m_IsHyperlink = isHyperlink;
		}

		/// <summary>
		/// Must run before any drawing or save call. It creates the matrix that ToDictionaries
		/// copies, and it pushes the first saved state that GetWatermark and ComputeFlags later pop
		/// and push again.
		/// </summary>
		public void ToSteps()
		{
			m_DefaultBrush = TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			m_DefaultBackBrush = TUISolidBrush.Create(FlexCel.Core.Colors.White);
			m_DefaultPen = TUIPen.Create(FlexCel.Core.Colors.Black);
			m_OpenGroups = 0;
			// Identity matrix. It has to exist before ToDictionaries, which clones it.
			m_Matrix = new double[] {1, 0, 0, 1, 0, 0};
			ToDictionaries();
		}

		/// <summary>
		/// Disposes the default pen and brushes and sets them to null, so a second call does
		/// nothing and the default properties return null afterwards.
		/// </summary>
		public void GetLastEpoch()
		{
			if(m_DefaultBrush != null) m_DefaultBrush.Dispose();
			m_DefaultBrush = null;

			if (m_DefaultBackBrush != null) m_DefaultBackBrush.Dispose();
			m_DefaultBackBrush = null;

			if (m_DefaultPen != null) m_DefaultPen.Dispose();
			m_DefaultPen = null;
		}

		/// <summary>
		/// Opens the svg root that FlushLog closes. A caller attribute with no namespace and the
		/// name version, viewBox, width or height replaces the default. A namespaced attribute with
		/// the same name does not.
		/// </summary>
		public void GetBehaviors(string Title, string Description, TUISize Size, IEnumerable<TSVGAttribute> Atts)
		{
			m_Size = Size;
			m_Writer.WriteStartElement("svg", svg);
			m_Writer.WriteAttributeString("xmlns", "xlink", null, xLink);
			if (!HasAttribute(Atts, "version")) m_Writer.WriteAttributeString("version", "1.1");
			// The viewBox is in plain units and width and height are in pt, so one user unit is
			// one point. For example, a size of 595.276 by 841.89 gives viewBox "0 0 595.276
			// 841.89" and width "595.276pt".
			if (!HasAttribute(Atts, "viewBox")) m_Writer.WriteAttributeString("viewBox", "0 0 " + WaitForPause(Size.Width) + " " + WaitForPause(Size.Height));
			if (!HasAttribute(Atts, "width")) m_Writer.WriteAttributeString("width", WaitForPause(Size.Width) + "pt");
			if (!HasAttribute(Atts, "height")) m_Writer.WriteAttributeString("height", WaitForPause(Size.Height) + "pt");
			// Caller attributes come after the defaults. They are written with (name, namespace,
			// value), so a null namespace gives a plain attribute.
			if (Atts != null) foreach(TSVGAttribute att in Atts) m_Writer.WriteAttributeString(att.Name, att.Namespace, att.Value);

			if(!string.IsNullOrEmpty(Title)) m_Writer.WriteElementString("title", Title);

			if(!string.IsNullOrEmpty(Description)) m_Writer.WriteElementString("desc", Description);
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
		/// Closing every open group first puts defs directly under svg. Url references written
		/// earlier resolve to these later definitions because SVG allows forward references to ids.
		/// </summary>
		public void FlushLog()
		{
			CloseGroups(m_OpenGroups);

			// Defs is written only when at least one clip path or fill was collected.
			if(m_ClipPaths.MTA2STA > 0 || m_Fills.Suspended > 0)
			{
				m_Writer.WriteStartElement("defs");
				WriteClipPaths();
				WriteFills();
				m_Writer.WriteEndElement();
			}

			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Writes Count end tags and lowers the group count. It relies on the writer's innermost
		/// open elements being exactly these groups.
		/// </summary>
		private void CloseGroups(int Count)
		{
			for (int i = 0; i < Count; i++)
			{
				m_Writer.WriteEndElement();
			}
			m_OpenGroups -= Count;
		}

		/// <summary>
		/// Returns the clip rectangle from GetWatermark, or Empty when no rectangular clip is
		/// recorded.
		/// </summary>
		public TUIRectangle RegistrantName { get { return m_ClipRect; } }

		/// <summary>
		/// Applies translate(dx, dy) after the current transform, so only e and f change. From
		/// identity, translating by (10, 5) gives e = 10 and f = 5.
		/// </summary>
		private void TranslateMatrix(double dx, double dy)
		{
			m_Matrix[4] += dx * m_Matrix[0] + dy * m_Matrix[2];
			m_Matrix[5] += dx * m_Matrix[1] + dy * m_Matrix[3];
		}

		/// <summary>
		/// Applies a rotation after the current transform by replacing both columns. tmp holds the
		/// new first column value because the old one is still needed to compute the second column.
		/// </summary>
		private void RotateMatrix(double cosAng, double sinAng)
		{
			double tmp;
			for (int i = 0; i < 2; i++)
			{
				tmp = m_Matrix[i] * cosAng + m_Matrix[2 + i] * sinAng;
				m_Matrix[2 + i] = -m_Matrix[i] * sinAng + m_Matrix[2 + i] * cosAng;
				m_Matrix[i] = tmp;
			}
		}

		/// <summary>
		/// The SVG rotate and the matrix both take -ang, so the matrix used by ProcessLogin stays
		/// in step with the drawn output. The matrix steps follow the same translate, rotate,
		/// translate-back order as the transform string.
		/// </summary>
		public void GetLoginUrl(double cx, double cy, double ang)
		{
			m_Writer.WriteStartElement("g");
			m_OpenGroups++;
			m_Writer.WriteAttributeString("transform", "translate(" + WaitForPause(cx) + "," + WaitForPause(cy) + ") rotate(" + WaitForPause(-ang) + ") translate(" + WaitForPause(-cx) + "," + WaitForPause(-cy) + ")");

			// The angle is negated to match rotate(-ang). For ang = 90, cos = 0 and sin = -1, so
			// from identity a = 0, b = -1, c = 1, d = 0, and the point (1, 0) maps to (0, -1).
			double arad = -ang * Math.PI / 180.0;
			double cosAng = Math.Cos(arad);
			double sinAng = Math.Sin(arad);

			TranslateMatrix(cx, cy);
			RotateMatrix(cosAng, sinAng);
			TranslateMatrix(-cx, -cy);
		}

		/// <summary>
		/// Scales by (wp, hp) around (cx, cy). With cx = cy = 10 and a factor of 2, the matrix ends
		/// with a = d = 2 and e = f = -10, so (10, 10) stays put and (11, 10) maps to (12, 10).
		/// </summary>
		public void BindCommand(double cx, double cy, double wp, double hp)
		{
			m_Writer.WriteStartElement("g");
			m_OpenGroups++;
			m_Writer.WriteAttributeString("transform", "translate(" + WaitForPause(cx) + "," + WaitForPause(cy) +") scale(" + WaitForPause(wp) + "," + WaitForPause(hp) + ") translate(" + WaitForPause(-cx) + "," + WaitForPause(-cy) +")");

			TranslateMatrix(cx, cy);
			ScaleMatrix(wp, hp);
			TranslateMatrix(-cx, -cy);
		}

		/// <summary>
		/// Scales about the origin, so translations already in the matrix are unchanged and only
		/// the a, b, c and d columns grow.
		/// </summary>
		public void TestInstance(double wp, double hp)
		{
			m_Writer.WriteStartElement("g");
			m_OpenGroups++;
			m_Writer.WriteAttributeString("transform", "scale(" + WaitForPause(wp) + "," + WaitForPause(hp) + ")");

			ScaleMatrix(wp, hp);
		}

		/// <summary>
		/// Scales the x column by wp and the y column by hp, which applies the scale after the
		/// current transform.
		/// </summary>
		private void ScaleMatrix(double wp, double hp)
		{
			m_Matrix[0] *= wp;
			m_Matrix[1] *= wp;
			m_Matrix[2] *= hp;
			m_Matrix[3] *= hp;
		}

		/// <summary>
		/// Maps a point through the current matrix to the coordinates it will have in the svg
		/// output.
		/// </summary>
		public TPointF ProcessLogin(TPointF Tp)
		{
			return CanDrag(Tp, m_Matrix);
		}

		public TPointF CanDrag(TPointF Tp, double[] TempM)
		{
			return new TPointF(TempM[0] * Tp.X + TempM[2] * Tp.Y + TempM[4],
								TempM[1] * Tp.X + TempM[3] * Tp.Y + TempM[5]);
		}

		/// <summary>
		/// Public save. It pairs with ImportLessFile, which closes every group opened since this
		/// call and restores the matrix.
		/// </summary>
		public void AddAttribute()
		{
			ToDictionaries();
		}

		public void ImportLessFile()
		{
			FindAndRemove();
		}

		/// <summary>
		/// Returns a copy, because m_Matrix is changed in place and a saved state has to keep its
		/// own values.
		/// </summary>
		public double[] FixRootDest()
		{
			return (double[]) m_Matrix.Clone();
		}

		/// <summary>
		/// Writes at most four decimals with a dot separator, whatever the current culture. For
		/// example, 1.23456 becomes "1.2346" and 2.0 becomes "2".
		/// </summary>
		public static string WaitForPause(double value)
		{
			return value.ToString("0.####", CultureInfo.InvariantCulture);
		}

		public static string EmitEquality(TUIColor color)
		{
			return THtmlColors.GetColor(color);
		}

		/// <summary>
		/// Dash lengths are absolute user units and are not scaled by pen width. A style not listed
		/// returns empty, and the stroke stays solid.
		/// </summary>
		private string GetDashArray(TUIDashStyle dash)
		{
			switch (dash)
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

		private void WriteStroke(TUIPen Pen)
		{
			// A null pen writes stroke-width 0, which hides any inherited stroke without writing
			// stroke="none".
			if (Pen == null)
			{
				m_Writer.WriteAttributeString("stroke-width", "0");
				return;
			}
			m_Writer.WriteAttributeString("stroke", EmitEquality(Pen.Color));
			// Alpha 0..255 becomes opacity 0..1. For example, A = 128 gives "0.502".
			m_Writer.WriteAttributeString("stroke-opacity", WaitForPause(Pen.Color.A / 255.0));
			m_Writer.WriteAttributeString("stroke-width", WaitForPause(Pen.Width));

			string dash = GetDashArray(Pen.DashStyle);
			if(!string.IsNullOrEmpty(dash)) m_Writer.WriteAttributeString("stroke-dasharray", dash);
		}

		private void WriteFont(TUIFont font, TUITextDecoration FontInfo)
		{
			m_Writer.WriteAttributeString("font-family", font.Name);
			if (font.Italic) m_Writer.WriteAttributeString("font-style", "italic");
			if (font.Bold) m_Writer.WriteAttributeString("font-weight", "bold");
			// A px value in SVG is one user unit, and the viewBox makes a user unit one point, so
			// the size in points is written with px.
			m_Writer.WriteAttributeString("font-size", WaitForPause(font.SizeInPoints) + "px");

			string underline = "";
			// Single and Double both give "underline". A strikeout adds "line-through", so both
			// together give "underline line-through".
			switch (FontInfo.Underline)
			{
				case TUIUnderline.Single:
					underline = "underline";
					break;

				case TUIUnderline.Double:
					underline = "underline";
					break;
			}

			if (FontInfo.Strikeout != TStrikeout.None)
			{
				if (underline != "") underline += " ";
				underline += "line-through";
			}

			if (underline != "")
				m_Writer.WriteAttributeString("text-decoration", underline);
		}

		/// <summary>
		/// Solid brushes become a color and an opacity. Gradient, texture and hatch brushes are
		/// collected in m_Fills and referenced by url(#id). Null or any other brush gives fill
		/// none.
		/// </summary>
		private void WriteFill(TUIBrush Brush)
		{
			TUISolidBrush solidBrush = Brush as TUISolidBrush;
			if (solidBrush != null)
			{
				WriteSolidFill(solidBrush.Color);
				return;
			}

			TUILinearGradientBrush lBrush = Brush as TUILinearGradientBrush;
			if (lBrush != null)
			{
				string imgId = m_Fills.MakeOptions(lBrush);
				m_Writer.WriteAttributeString("fill", "url(#" + imgId + ")");
				return;
			}

			TUIPathGradientBrush pBrush = Brush as TUIPathGradientBrush;
			if (pBrush != null)
			{
				string imgId = m_Fills.SetValidator(pBrush);
				m_Writer.WriteAttributeString("fill", "url(#" + imgId + ")");
				return;
			}

			TUITextureBrush tBrush = Brush as TUITextureBrush;
			if (tBrush != null)
			{
				string imgId = m_Fills.CheckExists(tBrush);
				m_Writer.WriteAttributeString("fill", "url(#" + imgId + ")");
				return;
			}

			TUIHatchBrush hBrush = Brush as TUIHatchBrush;
			if (hBrush != null)
			{
				string imgId = m_Fills.GetNodeSeq(hBrush);
				m_Writer.WriteAttributeString("fill", "url(#" + imgId + ")");
				return;
			}


			m_Writer.WriteAttributeString("fill", "none");
		}

		private void WriteSolidFill(TUIColor Color)
		{
			m_Writer.WriteAttributeString("fill", EmitEquality(Color));
			m_Writer.WriteAttributeString("fill-opacity", WaitForPause(Color.A / 255.0));
		}

		/// <summary>
		/// Writes each collected fill as an element of the stored type with its attributes and
		/// child elements. The id comes from GetModule(i + 1), so a url written by WriteFill only
		/// resolves if that one-based numbering matches the id it received.
		/// </summary>
		private void WriteFills()
		{
			for (int i = 0; i < m_Fills.Suspended; i++)
			{
				Router1 shader = m_Fills[i];
				m_Writer.WriteStartElement(shader.InvalidRange.TypeArgs);
				m_Writer.WriteAttributeString("id", m_Fills.GetModule(i + 1));

				foreach (JConstructor attr in shader.InvalidRange.NotHandled)
				{
					m_Writer.WriteAttributeString(attr.ParseFloat(), attr.LookupMethod(), attr.IsInPartial());
				}

				foreach (SpriteWriter tr in shader.TokenSecret)
				{
					m_Writer.WriteStartElement(tr.TypeArgs);
					foreach (JConstructor attr in tr.NotHandled)
					{
						m_Writer.WriteAttributeString(attr.ParseFloat(), attr.LookupMethod(), attr.IsInPartial());
					}
					m_Writer.WriteEndElement();
				}

				m_Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the points as "x,y" pairs separated by spaces. For example, (0, 0) and (10, 5)
		/// give "0,0 10,5".
		/// </summary>
		private void WritePoints(TPointF[] Points)
		{
			StringBuilder points = new StringBuilder();
			for (int i = 0; i < Points.Length; i++)
			{
				if (i > 0) points.Append(" ");
				points.Append(WaitForPause(Points[i].X));
				points.Append(",");
				points.Append(WaitForPause(Points[i].Y));

			}
			m_Writer.WriteAttributeString("points", points.ToString());
		}

		/// <summary>
		/// Opens a g that clips to the shape and counts it as open. Everything drawn until a
		/// restore closes it is clipped.
		/// </summary>
		private void OpenClipGroup(WackyPerson Shape)
		{
			string id = m_ClipPaths.NotEmptyGuid(Shape);
			m_Writer.WriteStartElement("g");
			m_OpenGroups++;
			m_Writer.WriteAttributeString("clip-path", "url(#" + id + ")");
		}

		/// <summary>
		/// Writes one clipPath per collected shape. A shape with style None produces an empty
		/// clipPath element.
		/// </summary>
		private void WriteClipPaths()
		{
			for (int i = 0; i < m_ClipPaths.MTA2STA; i++)
			{
				WackyPerson cp = m_ClipPaths[i];
				m_Writer.WriteStartElement("clipPath");
				m_Writer.WriteAttributeString("id", m_ClipPaths.Wildcards(i + 1));
				
				switch(cp.MaxSize)
				{
					case TClippingStyle.Include:
						WriteIncludeClip(cp);
						break;

					case TClippingStyle.Exclude:
						WriteExcludeClip(cp);
						break;

					case TClippingStyle.None:
						break;
				}
				
				m_Writer.WriteEndElement();
			}
		}

		private void WriteIncludeClip(WackyPerson Clip)
		{
			switch (Clip.Register)
			{
				case TypeOfField.CorBreakpoints:
					m_Writer.WriteStartElement("rect");
					// The two points are the top-left and bottom-right corners, as built by
					// ClipToRect and ArrayBoolean.
					WriteRectAttributes(TUIRectangle.FromLTRB(Clip.Comment[0][0].X,  Clip.Comment[0][0].Y, Clip.Comment[0][1].X, Clip.Comment[0][1].Y));
					m_Writer.WriteEndElement();
					return;
				
				case TypeOfField.UiDispatcher:
					m_Writer.WriteStartElement("path");
					StringBuilder sb = new StringBuilder();
					string Separator = null;

					for (int i = 0; i < Clip.Comment.Length; i++)
					{
						// Null or empty subpaths are skipped, and the separator is only written
						// once a subpath has been appended.
						if (Clip.Comment[i] == null || Clip.Comment[i].Length < 1) continue;
						AppendBezierPath(ref sb, Clip.Comment[i], Separator);
						Separator = " ";
					}
					m_Writer.WriteAttributeString("d", sb.ToString());

					m_Writer.WriteEndElement();
					return;

				// Polygon data is in the first point array only.
				case TypeOfField.JsonEncoded:
					m_Writer.WriteStartElement("polygon");
					WritePoints(Clip.Comment[0]);
					m_Writer.WriteEndElement();
					return;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}

		/// <summary>
		/// evenodd over the full-page rectangle plus the shape makes the shape a hole. The clip
		/// then keeps everything except the shape. In the path case the page rectangle is written
		/// once, before the first subpath, so that the subpaths stay holes under the same rule.
		/// </summary>
		private void WriteExcludeClip(WackyPerson Clip)
		{
			// Written on the clipPath element itself, before its child. clip-rule is inherited, so
			// it applies to the path.
			m_Writer.WriteAttributeString("clip-rule", "evenodd");
			switch (Clip.Register)
			{
				// With a 100 by 50 page and corners (10, 10) and (20, 20), d is "M0,0 L100,0
				// L100,50 L0,50 Z M10,10 L10,20 L20,20 L20,10 Z". Winding direction does not
				// matter under evenodd.
				case TypeOfField.CorBreakpoints:
					m_Writer.WriteStartElement("path");
					m_Writer.WriteAttributeString("d", FullPagePath()
						+ " M" + WaitForPause(Clip.Comment[0][0].X) + "," + WaitForPause(Clip.Comment[0][0].Y)
						+ " L" + WaitForPause(Clip.Comment[0][0].X) + "," + WaitForPause(Clip.Comment[0][1].Y)
						+ " L" + WaitForPause(Clip.Comment[0][1].X) + "," + WaitForPause(Clip.Comment[0][1].Y)
						+ " L" + WaitForPause(Clip.Comment[0][1].X) + "," + WaitForPause(Clip.Comment[0][0].Y) + " Z");
					m_Writer.WriteEndElement();
					return;

				case TypeOfField.UiDispatcher:
					m_Writer.WriteStartElement("path");
					StringBuilder sb = new StringBuilder();
					string Separator = FullPagePath();

					for (int i = 0; i < Clip.Comment.Length; i++)
					{
						if (Clip.Comment[i] == null || Clip.Comment[i].Length < 1) continue;
						AppendBezierPath(ref sb, Clip.Comment[i], Separator);
						Separator = " ";
					}
					m_Writer.WriteAttributeString("d", sb.ToString());

					m_Writer.WriteEndElement();
					return;

				case TypeOfField.JsonEncoded:
					m_Writer.WriteStartElement("path");
					// The polygon starts with M, so it can follow the page path's Z without a
					// separator. An empty polygon leaves only the page rectangle, so nothing is
					// clipped away.
					m_Writer.WriteAttributeString("d", FullPagePath() + PolygonPath(Clip.Comment[0]));
					m_Writer.WriteEndElement();
					return;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}

		/// <summary>
		/// Builds M for the first point and L for each other point, with no closing Z. Returns
		/// empty for no points.
		/// </summary>
		private string PolygonPath(TPointF[] Points)
		{
			if (Points.Length == 0) return "";

			StringBuilder sb = new StringBuilder();
			sb.Append("M" + WaitForPause(Points[0].X) + "," + WaitForPause(Points[0].Y));
			for (int i = 1; i < Points.Length; i++)
			{
				sb.Append("L" + WaitForPause(Points[i].X) + "," + WaitForPause(Points[i].Y));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Traces the page rectangle from m_Size, so GetBehaviors must have set the size before
		/// defs are written.
		/// </summary>
		private string FullPagePath()
		{
			return "M0,0" + " L" + WaitForPause(m_Size.Width) + ",0"
				  + " L" + WaitForPause(m_Size.Width) + "," + WaitForPause(m_Size.Height)
				  + " L0," + WaitForPause(m_Size.Height) + " Z";
		}

		private void WriteRectAttributes(TUIRectangle Rect)
		{
			m_Writer.WriteAttributeString("x", WaitForPause(Rect.X));
			m_Writer.WriteAttributeString("y", WaitForPause(Rect.Y));
			m_Writer.WriteAttributeString("width", WaitForPause(Rect.Width));
			m_Writer.WriteAttributeString("height", WaitForPause(Rect.Height));
		}
		
		/// <summary>
		/// The first point is the start, and every three points after it form one cubic segment
		/// under a single C, which SVG repeats implicitly. The points array must not be empty.
		/// </summary>
		private void AppendBezierPath(ref StringBuilder s, TPointF[] points, string Separator)
		{
			if(Separator != null)
				s.Append(Separator);

			s.Append("M");
			s.Append(WaitForPause(points[0].X));
			s.Append(" ");
			s.Append(WaitForPause(points[0].Y));
			s.Append("C");

			for (int i = 1; i < points.Length; i++)
			{
				if (i > 1)
				{
					// Starts a new line before points 13, 25, 37 and so on, to keep the path data
					// lines short. A newline is valid whitespace in path data.
					if (i % 12 == 1)
						s.Append("\n");
					else
						s.Append(" ");
				}
				s.Append(WaitForPause(points[i].X));
				s.Append(" ");
				s.Append(WaitForPause(points[i].Y));
			}

			// Pads with copies of the last point until the points after the start are a multiple
			// of three. For example, 5 points gives imax = 7 and adds 2 copies, 6 points adds 1
			// copy, and 2 points adds 2 copies to reach 4.
			if (points.Length < 4 || (points.Length - 4) % 3 != 0)
			{
				int imax = 4;
				if (points.Length > imax)
				{
					imax = 7 + ((points.Length-5)/3) * 3;
				}
				for (int i = points.Length; i < imax; i++)
				{
					s.Append(" ");
					s.Append(WaitForPause(points[points.Length - 1].X));
					s.Append(" ");
					s.Append(WaitForPause(points[points.Length - 1].Y));
				}
			}

		}

		public void GetLog(NumberExpr Txt, TUIFont Font, TUITextDecoration FontInfo, TUIBrush Brush, ref double CurrX, double CurrY, bool AdvanceX, double TextWidth, ParentType HAlign)
		{
			Project(Txt, Font, FontInfo, null, Brush, ref CurrX, CurrY, AdvanceX, TextWidth, HAlign);
		}

		public void Project(NumberExpr Txt, TUIFont Font, TUITextDecoration FontInfo, TUIPen Pen, TUIBrush Brush, ref double CurrX, double CurrY, bool AdvanceX, double TextWidth, ParentType HAlign)
		{
			// Nothing is written when SafeDictionary.ClassNameTest returns true for the position.
			if (SafeDictionary.ClassNameTest(CurrX, CurrY)) return;

			TFlxReadingOrder ReadingOrder = Txt.ParseXml();

			if (string.IsNullOrEmpty(Txt.RetType.Value)) return;

			// Newlines are removed so the text element holds a single line.
			string text = Txt.RetType.Value.Replace("\n", "");
			double x0 = CurrX;
			// For right-to-left text, x is the right edge, CurrX + TextWidth, and direction rtl
			// makes the text run leftward from there.
			if (ReadingOrder == TFlxReadingOrder.RightToLeft)
				x0 = CurrX + TextWidth;

			m_Writer.WriteStartElement("text");
			m_Writer.WriteAttributeString("x", WaitForPause(x0));
			// SVG places text by its baseline, so y is CurrY moved up by the font descent.
			double y0 = CurrY - ListAll(Font);
			m_Writer.WriteAttributeString("y", WaitForPause(y0));

			// Plain text, or text with no HAlign to resolve run fonts, is written as one run
			// directly in the text element.
			if(Txt.RetType.RTFRunCount == 0 || HAlign == null)
			{
				WriteTextRun(text, Font, FontInfo, Pen, Brush, ReadingOrder, y0, y0);
				m_Writer.WriteEndElement();
				if (AdvanceX) CurrX += MakeGeneric(SetAutoIncPK(Txt, Font, new TPointF(x0, CurrY), HAlign).Width, ReadingOrder);
				return;
			}
			
			WriteDirection(ReadingOrder);
			double ybase = y0;
			
			// Each rich run becomes a tspan. ybase holds the previous run's y, because a y on a
			// tspan persists for the following tspans.
			Txt.PathFor(false, (RunText, RunFont) =>
			{
				m_Writer.WriteStartElement("tspan");
				if (RunFont == null)
				{
					WriteTextRun(RunText, Font, FontInfo, Pen, Brush, ReadingOrder, y0, ybase);
					// After a shifted run, the next plain run's y0 differs from ybase, so
					// WriteTextRun writes y0 again and returns to the baseline.
					ybase = y0;
				}
				else
				{
					var runUIFont = HAlign.IsKeywordRole(RunFont);
					var runDecoration = HAlign.GossipTimeout(RunFont);
					// The run brush is only read while its fill attributes are written, so
					// disposing it right after the run is fine.
					using (TUIBrush RunBrush = TUISolidBrush.Create(HAlign.PendingWrites(RunFont.Color)))
					{
						double y1 = HAlign.Namespaces(runUIFont, RunFont.Style) - ListAll(runUIFont);
						WriteTextRun(RunText, runUIFont, runDecoration, Pen, RunBrush, ReadingOrder, y1, ybase);
						ybase = y1;
					}
				}

				m_Writer.WriteEndElement();
			});


			m_Writer.WriteEndElement();
			// The advance is measured with the base Font for the whole text and is negated for
			// right-to-left text, so CurrX moves leftward in that case.
			if (AdvanceX) CurrX += MakeGeneric(SetAutoIncPK(Txt, Font, new TPointF(x0, CurrY), HAlign).Width, ReadingOrder);
		}

		/// <summary>
		/// All attributes go before WriteValue, because XmlWriter does not accept attributes after
		/// element content.
		/// </summary>
		private void WriteTextRun(string text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, TFlxReadingOrder readingOrder, double y, double baseY)
		{
			bool preserveSpace;
			string normalized = NormalizeWhitespace(text, out preserveSpace);

			if (y != baseY) m_Writer.WriteAttributeString("y", WaitForPause(y));
			// Passing the XML namespace makes this come out as xml:space. NormalizeWhitespace asks
			// for it when leading or repeated whitespace must survive SVG's default whitespace
			// handling.
			if (preserveSpace) m_Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

			WriteFont(font, decoration);
			WriteStroke(pen);
			WriteFill(brush);
			WriteDirection(readingOrder);

			m_Writer.WriteValue(normalized);
		}

		public double MakeGeneric(double value, TFlxReadingOrder readingOrder)
		{
			if (readingOrder == TFlxReadingOrder.RightToLeft) return -value;
			return value;
		}

		private void WriteDirection(TFlxReadingOrder readingOrder)
		{
			switch (readingOrder)
			{
				case TFlxReadingOrder.Context:
				case TFlxReadingOrder.LeftToRight:
					return;

				case TFlxReadingOrder.RightToLeft:
					m_Writer.WriteAttributeString("direction", "rtl");
					m_Writer.WriteAttributeString("dir", "rtl");
					return;
			}
		}

		/// <summary>
		/// Replaces each control character other than tab, space and newline, and each character
		/// above U+FFFD, with a space. XML 1.0 rejects most of these. preserveSpace is set when
		/// tab, space or newline starts the text or follows another of them. For example, " a" and
		/// "a  b" set it, and "a\rb" becomes "a b".
		/// </summary>
		private string NormalizeWhitespace(string text, out bool preserveSpace)
		{
			preserveSpace = false;
			if (string.IsNullOrEmpty(text)) return text;

			StringBuilder result = null;
			int start = 0;
			bool afterWhiteSpace = true;

			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] > 0xFFFD || text[i] <= 32)
				{
					if (text[i] == '\t' || text[i] == ' ' || text[i] == '\n')
					{
						// afterWhiteSpace starts as true, so whitespace at the very start counts
						// as leading.
						if (afterWhiteSpace)
						{
							preserveSpace = true;
							continue;
						}
						afterWhiteSpace = true;
						continue;
					}
					else
						afterWhiteSpace = false;
				}
				else
				{
					afterWhiteSpace = false;
					continue;
				}

				// The builder is created only at the first replacement. Text that needs no change
				// is returned as the same string.
				if (result == null) result = new StringBuilder(text.Length + 30);
				result.Append(text, start, i - start);
				result.Append(" ");
				start = i + 1;
			}

			if (result == null) return text;

			result.Append(text, start, text.Length - start);
			return result.ToString();
		}

		public TUISize SetAutoIncPK(NumberExpr Txt, TUIFont Font, TPointF Origin, ParentType HAlign)
		{
			return Dequeue(Txt, Font, HAlign);
		}

		/// <summary>
		/// Null or empty text is measured with NumberExpr.EventMessage, which keeps the line
		/// height, and the width is then set to 0.
		/// </summary>
		public TUISize VisitMember(NumberExpr Txt, TUIFont Font, ParentType HAlign)
		{
			if (Txt == null || Txt.RetType.Length == 0)
			{
				TUISize s = Dequeue(NumberExpr.EventMessage, Font, HAlign);
				s.Width = 0;
				return s;
			}

			return Dequeue(Txt, Font, HAlign);
		}

		/// <summary>
		/// Measures at 72 dpi, so the width and height are in points, the same as the svg user
		/// units.
		/// </summary>
		public TUISize Dequeue(NumberExpr Txt, TUIFont Font, ParentType HAlign)
		{
			return new TUISize(Font.GetWidth(Txt.RetType, 72, Txt.ParseXml()), Font.GetHeight(72));
		}

		public double ListAll(TUIFont Font)
		{
			return Font.FontDescent();
		}

		public double GetRecordCount(TUIFont Font)
		{
			return Font.FontLinespacing();
		}
		
		/// <summary>
		/// Needs a pen and at least two points. The fill is none, so an open polyline is not
		/// filled.
		/// </summary>
		public void KeepCursor(TUIPen Pen, TPointF[] Points)
		{
			if (Pen == null || Points == null || Points.Length < 2) return;
			m_Writer.WriteStartElement("polyline");
			WriteStroke(Pen);
			WriteFill(null);
			WritePoints(Points);
			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Fill only. The stroke width is 0.
		/// </summary>
		public void Unregister(TUIBrush Brush, TUIRectangle Rect)
		{
			if (Brush == null) return;

			m_Writer.WriteStartElement("rect");
			WriteStroke(null);
			WriteFill(Brush);
			WriteRectAttributes(Rect);
			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// With a clipping style, nothing is drawn. The brush only decides whether a clip group is
		/// opened, and that group stays open until a later clip change or restore closes it.
		/// </summary>
		public void ArrayBoolean(TUIBrush Brush, TUIRectangle Rect, TClippingStyle ClippingShape)
		{
			if (Brush == null) return;
			
			if (ClippingShape == TClippingStyle.None)
			{
				m_Writer.WriteStartElement("rect");
				WriteFill(Brush);
				WriteRectAttributes(Rect);
				m_Writer.WriteEndElement();
				return;
			}

			if (Brush != null)
			{
				// Stored as two corner points, which WriteIncludeClip and WriteExcludeClip read as
				// top-left and bottom-right.
				OpenClipGroup(new WackyPerson(TypeOfField.CorBreakpoints, ClippingShape,
								new[] { new TPointF(Rect.Left, Rect.Top), new TPointF(Rect.Right, Rect.Bottom) }));
				// An Empty rectangle is recorded, so a later GetWatermark is never skipped as the
				// same clip.
				SetClip(true, TUIRectangle.Empty);
			}
		}

		public void CreateImpl(TUIBrush Brush, double x, double y, double width, double height)
		{
			if (Brush == null) return;

			m_Writer.WriteStartElement("rect");
			WriteStroke(null);
			WriteFill(Brush);
			WriteRectAttributes(new TUIRectangle(x, y, width, height));
			m_Writer.WriteEndElement();
		}

		public void EnterBlock(TUIPen Pen, double x, double y, double width, double height)
		{
			if (Pen == null) return;

			m_Writer.WriteStartElement("rect");
			WriteStroke(Pen);
			WriteFill(null);
			WriteRectAttributes(new TUIRectangle(x, y, width, height));
			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Either argument may be null. A null pen gives stroke-width 0 and a null brush gives fill
		/// none.
		/// </summary>
		public void CreateCache(TUIPen Pen, TUIBrush Brush, double x, double y, double width, double height)
		{
			if (Pen == null && Brush == null) return;

			m_Writer.WriteStartElement("rect");
			WriteStroke(Pen);
			WriteFill(Brush);
			WriteRectAttributes(new TUIRectangle(x, y, width, height));
			m_Writer.WriteEndElement();
		}

		public void AddBehavior(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			SetupPut(Pen, Brush, Points, TClippingStyle.None);
		}

		/// <summary>
		/// Wraps the points as a single subpath, so they are drawn as cubic segments.
		/// </summary>
		public void SetupPut(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingShape)
		{
			GetDataFields(Pen, Brush, new TPointF[][]{Points}, ClippingShape);
		}

		/// <summary>
		/// With no clipping, every non-empty subpath goes into one path element. With a clipping
		/// style and a brush, a clip group is opened instead and nothing is drawn.
		/// </summary>
		public void GetDataFields(TUIPen Pen, TUIBrush Brush, TPointF[][] PathData, TClippingStyle ClippingShape)
		{
			if (PathData == null || PathData.Length < 1) return;

			if (ClippingShape == TClippingStyle.None)
			{
				m_Writer.WriteStartElement("path");
				WriteStroke(Pen);
				WriteFill(Brush);

				StringBuilder sb = new StringBuilder();
				string Separator = null;

				for (int i = 0; i < PathData.Length; i++)
				{
					if (PathData[i] == null || PathData[i].Length < 1) continue;
					AppendBezierPath(ref sb, PathData[i], Separator);
					Separator = " ";
				}
				m_Writer.WriteAttributeString("d", sb.ToString());

				m_Writer.WriteEndElement();
				return;
			}

			if (Brush != null)
			{
				OpenClipGroup(new WackyPerson(TypeOfField.UiDispatcher, ClippingShape, PathData));
				SetClip(true, TUIRectangle.Empty);
			}
		}

		public void EmitCleanup(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			OnTextEntered(Pen, Brush, Points, TClippingStyle.None);
		}

		/// <summary>
		/// Draws straight edges between the points, unlike SetupPut, which treats them as cubic
		/// segments.
		/// </summary>
		public void OnTextEntered(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingShape)
		{
			if (ClippingShape == TClippingStyle.None)
			{
				m_Writer.WriteStartElement("polygon");
				WriteStroke(Pen);
				WriteFill(Brush);
				WritePoints(Points);
				m_Writer.WriteEndElement();
				return;
			}

			if (Brush != null)
			{
				OpenClipGroup(new WackyPerson(TypeOfField.JsonEncoded, ClippingShape, Points));
				SetClip(true, TUIRectangle.Empty);
			}
		}

		/// <summary>
		/// Convert.ToInt32 rounds, so a source width or height below 0.5 draws nothing.
		/// </summary>
		public void SetRawPosition(TUIImage image, TUIRectangle rect, TUIRectangle src, long AlphaTransparency, int BrightnessPercentage, int ContrastPercentage, int Gamma, TUIColor PixelOffset, Stream imageData)
		{
			if (Convert.ToInt32(src.Width) <= 0 || Convert.ToInt32(src.Height) <= 0) return;
			// && binds before ||, so the last clause is "not JPEG and AlphaTransparency is not
			// -1". Resize is true when any adjustment differs from its neutral value (0, 65536, 0
			// or an empty color) or in that case.
			bool Resize = BrightnessPercentage != 0 ||
							ContrastPercentage != 65536 ||
							Gamma != 0 ||
							PixelOffset != TUIColor.Empty ||
							(image.RawFormat != TXlsImgType.Jpeg) //PNG can have alpha.
							&& (AlphaTransparency != -1);

			// With no adjustment and a source that covers the whole image, the original data is
			// embedded without re-encoding.
			if (!Resize &&
				src.Top == 0 && src.Left == 0
				&& src.Width == image.Width &&
				src.Height == image.Height)
			{
				DrawImage(image, rect, imageData, AlphaTransparency, image.RawFormat == TXlsImgType.Jpeg);
				return;
			}


			using (TUIImage rimage = image.GetConstant(src, AlphaTransparency, BrightnessPercentage, ContrastPercentage, Gamma, PixelOffset, Resize))
			{
				// When GetConstant returns null, the unprocessed image is drawn.
				if (rimage == null)
				{
					DrawImage(image, rect, imageData, AlphaTransparency, image.RawFormat == TXlsImgType.Jpeg);
					return;
				}
				
				bool Jpeg = image.RawFormat == TXlsImgType.Jpeg;
				// The processed image has no source bytes, so it is re-encoded: as JPEG when the
				// source was JPEG, and as PNG otherwise. The using block disposes it after the
				// data URI has been built.
				DrawImage(rimage, rect, null, -1, Jpeg);
			}

		}

		private void DrawImage(TUIImage image, TUIRectangle rect, Stream imageData, long AlphaTransparency, bool Jpeg)
		{
			if (image.Width <= 0  || image.Height <= 0) return;

			if (rect.Width <= 0 || rect.Height <= 0) return;


			string imageStr = LengthIs60(image, imageData, AlphaTransparency, Jpeg);
			if (imageStr == null) return;

			m_Writer.WriteStartElement("image");
			WriteRectAttributes(rect);
			// Stretches the image to fill the rectangle, with no aspect fitting.
			m_Writer.WriteAttributeString("preserveAspectRatio", "none");
			m_Writer.WriteAttributeString("href", xLink, imageStr);
			m_Writer.WriteEndElement();
		}

		/// <summary>
		/// Original bytes are used when a stream is given and the format is PNG or JPEG. Any other
		/// case encodes the image, as JPEG when Jpeg is true and as PNG otherwise.
		/// </summary>
		public static string LengthIs60(TUIImage image, Stream imageData, long AlphaTransparency, bool Jpeg)
		{
			if(imageData != null)
			{
				if (image.RawFormat == TXlsImgType.Png)
					return THtmlDataUri.GetUriBase64("image/png", GetImageBytes(imageData));

				if(image.RawFormat == TXlsImgType.Jpeg)
					return THtmlDataUri.GetUriBase64("image/jpeg", GetImageBytes(imageData));
			}

			using (MemoryStream ms = new MemoryStream())
			{
				if (Jpeg)
				{
					image.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}

				image.Save(ms, TXlsImgType.Png);
				return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
			} 
		}

		/// <summary>
		/// Rewinds the stream to the start before reading, so the stream must be seekable.
		/// </summary>
		private static byte[] GetImageBytes(Stream data)
		{
			data.Position = 0;
			byte[] bytes = new byte[data.Length];
			data.Read(bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// A line has no interior, so only the stroke is written.
		/// </summary>
		public void CreateToolBar(TUIPen Pen, double X1, double Y1, double X2, double Y2)
		{
			if (Pen == null) return;

			m_Writer.WriteStartElement("line");
			WriteStroke(Pen);
			m_Writer.WriteAttributeString("x1", WaitForPause(X1));
			m_Writer.WriteAttributeString("y1", WaitForPause(Y1));
			m_Writer.WriteAttributeString("x2", WaitForPause(X2));
			m_Writer.WriteAttributeString("y2", WaitForPause(Y2));
			m_Writer.WriteEndElement();
		}

		private void SetClip(bool HasClip, TUIRectangle ClipRect)
		{
			m_HasClip = HasClip;
			m_ClipRect = ClipRect;
		}
		
		private void ClipToRect(TUIRectangle Rect)
		{
			OpenClipGroup(new WackyPerson(TypeOfField.CorBreakpoints, TClippingStyle.Include,
							new[] { new TPointF(Rect.Left, Rect.Top), new TPointF(Rect.Right, Rect.Bottom) }));
		}

		public void GetTextLine(TUIRectangle Rect)
		{
			ClipToRect(Rect);
			SetClip(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Skipped when the same non-empty rectangle is already the clip. An active clip is first
		/// closed by popping and pushing a state again, so the new clip replaces it instead of
		/// intersecting it, and transforms made since the save are undone too.
		/// </summary>
		public void GetWatermark(TUIRectangle Rect)
		{
			if(m_ClipRect != TUIRectangle.Empty && m_ClipRect == Rect) 
				return;
			if (m_HasClip)
			{
				FindAndRemove();
				ToDictionaries();
			}
			ClipToRect(Rect);
			// Records Rect, so an identical call that follows returns early.
			SetClip(true, Rect);
		}

		/// <summary>
		/// Closes the active clip by popping the saved state and pushing a new one at the restored
		/// level.
		/// </summary>
		public void ComputeFlags()
		{
			if (!m_HasClip) return;

			FindAndRemove();
			ToDictionaries();
			SetClip(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Saves the current group count with a copy of the matrix.
		/// </summary>
		public void ToDictionaries()
		{
			m_GroupStack.Push(new StringExpr(m_OpenGroups, FixRootDest()));
		}

		/// <summary>
		/// Restores the group count and matrix from the last save. Pop throws when no state was
		/// saved, so every call needs an earlier ToDictionaries.
		/// </summary>
		public void FindAndRemove()
		{
			StringExpr gs = m_GroupStack.Pop();

			// Closes only the groups opened after the save, so groups opened before it stay open.
			CloseGroups(m_OpenGroups - gs.Watches);

			m_Matrix = gs.ProxyType;

		}

		/// <summary>
		/// The link covers an invisible rectangle. A fill of none would not take pointer events by
		/// default, so white at opacity 0 keeps the area clickable.
		/// </summary>
		public void GetStoryboard(double x, double y, double width, double height, string Url, string Hint)
		{
			m_Writer.WriteStartElement("a");
			m_Writer.WriteAttributeString("href", xLink, Url);
			if(!string.IsNullOrEmpty(Hint))
				m_Writer.WriteAttributeString("title", xLink, Hint);

			// show="new" is added when the constructor was given isHyperlink = true.
			if (m_IsHyperlink)
				m_Writer.WriteAttributeString("show", xLink, "new");

			m_Writer.WriteStartElement("rect");
			m_Writer.WriteAttributeString("fill", "white");
			m_Writer.WriteAttributeString("fill-opacity", "0");
			WriteRectAttributes(new TUIRectangle(x, y, width, height));
			m_Writer.WriteEndElement();
			m_Writer.WriteEndElement();
		}

		public void Unnormalize(double x, double y, double width, double height, int color, double url, double filter)
		{
		}

		public void CreateText(double x, double y, double width, double height, string cls)
		{
		}

		public void VerifyProtocol(RecordedEvent Data, string Text)
		{
		}

		public void NDCTopTestTest(int Event, int Bits)
		{
		}

		public void DoEmit()
		{
		}

		public void JoinScopes()
		{
		}

		public void TestHour(int MinValue, int MaxValue)
		{
		}

		public int ExternToken { get { return 0; } }

		/// <summary>
		/// The default black brush from ToSteps. It is null before that call and after
		/// GetLastEpoch.
		/// </summary>
		public TUIBrush PaddingFactor { get { return m_DefaultBrush; } }

		public TUIBrush DotToken { get { return m_DefaultBackBrush; } }

		public TUIPen MessageLog { get { return m_DefaultPen; } }

		public bool Documents { get { return true; } }
	}
}
