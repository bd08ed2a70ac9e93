/*
 * Builds outlines for preset drawing shapes, pictures and form controls and passes them to the
 * ILVariable drawing target. Most shape methods read the inherited rectangle WhenToKill and the
 * options in CaretDisplay, take a brush from InitializeIoC and a pen from CountRead, send points
 * with the clipping style Sending, and return the rectangle left for the shape's text. Curved
 * outlines are point lists that begin with one point and continue in groups of three:
 * NumberFromText writes a quarter of an ellipse, and straight edges repeat both endpoints so they
 * fit the same grouping. Pictures go from CreateWithName through DwordMod and FindUser, free-form
 * shapes are decoded from byte arrays by OnResumed, GetBundles and AssertMapCore, and the later
 * public methods draw check boxes, radio buttons, group boxes, combo and list boxes and scroll
 * bars from values that Signers supplies.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    /// <summary>
    /// Instances keep no state of their own. Every instance method reads the inherited WhenToKill,
    /// CaretDisplay, ILVariable, Sending, Signers and Breaking rather than taking them as
    /// parameters, so the same object can serve one call per shape kind.
    /// </summary>
    internal class PintaCore : SqlCeDialect
    {    
        #region Constructors
        /// <summary>
        /// Passes all seven arguments unchanged to the base constructor and adds nothing, so
        /// whatever the base stores is all the instance methods below work with.
        /// </summary>
        public PintaCore(LeafCmplx128 ReleaseNotes, ExcelFile DaysExcluded, TShapeProperties OnErrorHook, TheBuildMethod NewImageWidth, 
            TUIRectangle Chunks, double ViewType, TClippingStyle TabIndex) 
            : base(ReleaseNotes, DaysExcluded, OnErrorHook, NewImageWidth, Chunks, ViewType, TabIndex)
        {
        }
        #endregion

        /// <summary>
        /// Decodes the picture bytes in NIndexesWas, applies the crop in Claims, optionally
        /// converts the image to grey or two-level, and hands the result with the other picture
        /// settings to SitePrecedence.LoadLayout inside VisualElement. IsPaused and CurrentLocale
        /// are the horizontal and vertical flip flags (CreateWithName passes FlipH and FlipV).
        /// Errors raised while FindUser decodes reach the caller, while ExternalException and
        /// FlexCelException thrown afterwards are logged at most and never rethrown.
        /// </summary>
        internal static void DwordMod(LeafCmplx128 SitePrecedence, TCropArea Claims, long InternalHttpIp, int MaximumAge, int SourceTypeID,
            int SchedulerType, TUIColor NotLike, bool SelectedNodes, bool ElementTrie, TUIRectangle VisualElement, 
            System.IO.MemoryStream NIndexesWas, bool IsPaused, bool CurrentLocale)
        {
            // Rewind so that FindUser reads from the first byte, whatever position the caller left
            // the stream at.
            NIndexesWas.Position = 0;
            // The using disposes the decoded image on every exit, including the two logged-error
            // paths, because the catch blocks sit inside it.
            using (TUIImage img = FindUser(NIndexesWas, VisualElement))
            {
                try
                {
                    // PictureBounds starts as the whole image and stays that way when all four
                    // crop values are zero; CropOk becomes false only for crops that leave no
                    // picture.
                    bool CropOk = true;
                    TUIRectangle PictureBounds = new TUIRectangle(0, 0, img.Width, img.Height);
                    //This is easier to calculate using the original image.
                    if (Claims.CropFromLeft != 0 || Claims.CropFromRight != 0 || Claims.CropFromTop != 0 || Claims.CropFromBottom != 0)
                    {
                        double ImageHeight = img.Height;
                        // Crop values are fractions of the image size in units of 1/65536.
                        // Example: a 200 by 100 image with CropFromLeft 16384 and CropFromRight
                        // 16384 gives ImageX = 16384 * 200 / 65536 = 50 and ImageX2 = 200 - 50 =
                        // 150, so a 100-wide strip remains. Negative crop values are not rejected
                        // and push the bounds outside the image.
                        double ImageHeightMlt = ImageHeight / 65536.0;
                        double ImageWidth = img.Width;
                        double ImageWidthMlt = ImageWidth / 65536.0;

                        double ImageX = Claims.CropFromLeft * ImageWidthMlt;
                        double ImageY = Claims.CropFromTop * ImageHeightMlt;
                        double ImageX2 = ImageWidth - Claims.CropFromRight * ImageWidthMlt;
                        double ImageY2 = ImageHeight - Claims.CropFromBottom * ImageHeightMlt;
                        // Rejects a left or top crop beyond the far edge and any pair whose
                        // remaining span would be negative. Example: left and right crops of 40000
                        // on a 200-wide image give ImageX about 122.1 and ImageX2 about 77.9, so
                        // CropOk turns false and nothing is drawn.
                        if (ImageX > ImageWidth) CropOk = false;
                        if (ImageY > ImageHeight) CropOk = false;
                        if (ImageX2 < ImageX) CropOk = false;
                        if (ImageY2 < ImageY) CropOk = false;
                        PictureBounds = new TUIRectangle(ImageX, ImageY, ImageX2 - ImageX, ImageY2 - ImageY);
                    }

                    // A remainder of exactly zero is skipped as well, for example when the left
                    // and right crops add up to exactly 65536.
                    if (CropOk && PictureBounds.Width > 0 && PictureBounds.Height > 0)
                    {
                        // Original follows whichever image will be drawn. It may be img itself or
                        // a converted copy, and only copies are disposed in this method.
                        TUIImage Original = img; //No using here so we dont dispose the original

                        try
                        {
                            if (ElementTrie)
                            {
                                // The grey image differs from the source bytes, so the stream is
                                // dropped and LoadLayout receives null instead of bytes that no
                                // longer match what is drawn.
                                Original = img.ConvertToGrayscale();
                                NIndexesWas = null;
                            }

                            // When both flags are set, the two-level conversion runs after the
                            // grey one and works from the grey copy.
                            if (SelectedNodes)
                            {
                                NIndexesWas = null;
                                TUIImage NewOriginal = Original;
                                try
                                {
                                    NewOriginal = Original.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // The grey intermediate is released once its two-level
                                    // replacement exists. img is never disposed here because the
                                    // outer using owns it.
                                    if (Original != img)
                                        Original.Dispose();

                                    Original = NewOriginal; //this is not disposed here but outside.
                                }
                            }
                            // GetContents calls GenTypedArgs on SitePrecedence only when a flip
                            // flag is set. The finally below calls GetPayload under the same
                            // condition, so the pair stays matched even if LoadLayout throws.
                            TUIRectangle Dest = GetContents(SitePrecedence, VisualElement, IsPaused, CurrentLocale);
                            try
                            {
                                // InternalHttpIp, MaximumAge, SourceTypeID and SchedulerType
                                // arrive from CreateWithName as the pictureTransparent,
                                // pictureBrightness, pictureContrast and pictureGamma options, and
                                // NotLike as a colour. All of them are passed through untouched.
                                SitePrecedence.LoadLayout(Original, Dest, PictureBounds, InternalHttpIp, MaximumAge, SourceTypeID, SchedulerType, NotLike, NIndexesWas);
                            }
                            finally
                            {
                                if (IsPaused || CurrentLocale)
                                {
                                    SitePrecedence.GetPayload();
                                }
                            }
                        }
                        finally
                        {
                            // Releases the grey or two-level copy whatever happened while drawing.
                            // With no conversion Original is still img, and the using releases it.
                            if (Original != img)
                            {
                                Original.Dispose();
                                Original = null;
                            }
                        }   
                    }
                }
                catch(System.Runtime.InteropServices.ExternalException e)
                {
                    if (FlexCelTrace.LogOnType)
                        FlexCelTrace.Unpublish(new TRenderCorruptImageError(e.Message));
                }
                catch(FlexCelException e)
                {
                    // FlexCel's own exceptions are handled the same way: logged only when tracing
                    // is on, and never rethrown.
                    if (FlexCelTrace.LogOnType)
                        FlexCelTrace.Unpublish(new TRenderCorruptImageError(e.Message));
                }
            }
        }

        /// <summary>
        /// Returns the rectangle that LoadLayout should use once the drawing target is mirrored for
        /// the flip flags. With no flip the rectangle comes back unchanged and GenTypedArgs is not
        /// called, which is why DwordMod calls GetPayload only when a flag is set. Otherwise the
        /// method calls GenTypedArgs, passes the sign pair to AssignValue, and maps one corner
        /// through LoggerTest with a six-entry array whose entries 0 and 3 carry the same signs
        /// while the rest stay zero. The mapped corner becomes the new origin.
        /// </summary>
        private static TUIRectangle GetContents(LeafCmplx128 Orderer, TUIRectangle RequestCount, bool BodyHandler, bool ByteProperty)
        {
            if (!BodyHandler && !ByteProperty) return RequestCount;
            Orderer.GenTypedArgs();
            TPointF Values;

            if (BodyHandler) //In a mirror, rect is rtl
            {
                if (ByteProperty) //flip left/right and Top/bottom, move 1,1
                {
                    // Both axes are mirrored, so the bottom-right corner is the one mapped.
                    Orderer.AssignValue(-1.0, -1.0);
                    double[] Sets = new double[6];
                    Sets[0] = -1.0;
                    Sets[3] = -1.0;
                    Values = Orderer.LoggerTest(new TPointF(RequestCount.Right, RequestCount.Bottom), Sets);
                }
                else //flip left/right, move 1
                {
                    // Only the x sign is negative here. The top-right corner is mapped because the
                    // vertical position does not change.
                    Orderer.AssignValue(-1.0, 1.0);
                    double[] Sets = new double[6];
                    Sets[0] = -1.0;
                    Sets[3] = 1.0;
                    Values = Orderer.LoggerTest(new TPointF(RequestCount.Right, RequestCount.Top), Sets);
                }
            }
            else //flip top/bottom, move 0,1
            {
                // Reached only when the vertical flag is set alone, so the bottom-left corner is
                // mapped.
                Orderer.AssignValue(1.0, -1.0);
                double[] Sets = new double[6];
                Sets[0] = 1.0;
                Sets[3] = -1.0;
                Values = Orderer.LoggerTest(new TPointF(RequestCount.Left, RequestCount.Bottom), Sets);
            }
            // Only the origin moves; a 100 by 50 rectangle stays 100 by 50.
            return new TUIRectangle(Values.X, Values.Y, RequestCount.Width, RequestCount.Height);
        }

        /// <summary>
        /// Decodes the stream and returns an image that the caller must dispose. A metafile more
        /// than twice as wide or as tall as the target Objects is replaced by the image from
        /// RasterMetafile, and the metafile is disposed. Example: a 250 by 60 metafile for a 100 by
        /// 80 target is rasterised because 250 &gt; 200. Other images come back as decoded. On any
        /// exception the image built so far is disposed and the exception is rethrown.
        /// </summary>
        private static TUIImage FindUser(System.IO.MemoryStream ReturnTo, TUIRectangle Objects)
        {
            TUIImage Original = TUIImage.FromStream(ReturnTo);
            try
            {
                // A zero or negative size is returned unchanged; DwordMod then skips drawing
                // because PictureBounds has no area.
                if (Original.Width <= 0 || Original.Height <= 0)
                    return Original;

                if (Original.IsMetafile)
                {
                    if (Original.Width > Objects.Width * 2 || Original.Height > Objects.Height * 2)
                    {
                        try
                        {
                            return Original.RasterMetafile(Objects);
                        }
                        finally
                        {
                            // Setting Original to null after disposing it keeps the catch below
                            // from disposing it a second time when RasterMetafile throws.
                            Original.Dispose();
                            Original = null;
                        }
                    }
                }
            }
            catch
            {
                if (Original != null)
                {
                    Original.Dispose();
                }
                throw;
            }

            return Original;
        }

        /// <summary>
        /// Copies the four crop options into a new TCropArea and truncates each value to int. An
        /// absent option leaves its field at the TCropArea default, which DwordMod tests against
        /// zero.
        /// </summary>
        private static TCropArea MoveSelection(TShapeOptionList SourceBarValue)
        {
            TCropArea a = new TCropArea();
            XrdsPublisher v;
            v = SourceBarValue[TShapeOption.cropFromRight];
            if (v != null) a.CropFromRight = (int)v.LowerCase;
            v = SourceBarValue[TShapeOption.cropFromTop];
            if (v != null) a.CropFromTop = (int)v.LowerCase;
            v = SourceBarValue[TShapeOption.cropFromLeft];
            if (v != null) a.CropFromLeft = (int)v.LowerCase;
            v = SourceBarValue[TShapeOption.cropFromBottom];
            if (v != null) a.CropFromBottom = (int)v.LowerCase;

            return a;
        }


        /// <summary>
        /// Loads picture LinkedId from OneTimeMode into a memory stream and draws it in WhenToKill
        /// with the shape's picture options. When SetMemberCall.CallVirt is None, the brush goes
        /// first, then the picture, then the pen outline. Otherwise, if there is a pen, only
        /// HeaderMotion is called with the brush. Without a pen, the picture is drawn with a colour
        /// taken from a solid brush, or gray. A missing file is logged when tracing is on and
        /// swallowed; other exceptions propagate.
        /// </summary>
        internal void CreateWithName(IEmbeddedObjects OneTimeMode, int LinkedId)
        {
            // type stays Unknown when GetImage finds no picture. That skips every DwordMod call
            // below, while the brush and pen steps still run.
            TXlsImgType type = TXlsImgType.Unknown;
            using (System.IO.MemoryStream Original = new System.IO.MemoryStream())
            {
                try
                {
                    OneTimeMode.GetImage(LinkedId, CaretDisplay.ObjectPath, ref type, Original, true);
                    // Rewind so that reading starts from the beginning of what GetImage just
                    // wrote.
                    Original.Position = 0;
                    
                    using (TUIPen pc = NewArray(false))
                    {
                        using (TUIBrush bc = ProcessFile(true))
                        {
                            if (SetMemberCall.CallVirt == GoogleConsumer.None)
                            {
                                if (bc != null)
                                    ILVariable.HeaderMotion(bc, WhenToKill);

                                if (type != TXlsImgType.Unknown)
                                {
                                    // Defaults when an option is absent: pictureTransparent -1,
                                    // brightness 0, contrast 0x10000, gamma 0. The pictureActive
                                    // reads with arguments 1 and 2 become DwordMod's two-level and
                                    // grey flags, and FlipH and FlipV become its flip flags.
                                    DwordMod(ILVariable, MoveSelection(CaretDisplay.ShapeOptions),
                                        CaretDisplay.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000),
                                        CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, CaretDisplay.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                        CaretDisplay.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), WhenToKill, Original, CaretDisplay.FlipH, CaretDisplay.FlipV);
                                }
                                // The outline is sent after the picture, so it comes last in the
                                // drawing order.
                                if (pc != null)
                                {
                                    ILVariable.GetLogger(pc, WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height);
                                }
                            }
                            else if (pc != null)
                            {
                                ILVariable.HeaderMotion(bc, WhenToKill);
                            }
                            else if (type != TXlsImgType.Unknown)
                            {
                                // Gray is used when there is no brush or the brush is not a
                                // TUISolidBrush.
                                TUIColor ImageColor = Colors.Gray;
                                TUISolidBrush SolidBrush = bc as TUISolidBrush;
                                if (SolidBrush != null)
                                    ImageColor = SolidBrush.Color;

                                DwordMod(ILVariable, MoveSelection(CaretDisplay.ShapeOptions),
                                    CaretDisplay.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000),
                                    CaretDisplay.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), ImageColor, CaretDisplay.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                    CaretDisplay.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), WhenToKill, Original, CaretDisplay.FlipH, CaretDisplay.FlipV);
                            }
                        }
                    }
                }
                catch (System.IO.FileNotFoundException e)
                {
                    // Only a FileNotFoundException is caught here, and it is logged only when
                    // LogOnType is set.
                    if (FlexCelTrace.LogOnType)
                        FlexCelTrace.Unpublish(new TRenderErrorDrawingImageError(e.Message));
                }
            }
        }
        /// <summary>
        /// Builds an ellipse centred on (AnythingElse, DocumentType) with radii EndExpression and
        /// IsLaunchingNew. It shifts NotEmptyGuid's top-left origin back by one radius, then passes
        /// the ellipse to CreateBuilder with the pen and a solid brush in the pen's colour.
        /// Example: centre (10, 0) with both radii 2.8 gives the box from (7.2, -2.8) to (12.8,
        /// 2.8). Without a pen nothing is sent.
        /// </summary>
        private static void AsAlpha(LeafCmplx128 UseV1MD5, TUIPen ContextColumn, double AnythingElse, double DocumentType, double EndExpression, double IsLaunchingNew)
        {
            TPointF[] Pts = NotEmptyGuid(AnythingElse - EndExpression, DocumentType - IsLaunchingNew, EndExpression, IsLaunchingNew);
            if (ContextColumn != null)
            {
                using (TUIBrush br = TUISolidBrush.Create(ContextColumn.Color))
                {
                    UseV1MD5.CreateBuilder(ContextColumn, br, Pts);
                }
            }
        }

        /// <summary>
        /// Builds one arrowhead whose tip is (PackageId, CatchType), pointing along the line from
        /// (ZoomComboBox, ILOffset) toward the tip. IsCharSetAnsi scales the length along the line
        /// and AboutMe the spread across it; both come from BeforeTestRun. Oval heads go to
        /// AsAlpha. Open heads are sent as a bare point list, and only when ArrowToken is None.
        /// Every other style goes to TestReset with the pen and a brush in the pen's colour.
        /// </summary>
        private static void TestOutMerge(LeafCmplx128 PaddingLeft, TUIPen CommitStampEnd, double ZoomComboBox, 
            double ILOffset, double PackageId, double CatchType, TArrowStyle BusyToolTip, double IsCharSetAnsi, double AboutMe, TClippingStyle ArrowToken)
        {
            if (BusyToolTip == TArrowStyle.None) return;
            // Unit direction of the line. When the two points coincide, norm is zero; the guards
            // leave NormX and NormY at 0 instead of dividing by it, so every head point collapses
            // onto the tip.
            double norm = Math.Sqrt((PackageId - ZoomComboBox) * (PackageId - ZoomComboBox) + (CatchType - ILOffset) * (CatchType - ILOffset));
            double NormX = 0;
            if (PackageId != ZoomComboBox) NormX = (PackageId - ZoomComboBox) / norm;
            double NormY = 0;
            if (CatchType != ILOffset) NormY = (CatchType - ILOffset) / norm;

            if (BusyToolTip == TArrowStyle.Oval)
            {
                AsAlpha(PaddingLeft, CommitStampEnd, PackageId, CatchType, IsCharSetAnsi, AboutMe);
                return;
            }

            // Triangles need three points. Stealth and Diamond need a fourth.
            int np = 3;
            if (BusyToolTip == TArrowStyle.Stealth || BusyToolTip == TArrowStyle.Diamond) np = 4;
            TPointF[] Pts = new TPointF[np];

            if (BusyToolTip == TArrowStyle.Diamond)
            {
                // Diamond: one point at each of ±AboutMe across the line and ±IsCharSetAnsi along
                // it, centred on the tip. Example: tip (10, 0) on a line along +x with both
                // factors 2.8 gives (10, -2.8), (12.8, 0), (10, 2.8) and (7.2, 0).
                Pts[0] = new TPointF(PackageId + AboutMe * NormY, CatchType - AboutMe * NormX);
                Pts[1] = new TPointF(PackageId + IsCharSetAnsi * NormX, CatchType + IsCharSetAnsi * NormY);
                Pts[2] = new TPointF(PackageId - AboutMe * NormY, CatchType + AboutMe * NormX);
                Pts[3] = new TPointF(PackageId - IsCharSetAnsi * NormX, CatchType - IsCharSetAnsi * NormY);
            }
            else
            {
                // Triangle: the two base corners sit 2 * IsCharSetAnsi back from the tip and
                // AboutMe to either side. Example: a line from (0, 0) to (10, 0) with both factors
                // 2.8 gives (4.4, -2.8), then the tip (10, 0), then (4.4, 2.8).
                Pts[0] = new TPointF(PackageId - 2 * IsCharSetAnsi * NormX + AboutMe * NormY, CatchType - 2 * IsCharSetAnsi * NormY - AboutMe * NormX);
                Pts[1] = new TPointF(PackageId, CatchType);
                Pts[2] = new TPointF(PackageId - 2 * IsCharSetAnsi * NormX - AboutMe * NormY, CatchType - 2 * IsCharSetAnsi * NormY + AboutMe * NormX);
            }


            // Stealth adds a notch on the line, two thirds of IsCharSetAnsi back from the tip.
            // With the numbers above it lands at (8.13, 0), after the two base corners.
            if (BusyToolTip == TArrowStyle.Stealth) Pts[3] = new TPointF(PackageId - IsCharSetAnsi * 2/3 * NormX, CatchType - IsCharSetAnsi * 2/3 * NormY);

            if (BusyToolTip == TArrowStyle.Open)
            {
                // An Open head never gets a brush, and it is skipped entirely when ArrowToken is
                // not None.
                if (ArrowToken == TClippingStyle.None) 
                    PaddingLeft.IsInMemory(CommitStampEnd, Pts);
                return;
            }
            // Without a pen nothing is drawn, because the brush colour is taken from the pen.
            if (CommitStampEnd != null)
            {
                using (TUIBrush br = TUISolidBrush.Create(CommitStampEnd.Color))
                {
                    PaddingLeft.TestReset(CommitStampEnd, br, Pts);
                }
            }
        }

        /// <summary>
        /// Plain rectangle. The brush from InitializeIoC goes to AddRow with WhenToKill and
        /// Sending. The pen from CountRead outlines WhenToKill only when Sending is None. Each is
        /// created and disposed here, and a null one skips its step.
        /// </summary>
        internal void PushWrapped()
        {
            using (TUIBrush bc =InitializeIoC())
            {
                if (bc != null)
                {
                    ILVariable.AddRow(bc, WhenToKill, Sending);
                }
            }

            using (TUIPen pc = CountRead())
            {
                if (pc != null && Sending == TClippingStyle.None)
                {
                    ILVariable.GetLogger(pc, WhenToKill.X, WhenToKill.Y, WhenToKill.Width, WhenToKill.Height);
                }
            }
        }

        /// <summary>
        /// Writes three points at LastPoint, LastPoint + 1 and LastPoint + 2 that continue from
        /// Default[LastPoint - 1] through a quarter of an ellipse with radii AcceptUrl and
        /// ValueAsInt. IgnoreFailures picks the quarter by where the end point goes: (+rx, -ry) for
        /// 0, (+rx, +ry) for 1, (-rx, +ry) for 2 and (-rx, -ry) for 3. The first two points are
        /// offset by ArcMlt times a radius from the start and from the end. The caller must size
        /// the array for all three writes.
        /// </summary>
        private static void NumberFromText(TPointF[] Default, int LastPoint, double AcceptUrl, double ValueAsInt, int IgnoreFailures)
        {
            // Dir is +1 for quarters 0 and 1 and -1 for 2 and 3. Dir2 is +1 for 0 and 3 and -1 for
            // 1 and 2. IsH is 1 for quarters 0 and 2, where the first point moves vertically off
            // the start, and 0 for quarters 1 and 3, where it moves horizontally.
            int Dir = IgnoreFailures <= 1 ? 1 : -1;
            int Dir2 = (IgnoreFailures == 0 || IgnoreFailures == 3) ? 1 : -1;
            int IsH = (IgnoreFailures == 1 || IgnoreFailures == 3) ? 0 : 1;

            const double ArcMlt = 0.5541;
            double ValX0 = ArcMlt * AcceptUrl * -Dir2;
            double ValY0 = ArcMlt * ValueAsInt * -Dir;

            // The end point is written first because the second point is computed from it.
            // Example: start (10, 0), radii 10 and 5, quarter 1: end (20, 5), then (15.541, 0) and
            // (20, 2.2295).
            Default[LastPoint + 2] = new TPointF(Default[LastPoint - 1].X + AcceptUrl * Dir, Default[LastPoint - 1].Y + ValueAsInt * -Dir2);
            Default[LastPoint + 0] = new TPointF(Default[LastPoint - 1].X + ValX0 * (1 - IsH), Default[LastPoint - 1].Y + ValY0 * IsH);
            Default[LastPoint + 1] = new TPointF(Default[LastPoint + 2].X + ValX0 * IsH, Default[LastPoint + 2].Y + ValY0 * (1 - IsH));
        }

        /// <summary>
        /// Returns a closed 13-point ellipse in the box whose top-left corner is (Escaped,
        /// CustomMapper), with radii PreviousNodes and FormKey. It starts at the top middle and
        /// runs through quarters 1, 2, 3 and 0 back to the start. Example: origin (0, 0) with radii
        /// 10 and 5 passes through (10, 0), (20, 5), (10, 10), (0, 5) and back to (10, 0).
        /// </summary>
        private static TPointF[] NotEmptyGuid(double Escaped, double CustomMapper, double PreviousNodes, double FormKey)
        {
            TPointF[] Pts = new TPointF[4 * 3 + 1];
            Pts[0] = new TPointF(Escaped + PreviousNodes, CustomMapper);
            NumberFromText(Pts, 1, PreviousNodes, FormKey, 1);
            NumberFromText(Pts, 4, PreviousNodes, FormKey, 2);
            NumberFromText(Pts, 7, PreviousNodes, FormKey, 3);
            NumberFromText(Pts, 10, PreviousNodes, FormKey, 0);
            return Pts;
        }

        /// <summary>
        /// Appends a straight segment to (Duration, SubSomething) in the same three-point form as a
        /// curved quarter: the previous last point repeated, then the target twice. The list must
        /// already hold at least one point, or the index of the last point is out of range.
        /// </summary>
        private static void GetEndToken(List<TPointF> MenuBar, double Duration, double SubSomething)
        {
            MenuBar.Add(MenuBar[MenuBar.Count - 1]);
            MenuBar.Add(new TPointF(Duration, SubSomething));
            MenuBar.Add(MenuBar[MenuBar.Count - 1]);

        }
        /// <summary>
        /// TestEndArray with one radius used on both axes.
        /// </summary>
        private static void FormatSpeed(List<TPointF> OffsetTable, double MinRange, double LanguageVendor, double AreaName, int Values6)
        {
            TestEndArray(OffsetTable, MinRange, LanguageVendor, AreaName, AreaName, Values6);
        }
        /// <summary>
        /// Adds an edge that stops short of the corner (IsUndecided, DebuggerCore) and, when both
        /// radii are positive, a rounded corner into it. DefaultKey is a NumberFromText quarter
        /// code and also picks which coordinate is pulled back: 3 moves x by +IsExplicit, 1 by
        /// -IsExplicit, 2 moves y by -ModifierToken, 0 by +ModifierToken. Example: corner (100, 0),
        /// radius 10, key 1: the edge goes to (90, 0), then the quarter goes to (100, 10). With
        /// zero radius the edge reaches the corner itself and no arc is added.
        /// </summary>
        private static void TestEndArray(List<TPointF> MasterName, double IsUndecided, double DebuggerCore, double IsExplicit, double ModifierToken, int DefaultKey)
        {
            int VarX = (DefaultKey == 3 ? 1 : (DefaultKey == 1 ? -1 : 0));
            int VarY = (DefaultKey == 2 ? -1 : (DefaultKey == 0 ? 1 : 0));

            GetEndToken(MasterName, IsUndecided + VarX * IsExplicit, DebuggerCore + VarY * ModifierToken);

            if (IsExplicit > 0 && ModifierToken > 0)
            {
                // A scratch array seeded with the current last point lets NumberFromText work on
                // an array; only the three new points are copied back into the list.
                TPointF[] Pts = new TPointF[4];
                Pts[0] = MasterName[MasterName.Count - 1];
                NumberFromText(Pts, 1, IsExplicit, ModifierToken, DefaultKey);
                for (int n = 1; n < Pts.Length; n++) MasterName.Add(Pts[n]);
            }
        }

        /// <summary>
        /// GetArguments with one radius used on both axes.
        /// </summary>
        private static void CtorsCache(TPointF[] Denominator, int Padding, double UploadScript, int ExecutingQuery, 
            double ThreadName, double SequencePoint)
        {
            GetArguments(Denominator, Padding, UploadScript, UploadScript, ExecutingQuery, ThreadName, SequencePoint);
        }

        /// <summary>
        /// Writes six points starting at index SyntaxErrors. First comes a straight edge of
        /// (HasNestedTypes, RememberMe) from the point before, in triple form, then a
        /// NumberFromText quarter with radii ParameterCount and ExpectedUser and quarter code
        /// StartTimeOfDay. Example: previous point (10, 0), edge (80, 0), radius 10, quarter 1
        /// gives (10, 0), (90, 0), (90, 0), then the arc to (100, 10).
        /// </summary>
        private static void GetArguments(TPointF[] InstanceId, int SyntaxErrors, double ParameterCount, 
            double ExpectedUser, int StartTimeOfDay, double HasNestedTypes, double RememberMe)
        {
            InstanceId[SyntaxErrors] = InstanceId[SyntaxErrors - 1];
            InstanceId[SyntaxErrors + 1] = new TPointF(InstanceId[SyntaxErrors - 1].X + HasNestedTypes, InstanceId[SyntaxErrors - 1].Y + RememberMe);
            InstanceId[SyntaxErrors + 2] = InstanceId[SyntaxErrors + 1];
            NumberFromText(InstanceId, SyntaxErrors + 3, ParameterCount, ExpectedUser, StartTimeOfDay);
        }

        internal TUIRectangle StubAsset()
        {
            // The corner fraction is the option over 10800; the default 3424 gives about 0.317 of
            // half the shorter side.
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    // The brush and pen stay alive until IsType has sent the outline, and are
                    // disposed when the usings close.
                    return IsType(ILVariable, WhenToKill, Sending, adjustValue, bc, pc);
                }
            }
        }

        /// <summary>
        /// Builds and sends a rounded rectangle, then returns its text box. The corner size adj is
        /// half the shorter side times BooleanValue: for 100 by 60 and 0.317 that is 30 * 0.317 =
        /// 9.51. The path has 25 points: a start just after the top-left corner, then four
        /// edge-plus-corner groups going clockwise with quarter codes 1, 2, 3 and 0. The text box
        /// is inset by adj / 3 on each side.
        /// </summary>
        public static TUIRectangle IsType(LeafCmplx128 IsStartTag, TUIRectangle ExternalUrl, TClippingStyle PropertyChain,double BooleanValue, TUIBrush CurrentFrame, TUIPen PropInt)
        {
            double adj = Math.Min(ExternalUrl.Width, ExternalUrl.Height) / 2 * BooleanValue;
            TPointF[] PtsF = new TPointF[4 * 6 + 1];
            {
                PtsF[0] = new TPointF(ExternalUrl.X + adj, ExternalUrl.Y);
                CtorsCache(PtsF, 1, adj, 1, ExternalUrl.Width - 2 * adj, 0);
                CtorsCache(PtsF, 7, adj, 2, 0, ExternalUrl.Height - 2 * adj);
                CtorsCache(PtsF, 13, adj, 3, -(ExternalUrl.Width - 2 * adj), 0);
                CtorsCache(PtsF, 19, adj, 0, 0, -(ExternalUrl.Height - 2 * adj));
            }
            IsStartTag.TestRed(PropInt, CurrentFrame, PtsF, PropertyChain);

            return new TUIRectangle(ExternalUrl.X + adj / 3, ExternalUrl.Y + adj / 3, ExternalUrl.Width - 2 * adj / 3, ExternalUrl.Height - 2 * adj / 3);
        }

        /// <summary>
        /// Draws a triangle whose apex is moved InterfaceName along one edge, without turning it
        /// over.
        /// </summary>
        internal void EndOfWord3(double InterfaceName)
        {
            OnKeyInputEnd(InterfaceName, false);
        }
        /// <summary>
        /// Draws a triangle whose apex sits on one horizontal edge, offset OrderType from the left
        /// corner, with its base along the opposite edge. FlipH mirrors it left to right and
        /// negates the offset; FlipV exclusive-or DefaultToken swaps top and bottom. Example:
        /// rectangle (0, 0, 100, 80) with no flips and offset 50 gives (50, 0), (0, 80), (100, 80).
        /// With DefaultToken set the apex moves to (50, 80) and the base to the top.
        /// </summary>
        internal void OnKeyInputEnd(double OrderType, bool DefaultToken)
        {
            TPointF[] Pts = new TPointF[3];

            double PointX = CaretDisplay.FlipH ? WhenToKill.Right : WhenToKill.Left;
            double PointX2 = CaretDisplay.FlipH ? WhenToKill.Left : WhenToKill.Right;
            double PointY = (CaretDisplay.FlipV ^ DefaultToken) ? WhenToKill.Bottom : WhenToKill.Top;
            double PointY2 = (CaretDisplay.FlipV ^ DefaultToken) ? WhenToKill.Top : WhenToKill.Bottom;
            double dX = CaretDisplay.FlipH ? -OrderType : OrderType;

            Pts[0] = new TPointF(PointX + dX, PointY);
            Pts[1] = new TPointF(PointX, PointY2);
            Pts[2] = new TPointF(PointX2, PointY2);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }
        }

        /// <summary>
        /// Triangle whose apex sits at the adjustValue option over 21600 of the width; the default
        /// 10800 puts it in the middle. The text box follows the apex: its left edge moves by
        /// (fraction - 0.5) * width / 2 from width / 3.65. It is 33/73 of the width wide and starts
        /// at mid-height with a third of the height.
        /// </summary>
        internal TUIRectangle DeleteToken()
        {
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600;

            double adj = WhenToKill.Width * adjustValue;
            EndOfWord3(adj);

            //Text
            TUIRectangle PathMajor = new TUIRectangle(WhenToKill.Left + (adjustValue - 0.5) * WhenToKill.Width / 2 + WhenToKill.Width / 3.65, WhenToKill.Top + WhenToKill.Height / 2,
                WhenToKill.Width * 33.0 / 73, WhenToKill.Height * 1.0 / 3);
            PathCulture(ref PathMajor, WhenToKill, CaretDisplay);

            return PathMajor;
        }

        internal TUIRectangle ToHashSet()
        {
            // An apex offset of 0 puts the apex straight above the left base corner.
            EndOfWord3(0);
            TUIRectangle PathMajor = new TUIRectangle(WhenToKill.Left + 1.0 / 8 * WhenToKill.Width, WhenToKill.Top + 0.58 * WhenToKill.Height, WhenToKill.Width * 0.45, WhenToKill.Height * 0.325);
            PathCulture(ref PathMajor, WhenToKill, CaretDisplay);

            return PathMajor;
        }

        /// <summary>
        /// Ellipse filling WhenToKill. The text box is inset by a third of each radius: a 90 by 60
        /// shape gives insets of 15 and 10 and a 60 by 40 box.
        /// </summary>
        internal TUIRectangle InvokeOnError()
        {
            double adj = WhenToKill.Width / 2;
            double adjY = WhenToKill.Height / 2;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adj, adjY);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.TestRed(pc, bc, PtsF, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X + adj / 3, WhenToKill.Y + adjY / 3, WhenToKill.Width - 2 * adj / 3, WhenToKill.Height - 2 * adjY / 3);
        }

        /// <summary>
        /// Arrow length factor. It uses the same mapping as the width factor, so a length and a
        /// width with the same option value give the same distance.
        /// </summary>
        private static double TestQuantize(long WriteRole)
        {
            return BeforeTestRun(WriteRole);
        }

        /// <summary>
        /// Maps an arrow size option to a factor: 0 gives 1.8, 2 gives 4.2, and 1 or any other
        /// value gives 2.8. TestOutMerge uses the factor directly as a distance.
        /// </summary>
        private static double BeforeTestRun(long IsEmptyElement)
        {
            double v;
            v = 2.8;
            if (IsEmptyElement == 0)
            {
                v = 1.8;
            }
            else if (IsEmptyElement == 2)
            {
                v = 4.2;
            }

            return v;
        }

        /// <summary>
        /// Arrowheads for a straight line from (HasOutput, AdditionalKeys) to (CursorPosition,
        /// MemberCache). Flipbit receives the line forwards for the end head and reversed for the
        /// start head, so each head takes its direction from the line and sits at its own end.
        /// </summary>
        internal static void GetImageData(LeafCmplx128 WindowCommands, TUIPen GrandChildInt, TShapeProperties ConfigPath, double HasOutput, double AdditionalKeys, 
            double CursorPosition, double MemberCache, TClippingStyle ToolBar)
        {
            Flipbit(WindowCommands, GrandChildInt, ConfigPath, HasOutput, AdditionalKeys, CursorPosition, MemberCache, CursorPosition, 
                MemberCache, HasOutput, AdditionalKeys, ToolBar);
        }
        /// <summary>
        /// Arrowheads for a polyline. Repeated points at either end are skipped so that each head
        /// takes its direction from the nearest distinct point. With A, A, B, C, C the start head
        /// runs from B to A and the end head from B to C. Fewer than two points draws nothing.
        /// </summary>
        internal static void ToStringTest(LeafCmplx128 UseXmlEncoding, TUIPen WhiteSpaceText,
            TShapeProperties TagSets, TPointF[] Packages, TClippingStyle MaxDistance)
        {
            int t = Packages.Length;
            if (t < 2) return;
            int j;
            // When every point equals the first, j ends at t - 1. When every point equals the
            // last, e ends at 0. A fully repeated list therefore gives zero-length directions, and
            // TestOutMerge collapses such heads onto the tip.
            for (j = 1; j < t - 1; j++) if (Packages[j] != Packages[0]) break;
            int e;
            for (e = t - 1; e > 0; e--) if (Packages[e] != Packages[t - 1]) break;

            Flipbit(UseXmlEncoding, WhiteSpaceText, TagSets, Packages[e].X, Packages[e].Y,
                Packages[t - 1].X, Packages[t - 1].Y, Packages[j].X, Packages[j].Y, Packages[0].X, Packages[0].Y, MaxDistance);

        }

        /// <summary>
        /// Reads the start and end arrowhead options and draws each one that is not None. The start
        /// head tips at (IsOver9000, OfType) and comes from (RoleName, WrappedObject). The end head
        /// tips at (CurrentVersion, NumberOfFiles) and comes from (StartYear, FalseExpr). Absent
        /// heads default to none, and absent length and width default to 1, which is a factor of
        /// 2.8.
        /// </summary>
        internal static void Flipbit(LeafCmplx128 LockTime, TUIPen IsHoisted,
            TShapeProperties OnlyInB, double StartYear, double FalseExpr, double CurrentVersion, double NumberOfFiles,
            double RoleName, double WrappedObject, double IsOver9000, double OfType, TClippingStyle DefaultPoint)
        {
            TArrowStyle startArrow = (TArrowStyle)OnlyInB.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
            if (startArrow != TArrowStyle.None)
            {
                long arrowLen = OnlyInB.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                double norm = TestQuantize(arrowLen);

                arrowLen = OnlyInB.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                double normArrow = BeforeTestRun(arrowLen);

                TestOutMerge(LockTime, IsHoisted, RoleName, WrappedObject, IsOver9000, OfType, startArrow, norm, normArrow, DefaultPoint);
            }
            
            startArrow = (TArrowStyle)(int)OnlyInB.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
            if (startArrow != TArrowStyle.None)
            {
                long arrowLen = OnlyInB.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                double norm = TestQuantize(arrowLen);

                arrowLen = OnlyInB.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                double normArrow = BeforeTestRun(arrowLen);

                TestOutMerge(LockTime, IsHoisted, StartYear, FalseExpr, CurrentVersion, NumberOfFiles, startArrow, norm, normArrow, DefaultPoint);
            }
        }

        /// <summary>
        /// Straight line between opposite corners of WhenToKill, with the corners chosen by the
        /// flip flags. The line itself is sent only when Sending is None, but the arrowheads always
        /// go to GetImageData with Sending. The whole rectangle is returned as the text area.
        /// </summary>
        internal TUIRectangle ScriptNames()
        {
            double SearchL = CaretDisplay.FlipH ? WhenToKill.Right : WhenToKill.Left;
            double SearchR = CaretDisplay.FlipH ? WhenToKill.Left : WhenToKill.Right;
            double SearchT = CaretDisplay.FlipV ? WhenToKill.Bottom : WhenToKill.Top;
            double SearchB = CaretDisplay.FlipV ? WhenToKill.Top : WhenToKill.Bottom;

            using (TUIPen pEffect = CountRead())
            {
                if (Sending == TClippingStyle.None)
                {
                    ILVariable.WrapComment(pEffect, SearchL, SearchT, SearchR, SearchB);
                }
                GetImageData(ILVariable, pEffect, CaretDisplay, SearchL, SearchT, SearchR, SearchB, Sending);
            }
            return WhenToKill;
        }

        /// <summary>
        /// Diamond through the four edge midpoints. The text box is the central half of the
        /// rectangle.
        /// </summary>
        internal TUIRectangle GetRepository()
        {
            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top + WhenToKill.Height / 2);
            Pts[2] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height / 2);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top + WhenToKill.Height / 4,
                WhenToKill.Width / 2, WhenToKill.Height / 2);

            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;

        }

        /// <summary>
        /// Parallelogram: the top edge starts and the bottom edge ends adjustValue in, where
        /// adjustValue is the option (default ToolTip) times width / 21600. Example: width 216 and
        /// value 5400 give a shift of 54. The text box leaves out that shift on both sides.
        /// </summary>
        internal TUIRectangle SetKeyColumn(long ToolTip)
        {
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, ToolTip) * WhenToKill.Width / 21600;

            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top,
                WhenToKill.Width - 2 * adjustValue, WhenToKill.Height);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Trapezoid narrowed at the bottom by the option (default Warnings) times width / 21600 on
        /// each side. When AllHidden is set, the points also pass through RemoveTriggers after
        /// MarshalParamTo.
        /// </summary>
        internal TUIRectangle ToRatio(long Warnings, bool AllHidden)
        {
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, Warnings) * WhenToKill.Width / 21600;

            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);
            if (AllHidden) RemoveTriggers(ref Pts, WhenToKill);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top, WhenToKill.Width - 2 * adjustValue, WhenToKill.Height);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Octagon whose corners are cut by the option (default 6171) times the shorter side /
        /// 21600. Example: a 200 by 100 shape loses 6171 * 100 / 21600, about 28.6, along both
        /// edges at each corner. The text box is inset by half the cut.
        /// </summary>
        internal TUIRectangle NewCommand()
        {
            double maxAdj = Math.Min(WhenToKill.Width, WhenToKill.Height);
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * maxAdj / 21600;

            TPointF[] Pts = new TPointF[8];
            Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top + adjustValue);
            Pts[3] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - adjustValue);
            Pts[4] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[5] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[6] = new TPointF(WhenToKill.Left, WhenToKill.Bottom - adjustValue);
            Pts[7] = new TPointF(WhenToKill.Left, WhenToKill.Top + adjustValue);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue / 2, WhenToKill.Top + adjustValue / 2,
                WhenToKill.Width - adjustValue, WhenToKill.Height - adjustValue);

            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Hexagon with its left and right points at mid-height and its slanted edges indented by
        /// the option (default AttributeCount) times width / 21600. The text box is inset by half
        /// that indent on every side.
        /// </summary>
        internal TUIRectangle GetMax(long AttributeCount)
        {
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AttributeCount) * WhenToKill.Width / 21600;

            TPointF[] Pts = new TPointF[6];
            Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top + WhenToKill.Height / 2);
            Pts[3] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[5] = new TPointF(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height / 2);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue / 2, WhenToKill.Top + adjustValue / 2,
                WhenToKill.Width - adjustValue, WhenToKill.Height - adjustValue);

            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Pentagon: apex at the top middle, side points 3/8 of the height down, base corners
        /// indented 6/31 of the width. The text box spans between the base corners and starts two
        /// thirds of the way down to the side points.
        /// </summary>
        internal TUIRectangle BitwiseXor()
        {
            double adj = WhenToKill.Height * 3 / 8;
            double adj2 = WhenToKill.Width * 6 / 31;

            TPointF[] Pts = new TPointF[5];
            Pts[0] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top + adj);
            Pts[2] = new TPointF(WhenToKill.Right - adj2, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left + adj2, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Top + adj);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adj2, WhenToKill.Top + adj * 2 / 3, WhenToKill.Width - 2 * adj2, WhenToKill.Height - adj * 2 / 3);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Twelve-point cross whose corners are cut by the option (default 5400, a quarter) times
        /// the shorter side / 21600. The text box is the centre square left between the four cuts.
        /// </summary>
        internal TUIRectangle Tokenise()
        {
            double maxAdj = Math.Min(WhenToKill.Width, WhenToKill.Height);
            double adjustValue = CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * maxAdj / 21600;

            TPointF[] Pts = new TPointF[12];
            Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
            Pts[3] = new TPointF(WhenToKill.Right, WhenToKill.Top + adjustValue);
            Pts[4] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - adjustValue);
            Pts[5] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom - adjustValue);
            Pts[6] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[7] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[8] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom - adjustValue);
            Pts[9] = new TPointF(WhenToKill.Left, WhenToKill.Bottom - adjustValue);
            Pts[10] = new TPointF(WhenToKill.Left, WhenToKill.Top + adjustValue);
            Pts[11] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue, WhenToKill.Width - 2 * adjustValue, WhenToKill.Height - 2 * adjustValue);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Outline of two straight sides joined by a half-ellipse at the top and at the bottom,
        /// plus a second path for the lower half of the top ellipse. adjy, the option (default
        /// 5400) times height / 21600, is the full height of each ellipse. The second path is sent
        /// without a brush, and only when IsBaseMethod accepts that a brush exists. The text box
        /// starts below the top ellipse and ends at the middle of the bottom one.
        /// </summary>
        internal TUIRectangle BrokenMethod()
        {
            double adjy =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * WhenToKill.Height / 21600;

            TPointF[] Pts = new TPointF[19];
            // Start on the left side at the bottom ellipse's middle, climb to the top ellipse's
            // middle, take quarters 0 and 1 over the top, descend the right side, then take
            // quarters 2 and 3 under the bottom back to the start.
            Pts[0] = new TPointF(WhenToKill.X, WhenToKill.Bottom - adjy / 2);
            GetArguments(Pts, 1, WhenToKill.Width / 2, adjy / 2, 0, 0, -(WhenToKill.Height - adjy));
            NumberFromText(Pts, 7, WhenToKill.Width / 2, adjy / 2, 1);
            GetArguments(Pts, 10, WhenToKill.Width / 2, adjy / 2, 2, 0, WhenToKill.Height - adjy);
            NumberFromText(Pts, 16, WhenToKill.Width / 2, adjy / 2, 3);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            // Lower half of the top ellipse: from its right end down to its lowest point at Top +
            // adjy and back up to its left end.
            TPointF[] Pts2 = new TPointF[3 * 2 + 1];
            Pts2[0] = new TPointF(WhenToKill.Right, WhenToKill.Top + adjy / 2);
            NumberFromText(Pts2, 1, WhenToKill.Width / 2, adjy / 2, 2);
            NumberFromText(Pts2, 4, WhenToKill.Width / 2, adjy / 2, 3);
            MarshalParamTo(ref Pts2, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.TestRed(pHotspot, bHotspot, Pts, Sending);
                    if (IsBaseMethod(bHotspot != null))
                    {
                        ILVariable.TestRed(pHotspot, null, Pts2, Sending);
                    }
                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left, WhenToKill.Top + adjy, WhenToKill.Width, WhenToKill.Height - adjy * 3 / 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Lightens or darkens one colour channel by the level in WrappedNode. Any level other than
        /// 2, 1, -1 and -2 leaves the channel unchanged, and the result is clamped to 0–255. For a
        /// channel of 100: level 2 gives round(101.49 + 60.47) = 162, level 1 gives ceiling(100 +
        /// 50 - 20) = 130, level -1 gives round(80.42) = 80, and level -2 gives round(59.88) = 60.
        /// </summary>
        internal static int CreateWindow(int Schedule, int WrappedNode)
        {
            int Ret = Schedule;
            switch (WrappedNode)
            {
                case 2: Ret = (int)Math.Round(101.49 + Schedule * 0.6047);
                    break;
                case 1:
                    Ret = (int)Math.Ceiling(Schedule + 50 - Schedule / 5.0);
                    break;
                case -1:
                    Ret = (int)Math.Round(0.1113 + Schedule * 0.8031);
                    break;
                case -2:
                    Ret = (int)Math.Round(-0.1184 + Schedule * 0.6);
                    break;
            }

            // The clamp matters for level 2 on bright channels: 255 gives round(255.69) = 256,
            // which is cut back to 255.
            if (Ret > 255) return 255;
            if (Ret < 0) return 0;
            return Ret;
        }

        /// <summary>
        /// Forwards to AsyncContinue with GoogleConsumer.Accessor as the mode. Any brush written
        /// into RequestedSeats belongs to the caller, who must dispose it.
        /// </summary>
        private static TUIBrush ShowMember(TUIBrush Clients, ref TUIBrush RequestedSeats, int ProductName)
        {
            return AsyncContinue(Clients, ref RequestedSeats, ProductName, GoogleConsumer.Accessor);
        }
        /// <summary>
        /// Returns the brush for a shaded face. When RouteData is anything other than None,
        /// RetryToolTip is returned untouched. Otherwise a solid brush is rebuilt with each RGB
        /// channel passed through CreateWindow at level NewScreenshot, keeping alpha, and the new
        /// brush is also stored in AutoCreate so the caller can dispose it. A null or non-solid
        /// brush is returned as is, and AutoCreate keeps its incoming value.
        /// </summary>
        private static TUIBrush AsyncContinue(TUIBrush RetryToolTip, ref TUIBrush AutoCreate, int NewScreenshot, GoogleConsumer RouteData)
        {
            if (RouteData != GoogleConsumer.None)
            {
                return RetryToolTip;
            }
            TUISolidBrush TSB = RetryToolTip as TUISolidBrush;
            if (TSB != null)
            {
                TUIColor OldClr = TSB.Color;
                AutoCreate = TUISolidBrush.Create(TUIColor.FromArgb(OldClr.A,
                    PintaCore.CreateWindow(OldClr.R, NewScreenshot),
                    PintaCore.CreateWindow(OldClr.G, NewScreenshot),
                    PintaCore.CreateWindow(OldClr.B, NewScreenshot)));
                return AutoCreate;
            }
            return RetryToolTip;
        }

        /// <summary>
        /// Cube made of a front face, a top face one level lighter and a right face one level
        /// darker. The depth offset is the option (default 5400) times the shorter side / 21600.
        /// The extra faces are shaded only when SetMemberCall.CallVirt is None; otherwise they use
        /// the plain brush.
        /// </summary>
        internal TUIRectangle IsLower()
        {
            double maxAdj = Math.Min(WhenToKill.Width, WhenToKill.Height);
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * maxAdj / 21600;

            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top + adjustValue);
            Pts[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
            Pts[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            TPointF[] Pts1 = new TPointF[4];
            Pts1[0] = new TPointF(WhenToKill.Left, WhenToKill.Top + adjustValue);
            Pts1[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
            Pts1[2] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts1[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            MarshalParamTo(ref Pts1, WhenToKill, CaretDisplay);

            TPointF[] Pts2 = new TPointF[4];
            Pts2[0] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
            Pts2[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts2[2] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - adjustValue);
            Pts2[3] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom);
            MarshalParamTo(ref Pts2, WhenToKill, CaretDisplay);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                    // Each shaded brush lives only for its own face. The finally disposes whatever
                    // AsyncContinue created, while bc stays with its using.
                    TUIBrush bc1 = null;
                    try
                    {
                        TUIBrush Shaded1 = AsyncContinue(bc, ref bc1, 1, SetMemberCall.CallVirt);
                        ILVariable.SetSkip(pc, Shaded1, Pts1, Sending);
                    }
                    finally
                    {
                        if (bc1 != null) bc1.Dispose();
                    }
                    TUIBrush bc2 = null;
                    try
                    {
                        TUIBrush Shaded2 = AsyncContinue(bc, ref bc2, -1, SetMemberCall.CallVirt);
                        ILVariable.SetSkip(pc, Shaded2, Pts2, Sending);
                    }
                    finally
                    {
                        if (bc2 != null) bc2.Dispose();
                    }
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left, WhenToKill.Top + adjustValue, WhenToKill.Width - adjustValue, WhenToKill.Height - adjustValue);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Bevel: an inner rectangle inset by the option (default 2700) times the shorter side /
        /// 21600, plus four trapezoids joining it to the outer edges. When SetMemberCall.CallVirt
        /// is None, the top and right faces go through AsyncContinue at levels 1 and -2 and the
        /// bottom and left faces through ShowMember at levels -1 and 2. Otherwise only the outer
        /// rectangle is sent. The text box is the inner rectangle in both cases.
        /// </summary>
        internal TUIRectangle LoadModuleFile()
        {
            double maxAdj = Math.Min(WhenToKill.Width, WhenToKill.Height);
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * maxAdj / 21600;

            if (SetMemberCall.CallVirt == GoogleConsumer.None)
            {
                TPointF[] Pts = new TPointF[4];
                Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue);
                Pts[1] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
                Pts[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom - adjustValue);
                Pts[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom - adjustValue);
                MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

                TPointF[] Pts1 = new TPointF[4];
                Pts1[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
                Pts1[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
                Pts1[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
                Pts1[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue);
                MarshalParamTo(ref Pts1, WhenToKill, CaretDisplay);

                TPointF[] Pts2 = new TPointF[4];
                Pts2[0] = new TPointF(WhenToKill.Right, WhenToKill.Top);
                Pts2[1] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
                Pts2[2] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom - adjustValue);
                Pts2[3] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + adjustValue);
                MarshalParamTo(ref Pts2, WhenToKill, CaretDisplay);

                TPointF[] Pts3 = new TPointF[4];
                Pts3[0] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
                Pts3[1] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
                Pts3[2] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom - adjustValue);
                Pts3[3] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Bottom - adjustValue);
                MarshalParamTo(ref Pts3, WhenToKill, CaretDisplay);

                TPointF[] Pts4 = new TPointF[4];
                Pts4[0] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
                Pts4[1] = new TPointF(WhenToKill.Left, WhenToKill.Top);
                Pts4[2] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue);
                Pts4[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom - adjustValue);
                MarshalParamTo(ref Pts4, WhenToKill, CaretDisplay);

                using (TUIBrush bc = InitializeIoC())
                {
                    using (TUIPen pc = CountRead())
                    {
                        ILVariable.SetSkip(pc, bc, Pts, Sending);
                        TUIBrush bc1 = null;
                        try
                        {
                            TUIBrush Shaded1 = AsyncContinue(bc, ref bc1, 1, SetMemberCall.CallVirt);
                            ILVariable.SetSkip(pc, Shaded1, Pts1, Sending);
                        }
                        finally
                        {
                            if (bc1 != null) bc1.Dispose();
                        }
                        TUIBrush bc2 = null;
                        try
                        {
                            TUIBrush Shaded2 = AsyncContinue(bc, ref bc2, -2, SetMemberCall.CallVirt);
                            ILVariable.SetSkip(pc, Shaded2, Pts2, Sending);
                        }
                        finally
                        {
                            if (bc2 != null) bc2.Dispose();
                        }
                        TUIBrush bc3 = null;
                        try
                        {
                            // ShowMember fixes the mode at Accessor instead of passing
                            // SetMemberCall.CallVirt, so these two faces follow a different
                            // shading rule from the first two.
                            TUIBrush Shaded3 = ShowMember(bc, ref bc3, -1);
                            ILVariable.SetSkip(pc, Shaded3, Pts3, Sending);
                        }
                        finally
                        {
                            if (bc3 != null) bc3.Dispose();
                        }
                        TUIBrush bc4 = null;
                        try
                        {
                            TUIBrush Shaded4 = ShowMember(bc, ref bc4, 2);
                            ILVariable.SetSkip(pc, Shaded4, Pts4, Sending);
                        }
                        finally
                        {
                            if (bc4 != null) bc4.Dispose();
                        }
                    }
                }
            }
            else
            {
                TPointF[] Pts5 = new TPointF[4];
                Pts5[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
                Pts5[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
                Pts5[2] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
                Pts5[3] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
                using (TUIBrush bc = InitializeIoC())
                {
                    using (TUIPen pc = CountRead())
                    {
                        ILVariable.SetSkip(pc, bc, Pts5, Sending);
                    }
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top + adjustValue, WhenToKill.Width - 2 * adjustValue, WhenToKill.Height - 2 * adjustValue);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Rectangle with its bottom-right corner cut off and a fold drawn in the gap. The fold is
        /// sent one shading level darker through ShowMember, and only when IsBaseMethod accepts
        /// that a brush exists. The text box leaves out the fold's height at the bottom.
        /// </summary>
        internal TUIRectangle ResolveDbPath()
        {
            // adjustValue is 1 minus the option over 21600. The default 18900 gives 0.125 of the
            // width and of the height as the size of the folded corner.
            double adjustValue = 1.0 - (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600;

            double adjustValue2 = adjustValue * WhenToKill.Width;
            double adjustValue2y = adjustValue * WhenToKill.Height;

            TPointF[] Pts = new TPointF[5];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - adjustValue2y);
            Pts[3] = new TPointF(WhenToKill.Right - adjustValue2, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            // Seven points: a start on the right edge, one curve through two inner points to the
            // fold's inner corner, then a straight triple down to the bottom edge.
            TPointF[] Pts1 = new TPointF[4 * 2 - 1];
            Pts1[0] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - adjustValue2y);
            Pts1[1] = new TPointF(WhenToKill.Right - adjustValue2 * 2 / 4, WhenToKill.Bottom - adjustValue2y * 3 / 4);
            Pts1[2] = new TPointF(WhenToKill.Right - adjustValue2 * 3 / 4, WhenToKill.Bottom - adjustValue2y * 7 / 8);
            Pts1[3] = new TPointF(WhenToKill.Right - adjustValue2 * 3 / 4, WhenToKill.Bottom - adjustValue2y);
            Pts1[4] = Pts1[3];
            Pts1[5] = new TPointF(WhenToKill.Right - adjustValue2, WhenToKill.Bottom);
            Pts1[6] = Pts1[5];
            

            MarshalParamTo(ref Pts1, WhenToKill, CaretDisplay);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                    if (IsBaseMethod(bc != null))
                    {
                        TUIBrush bc1 = null;
                        try
                        {
                            TUIBrush Shaded = ShowMember(bc, ref bc1, -1);
                            ILVariable.TestRed(pc, Shaded, Pts1, Sending);
                        }
                        finally
                        {
                            if (bc1 != null) bc1.Dispose();
                        }
                    }
                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height - adjustValue2y);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// An outer ellipse, two small ellipses mirrored across the vertical centre, and a curve
        /// below them. adj is (option - 16500) / 10000 of the height; the default 17400 gives 0.09,
        /// so 9 for a height of 100. The small ellipses and the curve are sent only when
        /// IsBaseMethod accepts that a brush exists. The ellipses use a brush one level darker, and
        /// the curve uses no brush.
        /// </summary>
        internal TUIRectangle ReplyWith()
        {
            double adj = ((double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000 * WhenToKill.Height;

            double adjX = WhenToKill.Width / 2;
            double adjY = WhenToKill.Height / 2;

            TPointF[] Pts = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adjX, adjY);

            double cornerX = adjX * 2 / 17;
            double cornerY = adjY * 2 / 17;

            // The small ellipse's box starts at 9/31 of the width and 5/17 of the height, and its
            // radii are 2/17 of the outer radii.
            TPointF[] Corner = NotEmptyGuid(WhenToKill.X + WhenToKill.Width * 9 / 31, WhenToKill.Y + WhenToKill.Height * 5 / 17,
                cornerX, cornerY);

            TPointF[] Corner2 = new TPointF[Corner.Length];
            for (int n = 0; n < Corner.Length; n++)
                Corner2[n] = new TPointF(WhenToKill.Left + WhenToKill.Right - Corner[n].X, Corner[n].Y);

            MarshalParamTo(ref Corner, WhenToKill, CaretDisplay);
            MarshalParamTo(ref Corner2, WhenToKill, CaretDisplay);

            double AdjustModeX = WhenToKill.Width / 4;
            // The curve starts at the right quarter mark when adj is zero or positive, and at the
            // left quarter mark when adj is negative.
            double AdjustModeDX = adj < 0 ? WhenToKill.Left + AdjustModeX : WhenToKill.Right - AdjustModeX;

            TPointF[] Clip = new TPointF[4 * 2 - 1];
            Clip[0] = new TPointF(AdjustModeDX, WhenToKill.Top + WhenToKill.Height * 0.75);
            // Quarters 2 then 3 from the right, or 0 then 1 from the left. With adj ≥ 0 the middle
            // of the curve is lower than its ends, and with adj < 0 it is higher.
            int startx = adj < 0 ? 0 : 2;
            int starty = adj < 0 ? 1 : 3;
            NumberFromText(Clip, 1, WhenToKill.Width / 2 - AdjustModeX, Math.Abs(adj), startx);
            NumberFromText(Clip, 4, WhenToKill.Width / 2 - AdjustModeX, Math.Abs(adj), starty);
            // Replaces the first control point with the start and the last control point with the
            // end, overwriting the values NumberFromText wrote there.
            Clip[1] = Clip[0];
            Clip[Clip.Length - 2] = Clip[Clip.Length - 1];

            MarshalParamTo(ref Clip, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.TestRed(pHotspot, bHotspot, Pts, Sending);
                    if (IsBaseMethod(bHotspot != null))
                    {
                        ILVariable.TestRed(pHotspot, null, Clip, Sending);
                        TUIBrush NoLine = null;
                        try
                        {
                            TUIBrush CornerBrush = ShowMember(bHotspot, ref NoLine, -1);
                            ILVariable.TestRed(pHotspot, CornerBrush, Corner, Sending);
                            ILVariable.TestRed(pHotspot, CornerBrush, Corner2, Sending);
                        }
                        finally
                        {
                            if (NoLine != null) NoLine.Dispose();
                        }
                    }
                }
            }

            return new TUIRectangle(WhenToKill.X + adjX / 3, WhenToKill.Y + adjY / 3, WhenToKill.Width - 2 * adjX / 3, WhenToKill.Height - 2 * adjY / 3);
        }

        /// <summary>
        /// Ring: an outer ellipse filling the rectangle and an inner ellipse on the same centre
        /// with radii of 0.5 minus the option over 21600 (default 5400, so 0.25) of width and
        /// height. Include sends the outer ellipse with Sending and the inner one as Exclude.
        /// Exclude sends nothing. The default case sends both between GenTypedArgs and GetPayload,
        /// then outlines the inner ellipse without a brush.
        /// </summary>
        internal TUIRectangle ForData()
        {
            double adjX = WhenToKill.Width / 2;
            double adjY = WhenToKill.Height / 2;

            double adjustValue = 0.5 - (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600;

            double adjustValuex = adjustValue * WhenToKill.Width;
            double adjustValuey = adjustValue * WhenToKill.Height;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adjX, adjY);
            // The inner ellipse's box starts at the centre minus its radii, so both ellipses share
            // the same centre.
            TPointF[] PtsF1 = NotEmptyGuid(WhenToKill.X + adjX - adjustValuex, WhenToKill.Y + adjY - adjustValuey, adjustValuex, adjustValuey);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    switch (Sending)
                    {
                        case TClippingStyle.Include:
                            ILVariable.TestRed(pc, bc, PtsF, Sending);
                            ILVariable.TestRed(pc, bc, PtsF1, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:
                            // GetPayload sits in a finally so it always matches this GenTypedArgs,
                            // even when TestRed throws.
                            ILVariable.GenTypedArgs();
                            try
                            {
                                ILVariable.TestRed(pc, bc, PtsF1, TClippingStyle.Exclude);
                                ILVariable.TestRed(pc, bc, PtsF, Sending);
                            }
                            finally
                            {
                                ILVariable.GetPayload();
                            }
                            ILVariable.TestRed(pc, null, PtsF1, Sending);
                            break;
                    }
                }
            }
            return new TUIRectangle(WhenToKill.X + adjX / 3, WhenToKill.Y + adjY / 3, WhenToKill.Width - 2 * adjX / 3, WhenToKill.Height - 2 * adjY / 3);
        }

        /// <summary>
        /// Ring plus a diagonal band P2 from the top-left to the bottom-right. Twice the option
        /// over 21600 is the ring thickness as a fraction of the half size: the default 2400 gives
        /// 0.222, so the inner radii are 0.389 of the width and height. The default clipping case
        /// uses three separate GenTypedArgs/GetPayload pairs and passes OptionSet as the brush for
        /// the Exclude and Include steps.
        /// </summary>
        internal TUIRectangle EmitExit()
        {
            double adjX = WhenToKill.Width / 2;
            double adjY = WhenToKill.Height / 2;

            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600 * 2;

            double adjustValuex = (1 - adjustValue) * WhenToKill.Width / 2;
            double adjustValuey = (1 - adjustValue) * WhenToKill.Height / 2;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adjX, adjY);
            TPointF[] PtsF1 = NotEmptyGuid(WhenToKill.X + adjX - adjustValuex, WhenToKill.Y + adjY - adjustValuey, adjustValuex, adjustValuey);

            TPointF[] P2 = new TPointF[4];
            // dx and dy are two thirds of the ring thickness and set how far the band's corners
            // sit from the rectangle's corners.
            double dx = (adjX - adjustValuex) * 2 / 3;
            double dy = (adjY - adjustValuey) * 2 / 3;
            P2[0] = new TPointF(WhenToKill.Left + dx, WhenToKill.Top);
            P2[1] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - dy);
            P2[2] = new TPointF(WhenToKill.Right - dx, WhenToKill.Bottom);
            P2[3] = new TPointF(WhenToKill.Left, WhenToKill.Top + dy);
            MarshalParamTo(ref P2, WhenToKill, CaretDisplay);
            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    switch (Sending)
                    {
                        case TClippingStyle.Include:
                            ILVariable.TestRed(pc, bc, PtsF, Sending);
                            ILVariable.TestRed(pc, bc, PtsF1, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:
                            ILVariable.GenTypedArgs();
                            try
                            {
                                ILVariable.TestRed(pc, bc, PtsF1, TClippingStyle.Exclude);
                                ILVariable.TestRed(pc, bc, PtsF, Sending);
                            }
                            finally
                            {
                                ILVariable.GetPayload();
                            }
                            ILVariable.GenTypedArgs();
                            try
                            {
                                ILVariable.SetSkip(pc, ILVariable.OptionSet, P2, TClippingStyle.Exclude);
                                ILVariable.TestRed(pc, null, PtsF1, Sending);
                            }
                            finally
                            {
                                ILVariable.GetPayload();
                            }
                            ILVariable.GenTypedArgs();
                            try
                            {
                                ILVariable.TestRed(pc, ILVariable.OptionSet, PtsF1, TClippingStyle.Include);
                                ILVariable.SetSkip(pc, bc, P2, Sending);
                            }
                            finally
                            {
                                ILVariable.GetPayload();
                            }
                            break;
                    }
                }
            }

            return new TUIRectangle(WhenToKill.X + adjX / 3, WhenToKill.Y + adjY / 3, WhenToKill.Width - 2 * adjX / 3, WhenToKill.Height - 2 * adjY / 3);
        }

        /// <summary>
        /// Closed outline that is symmetric about the vertical centre. The first 13 points trace
        /// the left half from the bottom middle up to the top middle, and the loop mirrors them
        /// into indices 13 to 24. Index i copies point 24 - i with its x reflected, so index 24
        /// reflects index 0, the bottom middle, and the outline ends where it started.
        /// </summary>
        internal TUIRectangle VerifyMatches()
        {
            TPointF[] Pts = new TPointF[5 * 5];
            Pts[0] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Bottom);
            Pts[1] = Pts[0];
            Pts[2] = new TPointF(WhenToKill.Left + WhenToKill.Width * 2.0 / 80, WhenToKill.Top + WhenToKill.Height * 17.0 / 48);
            Pts[3] = Pts[2];
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height * 13 / 48);
            Pts[5] = new TPointF(WhenToKill.Left + WhenToKill.Width * 0.0/80, WhenToKill.Top + WhenToKill.Height * 8 / 48);
            Pts[6] = new TPointF(WhenToKill.Left + WhenToKill.Width * 7.0 / 80, WhenToKill.Top + WhenToKill.Height * 3 / 48);
            Pts[7] = new TPointF(WhenToKill.Left + WhenToKill.Width * 14.0 / 80, WhenToKill.Top + WhenToKill.Height * 1.0 / 48);
            Pts[8] = new TPointF(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top);
            Pts[9] = new TPointF(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top);
            Pts[10] = new TPointF(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top);
            Pts[11] = new TPointF(WhenToKill.Left + WhenToKill.Width * 64.0 / 160, WhenToKill.Top);
            Pts[12] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Top + WhenToKill.Height * 5 / 48);
            // (Pts.Length + 1) / 2 is 13, the first index after point 12, which lies on the centre
            // line and is not mirrored.
            for (int i = (Pts.Length + 1) / 2; i < Pts.Length; i++)
                Pts[i] = new TPointF(WhenToKill.Left + WhenToKill.Right - Pts[Pts.Length - 1 - i].X, Pts[Pts.Length - 1 - i].Y);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.TestRed(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.X + (WhenToKill.Width / 4), WhenToKill.Y + WhenToKill.Height / 8, WhenToKill.Width / 2, WhenToKill.Height / 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;


        }

        /// <summary>
        /// Eleven-point zig-zag polygon placed on a 58 by 44 grid scaled to the rectangle. It runs
        /// from the upper left down to the bottom-right corner and back. The text box is a fixed
        /// fraction inside it.
        /// </summary>
        internal TUIRectangle ArrayUInt()
        {
            TPointF[] Pts = new TPointF[11];

            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height * 8.0 / 44);
            Pts[1] = new TPointF(WhenToKill.Left + WhenToKill.Width * 22.8 / 58, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Left + WhenToKill.Width * 34.5 / 58, WhenToKill.Top + WhenToKill.Height * 12.2 / 44);
            Pts[3] = new TPointF(WhenToKill.Left + WhenToKill.Width * 29.8 / 58, WhenToKill.Top + WhenToKill.Height * 13.9 / 44);
            Pts[4] = new TPointF(WhenToKill.Left + WhenToKill.Width * 44.5 / 58, WhenToKill.Top + WhenToKill.Height * 24.4 / 44);
            Pts[5] = new TPointF(WhenToKill.Left + WhenToKill.Width * 39.6 / 58, WhenToKill.Top + WhenToKill.Height * 26.1 / 44);
            Pts[6] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
            Pts[7] = new TPointF(WhenToKill.Left + WhenToKill.Width * 26.9 / 58, WhenToKill.Top + WhenToKill.Height * 30.2 / 44);
            Pts[8] = new TPointF(WhenToKill.Left + WhenToKill.Width * 32.6 / 58, WhenToKill.Top + WhenToKill.Height * 28.2 / 44);
            Pts[9] = new TPointF(WhenToKill.Left + WhenToKill.Width * 13.5 / 58, WhenToKill.Top + WhenToKill.Height * 19.6 / 44);
            Pts[10] = new TPointF(WhenToKill.Left + WhenToKill.Width * 20.3 / 58, WhenToKill.Top + WhenToKill.Height * 17 / 44);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.X + WhenToKill.Width * 13.0 / 32, WhenToKill.Y + WhenToKill.Height / 2.96, WhenToKill.Width * 0.245, WhenToKill.Height / 3.2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Rotates each point of ImportsClauses by RequestEmail radians about (AllowDocking,
        /// IsConditional) and writes it into BindByName, which must be at least as long.
        /// ValueDouble and BirthMonth scale the cross terms; ApplyLimit passes height / width and
        /// width / height so that the turn behaves as if the rectangle were square. For a square
        /// both are 1 and this is a plain rotation: (1, 0) relative to the centre, turned by π / 2,
        /// becomes (0, 1).
        /// </summary>
        private static void TryGetResult(TPointF[] ImportsClauses, ref TPointF[] BindByName, double AllowDocking, double IsConditional, double RequestEmail, double ValueDouble, double BirthMonth)
        {
            double SinFunc = Math.Sin(RequestEmail);
            double CosFunc = Math.Cos(RequestEmail);
            for (int n = 0; n < ImportsClauses.Length; n++)
            {
                BindByName[n].X = AllowDocking + (ImportsClauses[n].X - AllowDocking) * CosFunc - (ImportsClauses[n].Y - IsConditional) * SinFunc * BirthMonth;
                BindByName[n].Y = IsConditional + (ImportsClauses[n].X - AllowDocking) * SinFunc * ValueDouble + (ImportsClauses[n].Y - IsConditional) * CosFunc;
            }
        }

        /// <summary>
        /// Central ellipse inset by the option over 21600 (default 5400, a quarter) of width and
        /// height, plus eight thin triangles. The first triangle has its apex at the top middle and
        /// its base 4/5 of the inset down. The other seven are copies rotated in 45-degree steps
        /// about the centre.
        /// </summary>
        internal TUIRectangle ApplyLimit()
        {
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600;
            double adjustValuex = (0.5 - adjustValue) * WhenToKill.Width;
            double adjustValuey = (0.5 - adjustValue) * WhenToKill.Height;

            double adjustValuex1 = adjustValue * WhenToKill.Width;
            double adjustValuey1 = adjustValue * WhenToKill.Height;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X + adjustValuex1, WhenToKill.Y + adjustValuey1, adjustValuex, adjustValuey);

            TPointF[] Pts = new TPointF[3];
            Pts[0] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2 - adjustValuex / 4, WhenToKill.Top + adjustValuey1 * 4/5);
            Pts[2] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2 + adjustValuex / 4, WhenToKill.Top + adjustValuey1 * 4 / 5);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.TestRed(pc, bc, PtsF, Sending);
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                    TPointF[] NewPts = new TPointF[3];
                    // A zero width or height makes the ratio 0 instead of dividing by zero.
                    double xRatio = WhenToKill.Width > 0 ? WhenToKill.Height / WhenToKill.Width : 0;
                    double yRatio = WhenToKill.Height > 0 ? WhenToKill.Width / WhenToKill.Height : 0;
                    // n runs from 1 to 7 because the unrotated triangle was already sent above.
                    for (int n = 1; n < 8; n++)
                    {
                        double Rot = n * Math.PI / 4;
                        TryGetResult(Pts, ref NewPts, 
                            WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Top + WhenToKill.Height / 2, Rot, 
                            xRatio, yRatio);

                        ILVariable.SetSkip(pc, bc, NewPts, Sending);
                    }
                }
            }

            // The text box is the inner ellipse's box inset by a third of the inner radii.
            return new TUIRectangle(WhenToKill.X + adjustValuex1 + adjustValuex / 3, WhenToKill.Y + adjustValuey1 + adjustValuey / 3, WhenToKill.Width - 2 * adjustValuex1 - 2 * adjustValuex / 3, WhenToKill.Height - 2 * adjustValuey1 - 2 * adjustValuey / 3);
        }

        /// <summary>
        /// Crescent: an outer half-ellipse of width W and half-height H / 2 on the left, and an
        /// inner curve of width (1 - option / 21600) * W reflected back toward the left. With the
        /// default 10800 the inner curve's deepest point is at half the width.
        /// </summary>
        internal TUIRectangle TryParse()
        {
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600;

            double adjustValue2 = (1 - adjustValue) * WhenToKill.Width;
            double consty = WhenToKill.Width;
            double consty2 = WhenToKill.Height / 2;

            TPointF[] PtsF = new TPointF[1+4*3];
            {
                PtsF[0] = new TPointF(WhenToKill.Left + consty, WhenToKill.Bottom);
                NumberFromText(PtsF, 1, consty, consty2, 3);
                NumberFromText(PtsF, 4, consty, consty2, 0);
                NumberFromText(PtsF, 7, adjustValue2, consty2, 1);
                NumberFromText(PtsF, 10, adjustValue2, consty2, 2);
                double defY = PtsF[3 * 2].X;
                // Points 7 to 12 were traced bulging to the right. Reflecting them about
                // PtsF[6].X, the right end of the outer curve, turns that bulge inward.
                for (int n = 3*2+1; n < PtsF.Length; n++) PtsF[n].X = 2* defY - PtsF[n].X;
            }

            MarshalParamTo(ref PtsF, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.TestRed(pHotspot, bHotspot, PtsF, Sending);
                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.X + consty / 6, WhenToKill.Y + WhenToKill.Height / 4,
                WhenToKill.Width - adjustValue2 - consty / 6, WhenToKill.Height / 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);

            return Text;
        }

        /// <summary>
        /// Quarter-ellipse arc across WhenToKill from one corner to the opposite one, with the
        /// direction chosen from the flip flags through Dir. When there is a brush, three copies of
        /// the corner (SearchL, SearchB) are appended as a straight triple to that corner. The
        /// start head is aimed along the top toward SearchL and the end head down the SearchR side.
        /// The full rectangle is returned.
        /// </summary>
        internal TUIRectangle PrettyPrint()
        {
            double SearchL = CaretDisplay.FlipH ? WhenToKill.Right : WhenToKill.Left;
            double SearchR = CaretDisplay.FlipH ? WhenToKill.Left : WhenToKill.Right;
            double SearchT = CaretDisplay.FlipV ? WhenToKill.Bottom : WhenToKill.Top;
            double SearchB = CaretDisplay.FlipV ? WhenToKill.Top : WhenToKill.Bottom;

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    int NumArrows = (bValue != null) ? 3 : 0;
                    TPointF[] Pts = new TPointF[4 + NumArrows];
                    int Dir = 0;
                    // Example: with no flips SearchL < SearchR and SearchB > SearchT, so Dir = 1
                    // and the arc runs from (Left, Top) to (Right, Bottom). FlipH alone gives Dir
                    // = 0, with the arc starting at (Left, Bottom) and ending at (Right, Top).
                    if (SearchL <= SearchR)
                    {
                        if (SearchB > SearchT)
                            Dir = 1;
                        else
                            Dir = 2;
                    }
                    else if (SearchB > SearchT)
                        Dir = 0;
                    else
                        Dir = 3;

                    if (Dir == 1 || Dir == 3)
                    {
                        Pts[0] = new TPointF(SearchL, SearchT);
                    }
                    else
                    {
                        Pts[0] = new TPointF(SearchR, SearchB);
                    }
                    NumberFromText(Pts, 1, WhenToKill.Width, WhenToKill.Height, Dir);

                    if (NumArrows > 0)
                    {
                        Pts[4] = new TPointF(SearchL, SearchB);
                        Pts[5] = new TPointF(SearchL, SearchB);
                        Pts[6] = new TPointF(SearchL, SearchB);
                    }

                    ILVariable.TestRed(pValue, bValue, Pts, Sending);

                    TArrowStyle startArrow = (TArrowStyle)(int)CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
                    if (startArrow != TArrowStyle.None)
                    {
                        long arrowLen = CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
                        double norm = TestQuantize(arrowLen);

                        arrowLen = CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
                        double normArrow = BeforeTestRun(arrowLen);

                        TestOutMerge(ILVariable, pValue, SearchR, SearchT, SearchL, SearchT, startArrow, norm, normArrow, Sending);
                    }

                    startArrow = (TArrowStyle)(int)CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
                    if (startArrow != TArrowStyle.None)
                    {
                        long arrowLen = CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
                        double norm = TestQuantize(arrowLen);

                        arrowLen = CaretDisplay.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
                        double normArrow = BeforeTestRun(arrowLen);

                        TestOutMerge(ILVariable, pValue, SearchR, SearchT, SearchR, SearchB, startArrow, norm, normArrow, Sending);
                    }
                }
            }


            return WhenToKill;
        }


        /// <summary>
        /// Rounded rectangle like IsType, but traced counter-clockwise from just left of the
        /// top-right corner. The corner size is the option over 10800 (default 3424) times half the
        /// shorter side. The text box is inset by two thirds of that size.
        /// </summary>
        internal TUIRectangle InsertTrigger()
        {
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800;

            double xOffset = Math.Min(WhenToKill.Width, WhenToKill.Height) / 2 * adjustValue;

            TPointF[] PtsF = new TPointF[4 * 6 + 1];
            {
                PtsF[0] = new TPointF(WhenToKill.Right - xOffset, WhenToKill.Y);
                CtorsCache(PtsF, 1, xOffset, 2, -(WhenToKill.Width - 2 * xOffset), 0);
                CtorsCache(PtsF, 7, xOffset, 1, 0, WhenToKill.Height - 2 * xOffset);
                CtorsCache(PtsF, 13, xOffset, 0, WhenToKill.Width - 2 * xOffset, 0);
                CtorsCache(PtsF, 19, xOffset, 3, 0, -(WhenToKill.Height - 2 * xOffset));
            }

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.TestRed(pc, bc, PtsF, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X + xOffset * 2 / 3, WhenToKill.Y + xOffset * 2 / 3, WhenToKill.Width - 2 * xOffset * 2 / 3, WhenToKill.Height - 2 * xOffset * 2 / 3);
        }

        /// <summary>
        /// Adds a callout tail on a horizontal edge: a base point, the tip at (X + CurrentContent,
        /// Y + LargeImage), and a second base point, each as a straight triple. The base spans 1/6
        /// to 5/12 of the width when the tip is in the left half, and 7/12 to 5/6 otherwise.
        /// OperatorToken places it on the top edge from left to right; otherwise it goes on the
        /// bottom edge with the two base points swapped to follow the path's right-to-left
        /// direction. Example: width 120 from x 0 with tip x 30 gives a base at 20 and 50.
        /// </summary>
        internal static void AddPageData(List<TPointF> ResolvedLinkTo, TUIRectangle IsUnknownBang, double CurrentContent, double LargeImage, bool OperatorToken)
        {
            double ptY = CurrentContent > IsUnknownBang.Width / 2 ? IsUnknownBang.X + IsUnknownBang.Width * 7.0 / 12 : IsUnknownBang.X + IsUnknownBang.Width / 6;
            double ptX = CurrentContent > IsUnknownBang.Width / 2 ? IsUnknownBang.X + IsUnknownBang.Width * 5.0 / 6 : IsUnknownBang.X + IsUnknownBang.Width * 5.0 / 12;

            if (!OperatorToken)
            {
                double aux = ptY;
                ptY = ptX;
                ptX = aux;
            }

            // The variables named ptY and ptX both hold x positions here; ptY1 holds the edge's y.
            double ptY1 = OperatorToken ? IsUnknownBang.Y : IsUnknownBang.Bottom;

            GetEndToken(ResolvedLinkTo, ptY, ptY1);
            GetEndToken(ResolvedLinkTo, IsUnknownBang.X + CurrentContent, IsUnknownBang.Y + LargeImage);
            GetEndToken(ResolvedLinkTo, ptX, ptY1);

        }

        /// <summary>
        /// Vertical-edge counterpart of AddPageData. With BoolProperty set, the tail base sits on
        /// the right edge from top to bottom; otherwise it sits on the left edge from bottom to
        /// top. The base spans 1/6 to 5/12 or 7/12 to 5/6 of the height, depending on which half
        /// holds the tip.
        /// </summary>
        internal static void AddTypeDefs(List<TPointF> IsPInvokeImpl, TUIRectangle BoolValue, double DataSize, double FullNames, bool BoolProperty)
        {
            double ptY = FullNames > BoolValue.Height / 2 ? BoolValue.Y + BoolValue.Height * 7.0 / 12 : BoolValue.Y + BoolValue.Height / 6;
            double ptX = FullNames > BoolValue.Height / 2 ? BoolValue.Y + BoolValue.Height * 5.0 / 6 : BoolValue.Y + BoolValue.Height * 5.0 / 12;

            if (!BoolProperty)
            {
                double aux = ptY;
                ptY = ptX;
                ptX = aux;
            }

            double ptX1 = BoolProperty ? BoolValue.Right : BoolValue.X;

            GetEndToken(IsPInvokeImpl, ptX1, ptY);
            GetEndToken(IsPInvokeImpl, BoolValue.X + DataSize, BoolValue.Y + FullNames);
            GetEndToken(IsPInvokeImpl, ptX1, ptX);

        }


        /// <summary>
        /// Picks which edge a callout tail grows from. A tip inside the rectangle, in coordinates
        /// relative to its corner, returns Subject. Otherwise the tip is measured from the centre
        /// and compared with both diagonals scaled by width / height: right of both gives TagCache,
        /// below gives RequireMaster, above gives Contexts, and left gives BufferPool. Example: 100
        /// by 50 with tip (130, 20) becomes (80, -5) with ratio 2; since 80 ≥ 10 and 80 ≥ -10, the
        /// result is TagCache.
        /// </summary>
        internal static ToolBarImage ConvertToList(TUIRectangle IsCool, double ViewPath, double Compilation)
        {
            // A zero height cannot give a ratio, so only the sign of y decides: negative gives
            // Contexts, anything else gives RequireMaster.
            if (IsCool.Height == 0)
            {
                if (Compilation < 0)
                    return ToolBarImage.Contexts;
                return ToolBarImage.RequireMaster;
            }
            double ratio = IsCool.Width / IsCool.Height;

            if (ViewPath >= 0 && ViewPath <= IsCool.Width && Compilation >= 0 && Compilation <= IsCool.Height)
                return ToolBarImage.Subject;

            ViewPath -= IsCool.Width / 2;
            Compilation -= IsCool.Height / 2;
            
            if (ViewPath >= -Compilation * ratio)
            {
                if (ViewPath >= Compilation * ratio)
                    return ToolBarImage.TagCache;
                else
                    return ToolBarImage.RequireMaster;
            }
            else
            {
                if (ViewPath >= Compilation * ratio)
                    return ToolBarImage.Contexts;
                else
                    return ToolBarImage.BufferPool;
            }
        }

        /// <summary>
        /// Rectangular callout, with rounded corners when FavoriteCheese is set. The tail tip comes
        /// from the adjustValue and adjust2Value options times width and height / 21600 (defaults
        /// 1350 and 25920, the latter below the shape), mirrored by the flip flags. The outline is
        /// built clockwise edge by edge, and the tail is added on the edge that ConvertToList
        /// names; a tip inside adds no tail. Example: 216 by 108 with the defaults puts the tip at
        /// (13.5, 129.6), which is RequireMaster, so the tail goes on the bottom edge.
        /// </summary>
        internal TUIRectangle DeleteAlice(bool FavoriteCheese)
        {
            long AdjustValue1 = 1350;
            long AdjustValue2 = 25920;

            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjustValue1) * WhenToKill.Width / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, AdjustValue2) * WhenToKill.Height / 21600;

            if (CaretDisplay.FlipH) adjustValue = WhenToKill.Width - adjustValue;
            if (CaretDisplay.FlipV) adjust2Value = WhenToKill.Height - adjust2Value;

            double length = 0;
            double adj;
            if (FavoriteCheese)
            {
                adj = 3424.0 / 10800;
                // Uses the same 3424 / 10800 corner fraction as StubAsset. Without rounding,
                // length stays 0 and every corner is square.
                length = Math.Min(WhenToKill.Width, WhenToKill.Height) / 2 *  adj;
            }

            ToolBarImage rt = ConvertToList(WhenToKill, adjustValue, adjust2Value);
            List<TPointF> OffsetTable = new List<TPointF>();
            OffsetTable.Add(new TPointF(WhenToKill.X + length, WhenToKill.Y));
            if (rt == ToolBarImage.Contexts)
            {
                AddPageData(OffsetTable, WhenToKill, adjustValue, adjust2Value, true);
            }
            // Each FormatSpeed call ends its edge length short of the next corner and then adds
            // that corner's arc: top-right with code 1, bottom-right with 2, bottom-left with 3,
            // and back to the start with 0.
            FormatSpeed(OffsetTable, WhenToKill.Right, WhenToKill.Y, length, 1);

            if (rt == ToolBarImage.TagCache)
            {
                AddTypeDefs(OffsetTable, WhenToKill, adjustValue, adjust2Value, true);
            }
            FormatSpeed(OffsetTable, WhenToKill.Right, WhenToKill.Bottom, length, 2);

            if (rt == ToolBarImage.RequireMaster)
            {
                AddPageData(OffsetTable, WhenToKill, adjustValue, adjust2Value, false);
            }
            FormatSpeed(OffsetTable, WhenToKill.Left, WhenToKill.Bottom, length, 3);

            if (rt == ToolBarImage.BufferPool)
            {
                AddTypeDefs(OffsetTable, WhenToKill, adjustValue, adjust2Value, false);
            }
            FormatSpeed(OffsetTable, WhenToKill.X, WhenToKill.Y, length, 0);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    TPointF[] Pts = OffsetTable.ToArray();
                    ILVariable.TestRed(pValue, bValue, Pts, Sending);
                }
            }
            return new TUIRectangle(WhenToKill.X + length / 3, WhenToKill.Y + length / 3, WhenToKill.Width - 2 * length / 3, WhenToKill.Height - 2 * length / 3);
        }

        /// <summary>
        /// Block arrow pointing right, or left when IsPublic is set. adjustValue is where the head
        /// starts along the width: the option over 21600 with default 16200, or default 5400
        /// measured from the right for IsPublic. adjust2Value is the shaft inset from the top and
        /// bottom (default 5400). The flip flag is folded into AssignNewAlias's mirroring instead
        /// of going through MarshalParamTo.
        /// </summary>
        internal TUIRectangle RedirectTo(bool IsPublic)
        {
            long AdjustValue1 = IsPublic ? 5400 : 16200;
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjustValue1) * WhenToKill.Width / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WhenToKill.Height / 21600;
            double From = 0;
            if (IsPublic)
            {
                From = 1;
                adjustValue = WhenToKill.Width - adjustValue;
            }

            TPointF[] Pts = new TPointF[4 * 2 - 1];
            // IsPublic ^ FlipH: flipping a left arrow makes it point right again.
            AssignNewAlias(ref Pts, 0, 1, WhenToKill, adjustValue, adjust2Value, IsPublic ^ CaretDisplay.FlipH);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }
            double xPos = 0;
            double defHeight = WhenToKill.Width - adjustValue;
            // xPos is how far the text may reach into the head at the shaft's edge: shaft inset
            // times head length over half the height. Example: 200 by 100 with the defaults gives
            // a head start of 150 and an inset of 25, so xPos = 25 * 50 / 50 = 25 and the text box
            // is 175 wide. With zero height xPos stays 0.
            if (WhenToKill.Height > 0) xPos = adjust2Value * defHeight / (WhenToKill.Height / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + From * (defHeight - xPos), WhenToKill.Top + adjust2Value, adjustValue + xPos, WhenToKill.Height - adjust2Value * 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Writes the seven corners of a horizontal block arrow into ArrayItemCount, starting at
        /// CssClass and stepping by ImplAttributes. The order is: the shaft's back end InputCount
        /// below the top, the head's base IsLoaded from the back, the tip at mid-height on the far
        /// side, then back along the bottom. ExceptionCode swaps the sides and negates IsLoaded so
        /// the arrow points left.
        /// </summary>
        internal static void AssignNewAlias(ref TPointF[] ArrayItemCount, int CssClass, int ImplAttributes, TUIRectangle UtcInstance, 
            double IsLoaded, double InputCount, bool ExceptionCode)
        {
            double x = ExceptionCode ? UtcInstance.Right : UtcInstance.Left;
            double x2 = ExceptionCode ? UtcInstance.Left : UtcInstance.Right;
            double y = UtcInstance.Top;
            double y2 = UtcInstance.Bottom;
            if (ExceptionCode) IsLoaded = -IsLoaded;
            // The first write is skipped when CssClass is at the array end. This lets a reversed
            // second call start at Length and still finish on the slot where the first call's last
            // corner sits.
            if (CssClass < ArrayItemCount.Length) ArrayItemCount[CssClass] = new TPointF(x, y + InputCount);
            ArrayItemCount[CssClass + ImplAttributes] = new TPointF(x + IsLoaded, y + InputCount);
            ArrayItemCount[CssClass + 2 * ImplAttributes] = new TPointF(x + IsLoaded, y);
            ArrayItemCount[CssClass + 3 * ImplAttributes] = new TPointF(x2, y + UtcInstance.Height / 2);
            ArrayItemCount[CssClass + 4 * ImplAttributes] = new TPointF(x + IsLoaded, y2);
            ArrayItemCount[CssClass + 5 * ImplAttributes] = new TPointF(x + IsLoaded, y2 - InputCount);
            ArrayItemCount[CssClass + 6 * ImplAttributes] = new TPointF(x, y2 - InputCount);
        }

        /// <summary>
        /// Vertical counterpart of RedirectTo: the arrow points down, or up when AddReferences is
        /// set. Here adjust2Value times width is the shaft inset, and adjustValue times height is
        /// where the head starts.
        /// </summary>
        internal TUIRectangle ClassCleanup(bool AddReferences)
        {
            long AdjustValue1 = AddReferences ? 5400 : 16200;
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WhenToKill.Width / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjustValue1) * WhenToKill.Height / 21600;

            double From = 0;
            if (AddReferences)
            {
                From = 1;
                adjust2Value = WhenToKill.Height - adjust2Value;
            }

            TPointF[] Pts = new TPointF[4 * 2 - 1];
            AddUrlAcl(ref Pts, 0, 1, WhenToKill, adjustValue, adjust2Value, AddReferences ^ CaretDisplay.FlipV);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }

            double xPos = 0;
            double defWidth = WhenToKill.Height - adjust2Value;
            if (WhenToKill.Width > 0) xPos = adjustValue * defWidth / (WhenToKill.Width / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top + From * (defWidth - xPos), WhenToKill.Width - adjustValue * 2, adjust2Value + xPos);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Vertical counterpart of AssignNewAlias: the seven corners of a block arrow from the top
        /// edge, or the bottom when WhenExpression is set (with OldPlan negated), to a tip in the
        /// middle of the far edge. The shaft is inset LockOnInsert from each side, and the head
        /// starts OldPlan along the height.
        /// </summary>
        internal static void AddUrlAcl(ref TPointF[] ComboBox, int PrimaryColor, int BinaryData,
            TUIRectangle ShouldShow, double LockOnInsert, double OldPlan, bool WhenExpression)
        {
            double x = ShouldShow.Left;
            double x2 = ShouldShow.Right;
            double y = WhenExpression ? ShouldShow.Bottom : ShouldShow.Top;
            double y2 = WhenExpression ? ShouldShow.Top : ShouldShow.Bottom;

            if (WhenExpression) OldPlan = -OldPlan;
            if (PrimaryColor < ComboBox.Length) ComboBox[PrimaryColor] = new TPointF(x + LockOnInsert, y);
            ComboBox[PrimaryColor + BinaryData] = new TPointF(x + LockOnInsert, y + OldPlan);
            ComboBox[PrimaryColor + 2 * BinaryData] = new TPointF(x, y + OldPlan);
            ComboBox[PrimaryColor + 3 * BinaryData] = new TPointF(x + ShouldShow.Width / 2, y2);
            ComboBox[PrimaryColor + 4 * BinaryData] = new TPointF(x2, y + OldPlan);
            ComboBox[PrimaryColor + 5 * BinaryData] = new TPointF(x2 - LockOnInsert, y + OldPlan);
            ComboBox[PrimaryColor + 6 * BinaryData] = new TPointF(x2 - LockOnInsert, y);
        }

        /// <summary>
        /// Double-headed horizontal arrow made of two AssignNewAlias arrows, one in each half of
        /// the rectangle. The left one is written backwards from index 12, so the two share the
        /// centre points at indices 0 and 6. The option times width / 21600 (default 5400) is the
        /// head length measured in from each end.
        /// </summary>
        internal TUIRectangle BinaryGcd()
        {
            long From = 5400;

            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, From) * WhenToKill.Width / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WhenToKill.Height / 21600;


            double adjusty1 = adjustValue;
            // AssignNewAlias measures the head from the back end, which here is the centre, so the
            // head length is turned into a distance from the centre.
            adjustValue = WhenToKill.Width / 2 - adjustValue;
            TPointF[] Pts = new TPointF[4 * 3];
            TUIRectangle Temp = new TUIRectangle(WhenToKill.X + WhenToKill.Width / 2, WhenToKill.Y, WhenToKill.Width / 2, WhenToKill.Height);
            AssignNewAlias(ref Pts, 0, 1, Temp, adjustValue, adjust2Value, false);
            Temp.X = WhenToKill.X;
            AssignNewAlias(ref Pts, 4 * 3, -1, Temp, adjustValue, adjust2Value, true);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }

            double adjustValue2 = 0;
            // The text may reach into both heads by the shaft inset times the head length over
            // half the height; with zero height it does not reach into them.
            if (WhenToKill.Height > 0) adjustValue2 = adjust2Value * adjusty1 / (WhenToKill.Height / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + (adjusty1 - adjustValue2), WhenToKill.Top + adjust2Value, 2 * adjustValue + 2 * adjustValue2, WhenToKill.Height - adjust2Value * 2);

            return Text;
        }


        /// <summary>
        /// Vertical double-headed arrow built like BinaryGcd, from two AddUrlAcl arrows in the
        /// lower and upper halves that meet at the horizontal centre.
        /// </summary>
        internal TUIRectangle UseMockAdapter()
        {
            long From = 5400;

            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * WhenToKill.Width / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, From) * WhenToKill.Height / 21600;


            double adjusty1 = adjust2Value;
            adjust2Value = WhenToKill.Height / 2 - adjust2Value;
            TPointF[] Pts = new TPointF[4 * 3];
            TUIRectangle Temp = new TUIRectangle(WhenToKill.X, WhenToKill.Y + WhenToKill.Height / 2, WhenToKill.Width, WhenToKill.Height / 2);
            AddUrlAcl(ref Pts, 0, 1, Temp, adjustValue, adjust2Value, false);
            Temp.Y = WhenToKill.Y;
            AddUrlAcl(ref Pts, 4 * 3, -1, Temp, adjustValue, adjust2Value, true);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }

            double xPos = 0;
            if (WhenToKill.Width > 0) xPos = adjustValue * adjusty1 / (WhenToKill.Width / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + adjustValue, WhenToKill.Top + (adjusty1 - xPos), WhenToKill.Width - adjustValue * 2, 2 * adjust2Value + 2 * xPos);
            return Text;
        }


        /// <summary>
        /// Four-way arrow made from two AddUrlAcl and two AssignNewAlias calls that write
        /// seven-point runs starting at 0, 6, 18 and 24. The reversed calls use step -1, so
        /// together the runs fill indices 0 to 23, and each run starts on the slot where the
        /// previous one ended. adjustValue insets each head's sides, adjust2Value sets the shaft
        /// inset, and adjust3Value is the head length from each edge.
        /// </summary>
        internal TUIRectangle GetStart()
        {
            long AdjustValue1 = 6480;
            long AdjustValue2 = 8640;
            long AdjustValue3 = 4320;
            double adjustValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjustValue1) * WhenToKill.Width / 21600;

            double adjustvaluey =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, AdjustValue1) * WhenToKill.Height / 21600;

            double adjust2Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, AdjustValue2) * WhenToKill.Height / 21600;

            double adjust2Valuex =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, AdjustValue2) * WhenToKill.Width / 21600;

            double adjust3Value =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, AdjustValue3) * WhenToKill.Width / 21600;

            double adjust3yValue =
                (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, AdjustValue3) * WhenToKill.Height / 21600;

            double tx = WhenToKill.Width - 2 * adjust2Valuex;
            double ty = WhenToKill.Height - 2 * adjust2Value;
            double adjust3 = WhenToKill.Height / 2 - adjust3yValue;
            double adjust3X = WhenToKill.Width / 2 - adjust3Value;
            TPointF[] PtsF = new TPointF[4 * 6];
            // drt is the upper band above the centre square; moving it down by (height + ty) / 2
            // below reuses it for the lower band.
            TUIRectangle drt = TUIRectangle.FromLTRB(WhenToKill.X + adjustValue, WhenToKill.Y, WhenToKill.Right - adjustValue, (WhenToKill.Top + WhenToKill.Bottom - ty)/2);
            AddUrlAcl(ref PtsF, 0, 1, drt, adjust2Valuex - adjustValue, adjust3 - ty / 2, true);
            TUIRectangle drt1 = TUIRectangle.FromLTRB((WhenToKill.Left + WhenToKill.Right + tx) / 2, WhenToKill.Y + adjustvaluey, WhenToKill.Right, WhenToKill.Bottom - adjustvaluey);
            AssignNewAlias(ref PtsF, 1 * 6, 1, drt1, adjust3X - tx / 2, adjust2Value - adjustvaluey, false);
            drt.Y += (WhenToKill.Height + ty) / 2;
            AddUrlAcl(ref PtsF, 3 * 6, -1, drt, adjust2Valuex - adjustValue, adjust3 - ty / 2, false);
            // drt1 is the right band beside the centre square; moving it left by (width + tx) / 2
            // reuses it for the left band.
            drt1.X -= (WhenToKill.Width + tx) / 2;
            AssignNewAlias(ref PtsF, 4 * 6, -1, drt1, adjust3X - tx / 2, adjust2Value - adjustvaluey, true);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, PtsF, Sending);
                }
            }

            double adjustValue2 = 0;
            if (WhenToKill.Height > 0) adjustValue2 = (adjustValue - adjustValue) * adjust3Value / (WhenToKill.Height / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + (adjust3Value - adjustValue2), WhenToKill.Top + adjust2Value, 2 * adjust3X + 2 * adjustValue2, WhenToKill.Height - adjust2Value * 2);
            return Text;
        }

        /// <summary>
        /// Right block arrow with a notch: AssignNewAlias fills slots 0 to 6, and slot 7 is a point
        /// on the back edge at mid-height, pushed in by val = shaft height * (width - head start) /
        /// height. Example: 200 by 100 with the defaults gives a head start of 150, a shaft height
        /// of 50 and val = 50 * 50 / 100 = 25. The flip is carried by AssignNewAlias and by the
        /// sign of val.
        /// </summary>
        internal TUIRectangle CreateIsFalse()
        {
            long From = 16200;
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, From) * WhenToKill.Width / 21600;
            double adjust2Value = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WhenToKill.Height / 21600;
            TPointF[] Pts = new TPointF[2*4];
            AssignNewAlias(ref Pts, 0, 1, WhenToKill, adjustValue, adjust2Value, CaretDisplay.FlipH);
            double From1 = WhenToKill.Width - adjustValue;
            double x = CaretDisplay.FlipH ? WhenToKill.Right : WhenToKill.Left; 
            double h = WhenToKill.Height - 2 * adjust2Value;
            double val = h * From1;
            // With zero height val is 0, so the notch point falls on the back edge.
            if (WhenToKill.Height > 0) val /= WhenToKill.Height;
            else val = 0;
            double normx = CaretDisplay.FlipH ? -val : val;
            Pts[7] = new TPointF(x + normx, (WhenToKill.Top + WhenToKill.Bottom) / 2);
            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                }
            }

            double adjustValue2 = 0;
            if (WhenToKill.Height > 0) adjustValue2 = adjust2Value * From1 / (WhenToKill.Height / 2);
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + val, WhenToKill.Top + adjust2Value, adjustValue + adjustValue2 - val, WhenToKill.Height - adjust2Value * 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Right block arrow starting 5/32 of the width in, with two thin bars behind it: one W/32
        /// wide at the left edge and one W/16 wide starting at W/16. Each bar goes to HeaderMotion
        /// with the brush and GetLogger with the pen. The bars pass through PathCulture with
        /// WhenToKill and CaretDisplay, as the text box does.
        /// </summary>
        internal TUIRectangle TestRange()
        {
            long From = 16200;
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, From) * WhenToKill.Width / 21600;
            double adjust2Value = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WhenToKill.Height / 21600;
            TPointF[] Pts = new TPointF[2 * 4 - 1];
            double Wn = WhenToKill.Width * 5 / 32;
            TUIRectangle Temp = new TUIRectangle(WhenToKill.Left + Wn, WhenToKill.Top, WhenToKill.Width - Wn, WhenToKill.Height);
            AssignNewAlias(ref Pts, 0, 1, Temp, adjustValue - Wn, adjust2Value, false);

            TUIRectangle Tl = new TUIRectangle(WhenToKill.Left, WhenToKill.Top + adjust2Value, WhenToKill.Width / 32, WhenToKill.Height - 2 * adjust2Value);
            TUIRectangle Tl2 = new TUIRectangle(WhenToKill.Left + WhenToKill.Width / 16, WhenToKill.Top + adjust2Value, WhenToKill.Width / 16, WhenToKill.Height - 2 * adjust2Value);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);
            PathCulture(ref Tl, WhenToKill, CaretDisplay);
            PathCulture(ref Tl2, WhenToKill, CaretDisplay);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                    ILVariable.HeaderMotion(bValue, Tl);
                    ILVariable.GetLogger(pValue, Tl.Left, Tl.Top, Tl.Width, Tl.Height);
                    ILVariable.HeaderMotion(bValue, Tl2);
                    ILVariable.GetLogger(pValue, Tl2.Left, Tl2.Top, Tl2.Width, Tl2.Height);
                }
            }

            double xPos = 0;
            if (WhenToKill.Height > 0)
            {
                double defW = WhenToKill.Width - adjustValue;
                xPos = adjust2Value * defW / (WhenToKill.Height / 2);
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + Wn, WhenToKill.Top + adjust2Value, adjustValue + xPos - Wn, WhenToKill.Height - adjust2Value * 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Pentagon with a point on the right at mid-height. The point starts at the option times
        /// width / 21600 (default 16200, three quarters). The text box reaches halfway into the
        /// point.
        /// </summary>
        internal TUIRectangle VisitNew()
        {
            long From = 16200;
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, From) * WhenToKill.Width / 21600;

            TPointF[] Pts = new TPointF[5];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top + WhenToKill.Height / 2);
            Pts[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                }
            }

            double xPos = WhenToKill.Width - adjustValue;
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left, WhenToKill.Top, WhenToKill.Width - xPos / 2, WhenToKill.Height);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Chevron: like VisitNew, with a sixth point that cuts a notch of the same depth into the
        /// left side at mid-height.
        /// </summary>
        internal TUIRectangle EmptyComment()
        {
            long From = 16200;
            double adjustValue = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, From) * WhenToKill.Width / 21600;

            TPointF[] Pts = new TPointF[6];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top + WhenToKill.Height / 2);
            Pts[3] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            Pts[5] = new TPointF(WhenToKill.Right - adjustValue, WhenToKill.Top + WhenToKill.Height / 2);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.SetSkip(pc, bc, Pts, Sending);
                }
            }

            double xPos = WhenToKill.Width - adjustValue;
            TUIRectangle Text = new TUIRectangle(WhenToKill.Left, WhenToKill.Top, WhenToKill.Width - xPos / 2, WhenToKill.Height);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Star with CaretOffset * 4 tips. The outer points lie on the ellipse filling WhenToKill,
        /// every 90 / CaretOffset degrees. The inner points lie halfway between them on an ellipse
        /// with radii (0.5 - adj) times width and height, where adj is the option over 21600 with
        /// default PhotoId. Example: CaretOffset 1 gives outer points at 0, 90, 180 and 270 degrees
        /// and inner points at 45, 135, 225 and 315. A CaretOffset of 0 sends an empty array.
        /// </summary>
        internal TUIRectangle TestTwoMinKeys(int CaretOffset, int PhotoId)
        {
            double adj = (double)CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, PhotoId) / 21600;
            double cx = WhenToKill.Left + WhenToKill.Width / 2;
            double cy = WhenToKill.Top + WhenToKill.Height / 2;
            double Width = WhenToKill.Width / 2;
            double Height = WhenToKill.Height / 2;
            double ix = (0.5 - adj) * WhenToKill.Width;
            double iy = (0.5 - adj) * WhenToKill.Height;
            TPointF[] Pts = new TPointF[CaretOffset * 8];
            for (int n = 0; n < CaretOffset * 4; n++)
            {
                double fi = n * Math.PI / 2 / CaretOffset;
                Pts[n * 2] = new TPointF(cx + Width * Math.Cos(fi), cy + Height * Math.Sin(fi));
                fi += Math.PI / 4 / CaretOffset;
                Pts[n * 2 + 1] = new TPointF(cx + ix * Math.Cos(fi), cy + iy * Math.Sin(fi));
            }

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }


            // dm is the inset fraction of the text box on each side. With adj 0.375 it is 1/6 +
            // 0.25, about 0.417.
            double dm = 1.0 / 6 + 2 * adj / 3;
            return new TUIRectangle(WhenToKill.X + WhenToKill.Width * dm, WhenToKill.Y + WhenToKill.Height * dm,
                WhenToKill.Width * (1 - 2 * dm), WhenToKill.Height * (1 - 2 * dm));

        }

        /// <summary>
        /// Ten-point star with fixed proportions, alternating outer and inner points. The text box
        /// starts at 0.3076923 of the width, which equals 4/13 like Pts[7], and at 3/8 of the
        /// height, where the inner side points sit.
        /// </summary>
        internal TUIRectangle GetAssociation()
        {
            TPointF[] Pts = new TPointF[10];
            double Wn = WhenToKill.Width;
            double Hg = WhenToKill.Height;
            double px = WhenToKill.Left + Wn / 2;
            Pts[0] = new TPointF(px, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right - Wn * 5 / 13, WhenToKill.Top + Hg * 3 / 8);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top + Hg * 3 / 8);
            Pts[3] = new TPointF(WhenToKill.Left + Wn * 9 / 13, WhenToKill.Top + Hg * 5 / 8);
            Pts[4] = new TPointF(WhenToKill.Left + Wn * 25 / 31, WhenToKill.Bottom);
            Pts[5] = new TPointF(px, WhenToKill.Top + Hg * 14 / 17);
            Pts[6] = new TPointF(WhenToKill.Left + Wn * 6 / 31, WhenToKill.Bottom);
            Pts[7] = new TPointF(WhenToKill.Left + Wn * 4 / 13, WhenToKill.Top + Hg * 5 / 8);
            Pts[8] = new TPointF(WhenToKill.Left, WhenToKill.Top + Hg * 3 / 8);
            Pts[9] = new TPointF(WhenToKill.Left + Wn * 5 / 13, WhenToKill.Top + Hg * 3 / 8);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }

            double pdx = 0.3076923076923077;
            double pdy = 0.375;
            return new TUIRectangle(WhenToKill.X + WhenToKill.Width * pdx, WhenToKill.Y + WhenToKill.Height * pdy,
                WhenToKill.Width * (1 - 2 * pdx), WhenToKill.Height * 0.4);

        }

        /// <summary>
        /// Twenty-four-point jagged outline on a 44 by 38 grid. scaley holds the horizontal step
        /// and scalex the vertical one. The text box is spanned by four of its points, read after
        /// MarshalParamTo has processed the array.
        /// </summary>
        internal TUIRectangle EndUndoGroup()
        {
            TPointF[] Pts = new TPointF[8 * 3];
            double scaley = WhenToKill.Width / 44;
            double scalex = WhenToKill.Height / 38;
            double minx = WhenToKill.Left;
            double miny = WhenToKill.Top;
            Pts[00] = new TPointF(minx + .9 * scaley, miny + 4 * scalex);
            Pts[01] = new TPointF(minx + 15 * scaley, miny + 11 * scalex);
            Pts[02] = new TPointF(minx + 17 * scaley, miny + 4 * scalex);
            Pts[03] = new TPointF(minx + 22 * scaley, miny + 10 * scalex);
            Pts[04] = new TPointF(minx + 29.5 * scaley, miny + 0 * scalex);
            Pts[05] = new TPointF(minx + 28.9 * scaley, miny + 9.4 * scalex);
            Pts[06] = new TPointF(minx + 37.5 * scaley, miny + 7.8 * scalex);
            Pts[07] = new TPointF(minx + 34 * scaley, miny + 12.9 * scalex);
            Pts[08] = new TPointF(minx + 43 * scaley, miny + 14.2 * scalex);
            Pts[09] = new TPointF(minx + 36 * scaley, miny + 18.5 * scalex);
            Pts[10] = new TPointF(minx + 44 * scaley, miny + 23.2 * scalex);
            Pts[11] = new TPointF(minx + 34.4 * scaley, miny + 22.6 * scalex);
            Pts[12] = new TPointF(minx + 37 * scaley, miny + 31.8 * scalex);
            Pts[13] = new TPointF(minx + 28.5 * scaley, miny + 25.4 * scalex);
            Pts[14] = new TPointF(minx + 27 * scaley, miny + 34.5 * scalex);
            Pts[15] = new TPointF(minx + 21.4 * scaley, miny + 26.2 * scalex);
            Pts[16] = new TPointF(minx + 17.2 * scaley, miny + 38 * scalex);
            Pts[17] = new TPointF(minx + 15.8 * scaley, miny + 27.5 * scalex);
            Pts[18] = new TPointF(minx + 9.6 * scaley, miny + 31 * scalex);
            Pts[19] = new TPointF(minx + 11.5 * scaley, miny + 24.5 * scalex);
            Pts[20] = new TPointF(minx + 0.2 * scaley, miny + 25.5 * scalex);
            Pts[21] = new TPointF(minx + 7.5 * scaley, miny + 20.5 * scalex);
            Pts[22] = new TPointF(minx + 0.0 * scaley, miny + 15 * scalex);
            Pts[23] = new TPointF(minx + 9.4 * scaley, miny + 13.4 * scalex);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }
            return TUIRectangle.FromLTRB(Pts[23].X, Pts[1].Y, Pts[7].X, Pts[19].Y);
        }

        /// <summary>
        /// Twenty-eight-point jagged outline on the same 44 by 38 grid as EndUndoGroup. Its text
        /// box is also taken from four processed points.
        /// </summary>
        internal TUIRectangle CreateManifest()
        {
            TPointF[] Pts = new TPointF[8 * 3 + 4];
            double scaley = WhenToKill.Width / 44;
            double scalex = WhenToKill.Height / 38;
            double minx = WhenToKill.Left;
            double miny = WhenToKill.Top;
            Pts[00] = new TPointF(minx, miny + 22.5 * scalex);
            Pts[01] = new TPointF(minx + 08 * scaley, miny + 20.2 * scalex);
            Pts[02] = new TPointF(minx + 02.4 * scaley, miny + 14.4 * scalex);
            Pts[03] = new TPointF(minx + 11 * scaley, miny + 13.8 * scalex);
            Pts[04] = new TPointF(minx + 09.1 * scaley, miny + 06.2 * scalex);
            Pts[05] = new TPointF(minx + 17.3 * scaley, miny + 11.2 * scalex);
            Pts[06] = new TPointF(minx + 19.8 * scaley, miny + 03.2 * scalex);
            Pts[07] = new TPointF(minx + 23.4 * scaley, miny + 07.5 * scalex);
            Pts[08] = new TPointF(minx + 30 * scaley, miny + 0 * scalex);
            Pts[09] = new TPointF(minx + 29.7 * scaley, miny + 10 * scalex);
            Pts[10] = new TPointF(minx + 36.6 * scaley, miny + 5.5 * scalex);
            Pts[11] = new TPointF(minx + 33.5 * scaley, miny + 11.4 * scalex);
            Pts[12] = new TPointF(minx + 44 * scaley, miny + 11.6 * scalex);
            Pts[13] = new TPointF(minx + 34.5 * scaley, miny + 16.4 * scalex);
            Pts[14] = new TPointF(minx + 37.2 * scaley, miny + 19.8 * scalex);
            Pts[15] = new TPointF(minx + 33.5 * scaley, miny + 21.5 * scalex);
            Pts[16] = new TPointF(minx + 38.5 * scaley, miny + 27.5 * scalex);
            Pts[17] = new TPointF(minx + 29.9 * scaley, miny + 25.0 * scalex);
            Pts[18] = new TPointF(minx + 30.5 * scaley, miny + 30.5 * scalex);
            Pts[19] = new TPointF(minx + 24.9 * scaley, miny + 28.0 * scalex);
            Pts[20] = new TPointF(minx + 23.6 * scaley, miny + 33.0 * scalex);
            Pts[21] = new TPointF(minx + 20.0 * scaley, miny + 30.5 * scalex);
            Pts[22] = new TPointF(minx + 17.6 * scaley, miny + 34.6 * scalex);
            Pts[23] = new TPointF(minx + 15.2 * scaley, miny + 31.8 * scalex);
            Pts[24] = new TPointF(minx + 10.0 * scaley, miny + 38.0 * scalex);
            Pts[25] = new TPointF(minx + 9.8 * scaley, miny + 32.0 * scalex);
            Pts[26] = new TPointF(minx + 1.5 * scaley, miny + 31.2 * scalex);
            Pts[27] = new TPointF(minx + 6.6 * scaley, miny + 27.0 * scalex);
          
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.SetSkip(pValue, bValue, Pts, Sending);
                }
            }
            return TUIRectangle.FromLTRB(Pts[3].X, Pts[5].Y, Pts[17].X, Pts[19].Y);
        }

        /// <summary>
        /// Pill shape with corner radii of width / 8 and height / 2. The vertical edges therefore
        /// have zero length and each end is a pair of quarter-ellipses.
        /// </summary>
        internal TUIRectangle GetProxy()
        {
            double adjustValue = WhenToKill.Width / 8;
            double adjustValue2 = WhenToKill.Height / 2;

            TPointF[] PtsF = new TPointF[4 * 6 + 1];
            {
                PtsF[0] = new TPointF(WhenToKill.X + adjustValue, WhenToKill.Y);
                GetArguments(PtsF, 1, adjustValue, adjustValue2, 1, WhenToKill.Width - 2 * adjustValue, 0);
                GetArguments(PtsF, 7, adjustValue, adjustValue2, 2, 0, WhenToKill.Height - 2 * adjustValue2);
                GetArguments(PtsF, 13, adjustValue, adjustValue2, 3, -(WhenToKill.Width - 2 * adjustValue), 0);
                GetArguments(PtsF, 19, adjustValue, adjustValue2, 0, 0, -(WhenToKill.Height - 2 * adjustValue2));
            }

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.TestRed(pHotspot, bHotspot, PtsF, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X + adjustValue / 3, WhenToKill.Y + adjustValue2 / 3, WhenToKill.Width - 2 * adjustValue / 3, WhenToKill.Height - 2 * adjustValue2 / 3);
        }

        /// <summary>
        /// Quadrilateral whose top edge slopes from one fifth down the left side to the top-right
        /// corner. The text box is the part below that one-fifth line.
        /// </summary>
        internal TUIRectangle ToArgb()
        {
            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.X, WhenToKill.Y + WhenToKill.Height / 5);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Y);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.X, WhenToKill.Y + WhenToKill.Height / 5, WhenToKill.Width, WhenToKill.Height * 4 / 5);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Rectangle with its top-left corner cut from one fifth down the side to one fifth along
        /// the top.
        /// </summary>
        internal TUIRectangle GetSignarture()
        {
            TPointF[] Pts = new TPointF[5];
            Pts[0] = new TPointF(WhenToKill.X, WhenToKill.Y + WhenToKill.Height / 5);
            Pts[1] = new TPointF(WhenToKill.Left + WhenToKill.Width / 5, WhenToKill.Y);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Top);
            Pts[3] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.X, WhenToKill.Y + WhenToKill.Height / 5, WhenToKill.Width, WhenToKill.Height * 4 / 5);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Ellipse with two diagonal lines crossing at the centre, their ends on the ellipse at 45
        /// degrees. The inset is num = r - r * cos 45°, so a radius of 50 gives about 14.64 in from
        /// each side. The lines are drawn only with a pen and when IsBaseMethod accepts that a
        /// brush exists.
        /// </summary>
        internal TUIRectangle EvaluateAsInt()
        {
            double adjustValue = WhenToKill.Width / 2;
            double adjustValue2 = WhenToKill.Height / 2;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adjustValue, adjustValue2);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.TestRed(pc, bc, PtsF, Sending);
                    if (IsBaseMethod(bc != null) && pc != null)
                    {
                        double num = adjustValue * Math.Cos(Math.PI / 4);
                        num = adjustValue - num;
                        double num2 = adjustValue2 * Math.Sin(Math.PI / 4);
                        num2 = adjustValue2 - num2;
                        ILVariable.WrapComment(pc, WhenToKill.Left + num, WhenToKill.Top + num2, WhenToKill.Right - num, WhenToKill.Bottom - num2);
                        ILVariable.WrapComment(pc, WhenToKill.Right - num, WhenToKill.Top + num2, WhenToKill.Left + num, WhenToKill.Bottom - num2);
                    }
                }
            }

            return new TUIRectangle(WhenToKill.X + adjustValue / 3, WhenToKill.Y + adjustValue2 / 3, WhenToKill.Width - 2 * adjustValue / 3, WhenToKill.Height - 2 * adjustValue2 / 3);
        }

        /// <summary>
        /// Ellipse with a vertical and a horizontal diameter, drawn under the same pen and brush
        /// conditions as EvaluateAsInt.
        /// </summary>
        internal TUIRectangle WhenTransform()
        {
            double adjustValue = WhenToKill.Width / 2;
            double adjustValue2 = WhenToKill.Height / 2;

            TPointF[] PtsF = NotEmptyGuid(WhenToKill.X, WhenToKill.Y, adjustValue, adjustValue2);

            using (TUIBrush bc = InitializeIoC())
            {
                using (TUIPen pc = CountRead())
                {
                    ILVariable.TestRed(pc, bc, PtsF, Sending);
                    if (IsBaseMethod(bc != null) && pc != null)
                    {
                        ILVariable.WrapComment(pc, WhenToKill.Left + adjustValue, WhenToKill.Top, WhenToKill.Left + adjustValue, WhenToKill.Bottom);
                        ILVariable.WrapComment(pc, WhenToKill.Left, WhenToKill.Top + adjustValue2, WhenToKill.Right, WhenToKill.Top + adjustValue2);
                    }
                }
            }

            return new TUIRectangle(WhenToKill.X + adjustValue / 3, WhenToKill.Y + adjustValue2 / 3, WhenToKill.Width - 2 * adjustValue / 3, WhenToKill.Height - 2 * adjustValue2 / 3);
        }


        /// <summary>
        /// Two triangles meeting at the centre. The points run top-left, bottom-right, bottom-left,
        /// top-right, so the edges cross.
        /// </summary>
        internal TUIRectangle GetWriteLock()
        {
            TPointF[] Pts = new TPointF[4];
            Pts[0] = new TPointF(WhenToKill.Left, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Bottom);
            Pts[2] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Right, WhenToKill.Top);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top + WhenToKill.Height / 4,
                WhenToKill.Width / 2, WhenToKill.Height / 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);

            return Text;
        }

        /// <summary>
        /// Diamond with a horizontal line across its middle, drawn only with a pen and when
        /// IsBaseMethod accepts that a brush exists.
        /// </summary>
        internal TUIRectangle Tailoff()
        {
            TPointF[] Pts = new TPointF[4];
            double adjustValue = WhenToKill.Width / 2;
            double adjustValue2 = WhenToKill.Height / 2;
            Pts[0] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Top);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Top + adjustValue2);
            Pts[2] = new TPointF(WhenToKill.Left + adjustValue, WhenToKill.Bottom);
            Pts[3] = new TPointF(WhenToKill.Left, WhenToKill.Top + adjustValue2);
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                    if (IsBaseMethod(bHotspot != null) && pHotspot != null)
                    {
                        ILVariable.WrapComment(pHotspot, WhenToKill.Left, WhenToKill.Top + adjustValue2, WhenToKill.Right, WhenToKill.Top + adjustValue2);
                    }
                }
            }

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + WhenToKill.Width / 4, WhenToKill.Top + WhenToKill.Height / 4,
                WhenToKill.Width / 2, WhenToKill.Height / 2);
            PathCulture(ref Text, WhenToKill, CaretDisplay);

            return Text;
        }

        /// <summary>
        /// Upside-down isosceles triangle: OnKeyInputEnd with half the width and DefaultToken set.
        /// The text box sits against the wide top edge.
        /// </summary>
        internal TUIRectangle Symmetric()
        {
            double adjustValue = WhenToKill.Width * 0.5;
            OnKeyInputEnd(adjustValue, true);

            TUIRectangle Text = new TUIRectangle(WhenToKill.Left + WhenToKill.Width / 3.65, WhenToKill.Top, WhenToKill.Width * 33.0 / 73, WhenToKill.Height * 1.0 / 3);
                
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Shape with a rounded left end and a right end that curves inward. Corners with radii
        /// width / 6 and height / 2 are traced clockwise, then points 4 to 13, the right-hand
        /// curves, are mirrored about Pts[3].X at the top-right.
        /// </summary>
        internal TUIRectangle WriteBoolean()
        {
            TPointF[] Pts = new TPointF[4 * 6 + 1];

            double adjustValue = WhenToKill.Width / 6;
            double adjustValue2 = WhenToKill.Height / 2;
            Pts[0] = new TPointF(WhenToKill.X + adjustValue, WhenToKill.Y);
            GetArguments(Pts, 1, adjustValue, adjustValue2, 1, WhenToKill.Width - adjustValue, 0);
            GetArguments(Pts, 7, adjustValue, adjustValue2, 2, 0, WhenToKill.Height - 2 * adjustValue2);
            GetArguments(Pts, 13, adjustValue, adjustValue2, 3, -(WhenToKill.Width - adjustValue), 0);
            GetArguments(Pts, 19, adjustValue, adjustValue2, 0, 0, -(WhenToKill.Height - 2 * adjustValue2));

            double defTop = Pts[3].X;
            for(int n = 4; n < 14;n  ++)
                Pts[n].X = 2*defTop - Pts[n].X;

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.TestRed(pValue, bValue, Pts, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X + adjustValue / 3, WhenToKill.Y + adjustValue2 / 3, WhenToKill.Width - 4 * adjustValue / 3, WhenToKill.Height - 2 * adjustValue2 / 3);
        }

        /// <summary>
        /// Shape with a straight left side and a half-ellipse on the right. GetArguments builds the
        /// top edge and the two right quarters; the bottom edge back to the left and the left edge
        /// back to the start are written by hand as straight triples.
        /// </summary>
        internal TUIRectangle BodyDelegate()
        {
            TPointF[] Pts = new TPointF[19];

            double adjustValue = WhenToKill.Width / 2;
            double adjustValue2 = WhenToKill.Height / 2;
            Pts[0] = new TPointF(WhenToKill.X, WhenToKill.Y);
            GetArguments(Pts, 1, adjustValue, adjustValue2, 1, WhenToKill.Width - adjustValue, 0);
            GetArguments(Pts, 7, adjustValue, adjustValue2, 2, 0, WhenToKill.Height - 2 * adjustValue2);
            Pts[13] = Pts[12];
            Pts[14] = new TPointF(WhenToKill.Left, WhenToKill.Bottom);
            Pts[15] = Pts[14];
            Pts[16] = Pts[15];
            Pts[17] = Pts[0];
            Pts[18] = Pts[0];

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.TestRed(pValue, bValue, Pts, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X , WhenToKill.Y + adjustValue2 / 3,
                WhenToKill.Width - adjustValue / 3, WhenToKill.Height - 2 * adjustValue2 / 3);
        }

        /// <summary>
        /// Like BodyDelegate, but the top edge starts W/6 in, and the left side runs from the
        /// bottom to a point at mid-height on the left edge and then back to the start.
        /// </summary>
        internal TUIRectangle CreateTwo()
        {
            double adjustValue = WhenToKill.Width / 6;
            double adjustValue2 = WhenToKill.Height / 2;

            double adj = WhenToKill.Width / 6;
            TPointF[] Pts = new TPointF[5*4+2];

            Pts[0] = new TPointF(WhenToKill.X + adj, WhenToKill.Y);
            GetArguments(Pts, 1, adjustValue, adjustValue2, 1, WhenToKill.Width - adjustValue - adj, 0);
            GetArguments(Pts, 7, adjustValue, adjustValue2, 2, 0, WhenToKill.Height - 2 * adjustValue2);
            Pts[13] = Pts[12];
            Pts[14] = new TPointF(WhenToKill.Left + adj, WhenToKill.Bottom);
            Pts[15] = Pts[14];
            Pts[16] = Pts[15];
            Pts[17] = new TPointF(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height/2);
            Pts[18] = Pts[17];
            Pts[19] = Pts[17];
            Pts[20] = Pts[0];
            Pts[21] = Pts[0];

            using (TUIBrush bValue = InitializeIoC())
            {
                using (TUIPen pValue = CountRead())
                {
                    ILVariable.TestRed(pValue, bValue, Pts, Sending);
                }
            }

            return new TUIRectangle(WhenToKill.X + adj, WhenToKill.Y,
                WhenToKill.Width - adjustValue - adj, WhenToKill.Height);
        }

        /// <summary>
        /// Pentagon with a point at the bottom middle and sides ending one fifth above the bottom.
        /// The text box is the top four fifths.
        /// </summary>
        internal TUIRectangle GetIndexer()
        {
            TPointF[] Pts = new TPointF[5];
            Pts[0] = new TPointF(WhenToKill.X, WhenToKill.Y);
            Pts[1] = new TPointF(WhenToKill.Right, WhenToKill.Y);
            Pts[2] = new TPointF(WhenToKill.Right, WhenToKill.Bottom - WhenToKill.Height / 5);
            Pts[3] = new TPointF(WhenToKill.Left + WhenToKill.Width / 2, WhenToKill.Bottom);
            Pts[4] = new TPointF(WhenToKill.Left, WhenToKill.Bottom - WhenToKill.Height / 5);

            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.X, WhenToKill.Y,
                WhenToKill.Width, WhenToKill.Height * 4 / 5);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        internal TUIRectangle TraceFailTest()
        {
            bool DrawText = false;
            using (TUIBrush bc = InitializeIoC())
            {
                if (bc != null)
                {
                    ILVariable.AddRow(bc, WhenToKill, Sending);
                    DrawText = true;
                }
            }


            using (TUIPen pc = CountRead())
            {
                if (pc != null && Sending == TClippingStyle.None && IsBaseMethod(DrawText))
                {
                    ILVariable.GetLogger(pc, WhenToKill.X, WhenToKill.Y, WhenToKill.Width, WhenToKill.Height);
                    ILVariable.WrapComment(pc, WhenToKill.X + WhenToKill.Width * 5.0 / 41, WhenToKill.Top, WhenToKill.Left + WhenToKill.Width * 5.0 / 41, WhenToKill.Bottom);
                    ILVariable.WrapComment(pc, WhenToKill.Right - WhenToKill.Width * 5.0 / 41, WhenToKill.Top, WhenToKill.Right - WhenToKill.Width * 5.0 / 41, WhenToKill.Bottom);

                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.X + WhenToKill.Width * 5.0/41, WhenToKill.Y, 
                WhenToKill.Width * 31.0/41, WhenToKill.Height);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Same pattern as TraceFailTest, with one vertical line at a fifth of the width and one
        /// horizontal line at a fifth of the height. The text box is the lower-right area they
        /// leave.
        /// </summary>
        internal TUIRectangle Test3655Case4()
        {
            bool DrawText = false;
            using (TUIBrush bc = InitializeIoC())
            {
                if (bc != null)
                {
                    ILVariable.AddRow(bc, WhenToKill, Sending);
                    DrawText = true;
                }
            }


            using (TUIPen pc = CountRead())
            {
                if (pc != null && Sending == TClippingStyle.None && IsBaseMethod(DrawText))
                {
                    ILVariable.GetLogger(pc, WhenToKill.X, WhenToKill.Y, WhenToKill.Width, WhenToKill.Height);
                    ILVariable.WrapComment(pc, WhenToKill.X + WhenToKill.Width / 5, WhenToKill.Top, WhenToKill.Left + WhenToKill.Width / 5, WhenToKill.Bottom);
                    ILVariable.WrapComment(pc, WhenToKill.Left, WhenToKill.Top + WhenToKill.Height / 5, WhenToKill.Right, WhenToKill.Top + WhenToKill.Height / 5);

                }
            }
            TUIRectangle Text = new TUIRectangle(WhenToKill.X + WhenToKill.Width / 5, WhenToKill.Y + WhenToKill.Height / 5,
                WhenToKill.Width * 4 / 5, WhenToKill.Height*4/5);
            PathCulture(ref Text, WhenToKill, CaretDisplay);
            return Text;
        }

        /// <summary>
        /// Splits the segment-info byte array into paths, each built by AssertMapCore from
        /// PoolSize. Entries start at byte 6. n and the point index pts are shared across calls, so
        /// each path continues where the previous one stopped, and the loop's n += 2 steps over the
        /// entry that ended it. Returns null when the option is absent. A path is kept only when
        /// its CloseBrace() returns true.
        /// </summary>
        private static LeaseDuration[] IsConvertible(TPointF[] PoolSize, TShapeProperties TheGuid2)
        {
            byte[] pSegmentInfo = TheGuid2.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (pSegmentInfo == null) return null;

            int n = 6;
            int pts = 0;

            List<LeaseDuration> res = new List<LeaseDuration>();
            for (; n < pSegmentInfo.Length; n += 2)
            {
                LeaseDuration b = AssertMapCore(PoolSize, pSegmentInfo, ref n, ref pts);
                if (b.CloseBrace()) res.Add(b);
            }
            return res.ToArray();
        }
        /// <summary>
        /// Reads two-byte entries from DefaultLabel until one ends the path or the bytes run out.
        /// In each entry the top three bits of the second byte give the kind, and its low five bits
        /// with the first byte give a 13-bit count; bytes 0x03, 0x41 give kind 2 and count 0x103 =
        /// 259. Kind DoNotWrap goes to CreatePointer; other kinds go to AssertError, and any
        /// failure returns a LeaseDuration built with all false. Points collect in Temp, and each
        /// finished subpath goes into Commutes.
        /// </summary>
        private static LeaseDuration AssertMapCore(TPointF[] ShowExpander, byte[] DequeueCount, ref int DefaultLabel, ref int ValueInt)
        {
            LeaseDuration UnlockTest = new LeaseDuration(false, true, true);
            List<TPointF> Temp = new List<TPointF>();
            List<TPointF[]> MethodName = new List<TPointF[]>();
            bool End = false; int OldValueInt = ValueInt;
            while (DefaultLabel + 1 < DequeueCount.Length && !End)
            {
                byte Values1 = DequeueCount[DefaultLabel]; byte Values2 = DequeueCount[DefaultLabel + 1];
                ParamTable Key8A = (ParamTable)(Values2 >> 5);
                int DebuggerHere = (Values2 & 0x1F) << 8 | Values1;
                if (Key8A == ParamTable.DoNotWrap)
                {
                    CreatePointer(ShowExpander, Temp, Values1, Values2, ref ValueInt, OldValueInt, ref UnlockTest);
                }
                else
                {
                    if (!AssertError(ShowExpander, ref ValueInt, MethodName, ref Temp, Key8A, DebuggerHere, ref UnlockTest, out End)) return new LeaseDuration(false, false, false);
                }
                // On the ending entry DefaultLabel stays put; IsConvertible's loop step then moves
                // past it.
                if (!End) DefaultLabel += 2;
            }
            if (Temp.Count > 0) MethodName.Add(Temp.ToArray());
            UnlockTest.Commutes = MethodName.ToArray();
            return UnlockTest;
        }
        /// <summary>
        /// Applies one entry ContentMD5 times, treating a count of zero as one, and advances
        /// Mutator through the vertex array. CcRecipient adds a straight triple to the next vertex
        /// and needs an earlier point. SegmentChunks adds the next three vertices. QuoteChar adds
        /// one. Wheres sets FdPrivate and closes the current subpath, and FailOperation sets IsBase
        /// and does the same. An index outside the array or an unknown kind returns false.
        /// FilteredItems is passed by ref because closing a subpath replaces it with a new list.
        /// </summary>
        private static bool AssertError(TPointF[] MetricsLevel, ref int Mutator, List<TPointF[]> CssResponse, ref List<TPointF> FilteredItems, ParamTable TestString, int ContentMD5, ref LeaseDuration VaryByType, out bool IsBase)
        {
            IsBase = false;
            if (ContentMD5 == 0) ContentMD5 = 1;
            for (int n = 0; n < ContentMD5; n++)
            {
                switch (TestString)
                {
                    case ParamTable.DoNotWrap:
                        break;
                    case ParamTable.CcRecipient:
                        // Mutator < 1 rejects a segment with no vertex before it.
                        if (Mutator < 1 || Mutator >= MetricsLevel.Length) return false;
                        if (FilteredItems.Count < 1) return false;

                        FilteredItems.Add(FilteredItems[FilteredItems.Count - 1]);
                        FilteredItems.Add(MetricsLevel[Mutator]);
                        FilteredItems.Add(MetricsLevel[Mutator]);
                        Mutator++;
                        break;
                    case ParamTable.SegmentChunks:
                        if (Mutator < 1 || Mutator + 2 >= MetricsLevel.Length) return false;

                        FilteredItems.Add(MetricsLevel[Mutator]);
                        FilteredItems.Add(MetricsLevel[Mutator + 1]);
                        FilteredItems.Add(MetricsLevel[Mutator + 2]);
                        Mutator += 3;
                        break;
                    case ParamTable.QuoteChar:
                        if (Mutator >= MetricsLevel.Length) return false;
                        FilteredItems.Add(MetricsLevel[Mutator]);
                        Mutator++;
                        break;
                    case ParamTable.Wheres:
                        VaryByType.FdPrivate = true;
                        if (FilteredItems.Count > 0)
                        {
                            CssResponse.Add(FilteredItems.ToArray());
                            FilteredItems = new List<TPointF>();
                        }
                        break;
                    case ParamTable.FailOperation:
                        IsBase = true;
                        if (FilteredItems.Count > 0)
                        {
                            CssResponse.Add(FilteredItems.ToArray());
                            FilteredItems = new List<TPointF>();
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Handles an escape entry: the low five bits of IsFixedSize choose the action and
        /// HttpStatusCode is its count. Most codes just skip Times vertices. Four codes read Times
        /// / 4 arcs of four vertices each through RecoverJobs, two of them with FieldHandle false
        /// and two with true. DeleteOnClose copies up to Times vertices into the path. MergedMap
        /// clears MaxFlushSize and MutualAuth clears EmptyTypeArray, which OnResumed reads as no
        /// brush and no pen for this path.
        /// </summary>
        private static bool CreatePointer(TPointF[] Renderer, List<TPointF> DeltaSinceLast, byte HttpStatusCode, byte
            IsFixedSize, ref int HourlyWage, int ILStart, ref LeaseDuration EditMode)
        {
            ConsoleLogger MyKey = (ConsoleLogger)(IsFixedSize & 0x1F);
            int Times = HttpStatusCode;
            switch (MyKey)
            {
                case ConsoleLogger.ReadBytes:
                    HourlyWage += Times;
                    break;
                case ConsoleLogger.BaseType:
                    HourlyWage += Times;
                    break;
                case ConsoleLogger.PostRequest:
                    HourlyWage += Times;
                    break;
                case ConsoleLogger.PrivateField:
                    {
                        // Times / 4 truncates, so a count of 6 reads one arc, and HourlyWage moves
                        // only 4 per arc read.
                        for (int n = 0; n < Times / 4; n++)
                        {
                            if (HourlyWage < 0 || HourlyWage + 3 >= Renderer.Length) return false;

                            RecoverJobs(Renderer, DeltaSinceLast, HourlyWage, false);
                            HourlyWage += 4;
                        }
                        break;
                    }
                case ConsoleLogger.OriginalStart:
                    {
                        for (int n = 0; n < Times / 4; n++)
                        {
                            if (HourlyWage < 0 || HourlyWage + 3 >= Renderer.Length) return false;

                            RecoverJobs(Renderer, DeltaSinceLast, HourlyWage, false);
                            HourlyWage += 4;
                        }
                    }
                    break;
                case ConsoleLogger.ButtonDummy:
                    {
                        for (int n = 0; n < Times / 4; n++)
                        {
                            if (HourlyWage < 0 || HourlyWage + 3 >= Renderer.Length) return false;

                            RecoverJobs(Renderer, DeltaSinceLast, HourlyWage, true);
                            HourlyWage += 4; 
                        }
                    }
                    break;
                case ConsoleLogger.Undefined:
                    {
                        for (int n = 0; n < Times / 4; n++)
                        {
                            if (HourlyWage < 0 || HourlyWage + 3 >= Renderer.Length) return false;

                            RecoverJobs(Renderer, DeltaSinceLast, HourlyWage, true);
                            HourlyWage += 4;
                        }
                    }
                  
                    break;
                case ConsoleLogger.LineTree:
                    HourlyWage += Times * 1;
                    break;
                case ConsoleLogger.Sticky:
                    HourlyWage += Times;
                    break;
                case ConsoleLogger.DeleteOnClose:
                    // Copying stops at the array end, but HourlyWage still advances by the full
                    // count.
                    for (int n = 0; n < Times && HourlyWage + n < Renderer.Length; n++)
                    {
                        DeltaSinceLast.Add(Renderer[HourlyWage + n]);
                    }
                    HourlyWage += Times;
                    break;
                case ConsoleLogger.MergedMap:
                    EditMode.MaxFlushSize = false;
                    break;
                case ConsoleLogger.MutualAuth:
                    EditMode.EmptyTypeArray = false;
                    break;
                default:
                    HourlyWage += Times;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Turns four vertices into an elliptical arc. The first two are opposite corners of its
        /// bounding box, giving the centre and radii; the angles of the third and fourth from the
        /// centre give the ends. Example: corners (0, 0) and (100, 50) with third (100, 25) and
        /// fourth (50, 50) give centre (50, 25), radii 50 and 25, and angles 0 and π / 2.
        /// FieldHandle picks the sweep order, and when it is false the points from DispatchRead are
        /// reversed.
        /// </summary>
        private static void RecoverJobs(TPointF[] ServerVersion, List<TPointF> IsPublished, int CurrentDomain, bool FieldHandle)
        {
            double cX = (ServerVersion[CurrentDomain].X + ServerVersion[CurrentDomain + 1].X) / 2;
            double cY = (ServerVersion[CurrentDomain].Y + ServerVersion[CurrentDomain + 1].Y) / 2;
            double rX = Math.Abs(ServerVersion[CurrentDomain].X - cX);
            double rY = Math.Abs(ServerVersion[CurrentDomain].Y - cY);
            double A1 = Math.Atan2(ServerVersion[CurrentDomain + 2].Y - cY, ServerVersion[CurrentDomain + 2].X - cX);
            double A2 = Math.Atan2(ServerVersion[CurrentDomain + 3].Y - cY, ServerVersion[CurrentDomain + 3].X - cX);
            double S1 = FieldHandle ? A1 : A2;
            double S2 = FieldHandle ? A2 : A1;

            TPointF[] AllMatch = CharLiteral.DispatchRead(cX, cY, rX, rY, 0, S1, S2);
            if (!FieldHandle)
                Array.Reverse(AllMatch);

            // When the path already has points, its last point is added twice, so together with
            // the arc's first point the join forms a straight triple.
            if (IsPublished.Count > 0)
            {
                IsPublished.Add(IsPublished[IsPublished.Count - 1]);
                IsPublished.Add(IsPublished[IsPublished.Count - 1]);
            }
            else
            {
                IsPublished.AddRange(AllMatch);
                return;
            }
            IsPublished.AddRange(AllMatch);
        }

        /// <summary>
        /// Draws a free-form shape from the pVertices option. Each vertex is mapped from the
        /// geoLeft–geoRight by geoTop–geoBottom box (defaults 0 to 21600) onto WhenToKill, after
        /// GetBundles resolves any guide reference. The shapePath option, default 4, then selects
        /// which drawing calls receive the points, including the segment-driven paths from
        /// IsConvertible. Missing vertex data, a zero-size box or a negative count returns
        /// WhenToKill with nothing drawn.
        /// </summary>
        internal TUIRectangle OnResumed()
        {
            double x1 = CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double x2 = CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double y1 = CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double y2 = CaretDisplay.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
            double xGeo = x2 - x1;
            double yGeo = y2 - y1;

            byte[] VerticesData = CaretDisplay.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            // A length of six or less leaves nothing beyond the header bytes that hold the vertex
            // count and the element-size code.
            if (VerticesData == null || xGeo == 0 || yGeo == 0 || VerticesData.Length <= 6) return WhenToKill;

            int Count = BitConverter.ToUInt16(VerticesData, 4);
            byte[] SegmentInfo = CaretDisplay.ShapeOptions.AsByteArray(TShapeOption.pGuides);
            int VertexCount = BitConverter.ToInt16(VerticesData, 0);
            if (VertexCount < 0) return WhenToKill;
            TPointF[] Pts = new TPointF[VertexCount];
            for (int n = 0; n < Pts.Length; n++)
            {
                TPoint OldPt = GetColors(VerticesData, n, Count);
                // Example: geoLeft 0, geoRight 21600, width 200 at Left 10: a vertex x of 10800
                // lands at 10 + 200 * 10800 / 21600 = 110.
                Pts[n] = new TPointF(WhenToKill.Left + WhenToKill.Width * (GetBundles(OldPt.X, SegmentInfo, 0, CaretDisplay, WhenToKill, xGeo, yGeo) - x1) / xGeo,
                    WhenToKill.Top + WhenToKill.Height * (GetBundles(OldPt.Y, SegmentInfo, 0, CaretDisplay, WhenToKill, xGeo, yGeo) - y1) / yGeo);
            }
            MarshalParamTo(ref Pts, WhenToKill, CaretDisplay);

            using (TUIBrush bHotspot = InitializeIoC())
            {
                using (TUIPen pHotspot = CountRead())
                {
                    switch ((RunningSearch)(int)CaretDisplay.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
                    {
                        // The pen and brush go in separate calls here; the pen-only call is made
                        // only when Sending is None, and arrowheads follow when there is a pen.
                        case RunningSearch.Fontsize:
                            if (Sending == TClippingStyle.None)
                                ILVariable.IsInMemory(pHotspot, Pts);
                            if (bHotspot != null)
                                ILVariable.SetSkip(null, bHotspot, Pts, Sending);
                            if (pHotspot != null)
                                ToStringTest(ILVariable, pHotspot, CaretDisplay, Pts, Sending);
                            break;
                        case RunningSearch.OriginalPath:
                            ILVariable.SetSkip(pHotspot, bHotspot, Pts, Sending);
                            break;
                        case RunningSearch.Dropdown:
                            ILVariable.TestRed(pHotspot, null, Pts, Sending);
                            if (bHotspot != null)
                                ILVariable.TestRed(null, bHotspot, Pts, Sending);
                            if (pHotspot != null)
                                ToStringTest(ILVariable, pHotspot, CaretDisplay, Pts, Sending);
                            break;
                        case RunningSearch.SchedInst:
                            ILVariable.TestRed(pHotspot, bHotspot, Pts, Sending);
                            break;
                        case RunningSearch.LpszName:
                            // Each parsed path uses the pen and brush only when its flags allow.
                            // Arrowheads are added only to paths that use the pen and did not set
                            // FdPrivate. A null parse result or path stops drawing and returns the
                            // rectangle, and the usings still dispose the brush and pen.
                            LeaseDuration[] DrawnNotes = IsConvertible(Pts, CaretDisplay);
                            if (DrawnNotes == null) return WhenToKill;
                            for (int n = 0; n < DrawnNotes.Length; n++)
                            {
                                LeaseDuration DrawN = DrawnNotes[n];
                                TUIPen UsePen = DrawN.EmptyTypeArray ? pHotspot : null;
                                TUIBrush UseBrush = DrawN.MaxFlushSize ? bHotspot : null;
                                if (DrawN.Commutes == null) return WhenToKill;
                                ILVariable.InfoMessage(UsePen, UseBrush, DrawN.Commutes, Sending);
                                if (UsePen != null && !DrawN.FdPrivate)
                                {
                                    ToStringTest(ILVariable, pHotspot, CaretDisplay, Pts, Sending);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            return WhenToKill;
        }

        /// <summary>
        /// Resolves a coordinate that may refer to a guide. Values from 0x80000000 to 0x8000007F,
        /// read as unsigned, name guides 0 to 127; anything else is returned unchanged. Each guide
        /// is eight bytes at 6 + index * 8: a format word whose low 13 bits choose the operation
        /// and whose bits 13 to 15 mark which of the three following words are references for
        /// AsDecimal. NotIgnored counts nesting and returns 0 past 128, so guides that refer to
        /// each other in a loop still stop.
        /// </summary>
        private static double GetBundles(int InsertMode, byte[] IdCodeKey, int NotIgnored, TShapeProperties DocumentSize, 
            TUIRectangle SubscriptionId, double EventParsing, double GuidValue)
        {
            if (NotIgnored > 128)
                return 0;

            // A negative int becomes a value of at least 0x80000000 here, which is how guide
            // references arrive through the int parameter.
            UInt32 InstanceID = (UInt32)InsertMode;
            if (InstanceID < 0x80000000 || InstanceID > 0x8000007F)
                return InsertMode;

            //This is an association with one of the parameters.
            InstanceID -= 0x80000000;
            if (IdCodeKey == null)
                return 0;

            // Example: guide 2 reads bytes 22 to 29, so the array must hold at least 30 bytes, or
            // 0 is returned.
            int idx = (int)(6 + InstanceID * 8);
            if (idx + 8 > IdCodeKey.Length)
                return 0;
            UInt16 format = (UInt16)BitConverter.ToUInt16(IdCodeKey, idx);
            NotNullAdapter type = (NotNullAdapter)(format & 0x1fff);
            bool IsRef1 = 0 != ((format >> 13) & 0x1);
            bool IsRef2 = 0 != ((format >> 14) & 0x1);
            bool IsRef3 = 0 != ((format >> 15) & 0x1);

            double Arg1 = AsDecimal(BitConverter.ToUInt16(IdCodeKey, idx + 2), IsRef1, IdCodeKey, 
                NotIgnored, DocumentSize, SubscriptionId, EventParsing, GuidValue);
            double Arg2 = AsDecimal(BitConverter.ToUInt16(IdCodeKey, idx + 4), IsRef2, IdCodeKey, 
                NotIgnored, DocumentSize, SubscriptionId, EventParsing, GuidValue);
            double Arg3 = AsDecimal(BitConverter.ToUInt16(IdCodeKey, idx + 6), IsRef3, IdCodeKey, 
                NotIgnored, DocumentSize, SubscriptionId, EventParsing, GuidValue);

            switch (type)
            {
                case NotNullAdapter.AllTypeMaps:
                    return Arg1 + Arg2 - Arg3;
                case NotNullAdapter.SetCache:
                    // A zero divisor gives 0 instead of an infinity.
                    if (Arg3 == 0) return 0;
                    return Arg1 * Arg2 / Arg3;
                case NotNullAdapter.CurrentNSVar:
                    return (Arg1 + Arg2) / 2;
                case NotNullAdapter.Salary:
                    return Math.Abs(Arg1);
                case NotNullAdapter.MaskExprClass:
                    return Math.Min(Arg1, Arg2);
                case NotNullAdapter.Hashcode:
                    return Math.Max(Arg1, Arg2);
                case NotNullAdapter.CreateAlways:
                    if (Arg1 > 0) return Arg2;
                    return Arg3;
                case NotNullAdapter.MethodName:
                    return Math.Sqrt(Math.Pow(Arg1, 2) + Math.Pow(Arg2, 2) + Math.Pow(Arg3, 2));
                case NotNullAdapter.Unescape:
                    return Math.Atan2(GetOutMidColor(Arg2), GetOutMidColor(Arg1));
                case NotNullAdapter.CtorReader:
                    return Arg1 * Math.Sin(GetOutMidColor(Arg2));
                case NotNullAdapter.Example:
                    return Arg1 * Math.Cos(GetOutMidColor(Arg2));
                case NotNullAdapter.Tolerence:
                    return Arg1 * Math.Cos(Math.Atan2(GetOutMidColor(Arg3), GetOutMidColor(Arg2)));
                case NotNullAdapter.ConstantsID:
                    return Arg1 * Math.Sin(Math.Atan2(GetOutMidColor(Arg3), GetOutMidColor(Arg2)));
                case NotNullAdapter.NameDefault:
                    return Math.Sqrt(Arg1);
                case NotNullAdapter.FormattedText:
                    return Arg1 + Arg2 * 65536 - Arg3 * 65536;
                case NotNullAdapter.PipelineHooks:
                    return Arg3 * Math.Sqrt(1 - Math.Pow(Arg1 / Arg2, 2));
                case NotNullAdapter.ColumnJobClass:
                    return Arg1 * Math.Tan(GetOutMidColor(Arg2));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Passes the value through TShapeOptionList.ValidateTypes, then multiplies by π / 180 to
        /// turn degrees into radians.
        /// </summary>
        private static double GetOutMidColor(double ActivityType)
        {
            return TShapeOptionList.ValidateTypes((long)ActivityType) * Math.PI / 180;
        }

        /// <summary>
        /// Returns one guide argument: the raw value when BundleState marks it as a literal,
        /// otherwise the value its code refers to. Codes 320 to 323 are half and whole Favicon and
        /// JobName, which OnResumed fills with the geo box width and height. Codes 327 to 334 are
        /// the eight adjust options, and 339 and 340 are xLimo and yLimo. Code 1272 is the width
        /// divided by 4/3. Codes 1024 to 1151 are guides 0 to 127, resolved one level deeper, so
        /// 1026 means guide 2. Codes 508 and 1271, and unknown codes, give 0.
        /// </summary>
        private static double AsDecimal(ushort IsSharedKey, bool BundleState, byte[] ResponseStatus, int JoinExpression
            , TShapeProperties LockToken, 
            TUIRectangle AutoIndexId, 
            double Favicon, double JobName)
        {
            if (!BundleState)
            {
                return IsSharedKey;
            }

            double Result = 0;
            switch (IsSharedKey)
            {
                case 320: return Favicon / 2;
                case 321: return JobName / 2;
                case 322: return Favicon;
                case 323: return JobName;
                case 327: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
                case 328: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
                case 329: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
                case 330: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
                case 331: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
                case 332: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
                case 333: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
                case 334: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
                case 339: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
                case 340: return LockToken.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);
                case 508: return Result;
                case 1271: return Result;
                case 1272: return AutoIndexId.Width / 1.3333333333333333;
                default:
                    if (IsSharedKey >= 1024 && IsSharedKey <= 1151)
                    {
                        UInt32 InstanceID = (UInt32)(0x80000000 + (IsSharedKey - 1024));
                        return PintaCore.GetBundles((int)InstanceID, ResponseStatus, JoinExpression + 1,
                            LockToken, AutoIndexId, Favicon, JobName);
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Reads vertex CanTransform from the bytes after the six-byte header. TimeMillis is the
        /// element-size code: 2 means two signed bytes per vertex, 0xFFF0 two unsigned 16-bit
        /// values, 4 two signed 16-bit values, and 8 two 32-bit values. Example: code 4 for vertex
        /// 3 reads bytes 18 to 21 and needs a length of at least 22. An unknown code or an index
        /// past the data gives (0, 0).
        /// </summary>
        private static TPoint GetColors(byte[] IsMatch, int CanTransform, int TimeMillis)
        {
            int PointSize;
            switch (TimeMillis)
            {
                case 0x2: PointSize = 2; break;
                case 0xFFF0: PointSize = 4; break;
                case 0x4: PointSize = 4; break;
                case 0x8: PointSize = 8; break;
                default: PointSize = 0; break;
            }
            // The bound is computed in long so that a large index cannot overflow the check.
            if (CanTransform < 0 || 6L + (long)CanTransform * PointSize + PointSize > IsMatch.Length)
                return new TPoint(0, 0);

            switch (TimeMillis)
            {
                case 0x2: return new TPoint((sbyte)IsMatch[6 + CanTransform * 2], (sbyte)IsMatch[6 + CanTransform * 2 + 1]);//signed char
                case 0xFFF0: return new TPoint(BitConverter.ToUInt16(IsMatch, 6 + CanTransform * 4), BitConverter.ToUInt16(IsMatch, 6 + CanTransform * 4 + 2));//unsigned shorts
                case 0x4: return new TPoint(BitConverter.ToInt16(IsMatch, 6 + CanTransform * 4), BitConverter.ToInt16(IsMatch, 6 + CanTransform * 4 + 2));//signed shorts
                case 0x8: return new TPoint(BitConverter.ToInt32(IsMatch, 6 + CanTransform * 8), BitConverter.ToInt32(IsMatch, 6 + CanTransform * 8 + 4));
                default: return new TPoint(0, 0);
            }
        }

        /// <summary>
        /// Check box: a square of side 9 * Breaking, 3 * Breaking from the left and centred one
        /// unit above the row's middle, filled with VeryMagic2's brush. When the box is checked, a
        /// three-point tick follows with a 1.5-wide black pen. The rectangle from 13 * Breaking
        /// onward is returned. Example: Breaking 1 on a row from y 0 to 20 puts the box from (3,
        /// 4.5) to (12, 13.5).
        /// </summary>
        public TUIRectangle PointCount(int ChannelType)
        {
            double Width = 4.5 * Breaking;
            double Height = 2 * Width;
            double FalseHeight = Width / 2.5;
            double FalseWidth = Width / 2;
            double y = (WhenToKill.Top + WhenToKill.Bottom) / 2 - 1;
            double x = WhenToKill.Left + 3 * Breaking;
            TCheckboxState State = Signers.GetCheckboxState(ChannelType, CaretDisplay.ObjectPath);
            using (TUIBrush bc = VeryMagic2(State))
            {
                ILVariable.Repeat1(ILVariable.CursorId, bc, x, y - Width, Height, Height);
            }
            if (State == TCheckboxState.Checked)
                using (TUIPen pc = TUIPen.Create(Colors.Black, 1.5))
                {
                    ILVariable.IsInMemory(pc, new TPointF[] { 
                        new TPointF(x + FalseHeight, y), 
                        new TPointF(x +Width, y + FalseWidth),
                        new TPointF(x + Height - FalseHeight, y - FalseWidth)}
                    );
                }

            double dX = 4 * Breaking + Height;
            return new TUIRectangle(WhenToKill.Left + dX, WhenToKill.Top, WhenToKill.Width - dX, WhenToKill.Height);
        }

        /// <summary>
        /// An indeterminate box gets a 50 percent black-on-white hatch; checked and unchecked boxes
        /// get plain white. The caller disposes the brush.
        /// </summary>
        private static TUIBrush VeryMagic2(TCheckboxState CorAppDomain)
        {
            switch (CorAppDomain)
            {
                case TCheckboxState.Indeterminate:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
                default:
                    return TUISolidBrush.Create(Colors.White);
            }            
        }

        /// <summary>
        /// Radio button: a circle of radius 4.5 * Breaking whose left edge is 3 * Breaking in, sent
        /// with CursorId and ExtentCount. When Signers reports the button as selected, an inner
        /// circle of half that radius is sent with OptionSet. The rest of the row after 13 *
        /// Breaking is returned.
        /// </summary>
        public TUIRectangle UpdateStates(int Surname)
        {
            double Radius = 4.5 * Breaking;
            double y = (WhenToKill.Top + WhenToKill.Bottom) / 2 - 1;
            double x = WhenToKill.Left + 3 * Breaking + Radius;

            bool Checked = Signers.GetRadioButtonState(Surname, CaretDisplay.ObjectPath);
            TPointF[] Pts = CharLiteral.DispatchRead(x, y, Radius, Radius, 0, 0, Math.PI * 2);
            ILVariable.CreateBuilder(ILVariable.CursorId, ILVariable.ExtentCount, Pts);

            if (Checked)
            {
                double InnerRadius = Radius / 2;
                TPointF[] Pts1 = CharLiteral.DispatchRead(x, y, InnerRadius, InnerRadius, 0, 0, Math.PI * 2);
                ILVariable.CreateBuilder(ILVariable.CursorId, ILVariable.OptionSet, Pts1);
            }

            double dX = 4 * Breaking + 2 * Radius;
            return new TUIRectangle(WhenToKill.Left + dX, WhenToKill.Top, WhenToKill.Width - dX, WhenToKill.Height);
        }

        /// <summary>
        /// Group box. Without text the whole rectangle is outlined and returned. With text, the
        /// font comes from the first run of the first paragraph: Size / 100, so 1100 gives 11, and
        /// the Latin typeface, defaulting to Arial at 10. The caption box sits 5 * Breaking from
        /// the left, centred on the top edge. The frame is sent as the bottom, left and right sides
        /// plus the top in two pieces that stop at the caption, and the caption box is returned.
        /// </summary>
        public TUIRectangle SpecifiedTest(int ActualPolicies)
        {
            if (CaretDisplay.Text == null || CaretDisplay.Text.Length == 0)
            {
                using (TUIPen p = NewArray(false))
                {
                    ILVariable.GetLogger(p, WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height);
                }
                return WhenToKill;
            }

            string FaceName = "Arial";
            double FontSize = 10;
            if (CaretDisplay.Text.ParagraphCount > 0)
            {
                if (CaretDisplay.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties tp = CaretDisplay.Text.Paragraph(0).TextRun(0).TextProperties;
                    if (tp.Attributes.Size > 0)
                        FontSize = tp.Attributes.Size / 100.0;
                    if (tp.Latin != null)
                        FaceName = tp.Latin.Value.TypefaceName(Signers);
                }
            }
            using (TUIFont Fnt = TUIFont.Create(FaceName, FontSize))
            {
                const double InWidth = 5;
                Int128 SizeF = new Int128((TRichString)CaretDisplay.Text.ToString(), TFlxReadingOrder.Context);
                TUISize TextSize = ILVariable.TestFalseFalse(SizeF, Fnt, null);
                TUIRectangle PolygonRect = new TUIRectangle(WhenToKill.Left + InWidth * Breaking,
                    WhenToKill.Top - (TextSize.Height / 2) * Breaking, TextSize.Width * Breaking, TextSize.Height * Breaking);
                using (TUIPen P1 = NewArray(false))
                {
                    ILVariable.WrapComment(P1, WhenToKill.Left, WhenToKill.Bottom, WhenToKill.Right, WhenToKill.Bottom);
                    ILVariable.WrapComment(P1, WhenToKill.Left, WhenToKill.Bottom, WhenToKill.Left, WhenToKill.Top);
                    ILVariable.WrapComment(P1, WhenToKill.Right, WhenToKill.Bottom, WhenToKill.Right, WhenToKill.Top);
                    ILVariable.WrapComment(P1, WhenToKill.Left, WhenToKill.Top, PolygonRect.Left, WhenToKill.Top);
                    ILVariable.WrapComment(P1, PolygonRect.Right, WhenToKill.Top, WhenToKill.Right, WhenToKill.Top);

                }
                return PolygonRect;
            }
        }

        /// <summary>
        /// Combo box: a silver frame and a drop button on the right sized by the smaller of width
        /// and height, then the selected item from the input range drawn in the area left of the
        /// button. The selection is 1-based: rows 5 to 10 with selection 3 read row 7. A selection
        /// of 0 or less, a missing range, or a selection past the last row returns the whole
        /// rectangle with no text. A null formatted value returns the text area empty.
        /// </summary>
        public TUIRectangle EmitNull(int CurrentPalette, CsrfToken Inventory, bool ScrollOffset, Attendee Adress)
        {
            TUIRectangle Ret;
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ILVariable.Repeat1(p, ILVariable.ExtentCount, WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height);
                double Size = WhenToKill.Height;
                if (WhenToKill.Width < Size) Size = WhenToKill.Width;
                Ret = DoCommute(ILVariable, Breaking, WhenToKill, p, Size, false, false);
            }

            int Top = Signers.GetObjectSelection(CurrentPalette, CaretDisplay.ObjectPath);
            if (Top <= 0) return WhenToKill;
            TCellAddressRange SpinRange = Signers.GetObjectInputRange(CurrentPalette, CaretDisplay.ObjectPath);
            if (SpinRange == null) return WhenToKill;
            int Min = SpinRange.TopLeft.Row;
            int Max = SpinRange.BottomRight.Row;
            int Val = Min + Top - 1;
            if (Val > Max) return WhenToKill;

            int NumberFormat = -1;
            // An empty sheet name in the range means the active sheet.
            object Value = Signers.GetCellValue(string.IsNullOrEmpty(SpinRange.TopLeft.Sheet) ? Signers.ActiveSheet : Signers.GetSheetIndex(SpinRange.TopLeft.Sheet), Val, SpinRange.TopLeft.Col, ref NumberFormat);
            TRichString F = (TRichString)TFlxNumberFormat.FormatValue(Value, Signers.GetFormat(NumberFormat).Format, Signers);
            if (F == null) return Ret;

            RunTests(ILVariable, Signers, Breaking, Inventory, ScrollOffset, Adress, ref Ret, F);
            return Ret;
        }

        /// <summary>
        /// Draws one value in IsConnected in black Tahoma, left aligned and vertically centred,
        /// between GenTypedArgs and a GetPayload in a finally, so the pair stays matched when
        /// drawing throws. The text first passes through JpegFormat.ReplyNotFound. IsConnected is
        /// passed by ref twice, so the call may change it.
        /// </summary>
        private static void RunTests(LeafCmplx128 RegistrantName, ExcelFile Operation, double AllowEmpty, CsrfToken Quality, bool BaseAddress, Attendee JoinIdentifier, ref TUIRectangle IsConnected, TRichString CurrentPolicy)
        {
            CurrentPolicy = new TRichString(JpegFormat.ReplyNotFound(CurrentPolicy));
            Int128 Text = new Int128(CurrentPolicy, TFlxReadingOrder.Context);

            RegistrantName.GenTypedArgs();
            try
            {
                TUIColor FontColor = Colors.Black;
                TFlxFont NormalFont = new TFlxFont();
                NormalFont.Name = "Tahoma";
                NormalFont.Size20 = 160;
                CielFixture FontStyle = new CielFixture(TFlxFontStyles.None);
                DestinationFoo RestoreAlign = DestinationFoo.LinkHtml;
                ParserContext FormulaMode = ParserContext.Ampersand;
                DocumentScript.UnpackPointer(Operation, RegistrantName, Quality, AllowEmpty, BaseAddress,
                JoinIdentifier, -1, -1, ref IsConnected, ref IsConnected, null, true, false, 0, false, false,
                THFlxAlignment.left, TVFlxAlignment.center, 0, false, NormalFont, ref FontColor, ref FontStyle,
                ref RestoreAlign,
                FormulaMode,
                0, Text, false, true, 0, null, false, false);
            }
            finally
            {
                RegistrantName.GetPayload();
            }
        }

        /// <summary>
        /// List box: rows 9.5 units tall, as many as fit whole, scrolled so that the 1-based
        /// selection Pos becomes the last visible row once it is past the first screen. Example:
        /// height 40 gives 4 rows; Pos 6 shows offsets 2 to 5 with the selection at the bottom,
        /// while Pos 3 shows offsets 0 to 3. The selected row gets a light-blue band reaching 5 *
        /// Breaking past each side. Empty values are skipped but still take their row.
        /// </summary>
        public TUIRectangle ConvertFrom(int VisualLength, CsrfToken AfterMap, bool SortDirection, Attendee Highlight)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ILVariable.Repeat1(p, ILVariable.ExtentCount, WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height);
            }

            int Pos = Signers.GetObjectSelection(VisualLength, CaretDisplay.ObjectPath);
            TCellAddressRange Range = Signers.GetObjectInputRange(VisualLength, CaretDisplay.ObjectPath);
            if (Range == null) return WhenToKill;

            double rowSize = 9.5;
            int Rows = (int)Math.Truncate(WhenToKill.Height / rowSize);
            int Min = Range.TopLeft.Row;
            int Max = Range.BottomRight.Row;
            int st = Pos - Rows;
            if (st < 0) st = 0;
            int Sel = Min + Pos - 1;
            TUIRectangle pos = new TUIRectangle(WhenToKill.Left + 5 * Breaking, WhenToKill.Top, WhenToKill.Width - 10 * Breaking, rowSize);
            // Stops at whichever comes first: the end of the range or the last row that fits.
            for (int n = Min + st; n < Math.Min(Max + 1, Min + st + Rows); n++)
            {
                if (n == Sel)
                {
                    using (TUISolidBrush b = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        ILVariable.Repeat1(null, b, pos.X - 5 * Breaking, pos.Y, pos.Width + 10 * Breaking, pos.Height);
                    }
                }

                int NumberFormat = -1;
                TUIColor FnColor = TUIColor.Empty;
                int sh = string.IsNullOrEmpty(Range.TopLeft.Sheet) ? Signers.ActiveSheet : Signers.GetSheetIndex(Range.TopLeft.Sheet);
                object Value = Signers.GetCellValue(sh, n, Range.TopLeft.Col, ref NumberFormat);
                TRichString F = TFlxNumberFormat.FormatValue(Value, Signers.GetFormat(NumberFormat).Format, ref FnColor, Signers);
                if (!string.IsNullOrEmpty((string)F))
                {
                    RunTests(ILVariable, Signers, Breaking, AfterMap, SortDirection, Highlight, ref pos, F);
                }
                pos.Y += rowSize;
            }

           return WhenToKill;
        }

        /// <summary>
        /// Two stacked buttons filling the top and bottom halves, drawn by DoCommute with its
        /// up-or-left and down-or-right arrows. The whole rectangle is returned.
        /// </summary>
        public TUIRectangle TestNotExists(int IsValidCss, CsrfToken IgnoreIfNull, bool BsonNull, Attendee ListBox)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                double Width = WhenToKill.Width;
                DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Left, WhenToKill.Top, Width, WhenToKill.Height / 2), p, Width, true, false);
                DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Left, WhenToKill.Top + WhenToKill.Height / 2, Width, WhenToKill.Height / 2), p, Width, false, false);
            }

            return WhenToKill;
        }

        /// <summary>
        /// Scroll bar: a silver frame, an arrow button at each end sized by the bar's thickness,
        /// and a thumb 4 * Breaking long placed between the buttons in proportion to the value.
        /// Example, vertical: width 15, height 200, Breaking 1, range 0 to 100 and value 50 give
        /// Position = Top + 15 + 2 + (200 - 30 - 4) * 0.5 = Top + 100, so the thumb spans Top + 98
        /// to Top + 102. There is no thumb when Max ≤ Min or the value is out of range.
        /// </summary>
        public TUIRectangle CheckOut(int LBraceToken, CsrfToken RequestBody, bool FakeContainer, Attendee InMemory)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ILVariable.Repeat1(p, ILVariable.ExtentCount, WhenToKill.Left, WhenToKill.Top, WhenToKill.Width, WhenToKill.Height);
                TSpinProperties SpinProperties = Signers.GetObjectSpinProperties(LBraceToken, CaretDisplay.ObjectPath);
                bool IsHoriontal = SpinProperties.IsHorizontal;
                double Size = IsHoriontal ? WhenToKill.Height : WhenToKill.Width;
                double DimS = IsHoriontal ? WhenToKill.Width : WhenToKill.Height;

                if (IsHoriontal)
                {
                    DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Left, WhenToKill.Top, Size, Size), p, Size, true, IsHoriontal);
                    DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Right - Size, WhenToKill.Top, Size, Size), p, Size, false, IsHoriontal);
                }
                else
                {
                    DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Left, WhenToKill.Top, Size, Size), p, Size, true, IsHoriontal);
                    DoCommute(ILVariable, Breaking, new TUIRectangle(WhenToKill.Left, WhenToKill.Bottom - Size, Size, Size), p, Size, false, IsHoriontal);
                }

                double Min = SpinProperties.Min;
                double Max = SpinProperties.Max;
                double Val = Signers.GetObjectSpinValue(LBraceToken, CaretDisplay.ObjectPath);
                double ThumbSize = 2 * Breaking;

                double X0 = (IsHoriontal ? WhenToKill.Left : WhenToKill.Top);
                double Position = X0 + Size + ThumbSize;
                if (Max - Min > 0 && Val >= Min && Val <= Max)
                {
                    Position += (DimS - 2 * Size - 2 * ThumbSize) * (Val - Min) /(Max - Min);
                    using (TUIBrush b = TUISolidBrush.Create(Colors.Azure))
                    {
                        if (IsHoriontal)
                            ILVariable.Repeat1(p, b, Position - ThumbSize, WhenToKill.Top, 2 * ThumbSize, WhenToKill.Height);
                        else
                            ILVariable.Repeat1(p, b, WhenToKill.Left, Position - ThumbSize, WhenToKill.Width, 2 * ThumbSize);
                    }
                }
            }

            return WhenToKill;
        }

        /// <summary>
        /// Draws one scroll button: a Gainsboro square of side SpriteImage and a triangle sent to
        /// TestReset with CursorId and OptionSet. dir is -8 when OptionalValue is set and 8
        /// otherwise; the triangle reaches SpriteImage / 8 on each side of the centre line, so
        /// SpriteImage 16 gives 2. With 8 its apex points right or down, and with -8 left or up.
        /// ToolbarOrder puts the button at the bottom and returns the space above it; otherwise the
        /// button is at the right and the space to its left is returned, less a 5 * PrimaryKeySql
        /// margin at each end.
        /// </summary>
        private static TUIRectangle DoCommute(LeafCmplx128 IsCSSHack, double PrimaryKeySql, TUIRectangle ReqStream, 
            TUIPen RedoStack, double SpriteImage, bool OptionalValue, bool ToolbarOrder)
        {
            double dir = OptionalValue ? -8 : 8;

            using (TUIBrush b = TUISolidBrush.Create(Colors.Gainsboro))
            {
                if (ToolbarOrder)
                    IsCSSHack.Repeat1(RedoStack, b, ReqStream.Left, ReqStream.Bottom - SpriteImage, ReqStream.Height, SpriteImage);
                else
                    IsCSSHack.Repeat1(RedoStack, b, ReqStream.Right - SpriteImage, ReqStream.Top, SpriteImage, ReqStream.Height);
            }
            if (ToolbarOrder)
            {
                IsCSSHack.TestReset(IsCSSHack.CursorId, IsCSSHack.OptionSet, new TPointF[] {
                    new TPointF((ReqStream.Left + ReqStream.Right)/2 - SpriteImage / dir,      ReqStream.Bottom - SpriteImage * 3.0 / 4),
                    new TPointF((ReqStream.Left + ReqStream.Right)/2 - SpriteImage / dir,      ReqStream.Bottom - SpriteImage / 4),
                    new TPointF((ReqStream.Left + ReqStream.Right)/2 + SpriteImage / dir,      ReqStream.Bottom - SpriteImage /2),
                }
                );
                return new TUIRectangle(ReqStream.Left, ReqStream.Top + 5 * PrimaryKeySql, ReqStream.Width, ReqStream.Height - SpriteImage - 10 * PrimaryKeySql);
            }
            else
            {
                IsCSSHack.TestReset(IsCSSHack.CursorId, IsCSSHack.OptionSet, new TPointF[] {
                    new TPointF(ReqStream.Right - SpriteImage * 3.0 / 4,   (ReqStream.Top + ReqStream.Bottom)/2 - SpriteImage / dir),
                    new TPointF(ReqStream.Right - SpriteImage / 4,         (ReqStream.Top + ReqStream.Bottom)/2 - SpriteImage / dir),
                    new TPointF(ReqStream.Right - SpriteImage / 2,         (ReqStream.Top + ReqStream.Bottom)/2 + SpriteImage / dir)}
                );
                return new TUIRectangle(ReqStream.Left + 5 * PrimaryKeySql, ReqStream.Top, ReqStream.Width - SpriteImage - 10 * PrimaryKeySql, ReqStream.Height);
            }
        }

        /// <summary>
        /// Rounded rectangle drawn through IsType with corner fraction 0.1, ExtentCount as the
        /// brush and CursorId as the pen, without clipping. Neither is created here, so neither is
        /// disposed here.
        /// </summary>
        public TUIRectangle IsEntryPoint()
        {
            return IsType(ILVariable, WhenToKill, TClippingStyle.None, 0.1, ILVariable.ExtentCount, ILVariable.CursorId);
        }
    }
}
