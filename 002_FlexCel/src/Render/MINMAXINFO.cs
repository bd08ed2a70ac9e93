/*
 * Turns a shape's stored drawing properties into brushes and pens for a graphics canvas. Colours
 * arrive as packed 32-bit values: GetColor either reads them as RGB, looks them up in a fixed
 * table or the workbook palette, or hands them to GetModifiedColor, which reads another colour
 * option of the same shape and then darkens, lightens, thresholds or inverts it. TestSerialize2
 * chooses the fill route. A ShapeFill style goes through ListSections. Otherwise ShapeOptions give
 * a solid brush (GenTypedArg), a texture (RoundUp) or a gradient (IsString). Gradient stop lists
 * pass through SmoothBlend, which expands them into many interpolated stops. CanReadMore builds
 * pens, and the flip helpers mirror rectangles and points inside bounds.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds the context for drawing one shape. The instance methods TestMapField, ToLanguage,
	/// TestEmptyArray, MatchTags and ReadAndResolve only forward these fields to the static
	/// builders, so a caller can build many brushes and pens without passing the context each time.
	/// Nothing in this class disposes the four fields marked Borrower.
	/// </summary>
	internal class MINMAXINFO
	{
		[Borrower] public IFlxGraphics QueryProtocol;
		[Borrower] public ExcelFile ThisCall;
		[Borrower] public TShapeProperties OpenNoRecall;
		[Borrower] public AnnotationList SZARRAY;
		/// <summary>
		/// Writable rectangle that TestEmptyArray passes as the fill area; Feature keeps the
		/// constructor's OriginalCoords and can't be reassigned after construction.
		/// </summary>
		public TUIRectangle StreamsStream;
		public readonly TUIRectangle Feature;
		public TClippingStyle TheRequestData;
		/// <summary>
		/// Zoom factor passed to every builder; it scales line widths and non-picture textures.
		/// </summary>
		public double BeforeRequest;
		public bool Recipient;
		public bool SecmapSize;
		public bool Refanytype;

		/// <summary>
		/// Copies each argument into its field with no checks, so a null ShProp or ShadowInfo only
		/// fails later, with a NullReferenceException, when a brush or pen is first built.
		/// </summary>
		public MINMAXINFO(IFlxGraphics Canvas, ExcelFile Workbook, TShapeProperties ShProp, AnnotationList ShadowInfo, TUIRectangle Coords, TUIRectangle OriginalCoords, double Zoom100, TClippingStyle Clipping, bool RecipientValue, bool SecmapSizeValue, bool NoArrows)
		{
			QueryProtocol = Canvas;
			ThisCall = Workbook;
			OpenNoRecall = ShProp;
			SZARRAY = ShadowInfo;
			StreamsStream = Coords;
			Feature = OriginalCoords;
			BeforeRequest = Zoom100;
			TheRequestData = Clipping;
			Recipient = RecipientValue;
			SecmapSize = SecmapSizeValue;
			Refanytype = NoArrows;
		}

		/// <summary>
		/// Resolves the colour through GetColor, then overrides its alpha only when Opacity is
		/// below 1. Example: opacity 0.5 gives Math.Round(127.5) = 128 as alpha. Opacity 1 or more
		/// keeps whatever alpha the resolved colour already had.
		/// </summary>
		private static TUIColor GetTransparentColor(ExcelFile Workbook, TShapeProperties ShProp, uint ColorValue, double Opacity, bool IsBackground, out bool NoColor, int RecursionLevel)
		{
			TUIColor ForegroundColor = GetColor(Workbook, ShProp, ColorValue, IsBackground, out NoColor, RecursionLevel);
			if (Opacity < 1) return TUIColor.FromArgb((int)Math.Round(Opacity * 255), ForegroundColor.R, ForegroundColor.G, ForegroundColor.B);
			return ForegroundColor;
		}

		/// <summary>
		/// The top byte of ColorValue holds flag bits, tested in the order 0x01, 0x08, 0x10, so a
		/// value carrying both 0x01 and 0x08 takes the RGB branch. With bit 0x01 set or no flag
		/// set, the low three bytes are red, green and blue, lowest first: 0x00336699 gives R=0x99,
		/// G=0x66, B=0x33. NoColor is set to false on every path here.
		/// </summary>
		private static TUIColor GetColor(ExcelFile Workbook, TShapeProperties ShProp, uint ColorValue, bool IsBackground, out bool NoColor, int RecursionLevel)
		{
			NoColor = false;
			int Flags = (int)((ColorValue & 0xFF000000) >> 24);
			if ((Flags & 0x01) != 0)
			{
				return unchecked(TUIColor.FromArgb((int)(ColorValue & 0xFF), (int)((ColorValue & 0xFF00) >> 8), (int)((ColorValue & 0xFF0000) >> 16)));
			}
			else if ((Flags & 0x08) != 0)
			{
				// With flag 0x08 the low 16 bits are an index: a few values map to fixed colours
				// and every other value is treated as a palette entry.
				int col = unchecked((int)(ColorValue & 0xFFFF));
				switch (col)
				{
					case 0x00: return Colors.Black;
					case 0x01: return Colors.White;
					case 0x02: return Colors.Red;
					case 0x03: return Colors.Lime;
					case 0x04: return Colors.Blue;
					case 0x05: return Colors.Yellow;
					case 0x06: return Colors.Magenta;
					case 0x07: return Colors.Cyan;
					case 0x40: return TUISystemColors.WindowText; //SHADOWCOLOR
					case 0x41: return TUISystemColors.Window;
					case 0x49: return Colors.Silver; //FILLCOLOR
					case 0x4D: return TUISystemColors.WindowText; //LINECOLOR
					case 0x4E: return TUISystemColors.Window;
					case 0x4F: return Colors.Black;
					case 0x50: return TUISystemColors.Info; 
					case 0x51: return TUISystemColors.InfoText;
					case 0x7FFF: return TUISystemColors.WindowText; //Undefined-automatic.
					default:
						// Other indices are shifted down by 7 to a 1-based palette index; for
						// example 0x0A becomes palette entry 3. Results outside
						// 1..ColorPaletteCount fall back to white for backgrounds and black for
						// lines.
						col -= 0x7;
						if (col > 0 && col <= Workbook.ColorPaletteCount) return Workbook.GetColorPalette(col);
						if (IsBackground) return Colors.White;
						return Colors.Black;
				}
			}
			else if ((Flags & 0x10) != 0)
			{
				// RecursionLevel is passed on unchanged; GetModifiedColor adds one each time it
				// follows another colour option.
				return GetModifiedColor(Workbook, ShProp, ColorValue, RecursionLevel);
			}
			else
			{
				return unchecked(TUIColor.FromArgb((int)(ColorValue & 0xFF), (int)((ColorValue & 0xFF00) >> 8), (int)((ColorValue & 0xFF0000) >> 16)));
			}
		}

		/// <summary>
		/// Indices 0x00 to 0x13 map to system colours. 0x14 and any other value give
		/// TUIColor.Empty.
		/// </summary>
		private static TUIColor GetSysColor(long ColorIndex)
		{
			switch (ColorIndex)
			{
				case 0x00: return TUISystemColors.Control;
				case 0x01: return TUISystemColors.WindowText;
				case 0x02: return TUISystemColors.Menu;
				case 0x03: return TUISystemColors.Highlight;
				case 0x04: return TUISystemColors.HighlightText;
				case 0x05: return TUISystemColors.ActiveCaptionText;
				case 0x06: return TUISystemColors.ActiveCaption;
				case 0x07: return TUISystemColors.ControlLight;
				case 0x08: return TUISystemColors.ControlDark;
				case 0x09: return TUISystemColors.ControlText;
				case 0x0A: return TUISystemColors.GrayText;
				case 0x0B: return TUISystemColors.InactiveCaption;
				case 0x0C: return TUISystemColors.InactiveCaptionText;
				case 0x0D: return TUISystemColors.Info;
				case 0x0E: return TUISystemColors.InfoText;
				case 0x0F: return TUISystemColors.MenuText;
				case 0x10: return TUISystemColors.ScrollBar;
				case 0x11: return TUISystemColors.Window;
				case 0x12: return TUISystemColors.WindowFrame;
				case 0x13: return TUISystemColors.ControlLightLight;
				case 0x14: return TUIColor.Empty;
			}
			return TUIColor.Empty;
		}

		/// <summary>
		/// Adds and clamps into 0..255, for example 200+100 gives 255 and 30-50 gives 0.
		/// </summary>
		private static int AddClamped(int Value, int Delta)
		{
			int result = Value + Delta;
			if (result < 0) result = 0;
			if (result > 0xff) result = 0xff;
			return result;
		}

		private static TUIColor AddBrightness(TUIColor Color, int Delta)
		{
			return TUIColor.FromArgb(Color.A, AddClamped(Color.R, Delta), AddClamped(Color.G, Delta), AddClamped(Color.B, Delta));
		}

		private static TUIColor AddColor(TUIColor Color, int DeltaR, int DeltaG, int DeltaB)
		{
			return TUIColor.FromArgb(Color.A, AddClamped(Color.R, DeltaR), AddClamped(Color.G, DeltaG), AddClamped(Color.B, DeltaB));
		}

		/// <summary>
		/// Truncates the product before clamping, so 200 * 0.6 gives 120 and 101 * 0.5 gives 50.
		/// </summary>
		private static int MulClamped(int Value, double Factor)
		{
			int result = (int)(Value * Factor);
			if (result < 0) return 0;
			if (result > 0xff) return 0xff;
			return result;
		}
		/// <summary>
		/// Scales each channel towards 0 and keeps alpha; a smaller factor gives a darker colour.
		/// </summary>
		private static TUIColor Darken(TUIColor Color, double Factor)
		{
			return TUIColor.FromArgb(Color.A, MulClamped(Color.R, Factor), MulClamped(Color.G, Factor), MulClamped(Color.B, Factor));
		}

		/// <summary>
		/// Scales each channel's distance from 255, so a smaller factor gives a lighter colour.
		/// Example with factor 0.6: channel 100 has distance 155, which shrinks to 93, giving 255 -
		/// 93 = 162.
		/// </summary>
		private static TUIColor Lighten(TUIColor Color, double Factor)
		{
			return TUIColor.FromArgb(Color.A, 0xff - MulClamped(0xff - Color.R, Factor), 0xff - MulClamped(0xff - Color.G, Factor), 0xff - MulClamped(0xff - Color.B, Factor));
		}

		/// <summary>
		/// Decodes a flag-0x10 colour in three stages. First a base colour from the low byte: a
		/// system colour, or a colour read from one of the shape's colour options (0xF0..0xF7), or
		/// bytes of the value itself (0xFF). Then an operation chosen by bits 8-11 and scaled by
		/// Percent in bits 16-23. Finally the optional XOR and invert bits. Example 0x104001F0: the
		/// base is the fill colour, operation 0x100 darkens, Percent 0x40 = 64 gives factor 64/255,
		/// about 0.25.
		/// </summary>
		private static TUIColor GetModifiedColor(ExcelFile Workbook, TShapeProperties ShProp, long ColorValue, int RecursionLevel)
		{
			// A colour option can point at another option, or at itself, through the 0xF0..0xF7
			// cases. Each hop adds one level, so past 20 nested levels the chain stops with Empty
			// instead of recursing without end.
			if (RecursionLevel > 20) return TUIColor.Empty;
			if (ColorValue <= 20) return GetSysColor(ColorValue);
			TUIColor Result = TUIColor.Empty;

			// Steps run in order, so a later match replaces an earlier one: bit 0x8000 overrides
			// the system colour with gray, and a low byte of 0xF0 and above then replaces either
			// with the switch result.
			if ((ColorValue & 0xFF) <= 20) Result = GetSysColor(ColorValue & 0xFF);
			if ((ColorValue & 0x8000) != 0) Result = Colors.Gray;

			int Percent = (int)((ColorValue & 0xFF0000) >> 16);

			bool dummy;
			switch (ColorValue & 0xFF)
			{
				case 0xF0:
				{
					// 0xF0 takes the shape's fill colour and fill opacity; an unset fill colour
					// defaults to 0, which decodes as black.
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xF1:
				{
					// 0xF1 uses the line colour when the line-drawing flag (default true) is set,
					// and the fill colour when it is clear.
					if (ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
					{
						Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out dummy, RecursionLevel + 1);
					}
					else
					{
						Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, RecursionLevel + 1);
					}
					break;
				}
				case 0xF2:
				{
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xF3:
				{
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xF5:
				{
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xF6:
				{
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xF7: //Best approximation we can get.
				{
					Result = GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, RecursionLevel + 1);
					break;
				}
				case 0xFF:
				{
					// 0xFF builds the colour from bits 8-15 as red, 16-23 as green and 24-31 as
					// blue.
					Result = TUIColor.FromArgb(unchecked((int)((ColorValue & 0xFF00) >> 8)), unchecked((int)((ColorValue & 0xFF0000) >> 16)), unchecked((int)((ColorValue & 0xFF000000) >> 24)));
					break;
				}

			}



			// Bits 8-11 choose one operation; a value not listed leaves Result as it is.
			switch (ColorValue & 0xF00)
			{
				case 0x100:
				{
					// Darken and Lighten take Percent/255 as the factor, so Percent 255 leaves the
					// colour unchanged and Percent 0 gives black or white.
					Result = Darken(Result, (double)Percent / 255);
					break;
				}
				case 0x200:
				{
					Result = Lighten(Result, (double)Percent / 255);
					break;
				}
				case 0x300:
				{
					// Adds Percent to every channel with clamping; 0x400 subtracts it instead.
					Result = AddBrightness(Result, Percent);
					break;
				}
				case 0x400:
				{
					Result = AddBrightness(Result, 0 - Percent);
					break;
				}
				case 0x500:
				{
					// Takes the base colour from a grey of level Percent, each channel clamped at
					// 0.
					Result = AddColor(TUIColor.FromArgb(Percent, Percent, Percent), -Result.R, -Result.G, -Result.B);
					break;
				}
				case 0x600:
				{
					// Thresholds each channel to 0 or 255: with Percent 128, R=100 becomes 0 and
					// G=200 becomes 255.
					int r = Result.R < Percent ? 0x00 : 0xFF;
					int g = Result.G < Percent ? 0x00 : 0xFF;
					int b = Result.B < Percent ? 0x00 : 0xFF;
					Result = TUIColor.FromArgb(Result.A, r, g, b);
					break;
				}

			}

			// XOR with 128 moves each channel by half the range, so 100 becomes 228 and 200
			// becomes 72. The invert bit is applied after it when both are set.
			if ((ColorValue & 0x4000) != 0) Result = TUIColor.FromArgb(Result.R ^ 128, Result.G ^ 128, Result.B ^ 128);
			if ((ColorValue & 0x2000) != 0) Result = TUIColor.FromArgb(0xFF - Result.R, 0xFF - Result.G, 0xFF - Result.B);

			return Result;
		}

		/// <summary>
		/// True when the shadow mode is TestThread, or when Requested is false.
		/// </summary>
		protected bool TestReconnect(bool Requested)
		{
			return (SZARRAY.VanityUriSsl == RefSym.TestThread) || !Requested;
		}

		
		/// <summary>
		/// Builds 2n-1 stops that are mirror images around Focus. Each source stop, read in
		/// reverse, is placed once in [0, Focus] and once in [Focus, 1]. Example: n=2 with A at 0
		/// and B at 1, Focus 0.5, gives B at 0, A at 0.5 and B at 1. The middle slot is written
		/// twice with the same stop.
		/// </summary>
		private static TUIColorBlend MirrorBlend(TUIColorBlend Blend, double Focus)
		{
			int CountSet = Blend.Count;
			var NewBlend = new TUIColorBlend(CountSet * 2 - 1);

			for (int i = 0; i < CountSet; i++)
			{
				NewBlend[i] = new TUIGradientStop((1 - Blend[CountSet - i - 1].Position) * Focus, Blend[CountSet - 1 - i].Color);
				NewBlend[CountSet * 2 - 2 - i] = new TUIGradientStop(Focus + Blend[CountSet - i - 1].Position * (1 - Focus), Blend[CountSet - 1 - i].Color);
			}


			return NewBlend;
		}

		/// <summary>
		/// Reads ShadeColors as a 6-byte header followed by 8-byte entries: a 22-byte array holds
		/// (22-6)/8 = 2 stops. Each stop's opacity comes from Alphas when it has exactly one value
		/// per stop, and otherwise steps linearly from Opacity1 to Opacity2. The end colours are
		/// then forced in, the order is inverted, and the blend is mirrored around the focus.
		/// </summary>
		private static TUIColorBlend GetShadeBlend(ExcelFile Workbook, TShapeProperties ShProp, byte[] ShadeColors, double Opacity1, double Opacity2, byte[] Alphas, double Focus, bool Invert, bool RGBInv, TUIColor Color1, TUIColor Color2, bool CenterShade)
		{
			int Colors = 0;
			if (ShadeColors != null && ShadeColors.Length != 0) Colors = (ShadeColors.Length - 6) / 8;
			TUIColorBlend Blend = new TUIColorBlend(Colors);

			int Position = 6;
			for (int i = 0; i < Colors; i++)
			{
				bool dummy;
				double Pos;
				if (Alphas == null || Alphas.Length != Colors)
				{
					//Take care of the div by zero if Colors < 2, but notice that in that case, there is nothing to repeat! So we allow for a div by 0
					Pos = Opacity1 + (Opacity2 - Opacity1) * i / (Colors - 1.0); //opacity
				}
				else Pos = Alphas[i] / 255.0;
				TUIColor StopColor = GetTransparentColor(Workbook, ShProp, BitConverter.ToUInt32(ShadeColors, Position), Pos, true, out dummy, 0);
				// The stop position is the 16-bit value at entry offset 5, divided by 256: 0x0080
				// gives 0.5.
				double NBegin = BitConverter.ToUInt16(ShadeColors, Position + 5) / 256.0;

				// For centre shades the stop order and positions are reversed (1 - NBegin), so the
				// list runs from the centre colour outwards.
				if (CenterShade) Blend[Colors - 1 - i] = new TUIGradientStop(1.0 - NBegin, StopColor);
				else Blend[i] = new TUIGradientStop(NBegin, StopColor);

				Position += 8;
			}

			// Min and Max swap when inverting, so the forced end colours match the blend after
			// InvertColorBlend.
			TUIColor Min = Invert ? Color2 : Color1;
			TUIColor Max = Invert ? Color1 : Color2;
			Blend.EnsureMinimumAndMaximum(Min, Max);
			if (Invert) Blend.InvertColorBlend();


			// Mirroring applies only for a focus strictly between 0 and 1; 0 and 1 keep a one-way
			// gradient.
			if (Focus > 0 && Focus < 1)
			{
				bool useReverseDirFrontColor = RGBInv;
				if (Invert) useReverseDirFrontColor = !useReverseDirFrontColor;

				// Example: Focus 0.3 with exactly one of RGBInv and Invert set mirrors around 0.3;
				// with neither or both set it mirrors around 0.7.
				double Nevel = useReverseDirFrontColor ? Focus : 1 - Focus;

				Blend = MirrorBlend(Blend, Nevel);
			}
			return Blend;
		}

		/// <summary>
		/// Builds a gradient brush from the legacy shade options. The fill rectangle can be
		/// overridden by explicit fill-rect options, and an empty rectangle gives null. In
		/// black-and-white printing both colours are white. The focus setting can flip the
		/// direction. ShadeCenter and ShadeShape give a path gradient around a centre point; every
		/// other shade type gives a linear gradient.
		/// </summary>
		internal static TUIBrush IsString(ExcelFile Workbook, TShapeProperties ShProp, TUIRectangle Coords, TFillType ShadeType)
		{
			TUIRectangle FRect = Coords;
			if (ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				FRect = TUIRectangle.FromLTRB(
				ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
				ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
				ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
				ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}

			if (FRect.Width <= 0 || FRect.Height <= 0) return null;
			bool dummy;
			double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor FillColor = Workbook.PrintBlackAndWhite ? Colors.White : GetTransparentColor(Workbook, ShProp, ShProp.ShapeOptions.AreCompatible(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out dummy, 0);

			double Opac2 = ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor FillBackColor = Workbook.PrintBlackAndWhite ? Colors.White : GetTransparentColor(Workbook, ShProp, ShProp.ShapeOptions.AreCompatible(TShapeOption.fillBackColor, 0xFFFFFFFF), Opac2, true, out dummy, 0);

			bool CenterShade = ShadeType == TFillType.ShadeCenter || ShadeType == TFillType.ShadeShape;
			double Angle = CenterShade ? 0 : (ShProp.ShapeOptions.As1616(TShapeOption.fillAngle, 0));

			// Brings the angle into the open range -360..360: 725 becomes 5 and -400 becomes -40.
			for (; Angle <= -360; Angle += 360) { }
			for (; Angle >= 360; Angle -= 360) { }

			// Focus traced: option -50 becomes 50, with Invert and RGBInv toggled, then 1 - 0.5 =
			// 0.5. Option 0 gives 1, which is reset to 0 with Invert toggled. Option 100 gives 0
			// with no toggle. Option 50 gives 0.5.
			double Focus = ShProp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool Invert = !CenterShade;
			bool RGBInv = false;

			if (Focus < -100) Focus = -100;
			if (Focus > 100) Focus = 100;
			if (Focus < 0)
			{
				Focus += 100;
				Invert = !Invert;
				RGBInv = !RGBInv;
			}
			Focus = 1 - Focus / 100;
			if (Focus >= 1)
			{
				Focus = 0;
				Invert = !Invert;
			}
			if (Angle < 0) Invert = !Invert;

			if (Invert)
			{
				// Swaps colours together with their opacities, so each opacity stays with its own
				// colour.
				SwapColors(ref Opacity, ref FillColor, ref Opac2, ref FillBackColor);
			}
			byte[] ShadeColors = ShProp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] Alphas = ShProp.ShapeOptions.GetGradientStopAlpha();

			bool NormalizeAngle = true;

			if (ShadeType == TFillType.ShadeCenter)
			{
				double fillToLeft = ShProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				double fillToTop = ShProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
				// The centre is placed as a fraction of Coords, not of FRect, so it ignores any
				// explicit fill rectangle.
				TPointF CenterPt = new TPointF(Coords.Left + fillToLeft * Coords.Width, Coords.Top + fillToTop * Coords.Height);
				TUIPathGradientBrush pGradBrush = TUIPathGradientBrush.InitConnect(true, FRect, CenterPt);
				pGradBrush.CenterColor = FillColor;
				pGradBrush.SurroundColor = FillBackColor;
				// Without a shade stop list and with Focus 0, a plain two-colour ramp from the
				// back colour to the centre colour is used instead of the shade blend.
				if (ShadeColors != null && ShadeColors.Length > 0 || Focus != 0)
					pGradBrush.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, Opacity, Opac2, Alphas, Focus, Invert, RGBInv, FillColor, FillBackColor, CenterShade));
				else pGradBrush.InterpolationColors = InterpolateColors(FillBackColor, FillColor, 0, 1);
				return pGradBrush;
			}
			else if (ShadeType == TFillType.ShadeShape)
			{
				double fillToLeft = ShProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				double fillToTop = ShProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
				TPointF CenterPt = new TPointF(Coords.Left + fillToLeft * Coords.Width, Coords.Top + fillToTop * Coords.Height);
				TUIPathGradientBrush pGradBrush = TUIPathGradientBrush.InitConnect(true, FRect, CenterPt);
				pGradBrush.CenterColor = FillColor;
				pGradBrush.SurroundColor = FillBackColor;

				// In black-and-white printing the shade stop list is skipped and the ramp runs
				// between the two colours, which are both white by then.
				if (!Workbook.PrintBlackAndWhite)
				{
					if ((ShadeColors != null && ShadeColors.Length > 0) || Focus != 0)
						pGradBrush.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, Opacity, Opac2, Alphas, Focus, Invert, RGBInv, FillColor, FillBackColor, CenterShade));
					else pGradBrush.InterpolationColors = InterpolateColors(FillBackColor, FillColor, 0, 1);
				}
				else pGradBrush.InterpolationColors = InterpolateColors(FillBackColor, FillColor, 0, 1);
				return pGradBrush;
			}

			// NormalizeAngle is true, so CorrectRotation returns -Angle-90 unchanged; a fill angle
			// of 0 gives -90.
			double ShadeAngle = CorrectRotation(ShProp, NormalizeAngle, -Angle - 90);
			// The scale flag passed to the brush is true only for ShadeScale.
			TUILinearGradientBrush LGrad = TUILinearGradientBrush.Create(FRect, FillColor, FillBackColor, ShadeAngle, ShadeType == TFillType.ShadeScale);
			if (ShadeColors != null && ShadeColors.Length > 0 || Focus != 0)
				LGrad.InterpolationColors = SmoothBlend(GetShadeBlend(Workbook, ShProp, ShadeColors, Opacity, Opac2, Alphas, Focus, Invert, RGBInv, FillColor, FillBackColor, CenterShade));
			else LGrad.InterpolationColors = InterpolateColors(FillColor, FillBackColor, 0, 1);

			return LGrad;
		}

		/// <summary>
		/// When the gradient must not turn with the shape, subtracts the shape's rotation, negated
		/// when exactly one flip is set. Example: angle 90, rotation 30, FlipH only gives 90 -
		/// (-30) = 120. A null ShProp returns Angle unchanged.
		/// </summary>
		private static double CorrectRotation(TShapeProperties ShProp, bool RotateWithShape, double Angle)
		{
			if (ShProp != null && !RotateWithShape)
			{
				double Shr = ShProp.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (ShProp.FlipH ^ ShProp.FlipV) Shr = -Shr;
				return Angle - Shr;
			}
			return Angle;
		}

		/// <summary>
		/// Swaps colour and opacity as pairs so the two ends stay consistent.
		/// </summary>
		private static void SwapColors(ref double Opacity1, ref TUIColor Color1, ref double Opacity2, ref TUIColor Color2)
		{
			var t2 = Color1;
			Color1 = Color2;
			Color2 = t2;
			var d2 = Opacity2;
			Opacity2 = Opacity1;
			Opacity1 = d2;
		}

		/// <summary>
		/// SetParent supplies the picture stream together with image attributes and a native size.
		/// The stream is disposed when this method returns; the image and attributes go to the
		/// caller, who must dispose them. The size is multiplied by the zoom, and if either side is
		/// then zero both fall back to the image's own size in points. Pattern fills recolour the
		/// image with the back and fore colours; any other fill type only gets transparency when
		/// the fill opacity is below 1.
		/// </summary>
		internal static TUIImage GetFullPath(ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, out TUIImageAttributes ImageAttributes, out double ImgWidth, out double ImgHeight, double Zoom100)
		{
			using (Stream Source = ShProp.SetParent(Workbook, FillType, false, out ImageAttributes, out ImgWidth, out ImgHeight))
			{
				if (Source == null) return null;

				TUIImage Image = TUIImage.FromStream(Source);

				ImgHeight = ImgHeight * Zoom100;
				ImgWidth = ImgWidth * Zoom100;

				if (ImgWidth == 0 || ImgHeight == 0)
				{
					ImgWidth = Image.WidthInPoints;
					ImgHeight = Image.HeightInPoints;
				}

				double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				if (FillType == TFillType.Pattern)
				{
					bool dummy;
					TUIColor Back = GetTransparentColor(Workbook, ShProp, ShProp.ShapeOptions.AreCompatible(TShapeOption.fillBackColor, 0xFFFFFFFF), Opacity, true, out dummy, 0);
					TUIColor Fore = GetTransparentColor(Workbook, ShProp, ShProp.ShapeOptions.AreCompatible(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out dummy, 0);

					TUIImageAttributes.ColorImage(ref ImageAttributes, Back, Fore);
				}
				else if (Opacity < 1)
					TUIImageAttributes.MakeTransparent(ref ImageAttributes, Opacity);
				return Image;
			}
		}

		/// <summary>
		/// Makes a texture brush from the fill picture. The texture bitmap is disposed once the
		/// brush is created, and the source image and attributes are disposed in finally, so they
		/// are released both when an exception is thrown and on the early null return.
		/// </summary>
		internal static TUIBrush RoundUp(IFlxGraphics Canvas, ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, TUIRectangle Coords, double Zoom100)
		{
			TUIImage Image = null;
			TUIImageAttributes Attr = null;
			try
			{
				double MaxWidth;
				double AutoSize;
				Image = GetFullPath(Workbook, ShProp, FillType, out Attr, out MaxWidth, out AutoSize, Zoom100);
				if (Image == null) return null;


				using (TUIImage TextureBitmap = Image.GetTextureBitmap(Attr))
				{
					double[] Aux = ReadAux(FillType, ref Coords, Zoom100, TextureBitmap);
					return TUITextureBrush.Create(TextureBitmap, Aux, Canvas.GetMatrix());
				}
			}
			finally
			{
				if (Image != null) Image.Dispose();
				if (Attr != null) Attr.Dispose();
			}
		}

		/// <summary>
		/// Returns six numbers: Aux[0] and Aux[3] are the scales and Aux[4], Aux[5] the rectangle's
		/// top-left; Aux[1] and Aux[2] stay 0. A picture is stretched to the rectangle, so a
		/// 200-wide rectangle over a 50-pixel image gives 4. Other fill types use the zoom. A
		/// picture with a zero size on either side gets scale 1.
		/// </summary>
		public static double[] ReadAux(TFillType FillType, ref TUIRectangle Coords, double Zoom100, TUIImage Image)
		{
			double[] Aux = new double[6];
			Aux[4] = Coords.Left;
			Aux[5] = Coords.Top;

			if (FillType == TFillType.Picture && Image.Width > 0 && Image.Height > 0 &&
				Coords.Height > 0 && Coords.Width > 0)
			{
				Aux[0] = Coords.Width / Image.Width;
				Aux[3] = Coords.Height / Image.Height;
			}
			else if (FillType != TFillType.Picture)
			{
				Aux[0] = Zoom100;
				Aux[3] = Zoom100;
			}
			else
			{
				Aux[0] = 1;
				Aux[3] = 1;
			}

			return Aux;
		}

		/// <summary>
		/// Builds a solid brush; fill colour is white in black-and-white printing. Outside PtrType
		/// mode, a NoColor result gives null. In any mode other than TestThread the fill colour is
		/// replaced by the shadow colour. Finally the colour mode can adjust the colour or cancel
		/// the brush.
		/// </summary>
		internal static TUIBrush GenTypedArg(ExcelFile Workbook, TShapeProperties ShProp, AnnotationList ShadowInfo, MyThing ColorMode)
		{
			double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

			bool dummy = false;
			TUIColor FillColor = Workbook.PrintBlackAndWhite ? Colors.White : GetTransparentColor(Workbook, ShProp, ShProp.ShapeOptions.AreCompatible(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out dummy, 0);
			if (ShadowInfo.VanityUriSsl != RefSym.PtrType && dummy) return null;

			if (ShadowInfo.VanityUriSsl != RefSym.TestThread)
			{
				FillColor = GetShadowColor(Workbook, ShProp, ShadowInfo, out dummy);
				if (dummy) return null;
			}

			if (!ApplyColorMode(ref FillColor, ColorMode)) return null;
			return TUISolidBrush.Create(FillColor);
		}

		/// <summary>
		/// An outer shadow effect takes precedence, and an alpha of 0 counts as no colour.
		/// Otherwise FaultBlock 0 or 1 selects the primary shadow colour option and higher values
		/// the secondary one. The default 0x808080 decodes through GetColor's plain RGB branch as
		/// 0x80 in every channel.
		/// </summary>
		private static TUIColor GetShadowColor(ExcelFile Workbook, TShapeProperties ShProp, AnnotationList ShadowInfo, out bool NoColor)
		{
			if (ShProp.ShapeEffects != null && ShProp.ShapeEffects.HasOuterShadowEffect())
			{
				TUIColor EffectColor = ShProp.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(Workbook);
				NoColor = EffectColor.A == 0;
				return EffectColor;
			}
			TShapeOption ShadowColor = (ShadowInfo.FaultBlock <= 1 ?
				   TShapeOption.shadowColor : TShapeOption.shadowSecondaryColor);
			return GetTransparentColor(Workbook, ShProp, (uint)ShProp.ShapeOptions.AsLong(ShadowColor, 0x808080), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out NoColor, 0);
		}

		/// <summary>
		/// Returns false only for HasRet, which callers turn into no brush. Writer lightens more
		/// than TypeResolver (0.6 against 0.8), and AmpersandSym darkens more than WindowsCE. Any
		/// other mode, LastPrimitive included, leaves the colour unchanged.
		/// </summary>
		private static bool ApplyColorMode(ref TUIColor Color, MyThing ColorMode)
		{
			switch (ColorMode)
			{
				case MyThing.HasRet:
					return false;

				case MyThing.Writer:
					Color = Lighten(Color, .6);
					break;

				case MyThing.TypeResolver:
					Color = Lighten(Color, .8);
					break;

				case MyThing.AmpersandSym:
					Color = Darken(Color, .6);
					break;

				case MyThing.WindowsCE:
					Color = Darken(Color, .8);
					break;
			}
			return true;
		}

		/// <summary>
		/// Uses DefaultNoFill false and the LastPrimitive mode, which ApplyColorMode leaves
		/// unchanged.
		/// </summary>
		internal TUIBrush TestMapField()
		{
			return ToLanguage(false);
		}

		internal TUIBrush ToLanguage(bool DefaultNoFill)
		{
			return TestEmptyArray(DefaultNoFill, MyThing.LastPrimitive);
		}

		internal TUIBrush TestEmptyArray(bool DefaultNoFill, MyThing ColorMode)
		{
			return TestSerialize2(QueryProtocol, ThisCall, StreamsStream, OpenNoRecall, SZARRAY, BeforeRequest, DefaultNoFill, ColorMode);
		}

		/// <summary>
		/// A ShapeFill style, when present, wins over the legacy options: without a fill it gives
		/// null, outside TestThread mode it gives the solid brush, and otherwise ListSections
		/// builds it. On the options route, TestThread mode (and HttpMethod mode when DefaultNoFill
		/// is false) first requires the fill-visible flag, which defaults to !DefaultNoFill. Only
		/// TestThread mode looks at the fill type; unlisted fill types and every other mode fall
		/// through to the solid brush.
		/// </summary>
		protected static TUIBrush TestSerialize2(IFlxGraphics Canvas, ExcelFile Workbook, TUIRectangle Coords, TShapeProperties ShProp, AnnotationList ShadowInfo, double Zoom100, bool DefaultNoFill, MyThing ColorMode)
		{
			if (ShProp.ShapeOptions == null) return null;
			if (ShProp.ShapeFill != null)
			{
				if (!ShProp.ShapeFill.HasFill) return null;
				if (ShadowInfo.VanityUriSsl != RefSym.TestThread) return GenTypedArg(Workbook, ShProp, ShadowInfo, ColorMode);
				TFillStyle FStyle = ShProp.ShapeFill.GetFill(Workbook);
				return ListSections(Coords, Canvas, Workbook, FStyle, Zoom100, ColorMode, ShProp);
			}
			if (ShadowInfo.VanityUriSsl == RefSym.TestThread || (ShadowInfo.VanityUriSsl == RefSym.HttpMethod && !DefaultNoFill))
			{
				if (!ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !DefaultNoFill, 4)) return null;
			}

			if (ShadowInfo.VanityUriSsl == RefSym.TestThread)
			{
				int FillType = ShProp.ShapeOptions.AsInt32(TShapeOption.fillType, 0);

				switch ((TFillType)FillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return RoundUp(Canvas, Workbook, ShProp, (TFillType)FillType, Coords, Zoom100);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return IsString(Workbook, ShProp, Coords, (TFillType)FillType);
				}

			}
			return GenTypedArg(Workbook, ShProp, ShadowInfo, ColorMode);
		}

		/// <summary>
		/// Same as ListSections with the LastPrimitive mode, which leaves colours unchanged.
		/// </summary>
		public static TUIBrush BarDock(TUIRectangle Coords, IFlxGraphics Canvas, ExcelFile Workbook, TFillStyle FillStyle, double Zoom100, TShapeProperties ShProp)
		{
			return ListSections(Coords, Canvas, Workbook, FillStyle, Zoom100, MyThing.LastPrimitive, ShProp);
		}

		/// <summary>
		/// Builds a brush for one fill style. Solid fills pass through the colour mode. Gradients
		/// need at least one stop and a non-zero size, and are plain white in black-and-white
		/// printing. Pictures become textures, tiled or stretched. Patterns become hatch brushes,
		/// black on white in black-and-white printing. NoFill, Group, a null style and any other
		/// type give null.
		/// </summary>
		public static TUIBrush ListSections(TUIRectangle Coords, IFlxGraphics Canvas, ExcelFile Workbook, TFillStyle FillStyle, double Zoom100, MyThing ColorMode, TShapeProperties ShProp)
		{
			if (FillStyle == null) return null;
			switch (FillStyle.FillStyleType)
			{
				case TFillStyleType.NoFill:
					return null;

				case TFillStyleType.Solid:
				{
					TUIColor FillColor = Workbook.PrintBlackAndWhite ? Colors.White : ((TSolidFill)FillStyle).Color.ToColor(Workbook);
					if (!ApplyColorMode(ref FillColor, ColorMode)) return null;
					return TUISolidBrush.Create(FillColor);
				}

				case TFillStyleType.Gradient:
				{
					if (Workbook.PrintBlackAndWhite) return TUISolidBrush.Create(Colors.White);
					if (Coords.Width == 0 || Coords.Height == 0) return null;
					var fill = (TGradientFill)FillStyle;
					TUIRectangle Rect = Coords;
					var lg = fill.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] stops = fill.GradientStops;
					if (stops == null || stops.Length < 1) return null;

					if (lg != null)
					{
						TUIColor FillColor = stops[0].Color.ToColor(Workbook);
						TUIColor Fore = stops[stops.Length - 1].Color.ToColor(Workbook);
						// Wraps the angle into 0..360 after removing the shape rotation when the
						// gradient does not rotate with the shape.
						double Angle = FlxUtils.MathMod(CorrectRotation(ShProp, fill.RotateWithShape, lg.Angle), 360);

						TUILinearGradientBrush LGrad = TUILinearGradientBrush.Create(Rect, FillColor, Fore, Angle, lg.Scaled);
						if (TUIColorBlend.HasInterpolationColors(stops))
							LGrad.InterpolationColors = SmoothBlend(GetGradientBlend(stops, Workbook, false, FillColor, Fore));
						else LGrad.InterpolationColors = InterpolateColors(FillColor, Fore, 0, 1);
						return LGrad;
					}
					bool InitConnect = true;

					TDrawingPathGradient pg = fill.GradientDef as TDrawingPathGradient;
					// InitConnect is false only for circular path gradients; every other path
					// type, and a missing path definition, keep true.
					if (pg != null) InitConnect = pg.Path != TPathShadeType.Circle;
					// Without a fill-to rectangle the centre is the top-left corner of Coords;
					// with one, its left and top are fractions of the width and height.
					TPointF center = new TPointF(Coords.Left, Coords.Top);
					if (pg != null)
					{
						if (pg.FillToRect != null)
						{
							double fillToLeft = pg.FillToRect.Value.Left;
							double fillToTop = pg.FillToRect.Value.Top;
							center = new TPointF((Coords.Left + fillToLeft * Coords.Width), (Coords.Top + fillToTop * Coords.Height));
						}
					}

					TUIPathGradientBrush pGradBrush = TUIPathGradientBrush.InitConnect(InitConnect, Rect, center);
					TUIColor FillColor = stops[0].Color.ToColor(Workbook);
					TUIColor Back = stops[stops.Length - 1].Color.ToColor(Workbook);
					// Path blends are built reversed, with the last stop's colour as the minimum,
					// so the centre gets the first stop's colour.
					pGradBrush.InterpolationColors = SmoothBlend(GetGradientBlend(stops, Workbook, true, Back, FillColor));

					return pGradBrush;
				}

				case TFillStyleType.Blip:
				{
					var fill = (TBlipFill)FillStyle;
					using (TUIImage Blip = LoadImage(fill.Blip.PictureData))
					{
						if (Blip == null) return null;

						using (TUIImageAttributes Attr = GetBlipAttributes(fill.Blip.GridFSSettings))
						using (TUIImage TextureBitmap = Blip.GetTextureBitmap(Attr))
						{
							// Grayscale conversion gives a new image that finally disposes;
							// TextureBitmap itself is disposed by its using block.
							TUIImage TB2 = Workbook.PrintBlackAndWhite ? TextureBitmap.ConvertToGrayscale() : TextureBitmap;
							
							try
							{
								// Tiled blips are scaled by the zoom; all others are stretched
								// over the rectangle.
								double[] Aux = ReadAux(fill.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture, ref Coords, Zoom100, TB2);
								return TUITextureBrush.Create(TB2, Aux, Canvas.GetMatrix());
							}
							finally
							{
								if (TB2 != null && TB2 != TextureBitmap)
								{
									TB2.Dispose();
								}
							}
						}
					}
				}

				case TFillStyleType.Pattern:
				{
					var fill = (TPatternFill)FillStyle;
					TUIColor Fore = Workbook.PrintBlackAndWhite ? Colors.Black : fill.FgColor.ToColor(Workbook);
					TUIColor Back = Workbook.PrintBlackAndWhite ? Colors.White : fill.BgColor.ToColor(Workbook);
					return TUIHatchBrush.Create(GetHatchStyle(fill.Pattern), Fore, Back);
				}

				case TFillStyleType.Group:
					return null;

			}
			return null;

		}

		/// <summary>
		/// Multiplies all AlphaModFix alphas together, so 0.5 and 0.5 give 0.25. Transparency is
		/// applied only for a result in 0..1 excluding 1. Other transform types are ignored, and
		/// null transforms give null attributes.
		/// </summary>
		private static TUIImageAttributes GetBlipAttributes(TBlipTransformList Transforms)
		{
			TUIImageAttributes Attr = null;
			if (Transforms == null) return Attr;

			double Opacity = 1;

			for (int i = 0; i < Transforms.Length; i++)
			{
				switch (Transforms[i].TransformType)
				{
					case TBlipTransformType.ColorChange:
					case TBlipTransformType.Unknown:
						break;

					case TBlipTransformType.AlphaModFix:
						Opacity *= ((TAlphaModFixBlipTransform)Transforms[i]).Alpha;
						break;
				}

			}
			if (Opacity >= 0 && Opacity < 1)
				TUIImageAttributes.MakeTransparent(ref Attr, Opacity);

			return Attr;
		}

		/// <summary>
		/// Null data gives null. The memory stream is disposed as soon as FromStream returns.
		/// </summary>
		private static TUIImage LoadImage(byte[] Data)
		{
			if (Data == null) return null;
			using (MemoryStream Str = new MemoryStream(Data))
			{
				return TUIImage.FromStream(Str);
			}
		}

		/// <summary>
		/// Several patterns share a hatch style: dnDiag and dkDnDiag, upDiag and dkUpDiag, and
		/// lgGrid and cross. Any pattern not listed falls back to Percent90.
		/// </summary>
		private static TUIHatchStyle GetHatchStyle(TDrawingPattern Pattern)
		{
			switch (Pattern)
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
		/// With Reverse, positions become 1 - p and the order is flipped, so ascending stops stay
		/// ascending: 0, 0.3, 1 becomes 0, 0.7, 1 in reverse colour order. The end colours are then
		/// forced in with EnsureMinimumAndMaximum.
		/// </summary>
		private static TUIColorBlend GetGradientBlend(TDrawingGradientStop[] Stops, ExcelFile Workbook, bool Reverse, TUIColor MinColor, TUIColor MaxColor)
		{

			var Blend = new TUIColorBlend(Stops.Length);

			for (int i = 0; i < Stops.Length; i++)
			{
				var col = Reverse ? 1.0 - Stops[i].Position : Stops[i].Position;
				var index = Reverse ? Stops.Length - i - 1 : i;
				Blend[index] = new TUIGradientStop(col, Stops[i].Color.ToColor(Workbook));
			}

			Blend.EnsureMinimumAndMaximum(MinColor, MaxColor);
			return Blend;
		}

		/// <summary>
		/// Replaces each adjacent pair of stops with an InterpolateColors run and joins the runs in
		/// order. Two stops from 0 to 1 become 256 stops. Blends with fewer than two stops, or that
		/// CanSmooth rejects, are returned unchanged.
		/// </summary>
		private static TUIColorBlend SmoothBlend(TUIColorBlend Source)
		{
			if (Source.Count < 2 || !CanSmooth(Source)) return Source;

			int Len = 0;
			var BlendList = new TUIColorBlend[Source.Count - 1];
			for (int i = 0; i < BlendList.Length; i++)
			{
				BlendList[i] = InterpolateColors(Source[i].Color, Source[i + 1].Color, Source[i].Position, Source[i + 1].Position);
				Len += BlendList[i].Count;
			}

			var Blend = new TUIColorBlend(Len);
			int j = 0;
			for (int i = 0; i < BlendList.Length; i++)
			{
				for (int k = 0; k < BlendList[i].Count; k++)
				{
					Blend[j] = BlendList[i][k];
					j++;
				}
			}
			return Blend;
		}

		/// <summary>
		/// Accepts exactly two stops, or three whose first and last colours match, such as a
		/// two-stop MirrorBlend result; four or more are never smoothed.
		/// </summary>
		private static bool CanSmooth(TUIColorBlend Blend)
		{
			if (Blend.Count == 2) return true;
			if (Blend.Count > 3) return false;
			return Blend[0].Color == Blend[2].Color;
		}

		/// <summary>
		/// Produces trunc(256 * (EndPos - StartPos)) stops, so 0 to 0.5 gives 128, and a span under
		/// 1/256 gives an empty blend. Each channel c is mapped to t = 1 - sqrt(1 - c/255),
		/// interpolated linearly, and mapped back with 2t - t², which undoes the first map. The
		/// ends therefore keep their colours while the middle leans towards the lighter end: black
		/// to white gives 191 halfway, not 127.
		/// </summary>
		private static TUIColorBlend InterpolateColors(TUIColor StartColor, TUIColor EndColor, double StartPos, double EndPos)
		{
			var NewBlend = new TUIColorBlend((int)(256 * (EndPos - StartPos)));

			//Corrects alpha
			double Near = 1d - Math.Sqrt(1d - StartColor.A / 255d);
			double Rear = 1d - Math.Sqrt(1d - StartColor.R / 255d);
			double Gear = 1d - Math.Sqrt(1d - StartColor.G / 255d);
			double Bear = 1d - Math.Sqrt(1d - StartColor.B / 255d);

			double Nend = 1d - Math.Sqrt(1d - EndColor.A / 255d);
			double Rend = 1d - Math.Sqrt(1d - EndColor.R / 255d);
			double Gend = 1d - Math.Sqrt(1d - EndColor.G / 255d);
			double Bend = 1d - Math.Sqrt(1d - EndColor.B / 255d);

			for (int i = 0; i < NewBlend.Count; i++)
			{
				// d runs from 0 to 1 over the stops. With a single stop d is 0.
				double d = NewBlend.Count > 1 ? i / (NewBlend.Count - 1d) : 0;
				double na = Near + d * (Nend - Near);
				double ra = Rear + d * (Rend - Rear);
				double ga = Gear + d * (Gend - Gear);
				double ba = Bear + d * (Bend - Bear);

				NewBlend[i] = new TUIGradientStop(StartPos + d * (EndPos - StartPos), TUIColor.FromArgb(checked((int)((-na * na + 2 * na) * 255)), (int)((-ra * ra + 2 * ra) * 255), (int)((-ga * ga + 2 * ga) * 255), (int)((-ba * ba + 2 * ba) * 255)));
			}

			return NewBlend;
		}

		/// <summary>
		/// Draws the line by default when the line flag is unset.
		/// </summary>
		internal TUIPen MatchTags()
		{
			return ReadAndResolve(true);
		}

		internal TUIPen ReadAndResolve(bool DefaultLine)
		{
			return CanReadMore(ThisCall, OpenNoRecall, SZARRAY, DefaultLine, BeforeRequest);
		}

		/// <summary>
		/// A plain pen with no zoom, dash or arrows applied.
		/// </summary>
		internal TUIPen WriteFlyweight(TUIColor Color, double Width)
		{
			return TUIPen.Create(Color, Width);
		}

		/// <summary>
		/// The default line colour 0xFF000000 has flag bit 0x01 set, so it decodes as black RGB.
		/// Outside PtrType mode the line must be enabled and have a colour. Width is LineWidth /
		/// 12700 * Zoom100, so the default 9525 gives 0.75 at zoom 1 and 1.5 at zoom 2. Outside
		/// TestThread mode the shadow colour replaces the line colour. Lines are black in
		/// black-and-white printing.
		/// </summary>
		internal static TUIPen CanReadMore(ExcelFile Workbook, TShapeProperties ShProp, AnnotationList ShadowInfo, bool DefaultLine, double Zoom100)
		{
			uint LineColor = ShProp.ShapeOptions.AreCompatible(TShapeOption.lineColor, 0xFF000000);
			if (ShadowInfo.VanityUriSsl != RefSym.PtrType
				&& !ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, DefaultLine, 3)) return null;
			double LineWidth = ShProp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			bool dummy;
			TUIColor ForeGround = GetTransparentColor(Workbook, ShProp, LineColor, 1, false, out dummy, 0);
			if (ShadowInfo.VanityUriSsl != RefSym.PtrType && dummy) return null;

			if (ShadowInfo.VanityUriSsl != RefSym.TestThread)
			{
				ForeGround = GetShadowColor(Workbook, ShProp, ShadowInfo, out dummy);
				if (dummy) return null;
			}


			TUIPen Pen = TUIPen.Create(Workbook.PrintBlackAndWhite ? Colors.Black : ForeGround, LineWidth / 12700 * Zoom100);
			if (Pen == null) return null;
			try
			{
				HasBytes DashStyle = ShProp.ShapeOptions[TShapeOption.lineDashing];
				if (DashStyle != null)
				{
					if (DashStyle.StateUrl) Pen.DashStyle = ScanTypes((TLineDashing)DashStyle.MaxRedirects);
				}
				// Option-based arrows, a flat cap and a round join are set first; a ShapeLine,
				// when present, overrides all of them.
				Pen.Zoom100 = Zoom100;
				Pen.HeadArrow = GetHeadArrow(ShProp);
				Pen.TailArrow = GetTailArrow(ShProp);
				Pen.LineCap = TLineCap.Flat;
				Pen.LineJoin = TLineJoin.Round;

				if (ShProp.ShapeLine != null)
				{
					TLineCap capStyle = ShProp.ShapeLine.GetCap(Workbook);
					Pen.LineCap = capStyle;


					TLineJoin joinStyle = ShProp.ShapeLine.GetJoin(Workbook);
					Pen.LineJoin = joinStyle;

					// A missing LineStyle, or a null MiterLim, both end as a miter limit of -1.
					double? miterLim = ShProp.ShapeLine.LineStyle == null ? -1 : ShProp.ShapeLine.LineStyle.MiterLim;
					if (miterLim != null) Pen.MiterLimit = miterLim.Value;
					else Pen.MiterLimit = -1;

					var head = ShProp.ShapeLine.GetHeadArrow(Workbook);
					// With a ShapeLine present, an arrow it doesn't define becomes None even if
					// the legacy options set one.
					if (head != null) Pen.HeadArrow = head.Value;
					else Pen.HeadArrow = TLineArrow.None;

					var tail = ShProp.ShapeLine.GetTailArrow(Workbook);
					if (tail != null) Pen.TailArrow = tail.Value;
					else Pen.TailArrow = TLineArrow.None;
				}
			}
			catch
			{
				Pen.Dispose();
				throw;
			}
			return Pen;
		}

		/// <summary>
		/// Arrowhead 0 means no arrow. Length and width default to 1, which maps to Medium.
		/// </summary>
		private static TLineArrow GetHeadArrow(TShapeProperties ShProp)
		{
			var Head = (TArrowStyle)ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if ((int)Head != 0)
			{
				long Len = ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				long Width = ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
				return new TLineArrow(Head, GetArrowLen(Len), GetArrowWidth(Width));
			}
			return TLineArrow.None;
		}

		private static TLineArrow GetTailArrow(TShapeProperties ShProp)
		{
			var Head = (TArrowStyle)ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if ((int)Head != 0)
			{
				long Len = ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				long Width = ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
				return new TLineArrow(Head, GetArrowLen(Len), GetArrowWidth(Width));
			}
			return TLineArrow.None;
		}

		/// <summary>
		/// 0, 1 and 2 map to small, medium and large; any other value is treated as Medium, as in
		/// GetArrowWidth.
		/// </summary>
		private static TArrowLen GetArrowLen(long Value)
		{
			switch (Value)
			{
				case 0: return TArrowLen.Small;
				case 1: return TArrowLen.Medium;
				case 2: return TArrowLen.Large;
			}
			return TArrowLen.Medium;
		}

		private static TArrowWidth GetArrowWidth(long Value)
		{
			switch (Value)
			{
				case 0: return TArrowWidth.Small;
				case 1: return TArrowWidth.Medium;
				case 2: return TArrowWidth.Large;
			}
			return TArrowWidth.Medium;
		}

		/// <summary>
		/// Translates a TLineDashing to TDashStyle
		/// </summary>
		public static TUIDashStyle ScanTypes(TLineDashing Dashing)
		{
			// DashSys and DotGEL both give SmallDash, and DashDotGEL and DashDotSys both give
			// DashDot; any value not listed draws solid.
			switch (Dashing)
			{
				case TLineDashing.DashDotDotSys:
					return TUIDashStyle.LongDashDotDot;

				case TLineDashing.DashDotGEL:
				case TLineDashing.DashDotSys:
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
		/// Mirrors the rectangle inside Bounds, horizontally first and then vertically. Example:
		/// Bounds from 0 to 100, X 10 and width 20 gives 100 - 10 - 20 = 70, so the rectangle keeps
		/// its size.
		/// </summary>
		internal static void AsFound(ref TUIRectangle Rect, TUIRectangle Bounds, TShapeProperties ShProp)
		{
			if (ShProp.FlipH) FlipRectH(ref Rect, ref Bounds);
			if (ShProp.FlipV) FlipRectV(ref Rect, ref Bounds);
		}

		private static void FlipRectH(ref TUIRectangle Rect, ref TUIRectangle Bounds)
		{
			Rect.X = Bounds.Right - (Rect.X - Bounds.Left) - (Rect.Width);
		}

		private static void FlipRectV(ref TUIRectangle Rect, ref TUIRectangle Bounds)
		{
			Rect.Y = Bounds.Bottom - (Rect.Y - Bounds.Top) - (Rect.Height);
		}



		/// <summary>
		/// Mirrors points in place inside Bounds: with Top 0 and Bottom 50, Y 10 becomes 40. Points
		/// have no size, so unlike FlipRectH no width is subtracted.
		/// </summary>
		internal static void Unload(ref TPointF[] Points, TUIRectangle Bounds, TShapeProperties ShProp)
		{
			if (ShProp.FlipH) FlipPointsH(ref Points, Bounds);
			if (ShProp.FlipV) InternalLog(ref Points, Bounds);
		}

		protected static void InternalLog(ref TPointF[] Points, TUIRectangle Bounds)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i].Y = Bounds.Bottom - (Points[i].Y - Bounds.Top);
		}

		private static void FlipPointsH(ref TPointF[] Points, TUIRectangle Bounds)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i].X = Bounds.Right - (Points[i].X - Bounds.Left);
		}

		/// <summary>
		/// Reads the shape type straight from the shape properties given to the constructor.
		/// </summary>
		public TShapeType IsDocumentType
		{
			get
			{
				return OpenNoRecall.ShapeType;
			}
		}
	}
}
