/*
 * Turns a shape's stored drawing options into render brushes and pens. Packed color numbers are
 * decoded by GetQueryAsync and SchemeColor, which can recurse through the shape's own fill, line
 * and shadow colors, and IsDeleteLeft then applies opacity. GetBlockList builds brushes: it takes
 * the fill-style path in SessionParam when the shape has a ShapeFill, and otherwise makes a
 * texture, gradient or solid brush from the option table. Gradient stops come from PropertyMap or
 * EndObject, and FindOrderSeats expands two-stop blends, or three-stop blends whose ends match,
 * into many stops along a curved ramp. Instances hold the file, shape, options, rectangle and unit
 * scale, so BeginExecute and SetChildByRole can build a brush or pen without arguments.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Resolves a Pen or Brush from an object.
	/// </summary>
	internal class NoOpJob
	{
        /// <summary>
        /// Resolves a packed color through GetQueryAsync and, when opacity is below 1, replaces its
        /// alpha with opacity times 255, rounded; opacity 0.5 gives alpha 128. An opacity of 1 or
        /// more keeps the alpha GetQueryAsync produced, and noLine and recursionDepth pass through
        /// unchanged.
        /// </summary>
        private static TUIColor IsDeleteLeft(ExcelFile xls, TShapeProperties sp, uint col, double opacity, bool applyOpacity2, out bool noLine, int recursionDepth) 
		{
			TUIColor c = GetQueryAsync(xls, sp, col, applyOpacity2, out noLine, recursionDepth);
			if (opacity < 1)
			{
				return TUIColor.FromArgb((int)Math.Round(opacity * 255.0f), c.R, c.G, c.B); 
			}
			return c;
		}

		/// <summary>
		/// Decodes a 32-bit color whose top byte holds flags. Bit 0x01 of that byte means the low
		/// three bytes are red, green and blue; bit 0x08 means the low 16 bits index the file
		/// palette; bit 0x10 hands the value to SchemeColor; with none of these bits the low bytes
		/// are again read as RGB. The checks run in that order, so a flag byte of 0xFF is read as
		/// plain RGB. noLine is cleared first, and only the palette branch can set it.
		/// </summary>
		private static TUIColor GetQueryAsync(ExcelFile xls, TShapeProperties sp, uint lineColor, bool applyOpacity2, out bool noLine, int recursionDepth)
		{
			noLine = false;
			int mod = (int)((lineColor & 0xFF000000) >> 24);
			if ((mod & 0x1) != 0)
			{
				return TUIColor.FromArgb((int)lineColor & 0xFF, ((int)lineColor & 0x0000FF00) >> 8, ((int)lineColor & 0x00FF0000) >> 16); 
			}

			if ((mod & 0x08) != 0)
			{
				// Palette numbers are offset by 7: a low word of 9 gives palIndex 2, which is
				// looked up when it lies in 1..ColorPaletteCount.
				int palIndex = ((int)lineColor & 0x0000FFFF) - 7;
				if (palIndex > 0 && palIndex <= xls.ColorPaletteCount) return xls.GetColorPalette(palIndex);

				// One past the palette end, with applyOpacity2 set, reports noLine, so callers
				// that check it return no brush or pen.
				if (palIndex == xls.ColorPaletteCount + 1 && applyOpacity2)
				{
					noLine = true;
					return TUIColor.FromArgb(255, 0, 0, 0);
				}

				// Any other out-of-range index falls back to white when applyOpacity2 is set and
				// to black otherwise; a palIndex of 0 or below also lands here.
				if (applyOpacity2) return Colors.White;
				return Colors.Black;
			}

			if ((mod & 0x10) != 0)
			{
				return SchemeColor(xls, sp, lineColor, recursionDepth);
			}

			return TUIColor.FromArgb((int)lineColor & 0xFF, ((int)lineColor & 0x0000FF00) >> 8, ((int)lineColor & 0x00FF0000) >> 16); 
		}

		/// <summary>
		/// Maps the fixed color numbers 0 through 19 to BatchRequest's colors; 20 or any other
		/// value gives TUIColor.Empty.
		/// </summary>
		private static TUIColor SimpleFixedColor(long col)
		{
			switch (col)
			{
				case 0: return BatchRequest.AnIEnumerable;
				case 1: return BatchRequest.Splorg;
				case 2: return BatchRequest.SasToken;
				case 3: return BatchRequest.Ellipsis;
				case 4: return BatchRequest.TagSet;
				case 5: return BatchRequest.ReplyEmails;
				case 6: return BatchRequest.Dependency;
				case 7: return BatchRequest.MeetingLink;
				case 8: return BatchRequest.ExecutablePath;
				case 9: return BatchRequest.YesterdayLower;
				case 10: return BatchRequest.DialogState;
				case 11: return BatchRequest.FieldProps;
				case 12: return BatchRequest.CurrentHealth;
				case 13: return BatchRequest.TrueStatement;
				case 14: return BatchRequest.DatabaseName;
				case 15: return BatchRequest.Attempts;
				case 16: return BatchRequest.IndexCounters;
				case 17: return BatchRequest.TitlebarHeight;
				case 18: return BatchRequest.ConnectionType;
				case 19: return BatchRequest.WriterList;
			}
			return TUIColor.Empty;
		}

		/// <summary>
		/// Adds delta and clamps the result to the 0–255 channel range, so 250 + 10 gives 255 and 5
		/// - 10 gives 0.
		/// </summary>
		private static int ClampAdd(int value, int delta)
		{
			int result = value + delta;
			if (result < 0) result = 0;
			if (result > 255) result = 255;
			return result;
		}

		/// <summary>
		/// Shifts red, green and blue by the same amount and keeps alpha.
		/// </summary>
		private static TUIColor AddToColor(TUIColor c, int delta)
		{
			return TUIColor.FromArgb(c.A, ClampAdd(c.R, delta), ClampAdd(c.G, delta), ClampAdd(c.B, delta));
		}

		private static TUIColor AddToColor(TUIColor c, int deltaR, int deltaG, int deltaB)
		{
			return TUIColor.FromArgb(c.A, ClampAdd(c.R, deltaR), ClampAdd(c.G, deltaG), ClampAdd(c.B, deltaB));
		}

		/// <summary>
		/// Scales a channel, truncating toward zero and clamping to 0–255.
		/// </summary>
		private static int ClampMultiply(int value, double factor)
		{
			int result = (int)(value * factor);
			if (result < 0) return 0;
			if (result > 255) return 255;
			return result;
		}

		/// <summary>
		/// Darkens toward black by multiplying each channel: factor 0.6 turns R 200 into 120. Alpha
		/// is kept.
		/// </summary>
		private static TUIColor ShadeColor(TUIColor c, double factor)
		{
			return TUIColor.FromArgb(c.A, ClampMultiply(c.R, factor), ClampMultiply(c.G, factor), ClampMultiply(c.B, factor));
		}

		/// <summary>
		/// Lightens toward white by scaling each channel's distance from 255: factor 0.6 turns R
		/// 100 into 255 - (int)(155 * 0.6) = 162. Alpha is kept.
		/// </summary>
		private static TUIColor TintColor(TUIColor c, double factor)
		{
			return TUIColor.FromArgb(c.A, 255 - ClampMultiply(255 - c.R, factor), 255 - ClampMultiply(255 - c.G, factor), 255 - ClampMultiply(255 - c.B, factor));
		}

		/// <summary>
		/// Resolves a scheme-flagged color. The low byte picks the base: 0–20 selects a fixed
		/// color, 0xF0–0xF7 one of the shape's own color options (resolved again one level deeper),
		/// and 0xFF an RGB value held in the upper three bytes. Bits 0x0F00 then choose a modifier
		/// whose amount is the third byte, and bits 0x4000 and 0x2000 finally flip the channels.
		/// </summary>
		private static TUIColor SchemeColor(ExcelFile xls, TShapeProperties sp, long col, int recursionDepth)
		{
			// Scheme entries can point back at options that are themselves scheme colors; past
			// depth 20 the chain is cut and Empty is returned.
			if (recursionDepth > 20) return TUIColor.Empty;

			// Values up to 0x14 carry no modifier bits, so they return the fixed color directly.
			if (col <= 0x14L) return SimpleFixedColor(col);

			TUIColor c = TUIColor.Empty;
			// This is the base from the low byte. Bit 0x8000 overrides it with gray, and the
			// switch below can override it again.
			if ((col & 0xFF) <= 0x14L) c = SimpleFixedColor((uint)col & 0xFF);
			if ((col & 0x8000) != 0) c = Colors.Gray;
			// The third byte is the modifier amount, used as 0–255 or divided by 255 as a factor.
			int lum = (int)(((uint)col & 0xFF0000) >> 16);
			bool noLine;
			switch ((long)col & 0xFF)
			{
				case 0xF0: //fill color
					// Resolved with applyOpacity2 true; the noLine result of the nested lookup is
					// discarded here.
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xF1://line or fill color
					// When the line-drawing option reads false the fill color is used; otherwise
					// the line color is used, whose default 0x808080 reads as mid gray plain RGB.
					if (!sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
						c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out noLine, recursionDepth + 1); 
					else
						c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), sp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xF2://line color
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), sp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xF3://shadow color
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xF5://fill back color
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xF6://line back color
					// The line back color has no opacity option here, so the fixed opacity of 1
					// leaves alpha untouched.
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out noLine, recursionDepth + 1); 
					break;
				case 0xF7: //fill color
					c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out noLine, recursionDepth + 1); 
					break;
				case 0xffL: //explicit rgb in the upper bytes.
					// Red comes from the second byte, green from the third and blue from the top
					// byte; 0x336699FF gives R 0x99, G 0x66, B 0x33.
					c = TUIColor.FromArgb((int)((col & 0xFF00) >> 8), (int)((col & 0xFF0000) >> 16), (int)((col & 0xFF000000) >> 24)); 
					break;
			}

			// The modifier is applied once the base is final. For example, 0x00800102 picks fixed
			// color 2 and shades it with lum 128, so a channel of 200 becomes (int)(200 * 128 /
			// 255) = 100.
			switch (col & 0x0F00)
			{
				case 0x0100: //Shade
					c = ShadeColor(c, lum / 255.0);
					break;
				case 0x0200: //Tint
					c = TintColor(c, lum / 255.0);
					break;
				case 0x0300: //Add
					// Add and Subtract move all three channels by lum, clamped: lum 40 on R 230
					// gives 255 for Add and 190 for Subtract.
					c = AddToColor(c, lum);
					break;
				case 0x0400: //Subtract
					c = AddToColor(c, -lum);
					break;
				case 0x0500: //Gray minus color
					// Starts from an opaque gray of level lum and takes the base colour's channels
					// from it, clamped; for example, lum 100 less R 30 gives 70.
					c = AddToColor(TUIColor.FromArgb(lum, lum, lum), -c.R, -c.G, -c.B);
					break;
				case 0x0600: //black or white.
					// Thresholds each channel at lum: a channel below it goes to 0, otherwise to
					// 255. Alpha is kept.
					int r = (c.R < lum) ? 0 : 255;
					int g = (c.G < lum) ? 0 : 255;
					int b = (c.B < lum) ? 0 : 255;
					c = TUIColor.FromArgb(c.A, r, g, b);

					break;
			}

			// XOR with 0x80 moves each channel by half the range, so 0x10 becomes 0x90. Like the
			// full inversion below, it uses the three-argument FromArgb, so the previous alpha is
			// not carried over.
			if ((col & 0x4000) != 0) //invert with 128
			{
				c = TUIColor.FromArgb(c.R ^ 0x80 , c.G ^ 0x80 , c.B ^ 0x80 );
			}

			// When both invert bits are set the XOR runs first, then each channel becomes 255
			// minus itself.
			if ((col & 0x2000) != 0) //invert
			{
				c = TUIColor.FromArgb(255 - c.R , 255 - c.G, 255 - c.B); 
			}
			return c;
		}

		/// <summary>
		/// True when the options' Histogram is None or dontUseCache is false; only a non-None
		/// Histogram with dontUseCache true yields false.
		/// </summary>
		protected bool GeoIntersects(bool dontUseCache)
        {
            return IsEndOfStream.Histogram == StringAuto.None || !dontUseCache;
        }

        /// <summary>
        /// Mirrors a blend of c stops around dMiddle into 2c - 1 stops: the stops are reversed into
        /// 0..dMiddle and copied forward into dMiddle..1. With A at 0, B at 1 and dMiddle 0.5 the
        /// result is B at 0, A at 0.5 and B at 1; the middle stop is written twice with the same
        /// value.
        /// </summary>
        private static TUIColorBlend MapIdField(TUIColorBlend colors, double dMiddle)
        {
            int c = colors.Count;
            TUIColorBlend result = new TUIColorBlend(c * 2 - 1);
            for (int i = 0; i < c; i++)
            {
                result[i] = new TUIGradientStop((1 - colors[c - i - 1].Position) * dMiddle, colors[c - 1 - i].Color);
                result[c * 2 - 2 - i] = new TUIGradientStop(dMiddle + (colors[c - i - 1].Position) * (1 - dMiddle), colors[c - 1 - i].Color);
            }
            return result;
        }

        /// <summary>
        /// Builds gradient stops from the packed shade-color array: a 6-byte header followed by
        /// 8-byte entries. Each entry holds a packed color at offset 0 and a position at offset 5,
        /// read as a 16-bit value divided by 256. A null or empty array gives zero stops, and
        /// EnsureMinimumAndMaximum then fills in the ends.
        /// </summary>
        private static TUIColorBlend PropertyMap(ExcelFile xls, TShapeProperties sp, byte[] colors, double opacity, double dMin, byte[] gradientAlpha, double dMiddle, bool bRev, bool nofill2, TUIColor startColor, TUIColor endColor, bool fromCenter)
        {
            int count = 0;
            if (colors != null && colors.Length != 0) count = (colors.Length - 6) / 8;

            TUIColorBlend result = new TUIColorBlend(count);
            int pos = 6;
            for (int i = 0; i < count; i++)
            {
                bool noFill;
                double alpha;
                // Per-stop alpha comes from gradientAlpha only when it has exactly one entry per
                // stop. Otherwise alpha runs linearly from opacity at the first stop to dMin at
                // the last, so 1 to 0.5 over three stops gives 1, 0.75 and 0.5.
                if (gradientAlpha == null || gradientAlpha.Length != count) alpha = opacity + (dMin - opacity) * i / (count - 1.0);
                else alpha = gradientAlpha[i]/255.0;

                TUIColor color = IsDeleteLeft(xls, sp, BitConverter.ToUInt32(colors, pos), alpha, true, out noFill, 0);
                // A raw value of 128 gives position 0.5.
                double val = BitConverter.ToUInt16(colors, pos + 5) / 256.0;
                // Center-out gradients store the stops in reverse with flipped positions, so
                // positions that rose in the array still rise in the blend.
                if (fromCenter)
                {
                    result[count - 1 - i] = new TUIGradientStop(1 - val, color);
                }
                else
                {
                    result[i] = new TUIGradientStop(val, color);
                }

                pos += 8;
            }
            // With nofill2 the end colors are swapped before the blend is completed, and the
            // completed blend is then inverted.
            TUIColor stColor = nofill2 ? endColor : startColor;
            TUIColor edColor = nofill2 ? startColor : endColor;
            result.EnsureMinimumAndMaximum(stColor, edColor);
            if (nofill2) result.InvertColorBlend();

            // A focus strictly inside (0, 1) mirrors the blend. The side the middle lands on
            // depends on bRev, flipped again by nofill2: focus 0.3 with both false mirrors at 0.7.
            if (dMiddle > 0 && dMiddle < 1)
            {
                bool iv = bRev;
                if (nofill2) iv= !iv;
                double dCenter = iv ? dMiddle : 1 - dMiddle;
                result = MapIdField(result, dCenter);
            }
            return result;
        }
        /// <summary>
        /// Builds a gradient brush from the shape's legacy fill options. The fill color and back
        /// color are resolved with their own opacities, focus and angle set the direction and any
        /// mirroring, and the mode picks either a path gradient around a center point (ShadeCenter,
        /// ShadeShape) or a linear gradient. Returns null when the target rectangle has no area.
        /// </summary>
        internal static TUIBrush HasSet(ExcelFile xls, TShapeProperties spp, TUIRectangle r, TFillType mode)
        {
            TUIRectangle rect = r;

            // When this option check returns true, the fill rectangle comes from four explicit
            // options instead of r; r is still used below to place the path gradient's center.
            if (spp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                rect = TUIRectangle.FromLTRB(spp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), spp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    spp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), spp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }
            if (rect.Width <= 0 || rect.Height <= 0) return null;

            bool noLine;
            double opacity = spp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            TUIColor color = IsDeleteLeft(xls, spp, spp.ShapeOptions.WriteUInt64(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out noLine, 0); 

            double opacity2 = spp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor backcolor = IsDeleteLeft(xls, spp, spp.ShapeOptions.WriteUInt64(TShapeOption.fillBackColor, 0xFFFFFFFF), opacity2, true, out noLine, 0); 
        
            bool fromCenter = (mode == TFillType.ShadeCenter || mode == TFillType.ShadeShape);

            // Center-out fills ignore the angle. Otherwise it is brought into (-360, 360): 450
            // becomes 90 and -400 becomes -40.
            double angle = fromCenter ? 0 : spp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angle <= -360) angle += 360;
            while (angle >= 360) angle -= 360;

            // Focus is a percentage clamped to -100..100. A negative focus has 100 added and flips
            // both bRev and nofill2; focus then becomes 1 - focus / 100, and a result of 1 (input
            // 0 or -100) turns into 0 with another bRev flip. For example, 50 gives 0.5, 100 gives
            // 0, and -30 gives 0.3 with both flags flipped.
            double focus = spp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool bRev = !fromCenter;
            bool nofill2 = false;
            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;
            if (focus < 0)
            {
                focus += 100;
                bRev = !bRev;
                nofill2 = !nofill2;
            }
            focus = 1 - focus / 100;
            if (focus >= 1) { focus = 0; bRev = !bRev; }
            // A negative angle also reverses the direction.
            if (angle < 0) { bRev = !bRev; }

            // Reversing swaps the two colors together with their opacities, so the later steps can
            // always treat color as the start.
            if (bRev)
            {
                SwapColors(ref opacity, ref color, ref opacity2, ref backcolor);
            }

            byte[] shadeColors = spp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
            byte[] gradientAlpha = spp.ShapeOptions.GetGradientStopAlpha();

            // Both path modes are built the same way: a gradient over rect whose center sits at
            // fillToLeft and fillToTop, taken as fractions of r's width and height.
            if (mode == TFillType.ShadeCenter)
            {
                double toleft = spp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                double totop = spp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                TPointF pa = new TPointF(r.Left + toleft * r.Width, r.Top + totop * r.Height);

                TUIPathGradientBrush pgb = TUIPathGradientBrush.AddObject(true, rect, pa);
                pgb.CenterColor = color;
                pgb.SurroundColor = backcolor;
                // Custom stops or a nonzero focus go through PropertyMap; otherwise a smooth
                // two-color ramp puts the back color at position 0 and the fill color at 1.
                if ((shadeColors != null && shadeColors.Length != 0) || focus != 0)
                {
                    pgb.InterpolationColors = FindOrderSeats(PropertyMap(xls, spp, shadeColors, opacity, opacity2, gradientAlpha, focus, bRev, nofill2, color, backcolor, fromCenter));
                }
                else
                {
                    pgb.InterpolationColors = GetReadPoint(backcolor, color, 0, 1);
                }
                return pgb;
            }

            if (mode == TFillType.ShadeShape)
            {
                double toleft2 = spp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                double totop2 = spp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

                TPointF pa2 = new TPointF(r.Left + toleft2 * r.Width, r.Top + totop2 * r.Height);
                TUIPathGradientBrush pgb2 = TUIPathGradientBrush.AddObject(true, rect, pa2);
                pgb2.CenterColor = color;
                pgb2.SurroundColor = backcolor;

                // This uses the same stop choice as the ShadeCenter branch.
                if ((shadeColors != null && shadeColors.Length != 0) || focus != 0)
                {
                    pgb2.InterpolationColors = FindOrderSeats(PropertyMap(xls, spp, shadeColors, opacity, opacity2, gradientAlpha, focus, bRev, nofill2, color, backcolor, fromCenter));
                }
                else
                {
                    pgb2.InterpolationColors = GetReadPoint(backcolor, color, 0, 1);
                }

                return pgb2;
            }

            // dontRotate is true, so the brush angle is -angle - 90 and shape rotation has no
            // effect; an angle of 45 gives -135. ShadeScale is passed as the final Create flag.
            double brushAngle = VisitRuleSet(spp, true, -angle - 90);
            TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(rect, color, backcolor, brushAngle, mode == TFillType.ShadeScale);
            if ((shadeColors != null && shadeColors.Length != 0) || focus != 0)
            {
                lgb.InterpolationColors = FindOrderSeats(PropertyMap(xls, spp, shadeColors, opacity, opacity2, gradientAlpha, focus, bRev, nofill2, color, backcolor, fromCenter));
            }
            else
            {
                // Without custom stops the linear ramp runs from color to back color, the reverse
                // of the path branches.
                lgb.InterpolationColors = GetReadPoint(color, backcolor, 0, 1);
            }

            return lgb;
        }

        /// <summary>
        /// Removes the shape's rotation from a brush angle unless dontRotate is set or no shape is
        /// given. When exactly one of FlipH and FlipV is set, the rotation is negated first: brush
        /// 30, rotation 10 and FlipH only give 30 - (-10) = 40.
        /// </summary>
        private static double VisitRuleSet(TShapeProperties shapeprop, bool dontRotate, double brushAngle)
        {
            if (shapeprop != null && !dontRotate)
            {
                double baseRotation = shapeprop.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shapeprop.FlipH ^ shapeprop.FlipV) baseRotation = -baseRotation;
                return brushAngle - baseRotation;
            }
            return brushAngle;
        }
        
        /// <summary>
        /// Swaps both colors and both opacities as pairs, so each opacity stays with its color.
        /// </summary>
        private static void SwapColors(ref double opacity, ref TUIColor color, ref double opacity2, ref TUIColor backcolor)
        {
            TUIColor tc = backcolor;
            backcolor = color;
            color = tc;

            double o = opacity2;
            opacity2 = opacity;
            opacity = o;
        }

        /// <summary>
        /// Loads the fill image that sp.IsTestMethod returns as a stream and reports its size and
        /// image attributes; returns null when there is no stream. Width and height are scaled by
        /// convertVerticalUnit, and if either ends up 0 the image's own size in points replaces
        /// both.
        /// </summary>
        internal static TUIImage NoSemiColon3(ExcelFile xls, TShapeProperties sp, TFillType mode, out TUIImageAttributes imageAttributes, out double width, out double height, double convertVerticalUnit)
        {
            using (Stream dataStream = sp.IsTestMethod(xls, mode, out imageAttributes, out width, out height))
            {
                if (dataStream == null) return null;
                TUIImage result = TUIImage.FromStream(dataStream);

                height = height * convertVerticalUnit;
                width = width * convertVerticalUnit;

                if (width == 0 || height == 0)
                {
                    width = result.WidthInPoints;
                    height = result.HeightInPoints;
                }

                double fillOpacity = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                // Pattern fills recolor the image with the back and fore colors, both resolved
                // with the fill opacity. Other modes only get transparency, and only when the fill
                // opacity is below 1.
                if (mode == TFillType.Pattern)
                {
                    bool noLine;
                    TUIColor bgCol = IsDeleteLeft(xls, sp, sp.ShapeOptions.WriteUInt64(TShapeOption.fillBackColor, 0xFFFFFFFF), fillOpacity, true, out noLine, 0); 
                    TUIColor fgCol = IsDeleteLeft(xls, sp, sp.ShapeOptions.WriteUInt64(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out noLine, 0); 
                    TUIImageAttributes.ColorImage(ref imageAttributes, bgCol, fgCol);
                }
                else if (fillOpacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref imageAttributes, fillOpacity);
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a texture brush from the shape's picture or pattern fill, or returns null when
        /// no image is found. The loaded image and its attributes belong to this method and are
        /// disposed in the finally block on every path. img2, the copy with the attributes applied,
        /// is disposed once Create returns.
        /// </summary>
        internal static TUIBrush WithIdentity(DbiDbgHdr anchor9, ExcelFile xls, TShapeProperties sp, TFillType mode, TUIRectangle r, double convertVerticalUnit)
        {
            TUIImage img = null;
            TUIImageAttributes imageAttributes = null;
            try
            {
                double width, height;
                img = NoSemiColon3(xls, sp, mode, out imageAttributes, out width, out height, convertVerticalUnit);
                if (img == null) return null;
                using (TUIImage img2 = img.TestSetAliases(imageAttributes))
                {
                    double[] ma = TestOr(mode, ref r, convertVerticalUnit, img2);
                    return TUITextureBrush.Create(img2, ma, anchor9.ScriptName());
                }
            }
            finally
            {
                if (img != null) img.Dispose();
                if (imageAttributes != null) imageAttributes.Dispose();
            }
        }

		/// <summary>
		/// Builds the 6-entry texture transform: entries 0 and 3 scale, entries 4 and 5 offset to
		/// the rectangle's top-left, and entries 1 and 2 stay 0. A Picture with positive sizes is
		/// stretched to fit, so a 200x100 rect over a 50x25 image gives 4 and 4. Other fill types
		/// use fillOriginalSize for both scales, and a Picture with any zero or negative size uses
		/// 1.
		/// </summary>
		public static double[] TestOr(TFillType fillType, ref TUIRectangle rect, double fillOriginalSize, TUIImage img2)
		{
            double[] ma = new double[] { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };

            ma[4] = rect.Left;
            ma[5] = rect.Top;

            if (fillType == TFillType.Picture && img2.Width > 0 && img2.Height > 0 && rect.Height > 0 && rect.Width > 0)
            {
                ma[0] = rect.Width / img2.Width;
                ma[3] = rect.Height / img2.Height;
            }
            else if (fillType != TFillType.Picture)
            {
                ma[0] = fillOriginalSize;
                ma[3] = fillOriginalSize;
            }
            else
            {
                ma[0] = 1;
                ma[3] = 1;
            }
            return ma;
        }

        /// <summary>
        /// Makes a solid brush from the fill color, or from the shadow color when the Histogram is
        /// not None. A noLine on the fill color drops the brush unless the Histogram is
        /// DefaultGroup; a noLine on the shadow color always drops it. The final color goes through
        /// ApplyAndCheckDisplay.
        /// </summary>
        internal static TUIBrush OnGripExpose(ExcelFile xls, TShapeProperties sp, StartOption property, ReplayGui dpiv)
        {
            double opacity = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool noLine;
            TUIColor color = IsDeleteLeft(xls, sp, sp.ShapeOptions.WriteUInt64(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out noLine, 0); 

            if (property.Histogram != StringAuto.DefaultGroup && noLine) return null;

            if (property.Histogram != StringAuto.None)
            {
                // A CloudOwnerSync above 1 selects the shadow highlight option instead of the
                // shadow color; the default 0x808080 reads as mid gray.
                TShapeOption optShadowColor = (property.CloudOwnerSync > 1) ? TShapeOption.shadowHighlight : TShapeOption.shadowColor;
                color = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(optShadowColor, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out noLine, 0); 
                if (noLine) return null;
            }

            if (!ApplyAndCheckDisplay(ref color, dpiv)) return null;
            return TUISolidBrush.Create(color);
        }

		/// <summary>
		/// Adjusts a color for the given display mode. Two modes lighten with TintColor (0.6 more
		/// than 0.8) and two darken with ShadeColor (0.6 more than 0.8). BindingParser returns
		/// false so callers make no brush, while AllDone or any unlisted value keeps the color.
		/// </summary>
		private static bool ApplyAndCheckDisplay(ref TUIColor c, ReplayGui dpiv)
		{
			switch (dpiv)
			{
				case ReplayGui.BindingParser:
					return false;
				case ReplayGui.StreamAndCsv:
                    c = TintColor(c, 0.6);
					break;
				case ReplayGui.BlendOps:
                    c = TintColor(c, 0.8);
					break;
				case ReplayGui.NoFocusMessage:
                    c = ShadeColor(c, 0.6);
					break;
				case ReplayGui.Interfaces:
                    c = ShadeColor(c, 0.8);
					break;
				case ReplayGui.AllDone:
					break;
			}

			return true;
		}

        /// <summary>
        /// Builds this instance's brush with dontUseCache2 false and no display adjustment; CloneTo
        /// and TrueReturnsT leave those two choices to the caller.
        /// </summary>
        internal TUIBrush BeginExecute()
        {
            return CloneTo(false);
        }

        internal TUIBrush CloneTo(bool curveFitter)
        {
            return TrueReturnsT(curveFitter, ReplayGui.AllDone);
		}

        /// <summary>
        /// Passes the stored anchor, file, OrdinaryUser rectangle, shape, options and unit scale to
        /// GetBlockList.
        /// </summary>
        internal TUIBrush TrueReturnsT(bool cacheNumber, ReplayGui dpiV)
        {
            return GetBlockList(FireMethod, GetPointer, OrdinaryUser, Edges, IsEndOfStream, Senders, cacheNumber, dpiV);
        }

        /// <summary>
        /// Chooses how a shape's brush is built. A ShapeFill, when present, takes precedence and
        /// goes through SessionParam. Otherwise the option table decides: under a None Histogram
        /// the fill type picks a texture or gradient brush, and every remaining case ends in
        /// OnGripExpose's solid brush.
        /// </summary>
        protected static TUIBrush GetBlockList(DbiDbgHdr anchor4, ExcelFile xls, TUIRectangle r, TShapeProperties sp, StartOption p, double convertVerticalUnit, bool dontUseCache2, ReplayGui dpiv2)
        {
            if (sp.ShapeOptions == null) return null;

            if (sp.ShapeFill != null)
            {
                if (!sp.ShapeFill.HasFill) return null;
                TFillStyle fillStyle = sp.ShapeFill.GetFill(xls);
                return SessionParam(r, anchor4, xls, fillStyle, convertVerticalUnit, dpiv2, sp);
            }

            // && binds tighter than ||, so fNoFillHitTest is checked for a None Histogram, or for
            // LabelWidth when dontUseCache2 is false. If that check reads false no brush is made;
            // its default is !dontUseCache2.
            if (p.Histogram == StringAuto.None || p.Histogram == StringAuto.LabelWidth && !dontUseCache2)
                if (!sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !dontUseCache2, 4))
                    return null;

            if (p.Histogram == StringAuto.None)
            {
                int fillType = sp.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                // Fill types not listed here fall through to OnGripExpose.
                switch ((TFillType)fillType)
                {
                    case TFillType.Picture:
			        case TFillType.PictureDynamic:
                    case TFillType.Pattern:
                        return WithIdentity(anchor4, xls, sp, (TFillType)fillType, r, convertVerticalUnit);
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.Shade:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return HasSet(xls, sp, r, (TFillType)fillType);
                }
            }
            return OnGripExpose(xls, sp, p, dpiv2);
        }

		/// <summary>
		/// Builds a brush from a fill style with no display adjustment.
		/// </summary>
		public static TUIBrush MoveViewUp(TUIRectangle rect, DbiDbgHdr anchor2, ExcelFile xls, TFillStyle fillStyle, double fillOriginalSize, TShapeProperties sp)
		{
            return SessionParam(rect, anchor2, xls, fillStyle, fillOriginalSize, ReplayGui.AllDone, sp);
		}

        /// <summary>
        /// Turns a fill style into a brush. NoFill, Group, unknown styles and a null style give
        /// null. Solid colors pass through ApplyAndCheckDisplay, gradients become linear or path
        /// brushes, picture fills become texture brushes and patterns become hatch brushes; only
        /// the Solid case uses the display mode.
        /// </summary>
        public static TUIBrush SessionParam(TUIRectangle rect, DbiDbgHdr anchor, ExcelFile xls, TFillStyle fillStyle, double fillOriginalSize, ReplayGui p_DesignTimeOnlyShading, TShapeProperties p_Shp)
        {
			if (fillStyle == null) return null;
            TFillStyleType ft = fillStyle.FillStyleType;
            switch (ft)
            {
                case TFillStyleType.NoFill:
                    return null;
                case TFillStyleType.Solid:
                    TDrawingColor drawingColor = ((TSolidFill)fillStyle).Color;
                    TUIColor color = drawingColor.ToColor(xls);
                    if (!ApplyAndCheckDisplay(ref color, p_DesignTimeOnlyShading)) return null;
                    return TUISolidBrush.Create(color);
                case TFillStyleType.Gradient:
                    // Gradients need an area and at least one stop; the first and last stops
                    // supply the end colors.
                    if (rect.Width == 0 || rect.Height == 0) return null;
                    TGradientFill gradientFill = (TGradientFill)fillStyle;
                    TUIRectangle paintRect = rect;

                    TDrawingLinearGradient lgd = gradientFill.GradientDef as TDrawingLinearGradient;
                    TDrawingGradientStop[] stops = gradientFill.GradientStops;
                    if (stops == null || stops.Length < 1) return null;
                    if (lgd != null)
                    {
                        TUIColor color1 = stops[0].Color.ToColor(xls);
                        TUIColor color2 = stops[stops.Length - 1].Color.ToColor(xls);

                        // The shape's rotation is subtracted only when RotateWithShape is false,
                        // because that flag is passed as dontRotate.
                        double angle = DomainBase.ExecuteView(VisitRuleSet(p_Shp, gradientFill.RotateWithShape, lgd.Angle), 360);
                        TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(paintRect, color1, color2, angle, lgd.Scaled);
                        // Stops that HasInterpolationColors accepts go through EndObject in their
                        // own order; otherwise a smooth two-color ramp joins the end colors.
                        if (TUIColorBlend.HasInterpolationColors(stops))
                        {
                            lgb.InterpolationColors = FindOrderSeats(EndObject(stops, xls, false, color1, color2));
                        }
                        else
                        {
                            lgb.InterpolationColors = GetReadPoint(color1, color2, 0, 1);
                        }

                        return lgb;
                    }

                    // Path gradients are center-out unless the path type is Circle; with no path
                    // definition fromCenter stays true.
                    bool fromCenter = true;
                    TDrawingPathGradient pgd = gradientFill.GradientDef as TDrawingPathGradient;
                    if (pgd != null)
                    {
                        fromCenter = (pgd.Path != TPathShadeType.Circle);
                    }

                    // The center defaults to the rectangle's top-left corner. With a FillToRect it
                    // sits at that rect's left and top as fractions of the width and height, so
                    // left 0.5 on a rectangle from 10 to 110 gives 60.
                    TPointF pa = new TPointF(rect.Left, rect.Top);
                    if (pgd != null && pgd.FillToRect != null)
                    {
                        pa = new TPointF(rect.Left + pgd.FillToRect.Value.Left * rect.Width, rect.Top + pgd.FillToRect.Value.Top * rect.Height);
                    }
                    TUIPathGradientBrush pgb = TUIPathGradientBrush.AddObject(fromCenter, paintRect, pa);
                    TUIColor color3 = stops[0].Color.ToColor(xls);
                    TUIColor color4 = stops[stops.Length - 1].Color.ToColor(xls);

                    // EndObject inverts the path stops, and the end colors are passed swapped,
                    // last before first.
                    pgb.InterpolationColors = FindOrderSeats(EndObject(stops, xls, true, color4, color3));
                    return pgb;

                case TFillStyleType.Blip:
                    TBlipFill blipFill = (TBlipFill)fillStyle;
                    // The using blocks dispose the image, its attributes and the attributed copy
                    // once the texture brush is created; missing picture data gives null.
                    using (TUIImage img = TestReconnect(blipFill.Blip.PictureData))
                    {
                        if (img == null) return null;
                        using (TUIImageAttributes ia = SortAscending(blipFill.Blip.AnimalProperty))
                        {
                            using (TUIImage img2 = img.TestSetAliases(ia))
                            {
                                // Tiled fills go through the PictureDynamic type, so their scale
                                // is fillOriginalSize; other blip fills stretch to rect.
                                double[] ma = TestOr((blipFill.FillMode is TBlipFillTile) ? TFillType.PictureDynamic : TFillType.Picture, ref rect, fillOriginalSize, img2);
                                return TUITextureBrush.Create(img2, ma, anchor.ScriptName());
                            }
                        }
                    }

                case TFillStyleType.Pattern:
                    TPatternFill pf = (TPatternFill)fillStyle;
                    TUIHatchStyle hs = PullAll(pf.Pattern);
                    TUIColor fgColor = pf.FgColor.ToColor(xls);
                    TUIColor bgColor = pf.BgColor.ToColor(xls);
                    return TUIHatchBrush.Create(hs, fgColor, bgColor);

                case TFillStyleType.Group:
                    return null;

                default:
                    return null;
            }
        }
		
		/// <summary>
		/// Builds image attributes from a blip's transform list. Only AlphaModFix entries count,
		/// and their alphas multiply, so 0.5 and 0.8 give 0.4. Attributes are returned only when
		/// the product is in [0, 1); a null list, no alpha entries or a product of 1 or more give
		/// null.
		/// </summary>
		private static TUIImageAttributes SortAscending(TBlipTransformList bt)
		{
			TUIImageAttributes ta = null;
			if (bt == null) return ta;

			double alpha = 1;
			for (int i = 0; i < bt.Length; i++)
			{
                switch (bt[i].TransformType)
                {
                    case TBlipTransformType.Unknown:
                    case TBlipTransformType.ColorChange:
                        continue;
                    case TBlipTransformType.AlphaModFix:
                        break;
                    default:
                        continue;
                }
                alpha *= ((TAlphaModFixBlipTransform)bt[i]).Alpha;
			}

			if (alpha >= 0 && alpha < 1)
			{
				TUIImageAttributes.MakeTransparent(ref ta, alpha);
			}

			return ta;
		}

		/// <summary>
		/// Reads image bytes through a MemoryStream; null bytes give null.
		/// </summary>
		private static TUIImage TestReconnect(byte[] bin)
		{
			if (bin == null) return null;
			using (MemoryStream ms = new MemoryStream(bin)) return TUIImage.FromStream(ms);
		}

        /// <summary>
        /// Maps drawing patterns to hatch styles. Some patterns share a result: dnDiag and dkDnDiag
        /// both give DarkDownwardDiagonal, upDiag and dkUpDiag both give DarkUpwardDiagonal, and
        /// lgGrid gives Cross like cross. Unlisted patterns give Percent90.
        /// </summary>
        private static TUIHatchStyle PullAll(TDrawingPattern pattern)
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
            }
            return TUIHatchStyle.Percent90;
        }

        /// <summary>
        /// Converts drawing stops to a blend. With invert, each position becomes 1 - position and
        /// the order is reversed, so ascending stops at 0.2 and 0.9 come out ascending at 0.1 and
        /// 0.8. The given start and end colors are then passed to EnsureMinimumAndMaximum.
        /// </summary>
        private static TUIColorBlend EndObject(TDrawingGradientStop[] stops, ExcelFile xls, bool invert, TUIColor startColor, TUIColor endColor)
        {
            TUIColorBlend result = new TUIColorBlend(stops.Length);
            for (int i = 0; i < stops.Length; i++)
            {
                double pos = invert ? 1 - stops[i].Position : stops[i].Position;
                int index = invert ? stops.Length - i - 1 : i;
                result[index] = new TUIGradientStop(pos, stops[i].Color.ToColor(xls));
            }
            result.EnsureMinimumAndMaximum(startColor, endColor);
            return result;
        }

        /// <summary>
        /// Expands simple blends into a dense curved ramp. Only blends with exactly two stops, or
        /// three whose first and last colors match, are expanded; anything else, including fewer
        /// than two stops, is returned as is. Each neighbouring pair becomes a GetReadPoint run and
        /// the runs are joined in order, so stops at 0, 0.5 and 1 give 128 + 128 = 256 stops.
        /// </summary>
        private static TUIColorBlend FindOrderSeats(TUIColorBlend colors)
        {
            if (colors.Count < 2 || !IsSigned(colors)) return colors;
            int total = 0;

            TUIColorBlend[] blends = new TUIColorBlend[colors.Count - 1];
            for (int i = 0; i < blends.Length; i++)
            {
                blends[i] = GetReadPoint(colors[i].Color, colors[i + 1].Color, colors[i].Position, colors[i + 1].Position);
                total += blends[i].Count;
            }

            TUIColorBlend result = new TUIColorBlend(total);
            int r = 0;
            for (int i = 0; i < blends.Length; i++)
            {
                for (int j = 0; j < blends[i].Count; j++)
                {
                    result[r] = blends[i][j];
                    r++;
                }
            }
            return result;
        }

        /// <summary>
        /// Decides whether FindOrderSeats expands a blend. It is only called with two or more
        /// stops, so index 2 exists whenever it is read.
        /// </summary>
        private static bool IsSigned(TUIColorBlend colors)
        {
            if (colors.Count == 2) return true;
            if (colors.Count > 3) return false;
            return colors[0].Color == colors[2].Color;
        }

        /// <summary>
        /// Samples a ramp between two colors with (int)(256 * span) stops, so a full 0..1 span
        /// gives 256 stops and a span under 1/256 gives none. Each channel c maps to t = 1 - sqrt(1
        /// - c/255), t is interpolated linearly, and the stop takes 255 * (2t - t^2). That curve
        /// undoes the first mapping, so the ends return their own channels apart from truncation.
        /// Midway from 0 to 255, t is 0.5 and the channel is (int)(0.75 * 255) = 191.
        /// </summary>
        private static TUIColorBlend GetReadPoint(TUIColor start, TUIColor end, double startPos, double endPos)
        {
            TUIColorBlend blend = new TUIColorBlend((int)(256 * (endPos - startPos)));
            //We use a parabola so gradient goes smoothly from color to color.
            double t1a = 1 - Math.Sqrt(1 - start.A / 255.0);
            double t1r = 1 - Math.Sqrt(1 - start.R / 255.0);
            double t1g = 1 - Math.Sqrt(1 - start.G / 255.0);
            double t1b = 1 - Math.Sqrt(1 - start.B / 255.0);

            double t2a = 1 - Math.Sqrt(1 - end.A / 255.0);
            double t2r = 1 - Math.Sqrt(1 - end.R / 255.0);
            double t2g = 1 - Math.Sqrt(1 - end.G / 255.0);
            double t2b = 1 - Math.Sqrt(1 - end.B / 255.0);

            for (int i = 0; i < blend.Count; i++)
            {
                // A blend with a single stop places it at startPos.
                double x = blend.Count > 1 ? i / (blend.Count - 1.0) : 0;
                double ta = t1a + x * (t2a - t1a);
                double tr = t1r + x * (t2r - t1r);
                double tg = t1g + x * (t2g - t1g);
                double tb = t1b + x * (t2b - t1b);

                blend[i] = new TUIGradientStop(startPos + x * (endPos - startPos), TUIColor.FromArgb(
                    (int)((-ta * ta + 2 * ta) * 255),
                    (int)((-tr * tr + 2 * tr) * 255),
                    (int)((-tg * tg + 2 * tg) * 255),
                    (int)((-tb * tb + 2 * tb) * 255)));
            }

            return blend;
        }

        /// <summary>
        /// Builds this instance's pen with the line-drawing option defaulting to true.
        /// </summary>
        internal TUIPen SetChildByRole()
        {
            return ReadProperties(true);
        }

		/// <summary>
		/// Passes the stored file, shape, options and unit scale to PreOrder; miterlimit is only
		/// the default for the line-drawing option.
		/// </summary>
		internal TUIPen ReadProperties(bool miterlimit)
		{
			return PreOrder(GetPointer, Edges, IsEndOfStream, miterlimit, Senders);
		}

		/// <summary>
		/// Builds a pen from the shape's line options. Outside DefaultGroup, a line-drawing option
		/// that reads false gives null. The color starts as the line color and is replaced by the
		/// shadow color when the Histogram is not None. Width defaults to 9525 and is divided by
		/// 12700 and scaled by convertVerticalUnit, so the default becomes 0.75 times that scale.
		/// </summary>
		internal static TUIPen PreOrder(ExcelFile xls, TShapeProperties sp, StartOption p, bool miterlimit, double convertVerticalUnit)
		{
			// The default 0xFF000000 has flag bit 0x01 set, so GetQueryAsync reads it as RGB
			// black.
			uint color = sp.ShapeOptions.WriteUInt64(TShapeOption.lineColor, 0xFF000000); 
			if (p.Histogram != StringAuto.DefaultGroup && !sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, miterlimit, 3)) return null;

			double width = 0;
			width = sp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

			bool noLine;
			// Resolved with opacity 1 and applyOpacity2 false, so an out-of-range palette index
			// gives black.
			TUIColor c = IsDeleteLeft(xls, sp, color, 1, false, out noLine, 0);
			if (p.Histogram != StringAuto.DefaultGroup && noLine) return null;

			if (p.Histogram != StringAuto.None)
			{
				TShapeOption optShadowColor = (p.CloudOwnerSync > 1) ? TShapeOption.shadowHighlight : TShapeOption.shadowColor;
				c = IsDeleteLeft(xls, sp, (uint)sp.ShapeOptions.AsLong(optShadowColor, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out noLine, 0); 
				if (noLine) return null;
			}


			// The pen belongs to this method until it is returned: any exception while configuring
			// it disposes the pen before rethrowing.
			TUIPen p1 = TUIPen.Create(c, width / 12700f * convertVerticalUnit);
			try
			{
				//dash
				ConsoleMode ld = sp.ShapeOptions[TShapeOption.lineDashing];
				// Dashing is applied only when the option is present and its flag is set, with the
				// value converted to TLineDashing.
				if (ld != null && ld.HttpWebRequest) p1.DashStyle = DetectAXFormat((TLineDashing)(int)ld.NancyEngine);

				p1.Zoom100 = convertVerticalUnit;
				p1.HeadArrow = DefaultFor(sp);
				p1.TailArrow = WithBehavior(sp);
				// These flat caps and round joins, like the arrowheads above, are defaults. A
				// ShapeLine overrides all of them and sets the miter limit, which is -1 without a
				// line style or limit.
				p1.LineCap = TLineCap.Flat;
				p1.LineJoin = TLineJoin.Round;

				TShapeLine line = sp.ShapeLine;
				if (line != null)
				{
					TLineCap lc = line.GetCap(xls);
					p1.LineCap = lc;
					TLineJoin lj = line.GetJoin(xls);
					p1.LineJoin = lj;
					p1.MiterLimit = (line.LineStyle == null) ? -1 : (double)(line.LineStyle.MiterLim ?? -1);
					p1.HeadArrow = line.GetHeadArrow(xls);
					p1.TailArrow = line.GetTailArrow(xls);
				}
			} 
			catch
			{
				p1.Dispose();
				throw;
			}
			return p1;
		}

		/// <summary>
		/// Reads the start arrowhead. Style None gives TLineArrow.None; otherwise length and width
		/// default to option value 1 and map through GetMatch and GetColumn.
		/// </summary>
		private static TLineArrow DefaultFor(TShapeProperties resolver)
		{
            TArrowStyle arrowStyle = (TArrowStyle)(int)resolver.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);

			if (arrowStyle != TArrowStyle.None)
			{
				long hLength = resolver.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1); 
				long wLength = resolver.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1); 
				return new TLineArrow(arrowStyle, GetMatch(hLength), GetColumn(wLength));
			}
			return TLineArrow.None;
		}

		/// <summary>
		/// Does the same as DefaultFor, using the end arrowhead options.
		/// </summary>
		private static TLineArrow WithBehavior(TShapeProperties sp)
		{
			TArrowStyle arrowStyle = (TArrowStyle)(int)sp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

			if (arrowStyle != TArrowStyle.None)
			{
                long hLength = sp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                long wLength = sp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1); 
				return new TLineArrow(arrowStyle, GetMatch(hLength), GetColumn(wLength));
			}
			return TLineArrow.None;
		}

        /// <summary>
        /// Unlisted length values give Medium.
        /// </summary>
        private static TArrowLen GetMatch(long hLength)
        {
            switch (hLength)
            {
                case (long)MsoArrowLength.msoArrowheadShort:
                    return TArrowLen.Small;
                case (long)MsoArrowLength.msoArrowheadMedium:
                    return TArrowLen.Medium;
                case (long)MsoArrowLength.msoArrowheadLong:
                    return TArrowLen.Large;
            }
            return TArrowLen.Medium;
        }

		/// <summary>
		/// Unlisted width values give Medium, matching GetMatch's cases.
		/// </summary>
		private static TArrowWidth GetColumn(long wLength)
		{
            switch (wLength)
            {
                case (long)MsoArrowLength.msoArrowheadShort:
                    return TArrowWidth.Small;
                case (long)MsoArrowLength.msoArrowheadMedium:
                    return TArrowWidth.Medium;
                case (long)MsoArrowLength.msoArrowheadLong:
                    return TArrowWidth.Large;
            }
            return TArrowWidth.Medium;
		}

        /// <summary>
        /// Maps line dashing to a dash style. DashSys and DotGEL share SmallDash, and any unlisted
        /// value gives Solid.
        /// </summary>
        public static TUIDashStyle DetectAXFormat(TLineDashing ld)
        {
            switch (ld)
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
        /// Mirrors bounds inside containingBlock for each flip flag set: horizontally for FlipH,
        /// then vertically for FlipV, both when both are set. Only bounds changes, since
        /// containingBlock is a by-value copy.
        /// </summary>
        internal static void InitRequest(ref TUIRectangle bounds, TUIRectangle containingBlock, TShapeProperties sp)
        {
            if (sp.FlipH) SubmitGoal(ref bounds, ref containingBlock);
            if (sp.FlipV) CollectAll(ref bounds, ref containingBlock);
        }

        private static void SubmitGoal(ref TUIRectangle r, ref TUIRectangle r2)
        {
            // The gap from the container's left becomes the gap from its right: a container
            // spanning 0..100 with X 10 and width 20 gives X 70.
            r.X = (r2.Right - (r.X - r2.Left) - r.Width);
        }
        private static void CollectAll(ref TUIRectangle r, ref TUIRectangle r2)
        {
            r.Y = (r2.Bottom - (r.Y - r2.Top) - r.Height);
        }
        /// <summary>
        /// Mirrors points across bounds in place, once for each flip flag set.
        /// </summary>
        internal static void MinusEq(ref TPointF[] points, TUIRectangle bounds, TShapeProperties sp)
        {
            if (sp.FlipH) MinusEq(ref points, bounds);
            if (sp.FlipV) LogProc(ref points, bounds);
        }

        protected static void LogProc(ref TPointF[] points, TUIRectangle r2)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // With top 0 and bottom 100, Y 30 maps to 70; MinusEq below applies the same rule
                // to X.
                points[i].Y = (r2.Bottom - (points[i].Y - r2.Top));
            }
        }

        private static void MinusEq(ref TPointF[] points, TUIRectangle r2)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X = (r2.Right - (points[i].X - r2.Left));
            }
        }

		/// <summary>
		/// Shape type, read through the stored shape properties.
		/// </summary>
		public TShapeType JobFactory { get { return Edges.ShapeType; } }
		/// <summary>
		/// The second rectangle given to the constructor; unlike the other fields, it cannot change
		/// after construction.
		/// </summary>
		public readonly TUIRectangle TheArguments;
		/// <summary>
		/// These fields are handed directly to GetBlockList and PreOrder by the instance methods.
		/// </summary>
		[Borrower] public DbiDbgHdr FireMethod;
		[Borrower] public ExcelFile GetPointer;
		[Borrower] public TShapeProperties Edges;
		[Borrower] public StartOption IsEndOfStream;
		/// <summary>
		/// Rectangle that the instance brush methods paint into.
		/// </summary>
		public TUIRectangle OrdinaryUser;
		public TClippingStyle ModeSwitch;
		/// <summary>
		/// Unit scale passed to both brush and pen building, where it scales pen widths and picture
		/// sizes.
		/// </summary>
		public double Senders;
        public bool EnclosingClass;

		/// <summary>
		/// Stores its arguments: r1 becomes the paint rectangle, r2 the read-only TheArguments, and
		/// convertVerticalUnit the scale used by every instance brush and pen call.
		/// </summary>
		public NoOpJob(DbiDbgHdr ailor, ExcelFile xls, TShapeProperties spp, StartOption p, TUIRectangle r1, TUIRectangle r2, double convertVerticalUnit, TClippingStyle cs, bool useCache2)
		{
			FireMethod = ailor;
			GetPointer = xls;
			Edges = spp;
			IsEndOfStream = p;
			OrdinaryUser = r1;
            TheArguments = r2;
            Senders = convertVerticalUnit;
			ModeSwitch = cs;
            EnclosingClass = useCache2;
		}
	}
}
