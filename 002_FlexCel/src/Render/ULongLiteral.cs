/*
 * Renders drawing calls as SVG markup through an XmlWriter. Each shape, text or image call writes
 * its element at once. Rotations, scales and clips each open a nested "g" group; OpenGroups counts
 * them, and Matrix keeps the same affine transform so points can be mapped in code. A stack of
 * saved states holds the group count and a copy of the matrix, so a restore closes exactly the
 * groups opened since the matching save. Clip paths and brush definitions are collected while
 * drawing and written into one "defs" block when the document ends. The call order is AddUrl,
 * SetPooled, the drawing calls, ClassNameTest, then Exception2 to dispose the default brushes and
 * pen.
 */
#undef FLXCORE

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Implements a graphics object that renders to an SVG file.
	/// </summary>
	internal class ULongLiteral: HttpRoute
	{
		/// <summary>
		/// XLink namespace, used for the xmlns:xlink declaration on the root and for the href
		/// attributes on images and links.
		/// </summary>
		internal const string Event7prepare = "http://www.w3.org/1999/xlink";
		private const string SvgNamespace = "http://www.w3.org/2000/svg";

		private readonly XmlWriter Writer;
		private TUISize PageSize;
		/// <summary>
		/// True while a clip group opened by this class is active; TestToList and OutlineType read
		/// it to know whether a saved state must be popped first.
		/// </summary>
		private bool Clipping;
		private TUIBrush DefaultBrush;
		private TUIBrush BackgroundBrush;
		private TUIPen DefaultPen;
		/// <summary>
		/// Number of "g" elements written but not yet closed. Every transform or clip adds one, and
		/// CloseGroups subtracts what it closes, so it always equals the writer's pending group
		/// depth.
		/// </summary>
		private int OpenGroups;
		/// <summary>
		/// Collects the clip shapes used on the page; WriteClipPaths emits them at the end and
		/// StartClip references them by id.
		/// </summary>
		private readonly BlobRequest ClipPaths;
		private readonly QueryOperator Definitions;
		/// <summary>
		/// Affine transform stored as [a, b, c, d, e, f], mapping (x, y) to (a*x + c*y + e, b*x +
		/// d*y + f), as GetContentNode applies it.
		/// </summary>
		private double[] Matrix;
		/// <summary>
		/// Rectangle of the active rectangular clip set through TestToList; Empty when there is no
		/// clip or when the clip came from a shape or from WithMessage.
		/// </summary>
		private TUIRectangle CurrentClip = TUIRectangle.Empty;
		/// <summary>
		/// Save stack: each entry pairs the OpenGroups count with a matrix copy taken at
		/// EnableMenuItem time.
		/// </summary>
		private readonly Stack<ArraySeq_int> SavedStates = new Stack<ArraySeq_int>();

		/// <summary>
		/// Initializes a new instance of the <see cref="T:ULongLiteral"/> class.
		/// </summary>
		/// <param name="writer">Xml Writer.</param>
		/// <param name="currentPage">Current page.</param>
		internal ULongLiteral(XmlWriter writer, string currentPage)
		{
			Writer = writer;
			// Both registries receive the page name given to the constructor.
			ClipPaths = new BlobRequest(currentPage);
			Definitions = new QueryOperator(currentPage);
		}

		/// <summary>
		/// Sets the default black brush, white background brush and black pen, and resets the
		/// transform to identity. It then pushes this base state so the first clip change has a
		/// state to pop back to.
		/// </summary>
		public void AddUrl()
		{
			DefaultBrush = TUISolidBrush.Create(Colors.Black);
			BackgroundBrush = TUISolidBrush.Create(Colors.White);
			DefaultPen = TUIPen.Create(Colors.Black);
			OpenGroups = 0;
			// Identity matrix: a = d = 1 and everything else 0, so GetContentNode returns points
			// unchanged.
			Matrix = new double[] {1, 0, 0, 1, 0, 0};
			EnableMenuItem();

		}

		/// <summary>
		/// Disposes the default brush, background brush and pen and clears them. The
		/// null-conditional calls make a second call, or a call without AddUrl, do nothing.
		/// </summary>
		public void Exception2()
		{
			DefaultBrush?.Dispose();

			DefaultBrush = null;
			BackgroundBrush?.Dispose();

			BackgroundBrush = null;
			DefaultPen?.Dispose();

			DefaultPen = null;
		}

		/// <summary>
		/// Opens the root "svg" element, which stays open until ClassNameTest. The viewBox and the
		/// pt width/height use the same numbers, so one user unit is one point; a size of 595.3 x
		/// 841.9 gives viewBox "0 0 595.3 841.9" and width "595.3pt".
		/// </summary>
		public void SetPooled(string title, string description, TUISize size, IEnumerable<TSVGAttribute> attributes)
		{
			PageSize = size;
			Writer.WriteStartElement("svg", SvgNamespace);
			Writer.WriteAttributeString("xmlns","xlink",null, Event7prepare);
			// A default is written only when the caller's attributes have no attribute of that
			// name without a namespace, so caller values replace defaults instead of duplicating
			// them.
			if (!HasAttribute(attributes, "version")) Writer.WriteAttributeString("version", "1.1");
			if (!HasAttribute(attributes, "viewBox")) Writer.WriteAttributeString("viewBox", "0 0 " + InsertOrMerge(size.Width) + " " + InsertOrMerge(size.Height));
			if (!HasAttribute(attributes, "width")) Writer.WriteAttributeString("width", InsertOrMerge(size.Width) + "pt");
			if (!HasAttribute(attributes, "height")) Writer.WriteAttributeString("height", InsertOrMerge(size.Height) + "pt");

			// Caller attributes are written after the defaults, so the "title" and "desc" children
			// can only follow once all root attributes are done.
			if (attributes != null)
			{
				foreach (var attr in attributes)
				{
					Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
				}
			}

			if (!string.IsNullOrEmpty(title)) Writer.WriteElementString("title", title);
			if (!string.IsNullOrEmpty(description)) Writer.WriteElementString("desc", description);
		}

		/// <summary>
		/// Only a match on the name with a null or empty namespace counts; an attribute of the same
		/// name in another namespace does not stop the default.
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
		/// Finishes the document: it closes every open group first, so "defs" and the root end tag
		/// land at the top level. The defs block is omitted when no clip path or definition was
		/// registered.
		/// </summary>
		public void ClassNameTest()
		{
			CloseGroups(OpenGroups);

			if (ClipPaths.LBraceToken > 0 || Definitions.SalePrice > 0)
			{
				Writer.WriteStartElement("defs");
				WriteClipPaths();
				WriteDefinitions();
				Writer.WriteEndElement(); //defs
			}
			Writer.WriteEndElement(); //svg
		}

		/// <summary>
		/// Writes count end tags and lowers OpenGroups by the same amount; it never checks count
		/// against the writer's actual depth.
		/// </summary>
		private void CloseGroups(int count)
		{
			for (var i = 0; i < count; i++)
				Writer.WriteEndElement();

			OpenGroups -= count;
		}

		/// <summary>
		/// Current rectangular clip, or Empty as described for CurrentClip.
		/// </summary>
		public TUIRectangle RegisterUrl
		{
			get { return CurrentClip; }
		}

		/// <summary>
		/// Post-multiplies a translation: the offset is transformed by the linear part before being
		/// added. For identity, translating by (10, 5) sets e = 10 and f = 5.
		/// </summary>
		private void TranslateMatrix(double cx, double cy)
		{
			Matrix[4] += cx * Matrix[0] + cy * Matrix[2];
			Matrix[5] += cx * Matrix[1] + cy * Matrix[3];
		}

		/// <summary>
		/// Post-multiplies a rotation given by its cosine and sine, updating the a/c and b/d column
		/// pairs. For identity with cos 0 and sin -1 the result is [0, -1, 1, 0, 0, 0], which maps
		/// (1, 0) to (0, -1).
		/// </summary>
		private void RotateMatrix(double cx, double sy)
		{
			for (int i = 0; i < 2; i++)
			{
				double a = Matrix[i] * cx + Matrix[2 + i] * sy;
				Matrix[2 + i] = -Matrix[i] * sy + Matrix[2 + i] * cx;
				Matrix[i] = a;
			}
		}


		/// <summary>
		/// Opens a group that rotates by angle degrees around (centerX, centerY) and applies the
		/// same rotation to Matrix. The group stays open until a restore or ClassNameTest closes
		/// it.
		/// </summary>
		public void GetXrdElements(double centerX, double centerY, double angle)
		{
			Writer.WriteStartElement("g");
			OpenGroups++;
			// SVG rotates clockwise for positive angles with y pointing down, so the angle is
			// negated here and in the matrix below.
			Writer.WriteAttributeString("transform", "translate(" + InsertOrMerge(centerX) + "," + InsertOrMerge(centerY) + ") rotate(" + InsertOrMerge(-angle) + ") translate(" + InsertOrMerge(-centerX) + "," + InsertOrMerge(-centerY) + ")");
			
			//Matrix multiplication: translate to origin, rotate, translate back to the original position.
			double rad = -angle * Math.PI/180;						
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);
			// The steps apply in this order so the rotation pivots on the center point, the same
			// as the three-part transform attribute above.
			TranslateMatrix(centerX, centerY);
			RotateMatrix(cos, sin);			
			TranslateMatrix(-centerX, -centerY);
				
		}

		/// <summary>
		/// Opens a group scaled by (sx, sy). The matrix scales its x column (a, b) by sx and its y
		/// column (c, d) by sy, while the translation e, f stays as it was.
		/// </summary>
		public void SetOffset(double sx, double sy)
		{
			Writer.WriteStartElement("g");
			OpenGroups ++;
			Writer.WriteAttributeString("transform", "scale(" + InsertOrMerge(sx) + "," + InsertOrMerge(sy) + ")");

			Matrix[0] *= sx;
			Matrix[1] *= sx;
			Matrix[2] *= sy;
			Matrix[3] *= sy;
		}

		/// <summary>
		/// Maps a point through the current transform. After SetOffset(2, 3) from identity, (1, 1)
		/// becomes (2, 3).
		/// </summary>
		public TPointF GetContentNode(TPointF input)
		{
			return new TPointF(Matrix[0] * input.X + Matrix[2] * input.Y + Matrix[4], Matrix[1] * input.X + Matrix[3] * input.Y + Matrix[5]);
		}

		/// <summary>
		/// Public save; CookieCulture is the matching restore.
		/// </summary>
		public void CachedVarName()
		{
			EnableMenuItem();
		}

		public void CookieCulture()
		{
			SetAttributes();
		}

		/// <summary>
		/// Returns a copy, so later in-place changes to Matrix leave saved states untouched.
		/// </summary>
		public double[] ClearLog()
		{
			return (double[])Matrix.Clone();
		}


		/// <summary>
		/// Formats with up to four decimals, no grouping and invariant culture, so SVG output never
		/// uses a locale comma: 1.23456 gives "1.2346" and 3 gives "3".
		/// </summary>
		public static string InsertOrMerge(double val)
		{
			return val.ToString("0.####", CultureInfo.InvariantCulture);
		}

		public static string CreateVim(TUIColor color)
		{
			return THtmlColors.GetColor(color);
		}

		/// <summary>
		/// Dash patterns in user units; solid and any other style give an empty string, and no
		/// stroke-dasharray is written.
		/// </summary>
		private string GetDashArray(TUIDashStyle dash)
		{
			switch (dash)
			{
				case TUIDashStyle.Dot: return "1";
				case TUIDashStyle.Dash: return "4 2";
				case TUIDashStyle.DashDot: return "4 2 2 2";
				case TUIDashStyle.DashDotDot: return "4 2 2 2 2 2";
			}
			return string.Empty;
		}

		/// <summary>
		/// A null pen writes only stroke-width 0, so the shape gets no visible outline.
		/// </summary>
		private void WritePen(TUIPen pen)
		{
			if (pen == null)
			{
				Writer.WriteAttributeString("stroke-width", "0");
				return;
			}

			Writer.WriteAttributeString("stroke", CreateVim(pen.Color));
			// Opacity comes from the alpha byte; an alpha of 128 writes "0.502".
			Writer.WriteAttributeString("stroke-opacity", InsertOrMerge(pen.Color.A / 255d));
			Writer.WriteAttributeString("stroke-width", InsertOrMerge(pen.Width));

			var dash = GetDashArray(pen.DashStyle);
			if (!string.IsNullOrEmpty(dash)) Writer.WriteAttributeString("stroke-dasharray", dash);
		}

		/// <summary>
		/// Writes font attributes onto the open element.
		/// </summary>
		private void WriteFont(TUIFont font)
		{
			Writer.WriteAttributeString("font-family", font.Name);
			if (font.Italic)
				Writer.WriteAttributeString("font-style", "italic");
			if (font.Bold)
				Writer.WriteAttributeString("font-weight", "bold");
			// The size is written in px, which SVG treats as user units; with the root's
			// point-based viewBox, this keeps the point size.
			Writer.WriteAttributeString("font-size" , InsertOrMerge(font.SizeInPoints) + "px");

			// Builds a combined decoration value; underline plus strikeout gives "underline
			// line-through".
			string dec = "";
			if (font.Underline) dec = "underline";
			if (font.Strikeout)
			{
				if (dec != "") dec += " ";
				dec += "line-through";
			}

			if (dec != "")
				Writer.WriteAttributeString("text-decoration", dec);
			
		}

		/// <summary>
		/// Solid brushes are written inline. Gradient, texture and hatch brushes are registered in
		/// Definitions and referenced by the returned id, which WriteDefinitions later emits.
		/// </summary>
		private void WriteBrush(TUIBrush brush)
		{
			if (brush is TUISolidBrush sb)
			{
				Writer.WriteAttributeString("fill", CreateVim(sb.Color));
				Writer.WriteAttributeString("fill-opacity", InsertOrMerge(sb.Color.A / 255d));
			}
			else if (brush is TUILinearGradientBrush lgb)
			{
				string gradientId = Definitions.TestDelete(lgb);
				Writer.WriteAttributeString("fill", "url(#" + gradientId + ")");
			}
			else if (brush is TUIPathGradientBrush pgb)
			{
				string gradientId = Definitions.TwoTags(pgb);
				Writer.WriteAttributeString("fill", "url(#" + gradientId + ")");
			}
			else if (brush is TUITextureBrush tb)
			{
				string textureId = Definitions.ReadBoolean(tb);
				Writer.WriteAttributeString("fill", "url(#" + textureId + ")");
			}
			else if (brush is TUIHatchBrush hb)
			{
				string hatchId = Definitions.DoMatch(hb);
				Writer.WriteAttributeString("fill", "url(#" + hatchId + ")");
			}
			else  //not recognized brush.
			{
				// A null brush also ends here, since it matches no type pattern; WriteBrush(null)
				// therefore writes fill="none".
				Writer.WriteAttributeString("fill", "none");
			}
		}

		/// <summary>
		/// Each entry becomes an element whose name and attributes come from its Updateable part.
		/// It gets an id from its one-based position, which has to match the id WriteBrush
		/// referenced.
		/// </summary>
		private void WriteDefinitions()
		{
			for (var i = 0; i < Definitions.SalePrice; i++)
			{
				var element = Definitions[i];
				Writer.WriteStartElement(element.Updateable.InferredTypes);
				Writer.WriteAttributeString("id", Definitions.AsDirectInsert(i + 1));
				foreach (var attr in element.Updateable.StringField3)
				{
					Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
				}

				// Child elements such as gradient stops are written one level deep, each with its
				// own attributes.
				foreach (var ss in element.RemovedText)
				{
					Writer.WriteStartElement(ss.InferredTypes);
					foreach (var attr in ss.StringField3)
					{
						Writer.WriteAttributeString(attr.Name, attr.Namespace, attr.Value);
					}
					Writer.WriteEndElement();
				}

				Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the "points" attribute as space-separated "x,y" pairs; (0,0) and (10,5.5) give
		/// "0,0 10,5.5".
		/// </summary>
		private void WritePoints(TPointF[] points)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < points.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(InsertOrMerge(points[i].X));
				sb.Append(",");
				sb.Append(InsertOrMerge(points[i].Y));
			}

			Writer.WriteAttributeString("points", sb.ToString());
		}

		/// <summary>
		/// Registers the clip shape and opens a group clipped by it. The group counts in
		/// OpenGroups, so the clip lasts until a restore closes that group.
		/// </summary>
		private void StartClip(EventNumber clip)
		{
			string id = ClipPaths.AsJEnumerable(clip);
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("clip-path", "url(#" + id + ")");
		}

		/// <summary>
		/// Clip ids are built from the one-based position, matching the order in which StartClip
		/// registered them.
		/// </summary>
		private void WriteClipPaths()
		{
			for (var i = 0; i < ClipPaths.LBraceToken; i++)
			{
				var clip = ClipPaths[i];
				Writer.WriteStartElement("clipPath");
				Writer.WriteAttributeString("id", ClipPaths.TestAsBsonNull(i+1));

				switch (clip.UrlRegex)
				{
					case FlexCel.Core.TClippingStyle.Include:
						WriteIncludeClip(clip);
						break;

					case FlexCel.Core.TClippingStyle.Exclude:
						WriteExcludeClip(clip);
						break;

					// A clip with style None produces an empty clipPath element.
					case FlexCel.Core.TClippingStyle.None: //NA
						break;
				}



				Writer.WriteEndElement();
			}

		}

		/// <summary>
		/// Three shape kinds exist: a rectangle given by two opposite corners, a Bezier path, and a
		/// polygon.
		/// </summary>
		private void WriteIncludeClip(EventNumber c)
		{
			switch(c.Frequency)
			{
				case ErrorDialog.ContactsPhotos:
					Writer.WriteStartElement("rect");
					WriteRect(TUIRectangle.FromLTRB(c.DocumentStart[0].X, c.DocumentStart[0].Y, c.DocumentStart[1].X, c.DocumentStart[1].Y));
					Writer.WriteEndElement();
					return;

				case ErrorDialog.FindPrevious:
					Writer.WriteStartElement("path");
					WriteBezier(c.DocumentStart, null);
					Writer.WriteEndElement();
					return;

				case ErrorDialog.SelectionEnd:
					Writer.WriteStartElement("polygon");
					WritePoints(c.DocumentStart);
					Writer.WriteEndElement();
					return;
			}
			// Any other shape kind is reported as an internal error through FlxMessages.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Builds the inverse of a shape: the whole page rectangle plus the shape in one path. With
		/// even-odd filling, the inside of the shape drops out of the clip.
		/// </summary>
		private void WriteExcludeClip(EventNumber c)
		{
			// Written before any child starts, so it lands on the clipPath element and is
			// inherited by the path inside it.
			Writer.WriteAttributeString("clip-rule", "evenodd");

			switch(c.Frequency)
			{
				case ErrorDialog.ContactsPhotos:
					Writer.WriteStartElement("path");
					// For a 100 x 50 page and corners (10,10)-(20,20), d is "M0,0 L100,0 L100,50
					// L0,50 Z M10,10 L10,20 L20,20 L20,10 Z".
					Writer.WriteAttributeString("d", GetPageRectPath() + " M" + InsertOrMerge(c.DocumentStart[0].X) + "," + InsertOrMerge(c.DocumentStart[0].Y) + " L" + InsertOrMerge(c.DocumentStart[0].X) + "," + InsertOrMerge(c.DocumentStart[1].Y) + " L" + InsertOrMerge(c.DocumentStart[1].X) + "," + InsertOrMerge(c.DocumentStart[1].Y) + " L" + InsertOrMerge(c.DocumentStart[1].X) + "," + InsertOrMerge(c.DocumentStart[0].Y) + " Z");
					Writer.WriteEndElement();
					return;

				case ErrorDialog.FindPrevious:
					Writer.WriteStartElement("path");
					WriteBezier(c.DocumentStart, GetPageRectPath());
					Writer.WriteEndElement();
					return;

				case ErrorDialog.SelectionEnd:
					Writer.WriteStartElement("path");
					Writer.WriteAttributeString("d", GetPageRectPath() + GetPolygonPath(c.DocumentStart));
					Writer.WriteEndElement();
					return;
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// Returns move-then-line commands without "Z"; filling closes the shape implicitly. An
		/// empty array gives "".
		/// </summary>
		private string GetPolygonPath(TPointF[] points)
		{
			if (points.Length == 0) return "";
			var res = new StringBuilder();

			res.Append("M" + InsertOrMerge(points[0].X) + "," + InsertOrMerge(points[0].Y));
			for (int i = 1; i < points.Length; i++)
			{
				res.Append("L" + InsertOrMerge(points[i].X) + "," + InsertOrMerge(points[i].Y));
			}

			return res.ToString();
		}

		/// <summary>
		/// Uses PageSize from SetPooled, so exclusion clips are only correct after the root was
		/// opened.
		/// </summary>
		private string GetPageRectPath()
		{
			return "M0,0 L" + InsertOrMerge(PageSize.Width) + ",0 L" + InsertOrMerge(PageSize.Width) + "," + InsertOrMerge(PageSize.Height) + " L0," + InsertOrMerge(PageSize.Height) + " Z";
		}

		private void WriteRect(TUIRectangle rect)
		{
			Writer.WriteAttributeString("x", InsertOrMerge(rect.X));
			Writer.WriteAttributeString("y", InsertOrMerge(rect.Y));
			Writer.WriteAttributeString("width", InsertOrMerge(rect.Width));
			Writer.WriteAttributeString("height", InsertOrMerge(rect.Height));
		}


		/// <summary>
		/// Writes points[0] as the start, followed by cubic segments of three points each; it reads
		/// points[0], so at least one point is required.
		/// </summary>
		private void WriteBezier(TPointF[] points, string prefix)
		{
			var res = new StringBuilder();
			if (prefix != null) res.Append(prefix);

			res.Append("M");
			res.Append(InsertOrMerge(points[0].X));
			res.Append(" ");
			res.Append(InsertOrMerge(points[0].Y));
			res.Append("C");
			for (int i = 1; i < points.Length; i++)
			{
				// From the 13th point on, every 12th point is preceded by a newline instead of a
				// space; path data accepts both as separators.
				if (i > 1)
				{
					if (i % 12 == 1)
						res.Append("\n");
					else
						res.Append(" ");
				}
				res.Append(InsertOrMerge(points[i].X));
				res.Append(" ");
				res.Append(InsertOrMerge(points[i].Y));
			}

			// A count that is not 1 + 3k with k >= 1 is padded by repeating the last point until
			// segments are complete.
			if (points.Length < 4 || (points.Length - 4) % 3 != 0)
			{
				// Target lengths: 1 or 2 points pad to 4, 5 and 6 pad to 7, 8 pads to 10, while 4
				// and 7 need nothing.
				int len = 4;
				if (points.Length > 4)
					len = 7 + (points.Length - 5)/ 3 * 3;

				for (int i = points.Length; i < len; i++)
				{
					res.Append(" ");
					res.Append(InsertOrMerge(points[points.Length - 1].X));
					res.Append(" ");
					res.Append(InsertOrMerge(points[points.Length - 1].Y));
				}
			}

			Writer.WriteAttributeString("d", res.ToString());
		}

		/// <summary>
		/// Draws text with the given brush and no pen.
		/// </summary>
		public void CanConvertFrom(string val, TUIFont font, TUIBrush backBrush, double x, double y, TFlxReadingOrder readingOrder)
		{
			this.AddRef(val, font, null, backBrush, x, y, readingOrder);
		}

		/// <summary>
		/// Writes one text element at (x, y) with font, stroke, fill and writing mode.
		/// </summary>
		public void AddRef(string val, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y, TFlxReadingOrder readingOrder)
		{
			// When FakeRequest.FillPolygonal returns true, nothing is written; it receives x and y
			// by reference and may change them.
			if (FakeRequest.FillPolygonal(ref x, ref y)) return;
			val = NormalizeSpaces(val, out var preserveSpace);

			// Normalization swaps characters one for one and never shortens the text, so this
			// catches only null or empty input.
			if (string.IsNullOrEmpty(val)) return;

			Writer.WriteStartElement("text");
			Writer.WriteAttributeString("x", InsertOrMerge(x));
			// SVG positions text by its baseline, so the font descent is subtracted; y = 100 with
			// a descent of 3 writes 97.
			Writer.WriteAttributeString("y", InsertOrMerge(y - LoggerTest(font)));
			// Leading or repeated whitespace would otherwise be collapsed, so xml:space="preserve"
			// is written when normalization found any.
			if (preserveSpace)
				Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
			WriteFont(font);

			WritePen(pen);
			WriteBrush(brush);
			WriteReadingOrder(readingOrder);
			Writer.WriteValue(val);
			Writer.WriteEndElement();
		}

		/// <summary>
		/// Only the two explicit orders write a writing-mode; any other value writes nothing.
		/// </summary>
		private void WriteReadingOrder(TFlxReadingOrder readingOrder)
		{
			switch (readingOrder)
			{
				case TFlxReadingOrder.LeftToRight:
					Writer.WriteAttributeString("writing-mode", "lr");
					break;
				case TFlxReadingOrder.RightToLeft:
					Writer.WriteAttributeString("writing-mode", "rl");
					break;

			}
		}

		/// <summary>
		/// Replaces each control character other than space, tab or newline, and the characters
		/// above U+FFFD, with one space. Space, tab and newline stay as they are. preserveSpace is
		/// set when whitespace starts the text or follows other whitespace: " a" and "a  b" set it,
		/// "a b" does not.
		/// </summary>
		private string NormalizeSpaces(string text, out bool preserveSpace)
		{
			preserveSpace = false;
			if (string.IsNullOrEmpty(text)) return text;

			StringBuilder sb = null;
			int sbAdded = 0;

			// Starts true so whitespace at index 0 counts as leading.
			bool spaceRun = true;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] > 0xFFFD || text[i] <= ' ')
				{
					bool isSpace = text[i] == ' '|| text[i] == '\t' || text[i] == '\n';
					if (isSpace)
					{
						if (spaceRun)
						{
							preserveSpace = true;
							continue;
						}
						else
						{
							spaceRun = true;
							continue;
						}
					}
					else
					{
						// A replaced control character does not count as whitespace, so "a\r b"
						// does not set preserveSpace.
						spaceRun = false;
					}
				}
				else
				{
					spaceRun = false;
					continue;
				}

				if (spaceRun) preserveSpace = true;
				if (sb == null)
					sb = new StringBuilder(text.Length + 30);

				// Copies the untouched run before i, then the replacement space; "a\rb" becomes "a
				// b".
				sb.Append(text, sbAdded, i - sbAdded);
				sb.Append(" ");
				sbAdded = i + 1;
			}

			//Fast path
			if (sb == null) return text;

			sb.Append(text, sbAdded, text.Length - sbAdded);
			return sb.ToString();
		}

		public TUISize WaitForFlush(string info, TUIFont f, TPointF location)
		{
			return EvalException(info, f);
		}

		public TUISize DoubleValue(string info, TUIFont f)
		{
			if (info == null || info.Length == 0)
			{
				//Measure a sample text so empty text keeps its height.
				var s = EvalException("Mg", f);

				s.Width = 0;
				return s;
			}
			return EvalException(info, f);
		}

		/// <summary>
		/// Width and height both come from the font, measured with the argument 72.
		/// </summary>
		public TUISize EvalException(string info, TUIFont f)
		{
			return new TUISize(f.GetWidth(info, 72), f.GetHeight(72));
		}

		public double LoggerTest(TUIFont font)
		{
			return font.FontDescent();
		}

		public double BackquotesWork(TUIFont font)
		{
			return font.FontLinespacing();
		}


		/// <summary>
		/// Draws an open polyline with no fill; it does nothing without a pen or with fewer than
		/// two points.
		/// </summary>
		public void MakeLookupKey(TUIPen pen, TPointF[] points)
		{
			if (pen == null) return;
			if (points == null || points.Length < 2) return;

			Writer.WriteStartElement("polyline");
			WritePen(pen);
			WriteBrush(null);
			WritePoints(points);
			Writer.WriteEndElement();
		}

		/// <summary>
		/// Fills a rectangle without an outline.
		/// </summary>
		public void SerializeType(TUIBrush brush, TUIRectangle rect)
		{
			if (brush == null) return;

			Writer.WriteStartElement("rect");
			WritePen(null);
			WriteBrush(brush);
			WriteRect(rect);
			Writer.WriteEndElement();
		}


		/// <summary>
		/// With clip style None it fills the rectangle. With any other style it draws nothing and
		/// instead opens a clip group shaped like the rectangle, which lasts until the next
		/// restore.
		/// </summary>
		public void HandleDragOver(TUIBrush brush, TUIRectangle rect, TClippingStyle clip)
		{
			if (brush == null) return;

			switch (clip)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("rect");
					WriteBrush(brush);
					WriteRect(rect);
					Writer.WriteEndElement();
					break;

				default:
					if (brush != null)
					{
						StartClip(new EventNumber(ErrorDialog.ContactsPhotos, clip, new TPointF[] { new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom) }));
						// CurrentClip is left Empty, so a later TestToList always opens its clip
						// instead of taking the shortcut.
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		public void AllChars2(TUIBrush brush, double left, double top, double width, double height)
		{
			if (brush == null) return;

			Writer.WriteStartElement("rect");
			WritePen(null);
			WriteBrush(brush);
			var rect = new TUIRectangle(left, top, width, height);

			WriteRect(rect);
			Writer.WriteEndElement();
		}

		public void MakeCamelCase(TUIPen pen, double left, double top, double width, double height)
		{
			if (pen == null) return;

			Writer.WriteStartElement("rect");
			WritePen(pen);
			WriteBrush(null);
			WriteRect(new TUIRectangle(left, top, width, height));
			Writer.WriteEndElement();
		}

		public void PrintToken(TUIPen pen, TUIBrush brush, double left, double top, double width, double height)
		{
			if (pen == null && brush == null) return;

			Writer.WriteStartElement("rect");
			WritePen(pen);
			WriteBrush(brush);
			WriteRect(new TUIRectangle(left, top, width, height));
			Writer.WriteEndElement();
		}


		[CLSCompliant(false)]
		public void LineDown(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			this.ForUpdate(pen, brush, points, TClippingStyle.None);
		}

		/// <summary>
		/// With clip style None it strokes and fills a Bezier path; otherwise, like HandleDragOver,
		/// the points become a clip instead of a drawing.
		/// </summary>
		[CLSCompliant(false)]
		public void ForUpdate(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle Clip)
		{
			if (points == null || points.Length < 1) return;

			switch (Clip)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("path");
					WritePen(pen);
					WriteBrush(brush);
					WriteBezier(points, null);
					Writer.WriteEndElement();
					break;

				default:
					if (brush != null)
					{
						StartClip(new EventNumber(ErrorDialog.FindPrevious, Clip, points));
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		[CLSCompliant(false)]
		public void DoesFileExist(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			InsertBatch(pen, brush, points, TClippingStyle.None);
		}

		/// <summary>
		/// Polygon counterpart of ForUpdate: with style None the points are drawn, otherwise they
		/// become a clip group.
		/// </summary>
		[CLSCompliant(false)]
		public void InsertBatch(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle Clip)
		{
			switch (Clip)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("polygon");
					WritePen(pen);
					WriteBrush(brush);
					WritePoints(points);
					Writer.WriteEndElement();
					break;

				default:
					if (brush != null)
					{
						StartClip(new EventNumber(ErrorDialog.SelectionEnd, Clip, points));
						SetClipState(true, TUIRectangle.Empty);
					}
					break;
			}
		}

		/// <summary>
		/// Draws part of an image into destRect. The original encoded bytes are embedded when the
		/// whole image is used unchanged, and a recoded copy is embedded otherwise.
		/// </summary>
		public void TryRequireSsl(TUIImage sourceImage, TUIRectangle destRect, TUIRectangle sourceRect, long maskKey, int mapMode, int mapColor, int maskColor, TUIColor color, Stream stream)
		{
			// Convert.ToInt32 rounds, so a source width of 0.4 becomes 0 and nothing is drawn.
			var sourceRectWidth = Convert.ToInt32(sourceRect.Width);
			var sourceRectHeight = Convert.ToInt32(sourceRect.Height);

			if (sourceRectWidth <= 0 || sourceRectHeight <= 0) return;

			// Recoding is needed when any mapping, mask or color argument differs from the value
			// tested here, or when a non-JPEG image has a mask key other than -1.
			bool recodingRequired = mapMode != 0 || mapColor != 65536 || maskColor != 0 || color != TUIColor.Empty;
			recodingRequired = recodingRequired || (sourceImage.RawFormat != TXlsImgType.Jpeg && maskKey != -1);

			// For example, a 100 x 50 PNG with sourceRect (0, 0, 100, 50), the default arguments
			// and mask key -1 is copied as is.
			if (!recodingRequired && sourceRect.Top == 0 && sourceRect.Left == 0 && sourceRect.Width == sourceImage.Width
				&& sourceRect.Height == sourceImage.Height) //no special transformations, we can do a direct copy
			{
				WriteImage(sourceImage, destRect, stream, maskKey, sourceImage.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			//We need to recode the image.
			using (var newMap = sourceImage.CreateChildEnv(sourceRect, maskKey, mapMode, mapColor, maskColor, color, recodingRequired))
			{
				// The recoded image keeps JPEG encoding only if the source was JPEG, and it has no
				// stream of original bytes to reuse.
				var useJpegEncoder = sourceImage.RawFormat == TXlsImgType.Jpeg;
				WriteImage(newMap, destRect, null, -1, useJpegEncoder);
			}
		}

		/// <summary>
		/// Embeds the image as a data URI stretched to fill rect; images or targets with no area
		/// are skipped.
		/// </summary>
		private void WriteImage(TUIImage img, TUIRectangle rect, Stream originalImageStream, long maskKey, bool useJpegEncoder)
		{
			if (img.Width <= 0 || img.Height <= 0) return;
			if (rect.Width <= 0 || rect.Height <= 0) return;
			var ds = Mapping(img, originalImageStream, maskKey, useJpegEncoder);
			if (ds == null) return;

			Writer.WriteStartElement("image");
			WriteRect(rect);
			// "none" stretches the image to the rectangle, ignoring its own aspect ratio.
			Writer.WriteAttributeString("preserveAspectRatio", "none");
			Writer.WriteAttributeString("href", Event7prepare, ds);
			Writer.WriteEndElement();
		}

		/// <summary>
		/// Builds a base64 data URI for the image.
		/// </summary>
		public static string Mapping(TUIImage img, Stream originalImageStream, long maskKey, bool useJpegEncoder)
		{
			// PNG or JPEG source bytes are embedded unchanged when a stream is given; any other
			// format is re-encoded below.
			if (originalImageStream != null)
			{
				if (img.RawFormat == TXlsImgType.Png)
				{
					return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(originalImageStream));
				}
				if (img.RawFormat == TXlsImgType.Jpeg)
				{
					return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(originalImageStream));
				}
			}

			// Re-encodes to JPEG or PNG in memory when there are no original bytes to reuse.
			using (var ms = new MemoryStream())
			{
				if (useJpegEncoder)
				{
					img.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}

				img.Save(ms, TXlsImgType.Png);
				return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
			}
		}

		private static byte[] ReadAllBytes(Stream str)
		{
			// Rewinds first, so earlier reads of the stream do not matter; setting Position needs
			// a seekable stream.
			str.Position = 0;
			var res = new byte[str.Length];
			str.Read(res, 0, res.Length);
			return res;
		}

		/// <summary>
		/// Draws a single straight line; a null pen draws nothing.
		/// </summary>
		public void Unicode(TUIPen pen, double leftLineX, double topLineY, double rightLineX, double bottomLineY)
		{
			if (pen == null) return;

			Writer.WriteStartElement("line");
			WritePen(pen);
			Writer.WriteAttributeString("x1", InsertOrMerge(leftLineX));
			Writer.WriteAttributeString("y1", InsertOrMerge(topLineY));
			Writer.WriteAttributeString("x2", InsertOrMerge(rightLineX));
			Writer.WriteAttributeString("y2", InsertOrMerge(bottomLineY));
			Writer.WriteEndElement();
		}

		private void SetClipState(bool clipping, TUIRectangle clipRect)
		{
			Clipping = clipping;
			CurrentClip = clipRect;
		}

		/// <summary>
		/// Clips to a rectangle through the same two-corner form used for rectangle clips.
		/// </summary>
		private void ClipToRectangle(TUIRectangle rect)
		{
			StartClip(new EventNumber(ErrorDialog.ContactsPhotos, FlexCel.Core.TClippingStyle.Include, new TPointF[]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
		}

		/// <summary>
		/// Opens a rectangular clip without recording the rectangle, so a later TestToList with the
		/// same bounds still opens a new clip.
		/// </summary>
		public void WithMessage(TUIRectangle ClippingBounds)
		{
			ClipToRectangle(ClippingBounds);
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Switches to a rectangular clip. An active clip is dropped first by popping the saved
		/// state and pushing a new one, so clips never nest and the stack depth stays the same.
		/// </summary>
		public void TestToList(TUIRectangle ClippingBounds)
		{
			// Skips the work when the same non-empty rectangle is already the active clip.
			if (CurrentClip != TUIRectangle.Empty && CurrentClip == ClippingBounds) return;

			if (Clipping)
			{
				SetAttributes();
				EnableMenuItem();
			}
			ClipToRectangle(ClippingBounds);
			SetClipState(true, ClippingBounds);
		}

		/// <summary>
		/// Ends the active clip by restoring and saving again, which closes the clip group and any
		/// transforms opened after it.
		/// </summary>
		public void OutlineType()
		{
			if (!Clipping) return;
			SetAttributes();
			EnableMenuItem();

			SetClipState(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Saves the group count and a copy of the matrix; every SetAttributes needs a matching
		/// earlier call.
		/// </summary>
		public void EnableMenuItem()
		{
			SavedStates.Push(new ArraySeq_int(OpenGroups, ClearLog()));
		}

		/// <summary>
		/// Restores the last saved state. It closes the groups opened since that save; for example,
		/// 1 group at save and 3 now closes 2. Stack.Pop throws InvalidOperationException when the
		/// stack is empty.
		/// </summary>
		public void SetAttributes()
		{
			var state = SavedStates.Pop();
			CloseGroups(OpenGroups - state.SignedExpiry);
			Matrix = state.Trials;
		}

		/// <summary>
		/// Link to a url.
		/// </summary>
		/// <param name="X">X Coordinate.</param>
		/// <param name="Y">Y Coordinate.</param>
		/// <param name="Width">Link Width.</param>
		/// <param name="Height">Link Height.</param>
		/// <param name="LinkValue">Link target.</param>
		public void TestIndexOf(double X, double Y, double Width, double Height, string LinkValue)
		{
			Writer.WriteStartElement("a");
			Writer.WriteAttributeString("href", "http://www.w3.org/1999/xlink", LinkValue);

			// A transparent rectangle is the clickable area of the link, so the link adds nothing
			// visible.
			Writer.WriteStartElement("rect");
			Writer.WriteAttributeString("fill", "white");
			Writer.WriteAttributeString("fill-opacity", "0");
			WriteRect(new TUIRectangle(X, Y, Width, Height));

			Writer.WriteEndElement();
			Writer.WriteEndElement();
		}

		/// <summary>
		/// This method and the next ones to SelectAll have empty bodies.
		/// </summary>
		public void OnTimerFired(double X, double Y, double Width, double Height, int flags, double value, double factor)
		{
		}

		public void Refresh(double X, double Y, double Width, double Height, string text)
		{
		}

		public void TextNode(AXmlAttribute attribute, string value)
		{
		}

		public void TagToType(int value1, int value2)
		{
		}

		public void AnimateShow()
		{
		}

		public void TypedCreate()
		{
		}

		public void UrlEncode(int value1, int value2)
		{
		}

		public int SelectAll
		{
			get { return 0; }
		}

		/// <summary>
		/// The default brush, pen and background brush read as null after Exception2.
		/// </summary>
		public TUIBrush ConsumedData
		{
			get { return DefaultBrush; }
		}

		public TUIBrush SelectColumns
		{
			get { return BackgroundBrush; }
		}

		public TUIPen ToplevelTypes
		{
			get { return DefaultPen; }
		}
	}
}
