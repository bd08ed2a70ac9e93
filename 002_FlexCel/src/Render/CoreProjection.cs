/*
 * Turns the fill, line and shadow settings of a drawing shape into renderer brushes and pens.
 * Instances hold the shape, workbook, edge state, target rectangle and scale, and their methods
 * forward these to static methods that do the work. Every stored color word is resolved by
 * GetRGBColor into a constant color, a palette entry or a derived color; derived colors are
 * computed by Do__END__Opcode, which can reread other shape colors and recurse, and ProcessArray
 * then applies opacity. GetBrushWithoutColorCheck picks a picture, gradient or solid brush from
 * the shape's fill type, while GetFillBrush does the same for TFillStyle objects. Pens come from
 * GetLinePen, and the mirror helpers reflect rectangles and points of flipped shapes.
 */
using System;
using System.IO;
using FlexCel.Core;



namespace FlexCel.Render
{
	/// <summary>
	/// Holds one shape's rendering context so the instance overloads can call the static brush and
	/// pen builders without passing every argument again.
	/// </summary>
	internal class CoreProjection
	{
		/// <summary>
		/// Supplies LoadIcon, whose result is handed to every texture brush this class creates.
		/// </summary>
		public MainClass MyCallback;
		public ExcelFile Xf;
		public TShapeProperties Shape;
		public GraphVizEdge Edge;
		public TUIRectangle Xfrm;
        public double Scale;
        public TClippingStyle Clipping;

        /// <summary>
        /// Stores the arguments as given, with no checks; later calls read Shape.ShapeOptions and
        /// Edge without null guards, except for the ShapeOptions check in
        /// GetBrushWithoutColorCheck.
        /// </summary>
        public CoreProjection(
            MainClass MyCallback,
            ExcelFile Xf,
            TShapeProperties Shape,
            GraphVizEdge Edge, 
            TUIRectangle Xfrm,
            double Scale, TClippingStyle clipping)
		{
			this.MyCallback = MyCallback;
			this.Xf = Xf;
			this.Shape = Shape;
			this.Edge = Edge;
			this.Xfrm = Xfrm;
            this.Scale = Scale;
            this.Clipping = clipping;
		}

		#region Static Methods
        /// <summary>
        /// Resolves the color word, then applies opacity only when it is below 1. The alpha is
        /// Math.Round(opacity * 255), so 0.5 gives 128, because 127.5 rounds to the even value;
        /// opacities of 1 or more leave the resolved color's own alpha.
        /// </summary>
        private static TUIColor ProcessArray(ExcelFile xf, TShapeProperties Shape, uint Color, double ColorOpacity, bool UsePalette, out bool GreyScaleReplaced, int ColorMode)
		{
			TUIColor ret = GetRGBColor(xf, Shape, Color, UsePalette, out GreyScaleReplaced, ColorMode);
			if (ColorOpacity < 1)
			{
				return TUIColor.FromArgb((int)Math.Round(ColorOpacity * 255), (int)ret.R, (int)ret.G, (int)ret.B);
			}
			return ret;
		}

        /// <summary>
        /// The top byte of the color word holds flags, tested in order: 0x01 means a literal color,
        /// 0x08 a palette index and 0x10 a derived color. Words with none of these flags are read
        /// as literal too. Bytes are little endian, with red in the low byte, so 0x010000FF
        /// resolves to pure red.
        /// </summary>
        private static TUIColor GetRGBColor(ExcelFile xf, TShapeProperties Shape, uint color, bool UsePalette, out bool GreyScaleReplaced, int ColorMode)
		{
			GreyScaleReplaced = false;
			int opCode = (int)((color & 0xFF000000u) >> 24);

			if ((opCode & 0x01) != 0) //Constant color.
			{
				return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xff00) >> 8, ((int)color & 0xff0000) >> 16);
			}
			else if ((opCode & 0x08) != 0)
			{
				// The low word, less 7, selects the palette entry: a low word of 8 gives index 1,
				// the first entry. An index one past the palette end yields black and raises
				// GreyScaleReplaced, and only when UsePalette is set; any other index yields white
				// with UsePalette and black without it.
				int index = (int)color & 0xFFFF;
				index -= 7;
				if (index > 0 && index <= xf.ColorPaletteCount)
				{
					return xf.GetColorPalette(index);
				}
				else if (index == xf.ColorPaletteCount + 1 && UsePalette)
				{
					GreyScaleReplaced = true;
					return TUIColor.FromArgb(255, 0, 0, 0);
				}
				else if (UsePalette)
				{
					return Colors.White;
				}
				else return Colors.Black;
			}
			else if ((opCode & 0x10) != 0)
			{
				// ColorMode is passed as the recursion depth of Do__END__Opcode, which stops at a
				// depth above 20.
				return Do__END__Opcode(xf, Shape, color, ColorMode);
			}
			else 
			{
				return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xff00) >> 8, ((int)color & 0xff0000) >> 16);
			}
		}

		/// <summary>
		/// Maps codes 0x00 to 0x13 onto the listed TAxisInfo colors; 0x14 and all other codes give
		/// TUIColor.Empty.
		/// </summary>
		private static TUIColor GetIntrinsicColor(long cl)
		{
			switch (cl)
			{
				case 0x0000:
					return TAxisInfo.Assistant;
				case 0x0001:
					return TAxisInfo.AllocSize;
				case 0x0002:
					return TAxisInfo.SegmentCount;
				case 0x0003:
					return TAxisInfo.Surname;
				case 0x0004:
					return TAxisInfo.LogOnToolTip;
				case 0x0005:
					return TAxisInfo.Usings;
				case 0x0006:
					return TAxisInfo.GroupBy;
				case 0x0007:
					return TAxisInfo.MyName;
				case 0x0008:
					return TAxisInfo.SourceTypes;
				case 0x0009:
					return TAxisInfo.TestCollection;
				case 0x000A:
					return TAxisInfo.RequestUri;
				case 0x000B:
					return TAxisInfo.TitlebarHeight;
				case 0x000C:
					return TAxisInfo.RequestHeaders;
				case 0x000D:
					return TAxisInfo.ViewDispatcher;
				case 0x000E:
					return TAxisInfo.LineHeight;
				case 0x000F:
					return TAxisInfo.IsNegative;
				case 0x0010:
					return TAxisInfo.DefaultVisible;
				case 0x0011:
					return TAxisInfo.CorProcess;
				case 0x0012:
					return TAxisInfo.Country;
				case 0x0013:
					return TAxisInfo.Defines;
				case 0x0014:
					return TUIColor.Empty;
				default:
					return TUIColor.Empty;
			}
		}

		/// <summary>
		/// Adds a channel offset and clamps the result to 0..255, so 200 + 100 gives 255 and 30 -
		/// 50 gives 0.
		/// </summary>
		private static int AddColors(int D, int S)
		{
			int value = D + S;
			if (value < 0) value = 0;
			if (value > 255) value = 255;
			return value;
		}

		/// <summary>
		/// Adds separate offsets to R, G and B with clamping and keeps the source alpha.
		/// </summary>
		private static TUIColor ValuesAdd(TUIColor C, int R, int G, int B)
		{
			return TUIColor.FromArgb(C.A, AddColors(C.R, R), AddColors(C.G, G), AddColors(C.B, B));
		}

		/// <summary>
		/// Adds the same offset to all three channels; a negative offset darkens the color.
		/// </summary>
		private static TUIColor ValuesAdd(TUIColor C, int r)
		{
			return TUIColor.FromArgb(C.A, AddColors(C.R, r), AddColors(C.G, r), AddColors(C.B, r));
		}

		/// <summary>
		/// Scales a channel, truncating toward zero, then clamps to 0..255: 200 * 0.6 gives 120.
		/// </summary>
		private static int CalcGreen(int D, double MultiplicationFactor)
		{
			int value = (int)(D * MultiplicationFactor);
			if (value < 0) return 0;
			if (value > 255) return 255;
			return value;
		}

        /// <summary>
        /// Multiplies each channel by the factor, which moves the color toward black for factors
        /// below 1, and keeps alpha.
        /// </summary>
        private static TUIColor ColorGreen(TUIColor C, double MultiplicationFactor)
		{
			return TUIColor.FromArgb(C.A, CalcGreen(C.R, MultiplicationFactor), CalcGreen(C.G, MultiplicationFactor), CalcGreen(C.B, MultiplicationFactor));
		}

		/// <summary>
		/// Scales the distance from 255 rather than the channel, which moves the color toward
		/// white: a channel of 55 with factor 0.6 becomes 255 - 200 * 0.6 = 135.
		/// </summary>
		private static TUIColor ColorFold(TUIColor C, double MultiplicationFactor)
		{
			return TUIColor.FromArgb(C.A, 255 - CalcGreen(255 - C.R, MultiplicationFactor), 255 - CalcGreen(255 - C.G, MultiplicationFactor), 255 - CalcGreen(255 - C.B, MultiplicationFactor));
		}

		/// <summary>
		/// Computes a derived color from the word iqfcro. The low byte picks a base color, bits
		/// 16-23 hold an amount n from 0 to 255, bits 8-11 pick an operation using n, and bits 13
		/// and 14 apply final inversions. nShadeAmt counts the nesting depth, so a chain of shape
		/// colors that refer to each other ends with Empty after 20 levels instead of recursing
		/// without limit.
		/// </summary>
		private static TUIColor Do__END__Opcode(ExcelFile xf, TShapeProperties Shape, long iqfcro, int nShadeAmt)
		{
			if (nShadeAmt > 20) return TUIColor.Empty;

			// Words up to 0x14, with no flag bits set, are plain intrinsic codes and need no
			// further work.
			if (iqfcro <= 0x0014) return GetIntrinsicColor(iqfcro);

			TUIColor foreground = TUIColor.Empty;
			// A low byte up to 0x14 picks an intrinsic base color; bit 0x8000 overrides this with
			// gray. Other low bytes not handled by the switch below leave the base Empty.
			if ((iqfcro & 0xff) <= 0x0014) foreground = GetIntrinsicColor(iqfcro & 0xff);
			if ((iqfcro & 0x8000) != 0) foreground = Colors.Gray;

            //shade amounts
			int nShadeSigned = (int)((iqfcro & 0xff0000) >> 16);

            bool resultIsSecondColor;
			// Low bytes 0xF0 to 0xF7 take the base from another color of the same shape, each read
			// with its own opacity and passed back through ProcessArray at depth + 1. 0xFF reads
			// the base directly from bytes 1 to 3 of the word, with red in byte 1.
			switch (iqfcro & 0xff)
			{
				case 0xF0:
					foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					break;
				case 0xF1:
					// For 0xF1 the line color is used when the flag read with index 3 is set,
					// which is the default; otherwise the fill color is used.
					if (Shape.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) 
					{
						foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.lineColor, 0x00808080), Shape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					}
					else
					{
                        foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					}
					break;
				case 0xF2:
					foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.lineColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					break;
				case 0xF3:
					foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.shadowColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					break;

				case 0xF5:
					{
						foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);

					}
					break;
				case 0xF6:
					// The line back color has no opacity setting here, so it is always resolved at
					// opacity 1.
					foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0x00000000), 1, true, out resultIsSecondColor, nShadeAmt + 1);
					break;
				case 0xF7:
					foreground = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(TShapeOption.fillColor, 0x00000000), Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out resultIsSecondColor, nShadeAmt + 1);
					break;
				case 0xFF:
					foreground = TUIColor.FromArgb((int)((iqfcro & 0x0000ff00) >> 8), (int)((iqfcro & 0x00ff0000) >> 16), (int)(((iqfcro & 0xff000000) >> 24)));
					break;
			}

			// Example for 0x300 with n = 0x40: base (100, 200, 230) becomes (164, 255, 255) after
			// clamping. 0x100 and 0x200 scale the color by n / 255 toward black or white, 0x500
			// gives n minus each channel, and 0x600 sets each channel to 0 or 255 depending on
			// whether it is below n.
			switch (iqfcro & 0xF00)
			{
				case 0x100:
					foreground = ColorGreen(foreground, nShadeSigned / 255.0);
					break;
				case 0x200:
					foreground = ColorFold(foreground, nShadeSigned / 255.0);
					break;
				case 0x300:
					foreground = ValuesAdd(foreground, nShadeSigned); //nShadeSigned goes from 0 to 255
					break;
				case 0x400:
					foreground = ValuesAdd(foreground, -nShadeSigned); //nShadeSigned goes from 0 to 255
					break;
				case 0x500:
					foreground = ValuesAdd(TUIColor.FromArgb(nShadeSigned, nShadeSigned, nShadeSigned), -foreground.R, -foreground.G, -foreground.B);
					break;
				case 0x600:
					int r = foreground.R < nShadeSigned ? 0 : 255;
					int g = foreground.G < nShadeSigned ? 0 : 255;
					int b = foreground.B < nShadeSigned ? 0 : 255;
					foreground = TUIColor.FromArgb(foreground.A, r, g, b);
					break;
			}

			// Bit 0x4000 flips the top bit of each channel, moving it by 128; bit 0x2000 then
			// replaces each channel with 255 minus its value. Both run after the operation above,
			// in this order.
			if ((iqfcro & 0x4000) != 0)
			{
				foreground = TUIColor.FromArgb(foreground.R ^ 0x80, foreground.G ^ 0x80, foreground.B ^ 0x80);
			}

			if ((iqfcro & 0x2000) != 0)
			{
				foreground = TUIColor.FromArgb(255 - foreground.R, 255 - foreground.G, 255 - foreground.B);
			}
			return foreground;
		}

		/// <summary>
		/// Is true when the edge has no pending state, or when DoNotShadow is false.
		/// </summary>
		protected bool Blacken(bool DoNotShadow)
		{
			return Edge.Remote == PendingEvent.None || !DoNotShadow;
		}
		#endregion

		#region Static GradientBlend Methods

		/// <summary>
		/// Mirrors a blend around mid, producing 2n - 1 stops. The first half maps positions into
		/// 0..mid in reverse order and the second half maps them into mid..1. Example: stops A at 0
		/// and B at 1 with mid 0.5 give B at 0, A at 0.5 and B at 1; the middle stop is written
		/// twice with the same value.
		/// </summary>
		private static TUIColorBlend InvertColorBlend(TUIColorBlend cb, double mid)
		{
			int Count = cb.Count;
			TUIColorBlend ret = new TUIColorBlend(Count * 2 - 1);

			for (int i = 0; i < Count; i++)
			{
				ret[i] = new TUIGradientStop((1 - cb[Count - i - 1].Position) * mid, cb[Count - 1 - i].Color);
				ret[Count * 2 - 2 - i] = new TUIGradientStop(mid + cb[Count - i - 1].Position * (1 - mid), cb[Count - 1 - i].Color);
			}

			return ret;
		}

		/// <summary>
		/// Reads the stops as a 6-byte header followed by 8-byte records, so Count = (length - 6) /
		/// 8. Each record's first four bytes are a color word, and a 16-bit value at record offset
		/// 5 gives the position 1 - value / 256; a value of 128 gives 0.5.
		/// </summary>
		private static TUIColorBlend MergeInterpolation(ExcelFile xf, TShapeProperties shape, byte[] fillShadeColors, double fillOpacity, double fillBackOpacity, byte[] stopAlphaValues, double fillFocus, bool invert, TUIColor fillBackColor, TUIColor fillColor)
		{
			int Count = (fillShadeColors.Length - 6) / 8;
			TUIColorBlend IC = new TUIColorBlend(Count);
			int offset = 6;

			for (int i = 0; i < Count; i++)
			{
				double stopOpacity;
				// Without one alpha per stop, opacity is interpolated linearly from the back
				// opacity to the front opacity: with 3 stops, back 0.2 and front 1, the stops get
				// 0.2, 0.6 and 1.0.
				if (stopAlphaValues == null || stopAlphaValues.Length != Count)
				{
					stopOpacity = fillBackOpacity + (fillOpacity - fillBackOpacity) * i / (Count - 1.0);
				}
				else
				{
					stopOpacity = stopAlphaValues[i] / 255.0;
				}
				bool Dummy;
                TUIColor color = ProcessArray(xf, shape, BitConverter.ToUInt32(fillShadeColors, offset), stopOpacity, true, out Dummy, 0);
				double dist = 1 - (BitConverter.ToUInt16(fillShadeColors, offset + 5) / 256.0);
				// Records are stored from the last slot backward, so the first record ends up as
				// the final stop.
				IC[Count - 1 - i] = new TUIGradientStop(dist, color);
				offset += 8;
			}
			
			// After the stops are placed, the blend is adjusted by EnsureMinimumAndMaximum with
			// the back and front colors, then optionally reversed. It is mirrored around fillFocus
			// only when the focus lies strictly between 0 and 1.
			IC.EnsureMinimumAndMaximum(fillBackColor, fillColor);

			if (invert)
			{
				IC.InvertColorBlend();
			}

			if (fillFocus > 0 && fillFocus < 1)
			{
				return InvertColorBlend(IC, fillFocus);
			}

			return IC;
		}
		#endregion

		/// <summary>
		/// Builds a gradient brush from the shape's fill settings and returns null when the fill
		/// rectangle has no area. The flag read with index 1 makes the brush use the explicit fill
		/// rectangle from the options instead of Xfrm. Both fill colors start from a default word
		/// of 0xFFFFFFFF, whose top-byte 0x01 flag makes it a literal color.
		/// </summary>
		internal static TUIBrush GetGradientBrush(ExcelFile xf, TShapeProperties Shape, TUIRectangle Xfrm, TFillType FillType)
		{
			TUIRectangle fillRect = Xfrm;
			if (Shape.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				fillRect = TUIRectangle.FromLTRB(
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
					Shape.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}
			if (fillRect.Width <= 0 || fillRect.Height <= 0) return null;

			bool Dummy;
			double fillOpacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor fillColor = ProcessArray(xf, Shape, Shape.ShapeOptions.ConvertBlock(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out Dummy, 0);
			double fillBackOpacity = Shape.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor fillBackColor = ProcessArray(xf, Shape, Shape.ShapeOptions.ConvertBlock(TShapeOption.fillBackColor, 0xFFFFFFFF), fillBackOpacity, true, out Dummy, 0);

			// Folds the angle into the open range -360..360, so 450 becomes 90 and -450 becomes
			// -90.
			double angle = Shape.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (angle <= -360) angle += 360;
			while (angle >= 360) angle -= 360;

			// Focus is clamped to -100..100 and mapped to a fraction. Raw 50 gives 0.5, and raw
			// -50 gives 0.5 with invert set. Raw 0 first maps to 1, which is then replaced by 0
			// with invert toggled. Raw -100 follows the same path and ends with invert off, and
			// raw 100 gives 0.
			double fillFocus = Shape.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool invert = false;
			if (fillFocus < -100) fillFocus = -100;
			if (fillFocus > 100) fillFocus = 100;
			if (fillFocus < 0)
			{
				fillFocus += 100;
				invert = true;
			}
			fillFocus = 1 - fillFocus / 100;
			if (fillFocus == 1)
			{
				fillFocus = 0;
				invert = !invert;
			}

			// A negative angle is turned forward by 180, so -90 becomes 90. Invert is toggled only
			// when the focus is strictly between 0 and 1, because InvertColorBlend mirrors the
			// blend only in that range.
			if (angle < 0)
			{
				angle += 180;
				if (fillFocus > 0 && fillFocus < 1) invert = !invert;
			}

			if (invert)
			{
				// Inverting swaps both the colors and their opacities, so every later use of
				// fillColor and fillBackColor, including the stop opacities in MergeInterpolation,
				// sees the swapped pair.
				SwapColor(ref fillOpacity, ref fillColor, ref fillBackOpacity, ref fillBackColor);
			}

			byte[] fillShadeColors = Shape.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] stopAlphaValues = Shape.ShapeOptions.GetGradientStopAlpha();
			bool hasShadeColors = fillShadeColors != null && fillShadeColors.Length != 0;

			if (FillType == TFillType.ShadeCenter)
			{
				// Path gradients run from the center color outward to the surround color. Without
				// explicit stops, the bell shape takes 1 - fillFocus here but fillFocus for the
				// linear brush below.
				TUIPathGradientBrush pb = TUIPathGradientBrush.TestIdMember(fillRect);
				pb.CenterColor = fillColor;
				pb.SurroundColor = fillBackColor;
				double toLeft = Shape.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				double toTop = Shape.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
				// The fractions scale the size to place the centre, e.g. 0.5 puts it in the middle.
				pb.CenterPoint = new TPointF(Xfrm.Left + toLeft * Xfrm.Width, Xfrm.Top + toTop * Xfrm.Height);
				if (hasShadeColors)
				{
					pb.InterpolationColors = MergeInterpolation(xf, Shape, fillShadeColors, fillOpacity, fillBackOpacity, stopAlphaValues, fillFocus, invert, fillBackColor, fillColor);
				}
				else
				{
					pb.SetSigmaBellShape(1 - fillFocus);
				}
				return pb;
			}

			if (FillType == TFillType.ShadeShape)
			{
				TUIPathGradientBrush sb = TUIPathGradientBrush.TestIdMember(fillRect);
				sb.CenterColor = fillColor;
				sb.SurroundColor = fillBackColor;
				if (hasShadeColors)
				{
					sb.InterpolationColors = MergeInterpolation(xf, Shape, fillShadeColors, fillOpacity, fillBackOpacity, stopAlphaValues, fillFocus, invert, fillBackColor, fillColor);
				}
				else
				{
					sb.SetSigmaBellShape(1 - fillFocus);
				}
				return sb;
			}

			// The angle passed is -angle - 90, so a stored angle of 0 gives -90 and 90 gives -180.
			TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(fillRect, fillColor, fillBackColor, -angle - 90, true);
			if (hasShadeColors)
			{
				lgb.InterpolationColors = MergeInterpolation(xf, Shape, fillShadeColors, fillOpacity, fillBackOpacity, stopAlphaValues, fillFocus, invert, fillBackColor, fillColor);
			}
			else
			{
				lgb.SetSigmaBellShape(fillFocus);
			}
			return lgb;
		}

		#region Static Gradient Calc Methods
		/// <summary>
		/// Swaps two color and value pairs together; callers pass opacities as the numeric values.
		/// </summary>
		private static void SwapColor(ref double fillFocus1, ref TUIColor fillColor1, ref double fillFocus2, ref TUIColor fillColor2)
		{
			TUIColor colObj = fillColor1;
			fillColor1 = fillColor2;
			fillColor2 = colObj;

			double tmp = fillFocus2;
			fillFocus2 = fillFocus1;
			fillFocus1 = tmp;
		}
		#endregion

        /// <summary>
        /// Uses the stored workbook, shape and scale.
        /// </summary>
        internal TUIImage GetBlipImage(TFillType FillType, out TUIImageAttributes attributes, out double sx, out double sy)
		{
            return GetBlipImage(Xf, Shape, FillType, out attributes, out sx, out sy, Scale);
        }

		/// <summary>
		/// Returns null when the shape yields no picture stream. The stream is disposed when the
		/// method returns, so the image is read from it before that. The returned tile size is
		/// scaled, and if either dimension is 0 after scaling, both are replaced by the image's own
		/// size in points.
		/// </summary>
		internal static TUIImage GetBlipImage(ExcelFile xf, TShapeProperties Shape, TFillType FillType, out TUIImageAttributes attributes, out double sx, out double sy, double scale)
		{
			using (Stream ms = Shape.ConvertField(xf, FillType, out attributes, out sx, out sy))
			{
				if (ms == null) return null;

				TUIImage img = TUIImage.FromStream(ms);
				sy = sy * scale;
				sx = sx * scale;
				if (sx == 0 || sy == 0)
				{
					sx = img.WidthInPoints;
					sy = img.HeightInPoints;
				}

				double opacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				// Pattern fills recolor the bitmap with the back and fore colors, and both use the
				// fill opacity. Other fills only get transparency, and only when the opacity is
				// below 1.
				if (FillType == TFillType.Pattern)
				{
					bool Dummy;
					TUIColor backColor = ProcessArray(xf, Shape, Shape.ShapeOptions.ConvertBlock(TShapeOption.fillBackColor, 0xFFFFFFFF), opacity, true, out Dummy, 0);
					TUIColor foreColor = ProcessArray(xf, Shape, Shape.ShapeOptions.ConvertBlock(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out Dummy, 0);
					TUIImageAttributes.ColorImage(ref attributes, backColor, foreColor);
				}
				else if (opacity < 1)
				{
					TUIImageAttributes.MakeTransparent(ref attributes, opacity);
				}
				return img;
			}
		}

		/// <summary>
		/// The nested finally blocks release the source image and the attributes on every exit,
		/// including the early null return and any thrown error. The texture made from them is
		/// disposed once the brush has been created.
		/// </summary>
		internal static TUIBrush GetBlipBrush(MainClass MyCallback, ExcelFile xf, TShapeProperties Shape, TFillType FillType, TUIRectangle Xfrm, double scale)
		{
			TUIImage img = null;
			TUIImageAttributes attributes = null;
			try
			{
				try
				{
					double sx, sy;
					img = GetBlipImage(xf, Shape, FillType, out attributes, out sx, out sy, scale);
					if (img == null) return null;

					using (TUIImage texture = img.TryGetValue(attributes))
					{
						double[] matrix = LoadState(FillType, ref Xfrm, scale, texture);
						return TUITextureBrush.Create(texture, matrix, MyCallback.LoadIcon());
					}
				}
				finally
				{
					if (img != null) img.Dispose();
				}
			}
			finally
			{
				if (attributes != null) attributes.Dispose();
			}
		}

		/// <summary>
		/// Returns six matrix values. Indices 0 and 3 are the horizontal and vertical factors, 4
		/// and 5 are set to the rectangle's left and top, and 1 and 2 stay 0. A picture stretches
		/// to the rectangle, so a width of 200 over an image 100 wide gives 2. Other fill types use
		/// scale for both factors, and a picture with a zero dimension on either side uses 1.
		/// </summary>
		public static double[] LoadState(TFillType FillType, ref TUIRectangle Xfrm, double scale, TUIImage img)
		{
			double[] ret = new double[6];
			ret[4] = Xfrm.Left;
			ret[5] = Xfrm.Top;
			if (FillType == TFillType.Picture && img.Width > 0 && img.Height > 0 && Xfrm.Height > 0 && Xfrm.Width > 0)
			{
				ret[0] = Xfrm.Width / img.Width;
				ret[3] = Xfrm.Height / img.Height;
			}
			else if (FillType != TFillType.Picture)
			{
				ret[0] = scale;
				ret[3] = scale;
			}
			else
			{
				ret[0] = 1;
				ret[3] = 1;
			}
			return ret;
		}

		/// <summary>
		/// Returns null for a fill resolved to the greyscale marker unless the edge state is
		/// ErrorText. With any pending edge state, the fill is replaced by the shadow color, chosen
		/// by FirstPrimitive: up to 1 gives shadowColor, and higher gives shadowHighlight.
		/// </summary>
		internal static TUIBrush GetSolidBrush(ExcelFile xf, TShapeProperties Shape, GraphVizEdge Edge, Connected Selection)
		{
			double fillOpacity = Shape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			bool GreyScaleReplaced;
			TUIColor cl = ProcessArray(xf, Shape, Shape.ShapeOptions.ConvertBlock(TShapeOption.fillColor, 0xFFFFFFFF), fillOpacity, true, out GreyScaleReplaced, 0);
			if (Edge.Remote != PendingEvent.ErrorText && GreyScaleReplaced) return null;

			if (Edge.Remote != PendingEvent.None)
			{
				var options = Edge.FirstPrimitive <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				cl = ProcessArray(xf, Shape, (uint)Shape.ShapeOptions.AsLong(options, 0x00808080), Shape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out GreyScaleReplaced, 0);
				if (GreyScaleReplaced) return null;
			}

			// FlagVirtual suppresses the fill. IsInType and DocumentEnd lighten the color with
			// factors 0.6 and 0.8, and Lookup62 and FallbackBinder darken it with the same
			// factors: a channel of 200 becomes 120 at 0.6. StartVC and unlisted values keep the
			// color.
			switch (Selection)
			{
				case Connected.FlagVirtual:
					return null;
				case Connected.IsInType:
					cl = ColorFold(cl, 0.6);
					break;
				case Connected.DocumentEnd:
					cl = ColorFold(cl, 0.8);
					break;
				case Connected.Lookup62:
					cl = ColorGreen(cl, 0.6);
					break;
				case Connected.FallbackBinder:
					cl = ColorGreen(cl, 0.8);
					break;
				case Connected.StartVC:
					break;
			}
			return TUISolidBrush.Create(cl);
		}

        /// <summary>
        /// Calls GetBrushWithoutColorCheck with UsePalette false.
        /// </summary>
        internal TUIBrush GetHatchBrushWithoutColorCheck()
        {
            return GetBrushWithoutColorCheck(false);
        }

        /// <summary>
        /// Uses StartVC, which leaves the solid color unchanged.
        /// </summary>
        internal TUIBrush GetBrushWithoutColorCheck(bool UsePalette)
        {
            return GetBrushWithoutColorCheck(UsePalette, Connected.StartVC); 
        }
	
		internal TUIBrush GetBrushWithoutColorCheck(bool UsePalette,  Connected MergeType)
		{
			return GetBrushWithoutColorCheck(MyCallback, Xf, Xfrm, Shape, Edge, Scale, UsePalette, MergeType);
		}

        /// <summary>
        /// The fill flag is checked only with no pending edge state, or with PerfCounter when the
        /// palette is not used; there the flag defaults to !UsePalette, and a cleared flag means no
        /// brush. Picture and gradient fills are honored only with no pending state, and every
        /// other case falls through to a solid brush.
        /// </summary>
        protected static TUIBrush GetBrushWithoutColorCheck(MainClass MyCallback, ExcelFile xf, TUIRectangle Xfrm, TShapeProperties Shape, GraphVizEdge edge, double scale, bool UsePalette, Connected Selection)
		{
		    if (Shape.ShapeOptions == null)
			{
				return null;
			}

            if (edge.Remote == PendingEvent.None || (edge.Remote == PendingEvent.PerfCounter && !UsePalette))
            {
                if (!Shape.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !UsePalette, 4))
				{
					return null;
				}
            }

			if (edge.Remote == PendingEvent.None)
			{
				// Fill types not listed in the switch, including values outside the enum, also end
				// up as solid brushes.
				int ftype = Shape.ShapeOptions.AsInt32(TShapeOption.fillType, 0); 
				switch ((TFillType)ftype)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
                        return GetBlipBrush(MyCallback, xf, Shape, (TFillType)ftype, Xfrm, scale);
					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return GetGradientBrush(xf, Shape, Xfrm, (TFillType)ftype);
				}
			}
			return GetSolidBrush(xf, Shape, edge, Selection);
		}

        #region SupportFunctions
        /// <summary>
        /// Builds a brush from a TFillStyle instead of from shape options. Returns null for no
        /// fill, group fills, unknown types and gradients without stops.
        /// </summary>
        public static TUIBrush GetFillBrush(TUIRectangle Xfrm, MainClass MyCallback, ExcelFile Xf, TFillStyle v, double scale)
		{
			if (v == null) return null;

			TFillStyleType Type = v.FillStyleType;
			switch (Type)
			{
				case TFillStyleType.NoFill:
					return null;
				
				case TFillStyleType.Solid:
				{
					TDrawingColor c = ((TSolidFill)v).Color;
					return TUISolidBrush.Create(c.ToColor(Xf));
				}

				case TFillStyleType.Gradient:
				{
					TGradientFill gf = (TGradientFill)v;
					TDrawingLinearGradient lg = gf.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] stops = gf.GradientStops;
					if (stops == null || stops.Length < 1) return null;

					// A linear gradient takes its end colors from the first and last stops and
					// adds explicit interpolation only for three or more stops. Any other gradient
					// definition becomes a path brush whose stops are reversed by GetColorBlend.
					if (lg != null)
					{
                        TUIColor FirstColor = stops[0].Color.ToColor(Xf);
                        TUIColor LastColor = stops[stops.Length - 1].Color.ToColor(Xf);
						TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(Xfrm, FirstColor, LastColor, lg.Angle, gf.RotateWithShape);
						if (stops.Length > 2) lgb.InterpolationColors = GetColorBlend(stops, Xf, false);
						return lgb;
					}
					else
					{
                        TUIPathGradientBrush pb = TUIPathGradientBrush.TestIdMember(Xfrm);
						pb.InterpolationColors = GetColorBlend(stops, Xf, true);
						return pb;
					}
				}

				case TFillStyleType.Blip:
				{
					// The decoded picture is disposed after the texture brush is created. It is
					// always stretched as a Picture fill over Xfrm.
					using (TUIImage png = GetPicture(((TBlipFill)v).Blip.PictureData))
					{
                        if (png == null) return null;
                        TFillType Type1 = TFillType.Picture; 
                        return TUITextureBrush.Create(png, LoadState(Type1, ref Xfrm, scale, png), MyCallback.LoadIcon());
					}
				}
				case TFillStyleType.Pattern:
                {
		            TPatternFill pw = (TPatternFill)v;
					TUIHatchStyle hs = GetHatchStyle(pw.Pattern);
		            TUIColor c1 = pw.FgColor.ToColor(Xf);
					TUIColor c2 = pw.BgColor.ToColor(Xf);
		            return TUIHatchBrush.Create(hs, c1, c2);
                }
				case TFillStyleType.Group:
					return null; //should be already removed.

				default:
				    return null;
			}
		}

        /// <summary>
        /// Returns null for missing data; the stream is closed once the image has been read.
        /// </summary>
        private static TUIImage GetPicture(byte[] md)
        {
            if (md == null) return null;
            using (MemoryStream ms = new MemoryStream(md))
            {
                return TUIImage.FromStream(ms);
            }
        }

        /// <summary>
        /// Translates each named drawing pattern to a hatch style, and unknown patterns fall back
        /// to Percent90.
        /// </summary>
        private static TUIHatchStyle GetHatchStyle(TDrawingPattern key)
		{
			switch (key)
			{
				case TDrawingPattern.pct5: return TUIHatchStyle.Percent05;
				case TDrawingPattern.pct10: return TUIHatchStyle.Percent10;
				case TDrawingPattern.pct20: return TUIHatchStyle.Percent20;
				case TDrawingPattern.pct25: return TUIHatchStyle.Percent25;
				case TDrawingPattern.pct30: return TUIHatchStyle.Percent30;
				case TDrawingPattern.pct40: return TUIHatchStyle.Percent40;
				case TDrawingPattern.pct50: return TUIHatchStyle.Percent50;
				case TDrawingPattern.pct60: return TUIHatchStyle.Percent60;
				case TDrawingPattern.pct70: return TUIHatchStyle.Percent70;
				case TDrawingPattern.pct75: return TUIHatchStyle.Percent75;
				case TDrawingPattern.pct80: return TUIHatchStyle.Percent80;
				case TDrawingPattern.pct90: return TUIHatchStyle.Percent90;
				case TDrawingPattern.horz: return TUIHatchStyle.Horizontal;
				case TDrawingPattern.vert: return TUIHatchStyle.Vertical;
				case TDrawingPattern.ltHorz: return TUIHatchStyle.LightHorizontal;
				case TDrawingPattern.ltVert: return TUIHatchStyle.LightVertical;
				case TDrawingPattern.dkHorz: return TUIHatchStyle.DarkHorizontal;
				case TDrawingPattern.dkVert: return TUIHatchStyle.DarkVertical;
				case TDrawingPattern.narHorz: return TUIHatchStyle.NarrowHorizontal;
				case TDrawingPattern.narVert: return TUIHatchStyle.NarrowVertical;
				case TDrawingPattern.dashHorz: return TUIHatchStyle.DashedHorizontal;
				case TDrawingPattern.dashVert: return TUIHatchStyle.DashedVertical;
				case TDrawingPattern.cross: return TUIHatchStyle.Cross;
				case TDrawingPattern.dnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.upDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.ltDnDiag: return TUIHatchStyle.LightDownwardDiagonal;
				case TDrawingPattern.ltUpDiag: return TUIHatchStyle.LightUpwardDiagonal;
				case TDrawingPattern.dkDnDiag: return TUIHatchStyle.DarkDownwardDiagonal;
				case TDrawingPattern.dkUpDiag: return TUIHatchStyle.DarkUpwardDiagonal;
				case TDrawingPattern.wdDnDiag: return TUIHatchStyle.WideDownwardDiagonal;
				case TDrawingPattern.wdUpDiag: return TUIHatchStyle.WideUpwardDiagonal;
				case TDrawingPattern.dashDnDiag: return TUIHatchStyle.DashedDownwardDiagonal;
				case TDrawingPattern.dashUpDiag: return TUIHatchStyle.DashedUpwardDiagonal;
				case TDrawingPattern.diagCross: return TUIHatchStyle.DiagonalCross;
				case TDrawingPattern.smCheck: return TUIHatchStyle.SmallCheckerBoard;
				case TDrawingPattern.lgCheck: return TUIHatchStyle.LargeCheckerBoard;
				case TDrawingPattern.smGrid: return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.lgGrid: return TUIHatchStyle.SmallGrid;
				case TDrawingPattern.dotGrid: return TUIHatchStyle.DottedGrid;
				case TDrawingPattern.smConfetti: return TUIHatchStyle.SmallConfetti;
				case TDrawingPattern.lgConfetti: return TUIHatchStyle.LargeConfetti;
				case TDrawingPattern.horzBrick: return TUIHatchStyle.HorizontalBrick;
				case TDrawingPattern.diagBrick: return TUIHatchStyle.DiagonalBrick;
				case TDrawingPattern.solidDmnd: return TUIHatchStyle.SolidDiamond;
				case TDrawingPattern.openDmnd: return TUIHatchStyle.OutlinedDiamond;
				case TDrawingPattern.dotDmnd: return TUIHatchStyle.DottedDiamond;
				case TDrawingPattern.plaid: return TUIHatchStyle.Plaid;
				case TDrawingPattern.sphere: return TUIHatchStyle.Sphere;
				case TDrawingPattern.weave: return TUIHatchStyle.Weave;
				case TDrawingPattern.divot: return TUIHatchStyle.Divot;
				case TDrawingPattern.shingle: return TUIHatchStyle.Shingle;
				case TDrawingPattern.wave: return TUIHatchStyle.Wave;
				case TDrawingPattern.trellis: return TUIHatchStyle.Trellis;
				case TDrawingPattern.zigZag: return TUIHatchStyle.ZigZag;
				default: return TUIHatchStyle.Percent90;
			}
		}

		/// <summary>
		/// With Invert, each position p becomes 1 - p and the stop moves to the mirrored slot, so
		/// positions stay ascending: stops at 0, 0.3 and 1 become 0, 0.7 and 1 with the colors
		/// reversed.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] dgs, ExcelFile xf, bool Invert)
		{

			TUIColorBlend ret = new TUIColorBlend(dgs.Length);
			for (int i = 0; i < dgs.Length; i++)
			{
				double pos = Invert ? 1 - dgs[i].Position : dgs[i].Position;
				int invert = Invert ? dgs.Length - i - 1 : i;
                ret[invert] = new TUIGradientStop(pos, dgs[i].Color.ToColor(xf));
			}
			return ret;
		}
		#endregion

		/// <summary>
		/// Uses the stored context with KnownKeys true.
		/// </summary>
		internal TUIPen GetLinePen()
		{
			return GetLinePen(Xf, Shape, Edge, true);
		}

		internal TUIPen GetLinePen(bool KnownKeys)
		{
			return GetLinePen(Xf, Shape, Edge, KnownKeys);
		}

        /// <summary>
        /// The line color default 0xff000000 has the 0x01 flag set, so it resolves to literal
        /// black. Without ErrorText, a line whose flag read with index 3 is cleared gets no pen;
        /// KnownKeys is that flag's default.
        /// </summary>
        internal static TUIPen GetLinePen(ExcelFile Xf, TShapeProperties Shape, GraphVizEdge Edge, bool KnownKeys)
        {
            uint Color = Shape.ShapeOptions.ConvertBlock(TShapeOption.lineColor, 0xff000000);
            if (Edge.Remote != PendingEvent.ErrorText && !Shape.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, KnownKeys, 3))
                return null;

            // The width is divided by 12700, so the default 9525 gives 0.75.
            double lineWidth = Shape.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
            bool Dummy;
            TUIColor cl = ProcessArray(Xf, Shape, Color, 1, false, out Dummy, 0);
            if (Edge.Remote != PendingEvent.ErrorText && Dummy) return null;

            // As with fills, any pending edge state replaces the color with the shadow color or
            // highlight color at shadow opacity, or returns null for the greyscale marker.
            if (Edge.Remote != PendingEvent.None)
            {
                var options = Edge.FirstPrimitive <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                cl = ProcessArray(Xf, Shape, (uint)Shape.ShapeOptions.AsLong(options, 0x00808080), Shape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out Dummy, 0);
                if (Dummy) return null;
            }

            var ret = TUIPen.Create(cl, lineWidth / 12700.0);

            try
            {
                // The dash style is set only when the dashing option exists and IsNotPublic is
                // set. The long-dash variants map onto the same styles as the short ones, and
                // unmatched values keep the pen's default style.
                AcceptJson OB = Shape.ShapeOptions[TShapeOption.lineDashing];
                if (OB != null && OB.IsNotPublic)
                {
                    switch ((TLineDashing)OB.IdCodeKey)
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
                // The pen is disposed before the exception is rethrown, so a failure while setting
                // the dash style does not leave it undisposed.
                ret.Dispose();
                throw;
            }

            return ret;
        }

        /// <summary>
        /// Reflects the rectangle's left edge across rect's vertical center. Inside a 0..100 rect,
        /// X 10 with width 20 becomes 100 - 10 - 20 = 70.
        /// </summary>
        private static void MirrorRectangleHorizontal(ref TUIRectangle shadowRectangle, TUIRectangle rect)
        {
            shadowRectangle.X = rect.Right - (shadowRectangle.X - rect.Left) - shadowRectangle.Width;
        }

        private static void MirrorRectangleVertical(ref TUIRectangle shadowRectangle, TUIRectangle rect)
        {
            shadowRectangle.Y = rect.Bottom - (shadowRectangle.Y - rect.Top) - shadowRectangle.Height;
        }

        /// <summary>
        /// Applies the horizontal flip before the vertical one, each only when the shape has that
        /// flip set.
        /// </summary>
        internal static void EffectRectangle(ref TUIRectangle shadowRectangle, TUIRectangle rect, TShapeProperties Shape)
        {
            if (Shape.FlipH) MirrorRectangleHorizontal(ref shadowRectangle, rect);
            if (Shape.FlipV) MirrorRectangleVertical(ref shadowRectangle, rect);
        }

        internal static void FlipPoints(ref TPointF[] r, TUIRectangle rect, TShapeProperties Shape)
        {
            if (Shape.FlipH) MirrorPointHorizontal(ref r, rect);
            if (Shape.FlipV) MirrorPointVertical(ref r, rect);
        }

        /// <summary>
        /// Reflects each Y across rect's horizontal center: with top 0 and bottom 100, Y 30 becomes
        /// 70.
        /// </summary>
        protected static void MirrorPointVertical(ref TPointF[] r, TUIRectangle rect)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i].Y = rect.Bottom - (r[i].Y - rect.Top);
            }
        }

        /// <summary>
        /// Reflects each X across rect's vertical center: with left 0 and right 100, X 10 becomes
        /// 90.
        /// </summary>
        private static void MirrorPointHorizontal(ref TPointF[] r, TUIRectangle rect)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i].X = rect.Right - (r[i].X - rect.Left);
            }
        }

        /// <summary>
        /// Returns the shape type of the stored shape.
        /// </summary>
        public TShapeType TypeCharacter
        {
            get { return Shape.ShapeType; }
        }
    }
}
