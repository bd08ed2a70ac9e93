/*
 * Draws spreadsheet drawing objects onto the OAuthPrincipal held in InnerIndent. It covers
 * embedded pictures with crop, colour mode and error tracing, line arrowheads, many preset
 * outlines, free-form geometry decoded from vertex, guide and segment byte blobs, and form
 * controls whose state is read through Input. The shape methods share one pattern: read adjust
 * values from Invisible.ShapeOptions (usually scaled against 21600), build points relative to the
 * Constant rectangle, pass them to CookieValue.MediaFeatures with Constant and Invisible, draw
 * with a brush from ForType and a pen from GetNavigator, then return a text rectangle adjusted by
 * CookieValue.OnDragEnter. Arrays handed to BetterFunction use a start point followed by triples
 * of two control points and an end point; RunStep2, ApplyBinding and OpenWriteAsync fill that
 * layout. Arrays handed to TestUnsetTwice are plain vertex lists. Brushes and pens created per
 * call are disposed by using blocks or finally clauses.
 */
using System;
using FlexCel;
using FlexCel.Core;
using FlexCel.Pdf;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// The base CookieValue supplies Invisible (a TShapeProperties), Constant (the TUIRectangle all
    /// geometry is measured from), InnerIndent (the OAuthPrincipal drawn on), Lighting (a
    /// TClippingStyle), Input (an ExcelFile), Resouces and MaxBlockNumber. Instance methods draw
    /// one shape each; static helpers build point arrays and can be reused without an instance.
    /// </summary>
    class MachineKeyUtil : CookieValue
    {
        /// <summary>
        /// Passes every argument to the base unchanged; this class adds no fields of its own.
        /// </summary>
        public MachineKeyUtil(OAuthPrincipal verb, ExcelFile file, TShapeProperties shape, Provenance row, TUIRectangle drawRect, double zoom, TClippingStyle clipMode)
           : base(verb, file, shape, row, drawRect, zoom, clipMode)
        { }

        /// <summary>
        /// Decodes the picture bytes in imageArray, applies crop and colour conversion, and hands
        /// the result to verb.Throws. Only ExternalException and FlexCelPdfException are caught;
        /// they are traced and swallowed, so the shape is rendered without its picture. Any other
        /// exception propagates to the caller.
        /// </summary>
        internal static void IsEqualTo(OAuthPrincipal verb, TCropArea crop, long transparentStart, int brightness, int contrast, int gamma, TUIColor drawColor, bool blackAndWhite, bool grayscale, TUIRectangle drawRect, MemoryStream imageArray)
        {
            // Rewound here too, so a caller that has just filled the stream does not have to reset
            // its position first.
            imageArray.Position = 0;
            // SignIn can return a rasterised replacement instead of the decoded image; the using
            // disposes whichever image it returned.
            using (TUIImage image = SignIn(imageArray, drawRect))
            {
                try
                {
                    bool validCrop = true;
                    // The default source rectangle is the whole image in its own pixel units, used
                    // when no side is cropped.
                    var cropRect = new TUIRectangle(0, 0, image.Width, image.Height);
                    // Crop offsets are computed only when at least one side is non-zero.
                    if (crop.CropFromLeft != 0 || crop.CropFromRight != 0 || crop.CropFromTop != 0 || crop.CropFromBottom != 0)
                    {
                        double imageHeight = image.Height;
                        // Crop amounts are in 1/65536 parts of the image size. With a
                        // 200-pixel-wide image and CropFromLeft 16384, cropLeft = 16384 * 200 /
                        // 65536 = 50 pixels.
                        double origHeight = imageHeight / 65536;
                        double imageWidth = image.Width;
                        double origWidth = imageWidth / 65536;

                        double cropLeft = crop.CropFromLeft * origWidth;
                        double cropTop = crop.CropFromTop * origHeight;
                        // Right and bottom crops are measured inward from the far edge, so
                        // cropRight and cropBottom are coordinates, not amounts.
                        double cropRight = imageWidth - crop.CropFromRight * origWidth;
                        double cropBottom = imageHeight - crop.CropFromBottom * origHeight;

                        // Crops that overlap make validCrop false, and then the picture is not
                        // drawn at all rather than drawn uncropped. For example, left and right
                        // crops of 40000 each on a 200-pixel image give cropLeft 122 and cropRight
                        // 78.
                        if (cropLeft > imageWidth) validCrop = false;
                        if (cropTop > imageHeight) validCrop = false;
                        if (cropRight < cropLeft) validCrop = false;
                        if (cropBottom < cropTop) validCrop = false;

                        cropRect = new TUIRectangle(cropLeft, cropTop, cropRight - cropLeft, cropBottom - cropTop);
                    }

                    // A crop that leaves exactly zero width or height is also skipped, so
                    // verb.Throws is never given an empty source rectangle.
                    if (validCrop && cropRect.Width > 0 && cropRect.Height > 0)
                    {
                        // img tracks the image actually drawn. The decoded image belongs to the
                        // outer using, so only converted copies are disposed by the finally below.
                        TUIImage img = image;
                        try
                        {
                            if (grayscale)
                            {
                                img = image.ConvertToGrayscale();
                                // Once the pixels have been converted, imageArray is cleared so
                                // verb.Throws is not handed the unconverted bytes alongside a
                                // converted image.
                                imageArray = null;
                            }

                            // When both flags are set, the bi-level conversion runs on the
                            // grayscale copy rather than on the decoded image.
                            if (blackAndWhite)
                            {
                                imageArray = null;
                                var previmg = img;
                                try
                                {
                                    img = img.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // The intermediate grayscale copy is disposed once
                                    // ConvertToBiLevel has returned or thrown. The decoded image
                                    // is excluded because the outer using still owns it.
                                    if (previmg != image)
                                        (previmg).Dispose();
                                }
                            }

                            // Transparency, brightness, contrast, gamma and draw colour pass
                            // through unchanged; this method only chooses the image, the source
                            // rectangle and whether the bytes are forwarded.
                            verb.Throws(img, drawRect, cropRect, transparentStart, brightness, contrast, gamma, drawColor, imageArray);
                        }
                        finally
                        {
                            // Disposing image here would dispose it a second time when the using
                            // block ends, so only a converted copy is released.
                            if (img != image)
                            {
                                img.Dispose();
                                img = null;
                            }
                        }
                    }
                }
                catch (System.Runtime.InteropServices.ExternalException ex)
                {
                    // The error object is built and recorded only when FlexCelTrace.VarianceToken
                    // is set. Either way the exception stops here.
                    if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new TRenderCorruptImageError(ex.Message)); //skip corrupt images.
                }
                catch (FlexCelPdfException ex)
                {
                    // Same handling for FlexCelPdfException, so a picture that fails in that layer
                    // is also skipped instead of aborting the whole render.
                    if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new TRenderCorruptImageError(ex.Message));
                }
            }
        }

        /// <summary>
        /// Decodes the stream. A metafile more than twice as wide or tall as drawRect is swapped
        /// for the result of RasterMetafile(drawRect); a bitmap is returned as decoded whatever its
        /// size. Example: drawRect 100x50 and a metafile 250x80 gives 250 &gt; 200, so it is
        /// rasterised.
        /// </summary>
        private static TUIImage SignIn(MemoryStream imageArray, TUIRectangle drawRect)
        {
            TUIImage result = TUIImage.FromStream(imageArray);

            try
            {
                // Images with a non-positive size skip the size test. IsEqualTo then builds an
                // empty crop rectangle and draws nothing.
                if (result.Width <= 0 || result.Height <= 0) return result;
                // Either dimension alone triggers the test; width and height are compared against
                // double the target separately.
                if (result.Width > drawRect.Width * 2 || result.Height > drawRect.Height * 2)
                {
                    if (result.IsMetafile)
                    {
                        try
                        {
                            return result.RasterMetafile(drawRect);
                        }
                        finally
                        {
                            // The decoded metafile is released whether RasterMetafile succeeds or
                            // throws. Setting result to null keeps the outer catch from disposing
                            // it again.
                            result.Dispose();
                            result = null;
                        }
                    }
                }
            }
            catch
            {
                // Any failure after decoding releases the image before rethrowing, so nothing is
                // leaked when the caller's using never receives it.
                if (result != null) result.Dispose();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Collects the four crop options into a TCropArea. An absent option leaves that side at
        /// the value new TCropArea() starts with, and each present one is cast to int from its
        /// OptionalList.
        /// </summary>
        private static TCropArea IsAjaxRequest(TShapeOptionList shapeOptions)
        {
            var result = new TCropArea();

            FoldingMargin mso;
            mso = shapeOptions[TShapeOption.cropFromRight];
            // The four lookups are independent, so the order in which the sides are read does not
            // matter.
            if (mso != null) result.CropFromRight = (int)mso.OptionalList;

            mso = shapeOptions[TShapeOption.cropFromTop];
            if (mso != null) result.CropFromTop = (int)mso.OptionalList;

            mso = shapeOptions[TShapeOption.cropFromLeft];
            if (mso != null) result.CropFromLeft = (int)mso.OptionalList;

            mso = shapeOptions[TShapeOption.cropFromBottom];
            if (mso != null) result.CropFromBottom = (int)mso.OptionalList;

            return result;
        }

        /// <summary>
        /// Draws a picture shape for imageIndex. It loads the image bytes into a memory stream,
        /// then draws fill, picture and border in that order so the border ends up on top. When
        /// MaxBlockNumber.Class is not 0 the else branch takes a reduced path. A
        /// FileNotFoundException anywhere in the body is traced and ends the drawing of this shape.
        /// </summary>
        internal void ContainsN(int imageIndex)
        {
            // GetImage fills imgType. It stays Unknown when no picture data was found, and then
            // the picture step is skipped while fill and border are still drawn.
            TXlsImgType imgType = TXlsImgType.Unknown;
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    // A FileNotFoundException raised here skips every later step, including fill
                    // and border, because the catch is outside the whole block.
                    Input.GetImage(imageIndex, Invisible.ObjectPath, ref imgType, ms, true);
                    ms.Position = 0;
                    // Both the pen and the brush may be null, and each drawing step below checks
                    // before use.
                    using (TUIPen pen = GetOnUnix(false))
                    {
                        using (TUIBrush brush = AddLocations(true))
                        {
                            // MaxBlockNumber.Class 0 selects the full rendering; other values take
                            // the reduced path in the else branch.
                            if (MaxBlockNumber.Class == 0)
                            {
                                // The fill covers the same Constant rectangle that the picture and
                                // border use.
                                if (brush != null) InnerIndent.CreateModel(brush, Constant);
                                // The defaults are what IsEqualTo forwards when a shape does not
                                // set them: transparent -1, brightness 0, contrast 65536 and gamma
                                // 0. pictureActive is read twice with trailing arguments 1 and 2;
                                // the first result becomes the blackAndWhite flag and the second
                                // the grayscale flag.
                                if (imgType != TXlsImgType.Unknown) IsEqualTo(InnerIndent, IsAjaxRequest(Invisible.ShapeOptions), Invisible.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, Invisible.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), Invisible.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Constant, ms);
                                // The border is drawn last so that it stays visible over the
                                // picture edges.
                                if (pen != null) InnerIndent.TryReadNull(pen, Constant.Left, Constant.Top, Constant.Width, Constant.Height);
                            }
                            else
                            {
                                // On this path a pen means only CreateModel runs with the brush,
                                // and the picture is drawn only when there is no pen.
                                if (pen != null) InnerIndent.CreateModel(brush, Constant);
                                else if (imgType != TXlsImgType.Unknown)
                                {
                                    // The picture's draw colour is Gray unless the brush is a
                                    // TUISolidBrush, whose colour is used; hatch or other brushes
                                    // fall back to Gray.
                                    TUIColor drawColor = Colors.Gray;
                                    TUISolidBrush sb = brush as TUISolidBrush;
                                    if (sb != null) drawColor = sb.Color;
                                    IsEqualTo(InnerIndent, IsAjaxRequest(Invisible.ShapeOptions), Invisible.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), Invisible.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), drawColor, Invisible.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), Invisible.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), Constant, ms);
                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException ex)
                {
                    //Can't find image... Just continue without image.
                    if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new TRenderErrorDrawingImageError(ex.Message));
                }
            }
        }

        /// <summary>
        /// Draws an oval arrowhead centred on (cx, cy) with radii rx and ry, filled with a brush
        /// made from the pen colour. Nothing is drawn without a pen, since the colour comes from
        /// it.
        /// </summary>
        private static void GetEmbedLevel(OAuthPrincipal verb, TUIPen pen, double cx, double cy, double rx, double ry)
        {
            // InternalLog takes a top-left corner plus radii, so the centre is shifted back by the
            // radii: centre (50,20) with radii 3 and 2 gives a box starting at (47,18).
            TPointF[] p = InternalLog(cx - rx, cy - ry, rx, ry);

            // The brush is created and disposed for this one call, so its lifetime never outlasts
            // the pen.
            if (pen != null)
                using (TUIBrush innerBrush = TUISolidBrush.Create(pen.Color))
                {
                    verb.MakeArray(pen, innerBrush, p);
                }
        }

        /// <summary>
        /// Draws one arrowhead whose tip or centre is (br, bb), oriented by the unit direction from
        /// (ar, ab) to (br, bb). alength and awidth come from AddBookmark. Styles other than Open
        /// are filled with the pen colour; Open is stroked.
        /// </summary>
        private static void RangeChanged(OAuthPrincipal verb, TUIPen pen, double ar, double ab, double br, double bb, TArrowStyle aStyle, double alength, double awidth, TClippingStyle clipMode)
        {
            // TArrowStyle.None returns before any geometry is computed.
            if (aStyle == TArrowStyle.None) return;


            // For a=(0,0) and b=(3,4), dist is 5 and the unit direction is (0.6, 0.8). Each
            // component is divided only when its own difference is non-zero, so coincident points
            // give (0,0) instead of a division by zero, and the head collapses onto the point.
            double dist = Math.Sqrt((br - ar) * (br - ar) + (bb - ab) * (bb - ab));
            double nbx = 0; if (br != ar) nbx = (br - ar) / dist;
            double nby = 0; if (bb != ab) nby = (bb - ab) / dist;

            // Oval heads ignore the direction; alength and awidth become the x and y radii around
            // the end point.
            if (aStyle == TArrowStyle.Oval)
            {
                GetEmbedLevel(verb, pen, br, bb, alength, awidth);
                return;
            }

            //Stealth and diamond have one more point.
            int n = 3; if (aStyle == TArrowStyle.Stealth || aStyle == TArrowStyle.Diamond) n = 4;
            // Triangles use three points and the other two styles four.
            TPointF[] arrowHead = new TPointF[n];


            if (aStyle == TArrowStyle.Diamond)
            {
                // The diamond is centred on the end point. Points 0 and 2 sit awidth to either
                // side along the perpendicular (nby, -nbx), and points 1 and 3 sit alength ahead
                // and behind along the line. With direction (1,0), end (10,0) and both sizes 2.8,
                // the points are (10,-2.8), (12.8,0), (10,2.8) and (7.2,0).
                arrowHead[0] = new TPointF(br + awidth * nby, bb - awidth * nbx);
                arrowHead[1] = new TPointF(br + alength * nbx, bb + alength * nby);
                arrowHead[2] = new TPointF(br - awidth * nby, bb + awidth * nbx);
                arrowHead[3] = new TPointF(br - alength * nbx, bb - alength * nby);
            }
            else
            {
                // Triangle heads put the tip (point 1) exactly on the end point and the two base
                // corners 2*alength back along the line, awidth to each side. With direction
                // (1,0), end (10,0), alength 2.8 and awidth 1.8, the corners are (4.4,-1.8) and
                // (4.4,1.8).
                arrowHead[0] = new TPointF(br - 2 * alength * nbx + awidth * nby, bb - 2 * alength * nby - awidth * nbx);
                arrowHead[1] = new TPointF(br, bb);
                arrowHead[2] = new TPointF(br - 2 * alength * nbx - awidth * nby, bb - 2 * alength * nby + awidth * nbx);
            }
            if (aStyle == TArrowStyle.Stealth)
            {
                // Stealth adds a fourth point on the line, 2/3 of alength back from the tip, which
                // notches the base. In the example above it is (8.133, 0), and the polygon runs
                // corner, tip, corner, notch.
                arrowHead[3] = new TPointF(br - nbx * alength * 2 / 3.0, bb - nby * alength * 2 / 3.0);
            }

            // Open heads are stroked only when clipMode is None, so clipping passes leave them
            // out. Filled styles are drawn in every clipping mode, but only when a pen exists.
            if (aStyle == TArrowStyle.Open)
            {
                if (clipMode == TClippingStyle.None) verb.NestedParens(pen, arrowHead);
            }
            else
            {
                if (pen != null) using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
                    {
                        verb.ReallyFindType(pen, brush, arrowHead);
                    }
            }

        }

        /// <summary>
        /// Draws a plain rectangle: the fill goes through ToMont with the clipping mode, and the
        /// outline is drawn only when not clipping. Unlike the shape methods that return a text
        /// rectangle, it returns nothing.
        /// </summary>
        internal void LayerPop()
        {
            using (TUIBrush fillBrush = ForType())
            {
                // A null brush means no fill, so only the outline step can draw.
                if (fillBrush != null) 
                    InnerIndent.ToMont(fillBrush, Constant, Lighting);
            }

            using (TUIPen outlinePen = GetNavigator())
            {
                // The outline is skipped in every clipping mode so that clip passes do not stroke.
                if (outlinePen != null && Lighting == TClippingStyle.None)
                    InnerIndent.TryReadNull(outlinePen, Constant.X, Constant.Y, Constant.Width, Constant.Height);
            }

        }



        /// <summary>
        /// Writes one quarter-ellipse Bézier segment starting at bezier[auxIndex - 1]: control
        /// points at auxIndex and auxIndex+1, end point at auxIndex+2, moving adjx horizontally and
        /// adjy vertically. quadrant 1 moves +x,+y; 2 moves -x,+y; 3 moves -x,-y; 0 moves +x,-y.
        /// The array needs a valid point at auxIndex-1 and room up to auxIndex+2.
        /// </summary>
        private static void RunStep2(TPointF[] bezier, int auxIndex, double adjx, double adjy, int quadrant)
        {
            // xDir and yDir give the sign of the move. auxDir sets which axis the tangent follows:
            // quadrants 1 and 3 leave horizontally and arrive vertically, quadrants 0 and 2 the
            // reverse. Calls in the order 1,2,3,0 therefore join smoothly and trace clockwise on a
            // y-down surface.
            int xDir = quadrant <= 1 ? 1 : -1;
            int yDir = quadrant == 0 || quadrant == 3 ? 1 : -1;
            int auxDir = quadrant == 1 || quadrant == 3 ? 0 : 1;

            // k sets how far each control point sits from its end along the tangent: with adjx 10,
            // a quadrant-1 step puts the first control point 5.541 to the right of the start.
            const double k = 0.5541;
            double kx = -yDir * k * adjx;
            double ky = -xDir * k * adjy;
            // The end point is computed first because the second control point is offset from it.
            bezier[auxIndex + 2] = new TPointF(bezier[auxIndex - 1].X + xDir * adjx, bezier[auxIndex - 1].Y - yDir * adjy);
            // Start (10,0), adjx 10, adjy 5, quadrant 1: the end is (20,5), the first control
            // point is (15.541,0) and the second is (20,2.2295).
            bezier[auxIndex] = new TPointF(bezier[auxIndex - 1].X + kx * (1 - auxDir), bezier[auxIndex - 1].Y + ky * auxDir);
            // With auxDir 0 this control point moves only in y; with auxDir 1 only in x. This
            // mirrors the first control point so each end keeps its tangent.
            bezier[auxIndex + 1] = new TPointF(bezier[auxIndex + 2].X + kx * auxDir, bezier[auxIndex + 2].Y + ky * (1 - auxDir));
        }

        /// <summary>
        /// Builds a closed ellipse as 13 points (start plus four triples) inside the box with
        /// top-left (x, y) and radii cx, cy. It starts at the top centre and runs the quadrants
        /// clockwise back to the start. With x=0, y=0, cx=10, cy=5 the end points are (20,5),
        /// (10,10), (0,5) and (10,0).
        /// </summary>
        private static TPointF[] InternalLog(double x, double y, double cx, double cy)
        {
            TPointF[] bezier = new TPointF[13];
            // The start sits at the top centre, where the quadrant-1 step expects a horizontal
            // tangent.
            bezier[0] = new TPointF(x + cx, y);

            // The indices 1, 4, 7 and 10 step by three because each call fills exactly one triple.
            RunStep2(bezier, 1, cx, cy, 1);
            RunStep2(bezier, 4, cx, cy, 2);
            RunStep2(bezier, 7, cx, cy, 3);
            RunStep2(bezier, 10, cx, cy, 0);
            return bezier;
        }

        /// <summary>
        /// Appends a straight run as a Bézier triple: the previous end repeated as the first
        /// control point, then the new point twice. Straight edges can therefore share a point list
        /// with curves. ret must already hold at least one point.
        /// </summary>
        private static void OpenWriteAsync(System.Collections.Generic.List<TPointF> ret, double x, double y)
        {
            // The control point is read from the list before anything is added, so it is the
            // previous end point.
            ret.Add(ret[ret.Count - 1]);
            ret.Add(new TPointF(x, y));
            ret.Add(ret[ret.Count - 1]);
        }

        /// <summary>
        /// Corner helper for callouts that uses the same radius prevAdj horizontally and
        /// vertically.
        /// </summary>
        private static void TestBsonDouble(System.Collections.Generic.List<TPointF> ret, double x, double y, double prevAdj, int quadrant)
        {
            CreateEvent(ret, x, y, prevAdj, prevAdj, quadrant);
        }

        /// <summary>
        /// Appends the straight edge leading into a corner and, when both radii are positive, the
        /// rounded corner itself. quadrant 1 stops adjx left of (x, y), 2 stops adjy above, 3 stops
        /// adjx right and 0 stops adjy below. The arc then ends on the next edge: for a top-right
        /// corner at (100,0) with radius 5 the edge ends at (95,0) and the arc at (100,5).
        /// </summary>
        private static void CreateEvent(System.Collections.Generic.List<TPointF> ret, double x, double y, double adjx, double adjy, int quadrant)
        {
            // Only one of xDir and yDir is non-zero for a given quadrant, so the straight run
            // shortens along the edge being travelled.
            int xDir = quadrant == 1 ? -1 : quadrant == 3 ? 1 : 0;
            int yDir = quadrant == 0 ? 1 : quadrant == 2 ? -1 : 0;

            // This straight run is added even when the radius is 0.
            OpenWriteAsync(ret, x + xDir * adjx, y + yDir * adjy);

            // With a zero radius, for example d = 0 in ReadAllTags when drawSign is false, only
            // the straight run is added and the corner is sharp.
            if (adjx > 0 && adjy > 0)
            {

                // A scratch four-point array lets RunStep2 use its usual index-1 start; only the
                // three new points are copied back into the list.
                TPointF[] q = new TPointF[4];
                q[0] = ret[ret.Count - 1];


                RunStep2(q, 1, adjx, adjy, quadrant);

                for (int i = 1; i < q.Length; i++)
                {
                    ret.Add(q[i]);
                }
            }
        }

        /// <summary>
        /// ApplyBinding with equal horizontal and vertical corner radius.
        /// </summary>
        private static void SetArguments(TPointF[] rect, int initialVal, double adj, int quadrant, double xaux, double yaux)
        {
            ApplyBinding(rect, initialVal, adj, adj, quadrant, xaux, yaux);
        }

        /// <summary>
        /// Writes six points at initialVal through initialVal+5. The first three are a straight run
        /// of (xaux, yaux) from rect[initialVal-1], with control points on its two ends; the last
        /// three are a RunStep2 quarter arc with radii adj and adj2. Four calls at 1, 7, 13 and 19
        /// after a start point fill a 25-point closed outline.
        /// </summary>
        private static void ApplyBinding(TPointF[] rect, int initialVal, double adj, double adj2, int quadrant, double xaux, double yaux)
        {
            // Putting the control points on the segment ends keeps the straight run straight
            // inside the Bézier path.
            rect[initialVal] = rect[initialVal - 1];
            rect[initialVal + 1] = new TPointF(rect[initialVal - 1].X + xaux, rect[initialVal - 1].Y + yaux);
            rect[initialVal + 2] = rect[initialVal + 1];
            // The arc begins where the straight run ended, since rect[initialVal+2] is its start.
            RunStep2(rect, initialVal + 3, adj, adj2, quadrant);
        }

        /// <summary>
        /// Rounded rectangle whose corner radius comes from adjustValue (default 3424) divided by
        /// 10800. Geometry and text rectangle come from EnumConstant with the current fill, pen and
        /// clipping mode.
        /// </summary>
        internal TUIRectangle AllocConsole()
        {
            // AsSignedLong lets negative adjust values through unchanged; they reach EnumConstant
            // as a negative adj.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    return EnumConstant(InnerIndent, Constant, Lighting, adj, fillBrush, outlinePen);
                }
            }
        }
        /// <summary>
        /// Draws a rounded rectangle clockwise, starting where the top edge leaves the top-left
        /// corner, and returns the rectangle inset by r/3 on each side. r = min(width, height) / 2
        /// * adj: for 100x60 and adj 0.5, r is 15, the inset is 5 and the text area is 90x50.
        /// </summary>
        public static TUIRectangle EnumConstant(OAuthPrincipal verb, TUIRectangle shapeRect, TClippingStyle clipMode, double adj, TUIBrush fillBrush, TUIPen outlinePen)
        {
            // adj 0 gives r 0, so the arcs collapse and the corners are square.
            double r = Math.Min(shapeRect.Width, shapeRect.Height) / 2 * (adj);
            // 25 points = start + four ApplyBinding blocks of six.
            TPointF[] bezier = new TPointF[25];
            // The start lies r to the right of the top-left corner, where the top straight run
            // begins.
            bezier[0] = new TPointF(shapeRect.X + r, shapeRect.Y);
            SetArguments(bezier, 1, r, 1, shapeRect.Width - 2 * r, 0);
            SetArguments(bezier, 7, r, 2, 0, shapeRect.Height - 2 * r);
            SetArguments(bezier, 13, r, 3, -(shapeRect.Width - 2 * r), 0);
            SetArguments(bezier, 19, r, 0, 0, -(shapeRect.Height - 2 * r));

            // The pen is passed before the brush here, matching the BetterFunction parameter order
            // used elsewhere.
            verb.BetterFunction(outlinePen, fillBrush, bezier, clipMode);

            // The text inset is r/3 rather than r, so text may overlap the corner arcs slightly.
            return new TUIRectangle(shapeRect.X + (r / 3), shapeRect.Y + (r / 3), shapeRect.Width - 2 * r / 3, shapeRect.Height - 2 * r / 3);
        }

        /// <summary>
        /// Triangle with its apex on the top edge; see BindInt.
        /// </summary>
        internal void CalculateSizes(double innerX)
        {
            BindInt(innerX, false);
        }

        /// <summary>
        /// Draws a triangle with its apex innerX from the start edge on one horizontal edge and its
        /// base along the other. 'bottom' holds the apex row and 'top' the base row: with no flip
        /// and bottomUp false they are Constant.Top and Constant.Bottom. FlipV or bottomUp, but not
        /// both because of the XOR, moves the apex to Constant.Bottom.
        /// </summary>
        internal void BindInt(double innerX, bool bottomUp)
        {
            TPointF[] rect = new TPointF[3];
            // Flips are applied here by swapping edges, and the points are not passed through
            // MediaFeatures afterwards.
            double left = Invisible.FlipH ? Constant.Right : Constant.Left;
            double right = Invisible.FlipH ? Constant.Left : Constant.Right;
            // FlipV and bottomUp cancel each other out, so a flipped triangle drawn bottom-up has
            // its apex on the top edge.
            double bottom = Invisible.FlipV ^ bottomUp ? Constant.Bottom : Constant.Top;
            double top = Invisible.FlipV ^ bottomUp ? Constant.Top : Constant.Bottom;

            // Under FlipH the start edge is the right one, so the offset is negated to stay
            // inside. For a 100-wide shape at X=0 with innerX 30, the apex lands at x=70.
            double xVar = Invisible.FlipH ? -innerX : innerX;

            // Point order is apex, then the two base corners from left to right.
            rect[0] = new TPointF(left + xVar, bottom);
            rect[1] = new TPointF(left, top);
            rect[2] = new TPointF(right, top);

            using (TUIBrush fill = ForType())
            {
                using (TUIPen outline = GetNavigator())
                {
                    // The points go through TestUnsetTwice as a plain three-vertex polygon.
                    InnerIndent.TestUnsetTwice(outline, fill, rect, Lighting);
                }
            }
        }

        /// <summary>
        /// Triangle with a movable apex: adjustValue / 21600 (default 10800, so 0.5) is the apex
        /// position as a fraction of the width. Returns a text rectangle that shifts with the apex.
        /// </summary>
        internal TUIRectangle GetVarNames()
        {
            // Dividing by 21600.0 keeps the ratio fractional; integer division would round it to
            // 0.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double innerX = Constant.Width * adj;
            CalculateSizes(innerX);


            // The text box moves by half of how far the apex is off centre. For a 100x90 shape at
            // the default, x = 27.4, y = 45, width 45.2 and height 30.
            TUIRectangle ret = new TUIRectangle(Constant.Left + (adj - 0.5) * Constant.Width / 2 + Constant.Width / 3.65, Constant.Top + Constant.Height / 2, Constant.Width * 0.452054794520548, Constant.Height * 1 / 3.0);
            // OnDragEnter receives the rectangle by reference and may change it before it is
            // returned.
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Right triangle: innerX 0 puts the apex on the top-left corner and the base along the
        /// bottom edge.
        /// </summary>
        internal TUIRectangle Grouping1()
        {
            // Apex and the left base corner share an x, which gives the vertical side.
            CalculateSizes(0);

            // For a 100x100 shape the text box is x 12.5, y 58, size 45x32.5, in the lower-left
            // part of the triangle.
            TUIRectangle ret = new TUIRectangle(Constant.Left + Constant.Width / 8, Constant.Top + Constant.Height * 0.58, Constant.Width * 0.45, Constant.Height * 0.325);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Ellipse filling Constant, drawn as a Bézier path with the shape's fill and outline.
        /// </summary>
        internal TUIRectangle FullDelegate()
        {
            var outerRadius = Constant.Width / 2;
            var innerRadius = Constant.Height / 2;

            var p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);

            using (var fillBrush = ForType())
            {
                using (var outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text rectangle is inset by a third of each radius: for 120x60 that is 20 and 10,
            // giving 80x40.
            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// Arrow-length lookup; it uses the same scale as the width lookup.
        /// </summary>
        private static double GetScopeProps(long l)
        {
            return AddBookmark(l);
        }

        /// <summary>
        /// Maps an arrowhead size option to a distance: 0 gives 1.8, 2 gives 4.2, and 1 or any
        /// other value gives 2.8. The same scale serves both length and width.
        /// </summary>
        private static double AddBookmark(long l)
        {
            double alength = 2.8;
            if (l == 0) alength = 1.8;
            else if (l == 2) alength = 4.2;
            return alength;
        }

        /// <summary>
        /// Arrowheads for the straight line from (shapeX, shapeY) to (shapeRight, shapeBottom). The
        /// end arrow's tip is on the second point, oriented from the first, and the start arrow's
        /// tip is on the first point, oriented from the second.
        /// </summary>
        internal static void RunProcess(OAuthPrincipal verb, TUIPen pen, TShapeProperties shape, double shapeX, double shapeY, double shapeRight, double shapeBottom, TClippingStyle clipMode)
        {
            // The argument order follows IsEquals: the end pair, then the start pair, each as
            // (reference point, tip).
            IsEquals(verb, pen, shape, shapeX, shapeY, shapeRight, shapeBottom, shapeRight, shapeBottom, shapeX, shapeY, clipMode);
        }

        /// <summary>
        /// Arrowheads for a point list. The start arrow's tip is the first point, oriented from the
        /// first later point that differs from it. The end arrow's tip is the last point, oriented
        /// from the last earlier point that differs from it. Fewer than two points draw nothing.
        /// </summary>
        internal static void AddMembers(OAuthPrincipal verb, TUIPen pen, TShapeProperties shape, TPointF[] otherPoinst, TClippingStyle clipMode)
        {
            int n = otherPoinst.Length;
            // One point has no direction, so nothing is drawn.
            if (n < 2) return;
            // Points equal to the tip are skipped, because repeated points such as those
            // OpenWriteAsync writes would give a zero direction. For points A, A, B the start
            // reference becomes B.
            int firstValid = 1;
            while (firstValid < n - 1 && otherPoinst[firstValid] == otherPoinst[0]) firstValid++;
            // The loop stops at index 0, so if every point is the same both references equal the
            // tip and RangeChanged collapses the head onto it.
            int lastValid = n - 1;
            while (lastValid > 0 && otherPoinst[lastValid] == otherPoinst[n - 1]) lastValid--;

            // Start and end are matched to IsEquals' parameter order: end reference, end tip,
            // start reference, start tip.
            IsEquals(verb, pen, shape, otherPoinst[lastValid].X, otherPoinst[lastValid].Y, otherPoinst[n - 1].X, otherPoinst[n - 1].Y, otherPoinst[firstValid].X, otherPoinst[firstValid].Y, otherPoinst[0].X, otherPoinst[0].Y, clipMode);

        }
        /// <summary>
        /// Reads the start and end arrowhead styles and sizes from the shape options and draws each
        /// one that is not None. (br, bb) is the point before the end tip (brAux, bbAux); (ar, ab)
        /// is the point before the start tip (arAux, abAux).
        /// </summary>
        internal static void IsEquals(OAuthPrincipal verb, TUIPen pen, TShapeProperties shape, double br, double bb, double brAux, double bbAux, double ar, double ab, double arAux, double abAux, TClippingStyle clipMode)
        {
            // An absent option reads as 0 and is cast to TArrowStyle.
            TArrowStyle aStyle = (TArrowStyle)shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);

            if (aStyle != TArrowStyle.None)
            {
                // Length and width default to option value 1, which AddBookmark turns into 2.8.
                long l = shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                double alength = GetScopeProps(l);

                l = shape.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                double awidth = AddBookmark(l);

                // RangeChanged puts the head at its second point, so the start tip is passed
                // second.
                RangeChanged(verb, pen, ar, ab, arAux, abAux, aStyle, alength, awidth, clipMode);
            }

            aStyle = (TArrowStyle)shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

            if (aStyle != TArrowStyle.None)
            {
                long l = shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                double alength = GetScopeProps(l);

                l = shape.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                double awidth = AddBookmark(l);

                // End arrow: reference (br, bb), tip (brAux, bbAux).
                RangeChanged(verb, pen, br, bb, brAux, bbAux, aStyle, alength, awidth, clipMode);
            }
        }

        /// <summary>
        /// Straight line shape drawn corner to corner, swapping ends for each flip. For a shape
        /// from (0,0) to (100,50), FlipH gives the line (100,0) to (0,50). Returns Constant
        /// unchanged as its text area.
        /// </summary>
        internal TUIRectangle GetBody()
        {
            // Flips are handled by swapping coordinates instead of through MediaFeatures, because
            // a line needs only its two end points.
            double left = Invisible.FlipH ? Constant.Right : Constant.Left;
            double right = Invisible.FlipH ? Constant.Left : Constant.Right;
            double top = Invisible.FlipV ? Constant.Bottom : Constant.Top;
            double bottom = Invisible.FlipV ? Constant.Top : Constant.Bottom;

            using (TUIPen outlinePen = GetNavigator())
            {

                // The line is stroked only when not clipping, while arrowheads are still
                // requested. RangeChanged itself leaves Open heads out when clipping.
                if (Lighting == TClippingStyle.None)
                    InnerIndent.WindowClosing(outlinePen, left, top, right, bottom);

                // The arrowheads use the same flipped end points, so they stay on the drawn line.
                RunProcess(InnerIndent, outlinePen, Invisible, left, top, right, bottom, Lighting);
            }
            // The full shape rectangle is returned as the text area.
            return Constant;

        }

        /// <summary>
        /// Diamond with its corners at the midpoints of the four edges. Text goes in the central
        /// half-size rectangle.
        /// </summary>
        internal TUIRectangle Route6()
        {
            TPointF[] p = new TPointF[4];
            p[0] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top + Constant.Height / 2);
            p[2] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Bottom);
            p[3] = new TPointF(Constant.Left, Constant.Top + Constant.Height / 2);
            // Flip adjustment happens after the points are built, and the drawing calls below use
            // the adjusted points.
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text box is the middle quarter of the area: for 100x60, x 25, y 15, size 50x30.
            var ret = new TUIRectangle(Constant.Left + Constant.Width / 4, Constant.Top + Constant.Height / 4, Constant.Width / 2, Constant.Height / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Parallelogram: the top edge is shifted right by adjx and the bottom edge shifted left by
        /// the same amount. def is the default adjust value when the option is absent.
        /// </summary>
        internal TUIRectangle JobUnscheduled(long def)
        {

            // adjx is adjust / 21600 of the width: def 5400 on a 100-wide shape gives 25.
            double adjx = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, def) * Constant.Width / 21600;

            TPointF[] p = new TPointF[4];
            // Opposite edges are offset in opposite directions, so the slanted sides are parallel.
            p[0] = new TPointF(Constant.Left + adjx, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top);
            p[2] = new TPointF(Constant.Right - adjx, Constant.Bottom);
            p[3] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text spans the band between the slanted sides at their narrowest, from Left+adjx
            // with width minus 2*adjx.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx, Constant.Top, Constant.Width - 2 * adjx, Constant.Height);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Trapezoid with a full-width top edge and a bottom edge inset by adjx on both sides; il1
        /// is the default adjust value.
        /// </summary>
        internal TUIRectangle NullableType(long il1, bool nullableType)
        {

            // With adjust 5400 on a 100-wide shape, the bottom edge runs from 25 to 75.
            double adjx = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, il1) * Constant.Width / 21600;

            TPointF[] p = new TPointF[4];
            p[0] = new TPointF(Constant.Left, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top);
            p[2] = new TPointF(Constant.Right - adjx, Constant.Bottom);
            p[3] = new TPointF(Constant.Left + adjx, Constant.Bottom);

            CookieValue.MediaFeatures(ref p, Constant, Invisible);
            // When nullableType is true, the points pass through CookieValue.TestEditAlpha as well
            // before drawing.
            if (nullableType) CookieValue.TestEditAlpha(ref p, Constant);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx, Constant.Top, Constant.Width - 2 * adjx, Constant.Height);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Octagon with corners cut by adj along both axes. Text goes in the rectangle inset by
        /// adj/2.
        /// </summary>
        internal TUIRectangle GetProjection()
        {

            // The cut is measured against the shorter side, so both axes get the same cut and the
            // slanted edges stay at 45 degrees.
            var h = Math.Min(Constant.Width, Constant.Height);
            // With the default 6171 on a 200x100 shape, adj = 6171 * 100 / 21600, about 28.6.
            var adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * h / 21600;

            TPointF[] p = new TPointF[8];
            p[0] = new TPointF(Constant.Left + adj, Constant.Top);
            p[1] = new TPointF(Constant.Right - adj, Constant.Top);
            p[2] = new TPointF(Constant.Right, Constant.Top + adj);
            p[3] = new TPointF(Constant.Right, Constant.Bottom - adj);
            p[4] = new TPointF(Constant.Right - adj, Constant.Bottom);
            p[5] = new TPointF(Constant.Left + adj, Constant.Bottom);
            p[6] = new TPointF(Constant.Left, Constant.Bottom - adj);
            p[7] = new TPointF(Constant.Left, Constant.Top + adj);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The inset is half the cut, so text corners may touch the slanted edges.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adj / 2, Constant.Top + adj / 2, Constant.Width - adj, Constant.Height - adj);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Hexagon with points at mid-height on the left and right and top and bottom edges inset
        /// by adjx. def is the default adjust value.
        /// </summary>
        internal TUIRectangle CodeFor(long def)
        {
            // Only the width sets adjx, so a tall shape keeps the same horizontal point depth.
            double adjx = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, def) * Constant.Width / 21600;

            TPointF[] p = new TPointF[6];
            p[0] = new TPointF(Constant.Left + adjx, Constant.Top);
            p[1] = new TPointF(Constant.Right - adjx, Constant.Top);
            p[2] = new TPointF(Constant.Right, Constant.Top + Constant.Height / 2);
            p[3] = new TPointF(Constant.Right - adjx, Constant.Bottom);
            p[4] = new TPointF(Constant.Left + adjx, Constant.Bottom);
            p[5] = new TPointF(Constant.Left, Constant.Top + Constant.Height / 2);

            CookieValue.MediaFeatures(ref p, Constant, Invisible);
            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text rectangle is inset by adjx/2 vertically as well, even though adjx was
            // derived from the width.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx / 2, Constant.Top + adjx / 2, Constant.Width - adjx, Constant.Height - adjx);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }
        /// <summary>
        /// Regular-looking pentagon with fixed proportions; it reads no adjust value.
        /// </summary>
        internal TUIRectangle GetItem()
        {

            // The shoulder corners sit 3/8 down, and the bottom corners 6/31 of the width in from
            // each side.
            double adjy = Constant.Height * 3d / 8d;
            double adjx = Constant.Width * 6 / 31;

            TPointF[] p = new TPointF[5];
            p[0] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top + adjy);
            p[2] = new TPointF(Constant.Right - adjx, Constant.Bottom);
            p[3] = new TPointF(Constant.Left + adjx, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Top + adjy);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text starts 2/3 of the way to the shoulders and runs to the bottom: for 100x80,
            // y 20, height 60, x 19.4, width 61.3.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx, Constant.Top + adjy * 2 / 3, Constant.Width - 2 * adjx, Constant.Height - adjy * 2 / 3);

            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Plus sign as a 12-vertex polygon whose arm thickness comes from adj. Text goes in the
        /// central square where the arms cross.
        /// </summary>
        internal TUIRectangle GetJson()
        {

            var h = Math.Min(Constant.Width, Constant.Height);
            // adj is measured against the shorter side; for 100x100 at the default it is 25, so
            // the arms are 50 thick.
            var adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * h / 21600;

            TPointF[] p = new TPointF[12];
            p[0] = new TPointF(Constant.Left + adj, Constant.Top);
            p[1] = new TPointF(Constant.Right - adj, Constant.Top);
            p[2] = new TPointF(Constant.Right - adj, Constant.Top + adj);
            p[3] = new TPointF(Constant.Right, Constant.Top + adj);
            p[4] = new TPointF(Constant.Right, Constant.Bottom - adj);
            p[5] = new TPointF(Constant.Right - adj, Constant.Bottom - adj);
            p[6] = new TPointF(Constant.Right - adj, Constant.Bottom);
            p[7] = new TPointF(Constant.Left + adj, Constant.Bottom);
            p[8] = new TPointF(Constant.Left + adj, Constant.Bottom - adj);
            p[9] = new TPointF(Constant.Left, Constant.Bottom - adj);
            p[10] = new TPointF(Constant.Left, Constant.Top + adj);
            p[11] = new TPointF(Constant.Left + adj, Constant.Top + adj);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text rectangle is the crossing square, inset adj on all sides.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adj, Constant.Top + adj, Constant.Width - 2 * adj, Constant.Height - 2 * adj);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Cylinder: a body with elliptical top and bottom caps of height adjy, plus the near half
        /// of the top cap drawn as a separate open curve. Text goes below the top cap.
        /// </summary>
        internal TUIRectangle UseNancy()
        {

            // adjy is the full cap height; the arcs use adjy/2 as their vertical radius.
            double adjy = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Constant.Height / 21600;

            TPointF[] bezierPoints = new TPointF[19];

            // The outline starts on the left side just above the bottom cap and runs up.
            bezierPoints[0] = new TPointF(Constant.X, Constant.Bottom - adjy / 2);


            // 19 points = start + 6 + 3 + 6 + 3. Each ApplyBinding adds a side run and an arc; the
            // quadrant 0 then 1 arcs form the back of the top cap from the left to the right side.
            ApplyBinding(bezierPoints, 1, Constant.Width / 2, adjy / 2, 0, 0, -(Constant.Height - adjy));
            // Quadrant 1 finishes the top cap at (Right, Top + adjy/2).
            RunStep2(bezierPoints, 7, Constant.Width / 2, adjy / 2, 1);
            // The right side runs down, then quadrant 2 starts the front of the bottom cap.
            ApplyBinding(bezierPoints, 10, Constant.Width / 2, adjy / 2, 2, 0, Constant.Height - adjy);
            RunStep2(bezierPoints, 16, Constant.Width / 2, adjy / 2, 3);
            CookieValue.MediaFeatures(ref bezierPoints, Constant, Invisible);


            // The second curve starts on the right side of the top cap, and quadrants 2 and 3 draw
            // its front half down and back up to the left side.
            TPointF[] p2 = new TPointF[7];
            p2[0] = new TPointF(Constant.Right, Constant.Top + adjy / 2);
            RunStep2(p2, 1, Constant.Width / 2, adjy / 2, 2);
            RunStep2(p2, 4, Constant.Width / 2, adjy / 2, 3);
            CookieValue.MediaFeatures(ref p2, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, bezierPoints, Lighting);

                    // This curve is drawn with a null brush and only when HasColumn, given whether
                    // a fill exists, returns true; it adds a stroke over the filled body.
                    if (HasColumn(fillBrush != null)) InnerIndent.BetterFunction(outlinePen, null, p2, Lighting);
                }
            }

            // Text starts a full cap height down and is shorter by 1.5 * adjy to stay clear of
            // both caps.
            TUIRectangle ret = new TUIRectangle(Constant.Left, Constant.Top + adjy, Constant.Width, Constant.Height - adjy * 3 / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }


        /// <summary>
        /// Shades one colour channel for 3-D faces. Mode 2 is round(101.49 + 0.6047v), 1 is ceil(v
        /// + 50 - v/5), -1 is round(0.1113 + 0.8031v), -2 is round(-0.1184 + 0.6v); other modes
        /// return v unchanged. Results are clamped to 0..255. For v = 200: mode 2 gives 222, mode 1
        /// gives 210, mode -1 gives 161 and mode -2 gives 120.
        /// </summary>
        internal static int Test2x2x0(int orig, int prevmode)
        {
            int ret = orig;
            // Modes not listed fall through the switch and only go through the clamp.
            switch (prevmode)
            {
                case 2:
                    ret = (int)Math.Round(101.49 + (double)orig * 0.6047);
                    break;

                case 1:
                    ret = (int)Math.Ceiling((double)orig + 50 - (double)orig / 5);
                    break;

                case -1:
                    ret = (int)Math.Round(0.1113 + (double)orig * 0.8031);
                    break;

                case -2:
                    ret = (int)Math.Round(-0.1184 + (double)orig * 0.6);
                    break;
            }
            // The clamp matters for mode 2 at v = 255, which computes 256.
            if (ret > 255) return 255;
            if (ret < 0) return 0;
            return ret;
        }

        /// <summary>
        /// ReloadLoaded with the fixed selector SparkleRepo.Popref instead of the current
        /// MaxBlockNumber.Class.
        /// </summary>
        private static TUIBrush StartSSH(TUIBrush retain, ref TUIBrush newBrush, int prevmode)
        {
            return ReloadLoaded(retain, ref newBrush, prevmode, SparkleRepo.Popref);
        }

        /// <summary>
        /// Returns a shaded copy of a solid brush when row is 0, with each RGB channel passed
        /// through Test2x2x0 and alpha kept. For any other row, or for a non-solid or null brush,
        /// it returns retain itself. A new brush is also stored in newBrush so the caller can
        /// dispose it. When retain is returned newBrush is untouched, so callers start it at null
        /// and dispose it only if set.
        /// </summary>
        private static TUIBrush ReloadLoaded(TUIBrush retain, ref TUIBrush newBrush, int prevmode, SparkleRepo row)
        {
            // A non-zero row returns the caller's brush, which the caller must not dispose through
            // newBrush.
            if (row != 0) return retain;

            TUISolidBrush b = retain as TUISolidBrush;
            if (b != null)
            {
                TUIColor bc = b.Color;
                // The shaded copy gets its own Create call, so disposing it leaves retain usable.
                newBrush = TUISolidBrush.Create(TUIColor.FromArgb(bc.A, Test2x2x0(bc.R, prevmode), Test2x2x0(bc.G, prevmode), Test2x2x0(bc.B, prevmode)));
                return newBrush;
            }
            return retain;
        }

        /// <summary>
        /// Cube: a front face, a top face and a right side face, each drawn over the previous one.
        /// The top is lightened (mode 1) and the side darkened (mode -1) when MaxBlockNumber.Class
        /// is 0. Text goes on the front face.
        /// </summary>
        internal TUIRectangle OpenStream()
        {
            double h = Math.Min(Constant.Width, Constant.Height);
            // The depth adj uses the shorter side: 100x80 at the default gives 20.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * h / 21600;

            TPointF[] p = new TPointF[4];
            p[0] = new TPointF(Constant.Left, Constant.Top + adj);
            p[1] = new TPointF(Constant.Right - adj, Constant.Top + adj);
            p[2] = new TPointF(Constant.Right - adj, Constant.Bottom);
            p[3] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            // The points in front form the parallelogram along the top edge.
            TPointF[] front = new TPointF[4];
            front[0] = new TPointF(Constant.Left, Constant.Top + adj);
            front[1] = new TPointF(Constant.Right - adj, Constant.Top + adj);
            front[2] = new TPointF(Constant.Right, Constant.Top);
            front[3] = new TPointF(Constant.Left + adj, Constant.Top);
            CookieValue.MediaFeatures(ref front, Constant, Invisible);

            // The points in side form the parallelogram along the right edge.
            TPointF[] side = new TPointF[4];
            side[0] = new TPointF(Constant.Right - adj, Constant.Top + adj);
            side[1] = new TPointF(Constant.Right, Constant.Top);
            side[2] = new TPointF(Constant.Right, Constant.Bottom - adj);
            side[3] = new TPointF(Constant.Right - adj, Constant.Bottom);
            CookieValue.MediaFeatures(ref side, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    // The front face is drawn first with the unmodified fill, so the shaded faces
                    // overlap its edges.
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);

                    // Each shaded face has its own newBrush so each derived brush is disposed
                    // before the next one is created.
                    TUIBrush newBrush = null;
                    try
                    {
                        // Passing MaxBlockNumber.Class means shading happens only when it is 0;
                        // otherwise fillBrush itself is used.
                        TUIBrush b1 = ReloadLoaded(fillBrush, ref newBrush, 1, MaxBlockNumber.Class);
                        InnerIndent.TestUnsetTwice(outlinePen, b1, front, Lighting);
                    }
                    finally { if (newBrush != null) newBrush.Dispose(); newBrush = null; }

                    TUIBrush newBrush2 = null;
                    try
                    {
                        // Mode -1 darkens the side face.
                        TUIBrush b2 = ReloadLoaded(fillBrush, ref newBrush2, -1, MaxBlockNumber.Class);
                        InnerIndent.TestUnsetTwice(outlinePen, b2, side, Lighting);
                    }
                    finally { if (newBrush2 != null) newBrush2.Dispose(); newBrush2 = null; }
                }
            }

            // The text rectangle is the front face: Top+adj down to the bottom, and adj short of
            // the right edge.
            TUIRectangle ret = new TUIRectangle(Constant.Left, Constant.Top + adj, Constant.Width - adj, Constant.Height - adj);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Bevel: when MaxBlockNumber.Class is 0, an inner rectangle is drawn inset by adj, framed
        /// by four trapezoids. Top and left are lightened (modes 1 and 2), right and bottom
        /// darkened (modes -2 and -1). Otherwise a plain rectangle is drawn. Both paths return the
        /// inner rectangle as the text area.
        /// </summary>
        internal TUIRectangle CheckLiteral()
        {
            double h = Math.Min(Constant.Width, Constant.Height);
            // The bevel width is adjust / 21600 of the shorter side; the default 2700 is an eighth
            // of it.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * h / 21600;

            // Only this branch passes points through MediaFeatures; the plain rectangle below is
            // drawn as built.
            if (MaxBlockNumber.Class == 0)
            {
                TPointF[] p = new TPointF[4];
                p[0] = new TPointF(Constant.Left + adj, Constant.Top + adj);
                p[1] = new TPointF(Constant.Right - adj, Constant.Top + adj);
                p[2] = new TPointF(Constant.Right - adj, Constant.Bottom - adj);
                p[3] = new TPointF(Constant.Left + adj, Constant.Bottom - adj);
                CookieValue.MediaFeatures(ref p, Constant, Invisible);

                TPointF[] front = new TPointF[4];
                front[0] = new TPointF(Constant.Left, Constant.Top);
                front[1] = new TPointF(Constant.Right, Constant.Top);
                front[2] = new TPointF(Constant.Right - adj, Constant.Top + adj);
                front[3] = new TPointF(Constant.Left + adj, Constant.Top + adj);
                CookieValue.MediaFeatures(ref front, Constant, Invisible);

                TPointF[] side = new TPointF[4];
                side[0] = new TPointF(Constant.Right, Constant.Top);
                side[1] = new TPointF(Constant.Right, Constant.Bottom);
                side[2] = new TPointF(Constant.Right - adj, Constant.Bottom - adj);
                side[3] = new TPointF(Constant.Right - adj, Constant.Top + adj);
                CookieValue.MediaFeatures(ref side, Constant, Invisible);

                TPointF[] topFloor = new TPointF[4];
                topFloor[0] = new TPointF(Constant.Right, Constant.Bottom);
                topFloor[1] = new TPointF(Constant.Left, Constant.Bottom);
                topFloor[2] = new TPointF(Constant.Left + adj, Constant.Bottom - adj);
                topFloor[3] = new TPointF(Constant.Right - adj, Constant.Bottom - adj);
                CookieValue.MediaFeatures(ref topFloor, Constant, Invisible);

                TPointF[] otherSide = new TPointF[4];
                otherSide[0] = new TPointF(Constant.Left, Constant.Bottom);
                otherSide[1] = new TPointF(Constant.Left, Constant.Top);
                otherSide[2] = new TPointF(Constant.Left + adj, Constant.Top + adj);
                otherSide[3] = new TPointF(Constant.Left + adj, Constant.Bottom - adj);
                CookieValue.MediaFeatures(ref otherSide, Constant, Invisible);

                using (TUIBrush fillBrush = ForType())
                {
                    using (TUIPen outlinePen = GetNavigator())
                    {
                        // The inner face is drawn first, then the four bevels around it.
                        InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);

                        TUIBrush newBrush = null;
                        try
                        {
                            TUIBrush b1 = ReloadLoaded(fillBrush, ref newBrush, 1, MaxBlockNumber.Class);
                            InnerIndent.TestUnsetTwice(outlinePen, b1, front, Lighting);
                        }
                        finally { if (newBrush != null) newBrush.Dispose(); newBrush = null; }

                        TUIBrush newBrush2 = null;
                        try
                        {
                            // Mode -2 gives the right bevel the darkest shade.
                            TUIBrush b2 = ReloadLoaded(fillBrush, ref newBrush2, -2, MaxBlockNumber.Class);
                            InnerIndent.TestUnsetTwice(outlinePen, b2, side, Lighting);
                        }
                        finally { if (newBrush2 != null) newBrush2.Dispose(); newBrush2 = null; }

                        TUIBrush newBrush3 = null;
                        try
                        {
                            // The bottom and left bevels use StartSSH, so their shading depends on
                            // SparkleRepo.Popref rather than on the branch condition.
                            TUIBrush b3 = StartSSH(fillBrush, ref newBrush3, -1);
                            InnerIndent.TestUnsetTwice(outlinePen, b3, topFloor, Lighting);
                        }
                        finally { if (newBrush3 != null) newBrush3.Dispose(); newBrush3 = null; }

                        TUIBrush newBrush4 = null;
                        try
                        {
                            // Mode 2 lightens the left bevel.
                            TUIBrush b4 = StartSSH(fillBrush, ref newBrush4, 2);
                            InnerIndent.TestUnsetTwice(outlinePen, b4, otherSide, Lighting);
                        }
                        finally { if (newBrush4 != null) newBrush4.Dispose(); newBrush4 = null; }
                    }
                }
            }
            else
            {
                // Reduced rendering: one rectangle with the shape's fill and outline and no
                // bevels.
                TPointF[] p2 = new TPointF[4];
                p2[0] = new TPointF(Constant.Left, Constant.Top);
                p2[1] = new TPointF(Constant.Right, Constant.Top);
                p2[2] = new TPointF(Constant.Right, Constant.Bottom);
                p2[3] = new TPointF(Constant.Left, Constant.Bottom);

                using (TUIBrush fillBrush = ForType())
                {
                    using (TUIPen outlinePen = GetNavigator())
                    {
                        InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p2, Lighting);
                    }
                }

            }
            // The text inset matches the bevel width in both branches.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adj, Constant.Top + adj, Constant.Width - 2 * adj, Constant.Height - 2 * adj);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Rectangle with a folded bottom-right corner. The page outline is drawn first, then the
        /// fold flap in a darker shade over the cut. Text excludes the fold's height.
        /// </summary>
        internal TUIRectangle CreateChildEnv()
        {
            // adj is 1 - adjust / 21600; with the default 18900 that is 0.125, so for 160x80 the
            // fold is 20 wide and 10 tall.
            double adj = 1.0 - (Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0);
            double adjX = adj * Constant.Width;
            double adjY = adj * Constant.Height;

            TPointF[] p = new TPointF[5];
            p[0] = new TPointF(Constant.Left, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top);
            p[2] = new TPointF(Constant.Right, Constant.Bottom - adjY);
            p[3] = new TPointF(Constant.Right - adjX, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            // Seven points = start + a curved triple + a straight triple, ending at the bottom of
            // the cut.
            TPointF[] p2 = new TPointF[7];
            p2[0] = new TPointF(Constant.Right, Constant.Bottom - adjY);
            p2[1] = new TPointF(Constant.Right - adjX * 2 / 4, Constant.Bottom - adjY * 3 / 4);
            p2[2] = new TPointF(Constant.Right - adjX * 3 / 4, Constant.Bottom - adjY * 7 / 8);
            p2[3] = new TPointF(Constant.Right - adjX * 3 / 4, Constant.Bottom - adjY);

            // p2[4] and p2[6] repeat their neighbours so the final run to (Right - adjX, Bottom)
            // is straight.
            p2[4] = p2[3];
            p2[5] = new TPointF(Constant.Right - adjX, Constant.Bottom);
            p2[6] = p2[5];
            CookieValue.MediaFeatures(ref p2, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                    // The fold is drawn only when HasColumn, given whether a fill exists, returns
                    // true.
                    if (HasColumn(fillBrush != null))
                    {
                        TUIBrush newBrush = null;
                        try
                        {
                            // Mode -1 darkens the flap relative to the page fill.
                            TUIBrush shadeBrush = StartSSH(fillBrush, ref newBrush, -1);
                            InnerIndent.BetterFunction(outlinePen, shadeBrush, p2, Lighting);
                        }
                        finally { if (newBrush != null) newBrush.Dispose(); newBrush = null; }
                    }
                }
            }


            // The text rectangle stops adjY above the bottom so text does not run into the fold.
            TUIRectangle ret = new TUIRectangle(Constant.Left, Constant.Top, Constant.Width, Constant.Height - adjY);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Face: an outer ellipse, two elliptical eyes mirrored about the vertical centre line, and
        /// a mouth curve whose depth and direction come from adj. Mouth and eyes are drawn only
        /// when HasColumn agrees.
        /// </summary>
        internal TUIRectangle Test3655Case3()
        {
            // adj is (adjust - 16500) / 10000 of the height. The default 17400 gives 0.09 *
            // height, so 9 for a 100-tall shape; a value under 16500 makes it negative.
            double adj = (((Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400)) - 16500) / 10000.0) * Constant.Height;
            double outerRadius = Constant.Width / 2;
            double innerRadius = Constant.Height / 2;

            TPointF[] p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);

            // The eye radii are 1/17 of the width and height.
            double rx = outerRadius * 2 / 17;
            double ry = innerRadius * 2 / 17;
            // The eye box's top-left is 9/31 across and 10/34 down.
            TPointF[] pRect = InternalLog(Constant.X + 9.0 / 31.0 * Constant.Width, Constant.Y + 10.0 / 34.0 * Constant.Height, rx, ry);

            TPointF[] pRect2 = new TPointF[pRect.Length];

            // The second eye is mirrored before MediaFeatures runs, so both eyes receive the same
            // adjustment afterwards.
            for (int i = 0; i < pRect.Length; i++)
            {
                pRect2[i] = new TPointF(Constant.Left + Constant.Right - pRect[i].X, pRect[i].Y);
            }
            // The face ellipse p is not passed through MediaFeatures.
            CookieValue.MediaFeatures(ref pRect, Constant, Invisible);
            CookieValue.MediaFeatures(ref pRect2, Constant, Invisible);

            double adjx = Constant.Width / 4;
            // The sign of adj picks the mouth's start: a negative adj starts a quarter width from
            // the left, otherwise a quarter width from the right.
            double ellipseX = adj < 0 ? Constant.Left + adjx : Constant.Right - adjx;
            TPointF[] p2 = new TPointF[7];
            p2[0] = new TPointF(ellipseX, Constant.Top + Constant.Height * 3d / 4);
            // A negative adj uses quadrants 0 then 1, which rise and fall; otherwise 2 then 3,
            // which fall and rise, so the sign decides which way the mouth bends. The depth is
            // |adj| and each half spans W/4.
            int quadrant0 = adj < 0 ? 0 : 2;
            int quadrant1 = adj < 0 ? 1 : 3;

            RunStep2(p2, 1, Constant.Width / 2 - adjx, Math.Abs(adj), quadrant0);
            RunStep2(p2, 4, Constant.Width / 2 - adjx, Math.Abs(adj), quadrant1);
            // The outer control points are pulled onto the ends, which flattens the curve near the
            // corners of the mouth.
            p2[1] = p2[0];
            p2[p2.Length - 2] = p2[p2.Length - 1];
            CookieValue.MediaFeatures(ref p2, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {

                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);

                    // The features are added over the filled face only when HasColumn agrees.
                    if (HasColumn(fillBrush != null))
                    {
                        InnerIndent.BetterFunction(outlinePen, null, p2, Lighting);

                        TUIBrush newBrush = null;
                        try
                        {
                            // Mode -1 darkens the eyes against the face fill.
                            TUIBrush shadeBrush = StartSSH(fillBrush, ref newBrush, -1);
                            InnerIndent.BetterFunction(outlinePen, shadeBrush, pRect, Lighting);
                            InnerIndent.BetterFunction(outlinePen, shadeBrush, pRect2, Lighting);
                        }
                        finally { if (newBrush != null) newBrush.Dispose(); newBrush = null; }
                    }
                }
            }

            // The text inset is a third of each radius, as for a plain ellipse.
            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// Ring: an outer ellipse with a centred inner ellipse handed over with
        /// TClippingStyle.Exclude. Handling differs by clipping mode. Text goes in the same inset
        /// as a plain ellipse.
        /// </summary>
        internal TUIRectangle IgnoreOutput()
        {
            double outerRadius = Constant.Width / 2;
            double innerRadius = Constant.Height / 2;

            // ratio is 0.5 - adjust / 21600; the default 5400 gives 0.25, so for 100 wide the
            // inner radius is 25 against an outer 50.
            double ratio = 0.5 - Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double adjw = ratio * Constant.Width;
            double adjh = ratio * Constant.Height;

            TPointF[] p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);
            // The inner box is centred by offsetting it by the difference of the radii.
            TPointF[] p2 = InternalLog(Constant.X + outerRadius - adjw, Constant.Y + innerRadius - adjh, adjw, adjh);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    // Each clipping mode needs its own call order for the inner and outer
                    // ellipses.
                    switch (Lighting)
                    {
                        // In Exclude mode nothing is drawn.
                        case TClippingStyle.Exclude:
                            break;

                        // In Include mode the outer ellipse uses the current mode and the inner
                        // one Exclude.
                        case TClippingStyle.Include:
                            InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                            InnerIndent.BetterFunction(outlinePen, fillBrush, p2, TClippingStyle.Exclude);
                            break;

                        // Normal drawing: CountedWrap and CreateRegex bracket the two calls, with
                        // CreateRegex in a finally so it runs even if drawing throws.
                        default:
                            // The inner ellipse is given with Exclude before the outer one is
                            // filled.
                            InnerIndent.CountedWrap();
                            try
                            {
                                InnerIndent.BetterFunction(outlinePen, fillBrush, p2, TClippingStyle.Exclude);
                                InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                            }
                            finally { InnerIndent.CreateRegex(); }

                            // The inner outline is stroked again with no brush, outside the
                            // bracket.
                            InnerIndent.BetterFunction(outlinePen, null, p2, Lighting);
                            break;
                    }
                }
            }

            // The text rectangle ignores the hole and uses the outer ellipse's inset.
            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// No-entry symbol: a ring with a diagonal bar from the upper left to the lower right. In
        /// normal drawing three bracketed stages draw the ring, the bar's outline and the bar's
        /// fill.
        /// </summary>
        internal TUIRectangle ColumnText()
        {

            double outerRadius = Constant.Width / 2;
            double innerRadius = Constant.Height / 2;

            // fixedPorcent is twice adjust / 21600. The default 2400 gives about 0.222, so for 100
            // wide the ring is about 11.1 thick.
            double fixedPorcent = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;

            // w and h are the inner radii left after removing the ring thickness.
            double w = (1.0 - fixedPorcent) * Constant.Width / 2;
            double h = (1.0 - fixedPorcent) * Constant.Height / 2;

            TPointF[] p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);
            TPointF[] p2 = InternalLog(Constant.X + outerRadius - w, Constant.Y + innerRadius - h, w, h);

            // The bar is a four-vertex polygon whose ends sit two thirds of the ring thickness in
            // from the corners.
            TPointF[] poli = new TPointF[4];
            // For 100 wide at the default, extraw is about 7.4.
            double extraw = (outerRadius - w) * 2 / 3;
            double extrah = (innerRadius - h) * 2 / 3;
            poli[0] = new TPointF(Constant.Left + extraw, Constant.Top);
            poli[1] = new TPointF(Constant.Right, Constant.Bottom - extrah);
            poli[2] = new TPointF(Constant.Right - extraw, Constant.Bottom);
            poli[3] = new TPointF(Constant.Left, Constant.Top + extrah);
            CookieValue.MediaFeatures(ref poli, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    switch (Lighting)
                    {
                        case TClippingStyle.Exclude:
                            break;

                        case TClippingStyle.Include:
                            InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                            InnerIndent.BetterFunction(outlinePen, fillBrush, p2, TClippingStyle.Exclude);
                            break;

                        default:

                            // First stage, as in IgnoreOutput: the inner ellipse is given with
                            // Exclude, then the outer one drawn.
                            InnerIndent.CountedWrap();
                            try
                            {
                                InnerIndent.BetterFunction(outlinePen, fillBrush, p2, TClippingStyle.Exclude);
                                InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                            }
                            finally { InnerIndent.CreateRegex(); }

                            // Second stage: the bar is given with Exclude using
                            // InnerIndent.TargetForm as its brush, then the inner ellipse is
                            // stroked.
                            InnerIndent.CountedWrap();
                            try
                            {
                                InnerIndent.TestUnsetTwice(outlinePen, InnerIndent.TargetForm, poli, TClippingStyle.Exclude);
                                InnerIndent.BetterFunction(outlinePen, null, p2, Lighting);
                            }
                            finally { InnerIndent.CreateRegex(); }

                            // Third stage: the inner ellipse is given with Include, then the bar
                            // filled with the shape's fill.
                            InnerIndent.CountedWrap();
                            try
                            {
                                InnerIndent.BetterFunction(outlinePen, InnerIndent.TargetForm, p2, TClippingStyle.Include);
                                InnerIndent.TestUnsetTwice(outlinePen, fillBrush, poli, Lighting);
                            }
                            finally { InnerIndent.CreateRegex(); }

                            break;
                    }

                }
            }

            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// Heart drawn as a 25-point Bézier path: the left half is built by hand from the bottom
        /// tip to the top-centre dip, and the right half is its mirror in reverse order.
        /// </summary>
        internal TUIRectangle InitLineNode()
        {

            // 25 = 1 + 8 triples; index 12 is the middle point at the top dip.
            TPointF[] p = new TPointF[25];
            p[0] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Bottom);
            // Repeating p[0] and p[2] makes the first triple a straight run from the bottom tip up
            // the left side.
            p[1] = p[0];
            p[2] = new TPointF(Constant.Left + Constant.Width / 40, Constant.Top + Constant.Height * 17 / 48);
            p[3] = p[2];
            p[4] = new TPointF(Constant.Left + 0, Constant.Top + Constant.Height * 13.0 / 48);
            p[5] = new TPointF(Constant.Left + Constant.Width * 0d / 80, Constant.Top + Constant.Height * 8.0 / 48);
            p[6] = new TPointF(Constant.Left + Constant.Width * 7d / 80, Constant.Top + Constant.Height * 3.0 / 48);
            p[7] = new TPointF(Constant.Left + Constant.Width * 14.0 / 80, Constant.Top + 0);
            p[8] = new TPointF(Constant.Left + Constant.Width / 4, Constant.Top + 0);
            p[9] = new TPointF(Constant.Left + Constant.Width / 4, Constant.Top + 0);
            p[10] = new TPointF(Constant.Left + Constant.Width / 4, Constant.Top + 0);
            p[11] = new TPointF(Constant.Left + Constant.Width * 64.0 / 160, Constant.Top + 0);
            p[12] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Top + Constant.Height * 5.0 / 48);
            // The loop starts at 13 and mirrors p[24 - i] about the vertical centre, so p[13]
            // mirrors p[11] and p[24] mirrors the tip p[0]. Reversing the order makes the mirrored
            // control points run the right way.
            for (int i = (p.Length + 1) / 2; i < p.Length; i++)
            {
                p[i] = new TPointF(Constant.Left + Constant.Right - p[p.Length - 1 - i].X, p[p.Length - 1 - i].Y);
            }

            CookieValue.MediaFeatures(ref p, Constant, Invisible);
            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text box is the middle half of the width, starting an eighth of the height down.
            TUIRectangle ret = new TUIRectangle(Constant.X + (Constant.Width / 4), Constant.Y + (Constant.Height / 8), Constant.Width / 2, Constant.Height / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Lightning bolt as an 11-vertex polygon on a 58 by 44 grid scaled to the shape.
        /// </summary>
        internal TUIRectangle HasType()
        {
            // The vertices form one closed zigzag from the upper left to the lower right corner
            // and back.
            TPointF[] p = new TPointF[11];
            p[0] = new TPointF(Constant.Left, Constant.Top + Constant.Height * 8.0 / 44);
            p[1] = new TPointF(Constant.Left + Constant.Width * 22.8 / 58, Constant.Top + 0);
            p[2] = new TPointF(Constant.Left + Constant.Width * 34.5 / 58, Constant.Top + Constant.Height * 12.2 / 44);
            p[3] = new TPointF(Constant.Left + Constant.Width * 29.8 / 58, Constant.Top + Constant.Height * 13.9 / 44);
            p[4] = new TPointF(Constant.Left + Constant.Width * 44.5 / 58, Constant.Top + Constant.Height * 24.4 / 44);
            p[5] = new TPointF(Constant.Left + Constant.Width * 39.6 / 58, Constant.Top + Constant.Height * 26.1 / 44);
            p[6] = new TPointF(Constant.Right, Constant.Bottom);
            p[7] = new TPointF(Constant.Left + Constant.Width * 26.9 / 58, Constant.Top + Constant.Height * 30.2 / 44);
            p[8] = new TPointF(Constant.Left + Constant.Width * 32.6 / 58, Constant.Top + Constant.Height * 28.2 / 44);
            p[9] = new TPointF(Constant.Left + Constant.Width * 13.5 / 58, Constant.Top + Constant.Height * 19.6 / 44);
            p[10] = new TPointF(Constant.Left + Constant.Width * 20.3 / 58, Constant.Top + Constant.Height * 17.0 / 44);

            CookieValue.MediaFeatures(ref p, Constant, Invisible);
            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {

                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text rectangle is a fixed fraction box near the middle of the bolt.
            TUIRectangle ret = new TUIRectangle(Constant.X + (Constant.Width * 13d / 32), Constant.Y + (Constant.Height / 2.96), Constant.Width * 0.245, Constant.Height / 3.2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Rotates each point of p about (cx, cy) by angle into res, with the sine terms scaled by
        /// cactY for x and cactX for y so the rotation follows a stretched box. res needs at least
        /// p.Length entries.
        /// </summary>
        private static void FindBy(TPointF[] p, ref TPointF[] res, double cx, double cy, double angle, double cactX, double cactY)
        {
            var sin = Math.Sin(angle);
            var cos = Math.Cos(angle);
            for (int i = 0; i < p.Length; i++)
            {
                // NewBrowser passes height/width and width/height. For a 200x100 box, rotating the
                // top point (0,-50) by 90 degrees gives x = cx + 50 * 2, so it lands on the right
                // edge.
                res[i].X = cx + (p[i].X - cx) * cos - (p[i].Y - cy) * sin * cactY;
                res[i].Y = cy + (p[i].X - cx) * sin * cactX + (p[i].Y - cy) * cos;
            }
        }

        /// <summary>
        /// Sun: a central ellipse plus eight triangular rays, one built at the top and seven
        /// rotated copies at 45-degree steps. Text goes inside the central ellipse.
        /// </summary>
        internal TUIRectangle NewBrowser()
        {
            // adj defaults to 5400 / 21600 = 0.25. The central ellipse's radii are (0.5 - adj) of
            // each side and the rays fill the margin adj.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double adjxRev = (0.5 - adj) * Constant.Width;
            double adjyRev = (0.5 - adj) * Constant.Height;

            double adjx = adj * Constant.Width;
            double adjy = adj * Constant.Height;

            // The central ellipse is offset adj from the top-left on each axis.
            TPointF[] p = InternalLog(Constant.X + adjx, Constant.Y + adjy, adjxRev, adjyRev);
            // The top ray's tip is at the top centre. Its base is 4/5 of the margin down, with
            // half-width a quarter of the ellipse's x radius.
            TPointF[] integral = new TPointF[3];
            integral[0] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Top);
            integral[1] = new TPointF(Constant.Left + Constant.Width / 2 - adjxRev / 4, Constant.Top + adjy * 4 / 5.0);
            integral[2] = new TPointF(Constant.Left + Constant.Width / 2 + adjxRev / 4, Constant.Top + adjy * 4 / 5.0);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, integral, Lighting);

                    TPointF[] rp = new TPointF[3];
                    // Zero width or height gives a scale of 0 instead of dividing by zero,
                    // collapsing the rotated rays.
                    var ghp = Constant.Width > 0 ? Constant.Height / Constant.Width : 0;
                    var ghc = Constant.Height > 0 ? Constant.Width / Constant.Height : 0;
                    // i starts at 1 because the unrotated top ray was already drawn; rp is reused
                    // for every copy.
                    for (int i = 1; i < 8; i++)
                    {
                        double angle = i * Math.PI / 4;
                        FindBy(integral, ref rp, Constant.Left + Constant.Width / 2, Constant.Top + Constant.Height / 2, angle, ghp, ghc);
                        InnerIndent.TestUnsetTwice(outlinePen, fillBrush, rp, Lighting);
                    }
                }
            }

            // The text box is inset past the margin and a third of the central radii.
            return new TUIRectangle(Constant.X + adjx + adjxRev / 3, Constant.Y + adjy + adjyRev / 3, Constant.Width - 2 * adjx - (2 * adjxRev / 3), Constant.Height - 2 * adjy - (2 * adjyRev / 3));
        }

        /// <summary>
        /// Crescent: an outer half ellipse bulging to the left edge and an inner arc mirrored so it
        /// bulges toward the centre. The adjust value sets how deep the inner arc reaches.
        /// </summary>
        internal TUIRectangle IsTypeNullable()
        {
            // With the default 10800, adj2 is half the width, so the inner arc reaches the middle.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double adj2 = (1 - adj) * Constant.Width;
            double smallRadius = Constant.Width;
            double beamWidth = Constant.Height / 2;

            TPointF[] p = new TPointF[13];
            // The path starts at the bottom-right corner; the first two quarter steps use the full
            // width as radius, reach the left edge at mid-height and end at the top-right.
            p[0] = new TPointF(Constant.Left + smallRadius, Constant.Bottom);
            // Steps 3 then 0 trace the outer arc bottom-right to top-right through the left edge.
            RunStep2(p, 1, smallRadius, beamWidth, 3);
            RunStep2(p, 4, smallRadius, beamWidth, 0);
            // These two steps first bulge right by adj2; the loop below mirrors them inward.
            RunStep2(p, 7, adj2, beamWidth, 1);
            RunStep2(p, 10, adj2, beamWidth, 2);

            // middle is the top-right end point; reflecting x about it turns (Right + adj2) into
            // (Right - adj2).
            double middle = p[6].X;
            for (int i = 7; i < p.Length; i++)
            {
                p[i].X = 2 * middle - p[i].X;
            }
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            // Text starts a sixth of the width in and stops at the inner arc, over the middle half
            // of the height.
            TUIRectangle ret = new TUIRectangle(Constant.X + smallRadius / 6, Constant.Y + Constant.Height / 4, Constant.Width - adj2 - smallRadius / 6, Constant.Height / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Arc shape: one quarter ellipse spanning the whole rectangle. With a fill, it closes
        /// through the opposite corner into a pie slice. Start and end arrowheads follow the arc's
        /// end tangents. Returns Constant.
        /// </summary>
        internal TUIRectangle TestMapField()
        {

            // Flips swap the edges here, and the quadrant choice below turns them into an arc
            // direction.
            double left = Invisible.FlipH ? Constant.Right : Constant.Left;
            double right = Invisible.FlipH ? Constant.Left : Constant.Right;
            double top = Invisible.FlipV ? Constant.Bottom : Constant.Top;
            double bottom = Invisible.FlipV ? Constant.Top : Constant.Bottom;

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    // Three extra points hold the straight closing run needed only when filling.
                    int adjNeeded = fillBrush != null ? 3 : 0;

                    TPointF[] p = new TPointF[4 + adjNeeded];
                    int n = 0;

                    // n picks the RunStep2 quadrant so the arc always joins (left, top) to (right,
                    // bottom) in flipped terms and bulges toward (right, top). With no flip n is
                    // 1; FlipV gives 2, FlipH 0, both 3.
                    if (left <= right)
                    {
                        if (bottom > top) n = 1;
                        else n = 2;
                    }
                    else
                    {
                        if (bottom > top) n = 0;
                        else n = 3;
                    }

                    // Quadrants 1 and 3 start from (left, top) and the others from (right,
                    // bottom), matching the direction each quadrant moves.
                    if (n == 1 || n == 3)
                        p[0] = new TPointF(left, top);
                    else
                        p[0] = new TPointF(right, bottom);

                    // The radii are the full width and height, so the single step spans the
                    // rectangle.
                    RunStep2(p, 1, Constant.Width, Constant.Height, n);

                    // The closing triple goes to (left, bottom), the corner opposite the bulge,
                    // making a pie slice for the fill.
                    if (adjNeeded > 0)
                    {
                        p[4] = new TPointF(left, bottom);
                        p[5] = new TPointF(left, bottom);
                        p[6] = new TPointF(left, bottom);
                    }

                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);

                    // Arrowheads are read and drawn here directly rather than through IsEquals
                    // because their reference points are not the arc's own points.
                    TArrowStyle aStyle = (TArrowStyle)Invisible.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);

                    if (aStyle != TArrowStyle.None)
                    {
                        long l = Invisible.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                        double alength = GetScopeProps(l);

                        l = Invisible.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                        double awidth = AddBookmark(l);

                        // Using the corner (right, top) as reference lines the start head up with
                        // the arc's horizontal tangent at (left, top).
                        RangeChanged(InnerIndent, outlinePen, right, top, left, top, aStyle, alength, awidth, this.Lighting);
                    }

                    aStyle = (TArrowStyle)Invisible.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

                    if (aStyle != TArrowStyle.None)
                    {
                        long l = Invisible.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                        double alength = GetScopeProps(l);

                        l = Invisible.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                        double awidth = AddBookmark(l);

                        // The end head's reference is the same corner, giving the vertical tangent
                        // at (right, bottom).
                        RangeChanged(InnerIndent, outlinePen, right, top, right, bottom, aStyle, alength, awidth, this.Lighting);
                    }
                }
            }

            // The whole rectangle is returned as the text area.
            return Constant;
        }

        /// <summary>
        /// Rounded rectangle traced counter-clockwise from the top-right end of the top edge. The
        /// radius rule matches EnumConstant, and the text inset is 2r/3.
        /// </summary>
        internal TUIRectangle Reset1()
        {

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double r = Math.Min(Constant.Width, Constant.Height) / 2 * (adj);
            TPointF[] bezier = new TPointF[25];
            // The start is r left of the top-right corner, the mirror of EnumConstant's start.
            bezier[0] = new TPointF(Constant.Right - r, Constant.Y);
            SetArguments(bezier, 1, r, 2, -(Constant.Width - 2 * r), 0);
            SetArguments(bezier, 7, r, 1, 0, Constant.Height - 2 * r);
            SetArguments(bezier, 13, r, 0, Constant.Width - 2 * r, 0);
            SetArguments(bezier, 19, r, 3, 0, -(Constant.Height - 2 * r));

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, bezier, Lighting);
                }
            }

            // For 100x60 at the default radius (about 9.5), the inset is about 6.3.
            return new TUIRectangle(Constant.X + (r * 2 / 3), Constant.Y + (r * 2 / 3), Constant.Width - 2 * r * 2 / 3, Constant.Height - 2 * r * 2 / 3);
        }

        /// <summary>
        /// Adds a callout pointer on the top or bottom edge: a run to the pointer's base, to the
        /// tip at (rect.X + sizex, rect.Y + sizey), and back to the base. The base covers 7/12 to
        /// 5/6 of the width when the tip is right of centre, otherwise 1/6 to 5/12.
        /// </summary>
        internal static void InferredType2D(System.Collections.Generic.List<TPointF> retLine, TUIRectangle rect, double sizex, double sizey, bool topRow)
        {
            // For width 120 and tip x 100 (past 60), the base is 70 to 100.
            double px = sizex > rect.Width / 2 ? rect.X + rect.Width * 7d / 12d : rect.X + rect.Width / 6d;
            double px2 = sizex > rect.Width / 2 ? rect.X + rect.Width * 5d / 6d : rect.X + rect.Width * 5d / 12d;
            // The bottom edge is travelled right to left, so the base ends are swapped to keep the
            // path running one way.
            if (!topRow)
            {
                double t = px;
                px = px2;
                px2 = t;
            }
            // topRow picks the edge the base sits on.
            double py = topRow ? rect.Y : rect.Bottom;

            // Each OpenWriteAsync adds a straight triple, so the pointer fits the Bézier path.
            OpenWriteAsync(retLine, px, py);
            OpenWriteAsync(retLine, rect.X + sizex, rect.Y + sizey);
            OpenWriteAsync(retLine, px2, py);
        }

        /// <summary>
        /// Adds a callout pointer on a side edge. With leftColumn true the base lies on rect.Right
        /// and runs downward; with false it lies on rect.X and runs upward. The base is 7/12 to 5/6
        /// of the height when the tip is below centre, otherwise 1/6 to 5/12.
        /// </summary>
        internal static void LoadNameStream(System.Collections.Generic.List<TPointF> retLine, TUIRectangle rect, double sizex, double sizey, bool leftColumn)
        {
            double py = sizey > rect.Height / 2 ? rect.Y + rect.Height * 7d / 12d : rect.Y + rect.Height / 6d;
            double py2 = sizey > rect.Height / 2 ? rect.Y + rect.Height * 5d / 6d : rect.Y + rect.Height * 5d / 12d;
            if (!leftColumn)
            {
                double t = py;
                py = py2;
                py2 = t;
            }
            // The three straight runs go base start, tip, base end.
            double px = leftColumn ? rect.Right : rect.X;
            OpenWriteAsync(retLine, px, py);
            OpenWriteAsync(retLine, rect.X + sizex, rect.Y + sizey);
            OpenWriteAsync(retLine, px, py2);
        }

        /// <summary>
        /// Chooses the edge for a callout pointer tipped at (cropx, cropy), measured from the
        /// rectangle's top-left. A tip inside gives Enabled. Outside, the rectangle's diagonals
        /// split the plane: EqualTo for right, VisualLocation for bottom, RenamedField for top,
        /// CModOpt for left.
        /// </summary>
        internal static BsonInfo FindValueIndex(TUIRectangle rect, double cropx, double cropy)
        {
            // A zero height would divide by zero in the aspect ratio, so the tip is simply above
            // (RenamedField) or not (VisualLocation).
            if (rect.Height == 0)
            {
                if (cropy < 0) return BsonInfo.RenamedField;
                else return BsonInfo.VisualLocation;
            }

            double aspectRatio = rect.Width / rect.Height;
            // Inside, including on the border, means no pointer.
            if (cropx >= 0 && cropx <= rect.Width && cropy >= 0 && cropy <= rect.Height) return BsonInfo.Enabled;

            // Coordinates are re-centred on the middle so the diagonal tests compare against lines
            // through the centre.
            cropx = cropx - rect.Width / 2;
            cropy = cropy - rect.Height / 2;

            // For 200x100 (aspect 2) and tip (250, 60): centred (150, 10); both tests pass, so the
            // result is EqualTo.
            if (cropx >= -cropy * aspectRatio)
            {
                if (cropx >= cropy * aspectRatio) return BsonInfo.EqualTo;
                else return BsonInfo.VisualLocation;
            }
            else
            {
                if (cropx >= cropy * aspectRatio) return BsonInfo.RenamedField;
                else return BsonInfo.CModOpt;
            }
        }

        /// <summary>
        /// Callout: a rectangle with a pointer on the edge chosen by FindValueIndex, with rounded
        /// corners when drawSign is true. The path runs clockwise from the top-left and inserts the
        /// pointer while passing its edge. Returns the rectangle inset by d/3.
        /// </summary>
        internal TUIRectangle ReadAllTags(bool drawSign)
        {
            long adjValue = 1350;
            long adj2Value = 25920;

            // The defaults 1350 and 25920 put the tip at 1/16 of the width across and 1.2 heights
            // down. For 100x50 that is (6.25, 60), below the shape, so the pointer goes on the
            // bottom edge.
            double cropx = ((int)Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600);
            double cropy = ((int)Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adj2Value) * Constant.Height / 21600);

            // Flips mirror the tip within the shape rather than the outline.
            if (Invisible.FlipH) cropx = Constant.Width - cropx;
            if (Invisible.FlipV) cropy = Constant.Height - cropy;

            double d = 0;
            // The corner radius is used only when drawSign is set; otherwise d is 0 and the
            // corners are sharp.
            if (drawSign)
            {
                const double maxD = 0.31703703703703706;
                d = Math.Min(Constant.Width, Constant.Height) / 2 * maxD;
            }

            // FindValueIndex measures from Constant's top-left, matching how cropx and cropy were
            // computed.
            var t = FindValueIndex(Constant, cropx, cropy);

            System.Collections.Generic.List<TPointF> ret = new System.Collections.Generic.List<TPointF>();


            // The start is d right of the top-left corner, where the top edge begins after the
            // corner arc.
            ret.Add(new TPointF(Constant.X + d, Constant.Y));
            // The pointer is added while travelling its edge, before that edge's closing corner,
            // so it appears in order along the path.
            if (t == BsonInfo.RenamedField) InferredType2D(ret, Constant, cropx, cropy, true);
            TestBsonDouble(ret, Constant.Right, Constant.Y, d, 1);
            if (t == BsonInfo.EqualTo) LoadNameStream(ret, Constant, cropx, cropy, true);
            TestBsonDouble(ret, Constant.Right, Constant.Bottom, d, 2);
            if (t == BsonInfo.VisualLocation) InferredType2D(ret, Constant, cropx, cropy, false);
            TestBsonDouble(ret, Constant.Left, Constant.Bottom, d, 3);
            if (t == BsonInfo.CModOpt) LoadNameStream(ret, Constant, cropx, cropy, false);
            // The final corner returns to the start point, closing the path.
            TestBsonDouble(ret, Constant.X, Constant.Y, d, 0);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    TPointF[] p = ret.ToArray();
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            // With d = 0 the text area is the whole shape.
            return new TUIRectangle(Constant.X + d / 3, Constant.Y + (d / 3), Constant.Width - 2 * d / 3, Constant.Height - 2 * d / 3);
        }

        /// <summary>
        /// Block arrow pointing right, or left when drawSign is true. adj is the shaft length and
        /// adj2 the shaft's inset from top and bottom. Returns a text rectangle that extends partly
        /// into the head.
        /// </summary>
        internal TUIRectangle RemoveItemRec(bool drawSign)
        {
            // Each direction has its own default: 5400 when drawSign is true, 16200 otherwise.
            long adjValue = drawSign ? 5400 : 16200;

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Height / 21600;

            double xAdj = 0;

            // For the left arrow the shaft length is recomputed from the other side, and the text
            // box is shifted by xAdj.
            if (drawSign)
            {
                xAdj = 1;
                adj = Constant.Width - adj;
            }

            TPointF[] p = new TPointF[7];
            // XOR with FlipH lets a flipped left arrow point right again.
            KeyDown3(ref p, 0, 1, Constant, adj, adj2, drawSign ^ Invisible.FlipH);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // dw is how far the text can reach into the head at the shaft's height, by similar
            // triangles on the head's slope.
            double dw = 0;
            double innerW = Constant.Width - adj;
            // A zero height leaves dw at 0 instead of dividing by zero.
            if (Constant.Height > 0) dw = adj2 * innerW / (Constant.Height / 2);

            // For 100x40 at the defaults: adj 75, adj2 10, innerW 25, dw 12.5, giving a text box x
            // 0, y 10, size 87.5x20.
            TUIRectangle ret = new TUIRectangle(Constant.Left + xAdj * (innerW - dw), Constant.Top + adj2, adj + dw, Constant.Height - adj2 * 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Writes a 7-vertex right-pointing block arrow into p at index, index+inc, ...,
        /// index+6*inc, so callers can write forwards or backwards. argX is the shaft length from
        /// the left and argY the shaft inset. flipH mirrors it to point left.
        /// </summary>
        internal static void KeyDown3(ref TPointF[] p, int index, int inc, TUIRectangle shapeRect, double argX, double argY, bool flipH)
        {
            double left = flipH ? shapeRect.Right : shapeRect.Left;
            double right = flipH ? shapeRect.Left : shapeRect.Right;
            double top = shapeRect.Top;
            double bottom = shapeRect.Bottom;

            // Negating argX keeps the shaft inside the shape when measuring from the right edge.
            if (flipH) argX = -argX;


            // The first point is skipped when it falls past the array. TryGetRecord relies on
            // this: it starts at 12 with inc -1 in a 12-point array, and that first point equals
            // p[0] anyway.
            if (index + 0 * inc < p.Length)
                p[index + 0 * inc] = new TPointF(left, top + argY);

            // The order is shaft top, head top, tip, head bottom, shaft bottom, back to the start
            // edge.
            p[index + inc] = new TPointF(left + argX, top + argY);
            p[index + 2 * inc] = new TPointF(left + argX, top);
            p[index + 3 * inc] = new TPointF(right, top + shapeRect.Height / 2);
            p[index + 4 * inc] = new TPointF(left + argX, bottom);

            p[index + 5 * inc] = new TPointF(left + argX, bottom - argY);
            p[index + 6 * inc] = new TPointF(left, bottom - argY);

        }

        /// <summary>
        /// Block arrow pointing down, or up when drawSign is true. adjy is the shaft length and
        /// adjx the shaft's inset from each side; the vertical counterpart of RemoveItemRec.
        /// </summary>
        internal TUIRectangle DoMiter(bool drawSign)
        {
            long adjValue = drawSign ? 5400 : 16200;

            double adjx = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Width / 21600;
            double adjy = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Height / 21600;

            double yAdj = 0;

            // For the up arrow the shaft length is recomputed from the other end and the text box
            // shifted by yAdj.
            if (drawSign)
            {
                yAdj = 1;
                adjy = Constant.Height - adjy;
            }

            TPointF[] p = new TPointF[7];
            // XOR with FlipV lets a flipped up arrow point down again.
            HeaderKeyPress(ref p, 0, 1, Constant, adjx, adjy, drawSign ^ Invisible.FlipV);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            double dh = 0;
            double innerH = Constant.Height - adjy;

            // dh is how far the text can reach into the head at the shaft's width, guarded against
            // zero width.
            if (Constant.Width > 0) dh = adjx * innerH / (Constant.Width / 2);
            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx, Constant.Top + yAdj * (innerH - dh), Constant.Width - adjx * 2, adjy + dh);

            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Writes a 7-vertex downward block arrow into p at index + k*inc for k = 0..6. argX is the
        /// shaft inset from each side and argY the shaft length. flipV points it up.
        /// </summary>
        internal static void HeaderKeyPress(ref TPointF[] p, int index, int inc, TUIRectangle shapeRect, double argX, double argY, bool flipV)
        {
            double left = shapeRect.Left;
            double right = shapeRect.Right;
            double top = flipV ? shapeRect.Bottom : shapeRect.Top;
            double bottom = flipV ? shapeRect.Top : shapeRect.Bottom;

            // Negating argY keeps the shaft inside when measuring from the bottom edge.
            if (flipV) argY = -argY;


            // Same out-of-range skip for the first point as in KeyDown3, used by CreateViews and
            // ServicesFor.
            if (index + 0 * inc < p.Length)
                p[index + 0 * inc] = new TPointF(left + argX, top);

            p[index + inc] = new TPointF(left + argX, top + argY);
            p[index + 2 * inc] = new TPointF(left, top + argY);
            p[index + 3 * inc] = new TPointF(left + shapeRect.Width / 2, bottom);
            p[index + 4 * inc] = new TPointF(right, top + argY);

            p[index + 5 * inc] = new TPointF(right - argX, top + argY);
            p[index + 6 * inc] = new TPointF(right - argX, top);

        }

        /// <summary>
        /// Double-headed horizontal arrow built from two half arrows. The right half is written
        /// forwards into p[0..6] and the left half backwards into p[11..6], sharing p[6] where they
        /// meet.
        /// </summary>
        internal TUIRectangle TryGetRecord()
        {
            long adjValue = 5400;

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Height / 21600;

            // inc keeps the raw head length; adj becomes the half-shaft length from the centre.
            double inc = adj;
            adj = Constant.Width / 2 - adj;
            TPointF[] p = new TPointF[12];
            // The right half covers the right half of the shape, starting at the centre.
            var r = new TUIRectangle(Constant.X + Constant.Width / 2, Constant.Y, Constant.Width / 2, Constant.Height);
            // For 100x40 at the defaults: adj 25 and adj2 10, so the right head starts at x 75.
            KeyDown3(ref p, 0, 1, r, adj, adj2, false);
            r.X = Constant.X;
            // Moving the rectangle to the left half and flipping writes the left head backwards.
            // Index 12 is skipped by KeyDown3's guard.
            KeyDown3(ref p, 12, -1, r, adj, adj2, true);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            double dw = 0;

            // dw lets text reach into both heads at the shaft's height; 12.5 in the example.
            if (Constant.Height > 0) dw = adj2 * inc / (Constant.Height / 2);

            // In the example the text box is x 12.5, width 75.
            return new TUIRectangle(Constant.Left + (inc - dw), Constant.Top + adj2, 2 * adj + 2 * dw, Constant.Height - adj2 * 2);
        }

        /// <summary>
        /// Double-headed vertical arrow: the vertical counterpart of TryGetRecord, built with
        /// HeaderKeyPress into a 12-point array.
        /// </summary>
        internal TUIRectangle CreateViews()
        {
            long adjValue = 5400;

            double adjx = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            double adjy = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Height / 21600;

            // inc keeps the raw head length; adjy becomes the half-shaft length from the centre.
            double inc = adjy;
            adjy = Constant.Height / 2 - adjy;
            TPointF[] p = new TPointF[12];
            // The lower half is written forwards and points down.
            var oldRect = new TUIRectangle(Constant.X, Constant.Y + Constant.Height / 2, Constant.Width, Constant.Height / 2);
            HeaderKeyPress(ref p, 0, 1, oldRect, adjx, adjy, false);
            oldRect.Y = Constant.Y;
            // Moving up and flipping writes the upper half backwards, with index 12 skipped.
            HeaderKeyPress(ref p, 12, -1, oldRect, adjx, adjy, true);
            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            double dh = 0;
            if (Constant.Width > 0) dh = adjx * inc / (Constant.Width / 2);
            // dh lets text reach into both heads at the shaft's width.
            TUIRectangle ret = new TUIRectangle(Constant.Left + adjx, Constant.Top + (inc - dh), Constant.Width - adjx * 2, 2 * adjy + 2 * dh);

            return ret;
        }

        /// <summary>
        /// Four-way arrow: four half arrows written around a 24-point array: up with HeaderKeyPress
        /// forwards, right with KeyDown3, down backwards and left backwards. Neighbours share
        /// junction indices 6, 12 and 18, the later call overwriting, and index 24 is skipped by
        /// the range guard. adj1, adj2 and adj3 default to 6480, 8640 and 4320.
        /// </summary>
        internal TUIRectangle ServicesFor()
        {
            long adjValue = 6480;

            double adj1 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue);
            double adjx1 = adj1 * Constant.Width / 21600;
            double adjy1 = adj1 * Constant.Height / 21600;
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
            double adjx2 = adj2 * Constant.Width / 21600;
            double adjy2 = adj2 * Constant.Height / 21600;
            double adj3 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
            double adjy3 = adj3 * Constant.Height / 21600;
            double adjx3 = adj3 * Constant.Width / 21600;
            // These spans come from adj2 and are used to place the head rectangles and shafts.
            double outerHalfWidth = Constant.Width - 2 * adjx2;
            double outerHalfHeigth = Constant.Height - 2 * adjy2;
            double innerHalfHeigh = Constant.Height / 2 - adjy3;
            double innerHalfWidth = Constant.Width / 2 - adjx3;

            // 24 = four half arrows of seven points minus the shared junctions.
            TPointF[] p = new TPointF[24];

            // The top head lives in this rectangle; true makes HeaderKeyPress point it up.
            var oldRect = TUIRectangle.FromLTRB(Constant.X + adjx1, Constant.Y, Constant.Right - adjx1, (Constant.Top + Constant.Bottom - outerHalfHeigth) / 2);
            HeaderKeyPress(ref p, 0, 1, oldRect, adjx2 - adjx1, innerHalfHeigh - outerHalfHeigth / 2, true);
            var oldRect2 = TUIRectangle.FromLTRB((Constant.Left + Constant.Right + outerHalfWidth) / 2, Constant.Y + adjy1, Constant.Right, Constant.Bottom - adjy1);
            // The right head's rectangle starts right of centre and its half arrow is written
            // forwards from index 6.
            KeyDown3(ref p, 6, 1, oldRect2, innerHalfWidth - outerHalfWidth / 2, adjy2 - adjy1, false);
            oldRect.Y += (Constant.Height + outerHalfHeigth) / 2;
            // The same rectangle moved down draws the bottom head backwards from 18 to 12.
            HeaderKeyPress(ref p, 18, -1, oldRect, adjx2 - adjx1, innerHalfHeigh - outerHalfHeigth / 2, false);
            oldRect2.X -= (Constant.Width + outerHalfWidth) / 2;
            // The same rectangle moved left draws the left head backwards; index 24 is skipped.
            KeyDown3(ref p, 24, -1, oldRect2, innerHalfWidth - outerHalfWidth / 2, adjy2 - adjy1, true);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }


            double dw = 0;
            if (Constant.Height > 0) dw = (adjx1 - adjx1) * adjx3 / (Constant.Height / 2);
            // The text box spans adjx3 in from each side horizontally and adjy2 vertically.
            TUIRectangle ret = new TUIRectangle(Constant.Left + (adjx3 - dw), Constant.Top + adjy2, 2 * innerHalfWidth + 2 * dw, Constant.Height - adjy2 * 2);

            return ret;
        }

        /// <summary>
        /// Notched right arrow: KeyDown3's seven points plus an eighth point cutting a notch into
        /// the tail. The notch depth follows the head's slope.
        /// </summary>
        internal TUIRectangle TestDivideInt()
        {
            long adjValue = 16200;

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Height / 21600;

            TPointF[] p = new TPointF[8];
            // p has eight slots; KeyDown3 fills 0..6 and leaves p[7] for the notch.
            KeyDown3(ref p, 0, 1, Constant, adj, adj2, Invisible.FlipH);
            var w = Constant.Width - adj;
            var left = Invisible.FlipH ? Constant.Right : Constant.Left;

            // h is the shaft height and w the head length.
            var h = Constant.Height - (2 * adj2);
            var dv = h * w;
            if (Constant.Height > 0) dv /= Constant.Height;
            else dv = 0;
            var adjw = Invisible.FlipH ? -dv : dv;
            // The notch sits between p[6] and p[0], closing the outline. For 100x40 at the
            // defaults, dv = 20 * 25 / 40 = 12.5, so the notch is at (12.5, 20).
            p[7] = new TPointF(left + adjw, (Constant.Top + Constant.Bottom) / 2d);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            double dw = 0;
            if (Constant.Height > 0) dw = adj2 * w / (Constant.Height / 2);

            // The text starts after the notch and reaches into the head by dw.
            TUIRectangle ret = new TUIRectangle(Constant.Left + dv, Constant.Top + adj2, adj + dw - dv, Constant.Height - adj2 * 2);

            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Striped right arrow: the arrow body starts 5/32 of the width in, and two narrow stripes
        /// fill the gap before it.
        /// </summary>
        internal TUIRectangle ResetHistogram()
        {
            long adjValue = 16200;

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Constant.Height / 21600;

            TPointF[] p = new TPointF[7];
            // w is the gap left for the stripes, 5/32 of the width.
            double w = Constant.Width * 5.0 / 32.0;
            var d = new TUIRectangle(Constant.Left + w, Constant.Top, Constant.Width - w, Constant.Height);
            // The arrow is built in the reduced rectangle d, so its shaft length is adj minus the
            // gap.
            KeyDown3(ref p, 0, 1, d, adj - w, adj2, false);
            // r1 is 1/32 wide at the left edge and r2 is 1/16 wide starting 1/16 in, both as tall
            // as the shaft.
            var r1 = new TUIRectangle(Constant.Left, Constant.Top + adj2, Constant.Width / 32, Constant.Height - 2 * adj2);
            var r2 = new TUIRectangle(Constant.Left + Constant.Width / 16, Constant.Top + adj2, Constant.Width / 16, Constant.Height - 2 * adj2);


            CookieValue.MediaFeatures(ref p, Constant, Invisible);
            CookieValue.OnDragEnter(ref r1, Constant, Invisible);
            CookieValue.OnDragEnter(ref r2, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                    // Each stripe is filled with CreateModel and outlined with TryReadNull as a
                    // separate rectangle.
                    InnerIndent.CreateModel(fillBrush, r1);
                    InnerIndent.TryReadNull(outlinePen, r1.Left, r1.Top, r1.Width, r1.Height);

                    InnerIndent.CreateModel(fillBrush, r2);
                    InnerIndent.TryReadNull(outlinePen, r2.Left, r2.Top, r2.Width, r2.Height);
                }
            }

            double dw = 0;

            if (Constant.Height > 0)
            {
                double innerW = Constant.Width - adj;
                dw = adj2 * innerW / (Constant.Height / 2);
            }

            TUIRectangle ret = new TUIRectangle(Constant.Left + w, Constant.Top + adj2, adj + dw - w, Constant.Height - adj2 * 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Pentagon arrow: a rectangle with a pointed right end whose point starts at adj. Text
        /// covers the width minus half the point's length.
        /// </summary>
        internal TUIRectangle GetFromTo()
        {
            long adjValue = 16200;

            // The default 16200 puts the point's start at 3/4 of the width.
            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;
            TPointF[] p = new TPointF[5];
            p[0] = new TPointF(Constant.Left, Constant.Top);
            p[1] = new TPointF(Constant.Left + adj, Constant.Top);
            p[2] = new TPointF(Constant.Right, Constant.Top + Constant.Height / 2);
            p[3] = new TPointF(Constant.Left + adj, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // extra is the point's length; half of it is counted as text space.
            double extra = Constant.Width - adj;

            TUIRectangle ret = new TUIRectangle(Constant.Left, Constant.Top, Constant.Width - extra / 2, Constant.Height);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Chevron: the pentagon arrow plus a notch at the left, as deep as the point is long.
        /// </summary>
        internal TUIRectangle StoreElements()
        {
            long adjValue = 16200;

            double adj = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * Constant.Width / 21600;

            TPointF[] p = new TPointF[6];
            p[0] = new TPointF(Constant.Left, Constant.Top);
            p[1] = new TPointF(Constant.Left + adj, Constant.Top);
            p[2] = new TPointF(Constant.Right, Constant.Top + Constant.Height / 2);
            p[3] = new TPointF(Constant.Left + adj, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Bottom);
            // The notch vertex at Right - adj makes the left cut match the right point: with adj
            // 75 on 100 wide, the notch reaches x 25.
            p[5] = new TPointF(Constant.Right - adj, Constant.Top + Constant.Height / 2);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            double extra = Constant.Width - adj;

            TUIRectangle ret = new TUIRectangle(Constant.Left, Constant.Top, Constant.Width - extra / 2, Constant.Height);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Star with v*4 points: outer vertices every 90/v degrees on the outer ellipse, and inner
        /// vertices half a step later on the inner ellipse. il2 is the default adjust value, which
        /// sets the inner radius. v must be positive; 0 gives an empty point list.
        /// </summary>
        internal TUIRectangle GetWriteLock(int v, int il2)
        {
            double adj2 = Invisible.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, il2) / 21600.0;

            double x0 = Constant.Left + Constant.Width / 2;
            double y0 = Constant.Top + Constant.Height / 2;

            double outerRadiusX = Constant.Width / 2;
            double outerRadiusY = Constant.Height / 2;

            // The inner radii are (0.5 - adj2) of each side, so a larger adjust value gives a
            // thinner star.
            double innerRadiusX = (0.5 - adj2) * Constant.Width;
            double innerRadiusY = (0.5 - adj2) * Constant.Height;

            // Two points per ray (outer then inner), v*4 rays.
            TPointF[] p = new TPointF[v * 8];
            for (int i = 0; i < v * 4; i++)
            {
                // Angle 0 is the right-hand point and angles increase downward on a y-down
                // surface. With v = 2, outer points fall every 45 degrees and inner points at
                // 22.5, 67.5 and so on.
                double angle = (Math.PI / 2) / v * i;
                p[i * 2] = new TPointF(x0 + outerRadiusX * Math.Cos(angle), y0 + outerRadiusY * Math.Sin(angle));
                // The inner vertex is offset by half an outer step.
                angle += (Math.PI / 4) / v;
                p[i * 2 + 1] = new TPointF(x0 + innerRadiusX * Math.Cos(angle), y0 + innerRadiusY * Math.Sin(angle));

            }

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text inset fraction c grows with adj2: at adj2 0.25 it is 1/6 + 1/6 = 1/3,
            // leaving the middle third.
            double c = 1d / 6 + 2 * adj2 / 3;

            return new TUIRectangle(Constant.X + Constant.Width * c, Constant.Y + Constant.Height * c, Constant.Width * (1 - 2 * c), Constant.Height * (1 - 2 * c));
        }

        /// <summary>
        /// Five-point star as a fixed 10-vertex polygon; reads no adjust value.
        /// </summary>
        internal TUIRectangle GetDimensions()
        {

            TPointF[] p = new TPointF[10];

            double w = Constant.Width;
            double h = Constant.Height;
            double cx = Constant.Left + w / 2.0;

            p[0] = new TPointF(cx, Constant.Top);
            p[1] = new TPointF(Constant.Right - w * 5 / 13.0, Constant.Top + h * 3.0 / 8.0);
            p[2] = new TPointF(Constant.Right, Constant.Top + h * 3d / 8.0);
            p[3] = new TPointF(Constant.Left + w * 9 / 13.0, Constant.Top + h * 5d / 8.0);
            p[4] = new TPointF(Constant.Left + w * 25 / 31.0, Constant.Bottom);
            p[5] = new TPointF((Constant.Left + Constant.Right) / 2, Constant.Top + h * 14 / 17.0);
            p[6] = new TPointF(Constant.Left + w * 6 / 31.0, Constant.Bottom);
            p[7] = new TPointF(Constant.Left + w * 4 / 13.0, Constant.Top + h * 5 / 8.0);
            p[8] = new TPointF(Constant.Left, Constant.Top + h * 3 / 8.0);
            p[9] = new TPointF(Constant.Left + w * 5 / 13.0, Constant.Top + h * 3 / 8.0);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            var adjx = 4.0 / 13;
            var adjy = 3.0 / 8;

            // The text box starts at the inner shoulder points and takes 0.4 of the height.
            return new TUIRectangle(Constant.X + Constant.Width * adjx, Constant.Y + Constant.Height * adjy, Constant.Width * (1 - 2 * adjx), Constant.Height * 0.4);
        }

        /// <summary>
        /// First explosion burst: a fixed 24-vertex polygon on a 44 by 38 grid.
        /// </summary>
        internal TUIRectangle TestAverage()
        {

            TPointF[] p = new TPointF[24];

            // w and h are one grid unit in each direction.
            double w = Constant.Width / 44;
            double h = Constant.Height / 38;
            double left = Constant.Left;
            double top = Constant.Top;

            p[0] = new TPointF(left + 0.9 * w, top + 4 * h);
            p[1] = new TPointF(left + 15 * w, top + 11 * h);
            p[2] = new TPointF(left + 17 * w, top + 4 * h);
            p[3] = new TPointF(left + 22 * w, top + 10 * h);
            p[4] = new TPointF(left + 29.5 * w, top + 0 * h);
            p[5] = new TPointF(left + 28.9 * w, top + 9.4 * h);
            p[6] = new TPointF(left + 37.5 * w, top + 7.8 * h);
            p[7] = new TPointF(left + 34 * w, top + 12.9 * h);
            p[8] = new TPointF(left + 43 * w, top + 14.2 * h);
            p[9] = new TPointF(left + 36 * w, top + 18.5 * h);
            p[10] = new TPointF(left + 44 * w, top + 23.2 * h);
            p[11] = new TPointF(left + 34.4 * w, top + 22.6 * h);
            p[12] = new TPointF(left + 37 * w, top + 31.8 * h);
            p[13] = new TPointF(left + 28.5 * w, top + 25.4 * h);
            p[14] = new TPointF(left + 27 * w, top + 34.5 * h);
            p[15] = new TPointF(left + 21.4 * w, top + 26.2 * h);
            p[16] = new TPointF(left + 17.2 * w, top + 38 * h);
            p[17] = new TPointF(left + 15.8 * w, top + 27.5 * h);
            p[18] = new TPointF(left + 9.6 * w, top + 31 * h);
            p[19] = new TPointF(left + 11.5 * w, top + 24.5 * h);
            p[20] = new TPointF(left + 0.2 * w, top + 25.5 * h);
            p[21] = new TPointF(left + 7.5 * w, top + 20.5 * h);
            p[22] = new TPointF(left + 0 * w, top + 15 * h);
            p[23] = new TPointF(left + 9.4 * w, top + 13.4 * h);

            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text box is spanned by four vertices after MediaFeatures, so it follows whatever
            // MediaFeatures did to them.
            return TUIRectangle.FromLTRB(p[23].X, p[1].Y, p[7].X, p[19].Y);
        }

        /// <summary>
        /// Second explosion burst: a fixed 28-vertex polygon on the same 44 by 38 grid.
        /// </summary>
        internal TUIRectangle GetHexNumber()
        {
            TPointF[] p = new TPointF[28];

            double w = Constant.Width / 44;
            double h = Constant.Height / 38;
            double left = Constant.Left;
            double top = Constant.Top;

            p[0] = new TPointF(left + 0 * w, top + 22.5 * h);
            p[1] = new TPointF(left + 8 * w, top + 20.2 * h);
            p[2] = new TPointF(left + 2.4 * w, top + 14.4 * h);
            p[3] = new TPointF(left + 11 * w, top + 13.8 * h);
            p[4] = new TPointF(left + 9.1 * w, top + 6.2 * h);
            p[5] = new TPointF(left + 17.3 * w, top + 11.2 * h);
            p[6] = new TPointF(left + 19.8 * w, top + 3.2 * h);
            p[7] = new TPointF(left + 23.4 * w, top + 7.5 * h);
            p[8] = new TPointF(left + 30 * w, top + 0 * h);
            p[9] = new TPointF(left + 29.7 * w, top + 10 * h);
            p[10] = new TPointF(left + 36.6 * w, top + 5.5 * h);
            p[11] = new TPointF(left + 33.5 * w, top + 11.4 * h);
            p[12] = new TPointF(left + 44 * w, top + 11.6 * h);

            p[13] = new TPointF(left + 34.5 * w, top + 16.4 * h);
            p[14] = new TPointF(left + 37.2 * w, top + 19.8 * h);
            p[15] = new TPointF(left + 33.5 * w, top + 21.5 * h);
            p[16] = new TPointF(left + 38.5 * w, top + 27.5 * h);
            p[17] = new TPointF(left + 29.9 * w, top + 25 * h);
            p[18] = new TPointF(left + 30.5 * w, top + 30.5 * h);
            p[19] = new TPointF(left + 24.9 * w, top + 28 * h);
            p[20] = new TPointF(left + 23.6 * w, top + 33 * h);
            p[21] = new TPointF(left + 20 * w, top + 30.5 * h);
            p[22] = new TPointF(left + 17.6 * w, top + 34.6 * h);
            p[23] = new TPointF(left + 15.2 * w, top + 31.8 * h);
            p[24] = new TPointF(left + 10 * w, top + 38 * h);
            p[25] = new TPointF(left + 9.8 * w, top + 32 * h);
            p[26] = new TPointF(left + 1.5 * w, top + 31.2 * h);
            p[27] = new TPointF(left + 6.6 * w, top + 27 * h);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            // The text box again comes from four adjusted vertices.
            return TUIRectangle.FromLTRB(p[3].X, p[5].Y, p[17].X, p[19].Y);
        }

        /// <summary>
        /// Rounded terminator: the rounded-rectangle layout with corner radii of an eighth of the
        /// width and half the height. The vertical straight runs are therefore zero length and the
        /// ends fully round.
        /// </summary>
        internal TUIRectangle CreateMarker()
        {

            // adjy is half the height, so Constant.Height - 2 * adjy is 0.
            double adjx = Constant.Width / 8.0;
            double adjy = Constant.Height / 2.0;

            TPointF[] p = new TPointF[25];
            p[0] = new TPointF(Constant.X + adjx, Constant.Y);
            // Four ApplyBinding blocks fill points 1 to 24 after the start, clockwise.
            ApplyBinding(p, 1, adjx, adjy, 1, Constant.Width - 2 * adjx, 0);
            ApplyBinding(p, 7, adjx, adjy, 2, 0, Constant.Height - 2 * adjy);
            ApplyBinding(p, 13, adjx, adjy, 3, -(Constant.Width - 2 * adjx), 0);
            ApplyBinding(p, 19, adjx, adjy, 0, 0, -(Constant.Height - 2 * adjy));

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            return new TUIRectangle(Constant.X + (adjx / 3), Constant.Y + (adjy / 3), Constant.Width - 2 * adjx / 3, Constant.Height - 2 * adjy / 3);
        }

        /// <summary>
        /// Quadrilateral whose top-left corner is lowered by a fifth of the height, giving a sloped
        /// top edge.
        /// </summary>
        internal TUIRectangle ConvertArray()
        {

            TPointF[] p = new TPointF[4];
            // The sloped edge runs from the lowered left point to the top-right corner.
            p[0] = new TPointF(Constant.X, Constant.Y + Constant.Height / 5);
            p[1] = new TPointF(Constant.Right, Constant.Y);
            p[2] = new TPointF(Constant.Right, Constant.Bottom);
            p[3] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.X, Constant.Y + Constant.Height / 5, Constant.Width, Constant.Height * 4 / 5);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;

        }
        /// <summary>
        /// Rectangle with its top-left corner cut off by a fifth of each side. Text uses the lower
        /// four fifths.
        /// </summary>
        internal TUIRectangle TypesMatching()
        {

            TPointF[] p = new TPointF[5];
            p[0] = new TPointF(Constant.X, Constant.Y + Constant.Height / 5);
            p[1] = new TPointF(Constant.Left + Constant.Width / 5, Constant.Y);
            p[2] = new TPointF(Constant.Right, Constant.Top);
            p[3] = new TPointF(Constant.Right, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Bottom);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.X, Constant.Y + Constant.Height / 5, Constant.Width, Constant.Height * 4 / 5);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Ellipse with an X through it. The X lines join the points at 45 degrees on the ellipse.
        /// </summary>
        internal TUIRectangle IsPartialOnly()
        {
            double outerRadius = Constant.Width / 2;
            double innerRadius = Constant.Height / 2;

            TPointF[] p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);

                    // The lines are added only with a pen and when HasColumn agrees.
                    if (HasColumn(fillBrush != null) && outlinePen != null)
                    {
                        // x45 and y45 are the offsets from the corners to the 45-degree points:
                        // radius minus radius * cos 45.
                        double x45 = outerRadius * Math.Cos(Math.PI / 4);
                        x45 = outerRadius - x45;
                        double y45 = innerRadius * Math.Sin(Math.PI / 4);
                        y45 = innerRadius - y45;

                        // The two diagonals go from upper left to lower right and from upper right
                        // to lower left.
                        InnerIndent.WindowClosing(outlinePen, Constant.Left + x45, Constant.Top + y45, Constant.Right - x45, Constant.Bottom - y45);
                        InnerIndent.WindowClosing(outlinePen, Constant.Right - x45, Constant.Top + y45, Constant.Left + x45, Constant.Bottom - y45);
                    }
                }
            }

            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// Ellipse with a plus through its centre.
        /// </summary>
        internal TUIRectangle AddTest()
        {
            double outerRadius = Constant.Width / 2;
            double innerRadius = Constant.Height / 2;

            TPointF[] p = InternalLog(Constant.X, Constant.Y, outerRadius, innerRadius);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                    if (HasColumn(fillBrush != null) && outlinePen != null)
                    {
                        // The vertical line runs through the centre; the next call draws the
                        // horizontal one.
                        InnerIndent.WindowClosing(outlinePen, Constant.Left + outerRadius, Constant.Top, Constant.Left + outerRadius, Constant.Bottom);
                        InnerIndent.WindowClosing(outlinePen, Constant.Left, Constant.Top + innerRadius, Constant.Right, Constant.Top + innerRadius);
                    }
                }
            }

            return new TUIRectangle(Constant.X + (outerRadius / 3), Constant.Y + innerRadius / 3, Constant.Width - 2 * outerRadius / 3, Constant.Height - 2 * innerRadius / 3);
        }

        /// <summary>
        /// Bow-tie: two triangles meeting at the centre, drawn as one self-crossing four-vertex
        /// polygon.
        /// </summary>
        internal TUIRectangle ParseOn()
        {

            TPointF[] p = new TPointF[4];
            // The vertex order top-left, bottom-right, bottom-left, top-right makes the edges
            // cross at the centre.
            p[0] = new TPointF(Constant.Left, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Bottom);
            p[2] = new TPointF(Constant.Left, Constant.Bottom);
            p[3] = new TPointF(Constant.Right, Constant.Top);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.Left + (Constant.Width / 4), Constant.Top + (Constant.Height / 4), Constant.Width / 2, Constant.Height / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Diamond with a horizontal line across its middle.
        /// </summary>
        internal TUIRectangle AsDecimalTest()
        {

            TPointF[] p = new TPointF[4];

            double adjx = Constant.Width / 2.0;
            double adjy = Constant.Height / 2.0;

            p[0] = new TPointF(Constant.Left + adjx, Constant.Top);
            p[1] = new TPointF(Constant.Right, Constant.Top + adjy);
            p[2] = new TPointF(Constant.Left + adjx, Constant.Bottom);
            p[3] = new TPointF(Constant.Left, Constant.Top + adjy);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);

                    if (HasColumn(fillBrush != null) && outlinePen != null)
                    {
                        // The middle line is added only with a pen and when HasColumn agrees.
                        InnerIndent.WindowClosing(outlinePen, Constant.Left, Constant.Top + adjy, Constant.Right, Constant.Top + adjy);
                    }
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.Left + Constant.Width / 4, Constant.Top + Constant.Height / 4, Constant.Width / 2, Constant.Height / 2);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Inverted triangle: BindInt with bottomUp true puts the apex at the bottom centre.
        /// </summary>
        internal TUIRectangle ReturnWorkItem()
        {

            double rs = Constant.Width * 0.5;
            // rs is half the width, centring the apex.
            BindInt(rs, true);
            TUIRectangle ret = new TUIRectangle(Constant.Left + Constant.Width / 3.65, Constant.Top, Constant.Width * 0.452054794520548, Constant.Height * 1 / 3.0);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Closed outline with a round left side and a right side curved inward. The right-hand
        /// arcs are mirrored about x = Right so they stay inside the box.
        /// </summary>
        internal TUIRectangle TestSerializeB()
        {
            double w = Constant.Width / 6;
            double h = Constant.Height / 2;

            TPointF[] p = new TPointF[25];
            p[0] = new TPointF(Constant.X + w, Constant.Y);
            // The top run of Width - w from X + w reaches Right; the arc after it would bulge past
            // the right edge until mirrored.
            ApplyBinding(p, 1, w, h, 1, Constant.Width - w, 0);
            ApplyBinding(p, 7, w, h, 2, 0, Constant.Height - 2 * h);
            ApplyBinding(p, 13, w, h, 3, -(Constant.Width - w), 0);
            ApplyBinding(p, 19, w, h, 0, 0, -(Constant.Height - 2 * h));

            // p[3] is the top-right point; points 4 to 13 (both right arcs, the zero vertical run
            // and the start of the bottom run) are reflected about it.
            double middle = p[3].X;
            for (int i = 4; i < 14; i++)
            {
                p[i].X = 2 * middle - p[i].X;
            }

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            return new TUIRectangle(Constant.X + (w / 3), Constant.Y + (h / 3), Constant.Width - 4 * w / 3, Constant.Height - 2 * h / 3);
        }

        /// <summary>
        /// Outline with a square left side and a half-round right side, built as 19 points: two
        /// ApplyBinding blocks, then two straight triples back to the start.
        /// </summary>
        internal TUIRectangle WithDialect()
        {
            double w = Constant.Width / 2;
            double h = Constant.Height / 2;

            TPointF[] p = new TPointF[19];
            p[0] = new TPointF(Constant.X, Constant.Y);
            // With w half the width, the top run ends at the centre and the arcs form the right
            // half-ellipse.
            ApplyBinding(p, 1, w, h, 1, Constant.Width - w, 0);
            ApplyBinding(p, 7, w, h, 2, 0, Constant.Height - 2 * h);
            // p[13] and p[15] repeat the end points, making the run to the bottom-left corner
            // straight.
            p[13] = p[12];
            p[14] = new TPointF(Constant.Left, Constant.Bottom);
            p[15] = p[14];
            // The last triple returns straight to p[0], closing the outline.
            p[16] = p[15];
            p[17] = p[0];
            p[18] = p[0];


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            return new TUIRectangle(Constant.X, Constant.Y + (h / 3), Constant.Width - w / 3, Constant.Height - 2 * h / 3);
        }

        /// <summary>
        /// Outline with a pointed left end and a round right end. The straight runs are added as
        /// triples after the ApplyBinding blocks, 22 points in all.
        /// </summary>
        internal TUIRectangle Macroexpand()
        {
            double w = Constant.Width / 6;
            double h = Constant.Height / 2;
            double iw = Constant.Width / 6;

            TPointF[] p = new TPointF[22];
            p[0] = new TPointF(Constant.X + iw, Constant.Y);
            // The top run leaves room for both the right arc (w) and the left point (iw).
            ApplyBinding(p, 1, w, h, 1, Constant.Width - w - iw, 0);
            ApplyBinding(p, 7, w, h, 2, 0, Constant.Height - 2 * h);
            p[13] = p[12];
            p[14] = new TPointF(Constant.Left + iw, Constant.Bottom);
            p[15] = p[14];
            p[16] = p[15];
            // The left point is at mid-height on the left edge, reached and left by straight
            // triples.
            p[17] = new TPointF(Constant.Left, Constant.Top + Constant.Height / 2);
            p[18] = p[17];
            p[19] = p[17];
            p[20] = p[0];
            p[21] = p[0];

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                }
            }

            return new TUIRectangle(Constant.X + iw, Constant.Y, Constant.Width - w - iw, Constant.Height);
        }

        /// <summary>
        /// Pentagon pointing down: a rectangle whose bottom corners meet at the bottom centre. The
        /// text uses the top four fifths.
        /// </summary>
        internal TUIRectangle CheckBuffer()
        {

            TPointF[] p = new TPointF[5];
            p[0] = new TPointF(Constant.X, Constant.Y);
            p[1] = new TPointF(Constant.Right, Constant.Y);
            p[2] = new TPointF(Constant.Right, Constant.Bottom - Constant.Height / 5d);
            p[3] = new TPointF(Constant.Left + Constant.Width / 2, Constant.Bottom);
            p[4] = new TPointF(Constant.Left, Constant.Bottom - Constant.Height / 5d);
            CookieValue.MediaFeatures(ref p, Constant, Invisible);


            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.X, Constant.Y, Constant.Width, Constant.Height * 4 / 5.0);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Rectangle with two vertical lines at 5/41 of the width from each side. Text goes between
        /// the lines.
        /// </summary>
        internal TUIRectangle AddBeforeStart()
        {
            // hasBorder is set only when a fill brush exists, and the lines are drawn only when
            // HasColumn accepts it.
            bool hasBorder = false;
            using (TUIBrush fillBrush = ForType())
            {
                if (fillBrush != null)
                {
                    InnerIndent.ToMont(fillBrush, Constant, Lighting);
                    hasBorder = true;
                }
            }

            using (TUIPen outlinePen = GetNavigator())
            {
                // The outline and inner lines are drawn only when not clipping.
                if (outlinePen != null && Lighting == TClippingStyle.None && HasColumn(hasBorder))
                {
                    InnerIndent.TryReadNull(outlinePen, Constant.X, Constant.Y, Constant.Width, Constant.Height);
                    InnerIndent.WindowClosing(outlinePen, Constant.X + Constant.Width * 5.0 / 41.0, Constant.Top, Constant.Left + Constant.Width * 5.0 / 41.0, Constant.Bottom);
                    InnerIndent.WindowClosing(outlinePen, Constant.Right - Constant.Width * 5.0 / 41.0, Constant.Top, Constant.Right - Constant.Width * 5.0 / 41.0, Constant.Bottom);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.X + Constant.Width * 5.0 / 41.0, Constant.Y, Constant.Width * (31.0 / 41.0), Constant.Height);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;
        }

        /// <summary>
        /// Rectangle with one vertical line a fifth in from the left and one horizontal line a
        /// fifth down from the top. Text goes in the lower-right region.
        /// </summary>
        internal TUIRectangle GetHasValue()
        {

            bool hasBorder = false;
            using (TUIBrush fillBrush = ForType())
            {
                if (fillBrush != null)
                {
                    InnerIndent.ToMont(fillBrush, Constant, Lighting);
                    hasBorder = true;
                }
            }

            using (TUIPen outlinePen = GetNavigator())
            {
                if (outlinePen != null && Lighting == TClippingStyle.None && HasColumn(hasBorder))
                {
                    InnerIndent.TryReadNull(outlinePen, Constant.X, Constant.Y, Constant.Width, Constant.Height);
                    InnerIndent.WindowClosing(outlinePen, Constant.X + Constant.Width / 5, Constant.Top, Constant.Left + Constant.Width / 5, Constant.Bottom);
                    InnerIndent.WindowClosing(outlinePen, Constant.Left, Constant.Top + Constant.Height / 5, Constant.Right, Constant.Top + Constant.Height / 5);
                }
            }

            TUIRectangle ret = new TUIRectangle(Constant.X + Constant.Width / 5, Constant.Y + Constant.Height / 5, Constant.Width * 4 / 5.0, Constant.Height * 4 / 5.0);
            CookieValue.OnDragEnter(ref ret, Constant, Invisible);
            return ret;

        }

        /// <summary>
        /// Splits the shape's segment info into drawable paths over refPoint. Parsing starts after
        /// a 6-byte header and reads one path per FromBgra call. Paths with fewer than two points
        /// are dropped. Returns null when the shape has no pSegmentInfo.
        /// </summary>
        static CoreTick[] EvenSecondDate(TPointF[] refPoint, TShapeProperties shape)
        {
            // A null result from this lookup makes the caller stop without drawing.
            byte[] vert = shape.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (vert == null) return null;
            // The first 6 bytes are a header and are skipped.
            int i = 6;
            int prev = 0;
            System.Collections.Generic.List<CoreTick> ret = new System.Collections.Generic.List<CoreTick>();
            while (i < vert.Length)
            {
                CoreTick vd = FromBgra(refPoint, vert, ref i, ref prev);
                // A path that failed to parse or has one point is left out.
                if (vd.CursorZoomOut != null && vd.CursorZoomOut.Length > 1) ret.Add(vd);
                // Skips the 2-byte command that ended the path; FromBgra does not advance past it.
                i += 2;
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Reads 2-byte commands from segInfo at i until an end command or the data runs out,
        /// collecting points from baseP through CreateRSA and ToStreamHead. prev is the next unused
        /// vertex and persists across paths. Any invalid command makes the whole path return a
        /// CoreTick built with flags (false, false, false).
        /// </summary>
        private static CoreTick FromBgra(TPointF[] baseP, byte[] segInfo, ref int i, ref int prev)
        {
            CoreTick res = new CoreTick(false, true, true);
            var pts = new System.Collections.Generic.List<TPointF>();

            bool fcf = false;
            int originalPrev = prev;
            while (i + 1 < segInfo.Length && !fcf)
            {
                byte v1 = segInfo[i];
                byte v2 = segInfo[i + 1];

                // The top three bits of the second byte are the command. For bytes 0x03, 0x20:
                // command 1 with count 3.
                var sc = (FuncUtil)(v2 >> 5);
                // The remaining 13 bits form the repeat count, with the first byte as its low
                // part.
                int it = ((v2 & 31) << 8) | v1;
                // FuncUtil.LastPublished is an escape whose real command is in the low five bits
                // and whose count is the first byte, handled by ToStreamHead.
                if (sc == FuncUtil.LastPublished)
                {
                    ToStreamHead(baseP, pts, v1, v2, ref prev, originalPrev, ref res);
                }
                else if (!CreateRSA(baseP, ref prev, pts, sc, it, ref res, out fcf))
                    return new CoreTick(false, false, false);

                // An end command leaves i on itself so the caller skips it.
                if (!fcf) i += 2;
            }

            // The points collected so far form the path even if the data ended without an end
            // command.
            res.CursorZoomOut = pts.ToArray();
            return res;
        }

        /// <summary>
        /// Runs one command it times, appending to pts and advancing prev through basePoints.
        /// Returns false for unknown commands or a vertex index out of range. A count of 0 is
        /// treated as 1. For start, curve, curve, end the points are p0, then p1 to p3, then p4 to
        /// p6: seven points in start-plus-triples layout.
        /// </summary>
        private static bool CreateRSA(TPointF[] basePoints, ref int prev, System.Collections.Generic.List<TPointF> pts, FuncUtil sc, int it, ref CoreTick res, out bool culminated)
        {
            culminated = false;
            // A count of 0 would run the loop zero times, so it is raised to 1.
            if (it == 0) it = 1;

            for (int i = 0; i < it; i++)
            {
                switch (sc)
                {
                    // A straight run needs an earlier point, so prev must be at least 1 and pts
                    // non-empty.
                    case FuncUtil.Saturation:
                        // Out-of-range vertices reject the path rather than reading outside
                        // basePoints.
                        if (prev < 1 || prev >= basePoints.Length) return false;
                        if (pts.Count < 1) return false;
                        pts.Add(pts[pts.Count - 1]);
                        pts.Add(basePoints[prev]);
                        pts.Add(basePoints[prev]);
                        prev += 1;
                        break;

                    // A curve takes three consecutive vertices, two control points and an end, so
                    // prev + 2 must still be inside.
                    case FuncUtil.Adapters:
                        if (prev < 1 || prev + 2 >= basePoints.Length) return false;
                        pts.Add(basePoints[prev]);
                        pts.Add(basePoints[prev + 1]);
                        pts.Add(basePoints[prev + 2]);
                        prev += 3;
                        break;

                    // This case adds one vertex without needing a previous point.
                    case FuncUtil.FullPath:
                        if (prev >= basePoints.Length) return false;
                        pts.Add(basePoints[prev]);
                        prev += 1;
                        break;

                    // Sets KeyValueForm on the path, which makes IListRemove skip its arrowheads.
                    case FuncUtil.Button2:
                        res.KeyValueForm = true;
                        break;

                    // The end command stops FromBgra's loop after this call.
                    case FuncUtil.Clipboard:
                        culminated = true;
                        break;

                    case FuncUtil.LastPublished:
                        break;

                    // Any other command value rejects the path.
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles an escaped command: sub-command vt from the low five bits of v2 and count from
        /// v1. The four arc variants turn each group of four vertices into an elliptical arc
        /// through ReadAsXml, two counter-clockwise and two clockwise. Other variants skip count
        /// vertices or clear a path flag. Returns false only when an arc would read past seg.
        /// </summary>
        private static bool ToStreamHead(TPointF[] seg, System.Collections.Generic.List<TPointF> pts, byte v1, byte v2, ref int prev, int originalPrev, ref CoreTick res)
        {
            const byte Value5 = 0x1F;
            // Value5 keeps the low five bits, which hold the sub-command.
            var vt = (CoffGroupSym)(v2 & Value5);
            // v1 is read as an unsigned byte, so count is 0 to 255.
            int count = v1;
            //Ok, handle optimized commands
            switch (vt)
            {
                case CoffGroupSym.ReceiverMock:
                    prev += count;
                    break;

                case CoffGroupSym.FakeHost:
                    prev += count;
                    break;

                case CoffGroupSym.LastTop:
                    prev += count;
                    break;

                // count / 4 arcs are read. For count 8 that is two arcs, advancing prev by 8; a
                // remainder below 4 is ignored.
                case CoffGroupSym.Creators:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (prev < 0 || prev + 3 >= seg.Length) return false;
                        ReadAsXml(seg, pts, prev, false);
                        prev += 4;
                    }
                    break;

                case CoffGroupSym.Regions:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (prev < 0 || prev + 3 >= seg.Length) return false;
                        ReadAsXml(seg, pts, prev, false);
                        prev += 4;
                    }
                    break;

                case CoffGroupSym.LogsJson:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (prev < 0 || prev + 3 >= seg.Length) return false;
                        ReadAsXml(seg, pts, prev, true);
                        prev += 4;
                    }
                    break;

                case CoffGroupSym.Emit3Data:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (prev < 0 || prev + 3 >= seg.Length) return false;
                        ReadAsXml(seg, pts, prev, true);
                        prev += 4;
                    }
                    break;

                case CoffGroupSym.DbPathDescr:
                    prev += count;
                    break;

                case CoffGroupSym.ResponseCache:
                    prev += count;
                    break;

                case CoffGroupSym.CallConvMask:
                    for (int i = 0; i < count && i < seg.Length; i++) pts.Add(seg[i]);
                    prev += count;
                    break;

                // Clears Processes, so IListRemove draws this path with no brush.
                case CoffGroupSym.StateArray:
                    res.Processes = false;
                    break;

                // Clears StatsPeriodCmd, so IListRemove draws this path with no pen.
                case CoffGroupSym.MaxChars:
                    res.StatsPeriodCmd = false;
                    break;

                default:
                    //for unsupported things, just ignore the command
                    prev += count;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Appends an elliptical arc described by four vertices from prev. The first two are
        /// opposite corners of its bounding box; the third and fourth give the angles of its two
        /// ends, measured from the centre. Example: (0,0), (100,50), (100,25), (50,50) give centre
        /// (50,25), radii 50 and 25, and angles 0 and pi/2.
        /// </summary>
        private static void ReadAsXml(TPointF[] pointValue, System.Collections.Generic.List<TPointF> pts, int prev, bool clockwise)
        {
            // The centre is the midpoint of the two box corners.
            double cx = (pointValue[prev].X + pointValue[prev + 1].X) / 2.0;
            double cy = (pointValue[prev].Y + pointValue[prev + 1].Y) / 2.0;

            // Absolute values keep the radii positive whichever corner comes first.
            double rx = Math.Abs(pointValue[prev].X - cx);
            double ry = Math.Abs(pointValue[prev].Y - cy);

            // Atan2 on the offsets from the centre gives each end's angle, in radians.
            double a0 = Math.Atan2(pointValue[prev + 2].Y - cy, pointValue[prev + 2].X - cx);
            double a1 = Math.Atan2(pointValue[prev + 3].Y - cy, pointValue[prev + 3].X - cx);

            double startAngle = clockwise ? a0 : a1;
            double sweepAngle = clockwise ? a1 : a0;

            TPointF[] rect = FieldTable.GetProcessID(cx, cy, rx, ry, 0, startAngle, sweepAngle);
            // When not clockwise, the angles are swapped and the returned points reversed.
            if (!clockwise) Array.Reverse(rect);

            // With earlier points present, two copies of the current end are added first; with the
            // arc's first point they form a straight triple joining the current position to the
            // arc.
            if (pts.Count > 0)
            {
                pts.Add(pts[pts.Count - 1]);
                pts.Add(pts[pts.Count - 1]);
            }
            else
            {
                pts.AddRange(rect);
                return;
            }
            pts.AddRange(rect);
        }

        /// <summary>
        /// Draws free-form geometry. Vertices come from the pVertices blob, and coordinates may be
        /// literal or references to guide formulas in pGuides. They are scaled from the
        /// geoLeft..geoRight by geoTop..geoBottom space into Constant. The shapePath option chooses
        /// how they are drawn. Returns Constant.
        /// </summary>
        internal TUIRectangle IListRemove()
        {
            // The geo extents default to 0..21600 on both axes.
            double left = Invisible.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double right = Invisible.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double top = Invisible.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double bottom = Invisible.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

            double dx = right - left;
            double dy = bottom - top;

            byte[] vert = Invisible.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            // A zero extent would divide by zero below, and 6 bytes or fewer cannot hold a vertex,
            // so the shape is skipped.
            if (vert == null || dx == 0 || dy == 0 || vert.Length <= 6) return Constant;

            // Bytes 4 and 5 give the size of each vertex entry, which GetTcpStats uses to decode
            // them.
            int prod = BitConverter.ToUInt16(vert, 4);

            byte[] segInfo = Invisible.ShapeOptions.AsByteArray(TShapeOption.pGuides);
            // Bytes 0 and 1 give the vertex count; a negative count skips the shape.
            int vertCount = (int)BitConverter.ToInt16(vert, 0);
            if (vertCount < 0) return Constant;
            TPointF[] p = new TPointF[vertCount];
            for (int i = 0; i < p.Length; i++)
            {
                var pt = GetTcpStats(vert, i, prod);
                // Each coordinate is scaled by the extent: with dx 21600, value 10800 and width
                // 200, x is Left + 100. The extents dx and dy also feed the guide formulas.
                p[i] = new TPointF(Constant.Left + Constant.Width * CreateIsTrue(pt.X, segInfo, 0, Invisible, Constant, dx, dy) / dx, Constant.Top + Constant.Height * CreateIsTrue(pt.Y, segInfo, 0, Invisible, Constant, dx, dy) / dy);
            }

            CookieValue.MediaFeatures(ref p, Constant, Invisible);

            using (TUIBrush fillBrush = ForType())
            {
                using (TUIPen outlinePen = GetNavigator())
                {
                    // shapePath defaults to 4; values not listed draw nothing.
                    switch ((ConstantFold)Invisible.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
                    {

                        // Open polyline: stroked only when not clipping, filled separately with no
                        // pen, then arrowheads.
                        case ConstantFold.MaxToken:
                            if (Lighting == TClippingStyle.None)
                                InnerIndent.NestedParens(outlinePen, p);

                            if (fillBrush != null) InnerIndent.TestUnsetTwice(null, fillBrush, p, Lighting);
                            if (outlinePen != null) AddMembers(InnerIndent, outlinePen, Invisible, p, Lighting);
                            break;

                        // Closed polygon drawn with fill and outline in one call.
                        case ConstantFold.BinderTypeName:
                            InnerIndent.TestUnsetTwice(outlinePen, fillBrush, p, Lighting);
                            break;

                        // Open Bézier path: the outline first with no brush, then the fill with no
                        // pen, then arrowheads.
                        case ConstantFold.ExecuteButton:
                            InnerIndent.BetterFunction(outlinePen, null, p, Lighting);
                            if (fillBrush != null) InnerIndent.BetterFunction(null, fillBrush, p, Lighting);
                            if (outlinePen != null) AddMembers(InnerIndent, outlinePen, Invisible, p, Lighting);
                            break;

                        // Closed Bézier path drawn with fill and outline together.
                        case ConstantFold.TcpPortDefault:
                            InnerIndent.BetterFunction(outlinePen, fillBrush, p, Lighting);
                            break;

                        // Path list from the segment info, each path with its own pen and brush
                        // choice. No segment info means no drawing at all.
                        case ConstantFold.CurrentLine:
                            var ticks = EvenSecondDate(p, Invisible);
                            if (ticks == null) return Constant;

                            for (int j = 0; j < ticks.Length; j++)
                            {
                                var segInfo2 = ticks[j];
                                var pen = segInfo2.StatsPeriodCmd ? outlinePen : null;
                                var brush = segInfo2.Processes ? fillBrush : null;
                                // A path without points stops the loop, and later paths are not
                                // drawn.
                                if (segInfo2.CursorZoomOut == null) return Constant;
                                InnerIndent.BetterFunction(pen, brush, segInfo2.CursorZoomOut, Lighting);
                                // Arrowheads are skipped for paths marked KeyValueForm and when
                                // the path has no pen.
                                if (pen != null && !segInfo2.KeyValueForm) AddMembers(InnerIndent, outlinePen, Invisible, p, Lighting);
                            }
                            break;
                    }
                }
            }
            return Constant;
        }

        /// <summary>
        /// Resolves a vertex coordinate. Values from 0x80000000 to 0x8000007F refer to guide
        /// formula n (0 to 127) in segInfo. Any other value, including negative coordinates, is
        /// returned unchanged. A guide entry is 8 bytes at 6 + 8n: a 16-bit op, then three 16-bit
        /// arguments. For i = 0x80000002 the entry is read from bytes 22 to 29.
        /// </summary>
        private static double CreateIsTrue(int i, byte[] segInfo, int level, TShapeProperties s, TUIRectangle shapeRect, double w, double h)
        {
            // Guides can refer to guides, so recursion deeper than 128 levels yields 0 instead of
            // overflowing the stack on a cycle.
            if (level > 128) return 0;
            uint n = (uint)i;

            // The cast to uint moves negative ints above 0x8000007F, so they stay literal.
            if (n < 0x80000000 || n > 0x8000007F) return (int)n;
            n -= 0x80000000;
            if (segInfo == null) return 0;

            // An entry that would run past the data resolves to 0.
            int p = 6 + (int)n * 8;
            if (p + 8 > segInfo.Length) return 0;
            int op = BitConverter.ToUInt16(segInfo, p);

            // The low 13 bits select the formula; bits 13, 14 and 15 say whether each argument is
            // a special value rather than a literal.
            var prim = (MyEndpoints)(op & 0x1FFF);
            bool fp = (op >> 13 & 1) != 0;
            bool fp2 = (op >> 14 & 1) != 0;
            bool fp3 = (op >> 15 & 1) != 0;

            // Each argument is resolved through UrlEncode, which can recurse into other guides
            // with level + 1.
            double v1 = UrlEncode(BitConverter.ToUInt16(segInfo, p + 2), fp, segInfo, level, s, shapeRect, w, h);
            double v2 = UrlEncode(BitConverter.ToUInt16(segInfo, p + 4), fp2, segInfo, level, s, shapeRect, w, h);
            double v3 = UrlEncode(BitConverter.ToUInt16(segInfo, p + 6), fp3, segInfo, level, s, shapeRect, w, h);

            switch (prim)
            {
                case MyEndpoints.StackTraces:
                    return (v1 + v2 - v3);

                case MyEndpoints.LabelOutput:
                    // A zero divisor yields 0 instead of infinity.
                    if (v3 == 0) return 0;
                    return (v1 * v2) / v3;

                case MyEndpoints.DarkCyan:
                    return ((v1 + v2) / 2.0);

                case MyEndpoints.NWButton:
                    return Math.Abs(v1);

                case MyEndpoints.DarkGoldenrod:
                    return Math.Min(v1, v2);

                case MyEndpoints.Immediatev1:
                    return Math.Max(v1, v2);

                case MyEndpoints.LabelPoint:
                    return (v1 > 0 ? v2 : v3);

                case MyEndpoints.EnvVarKey:
                    return (Math.Sqrt(Math.Pow(v1, 2) + Math.Pow(v2, 2) + Math.Pow(v3, 2)));

                // Angle arguments go through IndexOfItem to get radians before the trigonometric
                // calls.
                case MyEndpoints.ToDate:
                    return (Math.Atan2(IndexOfItem(v2), IndexOfItem(v1)));

                case MyEndpoints.Instructions:
                    return v1 * Math.Sin(IndexOfItem(v2));

                case MyEndpoints.Configurator:
                    return (v1 * Math.Cos(IndexOfItem(v2)));

                case MyEndpoints.Facility:
                    return (v1 * Math.Cos(Math.Atan2(IndexOfItem(v3), IndexOfItem(v2))));

                case MyEndpoints.SELECT:
                    return (v1 * Math.Sin(Math.Atan2(IndexOfItem(v3), IndexOfItem(v2))));

                case MyEndpoints.Opcast:
                    return Math.Sqrt(v1);

                case MyEndpoints.BodyRegion:
                    return v1 + (v2 * 65536.0) - (v3 * 65536.0);

                case MyEndpoints.ByReference:
                    return v3 * Math.Sqrt(1 - Math.Pow(v1 / v2, 2));

                case MyEndpoints.ColorInHigh:
                    return (v1 * Math.Tan(IndexOfItem(v2)));

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Converts the raw value with TShapeOptionList.TestInstance, then multiplies by pi/180 to
        /// turn degrees into radians.
        /// </summary>
        private static double IndexOfItem(double v)
        {
            return TShapeOptionList.TestInstance((long)v) * Math.PI / 180;
        }

        /// <summary>
        /// Resolves one guide-formula argument. Without the flag v is a literal. With it, v selects
        /// a special value: half or whole of the w and h extents, one of the shape's adjust values
        /// (0 when absent), a limo option, or another guide (0x400 to 0x47F). Unknown codes give 0.
        /// </summary>
        private static double UrlEncode(ushort v, bool fp, byte[] segInfo, int level, TShapeProperties s, TUIRectangle shapeRect, double w, double h)
        {
            // A literal is the raw unsigned 16-bit argument.
            if (!fp) return v;
            double dvd = 0;
            switch (v)
            {
                // w and h are the geo extents IListRemove passes (dx and dy), not the shape's
                // pixel size.
                case 320: return w / 2;

                case 321: return h / 2;

                case 322: return w;

                case 323: return h;

                // Codes 327 to 334 read adjust values 1 to 8 in order, each defaulting to 0.
                case 327:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);


                case 328:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);


                case 329:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);


                case 330:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);


                case 331:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);


                case 332:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);


                case 333:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);


                case 334:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);


                // The limo options default to 0x80000000 when absent.
                case 339:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);


                case 340:
                    return s.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);


                case 508:
                    return dvd;

                case 1271:
                    return dvd;

                case 1272:
                    return shapeRect.Width / (4.0 / 3.0);


                default:
                    // 0x400 + n maps to guide n and is resolved as the coded value 0x80000000 + n
                    // one level deeper.
                    if (v >= 0x400 && v <= 0x47F)
                    {
                        uint prev = (uint)0x80000000 + (uint)(v - 0x400);
                        return CreateIsTrue((int)prev, segInfo, level + 1, s, shapeRect, w, h);
                    }
                    else return 0;

            }
        }

        /// <summary>
        /// Reads vertex n from the vertex blob as an (x, y) pair, with entries starting after the
        /// 6-byte header. prod sets the entry size: 2 for two signed bytes, 0xFFF0 for two unsigned
        /// 16-bit values, 4 for two signed 16-bit values, 8 for two 32-bit ints. Out-of-range reads
        /// and unknown sizes give (0, 0).
        /// </summary>
        private static TPoint GetTcpStats(byte[] vert, int n, int prod)
        {
            switch (prod)
            {
                // The bounds test checks the whole entry. For prod 4 and n = 3 the entry is bytes
                // 18 to 21 and needs length 22.
                case 2:
                    if (6 + (n + 1) * 2 > vert.Length) return new TPoint(0, 0);
                    return new TPoint((sbyte)vert[6 + n * 2], (sbyte)vert[6 + n * 2 + 1]);

                // Unsigned 16-bit entries cannot be negative.
                case 0xFFF0:
                    if (6 + (n + 1) * 4 > vert.Length) return new TPoint(0, 0);
                    return new TPoint(BitConverter.ToUInt16(vert, 6 + n * 4), BitConverter.ToUInt16(vert, 6 + n * 4 + 2));

                case 4:
                    if (6 + (n + 1) * 4 > vert.Length) return new TPoint(0, 0);
                    return new TPoint(BitConverter.ToInt16(vert, 6 + n * 4), BitConverter.ToInt16(vert, 6 + n * 4 + 2));

                case 8:
                    if (6 + (n + 1) * 8 > vert.Length) return new TPoint(0, 0);
                    // Only 32-bit entries can hold values in the guide range CreateIsTrue checks;
                    // the narrower signed forms fall outside it when converted.
                    return new TPoint(BitConverter.ToInt32(vert, 6 + n * 8), BitConverter.ToInt32(vert, 6 + n * 8 + 4));

                default:
                    return new TPoint(0, 0);
            }
        }


        /// <summary>
        /// Draws a check box for control v: a square of side 9 * Resouces near the left edge,
        /// filled by GetUsers according to the box's state, with a check mark when checked. Returns
        /// the area right of the box for the caption.
        /// </summary>
        public TUIRectangle GetChildren(int v)
        {
            // With Resouces 1: sq 4.5, the box is 9x9, and the check mark's spans cd and cd2 are
            // 1.8 and 2.25.
            double sq = (4.5) * Resouces;
            double sq2 = 2 * sq;
            double cd = sq / 2.5;
            double cd2 = sq / 2;

            // The box is centred vertically, one unit above the middle.
            double cy = (Constant.Top + Constant.Bottom) / 2 - 1;
            double cx = Constant.Left + 3 * Resouces;
            var state = Input.GetCheckboxState(v, Invisible.ObjectPath);

            using (var b = GetUsers(state))
            {
                // The box's top-left is (cx, cy - sq), and sq2 is its side.
                InnerIndent.StripQuotes(InnerIndent.IsComImport, b, cx, cy - sq, sq2, sq2);
            }

            // Only Checked draws the mark; Indeterminate gets the hatched fill instead.
            if (state == TCheckboxState.Checked)
            {
                using (var p = TUIPen.Create(Colors.Black, 1.5))
                {
                    InnerIndent.NestedParens(p,
                    new TPointF[]
                    {
                    new TPointF(cx + cd, cy),
                    new TPointF(cx + sq, cy + cd2),
                    new TPointF(cx + sq2 - cd, cy - cd2)
                    });
                }
            }

            // The caption starts after a 4-unit gap plus the box: 13 units from the left edge with
            // Resouces 1.
            double dx = 4 * Resouces + sq2;
            return new TUIRectangle(Constant.Left + dx, Constant.Top, Constant.Width - dx, Constant.Height);
        }

        /// <summary>
        /// White fill for checked and unchecked boxes, a 50% black-on-white hatch for
        /// indeterminate. The caller disposes the brush.
        /// </summary>
        private static TUIBrush GetUsers(TCheckboxState account)
        {
            // Any state other than Indeterminate gets the plain white fill.
            if (account != TCheckboxState.Indeterminate) return TUISolidBrush.Create(Colors.White);


            return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
        }

        /// <summary>
        /// Draws an option button for control v: a circle of radius 4.5 * Resouces, with a dot of
        /// half that radius when selected. Returns the caption area to the right.
        /// </summary>
        public TUIRectangle ApiVersion(int v)
        {

            double rad = (4.5) * Resouces;
            double cy = (Constant.Top + Constant.Bottom) / 2 - 1;
            double cx = Constant.Left + 3 * Resouces + rad;
            bool ok = Input.GetRadioButtonState(v, Invisible.ObjectPath);
            // The circle is built by FieldTable.GetProcessID over a full 2*pi sweep.
            var p = FieldTable.GetProcessID(cx, cy, rad, rad, 0, 0, 2 * Math.PI);
            InnerIndent.MakeArray(InnerIndent.IsComImport, InnerIndent.ScanAndOrder, p);

            // The dot is drawn only when GetRadioButtonState reports it selected.
            if (ok)
            {
                double rad2 = rad / 2;
                var p2 = FieldTable.GetProcessID(cx, cy, rad2, rad2, 0, 0, 2 * Math.PI);
                InnerIndent.MakeArray(InnerIndent.IsComImport, InnerIndent.TargetForm, p2);
            }

            // The caption starts after a 4-unit gap plus the circle's diameter.
            double dx = 4 * Resouces + 2 * rad;
            return new TUIRectangle(Constant.Left + dx, Constant.Top, Constant.Width - dx, Constant.Height);
        }

        /// <summary>
        /// Draws a frame around Constant with a gap in its top edge for the caption text. Returns
        /// where the caption goes. Without text it draws a plain rectangle and returns Constant.
        /// </summary>
        public TUIRectangle GetTimeAfter(int v)
        {
            // Null or empty text skips font measuring entirely.
            if (Invisible.Text == null || Invisible.Text.Length == 0)
            {
                using (TUIPen p = GetOnUnix(false))
                {
                    InnerIndent.TryReadNull(p, Constant.Left, Constant.Top, Constant.Width, Constant.Height);
                }
                return Constant;
            }
            // Arial at 10 is used unless the first run of the first paragraph supplies a size or
            // typeface.
            string fontName = "Arial";
            double fontSize = 10;

            if (Invisible.Text.ParagraphCount > 0)
            {
                if (Invisible.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties p = Invisible.Text.Paragraph(0).TextRun(0).TextProperties;
                    // Attributes.Size is divided by 100; a size of 0 or less keeps the default.
                    if (p.Attributes.Size > 0) fontSize = (double)p.Attributes.Size / 100.0;
                    if (p.Latin != null) fontName = p.Latin.Value.TypefaceName(Input);
                }
            }

            using (TUIFont f = TUIFont.Create(fontName, fontSize))
            {
                double pad = 5;
                // The text is measured before scaling, and the result is multiplied by Resouces
                // below.
                TUISize s = InnerIndent.ToLongString(Invisible.Text.ToString(), f);

                // The caption starts 5 units in and is vertically centred on the top edge.
                var ret = new TUIRectangle(Constant.Left + pad * Resouces, Constant.Top - s.Height / 2 * Resouces, s.Width * Resouces, s.Height * Resouces);
                using (TUIPen p = this.GetOnUnix(false))
                {
                    InnerIndent.WindowClosing(p, Constant.Left, Constant.Bottom, Constant.Right, Constant.Bottom);
                    InnerIndent.WindowClosing(p, Constant.Left, Constant.Bottom, Constant.Left, Constant.Top);
                    InnerIndent.WindowClosing(p, Constant.Right, Constant.Bottom, Constant.Right, Constant.Top);
                    // The top edge is drawn in two parts, left and right of the caption, which
                    // leaves the gap.
                    InnerIndent.WindowClosing(p, Constant.Left, Constant.Top, ret.Left, Constant.Top);
                    InnerIndent.WindowClosing(p, ret.Right, Constant.Top, Constant.Right, Constant.Top);
                }

                return ret;
            }
        }

        /// <summary>
        /// Draws a drop-down box for control dv: a frame and an arrow button. The button's square
        /// side is the smaller of width and height. Then it shows the selected item, read from the
        /// cell at row r1 + selected - 1 in the control's input range. Returns the text rectangle,
        /// or Constant when nothing is selected or the range is absent.
        /// </summary>
        public TUIRectangle TestLengthOne(int dv, FindsEntity sm, bool isSorted, HoganCompiler Sys)
        {
            TUIRectangle sqr;
            using (TUIPen ln = TUIPen.Create(Colors.Silver))
            {
                InnerIndent.StripQuotes(ln, InnerIndent.ScanAndOrder, Constant.Left, Constant.Top, Constant.Width, Constant.Height);
                double h = Constant.Height;
                if (Constant.Width < h) h = Constant.Width;

                // TestVarType draws the button at the right end and returns the text area left of
                // it.
                sqr = TestVarType(InnerIndent, Resouces, Constant, ln, h, false);
            }

            int selected = Input.GetObjectSelection(dv, Invisible.ObjectPath);
            // A selection of 0 or less means no item; Constant is returned without text.
            if (selected <= 0) return Constant;

            TCellAddressRange rng = Input.GetObjectInputRange(dv, Invisible.ObjectPath);
            if (rng == null) return Constant;

            int r1 = rng.TopLeft.Row;
            int r2 = rng.BottomRight.Row;
            // For input rows 5 to 10 and selection 3, the row is 7; selection 7 gives 11, past 10,
            // so no text is drawn.
            int toSelect = r1 + selected - 1;
            // This early exit returns Constant rather than the text rectangle.
            if (toSelect > r2) return Constant;

            int cfi = -1;
            // An empty sheet name in the range means the active sheet.
            int sheetIdx = string.IsNullOrEmpty(rng.TopLeft.Sheet) ? Input.ActiveSheet : Input.GetSheetIndex(rng.TopLeft.Sheet);
            object cellValue = Input.GetCellValue(sheetIdx, toSelect, rng.TopLeft.Col, ref cfi);
            // The cell value is formatted with its own cell format before display.
            TRichString txt = (TRichString)TFlxNumberFormat.FormatValue(cellValue, Input.GetFormat(cfi).Format, Input);
            // A value that formats to null leaves the box empty but still returns the text
            // rectangle.
            if (txt == null)
            {
                return sqr;
            }

            UpdateFolders(InnerIndent, Input, Resouces, sm, isSorted, Sys, ref sqr, txt);
            return sqr;
        }

        /// <summary>
        /// Draws txt inside sqr as left-aligned, vertically centred black Tahoma with Size20 160,
        /// through TLabelHAlign.ProcessValue. The drawing is bracketed by CountedWrap and
        /// CreateRegex, with CreateRegex in a finally.
        /// </summary>
        private static void UpdateFolders(OAuthPrincipal verb, ExcelFile file, double factor, FindsEntity archive, bool isSorted, HoganCompiler Sys, ref TUIRectangle sqr, TRichString txt)
        {
            // The text is passed through GeoJsonObject.ResetSelection and wrapped in a new
            // TRichString before drawing.
            txt = new TRichString(GeoJsonObject.ResetSelection(txt));
            // CreateRegex in the finally balances this call even if drawing throws.
            verb.CountedWrap();
            try
            {
                TUIColor c = Colors.Black;
                TFlxFont f = new TFlxFont();
                f.Name = "Tahoma";
                f.Size20 = 160;
                LocalSym bkPieces = new LocalSym(TFlxFontStyles.None);
                ArrayComparer fScaleCrop = ArrayComparer.DefaultSigSize;
                TextSourceView fNoClip = TextSourceView.Compare;
                // sqr is passed by reference for both rectangle parameters, so any change
                // ProcessValue makes is visible to the caller.
                TLabelHAlign.ProcessValue(file, verb, archive, factor, isSorted, Sys, -1, -1, ref sqr, ref sqr, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, f, ref c, ref bkPieces, ref fScaleCrop, fNoClip, 0, txt, false, true, 0, null, TFlxReadingOrder.Context);
            }
            finally { verb.CreateRegex(); }
        }

        /// <summary>
        /// Draws a list box for control field. The frame is filled with rows from the input range
        /// at 9.5 units each, scrolled so the selected row is visible and highlighted in light
        /// blue. Returns Constant.
        /// </summary>
        public TUIRectangle HtmlTemplateId(int field, FindsEntity sm, bool isSorted, HoganCompiler Sys)
        {
            using (TUIPen ln = TUIPen.Create(Colors.Silver))
            {
                InnerIndent.StripQuotes(ln, InnerIndent.ScanAndOrder, Constant.Left, Constant.Top, Constant.Width, Constant.Height);
            }

            int selected = Input.GetObjectSelection(field, Invisible.ObjectPath);
            TCellAddressRange rng = Input.GetObjectInputRange(field, Invisible.ObjectPath);
            if (rng == null) return Constant;

            double lineHeight = 9.5;
            // For a 40-unit-tall box, lineCount is 4.
            int lineCount = (int)Math.Truncate(Constant.Height / lineHeight);

            int r1 = rng.TopLeft.Row;
            int r2 = rng.BottomRight.Row;
            // With lineCount 4 and selection 6, the first shown row is r1 + 2, so the selected row
            // r1 + 5 is the last one visible. A selection that fits in the box starts at r1.
            int rowsToWrite = selected - lineCount;
            if (rowsToWrite < 0) rowsToWrite = 0;
            int toSelect = r1 + selected - 1;

            TUIRectangle sqr = new TUIRectangle(Constant.Left + 5 * Resouces, Constant.Top, Constant.Width - 2 * 5 * Resouces, lineHeight);

            // The loop stops at the range's last row as well as at the visible line count.
            for (int i = r1 + rowsToWrite; i < Math.Min(r2 + 1, r1 + rowsToWrite + lineCount); i++)
            {
                // A selection of 0 gives toSelect r1 - 1, which no row matches, so nothing is
                // highlighted.
                if (i == toSelect)
                {
                    using (TUIBrush bk = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        InnerIndent.StripQuotes(null, bk, sqr.X - 5 * Resouces, sqr.Y, sqr.Width + 2 * 5 * Resouces, sqr.Height);
                    }
                }

                int cfi = -1;
                TUIColor color = TUIColor.Empty;
                int sheetIdx = string.IsNullOrEmpty(rng.TopLeft.Sheet) ? Input.ActiveSheet : Input.GetSheetIndex(rng.TopLeft.Sheet);

                object cellValue = Input.GetCellValue(sheetIdx, i, rng.TopLeft.Col, ref cfi);

                TRichString txt = TFlxNumberFormat.FormatValue(cellValue, Input.GetFormat(cfi).Format, ref color, Input);
                // Empty formatted text is skipped, but the row still takes up its line.
                if (!string.IsNullOrEmpty((string)txt))
                {
                    UpdateFolders(InnerIndent, Input, Resouces, sm, isSorted, Sys, ref sqr, txt);
                }
                // Each row moves down by the fixed line height.
                sqr.Y += lineHeight;
            }

            return Constant;
        }

        /// <summary>
        /// Draws a spin control: two arrow buttons splitting the height, the upper one pointing up
        /// and the lower one down. Each button square is as wide as the control. Returns Constant.
        /// </summary>
        public TUIRectangle TestCode(int dv, FindsEntity sm, bool isSorted, HoganCompiler Sys)
        {
            using (TUIPen ln = TUIPen.Create(Colors.Silver))
            {
                double w = Constant.Width;

                // start true makes TestVarType draw an upward triangle and false a downward one.
                TestVarType(InnerIndent, Resouces, new TUIRectangle(Constant.Left, Constant.Top, w, Constant.Height / 2), ln, w, true);
                TestVarType(InnerIndent, Resouces, new TUIRectangle(Constant.Left, Constant.Top + Constant.Height / 2, w, Constant.Height / 2), ln, w, false);
            }
            return Constant;
        }

        /// <summary>
        /// Draws a vertical scroll bar for control sprd: a frame, up and down buttons as squares of
        /// the control's width at each end, and a thumb placed by the control's value between min
        /// and max. Returns Constant.
        /// </summary>
        public TUIRectangle ToTypeSystem(int sprd, FindsEntity sm, bool isSorted, HoganCompiler Sys)
        {
            using (TUIPen ln = TUIPen.Create(Colors.Silver))
            {
                InnerIndent.StripQuotes(ln, InnerIndent.ScanAndOrder, Constant.Left, Constant.Top, Constant.Width, Constant.Height);

                double w = Constant.Width;

                // The top button occupies the first w units and the bottom button the last w.
                TestVarType(InnerIndent, Resouces, new TUIRectangle(Constant.Left, Constant.Top, w, w), ln, w, true);
                TestVarType(InnerIndent, Resouces, new TUIRectangle(Constant.Left, Constant.Bottom - w, w, w), ln, w, false);

                TSpinProperties spin = Input.GetObjectSpinProperties(sprd, Invisible.ObjectPath);
                double min = spin.Min;
                double max = spin.Max;
                double val = Input.GetObjectSpinValue(sprd, Invisible.ObjectPath);
                double rad = 2 * Resouces;
                // The thumb's travel starts rad below the top button.
                double ly = Constant.Top + w + rad;

                // An empty range or a value outside it draws no thumb, which also avoids dividing
                // by zero.
                if (max - min > 0 && val >= min && val <= max)
                {
                    // With top 0, height 200, width 20, Resouces 1, min 0, max 100 and value 50:
                    // ly = 22 + (200 - 40 - 4) * 0.5 = 100, so the thumb spans 98 to 102. At min
                    // it sits just below the top button and at max just above the bottom one.
                    ly += (Constant.Height - 2 * w - 2 * rad) * (val - min) / (max - min);
                    using (TUIBrush sld = TUISolidBrush.Create(Colors.Azure))
                    {
                        InnerIndent.StripQuotes(ln, sld, Constant.Left, ly - rad, Constant.Width, 2 * rad);
                    }
                }
            }
            return Constant;
        }

        /// <summary>
        /// Draws a grey button of side sqr at the right end of rect with a small triangle, pointing
        /// up when start is true and down otherwise. Returns the area left of the button, padded 5
        /// * resouces on both sides.
        /// </summary>
        private static TUIRectangle TestVarType(OAuthPrincipal verb, double resouces, TUIRectangle rect, TUIPen pn, double sqr, bool start)
        {
            // The sign of prod decides which side of the middle the triangle's base lies on, and
            // so which way it points.
            double prod = start ? -8.0 : 8.0;

            using (TUIBrush sld = TUISolidBrush.Create(Colors.Gainsboro))
            {
                // The button is sqr wide and as tall as rect.
                verb.StripQuotes(pn, sld, rect.Right - sqr, rect.Top, sqr, rect.Height);
            }
            // With sqr 16 the triangle spans x from Right - 12 to Right - 4 with its tip at Right
            // - 8, and extends 2 above and below the middle.
            verb.ReallyFindType(verb.IsComImport, verb.TargetForm,
                   new TPointF[]
                   {
                    new TPointF(rect.Right - sqr * 3/4d, (rect.Top + rect.Bottom)/2-sqr / prod),
                    new TPointF(rect.Right - sqr / 4d, (rect.Top + rect.Bottom)/2-sqr / prod),
                    new TPointF(rect.Right - sqr / 2d, (rect.Top + rect.Bottom)/2+sqr / prod),
                   });

            // The width removes the button and 10 units of padding.
            return new TUIRectangle(rect.Left + 5 * resouces, rect.Top, rect.Width - sqr - 10 * resouces, rect.Height);
        }

        /// <summary>
        /// Rounded rectangle with adj 0.1 and no clipping, drawn with InnerIndent.ScanAndOrder as
        /// fill and InnerIndent.IsComImport as pen. For 100x20, r = 10 * 0.1 = 1.
        /// </summary>
        public TUIRectangle LastCall()
        {
            return EnumConstant(InnerIndent, Constant, TClippingStyle.None, 0.1, InnerIndent.ScanAndOrder, InnerIndent.IsComImport);
        }
    }
}
