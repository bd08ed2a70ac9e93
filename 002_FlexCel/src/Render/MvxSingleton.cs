/*
 * Turns a shape's fill and line options into the brushes, pens, colours and images used to draw
 * it, and mirrors shape rectangles and point paths. Packed colour values pass through the GetColor
 * overloads. These branch on bits of the value's top byte, and through Calculate they can derive a
 * colour from another option of the same shape. CreateBrush picks a texture, gradient (FillEx) or
 * solid brush by fill type and shadow state, and CreatePen builds the outline pen with its dash
 * style. An instance holds the workbook, shape properties, bounds and scale, and its instance
 * methods pass these fields to the static overloads.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds everything needed to render one shape's fill and outline, so callers can use the
	/// parameterless FillShape, CreateBrush and CreatePen overloads instead of passing workbook,
	/// properties and bounds each time.
	/// </summary>
	internal class MvxSingleton
	{
        /// <summary>
        /// DatabasePath is passed as the host to CreateTexture, Replace is the workbook used for
        /// palette and image lookups, WriteAs holds the shape options, PtMinTrackSize's
        /// LoadFileSymbol and JsonTemplate select shadow handling, ParseError is the bounds
        /// rectangle, and NodeTotalCount is the scale or image resolution factor.
        /// </summary>
        public AfterPipeline DatabasePath;
        public ExcelFile Replace;
        public TShapeProperties WriteAs;
        public ContainsASrc PtMinTrackSize;
        public TUIRectangle ParseError;
        public double NodeTotalCount;
        public TClippingStyle EndOfInput;

        public MvxSingleton(AfterPipeline databasePath, ExcelFile replace, TShapeProperties writeAs, ContainsASrc ptMinTrackSize, TUIRectangle parseError, double nodeTotalCount, TClippingStyle endOfInput)
		{
            DatabasePath = databasePath;
            Replace = replace;
            WriteAs = writeAs;
            PtMinTrackSize = ptMinTrackSize;
            ParseError = parseError;
            NodeTotalCount = nodeTotalCount;
            EndOfInput = endOfInput;
		}

        /// <summary>
        /// Instance form that uses the stored workbook and shape properties.
        /// </summary>
        private TUIColor GetColor(uint color, double alpha, bool returnPreClrAlpha, out bool isPercent, int brightness)
		{
            return GetColor(Replace, WriteAs, color, alpha, returnPreClrAlpha, out isPercent, brightness);
		}

        private static TUIColor GetColor(ExcelFile xls, TShapeProperties context, uint color, double alpha, bool returnPreClrAlpha, out bool isPercent, int brightness)
		{
            // Resolves the colour first and only then applies alpha, so alpha from a palette entry
            // or derived colour is replaced when alpha is below 1.
            TUIColor ret = GetColor(xls, context, color, returnPreClrAlpha, out isPercent, brightness);
            // An alpha of 1 or more keeps the resolved colour's own alpha; lower values become
            // 0..255, e.g. 0.5 gives Math.Round(127.5) = 128.
            if ((alpha < 1))
            {
                int newAlpha = (int)Math.Round(alpha * 255);
                return TUIColor.FromArgb(newAlpha, ret.R, ret.G, ret.B);
            }
            return ret;
		}

        private static TUIColor GetColor(ExcelFile xls, TShapeProperties context, uint color, bool returnPreClrAlpha, out bool isPercent, int brightness)
		{
            isPercent = false;
            // The mask is 255 << 24 because shift binds tighter than &, so this keeps the top
            // byte; after the signed shift, the low 8 bits of colorType equal that byte even when
            // its high bit makes the result negative.
            int colorType = ((int)color & 255 << 24) >> 24;
            // With bit 0x1 of the top byte set, the low three bytes are red, green and blue from
            // lowest up: 0x01FF8000 gives R 0x00, G 0x80, B 0xFF.
            if ((colorType & 0x1) != 0) return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00) >> 8, ((int)color & 0xFF0000) >> 16);

            if ((colorType & 0x8) != 0)
            { //Color Index;
                // The palette number is the low 16 bits shifted down by 7, so a value of 8 selects
                // palette entry 1 and values up to 7 fall outside the palette.
                int index = (int)color & 0xFFFF;
                index -= 7;
                if (index > 0 && index <= xls.ColorPaletteCount)
                {
                    return xls.GetColorPalette(index);
                }
                // The slot just past the last palette entry returns opaque black and sets
                // isPercent, but only when returnPreClrAlpha is true; otherwise it falls through
                // to the black fallback below.
                if (index == xls.ColorPaletteCount + 1)
                {
                    if (returnPreClrAlpha) 
                    {
                        isPercent = true;
                        return TUIColor.FromArgb(0xFF, 0x00, 0x00, 0x00);
                    }//percent
                }
                // Any other out-of-range index gives white for callers that pass returnPreClrAlpha
                // (fills and shadows) and black otherwise (plain line colours).
                if (returnPreClrAlpha) return Colors.White;
                return Colors.Black;
            }

            // Derived colours go through Calculate, which may call back into GetColor with
            // brightness increased by one.
            if ((colorType & 0x10) != 0) return Calculate(xls, context, color, brightness);

            // No recognised flag bit: treated as plain RGB the same way as the 0x1 branch.
            return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00) >> 8, ((int)color & 0xFF0000) >> 16);
        }




        /// <summary>
        /// Maps indexes 0..19 to fixed colours of ReliefEffect; 20 and every other value give
        /// TUIColor.Empty.
        /// </summary>
        private static TUIColor GetColor(long colorIndex)
		{
			switch (colorIndex)
			{
				case 0: return ReliefEffect.MinCount;
				case 1: return ReliefEffect.AssertMessage;
				case 2: return ReliefEffect.AnotherValue;
				case 3: return ReliefEffect.BindingMode;
				case 4: return ReliefEffect.DerivedPerson;
				case 5: return ReliefEffect.SerializeJson;
				case 6: return ReliefEffect.FindNextText;
				case 7: return ReliefEffect.IsDirty;
				case 8: return ReliefEffect.EventCategory;
				case 9: return ReliefEffect.Address;
				case 10: return ReliefEffect.OnceProperties;
				case 11: return ReliefEffect.EventParsing;
				case 12: return ReliefEffect.Cursor;
				case 13: return ReliefEffect.FieldType;
				case 14: return ReliefEffect.RawImage;
				case 15: return ReliefEffect.CanSplit;
				case 16: return ReliefEffect.IgnoredIfNull;
				case 17: return ReliefEffect.NotMapped2;
				case 18: return ReliefEffect.RecordCount;
				case 19: return ReliefEffect.InputFile;
				case 20: return TUIColor.Empty;
			}
			return TUIColor.Empty;
		}

        /// <summary>
        /// Adds and clamps to the 0..255 channel range, e.g. 250 + 10 gives 255 and 5 - 10 gives 0.
        /// </summary>
        private static int AddClamped(int value, int delta)
        {
            int result = value + delta;
            if (result < 0) result = 0;
            if (result > 255) result = 255;
            return result;
        }

        /// <summary>
        /// Shifts all three channels by the same delta and keeps the original alpha.
        /// </summary>
        private static TUIColor AddToColor(TUIColor c, int delta)
        {
            return TUIColor.FromArgb(c.A, AddClamped(c.R, delta), AddClamped(c.G, delta), AddClamped(c.B, delta));
        }

        private static TUIColor AddToColor(TUIColor c, int deltaR, int deltaG, int deltaB)
        {
            return TUIColor.FromArgb(c.A, AddClamped(c.R, deltaR), AddClamped(c.G, deltaG), AddClamped(c.B, deltaB));
        }

        /// <summary>
        /// The cast truncates toward zero before clamping, so 200 * 0.6 gives 120 and 101 * 0.5
        /// gives 50.
        /// </summary>
        private static int MultiplyClamped(int value, double factor)
        {
            int result = (int)(value * factor);
            if (result < 0) return 0;
            if (result > 255) return 255;
            return result;
        }

        /// <summary>
        /// Scales each channel toward 0; a factor of 1 leaves the colour unchanged.
        /// </summary>
        private static TUIColor Darken(TUIColor c, double factor)
        {
            return TUIColor.FromArgb(c.A, MultiplyClamped(c.R, factor), MultiplyClamped(c.G, factor), MultiplyClamped(c.B, factor));
        }

        /// <summary>
        /// Scales each channel's distance from 255, so a factor of 0.5 moves R 55 to 255 -
        /// (int)(200 * 0.5) = 155.
        /// </summary>
        private static TUIColor Lighten(TUIColor c, double factor)
        {
            return TUIColor.FromArgb(c.A, 255 - MultiplyClamped(255 - c.R, factor), 255 - MultiplyClamped(255 - c.G, factor), 255 - MultiplyClamped(255 - c.B, factor));
        }

		/// <summary>
		/// Computes a colour from a packed value: the low byte chooses a base colour, bits 8..11
		/// choose an adjustment, bits 16..23 give its amount, and bits 0x2000 and 0x4000 add final
		/// inversions.
		/// </summary>
		private static TUIColor Calculate(ExcelFile xls, TShapeProperties context, long dColor, int brightnessValue)
		{
			int t1;
			int t2;
			int t3;

			// brightnessValue grows by one on each nested GetColor call below, so a chain of
			// options referring to each other stops with Empty once it passes 20.
			if (brightnessValue > 20) return TUIColor.Empty;

            if (dColor <= 20) return GetColor(dColor);
			TUIColor base1 = TUIColor.Empty;
            if ((dColor & 0x8000) != 0) base1 = Colors.Gray; //black w/ percentage.

            // The adjustment amount; for example 0x00800100 gives an amount of 128 and selects
            // Darken.
            int alpha = (int)(dColor & 0x00FF0000) >> 16;
			bool isPercentage = false;
            // Cases 0xF0 to 0xF7 read another colour option of the same shape together with its
            // opacity and resolve it recursively; a low byte with no case, such as 0xF4, keeps the
            // gray or empty base set above.
            switch (dColor & 0xFF)
			{
				case 0xF0: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.fillColor, 0), context.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isPercentage, brightnessValue + 1); break;
                case 0xF1: if (context.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
                        base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), context.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isPercentage, brightnessValue + 1);
                    else
                        base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.fillColor, 0), context.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isPercentage, brightnessValue + 1);
					break;
				case 0xF2: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.lineColor, 0), context.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isPercentage, brightnessValue + 1); break;
				case 0xF3: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), context.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isPercentage, brightnessValue + 1); break;
				case 0xF5: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), context.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out isPercentage, brightnessValue + 1); break;
				case 0xF6: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out isPercentage, brightnessValue + 1); break;
				case 0xF7: base1 = GetColor(xls, context, (uint)context.ShapeOptions.AsLong(TShapeOption.fillColor, 0), context.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isPercentage, brightnessValue + 1); break;
				// 0xFF takes the base RGB from bytes 1..3, so byte 2 serves both as green and as
				// the adjustment amount.
				case 0xFF: base1 = TUIColor.FromArgb((int)((dColor & 0xFF00L) >> 8), (int)((dColor & 0xFF0000L) >> 16), (int)((dColor & 0xFF000000L) >> 24)); break;
			}


			switch (dColor & 0x00000F00)
			{
				// Worked case: amount 128 gives a factor of about 0.502, so a channel of 200
				// becomes 100.
				case 0x100: base1 = Darken(base1, alpha / 255d); break;
				case 0x200: base1 = Lighten(base1, alpha / 255d); break;
				case 0x300: base1 = AddToColor(base1, alpha); break;
				case 0x400: base1 = AddToColor(base1, -alpha); break;
				// Takes the base colour's channels from an all-alpha gray, so with an amount of 40 a
				// base of (10,20,30) becomes (30,20,10), clamped at 0. The result has full
				// opacity.
				case 0x500: base1 = AddToColor(TUIColor.FromArgb(alpha, alpha, alpha), -base1.R, -base1.G, -base1.B); break;
				// Thresholds each channel against the amount: a channel below it becomes 0 and any
				// other becomes 255.
				case 0x600: t1 = base1.R < alpha ? 0 : 255; t2 = base1.G < alpha ? 0 : 255; t3 = base1.B < alpha ? 0 : 255; base1 = TUIColor.FromArgb(base1.A, t1, t2, t3); break;
			}

			// Flips the top bit of each channel (e.g. 0x10 becomes 0x90); like the inversion
			// below, the colour is rebuilt from its channels only, so base1.A is not carried over.
			if ((dColor & 0x00004000) != 0) base1 = TUIColor.FromArgb(base1.R ^ 0x80, base1.G ^ 0x80, base1.B ^ 0x80);
			// Applied after the XOR step when both bits are set, so order matters: 0x10 becomes
			// 0x90 and then 0x6F.
			if ((dColor & 0x00002000) != 0) base1 = TUIColor.FromArgb(255 - base1.R, 255 - base1.G, 255 - base1.B);
			return base1;
		}

        /// <summary>
        /// True when the shape is not a shadow (default LoadFileSymbol) or the call does not come
        /// from the DIB factory path.
        /// </summary>
        protected bool IsLeadingEdge(bool callFromDibFactory)
		{
            return PtMinTrackSize.LoadFileSymbol == default(LeafModifier) || !callFromDibFactory;
		}

		/// <summary>
		/// Mirrors a blend around center, turning l stops into 2l - 1: the first half maps
		/// positions into 0..center reversed and the second half into center..1. With stops B at 0,
		/// A at 1 and center 0.5, the result is A at 0, B at 0.5, A at 1.
		/// </summary>
		private static TUIColorBlend Duplicate(TUIColorBlend mBlend, double center)
		{
			int l = mBlend.Count;
			TUIColorBlend ret = new TUIColorBlend(l * 2 - 1);

			for (int i = 0; i < l; i++)
			{
                // At i = l - 1 both writes hit the middle slot, and the second write below wins,
                // placing that stop at center + position * (1 - center).
                ret[i] = new TUIGradientStop((1 - mBlend[l - i - 1].Position) * center, mBlend[l - 1 - i].Color);
                ret[l * 2 - 2 - i] = new TUIGradientStop(center + mBlend[l - i - 1].Position * (1 - center), mBlend[l - 1 - i].Color);
			}
			return ret;
		}

        /// <summary>
        /// Reads gradient stops from the option bytes: a 6-byte header, then 8-byte records, each
        /// with a uint colour at offset 0 and a uint16 position at offset 5.
        /// </summary>
        private static TUIColorBlend LoadIntegralSequence(ExcelFile xls, TShapeProperties sp, byte[] blupx, double startAlpha, double endAlpha, double center, bool invert, TUIColor startColor, TUIColor endColor)
		{
			// Trailing bytes that do not fill a whole record are ignored; 30 bytes give 3 stops.
			int r = (blupx.Length - 6) / 8;
			TUIColorBlend mBlend = new TUIColorBlend(r);
			int j = 6;

			for (int i = 0; i < r; i++)
			{
				bool isPercentage;
				// Alpha moves linearly from endAlpha at the first record to startAlpha at the
				// last; with 3 records, 0.2 and 1 give 0.2, 0.6 and 1.
				TUIColor t = GetColor(xls, sp, BitConverter.ToUInt32(blupx, j), endAlpha + (startAlpha - endAlpha) * (i) / (r - 1d), true, out isPercentage, 0);

				// A stored position of 64 gives 1 - 64 / 256 = 0.75; records are written in
				// reverse so positions rise along the blend.
				double position = 1 - BitConverter.ToUInt16(blupx, j + 5) / 256d;
				mBlend[r - 1 - i] = new TUIGradientStop(position, t);
				j += 8;
			}
			// The end colours are applied before invert and Duplicate, so those two steps also act
			// on the stops added here.
			mBlend.EnsureMinimumAndMaximum(startColor, endColor);
			if (invert) mBlend.InvertColorBlend();
			if (center > 0) mBlend = Duplicate(mBlend, center);
			return mBlend;
		}

        

        /// <summary>
        /// Builds a gradient brush from the shape's fill colours, angle and focus, using a path
        /// gradient for shaded-shape and shaded-centre fills and a linear gradient for every other
        /// type.
        /// </summary>
        internal static TUIBrush FillEx(ExcelFile xls, TShapeProperties sp, TUIRectangle getRectFromShape, TFillType lastFillType)
        {
            TUIRectangle fillRect = getRectFromShape;
			// When this option flag is set, the fill rectangle comes from the fillRect options
			// instead of the passed shape rectangle.
			if (sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
				fillRect = TUIRectangle.FromLTRB(sp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), sp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));

			// An empty or inverted fill area draws nothing and returns null.
			if (fillRect.Width <= 0 || fillRect.Height <= 0) return null;

			bool isPercentage;
			double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor startColor = GetColor(xls, sp, sp.ShapeOptions.ShouldBeOfType(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out isPercentage, 0);
			double alpha2 = sp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor endColor = GetColor(xls, sp, sp.ShapeOptions.ShouldBeOfType(TShapeOption.fillBackColor, 0xFFFFFFFF), alpha2, true, out isPercentage, 0);
			
			double startAngle = sp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			// Brings the angle into the open range -360..360, e.g. 450 becomes 90 and -400 becomes
			// -40.
			for (; startAngle <= -360; startAngle += 360)
				;
			for (; startAngle >= 360; startAngle -= 360)
				;
			// Focus is clamped to -100..100, a negative focus is shifted up by 100 and sets
			// invert, and the result becomes 1 - focus / 100: 50 gives 0.5, -30 gives 0.3
			// inverted, and 0 gives 1.
			double center = sp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool invert = false;
            if (center < -100) center = -100;
            if (center > 100) center = 100;
            if (center < 0) { center += 100; invert = true; }
            center = 1 - center / 100;
            // A negative angle is turned by 180 degrees (-40 becomes 140); the invert flag also
            // flips when the centre lies strictly between 0 and 1.
            if (startAngle < 0)
			{
				startAngle += 180;
                if ((0 < center) && (center < 1)) invert = !invert;
			}

			// Inverting swaps both colours and their opacities together, so each colour keeps its
			// own alpha.
			if (invert) Swap(ref alpha, ref startColor, ref alpha2, ref endColor);

			byte[] blupx = sp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			bool invertColorBlend = true;
            
            
            switch (lastFillType)
		    {
			    case TFillType.ShadeShape:
				    {
                        TUIPathGradientBrush lgb3 = TUIPathGradientBrush.GetBytesLength(fillRect);
					    lgb3.CenterColor = startColor;
					    lgb3.SurroundColor = endColor;
					    // The shade-colour option, when present, overrides the two-colour ramp;
					    // note that end and start colours are passed in swapped order.
					    if (blupx != null && blupx.Length > 0) lgb3.InterpolationColors = LoadIntegralSequence(xls, sp, blupx, alpha, alpha2, center, invert, endColor, startColor);
					    else lgb3.SetSigmaBellShape(1 - center);
					    return lgb3;
				    }
			    case TFillType.ShadeCenter:
			    {
                    TUIPathGradientBrush lgb3 = TUIPathGradientBrush.GetBytesLength(fillRect);
				    lgb3.CenterColor = startColor;
				    lgb3.SurroundColor = endColor;
				    double fillToLeft = sp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				    double fillToTop = sp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                    // The centre point is placed by the fillToLeft and fillToTop fractions of the
                    // shape rectangle, not of fillRect, e.g. 0.5 and 0.5 give its middle.
                    lgb3.CenterPoint = new TPointF(getRectFromShape.Left + fillToLeft * getRectFromShape.Width, getRectFromShape.Top + fillToTop * getRectFromShape.Height);				    
				    if (blupx != null && blupx.Length > 0) lgb3.InterpolationColors = LoadIntegralSequence(xls, sp, blupx, alpha, alpha2, center, invert, endColor, startColor);
				    else lgb3.SetSigmaBellShape(1 - center);
				    return lgb3;
			    }
			    default:
                    // Converts the stored angle into the brush's angle by negating it and
                    // subtracting 90, so 0 gives -90 and 90 gives -180.
                    TUILinearGradientBrush lgb2 = TUILinearGradientBrush.Create(fillRect, startColor, endColor, -startAngle - 90, invertColorBlend);
				    if (blupx != null && blupx.Length > 0) lgb2.InterpolationColors = LoadIntegralSequence(xls, sp, blupx, alpha, alpha2, center, invert, endColor, startColor);
				    else lgb2.SetSigmaBellShape(center);
				    return lgb2;
		    }
        }
			
		

        /// <summary>
        /// Swaps the colour pair and the alpha pair; FillEx calls it to exchange start and end
        /// together.
        /// </summary>
        private static void Swap(ref double m1, ref TUIColor c2, ref double m3, ref TUIColor c4)
        {
            TUIColor tc = c2;
            c2 = c4;
            c4 = tc;

            double ts = m1;
            m1 = m3;
            m3 = ts;
        }
			
		/// <summary>
		/// Identifies the image format from the first 16-bit value shifted right by 4 and, if it is
		/// one of the five recognised values, writes the blip into the stream; any other value or
		/// fewer than 4 bytes returns false and leaves the stream untouched.
		/// </summary>
		private static bool LoadImageType(byte[] blip, Stream imageStream)
		{
			TXlsImgType type = TXlsImgType.Unknown;
			if (blip.Length < 4) return false;
			int val = BitConverter.ToUInt16(blip, 0) >> 4;
			switch (val)
			{
				case 0x216: type = TXlsImgType.Wmf; break;
				case 0x3d4: type = TXlsImgType.Emf; break;
				case 0x46a: type = TXlsImgType.Jpeg; break;
				case 0x6e0: type = TXlsImgType.Png; break;
				case 0x7a8: type = TXlsImgType.Bmp; break;
			}
			if (type != TXlsImgType.Unknown)
			{
				InstanceCache.TestNow(blip, 0, imageStream, type);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Uses the stored scale (NodeTotalCount) as the image resolution factor.
        /// </summary>
        internal TUIImage GetImage(TFillType lastFillType, out TUIImageAttributes attributes, out double width1616, out double height1616)
        {
            return GetImage(Replace, WriteAs, lastFillType, out attributes, out width1616, out height1616, NodeTotalCount);
		}
        internal static TUIImage GetImage(ExcelFile xls, TShapeProperties sp, TFillType lastFillType, out TUIImageAttributes attributes, out double width1616, out double height1616, double imageResolutionFactor)
		{
            width1616 = 0;
            height1616 = 0;
            TXlsImgType type = TXlsImgType.Unknown;
            TUIImage ret = null;

			attributes = null;

            using (MemoryStream imageStream = new MemoryStream())
            {
                // An option whose IsRunning is set carries the image bytes itself in
                // LibraryVersion; otherwise its WrappedMap is used as a blip id to fetch from the
                // workbook.
                BlockingQueue blipProp = sp.ShapeOptions[TShapeOption.fillBlip];

                if (blipProp != null && blipProp.IsRunning)
                {
                    if (!LoadImageType(blipProp.LibraryVersion, imageStream)) return null;
                }
                else
                {
                    int blipId = 0;
                    if (blipProp != null && blipProp.OutlineWidth) blipId = (int)blipProp.WrappedMap;
                    // A missing option, or an id of zero or below, gives no image.
                    if (blipId <= 0) return null;
                    xls.GetImage(blipId, sp.ObjectPath, ref type, imageStream);
                }

                if (imageStream.Length == 0) return null;

                // Writing leaves the stream at its end, so it is rewound before the image is read.
                imageStream.Position = 0;

                ret = TUIImage.FromStream(imageStream);
            }

			// Sizes are divided by 12700 and multiplied by the factor, so 254000 gives 20 at a
			// factor of 1; if either size is 0, both come from the image's own width and height.
			width1616 = sp.ShapeOptions.AsLong(TShapeOption.fillWidth, 0) / 12700d * imageResolutionFactor;
			height1616 = sp.ShapeOptions.AsLong(TShapeOption.fillHeight, 0) / 12700d * imageResolutionFactor;
			if (width1616 == 0 || height1616 == 0)
			{
				width1616 = ret.Width;
				height1616 = ret.Height;
			}

			double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // Pattern fills recolour the image from the back colour to the fill colour; other
            // fills only add transparency when opacity is below 1, and otherwise the attributes
            // stay null.
            if (lastFillType == TFillType.Pattern)
			{
				bool isPercentage;
                TUIColor startColor = GetColor(xls, sp, sp.ShapeOptions.ShouldBeOfType(TShapeOption.fillBackColor, 0xFFFFFFFF), alpha, true, out isPercentage, 0);
                TUIColor endColor = GetColor(xls, sp, sp.ShapeOptions.ShouldBeOfType(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out isPercentage, 0);
				TUIImageAttributes.ColorImage(ref attributes, startColor, endColor);
			}
			else 
                if (alpha < 1)
			{
				TUIImageAttributes.MakeTransparent(ref attributes, alpha);
			}

            return ret;
        }


        /// <summary>
        /// Builds a texture brush from the shape's fill image; the finally block disposes the
        /// loaded image and attributes on every exit, including the null return.
        /// </summary>
        internal static TUIBrush CreateTexture(AfterPipeline host, ExcelFile xls, TShapeProperties sp, TFillType lastFillType, TUIRectangle  boundsRect, double scale)

		{
			TUIImage img = null;
            TUIImageAttributes imageAttributes = null;

			try
			{

                double width1616;
                double height1616;

				img = GetImage(xls, sp, lastFillType, out imageAttributes, out width1616, out height1616, scale);
			
				if (img == null) return null;

				using (TUIImage fromPicture = img.GetFdgRules(imageAttributes))
				{

					// Only m[0], m[3], m[4] and m[5] are set: the horizontal and vertical factors
					// and the top-left of the bounds; m[1] and m[2] stay 0.
					double[] m = new double[6];
					m[4] = boundsRect.Left;
					m[5] = boundsRect.Top;
					// Picture fills stretch the image to the bounds (200 wide bounds over a 100
					// wide picture gives 2), other fills use the scale, and a picture with any
					// zero size keeps a factor of 1.
					if (lastFillType == TFillType.Picture 
							&& fromPicture.Width > 0 
							&& fromPicture.Height > 0 
							&& boundsRect.Height > 0 
							&& boundsRect.Width > 0)
					{
						m[0] = boundsRect.Width / fromPicture.Width;
						m[3] = boundsRect.Height / fromPicture.Height;
					}
					else if (lastFillType != TFillType.Picture)
					{
						m[0] = scale;
						m[3] = scale;
					}
					else
					{
						m[0] = 1;
						m[3] = 1;
					}
				
                    // The brush tile is the computed width and height at the origin.
                    return TUITextureBrush.Create(fromPicture, new TUIRectangle(0, 0, width1616, height1616), m,
									host.IsLiteralMatch());
				}
			}
			finally
			{
				if (img != null) img.Dispose();
				if (imageAttributes != null) imageAttributes.Dispose();
			}
		}


		/// <summary>
		/// Builds a solid brush from the fill colour, or, for shadows, from the shadow colour, then
		/// lightens or darkens it by brush type.
		/// </summary>
		internal static TUIBrush CreateSolidBrush(ExcelFile  xls, TShapeProperties sp, ContainsASrc o, CompileHogan brushType)
		{
			bool isPercentage;
            double alpha = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            TUIColor color = GetColor(xls, sp, sp.ShapeOptions.ShouldBeOfType(TShapeOption.fillColor, 0xFFFFFFFF), alpha, true, out isPercentage, 0);

			// Unless LoadFileSymbol is Positions, a colour marked as percentage draws no brush.
			if (o.LoadFileSymbol != LeafModifier.Positions && isPercentage) return null;

            if (o.LoadFileSymbol != default(LeafModifier))
            {
                // JsonTemplate of 1 or less uses shadowColor; higher values use shadowHighlight;
                // both default to 0x808080.
                TShapeOption or = o.JsonTemplate <= 1? TShapeOption.shadowColor: TShapeOption.shadowHighlight;
                color = GetColor(xls, sp, (uint)sp.ShapeOptions.AsLong(or, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isPercentage, 0);
                if (isPercentage) return null;
            }

            switch (brushType)
			{
				// ReorderEvents draws nothing; the lighten and darken cases work as traced in
				// Lighten and Darken, e.g. Lighten 0.6 turns a channel of 0 into 255 - 153 = 102,
				// and types not listed keep the colour.
				case CompileHogan.ReorderEvents: return null;
				case CompileHogan.Remote: color = Lighten(color, 0.6); break;
				case CompileHogan.OrdersRepo: color = Lighten(color, 0.8); break;
				case CompileHogan.IndentChar: color = Darken(color, 0.6); break;
				case CompileHogan.Gen0ItemsCount: color = Darken(color, 0.8); break;
			}
			return TUISolidBrush.Create(color);
		}

		/// <summary>
		/// Plain fill with no DIB-factory flag and the MaxLocal brush type.
		/// </summary>
		internal TUIBrush FillShape()
		{
            return FillShape(false);
        }

        internal TUIBrush FillShape(bool callFromDibFactory)
        {
            return CreateBrush(callFromDibFactory, CompileHogan.MaxLocal);
        }

		internal TUIBrush CreateBrush(bool callFromDibFactory, CompileHogan brushType)
		{
			return CreateBrush(
				DatabasePath, Replace, ParseError, WriteAs, PtMinTrackSize, NodeTotalCount, callFromDibFactory, brushType);
		}


        /// <summary>
        /// Chooses the brush for a shape: null when there are no options or the fill is switched
        /// off, texture or gradient brushes only for non-shadow shapes, and a solid brush for
        /// everything else.
        /// </summary>
        protected static TUIBrush CreateBrush(AfterPipeline host, ExcelFile xls, TUIRectangle boundsRect, TShapeProperties sp, ContainsASrc o, double scale, bool useCenterPen, CompileHogan brushType)
        {
            if (sp.ShapeOptions == null) return null;
            // Non-shadow shapes, and ActualPos shapes drawn without the centre pen, must have the
            // fill flag set, whose default is !useCenterPen.
            if ((o.LoadFileSymbol == default(LeafModifier)) || (o.LoadFileSymbol == LeafModifier.ActualPos && !useCenterPen))
            {
                if (!sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !useCenterPen, 4)) return null;
            }

            if (o.LoadFileSymbol == default(LeafModifier))
            {
                TFillType type = (TFillType)sp.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                // Fill types not listed, including solid, fall through to the solid brush below.
                switch (type)
                {
                    case TFillType.Pattern:
                    case TFillType.Texture:
                    case TFillType.Picture:
                        return CreateTexture(host, xls, sp, type, boundsRect, scale);

                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return FillEx(xls, sp, boundsRect, type);
                }
            }

            return CreateSolidBrush(xls, sp, o, brushType);
        }


		internal TUIPen CreatePen()
		{
			return CreatePen(true);
		}


		internal TUIPen CreatePen(bool useLine)
		{
			return CreatePen(Replace, WriteAs, PtMinTrackSize, useLine);       
		}

		internal static TUIPen CreatePen(ExcelFile xls, TShapeProperties sp, ContainsASrc o, bool useLine)
		{
			// The default 0xFF000000 has bit 0x1 set in its top byte, so GetColor reads it as
			// plain RGB 0, 0, 0.
			uint lineColor = sp.ShapeOptions.ShouldBeOfType(TShapeOption.lineColor, 0xFF000000);

            // Unless LoadFileSymbol is Positions, the line flag must be on (default useLine) or no
            // pen is made.
            if ((o.LoadFileSymbol != LeafModifier.Positions) && !sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, useLine, 3)) return null;                
			long lineWidth = sp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool isPercentage;
            // returnPreClrAlpha is false, so an out-of-range palette index gives black here
            // instead of white.
            TUIColor color = GetColor(xls, sp, lineColor, 1, false, out isPercentage, 0);

            if (o.LoadFileSymbol != LeafModifier.Positions && isPercentage) return null;

            if (o.LoadFileSymbol != default(LeafModifier))
            {
                TShapeOption or = o.JsonTemplate <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                color = GetColor(xls, sp, (uint)sp.ShapeOptions.AsLong(or, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isPercentage, 0);
                if (isPercentage) return null;
            }

		    
			// Width is divided by 12700, so the default 9525 gives 0.75.
			TUIPen ret = TUIPen.Create(color, (double)lineWidth/12700);
			// If setting the dash style throws, the pen is disposed before the exception is
			// rethrown, so no undisposed pen escapes.
			try
			{
				BlockingQueue di = sp.ShapeOptions[TShapeOption.lineDashing];

				if (di != null && di.OutlineWidth)
				{
					// Both the Sys and GEL variants map to the same dash style, long dashes map to
					// the plain dash styles, and values not listed leave the pen's default style.
					switch ((TLineDashing)(int)di.WrappedMap)			
					{
						case TLineDashing.DashDotDotSys: ret.DashStyle = TUIDashStyle.DashDotDot; break;
						case TLineDashing.DashDotSys: 
						case TLineDashing.DashDotGEL: ret.DashStyle = TUIDashStyle.DashDot; break;
						case TLineDashing.DashSys:
						case TLineDashing.DashGEL: ret.DashStyle = TUIDashStyle.Dash; break;
						case TLineDashing.DotSys: 
						case TLineDashing.DotGEL: ret.DashStyle = TUIDashStyle.Dot; break;
						case TLineDashing.LongDashDotDotGEL: ret.DashStyle = TUIDashStyle.DashDotDot; break;
						case TLineDashing.LongDashDotGEL: ret.DashStyle = TUIDashStyle.DashDot; break;
						case TLineDashing.LongDashGEL: ret.DashStyle = TUIDashStyle.Dash; break;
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
        /// Mirrors a rectangle inside the bounds by the shape's flip flags; horizontal first, then
        /// vertical.
        /// </summary>
        internal static void FlipRect(ref TUIRectangle csRect, TUIRectangle boundsRect, TShapeProperties asp)
		{
			if (asp.FlipH)  FlipHorizontally(ref csRect, ref boundsRect);
			if (asp.FlipV) FlipVertically(ref csRect, ref boundsRect);
		}

        private static void FlipHorizontally(ref TUIRectangle r, ref TUIRectangle boundsRect)
        {
            // Bounds 0..100 and a rectangle at X 10, 20 wide give X = 100 - 10 - 20 = 70, so the
            // right edge becomes the left one.
            r.X = boundsRect.Right - (r.X - boundsRect.Left) - r.Width;
        }

        private static void FlipVertically(ref TUIRectangle r, ref TUIRectangle boundsRect)
        {
            r.Y = boundsRect.Bottom - (r.Y - boundsRect.Top) - r.Height;
        }

		
		/// <summary>
		/// Mirrors every point in place inside the rectangle by the shape's flip flags; the array
		/// itself is not replaced.
		/// </summary>
		internal static void FlipPoints(ref TPointF[] goPath, TUIRectangle chordRect, TShapeProperties sp)
		{
            if (sp.FlipH) FlipPointsHorizontally(ref goPath, chordRect);
            if (sp.FlipV) FlipPointsVertically(ref goPath, chordRect);
        }

        protected static void FlipPointsVertically(ref TPointF[] goPath, TUIRectangle boundsRect)
        {
            for (int i = 0; i < goPath.Length; i++)
            {
                // Points have no height, so Y 10 inside bounds 0..100 becomes 90.
                goPath[i].Y = boundsRect.Bottom - (goPath[i].Y - boundsRect.Top);
            }
        }

        private static void FlipPointsHorizontally(ref TPointF[] goPath, TUIRectangle boundsRect)
        {
            for (int i = 0; i < goPath.Length; i++)
            {
                // Same mirror on X: X 10 inside bounds 0..100 becomes 90.
                goPath[i].X = boundsRect.Right - (goPath[i].X - boundsRect.Left);
            }
        }
        /// <summary>
        /// Exposes the shape type of the stored shape properties.
        /// </summary>
        public TShapeType NamingStyle
		{
			get
			{
                return WriteAs.ShapeType;
			}
		}

    }

}
