/*
 * Builds the brushes, pens and flip transforms used to draw shapes. Colors stored as packed 32-bit
 * values are resolved by GetColor. The top byte selects literal RGB, a workbook palette entry, or
 * a modified color. A modified color may read the shape's own fill, line or shadow color again, up
 * to a recursion cap. Legacy shape options become solid, gradient or image-texture brushes through
 * GetCredentials, with GetShadeBlend and MirrorBlend shaping gradients; TFillStyle objects go
 * through GroupEquals instead. A GenericReader instance stores one shape's render context, and its
 * instance methods forward those fields to the static methods.
 */
using System;
using System.IO;
using FlexCel.Core;
#pragma warning disable 108,114,219
namespace FlexCel.Render
{
    /// <summary>
    /// Per-shape render context. The constructor only copies its arguments into the public fields,
    /// and the wrapper methods below pass those fields to the static builders unchanged.
    /// </summary>
    internal class GenericReader
    {
        public GenericReader(StopHost Host, ExcelFile Workbook, TShapeProperties ShapeProps, RedBranch PrintSettings, TUIRectangle Bounds, double Scale, TClippingStyle Clipping)
        {
            Socket = Host;
            ThisSym = Workbook;
            LayoutEnglish = ShapeProps;
            Received = PrintSettings;
            MarshalAs = Bounds;
            Hypotheses = Scale;
            NominalType = Clipping;
        }

        /// <summary>
        /// Host whose GetParent() result is handed to TUITextureBrush.Create for image fills.
        /// </summary>
        public StopHost Socket;
        /// <summary>
        /// Workbook used to resolve palette colors and drawing-style colors.
        /// </summary>
        public ExcelFile ThisSym;
        public TShapeProperties LayoutEnglish;

        /// <summary>
        /// Print settings. Required1 compared with FakeFileSystem.ThingDto decides between full
        /// fills and solid-only drawing, and FrameFunc picks which shadow option replaces colors in
        /// the other modes.
        /// </summary>
        public RedBranch Received;
        /// <summary>
        /// Rectangle that brushes are built over when the instance wrappers are used.
        /// </summary>
        public TUIRectangle MarshalAs;
        public TClippingStyle NominalType;
        /// <summary>
        /// Scale passed to image loading and texture transforms; it multiplies image offsets and
        /// non-picture tiling.
        /// </summary>
        public double Hypotheses;

        /// <summary>
        /// Resolves the packed color, then replaces its alpha when Opacity is below 1. For example,
        /// 0.5 gives Math.Round(127.5) = 128, because banker's rounding picks the even value. An
        /// Opacity of 1 or more keeps whatever alpha GetColor produced.
        /// </summary>
        private static TUIColor GetColorWithOpacity(ExcelFile Workbook, TShapeProperties sp, uint FQBN_Color, double Opacity, bool AllowZeroOpacity, out bool systemColor, int recursivelvl)
        {
            TUIColor Result = GetColor(Workbook, sp, FQBN_Color, AllowZeroOpacity, out systemColor, recursivelvl);
            if (Opacity < 1)
            {
                int a = (int)Math.Round(Opacity * 255);
                return TUIColor.FromArgb(a, (int)Result.R, (int)Result.G, (int)Result.B);
            }

            return Result;
        }

        /// <summary>
        /// Dispatches on the top byte of the packed value, testing bits in the order 0x01, 0x08,
        /// 0x10. A value with both 0x01 and 0x10 set is therefore read as plain RGB. Both RGB paths
        /// take red from the lowest byte and blue from the third byte. systemColor is reset first,
        /// so only the palette overflow case reports true.
        /// </summary>
        private static TUIColor GetColor(ExcelFile Workbook, TShapeProperties sp, uint FQBN_Color, bool AllowZeroOpacity, out bool systemColor, int recursivelvl)
        {
            systemColor = false;
            // For example, 0x08000009 gives type 8 and a palette index of 9 - 7 = 2.
            int type = (int)((FQBN_Color & 0xFF000000) >> 24);
            if ((type & 0x01) != 0)
            {
                return TUIColor.FromArgb((int)(FQBN_Color & 0xFF), (int)((FQBN_Color & 0xFF00) >> 8), (int)((FQBN_Color & 0xFF0000) >> 16));
            }
            else if ((type & 0x08) != 0)
            {
                int paletteCount = Workbook.ColorPaletteCount;
                // Valid indices run from 1 to paletteCount. A low word of 8 gives index 1, the
                // first palette entry, and low words up to 7 fall through to the fallbacks.
                int idx = (int)(FQBN_Color & 0xFFFF) - 7;
                if (idx > 0 && idx <= paletteCount) return Workbook.GetColorPalette(idx);

                // One past the palette end is accepted only when AllowZeroOpacity is set. It is
                // flagged as a system color and returned as opaque black, so callers can bail out
                // on the flag.
                if (idx == paletteCount + 1 && AllowZeroOpacity)
                {
                    systemColor = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }

                // Any other out-of-range index becomes white when AllowZeroOpacity is set and
                // black otherwise; pens pass false and so get black.
                if (AllowZeroOpacity) return Colors.White;
                return Colors.Black;
            }
            else if ((type & 0x10) != 0)
            {
                return GetModifiedColor(Workbook, sp, FQBN_Color, recursivelvl);
            }
            
            //0x00 && 0x02 and 0x04 (schemeColor)
            return TUIColor.FromArgb((int)(FQBN_Color & 0xFF), (int)((FQBN_Color & 0xFF00) >> 8), (int)((FQBN_Color & 0xFF0000) >> 16));
        }

        /// <summary>
        /// Maps codes 0 through 19 to fixed SpecialType colors. Code 20, negative values and
        /// anything above 20 all yield TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSystemColor(long color)
        {
            if (color >= 0 && color <= 20)
            {
                switch ((int)color)
                {
                    case 0:
                        return SpecialType.Polygons;
                    case 1:
                        return SpecialType.SelectionPath;
                    case 2:
                        return SpecialType.Columns;
                    case 3:
                        return SpecialType.OnFailure;
                    case 4:
                        return SpecialType.ExtentWidth;
                    case 5:
                        return SpecialType.Counter;
                    case 6:
                        return SpecialType.WorkersHandler;
                    case 7:
                        return SpecialType.Precedence;
                    case 8:
                        return SpecialType.MsDateUtc;
                    case 9:
                        return SpecialType.MessageVersion;
                    case 10:
                        return SpecialType.HttpEndPoint;
                    case 11:
                        return SpecialType.FontSize;
                    case 12:
                        return SpecialType.CanvasSize;
                    case 13:
                        return SpecialType.CodeEditor;
                    case 14:
                        return SpecialType.Thumbnail;
                    case 15:
                        return SpecialType.WordWrap;
                    case 16:
                        return SpecialType.Subdomain;
                    case 17:
                        return SpecialType.UtcNow;
                    case 18:
                        return SpecialType.Declaration;
                    case 19:
                        return SpecialType.SelectedFolder;
                    case 20:
                        return TUIColor.Empty;
                }
            }

            return TUIColor.Empty;
        }

        /// <summary>
        /// Saturating add onto one channel: 200 + 100 gives 255 rather than 300, and 30 - 50 gives
        /// 0.
        /// </summary>
        private static int ClampAdd(int Value, int Delta)
        {
            int result = Value + Delta;
            if (result < 0) result = 0;
            if (result > 255) result = 255;
            return result;
        }

        /// <summary>
        /// Adds the same delta to R, G and B with clamping, while alpha is kept as is.
        /// </summary>
        private static TUIColor AddBrightness(TUIColor Color, int Delta)
        {
            return TUIColor.FromArgb((int)Color.A, ClampAdd(Color.R, Delta), ClampAdd(Color.G, Delta), ClampAdd(Color.B, Delta));
        }

        /// <summary>
        /// Per-channel clamped add, used by the gray-difference operation where each delta is the
        /// negated channel.
        /// </summary>
        private static TUIColor AddPerChannel(TUIColor Color, int DeltaR, int DeltaG, int DeltaB)
        {
            return TUIColor.FromArgb((int)Color.A, ClampAdd(Color.R, DeltaR), ClampAdd(Color.G, DeltaG), ClampAdd(Color.B, DeltaB));
        }

        /// <summary>
        /// Multiplies and truncates toward zero, then clamps to 0..255: 200 * 0.5 gives 100, and
        /// 255 * 1.2 clamps to 255.
        /// </summary>
        private static int ScaleChannel(int Value, double amount)
        {
            int result = (int)(Value * amount);
            if (result < 0) return 0;
            if (result > 255) return 255;
            return result;
        }

        /// <summary>
        /// Scales each channel toward black. An amount of 0.6 turns R = 200 into 120, and an amount
        /// of 1 leaves the color unchanged.
        /// </summary>
        private static TUIColor Darken(TUIColor Color, double amount)
        {
            return TUIColor.FromArgb((int)Color.A, ScaleChannel(Color.R, amount), ScaleChannel(Color.G, amount), ScaleChannel(Color.B, amount));
        }

        /// <summary>
        /// Scales each channel's distance from white rather than the channel itself. With amount
        /// 0.6 and R = 100, the distance 155 becomes 93, giving 255 - 93 = 162. Smaller amounts
        /// lighten more, and 0 gives white.
        /// </summary>
        private static TUIColor Lighten(TUIColor Color, double amount)
        {
            return TUIColor.FromArgb((int)Color.A, 255 - ScaleChannel(255 - Color.R, amount), 255 - ScaleChannel(255 - Color.G, amount), 255 - ScaleChannel(255 - Color.B, amount));
        }

        /// <summary>
        /// Builds a color from a base color and an operation packed into one value. The low byte
        /// picks the base, bits 16-23 give a level called bright, the 0xF00 nibble picks an
        /// operation, and bits 0x4000 and 0x2000 apply final flips. Nested lookups pass
        /// recursivelvl + 1. A shape whose fill refers back to its own fill therefore recurses
        /// until the level exceeds 20 and ends with TUIColor.Empty.
        /// </summary>
        private static TUIColor GetModifiedColor(ExcelFile Workbook, TShapeProperties MainShape, long Color, int recursivelvl)
        {
            if (recursivelvl > 20) return TUIColor.Empty;
            if (Color <= 20) return GetSystemColor(Color);

            TUIColor result = TUIColor.Empty;
            // The base starts as Empty, or as gray when bit 0x8000 is set. Low-byte selectors that
            // find no matching case keep this base.
            if ((Color & 0x8000) != 0) result = Colors.Gray;

            // bright feeds every operation below as both a level (0-255) and a factor (bright /
            // 255.0).
            int bright = (int)(Color & 0xFF0000) >> 16;

            long modif = Color & 0xFF;
            // Low bytes 0xF0 to 0xFF select where the base comes from: fill, line or shadow colors
            // of the same shape, each read with its matching opacity, or a literal RGB for 0xFF.
            if (modif >= 0xF0 && modif <= 0xFF)
            {
                switch ((int)(modif - 0xF0))
                {
                    case (0):
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out _, recursivelvl + 1);
                        break;
                    case (1):
                        // Selector 0xF1 reads the fNoLineDrawDash option, defaulting to true. When
                        // it reads false, the fill color is used; otherwise the line color is
                        // used, defaulting to gray.
                        if (!MainShape.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out _, recursivelvl + 1);
                        else result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.lineColor, Colors.Gray.ARGB), MainShape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out _, recursivelvl + 1);
                        break;
                    case (2):
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.lineColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out _, recursivelvl + 1);
                        break;
                    case (3):
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out _, recursivelvl + 1);
                        break;

                    case (4):
                        // Selector 0xF4 leaves the base as set above, either Empty or gray.
                        break;

                    case (5):
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out _, recursivelvl + 1);
                        break;
                    case (6):
                        // The line back color is read at full opacity, since no opacity option is
                        // consulted for it.
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out _, recursivelvl + 1);
                        break;

                    case (7):
                        result = GetColorWithOpacity(Workbook, MainShape, (uint)MainShape.ShapeOptions.AsLong(TShapeOption.fillColor, 0), MainShape.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out _, recursivelvl + 1);
                        break;

                    case (0xF):
                        // Selector 0xFF takes red from bits 8-15, green from bits 16-23 and blue
                        // from bits 24-31 of the value itself. These overlap bright and the
                        // operation bits, which still apply afterwards.
                        result = TUIColor.FromArgb((int)((Color & 0xFF00) >> 8), (int)((Color & 0xFF0000) >> 16), (int)((Color & 0xFF000000) >> 24));
                        break;
                }

            }

            // The 0xF00 nibble chooses the operation applied to the base: 1 darken, 2 lighten, 3
            // add, 4 subtract, 5 take each channel from a gray of level bright, 6 threshold each
            // channel to 0 or 255. Any other value leaves the base unchanged.
            modif = Color & 0xF00;
            // Worked example: bright 128 gives the factor 0.502, so Darken turns R = 200 into 100
            // and Lighten turns R = 55 into 155.
            if (modif == 0x100) result = Darken(result, bright / 255.0);
            else if (modif == 0x200) result = Lighten(result, bright / 255.0);
            else if (modif == 0x300) result = AddBrightness(result, bright);
            else if (modif == 0x400) result = AddBrightness(result, -bright);
            else if (modif == 0x500) result = AddPerChannel(TUIColor.FromArgb(bright, bright, bright), -result.R, -result.G, -result.B);
            else if (modif == 0x600)
            {
                // A channel equal to bright counts as above the threshold: with bright 128, 127
                // becomes 0 and 128 becomes 255.
                int mr = (result.R < bright) ? 0 : 255;
                int mg = (result.G < bright) ? 0 : 255;
                int mb = (result.B < bright) ? 0 : 255;

                result = TUIColor.FromArgb(result.A, mr, mg, mb);
            }

            // XOR with 0x80 flips the top bit of each channel, so 0x10 becomes 0x90. When both
            // flags are set, this runs before the inversion below.
            if ((Color & 0x4000) != 0) result = TUIColor.FromArgb(result.R ^ 0x80, result.G ^ 0x80, result.B ^ 0x80);
            // Inverts each channel (255 - c), so a channel of 30 becomes 225.
            if ((Color & 0x2000) != 0) result = TUIColor.FromArgb(255 - result.R, 255 - result.G, 255 - result.B);

            return result;
        }

        /// <summary>
        /// True when print settings ask for the full-fill mode, or whenever the caller is not
        /// filling a shape.
        /// </summary>
        protected bool EveryNSessions(bool FillShape)
        {
            return Received.Required1 == FakeFileSystem.ThingDto || !FillShape;
        }

        // changes each 'start & end' stop to have a mirror copy at the end, so that the color interpolation 'bounces' over the center
        // of each gradient
        private static TUIColorBlend MirrorBlend(TUIColorBlend CB, double Center)
        {
            // n stops become 2n - 1 stops. Slot n - 1 is written by both assignments on the last
            // pass, with the same value, because the outer stop positions collapse onto Center.
            // Example: stops A at 0 and B at 1 with Center 0.5 give B at 0, A at 0.5 and B at 1.
            int n = CB.Count;
            TUIColorBlend result = new TUIColorBlend(n * 2 - 1);

            for (int i = 0; i < n; i++)
            {
                result[i] = new TUIGradientStop((1-CB[n - i - 1].Position) * Center, CB[n - 1 - i].Color);
                result[2 * n - 2 - i] = new TUIGradientStop(Center + CB[n - i - 1].Position * (1 - Center), CB[n - 1 - i].Color);
            }

            return result;
        }

        /// <summary>
        /// Reads stops from the fillShadeColors option bytes: a 6-byte header, then one 8-byte
        /// record per stop. Each record holds the packed color at its offset and a position from
        /// the UInt16 at offset 5. The returned blend is in reverse record order.
        /// </summary>
        private static TUIColorBlend GetShadeBlend(ExcelFile Workbook, TShapeProperties sp, byte[] fillShadeColors, double minOpacity, double maxOpacity, double focus, bool GoesUp, TUIColor Bound1, TUIColor Bound2)
        {
            // Trailing bytes that don't fill a whole record are ignored. For example, a 27-byte
            // array gives (27 - 6) / 8 = 2 stops.
            int count = (fillShadeColors.Length - 6) / 8;
            TUIColorBlend result = new TUIColorBlend(count);
            int pos = 6;
            for (int i = 0; i < count; i++)
            {
                bool syscolor;
                // Opacity runs linearly from maxOpacity at the first record to minOpacity at the
                // last; three records from 1 to 0.5 give 1, 0.75 and 0.5. With one record, the
                // step is 0/0 and yields NaN, which fails the Opacity < 1 test, so that color
                // keeps its own alpha.
                TUIColor color = GetColorWithOpacity(Workbook, sp, BitConverter.ToUInt32(fillShadeColors, pos), maxOpacity + (minOpacity - maxOpacity) * i / (count - 1d), true, out syscolor, 0);

                // The stored value is read as a fraction of 256 and mirrored, so a raw 64 gives 1
                // - 0.25 = 0.75. Storing at count - 1 - i lines the reversed positions back up in
                // order.
                double scale = 1 - (BitConverter.ToUInt16(fillShadeColors, pos + 5) / 256.0);
                result[count - 1 - i] = new TUIGradientStop(scale, color);

                pos += 8;
            }

            // The bounds are passed as (back color, fore color) by every caller. Inversion for
            // swapped colors and mirroring around focus only happen after that.
            result.EnsureMinimumAndMaximum(Bound1, Bound2);
            if (GoesUp) result.InvertColorBlend();
            // Mirroring applies only when focus is strictly between 0 and 1, so focus 0 and focus
            // 1 keep a one-directional blend.
            if (focus > 0 && focus < 1) result = MirrorBlend(result, focus);

            return result;
        }

        /// <summary>
        /// Builds a gradient brush from legacy fill options. It returns null when the fill area has
        /// no positive width and height.
        /// </summary>
        internal static TUIBrush ValidateMinute(ExcelFile Workbook, TShapeProperties sp, TUIRectangle Dest2, TFillType FillType)
        {
            TUIRectangle rect = Dest2;

            // When the fNoFillHitTest option reads true, the explicit fill rectangle from the
            // options replaces Dest2. Its coordinates default to 0, so missing values produce an
            // empty rectangle and a null brush.
            if (sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                rect = TUIRectangle.FromLTRB(sp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    sp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    sp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    sp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }

            if (rect.Width <= 0 || rect.Height <= 0) return null;

            /****************/
            /* Color reading*/
            /****************/
            bool syscolor;
            double OpacityD = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // Both colors default to 0xFFFFFFFF through ValidateUser, and the systemColor flag is
            // ignored for gradients.
            TUIColor Color1D = GetColorWithOpacity(Workbook, sp, sp.ShapeOptions.ValidateUser(TShapeOption.fillColor, 0xFFFFFFFF), OpacityD, true, out syscolor, 0);

            double OpacityF = sp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor Color2D = GetColorWithOpacity(Workbook, sp, sp.ShapeOptions.ValidateUser(TShapeOption.fillBackColor, 0xFFFFFFFF), OpacityF, true, out syscolor, 0);

            //Just gradient
            double angle = sp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angle <= -360) angle += 360;
            while (angle >= 360) angle -= 360;

            // Focus is clamped to -100..100. Negative values add 100 and swap the colors, and the
            // result becomes 1 - focus/100. For example, 50 gives 0.5, -30 gives 0.3 swapped, and
            // 100 gives 0.
            double focus = sp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool SwapColors = false;
            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;
            if (focus < 0)
            {
                focus += 100;
                SwapColors = true;
            }
            focus = 1 - focus / 100;
            // A result of exactly 1, coming from focus 0 or -100, becomes 0 with the swap toggled.
            // So 0 ends up swapped and -100 ends up unswapped.
            if (focus == 1) { focus = 0; SwapColors = !SwapColors; }

            // Negative angles are shifted by 180, so -45 becomes 135. To keep the same visual
            // order, colors are swapped again when a mirrored focus will be used.
            if (angle < 0)
            {
                angle += 180;

                if (focus > 0 && focus < 1) SwapColors = !SwapColors;
            }

            // Opacities travel with their colors here, which matters because GetShadeBlend uses
            // OpacityD and OpacityF as its opacity range.
            if (SwapColors) SwapColorAndOpacity(ref OpacityD, ref Color1D, ref OpacityF, ref Color2D);

            byte[] fillShadeColors = sp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);

            // Passed as the last argument to TUILinearGradientBrush.Create for every linear shade.
            const bool invert = true;
            switch (FillType)
            {
                case TFillType.ShadeShape:
                    // Shape shading puts Color1D at the center and Color2D at the edge. Without
                    // explicit stops, the bell curve uses 1 - focus, not focus as in the linear
                    // case.
                    TUIPathGradientBrush PH = TUIPathGradientBrush.WriteAclRoles(rect);
                    PH.CenterColor = Color1D;
                    PH.SurroundColor = Color2D;

                    if (fillShadeColors != null && fillShadeColors.Length > 0)
                    {
                        PH.InterpolationColors = GetShadeBlend(Workbook, sp, fillShadeColors, OpacityD, OpacityF, focus, SwapColors, Color2D, Color1D);
                    }
                    else
                        PH.SetSigmaBellShape(1 - focus);
                    return PH;

                case TFillType.ShadeCenter:
                    TUIPathGradientBrush Path = TUIPathGradientBrush.WriteAclRoles(rect);
                    Path.CenterColor = Color1D;
                    Path.SurroundColor = Color2D;
                    double Scale1 = sp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                    double Scale2 = sp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);

                    // The center point is placed with fractions of Dest2, not of the fill
                    // rectangle. Values of 0.5 and 0.5 put it in the middle of Dest2, and the
                    // defaults of 0 put it at the top-left corner.
                    Path.CenterPoint = new TPointF(Dest2.Left + Scale1 * Dest2.Width, Dest2.Top + Scale2 * Dest2.Height);
                    if (fillShadeColors != null && fillShadeColors.Length > 0)
                    {
                        Path.InterpolationColors = GetShadeBlend(Workbook, sp, fillShadeColors, OpacityD, OpacityF, focus, SwapColors, Color2D, Color1D);
                    }
                    else
                        Path.SetSigmaBellShape(1 - focus);

                    return Path;

                default:
                    // Every fill type not handled above, including Shade, ShadeScale and
                    // ShadeTitle, becomes a linear gradient drawn at -angle - 90 degrees. A
                    // normalized angle of 0 gives -90.
                    TUILinearGradientBrush LGB = TUILinearGradientBrush.Create(rect, Color1D, Color2D, -angle - 90, invert);
                    if (fillShadeColors != null && fillShadeColors.Length > 0)
                    {
                        LGB.InterpolationColors = GetShadeBlend(Workbook, sp, fillShadeColors, OpacityD, OpacityF, focus, SwapColors, Color2D, Color1D);
                    }
                    else
                        LGB.SetSigmaBellShape(focus);

                    return LGB;
            }
        }

        /// <summary>
        /// Swaps colors and opacities as pairs, so each opacity stays with its own color.
        /// </summary>
        private static void SwapColorAndOpacity(ref double OpacityD, ref TUIColor Color1D, ref double OpacityF, ref TUIColor Color2D)
        {
            TUIColor tc = Color1D;
            Color1D = Color2D;
            Color2D = tc;

            double d = OpacityF;
            OpacityF = OpacityD;
            OpacityD = d;
        }

        /// <summary>
        /// Instance wrapper that loads the shape's fill image using the stored workbook, shape and
        /// scale.
        /// </summary>
        internal TUIImage AppendRules(TFillType FillType, out TUIImageAttributes Atributes, out double DX, out double DY)
        {
            return IsReadOnly(ThisSym, LayoutEnglish, FillType, out Atributes, out DX, out DY, Hypotheses);
        }

        /// <summary>
        /// Loads the fill image stream produced by the shape properties. The stream is disposed
        /// when the method returns, on every path. A null stream means no image and gives null,
        /// with Atributes, DX and DY left as Concatenate set them.
        /// </summary>
        internal static TUIImage IsReadOnly(ExcelFile Workbook, TShapeProperties sp, TFillType FillType, out TUIImageAttributes Atributes, out double DX, out double DY, double Scale)
        {
            using (Stream MS = sp.Concatenate(Workbook, FillType, out Atributes, out DX, out DY))
            {
                if (MS == null) return null;

                TUIImage Result = TUIImage.FromStream(MS);

                // The offsets from the shape are scaled first. If either one is zero after
                // scaling, both are replaced by the image's size in points.
                DY *= Scale;
                DX *= Scale;
                if (DX == 0 || DY == 0)
                {
                    DX = Result.WidthInPoints;
                    DY = Result.HeightInPoints;
                }

                /*************************/
                /* color and brightness. */
                /*************************/
                double opacity = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                // Pattern fills recolor the image with the back and fore colors, both read with
                // the fill opacity. Other fills are only made partly transparent, and only when
                // opacity is below 1.
                if (FillType == TFillType.Pattern)
                {
                    bool syscolor;
                    TUIColor CBack = GetColorWithOpacity(Workbook, sp, sp.ShapeOptions.ValidateUser(TShapeOption.fillBackColor, 0xFFFFFFFF), opacity, true, out syscolor, 0);
                    TUIColor Cfore = GetColorWithOpacity(Workbook, sp, sp.ShapeOptions.ValidateUser(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out syscolor, 0);
                    TUIImageAttributes.ColorImage(ref Atributes, CBack, Cfore);
                }
                else if (opacity < 1)
                    TUIImageAttributes.MakeTransparent(ref Atributes, opacity);

                return Result;
            }
        }

        /// <summary>
        /// Builds a texture brush from the shape's fill image. The source image, the
        /// attribute-applied copy and the attributes are all disposed before returning.
        /// </summary>
        internal static TUIBrush OnPostShutdown(StopHost baseReader, ExcelFile Workbook, TShapeProperties sp, TFillType FillType, TUIRectangle OldBorder, double Scale)
        {
            double OffsetX, OffsetY;
            // Starts as null so the finally block can test it even when IsReadOnly throws before
            // setting it.
            TUIImageAttributes Atributes = null;
            try
            {
                using (TUIImage SourceBmp = IsReadOnly(Workbook, sp, FillType, out Atributes, out OffsetX, out OffsetY, Scale))
                {
                    if (SourceBmp == null) return null;
                    using (TUIImage FinalBmp = SourceBmp.ReadBlob(Atributes))
                    {
                        // OldBorder is only read here, so the caller's rectangle is not changed.
                        double[] transf = TestOneMaxKey(FillType, ref OldBorder, Scale, FinalBmp);

                        return TUITextureBrush.Create(FinalBmp, transf, baseReader.GetParent());
                    }
                }
            }
            finally
            {
                if (Atributes != null) Atributes.Dispose();
            }
        }

        /// <summary>
        /// Returns six transform values: indices 0 and 3 hold the x and y scale, 1 and 2 stay zero,
        /// and 4 and 5 hold the rectangle's top-left corner. Pictures are stretched to fit, so a
        /// 200-wide rectangle over a 100-wide bitmap gives an x scale of 2. Other fill types use
        /// Scale, and a picture with a zero dimension uses 1.
        /// </summary>
        public static double[] TestOneMaxKey(TFillType FillType, ref TUIRectangle rect, double Scale, TUIImage FinalBmp)
        {
            double[] transf = new double[6];
            transf[4] = rect.Left; transf[5] = rect.Top;
            if (FillType == TFillType.Picture && FinalBmp.Width > 0 && FinalBmp.Height > 0 && rect.Height > 0 && rect.Width > 0)
            {
                transf[0] = rect.Width / FinalBmp.Width; transf[3] = rect.Height / FinalBmp.Height;
            }
            else if (FillType != TFillType.Picture)
            {
                transf[0] = Scale;
                transf[3] = Scale;
            }
            else
            {
                transf[0] = 1; transf[3] = 1;
            }
            return transf;
        }

        /// <summary>
        /// Builds a solid brush from the fill color. It returns null when a color can only be
        /// resolved as a system color or when the mode asks for no fill.
        /// </summary>
        internal static TUIBrush DeleteList(ExcelFile Workbook, TShapeProperties sp, RedBranch PrintSettings, Placemark ColorMode)
        {
            double opacity = sp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool systemColor;
            TUIColor Color = GetColorWithOpacity(Workbook, sp, sp.ShapeOptions.ValidateUser(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out systemColor, 0);

            // Outside the full-fill mode, a system color is left to another drawing path.
            if (PrintSettings.Required1 != FakeFileSystem.ThingDto && systemColor)
            {
                return null; //Will use shape chain instead since this might not be accurate enough.
            }

            // Outside the full-fill mode, the fill color is replaced by the shadow color, or by
            // the shadow highlight when FrameFunc is above 1. Either defaults to 0x808080 and uses
            // the shadow opacity.
            if (PrintSettings.Required1 != FakeFileSystem.ThingDto)
            {
                TShapeOption prop = (PrintSettings.FrameFunc <= 1) ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                Color = GetColorWithOpacity(Workbook, sp, (uint)sp.ShapeOptions.AsLong(prop, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out systemColor, 0);
                if (systemColor) return null;

            }

            // Only the listed modes change the color; any other Placemark value keeps it. Lighten
            // 0.6 is stronger than 0.8, and Darken 0.6 is stronger than 0.8. For example, R = 100
            // becomes 162 or 131 when lightened, and 60 or 80 when darkened.
            switch (ColorMode)
            {
                case Placemark.UsedNamespaces:
                    break;

                case Placemark.XmlNamespace:
                    return null;

                case Placemark.SentAsyncs:
                    Color = Lighten(Color, 0.6);
                    break;

                case Placemark.HashCodeMethod:
                    Color = Lighten(Color, 0.8);
                    break;

                case Placemark.Recurse:
                    Color = Darken(Color, 0.6);
                    break;

                case Placemark.InstanceField:
                    Color = Darken(Color, 0.8);
                    break;
            }


            return TUISolidBrush.Create(Color);
        }

        /// <summary>
        /// Brush for a shape outline area: it does not fill, and uses the mode that leaves colors
        /// unchanged.
        /// </summary>
        internal TUIBrush TestUnsetArray()
        {
            return MakeArc(false);
        }

        internal TUIBrush MakeArc(bool FillShape)
        {
            return TokenFromBson(FillShape, Placemark.UsedNamespaces);
        }

        /// <summary>
        /// Instance wrapper that passes every stored context field to GetCredentials.
        /// </summary>
        internal TUIBrush TokenFromBson(bool FillShape, Placemark ColorMode)
        {
            return GetCredentials(Socket, ThisSym, MarshalAs, LayoutEnglish, Received, Hypotheses, FillShape, ColorMode);
        }

        /// <summary>
        /// Chooses the brush for a shape from its options. It returns null when there are no
        /// options or when filling is switched off.
        /// </summary>
        protected static TUIBrush GetCredentials(StopHost baseReader, ExcelFile Workbook, TUIRectangle MyRectangles, TShapeProperties sp, RedBranch PrintSettings, double ProgressScale, bool FillShape, Placemark ColorMode)
        {
            if (sp.ShapeOptions == null) return null;

            // Parses as ThingDto || (IfRequired && !FillShape). In those cases, the fNoFillHitTest
            // option, defaulting to !FillShape, must read true or no brush is made.
            if (PrintSettings.Required1 == FakeFileSystem.ThingDto || PrintSettings.Required1 == FakeFileSystem.IfRequired && !FillShape)
            {
                if (!sp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, (!FillShape), 4)) return null;
            }

            if (PrintSettings.Required1 == FakeFileSystem.ThingDto)
            {
                // Only the full-fill mode honors the fill type, which defaults to Solid. Image
                // types go to texture brushes and shade types to gradients; all other types and
                // modes fall through to a solid brush.
                int type = sp.ShapeOptions.AsInt32(TShapeOption.fillType, (int)TFillType.Solid);
                switch ((TFillType)type)
                {
                    case TFillType.Pattern:
                    case TFillType.Texture:
                    case TFillType.Picture:
                        return OnPostShutdown(baseReader, Workbook, sp, (TFillType)type, MyRectangles, ProgressScale);

                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return ValidateMinute(Workbook, sp, MyRectangles, (TFillType)type);

                }
            }

            return DeleteList(Workbook, sp, PrintSettings, ColorMode);
        }

        /// <summary>
        /// Builds a brush from a TFillStyle object rather than from legacy options. NoFill, Group
        /// and unknown styles give null.
        /// </summary>
        public static TUIBrush GroupEquals(TUIRectangle MyRect, StopHost BaseReader, ExcelFile Workbook, TFillStyle FS, double Scale)
        {
            if (FS == null) return null;
            switch (FS.FillStyleType)
            {
                case (TFillStyleType.NoFill):
                    return null;

                case (TFillStyleType.Solid):
                    return TUISolidBrush.Create(((TSolidFill)FS).Color.ToColor(Workbook));

                case (TFillStyleType.Gradient):
                    TGradientFill gradient = (TGradientFill)FS;

                    var lgradient = gradient.GradientDef as TDrawingLinearGradient;
                    var colors = gradient.GradientStops;

                    // A gradient without stops gives no brush. A linear gradient with one stop
                    // uses that color at both ends.
                    if (colors == null || colors.Length < 1) return null;

                    if (lgradient != null)
                    {
                        var start = colors[0].Color.ToColor(Workbook);
                        var end = colors[colors.Length - 1].Color.ToColor(Workbook);

                        var res = TUILinearGradientBrush.Create(MyRect, start, end, lgradient.Angle, gradient.RotateWithShape);
                        // Two stops are fully described by the start and end colors, so explicit
                        // interpolation is only added for three or more.
                        if (colors.Length > 2)
                        {
                            res.InterpolationColors = GetGradientBlend(colors, Workbook, false);
                        }
                        return res;
                    }

                    // Non-linear gradients become path gradients, with the stops reversed in both
                    // order and position.
                    var path = TUIPathGradientBrush.WriteAclRoles(MyRect);
                    path.InterpolationColors = GetGradientBlend(colors, Workbook, true);

                    return path;
                case (TFillStyleType.Blip):
                    TBlipFill BlipF = (TBlipFill)FS;
                    using (TUIImage SourceBmp = ImageFromBytes(BlipF.Blip.PictureData)) 
                    {
                        if (SourceBmp == null) return null;

                        TFillType type = TFillType.Picture;
                        // Blip fills always use the Picture transform, so the image is stretched
                        // over MyRect.
                        double[] transf = TestOneMaxKey(type, ref MyRect, Scale, SourceBmp);
                        return TUITextureBrush.Create(SourceBmp, transf, BaseReader.GetParent());
                    }

                case (TFillStyleType.Pattern):
                    TPatternFill pf = (TPatternFill)FS;
                    return TUIHatchBrush.Create(GetHatchStyle(pf.Pattern), pf.FgColor.ToColor(Workbook), pf.BgColor.ToColor(Workbook));

                case (TFillStyleType.Group):
                    return null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// A null byte array gives null. The memory stream is disposed once the image has been
        /// loaded.
        /// </summary>
        private static TUIImage ImageFromBytes(byte[] Picture)
        {
            if (Picture == null) return null;
            using (MemoryStream ms = new MemoryStream(Picture))
            {
                return TUIImage.FromStream(ms);
            }
        }

        /// <summary>
        /// Maps drawing patterns to hatch styles. Several patterns share one style, and any
        /// unlisted pattern becomes Percent90.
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
        /// Copies the stops into a blend. When ReverseGrad is set, each position p becomes 1 - p
        /// and the slot index is mirrored. Stops at 0, 0.3 and 1 then land as the last stop at 0,
        /// the middle one at 0.7 and the first at 1, still in ascending order.
        /// </summary>
        private static TUIColorBlend GetGradientBlend(TDrawingGradientStop[] Colors, ExcelFile Workbook, bool ReverseGrad)
        {
            TUIColorBlend Result = new TUIColorBlend(Colors.Length);
            for (int i = 0; i < Colors.Length; i++) //Colors go from 0 (originally at angle 0) to 1 (at angle 360)
            {
                double Position = ReverseGrad ? 1 - Colors[i].Position : Colors[i].Position;
                int pn = ReverseGrad ? Colors.Length - i - 1 : i;

                Result[pn] = new TUIGradientStop(Position, Colors[i].Color.ToColor(Workbook));
            }

            return Result;
        }

        /// <summary>
        /// Pen for the stored shape with line drawing on by default.
        /// </summary>
        internal TUIPen GenerateCode()
        {
            return CheckResult(true);
        }

        internal TUIPen CheckResult(bool DefaultLine)
        {
            return ReleaseHandle(ThisSym, LayoutEnglish, Received, DefaultLine);
        }

        /// <summary>
        /// Builds the outline pen. It returns null when the line is switched off outside full-fill
        /// mode, or when a system color would be needed.
        /// </summary>
        internal static TUIPen ReleaseHandle(ExcelFile Workbook, TShapeProperties sp, RedBranch PrintSettings, bool DefaultLine)
        {

            // The default 0xFF000000 has bit 0x01 set in its top byte, so GetColor reads it as RGB
            // 0,0,0, which is black.
            uint color = sp.ShapeOptions.ValidateUser(TShapeOption.lineColor, 0xFF000000);
            if (PrintSettings.Required1 != FakeFileSystem.ThingDto && !sp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, DefaultLine, 3)) return null; //Not supported yet.
            // The width is divided by 12700 below, so the default 9525 gives a 0.75-wide pen.
            double DX = sp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

            bool syscolor;
            // AllowZeroOpacity is false for lines, so out-of-range palette indices give black and
            // never set the system flag.
            TUIColor Color = GetColorWithOpacity(Workbook, sp, color, 1, false, out syscolor, 0);
            if (PrintSettings.Required1 != FakeFileSystem.ThingDto && syscolor)
            {
                return null; //Will use shape chain instead since this might not be accurate enough.
            }

            // Outside full-fill mode, the line takes the same shadow or highlight color that
            // DeleteList uses for fills.
            if (PrintSettings.Required1 != FakeFileSystem.ThingDto)
            {
                TShapeOption prop = (PrintSettings.FrameFunc <= 1) ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                Color = GetColorWithOpacity(Workbook, sp, (uint)sp.ShapeOptions.AsLong(prop, 0x808080), sp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out syscolor, 0);
                if (syscolor)
                {
                    return null; //Will use shape chain instead since this might not be accurate enough.
                }

            }

            TUIPen Result = TUIPen.Create(Color, DX / 12700);

            // If reading the dash option throws, the new pen is disposed before the exception is
            // rethrown, so the caller never receives a half-configured pen.
            try 
            {
                HandlerImpl DV = sp.ShapeOptions[TShapeOption.lineDashing];
                if (DV != null && DV.TestDatabase)
                {
                    // The Sys and GEL variants of a dash fold into one style, and the long
                    // variants map to the same styles as the short ones. Unlisted values keep the
                    // pen's default dash style.
                    switch ((TLineDashing)(int)DV.NodeView)
                    {
                        case ((TLineDashing.DashDotDotSys)):
                            Result.DashStyle = TUIDashStyle.DashDotDot;
                            break;
                        case ((TLineDashing.DashDotSys)):
                        case ((TLineDashing.DashDotGEL)):
                            Result.DashStyle = TUIDashStyle.DashDot;
                            break;
                        case ((TLineDashing.DashSys)):
                        case ((TLineDashing.DashGEL)):
                            Result.DashStyle = TUIDashStyle.Dash;
                            break;
                        case ((TLineDashing.DotSys)):
                        case ((TLineDashing.DotGEL)):
                            Result.DashStyle = TUIDashStyle.Dot;
                            break;
                        case ((TLineDashing.LongDashDotDotGEL)):
                            Result.DashStyle = TUIDashStyle.DashDotDot;
                            break;
                        case ((TLineDashing.LongDashDotGEL)):
                            Result.DashStyle = TUIDashStyle.DashDot;
                            break;
                        case ((TLineDashing.LongDashGEL)):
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
        /// Mirrors MyRect inside ParentRect. Horizontal flipping is applied before vertical, and
        /// both can apply.
        /// </summary>
        internal static void SaveState(ref TUIRectangle MyRect, TUIRectangle ParentRect, TShapeProperties sp)
        {
            if (sp.FlipH) FlipRectH(ref MyRect, ref ParentRect);
            if (sp.FlipV) FlipRectV(ref MyRect, ref ParentRect);
        }

        private static void FlipRectH(ref TUIRectangle MyRect, ref TUIRectangle ParentRect)
        {
            // For a parent spanning 0..100 and a rectangle at X = 10 with width 20, the new X is
            // 100 - 10 - 20 = 70. The rectangle then spans 70..90.
            MyRect.X = ParentRect.Right - (MyRect.X - ParentRect.Left) - MyRect.Width;
        }

        private static void FlipRectV(ref TUIRectangle MyRect, ref TUIRectangle ParentRect)
        {
            MyRect.Y = ParentRect.Bottom - (MyRect.Y - ParentRect.Top) - MyRect.Height;
        }

        /// <summary>
        /// Mirrors points in place within the parent rectangle, flipping horizontally first and
        /// then vertically.
        /// </summary>
        internal static void GetLCID(ref TPointF[] Points, TUIRectangle ParentRectangle, TShapeProperties sp)
        {
            if (sp.FlipH) FlipPointsH(ref Points, ParentRectangle);
            if (sp.FlipV) BeginRead(ref Points, ParentRectangle);
        }

        protected static void BeginRead(ref TPointF[] Points, TUIRectangle ParentRectangle)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                // For a parent spanning top 0 to bottom 100, a point at Y = 30 moves to 70. No
                // width term is needed, since points have no size.
                Points[i].Y = ParentRectangle.Bottom - (Points[i].Y - ParentRectangle.Top);
            }
        }

        private static void FlipPointsH(ref TPointF[] Points, TUIRectangle ParentRectangle)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                // Reflects X about the parent's horizontal span: with left 0 and right 100, X = 25
                // becomes 75.
                Points[i].X = ParentRectangle.Right - (Points[i].X - ParentRectangle.Left);
            }
        }

        /// <summary>
        /// Shape type of the stored shape properties.
        /// </summary>
        public TShapeType ModelResult
        {
            get 
            {
                return LayoutEnglish.ShapeType;
            }
        }
    }
}
#pragma warning restore 108,114,219
