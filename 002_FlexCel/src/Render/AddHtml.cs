/*
 * Turns stored shape options into the brushes and pens that paint a shape, and mirrors rectangles
 * and points for flipped shapes. GetColor and GetOpaqueColor decode packed 32-bit color values by
 * flag bits in the top byte: direct RGB, a workbook palette index, or a scheme color. A scheme
 * color can read other color options of the same shape, so it recurses with a depth counter.
 * RegisterFile is the fill entry point: for the plain pass it dispatches on the stored fill type
 * to SplitLines for pictures, patterns and textures, or to ReleaseLease for gradients, and all
 * other cases, shadows included, end in AssetPaths as a solid brush. GetInt builds the outline pen
 * the same way, and GetXmlWrite builds brushes from a separate fill-style object. The instance
 * members only carry the canvas, workbook, shape, shadow info, bounds and zoom given to the
 * constructor into these static methods.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds the drawing context for one shape so that the parameterless instance methods can reach
    /// the static brush and pen builders without repeating arguments.
    /// </summary>
    internal class AddHtml
    {
        /// <summary>
        /// Canvas passed on to texture brushes, which take a hash from its CreateHash.
        /// </summary>
        public AlbumCase CompilerType;
        /// <summary>
        /// Workbook used to resolve palette indexes and fill-style colors.
        /// </summary>
        public ExcelFile RunnerRaw;
        public TShapeProperties StateBusy;

        /// <summary>
        /// Selects the drawing pass: NoCodec separates the plain shape from the shadow kinds, and
        /// FieldMap chooses between shadowColor and shadowHighlight.
        /// </summary>
        public ExecuteMethod AnimationTimer;

        /// <summary>
        /// Rectangle passed as coords to RegisterFile, which places gradients and textures in it.
        /// </summary>
        public TUIRectangle Secondary;
        public TClippingStyle CntUsage;
        /// <summary>
        /// Zoom passed to RegisterFile; it becomes the texture scale for non-picture fills.
        /// </summary>
        public double ImageDesc;

        /// <summary>
        /// Parameter order differs from field order: the sixth argument becomes ImageDesc and the
        /// seventh becomes CntUsage.
        /// </summary>
        public AddHtml(AlbumCase AddNewLines, ExcelFile Policies, TShapeProperties ExceptionRef, ExecuteMethod Religion,
            TUIRectangle IsHidden, double JobInstance, TClippingStyle ImportPaths
            )
        {
            CompilerType = AddNewLines;
            RunnerRaw = Policies;
            StateBusy = ExceptionRef;
            AnimationTimer = Religion;
            Secondary = IsHidden;
            ImageDesc = JobInstance;
            CntUsage = ImportPaths;
        }

        #region Fills

        /// <summary>
        /// Resolves colorValue through GetOpaqueColor, then replaces the alpha only when opacity is
        /// below 1; 0.5 gives Math.Round(127.5), which rounds to the even value 128. At 1 or above,
        /// the alpha of the decoded color is kept.
        /// </summary>
        private static TUIColor GetColor(ExcelFile xls, TShapeProperties shProp, uint colorValue, double opacity, bool isFill, out bool usePalette, int level)
        {
            TUIColor c = GetOpaqueColor(xls, shProp, colorValue, isFill, out usePalette, level);
            if (opacity < 1)
            {
                int alpha = (int)Math.Round(opacity * 255);
                return TUIColor.FromArgb(alpha, c.R, c.G, c.B);
            }

            return c;
        }

        private static TUIColor GetOpaqueColor(ExcelFile xls, TShapeProperties shProp, uint colorValue, bool isFill, out bool usePalette, int level)
        {
            usePalette = false;
            // The top byte holds type flags, tested in a fixed order: 0x01 (direct RGB) wins over
            // 0x08 (palette index), and 0x08 wins over 0x10 (scheme).
            int typ = (int)((colorValue & 0xFF000000) >> 24);

            if ((typ & 0x01) != 0) //RRGGBB
            {
            
                // The low byte is red, the next byte green, the third blue; 0x010000FF gives pure
                // red.
                return TUIColor.FromArgb((int)colorValue & 0xFF, ((int)colorValue & 0xFF00) >> 8, ((int)colorValue & 0xFF0000) >> 16);
            }
            
            if ((typ & 0x08) != 0) //Index
            {
                // Palette indexes are stored offset by 7, so a low word of 9 selects palette entry
                // 2. Low words of 7 or less fall through to the fallbacks below.
                int index = ((int)colorValue & 0xFFFF) - 7;

                if (index > 0 && index <= xls.ColorPaletteCount){
                    return xls.GetColorPalette(index);
                }
                else if (index == xls.ColorPaletteCount + 1 && isFill)
                {
                    // One past the palette end is a sentinel that only fills honor: it sets
                    // usePalette and returns black, and callers such as AssetPaths then return no
                    // brush.
                    usePalette = true;
                    return TUIColor.FromArgb(255, 0, 0, 0);
                }
                else if (isFill)
                {
                    // Any other out-of-range index falls back to white for fills and black for
                    // lines.
                    return Colors.White;
                }
                else
                {
                    return Colors.Black;
                }

            }

            if ((typ & 0x10) != 0) //Scheme
            {
                // The full 32-bit value is passed on, because GetSchemeColor reads its modifier
                // bits and tint from the lower bytes.
                return GetSchemeColor(xls, shProp, colorValue, level);
            }

            //This is undefined, so return a value that could atleast be used.

            return TUIColor.FromArgb((int)colorValue & 0xFF, ((int)colorValue & 0xFF00) >> 8, ((int)colorValue & 0xFF0000) >> 16);
        }

        /// <summary>
        /// Maps indexes 0 to 19 to fixed colors from UsingStatement. Index 20 and any value outside
        /// 0..20 give TUIColor.Empty.
        /// </summary>
        private static TUIColor GetSystemColor(long index)
        {
            if (index >= 0 && index <= 20)
                switch ((int)index)
                {
                    case 0: return UsingStatement.SuperClassMap;
                    case 1: return UsingStatement.ClassSize;
                    case 2: return UsingStatement.AsLocalTime;
                    case 3: return UsingStatement.IsEverAssigned;
                    case 4: return UsingStatement.ShowArguments;
                    case 5: return UsingStatement.Prefix;
                    case 6: return UsingStatement.Median;
                    case 7: return UsingStatement.ObjectName;
                    case 8: return UsingStatement.Layout;
                    case 9: return UsingStatement.ChildObject;
                    case 10: return UsingStatement.String1;
                    case 11: return UsingStatement.CursorId;
                    case 12: return UsingStatement.IsPreserveSig;
                    case 13: return UsingStatement.IncludeNdc;
                    case 14: return UsingStatement.IsAnonymous;
                    case 15: return UsingStatement.AllTypes;
                    case 16: return UsingStatement.HttpSession;
                    case 17: return UsingStatement.Address;
                    case 18: return UsingStatement.LastTag;
                    case 19: return UsingStatement.ArgExpr;
                    default: return TUIColor.Empty; //Obsolete values
                }

            return TUIColor.Empty;
        }


        /// <summary>
        /// Adds delta and clamps the result into the 0..255 channel range, so 250 + 10 gives 255
        /// and 5 - 10 gives 0.
        /// </summary>
        private static int ClampAdd(int value, int delta)
        {
            int val = value + delta;
            if (val < 0) val = 0;
            if (val > 255) val = 255;

            return val;
        }

        private static TUIColor AddToColor(TUIColor color, int delta)
        {
            return TUIColor.FromArgb(color.A, ClampAdd(color.R, (int)delta), ClampAdd(color.G, (int)delta), ClampAdd(color.B, (int)delta));
        }

        private static TUIColor AddColors(TUIColor color, int deltaR, int deltaG, int deltaB)
        {
            return TUIColor.FromArgb(color.A, ClampAdd(color.R, (int)deltaR), ClampAdd(color.G, (int)deltaG), ClampAdd(color.B, (int)deltaB));
        }

        /// <summary>
        /// Scales a channel and truncates toward zero before clamping: 200 * 0.6 gives 120.
        /// </summary>
        private static int ClampMultiply(int value, double factor)
        {
            int res = (int)(value * factor);
            if (res < 0) return 0;
            if (res > 255) return 255;
            return res;
        }

        private static TUIColor DarkenColor(TUIColor color, double factor)
        {
            return TUIColor.FromArgb(color.A,
                ClampMultiply(color.R, factor),
                ClampMultiply(color.G, factor),
                ClampMultiply(color.B, factor));
        }

        /// <summary>
        /// Scales the distance to white rather than the channel itself, so a smaller factor gives a
        /// lighter color: R 0 with factor 0.6 keeps 153 of the 255 distance and becomes 102.
        /// </summary>
        private static TUIColor LightenColor(TUIColor color, double factor)
        {
            return TUIColor.FromArgb(color.A,
                255 - ClampMultiply(255 - color.R, factor),
                255 - ClampMultiply(255 - color.G, factor),
                255 - ClampMultiply(255 - color.B, factor));
        }

        /// <summary>
        /// Decodes a scheme color in three stages: a base color chosen by the low byte, one tint
        /// function chosen by bits 8-11 with the amount in bits 16-23, then the 0x4000 and 0x2000
        /// flags in that order. level counts nested calls through shape options; past 20 the result
        /// is Empty, which stops a color that refers back to itself from recursing without end.
        /// </summary>
        private static TUIColor GetSchemeColor(ExcelFile xls, TShapeProperties shProp, long colorValue, int level)
        {
            //non valid values
            if (level > 20) return TUIColor.Empty;
            // Small values are read as system color indexes.
            if (colorValue <= 20) return GetSystemColor(colorValue);

            TUIColor c = TUIColor.Empty;

            //FLAG_RESERVED 8000h 
            if ((colorValue & 0x00008000) != 0)
                c = Colors.Gray; 
                        
            int tint = (int)(colorValue & 0x00FF0000) >> 16;
            bool usepalette;

            // The low byte selects the base color. 0xF0 to 0xF7 read other color options of the
            // same shape, each recursing at level + 1, and 0xFF takes literal channels from the
            // upper bytes. Unmatched values and 0xF4 keep c as Empty, or gray when the 0x8000 bit
            // is set.
            switch(colorValue & 0x000000FF)  //last 8 bits are the index
            {
                case 0xF0:
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out usepalette, level + 1);
                    break;

                case 0xF1:
                    // fNoLineDrawDash is read through AsBool with default true and 3 as its last
                    // argument. When it is false the fill color is used; otherwise the line color
                    // is used, with a 0x808080 default.
                    if (!shProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, true, 3))
                    {
                        c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out usepalette, level + 1);
                    }
                    else
                        c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out usepalette, level + 1);
                    break;

                case 0xF2:
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineColor, 0), shProp.ShapeOptions.As1616(TShapeOption.lineOpacity, 1), true, out usepalette, level + 1);
                    break;

                case 0xF3:
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.shadowColor, 0), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out usepalette, level + 1);
                    break;

                case 0xF4:
                    break;

                case 0xF5:
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillBackColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1), true, out usepalette, level + 1);
                    break;

                case 0xF6:
                    // Uses opacity 1, since no opacity option is read for lineBackColor.
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.lineBackColor, 0), 1, true, out usepalette, level + 1);
                    break;

                case 0xF7:
                    c = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(TShapeOption.fillColor, 0), shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1), true, out usepalette, level + 1);
                    break;


                case 0xFF:
                    // Bits 8-15 become red, bits 16-23 green and bits 24-31 blue.
                    c = TUIColor.FromArgb((int)(colorValue & 0x0000FF00) >> 8, (int)(colorValue & 0x00FF0000) >> 16, (int)((colorValue & 0xFF000000) >> 24));
                    break;
            }

            // Bits 8-11 choose the tint function, and tint serves as a 0..255 amount. For example,
            // 0x100 with tint 128 darkens R 200 to (int)(200 * 128 / 255) = 100, and 0x300 with
            // tint 10 adds 10 to each channel, clamped.
            long function = colorValue & 0xF00;
            #region function
            if (function == 0x100)
                c = DarkenColor(c, (double)tint / 255);
            else if (function == 0x200)
                c = LightenColor(c, (double)tint / 255);
            else if (function == 0x300)
                c = AddToColor(c, (int)tint);
            else if (function == 0x400)
                c = AddToColor(c, (int)-tint);
            else if (function == 0x500)
                c = AddColors(TUIColor.FromArgb(tint, tint, tint), (int)c.R, (int)c.G, (int)c.B);
            else if (function == 0x600)
            {
                // Function 0x600 thresholds each channel: a value below tint becomes 0, anything
                // else becomes 255.
                int r = (c.R < tint) ? 0 : 255;
                int g = (c.G < tint) ? 0 : 255;
                int b = (c.B < tint) ? 0 : 255;

                c = TUIColor.FromArgb(c.A, r, g, b);
            }
            #endregion

            // These flags act after the tint function, 0x4000 before 0x2000. Both rebuild the
            // color from R, G and B only, without passing c.A.
            if ((colorValue & 0x4000) != 0)
                c = TUIColor.FromArgb(c.R ^ 0x80, c.G ^ 0x80, c.B ^ 0x80);

            if ((colorValue & 0x2000) != 0)
                c = TUIColor.FromArgb(255 - c.R, 255 - c.G, 255 - c.B);


            return c;
        }

        /// <summary>
        /// Returns true for the plain drawing pass, or when enabled is false.
        /// </summary>
        protected bool ParseNew(bool enabled)
        {
            return (AnimationTimer.NoCodec == DateTimePrimitiveType.DateTimePlain || //Maybe we are using this to get the default line dashing and width.
                !enabled);
        }

        /// <summary>
        /// Turns an n-stop blend into 2n-1 stops that run from the last color at 0, to the first
        /// color at focus, and back to the last color at 1. The left half maps each position p to
        /// (1-p)*focus in reverse order, and the right half maps it to focus + p*(1-focus); both
        /// halves write the middle slot. Example: A at 0 and B at 1 with focus 0.5 give B at 0, A
        /// at 0.5, B at 1.
        /// </summary>
        private static TUIColorBlend MirrorColorBlend(TUIColorBlend blend, double focus)
        {
            int iOldIndex;
            int iHalfList = blend.Count;

            TUIColorBlend cbResult = new TUIColorBlend((iHalfList * 2) - 1);
          
            for (int iIndex = 0; iIndex < iHalfList; iIndex++)
            {
                iOldIndex = iHalfList - iIndex - 1;
                cbResult[iIndex] = new TUIGradientStop((1 - blend[iOldIndex].Position) * focus, blend[iOldIndex].Color);
                cbResult[iHalfList * 2 - 2 - iIndex] = new TUIGradientStop(focus + blend[iOldIndex].Position * (1- focus), blend[iOldIndex].Color);

            }

            return cbResult;
        }

        /// <summary>
        /// Reads a packed stop list: after a 6-byte header, each 8-byte entry holds a 32-bit color
        /// at its start and a 16-bit position at byte 5, divided by 0x100 and flipped to 1 - value.
        /// Entry i lands at slot count-1-i, so stored positions 0, 0x80 and 0x100 become stops 0,
        /// 0.5 and 1 in that order. Opacity runs linearly from opacity2 at the first entry to
        /// opacity1 at the last.
        /// </summary>
        private static TUIColorBlend GetShadeColorBlend(ExcelFile xls, TShapeProperties shProp, byte[] shadeColors, double opacity1, double opacity2, double focus, bool invert, TUIColor minColor, TUIColor maxColor)
        {
            int colorsCount = (shadeColors.Length - 6) / 8;
            TUIColorBlend col = new TUIColorBlend(colorsCount);
            int iOffset = 6;
            bool NotUsed;

            for (int i = 0; i < colorsCount; i++)
            {
                TUIColor c = GetColor(xls, shProp, BitConverter.ToUInt32(shadeColors, iOffset), opacity2 + (opacity1 - opacity2) * i / (colorsCount - 1), true, out NotUsed, 0);
                double pos = 1 - ((double)BitConverter.ToUInt16(shadeColors, iOffset + 5) / 0x100);

                col[colorsCount - 1 - i] = new TUIGradientStop(pos, c);

                iOffset += 8;
            }

            // EnsureMinimumAndMaximum runs before InvertColorBlend and MirrorColorBlend, so
            // mirroring works on the final, possibly inverted, stop list.
            col.EnsureMinimumAndMaximum(minColor, maxColor);

            if (invert)
                col.InvertColorBlend();

            if (focus > 0 && focus < 1)
                col = MirrorColorBlend(col, focus);

            return col;
        }

        #endregion

        /// <summary>
        /// Builds a gradient brush from fillColor (color1) and fillBackColor (color2), each with
        /// its own opacity. The fillRect options replace coords when fNoFillHitTest is set, and a
        /// rectangle with zero or negative width or height gives null. fillFocus (-100..100) is
        /// folded into a 0..1 focus plus a swap flag, and a negative angle can toggle swap as well.
        /// </summary>
        internal static TUIBrush ReleaseLease(ExcelFile xls, TShapeProperties shProp, TUIRectangle coords, TFillType fillType)
        {
            TUIRectangle r = coords;
            if (shProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, false, 1))
            {
                r = TUIRectangle.FromLTRB(shProp.ShapeOptions.AsInt32(TShapeOption.fillRectLeft, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectTop, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectRight, 0),
                    shProp.ShapeOptions.AsInt32(TShapeOption.fillRectBottom, 0));
            }

            if (r.Width <= 0 || r.Height <= 0) return null;

            bool usepalette;
            double colorOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            TUIColor color1 = GetColor(xls, shProp, shProp.ShapeOptions.AttachTokens(TShapeOption.fillColor, 0xFFFFFFFF), colorOpacity, true, out usepalette, 0);
            double settingOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillBackOpacity, 1);
            TUIColor color2 = GetColor(xls, shProp, shProp.ShapeOptions.AttachTokens(TShapeOption.fillBackColor, 0xFFFFFFFF), settingOpacity, true, out usepalette, 0);

            // The angle is reduced into the open range (-360, 360) and keeps its sign.
            double angle = shProp.ShapeOptions.As1616(TShapeOption.fillAngle, 0);
            while (angle <= -360) angle += 360;
            while (angle >= 360) angle -= 360;

            // Focus folding, traced: 50 gives 0.5 with no swap, and -50 gives 0.5 with swap. 0
            // becomes 1, then 0 with swap. 100 gives 0 with no swap, and -100 ends at 0 with no
            // swap because the two toggles cancel.
            double focus = shProp.ShapeOptions.AsInt32(TShapeOption.fillFocus, 0);
            bool swap = false;

            if (focus < -100) focus = -100;
            if (focus > 100) focus = 100;

            if (focus < 0)
            {
                focus += 100;
                swap = true;
            }

            focus = 1 - focus / 100;

            if (focus == 1)
            {
                focus = 0;
                swap = !swap;
            }


            // A negative angle is raised by 180 degrees, and swap toggles only when focus lies
            // strictly between 0 and 1, which is the case where MirrorColorBlend runs.
            if (angle < 0)
            {
                angle += 180;
                if (focus > 0 && focus < 1) swap = !swap;
            }

            // Exchanges the colors together with their opacities, so the stop-list opacities in
            // GetShadeColorBlend follow the same order.
            if (swap)
                SwapColors(ref colorOpacity, ref color1, ref settingOpacity, ref color2);

            // When present, the stored shade colors replace the sigma bell shape in every branch
            // below.
            byte[] bShadeColors = shProp.ShapeOptions.AsByteArray(TShapeOption.fillShadeColors);

            const bool trueOnPaint = true;

            switch (fillType)
            {
                // Both path-gradient branches pass 1 - focus to SetSigmaBellShape, while the
                // linear branch passes focus directly.
                case TFillType.ShadeShape:
                    TUIPathGradientBrush pgbShape = TUIPathGradientBrush.CreateObject(r);
                    pgbShape.CenterColor = color1;
                    pgbShape.SurroundColor = color2;

                    if (bShadeColors != null && bShadeColors.Length > 0)
                        pgbShape.InterpolationColors = GetShadeColorBlend(xls, shProp, bShadeColors, colorOpacity, settingOpacity, focus, swap, color2, color1);
                    else
                        pgbShape.SetSigmaBellShape(1 - focus);

                    return pgbShape;
                
                case TFillType.ShadeCenter:
                    TUIPathGradientBrush pgbCenter = TUIPathGradientBrush.CreateObject(r);
                    pgbCenter.CenterColor = color1;
				    pgbCenter.SurroundColor = color2;

				    double centerX = shProp.ShapeOptions.As1616(TShapeOption.fillToLeft, 0);
				    double centerY = shProp.ShapeOptions.As1616(TShapeOption.fillToTop, 0);
				
				    // fillToLeft and fillToTop are fractions of coords, not of r: with coords Left
				    // 10 and width 100, 0.5 puts the center at x = 60.
				    pgbCenter.CenterPoint = new TPointF(coords.Left + centerX * coords.Width, coords.Top + centerY * coords.Height);

                    if (bShadeColors != null && bShadeColors.Length > 0)
                        pgbCenter.InterpolationColors = GetShadeColorBlend(xls, shProp, bShadeColors, colorOpacity, settingOpacity, focus, swap, color2, color1);
                    else
                        pgbCenter.SetSigmaBellShape(1 - focus);
				
				    return pgbCenter;
                
                // Shade, ShadeScale, ShadeTitle and any other type become a linear gradient. Its
                // angle is -angle - 90, so a stored 0 becomes -90.
                default:
                    TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(r, color1, color2, -angle - 90, trueOnPaint);
                    if (bShadeColors != null && bShadeColors.Length > 0)
                        lgb.InterpolationColors = GetShadeColorBlend(xls, shProp, bShadeColors, colorOpacity, settingOpacity, focus, swap, color2, color1);
                    else
                        lgb.SetSigmaBellShape(focus);

                    return lgb;
            }

        }

        private static void SwapColors(ref double opacity1, ref TUIColor color1, ref double opacity2, ref TUIColor color2)
        {
            TUIColor t = color1;
            color1 = color2;
            color2 = t;

            double a = opacity2;
            opacity2 = opacity1;
            opacity1 = a;
        }


        /// <summary>
        /// Loads the fill image from the stream that GetTuple returns, or returns null when there
        /// is none, and reports its size scaled by zoom. When either scaled size is zero, the
        /// image's own size in points is used instead, without zoom. Pattern fills recolor the
        /// image with fillBackColor and fillColor at fill opacity; other fills only get
        /// transparency below opacity 1. The stream is disposed on return, and the caller owns the
        /// image and imgAttributes.
        /// </summary>
        internal static TUIImage SearchType(ExcelFile xls, TShapeProperties shProp, TFillType fillType, out TUIImageAttributes imgAttributes, out double width, out double height, double zoom)
		{

            using (Stream imageStream = shProp.GetTuple(xls, fillType, out imgAttributes, out width, out height))
            {
                if (imageStream == null)
                    return null;

                TUIImage im = TUIImage.FromStream(imageStream);
                height *= zoom;
                width *= zoom;
                if (width == 0 || height == 0)
                {
                    width = im.WidthInPoints;
                    height = im.HeightInPoints;
                }

                double opacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
                if (fillType == TFillType.Pattern)
                {
                    bool NotUsed;
                    TUIColor backColor = GetColor(xls, shProp, shProp.ShapeOptions.AttachTokens(TShapeOption.fillBackColor, 0xFFFFFFFF), opacity, true, out NotUsed, 0);
                    TUIColor frontColor = GetColor(xls, shProp, shProp.ShapeOptions.AttachTokens(TShapeOption.fillColor, 0xFFFFFFFF), opacity, true, out NotUsed, 0);
                    TUIImageAttributes.ColorImage(ref imgAttributes, backColor, frontColor);
                }
                else if (opacity < 1)
                {
                    TUIImageAttributes.MakeTransparent(ref imgAttributes, opacity);
                }

                return im;
            }
        }

        /// <summary>
        /// Makes a texture brush: AssertInstance combines the image from SearchType with its
        /// attributes into newImage, and DoTiming places and scales it. The finally block disposes
        /// the source image and attributes on every path, including the null return, and newImage
        /// is disposed once the brush has been created from it.
        /// </summary>
        internal static TUIBrush SplitLines(AlbumCase canvas, ExcelFile xls, TShapeProperties shProp, TFillType fillType, 
            TUIRectangle coords, double zoom)
        {
            TUIImage im = null;
            TUIImageAttributes ia = null;	
            try
            {
                double w, h;
                im = SearchType(xls, shProp, fillType, out ia, out w, out h, zoom);
                if (im == null) return null;

                using (TUIImage newImage = im.AssertInstance(ia))
                {
                    double[] transf = DoTiming(fillType, ref coords, zoom, newImage);
                    return TUITextureBrush.Create(newImage, transf, canvas.CreateHash());
                }
            }
            finally
            {
                if (im != null) im.Dispose();
                if (ia != null) ia.Dispose();
            }
        }

        /// <summary>
        /// Returns a 6-element transform: scale in slots 0 and 3, the rectangle's top-left in slots
        /// 4 and 5, and slots 1 and 2 left at 0. Pictures stretch to the rectangle, so a 200x100
        /// rectangle over a 50x50 image gives 4 and 2. Other fill types tile at the zoom factor. A
        /// picture with any zero or negative size falls back to scale 1. The rectangle is passed by
        /// ref but is not changed.
        /// </summary>
        public static double[] DoTiming(TFillType IsPrivate, ref TUIRectangle BundleInit, double IsStarted, TUIImage CanTransform)
        {
            double[] transf = new double[6];
            transf[4] = BundleInit.Left;
            transf[5] = BundleInit.Top;
            if (IsPrivate == TFillType.Picture && 
                CanTransform.Width > 0
                && CanTransform.Height > 0
                && BundleInit.Height > 0
                && BundleInit.Width > 0)
            {
                transf[0] = BundleInit.Width / CanTransform.Width;
                transf[3] = BundleInit.Height / CanTransform.Height;
            }
            else if (IsPrivate != TFillType.Picture)
            {
                transf[0] = IsStarted;
                transf[3] = IsStarted;
            }
            else
            {
                transf[0] = 1;
                transf[3] = 1;
            }

            return transf;
        }

        #region Fills
        /// <summary>
        /// Builds the solid brush used for solid fills and for every shadow pass. The palette
        /// sentinel in fillColor yields null unless NoCodec is ObjExpr.TrueRole. Any pass other
        /// than the plain one replaces the color with shadowColor (FieldMap 0 or 1) or
        /// shadowHighlight (above 1), default 0x808080 at shadowOpacity, and returns null on the
        /// sentinel whatever the kind.
        /// </summary>
        internal static TUIBrush AssetPaths(ExcelFile xls, TShapeProperties shProp, ExecuteMethod shadowInfo, UIntLiteral shade)
        {
            double colorOpacity = shProp.ShapeOptions.As1616(TShapeOption.fillOpacity, 1);
            bool usepalette;

            TUIColor colorFill = GetColor(xls, shProp, shProp.ShapeOptions.AttachTokens(TShapeOption.fillColor, 0xFFFFFFFF), colorOpacity, true, out usepalette, 0);

            if (shadowInfo.NoCodec != ObjExpr.TrueRole && usepalette) return null;
            if (shadowInfo.NoCodec != DateTimePrimitiveType.DateTimePlain)
            {
                const TShapeOption colorOption1 = TShapeOption.shadowColor;
                const TShapeOption colorOption2 = TShapeOption.shadowHighlight;

                TShapeOption colorOption = (TShapeOption)(shadowInfo.FieldMap <= 1 ? (int)colorOption1 : (int)colorOption2);

                colorFill = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(colorOption, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out usepalette, 0);
                if (usepalette) return null;
            }

            // shade then adjusts the color. InvokeBuilder means no brush, GroupSelection and
            // unlisted values keep the color, and the other four lighten or darken it; for
            // example, DarkenColor with 0.6 turns R 200 into 120.
            switch (shade)
            {
                case UIntLiteral.GroupSelection:
                    break;

                case UIntLiteral.InvokeBuilder:
                    return null;

                case UIntLiteral.MessageBuffer:
                    colorFill = LightenColor(colorFill, 0.6);
                    break;

                case UIntLiteral.VimRaw:
                    colorFill = LightenColor(colorFill, 0.8);
                    break;

                case UIntLiteral.TypesGoHere:
                    colorFill = DarkenColor(colorFill, 0.6);
                    break;

                case UIntLiteral.Adorner:
                    colorFill = DarkenColor(colorFill, 0.8);
                    break;
            }

            return TUISolidBrush.Create(colorFill);
        }

        /// <summary>
        /// Default fill: fill is assumed on when the options are silent, with no shade adjustment.
        /// </summary>
        internal TUIBrush IsOverridden()
        {
            return BoolValueConst(false);
        }

        internal TUIBrush BoolValueConst(bool noFillByDefault)
        {
            return PopLast(noFillByDefault, UIntLiteral.GroupSelection);
        }

        internal TUIBrush PopLast(bool noFillByDefault, UIntLiteral shade)
        {
            return RegisterFile(CompilerType, RunnerRaw, Secondary, StateBusy, AnimationTimer, ImageDesc, noFillByDefault, shade);
        }

        /// <summary>
        /// Entry point for fills; it returns null when the shape has no options. For the plain
        /// pass, and for HideBySig when noFillByDefault is false, fNoFillHitTest (default
        /// !noFillByDefault) must be set or no brush is made. Only the plain pass reads fillType,
        /// defaulting to Solid: picture, pattern and texture go to SplitLines, the shade types go
        /// to ReleaseLease, and everything else goes to AssetPaths.
        /// </summary>
        protected static TUIBrush RegisterFile(AlbumCase canvas, ExcelFile xls, TUIRectangle coords, TShapeProperties shProp, ExecuteMethod shadowInfo, double zoom, bool noFillByDefault, UIntLiteral shade)
        {
            if (shProp.ShapeOptions == null) return null;
            // && binds tighter than ||, so noFillByDefault only qualifies the HideBySig case.
            if (shadowInfo.NoCodec == DateTimePrimitiveType.DateTimePlain ||
                    shadowInfo.NoCodec == ObjExpr.HideBySig && !noFillByDefault)
            {
                if (!shProp.ShapeOptions.AsBool(TShapeOption.fNoFillHitTest, !noFillByDefault, 4)) return null;
            }

           
            if (shadowInfo.NoCodec == DateTimePrimitiveType.DateTimePlain)
            {
                int ft = shProp.ShapeOptions.AsInt32(TShapeOption.fillType, (int)TFillType.Solid);
                switch ((TFillType)ft)
                {
                    case TFillType.Pattern:
                    case TFillType.Texture:
                    case TFillType.Picture:
                        return SplitLines(canvas, xls, shProp, (TFillType)ft, coords, zoom);

                    // Not supported by ST: shades handled equal to gradients, since our logic is a little different.
                    case TFillType.Shade:
                    case TFillType.ShadeCenter:
                    case TFillType.ShadeShape:
                    case TFillType.ShadeScale:
                    case TFillType.ShadeTitle:
                        return ReleaseLease(xls, shProp, coords, (TFillType)ft);
                }
            }

           return AssetPaths(xls, shProp, shadowInfo, shade);
        }

        /// <summary>
        /// Builds a brush from a fill-style object instead of shape options, resolving its colors
        /// against StoreColor. A null style, NoFill, a gradient with no stops and unknown style
        /// types all give null.
        /// </summary>
        public static TUIBrush GetXmlWrite(TUIRectangle RequestId, AlbumCase AutoSelect, ExcelFile StoreColor, TFillStyle SubName, double MimeType)
        {
            if (SubName == null)
                return null;

            switch (SubName.FillStyleType)
            {
                case TFillStyleType.NoFill:
                    return null;

                case TFillStyleType.Solid:
                    return TUISolidBrush.Create(((TSolidFill)SubName).Color.ToColor(StoreColor));

                case TFillStyleType.Gradient:
                    TGradientFill gf = (TGradientFill)SubName;
                    TDrawingLinearGradient ldg = gf.GradientDef as TDrawingLinearGradient;
                    TDrawingGradientStop[] sstops = gf.GradientStops;
                    if (sstops == null || sstops.Length < 1) return null;

                    // A linear gradient starts as a ramp from the first stop's color to the last;
                    // only with more than two stops is the full stop list supplied as a blend.
                    if (ldg != null)
                    {
                        TUIColor c0 = sstops[0].Color.ToColor(StoreColor);
                        TUIColor c1 = sstops[sstops.Length - 1].Color.ToColor(StoreColor);
                        TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(RequestId, c0, c1, ldg.Angle, gf.RotateWithShape);

                        if (sstops.Length > 2)
                            lgb.InterpolationColors = GetGradientColorBlend(sstops, StoreColor, false);

                        return lgb;
                    }
                    else
                    {
                        // A non-linear definition becomes a path gradient over the rectangle, with
                        // positions and order reversed by GetGradientColorBlend.
                        TUIPathGradientBrush pgb = TUIPathGradientBrush.CreateObject(RequestId);
                        pgb.InterpolationColors = GetGradientColorBlend(sstops, StoreColor, true);
                        return pgb;
                    }

                case TFillStyleType.Blip:
                    TBlipFill bf = (TBlipFill)SubName;
                    // Picture fills stretch to the rectangle through DoTiming. The decoded image
                    // is disposed when the block ends, after the brush has been made.
                    using (TUIImage im = LoadImage(bf.Blip.PictureData))
                    {
                        if (im == null) return null;
                        const TFillType ft = TFillType.Picture;
                        return TUITextureBrush.Create(im, DoTiming(ft, ref RequestId, MimeType, im), AutoSelect.CreateHash());
                    }

                case TFillStyleType.Pattern:
                    TPatternFill pf = (TPatternFill)SubName;
                    return TUIHatchBrush.Create(GetHatchStyle(pf.Pattern), pf.FgColor.ToColor(StoreColor), pf.BgColor.ToColor(StoreColor));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Null data gives null; otherwise the image is decoded from a memory stream that is
        /// disposed before returning.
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
        /// Maps preset patterns to hatch styles. Unlisted patterns fall back to Percent90, and
        /// several patterns share one hatch style.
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
        /// With reverse set, each position p becomes 1 - p and the order flips, so positions stay
        /// ascending: stops at 0, 0.3 and 1 become 0, 0.7 and 1, holding the colors of the last,
        /// middle and first stops.
        /// </summary>
        private static TUIColorBlend GetGradientColorBlend(TDrawingGradientStop[] stops, ExcelFile xls, bool reverse)
        {
            TUIColorBlend cb = new TUIColorBlend(stops.Length);
            for (int i = 0; i < stops.Length; i++)
            {
                double pos = reverse ? 1 - stops[i].Position : stops[i].Position;
                int iOffset = reverse? stops.Length - i - 1: i;
                cb[iOffset] = new TUIGradientStop(pos, stops[i].Color.ToColor(xls));
            }

            return cb;
        }
        #endregion

        #region Pens
        /// <summary>
        /// Pen for shapes whose line is drawn when the options are silent.
        /// </summary>
        internal TUIPen ConvertArray()
        {
            return ReceiveNull(true);
        }

        internal TUIPen ReceiveNull(bool hasLineByDefault)
        {
            return GetInt(RunnerRaw, StateBusy, AnimationTimer, hasLineByDefault);
        }

        /// <summary>
        /// Builds the outline pen. Outside ObjExpr.TrueRole, fNoLineDrawDash (default
        /// hasLineByDefault) must be set or null is returned. Width is lineWidth in EMU divided by
        /// 12700, giving points, so the default 9525 becomes 0.75. The default color 0xFF000000 has
        /// the 0x01 flag, so it decodes as RGB black. With isFill false, an unresolved palette
        /// index also gives black.
        /// </summary>
        internal static TUIPen GetInt(ExcelFile xls, TShapeProperties shProp, ExecuteMethod shadowInfo, bool hasLineByDefault)
        {
            uint colorValue = shProp.ShapeOptions.AttachTokens(TShapeOption.lineColor, 0xFF000000);
            if (shadowInfo.NoCodec != ObjExpr.TrueRole && !shProp.ShapeOptions.AsBool(TShapeOption.fNoLineDrawDash, hasLineByDefault, 3)) return null;
            double lineWidth = shProp.ShapeOptions.AsLong(TShapeOption.lineWidth, 9525) / 12700.0;

            bool hideById;
            TUIColor lineColor = GetColor(xls, shProp, colorValue, 1, false, out hideById, 0);
            if (shadowInfo.NoCodec != ObjExpr.TrueRole && hideById) return null;
            // Shadow passes replace the color just as in AssetPaths, with isFill true, so here the
            // palette sentinel can suppress the pen.
            if (shadowInfo.NoCodec != DateTimePrimitiveType.DateTimePlain)
            {
                const TShapeOption colorOption1 = TShapeOption.shadowColor;
                const TShapeOption colorOption2 = TShapeOption.shadowHighlight;

                TShapeOption colorOption = (TShapeOption)(shadowInfo.FieldMap <= 1 ? (int)colorOption1 : (int)colorOption2);

                lineColor = GetColor(xls, shProp, (uint)shProp.ShapeOptions.AsLong(colorOption, 0x808080), shProp.ShapeOptions.As1616(TShapeOption.shadowOpacity, 1), true, out hideById, 0);
                if (hideById) return null;
            }


            var newPen = TUIPen.Create(lineColor, lineWidth);

            // If applying the dash option throws, the pen is disposed and the exception rethrown,
            // so no pen is returned and left undisposed.
            try
            {
                SparkleGit ldVal = shProp.ShapeOptions[TShapeOption.lineDashing];
                if (ldVal != null && ldVal.ProfileFields)
                {
                    // Dashing applies only when the option exists and its ProfileFields is set.
                    // The GEL and Sys variants collapse onto four dash styles, and unlisted values
                    // keep the pen's default style.
                    switch ((TLineDashing)ldVal.IsCompiling)
                    {
                        case TLineDashing.DashDotDotSys: newPen.DashStyle = TUIDashStyle.DashDotDot; break;
                        case TLineDashing.DashDotSys: newPen.DashStyle = TUIDashStyle.DashDot; break;
                        case TLineDashing.DashDotGEL: newPen.DashStyle = TUIDashStyle.DashDot; break;
                        case TLineDashing.DashGEL: newPen.DashStyle = TUIDashStyle.Dash; break;
                        case TLineDashing.DashSys: newPen.DashStyle = TUIDashStyle.Dash; break;
                        case TLineDashing.DotSys: newPen.DashStyle = TUIDashStyle.Dot; break;
                        case TLineDashing.DotGEL: newPen.DashStyle = TUIDashStyle.Dot; break;
                        case TLineDashing.LongDashDotDotGEL: newPen.DashStyle = TUIDashStyle.DashDotDot; break;
                        case TLineDashing.LongDashDotGEL: newPen.DashStyle = TUIDashStyle.DashDot; break;
                        case TLineDashing.LongDashGEL: newPen.DashStyle = TUIDashStyle.Dash; break;
                    }
                }
            }
            catch
            {
                newPen.Dispose();
                throw;
            }

            return newPen;
        }
        #endregion

        /// <summary>
        /// Mirrors rect inside bounds horizontally, then vertically, according to the shape's flip
        /// flags.
        /// </summary>
        internal static void EnableMenuItem(ref TUIRectangle rect, TUIRectangle bounds, TShapeProperties shProp)
        {
            if (shProp.FlipH)
                FlipRectH(ref rect, ref bounds);

            if (shProp.FlipV)
                FlipRectV(ref rect, ref bounds);
        }


        private static void FlipRectH(ref TUIRectangle rect, ref TUIRectangle bounds)
        {
            // Reflects the rectangle about the center of bounds: with bounds 0..100, X 10 and
            // width 20, the rectangle moves to X 70 and keeps its width.
            rect.X = bounds.Right - (rect.X - bounds.Left) - rect.Width;
        }

        private static void FlipRectV(ref TUIRectangle rect, ref TUIRectangle bounds)
        {
            rect.Y = bounds.Bottom - (rect.Y - bounds.Top) - rect.Height;
        }

        /// <summary>
        /// Applies the same flips as EnableMenuItem to points, which have no size to subtract.
        /// </summary>
        internal static void GetChild(ref TPointF[] points, TUIRectangle bounds, TShapeProperties shProp)
        {
            if (shProp.FlipH)
                FlipPointsH(ref points, bounds);

            if (shProp.FlipV)
                DumpOptions(ref points, bounds);
        }
        protected static void DumpOptions(ref TPointF[] points, TUIRectangle bounds)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // With bounds Top 0 and Bottom 100, Y 10 becomes 90.
                points[i].Y = bounds.Bottom - (points[i].Y - bounds.Top);
            }
        }

        private static void FlipPointsH(ref TPointF[] points, TUIRectangle bounds)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // With bounds Left 0 and Right 100, X 10 becomes 90.
                points[i].X = bounds.Right - (points[i].X - bounds.Left);
            }
        }

        /// <summary>
        /// Shape type read from the stored shape properties.
        /// </summary>
        public TShapeType StartColumn
        {
            get { return StateBusy.ShapeType; }
        }

    }
}
