/*
 * Turns drawing calls into SVG markup on an XmlWriter. OnParsed opens the svg root and
 * FindCreatorOf closes it, so OnParsed comes first and FindCreatorOf last. Between them, each
 * drawing method writes a complete element. Transform and clip calls open g groups that are
 * counted in OpenGroups, and Matrix tracks the same transform so points can be mapped.
 * ExceptionTest2 pushes the group count and a matrix copy, and AsNotFound pops them back. Clip
 * regions and non-solid brushes are kept in the ClipPaths and Fills registries and referenced by
 * url(#id), and FindCreatorOf writes their definitions into one defs block at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

using RectangleF = FlexCel.Core.TUIRectangle;
using UIRectangle = FlexCel.Core.TUIRectangle;
using PointF = FlexCel.Core.TPointF;
using Color = FlexCel.Core.TUIColor;
using DashStyle = FlexCel.Core.TUIDashStyle;
using DashCap = FlexCel.Core.TLineCap;
using LineJoin = FlexCel.Core.TLineJoin;
using UIFont = FlexCel.Core.TUIFont;
using Pen = FlexCel.Core.TUIPen;
using Brush = FlexCel.Core.TUIBrush;
using Image = FlexCel.Core.TUIImage;
using FlxEnum = FlexCel.Core.FlxMessages;

namespace FlexCel.Render
{
	/// <summary>
	/// Overrides the CountDownLatch drawing members. GetEndRegion must run before any transform or
	/// state push, because Matrix stays null until then.
	/// </summary>
	internal class TcpMessage : FlexCel.Core.CountDownLatch
	{
		/// <summary>
		/// All markup goes to this writer. The class writes to it but never closes or disposes it.
		/// </summary>
		private readonly System.Xml.XmlWriter Writer;
		/// <summary>
		/// Set by OnParsed. GetFullImagePath uses it to build the page outline that exclude clips
		/// cut from.
		/// </summary>
		private FlexCel.Core.TUISize ImageSize;
		/// <summary>
		/// True while a clip opened through AsWrite, SerializeArray, SetReadRole, JumpLine1 or
		/// Create2DArray is active. Create2DArray and HashPublicKey pop state first only when this
		/// is set.
		/// </summary>
		private bool InClip;
		/// <summary>
		/// Number of g elements still open. Each transform or clip group adds one and CloseGroups
		/// subtracts, so AsNotFound can close back to a saved count.
		/// </summary>
		private int OpenGroups;
		/// <summary>
		/// Hands out ids for clip regions while drawing. WriteClipPaths later emits one clipPath
		/// per entry, in SliceOffset order.
		/// </summary>
		private readonly LeafDimCon ClipPaths;
		/// <summary>
		/// Registry for gradient, texture and hatch brushes. WriteFillDefinitions emits its entries
		/// inside defs.
		/// </summary>
		private readonly TcpType Fills;
		private readonly bool LinksInNewWindow;
		/// <summary>
		/// Affine transform [a b c d e f] in SVG matrix order (x' = a·x + c·y + e, y' = b·x + d·y +
		/// f). It mirrors the combined transform of the open groups and is edited in place.
		/// </summary>
		private double[] Matrix;

		/// <summary>
		/// The xlink namespace. It is used for href on images and for href, title and show on
		/// links.
		/// </summary>
		internal const string States = "http://www.w3.org/1999/xlink";
		private const string SvgNamespace = "http://www.w3.org/2000/svg";

		/// <summary>
		/// The rectangle of the last clip set by Create2DArray. It is Empty after a shape clip,
		/// JumpLine1 or HashPublicKey.
		/// </summary>
		private FlexCel.Core.TUIRectangle CurrentClip = FlexCel.Core.TUIRectangle.Empty;
		/// <summary>
		/// Each entry pairs an OpenGroups count with a Matrix copy. ExceptionTest2 pushes and
		/// AsNotFound pops.
		/// </summary>
		private readonly System.Collections.Generic.Stack<AnEvent> StateStack = new System.Collections.Generic.Stack<AnEvent>();

		/// <summary>
		/// The same IdPrefix is given to both registries, so clip and fill ids share one prefix.
		/// </summary>
		internal TcpMessage(System.Xml.XmlWriter XmlWriter, string IdPrefix, bool OpenLinksInNewWindow)
		{
			Writer = XmlWriter;
			ClipPaths = new LeafDimCon(IdPrefix);
			Fills = new TcpType(IdPrefix);
			LinksInNewWindow = OpenLinksInNewWindow;
		}

		/// <summary>
		/// Resets to no groups and the identity matrix, then pushes that as a base state. A later
		/// AsNotFound can then return to the untransformed, ungrouped page.
		/// </summary>
		public override void GetEndRegion()
		{
			base.GetEndRegion();
			OpenGroups = 0;
			Matrix = new double[]{1, 0, 0, 1, 0, 0};
			ExceptionTest2();
		}
        /// <summary>
        /// Sets viewBox to the size in user units and width and height to the same numbers in pt,
        /// so one user unit is one point. For example, a size of 595.3 x 841.9 gives viewBox "0 0
        /// 595.3 841.9" and width "595.3pt".
        /// </summary>
        public void OnParsed(string Title, string Description, FlexCel.Core.TUISize Size, System.Collections.Generic.IEnumerable<FlexCel.Core.TSVGAttribute> ExtraAttributes)
		{
			ImageSize = Size;

			Writer.WriteStartElement("svg", SvgNamespace);
			// Declares the xlink prefix on the root so every later attribute written in the States
			// namespace is serialized as xlink:...
			Writer.WriteAttributeString("xmlns", "xlink", null , States);
			// Each default is skipped when the caller supplies an unqualified attribute of the
			// same name, so the root never gets that attribute twice.
			if (!HasAttribute(ExtraAttributes, "version")) Writer.WriteAttributeString("version", "1.1");
			if (!HasAttribute(ExtraAttributes, "viewBox")) Writer.WriteAttributeString("viewBox", "0 0 " + HandleCreated(Size.Width) + " " + HandleCreated(Size.Height));
			if (!HasAttribute(ExtraAttributes, "width")) Writer.WriteAttributeString("width", HandleCreated(Size.Width) + "pt");
			if (!HasAttribute(ExtraAttributes, "height")) Writer.WriteAttributeString("height", HandleCreated(Size.Height) + "pt");

			if (ExtraAttributes != null)
			{
				foreach (FlexCel.Core.TSVGAttribute Attr in ExtraAttributes)
				{
					// Extra attributes follow the defaults. One with a non-empty namespace never
					// suppresses a default, because HasAttribute matches empty namespaces only.
					Writer.WriteAttributeString(Attr.Name, Attr.Namespace, Attr.Value);
				}
			}

			if (!string.IsNullOrEmpty(Title)) Writer.WriteElementString("title", Title);
			if (!string.IsNullOrEmpty(Description)) Writer.WriteElementString("desc", Description);
		}

		/// <summary>
		/// Returns false for a null collection. A match needs both the same name and an empty
		/// namespace.
		/// </summary>
		private static bool HasAttribute(System.Collections.Generic.IEnumerable<FlexCel.Core.TSVGAttribute> attributes, string name)
		{
			if (attributes == null) return false;
			foreach (FlexCel.Core.TSVGAttribute att in attributes)
			{
				if (att.Name == name && string.IsNullOrEmpty(att.Namespace)) return true;
			}
			return false;
		}

		/// <summary>
		/// Closes every open group, then writes defs only if at least one clip path or fill was
		/// registered, then ends svg. Defs come after the content because ids are registered while
		/// drawing, and url(#id) references resolve by id anywhere in the document.
		/// </summary>
		public void FindCreatorOf()
		{
			CloseGroups(OpenGroups);
			if (ClipPaths.SliceOffset > 0 || Fills.RouteName > 0)
			{
				Writer.WriteStartElement("defs");

				WriteClipPaths();
				WriteFillDefinitions();

				Writer.WriteEndElement(); // defs
			}

			Writer.WriteEndElement(); // svg
		}

		/// <summary>
		/// Assumes the innermost open elements are exactly these counted g groups. Every other
		/// element is ended inside the method that started it.
		/// </summary>
		private void CloseGroups(int Count)
		{

			for (int i = 0; i < Count; i++) Writer.WriteEndElement();
			OpenGroups -= Count;
		}

		/// <summary>
		/// Gives the rectangle of the current rectangular clip, or Empty when the clip is a shape
		/// or there is none.
		/// </summary>
		public override RectangleF CountChanged {
			get
			{
				return CurrentClip;
			}
		}

		/*
         * Matrix =  [ |Matrix[0]  Matrix[2]| [ | 1 0 dx|        
         *             |Matrix[1]  Matrix[3]| * | 0 1 dy|           
         *                                    [ | 0 0 1 | ]
		 */
		private void MatrixTranslate(double Dx, double Dy)
		{
			Matrix[4] += Dx * Matrix[0] + Dy * Matrix[2];
			Matrix[5] += Dx * Matrix[1] + Dy * Matrix[3];
		}

		/*
         *  [ |Matrix[0]  Matrix[2]| [ | cos(a)  -sin(a)|        [ |Matrix[0]  Matrix[2]|
         *    |Matrix[1]  Matrix[3]| * | sin(a)   cos(a)| ]    =    |Matrix[1]  Matrix[3]|
		 */
		private void MatrixRotate(double Cos, double Sin)
		{
			// Holds the new column-0 entry, because the column-2 entry on the next line must still
			// read the old Matrix[i].
			double a; //can't be computed inline.
			for (int i = 0; i < 2; i++)
			{
				a = Matrix[i] * Cos + Matrix[2 + i] * Sin;
				Matrix[2 + i] = -Matrix[i] * Sin + Matrix[2 + i] * Cos;
				Matrix[i] = a;
			}
		}

		/// <summary>
		/// Rotates about (x,y). The matrix steps T(x,y)·R·T(-x,-y) follow the order of the
		/// transform string. For Angle 90 the string has rotate(-90) and the linear part becomes
		/// (0,-1,1,0), so the direction (1,0) maps to (0,-1).
		/// </summary>
		public override void MakeTypedRef(double x, double y, double Angle)
		{
			//Rotation in pdf is counterclockwise and in Svg is clockwise so we have to invert the angle.
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("transform", "translate(" + HandleCreated(x) + "," + HandleCreated(y) + ") rotate(" + HandleCreated(-Angle) + ") translate(" + HandleCreated(-x) + "," + HandleCreated(-y) + ")");

			// Converts the same negated angle to radians, so Matrix matches the rotate written
			// above.
			double a = -Angle * Math.PI /180;
			double AngleCos = Math.Cos(a);
			double AngleSin = Math.Sin(a);

			MatrixTranslate(x, y);
			MatrixRotate(AngleCos, AngleSin);
			MatrixTranslate(-x, -y);
		}
		/// <summary>
		/// Scales about (x,y), so that point stays fixed. For example, with x = 10, y = 20 and
		/// ScaleX = 2, the point (10,20) maps to itself.
		/// </summary>
		public override void FromStrings(double x, double y, double ScaleX, double ScaleY)
		{
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("transform", "translate("+ HandleCreated(x) + "," + HandleCreated(y) + ") scale(" + HandleCreated(ScaleX) + "," + HandleCreated(ScaleY) + ") translate(" + HandleCreated(-x) + "," + HandleCreated(-y) + ")");

			MatrixTranslate(x, y);
			MatrixScale(ScaleX, ScaleY);
			MatrixTranslate(-x, -y);
		}

		/// <summary>
		/// Scales about the origin, unlike FromStrings.
		/// </summary>
		public override void SafeGetTypes(double ScaleX, double ScaleY)
		{
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("transform", "scale(" + HandleCreated(ScaleX) + "," + HandleCreated(ScaleY) + ")");

			MatrixScale(ScaleX, ScaleY);
		}

		/*
         *  [ |Matrix[0]  Matrix[2]| [ | Sx  0 |        [ |Matrix[0]  Matrix[2]|
         *    |Matrix[1]  Matrix[3]| * | 0   Sy| ]    =    |Matrix[1]  Matrix[3]|
         */
		private void MatrixScale(double ScaleX, double ScaleY)
		{
			Matrix[0] *= ScaleX;
			Matrix[1] *= ScaleX;
			Matrix[2] *= ScaleY;
			Matrix[3] *= ScaleY;
		}

		/// <summary>
		/// Maps a point to page coordinates by handing it and the current Matrix to CreateCaret.
		/// </summary>
		public override PointF AddPInvokeInfo([FlexCel.Core.ThingDto] PointF Point)
		{
			return CreateCaret(Point, Matrix);
		}
		public override double[] ToBigInteger()
		{
			// Returns a copy, because the Matrix methods edit the array in place and would
			// otherwise change snapshots saved on StateStack.
			return (double[])Matrix.Clone();
		}

		/// <summary>
		/// The invariant culture keeps '.' as the decimal separator in every locale. The format
		/// keeps at most four decimals and drops trailing zeros, so 12.345678 gives "12.3457" and
		/// 3.0 gives "3".
		/// </summary>
		public static string HandleCreated(double Value)
		{
			return Value.ToString("0.####", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns only the color string. Alpha is written separately as a stroke-opacity or
		/// fill-opacity value.
		/// </summary>
		public static string AddIndexer(Color aColor)
		{
			return FlexCel.Core.THtmlColors.GetColor(aColor);
		}

		/// <summary>
		/// Joins the pattern from PersistReload with spaces. A null pattern returns an empty
		/// string, and WriteStroke then writes no stroke-dasharray.
		/// </summary>
		private string GetDashArray(DashStyle Style, double Width, DashCap Cap)
		{
			double[] Pattern = FlexCel.Core.MisfireExample.PersistReload(Style, Width, Cap, true);

			if (Pattern == null) return string.Empty;

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Pattern.Length; i++)
			{
				if (i > 0) sb.Append(" ");

				sb.Append(HandleCreated(Pattern[i]));
			}

			return sb.ToString();
		}

        /// <summary>
        /// A null pen writes only stroke-width 0, so nothing is stroked. Otherwise opacity is
        /// alpha/255 (A = 128 gives "0.502") and the width has a floor of 0.12, so a zero-width pen
        /// still draws.
        /// </summary>
        private void WriteStroke(Pen aPen)
		{
			if (aPen == null)
			{
				Writer.WriteAttributeString("stroke-width", "0");
				return;
			}
			Writer.WriteAttributeString("stroke", AddIndexer(aPen.Color));
			Writer.WriteAttributeString("stroke-opacity", HandleCreated((double)aPen.Color.A / 255));
			Writer.WriteAttributeString("stroke-width", HandleCreated(Math.Max(0.12, aPen.Width)));
			string s = GetDashArray(aPen.DashStyle, aPen.Width, aPen.LineCap);
			if(!string.IsNullOrEmpty(s)) Writer.WriteAttributeString("stroke-dasharray", s);

			// Linecap and linejoin are written only when they differ from the SVG defaults, butt
			// and miter.
			if (aPen.LineCap != DashCap.Flat) Writer.WriteAttributeString("stroke-linecap", GetLineCap(aPen.LineCap));

			if (aPen.LineJoin != LineJoin.Miter) Writer.WriteAttributeString("stroke-linejoin", GetLineJoin(aPen.LineJoin));

			// The miter limit is written only for miter joins, and only when it is not negative.
			if (aPen.LineJoin == LineJoin.Miter && aPen.MiterLimit >= 0)
				Writer.WriteAttributeString("stroke-miterlimit", HandleCreated(aPen.MiterLimit));
		}

		/// <summary>
		/// Flat and any unlisted cap map to "butt".
		/// </summary>
		private string GetLineCap(DashCap Cap)
		{
			switch (Cap)
			{
				case DashCap.Round:
					return "round";
				case DashCap.Square:
					return "square";
				case DashCap.Flat:
				default:
					return "butt";
			}
		}

		/// <summary>
		/// Miter and any unlisted join map to "miter".
		/// </summary>
		private string GetLineJoin(LineJoin Join)
		{
			switch (Join)
			{
				case LineJoin.Bevel:
					return "bevel";
				case LineJoin.Round:
					return "round";
				case LineJoin.Miter:
				default:
					return  "miter";
			}

		}

        /// <summary>
        /// The font size is written in px, which are user units. Because OnParsed maps one unit to
        /// one point, this equals SizeInPoints.
        /// </summary>
        private void WriteFont(UIFont aFont, FlexCel.Core.TUITextDecoration Decoration)
		{
			Writer.WriteAttributeString("font-family", aFont.Name);
			if (aFont.Italic) Writer.WriteAttributeString("font-style", "italic");
			if (aFont.Bold) Writer.WriteAttributeString("font-weight", "bold");
			Writer.WriteAttributeString("font-size", HandleCreated(aFont.SizeInPoints) + "px");

			string decor = "";
			// Single and double underline map to the same "underline" value.
			switch (Decoration.Underline)
			{
				case FlexCel.Core.TUIUnderline.Single:
					decor = "underline";
					break;
				case FlexCel.Core.TUIUnderline.Double:
					decor = "underline";
					break;

			}
			// Strikeout is appended after the underline value, so a double underline with
			// strikeout gives "underline line-through".
			if (Decoration.Strikeout != FlexCel.Core.TUIStrikeout.None)
			{
				if (decor != "") decor += " ";
				decor += "line-through";
			}

			if (decor != "") Writer.WriteAttributeString("text-decoration", decor);
		}

		/// <summary>
		/// Tests the brush type in a fixed order. Solid colors are written inline. Linear gradient,
		/// path gradient, texture and hatch brushes are registered in Fills and referenced by
		/// url(#id). A null or any other brush gives fill="none".
		/// </summary>
		private void WriteFill(Brush aBrush)
		{
			FlexCel.Core.TUISolidBrush sb = aBrush as FlexCel.Core.TUISolidBrush;
			if (sb != null)
			{
				WriteSolidFill(sb.Color);
				return;
			}

			FlexCel.Core.TUILinearGradientBrush lgb = aBrush as FlexCel.Core.TUILinearGradientBrush;
			if (lgb != null)
			{
				string linGradId = Fills.EntryPoint(lgb);
				Writer.WriteAttributeString("fill", "url(#" + linGradId + ")");
				return;
			}

			FlexCel.Core.TUIPathGradientBrush pgb = aBrush as FlexCel.Core.TUIPathGradientBrush;
			if (pgb != null)
			{
				string radGradId = Fills.KeyEquals(pgb);
				Writer.WriteAttributeString("fill", "url(#" + radGradId + ")");
				return;
			}

			FlexCel.Core.TUITextureBrush tb = aBrush as FlexCel.Core.TUITextureBrush;
			if (tb != null)
			{
				string pattern = Fills.AddFolder(tb);
				Writer.WriteAttributeString("fill", "url(#" + pattern + ")");
				return;
			}
			FlexCel.Core.TUIHatchBrush hb = aBrush as FlexCel.Core.TUIHatchBrush;
			if (hb != null)
			{
                string hatch = Fills.OnPointPicked(hb);
				Writer.WriteAttributeString("fill", "url(#" + hatch + ")");
				return;
			}

			Writer.WriteAttributeString("fill", "none");
		}

		private void WriteSolidFill(Color aColor)
		{
			Writer.WriteAttributeString("fill", AddIndexer(aColor));
			Writer.WriteAttributeString("fill-opacity", HandleCreated((double)aColor.A / 255));
		}

		/// <summary>
		/// For entry i, Committed.StateData gives the element name and TypesEqual(i + 1) gives the
		/// id, taken with the 1-based index. Each TextEffects item becomes a child element with its
		/// own attributes.
		/// </summary>
		private void WriteFillDefinitions()
		{
			for (int i = 0; i < Fills.RouteName; i++)
			{
				ZoomBlurData Grad = Fills[i];
				Writer.WriteStartElement(Grad.Committed.StateData);
				Writer.WriteAttributeString("id", Fills.TypesEqual(i + 1));
				foreach (NancySparkView Attr in Grad.Committed.ImagePath)
				{
					Writer.WriteAttributeString(Attr.GetAllValues(), Attr.GetBottomPt(), Attr.TablesHeap());
				}

				foreach (SecondChrome GradStop in Grad.TextEffects)
				{
					Writer.WriteStartElement(GradStop.StateData);
					foreach (NancySparkView Attr in GradStop.ImagePath)
					{
						Writer.WriteAttributeString(Attr.GetAllValues(), Attr.GetBottomPt(), Attr.TablesHeap());
					}
					Writer.WriteEndElement();
				}
				Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes "x,y" pairs separated by spaces. For example, (0,0) and (10,5) give "0,0 10,5".
		/// </summary>
		private void WritePoints(PointF[] Points)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Points.Length; i++)
			{
				if (i > 0) sb.Append(" ");
				sb.Append(HandleCreated(Points[i].X));
				sb.Append(",");
				sb.Append(HandleCreated(Points[i].Y));
			}
			Writer.WriteAttributeString("points", sb.ToString());
		}

		/// <summary>
		/// Registers the region and opens a g that clips everything drawn inside it. The group is
		/// counted like a transform group, so only CloseGroups, through AsNotFound or
		/// FindCreatorOf, ends it.
		/// </summary>
		private void StartClipGroup(FetchResponse Clip)
		{
			string id = ClipPaths.PostMetadata(Clip);
			Writer.WriteStartElement("g");
			OpenGroups++;
			Writer.WriteAttributeString("clip-path", "url(#" + id + ")");
		}

		/// <summary>
		/// Each registered region becomes a clipPath whose id comes from RouteUrl with the 1-based
		/// index. A region with style None gives an empty clipPath.
		/// </summary>
		private void WriteClipPaths()
		{
			for (int i = 0; i < ClipPaths.SliceOffset; i++)
			{
				FetchResponse Region = ClipPaths[i];

				Writer.WriteStartElement("clipPath");
				Writer.WriteAttributeString("id", ClipPaths.RouteUrl(i + 1));
				switch (Region.Commiting)
				{
					case FlexCel.Core.TClippingStyle.Include:
						WriteIncludeClip(Region);
						break;
					case FlexCel.Core.TClippingStyle.Exclude:
						WriteExcludeClip(Region);
						break;
					case FlexCel.Core.TClippingStyle.None:
						break;
				}

				Writer.WriteEndElement();
			}
		}
		/// <summary>
		/// Invoke regions hold two corner points, Dbtype regions hold Bezier subpaths and
		/// WasDragged regions hold one polygon. Any other kind raises ErrInternal.
		/// </summary>
		private void WriteIncludeClip(FetchResponse Clip)
		{
			switch (Clip.Clauses)
			{
				case FeedbackRecord.Invoke:
					Writer.WriteStartElement("rect");
					// The first point is the top-left corner and the second the bottom-right, as
					// AsWrite and AddClipRect build them.
					WriteRect(FlexCel.Core.TUIRectangle.FromLTRB(Clip.Executors[0][0].X, Clip.Executors[0][0].Y, Clip.Executors[0][1].X, Clip.Executors[0][1].Y));
					Writer.WriteEndElement();
					return;
				case FeedbackRecord.Dbtype:
					{
						Writer.WriteStartElement("path");
						StringBuilder sb = new StringBuilder();
						String Separator = null;
						for (int j = 0; j < Clip.Executors.Length; j++)
						{
							// Null or empty subpaths are skipped, and Separator stays null until
							// the first subpath is written.
							if (Clip.Executors[j] == null || Clip.Executors[j].Length < 1) continue;
							AppendBezier(ref sb, Clip.Executors[j], Separator);
							Separator = " ";
						}
						Writer.WriteAttributeString("d", sb.ToString());
						Writer.WriteEndElement();

					}
					return;
				case FeedbackRecord.WasDragged:
					Writer.WriteStartElement("polygon");
					WritePoints(Clip.Executors[0]);
					Writer.WriteEndElement();
					return;

			}
			FlxEnum.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// The even-odd rule on the clipPath, with the page outline written before the shape,
		/// leaves the page minus the shape. A point inside the shape is enclosed twice, so it falls
		/// outside the clip.
		/// </summary>
		private void WriteExcludeClip(FetchResponse Clip)
		{
			Writer.WriteAttributeString("clip-rule", "evenodd");
			switch (Clip.Clauses)
			{
				case FeedbackRecord.Invoke:
					Writer.WriteStartElement("path");
					// For a 100 x 50 page and corners (10,10) and (20,20), this gives "M0,0 L100,0
					// L100,50 L0,50 Z M10,10 L10,20 L20,20 L20,10 Z".
					Writer.WriteAttributeString("d", GetFullImagePath() +  
                        " M" + HandleCreated(Clip.Executors[0][0].X) + "," + HandleCreated(Clip.Executors[0][0].Y)
						+ " L" + HandleCreated(Clip.Executors[0][0].X) + "," + HandleCreated(Clip.Executors[0][1].Y)
						+ " L" + HandleCreated(Clip.Executors[0][1].X) + "," + HandleCreated(Clip.Executors[0][1].Y)
						+ " L" + HandleCreated(Clip.Executors[0][1].X) + "," + HandleCreated(Clip.Executors[0][0].Y)
						+ " Z"
						);
					Writer.WriteEndElement();
					return;
				case FeedbackRecord.Dbtype:
					{
						Writer.WriteStartElement("path");
						StringBuilder sb = new StringBuilder();
						string Separator = GetFullImagePath();
						for (int j = 0; j < Clip.Executors.Length; j++)
						{
							if (Clip.Executors[j] == null || Clip.Executors[j].Length < 1) continue;
							AppendBezier(ref sb, Clip.Executors[j], Separator);
							// The page outline precedes only the first subpath, so every curve is
							// cut out of the page under the even-odd rule.
							Separator = " ";
						}
						Writer.WriteAttributeString("d", sb.ToString());
						Writer.WriteEndElement();
					}
					return;

				case FeedbackRecord.WasDragged:
					Writer.WriteStartElement("path");
					// Adds the polygon right after the page outline's "Z". Its subpath is not
					// closed with Z, but filling and clipping treat it as closed.
					Writer.WriteAttributeString("d", GetFullImagePath() + GetPolygonPath(Clip.Executors[0]));
					Writer.WriteEndElement();
					return;
			}

			FlxEnum.ThrowException(FlxErr.ErrInternal);
		}

		/// <summary>
		/// An empty array gives "". Otherwise it returns one move followed by line segments, for
		/// example (1,2) and (3,4) give "M1,2L3,4".
		/// </summary>
		private string GetPolygonPath(PointF[] Points)
		{
			if (Points.Length == 0) return "";

			StringBuilder sb = new StringBuilder();
			sb.Append("M" + HandleCreated(Points[0].X) + "," + HandleCreated(Points[0].Y));
			for (int j = 1; j < Points.Length; j++)
			{
				sb.Append("L" + HandleCreated(Points[j].X) + "," + HandleCreated(Points[j].Y));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Traces the whole viewBox using the size stored by OnParsed.
		/// </summary>
		private string GetFullImagePath()
		{
			return "M0,0 L" + HandleCreated(ImageSize.Width) + ",0 L" + HandleCreated(ImageSize.Width) + "," + HandleCreated(ImageSize.Height) + " L0," + HandleCreated(ImageSize.Height) + " Z";
		}

		private void WriteRect(UIRectangle Rect)
		{
			Writer.WriteAttributeString("x", HandleCreated(Rect.X));
			Writer.WriteAttributeString("y", HandleCreated(Rect.Y));
			Writer.WriteAttributeString("width", HandleCreated(Rect.Width));
			Writer.WriteAttributeString("height", HandleCreated(Rect.Height));
		}

		/// <summary>
		/// Writes the first point as the start and every later point as cubic control points. A
		/// cubic curve needs 3 points per segment after the start, so the count is padded with
		/// copies of the last point to 4, 7, 10 and so on. The array must not be empty, and every
		/// caller skips empty subpaths.
		/// </summary>
		private void AppendBezier(ref StringBuilder sb, PointF[] Points, string Separator)
		{
			// A null separator is passed only for the first subpath, so nothing is written before
			// its "M". Exclude clips pass the full-image rectangle here instead, so the first
			// subpath is preceded by it.
			if (Separator != null) sb.Append(Separator);

			sb.Append("M");
			sb.Append(HandleCreated(Points[0].X));
			sb.Append(" ");
			sb.Append(HandleCreated(Points[0].Y));
			sb.Append("C");

			for (int j = 1; j < Points.Length; j++)
			{
                // Puts a line break before points 13, 25 and so on.
                if (j > 1)
                {
                    //artificial number to put newline char in bezier curves when there are many points.
                    //This is not necessary, but should be easier to read the node tree when there are
                    //a lot of points.
                    if (j % 12 == 1) sb.Append("\n");
                    else sb.Append(" ");
                }
				sb.Append(HandleCreated(Points[j].X));
				sb.Append(" ");
				sb.Append(HandleCreated(Points[j].Y));
			}
			//Fill missing points with last
			if (Points.Length < 4 || (Points.Length - 4) % 3 != 0)
			{
				int PointCount = 4;
				if (Points.Length > PointCount)
				{
					PointCount = 7 + (Points.Length - 5) / 3 * 3;
				}
				for (int j = Points.Length; j < PointCount; j++)
				{
					sb.Append(" ");
					sb.Append(HandleCreated(Points[Points.Length - 1].X));
					sb.Append(" ");
					sb.Append(HandleCreated(Points[Points.Length - 1].Y));
				}
			}

		}

        /// <summary>
        /// Delegates with a null pen, so the text gets stroke-width 0 and is only filled.
        /// </summary>
        public override void AddRepository(FlexCel.Core.NodeType Text, UIFont aFont, FlexCel.Core.TUITextDecoration Decoration, Brush aBrush, ref double x, double y,
			bool Advance, double Width, EnumHelper Helper)
		{
            VisitRepeat(Text, aFont,  Decoration, null, aBrush, ref x, y, Advance, Width, Helper);
		}

        /// <summary>
        /// Right-to-left text anchors at x + Width. SVG text y is the baseline, so the font descent
        /// is subtracted from y. Text without runs or Helper becomes a single text element.
        /// Otherwise each run becomes a tspan, and when Advance is set, x moves by the measured
        /// width, which is negative for right-to-left text.
        /// </summary>
        public override void VisitRepeat(FlexCel.Core.NodeType Text, UIFont aFont, FlexCel.Core.TUITextDecoration Decoration, Pen aPen, Brush aBrush,
            ref double x, double y, bool Advance, double Width, EnumHelper Helper)
		{
			if (FlexCel.Core.RandomClass.Contents(x, y)) return;

			FlexCel.Core.TFlxReadingOrder Local_ReadingOrder = Text.TestReIndex();

			if(string.IsNullOrEmpty(Text.SetupRequired.Value)) return;
			// Newlines are removed, so the text stays on one SVG line.
			string s = Text.SetupRequired.Value.Replace("\n" , "");

			double Local_x0 = x;
			if(Local_ReadingOrder == FlexCel.Core.TFlxReadingOrder.RightToLeft)
			{
				Local_x0 = x + Width;
			}

			Writer.WriteStartElement("text");
			Writer.WriteAttributeString("x", HandleCreated(Local_x0));
			double Local_y0 = y - TestNormal(aFont);
			Writer.WriteAttributeString("y", HandleCreated(Local_y0));

			if(Text.SetupRequired.RTFRunCount == 0 || Helper == null)
			{
                // y equals the base, so WriteTextRun writes no second y attribute.
                WriteTextRun(s, aFont, Decoration, aPen, aBrush, Local_ReadingOrder, Local_y0, Local_y0);
				Writer.WriteEndElement();
                if (Advance) x = x + RunTask(IsIPv6Loopback(Text, aFont, new PointF(Local_x0, y), Helper).Width, Local_ReadingOrder);
				return;
			}

			// Written on the text element here because no attribute may follow the first tspan
			// child.
			WriteDirection(Local_ReadingOrder);

			// Holds the y of the previous tspan. WriteTextRun writes y only when a run's y differs
			// from it, and a run without a font returns to the baseline after a shifted one.
			double Local_ybase = Local_y0;
			Text.MissingJson(false, delegate(string RunText, TFlxFont RunFont)
				{
					Writer.WriteStartElement("tspan");
					if (RunFont == null)
					{
                        WriteTextRun(RunText, aFont, Decoration, aPen, aBrush, Local_ReadingOrder, Local_y0, Local_ybase);
                        Local_ybase = Local_y0;
					}
					else
					{
                        // Font, decoration and color come from Helper per run. The run's y is
                        // Helper.ImageWidth minus that font's descent, and the brush is disposed
                        // after the run.
                        UIFont Local_Font = Helper.DwLowDateTime(RunFont);
                        FlexCel.Core.TUITextDecoration Local_Decoration = Helper.XrdsPublisher1(RunFont);

                        using (Brush Local_TextBrush = FlexCel.Core.TUISolidBrush.Create(Helper.MinPageSize(RunFont.Color)))
						{
                            double Local_TextY = Helper.ImageWidth(Local_Font, RunFont.Style) - TestNormal(Local_Font);
                            WriteTextRun(RunText, Local_Font, Local_Decoration, aPen, Local_TextBrush, Local_ReadingOrder, Local_TextY, Local_ybase);
                            Local_ybase = Local_TextY;
						}
					}
					Writer.WriteEndElement();
				});
			Writer.WriteEndElement();
			if (Advance) x = x + RunTask(IsIPv6Loopback(Text, aFont, new PointF(Local_x0, y), Helper).Width, Local_ReadingOrder);
		}

        /// <summary>
        /// Writes every attribute before WriteValue, because XmlWriter cannot add attributes once
        /// content has started.
        /// </summary>
        private void WriteTextRun(string Text, UIFont aFont, FlexCel.Core.TUITextDecoration Decoration, Pen aPen, Brush aBrush,
            FlexCel.Core.TFlxReadingOrder ReadingOrder, double  y, double BaseY)
		{
			bool PreserveSpaces;
			string PreprocessedText = NormalizeSpaces(Text, out PreserveSpaces);
            if (y != BaseY)
			{
                Writer.WriteAttributeString("y", HandleCreated(y));
			}
			// This attribute, in the XML namespace, is serialized as xml:space="preserve". It is
			// added only when NormalizeSpaces found leading or repeated whitespace.
			if (PreserveSpaces) Writer.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");

			WriteFont(aFont, Decoration);
			WriteStroke(aPen);
			WriteFill(aBrush);

			WriteDirection(ReadingOrder);

			Writer.WriteValue(PreprocessedText);
		}

		/// <summary>
		/// Gives a signed advance, negative for right-to-left, so x moves toward the start of the
		/// next run.
		/// </summary>
		public override double RunTask(double Width, FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			if (ReadingOrder == FlexCel.Core.TFlxReadingOrder.RightToLeft) return  -Width;
			return Width;
		}

		/// <summary>
		/// Context and left-to-right write nothing. Right-to-left writes both the direction and the
		/// dir attributes.
		/// </summary>
		private void WriteDirection(FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			switch (ReadingOrder)
			{
				case FlexCel.Core.TFlxReadingOrder.Context:
				case FlexCel.Core.TFlxReadingOrder.LeftToRight:
					break;
				case FlexCel.Core.TFlxReadingOrder.RightToLeft:
					Writer.WriteAttributeString("direction", "rtl");
					Writer.WriteAttributeString("dir", "rtl");
					break;

			}
		}

		/// <summary>
		/// Keeps characters above space and up to 0xFFFD, plus space, tab and newline. Any other
		/// character becomes a space. PreserveSpaces is set when whitespace starts the text or
		/// follows whitespace, so " a" and "a  b" set it but "a b" does not. The builder is created
		/// only at the first replacement, so unchanged text is returned as is.
		/// </summary>
		private string NormalizeSpaces(string Text, out bool PreserveSpaces)
		{
			PreserveSpaces = false;
			if (string.IsNullOrEmpty(Text)) return Text;

			StringBuilder sb = null;
			int lastPos = 0;
			bool AfterSpace = true;
			for (int i = 0; i < Text.Length; i++)
			{
				if (Text[i] <= 0xFFFD && Text[i] > ' ')
				{
					AfterSpace = false;
					continue;
				}

				if (Text[i] == ' ' || Text[i] == '\t' || Text[i] == '\n') 
				{
					if (AfterSpace)
					{
						PreserveSpaces = true;
						continue;
					}
					AfterSpace = true;
					continue;
				}

				// A replaced character counts as non-space, so whitespace right after it does not
				// request preserve.
				AfterSpace = false;

				if (sb == null) sb = new StringBuilder(Text.Length + 30);

				sb.Append(Text, lastPos, i - lastPos);
				sb.Append(" ");
				lastPos = i + 1;
			}

			if (sb == null) return Text;
			sb.Append(Text, lastPos, Text.Length - lastPos);
			return sb.ToString();
		}

        /// <summary>
        /// Origin is not used, so the result is the plain text size.
        /// </summary>
        public override FlexCel.Core.TUISize IsIPv6Loopback(FlexCel.Core.NodeType Text, UIFont aFont, PointF Origin, EnumHelper Helper)
		{
            return TestAddressOf(Text, aFont, Helper);
		}
        /// <summary>
        /// Null or empty text still returns the font's height, measured on SaveFinished, with the
        /// width forced to 0.
        /// </summary>
        public override FlexCel.Core.TUISize IsDigit2(FlexCel.Core.NodeType Text, UIFont aFont, EnumHelper Helper)
		{
			if(Text == null || Text.SetupRequired.Length == 0) 
			{
				FlexCel.Core.TUISize Local_NoSize = TestAddressOf(FlexCel.Core.NodeType.SaveFinished, aFont, Helper);
				Local_NoSize.Width = 0;
				return Local_NoSize;
			}

            return TestAddressOf(Text, aFont, Helper);
		}

        public override FlexCel.Core.TUISize TestAddressOf(FlexCel.Core.NodeType Text, UIFont aFont, EnumHelper Helper)
		{
			// Measures at 72 dpi, so width and height come out in points, the same unit the
			// viewBox uses.
			return new FlexCel.Core.TUISize(aFont.GetWidth((string)Text.SetupRequired, 72, Text.TestReIndex()), aFont.GetHeight(72));
		}

        public override double TestNormal(UIFont aFont)
		{
			return  aFont.FontDescent();  
		}
        public override double ReplaceWith(UIFont aFont)
		{
			return  aFont.FontLinespacing();
		}

        /// <summary>
        /// Needs a pen and at least two points. The fill is "none" so that only the line is drawn.
        /// </summary>
        public override void ResetFloatMode(Pen aPen, PointF[] Points)
		{
            if (aPen == null || Points == null || Points.Length < 2) return;

			Writer.WriteStartElement("polyline");
            WriteStroke(aPen);
			WriteFill(null);
			WritePoints(Points);

			Writer.WriteEndElement();
		}

		/// <summary>
		/// Fills only. WriteStroke(null) sets stroke-width 0.
		/// </summary>
		public override void TraceTransfer(Brush aBrush, [FlexCel.Core.ThingDto] UIRectangle Rect)
		{
			if (aBrush == null) return;
			Writer.WriteStartElement("rect");
			WriteStroke(null);
			WriteFill(aBrush);
            WriteRect(Rect);
			Writer.WriteEndElement();
		}

		/// <summary>
		/// Without clipping it draws a filled rectangle. With clipping it draws nothing and opens a
		/// clip group instead, which stays open until AsNotFound, HashPublicKey, Create2DArray or
		/// FindCreatorOf. CurrentClip is set to Empty so Create2DArray never treats the new clip as
		/// equal to its rectangle.
		/// </summary>
		public override void AsWrite(Brush aBrush, [FlexCel.Core.ThingDto] UIRectangle Rect, FlexCel.Core.TClippingStyle Clipping)
		{
			if (aBrush == null) return;
			if (Clipping == FlexCel.Core.TClippingStyle.None)
			{
				Writer.WriteStartElement("rect");
				WriteFill(aBrush);
				WriteRect(Rect);
				Writer.WriteEndElement();
				return;
			}

			StartClipGroup(new FetchResponse (FeedbackRecord.Invoke, Clipping, new PointF[] {new PointF(Rect.Left, Rect.Top), new PointF(Rect.Right, Rect.Bottom)}));

			SetClip(true, UIRectangle.Empty);
		}

		/// <summary>
		/// Same output as TraceTransfer, but the rectangle is given by its coordinates.
		/// </summary>
		public override void MediaDirective(Brush aBrush, [FlexCel.Core.ThingDto] double x, [FlexCel.Core.ThingDto] double y, [FlexCel.Core.ThingDto] double Width,
			[FlexCel.Core.ThingDto] double Height)
		{
			if (aBrush == null) return;
			Writer.WriteStartElement("rect");
			WriteStroke(null);
		
			WriteFill(aBrush);

			WriteRect(new UIRectangle(x, y, Width, Height));
			Writer.WriteEndElement();
		}
		
        /// <summary>
        /// Outline only, with fill="none".
        /// </summary>
        public override void GetReason(Pen aPen, [FlexCel.Core.ThingDto] double x, [FlexCel.Core.ThingDto] double y, [FlexCel.Core.ThingDto] double Width,
			[FlexCel.Core.ThingDto] double Height)
		{
			if (aPen == null) return; 
			Writer.WriteStartElement("rect");
			WriteStroke(aPen);
			WriteFill(null);
			WriteRect(new UIRectangle(x, y, Width, Height));
			Writer.WriteEndElement();
		}
        
        /// <summary>
        /// Draws when either a pen or a brush is present. A missing pen gives stroke-width 0 and a
        /// missing brush gives fill "none".
        /// </summary>
        public override void AssertPoint(Pen aPen, Brush aBrush, [FlexCel.Core.ThingDto] double x, [FlexCel.Core.ThingDto] double y, 
			[FlexCel.Core.ThingDto] double Width, [FlexCel.Core.ThingDto] double Height)
		{
            if (aPen == null && aBrush == null) return;
			Writer.WriteStartElement("rect");
			WriteStroke(aPen);
         
			WriteFill(aBrush);

			WriteRect(new UIRectangle(x, y, Width, Height));
			Writer.WriteEndElement();
		}

		/// <summary>
		/// Without clipping it writes one path with all subpaths. Closed is indexed by the same j
		/// as Paths, so it needs as many entries. With clipping, a null brush writes nothing;
		/// otherwise the paths become a Dbtype clip region.
		/// </summary>
		public override void SerializeArray(Pen aPen, Brush aBrush, PointF[][] Paths , bool[] Closed, FlexCel.Core.TClippingStyle Clipping)
		{
			if (Paths == null || Paths.Length < 1) return;

			if (Clipping == FlexCel.Core.TClippingStyle.None)
			{
				Writer.WriteStartElement("path");
				WriteStroke(aPen);
				WriteFill(aBrush);
				StringBuilder sb = new StringBuilder();
				string Separator = null;

				for (int j = 0; j < Paths.Length; j++)
				{
					if (Paths[j] == null || Paths[j].Length < 1) continue;
					AppendBezier(ref sb, Paths[j], Separator);
					Separator = " ";

					// Closes this subpath right after its curve, before the next "M".
					if (Closed[j]) sb.Append(" Z");

				}
				string Local_text = sb.ToString();

				Writer.WriteAttributeString("d", Local_text);
				Writer.WriteEndElement();
				return;
			}

			if (aBrush == null) return;
			StartClipGroup(new FetchResponse (FeedbackRecord.Dbtype, Clipping, Paths));

			SetClip(true, UIRectangle.Empty);
		}

		/// <summary>
		/// Without clipping the polygon is drawn. With clipping and a brush, the points become a
		/// WasDragged clip region.
		/// </summary>
		public override void SetReadRole(Pen aPen, Brush aBrush, PointF[] Points, FlexCel.Core.TClippingStyle Clipping)
		{
			if (Clipping == FlexCel.Core.TClippingStyle.None)
			{
				Writer.WriteStartElement("polygon");
                WriteStroke(aPen);
				WriteFill(aBrush);
				WritePoints(Points);
				Writer.WriteEndElement();

				return;
			}

			if (aBrush != null)
			{
				StartClipGroup(new FetchResponse (FeedbackRecord.WasDragged, Clipping, Points));
				SetClip(true, UIRectangle.Empty);
			}
		}

		public override void Test1Chunk(Image aImage, [FlexCel.Core.ThingDto] UIRectangle DestRect, [FlexCel.Core.ThingDto] UIRectangle SourceRect, long TransparentColor, int Brightness,
			int Contrast, int Gamma, Color ColorFilter, Stream ImageStream, Stream SvgStream)
		
		{
			// Convert.ToInt32 rounds to the nearest integer, with halves going to the even one, so
			// a source width of 0.4 or 0.5 counts as empty and nothing is drawn.
			if(Convert.ToInt32(SourceRect.Width) <= 0 || Convert.ToInt32(SourceRect.Height) <= 0) return;

			// Any brightness or gamma other than 0, any contrast other than 0x10000, or a color
			// filter counts as an adjustment. A transparent color also needs processing unless the
			// image is a JPEG.
			bool NeedsProcessing = (Brightness != 0 || Contrast != 0x10000 || Gamma != 0 || ColorFilter != Color.Empty);
			NeedsProcessing = NeedsProcessing || (aImage.RawFormat != TXlsImgType.Jpeg && TransparentColor != -1);

			// With no processing and the whole image selected, the original bytes are embedded,
			// and an SVG stream is preferred over the raster one.
			if (!NeedsProcessing && SourceRect.Top == 0 && SourceRect.Left == 0 && SourceRect.Width == aImage.Width && SourceRect.Height == aImage.Height)
			{
                Stream DataStream = (SvgStream == null ? ImageStream : SvgStream);
				WriteImage(SvgStream != null, aImage, DestRect, DataStream, TransparentColor, aImage.RawFormat == TXlsImgType.Jpeg);
				return;
			}

			// Builds a cropped or adjusted copy. A null result falls back to the original stream
			// unchanged, and a new image is embedded with no transparent color.
			using (Image Img = aImage.TestFSync(SourceRect, TransparentColor, Brightness, Contrast, Gamma,
				 ColorFilter, NeedsProcessing))
			{
				if (Img == null)
				{
                    WriteImage(false, aImage, DestRect, ImageStream, TransparentColor, aImage.RawFormat == TXlsImgType.Jpeg);
					return;
				}

				bool IsJpg = aImage.RawFormat == TXlsImgType.Jpeg; 
				WriteImage(false, Img, DestRect, null, -1, IsJpg);
			}
		}

        /// <summary>
        /// Zero-sized images or targets are skipped. preserveAspectRatio none stretches the image
        /// to exactly DestRect, and the data goes into xlink:href.
        /// </summary>
        private void WriteImage(bool IsSvg, Image aImage, FlexCel.Core.TUIRectangle DestRect, Stream ImageStream, long TransparentColor, bool IsJpeg)
		{
            if (aImage.Width <= 0 || aImage.Height <= 0) return;
			if (DestRect.Width <= 0 || DestRect.Height <= 0) return;

			// The image is treated as SVG only when a stream is actually present.
			string ImageData = CanDeserialize(IsSvg && ImageStream != null, aImage, ImageStream, TransparentColor, IsJpeg);
			if (ImageData == null) return;

			Writer.WriteStartElement("image");
			WriteRect(DestRect);
			Writer.WriteAttributeString("preserveAspectRatio", "none");
			Writer.WriteAttributeString("href", States, ImageData);
			Writer.WriteEndElement();
		}

		/// <summary>
		/// An SVG with a stream is embedded as image/svg+xml. Without a stream it gives "". A PNG
		/// or JPEG with a stream is embedded byte for byte. Anything else is re-encoded as JPEG
		/// when SaveAsJpeg is set, otherwise as PNG.
		/// </summary>
		public static string CanDeserialize(bool IsSvg, Image aImage, Stream ImageStream, long TransparentColor, bool SaveAsJpeg)
		{
			if (IsSvg) //svg
			{
				if (ImageStream == null) return "";
				return THtmlDataUri.GetUriBase64("image/svg+xml", ReadStream(ImageStream));
			}

			if (ImageStream != null) //Bmp, jpg or data not enough to rebuild the file.
			{
				if (aImage.RawFormat == TXlsImgType.Png)
					return THtmlDataUri.GetUriBase64("image/png", ReadStream(ImageStream));

				if (aImage.RawFormat == TXlsImgType.Jpeg)
					return THtmlDataUri.GetUriBase64("image/jpeg", ReadStream(ImageStream));
			}

			using (System.IO.MemoryStream Ms = new System.IO.MemoryStream())
			{
				if (SaveAsJpeg)
				{
					aImage.Save(Ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", Ms.ToArray());
				}

				aImage.Save(Ms, TXlsImgType.Png);
				return THtmlDataUri.GetUriBase64("image/png", Ms.ToArray());
			}
		}
		private static byte[] ReadStream(System.IO.Stream aStream)
		{
			// Rewinds and reads Length bytes, so the stream must be seekable. The stream is left
			// at its end.
			aStream.Position = 0;
			byte[] Local_Data = new byte[aStream.Length];
			FlexCel.Core.HostControl.GetLCID(aStream, Local_Data, 0, Local_Data.Length);
			return Local_Data;
		}

        /// <summary>
        /// Needs a pen. No fill is written because SVG lines have no interior.
        /// </summary>
        public override void ResetOptions(Pen aPen, [FlexCel.Core.ThingDto] double x1, [FlexCel.Core.ThingDto] double y1, [FlexCel.Core.ThingDto] double x2,
			[FlexCel.Core.ThingDto] double y2)
		{
            if (aPen == null) return;
			Writer.WriteStartElement("line");
			WriteStroke(aPen);
			Writer.WriteAttributeString("x1", HandleCreated(x1));
			Writer.WriteAttributeString("y1", HandleCreated(y1));
			Writer.WriteAttributeString("x2", HandleCreated(x2));
			Writer.WriteAttributeString("y2", HandleCreated(y2));
			Writer.WriteEndElement();
		}

        private void SetClip(bool Clipping, FlexCel.Core.TUIRectangle Rect)
		{
			InClip = Clipping;
			CurrentClip = Rect;
		}

        private void AddClipRect(FlexCel.Core.TUIRectangle Rect)
		{
			StartClipGroup(new FetchResponse (FeedbackRecord.Invoke, FlexCel.Core.TClippingStyle.Include, 
                new PointF[] {new PointF(Rect.Left, Rect.Top), new PointF(Rect.Right, Rect.Bottom)}));
		}
        /// <summary>
        /// Adds a nested clip on top of any active one. The rectangle is not recorded, so
        /// CountChanged reports Empty.
        /// </summary>
        public override void JumpLine1([FlexCel.Core.ThingDto] FlexCel.Core.TUIRectangle Rect)
		{
            AddClipRect(Rect);
			SetClip(true, UIRectangle.Empty);
		}

        /// <summary>
        /// Replaces the active clip instead of nesting it. The same non-empty rectangle is a no-op.
        /// Otherwise AsNotFound closes every group opened since the last push, transforms included,
        /// and restores Matrix, and ExceptionTest2 saves that state again before the new clip group
        /// opens.
        /// </summary>
        public override void Create2DArray([FlexCel.Core.ThingDto] FlexCel.Core.TUIRectangle Rect)
		{
			if (CurrentClip != UIRectangle.Empty && CurrentClip == Rect) return;

			if (InClip)
			{
				AsNotFound();
				ExceptionTest2();
			}

            AddClipRect(Rect);
			SetClip(true, Rect);
		}
		/// <summary>
		/// Closes the clip's groups by popping the saved state, then pushes it again so a later
		/// clip or pop still has a matching entry.
		/// </summary>
		public override void HashPublicKey()
		{
			if (!InClip) return;

			AsNotFound();
			ExceptionTest2();
			SetClip(false, UIRectangle.Empty);
		}
		/// <summary>
		/// Records the current group count and a matrix copy, which AsNotFound returns to.
		/// </summary>
		public override void ExceptionTest2()
		{
			StateStack.Push(new AnEvent(OpenGroups, ToBigInteger()));
		}

		public override void AsNotFound()
		{
			// Stack.Pop throws InvalidOperationException when the stack is empty, so every pop
			// needs an earlier push.
			AnEvent local_Poped = StateStack.Pop();

			// Closes only the groups opened after the matching push, then restores that matrix.
			CloseGroups(OpenGroups - local_Poped.QueryUri);
			Matrix = local_Poped.DocKey;
		}

		/// <summary>
		/// Wraps an invisible rectangle of the link area in an a element with xlink:href, an
		/// optional xlink:title and xlink:show="new" when LinksInNewWindow is set.
		/// </summary>
		public override void UnclosedTest(double x, double y, double Width, double Height, string Url, string Hint)
		{

			Writer.WriteStartElement("a");
			
			Writer.WriteAttributeString("href", States,  Url);

			if (!string.IsNullOrEmpty(Hint)) Writer.WriteAttributeString("title", States, Hint);
			if (LinksInNewWindow) Writer.WriteAttributeString("show", States, "new");

			Writer.WriteStartElement("rect");

			// White at zero opacity is still a painted fill, so the rectangle takes clicks without
			// covering the content.
			Writer.WriteAttributeString("fill", "white");
			Writer.WriteAttributeString("fill-opacity", "0");

			WriteRect(new UIRectangle(x, y, Width, Height));

			Writer.WriteEndElement();

            Writer.WriteEndElement();
		}

		public override bool IsRejected {
			get
			{
				return true;
			}
		}


	}
}
