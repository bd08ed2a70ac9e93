/*
 * Renders drawing calls as SVG markup on an XmlWriter, in point units. A caller sets up the shared
 * brushes and initial state (GetILCode), opens the root element (SetPath), issues drawing,
 * transform and clip calls, then closes everything with ResolveCast; CheckObject disposes the
 * brushes. Each rotation, scale and clip opens a <g> element counted in OpenGroups, while
 * Transform mirrors the written transforms so points can be mapped to page coordinates.
 * SavedStates holds group-count and matrix pairs, and a restore closes every group opened since
 * the matching save. Gradient, texture and hatch fills and clip shapes are collected in Fills and
 * ClipPaths and written as one <defs> block at the end, referenced by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;
using System.Globalization;
 
namespace FlexCel.Render
{
 
internal class OtherDto: StatsStorage
{
	private XmlWriter Writer;
	private TUISize PageSize;
	/// <summary>
	/// True while a clip started by a clip call is active; AppendSelector and AllowAccess use it to
	/// decide whether a restore must come first.
	/// </summary>
	private bool HasClip;
	private TUIBrush BlackBrush;
	private TUIBrush WhiteBrush;
	private TUIPen BlackPen;
	/// <summary>
	/// Number of &lt;g&gt; elements currently open; each increment is undone by CloseGroups, either
	/// in a restore or in ResolveCast.
	/// </summary>
	private int OpenGroups;
	/// <summary>
	/// ClipPaths and Fills collect clip shapes and non-solid fills while drawing; ResolveCast
	/// writes their entries into &lt;defs&gt;.
	/// </summary>
	private FakeRoute ClipPaths;
	private ServiceHandle Fills;
	private bool OpenInNewWindow;
	/// <summary>
	/// Rectangle of the current clip when it was set through AppendSelector, Empty otherwise, so a
	/// repeated request for the same rectangle can be skipped.
	/// </summary>
	private TUIRectangle LastClipRect = TUIRectangle.Empty;
	private Stack<GlobalData> SavedStates = new Stack<GlobalData>();
	/// <summary>
	/// Affine matrix [a, b, c, d, e, f] mapping (x, y) to (a·x + c·y + e, b·x + d·y + f), as
	/// AssertDynamic applies it; kept in step with each SVG transform written.
	/// </summary>
	private double[] Transform;
	/// <summary>
	/// XLink namespace URI, declared on the root and used for the href, title and show attributes.
	/// </summary>
	internal const string BlobType = "http://www.w3.org/1999/xlink";
	private const string SvgNamespace = "http://www.w3.org/2000/svg";
 
	internal OtherDto(XmlWriter xmlWriter, string group, bool openInNewWindow): base() 
	{
		Writer = xmlWriter;
		ClipPaths = new FakeRoute(group);
		Fills = new ServiceHandle(group);
		OpenInNewWindow = openInNewWindow;
 
	}
 
	/// <summary>
	/// Must run before drawing: it sets an identity matrix and pushes the initial state, so the
	/// first restore has a matching entry.
	/// </summary>
	public void GetILCode()
	{
		BlackBrush = TUISolidBrush.Create(Colors.Black);
		WhiteBrush = TUISolidBrush.Create(Colors.White);
		BlackPen = TUIPen.Create(Colors.Black);
		OpenGroups = 0;
		Transform = new double[]{1, 0, 0, 1, 0, 0};
		AssertCode();
 
	}
 
	/// <summary>
	/// Disposes the shared brushes and pen and nulls them, so a second call disposes nothing and
	/// RemovedItems, IndexBounds and Counter return null afterwards.
	/// </summary>
	public void CheckObject()
	{
		if (BlackBrush != null) BlackBrush.Dispose();
		BlackBrush = null;
		if (WhiteBrush != null) WhiteBrush.Dispose();
		WhiteBrush = null;
		if (BlackPen != null) BlackPen.Dispose();
		BlackPen = null;
 
	}
 
	/// <summary>
	/// Opens the SVG root, which stays open until ResolveCast, and remembers the page size for
	/// exclusion clips. The version, viewBox, width and height defaults are written only when
	/// extraAttributes has no unqualified attribute of that name, and the extra attributes follow
	/// them.
	/// </summary>
	public void SetPath(string title, string decription, TUISize size, IEnumerable<TSVGAttribute> extraAttributes)
	{
		PageSize = size;
		Writer.WriteStartElement("svg", SvgNamespace);
		Writer.WriteAttributeString("xmlns", "xlink", null, BlobType);
		if (!HasAttribute(extraAttributes, "version")) Writer.WriteAttributeString("version", "1.1");
		// viewBox and the pt dimensions use the same numbers, so one user unit is one point: a 612
		// by 792 page gives viewBox "0 0 612 792" and width "612pt".
		if (!HasAttribute(extraAttributes, "viewBox")) Writer.WriteAttributeString("viewBox", "0 0 " + LookupMethod(size.Width) + " " + LookupMethod(size.Height));
		if (!HasAttribute(extraAttributes, "width")) Writer.WriteAttributeString("width", LookupMethod(size.Width) + "pt");
		if (!HasAttribute(extraAttributes, "height")) Writer.WriteAttributeString("height", LookupMethod(size.Height) + "pt");
		if (extraAttributes != null)
		{
			foreach (TSVGAttribute attribute in extraAttributes)
			{
				Writer.WriteAttributeString(attribute.Name, attribute.Namespace, attribute.Value);
			}
		}
		if (!string.IsNullOrEmpty(title)) Writer.WriteElementString("title", title);
		if (!string.IsNullOrEmpty(decription)) Writer.WriteElementString("desc", decription);
	}

	/// <summary>
	/// Matches only attributes without a namespace, so a namespaced attribute of the same name does
	/// not suppress a default; a null list matches nothing.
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
	/// Closes every group still open so &lt;defs&gt; becomes a direct child of the root, then
	/// writes the clip paths and fills referenced earlier; &lt;defs&gt; is omitted when both lists
	/// are empty.
	/// </summary>
	public void ResolveCast()
	{
		CloseGroups(OpenGroups);
		if (ClipPaths.EndCharacters > 0 || Fills.ContainerPath > 0)
		{
			Writer.WriteStartElement("defs");
			WriteClipPaths();
			WriteFills();
			Writer.WriteEndElement();
		}
		Writer.WriteEndElement();
	}
 
	private void CloseGroups(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Writer.WriteEndElement();
		}
		OpenGroups = OpenGroups - count;
	}
 
	/// <summary>
	/// Empty unless the current clip came from AppendSelector.
	/// </summary>
	public TUIRectangle EndKey
	{
		get {return LastClipRect;}
	}
 
	/// <summary>
	/// Post-multiplies the matrix by a translation, as a nested SVG translate() does: only the
	/// offset changes. With a matrix scaled by 2, Translate(3, 0) adds 6 to e.
	/// </summary>
	private void Translate(double x, double y)
	{
		Transform[4] += x * Transform[0] + y * Transform[2];
		Transform[5] += x * Transform[1] + y * Transform[3];
	}
 
	/// <summary>
	/// Post-multiplies by the rotation [Cos −Sin; Sin Cos], updating both linear columns; t holds
	/// the new first-column value so the second-column formula still reads the old one.
	/// </summary>
	private void Rotate(double Cos, double Sin)
	{
		for (int i = 0; i < 2; i++)
		{
			double t = Transform[i] * Cos + Transform[2 + i] * Sin;
			Transform[2 + i] = -Transform[i]*Sin + Transform[2 + i] * Cos;
			Transform[i] = t;
		}
	}
 
	/// <summary>
	/// Rotates around (x, y) in a new group and applies the same translate, rotate, translate steps
	/// to Transform so AssertDynamic keeps matching the output. The group closes only through a
	/// restore or ResolveCast.
	/// </summary>
	public void GetFakeUrl(double x, double y, double angle)
	{
		Writer.WriteStartElement("g");
		OpenGroups++;
		Writer.WriteAttributeString("transform", "translate(" + LookupMethod(x) + "," + LookupMethod(y) + ") rotate(" + LookupMethod(-angle) + ") translate(" + LookupMethod(-x) + "," + LookupMethod(-y) + ")");
 
		// The negated angle is used for both attribute and matrix; angle 90 gives a = −π/2, so Cos
		// is 0 and Sin is −1.
		double a = -angle * Math.PI / 180;
 
		double Cos = Math.Cos(a);
		double Sin = Math.Sin(a);
 
		Translate(x, y);
		Rotate(Cos, Sin);
		Translate(-x, -y);
	}
 
	/// <summary>
	/// Scales in a new group and multiplies the first matrix column by sx and the second by sy,
	/// which is post-multiplication by diag(sx, sy); the offset is untouched.
	/// </summary>
	public void IsRunningOnMac(double sx, double sy)
	{
		Writer.WriteStartElement("g");
		OpenGroups++;
		Writer.WriteAttributeString("transform", "scale(" + LookupMethod(sx) + "," + LookupMethod(sy) + ")");
 
		Transform[0] *= sx;
		Transform[1] *= sx;
 
		Transform[2] *= sy;
		Transform[3] *= sy;
	}
 
	/// <summary>
	/// With the identity matrix the point returns unchanged; after Translate(10, 5), (5, 5) maps to
	/// (15, 10).
	/// </summary>
	public TPointF AssertDynamic(TPointF p)
	{
		return new TPointF(Transform[0] * p.X + Transform[2] * p.Y + Transform[4],Transform[1] * p.X + Transform[3] * p.Y + Transform[5]);
	}
 
	/// <summary>
	/// IsUpperCase saves and AutoFormatter restores the group count and matrix; calls must pair up.
	/// </summary>
	public void IsUpperCase()
	{
		AssertCode();
	}
 
	public void AutoFormatter()
	{
		Test2x1x1();
	}
 
	/// <summary>
	/// Returns a copy because Translate, Rotate and scaling change Transform in place; a saved
	/// reference would follow later transforms.
	/// </summary>
	public  double[] EnsurePositive()
	{
		return (double[])Transform.Clone();
	}
 
	/// <summary>
	/// At most four decimals with a dot separator whatever the thread culture: 1.23456 gives
	/// "1.2346" and 2.0 gives "2".
	/// </summary>
	public static string LookupMethod(double n)
	{
		return n.ToString("0.####", CultureInfo.InvariantCulture);
	}
 
	public static string EscapeTypeName(TUIColor c)
	{
		return THtmlColors.GetColor(c);
	}
 
	/// <summary>
	/// Solid and unknown styles give an empty string, which WritePen treats as no dash array.
	/// </summary>
	private string GetDashArray(TUIDashStyle tUIDashStyle)
	{
		switch (tUIDashStyle)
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
			case TUIDashStyle.Solid:
 
				return string.Empty;
		}
	}
 
	/// <summary>
	/// A null pen writes stroke-width 0. Opacity is alpha over 255, so alpha 128 gives "0.502".
	/// </summary>
	private void WritePen(TUIPen p)
	{
		if (p == null)
		{
			Writer.WriteAttributeString("stroke-width", "0");
		}
		else
		{
			Writer.WriteAttributeString("stroke", EscapeTypeName(p.Color));
			Writer.WriteAttributeString("stroke-opacity", LookupMethod(p.Color.A / 255.0));
			Writer.WriteAttributeString("stroke-width", LookupMethod(p.Width));
			string dashArray = GetDashArray(p.DashStyle);
			if (!string.IsNullOrEmpty(dashArray)) Writer.WriteAttributeString("stroke-dasharray", dashArray);
		}
	}
 
	/// <summary>
	/// The point size is written with a px unit, which SVG treats as user units, here points.
	/// Underline and strikeout together give "underline line-through".
	/// </summary>
	private void WriteFont(TUIFont f)
	{
		Writer.WriteAttributeString("font-family", f.Name);
		if (f.Italic) Writer.WriteAttributeString("font-style", "italic");
		if (f.Bold) Writer.WriteAttributeString("font-weight", "bold");
		Writer.WriteAttributeString("font-size", LookupMethod(f.SizeInPoints) + "px");
		string td = string.Empty;
		if (f.Underline) td = "underline";
		if (f.Strikeout) 
		{
			if (td != string.Empty) td += " ";
			td += "line-through";
		}
		if (td != string.Empty) Writer.WriteAttributeString("text-decoration", td);
	}
 
	/// <summary>
	/// Solid brushes become a colour and opacity directly; gradient, texture and hatch brushes are
	/// registered with Fills, whose returned id is referenced by url(#id) and emitted later by
	/// WriteFills. A null or unrecognised brush gives fill "none", which callers use for unfilled
	/// shapes.
	/// </summary>
	private void FillSetter(TUIBrush b)
	{
		TUISolidBrush s = b as TUISolidBrush;
		if (s != null)
		{
			Writer.WriteAttributeString("fill", EscapeTypeName(s.Color));
			Writer.WriteAttributeString("fill-opacity", LookupMethod(s.Color.A / 255.0));
			return;
		}
 
		TUILinearGradientBrush linearGradient = b as TUILinearGradientBrush;
		if (linearGradient != null)
		{
			string id = Fills.RedrawAll(linearGradient);
			Writer.WriteAttributeString("fill", "url(#" + id + ")");
			return;
		}
 
		TUIPathGradientBrush pathGradientBrush = b as TUIPathGradientBrush;
		if (pathGradientBrush != null)
		{
			string id = Fills.BucketSort(pathGradientBrush);
			Writer.WriteAttributeString("fill", "url(#" + id + ")");
			return;
		}
 
		TUITextureBrush textureBrush = b as TUITextureBrush;
		if (textureBrush != null)
		{
			string id = Fills.SyncUpBase(textureBrush);
			Writer.WriteAttributeString("fill", "url(#" + id + ")");
			return;
		}
 
		TUIHatchBrush hatchBrush = b as TUIHatchBrush;
		if (hatchBrush != null)
		{
			string id = Fills.PhaseOne(hatchBrush);
			Writer.WriteAttributeString("fill", "url(#" + id + ")");
			return;
		}
 
		Writer.WriteAttributeString("fill", "none");
	}
 
	/// <summary>
	/// Each stored fill becomes an element whose name and attributes come from its Culture entry,
	/// with child elements from NoEdit. The id comes from AsJavaScript(i + 1), so entry 0 uses the
	/// id for 1; it must equal the id FillSetter referenced.
	/// </summary>
	private void WriteFills()
	{
		for (int i = 0; i < Fills.ContainerPath; i++)
		{
			ActionToken item = Fills[i];
			Writer.WriteStartElement(item.Culture.WriteCount);
			Writer.WriteAttributeString("id", Fills.AsJavaScript(i + 1));
 
			foreach(TSVGAttribute a in item.Culture.LoopLabelVar)
			{
				Writer.WriteAttributeString(a.Name, a.Namespace, a.Value);
			}
 
			foreach (LoadExample item2 in  item.NoEdit)
			{
				Writer.WriteStartElement(item2.WriteCount);
				foreach(TSVGAttribute a in item2.LoopLabelVar)
				{
					Writer.WriteAttributeString(a.Name, a.Namespace, a.Value);
				}
				Writer.WriteEndElement();
			}
			Writer.WriteEndElement();
		}
	}
 
	/// <summary>
	/// Produces "x,y x,y ..."; (1,2) and (3,4) give "1,2 3,4".
	/// </summary>
	private void WritePoints(TPointF[] points)
	{
		StringBuilder sb = new StringBuilder();
 
		for (int i = 0; i < points.Length; i++)
		{
			if (i > 0) sb.Append(" ");
			sb.Append(LookupMethod(points[i].X));
			sb.Append(",");
			sb.Append(LookupMethod(points[i].Y));
		}
		Writer.WriteAttributeString("points", sb.ToString());
	}
 
	/// <summary>
	/// Registers the clip shape and opens a counted group that uses it, so the restore that closes
	/// the group also ends the clip.
	/// </summary>
	private void PushClip(FileInfoHelper info)
	{
		string clipPath = ClipPaths.Semicolon(info);
		Writer.WriteStartElement("g");
		OpenGroups++;
		Writer.WriteAttributeString("clip-path", "url(#" + clipPath + ")");
	}
 
	/// <summary>
	/// One clipPath per registered clip, id from TestExists(i + 1); a None style leaves the
	/// clipPath empty.
	/// </summary>
	private void WriteClipPaths()
	{
		for (int i = 0; i < ClipPaths.EndCharacters; i++)
		{
			FileInfoHelper info = ClipPaths[i];
 
			Writer.WriteStartElement("clipPath");
			Writer.WriteAttributeString("id", ClipPaths.TestExists(i + 1));
 
			switch (info.Timestamp)
			{
				case TClippingStyle.None:
					break;
 
				case TClippingStyle.Include:
					WriteIncludeClip(info);
					break;
 
				case TClippingStyle.Exclude:
					WriteExcludeClip(info);
					break;
 
				default:
					break;
			}
 
			Writer.WriteEndElement();
		}
 
	}
 
	/// <summary>
	/// The shape kind chooses the element: BargeWaitTicks holds the two corner points in
	/// PluginName[0] (left-top, then right-bottom, as the callers build them), SyncObject holds
	/// Bézier subpaths, AfterMapCount one polygon; any other kind raises an internal error.
	/// </summary>
	private void WriteIncludeClip(FileInfoHelper c)
	{
		switch (c.InnerPal)
		{
			case EmbossData.BargeWaitTicks:
				Writer.WriteStartElement("rect");
				WriteRect(TUIRectangle.FromLTRB(c.PluginName[0][0].X, c.PluginName[0][0].Y , c.PluginName[0][1].X , c.PluginName[0][1].Y));
				Writer.WriteEndElement();
				break;
 
			case EmbossData.SyncObject:
				Writer.WriteStartElement("path");
 
				StringBuilder sb = new StringBuilder();
				string sep = null;
				for (int j = 0; j < c.PluginName.Length; j++)
				{
					if (c.PluginName[j] == null || c.PluginName[j].Length < 1) continue;
					PathToData(ref sb, c.PluginName[j], sep);
					sep = " ";
				}
 
				Writer.WriteAttributeString("d", sb.ToString());
				Writer.WriteEndElement();
				break;
 
			case EmbossData.AfterMapCount:
				Writer.WriteStartElement("polygon");
				WritePoints(c.PluginName[0]);
				Writer.WriteEndElement();
				break;
 
			default:
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				break;
		}
	}
 
	private void WriteExcludeClip(FileInfoHelper c)
	{
		// Set on the clipPath before its child and inherited by it; the child repeats the page
		// outline with the shape, and the even-odd rule leaves the area inside both out, so the
		// clip is the page minus the shape.
		Writer.WriteAttributeString("clip-rule", "evenodd");
		switch (c.InnerPal)
		{
			case EmbossData.BargeWaitTicks:    
				Writer.WriteStartElement("path");
				// Traces the rectangle as a closed subpath after the page outline; corner order
				// does not matter under even-odd.
				Writer.WriteAttributeString("d", BoundingRectangle() + " M" + LookupMethod(c.PluginName[0][0].X) + "," + LookupMethod(c.PluginName[0][0].Y) + 
					" L" + LookupMethod(c.PluginName[0][0].X) + "," + LookupMethod(c.PluginName[0][1].Y) + " L" + LookupMethod(c.PluginName[0][1].X) + "," + LookupMethod(c.PluginName[0][1].Y) + " L" + LookupMethod(c.PluginName[0][1].X) + "," + LookupMethod(c.PluginName[0][0].Y) + " Z");
				Writer.WriteEndElement();
				break;
 
			case EmbossData.SyncObject:
				Writer.WriteStartElement("path");
 
				StringBuilder sb = new StringBuilder();
				// The page outline precedes only the first subpath, so every curve is cut out of
				// the page under the even-odd rule.
				string sep = BoundingRectangle();
				for (int j = 0; j < c.PluginName.Length; j++)
				{
					if (c.PluginName[j] == null || c.PluginName[j].Length < 1) continue;
					PathToData(ref sb, c.PluginName[j], sep);
					sep = " ";
				}
				Writer.WriteAttributeString("d", sb.ToString());
				Writer.WriteEndElement();
				break;
 
			case EmbossData.AfterMapCount:
				Writer.WriteStartElement("path");
				// The page outline ends with Z, so the polygon's own M can follow directly; an
				// empty polygon leaves just the page.
				Writer.WriteAttributeString("d", BoundingRectangle() + PathToData(c.PluginName[0]));
				Writer.WriteEndElement();				
				break;
 
			default:
				FlxMessages.ThrowException(FlxErr.ErrInternal);
				break;
		}
	}
 
	/// <summary>
	/// Straight-line path, not closed: (0,0), (5,0), (5,5) give "M0,0L5,0L5,5".
	/// </summary>
	private string PathToData(TPointF[] poly)
	{
		if (poly.Length == 0) return string.Empty;
 
		StringBuilder sb = new StringBuilder();
		sb.Append("M" + LookupMethod(poly[0].X) + "," + LookupMethod(poly[0].Y));
 
		for (int i = 1; i < poly.Length; i++)
		{
			sb.Append("L" + LookupMethod(poly[i].X) + "," + LookupMethod(poly[i].Y));
		}
 
		return sb.ToString();
	}
 
	/// <summary>
	/// Closed rectangle from the origin to PageSize, the region an exclusion clip cuts into.
	/// </summary>
	private string BoundingRectangle()
	{
		return "M0,0 L" + LookupMethod(PageSize.Width) + ",0 L" + LookupMethod(PageSize.Width) + "," + LookupMethod(PageSize.Height) + " L0," + LookupMethod(PageSize.Height) + " Z";
	}
 
	private void WriteRect(TUIRectangle rect)
	{
		Writer.WriteAttributeString("x", LookupMethod(rect.X));
		Writer.WriteAttributeString("y", LookupMethod(rect.Y));
		Writer.WriteAttributeString("width", LookupMethod(rect.Width));
		Writer.WriteAttributeString("height", LookupMethod(rect.Height));
	}
 
	/// <summary>
	/// Appends one cubic Bézier subpath: M with the first point, then C with the rest as control
	/// and end points. poly needs at least one point; callers skip null and empty arrays. A null
	/// separator writes nothing before M.
	/// </summary>
	private void PathToData(ref StringBuilder paths, TPointF[] poly, string separator)
	{
		if (separator != null) paths.Append(separator);
		paths.Append("M");
		paths.Append(LookupMethod(poly[0].X));
		paths.Append(" ");
		paths.Append(LookupMethod(poly[0].Y));
		paths.Append("C");
		for (int i = 1; i < poly.Length; i++)
		{
			if (i > 1)
			{
				// After the first pair, points 13, 25 and so on start a new line instead of a
				// space, limiting line length.
				if (i % 12 == 1)
					paths.Append("\n");
				else 
					paths.Append(" ");
			}
			paths.Append(LookupMethod(poly[i].X));
			paths.Append(" ");
			paths.Append(LookupMethod(poly[i].Y));
		}
 
		//bezier curves must have at least 4 points and a multiple of 3).
		if (poly.Length < 4 || (poly.Length - 4) % 3 != 0)
		{
			int n = 4;
			// Pads with copies of the last point to the next count of 1 + 3k with k ≥ 1. Length 1
			// gives n = 4, three copies; 5 gives 7, two copies; 6 gives 7, one; 8 gives 7 + 3 =
			// 10, two.
			if (poly.Length > n) n = 7 + ((poly.Length - 5) / 3) * 3; 
 
			for (int i = poly.Length; i < n ; i++)
			{
				paths.Append(" ");
				paths.Append(LookupMethod(poly[poly.Length - 1].X));
				paths.Append(" ");
				paths.Append(LookupMethod(poly[poly.Length - 1].Y));
			}
		}
	}
 
	/// <summary>
	/// Text with fill only; the null pen writes stroke-width 0.
	/// </summary>
	public void SkipIf(string text, TUIFont font, TUIBrush brush, double x, double y, TFlxReadingOrder direction)
	{
		GetMemberNames(text, font, null, brush, x, y, direction);
	}
 
 
	public void GetMemberNames(string text, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y, TFlxReadingOrder direction)
	{
		// Returns without output when BrushSorter.CreateFromName reports true; x and y pass by
		// reference, so later lines use whatever values it leaves.
		if (BrushSorter.CreateFromName(ref x, ref y)) return;
 
		bool preserveSpaces;
		text = PreserveSpaces(text, out preserveSpaces);
 
		// Text that is empty after normalising writes no element.
		if (string.IsNullOrEmpty(text)) return;
 
		Writer.WriteStartElement("text");
		Writer.WriteAttributeString("x", LookupMethod(x));
 
		// SVG places text by its baseline, set here to y minus the font descent; with y 100 and
		// descent 3 the baseline is at 97.
		Writer.WriteAttributeString("y", LookupMethod(y - SetDefault(font)));
		// xml:space="preserve" is added only when PreserveSpaces found leading or repeated
		// whitespace that would otherwise collapse.
		if (preserveSpaces) Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
 
		WriteFont(font);
		WritePen(pen);
		FillSetter(brush);
		WritingDirection(direction);
 
		Writer.WriteValue(text);
 
		Writer.WriteEndElement();			
	}
 
	private void WritingDirection(TFlxReadingOrder readingOrder)
	{
		switch (readingOrder)
		{
			case TFlxReadingOrder.Context:
				break;
 
			case TFlxReadingOrder.LeftToRight:
				Writer.WriteAttributeString("writing-mode", "lr");
				break;
 
			case TFlxReadingOrder.RightToLeft:
				Writer.WriteAttributeString("writing-mode", "rl");
				break;
 
			default:
				break;
		}
	}
 
 
	private String PreserveSpaces(String s, out bool preserveSpaces)
	{
		preserveSpaces = false;
		if (string.IsNullOrEmpty(s)) return s;
 
		StringBuilder res = null;
		int lastValue = 0;
		bool previousWasSpace = true;
 
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] <= 0xfffd && s[i] > 0x20)
			{
				previousWasSpace = false;
				continue;
			}
 
			bool isSpace = s[i] == ' ' ||  s[i] == '\t' ||  s[i] == '\n';
			if (isSpace)
			{
				if (previousWasSpace) 
					preserveSpaces = true;
				else
					previousWasSpace = true;
				continue;
			}
			else
			{
				previousWasSpace = false;
			}
 
			if (res == null) res = new StringBuilder(s.Length + 30);
			res.Append(s, lastValue, i - lastValue);
			res.Append(" ");
			lastValue = i + 1;
		}
		if (res == null) return s;
		res.Append(s, lastValue, s.Length - lastValue);
		return res.ToString();
	}
 
	/// <summary>
	/// refPoint is not used; the result equals LayoutWidgets.
	/// </summary>
	public TUISize PrintHashCode(string text, TUIFont font, TPointF refPoint)
	{
		return LayoutWidgets(text, font);
	}
 
	/// <summary>
	/// Null or empty text returns zero width with the same height a non-empty string would get,
	/// since the height does not depend on the text.
	/// </summary>
	public TUISize GetIndexOf(String text, TUIFont font)
	{
		if (text == null || text.Length == 0)
		{
			TUISize size = LayoutWidgets("Mg", font);
			size.Width = 0;
			return size;
		}
		else 
		{
			return LayoutWidgets(text, font);
		}
	}
 
	public TUISize LayoutWidgets(String text, TUIFont font)
	{
		return new TUISize(font.GetWidth(text, 72), font.GetHeight(72));
	}
 
	public double SetDefault(TUIFont font)
	{
		return font.FontDescent();
	}
 
	public double DefineMethods(TUIFont font)
	{
		return font.FontLinespacing();
	}
 
	/// <summary>
	/// Open polyline with stroke only; a null pen or fewer than two points draws nothing.
	/// </summary>
	public void GetEvent(TUIPen pen, TPointF[] p)
	{
		if (pen == null || p == null || p.Length < 2) return;
 
		Writer.WriteStartElement("polyline");
		WritePen(pen);
		FillSetter(null);
			
		WritePoints(p);
		Writer.WriteEndElement();
	}
 
	/// <summary>
	/// Filled rectangle with stroke-width 0; a null brush draws nothing.
	/// </summary>
	public void NumberFromText(TUIBrush brush, TUIRectangle rect)
	{
		if (brush == null) return;
 
		Writer.WriteStartElement("rect");
		WritePen(null);
		FillSetter(brush);
 
		WriteRect(rect);
		Writer.WriteEndElement();
	}
 
	/// <summary>
	/// With no clip style this fills the rectangle without writing stroke attributes. Any other
	/// style draws nothing and starts a clip to the rectangle that lasts until a restore, clearing
	/// LastClipRect so AppendSelector will not skip its next rectangle.
	/// </summary>
	public void GetLoginUrl(TUIBrush d, TUIRectangle rect, TClippingStyle clipType)
	{
			if (d == null) return;
 
			switch (clipType)
			{
				case TClippingStyle.None:
					Writer.WriteStartElement("rect");
					FillSetter(d);
					WriteRect(rect);
					Writer.WriteEndElement();
					break;
 
				default:
					PushClip(new FileInfoHelper(EmbossData.BargeWaitTicks, clipType, new TPointF[]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
					SetClipState(true, TUIRectangle.Empty);
					break;
			}
	}
 
	public void AsMapped(TUIBrush brush, double x, double y, double width, double height)
	{
		if (brush == null) return;
 
		Writer.WriteStartElement("rect");
		WritePen(null);
		FillSetter(brush);
		WriteRect(new TUIRectangle(x, y, width, height));
		Writer.WriteEndElement();
	}
 
	/// <summary>
	/// Outline-only rectangle; a rectangle needing neither pen nor brush is skipped in AnimateHide.
	/// </summary>
	public void GetExtensions(TUIPen pen, double x, double y, double width, double height)
	{
		if (pen == null) return;
 
		Writer.WriteStartElement("rect");
		WritePen(pen);
		FillSetter(null);
		WriteRect(new TUIRectangle(x, y, width, height));
		Writer.WriteEndElement();
	}
 
	public void AnimateHide(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
	{
		if (pen == null && brush == null) return;
 
		Writer.WriteStartElement("rect");
		WritePen(pen);
		FillSetter(brush);
		WriteRect(new TUIRectangle(x, y, width, height));
		Writer.WriteEndElement();
	}
 
	public void MDCTest(TUIPen pen, TUIBrush d, TPointF[] p)
	{
		ReadModules(pen, d, p, TClippingStyle.None);
	}
 
	public void ReadModules(TUIPen pen, TUIBrush d, TPointF[] p, TClippingStyle clipType)
	{
		SetRange(pen, d, new TPointF[][]{p}, clipType);
	}
 
	/// <summary>
	/// Draws or clips with Bézier subpaths from PathToData, skipping null and empty entries; a null
	/// sep means no leading space. For a clip style a null brush returns before any clip is pushed.
	/// </summary>
	public void SetRange(TUIPen pen, TUIBrush d, TPointF[][] polys, TClippingStyle clipType)
	{
		if (polys == null || polys.Length < 1) return;
 
		switch (clipType)
		{
			case TClippingStyle.None:
				Writer.WriteStartElement("path");
				WritePen(pen);
				FillSetter(d);
				StringBuilder paths = new StringBuilder();
				string sep = null;
				for (int j = 0; j < polys.Length; j++)
				{
					if (polys[j] == null || polys[j].Length < 1) continue;
					PathToData(ref paths, polys[j], sep);
					sep = " ";
				}
				Writer.WriteAttributeString("d", paths.ToString());
				Writer.WriteEndElement();
				break;
 
			default:
				if (d == null) return;
				PushClip(new FileInfoHelper(EmbossData.SyncObject, clipType, polys));
				SetClipState(true, TUIRectangle.Empty);
				break;
		}
	}
 
	public void GetFakeUser(TUIPen pen, TUIBrush d, TPointF[] p)
	{
		Unmap1(pen, d, p, TClippingStyle.None);
	}
 
	/// <summary>
	/// Same choice for a straight-edged polygon: None draws it, other styles start a clip group.
	/// </summary>
	public void Unmap1(TUIPen pen, TUIBrush d, TPointF[] p, TClippingStyle clipType)
	{
		switch (clipType)
		{
			case TClippingStyle.None:
				Writer.WriteStartElement("polygon");
				WritePen(pen);
				FillSetter(d);
				WritePoints(p);
				Writer.WriteEndElement();
				break;
 
			default:
				if (d == null) return;
				PushClip(new FileInfoHelper(EmbossData.AfterMapCount, clipType, p));
				SetClipState(true, TUIRectangle.Empty);
				break;
		}
	}
 
	/// <summary>
	/// Draws srcRect of image stretched into destRect. With no effect and a full-image source the
	/// original bytes can be embedded; otherwise SetDropDups builds a processed copy, re-encoded as
	/// JPEG when the source was JPEG, and a null result falls back to the untouched image.
	/// </summary>
	public void WithHeaders(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int alpha, TUIColor recolor, Stream originalImageStream)
	{
		// Sizes are rounded by Convert.ToInt32, so a width of 0.4 or 0.5 counts as zero and
		// nothing is drawn.
		if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;
 
		// && binds tighter than ||, so the JPEG test applies only to the transparent-colour
		// condition.
		bool specialEffects = brightness != 0 || contrast != 65536 || alpha != 0 || recolor != TUIColor.Empty;
		specialEffects = specialEffects || image.RawFormat != TXlsImgType.Jpeg && transparentColor != -1;
 
		if (!specialEffects && 
			(srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)) 
		{
			DrawImage(image, destRect, originalImageStream, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
			return;
 
		}
 
		using (TUIImage imgr = image.SetDropDups(srcRect, transparentColor, brightness, contrast, alpha, recolor, specialEffects))
		{
			if (imgr == null)
			{
				DrawImage(image, destRect, originalImageStream, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
			}
			else
			{
				bool jpg = image.RawFormat == TXlsImgType.Jpeg;
				DrawImage(imgr, destRect, null, -1, jpg);
			}
		}
	}
 
	/// <summary>
	/// preserveAspectRatio none stretches the image to fill destRect exactly; an empty image or
	/// destination, or a null URI, writes nothing.
	/// </summary>
	private void DrawImage(TUIImage image, TUIRectangle destRect, Stream originalImageStream, long imageDisplayTransparentColor, bool photo)
	{
		if (image.Width <= 0 || image.Height <= 0) return;
		if (destRect.Width <= 0 || destRect.Height <= 0) return;
 
		string enc = ApiAsync(image, originalImageStream, imageDisplayTransparentColor, photo);
		if (enc == null) return;
 
		Writer.WriteStartElement("image");
		WriteRect(destRect);
		Writer.WriteAttributeString("preserveAspectRatio", "none");
		Writer.WriteAttributeString("href", BlobType, enc);
		Writer.WriteEndElement();
	}
 
	/// <summary>
	/// An original PNG or JPEG stream is embedded byte for byte, skipping re-encoding; other
	/// formats, or no stream, are saved to memory as JPEG when jpg is set and as PNG otherwise.
	/// </summary>
	public static string ApiAsync(TUIImage image, Stream originalImageStream, long imageDisplayTransparentColor, bool jpg)
	{
		if (originalImageStream != null) 
		{
			if (image.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", ReadBytes(originalImageStream)); 
			if (image.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", ReadBytes(originalImageStream)); 
		}
 
		using (MemoryStream imageStream = new MemoryStream())
		{
			if (jpg)
			{
				image.Save(imageStream, TXlsImgType.Jpeg);
				return THtmlDataUri.GetUriBase64("image/jpeg", imageStream.ToArray());
			}
 
			image.Save(imageStream, TXlsImgType.Png);
			return THtmlDataUri.GetUriBase64("image/png", imageStream.ToArray());
		}
	}
 
	/// <summary>
	/// Rewinds first so the whole stream is read even if it was consumed earlier; the stream must
	/// support Position and Length.
	/// </summary>
	private static byte[] ReadBytes(Stream s)
	{
		s.Position = 0;
		byte[] buffer = new byte[s.Length];
		s.Read(buffer, 0, buffer.Length);
		return buffer;
	}
 
 
	/// <summary>
	/// A line has no interior, so no fill attribute is written.
	/// </summary>
	public void ModeEncoding(TUIPen pen, double x1, double y1, double x2, double y2)
	{
		if (pen == null) return;
 
		Writer.WriteStartElement("line");
		WritePen(pen);
		Writer.WriteAttributeString("x1", LookupMethod(x1));
		Writer.WriteAttributeString("y1", LookupMethod(y1));
		Writer.WriteAttributeString("x2", LookupMethod(x2));
		Writer.WriteAttributeString("y2", LookupMethod(y2));
		Writer.WriteEndElement();
	}
 
 
	private void SetClipState(bool hasClip, TUIRectangle clipRect)
	{
		HasClip = hasClip;
		LastClipRect = clipRect;
	}
 
	private void PushRectangleClip(TUIRectangle rect)
	{
		PushClip(new FileInfoHelper(EmbossData.BargeWaitTicks, TClippingStyle.Include, new TPointF[]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
	}
 
	/// <summary>
	/// Starts an include clip to rect inside any current clip, leaving LastClipRect empty so
	/// AppendSelector will not treat that rectangle as current.
	/// </summary>
	public void BeforeMethod(TUIRectangle rect)
	{
		PushRectangleClip(rect);
		SetClipState(true, TUIRectangle.Empty);
	}
 
	/// <summary>
	/// Sets rect as the clip, replacing rather than nesting one set earlier.
	/// </summary>
	public void AppendSelector(TUIRectangle rect)
	{
		if (LastClipRect != TUIRectangle.Empty && LastClipRect == rect) return;
 
		// The restore closes groups opened since the last save, the previous clip group included,
		// and resets Transform; saving again keeps the stack depth so a later restore still finds
		// an entry.
		if (HasClip) 
		{
			Test2x1x1();
			AssertCode();
		}
 
		PushRectangleClip(rect);
		SetClipState(true, rect);
	}
 
	/// <summary>
	/// Ends the active clip with the same restore and save; does nothing when no clip is active.
	/// </summary>
	public void AllowAccess()
	{
		if (!HasClip)  return;
		Test2x1x1();
		AssertCode();
		SetClipState(false, TUIRectangle.Empty);
	}
 
	public void AssertCode()
	{
		SavedStates.Push(new GlobalData(OpenGroups, EnsurePositive()));
	}
 
	/// <summary>
	/// Pops the latest save, closes every group opened after it and restores its matrix: saved
	/// count 2 and current 5 close three groups. An empty stack makes Pop throw
	/// InvalidOperationException.
	/// </summary>
	public void Test2x1x1()
	{
		GlobalData old = SavedStates.Pop();
		CloseGroups(OpenGroups - old.AllowDocking);
		Transform = old.BlueChannel;
	}
 
	/// <summary>
	/// The link wraps a white rectangle at zero opacity, invisible yet giving the link an area;
	/// show="new" is added only when OpenInNewWindow is set.
	/// </summary>
	public void ReleaseChunk(double newX, double newY, double w, double h, string url, string title)
	{
		Writer.WriteStartElement("a");
		Writer.WriteAttributeString("href", BlobType, url);
		if (!string.IsNullOrEmpty(title)) Writer.WriteAttributeString("title", BlobType, title);
		if (OpenInNewWindow) Writer.WriteAttributeString("show", BlobType, "new");
 
		Writer.WriteStartElement("rect");
		Writer.WriteAttributeString("fill", "white");
		Writer.WriteAttributeString("fill-opacity", "0");
		WriteRect(new TUIRectangle(newX, newY, w, h));
		Writer.WriteEndElement();
 
		Writer.WriteEndElement();
	}
 
	/// <summary>
	/// This and the following methods accept the call and write nothing.
	/// </summary>
	public void IndexerGetter(double x, double y, double width, double height, int kind, double value1, double value2)
	{
	}
 
	public void UpdateRegistry(double x, double y, double width, double height, string text)
	{
	}
 
	public void IsInRole(IsEvent value, string text)
	{
	}
 
	public void BuildDoc(int first, int second)
	{
	}
 
	public void ClearBundles()
	{
	}
 
	public void CheckDateTime()
	{
	}
 
	public void TestToBson(int first, int second)
	{
	}
 
	public int Bundles
	{
		get {return 0;}
	}
 
	/// <summary>
	/// These return the shared objects created in GetILCode, null before it or after CheckObject.
	/// </summary>
	public TUIBrush RemovedItems
	{
		get {return BlackBrush;}
	}
 
	public TUIBrush IndexBounds
	{
		get {return WhiteBrush;}
	}
 
	public TUIPen Counter
	{
		get {return BlackPen;}
	}
}
}
