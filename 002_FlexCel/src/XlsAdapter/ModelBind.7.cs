/*
 * Writes one drawing object as a VML shape element: WriteShape emits the shape's id, fill, stroke,
 * picture, shadow, path, lock and textbox settings, then calls WriteClientData for the
 * control-specific x:ClientData block. Every element opened with TestQueryNin or OpenScope is
 * closed by a matching Diagnostics call, and nested writers run before their parent is closed.
 * WriteLock, WriteTextDiv and WriteClientData each swap IsConverting.Example for the duration of
 * their output and restore it in a finally block. The remaining helpers map fill, line, color and
 * selection settings to VML attribute strings.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal partial class ModelBind
	{
		#region Private Methods
		/// <summary>
		/// Writes the full shape element for one object. A null shape is allowed: no id, fill,
		/// stroke details, picture or shadow are written, and the shape stays visible. textData and
		/// controlData may also be null, which skips the text div and the client data.
		/// </summary>
		private void WriteShape(int row, int col, FlexCel.Core.TObjectType objType, NewImageDialog sheet, TailWriter shape, FlexCel.Core.TClientAnchor anchor, SchemaScope controlData, MainPage textData, FlexCel.Core.TShapeOptionList options, bool useFill)
		{
			// A null shape gives -1, so the image handling here and at the later picture step runs
			// only for a positive id, which implies shape is non-null.
			int blipId = shape == null ? -1 : shape.IgnoreOutput(FlexCel.Core.TShapeOption.pib);
			string blipName = null;
			if (blipId > 0)
			{
				blipName = ArrayChunk.ReadYaml(shape.MinusKey2(FlexCel.Core.TShapeOption.pib));
				DateRange.TestWriteTo(IsConverting, blipName, blipId, null, false);
			}

			IsConverting.TestQueryNin("shape", false);
			// Tracks whether o:spid is written later. It is cleared when the id had to be built
			// from the number, and when there is no shape at all.
			bool writeSpid = true;
			if (shape != null)
			{
				// A non-empty CurrentPC is used as the id and o:spid is still emitted. Otherwise a
				// positive number builds the id with the same prefix GetShapeId uses, and spid is
				// then skipped.
				if (!string.IsNullOrEmpty(shape.CurrentPC))
					IsConverting.CopyTo("id", shape.CurrentPC);
				else if (shape.MyClassCleanup() > 0)
				{
					IsConverting.CopyTo("id", "\0s" + shape.MyClassCleanup().ToString(System.Globalization.CultureInfo.InvariantCulture));
					writeSpid = false;
				}
			}
			else writeSpid = false;

			// Alt text is written only when the description option is present. Passing null as the
			// default makes its absence detectable.
			string altText = options.AsUnicodeString(FlexCel.Core.TShapeOption.wzDescription, null);
			if (altText != null) IsConverting.CopyTo("alt", altText);

            FlexCel.Core.TShapeFill fill = null;
			FlexCel.Core.TShapeLine line = null;

			if (shape != null)
			{
				// The useFill request is honoured only when AlsoInPath is false.
				fill = shape.ReadEndArray(Structure, useFill && !shape.AlsoInPath, true);
				if (fill != null)
				{
					// A fill object that exists but has no fill still writes filled="f". A fill
					// color is written only for solid fills, because GetFillColor returns null for
					// other fill types.
					if (!fill.HasFill) IsConverting.CopyTo("filled", "f");
					string fillColor = GetFillColor(fill.FillStyle);
					if (fillColor != null) IsConverting.CopyTo("fillcolor", fillColor);
				}
				line = shape.RotateLeft(Structure, true, !shape.AlsoInPath, false, 0, false);
				if (line != null)
				{
					FlexCel.Core.TFillStyle lineFill = line.GetLineFill(Structure);
                    // The stroke is switched off either when there is no line or when the line's
                    // fill is an explicit no-fill.
                    if (!line.HasLine || lineFill is FlexCel.Core.TNoFill) IsConverting.CopyTo("stroked", "f");
                    if (lineFill != null && !(lineFill is FlexCel.Core.TNoFill))
					{
						string strokeColor = GetFillColor(lineFill);
						if (strokeColor != null) IsConverting.CopyTo("strokecolor", strokeColor);
					}
					if (line.LineStyle != null)
					{
						int? strokeWidth = line.LineStyle.Width;
						// The width is divided by 12700 and formatted with at most two decimals,
						// so 25400 gives "2pt" and 19050 gives "1.5pt".
						if (strokeWidth != null) IsConverting.CopyTo("strokeweight", (strokeWidth.Value / 12700.0).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "pt");
					}
				}
			}
			string shapeStyle = "position:absolute";
			// The shape is hidden only when a shape exists and WholeSalePrice is false.
			if (shape != null && !shape.WholeSalePrice)
			{
				shapeStyle += ";visibility:hidden";
			}
			IsConverting.CopyTo("style", shapeStyle);



			IsConverting.CopyTo("coordsize", "21600,21600");
			IsConverting.CopyTo("path", "m,l,21600r21600,l21600,xe");

			// Comments use shape type 202 and every other object uses 201.
			if (objType == FlexCel.Core.TObjectType.Comment) IsConverting.WithParentKey("o", "spt", null, "202");
			else IsConverting.WithParentKey("o", "spt", null, "201");

            // The third argument picks which setting of the fit-text option is read, here 3, with
            // false as the default.
            if (options.AsBool(FlexCel.Core.TShapeOption.fFitTextToShape, false, 3)) IsConverting.WithParentKey("o", "insetmode", null, "auto");

            // writeSpid can only be true when shape is non-null, so this dereference is reached
            // only with a shape. Note the test is >= 0, unlike the > 0 test used for the id
            // fallback.
            if (writeSpid && shape.MyClassCleanup() >= 0) IsConverting.WithParentKey("o", "spid", null, "\0s" + shape.MyClassCleanup().ToString(System.Globalization.CultureInfo.InvariantCulture));
			if (fill != null && fill.FillStyle != null && fill.HasFill)
			{
				double opacity = GetOpacity(fill.FillStyle);
				// A fill sub-element is written for a partly transparent solid fill, or for any
				// non-solid fill. For non-solid fills GetOpacity returns 1, so the type check
				// alone decides. Example: alpha 128 gives about 0.502, which is below 1, so the
				// element is written.
				if ((opacity < 1 && opacity >= 0) || fill.FillStyle.FillStyleType != FlexCel.Core.TFillStyleType.Solid)
				{
					IsConverting.OpenScope("fill");
					IsConverting.DoCommute("opacity", opacity);
					WriteFillDetails(shape, fill.FillStyle);
					IsConverting.Diagnostics();
				}
			}
			// The stroke element is always written, even without a line, because joinstyle always
			// has a value and falls back to miter.
			IsConverting.OpenScope("stroke");
			IsConverting.CopyTo("joinstyle", GetJoinStyle(line));
			if (line != null && line.HasLine && line.LineStyle != null)
			{
				FlexCel.Core.TLineDashing? dashing = line.LineStyle.Dashing;
				// Solid dashing, flat caps and single compound lines are the defaults, so nothing
				// is written for them. An unmapped value that yields an empty string is also
				// skipped.
				if (dashing != null && dashing.Value != FlexCel.Core.TLineDashing.Solid)
				{
					string dashStyle = GetDashStyle(dashing.Value);
					if (!string.IsNullOrEmpty(dashStyle)) IsConverting.CopyTo("dashstyle", dashStyle);
				}
				FlexCel.Core.TLineCap? lineCap = line.LineStyle.LineCap;
				if (lineCap != null && lineCap.Value != FlexCel.Core.TLineCap.Flat)
				{
					string endCap = GetEndCap(lineCap.Value);
					if (!string.IsNullOrEmpty(endCap)) IsConverting.CopyTo("endcap", endCap);
				}
				var compoundType = line.LineStyle.CompoundLineType;
				if (compoundType != null && compoundType.Value != FlexCel.Core.TCompoundLineType.Single)
				{
					string lineStyle = GetCompoundLineStyle(compoundType.Value);
					if (!string.IsNullOrEmpty(lineStyle)) IsConverting.CopyTo("linestyle", lineStyle);
				}
			}
			IsConverting.Diagnostics();


			if (blipId > 0)
			{
				ma262b9a540ea407f817a652c8d5a7a45(shape, blipId, blipName);
			}



			// A shadow is written only for comments whose shape reports HandleWShown, with its
			// color taken from Separator2.
			if (objType == FlexCel.Core.TObjectType.Comment && shape != null && shape.HandleWShown())
			{
				IsConverting.OpenScope("shadow");
				IsConverting.CopyTo("on", "t");
				IsConverting.CopyTo("color", GetVmlColor(shape.Separator2(Structure)));
				IsConverting.CopyTo("obscured", "t");
				IsConverting.Diagnostics();
			}

			IsConverting.OpenScope("path");
			// Comments get gradientshapeok and connecttype none. Other objects read three flags
			// from the same fFillOK option at settings 5, 3 and 0. strokeok and fillok default to
			// DownloadPath when a shape exists, and to false otherwise.
			if (objType == FlexCel.Core.TObjectType.Comment)
			{
				IsConverting.CopyTo("gradientshapeok", "t");
				IsConverting.WithParentKey("o", "connecttype", null, "none");
			}
			else
			{
				IsConverting.CopyTo("shadowok", BoolToVml(options.AsBool(FlexCel.Core.TShapeOption.fFillOK, false, 5)));
				bool defaultOk = shape != null && shape.DownloadPath;
				IsConverting.CopyTo("strokeok", BoolToVml(options.AsBool(FlexCel.Core.TShapeOption.fFillOK, defaultOk, 3)));
				IsConverting.CopyTo("fillok", BoolToVml(options.AsBool(FlexCel.Core.TShapeOption.fFillOK, defaultOk, 0)));

				IsConverting.WithParentKey("o", "extrusionok", null, "f");
				IsConverting.WithParentKey("o", "connecttype", null, "rect");
			}
			IsConverting.Diagnostics();

			long lockFlags = options.AsLong(FlexCel.Core.TShapeOption.fLockAgainstGrouping, 0);
			// Both bits, 128 and 0x00800000, must be set before the lock element is written.
			if ((lockFlags & 128) != 0 && (lockFlags & 0x00800000) != 0)
			{
				WriteLock();
			}

			IsConverting.OpenScope("textbox");
			string textboxStyle = "mso-direction-alt:auto";

			long fitFlags = options.AsLong(FlexCel.Core.TShapeOption.fFitTextToShape, 0);
			// mso-fit-shape-to-text is added only when both bits 2 and 0x00020000 of the option
			// are set.
			if ((fitFlags & 2) != 0 && (fitFlags & 0x00020000) != 0) textboxStyle += ";mso-fit-shape-to-text:t";

			if (textData != null)	
			{
				// Normal rotation and unknown values leave the style unchanged. The three rotated
				// modes append a vertical layout flow, with two of them also naming a direction.
				switch (textData.Scores)
				{
					case FlexCel.Core.TTextRotation.Normal:
						break;
					case FlexCel.Core.TTextRotation.Rotated90Degrees:
						textboxStyle += ";layout-flow:vertical;mso-layout-flow-alt:bottom-to-top";
						break;
					case FlexCel.Core.TTextRotation.RotatedMinus90Degrees:
						textboxStyle += ";layout-flow:vertical";
						break;
					case FlexCel.Core.TTextRotation.Vertical:
						textboxStyle += ";layout-flow:vertical;mso-layout-flow-alt:top-to-bottom";
						break;
					default:
						break;
				}
			}

			IsConverting.CopyTo("style", textboxStyle);
			// The inset attribute must go on the textbox element, which is still open at this
			// point.
			WriteTextInset(shape);
			// The rich-text div is written only when the text editor is a SqlColumn, and
			// WriteTextDiv itself omits the text for comments.
			if (textData != null && textData.Editor is SqlColumn)
			{
                SqlColumn textShape = (SqlColumn)textData.Editor;
                WriteTextDiv(textShape.AreNotEqual(Structure), objType);
			}
			IsConverting.Diagnostics();
            // Client data is written after the textbox closes but before the shape closes, so it
            // ends up as a child of the shape.
            WriteClientData(row, col, objType, anchor, controlData,textData, sheet);

			IsConverting.Diagnostics();
		}

        /// <summary>
        /// Writes the textbox inset only for button shapes. The four values appear in the order
        /// left, top, right, bottom; with all defaults the result is "91440,45720,91440,45720".
        /// </summary>
        private void WriteTextInset(TailWriter shape)
		{
			if (shape == null) return;
			if (shape.PrintMagnitude() == null) return;
			// IsButton dereferences PrintMagnitude without a check, so the null test above must
			// come first.
			if (!IsButton(shape)) return;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int value = shape.ParseMetadata(FlexCel.Core.TShapeOption.dxTextLeft, 91440);
			sb.Append(value);
			sb.Append(',');
			value = shape.ParseMetadata(FlexCel.Core.TShapeOption.dyTextTop, 45720);
			sb.Append(value);
			sb.Append(',');
			value = shape.ParseMetadata(FlexCel.Core.TShapeOption.dxTextRight, 91440);
			sb.Append(value);
			sb.Append(',');
			value = shape.ParseMetadata(FlexCel.Core.TShapeOption.dyTextBottom, 45720);
			sb.Append(value);

			IsConverting.CopyTo("inset", sb.ToString());
		}

		private static bool IsButton(TailWriter shape)
		{
			return shape.PrintMagnitude().SingleEntry == FlexCel.Core.TObjectType.Button;
		}

		/// <summary>
		/// Adds gradient or picture details inside the open fill element. Any other fill type
		/// writes nothing more.
		/// </summary>
		private void WriteFillDetails(TailWriter shape, FlexCel.Core.TFillStyle fillStyle)
		{
			switch (fillStyle.FillStyleType)
			{
				case FlexCel.Core.TFillStyleType.Gradient:
					FlexCel.Core.TGradientFill fill = fillStyle as FlexCel.Core.TGradientFill;
					if (fill != null)
					{
						IsConverting.CopyTo("rotate", BoolToVml(fill.RotateWithShape));
						WriteGradientColors(fill.GradientStops);

						FlexCel.Core.TDrawingLinearGradient lg = fill.GradientDef as FlexCel.Core.TDrawingLinearGradient;
                        // The angle is written only for a linear gradient with a non-zero angle.
                        // Any gradient definition that is not linear is emitted as gradientRadial.
                        if (lg != null && lg.Angle != 0) IsConverting.DoCommute("angle", lg.Angle);

						if (lg != null) IsConverting.CopyTo("type", "gradient");
						else IsConverting.CopyTo("type", "gradientRadial");
					}
					break;
				case FlexCel.Core.TFillStyleType.Blip:
					FlexCel.Core.TBlipFill blipFill = fillStyle as FlexCel.Core.TBlipFill;
					if (blipFill != null)
					{
						int blipId = shape.IgnoreOutput(FlexCel.Core.TShapeOption.fillBlip);
						// Picture fills are written only when the fillBlip option holds a positive
						// id. A stretch fill mode becomes "frame" and any other mode becomes
						// "tile".
						if (blipId > 0)
						{
							string blipName = ArrayChunk.ReadYaml(shape.MinusKey2(FlexCel.Core.TShapeOption.fillBlip));
							DateRange.TestWriteTo(IsConverting, blipName, blipId, null, false);
							x27c1a77475ba4dd4895b2a3f751332bb(shape, blipId, blipName);
							IsConverting.CopyTo("rotate", BoolToVml(blipFill.RotateWithShape));
							if (blipFill.FillMode is FlexCel.Core.TBlipFillStretch) IsConverting.CopyTo("type", "frame");
							else IsConverting.CopyTo("type", "tile");
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Requires at least one stop. color and color2 come from the first and last stops, so a
		/// single stop sets both to the same color. The full list is added only with three or more
		/// stops.
		/// </summary>
		private void WriteGradientColors(FlexCel.Core.TDrawingGradientStop[] stops)
		{
			IsConverting.CopyTo("color", GetVmlColor(stops[0].Color));
			IsConverting.CopyTo("color2", GetVmlColor(stops[stops.Length - 1].Color));
			if (stops.Length > 2)
				IsConverting.CopyTo("colors", GetGradientColors(stops));
		}

		/// <summary>
		/// Joins "position color" pairs with semicolons, formatting each position with invariant
		/// culture. Stops at 0, 0.5 and 1 give "0 c1;0.5 c2;1 c3".
		/// </summary>
		private string GetGradientColors(FlexCel.Core.TDrawingGradientStop[] stops)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			foreach (FlexCel.Core.TDrawingGradientStop stop in stops)
			{
				if (result.Length > 0) result.Append(';');
				result.Append(Convert.ToString(stop.Position, System.Globalization.CultureInfo.InvariantCulture));
				result.Append(' ');
				result.Append(GetVmlColor(stop.Color));
			}

			return result.ToString();
		}

		/// <summary>
		/// Falls back to miter when there is no line, no line style or no join value. GetLineJoin
		/// also maps unknown joins to miter.
		/// </summary>
		private string GetJoinStyle(FlexCel.Core.TShapeLine line)
		{
			if (line == null || line.LineStyle == null) return "miter";
			FlexCel.Core.TLineJoin? Join = line.LineStyle.Join;
			if (Join == null) return "miter";
			return GetLineJoin(Join.Value);
		}

		private string GetLineJoin(FlexCel.Core.TLineJoin join)
		{
			switch (join)
			{
				case FlexCel.Core.TLineJoin.Bevel:
					return "bevel";
				case FlexCel.Core.TLineJoin.Miter:
					return "miter";
				case FlexCel.Core.TLineJoin.Round:
					return "round";
				default:
					return "miter";
			}
		}

		/// <summary>
		/// Returns an empty string for unmapped values, which makes WriteShape skip the dashstyle
		/// attribute. Note that DotSys maps to the pattern "1 1", not to "dot".
		/// </summary>
		private string GetDashStyle(FlexCel.Core.TLineDashing dashing)
		{
			switch (dashing)
			{
				case FlexCel.Core.TLineDashing.Solid:
					return "solid";
				case FlexCel.Core.TLineDashing.DashSys:
					return "dash";
				case FlexCel.Core.TLineDashing.DotSys:
					return "1 1";
				case FlexCel.Core.TLineDashing.DashDotSys:
					return "dashDot";
				case FlexCel.Core.TLineDashing.DashDotDotSys:
					return "shortDashDotDot";
				case FlexCel.Core.TLineDashing.DotGEL:
					return "dot";
				case FlexCel.Core.TLineDashing.DashGEL:
					return "dash";
				case FlexCel.Core.TLineDashing.LongDashGEL:
					return "longDash";
				case FlexCel.Core.TLineDashing.DashDotGEL:
					return "dashDot";
				case FlexCel.Core.TLineDashing.LongDashDotGEL:
					return "longDashDot";
				case FlexCel.Core.TLineDashing.LongDashDotDotGEL:
					return "longDashDotDot";
				default:
					return "";
			}
		}

		/// <summary>
		/// Single and unknown types return an empty string so that no linestyle attribute is
		/// written.
		/// </summary>
		private string GetCompoundLineStyle(FlexCel.Core.TCompoundLineType lineType)
		{
			switch (lineType)
			{
				case FlexCel.Core.TCompoundLineType.Single:
					return "";
				case FlexCel.Core.TCompoundLineType.Double:
					return "thinThin";
				case FlexCel.Core.TCompoundLineType.ThickThin:
					return "thickThin";
				case FlexCel.Core.TCompoundLineType.ThinThick:
					return "thinThick";
				case FlexCel.Core.TCompoundLineType.Triple:
					return "thickBetweenThin";
				default:
					return "";
			}
		}

		/// <summary>
		/// Flat and unknown caps return an empty string so that no endcap attribute is written.
		/// </summary>
		private string GetEndCap(FlexCel.Core.TLineCap cap)
		{
			switch (cap)
			{
				case FlexCel.Core.TLineCap.Round:
					return "round";
				case FlexCel.Core.TLineCap.Square:
					return "square";
				case FlexCel.Core.TLineCap.Flat:
					return "";
				default:
					return "";
			}
		}

        /// <summary>
        /// Builds an id string with the same prefix and invariant-culture number that WriteShape
        /// uses for the id fallback and for o:spid.
        /// </summary>
        private static string GetShapeId(long id)
        {
            return "\0s" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string BoolToVml(bool value)
		{
			if (value) return "t"; return "f";
		}

        /// <summary>
        /// Returns null for every fill that is not a solid fill, and callers then omit the color
        /// attribute.
        /// </summary>
        private string GetFillColor(FlexCel.Core.TFillStyle fillStyle)
		{
			string result = null;
			FlexCel.Core.TSolidFill solidFill = fillStyle as FlexCel.Core.TSolidFill;
			if (solidFill != null) result = GetVmlColor(solidFill.Color);
			return result;
		}

		/// <summary>
		/// A system color is written as its name plus an optional index suffix, and this returns
		/// null when ParseStub finds no name. Any other color is resolved against Structure and
		/// formatted by THtmlColors.
		/// </summary>
		private string GetVmlColor(FlexCel.Core.TDrawingColor color)
		{
			if (color.ColorType == FlexCel.Core.TDrawingColorType.System)
			{
				string colorName = FlexCel.Core.TDrawingColor.ParseStub(color.System);
				if (colorName != null) return colorName + GetColorIndexSuffix(FlexCel.Core.TDrawingColor.GetEventProps(color.System));
			}
			else return FlexCel.Core.THtmlColors.GetColor(color.ToColor(Structure));
			return null;
		}

		/// <summary>
		/// Only solid fills have an opacity here, taken as alpha divided by 255, so alpha 255 gives
		/// 1 and alpha 0 gives 0. Every other fill returns 1.
		/// </summary>
		private double GetOpacity(FlexCel.Core.TFillStyle fillStyle)
		{
			FlexCel.Core.TSolidFill solidFill = fillStyle as FlexCel.Core.TSolidFill;
			if (solidFill != null)
			{
				FlexCel.Core.TUIColor c = solidFill.Color.ToColor(Structure);
				return c.A / 255.0;
			}
			return 1;
		}

		/// <summary>
		/// Non-positive indexes add nothing. An index of 80 gives " [80]".
		/// </summary>
		private static string GetColorIndexSuffix(int index)
		{
			if (index <= 0) return "";
			return " [" + index.ToString(System.Globalization.CultureInfo.InvariantCulture) + ']';
		}



		/// <summary>
		/// Writes the aspect-ratio lock under the "o" prefix. The previous Example value is
		/// restored in the finally block, so an exception cannot leave later output under that
		/// prefix.
		/// </summary>
		private void WriteLock()
		{
			string CurrentNamespace = IsConverting.Example;
			IsConverting.Example = "o";
			try
			{
				IsConverting.OpenScope("lock");
				IsConverting.CopyTo("aspectratio", "t");
				IsConverting.LeftBalance("ext", "urn:schemas-microsoft-com:vml", "edit");
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = CurrentNamespace;
			}

		}

		/// <summary>
		/// Writes a left-aligned div and, for objects other than comments, the rich text converted
		/// to HTML 4.01. The base font passed in has an empty name and a size of -1. Example is
		/// cleared while the div is written and restored afterwards.
		/// </summary>
		private void WriteTextDiv(FlexCel.Core.TRichString text, FlexCel.Core.TObjectType objType)
		{
			string CurrentNamespace = IsConverting.Example;
			IsConverting.Example = null;
			try
			{
				IsConverting.OpenScope("div");
				IsConverting.CopyTo("style", "text-align:left");
				if (text != null && objType != FlexCel.Core.TObjectType.Comment)
				{
					FlexCel.Core.TFlxFormat NewFormat = Structure.GetDefaultFormat;
					NewFormat.Font.Name = "";
					NewFormat.Font.Size20 = -1;
					IsConverting.Receive(text.PlusRegister2(Structure, NewFormat.Font, FlexCel.Core.THtmlVersion.Html_401, FlexCel.Core.THtmlStyle.Simple, new System.Text.UTF8Encoding(false), null, true, FlexCel.Core.TEnterStyle.Legacy2003Xml, 1.0, new System.Text.StringBuilder()));
				}
				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = CurrentNamespace;
			}
		}
        

        /// <summary>
        /// Writes the x:ClientData element that describes the form control or note. It returns
        /// without writing anything when there is no TwoController editor or when the object type
        /// has no mapping. Example is restored on every path, including the early returns, because
        /// they sit inside the try block.
        /// </summary>
        private void WriteClientData(int row, int col, FlexCel.Core.TObjectType objType, FlexCel.Core.TClientAnchor anchor, SchemaScope controlData, MainPage textData, NewImageDialog sheet)
		{
			string CurrentNamespace = IsConverting.Example; 
			IsConverting.Example = "x"; //Excel namespace.
			try
			{
				if (controlData == null) return;
                TwoController control = controlData.Editor as TwoController;
                if (control == null) return;
				string objectTypeName;


				// Only the eleven object types listed here produce client data. Any other type
				// returns before the element is opened, which keeps the open and close calls
				// balanced.
				switch (objType)
				{
					case FlexCel.Core.TObjectType.Comment:
						objectTypeName = "Note";
						break;
					case FlexCel.Core.TObjectType.CheckBox:
						objectTypeName = "Checkbox";
						break;
					case FlexCel.Core.TObjectType.OptionButton:
						objectTypeName = "Radio";
						break;
					case FlexCel.Core.TObjectType.ComboBox:
						objectTypeName = "Drop";
						break;
					case FlexCel.Core.TObjectType.Button:
						objectTypeName = "Button";
						break;
					case FlexCel.Core.TObjectType.ListBox:
						objectTypeName = "List";
						break;
					case FlexCel.Core.TObjectType.GroupBox:
						objectTypeName = "GBox";
						break;
					case FlexCel.Core.TObjectType.Label:
						objectTypeName = "Label";
						break;
					case FlexCel.Core.TObjectType.Spinner:
						objectTypeName = "Spin";
						break;
					case FlexCel.Core.TObjectType.ScrollBar:
						objectTypeName = "Scroll";
						break;
					case FlexCel.Core.TObjectType.Picture:
						objectTypeName = "Pict";
						break;
					default:
						return;
				}
				IsConverting.TestQueryNin("ClientData", false);
				IsConverting.CopyTo("ObjectType", objectTypeName);

				// This size provider is used both for the pixel offsets of the anchor and for the
				// anchor size passed to the spin properties.
				FlexCel.Core.IRowColSize rcs = new ArrayBuilder(Structure.HeightCorrection, Structure.WidthCorrection, Structure.ScreenScaling, sheet);


                if (anchor != null)
                {
                    // MoveAndResize writes neither flag, MoveAndDontResize writes only
                    // SizeWithCells, and every other anchor type writes both.
                    if (anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndDontResize && anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndResize) IsConverting.NaturalPaging("MoveWithCells", string.Empty);
                    if (anchor.AnchorType != FlexCel.Core.TFlxAnchorType.MoveAndResize) IsConverting.NaturalPaging("SizeWithCells", string.Empty);

                    // Chart coordinates are written raw. Otherwise each offset is converted to
                    // pixels from the Inc() copy and scaled, while columns and rows are still
                    // taken from the original anchor.
                    if (anchor.ChartCoords)
                    {
                        IsConverting.NaturalPaging("Anchor", Convert.ToString(anchor.Col1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Dx1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Row1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Dy1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Col2, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Dx2, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Row2, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Dy2, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // Comments are not scaled. Other objects are scaled by ScreenScaling as a
                        // percentage, so at 125 a 10-pixel offset becomes Math.Round(12.5), which
                        // is 12 under the default to-even rounding.
                        double ScreenScale = (objType == FlexCel.Core.TObjectType.Comment) ? 1.0 : Structure.ScreenScaling / 100.0;
                        FlexCel.Core.TClientAnchor Ca2 = anchor.Inc();
                        IsConverting.NaturalPaging("Anchor", Convert.ToString(anchor.Col1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(Math.Round(Ca2.Dx1Pix(rcs) * ScreenScale), System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Row1, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(Math.Round(Ca2.Dy1Pix(rcs) * ScreenScale), System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Col2, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(Math.Round(Ca2.Dx2Pix(rcs) * ScreenScale), System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(anchor.Row2, System.Globalization.CultureInfo.InvariantCulture) + ", " +
                                            Convert.ToString(Math.Round(Ca2.Dy2Pix(rcs) * ScreenScale), System.Globalization.CultureInfo.InvariantCulture)); 
                    }
                }

                // Each of these elements is written only when its control flag has the value
                // tested on that line. Locked, PrintObject, AutoFill and AutoLine are written as
                // "False" when their flag is off.
                if (!control.DocumentHeight) IsConverting.NaturalPaging("Locked", "False");
                if (control.NodeProvider) IsConverting.NaturalPaging("DefaultSize", string.Empty);
                if (!control.PaddingFactor) IsConverting.NaturalPaging("PrintObject", "False");
                if (control.CustomProperty) IsConverting.NaturalPaging("Disabled", string.Empty);
                if (!control.IdProperty) IsConverting.NaturalPaging("AutoFill", "False");
                if (!control.CommitStamp) IsConverting.NaturalPaging("AutoLine", "False");


				// Only check boxes and option buttons write the Checked state, cast to an unsigned
				// value.
				if (objType == FlexCel.Core.TObjectType.CheckBox || objType == FlexCel.Core.TObjectType.OptionButton)
				    IsConverting.VisitSource("Checked", (uint)control.AreCompatible());

                // The linked cell, text, range and macro formulas are resolved against
                // sheet.AmbiguousMatch. Each is written only when present; the text formula must
                // also be non-empty.
                string linkedCell = control.AddEvent(sheet.AmbiguousMatch);
                if (linkedCell != null) IsConverting.NaturalPaging("FmlaLink", linkedCell);

                if (textData != null)
                {
                    string textFormula = textData.RunQueries(ToolItem, sheet.AmbiguousMatch);
                    if (!string.IsNullOrEmpty(textFormula)) IsConverting.NaturalPaging("FmlaTxbx", textFormula);
                }

                // The scroll or spin block needs a non-null anchor, because its size is measured
                // from anchor.Inc(). Val is computed from that size before Min, Max, Inc, Page and
                // Dx are written.
                if (control.GetMimeMapping())
				{
                    double anchorSize = anchor.Inc().AddEntities(rcs);
				    int Val = control.NotEmptyGuid(true, anchorSize);

				    FlexCel.Core.TSpinProperties sp = control.CheckInteger();

				    IsConverting.Substring("Val", Val);
				    IsConverting.Substring("Min", sp.Min);
				    IsConverting.Substring("Max", sp.Max);
				    IsConverting.Substring("Inc", sp.Incr);
				    IsConverting.Substring("Page", sp.Page);
				    if (sp.IsHorizontal) IsConverting.NaturalPaging("Horiz", "");
				    IsConverting.Substring("Dx", sp.Dx);
				}

                string inputRange = control.AddBeforeStart(sheet.AmbiguousMatch);
				if (inputRange != null) IsConverting.NaturalPaging("FmlaRange", inputRange);

				// List properties write the selection index every time. DropLines appears only
				// when positive, SelType only when the mode is not Single, and MultiSel only when
				// its text is non-empty.
				var listProps = control.NewTestEvent();
				if (listProps != null)
				{
					IsConverting.Substring("Sel", control.TrickyCast1());
					if (listProps.IsOver9000 > 0) IsConverting.Substring("DropLines", listProps.IsOver9000);
					if (listProps.NewEventStatus != FlexCel.Core.TListBoxSelectionType.Single) IsConverting.NaturalPaging("SelType", GetSelType(listProps.NewEventStatus));
					string multiSel = Setting(control.CreateView());
					if (!string.IsNullOrEmpty(multiSel)) IsConverting.NaturalPaging("MultiSel", multiSel);
				}

                string macro = control.TestPullQuery(sheet.AmbiguousMatch);
				if (macro != null) IsConverting.NaturalPaging("FmlaMacro", macro);

				// List boxes and combo boxes use NoThreeD2 when RenameTeam is false. All other
				// types use NoThreeD.
				if (!control.RenameTeam())
				{
					if (objType == FlexCel.Core.TObjectType.ListBox || objType == FlexCel.Core.TObjectType.ComboBox)
						IsConverting.NaturalPaging("NoThreeD2", null);
					else
						IsConverting.NaturalPaging("NoThreeD", null);
				}

				// CF and AutoPict require either LeafChildren or FinishTask. AutoPict additionally
				// requires Subscriptions, and DDE requires both FinishTask and StartDateTime.
				if (control.LeafChildren || control.FinishTask) IsConverting.NaturalPaging("CF", "Pict");
				if (control.LeafChildren || control.FinishTask) if (control.Subscriptions)	IsConverting.NaturalPaging("AutoPict", null);
				if (control.LeafChildren) IsConverting.NaturalPaging("MapOCX", null);
				if (control.FinishTask && control.StartDateTime) IsConverting.NaturalPaging("DDE", null);
				// FirstButton is written only for option buttons where ReleaseLease returns false.
				if (objType == FlexCel.Core.TObjectType.OptionButton && !control.ReleaseLease()) IsConverting.NaturalPaging("FirstButton", null);
				if (control.ElementMethod) IsConverting.NaturalPaging("Camera", null);



				// The text alignment elements and LockText are written only when text data exists.
				// LockText appears as "False" when WarningAssert is off.
				if (textData != null)
				{
					FlexCel.Core.THFlxAlignment ha = textData.IsAbsoluteUrl;
					FlexCel.Core.TVFlxAlignment va = textData.LineTerminator;

					q383bb226448d4ab7835fd26167a5ee02(ha);
					b0e8260cf631944f0932440d13fdec29f(va);

					if (!textData.WarningAssert) IsConverting.NaturalPaging("LockText", "False");
				}		

				// Negative row or column values suppress these elements, so callers can pass -1 to
				// omit them.
				if (row >= 0) IsConverting.VisitSource("Row", (uint)row);
				if (col >= 0) IsConverting.VisitSource("Column", (uint)col);




				IsConverting.Diagnostics();
			}
			finally
			{
				IsConverting.Example = CurrentNamespace;
			}
		}

        /// <summary>
        /// Multi and Extend map to their capitalized names, and any other value maps to "Single".
        /// </summary>
        private string GetSelType(FlexCel.Core.TListBoxSelectionType selType)
		{
			switch (selType)
			{
				case FlexCel.Core.TListBoxSelectionType.Multi:
					return "Multi";
				case FlexCel.Core.TListBoxSelectionType.Extend:
					return "Extend";
				default:
					return "Single";
			}
		}

        /// <summary>
        /// Same mapping as GetSelType, but with lowercase names.
        /// </summary>
        private string GetLowerSelType(FlexCel.Core.TListBoxSelectionType selType)
		{
			switch (selType)
			{
				case FlexCel.Core.TListBoxSelectionType.Multi:
					return "multi";
				case FlexCel.Core.TListBoxSelectionType.Extend:
					return "extend";
                default:
					return "single";
			}
		}
        #endregion
	}
}
