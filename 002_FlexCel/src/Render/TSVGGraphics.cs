/*
 * Turns drawing calls from the shared renderer base into one SVG document, written straight to an
 * XmlWriter as each call arrives. CreateIfNeeded opens the root svg element, the drawing calls
 * append shapes, text, images and links, and FindOneByIdAs closes every open group and the root.
 * Clip paths and fill definitions are collected in two lists during drawing and are only written
 * out, inside one defs element, at the end. Transforms and clips open nested g elements that are
 * tracked by a counter, while a parallel 2D matrix mirrors every transform written. SaveState and
 * RestoreState snapshot that counter and matrix so whole groups can be closed together.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FlexCel.Render
{
	/// <summary>
	/// This class paints SVG (Scalable Vector Graphics) files. This is a XML based vector only format.
	/// </summary>
	internal class TSVGGraphics: TBaseGraphics
	{
		#region Tables
		/// <summary>
		/// Every element and attribute goes to this writer in call order, so each method must open
		/// and close its elements without leaving one half written.
		/// </summary>
		private readonly XmlWriter SvgWriter;
		/// <summary>
		/// Holds the rectangle of the last SetClipReplace, or Empty after an intersect or exclude
		/// clip, and is what ClipBounds reports.
		/// </summary>
		private TUIRectangle CurrentClip = TUIRectangle.Empty;
		#endregion

		private TUISize PageSize;
		/// <summary>
		/// True while a clip group has been opened since the last ResetClip; SetClipReplace and
		/// ResetClip use it to decide whether groups must be unwound first.
		/// </summary>
		private bool HasClip;
		/// <summary>
		/// Number of g elements opened by transforms and clips and not yet closed; RestoreState and
		/// FindOneByIdAs rely on it to write the right number of end tags.
		/// </summary>
		private int OpenGroups;
		private readonly FLOAT10 ClipPaths;
		private readonly RawFileCopier Gradients;
		private readonly bool LinksInNewWindow;
		/// <summary>
		/// Affine matrix in the six-number form [a, b, c, d, e, f], kept in step with the transform
		/// attributes written so Transform and GetMatrix can report where drawing lands.
		/// </summary>
		private double[] CurrentMatrix;
		internal const string Unresolved = "http://www.w3.org/1999/xlink";
		private const string SvgNamespace = "http://www.w3.org/2000/svg";
		/// <summary>
		/// Each entry pairs an OpenGroups count with a matrix copy; popping one closes the groups
		/// opened since it was pushed.
		/// </summary>
		private readonly Stack<HelpActions> SavedStates = [];

		/// <summary>
		/// The matrix starts as identity, and both definition lists receive the same base name.
		/// </summary>
		internal TSVGGraphics(XmlWriter writer, string baseName, bool linksInNewWindow)
		{
			SvgWriter = writer;
			ClipPaths = new FLOAT10(baseName);
			Gradients = new RawFileCopier(baseName);
			LinksInNewWindow = linksInNewWindow;
			CurrentMatrix = [1, 0, 0, 1, 0, 0];
		}

		/// <summary>
		/// Resets group count and matrix, then pushes an initial saved state so that later clip
		/// resets always have a state to restore to.
		/// </summary>
		public override void CreateSFormat()
		{
			base.CreateSFormat();
			OpenGroups = 0;
			CurrentMatrix = [1, 0, 0, 1, 0, 0];
			SaveState();
		}

		#region Public


		/// <summary>
		/// Opens the root svg element and leaves it open; FindOneByIdAs must be called later to
		/// close it. Width, height and viewBox come from the page size unless a caller attribute of
		/// the same name and no namespace is supplied. For example, a size of 595.3 by 841.9 gives
		/// width 595.3pt, height 841.9pt and viewBox 0 0 595.3 841.9.
		/// </summary>
		public void CreateIfNeeded(string title, string description, TUISize size, IEnumerable<TSVGAttribute> extraAttributes)
		{
			PageSize = size;

			SvgWriter.WriteStartElement("svg", SvgNamespace);
			SvgWriter.WriteAttributeString("xmlns", "xlink", null, Unresolved);
			if (!HasAttribute(extraAttributes, "version")) SvgWriter.WriteAttributeString("version", "1.1");
			// The viewBox uses the same numbers as width and height in pt, so one user unit equals
			// one point. An extra attribute of the same name replaces the default.
			if (!HasAttribute(extraAttributes, "viewBox")) SvgWriter.WriteAttributeString("viewBox", "0 0 " + MapVirtualKey(size.Width) + " " + MapVirtualKey(size.Height));
			if (!HasAttribute(extraAttributes, "width")) SvgWriter.WriteAttributeString("width", MapVirtualKey(size.Width) + "pt");
			if (!HasAttribute(extraAttributes, "height")) SvgWriter.WriteAttributeString("height", MapVirtualKey(size.Height) + "pt");

			// Caller attributes are written after the defaults, so only attributes not already
			// skipped above should share a name with them.
			if (extraAttributes != null)
			{
				foreach (TSVGAttribute att in extraAttributes)
				{
					SvgWriter.WriteAttributeString(att.Name, att.Namespace, att.Value);
				}
			}

			// Title and desc are written only when non-empty, as the first children of the root.
			if (!string.IsNullOrEmpty(title)) SvgWriter.WriteElementString("title", title);
			if (!string.IsNullOrEmpty(description)) SvgWriter.WriteElementString("desc", description);
		}

		/// <summary>
		/// Only attributes with no namespace count, so a namespaced attribute named width does not
		/// suppress the default width.
		/// </summary>
		private static bool HasAttribute(IEnumerable<TSVGAttribute> attributes, string name)
		{
			return attributes != null && attributes.Any(att => att.Name == name && string.IsNullOrEmpty(att.Namespace));
		}

		/// <summary>
		/// Ends the document: all groups are closed first so the defs element sits directly under
		/// the root. The defs element is written only when at least one clip path or fill
		/// definition was collected.
		/// </summary>
		public void FindOneByIdAs()
		{
			CloseGroups(OpenGroups);
			if (ClipPaths.Count > 0 || Gradients.Count > 0)
			{

				SvgWriter.WriteStartElement("defs");
				WriteClipPaths();
				WriteGradients();
				SvgWriter.WriteEndElement();
			}


			// Closes the root svg element opened in CreateIfNeeded.
			SvgWriter.WriteEndElement();
		}

		#endregion

		#region Privates

		/// <summary>
		/// Writes one end tag per group and lowers the counter by the same amount; a count of zero
		/// writes nothing.
		/// </summary>
		private void CloseGroups(int howMany)
		{
			for (int i = 0; i < howMany; i++)
			{
				SvgWriter.WriteEndElement();
			}
			OpenGroups -= howMany;
		}

		#endregion

		#region Protected
		public override TUIRectangle ClipBounds
		{
			get
			{
				return CurrentClip;
			}
		}

		/// <summary>
		/// Opens a group that stays open until RestoreState or FindOneByIdAs closes it. The angle
		/// is negated both in the rotate attribute and in the radians used for the matrix, so the
		/// two stay in agreement; translating to the pivot and back makes the rotation happen about
		/// (x, y).
		/// </summary>
		public override void Rotate(double x, double y, double angleInDegrees)
		{
			SvgWriter.WriteStartElement("g");
			OpenGroups++;
			SvgWriter.WriteAttributeString("transform", "translate(" + MapVirtualKey(x) + "," + MapVirtualKey(y) + ") rotate(" + MapVirtualKey(-angleInDegrees) + ") translate(" + MapVirtualKey(-x) + "," + MapVirtualKey(-y) + ")");
			double rad = -angleInDegrees * Math.PI / 180;

			double a = Math.Cos(rad);
			double d = Math.Sin(rad);

			// The matrix gets the same three steps in the same order as the transform attribute.
			TranslateMatrix(ref CurrentMatrix, x, y);
			RotateMatrix(ref CurrentMatrix, a, d);
			TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		/// <summary>
		/// Scales about the point (x, y) by wrapping the scale in translations, and mirrors the
		/// same steps in CurrentMatrix; the opened group is closed later by RestoreState or
		/// FindOneByIdAs.
		/// </summary>
		public override void Scale(double x, double y, double xScale, double yScale)
		{
			SvgWriter.WriteStartElement("g");
			OpenGroups++;
			SvgWriter.WriteAttributeString("transform", "translate(" + MapVirtualKey(x) + "," + MapVirtualKey(y) + ") scale(" + MapVirtualKey(xScale) + "," + MapVirtualKey(yScale) + ") translate(" + MapVirtualKey(-x) + "," + MapVirtualKey(-y) + ")");
			TranslateMatrix(ref CurrentMatrix, x, y);
			ScaleMatrix(ref CurrentMatrix, xScale, yScale);
			TranslateMatrix(ref CurrentMatrix, -x, -y);
		}

		/// <summary>
		/// Scales about the origin; like the other transforms it leaves a group open.
		/// </summary>
		public override void Scale(double xScale, double yScale)
		{
			SvgWriter.WriteStartElement("g");
			OpenGroups++;
			SvgWriter.WriteAttributeString("transform", "scale(" + MapVirtualKey(xScale) + "," + MapVirtualKey(yScale) + ")");
			ScaleMatrix(ref CurrentMatrix, xScale, yScale);
		}

		/// <summary>
		/// Maps a point through the matrix that mirrors every transform written so far.
		/// </summary>
		public override TPointF Transform(TPointF p)
		{
			return Transform(p, CurrentMatrix);
		}

		/// <summary>
		/// Returns a copy, so callers and saved states cannot change CurrentMatrix through the
		/// returned array.
		/// </summary>
		public override double[] GetMatrix()
		{
			return (double[])CurrentMatrix.Clone();
		}

		/// <summary>
		/// Formats a number with invariant culture and at most four decimals, so 1.23456 becomes
		/// 1.2346 and 2.0 becomes 2.
		/// </summary>
		public static string MapVirtualKey(double value)
		{
			string ret = value.ToString("0.####", CultureInfo.InvariantCulture);
			// A tiny negative value such as -0.00001 rounds to -0, which is written as 0 instead.
			if (ret == "-0") return "0";
			return ret;
		}

		public static string CreateLookupX(TUIColor color)
		{
			return THtmlColors.GetColor(color);
		}

		/// <summary>
		/// Joins the dash lengths from DashCalculator with single spaces, for example 3 1 1 1; a
		/// null dash array gives an empty string.
		/// </summary>
		private static string GetDashArray(TUIDashStyle dashStyle, double width, TLineCap capStyle)
		{
			double[] arr = DashCalculator.GetDashStyle(dashStyle, width, capStyle, true);
			// An empty result tells WritePen to omit stroke-dasharray, leaving a solid line.
			if (arr == null) return string.Empty;
			StringBuilder ret = new();
			for (int i = 0; i < arr.Length; i++)
			{
				if (i > 0) ret.Append(' ');
				ret.Append(MapVirtualKey(arr[i]));
			}
			return ret.ToString();
		}

		/// <summary>
		/// A null pen writes stroke-width 0, so the shape shows no outline.
		/// </summary>
		private void WritePen(TUIPen pen)
		{
			if (pen == null)
			{
				SvgWriter.WriteAttributeString("stroke-width", "0");
				return;
			}

			SvgWriter.WriteAttributeString("stroke", CreateLookupX(pen.Color));
			SvgWriter.WriteAttributeString("stroke-opacity", MapVirtualKey(pen.Color.A / 255.0));
			// Widths below 0.12 are raised to 0.12, so a zero-width pen still draws a visible
			// hairline.
			SvgWriter.WriteAttributeString("stroke-width", MapVirtualKey(Math.Max(0.12, pen.Width)));

			string dash = GetDashArray(pen.DashStyle, pen.Width, pen.LineCap);
			if (!string.IsNullOrEmpty(dash)) SvgWriter.WriteAttributeString("stroke-dasharray", dash);

			// Flat maps to butt, which is the SVG default, so the attribute is only written for
			// other caps.
			if (pen.LineCap != TLineCap.Flat)
			{
				SvgWriter.WriteAttributeString("stroke-linecap", GetLineCap(pen.LineCap));
			}

			if (pen.LineJoin != TLineJoin.Miter)
			{
				SvgWriter.WriteAttributeString("stroke-linejoin", GetLineJoin(pen.LineJoin));
			}

			// A miter limit is written only for miter joins, and only when it is not negative.
			if (pen.LineJoin == TLineJoin.Miter && pen.MiterLimit >= 0) SvgWriter.WriteAttributeString("stroke-miterlimit", MapVirtualKey(pen.MiterLimit));
		}

		private static string GetLineCap(TLineCap cap)
		{
			switch (cap)
			{
				case TLineCap.Round:
					return "round";

				case TLineCap.Square:
					return "square";

				default:
					return "butt";
			}
		}

		private static string GetLineJoin(TLineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case TLineJoin.Bevel:
					return "bevel";

				case TLineJoin.Round:
					return "round";

				default:
					return "miter";
			}
		}

		/// <summary>
		/// Font size uses the point size as px; because the viewBox makes one user unit one point,
		/// this keeps text at its point size.
		/// </summary>
		private void WriteFont(TUIFont font, TUITextDecoration extraData)
		{
			SvgWriter.WriteAttributeString("font-family", CommentType.WriteSection(font.Name));
			if (font.Italic) SvgWriter.WriteAttributeString("font-style", "italic");
			if (font.Bold) SvgWriter.WriteAttributeString("font-weight", "bold");
			SvgWriter.WriteAttributeString("font-size", MapVirtualKey(font.SizeInPoints) + "px");
			// Single and Double underline both write underline, and strikeout is appended, so both
			// together give underline line-through.
			string line = "";
			switch (extraData.Underline)
			{
				case TUIUnderline.Single:
					line = "underline";
					break;

				case TUIUnderline.Double:
					line = "underline";
					break;
			}

			// Any strikeout style other than None adds line-through.
			if (extraData.Strikeout != TUIStrikeout.None)
			{
				if (line != "") line += " ";
				line += "line-through";
			}

			if (line != "") SvgWriter.WriteAttributeString("text-decoration", line);
		}

		/// <summary>
		/// Solid brushes write a colour and opacity inline; each other brush kind is added to
		/// Gradients and the fill refers to the returned name. Null or any other brush type writes
		/// fill none.
		/// </summary>
		private void WriteBrush(TUIBrush brush)
		{
			if (FlxUtils.IsType<TUISolidBrush>(brush, out TUISolidBrush solidBrush))
			{
				WriteSolidFill(solidBrush.Color);
			}
			else if (FlxUtils.IsType<TUILinearGradientBrush>(brush, out TUILinearGradientBrush lbr))
			{
				// The returned name is used in the url reference, so this call must happen before
				// the fill attribute is written.
				string gradName = Gradients.GetLineEnd(lbr);
				SvgWriter.WriteAttributeString("fill", "url(#" + gradName + ")");
			}
			else if (FlxUtils.IsType<TUIPathGradientBrush>(brush, out TUIPathGradientBrush pbr))
			{
				string gradName = Gradients.GetCodeBlocks(pbr);
				SvgWriter.WriteAttributeString("fill", "url(#" + gradName + ")");
			}
			else if (FlxUtils.IsType<TUITextureBrush>(brush, out TUITextureBrush tbr))
			{
				string gradName = Gradients.LocatePosRange(tbr);
				SvgWriter.WriteAttributeString("fill", "url(#" + gradName + ")");
			}
			else if (FlxUtils.IsType<TUIHatchBrush>(brush, out TUIHatchBrush hbr))
			{
				string gradName = Gradients.SlopesEqual(hbr);
				SvgWriter.WriteAttributeString("fill", "url(#" + gradName + ")");
			}
			else
			{
				// Reached for a null brush, which is how outline-only shapes get no fill.
				SvgWriter.WriteAttributeString("fill", "none");
			}
		}

		private void WriteSolidFill(TUIColor color)
		{
			SvgWriter.WriteAttributeString("fill", CreateLookupX(color));
			SvgWriter.WriteAttributeString("fill-opacity", MapVirtualKey(color.A / 255.0));
		}

		/// <summary>
		/// Writes each collected fill definition with its attributes and child elements, such as
		/// gradient stops, in the order they were added.
		/// </summary>
		private void WriteGradients()
		{
			for (int i = 0; i < Gradients.Count; i++)
			{
				TSVGFillDefinition gradient = Gradients[i];

				SvgWriter.WriteStartElement(gradient.Element.Name);
				// Ids are made from a 1-based position.
				SvgWriter.WriteAttributeString("id", Gradients.VisitOrderBy(i + 1));
				foreach (TSVGFillAttribute fillAtt in gradient.Element.Attributes)
				{
					SvgWriter.WriteAttributeString(fillAtt.FindElement(), fillAtt.GetFormToken(), fillAtt.BackquotesWork());
				}
				foreach (TSVGFillElement stop in gradient.Children)
				{
					SvgWriter.WriteStartElement(stop.Name);
					foreach (TSVGFillAttribute fillAtt in stop.Attributes)
					{
						SvgWriter.WriteAttributeString(fillAtt.FindElement(), fillAtt.GetFormToken(), fillAtt.BackquotesWork());
					}
					SvgWriter.WriteEndElement();
				}
				SvgWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes a points attribute as space-separated x,y pairs, for example 1,2 3.5,4.
		/// </summary>
		private void WritePoints(TPointF[] p)
		{
			StringBuilder pointString = new();

			for (int i = 0; i < p.Length; i++)
			{
				if (i > 0) pointString.Append(' ');
				pointString.Append(MapVirtualKey(p[i].X));
				pointString.Append(',');
				pointString.Append(MapVirtualKey(p[i].Y));
			}
			SvgWriter.WriteAttributeString("points", pointString.ToString());
		}

		/// <summary>
		/// Registers the clip shape in ClipPaths and opens a group that refers to it, so everything
		/// drawn until the group closes is clipped. The group is counted in OpenGroups and closed
		/// by RestoreState, ResetClip or FindOneByIdAs.
		/// </summary>
		private void StartClipGroup(TSVGClip op)
		{
			string clipName = ClipPaths.TemplateId(op);
			SvgWriter.WriteStartElement("g");
			OpenGroups++;
			SvgWriter.WriteAttributeString("clip-path", "url(#" + clipName + ")");

		}

		/// <summary>
		/// Each clipPath element gets a 1-based id from ClipPaths and one shape chosen by the clip
		/// style; any other style leaves the clipPath empty.
		/// </summary>
		private void WriteClipPaths()
		{
			for (int i = 0; i < ClipPaths.Count; i++)
			{
				TSVGClip item = ClipPaths[i];
				SvgWriter.WriteStartElement("clipPath");
				SvgWriter.WriteAttributeString("id", ClipPaths.OnSeatAssigned(i + 1));
				switch (item.Clipping)
				{
					case TClippingStyle.Include: //intersect. We assume rects only can interesect.
						WriteIncludeClip(item);
						break;

					case TClippingStyle.Exclude: //complex
						WriteExcludeClip(item);
						break;
				}
				SvgWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// The shape kind picks the element: RecordType a rect built from two corner points,
		/// TheBinder a path of bezier subpaths, AnyValue a polygon. Any other kind throws an
		/// internal error.
		/// </summary>
		private void WriteIncludeClip(TSVGClip item)
		{
			switch (item.Shape)
			{
				case TSVGClipShape.RecordType:
					SvgWriter.WriteStartElement("rect");
					// Points[0] holds the top-left corner at index 0 and the bottom-right corner
					// at index 1, as stored by FillRectangle and AddRectClip.
					WriteRect(TUIRectangle.FromLTRB(item.Points[0][0].X, item.Points[0][0].Y, item.Points[0][1].X, item.Points[0][1].Y));
					SvgWriter.WriteEndElement();
					break;

				case TSVGClipShape.TheBinder:
					SvgWriter.WriteStartElement("path");
					StringBuilder path = new();
					string cmd = "";
					// Null or empty point arrays are skipped; subpaths after the first are
					// separated by one space.
					for (int i = 0; i < item.Points.Length; i++)
					{
						if (item.Points[i] != null && item.Points[i].Length >= 1)
						{
							AppendBezier(ref path, item.Points[i], cmd);
							cmd = " ";
						}
					}
					SvgWriter.WriteAttributeString("d", path.ToString());
					SvgWriter.WriteEndElement();
					break;

				case TSVGClipShape.AnyValue:
					SvgWriter.WriteStartElement("polygon");
					WritePoints(item.Points[0]);
					SvgWriter.WriteEndElement();
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Builds a clip that keeps everything except the shape: the full page rectangle is
		/// followed by the shape in one path. Under the even-odd rule the overlap becomes a hole.
		/// </summary>
		private void WriteExcludeClip(TSVGClip item)
		{
			// Written on the clipPath element itself, before its child shape is opened.
			SvgWriter.WriteAttributeString("clip-rule", "evenodd");
			switch (item.Shape)
			{
				case TSVGClipShape.RecordType:
					SvgWriter.WriteStartElement("path");
					SvgWriter.WriteAttributeString("d", GetFullPageRect() + " M" + MapVirtualKey(item.Points[0][0].X) + "," + MapVirtualKey(item.Points[0][0].Y)
						+ " L" + MapVirtualKey(item.Points[0][0].X) + "," + MapVirtualKey(item.Points[0][1].Y)
						+ " L" + MapVirtualKey(item.Points[0][1].X) + "," + MapVirtualKey(item.Points[0][1].Y)
						+ " L" + MapVirtualKey(item.Points[0][1].X) + "," + MapVirtualKey(item.Points[0][0].Y) + " Z");
					SvgWriter.WriteEndElement();
					break;

				case TSVGClipShape.TheBinder:
					SvgWriter.WriteStartElement("path");
					StringBuilder path = new();
					string cmd = GetFullPageRect();
					for (int i = 0; i < item.Points.Length; i++)
					{
						if (item.Points[i] != null && item.Points[i].Length >= 1)
						{
							AppendBezier(ref path, item.Points[i], cmd);
							// The page outline precedes only the first subpath, so every curve is
							// cut out of the page under the even-odd rule.
							cmd = " ";
						}
					}
					SvgWriter.WriteAttributeString("d", path.ToString());
					SvgWriter.WriteEndElement();
					break;

				// The polygon is added as one more subpath after the page outline, again leaving a
				// hole where it lies.
				case TSVGClipShape.AnyValue:
					SvgWriter.WriteStartElement("path");
					SvgWriter.WriteAttributeString("d", GetFullPageRect() + GetPolygonPath(item.Points[0]));
					SvgWriter.WriteEndElement();
					break;

				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
		}

		/// <summary>
		/// Builds an open path such as M0,0L10,0L10,5 from the points; an empty array gives an
		/// empty string.
		/// </summary>
		private static string GetPolygonPath(TPointF[] pts)
		{
			if (pts.Length == 0) return "";

			StringBuilder ret = new();
			ret.Append("M" + MapVirtualKey(pts[0].X) + "," + MapVirtualKey(pts[0].Y));
			for (int i = 1; i < pts.Length; i++)
			{
				ret.Append("L" + MapVirtualKey(pts[i].X) + "," + MapVirtualKey(pts[i].Y));
			}
			return ret.ToString();
		}

		/// <summary>
		/// Uses the page size saved by CreateIfNeeded, so exclusion clips need that call to have
		/// happened first.
		/// </summary>
		private string GetFullPageRect() //covers the entire clipping area.
		{
			return "M0,0 L" + MapVirtualKey(PageSize.Width) + ",0 L" + MapVirtualKey(PageSize.Width) + "," + MapVirtualKey(PageSize.Height) + " L0," + MapVirtualKey(PageSize.Height) + " Z";
		}

		/// <summary>
		/// Writes x, y, width and height attributes on the element that is currently open.
		/// </summary>
		private void WriteRect(TUIRectangle r)
		{
			SvgWriter.WriteAttributeString("x", MapVirtualKey(r.X));
			SvgWriter.WriteAttributeString("y", MapVirtualKey(r.Y));
			SvgWriter.WriteAttributeString("width", MapVirtualKey(r.Width));
			SvgWriter.WriteAttributeString("height", MapVirtualKey(r.Height));
		}

		/// <summary>
		/// Writes one subpath as a move to the first point and then a cubic curve through the rest,
		/// three points per segment. When the remaining points do not fill whole segments, the last
		/// point is repeated. For example, 5 points give pointCount 7, so 2 copies are added and 2
		/// segments result; 2 points are padded to 4 for one segment.
		/// </summary>
		private static void AppendBezier(ref StringBuilder path, TPointF[] pp, string pre)
		{
			// pre separates this subpath from earlier output, or carries the page outline for an
			// exclusion clip.
			if (pre != null) path.Append(pre);
			path.Append('M');
			path.Append(MapVirtualKey(pp[0].X));
			path.Append(' ');
			path.Append(MapVirtualKey(pp[0].Y));
			path.Append('C');

			// Index 0 is already used by the move command, so the curve data starts at index 1.
			for (int i = 1; i < pp.Length; i++)
			{
				if (i > 1)
				{
					if (i % 12 == 1) //new line every 4 curve segments.
						path.Append('\n');
					else
						path.Append(' ');
				}

				path.Append(MapVirtualKey(pp[i].X));
				path.Append(' ');
				path.Append(MapVirtualKey(pp[i].Y));
			}
			// No padding is needed for 4, 7, 10 and so on points, which already fill whole
			// segments.
			if (pp.Length < 4 || ((pp.Length - 4) % 3) != 0)
			{
				int pointCount = 4;
				// For 8 points: 7 + (3 / 3) * 3 = 10, so 2 copies are added and 3 segments are
				// written.
				if (pp.Length > pointCount) pointCount = 7 + (pp.Length - 5) / 3 * 3;
				for (int i = pp.Length; i < pointCount; i++)
				{
					path.Append(' ');
					path.Append(MapVirtualKey(pp[pp.Length - 1].X));
					path.Append(' ');
					path.Append(MapVirtualKey(pp[pp.Length - 1].Y));
				}
			}
		}

		/// <summary>
		/// Forwards to the full overload with no marker pen.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo svgText, TUIFont font, TUITextDecoration extraData, TUIBrush brush,
			ref double x, double y, bool mMeasureOnly, double lineSpacingPixels, TUIInfo info)
		{
			DrawString(svgText, font, extraData, null, brush, ref x, y, mMeasureOnly, lineSpacingPixels, info);
		}

		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration extraData, TUIPen markerPen, TUIBrush brush,
			ref double x, double baseLineY, bool measureOnly, double lineSpacingPixels, TUIInfo info)
		{
			// Text whose start point fails the CaretLayer range check is skipped before anything is
			// written.
			if (FlexCel.Core.CaretLayer.CancelStart(x, baseLineY)) return;	//Optimization

			TFlxReadingOrder ro = text.DefinedReadingOrder();

			#region Validate
			// Empty text writes nothing. Line breaks are removed, since this element draws a
			// single line.
			if (string.IsNullOrEmpty(text.Text.Value)) return;
			string text2 = text.Text.Value.Replace("\n", "");
			#endregion

			// For right-to-left text the x attribute is moved right by lineSpacingPixels.
			double origX = x;
			if (ro == TFlxReadingOrder.RightToLeft)
			{
				origX += lineSpacingPixels;
			}
			SvgWriter.WriteStartElement("text");

			SvgWriter.WriteAttributeString("x", MapVirtualKey(origX));
			// The y attribute is the baseline minus the font descent.
			double chosenY = baseLineY - FontDescent(font);
			SvgWriter.WriteAttributeString("y", MapVirtualKey(chosenY));

			// Plain text, or text without rendering info, becomes one text element with its font,
			// pen and brush attributes. Rich text is handed run by run to the MvxMessage callback
			// through UnicodeBreak.
			if (text.Text.RTFRunCount == 0 || info == null)
			{
				WriteTextContent(text2, font, extraData, markerPen, brush, ro, chosenY, chosenY);
				SvgWriter.WriteEndElement();

				// x is advanced only when measureOnly is set. Right-to-left text moves x backwards
				// through IncX.
				if (measureOnly) x += IncX(MeasureString(text, font, new TPointF(origX, baseLineY), info).Width, ro);
			}
			else
			{
				// The direction is written on the outer text element before any runs are written.
				WriteDirection(ro);
				MvxMessage message = new(SvgWriter, info, chosenY, font, extraData, markerPen, brush, ro, chosenY,
					(runText, runFont, runDecoration, runPen, runBrush, readingOrder, runY, baseY) =>
					{
						WriteTextContent(runText, runFont, runDecoration, runPen, runBrush, readingOrder, runY, baseY);
					},
					(f) => FontDescent(f));

				text.UnicodeBreak(false, message);

				SvgWriter.WriteEndElement();
				if (measureOnly) x += IncX(MeasureString(text, font, new TPointF(origX, baseLineY), info).Width, ro);
			}


		}

		private void WriteTextContent(string newText, TUIFont font, TUITextDecoration extraData,
			TUIPen markerPen, TUIBrush brush, TFlxReadingOrder ro, double y, double defaultY)
		{
			//the text we go here must be already processed with extra "spaces" to support right to get a diferent origin on right to left and left to right text.
			//Trim of spaces at end and beggining won't work. We migth convert them to non-breaking spaces.

			bool preserveSpaces;
			string finalText = GetSvgText(newText, out preserveSpaces);

			// A run only writes its own y when it differs from the y already on the text element.
			if (y != defaultY) SvgWriter.WriteAttributeString("y", MapVirtualKey(y));
			// Written in the XML namespace so the writer emits it as xml:space. Without it, runs
			// of spaces or leading spaces would collapse when shown.
			if (preserveSpaces) SvgWriter.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
			WriteFont(font, extraData);

			WritePen(markerPen);
			WriteBrush(brush);

			WriteDirection(ro);
			// Attributes must all be written before the content, since XmlWriter cannot add
			// attributes after text.
			SvgWriter.WriteValue(finalText);
		}

		/// <summary>
		/// Right-to-left text advances towards smaller x, so the width is negated.
		/// </summary>
		public override double IncX(double dx, TFlxReadingOrder ro)
		{
			if (ro == TFlxReadingOrder.RightToLeft) return -dx;
			return dx;
		}

		private void WriteDirection(TFlxReadingOrder ro)
		{
			switch (ro)
			{
				case TFlxReadingOrder.LeftToRight:
				case TFlxReadingOrder.Context:
					break;

				case TFlxReadingOrder.RightToLeft:
					SvgWriter.WriteAttributeString("direction", "rtl");
					SvgWriter.WriteAttributeString("dir", "rtl");
					break;
			}
		}

		/// <summary>
		/// Replaces characters the XML writer would reject with spaces and reports whether spacing
		/// must be preserved. Nothing is copied until the first replacement: ret stays null and the
		/// input string is returned as is.
		/// </summary>
		private static string GetSvgText(string text, out bool preserveSpaces)
		{
			preserveSpaces = false;
			if (string.IsNullOrEmpty(text)) return text;
			StringBuilder ret = null;
			int j = 0;
			// Starts as true, so a leading space also counts as a repeated space and sets
			// preserveSpaces.
			bool lastSpace = true;

			for (int i = 0; i < text.Length; i++)
			{
				// Printable characters up to U+FFFD are kept as they are, a surrogate only as half of a
				// pair. Control characters, a lone surrogate and anything above that range are replaced
				// by a space, so the XML writer never gets characters it would reject.
				if (text[i] <= 0xfffd && text[i] > ' ' && (!char.IsSurrogate(text[i]) || char.IsSurrogatePair(text, i) || (i > 0 && char.IsSurrogatePair(text, i - 1))))
				{
					lastSpace = false;
					continue;
				}
				// Spaces, tabs and newlines are kept. A second one in a row, as in a  b, sets
				// preserveSpaces.
				if (text[i] == ' ' || text[i] == '\t' || text[i] == '\n')
				{
					if (lastSpace) preserveSpaces = true;
					else lastSpace = true;

					continue;
				}

				lastSpace = false;

				if (ret == null) ret = new StringBuilder(text.Length + 30);
				ret.Append(text, j, i - j);
				ret.Append(' ');
				j = i + 1;
			}

			// Copies the tail after the last replaced character.
			if (ret == null) return text;
			ret.Append(text, j, text.Length - j);
			return ret.ToString();
		}

		/// <summary>
		/// The location is not used; measuring depends only on text, font and info.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF loc, TUIInfo info)
		{
			return MeasureString(text, font, info);
		}

		/// <summary>
		/// For null or empty text, a sample string is measured to get a line height, and its width
		/// is set to 0.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			if (text == null || text.Text.Length == 0)
			{
				TUISize size = MeasureString(TTextAndUnicodeInfo.Mg, font, info);
				size.Width = 0;
				return size;
			}
			else
				return MeasureString(text, font, info);
		}

		/// <summary>
		/// Measures at 72 dpi, so widths and heights come out in points, the same unit the page
		/// uses.
		/// </summary>
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			return new TUISize(font.GetWidth((string)text.Text, 72, text.DefinedReadingOrder()), font.GetHeight(72));
		}

		public override double FontDescent(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Nothing is written for a null pen or fewer than two points; fill is none so the polyline
		/// is not closed into a filled shape.
		/// </summary>
		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null || points.Length < 2) return;

			SvgWriter.WriteStartElement("polyline");
			WritePen(pen);
			WriteBrush(null);
			WritePoints(points);
			SvgWriter.WriteEndElement();
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle r)
		{
			if (brush == null) return;

			SvgWriter.WriteStartElement("rect");
			// No outline is wanted for a plain fill, so the pen is written as zero width.
			WritePen(null);
			WriteBrush(brush);
			WriteRect(r);
			SvgWriter.WriteEndElement();
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle r, TClippingStyle clipOp)
		{
			if (brush == null) return;

			// Without a clip style the rect is drawn. A clip style only opens a clip group and
			// draws nothing.
			if (clipOp == TClippingStyle.None) //Otherwise we can optimize
			{
				SvgWriter.WriteStartElement("rect");
				WriteBrush(brush);
				WriteRect(r);
				SvgWriter.WriteEndElement();
				return;
			}

			// Stores the rectangle as top-left and bottom-right corners, the layout
			// WriteIncludeClip and WriteExcludeClip expect.
			List<TPointF[]> records = [
				new TPointF[] { new TPointF(r.Left, r.Top), new TPointF(r.Right, r.Bottom) },
			];
			StartClipGroup(new TSVGClip(TSVGClipShape.RecordType, clipOp, records[0]));
			SetClipState(true, TUIRectangle.Empty);
		}

		public override void FillRectangle(TUIBrush brush, double x, double y, double w, double h)
		{
			if (brush == null) return;

			SvgWriter.WriteStartElement("rect");
			WritePen(null);
			WriteBrush(brush);
			WriteRect(new TUIRectangle(x, y, w, h));
			SvgWriter.WriteEndElement();
		}

		public override void DrawRectangle(TUIPen pen, double x, double y, double w, double h)
		{
			if (pen == null) return;

			SvgWriter.WriteStartElement("rect");
			WritePen(pen);
			WriteBrush(null);

			WriteRect(new TUIRectangle(x, y, w, h));
			SvgWriter.WriteEndElement();
		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double w, double h)
		{
			if (pen == null && brush == null) return;

			SvgWriter.WriteStartElement("rect");
			WritePen(pen);
			WriteBrush(brush);

			WriteRect(new TUIRectangle(x, y, w, h));
			SvgWriter.WriteEndElement();
		}

		/// <summary>
		/// With no clip style, every subpath goes into a single path element with the pen and
		/// brush. With a clip style, the curves instead open a clip group and draw nothing.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clipOp)
		{
			if (points == null || points.Length < 1) return;

			if (clipOp == TClippingStyle.None) //Otherwise we can optimize
			{
				SvgWriter.WriteStartElement("path");
				WritePen(pen);
				WriteBrush(brush);
				StringBuilder path = new();
				string cmd = "";
				for (int j = 0; j < points.Length; j++)
				{
					if (points[j] != null && points[j].Length >= 1)
					{
						AppendBezier(ref path, points[j], cmd);
						cmd = " ";
						// closeCurve is read at the same index as points, so it needs an entry for
						// every non-empty subpath.
						if (closeCurve[j])
							path.Append(" Z");
					}
				}
				string d = path.ToString();
				SvgWriter.WriteAttributeString("d", d);
				SvgWriter.WriteEndElement();
				return;
			}

			// With a clip style and a null brush, nothing is written and the clip state is left
			// unchanged.
			if (brush != null)
			{
				StartClipGroup(new TSVGClip(TSVGClipShape.TheBinder, clipOp, points)); //SVG does not have bezier clips.
				SetClipState(true, TUIRectangle.Empty);
			}
		}

		/// <summary>
		/// Same split as the bezier version: no clip style draws a polygon, while a clip style with
		/// a brush opens a polygon clip group instead.
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clipOp)
		{

			if (clipOp == TClippingStyle.None) //Otherwise we can optimize
			{
				SvgWriter.WriteStartElement("polygon");
				WritePen(pen);
				WriteBrush(brush);
				WritePoints(points);
				SvgWriter.WriteEndElement();
				return;
			}

			if (brush != null) //svg does not have a curve clip method
			{
				StartClipGroup(new TSVGClip(TSVGClipShape.AnyValue, clipOp, points));
				SetClipState(true, TUIRectangle.Empty);
			}
		}

		public override void DrawImage(TUIImage img, TUIRectangle dest, TUIRectangle source, long natural,
			int rotateAngle, int shearAngle, int flip, TUIColor transpColor, Stream svg, Stream npg)
		{
			// Source sizes that round to zero or below skip the image.
			if (Convert.ToInt32(source.Width) <= 0 || Convert.ToInt32(source.Height) <= 0) return;

			// Any rotation, flip, transparent colour, shear other than 65536, or a non-JPEG image
			// with natural set means the pixels must be processed before writing.
			bool needsAtts = rotateAngle != 0 || shearAngle != 65536 || flip != 0 || transpColor != TUIColor.Empty;
			needsAtts = needsAtts || (img.RawFormat != TXlsImgType.Jpeg && natural != -1);

			// An untouched full-size source is embedded from its stream. The npg stream is
			// preferred and flagged as native SVG; otherwise the svg stream is used.
			if (!needsAtts && source.Top == 0 && source.Left == 0 && source.Width == img.Width && source.Height == img.Height)
			{
				Stream byteStream = npg == null ? svg : npg;
				WriteImage(npg != null, img, dest, byteStream, natural, img.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			using TUIImage cr = img.GetImageWithAtts(source, natural, rotateAngle, shearAngle, flip, transpColor, needsAtts);
			// When GetImageWithAtts returns null, the original image and stream are written
			// unchanged.
			if (cr == null)
			{
				WriteImage(false, img, dest, svg, natural, img.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			bool jpeg = img.RawFormat == TXlsImgType.Jpeg;
			WriteImage(false, cr, dest, null, -1, jpeg);
		}
		/// <summary>
		/// Zero or negative image or target sizes write nothing. The image is stretched to dest,
		/// since preserveAspectRatio is none.
		/// </summary>
		private void WriteImage(bool native, TUIImage image, TUIRectangle dest, Stream byteStream, long natural, bool jpeg)
		{
			if (image.Width <= 0 || image.Height <= 0) return;
			if (dest.Width <= 0 || dest.Height <= 0) return;

			string srcText = AboutClicked(native && byteStream != null, image, byteStream, natural, jpeg);
			// A null result skips the element; an empty string still writes an image with an empty
			// href.
			if (srcText == null) return;

			SvgWriter.WriteStartElement("image");
			WriteRect(dest);
			SvgWriter.WriteAttributeString("preserveAspectRatio", "none");
			SvgWriter.WriteAttributeString("href", Unresolved, srcText);
			SvgWriter.WriteEndElement();
		}

		/// <summary>
		/// Builds a base64 data URI for the href. Native mode embeds the stream as SVG; otherwise
		/// PNG or JPEG bytes are taken from the stream when its format matches. In all other cases
		/// the image is re-encoded as JPEG or PNG according to the jpeg flag.
		/// </summary>
		public static string AboutClicked(bool withNative, TUIImage img, Stream byteStream, long natural, bool jpeg)
		{
			if (withNative)
			{
				// Native mode with no stream gives an empty string rather than null.
				if (byteStream == null) return "";
				return THtmlDataUri.GetUriBase64("image/svg+xml", ReadAllBytes(byteStream));
			}
			else
			{
				if (byteStream != null)
				{
					if (img.RawFormat == TXlsImgType.Png)
					{
						return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(byteStream));
					}
					if (img.RawFormat == TXlsImgType.Jpeg)
					{
						return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(byteStream));
					}
				}

				using MemoryStream ms = new();
				if (jpeg)
				{
					img.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}
				else
				{
					img.Save(ms, TXlsImgType.Png);
					return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Rewinds the stream and reads its full length, so it needs a seekable stream whose length
		/// fits in an array.
		/// </summary>
		private static byte[] ReadAllBytes(Stream src)
		{
			src.Position = 0;
			byte[] ret = new byte[src.Length];
			Sh.Read(src, ret, 0, ret.Length);
			return ret;
		}

		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			if (pen == null) return;

			SvgWriter.WriteStartElement("line");
			WritePen(pen);
			SvgWriter.WriteAttributeString("x1", MapVirtualKey(x1));
			SvgWriter.WriteAttributeString("y1", MapVirtualKey(y1));
			SvgWriter.WriteAttributeString("x2", MapVirtualKey(x2));
			SvgWriter.WriteAttributeString("y2", MapVirtualKey(y2));
			SvgWriter.WriteEndElement();
		}

		/// <summary>
		/// Every clip method goes through here, so HasClip and CurrentClip are always updated
		/// together.
		/// </summary>
		private void SetClipState(bool v, TUIRectangle r)
		{
			HasClip = v;
			CurrentClip = r;
		}

		private void AddRectClip(TUIRectangle r)
		{
			List<TPointF[]> records = [[new TPointF(r.Left, r.Top), new TPointF(r.Right, r.Bottom)],];
			StartClipGroup(new TSVGClip(TSVGClipShape.RecordType, TClippingStyle.Include, records[0]));
		}

		/// <summary>
		/// Nests a further clip group inside any clip already open, so the areas intersect. The
		/// clip bounds become Empty because the resulting shape is not tracked.
		/// </summary>
		public override void SetClipIntersect(TUIRectangle r)
		{
			AddRectClip(r);
			// Leaving CurrentClip empty also keeps the next SetClipReplace from skipping as a
			// repeat.
			SetClipState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Restoring and then re-saving closes every group opened since the last save, including
		/// earlier clips and transforms, so the new clip replaces them instead of nesting inside.
		/// </summary>
		public override void SetClipReplace(TUIRectangle r)
		{
			// A repeated replace with the same non-empty rectangle writes nothing.
			if (CurrentClip != TUIRectangle.Empty && CurrentClip == r) return; //Same clip.

			// RestoreState pops the state pushed by CreateSFormat or an earlier SaveState, and
			// SaveState pushes it back at once.
			if (HasClip)
			{
				RestoreState();
				SaveState();
			}
			AddRectClip(r);
			SetClipState(true, r);
		}

		/// <summary>
		/// Closes clip groups by unwinding to the last saved state and saving it again; it does
		/// nothing when no clip is active.
		/// </summary>
		public override void ResetClip()
		{
			if (!HasClip) return;
			RestoreState();
			SaveState();
			SetClipState(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Stores the open group count and a copy of the matrix.
		/// </summary>
		public override void SaveState()
		{
			SavedStates.Push(new HelpActions(OpenGroups, GetMatrix()));
		}

		/// <summary>
		/// Closes the groups opened since the matching save and brings back its matrix. Calls must
		/// pair with SaveState, since popping an empty stack throws.
		/// </summary>
		public override void RestoreState()
		{
			HelpActions s = SavedStates.Pop();
			// For example, if 2 groups were open at save time and 5 are open now, 3 end tags are
			// written.
			CloseGroups(OpenGroups - s.Id);
			CurrentMatrix = s.Matrix;
		}

		/// <summary>
		/// Wraps an invisible rectangle in an anchor so the area is clickable. href, title and show
		/// are written in the XLink namespace, and show new is added when links should open in a
		/// new window.
		/// </summary>
		public override void AddHyperlink(double left, double top, double width, double height, string fileName, string toolTip)
		{
			SvgWriter.WriteStartElement("a");
			SvgWriter.WriteAttributeString("href", Unresolved, fileName);
			if (!string.IsNullOrEmpty(toolTip)) SvgWriter.WriteAttributeString("title", Unresolved, toolTip);
			if (LinksInNewWindow) SvgWriter.WriteAttributeString("show", Unresolved, "new");
			// A white fill with opacity 0 makes the rectangle take clicks while leaving what is
			// beneath it visible.
			SvgWriter.WriteStartElement("rect");
			SvgWriter.WriteAttributeString("fill", "white");
			SvgWriter.WriteAttributeString("fill-opacity", "0");
			WriteRect(new TUIRectangle(left, top, width, height));
			SvgWriter.WriteEndElement();
			SvgWriter.WriteEndElement();
		}

		public override bool CanRenderRichText => true;

		#endregion
	}
}
