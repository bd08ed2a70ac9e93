/*
 * Turns a shape's stored options into brushes and pens for drawing, and mirrors rectangles and
 * points for flipped shapes. An OrMatcher instance only holds the values given to its constructor,
 * and its instance methods pass those fields on to static builders. For fills, GoToFile1 decides
 * whether a fill is drawn at all and then picks one of three builders by fill type: CreateSeat for
 * image-based fills, ProcessAccept for gradients, and Unpack for solid colors and shadows. Every
 * color goes through GetColor and GetRawColor, which decode a packed 32-bit value and can recurse
 * through GetModifiedColor into other color options, with the depth capped. RequestGC builds the
 * outline pen in the same way, and CreateMargin separately handles fills described by a TFillStyle
 * object.
 */
using System;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Drawing.Text;

namespace FlexCel.Render
{
    #region OrMatcher
    /// <summary>
    /// The fields are public and are only read when a forwarding method runs, so a caller that
    /// changes one after construction changes every brush or pen built later.
    /// </summary>
    internal class OrMatcher
    {
        /// <summary>
        /// Scale handed to CreateSeat through GoToFile1; its Successful() result is passed on when
        /// texture brushes are created.
        /// </summary>
        public ScaleFactor Threads;
        public ExcelFile PutRequest;
        public TShapeProperties GenDelimeters;
        /// <summary>
        /// Shadow state; its FullMutex value decides whether fills and pens are drawn normally or
        /// replaced by a shadow color.
        /// </summary>
        public DbUtil MaxResults;
        /// <summary>
        /// Rectangle that gradient and texture fills are laid out in.
        /// </summary>
        public TUIRectangle Slice;
        public TClippingStyle Cattrs;
        /// <summary>
        /// Zoom factor applied to image fills and texture transforms.
        /// </summary>
        public double ShardRouter;

        /// <summary>
        /// The parameter order does not match the field order: zoom goes into ShardRouter and
        /// clippingStyle into Cattrs, so keep the names straight when adding arguments.
        /// </summary>
        public OrMatcher(ScaleFactor scale, ExcelFile workbook, TShapeProperties shapeProperties, DbUtil shadow, TUIRectangle coords, double zoom, TClippingStyle clippingStyle)
        {
            Threads = scale;
            PutRequest = workbook;
            GenDelimeters = shapeProperties;
            MaxResults = shadow;
            Slice = coords;
            ShardRouter = zoom;
            Cattrs = clippingStyle;
        }

        /// <summary>
        /// Opacity replaces the alpha of the decoded color rather than multiplying it, and only
        /// when it is below 1. For example, 0.5 gives Math.Round(127.5) = 128. At 1 or above, the
        /// raw color, including its own alpha, is returned unchanged. The transparent flag is
        /// passed straight through from GetRawColor.
        /// </summary>
        private static TUIColor GetColor(ExcelFile workbook, TShapeProperties shProp, uint colorValue, double opacity, bool isFill, out bool transparent, int level)
        {
            TUIColor result = GetRawColor(workbook, shProp, colorValue, isFill, out transparent, level);
            return opacity < 1 ? TUIColor.FromArgb((int)System.Math.Round(opacity * 255), result.R, result.G, result.B) : result;
        }

        /// <summary>
        /// The top byte of colorValue is a set of flags, and the checks run in a fixed order, so
        /// bit 0x01 wins over 0x08 and 0x08 wins over 0x10. transparent is set to true only in the
        /// palette branch, and only for fills.
        /// </summary>
        private static TUIColor GetRawColor(ExcelFile workbook, TShapeProperties shProp, uint colorValue, bool isFill, out bool transparent, int level)
        {
            transparent = false;
            // For example, 0x08000010 gives flags 0x08, which selects the palette branch.
            int flags = (int)((colorValue & 0xFF000000) >> 0x18); //mask
            if ((flags & 0x01) != 0)
            {
                // Red comes from the lowest byte and blue from the third byte, so 0x010000FF
                // decodes as pure red.
                return TUIColor.FromArgb(((int)colorValue & 0xFF), ((int)colorValue & 0xFF00) >> 8, ((int)colorValue & 0xFF0000) >> 16);
            }
            else if ((flags & 0x08) != 0)
            {
                // The low 16 bits hold a palette position offset by 7. For example, 0x0800000A
                // gives index 3, which reads palette entry 3. Indexes of 0 or below fall through
                // to the default colors.
                int index = ((int)colorValue & 0xffff) - 7;
                if (index > 0 && index <= workbook.ColorPaletteCount)
                {
                    return workbook.GetColorPalette(index);
                }
                else if (index == workbook.ColorPaletteCount + 1 && isFill)
                {
                    // The entry just past the end of the palette means "no fill". The opaque black
                    // returned here is only a placeholder; callers that check the flag, such as
                    // Unpack, return no brush instead of drawing it.
                    transparent = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }
                else
                {
                    // Any other out-of-range index gives a neutral default that depends on use:
                    // white for fills, black for lines.
                    if (isFill) return Colors.White;
                    else return Colors.Black;
                }
            }
            else if ((flags & 0x10) != 0)
            {
                // Flag 0x10 marks a color derived from another option or adjusted by an amount;
                // the current recursion depth goes along so GetModifiedColor can stop runaway
                // chains.
                return GetModifiedColor(workbook, shProp, colorValue, level);
            }
            else
            {
                // With no flag bits set, the low three bytes are plain red, green and blue, in the
                // same byte order as the 0x01 branch.
                return TUIColor.FromArgb((int)(colorValue & 0xFF), (int)((colorValue & 0xFF00) >> 8), (int)((colorValue & 0xFF0000) >> 16));
            }
        }

        /// <summary>
        /// Maps indexes 0 to 19 onto fixed colors; any other index gives TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSchemeColor(long colorIndex)
        {
            switch (colorIndex)
            {
                case 0: return SomeController.NameStyle;
                case 1: return SomeController.ManagedType;
                case 2: return SomeController.Verify;
                case 3: return SomeController.ReflectionEx;
                case 4: return SomeController.ExtentHeight;
                case 5: return SomeController.HasYield;
                case 6: return SomeController.KeyString;
                case 7: return SomeController.KnownTypeCode;
                case 8: return SomeController.AverageRating;
                case 9: return SomeController.TheBool1;
                case 10: return SomeController.Localities;
                case 11: return SomeController.AThing;
                case 12: return SomeController.Manifest;
                case 13: return SomeController.LoadedSchemas;
                case 14: return SomeController.DocumentSize;
                case 15: return SomeController.CurrentNode;
                case 16: return SomeController.MediaPath;
                case 17: return SomeController.PrimalityTest;
                case 18: return SomeController.Asserts;
                case 19: return SomeController.MessageVersion;
                default: return TUIColor.Empty;
            }
        }

        /// <summary>
        /// Keeps a channel in the 0..255 range after adding a signed amount. For example, 250 + 10
        /// gives 255 and 5 - 10 gives 0.
        /// </summary>
        private static int AddClamped(int value, int delta)
        {
            int result = value + delta;
            if (result < 0) result = 0;
            if (result > 255) result = 255;
            return result;
        }

        /// <summary>
        /// Adds the same amount to red, green and blue; alpha is kept as it was.
        /// </summary>
        private static TUIColor AddToColor(TUIColor color, int delta)
        {
            return TUIColor.FromArgb(color.A, AddClamped(color.R, delta), AddClamped(color.G, delta), AddClamped(color.B, delta));
        }

        /// <summary>
        /// Same as AddToColor, but with a separate amount for each channel.
        /// </summary>
        private static TUIColor AddToColorChannels(TUIColor color, int deltaR, int deltaG, int deltaB)
        {
            return TUIColor.FromArgb(color.A, AddClamped(color.R, deltaR), AddClamped(color.G, deltaG), AddClamped(color.B, deltaB));
        }

        /// <summary>
        /// The cast truncates toward zero before clamping. For example, 255 * 0.6 = 153.0 gives
        /// 153, and 200 * 0.5 gives 100.
        /// </summary>
        private static int MultiplyClamped(int value, double factor)
        {
            int result = (int)(value * factor);
            if (result < 0) return 0;
            if (result > 255) return 255;
            return result;
        }

        /// <summary>
        /// Scales each channel toward black: a factor of 1 leaves the color unchanged and 0 gives
        /// black. Alpha is kept.
        /// </summary>
        private static TUIColor Darken(TUIColor color, double factor)
        {
            return TUIColor.FromArgb(color.A, MultiplyClamped(color.R, factor), MultiplyClamped(color.G, factor), MultiplyClamped(color.B, factor));
        }

        /// <summary>
        /// Scales each channel's distance from white. For example, R = 100 with factor 0.6 gives
        /// 255 - (155 * 0.6 = 93) = 162. A factor of 1 leaves the color unchanged and 0 gives
        /// white.
        /// </summary>
        private static TUIColor Lighten(TUIColor color, double factor)
        {
            return TUIColor.FromArgb(color.A, 255 - MultiplyClamped(255 - color.R, factor), 255 - MultiplyClamped(255 - color.G, factor), 255 - MultiplyClamped(255 - color.B, factor));
        }

        /// <summary>
        /// Works in three stages: pick a base color from the low byte, adjust it by the amount in
        /// the third byte using the mode in bits 8 to 11, then apply the 0x4000 and 0x2000 bits.
        /// Base colors taken from other options call GetColor with level + 1, and past depth 20 the
        /// result is TUIColor.Empty, so options that refer to each other cannot recurse forever.
        /// </summary>
        private static TUIColor GetModifiedColor(ExcelFile workbook, TShapeProperties shProp, long colorValue, int level)
        {
            if (level > 20) return TUIColor.Empty;
            //System and scRGB use enumerated color
            if (colorValue <= 20) return GetSchemeColor(colorValue);

            //we don't use transparentBackground.
            TUIColor rgb = TUIColor.Empty;
            // Bit 0x8000 starts from gray, but any base-color case in the switch below overwrites
            // it. Without either, the base stays TUIColor.Empty.
            if ((colorValue & 0x8000) != 0) rgb = Colors.Gray;

            // Amount used by the adjustment switch. For example, third byte 0x80 with mode 0x100
            // darkens by 128/255, so a channel of 200 becomes 100.
            int big = (int)((colorValue & 0xFF0000) >> 16);
            bool dummy;
            // Low bytes 0xf0 to 0xf7 take the base from another color option, with that option's
            // opacity. 0xff takes the channels from this value itself. Any other low byte keeps
            // the starting base.
            switch (colorValue & 0xFF)
            {
                case 0xf0: // float 0xf0000000. fillColor
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xf1: // float 0xf0000000. no line ?  fillColor : lineColor
                    // With bit 3 of fNoLineDrawDash false (its default is true), the fill color is
                    // used with a default of 0. Otherwise the line color is used, with a default
                    // of 0x808080.
                    if (!shProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, level + 1);
                    else rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xf2://float 0xf0000000. lineColor
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xf3://float 0xf0000000. shadowColor
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xf5://float 0xf0000000. fillBackColor
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xf6://float 0xf0000000. lineBackColor
                    // Line back color has no opacity option here, so it always uses an opacity of
                    // 1.
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out dummy, level + 1);
                    break;
                case 0xf7://float 0xf0000000.fillColor
                    rgb = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out dummy, level + 1);
                    break;
                case 0xff: //float 0xf0000000, by itself. the color r,g,b will be by value.
                    // Red comes from the second byte, green from the third and blue from the top
                    // byte, unlike the low-byte layout used in GetRawColor.
                    rgb = TUIColor.FromArgb((int)((colorValue & 0xff00) >> 8), (int)((colorValue & 0xff0000) >> 16), (int)((colorValue & 0xff000000) >> 24));
                    break;
                default:
                    break;
            }

            //values.
            switch (colorValue & 0xF00)
            {
                case 0x100: //lum mod
                    rgb = Darken(rgb, big / 255d);
                    break;
                case 0x200: //lum off          
                    rgb = Lighten(rgb, big / 255d);
                    break;
                case 0x300: //tint
                    rgb = AddToColor(rgb, big);
                    break;
                case 0x400: //shade
                    rgb = AddToColor(rgb, -big);
                    break;
                case 0x500: //hue mod
                    // Each channel becomes the amount minus that channel, clamped. For example,
                    // amount 200 with R = 50 gives 150.
                    rgb = AddToColorChannels(TUIColor.FromArgb(big, big, big), -rgb.R, -rgb.G, -rgb.B);
                    break;
                case 0x600: //threshold
                    // Each channel becomes 0 below the amount and 255 at or above it. For example,
                    // amount 128 turns (100, 200, 128) into (0, 255, 255).
                    int rt = rgb.R < big ? 0 : 255;
                    int gt = rgb.G < big ? 0 : 255;
                    int bt = rgb.B < big ? 0 : 255;
                    rgb = TUIColor.FromArgb(rgb.A, rt, gt, bt);
                    break;

                default:
                    break;
            }

            // Bit 0x4000 toggles the top bit of each channel (0x10 becomes 0x90), then bit 0x2000
            // inverts each channel (0x10 becomes 0xEF). If both are set, they apply in that order.
            if ((colorValue & 0x4000) != 0) rgb = TUIColor.FromArgb(rgb.R ^ 0x80, rgb.G ^ 0x80, rgb.B ^ 0x80);
            if ((colorValue & 0x2000) != 0) rgb = TUIColor.FromArgb(0xff - rgb.R, 0xff - rgb.G, 0xff - rgb.B);

            return rgb;
        }

        /// <summary>
        /// True when not drawing a shadow, or when the request is not for a fill.
        /// </summary>
        protected bool TDivEx(bool isFill) { return MaxResults.FullMutex == Contributor.NotSet || !isFill; }


        /// <summary>
        /// Builds 2n-1 stops: the reversed stops are squeezed into 0..focus and the original order
        /// into focus..1, meeting at focus. For example, A at 0 and B at 1 with focus 0.5 gives B
        /// at 0, A at 0.5 and B at 1. The middle slot is written twice per pass, so the second
        /// write wins.
        /// </summary>
        private static TUIColorBlend MirrorBlend(TUIColorBlend blend, double focus)
        {
            int ch = blend.Count;
            TUIColorBlend result = new TUIColorBlend(ch * 2 - 1);
            for (int i = 0; i < ch; i++)
            {
                result[i] = new TUIGradientStop((1 - blend[ch - i - 1].Position) * focus, blend[ch - 1 - i].Color);
                result[ch * 2 - 2 - i] = new TUIGradientStop(focus + blend[ch - i - 1].Position * (1 - focus), blend[ch - 1 - i].Color);
            }
            return result;
        }



        /// <summary>
        /// The blob has 6 bytes before a series of 8-byte entries, so count = (length - 6) / 8.
        /// Opacity is interpolated from backOpacity for the first entry to opacity for the last.
        /// Stops are stored in reverse order, then the end colors are enforced, the order is
        /// optionally inverted, and the result is mirrored when focus lies strictly between 0 and
        /// 1.
        /// </summary>
        private static TUIColorBlend GetShadeColors(ExcelFile workbook, TShapeProperties shProp, byte[] shadeColors, double opacity, double backOpacity, double focus, bool reverse, TUIColor minColor, TUIColor maxColor)
        {
            //blob format: http://msdn.microsoft.com/en-us/library/dd948558.aspx
            int count = (shadeColors.Length - 6) / 8;
            TUIColorBlend colors = new TUIColorBlend(count);
            int ip = 6;
            for (int i = 0; i < count; i++)
            {
                bool bd;
                var color = GetColor(workbook, shProp,
                    BitConverter.ToUInt32(shadeColors, ip), backOpacity + (opacity - backOpacity) * i / (count - 1), true, out bd, 0);

                // The 16-bit value at entry offset 5 is divided by 256 and subtracted from 1. For
                // example, 0x0040 gives 0.25, so the stop lands at 0.75.
                double pos = 1 - (double)(BitConverter.ToUInt16(shadeColors, ip + 5)) / 0x100;
                colors[count - 1 - i] = new TUIGradientStop(pos, color);
                ip += 8;
            }

            colors.EnsureMinimumAndMaximum(minColor, maxColor);
            if (reverse) colors.InvertColorBlend();
            if (focus > 0 && focus < 1)
            {
                colors = MirrorBlend(colors, focus);
            }
            return colors;
        }

        /// <summary>
        /// Returns a gradient brush, or null when the fill rectangle is empty. The focus setting is
        /// turned into a 0..1 value plus a reverse flag, and reverse swaps the fore and back colors
        /// with their opacities before the brush is made. ShadeShape and ShadeCenter give path
        /// gradients; every other type, including Shade, ShadeScale and ShadeTitle, gives a linear
        /// one.
        /// </summary>
        internal static TUIBrush ProcessAccept(ExcelFile workbook, TShapeProperties shProp, TUIRectangle coords, TFillType fillType)
        {


            TUIRectangle iRect = coords;
            // When bit 1 of fNoFillHitTest is set, the fill area comes from the four fillRect
            // options instead of the shape bounds.
            if (shProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                //fNoFillHitTest=0 means bounds rect is used as filling rect.
                iRect = TUIRectangle.FromLTRB(
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }
                        
            if (iRect.Width <= 0 || iRect.Height <= 0) return null;

            bool dummy;
            double fOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // If SetEventProps yields the default 0xffFFFFFF, its flag byte has bit 0x01 set and
            // its low bytes are FFFFFF, so GetRawColor decodes it as white.
            TUIColor fColor = GetColor(workbook, shProp, shProp.ShapeOptions.SetEventProps(TShapeOption.fillColor, 0xffFFFFFF), fOpacity, true, out dummy, 0);

            double fbOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor fbColor = GetColor(workbook, shProp, shProp.ShapeOptions.SetEventProps(TShapeOption.fillBackColor, 0xffFFFFFF), fbOpacity, true, out dummy, 0);

            // The two loops bring the angle into the open range -360..360; for example, 450
            // becomes 90 and -400 becomes -40.
            double ang = shProp.ShapeOptions.As1616(TShapeOption.fillAngle, 0); // 0: left to right!!!
            while (ang <= -360) ang += 360;
            while (ang >= 360) ang -= 360;

            double focus = shProp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0); //default in LO is 50. MSXLS is 0

            // Traces of the focus mapping: 50 gives 0.5 not reversed; -50 gives 0.5 reversed; 0
            // gives 1, which turns into 0 reversed; 100 gives 0 not reversed; -100 becomes 0, then
            // 1, then 0 with reverse toggled back off.
            bool reverse = false;
            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;
            if (focus < 0)
            {
                focus += 100;
                reverse = true;
            }
            focus = 1 - focus / 100;
            if (focus == 1) { focus = 0; reverse = !reverse; }

            // A negative angle is shifted by 180 degrees. A mid-range focus then flips the reverse
            // flag so the shifted direction still shows the same colors on the same sides.
            if (ang < 0)
            {
                ang += 180;
                if (focus > 0 && focus < 1) reverse = !reverse; //focus is checked in the program to only use 1..0, so this reverse is not yet done in this point
            }

            // Must happen after all the reverse toggles above, because the swapped colors also
            // feed GetShadeColors as its end colors.
            if (reverse)
            {
                //reverse sided horizontal                
                Swap(ref fOpacity, ref fColor, ref fbOpacity, ref fbColor);
            }

            // Note: the actual ang used may not be the same as the ang set.
            // See http://msdn.microsoft.com/en-us/library/dd948610.aspx
            byte[] shadeColors = shProp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
            bool customColorBlend = true;

            switch (fillType)
            {
                default:
                    {
                        // The brush angle is -ang - 90, so a stored angle of 0 becomes -90.
                        TUILinearGradientBrush br = TUILinearGradientBrush.Create(iRect, fColor, fbColor, -ang - 90, customColorBlend);
                        // With a shade-color blob, its stops replace the two-color blend. Without
                        // one, a bell-shaped blend is centered at focus.
                        if (shadeColors != null && shadeColors.Length > 0)
                        {
                            br.InterpolationColors = GetShadeColors(workbook, shProp, shadeColors, fOpacity, fbOpacity, focus, reverse, fbColor, fColor);
                        }
                        else
                        {
                            br.SetSigmaBellShape(focus);
                        }
                        return br;
                    }
                case TFillType.ShadeShape:
                    {

                        // Shape-following gradient: the center gets the fore color and the edge
                        // the back color. Its bell blend uses 1 - focus, where the linear case
                        // uses focus.
                        TUIPathGradientBrush br = TUIPathGradientBrush.Unmap2(iRect);
                        br.CenterColor = fColor;
                        br.SurroundColor = fbColor;

                        if (shadeColors != null && shadeColors.Length > 0)
                        {
                            br.InterpolationColors = GetShadeColors(workbook, shProp, shadeColors, fOpacity, fbOpacity, focus, reverse, fbColor, fColor);
                        }
                        else
                        {

                            br.SetSigmaBellShape(1 - focus);
                        }
                        return br;

                    }
                case TFillType.ShadeCenter:
                    {
                        TUIPathGradientBrush br = TUIPathGradientBrush.Unmap2(iRect);
                        br.CenterColor = fColor;
                        br.SurroundColor = fbColor;

                        // fillToLeft and fillToTop are fractions of the shape bounds, so 0.5 and
                        // 0.5 put the center in the middle. They use coords even when the fill
                        // rectangle came from fillRect options.
                        double left = shProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                        double top = shProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                        br.CenterPoint = new TPointF(coords.Left + left * coords.Width, coords.Top + top * coords.Height);

                        if (shadeColors != null && shadeColors.Length > 0)
                        {
                            br.InterpolationColors = GetShadeColors(workbook, shProp, shadeColors, fOpacity, fbOpacity, focus, reverse, fbColor, fColor);
                        }
                        else
                        {
                            br.SetSigmaBellShape(1 - focus);
                        }
                        return br;
                    }
            }
        }

        /// <summary>
        /// Swaps the two colors and the two opacities together, so each color keeps its own
        /// opacity.
        /// </summary>
        private static void Swap(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
        {
            TUIColor tempColor = color1;
            color1 = color2;
            color2 = tempColor;
            double tempDouble = opacity2;
            opacity2 = opacity1;
            opacity1 = tempDouble;
        }

        /// <summary>
        /// Forwards the stored workbook, shape properties and zoom to EmitAssign.
        /// </summary>
        internal TUIImage GetHttpMethod(TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height) { return EmitAssign(PutRequest, GenDelimeters, fillType, out imageAttributes, out width, out height, ShardRouter); }

        /// <summary>
        /// Gets the fill image as a stream and sets the image attributes and size outputs. It
        /// returns null when there is no stream, and the caller owns the returned image. Pattern
        /// fills are recolored to the back and fore colors, both using the fill opacity; other
        /// fills only get transparency when opacity is below 1.
        /// </summary>
        internal static TUIImage EmitAssign(ExcelFile workbook, TShapeProperties shProp, TFillType fillType, out TUIImageAttributes imageAttributes, out double width, out double height, double zoom)
        {
            using (Stream stm = shProp.ToXmlDocument(workbook, fillType, out imageAttributes, out width, out height))
            {
                if (stm == null) return null;
                TUIImage chart = TUIImage.FromStream(stm);
                // The size from shProp is scaled by zoom. If either side ends up 0, both are
                // replaced by the image's own size in points, which is not zoomed.
                height = height * zoom;
                width = width * zoom;
                if (width == 0 || height == 0)
                {
                    width = chart.WidthInPoints;
                    height = chart.HeightInPoints;
                }

                double fOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);

                if (fillType == TFillType.Pattern)
                {
                    bool dummy;
                    TUIColor fbColor = GetColor(workbook, shProp, shProp.ShapeOptions.SetEventProps(TShapeOption.fillBackColor, 0xffFFFFFF), fOpacity, true, out dummy, 0);
                    TUIColor fColor = GetColor(workbook, shProp, shProp.ShapeOptions.SetEventProps(TShapeOption.fillColor, 0xffFFFFFF), fOpacity, true, out dummy, 0);
                    TUIImageAttributes.ColorImage(ref imageAttributes, fbColor, fColor);
                }
                else if (fOpacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref imageAttributes, fOpacity);
                }

                return chart;
            }
        }


        /// <summary>
        /// Builds a texture brush from the fill image. The full image and its attributes are
        /// temporary and are disposed in finally on every path, including the early null return.
        /// The brush is made from the copy returned by Test1x1x1, which gets the attributes applied
        /// and is disposed once the brush has been created.
        /// </summary>
        internal static TUIBrush CreateSeat(ScaleFactor scale, ExcelFile workbook, TShapeProperties shProp, TFillType fillType, TUIRectangle coords, double zoom)
        {
            TUIImage imStretched = null;
            TUIImageAttributes imAttributes = null;
            try
            {
                double dpiX, dpiY;
                // dpiX and dpiY receive EmitAssign's width and height outputs, which are not used
                // further here.
                imStretched = EmitAssign(workbook, shProp, fillType, out imAttributes, out dpiX, out dpiY, zoom);
                if (imStretched == null) return null;
                using (TUIImage image1x1 = imStretched.Test1x1x1(imAttributes))
                {
                    double[] transform = CtorNullString(fillType, ref coords, zoom, image1x1);

                    return TUITextureBrush.Create(image1x1, transform, scale.Successful());
                }
            }
            finally
            {
                if (imStretched != null) imStretched.Dispose();
                if (imAttributes != null) imAttributes.Dispose();
            }
        }
        /// <summary>
        /// Returns six numbers: entries 0 and 3 get the horizontal and vertical factors, entries 4
        /// and 5 the rectangle's top-left corner, and entries 1 and 2 stay 0, so there is no
        /// rotation or skew. coords is passed by ref but not changed.
        /// </summary>
        public static double[] CtorNullString(TFillType fillType, ref TUIRectangle coords, double zoom, TUIImage image)
        {
            double[] transform = new double[6];
            transform[4] = coords.Left;
            transform[5] = coords.Top;
            // Pictures are stretched to the rectangle. For example, a 200x100 area with a 50x50
            // image gives factors 4 and 2.
            if (fillType == TFillType.Picture && image.Width > 0 && image.Height > 0 && coords.Height > 0 && coords.Width > 0)
            {
                transform[0] = coords.Width / image.Width;
                transform[3] = coords.Height / image.Height;
            }
            else if (fillType != TFillType.Picture)
            {
                // Patterns and textures are not stretched; they are only scaled by zoom.
                transform[0] = zoom;
                transform[3] = zoom;
            }
            else
            {
                // A picture with a zero-sized image or rectangle falls back to a scale of 1 rather
                // than dividing by zero.
                transform[0] = 1;
                transform[3] = 1;
            }
            return transform;
        }



        /// <summary>
        /// Solid brush for the fill color. Outside shadow drawing, it returns null when the palette
        /// marks the fill as transparent. In any shadow state, the color is replaced by the shadow
        /// color, and colorFilter then lightens, darkens or suppresses the result.
        /// </summary>
        internal static TUIBrush Unpack(ExcelFile workbook, TShapeProperties shProp, DbUtil shadow, WhenFooFilter colorFilter)
        {
            double fOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool transparent;
            TUIColor fColor = GetColor(workbook, shProp, shProp.ShapeOptions.SetEventProps(TShapeOption.fillColor, 0xffFFFFFF), fOpacity, true, out transparent, 0);

            // The SeqRange2 shadow state is the only one that keeps going when the fill itself is
            // transparent.
            if ((shadow.FullMutex != Contributor.SeqRange2) && transparent) return null;
            if (shadow.FullMutex != Contributor.NotSet)
            {
                // LastFlushSize of 1 or less picks the first shadow color, and anything larger
                // picks the second. The default 0x808080 has no flag bits set, so it decodes as
                // gray (128, 128, 128).
                TShapeOption so = shadow.LastFlushSize <= 1 ? TShapeOption.shadowColor : TShapeOption.shadow2Color;
                fColor = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(so, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out transparent, 0);
                if (transparent) return null;
            }

            switch (colorFilter)
            {
                case WhenFooFilter.Create:
                    return null;
                case WhenFooFilter.Arguments:
                    // For example, Lighten by 0.6 on a channel of 0 gives 255 - 153 = 102.
                    fColor = Lighten(fColor, .6);
                    break;
                case WhenFooFilter.DateFormats:
                    fColor = Lighten(fColor, .8);
                    break;
                case WhenFooFilter.Controls:
                    fColor = Darken(fColor, .6);
                    break;
                case WhenFooFilter.DbPath:
                    fColor = Darken(fColor, .8);
                    break;
                case WhenFooFilter.ConstantPtr:
                    break;
                default:
                    break;
            }

            return TUISolidBrush.Create(fColor);
        }

        /// <summary>
        /// Default fill brush: a fill is drawn unless the options say otherwise, and the color is
        /// not filtered.
        /// </summary>
        internal TUIBrush MatchFor() { return CreateMono(false); }

        /// <summary>
        /// ConstantPtr falls through Unpack's filter switch without changing the color.
        /// </summary>
        internal TUIBrush CreateMono(bool defaultNoFill) { return SetJMC(defaultNoFill, WhenFooFilter.ConstantPtr); }

        internal TUIBrush SetJMC(bool defaultNoFill, WhenFooFilter colorFilter) { return GoToFile1(Threads, PutRequest, Slice, GenDelimeters, MaxResults, ShardRouter, defaultNoFill, colorFilter); }

        /// <summary>
        /// Returns null when there are no shape options. Outside shadow drawing, or in the SubSub
        /// state when a fill is expected by default, the fill is skipped when bit 4 of
        /// fNoFillHitTest is clear (defaulting to !defaultNoFill). Only when not drawing a shadow
        /// is the fill type used to dispatch; every shadow state, and any unlisted fill type, ends
        /// in a solid brush.
        /// </summary>
        protected static TUIBrush GoToFile1(ScaleFactor scale, ExcelFile workbook, TUIRectangle coords, TShapeProperties shProp, DbUtil shadow, double zoom, bool defaultNoFill, WhenFooFilter colorFilter)
        {
            if (shProp.ShapeOptions == null) return null;
            if (shadow.FullMutex == Contributor.NotSet || (shadow.FullMutex == Contributor.SubSub && !defaultNoFill))
            {
                if (!shProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !defaultNoFill, 4)) return null;
            }
            if (shadow.FullMutex == Contributor.NotSet)
            {
                // An absent fill type counts as Solid, which is not in the switch below and so
                // goes to Unpack.
                int fillType = shProp.ShapeOptions.AsInt32(TShapeOption.fillType, (int)TFillType.Solid);
                switch (fillType)
                {
                    case (int)TFillType.Pattern:
                    case (int)TFillType.Texture:
                    case (int)TFillType.Picture:
                        return CreateSeat(scale, workbook, shProp, (TFillType)fillType, coords, zoom);

                    case (int)TFillType.Shade:
                    case (int)TFillType.ShadeCenter:
                    case (int)TFillType.ShadeShape:
                    case (int)TFillType.ShadeScale:
                    case (int)TFillType.ShadeTitle:
                        return ProcessAccept(workbook, shProp, coords, (TFillType)fillType);
                    default: break;
                }
            }

            return Unpack(workbook, shProp, shadow, colorFilter);
        }

        /// <summary>
        /// Builds a brush from a TFillStyle object instead of packed shape options. NoFill, Group
        /// and unknown styles give null. Solid, gradient, picture and pattern fills each map to the
        /// matching brush kind.
        /// </summary>
        public static TUIBrush CreateMargin(TUIRectangle coords, ScaleFactor scale, ExcelFile workbook, TFillStyle fill, double zoom)
        {
            if (fill == null) return null;
            TFillStyleType st = fill.FillStyleType;
            TPatternFill patFill;
            TDrawingColor color;

            switch (st)
            {
                case TFillStyleType.NoFill:
                    return null;
                case TFillStyleType.Solid:
                    {
                        color = ((TSolidFill)fill).Color;
                        return TUISolidBrush.Create(color.ToColor(workbook));
                    }

                case TFillStyleType.Gradient:
                    {
                        TGradientFill gradFill = (TGradientFill)fill;
                        TDrawingLinearGradient linGrad = gradFill.GradientDef as TDrawingLinearGradient;
                        TDrawingGradientStop[] stops = gradFill.GradientStops;
                        // A gradient with no stops gives no brush rather than a single-color one.
                        if (stops == null || stops.Length < 1) return null;
                        if (linGrad != null)
                        {
                            color = stops[0].Color;
                            TUIColor startColor = color.ToColor(workbook);
                            color = stops[stops.Length - 1].Color;
                            TUIColor endColor = color.ToColor(workbook);
                            // The first and last stops give the end colors, even when the stops
                            // are not sorted by position.
                            TUILinearGradientBrush br = TUILinearGradientBrush.Create(coords, startColor, endColor, linGrad.Angle, gradFill.RotateWithShape);
                           
                            // With two stops, the end colors already cover them, so interpolation
                            // colors are only set when there are three or more.
                            if (stops.Length > 2) br.InterpolationColors = GetColorBlend(stops, workbook, false);
                            return br;
                        }
                        else
                        {
                            TUIPathGradientBrush br = TUIPathGradientBrush.Unmap2(coords);
                            // Non-linear gradients use a reversed blend: positions become 1 - p
                            // and the order is flipped, so stops listed in ascending order stay in
                            // ascending order.
                            br.InterpolationColors = GetColorBlend(stops, workbook, true);
                            return br;
                        }
                    }
                case TFillStyleType.Blip:
                    {
                        TBlipFill blipFill = (TBlipFill)fill;
                        // The loaded image is disposed when this block ends, after the brush has
                        // been created from it. Missing picture data gives no brush.
                        using (TUIImage image = LoadImage(blipFill.Blip.PictureData))
                        {
                            if (image == null) return null;
                            TFillType sm = TFillType.Picture;
                            return TUITextureBrush.Create(image, CtorNullString(sm, ref coords, zoom, image), scale.Successful());
                        }

                    }

                case TFillStyleType.Pattern:
                    {
                        patFill = (TPatternFill)fill;
                        TUIHatchStyle hs = GetHatchStyle(patFill.Pattern);
                        color = patFill.FgColor;
                        TUIColor fgColor = color.ToColor(workbook);
                        color = patFill.BgColor;
                        return TUIHatchBrush.Create(hs, fgColor, color.ToColor(workbook));
                    }
                case TFillStyleType.Group:
                    {
                        return null;
                    }
                default: break;
            }
            return null;
        }

        /// <summary>
        /// Returns null for null data; otherwise the image is decoded from a memory stream that is
        /// closed before returning.
        /// </summary>
        private static TUIImage LoadImage(byte[] data)
        {
            if (data == null) return null;

            using (MemoryStream st = new MemoryStream(data))
            {
                return TUIImage.FromStream(st);
            }
        }

        /// <summary>
        /// Patterns not listed in the switch map to Percent90.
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
        /// When reverse is true, a stop at 0.2 stored first ends up last at 0.8. Otherwise stops
        /// are copied in order with their positions unchanged. Colors are resolved against the
        /// workbook.
        /// </summary>
        private static TUIColorBlend GetColorBlend(TDrawingGradientStop[] stops, ExcelFile workbook, bool reverse)
        {
            TUIColorBlend res = new TUIColorBlend(stops.Length);
            for (int i = 0; i < stops.Length; i++)
            {
                double pos = reverse ? 1 - stops[i].Position : stops[i].Position;
                int ix = reverse ? stops.Length - i - 1 : i;
                res[ix] = new TUIGradientStop(pos, stops[i].Color.ToColor(workbook));
            }
            return res;

        }

        #region Pens
        /// <summary>
        /// Outline pen with a line drawn by default.
        /// </summary>
        internal TUIPen IsCompatible()
        {
            return ParsePaths(true);
        }

        internal TUIPen ParsePaths(bool defaultLine)
        {
            return RequestGC(PutRequest, GenDelimeters, MaxResults, defaultLine);
        }

        /// <summary>
        /// Returns null when the shape has no line, unless the shadow state is SeqRange2. A missing
        /// line color defaults to 0xFF000000, which decodes as black through flag bit 0x01. A
        /// missing width defaults to 9525, and dividing by 12700 gives a pen width of 0.75. In
        /// shadow states, the shadow color and opacity replace the line color, as in Unpack.
        /// </summary>
        internal static TUIPen RequestGC(ExcelFile workbook, TShapeProperties shProp, DbUtil shadow, bool defaultLine)
        {
            uint lineColor = shProp.ShapeOptions.SetEventProps(TShapeOption.lineColor, 0xFF000000);

            if (shadow.FullMutex != Contributor.SeqRange2 && !shProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, defaultLine, 3)) return null;

            double lineWidth = shProp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);

            bool transparent;
            // isFill is false here, so palette indexes out of range give black.
            TUIColor lcolor = GetColor(workbook, shProp, lineColor, 1, false, out transparent, 0);

            if ((shadow.FullMutex != Contributor.SeqRange2) && transparent) return null;

            if (shadow.FullMutex != Contributor.NotSet)
            {
                TShapeOption so = shadow.LastFlushSize <= 1 ? TShapeOption.shadowColor : TShapeOption.shadow2Color;
                lcolor = GetColor(workbook, shProp, (uint)shProp.ShapeOptions.AsLong(so, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out transparent, 0);
                if (transparent) return null;
            }

            TUIPen pen = TUIPen.Create(lcolor, lineWidth / 12700.0);
            // If setting the dash style throws, the pen is disposed before the exception is
            // rethrown, so it is not left undisposed.
            try
            {
                IsAjaxRequest lineDashStyle = shProp.ShapeOptions[TShapeOption.lineDashing];
                // Principal is read as a dash value only when the option exists and its IsByRef is
                // true; otherwise the pen keeps its initial dash style.
                if (lineDashStyle != null && lineDashStyle.IsByRef)
                {
                    TLineDashing ld = (TLineDashing)(int)lineDashStyle.Principal;
                    switch (ld)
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
                        // The long-dash variants map to the same dash styles as their short forms.
                        case TLineDashing.LongDashDotDotGEL:
                            pen.DashStyle = TUIDashStyle.DashDotDot;
                            break;
                        case TLineDashing.LongDashDotGEL:
                            pen.DashStyle = TUIDashStyle.DashDot;
                            break;
                        case TLineDashing.LongDashGEL:
                            pen.DashStyle = TUIDashStyle.Dash;
                            break;
                        default:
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
        /// Flips horizontally first, then vertically, each only when its flag is set; bounds is
        /// passed by ref but never changed.
        /// </summary>
        internal static void HasModifier(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shProp)
        {
            if (shProp.FlipH) FlipRectH(ref rect, ref bounds);
            if (shProp.FlipV) FlipRectV(ref rect, ref bounds);
        }
        private static void FlipRectH(ref TUIRectangle rect, ref TUIRectangle bounds)
        {
            // Mirrors the rectangle inside bounds while keeping its width. For example, bounds
            // 0..100 with X = 10 and width 20 gives X = 70, so it spans 70..90.
            rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
        }

        private static void FlipRectV(ref TUIRectangle rect, ref TUIRectangle bounds)
        {
            rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
        }

        /// <summary>
        /// Mirrors every point inside bounds. The array elements are changed in place.
        /// </summary>
        internal static void WithTimeout(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shProp)
        {
            if (shProp.FlipH) FlipPointsH(ref points, bounds);
            if (shProp.FlipV) JobDeleted(ref points, bounds);
        }

        protected static void JobDeleted(ref TPointF[] points, TUIRectangle bounds)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // For example, bounds 0..100 and Y = 10 gives Y = 90.
                points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
            }
        }

        private static void FlipPointsH(ref TPointF[] points, TUIRectangle bounds)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // For example, bounds 0..100 and X = 25 gives X = 75.
                points[i].X = bounds.Right - (points[i].X - bounds.Left);
            }
        }

        /// <summary>
        /// Reads the shape type from the stored shape properties on each access.
        /// </summary>
        public TShapeType PointerAddress { get { return GenDelimeters.ShapeType; } }

        #endregion

    }
    #endregion


}
