/*
 * Writes a drawing as an SVG document to an XmlWriter, turning each pen, brush, path, text, image
 * and hyperlink call into SVG elements. Transforms and clips open nested "g" groups that stay
 * open; a counter of open groups and a 6-number affine matrix mirror them, and snapshots of both
 * on a stack let DockTarget close exactly the groups opened since EndOperation. Gradient, texture
 * and hatch fills and clip shapes are referenced by id while drawing, and their definitions are
 * written into one trailing "defs" block by Input5. The call order is TestDays, then
 * CloseNamespace to open the root, then drawing calls, then Input5 to close everything.
 */
using System;
using System.Collections.Generic;

using System.Text;
using FlexCel.Core;
using System.Globalization;
using System.IO;
using System.Xml;

namespace FlexCel.Render
{
	/// <summary>
	/// Renders to an SVG file.
	/// </summary>
	internal class GroupByInfo : ConfigGraph
	{
		/// <summary>
		/// Namespace for the href, title and show attributes written on images and hyperlinks.
		/// </summary>
		internal const string xmlnsXlinkNS = @"http://www.w3.org/1999/xlink";
		const string svgNS = @"http://www.w3.org/2000/svg";

		/// <summary>
		/// Current transform as SVG matrix numbers a, b, c, d, e, f; TestDays sets it to identity
		/// and the transform methods update it to match the "g" groups they open.
		/// </summary>
		private double[] savedState = null;

		readonly XmlWriter Output_xml;
		/// <summary>
		/// Snapshots pushed by EndOperation and popped by DockTarget; each holds the open-group
		/// count and a matrix copy from the moment of the push.
		/// </summary>
		readonly Stack<StringHeap> SavedElementsNotClosed = new Stack<StringHeap>();
		/// <summary>
		/// Page size stored by CloseNamespace; BuildClippingPath uses it to draw the page outline
		/// for exclude clips.
		/// </summary>
		TUISize sheetSize;
		/// <summary>
		/// True while a clip group opened by the advanced clipping methods is in force, so the next
		/// clip change or reset knows it must pop a snapshot first.
		/// </summary>
		bool savedClipping;
		readonly TextCodec sc;
		/// <summary>
		/// Number of "g" elements opened by transforms and clips that have not yet been closed.
		/// </summary>
		int elementsNotClosed = 0;
		/// <summary>
		/// Rectangle of the clip set by Test3x1; Empty when no clip is active or when the clip came
		/// from another method.
		/// </summary>
		TUIRectangle clippingBbox = TUIRectangle.Empty;
		readonly ProcessEntry32 ObjectList;
		readonly bool Autostart;

		internal GroupByInfo(XmlWriter writer, string basename, bool autoStart)
		{
			this.Output_xml = writer;
			this.sc = new TextCodec(basename);
			this.ObjectList = new ProcessEntry32(basename);
			this.Autostart = autoStart;
		}

		/// <summary>
		/// Reset for a new drawing: the counter goes to zero, the matrix to identity, and a first
		/// snapshot is pushed so that a later DockTarget always has one to pop.
		/// </summary>
		public override void TestDays()
		{
			base.TestDays();
			elementsNotClosed = 0;
			savedState = new double[6]{1, 0, 0, 1, 0, 0}; //-> Matrix(1, 0, 0, 1, 0, 0);
			
			EndOperation();
		}

		public override TUIRectangle BufferedOutput
		{
			get
			{
				return clippingBbox;
			}
		}

		/// <summary>
		/// Writes the opening tag for an SVG file.
		/// Writes the title, desc and custom attributes.
		/// </summary>
		public void CloseNamespace(string title, string description, TUISize size, IEnumerable<TSVGAttribute> customAttributes)
		{
			// viewBox and width/height use the same numbers with "pt" on the latter, so one user
			// unit equals one point for every coordinate written later.
			sheetSize = size;
			Output_xml.WriteStartElement("svg", svgNS);
			Output_xml.WriteAttributeString("xmlns", "xlink", null, xmlnsXlinkNS);

			Output_xml.WriteAttributeString("version", "1.1");
			Output_xml.WriteAttributeString("viewBox", "0 0 " + TestDivRem(size.Width) + " " + TestDivRem(size.Height));
			Output_xml.WriteAttributeString("width", TestDivRem(size.Width) + "pt");
			Output_xml.WriteAttributeString("height", TestDivRem(size.Height) + "pt");
			// Custom attributes come after the standard ones; a null sequence writes none.
			if (customAttributes != null)
			{
				foreach (TSVGAttribute ca in customAttributes)
				{
					Output_xml.WriteAttributeString(ca.Name, ca.Namespace, ca.Value);
				}
			}

			// Title and desc elements are only written for non-empty strings.
			if (!String.IsNullOrEmpty(title))
				Output_xml.WriteElementString("title", title);

			if (!String.IsNullOrEmpty(description))
				Output_xml.WriteElementString("desc", description);
		}

		/// <summary>
		/// Finishes the document: closes every group still open, then writes the defs block only
		/// when at least one clip or saved drawing was referenced, and finally closes the root svg
		/// element.
		/// </summary>
		public void Input5()
		{
			FinishAllElements(elementsNotClosed);

			// The defs come after the content that points to them; SVG resolves url(#id)
			// references regardless of order.
			if (sc.ServiceManager > 0 || ObjectList.CloseOutput > 0)
			{
				Output_xml.WriteStartElement("defs");
				WriteSavedClipping();
				WriteSavedDrawings();
				Output_xml.WriteEndElement();
			}

			Output_xml.WriteEndElement(); //svg
		}

		/// <summary>
		/// Closes count open elements and subtracts count from the open-group counter, keeping both
		/// in step.
		/// </summary>
		private void FinishAllElements(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Output_xml.WriteEndElement();
			}
			elementsNotClosed -= count;
		}

		#region Methods that modify the transform
		/// <summary>
		/// Rotates about (translateX, translateY) by opening a group whose transform moves the
		/// pivot to the origin, rotates by the negated angle and moves back, then applies the same
		/// three steps to the matrix.
		/// </summary>
		public override void StringCompare(double translateX, double translateY, double degrees)
		{
			Output_xml.WriteStartElement("g");
			elementsNotClosed++;
			Output_xml.WriteAttributeString("transform", "translate(" + TestDivRem(translateX) + "," + TestDivRem(translateY) + ") rotate(" + TestDivRem(-degrees) + ") translate(" + TestDivRem(-translateX) + "," + TestDivRem(-translateY) + ")");
			// Example: degrees 90 gives rad -PI/2, cos 0 and sin -1, and an identity matrix
			// becomes a=0, b=-1, c=1, d=0, the same as SVG rotate(-90).
			double rad = -degrees * Math.PI / 180;

			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);

			TranslateTransform(translateX, translateY);					
			RotateTransform(cos, sin);
			TranslateTransform(-translateX, -translateY);
		}

		/// <summary>
		/// Scales about the point (translateX, translateY) with the same translate, scale,
		/// translate-back pattern in both the group attribute and the matrix.
		/// </summary>
		public override void GetOperation(double translateX, double translateY, double scaleX, double scaleY) 
		{
			Output_xml.WriteStartElement("g");
			elementsNotClosed++;
			Output_xml.WriteAttributeString("transform", "translate(" + TestDivRem(translateX) + "," + TestDivRem(translateY) + ") scale(" + TestDivRem(scaleX) + "," + TestDivRem(scaleY) + ") translate(" + TestDivRem(-translateX) + "," + TestDivRem(-translateY) + ")");
			TranslateTransform(translateX, translateY);
			ScaleTransform(scaleX, scaleY);
			TranslateTransform(-translateX, -translateY);
		}

		/// <summary>
		/// Scales about the origin; a new group is opened each call, so calls nest and multiply.
		/// </summary>
		public override void MDCTest(double scaleX, double scaleY)
		{
			Output_xml.WriteStartElement("g");
			elementsNotClosed++;
			Output_xml.WriteAttributeString("transform", "scale(" + TestDivRem(scaleX) + "," + TestDivRem(scaleY) + ")");
			ScaleTransform(scaleX, scaleY);
		}

		/// <summary>
		/// Post-multiplies the matrix by a scale: the first column (a, b) is multiplied by scaleX
		/// and the second (c, d) by scaleY, and the translation e, f stays as it is.
		/// </summary>
		private void ScaleTransform(double scaleX, double scaleY)
		{
			savedState[0] *= scaleX; savedState[1] *= scaleX;
			savedState[2] *= scaleY; savedState[3] *= scaleY;
		}

		/// <summary>
		/// Post-multiplies by a rotation, column by column; temp holds the new a or b so the old
		/// value is still there when c or d is computed.
		/// </summary>
		private void RotateTransform(double cos, double sin)
		{
			double temp;
			for (int i = 0; i < 2; i++)
			{
	            temp = savedState[i] * cos + savedState[2 + i] * sin;
                savedState[2 + i] = -savedState[i] * sin + savedState[2 + i] * cos;
                savedState[i] = temp;
			}
		}

		/// <summary>
		/// Post-multiplies by a translation, so the offset is measured in the current local axes: e
		/// grows by tx*a + ty*c and f by tx*b + ty*d. Example: identity scaled by 2 then translated
		/// by (5,0) gives e = 10.
		/// </summary>
		private void TranslateTransform(double translateX, double translateY)
		{
			savedState[4] += translateX * savedState[0] + translateY * savedState[2]; ;
			savedState[5] += translateX * savedState[1] + translateY * savedState[3];
		}

		/// <summary>
		/// Maps a point through the current matrix by passing it with savedState to OuterJoin.
		/// </summary>
		public override TPointF IgnoreGate([LeafBClass] TPointF p)
		{
		    return OuterJoin(p, savedState);
		}

		/// <summary>
		/// Returns a copy of the current transform. 
		/// </summary>
		public override double[] GetTimeAfter()
		{
			// A copy is returned so that snapshots on the stack are not changed by later
			// transforms.
			return (double[]) savedState.Clone();
		}
		#endregion		

		#region Helper methods
		/// <summary>
		/// Formats a number with at most four decimals and the invariant culture so the decimal
		/// separator is always a dot; 1.23456 becomes "1.2346", 2.0 becomes "2" and -0.5 becomes
		/// "-0.5".
		/// </summary>
		public static string TestDivRem(double n)
		{
			return n.ToString("0.####",  CultureInfo.InvariantCulture);
		}

		public static string RemoveInstance(TUIColor c)
		{
			return THtmlColors.GetColor(c);
		}

		/// <summary>
		/// Joins the dash lengths from WithFullName into a space-separated stroke-dasharray value;
		/// a null array gives an empty string, which SetPen treats as a solid line.
		/// </summary>
		private string DashtoStr(TUIDashStyle dash, double width, TLineCap lineCap)
		{
			double[] dasharray = ArraySeq_uint.WithFullName(dash, width, lineCap, true);

			if (dasharray == null) return String.Empty;

			StringBuilder result = new StringBuilder();
            for (int i = 0; i < dasharray.Length; i++)
            {
                if (i > 0) result.Append(" ");
                result.Append(TestDivRem(dasharray[i]));
            }
            
            return result.ToString();
        }

		/// <summary>
		/// Sets the Pen to draw the following objects.
		/// If a pen is not set, no lines will be drawn (not even the borders of filled shapes).
		/// </summary>
		private void SetPen(TUIPen pen)
		{
			// With no pen, only a zero stroke width is written, which hides the outline even when
			// a stroke is inherited.
			if (pen == null) 
			{
				Output_xml.WriteAttributeString("stroke-width", "0");
				return;
			};

			Output_xml.WriteAttributeString("stroke", RemoveInstance(pen.Color));
			// Alpha becomes an opacity between 0 and 1; for example A=128 gives 0.502.
			Output_xml.WriteAttributeString("stroke-opacity", TestDivRem(pen.Color.A / 255.0));

			// Widths under 0.12 are raised to 0.12 so hairline pens still show up.
			Output_xml.WriteAttributeString("stroke-width", TestDivRem(Math.Max(0.12, pen.Width)));

			string dashStyle = DashtoStr(pen.DashStyle, pen.Width, pen.LineCap);
			if (!String.IsNullOrEmpty(dashStyle))
				Output_xml.WriteAttributeString("stroke-dasharray", dashStyle);
			// Butt caps and miter joins are the SVG defaults, so those values are left out.
			if (pen.LineCap != TLineCap.Flat) 
			{
				Output_xml.WriteAttributeString("stroke-linecap", GetLineCap(pen.LineCap));
			}
			if (pen.LineJoin != TLineJoin.Miter) 
			{
				Output_xml.WriteAttributeString("stroke-linejoin", GetLineJoin(pen.LineJoin));
			}
			// A miter limit is only relevant to miter joins and is written only when it is not
			// negative.
			if (pen.LineJoin == TLineJoin.Miter && pen.MiterLimit >= 0) 
			{
				Output_xml.WriteAttributeString("stroke-miterlimit", TestDivRem(pen.MiterLimit));
			}

			return;
		}

		/// <summary>
		/// Maps the cap style to its SVG keyword; Flat and any unknown value become "butt".
		/// </summary>
		private string GetLineCap(TLineCap lineCap)
		{
			switch (lineCap)
			{
				case TLineCap.Round:
					return "round";
				case TLineCap.Square:
					return "square";
				case TLineCap.Flat:
				default:
					return "butt";
			}
		}

		/// <summary>
		/// Maps the join style to its SVG keyword; Miter and any unknown value become "miter".
		/// </summary>
		private string GetLineJoin(TLineJoin join)
		{
			switch (join)
			{
				case TLineJoin.Bevel:
					return "bevel";
				case TLineJoin.Round:
					return "round";
				case TLineJoin.Miter:
				default:
					return "miter";
			}
		}


		private void SetFont(TUIFont f, TUITextDecoration td)
		{
			Output_xml.WriteAttributeString("font-family", f.Name);
			if (f.Italic) Output_xml.WriteAttributeString("font-style", "italic");
			if (f.Bold) Output_xml.WriteAttributeString("font-weight", "bold");
			// The point size is written in px, which in this document equals points because of the
			// viewBox set in CloseNamespace.
			Output_xml.WriteAttributeString("font-size", TestDivRem(f.SizeInPoints) + "px");

			String td_line = "";
			String td_style = "";

			switch (td.Underline)
			{
				case TUIUnderline.Single:
					td_line = "underline";
					break;
				case TUIUnderline.Double:
					td_line = "underline";
					td_style = "double";
					break;
				default:
					break;
			}

			// Strikeout is added after any underline, giving for example "underline line-through".
			if (td.Strikeout != 0)
			{
				if (td_line != "") td_line += " ";
				td_line += "line-through";
				td_style = ""; //not supported;
			}
			if (td_line != "")
				Output_xml.WriteAttributeString("text-decoration", td_line);

			return;
		}

		/// <summary>
		/// Checks the brush against each supported type in turn; solid colours are written inline,
		/// while gradient, texture and hatch brushes are registered with ObjectList and the
		/// returned id is used as a url(#id) fill. A null or unknown brush gives fill "none".
		/// </summary>
		private void SetBrush(TUIBrush b)
		{
			TUISolidBrush solidBrush = b as TUISolidBrush;
			if (solidBrush != null)
			{
				SetColor(solidBrush.Color);
				return;
			}

			TUILinearGradientBrush graBr = b as TUILinearGradientBrush;
			if (graBr != null)
			{
				string id = ObjectList.AllChars1(graBr);
				Output_xml.WriteAttributeString("fill", "url(#" + id + ")");
				return;
			}

			TUIPathGradientBrush pgBr = b as TUIPathGradientBrush;
			if (pgBr != null)
			{
				string id = ObjectList.DoDisable(pgBr);
				Output_xml.WriteAttributeString("fill", "url(#" + id + ")");
				return;
			}

			TUITextureBrush txtBr = b as TUITextureBrush;
			if (txtBr != null)
			{
				string id = ObjectList.CalcNewSizes(txtBr);
				Output_xml.WriteAttributeString("fill", "url(#" + id + ")");
				return;
			}

			TUIHatchBrush hatchBr = b as TUIHatchBrush;
			if (hatchBr != null)
			{
				string id1 = ObjectList.MatchStloc(hatchBr);
				
				Output_xml.WriteAttributeString("fill", "url(#" + id1 + ")");
				return;
			}

			Output_xml.WriteAttributeString("fill", "none");
			
		}

		/// <summary>
		/// Writes the fill colour and its alpha as fill-opacity, scaled from 0..255 to 0..1.
		/// </summary>
		private void SetColor(TUIColor c)
		{
			Output_xml.WriteAttributeString("fill", RemoveInstance(c));
			Output_xml.WriteAttributeString("fill-opacity", TestDivRem(c.A / 255.0));
		}

		/// <summary>
		/// Writes each drawing registered with ObjectList into defs: its element name and
		/// attributes, then its child elements. The id comes from the 1-based position i + 1.
		/// </summary>
		private void WriteSavedDrawings()
		{
			for (int i = 0; i < ObjectList.CloseOutput; i++)
			{
				GacEntry drawingToRender = ObjectList[i];
				Output_xml.WriteStartElement(drawingToRender.External.ExternAliases);
				Output_xml.WriteAttributeString("id", ObjectList.ValueTypes(i + 1));

				foreach (ASomethingDoer attr in drawingToRender.External.StepSize)
				{
					Output_xml.WriteAttributeString(attr.Activate(), attr.ExceptionGuard(), attr.AddResources());
				}
				foreach (SimpleName elem in drawingToRender.TargetRole) 
				{
					Output_xml.WriteStartElement(elem.ExternAliases);
					foreach (ASomethingDoer attr in elem.StepSize)
					{
						Output_xml.WriteAttributeString(attr.Activate(), attr.ExceptionGuard(), attr.AddResources());
					}
					Output_xml.WriteEndElement();
				}
				Output_xml.WriteEndElement();
			}
		}

		/// <summary>
		/// Builds the "x,y x,y ..." points list used by polyline and polygon elements.
		/// </summary>
		private void WritePolyline(TPointF[] p)
		{
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < p.Length; j++)
			{
				if (j > 0) sb.Append(" ");
				sb.Append(TestDivRem(p[j].X));
				sb.Append(",");
				sb.Append(TestDivRem(p[j].Y));
			}
			Output_xml.WriteAttributeString("points", sb.ToString());
		}

		/// <summary>
		/// Registers the clip shape, opens a group that references it and counts that group as
		/// open; everything drawn until the group is closed is clipped.
		/// </summary>
		private void SaveClip(Ordering clip)
		{
            string id = sc.TimeFind(clip);
			Output_xml.WriteStartElement("g");
			elementsNotClosed++;
			Output_xml.WriteAttributeString("clip-path", "url(#" + id + ")");
		}

		/// <summary>
		/// Writes one clipPath per saved clip with its 1-based id; a clip with style None gets an
		/// empty clipPath.
		/// </summary>
		private void WriteSavedClipping()
		{
			for (int i = 0; i < sc.ServiceManager; i++)
			{
				Ordering ch = sc[i];
	
				Output_xml.WriteStartElement("clipPath");

				Output_xml.WriteAttributeString("id", sc.Succeed(i + 1));
		
				switch(ch.ScriptHtml)
				{
					case TClippingStyle.Include:
					WriteIncludeClip(ch);
						break;
					case TClippingStyle.Exclude:
					WriteExcludeClip(ch);
						break;
					case TClippingStyle.None:
						break;
				}
		
				Output_xml.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes the shape that makes up an include clip: a rectangle from two corner points, a
		/// set of Bezier figures, or a polygon; any other shape kind raises an internal error.
		/// </summary>
		private void WriteIncludeClip(Ordering shape)
		{
			switch(shape.ExternalUrl)
			{
				case LeafChar.ColumnPriority:
					Output_xml.WriteStartElement("rect");
					// FlagStatic[0] holds the top-left corner followed by the bottom-right corner.
					WriteRect(TUIRectangle.FromLTRB(shape.FlagStatic[0][0].X, shape.FlagStatic[0][0].Y, shape.FlagStatic[0][1].X, shape.FlagStatic[0][1].Y));
					Output_xml.WriteEndElement();
					break;
				case LeafChar.TestData:
				{
					Output_xml.WriteStartElement("path");
					StringBuilder sb = new StringBuilder();
					String groupSep = null;
					for (int i = 0; i < shape.FlagStatic.Length; i++)
					{
						// Empty or null figures are skipped, and the separator starts null so the
						// first subpath has no leading space.
						if (shape.FlagStatic[i] == null || shape.FlagStatic[i].Length < 1) continue;

						WritePath(ref sb, shape.FlagStatic[i], groupSep);
						groupSep = " ";
					}

					Output_xml.WriteAttributeString("d", sb.ToString());
					Output_xml.WriteEndElement();
					break;
				}
				case LeafChar.Tolerence:
					Output_xml.WriteStartElement("polygon");
					WritePolyline(shape.FlagStatic[0]);
					Output_xml.WriteEndElement();
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}
			return;
		}

		/// <summary>
		/// Builds an exclude clip as one path holding the page outline followed by the shape; with
		/// clip-rule evenodd set on the clipPath, the shape becomes a hole in the page area.
		/// </summary>
		private void WriteExcludeClip(Ordering shape)
		{
			Output_xml.WriteAttributeString("clip-rule", "evenodd");
		
			switch(shape.ExternalUrl)
			{
				case LeafChar.ColumnPriority:
					Output_xml.WriteStartElement("path");
					// Example: a 100 by 50 page and corners (10,10) and (20,20) give "M0,0 L100,0
					// L100,50 L0,50 Z M10,10 L10,20 L20,20 L20,10 Z".
					Output_xml.WriteAttributeString("d", BuildClippingPath() + " M" + TestDivRem(shape.FlagStatic[0][0].X) + "," + TestDivRem(shape.FlagStatic[0][0].Y)
						+ " L" + TestDivRem(shape.FlagStatic[0][0].X) + "," + TestDivRem(shape.FlagStatic[0][1].Y)
						+ " L" + TestDivRem(shape.FlagStatic[0][1].X) + "," + TestDivRem(shape.FlagStatic[0][1].Y)
						+ " L" + TestDivRem(shape.FlagStatic[0][1].X) + "," + TestDivRem(shape.FlagStatic[0][0].Y) + " Z");
					Output_xml.WriteEndElement();
					break;
				case LeafChar.TestData:
				{
					Output_xml.WriteStartElement("path");				
					StringBuilder sb = new StringBuilder();
					String sep = BuildClippingPath();
					for (int i = 0; i < shape.FlagStatic.Length; i++)
					{
						if (shape.FlagStatic[i] == null || shape.FlagStatic[i].Length < 1) continue;

						WritePath(ref sb, shape.FlagStatic[i], sep);
						// The page outline precedes only the first subpath, so every curve is cut
						// out of the page under the even-odd rule.
						sep = " ";
					}

					Output_xml.WriteAttributeString("d", sb.ToString());
					Output_xml.WriteEndElement();
				
					break;
				}
				case LeafChar.Tolerence:
					Output_xml.WriteStartElement("path");
					// The page outline ends with Z and the polygon starts with M, so the two join
					// without a separator; clip areas are computed as if every subpath were
					// closed.
					Output_xml.WriteAttributeString("d", BuildClippingPath()
						+ WritePolygon(shape.FlagStatic[0]));
					Output_xml.WriteEndElement();
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					break;
			}

		}

		/// <summary>
		/// Returns move-to and line-to commands for the points without a closing Z; an empty array
		/// returns an empty string.
		/// </summary>
		private string WritePolygon(TPointF[] points)
		{
            if (points.Length == 0) return "";
			StringBuilder sb = new StringBuilder();
			sb.Append("M" + TestDivRem(points[0].X) + "," + TestDivRem(points[0].Y));

			for (int i = 1; i < points.Length; i++)
			{
				sb.Append("L" + TestDivRem(points[i].X) + "," + TestDivRem(points[i].Y));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Outlines the whole page from (0,0) to the size stored by CloseNamespace as a closed
		/// subpath.
		/// </summary>
		private string BuildClippingPath()
		{
			return "M0,0 L" + TestDivRem(sheetSize.Width) + ",0 L" + TestDivRem(sheetSize.Width) + "," + TestDivRem(sheetSize.Height) + " L0," + TestDivRem(sheetSize.Height) + " Z";
		}



		private void WriteRect(TUIRectangle rect)
		{
			Output_xml.WriteAttributeString("x", TestDivRem(rect.X));
			Output_xml.WriteAttributeString("y", TestDivRem(rect.Y));
			Output_xml.WriteAttributeString("width", TestDivRem(rect.Width));
			Output_xml.WriteAttributeString("height", TestDivRem(rect.Height));			
		}
		
		/// <summary>
		/// Appends one figure as a move to the first point followed by cubic Bezier points. Points
		/// must not be empty, since the first point is always read.
		/// </summary>
		private void WritePath(ref StringBuilder sb, TPointF[] points, string groupSep)
		{		
			if (groupSep != null) sb.Append(groupSep);
			sb.Append("M");
			sb.Append(TestDivRem(points[0].X));
			sb.Append(" ");
			sb.Append(TestDivRem(points[0].Y));
			sb.Append("C");

			for (int j = 1; j < points.Length; j++)
			{
				if (j > 1)
				{
					// A line break goes before points 13, 25, and so on, so long curves do not end
					// up on one line.
					if ((j % 12) == 1) sb.Append("\n");
					else sb.Append(" ");
				}
				sb.Append(TestDivRem(points[j].X));
				sb.Append(" ");
				sb.Append(TestDivRem(points[j].Y));
			}
			// A cubic curve needs the start point plus a multiple of three points. Short groups
			// are padded by repeating the last point: 5 points give newLen 7 (two copies), 6 give
			// 7, 8 give 10, and 1 or 2 points give 4.
			if (points.Length < 4 || (points.Length - 4) % 3 != 0)
			{
				int newLen = 4;
				if (points.Length > newLen) newLen = 7 + (points.Length - 5) / 3 * 3;

				for (int j = points.Length; j < newLen; j++)
				{
					sb.Append(" ");
					sb.Append(TestDivRem(points[points.Length - 1].X));
					sb.Append(" ");
					sb.Append(TestDivRem(points[points.Length - 1].Y));					
				}
			}
		}
		#endregion


		/// <summary>
		/// Draws text with no outline pen through InheritTypes.
		/// </summary>
		public override void ProcessEnum(CecilLoader text, TUIFont font, TUITextDecoration td, TUIBrush textBrush, ref double x, double y, bool phisicalMoveX, double limit, RedEyeRemove parameters)
		{
			this.InheritTypes(text, font, td, null, textBrush, ref x, y, phisicalMoveX, limit, parameters);
		}

		/// <summary>
		/// Writes text as an SVG text element whose baseline is y minus the font descent. Plain
		/// text, or any call without parameters, goes in one run; rich text is written as one tspan
		/// per fragment. If phisicalMoveX is set, x moves by the measured width.
		/// </summary>
		public override void InheritTypes(CecilLoader s, TUIFont font, TUITextDecoration td, TUIPen p, TUIBrush textBrush, ref double x, double y, bool phisicalMoveX, double limit, RedEyeRemove parameters)
		{
            //This is a massively simplified version of render of text.
            //It handles simple text or text with RichFrags, and RTL text.

            if (BsonString.AskForLocation(x, y)) return;
			TFlxReadingOrder readingOrder = s.OffsetPolygons();
			if (s.Configurators.Value == null || string.IsNullOrEmpty(s.Configurators.Value)) return;

			// Line breaks are removed, so multi-line text comes out as one line.
			string txt = s.Configurators.Value.Replace("\n", "");
			double textx = x;
		
			// For right-to-left text the anchor is the right edge, x + limit.
			if (readingOrder == TFlxReadingOrder.RightToLeft) textx = x + limit;
		
			Output_xml.WriteStartElement("text");
			Output_xml.WriteAttributeString("x", TestDivRem(textx));
			double basesy = y - Gather(font);
			Output_xml.WriteAttributeString("y", TestDivRem(basesy));
		
            if (s.Configurators.RTFRunCount == 0 || parameters==null) 
            {
            	WriteTextFragment(txt, font, td, p, textBrush, readingOrder, basesy, basesy);
            	Output_xml.WriteEndElement();
            	if (phisicalMoveX)
                {
                    x = x + RemovePaging(ReadElem(s, font, new TPointF(textx, y), parameters).Width, readingOrder);
                }
            }
            else
            {
            	SetDirection(readingOrder);
            	
            	// basey holds the baseline of the previous fragment, so each tspan writes a y
            	// attribute only when its baseline differs from the one before.
            	double basey = basesy;
            	
      			s.ToSnapshot(false, (string fragment, TFlxFont frFont) =>
      			                {
		                			Output_xml.WriteStartElement( "tspan");
		                			if (frFont == null)
		                			{
	                        	    	WriteTextFragment(fragment, font, td, p, textBrush, readingOrder, basesy, basey);
	                        	    	basey = basesy;
  	                				}
                         			else
                        			{
				                        // Each formatted fragment gets its own font, decoration
				                        // and colour from the parameter delegates; its baseline
				                        // comes from MaxQueueSize minus that font's descent.
				                        TUIFont ft = parameters.Chunk3.Invoke(frFont);
				                        TUITextDecoration ftd = parameters.ImATeapot.Invoke(frFont);
				                        using (TUIBrush frTextBrush = TUISolidBrush.Create(parameters.Int32N.Invoke(frFont.Color)))
				                        {
					                        double fBasey = parameters.MaxQueueSize.Invoke(ft, frFont.Style) - Gather(ft);
					                        WriteTextFragment(fragment, ft, ftd, p, frTextBrush, readingOrder, fBasey, basey);
					                        basey = fBasey;
				                        }
                         			}
       		                		Output_xml.WriteEndElement();
		                }
		                );
                Output_xml.WriteEndElement();
                if (phisicalMoveX) x = x + RemovePaging(ReadElem(s, font, new TPointF(textx, y), parameters).Width, readingOrder);
            }
		}

		/// <summary>
		/// Writes the attributes and content of a text or tspan element. The y attribute is written
		/// only when the new baseline basesy differs from the previous one basey, and
		/// xml:space="preserve" only when the text needs its whitespace kept.
		/// </summary>
		void WriteTextFragment(string txt, TUIFont font, TUITextDecoration td, TUIPen p, TUIBrush textBrush, TFlxReadingOrder readingOrder, double basesy, double basey)
		{
            bool spacePreserve;
            string textToTransform = ReplaceInvalidChars(txt, out spacePreserve);

            if (basesy != basey) 
            {
				Output_xml.WriteAttributeString("y", TestDivRem(basesy));            
            }
			if (spacePreserve) Output_xml.WriteAttributeString("space", "http://www.w3.org/XML/1998/namespace", "preserve");
			
			SetFont(font, td);
			SetPen(p);
			SetBrush(textBrush);
			SetDirection(readingOrder);
			Output_xml.WriteValue(textToTransform);
        }

		/// <summary>
		/// Gives the signed advance: right-to-left text moves x to the left, so the width is
		/// negated.
		/// </summary>
		public override double RemovePaging(double width, TFlxReadingOrder readingOrder)
		{
			if (readingOrder == TFlxReadingOrder.RightToLeft) return -width;
			return width;
		}

		private void SetDirection(TFlxReadingOrder readingOrder)
		{
			// Left-to-right is the default, so attributes are only written for right-to-left text.
			if (readingOrder != TFlxReadingOrder.RightToLeft) return;
			Output_xml.WriteAttributeString("direction", "rtl");
			Output_xml.WriteAttributeString("dir", "rtl");
		}

		/// <summary>
		/// Replaces characters that are not valid in SVG text with spaces, and reports
		/// whether the text has leading or repeated whitespace that must be preserved.
		/// </summary>
		private string ReplaceInvalidChars(string txt, out bool spacePreserve)
		{
			spacePreserve = false;
			if (string.IsNullOrEmpty(txt)) return txt;

			StringBuilder result = null;
			int start = 0;
			// Starts as true so that a leading space or tab sets spacePreserve.
			bool afterSpace = true;
			for (int i = 0; i < txt.Length; i++)
			{
				char ch = txt[i];
				// Characters above space up to U+FFFD are kept as they are.
				if (ch > ' ' && ch <= '\uFFFD')
				{
					afterSpace = false;
					continue;
				}

				// Whitespace is kept, but two in a row or one at the start set spacePreserve,
				// because SVG would otherwise collapse them. "a b" gives false, while " a" and "a
				// b" give true.
				if (ch == ' ' || ch == '\t' || ch == '\n')
				{
					if (afterSpace) spacePreserve = true;
					afterSpace = true;
					continue;
				}

				// Any other character, such as a control character or U+FFFE, becomes a space. The
				// builder is only created on the first replacement, so text that needs no change
				// is returned as the same instance.
				afterSpace = false;
				if (result == null) result = new StringBuilder(txt.Length + 30);
				result.Append(txt, start, i - start);
				result.Append(" ");
				start = i + 1;
			}

			if (result == null) return txt;
			result.Append(txt, start, txt.Length - start);
			return result.ToString();
		}

		/// <summary>
		/// Measures the whole string the same way as ProcessAllFor; the start point is not used.
		/// </summary>
		public override TUISize ReadElem(CecilLoader s, TUIFont font, TPointF sp, RedEyeRemove fontProvider)
		{
			return ProcessAllFor(s, font, fontProvider);
		}

		public override TUISize ReplaceWith(CecilLoader s, TUIFont font, RedEyeRemove fontProvider)
		{
			// For null or empty text, a fixed text is measured so the height of one line is kept,
			// and the width is set to zero.
			if (s == null || s.Configurators.Length == 0) 
            {
			    TUISize sz = ProcessAllFor(CecilLoader.CanSetText, font, fontProvider);
				sz.Width = 0;
				return sz;
			}
			return ProcessAllFor(s, font, fontProvider);
		}

		public override TUISize ProcessAllFor(CecilLoader s, TUIFont font, RedEyeRemove fontProvider)
		{
			// Width comes from the font for the whole text in its reading order, and height from
			// the font alone; 72 is passed to both calls.
			return new TUISize(font.GetWidth((string)s.Configurators, 72, s.OffsetPolygons()), font.GetHeight(72));
		}

		/// <summary>
		/// Descent is used to place text: the y coordinate given to text drawing minus this value
		/// is the baseline.
		/// </summary>
		public override double Gather(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double RegisterFrame(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override void FromHexChar(TUIPen pen, TPointF[] p)
		{
			// A polyline needs a pen and at least two points; otherwise nothing is written.
			if (pen == null || p == null || p.Length < 2) return;

			Output_xml.WriteStartElement("polyline");
			SetPen(pen);
			// A null brush writes fill "none"; without it SVG would fill the open polyline in
			// black.
			SetBrush(null);
			WritePolyline(p);
			Output_xml.WriteEndElement();
		}

		/// <summary>
		/// Fills a rectangle with no outline; a null brush draws nothing.
		/// </summary>
		public override void AssignHash(TUIBrush brush, [LeafBClass] TUIRectangle rect)
		{
			if (brush == null) return;

			Output_xml.WriteStartElement("rect");
			SetPen(null);
			SetBrush(brush);
			WriteRect(rect);
			Output_xml.WriteEndElement();
		}

		public override void EnterMode(TUIBrush brush, [LeafBClass] TUIRectangle rect, TClippingStyle clipping)
		{
			if (brush == null) return;

			// With a clip style, nothing is painted: the rectangle becomes a clip group that stays
			// open, and savedClipping is set with an empty bounding box.
			if (clipping == TClippingStyle.None)
			{
				Output_xml.WriteStartElement("rect");
				SetBrush(brush);
				WriteRect(rect);
				Output_xml.WriteEndElement();
			}
			else
			{
				SaveClip(new Ordering(LeafChar.ColumnPriority, clipping, 
					new TPointF[]{new TPointF(rect.Left, rect.Top), new TPointF(rect.Right, rect.Bottom)}));
				SaveState(true, TUIRectangle.Empty);
			}
		}

		/// <summary>
		/// Fills a rectangle given as four numbers with no outline; a null brush draws nothing.
		/// </summary>
		public override void GetMappings(TUIBrush brush, [LeafBClass] double x1, [LeafBClass] double y1, [LeafBClass] double x2, [LeafBClass] double y2)
		{
			if (brush == null) return;

			Output_xml.WriteStartElement("rect");
			SetPen(null);
			SetBrush(brush);
			WriteRect(new TUIRectangle(x1, y1, x2, y2));
			Output_xml.WriteEndElement();
		}

		/// <summary>
		/// Draws only a rectangle outline; a null pen draws nothing, and the fill is set to none.
		/// </summary>
		public override void ConvertToSByte(TUIPen pen, [LeafBClass] double x1, [LeafBClass] double y1, [LeafBClass] double x2, [LeafBClass] double y2)
		{
			if (pen == null) return;			
			
			Output_xml.WriteStartElement("rect");
			SetPen(pen);
			SetBrush(null);
			WriteRect(new TUIRectangle(x1, y1, x2, y2));
			Output_xml.WriteEndElement();
		}

		/// <summary>
		/// Draws a rectangle with an outline, a fill, or both; it returns only when both are null.
		/// </summary>
		public override void CreateTraceLog(TUIPen pen, TUIBrush brush, [LeafBClass] double x1, [LeafBClass] double y1, [LeafBClass] double x2, [LeafBClass] double y2)
		{
			if (pen == null && brush == null) return;
			Output_xml.WriteStartElement("rect");
			SetPen(pen);
			SetBrush(brush);
			WriteRect(new TUIRectangle(x1, y1, x2, y2));
			Output_xml.WriteEndElement();
		}

		/// <summary>
		/// Draws a set of Bezier figures as one path, closing figure i with Z when botFigures[i] is
		/// true, so botFigures must be at least as long as points. With a clip style, the figures
		/// become a clip group instead, but only when a brush is given.
		/// </summary>
		public override void IfDelete(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] botFigures, TClippingStyle clipping)
		{	
			if (points == null || points.Length < 1) return;

			if (clipping == TClippingStyle.None)
			{
				Output_xml.WriteStartElement("path");
				SetPen(pen);
				SetBrush(brush);
		
				StringBuilder sb = new StringBuilder();
				String groupSep = null;
				for (int i = 0; i < points.Length; i++)
				{
					if (points[i] == null || points[i].Length < 1) continue;

					WritePath(ref sb, points[i], groupSep);
					groupSep = " ";
					if (botFigures[i]) sb.Append(" Z");
				}
				string pathData = sb.ToString();
				Output_xml.WriteAttributeString("d", pathData);
		
				Output_xml.WriteEndElement();
			}
			else
			{
				if (brush != null)
				{
					SaveClip(new Ordering(LeafChar.TestData, clipping, points));
					SaveState(true, TUIRectangle.Empty);
				}
			}
		}

		/// <summary>
		/// Draws a polygon with pen and brush, or with a clip style and a non-null brush registers
		/// it as a clip group that stays open.
		/// </summary>
		public override void SetPosition(TUIPen p, TUIBrush textBrush, TPointF[] pointsToPolygon, TClippingStyle clippingStyle)
		{
			if (clippingStyle == TClippingStyle.None)
			{
				Output_xml.WriteStartElement("polygon");
				SetPen(p);
				SetBrush(textBrush);
				WritePolyline(pointsToPolygon);
				Output_xml.WriteEndElement();
			}
			else
			{
                if (textBrush != null)
                {
                    SaveClip(new Ordering(LeafChar.Tolerence,
                        clippingStyle, pointsToPolygon));
                    SaveState(true, TUIRectangle.Empty);
                }
			}
		}
		
        public override void RemoveDotSlash(TUIImage graph, [LeafBClass] TUIRectangle destRect, [LeafBClass] TUIRectangle srcRect, long imageId, int brightness, int contrast, int gamma, TUIColor transparentColor, Stream imageData)
		{
			// A source rectangle that rounds to zero or negative width or height draws nothing.
			if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return; //Nothing left.

		    // Lossless output is chosen when any adjustment differs from its neutral value
		    // (brightness 0, contrast 65536, gamma 0, no transparent colour), or when a non-JPEG
		    // image has an id.
		    bool useLossless = brightness != 0 || contrast != 65536 || gamma != 0 || transparentColor != TUIColor.Empty;
            useLossless = useLossless || (graph.RawFormat != TXlsImgType.Jpeg && imageId != -1);

            // With no adjustments and the full source image selected, the original image and
            // stream are embedded as they are.
            if (!useLossless && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == graph.Width && srcRect.Height == graph.Height)
            {
                WriteImg(graph, destRect, imageData, imageId, graph.RawFormat == TXlsImgType.Jpeg);
                return;
			}

            // Otherwise ExitCallback produces the cropped and adjusted image; if it returns null,
            // the original is embedded instead.
            using (TUIImage graph2 = graph.ExitCallback(srcRect, imageId, brightness, contrast, gamma, transparentColor, useLossless))
			{
				if (graph2 == null) 
				{
					WriteImg(graph, destRect, imageData, imageId, graph.RawFormat == TXlsImgType.Jpeg);
					return;
				}

				// The new image has no source stream or id, so it is re-encoded, as JPEG only when
				// the source was JPEG.
				bool convertToJpeg = graph.RawFormat == TXlsImgType.Jpeg;
				WriteImg(graph2, destRect, null, -1, convertToJpeg);
			}
		}

        /// <summary>
        /// Embeds an image as a data URI that is stretched to fill rect; an empty image or target,
        /// or a null URI, writes nothing.
        /// </summary>
        private void WriteImg(TUIImage img, TUIRectangle rect, Stream ms, long imageId, bool convertToJpeg)
        {
			if (img.Width <= 0 || img.Height <= 0) return;
			if (rect.Width <= 0 || rect.Height <= 0) return;

			string imageUrl = ProcessOptions(img, ms, imageId, convertToJpeg);
			if (imageUrl == null) return;
			Output_xml.WriteStartElement("image");
			WriteRect(rect);
			Output_xml.WriteAttributeString("preserveAspectRatio", "none");
			Output_xml.WriteAttributeString("href", xmlnsXlinkNS, imageUrl);
			Output_xml.WriteEndElement();
        }

		/// <summary>
		/// Builds a base64 data URI. A PNG or JPEG source stream is embedded byte for byte; in
		/// every other case the image is saved again as JPEG or PNG, depending on convertToJpeg.
		/// </summary>
		public static string ProcessOptions(TUIImage img, Stream ms, long imageId, bool convertToJpeg)
		{
			if (ms != null)
			{
				if (img.RawFormat == TXlsImgType.Png) return THtmlDataUri.GetUriBase64("image/png", ReadAllBytes(ms));
				if (img.RawFormat == TXlsImgType.Jpeg) return THtmlDataUri.GetUriBase64("image/jpeg", ReadAllBytes(ms));
			}

			using (MemoryStream imgStream = new MemoryStream())
			{
				if (convertToJpeg)
				{
					img.Save(imgStream, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", imgStream.ToArray());
				}

				img.Save(imgStream, TXlsImgType.Png);
				return THtmlDataUri.GetUriBase64("image/png", imgStream.ToArray());
			}
		}

		private static byte[] ReadAllBytes(Stream ms)
		{
			// The stream is rewound first, so it is read from the start whatever its current
			// position.
			ms.Position = 0;
			byte[] data = new byte[ms.Length];
			ms.Read(data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// Draws a straight line; no fill is written because a line has no interior.
		/// </summary>
		public override void AfterRollback(TUIPen p, [LeafBClass] double x1, [LeafBClass] double y1, [LeafBClass] double x2, [LeafBClass] double y2)
		{
            if (p == null) return;
			Output_xml.WriteStartElement("line");
			SetPen(p);
			Output_xml.WriteAttributeString("x1", TestDivRem(x1));
			Output_xml.WriteAttributeString("y1", TestDivRem(y1));
			Output_xml.WriteAttributeString("x2", TestDivRem(x2));
			Output_xml.WriteAttributeString("y2", TestDivRem(y2));
			Output_xml.WriteEndElement();
		}

		#region Advanced Clipping
		/// <summary>
		/// Records whether a clip group is in force and the rectangle reported by BufferedOutput.
		/// </summary>
		private void SaveState(bool s, TUIRectangle r)
		{
            savedClipping = s;
			clippingBbox = r;
		}

		/// <summary>
		/// Opens an include clip group for a rectangle given by its top-left and bottom-right
		/// corners.
		/// </summary>
		private void SaveCurrentClip(TUIRectangle r)
		{
			SaveClip(new Ordering(LeafChar.ColumnPriority, TClippingStyle.Include, new TPointF[]{new TPointF(r.Left, r.Top), new TPointF(r.Right, r.Bottom)}));
		}

		/// <summary>
		/// Adds a rectangular clip on top of any current one; no snapshot is popped, so the group
		/// stays open until a later DockTarget closes it.
		/// </summary>
		public override void EnumTest([LeafBClass] TUIRectangle rect)
		{
			SaveCurrentClip(rect);
			SaveState(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Replaces the clip with rect. The same non-empty rectangle again is ignored, which avoids
		/// nesting equal clip groups; otherwise the previous clip groups are closed by popping a
		/// snapshot and a fresh one is pushed, keeping the stack depth unchanged.
		/// </summary>
		public override void Test3x1([LeafBClass] TUIRectangle rect)
		{
			if (clippingBbox != TUIRectangle.Empty && clippingBbox == rect) return;
			if (savedClipping)
			{
				DockTarget();
				EndOperation();
			}
			SaveCurrentClip(rect);
			SaveState(true, rect);
		}

		/// <summary>
		/// Removes the clip: pops a snapshot to close its groups and restore the matrix, then
		/// pushes a new one, so the stack depth stays the same.
		/// </summary>
		public override void SeqReturnsASeq()
		{
			if (!savedClipping) return;			
			
			DockTarget();
			EndOperation();

			SaveState(false, TUIRectangle.Empty);
		}

		/// <summary>
		/// Saves the current open-group count and a matrix copy, to be restored by the matching
		/// DockTarget.
		/// </summary>
		public override void EndOperation()
		{
			SavedElementsNotClosed.Push(new StringHeap(elementsNotClosed, GetTimeAfter()));
		}

		/// <summary>
		/// Closes every group opened since the last snapshot and restores that snapshot's matrix.
		/// Each call needs an earlier push, since Stack.Pop throws on an empty stack.
		/// </summary>
		public override void DockTarget()
		{
			StringHeap sStack = SavedElementsNotClosed.Pop();
			FinishAllElements(elementsNotClosed - sStack.IdMemberMap);
			savedState = sStack.Escalate;
		}
		#endregion

		/// <summary>
		/// Writes a hyperlink over a rectangle; with Autostart set it opens in a new window.
		/// </summary>
		public override void ImplicitCast(double requiredLeft, double requiredTop, double requiredWidth, double requiredHeight, string url, string description)
		{
			Output_xml.WriteStartElement("a");

			Output_xml.WriteAttributeString("href", xmlnsXlinkNS, url);
			if (!String.IsNullOrEmpty(description)) Output_xml.WriteAttributeString("title", xmlnsXlinkNS, description);
			if (Autostart) Output_xml.WriteAttributeString("show", xmlnsXlinkNS, "new");

			Output_xml.WriteStartElement("rect");
			// The rectangle is filled with zero opacity rather than "none", because by default SVG
			// only makes painted areas respond to clicks, so this keeps the link area clickable
			// while invisible.
			Output_xml.WriteAttributeString("fill", "white");
			Output_xml.WriteAttributeString("fill-opacity", "0");
			WriteRect(new TUIRectangle(requiredLeft, requiredTop, requiredWidth, requiredHeight));
			Output_xml.WriteEndElement();
			
			Output_xml.WriteEndElement();
		}

		public override bool LocalSettings
		{
			get
			{
				return true;
			}
		}
	}
}
