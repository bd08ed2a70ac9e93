/*
 * Builds the brushes and pens that paint drawing shapes, turning the color values stored in shape
 * options into concrete colors. An instance holds the canvas, workbook, shape properties, shadow
 * pass, rectangle and zoom, and its instance methods pass those fields on to static builders. Fill
 * brushes come from BuildWebHost: it prefers a shape fill style (through AmbiguousType) and
 * otherwise reads the legacy fill options to pick a texture, gradient or solid brush; pens come
 * from WriteFlags. Colors are resolved through GetColor, GetBaseColor and GetSchemeColor, which
 * can recurse into other shape options up to a depth limit. Gradients are re-sampled by
 * GammaCorrect, and helpers at the end mirror rectangles and point arrays for flipped shapes.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Per-shape rendering state plus static brush and pen builders; all fields are public and
	/// mutable except Bounds, and the constructor only copies its arguments into them.
	/// </summary>
	internal class TBaseObjectRenderer
	{
        /// <summary>
        /// Graphics target; its current matrix is handed to texture brushes so the texture follows
        /// the canvas transform.
        /// </summary>
        [Borrower]
        public IFlxGraphics Canvas;
        /// <summary>
        /// Source of the color palette, the PrintBlackAndWhite flag and the resolution of drawing
        /// colors.
        /// </summary>
        [Borrower]
        public ExcelFile Workbook;
        /// <summary>
        /// Shape options, fill, line and effects that every builder reads.
        /// </summary>
        [Borrower]
        public TShapeProperties ShapeProperties;
        /// <summary>
        /// Its Mode chooses between painting the shape itself (the default Mode) and painting a
        /// shadow, in which case shadow colors replace fill and line colors.
        /// </summary>
        [Borrower]
        public TShadowPass ShadowPass;
        /// <summary>
        /// Rectangle used as the fill area when the instance builds a brush.
        /// </summary>
        public TUIRectangle Coords;
        public readonly TUIRectangle Bounds;
        public TClippingStyle Clipping;
        /// <summary>
        /// Scale applied to line widths and texture matrices.
        /// </summary>
        public double Zoom;
        public bool RETURN;
        public bool PartialContent;
        public bool BlackAndWhite;

        /// <summary>
        /// The three trailing flags are stored in order: value1 in RETURN, value2 in PartialContent
        /// and value3 in BlackAndWhite.
        /// </summary>
        public TBaseObjectRenderer(IFlxGraphics g, ExcelFile xls, TShapeProperties shapeProperties, TShadowPass typ, TUIRectangle coords, TUIRectangle bounds, double zoom, TClippingStyle clippingStyle, bool value1, bool value2, bool value3)
        {
            Canvas = g;
            Workbook = xls;
            ShapeProperties = shapeProperties;
            ShadowPass = typ;
            Coords = coords;
            Bounds = bounds;
            Zoom = zoom;
            Clipping = clippingStyle;
            RETURN = value1;
            PartialContent = value2;
            BlackAndWhite = value3;
        }

		#region Private Methods
        /// <summary>
        /// Resolves the base color and then, only when opacity is below 1, replaces its alpha with
        /// the rounded opacity: 0.5 gives alpha 128 (Math.Round rounds 127.5 to even) and 0.25
        /// gives 64. With an opacity of 1 or more, the resolved color's own alpha is kept.
        /// </summary>
        private static TUIColor GetColor(ExcelFile xls, TShapeProperties shapeProperties, uint rgbColor, double opacity, bool isFill, out bool isAuto, int recLevel)
        {
            var ret = GetBaseColor(xls, shapeProperties, rgbColor, isFill, out isAuto, recLevel);
            if (opacity < 1) ret = TUIColor.FromArgb(checked((int)Math.Round(opacity * 255)), (int)ret.R, (int)ret.G, (int)ret.B);
            return ret;
        }

        /// <summary>
        /// The top byte of rgbColor holds flags that are tested in a fixed order: bit 0x01 gives a
        /// literal RGB, bit 0x08 a palette or system index, and bit 0x10 a scheme value; without
        /// these flags the low three bytes are used as RGB. isAuto is always returned false here.
        /// </summary>
        private static TUIColor GetBaseColor(ExcelFile xls, TShapeProperties shapeProperties, uint rgbColor, bool isFill, out bool isAuto, int recLevel)
        {
            isAuto = false;
            // Takes bits 24 to 31 as the flag byte, so 0x08000012 gives 8 and goes down the index
            // path.
            int colTyp = (int)(((rgbColor & 0xFF000000) >> 24) & 255);
            // The literal form keeps red in the low byte: 0x010000FF gives pure red. Bit 0x01 wins
            // even when the index or scheme bits are also set.
            if ((colTyp & 1) != 0)
            {
                return TUIColor.FromArgb((int)((rgbColor) & 255), (int)((rgbColor & 0xFF00) >> 8), (int)((rgbColor & 0xFF0000) >> 16));
            }
            if ((colTyp & 8) != 0)
            {
                //Index
                switch (rgbColor & 0xFFFFU)
                {
                    case 0x0000: return Colors.Black;
                    case 0x0001: return Colors.White;
                    case 0x0002: return Colors.Red;
                    case 0x0003: return Colors.Lime;
                    case 0x0004: return Colors.Blue;
                    case 0x0005: return Colors.Yellow;
                    case 0x0006: return Colors.Magenta;
                    case 0x0007: return Colors.Cyan;

                    //95 VAL convert to Automatic. This is to comply with MOSCProperty tool [MS-OSHARED]
                    case 0x0040: return TUISystemColors.WindowText;              //=95 VAL
                    case 0x0041: return TUISystemColors.Window;                  //=95 VAL
                    case 0x0049: return Colors.Silver;                  //=95 VAL
                    case 0x004D: return TUISystemColors.WindowText;              //=95 VAL unknown acciding to [MS-OSHARED], use black
                    case 0x004E: return TUISystemColors.Window;                  //=95 VAL unknown accidong to [MS-OSHARED], use white
                    case 0x004F: return Colors.Black;                   //=95 VAL unknown accidong to [MS-OSHARED] and msdn doc Colors Paremiter.
                    case 0x0050: return TUISystemColors.Info;                    //=95 VAL
                    case 0x0051: return TUISystemColors.InfoText;                //=95 VAL

                    case 0x7FFF: return TUISystemColors.WindowText;              //Special, undocumented.

                    default:
                        {
                            // Index values 0 to 7 are handled above, so the palette is entered
                            // from 8 onward: 0x0008 gives palette entry 1 and 0x0009 gives entry
                            // 2. Indexes past ColorPaletteCount fall back to white for fills and
                            // black for lines.
                            int idx = (int)(rgbColor & 0xFFFF) - 7;
                            if (idx > 0 && idx <= xls.ColorPaletteCount) return xls.GetColorPalette(idx);
                            return isFill ? Colors.White : Colors.Black;
                        }
                }
            }
            // The whole rgbColor, flag byte included, is passed on; because 0x10000000 is far
            // above 20, GetSchemeColor never takes its plain system-color shortcut from this call,
            // so the low byte decides instead.
            if ((colTyp & 0x10) != 0)    //scheme
            {
                return GetSchemeColor(xls, shapeProperties, rgbColor, recLevel);
            }
            return TUIColor.FromArgb((int)((rgbColor) & 255), (int)((rgbColor & 0xFF00) >> 8), (int)((rgbColor & 0xFF0000) >> 16));
        }

        /// <summary>
        /// Maps indexes 0x00 to 0x13 to platform system colors; 0x14, and any value outside the
        /// table, gives TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSystemColor(long sysIndex)
        {
            switch (sysIndex)
            {
                case 0x00:
                    return TUISystemColors.Control;                 //The face shading on three-dimensional display elements.

                case 0x01:
                    return TUISystemColors.WindowText;              //The color of text in the active title bar. Same as WindowText.

                case 0x02:
                    return TUISystemColors.Menu;                    //The background color of menu bars.

                case 0x03:
                    return TUISystemColors.Highlight;               //The background color of selected menu items.

                case 0x04:
                    return TUISystemColors.HighlightText;           //The text color of selected menu items.

                case 0x05:
                    return TUISystemColors.ActiveCaptionText;       //The color of text in the active caption.

                case 0x06:
                    return TUISystemColors.ActiveCaption;           //The color of the active caption.

                case 0x07:
                    return TUISystemColors.ControlLight;            //The highlight color of three-dimensional display elements (for edges facing the light source.)

                case 0x08:
                    return TUISystemColors.ControlDark;         //The shadow color of three-dimensional display elements (for edges facing away from the light source).

                case 0x09:
                    return TUISystemColors.ControlText;         //The color of text on push buttons.

                case 0x0A:
                    return TUISystemColors.GrayText;            //The color of dimmed text.

                case 0x0B:
                    return TUISystemColors.InactiveCaption;     //The color of the inactive caption.

                case 0x0C:
                    return TUISystemColors.InactiveCaptionText;     //The color of text in the inactive caption.

                case 0x0D:
                    return TUISystemColors.Info;                //The background color for tooltip controls.

                case 0x0E:
                    return TUISystemColors.InfoText;            //The text color for tooltip controls.

                case 0x0F:
                    return TUISystemColors.MenuText;                //The color of text in menu bars.

                case 0x10:
                    return TUISystemColors.ScrollBar;           //The color of the scroll bar’s gray area.

                case 0x11:
                    return TUISystemColors.Window;              //The background color in the client area.

                case 0x12:
                    return TUISystemColors.WindowFrame;         //The color of the Window frame.

                case 0x13:
                    return TUISystemColors.ControlLightLight;       //The highlight color for three-dimensional display elements (for edges facing the light source.)

                case 0x14:
                    return TUIColor.Empty;                      //The foreground color used for an unshaded fill.
            }
            return TUIColor.Empty;
        }

        /// <summary>
        /// Adds in checked arithmetic and clamps to a channel range of 0 to 255: 200 plus 100 gives
        /// 255, and 30 minus 50 gives 0.
        /// </summary>
        private static int ClampSum(int b, int add)
        {
            int ret = checked(b + add);
            if (ret < 0) ret = 0;
            if (ret > 255) ret = 255;
            return ret;
        }

        /// <summary>
        /// Shifts red, green and blue by the same amount and leaves alpha untouched.
        /// </summary>
        private static TUIColor AddToColor(TUIColor col, int add)
        {
            return TUIColor.FromArgb(col.A, ClampSum(col.R, add), ClampSum(col.G, add), ClampSum(col.B, add));
        }

        /// <summary>
        /// Shifts each channel by its own amount with clamping; alpha is kept.
        /// </summary>
        private static TUIColor AddToChannels(TUIColor col, int addR, int addG, int addB)
        {
            return TUIColor.FromArgb(col.A, ClampSum(col.R, addR), ClampSum(col.G, addG), ClampSum(col.B, addB));
        }

        /// <summary>
        /// Truncates the product toward zero before clamping: 200 times 0.6 gives 120, and 255
        /// times 1.2 (306) clamps to 255.
        /// </summary>
        private static int ClampProduct(int val, double mult)
        {
            int res = checked((int)(val * mult));
            if (res < 0) return 0;
            if (res > 255) return 255;
            return res;
        }

        /// <summary>
        /// Scales each color channel toward black; a multiplier of 0.6 turns 200 into 120. Alpha is
        /// unchanged.
        /// </summary>
        private static TUIColor Darken(TUIColor col, double mult)
        {
            return TUIColor.FromArgb(col.A, ClampProduct(col.R, mult), ClampProduct(col.G, mult), ClampProduct(col.B, mult));
        }

        /// <summary>
        /// Scales each channel's distance from white: red 100 with 0.6 becomes 255 minus 93 (155
        /// times 0.6), which is 162. A smaller multiplier gives a lighter result.
        /// </summary>
        private static TUIColor Lighten(TUIColor col, double mult)
        {
            return TUIColor.FromArgb(col.A, 255 - ClampProduct(255 - col.R, mult), 255 - ClampProduct(255 - col.G, mult), 255 - ClampProduct(255 - col.B, mult));
        }

        /// <summary>
        /// Values up to 20 are plain system colors. For larger values, the low byte picks a base
        /// color: a system color for 0 to 20, or the color of another shape option for 0xF0 to 0xF7
        /// (resolved recursively). 0xFF gives an inline RGB. Bits 0x0F00 then choose a modifier
        /// driven by the byte in bits 16 to 23, and bits 0x4000 and 0x2000 post-process the result.
        /// recLevel stops chains of options that refer to each other.
        /// </summary>
        private static TUIColor GetSchemeColor(ExcelFile xls, TShapeProperties shapeProperties, long schemeVal, int recLevel)
        {
            // Depth guard: past 20 nested scheme lookups the result is Empty, so options that
            // reference each other cannot recurse without end.
            if (recLevel > 20) return TUIColor.Empty;
            if (schemeVal <= 20)
            {
                return GetSystemColor(schemeVal);
            }
            TUIColor col = TUIColor.Empty;
            // Low bytes from 0 to 20 start from a system color; other low bytes keep Empty unless
            // a case below sets them.
            if ((schemeVal & 0x0FF) <= 20)
            {
                col = GetSystemColor(schemeVal & 0x0FF);
            }
            // Bit 0x8000 replaces the system base with gray, but a low byte from 0xF0 to 0xFF
            // still overrides it in the switch below.
            if ((schemeVal & 0x8000) != 0) col = Colors.Gray;

            // The modifier amount comes from bits 16 to 23, so 0x008001F0 gives lum 128 together
            // with modifier 0x100 and base 0xF0.
            int lum = checked((int)((schemeVal & 0x00FF0000) >> 16));
            bool auto;
            switch (schemeVal & 0x0FF)
            {
                // 0xF0 takes the shape's fill color with its fill opacity; the recursive call adds
                // one to recLevel.
                case 0xF0: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out auto, recLevel + 1)); break;
                case 0xF1:
                    {
                        // 0xF1 uses the line color (defaulting to 0x808080) when the
                        // fNoLineDrawDash flag reads true, with true as the default, and the fill
                        // color otherwise.
                        if (shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
                        {
                            col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shapeProperties.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out auto, recLevel + 1)); break;
                        }
                        else
                        {
                            col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out auto, recLevel + 1)); break;
                        }
                    }
                // The remaining cases follow the same pattern: 0xF2 uses the line color, 0xF3 the
                // shadow color, 0xF5 the fill back color, 0xF6 the line back color at full
                // opacity, and 0xF7 the fill color. All of them pass isFill as true, so
                // out-of-range palette indexes fall back to white.
                case 0xF2: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out auto, recLevel + 1)); break;
                case 0xF3: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out auto, recLevel + 1)); break;
                case 0xF5: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out auto, recLevel + 1)); break;
                case 0xF6: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out auto, recLevel + 1)); break;
                case 0xF7: col = checked(GetColor(xls, shapeProperties, (uint)shapeProperties.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out auto, recLevel + 1)); break;
                // The inline color takes red from bits 8 to 15, green from bits 16 to 23 and blue
                // from bits 24 to 31. Green therefore shares its byte with lum, so any modifier
                // below uses the green value as its amount.
                case 0xFF: col = checked(TUIColor.FromArgb((int)((schemeVal & 0x0000FF00) >> 8), (int)((schemeVal & 0x00FF0000) >> 16), (int)((schemeVal & 0xFF000000) >> 24))); break;
            }

            // 0x100 darkens and 0x200 lightens by lum/255, 0x300 adds lum, 0x400 subtracts it,
            // 0x500 subtracts the color from a gray of level lum, and 0x600 thresholds each
            // channel. Other values leave the color unchanged.
            switch (schemeVal & 0xF00)
            {
                // With lum 128, red 200 becomes 200 times 0.502, truncated to 100.
                case 0x100: col = Darken(col, lum / 255d); break;
                case 0x200: col = Lighten(col, lum / 255d); break;
                case 0x300: col = AddToColor(col, lum); break;
                case 0x400: col = AddToColor(col, 0 - lum); break;
                // Subtracts the base channels from a gray of level lum, clamped per channel. Lum
                // 100 with R 30 gives 70, and with R 200 gives 0.
                case 0x500:
                    {
                        col = AddToChannels(TUIColor.FromArgb(lum, lum, lum), -col.R, -col.G, -col.B);
                        break;
                    }
                // Each channel becomes 0 below lum and 255 at or above it: with lum 128, red 100
                // becomes 0 and green 200 becomes 255.
                case 0x600:
                    {
                        int tmpR = (col.R < lum) ? 0 : 255;
                        int tmpG = (col.G < lum) ? 0 : 255;
                        int tmpB = (col.B < lum) ? 0 : 255;

                        col = TUIColor.FromArgb(col.A, tmpR, tmpG, tmpB);
                        break;
                    }
            }

            // XOR with 128 flips the top bit of each channel, so 30 becomes 158 and 200 becomes
            // 72. Because this runs before the inversion, a red of 30 with both bits set ends at
            // 255 minus 158, which is 97.
            if ((schemeVal & 0x4000) != 0) col = TUIColor.FromArgb(col.R ^ 128, col.G ^ 128, col.B ^ 128);
            if ((schemeVal & 0x2000) != 0) col = checked(TUIColor.FromArgb(255 - col.R, 255 - col.G, 255 - col.B));

            return col;
        }

        /// <summary>
        /// True when there is no Mode value, or whenever the request is not for a fill.
        /// </summary>
        protected bool DateTimeTest(bool isFilling)
        {
            return ShadowPass.Mode == default(TShadowMode) || !isFilling;
        }

        /// <summary>
        /// Produces 2n minus 1 stops: the reversed input is squeezed into 0 to pos, and the input
        /// again into pos to 1. With stops A at 0 and B at 1 and pos 0.5, the result is B at 0, A
        /// at 0.5 and B at 1. The middle slot is written twice, by i of 0's second write and by i
        /// of n minus 1's first write.
        /// </summary>
        private static TUIColorBlend MirrorBlend(TUIColorBlend blend, double pos)
        {
            var len = blend.Count;
            TUIColorBlend ret = new(checked((len * 2) - 1));
            for (int i = 0; i < len; i = checked(i + 1))
            {
                ret[i] = new TUIGradientStop((1 - blend[len - i - 1].Position) * pos, blend[len - 1 - i].Color);
                ret[(len * 2) - 2 - i] = new TUIGradientStop(pos + (blend[len - i - 1].Position * (1 - pos)), blend[len - 1 - i].Color);
            }
            return ret;
        }

        /// <summary>
        /// fillShadeColors holds a 6-byte header followed by 8-byte entries, so 22 bytes give 2
        /// entries and a null or empty array gives none. Each entry's first four bytes are resolved
        /// as a color, and the 16-bit value at entry offset 5, divided by 256, is its position. lo
        /// and hi are opacities: stop i's opacity is interpolated between them, or taken from
        /// colPos[i]/255 when colPos has exactly N entries.
        /// </summary>
        private static TUIColorBlend GetShadeBlend(ExcelFile xls, TShapeProperties shapeProperties, byte[] fillShadeColors, double lo, double hi, byte[] colPos, double focus, bool isGlobal, bool isCentered, TUIColor startCol, TUIColor endCol, bool isCenter)
        {
            int N = 0;
            if (fillShadeColors != null && fillShadeColors.Length > 0)
            {
                N = (fillShadeColors.Length - 6) / 8;
            }
            TUIColorBlend blend = new(N);
            int posByte = 6;
            for (int i = 0; i < N; i = checked(i + 1))
            {
                double pos;
                if (colPos != null && colPos.Length == N)
                {
                    pos = colPos[i] / 255d;
                }
                else pos = lo + ((hi - lo) * i / (N - 1d));
                TUIColor col = GetColor(xls, shapeProperties, BitConverter.ToUInt32(fillShadeColors, posByte), pos, true, out bool auto, 0);
                double curPos = BitConverter.ToUInt16(fillShadeColors, posByte + 5) / 256d;
                // Centered shading stores the stops in reverse order with mirrored positions, so a
                // stop at 0.25 lands at 0.75 in the opposite slot.
                if (isCentered)
                {
                    blend[N - 1 - i] = new TUIGradientStop(1 - curPos, col);
                }
                else
                {
                    blend[i] = new TUIGradientStop(curPos, col);
                }

                posByte = checked(posByte + 8);
            }

            // In global mode the endpoint colors are handed to EnsureMinimumAndMaximum in swapped
            // order, and the whole blend is then inverted.
            TUIColor startSec = isGlobal ? endCol : startCol;
            TUIColor endSec = isGlobal ? startCol : endCol;

            blend.EnsureMinimumAndMaximum(startSec, endSec);
            if (isGlobal) blend.InvertColorBlend();

            // Only a focus strictly between 0 and 1 mirrors the blend. The mirror point is focus
            // itself when exactly one of isCenter and isGlobal is set, and 1 minus focus
            // otherwise.
            if (focus > 0 && focus < 1)
            {
                bool invGrad = isCenter;
                if (isGlobal) invGrad = !invGrad;
                double dPos = invGrad ? focus : 1 - focus;
                blend = MirrorBlend(blend, dPos);
            }

            return blend;
        }


        /// <summary>
        /// Builds a gradient brush from the legacy fill options: the fill rectangle, start and end
        /// colors with their opacities, the angle, and the focus, which is remapped into a mirror
        /// point plus orientation flags. Center and shape shading give a path brush centered by
        /// fillToLeft and fillToTop; every other type gives a linear brush. When no shade colors
        /// are stored and focus ends at 0, a plain two-color gamma blend is used; otherwise the
        /// stops come from GetShadeBlend.
        /// </summary>
        internal static TUIBrush CreateGradientBrush(ExcelFile xls, TShapeProperties shapeProperties, TUIRectangle unscaledRect, TFillType fillType)
        {
            TUIRectangle actRect = unscaledRect;
            // When this flag is set, the fill rectangle stored in the options replaces the passed
            // one; path centers below are still placed relative to the passed rectangle.
            if (shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                actRect = TUIRectangle.FromLTRB(
                    shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0)
                    );
            }

            // A zero or negative size gives no brush at all.
            if (actRect.Width <= 0 || actRect.Height <= 0) return null;

            double opacity = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // Black-and-white printing forces both endpoints to white, so the gradient paints
            // plain white.
            TUIColor startCol = xls.PrintBlackAndWhite ? Colors.White : GetColor(xls, shapeProperties, shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.fillColor, uint.MaxValue), opacity, true, out bool auto, 0);

            double backOpacity = shapeProperties.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor endCol = xls.PrintBlackAndWhite ? Colors.White : GetColor(xls, shapeProperties, shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.fillBackColor, uint.MaxValue), backOpacity, true, out auto, 0);

            // Center and shape shading ignore the stored angle and start with isGlobal false;
            // linear types start with it true.
            bool centered = (fillType == TFillType.ShadeCenter || fillType == TFillType.ShadeShape);
            double angleDeg = centered ? 0 : shapeProperties.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angleDeg <= -360) angleDeg += 360;
            while (angleDeg >= 360) angleDeg -= 360;

            double focus = shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool isGlobal = !centered;
            bool isCentered = false;

            // Focus is clamped to -100 to 100; a negative value is shifted up by 100 and flips
            // both isGlobal and isCentered, and the result becomes 1 minus focus/100. So 50 gives
            // 0.5, 100 gives 0, and -50 gives 0.5 with both flags flipped.
            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;
            if (focus < 0)
            {
                focus += 100;
                isGlobal = !isGlobal;
                isCentered = !isCentered;
            }
            focus = 1 - focus / 100;
            // A focus that maps to 1 is reset to 0 with isGlobal flipped. Focus 0 thus becomes 0,
            // and -100 flips isGlobal twice, restoring it, while isCentered stays flipped.
            if (focus >= 1)
            {
                focus = 0;
                isGlobal = !isGlobal;
            }

            // A negative angle flips the direction once more; when isGlobal ends true, the colors
            // and opacities are exchanged before any stops are built.
            if (angleDeg < 0) isGlobal = !isGlobal;
            if (isGlobal)
            {
                SwapColors(ref opacity, ref startCol, ref backOpacity, ref endCol);
            }

            byte[] fillShadeColors = shapeProperties.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
            byte[] colPos = shapeProperties.ShapeOptions.GetGradientStopAlpha();

            // With this set to true, GetGradientAngle returns the legacy angle unchanged, so shape
            // rotation is not subtracted.
            const bool rotateWithObject = true;

            switch (fillType)
            {
                case TFillType.ShadeShape:
                    {
                        var toLeft = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                        var toTop = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                        // fillToLeft and fillToTop are fractions of the passed rectangle: 0.5 and
                        // 0.5 on a rectangle at 0,0 with size 100 by 40 put the center at 50,20.
                        var center = new TPointF(unscaledRect.Left + (toLeft * unscaledRect.Width), unscaledRect.Top + (toTop * unscaledRect.Height));

                        TUIPathGradientBrush ret = TUIPathGradientBrush.Create(true, actRect, center);
                        ret.CenterColor = startCol;
                        ret.SurroundColor = endCol;

                        // Unlike center shading, black-and-white printing here also skips the
                        // stored shade colors; since both colors are white, the resulting blend is
                        // white.
                        if (xls.PrintBlackAndWhite || ((fillShadeColors == null || fillShadeColors.Length == 0) && focus == 0))
                        {
                            //B&W in a shape shade handled like a gradient. 
                            ret.InterpolationColors = CreateGammaBlend(endCol, startCol, 0, 1);
                        } 
                        else
                        {
                            ret.InterpolationColors = GammaCorrect(GetShadeBlend(xls, shapeProperties, fillShadeColors, opacity, backOpacity, colPos, focus, isGlobal, isCentered, startCol, endCol, centered));
                        }
                       
                        return ret;
                    }
                case TFillType.ShadeCenter:
                    {
                        var toLeft = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                        var toTop = shapeProperties.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                        var center = new TPointF(unscaledRect.Left + (toLeft * unscaledRect.Width), unscaledRect.Top + (toTop * unscaledRect.Height));

                        TUIPathGradientBrush ret = TUIPathGradientBrush.Create(true, actRect, center);
                        ret.CenterColor = startCol;
                        ret.SurroundColor = endCol;

                        if ((fillShadeColors == null || fillShadeColors.Length == 0) && focus == 0)
                        {
                            ret.InterpolationColors = CreateGammaBlend(endCol, startCol, 0, 1);
                        }
                        else
                        {
                            ret.InterpolationColors = GammaCorrect(GetShadeBlend(xls, shapeProperties, fillShadeColors, opacity, backOpacity, colPos, focus, isGlobal, isCentered, startCol, endCol, centered));
                        }

                        return ret;
                    }
                default:
                    {
                        // The brush angle is the negated fill angle minus 90, so a fill angle of 0
                        // gives -90 and 90 gives -180.
                        var angle = GetGradientAngle(shapeProperties, rotateWithObject, -angleDeg - 90);
                        // The last argument is true only for ShadeScale fills.
                        TUILinearGradientBrush ret = TUILinearGradientBrush.Create(actRect, startCol, endCol, angle, fillType == TFillType.ShadeScale);

                        if ((fillShadeColors == null || fillShadeColors.Length == 0) && focus == 0)
                        {
                            ret.InterpolationColors = CreateGammaBlend(startCol, endCol, 0, 1);
                        }
                        else
                        {
                            ret.InterpolationColors = GammaCorrect(GetShadeBlend(xls, shapeProperties, fillShadeColors, opacity, backOpacity, colPos, focus, isGlobal, isCentered, startCol, endCol, centered));
                        }

                        return ret;
                    }
            }
        }

        /// <summary>
        /// When the gradient does not rotate with the shape, the shape's rotation is subtracted,
        /// negated if exactly one of FlipH and FlipV is set. An angle of 45 with rotation 30 and
        /// only FlipH gives 45 plus 30, which is 75. A null shapeProperties, or rotateWithObject,
        /// returns the angle unchanged.
        /// </summary>
        private static double GetGradientAngle(TShapeProperties shapeProperties, bool rotateWithObject, double angleDeg)
        {
            if (shapeProperties != null && !rotateWithObject)
            {
                double shapeRot = shapeProperties.ShapeOptions.As1616(TShapeOption.Rotation, 0);
                if (shapeProperties.FlipH ^ shapeProperties.FlipV)
                {
                    shapeRot = -shapeRot;
                }

                return angleDeg - shapeRot;
            }

            return angleDeg;
        }

        /// <summary>
        /// Exchanges both the colors and the opacities through the caller's variables, so after the
        /// call each opacity still belongs to its own color.
        /// </summary>
        private static void SwapColors(ref double startAlpha, ref TUIColor startColor, ref double endAlpha, ref TUIColor endColor)
        {
            var tempColor = startColor;
            startColor = endColor;
            endColor = tempColor;

            var tempAlpha = endAlpha;
            endAlpha = startAlpha;
            startAlpha = tempAlpha;
        }

        /// <summary>
        /// PauseJob supplies the image stream, the image attributes and the scale; the stream is
        /// disposed when the method returns, after the image has been read from it. A null stream
        /// gives a null image, and the out values are whatever PauseJob set.
        /// </summary>
        internal static TUIImage GetFillImage(ExcelFile xls, TShapeProperties shapeProperties, TFillType fillType, out TUIImageAttributes attr, out double scaleX, out double scaleY, double zoom)
        {
            using Stream imageRef = shapeProperties.PauseJob(xls, fillType, false, out attr, out scaleX, out scaleY);
            if (imageRef == null) { return null; }

            TUIImage image = TUIImage.FromStream(imageRef);
            scaleX *= zoom;
            scaleY *= zoom;
            // If either scaled factor is zero, both fall back to the image's size in points, which
            // is not multiplied by zoom.
            if (scaleX == 0 || scaleY == 0)
            {
                scaleX = image.WidthInPoints;
                scaleY = image.HeightInPoints;
            }

            double opacity = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // Pattern fills recolor the image with the back and fore colors, both at the fill
            // opacity; other image fills only become transparent when the opacity is below 1.
            if (fillType == TFillType.Pattern)
            {
                bool auto;
                TUIColor backColor = GetColor(xls, shapeProperties, shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.fillBackColor, uint.MaxValue), opacity, true, out auto, 0);
                TUIColor foreColor = GetColor(xls, shapeProperties, shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.fillColor, uint.MaxValue), opacity, true, out auto, 0);
                TUIImageAttributes.ColorImage(ref attr, backColor, foreColor);
            }
            else if (opacity < 1) TUIImageAttributes.MakeTransparent(ref attr, opacity);

            return image;
        }


        /// <summary>
        /// The using declarations dispose the source image, its attributes and the texture bitmap
        /// when the method returns, after TUITextureBrush.Create has been called with the bitmap
        /// and the canvas matrix. A missing image gives no brush.
        /// </summary>
        internal static TUIBrush CreateTextureBrush(IFlxGraphics g, ExcelFile xls, TShapeProperties shapeProperties, TFillType fillType, TUIRectangle unscaledRect, double zoom)
        {
            using var image = GetFillImage(xls, shapeProperties, fillType, out TUIImageAttributes attr, out double scaleX, out double scaleY, zoom);
            using var imageAttributes = attr;
            if (image == null) return null;

            using TUIImage scaledBitmap = image.GetTextureBitmap(attr);
            double[] matrix = GetTextureScale(fillType, ref unscaledRect, zoom, scaledBitmap);

            return TUITextureBrush.Create(scaledBitmap, matrix, g.GetMatrix());
        }

        /// <summary>
        /// Returns a six-element affine matrix: elements 0 and 3 scale, 4 and 5 translate to the
        /// rectangle's top-left, and 1 and 2 stay 0. A picture is stretched to the rectangle, so a
        /// 200-wide rectangle over a 100-wide image gives 2. Tiles and patterns scale by zoom, and
        /// a picture with an empty image or rectangle gets scale 1. The ref rectangle is never
        /// modified.
        /// </summary>
        public static double[] GetTextureScale(TFillType fillType, ref TUIRectangle unscaledRect, double zoom, TUIImage image)
        {
            double[] matrix = new double[6];
            matrix[4] = unscaledRect.Left;
            matrix[5] = unscaledRect.Top;

            if (fillType == TFillType.Picture && image.Width > 0 && image.Height > 0 && unscaledRect.Height > 0 && unscaledRect.Width > 0)
            {
                matrix[0] = unscaledRect.Width / image.Width;
                matrix[3] = unscaledRect.Height / image.Height;
            }
            else
            {
                if (fillType != TFillType.Picture)
                {
                    matrix[0] = zoom;
                    matrix[3] = zoom;
                }
                else
                {
                    matrix[0] = 1;
                    matrix[3] = 1;
                }
            }

            return matrix;
        }

        /// <summary>
        /// Solid brush for the fill or, when Mode is set, for the shadow color. Automatic
        /// colors give null, so nothing is painted.
        /// </summary>
        internal static TUIBrush CreateSolidBrush(ExcelFile xls, TShapeProperties shapeProperties, TShadowPass typ, FlexCel.Core.CodeReader shadowType)
        {
            // Outside AfterInsertion mode, an automatic fill color ends the method before the
            // shadow color is even read.
            double opacity = shapeProperties.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool auto = false;
            TUIColor startCol = xls.PrintBlackAndWhite ? Colors.White : GetColor(xls, shapeProperties, shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.fillColor, uint.MaxValue), opacity, true, out auto, 0);
            if (typ.Mode != TShadowMode.AfterInsertion && auto) return null;   //Don't paint if fill color is automatic.

            // Any non-default mode replaces the fill color with the shadow color, and an automatic
            // shadow color also gives null.
            if (typ.Mode != default(TShadowMode))
            {
                startCol = GetShadowColor(xls, shapeProperties, typ, out auto);
                if (auto) return null;
            }

            // The shadow type can brighten, darken or cancel the color; a cancel gives no brush.
            if (!ApplyShadowType(ref startCol, shadowType)) return null;
            return TUISolidBrush.Create(startCol);
        }

        /// <summary>
        /// A modern outer-shadow effect takes precedence over the legacy options. A fully
        /// transparent color there counts as automatic. ShadowIndex above 1 selects the highlight
        /// color, and the default legacy color is 0x808080.
        /// </summary>
        private static TUIColor GetShadowColor(ExcelFile xls, TShapeProperties shapeProperties, TShadowPass typ, out bool auto)
        {
            if (shapeProperties.ShapeEffects != null && shapeProperties.ShapeEffects.HasOuterShadowEffect())
            {
                TUIColor ret = shapeProperties.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(xls);
                auto = ret.A == 0;
                return ret;
            }

            TShapeOption defColor = (typ.ShadowIndex <= 1)
                    ? TShapeOption.shadowColor
                    : TShapeOption.shadowHighlight;
            return GetColor(xls, shapeProperties, checked((uint)shapeProperties.ShapeOptions.AsLong(defColor, 0x808080)), shapeProperties.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out auto, 0);
        }

        /// <summary>
        /// TypeForwarders cancels painting and returns false. NumRefires and NearestWeekday lighten
        /// by 0.6 and 0.8, and DeletejobField and NameField darken by 0.6 and 0.8. Any other value,
        /// InputVariables included, leaves the color as it is. For example, Lighten 0.6 turns a
        /// channel of 0 into 102, and Darken 0.8 turns 200 into 160.
        /// </summary>
        private static bool ApplyShadowType(ref TUIColor res, FlexCel.Core.CodeReader shadowType)
        {
            switch (shadowType)
            {
                case FlexCel.Core.CodeReader.TypeForwarders:
                    return false;

                case FlexCel.Core.CodeReader.NumRefires:
                    res = Lighten(res, 0.6);
                    break;

                case FlexCel.Core.CodeReader.NearestWeekday:
                    res = Lighten(res, 0.8);
                    break;

                case FlexCel.Core.CodeReader.DeletejobField:
                    res = Darken(res, 0.6);
                    break;

                case FlexCel.Core.CodeReader.NameField:
                    res = Darken(res, 0.8);
                    break;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Chains through GetSpanStack(false) and SaveAsync with InputVariables, which
        /// ApplyShadowType leaves unchanged, down to BuildWebHost with the instance fields.
        /// </summary>
        internal TUIBrush IsConvertible()
        {
            return GetSpanStack(false);
        }

        internal TUIBrush GetSpanStack(bool shadow)
        {
            return SaveAsync(shadow, FlexCel.Core.CodeReader.InputVariables);
        }

        internal TUIBrush SaveAsync(bool shadow, FlexCel.Core.CodeReader shadowType)
        {
            return BuildWebHost(Canvas, Workbook, Coords, ShapeProperties, ShadowPass, Zoom, shadow, shadowType);
        }

        /// <summary>
        /// Order of decisions: options missing gives null. A shape fill is used next: no fill gives
        /// null, a shadow mode gives a solid shadow brush, and otherwise the fill style goes to
        /// AmbiguousType. Without a shape fill, the legacy fill flag must hold in default mode, or
        /// in TheEncoders mode when shadow is false; it defaults to the inverse of shadow. Only
        /// default mode can produce texture or gradient brushes, so shadows are always solid.
        /// </summary>
        protected static TUIBrush BuildWebHost(IFlxGraphics g, ExcelFile xls, TUIRectangle rect, TShapeProperties shapeProperties, TShadowPass typ, double zoom, bool shadow, FlexCel.Core.CodeReader shadowType)
        {
            if (shapeProperties.ShapeOptions == null) return null;
            if (shapeProperties.ShapeFill != null)
            {
                if (!shapeProperties.ShapeFill.HasFill) return null;
                if (typ.Mode != default(TShadowMode)) return CreateSolidBrush(xls, shapeProperties, typ, shadowType);
                return AmbiguousType(rect, g, xls, shapeProperties.ShapeFill.GetFill(xls), zoom, shadowType, shapeProperties);
            }

            if (typ.Mode == default(TShadowMode) || (typ.Mode == TShadowMode.TheEncoders && !shadow))
            {
                // The fill flag is read from fNoFillHitTest with bit argument 4; its default is
                // true for fills and false for shadows.
                if (!shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !shadow, 4)) return null;
            }

            if (typ.Mode == default(TShadowMode))
            {
                // A fill type of 0, and any type not listed below, falls through to the solid
                // brush.
                int shadeValue = shapeProperties.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                TFillType fillTyp = (TFillType)shadeValue;
                switch (fillTyp)
                {
                    case TFillType.Pattern:
                    case TFillType.Tile:
                    case TFillType.Picture:
                        return CreateTextureBrush(g, xls, shapeProperties, (TFillType)shadeValue, rect, zoom);

                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return CreateGradientBrush(xls, shapeProperties, rect, (TFillType)shadeValue);
                }
            }
            return CreateSolidBrush(xls, shapeProperties, typ, shadowType);
        }

        /// <summary>
        /// Same as AmbiguousType with InputVariables, so the shadow type leaves solid colors
        /// unchanged.
        /// </summary>
        public static TUIBrush LineNumberTest(TUIRectangle rect, IFlxGraphics g, ExcelFile xls, TFillStyle fillStyle, double zoom, TShapeProperties fts)
        {
            return AmbiguousType(rect, g, xls, fillStyle, zoom, FlexCel.Core.CodeReader.InputVariables, fts);
        }

        /// <summary>
        /// Turns a drawing fill style into a brush. NoFill, Group, unknown types and a null style
        /// give null. Black-and-white printing makes solid and gradient fills white and patterns
        /// black on white, and turns pictures to grayscale. Gradients need a non-empty rectangle
        /// and at least one stop; linear gradients use the style's angle and scaling, and the
        /// others become path gradients with reversed stops.
        /// </summary>
        public static TUIBrush AmbiguousType(TUIRectangle rect, IFlxGraphics g, ExcelFile xls, TFillStyle fillStyle, double zoom, FlexCel.Core.CodeReader shadowType, TShapeProperties shapeProperties)
        {
            if (fillStyle == null)
                return null;

            switch (fillStyle.FillStyleType)
            {
                case TFillStyleType.NoFill:
                    return null;

                case TFillStyleType.Solid:
				    var colSol = xls.PrintBlackAndWhite 
                        ? Colors.White 
                        : ((TSolidFill)fillStyle).Color.ToColor(xls);
                    // Only solid fills pass through ApplyShadowType here; a cancel gives null.
                    if (!ApplyShadowType(ref colSol, shadowType)) return null;
                    return TUISolidBrush.Create(colSol);

                case TFillStyleType.Gradient:
                    if (xls.PrintBlackAndWhite) return TUISolidBrush.Create(Colors.White);
                    if (rect.Width == 0d || rect.Height == 0d) return null;
                    {
                        TGradientFill gradFill = (TGradientFill)fillStyle;
                        TUIRectangle unscaledRect = rect;
                        var _ = gradFill.TileRect;
                        TDrawingLinearGradient linear = gradFill.GradientDef as TDrawingLinearGradient;
                        var stops = gradFill.GradientStops;
                        if (stops == null || stops.Length < 1) return null;
                        if (linear != null)
                        {
                            var startColor = stops[0].Color.ToColor(xls);
                            var endColor = stops[stops.Length - 1].Color.ToColor(xls);
                            // The style's angle, after any rotation adjustment, is reduced modulo
                            // 360 by MathMod.
                            var angle = FlexCel.Core.FlxUtils.MathMod(GetGradientAngle(shapeProperties, gradFill.RotateWithShape, linear.Angle), 360);
                            TUILinearGradientBrush ret = TUILinearGradientBrush.Create(
                                unscaledRect,

                                startColor,
                                endColor,
                                angle,
                                linear.Scaled);

                            // When the stops carry interpolation colors, the full stop list is
                            // gamma-corrected; otherwise a two-color gamma blend runs from the
                            // first stop's color to the last stop's.
                            if (TUIColorBlend.HasInterpolationColors(stops))
                            {
                                ret.InterpolationColors = GammaCorrect(GetStopsBlend(stops, xls, false, startColor, endColor));
                            }
                            else ret.InterpolationColors = CreateGammaBlend(startColor, endColor, 0, 1);
                            return ret;
                        }

                        // Every path shape except Circle passes true as the brush's first
                        // argument, and so does a gradient whose definition is not a path
                        // gradient.
                        bool isProt = true;
                        var path = gradFill.GradientDef as TDrawingPathGradient;
                        if (path != null) isProt = (path.Path != TPathShadeType.Circle);

                        // The center defaults to the rectangle's top-left; FillToRect Left and Top
                        // move it by those fractions of the width and height.
                        TPointF centerPoint = new TPointF(unscaledRect.Left, unscaledRect.Top);
                        if (path != null && path.FillToRect != null) centerPoint = new TPointF(unscaledRect.Left + path.FillToRect.Value.Left * unscaledRect.Width, unscaledRect.Top + path.FillToRect.Value.Top * unscaledRect.Height);
                        TUIPathGradientBrush ret2 = TUIPathGradientBrush.Create(isProt, unscaledRect, centerPoint);

                        var startColor2 = stops[0].Color.ToColor(xls);
                        var endColor2 = stops[stops.Length - 1].Color.ToColor(xls);

                        // Positions are mirrored and the stop order reversed, and the endpoint
                        // colors are passed swapped to match, so the first stop's color ends up at
                        // position 1.
                        ret2.InterpolationColors = GammaCorrect(GetStopsBlend(stops, xls, true, endColor2, startColor2));
                        return ret2;
                    }

                case TFillStyleType.Blip:
                    TBlipFill blipFill = (TBlipFill)fillStyle;

                    // The decoded image, its attributes and the texture bitmap are disposed by
                    // using; the finally block disposes only a grayscale copy, so the scaled
                    // bitmap is not disposed twice.
                    using (var img = LoadImage(blipFill.Blip.PictureData))
                    {
                        if (img == null) return null;
                        using var attr = GetImageAttributes(blipFill.Blip.Transforms);
                        using var scaled = img.GetTextureBitmap(attr);
                        var graphImage = xls.PrintBlackAndWhite ? scaled.ConvertToGrayscale() : scaled;
                        try
                        {
                            // Tile mode scales the texture by zoom; any other blip mode stretches
                            // the picture across the rectangle.
                            var matrix = GetTextureScale(blipFill.FillMode is TBlipFillTile ? TFillType.Tile : TFillType.Picture, ref rect, zoom, graphImage);
                            return TUITextureBrush.Create(graphImage, matrix, g.GetMatrix());
                        }
                        finally
                        {
                            if (graphImage != null && graphImage != scaled) graphImage.Dispose();
                        }
                    }

                case TFillStyleType.Pattern:
                    TPatternFill patternFill = (TPatternFill)fillStyle;
                    var frCol = xls.PrintBlackAndWhite ? Colors.Black : patternFill.FgColor.ToColor(xls);
                    var bkCol = xls.PrintBlackAndWhite ? Colors.White : patternFill.BgColor.ToColor(xls);
                    return TUIHatchBrush.Create(GetHatchStyle(patternFill.Pattern), frCol, bkCol);

                case TFillStyleType.Group:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Multiplies together the alpha of every AlphaModFix transform, so 0.5 and 0.8 give 0.4;
        /// all other transform types have no effect. Attributes are created only for a product from
        /// 0 up to but not including 1, so a null list or full opacity returns null.
        /// </summary>
        private static TUIImageAttributes GetImageAttributes(TBlipTransformList transList)
        {
            TUIImageAttributes ret = null;
            if (transList == null) return ret;

            double opacity = 1;
            for (int i = 0; i < transList.Length; i = checked(i + 1))
            {
                switch (transList[i].TransformType)
                {
                    case TBlipTransformType.Unknown:
                    case TBlipTransformType.ColorChange:    //cannot parse this with TUI.
                        break;                  //No effect

                    case TBlipTransformType.AlphaModFix:
                        opacity *= ((TAlphaModFixBlipTransform)transList[i]).Alpha;
                        break;
                    default: break;
                }
            }

            if (opacity >= 0 && opacity < 1)
            {
                TUIImageAttributes.MakeTransparent(ref ret, opacity);
            }
            return ret;
        }

        /// <summary>
        /// A null byte array gives null; the memory stream is disposed once the image has been
        /// created from it.
        /// </summary>
        private static TUIImage LoadImage(byte[] pictureData)
        {
            if (pictureData == null) return null;
            using var memoryStream = new MemoryStream(pictureData);
            return TUIImage.FromStream(memoryStream);

        }

        /// <summary>
        /// Several patterns share a hatch style: dnDiag and dkDnDiag both give
        /// DarkDownwardDiagonal, upDiag and dkUpDiag both give DarkUpwardDiagonal, and lgGrid gives
        /// Cross like cross. Unlisted patterns give Percent90.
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
            }
            return TUIHatchStyle.Percent90;
        }

        /// <summary>
        /// With reversePos, stop i goes into slot n minus 1 minus i at position 1 minus p, so
        /// ascending stops at 0.2 and 0.7 become ascending slots at 0.3 and 0.8 with their colors
        /// swapped in order.
        /// </summary>
        private static TUIColorBlend GetStopsBlend(TDrawingGradientStop[] stops, ExcelFile xls, bool reversePos, TUIColor startCol, TUIColor endCol)
        {
            TUIColorBlend ret = new(stops.Length);
            for (int i = 0; i < stops.Length; i = checked(i + 1))
            {
                double pos = reversePos ? (1 - stops[i].Position) : stops[i].Position;
                int posIndex = reversePos ? stops.Length - i - 1 : i;
                ret[posIndex] = new TUIGradientStop(pos, stops[i].Color.ToColor(xls));
            }
            ret.EnsureMinimumAndMaximum(startCol, endCol); //Make sure that the color in 0 and 1 exist.
            return ret;
        }

        /// <summary>
        /// Replaces each pair of adjacent stops with a 256-per-unit gamma ramp and joins the ramps.
        /// Two stops at 0 and 1 give 256 stops, and three stops at 0, 0.5 and 1 give two ramps of
        /// 128 each. Each inner position appears twice, as the end of one ramp and the start of the
        /// next. Blends with fewer than two stops, or that CanGammaCorrect rejects, are returned
        /// unchanged.
        /// </summary>
        private static TUIColorBlend GammaCorrect(TUIColorBlend interpolationColors)
        {
            if (interpolationColors.Count < 2 || !CanGammaCorrect(interpolationColors)) return interpolationColors;
            int totalCount = 0;
            TUIColorBlend[] blend = new TUIColorBlend[interpolationColors.Count - 1];
            for (int i = 0; i < blend.Length; i = checked(i + 1))
            {
                blend[i] = CreateGammaBlend(interpolationColors[i].Color, interpolationColors[i + 1].Color, interpolationColors[i].Position, interpolationColors[i + 1].Position);
                totalCount = checked(totalCount + blend[i].Count);
            }

            TUIColorBlend tr = new(totalCount);
            int curPos = 0;
            for (int i = 0; i < blend.Length; i = checked(i + 1))
            {
                for (int j = 0; j < blend[i].Count; j = checked(j + 1))
                {
                    tr[curPos] = blend[i][j];
                    curPos = checked(curPos + 1);
                }
            }
            return tr;
        }


        /// <summary>
        /// Two stops always qualify, more than three never do, and three qualify only when the
        /// first and last colors are equal. The caller ensures the count is at least 2, since the
        /// three-stop check reads index 2.
        /// </summary>
        private static bool CanGammaCorrect(TUIColorBlend interpolationColors)
        {
            if (interpolationColors.Count == 2) return true;
            if (interpolationColors.Count > 3) return false;
            return interpolationColors[0].Color == interpolationColors[2].Color;
        }

        /// <summary>
        /// The stop count is 256 times the range, truncated: 0 to 1 gives 256 and 0 to 0.5 gives
        /// 128, while a range under 1/256 gives none. Each channel c maps to t equal to 1 minus the
        /// square root of (1 minus c/255), is interpolated linearly, and maps back with 2t minus t
        /// squared, the inverse. Black to white therefore reaches 191 (0.75 times 255) halfway
        /// instead of 127, and both endpoint colors are reproduced exactly.
        /// </summary>
        private static TUIColorBlend CreateGammaBlend(TUIColor startColor, TUIColor endColor, double begin, double end)
        {
            const int discretize = 256;
            TUIColorBlend ret = new(checked((int)(discretize * (end - begin))));
            double alphaA = 1 - Math.Sqrt(1 - (startColor.A / 255d));
            double redA = 1 - Math.Sqrt(1 - (startColor.R / 255d));
            double greenA = 1 - Math.Sqrt(1 - (startColor.G / 255d));
            double blueA = 1 - Math.Sqrt(1 - (startColor.B / 255d));

            double alphaB = 1 - Math.Sqrt(1 - (endColor.A / 255d));
            double redB = 1 - Math.Sqrt(1 - (endColor.R / 255d));
            double greenB = 1 - Math.Sqrt(1 - (endColor.G / 255d));
            double blueB = 1 - Math.Sqrt(1 - (endColor.B / 255d));

            for (int i = 0; i < ret.Count; i = checked(i + 1))
            {
                // Stops run from begin to end inclusive; a single stop sits at begin with the
                // start color.
                double discreetX = ret.Count > 1 ? i / ((double)(ret.Count - 1)) : 0;
                double alpha = alphaA + (discreetX * (alphaB - alphaA));
                double red = redA + (discreetX * (redB - redA));
                double green = greenA + (discreetX * (greenB - greenA));
                double blue = blueA + (discreetX * (blueB - blueA));
                ret[i] = new TUIGradientStop(begin + (discreetX * (end - begin)), checked(TUIColor.FromArgb((int)((-alpha * alpha + 2 * alpha) * 255), (int)((-red * red + 2 * red) * 255), (int)((-green * green + 2 * green) * 255), (int)((-blue * blue + 2 * blue) * 255))));
            }
            return ret;
        }

        /// <summary>
        /// Chains through SerializeEnum(true) into WriteFlags with the instance fields, so the line
        /// flag defaults to set.
        /// </summary>
        internal TUIPen Unmap2()
        {
            return SerializeEnum(true);
        }

        internal TUIPen SerializeEnum(bool isSelected)
        {
            return WriteFlags(Workbook, ShapeProperties, ShadowPass, isSelected, Zoom);
        }

        /// <summary>
        /// Builds a pen from only the given color and width; no shape options are applied.
        /// </summary>
        internal TUIPen FromOldFormat(TUIColor color, double thickness)
        {
            _ = BlackAndWhite;
            return TUIPen.Create(color, thickness);
        }

        /// <summary>
        /// Builds the outline pen. Outside AfterInsertion mode, the line flag (defaulting to
        /// isSelected) must hold and an automatic line color gives null. Shadow modes take the
        /// shadow color instead, and black-and-white printing forces black. The width divided by
        /// 12700 and multiplied by zoom gives the pen width, so the default 9525 gives 0.75 at zoom
        /// 1. Legacy dash and arrow options apply first, then the shape line, if present, overrides
        /// cap, join, miter limit and both arrows.
        /// </summary>
        internal static TUIPen WriteFlags(ExcelFile xls, TShapeProperties shapeProperties, TShadowPass typ, bool isSelected, double zoom)
        {
            var col = shapeProperties.ShapeOptions.RemoveFlag(TShapeOption.lineColor, 0xFF000000);
            if (typ.Mode != TShadowMode.AfterInsertion && !shapeProperties.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, isSelected, 3)) return null;

            double weidth = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineWidth, 12700 * 3 / 4);
            TUIColor lineCol = GetColor(xls, shapeProperties, col, 1, false, out bool auto, 0);
            if (typ.Mode != TShadowMode.AfterInsertion && auto) return null;

            if (typ.Mode != default(TShadowMode))
            {
                lineCol = GetShadowColor(xls, shapeProperties, typ, out auto);
                if (auto) return null;
            }

            var ret = TUIPen.Create(xls.PrintBlackAndWhite ? Colors.Black : lineCol, weidth / 12700 * zoom);
            if (ret == null) return ret;
            
            try
            {
                var style = shapeProperties.ShapeOptions[TShapeOption.lineDashing];
                // The dash style changes only when the option holds a plain value; otherwise the
                // pen keeps its default.
                if (style != null && style.IsPlainValue) ret.DashStyle = ToScalarArray((TLineDashing)checked((int)style.Disposed));
                ret.Zoom100 = zoom;
                ret.HeadArrow = GetHeadArrow(shapeProperties);
                ret.TailArrow = GetTailArrow(shapeProperties);

                // Flat caps and round joins are the defaults when no shape line is present.
                ret.LineCap = TLineCap.Flat;
                ret.LineJoin = TLineJoin.Round;

                var shapeLine = shapeProperties.ShapeLine;
                if (shapeLine != null)
                {
                    var lineCap = shapeLine.GetCap(xls);
                    ret.LineCap = lineCap;
                    var lineJoin = shapeLine.GetJoin(xls);
                    ret.LineJoin = lineJoin;

                    // A missing line style and a style without a miter limit both end with -1.
                    var miterLim = shapeLine.LineStyle == null ? -1 : shapeLine.LineStyle.MiterLim;
                    if (miterLim.HasValue)
                    {
                        ret.MiterLimit = miterLim.Value;
                    }
                    else
                    {
                        ret.MiterLimit = -1;
                    }

                    var headArrow = shapeLine.GetHeadArrow(xls);
                    // With a shape line, an arrow it does not define becomes None, even when the
                    // legacy options define one.
                    if (headArrow.HasValue)
                    {
                        ret.HeadArrow = headArrow.Value;
                    }
                    else
                    {
                        ret.HeadArrow = TLineArrow.None;
                    }
                    var tailArrow = shapeLine.GetTailArrow(xls);
                    if (tailArrow.HasValue)
                    {
                        ret.TailArrow = tailArrow.Value;
                    }
                    else
                    {
                        ret.TailArrow = TLineArrow.None;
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
        /// The style comes from lineStartArrowhead, defaulting to none; length and width codes
        /// default to 1, which maps to Medium.
        /// </summary>
        private static TLineArrow GetHeadArrow(TShapeProperties shapeProperties)
        {
            var headstyle = (TArrowStyle)checked((int)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0));
            if (headstyle != TArrowStyle.None)
            {
                long lnLength = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                long lnWidth = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                return new TLineArrow(headstyle, GetArrowLength(lnLength), GetArrowWidth(lnWidth));
            }
            return TLineArrow.None;
        }

        /// <summary>
        /// Same as the head arrow, reading the lineEnd options instead.
        /// </summary>
        private static TLineArrow GetTailArrow(TShapeProperties shapeProperties)
        {
            var tailstyle = (TArrowStyle)checked((int)shapeProperties.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0));
            if (tailstyle != TArrowStyle.None)
            {
                long lnLength = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                long lnWidth = shapeProperties.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                return new TLineArrow(tailstyle, GetArrowLength(lnLength), GetArrowWidth(lnWidth));
            }
            return TLineArrow.None;
        }

        /// <summary>
        /// Codes 0, 1 and 2 give Small, Medium and Large; any other code gives Medium.
        /// </summary>
        private static TArrowLen GetArrowLength(long v)
        {
            switch (v)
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

        /// <summary>
        /// Codes 0, 1 and 2 give Small, Medium and Large; any other code gives Medium.
        /// </summary>
        private static TArrowWidth GetArrowWidth(long v)
        {
            switch (v)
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
		/// DashSys and DotGEL both give SmallDash, DashDotSys and DashDotGEL share DashDot, and any
		/// unlisted value gives Solid.
		/// </summary>
		public static TUIDashStyle ToScalarArray(TLineDashing escherLineDashing)
		{
			switch ( escherLineDashing )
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
		/// Mirrors rect inside bounds, horizontally for FlipH and vertically for FlipV; only rect
		/// changes, since bounds is a copy.
		/// </summary>
		internal static void SelectCalendar(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shapeProperties)
		{
			if (shapeProperties.FlipH) FlipXCoordinates(ref rect, ref bounds);
			if (shapeProperties.FlipV) FlipYCoordinates(ref rect, ref bounds);
		}

		/// <summary>
		/// Keeps the same gap to the opposite edge: with bounds from 0 to 100, a rectangle at X 10
		/// with width 20 moves to X 70.
		/// </summary>
		private static void FlipXCoordinates(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
		}

		private static void FlipYCoordinates(ref TUIRectangle rect, ref TUIRectangle bounds)
		{
			rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
		}

		/// <summary>
		/// Mirrors every point in place within bounds, by X for FlipH and by Y for FlipV.
		/// </summary>
		internal static void OnViewCreate(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shapeProperties)
		{
			if (shapeProperties.FlipH) FlipXCoordinates(ref points, bounds);
			if (shapeProperties.FlipV) GetPopReceipt(ref points, bounds);
		}

		/// <summary>
		/// Reflects each Y across the bounds: with a top of 0 and a bottom of 50, Y 10 becomes 40.
		/// The array is changed in place.
		/// </summary>
		protected static void GetPopReceipt(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i = checked(i + 1))
			{
				points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
			}
		}

		/// <summary>
		/// Reflects each X across the bounds: with a left of 0 and a right of 100, X 30 becomes 70.
		/// </summary>
		private static void FlipXCoordinates(ref TPointF[] points, TUIRectangle bounds)
		{
			for (int i = 0; i < points.Length; i = checked(i + 1))
			{
				points[i].X = bounds.Right - (points[i].X - bounds.Left);
			}
		}

		/// <summary>
		/// Reads the shape type from ShapeProperties on each access, so it fails if ShapeProperties
		/// is null.
		/// </summary>
		public TShapeType l9ac26e4ebad74a6ebcc99d7e38ca4894
		{
			get { return ShapeProperties.ShapeType; }
		}
    }
}
