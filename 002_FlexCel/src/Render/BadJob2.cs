/*
 * Renders drawing objects onto the FileScanJob held in RebootComputer: preset shapes, lines with
 * arrowheads, pictures, custom vertex geometry, and form controls driven by check box, radio
 * button, selection and spin state. Each instance method reads the bounds in LogRecord and the
 * options in RetReg, builds point arrays, passes them through HomeController.JTokenWriter, and
 * draws them with a pen from ExplicitUnsafe and a brush from TestRgba under the clipping style in
 * ErrorOccurred. Most methods return a text rectangle, usually after HomeController.NestedArray.
 * Curved outlines are built from quarter-ellipse Bezier pieces made by Explain and straight pieces
 * made by TestCanLimit or FullLine, so after a start point the arrays grow in runs of three. Pens
 * and brushes live only inside using blocks, and a derived shaded brush is disposed only when one
 * was actually created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render 
{
#pragma warning disable 1591    // Disable missing XML comment warnings

    /// <summary>
    /// Instance members share RebootComputer (every drawing call goes to it), LogRecord (the shape
    /// bounds), RetReg (flips, options, text and object path), ErrorOccurred (the clipping style
    /// passed to each fill), MaxForwards (the workbook queried by the form controls) and Tagger (a
    /// scale factor for control sizes). None of these are declared in this class.
    /// </summary>
    internal class BadJob2 : HomeController { 
        /// <summary>
        /// Adds no state of its own; all seven values go straight to the HomeController
        /// constructor.
        /// </summary>
        public BadJob2(FileScanJob Intent, ExcelFile SomeScope, TShapeProperties Keyboard, Topics Running, TUIRectangle EntryName, Double ActivationClassName, TClippingStyle Continue) : base(Intent, SomeScope, Keyboard, Running, EntryName, ActivationClassName, Continue) { }

        /// <summary>
        /// Draws one picture. At the MemberIsHidden call sites, EmailToSend, Derive, RemoteUrl and
        /// NextAttempt carry the pictureTransparent, pictureBrightness, pictureContrast and
        /// pictureGamma options, and SomeNodes carries a fill colour. TestRateInSeconds and
        /// StubsSkeletonsOnly carry the two pictureActive flags, IsObsolete the target bounds,
        /// IsAdded the encoded image bytes, and Bounded and DayList the horizontal and vertical
        /// flips. The steps are load, crop, optional grayscale and bilevel conversion, flip set-up,
        /// and then the DoEscapeTest call.
        /// </summary>
        internal static void AddAwaiter(FileScanJob Accept, TCropArea ExEvaluationContext, long EmailToSend, int Derive, int RemoteUrl, int NextAttempt, TUIColor SomeNodes, bool TestRateInSeconds, bool StubsSkeletonsOnly, TUIRectangle IsObsolete, MemoryStream IsAdded, bool Bounded, bool DayList)
        {
            // DeleteAlice reads from the stream's current position, so the stream must be rewound
            // after being filled.
            IsAdded.Position = 0;

            // The using owns the decoded image on every exit path. Converted copies made below are
            // tracked and disposed separately, so the original is never disposed twice.
            using(TUIImage MmrImage = DeleteAlice(IsAdded, IsObsolete))
            {
                // Decoding or drawing errors raised as ExternalException or FlexCelException are
                // caught below. They become a traced corrupt-image error, and the picture is
                // skipped instead of aborting the whole render.
                try
                {
                    // Stays true unless the crop values leave no visible area; the check before
                    // drawing reads it.
                    bool CropArea = true;
                    // With no crop options set, the whole image in pixel units is the source area.
                    TUIRectangle ImageArea = new TUIRectangle(0, 0, MmrImage.Width, MmrImage.Height);
                    // The crop arithmetic runs only when at least one side is non-zero, so
                    // uncropped pictures keep their exact integer size.
                    if (ExEvaluationContext.CropFromLeft != 0 || ExEvaluationContext.CropFromRight != 0 || ExEvaluationContext.CropFromTop != 0 || ExEvaluationContext.CropFromBottom != 0)
                    {
                        double Height = MmrImage.Height;
                        // Crop values are fractions of 65536 of the image size. For a
                        // 200-pixel-wide image, CropFromLeft 16384 gives MinX = 16384 × 200 /
                        // 65536 = 50 pixels.
                        double YPixelsPerUnit = Height / 65536;
                        double Width = MmrImage.Width;
                        double XPixelsPerUnit = Width / 65536;
                        double MinX = ExEvaluationContext.CropFromLeft * XPixelsPerUnit;
                        double MinY = ExEvaluationContext.CropFromTop * YPixelsPerUnit;
                        // The right and bottom crops are measured inward from the far edges. With
                        // width 200 and CropFromRight 32768, MaxX = 200 − 100 = 100.
                        double MaxX = Width - ExEvaluationContext.CropFromRight * XPixelsPerUnit;
                        double MaxY = Height - ExEvaluationContext.CropFromBottom * YPixelsPerUnit;

                        // A left crop past the image width, or left and right crops that overlap,
                        // mark the area as empty. For example, left 40000 plus right 40000 gives
                        // MaxX below MinX.
                        if (MinX > Width) CropArea = false;
                        if (MinY > Height) CropArea = false;
                        if (MaxX < MinX) CropArea = false;
                        if (MaxY < MinY) CropArea = false;

                        // The rectangle is built even for an empty crop; the CropArea flag and the
                        // positive-size check below decide whether anything is drawn.
                        ImageArea = new TUIRectangle(MinX, MinY, MaxX - MinX, MaxY - MinY);
                    }

                    // Nothing is drawn for an empty crop or a zero-sized source area. The using
                    // block still releases the decoded image.
                    if (CropArea && ImageArea.Width > 0 && ImageArea.Height > 0)
                    {
                        // Image starts as an alias of MmrImage. Whenever it later points at a
                        // converted copy, this method owns that copy and must dispose it.
                        TUIImage Image = MmrImage;
                        try
                        {
                            // The flag read with argument 2 of pictureActive selects grayscale.
                            // The converted copy replaces Image, and the original stays with the
                            // using.
                            if (StubsSkeletonsOnly)
                            {
                                Image = MmrImage.ConvertToGrayscale();
                                // Once the pixels are converted, the raw stream no longer matches
                                // Image, so DoEscapeTest is given null instead of the original
                                // bytes.
                                IsAdded = null;
                            }

                            // The flag read with argument 1 of pictureActive selects bilevel
                            // output, applied after any grayscale step.
                            if (TestRateInSeconds)
                            {
                                IsAdded = null;
                                // BiLevelImage starts equal to Image, so if the conversion throws,
                                // the finally block still leaves Image pointing at a valid
                                // reference.
                                TUIImage BiLevelImage = Image;
                                try
                                {
                                    BiLevelImage = Image.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // Releases the intermediate grayscale copy before it is
                                    // replaced. The original decoded image is never disposed here,
                                    // because the using owns it.
                                    if (!ReferenceEquals(Image, MmrImage)) Image.Dispose();
                                    Image = BiLevelImage;
                                }
                            }

                            // Sets up the flip before drawing and returns the rectangle to draw
                            // into. When a flip is applied, the target's state must be restored
                            // afterwards.
                            TUIRectangle TransformedRect = SetIndexerTest(Accept, IsObsolete, Bounded, DayList);
                            try
                            {
                                // Hands over the processed image, the flipped destination, the
                                // source crop area, the colour adjustments and, when no conversion
                                // happened, the raw stream.
                                Accept.DoEscapeTest(Image, TransformedRect, ImageArea, EmailToSend, Derive, RemoteUrl, NextAttempt, SomeNodes, IsAdded);
                            }
                            finally
                            {
                                // Mirrors SetIndexerTest, which calls InstallService only when a
                                // flip is requested. StaticMembers therefore runs under the same
                                // condition, and in a finally block, so a failed draw still
                                // restores the target.
                                if (Bounded || DayList) Accept.StaticMembers();
                            }
                        }
                        finally
                        {
                            // Disposes whichever converted copy Image now holds; the untouched
                            // original is left to the outer using.
                            if (!ReferenceEquals(Image, MmrImage)) Image.Dispose();
                        }
                    }
                }
                catch (System.Runtime.InteropServices.ExternalException ex)
                {
                    // Only traced when tracing is enabled; either way the exception is swallowed
                    // and rendering continues.
                    if(FlexCelTrace.Condition)FlexCelTrace.LineBreak(new TRenderCorruptImageError(ex.Message));
                }
                catch (FlexCelException ex)
                {
                    if(FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TRenderCorruptImageError(ex.Message));
                }
            }
        }

/// <summary>
/// Prepares a flipped draw. With neither flip it returns the rectangle unchanged and touches
/// nothing. Otherwise it calls InstallService, applies a scale through GetUsers with −1 on each
/// flipped axis, and maps the rectangle's corner on the flipped sides through ReadUndefined with a
/// matching matrix. The mapped point becomes the origin of a rectangle of the same size. The caller
/// must call StaticMembers afterwards, as AddAwaiter does.
/// </summary>
private static TUIRectangle SetIndexerTest(FileScanJob Host, TUIRectangle Computer, bool SummmComputer, bool SummComputer)
{
    // The early return skips InstallService, so the caller must not call StaticMembers in this
    // case.
    if (!SummmComputer && !SummComputer) return Computer;
    Host.InstallService();

    TPointF Point;
    // SummmComputer is the horizontal flip and SummComputer the vertical flip, as passed from
    // AddAwaiter's Bounded and DayList.
    if (SummmComputer)
    {
        if (SummComputer)
        {
            // Both axes flipped: the scale is (−1, −1), and the bottom-right corner is the one
            // mapped, because after a double flip it becomes the drawing origin.
            Host.GetUsers(-1, -1);
        double[] Matrix = new double[] {-1, 0, 0, -1, 0, 0}; //flip X and Y
            Point = Host.ReadUndefined(new TPointF(Computer.Right, Computer.Bottom), Matrix);
        }
        else
        {
            // Horizontal flip only: the scale is (−1, 1), and the matrix negates X only. For a
            // rectangle from x = 10 to 60, the corner passed in is (60, Top).
            Host.GetUsers(-1, 1);
        double[] Matrix = new double[] {-1, 0, 0, 1, 0, 0}; //flip X
            Point = Host.ReadUndefined(new TPointF(Computer.Right, Computer.Top), Matrix);
        }
    }
    else
    {
        // Vertical flip only: the scale is (1, −1), and the bottom-left corner is mapped through a
        // matrix that negates Y.
        Host.GetUsers(1, -1);
        double[] Matrix = new double[] {1, 0, 0, -1, 0, 0}; //flip Y
        Point = Host.ReadUndefined(new TPointF(Computer.Left, Computer.Bottom), Matrix);
    }

    // Width and height are kept; only the origin moves to the mapped corner.
    return new TUIRectangle(Point.X, Point.Y, Computer.Width, Computer.Height);

}

        /// <summary>
        /// Decodes the stream into an image. Large metafiles are replaced by a raster version sized
        /// to the target. On any exception the decoded image is disposed before rethrowing, so the
        /// caller either receives an image it owns or gets an exception with nothing left open.
        /// </summary>
        private static TUIImage DeleteAlice(MemoryStream Non, TUIRectangle Name)
        {
            TUIImage MmrImage = TUIImage.FromStream(Non);
            try
            {
                // Degenerate images are returned untouched and skip the metafile size test.
                if (MmrImage.Width <= 0 || MmrImage.Height <= 0) return MmrImage;
                // Only metafiles more than twice the target size in either direction are
                // rasterized. For a 100×80 target, a 250×60 metafile qualifies because 250 > 200.
                if (MmrImage.IsMetafile && (MmrImage.Width > Name.Width * 2 || MmrImage.Height > Name.Height * 2))
                {
                    try
                    {
                        return MmrImage.RasterMetafile(Name);
                    }
                    finally
                    {
                        // The original metafile is released once the raster copy exists, or once
                        // RasterMetafile has thrown.
                        MmrImage.Dispose();
                        // Clearing the local stops the catch below from disposing the same image
                        // again if RasterMetafile threw.
                        MmrImage = null;
                    }
                }
            }
            catch
            {
                if (MmrImage != null) MmrImage.Dispose();
                // Rethrows the original exception after cleanup, so AddAwaiter's handlers still
                // see its type.
                throw;
            }

            return MmrImage;
        }

        /// <summary>
        /// Collects the four crop options into one TCropArea. Options missing from the list leave
        /// the corresponding field as new TCropArea() set it. Each value is truncated to int.
        /// </summary>
        private static TCropArea UpdateByMask(TShapeOptionList O)
        {
            TCropArea CropArea = new TCropArea();
            HelpHost hl;
            
            hl = O[TShapeOption.cropFromRight];
            if (hl != null) CropArea.CropFromRight = (int)hl.LogFactory;

            hl = O[TShapeOption.cropFromTop];
            if (hl != null) CropArea.CropFromTop = (int)hl.LogFactory;

            hl = O[TShapeOption.cropFromLeft];
            if (hl != null) CropArea.CropFromLeft = (int)hl.LogFactory;

            hl = O[TShapeOption.cropFromBottom];
            if (hl != null) CropArea.CropFromBottom = (int)hl.LogFactory;

            return CropArea;
        }

        /// <summary>
        /// Draws a picture shape. It pulls the image bytes for the object at index Return into a
        /// memory stream, then, depending on SecconSize.PageUp, either fills the background, draws
        /// the picture and outlines it, or draws a fallback. A FileNotFoundException from fetching
        /// the image is traced and the shape is left undrawn; other exceptions propagate.
        /// </summary>
        internal void MemberIsHidden(IEmbeddedObjects Listener, int Return)
        {
            // Stays Unknown when GetImage finds no picture; the draw calls below test for that and
            // skip the picture.
            TXlsImgType SendKind = TXlsImgType.Unknown;

            using (MemoryStream EventTarget = new MemoryStream())
            {
                try
                {
                    Listener.GetImage(Return, RetReg.ObjectPath, ref SendKind, EventTarget, true);
                    // GetImage leaves the stream positioned after what it wrote, so it is rewound
                    // before any reader uses it.
                    EventTarget.Position = 0;

                    // The pen and brush are created with fixed flags here and disposed at the end
                    // of the using; either may be null, and each use checks for that.
                    using (TUIPen Underline = ChangeLinePart(false))
                    using (TUIBrush Triggers = ToIterator(true))
                    {
                        // In this mode the order is background fill, then picture, then outline,
                        // so the outline stays visible over the image.
                        if (SecconSize.PageUp == TheGetMethod.Behaviors)
                        {
                            if (Triggers != null) RebootComputer.ScanTypes(Triggers, LogRecord);
                            // Passes every picture option straight through with defaults: no
                            // transparent colour (−1), brightness 0, contrast 0x10000, gamma 0,
                            // and no fill colour.
                            if (SendKind != TXlsImgType.Unknown) AddAwaiter(RebootComputer, UpdateByMask(RetReg.ShapeOptions), RetReg.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureGamma,0), TUIColor.Empty, RetReg.ShapeOptions.AsBool(TShapeOption.pictureActive,false, 1), RetReg.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), LogRecord, EventTarget, RetReg.FlipH, RetReg.FlipV);
                            if (Underline != null) RebootComputer.TypesEqual(Underline, LogRecord.Left, LogRecord.Top, LogRecord.Width, LogRecord.Height);
                        }
                        else
                        {
                            // In the other mode, a non-null pen leads to a fill call instead of
                            // the picture; the picture branch runs only when the pen is null.
                            if (Underline != null) RebootComputer.ScanTypes(Triggers, LogRecord);
                            else if (SendKind != TXlsImgType.Unknown)
                            {
                                // The picture here gets a fill colour: the brush's colour when it
                                // is a solid brush, otherwise gray.
                                TUIColor Filled = Colors.Gray;
                                TUISolidBrush SolidBrush = Triggers as TUISolidBrush;
                                if (SolidBrush != null) Filled = SolidBrush.Color;

                                AddAwaiter(RebootComputer, UpdateByMask(RetReg.ShapeOptions), RetReg.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), RetReg.ShapeOptions.AsInt32(TShapeOption.pictureGamma,0), Filled, RetReg.ShapeOptions.AsBool(TShapeOption.pictureActive,false, 1), RetReg.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), LogRecord, EventTarget, RetReg.FlipH, RetReg.FlipV);
                            }
                        }
                    }
                }
                catch (FileNotFoundException ex) { if (FlexCelTrace.Condition) FlexCelTrace.LineBreak(new TRenderErrorDrawingImageError(ex.Message)); }
            }
        }

/// <summary>
/// Fills and strokes an ellipse centred on (HalfWidth, HalfHeight) with radii Width and Height,
/// using a solid brush in the pen's colour. A null pen draws nothing. It is used for oval
/// arrowheads.
/// </summary>
private static void SeatGrid(FileScanJob TextToDisplay, TUIPen Row, Double HalfWidth, Double HalfHeight, Double Width, Double Height)
{
    // OfEventType expects the left and top of the bounding box, hence centre minus radius. The
    // first point lands at (HalfWidth, HalfHeight − Height), the top of the ellipse.
    TPointF[] Points = OfEventType(HalfWidth-Width, HalfHeight-Height, Width, Height);
    if(Row!=null)
    {
        using(TUIBrush SolidBrush = TUISolidBrush.Create(Row.Color))
            TextToDisplay.MultiQualifier(Row, SolidBrush, Points);
    }
}


/// <summary>
/// Draws one arrowhead whose tip is at (X1, Y1) and whose direction comes from the point (Height,
/// Width). The parameter names are positional here: Height is the X and Width the Y of the
/// from-point. Header is the length factor and Footer the width factor, from GetModuleList and
/// OnNameChanging. Open heads are drawn as a stroked polyline, other styles as filled polygons or
/// an ellipse.
/// </summary>
private static void RepairDatabase(FileScanJob CustomPage, TUIPen Orientation, Double Height, Double Width, double X1, double Y1, TArrowStyle ErrorMessage, Double Header, Double Footer, TClippingStyle LogClass)
{
    if (ErrorMessage == TArrowStyle.None) return;
    // Distance from the from-point to the tip; sin and cos below are the direction components
    // divided by this length.
    Double Len = Math.Sqrt((double)(X1 - Height) * (X1 - Height) + (double)(Y1 - Width) * (Y1 - Width));
    Double sin = 0;
    // Each component is computed only when it is non-zero, which avoids 0/0 when the two points
    // coincide. In that case sin and cos stay 0 and every point collapses onto the tip.
    if (X1 != Height) sin = (X1 - Height) / Len;
    Double cos = 0;
    if (Y1 != Width) cos = (Y1 - Width) / Len;

    // An oval head is an ellipse centred on the tip with radii Header and Footer, independent of
    // direction.
    if (ErrorMessage == TArrowStyle.Oval)
    {
        SeatGrid(CustomPage, Orientation, X1, Y1, Header, Footer);
        return;
    }

    int PointCount = 3;
    // Stealth adds an inner notch point and Diamond has four corners; the other styles are
    // three-point triangles.
    if (ErrorMessage == TArrowStyle.Stealth || ErrorMessage == TArrowStyle.Diamond) PointCount = 4;

    TPointF[] pts = new TPointF[PointCount];
    if (ErrorMessage == TArrowStyle.Diamond)
    {
        // Diamond corners lie Footer away across the line and Header away along it, on both sides
        // of the tip, so the tip sits at the centre.
        pts[0] = new TPointF(X1 + Footer * cos, Y1 - Footer * sin);
        pts[1] = new TPointF(X1 + Header * sin, Y1 + Header * cos);
        pts[2] = new TPointF(X1 - Footer * cos, Y1 + Footer * sin);
        pts[3] = new TPointF(X1 - Header * sin, Y1 - Header * cos);
    }
    else
    {
        // Triangle base corners sit 2 × Header back from the tip and Footer to each side. From
        // (0,0) to tip (10,0) with Header = Footer = 2.8: sin = 1 and cos = 0, giving (4.4, −2.8),
        // (10, 0) and (4.4, 2.8).
        pts[0] = new TPointF(X1 - 2 * Header * sin + Footer * cos, Y1 - 2 * Header * cos - Footer * sin);
        pts[1] = new TPointF(X1, Y1);
        pts[2] = new TPointF(X1 - 2 * Header * sin - Footer * cos, Y1 - 2 * Header * cos + Footer * sin);
    }

    if (ErrorMessage == TArrowStyle.Stealth)
    {
        // The fourth stealth point pulls the back of the triangle in to 2/3 of Header behind the
        // tip; in the example above that is (8.13, 0).
        pts[3] = new TPointF(X1 - Header * 2.0 / 3 * sin, Y1 - Header * 2.0 / 3 * cos);
    }

    // Open heads are only stroked, and only when no clipping style is active. A clip-only pass has
    // nothing to fill, so it draws nothing.
    if (ErrorMessage == TArrowStyle.Open)
    {
        if (LogClass == TClippingStyle.None) CustomPage.TestInsertAt(Orientation, pts);
        return;
    }

    // Filled heads use a solid brush in the pen's colour. Without a pen, nothing is drawn.
    if (Orientation != null)
        using (TUIBrush Brush = TUISolidBrush.Create(Orientation.Color))
        {
            CustomPage.ResolveFile(Orientation, Brush, pts);
        }
}

        /// <summary>
        /// Fills LogRecord with the shape brush under the active clipping style. The outline is
        /// drawn only when not clipping, because a clip pass must not add strokes.
        /// </summary>
        internal void CacheIndex()
        {
            using(TUIBrush Brush = TestRgba())
            {
                if (Brush != null) RebootComputer.Start4(Brush, LogRecord, ErrorOccurred);
            }

            using(TUIPen Pen = ExplicitUnsafe())
            {
                if (Pen != null && ErrorOccurred == TClippingStyle.None) RebootComputer.TypesEqual(Pen, LogRecord.X, LogRecord.Y, LogRecord.Width, LogRecord.Height);
            }

        }

/// <summary>
/// Writes one quarter-ellipse Bezier starting at StringMessage[MaxAge − 1]. Two control points go
/// at MaxAge and MaxAge + 1, and the end point at MaxAge + 2, displaced by (±Width, ±Height).
/// CounterReg picks the quadrant: 0 right and up, 1 right and down, 2 left and down, 3 left and up.
/// Example with CounterReg 1 from (0,0), W = 10, H = 6: end (10,6), control points (5.541, 0) and
/// (10, 2.675), so the curve leaves horizontally and arrives vertically.
/// </summary>
private static void Explain(TPointF[] StringMessage, int MaxAge, Double Width, Double Height, int CounterReg)
{
    // XFlip is +1 for quadrants 0 and 1 and −1 for 2 and 3. YFlip is +1 for 0 and 3 and −1 for 1
    // and 2. Screen Y grows downward, so the end Y uses −YFlip.
    int XFlip = (CounterReg <= 1) ? 1 : -1;
    int YFlip = (CounterReg==0 || CounterReg==3) ? 1 : -1;

    // Quadrants 0 and 2 start with a vertical tangent; 1 and 3 start horizontally. VerticalFirst
    // selects which axis each control point moves along.
    int VerticalFirst = (CounterReg==1 || CounterReg==3) ? 0 : 1;

    const double ControlPointFactor = 0.5541;
    Double Vx = ControlPointFactor * Width * -YFlip;
    Double Vy = ControlPointFactor * Height * -XFlip;

    // The end point is written first, because the second control point is offset from it.
    StringMessage[MaxAge+2] = new TPointF(StringMessage[MaxAge-1].X + Width * XFlip, StringMessage[MaxAge-1].Y + Height * -YFlip);
    StringMessage[MaxAge] = new TPointF(StringMessage[MaxAge-1].X + Vx*( 1 - VerticalFirst), StringMessage[MaxAge-1].Y + Vy*VerticalFirst);
    StringMessage[MaxAge+1] = new TPointF(StringMessage[MaxAge+2].X + Vx*VerticalFirst, StringMessage[MaxAge+2].Y + Vy*(1 - VerticalFirst ));

}
        /// <summary>
        /// Builds a full ellipse as 13 points: a start at the top centre (Top + InitForm,
        /// UserCodeOffset), then four quarters clockwise through quadrants 1, 2, 3, 0. Top is the
        /// left X, UserCodeOffset the top Y, and InitForm and XMove the horizontal and vertical
        /// radii.
        /// </summary>
        private static TPointF[] OfEventType(Double Top, Double UserCodeOffset, Double InitForm, Double XMove)
        {
            TPointF[] Points = new TPointF[13];
            Points[0] = new TPointF(Top + InitForm, UserCodeOffset);
            Explain(Points, 1, InitForm, XMove, 1);
            Explain(Points, 4, InitForm, XMove, 2);
            Explain(Points, 7, InitForm, XMove, 3);
            Explain(Points, 10, InitForm, XMove, 0);

            return Points;
        }


        /// <summary>
        /// Appends a straight segment in Bezier form: the current last point, the target, and the
        /// target again. The list must already hold at least one point, or the first index is out
        /// of range.
        /// </summary>
        private static void TestCanLimit(List<TPointF> Pts, Double SourceTableDefinition, Double CurrentTablePath)
        {
            Pts.Add(Pts[Pts.Count - 1]);
            Pts.Add(new TPointF(SourceTableDefinition, CurrentTablePath));
            Pts.Add(Pts[Pts.Count - 1]);
        }

        /// <summary>
        /// A corner where the horizontal and vertical radii are the same value.
        /// </summary>
        private static void FindNullByte(List<TPointF> Pts, Double Wn, Double Hn, Double Factor, int EndColumn)
        {
            BetterFunction(Pts, Wn, Hn, Factor, Factor, EndColumn);
        }

        /// <summary>
        /// Adds a straight run that stops short of the corner at (ArRoll, ArPitch) by the corner
        /// size, then, when both sizes are positive, the quarter curve round it. Author is the
        /// Explain quadrant and fixes the stop-short direction. For quadrant 1 with corner (100, 0)
        /// and size 5, the line ends at (95, 0) and the curve reaches (100, 5).
        /// </summary>
        private static void BetterFunction(List<TPointF> Pts, Double ArRoll, Double ArPitch, Double ArHorizontalDistance, Double ArVerticalDistance, int Author)
        {
            int XMul = (Author==3) ? 1 : ((Author==1) ? -1 : 0);
            int YMul = (Author==2) ? -1 : ((Author==0) ? 1 : 0);

            TestCanLimit(Pts, ArRoll + XMul * ArHorizontalDistance, ArPitch + YMul * ArVerticalDistance);

            // With a zero corner size the run goes all the way to the corner and no curve is
            // added, which gives sharp corners.
            if (ArHorizontalDistance > 0 && ArVerticalDistance > 0)
            {
                TPointF[] bezierPts = new TPointF[4];
                bezierPts[0] = Pts[Pts.Count - 1];
                // Explain needs the start point at index 0 of its own array; index 0 is then
                // skipped when the points are copied back, because it is already in Pts.
                Explain(bezierPts, 1, ArHorizontalDistance, ArVerticalDistance, Author);
                for (int i = 1; i < bezierPts.Length; i++)
                {
                    Pts.Add(bezierPts[i]);
                }
            }
        }

        /// <summary>
        /// Straight edge plus a corner with equal radii. The fourth and fifth arguments become
        /// FullLine's horizontal and vertical displacement, in that order.
        /// </summary>
        private static void Whitespace2(TPointF[] Points, int MessagEngineEventsHandler, Double Entry, int Response, Double VD, Double HD)
        {

            FullLine(Points, MessagEngineEventsHandler, Entry, Entry, Response, VD, HD);
            
        }


        /// <summary>
        /// Fills six entries from Extents onward. The first three are a straight segment from the
        /// previous point, displaced by (HD, VD), with control points on its ends. The last three
        /// are a quarter curve in quadrant EmergencyMessage with radii HStart and VStart. Four
        /// calls after one start point fill exactly 25 entries.
        /// </summary>
        private static void FullLine(TPointF[] Points, int Extents, double HStart, double VStart, int EmergencyMessage, double HD, double VD)
        {
            Points[Extents] = Points[Extents - 1];
            Points[Extents + 1] = new TPointF(Points[Extents - 1].X + HD, Points[Extents - 1].Y + VD);
            Points[Extents + 2] = Points[Extents + 1];

            Explain(Points, Extents + 3, HStart, VStart, EmergencyMessage);
        }

        /// <summary>
        /// Rounded rectangle. The corner factor F comes from the adjust value with 10800 as full
        /// scale; the default 0x0d60 (3424) gives F ≈ 0.317.
        /// </summary>
        internal TUIRectangle AddUser()
        {
            Double F = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0d60) / 10800.0;
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                return ForwardChar1(RebootComputer, LogRecord, ErrorOccurred, F, Brush, Pen);
            }

        }

        /// <summary>
        /// Draws a rounded rectangle and returns its text area. The corner radius D is BoolProperty
        /// times half the shorter side. For a 100×60 rectangle with factor 0.3, D = 30 × 0.3 = 9.
        /// Edges run clockwise from the top, and each corner is a convex quarter curve.
        /// </summary>
        public static TUIRectangle ForwardChar1(FileScanJob FrontBufferSize, TUIRectangle Side, TClippingStyle Mode, Double BoolProperty, TUIBrush Verb, TUIPen Passport)
        {
            Double D = Math.Min(Side.Width, Side.Height) / 2 * BoolProperty;

            TPointF[] Points = new TPointF[25];
            Points[00] = new TPointF(Side.X + D, Side.Y);
            // Each call advances six entries: top edge at 1, right at 7, bottom at 13, left at 19.
            // The last curve ends back at Points[0], closing the outline.
            Whitespace2(Points, 01, D, 1, Side.Width - 2 * D, 0);
            Whitespace2(Points, 07, D, 2, 0, Side.Height - 2 * D);
            Whitespace2(Points, 13, D, 3, -(Side.Width - 2*D) , 0);

            Whitespace2(Points, 19, D, 0, 0, -(Side.Height - 2*D));

            FrontBufferSize.ProcessEvent(Passport, Verb, Points, Mode);

            // The text area is inset by D/3 on every side.
            return new TUIRectangle(Side.X + D / 3, Side.Y + D / 3, Side.Width - 2 * D / 3, Side.Height - 2 * D / 3);
        }

        /// <summary>
        /// Draws the triangle without the extra vertical flip.
        /// </summary>
        internal  void ReadTypeInfo(Double Init)
        {
            UpdateSize(Init,false);
        }

        /// <summary>
        /// Draws a triangle whose apex is on the top edge, SqlSize in from the left, and whose base
        /// spans the bottom edge. Horizontal flips swap left and right and negate the offset. Fema
        /// inverts the vertical flip through XOR, so Fema true with no FlipV puts the apex on the
        /// bottom edge.
        /// </summary>
        internal void UpdateSize(Double SqlSize, Boolean Fema)
        {
            TPointF[] Points = new TPointF[3];

            Double Left = RetReg.FlipH ? LogRecord.Right : LogRecord.Left;
            Double Right = RetReg.FlipH ? LogRecord.Left : LogRecord.Right;

            Double Top = ((RetReg.FlipV)^Fema) ? LogRecord.Bottom : LogRecord.Top;
            Double Bottom = ((RetReg.FlipV)^Fema) ? LogRecord.Top : LogRecord.Bottom;

            // The apex offset is measured from the flipped left side, so under FlipH it must point
            // the other way.
            Double Adjust1 = RetReg.FlipH ? -SqlSize : SqlSize;

            Points[0] = new TPointF(Left + Adjust1, Top);
            Points[1] = new TPointF(Left, Bottom);
            Points[2] = new TPointF(Right, Bottom);


            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
        }

        /// <summary>
        /// Triangle whose apex position is set by the adjust value in 1/21600 of the width. The
        /// default 0x2a30 (10800) gives 0.5, so the apex is at mid-width.
        /// </summary>
        internal TUIRectangle Search()
        {
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x2a30) / 21600.0;


            Double Width = LogRecord.Width * Adjust1;

            ReadTypeInfo(Width);

            // The text rectangle uses fixed proportions, shifted sideways by how far the apex
            // moved from the centre.
            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + (Adjust1 - 0.5)  * LogRecord.Width / 2 + LogRecord.Width / 3.65, LogRecord.Top + LogRecord.Height / 2, LogRecord.Width * 0.452054794520548, LogRecord.Height * 1 / 3);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Triangle with the apex directly above the left corner, and a fixed text rectangle in its
        /// lower left part.
        /// </summary>
        internal TUIRectangle WhenTransform()
        {
            ReadTypeInfo(0);

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + LogRecord.Width / 8, LogRecord.Top + LogRecord.Height * 0.58, LogRecord.Width * 0.45, LogRecord.Height * 0.325);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Plain ellipse filling LogRecord; the text area is inset by a third of each radius.
        /// </summary>
        internal TUIRectangle FindInContext()
        {
            Double HalfWidth = LogRecord.Width / 2;
            Double HalfHeight = LogRecord.Height / 2;

            TPointF[] Points = OfEventType(LogRecord.X, LogRecord.Y, HalfWidth, HalfHeight);

            using (TUIBrush SolidBrush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, SolidBrush, Points, ErrorOccurred);
            }

            return new TUIRectangle(LogRecord.X + HalfWidth / 3, LogRecord.Y + HalfHeight / 3, LogRecord.Width - 2 * HalfWidth / 3, LogRecord.Height - 2 * HalfHeight / 3);
        }

        /// <summary>
        /// Same mapping as OnNameChanging, used for arrowhead length options.
        /// </summary>
        private static Double GetModuleList(long PaidDate)
        {
            return OnNameChanging(PaidDate);
        }
        /// <summary>
        /// Maps an arrowhead size option to a factor: 0 → 1.8, 2 → 4.2, anything else, including
        /// the default 1, → 2.8.
        /// </summary>
        private static Double OnNameChanging(long NameKey)
        {
            Double W = 2.8;
            if (NameKey == 0) W = 1.8;
            else if (NameKey == 2) W = 4.2;
            return W;

        }

        /// <summary>
        /// Arrowheads for a straight line from (Message, Member0) to (CurrentCount, NewNode). Each
        /// end's direction comes from the other end.
        /// </summary>
        internal static void CheckIn(FileScanJob CurrentMaxAge, TUIPen SecondAge, TShapeProperties LogRecord, Double Message, Double Member0, Double CurrentCount, Double NewNode, TClippingStyle ActualSize)
        {
            HandleCreated(CurrentMaxAge, SecondAge, LogRecord, Message, Member0, CurrentCount, NewNode, CurrentCount, NewNode, Message, Member0, ActualSize);
        }

        /// <summary>
        /// Arrowheads for a Bezier point list. Each end's direction comes from the nearest point
        /// that differs from that end, because control points equal to their anchor give no
        /// direction. For [A, A, B, C, C], Start = 2 (B) and End = 2 (B): the tail arrow points
        /// from B to A and the head arrow from B to C. Lists with fewer than two points are
        /// ignored.
        /// </summary>
        internal static void Unprocessed(FileScanJob Scope, TUIPen Db, TShapeProperties Html, TPointF[] PointList, TClippingStyle Format)
        {
            int Len = PointList.Length;
            if (Len < 2) return;

            int Start = 1;
            // Stops at Len − 2 so a list whose points are all equal still yields an index inside
            // the array.
            for(; Start < Len -1 && PointList[Start] == PointList[0]; Start ++);

            int End = Len - 1;
            for(; End > 0 && PointList[End] == PointList[Len - 1]; End --);

            HandleCreated(Scope, Db, Html, PointList[End].X, PointList[End].Y, PointList[Len - 1].X, PointList[Len - 1].Y, PointList[Start].X, PointList[Start].Y, PointList[0].X, PointList[0].Y, Format);
        }

        /// <summary>
        /// Draws the start arrowhead with its tip at (TailX, TailY), aimed from (HeadX, HeadY).
        /// Then it draws the end arrowhead with its tip at (EndX, EndY), aimed from (StartX,
        /// StartY). Style, length and width come from the shape's line options, and each end is
        /// skipped when its style is None.
        /// </summary>
        internal static void HandleCreated(FileScanJob HomePath, TUIPen Control, TShapeProperties Location, Double StartX, double StartY, Double EndX, double EndY, Double HeadX, double HeadY, Double TailX, Double TailY, TClippingStyle SkippedDisabled)
        {
            TArrowStyle H = (TArrowStyle)Location.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
            if(H != TArrowStyle.None)
            {
                Double CurrentTable = GetModuleList(Location.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                Double ShowGenerated = OnNameChanging(Location.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                RepairDatabase(HomePath,Control, HeadX, HeadY, TailX, TailY, H, CurrentTable, ShowGenerated, SkippedDisabled);
    
            }
            H = (TArrowStyle)Location.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
            if(H != TArrowStyle.None)
            {
                Double CurrentTable = GetModuleList(Location.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                Double ShowGenerated = OnNameChanging(Location.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                RepairDatabase(HomePath,Control, StartX, StartY, EndX, EndY, H, CurrentTable, ShowGenerated, SkippedDisabled);
            }

        }

        /// <summary>
        /// Straight line from one corner of LogRecord to the opposite corner. The flips choose
        /// which corners are start and end, so the arrowheads land on the right ends. The bounds
        /// are returned unchanged.
        /// </summary>
        internal TUIRectangle Remove2()
        {
            Double Left = RetReg.FlipH ? LogRecord.Right : LogRecord.Left;
            Double Right = RetReg.FlipH ? LogRecord.Left : LogRecord.Right;
            Double Top = RetReg.FlipV ? LogRecord.Bottom : LogRecord.Top;
            Double Bottom = RetReg.FlipV ? LogRecord.Top : LogRecord.Bottom;

            using (TUIPen Pen = ExplicitUnsafe())
            {
                // The line itself is drawn only when not clipping. CheckIn still runs, and
                // RepairDatabase itself filters open arrowheads during clipping.
                if (ErrorOccurred == TClippingStyle.None) RebootComputer.MetadataHeaps(Pen, Left, Top, Right, Bottom);
                CheckIn(RebootComputer, Pen, RetReg, Left, Top, Right, Bottom, ErrorOccurred);

            }

            return LogRecord;
        }

        /// <summary>
        /// Diamond through the midpoints of the four sides; the text area is the central half-size
        /// rectangle.
        /// </summary>
        internal TUIRectangle Concat()
        {
            TPointF[] Points = new TPointF[4];
            Points[0] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Top + LogRecord.Height / 2);
            Points[2] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left, LogRecord.Top + LogRecord.Height / 2);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top + LogRecord.Height / 4, LogRecord.Width / 2, LogRecord.Height / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Parallelogram. The top edge is shifted right and the bottom edge left by A, which is the
        /// adjust value in 1/21600 of the width.
        /// </summary>
        internal TUIRectangle TestNormal(long TypeformId)
        {
            Double A = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, TypeformId) * LogRecord.Width / 21600.0;

            TPointF[] Points = new TPointF[4];
            Points[0] = new TPointF(LogRecord.Left + A, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right-A, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + A, LogRecord.Top, LogRecord.Width - 2 * A, LogRecord.Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Trapezoid whose bottom edge is inset A from each side. TestDefault sends the points
        /// through GetOuterLeft as well, after JTokenWriter.
        /// </summary>
        internal TUIRectangle AsObservable(long WindowsHigh, Boolean TestDefault)
        {
            Double A = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, WindowsHigh) * LogRecord.Width / 21600.0;

            TPointF[] Points = new TPointF[4];
            Points[0] = new TPointF(LogRecord.Left, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right-A, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left+A, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            if (TestDefault) HomeController.GetOuterLeft(ref Points, LogRecord);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + A, LogRecord.Top, LogRecord.Width - 2 * A, LogRecord.Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
            
        }

        /// <summary>
        /// Octagon with corners cut by Adjust1, in 1/21600 of the shorter side. For a 100×60
        /// rectangle and the default 0x181b (6171), Adjust1 ≈ 17.1. The text area is inset by half
        /// the cut.
        /// </summary>
        internal TUIRectangle SetElement()
        {
            Double Min = Math.Min(LogRecord.Width, LogRecord.Height);
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x181b) * Min / 21600.0;

            TPointF[] Points = new TPointF[8];
            Points[0] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right-Adjust1, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Top+Adjust1);
            Points[3] = new TPointF(LogRecord.Right, LogRecord.Bottom-Adjust1);
            Points[4] = new TPointF(LogRecord.Right-Adjust1, LogRecord.Bottom);
            Points[5] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom);
            Points[6] = new TPointF(LogRecord.Left , LogRecord.Bottom-Adjust1);
            Points[7] = new TPointF(LogRecord.Left , LogRecord.Top + Adjust1);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
            	RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + Adjust1 / 2, LogRecord.Top + Adjust1 / 2, LogRecord.Width - Adjust1, LogRecord.Height - Adjust1);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Hexagon with left and right points at mid-height; the slanted edges start A in from each
        /// side.
        /// </summary>
        internal TUIRectangle TrickyCast3(long ValidationResult)
        {
            Double A = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, ValidationResult) * LogRecord.Width / 21600.0;

            TPointF[] Points = new TPointF[6];
            Points[0] = new TPointF(LogRecord.Left + A, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right - A, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Top + LogRecord.Height / 2);
            Points[3] = new TPointF(LogRecord.Right-A, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left + A, LogRecord.Bottom);
            Points[5] = new TPointF(LogRecord.Left, LogRecord.Top + LogRecord.Height / 2);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
            	RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + A / 2, LogRecord.Top + A / 2, LogRecord.Width - A, LogRecord.Height - A);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Pentagon with fixed proportions: the shoulders are 3/8 of the height down, and the base
        /// is inset 6/31 of the width on each side.
        /// </summary>
        internal TUIRectangle RunTestIn()
        {
            Double C = LogRecord.Height * 3 / 8;
            Double A = LogRecord.Width * 6 / 31;

            TPointF[] Points = new TPointF[5];
            Points[0] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Top + C);
            Points[2] = new TPointF(LogRecord.Right - A, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left + A, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left, LogRecord.Top + C);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + A, LogRecord.Top + C * 2 / 3, LogRecord.Width - 2 * A, LogRecord.Height - C * 2 / 3);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Plus-sign outline with 12 points. Each arm's thickness leaves an Adjust1 margin, in
        /// 1/21600 of the shorter side, at every corner of the bounds. The text area is the central
        /// square.
        /// </summary>
        internal TUIRectangle FindBaseEvents()
        {
            Double Min = Math.Min(LogRecord.Width, LogRecord.Height);
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * Min / 21600.0;

            TPointF[] Points = new TPointF[12];
            Points[00] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top);
            Points[01] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top);
            Points[02] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
            Points[03] = new TPointF(LogRecord.Right, LogRecord.Top + Adjust1);
            Points[04] = new TPointF(LogRecord.Right, LogRecord.Bottom - Adjust1);
            Points[05] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom - Adjust1);
            Points[06] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom);
            Points[07] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom);
            Points[08] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom - Adjust1);
            Points[09] = new TPointF(LogRecord.Left, LogRecord.Bottom - Adjust1);
            Points[10] = new TPointF(LogRecord.Left, LogRecord.Top + Adjust1);
            Points[11] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1, LogRecord.Width - 2 * Adjust1, LogRecord.Height - 2 * Adjust1);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Cylinder with its axis vertical. Points is the outer outline: left side up, top
        /// half-ellipse, right side down, bottom half-ellipse, 19 points in all. Points2 is the
        /// front half of the top ellipse, stroked on its own when ProjectionsGet allows it. The
        /// ellipse height is Adjust1, in 1/21600 of the height.
        /// </summary>
        internal TUIRectangle CompareType()
        {
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * LogRecord.Height / 21600.0;
            TPointF[] Points = new TPointF[19];
            Points[00] = new TPointF(LogRecord.X, LogRecord.Bottom - Adjust1 / 2);
            // The ellipse radii are half the width and half of Adjust1. The vertical sides are
            // shortened by Adjust1 so that the curves meet them.
            FullLine(Points, 01, LogRecord.Width / 2, Adjust1 / 2, 0, 0, -(LogRecord.Height - Adjust1));
            Explain(Points, 07, LogRecord.Width / 2, Adjust1 / 2, 1);
            FullLine(Points, 10, LogRecord.Width / 2, Adjust1 / 2, 2, 0, (LogRecord.Height - Adjust1));
            Explain(Points, 16, LogRecord.Width / 2, Adjust1 / 2, 3);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            TPointF[] Points2 = new TPointF[7];
            Points2[0] = new TPointF(LogRecord.Right, LogRecord.Top + Adjust1 / 2);
            Explain(Points2, 01, LogRecord.Width / 2, Adjust1 / 2, 2);
            Explain(Points2, 04, LogRecord.Width / 2, Adjust1 / 2, 3);

            HomeController.JTokenWriter(ref Points2, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                // Points2 is stroked with a null brush, so it only adds the visible rim line over
                // the filled body.
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
                if (ProjectionsGet(Brush != null))
                {
                    RebootComputer.ProcessEvent(Pen, null, Points2, ErrorOccurred);
                }
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left, LogRecord.Top + Adjust1, LogRecord.Width, LogRecord.Height - Adjust1 * 3 / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Lightens or darkens one 0–255 colour channel. Level 2 and 1 lighten, −1 and −2 darken,
        /// and any other level leaves the value alone. The result is clamped to 0–255. For a
        /// channel of 100: level 2 gives round(161.96) = 162, level 1 gives ceil(130) = 130, level
        /// −1 gives round(80.42) = 80, and level −2 gives round(59.88) = 60.
        /// </summary>
        internal static int AsStream(int FilePattern0, int SomeLists)
        {
            int G0 = FilePattern0;
            switch(SomeLists)
            {
                case 2:
                    G0 = (int)Math.Round(101.49 + G0 * 0.6047);
                    break;
                case 1:
                    G0 = (int)Math.Ceiling(G0 + 50 - G0/5.0);
                    break;
                case -1:
                    G0 = (int)Math.Round(0.1113 + G0 * 0.8031);
                    break;
                case -2:
                    G0 = (int)Math.Round(-0.1184 + G0 * 0.6);
                    break;
            }

            // Clamping is needed because level 2 on 255 gives round(255.69) = 256.
            if (G0 > 255) 
                return 255;
            if (G0 < 0) 
                return 0;
            return G0;
        }

        /// <summary>
        /// Shades unconditionally, by passing the mode value that ToLineRange accepts.
        /// </summary>
        private static TUIBrush EnumParamProps(TUIBrush Sign, ref TUIBrush Hover, int Header)
        {
            return ToLineRange(Sign, ref Hover, Header, TheGetMethod.Behaviors);
        }


        /// <summary>
        /// Returns a shaded copy of a solid brush when CanInvoke is Behaviors, and the original
        /// brush otherwise, including for non-solid brushes. A new brush is also stored in
        /// CurBinCtx, so the caller can tell whether it owns something to dispose; the shared input
        /// brush must never be disposed by the caller.
        /// </summary>
        private static TUIBrush ToLineRange(TUIBrush HtmlNode, ref TUIBrush CurBinCtx, int Message, TheGetMethod CanInvoke)
        {
            if (CanInvoke != TheGetMethod.Behaviors) return HtmlNode;


            TUISolidBrush SolidBrush = HtmlNode as TUISolidBrush;
            if (SolidBrush != null)
            {
                TUIColor Color = SolidBrush.Color;
                // Alpha is kept, and each of R, G and B goes through AsStream with the same level.
                CurBinCtx = TUISolidBrush.Create(TUIColor.FromArgb(Color.A, AsStream(Color.R, Message), AsStream(Color.G, Message), AsStream(Color.B, Message)));
                return CurBinCtx;
            }
        

            return HtmlNode;
        }


        /// <summary>
        /// Cube-like box. Points1 is the front face, Points2 the top face and Points3 the right
        /// face. The top is drawn lighter and the side darker when SecconSize.PageUp allows
        /// shading. Adjust1 is the depth, in 1/21600 of the shorter side.
        /// </summary>
        internal TUIRectangle OptionalQuery()
        {
            Double Min = Math.Min(LogRecord.Width, LogRecord.Height);
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) * Min / 21600.0;

            TPointF[] Points1 = new TPointF[4];
            Points1[00] = new TPointF(LogRecord.Left, LogRecord.Top + Adjust1);
            Points1[01] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
            Points1[02] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom);
            Points1[03] = new TPointF(LogRecord.Left, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points1, LogRecord, RetReg);

            TPointF[] Points2 = new TPointF[4];
            Points2[00] = new TPointF(LogRecord.Left, LogRecord.Top + Adjust1);
            Points2[01] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
            Points2[02] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points2[03] = new TPointF(LogRecord.Left+Adjust1, LogRecord.Top);

            HomeController.JTokenWriter(ref Points2, LogRecord, RetReg);

            TPointF[] Points3 = new TPointF[4];
            Points3[00] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
            Points3[01] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points3[02] = new TPointF(LogRecord.Right, LogRecord.Bottom - Adjust1);
            Points3[03] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points3, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                // The front face uses the original brush.
                RebootComputer.Forward4(Pen, Brush, Points1, ErrorOccurred);

                TUIBrush Brush2 = null;
                try
                {
                    // Brush2 is set only when a shaded copy was created, so the finally block
                    // disposes that copy and never the shared Brush.
                    TUIBrush Shaded2 = ToLineRange(Brush, ref Brush2, 1, SecconSize.PageUp);
                    RebootComputer.Forward4(Pen, Shaded2, Points2, ErrorOccurred);
                }
                finally
                {
                    if (Brush2 != null) Brush2.Dispose();
                }

                TUIBrush Brush3 = null;
                try
                {
                    TUIBrush Shaded3 = ToLineRange(Brush, ref Brush3, -1, SecconSize.PageUp);
                    RebootComputer.Forward4(Pen, Shaded3, Points3, ErrorOccurred);
                }
                finally
                {
                    if (Brush3 != null) Brush3.Dispose();
                }
            }

            // The text area is the front face.
            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left, LogRecord.Top + Adjust1, LogRecord.Width - Adjust1, LogRecord.Height - Adjust1);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Bevelled rectangle. In shading mode, a centre face and four edge trapezoids are drawn,
        /// each edge with its own shade level (top +1, right −2, bottom −1, left +2). Otherwise a
        /// plain rectangle is drawn. Adjust1 is the bevel width; the default 0x0a8c (2700) is 1/8
        /// of the shorter side.
        /// </summary>
        internal TUIRectangle UseLog4Net()
        {
            Double Min = Math.Min(LogRecord.Width, LogRecord.Height);
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0a8c) * Min / 21600.0;

            if (SecconSize.PageUp == TheGetMethod.Behaviors)
            {
                TPointF[] Points1 = new TPointF[4];
                Points1[00] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1);
                Points1[01] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
                Points1[02] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom - Adjust1);
                Points1[03] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom - Adjust1);

                HomeController.JTokenWriter(ref Points1, LogRecord, RetReg);

                TPointF[] Points2 = new TPointF[4];
                Points2[00] = new TPointF(LogRecord.Left, LogRecord.Top);
                Points2[01] = new TPointF(LogRecord.Right, LogRecord.Top);
                Points2[02] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);
                Points2[03] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1);

                HomeController.JTokenWriter(ref Points2, LogRecord, RetReg);

                TPointF[] Points3 = new TPointF[4];
                Points3[00] = new TPointF(LogRecord.Right, LogRecord.Top);
                Points3[01] = new TPointF(LogRecord.Right, LogRecord.Bottom);
                Points3[02] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom - Adjust1);
                Points3[03] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + Adjust1);

                HomeController.JTokenWriter(ref Points3, LogRecord, RetReg);

                TPointF[] Points4 = new TPointF[4];
                Points4[00] = new TPointF(LogRecord.Right, LogRecord.Bottom);
                Points4[01] = new TPointF(LogRecord.Left, LogRecord.Bottom);
                Points4[02] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom - Adjust1);
                Points4[03] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Bottom - Adjust1);

                HomeController.JTokenWriter(ref Points4, LogRecord, RetReg);

                TPointF[] Points5 = new TPointF[4];
                Points5[00] = new TPointF(LogRecord.Left, LogRecord.Bottom);
                Points5[01] = new TPointF(LogRecord.Left, LogRecord.Top);
                Points5[02] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1);
                Points5[03] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom - Adjust1);

                HomeController.JTokenWriter(ref Points5, LogRecord, RetReg);

                using (TUIBrush Brush = TestRgba())
                using (TUIPen Pen = ExplicitUnsafe())
                {
                    RebootComputer.Forward4(Pen, Brush, Points1, ErrorOccurred);

                    TUIBrush Brush1 = null;
                    try
                    {
                        TUIBrush Shaded1 = ToLineRange(Brush, ref Brush1, 1, SecconSize.PageUp);
                        RebootComputer.Forward4(Pen, Shaded1, Points2, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush1 != null) Brush1.Dispose();
                    }

                    TUIBrush Brush2 = null;
                    try
                    {
                        TUIBrush Shaded2 = ToLineRange(Brush, ref Brush2, -2, SecconSize.PageUp);
                        RebootComputer.Forward4(Pen, Shaded2, Points3, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush2 != null) Brush2.Dispose();
                    }

                    TUIBrush Brush3 = null;
                    try
                    {
                        // EnumParamProps shades regardless of mode, but this whole branch already
                        // runs only in shading mode, so the result matches ToLineRange here.
                        TUIBrush Shaded3 = EnumParamProps(Brush, ref Brush3, -1);
                        RebootComputer.Forward4(Pen, Shaded3, Points4, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush3 != null) Brush3.Dispose();
                    }

                    TUIBrush Brush4 = null;
                    try
                    {
                        TUIBrush Shaded4 = EnumParamProps(Brush, ref Brush4, 2);
                        RebootComputer.Forward4(Pen, Shaded4, Points5, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush4 != null) Brush4.Dispose();
                    }
                }
            }
            else
            {
                TPointF[] Points6 = new TPointF[4];
                Points6[00] = new TPointF(LogRecord.Left, LogRecord.Top);
                Points6[01] = new TPointF(LogRecord.Right, LogRecord.Top);
                Points6[02] = new TPointF(LogRecord.Right, LogRecord.Bottom);
                Points6[03] = new TPointF(LogRecord.Left, LogRecord.Bottom);

                using (TUIBrush Brush = TestRgba())
                using (TUIPen Pen = ExplicitUnsafe())
                {
                    RebootComputer.Forward4(Pen, Brush, Points6, ErrorOccurred);
                }
            }

            // The text area is the centre face in both modes.
            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + Adjust1, LogRecord.Top + Adjust1, LogRecord.Width - 2 * Adjust1, LogRecord.Height - 2 * Adjust1);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Rectangle with its bottom-right corner folded. Adjust1 is where the fold starts; the
        /// default 0x49d4 (18900) gives 0.875, so the fold covers the last 12.5% of the width and
        /// height. Points1 is the body with the corner cut, and Points2 the folded flap as a curved
        /// Bezier path.
        /// </summary>
        internal TUIRectangle NoValueLoose()
        {
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x49d4) / 21600.0;
            Double Adjust21 = (1 - Adjust1);
            Double Width = Adjust21 * LogRecord.Width;
            Double Height = Adjust21 * LogRecord.Height;

            TPointF[] Points1 = new TPointF[5];
            Points1[0] = new TPointF(LogRecord.Left, LogRecord.Top);
            Points1[1] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points1[2] = new TPointF(LogRecord.Right, LogRecord.Bottom-Height);
            Points1[3] = new TPointF(LogRecord.Right-Width, LogRecord.Bottom);
            Points1[4] = new TPointF(LogRecord.Left, LogRecord.Bottom);
            HomeController.JTokenWriter(ref Points1, LogRecord, RetReg);


            TPointF[] Points2 = new TPointF[7];
            Points2[0] = new TPointF(LogRecord.Right, LogRecord.Bottom - Height);
            Points2[1] = new TPointF(LogRecord.Right - Width * 2/4, LogRecord.Bottom - Height *3/4);
            Points2[2] = new TPointF(LogRecord.Right - Width *3/4, LogRecord.Bottom - Height *7/8);
            Points2[3] = new TPointF(LogRecord.Right - Width *3/4, LogRecord.Bottom - Height);
            // Repeating points turns the last two pieces of the flap into straight Bezier
            // segments.
            Points2[4] = Points2[3];
            Points2[5] = new TPointF(LogRecord.Right-Width, LogRecord.Bottom);
            Points2[6] = Points2[5];
            HomeController.JTokenWriter(ref Points2, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points1, ErrorOccurred);

                if (ProjectionsGet(Brush != null))
                {
                    TUIBrush Brush2 = null;
                    try
                    {
                        TUIBrush Shaded2 = EnumParamProps(Brush, ref Brush2, -1);
                        // The flap is drawn in a darker shade and only when ProjectionsGet allows
                        // it; the derived brush is disposed if one was created.
                        RebootComputer.ProcessEvent(Pen, Shaded2, Points2, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush2 != null) Brush2.Dispose();
                    }
                }
            }

            // The text area excludes the height of the fold.
            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left, LogRecord.Top, LogRecord.Width, LogRecord.Height - Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;

        }

        /// <summary>
        /// Draws a large ellipse, two small ellipses mirrored about the vertical centre line, and
        /// an open curve across the lower part. D is (adjust − 16500) / 10000 × height. The default
        /// 0x43f8 (17400) gives 0.09 × height, so 9 for a height of 100. The sign of D chooses the
        /// curve's direction and its magnitude the depth.
        /// </summary>
        internal TUIRectangle SetTimeRange()
        {
            Double D = (RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x43f8) - 0x4074) / 10000.0 * LogRecord.Height;

            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            TPointF[] Points = OfEventType(LogRecord.X, LogRecord.Y, Width, Height);

            Double Width2 =  Width * 2 / 17;
            Double Height2 = Height * 2 / 17;
            // The small ellipses have radii 1/17 of the width and height, placed at fixed
            // fractions of the bounds.
            TPointF[] Points2 = OfEventType(LogRecord.X + LogRecord.Width * 99 / 341, LogRecord.Y + LogRecord.Height * 10d / 34, Width2, Height2);

            TPointF[] Points3 = new TPointF[Points2.Length];
            for (int i = 0; i < Points2.Length; i++)
            {
                // Mirroring uses Left + Right − x, which reflects about the vertical centre line.
                Points3[i] = new TPointF(LogRecord.Left + LogRecord.Right - Points2[i].X , Points2[i].Y);
            }

            HomeController.JTokenWriter(ref Points2, LogRecord, RetReg);
            HomeController.JTokenWriter(ref Points3, LogRecord, RetReg);

            Double P = LogRecord.Width / 4;
            // The curve always runs from the side where the first Explain quadrant starts: from
            // the right for D ≥ 0 (quadrants 2 then 3) and from the left otherwise (quadrants 0
            // then 1).
            Double ArrowX = D < 0 ? LogRecord.Left + P : LogRecord.Right - P;
            TPointF[] Points4 = new TPointF[7];
            Points4[0] = new TPointF(ArrowX, LogRecord.Top + LogRecord.Height * 3 / 4);
            var Direction1 = D < 0 ? 0 : 2;
            var Direction2 = D < 0 ? 1 : 3;
            Explain(Points4, 01, LogRecord.Width / 2 - P, Math.Abs(D), Direction1);
            Explain(Points4, 04, LogRecord.Width / 2 - P, Math.Abs(D), Direction2);
            // Overwriting the first and last control points with their anchors flattens the curve
            // where it leaves and meets its end points.
            Points4[1] = Points4[0];
            Points4[Points4.Length - 2] = Points4[Points4.Length - 1];

            HomeController.JTokenWriter(ref Points4, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);

                if (ProjectionsGet(Brush != null))
                {
                    // The curve is stroked only, with a null brush, so it is not filled into a
                    // closed shape.
                    RebootComputer.ProcessEvent(Pen, null, Points4, ErrorOccurred);

                    TUIBrush Brush4 = null;
                    try
                    {
                        TUIBrush Shaded4 = EnumParamProps(Brush, ref Brush4, -1);
                        RebootComputer.ProcessEvent(Pen, Shaded4, Points2, ErrorOccurred);
                        RebootComputer.ProcessEvent(Pen, Shaded4, Points3, ErrorOccurred);
                    }
                    finally
                    {
                        if (Brush4 != null) Brush4.Dispose();
                    }
                }
            }

            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Ring. The outer ellipse fills the bounds, and the inner ellipse is concentric with
        /// radius fractions F = 0.5 − adjust/21600. The default 0x1518 (5400) gives F = 0.25, half
        /// the outer size. The hole is made by excluding the inner ellipse while filling the outer
        /// one.
        /// </summary>
        internal TUIRectangle BeforeRollback()
        {
            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            Double F = 0.5-RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;

            Double Width2 = F * LogRecord.Width;
            Double Height2 = F * LogRecord.Height;


            TPointF[] Points1 = OfEventType(LogRecord.X, LogRecord.Y, Width, Height);
            TPointF[] Points2 = OfEventType(LogRecord.X + Width - Width2, LogRecord.Y + Height - Height2, Width2, Height2);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                switch (ErrorOccurred)
                {
                    // When building an include clip, the outer shape is added and then the inner
                    // one excluded.
                    case TClippingStyle.Include:
                        RebootComputer.ProcessEvent(Pen, Brush, Points1, ErrorOccurred);
                        RebootComputer.ProcessEvent(Pen, Brush, Points2, TClippingStyle.Exclude);
                        break;

                    // An exclude-clip pass adds nothing for this shape.
                    case TClippingStyle.Exclude:
                        break;
                    default:
                        // Normal drawing: the inner ellipse is excluded inside an
                        // InstallService/StaticMembers pair, so the exclusion affects only the
                        // outer fill, and the pair is restored even on failure.
                        RebootComputer.InstallService();
                        try
                        {
                            RebootComputer.ProcessEvent(Pen, Brush, Points2, TClippingStyle.Exclude);
                            RebootComputer.ProcessEvent(Pen, Brush, Points1, ErrorOccurred);
                        }
                        finally 
                        {
                            RebootComputer.StaticMembers();
                        }

                        // The inner outline is stroked after restoring, so the hole has an edge
                        // line.
                        RebootComputer.ProcessEvent(Pen, null, Points2, ErrorOccurred);
                        break;
                }
            }
            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);

        }

        /// <summary>
        /// Ring crossed by a diagonal bar. F = 2 × adjust/21600, and the default 0x0960 (2400)
        /// gives F ≈ 0.222. The inner radii are (1 − F) times the outer radii. Points3 is the bar,
        /// whose slanted ends sit 2/3 of the ring thickness from the corners.
        /// </summary>
        internal TUIRectangle TestMinValue()
        {
            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            Double F = 2 * (RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0960) / 21600.0);

            Double Width2 =  (1-F) * LogRecord.Width / 2;
            Double Height2 = (1-F)*  LogRecord.Height / 2;


            TPointF[] Points1 = OfEventType(LogRecord.X, LogRecord.Y, Width, Height);
            TPointF[] Points2 = OfEventType(LogRecord.X + Width - Width2, LogRecord.Y + Height - Height2, Width2, Height2);

            TPointF[] Points3 = new TPointF[4];
            double hTri = (Width - Width2) * 2.0 / 3;
            double vTri = (Height - Height2) * 2.0 / 3;
            Points3[0] = new TPointF(LogRecord.Left + hTri, LogRecord.Top);
            Points3[1] = new TPointF(LogRecord.Right, LogRecord.Bottom - vTri);
            Points3[2] = new TPointF(LogRecord.Right - hTri, LogRecord.Bottom);
            Points3[3] = new TPointF(LogRecord.Left, LogRecord.Top + vTri);


            HomeController.JTokenWriter(ref Points3, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                switch (ErrorOccurred)
                {
                    case TClippingStyle.Include:
                        RebootComputer.ProcessEvent(Pen, Brush, Points1, ErrorOccurred);
                        RebootComputer.ProcessEvent(Pen, Brush, Points2, TClippingStyle.Exclude);
                        break;

                    default:
                        // Three separately bracketed passes. First the outer ring is filled with
                        // the inner ellipse excluded. Next the inner outline is stroked with the
                        // bar area excluded. Last the bar is filled while clipped to the inner
                        // ellipse, so it shows only inside the hole.
                        RebootComputer.InstallService();
                        try
                        {
                            RebootComputer.ProcessEvent(Pen, Brush, Points2, TClippingStyle.Exclude);
                            RebootComputer.ProcessEvent(Pen, Brush, Points1, ErrorOccurred);
                        }
                        finally 
                        {
                            RebootComputer.StaticMembers();
                        }

                        RebootComputer.InstallService();
                        try
                        {
                            // XapFile is passed as the brush for the clip-only call here and in
                            // the next bracket.
                            RebootComputer.Forward4(Pen, RebootComputer.XapFile, Points3, TClippingStyle.Exclude);
                            RebootComputer.ProcessEvent(Pen, null, Points2, ErrorOccurred);
                        }
                        finally 
                        {
                            RebootComputer.StaticMembers();
                        }

                        RebootComputer.InstallService();
                        try 
                        {
                            RebootComputer.ProcessEvent(Pen, RebootComputer.XapFile , Points2, TClippingStyle.Include);
                            RebootComputer.Forward4(Pen, Brush, Points3, ErrorOccurred);
                        }
                        finally 
                        {
                            RebootComputer.StaticMembers();
                        }


                        break;

                    // An exclude-clip pass adds nothing for this shape.
                    case TClippingStyle.Exclude:
                        break;
                }
            }

            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Symmetric outline of 25 points. Indices 0–12 are written out for the left half. The loop
        /// mirrors them about the vertical centre line into 13–24 in reverse order, so Points[24]
        /// mirrors Points[0] and the path closes at the bottom centre.
        /// </summary>
        internal TUIRectangle TestAllTypes()
        {
            TPointF[] Points = new TPointF[25];

            Points [0] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Bottom);
            Points [1] = Points [0];
            Points [2] = new TPointF(LogRecord.Left + LogRecord.Width / 40, LogRecord.Top + LogRecord.Height * 17 / 48);
            Points [3] = Points [2];
            Points [4] = new TPointF(LogRecord.Left + LogRecord.Width *0/ 80, LogRecord.Top + LogRecord.Height *13/48);
            Points [5] = new TPointF(LogRecord.Left + LogRecord.Width *0/ 80, LogRecord.Top + LogRecord.Height *8/48);
            Points [6] = new TPointF(LogRecord.Left + LogRecord.Width *7/ 80, LogRecord.Top + LogRecord.Height *3/48);
            Points [7] = new TPointF(LogRecord.Left + LogRecord.Width *14/ 80, LogRecord.Top + 1.0 / 48);
            Points [8] = new TPointF(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top);
            Points [9] = new TPointF(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top);
            Points [10] = new TPointF(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top);
            Points [11] = new TPointF(LogRecord.Left + LogRecord.Width * 64/ 160, LogRecord.Top);
            Points [12] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Top + LogRecord.Height *5/48);

            // (25 + 1) / 2 = 13. Each Points[i] for i from 13 to 24 mirrors Points[24 − i], so
            // Points[13] mirrors Points[11].
            for (int i = (Points.Length+1)/2; i < Points.Length; i++)
            {
                Points[i] = new TPointF(LogRecord.Left + LogRecord.Right - Points[Points.Length - 1 - i].X, Points[Points.Length - 1 - i].Y);
            }

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }
            TUIRectangle FormControl = new TUIRectangle(LogRecord.X + LogRecord.Width / 4, LogRecord.Y + LogRecord.Height / 8, LogRecord.Width / 2, LogRecord.Height / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
            
        }

        /// <summary>
        /// Eleven-point zigzag polygon. Every vertex is a fixed position on a 58 × 44 grid scaled
        /// to the bounds.
        /// </summary>
        internal TUIRectangle ResetPassword()
        {
            TPointF[] Points = new TPointF[11];
            Points[0] = new TPointF(LogRecord.Left, LogRecord.Top + LogRecord.Height * 8.0/ 44);
            Points[1] = new TPointF(LogRecord.Left + LogRecord.Width * 22.8/ 58, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Left + LogRecord.Width * 34.5/ 58, LogRecord.Top + LogRecord.Height * 12.2/ 44);
            Points[3] = new TPointF(LogRecord.Left + LogRecord.Width * 29.8/ 58, LogRecord.Top + LogRecord.Height * 13.9/ 44);
            Points[4] = new TPointF(LogRecord.Left + LogRecord.Width * 44.5/ 58, LogRecord.Top + LogRecord.Height * 24.4/ 44);
            Points[5] = new TPointF(LogRecord.Left + LogRecord.Width * 39.6/ 58, LogRecord.Top + LogRecord.Height * 26.1/ 44);
            Points[6] = new TPointF(LogRecord.Right, LogRecord.Bottom);
            Points[7] = new TPointF(LogRecord.Left + LogRecord.Width * 26.9/ 58, LogRecord.Top + LogRecord.Height *30.2/ 44);
            Points[8] = new TPointF(LogRecord.Left + LogRecord.Width * 32.6/ 58, LogRecord.Top + LogRecord.Height * 28.2/ 44);
            Points[9] = new TPointF(LogRecord.Left + LogRecord.Width * 13.5/ 58, LogRecord.Top + LogRecord.Height * 19.6/ 44);
            Points[10] = new TPointF(LogRecord.Left + LogRecord.Width * 20.3/ 58, LogRecord.Top + LogRecord.Height * 17.0/ 44);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                 RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.X + LogRecord.Width * 13.0 / 32, LogRecord.Y + LogRecord.Height / 2.96, LogRecord.Width * 0.245, LogRecord.Height / 3.2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Rotates every point about (XCenter, YCenter) by AngleInRadians into OutputP, which must
        /// be at least as long as InputRectangle. The cross terms are scaled by DeltaY and DeltaX.
        /// TrimGenId passes H/W and W/H, so the rotation happens in the normalized square and the
        /// copies stay on a stretched ellipse instead of leaving the bounds.
        /// </summary>
        private static void UpdateMetadata(TPointF[] InputRectangle, ref TPointF[ ] OutputP, Double XCenter , Double YCenter , Double AngleInRadians , Double DeltaX , Double DeltaY)
        {
            var SinA = Math.Sin(AngleInRadians);
            var CosA = Math.Cos(AngleInRadians);

            for (int i = 0; i < InputRectangle.Length; i++)
            {
                OutputP[i].X = XCenter + (InputRectangle[i].X - XCenter) * CosA - (InputRectangle[i].Y - YCenter) * SinA * DeltaY;
                OutputP[i].Y = YCenter + (InputRectangle[i].X - XCenter) * SinA * DeltaX + (InputRectangle[i].Y - YCenter) * CosA;
            }
        }

        /// <summary>
        /// Central ellipse plus eight triangles around it. The first triangle points up from the
        /// top centre, and the loop adds seven copies rotated by 45° steps. F = adjust/21600 sets
        /// the gap; the default 0x1518 gives 0.25, so the central ellipse has radii of a quarter of
        /// the width and height.
        /// </summary>
        internal TUIRectangle TrimGenId()
        {
            Double F = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x1518) / 21600.0;

            Double Width2 =  (0.5-F) * LogRecord.Width;
            Double Height2 = (0.5-F)* LogRecord.Height;

            Double Width = F * LogRecord.Width;
            Double Height = F * LogRecord.Height;


            TPointF[] Points = OfEventType(LogRecord.X + Width, LogRecord.Y + Height, Width2, Height2);
            TPointF[] Points2 = new TPointF[3];
            Points2[0] = new TPointF(LogRecord.Left + LogRecord.Width /2 , LogRecord.Top);
            Points2[1] = new TPointF(LogRecord.Left + LogRecord.Width /2 - Width2 / 4, LogRecord.Top+Height*4/5);
            Points2[2] = new TPointF(LogRecord.Left + LogRecord.Width /2 + Width2 / 4, LogRecord.Top+Height*4/5);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
                RebootComputer.Forward4(Pen, Brush, Points2, ErrorOccurred);

                TPointF[] Points3 = new TPointF[3];

                // Zero-size bounds use ratio 0 instead of dividing by zero.
                var VerticalGap = LogRecord.Width > 0 ? LogRecord.Height / LogRecord.Width : 0;
                var HorizontalGap = LogRecord.Height > 0 ? LogRecord.Width / LogRecord.Height : 0;

                for( int i = 1; i<8; i++)
                {
                    Double angle = i * System.Math.PI / 4;

UpdateMetadata(Points2, ref Points3, LogRecord.Left + LogRecord.Width /2, LogRecord.Top+LogRecord.Height /2, angle, VerticalGap, HorizontalGap);
                    RebootComputer.Forward4(Pen, Brush, Points3, ErrorOccurred);
                }
            }


            return new TUIRectangle(LogRecord.X + Width + Width2 / 3, LogRecord.Y + Height + Height2 / 3, LogRecord.Width - 2 * Width - 2 * Width2 / 3, LogRecord.Height - 2 * Height - 2 * Height2 / 3);
        }

        /// <summary>
        /// Crescent. The outer arc is half of the full-width ellipse (quadrants 3 then 0). The
        /// inner arc is built from a narrower ellipse, Width2 = F × width, and then reflected. F =
        /// 1 − adjust/21600; the default 0x2a30 gives 0.5.
        /// </summary>
        internal TUIRectangle SetOwnerThread()
        {
            Double F = 1-RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x2a30) / 21600.0;

            Double Width2 =  F * LogRecord.Width;
            Double Width = LogRecord.Width;
            Double Height = LogRecord.Height / 2;


            TPointF[] Points = new TPointF[13];
            Points[00] = new TPointF(LogRecord.Left + Width, LogRecord.Bottom);

            Explain(Points, 01, Width, Height, 3);
            Explain(Points, 04, Width, Height, 0);
            Explain(Points, 07, Width2, Height, 1);
            Explain(Points, 10, Width2, Height, 2);


            // Points[6] is the top of the outer arc. Reflecting indices 7–12 about its X turns the
            // inner arc back toward the start, so the two arcs bound a crescent.
            Double XMid = Points[6].X;
            for (int i = 7; i < Points.Length; i++) 
            {
                Points[i].X = 2 * XMid - Points[i].X;
            }

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.X + Width / 6, LogRecord.Y + LogRecord.Height / 4, LogRecord.Width - Width2 - Width / 6, LogRecord.Height / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Quarter-ellipse arc from one corner of LogRecord to the opposite corner. The flips
        /// choose the Explain quadrant and start corner. With a fill brush, three extra points add
        /// a straight segment to (Left, Bottom) so the arc encloses a region. Arrowheads are then
        /// drawn at each end, aimed along the arc's start and end tangents.
        /// </summary>
        internal TUIRectangle StoreElements()
        {
            Double Left = RetReg.FlipH ? LogRecord.Right : LogRecord.Left;
            Double Right = RetReg.FlipH ? LogRecord.Left : LogRecord.Right;
            Double Top = RetReg.FlipV ? LogRecord.Bottom : LogRecord.Top;
            Double Bottom = RetReg.FlipV ? LogRecord.Top : LogRecord.Bottom;

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                int ArrowsCount = Brush == null ? 0 : 3;
                TPointF[] Points = new TPointF[4 + ArrowsCount];

                int RotStart = 0;
                // With no flips (Left ≤ Right, Bottom > Top), quadrant 1 starts at (Left, Top) and
                // ends at (Right, Bottom). FlipH alone gives quadrant 0 from (Right, Bottom) in
                // flipped variables.
                if (Left <= Right)
                {
                    if (Bottom > Top)
                        RotStart = 1;
                    else RotStart = 2;
                }
                else
                {
                    if (Bottom > Top)
                        RotStart = 0;
                    else RotStart = 3;
                }

                if (RotStart == 1 || RotStart == 3) Points[0] = new TPointF(Left, Top);
                else Points[0] = new TPointF(Right, Bottom);

                Explain(Points, 01, LogRecord.Width, LogRecord.Height, RotStart);

                if (ArrowsCount > 0)
                {
                    Points[4] = new TPointF(Left, Bottom);
                    Points[5] = new TPointF(Left, Bottom);
                    Points[6] = new TPointF(Left, Bottom);
                }

                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);

                TArrowStyle H = (TArrowStyle)RetReg.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
                if (H != TArrowStyle.None)
                {
                    Double CurrentTable = GetModuleList(RetReg.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                    Double ShowGenerated = OnNameChanging(RetReg.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                    // The start arrow's tip is at (Left, Top), aimed along the horizontal from
                    // (Right, Top). The end arrow's tip is at (Right, Bottom), aimed along the
                    // vertical from (Right, Top).
                    RepairDatabase(RebootComputer, Pen, Right, Top, Left, Top, H, CurrentTable, ShowGenerated, ErrorOccurred);
                }
                H = (TArrowStyle)RetReg.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
                if (H != TArrowStyle.None)
                {
                    Double CurrentTable = GetModuleList(RetReg.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                    Double ShowGenerated = OnNameChanging(RetReg.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                    RepairDatabase(RebootComputer, Pen, Right, Top, Right, Bottom, H, CurrentTable, ShowGenerated, ErrorOccurred);
                }
            }

            return LogRecord;
        }

        /// <summary>
        /// Rectangle whose corners curve inward. It uses the same 25-point layout as ForwardChar1,
        /// but starts at the top right and runs the quadrants in reverse. Each corner's first
        /// control point therefore moves off the edge into the shape: at the top-left corner it is
        /// (start.X, start.Y + 0.5541 × V). V is F × half the shorter side, with F from
        /// adjust/10800.
        /// </summary>
        internal TUIRectangle BuildNodeData()
        {
            Double F = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0x0d60) / 10800.0;
            Double Min = Math.Min(LogRecord.Width, LogRecord.Height) / 2;
            Double V = Min * F;

            TPointF[] Points = new TPointF[25];

            Points[0] = new TPointF(LogRecord.Right - V, LogRecord.Y);

            Whitespace2(Points, 01, V, 2, -(LogRecord.Width - 2 * V), 0);
            Whitespace2(Points, 07, V, 1, 0, LogRecord.Height - 2 * V);
            Whitespace2(Points, 13, V, 0, LogRecord.Width - 2 * V, 0);
            Whitespace2(Points, 19, V, 3, 0, -(LogRecord.Height - 2 * V));

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }
            // The text area is inset by 2/3 of V, clear of the inward curves.
            return new TUIRectangle(LogRecord.X + V * 2 / 3, LogRecord.Y + V * 2 / 3, LogRecord.Width - 2 * V * 2 / 3, LogRecord.Height - 2 * V * 2 / 3);
         
        }

        /// <summary>
        /// Adds a callout pointer on the top edge (PartFields true) or bottom edge (false) as three
        /// straight runs: to the base start, to the tip (I.X + IssueCount, I.Y + ModelValue), and
        /// back to the base end. The base sits at 7/12–5/6 of the width when the tip is right of
        /// centre, and at 1/6–5/12 otherwise. For width 120 and tip X 90, the base runs from X+70
        /// to X+100.
        /// </summary>
        internal static void RemoveBuffer2(List<TPointF> VirtualKeyError, TUIRectangle I, Double IssueCount, Double ModelValue, Boolean PartFields)
        {
            Double Start = (IssueCount > I.Width / 2) ? I.X + I.Width * 7 / 12 : I.X + I.Width * 1 / 6;
            Double End = (IssueCount > I.Width / 2) ? I.X + I.Width * 5 / 6 : I.X + I.Width * 5 / 12;
            // The bottom edge is traced right to left, so the base points are swapped to keep the
            // path continuous.
            if (!PartFields)
            {
                Double Temp = Start;
                Start = End;
                End = Temp;
            }
            
            Double Y = PartFields ? I.Y : I.Bottom;
            TestCanLimit(VirtualKeyError, Start, Y);
            

            TestCanLimit(VirtualKeyError, I.X + IssueCount, I.Y + ModelValue);
            
            TestCanLimit(VirtualKeyError, End, Y);
  
        }

        /// <summary>
        /// Same as RemoveBuffer2, for the right edge (IsStatementValue true) or left edge (false).
        /// The base runs at 7/12–5/6 or 1/6–5/12 of the height, and the order is swapped for the
        /// left edge, which is traced upward.
        /// </summary>
        internal static void ReadAux(List<TPointF> G, TUIRectangle Sheet, Double G1, Double G2, Boolean IsStatementValue)
        {
            Double Start = (G2 > Sheet.Height / 2) ? Sheet.Y + Sheet.Height * 7 / 12 : Sheet.Y + Sheet.Height * 1 / 6;
            Double End = (G2 > Sheet.Height / 2) ? Sheet.Y + Sheet.Height * 5 / 6 : Sheet.Y + Sheet.Height * 5 / 12;
            if (!IsStatementValue)
            {
                Double Temp = Start;
                Start = End;
                End = Temp;
            }

            
            Double X = IsStatementValue ? Sheet.Right : Sheet.X;
            TestCanLimit(G, X, Start);

            TestCanLimit(G, Sheet.X + G1, Sheet.Y + G2);

            TestCanLimit(G, X, End);
        }

        /// <summary>
        /// Classifies a tip at (P, Q), relative to C's top-left, by the edge it should attach to.
        /// Inside C returns NonSmoke. Otherwise the two diagonals through the centre split the
        /// plane into right (NumLdloca), bottom (FieldMapped), top (PositionInFile) and left
        /// (TheSource). For a 100×50 rectangle and tip (130, 25): P = 80, Q = 0, K = 2, so it is
        /// right.
        /// </summary>
        internal static JsonScanner PartialReset(TUIRectangle C, Double P, Double Q)
        {
            // Zero height has no diagonal slope, so only the sign of Q picks top or bottom.
            if (C.Height == 0) 
            {
                if (Q < 0)
                    return JsonScanner.PositionInFile;
                return JsonScanner.FieldMapped;
            }

            var K = C.Width / C.Height;
            if(P >= 0 && P <= C.Width && Q >= 0 && Q <= C.Height)
                return JsonScanner.NonSmoke;

            P -= C.Width / 2;
            Q -= C.Height / 2;

            // Comparing P with ±Q × K tests against the diagonals scaled to C's aspect ratio, so
            // the corners of the rectangle are exactly on the boundaries.
            if (P >= -Q * K)
            {
                if (P >= Q * K)
                    return JsonScanner.NumLdloca;
                return JsonScanner.FieldMapped;
            }
            if (P>= Q * K)
                return JsonScanner.PositionInFile;
            return JsonScanner.TheSource;
        }

        /// <summary>
        /// Callout outline: a rectangle, with rounded corners when BoolValue is set, plus a pointer
        /// to the tip given by the two adjust values in 1/21600 of the width and height.
        /// PartialReset picks the edge, and the pointer is inserted while that edge is traced
        /// clockwise. A tip inside the rectangle adds no pointer.
        /// </summary>
        internal TUIRectangle GetForm(Boolean BoolValue)
        {
            long adjValue = 1350;
            long adjValue2 = 25920;
            Double Adjust1 = (int)RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;
            Double Adjust2 = (int)RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjValue2) * LogRecord.Height / 21600.0;

            // Flips mirror the tip inside the bounds, so it is tested and drawn in the flipped
            // position.
            if (RetReg.FlipH) Adjust1 = LogRecord.Width - Adjust1;
            if (RetReg.FlipV) Adjust2 = LogRecord.Height - Adjust2;

            Double CornerSize = 0;
            if (BoolValue)
            {
                const Double Aspect = 0.31703703703703706;
                // Corner size is a fixed fraction of half the shorter side; zero when BoolValue is
                // false, so the FindNullByte calls draw sharp corners.
                CornerSize = Math.Min(LogRecord.Width, LogRecord.Height) / 2 * Aspect;
            }

            JsonScanner d = PartialReset(LogRecord, Adjust1, Adjust2);

            List<TPointF> Pts = new List<TPointF>();

            // The path starts just right of the top-left corner, so the top-edge pointer is
            // emitted before the top-right corner is reached.
            Pts.Add(new TPointF(LogRecord.X + CornerSize, LogRecord.Y));
            if (d == JsonScanner.PositionInFile) RemoveBuffer2(Pts, LogRecord, Adjust1, Adjust2, true);
            FindNullByte(Pts, LogRecord.Right, LogRecord.Y, CornerSize, 1);

            if (d == JsonScanner.NumLdloca) ReadAux(Pts, LogRecord, Adjust1, Adjust2, true);
            
            FindNullByte(Pts, LogRecord.Right, LogRecord.Bottom, CornerSize, 2);
            
            if (d == JsonScanner.FieldMapped) RemoveBuffer2(Pts, LogRecord, Adjust1, Adjust2, false);
            
            FindNullByte(Pts, LogRecord.Left, LogRecord.Bottom, CornerSize, 3);
            
            if (d == JsonScanner.TheSource) ReadAux(Pts, LogRecord, Adjust1, Adjust2, false);
            
            FindNullByte(Pts, LogRecord.X, LogRecord.Y, CornerSize, 0);


            using (TUIBrush Brush = TestRgba()) 
            using (TUIPen Pen = ExplicitUnsafe())
            {
                TPointF[] Points = Pts.ToArray();
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }
            return new TUIRectangle(LogRecord.X + CornerSize / 3, LogRecord.Y + CornerSize / 3, LogRecord.Width - 2 * CornerSize / 3, LogRecord.Height - 2 * CornerSize / 3);
         }

        /// <summary>
        /// Horizontal block arrow pointing right, or left when Reset is set, built by AcquireLease.
        /// Adjust1 is the head position in 1/21600 of the width, and Adjust2 the shaft inset from
        /// top and bottom. For the left arrow, Adjust1 is converted to a distance from the right,
        /// so AcquireLease can always measure from the tail side. XOR with FlipH turns the arrow
        /// around once more when flipped.
        /// </summary>
        internal TUIRectangle EnterInitial(Boolean Reset)
        {
            long adjValue = Reset? 5400 : 16200; 
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;
            Double Adjust2 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Height / 21600.0;
            Double XMove = 0;
            if (Reset) 
            {
                XMove = 1;
                Adjust1 = LogRecord.Width - Adjust1;
            }

            TPointF[] Points = new TPointF[7];
            AcquireLease(ref Points, 0,1, LogRecord, Adjust1, Adjust2, (Reset) ^ RetReg.FlipH);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust1 = 0;
            double Base = LogRecord.Width - Adjust1;
            // XAdjust1 extends the text area into the head, in proportion to how far the shaft
            // inset reaches into the head's height. Zero height skips the division.
            if (LogRecord.Height > 0) XAdjust1 = Adjust2 * Base / (LogRecord.Height / 2);

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + XMove * (Base - XAdjust1), LogRecord.Top + Adjust2, Adjust1 + XAdjust1, LogRecord.Height - Adjust2 * 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Writes a seven-point horizontal arrow into Control at indices CheckFlags + k × Time for
        /// k = 0..6. Time = −1 writes backward. Point 0 is skipped when CheckFlags is outside the
        /// array, so a second arrow written backward from the array length can share an end point
        /// with the first. LocalName mirrors the arrow, and the head starts Expires from the tail.
        /// </summary>
        internal static void AcquireLease(ref TPointF[] Control, int CheckFlags, int Time, TUIRectangle KeyName, Double Expires, Double AbsoluteExpires, Boolean LocalName)
        {
            Double Left = LocalName ? KeyName.Right : KeyName.Left;
            Double Right = LocalName ? KeyName.Left : KeyName.Right;
            Double Top = KeyName.Top;
            Double Down = KeyName.Bottom;

            if (LocalName) Expires = -Expires;

            // GetInterface and ReadBinaryData rely on this check: an arrow starting at index 12 of
            // a 12-point array, or 24 of a 24-point array, has its first point dropped.
            if (CheckFlags < Control.Length) Control[CheckFlags] = new TPointF(Left, Top + AbsoluteExpires);

            Control [CheckFlags + Time] = new TPointF(Left + Expires, Top + AbsoluteExpires);
            Control[CheckFlags + 2 * Time] = new TPointF(Left + Expires, Top);
            Control[CheckFlags + 3 * Time] = new TPointF(Right , Top + KeyName.Height / 2);
            Control[CheckFlags + 4 * Time] = new TPointF(Left + Expires, Down);
            Control[CheckFlags + 5 * Time] = new TPointF(Left + Expires, Down - AbsoluteExpires);
            Control[CheckFlags + 6 * Time] = new TPointF(Left, Down - AbsoluteExpires);
        }

        /// <summary>
        /// Vertical block arrow pointing down, or up when RangeValue is set, built by
        /// DispatchCommit. Adjust2 is the head position in 1/21600 of the height, and Adjust1 the
        /// shaft inset from the sides. XOR with FlipV reverses it when flipped.
        /// </summary>
        internal TUIRectangle WriteBuffer(Boolean RangeValue)
        {
            long adjValue = RangeValue? 5400 : 16200; 
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Width / 21600.0;
            Double Adjust2 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Height / 21600.0;
            Double YMove = 0;
            if (RangeValue) 
            {
                YMove = 1;
                Adjust2 = LogRecord.Height - Adjust2;
            }

            TPointF[] Points = new TPointF[7];
            DispatchCommit(ref Points, 0,1, LogRecord, Adjust1, Adjust2, (RangeValue) ^ RetReg.FlipV);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust1 = 0;
            Double Base = LogRecord.Height - Adjust2;
            if (LogRecord.Width > 0) XAdjust1 = Adjust1 * Base / (LogRecord.Width / 2);

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + Adjust1, LogRecord.Top + YMove * (Base - XAdjust1), LogRecord.Width - Adjust1 * 2, Adjust2 + XAdjust1);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Vertical counterpart of AcquireLease. It writes seven points at ChecksumValid + k ×
        /// Select for k = 0..6, with the head tip at the bottom centre (or the top centre when
        /// RangeValue is set). Label is the shaft inset from each side and Title the head start.
        /// Point 0 is skipped when the start index is past the end.
        /// </summary>
        internal static void DispatchCommit(ref TPointF[ ] Control, int ChecksumValid, int Select , TUIRectangle Element, Double Label , Double Title , Boolean RangeValue)
        {
            Double Left = Element.Left;
            Double Right = Element.Right;
            Double Top = RangeValue ? Element.Bottom : Element.Top;
            Double Down = RangeValue ? Element.Top : Element.Bottom;

            if (RangeValue) Title = -Title;

            if (ChecksumValid < Control.Length) Control[ChecksumValid] = new TPointF(Left + Label, Top);
            Control [ChecksumValid + Select] = new TPointF(Left + Label, Top + Title);
            Control[ChecksumValid + 2 * Select] = new TPointF(Left, Top + Title);
            Control[ChecksumValid + 3 * Select] = new TPointF(Left + Element.Width / 2, Down);
            Control[ChecksumValid + 4 * Select] = new TPointF(Right , Top + Title);
            Control[ChecksumValid + 5 * Select] = new TPointF(Right - Label, Top + Title);
            Control[ChecksumValid + 6 * Select] = new TPointF(Right - Label, Top);
        }

        /// <summary>
        /// Double-headed horizontal arrow from two AcquireLease calls. One writes the right half
        /// forward into indices 0–6. The other writes the left half mirrored, backward from index
        /// 12, whose first point falls outside the 12-point array. Index 6 is written by both calls
        /// with the same centre point, so the outline closes at 12 points.
        /// </summary>
        internal TUIRectangle GetInterface()
        {
            long adjval = 5400;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjval) * LogRecord.Width / 21600.0;
            Double Adjust21 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Height / 21600.0;

            Double A3 = Adjust1;
            // AcquireLease measures the head from its half's tail at the centre, so the outer head
            // distance is converted to a distance from the middle.
            Adjust1 = (LogRecord.Width / 2) - Adjust1;

            TPointF[] Points = new TPointF[12];

            // Right side
            TUIRectangle Half = new TUIRectangle(LogRecord.X + (LogRecord.Width / 2), LogRecord.Y, LogRecord.Width / 2, LogRecord.Height);
            AcquireLease(ref Points, 0, 1, Half, Adjust1, Adjust21, false);

            // Left Side
            Half.X = LogRecord.X;
            AcquireLease(ref Points, 12, -1, Half, Adjust1, Adjust21, true);


            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust1 = 0;
            if (LogRecord.Height > 0) XAdjust1 = Adjust21 * A3 / (LogRecord.Height / 2);

            return new TUIRectangle(LogRecord.Left + (A3 - XAdjust1), LogRecord.Top + Adjust21, 2 * Adjust1 + 2 * XAdjust1, LogRecord.Height - Adjust21 * 2);

        }
        /// <summary>
        /// Double-headed vertical arrow: the same scheme as GetInterface, using DispatchCommit on
        /// the bottom and top halves.
        /// </summary>
        internal TUIRectangle Substitute6()
        {
            long adjval = 5400;
            Double Adjust21 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjval) * LogRecord.Width / 21600.0;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Height / 21600.0;

            Double A3 = Adjust1;
            Adjust1 = (LogRecord.Height / 2) - Adjust1;

            TPointF[] Points = new TPointF[12];

            // Bottom Half
            TUIRectangle Half = new TUIRectangle(LogRecord.X, LogRecord.Y + (LogRecord.Height / 2), LogRecord.Width, LogRecord.Height / 2);
            DispatchCommit(ref Points, 0,1, Half, Adjust21, Adjust1, false);

            // Top Half
            Half.Y = LogRecord.Y;
            DispatchCommit(ref Points, 12, -1, Half, Adjust21, Adjust1, true);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double YAdjust1 = 0;
            if (LogRecord.Width > 0) YAdjust1 = Adjust21 * A3 / (LogRecord.Width / 2);
            return new TUIRectangle(LogRecord.Left + Adjust21, LogRecord.Top + (A3 - YAdjust1), LogRecord.Width - Adjust21 * 2, 2 * Adjust1 + 2 * YAdjust1);

        }

        /// <summary>
        /// Four-headed arrow in 24 points, written in four runs that share their end points. The
        /// runs are top head (0–6 forward), right head (6–12 forward), bottom head (18 down to 12
        /// backward) and left head (23 down to 18 backward, its first point skipped at 24). Each
        /// head gets a half-rectangle built from the three adjust values.
        /// </summary>
        internal TUIRectangle ReadBinaryData()
        {
            long adj1 = 6480;
            long adj2 = 8640;
            long adj3 = 4320; 
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adj1) * LogRecord.Width / 21600.0;
            Double Adjust11 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adj1) * LogRecord.Height / 21600.0;
            Double Adjust2 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adj2) * LogRecord.Width / 21600.0;
            Double Adjust21 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adj2) * LogRecord.Height / 21600.0;
            Double A3 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, adj3) * LogRecord.Height / 21600.0;
            Double A11 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, adj3) * LogRecord.Width / 21600.0;
            Double H1 = LogRecord.Width - 2*Adjust2;
            Double H2 = LogRecord.Height - 2*Adjust21;

            Double V1 = (LogRecord.Height / 2) - A3;
            Double V2 = (LogRecord.Width / 2) - A11;

            TPointF[] Points = new TPointF[24];

            TUIRectangle Half = TUIRectangle.FromLTRB(LogRecord.X+ Adjust1, LogRecord.Y, LogRecord.Right - Adjust1, (LogRecord.Top + LogRecord.Bottom - H2) / 2);
            DispatchCommit(ref Points, 0,1, Half, Adjust2-Adjust1, V1-H2/2, true);


            Half = TUIRectangle.FromLTRB((LogRecord.Left + LogRecord.Right + H1) / 2, LogRecord.Y + Adjust11, LogRecord.Right, LogRecord.Bottom - Adjust11);
            AcquireLease(ref Points, 6,1, Half, V2 - H1 / 2, Adjust21 - Adjust11, false);


            // The same rectangle is moved down for the bottom head and then left for the left
            // head, instead of building new ones.
            Half.Y += (LogRecord.Height + H2) / 2;
            DispatchCommit(ref Points, 18, -1, Half, Adjust2 - Adjust1, V1 - H2 / 2, false);

            Half.X -= (LogRecord.Width + H1) / 2;
            AcquireLease(ref Points, 24, -1, Half, V2 - H1 / 2, Adjust21 - Adjust11, true);



            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust = 0;
            if (LogRecord.Height > 0) XAdjust = (Adjust1 - Adjust1) * A11 / (LogRecord.Height / 2);

            return new TUIRectangle(LogRecord.Left + (A11 - XAdjust), LogRecord.Top + Adjust21, 2 * V2 + 2 * XAdjust, LogRecord.Height - Adjust21 * 2);

        }

        /// <summary>
        /// Right block arrow, mirrored under FlipH, with an eighth point that notches the tail
        /// inward at mid-height. The notch depth scales the head length by the shaft's share of the
        /// height. For height 100, inset 25 and head length 40: (100 − 50) × 40 / 100 = 20. Zero
        /// height gives no notch.
        /// </summary>
        internal TUIRectangle CheckNumeric()
        {
            long adjValue = 16200;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;
            Double Adjust21 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Height / 21600.0;

            TPointF[] Points = new TPointF[8];
            AcquireLease(ref Points, 0, 1, LogRecord, Adjust1, Adjust21, RetReg.FlipH);

            Double XD = LogRecord.Width - Adjust1;


            var X = ((RetReg.FlipH) ? LogRecord.Right : LogRecord.Left) ;
            Double Difference = (LogRecord.Height - 2 * Adjust21) * XD;
            if (LogRecord.Height > 0) Difference = Difference / LogRecord.Height;
            else Difference = 0;

            var D = (RetReg.FlipH) ? -Difference : Difference;
            Points[7] = new TPointF(X + D, (LogRecord.Top + LogRecord.Bottom) / 2);
            
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust1 = 0;
            if (LogRecord.Height > 0) XAdjust1 = Adjust21 * XD / (LogRecord.Height / 2);
            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + Difference, LogRecord.Top + Adjust21, Adjust1 + XAdjust1 - Difference, LogRecord.Height - Adjust21 * 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;

        }

        /// <summary>
        /// Right block arrow that starts 5/32 of the width in, plus two narrow striped rectangles
        /// at its tail. The head position is passed as Adjust1 − A, so the head stays at the same
        /// absolute position as in the plain arrow. The stripes go through NestedArray so they
        /// follow the shape's flips.
        /// </summary>
        internal TUIRectangle FixSemicolon()
        {
            long adjValue = 16200;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;
            Double Adjust21 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * LogRecord.Height / 21600.0;

            TPointF[] Points = new TPointF[7];

            Double A = LogRecord.Width * 5 / 32;
            TUIRectangle Half = new TUIRectangle(LogRecord.Left + A, LogRecord.Top, LogRecord.Width - A, LogRecord.Height);
            AcquireLease(ref Points, 0, 1, Half, Adjust1-A, Adjust21, false);

            TUIRectangle Rect = new TUIRectangle(LogRecord.Left, LogRecord.Top+Adjust21, LogRecord.Width / 32, LogRecord.Height - 2 * Adjust21);
            TUIRectangle Rect2 = new TUIRectangle(LogRecord.Left+LogRecord.Width / 16, LogRecord.Top+Adjust21, LogRecord.Width / 16, LogRecord.Height - 2 * Adjust21);
            
            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            HomeController.NestedArray(ref Rect, LogRecord, RetReg);
            HomeController.NestedArray(ref Rect2, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
                // Each stripe is filled and then outlined, after the arrow body, so the stripes
                // sit on top.
                RebootComputer.ScanTypes(Brush, Rect);
                RebootComputer.TypesEqual(Pen, Rect.Left, Rect.Top, Rect.Width, Rect.Height);
                RebootComputer.ScanTypes(Brush, Rect2);
                RebootComputer.TypesEqual(Pen, Rect2.Left, Rect2.Top, Rect2.Width, Rect2.Height);
            }

            Double XAdjust1 = 0;
            if (LogRecord.Height > 0) 
            {
                var D = LogRecord.Width - Adjust1;
                XAdjust1 = Adjust21 * D / (LogRecord.Height / 2);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + A, LogRecord.Top + Adjust21, Adjust1 + XAdjust1 - A, LogRecord.Height - Adjust21 * 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;

        }

        /// <summary>
        /// Five-point pointer shape: a rectangle whose right end narrows to a tip at mid-height,
        /// starting Adjust1 from the left. The text area leaves out half the tip length.
        /// </summary>
        internal TUIRectangle BuildTypes()
        {
            long adjValue = 16200;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;

            TPointF[] Points = new TPointF[5];
            Points[0] = new TPointF(LogRecord.Left, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Top + LogRecord.Height / 2);
            Points[3] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
            
			var X = LogRecord.Width - Adjust1;

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left, LogRecord.Top, LogRecord.Width - X / 2, LogRecord.Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Like BuildTypes, with a sixth point that cuts a notch into the left end, mirroring the
        /// tip.
        /// </summary>
        internal TUIRectangle BitwiseOrTest()
        {
            long adjValue = 16200;
            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjValue) * LogRecord.Width / 21600.0;

            TPointF[] Points = new TPointF[6];
            Points[0] = new TPointF(LogRecord.Left, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Top);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Top + LogRecord.Height / 2);
            Points[3] = new TPointF(LogRecord.Left + Adjust1, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left, LogRecord.Bottom);
            Points[5] = new TPointF(LogRecord.Right - Adjust1, LogRecord.Top + LogRecord.Height / 2);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
            
			var X = LogRecord.Width - Adjust1;

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left, LogRecord.Top, LogRecord.Width - X / 2, LogRecord.Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;

        }

        /// <summary>
        /// Star with Process × 4 outer points. The outer points lie on the ellipse filling the
        /// bounds. Each inner point sits halfway between two outer points in angle, on a smaller
        /// ellipse with radii (0.5 − adjust/21600) times the size. With Process = 1, the tips are
        /// at 0°, 90°, 180° and 270°, and the inner points at 45°, 135° and so on. BoolProperty is
        /// the default adjust value.
        /// </summary>
        internal TUIRectangle GetOnWindows(int Process, int BoolProperty)
        {

            Double Adjust1 = RetReg.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, BoolProperty) / 21600.0;

            Double XMid = LogRecord.Left + LogRecord.Width / 2;
            Double YMid = LogRecord.Top + LogRecord.Height / 2;

            Double XRadius = LogRecord.Width / 2;
            Double YRadius = LogRecord.Height / 2;

            Double Width = (0.5 - Adjust1) * LogRecord.Width;
            Double Height = (0.5 - Adjust1) * LogRecord.Height;

            TPointF[] Points = new TPointF[Process * 8];
            for (int i = 0; i < Process * 4; i++)
            {
                double angl =  Math.PI / 2 / Process * i;
                Points[i * 2] = new TPointF(XMid + XRadius * Math.Cos(angl), YMid + YRadius * Math.Sin(angl));
                angl += Math.PI / 4 / Process;
                Points[i * 2 + 1] = new TPointF(XMid + Width * Math.Cos(angl), YMid + Height * Math.Sin(angl));

            }
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            // The text area inset grows with the adjust value: F = 1/6 + 2 × adj/3, so adj 0.25
            // gives F = 1/3.
            Double F = 1.0 / 6 + 2 * Adjust1 / 3;
            return new TUIRectangle(LogRecord.X + LogRecord.Width * F, LogRecord.Y + LogRecord.Height * F, LogRecord.Width * (1 - F * 2), LogRecord.Height * (1 - F * 2));
        }

        /// <summary>
        /// Ten-point star polygon with every vertex at a fixed fraction of the bounds.
        /// </summary>
        internal TUIRectangle HandleDragOver()
        {
            TPointF[ ] Points  = new TPointF[10];
            Double W = LogRecord.Width;
            Double H = LogRecord.Height;

            Double XMid = LogRecord.Left + W / 2;

            Points[00] = new TPointF(XMid, LogRecord.Top);
            Points[01] = new TPointF(LogRecord.Right - W * 5 / 13, LogRecord.Top + H * 3 / 8);
            Points[02] = new TPointF(LogRecord.Right, LogRecord.Top + H * 3 / 8);
            Points[03] = new TPointF(LogRecord.Left + W * 9 / 13, LogRecord.Top + H * 5 / 8);
            Points[04] = new TPointF(LogRecord.Left + W * 25 / 31, LogRecord.Bottom);
            Points[05] = new TPointF(XMid, LogRecord.Top + H * 14 / 17);
            Points[06] = new TPointF(LogRecord.Left + W * 6 / 31, LogRecord.Bottom);
            Points[07] = new TPointF(LogRecord.Left + W * 4 / 13, LogRecord.Top + H * 5 / 8);
            Points[08] = new TPointF(LogRecord.Left, LogRecord.Top + H * 3 / 8);
            Points[09] = new TPointF(LogRecord.Left  + W * 5 / 13, LogRecord.Top + H * 3 / 8);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            Double XAdjust1 = 4.0 / 13;
            Double YAdjust1 = 3.0 / 8;
            return new TUIRectangle(LogRecord.X + LogRecord.Width * XAdjust1, LogRecord.Y + LogRecord.Height * YAdjust1, LogRecord.Width * (1 - 2 * XAdjust1), LogRecord.Height * 0.4);
        }

        /// <summary>
        /// Jagged 24-point polygon on a fixed 44 × 38 grid scaled to the bounds. The text area is
        /// taken from four of its inner vertices after the transform.
        /// </summary>
        internal TUIRectangle MigrateTable()
        {
            TPointF[] Points  = new TPointF[24];
            Double H = LogRecord.Width / 44.0;
            Double V = LogRecord.Height / 38.0;
            
            Double X = LogRecord.Left ;
            Double Y = LogRecord.Top ;
            
            Points[0]  = new TPointF(X + 0.9 * H, Y + 4 * V);
            Points[1]  = new TPointF(X + 15 * H, Y + 11 * V);
            Points[2]  = new TPointF(X + 17 * H, Y + 4 * V);
            Points[3]  = new TPointF(X + 22 * H, Y + 10 * V);
            Points[4]  = new TPointF(X + 29.5 * H, Y + 0 * V);
            Points[5]  = new TPointF(X + 28.9 * H, Y + 9.4 * V);
            Points[6]  = new TPointF(X + 37.5 * H, Y + 7.8 * V);
            Points[7]  = new TPointF(X + 34 * H, Y + 12.9 * V);
            Points[8]  = new TPointF(X + 43 * H, Y + 14.2 * V);
            Points[9]  = new TPointF(X + 36 * H, Y + 18.5 * V);
            Points[10]  = new TPointF(X + 44 * H, Y + 23.2 * V);
            Points[11]  = new TPointF(X + 34.4 * H, Y + 22.6 * V);
            Points[12]  = new TPointF(X + 37 * H, Y + 31.8 * V);
            Points[13]  = new TPointF(X + 28.5 * H, Y + 25.4 * V);
            Points[14]  = new TPointF(X + 27 * H, Y + 34.5 * V);
            Points[15]  = new TPointF(X + 21.4 * H, Y + 26.2 * V);
            Points[16]  = new TPointF(X + 17.2 * H, Y + 38 * V);
            Points[17]  = new TPointF(X + 15.8 * H, Y + 27.5 * V);
            Points[18]  = new TPointF(X + 9.6 * H, Y + 31 * V);
            Points[19]  = new TPointF(X + 11.5 * H, Y + 24.5 * V);
            Points[20]  = new TPointF(X + 0.2 * H, Y + 25.5 * V);
            Points[21]  = new TPointF(X + 7.5 * H, Y + 20.5 * V);
            Points[22]  = new TPointF(X + 0 * H, Y + 15 * V);
            Points[23]  = new TPointF(X + 9.4 * H, Y + 13.4 * V);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            return TUIRectangle.FromLTRB(Points[23].X, Points[1].Y, Points[7].X, Points[19].Y);
        }

        /// <summary>
        /// Jagged 28-point polygon on the same 44 × 38 grid; the text area again comes from inner
        /// vertices after the transform.
        /// </summary>
        internal TUIRectangle GetLocals()
        {
            TPointF[] Points  = new TPointF[28];
            Double H = LogRecord.Width / 44.0;
            Double V = LogRecord.Height / 38.0;
            
            Double X = LogRecord.Left ;
            Double Y = LogRecord.Top ;

            Points[0]  = new TPointF(X, Y + 22.5 * V);
            Points[1]  = new TPointF(X + 8 * H, Y + 20.2 * V);
            Points[2]  = new TPointF(X + 2.4 * H, Y + 14.4 * V);
            Points[3]  = new TPointF(X + 11 * H, Y + 13.8 * V);
            Points[4]  = new TPointF(X + 9.1 * H, Y + 6.2 * V);
            Points[5]  = new TPointF(X + 17.3 * H, Y + 11.2 * V);
            Points[6]  = new TPointF(X + 19.8 * H, Y + 3.2 * V);
            Points[7]  = new TPointF(X + 23.4 * H, Y + 7.5 * V);
            Points[8]  = new TPointF(X + 30 * H, Y + 0 * V);
            Points[9]  = new TPointF(X + 29.7 * H, Y + 10 * V);
            Points[10]  = new TPointF(X + 36.6 * H, Y + 5.5 * V);
            Points[11]  = new TPointF(X + 33.5 * H, Y + 11.4 * V);
            Points[12]  = new TPointF(X + 44 * H, Y + 11.6 * V);
            Points[13]  = new TPointF(X + 34.5 * H, Y + 16.4 * V);
            Points[14]  = new TPointF(X + 37.2 * H, Y + 19.8 * V);
            Points[15]  = new TPointF(X + 33.5 * H, Y + 21.5 * V);
            Points[16]  = new TPointF(X + 38.5 * H, Y + 27.5 * V);
            Points[17]  = new TPointF(X + 29.9 * H, Y + 25 * V);
            Points[18]  = new TPointF(X + 30.5 * H, Y + 30.5 * V);
            Points[19]  = new TPointF(X + 24.9 * H, Y + 28 * V);
            Points[20]  = new TPointF(X + 23.6 * H, Y + 33 * V);
            Points[21]  = new TPointF(X + 20 * H, Y + 30.5 * V);
            Points[22]  = new TPointF(X + 17.6 * H, Y + 34.6 * V);
            Points[23]  = new TPointF(X + 15.2 * H, Y + 31.8 * V);
            Points[24]  = new TPointF(X + 10 * H, Y + 38 * V);
            Points[25]  = new TPointF(X + 9.8 * H, Y + 32 * V);
            Points[26]  = new TPointF(X + 1.5 * H, Y + 31.2 * V);
            Points[27]  = new TPointF(X + 6.6 * H, Y + 27 * V);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
                        
            return TUIRectangle.FromLTRB(Points[3].X, Points[5].Y, Points[17].X, Points[19].Y);
        }
        /// <summary>
        /// Rectangle with elliptical ends: straight top and bottom edges, and end curves with radii
        /// W/8 and H/2. The vertical edges are zero length because H − 2 × (H/2) = 0, so they add
        /// only empty straight segments to the 25-point layout.
        /// </summary>
        internal TUIRectangle DoKeyRelease()
        {
            Double Width = LogRecord.Width / 8;
            Double Height = LogRecord.Height / 2;

            
            TPointF[] Points = new TPointF[25];
            Points[0] = new TPointF(LogRecord.X + Width, LogRecord.Y);
            FullLine(Points, 01, Width, Height, 1, LogRecord.Width - 2 * Width, 0);
            FullLine(Points, 07, Width, Height, 2, 0, LogRecord.Height - 2 * Height);
            FullLine(Points, 13, Width, Height, 3, -(LogRecord.Width - 2*Width) , 0);
            FullLine(Points, 19, Width, Height, 0, 0, -(LogRecord.Height - 2*Height));

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }

            // The inset uses a third of each end radius.
            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Quadrilateral whose top edge slopes from 1/5 of the height on the left up to the
        /// top-right corner.
        /// </summary>
        internal TUIRectangle BothWays()
        {
            TPointF[] Points = new TPointF[4];
            Points[0] = new TPointF(LogRecord.X, LogRecord.Y + LogRecord.Height / 5);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Y);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
            TUIRectangle FormControl = new TUIRectangle(LogRecord.X, LogRecord.Y + LogRecord.Height / 5, LogRecord.Width, LogRecord.Height * 4 / 5);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Rectangle with its top-left corner cut off along a diagonal at 1/5 of each side.
        /// </summary>
        internal TUIRectangle BuildObject()
        {
            TPointF[] Points = new TPointF[5];
            Points[0] = new TPointF(LogRecord.X, LogRecord.Y + LogRecord.Height / 5);
            Points[1] = new TPointF(LogRecord.Left + LogRecord.Width / 5, LogRecord.Y);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Top);
            Points[3] = new TPointF(LogRecord.Right, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left, LogRecord.Bottom);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }
            TUIRectangle FormControl = new TUIRectangle(LogRecord.X, LogRecord.Y + LogRecord.Height / 5, LogRecord.Width, LogRecord.Height * 4 / 5);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Ellipse with two crossing diagonals. Their ends are the ellipse points at 45° from the
        /// centre. X = W/2 − (W/2)cos45°, so for width 100 the lines start 14.64 in from the sides.
        /// The lines need ProjectionsGet to allow them and a non-null pen.
        /// </summary>
        internal TUIRectangle UnscheduleJobs()
        {
            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            TPointF[] Points = OfEventType(LogRecord.X, LogRecord.Y, Width, Height);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);

                if (ProjectionsGet(Brush != null) && Pen != null)
                {
                    Double X = Width * Math.Cos(1 * Math.PI/4);
                    X = Width - X;

                    Double Y = Height * Math.Sin(1 * Math.PI/4);
                    Y = Height - Y;
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left + X, LogRecord.Top+Y, LogRecord.Right-X, LogRecord.Bottom-Y);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Right - X, LogRecord.Top+Y, LogRecord.Left + X, LogRecord.Bottom-Y);
                }
            }

            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }


        /// <summary>
        /// Ellipse with a vertical and a horizontal line through its centre, drawn under the same
        /// conditions as UnscheduleJobs.
        /// </summary>
        internal TUIRectangle GetActualType()
        {
            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            TPointF[] Points = OfEventType(LogRecord.X, LogRecord.Y, Width, Height);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);

                if (ProjectionsGet(Brush != null) && Pen != null)
                {
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left + Width, LogRecord.Top, LogRecord.Left + Width, LogRecord.Bottom);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Top + Height, LogRecord.Right, LogRecord.Top+Height);
                }
            }

            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 2 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Two triangles meeting at the centre: the points go top-left, bottom-right, bottom-left,
        /// top-right, so the polygon crosses itself.
        /// </summary>
        internal TUIRectangle FromSlaveOk()
        {
            TPointF[] Points = new TPointF[4];
            Points[0] = new TPointF(LogRecord.Left, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Bottom);
            Points[2] = new TPointF(LogRecord.Left, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Right, LogRecord.Top);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top + LogRecord.Height / 4, LogRecord.Width / 2, LogRecord.Height / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Diamond with a horizontal line through its middle, stroked only when ProjectionsGet
        /// allows it and a pen exists.
        /// </summary>
        internal TUIRectangle Equality2()
        {
            TPointF[] Points = new TPointF[4];
            Double W = LogRecord.Width / 2;
            Double H = LogRecord.Height / 2;
            Points[0] = new TPointF(LogRecord.Left + W, LogRecord.Top);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Top + H);
            Points[2] = new TPointF(LogRecord.Left + W, LogRecord.Bottom);
            Points[3] = new TPointF(LogRecord.Left, LogRecord.Top + H);
            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
                if (ProjectionsGet(Brush != null) && Pen != null)
                {
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Top + H, LogRecord.Right, LogRecord.Top + H);
                }
            }


            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + LogRecord.Width / 4, LogRecord.Top + LogRecord.Height / 4, LogRecord.Width / 2, LogRecord.Height / 2);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Triangle with its apex at mid-width, drawn with the vertical flip toggled through
        /// UpdateSize's Fema argument, so the apex lands on the bottom edge; the text area is at
        /// the top.
        /// </summary>
        internal TUIRectangle Deserialize()
        {
            Double W = LogRecord.Width * 0.5;
            UpdateSize(W, true);

            TUIRectangle FormControl = new TUIRectangle(LogRecord.Left + LogRecord.Width / 3.65, LogRecord.Top, LogRecord.Width * 0.452054794520548, LogRecord.Height * 1 / 3);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Rectangle with elliptical ends of radius W/6, where the right end is bent inward. The
        /// first pass builds a convex right end reaching past the bounds. Points 4–13 are then
        /// reflected about the right edge (Points[3].X), which folds that end back inside.
        /// </summary>
        internal TUIRectangle TraceWindow()
        {
            Double Width = LogRecord.Width / 6;
            Double Height = LogRecord.Height / 2;

            TPointF[] Points = new TPointF[25];
            Points[0] = new TPointF(LogRecord.X + Width, LogRecord.Y);
            FullLine(Points, 01, Width, Height, 1, LogRecord.Width - Width, 0);
            FullLine(Points, 07, Width, Height, 2, 0, LogRecord.Height - 2 * Height);
            FullLine(Points, 13, Width, Height, 3, -(LogRecord.Width - Width), 0);
            FullLine(Points, 19, Width, Height, 0, 0, -(LogRecord.Height - 2 * Height));

            Double X = Points[3].X;
            for (int i = 4; i < 14; i++) 
            {
                Points[i].X = 2 * X - Points[i].X;
            }

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }

            return new TUIRectangle(LogRecord.X + Width / 3, LogRecord.Y + Height / 3, LogRecord.Width - 4 * Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Shape with a straight left side and a half-ellipse right side. It has 19 points: two
        /// FullLine runs for the top and curved right side, then two straight Bezier runs, to the
        /// bottom-left corner and back to the start.
        /// </summary>
        internal TUIRectangle TestSkip()
        {
            Double Width = LogRecord.Width / 2;
            Double Height = LogRecord.Height / 2;

            TPointF[] Points = new TPointF[19];
            Points[0] = new TPointF(LogRecord.X, LogRecord.Y);

            FullLine(Points, 01, Width, Height, 1, LogRecord.Width - Width, 0);
            FullLine(Points, 07, Width, Height, 2, 0, LogRecord.Height - 2 * Height);

            // Each straight run repeats its anchors as control points: 13–15 go to (Left, Bottom),
            // and 16–18 return to Points[0].
            Points[13] = Points[12];
            Points[14] = new TPointF(LogRecord.Left, LogRecord.Bottom);
            Points[15] = Points[14];
            Points[16] = Points[15];
            Points[17] = Points[0];
            Points[18] = Points[0];

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }

            return new TUIRectangle(LogRecord.X, LogRecord.Y + Height / 3, LogRecord.Width - Width / 3, LogRecord.Height - 2 * Height / 3);
        }

        /// <summary>
        /// Shape with a rounded right end (radius W/6) and a point at mid-height on the left. It
        /// has 22 points: the curved top-right part, then straight runs to the bottom left inset,
        /// to the left point, and back to the start.
        /// </summary>
        internal TUIRectangle SetByStream()
        {
            Double Width = LogRecord.Width / 6;
            Double Height = LogRecord.Height / 2;
            Double Offset = LogRecord.Width / 6;

            TPointF[] Points = new TPointF[22];
            Points[0] = new TPointF(LogRecord.X + Offset, LogRecord.Y);
            FullLine(Points, 01, Width, Height, 1, LogRecord.Width - Width - Offset, 0);
            FullLine(Points, 07, Width, Height, 2, 0, LogRecord.Height - 2 * Height);

            Points[13] = Points[12];
            Points[14] = new TPointF(LogRecord.Left + Offset, LogRecord.Bottom);
            Points[15] = Points[14];
            Points[16] = Points[15];
            Points[17] = new TPointF(LogRecord.Left, LogRecord.Top + LogRecord.Height / 2);
            Points[18] = Points[17];
            Points[19] = Points[17];

            Points[20] = Points[0];
            Points[21] = Points[0];
            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
            }

            return new TUIRectangle(LogRecord.X + Offset, LogRecord.Y, LogRecord.Width - Width - Offset, LogRecord.Height);
        }

        /// <summary>
        /// Five-point shape: a rectangle whose bottom edge becomes a point at the bottom centre,
        /// starting 1/5 of the height above the bottom.
        /// </summary>
        internal TUIRectangle WithGeolocator()
        {
            TPointF[] Points = new TPointF[5];
            Points[0] = new TPointF(LogRecord.X, LogRecord.Y);
            Points[1] = new TPointF(LogRecord.Right, LogRecord.Y);
            Points[2] = new TPointF(LogRecord.Right, LogRecord.Bottom - LogRecord.Height / 5);
            Points[3] = new TPointF(LogRecord.Left + LogRecord.Width / 2, LogRecord.Bottom);
            Points[4] = new TPointF(LogRecord.Left, LogRecord.Bottom - LogRecord.Height / 5);

            HomeController.JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.X, LogRecord.Y, LogRecord.Width, LogRecord.Height * 4 / 5);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        internal TUIRectangle TryGetResult()
        {
            bool BrushDisposed = false;
            using (TUIBrush Brush = TestRgba())
            {
                if (Brush != null)
                {
                    RebootComputer.Start4(Brush, LogRecord, ErrorOccurred);
                    // Records that the fill call was made, so the stroke condition below can know
                    // it after the brush has gone out of scope.
                    BrushDisposed = true;
                }
            }

            using (TUIPen Pen = ExplicitUnsafe())
            {
                if (Pen != null && ErrorOccurred == TClippingStyle.None && ProjectionsGet(BrushDisposed))
                {
                    RebootComputer.TypesEqual(Pen, LogRecord.X, LogRecord.Y, LogRecord.Width, LogRecord.Height);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.X + LogRecord.Width * 5 / 41, LogRecord.Top, LogRecord.Left + LogRecord.Width * 5 / 41, LogRecord.Bottom);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Right - LogRecord.Width * 5 / 41, LogRecord.Top, LogRecord.Right - LogRecord.Width * 5 / 41, LogRecord.Bottom);
                }
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.X + LogRecord.Width * 5 / 41, LogRecord.Y, LogRecord.Width * 0.7560975609756098, LogRecord.Height);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Rectangle with one vertical line at 1/5 of the width and one horizontal line at 1/5 of
        /// the height, under the same conditions as TryGetResult.
        /// </summary>
        internal TUIRectangle CtorCountZero()
        {
            bool BrushDisposed = false;
            using (TUIBrush Brush = TestRgba())
            {
                if (Brush != null)
                {
                    RebootComputer.Start4(Brush, LogRecord, ErrorOccurred);
                    BrushDisposed = true;
                }
            }

            using (TUIPen Pen = ExplicitUnsafe())
            {
                if (Pen != null && ErrorOccurred == TClippingStyle.None && ProjectionsGet(BrushDisposed))
                {
                    RebootComputer.TypesEqual(Pen, LogRecord.X, LogRecord.Y, LogRecord.Width, LogRecord.Height);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.X + LogRecord.Width / 5, LogRecord.Top, LogRecord.Left+LogRecord.Width / 5, LogRecord.Bottom);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Top + LogRecord.Height / 5, LogRecord.Right, LogRecord.Top + LogRecord.Height / 5);
                }
            }

            TUIRectangle FormControl = new TUIRectangle(LogRecord.X + LogRecord.Width / 5, LogRecord.Y + LogRecord.Height / 5, LogRecord.Width * 4 / 5, LogRecord.Height * 4 / 5);
            HomeController.NestedArray(ref FormControl, LogRecord, RetReg);

            return FormControl;
        }

        /// <summary>
        /// Splits the already-scaled vertex points S into drawable paths, using the pSegmentInfo
        /// bytes. Entries start at offset 6 and are two bytes each. ExecuteScalar consumes entries
        /// until it meets a path break and leaves SeCoi on it, and the loop step of 2 then skips
        /// that entry. SeEncrypt, the next unused vertex, carries across paths. Without segment
        /// info the result is null, and the caller stops drawing.
        /// </summary>
        private static StreamAcl[] UsingNamespace(TPointF[ ] S, TShapeProperties P) 
        {

            byte[] Vertices = P.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (Vertices == null) return null;

            int SeCoi = 6;
            int SeEncrypt = 0;


            List<StreamAcl> RetPointList = new List<StreamAcl>();

            for (; SeCoi < Vertices.Length; SeCoi += 2)
            {
                StreamAcl m = ExecuteScalar(S, Vertices, ref SeCoi, ref SeEncrypt);
                if (m.GetSqlDbType()) RetPointList.Add(m);
            }

            return RetPointList.ToArray();
        }

        /// <summary>
        /// Reads one path. Each entry's upper byte holds a 3-bit type in its top bits and 5 high
        /// bits of a 13-bit repeat count; the lower byte holds the rest of the count. Escape
        /// entries go to ShouldSwitch, and every other type goes to JobUnscheduled. The result
        /// holds the subpaths as point arrays, with its stroke and fill flags. Any invalid entry
        /// makes the whole path an all-false value.
        /// </summary>
        private static StreamAcl ExecuteScalar(TPointF[ ] S, byte[] Vertices, ref int SeCoi, ref int SeEncrypt) 
        {
            
            StreamAcl RetValue = new StreamAcl(false, true, true);
            


            List<TPointF> CurPointList = new List<TPointF>();
            List<TPointF[]> RetPointList = new List<TPointF[]>();

            bool BreakProcess = false;
            // Passed to ShouldSwitch unchanged; it records where this path's vertices began.
            int OriginalSeEncrypt = SeEncrypt;
            while (SeCoi + 1 < Vertices.Length && !BreakProcess)
            {
                byte Lower = Vertices[SeCoi];
                byte Upper = Vertices[SeCoi + 1];

                PaintBrush Type = (PaintBrush)(Upper >> 5);
                int Repeat = ((Upper & 0x1f) << 8) | Lower;

                if (Type == PaintBrush.DataFlowTasks) //First bits are the type of segment
                {
                    ShouldSwitch(S, CurPointList, Lower, Upper, ref SeEncrypt, OriginalSeEncrypt, ref RetValue);
                }
                else if (! JobUnscheduled(S, ref SeEncrypt, RetPointList, ref CurPointList, Type, Repeat, ref RetValue, out BreakProcess)) return new StreamAcl(false, false, false);

                // A break entry leaves SeCoi on itself, so the caller's loop moves past it.
                if (!BreakProcess) SeCoi = SeCoi + 2;
            }

            // A subpath still open at the end is kept, even without a close entry.
            if (CurPointList.Count > 0)
            {
                RetPointList.Add(CurPointList.ToArray());
            }
            RetValue.RetryAfter = RetPointList.ToArray();
            return RetValue;
        }

        /// <summary>
        /// Applies one non-escape entry repeat times; a count of 0 means once. There are five
        /// handled types. One adds a straight Bezier run to the next vertex and needs a current
        /// point. The one commented as a curve takes three vertices. The path-start type takes one
        /// vertex. The close type sets ButtonCancel and starts a new subpath. The break type sets
        /// User and flushes. Index checks turn short vertex data into false instead of an
        /// exception.
        /// </summary>
        private static bool JobUnscheduled(TPointF[ ] S, ref int SeEncrypt, List<TPointF[]> RetPointList, ref List<TPointF> CurPointList, PaintBrush type, int repeat, ref StreamAcl RetValue, out bool User) 
        {

            User = false;
            if (repeat == 0) repeat = 1;
            for (int i = 0; i < repeat; i++)
            {
                switch (type)
                {
                    case PaintBrush.DataFlowTasks:
                        break;
                    case PaintBrush.MdAssem:
                        {
                            // SeEncrypt ≥ 1 and a non-empty list both mean a previous point exists
                            // for the line to start from.
                            if (SeEncrypt < 1 || SeEncrypt >= S.Length)
                                return false;
                            if (CurPointList.Count < 1)
                                return false;
                            CurPointList.Add(CurPointList[CurPointList.Count - 1]);
                            CurPointList.Add(S[SeEncrypt]);
                            CurPointList.Add(S[SeEncrypt]);
                            SeEncrypt = SeEncrypt + 1;

                            break;
                        }
                    case PaintBrush.VerifierBox: //Curves have 3 points.
                        {
                            // All three vertices must be in range before any is added, so a
                            // truncated curve adds nothing.
                            if (SeEncrypt < 1 || SeEncrypt + 2 >= S.Length)
                                return false;
                            CurPointList.Add(S[SeEncrypt]);
                            CurPointList.Add(S[SeEncrypt + 1]);
                            CurPointList.Add(S[SeEncrypt + 2]);
                            SeEncrypt = SeEncrypt + 3;

                            break;
                        }
                    case PaintBrush.RootUsingScope:
                        {
                            if (SeEncrypt >= S.Length)
                                return false;

                            CurPointList.Add(S[SeEncrypt]);
                            SeEncrypt = SeEncrypt + 1;

                            break;
                        }
                    case PaintBrush.XmlEndInlineVB:
                        {
                            // AlternateText reads ButtonCancel as a closed path and draws no
                            // arrowheads for it.
                            RetValue.ButtonCancel = true;
                            if (CurPointList.Count > 0)
                            {
                                RetPointList.Add(CurPointList.ToArray());
                                CurPointList = new List<TPointF>();
                            }

                            break;
                        }
                    case PaintBrush.MockFactory:
                        {
                            // Signals ExecuteScalar to stop; the repeat loop still runs its
                            // remaining iterations, but only flushes again.
                            User = true;

                            if (CurPointList.Count > 0)
                            {
                                RetPointList.Add(CurPointList.ToArray());
                                CurPointList = new List<TPointF>();
                            }
                        
                            break;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }

            return true;
        }

        /// <summary>
        /// Handles an escape entry. The low 5 bits of the upper byte pick the sub-kind, and the
        /// lower byte is a vertex count. Most sub-kinds only skip Count vertices. The four arc
        /// kinds turn each group of four vertices into an elliptical arc through LiteralTest, two
        /// of them with the reversed direction. One sub-kind copies the first Count vertices of S,
        /// two clear the path's fill or stroke flag, and unknown kinds skip Count vertices.
        /// </summary>
        private static bool ShouldSwitch(TPointF[ ] S, List<TPointF> CurPointList, byte Lower, byte Upper, ref int SeEncrypt, int PCO, ref StreamAcl RetValue) 
        {
            JEnumerable Sub = (JEnumerable)(Upper  & 0x1f);
            
            int Count = Lower;

            switch (Sub)
            {
                case JEnumerable.DataSet:
                    {
                        SeEncrypt = SeEncrypt + Count;
                        break;
                    }
                case JEnumerable.BeginColumn:
                    {
                        SeEncrypt = SeEncrypt + Count;
                        break;
                    }
                case JEnumerable.Cres3:
                    {
                        SeEncrypt = SeEncrypt + Count; 
                        break;
                    }

                case JEnumerable.Change:
                    {
                        // Count/4 arcs are read. A count of 6 gives one arc and ignores the
                        // remaining two values.
                        for (int i = 0; i < Count/4; i++)
                        {
                            if (SeEncrypt < 0 || SeEncrypt + 3 >= S.Length)
                                return false; 
                            
                            LiteralTest(S, CurPointList, SeEncrypt, false);
                            SeEncrypt += 4;
                        }
                        break;
                    }

                case JEnumerable.StatePlayback:
                    {
                        for (int i = 0; i < Count/4; i++)
                        {
                            if (SeEncrypt < 0 || SeEncrypt + 3 >= S.Length)
                                return false; 

                            LiteralTest(S, CurPointList, SeEncrypt, false);
                            SeEncrypt += 4;
                        }
                            
                        break;
                    }

                case JEnumerable.TargetType:
                    {
                        for (int i = 0; i < Count/4; i++)
                        {
                            if (SeEncrypt < 0 || SeEncrypt + 3 >= S.Length)
                                return false; 

                            LiteralTest(S, CurPointList, SeEncrypt, true);
                            SeEncrypt += 4;
                        }
                        break;
                    }
                case JEnumerable.Symwriter:
                    {
                        for (int i = 0; i < Count/4; i++)
                        {
                            if (SeEncrypt < 0 || SeEncrypt + 3 >= S.Length)
                                return false; 

                            LiteralTest(S, CurPointList, SeEncrypt, true);
                            SeEncrypt += 4;
                        }
                        break;
                    }

                case JEnumerable.TmpComment:
                    {
                        SeEncrypt = SeEncrypt + Count;
                        break;
                    }
                case JEnumerable.QueryParam:
                    {
                        SeEncrypt = SeEncrypt + Count;
                        break;
                    }
                case JEnumerable.Initialized:
                    {
                        // Copies from the start of S, not from SeEncrypt, and stops early if S is
                        // shorter than Count.
                        for (int i = 0; i < Count && i < S.Length; i++)
                            CurPointList.Add(S[i]);
                        SeEncrypt = SeEncrypt + Count;

                        break;
                    }
                case JEnumerable.CurToken:
                    {
                        // Clears the fill flag: AlternateText passes a null brush for this path.
                        RetValue.Expressions = false;
                        break;
                    }
                case JEnumerable.EventId:
                    {
                        // Clears the stroke flag: AlternateText passes a null pen and skips
                        // arrowheads.
                        RetValue.RequestId = false;
                        break;
                    }

                default: 
                    {
                        SeEncrypt = SeEncrypt + Count;
                        break;
                    }
            }
            
            return true;
        }

        /// <summary>
        /// Appends an elliptical arc from four vertices at toff. The first two are opposite corners
        /// of the bounding box and give the centre and radii. The third and fourth set the start
        /// and end angles through Atan2 from the centre. Black swaps which angle is first. When
        /// Black is false, the arc points are reversed so the path runs the other way.
        /// </summary>
        private static void LiteralTest(TPointF[] S, List<TPointF> CurPointList, int toff, bool Black)
        {
            double cx = (S[toff].X + S[toff + 1].X) / 2;
            double cy = (S[toff].Y + S[toff + 1].Y) / 2;
            double hd = Math.Abs(S[toff].X - cx);
            double vd = Math.Abs(S[toff].Y - cy);

            double lfd = Math.Atan2(S[toff + 2].Y - cy, S[toff + 2].X - cx);
            double rfd = Math.Atan2(S[toff + 3].Y - cy, S[toff + 3].X - cx);

            double fd1 = Black ? lfd : rfd;
            double fd2 = Black ? rfd : lfd;

            TPointF[] ellipse = MethodTable.ReadNumber(cx, cy, hd, vd, 0, fd1, fd2);

            if (!Black)
            {
                Array.Reverse(ellipse);
            }

            // When a path is already open, two copies of its last point are added first. This is
            // the same pattern TestCanLimit uses for a straight run, joining the previous end to
            // the arc's first point.
            if (CurPointList.Count > 0)
            {
                CurPointList.Add(CurPointList[CurPointList.Count - 1]);
                CurPointList.Add(CurPointList[CurPointList.Count - 1]);
            }
            else
            {
                CurPointList.AddRange(ellipse);
                return;
            }
            CurPointList.AddRange(ellipse);
        }

        /// <summary>
        /// Draws custom geometry. It reads the coordinate space (geoLeft to geoRight and geoTop to
        /// geoBottom, default 0–21600), the vertex table and the guide table. Each vertex, possibly
        /// a guide reference, is scaled into LogRecord. shapePath then selects how the points are
        /// drawn: open or closed, polygon or Bezier, or segment-driven paths. The bounds are always
        /// returned unchanged.
        /// </summary>
        internal TUIRectangle AlternateText()
        {
            double L = RetReg.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double R = RetReg.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double T = RetReg.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double B = RetReg.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
            double W = R - L;
            double H = B - T;
            byte[] Vertices = RetReg.ShapeOptions.AsByteArray(TShapeOption.pVertices);

            // A zero-width or zero-height coordinate space would divide by zero below. A table of
            // 6 bytes or fewer has only its header.
            if (Vertices == null || W == 0 || H == 0 || Vertices.Length <= 6) return LogRecord;

            // The word at offset 4 gives the vertex entry format; GenShiftMask and VertexEntrySize
            // accept 2, 4, 8 and 0xFFF0.
            int Flags = BitConverter.ToUInt16(Vertices, 4);

            byte[] Guides = RetReg.ShapeOptions.AsByteArray(TShapeOption.pGuides);

            int VertexCount = BitConverter.ToInt16(Vertices, 0);
            if (VertexCount < 0) return LogRecord;
            int EntrySize = VertexEntrySize(Flags);
            if (EntrySize > 0)
            {
                int Available = (Vertices.Length - 6) / EntrySize;
                // The count stored at offset 0 is limited to what the bytes hold. For 46 bytes
                // with 4-byte entries, at most (46 − 6) / 4 = 10 vertices are read. An unknown
                // format keeps the stored count, and GenShiftMask then returns (0,0) for each
                // vertex.
                if (VertexCount > Available) VertexCount = Available;
            }

            TPointF[] Points = new TPointF[VertexCount];
            for (int i = 0; i < Points.Length; i++)
            {
                TPoint P = GenShiftMask(Vertices, i, Flags);
                // Maps coordinate space to bounds as Left + Width × v / W. With W = 21600, v =
                // 10800 and width 200, X = Left + 100.
                Points[i] = new TPointF(LogRecord.Left + LogRecord.Width * ParentChain(P.X, Guides, 0, RetReg, LogRecord, W, H) / W,
                                         LogRecord.Top + LogRecord.Height * ParentChain(P.Y, Guides, 0, RetReg, LogRecord, W, H) / H);
            }
            JTokenWriter(ref Points, LogRecord, RetReg);

            using (TUIBrush Brush = TestRgba())
            using (TUIPen Pen = ExplicitUnsafe())
            {
                TryFinally MostlyFillStroke = (TryFinally)RetReg.ShapeOptions.AsLong(TShapeOption.shapePath, 4);
                switch (MostlyFillStroke)
                {
                    // Open polyline: stroked only when not clipping, filled separately without a
                    // pen, then arrowheads from the end segments.
                    case TryFinally.Hseparator3:
                        {
                            if(ErrorOccurred == TClippingStyle.None) RebootComputer.TestInsertAt(Pen, Points);
                            if (Brush != null) RebootComputer.Forward4(null, Brush, Points, ErrorOccurred);
                            if (Pen != null) Unprocessed(RebootComputer, Pen, RetReg, Points, ErrorOccurred);

                            break;
                        }

                    case TryFinally.Super:
                        {
                            RebootComputer.Forward4(Pen, Brush, Points, ErrorOccurred);
                            break;
                        }
                    // Open Bezier path: stroke, then a separate fill without a pen, then
                    // arrowheads.
                    case TryFinally.CurveG:
                        {
                            RebootComputer.ProcessEvent(Pen, null, Points, ErrorOccurred);
                            if (Brush != null) RebootComputer.ProcessEvent(null, Brush, Points, ErrorOccurred);
                            if (Pen != null) Unprocessed(RebootComputer, Pen, RetReg, Points, ErrorOccurred);

                            break;
                        }
                    case TryFinally.Scrollable:
                        {
                            RebootComputer.ProcessEvent(Pen, Brush, Points, ErrorOccurred);
                            break;
                        }
                    // Segment-driven drawing: each path gets the pen or brush only if its flags
                    // allow it, and arrowheads are added for stroked paths that were not closed.
                    case TryFinally.Group:
                        {
                            StreamAcl[] VTCD = UsingNamespace(Points, RetReg);
                            if (VTCD == null) return LogRecord;

                            for (int i = 0; i < VTCD.Length; i ++)
                            {
                                StreamAcl Seg = VTCD[i];
                                TUIPen CanStroke = Seg.RequestId ? Pen : null;
                                TUIBrush CanFill = Seg.Expressions ? Brush : null;

                                // A path without subpaths stops all further drawing and returns
                                // the bounds.
                                if (Seg.RetryAfter == null) return LogRecord;
                                RebootComputer.FromNewFormat(CanStroke, CanFill, Seg.RetryAfter, ErrorOccurred);

                                if (CanStroke != null && !Seg.ButtonCancel) Unprocessed(RebootComputer, Pen, RetReg, Points, ErrorOccurred);
                            }
                            break;
                        }
                }
            }

            return LogRecord;

        }

        /// <summary>
        /// Evaluates guide number MigrateKeyError when it lies in 0x80000000–0x8000007F. Other
        /// values are returned as plain numbers. Each guide is 8 bytes from offset 6: an op word,
        /// then three arguments, each either literal or resolved by BuildDoc. For guide 2 the bytes
        /// start at 6 + 16 = 22. Recursion through guide references stops after depth 128,
        /// returning 0, so cyclic guides terminate.
        /// </summary>
        private static double ParentChain(int MigrateKeyError, byte[] Guides, int user, TShapeProperties P, TUIRectangle Sheet, double W, double H)
        {
            if (user > 128) return 0;

            uint Gd = (uint)MigrateKeyError;

            if (Gd < 0x80000000 || Gd > 0x8000007F) return MigrateKeyError;

            Gd = Gd - 0x80000000;

            if (Guides == null) return 0;

            int iGd = 6 + (int)Gd * 8;
            if (iGd + 8 > Guides.Length) return 0;
            ushort A = BitConverter.ToUInt16(Guides, iGd);
            // The low 13 bits select the operation; bits 13–15 say whether each of the three
            // arguments is a reference rather than a literal.
            LeafBClass EnterLength = (LeafBClass)(A & 0x1fff);
            bool B = ((A >> 13) & 1) != 0;
            bool C = ((A >> 14) & 1) != 0;
            bool D = ((A >> 15) & 1) != 0;

            double ValB = BuildDoc(BitConverter.ToUInt16(Guides, iGd + 2), B,
                                        Guides, user, P, Sheet, W, H);
            double ValC = BuildDoc(BitConverter.ToUInt16(Guides, iGd + 4), C,
                                        Guides, user, P, Sheet, W, H);
            double ValD = BuildDoc(BitConverter.ToUInt16(Guides, iGd + 6), D,
                                        Guides, user, P, Sheet, W, H);


            switch (EnterLength)
            {
                case LeafBClass.CurrentRequest:  //Sum
                    // Example: arguments 100, 50 and 30 give 100 + 50 − 30 = 120.
                    return ValB + ValC - ValD;

                case LeafBClass.ShortInlineR: //Prod
                    // A zero divisor yields 0 instead of infinity. 10 × 20 / 5 gives 40.
                    if (ValD == 0) return 0;
                    return ValB * ValC / ValD;

                case LeafBClass.ScriptPacks: //Mid
                    return (ValB + ValC) / 2;

                case LeafBClass.DataContext: //Abs
                    return Math.Abs(ValB);

                case LeafBClass.MdFamORAssem: //min
                    return Math.Min(ValB, ValC);

                case LeafBClass.BaseType: //max
                    return Math.Max(ValB, ValC);

                case LeafBClass.IsAuthorized: //If
                    if (ValB > 0) return ValC;
                    return ValD;

                case LeafBClass.AssignmentsId: //SqrtSum(s)
                    return Math.Sqrt(Math.Pow(ValB, 2) + Math.Pow(ValC, 2) + Math.Pow(ValD, 2));

                case LeafBClass.People: //Arctan(x/y)
                    return Math.Atan2(CacheInMemory(ValC), CacheInMemory(ValB));

                case LeafBClass.RemovedIn3: //Sin(x/y)
                    return ValB * Math.Sin(CacheInMemory(ValC));

                case LeafBClass.PluginName: //Cos(x/y)
                    return ValB * Math.Cos(CacheInMemory(ValC));

                case LeafBClass.BlendOp: //CosAtan2(w ,x,y)
                    return ValB * Math.Cos(Math.Atan2(CacheInMemory(ValD), CacheInMemory(ValC)));

                case LeafBClass.INTERR: //Sin Atan2(w ,x,y)
                    return ValB * Math.Sin(Math.Atan2(CacheInMemory(ValD), CacheInMemory(ValC)));

                case LeafBClass.ReadOnlyS: //Sqrt w
                    return Math.Sqrt(ValB);

                case LeafBClass.CorDebug: //ValB + 65536 (ValC-ValD)
                    return ValB + ValC * 65536 - ValD * 65536;

                case LeafBClass.ErrorShown: //ValD Sqrt( 1 – (ValB/ValC)^2 )
                    return ValD * Math.Sqrt(1 - Math.Pow(ValB / ValC, 2));

                case LeafBClass.RetType: //ValB tan(ValC)
                    return ValB * Math.Tan(CacheInMemory(ValC));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Truncates C to long, passes it through TShapeOptionList.TestMaxBson, and multiplies the
        /// result by π/180 to get radians for the trigonometric guide operations.
        /// </summary>
        private static double CacheInMemory(double C)
        {
            return (TShapeOptionList.TestMaxBson((long)C) * Math.PI) / 180;
        }

        /// <summary>
        /// Resolves one guide argument. With F false, E is a literal 0–65535. Otherwise E names a
        /// source: 320–323 half or full width and height of the coordinate space, 327–334 the eight
        /// adjust values, 339–340 two further options, and 1272 three quarters of the sheet width.
        /// Codes 1024–1151 refer to another guide (1027 → guide 3), evaluated with the depth
        /// increased by one. Any other code gives 0.
        /// </summary>
        private static double BuildDoc(ushort E, bool F, byte[] Guides, int user, TShapeProperties P, TUIRectangle Sheet, double W, double H)
        {
            if( F == false) return E;
            double Result = 0;

            switch (E)
            {
                case 320:
                    return W / 2;
                case 321:
                    return H / 2;
                case 322:
                    return W;
                case 323:
                    return H;

                case 327:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
                case 328:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
                case 329:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
                case 330:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
                case 331:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
                case 332:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
                case 333:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
                case 334:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);

                case 339:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
                case 340:
                    return P.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);

                case 508:
                    return Result;

                case 1271:
                    return Result;

                case 1272:
                    return Sheet.Width / (4.0 / 3);

                default:
                    if (E >= 1024 && E <= 1024 + 127)
                    {
                        // Converts the code back to the 0x80000000-based guide form ParentChain
                        // expects, so both paths share one range check.
                        return ParentChain(unchecked((int)(0x80000000 + (uint)(E - 1024))), Guides, 1 + user, P, Sheet, W , H);
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Bytes per vertex for each format code: 2 → 2 (two signed bytes), 4 and 0xFFF0 → 4 (two
        /// 16-bit values), 8 → 8 (two 32-bit values). Other codes → 0, which disables the count
        /// limit in AlternateText.
        /// </summary>
        private static int VertexEntrySize(int flags)
        {
            switch (flags)
            {
                case 2: return 2;
                case 0xFFF0: return 4;
                case 4: return 4;
                case 8: return 8;
                default: return 0;
            }
        }

        /// <summary>
        /// Reads vertex i after the 6-byte header, in the format given by flags. 0xFFF0 reads
        /// unsigned 16-bit values and 4 reads signed ones. Unsigned reads matter, because values
        /// like 0x8000 must not turn negative.
        /// </summary>
        private static TPoint GenShiftMask(byte[] Vertices, int i, int flags)
        {
            switch (flags)
            {
                case 2:
                    return new TPoint((sbyte)Vertices[6 + i * 2], (sbyte)Vertices[6 + i * 2 + 1]);
                case 0xFFF0:
                    return new TPoint(BitConverter.ToUInt16(Vertices, 6 + i * 4), BitConverter.ToUInt16(Vertices, 6 + i * 4 + 2));
                case 4:
                    return new TPoint(BitConverter.ToInt16(Vertices, 6 + i * 4), BitConverter.ToInt16(Vertices, 6 + i * 4 + 2));
                case 8:
                    return new TPoint(BitConverter.ToInt32(Vertices, 6 + i * 8), BitConverter.ToInt32(Vertices, 6 + i * 8 + 4));

                default:
                    return new TPoint(0, 0);
            }
        }


        /// <summary>
        /// Draws a check box at the left of LogRecord, scaled by Tagger, and returns the area to
        /// its right. The box is 9 × Tagger wide, 3 × Tagger in, and vertically centred one unit
        /// above the middle. Its fill comes from the cell-linked state, and a three-point check
        /// mark is drawn when checked.
        /// </summary>
        public TUIRectangle CanDrop(int AbsBehavior)
        {
            Double HDist = 4.5 * Tagger;
            Double Diameter = 2 * HDist;
            Double ArmWidth = HDist / 2.5;
            Double ArmLength = HDist / 2;

            Double VMid = (LogRecord.Top +LogRecord.Bottom)/2 - 1;
            Double HMid = LogRecord.Left + 3 * Tagger;

            TCheckboxState State = MaxForwards.GetCheckboxState(AbsBehavior, RetReg.ObjectPath);
            using (TUIBrush Brush = TestTables(State))
                RebootComputer.GetMetaData(RebootComputer.ReadState, Brush, HMid, VMid- HDist, Diameter, Diameter);

            if (State == TCheckboxState.Checked)
            {
                using (TUIPen Pen = TUIPen.Create(Colors.Black, 1.5))
                {
                    // The mark runs from ArmWidth inside the left edge, down to the box centre,
                    // and up to ArmWidth inside the right edge.
                    RebootComputer.TestInsertAt(Pen, new TPointF[] { new TPointF(HMid + ArmWidth, VMid), new TPointF(HMid + HDist, VMid + ArmLength), new TPointF(HMid + Diameter - ArmWidth, VMid - ArmLength) });
                }
            }

            Double X = 4 * Tagger + Diameter;
            // The returned area starts 4 × Tagger past the box's right edge.
            return new TUIRectangle(LogRecord.Left + X, LogRecord.Top, LogRecord.Width - X, LogRecord.Height);
        }

        /// <summary>
        /// The indeterminate state uses a 50% black-on-white hatch; checked and unchecked both fill
        /// white.
        /// </summary>
        private static TUIBrush TestTables(TCheckboxState N)
        {
            if (N == TCheckboxState.Indeterminate) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            return TUISolidBrush.Create(Colors.White);
        }

        /// <summary>
        /// Draws a radio button at the left of LogRecord, scaled by Tagger: a circle of radius 4.5
        /// × Tagger, filled with BirthYear. When selected, a second circle of half that radius is
        /// filled with XapFile. The area to the right is returned.
        /// </summary>
        public TUIRectangle SetFields(int AbsBehavior)          
        {
            Double HDist = 4.5 * Tagger;
            Double VMid = (LogRecord.Top + LogRecord.Bottom)/2 - 1;
            Double HMid = LogRecord.Left + 3 * Tagger + HDist;

            
            
            bool Check = MaxForwards.GetRadioButtonState(AbsBehavior, RetReg.ObjectPath);
            TPointF[] Points = MethodTable.ReadNumber(HMid , VMid , HDist ,HDist , 0, 0, 2 * Math.PI);

            RebootComputer.MultiQualifier(RebootComputer.ReadState, RebootComputer.BirthYear, Points);

            if(Check)
            {
                Double R2 = HDist / 2;
                TPointF[] Points2 = MethodTable.ReadNumber(HMid , VMid , R2 ,R2 , 0, 0, 2 * Math.PI);

                RebootComputer.MultiQualifier(RebootComputer.ReadState, RebootComputer.XapFile, Points2);
            }

            Double X = 4 * Tagger + 2 * HDist;
            return new TUIRectangle(LogRecord.Left + X, LogRecord.Top, LogRecord.Width - X, LogRecord.Height);
        }

        /// <summary>
        /// Draws a group frame. Without text, it outlines the bounds and returns them. Otherwise it
        /// measures the first run's font (default Arial 10, size stored in hundredths of a point).
        /// It draws the bottom and side lines and the top line in two pieces, leaving a gap for the
        /// caption rectangle, which is centred vertically on the top edge and returned.
        /// </summary>
        public TUIRectangle TestGreen(int WhitespaceManipulator)
        {
            
            if(RetReg.Text == null || RetReg.Text.Length == 0)
            {
                using (TUIPen Pen = ChangeLinePart(false))
                {
                    RebootComputer.TypesEqual(Pen, LogRecord.Left,LogRecord.Top,LogRecord.Width,LogRecord.Height);
                }
                return LogRecord;
            }

            string FontName = "Arial";
            Double FontSize = 10;
            if (RetReg.Text.ParagraphCount > 0)
            {
                if (RetReg.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties TP = RetReg.Text.Paragraph(0).TextRun(0).TextProperties;
                    // A non-positive stored size keeps the 10-point default.
                    if (TP.Attributes.Size > 0) FontSize = TP.Attributes.Size / 100.0;
                    if (TP.Latin != null) FontName = TP.Latin.Value.TypefaceName(MaxForwards);
                }
            }

            using(TUIFont Font = TUIFont.Create(FontName, FontSize))
            {

                Double XOffset = 5;

                FirstClass MapInfo = new FirstClass((TRichString)RetReg.Text.ToString(), TFlxReadingOrder.Context);
                TUISize TextSize = RebootComputer.KeyDown(MapInfo, Font, null);


                // The caption starts 5 × Tagger in from the left and straddles the top edge by
                // half its height.
                TUIRectangle R = new TUIRectangle(LogRecord.Left + XOffset * Tagger, LogRecord.Top - TextSize.Height / 2 * Tagger, TextSize.Width * Tagger, TextSize.Height * Tagger);
                using (TUIPen Pen = ChangeLinePart(false))
                {
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Bottom, LogRecord.Right, LogRecord.Bottom);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Bottom, LogRecord.Left, LogRecord.Top);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Right, LogRecord.Bottom, LogRecord.Right, LogRecord.Top);
                    RebootComputer.MetadataHeaps(Pen, LogRecord.Left, LogRecord.Top, R.Left, LogRecord.Top);
                    RebootComputer.MetadataHeaps(Pen, R.Right, LogRecord.Top, LogRecord.Right, LogRecord.Top);
                }

                return R;
            }
        }

        /// <summary>
        /// Draws a drop-down control: the frame, and an arrow button the size of the shorter side.
        /// Then it reads the 1-based selection and the linked input range. The selected cell's
        /// formatted value is drawn in the remaining area. With no selection, no range, or a
        /// selection past the range's last row, only the frame and button remain and the bounds are
        /// returned.
        /// </summary>
        public TUIRectangle GetSearchPath(int CurrentLength, BarResolver Extension, bool RequestLog, TypeNameList Current1)
        {
            TUIRectangle Rect;
            using (TUIPen Pen = TUIPen.Create(Colors.Silver)) 
            {
                RebootComputer.GetMetaData(Pen, RebootComputer.BirthYear,LogRecord.Left, LogRecord.Top, LogRecord.Width, LogRecord.Height);

                double InterSize = LogRecord.Height;
                if(LogRecord.Width < InterSize) InterSize = LogRecord.Width;

                Rect = AsMapKeys(RebootComputer, Tagger, LogRecord, Pen, InterSize, false,false);
            }


            var LogicalLimit = MaxForwards.GetObjectSelection(CurrentLength, RetReg.ObjectPath);
            if (LogicalLimit <= 0) return LogRecord;

            var R = MaxForwards.GetObjectInputRange(CurrentLength, RetReg.ObjectPath);
            if (R == null) return LogRecord;
            var Row = R.TopLeft.Row;
            var LastRow = R.BottomRight.Row;
            // The selection is 1-based, so selection 1 maps to the range's first row.
            var SelectedRow = Row + LogicalLimit - 1;
            if (SelectedRow > LastRow) return LogRecord;

            var SensorInformation = -1;
            // A range without a sheet name refers to the active sheet.
            int Sheet = String.IsNullOrEmpty(R.TopLeft.Sheet) ? MaxForwards.ActiveSheet:MaxForwards.GetSheetIndex(R.TopLeft.Sheet);

            var CellValue = (TRichString)TFlxNumberFormat.FormatValue(MaxForwards.GetCellValue(Sheet, SelectedRow, R.TopLeft.Col, ref SensorInformation), MaxForwards.GetFormat(SensorInformation).Format, MaxForwards);

            // A null formatted value returns the text area without drawing text.
            if (CellValue == null) return Rect;
            

            ExecuteCommand(RebootComputer, MaxForwards, Tagger, Extension, RequestLog, Current1, ref Rect, CellValue);

            return Rect;
        }

        /// <summary>
        /// Draws one line of control text into Parent with a fixed black, 10-point Tahoma font,
        /// left-aligned and vertically centred. The text first goes through Instance1.MixedGeneric.
        /// The work happens between InstallService and StaticMembers, and the finally block makes
        /// sure the pair completes even when drawing throws.
        /// </summary>
        private static void ExecuteCommand(FileScanJob JsThread, ExcelFile Nulls, double UpperValue, BarResolver Index, bool SetMode, TypeNameList OwnerObject, ref TUIRectangle Parent, TRichString Address)
        {
            Address = new TRichString(Instance1.MixedGeneric(Address));
            FirstClass MapInfo = new FirstClass(Address, TFlxReadingOrder.Context);
            JsThread.InstallService();
            try
            {

                TUIColor Ed = Colors.Black;
                TFlxFont Xr = new TFlxFont();
                Xr.Name = "Tahoma";
                // Size20 is the size in twentieths of a point, so 10 points is 200.
                Xr.Size20 = 10 * 20;
                VersionClass ESt = new VersionClass(TFlxFontStyles.None);
                GenericClass Weg = GenericClass.CalgMD5;
                PragmaCmd OBZ = PragmaCmd.RequestTimeout;

                FakeFile.ShortAndInt(Nulls, JsThread, Index, UpperValue, SetMode, OwnerObject, -1, -1, ref Parent, ref Parent, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, Xr, ref Ed, ref ESt, ref Weg, OBZ, 0, MapInfo, false, true, 0, null, false, false);
            }
            finally
            {
                JsThread.StaticMembers();
            }
        }

        /// <summary>
        /// Draws a list control: the frame, then as many rows of height 9.5 as fit, taken from the
        /// linked range, with the selected row highlighted. Scrolling keeps the selection visible.
        /// With height 50, five rows fit. Selection 7 starts at item 2, showing range rows Top+2 to
        /// Top+6, and the selected row Top+6 is the last one shown.
        /// </summary>
        public TUIRectangle FromUrl(int Name, BarResolver Extension, bool RequestLog, TypeNameList Current1)
        {
            using (TUIPen Pen = TUIPen.Create(Colors.Silver))
            {
                RebootComputer.GetMetaData(Pen, RebootComputer.BirthYear, LogRecord.Left, LogRecord.Top, LogRecord.Width, LogRecord.Height);
            }

            var Row = MaxForwards.GetObjectSelection(Name, RetReg.ObjectPath);
            var R = MaxForwards.GetObjectInputRange(Name, RetReg.ObjectPath);

            if (R == null) return LogRecord;


            
            Double H = 9.5;
            var VisibleItems = (int)Math.Truncate(LogRecord.Height / H);

            var Top = R.TopLeft.Row;
            var Bottom = R.BottomRight.Row;

            // Selections within the first page start at item 0; later ones scroll so the selected
            // row is the last visible one.
            var StartItem = Row - VisibleItems;
            if (StartItem < 0) StartItem = 0;
            var SelectedRow = Top + Row - 1;

            TUIRectangle TextRect = new TUIRectangle(LogRecord.Left + 5 * Tagger,   LogRecord.Top,  LogRecord.Width - 10 *Tagger, H);
            
            // Stops at the end of the range or the end of the visible page, whichever comes first.
            for(int RowIndex =Top + StartItem; RowIndex < Math.Min(Bottom+1, Top + StartItem + VisibleItems); RowIndex ++)
            {
                if (RowIndex == SelectedRow) using (TUISolidBrush Brush = TUISolidBrush.Create(Colors.LightBlue))
                {
                    // The highlight runs 5 × Tagger past the text on each side, to the control's
                    // inner edges.
                    RebootComputer.GetMetaData(null, Brush, TextRect.X - 5*Tagger, TextRect.Y, TextRect.Width + 10*Tagger, TextRect.Height);
                }


                int SensorInformation = -1;
                TUIColor Ed = TUIColor.Empty;
                int Sheet = String.IsNullOrEmpty(R.TopLeft.Sheet) ? MaxForwards.ActiveSheet : MaxForwards.GetSheetIndex(R.TopLeft.Sheet);
                TRichString Address = TFlxNumberFormat.FormatValue(MaxForwards.GetCellValue(Sheet, RowIndex, R.TopLeft.Col, ref SensorInformation), MaxForwards.GetFormat(SensorInformation).Format, ref Ed, MaxForwards);
                // Empty cells draw no text, but the row position still advances.
                if (!String.IsNullOrEmpty((string)Address))
                {
                    ExecuteCommand(RebootComputer, MaxForwards, Tagger,Extension, RequestLog, Current1, ref TextRect, Address);
                }
                TextRect.Y += H;

            }

            return LogRecord;

        }

        /// <summary>
        /// Draws two stacked arrow buttons, each filling half the height: the top one pointing up
        /// and the bottom one pointing down.
        /// </summary>
        public TUIRectangle VisitAlias(int DrawingOrderType, BarResolver AlgInstance, bool CompileTimeStack, TypeNameList DynamicMethodName)
        {
            using (TUIPen Pen = TUIPen.Create(Colors.Silver)) 
            {
                double W = LogRecord.Width;
                AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Left, LogRecord.Top, W, LogRecord.Height/2), Pen, W, true, false);
                AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Left, LogRecord.Top + LogRecord.Height/2, W, LogRecord.Height/2), Pen, W, false, false);
            }

            return LogRecord;
        }

        /// <summary>
        /// Draws a scroll bar: the frame, square arrow buttons at both ends (sized to the bar's
        /// thickness), and a thumb placed in proportion to the value between Min and Max. Example:
        /// length 200, thickness 20, Tagger 1, Min 0, Max 100, value 50. The thumb centre is at
        /// start + 20 + 2 + (200 − 40 − 4) × 0.5 = start + 100.
        /// </summary>
        public TUIRectangle SetHeight(int AttributeCount, BarResolver CurrentMeshes, bool IndexName, TypeNameList ApiRequests)
        {
            using (TUIPen Pen = TUIPen.Create(Colors.Silver)) 
            {
                RebootComputer.GetMetaData(Pen, RebootComputer.BirthYear, LogRecord.Left, LogRecord.Top, LogRecord.Width, LogRecord.Height);


                TSpinProperties SP = MaxForwards.GetObjectSpinProperties(AttributeCount, RetReg.ObjectPath);
                var Orientation = SP.IsHorizontal;

                Double TrackSize = Orientation ? LogRecord.Height : LogRecord.Width;
                Double EndSize = Orientation ? LogRecord.Width : LogRecord.Height;


                if (Orientation)
                {
                    AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Left, LogRecord.Top, TrackSize, TrackSize), Pen, TrackSize, true, Orientation);
                    AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Right - TrackSize, LogRecord.Top, TrackSize, TrackSize), Pen, TrackSize, false, Orientation);

                }
                else
                {
                    AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Left, LogRecord.Top, TrackSize, TrackSize), Pen, TrackSize, true, Orientation);
                    AsMapKeys(RebootComputer, Tagger, new TUIRectangle(LogRecord.Left, LogRecord.Bottom - TrackSize, TrackSize, TrackSize), Pen, TrackSize, false, Orientation);
                }

                Double Min =  SP.Min;
                Double Max = SP.Max;
                Double Val = MaxForwards.GetObjectSpinValue(AttributeCount, RetReg.ObjectPath);
                Double ShiftAmount = 2 * Tagger;
                Double ThumbPos = (Orientation ? LogRecord.Left: LogRecord.Top) + TrackSize + ShiftAmount;

                // No thumb is drawn for an empty range or a value outside it.
                if (Max - Min > 0 && Val >= Min && Val <= Max)
                {

                    ThumbPos += (EndSize - 2 * TrackSize - 2 * ShiftAmount) * (Val - Min) / (Max - Min);

                    using (TUIBrush ThumbBrush = TUISolidBrush.Create(Colors.Azure))
                    if (Orientation )
                    {
                        RebootComputer.GetMetaData(Pen, ThumbBrush, ThumbPos - ShiftAmount, LogRecord.Top, 2 * ShiftAmount, LogRecord.Height);
                    }
                    else
                    {
                        RebootComputer.GetMetaData(Pen, ThumbBrush, LogRecord.Left, ThumbPos - ShiftAmount, LogRecord.Width, 2 * ShiftAmount);
                    }
                }


            }

            return LogRecord;
        }

        /// <summary>
        /// Fills an arrow button of size FileValue with a Gainsboro colour, then draws a triangle
        /// in it, and returns the area beside it minus 5 × JsObject padding on each side.
        /// RequestSize false puts the button at the right with a vertical triangle; true uses the
        /// layout for horizontal bars. Dir is ±8, so the triangle's half-height is FileValue/8: 2
        /// for a 16-unit button. ConnectionId true points the arrow up or left, false down or
        /// right.
        /// </summary>
        private static TUIRectangle AsMapKeys(FileScanJob SpyCon, Double JsObject, TUIRectangle MostFilled, TUIPen SnapshotIndex, Double FileValue, bool ConnectionId, bool RequestSize)
        {
            Double Dir = ConnectionId ? -8 : +8;
            using (TUIBrush Brush = TUISolidBrush.Create(Colors.Gainsboro))
            if (RequestSize)
            {
                SpyCon.GetMetaData(SnapshotIndex, Brush, MostFilled.Left, MostFilled.Bottom - FileValue , MostFilled.Height, FileValue);
            }
            else
            {
                SpyCon.GetMetaData(SnapshotIndex, Brush, MostFilled.Right - FileValue, MostFilled.Top, FileValue, MostFilled.Height);
            }

            if (RequestSize)
            {
                SpyCon.ResolveFile(SpyCon.ReadState, SpyCon.XapFile, new TPointF[] { new TPointF((MostFilled.Left + MostFilled.Right) / 2 - FileValue / Dir, MostFilled.Bottom - FileValue * 3/ 4), new TPointF((MostFilled.Left + MostFilled.Right) / 2 - FileValue / Dir, MostFilled.Bottom - FileValue / 4), new TPointF((MostFilled.Left + MostFilled.Right) / 2 + FileValue / Dir, MostFilled.Bottom - FileValue / 2) });
                return new TUIRectangle(MostFilled.Left, MostFilled.Top + 5 * JsObject, MostFilled.Width, MostFilled.Height - FileValue - 10*JsObject);
            }
            else
            {
                SpyCon.ResolveFile(SpyCon.ReadState, SpyCon.XapFile, new TPointF[] { new TPointF(MostFilled.Right - FileValue * 3/ 4, (MostFilled.Top + MostFilled.Bottom) / 2 - FileValue / Dir), new TPointF(MostFilled.Right - FileValue / 4, (MostFilled.Top + MostFilled.Bottom) / 2 - FileValue / Dir), new TPointF( MostFilled.Right - FileValue / 2, (MostFilled.Top + MostFilled.Bottom) / 2 + FileValue / Dir) });
                return new TUIRectangle(MostFilled.Left + 5 * JsObject, MostFilled.Top, MostFilled.Width - FileValue - 10 * JsObject, MostFilled.Height);
            }
        }

        /// <summary>
        /// Draws a rounded rectangle over the bounds with corner factor 0.10, no clipping, and the
        /// target's own BirthYear fill and ReadState outline, returning ForwardChar1's text area.
        /// </summary>
        public TUIRectangle AddSupportedIn() 
        {
            TUIRectangle F = ForwardChar1(RebootComputer, LogRecord, TClippingStyle.None, 0.10, RebootComputer.BirthYear, RebootComputer.ReadState);
            return F;

        }

    }

#pragma warning restore 1591
}
