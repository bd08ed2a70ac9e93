/*
 * Turns a shape's stored fill and line settings into brushes and pens for drawing. Inflate reads
 * packed shape options and sends them to solid, image or shaded-gradient builders, while
 * CloseElement builds brushes from a TFillStyle object. Both paths use one color decoder for
 * packed 32-bit color values. Those values can point back into the shape's own fill, line or
 * shadow options, so decoding recurses with a depth limit. Gradient stop lists go through
 * ShowMember, which turns simple blends into many eased stops, and the last helpers mirror
 * rectangles and points for flipped shapes.
 */
using FlexCel.Core;
using FlexCel.Render;
using System;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds the drawing target, workbook, shape properties, render state, rectangles, zoom and
	/// flags for one shape. The instance methods only pass these fields on to the static brush and
	/// pen builders, which can also be called directly with explicit arguments.
	/// </summary>
	internal class UserError
	{
		/// <summary>
		/// Graphics target; ParseGlobal hands it to Inflate so texture brushes can take its current
		/// matrix.
		/// </summary>
		[Borrower]
		public IFlxGraphics Archive;

		/// <summary>
		/// Workbook used for palette lookups, color conversion and the PrintBlackAndWhite switch.
		/// </summary>
		[Borrower]
		public ExcelFile SeqNoComparer;

		/// <summary>
		/// Shape properties whose options, fill, line and effects drive every brush and pen built
		/// from this instance; ResolutionUsec also reads from them.
		/// </summary>
		[Borrower]
		public TShapeProperties NullLogger;

		/// <summary>
		/// Render state; a nonzero CommitId makes fills and lines take the shadow color instead of
		/// the shape's own color.
		/// </summary>
		[Borrower]
		public SparkleLogger RunUpgrade;

		/// <summary>
		/// Rectangle the fill is laid out in; ParseGlobal passes it to Inflate.
		/// </summary>
		public TUIRectangle DbLock;

		public readonly TUIRectangle AddressOfRole;

		public TClippingStyle Modulo;

		/// <summary>
		/// Zoom factor, applied to line widths in SessionParam and to texture scaling through
		/// ParseGlobal.
		/// </summary>
		public double NavPage3;

		public bool BreakTargets;

		public bool HTRIGHT;

		public bool GlobalMembers;

		/// <summary>
		/// Copies each argument into a field without validation; option1, option2 and option3 go to
		/// BreakTargets, HTRIGHT and GlobalMembers.
		/// </summary>
		public UserError(IFlxGraphics graphics, ExcelFile workbook, TShapeProperties shapeProps, SparkleLogger renderState, TUIRectangle coords, TUIRectangle originalCoords, double zoom, TClippingStyle clippingStyle, bool option1, bool option2, bool option3)
		{
			Archive = graphics;
			SeqNoComparer = workbook;
			NullLogger = shapeProps;
			RunUpgrade = renderState;
			DbLock = coords;
			AddressOfRole = originalCoords;
			NavPage3 = zoom;
			Modulo = clippingStyle;
			BreakTargets = option1;
			HTRIGHT = option2;
			GlobalMembers = option3;
		}

		/// <summary>
		/// Decodes a packed color and, when opacity is below 1, replaces its alpha with
		/// round(opacity * 255). For 0.5 that is Math.Round(127.5), which rounds to even and gives
		/// 128. Opacity of 1 or more keeps the decoded alpha. depth is passed on unchanged, so
		/// scheme colors that refer back to shape options keep counting toward the recursion limit.
		/// </summary>
		private static TUIColor GetColorWithOpacity(ExcelFile workbook, TShapeProperties shapeProps, uint colorValue, double opacity, bool useWhiteDefault, out bool transparent, int depth)
		{
			TUIColor color = DecodeColor(workbook, shapeProps, colorValue, useWhiteDefault, out transparent, depth);
			if (opacity < 1.0)
			{
				return TUIColor.FromArgb((int)Math.Round(opacity * 255.0), (int)color.R, (int)color.G, (int)color.B);
			}
			return color;
		}

		/// <summary>
		/// Reads the top byte of colorValue as flag bits and picks one decoding. Bit 1 gives direct
		/// RGB, bit 8 an index into a fixed table or the workbook palette, and bit 16 a scheme
		/// color that may refer to other shape options. With none of these set, the low three bytes
		/// are read as RGB. transparent is set false here and no branch changes it.
		/// </summary>
		private static TUIColor DecodeColor(ExcelFile workbook, TShapeProperties shapeProps, uint colorValue, bool useWhiteDefault, out bool transparent, int depth)
		{
			transparent = false;
			int flags = (int)((colorValue & 4278190080u) >> 24);
			if ((flags & 1) != 0)
			{
				// Red comes from the lowest byte, green from the next and blue from the third; low
				// bytes 51, 102 and 153 yield R 51, G 102, B 153.
				return TUIColor.FromArgb((int)colorValue & 255, (int)(colorValue & 65280) >> 8, (int)(colorValue & 16711680) >> 16);
			}
			if ((flags & 8) != 0)
			{
				// Only the low 16 bits select the entry. The fixed cases are tested before the
				// palette, so these values never reach the palette lookup, even when the palette
				// is large enough.
				switch ((int)colorValue & 65535)
				{
				case 0:
					return Colors.Black;
				case 1:
					return Colors.White;
				case 2:
					return Colors.Red;
				case 3:
					return Colors.Lime;
				case 4:
					return Colors.Blue;
				case 5:
					return Colors.Yellow;
				case 6:
					return Colors.Magenta;
				case 7:
					return Colors.Cyan;
				case 64:
					return TUISystemColors.WindowText;
				case 65:
					return TUISystemColors.Window;
				case 73:
					return Colors.Silver;
				case 77:
					return TUISystemColors.WindowText;
				case 78:
					return TUISystemColors.Window;
				case 79:
					return Colors.Black;
				case 80:
					return TUISystemColors.Info;
				case 81:
					return TUISystemColors.InfoText;
				case 32767:
					return TUISystemColors.WindowText;
				}
				// Palette positions start after the first eight fixed entries: an index value of
				// 10 gives palette entry 3, and values up to 7 + ColorPaletteCount are accepted.
				int paletteIndex;
				if ((paletteIndex = ((int)colorValue & 65535) - 7) > 0 && paletteIndex <= workbook.ColorPaletteCount)
				{
					return workbook.GetColorPalette(paletteIndex);
				}
				// An index that matches neither the table nor the palette falls back to white when
				// useWhiteDefault is set, as fill callers do, and to black otherwise, as the pen
				// builder does.
				if (useWhiteDefault)
				{
					return Colors.White;
				}
				return Colors.Black;
			}
			if ((flags & 16) != 0)
			{
				return DecodeSchemeColor(workbook, shapeProps, colorValue, depth);
			}
			return TUIColor.FromArgb((int)colorValue & 255, (int)(colorValue & 65280) >> 8, (int)(colorValue & 16711680) >> 16);
		}

		/// <summary>
		/// Maps indexes 0 through 19 to platform system colors. Any other value, including 20,
		/// which DecodeSchemeColor can pass, gives TUIColor.Empty.
		/// </summary>
		private static TUIColor GetSystemColor(long index)
		{
			switch (index)
			{
			case 0L:
				return TUISystemColors.Control;
			case 1L:
				return TUISystemColors.WindowText;
			case 2L:
				return TUISystemColors.Menu;
			case 3L:
				return TUISystemColors.Highlight;
			case 4L:
				return TUISystemColors.HighlightText;
			case 5L:
				return TUISystemColors.ActiveCaptionText;
			case 6L:
				return TUISystemColors.ActiveCaption;
			case 7L:
				return TUISystemColors.ControlLight;
			case 8L:
				return TUISystemColors.ControlDark;
			case 9L:
				return TUISystemColors.ControlText;
			case 10L:
				return TUISystemColors.GrayText;
			case 11L:
				return TUISystemColors.InactiveCaption;
			case 12L:
				return TUISystemColors.InactiveCaptionText;
			case 13L:
				return TUISystemColors.Info;
			case 14L:
				return TUISystemColors.InfoText;
			case 15L:
				return TUISystemColors.MenuText;
			case 16L:
				return TUISystemColors.ScrollBar;
			case 17L:
				return TUISystemColors.Window;
			case 18L:
				return TUISystemColors.WindowFrame;
			case 19L:
				return TUISystemColors.ControlLightLight;
			default:
				return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds and clamps to the 0..255 byte range, so 250 + 10 gives 255 and 5 - 10 gives 0.
		/// </summary>
		private static int ClampAdd(int value, int amount)
		{
			int num = value + amount;
			if (num < 0)
			{
				num = 0;
			}
			if (num > 255)
			{
				num = 255;
			}
			return num;
		}

		/// <summary>
		/// Shifts red, green and blue by the same amount and keeps alpha; each channel clamps on
		/// its own.
		/// </summary>
		private static TUIColor AddToColor(TUIColor color, int amount)
		{
			return TUIColor.FromArgb((int)color.A, ClampAdd(color.R, amount), ClampAdd(color.G, amount), ClampAdd(color.B, amount));
		}

		private static TUIColor AddToColorChannels(TUIColor color, int red, int green, int blue)
		{
			return TUIColor.FromArgb((int)color.A, ClampAdd(color.R, red), ClampAdd(color.G, green), ClampAdd(color.B, blue));
		}

		/// <summary>
		/// Multiplies, truncates toward zero and clamps to 0..255: 200 * 0.5 gives 100 and 100 *
		/// 3.0 gives 255.
		/// </summary>
		private static int ClampMultiply(int value, double factor)
		{
			int num = (int)((double)value * factor);
			if (num < 0)
			{
				return 0;
			}
			if (num > 255)
			{
				return 255;
			}
			return num;
		}

		/// <summary>
		/// Scales each channel toward 0 by factor and keeps alpha; with factor 128/255 a red of 200
		/// becomes 100.
		/// </summary>
		private static TUIColor Darken(TUIColor color, double factor)
		{
			return TUIColor.FromArgb((int)color.A, ClampMultiply(color.R, factor), ClampMultiply(color.G, factor), ClampMultiply(color.B, factor));
		}

		/// <summary>
		/// Scales the distance to 255 instead of the channel itself, so a smaller factor lightens
		/// more: a channel of 55 becomes 255 - (int)(200 * 0.6) = 135 with 0.6, and 95 with 0.8.
		/// </summary>
		private static TUIColor Lighten(TUIColor color, double factor)
		{
			return TUIColor.FromArgb((int)color.A, 255 - ClampMultiply(255 - color.R, factor), 255 - ClampMultiply(255 - color.G, factor), 255 - ClampMultiply(255 - color.B, factor));
		}

		/// <summary>
		/// Builds a color in three stages. The low byte picks a base: a system color, one of the
		/// shape's fill, line or shadow colors, or an embedded RGB. Bits 8 to 11 pick an adjustment
		/// whose amount is the byte in bits 16 to 23, and bits 13 and 14 apply inversions last.
		/// Shape options are read back through GetColorWithOpacity with depth + 1. Past depth 20
		/// the result is TUIColor.Empty, which stops options that refer to each other from
		/// recursing forever.
		/// </summary>
		private static TUIColor DecodeSchemeColor(ExcelFile workbook, TShapeProperties shapeProps, long value, int depth)
		{
			if (depth > 20)
			{
				return TUIColor.Empty;
			}
			// Values up to 20 are plain system color indexes with no adjustment.
			if (value <= 20)
			{
				return GetSystemColor(value);
			}
			TUIColor color = TUIColor.Empty;
			if ((value & 255) <= 20)
			{
				color = GetSystemColor(value & 255);
			}
			// Bit 15 replaces any system base with gray; the low-byte switch below can still
			// override it.
			if ((value & 32768) != 0L)
			{
				color = Colors.Gray;
			}
			int num = (int)((value & 16711680) >> 16);
			// These cases read base colors from the shape's own options, all with useWhiteDefault
			// true. Low-byte values not listed keep the base chosen above, which is TUIColor.Empty
			// if nothing set it.
			switch (value & 255)
			{
			case 240L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out var _, depth + 1);
				break;
			// Takes the line color when AsBool on fNoLineDrawDash returns true, which is its
			// default here; otherwise it falls back to the fill color.
			case 241L:
			{
				if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
				{
					color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out var _, depth + 1);
					break;
				}
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 8421504L), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1.0), true, out var _, depth + 1);
				break;
			}
			case 242L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1.0), true, out var _, depth + 1);
				break;
			case 243L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.shadowColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1.0), true, out var _, depth + 1);
				break;
			case 245L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1.0), true, out var _, depth + 1);
				break;
			case 246L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0L), 1.0, true, out var _, depth + 1);
				break;
			case 247L:
				color = GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0L), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0), true, out var _, depth + 1);
				break;
			// An embedded RGB: red from bits 8 to 15, green from bits 16 to 23 and blue from bits
			// 24 to 31 of the value.
			case 255L:
				color = TUIColor.FromArgb((int)((value & 65280) >> 8), (int)((value & 16711680) >> 16), (int)((value & 4278190080u) >> 24));
				break;
			}
			// Worked example: a value with low byte 240, bits 8 to 11 equal to 1 and 128 in bits
			// 16 to 23 takes the fill color and darkens it by 128/255, so a red of 200 becomes
			// 100. Adjustment codes not listed leave the base unchanged.
			switch (value & 3840)
			{
			case 256L:
				color = Darken(color, (double)num / 255.0);
				break;
			case 512L:
				color = Lighten(color, (double)num / 255.0);
				break;
			case 768L:
				color = AddToColor(color, num);
				break;
			case 1024L:
				color = AddToColor(color, -num);
				break;
			case 1280L:
				// Uses n as a gray base and takes the current color from it channel by channel,
				// clamping each at 0.
				color = AddToColorChannels(TUIColor.FromArgb(num, num, num), -color.R, -color.G, -color.B);
				break;
			// Compares each channel with the amount: channels below it become 0 and the rest 255.
			// With amount 128, R 100, G 200, B 128 becomes 0, 255, 255.
			case 1536L:
			{
				int num2 = ((color.R < num) ? 0 : 255);
				int num3 = ((color.G < num) ? 0 : 255);
				int num4 = ((color.B < num) ? 0 : 255);
				color = TUIColor.FromArgb((int)color.A, num2, num3, num4);
				break;
			}
			}
			// Flips the top bit of each channel, so 100 becomes 228 and 200 becomes 72. Only RGB
			// is passed on, so the base's alpha is not carried into this step or the next.
			if ((value & 16384) != 0L)
			{
				color = TUIColor.FromArgb(color.R ^ 128, color.G ^ 128, color.B ^ 128);
			}
			// Full inversion to 255 minus each channel; when both bits are set it runs after the
			// flip above.
			if ((value & 8192) != 0L)
			{
				color = TUIColor.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
			}
			return color;
		}

		/// <summary>
		/// Returns the negation of value when the render state's CommitId is nonzero, and true
		/// otherwise, whatever value is.
		/// </summary>
		protected bool JoinStrings(bool value)
		{
			if ((int)RunUpgrade.CommitId != 0)
			{
				return !value;
			}
			return true;
		}

		/// <summary>
		/// Folds a blend of n stops around a focus point into 2n - 1 stops. The stops are reversed
		/// and squeezed into 0..focus, then copied mirrored into focus..1. For A at 0 and B at 1
		/// with focus 0.5, the result is B at 0, A at 0.5, B at 1. When i reaches n - 1, both
		/// writes hit the middle index with the same stop.
		/// </summary>
		private static TUIColorBlend MirrorBlend(TUIColorBlend blend, double focus)
		{
			int count = blend.Count;
			TUIColorBlend tUIColorBlend = new TUIColorBlend(count * 2 - 1);
			for (int i = 0; i < count; i++)
			{
				tUIColorBlend[i] = new TUIGradientStop((1.0 - blend[count - i - 1].Position) * focus, blend[count - 1 - i].Color);
				tUIColorBlend[count * 2 - 2 - i] = new TUIGradientStop(focus + blend[count - i - 1].Position * (1.0 - focus), blend[count - 1 - i].Color);
			}
			return tUIColorBlend;
		}

		/// <summary>
		/// Turns the fillShadeColors bytes into a blend. After a six-byte header, each eight-byte
		/// entry holds a packed color at its start. Its position is the 16-bit value read at offset
		/// 5 of the entry, divided by 256. A 22-byte array gives (22 - 6) / 8 = 2 stops; a null or
		/// empty array gives none.
		/// </summary>
		private static TUIColorBlend BuildShadeBlend(ExcelFile workbook, TShapeProperties shapeProps, byte[] shadeColors, double startOpacity, double endOpacity, byte[] stopAlpha, double focus, bool invert, bool mirrorSide, TUIColor startColor, TUIColor endColor, bool reverse)
		{
			int count = 0;
			if (shadeColors != null && shadeColors.Length != 0)
			{
				count = (shadeColors.Length - 6) / 8;
			}
			TUIColorBlend tUIColorBlend = new TUIColorBlend(count);
			int offset = 6;
			for (int i = 0; i < count; i++)
			{
				double opacity;
				// Per-stop alpha is used only when its length equals the stop count; otherwise
				// opacity is interpolated from startOpacity to endOpacity. With a single stop this
				// is 0/0, which gives NaN. Since NaN < 1.0 is false, GetColorWithOpacity then
				// keeps the decoded alpha.
				if (stopAlpha != null && stopAlpha.Length == count)
				{
					opacity = (double)(int)stopAlpha[i] / 255.0;
				}
				else
				{
					opacity = (endOpacity - startOpacity) * (double)i / ((double)count - 1.0) + startOpacity;
				}
				TUIColor color = GetColorWithOpacity(workbook, shapeProps, BitConverter.ToUInt32(shadeColors, offset), opacity, true, out var _, 0);
				double position = (double)(int)BitConverter.ToUInt16(shadeColors, offset + 5) / 256.0;
				// Reversed blends write stop i at count - 1 - i with position 1 - p, so ascending
				// input stays ascending: positions 0.2 and 0.9 become 0.1 and 0.8.
				if (reverse)
				{
					tUIColorBlend[count - 1 - i] = new TUIGradientStop(1.0 - position, color);
				}
				else
				{
					tUIColorBlend[i] = new TUIGradientStop(position, color);
				}
				offset += 8;
			}
			// With invert set, the end and start colors are passed to EnsureMinimumAndMaximum the
			// other way round, before InvertColorBlend runs.
			TUIColor minColor = (invert ? endColor : startColor);
			TUIColor maxColor = (invert ? startColor : endColor);
			tUIColorBlend.EnsureMinimumAndMaximum(minColor, maxColor);
			if (invert)
			{
				tUIColorBlend.InvertColorBlend();
			}
			// A focus of exactly 0 or 1 leaves the blend as it is. In between, the blend is
			// mirrored at focus when mirrorSide and invert differ, and at 1 - focus when they
			// agree.
			if (focus > 0.0 && focus < 1.0)
			{
				bool flag = mirrorSide;
				if (invert)
				{
					flag = !flag;
				}
				double mirrorFocus = (flag ? focus : (1.0 - focus));
				tUIColorBlend = MirrorBlend(tUIColorBlend, mirrorFocus);
			}
			return tUIColorBlend;
		}

		/// <summary>
		/// Builds a gradient brush from the shape's shade options. It settles the fill rectangle
		/// and decodes both colors, then normalizes angle and focus, which decide whether the
		/// colors are swapped and the blend mirrored. ShadeCenter and ShadeShape get a path brush;
		/// the other shade types get a linear brush. Returns null when the rectangle has no area.
		/// </summary>
		internal static TUIBrush DecompileNodes(ExcelFile workbook, TShapeProperties shapeProps, TUIRectangle coords, TFillType fillType)
		{
			TUIRectangle fillRect = coords;
			// When this option flag reads true, the fill area comes from the four fillRect options
			// instead of coords. All four default to 0, so missing values give an empty rectangle
			// and a null brush.
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				fillRect = TUIRectangle.FromLTRB(shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}
			if (fillRect.Width <= 0.0 || fillRect.Height <= 0.0)
			{
				return null;
			}
			double foreOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0);
			// Black-and-white printing forces both colors to white. An unset color reads as
			// uint.MaxValue, whose top byte has bit 1 set, so DecodeColor takes its direct RGB
			// branch and yields 255, 255, 255.
			TUIColor foreColor = (workbook.PrintBlackAndWhite ? Colors.White : GetColorWithOpacity(workbook, shapeProps, shapeProps.ShapeOptions.ReadAssembly(TShapeOption.fillColor, uint.MaxValue), foreOpacity, true, out var _, 0));
			double backOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1.0);
			TUIColor backColor = (workbook.PrintBlackAndWhite ? Colors.White : GetColorWithOpacity(workbook, shapeProps, shapeProps.ShapeOptions.ReadAssembly(TShapeOption.fillBackColor, uint.MaxValue), backOpacity, true, out var _, 0));
			bool isPathShade = fillType == TFillType.ShadeCenter || fillType == TFillType.ShadeShape;
			// Path shades ignore the angle. Other shade types bring it into the open range
			// -360..360 and keep its sign: 450 becomes 90 and -450 becomes -90.
			double angle = (isPathShade ? 0.0 : shapeProps.ShapeOptions.As1616(TShapeOption.fillAngle, 0.0));
			while (angle <= -360.0)
			{
				angle += 360.0;
			}
			while (angle >= 360.0)
			{
				angle -= 360.0;
			}
			// Focus is an integer percentage, clamped to -100..100 and turned into a 0..1 point.
			// 50 gives 0.5. -50 becomes 50, toggles swapColors and mirrorSide, and also gives 0.5.
			// 0 gives 1, which is reset to 0 with swapColors toggled. 100 gives 0 with no toggle.
			double focus = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			// Linear shades start swapped and path shades do not; each toggle below flips this.
			bool swapColors = !isPathShade;
			bool mirrorSide = false;
			if (focus < -100.0)
			{
				focus = -100.0;
			}
			if (focus > 100.0)
			{
				focus = 100.0;
			}
			if (focus < 0.0)
			{
				focus += 100.0;
				swapColors = !swapColors;
				mirrorSide = !mirrorSide;
			}
			focus = 1.0 - focus / 100.0;
			if (focus >= 1.0)
			{
				focus = 0.0;
				swapColors = !swapColors;
			}
			// A negative angle flips the swap once more, checked after normalization.
			if (angle < 0.0)
			{
				swapColors = !swapColors;
			}
			if (swapColors)
			{
				SwapColors(ref foreOpacity, ref foreColor, ref backOpacity, ref backColor);
			}
			// The shade entries and optional per-stop alpha feed BuildShadeBlend. ignoreRotation
			// stays true, so GetGradientAngle below returns its angle unchanged.
			byte[] shadeColors = shapeProps.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] gradientStopAlpha = shapeProps.ShapeOptions.GetGradientStopAlpha();
			bool ignoreRotation = true;
			if (fillType == TFillType.ShadeCenter)
			{
				double toLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0.0);
				double toTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0.0);
				// The center is placed inside coords, not fillRect, at the fractions fillToLeft
				// and fillToTop: coords at left 10 with width 200 and fillToLeft 0.5 put it at x
				// 110.
				TPointF center = new TPointF(coords.Left + toLeft * coords.Width, coords.Top + toTop * coords.Height);
				TUIPathGradientBrush centerBrush = TUIPathGradientBrush.TestDropDups(true, fillRect, center);
				centerBrush.CenterColor = foreColor;
				centerBrush.SurroundColor = backColor;
				// A custom blend is built only when shade entries exist or focus is nonzero.
				// Otherwise a plain eased gradient runs from the surround (back) color to the
				// center (fore) color.
				if ((shadeColors != null && shadeColors.Length != 0) || focus != 0.0)
				{
					centerBrush.InterpolationColors = ShowMember(BuildShadeBlend(workbook, shapeProps, shadeColors, foreOpacity, backOpacity, gradientStopAlpha, focus, swapColors, mirrorSide, foreColor, backColor, isPathShade));
					return centerBrush;
				}
				centerBrush.InterpolationColors = CreateSmoothGradient(backColor, foreColor, 0.0, 1.0);
				return centerBrush;
			}
			if (fillType == TFillType.ShadeShape)
			{
				double toLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0.0);
				double toTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0.0);
				TPointF center = new TPointF(coords.Left + toLeft * coords.Width, coords.Top + toTop * coords.Height);
				TUIPathGradientBrush shapeBrush = TUIPathGradientBrush.TestDropDups(true, fillRect, center);
				shapeBrush.CenterColor = foreColor;
				shapeBrush.SurroundColor = backColor;
				// Unlike ShadeCenter, black-and-white printing skips the custom blend here and
				// uses the plain eased gradient.
				if (!workbook.PrintBlackAndWhite && ((shadeColors != null && shadeColors.Length != 0) || focus != 0.0))
				{
					shapeBrush.InterpolationColors = ShowMember(BuildShadeBlend(workbook, shapeProps, shadeColors, foreOpacity, backOpacity, gradientStopAlpha, focus, swapColors, mirrorSide, foreColor, backColor, isPathShade));
					return shapeBrush;
				}
				shapeBrush.InterpolationColors = CreateSmoothGradient(backColor, foreColor, 0.0, 1.0);
				return shapeBrush;
			}
			// The brush angle is -angle - 90, so 0 becomes -90 and 90 becomes -180. Only
			// ShadeScale passes true as Create's last argument.
			double brushAngle = GetGradientAngle(shapeProps, ignoreRotation, 0.0 - angle - 90.0);
			TUILinearGradientBrush tUILinearGradientBrush = TUILinearGradientBrush.Create(fillRect, foreColor, backColor, brushAngle, fillType == TFillType.ShadeScale);
			if ((shadeColors != null && shadeColors.Length != 0) || focus != 0.0)
			{
				tUILinearGradientBrush.InterpolationColors = ShowMember(BuildShadeBlend(workbook, shapeProps, shadeColors, foreOpacity, backOpacity, gradientStopAlpha, focus, swapColors, mirrorSide, foreColor, backColor, isPathShade));
				return tUILinearGradientBrush;
			}
			// Without custom stops the linear brush eases from the fore color to the back color,
			// the reverse of the path brushes above.
			tUILinearGradientBrush.InterpolationColors = CreateSmoothGradient(foreColor, backColor, 0.0, 1.0);
			return tUILinearGradientBrush;
		}

		/// <summary>
		/// Shape rotation is subtracted only when the gradient does not rotate with the shape, and
		/// it is negated when exactly one flip is set. Angle 45, rotation 30 and FlipH alone give
		/// 45 + 30 = 75. A null shapeProps returns the angle unchanged.
		/// </summary>
		private static double GetGradientAngle(TShapeProperties shapeProps, bool rotateWithShape, double angle)
		{
			if (shapeProps != null && !rotateWithShape)
			{
				double rotation = shapeProps.ShapeOptions.As1616(TShapeOption.Rotation, 0.0);
				if (shapeProps.FlipH ^ shapeProps.FlipV)
				{
					rotation = 0.0 - rotation;
				}
				return angle - rotation;
			}
			return angle;
		}

		/// <summary>
		/// Swaps the colors and the opacities together, so each opacity stays with its color.
		/// </summary>
		private static void SwapColors(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
		{
			TUIColor tUIColor = color1;
			color1 = color2;
			color2 = tUIColor;
			double opacity = opacity2;
			opacity2 = opacity1;
			opacity1 = opacity;
		}

		/// <summary>
		/// Loads the fill image through the shape properties and returns it with its drawn size and
		/// attributes. The size is the zoomed stored size, or the image's own size in points when
		/// either zoomed value is zero. Pattern fills recolor the image with the back and fore
		/// colors, both at the fill opacity; other fills get a transparency attribute only below
		/// opacity 1. Returns null without a stream. The image and attributes are not disposed
		/// here; VisitConstant disposes them.
		/// </summary>
		internal static TUIImage Rounding(ExcelFile workbook, TShapeProperties shapeProps, TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height, double zoom)
		{
			using (Stream stream = shapeProps.OnEveryDay(workbook, fillType, false, out imageAttributes, out width, out height))
			{
				if (stream == null)
				{
					return null;
				}
				TUIImage result = TUIImage.FromStream(stream);
				height *= zoom;
				width *= zoom;
				if (width == 0.0 || height == 0.0)
				{
					width = result.WidthInPoints;
					height = result.HeightInPoints;
				}
				double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0);
				if (fillType == TFillType.Pattern)
				{
					TUIColor backColor = GetColorWithOpacity(workbook, shapeProps, shapeProps.ShapeOptions.ReadAssembly(TShapeOption.fillBackColor, uint.MaxValue), opacity, true, out var _, 0);
					TUIColor foreColor = GetColorWithOpacity(workbook, shapeProps, shapeProps.ShapeOptions.ReadAssembly(TShapeOption.fillColor, uint.MaxValue), opacity, true, out var _, 0);
					TUIImageAttributes.ColorImage(ref imageAttributes, backColor, foreColor);
				}
				else if (opacity < 1.0)
				{
					TUIImageAttributes.MakeTransparent(ref imageAttributes, opacity);
				}
				return result;
			}
		}

		/// <summary>
		/// Turns a pattern, texture or picture fill into a texture brush. The loaded image becomes
		/// a texture bitmap with its attributes, is sized by MyHandler and is bound to the
		/// graphics' current matrix. The finally block disposes the source image and attributes on
		/// every path, including the early null return.
		/// </summary>
		internal static TUIBrush VisitConstant(IFlxGraphics graphics, ExcelFile workbook, TShapeProperties shapeProps, TFillType fillType, TUIRectangle coords, double zoom)
		{
			TUIImage tUIImage = null;
			TUIImageAttributes tUIImageAttributes = null;
			try
			{
				tUIImage = Rounding(workbook, shapeProps, fillType, out tUIImageAttributes, out var _, out var _, zoom);
				if (tUIImage == null)
				{
					return null;
				}
				// The texture bitmap is disposed when this block ends, after
				// TUITextureBrush.Create has returned.
				using (TUIImage tUIImage2 = tUIImage.GetTextureBitmap(tUIImageAttributes))
				{
					double[] array = MyHandler(fillType, ref coords, zoom, tUIImage2);
					return TUITextureBrush.Create(tUIImage2, array, graphics.GetMatrix());
				}
			}
			finally
			{
				tUIImage?.Dispose();
				tUIImageAttributes?.Dispose();
			}
		}

		/// <summary>
		/// Fills a six-element array: elements 0 and 3 get horizontal and vertical factors, 4 and 5
		/// the rectangle's left and top, and 1 and 2 stay 0. A picture is stretched to the
		/// rectangle, so coords of 200 by 100 with a 50 by 25 image give 4 and 4. Other fill types
		/// use zoom for both factors. A picture with any zero or negative size falls back to 1.
		/// coords is passed by ref but not changed.
		/// </summary>
		public static double[] MyHandler(TFillType fillType, ref TUIRectangle coords, double zoom, TUIImage image)
		{
			double[] array = new double[6];
			array[4] = coords.Left;
			array[5] = coords.Top;
			if (fillType == TFillType.Picture && image.Width > 0.0 && image.Height > 0.0 && coords.Height > 0.0 && coords.Width > 0.0)
			{
				array[0] = coords.Width / image.Width;
				array[3] = coords.Height / image.Height;
			}
			else if (fillType != TFillType.Picture)
			{
				array[0] = zoom;
				array[3] = zoom;
			}
			else
			{
				array[0] = 1.0;
				array[3] = 1.0;
			}
			return array;
		}

		/// <summary>
		/// Builds a solid brush from the fill color, or from the shadow color when CommitId is
		/// nonzero, and then applies the color variation. Returns null when the color is reported
		/// transparent or when the variation is CurrentLine. The fill color's transparency is
		/// checked only when CommitId is not AllowOverflow; the shadow color's is always checked.
		/// </summary>
		internal static TUIBrush TaggedWarning(ExcelFile workbook, TShapeProperties shapeProps, SparkleLogger renderState, ScopeEncoder colorVariation)
		{
			double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1.0);
			bool transparent = false;
			TUIColor tUIColor = (workbook.PrintBlackAndWhite ? Colors.White : GetColorWithOpacity(workbook, shapeProps, shapeProps.ShapeOptions.ReadAssembly(TShapeOption.fillColor, uint.MaxValue), opacity, true, out transparent, 0));
			if (renderState.CommitId != PatternMatcher.AllowOverflow && transparent)
			{
				return null;
			}
			if ((int)renderState.CommitId != 0)
			{
				tUIColor = GetShadowColor(workbook, shapeProps, renderState, out transparent);
				if (transparent)
				{
					return null;
				}
			}
			if (!ApplyColorVariation(ref tUIColor, colorVariation))
			{
				return null;
			}
			return TUISolidBrush.Create(tUIColor);
		}

		/// <summary>
		/// Prefers an outer shadow effect's color and reports it transparent when its alpha is 0.
		/// Otherwise it reads shadowColor when Variant10 is at most 1 and shadowHighlight above
		/// that, with the shadow opacity.
		/// </summary>
		private static TUIColor GetShadowColor(ExcelFile workbook, TShapeProperties shapeProps, SparkleLogger renderState, out bool transparent)
		{
			if (shapeProps.ShapeEffects != null && shapeProps.ShapeEffects.HasOuterShadowEffect())
			{
				TUIColor tUIColor = shapeProps.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(workbook);
				transparent = tUIColor.A == 0;
				return tUIColor;
			}
			TShapeOption option = ((renderState.Variant10 <= 1) ? TShapeOption.shadowColor : TShapeOption.shadowHighlight);
			return GetColorWithOpacity(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(option, 8421504L), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1.0), true, out transparent, 0);
		}

		/// <summary>
		/// Returns false only for CurrentLine, which callers turn into a null brush. Smaller
		/// factors have a stronger effect, so IgnoredObject (0.6) is lighter than TextResource
		/// (0.8), and DoKeywordRole (0.6) is darker than Invite (0.8). Any other value, such as
		/// TrackingList, leaves the color unchanged.
		/// </summary>
		private static bool ApplyColorVariation(ref TUIColor color, ScopeEncoder colorVariation)
		{
			switch (colorVariation)
			{
			case ScopeEncoder.CurrentLine:
				return false;
			case ScopeEncoder.IgnoredObject:
				color = Lighten(color, 0.6);
				break;
			case ScopeEncoder.TextResource:
				color = Lighten(color, 0.8);
				break;
			case ScopeEncoder.DoKeywordRole:
				color = Darken(color, 0.6);
				break;
			case ScopeEncoder.Invite:
				color = Darken(color, 0.8);
				break;
			}
			return true;
		}

		/// <summary>
		/// Same as SetSize(false).
		/// </summary>
		internal TUIBrush RouteExecuting()
		{
			return SetSize(false);
		}

		/// <summary>
		/// TrackingList is not handled by ApplyColorVariation, so colors stay as decoded.
		/// </summary>
		internal TUIBrush SetSize(bool noFillByDefault)
		{
			return ParseGlobal(noFillByDefault, ScopeEncoder.TrackingList);
		}

		/// <summary>
		/// Passes the stored graphics, workbook, coordinates, shape properties, render state and
		/// zoom to Inflate.
		/// </summary>
		internal TUIBrush ParseGlobal(bool noFillByDefault, ScopeEncoder colorVariation)
		{
			return Inflate(Archive, SeqNoComparer, DbLock, NullLogger, RunUpgrade, NavPage3, noFillByDefault, colorVariation);
		}

		/// <summary>
		/// Chooses the fill builder. A ShapeFill on the shape wins: no fill gives null, a nonzero
		/// CommitId gives a TaggedWarning brush, and otherwise CloseElement runs. Without a
		/// ShapeFill, an option flag is checked; then, with CommitId 0, the fillType option selects
		/// an image or gradient builder. Every other case, including unlisted fill types, ends in a
		/// solid brush from TaggedWarning.
		/// </summary>
		protected static TUIBrush Inflate(IFlxGraphics graphics, ExcelFile workbook, TUIRectangle coords, TShapeProperties shapeProps, SparkleLogger renderState, double zoom, bool noFillByDefault, ScopeEncoder colorVariation)
		{
			if (shapeProps.ShapeOptions == null)
			{
				return null;
			}
			if (shapeProps.ShapeFill != null)
			{
				if (!shapeProps.ShapeFill.HasFill)
				{
					return null;
				}
				if ((int)renderState.CommitId != 0)
				{
					return TaggedWarning(workbook, shapeProps, renderState, colorVariation);
				}
				TFillStyle fill = shapeProps.ShapeFill.GetFill(workbook);
				return CloseElement(coords, graphics, workbook, fill, zoom, colorVariation, shapeProps);
			}
			// The flag is checked only when CommitId is 0, or when it is Restart and
			// noFillByDefault is false. Its default is !noFillByDefault, so with noFillByDefault
			// true and CommitId 0, a shape that does not set the flag gets no fill.
			if ((int)renderState.CommitId == 0 || (renderState.CommitId == PatternMatcher.Restart && !noFillByDefault))
			{
				if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !noFillByDefault, 4))
				{
					return null;
				}
			}
			if ((int)renderState.CommitId == 0)
			{
				int fillTypeValue = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)fillTypeValue)
				{
				case TFillType.Pattern:
				case TFillType.Texture:
				case TFillType.Picture:
					return VisitConstant(graphics, workbook, shapeProps, (TFillType)fillTypeValue, coords, zoom);
				case TFillType.Shade:
				case TFillType.ShadeCenter:
				case TFillType.ShadeShape:
				case TFillType.ShadeScale:
				case TFillType.ShadeTitle:
					return DecompileNodes(workbook, shapeProps, coords, (TFillType)fillTypeValue);
				}
			}
			return TaggedWarning(workbook, shapeProps, renderState, colorVariation);
		}

		/// <summary>
		/// Same as CloseElement with TrackingList, so colors are used as stored.
		/// </summary>
		public static TUIBrush FromAll(TUIRectangle coords, IFlxGraphics graphics, ExcelFile workbook, TFillStyle fill, double zoom, TShapeProperties shapeProps)
		{
			return CloseElement(coords, graphics, workbook, fill, zoom, ScopeEncoder.TrackingList, shapeProps);
		}

		/// <summary>
		/// Builds a brush from a fill style object. Solid, gradient, picture and pattern fills each
		/// get their own brush type; null, no fill, group fills and unknown types give null.
		/// Black-and-white printing makes solid fills and gradients plain white, makes pictures
		/// grayscale, and draws patterns black on white.
		/// </summary>
		public static TUIBrush CloseElement(TUIRectangle coords, IFlxGraphics graphics, ExcelFile workbook, TFillStyle fill, double zoom, ScopeEncoder colorVariation, TShapeProperties shapeProps)
		{
			if (fill == null)
			{
				return null;
			}
			TFillStyleType fillStyleType = fill.FillStyleType;
			switch (fillStyleType)
			{
			case TFillStyleType.NoFill:
				return null;
			case TFillStyleType.Solid:
			{
				TUIColor tUIColor = (workbook.PrintBlackAndWhite ? Colors.White : ((TSolidFill)fill).Color.ToColor(workbook));
				if (!ApplyColorVariation(ref tUIColor, colorVariation))
				{
					return null;
				}
				return TUISolidBrush.Create(tUIColor);
			}
			case TFillStyleType.Gradient:
			{
				if (workbook.PrintBlackAndWhite)
				{
					return TUISolidBrush.Create(Colors.White);
				}
				// Gradients need a non-empty rectangle and at least one stop; color variation is
				// not applied to gradient colors.
				if (coords.Width == 0.0 || coords.Height == 0.0)
				{
					return null;
				}
				TGradientFill tGradientFill = (TGradientFill)fill;
				TUIRectangle tUIRectangle = coords;
				TDrawingGradientStop[] gradientStops = tGradientFill.GradientStops;
				if (gradientStops == null || gradientStops.Length < 1)
				{
					return null;
				}
				if (tGradientFill.GradientDef is TDrawingLinearGradient tDrawingLinearGradient)
				{
					TUIColor startColor = gradientStops[0].Color.ToColor(workbook);
					TUIColor endColor = gradientStops[gradientStops.Length - 1].Color.ToColor(workbook);
					// The angle, after removing shape rotation when the gradient does not rotate
					// with the shape, is reduced modulo 360. Stops go through BuildBlend and
					// ShowMember only when HasInterpolationColors says so; otherwise the first and
					// last stop colors are eased directly.
					double angle = FlxUtils.MathMod(GetGradientAngle(shapeProps, tGradientFill.RotateWithShape, tDrawingLinearGradient.Angle), 360.0);
					TUILinearGradientBrush tUILinearGradientBrush = TUILinearGradientBrush.Create(tUIRectangle, startColor, endColor, angle, tDrawingLinearGradient.Scaled);
					tUILinearGradientBrush.InterpolationColors = (TUIColorBlend.HasInterpolationColors(gradientStops) ? ShowMember(BuildBlend(gradientStops, workbook, false, startColor, endColor)) : CreateSmoothGradient(startColor, endColor, 0.0, 1.0));
					return tUILinearGradientBrush;
				}
				// Any non-linear gradient becomes a path brush, rectangular unless the path type
				// is Circle. Its center is coords' top-left unless FillToRect is set; then
				// FillToRect's left and top fractions move the center inside coords.
				bool rectangularPath = true;
				TDrawingPathGradient tDrawingPathGradient = tGradientFill.GradientDef as TDrawingPathGradient;
				if (tDrawingPathGradient != null)
				{
					rectangularPath = tDrawingPathGradient.Path != TPathShadeType.Circle;
				}
				TPointF pt = new TPointF(coords.Left, coords.Top);
				if (tDrawingPathGradient != null)
				{
					TDrawingRelativeRect? fillToRect = tDrawingPathGradient.FillToRect;
					if (fillToRect.HasValue)
					{
						double left = fillToRect.Value.Left;
						double top = fillToRect.Value.Top;
						pt = new TPointF(coords.Left + coords.Width * left, coords.Top + coords.Height * top);
					}
				}
				TUIPathGradientBrush tUIPathGradientBrush = TUIPathGradientBrush.TestDropDups(rectangularPath, tUIRectangle, pt);
				TUIColor firstColor = gradientStops[0].Color.ToColor(workbook);
				TUIColor lastColor = gradientStops[gradientStops.Length - 1].Color.ToColor(workbook);
				// Path stops are reversed through BuildBlend, with the last stop color given as
				// the minimum and the first as the maximum.
				tUIPathGradientBrush.InterpolationColors = ShowMember(BuildBlend(gradientStops, workbook, true, lastColor, firstColor));
				return tUIPathGradientBrush;
			}
			case TFillStyleType.Blip:
			{
				// The picture data is decoded, turned into a texture bitmap with the alpha
				// attributes and, in black-and-white printing, made grayscale. Tiled fills use
				// zoom scaling through MyHandler; other fill modes are stretched to coords.
				TBlipFill tBlipFill = (TBlipFill)fill;
				using (TUIImage tUIImage = LoadImage(tBlipFill.Blip.PictureData))
				{
					if (tUIImage == null)
					{
						return null;
					}
					using (TUIImageAttributes tUIImageAttributes = GetBlipImageAttributes(tBlipFill.Blip.SpaRoom4))
					using (TUIImage tUIImage2 = tUIImage.GetTextureBitmap(tUIImageAttributes))
					{
						TUIImage tUIImage3 = (workbook.PrintBlackAndWhite ? tUIImage2.ConvertToGrayscale() : tUIImage2);
						try
						{
							double[] imageAttributes = MyHandler((tBlipFill.FillMode is TBlipFillTile) ? TFillType.Texture : TFillType.Picture, ref coords, zoom, tUIImage3);
							return TUITextureBrush.Create(tUIImage3, imageAttributes, graphics.GetMatrix());
						}
						finally
						{
							// Only the grayscale copy is disposed here; the texture bitmap and
							// source image are released by their using blocks.
							if (tUIImage3 != null && tUIImage3 != tUIImage2)
							{
								tUIImage3.Dispose();
							}
						}
					}
				}
			}
			case TFillStyleType.Pattern:
			{
				TPatternFill tPatternFill = (TPatternFill)fill;
				TUIColor fgColor = (workbook.PrintBlackAndWhite ? Colors.Black : tPatternFill.FgColor.ToColor(workbook));
				TUIColor bgColor = (workbook.PrintBlackAndWhite ? Colors.White : tPatternFill.BgColor.ToColor(workbook));
				return TUIHatchBrush.Create(GetHatchStyle(tPatternFill.Pattern), fgColor, bgColor);
			}
			case TFillStyleType.Group:
				return null;
			default:
				return null;
			}
		}

		/// <summary>
		/// Multiplies the alpha of every AlphaModFix transform, so 0.5 and 0.5 give 0.25. The
		/// product is applied only when it is at least 0 and below 1; all other transform types are
		/// ignored. Returns null when there are no transforms or no alpha change.
		/// </summary>
		private static TUIImageAttributes GetBlipImageAttributes(TBlipTransformList transforms)
		{
			TUIImageAttributes result = null;
			if (transforms == null)
			{
				return result;
			}
			double alpha = 1.0;
			for (int i = 0; i < transforms.Length; i++)
			{
				switch (transforms[i].TransformType)
				{
				case TBlipTransformType.ColorChange:
				case TBlipTransformType.Unknown:
					break;
				case TBlipTransformType.AlphaModFix:
					alpha *= ((TAlphaModFixBlipTransform)transforms[i]).Alpha;
					break;
				}
			}
			if (alpha >= 0.0 && alpha < 1.0)
			{
				TUIImageAttributes.MakeTransparent(ref result, alpha);
			}
			return result;
		}

		/// <summary>
		/// Returns null for null data; the stream is disposed once FromStream returns.
		/// </summary>
		private static TUIImage LoadImage(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			using (MemoryStream memoryStream = new MemoryStream(data))
			{
				return TUIImage.FromStream(memoryStream);
			}
		}

		/// <summary>
		/// Several patterns share a style: dnDiag and dkDnDiag, upDiag and dkUpDiag, and cross and
		/// lgGrid. Any unlisted pattern falls back to Percent90.
		/// </summary>
		private static TUIHatchStyle GetHatchStyle(TDrawingPattern pattern)
		{
			switch (pattern)
			{
			case TDrawingPattern.pct5:
				return TUIHatchStyle.Percent05;
			case TDrawingPattern.pct10:
				return TUIHatchStyle.Percent10;
			case TDrawingPattern.pct20:
				return TUIHatchStyle.Percent20;
			case TDrawingPattern.pct25:
				return TUIHatchStyle.Percent25;
			case TDrawingPattern.pct30:
				return TUIHatchStyle.Percent30;
			case TDrawingPattern.pct40:
				return TUIHatchStyle.Percent40;
			case TDrawingPattern.pct50:
				return TUIHatchStyle.Percent50;
			case TDrawingPattern.pct60:
				return TUIHatchStyle.Percent60;
			case TDrawingPattern.pct70:
				return TUIHatchStyle.Percent70;
			case TDrawingPattern.pct75:
				return TUIHatchStyle.Percent75;
			case TDrawingPattern.pct80:
				return TUIHatchStyle.Percent80;
			case TDrawingPattern.pct90:
				return TUIHatchStyle.Percent90;
			case TDrawingPattern.horz:
				return TUIHatchStyle.Horizontal;
			case TDrawingPattern.vert:
				return TUIHatchStyle.Vertical;
			case TDrawingPattern.ltHorz:
				return TUIHatchStyle.LightHorizontal;
			case TDrawingPattern.ltVert:
				return TUIHatchStyle.LightVertical;
			case TDrawingPattern.dkHorz:
				return TUIHatchStyle.DarkHorizontal;
			case TDrawingPattern.dkVert:
				return TUIHatchStyle.DarkVertical;
			case TDrawingPattern.narHorz:
				return TUIHatchStyle.NarrowHorizontal;
			case TDrawingPattern.narVert:
				return TUIHatchStyle.NarrowVertical;
			case TDrawingPattern.dashHorz:
				return TUIHatchStyle.DashedHorizontal;
			case TDrawingPattern.dashVert:
				return TUIHatchStyle.DashedVertical;
			case TDrawingPattern.cross:
				return TUIHatchStyle.Cross;
			case TDrawingPattern.dnDiag:
				return TUIHatchStyle.DarkDownwardDiagonal;
			case TDrawingPattern.upDiag:
				return TUIHatchStyle.DarkUpwardDiagonal;
			case TDrawingPattern.ltDnDiag:
				return TUIHatchStyle.LightDownwardDiagonal;
			case TDrawingPattern.ltUpDiag:
				return TUIHatchStyle.LightUpwardDiagonal;
			case TDrawingPattern.dkDnDiag:
				return TUIHatchStyle.DarkDownwardDiagonal;
			case TDrawingPattern.dkUpDiag:
				return TUIHatchStyle.DarkUpwardDiagonal;
			case TDrawingPattern.wdDnDiag:
				return TUIHatchStyle.WideDownwardDiagonal;
			case TDrawingPattern.wdUpDiag:
				return TUIHatchStyle.WideUpwardDiagonal;
			case TDrawingPattern.dashDnDiag:
				return TUIHatchStyle.DashedDownwardDiagonal;
			case TDrawingPattern.dashUpDiag:
				return TUIHatchStyle.DashedUpwardDiagonal;
			case TDrawingPattern.diagCross:
				return TUIHatchStyle.DiagonalCross;
			case TDrawingPattern.smCheck:
				return TUIHatchStyle.SmallCheckerBoard;
			case TDrawingPattern.lgCheck:
				return TUIHatchStyle.LargeCheckerBoard;
			case TDrawingPattern.smGrid:
				return TUIHatchStyle.SmallGrid;
			case TDrawingPattern.lgGrid:
				return TUIHatchStyle.Cross;
			case TDrawingPattern.dotGrid:
				return TUIHatchStyle.DottedGrid;
			case TDrawingPattern.smConfetti:
				return TUIHatchStyle.SmallConfetti;
			case TDrawingPattern.lgConfetti:
				return TUIHatchStyle.LargeConfetti;
			case TDrawingPattern.horzBrick:
				return TUIHatchStyle.HorizontalBrick;
			case TDrawingPattern.diagBrick:
				return TUIHatchStyle.DiagonalBrick;
			case TDrawingPattern.solidDmnd:
				return TUIHatchStyle.SolidDiamond;
			case TDrawingPattern.openDmnd:
				return TUIHatchStyle.OutlinedDiamond;
			case TDrawingPattern.dotDmnd:
				return TUIHatchStyle.DottedDiamond;
			case TDrawingPattern.plaid:
				return TUIHatchStyle.Plaid;
			case TDrawingPattern.sphere:
				return TUIHatchStyle.Sphere;
			case TDrawingPattern.weave:
				return TUIHatchStyle.Weave;
			case TDrawingPattern.divot:
				return TUIHatchStyle.Divot;
			case TDrawingPattern.shingle:
				return TUIHatchStyle.Shingle;
			case TDrawingPattern.wave:
				return TUIHatchStyle.Wave;
			case TDrawingPattern.trellis:
				return TUIHatchStyle.Trellis;
			case TDrawingPattern.zigZag:
				return TUIHatchStyle.ZigZag;
			default:
				return TUIHatchStyle.Percent90;
			}
		}

		/// <summary>
		/// Copies stops into a blend in order, or reversed with positions mirrored as 1 - p.
		/// Reversed, positions 0, 0.3 and 1 are stored as 0, 0.7 and 1. The given end colors then
		/// go to EnsureMinimumAndMaximum.
		/// </summary>
		private static TUIColorBlend BuildBlend(TDrawingGradientStop[] stops, ExcelFile workbook, bool reverse, TUIColor minColor, TUIColor maxColor)
		{
			TUIColorBlend tUIColorBlend = new TUIColorBlend(stops.Length);
			for (int i = 0; i < stops.Length; i++)
			{
				double position = (reverse ? (1.0 - stops[i].Position) : stops[i].Position);
				int index = (reverse ? (stops.Length - i - 1) : i);
				tUIColorBlend[index] = new TUIGradientStop(position, stops[i].Color.ToColor(workbook));
			}
			tUIColorBlend.EnsureMinimumAndMaximum(minColor, maxColor);
			return tUIColorBlend;
		}

		/// <summary>
		/// Replaces a simple blend with a dense eased one: each pair of adjacent stops becomes its
		/// own CreateSmoothGradient run, and the runs are joined. Three stops at 0, 0.5 and 1 give
		/// two runs of (int)(256 * 0.5) = 128 stops, 256 in all. The stop at 0.5 appears twice,
		/// once at the end of each run. Blends with fewer than two stops, or that are not simple,
		/// are returned unchanged.
		/// </summary>
		private static TUIColorBlend ShowMember(TUIColorBlend blend)
		{
			if (blend.Count < 2 || !IsSimpleBlend(blend))
			{
				return blend;
			}
			int total = 0;
			TUIColorBlend[] array = new TUIColorBlend[blend.Count - 1];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = CreateSmoothGradient(blend[i].Color, blend[i + 1].Color, blend[i].Position, blend[i + 1].Position);
				total += array[i].Count;
			}
			TUIColorBlend tUIColorBlend = new TUIColorBlend(total);
			int index = 0;
			for (int i = 0; i < array.Length; i++)
			{
				for (int k = 0; k < array[i].Count; k++)
				{
					tUIColorBlend[index] = array[i][k];
					index++;
				}
			}
			return tUIColorBlend;
		}

		/// <summary>
		/// Two stops count as simple, or three stops whose first and last colors match; four or
		/// more never do. Callers must pass at least two stops, as ShowMember does, because any
		/// other count of three or fewer reaches blend[2].
		/// </summary>
		private static bool IsSimpleBlend(TUIColorBlend blend)
		{
			if (blend.Count == 2)
			{
				return true;
			}
			if (blend.Count > 3)
			{
				return false;
			}
			return blend[0].Color == blend[2].Color;
		}

		/// <summary>
		/// Builds (int)(256 * span) stops between the two positions: 256 for the full 0..1 range,
		/// none when the positions are equal. Each channel, alpha included, is mapped to u = 1 -
		/// sqrt(1 - c/255), interpolated in u and mapped back with 2u - u², which inverts the first
		/// mapping. The ends stay near their colors, truncated to int, while the middle leans
		/// bright: from 0 to 255 the midpoint gives 0.75 * 255, so 191 rather than 127.
		/// </summary>
		private static TUIColorBlend CreateSmoothGradient(TUIColor fromColor, TUIColor toColor, double startPosition, double endPosition)
		{
			TUIColorBlend tUIColorBlend = new TUIColorBlend((int)(256.0 * (endPosition - startPosition)));
			double num = 1.0 - Math.Sqrt(1.0 - (double)(int)fromColor.A / 255.0);
			double num2 = 1.0 - Math.Sqrt(1.0 - (double)(int)fromColor.R / 255.0);
			double num3 = 1.0 - Math.Sqrt(1.0 - (double)(int)fromColor.G / 255.0);
			double num4 = 1.0 - Math.Sqrt(1.0 - (double)(int)fromColor.B / 255.0);
			double num5 = 1.0 - Math.Sqrt(1.0 - (double)(int)toColor.A / 255.0);
			double num6 = 1.0 - Math.Sqrt(1.0 - (double)(int)toColor.R / 255.0);
			double num7 = 1.0 - Math.Sqrt(1.0 - (double)(int)toColor.G / 255.0);
			double num8 = 1.0 - Math.Sqrt(1.0 - (double)(int)toColor.B / 255.0);
			for (int i = 0; i < tUIColorBlend.Count; i++)
			{
				// A single stop gets t = 0, so it carries fromColor at startPosition and no
				// division by zero happens.
				double num9 = tUIColorBlend.Count > 1 ? (double)i / ((double)tUIColorBlend.Count - 1.0) : 0;
				double num10 = num + num9 * (num5 - num);
				double num11 = num2 + num9 * (num6 - num2);
				double num12 = num3 + num9 * (num7 - num3);
				double num13 = num4 + num9 * (num8 - num4);
				tUIColorBlend[i] = new TUIGradientStop(startPosition + num9 * (endPosition - startPosition), TUIColor.FromArgb((int)((0.0 - num10 * num10 + 2.0 * num10) * 255.0), (int)((0.0 - num11 * num11 + 2.0 * num11) * 255.0), (int)((0.0 - num12 * num12 + 2.0 * num12) * 255.0), (int)((0.0 - num13 * num13 + 2.0 * num13) * 255.0)));
			}
			return tUIColorBlend;
		}

		/// <summary>
		/// Pen whose line option flag defaults to on.
		/// </summary>
		internal TUIPen SendChange()
		{
			return SessionParam(true);
		}

		/// <summary>
		/// Passes the stored workbook, shape properties, render state and zoom to EndInvoke.
		/// </summary>
		internal TUIPen SessionParam(bool defaultLine)
		{
			return EndInvoke(SeqNoComparer, NullLogger, RunUpgrade, defaultLine, NavPage3);
		}

		/// <summary>
		/// Makes a pen from the given color and width only, without reading any shape options.
		/// </summary>
		internal TUIPen FocusNode(TUIColor color, double width)
		{
			return TUIPen.Create(color, width);
		}

		/// <summary>
		/// Builds the outline pen. It checks the line option flag, decodes the color (palette
		/// misses fall back to black) and switches to the shadow color when CommitId is nonzero. It
		/// then sets the width and applies dashing, arrows, caps, joins and miter limit. Returns
		/// null when the line is off or the color is reported transparent.
		/// </summary>
		internal static TUIPen EndInvoke(ExcelFile workbook, TShapeProperties shapeProps, SparkleLogger renderState, bool defaultLine, double zoom)
		{
			// An unset color reads as 4278190080, whose top byte has bit 1 set and whose low bytes
			// are zero, so DecodeColor yields R 0, G 0, B 0.
			uint colorValue = shapeProps.ShapeOptions.ReadAssembly(TShapeOption.lineColor, 4278190080u);
			// When CommitId equals AllowOverflow, both the line flag and the first transparency
			// check are skipped.
			if (renderState.CommitId != PatternMatcher.AllowOverflow && !shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, defaultLine, 3))
			{
				return null;
			}
			// Default 9525; divided by 12700 and multiplied by zoom, it gives 0.75 at zoom 1 and
			// 1.5 at zoom 2.
			double lineWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525L);
			bool transparent;
			TUIColor tUIColor = GetColorWithOpacity(workbook, shapeProps, colorValue, 1.0, false, out transparent, 0);
			if (renderState.CommitId != PatternMatcher.AllowOverflow && transparent)
			{
				return null;
			}
			if ((int)renderState.CommitId != 0)
			{
				tUIColor = GetShadowColor(workbook, shapeProps, renderState, out transparent);
				if (transparent)
				{
					return null;
				}
			}
			// Black-and-white printing draws every line black, shadow color included.
			TUIPen tUIPen = TUIPen.Create(workbook.PrintBlackAndWhite ? Colors.Black : tUIColor, lineWidth / 12700.0 * zoom);
			if (tUIPen == null)
			{
				return tUIPen;
			}
			try
			{
				// Dashing applies only when the lineDashing entry exists and its Chunks flag is
				// set; its WriteCount2 is mapped through IsInMemory.
				BirthDate dashing = shapeProps.ShapeOptions[TShapeOption.lineDashing];
				if (dashing != null && dashing.Chunks)
				{
					tUIPen.DashStyle = IsInMemory((TLineDashing)(int)dashing.WriteCount2);
				}
				tUIPen.Zoom100 = zoom;
				tUIPen.HeadArrow = ReadStartArrow(shapeProps);
				tUIPen.TailArrow = ReadEndArrow(shapeProps);
				// Flat caps and round joins are the defaults; a ShapeLine replaces them, along
				// with the miter limit and arrows.
				tUIPen.LineCap = TLineCap.Flat;
				tUIPen.LineJoin = TLineJoin.Round;
				TShapeLine shapeLine = shapeProps.ShapeLine;
				if (shapeLine != null)
				{
					TLineCap cap = shapeLine.GetCap(workbook);
					tUIPen.LineCap = cap;
					TLineJoin join = shapeLine.GetJoin(workbook);
					tUIPen.LineJoin = join;
					// A missing LineStyle and a missing MiterLim both end up as -1.
					double? miterLimit = ((shapeLine.LineStyle == null) ? new double?(-1.0) : shapeLine.LineStyle.MiterLim);
					if (miterLimit.HasValue)
					{
						tUIPen.MiterLimit = miterLimit.Value;
					}
					else
					{
						tUIPen.MiterLimit = -1.0;
					}
					// Arrows from ShapeLine replace the ones read from options above, falling back
					// to None when it gives no value.
					tUIPen.HeadArrow = shapeLine.GetHeadArrow(workbook) ?? TLineArrow.None;
					tUIPen.TailArrow = shapeLine.GetTailArrow(workbook) ?? TLineArrow.None;
				}
				return tUIPen;
			}
			catch
			{
				// Disposes the partly set-up pen before rethrowing, so a failing setter does not
				// leave it undisposed.
				tUIPen.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Style 0 means no arrow. Length and width default to 1, which GetArrowLength and
		/// GetArrowWidth map to Medium.
		/// </summary>
		private static TLineArrow ReadStartArrow(TShapeProperties shapeProps)
		{
			TArrowStyle tArrowStyle = (TArrowStyle)(int)shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0L);
			if ((int)tArrowStyle != 0)
			{
				long arrowLength = shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1L);
				long arrowWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1L);
				return new TLineArrow(tArrowStyle, GetArrowLength(arrowLength), GetArrowWidth(arrowWidth));
			}
			return TLineArrow.None;
		}

		/// <summary>
		/// Same reading as ReadStartArrow, using the end arrow options.
		/// </summary>
		private static TLineArrow ReadEndArrow(TShapeProperties shapeProps)
		{
			TArrowStyle tArrowStyle = (TArrowStyle)(int)shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0L);
			if ((int)tArrowStyle != 0)
			{
				long arrowLength = shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1L);
				long arrowWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1L);
				return new TLineArrow(tArrowStyle, GetArrowLength(arrowLength), GetArrowWidth(arrowWidth));
			}
			return TLineArrow.None;
		}

		/// <summary>
		/// 0, 1 and 2 map to Small, Medium and Large; any other value gives Medium.
		/// </summary>
		private static TArrowLen GetArrowLength(long value)
		{
			switch (value)
			{
			case 0L:
				return TArrowLen.Small;
			case 1L:
				return TArrowLen.Medium;
			case 2L:
				return TArrowLen.Large;
			default:
				return TArrowLen.Medium;
			}
		}

		/// <summary>
		/// 0, 1 and 2 map to Small, Medium and Large; any other value gives Medium.
		/// </summary>
		private static TArrowWidth GetArrowWidth(long value)
		{
			switch (value)
			{
			case 0L:
				return TArrowWidth.Small;
			case 1L:
				return TArrowWidth.Medium;
			case 2L:
				return TArrowWidth.Large;
			default:
				return TArrowWidth.Medium;
			}
		}

		/// <summary>
		/// DashSys and DotGEL both give SmallDash, and DashDotSys and DashDotGEL both give DashDot;
		/// unlisted values give Solid.
		/// </summary>
		public static TUIDashStyle IsInMemory(TLineDashing dashing)
		{
			switch (dashing)
			{
			case TLineDashing.DashDotDotSys:
				return TUIDashStyle.LongDashDotDot;
			case TLineDashing.DashDotSys:
			case TLineDashing.DashDotGEL:
				return TUIDashStyle.DashDot;
			case TLineDashing.DashGEL:
				return TUIDashStyle.Dash;
			case TLineDashing.DashSys:
				return TUIDashStyle.SmallDash;
			case TLineDashing.DotGEL:
				return TUIDashStyle.SmallDash;
			case TLineDashing.DotSys:
				return TUIDashStyle.Dot;
			case TLineDashing.LongDashDotDotGEL:
				return TUIDashStyle.LongDashDotDot;
			case TLineDashing.LongDashDotGEL:
				return TUIDashStyle.LongDashDot;
			case TLineDashing.LongDashGEL:
				return TUIDashStyle.LongDash;
			default:
				return TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Mirrors a rectangle inside bounds for each flip that is set. The two flips change
		/// different axes, so their order does not affect the result.
		/// </summary>
		internal static void SetEntryPoint(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				FlipRectHorizontally(ref rect, ref bounds);
			}
			if (shapeProps.FlipV)
			{
				FlipRectVertically(ref rect, ref bounds);
			}
		}

		private static void FlipRectHorizontally(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			// Keeps the rectangle's distance from the opposite edge: bounds 0..100 with X 10 and
			// width 20 give 100 - 10 - 20 = 70.
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		private static void FlipRectVertically(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			// Same mirroring on Y: bounds top 0 and bottom 50 with Y 5 and height 10 give 35.
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}

		/// <summary>
		/// Mirrors the points in the caller's array for each flip that is set; FlipV goes through
		/// ResolveIn.
		/// </summary>
		internal static void TestOneInt(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				FlipPointsHorizontally(ref points, bounds);
			}
			if (shapeProps.FlipV)
			{
				ResolveIn(ref points, bounds);
			}
		}

		protected static void ResolveIn(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// With top 0 and bottom 50, Y 10 moves to 40.
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		private static void FlipPointsHorizontally(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// With left 0 and right 100, X 30 moves to 70.
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}

		/// <summary>
		/// Shape type of the stored shape properties.
		/// </summary>
		public TShapeType ResolutionUsec
		{
			get
			{
				return NullLogger.ShapeType;
			}
		}
	}
}
