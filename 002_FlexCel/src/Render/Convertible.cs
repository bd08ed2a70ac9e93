/*
 * Turns a drawing shape's fill and line settings into brushes, pens and colors, and mirrors
 * rectangles and points for flipped shapes. An instance stores a workbook, the shape properties, a
 * shadow/size setting, a target rectangle and a scale, and its GetBrush and GetPen overloads pass
 * these to static builders. Brush picks a picture, gradient or solid brush from the shape's fill
 * type. Colors read from shape options go through Convert and GetFlColor, which decode a packed
 * 32-bit value whose top byte chooses direct RGB, a palette entry or a system color. A system
 * color may recurse into the shape's own fill, line or shadow colors. A separate Convert overload
 * builds brushes from fill style objects instead of shape options.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds per-shape drawing context; the instance members only forward these fields to the
	/// static builders, so changing a public field changes what the next GetBrush or GetPen call
	/// produces.
	/// </summary>
	internal class Convertible
	{
		/// <summary>
		/// Stores the arguments without checks, so a null sp or sizeFix only fails later, when a
		/// brush or pen is requested.
		/// </summary>
		public Convertible(LocalBinding ForeColor, ExcelFile xls, TShapeProperties sp, FromDouble sizeFix, TUIRectangle drawingRect, double scale, TClippingStyle clipStyle)
		{
			this.ForeColor = ForeColor;
			this.xls = xls;
			this.sp = sp;
			this.sizeFix = sizeFix;
			this.drawingRect = drawingRect;
			this.Scale = scale;
			this.clipStyle = clipStyle;
		}

		/// <summary>
		/// Passed to texture brushes through FixRootDest in PictureBrush.
		/// </summary>
		public LocalBinding ForeColor;
		public ExcelFile xls;
		public TShapeProperties sp;
		/// <summary>
		/// Its IndexSize decides between normal drawing (default value) and the shadow modes, and
		/// IfKeywordRole chooses which shadow color option is read.
		/// </summary>
		public FromDouble sizeFix;
		public TUIRectangle drawingRect;
		public TClippingStyle clipStyle;
		/// <summary>
		/// Multiplies the natural picture size in Render_Picture and becomes the tiling scale for
		/// non-picture textures in GetTextureTransform.
		/// </summary>
		public double Scale;

		/// <summary>
		/// Decodes the packed color and then applies opacity: at 1 or above the decoded alpha is
		/// kept, below 1 alpha becomes round(opacity * 255), e.g. 0.5 gives 128.
		/// </summary>
		private static TUIColor Convert(ExcelFile xls, TShapeProperties sp, uint flColor, double flOpacity, bool checkColor, out bool swapColors, int converterNestingLevel)
		{
			TUIColor xlsColor = GetFlColor(xls, sp, flColor, checkColor, out swapColors, converterNestingLevel);

			if (flOpacity < 1.0) return TUIColor.FromArgb((int)Math.Round(flOpacity * 255), xlsColor.R, xlsColor.G, xlsColor.B);
			return xlsColor;
		}

		private static TUIColor GetFlColor(ExcelFile xls, TShapeProperties sp, uint color, bool checkColor, out bool swapColors, int converterNestingLevel)
		{
			swapColors = false;
			// The top byte holds type flags, tested in order bit 1, bit 8, bit 16; e.g. 0x09000005
			// has bits 1 and 8 set and is read as RGB because bit 1 is tested first.
			int colorType = (int)((color & 0xFF000000) >> 24);
			// Red sits in the low byte: 0x010000FF gives red 255, green 0, blue 0. The all-ones
			// default 0xFFFFFFFF used by callers lands here and decodes as white.
			if ((colorType & 1) != 0) return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00)>>8, ((int)color & 0xFF0000)>>16);
			if  ((colorType & 0x08) != 0)
			{
				// The palette index is the low 16 bits minus 7, so a low word of 8 selects palette
				// entry 1; only 1..ColorPaletteCount read the palette.
				int index = ((int)color & 0xFFFF) - 7;
                if (index > 0 && index <= xls.ColorPaletteCount) return xls.GetColorPalette(index);
                // One past the last palette entry, when checkColor is set, flags swapColors and
                // returns opaque black; SolidColorBrush and GetPen then return null unless the
                // mode is AfterInsertion.
                if (index == xls.ColorPaletteCount + 1 && checkColor)
                {
                    swapColors = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }
				
				// Any other out-of-range index gives white when checkColor is set and black
				// otherwise; GetPen passes false, so a pen gets black.
				if (checkColor) return Colors.White;

				return Colors.Black;
			}

			if ((colorType & 16) != 0)
			{
				// The whole value, flag byte included, is passed on, so it is at least 0x10000000
				// and GetSystemColor skips its color <= 20 shortcut and works from the low byte.
				return GetSystemColor(xls, sp, color, converterNestingLevel);
			}

			// No tested flag bit set: same red-in-low-byte decoding as above.
			return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00)>>8, ((int)color & 0xFF0000)>>16);
		}

		/// <summary>
		/// Indices 0 to 19 map to fixed colors; 20 and anything else give Empty, even though
		/// GetSystemColor routes values up to 20 here.
		/// </summary>
		private static TUIColor SystemColorFromIndex(long index)
		{
			switch (index)
			{
				case 0: return MethodEntry.CustomMapper;
				case 1: return MethodEntry.LBracketToken;
				case 2: return MethodEntry.DefaultTag;
				case 3: return MethodEntry.PrimaryKeySql;
				case 4: return MethodEntry.IsInCallback;
				case 5: return MethodEntry.NominalType;
				case 6: return MethodEntry.Bundles;
				case 7: return MethodEntry.TopFrames;
				case 8: return MethodEntry.IssuedUtc;
				case 9: return MethodEntry.CamelCaseText;
				case 10: return MethodEntry.OneTimeMode;
				case 11: return MethodEntry.XmlNamespace;
				case 12: return MethodEntry.FeatureArgs;
				case 13: return MethodEntry.MinLevel;
				case 14: return MethodEntry.DoNewLine;
				case 15: return MethodEntry.Trigger;
				case 16: return MethodEntry.ToolWindow;
				case 17: return MethodEntry.Object2;
				case 18: return MethodEntry.IsPublic;
				case 19: return MethodEntry.IndentBlocks;
				default: return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds and clamps to 0..255, e.g. 200 + 100 gives 255 and 30 - 50 gives 0.
		/// </summary>
		private static int Helper(int value, int amount)
		{
			int tmp = value + amount;
			if (tmp < 0) tmp = 0;
			if (tmp > 0xFF) tmp = 0xFF;
			return tmp;
		}

		/// <summary>
		/// Applies the same offset to all three channels and keeps alpha.
		/// </summary>
		private static TUIColor AddColor(TUIColor c, int amount)
		{
			return TUIColor.FromArgb(c.A, Helper(c.R, amount), Helper(c.G, amount), Helper(c.B, amount));
		}
		/// <summary>
		/// Applies a separate offset per channel and keeps alpha.
		/// </summary>
		private static TUIColor AddColor(TUIColor color, int num1, int num2, int num3)
		{
			return TUIColor.FromArgb(color.A, Helper(color.R, num1), Helper(color.G, num2), Helper(color.B, num3));
		}

		/// <summary>
		/// Multiplies, truncates toward zero and clamps, e.g. 200 * 0.6 gives 120 and 255 * 1.5
		/// gives 255.
		/// </summary>
		private static int Helper2(int number, double amount)
		{
			int tmp = (int)(number * amount);
			if (tmp < 0) return 0;
			if (tmp > 0xFF) return 0xFF;
			return tmp;
		}

		/// <summary>
		/// An amount below 1 darkens each channel toward black; 0 gives black.
		/// </summary>
		private static TUIColor ScaleColor(TUIColor color, double amount)
		{
			return TUIColor.FromArgb(color.A, Helper2(color.R, amount), Helper2(color.G, amount), Helper2(color.B, amount));
		}

		/// <summary>
		/// Scales each channel's distance from 255 instead of the channel itself, so it moves
		/// toward white: R 55 with amount 0.6 gives 255 - (200 * 0.6) = 135.
		/// </summary>
		private static TUIColor InvertColor(TUIColor color, double amount)
		{
			return TUIColor.FromArgb(color.A, 0xFF - Helper2(0xFF - color.R, amount), 0xFF - Helper2(0xFF - color.G, amount), 0xFF - Helper2(0xFF - color.B, amount));
		}

		/// <summary>
		/// Shape colors can refer to fill, line or shadow colors that are themselves system colors;
		/// past nesting level 20 the recursion stops and Empty is returned.
		/// </summary>
		private static TUIColor GetSystemColor(ExcelFile xls, TShapeProperties sp, long color, int converterNestingLevel)
		{
			if (converterNestingLevel > 20) return TUIColor.Empty;
			if (color <= 20) return SystemColorFromIndex(color);

			TUIColor result = TUIColor.Empty;
			// For larger values the low byte is the base index, and bit 0x8000 replaces it with
			// gray; the switch below can still override both.
			if ((color & 0xFF) <= 20) result = SystemColorFromIndex(color & 0xFF);
			if ((color & 0x8000) != 0) result = Colors.Gray;

			// Bits 16 to 23 are the argument of the modifier in bits 8 to 11; e.g. 0x108001F0
			// takes the fill color (low byte F0) and scales it by 128 / 255.
			int param = (int)(color & 0xFF0000) >> 16;
			bool swapColors;

			// Low bytes F0 to F7 resolve to the shape's own colors one nesting level deeper, each
			// with checkColor set; 0xF4 is not listed and keeps the result chosen above.
			switch (color & 0xFF)
			{
				case 0xF0:
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xF1:
					// 0xF1 uses the fill color when this line option is false and otherwise the
					// line color, which defaults to gray 0x808080.
					if (!sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
					{
						result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					}
					else
					{
						result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), sp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					}
					break;
				case 0xF2:
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), sp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xF3:
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xF5:
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xF6:
					// The back line color is taken at full opacity, with no opacity option read.
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xF7:
					result = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out swapColors, converterNestingLevel + 1);
					break;
				case 0xFF:
					// Takes RGB from the upper three bytes of the value itself: red from bits 8 to
					// 15, green from 16 to 23, blue from 24 to 31. These bits are also read as
					// modifier, param and flags below.
					result = TUIColor.FromArgb((int)((color & 0xFF00) >> 8), (int)((color & 0xFF0000) >> 16), (int)((color & 0xFF000000) >> 24));
					break;
			}

			// Modifiers on the resolved color: 0x100 scales by param/255, 0x200 moves toward white
			// by param/255, 0x300 adds param, 0x400 subtracts param, 0x500 and 0x600 as below;
			// other values leave it unchanged.
			switch (color & 0x0F00)
			{
				case 0x100:
					result = ScaleColor(result, param / 255.0);
					break;
				case 0x200:
					result = InvertColor(result, param / 255.0);
					break;
				case 0x300:
					result = AddColor(result, param);
					break;
				case 0x400:
					result = AddColor(result, -param);
					break;
				case 0x500:
					// Gray (param, param, param) is lowered by the result's own components, and
					// each channel is clamped. For example, param 200 with R=100 gives 100.
					result = AddColor(TUIColor.FromArgb(param, param, param), -result.R, -result.G, -result.B);
					break;
				case 0x600:
					// Threshold per channel: with param 128, R 200 becomes 255 and G 50 becomes 0.
					int red = result.R < param ? 0 : 255;
					int green = result.G < param ? 0 : 255;
					int blue = result.B < param ? 0 : 255;
					result = TUIColor.FromArgb(result.A, red, green, blue);
					break;
			}

			// Bit 0x4000 flips the top bit of each channel (200 becomes 72), then bit 0x2000
			// inverts (200 becomes 55); both can apply, in this order.
			if ((color & 0x4000) != 0) result = TUIColor.FromArgb(result.R ^ 128, result.G ^ 128, result.B ^ 128);
			if ((color & 0x2000) != 0) result = TUIColor.FromArgb(255 - result.R, 255 - result.G, 255 - result.B);
			return result;
		}

		/// <summary>
		/// False only when a non-default shadow mode is set and the caller asks about shadow-only
		/// drawing.
		/// </summary>
		protected bool IsVisible(bool shadowOnly)
		{
			return sizeFix.IndexSize == default(TShadowMode) || !shadowOnly;
		}

		/// <summary>
		/// Exchanges both the colors and the doubles; GradientBrush passes the two opacities as the
		/// doubles, so each opacity travels with its color.
		/// </summary>
		private static void SwapColors(ref double brightest, ref TUIColor startc, ref double darkest, ref TUIColor endc)
		{
			TUIColor tmp = startc;
			startc = endc;
			endc = tmp;
			double tmp2 = darkest;
			darkest = brightest;
			brightest = tmp2;
		}

		/// <summary>
		/// Uses the instance's workbook, shape and scale; the caller owns the returned image and
		/// attributes.
		/// </summary>
		internal TUIImage GetPicture(TFillType fillType, out TUIImageAttributes imageAttr, out double naturalWidthTW, out double naturalHeightTW)
		{
			return Render_Picture(xls, sp, fillType, out imageAttr, out naturalWidthTW, out naturalHeightTW, Scale);
		}

		/// <summary>
		/// Returns null when the shape yields no image stream. Otherwise it loads the image,
		/// multiplies the natural size by scale and prepares image attributes; the stream is
		/// disposed when the method returns.
		/// </summary>
		internal static TUIImage Render_Picture(ExcelFile xls, TShapeProperties sp, TFillType fillType, out TUIImageAttributes imageAttr, out double naturalWidthFromImg, out double naturalHeightFromImg, double scale)
		{
			using (Stream stream = sp.GetImageSource(xls, fillType, out imageAttr, out naturalWidthFromImg, out naturalHeightFromImg))
			{
				if (stream == null) return null;
				TUIImage flImg = TUIImage.FromStream(stream);

				naturalHeightFromImg *= scale;
				naturalWidthFromImg *= scale;

				// If either scaled dimension is zero, both are replaced by the image's own point
				// size, and that fallback is not multiplied by scale.
				if (naturalWidthFromImg == 0 || naturalHeightFromImg == 0)
				{
					naturalWidthFromImg = flImg.WidthInPoints;
					naturalHeightFromImg = flImg.HeightInPoints;
				}

				double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				// Pattern fills are recolored two-tone from the back and fore colors; other fills
				// only get transparency, and only when opacity is below 1.
				if (fillType == TFillType.Pattern)
				{
					bool swapColors;
					// Both colors share the fore opacity, and swapColors is not checked here.
					TUIColor flcBack = Convert(xls, sp, sp.ShapeOptions.Modules(TShapeOption.fillBackColor, 0xFFFFFFFF), alpha, true,  out swapColors, 0);
					TUIColor flc = Convert(xls, sp, sp.ShapeOptions.Modules(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out swapColors, 0);

					TUIImageAttributes.ColorImage(ref imageAttr, flcBack, flc);
				}
				else if (alpha < 1)
				{
					TUIImageAttributes.MakeTransparent(ref imageAttr, alpha);

				}

				return flImg;
			}
		}

		internal static TUIBrush GradientBrush(ExcelFile xls, TShapeProperties sp, TUIRectangle r, TFillType fillType)
		{
			TUIRectangle fillArea = r;

			// When this option is true, the fill area comes from the four fillRect options instead
			// of r; their zero defaults give an empty area and so a null brush.
			if (sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				fillArea = TUIRectangle.FromLTRB(sp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}

			if (fillArea.Width <= 0.0 || fillArea.Height <= 0.0)
			{
				return null;
			}

			bool swapColors;
			double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor fillColor = Convert(xls, sp, sp.ShapeOptions.Modules(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out swapColors, 0);
			
			double alpha2 = sp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor fillColor2 = Convert(xls, sp, sp.ShapeOptions.Modules(TShapeOption.fillBackColor, 0xFFFFFFFF), alpha2, true, out swapColors, 0);

			// Brings the angle into the open range -360..360, e.g. 450 becomes 90 and -370 becomes
			// -10.
			double angle = sp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (angle <= -360) angle += 360;
			while (angle >= 360) angle -= 360;

			// Focus is clamped to -100..100, and a negative value is shifted up by 100 and marks
			// the gradient reversed. It then becomes 1 - focus/100: 50 gives 0.5, and -30 gives
			// 0.3 reversed.
			double focus = sp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);

			bool reverseGradient = false;
			if (focus < -100) focus = -100;
			if (focus > 100) focus = 100;
			if (focus < 0)
			{
				focus += 100;
				reverseGradient = true;
			}
			focus = 1 - focus / 100.0;

            // A raw focus of 0 would give 1; it becomes 0 with the reversal toggled, so raw 0 and
            // raw -100 both end as focus 0 reversed, while raw 100 is focus 0 not reversed.
            if (focus == 1)
            {
                focus = 0;
                reverseGradient = !reverseGradient;
            }

			// Negative angles move up by 180 (-45 becomes 135), and for a focus strictly between 0
			// and 1 the direction also flips.
			if (angle < 0)
			{
				angle += 180;
				if (focus > 0 && focus < 1) reverseGradient = !reverseGradient;
			}

			// Reversal swaps fore and back colors together with their opacities, so alpha then
			// belongs to the back color.
			if (reverseGradient)
			{
				SwapColors(ref alpha, ref fillColor, ref alpha2, ref fillColor2);
			}

			// shadeColors may be null or empty, in which case each branch falls back to a
			// bell-shaped two-color blend.
			byte[] shadeColors = sp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] opacityArray = sp.ShapeOptions.GetGradientStopAlpha();

			switch (fillType)
			{
				case TFillType.ShadeCenter:
					// Path gradient over the fill area, with fore color at the center and back
					// color at the edge. The center sits at fractions fillToLeft and fillToTop of
					// r, not of fillArea, e.g. 0.5 and 0.5 put it in the middle of r.
					TUIPathGradientBrush pgb = TUIPathGradientBrush.AsToggleValue(fillArea);
					pgb.CenterColor = fillColor;
					pgb.SurroundColor = fillColor2;

					double fillToLeft = sp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double fillToTop = sp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                    pgb.CenterPoint = new TPointF(r.Left + fillToLeft * r.Width, r.Top + fillToTop * r.Height);

					if (shadeColors != null && shadeColors.Length != 0)
					{
						// The back color goes in as the first color argument and the fore color as
						// the second; GetInterpolationColors hands them to EnsureMinimumAndMaximum
						// in that order.
						pgb.InterpolationColors = GetInterpolationColors(xls, sp, shadeColors, alpha, alpha2, opacityArray, focus, reverseGradient, fillColor2, fillColor);
					}
					else
					{
						// Path brushes use 1 - focus for the bell shape, while the linear branch
						// below uses focus directly.
						pgb.SetSigmaBellShape(1 - focus);
					}
					return pgb;

				case TFillType.ShadeShape:
					// Same as ShadeCenter, but leaves the center point as the brush sets it.
					TUIPathGradientBrush pgb2 = TUIPathGradientBrush.AsToggleValue(fillArea);
					pgb2.CenterColor = fillColor;
					pgb2.SurroundColor = fillColor2;
					if (shadeColors != null && shadeColors.Length != 0)
					{
                        pgb2.InterpolationColors = GetInterpolationColors(xls, sp, shadeColors, alpha, alpha2, opacityArray, focus, reverseGradient, fillColor2, fillColor);
					}
					else
					{
                        pgb2.SetSigmaBellShape(1 - focus);
                    }
					return pgb2;

				default:
					// Every other gradient type is linear; the angle is passed as -angle - 90, so
					// 0 becomes -90 and 90 becomes -180.
					TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(fillArea, fillColor, fillColor2, -angle - 90, true);
					if (shadeColors != null && shadeColors.Length != 0)
					{
						lgb.InterpolationColors = GetInterpolationColors(xls, sp, shadeColors, alpha, alpha2, opacityArray, focus, reverseGradient, fillColor2, fillColor);
					}
					else
					{
						lgb.SetSigmaBellShape(focus);
					}
					return lgb;
			}
		}

		/// <summary>
		/// Loads the fill image, applies its attributes into a second image and builds a texture
		/// brush from it. The nested finally blocks dispose the loaded image and then the
		/// attributes whether the brush is built, null is returned or an exception is thrown.
		/// </summary>
		internal static TUIBrush PictureBrush(LocalBinding binding, ExcelFile xls, TShapeProperties sp, TFillType fillType, TUIRectangle r, double scale)
		{
			TUIImage fillPicture = null;
			TUIImageAttributes imageAttr = null;
			try
			{
				try
				{
					double naturalWidthTW, naturalHeightTW;
					fillPicture = Render_Picture(xls, sp, fillType, out imageAttr, out naturalWidthTW, out naturalHeightTW, scale);
					if (fillPicture == null) return null;

					// The recolored copy is disposed as soon as the texture brush has been created
					// from it.
					using (TUIImage coloredPicture = fillPicture.QueryCommits(imageAttr))
					{
						double[] mytm = GetTextureTransform(fillType, ref r, scale, coloredPicture);
						return TUITextureBrush.Create(coloredPicture, mytm, binding.FixRootDest());
					}
				}
				finally
				{
					if (fillPicture != null) fillPicture.Dispose();
				}
			}
			finally
			{
				if (imageAttr != null) imageAttr.Dispose();
			}
		}

		/// <summary>
		/// Elements 0 and 3 hold the horizontal and vertical scale, and 4 and 5 move the texture to
		/// r's top-left corner; elements 1 and 2 stay zero.
		/// </summary>
		public static double[] GetTextureTransform(TFillType fillType, ref TUIRectangle r, double scale, TUIImage image)
		{
			double[] result = new double[6];
			result[4] = r.Left;
			result[5] = r.Top;
			// A picture is stretched to r: r of 200 by 100 with a 50 by 50 image gives 4 and 2.
			// Other fill types tile at the render scale, and a picture with an empty image or r
			// uses 1.
			if (fillType == TFillType.Picture && image.Width > 0 && image.Height > 0 && r.Height > 0 && r.Width > 0)
			{
				result[0] = r.Width / image.Width;
				result[3] = r.Height / image.Height;
			}
			else if (fillType != TFillType.Picture)
			{
				result[0] = scale;
				result[3] = scale;
			}
			else
			{
				result[0] = 1;
				result[3] = 1;
			}
			return result;
		}

		/// <summary>
		/// Starts from the fill color with its opacity; outside AfterInsertion mode a swapColors
		/// result means no brush is drawn.
		/// </summary>
		internal static TUIBrush SolidColorBrush(ExcelFile xls, TShapeProperties sp, FromDouble sizeFix, ThingService colorChoice)
		{
			double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

			bool swapColors;
			TUIColor flColor = Convert(xls, sp, sp.ShapeOptions.Modules(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out swapColors, 0);
			if (sizeFix.IndexSize != TShadowMode.AfterInsertion && swapColors) return null;


			// Any non-default mode replaces the color with a shadow color: shadowColor when
			// IfKeywordRole is at most 1, shadowHighlight otherwise, gray 0x808080 by default.
			if (sizeFix.IndexSize != default(TShadowMode))
			{
				TShapeOption shadowColorOption = sizeFix.IfKeywordRole <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				flColor = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(shadowColorOption, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out swapColors, 0);
				if (swapColors) return null;
			}

			// TestData draws nothing. The next two choices lighten toward white and the last two
			// darken, e.g. ScaleColor 0.6 turns (200, 100, 50) into (120, 60, 30); any other
			// choice leaves the color as is.
			switch(colorChoice)
			{
				case ThingService.TestData:
					return null;
				case ThingService.LeftRole:
					flColor = InvertColor(flColor, 0.6);
					break;
				case ThingService.OriginalChain:
					flColor = InvertColor(flColor, 0.8);
					break;
				case ThingService.OutputSave:
					flColor = ScaleColor(flColor, 0.6);
					break;
				case ThingService.LastMouseClick:
					flColor = ScaleColor(flColor, 0.8);
					break;
				default:
					break;
			}

			return TUISolidBrush.Create(flColor);
		}

		internal TUIBrush GetBrush()
		{
			return GetBrush(false);
		}

        internal TUIBrush GetBrush(bool isInShape)
        {
            // HalfDown matches no case in SolidColorBrush's switch, so the default brush color is
            // used unchanged.
            return GetBrush(isInShape, ThingService.HalfDown);
        }

        internal TUIBrush GetBrush(bool isInShape, ThingService fillChoice)
        {
            return Brush(ForeColor, xls, drawingRect, sp, sizeFix, Scale, isInShape, fillChoice);
        }

		protected static TUIBrush Brush(LocalBinding binding, ExcelFile xls, TUIRectangle r, TShapeProperties sp, FromDouble sizeFix, double scale, bool ignoreFillHitTest, ThingService fillChoice)
		{
			// Without shape options nothing can be read, so no brush.
			if (sp.ShapeOptions == null) return null;

			// && binds tighter than ||, so this test runs in the default mode, or in TheEncoders
			// mode when ignoreFillHitTest is false. The option's default is !ignoreFillHitTest,
			// and a false value means no fill.
			if (sizeFix.IndexSize == default(TShadowMode) || sizeFix.IndexSize == TShadowMode.TheEncoders && !ignoreFillHitTest)
			{
				if (!sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !ignoreFillHitTest, 4)) return null;
			}

			// Picture and gradient fills are used only in the default mode; shadow modes and
			// unlisted fill types always get a solid brush.
			if (sizeFix.IndexSize == default(TShadowMode))
			{
				var fillType = (TFillType)sp.ShapeOptions.AsInt32(TShapeOption.fillType, (int)TFillType.Solid);
				switch (fillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return PictureBrush(binding, xls, sp, fillType, r, scale);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return GradientBrush(xls, sp, r, fillType);
				}
			}

			return SolidColorBrush(xls, sp, sizeFix, fillChoice);

		}

		/// <summary>
		/// Builds a brush from a fill style object rather than from shape options; null, NoFill,
		/// Group and unknown types give no brush.
		/// </summary>
		public static TUIBrush Convert(TUIRectangle r, LocalBinding binding, ExcelFile xls, TFillStyle fs, double scale)
		{

			if (fs == null) return null;

			TFillStyleType fsType = fs.FillStyleType;
			switch (fsType)
			{
				case TFillStyleType.NoFill:
					return null;

				case TFillStyleType.Solid:
					TSolidFill sf = (TSolidFill)fs;
					TDrawingColor flc = sf.Color;
					TUIColor c = flc.ToColor(xls);
					return TUISolidBrush.Create(c);                    

				case TFillStyleType.Gradient:
					TGradientFill gf = (TGradientFill)fs;
					TDrawingLinearGradient glg = gf.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] gs = gf.GradientStops;
					// A gradient without stops gives no brush.
					if (gs == null || gs.Length < 1)  return null;

					if (glg != null)
					{
						// A linear gradient uses the first and last stop colors as its ends and
						// needs the full blend only when there are more than two stops.
						TDrawingColor gradientColor = gs[0].Color;
						TUIColor firstColor = gradientColor.ToColor(xls);
						gradientColor = gs[gs.Length-1].Color;
						TUIColor secondColor = gradientColor.ToColor(xls);
						TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(r, firstColor, secondColor, glg.Angle, gf.RotateWithShape);
						if (gs.Length > 2) lgb.InterpolationColors = GetColorBlend(gs, xls, false);
						return lgb;
					}
					
					// Any non-linear gradient becomes a path gradient whose blend is inverted, so
					// the first stop ends at the outer edge.
					TUIPathGradientBrush pgb = TUIPathGradientBrush.AsToggleValue(r);
					pgb.InterpolationColors = GetColorBlend(gs, xls, true);

					return pgb;

				case TFillStyleType.Blip:
					byte[] arrByte = ((TBlipFill)fs).Blip.PictureData;
					// A null picture gives no brush; the loaded image is disposed once the texture
					// brush has been created.
					using (TUIImage image = LoadImage(arrByte))
					{
						if (image == null) return null;
                        var fillType = TFillType.Picture;
                        return TUITextureBrush.Create(image, GetTextureTransform(fillType, ref r, scale, image), binding.FixRootDest());
					}

				case TFillStyleType.Pattern:
					TPatternFill pf = (TPatternFill)fs;
					TUIHatchStyle hatchStyle = GetHatchStyle(pf.Pattern);
					flc = pf.FgColor;
					TUIColor fgColor = flc.ToColor(xls);
					flc = pf.BgColor;
					TUIColor bgColor = flc.ToColor(xls);
					return TUIHatchBrush.Create(hatchStyle, fgColor, bgColor);

				case TFillStyleType.Group:
				default:
					return null;
			}
		}

		/// <summary>
		/// Null data gives null; the memory stream is disposed once FromStream returns.
		/// </summary>
		private static TUIImage LoadImage(byte[] bitArray)
		{
			if (bitArray == null) return null;
			using (MemoryStream ms = new MemoryStream(bitArray))
			{
				return TUIImage.FromStream(ms);
			}
		}


		/// <summary>
		/// Maps preset pattern names to hatch styles; any value not listed gives Percent90.
		/// </summary>
		private static TUIHatchStyle GetHatchStyle(TDrawingPattern prstPattern)
		{
			switch(prstPattern)
			{
				case TDrawingPattern.pct5:       return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10:       return TUIHatchStyle.Percent10;    
				case TDrawingPattern.pct20:       return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25:       return TUIHatchStyle.Percent25;       
				case TDrawingPattern.pct30:       return TUIHatchStyle.Percent30;       
				case TDrawingPattern.pct40:       return TUIHatchStyle.Percent40;       
				case TDrawingPattern.pct50:       return TUIHatchStyle.Percent50;       
				case TDrawingPattern.pct60:       return TUIHatchStyle.Percent60;       
				case TDrawingPattern.pct70:       return TUIHatchStyle.Percent70;       
				case TDrawingPattern.pct75:       return TUIHatchStyle.Percent75;       
				case TDrawingPattern.pct80:       return TUIHatchStyle.Percent80;       
				case TDrawingPattern.pct90:       return TUIHatchStyle.Percent90;       
				case TDrawingPattern.horz:       return TUIHatchStyle.Horizontal;       
				case TDrawingPattern.vert:       return TUIHatchStyle.Vertical;       
				case TDrawingPattern.ltHorz:       return TUIHatchStyle.LightHorizontal;       
				case TDrawingPattern.ltVert:       return TUIHatchStyle.LightVertical;       
				case TDrawingPattern.dkHorz:       return TUIHatchStyle.DarkHorizontal;       
				case TDrawingPattern.dkVert:       return TUIHatchStyle.DarkVertical;       
				case TDrawingPattern.narHorz:       return TUIHatchStyle.NarrowHorizontal;       
				case TDrawingPattern.narVert:       return TUIHatchStyle.NarrowVertical;       
				case TDrawingPattern.dashHorz:       return TUIHatchStyle.DashedHorizontal;       
				case TDrawingPattern.dashVert:       return TUIHatchStyle.DashedVertical;       
				case TDrawingPattern.cross:       return TUIHatchStyle.Cross;       
				case TDrawingPattern.dnDiag:       return TUIHatchStyle.DarkDownwardDiagonal;       
				case TDrawingPattern.upDiag:       return TUIHatchStyle.DarkUpwardDiagonal;       
				case TDrawingPattern.ltDnDiag:       return TUIHatchStyle.LightDownwardDiagonal;       
				case TDrawingPattern.ltUpDiag:       return TUIHatchStyle.LightUpwardDiagonal;       
				case TDrawingPattern.dkDnDiag:       return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag:       return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag:       return TUIHatchStyle.WideDownwardDiagonal;       
				case TDrawingPattern.wdUpDiag:       return TUIHatchStyle.WideUpwardDiagonal;       
				case TDrawingPattern.dashDnDiag:       return TUIHatchStyle.DashedDownwardDiagonal;       
				case TDrawingPattern.dashUpDiag:       return TUIHatchStyle.DashedUpwardDiagonal;       
				case TDrawingPattern.diagCross:       return TUIHatchStyle.DiagonalCross;       
				case TDrawingPattern.smCheck:       return TUIHatchStyle.SmallCheckerBoard;       
				case TDrawingPattern.lgCheck:       return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid:       return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid:       return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.dotGrid:       return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti:       return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti:       return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick:       return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick:       return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd:       return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd:       return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd:       return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid:       return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere:       return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave:       return TUIHatchStyle.Weave;
				case TDrawingPattern.divot:       return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle:       return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave:       return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis:       return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag:       return TUIHatchStyle.ZigZag;
				default:
					return TUIHatchStyle.Percent90;
			}

		}

		/// <summary>
		/// Builds one blend entry per stop. With invert, positions are mirrored and the order
		/// reversed, so ascending input stays ascending: stops at 0, 0.4 and 1 become entries at 0,
		/// 0.6 and 1, holding the original last, middle and first colors.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] gradientStops, ExcelFile xls, bool invert)
		{
			TUIColorBlend cb = new TUIColorBlend(gradientStops.Length);
			for (int i = 0; i < gradientStops.Length; i++)
			{
				double position = invert ? 1 - gradientStops[i].Position : gradientStops[i].Position;
				int index = invert ? gradientStops.Length - i - 1 : i;
				cb[index] = new TUIGradientStop(position, gradientStops[i].Color.ToColor(xls));
			}
			return cb;
		}

		private static TUIColorBlend GetInterpolationColors(ExcelFile xls, TShapeProperties sp, byte[] shadeColors, double alpha, double alpha2, byte[] opacityArray, double focus, bool reverseGradient, TUIColor fillColor, TUIColor fillColor2)
		{
			// The data is a 6-byte header followed by 8 bytes per stop, so 22 bytes give (22 - 6)
			// / 8 = 2 stops.
			int numberOfStops = (shadeColors.Length - 6)/8;
            TUIColorBlend cb = new TUIColorBlend(numberOfStops);

			int pos = 6;
			for (int i = 0; i < numberOfStops; i++)
			{
				bool tmp;
				double bgAlpha;
                // A per-stop opacity byte is used only when the opacity array has exactly one
                // entry per stop. Otherwise opacity runs linearly from alpha2 at the first stop to
                // alpha at the last: with 3 stops, alpha 1 and alpha2 0.5 it gives 0.5, 0.75 and
                // 1.
                if (opacityArray == null || opacityArray.Length != numberOfStops)
                {
					bgAlpha = alpha2 + (alpha - alpha2)*i/(numberOfStops - 1.0);
                }
                else
                {
                    bgAlpha = opacityArray[i] / 255.0;
                }
				// The first four bytes of each stop are a packed color, decoded like any shape
				// color.
				TUIColor stopColor = Convert(xls, sp, BitConverter.ToUInt32(shadeColors, pos), bgAlpha, true, out tmp, 0);

				// The 16-bit value at offset 5 of the stop, divided by 256, is mirrored: 256 gives
				// position 0 and 0 gives 1. The stops are also stored in reverse order, so
				// positions ascend.
				double posit = 1 - BitConverter.ToUInt16(shadeColors, pos + 5) / 256.0;
				cb[numberOfStops - 1 - i] = new TUIGradientStop (posit, stopColor);
                pos += 8;
			}
			cb.EnsureMinimumAndMaximum(fillColor, fillColor2);
			if (reverseGradient) cb.InvertColorBlend();

			// Only a focus strictly between 0 and 1 mirrors the blend around the focus point.
			if (focus > 0 && focus < 1)
			{
				cb = CenterBlend(cb, focus);
			}
			return cb;
		}

        /// <summary>
        /// Builds 2n - 1 stops: the first half squeezes the reversed blend into 0..focus, and the
        /// second half squeezes the original into focus..1. With A at 0, B at 1 and focus 0.5 the
        /// result is B at 0, A at 0.5 and B at 1. The middle entry is written twice and the second
        /// write stays.
        /// </summary>
        private static TUIColorBlend CenterBlend(TUIColorBlend cb, double focus)
		{
			int numberOfColors = cb.Count;

            TUIColorBlend cb2 = new TUIColorBlend(2 * numberOfColors - 1);

			for (int i = 0; i < numberOfColors; i++)
			{
                cb2[i] = new TUIGradientStop((1 - cb[numberOfColors - i - 1].Position) * focus, cb[numberOfColors - 1 - i].Color);
                cb2[2 * numberOfColors - 2 - i] = new TUIGradientStop(focus + cb[numberOfColors - i - 1].Position * (1 - focus), cb[numberOfColors - 1 - i].Color);
			}

            return cb2;

		}

		internal TUIPen GetPen()
		{
			// By default the line option's own default is true, so a shape without it still gets a
			// pen.
			return GetPen(true);
		}

		internal TUIPen GetPen(bool ignoreLineHitTest)
		{
			return GetPen(xls, sp, sizeFix, ignoreLineHitTest);
		}

		internal static TUIPen GetPen(ExcelFile xls, TShapeProperties sp, FromDouble sizeFix, bool ignoreLineHitTest)
		{
			uint lineColor = sp.ShapeOptions.Modules(TShapeOption.lineColor, 0xFF000000);
			// Outside AfterInsertion mode, a false line option means no pen.
			if (sizeFix.IndexSize != TShadowMode.AfterInsertion && !sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, ignoreLineHitTest, 3)) return null;

			// Width is divided by 12700 when the pen is created, so the default 9525 gives 0.75.
			double lineWidth = sp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool swapColors;
			// checkColor is false, so an out-of-range palette index draws black instead of white.
			TUIColor flColor = Convert(xls, sp, lineColor, 1, false, out swapColors, 0);
			if (sizeFix.IndexSize != TShadowMode.AfterInsertion && swapColors) return null;

			// In any shadow mode the pen takes the shadow color chosen the same way as in
			// SolidColorBrush.
			if (sizeFix.IndexSize != default(TShadowMode))
			{
				TShapeOption shadowColorOption = sizeFix.IfKeywordRole <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				flColor = Convert(xls, sp, (uint)sp.ShapeOptions.AsLong(shadowColorOption, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out swapColors, 0);
				if (swapColors) return null;
			}

			TUIPen pen = TUIPen.Create(flColor, lineWidth / 12700.0);
			// If reading or applying the dash option throws, the pen is disposed before the
			// exception is rethrown, so no undisposed pen is left behind.
			try
			{
				ErrorPipeline dashing = sp.ShapeOptions[TShapeOption.lineDashing];
				// Dashing applies only when the option exists and this flag is set; values not
				// listed keep the dash style the pen was created with, and the long-dash variants
				// map to the same styles as the short ones.
				if (dashing != null && dashing.PointerAddress)
				{
					switch ((TLineDashing)(int)dashing.Operands)
					{
						case TLineDashing.DashDotDotSys:
							pen.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.DashDotSys:
						case TLineDashing.DashDotGEL:
							pen.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.DashSys:
						case TLineDashing.DashGEL:
							pen.DashStyle = TUIDashStyle.Dash;
							break;
						case TLineDashing.DotSys:
						case TLineDashing.DotGEL:
							pen.DashStyle = TUIDashStyle.Dot;
							break;
						case TLineDashing.LongDashDotDotGEL:
							pen.DashStyle = TUIDashStyle.DashDotDot;
							break;
						case TLineDashing.LongDashDotGEL:
							pen.DashStyle = TUIDashStyle.DashDot;
							break;
						case TLineDashing.LongDashGEL:
							pen.DashStyle = TUIDashStyle.Dash;
							break;
					}
				}
			}
			catch
			{
				pen.Dispose();
				throw;
			}
			return pen;
		}

		/// <summary>
		/// Mirrors horizontally, then vertically, each within bounds.
		/// </summary>
		internal static void FlipRectangle(ref TUIRectangle r, TUIRectangle bounds, TShapeProperties sp)
		{
			if (sp.FlipH)
			{
				FlipRectangleH(ref r, ref bounds);
			}
			if (sp.FlipV)
			{
				FlipRectangleV(ref r, ref bounds);
			}
		}

		private static void FlipRectangleH(ref TUIRectangle r, ref TUIRectangle bounds)
		{
			// The rectangle's right edge lands where its left edge was, measured from the opposite
			// side: with bounds 0..100, X 10 and width 20, X becomes 70.
			r.X = bounds.Right - (r.X - bounds.Left) - r.Width;
		}

		private static void FlipRectangleV(ref TUIRectangle r, ref TUIRectangle bounds)
		{
			r.Y = bounds.Bottom - (r.Y - bounds.Top) - r.Height;
		}

		/// <summary>
		/// Changes the array's elements in place; with bounds 0..100 a point at X 10 moves to 90.
		/// </summary>
		internal static void FlipPoints(ref TPointF[] points, TUIRectangle bounds, TShapeProperties sp)
		{
			if (sp.FlipH)
			{
				FlipPointsH(ref points, bounds);
			}
			if (sp.FlipV)
			{
				FlipPointsV(ref points, bounds);
			}
		}

		protected static void FlipPointsV(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		private static void FlipPointsH(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}

		/// <summary>
		/// Read straight from the shape properties each time, so it follows any later change to sp.
		/// </summary>
		public TShapeType ShapeType
		{
			get { return sp.ShapeType; }
		}
	}
}
