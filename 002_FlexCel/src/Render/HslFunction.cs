/*
 * Turns a shape's stored options, or its fill-style object, into brushes and pens for drawing
 * fills, outlines and shadows. Stored colors are 32-bit values whose top byte picks raw RGB, a
 * palette index or a scheme color. Scheme colors can point back at the shape's own fill, line or
 * shadow colors, recursing up to a depth limit, and can then be darkened, lightened, shifted or
 * thresholded. ToNativeColor picks the brush builder: StartScript for fill-style objects, Askpass
 * for images, TestSecond for shaded gradients and LockToETag for solid color. Instance methods
 * only forward the constructor's fields into these static methods.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds one shape's drawing context so that MergeSiblings, GenShiftMask, GetPort, BoolBasic
    /// and OneInOneOut can call the static builders without repeating arguments. Most of the work
    /// is static and takes everything it needs as parameters.
    /// </summary>
    internal class HslFunction
    {
        [Borrower] public IFlxGraphics g;
        /// <summary>
        /// Read by the instance methods for palette lookups, the black-and-white print flag and
        /// color conversion.
        /// </summary>
        [Borrower] public ExcelFile workbook;
        /// <summary>
        /// The shape whose options, fill, line and effects drive the brushes and pens that the
        /// instance methods build.
        /// </summary>
        [Borrower] public TShapeProperties shp;
        /// <summary>
        /// Its StartObject is compared against TypeNameList values to decide whether a fill or line
        /// is drawn and whether the shadow color replaces the shape's own color. Its EnabledDefault
        /// picks which shadow color option is read.
        /// </summary>
        [Borrower] public WackyPerson LegacyControl;
        public TUIRectangle r;
        public readonly TUIRectangle rc;
        public TClippingStyle clippingStyle;
        /// <summary>
        /// Passed as the picture scale by GetPort and as the line zoom by OneInOneOut.
        /// </summary>
        public double intensity;
        public bool forceOwnScale;
        public bool AlwaysBreak;
        public bool exclude;


        /// <summary>
        /// Stores the arguments as given, with no checks. ToNativeColor returns null when
        /// shp.ShapeOptions is null, while MyClassCleanup reads it directly.
        /// </summary>
        public HslFunction(IFlxGraphics g, ExcelFile workbook, TShapeProperties shp, WackyPerson LegacyControl, TUIRectangle r, TUIRectangle rc, double intensity, TClippingStyle clippingStyle, bool forceOwnScale, bool AlwaysBreak, bool exclude)
        {
            this.g = g;
            this.workbook = workbook;
            this.shp = shp;
            this.LegacyControl = LegacyControl;
            this.r = r;
            this.rc = rc;
            this.intensity = intensity;
            this.clippingStyle = clippingStyle;
            this.forceOwnScale = forceOwnScale;
            this.AlwaysBreak = AlwaysBreak;
            this.exclude = exclude;
        }

        /// <summary>
        /// Resolves the color through ChooseColor. When opacity is below 1, it replaces the alpha
        /// with the opacity scaled to 0..255 and rounded, so 0.5 gives alpha 128. An opacity of 1
        /// or more keeps whatever alpha ChooseColor produced.
        /// </summary>
        private static TUIColor ChooseColorId(ExcelFile workbook, TShapeProperties shp, uint colorId, double opacity, bool multiplyByAlpha, out bool colorIsEmpty, int recursion)
        {
            TUIColor ret = ChooseColor(workbook, shp, colorId, multiplyByAlpha, out colorIsEmpty, recursion);
            if (opacity < 1)
            {
                return TUIColor.FromArgb((int)Math.Round(opacity * 255), (int)ret.R, (int)ret.G, (int)ret.B);
            }
            return ret;
        }
        
        private static TUIColor ChooseColor(ExcelFile workbook, TShapeProperties shp, uint color, bool multiplyByAlpha, out bool colorIsEmpty, int recursion)
        {
            colorIsEmpty = false;
            // The top byte holds flag bits, tested in the order 0x01, 0x08, 0x10. A value with
            // several bits set takes the first matching branch, so a top byte of 0xFF is read as
            // raw color.
            int type = (int)((color & 0xFF000000) >> 24);

            if (((type & 0x01) != 0)) /* raw color */
            {
                // For raw color the low byte is red, the next byte green and the third blue, so
                // 0x01332211 gives R=0x11, G=0x22 and B=0x33.
                return TUIColor.FromArgb((int)(color & 0x000000FF), (int)((color & 0x0000FF00) >> 8), (int)((color & 0x00FF0000) >> 16));
            }
            else if ((type & 0x0008) != 0) /* color index */
            {
                // Only the low 16 bits carry the index. Indices 0 to 7 and a few fixed values map
                // to named or system colors; every other index goes to the workbook palette.
                int colorIndex = (int)(color & 0x0000FFFF);
                switch (colorIndex)
                {
                    case 0: return Colors.Black;
                    case 1: return Colors.White;
                    case 2: return Colors.Red;
                    case 3: return Colors.Lime;
                    case 4: return Colors.Blue;
                    case 5: return Colors.Yellow;
                    case 6: return Colors.Magenta;
                    case 7: return Colors.Cyan;

                    case 64: return TUISystemColors.WindowText;
                    case 65: return TUISystemColors.Window;
                    case 73: return Colors.Silver; /* Should be Window color if fUseShapeAnchor, but that's only available on Charts, that are unsupported. */
                    case 77: return TUISystemColors.WindowText;
                    case 78: return TUISystemColors.Window;
                    case 79: return Colors.Black; /* Should be Window color if fUseShapeAnchor, but that's only available on Charts, that are unsupported. */
                    case 80: return TUISystemColors.Info; 
                    case 81: return TUISystemColors.InfoText;
                    case 0x7FFF: return TUISystemColors.WindowText;
                    default:
                        // For example, index 16 becomes palette entry 9 and index 8 becomes entry
                        // 1. Indices that land at 0 or below, or past ColorPaletteCount, reach the
                        // fallback on the next line.
                        colorIndex -= 7; //Color "7" is the standard index 0. (0 is automatic).
                        if (colorIndex > 0 && colorIndex <= workbook.ColorPaletteCount) return workbook.GetColorPalette(colorIndex);
                        // Out-of-range indices give white when multiplyByAlpha is true and black
                        // otherwise. MyClassCleanup passes false, so line colors fall back to
                        // black.
                        return multiplyByAlpha ? Colors.White : Colors.Black;
                }
            }
            else if ((type & 0x10) != 0) /* shape scheme color */
            {
                // The whole 32-bit value, flags included, is passed on, and GetSchemeColor decodes
                // its own fields from it. The recursion count travels with it so that colors
                // referring to other colors stop nesting.
                return GetSchemeColor(workbook, shp, color, recursion);
            }
            else /* raw color when fPaletteSupport is not set. */
            {
                // Uses the same byte layout as the raw branch above. A value with no flag bits,
                // such as 0x00808080, ends up here and gives gray 128,128,128.
                return TUIColor.FromArgb((int)(color & 0x000000FF), (int)((color & 0x0000FF00) >> 8), (int)((color & 0x00FF0000) >> 16));
            }
        }

        
        /// <summary>
        /// Maps indices 0 to 20 to platform system colors. Index 20, and anything outside that
        /// range, yields TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSystemColor(long systemColor)
        {
            switch (systemColor)
            {
                case 0: return TUISystemColors.Control;
                case 1: return TUISystemColors.WindowText;
                case 2: return TUISystemColors.Menu;
                case 3: return TUISystemColors.Highlight;
                case 4: return TUISystemColors.HighlightText;
                case 5: return TUISystemColors.ActiveCaptionText;
                case 6: return TUISystemColors.ActiveCaption;
                case 7: return TUISystemColors.ControlLight;
                case 8: return TUISystemColors.ControlDark;
                case 9: return TUISystemColors.ControlText;
                case 10: return TUISystemColors.GrayText;
                case 11: return TUISystemColors.InactiveCaption;
                case 12: return TUISystemColors.InactiveCaptionText;
                case 13: return TUISystemColors.Info;
                case 14: return TUISystemColors.InfoText;
                case 15: return TUISystemColors.MenuText;
                case 16: return TUISystemColors.ScrollBar;
                case 17: return TUISystemColors.Window;
                case 18: return TUISystemColors.WindowFrame;
                case 19: return TUISystemColors.ControlLightLight;
                case 20: return TUIColor.Empty;
                default: return TUIColor.Empty;
            }
        }

        /// <summary>
        /// Adds offset and clamps the result into 0..255, so 230 + 40 gives 255 and 10 - 40 gives
        /// 0.
        /// </summary>
        private static int AddClamped(int value, int offset)
        {
            int ret = value + offset;
            if (ret < 0) ret = 0;
            if (ret > 255) ret = 255;
            return ret;
        }
        
        /// <summary>
        /// Shifts red, green and blue by the same amount with clamping and leaves alpha unchanged.
        /// </summary>
        private static TUIColor AddToColor(TUIColor color, int value)
        {
            return TUIColor.FromArgb((int)color.A, AddClamped(color.R, value), AddClamped(color.G, value), AddClamped(color.B, value));
        }

        /// <summary>
        /// Works like AddToColor but takes a separate offset per channel. GetSchemeColor uses it
        /// for the gray-based transform.
        /// </summary>
        private static TUIColor AddToColorChannels(TUIColor color, int r, int g, int b)
        {
            return TUIColor.FromArgb((int)color.A, AddClamped(color.R, r), AddClamped(color.G, g), AddClamped(color.B, b));
        }

        /// <summary>
        /// Scales a channel and clamps it into 0..255. The cast truncates, so 200 * 0.6 gives 120.
        /// The checked cast throws OverflowException when the product is beyond the int range.
        /// </summary>
        private static int MultiplyClamped(int value, double intensity)
        {
            int valInt = checked((int)(value * intensity));
            if (valInt < 0) return 0;
            if (valInt > 255) return 255;
            return valInt;
        }

        /// <summary>
        /// Multiplies each color channel by intensity and keeps alpha, so intensity 0.6 turns 200
        /// into 120. Values of intensity above 1 brighten the channel, up to the 255 clamp.
        /// </summary>
        private static TUIColor DarkenColor(TUIColor color, double intensity)
        {
            return TUIColor.FromArgb((int)color.A, MultiplyClamped(color.R, intensity), MultiplyClamped(color.G, intensity), MultiplyClamped(color.B, intensity));
        }

        /// <summary>
        /// Scales each channel's distance from 255 instead of the channel itself, which pulls the
        /// color toward white. With intensity 0.6 a channel of 0 becomes 255 - 153 = 102, while 255
        /// stays 255. The unchecked block covers only the subtractions written here;
        /// MultiplyClamped keeps its own checked cast.
        /// </summary>
        private static TUIColor LightenColor(TUIColor color, double intensity)
        {
            unchecked
            {
                return TUIColor.FromArgb((int)color.A,
                    255 - MultiplyClamped(255 - color.R, intensity),
                    255 - MultiplyClamped(255 - color.G, intensity),
                    255 - MultiplyClamped(255 - color.B, intensity));
            }
        }

        /// <summary>
        /// Maximum nesting for scheme colors that refer to other shape colors. Deeper lookups
        /// resolve to TUIColor.Empty instead of recursing further.
        /// </summary>
        private const int COLOR_RECURSION_LIMIT = 20;
        /// <summary>
        /// Decodes a scheme color. The low byte chooses a base color: a system color, one of the
        /// shape's stored colors, or an inline RGB. Bits 16 to 23 hold a parameter, mask 0x0F00
        /// chooses a transform that uses that parameter, and bits 0x4000 and 0x2000 post-process
        /// the result.
        /// </summary>
        private static TUIColor GetSchemeColor(ExcelFile workbook, TShapeProperties shp, long schemeColor, int recursion)
        {
            if (recursion > COLOR_RECURSION_LIMIT) return TUIColor.Empty;

            // Small values are plain system color indices and need no further decoding.
            if (schemeColor <= 0x14) return GetSystemColor(schemeColor);


            TUIColor ret = TUIColor.Empty;

            //Color Definition
            if ((schemeColor & 0xFF) <= 0x14) ret = GetSystemColor(schemeColor & 0xFF);
            // Bit 0x8000 overrides the system color taken from the low byte with gray. The switch
            // below can still replace that gray.
            if ((schemeColor & 0x8000) != 0) ret = Colors.Gray; //Found in Excel shapes.
            // The parameter is 0 to 255; for example, 0x00800000 gives 128. It is the amount used
            // by the transforms below and the green channel of the inline 0xFF color.
            int parameter = (int)((schemeColor & 0x00FF0000) >> 16);
            bool colorIsEmpty;
            // Low bytes 0xF0 to 0xF7, except 0xF4, reread one of the shape's stored color options
            // with its opacity and resolve it one level deeper. Low bytes not listed keep the
            // value set above.
            switch (schemeColor & 0xFF)
            {
                case 0xF0: //Fill color
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF1: //Line color, or fill color when there is no line
                    // When the flag read from fNoLineDrawDash is true, the line color is used,
                    // with raw gray 0x00808080 as its fallback. Otherwise the fill color stands
                    // in.
                    ret = shp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)
                        ? ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x00808080L), shp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out colorIsEmpty, recursion + 1)
                        : ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF2: //Line color
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF3: //Shadow color
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF5: //Fill back color
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF6: //Line back color
                    // Unlike the other cases, the line back color is resolved at full opacity.
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xF7: //Fill color
                    ret = ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out colorIsEmpty, recursion + 1);
                    break;

                case 0xFF:
                    // In the inline color, bits 8 to 15 give red, bits 16 to 23 give green and the
                    // top byte gives blue. So 0x332211FF yields R=0x11, G=0x22 and B=0x33.
                    ret = TUIColor.FromArgb((int)((schemeColor & 0x0000FF00) >> 8), parameter, (int)((schemeColor & 0xFF000000) >> 24));
                    break;
            }

            //Color transformations

            switch (schemeColor & 0x0F00)
            {
                // Transforms act on whatever base color was chosen, including TUIColor.Empty when
                // nothing matched. A parameter of 128 scales the channels by 128/255, so 200
                // becomes 100.
                case 0x100: //Darken
                    ret = DarkenColor(ret, parameter / 255.0);
                    break;
                case 0x200: //Lighten
                    // With parameter 128, a channel of 100 becomes 255 - (int)(155 * 128 / 255) =
                    // 255 - 77 = 178.
                    ret = LightenColor(ret, parameter / 255.0);
                    break;
                case 0x300: //Add
                    // Shifts every channel up by the parameter, clamped, so a parameter of 40
                    // turns 230 into 255.
                    ret = AddToColor(ret, parameter);
                    break;
                case 0x400: //Subtract
                    // The same shift downward: a parameter of 40 turns 30 into 0.
                    ret = AddToColor(ret, -parameter);
                    break;
                case 0x500: //Take the color from a gray
                    // Builds a gray with every channel equal to the parameter, takes the current
                    // color's channels from it and clamps the result. This color is created without
                    // an explicit alpha.
                    ret = AddToColorChannels(TUIColor.FromArgb(parameter, parameter, parameter), -ret.R, -ret.G, -ret.B);
                    break;
                case 0x600: /* Values less than a, become 0, the rest become 255 */
                    // This is a threshold. With parameter 128 a channel of 127 becomes 0 and a
                    // channel of 128 becomes 255; alpha is kept.
                    int r = (ret.R < parameter) ? 0 : 255;
                    int g = (ret.G < parameter) ? 0 : 255;
                    int b = (ret.B < parameter) ? 0 : 255;
                    ret = TUIColor.FromArgb((int)ret.A, r, g, b);
                    break;
            }

            // Bit 0x4000 flips the top bit of each channel, so 0x10 becomes 0x90 and 0xC0 becomes
            // 0x40. It runs before the 0x2000 inversion, so with both bits set each channel
            // becomes 255 minus the flipped value.
            if ((schemeColor & 0x4000) != 0) ret = TUIColor.FromArgb(ret.R ^ 0x80, ret.G ^ 0x80, ret.B ^ 0x80);
            // Bit 0x2000 inverts each channel, so 0x30 becomes 0xCF.
            if ((schemeColor & 0x2000) != 0) ret = TUIColor.FromArgb(255 - ret.R, 255 - ret.G, 255 - ret.B);

            return ret;
        }

        /// <summary>
        /// Returns true when LegacyControl.StartObject equals TypeNameList.dLGRelativeRect or when
        /// condition is false. It reads only instance state and changes nothing.
        /// </summary>
        protected bool ParseDateTime(bool condition)
        {
            return (LegacyControl.StartObject == TypeNameList.dLGRelativeRect
                || !condition);
        }

        /// <summary>
        /// Builds a symmetric blend of 2n-1 stops from n stops. The original stops are reversed and
        /// squeezed into 0..position, then mirrored into position..1. For stops A at 0 and B at 1
        /// with position 0.5, the result is B at 0, A at 0.5 and B at 1. Both halves of the loop
        /// write index n-1 with the same stop.
        /// </summary>
        private static TUIColorBlend MirrorBlend(TUIColorBlend blend, double position)
        {
            int n = blend.Count;
            TUIColorBlend ret = new TUIColorBlend(n * 2 - 1);

            for (int i = 0; i < n; i++)
            {
                ret[i] = new TUIGradientStop((1 - blend[n - i - 1].Position) * position, blend[n - 1 - i].Color);
                ret[n * 2 - 2 - i] = new TUIGradientStop(position + blend[n - i - 1].Position * (1 - position), blend[n - 1 - i].Color);
            }

            return ret;
        }

        /// <summary>
        /// Reads gradient stops stored in the shape as bytes: a 6-byte header, then 8-byte entries,
        /// each holding a 32-bit color and, at byte 5, a 16-bit position in 1/256 steps. Stop
        /// opacity runs from beginAlpha to endAlpha unless alpha gives one value per stop. The
        /// blend is then padded at both ends, inverted under exclude, and mirrored around focus
        /// when focus lies strictly between 0 and 1.
        /// </summary>
        private static TUIColorBlend GetShadeBlend(ExcelFile workbook, TShapeProperties shp, byte[] shadeColors, double beginAlpha, double endAlpha, byte[] alpha,
                double focus, bool exclude, bool negativeFocus, TUIColor mainColor, TUIColor secondaryColor, bool reverse)
        {
            int n = 0;
            if (shadeColors != null && shadeColors.Length > 0)
                n = (shadeColors.Length - 6) / 8; //6 is the size of the array header.
            TUIColorBlend ret = new TUIColorBlend(n);


            int offset = 6;
            for (int i = 0; i < n; i++)
            {
                double pos;
                // The alpha bytes are used only when there is exactly one per stop. Otherwise
                // opacity is spread evenly, so begin 1 and end 0.5 over three stops give 1, 0.75
                // and 0.5.
                if (alpha == null || alpha.Length != n)
                {
                    pos = beginAlpha + (endAlpha - beginAlpha) * i / (double)(n - 1);
                }
                else
                {
                    pos = alpha[i] / 255.0;
                }


                bool cEmpty;
                // pos is passed as the opacity argument, not as a position; the stop's position
                // comes from colorPos. The recursion count restarts at 0 for each stop.
                TUIColor col = ChooseColorId(workbook, shp, BitConverter.ToUInt32(shadeColors, offset), pos, true, out cEmpty, 0);
                // Bytes 0x80 and 0x00 at offsets 5 and 6 of an entry read as 128, which gives
                // position 0.5.
                double colorPos = BitConverter.ToUInt16(shadeColors, offset + 5) / 256.0;

                // Reversing writes the stops back to front with mirrored positions, so stops at
                // 0.2 and 0.9 become 0.1 and 0.8 in ascending slots.
                if (reverse)
                    ret[n - 1 - i] = new TUIGradientStop(1 - colorPos, col);
                else
                    ret[i] = new TUIGradientStop(colorPos, col);


                offset += 8;
            }

            // Under exclude, the colors used to pad the ends are swapped, and the blend is
            // inverted after padding.
            TUIColor minColor = exclude ? secondaryColor : mainColor;
            TUIColor maxColor = exclude ? mainColor : secondaryColor;

            ret.EnsureMinimumAndMaximum(minColor, maxColor);
            if (exclude) ret.InvertColorBlend();


            if (focus > 0 && focus < 1)
            {
                // With focus 0.3, f is 0.3 when exactly one of negativeFocus and exclude is set,
                // and 0.7 when both or neither are set.
                bool ex = (negativeFocus != exclude); //Xor
                double f = ex ? focus : (1 - focus);
                ret = MirrorBlend(ret, f);
            }

            return ret;
        }

        /// <summary>
        /// Builds a gradient brush from the shape's stored shade options. ShadeCenter and
        /// ShadeShape get a path gradient; every other fill type passed in gets a linear one.
        /// Returns null when the fill rectangle has no width or height.
        /// </summary>
        internal static TUIBrush TestSecond(ExcelFile workbook, TShapeProperties shp, TUIRectangle r, TFillType fillType)
        {
            TUIRectangle rct = r;

            // When the flag read from fNoFillHitTest is set, the fill rectangle comes from the
            // four fillRect options, each read with 0, instead of r. If none is stored the
            // rectangle is empty and no brush is made.
            if (shp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                rct = TUIRectangle.FromLTRB(shp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                                            shp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                                            shp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                                            shp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }

            if (rct.Width <= 0 || rct.Height <= 0) return null;

            bool cEmpty;
            double opacity1 = shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // In black-and-white printing both the main and the secondary colors are white.
            TUIColor colorMain = workbook.PrintBlackAndWhite
                                ? Colors.White
                                : ChooseColorId(workbook, shp, shp.ShapeOptions.BackpatchSize(TShapeOption.fillColor, UInt32.MaxValue), opacity1, true, out cEmpty, 0);
            
            double opacity2 = shp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor colorSecondary = workbook.PrintBlackAndWhite
                                ? Colors.White
                                : ChooseColorId(workbook, shp, shp.ShapeOptions.BackpatchSize(TShapeOption.fillBackColor, UInt32.MaxValue), opacity2, true, out cEmpty, 0);

            // Center and shape shades ignore fillAngle and start with exclude false; the other
            // shade types start with exclude true.
            bool noAngle = fillType == TFillType.ShadeCenter || fillType == TFillType.ShadeShape;


            // The angle is reduced into the open range -360..360 but keeps its sign, which matters
            // below. So 450 becomes 90 and -450 becomes -90.
            double angle = noAngle ? 0 : shp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angle <= -360) angle += 360;
            while (angle >= 360) angle -= 360;

            double focus = shp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);

            bool exclude = !noAngle;
            bool negativeFocus = false;

            // Focus is clamped to -100..100 and then turned into a 0..1 fraction, so 50 gives 0.5.
            // A value of -50 first becomes 50, flips exclude and negativeFocus, and also gives
            // 0.5.
            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;

            if (focus < 0)
            {
                focus = 100 + focus;
                exclude = !exclude;

                negativeFocus = !negativeFocus;
            }

            focus = 1 - focus / 100;

            // A stored focus of 0 or -100 reaches here with focus 1. It becomes 0, so no mirroring
            // happens later, and exclude flips once more. For -100 this undoes the flip made in
            // the negative branch. A focus of 100 gives 0 without this flip.
            if (focus >= 1) //focus <= -100
            {
                focus = 0;
                exclude = !exclude;

            }

            // A negative angle flips exclude again. An odd number of flips in total swaps the main
            // and secondary colors and their opacities on the next line.
            if (angle < 0) exclude = !exclude;

            if (exclude) PerformSwap(ref opacity1, ref colorMain, ref opacity2, ref colorSecondary); //exchange main and secondary;

            byte[] shadeColors = shp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
            byte[] alpha = shp.ShapeOptions.GetGradientStopAlpha();

            // proportional stays true, so AdjustAngle never subtracts the shape rotation for these
            // brushes.
            bool proportional = true;
            // Only ShadeScale asks the linear brush to scale the gradient.
            bool scale = fillType == TFillType.ShadeScale;


            // The center sits at the fillToLeft and fillToTop fractions of r. For r with Left 10
            // and Width 100, a fillToLeft of 0.5 puts the center at x 60. ShadeShape below builds
            // the same brush and differs only in forcing a plain two-color blend when printing in
            // black and white.
            if(fillType == TFillType.ShadeCenter)
            {
                double fillToLeft = shp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                double fillToTop = shp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                TPointF center = new TPointF(r.Left + fillToLeft * r.Width, r.Top + fillToTop * r.Height);

                TUIPathGradientBrush brush = TUIPathGradientBrush.FromBinder(true, rct, center);
                brush.CenterColor = colorMain;
                brush.SurroundColor = colorSecondary;
                // A detailed blend is built when stops are stored or focus is nonzero. Otherwise a
                // smooth blend runs from the surround color at 0 to the center color at 1.
                if ((shadeColors != null && shadeColors.Length > 0) || focus != 0)
                    brush.InterpolationColors = ExpandBlend(GetShadeBlend(workbook, shp, shadeColors, opacity1, opacity2, alpha, focus, exclude, negativeFocus, colorMain, colorSecondary, noAngle));
                else
                    brush.InterpolationColors = InterpolateColors(colorSecondary, colorMain, 0, 1);

                return brush;
            }

            if (fillType == TFillType.ShadeShape)
            {
                double fillToLeft = shp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                double fillToTop = shp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                TPointF center = new TPointF(r.Left + fillToLeft * r.Width, r.Top + fillToTop * r.Height);

                TUIPathGradientBrush brush = TUIPathGradientBrush.FromBinder(true, rct, center);
                brush.CenterColor = colorMain;
                brush.SurroundColor = colorSecondary;

                if (workbook.PrintBlackAndWhite)
                {
                    brush.InterpolationColors = InterpolateColors(colorSecondary, colorMain, 0, 1);
                }
                else
                {
                    if ((shadeColors != null && shadeColors.Length > 0) || focus != 0)
                        brush.InterpolationColors = ExpandBlend(GetShadeBlend(workbook, shp, shadeColors, opacity1, opacity2, alpha, focus, exclude, negativeFocus, colorMain, colorSecondary, noAngle));
                    else
                        brush.InterpolationColors = InterpolateColors(colorSecondary, colorMain, 0, 1);
                }

                return brush;
            }


            // The fill angle is negated and reduced by 90, so a fillAngle of 45 gives -135 and 0
            // gives -90.
            angle = AdjustAngle(shp, proportional, -angle - 90);
            TUILinearGradientBrush linearBrush =
                TUILinearGradientBrush.Create(rct, colorMain, colorSecondary, angle, scale);

            // The linear fallback runs from main to secondary, the opposite order of the
            // path-brush fallbacks above.
            if ((shadeColors != null && shadeColors.Length > 0) || focus != 0)
                linearBrush.InterpolationColors = ExpandBlend(GetShadeBlend(workbook, shp, shadeColors, opacity1, opacity2, alpha, focus, exclude, negativeFocus, colorMain, colorSecondary, noAngle));
            else
                linearBrush.InterpolationColors = InterpolateColors(colorMain, colorSecondary, 0, 1);

            return linearBrush;

        }

        /// <summary>
        /// When a shape is given and proportional is false, subtracts the shape's rotation, negated
        /// if exactly one of FlipH and FlipV is set. For example, angle 90 with rotation 30 and
        /// only FlipH gives 90 + 30 = 120. Otherwise the angle is returned unchanged.
        /// </summary>
        private static double AdjustAngle(TShapeProperties shp, bool proportional, double angle)
        {
            if (shp != null && !proportional)
            {
                double shapeRotation = shp.ShapeOptions.As1616(TShapeOption.Rotation, 0);

                if (shp.FlipH ^ shp.FlipV) shapeRotation = -shapeRotation;
                return angle - shapeRotation;
            }


            return angle;
        }

        /// <summary>
        /// Swaps b with d and a with c. TestSecond passes the main opacity and color followed by
        /// the secondary ones, so both pairs trade places.
        /// </summary>
        private static void PerformSwap(ref double a, ref TUIColor b, ref double c, ref TUIColor d)
        {
            TUIColor bb = b;
            b = d;
            d = bb;

            double cc = c;
            c = a;
            a = cc;
        }

        /// <summary>
        /// Loads the shape's fill picture and reports its size and the image attributes needed to
        /// draw it; returns null when there is no picture stream. Width and height are multiplied
        /// by scale. If either ends up 0, both are replaced by the image's own size in points,
        /// unscaled. Pattern fills are recolored with the back color as base and the fill color as
        /// mask. Other fills get transparency only when fillOpacity is below 1.
        /// </summary>
        internal static TUIImage GoToFile1(ExcelFile workbook, TShapeProperties shp, TFillType fillType, out TUIImageAttributes transform, out double width, out double height, double scale)
        {
            using (Stream picture = shp.ReadCLIHeader(workbook, fillType, false, out transform, out width, out height))
            {
                if (picture == null) return null;
                TUIImage ret = TUIImage.FromStream(picture);
                width = width * scale;
                height = height * scale;
                if (width == 0 || height == 0) 
                {
                    width = ret.WidthInPoints;
                    height = ret.HeightInPoints;
                }

                double opacity = shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                if (fillType == TFillType.Pattern)
                {
                    bool cEmpty;

                    TUIColor baseColor = ChooseColorId(workbook, shp, shp.ShapeOptions.BackpatchSize(TShapeOption.fillBackColor, UInt32.MaxValue), opacity, true, out cEmpty, 0);
                    TUIColor maskColor = ChooseColorId(workbook, shp, shp.ShapeOptions.BackpatchSize(TShapeOption.fillColor, UInt32.MaxValue), opacity, true, out cEmpty, 0);
                    TUIImageAttributes.ColorImage(ref transform, baseColor, maskColor);
                }
                else if (opacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref transform, opacity);
                }

                return ret;
            }
        }

        /// <summary>
        /// Creates a texture brush from the shape's picture, or returns null when none is found.
        /// The loaded image and its attributes are disposed in the finally block whether or not a
        /// brush is made. The texture bitmap is disposed when its using block ends, right after
        /// TUITextureBrush.Create returns.
        /// </summary>
        internal static TUIBrush Askpass(IFlxGraphics g, ExcelFile workbook, TShapeProperties shp, TFillType fillType, TUIRectangle r, double scale)
        {
            TUIImage ps = null;
            TUIImageAttributes transform = null;

            try
            {
                double objectWidth;
                double objectHeight;
                ps = GoToFile1(workbook, shp, fillType, out transform, out objectWidth, out objectHeight, scale);
                if (ps == null) return null;
                using (TUIImage bmp = ps.GetTextureBitmap(transform))
                {
                    double[] param = HandleInvite(fillType, ref r, scale, bmp);
                    
                    return TUITextureBrush.Create(bmp, param, g.GetMatrix());
                }
            }
            finally
            {
                if (ps != null) ps.Dispose();
                if (transform != null) transform.Dispose();
            }
        }

        /// <summary>
        /// Builds the six transform values for a texture brush; r is passed by ref but not changed.
        /// Translation is the rectangle's top-left corner and skew stays 0. Pictures stretch to r
        /// when all sizes are positive: r of 200 by 100 over a 50 by 25 bitmap gives scales 4 and
        /// 4. Pictures with any zero size use 1, and textures and patterns use scale on both axes.
        /// </summary>
        public static double[] HandleInvite(TFillType fillType, ref TUIRectangle r, double scale, TUIImage bmp)
        {

            //scaleX, skewY, skewX, scaleY, transX, transY
            double[] param = new double[6];
            param[4] = r.Left;
            param[5] = r.Top;

            if (fillType == TFillType.Picture && bmp.Width > 0 && bmp.Height > 0 && r.Height > 0 && r.Width > 0)
            {
                param[0] = r.Width / bmp.Width;
                param[3] = r.Height / bmp.Height;
            }
            else if (fillType != TFillType.Picture)
            {
                param[0] = scale;
                param[3] = scale;
            }
            else
            {
                param[0] = 1;
                param[3] = 1;
            }
            

            return param;
        }

        /// <summary>
        /// Builds a solid brush from the fill color at fillOpacity, or white in black-and-white
        /// printing. When shadow.StartObject is not TypeNameList.dLGRelativeRect, the color from
        /// GetShadowColor is used instead. Returns null when that color comes back empty or
        /// ApplyModifier rejects the modifier.
        /// </summary>
        internal static TUIBrush LockToETag(ExcelFile workbook, TShapeProperties shp, WackyPerson shadow, LeafFriendFcn modifier)
        {
            double opacity = shp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

            bool cEmpty = false;
            TUIColor ret = workbook.PrintBlackAndWhite
                    ? Colors.White
                    : ChooseColorId(workbook, shp, shp.ShapeOptions.BackpatchSize(TShapeOption.fillColor, UInt32.MaxValue), opacity, true, out cEmpty, 0);

            // This empty check is skipped when shadow.StartObject is TypeNameList.IsRootClass.
            if (shadow.StartObject != TypeNameList.IsRootClass && cEmpty) return null;

            if (shadow.StartObject != TypeNameList.dLGRelativeRect)
            {
                ret = GetShadowColor(workbook, shp, shadow, out cEmpty);
                if (cEmpty) return null;
            }

            if (!ApplyModifier(ref ret, modifier)) return null;

            return TUISolidBrush.Create(ret);
        }

        /// <summary>
        /// An outer shadow effect stored on the shape takes priority, and its color counts as empty
        /// when alpha is 0. Otherwise the shadowColor option is read, or shadowHighlight when
        /// EnabledDefault is above 1, together with shadowOpacity. The fallback 0x808080 has no
        /// flag bits and resolves to gray 128,128,128.
        /// </summary>
        private static TUIColor GetShadowColor(ExcelFile workbook, TShapeProperties shp, WackyPerson shadow, out bool cEmpty)
        {
            if (shp.ShapeEffects != null && shp.ShapeEffects.HasOuterShadowEffect())
            {
                TUIColor retOut = shp.ShapeEffects.Properties.EffectLst.OuterShadow.ShadowColor.ToColor(workbook);
                cEmpty = retOut.A == 0;
                return retOut;
            }

            TShapeOption shadowColor = shadow.EnabledDefault <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
            return ChooseColorId(workbook, shp, (uint)shp.ShapeOptions.AsLong(shadowColor, 0x808080L), shp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out cEmpty, 0);
        }

        /// <summary>
        /// TextArea lightens by 0.6 and Executors by 0.8; Indices darkens by 0.6 and CodeOnly by
        /// 0.8. NsSymbol, or any other value, leaves the color unchanged. Lightening by 0.8 turns a
        /// channel of 0 into 255 - 204 = 51, and darkening by 0.8 turns 200 into 160. Returns false
        /// only for UserStreamAcl, and callers then return no brush.
        /// </summary>
        private static bool ApplyModifier(ref TUIColor color, LeafFriendFcn modifier)
        {
            switch (modifier)
            {
                case LeafFriendFcn.UserStreamAcl:
                    return false;

                case LeafFriendFcn.TextArea:
                    color = LightenColor(color, 0.6);
                    break;

                case LeafFriendFcn.Executors:
                    color = LightenColor(color, 0.8);
                    break;

                case LeafFriendFcn.Indices:
                    color = DarkenColor(color, 0.6);
                    break;

                case LeafFriendFcn.CodeOnly:
                    color = DarkenColor(color, 0.8);
                    break;

                case LeafFriendFcn.NsSymbol:
                default: break;
            }

            return true;
        }

        /// <summary>
        /// Returns the fill brush for the instance's shape, with intermediate false and no tint.
        /// </summary>
        internal TUIBrush MergeSiblings()
        {
            return GenShiftMask(false);
        }


        internal TUIBrush GenShiftMask(bool intermediate)
        {
            return GetPort(intermediate, LeafFriendFcn.NsSymbol);
        }

        /// <summary>
        /// Forwards the instance fields to ToNativeColor, with intensity serving as the picture
        /// scale.
        /// </summary>
        internal TUIBrush GetPort(bool intermediate, LeafFriendFcn modifier)
        {
            return ToNativeColor(g, workbook, r, shp, LegacyControl, intensity, intermediate, modifier);
        }


        /// <summary>
        /// Picks a brush builder. A shape with a fill-style object gets null when it has no fill,
        /// LockToETag when StartObject is not TypeNameList.dLGRelativeRect, and StartScript
        /// otherwise. Without one, fillType is read from the options, but only when StartObject is
        /// dLGRelativeRect. Pictures, textures and patterns then go to Askpass, and shades go to
        /// TestSecond. Solid fills, other types and other StartObject values go to LockToETag.
        /// </summary>
        protected static TUIBrush ToNativeColor(IFlxGraphics g, ExcelFile workbook, TUIRectangle rcc, TShapeProperties s, WackyPerson shadow,
            double intensity, bool intermediate, LeafFriendFcn modifier)
        {
            if (s.ShapeOptions == null) return null;
            if (s.ShapeFill != null)
            {
                if (!s.ShapeFill.HasFill) return null;
                if (shadow.StartObject != TypeNameList.dLGRelativeRect) return LockToETag(workbook, s, shadow, modifier);
                TFillStyle fs = s.ShapeFill.GetFill(workbook);
                return StartScript(rcc, g, workbook, fs, intensity, modifier, s);
            }
            else
            {
                // Operator precedence groups the first part as dLGRelativeRect or (HasAggregate
                // and not intermediate). The fNoFillHitTest flag, read with the opposite of
                // intermediate as its fallback, must also be false; in that case nothing is
                // filled.
                if ((shadow.StartObject == TypeNameList.dLGRelativeRect || shadow.StartObject == TypeNameList.HasAggregate && !intermediate) && !s.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !intermediate, 4))
                {
                    return null;
                }

                if (shadow.StartObject == TypeNameList.dLGRelativeRect)
                {
                    int fillType = s.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                    switch ((TFillType)fillType)
                    {
                        case TFillType.Pattern:
                        case TFillType.Texture:
                        case TFillType.Picture:
                            return Askpass(g, workbook, s, (TFillType)fillType, rcc, intensity);

                        case TFillType.Shade:
                        case TFillType.ShadeCenter:
                        case TFillType.ShadeShape:
                        case TFillType.ShadeScale:
                        case TFillType.ShadeTitle:
                            return TestSecond(workbook, s, rcc, (TFillType)fillType);
                    }
                }
            }

            return LockToETag(workbook, s, shadow, modifier);
        }


        /// <summary>
        /// Same as StartScript with the NsSymbol modifier, which leaves solid colors untouched.
        /// </summary>
        public static TUIBrush SetColorBgra(TUIRectangle ir, IFlxGraphics g, ExcelFile workbook, TFillStyle fill, double alpha, TShapeProperties shp)
        {
            return StartScript(ir, g, workbook, fill, alpha, LeafFriendFcn.NsSymbol, shp);
        }
        /// <summary>
        /// Builds a brush for a fill-style object. NoFill, Group, null and unknown types give null.
        /// Here alpha is not an opacity but the texture scale passed on to HandleInvite. Solid
        /// fills are tinted by header through ApplyModifier; gradients, pictures and patterns
        /// ignore header.
        /// </summary>
        public static TUIBrush StartScript(TUIRectangle ir, IFlxGraphics g, ExcelFile workbook, TFillStyle fill, double alpha, LeafFriendFcn header, TShapeProperties shp)
        {
            if (fill == null) return null;
            switch (fill.FillStyleType)
            {
                case TFillStyleType.NoFill:
                default:
                    return null;

                case TFillStyleType.Solid:
                    TUIColor ret = workbook.PrintBlackAndWhite ? Colors.White : ((TSolidFill)fill).Color.ToColor(workbook);
                    if (!ApplyModifier(ref ret, header)) return null;
                    return TUISolidBrush.Create(ret);

                case TFillStyleType.Gradient:
                    if (workbook.PrintBlackAndWhite) return TUISolidBrush.Create(Colors.White);
                    // A rectangle with no width or height, or a gradient with no stops, gives no
                    // gradient brush.
                    if (ir.Width == 0 || ir.Height == 0) return null;


                    TGradientFill gr = (TGradientFill)fill;

                    TUIRectangle r = ir;
                    
                    TDrawingLinearGradient gradLin = gr.GradientDef as TDrawingLinearGradient;
                    TDrawingGradientStop[] colors = gr.GradientStops;
                    if (colors == null || colors.Length < 1) return null;

                    if (gradLin != null)
                    {
                        // The first and last stops give the brush's end colors and also pad the
                        // blend ends in GetGradientBlend.
                        TUIColor c1 = gr.GradientStops[0].Color.ToColor(workbook);
                        TUIColor c2 = gr.GradientStops[gr.GradientStops.Length - 1].Color.ToColor(workbook);
                        
                        // When RotateWithShape is false, the shape's rotation is subtracted first.
                        // The result is then taken modulo 360 through FlxUtils.MathMod.
                        double angle = FlexCel.Core.FlxUtils.MathMod(HslFunction.AdjustAngle(shp, gr.RotateWithShape, gradLin.Angle), 360);

                        TUILinearGradientBrush refl =
                            TUILinearGradientBrush.Create(r, c1, c2, angle, gradLin.Scaled);

                        // The fuller blend is used only when TUIColorBlend.HasInterpolationColors
                        // reports it for these stops. Otherwise a two-color blend runs from c1 to
                        // c2.
                        if (TUIColorBlend.HasInterpolationColors(colors))
                            refl.InterpolationColors = ExpandBlend(GetGradientBlend(colors, workbook, false, c1, c2));
                        else
                            refl.InterpolationColors = InterpolateColors(c1, c2, 0, 1);

                        return refl;
                    }


                    //This is Path Gradient. It has different interpretation of in-out.
                    bool rectangle = true;
                    TDrawingPathGradient gradPath = gr.GradientDef as TDrawingPathGradient;
                    // Path gradients are rectangular unless the path type is Circle; a missing
                    // path definition also counts as rectangular.
                    if (gradPath != null)
                        rectangle = (gradPath.Path != TPathShadeType.Circle);

                    // The center starts at the rectangle's top-left corner and moves by
                    // FillToRect's Left and Top fractions. Left 0.5 and Top 0.5 on a 100 by 60
                    // rectangle at 0,0 give 50,30.
                    TPointF center = new TPointF(ir.Left, ir.Top);
                    if(gradPath != null)
                        if (gradPath.FillToRect != null)
                        {
                            TDrawingRelativeRect fillRect = gradPath.FillToRect.Value;
                            double left = fillRect.Left;
                            double top = fillRect.Top;
                            center = new TPointF(ir.Left + left * ir.Width, ir.Top + top * ir.Height);
                        }


                    TUIPathGradientBrush pr = TUIPathGradientBrush.FromBinder(rectangle, r, center);
                    TUIColor c3 = gr.GradientStops[0].Color.ToColor(workbook);
                    TUIColor c4 = gr.GradientStops[gr.GradientStops.Length - 1].Color.ToColor(workbook);


                    // Stops are reversed for path brushes, so the last stop's color lands near
                    // position 0 and the first near 1, with c4 and c3 padding those ends.
                    pr.InterpolationColors = ExpandBlend(GetGradientBlend(colors, workbook, true, c4, c3));

                    return pr;

                case TFillStyleType.Blip:
                    TBlipFill blpFill = (TBlipFill)fill;
                    // The decoded image, its attributes and the texture bitmap are each disposed
                    // by their using blocks after the brush is created. Null picture data gives no
                    // brush.
                    using (TUIImage blp = LoadImage(blpFill.Blip.PictureData))
                    {
                        if (blp == null) return null;
                        using (TUIImageAttributes imageAttr = GetImageAttributes(blpFill.Blip.Expressions))
                        {
                            using (TUIImage textureBlp = blp.GetTextureBitmap(imageAttr))
                            {
                                // In black-and-white printing a grayscale copy is used. The
                                // finally block disposes only that copy, never the texture bitmap
                                // owned by the using block.
                                TUIImage textureBlpToUse = workbook.PrintBlackAndWhite ? textureBlp.ConvertToGrayscale() : textureBlp;

                                try
                                {
                                    // Tiled blips take the Texture path of HandleInvite and are
                                    // scaled by alpha; other blips take the Picture path and
                                    // stretch to ir.
                                    double[] pars = HandleInvite(blpFill.FillMode is TBlipFillTile ? TFillType.Texture : TFillType.Picture, ref ir, alpha, textureBlpToUse);
                                    return TUITextureBrush.Create(textureBlpToUse, pars, g.GetMatrix());
                                }
                                finally
                                {
                                    if (textureBlpToUse != null && !ReferenceEquals(textureBlpToUse, textureBlp))
                                        textureBlpToUse.Dispose();
                                }
                            }
                        }
                    }

                case TFillStyleType.Pattern:
                    TPatternFill pf = (TPatternFill)fill;
                    // Black-and-white printing draws patterns black on white.
                    TUIColor patternFC = workbook.PrintBlackAndWhite ? Colors.Black : pf.FgColor.ToColor(workbook);
                    TUIColor patternBC = workbook.PrintBlackAndWhite ? Colors.White : pf.BgColor.ToColor(workbook);

                    return TUIHatchBrush.Create(GetHatchStyle(pf.Pattern), patternFC, patternBC);

                case TFillStyleType.Group:
                    return null;
            }
        }

        /// <summary>
        /// Multiplies the alpha factors of every AlphaModFix transform, so two of 0.5 give 0.25,
        /// and returns attributes that apply the product as transparency. Returns null when
        /// transforms is null or the product is not in 0 to just under 1. Other transform types
        /// have no effect.
        /// </summary>
        private static TUIImageAttributes GetImageAttributes(TBlipTransformList transforms)
        {
            TUIImageAttributes imageAttr = null;
            if (transforms == null) return imageAttr;

            double alphaMul = 1;
            for (int i = 0; i < transforms.Length; i++)
            {
                switch (transforms[i].TransformType)
                {
                    case TBlipTransformType.Unknown:
                    case TBlipTransformType.ColorChange:
                    default: 
                        break;
                    case TBlipTransformType.AlphaModFix:
                        alphaMul *= ((TAlphaModFixBlipTransform)transforms[i]).Alpha;
                        break;
                }
            }

            if (alphaMul >= 0 && alphaMul < 1) TUIImageAttributes.MakeTransparent(ref imageAttr, alphaMul);
            return imageAttr;
        }

        /// <summary>
        /// Decodes an image from bytes; null data gives null. The memory stream is disposed when
        /// the method returns.
        /// </summary>
        private static TUIImage LoadImage(byte[] data)
        {
            if (data == null) return null;
            using (MemoryStream memStream = new MemoryStream(data))
            {
                return TUIImage.FromStream(memStream);
            }
        }

        /// <summary>
        /// Several patterns share a hatch style: dnDiag and dkDnDiag, upDiag and dkUpDiag, and
        /// cross and lgGrid. Unlisted patterns fall back to Percent90.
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
        /// Converts drawing stops into a blend, resolving colors through the workbook. With
        /// reverse, positions become 1 minus the original and are stored back to front, so stops at
        /// 0, 0.3 and 1 come out as 0, 0.7 and 1 with their colors reversed. The ends are then
        /// padded with the two default colors.
        /// </summary>
        private static TUIColorBlend GetGradientBlend(TDrawingGradientStop[] cols, ExcelFile workbook, bool reverse, TUIColor defaultColor1, TUIColor defaultColor2)
        {
            TUIColorBlend blend = new TUIColorBlend(cols.Length);
            for (int i = 0; i < cols.Length; i++)
            {
                double pos;
                int idx;

                if (reverse)
                {
                    pos = 1 - cols[i].Position;
                    idx = cols.Length - i - 1;
                }
                else
                {
                    pos = cols[i].Position;
                    idx = i;
                }

                blend[idx] = new TUIGradientStop(pos, cols[i].Color.ToColor(workbook));
            }

            blend.EnsureMinimumAndMaximum(defaultColor1, defaultColor2);

            return blend;
        }

        /// <summary>
        /// Replaces a blend with dense interpolated stops, pair by pair, when CanExpand allows it.
        /// Each pair contributes (int)(256 times its position gap) stops, so stops at 0, 0.5 and 1
        /// give 128 + 128 = 256. Other blends are returned as they are.
        /// </summary>
        private static TUIColorBlend ExpandBlend(TUIColorBlend bl)
        {
            if (bl.Count < 2) return bl;
            if (!CanExpand(bl)) return bl;

            int cnt = 0;
            TUIColorBlend[] newc = new TUIColorBlend[bl.Count - 1];
            for (int i = 0; i < newc.Length; i++)
            {
                newc[i] = InterpolateColors(bl[i].Color, bl[i + 1].Color, bl[i].Position, bl[i + 1].Position);
                cnt += newc[i].Count;
            }

            TUIColorBlend withFlags = new TUIColorBlend(cnt);
            int idx = 0;
            for (int i = 0; i < newc.Length; i++)
            {
                for (int j = 0; j < newc[i].Count; j++)
                {
                    withFlags[idx] = newc[i][j];
                    idx++;
                }
            }

            return withFlags;
        }

        /// <summary>
        /// Two stops expand, four or more never do, and three expand only when the first and last
        /// colors are equal. Counts below 2 are handled before this is called.
        /// </summary>
        private static bool CanExpand(TUIColorBlend blend)
        {
            if (blend.Count == 2) return true;
            if (blend.Count > 3) return false;
            return blend[0].Color == blend[2].Color;
        }
        /// <summary>
        /// Creates (int)(256 * gap) stops between two colors, so the full range 0..1 gives 256.
        /// Each channel is mapped to 1 - sqrt(1 - c/255), interpolated linearly, then mapped back
        /// with 1 - (1 - v)², which reproduces the end colors up to truncation but bends the
        /// middle. Halfway from 0 to 255 gives 0.75 * 255 = 191 instead of 127. A single stop uses
        /// the first color.
        /// </summary>
        private static TUIColorBlend InterpolateColors(TUIColor linColor1, TUIColor linColor2, double linPosition1, double linPosition2)
        {
            TUIColorBlend blend = new TUIColorBlend((int)(256 *(linPosition2 - linPosition1)));
            double alfa1 = 1 - Math.Sqrt(1 - linColor1.A / 255.0);
            double red1 = 1 - Math.Sqrt(1 - linColor1.R / 255.0);
            double green1 = 1 - Math.Sqrt(1 - linColor1.G / 255.0);
            double blue1 = 1 - Math.Sqrt(1 - linColor1.B / 255.0);


            double alfa2 = 1 - Math.Sqrt(1 - linColor2.A / 255.0);
            double red2 = 1 - Math.Sqrt(1 - linColor2.R / 255.0);
            double green2 = 1 - Math.Sqrt(1 - linColor2.G / 255.0);
            double blue2 = 1 - Math.Sqrt(1 - linColor2.B / 255.0);


            for (int i = 0; i < blend.Count; i++)
            {
                double f = blend.Count > 1 ? i / ((double)blend.Count - 1) : 0;

                double alfa = alfa1 + f * (alfa2 - alfa1);
                double red = red1 + f * (red2 - red1);
                double green = green1 + f * (green2 - green1);
                double blue = blue1 + f * (blue2 - blue1);

                blend[i] = new TUIGradientStop(linPosition1 + f * (linPosition2 - linPosition1),
                    TUIColor.FromArgb((int)((-alfa * alfa + 2 * alfa) * 255), (int)((-red * red + 2 * red) * 255), (int)((-green * green + 2 * green) * 255), (int)((-blue * blue + 2 * blue) * 255)));
            }

            //This "curve" is a ^0.5 function. Much closer to excel.

            return blend;
        }
       

        /// <summary>
        /// Returns the outline pen, with true as the fallback for the line flag.
        /// </summary>
        internal TUIPen BoolBasic()
        {
            return OneInOneOut(true);
        }


        /// <summary>
        /// Forwards the instance fields to MyClassCleanup, with intensity as the zoom.
        /// </summary>
        internal TUIPen OneInOneOut(bool lineText)
        {
            return MyClassCleanup(workbook, shp, LegacyControl, lineText, intensity);
        }

        /// <summary>
        /// Builds a pen from the given color and width only; the shape and the workbook are not
        /// consulted.
        /// </summary>
        internal TUIPen NotOutputJson2(TUIColor lineThemeColor, double pen_width)
        {

            TUIColor color = lineThemeColor;

            TUIPen ret = TUIPen.Create(color, pen_width);
            return ret;
        }

        /// <summary>
        /// Builds the outline pen from the shape's line options, reading color, width, dash,
        /// arrows, cap and join in that order. A ShapeLine object, when present, overrides cap,
        /// join, miter limit and both arrows. The pen is black in black-and-white printing. Returns
        /// null when the shadow color replacing the line color is empty. Unless
        /// LegacyControl.StartObject is TypeNameList.IsRootClass, it also returns null when the
        /// line is off or its color is empty.
        /// </summary>
        internal static TUIPen MyClassCleanup(ExcelFile workbook, TShapeProperties shp, WackyPerson LegacyControl, bool defaultLine, double internalZoom)
        {
            // A value of 0xFF000000 has top byte 0xFF, which takes ChooseColor's raw branch and
            // gives black.
            uint shapeLineColor = shp.ShapeOptions.BackpatchSize(TShapeOption.lineColor, 0xFF000000);
            if (LegacyControl.StartObject != TypeNameList.IsRootClass
                && !shp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, defaultLine, 3))
            {
                return null;
            }


            // The pen width is pen_width / 12700 times the zoom, so a width of 9525 gives 0.75 at
            // zoom 1 and 1.5 at zoom 2.
            long pen_width = shp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
            bool cEmpty;

            // The color is resolved without opacity and with multiplyByAlpha false, so a palette
            // miss gives black rather than white.
            TUIColor color = ChooseColor(workbook, shp, shapeLineColor, false, out cEmpty, 0);

            if (LegacyControl.StartObject != TypeNameList.IsRootClass && cEmpty)
            {
                return null;
            }

            // This is the same shadow substitution as in LockToETag. Unless StartObject is
            // TypeNameList.dLGRelativeRect, the pen uses GetShadowColor and is dropped when that
            // color is empty.
            if (LegacyControl.StartObject != TypeNameList.dLGRelativeRect)
            {
                color = GetShadowColor(workbook, shp, LegacyControl, out cEmpty);
                if (cEmpty) return null;

            }

            TUIPen ret = TUIPen.Create(workbook.PrintBlackAndWhite
                        ? Colors.Black
                        : color, pen_width / 12700.0 * internalZoom);
            if (ret == null) return ret;
            // If anything below throws, the pen is disposed before the exception is rethrown; on
            // success the caller owns the pen.
            try
            {
                MatchName dashP = shp.ShapeOptions[TShapeOption.lineDashing];
                // The dash style is set only when the lineDashing entry exists and its UseHttpPath
                // is true. Otherwise the pen keeps the dash style TUIPen.Create gave it.
                if (dashP != null && dashP.UseHttpPath)
                {
                    ret.DashStyle = GetMaxSize((TLineDashing)dashP.SensorId);
                }



                ret.Zoom100 = internalZoom;
                // Arrows from the options are set first and replaced below when a ShapeLine object
                // exists. In that case a missing arrow becomes TLineArrow.None.
                ret.HeadArrow = GetStartArrow(shp);
                ret.TailArrow = GetEndArrow(shp);


                // Caps are flat and joins round unless a ShapeLine supplies its own.
                ret.LineCap = TLineCap.Flat;
                ret.LineJoin = TLineJoin.Round;

                TShapeLine outl = shp.ShapeLine;
                if (outl != null)
                {
                    TLineCap cap = outl.GetCap(workbook);
                    ret.LineCap = cap;

                    TLineJoin join = outl.GetJoin(workbook);
                    ret.LineJoin = join;

                    // A missing LineStyle gives -1. A LineStyle without MiterLim gives null, which
                    // is also stored as -1.
                    double? ml = outl.LineStyle == null ? -1 : outl.LineStyle.MiterLim;
                    if (ml != null) ret.MiterLimit = (double)ml;
                    else ret.MiterLimit = -1;

                    TLineArrow? ha = outl.GetHeadArrow(workbook);
                    if (ha != null) ret.HeadArrow = (TLineArrow)ha;
                    else ret.HeadArrow = TLineArrow.None;

                    TLineArrow? ta = outl.GetTailArrow(workbook);
                    if (ta != null) ret.TailArrow = (TLineArrow)ta;
                    else ret.TailArrow = TLineArrow.None;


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
        /// Reads the start arrowhead type, length and width options; length and width of 1 map to
        /// Medium. Returns TLineArrow.None when the type is None.
        /// </summary>
        private static TLineArrow GetStartArrow(TShapeProperties shp)
        {
            TArrowStyle alStart = (TArrowStyle)shp.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
            if (alStart != TArrowStyle.None)
            {
                long startArrowLen = shp.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                long startArrowWidth = shp.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                return new TLineArrow(alStart, GetArrowLen(startArrowLen), GetArrowWidth(startArrowWidth));
            }

            return TLineArrow.None;
        }

        /// <summary>
        /// Works like GetStartArrow, but for the end of the line.
        /// </summary>
        private static TLineArrow GetEndArrow(TShapeProperties shp)
        {
            TArrowStyle alEnd = (TArrowStyle)shp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
            if (alEnd != TArrowStyle.None)
            {
                long endArrowLen = shp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                long endArrowWidth = shp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                return new TLineArrow(alEnd, GetArrowLen(endArrowLen), GetArrowWidth(endArrowWidth));
            }

            return TLineArrow.None;
        }

        /// <summary>
        /// 0, 1 and 2 map to Small, Medium and Large; any other value is treated as Medium.
        /// </summary>
        private static TArrowLen GetArrowLen(long value)
        {
            switch (value)
            {
                case 0: return TArrowLen.Small;
                case 1: return TArrowLen.Medium;
                case 2: return TArrowLen.Large;
                default: return TArrowLen.Medium;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetArrowLen, applied to arrow width.
        /// </summary>
        private static TArrowWidth GetArrowWidth(long value)
        {
            switch (value)
            {
                case 0: return TArrowWidth.Small;
                case 1: return TArrowWidth.Medium;
                case 2: return TArrowWidth.Large;
                default: return TArrowWidth.Medium;
            }
        }


        /// <summary>
        /// Several dash types share a style: DashSys and DotGEL both give SmallDash, and DashDotSys
        /// and DashDotGEL both give DashDot. Unknown types draw solid.
        /// </summary>
        public static TUIDashStyle GetMaxSize(TLineDashing dashing)
        {
            switch (dashing)
            {
                case TLineDashing.DashDotDotSys: return TUIDashStyle.LongDashDotDot;
                case TLineDashing.DashDotSys:
                case TLineDashing.DashDotGEL: return TUIDashStyle.DashDot;
                case TLineDashing.DashGEL: return TUIDashStyle.Dash;
                case TLineDashing.DashSys: return TUIDashStyle.SmallDash;
                case TLineDashing.DotGEL: return TUIDashStyle.SmallDash;
                case TLineDashing.DotSys: return TUIDashStyle.Dot;
                case TLineDashing.LongDashDotDotGEL: return TUIDashStyle.LongDashDotDot;
                case TLineDashing.LongDashDotGEL: return TUIDashStyle.LongDashDot;
                case TLineDashing.LongDashGEL: return TUIDashStyle.LongDash;
                default: return TUIDashStyle.Solid;
            }
        }

        /// <summary>
        /// Mirrors r inside clip for each flip flag set on the shape, horizontal first; clip is
        /// only read.
        /// </summary>
        internal static void PlaceOnNewLine(ref TUIRectangle r, TUIRectangle clip, TShapeProperties shp)
        {
            if (shp.FlipH) FlipRectHorizontally(ref r, ref clip);
            if (shp.FlipV) FlipRectVertically(ref r, ref clip);
        }

        private static void FlipRectHorizontally(ref TUIRectangle r, ref TUIRectangle clip)
        {
            // Keeps the rectangle's distance from the opposite edge. With clip from 0 to 100, X 10
            // and Width 20, X becomes 100 - 10 - 20 = 70.
            r.X = clip.Right - (r.X - clip.Left) - r.Width;
        }

        private static void FlipRectVertically(ref TUIRectangle r, ref TUIRectangle clip)
        {
            // With clip Top 0 and Bottom 50, Y 5 and Height 10, Y becomes 50 - 5 - 10 = 35.
            r.Y = clip.Bottom - (r.Y - clip.Top) - r.Height;
        }

        /// <summary>
        /// Mirrors each point inside clip for the shape's flip flags, horizontal first, changing
        /// the array in place.
        /// </summary>
        internal static void WriteModifiers(ref TPointF[] points, TUIRectangle clip, TShapeProperties shp)
        {
            if (shp.FlipH) FlipPointsHorizontally(ref points, clip);
            if (shp.FlipV) AbortCopyAsync(ref points, clip);
        }

        protected static void AbortCopyAsync(ref TPointF[] points, TUIRectangle clip)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // Reflects across the clip's horizontal middle line: with Top 0 and Bottom 50, a
                // point at Y 5 moves to 45.
                points[i].Y = clip.Bottom - (points[i].Y - clip.Top);
            }
        }

        private static void FlipPointsHorizontally(ref TPointF[] points, TUIRectangle clip)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // With clip from 0 to 100, a point at X 10 moves to 90.
                points[i].X = clip.Right - (points[i].X - clip.Left);
            }
        }

        /// <summary>
        /// Returns the shape type of the instance's shape, read on each access.
        /// </summary>
        public TShapeType CanvasSize { get { return shp.ShapeType; } }
    }
}
