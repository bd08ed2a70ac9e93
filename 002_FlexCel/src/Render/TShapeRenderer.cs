/*
 * Draws pictures and a set of simple preset shapes (rounded rectangle, triangles, ellipse, line,
 * diamond, parallelogram, trapezoid, connector arrow) onto an IFlxGraphics canvas, using the
 * Coords, ShapeProperties, Clipping and Zoom members of the base renderer. For pictures,
 * IsOptimized fetches the embedded image bytes into memory streams and hands them to GetTypeValue.
 * GetTypeValue loads the image with LoadImage, crops it with GetCroppedRect, applies grayscale or
 * bi-level conversion, and mirrors the canvas with FlipCanvas before drawing. Each shape method
 * builds its outline from Coords, fills and strokes it with the brush from IsConvertible and the
 * pen from Unmap2, and usually returns an inner rectangle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using FlexCel.Core;

namespace FlexCel.Render
{
    #region TShapeRenderer

    internal partial class TShapeRenderer : TBaseObjectRenderer
    {
        /// <summary>
        /// Passes every argument unchanged to the base renderer; this class adds no state of its
        /// own.
        /// </summary>
        public TShapeRenderer(IFlxGraphics g, ExcelFile xls, TShapeProperties gpmodiSize, TShadowPass evenAvgExp, TUIRectangle nodeLength, TUIRectangle yOfPing,
            double exp, TClippingStyle clipping, bool convertWMFsToBeziers, bool partialContent, bool clipToPixel)
            :
            base(g, xls, gpmodiSize, evenAvgExp, nodeLength, yOfPing, exp, clipping, convertWMFsToBeziers, partialContent, clipToPixel)
        {
        }


        /// <summary>
        /// Draws one picture stream into rectangle, with cropping, colour conversion and mirroring
        /// applied. imageStream is only read. The intoCreateKey stream is only rewound and passed
        /// on to DrawImage, and may be null. Corrupt images are reported to FlexCelTrace instead of
        /// being thrown.
        /// </summary>
        internal static void GetTypeValue(IFlxGraphics g, TCropArea bufferValue, long transparentColor,
    int brightness, int contrast, int gamma, TUIColor colorRep, bool biLevel, bool grayscale, TUIRectangle rectangle, MemoryStream imageStream,
    MemoryStream intoCreateKey, bool flipH, bool flipV)
        {
            // Both streams may already have been read by the caller, so they are rewound before
            // TUIImage reads them.
            imageStream.Position = 0;
            if (intoCreateKey != null) intoCreateKey.Position = 0;

            using (TUIImage img = LoadImage(imageStream, rectangle))
            {
                try
                {
                    bool valid;
                    // The crop is measured against the loaded image's pixel size, not against the
                    // target rectangle, so imgToDraw is a source rectangle inside the image.
                    TUIRectangle imgToDraw = GetCroppedRect(bufferValue, new TUIRectangle(0, 0, img.Width, img.Height), out valid);

                    // An invalid or empty crop draws nothing and returns quietly.
                    if (valid && imgToDraw.Width > 0 && imgToDraw.Height > 0)
                    {
                        // img2 tracks the image actually drawn; it differs from img only when a
                        // conversion created a new image that this method owns.
                        TUIImage img2 = img;
                        try
                        {
                            if (grayscale)
                            {
                                img2 = img.ConvertToGrayscale();
                                // The converted pixels no longer match the original bytes, so the
                                // original stream is not passed to DrawImage with them.
                                imageStream = null;
                            }

                            TUIRectangle rectangleToDraw;
                            if (biLevel)
                            {
                                imageStream = null;
                                TUIImage img3 = img2;
                                try
                                {
                                    // If conversion throws, img3 still equals img2, so the finally
                                    // block leaves img2 pointing at a live image.
                                    img3 = img2.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // Disposes only an intermediate grayscale image that this
                                    // method created, never the loaded img, which the using block
                                    // owns.
                                    if (!ReferenceEquals(img2, img))
                                    {
                                        img2.Dispose();
                                    }
                                    img2 = img3;
                                }
                            }

                            // Must run after all conversions and just before DrawImage, because it
                            // may change the canvas state that the restore below undoes.
                            rectangleToDraw = FlipCanvas(g, rectangle, flipH, flipV);

                            try
                            {
                                g.DrawImage(img2, rectangleToDraw, imgToDraw, transparentColor, brightness, contrast, gamma, colorRep, imageStream, intoCreateKey);
                            }
                            finally
                            {
                                // FlipCanvas calls SaveState only when a flip is set, so the state is
                                // restored under the same condition to keep saves and restores paired.
                                if (flipH || flipV) g.RestoreState();
                            }
                        }
                        finally
                        {
                            // The using block disposes img itself, so only a derived image is
                            // disposed here.
                            if (!ReferenceEquals(img2, img))
                            {
                                img2.Dispose();
                                img2 = null;
                            }
                        }
                    }
                    // Skips the catch blocks once drawing has finished; the error reporting below
                    // applies only to failures in loading, converting or drawing.
                    return;
                }
                catch (ExternalException e)
                {
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(e.Message));
                }
                catch (FlexCelException e)
                {
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(e.Message));
                }

            }

        }

        /// <summary>
        /// Crop values are fractions of the image size in units of 1/65536. For example, width 200
        /// with CropFromLeft 16384 and CropFromRight 32768 gives left 50, right 200 − 100 = 100,
        /// and a width of 50. valid becomes false when the crop starts past the image or the edges
        /// cross.
        /// </summary>
        private static TUIRectangle GetCroppedRect(TCropArea bufferValue, TUIRectangle size, out bool valid)
        {
            valid = true;

            // With no crop, the full image rectangle is returned as it is.
            if (bufferValue.CropFromLeft == 0 && bufferValue.CropFromRight == 0 && bufferValue.CropFromBottom == 0 && bufferValue.CropFromTop == 0)
                return size;

            double heightInPoints = size.Height;
            double pointsPerCropY = heightInPoints / 65536.0;
            double widthInPoints = size.Width;
            double pointsPerCropX = widthInPoints / 65536.0;


            double crop_left = bufferValue.CropFromLeft * pointsPerCropX;
            double crop_top = bufferValue.CropFromTop * pointsPerCropY;
            double crop_right = widthInPoints - bufferValue.CropFromRight * pointsPerCropX;
            double crop_bottom = heightInPoints - bufferValue.CropFromBottom * pointsPerCropY;

            if (crop_left > widthInPoints)
            {
                valid = false;
            }

            if (crop_top > heightInPoints)
            {
                valid = false;
            }

            if (crop_right < crop_left)
            {
                valid = false;
            }

            if (crop_bottom < crop_top)
            {
                valid = false;
            }

            // The rectangle is returned even when valid is false; callers must check valid before
            // using it.
            return new TUIRectangle(crop_left, crop_top, crop_right - crop_left, crop_bottom - crop_top);
        }

        /// <summary>
        /// Mirrors the canvas with a negative scale and returns where the rectangle must be drawn
        /// in the mirrored coordinates. It calls SaveState only when a flip applies, so callers
        /// must call RestoreState under the same condition.
        /// </summary>
        private static TUIRectangle FlipCanvas(IFlxGraphics g, TUIRectangle rectangle, bool flipH, bool flipV)
        {
            // With no flip the canvas is left untouched and no state is saved.
            if (!flipH && !flipV) return rectangle;
            g.SaveState();

            TPointF tp;
            if (flipH)
            {
                if (flipV)
                {
                    g.Scale(-1, -1);
                    double[] m = { -1, 0, 0, -1, 0, 0 };
                    // The opposite corner is mapped through the same mirroring matrix; once the
                    // negative scale is applied, the rectangle drawn from there covers the
                    // original area. If the matrix negates X, for example, a rectangle spanning 10
                    // to 30 starts at −30, and the −1 scale maps −30 to −10 back onto 10 to 30.
                    tp = g.Transform(new TPointF(rectangle.Right, rectangle.Bottom), m);
                }
                else
                {
                    g.Scale(-1, 1);
                    double[] m = { -1, 0, 0, 1, 0, 0 };
                    tp = g.Transform(new TPointF(rectangle.Right, rectangle.Top), m);
                }
            }
            else
            {
                g.Scale(1, -1);
                double[] m = { 1, 0, 0, -1, 0, 0 };
                tp = g.Transform(new TPointF(rectangle.Left, rectangle.Bottom), m);
            }

            // The size stays as it is; only the origin moves into the flipped space.
            return new TUIRectangle(tp.X, tp.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// Loads the image from the stream and returns an image that the caller must dispose.
        /// Metafiles larger than twice the target rectangle in either direction are rasterised to
        /// that rectangle, and the metafile is disposed.
        /// </summary>
        private static TUIImage LoadImage(MemoryStream img, TUIRectangle rectangle)
        {
            TUIImage i;
            i = TUIImage.FromStream(img);

            try
            {
                // Empty images are returned unchanged and left for the caller's crop check to
                // reject.
                if (i.Width <= 0 || i.Height <= 0) return i;

                if (i.IsMetafile)
                {
                    if (i.Width > rectangle.Width * 2 || i.Height > rectangle.Height * 2)
                    {
                        try
                        {
                            // The return value is taken before the finally block runs, so
                            // disposing the metafile does not affect the raster image returned.
                            return i.RasterMetafile(rectangle);
                        }
                        finally
                        {
                            i.Dispose();
                            i = null;
                        }
                    }
                }

            }
            catch
            {
                // On any failure the partly loaded image is released before the exception is
                // rethrown, so nothing leaks while ownership has not yet passed to the caller.
                if (i != null) i.Dispose();
                throw;
            }
            return i;
        }

        /// <summary>
        /// Collects the four crop options into a TCropArea. An option that is not set leaves that
        /// side at its default, and each value present is cast to int.
        /// </summary>
        private static TCropArea GetCropArea(TShapeOptionList so)
        {
            var r = new TCropArea();

            Always v = so[TShapeOption.cropFromRight];
            if (v != null) r.CropFromRight = (int)v.Disposed;

            v = so[TShapeOption.cropFromTop];
            if (v != null) r.CropFromTop = (int)v.Disposed;

            v = so[TShapeOption.cropFromLeft];
            if (v != null) r.CropFromLeft = (int)v.Disposed;

            v = so[TShapeOption.cropFromBottom];
            if (v != null) r.CropFromBottom = (int)v.Disposed;
            return r;
        }

        /// <summary>
        /// Renders a picture shape at Coords. It fetches the image bytes, then draws either the
        /// full picture or a placeholder depending on ShadowPass.Mode. FileNotFoundException for a
        /// missing embedded file is traced rather than thrown.
        /// </summary>
        internal void IsOptimized(IEmbeddedObjects xls, int imgIndex, bool rectOverlapping)
        {
            TXlsImgType imgType = TXlsImgType.Unknown;
            using (MemoryStream imageStream = new MemoryStream())
            {
                using (MemoryStream intoCreateKeyStream = new MemoryStream())
                {

                    // Working aliases: after the branch below, imgStream is the stream to draw and
                    // keyStream is either the extra stream passed to DrawImage or null. The using
                    // blocks still own and dispose both streams.
                    MemoryStream imgStream = imageStream;
                    MemoryStream keyStream = intoCreateKeyStream;

                    try
                    {
                        // With PartialContent, only the main image is fetched and no key stream is
                        // used.
                        if (PartialContent)
                        {
                            xls.GetImage(imgIndex, ShapeProperties.ObjectPath, ref imgType, imgStream, true);
                            keyStream = null;
                        }
                        else
                        {
                            // Otherwise the alternate image is read first. For an SVG, the main
                            // image is drawn and the alternate is passed along as the key stream.
                            // For any other type, the alternate image is drawn and no key stream
                            // is used.
                            xls.GetImageAlternate(imgIndex, ShapeProperties.ObjectPath, out imgType, keyStream, true);
                            if (imgType == TXlsImgType.Svg)
                            {
                                xls.GetImage(imgIndex, ShapeProperties.ObjectPath, ref imgType, imgStream, true);
                            }
                            else
                            {
                                imgStream = keyStream;
                                keyStream = null;
                            }
                        }

                        // Rewinds the stream just written so that later reads start at the
                        // beginning.
                        imgStream.Position = 0;


                        // Either the pen or the brush may be null when the shape has no border or
                        // no fill; every use below checks for that.
                        using (TUIPen visibleBorder = SerializeEnum(false))
                        using (TUIBrush pixelSize = GetSpanStack(rectOverlapping))
                        {
                            TCropArea bufferValue = GetCropArea(ShapeProperties.ShapeOptions);

                            // When Mode is 0, the picture is drawn fully: background
                            // fill, then image, then border on top. Otherwise only a placeholder
                            // is drawn, either the fill or the image tinted with the fill colour,
                            // falling back to gray.
                            if (ShadowPass.Mode == 0)
                            {
                                if (pixelSize != null) Canvas.FillRectangle(pixelSize, Coords);
                                // Defaults are brightness 0, contrast 65536 and transparent colour
                                // -1. Bit 1 of pictureActive selects grayscale and bit 2 selects
                                // black-and-white, and BlackAndWhite also forces black-and-white.
                                if (imgType != TXlsImgType.Unknown) GetTypeValue(Canvas, bufferValue, ShapeProperties.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                        ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty,
                                        ShapeProperties.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), BlackAndWhite || ShapeProperties.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Coords, imgStream, keyStream, ShapeProperties.FlipH, ShapeProperties.FlipV);
                                if (visibleBorder != null) Canvas.DrawRectangle(visibleBorder, Coords.Left, Coords.Top, Coords.Width, Coords.Height);
                            }
                            else
                            {
                                if (visibleBorder != null) Canvas.FillRectangle(pixelSize, Coords);
                                else
                                    if (imgType != TXlsImgType.Unknown)
                                {
                                    // The placeholder tint is the fill colour when the fill is a
                                    // solid brush, and gray otherwise.
                                    TUIColor c = Colors.Gray;
                                    TUISolidBrush b = pixelSize as TUISolidBrush;
                                    if (b != null) c = b.Color;

                                    GetTypeValue(Canvas, GetCropArea(ShapeProperties.ShapeOptions), ShapeProperties.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                        ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), ShapeProperties.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), c,
                                        ShapeProperties.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), BlackAndWhite || ShapeProperties.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Coords, imgStream, keyStream, ShapeProperties.FlipH, ShapeProperties.FlipV);
                                }
                            }
                        }
                    }
                    catch (FileNotFoundException e)
                    {
                        //Embedded file not found.
                        if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(e.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a plain rectangle: fill first, then border. The border is drawn only when there is
        /// no clipping, so a clipped pass paints just the fill.
        /// </summary>
        internal void GetRequestNull()
        {
            using (TUIBrush pixelSize = IsConvertible())
                if (pixelSize != null) Canvas.FillRectangle(pixelSize, Coords, Clipping);

            using (TUIPen visibleBorder = Unmap2())
                if (visibleBorder != null && Clipping == TClippingStyle.None) Canvas.DrawRectangle(visibleBorder, Coords.X, Coords.Y, Coords.Width, Coords.Height);
        }

        /// <summary>
        /// Draws a thin arrow from the corner of Coords nearest to tp out to tp, using the shape's
        /// own pen after overriding its arrowhead, width and dash.
        /// </summary>
        public void AsyncNewArray(TUIRectangle yOfPing, TPointF tp)
        {
            using (TUIPen visibleBorder = Unmap2())
                if (visibleBorder != null && Clipping == TClippingStyle.None)
                {
                    visibleBorder.TailArrow = new TLineArrow(TArrowStyle.Normal, TArrowLen.Small, TArrowWidth.Small);
                    visibleBorder.Width = 0.5; visibleBorder.DashStyle = TUIDashStyle.Solid;

                    // Chooses the left edge when the centre is at or right of tp, otherwise the
                    // right edge. For example, X 0 and width 100 give centre 50, so tp.X 30 picks
                    // x = 0. y is chosen the same way on the vertical axis.
                    double x = Coords.X + Coords.Width / 2 >= tp.X ? Coords.X : Coords.Right;
                    double y = Coords.Y + Coords.Height / 2 >= tp.Y ? Coords.Y : Coords.Bottom;

                    double x2 = tp.X;
                    double y2 = tp.Y;

                    // The line is clipped against the given area grown by Zoom * 20 on every
                    // side. If nothing is left after clipping, no arrow is drawn.
                    TUIRectangle r = yOfPing; r.Inflate(Zoom * 20, Zoom * 20);
                    // CheckLine clips the end points through its ref arguments and returns true
                    // when no part of the line lies inside r.
                    if (PointOutside.CheckLine(r, ref x, ref y, ref x2, ref y2)) return; //line outside the area of the shape.

                    Canvas.DrawLine(visibleBorder, x, y, x2, y2);
                }

        }
        /// <summary>
        /// Draws a rounded rectangle. The adjust value defaults to 3424 and is divided by 10800,
        /// which gives about 0.317 of half the shorter side as the corner radius.
        /// </summary>
        internal TUIRectangle RunTestMethod()
        {
            double adjustS = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush brush = IsConvertible())
            using (TUIPen pen = Unmap2())
                return LongFromYaml(Canvas, Coords, Clipping, adjustS, brush, pen);
        }

        public static TUIRectangle LongFromYaml(IFlxGraphics aut, TUIRectangle rectangle,
            TClippingStyle orEnough, double adjust, TUIBrush brush, TUIPen pen)
        {

            // For example, 200 by 100 with adjust 0.317 gives radius 50 × 0.317 ≈ 15.85. An adjust
            // of 1 makes the short sides fully round.
            double radius = Math.Min(rectangle.Width, rectangle.Height) / 2 * (adjust);

            // 25 points: the start point, plus four line-and-corner segments written at indexes 1,
            // 7, 13 and 19, each filling six slots.
            TPointF[] tp = new TPointF[25];

            tp[0] = new TPointF(rectangle.X + radius, rectangle.Y);

            // The four edges run clockwise: top to the right, right side down, bottom to the left,
            // left side up. Each straight part is shortened by two radii to leave room for the
            // corners.
            BezierUtil.AddLineAndCorner(tp, 1, radius, 1, rectangle.Width - 2 * radius, 0);
            BezierUtil.AddLineAndCorner(tp, 7, radius, 2, 0, rectangle.Height - 2 * radius);
            BezierUtil.AddLineAndCorner(tp, 13, radius, 3, -(rectangle.Width - 2 * radius), 0);
            BezierUtil.AddLineAndCorner(tp, 19, radius, 0, 0, -(rectangle.Height - 2 * radius));

            aut.DrawAndFillBeziers(pen, brush, tp, true, orEnough);

            // The returned inner rectangle is inset by a third of the radius on every side.
            return new TUIRectangle(rectangle.X + radius / 3, rectangle.Y + radius / 3,
                rectangle.Width - 2 * radius / 3, rectangle.Height - 2 * radius / 3);
        }

        /// <summary>
        /// Draws the triangle without the extra vertical flip.
        /// </summary>
        internal void CreateItems(double x1)
        {
            DecodeCookie(x1, false);
        }

        /// <summary>
        /// Draws a triangle whose apex sits on the top edge, diff from the left edge, with the base
        /// along the bottom. FlipH swaps left and right and negates the offset. FlipV combined with
        /// flipV by XOR swaps top and bottom, so two vertical flips cancel out.
        /// </summary>
        internal void DecodeCookie(double diff, bool flipV)
        {
            TPointF[] tp = new TPointF[3];
            double left = ShapeProperties.FlipH ? Coords.Right : Coords.Left;
            double right = ShapeProperties.FlipH ? Coords.Left : Coords.Right;

            double top = ShapeProperties.FlipV ^ flipV ? Coords.Bottom : Coords.Top;
            double bottom = ShapeProperties.FlipV ^ flipV ? Coords.Top : Coords.Bottom;

            double thisX = ShapeProperties.FlipH ? -diff : diff;

            tp[0] = new TPointF(left + thisX, top);
            tp[1] = new TPointF(left, bottom);
            tp[2] = new TPointF(right, bottom);

            using (TUIBrush pixelSize = IsConvertible())
            using (TUIPen visibleBorder = Unmap2())
            {
                Canvas.DrawAndFillPolygon(visibleBorder, pixelSize, tp, Clipping);
            }
        }

        /// <summary>
        /// Draws an isosceles-style triangle whose apex position comes from adjustValue in units of
        /// 1/21600 of the width. The default 10800 gives 0.5, putting the apex at the centre of the
        /// top edge.
        /// </summary>
        internal TUIRectangle ReconnectTo()
        {
            double adjustS = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double x1 = Coords.Width * adjustS;

            CreateItems(x1);

            // Text area for the triangle: it shifts by (adjustS − 0.5) × width / 2 as the apex
            // moves, starts at half height, and is 66/146 (about 0.45) of the width wide and a
            // third of the height tall.
            TUIRectangle r = new TUIRectangle(Coords.Left + (adjustS - 0.5) * Coords.Width / 2 + Coords.Width / 3.65,
                Coords.Top + Coords.Height / 2, Coords.Width * 66.0 / 146, Coords.Height / 3);
            // Adjusts the text rectangle for the shape's flip settings, as the other shape methods
            // here also do.
            TBaseObjectRenderer.SelectCalendar(ref r, Coords, ShapeProperties);
            return r;
        }

        /// <summary>
        /// Right triangle: the apex offset is 0, so the apex lies directly above the left base
        /// corner.
        /// </summary>
        internal TUIRectangle ValidateHex()
        {
            CreateItems(0);
            TUIRectangle r = new TUIRectangle(Coords.Left + Coords.Width / 8, Coords.Top + Coords.Height * 0.58, Coords.Width * 0.45, Coords.Height * 0.325);
            TBaseObjectRenderer.SelectCalendar(ref r, Coords, ShapeProperties);
            return r;
        }

        /// <summary>
        /// Draws an ellipse filling Coords. The returned text area is inset by a third of each
        /// radius on every side.
        /// </summary>
        internal TUIRectangle AddFunction()
        {
            double radiusX = Coords.Width / 2;
            double radiusY = Coords.Height / 2;
            TPointF[] tp = BezierUtil.GetOval(Coords.X, Coords.Y, radiusX, radiusY);
            using (TUIBrush pixelSize = IsConvertible())
            using (TUIPen visibleBorder = Unmap2())
                Canvas.DrawAndFillBeziers(visibleBorder, pixelSize, tp, true, Clipping);

            return new TUIRectangle(Coords.X + radiusX / 3, Coords.Y + radiusY / 3,
                Coords.Width - 2 * radiusX / 3, Coords.Height - 2 * radiusY / 3);
        }

        /// <summary>
        /// Draws a diagonal from the top-left to the bottom-right corner, with each flip swapping
        /// the ends. The line is skipped under clipping, and the whole Coords is returned as the
        /// text area.
        /// </summary>
        internal TUIRectangle Reserved0()
        {
            double left = ShapeProperties.FlipH ? Coords.Right : Coords.Left;
            double right = ShapeProperties.FlipH ? Coords.Left : Coords.Right;

            double top = ShapeProperties.FlipV ? Coords.Bottom : Coords.Top;
            double bottom = ShapeProperties.FlipV ? Coords.Top : Coords.Bottom;

            using (TUIPen visibleBorder = Unmap2())
                if (Clipping == TClippingStyle.None)
                    Canvas.DrawLine(visibleBorder, left, top, right, bottom);
            return Coords;
        }

        /// <summary>
        /// Diamond made from the midpoints of the four edges. The text area is the central half of
        /// Coords.
        /// </summary>
        internal TUIRectangle MultiplyTest()
        {
            TPointF[] tp = new TPointF[4];
            tp[0] = new TPointF(Coords.Left + Coords.Width / 2, Coords.Top);
            tp[1] = new TPointF(Coords.Right, Coords.Top + Coords.Height / 2);
            tp[2] = new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom);
            tp[3] = new TPointF(Coords.Left, Coords.Top + Coords.Height / 2);

            // Applies the shape's flip settings to the corner points before drawing.
            TBaseObjectRenderer.OnViewCreate(ref tp, Coords, ShapeProperties);

            using (TUIBrush pixelSize = IsConvertible())
            using (TUIPen visibleBorder = Unmap2())
                Canvas.DrawAndFillPolygon(visibleBorder, pixelSize, tp, Clipping);

            TUIRectangle result = new TUIRectangle(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 4, Coords.Width / 2, Coords.Height / 2);
            TBaseObjectRenderer.SelectCalendar(ref result, Coords, ShapeProperties);
            return result;
        }

        /// <summary>
        /// Parallelogram: the top edge is shifted right and the bottom edge left by
        /// adjustValue/21600 of the width, where p is the default. For example, p 5400 with width
        /// 216 gives a shift of 54.
        /// </summary>
        internal TUIRectangle SaveToFile(long p)
        {
            double adjustS = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, p) * Coords.Width / 21600;
            TPointF[] tp = new TPointF[4];
            tp[0] = new TPointF(Coords.Left + adjustS, Coords.Top);
            tp[1] = new TPointF(Coords.Right, Coords.Top);
            tp[2] = new TPointF(Coords.Right - adjustS, Coords.Bottom);
            tp[3] = new TPointF(Coords.Left, Coords.Bottom);

            TBaseObjectRenderer.OnViewCreate(ref tp, Coords, ShapeProperties);

            using (TUIBrush pixelSize = IsConvertible())
            using (TUIPen visibleBorder = Unmap2())
                Canvas.DrawAndFillPolygon(visibleBorder, pixelSize, tp, Clipping);

            // The text area keeps the full height but loses the slant width on both sides; a shift
            // above half the width would give it a negative width.
            TUIRectangle result = new TUIRectangle(Coords.Left + adjustS, Coords.Top, Coords.Width - 2 * adjustS, Coords.Height);
            TBaseObjectRenderer.SelectCalendar(ref result, Coords, ShapeProperties);
            return result;
        }
        /// <summary>
        /// Trapezoid: the bottom edge is inset by adjustValue/21600 of the width from both sides,
        /// with p as the default. When calendarListFrom is set, the points also go through
        /// GetPopReceipt after the flip handling.
        /// </summary>
        internal TUIRectangle InsertExamples(long p, bool calendarListFrom)
        {
            double adjustS = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, p) * Coords.Width / 21600;
            TPointF[] tp = new TPointF[4];

            tp[0] = new TPointF(Coords.Left, Coords.Top);
            tp[1] = new TPointF(Coords.Right, Coords.Top);
            tp[2] = new TPointF(Coords.Right - adjustS, Coords.Bottom);
            tp[3] = new TPointF(Coords.Left + adjustS, Coords.Bottom);

            TBaseObjectRenderer.OnViewCreate(ref tp, Coords, ShapeProperties);
            if (calendarListFrom) TBaseObjectRenderer.GetPopReceipt(ref tp, Coords);

            using (TUIBrush pixelSize = IsConvertible())
            using (TUIPen visibleBorder = Unmap2())
                Canvas.DrawAndFillPolygon(visibleBorder, pixelSize, tp, Clipping);

            TUIRectangle result = new TUIRectangle(Coords.Left + adjustS, Coords.Top, Coords.Width - 2 * adjustS, Coords.Height);
            TBaseObjectRenderer.SelectCalendar(ref result, Coords, ShapeProperties);
            return result;
        }

    }

    #endregion


}
