/*
 * Turns a drawing shape's stored options into backend-independent brushes and pens, and mirrors
 * rectangles and points for flipped shapes. An instance holds a borrowed target, workbook, shape,
 * draw operation, draw rectangle and zoom. SetCurrentTool, LoadCljScript and Aggregate pass these
 * to ReadBinary to get the fill brush; OpenNextPage and IsATrueValue pass them to HandleGrouping
 * to get the outline pen. Every path resolves colours through GetColor, which unpacks a 32-bit
 * colour value and can recurse through ResolveSystemColor into other shape options, with a depth
 * counter to stop loops. Gradient fills build colour blends, mirror them around a focus point, and
 * can expand each segment into a square-root-shaped ramp.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region DrawHelper
    /// <summary>
    /// Helper functions to render drawings in a backend independent way.
    /// </summary>
    internal class MemberRefTable
    {
		#region Tables
		/// <summary>
		/// Handed to ReadBinary as the target; its CreateIterator result is passed to every texture
		/// brush built here.
		/// </summary>
		[Borrower]
		public FlexCel.Core.MailTarget MockLog;
        /// <summary>
        /// Workbook used for palette lookups and for turning drawing colours into TUIColor values
        /// in both the fill and the pen paths.
        /// </summary>
        [Borrower]
        public ExcelFile Conflict;
        /// <summary>
        /// Shape whose options, fill, line and effects decide every brush and pen the instance
        /// builds; ContentMD5 also reads its shape type.
        /// </summary>
        [Borrower]
        public TShapeProperties MemorySet;
        /// <summary>
        /// Draw operation: a ConfirmMore of zero means a normal draw, and any other value sends
        /// fills and pens to the shadow-colour path.
        /// </summary>
        [Borrower]
        public UntypedExpr CraPortTextBox;
        /// <summary>
        /// Rectangle passed to ReadBinary as the area that gradients and pictures are fitted to.
        /// </summary>
        public TUIRectangle WebSocketFunc;
        /// <summary>
        /// Readonly, so only the constructor can set it.
        /// </summary>
        public readonly TUIRectangle Quantity;
		public TClippingStyle StartX;
		/// <summary>
		/// Zoom factor passed to ReadBinary for textures and to HandleGrouping to scale the pen
		/// width.
		/// </summary>
		public double EscapeChar;
		public bool TypeIdentity;
		public bool IsInType;
		#endregion
		#region Helper Functions

		/// <summary>
		/// Stores each argument in one field, in parameter order; no validation is done, so null
		/// shape or draw operation values only fail later when a brush or pen is requested.
		/// </summary>
		public MemberRefTable(FlexCel.Core.MailTarget SummaryEvents, ExcelFile SpaDuration, TShapeProperties MainBundlePath, UntypedExpr ArgumentTypes, TUIRectangle PreviousTool, TUIRectangle CaretOpacity, double Status, TClippingStyle ProcessId, bool TypExpression, bool ProgressColour)
		{
			MockLog = SummaryEvents;
			Conflict = SpaDuration;
			MemorySet = MainBundlePath;
			CraPortTextBox = ArgumentTypes;
			WebSocketFunc = PreviousTool;
			Quantity = CaretOpacity;
			EscapeChar = Status;
			StartX = ProcessId;
			TypeIdentity = TypExpression;
			IsInType = ProgressColour;
		}
		/// <summary>
		/// Resolves the colour fully opaque first, then overrides its alpha from opacity;
		/// isNegative and level pass straight through to GetOpaqueColor.
		/// </summary>
		private static TUIColor GetColor(ExcelFile workbook, TShapeProperties shapeProps, uint colorValue, double opacity, bool isFill, out bool isNegative, int level)
		{
			TUIColor ret = GetOpaqueColor(workbook, shapeProps, colorValue, isFill, out isNegative, level);
			// Only opacities below 1 change the alpha; for example 0.5 gives Math.Round(127.5) =
			// 128. At 1 or above the resolved colour, including its own alpha, is returned as is.
			if (opacity < 1)
			{
				return TUIColor.FromArgb((int)Math.Round(opacity * 0xFF), ret.R, ret.G, ret.B);
			}
			return ret;

		}

		/// <summary>
		/// The top byte of colorValue is a set of flags that picks how the lower three bytes are
		/// read, and flags are tested in a fixed order, so a value with several flags set is
		/// handled by the first match.
		/// </summary>
		private static TUIColor GetOpaqueColor(ExcelFile workbook, TShapeProperties shapeProps, uint colorValue, bool isFill, out bool isNegative, int level)
		{
			isNegative = false;

			// Shift the top byte down so the flags can be tested as small bit masks.
			int decodedFlag = (int)(((colorValue & 0xff000000) >> 24));
			// Flag 0x01: the low byte is red, the next is green, the next is blue; for example
			// 0x010080FF gives R=255, G=128, B=0.
			if ((decodedFlag & 0x01) != 0) return TUIColor.FromArgb((int)colorValue & 0xff, ((int)colorValue & 0xff00) >> 8, ((int)colorValue & 0xff0000) >> 16);
			// Flag 0x08: the low 16 bits hold a palette index offset by 7, so 0x0800000A selects
			// palette entry 3.
			if ((decodedFlag & 0x08) != 0)
			{
				int p = ((int)colorValue & 0xffff) - 7;
				// Only indexes from 1 to ColorPaletteCount are real palette entries.
				if (p > 0 && p <= workbook.ColorPaletteCount)
				{
					return workbook.GetColorPalette(p);
				}
				else if (p == workbook.ColorPaletteCount + 1 && isFill) //New text color uses the negative of the current color
				{
					// The out flag tells callers such as CreateMiniNode and HandleGrouping to draw
					// nothing for this operation instead of using the black placeholder.
					isNegative = true;
					return TUIColor.FromArgb(255, 0, 0, 0);
				}
				else if (isFill) return Colors.White;
				else return Colors.Black;
			}
			// Flag 0x10: the value is a system or derived colour, resolved with the current
			// recursion level.
			if ((decodedFlag & 0x10) != 0)
			{
				return ResolveSystemColor(workbook, shapeProps, colorValue, level);
			}
			// No recognised flag: read the same RGB layout as flag 0x01.
			return TUIColor.FromArgb((int)colorValue & 0xff, ((int)colorValue & 0xff00) >> 8, ((int)colorValue & 0xff0000) >> 16);
		}

		/// <summary>
		/// Maps system indexes 0x00 to 0x13 to fixed DynInitHelper colours; 0x14 and any other
		/// index give TUIColor.Empty.
		/// </summary>
		private static TUIColor GetSystemColor(long index)
		{
			switch (index)
			{
				case 0x00:
					return DynInitHelper.Creator;
				case 0x01:
					return DynInitHelper.DateTime1;
				case 0x02:
					return DynInitHelper.AdminDistrict2;
				case 0x03:
					return DynInitHelper.HResult;
				case 0x04:
					return DynInitHelper.HasContent;
				case 0x05:
					return DynInitHelper.Bookmark;
				case 0x06:
					return DynInitHelper.ClientApp;
				case 0x07:
					return DynInitHelper.HttpOnly;
				case 0x08:
					return DynInitHelper.SentimentScore;
				case 0x09:
					return DynInitHelper.ZoomToWindow;
				case 0x0A:
					return DynInitHelper.CurrentValue;
				case 0x0B:
					return DynInitHelper.IsFirstPage;
				case 0x0C:
					return DynInitHelper.Int32N;
				case 0x0D:
					return DynInitHelper.IsBsonMaxKey;
				case 0x0E:
					return DynInitHelper.IsConstant;
				case 0x0F:
					return DynInitHelper.Queries;
				case 0x10:
					return DynInitHelper.DocumentLine;
				case 0x11:
					return DynInitHelper.HasPInvokeInfo;
				case 0x12:
					return DynInitHelper.Iteration;
				case 0x13:
					return DynInitHelper.Values;
				case 0x14:
					return TUIColor.Empty;
			}
			return TUIColor.Empty;
		}

		/// <summary>
		/// Adds delta and clamps into 0..255; for example 200 + 100 gives 255 and 30 - 50 gives 0.
		/// </summary>
		private static int ClampAdd(int value, int delta)
		{
			int ret = value + delta;
			if (ret < 0) ret = 0;
			if (ret > 0xFF) ret = 0xFF;
			return ret;
		}

		/// <summary>
		/// Adds an offset to every component of a TUIColor
		/// </summary>
		private static TUIColor AddToColor(TUIColor color, int delta)
		{
			// Alpha is kept; only the three colour channels move.
			return TUIColor.FromArgb((int)color.A, ClampAdd(color.R, delta), ClampAdd(color.G, delta), ClampAdd(color.B, delta));
		}

		/// <summary>
		/// Same clamping as AddToColor, but with a separate delta per channel; used to subtract a
		/// colour from a gray level.
		/// </summary>
		private static TUIColor AddComponents(TUIColor color, int deltaR, int deltaG, int deltaB)
		{
			return TUIColor.FromArgb((int)color.A, ClampAdd(color.R, deltaR), ClampAdd(color.G, deltaG), ClampAdd(color.B, deltaB));
		}

		/// <summary>
		/// Multiplies and truncates toward zero, then clamps into 0..255; for example 100 * 0.6
		/// gives 60.
		/// </summary>
		private static int ScaleComponent(int value, double factor)
		{

			int ret = (int)(value * factor);
			if (ret < 0) return 0;
			if (ret > 255) return 255;
			return ret;
		}

		/// <summary>
		/// Scales each channel toward 0; with factor 0.6 a red of 200 becomes 120. Alpha is kept.
		/// </summary>
		private static TUIColor Darken(TUIColor color, double factor)
		{
			return TUIColor.FromArgb((int)color.A, ScaleComponent(color.R, factor), ScaleComponent(color.G, factor), ScaleComponent(color.B, factor));
		}

		/// <summary>
		/// Scales each channel's distance from 255 instead, so the colour moves toward white; with
		/// factor 0.6 a red of 200 becomes 255 - (int)(55 * 0.6) = 222.
		/// </summary>
		private static TUIColor Lighten(TUIColor color, double factor)
		{
			return TUIColor.FromArgb((int)color.A, 255 - ScaleComponent(255 - color.R, factor), 255 - ScaleComponent(255 - color.G, factor), 255 - ScaleComponent(255 - color.B, factor));
		}

		/// <summary>
		/// Builds a colour in three stages: a base colour from the low byte, an adjustment picked
		/// by bits 8 to 11 with strength p from bits 16 to 23, then optional XOR and inversion by
		/// bits 0x4000 and 0x2000. Base colours taken from other shape options recurse through
		/// GetColor with level + 1.
		/// </summary>
		private static TUIColor ResolveSystemColor(ExcelFile workbook, TShapeProperties shapeProps, long colorValue, int level)
		{
			if (level > 20) return TUIColor.Empty; //Prevent circular recursion

			// Small values are plain system colour indexes with no adjustment bits.
			if (colorValue <= 0x14) return GetSystemColor(colorValue);
			TUIColor col = TUIColor.Empty;
			// Low byte in the system range gives the base; bit 0x8000 replaces it with gray;
			// otherwise col stays Empty unless the switch below sets it.
			if ((colorValue & 0xFF) <= 0x14) col = GetSystemColor(colorValue & 0xFF);
			if ((colorValue & 0x8000) != 0) col = Colors.Gray;

			// Adjustment strength used by the second switch, 0..255.
			int p = (int)((colorValue & 0x00ff0000) >> 16);
			bool isNegative;
			// Low bytes 0xF0 to 0xF7 copy a colour from another option of the same shape, each
			// with its matching opacity where one is read.
			switch (colorValue & 0xFF)
			{
				case 0xF0:
					col = GetColor(workbook, shapeProps, (uint)(shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0)), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xF1:
					// Reads bit 3 of fNoLineDrawDash, defaulting to true: when it is off the fill
					// colour is used, otherwise the line colour.
					if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isNegative, level + 1);
					else col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xF2:
					col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xF3:
					col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xF5:
					col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xF6:
					col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out isNegative, level + 1);
					break;
				case 0xF7:
					col = GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out isNegative, level + 1);
					break;
				case 0xFF:
					// 0xFF: the upper three bytes hold the RGB directly, in the same low-to-high
					// order as GetOpaqueColor.
					col = TUIColor.FromArgb((int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xff0000) >> 16), (int)((colorValue & 0xff000000) >> 24));
					break;
			}

			// Applies the adjustment to the base; for example 0x008001F0 takes the fill colour and
			// darkens it by 128 / 255, so a red of 200 becomes (int)(200 * 0.502) = 100.
			switch (colorValue & 0xf00)
			{
				case 0x100:
					col = Darken(col, p / 255.0);
					break;
				case 0x200:
					col = Lighten(col, p / 255.0);
					break;
				case 0x300:
					col = AddToColor(col, p);
					break;
				case 0x400:
					col = AddToColor(col, -p);
					break;
				case 0x500:
					// Takes the base color from a gray of level p, clamping each channel at 0.
					// For example, p=100 with R=30 gives 70, and with R=200 gives 0.
					col = AddComponents(TUIColor.FromArgb(p, p, p), -col.R, -col.G, -col.B);
					break;
				case 0x600:
					// Threshold each channel at p: with p = 128, a red of 100 becomes 0 and a
					// green of 200 becomes 255.
					int r = col.R < p ? 0 : 255;
					int g = col.G < p ? 0 : 255;
					int b = col.B < p ? 0 : 255;
					col = TUIColor.FromArgb((int)col.A, r, g, b);
					break;
			}

			// Flips the top bit of each channel, so 0x10 becomes 0x90; built with three-argument
			// FromArgb, so col's alpha is not passed on.
			if ((colorValue & 0x4000) != 0) col = TUIColor.FromArgb(col.R ^ 0x80, col.G ^ 0x80, col.B ^ 0x80);
			// Inverts every channel, so 30 becomes 225; this runs after the XOR step when both
			// bits are set.
			if ((colorValue & 0x2000) != 0) col = TUIColor.FromArgb(255 - col.R, 255 - col.G, 255 - col.B);
			return col;
		}
		#endregion
		#region DrawNet
		/// <summary>
		/// True when the draw operation is a normal draw (ConfirmMore zero) or when condition is
		/// false.
		/// </summary>
		protected bool GeoNear(bool condition)
		{
			return CraPortTextBox.ConfirmMore == 0 || !condition;
		}
		#endregion

		#region Gradients

		/// <summary>
		/// Builds 2n - 1 stops from n: the reversed blend is squeezed into 0..focus, and the blend
		/// is stretched into focus..1, meeting at the shared middle stop. For example stops (0, A)
		/// and (1, B) with focus 0.5 give B at 0, A at 0.5 and B at 1.
		/// </summary>
		private static TUIColorBlend MirrorColorBlend(TUIColorBlend blend, double focus)
		{
			int count = blend.Count;
			TUIColorBlend ret = new TUIColorBlend(count * 2 - 1);
			for (int i = 0; i < count; i++)
			{
				// The middle index count - 1 is written by both loops on the last iteration; the
				// second write wins, and both agree when the first stop sits at position 0.
				ret[i] = new TUIGradientStop((1 - blend[count - i - 1].Position) * focus, blend[count - 1 - i].Color);
				ret[count * 2 - 2 - i] = new TUIGradientStop(focus + blend[count - i - 1].Position * (1 - focus), blend[count - 1 - i].Color);
			}

			return ret;
		}

		/// <summary>
		/// Builds a blend from the packed shade colour array, then fixes the end colours, optional
		/// reversal and focus mirroring, in that order, because each step works on the result of
		/// the previous one.
		/// </summary>
		private static TUIColorBlend GetShadeColorBlend(ExcelFile workbook, TShapeProperties shapeProps, byte[] shadeColors, double opacity, double opacityBack, byte[] alphas, double focus, bool reverseColors, bool reverseAlpha, TUIColor color1, TUIColor color2, bool invertPositions)
		{
			int count = 0;
			// The array holds a 6-byte header followed by 8-byte records, so a 30-byte array
			// yields (30 - 6) / 8 = 3 stops.
			if (shadeColors != null && shadeColors.Length > 0) count = (shadeColors.Length - 6) / 8;
			TUIColorBlend ret = new TUIColorBlend(count);

			int p = 6;
			for (int i = 0; i < count; i++)
			{
				double g;
				// Without one alpha per stop, opacity is spread linearly across stops; for 3 stops
				// from 1 to 0.5 this gives 1, 0.75 and 0.5.
				if (alphas == null || alphas.Length != count) g = opacity + (opacityBack - opacity) * i / (count - 1.0);
				else g = alphas[i] / 255.0;

				// Colour comes from the first 4 bytes of the record, with that stop's opacity
				// applied.
				TUIColor c = GetColor(workbook, shapeProps, BitConverter.ToUInt32(shadeColors, p), g, true, out bool isNegative, 0);
				// Position is the 16-bit value at offset 5 of the record divided by 256, so a
				// value of 128 gives 0.5.
				double dist = BitConverter.ToUInt16(shadeColors, p + 5) / 256.0;
				// Inverted positions are stored from the end with 1 - dist, so ascending input
				// stays ascending in the blend.
				if (invertPositions) ret[count - 1 - i] = new TUIGradientStop(1 - dist, c);
				else ret[i] = new TUIGradientStop(dist, c);
				p += 8;
			}

			TUIColor Start, End;
			if (reverseColors)
			{
				Start = color2;
				End = color1;
			}
			else
			{
				Start = color1;
				End = color2;
			}

			// Start and end colours follow the swapped order when reverseColors is set, so the
			// ends match the colours chosen by the caller.
			ret.EnsureMinimumAndMaximum(Start, End);

			if (reverseColors) ret.InvertColorBlend();

			if (focus > 0 && focus < 1)
			{
				// Mirroring side flips once for reversed alpha and again for reversed colours;
				// focus 0.3 becomes 0.7 when exactly one of them is set.
				bool Invertpos = reverseAlpha;
				if (reverseColors) Invertpos = !Invertpos;

				double pos = Invertpos ? focus : 1 - focus;
				ret = MirrorColorBlend(ret, pos);
			}
			return ret;
		}

		/// <summary>
		/// Makes a gradient brush from the legacy fill options: path gradients for ShadeCenter and
		/// ShadeShape, linear for the other shade types. Returns null when the fill rectangle has
		/// no area.
		/// </summary>
		internal static TUIBrush IsCollection(ExcelFile workbook, TShapeProperties shapeProps, TUIRectangle drawRect, TFillType fillType)
		{
			TUIRectangle rect = drawRect;
			// Bit 1 of fNoFillHitTest switches from the drawing rectangle to the rectangle stored
			// in the fill options.
			if (shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
			{
				rect = TUIRectangle.FromLTRB(shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0), shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
			}
			if (rect.Width <= 0 || rect.Height <= 0) return null;

			double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

			// The negative flag is not used for gradients; swap is only an out target here.
			TUIColor c1 = GetColor(workbook, shapeProps, shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out bool swap, 0);

			double opacityBack = shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);

			TUIColor c2 = GetColor(workbook, shapeProps, shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.fillBackColor, 0xFFFFFFFF), opacityBack, true, out swap, 0);

			// Despite its name, linear is true for the two path-gradient types, and it turns off
			// the fill angle and the default colour reversal.
			bool linear = fillType == TFillType.ShadeCenter || fillType == TFillType.ShadeShape;
			double angle = linear ? 0 : shapeProps.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
			// Brings the angle into the open range -360..360 by whole turns; 725 becomes 5 and
			// -400 becomes -40.
			for (; angle <= -360; angle += 360) { }
			for (; angle >= 360; angle -= 360) { }

			//fillfocus
			double ff = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
			bool revColors = !linear;
			bool revAlpha = false;

			// Fill focus is clamped to -100..100, a negative focus flips colours and alpha, and
			// the result becomes a fraction where 1 means no mirroring. For example 50 gives 0.5,
			// -30 gives 0.3 with both flips, and 0 gives 1, which becomes 0 with a colour flip.
			if (ff < -100) ff = -100;
			if (ff > 100) ff = 100;
			if (ff < 0)
			{
				ff += 100;
				revColors = !revColors;
				revAlpha = !revAlpha;
			}
			ff = 1 - ff / 100;
			if (ff >= 1)
			{
				ff = 0;
				revColors = !revColors;
			}

			// A negative angle reverses the gradient direction by swapping the colours once more.
			if (angle < 0) revColors = !revColors;

			// Opacities are swapped together with the colours so each stays with its colour.
			if (revColors) SwapColors(ref opacity, ref c1, ref opacityBack, ref c2);

			byte[] shadeColors = shapeProps.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
			byte[] alphas = shapeProps.ShapeOptions.GetGradientStopAlpha();

			if (fillType == TFillType.ShadeCenter)
			{
				// Centre offsets are fractions of drawRect, not of the fill rectangle; for example
				// 0.5 and 0.5 put the centre in the middle of drawRect.
				double MoveCenterToLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				double MoveCenterToTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

				TPointF MoveCenterTo = new TPointF(drawRect.Left + MoveCenterToLeft * drawRect.Width, drawRect.Top + MoveCenterToTop * drawRect.Height);
				TUIPathGradientBrush gr = TUIPathGradientBrush.GetFolderValue(true, rect, MoveCenterTo);
				gr.CenterColor = c1;
				gr.SurroundColor = c2;

				// Custom shade colours or a focus give a built blend; otherwise a square-root ramp
				// from the surround colour to the centre colour is used.
				if ((shadeColors != null && shadeColors.Length > 0) || ff != 0)
				{
					gr.InterpolationColors = SmoothColorBlend(GetShadeColorBlend(workbook, shapeProps, shadeColors, opacity, opacityBack, alphas, ff, revColors, revAlpha, c1, c2, linear));
				}
				else gr.InterpolationColors = GetSqrtColorBlend(c2, c1);
				return gr;
			}
			if (fillType == TFillType.ShadeShape)
			{
				double MoveCenterToLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				double MoveCenterToTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

				TPointF MoveCenterTo = new TPointF(drawRect.Left + MoveCenterToLeft * drawRect.Width, drawRect.Top + MoveCenterToTop * drawRect.Height);
				TUIPathGradientBrush gr = TUIPathGradientBrush.GetFolderValue(true, rect, MoveCenterTo);
				gr.CenterColor = c1;
				gr.SurroundColor = c2;

				if ((shadeColors != null && shadeColors.Length > 0) || ff != 0)
				{
					gr.InterpolationColors = SmoothColorBlend(GetShadeColorBlend(workbook, shapeProps, shadeColors, opacity, opacityBack, alphas, ff, revColors, revAlpha, c1, c2, linear));
				}
				else gr.InterpolationColors = GetSqrtColorBlend(c2, c1);
				return gr;
			}

			// Always true here, so GetRotatedAngle leaves the angle unchanged.
			bool fRotateWithShape = true;
			// Converts the fill angle to the brush angle; a fill angle of 0 gives -90 and 45 gives
			// -135.
			double NewAngle = GetRotatedAngle(shapeProps, fRotateWithShape, -angle - 90);
			// The last argument asks the brush to scale only for ShadeScale fills.
			TUILinearGradientBrush lgr = TUILinearGradientBrush.Create(rect, c1, c2, NewAngle, fillType == TFillType.ShadeScale);

			if ((shadeColors != null && shadeColors.Length > 0) || ff != 0)
			{
				lgr.InterpolationColors = SmoothColorBlend(GetShadeColorBlend(workbook, shapeProps, shadeColors, opacity, opacityBack, alphas, ff, revColors, revAlpha, c1, c2, linear));
			}
			else lgr.InterpolationColors = GetSqrtColorBlend(c1, c2);
			return lgr;
		}

		/// <summary>
		/// When the fill does not rotate with the shape, the shape rotation is subtracted, negated
		/// when exactly one flip is set. For example angle 45 with rotation 30 and only FlipH gives
		/// 45 - (-30) = 75.
		/// </summary>
		private static double GetRotatedAngle(TShapeProperties shapeProps, bool rotateWithShape, double angle)
		{
			if (shapeProps != null && !rotateWithShape)
			{
				double rot = shapeProps.ShapeOptions.As1616(TShapeOption.Rotation, 0);
				if (shapeProps.FlipH ^ shapeProps.FlipV) rot = -rot;

				return angle - rot;
			}
			return angle;
		}

		private static void SwapColors(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
		{
			TUIColor trash = color1;
			color1 = color2;
			color2 = trash;
			double t = opacity2;
			opacity2 = opacity1;
			opacity1 = t;
		}
		#endregion
	
		#region Images
		/// <summary>
		/// Loads the fill image for a legacy picture, texture or pattern fill and sets up its
		/// attributes; returns null when the shape gives no image stream. The stream is disposed
		/// when this method returns.
		/// </summary>
		internal static TUIImage TestIPv4(ExcelFile workbook, TShapeProperties shapeProps, TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height, double zoom)
		{
			using (Stream ims = shapeProps.ValidateHex(workbook, fillType, false, out imageAttributes, out width, out height))
			{
				if (ims == null) return null;
				TUIImage Image = TUIImage.FromStream(ims);

				// Scales the stored size by zoom; a zero width or height falls back to the image's
				// own size in points, which is not zoomed.
				height = height * zoom;
				width = width * zoom;

				if (width == 0 || height == 0)
				{
					width = Image.WidthInPoints;
					height = Image.HeightInPoints;
				}

				double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
				// Pattern fills recolour the image with the back and fore colours, both using the
				// fill opacity; other fills only get transparency below full opacity.
				if (fillType == TFillType.Pattern)
				{
					TUIColor Back = GetColor(workbook, shapeProps, shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.fillBackColor, 0xFFFFFFFF), opacity, true, out bool isNegative, 0);
					TUIColor Fore = GetColor(workbook, shapeProps, shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out isNegative, 0);
					TUIImageAttributes.ColorImage(ref imageAttributes, Back, Fore);
				}
				else if (opacity < 1)
				{
					TUIImageAttributes.MakeTransparent(ref imageAttributes, opacity);
				}
				return Image;
			}
		}
		/// <summary>
		/// Builds a texture brush from a legacy image fill. The loaded image and its attributes are
		/// disposed in the finally block on every path, and the derived image when the using block
		/// ends after the brush is created.
		/// </summary>
		internal static TUIBrush CompleteChunk(FlexCel.Core.MailTarget target, ExcelFile workbook, TShapeProperties shapeProps, TFillType fillType, TUIRectangle drawRect, double zoom)
		{
			TUIImage Image = null;
			TUIImageAttributes atts = null;
			try
			{
				double HmmPx, WmmPx;
				Image = TestIPv4(workbook, shapeProps, fillType, out atts, out HmmPx, out WmmPx, zoom);
				if (Image == null) return null;

				using (TUIImage RealImage = Image.CreateModel(atts))
				{
					// Builds the image placement for the draw rectangle; drawRect is passed by
					// reference but not changed.
					double[] xforms = TranslateSkip(fillType, ref drawRect, zoom, RealImage);
					return TUITextureBrush.Create(RealImage, xforms, target.CreateIterator());
				}
			}
			finally
			{
				if (Image != null) Image.Dispose();
				if (atts != null) atts.Dispose();
			}
		}
		/// <summary>
		/// Returns a 6-value transform with scales in t[0] and t[3], offset at the rectangle's
		/// top-left in t[4] and t[5], and t[1] and t[2] left at 0. A picture stretches to the
		/// rectangle: 200 wide over a 100-pixel image gives 2. Other fill types scale by the zoom
		/// value, and a picture with any zero size uses scale 1.
		/// </summary>
		public static double[] TranslateSkip(TFillType AuthorName, ref TUIRectangle EnableSsl, double SearchTerm, TUIImage LargeImage)
		{
			double[] t = new double[6];
			t[4] = EnableSsl.Left;
			t[5] = EnableSsl.Top;
			if (AuthorName == TFillType.Picture && LargeImage.Width > 0 && LargeImage.Height > 0 && EnableSsl.Height > 0 &&  EnableSsl.Width > 0)
			{
				t[0] = EnableSsl.Width / LargeImage.Width;
				t[3] = EnableSsl.Height / LargeImage.Height;
			}
			else if (AuthorName != TFillType.Picture)
			{
				t[0] = SearchTerm;
				t[3] = SearchTerm;
			}
			else
			{
				t[0] = 1;
				t[3] = 1;
			}

			return t;
		}
		#endregion
		#region FillStyles

		#region Solid
		/// <summary>
		/// Builds a solid brush from the fill colour, or from the shadow colour when the draw
		/// operation is not a normal draw, then applies the shade mode. Returns null when the
		/// colour is negative or the shade mode draws nothing.
		/// </summary>
		internal static TUIBrush CreateMiniNode(ExcelFile workbook, TShapeProperties shapeProps, UntypedExpr drawOp, FubuMode shadeMode)
		{
			double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
			TUIColor c = GetColor(workbook, shapeProps, shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out bool isNegative, 0);

			if (drawOp.ConfirmMore != GuidSerializer.CheckRed && isNegative) return null; //if the blip is negative and the op is not over the blip, nothing happens.

			// Any non-normal operation replaces the fill colour with the shadow colour.
			if (drawOp.ConfirmMore != 0)
			{
				c = GetShadowColor(workbook, shapeProps, drawOp, out isNegative);
				if (isNegative) return null;
			}

			if (!ApplyShadeMode(ref c, shadeMode)) return null;

			return TUISolidBrush.Create(c);
		}

		/// <summary>
		/// An outer shadow effect in the shape's effects wins, and counts as negative when fully
		/// transparent. Otherwise a Modifications value of 0 or 1 picks shadowColor and higher
		/// values pick shadowHighlight.
		/// </summary>
		private static TUIColor GetShadowColor(ExcelFile workbook, TShapeProperties shapeProps, UntypedExpr drawOp, out bool isNegative)
		{
			TShapeOption opTone;
			if (shapeProps.ShapeEffects != null && shapeProps.ShapeEffects.HasOuterShadowEffect())
			{
				TUIColor ShadowColor =  shapeProps.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(workbook);
				isNegative = ShadowColor.A == 0;
				return ShadowColor;
			}
			else opTone = drawOp.Modifications <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;

			return GetColor(workbook, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(opTone, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out isNegative, 0);
		}

		/// <summary>
		/// Returns false only for IsPressed, meaning no brush should be drawn. Delete1 and
		/// FoldingManager lighten by 0.6 and 0.8, Delimiter and LogsDirectory darken by 0.6 and
		/// 0.8, and Attachment or any other value leaves the colour unchanged.
		/// </summary>
		private static bool ApplyShadeMode(ref TUIColor color, FubuMode shadeMode)
		{
			switch (shadeMode)
			{
				case FubuMode.IsPressed:
					return false;
				case FubuMode.Delete1:
					color = Lighten(color, 0.6);
					break;
				case FubuMode.FoldingManager:
					color = Lighten(color, 0.8);
					break;
				case FubuMode.Delimiter:
					color = Darken(color, 0.6);
					break;
				case FubuMode.LogsDirectory:
					color = Darken(color, 0.8);
					break;
				case FubuMode.Attachment:
					break;
			}

			return true;
		}
		#endregion Solid

		#region Gradient
		/// <summary>
		/// Fill brush for this instance, with default filling off.
		/// </summary>
		internal TUIBrush SetCurrentTool()
		{
			return LoadCljScript(false);
		}

		internal TUIBrush LoadCljScript(bool defaultFill)
		{
			// Attachment leaves the colour unchanged in ApplyShadeMode.
			return Aggregate(defaultFill, FubuMode.Attachment);
		}

		internal TUIBrush Aggregate(bool defaultFill, FubuMode shadeMode)
		{
			// Each field lands in ReadBinary's parameter of the same role: MockLog as target,
			// Conflict as workbook, WebSocketFunc as rectangle, MemorySet as shape, CraPortTextBox
			// as draw operation and EscapeChar as zoom.
			return ReadBinary(MockLog, Conflict, WebSocketFunc, MemorySet, CraPortTextBox, EscapeChar, defaultFill, shadeMode);
		}
		#endregion Gradient

		#region Pictures		

		/// <summary>
		/// Picks the fill brush for a shape. A DrawingML fill, when present, decides everything: no
		/// fill gives null, non-normal operations give a solid brush, and normal draws go through
		/// TestGreen. Without it, the legacy options are checked for visibility and then dispatched
		/// by fill type.
		/// </summary>
		protected static TUIBrush ReadBinary(FlexCel.Core.MailTarget target, ExcelFile workbook, TUIRectangle drawRect, TShapeProperties shapeProps, UntypedExpr drawOp, double zoom, bool defaultFill, FubuMode shadeMode)
		{
			if (shapeProps.ShapeOptions == null) return null;
			// A ShapeFill means the newer fill description is used and the legacy fill options
			// below are skipped.
			if (shapeProps.ShapeFill != null)
			{
				if (!shapeProps.ShapeFill.HasFill) return null;
				if (drawOp.ConfirmMore != 0) return CreateMiniNode(workbook, shapeProps, drawOp, shadeMode);

				TFillStyle fs = shapeProps.ShapeFill.GetFill(workbook);
				return TestGreen(drawRect, target, workbook, fs, zoom, shadeMode, shapeProps);
			}

			//metroLine, metroContrast, metroWonhawk and other do not fill the interior of shapes even if no line was specified on the sp.
			if (drawOp.ConfirmMore == 0 || (drawOp.ConfirmMore == GuidSerializer.IgnoredObject && !defaultFill))
			{
				// Bit 4 of fNoFillHitTest says whether the shape is filled; its default follows
				// defaultFill, and an off value means no brush.
				if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !defaultFill, 4)) return null;
			}

			if (drawOp.ConfirmMore == 0)
			{
				// Only normal draws look at the fill type; other operations fall through to the
				// solid brush.
				int fillType = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
				switch ((TFillType)fillType)
				{
					case TFillType.Pattern:
					case TFillType.Texture:
					case TFillType.Picture:
						return CompleteChunk(target, workbook, shapeProps, (TFillType)fillType, drawRect, zoom);
					case TFillType.Shade:
					case TFillType.ShadeCenter:
					case TFillType.ShadeShape:
					case TFillType.ShadeScale:
					case TFillType.ShadeTitle:
						return IsCollection(workbook, shapeProps, drawRect, (TFillType)fillType);
				}
			}

			// Solid fills, unknown fill types and every non-normal operation end here.
			return CreateMiniNode(workbook, shapeProps, drawOp, shadeMode);
		}

		#endregion Pictures

		#region Other Backgrounds

		/// <summary>
		/// Same as TestGreen with a shade mode that leaves colours unchanged.
		/// </summary>
		public static TUIBrush EndGetMessage(TUIRectangle IsoDateLocal, MailTarget LogOutput, ExcelFile CatchToken, TFillStyle HasIntent, double TargetForm, TShapeProperties ScheduledItems)
		{
			return TestGreen(IsoDateLocal, LogOutput, CatchToken, HasIntent, TargetForm, FubuMode.Attachment, ScheduledItems);
		}
		
		/// <summary>
		/// Turns a DrawingML fill style into a brush fitted to the rectangle; NoFill, Group and
		/// unknown types give null.
		/// </summary>
		public static TUIBrush TestGreen(TUIRectangle CommandNames, MailTarget JoinVariable, ExcelFile LastReading, TFillStyle BodyEnd, double SkipFinally, FubuMode CreatedForm, TShapeProperties PointerAddress)
		{
			if (BodyEnd == null) return null;


			switch (BodyEnd.FillStyleType)
			{
				case TFillStyleType.NoFill:
					return null;
				case TFillStyleType.Solid:
				{
					TDrawingColor oc = ((TSolidFill)BodyEnd).Color;
					TUIColor c = oc.ToColor(LastReading);
					if (!ApplyShadeMode(ref c, CreatedForm)) return null;

					return TUISolidBrush.Create(c);
				}
				case TFillStyleType.Gradient:
					// Gradients need a rectangle with area and at least one stop; otherwise null.
					if (CommandNames.Width == 0 || CommandNames.Height == 0) return null;
					TGradientFill gf = (TGradientFill)BodyEnd;
					TUIRectangle Defrect = CommandNames;
					TDrawingGradientStop[] stops = gf.GradientStops;
					if (stops == null || stops.Length < 1) return null;
					if (gf.GradientDef is TDrawingLinearGradient De)
					{
						// A linear gradient runs from the first stop's colour to the last one's,
						// with the angle adjusted for shape rotation when the gradient does not
						// rotate with the shape.
						TUIColor From = stops[0].Color.ToColor(LastReading);
						TUIColor To = stops[stops.Length - 1].Color.ToColor(LastReading);

						double angle = RestFnImpl.Definition(GetRotatedAngle(PointerAddress, gf.RotateWithShape, De.Angle), 360);
						TUILinearGradientBrush Lgr = TUILinearGradientBrush.Create(Defrect, From, To, angle, De.Scaled);
						// With interpolation stops the blend is built from them and smoothed;
						// otherwise a square-root ramp between the two end colours is used.
						if (TUIColorBlend.HasInterpolationColors(stops)) Lgr.InterpolationColors = SmoothColorBlend(GetGradientColorBlend(stops, LastReading, false, From, To));
						else Lgr.InterpolationColors = GetSqrtColorBlend(From, To);
						return Lgr;
					}
					else
					{
						bool compressPath = true;
						// Only a circle path uses compressPath false; every other path gradient is
						// compressed.
						if (gf.GradientDef is TDrawingPathGradient Pa) compressPath = !(Pa.Path == TPathShadeType.Circle);
						// Without a fill-to rectangle the centre sits at the rectangle's top-left
						// corner.
						TPointF moveCenterTo = new TPointF(CommandNames.Left, CommandNames.Top);

						if (gf.GradientDef is TDrawingPathGradient Pgf && Pgf.FillToRect.HasValue)
						{
							double centerLeft = Pgf.FillToRect.Value.Left;
							double centerTop = Pgf.FillToRect.Value.Top;

							// FillToRect Left and Top are fractions of the rectangle; 0.5 and 0.5
							// place the centre in the middle.
							moveCenterTo = new TPointF(CommandNames.Left + centerLeft * CommandNames.Width, CommandNames.Top + centerTop * CommandNames.Height);
						}

						TUIPathGradientBrush Pgr = TUIPathGradientBrush.GetFolderValue(compressPath, Defrect, moveCenterTo);
						TUIColor CenterColor = stops[0].Color.ToColor(LastReading);
						TUIColor SurroundColor = stops[stops.Length - 1].Color.ToColor(LastReading);

						// Positions are inverted because path brushes run from surround to centre:
						// stops (0, red) and (1, blue) become (0, blue) and (1, red).
						Pgr.InterpolationColors = SmoothColorBlend(GetGradientColorBlend(stops, LastReading, true, SurroundColor, CenterColor));
						return Pgr;
					}
				case TFillStyleType.Blip:
				{
					TBlipFill pf = (TBlipFill)BodyEnd;
					// The loaded image and the derived image are both disposed when their using
					// blocks end, after the brush is created.
					using (TUIImage OriginalImage = LoadImage(pf.Blip.PictureData))
					{
						if (OriginalImage == null) return null;
						using (TUIImageAttributes atts = GetBlipAttributes(pf.Blip.NullableEnum))
						using (TUIImage img = OriginalImage.CreateModel(atts))
						{
							// Tiled blips use the Texture placement, scaled by zoom, and other
							// blips stretch to the rectangle like a picture.
							double[] t = TranslateSkip(pf.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture, ref CommandNames, SkipFinally, img);
							return TUITextureBrush.Create(img, t, JoinVariable.CreateIterator());
						}
					}
				}
				case TFillStyleType.Pattern:
				{
					TPatternFill pt = (TPatternFill)BodyEnd;
					TUIHatchStyle hs = GetHatchStyle(pt.Pattern);
					TUIColor fore = pt.FgColor.ToColor(LastReading);
					TUIColor back = pt.BgColor.ToColor(LastReading);
					return TUIHatchBrush.Create(hs, fore, back);
				}
				case TFillStyleType.Group:
					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Multiplies every AlphaModFix transform into one alpha; for example 0.5 and 0.8 give 0.4.
		/// Returns null when the list is null, or when the product is 1 or more or negative.
		/// </summary>
		private static TUIImageAttributes GetBlipAttributes(TBlipTransformList transforms)
		{
			TUIImageAttributes Attr = null;
			if (transforms == null) return Attr;
			double TempAlpha, ExtraAlpha = 1;
			for (int i = 0; i < transforms.Length; i++)
			{
				switch (transforms[i].TransformType)
				{
					case TBlipTransformType.AlphaModFix:
						TempAlpha = ((TAlphaModFixBlipTransform)transforms[i]).Alpha;
						ExtraAlpha *= TempAlpha;
						break;
				}
			}

			if (ExtraAlpha >= 0 && ExtraAlpha < 1) TUIImageAttributes.MakeTransparent(ref Attr, ExtraAlpha);
			return Attr;
		}

		/// <summary>
		/// Returns null for null data; the memory stream is disposed once FromStream returns.
		/// </summary>
		private static TUIImage LoadImage(byte[] data)
		{
			if (data == null) return null;

			using (MemoryStream ms = new MemoryStream(data))
			{
				return TUIImage.FromStream(ms);
			}
		}

		/// <summary>
		/// Maps DrawingML pattern names to hatch styles. Some names share a style, such as dnDiag
		/// and dkDnDiag, or lgGrid and cross, and any unlisted pattern gives Percent90.
		/// </summary>
		private static TUIHatchStyle GetHatchStyle(TDrawingPattern pattern)
		{
			switch (pattern)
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
				case TDrawingPattern.lgGrid: return TUIHatchStyle.Cross;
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
		#region Colors

		/// <summary>
		/// Converts stops to a blend; with invert, order and positions are both reversed, so a stop
		/// at 0.2 lands at 0.8 in the mirrored slot. The given start and end colours are then
		/// passed to EnsureMinimumAndMaximum.
		/// </summary>
		private static TUIColorBlend GetGradientColorBlend(TDrawingGradientStop[] stops, ExcelFile workbook, bool invert, TUIColor startColor, TUIColor endColor)
		{
			TUIColorBlend ret = new TUIColorBlend(stops.Length);
			for (int i = 0; i < stops.Length; i++)
			{
				double pos = invert ? 1 - stops[i].Position : stops[i].Position;
				int ix = invert ? stops.Length - i - 1 : i;
				ret[ix] = new TUIGradientStop(pos, stops[i].Color.ToColor(workbook));
			}

			ret.EnsureMinimumAndMaximum(startColor, endColor);
			return ret;
		}

		/// <summary>
		/// Replaces each pair of neighbouring stops with a square-root ramp over their position
		/// range and joins the ramps. Two stops at 0 and 1 become 256 stops. Blends with fewer than
		/// two stops, or that CanSmoothColorBlend rejects, are returned as they are.
		/// </summary>
		private static TUIColorBlend SmoothColorBlend(TUIColorBlend blend)
		{
			if (blend.Count < 2 || !CanSmoothColorBlend(blend)) return blend;

			int count = 0;
			TUIColorBlend[] t = new TUIColorBlend[blend.Count - 1];
			for (int i = 0; i < t.Length; i++)
			{
				t[i] = GetSqrtColorBlend(blend[i].Color, blend[i + 1].Color, blend[i].Position, blend[i + 1].Position);
				count += t[i].Count;
			}

			TUIColorBlend ret = new TUIColorBlend(count);
			int p = 0;
			for (int i = 0; i < t.Length; i++)
				for (int j = 0; j < t[i].Count; j++)
				{
					ret[p] = t[i][j];
					p++;
				}

			return ret;
		}

		/// <summary>
		/// Allows smoothing for exactly two stops, or for three when the first and last colours are
		/// equal; four or more are never smoothed. SmoothColorBlend calls this only after checking
		/// for at least two stops, so index 2 exists in the three-stop case.
		/// </summary>
		private static bool CanSmoothColorBlend(TUIColorBlend blend)
		{
			if (blend.Count == 2) return true;
			if (blend.Count > 3) return false;
			return blend[0].Color == blend[2].Color;
		}

		/// <summary>
		/// Makes (int)(256 * (endPos - startPos)) stops, so a span of 0.5 gives 128 and a zero span
		/// gives none. Each channel c is mapped to u = 1 - sqrt(1 - c / 255), interpolated linearly
		/// in u, and mapped back with 2u - u², which is the inverse. The ends therefore come back
		/// as their own values, up to truncation. Halfway between 0 and 255 gives u = 0.5 and
		/// (int)(0.75 * 255) = 191.
		/// </summary>
		private static TUIColorBlend GetSqrtColorBlend(TUIColor startColor, TUIColor endColor, double startPos = 0, double endPos = 1)
		{
			//sqrt based gradient like in http://msdn.microsoft.com/en-us/library/ms534015(VS.85).aspx
			//First we change our colors into the a, relative, r'=sqrt(1-r^2)... etc so we can integrate easier.
			TUIColorBlend ret = new TUIColorBlend((int)(256*(endPos - startPos)));

			double a_start = 1 - Math.Sqrt(1 - startColor.A / 255.0);
			double r_start = 1 - Math.Sqrt(1 - startColor.R / 255.0);
			double g_start = 1 - Math.Sqrt(1 - startColor.G / 255.0);
			double b_start = 1 - Math.Sqrt(1 - startColor.B / 255.0);

			double a_end = 1 - Math.Sqrt(1 - endColor.A / 255.0);
			double r_end = 1 - Math.Sqrt(1 - endColor.R / 255.0);
			double g_end = 1 - Math.Sqrt(1 - endColor.G / 255.0);
			double b_end = 1 - Math.Sqrt(1 - endColor.B / 255.0);

			for (int i = 0; i < ret.Count; i++)
			{
				double pos = ret.Count > 1 ? i / (ret.Count - 1.0) : 0;

				double a_t = a_start + pos * (a_end - a_start);
				double r_t = r_start + pos * (r_end - r_start);
				double g_t = g_start + pos * (g_end - g_start);
				double b_t = b_start + pos * (b_end - b_start);

				ret[i] = new TUIGradientStop(startPos + pos*(endPos - startPos), TUIColor.FromArgb((int) ((-a_t * a_t + 2 * a_t) * 0xff), (int)((-r_t * r_t + 2 * r_t) * 0xff), (int)((-g_t * g_t + 2 * g_t) * 0xff), (int)((-b_t * b_t + 2 * b_t) * 0xff)));
			}
			return ret;
		}
		#endregion

		#endregion

		#endregion FillStyles

		#region Outline

		/// <summary>
		/// Outline pen for this instance, with the line shown by default.
		/// </summary>
		internal TUIPen OpenNextPage()
		{
			return IsATrueValue(true);
		}

		internal TUIPen IsATrueValue(bool defaultLine)
		{
			// Uses the instance's workbook, shape, draw operation and zoom; EscapeChar is the
			// zoom.
			return HandleGrouping(Conflict, MemorySet, CraPortTextBox, defaultLine, EscapeChar);
		}

		/// <summary>
		/// Builds the outline pen, or returns null when the line is off or its colour is negative.
		/// The legacy options set colour, width, dashing and arrows, and a DrawingML line, when
		/// present, then overrides cap, join, miter limit and arrows. The pen is disposed if any
		/// setup step throws, and the exception is rethrown.
		/// </summary>
		internal static TUIPen HandleGrouping(ExcelFile workbook, TShapeProperties shapeProps, UntypedExpr drawOp, bool defaultLine, double zoom)
		{
			uint lcid = shapeProps.ShapeOptions.VerifyMatchIs(TShapeOption.lineColor, 0xff000000);
			// Unless the operation is CheckRed, bit 3 of fNoLineDrawDash must be on, with
			// defaultLine as its default.
			if (drawOp.ConfirmMore != GuidSerializer.CheckRed && !shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, defaultLine, 3)) return null;
			double lineWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
			// isFill is false, so a palette index just past the palette gives black rather than a
			// negative colour.
			TUIColor c = GetColor(workbook, shapeProps, lcid, 1, false, out bool isNegative, 0);

			if (drawOp.ConfirmMore != GuidSerializer.CheckRed && isNegative) return null; //if the blip is negative and the op is not over the blip, nothing happens.

			// Non-normal operations use the shadow colour instead of the line colour.
			if (drawOp.ConfirmMore != 0)
			{
				c = GetShadowColor(workbook, shapeProps, drawOp, out isNegative);
				if (isNegative) return null;
			}

			// Width is divided by 12700 and multiplied by zoom; 25400 at zoom 1 gives 2.
			TUIPen LinePen = TUIPen.Create(c, lineWidth / 12700.0 * zoom);
			try
			{
				Genders LineDashingStyle = shapeProps.ShapeOptions[TShapeOption.lineDashing];
				// Dashing is applied only when the option exists and holds a value; otherwise the
				// pen keeps its default style.
				if (LineDashingStyle != null && LineDashingStyle.IsValueType) LinePen.DashStyle = EvenHourDate((TLineDashing)(int)LineDashingStyle.VolumeInfo);
				LinePen.Zoom100 = zoom;

				LinePen.HeadArrow = GetHeadArrow(shapeProps);
				LinePen.TailArrow = GetTailArrow(shapeProps);
				// Defaults used when no DrawingML line is present: flat caps and round joins.
				LinePen.LineCap = TLineCap.Flat;
				LinePen.LineJoin = TLineJoin.Round;

				TShapeLine ShapeLine = shapeProps.ShapeLine;

				if (ShapeLine != null)
				{
					TLineCap lineCap = ShapeLine.GetCap(workbook);
					LinePen.LineCap = lineCap;
					TLineJoin lineJoin = ShapeLine.GetJoin(workbook);
					LinePen.LineJoin = lineJoin;
					// A missing line style and a missing miter value both end as a miter limit of
					// -1.
					double? miterLimit = ShapeLine.LineStyle == null ? -1 : ShapeLine.LineStyle.MiterLim;
					if (miterLimit.HasValue) LinePen.MiterLimit = miterLimit.Value;
					else LinePen.MiterLimit = -1;

					TLineArrow? headArrow = ShapeLine.GetHeadArrow(workbook);
					// A DrawingML line without a head or tail arrow clears the arrow set from the
					// legacy options above.
					if (headArrow.HasValue) LinePen.HeadArrow = headArrow.Value;
					else LinePen.HeadArrow = TLineArrow.None;

					TLineArrow? tailArrow = ShapeLine.GetTailArrow(workbook);
					if (tailArrow.HasValue) LinePen.TailArrow = tailArrow.Value;
					else LinePen.TailArrow = TLineArrow.None;
				}
			}
			catch
			{
				LinePen.Dispose();
				throw;
			}
			return LinePen;
		}

		/// <summary>
		/// No arrow unless the start arrowhead option is set. Length and width default to 1, which
		/// maps to Medium.
		/// </summary>
		private static TLineArrow GetHeadArrow(TShapeProperties shapeProps)
		{
			TArrowStyle start = (TArrowStyle)shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (start != TArrowStyle.None)
			{
				long startLen = shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				long startWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);

				return new TLineArrow(start, GetArrowLen(startLen), GetArrowWidth(startWidth));
			}
			return TLineArrow.None;
		}

		private static TLineArrow GetTailArrow(TShapeProperties shapeProps)
		{
			TArrowStyle end = (TArrowStyle)shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if (end != TArrowStyle.None)
			{
				long endLen = shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				long endWidth = shapeProps.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);

				return new TLineArrow(end, GetArrowLen(endLen), GetArrowWidth(endWidth));
			}
			return TLineArrow.None;
		}

		/// <summary>
		/// 0, 1 and 2 map to Small, Medium and Large; any other value gives Medium. GetArrowWidth
		/// uses the same mapping.
		/// </summary>
		private static TArrowLen GetArrowLen(long value)
		{
			switch (value)
			{
				case 0:
					return TArrowLen.Small;
				case 1:
					return TArrowLen.Medium;
				case 2:
					return TArrowLen.Large;
			}
			return TArrowLen.Medium;
		}

		private static TArrowWidth GetArrowWidth(long value)
		{
			switch (value)
			{
				case 0:
					return TArrowWidth.Small;
				case 1:
					return TArrowWidth.Medium;
				case 2:
					return TArrowWidth.Large;
			}
			return TArrowWidth.Medium;
		}

		/// <summary>
		/// Maps legacy dash types to dash styles; DashSys and DotGEL both give SmallDash, and any
		/// unlisted type, including a plain solid one, gives Solid.
		/// </summary>
		public static TUIDashStyle EvenHourDate(TLineDashing Reporting)
		{
			switch (Reporting)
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
			}

			return TUIDashStyle.Solid;
		}
		#endregion Outline

		#region Transforms
		#region Rects

		/// <summary>
		/// Applies the horizontal flip first and then the vertical one, each mirroring the
		/// rectangle inside bounds; with neither flag set, rect is unchanged.
		/// </summary>
		internal static void RemoveGotos(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				FlipRectH(ref rect, ref bounds);
			}

			if (shapeProps.FlipV)
			{
				FlipRectV(ref rect, ref bounds);
			}
		}

		private static void FlipRectH(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			// Mirrors the left edge so the right edge lands where the left was: bounds 0..100 with
			// X 10 and width 20 gives X 70.
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		/// <summary>
		/// Mirrors a rect vertically inside the bounds.
		/// </summary>
		/// <param name="rect">Rect to mirror.</param>
		/// <param name="bounds">Rect that holds the mirror axis.</param>
		private static void FlipRectV(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			// Bounds from 0 to 50 with Y 5 and height 10 give Y 35.
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}
		#endregion

		#region Points
		/// <summary>
		/// Mirrors the points inside bounds for each flip flag set on the shape, horizontal first;
		/// the array elements are changed in place.
		/// </summary>
		internal static void GetStream(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shapeProps)
		{
			if (shapeProps.FlipH)
			{
				FlipPointsH(ref points, bounds);
			}
			if (shapeProps.FlipV)
			{
				BlobTraffic(ref points, bounds);
			}
		}

		/// <summary>
		/// This flips the points vertically.
		/// </summary>
		/// <param name="points">Points to flip.</param>
		/// <param name="bounds">Rect that holds the mirror axis.</param>
		protected static void BlobTraffic(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// Bounds from 0 to 50 turn Y 10 into 40.
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		private static void FlipPointsH(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// Bounds from 0 to 100 turn X 10 into 90.
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}
		#endregion

		#endregion Transforms
		/// <summary>
		/// Shape type read from the shape stored in MemorySet on each access.
		/// </summary>
		public FlexCel.Core.TShapeType ContentMD5
		{
			get
			{
				return MemorySet.ShapeType;
			}
		}
	}
	#endregion
}
