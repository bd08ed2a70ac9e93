/*
 * Renders a workbook's drawing objects: embedded pictures, preset shapes, custom-geometry shapes
 * and form controls. Most instance methods take the shape bounds from OrdinaryUser and the options
 * and flips from Edges. They build a polygon or curve point array and pass it to the FireMethod
 * graphics object, with a brush from BeginExecute and a pen from SetChildByRole, then return the
 * rectangle for the shape's text. Most adjust values are stored in a 21600-unit space and scaled
 * to the bounds, and in several shapes the clip style in ModeSwitch decides whether outlines are
 * drawn. Custom shapes decode vertex, guide and segment byte arrays through a chain of static
 * helpers. Pictures are loaded, cropped, optionally colour-converted and flipped before drawing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{

    /// <summary>
    /// Used to draw objects (Pictures, Shapes, etc) from a binary stream (the format used in BIFF is the same as the original Escher commands).
    /// </summary><internalapi />
    class TemplateFile : NoOpJob
    {

        #region Ctor
        /// <summary>
        /// Creates a new <see cref="TemplateFile"/> object.
        /// </summary>
        public TemplateFile(DbiDbgHdr aRecords, ExcelFile aWorkbook, TShapeProperties fShapeProperties, StartOption
            aStartOption,
            TUIRectangle aBasePosition,
            TUIRectangle aBasePageSize,
            double aZoom,
            TClippingStyle Group,
            bool aInGroup)
            : base(aRecords, aWorkbook, fShapeProperties, aStartOption, aBasePosition, aBasePageSize, aZoom, Group, aInGroup)
        {
        }
        #endregion

        #region PictureMethods

        /// <summary>
        /// Draws a picture stream into aPictBounds after cropping, optional grayscale or
        /// black-and-white conversion and flipping. The stream goes on to the graphics call only
        /// while the image is unchanged; once a conversion replaces the image, the stream is set to
        /// null so the converted pixels are used instead. A FlexCelException raised while cropping,
        /// converting or drawing becomes a trace entry when JsonResponses is on, and the method
        /// then returns normally.
        /// </summary>
        static internal void GetCellBox(DbiDbgHdr aGraphics, TCropArea aCropArea, long aTransColor, int aBrightness, int aConstrast, int aGamma, TUIColor aForeColor, bool aBiLevel, bool aGrayscale 
            , TUIRectangle aPictBounds, MemoryStream aPictureStream, bool aFlipH, bool aFlipV)
        {

            // The caller may already have read from this stream, so it is rewound before loading.
            aPictureStream.Position = 0;
            // The using block owns the loaded image; converted copies made below are disposed
            // separately in the finally blocks.
            using (TUIImage fPicture = CollectTitle(aPictureStream, aPictBounds))
            {
                try
                {
                    bool isValid;
                    // Turns the crop option values into a source rectangle within the image's
                    // pixel size; isValid is false when the crops overlap or start past an edge.
                    TUIRectangle fBounds = AddToBounds(aCropArea, new TUIRectangle(0, 0, fPicture.Width, fPicture.Height), out isValid);
							
                    // A fully cropped or empty source draws nothing and the method returns
                    // quietly.
                    if (!isValid || fBounds.Width <= 0 || fBounds.Height <= 0) return;

                    // fPic tracks the image that will be drawn. It starts as the loaded picture
                    // and is replaced by each converted copy.
                    TUIImage fPic = fPicture;
                    try
                    {
                        if (aGrayscale)
                        {
                            // Creates a new image, so fPic now differs from fPicture and is
                            // disposed by the finally below.
                            fPic = fPicture.ConvertToGrayscale();
                            // Dropping the stream makes the graphics call use the converted image
                            // rather than the original encoded bytes.
                            aPictureStream = null;
                        }

                        if (aBiLevel)
                        {
                            // For the same reason as with grayscale, the drawn pixels will no
                            // longer match the stream.
                            aPictureStream = null;
                            // fPic2 starts as fPic so the finally block still has a value to
                            // assign if the conversion throws.
                            TUIImage fPic2 = fPic;
                            try
                            {
                                fPic2 = fPic.ConvertToBiLevel();
                            }
                            finally
                            {
                                // When grayscale has already run, the intermediate grayscale copy
                                // is disposed here; the loaded picture is left to the outer using.
                                if (!ReferenceEquals(fPic, fPicture)) fPic.Dispose();
                                fPic = fPic2;
                            }
                        }

                        // With a flip, the graphics state is changed and the destination is moved
                        // into the mirrored space. Without one, the bounds come back unchanged and
                        // no state is saved.
                        TUIRectangle fDestRect = SendPhone(aGraphics, aPictBounds, aFlipH, aFlipV);
                        try
                        {
                            // Draws the fBounds part of the image into fDestRect with the colour
                            // settings; aPictureStream is null here whenever a conversion ran.
                            aGraphics.HasNullCheck(fPic, fDestRect, fBounds, aTransColor, aBrightness, aConstrast, aGamma, aForeColor, aPictureStream);
                        }
                        finally
                        {
                            if (aFlipH || aFlipV) aGraphics.TestGet(); //Restore the graphics state saved by SendPhone.
                        }
                    }
                    finally
                    {
                        // Only a converted copy is disposed here, because the original belongs to
                        // the using statement.
                        if (!ReferenceEquals(fPic, fPicture))
                        {
                            fPic.Dispose();
                            fPic = null;
                        }
                    }
                }
                catch (FlexCelException ex)
                {
                    // The error is recorded only when JsonResponses is set; otherwise it is
                    // dropped.
                    if (FlexCelTrace.JsonResponses) FlexCelTrace.GetGetMethod(new TRenderCorruptImageError(ex.Message));
                }
            }
        }


        /// <summary>
        /// Crop values are fractions of the image size in 1/65536 units, so each one times
        /// picWidth/65536 (or picHeight/65536) gives pixels. For a 400x200 image with CropFromLeft
        /// and CropFromRight both 16384, aLeft is 100 and aRight is 300, giving the source
        /// rectangle (100, 0, 200, 200).
        /// </summary>
        static TUIRectangle AddToBounds(TCropArea aCropArea, TUIRectangle aExtendToBounds, out bool isValid)
        {
            isValid = true;
            // With no crop on any side, the full image rectangle is returned as is and the
            // arithmetic is skipped.
            if (aCropArea.CropFromLeft == 0 && aCropArea.CropFromRight == 0 && aCropArea.CropFromTop == 0 && aCropArea.CropFromBottom == 0) return aExtendToBounds;

            double picHeight = aExtendToBounds.Height;
            // A crop of 0x10000 on one side removes the whole height or width.
            double factorY = picHeight / 0x10000;

            double picWidth = aExtendToBounds.Width;
            double factorX = picWidth / 0x10000;

            double aLeft = aCropArea.CropFromLeft * factorX;
            double aTop = aCropArea.CropFromTop * factorY;
            double aRight = picWidth - aCropArea.CropFromRight * factorX;
            double aBottom = picHeight - aCropArea.CropFromBottom * factorY;

            // Negative crops are not rejected and extend the rectangle past the image. Only a crop
            // starting beyond an edge, or a rectangle whose sides cross, is marked invalid.
            if (aLeft > picWidth) isValid = false;
            if (aTop > picHeight) isValid = false;
            if (aRight < aLeft) isValid = false;
            if (aBottom < aTop) isValid = false;

            // The rectangle is built even when isValid is false, so callers must check the flag
            // before using it.
            return new TUIRectangle(aLeft, aTop, (aRight - aLeft), (aBottom - aTop));
        }

        /// <summary>
        /// Prepares the graphics for a mirrored picture: it saves the state, scales by -1 on the
        /// flipped axes and maps into the new space the corner that becomes the top-left. For FlipH
        /// only and bounds (10, 20, 100, 50), the point (110, 20) under the matrix (-1, 0, 0, 1)
        /// becomes (-110, 20), and a 100-wide rectangle starting at -110 mirrors back to 10..110.
        /// When either flag is set, the caller must call TestGet afterwards.
        /// </summary>
        private static TUIRectangle SendPhone(DbiDbgHdr aGraphics, TUIRectangle aExtendToBounds, bool aFlipH, bool aFlipV)
        {
            // With no flip the graphics state is left untouched, which matches the caller
            // restoring only when a flag is set.
            if (!aFlipH && !aFlipV) return aExtendToBounds;

            // Saves the graphics state that GetCellBox later restores with TestGet.
            aGraphics.TrimGenId();
            TPointF r;
            if (aFlipH)
            {
                if (aFlipV)
                {
                    // With both axes flipped, the bottom-right corner becomes the top-left in the
                    // mirrored space.
                    aGraphics.IsInline(-1, -1);
                    r = aGraphics.GatherMethods(new TPointF(aExtendToBounds.Right, aExtendToBounds.Bottom), new double[] { -1, 0, 0, -1, 0, 0 });
                }
                else
                {
                    aGraphics.IsInline(-1, 1);
                    r = aGraphics.GatherMethods(new TPointF(aExtendToBounds.Right, aExtendToBounds.Top), new double[] { -1, 0, 0, 1, 0, 0 });
                }
            }
            else
            {
                aGraphics.IsInline(1, -1);
                r =  aGraphics.GatherMethods(new TPointF(aExtendToBounds.Left, aExtendToBounds.Bottom), new double[] { 1, 0, 0, -1, 0, 0 });
            }
            // Width and height stay positive; only the origin moves.
            return new TUIRectangle(r.X, r.Y, aExtendToBounds.Width, aExtendToBounds.Height);
        }



        /// <summary>
        /// Loads an image from the stream. A metafile more than twice the target size in either
        /// direction is replaced by a raster version sized to aMaxBounds. The caller owns the
        /// returned image. For 100x50 bounds, a 300x80 metafile is rasterized because 300 exceeds
        /// 200, while a 150x90 one is kept.
        /// </summary>
        private static TUIImage CollectTitle(MemoryStream aPictureStream, TUIRectangle aMaxBounds)
        {
            double metaPicScale = 2.0;
            TUIImage fPicture = TUIImage.FromStream(aPictureStream);

            try
            {
                // An image with no size is returned without the metafile check.
                if (fPicture.Width <= 0 || fPicture.Height <= 0) return fPicture;

                if (fPicture.IsMetafile)
                {
                    if (fPicture.Width > aMaxBounds.Width * metaPicScale || fPicture.Height > aMaxBounds.Height * metaPicScale)
                    {
                        try
                        {
                            return fPicture.RasterMetafile(aMaxBounds);
                        }
                        finally
                        {
                            // The metafile is disposed whether rasterizing succeeds or throws.
                            // Setting it to null keeps the catch below from disposing it a second
                            // time.
                            fPicture.Dispose();
                            fPicture = null;
                        }
                    }
                }
            }
            catch
            {
                // On any failure the loaded image is disposed before the exception continues, so a
                // bad stream does not leave an undisposed image behind.
                if (fPicture != null) fPicture.Dispose();
                throw;
            }
            return fPicture;
        }

        /// <summary>
        /// Copies the four crop options into a new TCropArea; a side whose option is absent keeps
        /// its initial value. Each value is cast to int and later read by AddToBounds on its
        /// 1/65536 scale.
        /// </summary>
        private static TCropArea MultipleLet(TShapeOptionList aShapeOptions)
        {
            TCropArea result = new TCropArea();
            ConsoleMode shapeOption;

            shapeOption = aShapeOptions[TShapeOption.cropFromRight];
            if (shapeOption != null) result.CropFromRight = (int)shapeOption.NancyEngine;

            shapeOption = aShapeOptions[TShapeOption.cropFromTop];
            if (shapeOption != null) result.CropFromTop = (int)shapeOption.NancyEngine;

            shapeOption = aShapeOptions[TShapeOption.cropFromLeft];
            if (shapeOption != null) result.CropFromLeft = (int)shapeOption.NancyEngine;

            shapeOption = aShapeOptions[TShapeOption.cropFromBottom];
            if (shapeOption != null) result.CropFromBottom = (int)shapeOption.NancyEngine;

            return result;
        }



        #endregion


        #region Hieroglyphs

        /// <summary>
        /// Draws a picture shape: reads the image for PictureRecordNumber into memory, then fills,
        /// draws and outlines according to IsEndOfStream.Histogram. When that equals
        /// StringAuto.LeftRole, the brush goes to FetchChildren for the bounds, the picture is
        /// drawn, and the pen outlines the bounds last. Otherwise, a shape with a pen gets only the
        /// FetchChildren call and no picture. A shape without a pen has its picture drawn with the
        /// solid brush's colour, or gray, as the fore colour. A FileNotFoundException is recorded
        /// through FlexCelTrace when JsonResponses is set.
        /// </summary>
        internal void OutlineEvent(IEmbeddedObjects Workbook, int PictureRecordNumber, bool aBrushOption)
        {
            // GetImage sets this through ref; if it stays Unknown, the picture drawing calls below
            // are skipped.
            TXlsImgType imgType = TXlsImgType.Unknown;
        

            using (MemoryStream pictureData = new MemoryStream())
            {
               
                try
                {
                    Workbook.GetImage(PictureRecordNumber, Edges.ObjectPath, ref imgType, pictureData, true);
                    // Rewinds after writing so the reader starts at the first byte; GetCellBox
                    // rewinds again itself.
                    pictureData.Position = 0;
                    // The pen and brush may be null, and the checks below skip the matching step.
                    using (TUIPen fPen = ReadProperties(false))
                    {
                        using (TUIBrush fBrush = CloneTo(aBrushOption))
                        {
                            // The crop is read once here for the first branch; the second branch
                            // reads it again through MultipleLet with the same result.
                            TCropArea cropArea = MultipleLet(Edges.ShapeOptions);
                            // LeftRole draws fill, picture and outline in that order; any other
                            // value draws either the fill or the picture.
                            if (IsEndOfStream.Histogram == StringAuto.LeftRole)
                            {
                                if (fBrush != null) FireMethod.FetchChildren(fBrush, OrdinaryUser);
                                if (imgType != TXlsImgType.Unknown)
                                {
                                    // Missing options default to transparency -1, brightness and
                                    // gamma 0, and contrast 0x10000. The pictureActive option is
                                    // read with selectors 1 and 2, which feed the bilevel and
                                    // grayscale flags.
                                    GetCellBox(FireMethod, cropArea, Edges.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), Edges.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), Edges.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), Edges.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                            TUIColor.Empty, Edges.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), Edges.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2)
                                            , OrdinaryUser, pictureData, Edges.FlipH, Edges.FlipV);
                                }
                                // The outline comes after the picture, so the picture cannot cover
                                // it.
                                if (fPen != null) FireMethod.TestOrWithAll(fPen, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
                            }
                            else
                            {
                                if (fPen != null)
                                {
                                    FireMethod.FetchChildren(fBrush, OrdinaryUser);
                                }
                                else
                                {
                                    if (imgType != TXlsImgType.Unknown)
                                    {
                                        // The fore colour defaults to gray and is replaced only by
                                        // a solid brush's colour.
                                        TUIColor pictureColor = Colors.Gray;
                                        if (fBrush is TUISolidBrush sb) pictureColor = sb.Color;
                                        GetCellBox(FireMethod, MultipleLet(Edges.ShapeOptions), Edges.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), Edges.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), Edges.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), Edges.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                                pictureColor, Edges.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), Edges.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2)
                                                , OrdinaryUser, pictureData, Edges.FlipH, Edges.FlipV);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    // Only FileNotFoundException is handled here; any other exception not caught
                    // in GetCellBox reaches the caller.
                    if (FlexCelTrace.JsonResponses) FlexCelTrace.GetGetMethod(new TRenderErrorDrawingImageError(ex.Message));
                }
            }
        }

        /// <summary>
        /// Draws a plain rectangle. The brush fills the bounds through ClearSkip with the clip
        /// style, and the pen outlines them only when ModeSwitch is None, so a clipping pass adds
        /// no border.
        /// </summary>
        internal void HasAlias()
        {
            // The brush is disposed before the pen is created because the fill is finished by
            // then.
            using (TUIBrush fBrush = BeginExecute())
            {
                if (fBrush != null) FireMethod.ClearSkip(fBrush, OrdinaryUser, ModeSwitch);
            }

            using (TUIPen fPen = SetChildByRole())
            {
                // During a clipping pass only the filled area contributes, so the border is
                // skipped.
                if (fPen != null && ModeSwitch == TClippingStyle.None)
                    FireMethod.TestOrWithAll(fPen, OrdinaryUser.X, OrdinaryUser.Y, OrdinaryUser.Width, OrdinaryUser.Height);
            }
        }

        /// <summary>
        /// Rounded rectangle where adjustValue/10800 gives the corner size as a fraction of half
        /// the shorter side. The default 3424 gives about 0.317, so a 200x100 shape gets corners of
        /// 50 × 0.317 ≈ 15.9.
        /// </summary>
        internal TUIRectangle InsertUser()
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    return WithTotalCount(FireMethod, OrdinaryUser, ModeSwitch, Adj1Val, fBrush, fPen);
                }
            }
        }


        /// <summary>
        /// Builds a 25-point rounded-rectangle outline: a start point on the top edge, then four
        /// groups of six from ToRequestValue, each given the corner size, a corner index and the
        /// length of one straight side. adj is half the shorter side times aAdjust. The returned
        /// text rectangle is the bounds inset by adj/3 on each side. For a 200x100 shape and
        /// aAdjust 0.1, adj is 5 and the inset about 1.67.
        /// </summary>
        public static TUIRectangle WithTotalCount(DbiDbgHdr aGraphics, TUIRectangle aBounds, TClippingStyle aClosed, double aAdjust, TUIBrush aBrush, TUIPen aPen)
        {
            // Using the shorter side gives the same corner size in x and y. With aAdjust 1, the
            // shorter sides have no straight part left.
            double adj = Math.Min(aBounds.Width, aBounds.Height) / 2 * aAdjust;

            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(aBounds.X + adj, aBounds.Y);
            // The first group runs W − 2·adj to the right along the top, and the next groups go
            // down, left and up, with corner indices 1, 2, 3, 0.
            UIntConstant.ToRequestValue(points, 1, adj, 1, aBounds.Width - 2 * adj, 0);
            UIntConstant.ToRequestValue(points, 7, adj, 2, 0, aBounds.Height - 2 * adj);
            UIntConstant.ToRequestValue(points, 13, adj, 3, -(aBounds.Width - 2 * adj), 0);
            UIntConstant.ToRequestValue(points, 19, adj, 0, 0, -(aBounds.Height - 2 * adj));
            aGraphics.AppendToMember(aPen, aBrush, points, true, aClosed);


            return new TUIRectangle(aBounds.Left + adj / 3, aBounds.Top + adj / 3, aBounds.Width - 2 * adj / 3, aBounds.Height - 2 * adj / 3);
        }

        
        /// <summary>
        /// Draws the triangle with no extra vertical flip. aAdjust is the apex offset in drawing
        /// units, not a 21600-unit value.
        /// </summary>
        internal void Decode(double aAdjust)
        {
            bool flipY = false;
            HasReaders(aAdjust, flipY);
        }

        /// <summary>
        /// Draws a three-point triangle: the apex is on the y0 edge at x0 plus OnsideAdjust, and
        /// the base runs along the y1 edge from x0 to x1. Flips are applied by swapping edges
        /// instead of through MinusEq. FlipH swaps left and right and negates the offset; FlipV is
        /// combined with aFlipY by XOR and swaps top and bottom. For bounds (0, 0, 100, 60), offset
        /// 50 and no flips, the points are (50, 0), (0, 60) and (100, 60).
        /// </summary>
        internal void HasReaders(double OnsideAdjust, bool aFlipY)
        {
            //x1 y1, x2 y2, x3 y3
            var points = new TPointF[3];

            double x0 = Edges.FlipH ? OrdinaryUser.Right : OrdinaryUser.Left;
            double x1 = Edges.FlipH ? OrdinaryUser.Left : OrdinaryUser.Right;

            // The XOR makes a requested aFlipY cancel a shape FlipV, so together they draw the
            // triangle upright.
            double y0 = Edges.FlipV ^ aFlipY ? OrdinaryUser.Bottom : OrdinaryUser.Top;
            double y1 = Edges.FlipV ^ aFlipY ? OrdinaryUser.Top : OrdinaryUser.Bottom;

            // Negating the offset keeps the apex moving from x0 toward x1 when x0 is the right
            // edge.
            double dpu0 = Edges.FlipH ? -OnsideAdjust: OnsideAdjust;

            points[0] = new TPointF(x0 + dpu0, y0);
            points[1] = new TPointF(x0, y1);
            points[2] = new TPointF(x1, y1);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }
        }
        /// <summary>
        /// Triangle whose apex offset is adjustValue/21600 of the width. The default 0x2A30 is
        /// 10800, which puts the apex at half the width. The text rectangle starts halfway down and
        /// shifts with the apex through (Adj1Val − 0.5)·Width/2, a term that is zero at the
        /// default.
        /// </summary>
        internal TUIRectangle IsNonInputKey()
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x2A30) / 21600.0;
            double dpuOnside = OrdinaryUser.Width * Adj1Val;
            Decode(dpuOnside);
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + (Adj1Val - 0.5) * OrdinaryUser.Width / 2 + OrdinaryUser.Width / 3.65 , OrdinaryUser.Top + OrdinaryUser.Height / 2
                , OrdinaryUser.Width * 33 / 73.0, OrdinaryUser.Height / 3);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Right triangle: a zero offset puts the apex directly above x0. The text rectangle starts
        /// an eighth of the width in and 58% of the height down, where the triangle is wide enough.
        /// </summary>
        internal TUIRectangle Listen()
        {
            Decode(0);
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 8, OrdinaryUser.Top + OrdinaryUser.Height * 0.58, OrdinaryUser.Width * 0.45, OrdinaryUser.Height * 0.325);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Ellipse filling the bounds; AddInstruction builds its points from the top-left corner
        /// and the two radii. The text rectangle is the bounds inset by a third of each radius, so
        /// a 120x60 ellipse gives insets of 20 and 10.
        /// </summary>
        internal TUIRectangle ColumnInt64()
        {
            double radiusX = (double)(OrdinaryUser.Width) / 2.0;
            double radiusY = (double)(OrdinaryUser.Height) / 2.0;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, radiusX, radiusY);
            using (TUIBrush br = BeginExecute())
            {
                using (TUIPen pen = SetChildByRole())
                {
                    FireMethod.AppendToMember(pen, br, points, true, ModeSwitch);
                }
            }

            return new TUIRectangle(OrdinaryUser.X + radiusX / 3, OrdinaryUser.Y + radiusY / 3, OrdinaryUser.Width - 2 * radiusX / 3, OrdinaryUser.Height - 2 * radiusY / 3);
        }

        /// <summary>
        /// Straight line from corner to corner, with the flips choosing which corners are the ends;
        /// FlipH alone draws from top-right to bottom-left. Returns the bounds unchanged.
        /// </summary>
        internal TUIRectangle ExampleWith()
        {
            double x0 = Edges.FlipH ? OrdinaryUser.Right : OrdinaryUser.Left;
            double x1 = Edges.FlipH ? OrdinaryUser.Left : OrdinaryUser.Right;
            double y0 = Edges.FlipV ? OrdinaryUser.Bottom : OrdinaryUser.Top;
            double y1 = Edges.FlipV ? OrdinaryUser.Top : OrdinaryUser.Bottom;
            using (TUIPen fPen = SetChildByRole())
            {
                // A clipping pass draws nothing for this shape.
                if (ModeSwitch == TClippingStyle.None)
                    FireMethod.FieldTests(fPen, x0, y0, x1, y1);
            }
            return OrdinaryUser;
        }

        /// <summary>
        /// Diamond through the midpoints of the four sides.
        /// </summary>
        internal TUIRectangle RShiftLong()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + OrdinaryUser.Height / 2);
            points[2] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + OrdinaryUser.Height / 2);
        
            // MinusEq gets the points before drawing, together with the bounds and Edges. The text
            // rectangle later goes through InitRequest with the same pair, so shape and text are
            // handled alike.
            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            // The central half in each direction; this rectangle's corners lie exactly on the
            // diamond's sides.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 4, OrdinaryUser.Top + OrdinaryUser.Height / 4, OrdinaryUser.Width / 2, OrdinaryUser.Height / 2);	
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        
        /// <summary>
        /// Parallelogram: the top edge starts Adj1Val in from the left and the bottom edge ends
        /// Adj1Val in from the right, where Adj1Val is adjustValue·Width/21600 with a default given
        /// by the caller. With an adjust of 5400 and a 200-wide shape, the slant is 50. The text
        /// rectangle leaves out the slanted strip on both sides.
        /// </summary>
        internal TUIRectangle ExecuteUndo(long aAdjustDefaultValue)
        {
            // adjustValue is signed, so a negative value slants the shape the other way.
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefaultValue) * OrdinaryUser.Width / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);


            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top, OrdinaryUser.Width - 2 * Adj1Val, OrdinaryUser.Height);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Trapezoid with a full-width top and a bottom narrowed by Adj1Val on each side. When
        /// aNegativeOffset is set, LogProc also changes the points.
        /// </summary>
        internal TUIRectangle IsWhitespace(long aAdjustDefaultValue, bool aNegativeOffset)
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefaultValue) * OrdinaryUser.Width / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom);


            MinusEq(ref points, OrdinaryUser, Edges);
            // LogProc runs after MinusEq, so it gets the already adjusted points.
            if (aNegativeOffset)
            {
                LogProc(ref points, OrdinaryUser);
            }


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top, OrdinaryUser.Width - 2 * Adj1Val, OrdinaryUser.Height);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Octagon: each corner is cut by Adj1Val along both edges, with Adj1Val scaled by the
        /// shorter side so the cuts are equal in x and y. The default 0x181B is 6171, about 0.286
        /// of the shorter side, which is 28.6 on a 200x100 shape.
        /// </summary>
        internal TUIRectangle GetHypothesis()
        {
            double dt = Math.Min(OrdinaryUser.Width, OrdinaryUser.Height);
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x181B) * dt / 21600;

            TPointF[] points = new TPointF[8];
            points[0] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + Adj1Val);
            points[3] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - Adj1Val);
            points[4] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[5] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom);
            points[6] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom - Adj1Val);
            points[7] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val);

           

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            // Inset by half the cut, which puts the text rectangle's corners exactly on the cut
            // edges.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val / 2, OrdinaryUser.Top + Adj1Val / 2, OrdinaryUser.Width - Adj1Val, OrdinaryUser.Height - Adj1Val);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Hexagon with its left and right points at mid-height; the top and bottom edges are inset
        /// by Adj1Val, a width fraction from adjustValue with a default given by the caller. The
        /// text rectangle is inset by half of Adj1Val in both directions, even though Adj1Val comes
        /// from the width alone.
        /// </summary>
        internal TUIRectangle CommonHandle(long aAdjust1DefaultValue)
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjust1DefaultValue) * OrdinaryUser.Width / 21600;

            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + OrdinaryUser.Height / 2);
            points[3] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom);
            points[5] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + OrdinaryUser.Height / 2);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val / 2, OrdinaryUser.Top + Adj1Val / 2, OrdinaryUser.Width - Adj1Val, OrdinaryUser.Height - Adj1Val);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Pentagon with fixed proportions: the side points sit 3/8 down the height, and the bottom
        /// corners are 6/31 of the width in from each side. For a 310x80 shape, h is 30 and w is
        /// 60. The text starts two thirds of h below the top and spans between the bottom corners.
        /// </summary>
        internal TUIRectangle GetThread()
        {
            double h = OrdinaryUser.Height * 3 / 8;
            double w = OrdinaryUser.Width * 6 / 31;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + h);
            points[2] = new TPointF(OrdinaryUser.Right - w, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left + w, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + h);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + w, OrdinaryUser.Top + h * 2 / 3, OrdinaryUser.Width - 2 * w, OrdinaryUser.Height - h * 2 / 3);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Twelve-point cross: each corner of the bounds loses a square notch of side Adj1Val,
        /// which is adjustValue times the shorter side over 21600. The default 0x1518 is 5400, a
        /// quarter of the shorter side. The text rectangle is the central area between the notches.
        /// </summary>
        internal TUIRectangle JsonBody()
        {
            double dt = Math.Min(OrdinaryUser.Width, OrdinaryUser.Height);
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * dt / 21600;

            TPointF[] points = new TPointF[12];
            points[0] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
            points[3] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + Adj1Val);
            points[4] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - Adj1Val);
            points[5] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom - Adj1Val);
            points[6] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[7] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom);
            points[8] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom - Adj1Val);
            points[9] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom - Adj1Val);
            points[10] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val);
            points[11] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val, OrdinaryUser.Width - 2 * Adj1Val, OrdinaryUser.Height - 2 * Adj1Val);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Cylinder-like shape: a body outline with elliptic ends of height Adj1Val, plus a
        /// separate full ellipse for the top face. Adj1Val is adjustValue·Height/21600, so the
        /// default 5400 gives a quarter of the height. With aFilled, the top face is drawn with its
        /// own brush.
        /// </summary>
        internal TUIRectangle BaseTestMethod(bool aFilled)
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * OrdinaryUser.Height / 21600;

            TPointF[] points = new TPointF[19];
            points[0] = new TPointF(OrdinaryUser.X, OrdinaryUser.Bottom - Adj1Val / 2);
            // The body has 19 points: a start on the left edge, then StartTotal groups of six,
            // which include the vertical runs of Height − Adj1Val, alternating with NestedLambda2
            // groups of three.
            UIntConstant.StartTotal(points, 1, OrdinaryUser.Width / 2, Adj1Val / 2, 0, 0, -(OrdinaryUser.Height - Adj1Val));
            UIntConstant.NestedLambda2(points, 7, OrdinaryUser.Width / 2, Adj1Val / 2, 1);
            UIntConstant.StartTotal(points, 10, OrdinaryUser.Width / 2, Adj1Val / 2, 2, 0, OrdinaryUser.Height - Adj1Val);
            UIntConstant.NestedLambda2(points, 16, OrdinaryUser.Width / 2, Adj1Val / 2, 3);


            MinusEq(ref points, OrdinaryUser, Edges);


            // The top ellipse is built from a start point at the right edge plus four
            // NestedLambda2 groups of three, for 13 points.
            var points2 = new TPointF[13];
            points2[0] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + Adj1Val / 2);
            UIntConstant.NestedLambda2(points2, 1, OrdinaryUser.Width / 2, Adj1Val / 2, 2);
            UIntConstant.NestedLambda2(points2, 4, OrdinaryUser.Width / 2, Adj1Val / 2, 3);
            UIntConstant.NestedLambda2(points2, 7, OrdinaryUser.Width / 2, Adj1Val / 2, 0);
            UIntConstant.NestedLambda2(points2, 10, OrdinaryUser.Width / 2, Adj1Val / 2, 1);

            MinusEq(ref points2, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                    // With aFilled, the top face gets a brush from TrueReturnsT. Otherwise it is
                    // only outlined with a null brush, and only when GeoIntersects returns true
                    // for whether a brush exists.
                    if (aFilled)
                    {
                        using (TUIBrush fBrush2 = TrueReturnsT(false, ReplayGui.StreamAndCsv))
                        {
                            FireMethod.AppendToMember(fPen, fBrush2, points2, true, ModeSwitch);
                        }
                    }
                    else if (GeoIntersects(fBrush != null))
                    {
                        FireMethod.AppendToMember(fPen, null, points2, true, ModeSwitch);
                    }
                }
            }

            // Text goes below the top face, starting one Adj1Val down and ending half an Adj1Val
            // above the bottom.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val, OrdinaryUser.Width, OrdinaryUser.Height - Adj1Val * 3 / 2);
            InitRequest(ref result, OrdinaryUser, Edges);

            return result;
        }

        /// <summary>
        /// Shifts one 0–255 colour channel lighter (positive level) or darker (negative level)
        /// using fixed linear formulas, clamped to 0–255; any other level returns the channel
        /// unchanged. For a channel of 255, level 2 gives 256 clamped to 255, level 1 gives 254,
        /// level -1 gives 205 and level -2 gives 153. For a channel of 0, levels 2 and 1 give 101
        /// and 50.
        /// </summary>
        internal static int Test1x0x0(int aColorElemnt, int aLevel)
        {
            int result = aColorElemnt;

            switch (aLevel)
            {
                case 2:
                    result = (int)Math.Round(0.6047 * aColorElemnt + 101.49); break;
                case 1:
                    // aColorElemnt / 5.0 is a floating division and Ceiling rounds up, so 12 gives
                    // 12 + 50 − 2.4 = 59.6, which becomes 60.
                    result = (int)Math.Ceiling(aColorElemnt + 50 - aColorElemnt / 5.0); break;
                case -1:
                    result = (int)Math.Round(0.8031 * aColorElemnt + 0.1113); break;
                case -2:
                    result = (int)Math.Round(0.6 * aColorElemnt - 0.1184); break;
            }
            
            // The clamp is reached by level 2 at the top of the range, where 0.6047·255 + 101.49
            // rounds to 256.
            if (result > 255) return 255;
            if (result < 0) return 0;
            return result;
        }

        /// <summary>
        /// Always applies the shading by passing LeftRole as the mode.
        /// </summary>
        private static TUIBrush Adjust(TUIBrush aFillColor, ref TUIBrush aFillDispose, int aAccent)
        {
            return Adjust(aFillColor, ref aFillDispose, aAccent, StringAuto.LeftRole);
        }

        /// <summary>
        /// Returns the brush for a shaded face. Only a solid brush in LeftRole mode changes: a new
        /// brush, with each channel passed through Test1x0x0, is stored in aFillDispose for the
        /// caller to dispose and returned. Any other brush, null included, comes back as it was and
        /// aFillDispose is left untouched. The caller disposes aFillDispose, never the returned
        /// brush.
        /// </summary>
        private static TUIBrush Adjust(TUIBrush aFillColor, ref TUIBrush aFillDispose, int aAccent, StringAuto aMethod)
        {
            if (aMethod != StringAuto.LeftRole) return aFillColor;

            if (aFillColor is TUISolidBrush sb)
            {
                TUIColor sbColor = sb.Color;
                // Alpha is kept; only red, green and blue are shifted.
                aFillDispose = TUISolidBrush.Create(TUIColor.FromArgb(sbColor.A, Test1x0x0(sbColor.R, aAccent), Test1x0x0(sbColor.G, aAccent), Test1x0x0(sbColor.B, aAccent)));
                return aFillDispose;
            }

            return aFillColor;
        }


        /// <summary>
        /// Box drawn as three four-point faces: the front rectangle, a lighter top face (level 1)
        /// and a darker right face (level -1), which share edges with the front. The depth Adj1Val
        /// is adjustValue times the shorter side over 21600, and the default 5400 gives a quarter.
        /// Shading goes through Adjust with IsEndOfStream.Histogram, so outside LeftRole all three
        /// faces use the same brush.
        /// </summary>
        internal TUIRectangle JTokenWriter()
        {
            double dt = Math.Min(OrdinaryUser.Width, OrdinaryUser.Height);
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * dt / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val);
            points[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
            points[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            MinusEq(ref points, OrdinaryUser, Edges);

            var points2 = new TPointF[4];
            points2[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val);
            points2[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
            points2[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points2[3] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top);
            MinusEq(ref points2, OrdinaryUser, Edges);

            var points3 = new TPointF[4];
            points3[0] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
            points3[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points3[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - Adj1Val);
            points3[3] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom);
            MinusEq(ref points3, OrdinaryUser, Edges);


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);

                    // fBrush2 receives the shaded copy, if one is made, and is disposed as soon as
                    // its face is drawn. fAdjusted2 may be fBrush itself, which must stay alive
                    // for the next face.
                    TUIBrush fBrush2 = null;
                    try
                    {
                        TUIBrush fAdjusted2 = Adjust(fBrush, ref fBrush2, 1, IsEndOfStream.Histogram);
                        FireMethod.BindLanguage(fPen, fAdjusted2, points2, ModeSwitch);
                    }
                    finally
                    {
                        if (fBrush2 != null) fBrush2.Dispose();
                        fBrush2 = null;
                    }

                    TUIBrush fBrush3 = null;
                    try
                    {
                        TUIBrush fAdjusted3 = Adjust(fBrush, ref fBrush3, -1, IsEndOfStream.Histogram);
                        FireMethod.BindLanguage(fPen, fAdjusted3, points3, ModeSwitch);
                    }
                    finally
                    {
                        if (fBrush3 != null) fBrush3.Dispose();
                        fBrush3 = null;
                    }
                }
            }

            // The text covers only the front face, below the top face and left of the right face.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left, OrdinaryUser.Top + Adj1Val, OrdinaryUser.Width - Adj1Val, OrdinaryUser.Height - Adj1Val);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }



        /// <summary>
        /// Bevelled rectangle. In LeftRole mode, an inner rectangle inset by Adj1Val is drawn, and
        /// four trapezoids join it to the outer edges, shaded +1 for top, -2 for right, -1 for
        /// bottom and +2 for left. In any other mode only the plain bounds are drawn. Adj1Val
        /// defaults to 0x0A8C = 2700, an eighth of the shorter side.
        /// </summary>
        internal TUIRectangle GetCORVersion()
        {
            double dt = Math.Min(OrdinaryUser.Width, OrdinaryUser.Height);
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0A8C) * dt / 21600;

            // Outside LeftRole the bevel faces are not drawn at all, not just left unshaded.
            if (IsEndOfStream.Histogram == StringAuto.LeftRole)
            {
                TPointF[] points = new TPointF[4];
                points[0] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val);
                points[1] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
                points[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                points[3] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                MinusEq(ref points, OrdinaryUser, Edges);

                var points2 = new TPointF[4];
                points2[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
                points2[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
                points2[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
                points2[3] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val);
                MinusEq(ref points2, OrdinaryUser, Edges);

                var points3 = new TPointF[4];
                points3[0] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
                points3[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
                points3[2] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                points3[3] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Top + Adj1Val);
                MinusEq(ref points3, OrdinaryUser, Edges);

                var points4 = new TPointF[4];
                points4[0] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
                points4[1] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
                points4[2] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                points4[3] = new TPointF(OrdinaryUser.Right - Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                MinusEq(ref points4, OrdinaryUser, Edges);

                var points5 = new TPointF[4];
                points5[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
                points5[1] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
                points5[2] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val);
                points5[3] = new TPointF(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Bottom - Adj1Val);
                MinusEq(ref points5, OrdinaryUser, Edges);


                using (TUIBrush fBrush = BeginExecute())
                {
                    using (TUIPen fPen = SetChildByRole())
                    {
                        FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);

                        TUIBrush fBrush2 = null;
                        try
                        {
                            TUIBrush fAdjusted2 = Adjust(fBrush, ref fBrush2, 1, IsEndOfStream.Histogram);
                            FireMethod.BindLanguage(fPen, fAdjusted2, points2, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush2 != null) fBrush2.Dispose();
                            fBrush2 = null;
                        }

                        TUIBrush fBrush3 = null;
                        try
                        {
                            TUIBrush fAdjusted3 = Adjust(fBrush, ref fBrush3, -2, IsEndOfStream.Histogram);
                            FireMethod.BindLanguage(fPen, fAdjusted3, points3, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush3 != null) fBrush3.Dispose();
                            fBrush3 = null;
                        }

                        TUIBrush fBrush4 = null;
                        try
                        {
                            // This call uses the overload without a mode, but it runs only inside
                            // the LeftRole branch, so the result is the same.
                            TUIBrush fAdjusted4 = Adjust(fBrush, ref fBrush4, -1);
                            FireMethod.BindLanguage(fPen, fAdjusted4, points4, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush4 != null) fBrush4.Dispose();
                            fBrush4 = null;
                        }

                        TUIBrush fBrush5 = null;
                        try
                        {
                            TUIBrush fAdjusted5 = Adjust(fBrush, ref fBrush5, 2);
                            FireMethod.BindLanguage(fPen, fAdjusted5, points5, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush5 != null) fBrush5.Dispose();
                            fBrush5 = null;
                        }
                    }
                }
            }
            else
            {
                // Plain bounds rectangle, drawn without MinusEq.
                var points = new TPointF[4];
                points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
                points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
                points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
                points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);

                using (TUIBrush fBrush = BeginExecute())
                {
                    using (TUIPen fPen = SetChildByRole())
                    {
                        FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                    }
                }

            }

            // Both branches return the inner rectangle, so the text position does not depend on
            // the shading mode.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + Adj1Val, OrdinaryUser.Top + Adj1Val, OrdinaryUser.Width - 2 * Adj1Val, OrdinaryUser.Height - 2 * Adj1Val);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Rectangle with a folded bottom-right corner. Adj1Val = 1 − adjustValue/21600 is the fold
        /// size as a fraction of each side; the default 18900 gives 0.125, so a 160x80 shape folds
        /// by 20 and 10. The body has five points with that corner cut off, and the fold is a
        /// seven-point curve drawn with a darker level -1 brush.
        /// </summary>
        internal TUIRectangle EndProperty()
        {
            double Adj1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900);
            double Adj1Val = 1 - Adj1 / 21600;
            double dAdjustx = Adj1Val * OrdinaryUser.Width;
            double dAdjusty = Adj1Val * OrdinaryUser.Height;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - dAdjusty);
            points[3] = new TPointF(OrdinaryUser.Right - dAdjustx, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            MinusEq(ref points, OrdinaryUser, Edges);

            var points2 = new TPointF[7];
            points2[0] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - dAdjusty);
            points2[1] = new TPointF(OrdinaryUser.Right - dAdjustx*2 / 4, OrdinaryUser.Bottom - dAdjusty*3 / 4);
            points2[2] = new TPointF(OrdinaryUser.Right - dAdjustx*3/4, OrdinaryUser.Bottom - dAdjusty*7 / 8);
            points2[3] = new TPointF(OrdinaryUser.Right - dAdjustx*3/4, OrdinaryUser.Bottom - dAdjusty); points2[4] = points2[3];
            points2[5] = new TPointF(OrdinaryUser.Right - dAdjustx, OrdinaryUser.Bottom); points2[6] = points2[5];
            MinusEq(ref points2, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                    // The fold is drawn only when GeoIntersects returns true for whether a brush
                    // exists.
                    if (GeoIntersects(fBrush != null))
                    {
                        TUIBrush fBrush2 = null;
                        try
                        {
                            TUIBrush fAdjusted2 = Adjust(fBrush, ref fBrush2, -1);
                            FireMethod.AppendToMember(fPen, fAdjusted2, points2, true, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush2 != null) fBrush2.Dispose();
                            fBrush2 = null;
                        }
                    }
                }
            }

            // Text stops dAdjusty above the bottom, clear of the fold's height.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y, OrdinaryUser.Width, OrdinaryUser.Height - dAdjusty);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Outer ellipse with two small ellipses mirrored across the vertical centre line and an
        /// open curve below them. (adjustValue − 16500)/10000 is the curve's bend as a fraction of
        /// the height; the default 17400 gives 0.09, so a 100-high shape bends 9 units. A negative
        /// bend changes the NestedLambda2 quadrants and the start side, turning the curve the other
        /// way.
        /// </summary>
        internal TUIRectangle IntMinValue()
        {
            double Adj1Typed = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400);
            // 16500 is subtracted before scaling, so adjust values below 16500 give a negative
            // bend.
            Adj1Typed = Adj1Typed - 165.0 * 100;
            double Adj1Val = Adj1Typed / 10000 * OrdinaryUser.Height;
            double radiusX = (double)(OrdinaryUser.Width) / 2.0;
            double radiusY = (double)(OrdinaryUser.Height) / 2.0;

            var points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, radiusX, radiusY);

            // Each small ellipse's radius is 2/17 of the outer radius; the left one starts at 9/31
            // of the width and 75/255 of the height.
            double radiusX2 = radiusX * 2 / 17;
            double radiusY2 = radiusY * 2 / 17;
            var points2 = UIntConstant.AddInstruction(OrdinaryUser.X + OrdinaryUser.Width * 9 / 31.0
                 , OrdinaryUser.Y + OrdinaryUser.Height * 75 / 255.0, radiusX2, radiusY2);
            var rPoints2 = new TPointF[points2.Length];
            for (int i = 0; i < points2.Length; i++)
            {
                // Left + Right − x reflects across the vertical centre, so for bounds 0..100, x =
                // 30 becomes 70.
                rPoints2[i] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Right - points2[i].X, points2[i].Y);
            }
            MinusEq(ref points2, OrdinaryUser, Edges);
            MinusEq(ref rPoints2, OrdinaryUser, Edges);

            double h = OrdinaryUser.Width / 4;
            // The curve starts a quarter width in from the left or the right depending on the
            // sign, and each of its two parts spans Width/2 − h.
            double x = Adj1Val < 0 ? OrdinaryUser.Left + h : OrdinaryUser.Right - h;
            var points3 = new TPointF[7];
            points3[0] = new TPointF(x, OrdinaryUser.Top + OrdinaryUser.Height * 0.75);
            int half = Adj1Val < 0 ? 0 : 2;
            int other = Adj1Val < 0 ? 1 : 3;
            UIntConstant.NestedLambda2(points3, 1, OrdinaryUser.Width / 2 - h, Math.Abs(Adj1Val), half);
            UIntConstant.NestedLambda2(points3, 4, OrdinaryUser.Width / 2 - h, Math.Abs(Adj1Val), other);

            // Sets points3[1] to the start point and points3[5] to the end point, replacing what
            // NestedLambda2 wrote there.
            points3[1] = points3[0];
            points3[points3.Length - 2] = points3[points3.Length - 1];

            MinusEq(ref points3, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                    // The curve and the small ellipses are drawn only when GeoIntersects allows
                    // it. The curve is open and has no brush, and the ellipses use the darker
                    // level -1 brush.
                    if (GeoIntersects(fBrush != null))
                    {
                        FireMethod.AppendToMember(fPen, null, points3, false, ModeSwitch);
                        TUIBrush fBrush2 = null;
                        try
                        {
                            TUIBrush fAdjusted2 = Adjust(fBrush, ref fBrush2, -1);
                            FireMethod.AppendToMember(fPen, fAdjusted2, points2, true, ModeSwitch);
                            FireMethod.AppendToMember(fPen, fAdjusted2, rPoints2, true, ModeSwitch);
                        }
                        finally
                        {
                            if (fBrush2 != null) fBrush2.Dispose();
                            fBrush2 = null;
                        }
                    }
                }
            }

            // Text is inset by a third of each radius, as for the plain ellipse.
            return new TUIRectangle(OrdinaryUser.X + radiusX / 3, OrdinaryUser.Y + radiusY / 3, OrdinaryUser.Width - 2 * radiusX / 3, OrdinaryUser.Height - 2 * radiusY / 3);
        }
        /// <summary>
        /// Ring: an outer ellipse filling the bounds with an elliptic hole in the middle. dAdjust =
        /// 0.5 − adjustValue/21600 is the hole radius as a fraction of the size; the default 5400
        /// gives 0.25, so a 100x100 ring has a hole of radius 25 centred at (50, 50). ModeSwitch
        /// decides how the hole is made.
        /// </summary>
        internal TUIRectangle ConvertLambda()
        {
            double x = OrdinaryUser.Width / 2;
            double y = OrdinaryUser.Height / 2;

            // Larger adjust values give a smaller hole; 10800 gives dAdjust 0 and no hole.
            double dAdjust = 0.5 - Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;
            double dAdjustx = dAdjust * OrdinaryUser.Width;
            double dAdjusty = dAdjust * OrdinaryUser.Height;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, x, y);
            TPointF[] points2 = UIntConstant.AddInstruction(OrdinaryUser.X + x - dAdjustx, OrdinaryUser.Y + y - dAdjusty, dAdjustx, dAdjusty);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    switch (ModeSwitch)
                    {
                        // When building an Include clip, the outer ellipse is added and the hole
                        // excluded, so clipped content shows only on the ring.
                        case TClippingStyle.Include:
                            {
                                FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                                FireMethod.AppendToMember(fPen, fBrush, points2, true, TClippingStyle.Exclude);
                                break;
                            }
                        // An Exclude pass adds nothing for this shape.
                        case TClippingStyle.Exclude:
                            {
                                break;
                            }
                        default:
                            {
                                // Normal drawing: the state is saved and the hole excluded from
                                // the clip, so the fill cannot cover it, then the outer ellipse is
                                // filled and outlined and the state restored.
                                FireMethod.TrimGenId();
                                try
                                {
                                    FireMethod.AppendToMember(fPen, fBrush, points2, true, TClippingStyle.Exclude);
                                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                                }
                                finally
                                {
                                    FireMethod.TestGet();
                                }
                                // After the restore, the hole is outlined with no brush, leaving
                                // it unfilled.
                                FireMethod.AppendToMember(fPen, null, points2, true, ModeSwitch);
                                break;
                            }
                    }
                }
            }
            return new TUIRectangle(OrdinaryUser.X + x / 3, OrdinaryUser.Y + y / 3, OrdinaryUser.Width - 2 * x / 3, OrdinaryUser.Height - 2 * y / 3);
        }

        /// <summary>
        /// Circle crossed by a diagonal bar. dAdjust = 2·adjustValue/21600 is the ring thickness as
        /// a fraction of the radius; the default 2400 gives about 0.222, so a 100x100 shape has an
        /// inner radius of (1 − 0.222)·50 ≈ 38.9. points3 is the bar, a four-point band from near
        /// the top-left to near the bottom-right, with its ends 2/3 of the ring thickness from the
        /// corners.
        /// </summary>
        internal TUIRectangle TestPolygon3D()
        {
            double x = OrdinaryUser.Width / 2;
            double y = OrdinaryUser.Height / 2;

            // 600 * 4 is the default of 2400.
            double dAdjust = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 600 * 4) / 21600.0 * 2;
            double dAdjustx = (1 - dAdjust) * OrdinaryUser.Width / 2;
            double dAdjusty = (1 - dAdjust) * OrdinaryUser.Height / 2;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, x, y);
            TPointF[] points2 = UIntConstant.AddInstruction(OrdinaryUser.X + x - dAdjustx, OrdinaryUser.Y + y - dAdjusty, dAdjustx, dAdjusty);

            var points3 = new TPointF[4];
            double m = (x - dAdjustx) * 2 / 3;
            double n = (y - dAdjusty) * 2 / 3;
            points3[0] = new TPointF(OrdinaryUser.Left + m, OrdinaryUser.Top);
            points3[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - n);
            points3[2] = new TPointF(OrdinaryUser.Right - m, OrdinaryUser.Bottom);
            points3[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + n);
            MinusEq(ref points3, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    switch (ModeSwitch)
                    {
                        case TClippingStyle.Include:
                            {
                                FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                                FireMethod.AppendToMember(fPen, fBrush, points2, true, TClippingStyle.Exclude);
                                break;
                            }
                        case TClippingStyle.Exclude:
                            {
                                break;
                            }
                        default:
                            {
                                // First pass, as for the ring: the hole is excluded while the
                                // outer ellipse is filled and outlined.
                                FireMethod.TrimGenId();
                                try
                                {
                                    FireMethod.AppendToMember(fPen, fBrush, points2, true, TClippingStyle.Exclude);
                                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                                }
                                finally
                                {
                                    FireMethod.TestGet();
                                }

                                // Second pass: with the bar excluded, the hole is outlined, so
                                // that outline stops where the bar crosses it.
                                FireMethod.TrimGenId();
                                try
                                {
                                    FireMethod.BindLanguage(fPen, FireMethod.Co2emission, points3, TClippingStyle.Exclude);
                                    FireMethod.AppendToMember(fPen, null, points2, true, ModeSwitch);
                                }
                                finally
                                {
                                    FireMethod.TestGet();
                                }

                                // Third pass: clipped to the inside of the hole, the bar is filled
                                // and outlined, so only its part inside the hole appears.
                                FireMethod.TrimGenId();
                                try
                                {
                                    FireMethod.AppendToMember(fPen, FireMethod.Co2emission, points2, true, TClippingStyle.Include);
                                    FireMethod.BindLanguage(fPen, fBrush, points3, ModeSwitch);
                                }
                                finally
                                {
                                    FireMethod.TestGet();
                                }
                                break;
                            }
                    }
                }
            }
            return new TUIRectangle(OrdinaryUser.X + x / 3, OrdinaryUser.Y + y / 3, OrdinaryUser.Width - 2 * x / 3, OrdinaryUser.Height - 2 * y / 3);
        }


        /// <summary>
        /// Symmetric 25-point curve. The left half's 13 points are given as fractions of the
        /// bounds, starting at the bottom centre and ending on the centre line near the top, and
        /// the remaining 12 mirror them. The text rectangle is the middle half of the width,
        /// starting an eighth of the height down.
        /// </summary>
        internal TUIRectangle GetStringValue()
        {
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Bottom);
            points[1] = points[0];
            points[2] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 40, OrdinaryUser.Top + OrdinaryUser.Height * 17 / 48);
            points[3] = points[2];
            points[4] = new TPointF(OrdinaryUser.Left + 0, OrdinaryUser.Top + OrdinaryUser.Height * 13 / 48); 
            points[5] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 0 / 80, OrdinaryUser.Top + OrdinaryUser.Height * 8 / 48);
            points[6] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 7 / 80, OrdinaryUser.Top + OrdinaryUser.Height * 3 / 48);
            points[7] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 14 / 80, OrdinaryUser.Top + OrdinaryUser.Height * 1 / 48);

            points[8] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 4, OrdinaryUser.Top + 0); points[9] = points[8];
            points[10] = points[8]; points[11] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 64 / 160, OrdinaryUser.Top + 0);
            points[12] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Top + OrdinaryUser.Height * 5 / 48);

            // (25 + 1)/2 is 13, so indices 13..24 are filled; index i copies index 24 − i
            // reflected across the centre. points[24] is therefore the mirror of points[0], which
            // lies on the centre line and so matches it.
            for (int i = (points.Length + 1) / 2; i < points.Length; i++)
            {
                points[i] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Right - points[points.Length - 1 - i].X, points[points.Length - 1 - i].Y);
            }

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width / 4, OrdinaryUser.Y + OrdinaryUser.Height / 8, OrdinaryUser.Width / 2, OrdinaryUser.Height / 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Eleven-point zigzag polygon on a fixed 58 by 44 grid scaled to the bounds, running from
        /// the left edge to the bottom-right corner and back. The text rectangle is placed over its
        /// middle part.
        /// </summary>
        internal TUIRectangle SetMin()
        {
            TPointF[] points = new TPointF[11];

            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + OrdinaryUser.Height * 8 / 44.0);
            points[1] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 22.8 / 58.0, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 34.5 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 12.2 / 44.0);
            points[3] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 29.8 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 13.9 / 44.0);
            points[4] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 44.5 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 24.4 / 44.0);
            points[5] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 39.6 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 26.1 / 44.0);
            points[6] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
            points[7] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 26.9 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 30.2 / 44.0);
            points[8] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 32.6 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 28.2 / 44.0);
            points[9] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 13.5 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 19.6 / 44.0);
            points[10] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * 20.3 / 58.0, OrdinaryUser.Top + OrdinaryUser.Height * 17 / 44.0);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width * 13 / 32, OrdinaryUser.Y + OrdinaryUser.Height / 2.96, OrdinaryUser.Width * 0.245, OrdinaryUser.Height / 3.2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Rotates each point by aAngle about (rotX, rotY) and writes the result to aResult, which
        /// must be at least as long as aPoints. The cross terms are scaled by scale6 and scale4 so
        /// the turn follows the bounds' proportions: with scale4 = h/w and scale6 = w/h on a
        /// 200x100 shape, a point 50 above the centre turned by π/2 lands 100 to the right, on the
        /// right edge.
        /// </summary>
        private static void TestSpecDivide(TPointF[] aPoints, ref TPointF[] aResult, double rotX, double rotY, double aAngle, double scale4, double scale6)
        {
            //https://en.wikipedia.org/wiki/Rotation_of_axes

            double sin = Math.Sin(aAngle);
            double cos = Math.Cos(aAngle);

            for (int i = 0; i < aPoints.Length; i++)
            {
                // X takes the y offset times sin·scale6, and Y takes the x offset times
                // sin·scale4.
                aResult[i].X = rotX + (aPoints[i].X - rotX) * cos - (aPoints[i].Y - rotY) * sin * scale6;
                aResult[i].Y = rotY + (aPoints[i].X - rotX) * sin * scale4 + (aPoints[i].Y - rotY) * cos;
            }
        }

        /// <summary>
        /// Central ellipse with eight triangular rays around it. Adj1Val = adjustValue/21600 is the
        /// gap from each edge to the ellipse, and the default 5400 gives 0.25, so the ellipse spans
        /// the middle half. The first ray, points2, runs from the top edge down to 4/5 of that gap;
        /// the other seven are copies turned in 45° steps by TestSpecDivide.
        /// </summary>
        internal TUIRectangle ResolveDns()
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;
            double dAdjustx = (0.5 - Adj1Val) * OrdinaryUser.Width;
            double dAdjusty = (0.5 - Adj1Val) * OrdinaryUser.Height;
            double x = Adj1Val * OrdinaryUser.Width;
            double y = Adj1Val * OrdinaryUser.Height;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X + x, OrdinaryUser.Y + y, dAdjustx, dAdjusty);

            var points2 = new TPointF[3];
            points2[0] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Top); 
            points2[1] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2 - dAdjustx / 4, OrdinaryUser.Top + y * 4 / 5); 
            points2[2] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2 + dAdjustx / 4, OrdinaryUser.Top + y * 4 / 5);



            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                    FireMethod.BindLanguage(fPen, fBrush, points2, ModeSwitch);

                    var points3 = new TPointF[3];
                    // A zero width or height gives a scale of 0 instead of a division by zero.
                    double scale2 = OrdinaryUser.Width > 0 ? OrdinaryUser.Height / OrdinaryUser.Width : 0;
                    double scale3 = OrdinaryUser.Height > 0 ? OrdinaryUser.Width / OrdinaryUser.Height : 0;
                    // i runs from 1 to 7 because the unturned ray is drawn above and a turn of
                    // 8·π/4 would repeat it.
                    for (int i = 1; i < 8; i++)
                    {
                        double d = i * Math.PI / 4;
                        TestSpecDivide(points2, ref points3, OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Top + OrdinaryUser.Height / 2, d, scale2, scale3);
                        FireMethod.BindLanguage(fPen, fBrush, points3, ModeSwitch);
                    }
                }
            }

            // Text goes inside the central ellipse, inset by a third of its radii.
            return new TUIRectangle(OrdinaryUser.X + x + dAdjustx / 3, OrdinaryUser.Y + y + dAdjusty / 3, OrdinaryUser.Width - 2 * x - 2 * dAdjustx / 3, OrdinaryUser.Height - 2 * y - 2 * dAdjusty / 3);
        }

        
        /// <summary>
        /// Crescent-like curve. It starts with an outer half-ellipse of radii Width and Height/2,
        /// running from the bottom-right corner through the left edge to the top-right. An inner
        /// curve with horizontal radius (1 − Adj1Val)·Width then leads back down and is reflected
        /// across the x of points[6]. Adj1Val = adjustValue/21600, and the default 10800 gives 0.5.
        /// </summary>
        internal TUIRectangle ParseAsset()
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double dAdjusty1 = (1 - Adj1Val) * OrdinaryUser.Width;
            double dWidth = OrdinaryUser.Width;
            double dHeight = OrdinaryUser.Height / 2;

            var points = new TPointF[13];

            points[0] = new TPointF(OrdinaryUser.Left + dWidth, OrdinaryUser.Bottom);
            UIntConstant.NestedLambda2(points, 1, dWidth, dHeight, 3);
            UIntConstant.NestedLambda2(points, 4, dWidth, dHeight, 0); 
            UIntConstant.NestedLambda2(points, 7, dAdjusty1, dHeight, 1);
            UIntConstant.NestedLambda2(points, 10, dAdjusty1, dHeight, 2);

            double pMid = points[6].X;
            // Indices 7..12 form the inner curve, and x' = 2·pMid − x reflects each across the
            // vertical line through points[6].
            for (int i = 7; i < points.Length; i++)
            {
                points[i].X = 2 * pMid - points[i].X;
            }
            


            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            // Text starts a sixth of the width in, left of the inner curve, over the middle half
            // of the height.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.X + dWidth / 6, OrdinaryUser.Y + OrdinaryUser.Height / 4, OrdinaryUser.Width - dAdjusty1 - dWidth / 6, OrdinaryUser.Height / 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Quarter-ellipse arc across the bounds, with its corner chosen by the flips. pos picks
        /// the NestedLambda2 quadrant and the start point. Unflipped gives 1, starting at (x0, y0).
        /// FlipV alone gives 2 and FlipH alone gives 0, both starting at (x1, y1). Both flips give
        /// 3. The fill is drawn with no pen, and the pen then strokes the open arc.
        /// </summary>
        internal TUIRectangle TestAuthSource()
        {
            double x0 = Edges.FlipH ? OrdinaryUser.Right : OrdinaryUser.Left;
            double x1 = Edges.FlipH ? OrdinaryUser.Left : OrdinaryUser.Right;
            double y0 = Edges.FlipV ? OrdinaryUser.Bottom : OrdinaryUser.Top;
            double y1 = Edges.FlipV ? OrdinaryUser.Top : OrdinaryUser.Bottom;

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    TPointF[] points = new TPointF[4];
                    // The fill points are built only when there is a brush.
                    TPointF[] extraPoints = fBrush == null ? null : new TPointF[7];

                    int pos = 0;

                    if (x0 <= x1)
                    {
                        pos = y1 > y0 ? 1 : 2;
                    }
                    else
                    {
                        pos = y1 > y0 ? 0 : 3;
                    }

                    if (pos == 1 || pos == 3) points[0] = new TPointF(x0, y0);
                    else points[0] = new TPointF(x1, y1);

                    UIntConstant.NestedLambda2(points, 1, OrdinaryUser.Width, OrdinaryUser.Height, pos);

                    if (extraPoints != null)
                    {
                        for (int i = 0; i < points.Length; i++)
                        {
                            extraPoints[i] = points[i];
                        }
                        
                        // Three copies of the corner (x0, y1) close the fill as a pie through that
                        // corner.
                        extraPoints[4] = new TPointF(x0, y1);
                        extraPoints[5] = new TPointF(x0, y1);
                        extraPoints[6] = new TPointF(x0, y1);

                        FireMethod.LoadGeometry(null, fBrush, new TPointF[][] { extraPoints }, new bool[] { true }, ModeSwitch);
                    }

                    // new bool[1] holds a single false, so the stroked arc stays open.
                    if (fPen != null)
                    {
                        FireMethod.LoadGeometry(fPen, null, new TPointF[][] { points }, new bool[1], ModeSwitch);
                        SubDest.ValidateDate(FireMethod, fPen, x1, y0, x1, y1, x1, y0, x0, y0, ModeSwitch);
                    }
                }
            }
            return OrdinaryUser;
        }

        /// <summary>
        /// Rounded rectangle traced the opposite way from WithTotalCount: leftward along the top,
        /// down the left side, right along the bottom and up the right side, with corner indices 2,
        /// 1, 0, 3. The corner size is computed as in InsertUser, but the text inset is two thirds
        /// of it instead of one third.
        /// </summary>
        internal TUIRectangle SelectMedia()
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double dAdjust1 = Math.Min(OrdinaryUser.Width, OrdinaryUser.Height) / 2 * Adj1Val;

            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(OrdinaryUser.Right - dAdjust1, OrdinaryUser.Y);
            UIntConstant.ToRequestValue(points, 1, dAdjust1, 2, -(OrdinaryUser.Width - 2 * dAdjust1), 0);
            UIntConstant.ToRequestValue(points, 7, dAdjust1, 1, 0, OrdinaryUser.Height - 2 * dAdjust1);
            UIntConstant.ToRequestValue(points, 13, dAdjust1, 0, OrdinaryUser.Width - 2 * dAdjust1, 0);
            UIntConstant.ToRequestValue(points, 19, dAdjust1, 3, 0, -(OrdinaryUser.Height - 2 * dAdjust1));

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }
            return new TUIRectangle(OrdinaryUser.X + dAdjust1 * 2 / 3, OrdinaryUser.Y + dAdjust1 * 2 / 3, OrdinaryUser.Width - 2 * dAdjust1 * 2 / 3, OrdinaryUser.Height - 2 * dAdjust1 * 2 / 3);
        }

        /// <summary>
        /// Adds the three pointer points for a callout whose tip is above or below the bounds: the
        /// base start on the edge, the tip at (X + aAdj1Val, Y + aAdjust2), then the base end. The
        /// base spans 1/6 to 5/12 of the width when the tip is in the left half, and 7/12 to 5/6
        /// when it is in the right half. For width 120 and tip x 90, the base on the top edge runs
        /// from X+70 to X+100.
        /// </summary>
        internal static void GetUsername(List<TPointF> aPoints, TUIRectangle aBounds, double aAdj1Val, double aAdjust2, bool aFirst)
        {
            double limit = aAdj1Val > aBounds.Width / 2 ? aBounds.X + aBounds.Width * 7 / 12 : aBounds.X + aBounds.Width / 6;
            double limit2 = aAdj1Val > aBounds.Width / 2 ? aBounds.X + aBounds.Width * 5 / 6 : aBounds.X + aBounds.Width * 5 / 12;
            // The bottom edge is traced right to left, so the base ends swap to stay in path
            // order.
            if (!aFirst)
            {
                double limit3 = limit;
                limit = limit2;
                limit2 = limit3;
            }

            double y = aFirst ? aBounds.Y : aBounds.Bottom;

            UIntConstant.ExtraMetaData(aPoints, limit, y);
            UIntConstant.ExtraMetaData(aPoints, aBounds.X + aAdj1Val, aBounds.Y + aAdjust2);
            UIntConstant.ExtraMetaData(aPoints, limit2, y);
        }

        /// <summary>
        /// Same as GetUsername for the right edge (aFirst) or the left edge. The base spans 1/6 to
        /// 5/12 of the height, or 7/12 to 5/6 when the tip is below mid-height, and its ends swap
        /// on the left edge, which is traced bottom to top.
        /// </summary>
        internal static void EmitScanField(List<TPointF> aResult, TUIRectangle aBounds, double aAdj1Val, double aAdjust2, bool aFirst)
        {
            double y = aAdjust2 > aBounds.Height / 2 ? aBounds.Y + aBounds.Height * 7 / 12 : aBounds.Y + aBounds.Height / 6;
            double y2 = aAdjust2 > aBounds.Height / 2 ? aBounds.Y + aBounds.Height * 5 / 6 : aBounds.Y + aBounds.Height * 5 / 12;

            if (!aFirst)
            {
                double aux = y;
                y = y2;
                y2 = aux;
            }

            double x = aFirst ? aBounds.Right : aBounds.Left;


            UIntConstant.ExtraMetaData(aResult, x, y);
            UIntConstant.ExtraMetaData(aResult, aBounds.X + aAdj1Val, aBounds.Y + aAdjust2);
            UIntConstant.ExtraMetaData(aResult, x, y2);
        }


        /// <summary>
        /// Picks the edge a callout pointer attaches to, from the tip position relative to the
        /// top-left. A tip inside the bounds gives ConstantPtr and no pointer. Otherwise the tip is
        /// measured from the centre and tested against the two diagonals, scaled by Width/Height:
        /// UpdateAddress for the right edge, ChildBody for the bottom, Division for the top and
        /// TargetRole for the left. For a 200x100 box, tip (250, 50) becomes (150, 0), both tests
        /// pass, and the result is UpdateAddress.
        /// </summary>
        internal static ArityException DeleteEmail(TUIRectangle aBounds, double aAdjust1, double aAdjust2)
        {
            // A zero height has no diagonal ratio, so only the sign of aAdjust2 decides: a tip
            // above gives the top edge, anything else the bottom.
            if (aBounds.Height == 0)
            {
                return aAdjust2 <0 ? ArityException.Division : ArityException.ChildBody;
            }

            // height holds Width/Height, the slope factor for the diagonal tests below.
            double height = aBounds.Width / aBounds.Height;

            // A tip inside the bounds or on their edge needs no pointer.
            if (aAdjust1 >= 0 && aAdjust1 <= aBounds.Width && aAdjust2 >= 0 && aAdjust2 <= aBounds.Height)
            {
                return ArityException.ConstantPtr;
            }

            // Moves the tip to coordinates centred on the bounds for the diagonal tests.
            aAdjust1 = aAdjust1 - aBounds.Width / 2;
            aAdjust2 = aAdjust2 - aBounds.Height / 2;


            if (aAdjust1 >= -aAdjust2 * height)
            {
                if (aAdjust1 >= aAdjust2 * height)
                {
                    return ArityException.UpdateAddress;
                }
                else return ArityException.ChildBody;
            }
            else
            {
                if (aAdjust1 >= aAdjust2 * height)
                {
                    return ArityException.Division;
                }

                return ArityException.TargetRole;
            }

        }

        /// <summary>
        /// Callout rectangle with a pointer, optionally with rounded corners. The tip is
        /// adjustValue and adjust2Value over 21600 of the width and height. The defaults 1350 and
        /// 0x6540 (25920) put it 1/16 across and 1.2 heights down, below the shape. The outline
        /// starts on the top edge and passes the corners through IsCLSCompliant, inserting the
        /// pointer's three points on the edge DeleteEmail picks.
        /// </summary>
        internal TUIRectangle OnDisconnected(bool aRounded)
        {
            long aAdjustDefault = 1350;
            long aAdjust2Default = 0x6540;
            // The adjust value is cast to int before it is scaled by the width.
            double aAdjust1 = (int)Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            double aAdjust2 = (int)Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjust2Default) * OrdinaryUser.Height / 21600;

            // Flips mirror the tip inside the bounds and leave the outline untouched.
            if (Edges.FlipH) aAdjust1 = OrdinaryUser.Width - aAdjust1;
            if (Edges.FlipV) aAdjust2 = OrdinaryUser.Height - aAdjust2;

            double aAditional = 0;
            if (aRounded)
            {
                // 0.31703703… equals 3424/10800, InsertUser's default corner fraction, applied to
                // half the shorter side.
                const double kAspectRatio = 0.31703703703703706;
                aAditional = (Math.Min(OrdinaryUser.Width, OrdinaryUser.Height) / 2) * kAspectRatio;
            }

            // At most one edge gets the pointer; a tip inside the bounds gives ConstantPtr, and
            // none of the four checks below match.
            ArityException leftTop = DeleteEmail(OrdinaryUser, aAdjust1, aAdjust2);

            var result = new List<TPointF>();
            // The outline starts aAditional to the right of the top-left corner, where the first
            // rounded corner ends.
            result.Add(new TPointF(OrdinaryUser.X + aAditional, OrdinaryUser.Y));

            if (leftTop == ArityException.Division) GetUsername(result, OrdinaryUser, aAdjust1, aAdjust2, true);
            UIntConstant.IsCLSCompliant(result, OrdinaryUser.Right, OrdinaryUser.Y, aAditional, 1);

            if (leftTop == ArityException.UpdateAddress) EmitScanField(result, OrdinaryUser, aAdjust1, aAdjust2, true);
            UIntConstant.IsCLSCompliant(result, OrdinaryUser.Right, OrdinaryUser.Bottom, aAditional, 2);

            if (leftTop == ArityException.ChildBody) GetUsername(result, OrdinaryUser, aAdjust1, aAdjust2, false);
            UIntConstant.IsCLSCompliant(result, OrdinaryUser.Left, OrdinaryUser.Bottom, aAditional, 3);

            if (leftTop == ArityException.TargetRole) EmitScanField(result, OrdinaryUser, aAdjust1, aAdjust2, false);
            UIntConstant.IsCLSCompliant(result, OrdinaryUser.X, OrdinaryUser.Y, aAditional, 0);
            

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    TPointF[] points = result.ToArray();

                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            // Text is inset by a third of the corner radius, which is zero for square corners.
            return new TUIRectangle(OrdinaryUser.X + aAditional / 3, OrdinaryUser.Y + aAditional / 3, OrdinaryUser.Width - 2 * aAditional / 3, OrdinaryUser.Height - 2 * aAditional / 3);
        }

        /// <summary>
        /// Horizontal arrow built by DetectFileType. adjustValue sets where the head starts, with a
        /// default of 0x3F48 = 16200, three quarters of the width. adjust2Value sets the shaft's
        /// inset from top and bottom, with a default of 5400, a quarter of the height. With aSlice,
        /// the head default becomes 5400, its length is measured from the other side, and the arrow
        /// is mirrored.
        /// </summary>
        internal TUIRectangle OnFocusItem(bool aSlice)
        {
            long aAdjustDefault = aSlice ? 0x1518 : 0x3F48;
            long aAdjust2Default = 0x1518;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjust2Default) * OrdinaryUser.Height / 21600;

            double aOffsetResult = 0;
            // The slice form mirrors the arrow, so the head length is measured from the opposite
            // side.
            if (aSlice)
            {
                aOffsetResult = 1;
                dAdjust1 = OrdinaryUser.Width - dAdjust1;
            }

            var points = new TPointF[7];
            // XOR makes a slice that is also flipped horizontally come out unmirrored.
            DetectFileType(ref points, 0, 1, OrdinaryUser, dAdjust1, dAdjust2, aSlice ^ Edges.FlipH);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }


            // offsetY is the head length and offsetX how far the text may reach into the head. For
            // W 100, H 40, dAdjust1 75 and dAdjust2 10, offsetY is 25, offsetX is 10·25/20 = 12.5,
            // and the text width is 87.5.
            double offsetX = 0;
            double offsetY = OrdinaryUser.Width - dAdjust1;
            if (OrdinaryUser.Height > 0)
            {
                offsetX = dAdjust2 * offsetY / (OrdinaryUser.Height / 2);
            }
            // aOffsetResult is 1 only for the slice form, which moves the text right by offsetY −
            // offsetX to fit the mirrored arrow.
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + aOffsetResult * (offsetY - offsetX), OrdinaryUser.Top + dAdjust2, dAdjust1 + offsetX, OrdinaryUser.Height - dAdjust2 * 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Writes the seven points of a horizontal arrow at aIdxStart, aIdxStart + aIdxCount, up to
        /// aIdxStart + 6·aIdxCount. In order they are the shaft top at the tail, shaft top at the
        /// head, head top, tip at mid-height on the far side, head bottom, shaft bottom at the
        /// head, and shaft bottom at the tail. For bounds (0, 0, 100, 40), dAdjust1 75 and dAdjust2
        /// 10, they are (0,10), (75,10), (75,0), (100,20), (75,40), (75,30), (0,30).
        /// </summary>
        internal static void DetectFileType(ref TPointF[] aPoints, int aIdxStart, int aIdxCount, TUIRectangle aBounds, double dAdjust1, double dAdjust2, bool FlipH)
        {

            double x0 = FlipH ? aBounds.Right : aBounds.Left;
            double x1 = FlipH ? aBounds.Left : aBounds.Right;
            double y0 = aBounds.Top;
            double y1 = aBounds.Bottom;

            // Negated so that x0 + dAdjust1 still lies inside the bounds when x0 is the right
            // edge.
            if (FlipH) dAdjust1 = -dAdjust1;

            // The first point is skipped when aIdxStart is past the array. With aIdxCount -1 and
            // aIdxStart equal to the length, a second arrow is written backwards into the upper
            // indices and its first point is dropped; the polygon closes back to index 0 instead.
            if (aIdxStart < aPoints.Length) aPoints[aIdxStart] = new TPointF(x0, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount] = new TPointF(x0 + dAdjust1, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount * 2] = new TPointF(x0 + dAdjust1, y0);
            aPoints[aIdxStart + aIdxCount * 3] = new TPointF(x1, y0 + aBounds.Height / 2);
            aPoints[aIdxStart + aIdxCount * 4] = new TPointF(x0 + dAdjust1, y1);
            aPoints[aIdxStart + aIdxCount * 5] = new TPointF(x0 + dAdjust1, y1 - dAdjust2);
            aPoints[aIdxStart + aIdxCount * 6] = new TPointF(x0, y1 - dAdjust2);

        }


        /// <summary>
        /// Vertical arrow, the counterpart of OnFocusItem: adjust2Value sets the shaft's inset from
        /// the sides and adjustValue sets where the head starts down the height. aShape selects the
        /// 5400 default, measures the head from the other end and mirrors the arrow vertically.
        /// </summary>
        internal TUIRectangle ValidateError(bool aShape)
        {
            long aAdjustDefault = aShape ? 0x1518 : 0x3F48;
            long aAdjust2Default = 0x1518;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjust2Default) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Height / 21600;

            double aOffsetResult = 0;
            if (aShape)
            {
                aOffsetResult = 1;
                dAdjust2 = OrdinaryUser.Height - dAdjust2;
            }

            var points = new TPointF[7];
            // XOR as in OnFocusItem: aShape and FlipV cancel each other.
            RangeHeader(ref points, 0, 1, OrdinaryUser, dAdjust1, dAdjust2, aShape ^ Edges.FlipV);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }


            double offsetX = 0;
            double offsetY = OrdinaryUser.Height - dAdjust2;
            if (OrdinaryUser.Width > 0)
            {
                offsetX = dAdjust1 * offsetY / (OrdinaryUser.Width / 2);
            }
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Top + aOffsetResult * (offsetY - offsetX), OrdinaryUser.Width - dAdjust1 * 2, dAdjust2 + offsetX);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Seven points of a vertical arrow, using the same index scheme as DetectFileType. In
        /// order they are the shaft left at the tail, shaft left at the head, head left, tip at
        /// mid-width on the far edge, head right, shaft right at the head, and shaft right at the
        /// tail. FlipV puts the tail at the bottom.
        /// </summary>
        internal static void RangeHeader(ref TPointF[] aPoints, int aIdxStart, int aIdxCount, TUIRectangle aBounds, double dAdjust1, double dAdjust2, bool FlipV)
        {
            double x0 = aBounds.Left;
            double x1 = aBounds.Right;

            double y0 = FlipV ? aBounds.Bottom : aBounds.Top;
            double y1 = FlipV ? aBounds.Top : aBounds.Bottom;

            // Negated so that y0 + dAdjust2 moves away from the tail when the tail is the bottom
            // edge.
            if (FlipV) dAdjust2 = -dAdjust2;


            if (aIdxStart < aPoints.Length) aPoints[aIdxStart] = new TPointF(x0 + dAdjust1, y0);
            aPoints[aIdxStart + aIdxCount] = new TPointF(x0 + dAdjust1, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount * 2] = new TPointF(x0, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount * 3] = new TPointF(x0 + aBounds.Width / 2, y1);
            aPoints[aIdxStart + aIdxCount * 4] = new TPointF(x1, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount * 5] = new TPointF(x1 - dAdjust1, y0 + dAdjust2);
            aPoints[aIdxStart + aIdxCount * 6] = new TPointF(x1 - dAdjust1, y0);
        }
        /// <summary>
        /// Double-headed horizontal arrow made of two DetectFileType arrows, one on each half of
        /// the width. The right half fills indices 0–6. The flipped left half fills 11 down to 6,
        /// rewriting index 6 with the same point. Its first point would equal index 0 and is
        /// dropped by the bounds check.
        /// </summary>
        internal TUIRectangle ParseArguments()
        {
            long aAdjustdefault = 0x1518;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustdefault) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0x1518) * OrdinaryUser.Height / 21600;
           

            double x = dAdjust1;
            // x keeps the head length, and dAdjust1 becomes the shaft length within each half.
            dAdjust1 = OrdinaryUser.Width / 2 - dAdjust1;
            const int top = 0;
            const int bottom = 12;
            var points = new TPointF[bottom];


            TUIRectangle right = new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width / 2, OrdinaryUser.Y, OrdinaryUser.Width / 2, OrdinaryUser.Height);
            // The right half's arrow points right.
            DetectFileType(ref points, top, 1, right, dAdjust1, dAdjust2, false);
            right.X = OrdinaryUser.X;
            // Moving the rectangle to the left half and flipping makes this arrow point left.
            // Starting at index 12 with step -1 fills indices 11 down to 6, and index 12 itself is
            // skipped by the bounds check.
            DetectFileType(ref points, bottom, -1, right, dAdjust1, dAdjust2, true);
            

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            // The text widens into both heads by offsetX each, computed as in OnFocusItem with x
            // as the head length.
            double offsetX = 0;
            if (OrdinaryUser.Height > 0)
            {
                offsetX = dAdjust2 * x / (OrdinaryUser.Height / 2);
            }
            return new TUIRectangle(OrdinaryUser.Left + x - offsetX, OrdinaryUser.Top + dAdjust2, dAdjust1 + offsetX + dAdjust1 + offsetX, OrdinaryUser.Height - dAdjust2 * 2);
        }
        /// <summary>
        /// Double-headed vertical arrow: the same construction as ParseArguments turned on its
        /// side, using RangeHeader on the lower and upper halves.
        /// </summary>
        internal TUIRectangle NotifyWatches()
        {
            long aAdjustdefault = 0x1518;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjustdefault) * OrdinaryUser.Height / 21600;
            double y = dAdjust2;
            // y keeps the head height, and dAdjust2 becomes the shaft length within each half.
            dAdjust2 = OrdinaryUser.Height / 2 - dAdjust2;
            const int top = 0;
            const int bottom = 12;
            var points = new TPointF[bottom];


            TUIRectangle down = new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y + OrdinaryUser.Height / 2, OrdinaryUser.Width, OrdinaryUser.Height / 2);
            RangeHeader(ref points, top, 1, down, dAdjust1, dAdjust2, false);
            down.Y = OrdinaryUser.Y;
            // Upper half, flipped to point up and written backwards from index 11 to 6.
            RangeHeader(ref points, bottom, -1, down, dAdjust1, dAdjust2, true);


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }
            double offsetY = 0;
            if (OrdinaryUser.Width > 0)
            {
                offsetY = dAdjust1 * y / (OrdinaryUser.Width / 2);
            }
            return new TUIRectangle(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Top + y - offsetY, OrdinaryUser.Width - dAdjust1 * 2, 2 * dAdjust2 + 2 * offsetY);
        }


        /// <summary>
        /// Four-headed arrow assembled from four single arrows into 24 points. An upward
        /// RangeHeader on the top strip fills 0–6, a rightward DetectFileType on the right strip
        /// fills 6–12, a downward RangeHeader fills 18 back to 12, and a leftward DetectFileType
        /// fills 23 back to 18, with its first point dropped. Each adjust value is read twice,
        /// scaled once by the width and once by the height.
        /// </summary>
        internal TUIRectangle SetCountZero()
        {
            long aAdjustdefault = 6480;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustdefault) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustdefault) * OrdinaryUser.Height / 21600;

            long aAdjust2Default = 0x21C0;
            double dAdjust3 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjust2Default) * OrdinaryUser.Width / 21600;
            double dAdjust4 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, aAdjust2Default) * OrdinaryUser.Height / 21600;

            long aAdjust3Default = 0x10E0;
            double dAdjust5 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, aAdjust3Default) * OrdinaryUser.Height / 21600;
            double dAdjust6 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, aAdjust3Default) * OrdinaryUser.Width / 21600;

            // inner3 and inner4 are the width and height between the adjust2 insets; inner5 and
            // inner6 are half the height and width minus the adjust3 values.
            double inner3 = OrdinaryUser.Width - 2 * dAdjust3;
            double inner4 = OrdinaryUser.Height - 2 * dAdjust4;

            double inner5 = OrdinaryUser.Height / 2 - dAdjust5;
            double inner6 = OrdinaryUser.Width / 2 - dAdjust6;

            const int top = 0;
            const int bottom = 12;
            var points = new TPointF[bottom * 2];

            // The upward arrow's rectangle spans between the adjust1 insets, from the top down to
            // where the central band begins.
            TUIRectangle up = TUIRectangle.FromLTRB(OrdinaryUser.X + dAdjust1, OrdinaryUser.Y, OrdinaryUser.Right - dAdjust1, (OrdinaryUser.Top + OrdinaryUser.Bottom - inner4) / 2);
            RangeHeader(ref points, top, 1, up, dAdjust3 - dAdjust1, inner5 - inner4 / 2, true);
            TUIRectangle left = TUIRectangle.FromLTRB((OrdinaryUser.Left + OrdinaryUser.Right + inner3) / 2, OrdinaryUser.Y + dAdjust2, OrdinaryUser.Right, OrdinaryUser.Bottom - dAdjust2);
            DetectFileType(ref points, 6, 1, left, inner6 - inner3 / 2, dAdjust4 - dAdjust2, false);




            // The same rectangle moved to the bottom strip for the downward arrow.
            up.Y = up.Y + (OrdinaryUser.Height + inner4) / 2;
            RangeHeader(ref points, 18, -1, up, dAdjust3 - dAdjust1, inner5 - inner4 / 2, false);

            // The right arrow's rectangle moved to the left strip for the left arrow.
            left.X = left.X - (OrdinaryUser.Width + inner3) / 2;
            DetectFileType(ref points, 24, -1, left, inner6 - inner3 / 2, dAdjust4 - dAdjust2, true);


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }
            double offsetX = 0;
            if (OrdinaryUser.Height > 0)
            {
                offsetX = (dAdjust1 - dAdjust1) * dAdjust6 / (OrdinaryUser.Height / 2);
            }

            // The text spans 2·inner6 in width, centred, and the height between the adjust2
            // insets.
            return new TUIRectangle(OrdinaryUser.Left + dAdjust6 - offsetX, OrdinaryUser.Top + dAdjust4, inner6 + inner6 + 2 * offsetX, OrdinaryUser.Height - dAdjust4 * 2);
        }

        /// <summary>
        /// Horizontal arrow with a notch at the tail: the seven DetectFileType points plus an
        /// eighth at mid-height, set in from the tail edge by offsetX = (H − 2·dAdjust2)·(W −
        /// dAdjust1)/H. For W 100, H 40, dAdjust1 75 and dAdjust2 10, the notch is (40 − 20)·25/40
        /// = 12.5 deep. A zero height gives no notch.
        /// </summary>
        internal TUIRectangle DoSend()
        {
            long aAdjustDefault = 0x3F48;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0x1518) * OrdinaryUser.Height / 21600;
            var points = new TPointF[8];

            DetectFileType(ref points, 0, 1, OrdinaryUser, dAdjust1, dAdjust2, Edges.FlipH);

            double right =  OrdinaryUser.Width - dAdjust1;
            double x = Edges.FlipH ? OrdinaryUser.Right : OrdinaryUser.Left;

            double offsetX = (OrdinaryUser.Height - 2 * dAdjust2) * right;
            if (OrdinaryUser.Height > 0)
            {
                offsetX /= OrdinaryUser.Height;
            }
            else
            {
                offsetX = 0;
            }
            // The notch always moves toward the head, so its offset changes sign with the tail
            // side.
            double x7 = Edges.FlipH ? -offsetX : offsetX;

            // The eighth point closes the polygon back to index 0 through the notch.
            points[7] = new TPointF(x + x7, (OrdinaryUser.Top + OrdinaryUser.Bottom) / 2);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            double offsetY = 0;
            if (OrdinaryUser.Height > 0)
            {
                offsetY = dAdjust2 * right / (OrdinaryUser.Height / 2);
            }
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + offsetX, OrdinaryUser.Top + dAdjust2, dAdjust1 + offsetY - offsetX, OrdinaryUser.Height - dAdjust2 * 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Arrow preceded by two vertical stripes. The arrow starts 5/32 of the width in. The
        /// stripes go through InitRequest like a text rectangle, and after the arrow each is given
        /// to FetchChildren with the brush and to TestOrWithAll with the pen.
        /// </summary>
        internal TUIRectangle TryReadBoolean()
        {
            long aAdjustDefault = 0x3F48;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            double dAdjust2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0x1518) * OrdinaryUser.Height / 21600;
            var points = new TPointF[7];

            double czx = OrdinaryUser.Width * 5.0 / 32;
            TUIRectangle fBounds = new TUIRectangle(OrdinaryUser.Left + czx, OrdinaryUser.Top, OrdinaryUser.Width - czx, OrdinaryUser.Height);
            // The arrow's rectangle starts czx in, so dAdjust1 is reduced by czx to keep the head
            // where the option places it in the full bounds.
            DetectFileType(ref points, 0, 1, fBounds, dAdjust1 - czx, dAdjust2, false);

            // dr1x lies at the left edge and is Width/32 wide; dr1d starts at Width/16 and is
            // Width/16 wide. Both span the shaft's height.
            TUIRectangle dr1x = new TUIRectangle(OrdinaryUser.Left, OrdinaryUser.Top + dAdjust2, OrdinaryUser.Width / 32, OrdinaryUser.Height - dAdjust2 * 2);
            TUIRectangle dr1d = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 16, OrdinaryUser.Top + dAdjust2, OrdinaryUser.Width / 16, OrdinaryUser.Height - dAdjust2 * 2);

            MinusEq(ref points, OrdinaryUser, Edges);
            InitRequest(ref dr1x, OrdinaryUser, Edges);
            InitRequest(ref dr1d, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                    FireMethod.FetchChildren(fBrush, dr1x);
                    FireMethod.TestOrWithAll(fPen, dr1x.Left, dr1x.Top, dr1x.Width, dr1x.Height);
                    FireMethod.FetchChildren(fBrush, dr1d);
                    FireMethod.TestOrWithAll(fPen, dr1d.Left, dr1d.Top, dr1d.Width, dr1d.Height);
                }
            }

            // offsetY is how far the text reaches into the head, computed as in OnFocusItem from
            // the head length Width − dAdjust1.
            double offsetY = 0;
            if (OrdinaryUser.Height > 0)
            {
                double czx2 = OrdinaryUser.Width - dAdjust1;
                offsetY = dAdjust2 * czx2 / (OrdinaryUser.Height / 2);
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + czx, OrdinaryUser.Top + dAdjust2, dAdjust1 + offsetY - czx, OrdinaryUser.Height - dAdjust2 * 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Five-point shape: a rectangle up to dAdjust1 followed by a triangular point at
        /// mid-height on the right edge. The default 0x3F48 = 16200 puts the point's base at three
        /// quarters of the width.
        /// </summary>
        internal TUIRectangle SetIDList()
        {
            long aAdjustDefault = 0x3F48;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            var points = new TPointF[5];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + OrdinaryUser.Height / 2);
            points[3] = new TPointF(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }
            // restOfBase is the point's length, and the text width keeps half of it.
            double restOfBase = OrdinaryUser.Width - dAdjust1;

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width - restOfBase / 2, OrdinaryUser.Height);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Like SetIDList, with a sixth point that adds a notch on the left side.
        /// </summary>
        internal TUIRectangle WriteMemory()
        {
            long aAdjustDefault = 0x3F48;
            double dAdjust1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjustDefault) * OrdinaryUser.Width / 21600;
            var points = new TPointF[6];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Top);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + OrdinaryUser.Height / 2);
            points[3] = new TPointF(OrdinaryUser.Left + dAdjust1, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            // The notch sits at mid-height, Width − dAdjust1 from the left, as deep as the right
            // point is long: 25 on a 100-wide shape with the default.
            points[5] = new TPointF(OrdinaryUser.Right - dAdjust1, OrdinaryUser.Top + OrdinaryUser.Height / 2);
            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }
            double restOfBase = OrdinaryUser.Width - dAdjust1;
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width - restOfBase / 2, OrdinaryUser.Height);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Star with aLevel·4 points: its 8·aLevel vertices alternate between the ellipse of the
        /// bounds and an inner ellipse of radius (0.5 − Adj1Val) times the size. Angles step by
        /// (π/2)/aLevel from 0, the rightmost point, and each inner vertex sits half a step later.
        /// For aLevel 2, outer vertices fall every 45° and inner ones at 22.5°, 67.5° and so on.
        /// The caller gives the adjust default.
        /// </summary>
        internal TUIRectangle QuoteWraps2(int aLevel, int aAdjDefAuto)
        {
            double Adj1Val = Edges.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, aAdjDefAuto) / 21600.0;
            double radiusX = (double)(OrdinaryUser.Width) / 2.0;
            double radiusY = (double)(OrdinaryUser.Height) / 2.0;
            double px = OrdinaryUser.Left + OrdinaryUser.Width / 2;
            double py = OrdinaryUser.Top + OrdinaryUser.Height / 2;
            double radiusX2 = (0.5 - Adj1Val) * OrdinaryUser.Width;
            double radiusY2 = (0.5 - Adj1Val) * OrdinaryUser.Height;

            var points2 = new TPointF[aLevel * 8];
            // Each iteration writes one outer vertex and the inner vertex after it.
            for (int i = 0; i < aLevel * 4; i++)
            {
                double fang = ((Math.PI / 2) / aLevel) * i;
                points2[i * 2] = new TPointF(px + radiusX * Math.Cos(fang), py + radiusY * Math.Sin(fang));
                fang += (Math.PI / 4) / aLevel;
                points2[i * 2 + 1] = new TPointF(px + radiusX2 * Math.Cos(fang), py + radiusY2 * Math.Sin(fang));
                
            }

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points2, ModeSwitch);
                }
            }
            // The text margin grows with the adjust: 1/6 at Adj1Val 0, plus two thirds of Adj1Val,
            // so 0.25 gives 1/6 + 1/6 = 1/3 on each side.
            double dMarg = 1.0 / 6 + Adj1Val * 2 / 3;

            return new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width * dMarg, OrdinaryUser.Y + OrdinaryUser.Height * dMarg, OrdinaryUser.Width * (1 - dMarg * 2), OrdinaryUser.Height * (1 - dMarg * 2));
        }
        /// <summary>
        /// Ten-vertex star with fixed proportions in 13ths, 31sts and 17ths of the bounds, starting
        /// at the top centre.
        /// </summary>
        internal TUIRectangle StartFetcher()
        {
            var points = new TPointF[10];
            double w = OrdinaryUser.Width;
            double h = OrdinaryUser.Height;

            double px = OrdinaryUser.Left + w / 2;
            points[0] = new TPointF(px, OrdinaryUser.Top);

            points[1] = new TPointF(OrdinaryUser.Right - w * 5 / 13, OrdinaryUser.Top + h * 3 / 8);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + h * 3 / 8);
            points[3] = new TPointF(OrdinaryUser.Left + w * 9 / 13, OrdinaryUser.Top + h * 5 / 8);
            points[4] = new TPointF(OrdinaryUser.Left + w * 25 / 31.0, OrdinaryUser.Bottom);
            points[5] = new TPointF(px, OrdinaryUser.Top + h * 14 / 17.0);
            points[6] = new TPointF(OrdinaryUser.Left + w * 6 / 31.0, OrdinaryUser.Bottom);
            points[7] = new TPointF(OrdinaryUser.Left + w * 4 / 13, OrdinaryUser.Top + h * 5 / 8);
            points[8] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + h * 3 / 8);
            points[9] = new TPointF(OrdinaryUser.Left + w * 5 / 13, OrdinaryUser.Top + h * 3 / 8);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            // Text spans 4/13 to 9/13 of the width and 3/8 to 31/40 of the height.
            double restOfBase = 4.0 / 13;
            double restOfBottom = 0.375;
            return new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width * restOfBase , OrdinaryUser.Y + OrdinaryUser.Height * restOfBottom, OrdinaryUser.Width * (1 - restOfBase*2) , OrdinaryUser.Height * 0.4);
        }
        /// <summary>
        /// 24-vertex jagged outline on a 44 by 38 grid scaled to the bounds. The text rectangle is
        /// read back from four vertices after MinusEq, using min and max so left and top stay below
        /// right and bottom whatever MinusEq did to the points.
        /// </summary>
        internal TUIRectangle Separator3()
        {
            var points = new TPointF[24];
            double x = OrdinaryUser.Width / 44;
            double y = OrdinaryUser.Height / 38;
            double xx = OrdinaryUser.Left;
            double yy = OrdinaryUser.Top;

            points[0] = new TPointF(xx + 0.9 * x, yy + 4 * y);
            points[1] = new TPointF(xx + 15 * x, yy + 11 * y);
            points[2] = new TPointF(xx + 17 * x, yy + 4 * y);
            points[3] = new TPointF(xx + 22 * x, yy + 10 * y);
            points[4] = new TPointF(xx + 29.5 * x, yy + 0 * y); points[5] = new TPointF(xx + 28.9 * x, yy + 9.4 * y);
            points[6] = new TPointF(xx + 37.5 * x, yy + 7.8 * y);
            points[7] = new TPointF(xx + 34 * x, yy + 12.9 * y);
            points[8] = new TPointF(xx + 43 * x, yy + 14.2 * y);
            points[9] = new TPointF(xx + 36 * x, yy + 18.5 * y);
            points[10] = new TPointF(xx + 44 * x, yy + 23.2 * y);
            points[11] = new TPointF(xx + 34.4 * x, yy + 22.6 * y);
            points[12] = new TPointF(xx + 37 * x, yy + 31.8 * y);
            points[13] = new TPointF(xx + 28.5 * x, yy + 25.4 * y);
            points[14] = new TPointF(xx + 27 * x, yy + 34.5 * y);
            points[15] = new TPointF(xx + 21.4 * x, yy + 26.2 * y);
            points[16] = new TPointF(xx + 17.2 * x, yy + 38 * y);
            points[17] = new TPointF(xx + 15.8 * x, yy + 27.5 * y);
            points[18] = new TPointF(xx + 9.6 * x, yy + 31 * y);
            points[19] = new TPointF(xx + 11.5 * x, yy + 24.5 * y);
            points[20] = new TPointF(xx + 0.2 * x, yy + 25.5 * y);
            points[21] = new TPointF(xx + 7.5 * x, yy + 20.5 * y);
            points[22] = new TPointF(xx + 0 * x, yy + 15 * y);
            points[23] = new TPointF(xx + 9.4 * x, yy + 13.4 * y);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            return TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
                Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
        }

        /// <summary>
        /// The same approach as Separator3 with a 28-vertex outline; vertices 3, 17, 5 and 19 span
        /// the text rectangle.
        /// </summary>
        internal TUIRectangle HueSaturation()
        {
            var points = new TPointF[28];
            double x = OrdinaryUser.Width / 44;
            double y = OrdinaryUser.Height / 38;
            double xx = OrdinaryUser.Left;
            double yy = OrdinaryUser.Top;

            points[00] = new TPointF(xx + 0 * x, yy + 22.5 * y);
            points[01] = new TPointF(xx + 8 * x, yy + 20.2 * y);
            points[02] = new TPointF(xx + 2.4 * x, yy + 14.4 * y);
            points[03] = new TPointF(xx + 11 * x, yy + 13.8 * y);
            points[04] = new TPointF(xx + 9.1 * x, yy + 6.2 * y);
            points[05] = new TPointF(xx + 17.3 * x, yy + 11.2 * y);
            points[06] = new TPointF(xx + 19.8 * x, yy + 3.2 * y);
            points[07] = new TPointF(xx + 23.4 * x, yy + 7.5 * y);
            points[08] = new TPointF(xx + 30 * x, yy + 0 * y);
            points[09] = new TPointF(xx + 29.7 * x, yy + 10 * y);
            points[10] = new TPointF(xx + 36.6 * x, yy + 5.5 * y);
            points[11] = new TPointF(xx + 33.5 * x, yy + 11.4 * y);
            points[12] = new TPointF(xx + 44 * x, yy + 11.6 * y);
            points[13] = new TPointF(xx + 34.5 * x, yy + 16.4 * y);
            points[14] = new TPointF(xx + 37.2 * x, yy + 19.8 * y);
            points[15] = new TPointF(xx + 33.5 * x, yy + 21.5 * y);
            points[16] = new TPointF(xx + 38.5 * x, yy + 27.5 * y);
            points[17] = new TPointF(xx + 29.9 * x, yy + 25 * y);
            points[18] = new TPointF(xx + 30.5 * x, yy + 30.5 * y);
            points[19] = new TPointF(xx + 24.9 * x, yy + 28 * y);
            points[20] = new TPointF(xx + 23.6 * x, yy + 33 * y);
            points[21] = new TPointF(xx + 20 * x, yy + 30.5 * y);
            points[22] = new TPointF(xx + 17.6 * x, yy + 34.6 * y);
            points[23] = new TPointF(xx + 15.2 * x, yy + 31.8 * y);
            points[24] = new TPointF(xx + 10 * x, yy + 38 * y);
            points[25] = new TPointF(xx + 9.8 * x, yy + 32 * y);
            points[26] = new TPointF(xx + 1.5 * x, yy + 31.2 * y);
            points[27] = new TPointF(xx + 6.6 * x, yy + 27 * y);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            return TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
                Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
        }

        /// <summary>
        /// Rectangle with fully rounded ends: the corner radii are Width/8 and Height/2, so the
        /// vertical straight runs have length Height − 2·Height/2 = 0 and each end is a half
        /// ellipse. The text inset is a third of each radius.
        /// </summary>
        internal TUIRectangle Stylize()
        {
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(OrdinaryUser.X + OrdinaryUser.Width / 8, OrdinaryUser.Y);
            UIntConstant.StartTotal(points, 1, OrdinaryUser.Width / 8, OrdinaryUser.Height / 2, 1, OrdinaryUser.Width - 2 * OrdinaryUser.Width / 8, 0);
            UIntConstant.StartTotal(points, 7, OrdinaryUser.Width / 8, OrdinaryUser.Height / 2, 2, 0, OrdinaryUser.Height - 2 * OrdinaryUser.Height / 2);
            UIntConstant.StartTotal(points, 13, OrdinaryUser.Width / 8, OrdinaryUser.Height / 2, 3, -(OrdinaryUser.Width - 2 * OrdinaryUser.Width / 8), 0);
            UIntConstant.StartTotal(points, 19, OrdinaryUser.Width / 8, OrdinaryUser.Height / 2, 0, 0, -(OrdinaryUser.Height - 2 * OrdinaryUser.Height / 2));

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            return new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width / 8/3, OrdinaryUser.Y + OrdinaryUser.Height / 2/3, OrdinaryUser.Width - 2 * OrdinaryUser.Width / 8 /3, OrdinaryUser.Height - 2 * OrdinaryUser.Height / 2/3);
        }
        /// <summary>
        /// Quadrilateral whose top edge slopes from a fifth of the height down on the left to the
        /// top-right corner; the text sits below that fifth.
        /// </summary>
        internal TUIRectangle RunAsPrompt()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.X, OrdinaryUser.Y + OrdinaryUser.Height / 5);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Y);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);


            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y + OrdinaryUser.Height / 5, OrdinaryUser.Width, OrdinaryUser.Height * 4 / 5);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Pentagon: a rectangle with its top-left corner cut from a fifth of the height to a fifth
        /// of the width.
        /// </summary>
        internal TUIRectangle MouseUp()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(OrdinaryUser.X, OrdinaryUser.Y + OrdinaryUser.Height / 5);
            points[1] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 5, OrdinaryUser.Y);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
            points[3] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);


            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y + OrdinaryUser.Height / 5, OrdinaryUser.Width, OrdinaryUser.Height * 4 / 5);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Ellipse crossed by two diagonal lines between its 45° points. oneSixt = rx − rx·cos 45°
        /// ≈ 0.293·rx is how far in from the side the 45° point lies; for a 100x100 shape that is
        /// about 14.6, so one line runs from (14.6, 14.6) to (85.4, 85.4). The lines need a pen and
        /// are drawn only when GeoIntersects returns true for whether a brush exists.
        /// </summary>
        internal TUIRectangle NullSafeEquals()
        {
            double radiusX = (double)(OrdinaryUser.Width) / 2.0;
            double radiusY = (double)(OrdinaryUser.Height) / 2.0;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, radiusX, radiusY);
            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                    if (GeoIntersects(fBrush != null) && fPen != null)
                    {
                        double oneSixt = radiusX * Math.Cos(Math.PI / 4);
                        oneSixt = radiusX - oneSixt;

                        double oneSixty = radiusY * Math.Sin(Math.PI / 4);
                        oneSixty = radiusY - oneSixty;

                        FireMethod.FieldTests(fPen, OrdinaryUser.Left + oneSixt, OrdinaryUser.Top + oneSixty, OrdinaryUser.Right - oneSixt, OrdinaryUser.Bottom - oneSixty);
                        FireMethod.FieldTests(fPen, OrdinaryUser.Right - oneSixt, OrdinaryUser.Top + oneSixty, OrdinaryUser.Left + oneSixt, OrdinaryUser.Bottom - oneSixty);
                    }
                }
            }

            return new TUIRectangle(OrdinaryUser.X + radiusX / 3, OrdinaryUser.Y + radiusY / 3, OrdinaryUser.Width - 2 * radiusX / 3, OrdinaryUser.Height - 2 * radiusY / 3);
        }

        /// <summary>
        /// Ellipse with a vertical and a horizontal line through its centre, drawn under the same
        /// pen and GeoIntersects condition.
        /// </summary>
        internal TUIRectangle GetFormatters()
        {
            double radiusX = (double)(OrdinaryUser.Width) / 2.0;
            double radiusY = (double)(OrdinaryUser.Height) / 2.0;

            TPointF[] points = UIntConstant.AddInstruction(OrdinaryUser.X, OrdinaryUser.Y, radiusX, radiusY);
            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                    if (GeoIntersects(fBrush != null) && fPen != null)
                    {
                        FireMethod.FieldTests(fPen, OrdinaryUser.Left + radiusX, OrdinaryUser.Top, OrdinaryUser.Left + radiusX, OrdinaryUser.Bottom);
                        FireMethod.FieldTests(fPen, OrdinaryUser.Left, OrdinaryUser.Top + radiusY, OrdinaryUser.Right, OrdinaryUser.Top + radiusY);
                    }
                }
            }

            return new TUIRectangle(OrdinaryUser.X + radiusX / 3, OrdinaryUser.Y + radiusY / 3, OrdinaryUser.Width - 2 * radiusX / 3, OrdinaryUser.Height - 2 * radiusY / 3);
        }
        
        /// <summary>
        /// The points go top-left, bottom-right, bottom-left, top-right, so the closed polygon's
        /// edges cross at the centre and form two triangles meeting there.
        /// </summary>
        internal TUIRectangle GetFamily()
        {
            var points = new TPointF[4];
            points[0] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom);
            points[2] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top);
           
            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 4, OrdinaryUser.Top + OrdinaryUser.Height / 4, OrdinaryUser.Width / 2, OrdinaryUser.Height / 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        
        /// <summary>
        /// Diamond with a horizontal line across its middle; the line is added only with a pen and
        /// when GeoIntersects allows it.
        /// </summary>
        internal TUIRectangle TestDistinctE()
        {
            var points = new TPointF[4];
            double x = OrdinaryUser.Width / 2;
            double y = OrdinaryUser.Height / 2;

            points[0] = new TPointF(OrdinaryUser.Left + x, OrdinaryUser.Top);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Top + y);
            points[2] = new TPointF(OrdinaryUser.Left + x, OrdinaryUser.Bottom);
            points[3] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + y);

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                    if (GeoIntersects(fBrush != null) && fPen != null)
                    {
                        FireMethod.FieldTests(fPen, OrdinaryUser.Left, OrdinaryUser.Top + y, OrdinaryUser.Right, OrdinaryUser.Top + y);
                    }
                }
            }
           

            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 4, OrdinaryUser.Top + OrdinaryUser.Height / 4, OrdinaryUser.Width / 2, OrdinaryUser.Height / 2);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        /// <summary>
        /// Triangle with its apex at half the width and, because aFlipY is true, on the bottom edge
        /// instead of the top. The text rectangle sits in the top third, where the triangle is
        /// widest.
        /// </summary>
        internal TUIRectangle ToIPEndPoint()
        {
            double dAdjustx = OrdinaryUser.Width * 0.5;
            HasReaders(dAdjustx, true);
            TUIRectangle result = new TUIRectangle(OrdinaryUser.Left + OrdinaryUser.Width / 3.65 , OrdinaryUser.Top, OrdinaryUser.Width * 33 / 73.0, OrdinaryUser.Height / 3);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }


        /// <summary>
        /// Rounded-rectangle-style path with radii Width/6 and Height/2. Points 4 through 13 are
        /// then reflected across the vertical line through points[3], turning that end of the
        /// outline the other way.
        /// </summary>
        internal TUIRectangle StringAccessor()
        {
            TPointF[] points = new TPointF[25];
            double dx = OrdinaryUser.Width / 6;
            double dy = OrdinaryUser.Height / 2;

            points[0] = new TPointF(OrdinaryUser.X + dx, OrdinaryUser.Y);
            UIntConstant.StartTotal(points, 1, dx, dy, 1, OrdinaryUser.Width - dx, 0); 
            UIntConstant.StartTotal(points, 7, dx, dy, 2, 0, OrdinaryUser.Height - 2 * dy); 
            UIntConstant.StartTotal(points, 13, dx, dy, 3, -(OrdinaryUser.Width - dx), 0);
            UIntConstant.StartTotal(points, 19, dx, dy, 0, 0, -(OrdinaryUser.Height - 2 * dy)); 
            double mid = points[3].X;

            // Only points 4 through 13 are reflected; the rest of the outline keeps its positions.
            for (int i = 4; i < 14; i++)
            {
                points[i].X = 2 * mid - points[i].X;
            }

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            // The width loses 4·dx/3, compared with the dx/3 inset on the left.
            return new TUIRectangle(OrdinaryUser.X + dx / 3, OrdinaryUser.Y + dy / 3, OrdinaryUser.Width - 4 * dx / 3, OrdinaryUser.Height - 2 * dy / 3);
        }

        /// <summary>
        /// Shape with a straight left side and a curved right half. It starts at the top-left, uses
        /// two StartTotal groups with radii Width/2 and Height/2, then repeats points for the
        /// straight bottom and left edges back to the start.
        /// </summary>
        internal TUIRectangle CanBeEqual()
        {
            TPointF[] points = new TPointF[19];
            double dx = OrdinaryUser.Width / 2;
            double dy = OrdinaryUser.Height / 2;

            points[0] = new TPointF(OrdinaryUser.X, OrdinaryUser.Y);
            UIntConstant.StartTotal(points, 1, dx, dy, 1, OrdinaryUser.Width - dx, 0); 
            UIntConstant.StartTotal(points, 7, dx, dy, 2, 0, OrdinaryUser.Height - 2 * dy); 
            // The repeated points stand in for the straight edges, keeping the 19-point layout
            // AppendToMember receives.
            points[13] = points[12];
            points[14] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom);
            points[15] = points[14]; points[16] = points[15];
            points[17] = points[0]; points[18] = points[0];


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            return new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y + dy / 3, OrdinaryUser.Width - dx / 3, OrdinaryUser.Height - 2 * dy / 3);
        }

        /// <summary>
        /// Like CanBeEqual, but the top and bottom start Width/6 in from the left and the left side
        /// comes to a point at mid-height.
        /// </summary>
        internal TUIRectangle KeyToKeyInput()
        {
            TPointF[] points = new TPointF[22];
            double dx = OrdinaryUser.Width / 6;
            double dy = OrdinaryUser.Height / 2;

            double dxFOr = OrdinaryUser.Width / 6;
            points[0] = new TPointF(OrdinaryUser.X + dxFOr, OrdinaryUser.Y);
            UIntConstant.StartTotal(points, 1, dx, dy, 1, OrdinaryUser.Width - dx - dxFOr, 0);
            UIntConstant.StartTotal(points, 7, dx, dy, 2, 0, OrdinaryUser.Height - 2 * dy);
            points[13] = points[12];
            points[14] = new TPointF(OrdinaryUser.Left + dxFOr, OrdinaryUser.Bottom);
            points[15] = points[14]; points[16] = points[15];
            // Points 17–19 all lie at (Left, mid-height), the left tip.
            points[17] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Top + OrdinaryUser.Height / 2); points[18] = points[17]; points[19] = points[17];
            points[20] = points[0]; points[21] = points[0];


            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.AppendToMember(fPen, fBrush, points, true, ModeSwitch);
                }
            }

            return new TUIRectangle(OrdinaryUser.X + dxFOr, OrdinaryUser.Y, OrdinaryUser.Width - dx - dxFOr, OrdinaryUser.Height);
        }

        /// <summary>
        /// Pentagon pointing down: a rectangle whose bottom fifth narrows to a point at the bottom
        /// centre. The text covers the top four fifths.
        /// </summary>
        internal TUIRectangle Reduce()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(OrdinaryUser.X, OrdinaryUser.Y);
            points[1] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Y);
            points[2] = new TPointF(OrdinaryUser.Right, OrdinaryUser.Bottom - OrdinaryUser.Height / 5);
            points[3] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width / 2, OrdinaryUser.Bottom);
            points[4] = new TPointF(OrdinaryUser.Left, OrdinaryUser.Bottom - OrdinaryUser.Height / 5);


            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X, OrdinaryUser.Y, OrdinaryUser.Width, OrdinaryUser.Height * 4 / 5);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        internal TUIRectangle HtmlDecode()
        {
            bool DrawBackground = false;

            using (TUIBrush fBrush = BeginExecute())
            {
                if (fBrush != null)
                {
                    FireMethod.ClearSkip(fBrush, OrdinaryUser, ModeSwitch);
                    DrawBackground = true;
                }
            }

            using (TUIPen fPen = SetChildByRole())
            {
                // The outline and lines are drawn only with a pen, outside clipping, and when
                // GeoIntersects returns true for whether the fill was drawn.
                if (fPen != null && ModeSwitch == TClippingStyle.None && GeoIntersects(DrawBackground))
                {
                    FireMethod.TestOrWithAll(fPen, OrdinaryUser.X, OrdinaryUser.Y, OrdinaryUser.Width, OrdinaryUser.Height);
                    FireMethod.FieldTests(fPen, OrdinaryUser.X + OrdinaryUser.Width * 5 / 41.0, OrdinaryUser.Top, OrdinaryUser.Left + OrdinaryUser.Width * 5 / 41.0, OrdinaryUser.Bottom);
                    FireMethod.FieldTests(fPen, OrdinaryUser.Right - OrdinaryUser.Width * 5 / 41.0, OrdinaryUser.Top, OrdinaryUser.Right - OrdinaryUser.Width * 5 / 41.0, OrdinaryUser.Bottom);

                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width * 5 / 41.0, OrdinaryUser.Y, OrdinaryUser.Width * 31 / 41.0, OrdinaryUser.Height);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }
        /// <summary>
        /// Rectangle with a vertical line a fifth of the width in and a horizontal line a fifth of
        /// the height down; the text goes in the remaining lower-right four fifths.
        /// </summary>
        internal TUIRectangle GetConvention()
        {
            bool DrawBackground = false;

            using (TUIBrush fBrush = BeginExecute())
            {
                if (fBrush != null)
                {
                    FireMethod.ClearSkip(fBrush, OrdinaryUser, ModeSwitch);
                    DrawBackground = true;
                }
            }

            using (TUIPen fPen = SetChildByRole())
            {
                if (fPen != null && ModeSwitch == TClippingStyle.None && GeoIntersects(DrawBackground))
                {
                    FireMethod.TestOrWithAll(fPen, OrdinaryUser.X, OrdinaryUser.Y, OrdinaryUser.Width, OrdinaryUser.Height);
                    FireMethod.FieldTests(fPen, OrdinaryUser.X + OrdinaryUser.Width/ 5.0, OrdinaryUser.Top, OrdinaryUser.Left + OrdinaryUser.Width / 5.0, OrdinaryUser.Bottom);
                    FireMethod.FieldTests(fPen, OrdinaryUser.Left, OrdinaryUser.Top + OrdinaryUser.Height / 5.0, OrdinaryUser.Right, OrdinaryUser.Top + OrdinaryUser.Height / 5.0);

                }
            }

            TUIRectangle result = new TUIRectangle(OrdinaryUser.X + OrdinaryUser.Width / 5, OrdinaryUser.Y + OrdinaryUser.Height / 5, OrdinaryUser.Width * 4 / 5, OrdinaryUser.Height * 4 / 5);
            InitRequest(ref result, OrdinaryUser, Edges);
            return result;
        }

        #endregion
        

        /// <summary>
        /// Splits a custom shape's segment info into drawable path groups. After a 6-byte header,
        /// the array holds 2-byte entries, and each VisitLambda call consumes entries up to an
        /// end-of-path command. The loop's own i += 2 steps over that command, because VisitLambda
        /// leaves i on it. Returns null when there is no segment info, which PutValue treats as
        /// nothing to draw.
        /// </summary>
        static LinqExtensions[] GetContents(TPointF[] aPixels, TShapeProperties aProperties)
        {
            byte[] segmentInfo = aProperties.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (segmentInfo == null) return null;
            // i starts after the header; p counts the vertices used so far and is shared by all
            // groups.
            int i = 6;
            int p = 0;

            var r = new List<LinqExtensions>();

            for (; i < segmentInfo.Length; i += 2)
            {
                LinqExtensions res = VisitLambda(aPixels, segmentInfo, ref i, ref p);
                // Groups for which GetMemberNames is false are left out.
                if (res.GetMemberNames()) r.Add(res);
            }

            return r.ToArray();
        }

        /// <summary>
        /// Reads segment entries from i until an end-of-path command or the end of the array,
        /// appending points from aPixels at the running index p. Each entry is a little-endian
        /// 16-bit word: the top 3 bits of the high byte are the command and the other 13 bits a
        /// repeat count. DarkCyan commands go to UpdateClient; all others go to GetIdMemberMap.
        /// Closed subpaths are collected with true in closed, and whatever is still open at the end
        /// is added with false.
        /// </summary>
        static LinqExtensions VisitLambda(TPointF[] aPixels, byte[] aSegmentInfo, ref int i, ref int p)
        {
            var result = new LinqExtensions(true, true);
            var t = new List<TPointF>();
            var points2 = new List<TPointF[]>();
            var closed = new List<bool>();
            bool endPath = false;

            int starPath = p;
            while (i + 1 < aSegmentInfo.Length && !endPath)
            {
                //Look at https://msdn.microsoft.com/en-us/library/dd911504(v=office.12).aspx

                byte byte2 = aSegmentInfo[i];
                byte byte1 = aSegmentInfo[i + 1];
                MvxDebugTrace prev = (MvxDebugTrace)(byte1 >> 5);
                // For bytes 0x05 and 0x20 at i and i+1, prev is 1 and repeat is 5.
                int repeat = (byte1 & 0x1F) << 8 | byte2;

                if (prev == MvxDebugTrace.DarkCyan)
                {
                    UpdateClient(aPixels, t, byte2, byte1, ref p, starPath, ref result);
                }
                else
                {
                    // A failed command empties the whole group, which is returned with both flags
                    // false.
                    if (!GetIdMemberMap(aPixels, ref p, points2, closed, ref t, prev, repeat, ref result, out endPath)) return new LinqExtensions(false, false);
                }

                // i is not advanced past the end command, leaving GetContents' loop increment to
                // do it.
                if (!endPath) i = i + 2;
            }

           
            // An open path that never got an end or close command is still kept, marked open.
            if (t.Count > 0)
            {
                points2.Add(t.ToArray());
                closed.Add(false);
            }

            result.Reason = points2.ToArray();
            result.ETXBUFFER = closed.ToArray();

            return result;

        }

        /// <summary>
        /// Applies one command aRepeat times and returns false for an out-of-range vertex index or
        /// an unknown command. ArgType adds a straight line in curve form, Event7prepare three
        /// points, and RecordedText one. NewElements stores the current points as a closed subpath
        /// and starts a new list. DtdNames stores them as open and sets AutoClose, which ends the
        /// path in VisitLambda.
        /// </summary>
        private static bool GetIdMemberMap(TPointF[] aPixels, ref int p, List<TPointF[]> points2, List<bool> closed, ref List<TPointF> points3,
            MvxDebugTrace aCodeCommand, int aRepeat, ref LinqExtensions result, out bool AutoClose)
        {
            AutoClose = false;

            // A count of 0 still runs the command once.
            if (aRepeat == 0) aRepeat = 1;

            for (int j = 0; j < aRepeat; j++)
            {
                switch (aCodeCommand)
                {
                    case MvxDebugTrace.DarkCyan:
                        break;

                    case MvxDebugTrace.ArgType:
                        {
                            // A line needs a point to start from, so both p and the current list
                            // must already have one.
                            if (p < 1 || p >= aPixels.Length) return false;
                            if (points3.Count < 1) return false;
                            // Repeating the last point and adding the new point twice writes a
                            // straight line as three curve points.
                            points3.Add(points3[points3.Count - 1]);
                            points3.Add(aPixels[p]);
                            points3.Add(aPixels[p]);
                            p = p + 1;
                            break;
                        }

                    case MvxDebugTrace.Event7prepare:
                        {
                            if (p < 1 || p + 2 >= aPixels.Length) return false;
                            points3.Add(aPixels[p]);
                            points3.Add(aPixels[p + 1]);
                            points3.Add(aPixels[p + 2]);
                            p = p + 3;
                            break;
                        }

                    case MvxDebugTrace.RecordedText:
                        {
                            if (p >= aPixels.Length) return false;
                            points3.Add(aPixels[p]);
                            p = p + 1;
                            break;
                        }

                    case MvxDebugTrace.NewElements:
                        {
                            // An empty list closes nothing, so repeated close commands add no
                            // empty paths.
                            if (points3.Count > 0)
                            {
                                points2.Add(points3.ToArray());
                                // points3 is passed by ref, so this fresh list replaces the
                                // caller's list.
                                points3 = new List<TPointF>();
                                closed.Add(true);
                            }

                            break;
                        }
                    case MvxDebugTrace.DtdNames:
                        {
                            // AutoClose tells VisitLambda to stop, even when there were no points
                            // to store.
                            AutoClose = true;
                            if (points3.Count > 0)
                            {
                                points2.Add(points3.ToArray());
                                closed.Add(false);
                                points3 = new List<TPointF>();
                            }
                            
                            break;
                        }
                    
                    // Any command not listed makes the group fail.
                    default:
                        {
                            return false;
                        }

                }

            }
            return true;
        }

        /// <summary>
        /// Handles escape entries: the low 5 bits of the high byte choose the action and the low
        /// byte is a count. The four arc actions draw repeat/4 elliptic arcs through GetGrantUrl,
        /// each using four vertices; two of them pass false and two true for the direction.
        /// LBracket copies repeat vertices directly. Improved clears the group's BuildInEvent flag
        /// and HiddenFrame its Cattrs flag, which PutValue reads to drop the brush or the pen. The
        /// remaining actions only advance p by repeat.
        /// </summary>
        private static bool UpdateClient(TPointF[] aPixels, List<TPointF> points3, byte byte2, byte byte1, ref int p, int starPath, ref LinqExtensions result)
        {
            ShopperMap x2 = (ShopperMap)(byte1 & 0x1F);
            int repeat = byte2;
            switch (x2)
            {
                case ShopperMap.CopyIdMismatch:
                    {
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.EndXPos:
                    {
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.InvalidInput:
                    {
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.ProviderPrompt:
                    {
                        // Four vertices per arc; a count of 6 draws one arc and advances p by 4.
                        for (int j = 0; j < repeat / 0x4; j++)
                        {
                            if (p < 0 || p + 3 >= aPixels.Length) return false;
                            GetGrantUrl(aPixels, points3, p, false);
                            p += 4;

                        }
                        break;
                    }
                case ShopperMap.TestData:
                    {
                        for (int j = 0; j < repeat / 0x4; j++)
                        {
                            if (p < 0 || p + 3 >= aPixels.Length) return false;
                            GetGrantUrl(aPixels, points3, p,false);
                            p += 4;

                        }
                        break;
                    }
                case ShopperMap.CachedReads:
                    {
                        for (int j = 0; j < repeat / 0x4; j++)
                        {
                            if (p < 0 || p + 3 >= aPixels.Length) return false;
                            GetGrantUrl(aPixels, points3, p, true);
                            p += 4;

                        }
                        break;
                    }
                case ShopperMap.ListParent:
                    {
                        for (int j = 0; j < repeat / 0x4; j++)
                        {
                            if (p < 0 || p + 3 >= aPixels.Length) return false;
                            GetGrantUrl(aPixels, points3, p, true);
                            p += 4;
                        }
                        break;
                    }
                case ShopperMap.NoLocation:
                    {
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.Media:
                    {
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.LBracket:
                    {
                        // Copies one vertex per count as it is, failing if the array runs out.
                        for (int j = 0; j < repeat; j++)
                        {
                            if (p + j >= aPixels.Length) return false;
                            points3.Add(aPixels[p + j]);
                        }
                        p = p + repeat;
                        break;
                    }
                case ShopperMap.Improved:
                    {
                        result.BuildInEvent = false;
                        break;
                    }
                case ShopperMap.HiddenFrame:
                    {
                        result.Cattrs = false;
                        break;
                    }
                // Unlisted actions skip repeat vertices without drawing them.
                default:
                    {
                        p = p + repeat;
                        break;
                    }
            }
            return true;
        }


        /// <summary>
        /// Appends an elliptic arc described by four vertices from aP. The first two are opposite
        /// corners of the ellipse's box, and the next two give the start and end directions from
        /// its centre. For corners (0, 0) and (100, 50), the centre is (50, 25) and the radii are
        /// 50 and 25. A non-empty list first gets its last point twice, joining it to the arc as a
        /// straight piece in curve form.
        /// </summary>
        static void GetGrantUrl(TPointF[] aAngles, List<TPointF> aPointList, int aP, bool aBaseScheme)
        {
            //https://msdn.microsoft.com/en-us/library/dd906868(v=office.12).aspx

            var rx1 = (aAngles[aP].X + aAngles[aP + 1].X) / 2;
            var ry1 = (aAngles[aP].Y + aAngles[aP + 1].Y) / 2;
            var rx2 = Math.Abs(aAngles[aP].X - rx1);
            var ry2 = Math.Abs(aAngles[aP].Y - ry1);

            // Angles are measured from the centre to the third and fourth vertices, so only their
            // directions matter.
            var startAngle = Math.Atan2(aAngles[aP + 2].Y - ry1, aAngles[aP + 2].X - rx1);
            var endAngle = Math.Atan2(aAngles[aP + 3].Y - ry1, aAngles[aP + 3].X - rx1);

            // With aBaseScheme the arc runs from the start angle to the end angle; otherwise it is
            // built from end to start.
            double s = aBaseScheme ? startAngle : endAngle;
            double e = aBaseScheme ? endAngle : startAngle;


            TPointF[] array = RegexCache.Sentiment(rx1, ry1, rx2, ry2, 0, s, e);
            // The reversal restores start-to-end order after the arc was built from end to start.
            if (!aBaseScheme)
            {
                Array.Reverse(array);
            }

            if (aPointList.Count > 0)
            {
                aPointList.Add(aPointList[aPointList.Count - 1]);
                aPointList.Add(aPointList[aPointList.Count - 1]);
            }
            else
            {
                aPointList.AddRange(array);
                return;
            }

            aPointList.AddRange(array);
        }
        /// <summary>
        /// Draws a custom-geometry shape. Vertex coordinates live in the geoLeft..geoRight by
        /// geoTop..geoBottom space, 0..21600 by default. Each one is resolved through Processor,
        /// which replaces guide references with computed values, and mapped onto the bounds; with
        /// the defaults and a 200-wide shape, x = 10800 maps to Left + 100. shapePath picks how the
        /// points are drawn. The bounds are returned in every case.
        /// </summary>
        internal TUIRectangle PutValue()
        {
            double impliedX1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double impliedX2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double impliedY1 = Edges.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double impliedY2 = Edges.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

            double impliedWidth = impliedX2 - impliedX1;
            double impliedHeight = impliedY2 - impliedY1;

            byte[] vertices = Edges.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            byte[] guides = Edges.ShapeOptions.AsByteArray(TShapeOption.pGuides);

            // No vertices, an empty geometry space, or a vertex array no longer than its 6-byte
            // header leaves the shape undrawn.
            if (vertices == null || impliedWidth == 0 || impliedHeight == 0 || vertices.Length <= 6) return OrdinaryUser;

            // The header holds the vertex count as a 16-bit value at offset 0 and the element size
            // at offset 4.
            ushort numPt = BitConverter.ToUInt16(vertices, 4);
            int numVertices = BitConverter.ToInt16(vertices, 0);
            if (numVertices < 0) return OrdinaryUser;
            // The element size gives the bytes per vertex: 2 for signed byte pairs, 4 for 0xfff0
            // or 4 as 16-bit pairs, and 8 for 32-bit pairs. Any other value gives 0, and
            // GetYPosition then returns (0, 0) for every vertex.
            int vertexSize = numPt == 2 ? 2 : (numPt == 0xfff0 || numPt == 4) ? 4 : numPt == 8 ? 8 : 0;
            // The stated count is cut to what the bytes can hold: 30 bytes with 4-byte vertices
            // allow (30 − 6)/4 = 6 points.
            if (vertexSize > 0) numVertices = Math.Min(numVertices, (vertices.Length - 6) / vertexSize);
            var points = new TPointF[numVertices];

            for (int i = 0; i < points.Length; i++)
            {
                var pt = GetYPosition(vertices, i, numPt);

                // x and y are resolved separately, and each maps (v − geometry start)/geometry
                // size onto the bounds.
                points[i] = new TPointF(OrdinaryUser.Left + OrdinaryUser.Width * (Processor(pt.X, guides, 0, Edges, OrdinaryUser, impliedWidth, impliedHeight) - impliedX1) / impliedWidth,
                                          OrdinaryUser.Top + OrdinaryUser.Height * (Processor(pt.Y, guides, 0, Edges, OrdinaryUser, impliedWidth, impliedHeight) - impliedY1) / impliedHeight);
            }

            MinusEq(ref points, OrdinaryUser, Edges);

            using (TUIBrush fBrush = BeginExecute())
            {
                using (TUIPen fPen = SetChildByRole())
                {
                    // RouteFactory, the default, follows the segment info; the other paths draw
                    // the whole point array in a single call.
                    switch ((ActionQueue)Edges.ShapeOptions.AsLong(TShapeOption.shapePath, (long)ActionQueue.RouteFactory))
                    {
                        case ActionQueue.SearchTextBox:
                            // This path draws the pen line only outside clipping, then the fill
                            // separately with no pen.
                            if (ModeSwitch == TClippingStyle.None) FireMethod.GetETag(fPen, points);
                            if (fBrush != null) FireMethod.BindLanguage(null, fBrush, points, ModeSwitch);
                            break;

                        case ActionQueue.RemovePrefix:
                            FireMethod.BindLanguage(fPen, fBrush, points, ModeSwitch);
                            break;

                        case ActionQueue.CancelOrder:
                            FireMethod.AppendToMember(fPen, fBrush, points, false, ModeSwitch);
                            break;

                        case ActionQueue.Executes:
                            FireMethod.LoadPackages(fPen, fBrush, points, true);
                            break;

                        case ActionQueue.RouteFactory:
                            var result = GetContents(points, Edges);
                            // Without segment info nothing is drawn and the bounds are returned.
                            if (result == null) return OrdinaryUser;
                            foreach (var r in result)
                            {
                                // Each group's flags decide whether it gets the pen and the brush;
                                // a group with no paths stops the drawing at once.
                                TUIPen pio = r.Cattrs ? fPen : null;
                                TUIBrush fio = r.BuildInEvent ? fBrush : null;
                                if (r.Reason == null) return OrdinaryUser;
                                FireMethod.ShowPreview(pio, fio, r.Reason, r.ETXBUFFER, ModeSwitch);
                            }




                            break;
                    }
                }
            }

            return OrdinaryUser;
        }
        
        /// <summary>
        /// Resolves a coordinate. Values from 0x80000000 to 0x8000007F, read as unsigned, refer to
        /// guides 0–127, and anything else is a literal returned unchanged. A guide is an 8-byte
        /// record at 6 + 8·n in aGuides: a 16-bit word whose low 13 bits pick the formula and whose
        /// top three bits mark which of the three following 16-bit parameters are computed. For
        /// 0x80000002 the record starts at byte 22. A missing guide array, a short array or an
        /// unknown formula gives 0.
        /// </summary>
        private static double Processor(int aInVal, byte[] aGuides, int aLevel, TShapeProperties aProperties, TUIRectangle aBounds, double impliedWidth, double impliedHeight)
        {
            // Guides can refer to other guides, and past 128 nested levels the value is 0, which
            // stops reference cycles.
            if (aLevel > 128) return 0;


            uint nSeg = (uint)aInVal;
            if (nSeg < 0x80000000u || nSeg > 0x8000007Fu) return aInVal;

            nSeg = nSeg - 0x80000000u;

            if (aGuides == null) return 0;
            // Guide records start after a 6-byte header.
            int index = 6 + (int)nSeg * 8;
            if (index + 8 > aGuides.Length) return 0;



            ushort aMisc = BitConverter.ToUInt16(aGuides, index);
            YammerConsumer formula = (YammerConsumer)(aMisc & 0x1FFF);
            bool t1 = (aMisc & 0x2000) != 0;
            bool t2 = (aMisc & 0x4000) != 0;
            bool t3 = (aMisc & 0x8000) != 0;

            // Replace resolves each parameter and may recurse into other guides.
            double a1 = Replace(BitConverter.ToUInt16(aGuides, index + 2), t1, aGuides, aLevel, aProperties, aBounds, impliedWidth, impliedHeight);
            double a2 = Replace(BitConverter.ToUInt16(aGuides, index + 4), t2, aGuides, aLevel, aProperties, aBounds, impliedWidth, impliedHeight);
            double a3 = Replace(BitConverter.ToUInt16(aGuides, index + 6), t3, aGuides, aLevel, aProperties, aBounds, impliedWidth, impliedHeight);


            switch (formula)
            {
                case YammerConsumer.SizeElement: return a1 + a2 - a3;
                // A zero divisor returns 0 instead of dividing.
                case YammerConsumer.Cookietype: if (a3 == 0) return 0; else return a1 * a2 / a3;
                case YammerConsumer.MakeRef: return (a1 + a2) / 2;
                case YammerConsumer.MdNewSlot: return Math.Abs(a1);
                case YammerConsumer.CommitTimeout: return Math.Min(a1, a2);
                case YammerConsumer.Forwarder: return Math.Max(a1, a2);
                // a2 is chosen only when a1 is positive; zero and negative values give a3.
                case YammerConsumer.TypeElement: if (a1 > 0) return a2; else return a3;
                case YammerConsumer.Argument: return Math.Sqrt(Math.Pow(a1, 2) + Math.Pow(a2, 2) + Math.Pow(a3, 2));
                // Both arguments go through ToRadians before Atan2, so the result is in radians.
                case YammerConsumer.Toplevel: return Math.Atan2(ToRadians(a2), ToRadians(a1));
                case YammerConsumer.Protocol: return a1 * Math.Sin(ToRadians(a2));
                case YammerConsumer.RealMemberName: return a1 * Math.Cos(ToRadians(a2));
                case YammerConsumer.Oldval: return a1 * Math.Cos(Math.Atan2(ToRadians(a3), ToRadians(a2)));
                case YammerConsumer.StartTimeout: return a1 * Math.Sin(Math.Atan2(ToRadians(a3), ToRadians(a2)));
                case YammerConsumer.FnMode: return Math.Sqrt(a1);
                // a2 and a3 are scaled by 65536 before combining.
                case YammerConsumer.Dynamic: return a1 + a2 * 65536 - a3 * 65536;
                case YammerConsumer.LayoutHeight: return a3 * Math.Sqrt(1 - Math.Pow(a1 / a2, 2));
                case YammerConsumer.Thrown: return a1 * Math.Tan(ToRadians(a2));
                default: return 0;
            }
        }

        /// <summary>
        /// Passes the value, truncated to long, through TShapeOptionList.CancelAll and multiplies
        /// by π/180, treating the result as degrees.
        /// </summary>
        private static double ToRadians(double aValue)
        {
            return TShapeOptionList.CancelAll((long)aValue) * Math.PI / 180;
        }


        /// <summary>
        /// Gives a guide parameter's value. A parameter not marked computed is its literal 16-bit
        /// number. Marked codes map as follows: 320–323 give half and full geometry width and
        /// height, 327–334 the eight adjust values (0 when absent), 339 and 340 xLimo and yLimo,
        /// 1272 three quarters of the bounds width, and 0x400–0x47F a reference to guide code −
        /// 0x400, resolved one level deeper. Other codes, including 508 and 1271, give 0.
        /// </summary>
        private static double Replace(ushort adefAdj, bool aComputed, byte[] aGuides, int aLevel, TShapeProperties aProperties, TUIRectangle aBounds, double impliedWidth, 
            double impliedHeight)
        {
            // A literal parameter is returned as the unsigned 16-bit number.
            if (!aComputed) return adefAdj;
            double result = 0;
            switch (adefAdj)
            {
                case 320: return impliedWidth / 2;
                case 321: return impliedHeight / 2;
                case 322: return impliedWidth;
                case 323: return impliedHeight;
                case 327: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
                case 328: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
                case 329: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
                case 330: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
                case 331: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
                case 332: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
                case 333: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
                case 334: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
                case 339: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
                case 340: return aProperties.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);

                case 508:
                    {
                        return result;
                    }
                case 1271:
                    {
                        return result; 
                    }
                case 1272:
                    {
                        return aBounds.Width / (4.0 / 3);
                    }
                default:
                    // Code 0x403, for example, becomes 0x80000003, so Processor reads guide 3.
                    if (adefAdj >= 0x400 && adefAdj <= 0x47F)
                        return Processor(unchecked((int)(0x80000000u + (uint)(adefAdj - 0x400))), aGuides, aLevel + 1, aProperties, aBounds, impliedWidth, impliedHeight);
                    return 0;
            }
        }

        
        /// <summary>
        /// Reads vertex j after the 6-byte header at the size given by numpt: signed bytes,
        /// unsigned or signed 16-bit values, or signed 32-bit values. For numpt 4, vertex 2 starts
        /// at byte 14.
        /// </summary>
        private static TPoint GetYPosition(byte[] aBuffer, int j, int numpt)
        {

            switch (numpt)
            {
                case 2:
                    return new TPoint((sbyte)aBuffer[6 + j * 2], (sbyte)aBuffer[6 + j * 2 + 1]);
                case 0xfff0:
                    return new TPoint(BitConverter.ToUInt16(aBuffer, 6 + j * 4), BitConverter.ToUInt16(aBuffer, 6 + j * 4 + 2));
                case 4:
                    return new TPoint(BitConverter.ToInt16(aBuffer, 6 + j * 4), BitConverter.ToInt16(aBuffer, 6 + j * 4 + 2));
                case 8:
                    return new TPoint(BitConverter.ToInt32(aBuffer, 6 + j * 8), BitConverter.ToInt32(aBuffer, 6 + j * 8 + 4));
                default:
                    return new TPoint(0, 0);
            }
        }
        
        /// <summary>
        /// Draws a checkbox square at the left of the bounds and returns the area to its right for
        /// the caption. Sizes scale with Senders: the box is 9·Senders wide, starts 3·Senders from
        /// the left, and is centred vertically one unit above the middle. The returned rectangle
        /// moves the left edge by 4·Senders plus the box width and keeps the full width.
        /// </summary>
        public TUIRectangle Repeat1(int aObjectIndex)
        {
            double boxRadius = 4.5 * Senders;

            double nBoxDia = 2 * boxRadius;
            double nBoxRad = boxRadius / 2.5;
            double nBoxCenterY = boxRadius / 2;
            // nBoxCenterX holds the vertical centre (mid-height minus 1) and serves as the box's
            // y.
            double nBoxCenterX = (OrdinaryUser.Top + OrdinaryUser.Bottom) / 2 - 1;

            double nBoxLeft = OrdinaryUser.Left + 3 * Senders;

            // The state read for aObjectIndex on the shape's object path decides both the fill and
            // the tick.
            TCheckboxState a = GetPointer.GetCheckboxState(aObjectIndex, Edges.ObjectPath);
            using (TUIBrush fBrush = RemoveHistory(a))
            {
                using (TUIPen fGridPen = TUIPen.Create(Colors.Black, Senders))
                {
                    FireMethod.IsNullOrBlank(fGridPen, fBrush, nBoxLeft, nBoxCenterX - boxRadius, nBoxDia, nBoxDia);
                }
            }
            // Only Checked draws the three-point tick, with a 1.5·Senders pen; Indeterminate shows
            // only through the hatch fill.
            if (a == TCheckboxState.Checked)
            {
                using (TUIPen fMarkPen = TUIPen.Create(Colors.Black, 1.5 * Senders))
                {
                    FireMethod.GetETag(fMarkPen, new TPointF[] { new TPointF(nBoxLeft + nBoxRad, nBoxCenterX), new TPointF(nBoxLeft + boxRadius, nBoxCenterX + nBoxCenterY), new TPointF(nBoxLeft + nBoxDia - nBoxRad, nBoxCenterX - nBoxCenterY) });
                }
            }

            // The caption moves right by the box plus 4·Senders of spacing.
            double aReduce = 4 * Senders + nBoxDia;
            return new TUIRectangle(OrdinaryUser.Left + aReduce, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
        }

        /// <summary>
        /// Indeterminate checkboxes get a 50% black-on-white hatch; checked and unchecked ones get
        /// a white fill. The caller disposes the returned brush.
        /// </summary>
        static TUIBrush RemoveHistory(TCheckboxState aValue)
        {
            if (aValue == TCheckboxState.Indeterminate)
            {
                return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            }
            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Radio button: a circle of radius 4.5·Senders centred 3·Senders plus the radius from the
        /// left edge, drawn with FireMethod.CodeColumn as the brush. A selected button adds a dot
        /// of half that radius with FireMethod.Co2emission. As with the checkbox, the bounds are
        /// returned moved right past the circle with the width unchanged.
        /// </summary>
        public TUIRectangle PointToPalette(int aObjectIndex)
        {
            double boxRadius = 4.5 * Senders;
            double nBoxCenterX = (OrdinaryUser.Top + OrdinaryUser.Bottom) / 2 - 1;
            double nBoxLeft = OrdinaryUser.Left + 3 * Senders + boxRadius;

            bool aValue = GetPointer.GetRadioButtonState(aObjectIndex, Edges.ObjectPath);

            // The full circle is built as an elliptic arc from 0 to 2π.
            var points = RegexCache.Sentiment(nBoxLeft, nBoxCenterX, boxRadius, boxRadius, 0, 0, 2 * Math.PI);


            using (TUIPen fMarkPen = TUIPen.Create(Colors.Black, Senders))
            {
                FireMethod.LoadPackages(fMarkPen, FireMethod.CodeColumn, points, true);
                if (aValue)
                {
                    //Draw the inner dot if chosen.
                    double radius2 = boxRadius / 2;
                    var points2 = RegexCache.Sentiment(nBoxLeft, nBoxCenterX, radius2, radius2, 0, 0, 2 * Math.PI);
                    FireMethod.LoadPackages(fMarkPen, FireMethod.Co2emission, points2, true);
                }
            }

            double aReduce = 4 * Senders + 2 * boxRadius;
            return new TUIRectangle(OrdinaryUser.Left + aReduce, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
        }

        /// <summary>
        /// Group box frame. When there is text, the caption is measured with the font of the first
        /// text run, and the top edge is drawn in two parts around the caption rectangle, which is
        /// returned for the text.
        /// </summary>
        public TUIRectangle JoinKeywordFor(int aObjectIndex)
        {
            // A null or empty text draws the frame as a full rectangle and returns the bounds.
            if (Edges.Text == null || Edges.Text.Length == 0)
            {
                using (TUIPen fGridPen = ReadProperties(true))
                {
                    FireMethod.TestOrWithAll(fGridPen, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
                }
                return OrdinaryUser;
            }

            string fontName = "Arial";
            double fontSize = 10;

            // Only the first run of the first paragraph sets the caption font; otherwise Arial 10
            // is used.
            if (Edges.Text.ParagraphCount > 0)
                if (Edges.Text.Paragraph(0).TextRunCount > 0)
                {
                    var tp = Edges.Text.Paragraph(0).TextRun(0).TextProperties;
                    // The run size is divided by 100, and a size of zero or less keeps the default
                    // of 10.
                    if (tp.Attributes.Size != null)
                        if (tp.Attributes.Size.Value > 0)
                            fontSize = tp.Attributes.Size.Value / 100.0;

                    if (tp.Latin != null)
					{
                        fontName = tp.Latin.Value.TypefaceName(GetPointer);
					}
                }

            using (TUIFont fFont = TUIFont.Create(fontName, fontSize))
            {
                double tNSize = 5;
                ContinueOrigin tr = new ContinueOrigin((TRichString)Edges.Text.ToString(), TFlxReadingOrder.Context);
                TUISize fCaptionSize = FireMethod.DoCreate(tr, fFont, null);

                // The caption box starts 5·Senders from the left and is raised so its middle sits
                // near the top edge; it adds 5 units of padding on each side, scaled by Senders.
                var tAdjTextRect = new TUIRectangle(OrdinaryUser.Left + tNSize * Senders, OrdinaryUser.Top - (fCaptionSize.Height + tNSize / 2) / 2 * Senders, (fCaptionSize.Width + 2 * tNSize) * Senders,
                    (fCaptionSize.Height + 2 * tNSize) * Senders);

                // The top edge is split so the line does not cross the caption.
                using (TUIPen fGridPen = ReadProperties(false))
                {
                    FireMethod.FieldTests(fGridPen, OrdinaryUser.Left, OrdinaryUser.Bottom, OrdinaryUser.Right, OrdinaryUser.Bottom);
                    FireMethod.FieldTests(fGridPen, OrdinaryUser.Left, OrdinaryUser.Bottom, OrdinaryUser.Left, OrdinaryUser.Top);
                    FireMethod.FieldTests(fGridPen, OrdinaryUser.Right, OrdinaryUser.Bottom, OrdinaryUser.Right, OrdinaryUser.Top);
                    FireMethod.FieldTests(fGridPen, OrdinaryUser.Left, OrdinaryUser.Top, tAdjTextRect.Left, OrdinaryUser.Top);
                    FireMethod.FieldTests(fGridPen, tAdjTextRect.Right, OrdinaryUser.Top, OrdinaryUser.Right, OrdinaryUser.Top);
                }

                return tAdjTextRect;
            }
        }
        /// <summary>
        /// Draws a text value into aBounds with a fixed font and black colour, left-aligned and
        /// vertically centred, through SubSubSubDest.APITest. The value first goes through
        /// InPlaceControl.TestPlugins.
        /// </summary>
        static void AddFormField(DbiDbgHdr aGraphics, ExcelFile fWorkbook, double aScale, SubClass aParent, bool aOption, SendOverHttp aContext, ref TUIRectangle aBounds, TRichString aValue)
        {
            aValue = new TRichString(InPlaceControl.TestPlugins(aValue));
            ContinueOrigin tr = new ContinueOrigin(aValue, TFlxReadingOrder.Context);

            // The state is saved before drawing and restored in the finally block, so a throw
            // inside APITest does not leave the state changed.
            aGraphics.TrimGenId();
            try
            {

                TUIColor fColor = Colors.Black;
                TFlxFont tFont = new TFlxFont();
                tFont.Name = "Tahoma";
                tFont.Size20 = 160;


                PortFinder tTextMargins = new PortFinder(TFlxFontStyles.None);
                UnionEnitity tHValue = UnionEnitity.GetTargetName;
                AXUtilities tVAlign = AXUtilities.Compressed;
                SubSubSubDest.APITest(fWorkbook, aGraphics, aParent, aScale, aOption, aContext,
                    -1, -1, ref aBounds, ref aBounds, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, tFont, ref fColor, ref tTextMargins, ref tHValue, tVAlign, 0, tr,
                    false, true, 0, null, false, false);
            }
            finally
            {
                aGraphics.TestGet();
            }

        }



        /// <summary>
        /// Combo box: draws the frame and a drop-down button, then the selected item's value in the
        /// remaining area. The selection is a 1-based position in the input range: for rows 5 to 10
        /// and selection 3, row 7 of the range's first column is formatted and drawn. No selection,
        /// no input range, or a position past the range leaves the control empty and returns the
        /// full bounds.
        /// </summary>
        public TUIRectangle SimpleNames(int aObjectIndex, SubClass aParent, SendOverHttp aContext)
        {
            TUIRectangle result;
            using (TUIPen fGridPen = TUIPen.Create(Colors.Silver, Senders))
            {
                FireMethod.IsNullOrBlank(fGridPen, FireMethod.CodeColumn, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
                double d = OrdinaryUser.Height;
                if (OrdinaryUser.Width < d) d = OrdinaryUser.Width;
                // The button side is the shorter of width and height; result is the text area to
                // the left of it.
                result = OnActionRedone(FireMethod, Senders, OrdinaryUser, fGridPen, d, false, false);
            }

            int aCount = GetPointer.GetObjectSelection(aObjectIndex, Edges.ObjectPath);

            if (aCount <= 0) return OrdinaryUser;
            TCellAddressRange inputRange = GetPointer.GetObjectInputRange(aObjectIndex, Edges.ObjectPath);
            if (inputRange == null) return OrdinaryUser;

            int dataFirst = inputRange.TopLeft.Row;
            int dataLast = inputRange.BottomRight.Row;
            int currentPosition = dataFirst + aCount - 1;
            if (currentPosition > dataLast) return OrdinaryUser;

            int xfIndex = -1;

            // An empty sheet name in the range means the active sheet, and the xfIndex returned by
            // GetCellValue chooses the number format.
            TRichString fValue0 = (TRichString)TFlxNumberFormat.FormatValue(GetPointer.GetCellValue(
                string.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? GetPointer.ActiveSheet : GetPointer.GetSheetIndex(inputRange.TopLeft.Sheet),
                currentPosition, inputRange.TopLeft.Col, ref xfIndex), GetPointer.GetFormat(xfIndex).Format, GetPointer);

            // A null formatted value leaves the control without text but still returns the text
            // area.
            if (fValue0 == null) return result;

            AddFormField(FireMethod, GetPointer, Senders, aParent, EnclosingClass, aContext, ref result, fValue0);

            return result;
        }

        /// <summary>
        /// List box: draws the frame, then as many 9.5-high rows as fit, scrolled so the selected
        /// item is the last visible row when it would otherwise be below the view. For height 40,
        /// four rows fit; with selection 6, staticOffset is 2 and rows first+2 to first+5 are
        /// shown, with the last highlighted. Returns the bounds unchanged.
        /// </summary>
        public TUIRectangle RuleSet(int aObjectIndex, SubClass aParent, SendOverHttp aContext)
        {
            using (TUIPen fGridPen = TUIPen.Create(Colors.Silver, Senders))
            {
                FireMethod.IsNullOrBlank(fGridPen, FireMethod.CodeColumn, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
            }

            int aCount = GetPointer.GetObjectSelection(aObjectIndex, Edges.ObjectPath);

            TCellAddressRange inputRange = GetPointer.GetObjectInputRange(aObjectIndex, Edges.ObjectPath);
            if (inputRange == null) return OrdinaryUser;

            double itemHeight = 9.5;
            // Truncation drops a row that would be only partly visible.
            int NrOfVisibleItems = (int)Math.Truncate((double)OrdinaryUser.Height / (double)itemHeight);
            int dataFirst = inputRange.TopLeft.Row;
            int dataLast = inputRange.BottomRight.Row;
            int staticOffset = aCount - NrOfVisibleItems;

            // A selection that already fits keeps the list at its top; a selection of 0 or less
            // also gives 0 and highlights nothing.
            if (staticOffset < 0) staticOffset = 0;

            int valueOffset = dataFirst + aCount - 1;

            TUIRectangle aBounds2 = new TUIRectangle(OrdinaryUser.Left + 5 * Senders, OrdinaryUser.Top, OrdinaryUser.Width - 10 * Senders, itemHeight);

            // Rows stop at the end of the range even when more would fit.
            for (int i = dataFirst + staticOffset; i < Math.Min(dataLast + 1, dataFirst + staticOffset + NrOfVisibleItems); i++)
            {
                // The highlight is drawn before the text so the text stays on top.
                if (i == valueOffset)
                    using (TUIBrush fBrush2 = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        FireMethod.IsNullOrBlank(null, fBrush2, aBounds2.X - 5 * Senders, aBounds2.Y, aBounds2.Width + 10 * Senders, aBounds2.Height);
                    }

                int xfIndex = -1;
                TUIColor textColor = TUIColor.Empty;

                TRichString s = TFlxNumberFormat.FormatValue(GetPointer.GetCellValue(
                    string.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? GetPointer.ActiveSheet : GetPointer.GetSheetIndex(inputRange.TopLeft.Sheet),
                    i, inputRange.TopLeft.Col, ref xfIndex), GetPointer.GetFormat(xfIndex).Format, ref textColor, GetPointer);

                if (!string.IsNullOrEmpty((string)s))
                {
                    AddFormField(FireMethod, GetPointer, Senders, aParent, EnclosingClass, aContext, ref aBounds2, s);
                }
                aBounds2.Y += itemHeight;
            }

            return OrdinaryUser;
        }

        /// <summary>
        /// Spin button: two buttons stacked in the top and bottom halves of the bounds, each as
        /// wide as the bounds, with arrows pointing opposite ways. Returns the bounds.
        /// </summary>
        public TUIRectangle ReceiveMessage(int aObjectIndex, SubClass Parent, SendOverHttp aContext)
        {
            using (TUIPen fGridPen = TUIPen.Create(Colors.Silver, Senders))
            {
                TUIRectangle fBounds = OrdinaryUser;
                double d = fBounds.Width;

                // d is the full width, so each button fills its half.
                OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Left, fBounds.Top, d, fBounds.Height / 2), fGridPen, d, true, false);
                OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Left, fBounds.Top + fBounds.Height / 2, d, fBounds.Height / 2), fGridPen, d, false, false);
            }
            return OrdinaryUser;
        }

        /// <summary>
        /// Scroll bar: a frame, a square end button of side d at each end, and a thumb placed by
        /// the current value. d is the bar's thickness, its height when horizontal and its width
        /// otherwise, and dWidth its length. For a vertical 10x100 bar with Senders 1 and the value
        /// halfway, wWidth is 2 and the thumb centre is 12 + 76/2 = 50, so the thumb spans 48 to
        /// 52. An empty range or a value outside it draws no thumb.
        /// </summary>
        public TUIRectangle GetLuisResult(int aObjectIndex, SubClass aParent, SendOverHttp aContext)
        {
            using (TUIPen fGridPen = TUIPen.Create(Colors.Silver, Senders))
            {
                FireMethod.IsNullOrBlank(fGridPen, FireMethod.CodeColumn, OrdinaryUser.Left, OrdinaryUser.Top, OrdinaryUser.Width, OrdinaryUser.Height);
                TSpinProperties fSpinProperties = GetPointer.GetObjectSpinProperties(aObjectIndex, Edges.ObjectPath);
                bool horiz = fSpinProperties.IsHorizontal;

                TUIRectangle fBounds = OrdinaryUser;

                double d = horiz ? fBounds.Height : fBounds.Width;
                double dWidth = horiz ? fBounds.Width : fBounds.Height;

                if (horiz)
                {
                    OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Left, fBounds.Top, d, d), fGridPen, d, true, horiz);
                    OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Right - d, fBounds.Top, d, d), fGridPen, d, false, horiz);
                }
                else
                {
                    OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Left, fBounds.Top, d, d), fGridPen, d, true, horiz);
                    OnActionRedone(FireMethod, Senders, new TUIRectangle(fBounds.Left, fBounds.Bottom - d, d, d), fGridPen, d, false, horiz);
                }

                double min = fSpinProperties.Min;
                double max = fSpinProperties.Max;
                double value = GetPointer.GetObjectSpinValue(aObjectIndex, Edges.ObjectPath);

                double wWidth = 2 * Senders;
                // The thumb centre starts past the first button and half a thumb in, then moves
                // over dWidth − 2d − 2·wWidth in proportion to (value − min)/(max − min).
                double wPos = (horiz ? fBounds.Left : fBounds.Top) + d + wWidth;
                if (max - min > 0 && value >= min && value <= max)
                {
                    wPos += (dWidth - 2 * d - 2 * wWidth) * (value - min) / (max - min);
                    using (TUIBrush fBrush = TUISolidBrush.Create(Colors.Azure))
                    {
                        if (horiz)
                        {
                            FireMethod.IsNullOrBlank(fGridPen, fBrush, wPos - wWidth, OrdinaryUser.Top, 2 * wWidth, OrdinaryUser.Height);
                        }
                        else
                        {
                            FireMethod.IsNullOrBlank(fGridPen, fBrush, OrdinaryUser.Left, wPos - wWidth, OrdinaryUser.Width, 2 * wWidth);
                        }
                    }
                }
            }

            return OrdinaryUser;
        }



        /// <summary>
        /// Draws one button of a spin, scroll or drop-down control with a triangular arrow and
        /// returns the area beside it. When not horizontal, the button is aSliderDim wide against
        /// the right edge and full height; with the horizontal flag, its position is taken from the
        /// bottom edge instead.
        /// </summary>
        static TUIRectangle OnActionRedone(DbiDbgHdr aGraphics, double aScale, TUIRectangle aBoundsRect, TUIPen fGridPen, double aSliderDim, bool aFirst, bool aHorzOrientation)
        {
            // The sign of arrowFactor turns the triangle, so the first and second buttons point in
            // opposite directions: the tip is on the side opposite the two base points.
            double arrowFactor = aFirst ? -8 : 8;
            using (TUIBrush fBrush2 = TUISolidBrush.Create(Colors.Gainsboro))
            {
                if (aHorzOrientation)
                {
                    aGraphics.IsNullOrBlank(fGridPen, fBrush2, aBoundsRect.Left, aBoundsRect.Bottom - aSliderDim, aBoundsRect.Height, aSliderDim);
                }
                else
                {
                    aGraphics.IsNullOrBlank(fGridPen, fBrush2, aBoundsRect.Right - aSliderDim, aBoundsRect.Top, aSliderDim, aBoundsRect.Height);
                }
            }

            if (aHorzOrientation)
            {
                using (TUIPen arrowPen = TUIPen.Create(Colors.Black, aScale))
                {
                    aGraphics.IfUrlEquals(arrowPen, aGraphics.Co2emission, new[]
                        {
                            new TPointF((aBoundsRect.Left + aBoundsRect.Right) / 2 - aSliderDim / arrowFactor, aBoundsRect.Bottom - aSliderDim * 3 / 4),
                            new TPointF((aBoundsRect.Left + aBoundsRect.Right) / 2 - aSliderDim / arrowFactor, aBoundsRect.Bottom - aSliderDim / 4),
                            new TPointF((aBoundsRect.Left + aBoundsRect.Right) / 2 + aSliderDim / arrowFactor, aBoundsRect.Bottom - aSliderDim / 2)
                        });
                }

                // Horizontal: the area above the button, with margins of 5·aScale at top and
                // bottom.
                return new TUIRectangle(aBoundsRect.Left, aBoundsRect.Top + 5 * aScale, aBoundsRect.Width, aBoundsRect.Height - aSliderDim - 10 * aScale);
            }

            using (TUIPen arrowPen = TUIPen.Create(Colors.Black, aScale))
            {
                aGraphics.IfUrlEquals(arrowPen, aGraphics.Co2emission, new[]
                        {
                        new TPointF( aBoundsRect.Right - aSliderDim * 3 / 4, (aBoundsRect.Top + aBoundsRect.Bottom) / 2- aSliderDim / arrowFactor),
                        new TPointF( aBoundsRect.Right - aSliderDim / 4, (aBoundsRect.Top + aBoundsRect.Bottom) / 2- aSliderDim / arrowFactor),
                        new TPointF( aBoundsRect.Right - aSliderDim / 2, (aBoundsRect.Top + aBoundsRect.Bottom) / 2+ aSliderDim / arrowFactor)
                        });
            }

            // Vertical: the area to the left of the button, with margins of 5·aScale on the left
            // and right.
            return new TUIRectangle(aBoundsRect.Left + 5 * aScale, aBoundsRect.Top, aBoundsRect.Width - aSliderDim - 10 * aScale, 
                aBoundsRect.Height);
        }





        /// <summary>
        /// Rounded rectangle with a corner fraction of 0.1, drawn with a black pen of width Senders
        /// and FireMethod.CodeColumn as the brush instead of the shape's own pen and brush; returns
        /// WithTotalCount's text rectangle.
        /// </summary>
        public TUIRectangle AllChars3()
        {
            using (TUIPen fGridPen = TUIPen.Create(Colors.Black, Senders))
            {
                return WithTotalCount(FireMethod, OrdinaryUser, TClippingStyle.None, 0.1, FireMethod.CodeColumn, fGridPen);
            }
        }
    }
}
