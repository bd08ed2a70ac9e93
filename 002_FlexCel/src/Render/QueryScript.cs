/*
 * Turns a shape's stored drawing options from an Excel file into render objects: colors, gradient,
 * texture and solid brushes, pens, and mirrored rectangles or points. Color values are decoded by
 * GetOpaqueColor, where a flag byte chooses direct RGB, a palette entry or a derived color.
 * Derived colors can look up other shape options and recurse through GetColor, with a depth limit.
 * PutAsString picks a texture brush (FindAs), a gradient (ExtendInfinite) or a solid brush
 * (VisitSpan) from ClusterSizeEnv and the fill type. Instance methods pass the constructor's
 * fields to these static workers.
 */
using System;
using System.Drawing;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds one shape's rendering context: file, shape properties, drawing info, target rectangle
	/// and zoom. Instance methods such as RepeatTest2, Entity and TestBsonArray forward these
	/// fields to the static methods below.
	/// </summary>
	internal class QueryScript
	{
		/// <summary>
		/// Stores each argument in a public field without checks, so a null argument only fails
		/// later, when a method dereferences that field.
		/// </summary>
		public QueryScript(Something Background, ExcelFile ReadCallCount, TShapeProperties WrappedProxy, JsonProcessor Column, TUIRectangle Issued, double TheInt2, TClippingStyle FixedInstances)
		{
			DefaultExpr = Background;
			AndHasValue = ReadCallCount;
			XamlNamespace = WrappedProxy;
			Readonly = Column;
			NextTask = Issued;
			PInvokes = TheInt2;
			ClaimedXri = FixedInstances;
		}


		/// <summary>
		/// Resolves a color against this instance's file and shape properties.
		/// </summary>
		private TUIColor GetShapeColor(uint colorValue, double opacity, bool isFill, out bool isTransparent, int recursionLevel)
		{
			return GetColor(AndHasValue, XamlNamespace, colorValue, opacity, isFill, out isTransparent, recursionLevel);
		}

		/// <summary>
		/// Resolves the opaque color first, then replaces its alpha when opacity is below 1. For
		/// example, opacity 0.5 gives Math.Round(127.5) = 128. With opacity 1 or more, the color
		/// keeps its own alpha.
		/// </summary>
		static private TUIColor GetColor(ExcelFile xls, TShapeProperties shapeProps, uint colorValue, double opacity, bool isFill, out bool isTransparent, int recursionLevel)
		{
			TUIColor ret = GetOpaqueColor(xls, shapeProps, colorValue, isFill, out isTransparent, recursionLevel);

			if (opacity < 1)
			{
				int alpha = (int)Math.Round(opacity * 255);
				return TUIColor.FromArgb(alpha, ret.R, ret.G, ret.B);
			}
			else return ret;
		}

		/// <summary>
		/// The top byte of colorValue holds flags, tested in the order 0x01, 0x08, 0x10. A value
		/// with several flags set takes the first match. isTransparent is set to true only by the
		/// palette branch, and only for fills.
		/// </summary>
		static private TUIColor GetOpaqueColor(ExcelFile xls, TShapeProperties shapeProps, uint colorValue, bool isFill, out bool isTransparent, int recursionLevel)
		{
			isTransparent = false;
			// When the top bit is set, the arithmetic shift makes sid negative. The flag tests
			// only look at the low bits, so the result is the same.
			int sid = ((int)colorValue & unchecked((int)0xFF000000)) >> 24;

			// Direct RGB, with R in the lowest byte. For example, 0x01336699 gives R 0x99, G 0x66
			// and B 0x33.
			if ((sid & 0x01) != 0)
			{
				return TUIColor.FromArgb((int)colorValue & 0xff, ((int)colorValue & 0xff00) >> 8, ((int)colorValue & 0xff0000) >> 16);
			}

			if ((sid & 0x08) != 0)
			{
				// Palette entries are the low 16 bits minus 7. For example, 0x08000009 reads
				// palette color 2.
				int paletteEntry = ((int)colorValue & 0xffff) - 7;
				if (paletteEntry > 0 && paletteEntry <= xls.ColorPaletteCount)
				{
					return xls.GetColorPalette(paletteEntry);
				}
				else if (paletteEntry == xls.ColorPaletteCount + 1)
				{
					// The entry just past the palette count means "no color" for fills. It returns
					// black with isTransparent set. Non-fills fall through to black below.
					if (isFill)
					{
						isTransparent = true;
						return TUIColor.FromArgb(255, 0x00, 0x00, 0x00);
					}

				}

				// Any other palette entry that is out of range gives white for fills and black for
				// lines.
				if (isFill) return Colors.White;
				return Colors.Black;
			}

			if ((sid & 0x10) != 0)
			{
				// Passes the whole value, flag byte included, so the low-byte and bit tests in
				// GetDerivedColor still apply.
				return GetDerivedColor(xls, shapeProps, colorValue, recursionLevel);
			}

			//Undefined
			return TUIColor.FromArgb((int)colorValue & 0xff, ((int)colorValue & 0xff00) >> 8, ((int)colorValue & 0xff0000) >> 16); //just return fixed.
		}

		/// <summary>
		/// Maps indexes 0 to 19 to fixed OrderExpired colors. 20 and every other value give
		/// TUIColor.Empty.
		/// </summary>
		static private TUIColor GetSchemeColor(long colorIndex)
		{
			switch (colorIndex)
			{
				case 0:
					return OrderExpired.Cookies;
				case 1:
					return OrderExpired.Quality;
				case 2:
					return OrderExpired.ScrollViewer;
				case 3:
					return OrderExpired.OrderItem;
				case 4:
					return OrderExpired.CategoryName;
				case 5:
					return OrderExpired.IsIdentity;
				case 6:
					return OrderExpired.ParamTypes;
				case 7:
					return OrderExpired.MetaWriteRole;
				case 8:
					return OrderExpired.PossiblyEmpty;
				case 9:
					return OrderExpired.Keyword;
				case 10:
					return OrderExpired.Template;
				case 11:
					return OrderExpired.SubNarf;
				case 12:
					return OrderExpired.VirtualMember;
				case 13:
					return OrderExpired.IsAssembly;
				case 14:
					return OrderExpired.SkipFrames;
				case 15:
					return OrderExpired.PublicKeyToken;
				case 16:
					return OrderExpired.EraseSelection;
				case 17:
					return OrderExpired.Folders;
				case 18:
					return OrderExpired.EndLocation;
				case 19:
					return OrderExpired.IsMapReduce;
				case 20:
					return TUIColor.Empty;
				default:
					return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds the delta and clamps the result to 0..255. For example, 250+10 gives 255 and 5-10
		/// gives 0.
		/// </summary>
		static private int AddClamped(int value, int delta)
		{
			int ret = value + delta;
			if (ret < 0) ret = 0;
			if (ret > 255) ret = 255;
			return ret;
		}

		/// <summary>
		/// Shifts R, G and B by the same delta and keeps alpha.
		/// </summary>
		static private TUIColor AddToColor(TUIColor color, int delta)
		{
			return TUIColor.FromArgb(color.A, AddClamped(color.R, delta), AddClamped(color.G, delta), AddClamped(color.B, delta));
		}

		/// <summary>
		/// Shifts each channel by its own delta, clamped, and keeps alpha.
		/// </summary>
		static private TUIColor AddToChannels(TUIColor color, int deltaR, int deltaG, int deltaB)
		{
			return TUIColor.FromArgb(color.A, AddClamped(color.R, deltaR), AddClamped(color.G, deltaG), AddClamped(color.B, deltaB));
		}

		/// <summary>
		/// The cast truncates toward zero. For example, 3*0.5 = 1.5 gives 1, and 200*0.5 gives 100.
		/// </summary>
		static private int MultiplyClamped(int value, double factor)
		{
			int result = (int)(value * factor);
			if (result < 0) return 0;
			if (result > 255) return 255;
			return result;
		}

		/// <summary>
		/// Scales each channel toward 0. For example, 200 with factor 0.6 gives 120.
		/// </summary>
		static private TUIColor DarkenColor(TUIColor color, double factor)
		{
			return TUIColor.FromArgb(color.A, MultiplyClamped(color.R, factor), MultiplyClamped(color.G, factor), MultiplyClamped(color.B, factor));
		}

		/// <summary>
		/// Scales each channel's distance from white. For example, 100 with factor 0.6 gives 255 -
		/// (int)(155*0.6) = 255 - 93 = 162.
		/// </summary>
		static private TUIColor LightenColor(TUIColor color, double factor)
		{
			return TUIColor.FromArgb(color.A, 255 - MultiplyClamped(255 - color.R, factor), 255 - MultiplyClamped(255 - color.G, factor), 255 - MultiplyClamped(255 - color.B, factor));
		}

		/// <summary>
		/// Nested lookups pass recursionLevel+1 through GetColor, which can reach this method
		/// again. Above level 20 the result is Empty, which stops options that refer to each other
		/// in a cycle.
		/// </summary>
		static private TUIColor GetDerivedColor(ExcelFile xls, TShapeProperties shapeProps, long colorValue, int recursionLevel)
		{
			if (recursionLevel > 20) return TUIColor.Empty;
			if (colorValue <= 20) return GetSchemeColor(colorValue);

			TUIColor ret = TUIColor.Empty;
			// The gray base can be replaced by the source-color switch that follows.
			if ((colorValue & 0x8000) != 0) //Gray
			{
				ret = Colors.Gray;
			}

			// Intensity comes from bits 16-23, range 0..255. It feeds the modification switch
			// below.
			int intensity = (int)(colorValue & 0xFF0000) >> 16;
			bool isTransparent;

			// The low byte chooses which shape option supplies the base color. Every nested lookup
			// is made as a fill, and its transparency result is discarded.
			byte op = (byte)(colorValue & 0xFF);
			switch ((int)op)
			{
				case 0xF0:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF1:
					// When the line flag is off, the fill color is used. Otherwise the line color
					// is used, defaulting to 0x808080.
					if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isTransparent, recursionLevel + 1);
					else ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF2:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF3:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF5:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF6:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out isTransparent, recursionLevel + 1);
					break;
				case 0xF7:
					ret = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isTransparent, recursionLevel + 1);
					break;
				case 0xFF:
					// Reads R from bits 8-15, G from bits 16-23 and B from bits 24-31 of the
					// value.
					ret = TUIColor.FromArgb((int)((colorValue & (long)0xff00) >> 8), (int)((colorValue & (long)0xff0000) >> 16), (int)((colorValue & 0xff000000) >> 24));
					break;
			}

			// Bits 8-11 choose how intensity changes the base color. For example, 0x100 with
			// intensity 128 uses factor 128/255 ≈ 0.502, so a channel of 200 becomes 100.
			switch (colorValue & 0xF00)
			{
				case 0x100:
					ret = DarkenColor(ret, (double)intensity / 255);
					break;
				case 0x200:
					ret = LightenColor(ret, (double)intensity / 255);
					break;
				case 0x300:
					ret = AddToColor(ret, intensity);
					break;

				case 0x400:
					ret = AddToColor(ret, -intensity);
					break;
				// For example, intensity 200 with R 50 gives 150, and with R 250 gives 0.
				case 0x500:
					// This takes the source channels from a gray of the given intensity. Each channel
					// is clamped to 0.
					ret = AddToChannels(TUIColor.FromArgb(intensity, intensity, intensity), -ret.R, -ret.G, -ret.B);
					break;

				// Thresholding: a channel below intensity becomes 0, otherwise 255, and alpha is
				// kept. For example, with intensity 128, R 100 becomes 0 and G 200 becomes 255.
				case 0x600:
					int r = ret.R < intensity ? 0 : 255;
					int g = ret.G < intensity ? 0 : 255;
					int b = ret.B < intensity ? 0 : 255;

					ret = TUIColor.FromArgb(ret.A, r, g, b);
					break;
			}

			// Flips the high bit of each channel, so 0x10 becomes 0x90.
			if ((colorValue & 0x4000) != 0)
			{
				ret = TUIColor.FromArgb(ret.R ^ 0x80, ret.G ^ 0x80, ret.B ^ 0x80);
			}

			// Inverts each channel after the 0x4000 step. With both bits set, 0x10 becomes 0x90
			// and then 0x6F.
			if ((colorValue & 0x2000) != 0)
			{
				ret = TUIColor.FromArgb(255 - ret.R, 255 - ret.G, 255 - ret.B);
			}

			return ret;
		}


		/// <summary>
		/// True when the drawing kind is RepeatingGroupDataHandlerFor, or when isSet is false.
		/// </summary>
		protected bool TestRemoveAt(bool isSet)
		{
			return Readonly.ClusterSizeEnv == FooResolver.RepeatingGroupDataHandlerFor || !isSet;
		}

		static private TUIColorBlend MirrorBlend(TUIColorBlend blend, double focus)
		{
			int length = blend.Count;
			TUIColorBlend ret = new TUIColorBlend(length * 2 - 1);

			for (int i = 0; i < length; i++)
			{
				ret[i] = new TUIGradientStop((1 - blend[length - i - 1].Position) * focus, blend[length - 1 - i].Color);
				ret[length * 2 - 2 - i] = new TUIGradientStop(focus + blend[length - i - 1].Position * (1 - focus), blend[length - 1 - i].Color);
			}
			return ret;
		}

		/// <summary>
		/// shadeColors holds a 6-byte header followed by 8-byte entries. Each entry has a 4-byte
		/// color value, and a 16-bit position read from its bytes 5-6. Opacity is interpolated from
		/// backOpacity at the first entry to fillOpacity at the last. Stops are stored in reverse
		/// order.
		/// </summary>
		static private TUIColorBlend CreateColorBlend(ExcelFile xls, TShapeProperties shapeProps, byte[] shadeColors, double fillOpacity, double backOpacity, double focus, bool invert, TUIColor minColor, TUIColor maxColor)
		{
			// For example, 30 bytes give (30-6)/8 = 3 entries.
			int length = (shadeColors.Length - 6) / 8;
			TUIColorBlend ret = new TUIColorBlend(length);

			int pos = 6;
			for (int i = 0; i < length; i++)
			{
				bool isTransparent;
				TUIColor col = GetColor(xls, shapeProps, BitConverter.ToUInt32(shadeColors, pos), backOpacity + (fillOpacity - backOpacity) * i / (length - 1), true, out isTransparent, 0);
				// A stored value of 64 gives a position of 1 - 64/256 = 0.75.
				double distance = 1 - BitConverter.ToUInt16(shadeColors, pos + 5) / 256.0;
				ret[length - 1 - i] = new TUIGradientStop(distance, col);
				pos += 8;
			}

			// Ending stops come from min and max colors; then the optional inversion is applied,
			// and mirroring happens last, only when focus is positive.
			ret.EnsureMinimumAndMaximum(minColor, maxColor);
			if (invert) ret.InvertColorBlend();

			if (focus > 0) ret = MirrorBlend(ret, focus);

			return ret;
		}

		/// <summary>
		/// Builds a gradient brush over coords, or over the explicit fill rectangle when that
		/// option is set. Angle and focus are normalized, and the two colors may be swapped. The
		/// fill type then chooses a path or linear gradient.
		/// </summary>
		internal static TUIBrush ExtendInfinite(ExcelFile xls, TShapeProperties shapeProps, TUIRectangle coords, TFillType fillType)
		{
			TUIRectangle drawingAria = coords;
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				drawingAria = TUIRectangle.FromLTRB(shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}

			// Returns no brush when the fill area has zero or negative width or height.
			if (drawingAria.Width <= 0 || drawingAria.Height <= 0) return null; //empty rectangle


			bool isTransparent;
			double fillOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			// The uint.MaxValue value has flag bit 0x01 set, so it decodes as RGB 255,255,255.
			TUIColor fillColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.fillColor, uint.MaxValue), fillOpacity, true, out isTransparent, 0);

			double backOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor backColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.fillBackColor, uint.MaxValue), backOpacity, true, out isTransparent, 0);

			//0 to the right 90 +angle to go closer to bottom.
			double fillAngle = shapeProps.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (fillAngle <= -360) fillAngle += 360;
			while (fillAngle >= 360) fillAngle -= 360;

			// Focus is clamped to -100..100. A negative focus adds 100 and swaps the colors. The
			// result becomes 1 - focus/100. For example, 30 gives 0.7, -30 gives 0.3 with swapped
			// colors, and 100 gives 0.
			double focus = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool swapColors = false;
			if (focus < -100) focus = -100;
			if (focus > 100) focus = 100;
			if (focus < 0)
			{
				focus += 100;
				swapColors = true;
			}

			focus = 1 - focus / 100;

			// A negative angle is moved into the positive range and toggles the swap when focus
			// lies strictly between 0 and 1. For example, -40 becomes 140.
			if (fillAngle < 0)
			{
				fillAngle += 180;
				if (focus > 0 && focus < 1) swapColors = !swapColors;
			}

			// The swap is applied only after both the focus rule and the angle rule have decided
			// it.
			if (swapColors) SwapColors(ref fillOpacity, ref fillColor, ref backOpacity, ref backColor);

			byte[] shadeColors = shapeProps.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			bool gradientOption = true;
			switch (fillType)
			{
				// Path gradient from fillColor at the center to backColor at the edge. Without
				// shade colors, it uses a bell shape of 1 - focus.
				case TFillType.ShadeShape:
					TUIPathGradientBrush shapeBrush = TUIPathGradientBrush.ColumnString(drawingAria);
					shapeBrush.CenterColor = fillColor;
					shapeBrush.SurroundColor = backColor;

					if (shadeColors != null && shadeColors.Length > 0) shapeBrush.InterpolationColors = CreateColorBlend(xls, shapeProps, shadeColors, fillOpacity, backOpacity, focus, swapColors, backColor, fillColor);
					else shapeBrush.SetSigmaBellShape(1 - focus);
					return shapeBrush;

				case TFillType.ShadeCenter:
					TUIPathGradientBrush centeredBrush = TUIPathGradientBrush.ColumnString(drawingAria);

					centeredBrush.CenterColor = fillColor;
					centeredBrush.SurroundColor = backColor;

					// The center point is placed within coords, not within drawingAria. For
					// example, toLeft 0.5 with left 10 and width 100 gives X 60.
					double toLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double toTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
					// The 16.16 fractions scale the size of the rectangle to place the center point.
					centeredBrush.CenterPoint = new TPointF(coords.Left + toLeft * coords.Width, coords.Top + toTop * coords.Height);

					if (shadeColors != null && shadeColors.Length > 0) centeredBrush.InterpolationColors = CreateColorBlend(xls, shapeProps, shadeColors, fillOpacity, backOpacity, focus, swapColors, backColor, fillColor);
					else centeredBrush.SetSigmaBellShape(1 - focus);

					return centeredBrush;

				// Shade, ShadeScale, ShadeTitle and any other type become a linear gradient. Here
				// the bell shape uses focus itself, not 1 - focus. For example, angle 0 is passed
				// as -90.
				default:
					TUILinearGradientBrush ret = TUILinearGradientBrush.Create(drawingAria, fillColor, backColor, -fillAngle - 90, gradientOption); //-90 so that it starts from center top.

					if (shadeColors != null && shadeColors.Length > 0) ret.InterpolationColors = CreateColorBlend(xls, shapeProps, shadeColors, fillOpacity, backOpacity, focus, swapColors, backColor, fillColor);
					else ret.SetSigmaBellShape(focus);

					return ret;
			}
		}

		/// <summary>
		/// Swaps each color together with its opacity.
		/// </summary>
		static private void SwapColors(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
		{
			TUIColor tmpCol = color1;
			color1 = color2;
			color2 = tmpCol;

			double tmpTransp = opacity2;
			opacity2 = opacity1;
			opacity1 = tmpTransp;
		}

		/// <summary>
		/// Detects the image type from the first 16-bit little-endian word, shifted right by 4 to
		/// drop the low 4 bits. Only the five listed codes are written to output. Data shorter than
		/// 4 bytes or with an unknown code returns false.
		/// </summary>
		static private bool SaveBlipData(byte[] blipData, Stream output)
		{
			TXlsImgType type = TXlsImgType.Unknown;
			if (blipData.Length < 4) return false;

			int TemporaryInt = (int)BitConverter.ToUInt16(blipData, 0) >> 4;

			switch (TemporaryInt)
			{
				//https://poi.apache.org/apidocs/org/apache/poi/sl/dev/PicturePropertiesRecordDumper.html
				case 0x216:
					type = TXlsImgType.Wmf;
					break;

				case 0x3D4:
					type = TXlsImgType.Emf;
					break;

				case 0x46A:
					type = TXlsImgType.Jpeg;
					break;

				case 0x6E0:
					type = TXlsImgType.Png;
					break;

				case 0x7A8:
					type = TXlsImgType.Bmp;
					break;
			}

			if (type != TXlsImgType.Unknown)
			{
				DefaultImpl.TestInnerEnums(blipData, 0, output, type);
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Loads this shape's fill image, using PInvokes as the zoom.
		/// </summary>
		internal TUIImage TestBsonArray(TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height)
		{
			return OnWarning(AndHasValue, XamlNamespace, fillType, out imageAttributes, out width, out height, PInvokes);
		}

		/// <summary>
		/// Returns null, with zero sizes, when there is no image data. On success the caller owns
		/// both the image and imageAttributes and must dispose them; FindAs does.
		/// </summary>
		internal static TUIImage OnWarning(ExcelFile xls, TShapeProperties shapeProps, TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height, double zoom)
		{
			width = 0;
			height = 0;

			TXlsImgType type = TXlsImgType.Unknown;
			TUIImage ret = null;
			imageAttributes = null;

			using (MemoryStream ms = new MemoryStream())
			{
				TYPE_ENUM blipIndex = shapeProps.ShapeOptions[TShapeOption.fillBlip];
				int pictureIndex;
				// Embedded blip bytes take priority. Otherwise a picture index of 1 or more is
				// read from the file.
				if (blipIndex != null && blipIndex.ForeignKeys)
				{
					if (!SaveBlipData(blipIndex.EncodeMessage, ms)) return null;
				}
				else
				{
					pictureIndex = 0;
					if (blipIndex != null && blipIndex.Employees) pictureIndex = (int)blipIndex.MoveLayerUp;
					if (pictureIndex <= 0) return null;
					xls.GetImage(pictureIndex, shapeProps.ObjectPath, ref type, ms);
				}

				if (ms.Length == 0) return null;

				// Writing leaves the stream at its end, so it is rewound before the image is read.
				ms.Position = 0;
				ret = TUIImage.FromStream(ms);
			}

			// For example, a fillWidth of 25400 with zoom 1 gives a width of 2. If either size is
			// 0, both fall back to the image's own unzoomed size.
			width = shapeProps.ShapeOptions.AsLong(TShapeOption.fillWidth, 0) / 12700.0 * zoom;
			height = shapeProps.ShapeOptions.AsLong(TShapeOption.fillHeight, 0) / 12700.0 * zoom;

			if (width == 0 || height == 0)
			{
				width = ret.Width;
				height = ret.Height;
			}

			{
				double fillOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				{
					// Pattern fills recolor the image with the back and fore colors. Other fills
					// only get transparency, and only when opacity is below 1.
					if (fillType == TFillType.Pattern)
					{
						bool isTransparent;
						TUIColor backColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.fillBackColor, uint.MaxValue), fillOpacity, true, out isTransparent, 0);
						TUIColor foreColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.fillColor, uint.MaxValue), fillOpacity, true, out isTransparent, 0);

						TUIImageAttributes.ColorImage(ref imageAttributes, backColor, foreColor);
					}
					else if (fillOpacity < 1)
					{
						TUIImageAttributes.MakeTransparent(ref imageAttributes, fillOpacity);
					}
					return ret;
				}
			}
		}

		/// <summary>
		/// Builds a texture brush from the fill image. attr is disposed in finally on every exit,
		/// including a null image.
		/// </summary>
		internal static TUIBrush FindAs(Something brushData, ExcelFile xls, TShapeProperties shapeProps, TFillType fillType, TUIRectangle coords, double zoom)
		{
			TUIImageAttributes attr = null;
			try
			{
				double imgWidth, imgHeight;
				using (TUIImage bitmap = OnWarning(xls, shapeProps, fillType, out attr, out imgWidth, out imgHeight, zoom))
				{
					if (bitmap == null) return null;
					using (TUIImage shrinked = bitmap.SafeToString(attr))
					{
						// Matrix slots [0] and [3] scale and [4], [5] translate to the top-left of
						// coords. The other slots stay 0.
						double[] mtrx;
						mtrx = new double[6];
						mtrx[4] = coords.Left;
						mtrx[5] = coords.Top;

						if (fillType == TFillType.Picture && shrinked.Width > 0 && shrinked.Height > 0 && coords.Height > 0 && coords.Width > 0)
						{
							// Pictures stretch to coords. For example, coords 200 wide with a
							// 100-wide image gives a scale of 2. Other fills use zoom, and an
							// empty picture or target uses 1.
							mtrx[0] = coords.Width / (double)shrinked.Width;
							mtrx[3] = coords.Height / (double)shrinked.Height;
						}
						else if (fillType != TFillType.Picture)
						{
							mtrx[0] = zoom;
							mtrx[3] = zoom;
						}
						else
						{
							mtrx[0] = 1;
							mtrx[3] = 1;
						}
						return TUITextureBrush.Create(shrinked, new TUIRectangle(0, 0, imgWidth, imgHeight), mtrx, brushData.ToBytes());
					}
				}
			}
			finally
			{
				if (attr != null) attr.Dispose();
			}
		}

		/// <summary>
		/// Solid brush. A transparent fill color gives null unless the kind is Homepage. For any
		/// kind other than RepeatingGroupDataHandlerFor, the shadow color is used instead.
		/// </summary>
		internal static TUIBrush VisitSpan(ExcelFile xls, TShapeProperties shapeProps, JsonProcessor drawingInfo, LambdaMethod shading)
		{
			double fillOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool isTransparent;
			TUIColor oldColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.fillColor, uint.MaxValue), fillOpacity, true, out isTransparent, 0);

			if (drawingInfo.ClusterSizeEnv != FooResolver.Homepage)
				if (isTransparent) return null;

			TShapeOption sid;
			if (drawingInfo.ClusterSizeEnv != FooResolver.RepeatingGroupDataHandlerFor)
			{
				sid = drawingInfo.VersionField <= 1 ? TShapeOption.shadowColorOld : TShapeOption.shadowColor;
				// The default 0x808080 has a zero flag byte, so it decodes as RGB 128,128,128.
				oldColor = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(sid, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isTransparent, 0);
				if (isTransparent) return null;
			}

			// BufferIndex gives no brush. The four listed shadings lighten or darken by 0.6 or
			// 0.8. Any other value leaves the color as it is.
			switch (shading)
			{
				case LambdaMethod.BufferIndex:
					return null;
				case LambdaMethod.LiteralDate:
					oldColor = LightenColor(oldColor, 0.6);
					break;
				case LambdaMethod.ParseLock:
					oldColor = LightenColor(oldColor, 0.8);
					break;
				case LambdaMethod.OnceOnly:
					oldColor = DarkenColor(oldColor, 0.6);
					break;
				case LambdaMethod.ArgumentCount:
					oldColor = DarkenColor(oldColor, 0.8);
					break;
				default:
					break;
			}

			return TUISolidBrush.Create(oldColor);
		}

		/// <summary>
		/// Chain: RepeatTest2 calls DeleteAsync(false), which calls GdkColorAlpha with
		/// Redundancies, which calls PutAsString with the stored fields.
		/// </summary>
		internal TUIBrush RepeatTest2()
		{
			return DeleteAsync(false);
		}

		internal TUIBrush DeleteAsync(bool transparentByDefault)
		{
			return GdkColorAlpha(transparentByDefault, LambdaMethod.Redundancies);
		}

		internal TUIBrush GdkColorAlpha(bool transparentByDefault, LambdaMethod shading)
		{
			return PutAsString(DefaultExpr, AndHasValue, NextTask, XamlNamespace, Readonly, PInvokes, transparentByDefault, shading);
		}

		/// <summary>
		/// Returns null when there are no shape options.
		/// </summary>
		static protected TUIBrush PutAsString(Something brushData, ExcelFile xls, TUIRectangle coords, TShapeProperties shapeProps, JsonProcessor drawingInfo, double zoom, bool transparentByDefault, LambdaMethod shading)
		{
			if (shapeProps.ShapeOptions == null) return null;

			// For RepeatingGroupDataHandlerFor, or SigBlob when not transparent by default, a
			// cleared fill flag means no brush. The flag defaults to !transparentByDefault.
			if (drawingInfo.ClusterSizeEnv == FooResolver.RepeatingGroupDataHandlerFor || (drawingInfo.ClusterSizeEnv == FooResolver.SigBlob && !transparentByDefault))
				if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !transparentByDefault, 4))
					return null; //No background.

			// Only RepeatingGroupDataHandlerFor drawings use pattern, texture or gradient fills.
			// Other fill types and kinds get a solid brush.
			if (drawingInfo.ClusterSizeEnv == FooResolver.RepeatingGroupDataHandlerFor)
			{
				int fillType = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)fillType)
				{
					//complex Brushes

					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return FindAs(brushData, xls, shapeProps, (TFillType)fillType, coords, zoom);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return ExtendInfinite(xls, shapeProps, coords, (TFillType)fillType);
				}
			}

			return VisitSpan(xls, shapeProps, drawingInfo, shading);

		}


		/// <summary>
		/// Chain: Entity calls CloseHandle(true), which calls KeyDown5 with the stored fields.
		/// </summary>
		internal TUIPen Entity()
		{
			return CloseHandle(true);
		}

		internal TUIPen CloseHandle(bool lineByDefault)
		{
			return KeyDown5(AndHasValue, XamlNamespace, Readonly, lineByDefault);
		}


		/// <summary>
		/// Builds a pen, or returns null when lines are off for a drawing kind other than Homepage.
		/// </summary>
		static internal TUIPen KeyDown5(ExcelFile xls, TShapeProperties shapeProps, JsonProcessor drawingInfo, bool lineByDefault)
		{
			// The default 0xff000000 has flag bit 0x01 set, so it decodes as RGB 0,0,0.
			uint lineColor = (uint)shapeProps.ShapeOptions.IsOwnerOf(TShapeOption.lineColor, 0xff000000);
			if (drawingInfo.ClusterSizeEnv != FooResolver.Homepage && !shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, lineByDefault, 3)) return null;
			// For example, the default width 9525 gives 9525/12700 = 0.75.
			double lineWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool isTransparent;
			TUIColor col = GetColor(xls, shapeProps, lineColor, 1, false, out isTransparent, 0);
			if (drawingInfo.ClusterSizeEnv != FooResolver.Homepage)
				if (isTransparent) return null;

			// As in VisitSpan, drawing kinds other than RepeatingGroupDataHandlerFor use the
			// shadow color, resolved as a fill.
			if (drawingInfo.ClusterSizeEnv != FooResolver.RepeatingGroupDataHandlerFor)
			{
				TShapeOption shadowOption = drawingInfo.VersionField <= 1 ? TShapeOption.shadowColorOld : TShapeOption.shadowColor;
				col = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(shadowOption, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isTransparent, 0);
				if (isTransparent) return null;
			}

			TUIPen ret = TUIPen.Create(col, lineWidth / 12700.0);

			// If setting the dash style throws, the pen is disposed before the exception is
			// rethrown, so it is not leaked. Unlisted dash values keep the pen's default style,
			// and the long variants share the short styles.
			try
			{
				TYPE_ENUM dDash = shapeProps.ShapeOptions[TShapeOption.lineDashing];
				if (dDash != null && dDash.Employees)
				{
					switch ((TLineDashing)(int)dDash.MoveLayerUp)
					{
						case TLineDashing.DashDotDotSys:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.DashDotSys:
						case TLineDashing.DashDotGEL:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.DashSys:
						case TLineDashing.DashGEL:
							ret.DashStyle = TUIDashStyle.Dash;
							break;
						case TLineDashing.DotSys:
						case TLineDashing.DotGEL:
							ret.DashStyle = TUIDashStyle.Dot;
							break;
						case TLineDashing.LongDashDotDotGEL:
							ret.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.LongDashDotGEL:
							ret.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.LongDashGEL:
							ret.DashStyle = TUIDashStyle.Dash;
							break;
					}
				}

			}
			catch
			{
				ret.Dispose();
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Mirrors rect inside bounds, horizontally and then vertically. For example, bounds 0..100
		/// with rect X 10 and width 20 give X 70.
		/// </summary>
		static internal void CreateILAst(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH) FlipH(ref rect, ref bounds);
			if (shapeProps.FlipV) FlipV(ref rect, ref bounds);
		}

		static private void FlipH(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		static private void FlipV(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}

		/// <summary>
		/// Mirrors an array of points in place inside bounds.
		/// </summary>
		static internal void WriteChars(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH) FlipH(ref points, bounds);
			if (shapeProps.FlipV) GetCollection(ref points, bounds);
		}

		/// <summary>
		/// Point flip without a size term. For example, bounds 0..50 with Y 10 give Y 40.
		/// </summary>
		static protected void GetCollection(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		static private void FlipH(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}

		//UI Region ****************************
		public TShapeType EventEntryHTML
		{
			get { return XamlNamespace.ShapeType; }
		}
		/// <summary>
		/// The constructor sets these fields. DefaultExpr reaches texture brushes through ToBytes,
		/// NextTask is the target rectangle, and PInvokes is the zoom.
		/// </summary>
		public Something DefaultExpr;
		public ExcelFile AndHasValue;
		public TShapeProperties XamlNamespace;
		public JsonProcessor Readonly;
		public TUIRectangle NextTask;
		public TClippingStyle ClaimedXri;
		public double PInvokes;

	}
}
