/*
 * Renders worksheet drawing objects onto an IFlxGraphics canvas: pictures with crop, flip and
 * colour conversion, many preset outlines built from polygons and Bezier point lists, free-form
 * geometry decoded from vertex, segment and guide byte arrays, and form controls such as check
 * boxes, lists and spinners. Most shape methods read the inherited bounds LockErr and shape data
 * SizeOf, take a brush from MarkTask and a pen from GetTypedList, and draw through VoiceName under
 * the clipping mode FINALLY. They then return an inner rectangle for the shape's text, usually
 * after passing it through Unquote, while point arrays go through QueryImpl before drawing. Static
 * helpers only build point arrays or decode bytes and touch no instance state. Brushes and pens
 * are created per call and disposed in using blocks; shaded variants come from PostEvents and are
 * disposed by the code that asked for them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.InteropServices;
using System.IO;
using FlexCel.XlsAdapter;



namespace FlexCel.Render
{
    /// <summary>
    /// Declares no fields of its own; the bounds, shape data, canvas, clipping mode, scale factor
    /// Notebooks, workbook TestModel and flags such as Homepage that the methods read all come from
    /// BlackBranch.
    /// </summary>
    internal class VNodeFSM :BlackBranch
	{
        /// <summary>
        /// No extra setup happens here; every drawing method works only from base-class state set
        /// up by these arguments.
        /// </summary>
        public VNodeFSM(IFlxGraphics canvas, ExcelFile workbook, TShapeProperties shapeProperties, ToDoLU owner, TUIRectangle bounds, TUIRectangle clipBounds, double zoom, TClippingStyle clipping, bool option1, bool option2, bool option3)
        : base(canvas, workbook, shapeProperties, owner, bounds, clipBounds, zoom, clipping, option1, option2, option3)
        {
        }

        /// <summary>
        /// Decodes imageData, applies the crop, then an optional grayscale and bi-level conversion
        /// and any flips, and hands the result to canvas.DrawImage. Converted copies are disposed
        /// here, while the decoded original belongs to the using block. Decode and draw failures
        /// raised as ExternalException or FlexCelException are written to FlexCelTrace when it has
        /// listeners and are then swallowed, so one unreadable picture does not stop the rest of
        /// the output.
        /// </summary>
        static internal void GetGuidValue(IFlxGraphics canvas, TCropArea crop, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, bool biLevel, bool grayscale, TUIRectangle coords, MemoryStream imageData, MemoryStream altImageData, bool flipH, bool flipV)
        {
            // The caller may already have read both streams; rewinding makes the decoder and
            // DrawImage start from the first byte.
            imageData.Position = 0;
            if (altImageData != null) altImageData.Position = 0;
            // PrintDouble may hand back a rasterised replacement instead of the decoded metafile;
            // either way this using owns and disposes whatever it returns.
            using (TUIImage image = PrintDouble(imageData, coords))
            {
                try
                {
                    // The whole image is the default source rectangle; a non-zero crop turns it
                    // into a sub-rectangle in image pixels and may mark it invalid.
                    bool validCrop; TUIRectangle srcRect = ExpectInt32(crop, new TUIRectangle(0, 0, image.Width, image.Height), out validCrop);

                    // A crop that leaves zero or negative width or height also prevents drawing,
                    // as does an image that reports a size of zero, because with no crop the
                    // source rectangle is the image size itself.
                    if (validCrop && srcRect.Width > 0 && srcRect.Height > 0) //If a weird image header is found, we should not draw. This prevents an error.
                    {
                        // drawImage tracks the image that will actually be drawn; comparing it by
                        // reference with image decides whether a converted copy must be disposed.
                        TUIImage drawImage = image;
                        try
                        {
                            if (grayscale)
                            {
                                // After conversion the pixels no longer match the source bytes, so
                                // null goes to DrawImage in place of the raw stream.
                                drawImage = image.ConvertToGrayscale(); imageData = null;
                            }

                            if (biLevel)
                            {
                                imageData = null;
                                TUIImage newImage = drawImage;
                                try
                                {
                                    newImage = drawImage.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // Any grayscale intermediate is released as soon as the
                                    // bi-level copy exists; the original decoded image is never
                                    // disposed here because the outer using owns it.
                                    if (!ReferenceEquals(drawImage, image)) drawImage.Dispose();
                                    drawImage = newImage;
                                }
                            }

                            // For flipped pictures TypeConverter saves the canvas state, mirrors
                            // the canvas and returns the destination in mirrored coordinates;
                            // unflipped pictures keep coords unchanged.
                            TUIRectangle destRect = TypeConverter(canvas, coords, flipH, flipV);
                            try
                            {
                                canvas.DrawImage(drawImage, destRect, srcRect, transparentColor, brightness, contrast, gamma, recolor, imageData, altImageData);
                            }
                            finally
                            {
                                // Matches the SaveState done inside TypeConverter, which happens
                                // under exactly the same flipH || flipV condition.
                                if (flipH || flipV) canvas.RestoreState();
                            }
                        }
                        finally
                        {
                            // Disposes the converted copy, if any, even when DrawImage threw.
                            if (!ReferenceEquals(drawImage, image)) { drawImage.Dispose(); drawImage = null; }
                        }
                    }
                }
                catch (ExternalException ex)
                {
                    // Listeners receive the message as a corrupt-image error; without listeners
                    // the failure is dropped and simply nothing is drawn.
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
                }
                catch (FlexCelException ex)
                {
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderCorruptImageError(ex.Message));
                }
            }
        }

        /// <summary>
        /// Crop amounts are fractions of the image in units of 1/65536 per side. Example: a 200x100
        /// image with CropFromLeft 16384 and CropFromRight 32768 gives left 50 and right 200 - 100
        /// = 100, so the source is 50 wide and 100 high. valid turns false when the crop leaves no
        /// area, but the rectangle is still returned and may then have a negative size.
        /// </summary>
        static private TUIRectangle ExpectInt32(TCropArea crop, TUIRectangle imageRect, out bool valid)
        {
            valid = true;
            // With no crop at all the image rectangle comes back untouched and no factors are
            // applied.
            if (crop.CropFromLeft != 0 || crop.CropFromRight != 0 || crop.CropFromTop != 0 || crop.CropFromBottom != 0)
            {
                double height = imageRect.Height; double yFactor = height / 65536;
                double width = imageRect.Width; double xFactor = width / 65536;
                double left = crop.CropFromLeft * xFactor;
                double top = crop.CropFromTop * yFactor;
                double right = width - crop.CropFromRight * xFactor;
                double bottom = height - crop.CropFromBottom * yFactor;

                // Negative crop values move left or top below zero and pass these checks; only
                // crops that overrun the image or cross over each other fail.
                if (left > width) valid = false;
                if (top > height) valid = false;
                if (right < left) valid = false;
                if (bottom < top) valid = false;

                return new TUIRectangle(left, top, right - left, bottom - top);
            }

            return imageRect;
        }

        /// <summary>
        /// Mirrors the canvas on each flipped axis and returns the rectangle's place in the
        /// mirrored coordinate system, so a picture drawn there shows inverted over the original
        /// area. When any flip applies, SaveState has been called and the caller must call
        /// RestoreState after drawing.
        /// </summary>
        static private TUIRectangle TypeConverter(IFlxGraphics canvas, TUIRectangle rect, bool flipH, bool flipV)
        {
            // With no flip nothing is saved, which is why GetGuidValue restores only when a flip
            // was requested.
            if (!flipH && !flipV) return rect;
            canvas.SaveState();
            TPointF location;
            if (flipH)
                if (flipV)
                {
                    // For a double flip both axes are scaled by -1 and the bottom-right corner,
                    // sent through the same matrix, becomes the drawing origin.
                    canvas.Scale(-1, -1);
                    double[] t = new double[] { -1, 0, 0, -1, 0, 0 };
                    location = canvas.Transform(new TPointF(rect.Right, rect.Bottom), t);
                }
                else
                {
                    // For a horizontal flip only, the top-right corner becomes the origin in
                    // mirrored space.
                    canvas.Scale(-1, 1);
                    double[] t = new double[] { -1, 0, 0, 1, 0, 0 };
                    location = canvas.Transform(new TPointF(rect.Right, rect.Top), t);
                }
            else
            {
                // For a vertical flip only, the bottom-left corner becomes the origin in mirrored
                // space.
                canvas.Scale(1, -1);
                double[] t = new double[] { 1, 0, 0, -1, 0, 0 };
                location = canvas.Transform(new TPointF(rect.Left, rect.Bottom), t);
            }
            return new TUIRectangle(location.X, location.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Decodes the stream; a metafile more than twice as wide or as high as the target is
        /// rasterised at coords, and the vector original is disposed. On any error the decoded
        /// image is disposed before the exception continues to the caller.
        /// </summary>
        static private TUIImage PrintDouble(MemoryStream imageData, TUIRectangle coords)
        {
            TUIImage image = TUIImage.FromStream(imageData);

            try
            {
                // Images that report zero or negative size are returned as they are; the caller's
                // size check then refuses to draw them.
                if (image.Width <= 0 || image.Height <= 0) return image;

                if (image.IsMetafile)
                {
                    // Example: for a 300x300 target, a 1000x400 metafile exceeds 600 in width and
                    // is rasterised, while a 500x400 one is kept as a vector image.
                    if (image.Width > coords.Width * 2 || image.Height > coords.Height * 2)
                    {
                        try
                        {
                            return image.RasterMetafile(coords);
                        }
                        finally
                        {
                            // Setting image to null right after disposing keeps the catch below
                            // from disposing it again if RasterMetafile threw.
                            image.Dispose(); image = null;
                        }
                    }
                }
            }
            catch
            {
                if (image != null) image.Dispose();
                throw;
            }

            return image;
        }

        /// <summary>
        /// Builds a TCropArea from the four crop options; any option that is absent stays 0, so a
        /// shape without crop options comes out uncropped in ExpectInt32.
        /// </summary>
        static private TCropArea StoreResult(TShapeOptionList options)
        {
            TCropArea crop = new TCropArea(); MemberKind option;
            option = options[TShapeOption.cropFromRight]; if (option != null) crop.CropFromRight = (int)option.TokenManager;
            option = options[TShapeOption.cropFromTop]; if (option != null) crop.CropFromTop = (int)option.TokenManager;
            option = options[TShapeOption.cropFromLeft]; if (option != null) crop.CropFromLeft = (int)option.TokenManager;
            option = options[TShapeOption.cropFromBottom]; if (option != null) crop.CropFromBottom = (int)option.TokenManager;
            return crop;
        }

        /// <summary>
        /// Loads the object's picture bytes into memory, decides which stream is the main picture
        /// and which the alternate, and draws the background, the picture and the outline.
        /// Depending on the inherited flag Calls either only the main image is fetched or the
        /// alternate is read first. A FileNotFoundException is traced and ends drawing for this
        /// object.
        /// </summary>
        internal void GetTagById(IEmbeddedObjects embeddedObjects, int objectIndex, bool isSelected)
        {
            TXlsImgType imageType = TXlsImgType.Unknown;
            using (MemoryStream imageStream = new MemoryStream())
            using (MemoryStream altStream = new MemoryStream())
            {
                // Separate locals stand in for the owned streams so they can be swapped or set to
                // null without losing the references the using blocks dispose.
                MemoryStream imageData = imageStream;
                MemoryStream altImageData = altStream;
                try
                {

                    if (Calls)
                    {
                        embeddedObjects.GetImage(objectIndex, SizeOf.ObjectPath, ref imageType, imageData, true);
                        // This path has no alternate, so null tells GetGuidValue there is nothing
                        // to rewind or pass on.
                        altImageData = null;
                    }
                    else
                    {
                        embeddedObjects.GetImageAlternate(objectIndex, SizeOf.ObjectPath, out imageType, altImageData, true);
                        // When the alternate is SVG, the main image is still fetched and drawn,
                        // with the SVG handed along as the alternate stream; for any other type
                        // the alternate bytes become the picture itself and no alternate is
                        // passed.
                        if (imageType == TXlsImgType.Svg)
                        {
                            embeddedObjects.GetImage(objectIndex, SizeOf.ObjectPath, ref imageType, imageData, true);
                        }
                        else
                        {
                            imageData = altImageData; altImageData = null;
                        }
                    }
                    // Writing leaves the chosen stream at its end; this puts it back at the first
                    // byte.
                    imageData.Position = 0;

                    using (TUIPen pen = CreateMetaData(false))
                    using (TUIBrush brush = SameValue(isSelected))
                    {
                        // The crop is read once from the shape options and reused for the full
                        // drawing path.
                        TCropArea crop = StoreResult(SizeOf.ShapeOptions);

                        // NotifyChange.Active equal to None selects full drawing: fill, picture,
                        // then outline; any other value takes the reduced branch below.
                        if (NotifyChange.Active == AXmlElement.None)
                        {
                            // The fill goes first so transparent parts of the picture show the
                            // shape background.
                            if (brush != null) VoiceName.FillRectangle(brush, LockErr);

                            if (imageType != TXlsImgType.Unknown)
                            {
                                // Option defaults are transparent colour -1, brightness 0,
                                // contrast 65536 and gamma 0. The last argument of AsBool is 1 for
                                // the bi-level flag and 2 for the grayscale flag, and Homepage
                                // forces grayscale on.
                                GetGuidValue(VoiceName, crop, SizeOf.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                    SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, SizeOf.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                    Homepage || SizeOf.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), LockErr, imageData, altImageData, SizeOf.FlipH, SizeOf.FlipV);
                            }

                            // The outline is drawn last so the picture cannot cover it.
                            if (pen != null) VoiceName.DrawRectangle(pen, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
                        }
                        else
                            if (pen != null)
                            {
                                // In the reduced branch a shape that has a pen gets only a
                                // rectangle fill and no picture.
                                VoiceName.FillRectangle(brush, LockErr);
                            }
                            else
                                if (imageType != TXlsImgType.Unknown)
                                {
                                    // Without a pen the picture is drawn recoloured: gray by
                                    // default, or the brush colour when the brush is a solid
                                    // brush.
                                    TUIColor recolor = Colors.Gray;
                                    if (brush is TUISolidBrush) recolor = ((TUISolidBrush)brush).Color;
                                    GetGuidValue(VoiceName, StoreResult(SizeOf.ShapeOptions), SizeOf.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                        SizeOf.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), recolor, SizeOf.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                        Homepage || SizeOf.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), LockErr, imageData, altImageData, SizeOf.FlipH, SizeOf.FlipV);
                                }
                    }
                }
                catch (FileNotFoundException ex)
                {
                    // The using blocks still dispose both streams on this early return.
                    if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
                    return;
                }
            }
        }



        /// <summary>
        /// Plain rectangle: the fill uses the current clipping mode, and the outline is drawn only
        /// when FINALLY is None.
        /// </summary>
        internal void ExpectAllNodes()
        {
            using (TUIBrush brush = MarkTask())
            {
                if (brush != null) VoiceName.FillRectangle(brush, LockErr, FINALLY);
            }
            using (TUIPen pen = GetTypedList())
            {
                if (pen != null && FINALLY == TClippingStyle.None)
                    VoiceName.DrawRectangle(pen, LockErr.X, LockErr.Y, LockErr.Width, LockErr.Height);
            }
        }

        /// <summary>
        /// Draws a thin arrow from the shape's nearer corner towards target, with small arrowhead,
        /// width 0.5 and solid dash. The line is first clipped against anchorRect grown by 20 *
        /// Notebooks on each side, and nothing is drawn when CheckLine reports true. No pen or an
        /// active clipping mode also means nothing is drawn.
        /// </summary>
        public void Teardown(TUIRectangle anchorRect, TPointF target)
        {
            using (TUIPen pen = GetTypedList())
            {
                if (pen != null && FINALLY == TClippingStyle.None)
                {
                    pen.TailArrow = new TLineArrow(TArrowStyle.Normal, TArrowLen.Small, TArrowWidth.Small);
                    pen.Width = 0.5;
                    pen.DashStyle = TUIDashStyle.Solid;
                    // The corner is chosen separately on each axis by comparing the shape's centre
                    // with target. Example: X 100 and width 50 give centre 125, so target X 90
                    // picks x1 = 100, the left edge, while target X 200 picks the right edge, 150.
                    double x1 = LockErr.X + LockErr.Width / 2 >= target.X ? LockErr.X : LockErr.Right;
                    double y1 = LockErr.Y + LockErr.Height / 2 >= target.Y ? LockErr.Y : LockErr.Bottom;
                    double x2 = target.X;
                    double y2 = target.Y;
                    // The margin around the anchor is 20 * Notebooks on every side.
                    TUIRectangle excluded = anchorRect; excluded.Inflate(Notebooks * 20, Notebooks * 20);
                    // CheckLine can move the endpoints through the ref arguments; a true result
                    // ends the method before drawing.
                    if (PointOutside.CheckLine(excluded, ref x1, ref y1, ref x2, ref y2)) return;

                    VoiceName.DrawLine(pen, x1, y1, x2, y2);
                }
            }
        }


        /// <summary>
        /// Rounded rectangle whose corner fraction is adjustValue (default 3424) divided by 10800;
        /// HybridGcd draws it and returns the text area.
        /// </summary>
        internal TUIRectangle FromObjectRaw()
        {
            double roundness = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                return HybridGcd(VoiceName, LockErr, FINALLY, roundness, brush, pen);
            }
        }

        /// <summary>
        /// roundness is the corner radius as a fraction of half the shorter side. Example: 200x100
        /// with roundness 0.3 gives radius 100 / 2 * 0.3 = 15. The outline is one start point plus
        /// four runs of six points, each a straight side followed by a corner arc, drawn closed.
        /// The returned text rectangle is inset by a third of the radius on every side.
        /// </summary>
        static public TUIRectangle HybridGcd(IFlxGraphics canvas, TUIRectangle rect, TClippingStyle clipping, double roundness, TUIBrush brush, TUIPen pen)
        {
            double radius = Math.Min(rect.Width, rect.Height) / 2.0 * roundness;
            // 25 = 1 start point + 4 runs of 6 points written by AddLineAndCorner at offsets 1, 7,
            // 13 and 19.
            TPointF[] points = new TPointF[25];

            points[0] = new TPointF(rect.X + radius, rect.Y);
            // Each straight part is the side minus two radii, so on a square with roundness 1 the
            // straight parts shrink to zero length.
            BezierUtil.AddLineAndCorner(points, 1, radius, 1, rect.Width - 2.0 * radius, 0);
            BezierUtil.AddLineAndCorner(points, 7, radius, 2, 0, rect.Height - 2.0 * radius);
            BezierUtil.AddLineAndCorner(points, 13, radius, 3, -(rect.Width - 2.0 * radius), 0);
            BezierUtil.AddLineAndCorner(points, 19, radius, 0, 0, -(rect.Height - 2.0 * radius));

            canvas.DrawAndFillBeziers(pen, brush, points, true, clipping);
            return new TUIRectangle(rect.X + radius / 3, rect.Y + radius / 3, rect.Width - 2.0 * radius / 3, rect.Height - 2.0 * radius / 3);
        }

        /// <summary>
        /// Triangle drawn without the extra vertical flip.
        /// </summary>
        internal void CreateConstant(double offset)
        {
            RemoveTrigger(offset, false);
        }

        /// <summary>
        /// Triangle whose apex sits offset to the right of the left edge at the top and whose base
        /// runs along the bottom. The shape's own flips swap left with right and top with bottom;
        /// flipV toggles the vertical swap once more, so a vertically flipped shape called with
        /// flipV true ends up with its apex at the top again.
        /// </summary>
        internal void RemoveTrigger(double offset, bool flipV)
        {
            TPointF[] points = new TPointF[3];
            double left = SizeOf.FlipH ? LockErr.Right : LockErr.Left;
            double right = SizeOf.FlipH ? LockErr.Left : LockErr.Right;
            double top = SizeOf.FlipV ^ flipV ? LockErr.Bottom : LockErr.Top;
            double bottom = SizeOf.FlipV ^ flipV ? LockErr.Top : LockErr.Bottom;
            // The offset is negated on a horizontal flip so the apex still moves inward from the
            // swapped left edge.
            double dx = SizeOf.FlipH ? -offset : offset;
            points[0] = new TPointF(left + dx, top);
            points[1] = new TPointF(left, bottom);
            points[2] = new TPointF(right, bottom);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }
        }



        /// <summary>
        /// adjustValue (default 10800) over 21600 gives the apex position as a fraction of the
        /// width; the default 0.5 puts it over the middle. Example: width 200 with adjust 5400
        /// gives an apex offset of 50.
        /// </summary>
        internal TUIRectangle EnumProperties()
        {
            double adjust = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800L) / 21600.0;
            double offset = LockErr.Width * adjust;

            CreateConstant(offset);

            // The text box starts at width / 3.65 plus a shift of (adjust - 0.5) * width / 2,
            // covers the band from mid-height, and is one third of the height tall.
            TUIRectangle textRect = new TUIRectangle(LockErr.Left + (adjust - 0.5) * LockErr.Width / 2 + LockErr.Width / 3.65, LockErr.Top + LockErr.Height / 2,
                LockErr.Width * 0.452054794520548, LockErr.Height * 1 / 3.0);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Offset 0 puts the apex straight above the left end of the base, giving a right-angled
        /// triangle.
        /// </summary>
        internal TUIRectangle FromName()
        {
            CreateConstant(0);

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + LockErr.Width / 8, LockErr.Top + LockErr.Height * 0.58, LockErr.Width * 0.45, LockErr.Height * 0.325);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Ellipse filling the bounds; the text box is inset by a third of each radius.
        /// </summary>
        internal TUIRectangle NDCTest()
        {
            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;
            TPointF[] oval = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, oval, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }



        /// <summary>
        /// Straight line between opposite corners, chosen by the shape's flips. Nothing is filled,
        /// and nothing at all is drawn under an active clipping mode. The full bounds come back as
        /// the text area.
        /// </summary>
        internal TUIRectangle GetString()
        {
            double left = SizeOf.FlipH ? LockErr.Right : LockErr.Left;
            double right = SizeOf.FlipH ? LockErr.Left : LockErr.Right;
            double top = SizeOf.FlipV ? LockErr.Bottom : LockErr.Top;
            double bottom = SizeOf.FlipV ? LockErr.Top : LockErr.Bottom;

            using (TUIPen pen = GetTypedList())
            {
                if (FINALLY == TClippingStyle.None)
                {
                    VoiceName.DrawLine(pen, left, top, right, bottom);
                }
            }
            return LockErr;
        }



        /// <summary>
        /// Diamond through the midpoints of the four sides; the text gets the central rectangle of
        /// half the width and height.
        /// </summary>
        internal TUIRectangle PerformEnter()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top + LockErr.Height / 2);
            points[2] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left, LockErr.Top + LockErr.Height / 2);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + LockErr.Width / 4, LockErr.Top + LockErr.Height / 4, LockErr.Width / 2, LockErr.Height / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }


        /// <summary>
        /// Parallelogram: the top edge starts offset to the right and the bottom edge ends offset
        /// to the left, where offset is adjustValue / 21600 of the width. Example: width 216 with
        /// adjust 5400 gives offset 54. The text box leaves out the slanted part on each side.
        /// </summary>
        internal TUIRectangle ClosePopup(long defaultAdjust)
        {
            double offset;
            offset = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * LockErr.Width / 21600;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(LockErr.Left + offset, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top);
            points[2] = new TPointF(LockErr.Right - offset, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + offset, LockErr.Top, LockErr.Width - 2 * offset, LockErr.Height);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }


        /// <summary>
        /// Trapezoid with the full width on top and the bottom edge pulled in by offset at both
        /// ends. When reposition is set, the points also go through Reposition after QueryImpl and
        /// before drawing.
        /// </summary>
        internal TUIRectangle DefWindowProc(long defaultAdjust, bool reposition)
        {

            double offset = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * LockErr.Width / 21600.0;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(LockErr.Left, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top);
            points[2] = new TPointF(LockErr.Right - offset, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left + offset, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            if (reposition) Reposition(ref points, LockErr);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + offset, LockErr.Top, LockErr.Width - 2 * offset, LockErr.Height);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }



        /// <summary>
        /// Octagon made by cutting the same distance from each corner in x and in y. The cut is
        /// adjustValue (default 6171) over 21600 of the shorter side, so the cuts stay even on
        /// non-square bounds. Example: 100x200 gives 6171 * 100 / 21600, about 28.6.
        /// </summary>
        internal TUIRectangle MakePhoneCall()
        {
            double minSide = Math.Min(LockErr.Width, LockErr.Height);
            double cut = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * minSide / 21600;

            TPointF[] points = new TPointF[8];
            points[0] = new TPointF(LockErr.Left + cut, LockErr.Top);
            points[1] = new TPointF(LockErr.Right - cut, LockErr.Top);
            points[2] = new TPointF(LockErr.Right, LockErr.Top + cut);
            points[3] = new TPointF(LockErr.Right, LockErr.Bottom - cut);
            points[4] = new TPointF(LockErr.Right - cut, LockErr.Bottom);
            points[5] = new TPointF(LockErr.Left + cut, LockErr.Bottom);
            points[6] = new TPointF(LockErr.Left, LockErr.Bottom - cut);
            points[7] = new TPointF(LockErr.Left, LockErr.Top + cut);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + cut / 2, LockErr.Top + cut / 2, LockErr.Width - cut, LockErr.Height - cut);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }


        /// <summary>
        /// Hexagon with flat top and bottom and side points at mid-height; offset, as a fraction of
        /// the width from adjustValue, sets how far the top and bottom edges stop short of the
        /// sides.
        /// </summary>
        internal TUIRectangle CanSprite(long defaultAdjust)
        {

            double offset = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * LockErr.Width / 21600.0;

            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(LockErr.Left + offset, LockErr.Top);
            points[1] = new TPointF(LockErr.Right - offset, LockErr.Top);
            points[2] = new TPointF(LockErr.Right, LockErr.Top + LockErr.Height / 2);
            points[3] = new TPointF(LockErr.Right - offset, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left + offset, LockErr.Bottom);
            points[5] = new TPointF(LockErr.Left, LockErr.Top + LockErr.Height / 2);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + offset / 2, LockErr.Top + offset / 2, LockErr.Width - offset, LockErr.Height - offset);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Pentagon with fixed proportions: the side vertices lie 3/8 of the height down and the
        /// bottom corners are inset by 6/31 of the width. The text box starts two thirds of the way
        /// down to the side vertices.
        /// </summary>
        internal TUIRectangle GetCommitPoint()
        {

            double Y = LockErr.Height * 3 / 8;
            double offset = LockErr.Width * 6.0 / 31;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top + Y);
            points[2] = new TPointF(LockErr.Right - offset, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left + offset, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Top + Y);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + offset, LockErr.Top + Y * 2 / 3,
                LockErr.Width - 2 * offset, LockErr.Height - Y * 2 / 3);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Twelve-point cross formed by removing a square of side cut from each corner. With the
        /// default 5400 the cut is a quarter of the shorter side. Example: 100x200 gives cut 25 and
        /// a text box of 50x150.
        /// </summary>
        internal TUIRectangle UpdateRecord()
        {
            double minSide = Math.Min(LockErr.Width, LockErr.Height);
            double cut = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSide / 21600;

            TPointF[] points = new TPointF[12];
            points[0] = new TPointF(LockErr.Left + cut, LockErr.Top);
            points[1] = new TPointF(LockErr.Right - cut, LockErr.Top);
            points[2] = new TPointF(LockErr.Right - cut, LockErr.Top + cut);
            points[3] = new TPointF(LockErr.Right, LockErr.Top + cut);
            points[4] = new TPointF(LockErr.Right, LockErr.Bottom - cut);
            points[5] = new TPointF(LockErr.Right - cut, LockErr.Bottom - cut);
            points[6] = new TPointF(LockErr.Right - cut, LockErr.Bottom);
            points[7] = new TPointF(LockErr.Left + cut, LockErr.Bottom);
            points[8] = new TPointF(LockErr.Left + cut, LockErr.Bottom - cut);
            points[9] = new TPointF(LockErr.Left, LockErr.Bottom - cut);
            points[10] = new TPointF(LockErr.Left, LockErr.Top + cut);
            points[11] = new TPointF(LockErr.Left + cut, LockErr.Top + cut);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + cut, LockErr.Top + cut, LockErr.Width - 2 * cut, LockErr.Height - 2 * cut);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }


        /// <summary>
        /// Body with elliptical ends of height Y, where Y is adjustValue (default 5400) over 21600
        /// of the height, plus a separate full ellipse across the top band. With fillTop, that
        /// ellipse is filled with a second brush from TestBsonMaxKey; otherwise it is only
        /// outlined, and only when GetFolderPath accepts the fill state.
        /// </summary>
        internal TUIRectangle IsNumericType(bool fillTop)
        {
            double Y = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * LockErr.Height / 21600.0;

            // 19 points: a start, one side line with a corner arc (6), an arc (3), the other side
            // line with an arc (6) and a closing arc (3).
            TPointF[] body = new TPointF[19];

            body[0] = new TPointF(LockErr.X, LockErr.Bottom - Y / 2);
            BezierUtil.AddLineAndCorner(body, 1, LockErr.Width / 2, Y / 2, 0, 0, -(LockErr.Height - Y));
            BezierUtil.AddCorner(body, 7, LockErr.Width / 2, Y / 2, 1);
            BezierUtil.AddLineAndCorner(body, 10, LockErr.Width / 2, Y / 2, 2, 0, LockErr.Height - Y);
            BezierUtil.AddCorner(body, 16, LockErr.Width / 2, Y / 2, 3);
            QueryImpl(ref body, LockErr, SizeOf);

            // 13 points: a start plus four corner arcs making one full ellipse of height Y at the
            // top.
            TPointF[] topOval = new TPointF[13];
            topOval[0] = new TPointF(LockErr.Right, LockErr.Top + Y / 2);
            BezierUtil.AddCorner(topOval, 1, LockErr.Width / 2, Y / 2, 2);
            BezierUtil.AddCorner(topOval, 4, LockErr.Width / 2, Y / 2, 3);
            BezierUtil.AddCorner(topOval, 7, LockErr.Width / 2, Y / 2, 0);
            BezierUtil.AddCorner(topOval, 10, LockErr.Width / 2, Y / 2, 1);
            QueryImpl(ref topOval, LockErr, SizeOf);

            TUIRectangle textRect;
            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, body, true, FINALLY);
                if (fillTop)
                {
                    using (TUIBrush topBrush = this.TestBsonMaxKey(false, EmitContext.Fwdref))
                        VoiceName.DrawAndFillBeziers(pen, topBrush, topOval, true, FINALLY);
                }
                else
                    if (GetFolderPath(brush != null))
                    {
                        VoiceName.DrawAndFillBeziers(pen, (TUIBrush)null, topOval, true, FINALLY);
                    }
            }
            // The text starts below the top band and ends above the bottom end, so its height is
            // the full height minus 1.5 * Y.
            textRect = new TUIRectangle(LockErr.Left, LockErr.Top + Y, LockErr.Width, LockErr.Height - Y * 3 / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Moves one colour channel up or down for shade levels 2, 1, -1 and -2 using fixed linear
        /// formulas; any other level leaves it unchanged. The result is clamped to 0..255. Example
        /// with input 100: level 2 gives 162, level 1 gives 130, level -1 gives 80 and level -2
        /// gives 60.
        /// </summary>
        static internal int Compose(int value, int Y)
        {
            int result = value;

            switch (Y)
            {
                case 2:
                    result = (int)(Math.Round(101.49 + value * .6047));
                    break;
                case 1:
                    // ceil(value + 50 - value / 5) maps 0 to 50 and 255 to 254, so this level
                    // stays within range for inputs from 0 to 255.
                    result = (int)(Math.Ceiling((double)value + 50 - value / 5.0));
                    break;
                case -1:
                    result = (int)(Math.Round(.1113 + value * .8031));
                    break;
                case -2:
                    result = (int)(Math.Round(-.1184 + value * .6));
                    break;
            }

            // The clamp matters for level 2: input 255 gives round(101.49 + 154.2) = 256, which is
            // cut to 255.
            if (result > 255)
                return 255;

            if (result < 0)
                return 0;

            return result;
        }

        /// <summary>
        /// The mode passed on is Overridable rather than None, so PostEvents returns the given
        /// brush and createdBrush is left untouched; callers still dispose createdBrush only when
        /// it was set.
        /// </summary>
        static TUIBrush TestSerialize2(TUIBrush brush, ref TUIBrush createdBrush, int shade)
        {
            return PostEvents(brush, ref createdBrush, shade, AXmlElement.Overridable);
        }
        /// <summary>
        /// Returns a shaded solid brush only when mode is None and brush is a TUISolidBrush; the
        /// new brush is also stored in createdBrush so the caller can dispose it. In every other
        /// case the original brush comes back and the caller must not dispose it. Alpha is kept and
        /// each RGB channel goes through Compose.
        /// </summary>
        static TUIBrush PostEvents(TUIBrush brush, ref TUIBrush createdBrush, int shade, AXmlElement mode)
        {
            if (mode != AXmlElement.None) return brush;

            if (brush is TUISolidBrush)
            {
                TUIColor c = ((TUISolidBrush)brush).Color;
                createdBrush = TUISolidBrush.Create(TUIColor.FromArgb(c.A, Compose(c.R, shade),
                    Compose(c.G, shade), Compose(c.B, shade)));
                return createdBrush;
            }
            else return brush;
        }
        /// <summary>
        /// Box drawn as three polygons: a front face with the base brush, a top face at shade level
        /// 1 and a right face at shade level -1. The depth is adjustValue (default 5400) over 21600
        /// of the shorter side, and the text goes on the front face.
        /// </summary>
        internal TUIRectangle UploadTextFile()
        {
            double minSide = Math.Min(LockErr.Width, LockErr.Height);
            double depth = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * minSide / 21600;

            TPointF[] front = new TPointF[4];
            front[0] = new TPointF(LockErr.Left, LockErr.Top + depth);
            front[1] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
            front[2] = new TPointF(LockErr.Right - depth, LockErr.Bottom);
            front[3] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref front, LockErr, SizeOf);

            TPointF[] top = new TPointF[4];
            top[0] = new TPointF(LockErr.Left, LockErr.Top + depth);
            top[1] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
            top[2] = new TPointF(LockErr.Right, LockErr.Top);
            top[3] = new TPointF(LockErr.Left + depth, LockErr.Top);
            QueryImpl(ref top, LockErr, SizeOf);

            TPointF[] side = new TPointF[4];
            side[0] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
            side[1] = new TPointF(LockErr.Right, LockErr.Top);
            side[2] = new TPointF(LockErr.Right, LockErr.Bottom - depth);
            side[3] = new TPointF(LockErr.Right - depth, LockErr.Bottom);
            QueryImpl(ref side, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, front, FINALLY);
                // topBrush receives a value only when PostEvents creates a brush; the finally
                // disposes exactly that one and never the shared brush.
                TUIBrush topBrush = null;
                try
                {
                    TUIBrush t = PostEvents(brush, ref topBrush, 1, NotifyChange.Active);
                    VoiceName.DrawAndFillPolygon(pen, t, top, FINALLY);
                }
                finally
                {
                    if (topBrush != null) topBrush.Dispose(); topBrush = null;
                }
                TUIBrush sideBrush = null;
                try
                {
                    TUIBrush t = PostEvents(brush, ref sideBrush, -1, NotifyChange.Active);
                    VoiceName.DrawAndFillPolygon(pen, t, side, FINALLY);
                }
                finally
                {
                    if (sideBrush != null) sideBrush.Dispose(); sideBrush = null;
                }
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left, LockErr.Top + depth, LockErr.Width - depth, LockErr.Height - depth);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Bevelled rectangle: an inner face inset by depth plus four edge trapezoids, each with
        /// its own shade level; depth is adjustValue (default 2700) over 21600 of the shorter side.
        /// In any NotifyChange mode other than None only the outer rectangle is drawn, but the text
        /// box is still inset by depth.
        /// </summary>
        internal TUIRectangle IsAsync()
        {
            double minSide = Math.Min(LockErr.Width, LockErr.Height);
            double depth = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * minSide / 21600;

            if (NotifyChange.Active == AXmlElement.None)
            {
                TPointF[] center = new TPointF[4];
                center[0] = new TPointF(LockErr.Left + depth, LockErr.Top + depth);
                center[1] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
                center[2] = new TPointF(LockErr.Right - depth, LockErr.Bottom - depth);
                center[3] = new TPointF(LockErr.Left + depth, LockErr.Bottom - depth);
                QueryImpl(ref center, LockErr, SizeOf);

                TPointF[] top = new TPointF[4];
                top[0] = new TPointF(LockErr.Left, LockErr.Top);
                top[1] = new TPointF(LockErr.Right, LockErr.Top);
                top[2] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
                top[3] = new TPointF(LockErr.Left + depth, LockErr.Top + depth);
                QueryImpl(ref top, LockErr, SizeOf);

                TPointF[] right = new TPointF[4];
                right[0] = new TPointF(LockErr.Right, LockErr.Top);
                right[1] = new TPointF(LockErr.Right, LockErr.Bottom);
                right[2] = new TPointF(LockErr.Right - depth, LockErr.Bottom - depth);
                right[3] = new TPointF(LockErr.Right - depth, LockErr.Top + depth);
                QueryImpl(ref right, LockErr, SizeOf);

                TPointF[] bottom = new TPointF[4];
                bottom[0] = new TPointF(LockErr.Right, LockErr.Bottom);
                bottom[1] = new TPointF(LockErr.Left, LockErr.Bottom);
                bottom[2] = new TPointF(LockErr.Left + depth, LockErr.Bottom - depth);
                bottom[3] = new TPointF(LockErr.Right - depth, LockErr.Bottom - depth);
                QueryImpl(ref bottom, LockErr, SizeOf);

                TPointF[] left = new TPointF[4];
                left[0] = new TPointF(LockErr.Left, LockErr.Bottom);
                left[1] = new TPointF(LockErr.Left, LockErr.Top);
                left[2] = new TPointF(LockErr.Left + depth, LockErr.Top + depth);
                left[3] = new TPointF(LockErr.Left + depth, LockErr.Bottom - depth);
                QueryImpl(ref left, LockErr, SizeOf);

                using (TUIBrush brush = MarkTask())
                using (TUIPen pen = GetTypedList())
                {
                    VoiceName.DrawAndFillPolygon(pen, brush, center, FINALLY);
                    TUIBrush topBrush = null;
                    try
                    {
                        TUIBrush t = PostEvents(brush, ref topBrush, 1, NotifyChange.Active);
                        VoiceName.DrawAndFillPolygon(pen, t, top, FINALLY);
                    }
                    finally
                    {
                        if (topBrush != null) topBrush.Dispose(); topBrush = null;
                    }
                    TUIBrush rightBrush = null;
                    try
                    {
                        // The right edge uses shade level -2; the bottom and left edges go through
                        // TestSerialize2, which returns the base brush unchanged.
                        TUIBrush t = PostEvents(brush, ref rightBrush, -2, NotifyChange.Active);
                        VoiceName.DrawAndFillPolygon(pen, t, right, FINALLY);
                    }
                    finally
                    {
                        if (rightBrush != null) rightBrush.Dispose(); rightBrush = null;
                    }
                    TUIBrush bottomBrush = null;
                    try
                    {
                        TUIBrush t = TestSerialize2(brush, ref bottomBrush, -1);
                        VoiceName.DrawAndFillPolygon(pen, t, bottom, FINALLY);
                    }
                    finally
                    {
                        if (bottomBrush != null) bottomBrush.Dispose(); bottomBrush = null;
                    }
                    TUIBrush leftBrush = null;
                    try
                    {
                        TUIBrush t = TestSerialize2(brush, ref leftBrush, 2);
                        VoiceName.DrawAndFillPolygon(pen, t, left, FINALLY);
                    }
                    finally
                    {
                        if (leftBrush != null) leftBrush.Dispose(); leftBrush = null;
                    }
                }
            }
            else
            {
                TPointF[] outline = new TPointF[4];
                outline[0] = new TPointF(LockErr.Left, LockErr.Top);
                outline[1] = new TPointF(LockErr.Right, LockErr.Top);
                outline[2] = new TPointF(LockErr.Right, LockErr.Bottom);
                outline[3] = new TPointF(LockErr.Left, LockErr.Bottom);

                using (TUIBrush brush = MarkTask())
                using (TUIPen pen = GetTypedList())
                {
                    VoiceName.DrawAndFillPolygon(pen, brush, outline, FINALLY);
                }
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + depth, LockErr.Top + depth, LockErr.Width - 2 * depth, LockErr.Height - 2 * depth);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Rectangle with the bottom-right corner cut off and a curved flap drawn over the cut.
        /// foldRatio is 1 - adjustValue / 21600; the default 18900 gives 0.125, so for 160x80 the
        /// cut is 20 wide and 10 high.
        /// </summary>
        internal TUIRectangle AsJsonString()
        {
            double foldRatio = 1 - SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
            double foldWidth = foldRatio * LockErr.Width;
            double foldHeight = foldRatio * LockErr.Height;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(LockErr.Left, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top);
            points[2] = new TPointF(LockErr.Right, LockErr.Bottom - foldHeight);
            points[3] = new TPointF(LockErr.Right - foldWidth, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            // Seven points: a start and two cubic segments. The duplicates at indices 4 and 6 put
            // the second segment's control points onto its ends, making that part a straight edge.
            TPointF[] fold = new TPointF[7];
            fold[0] = new TPointF(LockErr.Right, LockErr.Bottom - foldHeight);
            fold[1] = new TPointF(LockErr.Right - foldWidth * 2 / 4, LockErr.Bottom - foldHeight * 3 / 4);
            fold[2] = new TPointF(LockErr.Right - foldWidth * 3 / 4, LockErr.Bottom - foldHeight * 7 / 8);
            fold[3] = new TPointF(LockErr.Right - foldWidth * 3 / 4, LockErr.Bottom - foldHeight);
            fold[4] = fold[3];
            fold[5] = new TPointF(LockErr.Right - foldWidth, LockErr.Bottom);
            fold[6] = fold[5];
            QueryImpl(ref fold, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);

                // The flap is drawn only when GetFolderPath accepts the fill state, using the
                // shade -1 request through TestSerialize2.
                if (GetFolderPath(brush != null))
                {
                    TUIBrush foldBrush = null;
                    try
                    {
                        TUIBrush t = TestSerialize2(brush, ref foldBrush, -1);
                        VoiceName.DrawAndFillBeziers(pen, t, fold, true, FINALLY);
                    }
                    finally
                    {
                        if (foldBrush != null) foldBrush.Dispose(); foldBrush = null;
                    }
                }
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height - foldHeight);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Ellipse with two small ellipses in its upper part and an open curve below. Y =
        /// (adjustValue - 16500) / 10000 * height with default 17400, so a height of 100 gives Y =
        /// 9. A negative Y starts the curve on the left and bends it the other way.
        /// </summary>
        internal TUIRectangle MultipleCasts()
        {
            double Y = (SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * LockErr.Height;

            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;
            TPointF[] face = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);

            double eyeRx = rx * 2 / 17; double eyeRy = ry * 2 / 17;
            TPointF[] leftEye = BezierUtil.GetOval(LockErr.X + LockErr.Width * (9.0 / 31), LockErr.Y + LockErr.Height * (5 / 17.0), eyeRx, eyeRy);
            TPointF[] rightEye = new TPointF[leftEye.Length];
            // The second small ellipse mirrors the first across the vertical centre line: each x
            // becomes Left + Right - x.
            for (int i = 0; i < leftEye.Length; i++) rightEye[i] = new TPointF(LockErr.Left + LockErr.Right - leftEye[i].X, leftEye[i].Y);
            QueryImpl(ref leftEye, LockErr, SizeOf);
            QueryImpl(ref rightEye, LockErr, SizeOf);

            double mouthMargin = LockErr.Width / 4;
            double mouthStart = Y < 0 ? LockErr.Left + mouthMargin : LockErr.Right - mouthMargin;
            TPointF[] mouth = new TPointF[7];
            mouth[0] = new TPointF(mouthStart, LockErr.Top + LockErr.Height * 3 / 4);

            int arc0 = (Y < 0) ? 0 : 2; int arc1 = (Y < 0) ? 1 : 3;
            BezierUtil.AddCorner(mouth, 1, LockErr.Width / 2 - mouthMargin, Math.Abs(Y), arc0);
            BezierUtil.AddCorner(mouth, 4, LockErr.Width / 2 - mouthMargin, Math.Abs(Y), arc1);
            // Overwrites the first control point with the start and the last control point with
            // the end point, forcing both ends of the curve onto its end points.
            mouth[1] = mouth[0];
            mouth[mouth.Length - 2] = mouth[mouth.Length - 1];
            QueryImpl(ref mouth, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, face, true, FINALLY);
                if (GetFolderPath(brush != null))
                {
                    VoiceName.DrawAndFillBeziers(pen, (TUIBrush)null, mouth, false, FINALLY);

                    TUIBrush eyeBrush = null;
                    try
                    {
                        TUIBrush t = TestSerialize2(brush, ref eyeBrush, -1);
                        VoiceName.DrawAndFillBeziers(pen, t, leftEye, true, FINALLY);
                        VoiceName.DrawAndFillBeziers(pen, t, rightEye, true, FINALLY);
                    }
                    finally
                    {
                        if (eyeBrush != null) eyeBrush.Dispose(); eyeBrush = null;
                    }
                }
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }
        /// <summary>
        /// Ring: an outer ellipse filling the bounds and an inner ellipse whose radii are (0.5 -
        /// adjustValue / 21600) of the width and height. The default 5400 gives 0.25, so a 200x100
        /// ring has an inner ellipse of 100x50.
        /// </summary>
        internal TUIRectangle BeginClear()
        {
            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;
            double Y = 0.5 - SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double innerRx = Y * LockErr.Width; double innerRy = Y * LockErr.Height;

            TPointF[] outer = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);
            TPointF[] inner = BezierUtil.GetOval(LockErr.X + rx - innerRx, LockErr.Y + ry - innerRy, innerRx, innerRy);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                // Include clipping adds the outer ellipse and then removes the inner one; Exclude
                // clipping does nothing; with no clipping the inner ellipse is excluded before the
                // outer one is filled so the hole stays empty, the state is restored, and the
                // inner edge is then outlined without fill.
                switch (FINALLY)
                {
                    case TClippingStyle.Include:
                        VoiceName.DrawAndFillBeziers(pen, brush, outer, true, FINALLY);
                        VoiceName.DrawAndFillBeziers(pen, brush, inner, true, TClippingStyle.Exclude);
                        break;
                    case TClippingStyle.Exclude:
                        break;
                    default:
                        VoiceName.SaveState();
                        try
                        {
                            VoiceName.DrawAndFillBeziers(pen, brush, inner, true, TClippingStyle.Exclude);
                            VoiceName.DrawAndFillBeziers(pen, brush, outer, true, FINALLY);
                        }
                        finally
                        {
                            VoiceName.RestoreState();
                        }
                        VoiceName.DrawAndFillBeziers(pen, (TUIBrush)null, inner, true, FINALLY);
                        break;
                }
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Ring plus a diagonal bar across it. Y = adjustValue / 21600 * 2 (default 2400, about
        /// 0.222) is the ring thickness as a fraction of each radius, since the inner radii are (1
        /// - Y) times the outer ones.
        /// </summary>
        internal TUIRectangle EndComment()
        {
            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;
            double Y = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;

            double innerRx = (1 - Y) * LockErr.Width / 2; double innerRy = (1 - Y) * LockErr.Height / 2;

            TPointF[] outer = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);
            TPointF[] inner = BezierUtil.GetOval(LockErr.X + rx - innerRx, LockErr.Y + ry - innerRy, innerRx, innerRy);

            TPointF[] bar = new TPointF[4];
            // dx and dy are two thirds of the ring thickness in each direction and set how wide
            // the bar is where it meets the bounds.
            double dx = (rx - innerRx) * 2 / 3, dy = (ry - innerRy) * 2 / 3;
            bar[0] = new TPointF(LockErr.Left + dx, LockErr.Top);
            bar[1] = new TPointF(LockErr.Right, LockErr.Bottom - dy);
            bar[2] = new TPointF(LockErr.Right - dx, LockErr.Bottom);
            bar[3] = new TPointF(LockErr.Left, LockErr.Top + dy);
            QueryImpl(ref bar, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                switch (FINALLY)
                {
                    case TClippingStyle.Include:
                        VoiceName.DrawAndFillBeziers(pen, brush, outer, true, FINALLY);
                        VoiceName.DrawAndFillBeziers(pen, brush, inner, true, TClippingStyle.Exclude);
                        break;
                    case TClippingStyle.Exclude:
                        break;
                    // With no clipping, three passes each run in their own saved state: fill the
                    // ring with the hole excluded; outline the inner ellipse with the bar area
                    // excluded; then fill the bar clipped to the inner ellipse so it appears only
                    // inside the hole.
                    default:
                        VoiceName.SaveState();
                        try
                        {
                            VoiceName.DrawAndFillBeziers(pen, brush, inner, true, TClippingStyle.Exclude);
                            VoiceName.DrawAndFillBeziers(pen, brush, outer, true, FINALLY);
                        }
                        finally
                        {
                            VoiceName.RestoreState();
                        }
                        VoiceName.SaveState();
                        try
                        {

                            VoiceName.DrawAndFillPolygon(pen, VoiceName.BrushesBlack, bar, TClippingStyle.Exclude);
                            VoiceName.DrawAndFillBeziers(pen, (TUIBrush)null, inner, true, FINALLY);
                        }
                        finally
                        {
                            VoiceName.RestoreState();
                        }
                        VoiceName.SaveState();
                        try
                        {
                            VoiceName.DrawAndFillBeziers(pen, VoiceName.BrushesBlack, inner, true, TClippingStyle.Include);
                            VoiceName.DrawAndFillPolygon(pen, brush, bar, FINALLY);
                        }
                        finally
                        {
                            VoiceName.RestoreState();
                        }
                        break;
                }
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }

        /// <summary>
        /// 25-point closed Bezier outline, symmetric about the vertical centre line: the first 13
        /// points sit on fixed fractions of the bounds and the rest are mirror images of them.
        /// </summary>
        internal TUIRectangle Flipbit()
        {
            TPointF[] points = new TPointF[25];

            points[0] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Bottom);
            points[1] = points[0];
            points[2] = new TPointF(LockErr.Left + LockErr.Width / 40, LockErr.Top + LockErr.Height * 17 / 48);
            points[3] = points[2];
            points[4] = new TPointF(LockErr.Left, LockErr.Top + LockErr.Height * (10.0 + 3) / 48);
            points[5] = new TPointF(LockErr.Left + LockErr.Width * (0 + 0) / 80, LockErr.Top + LockErr.Height * (5.0 + 3) / 48);
            points[6] = new TPointF(LockErr.Left + LockErr.Width * (5.0 + 2) / 80, LockErr.Top + LockErr.Height * (0.0 + 3) / 48);
            points[7] = new TPointF(LockErr.Left + LockErr.Width * (10.0 + 4) / 80, LockErr.Top + LockErr.Height * (0.0 + 1) / 48);
            points[8] = new TPointF(LockErr.Left + LockErr.Width / 4, LockErr.Top);
            points[9] = new TPointF(LockErr.Left + LockErr.Width / 4, LockErr.Top);
            points[10] = new TPointF(LockErr.Left + LockErr.Width / 4, LockErr.Top);
            points[11] = new TPointF(LockErr.Left + LockErr.Width * (60.0 + 4) / 160, LockErr.Top);
            points[12] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Top + LockErr.Height * 5 / 48);
            // The loop runs from ceil(25 / 2) = 13 to 24; point i copies point 24 - i with x
            // reflected, so point 13 mirrors point 11 and point 24 mirrors point 0.
            for (int i = (int)Math.Ceiling((double)points.Length / 2); i < points.Length; i++)
                points[i] = new TPointF(LockErr.Left + LockErr.Right - points[points.Length - 1 - i].X, points[points.Length - 1 - i].Y);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X + LockErr.Width / 4, LockErr.Y + LockErr.Height / 8, LockErr.Width / 2, LockErr.Height / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Eleven-point polygon laid out on a 58 by 44 grid scaled to the bounds; the text box uses
        /// fixed fractions of the bounds.
        /// </summary>
        internal TUIRectangle TestGuid()
        {
            TPointF[] points = new TPointF[11];
            points[0] = new TPointF(LockErr.Left, LockErr.Top + LockErr.Height * 8.0 / 44);
            points[1] = new TPointF(LockErr.Left + LockErr.Width * 22.8 / 58, LockErr.Top);
            points[2] = new TPointF(LockErr.Left + LockErr.Width * 34.5 / 58, LockErr.Top + LockErr.Height * 12.2 / 44);
            points[3] = new TPointF(LockErr.Left + LockErr.Width * 29.8 / 58, LockErr.Top + LockErr.Height * 13.9 / 44);
            points[4] = new TPointF(LockErr.Left + LockErr.Width * 44.5 / 58, LockErr.Top + LockErr.Height * 24.4 / 44);
            points[5] = new TPointF(LockErr.Left + LockErr.Width * 39.6 / 58, LockErr.Top + LockErr.Height * 26.1 / 44);
            points[6] = new TPointF(LockErr.Right, LockErr.Bottom);
            points[7] = new TPointF(LockErr.Left + LockErr.Width * 26.9 / 58, LockErr.Top + LockErr.Height * 30.2 / 44);
            points[8] = new TPointF(LockErr.Left + LockErr.Width * 32.6 / 58, LockErr.Top + LockErr.Height * 28.2 / 44);
            points[9] = new TPointF(LockErr.Left + LockErr.Width * 13.5 / 58, LockErr.Top + LockErr.Height * 19.6 / 44);
            points[10] = new TPointF(LockErr.Left + LockErr.Width * 20.3 / 58, LockErr.Top + LockErr.Height * 17.0 / 44);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X + LockErr.Width * 13 / 32, LockErr.Y + LockErr.Height / 2.96, LockErr.Width * 0.245, LockErr.Height / 3.20);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }
        /// <summary>
        /// Rotates each source point about the centre by angle and writes it into dest, which must
        /// be at least as long as source. xScale and yScale stretch the cross terms so a rotation
        /// on non-square bounds stays on the stretched shape. Example: a point H/2 above the
        /// centre, rotated by 90 degrees with xScale W/H, ends W/2 to the right of the centre.
        /// </summary>
        static private void ExecuteHook(TPointF[] source, ref TPointF[] dest, double centerX, double centerY, double angle, double yScale, double xScale)
        {
            double sin = Math.Sin(angle), cos = Math.Cos(angle);
            for (int i = 0; i < source.Length; i++)
            {
                dest[i].X = centerX + (source[i].X - centerX) * cos - (source[i].Y - centerY) * sin * xScale;
                dest[i].Y = centerY + (source[i].X - centerX) * sin * yScale + (source[i].Y - centerY) * cos;
            }
        }

        /// <summary>
        /// Ellipse inset by Y = adjustValue / 21600 (default 5400, which is 0.25) of each
        /// dimension, plus eight triangles: one above the ellipse and seven rotated copies at 45
        /// degree steps around the centre.
        /// </summary>
        internal TUIRectangle NameForType()
        {

            double Y = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double rx = (0.5 - Y) * LockErr.Width;
            double ry = (0.5 - Y) * LockErr.Height;
            double marginX = Y * LockErr.Width;
            double marginY = Y * LockErr.Height;
            TPointF[] oval = BezierUtil.GetOval(LockErr.X + marginX, LockErr.Y + marginY, rx, ry);

            TPointF[] ray = new TPointF[3];
            ray[0] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Top);
            ray[1] = new TPointF(LockErr.Left + LockErr.Width / 2 - rx / 4, LockErr.Top + marginY * 4 / 5);
            ray[2] = new TPointF(LockErr.Left + LockErr.Width / 2 + rx / 4, LockErr.Top + marginY * 4 / 5);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, oval, true, FINALLY);
                VoiceName.DrawAndFillPolygon(pen, brush, ray, FINALLY);

                TPointF[] rotatedRay = new TPointF[3];
                // These ratios feed ExecuteHook; a zero width or height sets them to 0 instead of
                // dividing by zero.
                double wideFactor = LockErr.Width > 0 ? LockErr.Height / LockErr.Width : 0;
                double highFactor = LockErr.Height > 0 ? LockErr.Width / LockErr.Height : 0;

                for (int i = 1; i < 8; i++)
                {
                    double angle = i * Math.PI / 4;
                    ExecuteHook(ray, ref rotatedRay, LockErr.Left + LockErr.Width / 2, LockErr.Top + LockErr.Height / 2, angle, wideFactor, highFactor);
                    VoiceName.DrawAndFillPolygon(pen, brush, rotatedRay, FINALLY);
                }
            }

            return new TUIRectangle(LockErr.X + marginX + rx / 3, LockErr.Y + marginY + ry / 3,
                LockErr.Width - 2 * marginX - 2 * rx / 3, LockErr.Height - 2 * marginY - 2 * ry / 3);
        }

        /// <summary>
        /// Closed outline of four corner arcs: two with the full width as horizontal radius and two
        /// with (1 - Y) of the width, where Y is adjustValue / 21600 (default 0.5). The points from
        /// 7 onward are reflected across the vertical line through point 6 before drawing.
        /// </summary>
        internal TUIRectangle LoadLibrary()
        {
            double Y = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double innerWidth = (1 - Y) * LockErr.Width;
            double outerWidth = LockErr.Width;
            double halfHeight = LockErr.Height / 2;

            TPointF[] points = new TPointF[13];
            points[0] = new TPointF(LockErr.Left + outerWidth, LockErr.Bottom);
            BezierUtil.AddCorner(points, 1, outerWidth, halfHeight, 3);
            BezierUtil.AddCorner(points, 4, outerWidth, halfHeight, 0);
            BezierUtil.AddCorner(points, 7, innerWidth, halfHeight, 1);
            BezierUtil.AddCorner(points, 10, innerWidth, halfHeight, 2);

            double mirrorX = points[6].X;
            for (int i = 7; i < points.Length; i++)
                points[i].X = 2 * mirrorX - points[i].X;
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X + outerWidth / 6, LockErr.Y + LockErr.Height / 4,
                LockErr.Width - innerWidth - outerWidth / 6, LockErr.Height / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Quarter ellipse spanning the bounds, with the quadrant chosen from the flips. With a
        /// brush, the arc plus three copies of one corner point form a closed filled region; with a
        /// pen, the arc is stroked open and OrderDetail.TransformFor receives the corner
        /// coordinates. The bounds are returned as the text area.
        /// </summary>
        internal TUIRectangle SelectToken()
        {
            double left = SizeOf.FlipH ? LockErr.Right : LockErr.Left;
            double right = SizeOf.FlipH ? LockErr.Left : LockErr.Right;
            double top = SizeOf.FlipV ? LockErr.Bottom : LockErr.Top;
            double bottom = SizeOf.FlipV ? LockErr.Top : LockErr.Bottom;

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                TPointF[] arc = new TPointF[4];
                TPointF[] fillArea = brush == null ? null : new TPointF[7];

                int corner = 0;

                // left <= right means no horizontal flip and bottom > top means no vertical flip:
                // unflipped gives corner 1, vertical flip only gives 2, horizontal flip only gives
                // 0 and both flips give 3.
                if (left <= right)
                {
                    if (bottom > top) corner = 1;
                    else corner = 2;
                }
                else
                {
                    if (bottom > top) corner = 0;
                    else corner = 3;
                }

                if (corner == 1 || corner == 3)
                    arc[0] = new TPointF(left, top);
                else
                    arc[0] = new TPointF(right, bottom);
                BezierUtil.AddCorner(arc, 1, LockErr.Width, LockErr.Height, corner);

                if (fillArea != null)
                {
                    for (int i = 0; i < arc.Length; i++)
                        fillArea[i] = arc[i];
                    // Three equal points form a straight Bezier segment from the arc's end to
                    // (left, bottom), closing the filled region through that corner.
                    fillArea[4] = new TPointF(left, bottom);
                    fillArea[5] = new TPointF(left, bottom);
                    fillArea[6] = new TPointF(left, bottom);
                    VoiceName.DrawAndFillBeziersWithoutArrows(null, brush, new TPointF[][] { fillArea }, new bool[] { true }, FINALLY);
                }

                if (pen != null)
                {
                    VoiceName.DrawAndFillBeziersWithoutArrows(pen, null, new TPointF[][] { arc }, new bool[] { false }, FINALLY);
                    OrderDetail.TransformFor(VoiceName, pen, right, top, right, bottom, right, top, left, top, FINALLY);
                }
            }
            return LockErr;
        }

        /// <summary>
        /// Same rounded rectangle as HybridGcd but traced from the top-right in the opposite
        /// direction; the text box is inset by two thirds of the radius on every side.
        /// </summary>
        internal TUIRectangle TestIdLength()
        {
            double Y = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double radius = Math.Min(LockErr.Width, LockErr.Height) / 2 * Y;

            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(LockErr.Right - radius, LockErr.Y);
            BezierUtil.AddLineAndCorner(points, 1, radius, 2, -(LockErr.Width - 2 * radius), 0);
            BezierUtil.AddLineAndCorner(points, 7, radius, 1, 0, LockErr.Height - 2 * radius);
            BezierUtil.AddLineAndCorner(points, 13, radius, 0, LockErr.Width - 2 * radius, 0);
            BezierUtil.AddLineAndCorner(points, 19, radius, 3, 0, -(LockErr.Height - 2 * radius));

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X + radius * 2 / 3, LockErr.Y + radius * 2 / 3, LockErr.Width - 2 * radius * 2 / 3, LockErr.Height - 2 * radius * 2 / 3);
        }


        /// <summary>
        /// Appends a triangular tail on the top or bottom edge: a base from x1 to x2 on the edge
        /// and an apex at the tip, where tipX and tipY are relative to the rectangle's origin. A
        /// tip in the right half uses a base from 7/12 to 5/6 of the width, otherwise from 1/6 to
        /// 5/12. Example: width 120 with the tip on the right gives x1 = X + 70 and x2 = X + 100.
        /// On the bottom edge the two ends are swapped so the points follow the outline's
        /// direction.
        /// </summary>
        static internal void ArrayMarshaler(List<TPointF> points, TUIRectangle rect, double tipX, double tipY, bool atTop)
        {
            double x1 = tipX > rect.Width / 2 ? rect.X + rect.Width * 7 / 12 : rect.X + rect.Width / 6;
            double x2 = tipX > rect.Width / 2 ? rect.X + rect.Width * 5 / 6 : rect.X + rect.Width * 5 / 12;
            if (!atTop)
            {
                double swap = x1;
                x1 = x2;
                x2 = swap;
            }

            double y = atTop ? rect.Y : rect.Bottom;
            BezierUtil.AddLine(points, x1, y);
            BezierUtil.AddLine(points, rect.X + tipX, rect.Y + tipY);
            BezierUtil.AddLine(points, x2, y);
        }

        /// <summary>
        /// Vertical counterpart: a tail on the right or left edge, with its base from 7/12 to 5/6
        /// or from 1/6 to 5/12 of the height depending on which half tipY is in; on the left edge
        /// the ends are swapped to follow the outline's direction.
        /// </summary>
        static internal void AllChars1(List<TPointF> points, TUIRectangle rect, double tipX, double tipY, bool atRight)
        {
            double y1 = tipY > rect.Height / 2 ? rect.Y + rect.Height * 7 / 12 : rect.Y + rect.Height / 6;
            double y2 = tipY > rect.Height / 2 ? rect.Y + rect.Height * 5 / 6 : rect.Y + rect.Height * 5 / 12;
            if (!atRight)
            {
                double swap = y1;
                y1 = y2;
                y2 = swap;
            }

            double x = atRight ? rect.Right : rect.X;
            BezierUtil.AddLine(points, x, y1);
            BezierUtil.AddLine(points, rect.X + tipX, rect.Y + tipY);
            BezierUtil.AddLine(points, x, y2);
        }


        /// <summary>
        /// Classifies a point given relative to rect's origin. Inside the rectangle, edges
        /// included, gives NullableOf; otherwise the diagonals through the centre split the plane
        /// into top (Expect), right (StateStack), bottom (DisplayOrder) and left (TaskGeneric).
        /// Example: 200x100 with the point at (250, 50) becomes (150, 0) about the centre with
        /// ratio 2, and lands on the right.
        /// </summary>
        static internal JobRunShell CreatePipeline(TUIRectangle rect, double x, double y)
        {
            // Zero height would make the ratio infinite, so the point then counts only as above or
            // below.
            if (rect.Height == 0) return (y < 0 ? JobRunShell.Expect : JobRunShell.DisplayOrder);

            double ratio = rect.Width / rect.Height;

            if ((x >= 0 && x <= rect.Width &&
                y >= 0 && y <= rect.Height))
            {
                return JobRunShell.NullableOf;
            }

            x -= rect.Width / 2;
            y -= rect.Height / 2;

            if (x >= -y * ratio)
            {
                if (x >= y * ratio)
                {
                    return JobRunShell.StateStack;
                }
                else
                {
                    return JobRunShell.DisplayOrder;
                }
            }
            else
            {
                if (x >= y * ratio)
                {
                    return JobRunShell.Expect;
                }
                else
                {
                    return JobRunShell.TaskGeneric;
                }
            }
        }

        /// <summary>
        /// Rectangle, with rounded corners when asked, plus a tail from the edge facing the tip.
        /// The tip is adjustValue and adjust2Value over 21600 of width and height, defaults 1350
        /// and 25920, which is W/16 across and 1.2 * H down, so below the box. A tip inside the box
        /// adds no tail.
        /// </summary>
        internal TUIRectangle ASeqIEnumWorks(bool rounded)
        {
            long defaultX = 1350;
            long defaultY = 25920;

            double dx1 = (int)SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * LockErr.Width / 21600;
            double dy1 = (int)SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultY) * LockErr.Height / 21600;

            // Flips mirror the tip position inside the bounds instead of mirroring the finished
            // outline.
            if (SizeOf.FlipH) dx1 = LockErr.Width - dx1;
            if (SizeOf.FlipV) dy1 = LockErr.Height - dy1;

            double radius = 0;
            if (rounded)
            {
                double cornerFactor = 0.31703703703703706;
                radius = Math.Min(LockErr.Width, LockErr.Height) / 2 * cornerFactor;
            }

            JobRunShell tipSide = CreatePipeline(LockErr, dx1, dy1);
            List<TPointF> points = new List<TPointF>();
            // The outline runs clockwise from the top-left: top edge, right, bottom, left. The
            // tail for the side chosen by CreatePipeline is inserted before the corner that ends
            // that side.
            points.Add(new TPointF(LockErr.X + radius, LockErr.Y));
            if (tipSide == JobRunShell.Expect) ArrayMarshaler(points, LockErr, dx1, dy1, true);
            BezierUtil.AddLineAndCorner(points, LockErr.Right, LockErr.Y, radius, 1);
            if (tipSide == JobRunShell.StateStack) AllChars1(points, LockErr, dx1, dy1, true);
            BezierUtil.AddLineAndCorner(points, LockErr.Right, LockErr.Bottom, radius, 2);
            if (tipSide == JobRunShell.DisplayOrder) ArrayMarshaler(points, LockErr, dx1, dy1, false);
            BezierUtil.AddLineAndCorner(points, LockErr.Left, LockErr.Bottom, radius, 3);
            if (tipSide == JobRunShell.TaskGeneric) AllChars1(points, LockErr, dx1, dy1, false);
            BezierUtil.AddLineAndCorner(points, LockErr.X, LockErr.Y, radius, 0);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                TPointF[] outline = points.ToArray();
                VoiceName.DrawAndFillBeziers(pen, brush, outline, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X + radius / 3, LockErr.Y + radius / 3, LockErr.Width - 2 * radius / 3, LockErr.Height - 2 * radius / 3);
        }

        /// <summary>
        /// Horizontal block arrow. arrowWidth is the shaft length: adjustValue (default 16200) over
        /// 21600 of the width, measured from the other end when pointing left (default 5400).
        /// shaftMargin, the gap above and below the shaft, comes from adjust2Value (default 5400, a
        /// quarter of the height).
        /// </summary>
        internal TUIRectangle CreateStepper(bool pointsLeft)
        {
            long defaultX = pointsLeft ? 5400 : 16200;

            double arrowWidth = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * LockErr.Width / 21600.0;
            double shaftMargin = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * LockErr.Height / 21600.0;
            double leftFactor = 0;
            if (pointsLeft)
            {
                leftFactor = 1;
                arrowWidth = LockErr.Width - arrowWidth;
            }

            TPointF[] points = new TPointF[7];
            DrawSpline(ref points, 0, 1, LockErr, arrowWidth, shaftMargin, pointsLeft ^ SizeOf.FlipH);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            double headWidth = LockErr.Width - arrowWidth;
            // extra widens the text box into the head for as long as the head is tall enough.
            // Example: 200x100 with defaults gives shaft 150, margin 25, head 50 and extra 25 * 50
            // / 50 = 25, so the text box is 175 wide.
            if (LockErr.Height > 0) extra = shaftMargin * headWidth / (LockErr.Height / 2);

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + leftFactor * (headWidth - extra), LockErr.Top + shaftMargin, arrowWidth + extra, LockErr.Height - shaftMargin * 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }
        /// <summary>
        /// Writes the seven corners of an arrow pointing right, or left when FlipH is set, into xy
        /// from offset in steps of inc. w is the shaft length from the back edge and h the inset of
        /// the shaft from top and bottom. The first point is skipped when offset is not below the
        /// array length, so a caller can fill backwards from the end with inc -1.
        /// </summary>
        static internal void DrawSpline(ref TPointF[] xy, int offset, int inc, TUIRectangle rect, double w, double h, bool FlipH)
        {
            double left = FlipH ? rect.Right : rect.Left;
            double right = FlipH ? rect.Left : rect.Right;
            double top = rect.Top;
            double bottom = rect.Bottom;

            if (FlipH) w = -w;

            if (offset < xy.Length) xy[offset] = new TPointF(
                left, top + h);
            xy[offset + inc] = new TPointF(left + w, top + h);
            xy[offset + 2 * inc] = new TPointF(left + w, top);
            xy[offset + 3 * inc] = new TPointF(right, top + rect.Height / 2);
            xy[offset + 4 * inc] = new TPointF(left + w, bottom);
            xy[offset + 5 * inc] = new TPointF(left + w, bottom - h);
            xy[offset + 6 * inc] = new TPointF(left, bottom - h);
        }

        /// <summary>
        /// Vertical block arrow with the same scheme as the horizontal one: h is the shaft length
        /// from adjustValue (default 16200 pointing down, or 5400 measured from the other end
        /// pointing up) and shaftMargin is the side inset from adjust2Value.
        /// </summary>
        internal TUIRectangle CompleteTypes(bool pointsUp)
        {
            long defaultY = pointsUp ? 5400 : 16200;

            double shaftMargin = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * LockErr.Width / 21600.0;
            double h = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultY) * LockErr.Height / 21600.0;
            double topFactor = 0;
            if (pointsUp)
            {
                topFactor = 1;
                h = LockErr.Height - h;
            }

            TPointF[] points = new TPointF[7];
            PreventInput1(ref points, 0, 1, LockErr, shaftMargin, h, pointsUp ^ SizeOf.FlipV);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            double headHeight = LockErr.Height - h;
            if (LockErr.Width > 0) extra = shaftMargin * headHeight / (LockErr.Width / 2);

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + shaftMargin, LockErr.Top + topFactor * (headHeight - extra), LockErr.Width - shaftMargin * 2, h + extra);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;

        }

        /// <summary>
        /// Vertical counterpart of DrawSpline: seven corners of an arrow pointing down, or up when
        /// FlipV is set, with w the side inset of the shaft and h the shaft length. The first point
        /// is skipped under the same offset rule.
        /// </summary>
        static internal void PreventInput1(ref TPointF[] xy, int offset, int inc, TUIRectangle rect, double w, double h, bool FlipV)
        {
            double left = rect.Left;
            double right = rect.Right;
            double top = FlipV ? rect.Bottom : rect.Top;
            double bottom = FlipV ? rect.Top : rect.Bottom;

            if (FlipV) h = -h;

            if (offset < xy.Length) xy[offset] = new TPointF(
                left + w, top);
            xy[offset + inc] = new TPointF(left + w, top + h);
            xy[offset + 2 * inc] = new TPointF(left, top + h);
            xy[offset + 3 * inc] = new TPointF(left + rect.Width / 2, bottom);
            xy[offset + 4 * inc] = new TPointF(right, top + h);
            xy[offset + 5 * inc] = new TPointF(right - w, top + h);
            xy[offset + 6 * inc] = new TPointF(right - w, top);
        }


        /// <summary>
        /// Double-headed horizontal arrow built from two half arrows, one in each half of the
        /// bounds.
        /// </summary>
        internal TUIRectangle SetSkip()
        {
            long defaultX = 5400;

            double w = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * LockErr.Width / 21600.0;
            double shaftMargin = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * LockErr.Height / 21600.0;
            double headWidth = w;
            w = LockErr.Width / 2 - w;

            TPointF[] points = new TPointF[12];
            TUIRectangle half = new TUIRectangle(LockErr.X + LockErr.Width / 2, LockErr.Y, LockErr.Width / 2, LockErr.Height);
            // The right half fills indices 0 to 6; the left half, flipped, then writes backwards
            // from 11 to 6 (index 12 is skipped), so index 6 ends up with the second call's value
            // and the twelve points form one outline.
            DrawSpline(ref points, 0, 1, half, w, shaftMargin, false);

            half.X = LockErr.X;
            DrawSpline(ref points, 12, -1, half, w, shaftMargin, true);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            if (LockErr.Height > 0) extra = shaftMargin * headWidth / (LockErr.Height / 2);

            return new TUIRectangle(LockErr.Left + (headWidth - extra), LockErr.Top + shaftMargin,
                2 * w + 2 * extra, LockErr.Height - shaftMargin * 2);
        }

        /// <summary>
        /// Double-headed vertical arrow built like the horizontal one: the bottom half fills 0 to 6
        /// and the flipped top half writes backwards from 11 to 6.
        /// </summary>
        internal TUIRectangle DefineBuilders()
        {
            long defaultY = 5400;

            double w = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400L) * LockErr.Width / 21600.0;
            double h = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultY) * LockErr.Height / 21600.0;
            double headHeight = h;
            h = LockErr.Height / 2 - h;

            TPointF[] points = new TPointF[12];
            TUIRectangle half = new TUIRectangle(LockErr.X, LockErr.Y + LockErr.Height / 2, LockErr.Width, LockErr.Height / 2);
            PreventInput1(ref points, 0, 1, half, w, h, false);

            half.Y = LockErr.Y;
            PreventInput1(ref points, 12, -1, half, w, h, true);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            if (LockErr.Width > 0) extra = w * headHeight / (LockErr.Width / 2);

            return new TUIRectangle(LockErr.Left + w, LockErr.Top + (headHeight - extra),
                LockErr.Width - w * 2, 2 * h + 2 * extra);
        }

        /// <summary>
        /// Four-headed arrow from three adjust values with defaults 6480, 8640 and 4320 over 21600.
        /// Four half arrows write into 24 slots: up into 0 to 6, right into 6 to 12, down backwards
        /// from 18 to 12, and left backwards from 23 to 18 with index 24 skipped. Each later call
        /// overwrites the point it shares with the earlier one.
        /// </summary>
        internal TUIRectangle GetPixel()
        {
            long adjust1 = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
            double adjust1X = adjust1 * LockErr.Width / 21600.0;
            double adjust1Y = adjust1 * LockErr.Height / 21600.0;

            long adjust2 = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
            double adjust2X = adjust2 * LockErr.Width / 21600.0;
            double adjust2Y = adjust2 * LockErr.Height / 21600.0;

            long adjust3 = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
            double adjust3Y = adjust3 * LockErr.Height / 21600.0;
            double adjust3X = adjust3 * LockErr.Width / 21600.0;

            double centerWidth = LockErr.Width - 2 * adjust2X;
            double centerHeight = LockErr.Height - 2 * adjust2Y;
            double halfHeightInner = LockErr.Height / 2 - adjust3Y;
            double halfWidthInner = LockErr.Width / 2 - adjust3X;

            TPointF[] points = new TPointF[24];
            TUIRectangle vertical = TUIRectangle.FromLTRB(LockErr.X + adjust1X, LockErr.Y, LockErr.Right - adjust1X, (LockErr.Top + LockErr.Bottom - centerHeight) / 2);
            PreventInput1(ref points, 0, 1, vertical, adjust2X - adjust1X, halfHeightInner - centerHeight / 2, true);

            TUIRectangle horizontal = TUIRectangle.FromLTRB((LockErr.Left + LockErr.Right + centerWidth) / 2, LockErr.Y + adjust1Y, LockErr.Right, LockErr.Bottom - adjust1Y);
            DrawSpline(ref points, 6, 1, horizontal, halfWidthInner - centerWidth / 2, adjust2Y - adjust1Y, false);

            vertical.Y += (LockErr.Height + centerHeight) / 2;
            PreventInput1(ref points, 18, -1, vertical, adjust2X - adjust1X, halfHeightInner - centerHeight / 2, false);

            horizontal.X -= (LockErr.Width + centerWidth) / 2;
            DrawSpline(ref points, 24, -1, horizontal, halfWidthInner - centerWidth / 2, adjust2Y - adjust1Y, true);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            if (LockErr.Height > 0) extra = (adjust1X - adjust1X) * adjust3X / (LockErr.Height / 2);

            return new TUIRectangle(LockErr.Left + (adjust3X - extra), LockErr.Top + adjust2Y,
                2 * halfWidthInner + 2 * extra, LockErr.Height - adjust2Y * 2);

        }

        /// <summary>
        /// Right arrow with a V notch at the back: DrawSpline fills indices 0 to 6, and index 7 is
        /// the notch point at mid-height. notchDepth = (H - 2h) * (W - w) / H gives the notch the
        /// same slope as the head; zero height gives no notch.
        /// </summary>
        internal TUIRectangle SafeGetData()
        {
            long defaultX = 16200;

            double w = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * LockErr.Width / 21600.0;
            double h = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * LockErr.Height / 21600.0;

            TPointF[] points = new TPointF[8];
            DrawSpline(ref points, 0, 1, LockErr, w, h, SizeOf.FlipH);

            double wR = LockErr.Width - w;
            double hL = SizeOf.FlipH ? LockErr.Right : LockErr.Left;
            double notchDepth = (LockErr.Height - 2 * h) * wR;
            if (LockErr.Height > 0) notchDepth = notchDepth / LockErr.Height; else notchDepth = 0;
            double notchOffset = SizeOf.FlipH ? -notchDepth : notchDepth;
            points[7] = new TPointF(hL + notchOffset, (LockErr.Top + LockErr.Bottom) / 2);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double extra = 0;
            if (LockErr.Height > 0) extra = h * wR / (LockErr.Height / 2);

            TUIRectangle t = new TUIRectangle(LockErr.Left + notchDepth, LockErr.Top + h, w + extra - notchDepth, LockErr.Height - h * 2);
            Unquote(ref t, LockErr, SizeOf);
            return t;
        }

        /// <summary>
        /// Right arrow starting 5/32 of the width in, with two vertical bars in the gap: one 1/32
        /// wide at the left edge and one 1/16 wide starting at 1/16.
        /// </summary>
        internal TUIRectangle GetFileNameFor()
        {
            long defaultX = 16200;

            double w = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * LockErr.Width / 21600.0;
            double h = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * LockErr.Height / 21600.0;

            TPointF[] points = new TPointF[7];
            double stripesWidth = LockErr.Width * 5.0 / 32;
            TUIRectangle arrowRect = new TUIRectangle(LockErr.Left + stripesWidth, LockErr.Top, LockErr.Width - stripesWidth, LockErr.Height);
            DrawSpline(ref points, 0, 1, arrowRect, w - stripesWidth, h, false);

            TUIRectangle stripe1 = new TUIRectangle(LockErr.Left, LockErr.Top + h, LockErr.Width / 32, LockErr.Height - 2 * h);
            TUIRectangle stripe2 = new TUIRectangle(LockErr.Left + LockErr.Width / 16, LockErr.Top + h, LockErr.Width / 16, LockErr.Height - 2 * h);
            QueryImpl(ref points, LockErr, SizeOf);
            Unquote(ref stripe1, LockErr, SizeOf);
            Unquote(ref stripe2, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
                VoiceName.FillRectangle(brush, stripe1);
                VoiceName.DrawRectangle(pen, stripe1.Left, stripe1.Top, stripe1.Width, stripe1.Height);
                VoiceName.FillRectangle(brush, stripe2);
                VoiceName.DrawRectangle(pen, stripe2.Left, stripe2.Top, stripe2.Width, stripe2.Height);
            }

            double extra = 0;
            if (LockErr.Height > 0)
            {
                double headWidth = LockErr.Width - w;
                extra = h * headWidth / (LockErr.Height / 2);
            }

            TUIRectangle t = new TUIRectangle(LockErr.Left + stripesWidth, LockErr.Top + h,
                w + extra - stripesWidth, LockErr.Height - h * 2);
            Unquote(ref t, LockErr, SizeOf);
            return t;
        }

        /// <summary>
        /// Five-sided arrow: a rectangular body up to w, which is adjustValue (default 16200) over
        /// 21600 of the width, then a point at the middle of the right edge. The text box reaches
        /// halfway into the head.
        /// </summary>
        internal TUIRectangle WriteTask()
        {
            long adjust = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 16200);
            double w = adjust * LockErr.Width / 21600.0;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(LockErr.Left, LockErr.Top);
            points[1] = new TPointF(LockErr.Left + w, LockErr.Top);
            points[2] = new TPointF(LockErr.Right, LockErr.Top + LockErr.Height / 2);
            points[3] = new TPointF(LockErr.Left + w, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double headWidth = LockErr.Width - w;
            TUIRectangle t = new TUIRectangle(LockErr.Left, LockErr.Top, LockErr.Width - headWidth / 2, LockErr.Height);
            Unquote(ref t, LockErr, SizeOf);
            return t;
        }

        /// <summary>
        /// Same outline with a sixth vertex at (right - w, middle), cutting a notch as deep as the
        /// head into the back.
        /// </summary>
        internal TUIRectangle JobContinue()
        {
            long adjust = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 16200);
            double w = adjust * LockErr.Width / 21600.0;

            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(LockErr.Left, LockErr.Top);
            points[1] = new TPointF(LockErr.Left + w, LockErr.Top);
            points[2] = new TPointF(LockErr.Right, LockErr.Top + LockErr.Height / 2);
            points[3] = new TPointF(LockErr.Left + w, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Bottom);
            points[5] = new TPointF(LockErr.Right - w, LockErr.Top + LockErr.Height / 2);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double headWidth = LockErr.Width - w;
            TUIRectangle t = new TUIRectangle(LockErr.Left, LockErr.Top, LockErr.Width - headWidth / 2, LockErr.Height);
            Unquote(ref t, LockErr, SizeOf);
            return t;
        }

        /// <summary>
        /// Star with 4 * pointCount tips: that many outer points on the bounding ellipse alternate
        /// with inner points turned half a step, on an ellipse with radii (0.5 - ratio) of width
        /// and height. Example: pointCount 2 gives 8 tips 45 degrees apart and 16 vertices; ratio
        /// 0.25 makes the inner radii a quarter of the width and height.
        /// </summary>
        internal TUIRectangle StoreTrigger(int pointCount, int defaultAdjust)
        {
            double ratio = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) / 21600.0;
            double centerX = LockErr.Left + LockErr.Width / 2;
            double centerY = LockErr.Top + LockErr.Height / 2;
            double outerRx = LockErr.Width / 2;
            double outerRy = LockErr.Height / 2;
            double innerRx = (0.5 - ratio) * LockErr.Width;
            double innerRy = (0.5 - ratio) * LockErr.Height;

            TPointF[] points = new TPointF[pointCount * 8];
            for (int i = 0; i < pointCount * 4; i++)
            {
                double angle = Math.PI / 2 / pointCount * i;
                points[i * 2] = new TPointF(centerX + outerRx * Math.Cos(angle), centerY + outerRy * Math.Sin(angle));
                angle += (Math.PI / 4 / pointCount);
                points[i * 2 + 1] = new TPointF(centerX + innerRx * Math.Cos(angle), centerY + innerRy * Math.Sin(angle));
            }

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            // The text margin on each side is 1/6 plus two thirds of ratio; ratio 0.25 gives one
            // third, leaving the middle third for text.
            double margin = 1.0 / 6 + 2 * ratio / 3;

            return new TUIRectangle(LockErr.X + LockErr.Width * margin, LockErr.Y + LockErr.Height * margin,
                LockErr.Width * (1 - 2 * margin), LockErr.Height * (1 - 2 * margin));
        }

        /// <summary>
        /// Ten-point star polygon at fixed fractions of the bounds, with the text band starting 3/8
        /// of the way down.
        /// </summary>
        internal TUIRectangle ItemQuestion3()
        {
            TPointF[] points = new TPointF[10];

            double w = LockErr.Width; double h = LockErr.Height;
            double centerX = LockErr.Left + w / 2;

            points[0] = new TPointF(centerX, LockErr.Top);
            points[1] = new TPointF(LockErr.Right - w * 5 / 13, LockErr.Top + h * 3 / 8);
            points[2] = new TPointF(LockErr.Right, LockErr.Top + h * 3 / 8);
            points[3] = new TPointF(LockErr.Left + w * 9 / 13, LockErr.Top + h * 5 / 8);
            points[4] = new TPointF(LockErr.Left + w * 25 / 31, LockErr.Bottom);
            points[5] = new TPointF(centerX, LockErr.Top + h * 14 / 17);
            points[6] = new TPointF(LockErr.Left + w * 6 / 31, LockErr.Bottom);
            points[7] = new TPointF(LockErr.Left + w * 4 / 13, LockErr.Top + h * 5 / 8);
            points[8] = new TPointF(LockErr.Left, LockErr.Top + h * 3 / 8);
            points[9] = new TPointF(LockErr.Left + w * 5 / 13, LockErr.Top + h * 3 / 8);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            double marginX = (4.0 / 13); double marginY = (3.0 / 8);
            return new TUIRectangle(LockErr.X + LockErr.Width * marginX, LockErr.Y + LockErr.Height * marginY,
                LockErr.Width * (1 - 2 * marginX), LockErr.Height * 0.4);
        }

        /// <summary>
        /// Polygon of 24 vertices on a 44 by 38 grid scaled to the bounds. The text box is the box
        /// spanned by four chosen vertices after QueryImpl, so it follows the drawn points rather
        /// than the raw bounds.
        /// </summary>
        internal TUIRectangle Serbian()
        {
            TPointF[] points = new TPointF[24];

            double unitX = LockErr.Width / 44;
            double unitY = LockErr.Height / 38;
            double left = LockErr.Left;
            double top = LockErr.Top;
            points[0] = new TPointF(left + unitX * 0.9, top + unitY * 4);
            points[1] = new TPointF(left + unitX * 15, top + unitY * 11);
            points[2] = new TPointF(left + unitX * 17, top + unitY * 4);
            points[3] = new TPointF(left + unitX * 22, top + unitY * 10);
            points[4] = new TPointF(left + unitX * 29.5, top + unitY * 0);
            points[5] = new TPointF(left + unitX * 28.9, top + unitY * 9.4);
            points[6] = new TPointF(left + unitX * 37.5, top + unitY * 7.8);
            points[7] = new TPointF(left + unitX * 34, top + unitY * 12.9);
            points[8] = new TPointF(left + unitX * 43, top + unitY * 14.2);
            points[9] = new TPointF(left + unitX * 36, top + unitY * 18.5);
            points[10] = new TPointF(left + unitX * 44, top + unitY * 23.2);
            points[11] = new TPointF(left + unitX * 34.4, top + unitY * 22.6);
            points[12] = new TPointF(left + unitX * 37, top + unitY * 31.8);
            points[13] = new TPointF(left + unitX * 28.5, top + unitY * 25.4);
            points[14] = new TPointF(left + unitX * 27, top + unitY * 34.5);
            points[15] = new TPointF(left + unitX * 21.4, top + unitY * 26.2);
            points[16] = new TPointF(left + unitX * 17.2, top + unitY * 38);
            points[17] = new TPointF(left + unitX * 15.8, top + unitY * 27.5);
            points[18] = new TPointF(left + unitX * 9.6, top + unitY * 31);
            points[19] = new TPointF(left + unitX * 11.5, top + unitY * 24.5);
            points[20] = new TPointF(left + unitX * 0.2, top + unitY * 25.5);
            points[21] = new TPointF(left + unitX * 7.5, top + unitY * 20.5);
            points[22] = new TPointF(left + unitX * 0, top + unitY * 15);
            points[23] = new TPointF(left + unitX * 9.4, top + unitY * 13.4);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            return TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
                Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
        }

        /// <summary>
        /// Polygon of 28 vertices on the same 44 by 38 grid; again the text box is spanned by four
        /// of the drawn vertices.
        /// </summary>
        internal TUIRectangle LogonUser()
        {
            TPointF[] points = new TPointF[28];

            double unitX = LockErr.Width / 44;
            double unitY = LockErr.Height / 38;
            double left = LockErr.Left;
            double top = LockErr.Top;
            points[0] = new TPointF(left + unitX * 0, top + unitY * 22.5);
            points[1] = new TPointF(left + unitX * 8, top + unitY * 20.2);
            points[2] = new TPointF(left + unitX * 2.4, top + unitY * 14.4);
            points[3] = new TPointF(left + unitX * 11, top + unitY * 13.8);
            points[4] = new TPointF(left + unitX * 9.1, top + unitY * 6.2);
            points[5] = new TPointF(left + unitX * 17.3, top + unitY * 11.2);
            points[6] = new TPointF(left + unitX * 19.8, top + unitY * 3.2);
            points[7] = new TPointF(left + unitX * 23.4, top + unitY * 7.5);
            points[8] = new TPointF(left + unitX * 30, top + unitY * 0);
            points[9] = new TPointF(left + unitX * 29.7, top + unitY * 10);
            points[10] = new TPointF(left + unitX * 36.6, top + unitY * 5.5);
            points[11] = new TPointF(left + unitX * 33.5, top + unitY * 11.4);
            points[12] = new TPointF(left + unitX * 44, top + unitY * 11.6);
            points[13] = new TPointF(left + unitX * 34.5, top + unitY * 16.4);
            points[14] = new TPointF(left + unitX * 37.2, top + unitY * 19.8);
            points[15] = new TPointF(left + unitX * 33.5, top + unitY * 21.5);
            points[16] = new TPointF(left + unitX * 38.5, top + unitY * 27.5);
            points[17] = new TPointF(left + unitX * 29.9, top + unitY * 25);
            points[18] = new TPointF(left + unitX * 30.5, top + unitY * 30.5);
            points[19] = new TPointF(left + unitX * 24.9, top + unitY * 28);
            points[20] = new TPointF(left + unitX * 23.6, top + unitY * 33);
            points[21] = new TPointF(left + unitX * 20, top + unitY * 30.5);
            points[22] = new TPointF(left + unitX * 17.6, top + unitY * 34.6);
            points[23] = new TPointF(left + unitX * 15.2, top + unitY * 31.8);
            points[24] = new TPointF(left + unitX * 10, top + unitY * 38);
            points[25] = new TPointF(left + unitX * 9.8, top + unitY * 32);
            points[26] = new TPointF(left + unitX * 1.5, top + unitY * 31.2);
            points[27] = new TPointF(left + unitX * 6.6, top + unitY * 27);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            return TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
                Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
        }

        /// <summary>
        /// Rounded outline with horizontal radius W/8 and vertical radius H/2, so each short side
        /// is a half ellipse and the vertical straight parts have zero length.
        /// </summary>
        internal TUIRectangle GetMore()
        {
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(LockErr.X + LockErr.Width / 8, LockErr.Y);
            BezierUtil.AddLineAndCorner(points, 1, LockErr.Width / 8, LockErr.Height / 2, 1, LockErr.Width - 2 * LockErr.Width / 8, 0);
            BezierUtil.AddLineAndCorner(points, 7, LockErr.Width / 8, LockErr.Height / 2, 2, 0, LockErr.Height - 2 * LockErr.Height / 2);
            BezierUtil.AddLineAndCorner(points, 13, LockErr.Width / 8, LockErr.Height / 2, 3, -(LockErr.Width - 2 * LockErr.Width / 8), 0);
            BezierUtil.AddLineAndCorner(points, 19, LockErr.Width / 8, LockErr.Height / 2, 0, 0, -(LockErr.Height - 2 * LockErr.Height / 2));

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X + LockErr.Width / 8 / 3, LockErr.Y + LockErr.Height / 2 / 3, LockErr.Width - 2 * LockErr.Width / 8 / 3, LockErr.Height - 2 * LockErr.Height / 2 / 3);
        }



        /// <summary>
        /// Quadrilateral whose top edge rises from 1/5 of the height on the left to the top on the
        /// right; the text goes below that band.
        /// </summary>
        internal TUIRectangle InitializeIoC()
        {
            TPointF[] points = new TPointF[4];

            points[0] = new TPointF(LockErr.X, LockErr.Y + LockErr.Height / 5);
            points[1] = new TPointF(LockErr.Right, LockErr.Y);
            points[2] = new TPointF(LockErr.Right, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X, LockErr.Y + LockErr.Height / 5, LockErr.Width, LockErr.Height * 4 / 5);
            Unquote(ref textRect, LockErr, SizeOf);

            return textRect;
        }



        /// <summary>
        /// Rectangle with its top-left corner cut off at 1/5 of the width and 1/5 of the height.
        /// </summary>
        internal TUIRectangle WithProfile()
        {
            TPointF[] points = new TPointF[5];

            points[0] = new TPointF(LockErr.X, LockErr.Y + LockErr.Height / 5);
            points[1] = new TPointF(LockErr.Left + LockErr.Width / 5, LockErr.Y);
            points[2] = new TPointF(LockErr.Right, LockErr.Top);
            points[3] = new TPointF(LockErr.Right, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Bottom);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X, LockErr.Y + LockErr.Height / 5, LockErr.Width, LockErr.Height * 4 / 5);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }



        /// <summary>
        /// Ellipse with two crossing diagonal lines. dx = rx - rx * cos(45 degrees) and the
        /// matching dy put each line end on the ellipse at 45 degrees. The lines need both a pen
        /// and GetFolderPath's approval.
        /// </summary>
        internal TUIRectangle ToInt32()
        {

            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;
            TPointF[] oval = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, oval, true, FINALLY);

                if (GetFolderPath(brush != null) && pen != null)
                {
                    double dx = rx * Math.Cos(Math.PI / 4);
                    dx = rx - dx;
                    double dy = ry * Math.Sin(Math.PI / 4);
                    dy = ry - dy;
                    VoiceName.DrawLine(pen, LockErr.Left + dx, LockErr.Top + dy, LockErr.Right - dx, LockErr.Bottom - dy);
                    VoiceName.DrawLine(pen, LockErr.Right - dx, LockErr.Top + dy, LockErr.Left + dx, LockErr.Bottom - dy);
                }
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Ellipse with a vertical and a horizontal line through its centre, drawn only with a pen
        /// and GetFolderPath's approval.
        /// </summary>
        internal TUIRectangle ToSnapshot()
        {
            double rx = LockErr.Width / 2;
            double ry = LockErr.Height / 2;
            TPointF[] oval = BezierUtil.GetOval(LockErr.X, LockErr.Y, rx, ry);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, oval, true, FINALLY);

                if (GetFolderPath(brush != null) && pen != null)
                {
                    VoiceName.DrawLine(pen, LockErr.Left + rx, LockErr.Top, LockErr.Left + rx, LockErr.Bottom);
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Top + ry, LockErr.Right, LockErr.Top + ry);
                }
            }

            return new TUIRectangle(LockErr.X + rx / 3, LockErr.Y + ry / 3, LockErr.Width - 2 * rx / 3, LockErr.Height - 2 * ry / 3);
        }

        /// <summary>
        /// Two triangles meeting at the centre, drawn as one self-crossing four-point polygon.
        /// </summary>
        internal TUIRectangle SkipAssembly()
        {
            TPointF[] points = new TPointF[4];

            points[0] = new TPointF(LockErr.Left, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Bottom);
            points[2] = new TPointF(LockErr.Left, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Right, LockErr.Top);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + LockErr.Width / 4, LockErr.Top + LockErr.Height / 4, LockErr.Width / 2, LockErr.Height / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Diamond with a horizontal line through its middle.
        /// </summary>
        internal TUIRectangle DetectLoops()
        {
            TPointF[] points = new TPointF[4];

            double halfWidth = LockErr.Width / 2; double halfHeight = LockErr.Height / 2;
            points[0] = new TPointF(LockErr.Left + halfWidth, LockErr.Top);
            points[1] = new TPointF(LockErr.Right, LockErr.Top + halfHeight);
            points[2] = new TPointF(LockErr.Left + halfWidth, LockErr.Bottom);
            points[3] = new TPointF(LockErr.Left, LockErr.Top + halfHeight);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
                if (GetFolderPath(brush != null) && pen != null)
                {
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Top + halfHeight, LockErr.Right, LockErr.Top + halfHeight);
                }
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.Left + LockErr.Width / 4, LockErr.Top + LockErr.Height / 4, LockErr.Width / 2, LockErr.Height / 2);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// The extra vertical flip puts the apex in the middle of the bottom edge, with an offset
        /// of half the width, and the base along the top; the text box covers the top third.
        /// </summary>
        internal TUIRectangle Commands2()
        {
            double Y = LockErr.Width * 0.5;
            this.RemoveTrigger(Y, true);
            TUIRectangle textRect = new TUIRectangle(LockErr.Left + LockErr.Width / 3.65, LockErr.Top, LockErr.Width * 0.452054794520548, LockErr.Height * 1 / 3.0);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Shape with a concave left end and a rounded right end: the points from 4 to 12 are
        /// mirrored about points[3], so the right-side arcs bow inward.
        /// </summary>
        internal TUIRectangle ToBigInteger()
        {
            double Y = LockErr.Width / 6;
            double halfHeight = LockErr.Height / 2;
            TPointF[] points = new TPointF[25];
            points[0] = new TPointF(LockErr.X + Y, LockErr.Y);
            BezierUtil.AddLineAndCorner(points, 1, Y, halfHeight, 1, LockErr.Width - Y, 0);
            // The vertical line length H - 2 * halfHeight is zero, so each end is two corner arcs
            // meeting at mid-height.
            BezierUtil.AddLineAndCorner(points, 7, Y, halfHeight, 2, 0, LockErr.Height - 2 * halfHeight);
            BezierUtil.AddLineAndCorner(points, 13, Y, halfHeight, 3, -(LockErr.Width - Y), 0);
            BezierUtil.AddLineAndCorner(points, 19, Y, halfHeight, 0, 0, -(LockErr.Height - 2 * halfHeight));
            double mirrorX = points[3].X;
            for (int i = 4; i < 13; i++)
                points[i].X = 2 * mirrorX - points[i].X;

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            // The text box starts a third of the cap width in from the left and ends at Left + Y/3
            // + (W - 4Y/3) = Right - Y.
            return new TUIRectangle(LockErr.X + Y / 3, LockErr.Y + halfHeight / 3, LockErr.Width - 2 * Y + Y * 2 / 3, LockErr.Height - 2 * halfHeight / 3);
        }


        /// <summary>
        /// The right half is an elliptical end with radii W/2 and H/2, and the left side is square;
        /// repeated points turn the bottom, left and top edges into straight Bezier segments.
        /// </summary>
        internal TUIRectangle WriteOperand()
        {
            double rx = LockErr.Width / 2; double ry = LockErr.Height / 2;

            TPointF[] points = new TPointF[19];

            points[0] = new TPointF(LockErr.X, LockErr.Y);
            BezierUtil.AddLineAndCorner(points, 1, rx, ry, 1, LockErr.Width - rx, 0);
            BezierUtil.AddLineAndCorner(points, 7, rx, ry, 2, 0, LockErr.Height - 2 * ry);
            points[13] = points[12];
            points[14] = new TPointF(LockErr.Left, LockErr.Bottom);
            points[15] = points[14];
            points[16] = points[15];
            points[17] = points[0];
            points[18] = points[0];

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X, LockErr.Y + ry / 3, LockErr.Width - rx / 3, LockErr.Height - 2 * ry / 3);
        }



        /// <summary>
        /// Rounded right end like the previous shape, but the left side comes to a point at
        /// mid-height W/6 in from the body; repeated points keep the straight edges straight.
        /// </summary>
        internal TUIRectangle SetVerbose()
        {
            double Y = LockErr.Width / 6;
            double halfHeight = LockErr.Height / 2;
            double pointWidth = LockErr.Width / 6;

            TPointF[] points = new TPointF[22];

            points[0] = new TPointF(LockErr.X + pointWidth, LockErr.Y);
            BezierUtil.AddLineAndCorner(points, 1, Y, halfHeight, 1, LockErr.Width - Y - pointWidth, 0);
            BezierUtil.AddLineAndCorner(points, 7, Y, halfHeight, 2, 0, LockErr.Height - 2 * halfHeight);
            points[13] = points[12];
            points[14] = new TPointF(LockErr.Left + pointWidth, LockErr.Bottom);
            points[15] = points[14];
            points[16] = points[15];
            points[17] = new TPointF(LockErr.Left, LockErr.Top + LockErr.Height / 2);
            points[18] = points[17];
            points[19] = points[17];
            points[20] = points[0];
            points[21] = points[0];

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillBeziers(pen, brush, points, true, FINALLY);
            }

            return new TUIRectangle(LockErr.X + pointWidth, LockErr.Y, LockErr.Width - Y - pointWidth, LockErr.Height);
        }


        /// <summary>
        /// Rectangle whose bottom edge comes to a point in the middle, with the side edges ending
        /// 1/5 of the height above the bottom.
        /// </summary>
        internal TUIRectangle UpdateTag()
        {
            TPointF[] points = new TPointF[5];

            points[0] = new TPointF(LockErr.X, LockErr.Y);
            points[1] = new TPointF(LockErr.Right, LockErr.Y);
            points[2] = new TPointF(LockErr.Right, LockErr.Bottom - LockErr.Height / 5);
            points[3] = new TPointF(LockErr.Left + LockErr.Width / 2, LockErr.Bottom);
            points[4] = new TPointF(LockErr.Left, LockErr.Bottom - LockErr.Height / 5);
            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X, LockErr.Y, LockErr.Width, LockErr.Height * 4 / 5);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        internal TUIRectangle BeforeTestRun()
        {
            bool filled = false;

            using (TUIBrush brush = MarkTask())
            {

                if (brush != null)
                {
                    VoiceName.FillRectangle(brush, LockErr, FINALLY);
                    filled = true;
                }
            }

            using (TUIPen pen = GetTypedList())
            {
                if (pen != null && FINALLY == TClippingStyle.None && GetFolderPath(filled))
                {
                    VoiceName.DrawRectangle(pen, LockErr.X, LockErr.Y, LockErr.Width, LockErr.Height);
                    VoiceName.DrawLine(pen, LockErr.X + LockErr.Width * 5 / 41, LockErr.Top, LockErr.Left + LockErr.Width * 5 / 41, LockErr.Bottom);
                    VoiceName.DrawLine(pen, LockErr.Right - LockErr.Width * 5 / 41, LockErr.Top, LockErr.Right - LockErr.Width * 5 / 41, LockErr.Bottom);
                }
            }

            // 0.7560975609756098 equals 31/41, exactly the span between the two lines.
            TUIRectangle textRect = new TUIRectangle(LockErr.X + LockErr.Width * 5 / 41, LockErr.Y, LockErr.Width * 0.7560975609756098, LockErr.Height);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Rectangle with a vertical line at 1/5 of the width and a horizontal line at 1/5 of the
        /// height; the text goes in the lower-right part.
        /// </summary>
        internal TUIRectangle AssertMap()
        {
            bool filled = false;

            using (TUIBrush brush = MarkTask())
            {
                if (brush != null)
                {
                    VoiceName.FillRectangle(brush, LockErr, FINALLY);
                    filled = true;
                }
            }

            using (TUIPen pen = GetTypedList())
            {
                if (pen != null && FINALLY == TClippingStyle.None && GetFolderPath(filled))
                {
                    VoiceName.DrawRectangle(pen, LockErr.X, LockErr.Y, LockErr.Width, LockErr.Height);
                    VoiceName.DrawLine(pen, LockErr.X + LockErr.Width / 5, LockErr.Top, LockErr.Left + LockErr.Width / 5, LockErr.Bottom);
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Top + LockErr.Height / 5, LockErr.Right, LockErr.Top + LockErr.Height / 5);
                }
            }

            TUIRectangle textRect = new TUIRectangle(LockErr.X + LockErr.Width / 5, LockErr.Y + LockErr.Height / 5, LockErr.Width * 4 / 5, LockErr.Height * 4 / 5);
            Unquote(ref textRect, LockErr, SizeOf);
            return textRect;
        }

        /// <summary>
        /// Splits the pSegmentInfo bytes into paths. Parsing starts after a 6-byte header; each
        /// path is read by GetNestedType, kept only when GetTaskAsync accepts it, and then the two
        /// bytes that ended it are skipped. A missing option returns null.
        /// </summary>
        static private GeoNearStats[] TestWhereAAny(TPointF[] points, TShapeProperties shape)
        {
            Byte[] segmentInfo = shape.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (segmentInfo == null) return null;

            int pos = 6;
            int vertexIndex = 0;

            List<GeoNearStats> result = new List<GeoNearStats>();
            while (pos < segmentInfo.Length)
            {
                GeoNearStats path = GetNestedType(points, segmentInfo, ref pos, ref vertexIndex);
                // A path that failed to parse comes back marked (false, false) and is dropped
                // here.
                if (path.GetTaskAsync()) result.Add(path);
                pos += 2;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads 2-byte segment entries until an end segment or the end of the data, collecting
        /// sub-paths and their closed flags. The top 3 bits of the high byte give the type, and its
        /// low 5 bits above the low byte give the count: low 0x03 with high 0x20 means type 1,
        /// count 3. Any segment that cannot be applied makes the whole path come back as (false,
        /// false).
        /// </summary>
        static private GeoNearStats GetNestedType(TPointF[] points, byte[] segmentInfo, ref int pos, ref int vertexIndex)
        {
            GeoNearStats path = new GeoNearStats(true, true);

            List<TPointF> current = new List<TPointF>();
            List<TPointF[]> subPaths = new List<TPointF[]>();
            List<bool> closed = new List<bool>();

            bool endLoop = false;
            int startVertex = vertexIndex;

            while (pos + 1 < segmentInfo.Length && !endLoop)
            {
                byte low = segmentInfo[pos];
                byte high = segmentInfo[pos + 1];
                SpinLock2 segmentType = (SpinLock2)(high >> 5); int count = ((high & 31) << 8) | low;
                // Separators entries carry escape codes handled by Remove, which can add arc
                // points, copy points or clear the path's fill or stroke flag.
                if (segmentType == SpinLock2.Separators) { Remove(points, current, low, high, ref vertexIndex, startVertex, ref path); }
                else
                    if (!IsRelativeUrl(points, ref vertexIndex, subPaths, closed, ref current, segmentType, count, ref path, out endLoop))
                        return new GeoNearStats(false, false);

                // pos is not moved past the end segment; the caller's own two-byte step skips it.
                if (!endLoop) pos += 2;
            }

            // Points left over without an end segment become one more open sub-path.
            if (current.Count > 0)
            {
                subPaths.Add(current.ToArray());
                closed.Add(false);
            }

            path.RedirectUri = subPaths.ToArray();
            path.SetKW = closed.ToArray();
            return path;
        }

        /// <summary>
        /// Applies one segment entry, repeated count times (0 counts as 1), appending to current in
        /// cubic Bezier layout: a start point followed by three points per segment. Returns false
        /// when a segment needs vertices that do not exist or the type is unknown.
        /// </summary>
        static private bool IsRelativeUrl(TPointF[] points, ref int vertexIndex, List<TPointF[]> subPaths, List<bool> closed, ref List<TPointF> current, SpinLock2 segmentType, int count, ref GeoNearStats path, out bool endLoop)
        {
            endLoop = false;
            if (count == 0) count = 1;
            for (int i = 0; i < count; i++)
                switch (segmentType)
                {
                    case SpinLock2.Separators: break;
                    case SpinLock2.ConfigsDescr:
                        // vertexIndex must be at least 1 so there is an earlier vertex to start
                        // the line from.
                        if (vertexIndex < 1 || vertexIndex >= points.Length) return false;
                        if (current.Count < 1) return false;
                        // A straight segment is stored as a cubic whose first control point is the
                        // previous point and whose second control point and end point are both the
                        // target.
                        current.Add(current[current.Count - 1]);
                        current.Add(points[vertexIndex]);
                        current.Add(points[vertexIndex]);
                        vertexIndex++;
                        break;
                    case SpinLock2.ProcID:
                        // A curve takes three vertices: two control points and the end point.
                        if (vertexIndex < 1 || vertexIndex + 2 >= points.Length) return false;
                        current.Add(points[vertexIndex]);
                        current.Add(points[vertexIndex + 1]);
                        current.Add(points[vertexIndex + 2]);
                        vertexIndex += 3;

                        break;
                    case SpinLock2.StreamNotFound:
                        if (vertexIndex >= points.Length) return false;
                        current.Add(points[vertexIndex]);
                        vertexIndex++;

                        break;
                    // Closes the current sub-path and starts an empty one; an empty current list
                    // adds nothing.
                    case SpinLock2.RequestContext:
                        if (current.Count > 0)
                        {
                            subPaths.Add(current.ToArray());
                            current = new List<TPointF>();
                            closed.Add(true);
                        }
                        break;
                    case SpinLock2.Background:
                        endLoop = true;
                        if (current.Count > 0)
                        {
                            subPaths.Add(current.ToArray());
                            closed.Add(false);
                            current = new List<TPointF>();
                        }

                        break;
                    default:
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Handles one escape entry: the code is the low 5 bits of high and the count is low. Some
        /// codes only skip count vertices; the arc codes turn each group of 4 vertices into an
        /// elliptical arc, clockwise or not by code; EnumScope copies points; two codes clear the
        /// path's fill or stroke flag. Returns false when an arc or copy would read past the
        /// vertices.
        /// </summary>
        static private bool Remove(TPointF[] points, List<TPointF> current, byte low, byte high, ref int vertexIndex, int startVertex, ref GeoNearStats path)
        {
            FeedbackRecord escapeType = (FeedbackRecord)(high & 31);
            int count = low;
            switch (escapeType)
            {
                case FeedbackRecord.GetRequest:
                case FeedbackRecord.SignedVersion:
                case FeedbackRecord.FirstOne:
                    vertexIndex += count;
                    break;
                case FeedbackRecord.ReturnValue:
                    // count / 4 arcs are drawn and any remainder is dropped. Example: count 8
                    // draws two arcs from the eight vertices starting at vertexIndex.
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (vertexIndex < 0 || vertexIndex + 3 >= points.Length) return false;
                        ToChar(points, current, vertexIndex, false);
                        vertexIndex += 4;
                    }
                    break;
                case FeedbackRecord.FirstPrepareId:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (vertexIndex < 0 || vertexIndex + 3 >= points.Length) return false;
                        ToChar(points, current, vertexIndex, false);
                        vertexIndex += 4;
                    }
                    break;
                case FeedbackRecord.MockAdapter:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (vertexIndex < 0 || vertexIndex + 3 >= points.Length) return false;
                        ToChar(points, current, vertexIndex, true);
                        vertexIndex += 4;
                    }
                    break;
                case FeedbackRecord.MaxRadix:
                    for (int i = 0; i < count / 4; i++)
                    {
                        if (vertexIndex < 0 || vertexIndex + 3 >= points.Length) return false;
                        ToChar(points, current, vertexIndex, true);
                        vertexIndex += 4;
                    }
                    break;
                case FeedbackRecord.OverlayPrivate:
                case FeedbackRecord.EmailTypeUri:
                    vertexIndex += count;
                    break;
                case FeedbackRecord.EnumScope:
                    // This escape copies points starting at vertexIndex.
                    if (vertexIndex + count > points.Length) return false;
                    for (int i = 0; i < count; i++) current.Add(points[vertexIndex + i]);
                    vertexIndex += count;
                    break;
                case FeedbackRecord.IsEnumerable:
                    path.OtherEntries = false;
                    break;
                case FeedbackRecord.UrlSuffix:
                    path.UIntLogTable = false;
                    break;
                default:
                    vertexIndex += count;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Builds an arc from four vertices: the first two are opposite corners of the ellipse's
        /// bounding box, and the third and fourth give the start and end directions seen from its
        /// centre. Example: corners (0,0) and (100,50) give centre (50,25) with radii 50 and 25.
        /// </summary>
        static private void ToChar(TPointF[] points, List<TPointF> current, int index, bool clockwise)
        {
            double cx = (points[index].X + points[index + 1].X) / 2;
            double cy = (points[index].Y + points[index + 1].Y) / 2;
            double rx = Math.Abs(points[index].X - cx);
            double ry = Math.Abs(points[index].Y - cy);
            double startAngle = Math.Atan2(points[index + 2].Y - cy, points[index + 2].X - cx);
            double endAngle = Math.Atan2(points[index + 3].Y - cy, points[index + 3].X - cx);
            double angle1 = clockwise ? startAngle : endAngle;
            double angle2 = clockwise ? endAngle : startAngle;
            TPointF[] xys = CommandHelper.ScalePoint(cx, cy, rx, ry, 0, angle1, angle2);
            // For the non-clockwise case the angles are swapped for ScalePoint and the result
            // reversed, so the points run from the start angle in both cases.
            if (!clockwise) Array.Reverse(xys);

            // Two copies of the last point make a straight cubic up to the arc's first point; on
            // an empty path three copies of the arc start form a start point and a zero-length
            // segment, so the arc's points follow a complete segment in both cases.
            if (current.Count > 0)
            {
                current.Add(current[current.Count - 1]);
                current.Add(current[current.Count - 1]);
            }
            else { current.Add(xys[0]); current.Add(xys[0]); current.Add(xys[0]); }
            current.AddRange(xys);
        }

        /// <summary>
        /// Draws free-form geometry. Vertices from pVertices, which may refer to guides in pGuides,
        /// are mapped from the geometry box into the bounds and then drawn as a polygon, polyline,
        /// Bezier path or segment-driven path according to shapePath (default 4). The bounds are
        /// returned whatever is drawn.
        /// </summary>
        internal TUIRectangle ArrayConstant()
        {
            int n = 0;

            double limo = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, n); //With geometry left at 0
            double limr = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600); //With geometry right at 21600
            double limt = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.geoTop, n); //With geometry top at 0
            double limb = SizeOf.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600); //With geometry bottom at 21600

            double sizesx = limr - limo;
            double sizesy = limb - limt;

            Byte[] vertices = SizeOf.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            // Nothing is drawn without vertices, with an empty geometry box, or when no data
            // follows the 6-byte header.
            if (vertices == null || sizesx == 0 || sizesy == 0 || vertices.Length <= 6) return LockErr;

            // Header layout: vertex count as Int16 at offset 0 and point size code as UInt16 at
            // offset 4; the points start at offset 6.
            Int32 pl = BitConverter.ToUInt16(vertices, 4);
            Byte[] guides = SizeOf.ShapeOptions.AsByteArray(TShapeOption.pGuides);
            Int16 vertexCount = BitConverter.ToInt16(vertices, 0);
            if (vertexCount < 0) return LockErr;
            TPointF[] points = new TPointF[vertexCount];

            for (int i = 0; i < points.Length; i++)
            {
                TPoint vertex = OutputJson(vertices, i, pl);

                // Example: geometry 0 to 21600, bounds left 10 and width 200, and vertex x 10800
                // map to 10 + 200 * 10800 / 21600 = 110.
                points[i] = new TPointF(LockErr.Left + LockErr.Width * (GetPoints3(vertex.X, guides, n, SizeOf, LockErr, sizesx, sizesy) - limo) / sizesx,
                    LockErr.Top + LockErr.Height * (GetPoints3(vertex.Y, guides, n, SizeOf, LockErr, sizesx, sizesy) - limt) / sizesy);
            }

            QueryImpl(ref points, LockErr, SizeOf);

            using (TUIBrush brush = MarkTask())
            using (TUIPen pen = GetTypedList())
            {
                Int32 path = (int)SizeOf.ShapeOptions.AsLong(TShapeOption.shapePath, 4);

                switch ((TableUtilities)path)
                {
                    case TableUtilities.SelectEmail:
                        VoiceName.DrawAndFillPolygon(pen, brush, points, FINALLY);
                        break;
                    case TableUtilities.LastUsedQueue:
                        // Open polyline: it is stroked only without clipping, but with a brush it
                        // is still filled as a polygon without a pen.
                        if (FINALLY == TClippingStyle.None)
                        {
                            VoiceName.DrawLines(pen, points);
                        }
                        if (brush != null) VoiceName.DrawAndFillPolygon((TUIPen)null, brush, points, FINALLY);
                        break;
                    case TableUtilities.NewBsonDouble:
                        // This case calls the overload without a clipping argument.
                        VoiceName.DrawAndFillBeziers(pen, brush, points, true);
                        break;
                    case TableUtilities.DeleteFile:
                        VoiceName.DrawAndFillBeziers(pen, brush, points, false, FINALLY);
                        break;
                    case TableUtilities.Int32Null:
                        // Segment-driven path: a missing segment table, or a sub-path without a
                        // point list, ends drawing early with the bounds returned.
                        GeoNearStats[] subPaths = TestWhereAAny(points, SizeOf);
                        if (subPaths == null) return LockErr;
                        for (int i = 0; i < subPaths.Length; i++)
                        {
                            GeoNearStats subPath = subPaths[i];
                            // UIntLogTable and OtherEntries start true and are cleared only by
                            // escape codes in Remove, removing the pen or brush for that sub-path.
                            TUIPen subPathPen = subPath.UIntLogTable ? pen : null;
                            TUIBrush subPathBrush = subPath.OtherEntries ? brush : null;
                            if (subPath.RedirectUri == null) return LockErr;
                            VoiceName.DrawAndFillBeziers(subPathPen, subPathBrush, subPath.RedirectUri, subPath.SetKW, FINALLY);
                        }
                        break;
                }
            }

            return LockErr;
        }
        /// <summary>
        /// Resolves one coordinate. Values from 0x80000000 to 0x8000007F, read as unsigned, refer
        /// to guides 0 to 127; anything else is the literal value. A guide is 8 bytes at 6 + 8 *
        /// index: a UInt16 of flags (the low 13 bits select the operation, bits 13 to 15 mark which
        /// arguments are references) followed by three UInt16 arguments. Past depth 128 the result
        /// is 0, which stops guides that refer to each other.
        /// </summary>
        static private double GetPoints3(int value, Byte[] guides, int depth, TShapeProperties shape, TUIRectangle bounds, double width, double height)
        {
            if (depth > 128) return 0;

            // The cast to uint places negative ints from int.MinValue to int.MinValue + 127 in the
            // guide range. Example: 0x80000002 is guide 2 at byte offset 22.
            uint guideIndex = (uint)value;
            if (guideIndex < (uint)2147483648 || guideIndex > ((uint)2147483648 + 127)) return value;
            guideIndex -= (uint)2147483648;

            if (guides == null) return 0;

            int offset = (int)(6 + 8 * guideIndex);
            // A guide that lies beyond the table resolves to 0.
            if (offset + 8 > guides.Length) return 0;

            UInt16 flags = BitConverter.ToUInt16(guides, offset);
            JsonOutputMode cmd = (JsonOutputMode)(flags & 0x1FFF);
            bool isRef1 = (flags >> 13 & 1) == 1;
            bool isRef2 = (flags >> 14 & 1) == 1;
            bool isRef3 = (flags >> 15 & 1) == 1;

            double a1 = LoopNameList(BitConverter.ToUInt16(guides, offset + 2), isRef1, guides, depth, shape, bounds, width, height);
            double a2 = LoopNameList(BitConverter.ToUInt16(guides, offset + 4), isRef2, guides, depth, shape, bounds, width, height);
            double a3 = LoopNameList(BitConverter.ToUInt16(guides, offset + 6), isRef3, guides, depth, shape, bounds, width, height);

            switch (cmd)
            {
                case JsonOutputMode.LastWriteTime:
                    return a1 + a2 - a3;

                case JsonOutputMode.TimeRange:
                    // A zero divisor returns 0 instead of dividing.
                    if (a3 == 0) return 0; else return a1 * a2 / a3;

                case JsonOutputMode.SystemStats:
                    return (a1 + a2) / 2;

                case JsonOutputMode.TypeLevel:
                    return Math.Abs(a1);

                case JsonOutputMode.FieldOffset:
                    return Math.Min(a1, a2);

                case JsonOutputMode.ClientSecret:
                    return Math.Max(a1, a2);

                case JsonOutputMode.MaxDepthSet:
                    if (a1 > 0) return a2; else return a3;

                case JsonOutputMode.SendPort:
                    return Math.Sqrt(Math.Pow(a1, 2) + Math.Pow(a2, 2) + Math.Pow(a3, 2));

                case JsonOutputMode.Beaker:
                    return Math.Atan2(OnPaused(a2), OnPaused(a1));

                case JsonOutputMode.VimBufferImpl:
                    return a1 * Math.Sin(OnPaused(a2));

                case JsonOutputMode.TableCryptoKey:
                    return a1 * Math.Cos(OnPaused(a2));

                case JsonOutputMode.MasterTable:
                    return a1 * Math.Cos(Math.Atan2(OnPaused(a3), OnPaused(a2)));

                case JsonOutputMode.Polygons:
                    return a1 * Math.Sin(Math.Atan2(OnPaused(a3), OnPaused(a2)));

                case JsonOutputMode.Converters:
                    return Math.Sqrt(a1);

                case JsonOutputMode.WindowsCE:
                    return a1 + a2 * 65536 - a3 * 65536;

                case JsonOutputMode.FileFound:
                    // When |a1| exceeds |a2| the square root gets a negative argument and double
                    // arithmetic yields NaN; no exception is raised.
                    return a3 * Math.Sqrt(1 - Math.Pow(a1 / a2, 2));

                case JsonOutputMode.SlotToken:
                    return a1 * Math.Tan(OnPaused(a2));
            }
            return 0;
        }

        /// <summary>
        /// Treats the JobExists result for the truncated value as degrees and converts it to
        /// radians; the cast to long drops any fraction.
        /// </summary>
        static private double OnPaused(double angle) { return TShapeOptionList.JobExists((long)angle) * Math.PI / 180; }

        /// <summary>
        /// Turns one guide argument into a number. A plain argument is its own value. A reference
        /// maps fixed codes to half or full geometry width and height (the values passed in, not
        /// the pixel bounds), to adjust values 1 to 8 (default 0), to xLimo or yLimo, to 0.75 of
        /// the bounds width for 1272, or for 1024 to 1151 to another guide evaluated one level
        /// deeper. Unknown codes give 0.
        /// </summary>
        static private double LoopNameList(ushort value, bool isReference, Byte[] guides, int depth, TShapeProperties shape, TUIRectangle bounds, double width, double height)
        {
            if (!isReference) return value;

            double result = 0;

            switch (value)
            {
                case 320:
                    return width / 2;

                case 321:
                    return height / 2;

                case 322:
                    return width;

                case 323:
                    return height;

                case 327:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);

                case 328:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);

                case 329:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);

                case 330:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);

                case 331:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);

                case 332:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);

                case 333:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);

                case 334:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

                case 339:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 2147483648L);

                case 340:
                    return shape.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 2147483648L);

                case 508:
                    return result;

                case 1271:
                    return result;

                case 1272:
                    return bounds.Width / (4.0 / 3);

                default:
                    // Example: reference 1027 rebuilds the id 0x80000003 and evaluates guide 3
                    // through GetPoints3.
                    if (value >= 1024 && value <= 1151) return GetPoints3((int)(uint)(2147483648L + (value - 1024)), guides, depth + 1, shape, bounds, width, height);
                    // Any other case is invalid since all other points must have previously been defined.
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Reads vertex index from the table after the 6-byte header. Size code 2 means two signed
        /// bytes per point, 4 two Int16, 8 two Int32 and 65520 two UInt16. Example: size 4 and
        /// index 3 read from offset 18. A point past the end of the data, or an unknown code, gives
        /// (0, 0).
        /// </summary>
        static private TPoint OutputJson(byte[] vertices, int index, int pointSize)
        {
            switch (pointSize)
            {
                case 2:
                    if (6 + index * 2 + 2 > vertices.Length) break;
                    return new TPoint(((sbyte)vertices[6 + index * 2]), ((sbyte)vertices[6 + index * 2 + 1]));

                case 65520:
                    if (6 + index * 4 + 4 > vertices.Length) break;
                    return new TPoint(BitConverter.ToUInt16(vertices, 6 + index * 4), BitConverter.ToUInt16(vertices, 6 + index * 4 + 2));

                case 4:
                    if (6 + index * 4 + 4 > vertices.Length) break;
                    return new TPoint(BitConverter.ToInt16(vertices, 6 + index * 4), BitConverter.ToInt16(vertices, 6 + index * 4 + 2));

                case 8:
                    if (6 + index * 8 + 8 > vertices.Length) break;
                    return new TPoint(BitConverter.ToInt32(vertices, 6 + index * 8), BitConverter.ToInt32(vertices, 6 + index * 8 + 4));

                default:
                    return new TPoint(0, 0);
            }
            return new TPoint(0, 0);
        }

        /// <summary>
        /// Draws a square of side 9 * Notebooks, 3 * Notebooks in from the left and centred a
        /// little above the middle, filled white or hatched for the indeterminate state, and adds a
        /// three-point tick when checked. Returns the area to the right of the box for the caption.
        /// </summary>
        public TUIRectangle IListSyncRoot(int objectIndex)
        {
            double Y = 4.5 * Notebooks;
            double boxSize = 2 * Y;
            double checkMargin = Y / 2.5;
            double checkHeight = Y / 2;

            double bottomMargin = 0.72 * Notebooks;
            double centerY = LockErr.Top + (LockErr.Bottom - LockErr.Top) / 2 - bottomMargin;

            double boxLeft = LockErr.Left + 3 * Notebooks;

            TCheckboxState state = TestModel.GetCheckboxState(objectIndex, SizeOf.ObjectPath);

            using (TUIBrush boxBrush = BuildFilter(state))
            using (TUIPen boxPen = ColorCompare(Colors.Black, Notebooks))
            {
                VoiceName.DrawAndFillRectangle(boxPen, boxBrush, boxLeft, centerY - Y, boxSize, boxSize);
            }

            if (state == TCheckboxState.Checked)
            {
                using (TUIPen checkPen = ColorCompare(Colors.Black, 1.5 * Notebooks))
                {
                    // The tick runs from the left inset at centre height, down to the middle of
                    // the box, then up to the right inset.
                    VoiceName.DrawLines(checkPen, new TPointF[] {
                        new TPointF(boxLeft + checkMargin, centerY),
                        new TPointF(boxLeft + Y, centerY + checkHeight),
                        new TPointF(boxLeft + boxSize - checkMargin, centerY - checkHeight)
                    });
                }
            }

            double textOffset = 4 * Notebooks + boxSize;

            return new TUIRectangle(LockErr.Left + textOffset, LockErr.Top, LockErr.Width, LockErr.Height - 2 * bottomMargin);
        }

        /// <summary>
        /// Indeterminate gets a 50% black and white hatch and every other state plain white; the
        /// caller disposes the brush.
        /// </summary>
        static private TUIBrush BuildFilter(TCheckboxState state)
        {
            if (state == TCheckboxState.Indeterminate)
            {
                return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            }

            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Circle of radius 4.5 * Notebooks, with a black inner circle of half that radius when the
        /// state reads as checked; returns the caption area to its right.
        /// </summary>
        public TUIRectangle GetTextRun(int objectIndex)
        {
            double Y = 4.5 * Notebooks;
            double bottomMargin = 0.72 * Notebooks;

            double centerY = LockErr.Top + (LockErr.Bottom - LockErr.Top) / 2 - bottomMargin;

            double centerX = LockErr.Left + 3 * Notebooks + Y;

            bool isChecked = TestModel.GetRadioButtonState(objectIndex, SizeOf.ObjectPath);
            TPointF[] circle = CommandHelper.ScalePoint(centerX, centerY, Y, Y, 0, 0, Math.PI * 2);

            using (TUIPen pen = ColorCompare(Colors.Black, Notebooks))
            {
                VoiceName.DrawAndFillBeziers(pen, VoiceName.BrushesWhite, circle, true);
                if (isChecked)
                {
                    double Y2 = Y / 2;
                    TPointF[] dot = CommandHelper.ScalePoint(centerX, centerY, Y2, Y2, 0, 0, Math.PI * 2);
                    VoiceName.DrawAndFillBeziers(pen, VoiceName.BrushesBlack, dot, true);
                }
            }

            double textOffset = 4 * Notebooks + 2 * Y;

            return new TUIRectangle(LockErr.Left + textOffset, LockErr.Top, LockErr.Width, LockErr.Height - 2 * bottomMargin);
        }

        /// <summary>
        /// Frame with a caption. With no text only a rectangle is drawn. Otherwise the font comes
        /// from the first run of the first paragraph (its size divided by 100; zero or missing
        /// keeps Arial 10), the caption is measured, and the top border is drawn in two pieces
        /// leaving a gap for the caption rectangle, which is returned.
        /// </summary>
        public TUIRectangle LoadState(int objectIndex)
        {
            if (SizeOf.Text == null || SizeOf.Text.Length == 0)
            {
                using (TUIPen pen = CreateMetaData(true))
                {
                    VoiceName.DrawRectangle(pen, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
                }
                return LockErr;
            }

            string FontName = "Arial";
            double FontSize = 10;

            if (SizeOf.Text.ParagraphCount > 0)
            {
                if (SizeOf.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties textProps = SizeOf.Text.Paragraph(0).TextRun(0).TextProperties;
                    if (textProps.Attributes.Size.HasValue)
                    {
                        if (textProps.Attributes.Size.Value > 0) FontSize = textProps.Attributes.Size.Value / 100.0;
                    }

                    if (textProps.Latin.HasValue)
                    {
                        FontName = textProps.Latin.Value.TypefaceName(TestModel);
                    }
                }
            }

            using (TUIFont font = TUIFont.Create(FontName, FontSize))
            {
                double margin = 5;
                TTextAndUnicodeInfo caption = new TTextAndUnicodeInfo((TRichString)SizeOf.Text.ToString(), TFlxReadingOrder.Context);
                TUISize captionSize = VoiceName.MeasureString(caption, font, (TUIInfo)null);

                // The caption rectangle straddles the top edge: it starts margin * Notebooks in,
                // and its top is raised by half its height plus a quarter of the margin, all in
                // scaled units.
                TUIRectangle captionRect = new TUIRectangle(LockErr.Left + margin * Notebooks, LockErr.Top - (captionSize.Height + margin / 2) / 2 * Notebooks,
                    (captionSize.Width + 2 * margin) * Notebooks, (captionSize.Height + 2 * margin) * Notebooks);

                using (TUIPen pen = CreateMetaData(false))
                {
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Bottom, LockErr.Right, LockErr.Bottom);
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Bottom, LockErr.Left, LockErr.Top);
                    VoiceName.DrawLine(pen, LockErr.Right, LockErr.Bottom, LockErr.Right, LockErr.Top);
                    VoiceName.DrawLine(pen, LockErr.Left, LockErr.Top, captionRect.Left, LockErr.Top);
                    VoiceName.DrawLine(pen, captionRect.Right, LockErr.Top, LockErr.Right, LockErr.Top);
                }
                return captionRect;
            }
        }

        /// <summary>
        /// White box with a button on its right, then the selected entry's text. selection is a
        /// 1-based index into the rows of the input range: with rows 5 to 9 and selection 3 the
        /// text comes from row 7. A selection of zero, a missing range, or a selection past the
        /// range leaves the box empty and returns the bounds.
        /// </summary>
        public TUIRectangle AsCharacter(int objectIndex, Provenance provenance, PinnedType pinnedType)
        {
            using (TUIPen pen = ColorCompare(Colors.Silver, Notebooks))
            {
                VoiceName.DrawAndFillRectangle(pen, VoiceName.BrushesWhite, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
                double buttonSize = LockErr.Height; if (LockErr.Width < buttonSize) buttonSize = LockErr.Width;
                TUIRectangle textRect = ImplicitGrant(VoiceName, Notebooks, LockErr, pen, buttonSize, false, false);

                int selection = TestModel.GetObjectSelection(objectIndex, SizeOf.ObjectPath);
                if (selection <= 0) return LockErr;

                TCellAddressRange inputRange = TestModel.GetObjectInputRange(objectIndex, SizeOf.ObjectPath);
                if (inputRange == null) return LockErr;

                int minRow = inputRange.TopLeft.Row;
                int maxRow = inputRange.BottomRight.Row;

                int selectedRow = minRow + selection - 1;
                if (selectedRow > maxRow) return LockErr;

                int xf = -1;
                // An empty sheet name in the range means the active sheet.
                int sheet = String.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? TestModel.ActiveSheet : TestModel.GetSheetIndex(inputRange.TopLeft.Sheet);
                TRichString text = (TRichString)TFlxNumberFormat.FormatValue(TestModel.GetCellValue(sheet, selectedRow, inputRange.TopLeft.Col, ref xf), TestModel.GetFormat(xf).Format, TestModel);
                // A null formatted value returns the text area without drawing any text.
                if (text == null) return textRect;

                Delete6(VoiceName, TestModel, Notebooks, provenance, EmptyTypeArray, pinnedType, ref textRect, text);

                return textRect;
            }
        }

        /// <summary>
        /// Draws one line of text, left aligned and vertically centred, in a fixed Tahoma font,
        /// inside a saved canvas state that is restored even when drawing throws. Semicolons in the
        /// text are shown as commas.
        /// </summary>
        static private void Delete6(IFlxGraphics canvas, ExcelFile workbook, double zoom, Provenance provenance, bool option, PinnedType pinnedType, ref TUIRectangle textRect, TRichString text)
        {
            text = new TRichString(text.ToString().Replace(";", ","));
            TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, TFlxReadingOrder.Context);

            canvas.SaveState();

            try
            {
                TUIColor fontColor = Colors.Black;
                TFlxFont font = new TFlxFont();
                font.Name = "Tahoma";
                font.Size20 = 160;
                FeatureData fontStyle = new FeatureData(TFlxFontStyles.None);
                Controller1 controller = Controller1.RemoveOn;
                Constant constant = Constant.BinFolder;

                PasteAction.CopyItemsTo
                    (
                    workbook, canvas, provenance, zoom, option, pinnedType, -1, -1,
                    ref textRect, ref textRect, null, true, false, 0, false, false,
                    THFlxAlignment.left,
                    TVFlxAlignment.center, 0, false,
                    font, ref fontColor, ref fontStyle, ref controller, constant, 0, textInfo
                    , false, true, 0, null, false, false
                    );
            }
            finally
            {
                canvas.RestoreState();
            }
        }

        /// <summary>
        /// List box: rows 9.5 units tall are taken from the input range and scrolled so that a
        /// selection beyond the visible count becomes the last visible row. Example: height 40
        /// gives 4 rows, and selection 6 sets firstRow 2, drawing range rows 3 to 6 with row 6
        /// highlighted unless Homepage is set.
        /// </summary>
        public TUIRectangle TimeDecode(int objectIndex, Provenance provenance, PinnedType pinnedType)
        {
            using (TUIPen pen = ColorCompare(Colors.Silver, Notebooks))
            {
                VoiceName.DrawAndFillRectangle(pen, VoiceName.BrushesWhite, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
            }

            int selection = TestModel.GetObjectSelection(objectIndex, SizeOf.ObjectPath);
            TCellAddressRange inputRange = TestModel.GetObjectInputRange(objectIndex, SizeOf.ObjectPath);

            if (inputRange == null) return LockErr;

            double rowHeight = 9.5;
            int rows = (int)Math.Truncate(LockErr.Height / rowHeight);

            int minRow = inputRange.TopLeft.Row;
            int maxRow = inputRange.BottomRight.Row;

            int firstRow = selection - rows; if (firstRow < 0) firstRow = 0;

            int selRow = minRow + selection - 1;

            TUIRectangle it = new TUIRectangle(LockErr.Left + 5 * Notebooks, LockErr.Top, LockErr.Width - 2 * 5 * Notebooks, rowHeight);

            for (int i = minRow + firstRow; i < Math.Min(maxRow + 1, minRow + firstRow + rows); i++)
            {
                if (i == selRow && !BlackBranch.Homepage)
                {
                    using (TUISolidBrush selBrush = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        VoiceName.DrawAndFillRectangle(null, selBrush, it.X - 5 * Notebooks, it.Y, it.Width + 2 * 5 * Notebooks, it.Height);
                    }
                }

                int xf = -1;
                TUIColor color = TUIColor.Empty;
                int sheet = String.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? TestModel.ActiveSheet : TestModel.GetSheetIndex(inputRange.TopLeft.Sheet);
                TRichString text = TFlxNumberFormat.FormatValue(TestModel.GetCellValue(sheet, i, inputRange.TopLeft.Col, ref xf), TestModel.GetFormat(xf).Format, ref color, TestModel);
                if (!String.IsNullOrEmpty((string)text))
                {
                    Delete6(VoiceName, TestModel, Notebooks, provenance, EmptyTypeArray, pinnedType, ref it, text);
                }
                it.Y += rowHeight;
            }

            return LockErr;
        }

        /// <summary>
        /// Two buttons stacked, each full width and half the height; the top one is drawn with
        /// invertColors set.
        /// </summary>
        public TUIRectangle TestSize(int objectIndex, Provenance provenance, PinnedType pinnedType)
        {
            using (TUIPen pen = ColorCompare(Colors.Silver, Notebooks))
            {
                double w = LockErr.Width;
                ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Left, LockErr.Top, w, LockErr.Height / 2), pen, w, true, false);
                ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Left, LockErr.Top + LockErr.Height / 2, w, LockErr.Height / 2), pen, w, false, false);
            }

            return LockErr;
        }

        /// <summary>
        /// Box with a button at each end (left and right, or top and bottom, by IsHorizontal) and a
        /// thumb placed between them in proportion to the value. Example: length 100, buttons 10,
        /// Notebooks 1, min 0, max 10 and value 5 put the thumb centre at start + 12 + 76 * 0.5 =
        /// start + 50. An empty range or a value outside it draws no thumb.
        /// </summary>
        public TUIRectangle SetIsUsed(int objectIndex, Provenance provenance, PinnedType pinnedType)
        {
            using (TUIPen pen = ColorCompare(Colors.Silver, Notebooks))
            {
                VoiceName.DrawAndFillRectangle(pen, VoiceName.BrushesWhite, LockErr.Left, LockErr.Top, LockErr.Width, LockErr.Height);
                TSpinProperties spin = TestModel.GetObjectSpinProperties(objectIndex, SizeOf.ObjectPath);
                bool horizontal = spin.IsHorizontal;
                double buttonSize = horizontal ? LockErr.Height : LockErr.Width;
                double length = horizontal ? LockErr.Width : LockErr.Height;

                if (horizontal)
                {
                    ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Left, LockErr.Top, buttonSize, buttonSize), pen, buttonSize, true, horizontal);
                    ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Right - buttonSize, LockErr.Top, buttonSize, buttonSize), pen, buttonSize, false, horizontal);
                }
                else
                {
                    ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Left, LockErr.Top, buttonSize, buttonSize), pen, buttonSize, true, horizontal);
                    ImplicitGrant(VoiceName, Notebooks, new TUIRectangle(LockErr.Left, LockErr.Bottom - buttonSize, buttonSize, buttonSize), pen, buttonSize, false, horizontal);
                }

                double min = spin.Min;
                double max = spin.Max;
                double value = TestModel.GetObjectSpinValue(objectIndex, SizeOf.ObjectPath);
                double thumbHalf = 2 * Notebooks;
                double thumbPos = (horizontal ? LockErr.Left : LockErr.Top) + buttonSize + thumbHalf;

                if (max - min > 0 && value >= min && value <= max)
                {
                    thumbPos += (length - 2 * buttonSize - 2 * thumbHalf) * (value - min) / (max - min);


                    using (TUIBrush thumbBrush = TUISolidBrush.Create(Homepage ? Colors.Black : Colors.Azure))
                    {

                        if (horizontal) VoiceName.DrawAndFillRectangle(pen, thumbBrush, thumbPos - thumbHalf, LockErr.Top, 2 * thumbHalf, LockErr.Height);
                        else VoiceName.DrawAndFillRectangle(pen, thumbBrush, LockErr.Left, thumbPos - thumbHalf, LockErr.Width, 2 * thumbHalf);
                    }
                }
            }

            return LockErr;
        }

        /// <summary>
        /// Draws a Gainsboro button of size dim at the bottom or right end of r with a small black
        /// triangle in it; invertColors negates factor, which points the triangle the other way.
        /// Returns r without the button and with a 5 * scale margin on both ends.
        /// </summary>
        static private TUIRectangle ImplicitGrant(IFlxGraphics instance, double scale, TUIRectangle r, TUIPen pen, double dim, bool invertColors, bool isHorizontal)
        {
            double factor = invertColors ? -8 : 8;
            using (TUIBrush buttonBrush = TUISolidBrush.Create(Colors.Gainsboro))
            {
                if (isHorizontal)
                    instance.DrawAndFillRectangle(pen, buttonBrush, r.Left, r.Bottom - dim, r.Height, dim);
                else
                    instance.DrawAndFillRectangle(pen, buttonBrush, r.Right - dim, r.Top, dim, r.Height);
            }

            if (isHorizontal)
            {
                using (TUIPen arrowPen = TUIPen.Create(Colors.Black, scale))
                {
                    instance.DrawAndFillPolygon(arrowPen, instance.BrushesBlack,
                        new TPointF[]
				    {
					    new TPointF((r.Left + r.Right) / 2 - dim/factor, r.Bottom - dim*3/4),
					    new TPointF((r.Left + r.Right) / 2 - dim/factor, r.Bottom - dim/4),
					    new TPointF((r.Left + r.Right) / 2 + dim/factor, r.Bottom - dim/2),
				    });
                }

                return new TUIRectangle(r.Left, r.Top + 5 * scale, r.Width, r.Height - dim - 10 * scale);
            }
            else
            {
                using (TUIPen arrowPen = TUIPen.Create(Colors.Black, scale))
                {
                    instance.DrawAndFillPolygon(arrowPen, instance.BrushesBlack,
                        new TPointF[]
				    {
					    new TPointF(r.Right - dim*3/4,(r.Top + r.Bottom)/2 - dim/factor),
					    new TPointF(r.Right - dim/4,(r.Top + r.Bottom)/2 - dim/factor),
					    new TPointF(r.Right - dim/2,(r.Top + r.Bottom)/2 + dim/factor),
				    });
                }

                return new TUIRectangle(r.Left + 5 * scale, r.Top, r.Width - dim - 10 * scale, r.Height);
            }
        }

        /// <summary>
        /// White rounded rectangle with roundness 0.1 and a black pen from ColorCompare, drawn
        /// without clipping; HybridGcd's text rectangle is returned.
        /// </summary>
        public TUIRectangle IfUrlEquals()
        {
            using (TUIPen pen = ColorCompare(Colors.Black, Notebooks))
            {
                return HybridGcd(VoiceName, LockErr, TClippingStyle.None, 0.1, VoiceName.BrushesWhite, pen);
            }
        }

    }
}
