/*
 * Draws pictures, preset outline shapes, free-form geometry and a few form controls onto the
 * MailTarget in MockLog, inside the rectangle WebSocketFunc and using the options in MemorySet.
 * Picture drawing loads the image stream, turns four crop options into a pixel rectangle, can
 * convert to grayscale or bi-level and mirror the target before the draw call. Most shape methods
 * share one sequence: scale adjust values from MemorySet.ShapeOptions by the bounds, build point
 * arrays, pass them through GetStream, draw with a brush from SetCurrentTool and a pen from
 * OpenNextPage, and return an inner rectangle passed through RemoveGotos. Free-form shapes decode
 * vertex, guide and segment byte arrays into points and path groups. Brushes, pens and derived
 * shaded brushes are disposed before each method returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using FlexCel.Core;

namespace FlexCel.Render;

/// <summary>
/// Declares no fields of its own. Every value the instance methods read comes through
/// MemberRefTable: MockLog, which receives every draw call; WebSocketFunc, the rectangle all points
/// are laid out in; MemorySet, the shape properties; StartX, the clipping style; EscapeChar, a
/// length multiplier; and Conflict, the workbook handed to Reverse as an ExcelFile. The static
/// helpers take these as parameters, so they can be called for other targets.
/// </summary>
internal class InsertCommand:
	MemberRefTable
{
    /// <summary>
    /// Forwards all ten arguments unchanged to MemberRefTable; nothing is checked or kept here.
    /// </summary>
    public InsertCommand(MailTarget LastExtentSize, ExcelFile SelectionEnd, TShapeProperties StartIndex, UntypedExpr Secondaries, TUIRectangle SequenceID, TUIRectangle HasOverrides, double IsTopLevel, TClippingStyle CurrentIndent, bool ColumnNumber, bool ExternToken)
    : base(LastExtentSize, SelectionEnd, StartIndex, Secondaries, SequenceID, HasOverrides, IsTopLevel, CurrentIndent, ColumnNumber, ExternToken)
    {
    }

    /// <summary>
    /// Draws one picture. ReadChars loads the image from AcceptCharset, DoSomeBigTests turns the
    /// crop fractions into a pixel rectangle, optional conversions make a derived copy,
    /// NullableType mirrors the target and gives the placement rectangle, and KbAnswer.TestAlias
    /// draws. ActionMethod, LocalBinding, Asserted, Questions and Yesterday go to TestAlias
    /// unchanged; Dialect and IsBoolean are the horizontal and vertical flip flags (GetReadLock
    /// passes FlipH and FlipV). AcceptCharset must not be null because its Position is set first;
    /// IsAutoLayout may be null. An invalid or empty crop draws nothing and raises no error.
    /// </summary>
    internal static void AddTypeLib(MailTarget KbAnswer, TCropArea ActiveDocument, long ActionMethod, int LocalBinding, int Asserted, int Questions, TUIColor Yesterday, bool Declaration, bool Geography, TUIRectangle MiddleName, MemoryStream AcceptCharset, MemoryStream IsAutoLayout, bool Dialect, bool IsBoolean)
    {
        // Rewinds both streams so reading starts at the first byte, whatever position the writer
        // left them at.
        AcceptCharset.Position = 0;
        if (IsAutoLayout != null)
        {
            IsAutoLayout.Position = 0;
        }
        // The using block owns the loaded image. Any grayscale or bi-level copy made below is a
        // separate object with its own disposal.
        using (TUIImage image = ReadChars(AcceptCharset, MiddleName))
        {
            try
            {
                bool hasCrop;
                // The crop is measured against the loaded image's pixel size, which may be the
                // rasterized size when ReadChars converted a metafile.
                TUIRectangle cropRect = DoSomeBigTests(ActiveDocument, new TUIRectangle(0, 0, image.Width, image.Height), out hasCrop);

                // When the crop edges cross, hasCrop is false. When the rectangle has no area, the
                // whole draw is skipped.
                if (hasCrop && cropRect.Width > 0 && cropRect.Height > 0)
                {
                    // cropped begins as an alias of image. Every disposal below first checks
                    // cropped != image, so the image owned by the using block is never disposed
                    // here.
                    TUIImage cropped = image;
                    try
                    {
                        // When both flags are set, the grayscale copy is made first and the
                        // bi-level conversion works on it. AcceptCharset is cleared so that
                        // TestAlias is handed null instead of source bytes that no longer match
                        // the converted image.
                        if (Geography)
                        {
                            cropped = image.ConvertToGrayscale();
                            AcceptCharset = null;
                        }
                        if (Declaration)
                        {
                            AcceptCharset = null;
                            // newCropped starts equal to cropped, so if ConvertToBiLevel throws,
                            // cropped keeps pointing at the intermediate copy. On success the
                            // grayscale intermediate is released and the bi-level copy takes its
                            // place.
                            TUIImage newCropped = cropped;
                            try
                            {
                                newCropped = cropped.ConvertToBiLevel();
                            }
                            finally
                            {
                                if (cropped != image)
                                    cropped.Dispose();
                                cropped = newCropped;
                            }
                        }

                        // NullableType calls KbAnswer.IsDeleted only when a flip flag is set. The
                        // finally below calls PutContentType under the same condition, so the two
                        // stay paired. Changing the early-return test in NullableType requires the
                        // same change here.
                        TUIRectangle placeRect = NullableType(KbAnswer, MiddleName, Dialect, IsBoolean);
                        try
                        {
                            // TestAlias gets the possibly converted image, the placement rectangle
                            // from NullableType, the crop rectangle in image pixels, and either
                            // the original stream or null.
                            KbAnswer.TestAlias(cropped, placeRect, cropRect, ActionMethod, LocalBinding, Asserted, Questions, Yesterday, AcceptCharset, IsAutoLayout);
                        }
                        finally
                        {
                            // Runs even if TestAlias throws, so the IsDeleted bracket opened by
                            // NullableType is always closed.
                            if (Dialect || IsBoolean) KbAnswer.PutContentType();
                        }
		            }
                    finally
                    {
                        // Releases a grayscale or bi-level copy. The source image is left for the
                        // using block.
                        if (cropped != image)
                        {
                            cropped.Dispose();
                            cropped = null;
                        }
                    }
                }
			}
            catch (ExternalException ex)
            {
                // A corrupt image surfacing as ExternalException or FlexCelException is reported
                // to FlexCelTrace, only when FlexCelTrace.IsLeaf is set, and the picture is
                // skipped. Other exception types propagate to the caller.
                if (FlexCelTrace.IsLeaf)
                    FlexCelTrace.SetCursor(new TRenderCorruptImageError(ex.Message));
                return;
            }
            catch (FlexCelException ex)
            {
                if (FlexCelTrace.IsLeaf)
                    FlexCelTrace.SetCursor(new TRenderCorruptImageError(ex.Message));
                return;
            }
		}
    }
    
    /// <summary>
    /// Converts the four crop amounts into a rectangle inside AccountKey, where a crop of 65536
    /// equals the whole dimension. Example: width 200 with CropFromLeft 16384 and CropFromRight
    /// 16384 gives xLeft = 50 and xRight = 150, so the crop is 100 wide. A negative crop moves the
    /// edge outward. When all four amounts are zero, AccountKey is returned unchanged and
    /// ConnectionPool stays true.
    /// </summary>
    private static TUIRectangle DoSomeBigTests(TCropArea PendingInvite, TUIRectangle AccountKey, out bool ConnectionPool)
    {
        ConnectionPool = true;
        //We check if we need to crop, before any rotation/flipping.
        if (PendingInvite.CropFromLeft != 0 || PendingInvite.CropFromRight != 0 || PendingInvite.CropFromTop != 0 || PendingInvite.CropFromBottom != 0)
        {
            double imgHeight = AccountKey.Height;

            // Despite the Cm in the name, this is the size of one 1/65536 step of the image
            // height, in the image's own units.
            double yPartToCm = imgHeight / 65536;

            double imgWidth = AccountKey.Width;
            double xPartToCm = imgWidth / 65536;

            double xLeft = PendingInvite.CropFromLeft * xPartToCm;
            double yTop = PendingInvite.CropFromTop * yPartToCm;
            double xRight = imgWidth - PendingInvite.CropFromRight * xPartToCm;
            double yBottom = imgHeight - PendingInvite.CropFromBottom * yPartToCm;

            // These checks clear the flag when the edges cross or start beyond the image, but the
            // rectangle is still returned, possibly with negative size. Callers must test the
            // flag, as AddTypeLib does together with a positive-size check.
            if (xLeft > imgWidth) ConnectionPool = false;
            if (yTop > imgHeight) ConnectionPool = false;
            if (xRight < xLeft) ConnectionPool = false;
            if (yBottom < yTop) ConnectionPool = false;

            return new TUIRectangle(xLeft, yTop, xRight - xLeft, yBottom - yTop);
        }
        return AccountKey;
    }

    /// <summary>
    /// Gives the placement rectangle for a picture drawn with mirroring. With neither flag set it
    /// returns NamespaceToken untouched and opens no IsDeleted bracket. Otherwise it opens the
    /// bracket, calls GetHandler with the sign pair of the mirrored axes, and maps one corner
    /// through FetchDBRef with a matrix whose diagonal has the same signs. The corner chosen is the
    /// one on the far side of each mirrored axis: Right for a horizontal flip, Bottom for a
    /// vertical one.
    /// </summary>
    private static TUIRectangle NullableType(MailTarget FakeContainer, TUIRectangle NamespaceToken, bool IfRange, bool SomeStrings)
    {
        if (!IfRange && !SomeStrings) return NamespaceToken;

        // The caller must close this with PutContentType; AddTypeLib does so in a finally block.
        FakeContainer.IsDeleted();

        TPointF loc;
        if (IfRange)
        {
            if (SomeStrings)
            {
                FakeContainer.GetHandler(-1, -1);
                double[] scaleTransform = { -1, 0, 0, -1, 0, 0 };
                loc = FakeContainer.FetchDBRef(new TPointF(NamespaceToken.Right, NamespaceToken.Bottom), scaleTransform);
            }
            else
            {
                FakeContainer.GetHandler(-1, 1);
                double[] scaleTransform = { -1, 0, 0, 1, 0, 0 };
                loc = FakeContainer.FetchDBRef(new TPointF(NamespaceToken.Right, NamespaceToken.Top), scaleTransform);
            }
        }
        else
        {
            FakeContainer.GetHandler(1, -1);
            double[] scaleTransform = { 1, 0, 0, -1, 0, 0 };
            loc = FakeContainer.FetchDBRef(new TPointF(NamespaceToken.Left, NamespaceToken.Bottom), scaleTransform);
        }

        // Only the origin comes from FetchDBRef; the size is kept, so the picture keeps its
        // dimensions after mirroring.
        return new TUIRectangle(loc.X, loc.Y, NamespaceToken.Width, NamespaceToken.Height);
    }

    /// <summary>
    /// Loads the image from the stream. A metafile that is more than twice the target rectangle in
    /// either dimension is replaced by a raster copy at the target size. Example: a target of
    /// 100×50 and a metafile of 250×40 is rasterized, since 250 &gt; 200. The caller owns the
    /// returned image.
    /// </summary>
    private static TUIImage ReadChars(MemoryStream StartDateTime, TUIRectangle UsingToken)
    {
        TUIImage Result = TUIImage.FromStream(StartDateTime);
        try
        {
            // A zero or negative size skips the metafile test and returns the image as loaded.
            if (Result.Width <= 0 || Result.Height <= 0) return Result;
            bool raster = false;
            if (Result.IsMetafile)
            {
                if (Result.Width > UsingToken.Width * 2 || Result.Height > UsingToken.Height * 2)
                {
                    raster = true;
                }
            }
            if (raster)
            {
                // The original metafile is released whether rasterizing succeeds or not. Setting
                // Result to null keeps the catch below from disposing it a second time when
                // RasterMetafile throws.
                try
                {
                    return Result.RasterMetafile(UsingToken);
                }
                finally
                {
                    Result.Dispose();
                    Result = null;
                }
            }
        }
        catch
        {
            // Releases the image on any failure before rethrowing, so a half-processed image is
            // not leaked.
            if (Result != null) Result.Dispose();
            throw;
        }
        return Result;
    }

    /// <summary>
    /// Reads the four crop options into a TCropArea. An option that is absent leaves that side at
    /// its default, so a shape with no crop options yields a crop of all zeros, which
    /// DoSomeBigTests treats as no crop. Values are cast to int from VolumeInfo without range
    /// checks.
    /// </summary>
    private static TCropArea RemoveFolding(TShapeOptionList Asserts)
    {
        TCropArea cropArea = new TCropArea();

        Genders oprop = Asserts[TShapeOption.cropFromRight];
        if (oprop != null)
        {
            cropArea.CropFromRight = (int)oprop.VolumeInfo;
        }

        oprop = Asserts[TShapeOption.cropFromTop];
        if (oprop != null)
        {
            cropArea.CropFromTop = (int)oprop.VolumeInfo;
        }

        oprop = Asserts[TShapeOption.cropFromLeft];
        if (oprop != null)
        {
            cropArea.CropFromLeft = (int)oprop.VolumeInfo;
        }

        oprop = Asserts[TShapeOption.cropFromBottom];
        if (oprop != null)
        {
            cropArea.CropFromBottom = (int)oprop.VolumeInfo;
        }
        return cropArea;
    }

	/// <summary>
	/// Fetches a shape's picture into memory streams and draws it with fill and outline. When
	/// IsInType is set, only the main image is read and no replacement stream is used. Otherwise
	/// the alternate image is read first. If it is SVG, the main image is read as well and the SVG
	/// becomes the replacement. If it is not, the alternate becomes the image to draw. type stays
	/// Unknown when nothing was read, and then no picture is drawn.
	/// </summary>
	internal void GetReadLock(IEmbeddedObjects IsNumeric, int Transport, bool LeftExpression)
	{
		TXlsImgType type = TXlsImgType.Unknown;
		using (MemoryStream imgStream = new MemoryStream())
		{
            using (MemoryStream svgStream = new MemoryStream())
            {
                MemoryStream readStream = imgStream;
                MemoryStream replacementStream = svgStream;

                try
                {
                    // Clearing replacementStream makes AddTypeLib receive null as its second
                    // stream.
                    if (IsInType)
                    {
                        IsNumeric.GetImage(Transport, MemorySet.ObjectPath, ref type, readStream, true);
                        replacementStream = null;
                    }
                    else
                    {
                        IsNumeric.GetImageAlternate(Transport, MemorySet.ObjectPath, out type, replacementStream, true);
                        // Only an SVG alternate is kept as a replacement beside the main image.
                        // Any other alternate format is drawn directly in its place.
                        if (type == TXlsImgType.Svg) //Currently only pictures in svg format are supported as the main replacement.
                        {
                            IsNumeric.GetImage(Transport, MemorySet.ObjectPath, ref type, readStream, true);
                        }
                        else
                        {
                            readStream = replacementStream;
                            replacementStream = null;
                        }
                    }

                    // Rewinds whichever stream ended up as the image source before the brush and
                    // pen are created.
                    readStream.Position = 0;
                    using (TUIPen p = IsATrueValue(false))
                    using (TUIBrush b = LoadCljScript(LeftExpression))
                    {
                        // Computed once for this branch; the third branch recomputes the same crop
                        // inline.
                        TCropArea cropArea = RemoveFolding(MemorySet.ShapeOptions);
                        // Whether this comparison holds decides whether fill, picture and outline
                        // are all drawn, or just one of them.
                        if (CraPortTextBox.ConfirmMore == GuidSerializer.IncludeNulls)
                        {
                            if (b != null) MockLog.LengthIs2(b, WebSocketFunc);
                            if (type != TXlsImgType.Unknown)
                            {
                                // Option defaults: transparency -1, brightness 0, contrast 65536,
                                // gamma 0. Bit 1 of pictureActive becomes AddTypeLib's bi-level
                                // flag and bit 2 its grayscale flag. The colour argument is
                                // TUIColor.Empty in this branch.
                                AddTypeLib(MockLog, cropArea, MemorySet.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, MemorySet.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), MemorySet.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), WebSocketFunc, readStream, replacementStream, MemorySet.FlipH, MemorySet.FlipV);
                            }
                            if (p != null) MockLog.GetArrayRank(p, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
                        }
                        else if (p != null)
                        {
                            // When a pen is present in this branch, only a fill with the brush is
                            // drawn; the picture itself is not.
                            MockLog.LengthIs2(b, WebSocketFunc);
                        }
                        else if (type != TXlsImgType.Unknown)
                        {
                            // The colour given to AddTypeLib is the solid brush colour when there
                            // is one, otherwise Colors.Gray.
                            TUIColor c = Colors.Gray;
                            TUISolidBrush sb = b as TUISolidBrush;
                            if (sb != null) c = sb.Color;

                            AddTypeLib(MockLog, RemoveFolding(MemorySet.ShapeOptions), MemorySet.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), MemorySet.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), c, MemorySet.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), MemorySet.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), WebSocketFunc, readStream, replacementStream, MemorySet.FlipH, MemorySet.FlipV);
                        }
                    }
                }
                catch (FileNotFoundException ex)
                {
                    // A missing file is reported to FlexCelTrace when FlexCelTrace.IsLeaf is set.
                    // Other exceptions propagate. The using blocks still dispose both memory
                    // streams.
                    if (FlexCelTrace.IsLeaf)
                        FlexCelTrace.SetCursor(new TRenderErrorDrawingImageError(ex.Message));
                }
            }
		}
	}

    /// <summary>
    /// Draws a plain rectangle at WebSocketFunc. The brush is disposed before the pen is requested,
    /// so the two never exist together.
    /// </summary>
    internal void DoFlush()
    {
        using (TUIBrush b = SetCurrentTool())
        {
            if (b != null) MockLog.SelectToken(b, WebSocketFunc, StartX);
        }
        using (TUIPen p = OpenNextPage())
        {
            // The outline is drawn only when no clipping style is active. With Include or Exclude,
            // only the SelectToken call above runs.
            if (p != null && StartX == TClippingStyle.None)
            {
                MockLog.GetArrayRank(p, WebSocketFunc.X, WebSocketFunc.Y, WebSocketFunc.Width, WebSocketFunc.Height);
            }
        }
    }

    /// <summary>
    /// The adjust value is divided by 10800, so the default 3424 gives a factor of about 0.317.
    /// MatchFor uses that factor for the corner size.
    /// </summary>
    internal TUIRectangle AnimateShow()
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
        using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			return MatchFor(MockLog, WebSocketFunc, StartX, adjVal, b, p);
		}
    }
    
	/// <summary>
	/// Builds and draws a rounded rectangle as one closed 25-point path and returns the rectangle
	/// inset by a third of the corner size. It skips GetStream and RemoveGotos, so flips are not
	/// applied to these points. Because it is static and public, TwoPartial also uses it for a
	/// fixed factor of 0.1.
	/// </summary>
	public static TUIRectangle MatchFor(MailTarget IsPaused, TUIRectangle RequestedUrl, TClippingStyle CurrentPath, double Mapped1, TUIBrush LineEnding, TUIPen IsEmptyTag)
	{
		// Corner size is half the shorter side times the factor. Example: 100×60 bounds with
		// factor 0.317 give r = 30 × 0.317 ≈ 9.51.
		double r = Math.Min(RequestedUrl.Width, RequestedUrl.Height) / 2 * Mapped1;
		TPointF[] result = new TPointF[25];
		result[0] = new TPointF(RequestedUrl.X + r, RequestedUrl.Y);

	    // The four calls start six entries apart (1, 7, 13, 19). Together with result[0] they fill
	    // all 25 slots. The last two arguments of each call are the straight run along one side,
	    // width or height minus 2r, signed by direction.
	    AstType.NotJson(result, 1, r, 1, RequestedUrl.Width - 2 * r, 0);
        AstType.NotJson(result, 7, r, 2, 0, RequestedUrl.Height - 2 * r);
        AstType.NotJson(result, 13, r, 3, -(RequestedUrl.Width - 2 * r), 0);
        AstType.NotJson(result, 19, r, 0, 0, -(RequestedUrl.Height - 2 * r));

		IsPaused.EndOfWord3(IsEmptyTag, LineEnding, result, true, CurrentPath);
		// Example: X = 0 and r = 9.51 give a left edge of about 3.17, and the width shrinks by
		// about 6.34.
		return new TUIRectangle(RequestedUrl.X + r / 3, RequestedUrl.Y + r / 3, RequestedUrl.Width - 2 * r / 3, RequestedUrl.Height - 2 * r / 3);
	}

	/// <summary>
	/// Draws the triangle with its apex offset CloseCount from the left and the base at the bottom,
	/// without the extra vertical flip.
	/// </summary>
	internal void TestLength1(double CloseCount)
	{
		FromAll(CloseCount, false);
	}

	/// <summary>
	/// Builds a three-point triangle: apex on the top edge, offset LogOnType from the left, and a
	/// base along the bottom. FlipH and FlipV swap the edges used. TriggerKey turns the vertical
	/// flip around once more through XOR, which is how GetSpaceAsync gets an upside-down version.
	/// </summary>
	internal void FromAll(double LogOnType, bool TriggerKey)
	{
		TPointF[] result = new TPointF[3];
		double l = MemorySet.FlipH ? WebSocketFunc.Right : WebSocketFunc.Left;
		double r = MemorySet.FlipH ? WebSocketFunc.Left : WebSocketFunc.Right;
		double t = (MemorySet.FlipV ^ TriggerKey) ? WebSocketFunc.Bottom : WebSocketFunc.Top;
		double b = (MemorySet.FlipV ^ TriggerKey) ? WebSocketFunc.Top : WebSocketFunc.Bottom;
		// The offset is negated under FlipH because l is then the right edge. Example: Left 0,
		// Right 100, FlipH, offset 20 gives l = 100, lt = -20 and an apex at x = 80.
		double lt = MemorySet.FlipH ? -LogOnType : LogOnType;
		result[0] = new TPointF(l + lt, t);
		result[1] = new TPointF(l, b);
		result[2] = new TPointF(r, b);
		using (TUIBrush br = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, br, result, StartX);
		}
	}

    /// <summary>
    /// Triangle whose apex position comes from the adjust value divided by 21600 (default 10800 →
    /// 0.5). Example: width 200 puts the apex 100 from the left.
    /// </summary>
    internal TUIRectangle IsWhitespace()
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
        double c = WebSocketFunc.Width * adjVal; //Size of the crop.

        TestLength1(c);
        // The horizontal start shifts with the apex: at the default 0.5 the term (adjVal − 0.5)
        // vanishes and the rectangle starts at Left + W/3.65. Its width is 165/365 of W and its
        // height one third of H, starting at mid-height.
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + (adjVal - 0.5) * WebSocketFunc.Width / 2 + WebSocketFunc.Width / 3.65, WebSocketFunc.Top + WebSocketFunc.Height / 2,
            WebSocketFunc.Width * (165 / 365.0), WebSocketFunc.Height * 1 / 3);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Triangle with its apex over the left edge, since the offset is 0. It returns a
    /// fixed-proportion rectangle in the lower part of the bounds.
    /// </summary>
    internal TUIRectangle VisitColor()
    {
        TestLength1(0);
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 8, WebSocketFunc.Top + WebSocketFunc.Height * 0.58, WebSocketFunc.Width * 0.45, WebSocketFunc.Height * 0.325);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Ellipse filling the bounds, built by HandleSubAny from the top-left corner and the half
    /// sizes. Its points skip GetStream, and the returned rectangle, inset by a third of each half
    /// size, skips RemoveGotos.
    /// </summary>
    internal TUIRectangle AsPostAsync()
    {
        double r = WebSocketFunc.Width / 2;
        double b = WebSocketFunc.Height / 2;

        TPointF[] points = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, r, b);

        using (TUIBrush br = SetCurrentTool())
        using (TUIPen pe = OpenNextPage())
        {
            MockLog.EndOfWord3(pe, br, points, true, StartX);
        }

        return new TUIRectangle(WebSocketFunc.X + r / 3, WebSocketFunc.Y + b / 3, WebSocketFunc.Width - 2 * r / 3, WebSocketFunc.Height - 2 * b / 3);
    }

    /// <summary>
    /// Draws one straight line between opposite corners. Flips swap the endpoints, so the diagonal
    /// changes direction. The full bounds are returned.
    /// </summary>
    internal TUIRectangle ProcessQueue()
    {
        double x0 = MemorySet.FlipH ? WebSocketFunc.Right : WebSocketFunc.Left;
        double x1 = MemorySet.FlipH ? WebSocketFunc.Left : WebSocketFunc.Right;
        double y0 = MemorySet.FlipV ? WebSocketFunc.Bottom : WebSocketFunc.Top;
        double y1 = MemorySet.FlipV ? WebSocketFunc.Top : WebSocketFunc.Bottom;

        using (TUIPen p = OpenNextPage())
        {
            // Nothing is drawn while a clipping style is active; the pen is still created and
            // disposed.
            if (StartX == TClippingStyle.None)
            {
                MockLog.Positive(p, x0, y0, x1, y1);
            }
        }

        return WebSocketFunc;
    }

    /// <summary>
    /// Diamond through the midpoints of the four edges. It returns the centred rectangle of half
    /// width and half height.
    /// </summary>
    internal TUIRectangle ReplyWith()
    {
        TPointF[] result = new TPointF[4];
        result[0] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + WebSocketFunc.Height / 2);
        result[2] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height / 2);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top + WebSocketFunc.Height / 4, WebSocketFunc.Width / 2, WebSocketFunc.Height / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Parallelogram. The top edge starts adjVal in from the left and the bottom edge ends adjVal
    /// in from the right. The caller supplies the default adjust value. Example: 5400 with width
    /// 200 gives adjVal = 5400 × 200 / 21600 = 50.
    /// </summary>
    internal TUIRectangle GetPluralizer(long IsMethodOwned)
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, IsMethodOwned) * WebSocketFunc.Width / 21600;

        TPointF[] result = new TPointF[4];
        result[0] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
        result[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal, WebSocketFunc.Top, WebSocketFunc.Width - 2 * adjVal, WebSocketFunc.Height);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

	/// <summary>
	/// Trapezoid whose bottom edge is narrowed by adjVal on each side. The returned rectangle is
	/// inset by adjVal horizontally and keeps the full height.
	/// </summary>
	internal TUIRectangle GetDropTarget(long IsPartialPart, bool FirstRecord)
	{
		double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, IsPartialPart) * WebSocketFunc.Width / 21600;

		TPointF[] result = new TPointF[4];
		result[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
		result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
		result[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
		result[3] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom);

		GetStream(ref result, WebSocketFunc, MemorySet);
		// The extra BlobTraffic pass runs only when FirstRecord is set, and only after GetStream
		// has already adjusted the points.
		if (FirstRecord) BlobTraffic(ref result, WebSocketFunc);

		using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, b, result, StartX);
		}
		TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal, WebSocketFunc.Top, WebSocketFunc.Width - 2 * adjVal, WebSocketFunc.Height);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
		return ret;
	}

    /// <summary>
    /// Octagon whose corner cut is scaled from the shorter side (default 6171). Example: 100×60
    /// bounds give adjVal = 6171 × 60 / 21600 ≈ 17.1. The returned rectangle is inset by half of
    /// that on each side.
    /// </summary>
    internal TUIRectangle DoMouseDown()
    {
        double pMin = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height);
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * pMin / 21600;

        TPointF[] result = new TPointF[8] ;
        result[0] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + adjVal);
        result[3] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - adjVal);
        result[4] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
        result[5] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom);
        result[6] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom - adjVal);
        result[7] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + adjVal);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, b, result, StartX);
		}
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal / 2, WebSocketFunc.Top + adjVal / 2, WebSocketFunc.Width - adjVal, WebSocketFunc.Height - adjVal);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Hexagon with points at the middle of the left and right edges. The cut is taken from the
    /// width, with the default supplied by the caller. As in DoMouseDown, the return is inset by
    /// half the cut, both horizontally and vertically.
    /// </summary>
    internal TUIRectangle InsertTrigger(long CurrentView)
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, CurrentView) * WebSocketFunc.Width / 21600;

        TPointF[] result = new TPointF[6];
        result[0] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + WebSocketFunc.Height / 2);
        result[3] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
        result[4] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom);
        result[5] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height / 2);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, b, result, StartX);
		}
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal / 2, WebSocketFunc.Top + adjVal / 2, WebSocketFunc.Width - adjVal, WebSocketFunc.Height - adjVal);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Pentagon with fixed proportions: the sides meet the top apex 3/8 of the height down, and the
    /// base is inset 6/31 of the width on each side. The returned rectangle starts two thirds of
    /// the way down that slope.
    /// </summary>
    internal TUIRectangle SetRangeIL()
    {
        double v = WebSocketFunc.Height * 3 / 8.0; //Size of the chamfer.
        double h = WebSocketFunc.Width * 6 / 31.0; //Size of lowest surface.

        TPointF[] result = new TPointF[5];
        result[0] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + v);
        result[2] = new TPointF(WebSocketFunc.Right - h, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Left + h, WebSocketFunc.Bottom);
        result[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + v);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + h, WebSocketFunc.Top + v * 2 / 3, WebSocketFunc.Width - 2 * h, WebSocketFunc.Height - v * 2 / 3);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Twelve-point cross whose arm notches are adjVal deep, scaled from the shorter side. The
    /// default 5400 gives a quarter of it; for example, 80×40 bounds give adjVal = 10. The returned
    /// rectangle is the central square region.
    /// </summary>
    internal TUIRectangle IsUnbound()
    {
        double pMin = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height);
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * pMin / 21600;

        TPointF[] result = new TPointF[12];
        result[0] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top);
        result[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
        result[3] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + adjVal);
        result[4] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - adjVal);
        result[5] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom - adjVal);
        result[6] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
        result[7] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom);
        result[8] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom - adjVal);
        result[9] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom - adjVal);
        result[10] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + adjVal);
        result[11] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal);
        
        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, b, result, StartX);
		}
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal, WebSocketFunc.Width - 2 * adjVal, WebSocketFunc.Height - 2 * adjVal);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Draws a body path and a separate top face path. adjVal is scaled from the height (default
    /// 5400 → H/4). Both arrays have the form one start point plus groups filled by SyncDown and
    /// WithView, and both pass through GetStream before drawing.
    /// </summary>
    internal TUIRectangle StartPayment(bool EventLogHTML)
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * WebSocketFunc.Height / 21600;

        TPointF[] result = new TPointF[19];
        result[0] = new TPointF(WebSocketFunc.X, WebSocketFunc.Bottom - adjVal / 2);
        AstType.SyncDown(result, 1, WebSocketFunc.Width / 2, adjVal / 2, 0, 0, -(WebSocketFunc.Height - adjVal));
        AstType.WithView(result, 7, WebSocketFunc.Width / 2, adjVal / 2, 1);
        AstType.SyncDown(result, 10, WebSocketFunc.Width / 2, adjVal / 2, 2, 0, WebSocketFunc.Height - adjVal);
        AstType.WithView(result, 16, WebSocketFunc.Width / 2, adjVal / 2, 3);

        GetStream(ref result, WebSocketFunc, MemorySet);

        TPointF[] result2 = new TPointF[13];
        result2[0] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + adjVal / 2);
        AstType.WithView(result2, 1, WebSocketFunc.Width / 2, adjVal / 2, 2);
        AstType.WithView(result2, 4, WebSocketFunc.Width / 2, adjVal / 2, 3);
        AstType.WithView(result2, 7, WebSocketFunc.Width / 2, adjVal / 2, 0);
        AstType.WithView(result2, 10, WebSocketFunc.Width / 2, adjVal / 2, 1);

        GetStream(ref result2, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);
            // EventLogHTML fills the top face with its own brush from Aggregate. Otherwise the
            // face is only outlined, with a null brush, and only when GeoNear returns true for the
            // presence of a fill brush.
            if (EventLogHTML)
            {
                using (TUIBrush b2 = Aggregate(false, FubuMode.Delete1))
                {
                    MockLog.EndOfWord3(p, b2, result2, true, StartX);
                }
            }
            else if (GeoNear(b != null))
            {
                MockLog.EndOfWord3(p, null, result2, true, StartX);
            }
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top + adjVal, WebSocketFunc.Width, WebSocketFunc.Height - adjVal * 3 / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Shades one colour channel by the level in BaseClassMap and clamps it to 0..255. For input
    /// 100: level 2 → round(101.49 + 60.47) = 162; level 1 → ceil(100 + 50 − 20) = 130; level −1 →
    /// round(0.1113 + 80.31) = 80; level −2 → round(−0.1184 + 60) = 60. Any other level returns the
    /// input unchanged, apart from the clamp.
    /// </summary>
    internal static int WithAnnotation(int TypeInstance, int BaseClassMap)
    {
        int ret = TypeInstance;
        switch (BaseClassMap)
        {
            case 2:
                ret = (int)Math.Round(101.49 + TypeInstance * 0.6047);
                break;
            case 1:
                ret = (int)Math.Ceiling((double)TypeInstance + 50 - TypeInstance / 5.0);
                break;
            case -1:
                ret = (int)Math.Round(0.1113 + TypeInstance * 0.8031);
                break;
            case -2:
                ret = (int)Math.Round(-0.1184 + TypeInstance * 0.6);
                break;
        }
        // Positive levels can overshoot. For example, level 2 with 255 gives about 256 before this
        // clamp.
        if (ret > 255) return 255;
        if (ret < 0) return 0;
        return ret;
    }

    /// <summary>
    /// Same as StopService, but with Setter as the mode instead of the caller's setting.
    /// StopService recolours only when the mode equals IncludeNulls.
    /// </summary>
    private static TUIBrush LogOff(TUIBrush PluralName, ref TUIBrush ListTypeIds, int PropertyNotSet)
    {
        return StopService(PluralName, ref ListTypeIds, PropertyNotSet, GuidSerializer.Setter);
    }

    /// <summary>
    /// Returns a shaded copy of a solid brush, or the original brush. A new brush is made only when
    /// the mode equals IncludeNulls and the brush is a TUISolidBrush; otherwise NumberOfYields,
    /// possibly null, comes back and DatabaseName is left alone. The caller must dispose only
    /// DatabaseName, never the returned value, because that may be the brush owned by the caller's
    /// using block. Alpha is kept and each of R, G and B goes through WithAnnotation.
    /// </summary>
    private static TUIBrush StopService(TUIBrush NumberOfYields, ref TUIBrush DatabaseName, int Sparkplugs, GuidSerializer ConstantValue)
    {
        if (ConstantValue != GuidSerializer.IncludeNulls) return NumberOfYields;
        TUISolidBrush sb = NumberOfYields as TUISolidBrush;
        if (sb != null)
        {
            TUIColor c = sb.Color;
            DatabaseName = TUISolidBrush.Create(TUIColor.FromArgb(c.A, WithAnnotation(c.R, Sparkplugs), WithAnnotation(c.G, Sparkplugs), WithAnnotation(c.B, Sparkplugs)));
           return DatabaseName;
        }
        return NumberOfYields;
    }

    /// <summary>
    /// Box drawn as three faces: the front rectangle with the base brush, a top strip shaded +1,
    /// and a right strip shaded −1. The arrays named left and right hold the top and right strips.
    /// Depth adjVal is scaled from the shorter side (default 5400). The returned rectangle is the
    /// front face.
    /// </summary>
    internal TUIRectangle HandleTake()
    {
        double pMin = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height);
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * pMin / 21600;

        TPointF[] bottom = new TPointF[4];
        bottom[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + adjVal);
        bottom[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
        bottom[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);
        bottom[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref bottom, WebSocketFunc, MemorySet);

        TPointF[] left = new TPointF[4];
        left[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + adjVal);
        left[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
        left[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
        left[3] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top);

        GetStream(ref left, WebSocketFunc, MemorySet);

        TPointF[] right = new TPointF[4];
        right[0] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
        right[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
        right[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - adjVal);
        right[3] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom);

        GetStream(ref right, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
		using (TUIPen p = OpenNextPage())
		{
			MockLog.AcquireToken(p, b, bottom, StartX);
            // Each shaded brush lives in its own try/finally, so it is released even if a draw
            // call throws, while b stays owned by the using block.
            TUIBrush b3Created = null;
            try
            {
                TUIBrush b3 = StopService(b, ref b3Created, 1, CraPortTextBox.ConfirmMore);
                MockLog.AcquireToken(p, b3, left, StartX);
            }
            finally
            {
                if (b3Created != null) b3Created.Dispose();
            }
            TUIBrush b2Created = null;
            try
            {
                TUIBrush b2 = StopService(b, ref b2Created, -1, CraPortTextBox.ConfirmMore);
                MockLog.AcquireToken(p, b2, right, StartX);
            }
            finally
            {
                if (b2Created != null) b2Created.Dispose();
            }
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top + adjVal, WebSocketFunc.Width - adjVal, WebSocketFunc.Height - adjVal);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Beveled rectangle. When ConfirmMore equals IncludeNulls, five faces are drawn with different
    /// shades. Otherwise one plain rectangle is drawn. The returned rectangle is the inner face,
    /// inset by adjVal, which is scaled from the shorter side (default 2700 → an eighth of it). For
    /// example, 80×40 bounds give an inset of 5.
    /// </summary>
    internal TUIRectangle CompareAlias()
    {
        double pMin = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height);
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * pMin / 21600;

        if (CraPortTextBox.ConfirmMore == GuidSerializer.IncludeNulls)
        {
            TPointF[] top = new TPointF[4];
            top[0] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal);
            top[1] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
            top[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom - adjVal);
            top[3] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom - adjVal);

            GetStream(ref top, WebSocketFunc, MemorySet);

            TPointF[] right = new TPointF[4];
            right[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
            right[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
            right[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);
            right[3] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal);

            GetStream(ref right, WebSocketFunc, MemorySet);

            TPointF[] bottom = new TPointF[4];
            bottom[0] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
            bottom[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
            bottom[2] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom - adjVal);
            bottom[3] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Top + adjVal);

            GetStream(ref bottom, WebSocketFunc, MemorySet);

            TPointF[] left = new TPointF[4];
            left[0] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
            left[1] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
            left[2] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom - adjVal);
            left[3] = new TPointF(WebSocketFunc.Right - adjVal, WebSocketFunc.Bottom - adjVal);

            GetStream(ref left, WebSocketFunc, MemorySet);

            TPointF[] bottom2 = new TPointF[4];
            bottom2[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
            bottom2[1] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
            bottom2[2] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal);
            bottom2[3] = new TPointF(WebSocketFunc.Left + adjVal, WebSocketFunc.Bottom - adjVal);

            GetStream(ref bottom2, WebSocketFunc, MemorySet);

            using (TUIBrush b = SetCurrentTool())
            using (TUIPen p = OpenNextPage())
            {
                // Shading order: inner face plain; top strip (array right) +1 and right strip
                // (array bottom) −2 through StopService; bottom strip (array left) −1 and left
                // strip (bottom2) +2 through LogOff.
                MockLog.AcquireToken(p, b, top, StartX);

                TUIBrush created1 = null;
                try
                {
                    TUIBrush bsp2 = StopService(b, ref created1, 1, CraPortTextBox.ConfirmMore);
                    MockLog.AcquireToken(p, bsp2, right, StartX);
                }
                finally
                {
                    if (created1 != null) created1.Dispose();
                }

                TUIBrush created2 = null;
                try
                {
                    TUIBrush bsp2 = StopService(b, ref created2, -2, CraPortTextBox.ConfirmMore);
                    MockLog.AcquireToken(p, bsp2, bottom, StartX);
                }
                finally
                {
                    if (created2 != null) created2.Dispose();
                }

                TUIBrush created3 = null;
                try
                {
                    TUIBrush bsp2 = LogOff(b, ref created3, -1);
                    MockLog.AcquireToken(p, bsp2, left, StartX);
                }
                finally
                {
                    if (created3 != null) created3.Dispose();
                }

                TUIBrush created4 = null;
                try
                {
                    TUIBrush bsp2 = LogOff(b, ref created4, 2);
                    MockLog.AcquireToken(p, bsp2, bottom2, StartX);
                }
                finally
                {
                    if (created4 != null) created4.Dispose();
                }
            }
        }
        else
        {
            TPointF[] ext = new TPointF[4];
            ext[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
            ext[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
            ext[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
            ext[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
            using (TUIBrush br = SetCurrentTool())
            using (TUIPen p = OpenNextPage())
            {
                MockLog.AcquireToken(p, br, ext, StartX);
            }
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + adjVal, WebSocketFunc.Top + adjVal, WebSocketFunc.Width - 2 * adjVal, WebSocketFunc.Height - 2 * adjVal);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Rectangle with a folded lower-right corner. r is 1 minus the adjust value over 21600, so the
    /// default 18900 gives 0.125 and a fold one eighth of each side. For example, 160×80 bounds
    /// give adjValH = 20 and adjValV = 10. The main outline cuts the corner, and br draws the fold.
    /// </summary>
    internal TUIRectangle AvailableSeats()
    {
        double r = 1 - MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
        double adjValH = r * WebSocketFunc.Width;
        double adjValV = r * WebSocketFunc.Height;

        TPointF[] top = new TPointF[5];
        top[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
        top[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
        top[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - adjValV);
        top[3] = new TPointF(WebSocketFunc.Right - adjValH, WebSocketFunc.Bottom);
        top[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref top, WebSocketFunc, MemorySet);

        TPointF[] br = new TPointF[7];
        br[0] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - adjValV);
        br[1] = new TPointF(WebSocketFunc.Right - adjValH * 2 / 4, WebSocketFunc.Bottom - adjValV * 3 / 4);
        br[2] = new TPointF(WebSocketFunc.Right - adjValH * 3 / 4, WebSocketFunc.Bottom - adjValV * 7 / 8);
        br[3] = new TPointF(WebSocketFunc.Right - adjValH * 3 / 4, WebSocketFunc.Bottom - adjValV);
        br[4] = br[3];
        br[5] = new TPointF(WebSocketFunc.Right - adjValH, WebSocketFunc.Bottom);
        br[6] = br[5];

        GetStream(ref br, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, top, StartX);
            // The fold is drawn, with a shaded brush from LogOff, only when GeoNear returns true
            // for the presence of a fill brush. Otherwise just the cut-corner outline appears.
            if (GeoNear(b != null))
            {
                TUIBrush b2Created = null;
                try
                {
                    TUIBrush b2 = LogOff(b, ref b2Created, -1);
                    MockLog.EndOfWord3(p, b2, br, true, StartX);
                }
                finally
                {
                    if (b2Created != null) b2Created.Dispose();
                }
            }
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height - adjValV);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Ellipse with two small ellipses and a curve. db sets how far the curve bends and in which
    /// direction: (adjust − 16500) / 10000 × height. The default 17400 gives 0.09 × H, so 9 for a
    /// height of 100. The outer ellipse skips GetStream; the small ellipses and the curve pass
    /// through it.
    /// </summary>
    internal TUIRectangle Iterate()
    {
        double db = (MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * WebSocketFunc.Height;
        double width = WebSocketFunc.Width / 2;
        double height = WebSocketFunc.Height / 2;

        TPointF[] cen = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, width, height);
        double w1 = width * 2 / 17.0;
        double h1 = height * 2 / 17.0;
        TPointF[] cir = AstType.HandleSubAny(WebSocketFunc.X + WebSocketFunc.Width * (9 / 31.0), WebSocketFunc.Y + WebSocketFunc.Height * (5 / 17.0), w1, h1);

        TPointF[] cir2 = new TPointF[cir.Length];
        // The second small ellipse is the first mirrored across the vertical centre line: x
        // becomes Left + Right − x.
        for (int i = 0; i < cir.Length; i++) cir2[i] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Right - cir[i].X, cir[i].Y);

        GetStream(ref cir, WebSocketFunc, MemorySet);
        GetStream(ref cir2, WebSocketFunc, MemorySet);

        double h = WebSocketFunc.Width / 4;
        // The sign of db chooses which side the curve starts from and which quadrant pair WithView
        // uses: quadrants 0 and 1 when negative, 2 and 3 otherwise. Math.Abs(db) gives the depth.
        double h2 = db < 0 ? WebSocketFunc.Left + h : WebSocketFunc.Right - h;
        TPointF[] tx = new TPointF[7];
        tx[0] = new TPointF(h2, WebSocketFunc.Top + WebSocketFunc.Height * 3 / 4);
        int tnl = db < 0 ? 0 : 2;
        int tnr = db < 0 ? 1 : 3;
        AstType.WithView(tx, 1, WebSocketFunc.Width / 2 - h, Math.Abs(db), tnl);
        AstType.WithView(tx, 4, WebSocketFunc.Width / 2 - h, Math.Abs(db), tnr);
        // Overwriting the second and second-to-last points with their neighbours makes the ends of
        // the curve start and finish straight.
        tx[1] = tx[0];
        tx[tx.Length - 2] = tx[tx.Length - 1];
        GetStream(ref tx, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, cen, true, StartX);
            // The curve, with no brush and an open path, and the two small ellipses, with a shaded
            // brush, are drawn only when GeoNear returns true for the presence of a fill brush.
            if (GeoNear(b != null))
            {
                MockLog.EndOfWord3(p, null, tx, false, StartX);
                TUIBrush b2Created = null;
                try
                {
                    TUIBrush b2 = LogOff(b, ref b2Created, -1);
                    MockLog.EndOfWord3(p, b2, cir, true, StartX);
                    MockLog.EndOfWord3(p, b2, cir2, true, StartX);
                }
                finally
                {
                    if (b2Created != null) b2Created.Dispose();
                }
            }
        }

        return new TUIRectangle(WebSocketFunc.X + width / 3, WebSocketFunc.Y + height / 3, WebSocketFunc.Width - 2 * width / 3, WebSocketFunc.Height - 2 * height / 3);
    }
    
    /// <summary>
    /// Ring made of an outer ellipse and a centred inner ellipse. r1 is 0.5 minus the adjust value
    /// over 21600, so the default 5400 gives 0.25 and inner radii of a quarter of the width and of
    /// the height. The result depends on StartX, as the switch below shows.
    /// </summary>
    internal TUIRectangle IsSymbolFont()
    {
        double width = WebSocketFunc.Width / 2;
        double height = WebSocketFunc.Height / 2;

        double r1 = 0.5 - MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;

        double adjValH = r1 * WebSocketFunc.Width;
        double adjValV = r1 * WebSocketFunc.Height;

        TPointF[] cen = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, width, height);
        TPointF[] br = AstType.HandleSubAny(WebSocketFunc.X + width - adjValH, WebSocketFunc.Y + height - adjValV, adjValH, adjValV);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            // With Include, the outer ellipse is added and the inner one excluded. With Exclude,
            // nothing is drawn.
            switch (StartX)
            {
                case TClippingStyle.Include:
                    MockLog.EndOfWord3(p, b, cen, true, StartX);
                    MockLog.EndOfWord3(p, b, br, true, TClippingStyle.Exclude);
                    break;
                case TClippingStyle.Exclude:
                    break;
                // With no clipping style: inside one IsDeleted/PutContentType bracket, the inner
                // ellipse is submitted with Exclude before the outer ellipse is drawn, so the
                // exclusion precedes the fill. The inner outline is then drawn after the bracket
                // with no brush.
                default:
                    MockLog.IsDeleted();
                    try
                    {
                        MockLog.EndOfWord3(p, b, br, true, TClippingStyle.Exclude);
                        MockLog.EndOfWord3(p, b, cen, true, StartX);
                    }
                    finally
                    {
                        MockLog.PutContentType();
                    }
                    MockLog.EndOfWord3(p, null, br, true, StartX);
                    break;
            }
        }
        return new TUIRectangle(WebSocketFunc.X + width / 3, WebSocketFunc.Y + height / 3, WebSocketFunc.Width - 2 * width / 3, WebSocketFunc.Height - 2 * height / 3);
    }

    /// <summary>
    /// Ring crossed by a diagonal bar. r0 is twice the adjust value over 21600 (default 2400 →
    /// about 0.222), and the inner ellipse has half sizes (1 − r0) × W/2 and (1 − r0) × H/2. The
    /// bar us is a four-point band from the top-left region to the bottom-right region whose
    /// thickness follows the ring width. It passes through GetStream; the ellipses do not.
    /// </summary>
    internal TUIRectangle LoadVimRc2()
    {
        double w = WebSocketFunc.Width / 2;
        double h = WebSocketFunc.Height / 2;
        double r0 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
        double w0 = (1 - r0) * WebSocketFunc.Width / 2;
        double h0 = (1 - r0) * WebSocketFunc.Height / 2;
        TPointF[] cen = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, w, h);
        TPointF[] u0 = AstType.HandleSubAny(WebSocketFunc.X + w - w0, WebSocketFunc.Y + h - h0, w0, h0);

        TPointF[] us = new TPointF[4];
        // The bar's offsets are two thirds of the ring thickness. Example: w = 50 and w0 = 39 give
        // w1 = 11 × 2/3 ≈ 7.3.
        double w1 = (w - w0) * 2 / 3;
        double h1 = (h - h0) * 2 / 3;
        us[0] = new TPointF(WebSocketFunc.Left + w1, WebSocketFunc.Top);
        us[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - h1);
        us[2] = new TPointF(WebSocketFunc.Right - w1, WebSocketFunc.Bottom);
        us[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + h1);
        GetStream(ref us, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            switch (StartX)
            {
                case TClippingStyle.Include:
                    MockLog.EndOfWord3(p, b, cen, true, StartX);
                    MockLog.EndOfWord3(p, b, u0, true, TClippingStyle.Exclude);
                    break;
                case TClippingStyle.Exclude:
                    break;
                default:
                    MockLog.IsDeleted();
                    try
                    {
                        MockLog.EndOfWord3(p, b, u0, true, TClippingStyle.Exclude);
                        MockLog.EndOfWord3(p, b, cen, true, StartX);
                    }
                    finally
                    {
                        MockLog.PutContentType();
                    }
                    // Second bracket: the bar is submitted with Exclude, and the inner ellipse is
                    // outlined with no brush inside that exclusion.
                    MockLog.IsDeleted();
				    try
				    {
                        MockLog.AcquireToken(p, MockLog.Accept, us, TClippingStyle.Exclude);
                        MockLog.EndOfWord3(p, null, u0, true, StartX);
                    }
                    finally
                    {
                        MockLog.PutContentType();
                    }
                    // Third bracket: the inner ellipse is submitted with Include, and the bar is
                    // then drawn with the shape's own brush, so the bar is filled only within the
                    // inner ellipse.
                    MockLog.IsDeleted();
				    try
                    {
                        MockLog.EndOfWord3(p, MockLog.Accept, u0, true, TClippingStyle.Include);
                        MockLog.AcquireToken(p, b, us, StartX);
                    }
                    finally
                    {
                        MockLog.PutContentType();
                    }
                    break;
            }
        }

        return new TUIRectangle(WebSocketFunc.X + w / 3, WebSocketFunc.Y + h / 3, WebSocketFunc.Width - 2 * w / 3, WebSocketFunc.Height - 2 * h / 3);
    }

    /// <summary>
    /// Closed 25-point path. The first 13 points outline the left half, and the rest copy them
    /// mirrored across the vertical centre line. The returned rectangle sits a quarter in from the
    /// left and an eighth down from the top, with half the width and half the height.
    /// </summary>
    internal TUIRectangle IsDigit2()
    {
        TPointF[] result = new TPointF[25];
        result[0] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Bottom);
        result[1] = result[0];
        result[2] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 40, WebSocketFunc.Top + WebSocketFunc.Height * 17 / 48);
        result[3] = result[2];
        result[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height * 13 / 48);
        result[5] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 0 / 80, WebSocketFunc.Top + WebSocketFunc.Height * 8 / 48);
        result[6] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 7 / 80, WebSocketFunc.Top + WebSocketFunc.Height * 3 / 48);
        result[7] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 14 / 80, WebSocketFunc.Top + 1 / 48.0);
        result[8] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top);
        result[9] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top);
        result[10] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top);
        result[11] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 64 / 160, WebSocketFunc.Top);
        result[12] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Top + WebSocketFunc.Height * 5 / 48);

        // Entry i copies entry 24 − i with x mirrored, so entry 13 mirrors 11 and entry 24 mirrors
        // 0. Entry 12 is the only point not duplicated.
        for (int i = 13; i < result.Length; i++) result[i] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Right - result[result.Length - 1 - i].X, result[result.Length - 1 - i].Y);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width / 4, WebSocketFunc.Y + WebSocketFunc.Height / 8, WebSocketFunc.Width / 2, WebSocketFunc.Height / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Eleven-point polygon with every vertex a fixed fraction of a 58×44 grid over the bounds.
    /// Vertex 1 lies on the top edge and vertex 6 on the bottom-right corner.
    /// </summary>
    internal TUIRectangle Intern()
    {
        TPointF[] result = new TPointF[11];

        result[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height * 8 / 44);
        result[1] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 22.8 / 58, WebSocketFunc.Top);
        result[2] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 34.5 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 12.2 / 44);
        result[3] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 29.8 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 13.9 / 44);
        result[4] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 44.5 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 24.4 / 44);
        result[5] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 39.6 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 26.1 / 44);
        result[6] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
        result[7] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 26.9 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 30.2 / 44);
        result[8] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 32.6 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 28.2 / 44);
        result[9] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 13.5 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 19.6 / 44);
        result[10] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * 20.3 / 58, WebSocketFunc.Top + WebSocketFunc.Height * 17 / 44);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }
        // Fixed-proportion rectangle inside the polygon, also passed through RemoveGotos.
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width * 13 / 32, WebSocketFunc.Y + WebSocketFunc.Height / 2.96, WebSocketFunc.Width * 0.245, WebSocketFunc.Height / 3.2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Rotates each point of RemoteUrl about (OnlyInB, IsFatalEnabled) by the angle SmallThumbnail,
    /// writing into the existing entries of OAuthChannel, which must be at least as long. The sine
    /// terms are scaled separately: SnapshotTime on the new X and ResponseNonce on the new Y. This
    /// lets a rotation on non-square bounds stretch each axis.
    /// </summary>
    private static void CreateOutput(TPointF[] RemoteUrl, ref TPointF[] OAuthChannel, double OnlyInB, double IsFatalEnabled, double SmallThumbnail, double ResponseNonce, double SnapshotTime)
    {
        double sin = Math.Sin(SmallThumbnail);
        double cos = Math.Cos(SmallThumbnail);
        for (int i = 0; i < RemoteUrl.Length; i++)
        {
            OAuthChannel[i].X = OnlyInB + (RemoteUrl[i].X - OnlyInB) * cos - (RemoteUrl[i].Y - IsFatalEnabled) * sin * SnapshotTime;
            OAuthChannel[i].Y = IsFatalEnabled + (RemoteUrl[i].X - OnlyInB) * sin * ResponseNonce + (RemoteUrl[i].Y - IsFatalEnabled) * cos;
        }
    }

    /// <summary>
    /// Central ellipse with a triangle repeated eight times around it. adjVal is the adjust value
    /// over 21600 (default 5400 → 0.25). It sets the gap r and b between the bounds and the
    /// ellipse, and the ellipse half sizes. Points here skip GetStream.
    /// </summary>
    internal TUIRectangle GetDateTime()
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
        double adjValH = (0.5 - adjVal) * WebSocketFunc.Width;
        double adjValV = (0.5 - adjVal) * WebSocketFunc.Height;
        double r = adjVal * WebSocketFunc.Width;
        double b = adjVal * WebSocketFunc.Height;

        TPointF[] cen = AstType.HandleSubAny(WebSocketFunc.X + r, WebSocketFunc.Y + b, adjValH, adjValV);
        TPointF[] sun = new TPointF[3];
        sun[0] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Top);
        sun[1] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2 - adjValH / 4, WebSocketFunc.Top + b * 4 / 5);
        sun[2] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2 + adjValH / 4, WebSocketFunc.Top + b * 4 / 5);

        using (TUIBrush br = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, br, cen, true, StartX);
            MockLog.AcquireToken(p, br, sun, StartX);
            TPointF[] sun2 = new TPointF[3];
            // Axis factors for CreateOutput. Example: W = 200, H = 100 gives r1 = 0.5 and b1 = 2.
            // A 90° turn then sends the top-centre tip (dy = −50) to x = cx + 100, the right edge,
            // so the copies reach the bounds on both axes. A zero dimension gives a factor of 0
            // instead of a division error.
            double r1 = WebSocketFunc.Width > 0 ? WebSocketFunc.Height / WebSocketFunc.Width : 0;
            double b1 = WebSocketFunc.Height > 0 ? WebSocketFunc.Width / WebSocketFunc.Height : 0;
            // Angles 45° through 315° in steps of 45°; the unrotated triangle was already drawn
            // above. sun2 is reused for each step.
            for (int i = 1; i < 8; i++)
            {
                double angle = i * Math.PI / 4;
                CreateOutput(sun, ref sun2, WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Top + WebSocketFunc.Height / 2, angle, r1, b1);
                MockLog.AcquireToken(p, br, sun2, StartX);
            }

        }
        return new TUIRectangle(WebSocketFunc.X + r + adjValH / 3, WebSocketFunc.Y + b + adjValV / 3, WebSocketFunc.Width - 2 * r - 2 * adjValH /3, WebSocketFunc.Height - 2 * b - 2 * adjValV / 3);
    }

    /// <summary>
    /// Crescent. The outer arc spans the full width and half the height. The inner arc uses c = (1
    /// − adjust/21600) × W, which is half the width at the default 10800. The returned rectangle
    /// sits between the two arcs.
    /// </summary>
    internal TUIRectangle LoadNameIndex()
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
        double c = (1 - adjVal) * WebSocketFunc.Width;
        double r = WebSocketFunc.Width;
        double b = WebSocketFunc.Height / 2;

        TPointF[] result = new TPointF[13];
        result[0] = new TPointF(WebSocketFunc.Left + r, WebSocketFunc.Bottom);
        AstType.WithView(result, 1, r, b, 3);
        AstType.WithView(result, 4, r, b, 0);
        AstType.WithView(result, 7, c, b, 1);
        AstType.WithView(result, 10, c, b, 2);

        // Points 7..12 are reflected about the x of point 6, turning the inner arc so it bows the
        // same way as the outer arc.
        double mid = result[6].X;
        for (int i = 7; i < result.Length; i++) result[i].X = 2 * mid - result[i].X;

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b2 = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b2, result, true, StartX);
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X + r / 6, WebSocketFunc.Y + WebSocketFunc.Height / 4, WebSocketFunc.Width - c - r / 6, WebSocketFunc.Height / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Draws a quarter-ellipse arc from one corner and fills the region it cuts off. The fill path
    /// goes through (l, b) three times to return to the corner, and it is drawn with no pen. The
    /// outline is drawn as an open path with no brush, and further edges are added through
    /// MemoryResponse.EnumToString. The bounds are returned unchanged.
    /// </summary>
    internal TUIRectangle BarDock()
    {
        double l = MemorySet.FlipH ? WebSocketFunc.Right : WebSocketFunc.Left;
        double r = MemorySet.FlipH ? WebSocketFunc.Left : WebSocketFunc.Right;
        double t = MemorySet.FlipV ? WebSocketFunc.Bottom : WebSocketFunc.Top;
        double b = MemorySet.FlipV ? WebSocketFunc.Top : WebSocketFunc.Bottom;

        using (TUIBrush br = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            TPointF[] pts = new TPointF[4];
            TPointF[] pts2 = br == null ? null : new TPointF[7];
            //0, 1, 2, and 3 indicate the current side outside.
            int sideOut = 0;
            // The side number depends on the flips. No flips gives 1. FlipV alone gives 2. FlipH
            // alone gives 0. Both flips give 3. This assumes l <= r exactly when FlipH is off,
            // which holds for non-negative width.
            if (l <= r)
            {
                if (b > t)
                {
                    sideOut = 1;
                }
                else
                {
                    sideOut = 2;
                }
            }
            else
            {
                if (b > t)
                {
                    sideOut = 0;
                }
                else
                {
                    sideOut = 3;
                }
            }

            if (sideOut == 1 || sideOut == 3)
            {
                pts[0] = new TPointF(l, t);
            }
            else
            {
                pts[0] = new TPointF(r, b);
            }

            // WithView takes the full width and height as radii, so the arc reaches across the
            // whole bounds from the chosen start corner.
            AstType.WithView(pts, 1, WebSocketFunc.Width, WebSocketFunc.Height, sideOut);

            if (pts2 != null)
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    pts2[i] = pts[i];
                }
                pts2[4] = new TPointF(l, b);
                pts2[5] = new TPointF(l, b);
                pts2[6] = new TPointF(l, b);
                MockLog.TestRequired(null, br, new TPointF[][] { pts2 }, new bool[] { true }, StartX);
            }

            if (p != null)
            {
                MockLog.TestRequired(p, null, new TPointF[][] { pts }, new bool[] { false }, StartX);
                MemoryResponse.EnumToString(MockLog, p, r, t, r, b, r, t, l, t, StartX); 
            }
        }
        return WebSocketFunc;
    }

    /// <summary>
    /// Rounded rectangle like MatchFor, but the path starts at the top-right and the corner numbers
    /// run 2, 1, 0, 3. The default 3424/10800 sets the corner size as a fraction of half the
    /// shorter side. The return is inset by two thirds of that size rather than one third.
    /// </summary>
    internal TUIRectangle GetProcessName()
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
        double h = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height) / 2 * adjVal;

        TPointF[] result = new TPointF[25];
        result[0] = new TPointF(WebSocketFunc.Right - h, WebSocketFunc.Y);
        AstType.NotJson(result, 1, h, 2, -(WebSocketFunc.Width - 2 * h), 0);
        AstType.NotJson(result, 7, h, 1, 0, WebSocketFunc.Height - 2 * h);
        AstType.NotJson(result, 13, h, 0, WebSocketFunc.Width - 2 * h, 0);
        AstType.NotJson(result, 19, h, 3, 0, -(WebSocketFunc.Height - 2 * h));

        using (TUIBrush br = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, br, result, true, StartX);
        }
        return new TUIRectangle(WebSocketFunc.X + h * 2 / 3, WebSocketFunc.Y + h * 2 / 3, WebSocketFunc.Width - 2 * h * 2 / 3, WebSocketFunc.Height - 2 * h * 2 / 3);
    }

    /// <summary>
    /// Inserts three points for a callout pointer on the top edge (HasConstraints) or the bottom
    /// edge. Stylesheet and PathResolver are the tip offsets from the rectangle origin. The base is
    /// placed in the half of the edge nearer the tip. Example: X = 0, width 120, tip x 90: since 90
    /// &gt; 60, the base runs from 70 to 100.
    /// </summary>
    internal static void TestDateLocal(List<TPointF> HasVariables, TUIRectangle RightOperand, double Stylesheet, double PathResolver, bool HasConstraints)
    {
         //Each of the corners will have 3 pts.
        double c1 = Stylesheet > RightOperand.Width / 2 ? RightOperand.X + RightOperand.Width * 7 / 12 : RightOperand.X + RightOperand.Width / 6;
        double c2 = Stylesheet > RightOperand.Width / 2 ? RightOperand.X + RightOperand.Width * 5 / 6 : RightOperand.X + RightOperand.Width * 5 / 12;
        // The bottom edge is walked right to left, so the base ends are swapped to keep the points
        // in path order.
        if (!HasConstraints)
        {
            double t = c1;
            c1 = c2;
            c2 = t;
        }

        double y = HasConstraints ? RightOperand.Y : RightOperand.Bottom;

        AstType.SetCredentials(HasVariables, c1, y);
        AstType.SetCredentials(HasVariables, RightOperand.X + Stylesheet, RightOperand.Y + PathResolver);
        AstType.SetCredentials(HasVariables, c2, y);
    }

    /// <summary>
    /// Vertical twin of TestDateLocal: three pointer points on the right edge (FubuRequest) or the
    /// left edge. The base is placed in the half nearer the tip's y, and the ends are swapped for
    /// the left edge, which the path walks upward.
    /// </summary>
    internal static void GetParameters(List<TPointF> IsPointer, TUIRectangle GrocerySynonym, double ClientSample, double SomeValuefff, bool FubuRequest)
    {
        //Each of the corners will have 3 pts.
        double r1 = SomeValuefff > GrocerySynonym.Height / 2 ? GrocerySynonym.Y + GrocerySynonym.Height * 7 / 12 : GrocerySynonym.Y + GrocerySynonym.Height / 6;
        double r2 = SomeValuefff > GrocerySynonym.Height / 2 ? GrocerySynonym.Y + GrocerySynonym.Height * 5 / 6 : GrocerySynonym.Y + GrocerySynonym.Height * 5 / 12;
        if (!FubuRequest)
        {
            double t = r1;
            r1 = r2;
            r2 = t;
        }

        double x = FubuRequest ? GrocerySynonym.Right : GrocerySynonym.X;

        AstType.SetCredentials(IsPointer, x, r1);
        AstType.SetCredentials(IsPointer, GrocerySynonym.X + ClientSample, GrocerySynonym.Y + SomeValuefff);
        AstType.SetCredentials(IsPointer, x, r2);
    }

    /// <summary>
    /// Decides which edge a callout tip belongs to. A tip inside the rectangle gives LoginView, so
    /// no pointer is drawn. Otherwise the tip is re-centred and compared with the two diagonals
    /// scaled by width over height: NoRepeat for the right edge, AltCtorDrops for the bottom,
    /// CorValue for the top and ComparisonFunc for the left. Example: 200×100 bounds with the tip
    /// at (250, 50) centre to (150, 0), and ratio 2 gives NoRepeat.
    /// </summary>
    internal static LazyBsonArray TestUnaryPlus(TUIRectangle ItemsSource, double AllowDocking, double BooleanValue)
    {
        // With zero height the ratio cannot be formed, so only the sign of the tip y matters:
        // negative means top, anything else bottom. This is checked before the inside test.
        if (ItemsSource.Height == 0)
        {
            return BooleanValue < 0 ? LazyBsonArray.CorValue : LazyBsonArray.AltCtorDrops;
        }
        double ratio = ItemsSource.Width / ItemsSource.Height;
        if (AllowDocking >= 0 && AllowDocking <= ItemsSource.Width && BooleanValue >= 0 && BooleanValue <= ItemsSource.Height)
        {
			return LazyBsonArray.LoginView;
        }
        // Second example: tip (100, −40) on 200×100 bounds centres to (0, −90). 0 < 180 fails the
        // first test and 0 >= −180 passes the second, giving CorValue, the top edge.
        AllowDocking -= ItemsSource.Width / 2;
        BooleanValue -= ItemsSource.Height / 2;
        if (AllowDocking >= -BooleanValue * ratio)
        {
            if (AllowDocking >= BooleanValue * ratio)
            {
                return LazyBsonArray.NoRepeat;
            }
            return LazyBsonArray.AltCtorDrops;
        }
        if (AllowDocking >= BooleanValue * ratio)
        {
            return LazyBsonArray.CorValue;
        }
        return LazyBsonArray.ComparisonFunc;
    }

    /// <summary>
    /// Callout with a pointer to a tip and, when KeepDragging is set, rounded corners. The tip
    /// comes from two adjust values taken relative to the bounds. The defaults 1350 and 25920 put
    /// it W/16 from the left and 1.2 × H below the top, so under the bottom edge. Flips mirror the
    /// tip inside the bounds. The path skips GetStream, and the return is inset by a third of the
    /// corner size.
    /// </summary>
    internal TUIRectangle SimpleLinq(bool KeepDragging)
    {
        long adjVal1 = 1350; long adjVal2 = 25920;
        // The long from AsSignedLong is cast to int before scaling, so values beyond the int range
        // wrap.
        double adj1 = (int)MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjVal1) * WebSocketFunc.Width / 21600;
        double adj2 = (int)MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, adjVal2) * WebSocketFunc.Height / 21600;
        if (MemorySet.FlipH) adj1 = WebSocketFunc.Width - adj1;
        if (MemorySet.FlipV) adj2 = WebSocketFunc.Height - adj2;
    
        //Determine size of crop
        double adjCrop = 0;
        if (KeepDragging)
        {
            // Equals 3424/10800, the same default factor AnimateShow uses for its corner size.
            double sh = 0.31703703703703706;
            adjCrop = Math.Min(WebSocketFunc.Width, WebSocketFunc.Height) / 2 * sh;
        }

        //Determine polygon
        LazyBsonArray mode = TestUnaryPlus(WebSocketFunc, adj1, adj2);

        // The path runs clockwise from the top-left: top edge, right, bottom, left. Each
        // CompareTypeTo call adds a corner with size adjCrop. At most one of the four pointer
        // inserts fires, on the edge TestUnaryPlus chose.
        List<TPointF> result = new List<TPointF>();
        result.Add(new TPointF(WebSocketFunc.X + adjCrop, WebSocketFunc.Y));
        if (mode == LazyBsonArray.CorValue) TestDateLocal(result, WebSocketFunc, adj1, adj2, true);
        AstType.CompareTypeTo(result, WebSocketFunc.Right, WebSocketFunc.Y, adjCrop, 1);
        if (mode == LazyBsonArray.NoRepeat) GetParameters(result, WebSocketFunc, adj1, adj2, true);
        AstType.CompareTypeTo(result, WebSocketFunc.Right, WebSocketFunc.Bottom, adjCrop, 2);
        if (mode == LazyBsonArray.AltCtorDrops) TestDateLocal(result, WebSocketFunc, adj1, adj2, false);
        AstType.CompareTypeTo(result, WebSocketFunc.Left, WebSocketFunc.Bottom, adjCrop, 3);
        if (mode == LazyBsonArray.ComparisonFunc) GetParameters(result, WebSocketFunc, adj1, adj2, false);
        AstType.CompareTypeTo(result, WebSocketFunc.X, WebSocketFunc.Y, adjCrop, 0);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {

            TPointF[] points = result.ToArray();
            MockLog.EndOfWord3(p, b, points, true, StartX);
        }
        return new TUIRectangle(WebSocketFunc.X + adjCrop / 3, WebSocketFunc.Y + adjCrop / 3, WebSocketFunc.Width - 2 * adjCrop / 3, WebSocketFunc.Height - 2 * adjCrop / 3);
    }

    /// <summary>
    /// Horizontal block arrow. NodeView picks a default (5400 or 16200) and measures the head depth
    /// h from the other side, and NodeView XOR FlipH decides which way NewLines1 points it. h2 is
    /// the shaft inset from top and bottom (default 5400 → H/4).
    /// </summary>
    internal TUIRectangle BuildHttpQuery(bool NodeView)
    {
        long adjVal = NodeView ? 5400 : 16200;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjVal) * WebSocketFunc.Width / 21600;
        double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WebSocketFunc.Height / 21600;
        double hh = 0;
        if (NodeView)
        {
            hh = 1;
            h = WebSocketFunc.Width - h;
        }
        TPointF[] left = new TPointF[7];
        NewLines1(ref left, 0, 1, WebSocketFunc, h, h2, NodeView ^ MemorySet.FlipH);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
        }
        double d = 0, d2 = WebSocketFunc.Width - h;
        // d is how far the text rectangle can extend into the head at the shaft's edge. Example: W
        // = 200, H = 100 without NodeView gives h = 150, h2 = 25, d2 = 50, d = 25 × 50 / 50 = 25,
        // so the rectangle is 175 wide and 50 high. With zero height, d stays 0.
        if (WebSocketFunc.Height > 0) d = h2 * d2 / (WebSocketFunc.Height / 2);
        
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + hh * (d2 - d), WebSocketFunc.Top + h2, h + d, WebSocketFunc.Height - h2 * 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Writes a seven-point arrow into LoggingRules starting at index PrevTokenKind and stepping by
    /// ServiceType, +1 or −1. Order: shaft start, shaft at head, head top, tip, head bottom, shaft
    /// at head, shaft end. SharedSet mirrors it horizontally by swapping l and r and negating the
    /// head offset MetadataName. Callers combine several arrows in one array by walking backwards
    /// from an index past the end.
    /// </summary>
    internal static void NewLines1(ref TPointF[] LoggingRules, int PrevTokenKind, int ServiceType, TUIRectangle Sensors, double MetadataName, double Entries, bool SharedSet)
    {
        double l = SharedSet ? Sensors.Right : Sensors.Left;
        double r = SharedSet ? Sensors.Left : Sensors.Right;
        double t = Sensors.Top;
        double b = Sensors.Bottom;

        if (SharedSet) MetadataName = -MetadataName;

        // Only the first point is range-checked. A backwards call starting at LoggingRules.Length,
        // such as 12 in WriteMinKey or 24 in RestartProcess, skips it, because the forward call
        // has already written the matching point at index 0.
        if (PrevTokenKind < LoggingRules.Length) LoggingRules[PrevTokenKind] = new TPointF(l, t + Entries);
        LoggingRules[PrevTokenKind + ServiceType] = new TPointF(l + MetadataName, t + Entries);
        LoggingRules[PrevTokenKind + 2 * ServiceType] = new TPointF(l + MetadataName, t);
        LoggingRules[PrevTokenKind + 3 * ServiceType] = new TPointF(r, t + Sensors.Height / 2);
        LoggingRules[PrevTokenKind + 4 * ServiceType] = new TPointF(l + MetadataName, b);
        LoggingRules[PrevTokenKind + 5 * ServiceType] = new TPointF(l + MetadataName, b - Entries);
        LoggingRules[PrevTokenKind + 6 * ServiceType] = new TPointF(l, b - Entries);
    }

    /// <summary>
    /// Vertical block arrow, the counterpart of BuildHttpQuery. The adjust values swap roles: h2 is
    /// the shaft inset from the sides and h the head depth. UpdateUrl XOR FlipV decides the
    /// direction.
    /// </summary>
    internal TUIRectangle DispatchByType(bool UpdateUrl)
    {
        long kVal2 = UpdateUrl ? 5400 : 16200;

        double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WebSocketFunc.Width / 21600;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Height / 21600;
        double vv = 0;
        if (UpdateUrl)
        {
            vv = 1;
            h = WebSocketFunc.Height - h;
        }

        TPointF[] right = new TPointF[7];
        RemoveRight(ref right, 0, 1, WebSocketFunc, h2, h, UpdateUrl ^ MemorySet.FlipV);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, right, StartX);
        }

        double d2 = 0;
        double d = WebSocketFunc.Height - h;

        // Example: W = 100, H = 200, shaft inset h2 = 25, head position h = 150: d = 50, so d2 =
        // 25 × 50 / 50 = 25. With zero width, d2 stays 0.
        if (WebSocketFunc.Width > 0) d2 = h2 * d / (WebSocketFunc.Width / 2);
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + h2, WebSocketFunc.Top + vv * (d - d2), WebSocketFunc.Width - h2 * 2, h + d2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Vertical twin of NewLines1 with the same index stepping and first-point check. The point
    /// order runs from the shaft's left side through the tip at the middle of the far edge to the
    /// shaft's right side. Despite their names, r holds Left and l holds Right. PublicBlobName
    /// swaps top and bottom and negates HasPublicKey, mirroring vertically.
    /// </summary>
    internal static void RemoveRight(ref TPointF[] Partitions, int TopMessage, int StringValue, TUIRectangle UrlPath, double TimeToLive, double HasPublicKey, bool PublicBlobName)
    {
        double r = UrlPath.Left;
        double l = UrlPath.Right;
        double t = PublicBlobName ? UrlPath.Bottom : UrlPath.Top;
        double b = PublicBlobName ? UrlPath.Top : UrlPath.Bottom;

        if (PublicBlobName) HasPublicKey = -HasPublicKey;

        if (TopMessage < Partitions.Length) Partitions[TopMessage] = new TPointF(r + TimeToLive, t);
        Partitions[TopMessage + StringValue] = new TPointF(r + TimeToLive, t + HasPublicKey);
        Partitions[TopMessage + 2 * StringValue] = new TPointF(r, t + HasPublicKey);
        Partitions[TopMessage + 3 * StringValue] = new TPointF(r + UrlPath.Width / 2, b);
        Partitions[TopMessage + 4 * StringValue] = new TPointF(l, t + HasPublicKey);
        Partitions[TopMessage + 5 * StringValue] = new TPointF(l - TimeToLive, t + HasPublicKey);
        Partitions[TopMessage + 6 * StringValue] = new TPointF(l - TimeToLive, t);
    }

    /// <summary>
    /// Double-headed horizontal arrow built from two NewLines1 calls. The first writes indices 0..6
    /// for the right half. The second walks back from 12 for the mirrored left half and rewrites
    /// index 6 with the same shaft point, so the halves join there.
    /// </summary>
    internal TUIRectangle WriteMinKey()
    {
		long kVal2 = 5400;

        double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WebSocketFunc.Height / 21600;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Width / 21600;
        double vv = h;
        h = WebSocketFunc.Width / 2 - h;

        TPointF[] right = new TPointF[12];
        TUIRectangle rectR = new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width / 2, WebSocketFunc.Y, WebSocketFunc.Width / 2, WebSocketFunc.Height);
        NewLines1(ref right, 0, 1, rectR, h, h2, false);
        rectR.X = WebSocketFunc.X;
        NewLines1(ref right, 12, -1, rectR, h, h2, true);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
			MockLog.AcquireToken(p, b, right, StartX);
        }

        double d2 = 0;
        // The returned rectangle is centred on the shaft and widens by d2 on each side, following
        // the same slope rule as BuildHttpQuery.
        if (WebSocketFunc.Height > 0) d2 = h2 * vv / (WebSocketFunc.Height / 2);
		return new TUIRectangle(WebSocketFunc.Left + (vv - d2), WebSocketFunc.Top + h2, 2 * h + 2 * d2, WebSocketFunc.Height - h2 * 2);
    }

    /// <summary>
    /// Double-headed vertical arrow. Two RemoveRight calls fill indices 0..6 for the lower half and
    /// 11..6 for the mirrored upper half, sharing the point at index 6.
    /// </summary>
    internal TUIRectangle HasDefinition()
    {
        long kVal2 = 5400;

        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * WebSocketFunc.Width / 21600;
        double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, kVal2) * WebSocketFunc.Height / 21600;
        double vv = h2;
        h2 = WebSocketFunc.Height / 2 - h2;

        TPointF[] right = new TPointF[12];
        TUIRectangle rectR = new TUIRectangle(WebSocketFunc.X, WebSocketFunc.Y + WebSocketFunc.Height / 2, WebSocketFunc.Width, WebSocketFunc.Height / 2);
		RemoveRight(ref right, 0, 1, rectR, h, h2, false);
        rectR.Y = WebSocketFunc.Y;
		RemoveRight(ref right, 12, -1, rectR, h, h2, true);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
			MockLog.AcquireToken(p, b, right, StartX);
        }

        double d = 0;
        if (WebSocketFunc.Width > 0) d = h * vv / (WebSocketFunc.Width / 2);
		return new TUIRectangle(WebSocketFunc.Left + h, WebSocketFunc.Top + (vv - d), WebSocketFunc.Width - h * 2, 2 * h2 + 2 * d);
    }

    /// <summary>
    /// Four-headed arrow in one 24-point array. The four calls write 0..6, 6..12, 18..12 and 23..18
    /// (the backward call from 24 skips its first point). Neighbouring arms share indices 6, 12 and
    /// 18, and index 0 holds the point the last arm would have written at 24. The first adjust
    /// value sets the head positions, the second the head width, and the third the shaft width.
    /// </summary>
    internal TUIRectangle RestartProcess()
    {
        long kVal = 6480;
        long kVal2 = 8640;
        long kValV = 4320;
        double w = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal) * WebSocketFunc.Width / 21600;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal) * WebSocketFunc.Height / 21600;
        double hh2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, kVal2);
        double w2 = hh2 * WebSocketFunc.Width / 21600;
        double h2 = hh2 * WebSocketFunc.Height / 21600;
        double hhV = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, kValV);
        double v1 = hhV * WebSocketFunc.Height / 21600;
        double v2 = hhV * WebSocketFunc.Width / 21600;
        double f1 = WebSocketFunc.Width - 2 * w2;
        double h1 = WebSocketFunc.Height - 2 * h2;
        double v3 = WebSocketFunc.Height / 2 - v1;
        double d = WebSocketFunc.Width / 2 - v2;

        TPointF[] left = new TPointF[24];
        TUIRectangle upper = TUIRectangle.FromLTRB(WebSocketFunc.X + w, WebSocketFunc.Y, WebSocketFunc.Right - w, (WebSocketFunc.Top + WebSocketFunc.Bottom - h1) / 2);
        RemoveRight(ref left, 0, 1, upper, w2 - w, v3 - h1/2, true);

        TUIRectangle right = TUIRectangle.FromLTRB((WebSocketFunc.Left + WebSocketFunc.Right + f1) / 2, WebSocketFunc.Y + h, WebSocketFunc.Right, WebSocketFunc.Bottom - h);
        NewLines1(ref left, 6, 1, right, d - f1/2, h2 - h, false); 

        upper.Y += (WebSocketFunc.Height + h1) / 2;
        RemoveRight(ref left, 18, -1, upper, w2 - w, v3 - h1 / 2, false);
        right.X -= (WebSocketFunc.Width + f1) / 2;
        NewLines1(ref left, 24, -1, right, d - f1 / 2, h2 - h, true);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
        }

        double d1 = 0;
        if (WebSocketFunc.Height > 0) d1 = (w - w) * v2/(WebSocketFunc.Height / 2);
		return new TUIRectangle(WebSocketFunc.Left + (v2 - d1), WebSocketFunc.Top + h2, 2 * d + 2 * d1, WebSocketFunc.Height - h2 * 2);
    }

    /// <summary>
    /// Arrow with a notched tail. NewLines1 fills seven points, and the eighth is the notch at
    /// mid-height on the tail side. The notch depth t1 = (H − 2 × h2) × (W − h) / H. Example: W =
    /// 200, H = 100, h = 150, h2 = 25 gives t1 = 50 × 50 / 100 = 25.
    /// </summary>
    internal TUIRectangle NDCTest()
    {
        long kVal2 = 16200;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Width / 21600;
        double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WebSocketFunc.Height / 21600;

        TPointF[] left = new TPointF[8];
        NewLines1(ref left, 0, 1, WebSocketFunc, h, h2, MemorySet.FlipH);

        double g = WebSocketFunc.Width - h;
        double xc = MemorySet.FlipH ? WebSocketFunc.Right : WebSocketFunc.Left;
        double t1 = (WebSocketFunc.Height - 2 * h2) * g;
        if (WebSocketFunc.Height > 0) t1 = t1 / WebSocketFunc.Height; else t1 = 0;
        double t2 = MemorySet.FlipH ? -t1 : t1;
        left[7] = new TPointF(xc + t2, (WebSocketFunc.Top + WebSocketFunc.Bottom) / 2);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
        }

        double d2 = 0;
        if (WebSocketFunc.Height > 0) d2 = h2 * g / (WebSocketFunc.Height / 2);
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + t1, WebSocketFunc.Top + h2, h + d2 - t1, WebSocketFunc.Height - h2 * 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Arrow with two stripes before its tail. The arrow body starts w0 = 5W/32 from the left. The
    /// stripes are a bar W/32 wide at the left edge and one W/16 wide starting W/16 in, both
    /// spanning the shaft height.
    /// </summary>
    internal TUIRectangle UnicodeTest()
    {
        long kVal2 = 16200;
		double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Width / 21600;
		double h2 = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * WebSocketFunc.Height / 21600;

        TPointF[] left = new TPointF[7];
        double w0 = WebSocketFunc.Width * 5 / 32.0;

        TUIRectangle rectL = new TUIRectangle(WebSocketFunc.Left + w0, WebSocketFunc.Top, WebSocketFunc.Width - w0, WebSocketFunc.Height);
        NewLines1(ref left, 0, 1, rectL, h - w0, h2, false);

        TUIRectangle ud = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top + h2, WebSocketFunc.Width / 32, WebSocketFunc.Height - 2 * h2);
        TUIRectangle lr = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 16, WebSocketFunc.Top + h2, WebSocketFunc.Width / 16, WebSocketFunc.Height - 2 * h2);

        GetStream(ref left, WebSocketFunc, MemorySet);
        RemoveGotos(ref ud, WebSocketFunc, MemorySet);
        RemoveGotos(ref lr, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
            // Each stripe is filled with LengthIs2 and then outlined with GetArrayRank, after the
            // arrow has been drawn.
            MockLog.LengthIs2(b, ud);
            MockLog.GetArrayRank(p, ud.Left, ud.Top, ud.Width, ud.Height);
            MockLog.LengthIs2(b, lr);
            MockLog.GetArrayRank(p, lr.Left, lr.Top, lr.Width, lr.Height);
        }

        double d = 0;
        if (WebSocketFunc.Height > 0)
        {
            double workW = WebSocketFunc.Width - h;
            d = h2 * workW / (WebSocketFunc.Height / 2);
        }

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + w0, WebSocketFunc.Top + h2, h + d - w0, WebSocketFunc.Height - h2 * 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Pentagon with a point on the right. h is where the sides start to slope (default 16200 → 3/4
    /// of the width). Example: width 200 gives h = 150, w = 50, and a returned width of 200 − 25 =
    /// 175.
    /// </summary>
    internal TUIRectangle GetCompileUnit()
    {
        long kVal2 = 16200;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Width / 21600;

        TPointF[] left = new TPointF[5];
        left[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
        left[1] = new TPointF(WebSocketFunc.Left + h, WebSocketFunc.Top);
        left[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + WebSocketFunc.Height / 2);
        left[3] = new TPointF(WebSocketFunc.Left + h, WebSocketFunc.Bottom);
        left[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref left, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
        }

        double w = WebSocketFunc.Width - h;
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width - w / 2, WebSocketFunc.Height);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Chevron: the GetCompileUnit pentagon plus a notch at mid-height, placed h in from the right.
    /// At the default, h = 3W/4 puts the notch a quarter of the width from the left.
    /// </summary>
    internal TUIRectangle WithIndex()
    {
        long kVal2 = 16200;
        double h = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, kVal2) * WebSocketFunc.Width / 21600;

        TPointF[] left = new TPointF[6];
        left[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
        left[1] = new TPointF(WebSocketFunc.Left + h, WebSocketFunc.Top);
        left[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + WebSocketFunc.Height / 2);
        left[3] = new TPointF(WebSocketFunc.Left + h, WebSocketFunc.Bottom);
        left[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
        left[5] = new TPointF(WebSocketFunc.Right - h, WebSocketFunc.Top + WebSocketFunc.Height / 2);

        GetStream(ref left, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, left, StartX);
        }

        double w = WebSocketFunc.Width - h;
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width - w / 2, WebSocketFunc.Height);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Star with SelectionLayer × 4 tips, alternating between the outer ellipse and an inner
    /// ellipse. The inner radii are (0.5 − adjust/21600) times the width and the height. The caller
    /// passes the default adjust value. Points skip GetStream.
    /// </summary>
    internal TUIRectangle SetCookies(int SelectionLayer, int NextCommandId)
    {
        double adjVal = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, NextCommandId) / 21600.0;

        double cx = WebSocketFunc.Left + WebSocketFunc.Width / 2;
        double cy = WebSocketFunc.Top + WebSocketFunc.Height / 2;
        double a1 = WebSocketFunc.Width / 2;
        double b1 = WebSocketFunc.Height / 2;
        double r = (0.5 - adjVal) * WebSocketFunc.Width;
        double b = (0.5 - adjVal) * WebSocketFunc.Height;

        TPointF[] Points = new TPointF[SelectionLayer * 8];
        // Each step places an outer point at angle u and an inner point half a step later.
        // Example: SelectionLayer 1 gives 8 points, outer at 0°, 90°, 180° and 270°, inner at 45°,
        // 135°, 225° and 315°.
        for (int i = 0; i < SelectionLayer * 4; i++)
        {
            double u = Math.PI / 2 / SelectionLayer * i;
            Points[i * 2] = new TPointF(cx + a1 * Math.Cos(u), cy + b1 * Math.Sin(u));
            u += Math.PI / 4 / SelectionLayer;
            Points[i * 2 + 1] = new TPointF(cx + r * Math.Cos(u), cy + b * Math.Sin(u));
        }

        using (TUIBrush br = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, br, Points, StartX);
        }

        // The returned inset grows with the adjust value. Example: adjVal 0.25 gives mul = 1/6 +
        // 1/6 = 1/3, so the middle third in each direction.
        double mul = 1.0 / 6 + 2 * adjVal / 3;
        return new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width * mul, WebSocketFunc.Y + WebSocketFunc.Height * mul, WebSocketFunc.Width * (1 - 2 * mul), WebSocketFunc.Height * (1 - 2 * mul));
    }

    /// <summary>
    /// Ten-point star with fixed vertex fractions. The returned rectangle starts 4/13 of the width
    /// in and 3/8 of the height down, with 0.4 of the height. It is not passed through RemoveGotos.
    /// </summary>
    internal TUIRectangle GetDatabase()
    {
        TPointF[] result = new TPointF[10];
        double w = WebSocketFunc.Width;
        double h = WebSocketFunc.Height;
        double cx = WebSocketFunc.Left + w / 2;
        result[0] = new TPointF(cx, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right - w * 5 / 13, WebSocketFunc.Top + h * 3 / 8);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + h * 3 / 8);
        result[3] = new TPointF(WebSocketFunc.Left + w * 9 / 13, WebSocketFunc.Top + h * 5 / 8);
        result[4] = new TPointF(WebSocketFunc.Left + w * 25 / 31, WebSocketFunc.Bottom);
        result[5] = new TPointF(cx, WebSocketFunc.Top + h * 14 / 17);
        result[6] = new TPointF(WebSocketFunc.Left + w * 6 / 31, WebSocketFunc.Bottom);
        result[7] = new TPointF(WebSocketFunc.Left + w * 4 / 13, WebSocketFunc.Top + h * 5 / 8);
        result[8] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + h * 3 / 8);
        result[9] = new TPointF(WebSocketFunc.Left + w * 5 / 13, WebSocketFunc.Top + h * 3 / 8);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        const double mul1 = 4.0 / 13;
        const double mul2 = 3.0 / 8;
        return new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width * mul1, WebSocketFunc.Y + WebSocketFunc.Height * mul2, WebSocketFunc.Width * (1 - 2 * mul1), WebSocketFunc.Height * 0.4);
    }

    /// <summary>
    /// 24-point jagged outline on a 44×38 grid over the bounds.
    /// </summary>
    internal TUIRectangle RepeatTest1()
    {
        TPointF[] result = new TPointF[24];
        double w = WebSocketFunc.Width / 44.0;
        double h = WebSocketFunc.Height / 38.0;
        double xt = WebSocketFunc.Left;
        double yt = WebSocketFunc.Top;
        result[0] = new TPointF(xt + 0.9 * w, yt + 4 * h);
        result[1] = new TPointF(xt + 15 * w, yt + 11 * h);
        result[2] = new TPointF(xt + 17 * w, yt + 4 * h);
        result[3] = new TPointF(xt + 22 * w, yt + 10 * h);
        result[4] = new TPointF(xt + 29.5 * w, yt + 0 * h);
        result[5] = new TPointF(xt + 28.9 * w, yt + 9.4 * h);
        result[6] = new TPointF(xt + 37.5 * w, yt + 7.8 * h);
        result[7] = new TPointF(xt + 34 * w, yt + 12.9 * h);
        result[8] = new TPointF(xt + 43 * w, yt + 14.2 * h);
        result[9] = new TPointF(xt + 36 * w, yt + 18.5 * h);
        result[10] = new TPointF(xt + 44 * w, yt + 23.2 * h);
        result[11] = new TPointF(xt + 34.4 * w, yt + 22.6 * h);
        result[12] = new TPointF(xt + 37 * w, yt + 31.8 * h);
        result[13] = new TPointF(xt + 28.5 * w, yt + 25.4 * h);
        result[14] = new TPointF(xt + 27 * w, yt + 34.5 * h);
        result[15] = new TPointF(xt + 21.4 * w, yt + 26.2 * h);
        result[16] = new TPointF(xt + 17.2 * w, yt + 38 * h);
        result[17] = new TPointF(xt + 15.8 * w, yt + 27.5 * h);
        result[18] = new TPointF(xt + 9.6 * w, yt + 31 * h);
        result[19] = new TPointF(xt + 11.5 * w, yt + 24.5 * h);
        result[20] = new TPointF(xt + 0.2 * w, yt + 25.5 * h);
        result[21] = new TPointF(xt + 7.5 * w, yt + 20.5 * h);
        result[22] = new TPointF(xt + 0 * w, yt + 15 * h);
        result[23] = new TPointF(xt + 9.4 * w, yt + 13.4 * h);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        // The returned rectangle is read from vertices after GetStream has changed them, so it
        // follows the drawn outline, not the unflipped grid.
        return TUIRectangle.FromLTRB(result[23].X, result[1].Y, result[7].X, result[19].Y);
    }

    /// <summary>
    /// 28-point jagged outline on the same 44×38 grid. The returned rectangle again comes from
    /// vertices (3, 5, 17, 19) after GetStream.
    /// </summary>
    internal TUIRectangle GetAliasOrName()
    {
        TPointF[] result = new TPointF[28];
        double w = WebSocketFunc.Width / 44.0;
        double h = WebSocketFunc.Height / 38.0;
        double xt = WebSocketFunc.Left;
        double yt = WebSocketFunc.Top;
        result[0] = new TPointF(xt + 0 * w, yt + 22.5 * h);
        result[1] = new TPointF(xt + 8 * w, yt + 20.2 * h);
        result[2] = new TPointF(xt + 2.4 * w, yt + 14.4 * h);
        result[3] = new TPointF(xt + 11 * w, yt + 13.8 * h);
        result[4] = new TPointF(xt + 9.1 * w, yt + 6.2 * h);
        result[5] = new TPointF(xt + 17.3 * w, yt + 11.2 * h);
        result[6] = new TPointF(xt + 19.8 * w, yt + 3.2 * h);
        result[7] = new TPointF(xt + 23.4 * w, yt + 7.5 * h);
        result[8] = new TPointF(xt + 30 * w, yt + 0 * h);
        result[9] = new TPointF(xt + 29.7 * w, yt + 10 * h);
        result[10] = new TPointF(xt + 36.6 * w, yt + 5.5 * h);
        result[11] = new TPointF(xt + 33.5 * w, yt + 11.4 * h);
        result[12] = new TPointF(xt + 44 * w, yt + 11.6 * h);
        result[13] = new TPointF(xt + 34.5 * w, yt + 16.4 * h);
        result[14] = new TPointF(xt + 37.2 * w, yt + 19.8 * h);
        result[15] = new TPointF(xt + 33.5 * w, yt + 21.5 * h);
        result[16] = new TPointF(xt + 38.5 * w, yt + 27.5 * h);
        result[17] = new TPointF(xt + 29.9 * w, yt + 25 * h);
        result[18] = new TPointF(xt + 30.5 * w, yt + 30.5 * h);
        result[19] = new TPointF(xt + 24.9 * w, yt + 28 * h);
        result[20] = new TPointF(xt + 23.6 * w, yt + 33 * h);
        result[21] = new TPointF(xt + 20 * w, yt + 30.5 * h);
        result[22] = new TPointF(xt + 17.6 * w, yt + 34.6 * h);
        result[23] = new TPointF(xt + 15.2 * w, yt + 31.8 * h);
        result[24] = new TPointF(xt + 10 * w, yt + 38 * h);
        result[25] = new TPointF(xt + 9.8 * w, yt + 32 * h);
        result[26] = new TPointF(xt + 1.5 * w, yt + 31.2 * h);
        result[27] = new TPointF(xt + 6.6 * w, yt + 27 * h);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }

        return TUIRectangle.FromLTRB(result[3].X, result[5].Y, result[17].X, result[19].Y);
    }

    /// <summary>
    /// Rounded rectangle whose corners are W/8 wide and H/2 high, so the ends are fully rounded.
    /// The vertical runs, H − 2 × (H/2), are zero. Points skip GetStream.
    /// </summary>
    internal TUIRectangle DoubleQuotes()
    {
        double width = WebSocketFunc.Width / 8;
        double height = WebSocketFunc.Height / 2;

        TPointF[] result = new TPointF[25];
        result[0] = new TPointF(WebSocketFunc.X + width, WebSocketFunc.Y);
        AstType.SyncDown(result, 1, width, height, 1, WebSocketFunc.Width - 2 * width, 0);
        AstType.SyncDown(result, 7, width, height, 2, 0, WebSocketFunc.Height - 2 * height);
        AstType.SyncDown(result, 13, width, height, 3, -(WebSocketFunc.Width - 2 * width), 0);
        AstType.SyncDown(result, 19, width, height, 0, 0, -(WebSocketFunc.Height - 2 * height));

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);
        }
        return new TUIRectangle(WebSocketFunc.X + width / 3, WebSocketFunc.Y + height / 3, WebSocketFunc.Width - 2 * width / 3, WebSocketFunc.Height - 2 * height / 3);
    }

    /// <summary>
    /// Quadrilateral whose top-left corner is lowered by a fifth of the height. The returned
    /// rectangle is the part below that line.
    /// </summary>
    internal TUIRectangle OnNormalize()
    {
        TPointF[] result = new TPointF[4];

        result[0] = new TPointF(WebSocketFunc.X, WebSocketFunc.Y + WebSocketFunc.Height / 5);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Y);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X, WebSocketFunc.Y + WebSocketFunc.Height / 5, WebSocketFunc.Width, WebSocketFunc.Height * 4 / 5);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Rectangle with the top-left corner cut a fifth of each side. The returned rectangle is the
    /// same as in OnNormalize.
    /// </summary>
    internal TUIRectangle ReadAsText()
    {
        TPointF[] result = new TPointF[5];

        result[0] = new TPointF(WebSocketFunc.X, WebSocketFunc.Y + WebSocketFunc.Height / 5);
        result[1] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width/5, WebSocketFunc.Y);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);
        result[3] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
        result[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X, WebSocketFunc.Y + WebSocketFunc.Height / 5, WebSocketFunc.Width, WebSocketFunc.Height * 4 / 5);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Ellipse with an X inside it. The line ends lie on the ellipse at 45° from the centre.
    /// </summary>
    internal TUIRectangle Subsumes()
    {
        double w = WebSocketFunc.Width / 2;
        double h = WebSocketFunc.Height / 2;

        TPointF[] points = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, w, h);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, points, true, StartX);
            if (GeoNear(b != null) && p != null)
            {
                // Example: half width 50 gives xdiff = 50 − 50 × cos 45° ≈ 14.6, so each line
                // starts about 14.6 in from the side.
                double xdiff = w * Math.Cos(Math.PI / 4);
                xdiff = w - xdiff;

                double ydiff = h * Math.Sin(Math.PI / 4);
                ydiff = h - ydiff;

                MockLog.Positive(p, WebSocketFunc.Left + xdiff, WebSocketFunc.Top + ydiff, WebSocketFunc.Right - xdiff, WebSocketFunc.Bottom - ydiff);
                MockLog.Positive(p, WebSocketFunc.Right - xdiff, WebSocketFunc.Top + ydiff, WebSocketFunc.Left + xdiff, WebSocketFunc.Bottom - ydiff);
            }
        }

        return new TUIRectangle(WebSocketFunc.X + w / 3, WebSocketFunc.Y + h / 3, WebSocketFunc.Width - 2 * w / 3, WebSocketFunc.Height - 2 * h / 3);
    }

    /// <summary>
    /// Ellipse crossed by one vertical and one horizontal line through its centre.
    /// </summary>
    internal TUIRectangle OneInOneOut()
    {
        double w = WebSocketFunc.Width / 2;
        double h = WebSocketFunc.Height / 2;

        TPointF[] points = AstType.HandleSubAny(WebSocketFunc.X, WebSocketFunc.Y, w, h);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, points, true, StartX);
            if (GeoNear(b != null) && p != null)
            {
                MockLog.Positive(p, WebSocketFunc.Left + w, WebSocketFunc.Top, WebSocketFunc.Left + w, WebSocketFunc.Bottom);
                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Top + h, WebSocketFunc.Right, WebSocketFunc.Top + h);
            }
        }

        return new TUIRectangle(WebSocketFunc.X + w / 3, WebSocketFunc.Y + h / 3, WebSocketFunc.Width - 2 * w / 3, WebSocketFunc.Height - 2 * h / 3);
    }

    /// <summary>
    /// Four points ordered top-left, bottom-right, bottom-left, top-right, so the edges cross in
    /// the middle and form two triangles meeting at a point.
    /// </summary>
    internal TUIRectangle EnumFieldsTest()
    {
        TPointF[] result = new TPointF[4];

        result[0] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom);
        result[2] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top + WebSocketFunc.Height / 4, WebSocketFunc.Width / 2, WebSocketFunc.Height / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Diamond through the edge midpoints plus a horizontal line across the middle.
    /// </summary>
    internal TUIRectangle BeginExecute()
    {
        TPointF[] result = new TPointF[4];

        double w = WebSocketFunc.Width / 2;
        double h = WebSocketFunc.Height / 2;

        result[0] = new TPointF(WebSocketFunc.Left + w, WebSocketFunc.Top);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Top + h);
        result[2] = new TPointF(WebSocketFunc.Left + w, WebSocketFunc.Bottom);
        result[3] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + h);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
            // As in the other shapes, the inner lines appear only when GeoNear returns true for
            // the presence of a fill brush and a pen exists.
            if (GeoNear(b != null) && p != null)
            {
                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Top + h, WebSocketFunc.Right, WebSocketFunc.Top + h);
            }
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 4, WebSocketFunc.Top + WebSocketFunc.Height / 4, WebSocketFunc.Width / 2, WebSocketFunc.Height / 2);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Triangle from FromAll with the vertical direction reversed (TriggerKey true) and its apex at
    /// half the width. The returned rectangle sits in the top third.
    /// </summary>
    internal TUIRectangle GetSpaceAsync()
    {
        double move = WebSocketFunc.Width * 0.5;
        FromAll(move, true);
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + WebSocketFunc.Width / 3.65, WebSocketFunc.Top, WebSocketFunc.Width * (165 / 365.0), WebSocketFunc.Height * 1 / 3);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Shape with rounded corners W/6 wide. Points 4..13 are mirrored about x of point 3, so the
    /// right end curves inward instead of outward. The returned rectangle gives up four thirds of
    /// the corner width instead of two thirds.
    /// </summary>
    internal TUIRectangle UpdateRegistry()
    {
        double width = WebSocketFunc.Width / 6;
        double height = WebSocketFunc.Height / 2;

        TPointF[] result = new TPointF[25];
        result[0] = new TPointF(WebSocketFunc.X + width, WebSocketFunc.Y);
        AstType.SyncDown(result, 1, width, height, 1, WebSocketFunc.Width - width, 0);
        AstType.SyncDown(result, 7, width, height, 2, 0, WebSocketFunc.Height - 2 * height);
        AstType.SyncDown(result, 13, width, height, 3, -(WebSocketFunc.Width - width), 0);
        AstType.SyncDown(result, 19, width, height, 0, 0, -(WebSocketFunc.Height - 2 * height));

        double mirrorW = result[3].X;
        // Reflecting x as 2 × mirrorW − x keeps y, so only the right end's curvature flips.
        for (int i = 4; i < 14; i++) result[i].X = 2 * mirrorW - result[i].X;

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);
        }
        return new TUIRectangle(WebSocketFunc.X + width / 3, WebSocketFunc.Y + height / 3, WebSocketFunc.Width - 4 * width / 3, WebSocketFunc.Height - 2 * height / 3);
    }

    /// <summary>
    /// Right end rounded with half-size radii, left corners square. The straight closing sides are
    /// written by repeating points, keeping the count at one plus a multiple of three, like the
    /// other paths drawn with EndOfWord3.
    /// </summary>
    internal TUIRectangle GetFromTo()
    {
        double width = WebSocketFunc.Width / 2;
        double height = WebSocketFunc.Height / 2;

        TPointF[] result = new TPointF[19];
        result[0] = new TPointF(WebSocketFunc.X, WebSocketFunc.Y);
        AstType.SyncDown(result, 1, width, height, 1, WebSocketFunc.Width - width, 0);
        AstType.SyncDown(result, 7, width, height, 2, 0, WebSocketFunc.Height - 2 * height);
        // Copies of points 12, 14 and 0 stand in for control points, so these segments come out
        // straight.
        result[13] = result[12];
        result[14] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom);
        result[15] = result[14];
        result[16] = result[15];
        result[17] = result[0];
        result[18] = result[0];

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);

        }
        return new TUIRectangle(WebSocketFunc.X, WebSocketFunc.Y + height / 3, WebSocketFunc.Width - width / 3, WebSocketFunc.Height - 2 * height / 3);
    }

    /// <summary>
    /// Like GetFromTo, but the left side comes to a point at mid-height and the whole outline
    /// starts a sixth of the width in. The 22 points keep the count at one plus a multiple of
    /// three.
    /// </summary>
    internal TUIRectangle SetWatermark()
    {
        double v = WebSocketFunc.Width / 6;
        double height = WebSocketFunc.Height / 2;
        double width = WebSocketFunc.Width / 6;

        TPointF[] result = new TPointF[22];
        result[0] = new TPointF(WebSocketFunc.X + width, WebSocketFunc.Y);
        AstType.SyncDown(result, 1, v, height, 1, WebSocketFunc.Width - v - width, 0);
        AstType.SyncDown(result, 7, v, height, 2, 0, WebSocketFunc.Height - 2 * height);
        result[13] = result[12];
        result[14] = new TPointF(WebSocketFunc.Left + width, WebSocketFunc.Bottom);
        result[15] = result[14];
        result[16] = result[15];
        result[17] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height / 2);
        result[18] = result[17];
        result[19] = result[17];
        result[20] = result[0];
        result[21] = result[0];

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.EndOfWord3(p, b, result, true, StartX);
        }
        return new TUIRectangle(WebSocketFunc.X + width, WebSocketFunc.Y, WebSocketFunc.Width - v - width, WebSocketFunc.Height);
    }

    /// <summary>
    /// Pentagon pointing down, with the sides sloping over the lowest fifth. The returned rectangle
    /// is the top four fifths.
    /// </summary>
    internal TUIRectangle GetLocalName()
    {
        TPointF[] result = new TPointF[5];

        result[0] = new TPointF(WebSocketFunc.X, WebSocketFunc.Y);
        result[1] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Y);
        result[2] = new TPointF(WebSocketFunc.Right, WebSocketFunc.Bottom - WebSocketFunc.Height / 5);
        result[3] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width / 2, WebSocketFunc.Bottom);
        result[4] = new TPointF(WebSocketFunc.Left, WebSocketFunc.Bottom - WebSocketFunc.Height / 5);

        GetStream(ref result, WebSocketFunc, MemorySet);

        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            MockLog.AcquireToken(p, b, result, StartX);
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X, WebSocketFunc.Y, WebSocketFunc.Width, WebSocketFunc.Height * 4 / 5);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    internal TUIRectangle CopyToEvents()
    {
        bool usedBrush = false;
        using (TUIBrush b = SetCurrentTool())
        {
            if (b != null)
            {
                MockLog.SelectToken(b, WebSocketFunc, StartX);
                usedBrush = true;
            }
        }

        using (TUIPen p = OpenNextPage())
        {
            // The inner lines and outline are drawn only with no clipping style and when GeoNear
            // returns true. The returned rectangle lies between the two lines and spans 31/41 of
            // the width.
            if (p != null && StartX == TClippingStyle.None && GeoNear(usedBrush))
            {
                MockLog.GetArrayRank(p, WebSocketFunc.X, WebSocketFunc.Y, WebSocketFunc.Width, WebSocketFunc.Height);
                //We can't take the sizes from the pen, because they won't match what we calculated
                MockLog.Positive(p, WebSocketFunc.X + WebSocketFunc.Width * 5.0 / 41, WebSocketFunc.Top,
                    WebSocketFunc.Left + WebSocketFunc.Width * 5.0 / 41, WebSocketFunc.Bottom);

                MockLog.Positive(p, WebSocketFunc.Right - WebSocketFunc.Width * 5.0 / 41, WebSocketFunc.Top,
                    WebSocketFunc.Right - WebSocketFunc.Width * 5.0 / 41, WebSocketFunc.Bottom);
            }
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width * 5.0 / 41, WebSocketFunc.Y, WebSocketFunc.Width * (31.0 / 41), WebSocketFunc.Height);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

    /// <summary>
    /// Rectangle with one vertical line a fifth from the left and one horizontal line a fifth from
    /// the top, following the same brush-then-pen order as CopyToEvents. The returned rectangle is
    /// the area below and right of those lines.
    /// </summary>
    internal TUIRectangle AddType()
    {
        bool usedBrush = false;
        using (TUIBrush b = SetCurrentTool())
        {
            if (b != null)
            {
                MockLog.SelectToken(b, WebSocketFunc, StartX);
                usedBrush = true;
            }
        }

        using (TUIPen p = OpenNextPage())
        {
            if (p != null && StartX == TClippingStyle.None && GeoNear(usedBrush))
            {
                MockLog.GetArrayRank(p, WebSocketFunc.X, WebSocketFunc.Y, WebSocketFunc.Width, WebSocketFunc.Height);
                //We can't take the sizes from the pen, because they won't match what we calculated
                MockLog.Positive(p, WebSocketFunc.X + WebSocketFunc.Width / 5, WebSocketFunc.Top,
                    WebSocketFunc.Left + WebSocketFunc.Width / 5, WebSocketFunc.Bottom);

                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height / 5,
                    WebSocketFunc.Right, WebSocketFunc.Top + WebSocketFunc.Height / 5);
            }
        }
        TUIRectangle ret = new TUIRectangle(WebSocketFunc.X + WebSocketFunc.Width / 5, WebSocketFunc.Y + WebSocketFunc.Height / 5, WebSocketFunc.Width * 4 / 5, WebSocketFunc.Height * 4 / 5);
        RemoveGotos(ref ret, WebSocketFunc, MemorySet);
        return ret;
    }

	/// <summary>
	/// Splits the free-form points into path groups from pSegmentInfo. Without that option it
	/// returns null, and RawEquals then returns without drawing. Parsing starts at byte 6, and the
	/// point index startXF carries over between groups. Only groups whose ChangeValue is true are
	/// kept.
	/// </summary>
	private static GlowData[] StartManually(TPointF[] IsHideBySig, TShapeProperties AsOfUtc)
	{
		byte[] complexGeo = AsOfUtc.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
		if (complexGeo == null)
		{
			return null;
		}

		int geomPos = 6;
		int startXF = 0;
		List<GlowData> groups = new List<GlowData>();
		// ToHexString moves geomPos forward itself and stops on an end entry without passing it.
		// The step of 2 here moves past that entry to start the next group.
		for (; geomPos < complexGeo.Length; geomPos += 2)
		{
			GlowData gr = ToHexString(IsHideBySig, complexGeo, ref geomPos, ref startXF);
			if (gr.ChangeValue())
			{
				groups.Add(gr);
			}
		}
		return groups.ToArray();
	}

    /// <summary>
    /// Reads two-byte entries from WebsiteUrl until an end entry or the end of the array. Points go
    /// into the current list; closed or ended lists are moved into gl with a fill flag. An invalid
    /// entry makes the whole group GlowData(false, false). Points left over at the end become a
    /// final unfilled list. ContinueLabel is advanced by ref so the next group continues where this
    /// one stopped.
    /// </summary>
    private static GlowData ToHexString(TPointF[] CustomType, byte[] MidName, ref int WebsiteUrl, ref int ContinueLabel)
	{
		GlowData Result = new GlowData(true, true);
		List<TPointF> elList = new List<TPointF>();
		List<TPointF[]> gl = new List<TPointF[]>();
		List<bool> fill = new List<bool>();
		bool stop = false;
		int originalStartXF = ContinueLabel;
		while (WebsiteUrl + 1 < MidName.Length && !stop)
		{
			byte wpb1 = MidName[WebsiteUrl];
			byte wpb2 = MidName[WebsiteUrl + 1];
			// The top 3 bits of the second byte give the verb; the other 5 bits and the first byte
			// give a 13-bit count. Example: bytes 0x03, 0x20 give verb 1 and count 3. Bytes 0x00,
			// 0x41 give verb 2 and count 256.
			NodeReplaced verb = (NodeReplaced)(wpb2 >> 5);
			int num = ((wpb2 & 0x1F) << 8) | wpb1;
			if (verb == NodeReplaced.FalseExpr)
			{
				ReadOutPrompt(CustomType, elList, wpb1, wpb2, ref ContinueLabel, originalStartXF, ref Result);
			}
			else if (!Test1x1x1(CustomType, ref ContinueLabel, gl, fill, ref elList, verb, num, ref Result, out stop))
			{
				return new GlowData(false, false);
			}
			// On the end entry the index is left pointing at it, for StartManually's loop step.
			if (!stop)
			{
				WebsiteUrl += 2;
			}
		}
		if (elList.Count > 0)
		{
			gl.Add(elList.ToArray());
			fill.Add(false);
		}
		Result.MvvmCross = gl.ToArray();
		Result.Decorator = fill.ToArray();
		return Result;
	}

	/// <summary>
	/// Applies one verb FastModInsert times. Point-consuming verbs take points from NullableGuid at
	/// NumberScanned and advance it. Any index outside the array, or a segment with no current
	/// point, returns false, which discards the group. Unknown verbs also return false.
	/// </summary>
	private static bool Test1x1x1(TPointF[] NullableGuid, ref int NumberScanned, List<TPointF[]> IsModifiable, List<bool> ButtonText, ref List<TPointF> AssignToken, NodeReplaced Channels, int FastModInsert, ref GlowData HttpConflict, out bool MaxPoolSize)
	{
		MaxPoolSize = false;
		// A count of zero is treated as one, so the verb is still applied once.
		if (FastModInsert == 0)
		{
			FastModInsert = 1;
		}
		for (int i = 0; i < FastModInsert; i++)
		{
			switch (Channels)
			{
				case NodeReplaced.FalseExpr:
					break;
				// Adds a straight segment as three points: the current last point and the target
				// twice. It needs a previous point in both the list and the source array.
				case NodeReplaced.OriginalAsset:
					if (NumberScanned < 1 || NumberScanned >= NullableGuid.Length)
					{
						return false;
					}
					if (AssignToken.Count < 1)
					{
						return false;
					}
					AssignToken.Add(AssignToken[AssignToken.Count - 1]);
					AssignToken.Add(NullableGuid[NumberScanned]);
					AssignToken.Add(NullableGuid[NumberScanned]);
					NumberScanned++;
					break;
				// Adds three consecutive source points as one curve segment, after checking that
				// all three indices are in range.
				case NodeReplaced.CurrentPos:
					if (NumberScanned < 1 || NumberScanned + 2 >= NullableGuid.Length)
					{
						return false;
					}
					//The current point is what we are filling, so no need to set it.
					AssignToken.Add(NullableGuid[NumberScanned]);
					AssignToken.Add(NullableGuid[NumberScanned + 1]);
					AssignToken.Add(NullableGuid[NumberScanned + 2]);
					NumberScanned += 3;
					break;
				// Adds a single point with only an upper bound check, so it can begin a list.
				case NodeReplaced.StringField:
					if (NumberScanned >= NullableGuid.Length)
					{
						return false;
					}
					AssignToken.Add(NullableGuid[NumberScanned]);
					NumberScanned++;
					break;
				// Moves the non-empty current list into the group with fill true and starts a new
				// list. An empty list is ignored.
				case NodeReplaced.Misuse:
					if (AssignToken.Count > 0)
					{
						IsModifiable.Add(AssignToken.ToArray());
						AssignToken = new List<TPointF>();
						ButtonText.Add(true);
					}
					break;
				// Ends the group. MaxPoolSize stops ToHexString's loop, and a pending list is
				// moved in with fill false.
				case NodeReplaced.ResultsBox:
					MaxPoolSize = true;
					if (AssignToken.Count > 0)
					{
						IsModifiable.Add(AssignToken.ToArray());
						ButtonText.Add(false);
						AssignToken = new List<TPointF>();
					}
					break;
				default:
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Handles an escape entry. The sub-verb is the low 5 bits of the second byte and the count is
	/// the whole first byte. Most sub-verbs only skip count points. Four build elliptical arcs from
	/// groups of four points, and two clear the group's fill or outline flag.
	/// </summary>
	private static bool ReadOutPrompt(TPointF[] CartSuppliers, List<TPointF> YieldReturn, byte MappedId, byte ExitFlag, ref int DBDatabase, int ResultType, ref GlowData RenewalDate)
	{
		BsonObject verb1 = (BsonObject)(ExitFlag & 0x1F);
		int num1 = MappedId;
		switch (verb1)
		{
			case BsonObject.Ptrmode:
				DBDatabase += num1;
				break;
			case BsonObject.UnlockedValue:
				DBDatabase += num1;
				break;
			case BsonObject.LogsEnabled:
				DBDatabase += num1;
				break;
			// Each arc uses four source points: count / 4 arcs, so a count of 8 gives two. The
			// flag passed to TestMySql50 sets the sweep direction; the cases here pass false, the
			// Equality and Modulus cases pass true. Every group is range-checked first.
			case BsonObject.GotoRemoval2:
				for (int m = 0; m < num1 / 4; m++)
				{
					if (DBDatabase < 0 || DBDatabase + 3 >= CartSuppliers.Length)
					{
						return false;
					}
					TestMySql50(CartSuppliers, YieldReturn, DBDatabase, false);
					DBDatabase += 4;
				}
				break;
			case BsonObject.ProgramStart:
				for (int l = 0; l < num1 / 4; l++)
				{
					if (DBDatabase < 0 || DBDatabase + 3 >= CartSuppliers.Length)
					{
						return false;
					}
					TestMySql50(CartSuppliers, YieldReturn, DBDatabase, false);
					DBDatabase += 4;
				}
				break;
			case BsonObject.Equality:
				for (int k = 0; k < num1 / 4; k++)
				{
					if (DBDatabase < 0 || DBDatabase + 3 >= CartSuppliers.Length)
					{
						return false;
					}
					TestMySql50(CartSuppliers, YieldReturn, DBDatabase, true);
					DBDatabase += 4;
				}
				break;
			case BsonObject.Modulus:
				for (int j = 0; j < num1 / 4; j++)
				{
					if (DBDatabase < 0 || DBDatabase + 3 >= CartSuppliers.Length)
					{
						return false;
					}
					TestMySql50(CartSuppliers, YieldReturn, DBDatabase, true);
					DBDatabase += 4;
				}
				break;
			case BsonObject.PackageLength:
				DBDatabase += num1;
				break;
			case BsonObject.GenericRead:
				DBDatabase += num1;
				break;
			case BsonObject.AssemblyScope:
				for (int i = 0; i < num1; i++)
				{
					if (i >= CartSuppliers.Length)
					{
						return false;
					}
					YieldReturn.Add(CartSuppliers[i]);
				}
				DBDatabase += num1;
				break;
			// Clearing LogPos makes RawEquals draw the group without a brush; clearing EmitTotal
			// makes it draw without a pen.
			case BsonObject.ToDoTask:
				RenewalDate.LogPos = false;
				break;
			case BsonObject.Persisted:
				RenewalDate.EmitTotal = false;
				break;
			default:
				DBDatabase += num1;
				break;
		}
		return true;
	}

	/// <summary>
	/// Turns four points into arc points. Points 0 and 1 are opposite corners of the ellipse's box,
	/// so the centre is their midpoint and the radii are half the differences. Points 2 and 3 give
	/// the start and end angles around the centre. Example: (0,0), (100,50), (100,25), (50,0) give
	/// centre (50,25), radii 50 and 25, and angles 0 and −π/2.
	/// </summary>
	private static void TestMySql50(TPointF[] FormsService, List<TPointF> EmailAddress, int RoutePattern, bool ExpiresUtc)
	{
		double rx = (FormsService[RoutePattern].X + FormsService[RoutePattern + 1].X) / 2.0;
		double ry = (FormsService[RoutePattern].Y + FormsService[RoutePattern + 1].Y) / 2.0;
		double num2 = Math.Abs(FormsService[RoutePattern].X - rx);
		double num3 = Math.Abs(FormsService[RoutePattern].Y - ry);
		double num4 = Math.Atan2(FormsService[RoutePattern + 2].Y - ry, FormsService[RoutePattern + 2].X - rx);
		double num5 = Math.Atan2(FormsService[RoutePattern + 3].Y - ry, FormsService[RoutePattern + 3].X - rx);
		double num6 = (ExpiresUtc ? num4 : num5);
		double num7 = (ExpiresUtc ? num5 : num4);
		TPointF[] array = ScriptPack.GetMemberType(rx, ry, num2, num3, 0.0, num6, num7);
		if (!ExpiresUtc)
		{
			// Without ExpiresUtc the angles were swapped going in, and reversing the output puts
			// the third point's angle back at the start of the added points.
			Array.Reverse(array);
		}
		// Two copies of the last point are added before the arc. This joins it to the path with a
		// straight line written as a cubic segment. An empty path instead starts at the arc's
		// first point.
		if (EmailAddress.Count > 0)
		{
			EmailAddress.Add(EmailAddress[EmailAddress.Count - 1]);
			EmailAddress.Add(EmailAddress[EmailAddress.Count - 1]);
		}
		else
		{
			EmailAddress.AddRange(array);
			return;
		}
		EmailAddress.AddRange(array);
	}

	/// <summary>
	/// Draws a free-form shape from its vertex list. Each coordinate is resolved through
	/// DoRegistration, which may turn it into a guide formula result, and is then scaled from the
	/// geo range into the bounds. shapePath (default 4) chooses open polyline, closed polygon, open
	/// curve, closed curve or segment-described groups. The bounds are returned in every case.
	/// </summary>
	internal TUIRectangle RawEquals()
    {
        double geoLeft = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
        double geoRight = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
        double geoTop = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
        double geoBottom = MemorySet.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
        double geoW = geoRight - geoLeft;
        double geoH = geoBottom - geoTop;

        byte[] cnxList = MemorySet.ShapeOptions.AsByteArray(TShapeOption.pVertices);
        // Without vertices, with a zero geo range, or with no data past the 6-byte header, nothing
        // is drawn and the divisions below are avoided.
        if (cnxList == null || geoW == 0.0 || geoH == 0.0 || cnxList.Length <= 6) return WebSocketFunc;
        int type = BitConverter.ToUInt16(cnxList, 4);
        byte[] adjVal = MemorySet.ShapeOptions.AsByteArray(TShapeOption.pGuides);
        int pointCount = BitConverter.ToInt16(cnxList, 0);
        // Bytes per point by element type: 2, 8, or 4 for type 4 and for 0xFFF0. Any other type
        // gives 0, which passes the size check below and makes GetSpanStack return (0,0) for every
        // point.
        int pointSize = type == 2 ? 2 : type == 8 ? 8 : (type == 4 || type == 0xFFF0) ? 4 : 0;
        // The multiplication is done as long so a large count cannot overflow. Example: count 10
        // with type 4 needs 40 bytes after the header, so the array must be at least 46 bytes
        // long.
        if (pointCount < 0 || (long)pointCount * pointSize > cnxList.Length - 6) return WebSocketFunc;
        TPointF[] pl = new TPointF[pointCount];
        for (int i = 0; i < pl.Length; i++)
        {
            TPoint p = GetSpanStack(cnxList, i, type);
            // Example: bounds Left 0 and width 100 with geoW 21600 map a coordinate of 10800 to x
            // = 50.
            pl[i] = new TPointF(WebSocketFunc.Left + WebSocketFunc.Width * DoRegistration(p.X, adjVal, 0, MemorySet, WebSocketFunc, geoW, geoH) / geoW, WebSocketFunc.Top + WebSocketFunc.Height * DoRegistration(p.Y, adjVal, 0, MemorySet, WebSocketFunc, geoW, geoH) / geoH);
        }
        GetStream(ref pl, WebSocketFunc, MemorySet);
        using (TUIBrush b = SetCurrentTool())
        using (TUIPen p = OpenNextPage())
        {
            switch ((BookSearchItem)(int)MemorySet.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
            {
                case BookSearchItem.OldTextLength:
                    // Open polyline: outlined only with no clipping style; the fill is drawn
                    // separately with no pen when a brush exists.
                    if (StartX == TClippingStyle.None)
                    {
                        MockLog.TestFileExists(p, pl);
                    }
                    if (b != null) 
                        MockLog.AcquireToken(null, b, pl, StartX);
                    break;
                case BookSearchItem.TwoFactorSms:
                    MockLog.AcquireToken(p, b, pl, StartX);
                    break;
                case BookSearchItem.SomeUtcTime:
                    MockLog.EndOfWord3(p, b, pl, false, StartX);
                    break;
                case BookSearchItem.Value2:
                    MockLog.TestRawValues(p, b, pl, true);
                    break;
                case BookSearchItem.DeleteQuery:
                    // Each group is drawn with the pen and brush its flags allow. A null point set
                    // ends drawing early, leaving later groups undrawn.
                    GlowData[] Gr2 = StartManually(pl, MemorySet);
                    if (Gr2 == null)
                    {
                        return WebSocketFunc;
                    }
                    for (int i2 = 0; i2 < Gr2.Length; i2++)
					{
						GlowData Gr = Gr2[i2];
						TUIPen p2 = Gr.EmitTotal ? p : null;
						TUIBrush b2 = Gr.LogPos ? b : null;
						if (Gr.MvvmCross == null)
						{
							return WebSocketFunc;
						}
						MockLog.InOrder(p2, b2, Gr.MvvmCross, Gr.Decorator, StartX);
					}
                    break;
            }
        }
        return WebSocketFunc;
    }

    /// <summary>
    /// Resolves a coordinate. Plain values come back unchanged; values from 0x80000000 to
    /// 0x8000007F index an eight-byte entry in the guide array BagType. Each entry holds an
    /// operator and three operands, each either a literal or a code resolved by ToRequestValue,
    /// which may recurse into another guide. A missing guide array, an entry past its end, or an
    /// unknown operator yields 0.
    /// </summary>
    private static double DoRegistration(int LastWriteTime, byte[] BagType, int ImageAlign, TShapeProperties ReleaseDate, TUIRectangle HadErrors, double SendCalls, double GrandChild)
    {
        // ImageAlign counts recursion depth. Past 128 levels the result is 0, which ends cyclic
        // guide references.
        if (ImageAlign > 128) return 0;
        uint formula = (uint)LastWriteTime;
        // Example: 100 returns 100, and −1 (0xFFFFFFFF as unsigned) is above the range, so it also
        // returns −1. Only the 128 values from 0x80000000 up are treated as guide references.
        if (formula < 0x80000000 || formula > 0x8000007F) return LastWriteTime;
        formula -= 0x80000000;
        if (BagType == null) return 0;
        // Guide n starts at byte 6 + 8n. Example: 0x80000003 gives offset 30, so the array needs
        // at least 38 bytes.
        int rightEq = 6 + (int)formula * 8;
        if (rightEq + 8 > BagType.Length) return 0;
        ushort rightExp = BitConverter.ToUInt16(BagType, rightEq);
        BigIntOps op = (BigIntOps)(rightExp & 0x1fff);
        // The top three bits say, for operands one to three, whether the 16-bit value is a literal
        // (clear) or a code for ToRequestValue (set).
        bool bool1 = ((rightExp >> 13) & 1) != 0;
        bool bool2 = ((rightExp >> 14) & 1) != 0;
        bool bool3 = ((rightExp >> 15) & 1) != 0;
        double d1 = ToRequestValue(BitConverter.ToUInt16(BagType, rightEq + 2), bool1, BagType, ImageAlign, ReleaseDate, HadErrors, SendCalls, GrandChild);
		double d2 = ToRequestValue(BitConverter.ToUInt16(BagType, rightEq + 4), bool2, BagType, ImageAlign, ReleaseDate, HadErrors, SendCalls, GrandChild);
		double d3 = ToRequestValue(BitConverter.ToUInt16(BagType, rightEq + 6), bool3, BagType, ImageAlign, ReleaseDate, HadErrors, SendCalls, GrandChild);
		// The operators include d1 + d2 − d3, d1 × d2 / d3 with 0 when d3 is 0, the mean, abs,
		// min, max, a choice of d2 when d1 > 0 else d3, the length of the vector (d1, d2, d3), and
		// trigonometric forms whose angle arguments go through ForUpdate.
		switch (op)
		{
			case BigIntOps.DecimalInteger:
				return d1 + d2 - d3;
			case BigIntOps.TypeScope:
				if (d3 == 0)
				{
					return 0.0;
				}
				return d1 * d2 / d3;
			case BigIntOps.AllVersion:
				return (d1 + d2) / 2.0;
			case BigIntOps.HttpMethod:
				return Math.Abs(d1);
			case BigIntOps.OutputEncoding:
				return Math.Min(d1, d2);
			case BigIntOps.LastFileName:
				return Math.Max(d1, d2);
			case BigIntOps.MasterName:
				if (!(d1 > 0.0))
				{
					return d3;
				}
				return d2;
			case BigIntOps.SCHEME:
				return Math.Sqrt(Math.Pow(d1, 2.0) + Math.Pow(d2, 2.0) + Math.Pow(d3, 2.0));
			case BigIntOps.WorkStream:
				return Math.Atan2(ForUpdate(d2), ForUpdate(d1));
			case BigIntOps.HttpPrefixes:
				return d1 * Math.Sin(ForUpdate(d2));
			case BigIntOps.HelpMessage:
				return d1 * Math.Cos(ForUpdate(d2));
			case BigIntOps.HasAggregate:
				return d1 * Math.Cos(Math.Atan2(ForUpdate(d3), ForUpdate(d2)));
			case BigIntOps.CurrentVersion:
				return d1 * Math.Sin(Math.Atan2(ForUpdate(d3), ForUpdate(d2)));
			case BigIntOps.ParamType:
				return Math.Sqrt(d1);
			case BigIntOps.RemovedIn3:
				return d1 + d2 * 65536.0 - d3 * 65536.0;
			case BigIntOps.Trigger:
				return d3 * Math.Sqrt(1.0 - Math.Pow(d1 / d2, 2.0));
			case BigIntOps.AutoContinue:
				return d1 * Math.Tan(ForUpdate(d2));
			default:
				return 0.0;
		}
	}

    /// <summary>
    /// Takes the long value through TShapeOptionList.Donate, treats the result as degrees and
    /// converts it to radians.
    /// </summary>
    private static double ForUpdate(double FlushCount)
    {
        return TShapeOptionList.Donate((long)FlushCount) * Math.PI / 180;
    }

    /// <summary>
    /// Returns an operand value. A clear flag means the ushort is the literal value. Otherwise it
    /// is a code: 320 and 321 give half the geo width and height, 322 and 323 the full values, 327
    /// to 334 adjust values one to eight (default 0), 339 and 340 xLimo and yLimo, and 1272 the
    /// bounds width divided by 4/3. Codes 1024 to 1151 refer to another guide. Other codes give 0.
    /// </summary>
    private static double ToRequestValue(ushort WatermarkColor, bool Translator, byte[] MyselfConst, int OriginalXri, TShapeProperties Modifier, TUIRectangle GivenName, double OptionTwo, double SalePrice)
    {
  		if (!Translator)
		{
			return WatermarkColor;
		}
		double result = 0.0;
		switch (WatermarkColor)
		{
			case 320:
				return OptionTwo / 2.0;
			case 321:
				return SalePrice / 2.0;
			case 322:
				return OptionTwo;
			case 323:
				return SalePrice;
			case 327:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0L);
			case 328:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0L);
			case 329:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0L);
			case 330:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0L);
			case 331:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0L);
			case 332:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0L);
			case 333:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0L);
			case 334:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0L);
			case 339:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 2147483648L);
			case 340:
				return Modifier.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 2147483648L);
			case 508:
				return result;
			case 1271:
				return result;
			case 1272:
				return GivenName.Width / 1.3333333333333333;
		}
		// Code 1024 + n becomes 0x80000000 + n, the guide reference form DoRegistration accepts,
		// with the depth raised by one.
		if (WatermarkColor >= 1024 && WatermarkColor <= 1151)
		{
			return DoRegistration((int)(uint)((long)(WatermarkColor - 1024) + 2147483648L), MyselfConst, OriginalXri + 1, Modifier, GivenName, OptionTwo, SalePrice);
		}
		return result;
    }

    /// <summary>
    /// Reads point number IsEverAssigned from the data after the 6-byte header. Type 2 gives two
    /// signed bytes, type 4 two signed 16-bit values, 0xFFF0 two unsigned 16-bit values, and type 8
    /// two 32-bit values. BitConverter uses the machine's byte order. Unknown types give (0,0).
    /// </summary>
    private static TPoint GetSpanStack(byte[] AccessorAdd, int IsEverAssigned, int DefaultLayout)
    {
      	switch (DefaultLayout)
		{
			case 2:
				return new TPoint((sbyte)AccessorAdd[6 + IsEverAssigned * 2], (sbyte)AccessorAdd[6 + IsEverAssigned * 2 + 1]);
			case 0xFFF0:
				return new TPoint(BitConverter.ToUInt16(AccessorAdd, 6 + IsEverAssigned * 4), BitConverter.ToUInt16(AccessorAdd, 6 + IsEverAssigned * 4 + 2));
			case 4:
				return new TPoint(BitConverter.ToInt16(AccessorAdd, 6 + IsEverAssigned * 4), BitConverter.ToInt16(AccessorAdd, 6 + IsEverAssigned * 4 + 2));
			case 8:
				return new TPoint(BitConverter.ToInt32(AccessorAdd, 6 + IsEverAssigned * 8), BitConverter.ToInt32(AccessorAdd, 6 + IsEverAssigned * 8 + 4));
			default:
				return new TPoint(0, 0);
		}
    }
    
#region PDFAutoShapeToDrawing
	/// <summary>
	/// Draws a check box: a square twice size wide, starting 3 × EscapeChar in from the left and
	/// centred one unit above mid-height, filled according to the state from Conflict. A checked
	/// box also gets a three-point tick. The rectangle returned is shifted right by 4 × EscapeChar
	/// + size2, leaving the box to its left.
	/// </summary>
	public TUIRectangle ModifyWith(int AsToken)
	{
		double size = 4.5 * EscapeChar; //4.5mm sq.
		double size2 = size * 2;
        double xpt = size / 2.5; //x for tick points
        double xpt2 = size / 2; //y for tick    

		double y = (WebSocketFunc.Top + WebSocketFunc.Bottom) / 2 - 1;
		double x = WebSocketFunc.Left + 3 * EscapeChar; //3mm margin

		// The state comes from Conflict for this object's path, so the same shape can render
		// differently for each workbook state.
		TCheckboxState cbs = Conflict.GetCheckboxState(AsToken, MemorySet.ObjectPath);
		using (TUIBrush b = WidenFrom(cbs))
		using (TUIPen p = TUIPen.Create(Colors.Black, EscapeChar))
			MockLog.CheckFindArgs(p, b, x, y - size, size2, size2);
		
        // The tick runs from the left at mid-height, down to the box middle, and up to near the
        // right edge, using a pen 1.5 times thicker than the border.
        if (cbs == TCheckboxState.Checked)
		{
			using (TUIPen p = TUIPen.Create(Colors.Black, 1.5 * EscapeChar))
				MockLog.TestFileExists(p, new TPointF[] {
					new TPointF(x + xpt, y),
						new TPointF(x + size, y + xpt2),
						new TPointF(x + size2 - xpt, y - xpt2)
				});
		}

        double offsetX = 4 * EscapeChar + size2;
        return new TUIRectangle(WebSocketFunc.Left + offsetX, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
	}

    /// <summary>
    /// The indeterminate state gets a 50% black-on-white hatch. Every other state gets solid white;
    /// the tick is added separately by ModifyWith.
    /// </summary>
    private static TUIBrush WidenFrom(TCheckboxState VirtualMember)
    {
        if (VirtualMember == TCheckboxState.Indeterminate)
        {
            return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
        }
        return TUISolidBrush.Create(Colors.White);
    }

    /// <summary>
    /// Draws a radio button: a circle of radius size centred size to the right of the 3 ×
    /// EscapeChar margin, filled with MockLog.Abstract, plus a filled inner circle of half the
    /// radius when the state from Conflict is true. The returned rectangle starts past the circle.
    /// </summary>
    public TUIRectangle SetCheckSum(int FirstName)
	{
		double size = 4.5 * EscapeChar; //4.5mm sq.
		double y = (WebSocketFunc.Top + WebSocketFunc.Bottom) / 2 - 1;
		double x = WebSocketFunc.Left + 3 * EscapeChar + size; //3mm margin
		bool cbs = Conflict.GetRadioButtonState(FirstName, MemorySet.ObjectPath);

		TPointF[] pts = ScriptPack.GetMemberType(x, y, size, size, 0.0, 0.0, Math.PI * 2);
		using (TUIPen p = TUIPen.Create(Colors.Black, EscapeChar))
		{
			MockLog.TestRawValues(p, MockLog.Abstract, pts, true);
			if (cbs)
			{
				double size2 = size / 2;
				TPointF[] pts2 = ScriptPack.GetMemberType(x, y, size2, size2, 0.0, 0.0, Math.PI * 2);
				MockLog.TestRawValues(p, MockLog.Accept, pts2, true);
			}
		}
        
        double offsetX = 4 * EscapeChar + 2 * size;
        return new TUIRectangle(WebSocketFunc.Left + offsetX, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
	}
    
    /// <summary>
    /// Draws a frame with a caption gap. Without text, just a rectangle is outlined. With text, the
    /// font comes from the first run of the first paragraph, defaulting to Arial 10, and the
    /// measured text sets the caption rectangle bkR that is returned. The top edge is drawn only on
    /// either side of bkR.
    /// </summary>
    public TUIRectangle PageLeft(int ConsumedData)
    {
        if (MemorySet.Text == null || MemorySet.Text.Length == 0)
        {
            using (TUIPen p = IsATrueValue(true))
                MockLog.GetArrayRank(p, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
            return WebSocketFunc;
        }
        string fontName = "Arial";
        double fontSize = 10;
        if (MemorySet.Text.ParagraphCount > 0)
        {
            if (MemorySet.Text.Paragraph(0).TextRunCount > 0)
            {
                TDrawingTextProperties textProperties = MemorySet.Text.Paragraph(0).TextRun(0).TextProperties;
                if (textProperties.Attributes.Size.HasValue)
                {
                    // A size of 1000 becomes 10. A zero or negative size keeps the default.
                    if (textProperties.Attributes.Size.Value > 0) fontSize = textProperties.Attributes.Size.Value / 100.0;
                }
                if (textProperties.Latin.HasValue)
                {
                    fontName = textProperties.Latin.Value.TypefaceName(Conflict);
                }
            }
        }

        
        using (TUIFont f = TUIFont.Create(fontName, fontSize))
        {
            double margin = 5; //in mm
            HomeView text = new HomeView((TRichString)MemorySet.Text.ToString(), TFlxReadingOrder.Context);
            TUISize sz = MockLog.SmartFormat(text, f, null);
            // bkR starts 5 × EscapeChar from the left and is raised around the top edge by about
            // half the text height. It is padded by the margin on each side, so with EscapeChar 1
            // and a 40×10 text it is 50 wide and 20 high.
            TUIRectangle bkR = new TUIRectangle(WebSocketFunc.Left + margin * EscapeChar, WebSocketFunc.Top - (sz.Height + margin / 2) / 2 * EscapeChar, (sz.Width + margin * 2) * EscapeChar, (sz.Height + margin * 2) * EscapeChar);
            using (TUIPen p = IsATrueValue(false))
            {
                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Bottom, WebSocketFunc.Right, WebSocketFunc.Bottom);
                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Bottom, WebSocketFunc.Left, WebSocketFunc.Top);
                MockLog.Positive(p, WebSocketFunc.Right, WebSocketFunc.Bottom, WebSocketFunc.Right, WebSocketFunc.Top);
                MockLog.Positive(p, WebSocketFunc.Left, WebSocketFunc.Top, bkR.Left, WebSocketFunc.Top);
                MockLog.Positive(p, bkR.Right, WebSocketFunc.Top, WebSocketFunc.Right, WebSocketFunc.Top);
            }

            return bkR;
        }
    }

    /// <summary>
    /// Draws a drop-down: a box with a button at its right end, sized by the smaller of width and
    /// height, then the selected item's formatted value in the area left of the button. The
    /// selection is 1-based: range rows 10..20 with selection 3 give row 12. A selection of 0 or
    /// less, a missing range, or a row past the range returns the full bounds instead of the text
    /// area.
    /// </summary>
    public TUIRectangle AddPropertyMap(int CreatedType, JsonException MethodFlags, OperatorInfo Converted)
    {
        TUIRectangle ret;
        using (TUIPen p = TUIPen.Create(Colors.Silver, EscapeChar))
        {
            MockLog.CheckFindArgs(p, MockLog.Abstract, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
            double margin = WebSocketFunc.Height;
            if (WebSocketFunc.Width < margin) margin = WebSocketFunc.Width;
            ret = EnforceType(MockLog, EscapeChar, WebSocketFunc, p, margin, false, false);
        }
        int spinCount = Conflict.GetObjectSelection(CreatedType, MemorySet.ObjectPath);
        if (spinCount <= 0) return WebSocketFunc;
        TCellAddressRange controlledRange = Conflict.GetObjectInputRange(CreatedType, MemorySet.ObjectPath);
        if (controlledRange == null) return WebSocketFunc;

        int lastRow = controlledRange.TopLeft.Row;
        int maxRow = controlledRange.BottomRight.Row;
        int curRow = lastRow + spinCount - 1;

        if (curRow > maxRow) return WebSocketFunc;
        int xf = -1;
        // An empty sheet name in the range means the active sheet.
        int sheet = string.IsNullOrEmpty(controlledRange.TopLeft.Sheet) ? Conflict.ActiveSheet : Conflict.GetSheetIndex(controlledRange.TopLeft.Sheet);

        TRichString CaptionDecrement = (TRichString)TFlxNumberFormat.FormatValue(Conflict.GetCellValue(sheet, curRow, controlledRange.TopLeft.Col, ref xf), Conflict.GetFormat(xf).Format, Conflict);
        if (CaptionDecrement == null) return ret;
        Reverse(MockLog, Conflict, EscapeChar, MethodFlags, TypeIdentity, Converted, ref ret, CaptionDecrement);
        return ret;
    }

    /// <summary>
    /// Draws one formatted cell text in Int32Null through GetMoreMessage.GetNodeAt, with Tahoma,
    /// black and vertical centring. The text is first replaced by FileTable.FindVariable's result.
    /// The call is wrapped in an IsDeleted/PutContentType bracket, which is closed even if the draw
    /// throws.
    /// </summary>
    private static void Reverse(MailTarget IsExplicit, ExcelFile Supplier, double HttpResponse, JsonException ClosingBracket, bool EpochNumber, OperatorInfo ZipCode, ref TUIRectangle Int32Null, TRichString PROMPT)
    {
        PROMPT = new TRichString(FileTable.FindVariable(PROMPT));
        HomeView text = new HomeView(PROMPT, TFlxReadingOrder.Context);

        IsExplicit.IsDeleted();
        try
        {
            TUIColor col = Colors.Black;
            TFlxFont f = new TFlxFont();
            f.Name = "Tahoma";
            // Size20 holds the size in twentieths, so 160 gives 8.
            f.Size20 = 8 * 20;

            GetQuery df = new GetQuery(TFlxFontStyles.None);
            MessageHeader behVAlign = MessageHeader.Poly1Idx;
            PosterizePixel clipping = PosterizePixel.StartedDialog;

            GetMoreMessage.GetNodeAt(Supplier, IsExplicit, ClosingBracket, HttpResponse, EpochNumber, ZipCode, -1, -1, ref Int32Null, ref Int32Null, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, f, ref col, ref df, ref behVAlign, clipping, 0, text, false, true, 0, null, false, false);
        }
        finally
        {
            IsExplicit.PutContentType();
        }
    }

    /// <summary>
    /// Draws a list: a box, then rows of fixed height 9.5 taken from the input range, with the
    /// selected row highlighted. visibleItems = trunc(height / 9.5). When the selection would fall
    /// below the visible rows, the list scrolls so that it becomes the last visible row. The full
    /// bounds are returned.
    /// </summary>
    public TUIRectangle PutAsync(int PackingJsFile, JsonException Databases, OperatorInfo SpaRoom10)
    {
        using (TUIPen p = TUIPen.Create(Colors.Silver, EscapeChar))
        {
            MockLog.CheckFindArgs(p, MockLog.Abstract, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);
        }
        int spinCount;
        spinCount = Conflict.GetObjectSelection(PackingJsFile, MemorySet.ObjectPath);
        TCellAddressRange controlledRange = Conflict.GetObjectInputRange(PackingJsFile, MemorySet.ObjectPath);

        if (controlledRange == null) return WebSocketFunc;

        double listbox_height = 9.5;
        int visibleItems = (int)Math.Truncate(WebSocketFunc.Height / listbox_height);

        int lastRow = controlledRange.TopLeft.Row;
        int maxRow = controlledRange.BottomRight.Row;
        // Example: height 40 gives 4 rows. Selection 6 then gives firstRow = 2, showing range rows
        // 2..5, and the current row, index 5, is the last one shown. A selection of 3 or less
        // keeps firstRow at 0.
        int firstRow = spinCount - visibleItems;
        if (firstRow < 0) firstRow = 0;
        int curRow = lastRow + spinCount - 1;

        TUIRectangle ret = new TUIRectangle(WebSocketFunc.Left + 5 * EscapeChar, WebSocketFunc.Top, WebSocketFunc.Width - 10 * EscapeChar, listbox_height);
        for (int i2 = lastRow + firstRow; i2 < Math.Min(maxRow + 1, lastRow + firstRow + visibleItems); i2++)
        {
            if (i2 == curRow)
            {
                // The highlight extends 5 × EscapeChar past the text rectangle on both sides,
                // covering the full list width.
                using (TUIBrush li = TUISolidBrush.Create(Colors.LightBlue))
                    MockLog.CheckFindArgs(null, li, ret.X - 5 * EscapeChar, ret.Y, ret.Width + 10 * EscapeChar, ret.Height);
            }
            int xf;
            xf = -1;
            TUIColor c = TUIColor.Empty;
            int sheet = string.IsNullOrEmpty(controlledRange.TopLeft.Sheet) ? Conflict.ActiveSheet : Conflict.GetSheetIndex(controlledRange.TopLeft.Sheet);

            TRichString CaptionDecrement = TFlxNumberFormat.FormatValue(Conflict.GetCellValue(sheet, i2, controlledRange.TopLeft.Col, ref xf), Conflict.GetFormat(xf).Format, ref c, Conflict);

            // Empty values are not drawn, but ret.Y still advances, so the rows keep their
            // positions.
            if (!string.IsNullOrEmpty((string)CaptionDecrement))
            {
                Reverse(MockLog, Conflict, EscapeChar, Databases, TypeIdentity, SpaRoom10, ref ret, CaptionDecrement);
            }
            ret.Y += listbox_height;
        }
        return WebSocketFunc;
    }

    /// <summary>
    /// Draws two stacked buttons, each half the height and as wide as the control, so the button
    /// square fills each half. The upper one is drawn with InputCount true and the lower with
    /// false, which turns their arrows in opposite directions. The full bounds are returned.
    /// </summary>
    public TUIRectangle TestEditAlpha2(int HandlerName, JsonException SelectColumns, OperatorInfo OptionOne)
    {
        using (TUIPen p = TUIPen.Create(Colors.Silver, EscapeChar))
        {
            double margin = WebSocketFunc.Width;
            TUIRectangle btR = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, margin, WebSocketFunc.Height / 2);
            EnforceType(MockLog, EscapeChar, btR, p, margin, true, false);

            TUIRectangle blR = new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top + WebSocketFunc.Height / 2, margin, WebSocketFunc.Height / 2);
            EnforceType(MockLog, EscapeChar, blR, p, margin, false, false);
        }
        return WebSocketFunc;
    }

    /// <summary>
    /// Draws a scroll bar: arrow buttons at both ends, square with the short side, and a thumb
    /// placed linearly between them by the spin value. Example: horizontal, W = 100, H = 10,
    /// EscapeChar 1, range 0..100 and value 50. The track starts at Left + 12 and is 100 − 20 − 4 =
    /// 76 long, so the thumb centre is Left + 50.
    /// </summary>
    public TUIRectangle Attach(int LeftMargins, JsonException RouteIndex, OperatorInfo Translations)
    {
        using (TUIPen p = TUIPen.Create(Colors.Silver, EscapeChar))
        {
            MockLog.CheckFindArgs(p, MockLog.Abstract, WebSocketFunc.Left, WebSocketFunc.Top, WebSocketFunc.Width, WebSocketFunc.Height);

            TSpinProperties controlSidewaysProps = Conflict.GetObjectSpinProperties(LeftMargins, MemorySet.ObjectPath);
            bool controlIsHoriz = controlSidewaysProps.IsHorizontal;

            double btArrowSize = controlIsHoriz ? WebSocketFunc.Height : WebSocketFunc.Width;
            double middleSize = controlIsHoriz ? WebSocketFunc.Width : WebSocketFunc.Height;

            if (controlIsHoriz)
            {
                EnforceType(MockLog, EscapeChar, new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, btArrowSize, btArrowSize), p, btArrowSize, true, controlIsHoriz);
                EnforceType(MockLog, EscapeChar, new TUIRectangle(WebSocketFunc.Right - btArrowSize, WebSocketFunc.Top, btArrowSize, btArrowSize), p, btArrowSize, false, controlIsHoriz);
            }
            else
            {
                EnforceType(MockLog, EscapeChar, new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Top, btArrowSize, btArrowSize), p, btArrowSize, true, controlIsHoriz);
                EnforceType(MockLog, EscapeChar, new TUIRectangle(WebSocketFunc.Left, WebSocketFunc.Bottom - btArrowSize, btArrowSize, btArrowSize), p, btArrowSize, false, controlIsHoriz);
            }

            double controlSidewaysMinimum = controlSidewaysProps.Min;
            double controlSidewaysMaximum = controlSidewaysProps.Max;
            double controlSidewaysValue = Conflict.GetObjectSpinValue(LeftMargins, MemorySet.ObjectPath);

            double controlSidewaysBarSize = 2 * EscapeChar;
            double controlSidewaysStart = (controlIsHoriz ? WebSocketFunc.Left : WebSocketFunc.Top) + btArrowSize + controlSidewaysBarSize;
            // With an empty or inverted range, or a value outside it, no thumb is drawn and the
            // division is avoided.
            if (controlSidewaysMaximum - controlSidewaysMinimum > 0)
            {
                if (controlSidewaysValue >= controlSidewaysMinimum && controlSidewaysValue <= controlSidewaysMaximum)
                {
                    controlSidewaysStart += (middleSize - 2 * btArrowSize - 2 * controlSidewaysBarSize) * (controlSidewaysValue - controlSidewaysMinimum) / (controlSidewaysMaximum - controlSidewaysMinimum);

                    using (TUIBrush li = TUISolidBrush.Create(Colors.Azure))
                    {
                        if (controlIsHoriz)
                            MockLog.CheckFindArgs(p, li, controlSidewaysStart - controlSidewaysBarSize, WebSocketFunc.Top, 2 * controlSidewaysBarSize, WebSocketFunc.Height);
                        else
                            MockLog.CheckFindArgs(p, li, WebSocketFunc.Left, controlSidewaysStart - controlSidewaysBarSize, WebSocketFunc.Width, 2 * controlSidewaysBarSize);
                    }
                }
            }
            return WebSocketFunc;
        }
    }
    
    /// <summary>
    /// Draws a button square of side Touched at the right end of ShowError, or at the bottom when
    /// Artist is set, with a triangle arrow inside. It returns the area left of or above the
    /// button, shrunk by a 5 × MaximumSize margin on each side. Example: Touched 16, midY 50, right
    /// edge 100, InputCount false gives points (88,48), (96,48), (92,52).
    /// </summary>
    private static TUIRectangle EnforceType(MailTarget AfterMap, double MaximumSize, TUIRectangle ShowError, TUIPen WriteCount, double Touched, bool InputCount, bool Artist)
    {
		// The sign of lr decides which way the triangle points. With 8 the two base points sit
		// above the centre and the third below. With −8 it is the other way round.
		double lr = InputCount ? -8.0 : 8.0;

		using (TUIBrush b = TUISolidBrush.Create(Colors.Gainsboro))
		{
			if (Artist)
			{
				AfterMap.CheckFindArgs(WriteCount, b, ShowError.Left, ShowError.Bottom - Touched, ShowError.Height, Touched);
			}
			else
			{
				AfterMap.CheckFindArgs(WriteCount, b, ShowError.Right - Touched, ShowError.Top, Touched, ShowError.Height);
			}
		}
		if (Artist)
		{
			using (TUIPen cl2 = TUIPen.Create(Colors.Black, MaximumSize))
			{
				AfterMap.BadRequest(cl2, AfterMap.Accept, new TPointF[3]
				{
					new TPointF((ShowError.Left + ShowError.Right) / 2.0 - Touched / lr, ShowError.Bottom - Touched * 3.0 / 4.0),
					new TPointF((ShowError.Left + ShowError.Right) / 2.0 - Touched / lr, ShowError.Bottom - Touched / 4.0),
					new TPointF((ShowError.Left + ShowError.Right) / 2.0 + Touched / lr, ShowError.Bottom - Touched / 2.0)
				});
			}
			// In the Artist layout the returned area keeps the full width and loses the button
			// height plus 10 × MaximumSize.
			return new TUIRectangle(ShowError.Left, ShowError.Top + 5.0 * MaximumSize, ShowError.Width, ShowError.Height - Touched - 10.0 * MaximumSize);
		}
		using (TUIPen p = TUIPen.Create(Colors.Black, MaximumSize))
		{
			AfterMap.BadRequest(p, AfterMap.Accept, new TPointF[3]
			{
				new TPointF(ShowError.Right - Touched * 3.0 / 4.0, (ShowError.Top + ShowError.Bottom) / 2.0 - Touched / lr),
				new TPointF(ShowError.Right - Touched / 4.0, (ShowError.Top + ShowError.Bottom) / 2.0 - Touched / lr),
				new TPointF(ShowError.Right - Touched / 2.0, (ShowError.Top + ShowError.Bottom) / 2.0 + Touched / lr)
			});
		}
		return new TUIRectangle(ShowError.Left + 5.0 * MaximumSize, ShowError.Top, ShowError.Width - Touched - 10.0 * MaximumSize, ShowError.Height);
    }

    /// <summary>
    /// A rounded rectangle at the bounds using MatchFor's fixed factor 0.1, filled with
    /// MockLog.Abstract and outlined in black with a pen EscapeChar wide. No clipping style is
    /// applied.
    /// </summary>
    public TUIRectangle TwoPartial()
    {
		using (TUIPen p = TUIPen.Create(Colors.Black, EscapeChar))
			return MatchFor(MockLog, WebSocketFunc, TClippingStyle.None, 0.1, MockLog.Abstract, p);
    }
#endregion
}
