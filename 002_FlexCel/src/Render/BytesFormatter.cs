/*
 * Builds the brushes, pens, fill images and colors that paint a shape, either from its stored
 * shape options or from a TFillStyle, and mirrors rectangles and points for flipped shapes. An
 * instance holds the canvas, workbook, shape properties, shadow info, rectangle and zoom. Its
 * GetBrush, GetPen and GetImage overloads pass these fields to static builders that callers can
 * also use directly. CreateBrush reads the fill type and routes to a texture, gradient or solid
 * brush. The solid, gradient, pattern and pen paths resolve packed color values through GetColor,
 * which decodes a flag byte and, for modified colors, recurses through GetModifiedColor while
 * counting depth. GetFillStyleBrush works only from the TFillStyle object and reads no shape
 * options.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BytesFormatter
	{
		/// <summary>
		/// Only used through Canvas.FlattenImage(), whose result is handed to every texture brush
		/// this class creates.
		/// </summary>
		public CommentBug Canvas;
		public ExcelFile Workbook;
		public TShapeProperties ShProp;
		/// <summary>
		/// InEquality switches the brush and pen between the normal fill or line color and the
		/// shadow color. GoogleBase picks shadowColor when it is 1 or less, and shadowHighlight
		/// otherwise.
		/// </summary>
		public RouteBuilder ShadowInfo;
		/// <summary>
		/// Passed as ShapeRect to CreateBrush by the GetBrush overloads, so it bounds gradients and
		/// positions textures.
		/// </summary>
		public TUIRectangle Coords;
		public TClippingStyle Clipping;
		/// <summary>
		/// Multiplies the stored fill image size and is the scale of non-picture texture matrices.
		/// </summary>
		public double Zoom100;

		public BytesFormatter(CommentBug aCanvas, ExcelFile aWorkbook, TShapeProperties aShProp, RouteBuilder aShadowInfo, TUIRectangle aCoords, double aZoom100, TClippingStyle aClipping)
		{
			this.Canvas = aCanvas;
			this.Workbook = aWorkbook;
			this.ShProp = aShProp;
			this.ShadowInfo = aShadowInfo;
			this.Coords = aCoords;
			this.Zoom100 = aZoom100;
			this.Clipping = aClipping;
		}

		/// <summary>
		/// Resolves the packed value, then replaces its alpha when Opacity is below 1, e.g. 0.5
		/// gives Math.Round(127.5) = 128. Opacity of 1 or more keeps the base alpha. Level carries
		/// the recursion depth into GetModifiedColor.
		/// </summary>
		private static TUIColor GetColor(ExcelFile Workbook, TShapeProperties ShProp, uint RGB, double Opacity, bool IsFill, out bool IsTransparent, int Level)
		{
			TUIColor a = GetBaseColor(Workbook, ShProp, RGB, IsFill, out IsTransparent, Level);
			if (Opacity < 1)
			{
				return TUIColor.FromArgb((int)Math.Round(Opacity * 255), (int)a.R, (int)a.G, (int)a.B);
			}

			return a;
		}

		private static TUIColor GetBaseColor(ExcelFile Workbook, TShapeProperties ShProp, uint RGB, bool IsFill, out bool IsTransparent, int Level)
		{
			IsTransparent = false;

			// The top byte holds flags, tested in the order 1, 8, 16, so the first set bit wins: a
			// flag byte of 0x09 is decoded as rgb. A value with none of these bits falls through
			// to the same rgb decoding at the end.
			int Flags = (int)((RGB & 0xFF000000) >> 24);
			if ((Flags & 1) != 0)
			{
				//rgb
				return TUIColor.FromArgb((int)RGB & 0xFF, ((int)RGB & 0xFF00) >> 8, ((int)RGB & 0xFF0000) >> 16);
			}

			if ((Flags & 8) != 0)
			{
				//palette index
				int PaletteIndex = ((int)RGB & 0xFFFF) - 7;
				if (PaletteIndex > 0 && PaletteIndex <= Workbook.ColorPaletteCount)
					return Workbook.GetColorPalette(PaletteIndex);
				// One past the palette end counts as transparent only for fills. The returned
				// black is a placeholder, so callers must check IsTransparent before using the
				// color.
				if (PaletteIndex == Workbook.ColorPaletteCount + 1 && IsFill)
				{
					IsTransparent = true;
					return TUIColor.FromArgb(255, 0, 0, 0);
				}
				// Any other out-of-range index falls back to white for fills and black for lines.
				return IsFill ? Colors.White : Colors.Black;
			}

			if ((Flags & 16) != 0)
			{
				// The whole value, flag byte included, becomes ColorDef, so the modifier bits are
				// read from the same 32 bits.
				return GetModifiedColor(Workbook, ShProp, RGB, Level);
			}

			return TUIColor.FromArgb((int)RGB & 0xFF, ((int)RGB & 0xFF00) >> 8, ((int)RGB & 0xFF0000) >> 16);
		}

		/// <summary>
		/// Indices 0 to 19 map to fixed colors; 20 and any other index give TUIColor.Empty.
		/// </summary>
		private static TUIColor GetSystemColor(long Index)
		{
			switch (Index)
			{
				case 0:
					return HtmlElement.DefaultVisible;
				case 1:
					return HtmlElement.CachedChunks;
				case 2:
					return HtmlElement.ConstantValue;
				case 3:
					return HtmlElement.MinimumValue;
				case 4:
					return HtmlElement.DeclaringType;
				case 5:
					return HtmlElement.Stepper;
				case 6:
					return HtmlElement.ContextColumn;
				case 7:
					return HtmlElement.DuplicateLayer;
				case 8:
					return HtmlElement.ContinueKind;
				case 9:
					return HtmlElement.Schemas;
				case 10:
					return HtmlElement.WTimeout;
				case 11:
					return HtmlElement.AttributeType;
				case 12:
					return HtmlElement.Counter7;
				case 13:
					return HtmlElement.ShowHelp;
				case 14:
					return HtmlElement.Rotate180;
				case 15:
					return HtmlElement.Content;
				case 16:
					return HtmlElement.IsInReplace;
				case 17:
					return HtmlElement.VerifyMD5;
				case 18:
					return HtmlElement.Reporting;
				case 19:
					return HtmlElement.CurrentLocale;
				case 20:
					return TUIColor.Empty;
			}

			return TUIColor.Empty;
		}

		/// <summary>
		/// Keeps a channel inside 0-255, e.g. 200 + 100 gives 255 and 30 - 50 gives 0.
		/// </summary>
		private static int AddClamped(int Value, int Delta)
		{
			int Result = Value + Delta;
			if (Result < 0) Result = 0;
			if (Result > 255) Result = 255;
			return Result;
		}

		private static TUIColor AddToColor(TUIColor Color, int Delta)
		{
			return TUIColor.FromArgb((int)Color.A, AddClamped(Color.R, Delta), AddClamped(Color.G, Delta), AddClamped(Color.B, Delta));
		}

		private static TUIColor AddRgb(TUIColor Color, int DeltaR, int DeltaG, int DeltaB)
		{
			return TUIColor.FromArgb((int)Color.A, AddClamped(Color.R, DeltaR), AddClamped(Color.G, DeltaG), AddClamped(Color.B, DeltaB));
		}

		/// <summary>
		/// The cast truncates toward zero, so 100 * 0.6 gives 60, and overflow clamps, so 255 * 1.5
		/// gives 255.
		/// </summary>
		private static int MultiplyClamped(int Value, double Factor)
		{
			int Result = (int)(Value * Factor);
			if (Result < 0) return 0;
			if (Result > 255) return 255;
			return Result;
		}

		/// <summary>
		/// Scales each channel toward 0 while keeping alpha, e.g. 200 with factor 0.6 becomes 120.
		/// </summary>
		private static TUIColor Darken(TUIColor Color, double Factor)
		{
			return TUIColor.FromArgb((int)Color.A, MultiplyClamped(Color.R, Factor), MultiplyClamped(Color.G, Factor), MultiplyClamped(Color.B, Factor));
		}

		/// <summary>
		/// Scales the distance from 255, so a smaller factor gives a lighter color: R=55 with
		/// factor 0.6 gives 255 - (200 * 0.6) = 135.
		/// </summary>
		private static TUIColor Lighten(TUIColor Color, double Factor)
		{
			return TUIColor.FromArgb((int)Color.A, 255 - MultiplyClamped(255 - Color.R, Factor), 255 - MultiplyClamped(255 - Color.G, Factor), 255 - MultiplyClamped(255 - Color.B, Factor));
		}

		/// <summary>
		/// Returns Empty past depth 20. This ends the loop when a referenced option, such as the
		/// fill color, itself carries flag bit 16 and leads back here through GetColor.
		/// </summary>
		private static TUIColor GetModifiedColor(ExcelFile Workbook, TShapeProperties ShProp, long ColorDef, int Level)
		{
			if (Level > 20)
				return TUIColor.Empty;

			if (ColorDef <= 20)
				return GetSystemColor(ColorDef);

			TUIColor Result = TUIColor.Empty;
			// A low byte of 0-20 picks a system color as the base, which the cases below can still
			// replace.
			if ((ColorDef & 0xFF) <= 20)
			{
				Result = GetSystemColor(ColorDef & 0xFF);
			}

			// Bit 0x8000 forces gray, but a matching low-byte case below overrides it.
			if ((ColorDef & 0x8000) != 0) Result = Colors.Gray;

			// Bits 16-23 are the amount used by the modification switch further down.
			int Param = (int)((ColorDef & 0xFF0000) >> 16);

			bool IsTransparent;
			// Low bytes 0xF0-0xF7 take the base color from another shape option, resolved at Level
			// + 1. A low byte with no case, such as 0xF4, keeps the Result set above.
			switch (ColorDef & 0xFF)
			{
				case 0xF0:
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xF1:
					// The fill color is used when the line flag (default true) is off; otherwise
					// the line color is used, defaulting to 0x808080.
					if (!ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
						Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsTransparent, Level + 1);
					else
						Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080)), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xF2:
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xF3:
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xF5:
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xF6:
					// No opacity option is read for the line back color, so it is resolved fully
					// opaque.
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0)), 1, true, out IsTransparent, Level + 1);
					break;

				case 0xF7:
					Result = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0)), ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out IsTransparent, Level + 1);
					break;

				case 0xFF:
					// Red comes from bits 8-15, green from 16-23 and blue from 24-31. The green
					// byte is the same byte that Param reads, so any modification below uses it as
					// its amount too.
					Result = TUIColor.FromArgb((int)((ColorDef & 0xFF00) >> 8), (int)((ColorDef & 0xFF0000) >> 16), (int)((ColorDef & 0xFF000000) >> 24));
					break;
			}

			// Bits 8-11 choose the modification. For example, 0x100 with Param 128 darkens by
			// 128/255 ≈ 0.502, so a channel of 200 becomes 100.
			switch (ColorDef & 0xF00)
			{
				case 0x100:
					Result = Darken(Result, (double)Param / 255);
					break;

				case 0x200:
					Result = Lighten(Result, (double)Param / 255);
					break;

				case 0x300:
					Result = AddToColor(Result, Param);
					break;

				case 0x400:
					Result = AddToColor(Result, -Param);
					break;

				case 0x500:
					// Each channel becomes Param minus that channel, clamped, e.g. Param 255 and R
					// 55 give 200. The three-argument FromArgb drops the original alpha.
					Result = AddRgb(TUIColor.FromArgb(Param, Param, Param), -Result.R, -Result.G, -Result.B);
					break;

				case 0x600:
					// Thresholds each channel at Param, e.g. Param 128 turns (100, 200, 128) into
					// (0, 255, 255).
					int Red = Result.R < Param ? 0 : 255;
					int Green = Result.G < Param ? 0 : 255;
					int Blue = Result.B < Param ? 0 : 255;

					Result = TUIColor.FromArgb((int)Result.A, Red, Green, Blue);
					break;
			}

			// Flips the top bit of each channel, e.g. 0x10 becomes 0x90. It runs before the 0x2000
			// inversion, so both can apply, and neither keeps the original alpha.
			if ((ColorDef & 0x4000) != 0)
			{
				Result = TUIColor.FromArgb(Result.R ^ 0x80, Result.G ^ 0x80, Result.B ^ 0x80);
			}

			if ((ColorDef & 0x2000) != 0)
			{
				Result = TUIColor.FromArgb(255 - Result.R, 255 - Result.G, 255 - Result.B);
			}


			return Result;
		}

		/// <summary>
		/// True when InEquality is zero, or when the caller does not ask to restrict drawing.
		/// </summary>
		protected bool CanDraw(bool OnlyWithoutShadow)
		{
			return ShadowInfo.InEquality == 0 || !OnlyWithoutShadow;
		}

		/// <summary>
		/// Focus is in fraction (0-1)
		/// </summary>
		private static TUIColorBlend MirrorBlend(TUIColorBlend Blend, double Focus)
		{
			// Builds 2N-1 stops that mirror the blend around Focus. For stops A at 0 and B at 1
			// with Focus 0.5 the result is B at 0, A at 0.5 and B at 1. At i = N-1 both writes hit
			// the middle slot, and the second write (Focus + p*(1-Focus)) wins.
			int Count = Blend.Count;
			TUIColorBlend Result = new TUIColorBlend(Count * 2 - 1);

			for (int i = 0; i < Count; i++)
			{
				Result[i] = new TUIGradientStop((1 - Blend[Count - i - 1].Position) * Focus, Blend[Count - 1 - i].Color);
				Result[Count * 2 - 2 - i] = new TUIGradientStop(Focus + Blend[Count - i - 1].Position * (1 - Focus), Blend[Count - 1 - i].Color);
			}
			return Result;
		}

		private static TUIColorBlend GetShadeColors(ExcelFile Workbook, TShapeProperties ShProp, byte[] ShadeColors, double FillOpacity, double BackOpacity, byte[] Alphas, double Focus, bool Invert, TUIColor StartColor, TUIColor EndColor)
		{
			// Skips a 6-byte header and reads 8 bytes per stop, so 22 bytes give 2 stops. Each
			// stop has a color at offset 0 and a 16-bit value at offset 5, which becomes position
			// 1 - v/256.
			int StopCount = (ShadeColors.Length - 6) / 8;
			TUIColorBlend Result = new TUIColorBlend(StopCount);

			int Pos = 6;
			bool IsTransparent;
			for (int i = 0; i < StopCount; i++)
			{
				double Opacity;
				// Without one alpha per stop, opacity runs linearly from BackOpacity at the first
				// stop to FillOpacity at the last, e.g. 3 stops with 0.2 and 1 give 0.2, 0.6 and
				// 1.0.
				if (Alphas == null || Alphas.Length != StopCount)
				{
					Opacity = BackOpacity + (FillOpacity - BackOpacity) * (double)i / (StopCount - 1);
				}
				else
				{
					Opacity = (double)Alphas[i] / 255;
				}

				TUIColor StopColor = GetColor(Workbook, ShProp, BitConverter.ToUInt32(ShadeColors, Pos), Opacity, true, out IsTransparent, 0);

				double Position = 1 - (double)BitConverter.ToUInt16(ShadeColors, Pos + 5) / 256.0;
				// Stops are written from the end backward, so the reversed positions come out
				// ascending.
				Result[StopCount - 1 - i] = new TUIGradientStop(Position, StopColor);
				Pos += 8;
			}

			// Order matters: end colors are added first, then inversion, then mirroring, which
			// only runs when Focus is strictly between 0 and 1.
			Result.EnsureMinimumAndMaximum(StartColor, EndColor);
			if (Invert) Result.InvertColorBlend();

			if (Focus > 0 && Focus < 1)
				Result = MirrorBlend(Result, Focus);
			return Result;
		}

		/// <summary>
		/// Returns null for a fill rectangle with no positive width or height.
		/// </summary>
		internal static TUIBrush GetGradientBrush(ExcelFile Workbook, TShapeProperties ShProp, TUIRectangle ShapeRect, TFillType FillType)
		{
			TUIRectangle FillRect = ShapeRect;
			// When this flag is set (default false), the stored fill rectangle replaces the shape
			// rectangle. The center point below still uses ShapeRect.
			if (ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
				FillRect = TUIRectangle.FromLTRB(ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), ShProp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));

			if (FillRect.Width <= 0 || FillRect.Height <= 0) return null;

			bool IsTransparent;
			double FillOpacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor FillColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.VisitAlias(TShapeOption.fillColor, 0xFFFFFFFFU), FillOpacity, true, out IsTransparent, 0);

			double BackOpacity = ShProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
			TUIColor BackColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.VisitAlias(TShapeOption.fillBackColor, 0xFFFFFFFFU), BackOpacity, true, out IsTransparent, 0);

			// The loops bring the angle into (-360, 360), e.g. 450 becomes 90 and -400 becomes
			// -40.
			double Angle = ShProp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			while (Angle <= -360) Angle += 360;
			while (Angle >= 360) Angle -= 360;

			// The focus runs from -100 to 100 and maps to a 0-1 fraction. 50 gives 0.5 and 100
			// gives 0. -50 gives 0.5 with Invert set. 0 maps to 1, which becomes 0 with Invert
			// toggled on. -100 sets Invert, maps to 1 and toggles it back off.
			double Focus = ShProp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);

			bool Invert = false;
			if (Focus < -100)
				Focus = -100;
			if (Focus > 100)
				Focus = 100;
			if (Focus < 0)
			{
				Focus += 100;
				Invert = true;
			}
			Focus = 1.0 - Focus / 100;
			if (Focus == 1)
			{
				Focus = 0;
				Invert = !Invert;
			}

			// A negative angle is shifted by 180, e.g. -40 becomes 140. When the blend will be
			// mirrored, the inversion is toggled to match.
			if (Angle < 0)
			{
				Angle += 180;
				if (Focus > 0 && Focus < 1) Invert = !Invert;
			}

			// The swap must come before the brushes and GetShadeColors read the colors and
			// opacities. GetShadeColors also gets Invert, so shade stops are inverted as well.
			if (Invert)
				SwapColors(ref FillOpacity, ref FillColor, ref BackOpacity, ref BackColor);

			byte[] ShadeColors = ShProp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] Alphas = ShProp.ShapeOptions.GetGradientStopAlpha();

			bool RotateWithShape = true;
			switch (FillType)
			{
				case TFillType.ShadeCenter:
					TUIPathGradientBrush CenterBrush = TUIPathGradientBrush.PutTimeout(FillRect);
					CenterBrush.CenterColor = FillColor;
					CenterBrush.SurroundColor = BackColor;
					double ToLeft = ShProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
					double ToTop = ShProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

					// fillToLeft and fillToTop are fractions of ShapeRect, e.g. 0.5 and 0.5 on a
					// 100x40 rectangle at (10, 20) give (60, 40).
					CenterBrush.CenterPoint = new TPointF(ShapeRect.Left + (float)ToLeft * ShapeRect.Width, ShapeRect.Top + (float)ToTop * ShapeRect.Height);

					if (ShadeColors != null && ShadeColors.Length > 0)
					{
						CenterBrush.InterpolationColors = GetShadeColors(Workbook, ShProp, ShadeColors, FillOpacity, BackOpacity, Alphas, Focus, Invert, BackColor, FillColor);
					}
					else
					{
						// Path brushes get 1 - Focus here, while the linear brush below gets Focus
						// itself.
						CenterBrush.SetSigmaBellShape(1 - Focus);
					}
					return CenterBrush;

				case TFillType.ShadeShape:
					TUIPathGradientBrush ShapeBrush = TUIPathGradientBrush.PutTimeout(FillRect);
					ShapeBrush.CenterColor = FillColor;
					ShapeBrush.SurroundColor = BackColor;

					if (ShadeColors != null && ShadeColors.Length > 0)
					{
						ShapeBrush.InterpolationColors = GetShadeColors(Workbook, ShProp, ShadeColors, FillOpacity, BackOpacity, Alphas, Focus, Invert, BackColor, FillColor);
					}
					else
					{
						ShapeBrush.SetSigmaBellShape(1 - Focus);
					}
					return ShapeBrush;
			}

			// ShadeScale, ShadeTitle and Shade all reach this linear brush. Angle 0 becomes -90
			// and 90 becomes -180.
			TUILinearGradientBrush LinearBrush = TUILinearGradientBrush.Create(FillRect, FillColor, BackColor, -Angle - 90, RotateWithShape);

			if (ShadeColors != null && ShadeColors.Length > 0)
			{
				LinearBrush.InterpolationColors = GetShadeColors(Workbook, ShProp, ShadeColors, FillOpacity, BackOpacity, Alphas, Focus, Invert, BackColor, FillColor);
			}
			else
				LinearBrush.SetSigmaBellShape(Focus);
			
			return LinearBrush;

		}

		/// <summary>
		/// Swaps the fill and back colors, and their opacities.
		/// </summary>
		private static void SwapColors(ref double FillOpacity, ref TUIColor FillColor, ref double BackOpacity, ref TUIColor BackColor)
		{
			TUIColor TmpColor = FillColor;
			FillColor = BackColor;
			BackColor = TmpColor;

			double TmpOpacity = BackOpacity;
			BackOpacity = FillOpacity;
			FillOpacity = TmpOpacity;
		}

		/// <summary>
		/// Uses the instance workbook, shape and zoom.
		/// </summary>
		internal TUIImage GetImage(TFillType FillType, out TUIImageAttributes ImageAttributes, out double Width, out double Height)
		{
			return GetFillImage(Workbook, ShProp, FillType, out ImageAttributes, out Width, out Height, Zoom100);
		}

		internal static TUIImage GetFillImage(ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, out TUIImageAttributes ImageAttributes, out double Width, out double Height, double Zoom100)
		{
			TUIImage Result;

			// The stream is disposed on every exit. When DetokenizeUrl gives no stream, the result
			// is null and the out values are whatever it set.
			using (Stream ImageStream = ShProp.DetokenizeUrl(Workbook, FillType, out ImageAttributes, out Width, out Height))
			{
				if (ImageStream == null) return null;
				Result = TUIImage.FromStream(ImageStream);

				// The stored size is scaled by zoom. If either dimension ends up zero, the image's
				// own point size is used for both.
				Height = Height * Zoom100;
				Width = Width * Zoom100;
				if (Width == 0 || Height == 0)
				{
					Width = Result.WidthInPoints;
					Height = Result.HeightInPoints;
				}

				double Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				// Pattern images are recolored with the back and fore colors, both at fill
				// opacity. Other images get transparency only when opacity is below 1.
				if (FillType == TFillType.Pattern)
				{
					bool IsTransparent;
					TUIColor BackColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.VisitAlias(TShapeOption.fillBackColor, 0xFFFFFFFFU), Opacity, true, out IsTransparent, 0);
					TUIColor ForeColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.VisitAlias(TShapeOption.fillColor, 0xFFFFFFFFU), Opacity, true, out IsTransparent, 0);
					TUIImageAttributes.ColorImage(ref ImageAttributes, BackColor, ForeColor);
				}
				else if (Opacity < 1)
				{
					TUIImageAttributes.MakeTransparent(ref ImageAttributes, Opacity);
				}

				return Result;
			}
		}

		internal static TUIBrush GetTextureBrush(CommentBug Canvas, ExcelFile Workbook, TShapeProperties ShProp, TFillType FillType, TUIRectangle ShapeRect, double Zoom100)
		{
			// The finally block disposes the loaded image and its attributes whether the brush is
			// created or not. The stretched copy exists only inside the using block.
			TUIImageAttributes ImageAttributes = null;

			TUIImage Image = null;
			try
			{
				double Width;
				double Height;
				Image = GetFillImage(Workbook, ShProp, FillType, out ImageAttributes, out Width, out Height, Zoom100);
				if (Image == null) return null;
				using (TUIImage StretchedImage = Image.Unindent(ImageAttributes))
				{
					double[] Matrix = GetTextureMatrix(FillType, ref ShapeRect, Zoom100, StretchedImage);
					return TUITextureBrush.Create(StretchedImage, Matrix, Canvas.FlattenImage());
				}
			}
			finally
			{
				if (Image != null) Image.Dispose();
				if (ImageAttributes != null)
					ImageAttributes.Dispose();
			}
		}

		/// <summary>
		/// Returns a six-element affine matrix with scales at 0 and 3, translation at 4 and 5, and
		/// 1 and 2 left at zero. A 200x100 rectangle with a 50x50 picture gives scales 4 and 2.
		/// Non-picture fills scale by zoom, and a picture with a zero size keeps scale 1.
		/// </summary>
		public static double[] GetTextureMatrix(TFillType FillType, ref TUIRectangle ShapeRect, double Zoom100, TUIImage Texture)
		{
			double[] Matrix = new double[6];

			//translation
			Matrix[4] = ShapeRect.Left;
			Matrix[5] = ShapeRect.Top;

			if (FillType == TFillType.Picture
				&& Texture.Width > 0
				&& Texture.Height > 0
				&& ShapeRect.Height > 0
				&& ShapeRect.Width > 0)
			{
				Matrix[0] = ShapeRect.Width / Texture.Width;
				Matrix[3] = ShapeRect.Height / Texture.Height;
			}
			else if (FillType != TFillType.Picture)
			{
				Matrix[0] = Zoom100;
				Matrix[3] = Zoom100;
			}
			else
			{
				Matrix[0] = 1;
				Matrix[3] = 1;
			}

			return Matrix;
		}

		/// <summary>
		/// Returns null for a transparent fill unless InEquality is TwoExtension.GetMore.
		/// </summary>
		internal static TUIBrush GetSolidBrush(ExcelFile Workbook, TShapeProperties ShProp, RouteBuilder ShadowInfo, NestedSource Shading)
		{
			double Opacity;
			bool IsTransparent;
			Opacity = ShProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor FillColor = GetColor(Workbook, ShProp, ShProp.ShapeOptions.VisitAlias(TShapeOption.fillColor, 0xFFFFFFFF), Opacity, true, out IsTransparent, 0);

			if ((ShadowInfo.InEquality != TwoExtension.GetMore) && IsTransparent) return null;

			// Any non-zero InEquality replaces the fill with the shadow or highlight color
			// (default 0x808080) at shadowOpacity, and a transparent result gives no brush.
			if (ShadowInfo.InEquality != 0)
			{
				TShapeOption ShadowOption = ShadowInfo.GoogleBase <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				FillColor = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(ShadowOption, 0x808080)), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsTransparent, 0);
				if (IsTransparent) return null;
			}

			// MinusAssign gives no brush. BodyResult and ExecPath lighten by 0.6 and 0.8, and
			// StartTimeUtc and TableClient darken by the same factors. Other values, including the
			// NewParameter default, leave the color as it is.
			switch (Shading)
			{
				case NestedSource.MinusAssign:
					return null;
				case NestedSource.BodyResult:
					FillColor = Lighten(FillColor, 0.6);
					break;
				case NestedSource.ExecPath:
					FillColor = Lighten(FillColor, 0.8);
					break;
				case NestedSource.StartTimeUtc:
					FillColor = Darken(FillColor, 0.6);
					break;
				case NestedSource.TableClient:
					FillColor = Darken(FillColor, 0.8);
					break;
			}

			return TUISolidBrush.Create(FillColor);
		}

		/// <summary>
		/// The overloads chain down to NoFillByDefault false and NestedSource.NewParameter.
		/// </summary>
		internal TUIBrush GetBrush()
		{
			return GetBrush(false);
		}

		internal TUIBrush GetBrush(bool NoFillByDefault)
		{
			return GetBrush(NoFillByDefault, NestedSource.NewParameter);
		}

		internal TUIBrush GetBrush(bool NoFillByDefault, NestedSource Shading)
		{
			return CreateBrush(Canvas, Workbook, Coords, ShProp, ShadowInfo, Zoom100, NoFillByDefault, Shading);
		}

		protected static TUIBrush CreateBrush(CommentBug Canvas, ExcelFile Workbook, TUIRectangle ShapeRect, TShapeProperties ShProp, RouteBuilder ShadowInfo, double Zoom100, bool NoFillByDefault, NestedSource Shading)
		{
			// Without shape options there is nothing to read, so no brush is made.
			if (ShProp.ShapeOptions == null) return null;

			// The fill flag defaults to !NoFillByDefault, so a missing flag means fill unless
			// NoFillByDefault is set. The check is skipped for other InEquality values.
			if (ShadowInfo.InEquality == 0 || ((ShadowInfo.InEquality == TwoExtension.IsRaisingEvent) && !NoFillByDefault))
			{
				if (!ShProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !NoFillByDefault, 4)) return null;
			}

			// Texture and gradient fills are used only when InEquality is zero. Shadows and any
			// other fill type use the solid brush.
			if (ShadowInfo.InEquality == 0)
			{
				int FillTypeValue = ShProp.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				TFillType FillType = (TFillType)FillTypeValue;
				switch (FillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return GetTextureBrush(Canvas, Workbook, ShProp, FillType, ShapeRect, Zoom100);

					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return GetGradientBrush(Workbook, ShProp, ShapeRect, FillType);
				}
			}

			return GetSolidBrush(Workbook, ShProp, ShadowInfo, Shading);
		}

		public static TUIBrush GetFillStyleBrush(TUIRectangle ShapeRectangle, CommentBug Canvas, ExcelFile Workbook, TFillStyle FillStyle, double Zoom100)
		{
			if (FillStyle == null) return null;
			TFillStyleType StyleType = FillStyle.FillStyleType;

			switch (StyleType)
			{
				case TFillStyleType.NoFill:
					return null;

				case TFillStyleType.Solid:
					TDrawingColor DrawingColor = ((TSolidFill)FillStyle).Color;
					return TUISolidBrush.Create(DrawingColor.ToColor(Workbook));

				case TFillStyleType.Gradient:
					TGradientFill GradientFill = (TGradientFill)FillStyle;
					TDrawingLinearGradient LinearGradient = GradientFill.GradientDef as TDrawingLinearGradient;
					TDrawingGradientStop[] Stops = GradientFill.GradientStops;
					if (Stops == null || Stops.Length < 1) return null;

					// A linear gradient uses the first and last stops as end colors and sets
					// interpolation only with more than two stops. Other gradient kinds use a path
					// brush with a reversed blend.
					if (LinearGradient != null)
					{
						TDrawingColor StopColor = Stops[0].Color;
						TUIColor StartColor = StopColor.ToColor(Workbook);
						StopColor = Stops[Stops.Length - 1].Color;
						TUIColor EndColor = StopColor.ToColor(Workbook);

						TUILinearGradientBrush LinearBrush = TUILinearGradientBrush.Create(ShapeRectangle, StartColor, EndColor, LinearGradient.Angle, GradientFill.RotateWithShape);
						if (Stops.Length > 2)
							LinearBrush.InterpolationColors = GetColorBlend(Stops, Workbook, false);
						return LinearBrush;
					}

					TUIPathGradientBrush PathBrush = TUIPathGradientBrush.PutTimeout(ShapeRectangle);
					PathBrush.InterpolationColors = GetColorBlend(Stops, Workbook, true); 
					return PathBrush;

				case TFillStyleType.Blip:
					// The image is disposed when the using block ends, right after the brush is
					// created. The fill is treated as a picture, so it is stretched to the
					// rectangle.
					using (TUIImage Image = LoadImage(((TBlipFill)FillStyle).Blip.PictureData))
					{
						if (Image == null) return null;
						const TFillType PictureFill = TFillType.Picture;
						return TUITextureBrush.Create(Image, GetTextureMatrix(PictureFill, ref ShapeRectangle, Zoom100, Image), Canvas.FlattenImage());
					}

				case TFillStyleType.Pattern:
					TPatternFill PatternFill = (TPatternFill)FillStyle;
					TUIHatchStyle HatchStyle = GetHatchStyle(PatternFill.Pattern);
					DrawingColor = PatternFill.FgColor;
					TUIColor ForeColor = DrawingColor.ToColor(Workbook);
					DrawingColor = PatternFill.BgColor;
					return TUIHatchBrush.Create(HatchStyle, ForeColor, DrawingColor.ToColor(Workbook));


				case TFillStyleType.Group:
					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Null data gives a null image; the memory stream is disposed after decoding.
		/// </summary>
		private static TUIImage LoadImage(byte[] PictureData)
		{
			if (PictureData == null) return null;
			
			using (MemoryStream ms = new MemoryStream(PictureData))
			{
				return TUIImage.FromStream(ms);
			}
		}

		/// <summary>
		/// Patterns with no case map to Percent90.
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
					return TUIHatchStyle.SmallGrid;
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
		/// Reverse flips both position and index, so positions still ascend. Red at 0 and blue at 1
		/// become blue at 0 in slot 0 and red at 1 in slot 1.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] Stops, ExcelFile Workbook, bool Reverse)
		{
			TUIColorBlend Result = new TUIColorBlend(Stops.Length);

			for (int i = 0; i < Stops.Length; i++)
			{
				double Position = Reverse ? 1 - Stops[i].Position : Stops[i].Position;
				int Index = Reverse ? Stops.Length - i - 1 : i;

				Result[Index] = new TUIGradientStop(Position, Stops[i].Color.ToColor(Workbook));
			}
			return Result;
		}

		/// <summary>
		/// A missing line flag counts as a line here.
		/// </summary>
		internal TUIPen GetPen()
		{
			return GetPen(true);
		}

		internal TUIPen GetPen(bool DefaultLine)
		{
			return CreatePen(Workbook, ShProp, ShadowInfo, DefaultLine);
		}

		internal static TUIPen CreatePen(ExcelFile Workbook, TShapeProperties ShProp, RouteBuilder ShadowInfo, bool DefaultLine)
		{
			// The default 0xFF000000 has flag bit 1 set, so it decodes as rgb black.
			uint LineColor = ShProp.ShapeOptions.VisitAlias(TShapeOption.lineColor, 0xFF000000);
			bool IsTransparent;

			// Unless InEquality is GetMore, the line flag (defaulting to DefaultLine) must be set.
			if (ShadowInfo.InEquality != TwoExtension.GetMore && !ShProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, DefaultLine, 3))
				return null; //we can't draw

			// Divided by 12700 below, so the default 9525 gives a 0.75-wide pen.
			double LineWidth = ShProp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

			// Resolved as a line, so the palette index one past the end is not transparent and
			// falls back to black.
			TUIColor PenColor = GetColor(Workbook, ShProp, LineColor, 1, false, out IsTransparent, 0);
			if (ShadowInfo.InEquality != TwoExtension.GetMore && IsTransparent) return null;

			if (ShadowInfo.InEquality != 0)
			{
				TShapeOption ShadowOption = ShadowInfo.GoogleBase <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
				PenColor = GetColor(Workbook, ShProp, (uint)(ShProp.ShapeOptions.AsLong(ShadowOption, 0x808080)), ShProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out IsTransparent, 0);
				if (IsTransparent) return null;
			}

			// If setting up the dashing throws, the pen is disposed before rethrowing, so it
			// cannot leak.
			TUIPen Result = TUIPen.Create(PenColor, LineWidth / 12700);
			try
			{
				var Dashing = ShProp.ShapeOptions[TShapeOption.lineDashing];
				// Dashing is applied only when the entry exists and its LastException is true.
				// Values with no case keep the pen's default style.
				if (Dashing != null && Dashing.LastException)
				{
					switch ((TLineDashing)(int)Dashing.StrokeColor)
					{
						case TLineDashing.DashDotDotSys:
							Result.DashStyle = TUIDashStyle.DashDotDot;
							break;

						case TLineDashing.DashDotSys:
						case TLineDashing.DashDotGEL:
							Result.DashStyle = TUIDashStyle.DashDot;
							break;

						case TLineDashing.DashSys:
						case TLineDashing.DashGEL:
							Result.DashStyle = TUIDashStyle.Dash;
							break;

						case TLineDashing.DotSys:
						case TLineDashing.DotGEL:
							Result.DashStyle = TUIDashStyle.Dot;
							break;

						case TLineDashing.LongDashDotDotGEL:
							Result.DashStyle = TUIDashStyle.DashDotDot;
							break;

						case TLineDashing.LongDashDotGEL:
							Result.DashStyle = TUIDashStyle.DashDot;
							break;

						case TLineDashing.LongDashGEL:
							Result.DashStyle = TUIDashStyle.Dash;
							break;
					}
				}

			}
			catch
			{
				Result.Dispose();
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Mirrors inside ShapeRect, horizontal first and then vertical. With left 0, right 100, X
		/// 10 and width 20, X becomes 70.
		/// </summary>
		internal static void FlipRectangle(ref TUIRectangle Rect, TUIRectangle ShapeRect, TShapeProperties ShProp)
		{
			if (ShProp.FlipH)
				FlipRectangleH(ref Rect, ref ShapeRect);

			if (ShProp.FlipV)
				FlipRectangleV(ref Rect, ref ShapeRect);
		}

		private static void FlipRectangleH(ref TUIRectangle Rect, ref TUIRectangle ShapeRect)
		{
			Rect.X = ShapeRect.Right - (Rect.X - ShapeRect.Left) - Rect.Width;
		}

		private static void FlipRectangleV(ref TUIRectangle Rect, ref TUIRectangle ShapeRect)
		{
			Rect.Y = ShapeRect.Bottom - (Rect.Y - ShapeRect.Top) - Rect.Height;
		}

		internal static void FlipPoints(ref TPointF[] Points, TUIRectangle ShapeRect, TShapeProperties ShProp)
		{
			if (ShProp.FlipH)
				FlipPointsH(ref Points, ShapeRect);

			if (ShProp.FlipV)
				FlipPointsV(ref Points, ShapeRect);
		}

		/// <summary>
		/// Each point is mirrored in place, e.g. with top 0 and bottom 50, Y 10 becomes 40.
		/// </summary>
		protected static void FlipPointsV(ref TPointF[] Points, TUIRectangle ShapeRect)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i].Y = ShapeRect.Bottom - (Points[i].Y - ShapeRect.Top);
		}

		private static void FlipPointsH(ref TPointF[] Points, TUIRectangle ShapeRect)
		{
			// Mirrors X about ShapeRect, e.g. with left 0 and right 100, X 30 becomes 70.
			for (int i = 0; i < Points.Length; i++)
				Points[i].X = ShapeRect.Right - (Points[i].X - ShapeRect.Left);
		}

		public TShapeType ShapeType
		{
			get {return ShProp.ShapeType; }
		}
	}
}
