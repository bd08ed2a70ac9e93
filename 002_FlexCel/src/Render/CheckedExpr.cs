/*
 * Builds the brushes and pens used to paint a shape, and resolves the packed 32-bit colour values
 * stored in its shape options. An instance keeps a workbook, the shape properties, a line and
 * shadow state object, a target rectangle and a zoom, and its instance methods pass these to
 * static builders. DoParse picks the fill route: pattern, texture and picture fills go through
 * IsDigit1 and DoMouseDown to a texture brush, and shaded fills go to WithView for a gradient
 * brush. Every other case, including any shadow, gets a solid brush from CaretOpacity1, while
 * CloneAndSet builds the outline pen. AssertArgument turns a TFillStyle into a brush, and the flip
 * helpers mirror rectangles or points inside a bounding rectangle.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the inputs for drawing one shape's fill and outline, so that callers can ask for a
    /// brush or a pen without passing the same arguments each time.
    /// </summary>
    internal class CheckedExpr
    {
        #region Variables
        /// <summary>
        /// Passed on to the static builders, where its RegisterVar result is given to each texture
        /// brush that is created.
        /// </summary>
        public SimpleProperty ViewCache;
        /// <summary>
        /// Workbook used to resolve palette indexes and drawing colours.
        /// </summary>
        public ExcelFile ArrayOfArrays;
        /// <summary>
        /// Shape properties whose ShapeOptions give every fill, line and shadow setting read here.
        /// </summary>
        public TShapeProperties CHECKED;
        /// <summary>
        /// Line and shadow state; a RoundingMode of zero is the case treated as having no shadow.
        /// </summary>
        public EventC Expires;
        /// <summary>
        /// Target rectangle for fills; texture brushes are offset to its top-left corner.
        /// </summary>
        public TUIRectangle MdFamORAssem;
        public TClippingStyle CmdPrototype;
        /// <summary>
        /// Zoom factor, multiplied into image scales and used as the texture scale for non-picture
        /// fills.
        /// </summary>
        public double ParseButton;
        #endregion Variables

        /// <summary>
        /// Stores each argument in its field, one to one.
        /// </summary>
        public CheckedExpr(SimpleProperty simpleFormulaBasedProperty, ExcelFile xls, TShapeProperties shapeProps, EventC lineProps, TUIRectangle rect, double zoom, TClippingStyle clippingStyle)
        {
            ViewCache = simpleFormulaBasedProperty;
            ArrayOfArrays = xls;
            CHECKED = shapeProps;
            Expires = lineProps;
            MdFamORAssem = rect;
            ParseButton = zoom;
            CmdPrototype = clippingStyle;
        }

        #region Static Functions
        /// <summary>
        /// Resolves the colour through GetOpaqueColor and then, only when opacity is below 1,
        /// replaces its alpha. For example, opacity 0.5 gives Math.Round(127.5) = 128. An opacity
        /// of 1 or more keeps whatever alpha the resolved colour already had.
        /// </summary>
        private static TUIColor GetColor(ExcelFile xls, TShapeProperties shapeProps, UInt32 color, double opacity, bool retNullIfAuto, out bool needsFormat, int eventDepth)
        {
            TUIColor c = GetOpaqueColor(xls, shapeProps, (uint)color, retNullIfAuto, out needsFormat, eventDepth);

            if (opacity < 1)
            {
                return TUIColor.FromArgb((int)Math.Round(opacity * 255), c.R, c.G, c.B);
            }
            return c;
        }

        /// <summary>
        /// Decodes a packed colour whose top byte holds type flags, which are tested in a fixed
        /// order: 0x01 first, then 0x08, then 0x10. With no flag set, the low three bytes are read
        /// as red, green and blue. needsFormat is set only in the palette case, and only when
        /// retNullIfAuto is true.
        /// </summary>
        private static TUIColor GetOpaqueColor(ExcelFile xls, TShapeProperties shapeProps, UInt32 color, bool retNullIfAuto, out bool needsFormat, int eventDepth)
        {
            needsFormat = false;
            int typeOfColor = (int)((color & 0xFF000000) >> 24);

            // Flag 0x01 is tested first, so it wins over the palette and extended flags. Red is
            // the lowest byte: 0x010000FF gives pure red.
            if ((typeOfColor & 0x00000001) != 0)
            {
                return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00) >> 8, ((int)color & 0xFF0000) >> 16);
            }

            if ((typeOfColor & 0x00000008) != 0)
            {
                // The palette index is the low 16 bits minus 7. For example, 0x08000009 gives
                // index 2, which is returned as palette entry 2 when the palette has at least two
                // entries.
                int colorIdx = ((int)color & 0xFFFF) - 7;

                if (colorIdx > 0 && colorIdx <= xls.ColorPaletteCount) return xls.GetColorPalette(colorIdx);

                // The index one past the last palette entry is the only case that sets
                // needsFormat. It still returns opaque black, so callers must check the flag
                // rather than the colour.
                if (colorIdx == (xls.ColorPaletteCount + 1) && retNullIfAuto)
                {
                    needsFormat = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }

                // Any other out-of-range index falls back to white or black, depending on
                // retNullIfAuto.
                if (retNullIfAuto)
                    return Colors.White;

                return Colors.Black;
            }

            if ((typeOfColor & 0x00000010) != 0)
            {
                return GetExtendedColor(xls, shapeProps, color, eventDepth);
            }

            // Same byte order as the 0x01 case.
            return TUIColor.FromArgb((int)color & 0xFF, ((int)color & 0xFF00) >> 8, ((int)color & 0xFF0000) >> 16);
        }


        /// <summary>
        /// Maps positions 0 to 19 to fixed AspHelper colours. Position 20 and anything outside 0 to
        /// 20 give TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSystemColor(long pos)
        {
            if (pos < 0 || pos > 20) return TUIColor.Empty;

            switch ((int)pos)
            {
                case 0: return AspHelper.BaseDate;
                case 1: return AspHelper.Property3;
                case 2: return AspHelper.TabCount;
                case 3: return AspHelper.UpdateDelay;
                case 4: return AspHelper.IfMatch;
                case 5: return AspHelper.TraceOutput;
                case 6: return AspHelper.TestMember;
                case 7: return AspHelper.ActiveDocument;
                case 8: return AspHelper.Plugins;
                case 9: return AspHelper.OldPlan;
                case 10: return AspHelper.ErrorOutput;
                case 11: return AspHelper.OpenFailed;
                case 12: return AspHelper.UndoPrimitives;
                case 13: return AspHelper.MaxForwards;
                case 14: return AspHelper.IsSynchronized;
                case 15: return AspHelper.AsBytes;
                case 16: return AspHelper.Abstract;
                case 17: return AspHelper.TokenManager;
                case 18: return AspHelper.Acknowledged;
                case 19: return AspHelper.ProfileName;
                case 20: return TUIColor.Empty;
            }

            return TUIColor.Empty;
        }


        /// <summary>
        /// Adds and clamps to a colour channel range: 250 + 10 gives 255, and 5 - 10 gives 0.
        /// </summary>
        private static int AddClamped(int a, int addition)
        {
            int ret = a + addition;
            if (ret < 0) ret = 0;
            if (ret > 0xFF) ret = 0xFF;
            return ret;
        }

        /// <summary>
        /// Shifts red, green and blue by the same amount and keeps alpha unchanged.
        /// </summary>
        private static TUIColor AddToColor(TUIColor c, int value)
        {
            return TUIColor.FromArgb(c.A, AddClamped(c.R, value), AddClamped(c.G, value), AddClamped(c.B, value));
        }

        private static TUIColor AddToColorComponents(TUIColor c, int r, int g, int b)
        {
            return TUIColor.FromArgb(c.A, AddClamped(c.R, r), AddClamped(c.G, g), AddClamped(c.B, b));
        }

        /// <summary>
        /// Truncates toward zero before clamping, so 255 * 0.999 gives 254 and 200 * 0.5 gives 100.
        /// </summary>
        private static int MultiplyClamped(int a, double value)
        {
            int val = (int)(a * value);
            if (val < 0) return 0;
            if (val > 0xFF) return 255;
            return val;
        }

        /// <summary>
        /// Scales each channel toward black and keeps alpha. A value of 1 leaves the colour as it
        /// is, and 0 gives black.
        /// </summary>
        private static TUIColor DarkenColor(TUIColor c, double value)
        {
            return TUIColor.FromArgb(c.A, MultiplyClamped(c.R, value), MultiplyClamped(c.G, value), MultiplyClamped(c.B, value));
        }

        /// <summary>
        /// Scales each channel's distance from white. For example, R = 55 with value 0.5 gives 255
        /// - (int)(200 * 0.5) = 155. A value of 1 keeps the colour, and 0 gives white.
        /// </summary>
        private static TUIColor LightenColor(TUIColor c, double value)
        {
            return TUIColor.FromArgb(c.A, 255 - MultiplyClamped(255 - c.R, value), 255 - MultiplyClamped(255 - c.G, value), 255 - MultiplyClamped(255 - c.B, value));
        }

        /// <summary>
        /// Builds a colour whose bits describe a source and a change to apply. The low byte picks
        /// the source, bits 0xF00 pick the change, and bits 16 to 23 give its factor. Bit 0x8000
        /// seeds gray, bit 0x4000 flips the high bit of each channel, and bit 0x2000 inverts. The
        /// cases that read other shape options call GetColor with eventDepth + 1, and can come back
        /// here; past depth 20 the result is Empty, which ends the recursion.
        /// </summary>
        private static TUIColor GetExtendedColor(ExcelFile xls, TShapeProperties shapeProps, long color, int eventDepth)
        {
            //See http://support.microsoft.com/kb/270342/en-us
            //see also http://msdn.microsoft.com/en-us/library/ms269472.aspx
            if (eventDepth > 20) return TUIColor.Empty;
            // Small values index the fixed colour table directly, and none of the later bit
            // handling applies to them.
            if (color <= 20) return GetSystemColor(color);


            TUIColor c = TUIColor.Empty;
            // Gray is only a starting value; any matched source case below overwrites it.
            if ((color & 0x8000) != 0)
            {
                c = Colors.Gray;
            }
            
            // For example, 0x00400100 gives factor 0x40 = 64 and change 0x100.
            int factor = (int)((color & 0xFF0000) >> 16);

            bool needsFormat;
            // Low bytes not listed leave c as Empty, or as gray when bit 0x8000 is set.
            switch (color & 0xFF)
            {
                case 0xFF:
                    // Takes red from bits 8 to 15, green from bits 16 to 23 and blue from the top
                    // byte.
                    c = TUIColor.FromArgb((int)((color & 0xFF00) >> 8), (int)((color & 0xFF0000) >> 16), (int)((color & 0xFF000000) >> 24));
                    break;

                case 0xF1:
                    // Uses the line colour and line opacity, with a default line colour of
                    // 0x808080, when the fNoLineDrawDash option reads true (its default here is
                    // true). Otherwise it uses the fill colour and fill opacity.
                    c = (shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3)) ?
                        GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out needsFormat, eventDepth + 1) :
                        GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out needsFormat, eventDepth + 1);
                    break;

                case 0xF2:
                    c = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out needsFormat, eventDepth + 1);
                    break;

                case 0xF3:
                    c = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out needsFormat, eventDepth + 1);
                    break;

                case 0xF5:
                    c = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out needsFormat, eventDepth + 1);
                    break;

                case 0xF6:
                    // The line back colour has no opacity option of its own and is always resolved
                    // fully opaque.
                    c = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out needsFormat, eventDepth + 1);
                    break;

                case 0xF0:
                case 0xF7:
                    c = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out needsFormat, eventDepth + 1);
                    break;
            }

            switch (color & 0xF00)
            {
                case 0: //No pattern...
                    break;

                case 0x100:
                    // The factor is scaled to 0..1. For example, factor 128 gives about 0.502, so
                    // R = 200 becomes (int)100.4 = 100.
                    c = DarkenColor(c, factor / (double)255);
                    break;

                case 0x200:
                    // For example, factor 128 with R = 55 gives 255 - (int)(200 * 0.502) = 155.
                    c = LightenColor(c, factor / (double)255);
                    break;

                case 0x300:
                    // Brightens each channel by the raw factor, clamped at 255.
                    c = AddToColor(c, factor);
                    break;

                case 0x400:
                    // Darkens each channel by the raw factor, clamped at 0.
                    c = AddToColor(c, -factor);
                    break;

                case 0x500:
                    // This takes the base colour from a gray of level factor, clamping each channel
                    // at 0. For example, factor 0x40 with R=0x10 gives 0x30.
                    c = AddToColorComponents(TUIColor.FromArgb(factor, factor, factor), -c.R, -c.G, -c.B);
                    break;

                // Thresholds each channel against the factor and keeps alpha. With factor 128, a
                // channel of 127 becomes 0 and a channel of 128 becomes 255.
                case 0x600:
                    int r = (c.R < factor) ? 0 : 0xFF;
                    int g = (c.G < factor) ? 0 : 0xFF;
                    int b = (c.B < factor) ? 0 : 0xFF;
                    c = TUIColor.FromArgb(c.A, r, g, b);
                    break;

            }

            // Flips the high bit of each channel, so 0x10 becomes 0x90. Alpha is not copied from
            // c, because only R, G and B are passed.
            if ((color & 0x4000) != 0)
            {
                c = TUIColor.FromArgb(c.R ^ 128, c.G ^ 128, c.B ^ 128);
            }

            // Runs after the XOR step, so when both bits are set, R = 0x10 becomes 0x90 and then
            // 0x6F.
            if ((color & 0x2000) != 0)
            {
                c = TUIColor.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);
            }

            return c;
        }
        #endregion Static Functions

        /// <summary>
        /// True when RoundingMode is zero, or whenever externalForFormat is false.
        /// </summary>
        protected bool ImportedType(bool externalForFormat)
        {
            return ((int)Expires.RoundingMode == 0 || !externalForFormat);
        }

        private static TUIColorBlend MirrorColorBlend(TUIColorBlend myColorBlend, double segment)
        {
            int len = myColorBlend.Count;
            TUIColorBlend ret = new TUIColorBlend(len * 2 - 1);

            for (int i = 0; i < len; i++)
            {
                ret[i] = new TUIGradientStop((1 - myColorBlend[len - i - 1].Position) * segment, myColorBlend[len - 1 - i].Color);
                ret[len * 2 - 2 - i] = new TUIGradientStop((segment + (myColorBlend[len - i - 1].Position * (1 - segment))) , myColorBlend[len - 1 - i].Color);
            }

            return ret;
        }

        /// <summary>
        /// Reads shadeColors as a 6-byte header followed by 8-byte records; leftover bytes that do
        /// not fill a record are ignored. Each record gives a packed colour at offset 0 and, at
        /// offset 5, a 16-bit value that sets the stop position. Stops are stored in reverse record
        /// order. Opacity runs linearly from fillBackOpacity at the first record to opacity at the
        /// last, so three records with 0.2 and 1 get 0.2, 0.6 and 1.0.
        /// </summary>
        private static TUIColorBlend GetShadeColorBlend(ExcelFile xls, TShapeProperties shapeProps, byte[] shadeColors, double opacity, double fillBackOpacity, double focus, bool reverse, TUIColor fillBackColor, TUIColor fillColor)
        {
            int colorCount = (shadeColors.Length - 6) / 8;
            TUIColorBlend ret = new TUIColorBlend(colorCount);

            int pos = 6;
            for (int i = 0; i < colorCount; i++)
            {
                bool c;
                TUIColor col = GetColor(xls, shapeProps, BitConverter.ToUInt32(shadeColors, pos), fillBackOpacity + (opacity - fillBackOpacity) * i / ((double)colorCount - 1), true, out c, 0);
                // The 16-bit value is divided by 256 and then flipped: 128 gives 0.5, and 0 gives
                // 1.
                double fixedFocus = 1 - (double)BitConverter.ToUInt16(shadeColors, pos + 5) / 256;

                ret[colorCount - 1 - i] = new TUIGradientStop((fixedFocus), col);
                pos += 8;
            }

            // Passes the end colours so the blend is anchored by the fill and back colours.
            ret.EnsureMinimumAndMaximum(fillBackColor, fillColor);

            // Reversing happens before mirroring, so the mirror is built from the already inverted
            // order.
            if (reverse) ret.InvertColorBlend();
            // Mirroring applies only for a focus strictly between 0 and 1; 0 and 1 leave a
            // one-directional blend.
            if (focus > 0 && focus < 1) ret = MirrorColorBlend(ret, focus);

            return ret;
        }

        /// <summary>
        /// Builds a gradient brush for shaded fills. A path brush is used for ShadeCenter and
        /// ShadeShape, and a linear brush for every other type. Colours, angle, focus and direction
        /// are read from the shape options and normalised before any brush is made. Returns null
        /// when the gradient rectangle has no area.
        /// </summary>
        internal static TUIBrush WithView(ExcelFile xls, TShapeProperties shapeProps, TUIRectangle rect, TFillType fillType)
        {
            TUIRectangle rectOrg = rect;
            // When this option is set (default false), the gradient bounds come from the four
            // fillRect options instead of rect.
            if (shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1)) //user rect
            {
                rectOrg = TUIRectangle.FromLTRB(shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    shapeProps.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }

            // A zero or negative width or height gives no brush at all.
            if (rectOrg.Width <= 0 || rectOrg.Height <= 0) return null;


            bool needsFormat;
            double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            // Fill and back colours are each resolved with their own opacity; needsFormat is not
            // consulted here.
            TUIColor fillColor = GetColor(xls, shapeProps, shapeProps.ShapeOptions.RenderFont(TShapeOption.fillColor, 0xFFFFFFFFu), opacity, true, out needsFormat, 0);
            double fillBackOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor fillBackColor = GetColor(xls, shapeProps, shapeProps.ShapeOptions.RenderFont(TShapeOption.fillBackColor, 0xFFFFFFFFu), fillBackOpacity, true, out needsFormat, 0);

            // Brings the angle into the open range (-360, 360): 450 becomes 90, and -370 becomes
            // -10.
            double angle = shapeProps.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angle <= -360) angle += 360;
            while (angle >= 360) angle -= 360;

            // Focus is read as a whole number, clamped to [-100, 100], and any negative value is
            // shifted up by 100 and marks the gradient as reversed.
            double focus = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool reverse = false;

            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;
            if (focus < 0)
            {
                focus = focus + 100;
                reverse = true;
            }

            // Maps the option to a fraction: 100 gives 0, 50 gives 0.5, 0 gives 1, and -50 gives
            // 0.5 reversed. The branch below then turns 1 into 0 and toggles reverse, so option 0
            // ends as 0 reversed and option -100 ends as 0 not reversed.
            focus = 1 - focus/(double)100;
            if (focus == 1) //Not sure why this happens, I added some cases to make it more similar to the GDI Drawing but its far from perfect.
            {
                focus = 0;
                reverse = !reverse;
            }

            // A negative angle is turned by 180 degrees, so -10 becomes 170. Reverse flips only
            // when focus lies strictly between 0 and 1.
            if (angle < 0)
            {
                angle += 180;
                if (focus > 0 && focus < 1) reverse = !reverse;
            }

            // Swapping colours and opacities together keeps each opacity paired with its colour,
            // so the code below can always treat fillColor as the first colour.
            if (reverse)
            {
                SwapColors(ref opacity, ref fillColor, ref fillBackOpacity, ref fillBackColor);
            }

            // May be null or empty, in which case a bell-shaped blend is used instead of custom
            // stops.
            byte[] shadeColors = shapeProps.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);
            bool angleIsGlobal = true;

            if (fillType == TFillType.ShadeCenter)
            {
                TUIPathGradientBrush ret = TUIPathGradientBrush.FetchPage(rectOrg);

                ret.CenterColor = fillColor;
                ret.SurroundColor = fillBackColor;

                // Both fractions default to 0, which puts the centre at rect's top-left corner.
                double shadeToLeft = shapeProps.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
                double shadeToTop = shapeProps.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
                // The fractions scale the size of rect to place the centre, e.g. 0.5 puts it in the
                // middle. The point is measured from rect, not from rectOrg.
                ret.CenterPoint = new TPointF(rect.Left + shadeToLeft * rect.Width, rect.Top + shadeToTop * rect.Height);

                if (shadeColors != null && shadeColors.Length > 0)
                {
                    ret.InterpolationColors = GetShadeColorBlend(xls, shapeProps, shadeColors, opacity, fillBackOpacity, focus, reverse, fillBackColor, fillColor);
                }
                else
                {
                    // The path brush gets 1 - focus, while the linear brush below gets focus
                    // unchanged.
                    ret.SetSigmaBellShape(1-focus);
                }

                return ret;
            }

            // Same as ShadeCenter, except that no centre point is set, so the brush keeps the
            // centre it was created with.
            if (fillType == TFillType.ShadeShape)
            {
                TUIPathGradientBrush ret = TUIPathGradientBrush.FetchPage(rectOrg);

                ret.CenterColor = fillColor;
                ret.SurroundColor = fillBackColor;

                if (shadeColors != null && shadeColors.Length > 0)
                {
                    ret.InterpolationColors = GetShadeColorBlend(xls, shapeProps, shadeColors, opacity, fillBackOpacity, focus, reverse, fillBackColor, fillColor);
                }
                else
                {
                    ret.SetSigmaBellShape(1 - focus);
                }

                return ret;
            }

            // Reached for Shade, ShadeScale and ShadeTitle. The angle is turned to -angle - 90, so
            // 0 becomes -90 and 90 becomes -180.
            TUILinearGradientBrush brush = TUILinearGradientBrush.Create(rectOrg, fillColor, fillBackColor, -angle - 90, angleIsGlobal);

            if (shadeColors != null && shadeColors.Length > 0)
            {
                brush.InterpolationColors = GetShadeColorBlend(xls, shapeProps, shadeColors, opacity, fillBackOpacity, focus, reverse, fillBackColor, fillColor);
            }
            else
            {
                brush.SetSigmaBellShape(focus);
            }
            return brush;
        }

        /// <summary>
        /// Exchanges the fill and back colours and their opacities as pairs.
        /// </summary>
        private static void SwapColors(ref double opacity, ref TUIColor fillColor, ref double fillBackOpacity, ref TUIColor fillBackColor)
        {
            TUIColor tmpColor = fillColor;
            fillColor = fillBackColor;
            fillBackColor = tmpColor;

            double tmpOpacity = fillBackOpacity;
            fillBackOpacity = opacity;
            opacity = tmpOpacity;
        }


        /// <summary>
        /// Instance form of IsDigit1, using the stored workbook, shape properties and zoom.
        /// </summary>
        internal TUIImage RemoveNonceRow(TFillType fillType, out TUIImageAttributes attributes, out double scaleX, out double scaleY)
        {
            return IsDigit1(ArrayOfArrays, CHECKED, fillType, out attributes, out scaleX, out scaleY, ParseButton);
        }

        /// <summary>
        /// Decodes the fill image from the stream returned by shapeProps. The image is read while
        /// the stream is open, and the using block disposes the stream on return. A null stream
        /// gives a null image, with the out values left as that call set them. Scales are
        /// multiplied by zoom; if either ends up as zero, both are replaced by the image size in
        /// points, which is not zoomed. The caller owns the returned image and attributes.
        /// </summary>
        internal static TUIImage IsDigit1(ExcelFile xls, TShapeProperties shapeProps, TFillType fillType, out TUIImageAttributes attributes, out double scaleX, out double scaleY, double zoom)
        {
            using (Stream s = shapeProps.VeryMagic1(xls, fillType, out attributes, out scaleX, out scaleY))
            {
                if (s == null) return null;
                
                TUIImage im = TUIImage.FromStream(s);
                scaleY *= zoom;
                scaleX *= zoom;
                if (scaleX == 0 || scaleY == 0)
                {
                    scaleX = im.WidthInPoints;
                    scaleY = im.HeightInPoints;
                }

                double opacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                // Pattern fills are recoloured from the back and fill colours, both using
                // fillOpacity. Other fills get only a transparency change, and only when the
                // opacity is below 1.
                if (fillType == TFillType.Pattern)
                {
                    bool needsFormat;
                    TUIColor fillBackColor = GetColor(xls, shapeProps, shapeProps.ShapeOptions.RenderFont(TShapeOption.fillBackColor, 0xFFFFFFFFu), opacity, true, out needsFormat, 0);
                    TUIColor fillColor = GetColor(xls, shapeProps, shapeProps.ShapeOptions.RenderFont(TShapeOption.fillColor, 0xFFFFFFFFu), opacity, true, out needsFormat, 0);
                    TUIImageAttributes.ColorImage(ref attributes, fillBackColor, fillColor);
                }
                else if (opacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref attributes, opacity);
                }

                return im;
            }
        }

        /// <summary>
        /// Builds a texture brush from the decoded fill image. A second image with the attributes
        /// applied is made with GetTuple, and the brush is created from it. Both images are
        /// disposed by the using blocks. The attributes are disposed in the finally block on every
        /// path, including the null-image return and any exception.
        /// </summary>
        internal static TUIBrush DoMouseDown(SimpleProperty simpleFormulaBasedProperty, ExcelFile xls, TShapeProperties shapeProps, TFillType fillType, TUIRectangle rect, double zoom)
        {
            TUIImageAttributes attributes = null;
            try
            {
                double scaleX, scaleY;
                using (TUIImage im = IsDigit1(xls, shapeProps, fillType, out attributes, out scaleX, out scaleY, zoom))
                {
                    if (im == null) return null;

                    using (TUIImage imAttr = im.GetTuple(attributes))
                    {
                        double[] mul = OpenMethod(fillType, ref rect, zoom, imAttr);

                        return TUITextureBrush.Create(imAttr, mul, simpleFormulaBasedProperty.RegisterVar());
                    }
                }
            }
            finally
            {
                if (attributes != null) attributes.Dispose();
            }
        }

        /// <summary>
        /// Returns six numbers. Elements 0 and 3 are the x and y scales, elements 4 and 5 are
        /// rect's left and top, and elements 1 and 2 stay zero. A picture is stretched to rect:
        /// 200x100 over a 50x50 image gives scales 4 and 2. Non-picture fills use zoom for both
        /// scales, and a picture with an empty rect or image uses 1. rect is passed by reference
        /// but is not changed.
        /// </summary>
        public static double[] OpenMethod(TFillType fillType, ref TUIRectangle rect, double zoom, TUIImage im)
        {
            double[] mul = new double[6];
            mul[4] = rect.Left;
            mul[5] = rect.Top;
            if (fillType == TFillType.Picture && im.Width > 0 && im.Height > 0 && rect.Height > 0 && rect.Width > 0)
            {
                mul[0] = rect.Width / im.Width;
                mul[3] = rect.Height / im.Height;
            }
            else if (fillType != TFillType.Picture)
            {
                mul[0] = zoom;
                mul[3] = zoom;
            }
            else
            {
                mul[0] = 1;
                mul[3] = 1;
            }

            return mul;
        }

        /// <summary>
        /// Builds a solid brush. It starts from the fill colour, or from the shadow colour when
        /// RoundingMode is nonzero. It returns null for an auto palette colour, except that the
        /// fill colour in the ColumnExpires mode is kept. The rt value then lightens or darkens the
        /// colour, or gives no brush for IndexSizes.
        /// </summary>
        internal static TUIBrush CaretOpacity1(ExcelFile xls, TShapeProperties shapeProps, EventC lineProps, LeafBitfield rt)
        {
            double fillOpacity = shapeProps.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool needsFormat;
            TUIColor c = GetColor(xls, shapeProps, shapeProps.ShapeOptions.RenderFont(TShapeOption.fillColor, 0xFFFFFFFFu), fillOpacity, true, out needsFormat, 0);
            if (!(lineProps.RoundingMode == FixedStatement.ColumnExpires) && needsFormat)
            {
                return null;
            }

            if ((int)lineProps.RoundingMode != 0) //If we have a shadow.
            {
                // A NullableRole of 0 or 1 reads shadowColor; anything higher reads
                // shadowHighlight. Either defaults to 0x808080.
                TShapeOption shadowColorOpt = lineProps.NullableRole <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                c = GetColor(xls, shapeProps, (uint)shapeProps.ShapeOptions.AsLong(shadowColorOpt, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out needsFormat, 0);
                if (needsFormat) return null;
            }

            switch (rt)
            {
                case LeafBitfield.IndexSizes:
                    return null;

                case LeafBitfield.DeclaringType:
                    // With value 0.8, a channel of 0 becomes 255 - (int)(255 * 0.8) = 51.
                    c = LightenColor(c, .8);
                    break;

                case LeafBitfield.FieldNotMapped:
                    c = LightenColor(c, .6);
                    break;

                case LeafBitfield.WriteName:
                    c = DarkenColor(c, .8);
                    break;

                case LeafBitfield.IndentChar:
                    c = DarkenColor(c, .6);
                    break;
            }

            // rt values not listed leave the colour unchanged.
            return TUISolidBrush.Create(c);
        }

        /// <summary>
        /// Default fill brush: the no-fill override is off and rt is ReturnCode.
        /// </summary>
        internal TUIBrush ExecuteScalar()
        {
            return WriteLiteralTo(false);
        }

        internal TUIBrush WriteLiteralTo(bool fb100)
        {
            return ForMessage(fb100, LeafBitfield.ReturnCode);
        }

        /// <summary>
        /// Passes every stored field except the clipping style to DoParse.
        /// </summary>
        internal TUIBrush ForMessage(bool fb100, LeafBitfield rt)
        {
            return DoParse(ViewCache, ArrayOfArrays, MdFamORAssem, CHECKED, Expires, ParseButton, fb100, rt);
        }
        /// <summary>
        /// Routes to a texture, gradient or solid brush. A fill type is only honoured when
        /// RoundingMode is zero; any shadow mode always ends in CaretOpacity1. Null shape options
        /// give no brush.
        /// </summary>
        protected static TUIBrush DoParse(SimpleProperty simpleFormulaBasedProperty, ExcelFile xls, TUIRectangle rect, TShapeProperties shapeProps, EventC lineProps, double zoom, bool overrideNoFill, LeafBitfield r)
        {
            if (shapeProps.ShapeOptions == null) return null;

            // Because && binds tighter than ||, the fill-on check runs when RoundingMode is zero,
            // or when it is Stepper without the override. If the option reads false, no brush is
            // made.
            if ((int)lineProps.RoundingMode == 0 || lineProps.RoundingMode == FixedStatement.Stepper && !overrideNoFill)
            {
                if (!shapeProps.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !overrideNoFill, 4)) return null;
            }


            if ((int)lineProps.RoundingMode == 0)
            {
                // Fill types not listed here, including the default 0, fall through to the solid
                // brush.
                int fillTypeValue = shapeProps.ShapeOptions.AsInt32(TShapeOption.fillType, 0);
                switch ((TFillType)fillTypeValue)
                {
                    case TFillType.Pattern:
                    case TFillType.Texture:
                    case TFillType.Picture:
                        return DoMouseDown(simpleFormulaBasedProperty, xls, shapeProps, (TFillType)fillTypeValue, rect, zoom);

                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return WithView(xls, shapeProps, rect, (TFillType)fillTypeValue);
                }
            }

            return CaretOpacity1(xls, shapeProps, lineProps, r);
        }

        /// <summary>
        /// Turns a TFillStyle into a brush. Null input, NoFill, Group and any other unlisted style
        /// give null. Colours are resolved against the workbook.
        /// </summary>
        public static TUIBrush AssertArgument(TUIRectangle rect, SimpleProperty simpleFormulaBasedProperty, ExcelFile xls, TFillStyle fill, double zoom)
        {
            if (fill==null) return null;
            TFillStyleType fillStyle = fill.FillStyleType;
            switch(fillStyle)
            {
                case TFillStyleType.NoFill: return null;
                case TFillStyleType.Solid:
                    TDrawingColor solidColor=((TSolidFill)fill).Color;
                    return TUISolidBrush.Create(solidColor.ToColor(xls));
                case TFillStyleType.Gradient:
                    TGradientFill gradient=(TGradientFill) fill;
                    object def = gradient.GradientDef;
                    TDrawingLinearGradient lg = def as TDrawingLinearGradient;
                    TDrawingGradientStop[] gradStops = gradient.GradientStops;
                    // A gradient with no stops gives no brush.
                    if (gradStops==null || gradStops.Length < 1) return null;
                    if (lg!=null)
                    {
                        TUIColor first =  gradStops[0].Color.ToColor(xls);
                        TUIColor last =  gradStops[gradStops.Length-1].Color.ToColor(xls);

                        // Uses the first and last stop colours. Stops in between are added only
                        // when there are more than two of them.
                        TUILinearGradientBrush brg = TUILinearGradientBrush.Create(rect, first, last, lg.Angle, gradient.RotateWithShape);
                        if (gradStops.Length > 2) brg.InterpolationColors = GetGradientBlend(gradStops, xls, false);
                        return brg;
                    }
                    else //Path
                    {
                        // Any gradient definition that is not linear is drawn as a path gradient,
                        // with its stops reversed by GetGradientBlend.
                        TUIPathGradientBrush brg = TUIPathGradientBrush.FetchPage(rect);
                        brg.InterpolationColors = GetGradientBlend(gradStops, xls, true);
                        return brg;
                    }
                case TFillStyleType.Blip:
                    // The picture is decoded and stretched to rect in the same way as a picture
                    // fill. The decoded image is disposed when the block ends.
                    using(TUIImage im = LoadImage(((TBlipFill)fill).Blip.PictureData))
                    {
                        if (im == null) return null;
                        return TUITextureBrush.Create(im, OpenMethod(TFillType.Picture, ref rect, zoom, im), simpleFormulaBasedProperty.RegisterVar());
                    }
                case TFillStyleType.Pattern:
                    TPatternFill pattern=(TPatternFill)fill;
                    // Pattern fills become hatch brushes with foreground and background colours.
                    TUIHatchStyle style = GetHatchStyle(pattern.Pattern);
                    return TUIHatchBrush.Create(style, pattern.FgColor.ToColor(xls), pattern.BgColor.ToColor(xls));

                case TFillStyleType.Group:
                    return null; //we don't know what to do with a group fill.
                default: return null;
            }
        }

        /// <summary>
        /// Decodes an image from bytes, or returns null for null data. The memory stream is
        /// disposed once decoding returns.
        /// </summary>
        private static TUIImage LoadImage(Byte[] data)
        {
            if (data == null) return null;

            using (MemoryStream s = new MemoryStream(data))
            {
                return TUIImage.FromStream(s);
            }
        }

        /// <summary>
        /// Maps drawing patterns to hatch styles. Any value not listed falls back to Percent90.
        /// </summary>
        private static TUIHatchStyle GetHatchStyle(TDrawingPattern pat)
        {
            switch (pat)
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

            }
            
            return TUIHatchStyle.Percent90;
        }

        /// <summary>
        /// Copies stops in order for linear gradients. For path gradients (needsConv), it reverses
        /// their order and flips each position, so positions 0, 0.25 and 1 end up as 0, 0.75 and 1
        /// in ascending order.
        /// </summary>
        private static TUIColorBlend GetGradientBlend(TDrawingGradientStop[] gradArray, ExcelFile xls, bool needsConv)
        {
            TUIColorBlend ret = new TUIColorBlend(gradArray.Length);
            for (int i = 0; i < gradArray.Length; i++)
            {
                double col = needsConv? 1 - gradArray[i].Position : gradArray[i].Position;
                int j =  needsConv? gradArray.Length - i - 1 : i;
                ret[j] = new TUIGradientStop(col, gradArray[i].Color.ToColor(xls));
            }

            return ret;
        }

        /// <summary>
        /// Pen for a shape whose outline is drawn by default.
        /// </summary>
        internal TUIPen EnqueueMessage()
        {
            return ParseArgs(true);
        }

        internal TUIPen ParseArgs(bool lineByDefault)
        {
            return CloneAndSet(ArrayOfArrays, CHECKED, Expires, lineByDefault);
        }

        /// <summary>
        /// Builds the outline pen, or the shadow pen when RoundingMode is nonzero. Outside the
        /// ColumnExpires mode, it returns null when the line option reads false; that option
        /// defaults to lineByDefault. Width is read from the lineWidth option and divided by 12700,
        /// so the default 9525 gives 0.75.
        /// </summary>
        internal static TUIPen CloneAndSet(ExcelFile xls, TShapeProperties shapeProps, EventC lineProps, bool lineByDefault)
        {
            UInt32 lineColor = shapeProps.ShapeOptions.RenderFont(TShapeOption.lineColor, 0xFF000000);
            
            if (lineProps.RoundingMode != FixedStatement.ColumnExpires && !shapeProps.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, lineByDefault, 3)) 
                return null;

            double width = shapeProps.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525);
            bool needsFormat;
            TUIColor col = GetColor(xls, shapeProps, lineColor, 1, false, out needsFormat, 0);
            if (lineProps.RoundingMode != FixedStatement.ColumnExpires && needsFormat) return null;
            if ((int)lineProps.RoundingMode != 0) //we do have shadow...
            {
                // Same shadow colour choice as CaretOpacity1. An auto palette colour gives no pen.
                TShapeOption shadowColorOpt = lineProps.NullableRole <= 1 ? TShapeOption.shadowColor : TShapeOption.shadowHighlight;
                col = GetColor(xls, shapeProps, (UInt32)shapeProps.ShapeOptions.AsLong(shadowColorOpt, 0x808080), shapeProps.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out needsFormat, 0);
                if (needsFormat) return null;
            }

            TUIPen ret = TUIPen.Create(col, width / 12700d);
            try
            {
                // Only a dashing option that is present and set changes the dash style. Unlisted
                // dashing values keep the pen's default style.
                Declarator dashing = shapeProps.ShapeOptions[TShapeOption.lineDashing];
                if (dashing != null && dashing.MessageHandler)
                {
                    switch ((TLineDashing)(int)dashing.HasElements)
                    {
                        case TLineDashing.DashSys:
                        case TLineDashing.DashGEL:
                            {
                                ret.DashStyle = TUIDashStyle.Dash;
                                break;
                            }

                        case TLineDashing.DashDotSys:
                        case TLineDashing.DashDotGEL:
                            {
                                ret.DashStyle = TUIDashStyle.DashDot;
                                break;
                            }

                        case TLineDashing.DashDotDotSys:
                            {
                                ret.DashStyle = TUIDashStyle.DashDotDot;
                                break;
                            }

                        case TLineDashing.DotSys:
                        case TLineDashing.DotGEL:
                            {
                                ret.DashStyle = TUIDashStyle.Dot;
                                break;
                            }

                        case TLineDashing.LongDashDotGEL:
                            {
                                ret.DashStyle = TUIDashStyle.DashDot;
                                break;
                            }

                        case TLineDashing.LongDashDotDotGEL:
                            {
                                ret.DashStyle = TUIDashStyle.DashDotDot;
                                break;
                            }

                        case TLineDashing.LongDashGEL:
                            {
                                ret.DashStyle = TUIDashStyle.Dash;
                                break;
                            }
                    }
                }
            }
            catch
            {
                // Disposes the new pen before rethrowing, so a failure while setting its style
                // does not leave it undisposed.
                ret.Dispose();
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors rc inside rect horizontally when the shape has FlipH, and vertically when it has
        /// FlipV. rc is updated in place, and its size never changes.
        /// </summary>
        internal static void GetProcessID(ref TUIRectangle rc, TUIRectangle rect, TShapeProperties shapeProps)
        {
            if (shapeProps.FlipH)
            {
                FlipRectHorizontally(ref rc, ref rect);
            }

            if (shapeProps.FlipV)
            {
                FlipRectVertically(ref rc, ref rect);
            }
        }

        private static void FlipRectHorizontally(ref TUIRectangle rc, ref TUIRectangle rect)
        {
            // For example, rect spanning 0 to 100 and rc at X 10 with width 20 gives X = 100 - 10
            // - 20 = 70.
            rc.X = rect.Right - (rc.X - rect.Left) - rc.Width;
        }

        private static void FlipRectVertically(ref TUIRectangle rc, ref TUIRectangle rect)
        {
            // For example, rect spanning 0 to 50 and rc at Y 5 with height 10 gives Y = 50 - 5 -
            // 10 = 35.
            rc.Y = rect.Bottom - (rc.Y - rect.Top) - rc.Height;
        }

        /// <summary>
        /// Mirrors each point inside rect in place, using the shape's FlipH and FlipV flags.
        /// </summary>
        internal static void ClearBit(ref TPointF[] points, TUIRectangle rect, TShapeProperties shapeProps)
        {
            if (shapeProps.FlipH)
            {
                FlipPointsHorizontally(ref points, rect);
            }

            if (shapeProps.FlipV)
            {
                InternalCreate(ref points, rect);
            }
        }

        protected static void InternalCreate(ref TPointF[] points, TUIRectangle rect)
        {
            for (int j = 0; j < points.Length; j++)
            {
                // For example, with Top 0 and Bottom 50, Y 10 becomes 40.
                points[j].Y = rect.Bottom - (points[j].Y - rect.Top);
            }
        }

        private static void FlipPointsHorizontally(ref TPointF[] points, TUIRectangle rect)
        {
            for (int j = 0; j < points.Length; j++)
            {
                // For example, with Left 0 and Right 100, X 30 becomes 70.
                points[j].X = rect.Right - (points[j].X - rect.Left);
            }
        }

        /// <summary>
        /// Shape type read from the stored shape properties on each access.
        /// </summary>
        public TShapeType PreviousNodes
        {
            get
            {
                return CHECKED.ShapeType;
            }
        }
    }
}
