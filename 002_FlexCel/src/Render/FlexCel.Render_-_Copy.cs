/*
 * Renders drawing shapes, pictures and form controls onto the graphics target held in ViewCache.
 * Most instance methods build point arrays from the shape bounds MdFamORAssem and the adjust
 * values in CHECKED.ShapeOptions, and let ClearBit work on the points. They take a brush from
 * ExecuteScalar and a pen from EnqueueMessage inside using blocks so both are disposed, pass the
 * points to ViewCache with the clipping style CmdPrototype, and return the rectangle where text
 * goes. Curved outlines are chains of cubic Bezier triples made by ExecuteSQL, and BucketSort,
 * FirstActivity and ResetDatabase combine its quarter arcs into ellipses and rounded corners; line
 * ends get arrowheads through GeoNearAs and DispatchByType. Separate paths decode embedded
 * pictures with crop, color and flip options, evaluate custom geometry stored as binary vertex,
 * segment and guide arrays, and draw checkbox, radio button, selection list and scroll controls
 * from workbook values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Its state comes from CheckedExpr: MdFamORAssem is the shape's bounding rectangle, CHECKED
    /// the shape properties, ViewCache the drawing target, CmdPrototype the clipping style,
    /// ParseButton the factor that control sizes are multiplied by, and ArrayOfArrays the ExcelFile
    /// that cell values, formats and control states come from. The methods here read these members
    /// but never assign them.
    /// </summary>
    internal class RunOption : CheckedExpr
    {
        /// <summary>
        /// Passes all seven arguments to the CheckedExpr constructor unchanged; the class adds no
        /// state of its own.
        /// </summary>
        public RunOption(SimpleProperty globalIndex, ExcelFile isReadonly, TShapeProperties spanColor, EventC nativeType,
          TUIRectangle deletions, double visualTop, TClippingStyle ohlohProject)
          : base(globalIndex, isReadonly, spanColor, nativeType, deletions, visualTop, ohlohProject)
        {
        }

        /// <summary>
        /// Draws the picture held in ms into bounds. It decodes the stream with ConvertTo and turns
        /// the 1/65536 crop fractions into a source rectangle in image pixels. It can then convert
        /// to grayscale and after that to two levels, applies flipping through RotateImage, and
        /// hands everything to g.OnLayerRemoved. Images derived here are disposed before returning,
        /// while the decoded image is disposed by the using block. A crop that leaves no visible
        /// area draws nothing, and decode or draw failures are reported rather than thrown.
        /// </summary>
        internal static void Resume(SimpleProperty g, TCropArea cropArea, long transparentColor, int aBrightness, int contrast, int gamma, TUIColor recolor, bool bW, bool grayScale, TUIRectangle bounds, MemoryStream ms, bool flipImageH, bool flipImageV)
        {
            // Rewinds the stream so decoding starts at its first byte even when the caller has
            // just written the image into it.
            ms.Position = 0;
            using (TUIImage img = ConvertTo(ms, bounds))
            {
                try
                {
                    // Stays true unless one of the crop checks below finds the visible area
                    // inverted or beyond the image.
                    bool aCrop = true;
                    TUIRectangle imageSubset = new TUIRectangle(0, 0, img.Width, img.Height);
                    // Without any crop edge the subset stays the full image, so the scaling below
                    // runs only when a crop is set.
                    if (cropArea.CropFromLeft != 0 || cropArea.CropFromRight != 0 || cropArea.CropFromTop != 0 || cropArea.CropFromBottom != 0)
                    {
                        double imgHeight = img.Height;
                        // Crop amounts are fractions of the image in units of 1/65536. For a 200
                        // pixel wide image, CropFromLeft 16384 gives 16384 * 200 / 65536 = 50
                        // pixels cut from the left.
                        double rowScale = imgHeight / 65536.0;
                        double imgWidth = img.Width;
                        double colScale = imgWidth / 65536.0;

                        double cropLeft = cropArea.CropFromLeft * colScale;
                        double cropTop = cropArea.CropFromTop * rowScale;
                        // Right and bottom crops are measured from the far edge: CropFromRight
                        // 32768 on a 200 pixel image puts cropRight at 200 - 100 = 100.
                        double cropRight = imgWidth - cropArea.CropFromRight * colScale;
                        double cropBottom = imgHeight - cropArea.CropFromBottom * rowScale;

                        // A left or top crop beyond the image, or a right or bottom edge before
                        // the left or top one, leaves nothing to draw; left and right crops of
                        // 40000 each on any image make cropRight smaller than cropLeft.
                        if (cropLeft > imgWidth) aCrop = false;
                        if (cropTop > imgHeight) aCrop = false;
                        if (cropRight < cropLeft) aCrop = false;
                        if (cropBottom < cropTop) aCrop = false;

                        // Negative crop values are not rejected here, so the subset may reach
                        // outside the image.
                        imageSubset = new TUIRectangle(cropLeft, cropTop, cropRight - cropLeft, cropBottom - cropTop);
                    }

                    // The size test also catches a subset exactly zero wide or high, which the
                    // comparisons above let through.
                    if (aCrop && imageSubset.Width > 0 && imageSubset.Height > 0)
                    {
                        // imgToUse starts as the decoded image and is replaced by each converted
                        // copy; only copies (imgToUse != img) are disposed in this method.
                        TUIImage imgToUse = img;
                        try
                        {
                            if (grayScale)
                            {
                                imgToUse = img.ConvertToGrayscale();
                                ms = null; //if we are modifying the image it no longer fits the stream
                            }

                            if (bW)
                            {
                                ms = null;//if we are modifying the image it no longer fits the stream
                                // If ConvertToBiLevel throws, bwImage still holds the previous
                                // image and the exception goes on to the catch blocks below.
                                TUIImage bwImage = imgToUse;
                                try
                                {
                                    bwImage = imgToUse.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // Disposes the grayscale intermediate when both conversions
                                    // run; the decoded original is left to the outer using block.
                                    if (imgToUse != img) imgToUse.Dispose();
                                    imgToUse = bwImage;
                                }
                            }

                            // Returns bounds unchanged when no flip is requested; otherwise it
                            // changes the target and returns the rectangle to draw into after the
                            // flip.
                            TUIRectangle flippedBounds = RotateImage(g, bounds, flipImageH, flipImageV);

                            try
                            {
                                // ms is null here when the pixels were converted, so the target
                                // only receives the raw stream when it still matches the image
                                // being drawn.
                                g.OnLayerRemoved(imgToUse, flippedBounds, imageSubset, transparentColor,
                                   aBrightness, contrast, gamma, recolor, ms);
                            }
                            finally
                            {
                                // Closes the GetTriggerKeys bracket that RotateImage opens; the
                                // flag test mirrors RotateImage, which opens it only when a flip
                                // is set, so open and close stay paired even if drawing throws.
                                if (flipImageH || flipImageV) g.GatherComments();
                            }
                        }
                        finally
                        {
                            // Disposes the grayscale or two-level copy; the decoded image itself
                            // belongs to the using block at the top.
                            if (imgToUse != img)
                            {
                                imgToUse.Dispose();
                                imgToUse = null;
                            }
                        }
                    }
                }
                catch (System.Runtime.InteropServices.ExternalException ee)
                {
                    // A corrupt or undecodable picture is skipped: the exception is swallowed and,
                    // when FlexCelTrace.MainToolBar is set, a TRenderCorruptImageError with its
                    // message is passed to FlexCelTrace.ShortDateTest.
                    if (FlexCelTrace.MainToolBar)
                        FlexCelTrace.ShortDateTest(new TRenderCorruptImageError(ee.Message));
                }
                catch (FlexCelException ee)
                {
                    if (FlexCelTrace.MainToolBar)
                        FlexCelTrace.ShortDateTest(new TRenderCorruptImageError(ee.Message));
                }
            }
        }

        /// <summary>
        /// Prepares the target for a mirrored picture. Each flip combination passes a sign pair to
        /// g.TestReverse, then maps the corner that has to become the drawing origin through a 2x3
        /// matrix with g.GetBookmark. Width and height are kept. The caller must call
        /// g.GatherComments afterwards whenever a flip was set.
        /// </summary>
        private static TUIRectangle RotateImage(SimpleProperty g, TUIRectangle bounds, bool flipImageH, bool flipImageV)
        {
            // No flip means no call on the target at all, which is why Resume skips its
            // GatherComments call in that case.
            if (!flipImageH && !flipImageV) return bounds;

            // Opens the GetTriggerKeys bracket before the sign change; Resume closes it with
            // GatherComments in its finally block.
            g.GetTriggerKeys();
            TPointF topLeft;
            if (flipImageH)
            {
                if (flipImageV)
                {
                    // Both axes mirrored: the sign pair (-1, -1) and the bottom-right corner
                    // mapped through the matrix that negates x and y give the new origin.
                    g.TestReverse(-1, -1);
                    double[] rotationMatrix = new double[]
                        {
                            -1, 0,
                            0, -1,
                            0, 0
                        };
                    topLeft = g.GetBookmark(new TPointF(bounds.Right, bounds.Bottom), rotationMatrix);
                }
                else
                {
                    // Horizontal mirror only: sign pair (-1, 1), and the top-right corner supplies
                    // the origin.
                    g.TestReverse(-1, 1);
                    double[] rotationMatrix = new double[]
                        {
                            -1, 0,
                            0, 1,
                            0, 0
                        };
                    topLeft = g.GetBookmark(new TPointF(bounds.Right, bounds.Top), rotationMatrix);
                }
            }
            else
            {
                // Vertical mirror only: sign pair (1, -1), and the bottom-left corner supplies the
                // origin.
                g.TestReverse(1, -1);
                double[] rotationMatrix = new double[]
                {
                  1, 0,
                  0, -1,
                  0, 0
                };
                topLeft = g.GetBookmark(new TPointF(bounds.Left, bounds.Bottom), rotationMatrix);
            }

            TUIRectangle rotatedBounds = new TUIRectangle(topLeft.X, topLeft.Y, bounds.Width, bounds.Height);

            return rotatedBounds;
        }

        /// <summary>
        /// Decodes the stream into an image. A metafile more than twice as wide or high as the
        /// target is rasterized at the target size and the vector original disposed. Other images,
        /// and images without a positive size, come back unchanged. If anything throws, the image
        /// built so far is disposed before the exception is rethrown, so the caller owns only an
        /// image that is returned.
        /// </summary>
        private static TUIImage ConvertTo(MemoryStream ms, TUIRectangle bounds)
        {
            TUIImage img = TUIImage.FromStream(ms);
            try
            {
                if (img.Width <= 0 || img.Height <= 0) return img;
                if (img.IsMetafile)
                {
                    // For bounds 100 x 50, a 250 x 80 metafile is rasterized because 250 > 200,
                    // while a 180 x 90 one is kept.
                    if (img.Width > bounds.Width * 2 || img.Height > bounds.Height * 2)
                    {
                        try
                        {
                            return img.RasterMetafile(bounds);
                        }
                        finally
                        {
                            // Disposes the metafile once RasterMetafile has produced its
                            // replacement; setting img to null keeps the catch block from
                            // disposing it a second time if rasterizing throws.
                            img.Dispose();
                            img = null;
                        }
                    }
                }
            }
            catch
            {
                if (img != null) img.Dispose();
                throw;
            }
            return img;
        }


        /// <summary>
        /// Reads the four crop edges from the shape options, casting each option's HasElements
        /// value to int. A missing option leaves that edge at 0, so a shape with no crop options
        /// gives an uncropped area.
        /// </summary>
        private static TCropArea OnPreviewKeyUp(TShapeOptionList props)
        {
            TCropArea crop = new TCropArea();
            Declarator prop = props[TShapeOption.cropFromRight];
            if (prop != null) crop.CropFromRight = (int)prop.HasElements;
            prop = props[TShapeOption.cropFromTop];
            if (prop != null) crop.CropFromTop = (int)prop.HasElements;
            prop = props[TShapeOption.cropFromLeft];
            if (prop != null) crop.CropFromLeft = (int)prop.HasElements;
            prop = props[TShapeOption.cropFromBottom];
            if (prop != null) crop.CropFromBottom = (int)prop.HasElements;
            return crop;
        }

        /// <summary>
        /// Draws a picture shape. It loads image shape_id from embeddedObjects into a memory stream
        /// and then, depending on Expires.RoundingMode, fills the background, draws the picture
        /// with its crop, transparency, brightness, contrast, gamma, two-level, grayscale and flip
        /// options, and outlines it. A missing image file is reported instead of thrown.
        /// </summary>
        internal void FindParents(IEmbeddedObjects embeddedObjects, int shape_id)
        {
            TXlsImgType imgType = TXlsImgType.Unknown;
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // GetImage writes the picture bytes into ms and sets imgType; it stays Unknown
                    // when no picture came back, which skips the picture calls below.
                    embeddedObjects.GetImage(shape_id, CHECKED.ObjectPath, ref imgType, ms, true);
                    ms.Position = 0;
                    // The pen comes from ParseArgs(false) and the brush from WriteLiteralTo(true);
                    // either may be null, and both are disposed when drawing ends.
                    using (TUIPen pen = ParseArgs(false))
                    {
                        using (TUIBrush backBrush = WriteLiteralTo(true))
                        {
                            // In the OptOut mode the picture is layered: background first, then
                            // the picture, then the border, so the border stays visible over the
                            // image.
                            if (Expires.RoundingMode == FixedStatement.OptOut)
                            {
                                if (backBrush != null)
                                    ViewCache.NewDate(backBrush, MdFamORAssem);

                                // Option defaults: no transparent color (-1), brightness 0,
                                // contrast 65536 and gamma 0. Bit 0x1 of pictureActive becomes the
                                // two-level flag and bit 0x2 the grayscale flag.
                                if (imgType != TXlsImgType.Unknown)
                                    Resume(ViewCache, OnPreviewKeyUp(CHECKED.ShapeOptions),
                                       CHECKED.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                       TUIColor.Empty,
                                       CHECKED.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x1),
                                       CHECKED.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x2),
                                       MdFamORAssem, ms, CHECKED.FlipH, CHECKED.FlipV);

                                if (pen != null)
                                    ViewCache.OnRealized(pen, MdFamORAssem.Left, MdFamORAssem.Top, MdFamORAssem.Width, MdFamORAssem.Height);
                            }
                            else
                            {
                                // In the other mode a shape with a pen only gets its background
                                // filled; without a pen the picture is drawn with a recolor value.
                                if (pen != null)
                                {
                                    ViewCache.NewDate(backBrush, MdFamORAssem);
                                }
                                else if (imgType != TXlsImgType.Unknown)
                                {
                                    // The recolor value is gray, or the background color when the
                                    // background brush is solid.
                                    TUIColor gray = Colors.Gray;
                                    TUISolidBrush sbr = backBrush as TUISolidBrush;
                                    if (sbr != null) gray = sbr.Color;

                                    Resume(ViewCache, OnPreviewKeyUp(CHECKED.ShapeOptions),
                                       CHECKED.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                       CHECKED.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                       gray,
                                       CHECKED.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x1),
                                       CHECKED.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x2),
                                       MdFamORAssem, ms, CHECKED.FlipH, CHECKED.FlipV);
                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException exception)
                {
                    // A missing image file leaves the shape undrawn; when FlexCelTrace.MainToolBar
                    // is set the message goes to FlexCelTrace.ShortDateTest as a
                    // TRenderErrorDrawingImageError.
                    if (FlexCelTrace.MainToolBar)
                        FlexCelTrace.ShortDateTest(new TRenderErrorDrawingImageError(exception.Message));
                }
            }
        }

        #region Arrows
        /// <summary>
        /// Draws an oval arrowhead centered on (x1, y1) with horizontal radius x2 and vertical
        /// radius y2. DispatchByType passes the line end as center and the arrow length and width
        /// as radii. The oval is filled with a solid brush in the pen's color, and nothing is drawn
        /// without a pen.
        /// </summary>
        private static void TestTables(SimpleProperty g, TUIPen pen, double x1, double y1, double x2, double y2)
        {
            // BucketSort takes a box top-left corner and radii, so subtracting the radii from the
            // center gives a box 2*x2 by 2*y2 centered on (x1, y1).
            TPointF[] points = BucketSort(x1 - x2, y1 - y2, x2, y2);

            if (pen != null)
            {
                using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
                {
                    g.ShouldHave(pen, brush, points);
                }
            }
        }

        /// <summary>
        /// Builds the arrowhead for a line from (x1, y1) that ends at (x2, y2). sin and cos hold
        /// the x and y parts of the line's unit direction; the head reaches back 2*arrLength along
        /// it and spreads arrWidth to each side. Open heads are stroked as a polyline, and only
        /// when no clipping style is active. Other styles are drawn with pen and a solid brush of
        /// the pen color. None draws nothing.
        /// </summary>
        private static void DispatchByType(SimpleProperty g, TUIPen pen, double x1, double y1, double x2, double y2, TArrowStyle aType, double arrLength, double arrWidth, TClippingStyle hDeblur)
        {
            if (aType == TArrowStyle.None) return;

            // dx is the line length. For a zero-length line both direction parts stay 0 because
            // the coordinate tests skip the division, so the head collapses onto the end point
            // instead of getting NaN coordinates.
            double dx = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            double sin = 0;
            if (x2 != x1) sin = (x2 - x1) / dx;
            double cos = 0;
            // For a horizontal line from (0,0) to (10,0), sin = 1 and cos = 0; for a line going
            // straight down, sin = 0 and cos = 1.
            if (y2 != y1) cos = (y2 - y1) / dx;

            if (aType == TArrowStyle.Oval)
            {
                // An oval head ignores the direction and is centered on the end point with the
                // length and width as radii.
                TestTables(g, pen, x2, y2, arrLength, arrWidth);
                return;
            }

            int len = 3;
            // Triangle heads need three points; Stealth adds a notch point and Diamond has four
            // corners.
            if (aType == TArrowStyle.Stealth || aType == TArrowStyle.Diamond) len = 4;
            TPointF[] points = new TPointF[len];

            if (aType == TArrowStyle.Diamond)
            {
                // Diamond corners: two lie arrWidth across the line and two arrLength along it, on
                // both sides of the end point.
                points[0] = new TPointF(x2 + arrWidth * cos, y2 - arrWidth * sin);
                points[1] = new TPointF(x2 + arrLength * sin, y2 + arrLength * cos);
                points[2] = new TPointF(x2 - arrWidth * cos, y2 + arrWidth * sin);
                points[3] = new TPointF(x2 - arrLength * sin, y2 - arrLength * cos);
            }
            else
            {
                // Triangle: the tip is the end point, and the two base corners sit 2*arrLength
                // back along the line and arrWidth to each side. With length and width 2.8 on the
                // line (0,0)-(10,0) the points are (4.4, -2.8), (10, 0) and (4.4, 2.8).
                points[0] = new TPointF(x2 - 2 * arrLength * sin + arrWidth * cos, y2 - 2 * arrLength * cos - arrWidth * sin);
                points[1] = new TPointF(x2, y2);
                points[2] = new TPointF(x2 - 2 * arrLength * sin - arrWidth * cos, y2 - 2 * arrLength * cos + arrWidth * sin);
            }
            if (aType == TArrowStyle.Stealth) points[3] = new TPointF(x2 - arrLength * 2.0 / 3.0 * sin, y2 - arrLength * 2.0 / 3.0 * cos);

            // An open head has no fill, and its polyline is drawn only when no clipping style is
            // active, so it adds nothing to a clip region.
            if (aType == TArrowStyle.Open)
            {
                if (hDeblur == TClippingStyle.None) g.GroupContains(pen, points);
                return;
            }

            if (pen != null)
            {
                using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
                {
                    g.TestGenerate(pen, brush, points);
                }
            }
        }

        #endregion

        #region ArrowUtils

        /// <summary>
        /// Draws a plain rectangle: the background goes through GetTokenString with the clipping
        /// style, while the outline is drawn only when no clipping is active.
        /// </summary>
        internal void CheckDisposed()
        {
            using (TUIBrush backBrush = ExecuteScalar())
            {
                if (backBrush != null)
                {
                    ViewCache.GetTokenString(backBrush, MdFamORAssem, CmdPrototype);
                }
            }
            using (TUIPen linePen = EnqueueMessage())
            {
                if (linePen != null && CmdPrototype == TClippingStyle.None)
                    ViewCache.OnRealized(linePen, MdFamORAssem.X, MdFamORAssem.Y, MdFamORAssem.Width, MdFamORAssem.Height);
            }
        }


        /// <summary>
        /// Writes one cubic Bezier quarter arc into points: control points at firstControlIndex and
        /// firstControlIndex+1 and the end at firstControlIndex+2, starting from
        /// points[firstControlIndex-1], which must already be set. side picks the move: 1 goes
        /// (+absX, +absY), 2 goes (-absX, +absY), 3 goes (-absX, -absY) and 0 goes (+absX, -absY).
        /// Calling sides 1, 2, 3, 0 from the top middle therefore runs clockwise round an ellipse.
        /// The first control leaves the start along one axis, and the second enters the end along
        /// the other.
        /// </summary>
        private static void ExecuteSQL(TPointF[] points, int firstControlIndex, double absX, double absY, int side)
        {
            // sign is +1 for sides 0 and 1 and -1 for sides 2 and 3; it sets the x direction of
            // the move.
            int sign = side <= 1 ? 1 : -1;

            // OtherSign is +1 for sides 0 and 3 and -1 for sides 1 and 2; the y move is absY *
            // -OtherSign, downward for sides 1 and 2.
            int OtherSign = -1;
            if (side == 0 || side == 3) OtherSign = 1;

            // vertical is 1 for sides 0 and 2, where the arc leaves its start vertically, and 0
            // for sides 1 and 3, where it leaves horizontally.
            int vertical = 1;
            if (side == 1 || side == 3) vertical = 0;

            // k scales the radii to place the control points: side 1 with absX = absY = 10 from
            // (0,0) gives controls (5.541, 0) and (10, 4.459) and the end (10, 10).
            double k = 0.5541;
            double centerX = k * absX * -OtherSign;
            double centerY = k * absY * -sign;

            // The end point is written first because the second control point is placed relative
            // to it.
            points[firstControlIndex + 2] = new TPointF(
               points[firstControlIndex - 1].X + absX * sign,
               points[firstControlIndex - 1].Y + absY * -OtherSign);

            points[firstControlIndex] = new TPointF(
               points[firstControlIndex - 1].X + centerX * (1 - vertical),
               points[firstControlIndex - 1].Y + centerY * vertical);

            points[firstControlIndex + 1] = new TPointF(
               points[firstControlIndex + 2].X + centerX * vertical,
               points[firstControlIndex + 2].Y + centerY * (1 - vertical));
        }

        // points have 13 elements
        private static TPointF[] BucketSort(double x1, double y1, double x2, double y2)
        {
            // Builds a closed ellipse whose box has its top-left at (x1, y1) and radii x2, y2. The
            // start is the top middle, and four ExecuteSQL arcs of three points each run to the
            // right, bottom, left and back to the top. For x1 = 0, y1 = 0, x2 = 50, y2 = 20 the
            // arc ends are (100, 20), (50, 40), (0, 20) and (50, 0).
            TPointF[] points = new TPointF[13];

            points[0] = new TPointF(x1 + x2, y1);
            ExecuteSQL(points, 1, x2, y2, 1);
            ExecuteSQL(points, 4, x2, y2, 2);
            ExecuteSQL(points, 7, x2, y2, 3);
            ExecuteSQL(points, 10, x2, y2, 0);

            return points;
        }

        /// <summary>
        /// Appends a straight segment to (x2, y2) in Bezier form: the previous end point and the
        /// target act as the control points, so the chain keeps its 1 + 3n layout. The list must
        /// already hold at least one point.
        /// </summary>
        private static void TestIdMember(List<TPointF> points, double x2, double y2)
        {
            points.Add(points[points.Count - 1]);
            points.Add(new TPointF(x2, y2));
            points.Add(points[points.Count - 1]);
        }

        /// <summary>
        /// Corner step with the same horizontal and vertical radius xx; see ResetDatabase.
        /// </summary>
        private static void SetQuery(List<TPointF> points, double x1, double y1, double xx, int side)
        {
            ResetDatabase(points, x1, y1, xx, xx, side);
        }

        /// <summary>
        /// Appends the edge leading to a corner and, when both radii are positive, the rounded
        /// corner itself. The corner (x1, y1) is approached only up to the radius along the current
        /// edge: side 1 stops xx left of it, side 2 yy above it, side 3 xx right of it and side 0
        /// yy below it. With radius 0 the edge goes straight to the corner and no arc is added.
        /// </summary>
        private static void ResetDatabase(List<TPointF> points, double x1, double y1, double xx, double yy, int side)
        {
            int SignX = 0;
            if (side == 3) SignX = 1;
            else if (side == 1) SignX = -1;

            int SignY = 0;
            if (side == 2) SignY = -1;
            else if (side == 0) SignY = 1;

            TestIdMember(points, x1 + SignX * xx, y1 + SignY * yy);

            // The arc is built in a scratch array because ExecuteSQL writes to fixed indices; only
            // its three new points are appended.
            if (xx > 0 && yy > 0)
            {
                //now add the bezier curve for the corner.
                TPointF[] pts = new TPointF[4];
                pts[0] = points[points.Count - 1];
                ExecuteSQL(pts, 1, xx, yy, side);
                for (int i = 1; i < pts.Length; i++)
                {
                    points.Add(pts[i]);
                }
            }
        }

        /// <summary>
        /// Straight edge plus a rounded corner with one radius for both axes; see FirstActivity.
        /// </summary>
        private static void OnRemove(TPointF[] retPoints, int firstControlIndex, double radius, int side, double deltaX, double deltaY)
        {
            FirstActivity(retPoints, firstControlIndex, radius, radius, side, deltaX, deltaY);
        }

        /// <summary>
        /// Fills six entries from FirstControl on. First comes a straight segment from
        /// points[FirstControl-1] moved by (deltaX, deltaY), written in Bezier form with control
        /// points equal to its ends. Then comes a quarter arc with radii rx and absYY in direction
        /// side. Four calls at indices 1, 7, 13 and 19 after a start point fill a 25-element closed
        /// outline.
        /// </summary>
        private static void FirstActivity(TPointF[] points, int FirstControl, double rx, double absYY, int side, double deltaX, double deltaY)
        {
            // Control points equal to the segment's ends make this Bezier a straight line; a zero
            // delta gives a zero-length segment that still keeps the following arcs on their
            // indices.
            points[FirstControl] = points[FirstControl - 1];
            points[FirstControl + 1] = new TPointF(points[FirstControl - 1].X + deltaX, points[FirstControl - 1].Y + deltaY);
            points[FirstControl + 2] = points[FirstControl + 1];
            ExecuteSQL(points, FirstControl + 3, rx, absYY, side);
        }
        #endregion
        #region ArrowLines

        /// <summary>
        /// Draws a rounded rectangle and returns the text area from GetShared.
        /// </summary>
        internal TUIRectangle GetStackFrame()
        {
            // 3424 / 10800 is about 0.317 by default; GetShared multiplies it by half the shorter
            // side to get the corner radius.
            double adjust1Value = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    return GetShared(ViewCache, MdFamORAssem, CmdPrototype, adjust1Value, backBrush, linePen);
                }
            }
        }

        /// <summary>
        /// Draws a rounded rectangle with the given pen and brush and returns the text area, inset
        /// by a third of the corner radius. The corner radius is CoordInset times half the shorter
        /// side. The 25 points are a start point followed by four FirstActivity groups of six,
        /// going clockwise from the top edge.
        /// </summary>
        public static TUIRectangle GetShared(SimpleProperty g, TUIRectangle mdFamORAssem, TClippingStyle cmdPrototype, double CoordInset, TUIBrush backBrush, TUIPen linePen)
        {
            // For a 100 x 60 rectangle and CoordInset 3424/10800 (about 0.317), delta = 30 *
            // 0.317, about 9.51.
            double delta = Math.Min(mdFamORAssem.Width, mdFamORAssem.Height) / 2 * CoordInset;

            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(mdFamORAssem.X + delta, mdFamORAssem.Y);

            // Each call draws one edge shortened by the two corner radii and then the corner after
            // it: top edge and top-right corner, right edge and bottom-right, bottom edge and
            // bottom-left, left edge and top-left back to the start.
            OnRemove(points, 1, delta, 1, mdFamORAssem.Width - 2 * delta, 0);
            OnRemove(points, 7, delta, 2, 0, mdFamORAssem.Height - 2 * delta);
            OnRemove(points, 13, delta, 3, -(mdFamORAssem.Width - 2 * delta), 0);
            OnRemove(points, 19, delta, 0, 0, -(mdFamORAssem.Height - 2 * delta));

            g.OnGetPing(linePen, backBrush, points, cmdPrototype);

            // With delta about 9.51 the text rectangle is inset by about 3.17 on every side.
            return new TUIRectangle(
                mdFamORAssem.X + (delta / 3),
                mdFamORAssem.Y + (delta / 3),
                mdFamORAssem.Width - 2 * delta / 3,
                mdFamORAssem.Height - 2 * delta / 3);
        }
        /// <summary>
        /// Triangle with its apex v along from the left corner; see ParseFatMethod.
        /// </summary>
        internal void CloseFigure(double v)
        {
            ParseFatMethod(v, false);
        }
        #endregion
        #region GetPoints

        /// <summary>
        /// Draws a triangle whose base lies along one side of the bounds, with its apex maxVertex
        /// along the opposite side, measured from the left. FlipH swaps left and right and negates
        /// the offset, so the apex stays maxVertex from the mirrored corner. FlipV swaps top and
        /// bottom, and SaveAny inverts that choice once more, so SaveAny true points the triangle
        /// downward when there is no vertical flip.
        /// </summary>
        internal void ParseFatMethod(double maxVertex, bool SaveAny)
        {
            TPointF[] points = new TPointF[3];
            double left = CHECKED.FlipH ? MdFamORAssem.Right : MdFamORAssem.Left;
            double right = CHECKED.FlipH ? MdFamORAssem.Left : MdFamORAssem.Right;
            // The XOR means a vertical flip combined with SaveAny cancels out and the apex goes
            // back to the top.
            double top = CHECKED.FlipV ^ SaveAny ? MdFamORAssem.Bottom : MdFamORAssem.Top;
            double bottom = CHECKED.FlipV ^ SaveAny ? MdFamORAssem.Top : MdFamORAssem.Bottom;
            double maxX = CHECKED.FlipH ? -maxVertex : maxVertex;

            points[0] = new TPointF(left + maxX, top);
            points[1] = new TPointF(left, bottom);
            points[2] = new TPointF(right, bottom);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }
        }
        #endregion
        #region Shapes

        /// <summary>
        /// Draws a triangle whose apex position comes from adjustValue, by default 10800 / 21600 =
        /// 0.5 of the width, which is the middle. It returns a text area in the lower half whose
        /// left edge moves by (adjust - 0.5) * width / 2, so the area follows the apex.
        /// </summary>
        internal TUIRectangle DecompileType()
        {
            double adjust1Value = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double maxVertex = MdFamORAssem.Width * adjust1Value;
            CloseFigure(maxVertex);
            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + ((adjust1Value - 0.5) * MdFamORAssem.Width / 2) + (MdFamORAssem.Width / 3.65),
                MdFamORAssem.Top + MdFamORAssem.Height / 2,
                MdFamORAssem.Width * 0.452054794520548,
                MdFamORAssem.Height * 1f / 3f);

            // GetProcessID receives the text area by reference together with the bounds and shape
            // properties, and the rectangle it leaves is what gets returned.
            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a triangle with its apex over the left corner (offset 0) and returns a fixed text
        /// area in the lower left part of the bounds.
        /// </summary>
        internal TUIRectangle TrimFragment()
        {
            CloseFigure(0);
            TUIRectangle textRect = new TUIRectangle(
                  MdFamORAssem.Left + MdFamORAssem.Width / 8,
                  MdFamORAssem.Top + MdFamORAssem.Height * 0.58,
                  MdFamORAssem.Width * 0.45,
                  MdFamORAssem.Height * 0.325
                  );

            GetProcessID(ref textRect, MdFamORAssem, CHECKED);
            return textRect;
        }

        /// <summary>
        /// Draws an ellipse filling the bounds and returns it inset by a third of each radius: a 90
        /// x 60 shape gives a text area 15 in from the sides and 10 from top and bottom.
        /// </summary>
        internal TUIRectangle ReadImage()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            TPointF[] points = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(
                MdFamORAssem.X + (rx / 3),
                MdFamORAssem.Y + (ry / 3),
                MdFamORAssem.Width - 2 * rx / 3,
                MdFamORAssem.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Arrow lengths use the same size table as arrow widths.
        /// </summary>
        private static double HasIdentifier(long tabPosition)
        {
            return RenderChildren(tabPosition);
        }

        /// <summary>
        /// Maps an arrow size option to a size: 0 gives 1.8, 2 gives 4.2, and 1 or any other value
        /// gives 2.8, which is also the result for the default option value 1.
        /// </summary>
        private static double RenderChildren(long tabPosition)
        {
            double width = 2.8;
            if (tabPosition == 0)
                width = 1.8;
            else if (tabPosition == 2)
                width = 4.2;
            return width;
        }

        /// <summary>
        /// Adds arrowheads to a straight line: its two end points serve as each other's neighbours,
        /// so both heads point along the line (x1, y1)-(x2, y2).
        /// </summary>
        internal static void SetScope(SimpleProperty g, TUIPen pen, TShapeProperties props, double x1, double y1, double x2, double y2, TClippingStyle streamActive)
        {
            GeoNearAs(g, pen, props, x1, y1, x2, y2, x2, y2, x1, y1, streamActive);
        }

        /// <summary>
        /// Adds arrowheads to a polyline. The heads take their direction from the first point that
        /// differs from the start and the last point that differs from the end, so repeated points
        /// at either end do not reduce the direction to zero. For [A, A, B, C, C], p = 2 and q = 2,
        /// both at B. Lines with fewer than two points get no heads.
        /// </summary>
        internal static void OnDelete(SimpleProperty g, TUIPen pen, TShapeProperties props, TPointF[] line, TClippingStyle streamActive)
        {
            int numPoints = line.Length;
            if (numPoints < 2) return;
            int p = 1;
            for (; p < numPoints - 1; p++)
            {
                // p stops at numPoints - 1 at the latest, so for a line of identical points it
                // lands on the last point.
                if (line[p] != line[0]) break;
            }
            int q = numPoints - 1;
            for (; q > 0; q--)
            {
                if (line[q] != line[numPoints - 1]) break;
            }

            GeoNearAs(g, pen, props, line[q].X, line[q].Y, line[numPoints - 1].X, line[numPoints - 1].Y, line[p].X, line[p].Y, line[0].X, line[0].Y, streamActive);
        }

        /// <summary>
        /// Reads the start and end arrowhead styles, lengths and widths from the shape options and
        /// draws each head that is not None. The start head runs from the second point to the
        /// first, so its tip sits on the first point; the end head runs from the point before the
        /// last to the last point.
        /// </summary>
        internal static void GeoNearAs(SimpleProperty g, TUIPen pen, TShapeProperties props,
            double beforeLastX, double beforeLastY, double lastX, double lastY, double secondX,
            double secondY, double firstX, double firstY, TClippingStyle svgContext)
        {
            // The option is read as a long and cast to int before becoming a TArrowStyle; a
            // missing option gives None.
            TArrowStyle type = (TArrowStyle)(int)props.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, (long)TArrowStyle.None);
            if (type != TArrowStyle.None)
            {
                double len = HasIdentifier(props.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                double width = RenderChildren(props.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                DispatchByType(g, pen, secondX, secondY, firstX, firstY, type, len, width, svgContext);
            }

            type = (TArrowStyle)(int)props.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, (long)TArrowStyle.None);
            if (type != TArrowStyle.None)
            {
                double len = HasIdentifier(props.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                double width = RenderChildren(props.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                DispatchByType(g, pen, beforeLastX, beforeLastY, lastX, lastY, type, len, width, svgContext);
            }
        }

        #endregion

        #region Change
        /// <summary>
        /// Draws a straight line from one corner of the bounds to the opposite one, choosing the
        /// corners by FlipH and FlipV, and adds arrowheads. The line is skipped while a clipping
        /// style is active, but SetScope still runs. The bounds come back unchanged as the text
        /// area.
        /// </summary>
        internal TUIRectangle Current()
        {
            double left = CHECKED.FlipH ? MdFamORAssem.Right : MdFamORAssem.Left;
            double right = CHECKED.FlipH ? MdFamORAssem.Left : MdFamORAssem.Right;
            double top = CHECKED.FlipV ? MdFamORAssem.Bottom : MdFamORAssem.Top;
            double bottom = CHECKED.FlipV ? MdFamORAssem.Top : MdFamORAssem.Bottom;

            using (TUIPen linePen = EnqueueMessage())
            {
                if (CmdPrototype == TClippingStyle.None)
                    ViewCache.ResolveIn(linePen, left, top, right, bottom);

                SetScope(ViewCache, linePen, CHECKED, left, top, right, bottom, CmdPrototype);
            }
            return MdFamORAssem;
        }
        #endregion

        #region  AdjustMeasures
        /// <summary>
        /// Draws a diamond through the midpoints of the four sides and returns the central
        /// rectangle of half width and half height as text area.
        /// </summary>
        internal TUIRectangle AddVirtuals()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            points[2] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            // ClearBit receives the points by reference together with the bounds and shape
            // properties, and what it leaves in the array is what gets drawn; most straight-edged
            // shapes below call it before drawing.
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + MdFamORAssem.Width / 4,
                MdFamORAssem.Top + MdFamORAssem.Height / 4,
                MdFamORAssem.Width / 2,
                MdFamORAssem.Height / 2);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a parallelogram whose top edge starts delta in from the left and whose bottom edge
        /// ends delta in from the right. delta = adjustValue (default propertyValue) * width /
        /// 21600, so 5400 on a 200 wide shape gives 50. The text area is narrowed by delta on both
        /// sides.
        /// </summary>
        internal TUIRectangle TestEq2(long propertyValue)
        {
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyValue) * MdFamORAssem.Width / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + delta,
                MdFamORAssem.Top,
                MdFamORAssem.Width - 2 * delta,
                MdFamORAssem.Height
                );

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a trapezoid with the full top edge and a bottom edge narrowed by delta at each
        /// end, with delta computed as in TestEq2. When addEmptyPoint is set the points also go
        /// through InternalCreate after ClearBit.
        /// </summary>
        internal TUIRectangle DrawPolygonal(long propertyValue, bool addEmptyPoint)
        {
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyValue) * MdFamORAssem.Width / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom);

            ClearBit(ref points, MdFamORAssem, CHECKED);
            if (addEmptyPoint) InternalCreate(ref points, MdFamORAssem);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + delta,
                MdFamORAssem.Top,
                MdFamORAssem.Width - 2 * delta,
                MdFamORAssem.Height
                );

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws an octagon by cutting every corner by delta, which is adjustValue (default 6171) /
        /// 21600 of the shorter side: a 100 x 80 shape gets delta = 6171 * 80 / 21600, about 22.86.
        /// The text area is inset by delta/2.
        /// </summary>
        internal TUIRectangle UnselectAll()
        {
            double minSide = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height);
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * minSide / 21600;

            TPointF[] points = new TPointF[8];
            points[0] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + delta);
            points[3] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - delta);
            points[4] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            points[5] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom);
            points[6] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom - delta);
            points[7] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + delta);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.Left + (delta / 2),
              MdFamORAssem.Top + (delta / 2),
              MdFamORAssem.Width - delta,
              MdFamORAssem.Height - delta);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a hexagon with pointed left and right ends. delta = adjustValue (default
        /// propertyValue) * width / 21600 sets how far in the slanted edges begin, and the text
        /// area is inset by delta/2 on every side.
        /// </summary>
        internal TUIRectangle TransformNode(long propertyValue)
        {
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyValue) * MdFamORAssem.Width / 21600;

            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            points[3] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom);
            points[5] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height / 2);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + (delta / 2),
                MdFamORAssem.Top + (delta / 2),
                MdFamORAssem.Width - (delta),
                MdFamORAssem.Height - (delta)
                );

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a pentagon with its apex at the top middle, side corners at 3/8 of the height and
        /// bottom corners 6/31 of the width in from each side. The text area lies between the
        /// bottom corners and starts 2/3 of the way down to the side corners.
        /// </summary>
        internal TUIRectangle SetByStream()
        {
            double ySize = MdFamORAssem.Height * 3 / 8;
            double xSize = MdFamORAssem.Width * 6 / 31;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + ySize);
            points[2] = new TPointF(MdFamORAssem.Right - xSize, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left + xSize, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + ySize);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + xSize,
                MdFamORAssem.Top + ySize * 2 / 3,
                MdFamORAssem.Width - 2 * xSize,
                MdFamORAssem.Height - ySize * 2 / 3);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;
            return textRect;
        }

        /// <summary>
        /// Draws a 12-point plus-shaped outline whose arms are cut delta in from each corner; delta
        /// = adjustValue (default 5400) / 21600 of the shorter side, a quarter of it by default.
        /// The text area is the central rectangle bounded by delta on all sides.
        /// </summary>
        internal TUIRectangle EvaluateArray()
        {
            double minSide = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height);
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSide / 21600;

            TPointF[] points = new TPointF[12];
            points[0] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
            points[3] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + delta);
            points[4] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - delta);
            points[5] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom - delta);
            points[6] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            points[7] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom);
            points[8] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom - delta);
            points[9] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom - delta);
            points[10] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + delta);
            points[11] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top + delta);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + delta,
                MdFamORAssem.Top + delta,
                MdFamORAssem.Width - 2 * delta,
                MdFamORAssem.Height - 2 * delta);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }


        /// <summary>
        /// Draws a cylinder. The outline spPoints runs up the left side, over the top half-ellipse,
        /// down the right side and round the bottom half-ellipse, and middlePoints adds the front
        /// edge of the top ellipse. The ellipse height delta is adjustValue (default 5400) / 21600
        /// of the height, so a 100 high shape gets delta = 25 and ellipses with vertical radius
        /// 12.5.
        /// </summary>
        internal TUIRectangle MinimiseClick()
        {
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * MdFamORAssem.Height / 21600;

            TPointF[] spPoints = new TPointF[19];
            // The outline starts on the left side half an ellipse height above the bottom; 19
            // points are the start plus 6 + 3 + 6 + 3.
            spPoints[0] = new TPointF(MdFamORAssem.X, MdFamORAssem.Bottom - delta / 2);
            // Left side straight up by height - delta, then quarter arcs to the top middle (side
            // 0) and on to the right (side 1); the right side and bottom repeat this with sides 2
            // and 3.
            FirstActivity(spPoints, 1, MdFamORAssem.Width / 2, delta / 2, 0, 0, -(MdFamORAssem.Height - delta));
            ExecuteSQL(spPoints, 7, MdFamORAssem.Width / 2, delta / 2, 1);
            FirstActivity(spPoints, 10, MdFamORAssem.Width / 2, delta / 2, 2, 0, MdFamORAssem.Height - delta);
            ExecuteSQL(spPoints, 16, MdFamORAssem.Width / 2, delta / 2, 3);

            ClearBit(ref spPoints, MdFamORAssem, CHECKED);

            // Second path: from the right end of the top ellipse down through its front (sides 2
            // and 3) to the left end, so the lid shows as a full ellipse over the filled body.
            TPointF[] middlePoints = new TPointF[7];
            middlePoints[0] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + delta / 2);
            ExecuteSQL(middlePoints, 1, MdFamORAssem.Width / 2, delta / 2, 2);
            ExecuteSQL(middlePoints, 4, MdFamORAssem.Width / 2, delta / 2, 3);

            ClearBit(ref middlePoints, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, spPoints, CmdPrototype);

                    // The lid edge is drawn without a brush, and only when ImportedType returns
                    // true for whether a background brush exists.
                    if (ImportedType(backBrush != null))
                        ViewCache.OnGetPing(linePen, null, middlePoints, CmdPrototype);
                }
            }

            // The text area starts below the top ellipse and ends above the bottom one: top +
            // delta, with height - 1.5 * delta.
            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left,
                MdFamORAssem.Top + delta,
                MdFamORAssem.Width,
                MdFamORAssem.Height - delta * 3 / 2);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }


        /// <summary>
        /// Maps a 0-255 color channel through a lightening or darkening curve chosen by bs, then
        /// clamps the result to 0..255. For val 100: bs 2 gives round(101.49 + 60.47) = 162, bs 1
        /// gives ceil(100 + 50 - 20) = 130, bs -1 gives round(0.1113 + 80.31) = 80 and bs -2 gives
        /// round(-0.1184 + 60) = 60. Any other bs returns val unchanged.
        /// </summary>
        internal static int SourceFor(int val, int bs)
        {
            int res = val;
            switch (bs)
            {
                case 2:
                    res = (int)Math.Round(101.49 + val * 0.6047);
                    break;
                case 1:
                    res = (int)Math.Ceiling(val + 50 - val / 5.0);
                    break;
                case -1:
                    res = (int)Math.Round(0.1113 + val * 0.8031);
                    break;
                case -2:
                    res = (int)Math.Round(-0.1184 + val * 0.6);
                    break;
            }


            // For bs 2, val 255 gives round(255.69) = 256, which is cut to 255 here.
            if (res > 255) return 255;
            if (res < 0) return 0;
            return res;
        }

        /// <summary>
        /// Shades a brush whatever the current mode by passing OptOut; see ResetsDefaults.
        /// </summary>
        private static TUIBrush AddEntries(TUIBrush saturate, ref TUIBrush set, int yep)
        {
            return ResetsDefaults(saturate, ref set, yep, FixedStatement.OptOut );
        }

        /// <summary>
        /// Returns a shaded copy of a solid brush when simplifiedStyle is OptOut, and otherwise the
        /// original brush. The copy is also stored in set so the caller can dispose it. When the
        /// original comes back set is left untouched, so callers start set at null and dispose only
        /// set, never the returned brush.
        /// </summary>
        private static TUIBrush ResetsDefaults(TUIBrush saturate, ref TUIBrush set, int brigthnessSaturation, FixedStatement simplifiedStyle)
        {
            if (simplifiedStyle != FixedStatement.OptOut ) return saturate;

            // Only solid brushes are shaded; any other brush comes back as it is.
            TUISolidBrush sy = saturate as TUISolidBrush;
            if (sy != null)
            {
                TUIColor col = sy.Color;
                // Keeps the alpha and maps red, green and blue through SourceFor at the same
                // level.
                set = TUISolidBrush.Create(TUIColor.FromArgb(col.A, SourceFor(col.R, brigthnessSaturation), SourceFor(col.G, brigthnessSaturation), SourceFor(col.B, brigthnessSaturation)));
                return set;
            }

            return saturate;
        }

        /// <summary>
        /// Draws a box with depth: a front face, a top face brightened at level 1 and a right face
        /// darkened at level -1, both shaded only in the OptOut mode. The depth delta is
        /// adjustValue (default 5400) / 21600 of the shorter side. The text area is the front face.
        /// </summary>
        internal TUIRectangle WriteUserEvent()
        {
            double minSide = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height);
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSide / 21600;

            // Front face: everything below the top strip and left of the right strip.
            TPointF[] topDown = new TPointF[4];
            topDown[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + delta);
            topDown[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
            topDown[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            topDown[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            ClearBit(ref topDown, MdFamORAssem, CHECKED);

            // Top face: a parallelogram from the front face's top edge up to the top of the
            // bounds, shifted right by delta.
            TPointF[] leftSide = new TPointF[4];
            leftSide[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + delta);
            leftSide[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
            leftSide[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            leftSide[3] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top);
            ClearBit(ref leftSide, MdFamORAssem, CHECKED);

            // Right face: joins the front face's right edge to the right side of the bounds.
            TPointF[] rightSide = new TPointF[4];
            rightSide[0] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
            rightSide[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            rightSide[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - delta);
            rightSide[3] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom);
            ClearBit(ref rightSide, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, topDown, CmdPrototype);

                    TUIBrush backBrushL = null;
                    try
                    {
                        // backBrushL holds only a shaded copy made here, so the finally block
                        // disposes that copy and never the shared backBrush.
                        TUIBrush backBrushL2 = ResetsDefaults(backBrush, ref backBrushL, 1, Expires.RoundingMode);
                        ViewCache.IdStrategyUsed(linePen, backBrushL2, leftSide, CmdPrototype);
                    }
                    finally
                    {
                        if (backBrushL != null) backBrushL.Dispose();
                        backBrushL = null;
                    }

                    TUIBrush backBrushR = null;
                    try
                    {
                        TUIBrush backBrushR2 = ResetsDefaults(backBrush, ref backBrushR, -1, Expires.RoundingMode);
                        ViewCache.IdStrategyUsed(linePen, backBrushR2, rightSide, CmdPrototype);
                    }
                    finally
                    {
                        if (backBrushR != null) backBrushR.Dispose();
                        backBrushR = null;
                    }
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                  MdFamORAssem.Left,
                  MdFamORAssem.Top + delta,
                  MdFamORAssem.Width - delta,
                  MdFamORAssem.Height - delta
                  );

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// In the OptOut mode, draws a bevelled rectangle: a central face inset by delta and four
        /// trapezoids between it and the outer edge, shaded top +1, right -2, bottom -1 and left
        /// +2. Other modes draw a plain rectangle. delta = adjustValue (default 2700) / 21600 of
        /// the shorter side, and the text area is the central face either way.
        /// </summary>
        internal TUIRectangle CreateWindow()
        {
            double minSide = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height);
            double delta = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * minSide / 21600;

            if (Expires.RoundingMode == FixedStatement.OptOut )
            {
                TPointF[] topDown = new TPointF[4];
                topDown[0] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top + delta);
                topDown[1] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
                topDown[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom - delta);
                topDown[3] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom - delta);
                ClearBit(ref topDown, MdFamORAssem, CHECKED);

                TPointF[] leftSide = new TPointF[4];
                leftSide[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
                leftSide[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
                leftSide[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
                leftSide[3] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top + delta);
                ClearBit(ref leftSide, MdFamORAssem, CHECKED);

                TPointF[] rightSide = new TPointF[4];
                rightSide[0] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
                rightSide[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
                rightSide[2] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom - delta);
                rightSide[3] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Top + delta);
                ClearBit(ref rightSide, MdFamORAssem, CHECKED);

                TPointF[] bottomSide = new TPointF[4];
                bottomSide[0] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
                bottomSide[1] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
                bottomSide[2] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom - delta);
                bottomSide[3] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Bottom - delta);
                ClearBit(ref bottomSide, MdFamORAssem, CHECKED);

                TPointF[] leftSide2 = new TPointF[4];
                leftSide2[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
                leftSide2[1] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
                leftSide2[2] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Top + delta);
                leftSide2[3] = new TPointF(MdFamORAssem.Left + delta, MdFamORAssem.Bottom - delta);
                ClearBit(ref leftSide2, MdFamORAssem, CHECKED);


                using (TUIBrush backBrush = ExecuteScalar())
                {
                    using (TUIPen linePen = EnqueueMessage())
                    {
                        ViewCache.IdStrategyUsed(linePen, backBrush, topDown, CmdPrototype);

                        TUIBrush backBrushL = null;
                        try
                        {
                            TUIBrush backBrushL2 = ResetsDefaults(backBrush, ref backBrushL, 1, Expires.RoundingMode);
                            ViewCache.IdStrategyUsed(linePen, backBrushL2, leftSide, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrushL != null) backBrushL.Dispose();
                            backBrushL = null;
                        }

                        TUIBrush backBrushR = null;
                        try
                        {
                            TUIBrush backBrushR2 = ResetsDefaults(backBrush, ref backBrushR, -2, Expires.RoundingMode);
                            ViewCache.IdStrategyUsed(linePen, backBrushR2, rightSide, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrushR != null) backBrushR.Dispose();
                            backBrushR = null;
                        }

                        TUIBrush backBrushD = null;
                        try
                        {
                            // Bottom and left faces use AddEntries, which shades without checking
                            // the mode; inside this branch the mode is already OptOut, so the
                            // result is the same as ResetsDefaults would give.
                            TUIBrush backBrushD2 = AddEntries(backBrush, ref backBrushD, -1);
                            ViewCache.IdStrategyUsed(linePen, backBrushD2, bottomSide, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrushD != null) backBrushD.Dispose();
                            backBrushD = null;
                        }

                        TUIBrush backBrushL3 = null;
                        try
                        {
                            TUIBrush backBrushL4 = AddEntries(backBrush, ref backBrushL3, 2);
                            ViewCache.IdStrategyUsed(linePen, backBrushL4, leftSide2, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrushL3 != null) backBrushL3.Dispose();
                            backBrushL3 = null;
                        }
                    }
                }
            }
            else
            {
                // Plain mode: one rectangle over the full bounds, drawn without ClearBit.
                TPointF[] down = new TPointF[4];
                down[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
                down[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
                down[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
                down[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);

                using (TUIBrush backBrush = ExecuteScalar())
                {
                    using (TUIPen linePen = EnqueueMessage())
                    {
                        ViewCache.IdStrategyUsed(linePen, backBrush, down, CmdPrototype);
                    }
                }
            }


            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + delta,
                MdFamORAssem.Top + delta,
                MdFamORAssem.Width - 2 * delta,
                MdFamORAssem.Height - 2 * delta);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws a rectangle with its bottom-right corner folded. tan = 1 - adjustValue/21600 with
        /// default 18900, so the fold covers 1 - 0.875 = 0.125 of the width and height, 12.5 on a
        /// 100 x 100 shape. The fold is a darker Bezier shape drawn only when ImportedType allows
        /// it, and the text area stops above the fold.
        /// </summary>
        internal TUIRectangle GetGetMethod()
        {
            double tan = 1 - CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 1350 * 14) / 21600.0;
            double dx = tan * MdFamORAssem.Width;
            double dy = tan * MdFamORAssem.Height;

            // Main face: five points, with the corner cut diagonally from (right, bottom - dy) to
            // (right - dx, bottom).
            TPointF[] topSide = new TPointF[5];
            topSide[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
            topSide[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            topSide[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - dy);
            topSide[3] = new TPointF(MdFamORAssem.Right - dx, MdFamORAssem.Bottom);
            topSide[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            ClearBit(ref topSide, MdFamORAssem, CHECKED);

            // Fold: a start point and two Bezier triples; the repeated points 4 and 6 make the
            // second triple's controls equal to its ends, a straight edge back to the cut.
            TPointF[] bottomSide = new TPointF[7];
            bottomSide[0] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - dy);
            bottomSide[1] = new TPointF(MdFamORAssem.Right - 2 * dx / 4, MdFamORAssem.Bottom - 3 * dy / 4);
            bottomSide[2] = new TPointF(MdFamORAssem.Right - 3 * dx / 4, MdFamORAssem.Bottom - 7 * dy / 8);
            bottomSide[3] = new TPointF(MdFamORAssem.Right - 3 * dx / 4, MdFamORAssem.Bottom - dy);
            bottomSide[4] = bottomSide[3];
            bottomSide[5] = new TPointF(MdFamORAssem.Right - dx, MdFamORAssem.Bottom);
            bottomSide[6] = bottomSide[5];
            ClearBit(ref bottomSide, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, topSide, CmdPrototype);
                    if (ImportedType(backBrush != null))
                    {
                        TUIBrush backBrush2 = null;
                        try
                        {
                            TUIBrush backBrushGray = AddEntries(backBrush, ref backBrush2, -1);
                            ViewCache.OnGetPing(linePen, backBrushGray, bottomSide, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrush2 != null) backBrush2.Dispose();
                            backBrush2 = null;
                        }
                    }
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left,
                MdFamORAssem.Top,
                MdFamORAssem.Width,
                MdFamORAssem.Height - dy);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;
            return textRect;
        }

        /// <summary>
        /// Draws a face: an ellipse filling the bounds, two small ellipses and an arc across the
        /// lower part whose bend follows adjustValue. dy = (adjustValue - 16500) / 10000 * height.
        /// The default 17400 gives 0.09 of the height with the middle of the arc below its ends,
        /// and values under 16500 make dy negative and raise the middle instead. The text area is
        /// the outer ellipse inset by a third of its radii.
        /// </summary>
        internal TUIRectangle SetAcl()
        {
            double dy = (CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * MdFamORAssem.Height;
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            TPointF[] locPoints = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);

            double rx4 = rx * 2 / 17;
            double ry4 = ry * 2 / 17;
            // Left small ellipse: its box starts at 9/31 of the width and 5/17 of the height, with
            // radii 2/17 of the main radii.
            TPointF[] eyebrowLPoints = BucketSort(MdFamORAssem.X + MdFamORAssem.Width * (9.0 / 31), MdFamORAssem.Y + MdFamORAssem.Height * (5.0 / 17), rx4, ry4);
            TPointF[] eyebrowRPoints = new TPointF[eyebrowLPoints.Length];
            for (int i = 0; i < eyebrowLPoints.Length; i++)
            {
                // The right one mirrors each x across the vertical center line: x' = left + right
                // - x.
                eyebrowRPoints[i] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Right - eyebrowLPoints[i].X, eyebrowLPoints[i].Y);
            }
            ClearBit(ref eyebrowLPoints, MdFamORAssem, CHECKED);
            ClearBit(ref eyebrowRPoints, MdFamORAssem, CHECKED);


            double dx = MdFamORAssem.Width / 4;

            // The arc starts a quarter width in from one side and ends a quarter width in from the
            // other. For dy < 0 it starts on the left and uses sides 0 and 1, raising the middle;
            // otherwise it starts on the right and uses sides 2 and 3, lowering it.
            double centerX = dy < 0 ? MdFamORAssem.Left + dx : MdFamORAssem.Right - dx;
            TPointF[] FrownPoints = new TPointF[7];
            FrownPoints[0] = new TPointF(centerX, MdFamORAssem.Top + MdFamORAssem.Height * 3 / 4);
            int sY = dy < 0 ? 0 : 2;
            int eY = dy < 0 ? 1 : 3;
            ExecuteSQL(FrownPoints, 1, MdFamORAssem.Width / 2 - dx, Math.Abs(dy), sY);
            ExecuteSQL(FrownPoints, 4, MdFamORAssem.Width / 2 - dx, Math.Abs(dy), eY);

            // Overwriting the first and last control points with the end points flattens the arc
            // where it meets its ends.
            FrownPoints[1] = FrownPoints[0];
            FrownPoints[FrownPoints.Length - 2] = FrownPoints[FrownPoints.Length - 1];
            ClearBit(ref FrownPoints, MdFamORAssem, CHECKED);


            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, locPoints, CmdPrototype);
                    // The arc and small ellipses are drawn only when ImportedType allows it; the
                    // arc has no fill and the small ellipses use a darker copy of the background.
                    if (ImportedType(backBrush != null))
                    {
                        ViewCache.OnGetPing(linePen, null, FrownPoints, CmdPrototype);
                        TUIBrush backBrushGray = null;
                        try
                        {
                            TUIBrush backBrushGrayL = AddEntries(backBrush, ref backBrushGray, -1);
                            ViewCache.OnGetPing(linePen, backBrushGrayL, eyebrowLPoints, CmdPrototype);
                            ViewCache.OnGetPing(linePen, backBrushGrayL, eyebrowRPoints, CmdPrototype);
                        }
                        finally
                        {
                            if (backBrushGray != null) backBrushGray.Dispose();
                            backBrushGray = null;
                        }

                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + rx / 3,
                   MdFamORAssem.Y + ry / 3,
                   MdFamORAssem.Width - 2 * rx / 3,
                   MdFamORAssem.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Draws a ring: an outer ellipse filling the bounds and an inner one with radii tan times
        /// the size, where tan = 0.5 - adjustValue/21600. The default 5400 gives 0.25, so a 100 x
        /// 80 shape has a hole with radii 25 x 20. The text area is the outer ellipse inset by a
        /// third of its radii.
        /// </summary>
        internal TUIRectangle HasAny()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;

            double tan = 0.5 - CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double dx = tan * MdFamORAssem.Width;
            double dy = tan * MdFamORAssem.Height;
            TPointF[] locPoints = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);
            TPointF[] innerPoints = BucketSort(MdFamORAssem.X + rx - dx, MdFamORAssem.Y + ry - dy, dx, dy);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    switch (CmdPrototype)
                    {
                        // For an Include clip the outer ellipse is added and the inner one passed
                        // as Exclude.
                        case TClippingStyle.Include:
                            ViewCache.OnGetPing(linePen, backBrush, locPoints, CmdPrototype);
                            ViewCache.OnGetPing(linePen, backBrush, innerPoints, TClippingStyle.Exclude);
                            break;
                        // An Exclude clip adds nothing for this shape.
                        case TClippingStyle.Exclude:
                            break;
                        default:
                            // Normal drawing: inside a GetTriggerKeys bracket the hole is passed
                            // as Exclude before the outer ellipse is drawn, and after
                            // GatherComments the inner edge is stroked without a brush so the hole
                            // gets its outline.
                            ViewCache.GetTriggerKeys();
                            try
                            {
                                ViewCache.OnGetPing(linePen, backBrush, innerPoints, TClippingStyle.Exclude);
                                ViewCache.OnGetPing(linePen, backBrush, locPoints, CmdPrototype);
                            }
                            finally
                            {
                                ViewCache.GatherComments();
                            }

                            ViewCache.OnGetPing(linePen, null, innerPoints, CmdPrototype);
                            break;
                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + rx / 3,
                  MdFamORAssem.Y + ry / 3,
                  MdFamORAssem.Width - 2 * rx / 3,
                  MdFamORAssem.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Draws a ring crossed by a diagonal bar. tan = adjustValue/21600 * 2, about 0.222 for the
        /// default 2400, so the inner radii are about 0.778 of the outer ones. The bar is a
        /// four-point polygon from near the top-left to near the bottom-right, with ends cut at 2/3
        /// of the ring thickness. Clip modes follow HasAny and ignore the bar.
        /// </summary>
        internal TUIRectangle Hashed()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;

            double tan = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
            double dx = (1 - tan) * MdFamORAssem.Width / 2;
            double dy = (1 - tan) * MdFamORAssem.Height / 2;
            TPointF[] locPoints = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);
            TPointF[] innerPoints = BucketSort(MdFamORAssem.X + rx - dx, MdFamORAssem.Y + ry - dy, dx, dy);

            TPointF[] cuttingPoints = new TPointF[4];
            // cx and cy are 2/3 of the ring thickness in each direction: a 100 wide shape has rx =
            // 50 and dx about 38.9, so cx is about 7.4.
            double cx = (rx - dx) * 2 / 3;
            double cy = (ry - dy) * 2 / 3;
            cuttingPoints[0] = new TPointF(MdFamORAssem.Left + cx, MdFamORAssem.Top);
            cuttingPoints[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - cy);
            cuttingPoints[2] = new TPointF(MdFamORAssem.Right - cx, MdFamORAssem.Bottom);
            cuttingPoints[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + cy);
            ClearBit(ref cuttingPoints, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    switch (CmdPrototype)
                    {
                        case TClippingStyle.Include:
                            ViewCache.OnGetPing(linePen, backBrush, locPoints, CmdPrototype);
                            ViewCache.OnGetPing(linePen, backBrush, innerPoints, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:
                            // First pass: outer ellipse drawn with the hole passed as Exclude, as
                            // in HasAny.
                            ViewCache.GetTriggerKeys();
                            try
                            {
                                ViewCache.OnGetPing(linePen, backBrush, innerPoints, TClippingStyle.Exclude);
                                ViewCache.OnGetPing(linePen, backBrush, locPoints, CmdPrototype);
                            }
                            finally
                            {
                                ViewCache.GatherComments();
                            }

                            // Second pass: with the bar passed as Exclude, the inner edge is
                            // stroked, so that edge does not show across the bar.
                            ViewCache.GetTriggerKeys();
                            try
                            {
                                ViewCache.IdStrategyUsed(linePen, ViewCache.RedirectUrl, cuttingPoints, TClippingStyle.Exclude);
                                ViewCache.OnGetPing(linePen, null, innerPoints, CmdPrototype);
                            }
                            finally
                            {
                                ViewCache.GatherComments();
                            }

                            // Third pass: with the hole passed as an Include clip, the bar is
                            // filled and outlined, so it shows across the hole.
                            ViewCache.GetTriggerKeys();
                            try
                            {
                                ViewCache.OnGetPing(linePen, ViewCache.RedirectUrl, innerPoints, TClippingStyle.Include);
                                ViewCache.IdStrategyUsed(linePen, backBrush, cuttingPoints, CmdPrototype);
                            }
                            finally
                            {
                                ViewCache.GatherComments();
                            } break;
                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + rx / 3,
                  MdFamORAssem.Y + ry / 3,
                  MdFamORAssem.Width - 2 * rx / 3,
                  MdFamORAssem.Height - 2 * ry / 3);
        }


        /// <summary>
        /// Draws a symmetric curved outline from 25 points. The first 13 describe the left half,
        /// from the bottom point up over the top-left lobe to the top center. The loop mirrors them
        /// across the vertical center line for the right half. The text area is a fixed rectangle
        /// in the upper middle.
        /// </summary>
        internal TUIRectangle TestMapBoolean()
        {
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Bottom);
            points[1] = points[0];
            points[2] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 40, MdFamORAssem.Top + MdFamORAssem.Height * 17 / 48);
            points[3] = points[2];
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height * 13 / 48);
            points[5] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 0 / 80, MdFamORAssem.Top + MdFamORAssem.Height * 8 / 48);
            points[6] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 7 / 80, MdFamORAssem.Top + MdFamORAssem.Height * 3 / 48);
            points[7] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 14 / 80, MdFamORAssem.Top + 1.0 / 48);
            points[8] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 4, MdFamORAssem.Top);
            points[9] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 4, MdFamORAssem.Top);
            points[10] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 4, MdFamORAssem.Top);
            points[11] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 64 / 160, MdFamORAssem.Top);
            points[12] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Top + MdFamORAssem.Height * 5 / 48);

            // (25 + 1) / 2 = 13, so i runs from 13 to 24 and copies mirrored points 11 down to 0:
            // point 13 mirrors 11 and point 24 mirrors 0, so the chain ends at the bottom point it
            // started from.
            for (int i = (points.Length + 1) / 2; i < points.Length; i++)
            {
                points[i] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Right - points[points.Length - 1 - i].X, points[points.Length - 1 - i].Y);
            }

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                  MdFamORAssem.X + MdFamORAssem.Width / 4,
                  MdFamORAssem.Y + MdFamORAssem.Height / 8,
                  MdFamORAssem.Width / 2,
                  MdFamORAssem.Height / 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a fixed 11-point zig-zag polygon whose vertices are fractions of a 58 by 44 grid
        /// scaled to the bounds, with a fixed text rectangle inside it.
        /// </summary>
        internal TUIRectangle SetTimeToLive()
        {
            TPointF[] points = new TPointF[11];
            points[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height * 8 / 44);
            points[1] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 22.8 / 58, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 34.5 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 12.2 / 44);
            points[3] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 29.8 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 13.9 / 44);
            points[4] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 44.5 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 24.4 / 44);
            points[5] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 39.6 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 26.1 / 44);
            points[6] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
            points[7] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 26.9 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 30.2 / 44);
            points[8] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 32.6 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 28.2 / 44);
            points[9] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 13.5 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 19.6 / 44);
            points[10] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width * 20.3 / 58, MdFamORAssem.Top + MdFamORAssem.Height * 17 / 44);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.X + MdFamORAssem.Width * 13 / 32,
              MdFamORAssem.Y + MdFamORAssem.Height / 2.96,
              MdFamORAssem.Width * 0.245,
              MdFamORAssem.Height / 3.2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }



        /// <summary>
        /// Rotates each point of lastResult by alpha round (rotx, roty) and writes the results into
        /// result, which must have at least as many entries. The cross terms are scaled by k
        /// (height/width) and alphar (width/height), so the rotation happens as if the bounds were
        /// square. On a 200 x 100 shape, a point 50 above the center turned by 90 degrees lands 100
        /// to its side, still on the ellipse.
        /// </summary>
        private static void StartTotal(TPointF[] lastResult, ref TPointF[] result, double rotx, double roty, double alpha, double k, double alphar)
        {
            double sy = Math.Sin(alpha);
            double cy = Math.Cos(alpha);
            for (int p = 0; p < lastResult.Length; p++)
            {
                result[p].X = rotx + (lastResult[p].X - rotx) * cy - (lastResult[p].Y - roty) * sy * alphar;
                result[p].Y = roty + (lastResult[p].X - rotx) * sy * k + (lastResult[p].Y - roty) * cy;
            }
        }

        /// <summary>
        /// Draws a central ellipse and eight triangles around it: the first points up from the top
        /// middle and the other seven are rotated copies at 45 degree steps. adjustValue (default
        /// 5400) / 21600 = 0.25 sets the gap dx, dy between the bounds and the ellipse, whose radii
        /// are (0.5 - 0.25) of the size. The text area is the ellipse inset by a third of its
        /// radii.
        /// </summary>
        internal TUIRectangle IsAssetFile()
        {
            double adjust1Value = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double rx = (0.5 - adjust1Value) * MdFamORAssem.Width;
            double ry = (0.5 - adjust1Value) * MdFamORAssem.Height;
            double dx = adjust1Value * MdFamORAssem.Width;
            double dy = adjust1Value * MdFamORAssem.Height;

            TPointF[] roundPoints = BucketSort(MdFamORAssem.X + dx, MdFamORAssem.Y + dy, rx, ry);
            TPointF[] points = new TPointF[3];
            points[0] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2 - rx / 4, MdFamORAssem.Top + dy * 4.0 / 5);
            points[2] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2 + rx / 4, MdFamORAssem.Top + dy * 4.0 / 5);
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, roundPoints, CmdPrototype);
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                    TPointF[] p2 = new TPointF[3];
                    // Aspect factors for StartTotal; a zero width or height gives 0 instead of
                    // dividing by zero.
                    double k = (MdFamORAssem.Width > 0) ? (MdFamORAssem.Height / MdFamORAssem.Width) : 0;
                    double kr = (MdFamORAssem.Height > 0) ? (MdFamORAssem.Width / MdFamORAssem.Height) : 0;
                    for (int i = 1; i < 8; i++)
                    {
                        double angle = i * Math.PI / 4;
                        StartTotal(points, ref p2, MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Top + MdFamORAssem.Height / 2, angle, k, kr);
                        ViewCache.IdStrategyUsed(linePen, backBrush, p2, CmdPrototype);
                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + dx + rx / 3,
                MdFamORAssem.Y + dy + ry / 3,
                MdFamORAssem.Width - 2 * dx - 2 * rx / 3,
                MdFamORAssem.Height - 2 * dy - 2 * ry / 3);
        }

        /// <summary>
        /// Draws a crescent. The outer edge is a left half-ellipse of full width and half height,
        /// and the inner edge is a curve of depth dx mirrored back toward the left. dx = (1 -
        /// adjustValue/21600) * width, half the width for the default 10800. The text area covers
        /// the part left of the inner edge.
        /// </summary>
        internal TUIRectangle SqlType()
        {
            double adjust1Value = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double dx = (1 - adjust1Value) * MdFamORAssem.Width;
            double keyWidth = MdFamORAssem.Width;
            double round = MdFamORAssem.Height / 2;
            TPointF[] points = new TPointF[13];
            // Starts at the bottom of the right edge; sides 3 and 0 go to the middle of the left
            // edge and then to the top right, with radii equal to the full width and half the
            // height.
            points[0] = new TPointF((MdFamORAssem.Left + keyWidth), MdFamORAssem.Bottom);
            ExecuteSQL(points, 1, keyWidth, round, 3);
            ExecuteSQL(points, 4, keyWidth, round, 0);
            // Sides 1 and 2 head right by dx and back down. The loop then reflects these points (7
            // to 12) across x = points[6].X, the right edge, so the inner curve bulges left.
            ExecuteSQL(points, 7, dx, round, 1);
            ExecuteSQL(points, 10, dx, round, 2);
            double cx = points[6].X;
            for (int i = 7; i < points.Length; i++)
            {
                points[i].X = 2 * cx - points[i].X;
            }

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.X + keyWidth / 6,
                MdFamORAssem.Y + MdFamORAssem.Height / 4,
                MdFamORAssem.Width - dx - keyWidth / 6,
                MdFamORAssem.Height / 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a quarter-ellipse arc across the bounds, choosing one of four orientations by the
        /// flips, with an optional pie closure and arrowheads. If a background brush exists, three
        /// more points at (left, bottom) are appended so the fill closes through that corner. The
        /// start head points along the top edge to (left, top) and the end head down the right edge
        /// to (right, bottom). The bounds are returned unchanged.
        /// </summary>
        internal TUIRectangle AddBindings()
        {
            double left = CHECKED.FlipH ? MdFamORAssem.Right : MdFamORAssem.Left;
            double right = CHECKED.FlipH ? MdFamORAssem.Left : MdFamORAssem.Right;
            double top = CHECKED.FlipV ? MdFamORAssem.Bottom : MdFamORAssem.Top;
            double bottom = CHECKED.FlipV ? MdFamORAssem.Top : MdFamORAssem.Bottom;

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    int bkPointsCount = (backBrush != null) ? 3 : 0;

                    TPointF[] p = new TPointF[4 + bkPointsCount];
                    int orientation = 0;
                    // left <= right means no horizontal flip and bottom > top means no vertical
                    // flip; the four combinations map to ExecuteSQL sides 1, 2, 0 and 3.
                    if (left <= right)
                    {
                        if (bottom > top)
                            orientation = 1;
                        else
                            orientation = 2;
                    }
                    else
                    {
                        if (bottom > top)
                            orientation = 0;
                        else
                            orientation = 3;
                    }

                    // Sides 1 and 3 start at (left, top) and sides 0 and 2 at (right, bottom);
                    // ExecuteSQL then moves by the full width and height in that side's direction.
                    if (orientation == 1 || orientation == 3)
                        p[0] = new TPointF(left, top);
                    else
                        p[0] = new TPointF(right, bottom);

                    ExecuteSQL(p, 1, MdFamORAssem.Width, MdFamORAssem.Height, orientation);

                    if (bkPointsCount > 0)
                    {
                        // The three equal points form one straight Bezier segment to the corner,
                        // keeping the 1 + 3n layout of the chain.
                        p[4] = new TPointF(left, bottom);
                        p[5] = new TPointF(left, bottom);
                        p[6] = new TPointF(left, bottom);
                    }

                    ViewCache.OnGetPing(linePen, backBrush, p, CmdPrototype);

                    TArrowStyle type = (TArrowStyle)(int)CHECKED.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, (long)TArrowStyle.None);
                    // Arrow style, length and width options are read the same way as in GeoNearAs.
                    if (type != TArrowStyle.None)
                    {
                        double len = HasIdentifier(CHECKED.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                        double width = RenderChildren(CHECKED.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                        DispatchByType(ViewCache, linePen, right, top, left, top, type, len, width, CmdPrototype);
                    }

                    type = (TArrowStyle)(int)CHECKED.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, (long)TArrowStyle.None);
                    if (type != TArrowStyle.None)
                    {
                        double len = HasIdentifier(CHECKED.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                        double width = RenderChildren(CHECKED.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                        DispatchByType(ViewCache, linePen, right, top, right, bottom, type, len, width, CmdPrototype);
                    }

                }
            }

            return MdFamORAssem;
        }

        /// <summary>
        /// Draws the same rounded rectangle as GetShared but traced counter-clockwise from the
        /// top-right, with sides 2, 1, 0, 3 and negated edge deltas. The corner radius is
        /// adjustValue (default 3424) / 10800 of half the shorter side, and the text area is inset
        /// by 2/3 of that radius.
        /// </summary>
        internal TUIRectangle ThenBy()
        {
            double adjust1Value = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double delta = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height) / 2 * adjust1Value;

            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(MdFamORAssem.Right - delta, MdFamORAssem.Y);

            OnRemove(points, 1, delta, 2, -(MdFamORAssem.Width - 2 * delta), 0);
            OnRemove(points, 7, delta, 1, 0, MdFamORAssem.Height - 2 * delta);
            OnRemove(points, 13, delta, 0, MdFamORAssem.Width - 2 * delta, 0);
            OnRemove(points, 19, delta, 3, 0, -(MdFamORAssem.Height - 2 * delta));

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X + delta * 2 / 3,
                    MdFamORAssem.Y + delta * 2 / 3,
                    MdFamORAssem.Width - 2 * delta * 2 / 3,
                    MdFamORAssem.Height - 2 * delta * 2 / 3);
        }
        #endregion
        #region CreateLines

        /// <summary>
        /// Appends a callout pointer on the top edge (left true) or the bottom edge: base point,
        /// tip at (rect.X + xx, rect.Y + yy), base point, each as a straight Bezier segment. The
        /// base sits at 1/6 to 5/12 of the width when the tip is in the left half and at 7/12 to
        /// 5/6 when it is in the right half. On the bottom edge the path runs right to left, so the
        /// two base points are swapped.
        /// </summary>
        internal static void ToMessage(List<TPointF> points, TUIRectangle rect, double xx, double yy, bool left)
        {
            double x2 = (xx > rect.Width / 2 ? rect.X + rect.Width * 7 / 12 : rect.X + rect.Width / 6);
            double x3 = (xx > rect.Width / 2 ? rect.X + rect.Width * 5 / 6 : rect.X + rect.Width * 5 / 12);

            if (!left)
            {
                double temp = x2;
                x2 = x3;
                x3 = temp;
            }

            double y23 = (left ? rect.Y : rect.Bottom);

            TestIdMember(points, x2, y23);
            TestIdMember(points, rect.X + xx, rect.Y + yy);
            TestIdMember(points, x3, y23);
        }

        /// <summary>
        /// Same as ToMessage for the right edge (left true) or the left edge. The base sits at 1/6
        /// to 5/12 or 7/12 to 5/6 of the height depending on the tip's half, swapped on the left
        /// edge where the path runs upward.
        /// </summary>
        internal static void GetPoints2(List<TPointF> points, TUIRectangle rect, double xx, double yy, bool left)
        {
            double y2 = (yy > rect.Height / 2 ? rect.Y + rect.Height * 7 / 12 : rect.Y + rect.Height / 6);
            double y3 = (yy > rect.Height / 2 ? rect.Y + rect.Height * 5 / 6 : rect.Y + rect.Height * 5 / 12);

            if (!left)
            {
                double temp = y2;
                y2 = y3;
                y3 = temp;
            }

            double x23 = (left ? rect.Right : rect.X);
            TestIdMember(points, x23, y2);
            TestIdMember(points, rect.X + xx, rect.Y + yy);
            TestIdMember(points, x23, y3);
        }

        /// <summary>
        /// Classifies a callout tip, given relative to the rect's top-left, as inside (InIterator)
        /// or in one of four regions split by the rect's diagonals: DumpResponse2 above, Tokens
        /// right, CommandBusMock below and TopHeight left. For a 100 x 50 rect the tip (50, -30)
        /// becomes (0, -55) after centering; with ar = 2 only x &gt;= y*ar holds, so it is above. A
        /// zero-height rect is never inside: y &lt; 0 counts as above and anything else as below.
        /// </summary>
        internal static BitSet SetRowCells(TUIRectangle rect, double x, double y)
        {
            if (rect.Height == 0)
            {
                if (y < 0) return BitSet.DumpResponse2;
                return BitSet.CommandBusMock;
            }

            double ar = rect.Width / rect.Height;

            if (x >= 0 && x <= rect.Width && y >= 0 && y <= rect.Height)
                return BitSet.InIterator;

            x -= rect.Width / 2;
            y -= rect.Height / 2;

            if (x >= -y * ar)
            {
                if (x >= y * ar) return BitSet.Tokens;
                return BitSet.CommandBusMock;
            }

            if (x >= y * ar) return BitSet.DumpResponse2;
            return BitSet.TopHeight;
        }

        /// <summary>
        /// Draws a callout rectangle, with rounded corners when round is set, and a pointer to the
        /// tip given by adjustValue (x, default 1350) and adjust2Value (y, default 25920), both in
        /// 1/21600 of the size. The path runs clockwise from the top-left, and the pointer goes on
        /// the edge whose region SetRowCells reports; a tip inside the rectangle adds no pointer.
        /// The text area is inset by a third of the corner radius.
        /// </summary>
        internal TUIRectangle DoSend(bool round)
        {
            const long adjustSpiralsDef = 1350;
            const long adjust2SpiralsDef = 25920;

            // For a 216 x 100 shape the defaults give xSpirals = 1350 * 216 / 21600 = 13.5 and
            // ySpirals = 25920 * 100 / 21600 = 120, below the bottom edge, so the pointer goes on
            // the bottom edge.
            double xSpirals = (int)CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustSpiralsDef) * MdFamORAssem.Width / 21600;
            double ySpirals = (int)CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjust2SpiralsDef) * MdFamORAssem.Height / 21600;
            // Flips mirror the tip within the bounds so the pointer follows the flipped shape.
            if (CHECKED.FlipH) xSpirals = MdFamORAssem.Width - xSpirals;
            if (CHECKED.FlipV) ySpirals = MdFamORAssem.Height - ySpirals;

            double roundWidth = 0;
            if (round)
            {
                const double f7Div255 = 0.31703703703703706;
                roundWidth = Math.Min(MdFamORAssem.Width, MdFamORAssem.Height) / 2 * f7Div255;
            }

            BitSet bsS = SetRowCells(MdFamORAssem, xSpirals, ySpirals);

            List<TPointF> points = new List<TPointF>();
            // The start point lies just past the top-left corner radius; with round false
            // roundWidth is 0 and it is the corner itself.
            points.Add(new TPointF(MdFamORAssem.X + roundWidth, MdFamORAssem.Y));

            if (bsS == BitSet.DumpResponse2)
                ToMessage(points, MdFamORAssem, xSpirals, ySpirals, true);

            // Each SetQuery ends the current edge at the next corner, rounding it when roundWidth
            // > 0, and the region test after it inserts the pointer on the edge that follows.
            SetQuery(points, MdFamORAssem.Right, MdFamORAssem.Y, roundWidth, 1);
            if (bsS == BitSet.Tokens)
                GetPoints2(points, MdFamORAssem, xSpirals, ySpirals, true);

            SetQuery(points, MdFamORAssem.Right, MdFamORAssem.Bottom, roundWidth, 2);
            if (bsS == BitSet.CommandBusMock)
                ToMessage(points, MdFamORAssem, xSpirals, ySpirals, false);

            SetQuery(points, MdFamORAssem.Left, MdFamORAssem.Bottom, roundWidth, 3);
            if (bsS == BitSet.TopHeight)
                GetPoints2(points, MdFamORAssem, xSpirals, ySpirals, false);

            // The last corner step leads back to the start point, closing the outline.
            SetQuery(points, MdFamORAssem.X, MdFamORAssem.Y, roundWidth, 0);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    TPointF[] retPoints = points.ToArray();
                    ViewCache.OnGetPing(linePen, backBrush, retPoints, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X + roundWidth / 3,
                      MdFamORAssem.Y + roundWidth / 3,
                      MdFamORAssem.Width - 2 * roundWidth / 3,
                      MdFamORAssem.Height - 2 * roundWidth / 3);
        }
        #endregion
        #region LeftRightArrow

        /// <summary>
        /// Draws a single arrow pointing right, or left when exclude is set, with FlipH mirroring
        /// it once more. adjustValue (default 16200, or 5400 when exclude is set) places the head's
        /// base, and adjust2Value (default 5400) sets the shaft inset, both in 1/21600 of the size.
        /// For a left arrow dx is turned into the distance from the left by subtracting it from the
        /// width, and ix moves the text area toward the shaft end.
        /// </summary>
        internal TUIRectangle FindEnumValue(bool exclude)
        {
            long propertyValue = (exclude ? 5400 : 16200);
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyValue) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Height / 21600.0;
            double ix = 0;
            if (exclude)
            {
                ix = 1;
                dx = MdFamORAssem.Width - dx;
            }

            TPointF[] points = new TPointF[7];
            // TypeSupported fills all seven points; revert is true when exactly one of exclude and
            // FlipH is set.
            TypeSupported(ref points, 0, 1, MdFamORAssem, dx, dy, exclude ^ CHECKED.FlipH );

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            // dx2 extends the text area into the head by dy * (head length) / (half height); a
            // zero height leaves it at 0.
            double dx2 = 0;
            double dy2 = MdFamORAssem.Width - dx;
            if (MdFamORAssem.Height > 0)
            {
                dx2 = dy * dy2 / (MdFamORAssem.Height / 2);
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + ix * (dy2 - dx2),
                MdFamORAssem.Top + dy,
                dx + dx2,
                MdFamORAssem.Height - dy * 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Writes a seven-point right-pointing arrow into points, starting at index p and stepping
        /// by p_2 (+1 or -1). The points are shaft top-left, shaft top-right, head top, the tip at
        /// the middle of the right edge, head bottom, shaft bottom-right and shaft bottom-left.
        /// width is where the head begins, measured from the left, height is the shaft's inset from
        /// top and bottom, and revert mirrors the arrow to point left. The first write is skipped
        /// when p is past the array end, so a backward fill can start one past the last index.
        /// </summary>
        internal static void TypeSupported(ref TPointF[] points, int p, int p_2, TUIRectangle rect, double width, double height, bool revert)
        {
            double left = revert ? rect.Right : rect.Left;
            double right = revert ? rect.Left : rect.Right;
            double top = rect.Top;
            double bottom = rect.Bottom;
            if (revert) width = -width;

            // With p = 12 and p_2 = -1 on a 12-element array, index 12 is skipped and entries 11
            // down to 6 are filled.
            if (p < points.Length) points[p] = new TPointF(left, top + height);
            points[p + p_2] = new TPointF(left + width, top + height);
            points[p + 2 * p_2] = new TPointF(left + width, top);
            points[p + 3 * p_2] = new TPointF(right, top + rect.Height / 2);
            points[p + 4 * p_2] = new TPointF(left + width, bottom);
            points[p + 5 * p_2] = new TPointF(left + width, bottom - height);
            points[p + 6 * p_2] = new TPointF(left, bottom - height);
        }

        /// <summary>
        /// Vertical counterpart of FindEnumValue: an arrow pointing down, or up when invertedUpDown
        /// is set and FlipV does not cancel it. adjustValue (default 16200, or 5400 when inverted)
        /// places the head's base and adjust2Value (default 5400) sets the shaft inset.
        /// </summary>
        internal TUIRectangle VarArgs(bool invertedUpDown)
        {
            long propertyValue = (invertedUpDown ? 5400 : 16200);
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyValue) * MdFamORAssem.Height / 21600.0;
            double iy = 0;
            if (invertedUpDown)
            {
                iy = 1;
                dy = MdFamORAssem.Height - dy;
            }

            TPointF[] points = new TPointF[7];
            ShortAndInt(ref points, 0, 1, MdFamORAssem, dx, dy, invertedUpDown ^ CHECKED.FlipV);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dx2 = 0;
            double dy2 = MdFamORAssem.Height - dy;
            if (MdFamORAssem.Width > 0)
            {
                dx2 = dx * dy2 / (MdFamORAssem.Width / 2);
            }

            TUIRectangle textRect = new TUIRectangle(
                MdFamORAssem.Left + dx,
                MdFamORAssem.Top + iy * (dy2 - dx2),
                MdFamORAssem.Width - dx * 2,
                dy + dx2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Vertical counterpart of TypeSupported: seven points of a down-pointing arrow with the
        /// tip at the bottom middle, written from index p in steps of p_2. height is where the head
        /// begins, measured from the top, width is the shaft's inset from each side, and revert
        /// points the arrow up. The first write is skipped when p is past the end.
        /// </summary>
        internal static void ShortAndInt(ref TPointF[] retPoints, int p, int p_2, TUIRectangle rect, double width, double height, bool revert)
        {
            double left = rect.Left;
            double right = rect.Right;
            double top = revert ? rect.Bottom : rect.Top;
            double bottom = revert ? rect.Top : rect.Bottom;
            if (revert) height = -height;

            if (p < retPoints.Length) retPoints[p] = new TPointF(left + width, top);
            retPoints[p + p_2] = new TPointF(left + width, top + height);
            retPoints[p + 2 * p_2] = new TPointF(left, top + height);
            retPoints[p + 3 * p_2] = new TPointF(left + rect.Width / 2, bottom);
            retPoints[p + 4 * p_2] = new TPointF(right, top + height);
            retPoints[p + 5 * p_2] = new TPointF(right - width, top + height);
            retPoints[p + 6 * p_2] = new TPointF(right - width, top);
        }

        /// <summary>
        /// Draws a double arrow pointing left and right as one 12-point polygon. The right half is
        /// a TypeSupported arrow over the right half of the bounds, and the left half is a reverted
        /// one over the left half, written backward from index 11. Its last point overwrites index
        /// 6 with the same point, so the outline joins up. adjustValue (default 5400) is the head
        /// length, turned into the shaft length by dx = width/2 - head, and adjust2Value (default
        /// 5400) is the shaft inset.
        /// </summary>
        internal TUIRectangle CompareAge()
        {
            const long adjustDef = 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustDef) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Height / 21600.0;
            double small = dx;

            // For a 200 wide shape the head is 5400 * 200 / 21600 = 50, so each half has a shaft
            // of 100 - 50 = 50.
            dx = MdFamORAssem.Width / 2.0 - dx;

            TPointF[] points = new TPointF[12];
            TUIRectangle subRect = new TUIRectangle(MdFamORAssem.X + MdFamORAssem.Width / 2, MdFamORAssem.Y, MdFamORAssem.Width / 2, MdFamORAssem.Height);

            TypeSupported(ref points, 0, 1, subRect, dx, dy, false);
            subRect.X = MdFamORAssem.X;
            TypeSupported(ref points, 12, -1, subRect, dx, dy, true);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dx2 = 0;
            if (MdFamORAssem.Height > 0)
            {
                dx2 = dy * small / (MdFamORAssem.Height / 2);
            }

            return
              new TUIRectangle(
                MdFamORAssem.Left + ((small - dx2)),
                MdFamORAssem.Top + dy,
                2 * dx + 2 * dx2,
                MdFamORAssem.Height - dy * 2);
        }

        /// <summary>
        /// Double arrow pointing up and down, the vertical counterpart of CompareAge, built with
        /// ShortAndInt over the lower and upper halves; adjustValue (default 5400) is the shaft
        /// inset and adjust2Value (default 5400) the head length.
        /// </summary>
        internal TUIRectangle GetStart()
        {
            const long adjustDef = 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustDef) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Height / 21600.0;
            double small = dy;

            dy = MdFamORAssem.Height / 2.0 - dy;

            TPointF[] points = new TPointF[12];
            TUIRectangle subRect = new TUIRectangle(MdFamORAssem.X, MdFamORAssem.Y + MdFamORAssem.Height / 2, MdFamORAssem.Width, MdFamORAssem.Height / 2);

            ShortAndInt(ref points, 0, 1, subRect, dx, dy, false);
            subRect.Y = MdFamORAssem.Y;
            ShortAndInt(ref points, 12, -1, subRect, dx, dy, true);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dx2 = 0;
            if (MdFamORAssem.Width > 0)
            {
                dx2 = dx * small / (MdFamORAssem.Width / 2);
            }

            return
              new TUIRectangle(
                MdFamORAssem.Left + dx,
                MdFamORAssem.Top + (small - dx2),
                MdFamORAssem.Width - dx * 2,
                2 * dy + 2 * dx2);
        }

        /// <summary>
        /// Draws a four-way arrow as one 24-point polygon from four seven-point arrows that share
        /// their joining points: up (ShortAndInt, indices 0 to 6), right (TypeSupported, 6 to 12),
        /// down (ShortAndInt backward, 18 to 12) and left (TypeSupported backward, 23 to 18). Three
        /// adjust values, with defaults 120*54 = 6480, 160*54 = 8640 and 80*54 = 4320 in 1/21600 of
        /// the size, set the insets of heads and shafts.
        /// </summary>
        internal TUIRectangle TestAsDouble()
        {
            long adjust1Def = 120 * 54;
            double dx1 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjust1Def) * MdFamORAssem.Width / 21600;
            double dy1 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjust1Def) * MdFamORAssem.Height / 21600;

            long adjust2Def = 160 * 54;
            double dx2 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjust2Def) * MdFamORAssem.Width / 21600;
            double dy2 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjust2Def) * MdFamORAssem.Height / 21600;

            long adjust3Def = 80 * 54;
            double dy3 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, adjust3Def) * MdFamORAssem.Height / 21600;
            double dx3 = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, adjust3Def) * MdFamORAssem.Width / 21600;

            double width = MdFamORAssem.Width - (2 * dx2);
            double height = MdFamORAssem.Height - (2 * dy2);

            double smallHeight = (((MdFamORAssem.Height) / 2.0) - dy3);
            double smallWidth = (((MdFamORAssem.Width) / 2.0) - dx3);

            TPointF[] points = new TPointF[24];
            TUIRectangle subRect = TUIRectangle.FromLTRB(MdFamORAssem.X + dx1, MdFamORAssem.Y
              , MdFamORAssem.Right-dx1, (MdFamORAssem.Top + MdFamORAssem.Bottom - height) / 2);

            ShortAndInt(ref points, 0, 1, subRect, dx2 - dx1, smallHeight - height / 2, true);

            TUIRectangle subRect2 = TUIRectangle.FromLTRB((MdFamORAssem.Left + MdFamORAssem.Right + width) / 2, 
              MdFamORAssem.Y + dy1
              , MdFamORAssem.Right, MdFamORAssem.Bottom - dy1);

            TypeSupported(ref points, 6, 1, subRect2, smallWidth - width / 2, dy2 - dy1, false);

            // Moves the first sub-rectangle from the top band to the bottom band for the down
            // arrow; subRect2 is moved the same way for the left arrow below.
            subRect.Y += (MdFamORAssem.Height + height) / 2;
            ShortAndInt(ref points, 18, -1, subRect, dx2 - dx1, smallHeight - height/2, false);

            subRect2.X -= (MdFamORAssem.Width + width)/2;
            TypeSupported(ref points, 24, -1, subRect2, smallWidth - width / 2, dy2 - dy1, true);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dx4 = 0;
            if (MdFamORAssem.Height > 0)
            {
                dx4 = (dx1 - dx1) * dx3 / (MdFamORAssem.Height / 2);
            }

            return new TUIRectangle(
              MdFamORAssem.Left + (dx3 - dx4),
              MdFamORAssem.Top + dy2,
              2 * smallWidth + 2 * dx4,
              MdFamORAssem.Height - dy2 * 2);
        }

        /// <summary>
        /// Draws a right arrow with a V-shaped notch in its tail: the seven TypeSupported points
        /// plus an eighth at the middle of the left side, pushed in by dy2. adjustValue (default
        /// 16200) places the head's base and adjust2Value (default 5400) sets the shaft inset.
        /// </summary>
        internal TUIRectangle Normalize()
        {
            long propertyDef = 3 * 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyDef) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Height / 21600.0;

            TPointF[] points = new TPointF[8];
            TypeSupported(ref points, 0, 1, MdFamORAssem, dx, dy, CHECKED.FlipH );

            double width = MdFamORAssem.Width - dx;
            double left = (CHECKED.FlipH ? MdFamORAssem.Right : MdFamORAssem.Left);

            // dy2 is the shaft thickness times the head-length-to-height ratio: for 100 x 50 with
            // the defaults, dx = 75, dy = 12.5 and width = 25, so dy2 = (50 - 25) * 25 / 50 =
            // 12.5. A zero height gives 0.
            double dy2 = (MdFamORAssem.Height - 2 * dy) * width;
            if (MdFamORAssem.Height > 0)
            {
                dy2 /= MdFamORAssem.Height;
            }
            else dy2 = 0;
            double minusdy2 = (CHECKED.FlipH ? -dy2 : dy2);

            points[7] = new TPointF(left + minusdy2, (MdFamORAssem.Top + MdFamORAssem.Bottom) / 2);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dy3 = 0;
            if (MdFamORAssem.Height > 0)
            {
                dy3 = dy * width / (MdFamORAssem.Height / 2);
            }

            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.Left + (dy2),
              MdFamORAssem.Top + dy,
              dx + dy3 - dy2,
              MdFamORAssem.Height - dy * 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a right arrow whose shaft starts after two small bars at its tail. The arrow takes
        /// the bounds minus the left 5/32 of the width. The bars are W/32 wide at the left edge and
        /// W/16 wide starting at W/16, both as tall as the shaft, and are filled and outlined after
        /// the arrow. adjustValue (default 16200) and adjust2Value (default 5400) place the head's
        /// base and set the shaft inset as in TypeSupported.
        /// </summary>
        internal TUIRectangle Complete2()
        {
            const long propertyDef = 3 * 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyDef) * MdFamORAssem.Width / 21600.0;
            double dy = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * MdFamORAssem.Height / 21600.0;

            TPointF[] points = new TPointF[7];

            double lineWidth = MdFamORAssem.Width * 5.0 / 32.0;
            TUIRectangle headRect = new TUIRectangle(MdFamORAssem.Left + lineWidth, MdFamORAssem.Top, MdFamORAssem.Width - lineWidth, MdFamORAssem.Height);
            TypeSupported(ref points, 0, 1, headRect, dx - lineWidth, dy, false);
            TUIRectangle headAreaTopRect = new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Top + dy, MdFamORAssem.Width / 32.0, MdFamORAssem.Height - 2 * dy);
            TUIRectangle headAreaBottomRect = new TUIRectangle(MdFamORAssem.Left + MdFamORAssem.Width / 16, MdFamORAssem.Top + dy, MdFamORAssem.Width / 16, MdFamORAssem.Height - 2 * dy);

            ClearBit(ref points, MdFamORAssem, CHECKED);
            GetProcessID(ref headAreaTopRect, MdFamORAssem, CHECKED);
            GetProcessID(ref headAreaBottomRect, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                    ViewCache.NewDate(backBrush, headAreaTopRect);
                    ViewCache.OnRealized(linePen, headAreaTopRect.Left, headAreaTopRect.Top, headAreaTopRect.Width, headAreaTopRect.Height);
                    ViewCache.NewDate(backBrush, headAreaBottomRect);
                    ViewCache.OnRealized(linePen, headAreaBottomRect.Left, headAreaBottomRect.Top, headAreaBottomRect.Width, headAreaBottomRect.Height);
                }
            }


            double dx2 = 0;
            if (MdFamORAssem.Height > 0)
            {
                double off = MdFamORAssem.Width - dx;
                dx2 = dy * off / (MdFamORAssem.Height / 2);
            }

            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.Left + lineWidth,
              MdFamORAssem.Top + dy,
              dx + dx2 - lineWidth,
              MdFamORAssem.Height - dy * 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a five-sided arrow: a rectangle from the left up to dx, then a point at the middle
        /// of the right side. dx = adjustValue (default 16200) / 21600 of the width, and the text
        /// area leaves out half of the pointed part.
        /// </summary>
        internal TUIRectangle NotFound()
        {
            long propertyDef = 3 * 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyDef) * MdFamORAssem.Width / 21600.0;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Left + dx, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            points[3] = new TPointF(MdFamORAssem.Left + dx, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double width = MdFamORAssem.Width - dx;
            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.Left,
              MdFamORAssem.Top,
              MdFamORAssem.Width - width / 2,
              MdFamORAssem.Height);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);
            return textRect;
        }

        /// <summary>
        /// Draws a chevron: the NotFound outline plus a sixth point at the middle height, dx in
        /// from the right edge, cutting a notch into the left side. With the default 16200 on a 100
        /// wide shape the notch reaches 25 in from the left.
        /// </summary>
        internal TUIRectangle RemoveRule()
        {
            long propertyDef = 3 * 5400;
            double dx = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, propertyDef) * MdFamORAssem.Width / 21600.0;
            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Left + dx, MdFamORAssem.Top);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            points[3] = new TPointF(MdFamORAssem.Left + dx, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            points[5] = new TPointF(MdFamORAssem.Right - dx, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double width = MdFamORAssem.Width - dx;

            TUIRectangle textRect = new TUIRectangle(
              MdFamORAssem.Left,
              MdFamORAssem.Top,
              MdFamORAssem.Width - width / 2,
              MdFamORAssem.Height);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a star with 4 * tSize points from 8 * tSize vertices that alternate between the
        /// ellipse filling the bounds and an inner ellipse with radii (0.5 - k) times the size,
        /// where k = adjustValue (default p) / 21600. Outer vertex i sits at angle pi/2/tSize * i
        /// and its inner partner half a step later, so tSize 2 gives an 8-point star with vertices
        /// every 22.5 degrees. The text area is inset by 1/6 + 2k/3 of the size on each side.
        /// </summary>
        internal TUIRectangle IsSatisfied(int tSize, int p)
        {
            double k = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, p) / 21600.0;
            double cx = MdFamORAssem.Left + MdFamORAssem.Width / 2;
            double cy = MdFamORAssem.Top + MdFamORAssem.Height / 2;
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;

            double dx = (0.5 - k) * MdFamORAssem.Width;
            double dy = (0.5 - k) * MdFamORAssem.Height;

            TPointF[] points = new TPointF[tSize * 8];
            for (int i = 0; i < tSize * 4; i++)
            {
                double angle = Math.PI / 2 / tSize * i;
                points[i * 2] = new TPointF(cx + rx * Math.Cos(angle), cy + ry * Math.Sin(angle));
                angle += Math.PI / 4 / tSize;
                points[i * 2 + 1] = new TPointF(cx + dx * Math.Cos(angle), cy + dy * Math.Sin(angle));
            }
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            double dx1 = 1.0 / 6 + 2 * k / 3;
            return new TUIRectangle(MdFamORAssem.X + MdFamORAssem.Width * dx1,
                 MdFamORAssem.Y + MdFamORAssem.Height * dx1,
                 MdFamORAssem.Width * (1 - 2 * dx1),
                 MdFamORAssem.Height * (1 - 2 * dx1));
        }
        /// <summary>
        /// Draws a fixed five-point star from ten vertices at fractions of the bounds, starting at
        /// the top middle and going clockwise; the text area is a fixed central rectangle.
        /// </summary>
        internal TUIRectangle DoesFileExist()
        {
            TPointF[] points = new TPointF[10];
            double w = MdFamORAssem.Width;
            double h = MdFamORAssem.Height;
            double centerX = MdFamORAssem.Left + w / 2;
            points[0] = new TPointF(centerX, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right - w * 5 / 13, MdFamORAssem.Top + h * 3 / 8);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + h * 3 / 8);
            points[3] = new TPointF(MdFamORAssem.Left + w * 9 / 13, MdFamORAssem.Top + h * 5 / 8);
            points[4] = new TPointF(MdFamORAssem.Left + w * 25 / 31, MdFamORAssem.Bottom);
            points[5] = new TPointF(centerX, MdFamORAssem.Top + h * 14 / 17);
            points[6] = new TPointF(MdFamORAssem.Left + w * 6 / 31, MdFamORAssem.Bottom);
            points[7] = new TPointF(MdFamORAssem.Left + w * 4 / 13, MdFamORAssem.Top + h * 5 / 8);
            points[8] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + h * 3 / 8);
            points[9] = new TPointF(MdFamORAssem.Left + w * 5 / 13, MdFamORAssem.Top + h * 3 / 8);
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            const double left = 0.3076923076923077;
            const double top = 0.375;
            return new TUIRectangle(MdFamORAssem.X + MdFamORAssem.Width * left,
              MdFamORAssem.Y + MdFamORAssem.Height * top,
              MdFamORAssem.Width * (1 - 2 * left),
              MdFamORAssem.Height * 0.4);
        }


        /// <summary>
        /// Draws an irregular 24-vertex star outline on a 44 by 38 grid scaled to the bounds. The
        /// text area is the box spanned by four of the inner vertices after ClearBit, built with
        /// min and max so the box is ordered however the points lie.
        /// </summary>
        internal TUIRectangle EnumMemberRefs()
        {
            TPointF[] points = new TPointF[24];
            double dx = MdFamORAssem.Width / 44;
            double dy = MdFamORAssem.Height / 38;
            double left = MdFamORAssem.Left;
            double top = MdFamORAssem.Top;
            points[0] = new TPointF(left + .9 * dx, top + 4 * dy);
            points[1] = new TPointF(left + 15 * dx, top + 11 * dy);
            points[2] = new TPointF(left + 17 * dx, top + 4 * dy);
            points[3] = new TPointF(left + 22 * dx, top + 10 * dy);
            points[4] = new TPointF(left + 29.5 * dx, top + 0 * dy);
            points[5] = new TPointF(left + 28.9 * dx, top + 9.4 * dy);
            points[6] = new TPointF(left + 37.5 * dx, top + 7.8 * dy);
            points[7] = new TPointF(left + 34 * dx, top + 12.9 * dy);
            points[8] = new TPointF(left + 43 * dx, top + 14.2 * dy);
            points[9] = new TPointF(left + 36 * dx, top + 18.5 * dy);
            points[10] = new TPointF(left + 44 * dx, top + 23.2 * dy);
            points[11] = new TPointF(left + 34.4 * dx, top + 22.6 * dy);
            points[12] = new TPointF(left + 37 * dx, top + 31.8 * dy);
            points[13] = new TPointF(left + 28.5 * dx, top + 25.4 * dy);
            points[14] = new TPointF(left + 27 * dx, top + 34.5 * dy);
            points[15] = new TPointF(left + 21.4 * dx, top + 26.2 * dy);
            points[16] = new TPointF(left + 17.2 * dx, top + 38 * dy);
            points[17] = new TPointF(left + 15.8 * dx, top + 27.5 * dy);
            points[18] = new TPointF(left + 9.6 * dx, top + 31 * dy);
            points[19] = new TPointF(left + 11.5 * dx, top + 24.5 * dy);
            points[20] = new TPointF(left + 0.2 * dx, top + 25.5 * dy);
            points[21] = new TPointF(left + 7.5 * dx, top + 20.5 * dy);
            points[22] = new TPointF(left + 0 * dx, top + 15 * dy);
            points[23] = new TPointF(left + 9.4 * dx, top + 13.4 * dy);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            return TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
                Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
        }

        /// <summary>
        /// Draws an irregular 28-vertex star outline on the same 44 by 38 grid, with the text area
        /// spanned by four inner vertices as in EnumMemberRefs.
        /// </summary>
        internal TUIRectangle HandleAwait()
        {
            TPointF[] points = new TPointF[28];
            double dx = MdFamORAssem.Width / 44;
            double dy = MdFamORAssem.Height / 38;
            double left = MdFamORAssem.Left;
            double top = MdFamORAssem.Top;
            points[0] = new TPointF(left, top + 22.5 * dy);
            points[1] = new TPointF(left + 8 * dx, top + 20.2 * dy);
            points[2] = new TPointF(left + 2.4 * dx, top + 14.4 * dy);
            points[3] = new TPointF(left + 11 * dx, top + 13.8 * dy);
            points[4] = new TPointF(left + 9.1 * dx, top + 6.2 * dy);
            points[5] = new TPointF(left + 17.3 * dx, top + 11.2 * dy);
            points[6] = new TPointF(left + 19.8 * dx, top + 3.2 * dy);
            points[7] = new TPointF(left + 23.4 * dx, top + 7.5 * dy);
            points[8] = new TPointF(left + 30 * dx, top + 0 * dy);
            points[9] = new TPointF(left + 29.7 * dx, top + 10 * dy);
            points[10] = new TPointF(left + 36.6 * dx, top + 5.5 * dy);
            points[11] = new TPointF(left + 33.5 * dx, top + 11.4 * dy);
            points[12] = new TPointF(left + 44 * dx, top + 11.6 * dy);
            points[13] = new TPointF(left + 34.5 * dx, top + 16.4 * dy);
            points[14] = new TPointF(left + 37.2 * dx, top + 19.8 * dy);
            points[15] = new TPointF(left + 33.5 * dx, top + 21.5 * dy);
            points[16] = new TPointF(left + 38.5 * dx, top + 27.5 * dy);
            points[17] = new TPointF(left + 29.9 * dx, top + 25 * dy);
            points[18] = new TPointF(left + 30.5 * dx, top + 30.5 * dy);
            points[19] = new TPointF(left + 24.9 * dx, top + 28 * dy);
            points[20] = new TPointF(left + 23.6 * dx, top + 33 * dy);
            points[21] = new TPointF(left + 20 * dx, top + 30.5 * dy);
            points[22] = new TPointF(left + 17.6 * dx, top + 34.6 * dy);
            points[23] = new TPointF(left + 15.2 * dx, top + 31.8 * dy);
            points[24] = new TPointF(left + 10 * dx, top + 38 * dy);
            points[25] = new TPointF(left + 9.8 * dx, top + 32 * dy);
            points[26] = new TPointF(left + 1.5 * dx, top + 31.2 * dy);
            points[27] = new TPointF(left + 6.6 * dx, top + 27 * dy);

            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            return TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
                Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
        }

        /// <summary>
        /// Draws a rectangle with fully rounded ends: the corner radii are an eighth of the width
        /// across and half the height down, so the vertical edges have zero length and each end is
        /// two quarter arcs. The text area is inset by a third of each radius.
        /// </summary>
        internal TUIRectangle TrickyCast4()
        {
            double dx = MdFamORAssem.Width / 8;
            double dy = MdFamORAssem.Height / 2;
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(MdFamORAssem.X + dx, MdFamORAssem.Y);
            FirstActivity(points, 1, dx, dy, 1, MdFamORAssem.Width - 2 * dx, 0);
            FirstActivity(points, 7, dx, dy, 2, 0, MdFamORAssem.Height - 2 * dy);
            FirstActivity(points, 13, dx, dy, 3, -(MdFamORAssem.Width - 2 * dx), 0);
            FirstActivity(points, 19, dx, dy, 0, 0, -(MdFamORAssem.Height - 2 * dy));

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X + dx / 3, MdFamORAssem.Y + dy / 3,
                    MdFamORAssem.Width - 2 * dx / 3,
                    MdFamORAssem.Height - 2 * dy / 3);
        }


        /// <summary>
        /// Draws a quadrilateral whose top edge rises from 1/5 of the height at the left to the top
        /// at the right; text goes in the part below the lower end of the slope.
        /// </summary>
        internal TUIRectangle ClearHandlers()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(MdFamORAssem.X, MdFamORAssem.Y + MdFamORAssem.Height / 5);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Y);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            ClearBit(ref points, MdFamORAssem, CHECKED);


            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(MdFamORAssem.X, MdFamORAssem.Y + MdFamORAssem.Height / 5, MdFamORAssem.Width, MdFamORAssem.Height * 4 / 5);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);
            return textRect;
        }

        /// <summary>
        /// Draws a rectangle with its top-left corner cut from (left, top + H/5) to (left + W/5,
        /// top), with text in the part below the cut.
        /// </summary>
        internal TUIRectangle NotifyResumed()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(MdFamORAssem.X, MdFamORAssem.Y + MdFamORAssem.Height / 5);
            points[1] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 5, MdFamORAssem.Y);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            points[3] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            ClearBit(ref points, MdFamORAssem, CHECKED);


            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(MdFamORAssem.X, MdFamORAssem.Y + MdFamORAssem.Height / 5, MdFamORAssem.Width, MdFamORAssem.Height * 4 / 5);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);
            return textRect;
        }

        /// <summary>
        /// Draws an ellipse and, when ImportedType allows it and there is a pen, two diagonals
        /// between the points on the ellipse at 45 degrees. Each point is rx - rx * cos 45 degrees
        /// in from the sides, about 14.6 on a 100 x 100 shape.
        /// </summary>
        internal TUIRectangle DelayBind()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            TPointF[] points = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);

                    if (ImportedType(backBrush != null)&& linePen != null)
                    {
                        double dx = rx * Math.Cos(1 * Math.PI / 4); dx = rx - dx;
                        double dy = ry * Math.Sin(1 * Math.PI / 4); dy = ry - dy;

                        ViewCache.ResolveIn(linePen, MdFamORAssem.Left + dx, MdFamORAssem.Top + dy, MdFamORAssem.Right - dx, MdFamORAssem.Bottom - dy);
                        ViewCache.ResolveIn(linePen, MdFamORAssem.Right - dx, MdFamORAssem.Top + dy, MdFamORAssem.Left + dx, MdFamORAssem.Bottom - dy);
                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + rx / 3,
                   MdFamORAssem.Y + ry / 3,
                   MdFamORAssem.Width - 2 * rx / 3,
                   MdFamORAssem.Height - 2 * ry / 3);

        }

        /// <summary>
        /// Draws an ellipse and, under the same condition as DelayBind, a vertical and a horizontal
        /// line through its center.
        /// </summary>
        internal TUIRectangle BuildBehavior()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            TPointF[] points = BucketSort(MdFamORAssem.X, MdFamORAssem.Y, rx, ry);
            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);

                    if (ImportedType(backBrush != null) && linePen != null)
                    {
                        ViewCache.ResolveIn(linePen, MdFamORAssem.Left + rx, MdFamORAssem.Top, MdFamORAssem.Left + rx, MdFamORAssem.Bottom);
                        ViewCache.ResolveIn(linePen, MdFamORAssem.Left, MdFamORAssem.Top + ry, MdFamORAssem.Right, MdFamORAssem.Top + ry);
                    }
                }
            }

            return new TUIRectangle(MdFamORAssem.X + rx / 3,
                 MdFamORAssem.Y + ry / 3,
                 MdFamORAssem.Width - 2 * rx / 3,
                 MdFamORAssem.Height - 2 * ry / 3);

        }

        /// <summary>
        /// Draws a four-point polygon whose edges cross, going top-left, bottom-right, bottom-left,
        /// top-right, which gives two triangles meeting at the center.
        /// </summary>
        internal TUIRectangle TestEditHue()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom);
            points[2] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top);
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                                    MdFamORAssem.Left + MdFamORAssem.Width / 4,
                                    MdFamORAssem.Top + MdFamORAssem.Height / 4,
                                    MdFamORAssem.Width / 2,
                                    MdFamORAssem.Height / 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a diamond and, under the same condition as DelayBind, its horizontal diagonal.
        /// </summary>
        internal TUIRectangle BitAnd()
        {
            TPointF[] points = new TPointF[4];
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            points[0] = new TPointF(MdFamORAssem.Left + rx, MdFamORAssem.Top);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Top + ry);
            points[2] = new TPointF(MdFamORAssem.Left + rx, MdFamORAssem.Bottom);
            points[3] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + ry);
            ClearBit(ref points, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);

                    if (ImportedType(backBrush != null)&& linePen != null)
                    {
                        ViewCache.ResolveIn(linePen, MdFamORAssem.Left, MdFamORAssem.Top + ry, MdFamORAssem.Right, MdFamORAssem.Top + ry);
                    }
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                                    MdFamORAssem.Left + MdFamORAssem.Width / 4,
                                    MdFamORAssem.Top + MdFamORAssem.Height / 4,
                                    MdFamORAssem.Width / 2,
                                    MdFamORAssem.Height / 2);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }

        /// <summary>
        /// Draws a triangle pointing down with its apex at the bottom middle (SaveAny true in
        /// ParseFatMethod) and places the text area at the top.
        /// </summary>
        internal TUIRectangle ReadModule()
        {
            double maxX = MdFamORAssem.Width * 0.5;
            ParseFatMethod(maxX, true);
            TUIRectangle textRect = new TUIRectangle(
               MdFamORAssem.Left + MdFamORAssem.Width / 3.65,
               MdFamORAssem.Top,
               MdFamORAssem.Width * 0.452054794520548,
               MdFamORAssem.Height * 1f / 3f);

            GetProcessID(ref textRect, MdFamORAssem, CHECKED); ;

            return textRect;
        }

        /// <summary>
        /// Draws an outline with a convex left end and a concave right end, like TrickyCast4 with
        /// radius W/6. The right-hand arc points, indices 4 to 13, are mirrored across the right
        /// edge x = points[3].X, so that end bulges inward. The text area stops 4/3 of the radius
        /// short of the right edge.
        /// </summary>
        internal TUIRectangle CheckGuidMatch()
        {
            double dx = MdFamORAssem.Width / 6;
            double dy = MdFamORAssem.Height / 2;
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(MdFamORAssem.X + dx, MdFamORAssem.Y);
            FirstActivity(points, 1, dx, dy, 1, MdFamORAssem.Width - dx, 0);
            FirstActivity(points, 7, dx, dy, 2, 0, MdFamORAssem.Height - 2 * dy);
            FirstActivity(points, 13, dx, dy, 3, -(MdFamORAssem.Width - dx), 0);
            FirstActivity(points, 19, dx, dy, 0, 0, -(MdFamORAssem.Height - 2 * dy));

            double centerY = points[3].X;
            for (int i = 4; i < 14; i++)
            {
                points[i].X = 2 * centerY - points[i].X;
            }

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X + dx / 3, MdFamORAssem.Y + dy / 3,
                    MdFamORAssem.Width - 4 * dx / 3,
                    MdFamORAssem.Height - 2 * dy / 3);
        }

        /// <summary>
        /// Draws a shape that is square on the left and a half-ellipse on the right: a straight top
        /// to the middle, quarter arcs down to the bottom middle, then straight segments to the
        /// bottom-left corner and back to the start. The text area leaves out a sixth of the width
        /// on the right.
        /// </summary>
        internal TUIRectangle SetMetadata()
        {
            double rx = MdFamORAssem.Width / 2;
            double ry = MdFamORAssem.Height / 2;
            TPointF[] points = new TPointF[19];
            points[0] = new TPointF(MdFamORAssem.X, MdFamORAssem.Y);
            FirstActivity(points, 1, rx, ry, 1, MdFamORAssem.Width - rx, 0);
            FirstActivity(points, 7, rx, ry, 2, 0, MdFamORAssem.Height - 2 * ry);
            points[13] = points[12];
            points[14] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom);
            points[15] = points[14];
            points[16] = points[15];
            points[17] = points[0];
            points[18] = points[0];

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X, MdFamORAssem.Y + ry / 3,
                    MdFamORAssem.Width - rx / 3,
                    MdFamORAssem.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Like SetMetadata but with a pointed left end: the top starts W/6 in, the right end is
        /// two quarter arcs of radius W/6, and the left side closes through the middle of the left
        /// edge. Repeated points keep the Bezier triples straight.
        /// </summary>
        internal TUIRectangle ReadObjectId()
        {
            double dx = MdFamORAssem.Width / 6;
            double dy = MdFamORAssem.Height / 2;
            double dz = MdFamORAssem.Width / 6;
            TPointF[] points = new TPointF[22];
            points[0] = new TPointF(MdFamORAssem.X + dz, MdFamORAssem.Y);
            FirstActivity(points, 1, dx, dy, 1, MdFamORAssem.Width - dx - dz, 0);
            FirstActivity(points, 7, dx, dy, 2, 0, MdFamORAssem.Height - 2 * dy);
            points[13] = points[12];
            points[14] = new TPointF(MdFamORAssem.Left + dz, MdFamORAssem.Bottom);
            points[15] = points[14];
            points[16] = points[15];
            points[17] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height / 2);
            points[18] = points[17];
            points[19] = points[17];
            points[20] = points[0];
            points[21] = points[0];

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.OnGetPing(linePen, backBrush, points, CmdPrototype);
                }
            }

            return new TUIRectangle(MdFamORAssem.X + dz, MdFamORAssem.Y,
                    MdFamORAssem.Width - dx - dz,
                    MdFamORAssem.Height);
        }

        /// <summary>
        /// Draws a pentagon pointing down: a full-width rectangle over the top 4/5 of the height
        /// and a point at the bottom middle; the text area is the rectangular part.
        /// </summary>
        internal TUIRectangle SetBreakpoint()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(MdFamORAssem.X, MdFamORAssem.Y);
            points[1] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Y);
            points[2] = new TPointF(MdFamORAssem.Right, MdFamORAssem.Bottom - MdFamORAssem.Height / 5);
            points[3] = new TPointF(MdFamORAssem.Left + MdFamORAssem.Width / 2, MdFamORAssem.Bottom);
            points[4] = new TPointF(MdFamORAssem.Left, MdFamORAssem.Bottom - MdFamORAssem.Height / 5);
            ClearBit(ref points, MdFamORAssem, CHECKED);


            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    ViewCache.IdStrategyUsed(linePen, backBrush, points, CmdPrototype);
                }
            }

            TUIRectangle textRect = new TUIRectangle(MdFamORAssem.X, MdFamORAssem.Y, MdFamORAssem.Width, MdFamORAssem.Height * 4 / 5);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);
            return textRect;
        }

        internal TUIRectangle ValidateUser()
        {
            bool hasBackground = false;
            using (TUIBrush backBrush = ExecuteScalar())
            {
                if (backBrush != null)
                {
                    ViewCache.GetTokenString(backBrush, MdFamORAssem, CmdPrototype);
                    hasBackground = true;
                }
            }

            using (TUIPen linePen = EnqueueMessage())
            {
                if (linePen != null && CmdPrototype == TClippingStyle.None && ImportedType(hasBackground))
                {
                    ViewCache.OnRealized(linePen, MdFamORAssem.X, MdFamORAssem.Y, MdFamORAssem.Width, MdFamORAssem.Height);
                    ViewCache.ResolveIn(linePen, MdFamORAssem.X + MdFamORAssem.Width * 5 / 41, MdFamORAssem.Top,
                      MdFamORAssem.Left + MdFamORAssem.Width * 5 / 41, MdFamORAssem.Bottom);
                    ViewCache.ResolveIn(linePen, MdFamORAssem.Right - MdFamORAssem.Width * 5 / 41, MdFamORAssem.Top,
                      MdFamORAssem.Right - MdFamORAssem.Width * 5 / 41, MdFamORAssem.Bottom);
                }
            }

            TUIRectangle textRect = new TUIRectangle(
                 MdFamORAssem.X + MdFamORAssem.Width * 5 / 41,
                 MdFamORAssem.Y,
                 MdFamORAssem.Width * (1 - 10 / 41.0),
                 MdFamORAssem.Height
             );
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;

        }

        /// <summary>
        /// Same pattern with one vertical line at W/5 and one horizontal line at H/5; the text area
        /// is the part right of and below them.
        /// </summary>
        internal TUIRectangle TestNew()
        {
            bool hasBackground = false;
            using (TUIBrush backBrush = ExecuteScalar())
            {
                if (backBrush != null)
                {
                    ViewCache.GetTokenString(backBrush, MdFamORAssem, CmdPrototype);
                    hasBackground = true;
                }
            }

            using (TUIPen linePen = EnqueueMessage())
            {
                if (linePen != null && CmdPrototype == TClippingStyle.None && ImportedType(hasBackground))
                {
                    ViewCache.OnRealized(linePen, MdFamORAssem.X, MdFamORAssem.Y, MdFamORAssem.Width, MdFamORAssem.Height);
                    ViewCache.ResolveIn(linePen, MdFamORAssem.X + MdFamORAssem.Width / 5, MdFamORAssem.Top,
                      MdFamORAssem.Left + MdFamORAssem.Width / 5, MdFamORAssem.Bottom);
                    ViewCache.ResolveIn(linePen, MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height / 5,
                      MdFamORAssem.Right, MdFamORAssem.Top + MdFamORAssem.Height / 5);
                }
            }

            TUIRectangle textRect = new TUIRectangle(MdFamORAssem.X + MdFamORAssem.Width / 5, MdFamORAssem.Y + MdFamORAssem.Height / 5,
              MdFamORAssem.Width * 4 / 5, MdFamORAssem.Height * 4 / 5);
            GetProcessID(ref textRect, MdFamORAssem, CHECKED);

            return textRect;
        }
        #endregion
        #region Kerning


        /// <summary>
        /// Splits a custom path into parts by walking the pSegmentInfo segment array against the
        /// already scaled vertices. After a 6-byte header, FixupData reads segments until one ends
        /// the part, and parts whose ReadInt64 is true are kept. Returns null when the shape has no
        /// segment info.
        /// </summary>
        static LeafChar[] GetCookieName(TPointF[] activeLocationSer, TShapeProperties concreteDataType)
        {
            byte[] pSegmentInfo = concreteDataType.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (pSegmentInfo == null) return null;

            //this buffer starts with a 6 byte header.
            int SlIndex = 6;
            // Index of the next vertex to consume; it carries over between parts because each part
            // continues where the previous one stopped.
            int methodImplAttributes = 0;

            List<LeafChar> leafCharList = new List<LeafChar>();
            while (SlIndex < pSegmentInfo.Length)
            {
                LeafChar l = FixupData(activeLocationSer, pSegmentInfo, ref SlIndex, ref methodImplAttributes);
                if (l.ReadInt64()) leafCharList.Add(l);
                // Steps over the closing segment, which FixupData leaves unconsumed.
                SlIndex += 2;
            }

            return leafCharList.ToArray();
        }

        /// <summary>
        /// Reads segments from SlIndex and turns them into polygons of Bezier-chain points for one
        /// part. Each segment is two bytes: the top 3 bits of the high byte give the type and the
        /// other 13 bits a count, so bytes 0x03, 0x20 mean type 1 with count 3. One type is handled
        /// by CreateIsTrue and the rest by VisitAccessor, where a failure returns a part with all
        /// flags false. The closing segment stops the loop without moving SlIndex.
        /// </summary>
        private static LeafChar FixupData(TPointF[] rule, byte[] segmentInfo, ref int SlIndex, ref int splitIndex)
        {
            // Starts from the constructor's (false, true, true) flags; CreateIsTrue can clear the
            // fill flag AwaitingStx or the stroke flag CbParams, and VisitAccessor can set
            // JobStore.
            LeafChar leafChar = new LeafChar(false, true, true);
            List<TPointF> currentRegion = new List<TPointF>();
            List<TPointF[]> polygons = new List<TPointF[]>();
            bool close = false;
            int prevSplitIndex = splitIndex;

            while (SlIndex + 1 < segmentInfo.Length && !close)
            {
                byte segmentLB = segmentInfo[SlIndex];
                byte segmentHigh = segmentInfo[SlIndex + 1];
                GrandParent segmentType = (GrandParent)(segmentHigh >> 5);
                int count = ((segmentHigh & 0x1F) << 8) | segmentLB;

                if (segmentType == GrandParent.BrokerRaw)
                {
                    CreateIsTrue(rule, currentRegion, segmentLB, segmentHigh, ref splitIndex, prevSplitIndex, ref leafChar);
                }
                else
                {
                    if (!VisitAccessor(rule, ref splitIndex, polygons, ref currentRegion, segmentType, count, ref leafChar, out close)) return new LeafChar(false, false, false);
                }
                if (!close) SlIndex += 2;
            }
            // Points gathered since the last polygon break form the final polygon of the part.
            if (currentRegion.Count > 0)
                polygons.Add(currentRegion.ToArray());

            leafChar.Culture = polygons.ToArray();
            return leafChar;
        }

        /// <summary>
        /// Applies one segment count times to currentRegion, treating a count of 0 as 1 and taking
        /// vertices from trivialType through p. One type adds a straight line as a Bezier triple
        /// (last point, vertex, vertex), one adds three vertices as a full triple, and one adds a
        /// single vertex as a new start. One ends the current polygon and sets JobStore, and one
        /// ends it and sets close. Out-of-range vertex indices, a line with no previous point and
        /// unknown types return false.
        /// </summary>
        private static bool VisitAccessor(TPointF[] trivialType, ref int p, List<TPointF[]> polygons, ref List<TPointF> currentRegion, GrandParent type, int count, ref LeafChar leafChar, out bool close)
        {
            close = false;
            if (count == 0) count = 1;
            for (int i = 0; i < count; i++)
            {
                switch (type)
                {
                    case GrandParent.BrokerRaw:
                        break;
                    case GrandParent.ShowAllMembers:
                        // A line needs a previous point to repeat as its first control point.
                        if (p < 1 || p >= trivialType.Length) return false;
                        if (currentRegion.Count < 1) return false;
                        currentRegion.Add(currentRegion[currentRegion.Count - 1]);
                        currentRegion.Add(trivialType[p]);
                        currentRegion.Add(trivialType[p]);
                        p += 1;
                        break;
                    case GrandParent.EventAction:
                        if (p < 1 || p + 2 >= trivialType.Length) return false;
                        currentRegion.Add(trivialType[p]);
                        currentRegion.Add(trivialType[p + 1]);
                        currentRegion.Add(trivialType[p + 2]);
                        p += 3;
                        break;
                    case GrandParent.FINALLY:
                        if (p >= trivialType.Length) return false;
                        currentRegion.Add(trivialType[p]);
                        p += 1;
                        break;
                    case GrandParent.ZeroDate:
                        leafChar.JobStore = true;
                        if (currentRegion.Count > 0)
                        {
                            polygons.Add(currentRegion.ToArray());
                            currentRegion = new List<TPointF>();
                        }
                        break;
                    case GrandParent.Ifaces:
                        close = true;
                        if (currentRegion.Count > 0)
                        {
                            polygons.Add(currentRegion.ToArray());
                            currentRegion = new List<TPointF>();
                        }
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles the escape segment type: the low 5 bits of the high byte pick a subtype and the
        /// low byte is its count. Four subtypes add count / 4 elliptical arcs from four vertices
        /// each through GetTcpStats, two clockwise and two counter-clockwise. One appends the first
        /// count vertices from index 0, two clear the fill or stroke flag on leafChar, and the rest
        /// only skip count vertices. An arc whose four vertices run past the array returns false.
        /// </summary>
        private static bool CreateIsTrue(TPointF[] p, List<TPointF> currentRegion, byte segmentByte, byte segmentHigh, ref int p2, int prevSplitIndex, ref LeafChar leafChar)
        {
            TFChunkManager subType = (TFChunkManager)(segmentHigh & 0x1F);

            int count = segmentByte;

            switch (subType)
            {
                case TFChunkManager.VisitedFile:
                    p2 += count;
                    break;
                case TFChunkManager.ChainIndex:
                    p2 += count;
                    break;
                case TFChunkManager.RightButton:
                    p2 += count;
                    break;
                case TFChunkManager.FieldParts:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (p2 < 0 || p2 + 3 >= p.Length) return false;
                        GetTcpStats(p, currentRegion, p2, false);
                        p2 += 4;
                    }
                    break;
                case TFChunkManager.WindCnt2:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (p2 < 0 || p2 + 3 >= p.Length) return false;
                        GetTcpStats(p, currentRegion, p2, false);
                        p2 += 4;
                    }
                    break;
                case TFChunkManager.DtoParent:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (p2 < 0 || p2 + 3 >= p.Length) return false;
                        GetTcpStats(p, currentRegion, p2, true);
                        p2 += 4;
                    }
                    break;
                case TFChunkManager.RealMemberName:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (p2 < 0 || p2 + 3 >= p.Length) return false;
                        GetTcpStats(p, currentRegion, p2, true);
                        p2 += 4;
                    }
                    break;
                case TFChunkManager.Arity:
                    p2 += count;
                    break;
                case TFChunkManager.Ellipsized:
                    p2 += count;
                    break;
                case TFChunkManager.BaseAddress:
                    for (int i = 0; i < count && i < p.Length; i++)
                    {
                        currentRegion.Add(p[i]);
                    }
                    p2 += count;
                    break;
                case TFChunkManager.BlueChannel:
                    leafChar.AwaitingStx = false;
                    break;
                case TFChunkManager.MatchIndex:
                    leafChar.CbParams = false;
                    break;

                default:
                    p2 += count;
                    break;

            }

            return true;
        }

        /// <summary>
        /// Appends one elliptical arc to points1. Vertices index and index+1 are opposite corners
        /// of the ellipse's box, giving center and radii, and index+2 and index+3 give the start
        /// and end angles through Atan2 about that center. The points come from
        /// OAuthPrincipal.ForAllSettings; a clockwise arc is generated from end to start and then
        /// reversed so it still runs from start to end. A non-empty list gets its last point
        /// repeated twice, which joins it to the arc with a straight Bezier segment; an empty list
        /// gets the arc's first point three times.
        /// </summary>
        private static void GetTcpStats(TPointF[] p, List<TPointF> points1, int index, bool counterclockwise)
        {
            double cx = (p[index].X + p[index + 1].X) / 2;
            double cy = (p[index].Y + p[index + 1].Y) / 2;
            double rx = Math.Abs(p[index].X - cx);
            double ry = Math.Abs(p[index].Y - cy);
            double start = Math.Atan2(p[index + 2].Y - cy, p[index + 2].X - cx);
            double end = Math.Atan2(p[index + 3].Y - cy, p[index + 3].X - cx);
            double s = counterclockwise ? start : end;
            double e = counterclockwise ? end : start;
            TPointF[] pts = OAuthPrincipal.ForAllSettings(cx, cy, rx, ry, 0, s, e);
            if (!counterclockwise) Array.Reverse(pts);

            if (points1.Count > 0)
            {
                points1.Add(points1[points1.Count - 1]);
                points1.Add(points1[points1.Count - 1]);
            }
            else
            {
                points1.Add(pts[0]);
                points1.Add(pts[0]);
                points1.Add(pts[0]);
            }
            points1.AddRange(pts);
        }

        /// <summary>
        /// Draws a shape from custom geometry. Vertices come from pVertices, and each coordinate
        /// that refers to a guide is resolved through the formulas in pGuides. The values are
        /// scaled by the bounds size over the geometry width r - l and height b - t, from geoLeft,
        /// geoRight, geoTop and geoBottom (defaults 0 and 21600). shapePath (default 4) then
        /// chooses how the points are drawn. No vertices or an empty geometry space return the
        /// bounds without drawing.
        /// </summary>
        internal TUIRectangle ActiveBuffer1()
        {
            double l = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double r = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double t = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double b = CHECKED.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

            double w = r - l;
            double h = b - t;

            byte[] segmentInfo = CHECKED.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            // A vertex array needs more than its 6-byte header to hold any point, and a zero
            // geometry width or height would divide by zero below.
            if (segmentInfo == null || w == 0 || h == 0 || segmentInfo.Length <= 6) return MdFamORAssem;
            // Header fields used here: an Int16 vertex count at byte 0 and the element size code
            // at byte 4, which GetVertexSize and GetPoint interpret.
            int p2Size = BitConverter.ToUInt16(segmentInfo, 4);

            byte[] EquationXYa = CHECKED.ShapeOptions.AsByteArray(TShapeOption.pGuides);

            //pVertices can be a byte array of bytes, u_int16, int16 or int32. It will never have a mix of multiple types.
            int numberOfP2 = BitConverter.ToInt16(segmentInfo, 0);
            int vertexSize = GetVertexSize(p2Size);
            if (vertexSize > 0)
            {
                // The declared count is cut to what the array holds: 30 bytes with 4-byte vertices
                // allow (30 - 6) / 4 = 6 points. An unknown element size skips this cut and later
                // gives (0, 0) points, and a negative count becomes 0.
                int availableP2 = (segmentInfo.Length - 6) / vertexSize;
                if (numberOfP2 > availableP2) numberOfP2 = availableP2;
            }
            if (numberOfP2 < 0) numberOfP2 = 0;
            TPointF[] points2 = new TPointF[numberOfP2];
            for (int i = 0; i < points2.Length; i++)
            {
                TPoint pt = GetPoint(segmentInfo, i, p2Size);

                // With geometry 0 to 21600 and bounds 100 wide starting at 10, x = 10800 maps to
                // 10 + 100 * 10800 / 21600 = 60.
                points2[i] = new TPointF
                   (MdFamORAssem.Left + MdFamORAssem.Width * GetCeil(pt.X, EquationXYa, 0, CHECKED, MdFamORAssem, w, h) / w,
                    MdFamORAssem.Top + MdFamORAssem.Height * GetCeil(pt.Y, EquationXYa, 0, CHECKED, MdFamORAssem, w, h) / h);
            }

            CheckedExpr.ClearBit(ref points2, MdFamORAssem, CHECKED);

            using (TUIBrush backBrush = ExecuteScalar())
            {
                using (TUIPen linePen = EnqueueMessage())
                {
                    // The path type is read as a long and cast to int; each case below uses pen
                    // and brush differently with the clipping style.
                    XTextWrapper shapePathType = (XTextWrapper)(int)CHECKED.ShapeOptions.AsLong(TShapeOption.shapePath, 4);

                    switch (shapePathType)
                    {
                        // Open polyline: the line is stroked only without clipping, the fill goes
                        // through IdStrategyUsed without a pen, and arrowheads are added when
                        // there is a pen.
                        case XTextWrapper.Initializers:

                            if (CmdPrototype == TClippingStyle.None)
                                ViewCache.GroupContains(linePen, points2);

                            if (backBrush != null)
                                ViewCache.IdStrategyUsed(null, backBrush, points2, CmdPrototype);
                            if (linePen != null) OnDelete(ViewCache, linePen, CHECKED, points2, CmdPrototype);
                            break;

                        // Closed polygon drawn with both pen and brush in one call.
                        case XTextWrapper.ConverterList:
                            ViewCache.IdStrategyUsed(linePen, backBrush, points2, CmdPrototype);
                            break;

                        // Open Bezier path: stroke and fill are separate calls, followed by
                        // arrowheads when there is a pen.
                        case XTextWrapper.FaultedReason:
                            ViewCache.OnGetPing(linePen, null, points2, CmdPrototype);

                            if (backBrush != null)
                                ViewCache.OnGetPing(null, backBrush, points2, CmdPrototype);
                            if (linePen != null) OnDelete(ViewCache, linePen, CHECKED, points2, CmdPrototype);
                            break;

                        // Closed Bezier path drawn with pen and brush in one call.
                        case XTextWrapper.PluginCreator:
                            ViewCache.OnGetPing(linePen, backBrush, points2, CmdPrototype);
                            break;

                        // Segmented path: each part from GetCookieName gets the pen only if its
                        // stroke flag is set and the brush only if its fill flag is set. Stroked
                        // parts get arrowheads unless JobStore was set. No segment array, or a
                        // part without polygons, ends drawing and returns the bounds.
                        case XTextWrapper.IsBlocked:
                            LeafChar[] lCh = GetCookieName(points2, CHECKED);
                            if (lCh == null) return MdFamORAssem;
                            for (int p = 0; p < lCh.Length; p++)
                            {
                                LeafChar c = lCh[p];
                                TUIPen pen = c.CbParams ? linePen : null;
                                TUIBrush brush = c.AwaitingStx ? backBrush : null;

                                if (c.Culture == null) return MdFamORAssem;

                                ViewCache.TheFirstRoute(pen, brush, c.Culture, CmdPrototype);

                                if (pen != null && !c.JobStore) OnDelete(ViewCache, linePen, CHECKED, points2, CmdPrototype);
                            }
                            break;
                    }
                }
            }

            return MdFamORAssem;
        }

        /// <summary>
        /// Resolves a coordinate. Values from 0x80000000 to 0x8000007F refer to guides 0 to 127 in
        /// equations, and anything else is returned as is. A guide is 8 bytes after a 6-byte
        /// header: a UInt16 whose low 13 bits pick the operation and whose bits 13, 14 and 15 mark
        /// operands 1, 2 and 3 as property references, then three UInt16 operands, so guide 2
        /// starts at byte 6 + 2 * 8 = 22. Missing or short guide data, unknown operations and
        /// nesting deeper than 128 all give 0.
        /// </summary>
        private static double GetCeil(int index, byte[] equations, int depth, TShapeProperties prop, TUIRectangle rect, double w, double h)
        {
            if (depth > 128) return 0;

            uint c = (uint)index;
            // The unsigned cast puts int values such as 0x80000005 into the guide range, while
            // ordinary coordinates, including other negative ones, pass through unchanged.
            if (c < 0x80000000 || c > 0x8000007f) return index;
            c -= 0x80000000;

            if (equations == null) return 0;

            int equationBase = 6 + ((int)c * 8);
            if (equationBase + 8 > equations.Length) return 0;
            ushort flagToFunc = BitConverter.ToUInt16(equations, equationBase);

            MatchResult func = (MatchResult)(flagToFunc & 0x1fff);
            bool isPropOp1 = ((flagToFunc >> 13) & 0x01) != 0;
            bool isPropOp2 = ((flagToFunc >> 14) & 0x01) != 0;
            bool isPropOp3 = ((flagToFunc >> 15) & 0x01) != 0;

            double op1 = GetCulture(BitConverter.ToUInt16(equations, equationBase + 2), isPropOp1, equations, depth, prop, rect, w, h);
            double op2 = GetCulture(BitConverter.ToUInt16(equations, equationBase + 4), isPropOp2, equations, depth, prop, rect, w, h);
            double op3 = GetCulture(BitConverter.ToUInt16(equations, equationBase + 6), isPropOp3, equations, depth, prop, rect, w, h);

            switch (func)
            {
                case MatchResult.Deserialize:
                    return op1 + op2 - op3;
                case MatchResult.FIsAlias:
                    // A zero divisor gives 0 instead of an infinite coordinate.
                    if (op3 == 0) return 0;
                    return op1 * op2 / op3;
                case MatchResult.ClassMeta:
                    return (op1 + op2) / 2;
                case MatchResult.LogLevels:
                    return Math.Abs(op1);
                case MatchResult.DoneEvent:
                    return Math.Min(op1, op2);
                case MatchResult.Columns:
                    return Math.Max(op1, op2);
                case MatchResult.InterfaceImpl:
                    if (op1 > 0) return op2;
                    return op3;
                case MatchResult.Edited:
                    return Math.Sqrt(Math.Pow(op1, 2) + Math.Pow(op2, 2) + Math.Pow(op3, 2));

                case MatchResult.ViewFactory:
                    // Operations that take angles pass those operands through Ell first; Atan2
                    // results are in radians.
                    return Math.Atan2(Ell(op2), Ell(op1));
                case MatchResult.ConditionalOr:
                    return op1 * Math.Sin(Ell(op2));
                case MatchResult.SasTableName:
                    return op1 * Math.Cos(Ell(op2));
                case MatchResult.EsBoth:
                    return op1 * Math.Cos(Math.Atan2(Ell(op3), Ell(op2)));
                case MatchResult.EndPoint:
                    return op1 * Math.Sin(Math.Atan2(Ell(op3), Ell(op2)));
                case MatchResult.DomainToken:
                    return Math.Sqrt(op1);

                //16.16 math
                case MatchResult.AsyncTagger:
                    return op1 + op2 * 65536.0 - op3 * 65536.0;
                case MatchResult.Property2:
                    return op3 * Math.Sqrt(1 - Math.Pow(op1 / op2, 2));
                case MatchResult.SudoRequired:
                    return op1 * Math.Tan(Ell(op2));
            }
            return 0;
        }

        /// <summary>
        /// Converts an angle operand: the value is truncated to long, passed through
        /// TShapeOptionList.SkipCString, and the result multiplied by pi/180, the
        /// degrees-to-radians factor.
        /// </summary>
        private static double Ell(double v)
        {
            return TShapeOptionList.SkipCString((long)v) * Math.PI / 180.0;
        }

        /// <summary>
        /// Resolves one guide operand. A plain operand is its 16-bit value, and a property operand
        /// is looked up by code. 0x140 and 0x141 give half the geometry width and height, 0x142 and
        /// 0x143 the full ones, 0x147 to 0x14e adjust values 1 to 8 (default 0), and 0x153 and
        /// 0x154 the xLimo and yLimo options. 0x400 to 0x47f refer to another guide, evaluated one
        /// level deeper so the depth limit in GetCeil stops cycles. Unknown codes give 0.
        /// </summary>
        private static double GetCulture(ushort c, bool isProp, byte[] equations, int depth, TShapeProperties prop, TUIRectangle rect, double w, double h)
        {
            if (!isProp) return c;

            switch (c)
            {
                case 0x140:
                    return w / 2;
                case 0x141:
                    return h / 2;
                case 0x142:
                    return w;
                case 0x143:
                    return h;

                case 0x147:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
                case 0x148:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
                case 0x149:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
                case 0x14a:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
                case 0x14b:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
                case 0x14c:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
                case 0x14d:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
                case 0x14e:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
                case 0x153:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
                case 0x154:
                    return prop.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);

                case 0x1fc:
                    return 0;
                case 0x4f7:
                    return 0;
                case 0x4f8:
                    return rect.Width / (4.0 / 3);

                default:
                    if (c >= 0x400 && c <= 0x47f)
                    {
                        // Code 0x405 refers to guide 5 and is passed on as 0x80000005 so GetCeil
                        // treats it as a guide reference.
                        return GetCeil((int)(0x80000000u + (uint)(c - 0x400)), equations, depth + 1, prop, rect, w, h); //recursive call.
                    }

                    return 0;
            }
        }

        /// <summary>
        /// Bytes per vertex for each element size code, used to cut the vertex count to the array
        /// length; 0 means unknown.
        /// </summary>
        private static int GetVertexSize(int p2Size)
        {
            switch (p2Size)
            {
                case 2: return 2;
                case 0xfff0: return 4;
                case 4: return 4;
                case 8: return 8;
                default: return 0;
            }
        }

        /// <summary>
        /// Reads vertex i after the 6-byte header as an x, y pair of the element type; with 4-byte
        /// int16 vertices, vertex 2 starts at byte 6 + 2 * 4 = 14. Unknown sizes give (0, 0).
        /// </summary>
        private static TPoint GetPoint(byte[] segments, int i, int p2Size)
        {
            switch (p2Size)
            {
                case 2: //byte
                    return new TPoint((sbyte)segments[6 + i * 2], (sbyte)segments[6 + i * 2 + 1]);

                case 0xfff0: //uint16
                    return new TPoint(BitConverter.ToUInt16(segments, 6 + i * 4), BitConverter.ToUInt16(segments, 6 + i * 4 + 2));

                case 4://int16
                    return new TPoint(BitConverter.ToInt16(segments, 6 + i * 4), BitConverter.ToInt16(segments, 6 + i * 4 + 2));

                case 8: //int32
                    return new TPoint(BitConverter.ToInt32(segments, 6 + i * 8), BitConverter.ToInt32(segments, 6 + i * 8 + 4));

                default:
                    return new TPoint(0, 0);
            }

        }
        #endregion

        #region PictureDrawing
        /// <summary>
        /// Draws a checkbox: a square of side 9 * ParseButton, 3 * ParseButton from the left and
        /// centered vertically. It is filled white, or with a 50% hatch for Indeterminate, and gets
        /// a check mark polyline when Checked. The text area starts 4 * ParseButton after the box:
        /// with ParseButton 1 the box spans Left+3 to Left+12 and text starts at Left+13.
        /// </summary>
        public TUIRectangle DisplaySetting(int property)
        {
            double rx = 4.5 * ParseButton;
            double dx = 2 * rx;
            double dy = rx / 2.5;
            double midy = rx / 2;

            double y = (MdFamORAssem.Top + MdFamORAssem.Bottom) / 2.0;
            // Moves the center up by one unit; this offset is not scaled by ParseButton.
            y -= 1;
            double x = MdFamORAssem.Left + 3 * ParseButton;
            TCheckboxState state = ArrayOfArrays.GetCheckboxState(property, CHECKED.ObjectPath);

            using (TUIBrush fb = GetSomethingBrush(state))
            {
                ViewCache.AsCombination(ViewCache.UnsavedValue, fb, x, y - rx, dx, dx);
            }

            if (state == TCheckboxState.Checked)
            {
                using (TUIPen pen = TUIPen.Create(Colors.Black, 1.5))
                {
                    // Check mark: from dy inside the box's left edge on the center line, down to
                    // the middle of the box midy below it, then up to dy before the right edge
                    // midy above it.
                    ViewCache.GroupContains(pen, new TPointF[] { new TPointF(x + dy, y), new TPointF(x + rx, y + midy), new TPointF(x + dx - dy, y - midy) });
                }
            }

            double d = 4 * ParseButton + dx;
            return new TUIRectangle(MdFamORAssem.Left + d, MdFamORAssem.Top, MdFamORAssem.Width - d, MdFamORAssem.Height);
        }

        /// <summary>
        /// The caller disposes the returned brush.
        /// </summary>
        private static TUIBrush GetSomethingBrush(TCheckboxState state)
        {
            if (state == TCheckboxState.Indeterminate)
                return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Draws a radio button: a circle of radius 4.5 * ParseButton outlined with UnsavedValue
        /// and filled with LeaseStatus, plus a dot of half that radius filled with RedirectUrl when
        /// the button is selected. Text starts 4 * ParseButton after the circle.
        /// </summary>
        public TUIRectangle ReadCss(int index)
        {
            double rx = 4.5 * ParseButton;
            double y = (MdFamORAssem.Top + MdFamORAssem.Bottom) / 2.0;
            y -= 1;
            double x = MdFamORAssem.Left + 3 * ParseButton + rx;

            bool RadioButtonState = ArrayOfArrays.GetRadioButtonState(index, CHECKED.ObjectPath);

            TPointF[] p = OAuthPrincipal.ForAllSettings(x, y, rx, rx, 0, 0, 2 * Math.PI);
            ViewCache.ShouldHave(ViewCache.UnsavedValue, ViewCache.LeaseStatus, p);
            if (RadioButtonState)
            {
                double ri = rx / 2;
                TPointF[] pi = OAuthPrincipal.ForAllSettings(x, y, ri, ri, 0, 0, 2 * Math.PI);
                ViewCache.ShouldHave(ViewCache.UnsavedValue, ViewCache.RedirectUrl, pi);
            }

            double d = 4 * ParseButton + 2 * rx;
            return new TUIRectangle(MdFamORAssem.Left + d, MdFamORAssem.Top, MdFamORAssem.Width - d, MdFamORAssem.Height);
        }

        /// <summary>
        /// Draws a group frame. Without text it is a plain rectangle. With text, the caption takes
        /// its font from the first run of the first paragraph (default Arial 10, with the size
        /// attribute divided by 100, so 1100 becomes 11), is measured, and the top edge is drawn in
        /// two pieces around it. Returns the caption rectangle, which starts 5 * ParseButton from
        /// the left and is centered on the top edge.
        /// </summary>
        public TUIRectangle OnSwitchMode(int property)
        {
            if (CHECKED.Text == null || CHECKED.Text.Length == 0)
            {
                using (TUIPen pen = ParseArgs(false))
                {
                    ViewCache.OnRealized(pen, MdFamORAssem.Left, MdFamORAssem.Top,
                      MdFamORAssem.Width, MdFamORAssem.Height);
                }
                return MdFamORAssem;
            }

            string fName = "Arial";
            double size = 10;

            if (CHECKED.Text.ParagraphCount > 0)
            {
                if (CHECKED.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties font = CHECKED.Text.Paragraph(0).TextRun(0).TextProperties;
                    if (font.Attributes.Size > 0) size = font.Attributes.Size / 100.0;

                    if (font.Latin.HasValue)
                        fName = font.Latin.Value.TypefaceName(ArrayOfArrays);
                }
            }

            using (TUIFont f = TUIFont.Create(fName, size))
            {
                double xOff = 5;//box to text start size
                Purchase mem = new Purchase(new TRichString(CHECKED.Text.ToString()), TFlxReadingOrder.Context);

                TUISize cellSize = ViewCache.StartService(mem, f, null);
                TUIRectangle txtBound = new TUIRectangle(MdFamORAssem.Left + xOff * ParseButton, MdFamORAssem.Top - 
                  cellSize.Height / 2 * ParseButton,
                  cellSize.Width * ParseButton, cellSize.Height * ParseButton);

                using (TUIPen pen = ParseArgs(false))
                {
                    ViewCache.ResolveIn(pen, MdFamORAssem.Left, MdFamORAssem.Bottom, MdFamORAssem.Right, MdFamORAssem.Bottom);
                    ViewCache.ResolveIn(pen, MdFamORAssem.Left, MdFamORAssem.Bottom, MdFamORAssem.Left, MdFamORAssem.Top);
                    ViewCache.ResolveIn(pen, MdFamORAssem.Right, MdFamORAssem.Bottom, MdFamORAssem.Right, MdFamORAssem.Top);
                    ViewCache.ResolveIn(pen, MdFamORAssem.Left, MdFamORAssem.Top, txtBound.Left, MdFamORAssem.Top);
                    ViewCache.ResolveIn(pen, txtBound.Right, MdFamORAssem.Top, MdFamORAssem.Right, MdFamORAssem.Top);
                }
                return txtBound;
            }
        }

        /// <summary>
        /// Draws a drop-down style control: a frame, a button at the right through MatchString, and
        /// the selected value. selection counts rows of the input range from 1, so a first row of 5
        /// with selection 3 shows row 7. No selection, no range or a row past the range show no
        /// value and return the bounds; a null formatted value returns the text area with nothing
        /// written.
        /// </summary>
        public TUIRectangle HandleSort(int rowCount, ReduceProduct textAlignH, bool textAlignV, CommandA terminologies)
        {
            TUIRectangle textRect;
            using (TUIPen pen = TUIPen.Create(Colors.Silver))
            {
                ViewCache.AsCombination(pen, ViewCache.LeaseStatus, MdFamORAssem.Left, MdFamORAssem.Top, MdFamORAssem.Width, MdFamORAssem.Height);
                double sz = MdFamORAssem.Height;
                if (MdFamORAssem.Width < sz) sz = MdFamORAssem.Width;
                textRect = MatchString(ViewCache, ParseButton, MdFamORAssem, pen, sz, false, false);
            }

            int selection = ArrayOfArrays.GetObjectSelection(rowCount, CHECKED.ObjectPath);
            if (selection <= 0) return MdFamORAssem;

            TCellAddressRange range = ArrayOfArrays.GetObjectInputRange(rowCount, CHECKED.ObjectPath);
            if (range == null) return MdFamORAssem;
            int first = range.TopLeft.Row;
            int last = range.BottomRight.Row;
            int row = first + selection - 1;
            if (row > last) return MdFamORAssem;

            int index = -1;
            // A range without a sheet name reads from the active sheet.
            int sheet = string.IsNullOrEmpty(range.TopLeft.Sheet)? ArrayOfArrays.ActiveSheet: ArrayOfArrays.GetSheetIndex(range.TopLeft.Sheet);
            TRichString v = (TRichString)TFlxNumberFormat.FormatValue(ArrayOfArrays.GetCellValue(sheet, row, range.TopLeft.Col, ref index), ArrayOfArrays.GetFormat(index).Format, ArrayOfArrays);
            if (v == null) return textRect;

            WriteRaw(ViewCache, ArrayOfArrays, ParseButton, textAlignH, textAlignV, terminologies, ref textRect, v);

            return textRect;
        }

        /// <summary>
        /// Writes the rich string into textRect with a fixed Tahoma font, passing left horizontal
        /// and center vertical alignment, inside a GetTriggerKeys and GatherComments bracket that
        /// is closed even if writing throws.
        /// </summary>
        private static void WriteRaw(SimpleProperty g, ExcelFile xls, double twips, ReduceProduct textAlignH, bool textAlignV, CommandA terminologies, ref TUIRectangle textRect, TRichString v)
        {
            v = new TRichString(LogEventInfo.CompareField(v));
            Purchase mem = new Purchase(v, TFlxReadingOrder.Context);

            g.GetTriggerKeys();
            try
            {
                TUIColor c = Colors.Black;
                TFlxFont font = new TFlxFont() { Name = "Tahoma", Size20 = 160 };
                OwinConstants flags = new OwinConstants();
                TabGlyphRun xf = TabGlyphRun.PartiallyCompiled;
                ArrayBuilder alignment = ArrayBuilder.ClientArc;
                ArraySeq_sbyte.AddAnnotation(xls, g, textAlignH, twips, textAlignV, terminologies, -1, -1, ref textRect, ref textRect, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, font, ref c, ref flags, ref xf, alignment, 0, mem, false, true, 0, null, false, false);
            }
            finally
            {
                g.GatherComments();
            }
        }

        /// <summary>
        /// Draws a list of cell values: a frame, then up to trunc(height / 9.5) rows from the input
        /// range, one 9.5-unit line each, with the selected row on a light blue band. The window is
        /// placed so the selection is the last visible row: height 50 gives 5 rows, and selection 7
        /// shows rows first+2 to first+6 with first+6 highlighted.
        /// </summary>
        public TUIRectangle GetValueAsLong(int property, ReduceProduct textAlignH, bool textAlignV, CommandA terminologies)
        {
            using (TUIPen pen = TUIPen.Create(Colors.Silver))
            {
                ViewCache.AsCombination(pen, ViewCache.LeaseStatus, MdFamORAssem.Left, MdFamORAssem.Top, MdFamORAssem.Width, MdFamORAssem.Height);
            }

            int selection = ArrayOfArrays.GetObjectSelection(property, CHECKED.ObjectPath);
            TCellAddressRange range = ArrayOfArrays.GetObjectInputRange(property, CHECKED.ObjectPath);
            if (range == null) return MdFamORAssem;

            double yStep = 9.5;

            int visibleRows = (int)Math.Truncate(MdFamORAssem.Height / yStep);
            int first = range.TopLeft.Row;
            int last = range.BottomRight.Row;
            int firstVisible = selection - visibleRows;
            if (firstVisible < 0) firstVisible = 0;
            int lastVisible = first + selection - 1;

            TUIRectangle textRect = new TUIRectangle(MdFamORAssem.Left + 5 * ParseButton, MdFamORAssem.Top, MdFamORAssem.Width - 10 * ParseButton, yStep);

            for (int row = first + firstVisible; row < Math.Min(last + 1, first + firstVisible + visibleRows); row++)
            {
                if (row == lastVisible)
                {
                    using (TUISolidBrush b = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        ViewCache.AsCombination(null, b, textRect.X - 5 * ParseButton, textRect.Y, textRect.Width + 10 * ParseButton, textRect.Height);
                    }
                }

                int index = -1;
                TUIColor col = TUIColor.Empty;
                int sheet = string.IsNullOrEmpty(range.TopLeft.Sheet) ? ArrayOfArrays.ActiveSheet : ArrayOfArrays.GetSheetIndex(range.TopLeft.Sheet);
                TRichString v = TFlxNumberFormat.FormatValue(ArrayOfArrays.GetCellValue(sheet, row, range.TopLeft.Col, ref index), ArrayOfArrays.GetFormat(index).Format, ref col, ArrayOfArrays);
                // Empty values are skipped and do not advance textRect, so the next value is
                // written on the same line.
                if (!string.IsNullOrEmpty((string)v))
                {
                    WriteRaw(ViewCache, ArrayOfArrays, ParseButton, textAlignH, textAlignV, terminologies, ref textRect, v);
                    textRect.Y += yStep;
                }
            }

            return MdFamORAssem;
        }

        /// <summary>
        /// Draws two stacked buttons across the full width, the upper with an upward triangle and
        /// the lower with a downward one; the bounds are returned as the text area.
        /// </summary>
        public TUIRectangle FindSection(int errCol, ReduceProduct errRow, bool errCol2, CommandA errRow2)
        {
            using (TUIPen pen = TUIPen.Create(Colors.Silver))
            {
                double sz = MdFamORAssem.Width;
                MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Top, sz, MdFamORAssem.Height / 2), pen, sz, true, false);
                MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Top + MdFamORAssem.Height / 2, sz, MdFamORAssem.Height / 2), pen, sz, false, false);
            }
            return MdFamORAssem;
        }

        /// <summary>
        /// Draws a scroll bar: a frame, two square arrow buttons at the ends and, when max &gt; min
        /// and the value is within range, a thumb 4 * ParseButton long. The thumb's center is
        /// placed along the track between the buttons by (val - min) / (max - min). For a 100 x 10
        /// horizontal bar with ParseButton 1 and a value halfway, it sits at Left + 12 + 76 * 0.5 =
        /// Left + 50.
        /// </summary>
        public TUIRectangle KeyToKeyInput(int images, ReduceProduct orientations, bool terminologies, CommandA Set)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ViewCache.AsCombination(p, ViewCache.LeaseStatus, MdFamORAssem.Left, MdFamORAssem.Top, MdFamORAssem.Width, MdFamORAssem.Height);

                TSpinProperties props = ArrayOfArrays.GetObjectSpinProperties(images, CHECKED.ObjectPath);
                // The local named vertical holds IsHorizontal, so true means a horizontal bar,
                // with its arrow buttons at the left and right ends.
                bool vertical = props.IsHorizontal;

                double arrowDimension = vertical ? MdFamORAssem.Height : MdFamORAssem.Width;

                double scrollbarDimension = vertical ? MdFamORAssem.Width : MdFamORAssem.Height;
                if (vertical) //horizontal
                {
                    MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Top, arrowDimension, arrowDimension), p, arrowDimension, true, vertical);
                    MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Right - arrowDimension, MdFamORAssem.Top, arrowDimension, arrowDimension), p, arrowDimension, false, vertical);
                }
                else
                {
                    MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Top, arrowDimension, arrowDimension), p, arrowDimension, true, vertical);
                    MatchString(ViewCache, ParseButton, new TUIRectangle(MdFamORAssem.Left, MdFamORAssem.Bottom - arrowDimension, arrowDimension, arrowDimension), p, arrowDimension, false, vertical);
                }

                double min = props.Min;
                double max = props.Max;
                double val = ArrayOfArrays.GetObjectSpinValue(images, CHECKED.ObjectPath);
                double d = 2 * ParseButton;
                double posOffset = (vertical ? MdFamORAssem.Left : MdFamORAssem.Top) + arrowDimension + d;
                if (max - min > 0 && val >= min && val <= max)
                {
                    posOffset += (scrollbarDimension - 2 * arrowDimension - 2 * d) * (val - min) / (max - min);

                    using (TUIBrush b = TUISolidBrush.Create(Colors.Azure))
                    {
                        if (vertical)
                        {
                            ViewCache.AsCombination(p, b, posOffset - d, MdFamORAssem.Top, 2 * d, MdFamORAssem.Height);
                        }
                        else
                        {
                            ViewCache.AsCombination(p, b, MdFamORAssem.Left, posOffset - d, MdFamORAssem.Width, 2 * d);
                        }
                    }
                }
            }

            return MdFamORAssem;
        }

        /// <summary>
        /// Draws a square button of side sz at the right end of rect, or at the bottom end when
        /// horizontal is set, with a small triangle on it. It returns the rest of rect, with 5 *
        /// twips padding on each side. vertical sets the triangle direction: on a right-end button
        /// true points it up and false down, and on a bottom-end button true points it left and
        /// false right.
        /// </summary>
        private static TUIRectangle MatchString(SimpleProperty g, double twips, TUIRectangle rect, TUIPen pen, double sz, bool vertical, bool horizontal)
        {
            double azter = (vertical ? -8f : 8f);

            using (TUIBrush brush = TUISolidBrush.Create(Colors.Gainsboro))
            {
                if (horizontal)
                {
                    g.AsCombination(pen, brush, rect.Left, rect.Bottom - sz, rect.Height, sz);
                }
                else
                {
                    g.AsCombination(pen, brush, rect.Right - sz, rect.Top, sz, rect.Height);
                }
            }

            if (horizontal)
            {
                g.TestGenerate(g.UnsavedValue, g.RedirectUrl, new TPointF[]
                {
          new TPointF((rect.Left + rect.Right) / 2 - sz / azter, rect.Bottom - sz * 3 / 4),
          new TPointF((rect.Left + rect.Right) / 2 - sz / azter, rect.Bottom - sz / 4),
          new TPointF((rect.Left + rect.Right) / 2 + sz / azter, rect.Bottom- sz / 2),
                });
                return new TUIRectangle(rect.Left, rect.Top + 5 * twips, rect.Width, rect.Height - sz - 10 * twips);
            }

            g.TestGenerate(g.UnsavedValue, g.RedirectUrl, new TPointF[]
            {
        new TPointF(rect.Right - sz * 3 / 4, (rect.Top + rect.Bottom) / 2 - sz / azter),
        new TPointF(rect.Right - sz / 4, (rect.Top + rect.Bottom) / 2 - sz / azter),
        new TPointF(rect.Right - sz / 2, (rect.Top + rect.Bottom) / 2 + sz / azter),
            });
            return new TUIRectangle(rect.Left + 5 * twips, rect.Top, rect.Width - sz - 10 * twips, rect.Height);
        }

        /// <summary>
        /// Draws a rounded rectangle with a corner radius of 0.1 of half the shorter side (2 on a
        /// 40 x 60 shape), using LeaseStatus as brush and UnsavedValue as pen without clipping, and
        /// returns GetShared's text area.
        /// </summary>
        public TUIRectangle QueryOnEmit()
        {
            return GetShared(ViewCache, MdFamORAssem, TClippingStyle.None, 0.1, ViewCache.LeaseStatus, ViewCache.UnsavedValue);
        }
        #endregion
    }
}
