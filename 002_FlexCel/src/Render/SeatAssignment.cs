/*
 * Renders preset shapes, pictures and form controls for the shape described by the inherited
 * Slice, GenDelimeters and Cattrs, sending point lists with the brush from MatchFor and the pen
 * from IsCompatible to the inherited ScaleFactor Threads. Most shapes scale an adjustValue option
 * by 1/21600 of the size, pass their points through OrMatcher.WithTimeout and pass their returned
 * text rectangle through HasModifier. Shared static helpers build Bezier quarter-ellipses,
 * arrowheads and shaded brushes, and decode the pVertices, pGuides and pSegmentInfo bytes of
 * custom geometry. Each Failure call on a ScaleFactor is paired with a later EndExecute that sits
 * in a finally block.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.Collections.Generic;


namespace FlexCel.Render
{
    /// <summary>
    /// Declares no fields of its own. Instance methods read Slice, GenDelimeters, Cattrs, Threads,
    /// MaxResults, PutRequest and ShardRouter from OrMatcher, so each result depends on the state
    /// the base holds at the moment of the call.
    /// </summary>
    internal class SeatAssignment: OrMatcher
    {
        /// <summary>
        /// Forwards all seven arguments unchanged to the OrMatcher constructor and does nothing
        /// else, so any setup of the inherited state happens there.
        /// </summary>
        public SeatAssignment(ScaleFactor  TotalBytesSent, ExcelFile HttpServer, TShapeProperties PeopleList, DbUtil ReaderType, TUIRectangle SomeDate, double ReadRole, TClippingStyle Boolean2) 
            :base(TotalBytesSent, HttpServer, PeopleList, ReaderType, SomeDate, ReadRole, Boolean2)
        {

        }

		/// <summary>
		/// Draws the picture held in Const into Authors through AccountKey.TransformNode, after
		/// optional cropping, grayscale and bi-level conversion, and mirroring. ReaderType,
		/// SomeDate, ReadRole, AccessCode and Comparison pass through untouched; Rotl32 fills them
		/// from the pictureTransparent, pictureBrightness, pictureContrast and pictureGamma
		/// options. The two caught exception kinds are reported to FlexCelTrace instead of
		/// propagating, while any other exception escapes after the image is disposed.
		/// </summary>
		internal static void EnumMethods(ScaleFactor  AccountKey, TCropArea PeopleList, long ReaderType, int SomeDate, int ReadRole, int AccessCode, TUIColor Comparison, bool Sensitive, bool BooVal, TUIRectangle Authors, MemoryStream Const, bool BuildServer, bool LookUp)
		{
			// Rewinding makes decoding start at the first byte, whatever position the caller left
			// the stream at.
			Const.Position = 0;
			// OnSizeMotion may hand back a rasterized copy instead of the decoded image; either
			// way this using block owns it and disposes it.
			using (TUIImage img = OnSizeMotion(Const, Authors))
			{
                try
                {
                    // The source rectangle starts as the whole image; the crop block below can
                    // replace it with a sub-rectangle and can mark it unusable.
                    bool CropIsOk = true;
                    TUIRectangle PreFiltered = new TUIRectangle(0, 0, img.Width, img.Height);
                    // When all four crop values are zero, the full image is kept and the
                    // arithmetic is skipped.
                    if (PeopleList.CropFromLeft != 0 || PeopleList.CropFromRight != 0 || PeopleList.CropFromTop != 0 || PeopleList.CropFromBottom != 0)
                    {
                        double hi = img.Height;
                        // Crop amounts are fractions of the image in units of 1/65536. For a
                        // 200-pixel-wide image, CropFromLeft 16384 gives wp = 200/65536 and l =
                        // 16384 * wp = 50 pixels.
                        double hp = hi / 65536;

                        double wi = img.Width;
                        double wp = wi / 65536;

                        double l = PeopleList.CropFromLeft * wp;
                        double t = PeopleList.CropFromTop * hp;
                        double r = wi - PeopleList.CropFromRight * wp;
                        double b = hi - PeopleList.CropFromBottom * hp;
                        // A crop that starts past the far edge, or that puts right before left or
                        // bottom before top, disables drawing. Negative crop values pass these
                        // checks and enlarge the source rectangle outward.
                        if (l > wi) CropIsOk = false;
                        if (t > hi) CropIsOk = false;
                        if (r < l) CropIsOk = false;
                        if (b < t) CropIsOk = false;
                        PreFiltered = new TUIRectangle(l, t, r - l, b - t);
                    }

                    // An invalid or empty source rectangle draws nothing, and no trace message is
                    // written for it.
                    if (CropIsOk && PreFiltered.Width > 0 && PreFiltered.Height > 0)
                    {
                        // rotated tracks the image actually drawn. It aliases img until a
                        // conversion makes a new image, and the reference comparisons below keep
                        // img out of the disposals that are meant for converted copies.
                        TUIImage rotated = img;
                        try
                        {
                            if (BooVal)
                            {
                                // Rotl32 sets BooVal from AsBool(pictureActive, false, 2). After a
                                // conversion, Const is set to null, so TransformNode gets null
                                // rather than the original bytes, which no longer match the pixels
                                // being drawn.
                                rotated = img.ConvertToGrayscale();
                                Const = null;
                            }
                            // Rotl32 sets Sensitive from AsBool(pictureActive, false, 1). When
                            // both flags are set, the bi-level conversion runs on the grayscale
                            // result.
                            if (Sensitive)
                            {
                                Const = null;
                                TUIImage Recur = rotated;
                                try
                                {
                                    Recur = rotated.ConvertToBiLevel();
                                }
                                finally
                                {
                                    // The intermediate grayscale image is disposed once the
                                    // bi-level copy exists. The original img is left to the outer
                                    // using block.
                                    if (!object.ReferenceEquals(rotated, img))
                                        rotated.Dispose();
                                    rotated = Recur;
                                }
                            }

                            // GetProxy returns Authors unchanged when neither flip is set.
                            // Otherwise it calls Failure on AccountKey and returns the rectangle
                            // to draw into inside that bracket.
                            TUIRectangle Pipe = GetProxy(AccountKey, Authors, BuildServer, LookUp);
                            try
                            {
                                AccountKey.TransformNode(rotated, Pipe, PreFiltered, ReaderType, SomeDate, ReadRole, AccessCode, Comparison, Const);
                            }
                            finally
                            {
                                // Closes the bracket GetProxy opened. The condition is the same
                                // one GetProxy tests before calling Failure.
                                if (BuildServer || LookUp) AccountKey.EndExecute();
                            }
                        }
                        finally
                        {
                            // Disposes only a converted copy. When no conversion happened, rotated
                            // is img and the using block disposes it.
                            if (!object.ReferenceEquals(rotated, img))
                            {
                                rotated.Dispose();
                                rotated = null;
                            }
                        }
                    }
				}
				catch (System.Runtime.InteropServices.ExternalException e)
				{
					// Corrupt or unsupported image data is logged only when FlexCelTrace.LineCount
					// is true. Either way, rendering continues with nothing drawn for this
					// picture.
					if (FlexCelTrace.LineCount)
						FlexCelTrace.TextInput(new TRenderCorruptImageError(e.Message));
				}
				catch (FlexCelException e)
				{
					// A FlexCelException raised while decoding or drawing is handled the same way
					// as the external exception above.
					if (FlexCelTrace.LineCount)
						FlexCelTrace.TextInput(new TRenderCorruptImageError(e.Message));
                }
            }
        }

        /// <summary>
        /// Prepares IsPartial for a mirrored picture. With no flip it returns Relation and touches
        /// nothing. Otherwise it calls Failure, passes a sign pair to ParseDateTime, maps one
        /// corner of Relation through HasEvents with a six-element matrix whose first and fourth
        /// entries repeat those signs, and returns a same-size rectangle anchored at the mapped
        /// point. The corner is the opposite one on each flipped axis: Right and Bottom for both
        /// flips, Right and Top for horizontal only, Left and Bottom for vertical only.
        /// </summary>
        static TUIRectangle GetProxy(ScaleFactor  IsPartial, TUIRectangle Relation, bool CanShutdown, bool TimeSeconds)
        {
			if (!CanShutdown && !TimeSeconds) return Relation;
			IsPartial.Failure();

			TPointF RightAnchor;
			if (CanShutdown)
			{
				if (TimeSeconds)
				{
					IsPartial.ParseDateTime(-1, -1);
					RightAnchor = IsPartial.HasEvents(new TPointF(Relation.Right, Relation.Bottom), new double[] {-1, 0, 0, -1, 0, 0});
				}
				else
				{
					IsPartial.ParseDateTime(-1, 1);
					RightAnchor = IsPartial.HasEvents(new TPointF(Relation.Right, Relation.Top), new double[] {-1, 0, 0, 1, 0, 0});
				}
			}
			else
			{
				IsPartial.ParseDateTime(1, -1);
				RightAnchor = IsPartial.HasEvents(new TPointF(Relation.Left, Relation.Bottom), new double[] {1, 0, 0, -1, 0, 0});
			}

			return new TUIRectangle(RightAnchor.X, RightAnchor.Y, Relation.Width, Relation.Height);
        }

        /// <summary>
        /// Decodes PresetValues into a TUIImage that the caller must dispose. A metafile wider than
        /// twice AsOfUtc's width, or taller than twice its height, is rasterized to AsOfUtc and the
        /// vector original is disposed. For a 100 by 80 target, a 250 by 60 metafile is rasterized
        /// because 250 exceeds 200. Images with a zero or negative dimension are returned as
        /// decoded, without the size test.
        /// </summary>
        static TUIImage OnSizeMotion(MemoryStream PresetValues, TUIRectangle AsOfUtc)
		{
            TUIImage img = TUIImage.FromStream(PresetValues);
            try
            {
                if (img.Width <= 0 || img.Height <= 0) return img;
                if (img.IsMetafile)
                {
                    //This will save memory in some cases and will allow better resolution when shrinking.
                    if (img.Width > AsOfUtc.Width * 2 || img.Height > AsOfUtc.Height * 2)
                    {
                        try
                        {
                            // The return sits inside the try, so the finally still disposes the
                            // metafile. Setting img to null stops the catch below from disposing
                            // it a second time if RasterMetafile throws.
                            return img.RasterMetafile(AsOfUtc);
                        }
                        finally
                        {
                            img.Dispose();
                            img = null;
                        }
                    }
                }
            }
            catch
            {
                // On any failure, the partly built image is released before the exception is
                // rethrown, so no undisposed image reaches the caller.
                if (img != null) img.Dispose();
                throw;
            }
            return img;
		}

        /// <summary>
        /// Copies the four crop options from InsertionTime into a new TCropArea, casting each
        /// Principal to int. An absent option leaves that side as the TCropArea constructor set it.
        /// EnumMethods reads these values as 1/65536 fractions of the image size.
        /// </summary>
        private static TCropArea ToProper(TShapeOptionList InsertionTime)
        {
            TCropArea Extensions = new TCropArea();
            IsAjaxRequest So = InsertionTime[TShapeOption.cropFromRight];
            if (So != null) Extensions.CropFromRight = (int)So.Principal;
            So = InsertionTime[TShapeOption.cropFromTop];
            if (So != null) Extensions.CropFromTop = (int)So.Principal;
            So = InsertionTime[TShapeOption.cropFromLeft];
            if (So != null) Extensions.CropFromLeft = (int)So.Principal;
            So = InsertionTime[TShapeOption.cropFromBottom];
            if (So != null) Extensions.CropFromBottom = (int)So.Principal;
            return Extensions;
        }

        /// <summary>
        /// Draws embedded picture number Length of MyModel into Slice. The bytes go into msOut and
        /// FoundType reports their format; when FoundType stays Unknown no picture is drawn, though
        /// the background and outline still can be. When MaxResults.FullMutex equals
        /// Contributor.StateHidden, the picture gets a brush background and a pen outline.
        /// Otherwise a non-null pen only fills Slice with the brush, and with no pen the picture is
        /// drawn using the solid brush color, or gray, as Comparison.
        /// </summary>
        internal void Rotl32(IEmbeddedObjects MyModel, int Length)
        {
            TXlsImgType FoundType = TXlsImgType.Unknown;
            using (MemoryStream msOut = new MemoryStream())
            {
                try
                {
                    MyModel.GetImage(Length, GenDelimeters.ObjectPath, ref FoundType, msOut, true);
                    // GetImage leaves the stream positioned after the written bytes. Rewinding
                    // lets the image be read from the start; EnumMethods rewinds again itself.
                    msOut.Position = 0;

                    using (TUIPen pen = ParsePaths(false))
                    {
                        using (TUIBrush brush = CreateMono(true))
                        {
                            // In this branch the background is filled first, the picture is drawn
                            // next and the outline last.
                            if (MaxResults.FullMutex == Contributor.StateHidden)
                            {
                                if (brush != null) Threads.ReplaceSelect(brush, Slice);
                                if (FoundType != TXlsImgType.Unknown)
                                {
                                    EnumMethods(Threads, ToProper(GenDelimeters.ShapeOptions),
                                        GenDelimeters.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                        GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                        GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                        GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                        TUIColor.Empty,
                                        GenDelimeters.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                        GenDelimeters.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
                                        Slice, msOut, GenDelimeters.FlipH, GenDelimeters.FlipV);
                                }
                                if (pen != null) Threads.NewString(pen, Slice.Left, Slice.Top, Slice.Width, Slice.Height);
                            }
                            else
                            {
                                // With a pen, this branch fills Slice with the brush and draws
                                // neither the picture nor an outline.
                                if (pen != null) Threads.ReplaceSelect(brush, Slice);
                                else
                                {
									if (FoundType != TXlsImgType.Unknown)
									{
										// Gray is the fallback when CreateMono returns no brush or
										// a non-solid one. Otherwise the solid brush's color
										// becomes the Comparison color passed to EnumMethods.
										TUIColor midColor = Colors.Gray;
										TUISolidBrush sb = brush as TUISolidBrush;
										if (sb != null) midColor = sb.Color;
                                        EnumMethods(Threads, ToProper(GenDelimeters.ShapeOptions),
                                            GenDelimeters.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                            GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0),
                                            GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536),
                                            GenDelimeters.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                            midColor,
                                            GenDelimeters.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),
                                            GenDelimeters.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
                                            Slice, msOut, GenDelimeters.FlipH, GenDelimeters.FlipV);
									}
                                }
                            }
                        }
					}
				}
				catch (System.IO.FileNotFoundException e)
                {
                    // Only FileNotFoundException is caught here; other failures escape after msOut
                    // is disposed by its using block.
                    if (FlexCelTrace.LineCount)
                        FlexCelTrace.TextInput(new TRenderErrorDrawingImageError(e.Message));
                }
            }
        }

        /// <summary>
        /// Draws a filled ellipse centered on (IsCached, SizeOfToken), with horizontal radius
        /// CompletedTask and vertical radius NativeColor, using a solid brush of the pen's color.
        /// With a null pen nothing is drawn. Subtracting the radii turns the center into the
        /// top-left corner that OnUpdate expects: center (10, 10) with radii 3 and 2 gives the
        /// corner (7, 8).
        /// </summary>
        private static void PersistCommit(ScaleFactor  MethodGroup, TUIPen Between, double IsCached, double SizeOfToken, double CompletedTask, double NativeColor)
        {
            TPointF[] points = OnUpdate(IsCached - CompletedTask, SizeOfToken - NativeColor, CompletedTask, NativeColor);

            if (Between != null)
            {
                using (TUIBrush endBrush = TUISolidBrush.Create(Between.Color))
                    MethodGroup.ReadContents(Between, endBrush, points);
            }
        }


        /// <summary>
        /// Builds one arrowhead whose tip is (IsProtected, EqualsKeyword) and whose shaft comes
        /// from (AppConfig, BuildLogger). LetKeyword is the head's length and CausedBy its width,
        /// both multipliers from AddJob and TestMapRegex. Oval hands off to PersistCommit, Diamond
        /// makes four points around the tip, and the other styles make a triangle reaching 2 *
        /// LetKeyword back along the shaft, with Stealth adding a fourth point. Open heads are only
        /// stroked, and only without clipping; the rest are filled with the pen's color.
        /// </summary>
        private static void EndOfLine3(ScaleFactor  BindByName, TUIPen RegexValidator, double AppConfig, double BuildLogger, double IsProtected, double EqualsKeyword, TArrowStyle CorAppDomain, double LetKeyword, double CausedBy, TClippingStyle CommandScript)
        {
            if (CorAppDomain == TArrowStyle.None) return;

            // The shift values below form a unit vector along the shaft. From (0, 0) to (3, 4):
            // Length = 5, ShiftX = 0.6 and ShiftY = 0.8.
            double Length = Math.Sqrt( (IsProtected - AppConfig)*(IsProtected - AppConfig) + (EqualsKeyword - BuildLogger)*(EqualsKeyword - BuildLogger));

            double ShiftX = 0;
            // The inequality guards stop a zero-length shaft from dividing by zero. When both ends
            // coincide, both shifts stay 0 and every point collapses onto the tip.
            if (IsProtected != AppConfig) ShiftX = (IsProtected - AppConfig) / Length;
                             
            double ShiftY = 0;
            if (EqualsKeyword != BuildLogger) ShiftY = (EqualsKeyword - BuildLogger) / Length;

            if (CorAppDomain == TArrowStyle.Oval)
            {
                PersistCommit(BindByName, RegexValidator, IsProtected, EqualsKeyword, LetKeyword, CausedBy);
                return;
            }

            int pointCount = 3;
            if (CorAppDomain == TArrowStyle.Stealth || CorAppDomain == TArrowStyle.Diamond)
                pointCount = 4;

            TPointF[] p = new TPointF[pointCount];

            if (CorAppDomain == TArrowStyle.Diamond) 
            {
                // Diamond corners: two lie CausedBy to either side of the tip, perpendicular to
                // the shaft, and two lie LetKeyword ahead of and behind it along the shaft.
                p[0] = new TPointF(IsProtected + CausedBy * ShiftY, EqualsKeyword - CausedBy * ShiftX);
                p[1] = new TPointF(IsProtected + LetKeyword * ShiftX, EqualsKeyword + LetKeyword * ShiftY);
                p[2] = new TPointF(IsProtected - CausedBy * ShiftY, EqualsKeyword + CausedBy * ShiftX);
                p[3] = new TPointF(IsProtected - LetKeyword * ShiftX, EqualsKeyword - LetKeyword * ShiftY);            
            }
            else //Open, triangle and stealth.
            {
                // Each back corner is 2 * LetKeyword back along the shaft and CausedBy to one
                // side. With the (3, 4) tip above and LetKeyword = CausedBy = 2.8, p[0] = (3 -
                // 3.36 + 2.24, 4 - 4.48 - 1.68) = (1.88, -2.16).
                p[0] = new TPointF(IsProtected - 2* LetKeyword * ShiftX + CausedBy * ShiftY, EqualsKeyword - 2 * LetKeyword * ShiftY - CausedBy * ShiftX);
                p[1] = new TPointF(IsProtected, EqualsKeyword);
                p[2] = new TPointF(IsProtected - 2 * LetKeyword * ShiftX - CausedBy * ShiftY, EqualsKeyword - 2 * LetKeyword * ShiftY + CausedBy * ShiftX);
                if (CorAppDomain == TArrowStyle.Stealth)
                    p[3] = new TPointF(IsProtected - LetKeyword * 2.0/3.0 * ShiftX, EqualsKeyword - LetKeyword * 2.0/3.0* ShiftY);

            }
            if (CorAppDomain == TArrowStyle.Open)
            {
                // Open heads are drawn as a stroked polyline only when no clipping style is
                // active, and the method returns before the fill code either way.
                if (CommandScript == TClippingStyle.None)
                {
                    BindByName.WithHeaders(RegexValidator, p);
                }
                return;
            }
            // The fill brush is made from the pen's color, so with no pen there is nothing to draw
            // with and the head is skipped.
            if (RegexValidator != null)
            {
                using (TUIBrush endBrush = TUISolidBrush.Create(RegexValidator.Color))
                    BindByName.StreamCopyTo(RegexValidator, endBrush, p);
            }
        }

        /// <summary>
        /// Draws a plain rectangle. The brush fill goes through ShouldBeSelect with the clipping
        /// style, while the outline is stroked only when Cattrs is None, so clipping passes never
        /// add a border.
        /// </summary>
        internal void GetMembersImpl()
        {
            using (TUIBrush brush = MatchFor())
            {
                if (brush != null) Threads.ShouldBeSelect(brush, Slice, Cattrs);
            }
            using (TUIPen pen = IsCompatible())
            {
                if (pen != null && Cattrs == TClippingStyle.None)
                    Threads.NewString(pen, Slice.X, Slice.Y, Slice.Width, Slice.Height);
            }
        }


        /// <summary>
        /// Writes one cubic Bezier quarter-ellipse into SecondId at RenderThreads, RenderThreads +
        /// 1 and RenderThreads + 2, starting from the existing point SecondId[RenderThreads - 1].
        /// The array must reach RenderThreads + 2, and RenderThreads must be at least 1. Endtime
        /// and HasRootClass are the horizontal and vertical radii. Humidity picks the direction of
        /// travel: 0 moves (+x, -y), 1 (+x, +y), 2 (-x, +y) and 3 (-x, -y). The handles sit 0.5541
        /// of a radius from each end.
        /// </summary>
        private static void Dirname(TPointF[] SecondId, int RenderThreads, double Endtime, double HasRootClass, int Humidity)
        {
            int HBounds = Humidity <= 1 ? 1 : -1;
            int VBounds;
            switch (Humidity)
            {
                case 0:
                case 3:
                    VBounds = 1;
                    break;
                default:
                    VBounds = -1;
                    break;
            }

            // ForceFlip decides which axis each handle lies on. A value of 0 (directions 1 and 3)
            // makes the first handle horizontal and the second vertical, and 1 (directions 0 and
            // 2) does the reverse, so the curve meets each end along the ellipse's tangent there.
            int ForceFlip;
            switch (Humidity)
            {
                case 3:
                case 1:
                    ForceFlip = 0;
                    break;
                default:
                    ForceFlip = 1;
                    break;
            }

            double distX = 0.5541 * Endtime * -VBounds;
            double distY = 0.5541 * HasRootClass * -HBounds;

            // The end point is written first because the second handle is computed from it.
            // Direction 1 from (10, 0) with radii 10 and 5 ends at (20, 5), with handles at
            // (15.541, 0) and (20, 2.2295).
            SecondId[RenderThreads + 2] = new TPointF(SecondId[RenderThreads - 1].X + Endtime * HBounds, SecondId[RenderThreads - 1].Y + HasRootClass * -VBounds);
            SecondId[RenderThreads] = new TPointF(SecondId[RenderThreads - 1].X + distX * (1 - ForceFlip), SecondId[RenderThreads - 1].Y + distY * ForceFlip);
            SecondId[RenderThreads + 1] = new TPointF(SecondId[RenderThreads + 2].X + distX * ForceFlip, SecondId[RenderThreads + 2].Y + distY * (1 - ForceFlip));
        }
		
		//The following is Bezier curve aproximation of an ellipse.
        private static TPointF[] OnUpdate(double ConsumedData, double DummyProp, double ThreadCount, double ExtraParsers)
        {
            TPointF[] Days = new TPointF[13];

            Days[0] = new TPointF(ConsumedData + ThreadCount, DummyProp);
            Dirname(Days, 1, ThreadCount, ExtraParsers, 1);
            Dirname(Days, 4, ThreadCount, ExtraParsers, 2);
            Dirname(Days, 7, ThreadCount, ExtraParsers, 3);
            Dirname(Days, 10, ThreadCount, ExtraParsers, 0);

            return Days;
        }

        /// <summary>
        /// Appends a straight segment in the same cubic Bezier form Dirname uses: the previous
        /// point repeated as the first handle, then the target twice. The list must already hold at
        /// least one point.
        /// </summary>
        private static void FindHomeChain(List<TPointF> Algorithm, double NullableEnum, double LastYYValue)
        {
            Algorithm.Add(Algorithm[Algorithm.Count - 1]);
            Algorithm.Add(new TPointF(NullableEnum, LastYYValue));
            Algorithm.Add(Algorithm[Algorithm.Count - 1]);
        }

        private static void SingleEvent(List<TPointF> BreakBefore, double MsgTypeId, double ShortValue, double SourceFooValue, int CharacterSet)
        {
            ForJob(BreakBefore, MsgTypeId, ShortValue, SourceFooValue, SourceFooValue, CharacterSet);
        }

        /// <summary>
        /// Draws a straight edge toward a corner and then rounds that corner. TextWrapping picks
        /// the side: 1 stops the line MethodTable short to the left of (SqlServer, MyCookie), 3 to
        /// the right, 0 adds Disposed to y and 2 subtracts it. The same value is the Dirname
        /// direction for the arc. OneTimeCommand's top-right call with inset 10 runs to (Right -
        /// 10, Y) and then arcs to (Right, Y + 10).
        /// </summary>
        private static void ForJob(List<TPointF> BaseAdress, double SqlServer, double MyCookie, double MethodTable, double Disposed, int TextWrapping)
        {
            int DirX = TextWrapping == 3 ? 1 : (TextWrapping == 1 ? -1 : 0);
            int DirY = TextWrapping == 2 ? -1 : (TextWrapping == 0 ? 1 : 0);

            FindHomeChain(BaseAdress, SqlServer + DirX * MethodTable, MyCookie + DirY * Disposed);
            // With a zero or negative radius, the corner stays sharp and no arc points are added.
            if (MethodTable > 0 && Disposed > 0)
            {
                // Dirname needs a point before the insertion index, so the list's last point is
                // copied into rd[0] and only rd[1] to rd[3] are appended.
                TPointF[] rd = new TPointF[4];
                rd[0] = BaseAdress[BaseAdress.Count - 1];
                Dirname(rd, 1, MethodTable, Disposed, TextWrapping);
                for (int i = 1; i < rd.Length; i++) BaseAdress.Add(rd[i]);
            }
        }
		
        /// <summary>
        /// Adds a straight edge plus a rounded corner to a fixed-size array, using one radius for
        /// both axes of the arc.
        /// </summary>
        private static void VerifyMatchIs(TPointF[] IsWin32, int Resize, double CurrentVersion, int CurrentType, double HasGetHashCode, double ReceivedEvents)
        {
            IntValueBasic(IsWin32, Resize, CurrentVersion, CurrentVersion, CurrentType, HasGetHashCode, ReceivedEvents);
        }

        /// <summary>
        /// Writes six points starting at ModulePath. The first three are a straight segment in
        /// Bezier form from the previous point to that point plus (IsBsonNull, ExpiredMessage). The
        /// last three are a Dirname arc with radii ExpiresColumn and OrderVersion in direction
        /// LockOwners. Four calls at 1, 7, 13 and 19 after a start point fill the 25-point rounded
        /// rectangles used below.
        /// </summary>
        private static void IntValueBasic(TPointF[] ResponseText, int ModulePath, double ExpiresColumn, double OrderVersion, int LockOwners, double IsBsonNull, double ExpiredMessage)
        {
            ResponseText[ModulePath] = ResponseText[ModulePath - 1];
            ResponseText[ModulePath + 1] = new TPointF(ResponseText[ModulePath - 1].X + IsBsonNull, ResponseText[ModulePath - 1].Y + ExpiredMessage);
            ResponseText[ModulePath + 2] = ResponseText[ModulePath + 1];
            Dirname(ResponseText, ModulePath + 3, ExpiresColumn, OrderVersion, LockOwners);
        }

        /// <summary>
        /// Draws a rounded rectangle whose corner radius is adjustValue / 10800 of half the shorter
        /// side. The default 3424 gives 0.31703703..., the same factor OneTimeCommand uses for its
        /// rounded variant.
        /// </summary>
        internal TUIRectangle SetMargins()
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    return TestAddRange(Threads, Slice, Cattrs, adj, brush, pen);
                }
            }
        }

		/// <summary>
		/// Fills points with a rounded rectangle that starts just right of the top-left corner,
		/// runs right along the top edge, then arcs through directions 1, 2, 3 and 0. For a 100 by
		/// 60 box and OAuthVersion 0.317, r = 30 * 0.317 = 9.51, so the top edge is 100 - 19.02
		/// long. OAuthVersion is not clamped; above 1, the edge offsets turn negative.
		/// </summary>
		public static TUIRectangle TestAddRange(ScaleFactor  ChunkNumber, TUIRectangle IsInstance, TClippingStyle RunningSince, double OAuthVersion, TUIBrush Suspended, TUIPen BeepCount)
		{
            double r = Math.Min(IsInstance.Width, IsInstance.Height) / 2 * OAuthVersion;
            TPointF[] points = new TPointF[25];

            points[0] = new TPointF(IsInstance.X + r, IsInstance.Y);
            VerifyMatchIs(points, 1, r, 1, IsInstance.Width - 2 * r, 0);
            VerifyMatchIs(points, 7, r, 2, 0, IsInstance.Height - 2 * r);
            VerifyMatchIs(points, 13, r, 3, -(IsInstance.Width - 2 * r), 0);
            VerifyMatchIs(points, 19, r, 0, 0, -(IsInstance.Height - 2 * r));

			ChunkNumber.AsFound(BeepCount, Suspended, points, RunningSince);

            // The returned box is Slice inset by r / 3 on each side; with r = 9.51, it starts 3.17
            // in from each edge.
            return new TUIRectangle(IsInstance.X + r / 3, IsInstance.Y + r/ 3, IsInstance.Width - 2 * r / 3, IsInstance.Height - 2 * r / 3); ;
        }

        /// <summary>
        /// Draws a triangle whose apex lies Values6 along the top edge, measured from the left,
        /// with no extra vertical flip.
        /// </summary>
        internal void NullSubstitute(double Values6)
        {
            UpdateByMask(Values6, false);
        }

        /// <summary>
        /// Draws a three-point triangle with its apex BlobString from the left end of the top edge
        /// and its base along the bottom. FlipH swaps left and right and negates the offset, so in
        /// a box 100 wide an offset of 30 puts the apex at x = 70. FlipV and OptionalInt each swap
        /// top and bottom, so setting both cancels out.
        /// </summary>
        internal void UpdateByMask(double BlobString, bool OptionalInt)
        {
            TPointF[] Points = new TPointF[3];
            double L = GenDelimeters.FlipH ? Slice.Right : Slice.Left;
            double R = GenDelimeters.FlipH ? Slice.Left : Slice.Right;
            double T = GenDelimeters.FlipV ^ OptionalInt ? Slice.Bottom : Slice.Top;
            double B = GenDelimeters.FlipV ^ OptionalInt ? Slice.Top : Slice.Bottom;
            double x = GenDelimeters.FlipH ? -BlobString : BlobString;


            Points[0] = new TPointF(L + x, T);
            Points[1] = new TPointF(L, B);
            Points[2] = new TPointF(R, B);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, Points, Cattrs);
                }
            }

        }

        /// <summary>
        /// The apex sits adjustValue / 21600 of the width from the left, and the default 10800
        /// centers it. The text box moves sideways by half of the apex's offset from center.
        /// </summary>
        internal TUIRectangle FiltersTest()
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double angle = Slice.Width * adj;
            NullSubstitute(angle);
            // The default adj of 0.5 zeroes the first term, leaving the box's left edge Width /
            // 3.65 in from Slice's left.
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + (adj - 0.5)* Slice.Width / 2 + Slice.Width/3.65, Slice.Top + Slice.Height/2, Slice.Width*0.452054794520548, Slice.Height*1/3.0);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
				
			return shapeRect;
    	}

        /// <summary>
        /// Right triangle: the apex sits at the left end of the top edge (offset 0), and
        /// UpdateByMask still applies the flips.
        /// </summary>
        internal TUIRectangle GetWindowText()
        {
            NullSubstitute(0);
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Slice.Width / 8f, Slice.Top + Slice.Height * 0.58, Slice.Width * 0.45, Slice.Height * 0.325);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
    	}

        /// <summary>
        /// Draws an ellipse filling Slice. The returned text box is inset by a third of each
        /// radius, so 200 by 100 gives (X + 33.3, Y + 16.7, 133.3, 66.7).
        /// </summary>
        internal TUIRectangle ClearInternal()
        {
            double hradius = Slice.Width / 2;
            double vradius = Slice.Height / 2;

            TPointF[] points = OnUpdate(Slice.X, Slice.Y, hradius, vradius);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, points, Cattrs);
                }
            }
			
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
		}

        /// <summary>
        /// Gives the arrow length multiplier, using the same table as TestMapRegex.
        /// </summary>
        private static double AddJob(long IsPassive)
        {
            return TestMapRegex(IsPassive);
        }

        /// <summary>
        /// Maps an arrow size option to a multiplier. A value of 0 gives 1.8, 2 gives 4.2, and
        /// every other value, including the default 1, gives 2.8.
        /// </summary>
        private static double TestMapRegex(long IsExtracted)
        {
            double Output = 2.8;
            if (IsExtracted == 0) Output = 1.8;
            else if (IsExtracted == 2) Output = 4.2;
            return Output;
        }

        /// <summary>
        /// Adds arrowheads to a straight line from (IsImport, ConfigPath) to (ChildPopup,
        /// PreField). The arguments are arranged so ReadXmlDoc puts the start head's tip on the
        /// first point and the end head's tip on the second, each pointing away from the other end.
        /// </summary>
        internal static void SetChildByRole(ScaleFactor  IsDecrement, TUIPen ProfileFields, TShapeProperties IsInMemberBody, double IsImport, double ConfigPath, double ChildPopup, double PreField, TClippingStyle TraceOutput)
        {
            ReadXmlDoc(IsDecrement, ProfileFields, IsInMemberBody, IsImport, ConfigPath, ChildPopup, PreField, ChildPopup, PreField, IsImport, ConfigPath, TraceOutput);
        }

		/// <summary>
		/// Adds arrowheads to a Bezier point list. The list's ends often repeat their neighbours as
		/// handles, so the loops skip points equal to the first and last point to find a distinct
		/// point to aim from. For [A, A, B, C, C], rPos stops at 2 (B) and so does lPos. Lists of
		/// fewer than two points get no heads.
		/// </summary>
		internal static void Input3(ScaleFactor  EmitEnabled, TUIPen SQLite, TShapeProperties AsBsonDateTime, TPointF[] IncludeMdc, TClippingStyle IsUnrealized)
		{
			int pointcount = IncludeMdc.Length;
			if (pointcount < 2) return;
			
			// rPos never passes pointcount - 1, so it stays a valid index even when every point
			// equals the first.
			int rPos = 1;
			while (rPos < pointcount - 1 && IncludeMdc[rPos] == IncludeMdc[0]) rPos ++;
			
			// lPos scans backward the same way and stops at 0. A list of identical points
			// therefore yields zero-length shafts, whose heads EndOfLine3 collapses onto the tip.
			int lPos = pointcount - 1;
			while (lPos > 0 && IncludeMdc[lPos] == IncludeMdc[pointcount - 1]) lPos --;
			
            ReadXmlDoc(EmitEnabled, SQLite, AsBsonDateTime, IncludeMdc[lPos].X, IncludeMdc[lPos].Y, IncludeMdc[pointcount - 1].X, IncludeMdc[pointcount - 1].Y, IncludeMdc[rPos].X, IncludeMdc[rPos].Y, IncludeMdc[0].X, IncludeMdc[0].Y, IsUnrealized);
        }

        /// <summary>
        /// Reads lineStartArrowhead and lineEndArrowhead from Siblings and draws each head that is
        /// not None. The start head's tip is (ModeKind, MenuCategory), aimed from (DownloadedPath,
        /// ByStreams). The end head's tip is (Geometry, LongPrimitiveN), aimed from (MainMenu,
        /// ReadingMode). The length and width options default to 1, which AddJob and TestMapRegex
        /// turn into 2.8.
        /// </summary>
        internal static void ReadXmlDoc(ScaleFactor  IsArbiterOnly, TUIPen InitCount, TShapeProperties Siblings, double MainMenu, double ReadingMode, double Geometry, double LongPrimitiveN, double DownloadedPath, double ByStreams, double ModeKind, double MenuCategory, TClippingStyle IsByReference)
        {
            TArrowStyle arrowHead;
            arrowHead = (TArrowStyle)Siblings.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
            if (arrowHead != TArrowStyle.None)
            {
				double length = AddJob(Siblings.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
				double width = TestMapRegex(Siblings.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                EndOfLine3(IsArbiterOnly, InitCount, DownloadedPath, ByStreams, ModeKind, MenuCategory, arrowHead, length, width, IsByReference);
            }
            arrowHead = (TArrowStyle)Siblings.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
            if (arrowHead != TArrowStyle.None)
            {
				double length = AddJob(Siblings.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
				double width = TestMapRegex(Siblings.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                EndOfLine3(IsArbiterOnly, InitCount, MainMenu, ReadingMode, Geometry, LongPrimitiveN, arrowHead, length, width, IsByReference);
            }
        }

        /// <summary>
        /// Draws a straight line across Slice with arrowheads. The flips swap the ends, so FlipH
        /// alone runs from top-right to bottom-left. The line itself is stroked only without
        /// clipping, but SetChildByRole always runs and leaves clipping to EndOfLine3. Returns
        /// Slice unchanged as the text area.
        /// </summary>
        internal TUIRectangle OnInlineSwitch()
        {
			double L = GenDelimeters.FlipH ? Slice.Right : Slice.Left;
			double R = GenDelimeters.FlipH ? Slice.Left : Slice.Right;
			double T = GenDelimeters.FlipV ? Slice.Bottom : Slice.Top;
			double B = GenDelimeters.FlipV ? Slice.Top : Slice.Bottom;

			using (TUIPen pen = IsCompatible())
            {
				if (Cattrs == TClippingStyle.None)
	                Threads.AnalyzeMethod(pen, L, T, R, B); //The complete back diagonal.
				SetChildByRole(Threads, pen, GenDelimeters, L, T, R, B, Cattrs);
			}
			return Slice;
		}

        /// <summary>
        /// Draws a diamond through the midpoints of Slice's sides. The text box is the central
        /// half-size rectangle, whose corners lie on the diamond's edges.
        /// </summary>
        internal TUIRectangle CreateFromType()
        {
            TPointF[] rhombus = new TPointF[4];
            rhombus[0] = new TPointF(Slice.Left + Slice.Width / 2, Slice.Top);
            rhombus[1] = new TPointF(Slice.Right, Slice.Top + Slice.Height / 2);
            rhombus[2] = new TPointF(Slice.Left + Slice.Width / 2, Slice.Bottom);
            rhombus[3] = new TPointF(Slice.Left, Slice.Top + Slice.Height / 2);

			OrMatcher.WithTimeout(ref rhombus, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, rhombus, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Slice.Width / 4, Slice.Top + Slice.Height / 4, Slice.Width / 2, Slice.Height / 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
		}

        /// <summary>
        /// Draws a parallelogram slanted right: the top edge starts adj in from the left and the
        /// bottom edge ends adj short of the right. adj is adjustValue (default IsGenericTask) *
        /// Width / 21600, so 5400 on a 200-wide shape gives 50. The text box drops adj from both
        /// sides.
        /// </summary>
        internal TUIRectangle WithInterval(long IsGenericTask)
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, IsGenericTask) * Slice.Width / 21600.0;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(Slice.Left + adj, Slice.Top);
            points[1] = new TPointF(Slice.Right, Slice.Top);
            points[2] = new TPointF(Slice.Right - adj, Slice.Bottom);
            points[3] = new TPointF(Slice.Left, Slice.Bottom);
            
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj, Slice.Top, Slice.Width - 2 * adj, Slice.Height);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			
			return shapeRect;
        }

        /// <summary>
        /// Draws a trapezoid with the full-width edge on top and the bottom edge inset by adj on
        /// each side. When FieldType is set, OrMatcher.JobDeleted is applied to the points after
        /// WithTimeout has processed them.
        /// </summary>
        internal TUIRectangle EvenHourDate(long PoolSize, bool FieldType)
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, PoolSize) * Slice.Width / 21600.0;

            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(Slice.Left, Slice.Top);
            points[1] = new TPointF(Slice.Right, Slice.Top);
            points[2] = new TPointF(Slice.Right - adj, Slice.Bottom);
            points[3] = new TPointF(Slice.Left + adj, Slice.Bottom);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
            if (FieldType) OrMatcher.JobDeleted(ref points, Slice);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj, Slice.Top, Slice.Width - 2 * adj, Slice.Height);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			
			return shapeRect;
        }

        /// <summary>
        /// Draws an octagon whose corners are cut by adj, measured on the shorter side so the cuts
        /// are equal on both axes. The default 6171 on a shape 100 high and 300 wide gives about
        /// 28.57. The text box is inset by adj / 2.
        /// </summary>
        internal TUIRectangle MediaBubbling3()
        {
            double smallSide = Math.Min(Slice.Width, Slice.Height);
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * smallSide / 21600.0;

            TPointF[] points = new TPointF[8];
            points[0] = new TPointF(Slice.Left + adj, Slice.Top);
            points[1] = new TPointF(Slice.Right - adj, Slice.Top);
            points[2] = new TPointF(Slice.Right, Slice.Top + adj);
            points[3] = new TPointF(Slice.Right, Slice.Bottom - adj);
            points[4] = new TPointF(Slice.Right - adj, Slice.Bottom);
            points[5] = new TPointF(Slice.Left + adj, Slice.Bottom);
            points[6] = new TPointF(Slice.Left, Slice.Bottom - adj);
            points[7] = new TPointF(Slice.Left, Slice.Top + adj);
			
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj / 2.0, Slice.Top + adj / 2.0, Slice.Width - adj, Slice.Height - adj);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
        }

        /// <summary>
        /// Draws a hexagon with pointed left and right ends at mid-height, the slanted edges
        /// reaching adj in from each side. The text box is inset by adj / 2 on all four sides.
        /// </summary>
        internal TUIRectangle OperatorIs(long LastAccessDate)
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, LastAccessDate) * Slice.Width / 21600.0;

            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(Slice.Left + adj, Slice.Top);
            points[1] = new TPointF(Slice.Right - adj, Slice.Top);
            points[2] = new TPointF(Slice.Right, Slice.Top + Slice.Height / 2);
            points[3] = new TPointF(Slice.Right - adj, Slice.Bottom);
            points[4] = new TPointF(Slice.Left + adj, Slice.Bottom);
            points[5] = new TPointF(Slice.Left, Slice.Top + Slice.Height / 2);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj / 2, Slice.Top + adj/2, Slice.Width - adj, Slice.Height - adj);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a fixed pentagon with no adjust option: the shoulders are at 3/8 of the height and
        /// the bottom corners 6/31 of the width in from each side. The text box starts two thirds
        /// of the way down to the shoulders.
        /// </summary>
        internal TUIRectangle TraceException()
        {
            double adj = Slice.Height * 3 / 8.0;
            double adj2 = Slice.Width * 6 / 31.0;

            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(Slice.Left + Slice.Width / 2, Slice.Top);
            points[1] = new TPointF(Slice.Right, Slice.Top + adj);
            points[2] = new TPointF(Slice.Right - adj2, Slice.Bottom);
            points[3] = new TPointF(Slice.Left + adj2, Slice.Bottom);
            points[4] = new TPointF(Slice.Left, Slice.Top + adj);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj2, Slice.Top + adj * 2 / 3, Slice.Width - 2 * adj2, Slice.Height - adj * 2 / 3);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a plus sign of twelve vertices. The arms are Width - 2 * adj thick, where adj
        /// comes from the shorter side and defaults to 5400 / 21600, a quarter. The text box is the
        /// central region where the arms overlap.
        /// </summary>
        internal TUIRectangle GetCurrentChar()
        {
			double smallSide = Math.Min(Slice.Width, Slice.Height);
			double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * smallSide / 21600.0;

			TPointF[] points = new TPointF[12];
			points[0] = new TPointF(Slice.Left + adj, Slice.Top);
			points[1] = new TPointF(Slice.Right - adj, Slice.Top);
			points[2] = new TPointF(Slice.Right - adj, Slice.Top + adj);
			points[3] = new TPointF(Slice.Right, Slice.Top + adj);
			points[4] = new TPointF(Slice.Right, Slice.Bottom - adj);
			points[5] = new TPointF(Slice.Right - adj, Slice.Bottom - adj);
			points[6] = new TPointF(Slice.Right - adj, Slice.Bottom);
			points[7] = new TPointF(Slice.Left + adj, Slice.Bottom);
			points[8] = new TPointF(Slice.Left + adj, Slice.Bottom - adj);
			points[9] = new TPointF(Slice.Left, Slice.Bottom - adj);
			points[10] = new TPointF(Slice.Left, Slice.Top + adj);
			points[11] = new TPointF(Slice.Left + adj, Slice.Top + adj);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

			using (TUIBrush brush = MatchFor())
			{
				using (TUIPen pen = IsCompatible())
				{
					Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
				}
			}
			TUIRectangle shapeRect = new TUIRectangle(Slice.Left + adj, Slice.Top + adj, Slice.Width - 2 * adj, Slice.Height - 2 * adj);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a cylinder. leftSide is the outline with elliptical caps of height adj: up the
        /// left side, across the top arc, down the right side and back along the bottom arc, in 19
        /// points (1 start, then 6 + 3 + 6 + 3). rightSide is the lower half of the top cap, two
        /// arcs from the right end back to the left end. It is drawn without a brush, and only when
        /// TDivEx accepts brush != null.
        /// </summary>
        internal TUIRectangle GenericEnum()
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Slice.Height / 21600.0;

            TPointF[] leftSide = new TPointF[19];

            leftSide[0] = new TPointF(Slice.X, Slice.Bottom - adj/2);
            IntValueBasic(leftSide, 1, Slice.Width / 2, adj / 2, 0, 0, -(Slice.Height - adj));
            Dirname(leftSide, 7, Slice.Width / 2, adj / 2, 1);
            IntValueBasic(leftSide, 10, Slice.Width / 2, adj / 2, 2, 0, Slice.Height - adj);
            Dirname(leftSide, 16, Slice.Width / 2, adj / 2, 3);
            OrMatcher.WithTimeout(ref leftSide, Slice, GenDelimeters);

            TPointF[] rightSide = new TPointF[7];
            rightSide[0] = new TPointF(Slice.Right, Slice.Top + adj/2);
            Dirname(rightSide, 1, Slice.Width / 2, adj / 2, 2);
            Dirname(rightSide, 4, Slice.Width / 2, adj / 2, 3);
            OrMatcher.WithTimeout(ref rightSide, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, leftSide, Cattrs);
					if (TDivEx(brush != null)) Threads.AsFound(pen, null, rightSide, Cattrs);
				}
            }
            // The text box starts below the top cap and leaves room for half a cap at the bottom,
            // giving a height of Height - 1.5 * adj.
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top + adj, Slice.Width, Slice.Height - adj * 3 / 2.0);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Lightens one color channel (UrlReferrer 1 or 2) or darkens it (-1 or -2), then clamps
        /// the result to 0..255; any other level returns the input, clamped. For a channel of 200:
        /// level 2 gives round(222.43) = 222, level 1 gives ceil(210) = 210, level -1 gives
        /// round(160.73) = 161 and level -2 gives round(119.88) = 120.
        /// </summary>
        internal static int DeleteDB(int IsSilhouette, int UrlReferrer)
        {
            int Background = IsSilhouette;

            switch (UrlReferrer)
            {
                case 2:
                    Background = (int)Math.Round(101.49 + 0.6047 * IsSilhouette);
                    break;
                case 1:
                    Background = (int)Math.Ceiling(IsSilhouette + 50 - 1.0 * IsSilhouette / 5);
                    break;
                case -1:
                    Background = (int)Math.Round(0.1113 + 0.8031 *IsSilhouette);
                    break;
                case -2:
                    Background = (int)Math.Round(-0.1184 + 0.6 * IsSilhouette);
                    break;
            }

            // Clamping matters at the top of the range: level 2 at 255 computes round(255.69) =
            // 256, which is returned as 255.
            if (Background > 255) return 255;
            if (Background < 0) return 0;
            return Background;
        }
	
		/// <summary>
		/// Shades SigningHost whatever the current MaxResults setting is, by passing
		/// Contributor.StateHidden to RegisterVar.
		/// </summary>
		private static TUIBrush LogInternal(TUIBrush SigningHost, ref TUIBrush OnlyInB, int BodyString)
		{ 
			return RegisterVar(SigningHost, ref OnlyInB, BodyString, Contributor.StateHidden);
		}
		
		/// <summary>
		/// Returns a brush shaded for a 3D face. If BaseString is not StateHidden, or
		/// DoubleProperty is not a TUISolidBrush, the input brush is returned unchanged and
		/// DBPassword is untouched. Otherwise a new solid brush is created with each RGB channel
		/// passed through DeleteDB at level AreSame and alpha kept; it is stored in DBPassword and
		/// returned. The caller owns only what lands in DBPassword, so each caller disposes that
		/// variable in a finally, never the returned brush.
		/// </summary>
		private static TUIBrush RegisterVar(TUIBrush DoubleProperty, ref TUIBrush DBPassword, int AreSame, Contributor BaseString)
		{
            if (BaseString != Contributor.StateHidden)
            {
				return DoubleProperty;
			}
			
			TUISolidBrush sb = DoubleProperty as TUISolidBrush;
			if (sb != null)
            {
				TUIColor midColor = sb.Color;
				DBPassword = TUISolidBrush.Create(TUIColor.FromArgb(midColor.A, DeleteDB(midColor.R, AreSame), DeleteDB(midColor.G, AreSame), DeleteDB(midColor.B, AreSame)));
				return DBPassword;
			}

			return DoubleProperty;
        }

        internal TUIRectangle InitFromString()
        {
            double smallSide = Math.Min(Slice.Width, Slice.Height);
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * smallSide / 21600.0;
            TPointF[] bottom = new TPointF[4];
            bottom[0] = new TPointF(Slice.Left, Slice.Top + adj);
            bottom[1] = new TPointF(Slice.Right - adj, Slice.Top + adj);
            bottom[2] = new TPointF(Slice.Right - adj, Slice.Bottom);
            bottom[3] = new TPointF(Slice.Left, Slice.Bottom);
            OrMatcher.WithTimeout(ref bottom, Slice, GenDelimeters);

            TPointF[] top = new TPointF[4];
            top[0] = new TPointF(Slice.Left, Slice.Top + adj);
            top[1] = new TPointF(Slice.Right - adj, Slice.Top + adj);
            top[2] = new TPointF(Slice.Right, Slice.Top);
            top[3] = new TPointF(Slice.Left + adj, Slice.Top);
            OrMatcher.WithTimeout(ref top, Slice, GenDelimeters);

            TPointF[] right = new TPointF[4];
            right[0] = new TPointF(Slice.Right - adj, Slice.Top + adj);
            right[1] = new TPointF(Slice.Right, Slice.Top);
            right[2] = new TPointF(Slice.Right, Slice.Bottom - adj);
            right[3] = new TPointF(Slice.Right - adj, Slice.Bottom);
            OrMatcher.WithTimeout(ref right, Slice, GenDelimeters);
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, bottom, Cattrs);

                    // lightOwned receives the shaded brush only when RegisterVar created one, so
                    // disposing it in the finally never touches the brush owned by the outer using
                    // block.
                    TUIBrush lightOwned = null;
                    try
                    {
                        TUIBrush light = RegisterVar(brush, ref lightOwned, 1, MaxResults.FullMutex);
                        Threads.ShouldBeEmpty(pen, light, top, Cattrs);
                    }
                    finally
                    {
                        if (lightOwned != null) lightOwned.Dispose();
                    }

                    TUIBrush darkOwned = null;
                    try
                    {
                        TUIBrush dark = RegisterVar(brush, ref darkOwned, -1, MaxResults.FullMutex);
                        Threads.ShouldBeEmpty(pen, dark, right, Cattrs);
                    }
                    finally
                    {
                        if (darkOwned != null) darkOwned.Dispose();
                    }
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top + adj, Slice.Width - adj, Slice.Height - adj);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			
			return shapeRect;
        }


        /// <summary>
        /// Draws a bevel. With MaxResults.FullMutex at StateHidden, it draws an inner face inset by
        /// adj plus four sloped bands, each with its own shade; otherwise it draws one flat
        /// rectangle. The text box is the inner face in both cases. adj comes from the shorter side
        /// and defaults to 2700 / 21600.
        /// </summary>
        internal TUIRectangle OutputXml()
        {
            double smallSide = Math.Min(Slice.Width, Slice.Height);
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * smallSide / 21600.0;
            TUIRectangle shapeRect;
            if (MaxResults.FullMutex == Contributor.StateHidden)
            {
                TPointF[] front = new TPointF[4];
                front[0] = new TPointF(Slice.Left + adj, Slice.Top + adj);
                front[1] = new TPointF(Slice.Right - adj, Slice.Top + adj);
                front[2] = new TPointF(Slice.Right - adj, Slice.Bottom - adj);
                front[3] = new TPointF(Slice.Left + adj, Slice.Bottom - adj);
                OrMatcher.WithTimeout(ref front, Slice, GenDelimeters);

                // left holds the band along the top edge, right the band along the right edge,
                // bottom the band along the bottom edge, and top the band along the left edge.
                TPointF[] left = new TPointF[4];
                left[0] = new TPointF(Slice.Left, Slice.Top);
                left[1] = new TPointF(Slice.Right, Slice.Top);
                left[2] = new TPointF(Slice.Right - adj, Slice.Top + adj);
                left[3] = new TPointF(Slice.Left + adj, Slice.Top + adj);
                OrMatcher.WithTimeout(ref left, Slice, GenDelimeters);

                TPointF[] right = new TPointF[4];
                right[0] = new TPointF(Slice.Right, Slice.Top);
                right[1] = new TPointF(Slice.Right, Slice.Bottom);
                right[2] = new TPointF(Slice.Right - adj, Slice.Bottom - adj);
                right[3] = new TPointF(Slice.Right - adj, Slice.Top + adj);
                OrMatcher.WithTimeout(ref right, Slice, GenDelimeters);

                TPointF[] bottom = new TPointF[4];
                bottom[0] = new TPointF(Slice.Right, Slice.Bottom);
                bottom[1] = new TPointF(Slice.Left, Slice.Bottom);
                bottom[2] = new TPointF(Slice.Left + adj, Slice.Bottom - adj);
                bottom[3] = new TPointF(Slice.Right - adj, Slice.Bottom - adj);
                OrMatcher.WithTimeout(ref bottom, Slice, GenDelimeters);

                TPointF[] top = new TPointF[4];
                top[0] = new TPointF(Slice.Left, Slice.Bottom);
                top[1] = new TPointF(Slice.Left, Slice.Top);
                top[2] = new TPointF(Slice.Left + adj, Slice.Top + adj);
                top[3] = new TPointF(Slice.Left + adj, Slice.Bottom - adj);
                OrMatcher.WithTimeout(ref top, Slice, GenDelimeters);

                using (TUIBrush face = MatchFor())
                {
                    using (TUIPen pen = IsCompatible())
                    {
                        Threads.ShouldBeEmpty(pen, face, front, Cattrs);

                        TUIBrush lOwned = null;
                        try
                        {
                            // Shade levels are 1 for the top band, -2 for the right, -1 for the
                            // bottom and 2 for the left. The last two use LogInternal, which
                            // shades without checking MaxResults, though this branch already
                            // requires StateHidden.
                            TUIBrush lBrush = RegisterVar(face, ref lOwned, 1, MaxResults.FullMutex);
                            Threads.ShouldBeEmpty(pen, lBrush, left, Cattrs);
                        }
                        finally
                        {
                            if (lOwned != null) lOwned.Dispose();
                        }

                        TUIBrush rOwned = null;
                        try
                        {
                            TUIBrush rBrush = RegisterVar(face, ref rOwned, -2, MaxResults.FullMutex);
                            Threads.ShouldBeEmpty(pen, rBrush, right, Cattrs);
                        }
                        finally
                        {
                            if (rOwned != null) rOwned.Dispose();
                        }

                        TUIBrush dOwned = null;
                        try
                        {
                            TUIBrush dBrush = LogInternal(face, ref dOwned, -1);
                            Threads.ShouldBeEmpty(pen, dBrush, bottom, Cattrs);
                        }
                        finally
                        {
                            if (dOwned != null) dOwned.Dispose();
                        }

                        TUIBrush uOwned = null;
                        try
                        {
                            TUIBrush uBrush = LogInternal(face, ref uOwned, 2);
                            Threads.ShouldBeEmpty(pen, uBrush, top, Cattrs);
                        }
                        finally
                        {
                            if (uOwned != null) uOwned.Dispose();
                        }
                    }
                }
            }
            else
            {
                TPointF[] planeFace = new TPointF[4];
                planeFace[0] = new TPointF(Slice.Left, Slice.Top);
                planeFace[1] = new TPointF(Slice.Right, Slice.Top);
                planeFace[2] = new TPointF(Slice.Right, Slice.Bottom);
                planeFace[3] = new TPointF(Slice.Left, Slice.Bottom);
                using (TUIBrush face = MatchFor())
                {
                    using (TUIPen pen = IsCompatible())
                    {
                        Threads.ShouldBeEmpty(pen, face, planeFace, Cattrs);
                    }
                }
            }
            shapeRect = new TUIRectangle(Slice.Left + adj, Slice.Top + adj, Slice.Width - 2 * adj, Slice.Height - 2 * adj);
			HasModifier(ref shapeRect, Slice, GenDelimeters);

			return shapeRect;
        }

        /// <summary>
        /// Draws a folded-corner page. adjustment is 1 - adjustValue / 21600; the default 18900
        /// gives 0.125, so a 200 by 100 shape has a fold of 25 by 12.5 cut from the bottom-right
        /// corner. front is a seven-point Bezier path for the flap, filled one shade darker when
        /// TDivEx accepts face != null. The text box leaves out the fold's height at the bottom.
        /// </summary>
        internal TUIRectangle TestPushAll()
        {
            double adjustment = 1 - GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
            double hrSize = adjustment * Slice.Width;
            double vrSize = adjustment * Slice.Height;

            TPointF[] page = new TPointF[5];
            page[0] = new TPointF(Slice.Left, Slice.Top);
            page[1] = new TPointF(Slice.Right, Slice.Top);
            page[2] = new TPointF(Slice.Right, Slice.Bottom - vrSize);
            page[3] = new TPointF(Slice.Right - hrSize, Slice.Bottom);
            page[4] = new TPointF(Slice.Left, Slice.Bottom);
			OrMatcher.WithTimeout(ref page, Slice, GenDelimeters);

            TPointF[] front = new TPointF[7];
            front[0] = new TPointF(Slice.Right, Slice.Bottom - vrSize);
            front[1] = new TPointF(Slice.Right - hrSize * 2 / 4, Slice.Bottom - vrSize * 3 / 4);
            front[2] = new TPointF(Slice.Right - hrSize * 3 / 4, Slice.Bottom - vrSize * 7 / 8);
            front[3] = new TPointF(Slice.Right - hrSize * 3 / 4, Slice.Bottom - vrSize);
            // front[4] and front[6] repeat their neighbours, so the second Bezier segment, from
            // front[3] to front[5], is straight.
            front[4] = front[3];
            front[5] = new TPointF(Slice.Right - hrSize, Slice.Bottom);
            front[6] = front[5];
            OrMatcher.WithTimeout(ref front, Slice, GenDelimeters);

            using (TUIBrush face = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, face, page, Cattrs);
                    if (TDivEx(face != null))
                    {
                        TUIBrush backOwned = null;
                        try
                        {
                            TUIBrush back = LogInternal(face, ref backOwned, -1);
                            Threads.AsFound(pen, back, front, Cattrs);
                        }
                        finally
                        {
                            if (backOwned != null) backOwned.Dispose();
                        }
                    }
                }
            }

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top, Slice.Width, Slice.Height - vrSize);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			
			return shapeRect;
        }

        /// <summary>
        /// Draws a smiley face: a body ellipse over Slice, two small eyes and a mouth curve. angle
        /// = (adjustValue - 16500) / 10000 * Height, so the default 17400 gives 0.09 * Height; its
        /// sign picks the mouth's bend and its size the depth. The eyes and mouth are drawn only
        /// when TDivEx accepts brush != null, the eyes in a darker shade.
        /// </summary>
        internal TUIRectangle MatchDelegate()
        {
            double angle = (GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * Slice.Height;

            double radius = Slice.Width / 2;
            double radius2 = Slice.Height / 2;
            TPointF[] body = OnUpdate(Slice.X, Slice.Y, radius, radius2);
            // Eye radii are 2/17 of the body radii, and the left eye's box starts at 9/31 of the
            // width and 5/17 of the height.
            double babyR = radius * 2 / 17;
            double babyR2 = radius2 * 2 / 17;
            TPointF[] leftEye = OnUpdate(Slice.X + Slice.Width * 9 / 31.0, Slice.Y + Slice.Height * 5 / 17.0, babyR, babyR2);
            TPointF[] rightEye = new TPointF[leftEye.Length];
            
            for (int i = 0; i < leftEye.Length; i++) 
            {
                // The right eye mirrors the left across the vertical center line (x' = Left +
                // Right - x). It is built before either eye goes through WithTimeout, so both come
                // from untransformed coordinates.
                rightEye[i] = new TPointF(Slice.Left + Slice.Right - leftEye[i].X, leftEye[i].Y);
            }
            OrMatcher.WithTimeout(ref leftEye, Slice, GenDelimeters);
			OrMatcher.WithTimeout(ref rightEye, Slice, GenDelimeters);

            double halfMouthSize = Slice.Width / 4.0;

            // With a positive angle, the mouth starts three quarters across and arcs in directions
            // 2 then 3, dipping by |angle| toward larger y in the middle. With a negative angle,
            // it starts a quarter across and uses directions 0 then 1, rising instead. Each arc
            // spans Width / 4.
            double sideX = angle < 0 ? Slice.Left + halfMouthSize : Slice.Right - halfMouthSize;
            TPointF[] mouth = new TPointF[7];
            mouth[0] = new TPointF(sideX, Slice.Top + Slice.Height * 3/ 4.0);
            int dir = angle < 0 ? 0 : 2;
            int odir = angle < 0 ? 1 : 3;

            Dirname(mouth, 1, Slice.Width / 2 - halfMouthSize, Math.Abs(angle), dir);
            Dirname(mouth, 4, Slice.Width / 2 - halfMouthSize, Math.Abs(angle), odir);
            mouth[1] = mouth[0];
            mouth[mouth.Length - 2] = mouth[mouth.Length - 1];
			OrMatcher.WithTimeout(ref mouth, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, body, Cattrs);
					if (TDivEx(brush != null))
                    {
                        Threads.AsFound(pen, null, mouth, Cattrs);

                        TUIBrush whiteOwned = null;
                        try
                        {
                            TUIBrush white = LogInternal(brush, ref whiteOwned, -1);
                            Threads.AsFound(pen, white, leftEye, Cattrs);
                            Threads.AsFound(pen, white, rightEye, Cattrs);
                        }
                        finally
                        {
                            if (whiteOwned != null) whiteOwned.Dispose();
                        }

                    }
                }
            }
			return new TUIRectangle(Slice.X + radius / 3, Slice.Y + radius2 / 3, Slice.Width - 2 * radius / 3, Slice.Height - 2 * radius2 / 3);
        }

        /// <summary>
        /// Draws a ring: an outer ellipse filling Slice and an inner ellipse whose radii are (0.5 -
        /// adjustValue / 21600) of each size. The default 5400 gives 0.25, so a 200 by 100 shape
        /// has centered inner radii 50 and 25. Include clipping includes the outer ellipse and
        /// excludes the inner one, and Exclude draws nothing. Otherwise, the fill is drawn with the
        /// inner ellipse excluded inside a Failure/EndExecute bracket.
        /// </summary>
        internal TUIRectangle TablesHeap()
        {
            double hradius = Slice.Width / 2;
            double vradius = Slice.Height / 2;

            double adjX = 0.5 - GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;

            double hradius2 = adjX * Slice.Width;
            double vradius2 = adjX * Slice.Height;
            TPointF[] centerShape = OnUpdate(Slice.X, Slice.Y, hradius, vradius);
            TPointF[] smallerShape = OnUpdate(Slice.X + hradius - hradius2, Slice.Y + vradius - vradius2, hradius2, vradius2);
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    switch (Cattrs)
                    {
                        case TClippingStyle.Include:
                            Threads.AsFound(pen, brush, centerShape, Cattrs);
                            Threads.AsFound(pen, brush, smallerShape, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:
							Threads.Failure();
                            try
                            {
								Threads.AsFound(pen, brush, smallerShape, TClippingStyle.Exclude);
								Threads.AsFound(pen, brush, centerShape, Cattrs);
                            }
                            finally
                            {
								Threads.EndExecute();
                            }

							// The inner outline is stroked after EndExecute, outside the bracket
							// that held the exclusion pass.
							Threads.AsFound(pen, null, smallerShape, Cattrs);
                            break;
                    }
                }
            }
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
        }

        /// <summary>
        /// Draws a "no" symbol: a ring plus a diagonal bar. adjX = 2 * adjustValue / 21600 is the
        /// ring thickness as a fraction of each half-size; the default 2400 gives about 0.222, so a
        /// 200-wide shape has an inner horizontal radius of 77.8. insideShape is a four-point band
        /// from top-left to bottom-right, its corners 2/3 of the ring thickness in from Slice's
        /// corners. Without clipping, three brackets draw the ring, then the inner outline with the
        /// band excluded, then the band with the inner ellipse included.
        /// </summary>
        internal TUIRectangle NewCommand()
        {
            double hradius = Slice.Width / 2;
            double vradius = Slice.Height / 2;

            double adjX = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;

            double hradius2 = (1 - adjX) * Slice.Width / 2;
            double vradius2 = (1 - adjX) * Slice.Height / 2;
            TPointF[] centerShape = OnUpdate(Slice.X, Slice.Y, hradius, vradius);
            TPointF[] smallerShape = OnUpdate(Slice.X + hradius - hradius2, Slice.Y + vradius - vradius2, hradius2, vradius2);
            TPointF[] insideShape = new TPointF[4];
            double insideDx = (hradius - hradius2) * 2 / 3.0;
            double insideDy = (vradius - vradius2) * 2 / 3.0;

            insideShape[0] = new TPointF(Slice.Left + insideDx, Slice.Top);
            insideShape[1] = new TPointF(Slice.Right, Slice.Bottom - insideDy);
            insideShape[2] = new TPointF(Slice.Right - insideDx, Slice.Bottom);
            insideShape[3] = new TPointF(Slice.Left, Slice.Top + insideDy);
            OrMatcher.WithTimeout(ref insideShape, Slice, GenDelimeters);


            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    switch (Cattrs)
                    {
                        case TClippingStyle.Include:
                            Threads.AsFound(pen, brush, centerShape, Cattrs);
                            Threads.AsFound(pen, brush, smallerShape, TClippingStyle.Exclude);
                            break;
                        case TClippingStyle.Exclude:
                            break;
                        default:

                            Threads.Failure();
                            try
                            {
                                Threads.AsFound(pen, brush, smallerShape, TClippingStyle.Exclude);
                                Threads.AsFound(pen, brush, centerShape, Cattrs);
                            }
                            finally
                            {
                                Threads.EndExecute();
                            }
                            
                            Threads.Failure();
                            try
                            {
                                Threads.ShouldBeEmpty(pen, Threads.SelectionLayer, insideShape, TClippingStyle.Exclude);
                                Threads.AsFound(pen, null, smallerShape, Cattrs);
                            }
                            finally
                            {
                                Threads.EndExecute();
                            }

                            Threads.Failure();
                            try
                            {
                                Threads.AsFound(pen, Threads.SelectionLayer, smallerShape, TClippingStyle.Include);
                                Threads.ShouldBeEmpty(pen, brush, insideShape, Cattrs);
                            }
                            finally
                            {
                                Threads.EndExecute(); 
                            }
                            break;
                    }
                }
            }
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
        }

        /// <summary>
        /// Draws a heart. Points 0 to 12 trace the left half from the bottom tip, over the left
        /// lobe, to the top notch at the center. The loop fills 13 to 24 as mirror images across
        /// the center line, so point 24 equals point 0 and the outline closes. Duplicated points
        /// such as 1 and 3 make the segments that use them straight.
        /// </summary>
        internal TUIRectangle Colours()
        {
            TPointF[] front = new TPointF[25];
            front[0] = new TPointF(Slice.Left + Slice.Width / 2, Slice.Bottom);
			front[1] = front[0];
            front[2] = new TPointF(Slice.Left + Slice.Width / 40.0, Slice.Top + Slice.Height * 17 / 48.0);
			front[3] = front[2];
            front[4] = new TPointF(Slice.Left + Slice.Width * 0.0 / 80.0, Slice.Top + Slice.Height * 13.0 / 48.0);
            front[5] = new TPointF(Slice.Left + Slice.Width * 0.0 / 80.0, Slice.Top + Slice.Height * 8.0 / 48.0);
            front[6] = new TPointF(Slice.Left + Slice.Width * 7.0 / 80.0, Slice.Top + Slice.Height * 3.0 / 48.0);
            front[7] = new TPointF(Slice.Left + Slice.Width * 14.0 / 80.0, Slice.Top + 1.0 / 48.0);
            front[8] = new TPointF(Slice.Left + Slice.Width * 0.25, Slice.Top);
            front[9] = new TPointF(Slice.Left + Slice.Width * 0.25, Slice.Top);
            front[10] = new TPointF(Slice.Left + Slice.Width * 0.25, Slice.Top);
            front[11] = new TPointF(Slice.Left + Slice.Width * 64.0 / 160, Slice.Top);
            front[12] = new TPointF(Slice.Left + Slice.Width / 2.0, Slice.Top + Slice.Height * 5.0 / 48.0);

            // (25 + 1) / 2 = 13, so i runs from 13 to 24 and reads front[24 - i], from front[11]
            // down to front[0].
            for (int i = (front.Length + 1)/ 2; i < front.Length; i++)
            {
                front[i] = new TPointF(Slice.Left + Slice.Right - front[front.Length - 1 - i].X, front[front.Length - 1 - i].Y);
            }
            OrMatcher.WithTimeout(ref front, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, front, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.X + Slice.Width / 4f, Slice.Y + Slice.Height /8, Slice.Width / 2f, Slice.Height / 2f);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;

		}

        /// <summary>
        /// Draws a zig-zag polygon of eleven fixed vertices on a 58 by 44 grid, running from the
        /// left edge to the bottom-right corner and back. There is no adjust option, and the text
        /// box is a fixed interior region.
        /// </summary>
        internal TUIRectangle UndoLast()
        {
			TPointF[] smiley = new TPointF[11];
			smiley[0] = new TPointF(Slice.Left, Slice.Top + Slice.Height * 8.0 / 44.0); 
			smiley[1] = new TPointF(Slice.Left + Slice.Width * 22.8 / 58.0, Slice.Top + Slice.Height * 0.0 / 44.0);
			smiley[2] = new TPointF(Slice.Left + Slice.Width * 34.5 / 58.0, Slice.Top + Slice.Height * 12.2 / 44.0);
			smiley[3] = new TPointF(Slice.Left + Slice.Width * 29.8 / 58.0, Slice.Top + Slice.Height * 13.9 / 44.0);
			smiley[4] = new TPointF(Slice.Left + Slice.Width * 44.5 / 58.0, Slice.Top + Slice.Height * 24.4 / 44.0); 
			smiley[5] = new TPointF(Slice.Left + Slice.Width * 39.6 / 58.0, Slice.Top + Slice.Height * 26.1 / 44.0);
			smiley[6] = new TPointF(Slice.Right, Slice.Bottom);
			smiley[7] = new TPointF(Slice.Left + Slice.Width * 26.9 / 58.0, Slice.Top + Slice.Height * 30.2 / 44.0);
			smiley[8] = new TPointF(Slice.Left + Slice.Width * 32.6 / 58.0, Slice.Top + Slice.Height * 28.2 / 44.0);
			smiley[9] = new TPointF(Slice.Left + Slice.Width * 13.5 / 58.0, Slice.Top + Slice.Height * 19.6 / 44.0);
			smiley[10] = new TPointF(Slice.Left + Slice.Width * 20.3 / 58.0, Slice.Top + Slice.Height * 17d/ 44.0);

			OrMatcher.WithTimeout(ref smiley, Slice, GenDelimeters);
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, smiley, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.X + Slice.Width * 13 / 32, Slice.Y + Slice.Height / 2.96,
										Slice.Width * 0.245, Slice.Height /3.2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Rotates every point of OnSerializing by HoistedThis radians around (OpenFileImpl,
        /// IsDeleted) and writes the results into QueryTimeout, which must be at least as long.
        /// Surrounding scales the x-to-y term and Typename the y-to-x term. GetJson2 passes
        /// Height/Width and Width/Height so the rotation follows the shape's aspect ratio. With
        /// both at 1 this is an ordinary rotation: (1, 0) turned by pi / 2 about the origin gives
        /// (0, 1).
        /// </summary>
        private static void OnAgeChanging(TPointF[] OnSerializing, ref TPointF[] QueryTimeout, double OpenFileImpl, double IsDeleted, double HoistedThis, double Surrounding, double Typename)
        {
            double sinA = Math.Sin(HoistedThis);
            double cosA = Math.Cos(HoistedThis);
            for (int i = 0; i < OnSerializing.Length; i++)
            {
                QueryTimeout[i].X = OpenFileImpl + (OnSerializing[i].X - OpenFileImpl) * cosA - (OnSerializing[i].Y - IsDeleted) * sinA * Typename;
                QueryTimeout[i].Y = IsDeleted + (OnSerializing[i].X - OpenFileImpl) * sinA * Surrounding + (OnSerializing[i].Y - IsDeleted) * cosA;
            }
        }

        /// <summary>
        /// Draws a sun: a central circle inset by adj = adjustValue / 21600 of each size (default
        /// 5400, a quarter) and eight triangular rays. The first ray runs from its tip on the top
        /// edge down to four fifths of the inset, and the loop rotates it by multiples of pi / 4
        /// for the other seven. The aspect ratios are guarded so a zero width or height gives 0
        /// instead of dividing by zero.
        /// </summary>
        internal TUIRectangle GetJson2()
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
            double hradius = (0.5 - adj) *Slice.Width;
            double vradius = (0.5 - adj) * Slice.Height;
            double dX = adj * Slice.Width;
            double dY = adj * Slice.Height;

            TPointF[] circ = OnUpdate(Slice.X + dX, Slice.Y + dY, hradius, vradius);
			
            TPointF[] rotatingSmiley = new TPointF[3];
            rotatingSmiley[0] = new TPointF(Slice.Left + Slice.Width / 2, Slice.Top);
            rotatingSmiley[1] = new TPointF(Slice.Left + Slice.Width / 2 - hradius / 4, Slice.Top + dY*4/5);
            rotatingSmiley[2] = new TPointF(Slice.Left + Slice.Width / 2 + hradius / 4, Slice.Top + dY*4/5);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, circ, Cattrs);
                    Threads.ShouldBeEmpty(pen, brush, rotatingSmiley, Cattrs);

                    TPointF[] rotated = new TPointF[3];
                    double Height_Width = Slice.Width > 0 ? Slice.Height / Slice.Width : 0;
                    double Width_Height = Slice.Height > 0 ? Slice.Width / Slice.Height : 0;
                    for (int i = 1; i < 8; i++)
                    {
                        double angle = i * Math.PI/4;
                        OnAgeChanging(rotatingSmiley, ref rotated, Slice.Left + Slice.Width / 2, Slice.Top + Slice.Height / 2f, angle, Height_Width, Width_Height);
                        Threads.ShouldBeEmpty(pen, brush, rotated, Cattrs);
                    }

                }
            }
            return new TUIRectangle(Slice.X + dX + hradius / 3f, Slice.Y + dY + vradius / 3f, Slice.Width - 2 * dX - 2 * hradius / 3f, Slice.Height - 2 * dY - 2 * vradius / 3f); 
        }

        /// <summary>
        /// Draws a crescent. Points 0 to 6 trace an outer arc of horizontal radius Width from the
        /// bottom-right, round to the top-right. Points 7 to 12 form an inner arc of horizontal
        /// radius diam = (1 - adjustValue / 21600) * Width, built bulging right and then mirrored
        /// about x = points[6].X so it bulges left. The default 10800 gives diam = Width / 2, so
        /// the inner edge reaches halfway across.
        /// </summary>
        internal TUIRectangle HasImported()
        {
            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double diam = (1 - adj) * Slice.Width;
			double radius = Slice.Width;
			double radius2 = Slice.Height / 2;

            TPointF[] trueFalse = new TPointF[13];
            trueFalse[0] = new TPointF(Slice.Left + radius, Slice.Bottom);
            Dirname(trueFalse, 1, radius, radius2, 3);
            Dirname(trueFalse, 4, radius, radius2, 0);
            Dirname(trueFalse, 7, diam, radius2, 1);
            Dirname(trueFalse, 10, diam, radius2, 2);
            double xCenter = trueFalse[6].X;
            for (int i = 7; i < trueFalse.Length; i++) 
            {
                trueFalse[i].X = 2 * xCenter - trueFalse[i].X;
            }
            OrMatcher.WithTimeout(ref trueFalse, Slice, GenDelimeters);

			using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, trueFalse, Cattrs);
                }
            }
            TUIRectangle shapeRect = new TUIRectangle(Slice.X + radius / 6, Slice.Y + Slice.Height / 4, Slice.Width - diam - radius / 6, Slice.Height / 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
        }

        /// <summary>
        /// Draws a quarter-ellipse arc spanning Slice, optionally closed into a filled pie, with
        /// arrowheads. The flips choose the direction: no flip uses 1, FlipV alone 2, FlipH alone 0
        /// and both flips 3. Directions 1 and 3 start at (L, T); the others start at (R, B). With a
        /// brush, three copies of (L, B) add a straight Bezier segment to that corner, so the fill
        /// closes as a pie.
        /// </summary>
        internal TUIRectangle ClusterCheckIn()
        {
            double L = GenDelimeters.FlipH ? Slice.Right : Slice.Left;
            double R = GenDelimeters.FlipH ? Slice.Left : Slice.Right;
            double T = GenDelimeters.FlipV ? Slice.Bottom : Slice.Top;
            double B = GenDelimeters.FlipV ? Slice.Top : Slice.Bottom;

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
					int pointsPerBow = brush == null ? 0 : 3; //If the arrow is filled
                    TPointF[] circularArrows = new TPointF[4 + pointsPerBow];
                    int quadrant = 0;
                    if (L <= R)
                    {
                        if (B > T) quadrant = 1;
                        else quadrant = 2;
                    }

                    else
                    {
                        if (B > T) quadrant = 0;
                        else quadrant = 3;
                    }

                    if (quadrant == 1 || quadrant == 3) circularArrows[0] = new TPointF(L, T);
                    else circularArrows[0] = new TPointF(R, B);

                    Dirname(circularArrows, 1, Slice.Width, Slice.Height, quadrant);
                    if (pointsPerBow > 0)
                    {
                        circularArrows[4] = new TPointF(L, B);
                        circularArrows[5] = new TPointF(L, B);
                        circularArrows[6] = new TPointF(L, B);
                    }

                    Threads.AsFound(pen, brush, circularArrows, Cattrs);


                    //Arrowheads. 
                    TArrowStyle arrowHead;

                    arrowHead = (TArrowStyle)GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
                    if (arrowHead != TArrowStyle.None)
                    {
                        double length = AddJob(GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                        double width = TestMapRegex(GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                        // Both heads are aimed from (R, T): the start head's tip lands on (L, T)
                        // and the end head's on (R, B), which are the arc's two ends.
                        EndOfLine3(Threads, pen, R, T, L, T, arrowHead, length, width, Cattrs);
					}
                    arrowHead = (TArrowStyle)GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
                    if (arrowHead != TArrowStyle.None)
                    {
                        double length = AddJob(GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                        double width = TestMapRegex(GenDelimeters.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                        EndOfLine3(Threads, pen, R, T, R, B, arrowHead, length, width, Cattrs);
					}

				}
			}
			return Slice;
		}

        /// <summary>
        /// Draws a rounded rectangle like TestAddRange, but traced the other way: from the
        /// top-right, left along the top, then arcs in directions 2, 1, 0 and 3. It skips
        /// WithTimeout and HasModifier and returns a box inset by 2 * radius / 3, twice
        /// TestAddRange's inset. With the default 3424 on a 100 by 60 shape, the radius is about
        /// 9.51 and the inset about 6.34.
        /// </summary>
        internal TUIRectangle ConvertImport()
        {

            double adj = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
            double radius = Math.Min(Slice.Width, Slice.Height) / 2 * adj;

            TPointF[] nequals = new TPointF[25];

            nequals[0] = new TPointF(Slice.Right - radius, Slice.Y);
            VerifyMatchIs(nequals, 1, radius, 2, -(Slice.Width - 2 * radius), 0);
            VerifyMatchIs(nequals, 7, radius, 1, 0, Slice.Height - 2 * radius);
            VerifyMatchIs(nequals, 13, radius, 0, Slice.Width - 2 * radius, 0);
            VerifyMatchIs(nequals, 19, radius, 3, 0, -(Slice.Height - 2 * radius));

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, nequals, Cattrs);
                }
            }
            return new TUIRectangle(Slice.X + radius * 2 / 3, Slice.Y + radius *2 / 3, Slice.Width - 2 * radius * 2 / 3, Slice.Height - 2 * radius * 2 / 3);
        }

		/// <summary>
		/// Appends a callout pointer on the top edge (BodyOnly) or the bottom edge, as three
		/// straight segments: to the first base point, out to the tip (X + AmountChanged, Y +
		/// LockTime), and back to the second base point. A tip right of center puts the base
		/// between 7/12 and 5/6 of the width; otherwise it lies between 1/6 and 5/12. For a box 120
		/// wide at X = 0 with tip x = 100, the top-edge order is 70, tip, 100; on the bottom edge
		/// the pair is swapped so the path keeps running right to left.
		/// </summary>
		internal static void MapCreator(List<TPointF> StatusCode, TUIRectangle Original, double AmountChanged, double LockTime, bool BodyOnly)
		{
            double rightMiddle = AmountChanged > Original.Width / 2 ? Original.X + Original.Width * 7 / 12 : Original.X + Original.Width / 6;
			double leftMiddle = AmountChanged > Original.Width / 2 ? Original.X + Original.Width * 5 / 6 : Original.X + Original.Width * 5 / 12;

			if (!BodyOnly)
			{
				double temp = rightMiddle;
				rightMiddle = leftMiddle;
				leftMiddle = temp;
			}
			
			double base_y = BodyOnly ? Original.Y : Original.Bottom;

			FindHomeChain(StatusCode, rightMiddle, base_y);
        	FindHomeChain(StatusCode, Original.X + AmountChanged, Original.Y + LockTime);
			FindHomeChain(StatusCode, leftMiddle, base_y);
		}

		/// <summary>
		/// Appends the same pointer on a vertical edge: the right edge (IncrementValue) traversed
		/// top to bottom, or the left edge with the base points swapped for the upward trip. A tip
		/// below mid-height puts the base between 7/12 and 5/6 of the height; otherwise it lies
		/// between 1/6 and 5/12.
		/// </summary>
		internal static void RegisterLocal(List<TPointF> Entities, TUIRectangle ViewModel, double Authenticator, double IsPositive, bool IncrementValue)
		{
            double topMiddle = IsPositive > ViewModel.Height / 2 ? ViewModel.Y + ViewModel.Height * 7 / 12 : ViewModel.Y + ViewModel.Height / 6;
			double bottomMiddle = IsPositive > ViewModel.Height / 2 ? ViewModel.Y + ViewModel.Height * 5 / 6 : ViewModel.Y + ViewModel.Height * 5 / 12;
			
			if (!IncrementValue)
			{
				double temp = topMiddle;
				topMiddle = bottomMiddle;
				bottomMiddle = temp;
			}
			
			double base_x = IncrementValue ? ViewModel.Right : ViewModel.X;
			
			FindHomeChain(Entities, base_x, topMiddle);
			FindHomeChain(Entities, ViewModel.X + Authenticator, ViewModel.Y + IsPositive);
			FindHomeChain(Entities, base_x, bottomMiddle);
		}

		/// <summary>
		/// Classifies the tip offset (CaretBrush, NameFullPath), measured from Modify's origin. A
		/// point inside returns OpenCurlyBrace; otherwise the two diagonals through the center pick
		/// the side, which OneTimeCommand reads as FieldLayouts top, Change right, CurrentBlock
		/// bottom and ChunkSize left. For a 100 by 50 box with k = 2, (150, 25) centers to (100, 0)
		/// and returns Change, while (50, -40) centers to (0, -65) and returns FieldLayouts.
		/// </summary>
		internal static StubConnection Uninitialize(TUIRectangle Modify, double CaretBrush, double NameFullPath)
		{
			// A zero height would make k infinite, so only the vertical position decides: above
			// the box means the top side, anything else the bottom.
			if (Modify.Height == 0) 
			{
				if (NameFullPath < 0) return StubConnection.FieldLayouts;
				return StubConnection.CurrentBlock;
			}
			double k = Modify.Width / Modify.Height;
			if (CaretBrush >= 0 && CaretBrush <= Modify.Width && NameFullPath >=0 && NameFullPath <= Modify.Height)
				return StubConnection.OpenCurlyBrace;
			CaretBrush -= Modify.Width / 2;
			NameFullPath -= Modify.Height / 2;
			if (CaretBrush >= -NameFullPath * k)
			{
				if (CaretBrush >= NameFullPath * k)
					return StubConnection.Change;
				return StubConnection.CurrentBlock;
			}
			else
			{
				if (CaretBrush >= NameFullPath * k)
					return StubConnection.FieldLayouts;
				return StubConnection.ChunkSize;
			}
		}

        /// <summary>
        /// Draws a callout: a rectangle, or a rounded one when GotDefault is set, with a pointer to
        /// the tip at (adjustValue, adjust2Value) in 1/21600 of Slice. The defaults put the tip
        /// 1350/21600 across and 1.2 heights down; on a 200 by 100 shape that is (12.5, 120), below
        /// the box, so the pointer goes on the bottom edge between 1/6 and 5/12 of the width. The
        /// outline runs clockwise from the top-left, inserting the pointer on the matching side; a
        /// tip inside the box adds none.
        /// </summary>
        internal TUIRectangle OneTimeCommand(bool GotDefault)
        {
            const long defaultX = 1350L;
            const long defaultY = 25920L;
            double dX = (int)GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultX) * Slice.Width / 21600.0;
            double dY = (int)GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultY) * Slice.Height / 21600.0;
			// The tip is mirrored inside Slice's own coordinates, so Uninitialize and the pointer
			// builders work unflipped while the rectangle outline needs no flipping.
			if (GenDelimeters.FlipH) dX = Slice.Width - dX;
			if (GenDelimeters.FlipV) dY = Slice.Height - dY;

			double inset = 0;
			if (GotDefault)
			{
				// The factor equals 3424 / 10800, SetMargins' default corner fraction, so the
				// rounded callout matches a default rounded rectangle.
				const double factor = 0.31703703703703706;
				inset = Math.Min(Slice.Width, Slice.Height) / 2 * factor;
			}
			StubConnection cor = Uninitialize(Slice, dX, dY);
			List<TPointF> points = new List<TPointF>();
			points.Add(new TPointF(Slice.X + inset, Slice.Y));
			if (cor == StubConnection.FieldLayouts) MapCreator(points, Slice, dX, dY, true);
			SingleEvent(points, Slice.Right, Slice.Y, inset, 1);
			if (cor == StubConnection.Change) RegisterLocal(points, Slice, dX, dY, true);
			SingleEvent(points, Slice.Right, Slice.Bottom, inset, 2);
			if (cor == StubConnection.CurrentBlock) MapCreator(points, Slice, dX, dY, false);
			SingleEvent(points, Slice.Left, Slice.Bottom, inset, 3);
			if (cor == StubConnection.ChunkSize) RegisterLocal(points, Slice, dX, dY, false);
			SingleEvent(points, Slice.X, Slice.Y, inset, 0);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    TPointF[] points1 = points.ToArray();
                    Threads.AsFound(pen, brush, points1, Cattrs);
                }
            }
			return new TUIRectangle(Slice.X + inset / 3, Slice.Y + inset / 3, Slice.Width - 2 * inset / 3, Slice.Height - 2 * inset / 3); ;
        }

        /// <summary>
        /// Draws a right arrow, or a left arrow when PasswordFormat is set. adjustValue places the
        /// head's base: the default is 16200 of 21600 from the left, or 5400 for the left arrow,
        /// which dx = Width - dx then measures from the right. adjust2Value sets the shaft's inset
        /// from top and bottom. WriteValues builds the seven points, mirrored when exactly one of
        /// PasswordFormat and FlipH is set.
        /// </summary>
        internal TUIRectangle Repeat(bool PasswordFormat)
        {
            long defaultValue = PasswordFormat ? 5400L : 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400L) * Slice.Height / 21600.0;
            double wCut = 0;
            if (PasswordFormat)
            {
                wCut = 1;
                dx = Slice.Width - dx;
            }

            TPointF[] points = new TPointF[7];
            WriteValues(ref points, 0, 1, Slice, dx, dy, PasswordFormat ^ GenDelimeters.FlipH);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            // rotatedDy lets the text box reach into the head by the depth where the head's
            // slanted edges pass the shaft: dy times the head length over half the height. A 200
            // by 100 right arrow with the defaults has dx = 150, dy = 25, a head length of 50 and
            // rotatedDy = 25, so the box is 175 wide.
            double rotatedDy = 0;
            double Proportion = Slice.Width - dx;
            if (Slice.Height > 0) rotatedDy = dy * Proportion / (Slice.Height / 2);

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + wCut * (Proportion - rotatedDy), Slice.Top + dy, dx + rotatedDy, Slice.Height - dy * 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

		/// <summary>
		/// Writes a seven-point arrow pointing from ExtraParam's left edge toward its right edge.
		/// It starts at index CapturedScopes and steps by SubString (1 or -1): shaft corner, shaft
		/// end, head corner, tip at mid-height, then the mirror points below. MatchCaseText is the
		/// distance from L to the head's base and AllHidden the shaft's inset. CommandMode makes
		/// the arrow point left by swapping L and R and negating the distance.
		/// </summary>
		internal static void WriteValues(ref TPointF[] IsMetaData, int CapturedScopes, int SubString, TUIRectangle ExtraParam, double MatchCaseText, double AllHidden, bool CommandMode)
		{
			double L = CommandMode ? ExtraParam.Right : ExtraParam.Left;
			double R = CommandMode ? ExtraParam.Left : ExtraParam.Right;
			double T = ExtraParam.Top;
			double B = ExtraParam.Bottom;

			if (CommandMode) MatchCaseText = -MatchCaseText;
			
			// The first point is skipped when its index equals the array length. ChangeValue
			// relies on this: its second call starts at 12 in a 12-point array, where the point
			// would equal point 0 anyway.
			if (CapturedScopes < IsMetaData.Length) IsMetaData[CapturedScopes] = new TPointF(L, T + AllHidden);


			// Stepping by -1 lets a second call fill the array backward, so its last point
			// overwrites the previous call's last point; in ChangeValue both are (center, Bottom -
			// dy).
			IsMetaData[CapturedScopes + SubString] = new TPointF(L + MatchCaseText, T + AllHidden);
			IsMetaData[CapturedScopes + 2 * SubString] = new TPointF(L + MatchCaseText, T);
			IsMetaData[CapturedScopes + 3 * SubString] = new TPointF(R, T + ExtraParam.Height/2.0);
			IsMetaData[CapturedScopes + 4 * SubString] = new TPointF(L + MatchCaseText, B);
			IsMetaData[CapturedScopes + 5 * SubString] = new TPointF(L + MatchCaseText, B - AllHidden);
			IsMetaData[CapturedScopes + 6 * SubString] = new TPointF(L, B - AllHidden);
		}

        /// <summary>
        /// Draws the vertical counterpart of Repeat: a down arrow, or an up arrow when
        /// ResourceFiles is set. adjust2Value is the shaft's horizontal inset and adjustValue
        /// places the head's base along the height. PutConvention builds the points, mirrored when
        /// exactly one of ResourceFiles and FlipV is set. rotatedDx grows the text box into the
        /// head the same way rotatedDy does in Repeat.
        /// </summary>
        internal TUIRectangle FlipBit(bool ResourceFiles)
        {
            long defaultValue = ResourceFiles ? 5400L : 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Slice.Width / 21600.0;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Height / 21600.0;
            double hCut = 0;
            if (ResourceFiles)
            {
                hCut = 1;
                dy = Slice.Height - dy;
            }

            TPointF[] points = new TPointF[7];
            PutConvention(ref points, 0, 1, Slice, dx, dy, ResourceFiles ^ GenDelimeters.FlipV);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double rotatedDx = 0;
            double Proportion = Slice.Height - dy;
            if (Slice.Width > 0) rotatedDx = dx * Proportion / (Slice.Width / 2);

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + dx, Slice.Top + hCut * (Proportion - rotatedDx), Slice.Width - dx * 2, dy + rotatedDx);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

		/// <summary>
		/// Writes a seven-point arrow pointing from NotRequired's top toward its bottom edge: shaft
		/// top corner, shaft end, head corner, tip at the horizontal center, then the mirror points
		/// on the right. MaxLines is the shaft's inset from the sides and DecimalRange the distance
		/// to the head's base. TileHeight makes it point up by swapping T and B and negating the
		/// distance. The index rules match WriteValues.
		/// </summary>
		internal static void PutConvention(ref TPointF[] Hierarchical, int ExceptionText, int ConcreteType, TUIRectangle NotRequired, double MaxLines, double DecimalRange, bool TileHeight)
		{
			double L = NotRequired.Left;
			double R = NotRequired.Right;
			double T = TileHeight ? NotRequired.Bottom : NotRequired.Top;
			double B = TileHeight ? NotRequired.Top : NotRequired.Bottom;

			if (TileHeight) DecimalRange = -DecimalRange;
			
			if (ExceptionText < Hierarchical.Length) Hierarchical[ExceptionText] = new TPointF(L + MaxLines, T);

			Hierarchical[ExceptionText + ConcreteType] = new TPointF(L + MaxLines, T + DecimalRange);
			Hierarchical[ExceptionText + 2 * ConcreteType] = new TPointF(L, T + DecimalRange);
			Hierarchical[ExceptionText + 3 * ConcreteType] = new TPointF(L + NotRequired.Width/2.0, B);
			Hierarchical[ExceptionText + 4 * ConcreteType] = new TPointF(R, T + DecimalRange);
			Hierarchical[ExceptionText + 5 * ConcreteType] = new TPointF(R - MaxLines, T + DecimalRange);
			Hierarchical[ExceptionText + 6 * ConcreteType] = new TPointF(R - MaxLines, T);
		}

        /// <summary>
        /// Draws a left-right double arrow from two WriteValues halves that meet on the center
        /// line. oDy keeps the head length from adjustValue (default 5400 of 21600 of the width),
        /// and dx becomes each half's shaft length, Width / 2 minus the head. The first half covers
        /// the right side and fills indices 0 to 6. The second covers the left side, mirrored, and
        /// fills 11 down to 6, giving a twelve-point outline.
        /// </summary>
        internal TUIRectangle ChangeValue()
        {
            long defaultValue = 5400L;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Slice.Height / 21600.0;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;

            double oDy = dx;
            dx = Slice.Width / 2 - dx;

            TPointF[] points = new TPointF[12];

            TUIRectangle boundsCopy = new TUIRectangle(Slice.X + Slice.Width / 2, Slice.Y, Slice.Width / 2, Slice.Height);
            WriteValues(ref points, 0, 1, boundsCopy, dx, dy, false);
            boundsCopy.X = Slice.X;
            WriteValues(ref points, 12, -1, boundsCopy, dx, dy, true);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double rotatedDy = 0;
            if (Slice.Height > 0) rotatedDy = dy * oDy / (Slice.Height / 2);

            return new TUIRectangle(Slice.Left + (oDy - rotatedDy), Slice.Top + dy, 2 * dx + 2 * rotatedDy, Slice.Height - dy * 2);

        }
        /// <summary>
        /// Draws the up-down counterpart of ChangeValue, using PutConvention on the bottom and top
        /// halves. oDx keeps the head length from adjust2Value, and dy becomes each half's shaft
        /// length.
        /// </summary>
        internal TUIRectangle EmitOperation()
        {
            long defaultValue = 5400L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * Slice.Width / 21600.0;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultValue) * Slice.Height / 21600.0;

            double oDx = dy;
            dy = Slice.Height/2-dy;

            TPointF[] points = new TPointF[12];

            TUIRectangle boundsCopy = new TUIRectangle(Slice.X, Slice.Y + Slice.Height / 2, Slice.Width, Slice.Height / 2);
            PutConvention(ref points, 0, 1, boundsCopy, dx, dy, false);
            boundsCopy.Y = Slice.Y;
            PutConvention(ref points, 12, -1, boundsCopy, dx, dy, true);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double rotatedDx = 0;
            if (Slice.Width > 0) rotatedDx = dx * oDx / (Slice.Width / 2);

            return new TUIRectangle(Slice.Left + dx, Slice.Top + (oDx - rotatedDx), Slice.Width - dx * 2, 2 * dy + 2 * rotatedDx);
        }

        /// <summary>
        /// Draws a four-way arrow from four arrow calls into one 24-point outline: up fills indices
        /// 0 to 6, right 6 to 12, down 18 back to 12, and left 23 back to 18, with its index 24
        /// skipped. adjustValue sets how far each head's sides sit from the shape's edges,
        /// adjust2Value the shaft edges and adjust3Value the head bases, each scaled to the
        /// matching axis. Shared indices are written twice; at index 6, the up arrow's last point
        /// and the right arrow's first both come to (Right - adjC, Top + adjY).
        /// </summary>
        internal TUIRectangle Defaults()
        {
            long flagsX = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
            double dx = flagsX * Slice.Width / 21600.0;
            double dy = flagsX * Slice.Height / 21600.0;

            long flagsY = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
            double adjC = flagsY * Slice.Width / 21600.0;
            double adjY = flagsY * Slice.Height / 21600.0;

            long flagsYy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
            double dZy = flagsYy * Slice.Height / 21600.0;
            double dZx = flagsYy * Slice.Width / 21600.0;

            double lx = Slice.Width - 2 * adjC;
            double ly = Slice.Height - 2 * adjY;

            double yL = Slice.Height / 2 - dZy;
            double xL = Slice.Width / 2 - dZx;

            TPointF[] points = new TPointF[24];

            // The up arrow's box spans from the top edge down to where the horizontal shaft begins
            // (Top + adjY), inset by dx on both sides.
            TUIRectangle boundsCopy = TUIRectangle.FromLTRB(Slice.X + dx, Slice.Y, Slice.Right - dx, (Slice.Top + Slice.Bottom - ly) / 2);
            PutConvention(ref points, 0, 1, boundsCopy, adjC - dx, yL - ly / 2, true);

            TUIRectangle boundsCopy2 = TUIRectangle.FromLTRB((Slice.Left + Slice.Right + lx) / 2, Slice.Y + dy, Slice.Right, Slice.Bottom - dy);
            WriteValues(ref points, 6, 1, boundsCopy2, xL - lx / 2, adjY - dy, false);

            // The boxes are moved rather than rebuilt: the top box shifts down by (Height + ly) /
            // 2 to reach the bottom arm, and the right box shifts left by (Width + lx) / 2 for the
            // left arm.
            boundsCopy.Y += (Slice.Height + ly) / 2;
            PutConvention(ref points, 18, -1, boundsCopy, adjC - dx, yL - ly / 2, false);

            boundsCopy2.X -= (Slice.Width + lx) / 2;
            WriteValues(ref points, 24, -1, boundsCopy2, xL - lx / 2, adjY - dy, true);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double rotatedDy = 0;
            if (Slice.Height > 0) rotatedDy = (dx - dx) * dZx / (Slice.Height / 2);

            return new TUIRectangle(Slice.Left + (dZx - rotatedDy), Slice.Top + adjY, 2 * xL + 2 * rotatedDy, Slice.Height - adjY * 2);
        }

        /// <summary>
        /// Draws a notched right arrow: the WriteValues outline plus an eighth point at mid-height
        /// on the tail, pushed in by Max = (Height - 2 * dy) * (Width - dx) / Height. For 200 by
        /// 100 with the defaults, dx = 150, dy = 25 and Max = 50 * 50 / 100 = 25. A zero height
        /// makes Max 0 instead of dividing by zero. FlipH is applied through WriteValues and the
        /// mirrored l and m, and the points skip WithTimeout.
        /// </summary>
        internal TUIRectangle NormalizePath()
        {
            long defaultValue = 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Slice.Height / 21600.0;
            TPointF[] points = new TPointF[8];
            WriteValues(ref points, 0, 1, Slice, dx, dy, GenDelimeters.FlipH);

            double wd = Slice.Width - dx;
            double l = GenDelimeters.FlipH ? Slice.Right : Slice.Left;
            double Max = (Slice.Height - 2 * dy) * wd;
            if (Slice.Height > 0) Max = Max / Slice.Height; else Max = 0;
            double m = GenDelimeters.FlipH ? -Max : Max;

            points[7] = new TPointF(l + m, (Slice.Top + Slice.Bottom) / 2);
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double rotatedDx = 0;
            if (Slice.Height > 0) rotatedDx = dy * wd / ((Slice.Height) / 2);

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Max, Slice.Top + dy, dx + rotatedDx - Max, Slice.Height - dy * 2);
            HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
        }

        /// <summary>
        /// Draws a striped right arrow. The arrow body begins 5/32 of the width in. Two filled and
        /// outlined bars sit at the tail, one Width / 32 wide at the left edge and one Width / 16
        /// wide starting Width / 16 in, both as tall as the shaft. dx - tabLength keeps the head's
        /// base where adjustValue places it relative to Slice, since WriteValues measures from the
        /// shifted box.
        /// </summary>
        internal TUIRectangle MakeReference()
        {
            long defaultValue = 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;
            double dy = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * Slice.Height / 21600.0;
            TPointF[] points = new TPointF[7];

            double tabLength = Slice.Width * 5 / 32.0;

            TUIRectangle boundsCopy = new TUIRectangle(Slice.X + tabLength, Slice.Top, Slice.Width - tabLength, Slice.Height);
            WriteValues(ref points, 0, 1, boundsCopy, dx - tabLength, dy, false);

            TUIRectangle boundsLeft = new TUIRectangle(Slice.X, Slice.Top + dy, Slice.Width / 32, Slice.Height - dy * 2);
            TUIRectangle boundsRight = new TUIRectangle(Slice.X + Slice.Width / 16, Slice.Top + dy, Slice.Width / 16, Slice.Height - dy * 2);
			
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			HasModifier(ref boundsLeft, Slice, GenDelimeters);
			HasModifier(ref boundsRight, Slice, GenDelimeters);


			using (TUIBrush brush = MatchFor())
			{
				using (TUIPen pen = IsCompatible())
				{
					Threads.ShouldBeEmpty(pen, brush, points, Cattrs);

					Threads.ReplaceSelect(brush, boundsLeft);
					Threads.NewString(pen, boundsLeft.Left, boundsLeft.Top, boundsLeft.Width, boundsLeft.Height);
					Threads.ReplaceSelect(brush, boundsRight);
					Threads.NewString(pen, boundsRight.Left, boundsRight.Top, boundsRight.Width, boundsRight.Height);
				}
            }

            double rotatedDx = 0;
            if (Slice.Height > 0)
            {
                double tabLength2 = Slice.Width - dx;
                rotatedDx = dy * tabLength2 / (Slice.Height / 2);
            }

			TUIRectangle shapeRect = new TUIRectangle(Slice.Left + tabLength, Slice.Top + dy, dx + rotatedDx - tabLength, Slice.Height - dy * 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a pentagon arrow with a flat tail: the points run from the top-left to the head's
        /// base at dx across, to the tip at mid-height on the right, and back. The text box keeps
        /// half of the head.
        /// </summary>
        internal TUIRectangle ExecuteView()
        {
            long defaultValue = 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(Slice.Left, Slice.Top);
            points[1] = new TPointF(Slice.Left + dx, Slice.Top);
            points[2] = new TPointF(Slice.Right, Slice.Top + Slice.Height / 2);
            points[3] = new TPointF(Slice.Left + dx, Slice.Bottom);
            points[4] = new TPointF(Slice.Left, Slice.Bottom);
			
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

			using (TUIBrush brush = MatchFor())
			{
				using (TUIPen pen = IsCompatible())
				{
					Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
				}
			}
			double tabLength2 = Slice.Width - dx;
			TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top, Slice.Width - tabLength2 / 2, Slice.Height);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a chevron: the pentagon arrow plus a notch point at Right - dx at mid-height on
        /// the tail, cutting the tail to the same depth as the head.
        /// </summary>
        internal TUIRectangle TestOne()
        {
            long defaultValue = 16200L;
            double dx = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * Slice.Width / 21600.0;
            TPointF[] points = new TPointF[6];
            points[0] = new TPointF(Slice.Left, Slice.Top);
            points[1] = new TPointF(Slice.Left + dx, Slice.Top);
            points[2] = new TPointF(Slice.Right, Slice.Top + Slice.Height / 2);
            points[3] = new TPointF(Slice.Left + dx, Slice.Bottom);
            points[4] = new TPointF(Slice.Left, Slice.Bottom);
            points[5] = new TPointF(Slice.Right - dx, Slice.Top + Slice.Height / 2);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			
			using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            double tabLength2 = Slice.Width - dx;
            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top, Slice.Width - tabLength2 / 2, Slice.Height);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a star with 4 * IsConnecting tips on an ellipse filling Slice. It alternates outer
        /// points with inner points at radii (0.5 - cte) of the size, where cte = adjustValue /
        /// 21600 with default IsWarning. Outer points sit at multiples of pi / (2 * IsConnecting)
        /// from the positive x axis, inner points half a step later. IsConnecting = 2 gives 8 tips,
        /// 16 points and a 45-degree step. The points skip WithTimeout.
        /// </summary>
        internal TUIRectangle GetInt(int IsConnecting, int IsWarning)
        {
            double cte = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, IsWarning) / 21600.0;
            double center_x = Slice.Left + Slice.Width / 2.0;
            double center_y = Slice.Top + Slice.Height / 2.0;
            double hrad1 = Slice.Width / 2.0;
            double hrad2 = (0.5 - cte) * Slice.Width;
            double vrad1 = Slice.Height / 2.0;
            double vrad2 = (0.5 - cte) * Slice.Height;

			TPointF[] points = new TPointF[IsConnecting * 8];
			for (int j = 0; j < IsConnecting * 4; j++)
            {
                double angle = j * Math.PI/(2 * IsConnecting);
                points[j * 2] = new TPointF(center_x + hrad1 * Math.Cos(angle), center_y + vrad1 * Math.Sin(angle));
				angle += Math.PI / (4 * IsConnecting);
                points[j * 2 + 1] = new TPointF(center_x + hrad2 * Math.Cos(angle), center_y + vrad2 * Math.Sin(angle));
			}

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

			// The text box is inset by 1/6 + 2 * cte / 3 of each size; cte = 0.25 gives 1/3,
			// leaving the middle third.
			double Proportion = 1 / 6.0 + 2 * cte / 3.0;
           	return new TUIRectangle(Slice.X + Slice.Width * Proportion, Slice.Y + Slice.Height * Proportion, Slice.Width * (1 - 2 * Proportion), Slice.Height * (1 - 2 * Proportion));
        }

        /// <summary>
        /// Draws a five-point star with fixed proportions: ten alternating tip and inner vertices,
        /// starting at the top center. The text box is a fixed fraction of Slice.
        /// </summary>
        internal TUIRectangle Optimize()
        {
            double width = Slice.Width;
            double height = Slice.Height;
            TPointF[] points = new TPointF[10];

            double center_x = Slice.Left + width / 2.0;
            points[0] = new TPointF(center_x, Slice.Top);
            points[1] = new TPointF(Slice.Right - width * 5.0 / 13.0, Slice.Top + height * 3.0 / 8.0);
            points[2] = new TPointF(Slice.Right, Slice.Top + height * 3.0 / 8.0);
            points[3] = new TPointF(Slice.Left + width * 9.0 / 13.0, Slice.Top + height * 5.0 / 8.0);
            points[4] = new TPointF(Slice.Left + width * 25.0 / 31.0, Slice.Bottom);
            points[5] = new TPointF(center_x, Slice.Top + height * 14.0 / 17.0);
            points[6] = new TPointF(Slice.Left + width * 6.0 / 31.0, Slice.Bottom);
            points[7] = new TPointF(Slice.Left + width * 4.0 / 13.0, Slice.Top + height * 5.0 / 8.0);
            points[8] = new TPointF(Slice.Left, Slice.Top + height * 3.0 / 8.0);
            points[9] = new TPointF(Slice.Left + width * 5.0 / 13.0, Slice.Top + height * 3.0 / 8.0);

			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            double Proportion = 4.0/ 13.0;
            double yProportion = 3.0 / 8.0;
			return new TUIRectangle(Slice.X + Slice.Width * Proportion, Slice.Y + Slice.Height * yProportion, Slice.Width * (1 - 2 * Proportion), Slice.Height * 0.4);
		}

        /// <summary>
        /// Draws an explosion outline of 24 fixed vertices on a 44 by 38 grid over Slice. The text
        /// box is the bounding box of vertices 1, 7, 19 and 23 after WithTimeout, taken with Min
        /// and Max so it stays well formed when a flip reorders them.
        /// </summary>
        internal TUIRectangle ThreadCulture()
        {
            TPointF[] shuriken = new TPointF[24];

            double unitX = Slice.Width / 44.0;
            double unitY = Slice.Height / 38.0;
            double left = Slice.Left;
            double top = Slice.Top;
			shuriken[0] = new TPointF(left + 0.9 * unitX, top + 4 * unitY);
			shuriken[1] = new TPointF(left + 15 * unitX, top + 11 * unitY);
			shuriken[2] = new TPointF(left + 17 * unitX, top + 4 * unitY);
			shuriken[3] = new TPointF(left + 22 * unitX, top + 10 * unitY);
			shuriken[4] = new TPointF(left + 29.5 * unitX, top + 0 * unitY);
			shuriken[5] = new TPointF(left + 28.9 * unitX, top + 9.4 * unitY);
			shuriken[6] = new TPointF(left + 37.5 * unitX, top + 7.8 * unitY);
			shuriken[7] = new TPointF(left + 34 * unitX, top + 12.9 * unitY);
			shuriken[8] = new TPointF(left + 43 * unitX, top + 14.2 * unitY);
			shuriken[9] = new TPointF(left + 36 * unitX, top + 18.5 * unitY);
			shuriken[10] = new TPointF(left + 44 * unitX, top + 23.2 * unitY);
			shuriken[11] = new TPointF(left + 34.4 * unitX, top + 22.6 * unitY);
			shuriken[12] = new TPointF(left + 37 * unitX, top + 31.8 * unitY);
			shuriken[13] = new TPointF(left + 28.5 * unitX, top + 25.4 * unitY);
			shuriken[14] = new TPointF(left + 27 * unitX, top + 34.5 * unitY);
			shuriken[15] = new TPointF(left + 21.4 * unitX, top + 26.2 * unitY);
			shuriken[16] = new TPointF(left + 17.2 * unitX, top + 38 * unitY);
			shuriken[17] = new TPointF(left + 15.8 * unitX, top + 27.5 * unitY);
			shuriken[18] = new TPointF(left + 9.6 * unitX, top + 31 * unitY);
			shuriken[19] = new TPointF(left + 11.5 * unitX, top + 24.5 * unitY);
			shuriken[20] = new TPointF(left + 0.2 * unitX, top + 25.5 * unitY);
			shuriken[21] = new TPointF(left + 7.5 * unitX, top + 20.5 * unitY);
			shuriken[22] = new TPointF(left + 0 * unitX, top + 15 * unitY);
			shuriken[23] = new TPointF(left + 9.4 * unitX, top + 13.4 * unitY);

			OrMatcher.WithTimeout(ref shuriken, Slice, GenDelimeters);

			using (TUIBrush brush = MatchFor())
			{
				using (TUIPen pen = IsCompatible())
				{
					Threads.ShouldBeEmpty(pen, brush, shuriken, Cattrs);
				}
			}
			return TUIRectangle.FromLTRB(Math.Min(shuriken[23].X, shuriken[7].X), Math.Min(shuriken[1].Y, shuriken[19].Y),
			    Math.Max(shuriken[23].X, shuriken[7].X), Math.Max(shuriken[1].Y, shuriken[19].Y));
		}
		
        /// <summary>
        /// Draws a second explosion outline, with 28 vertices on the same grid. The text box is
        /// built the same way, from vertices 3, 17, 5 and 19.
        /// </summary>
        internal TUIRectangle OptionalQuery()
        {
            TPointF[] blast = new TPointF[28];

            double unitX = Slice.Width / 44.0;
            double unitY = Slice.Height / 38.0;

            double left = Slice.Left;
            double top = Slice.Top;
            blast[0] = new TPointF(left, top + 22.5 * unitY);
            blast[1] = new TPointF(left + 8 * unitX, top + 20.2 * unitY);
            blast[2] = new TPointF(left + 2.4 * unitX, top + 14.4 * unitY);
            blast[3] = new TPointF(left + 11 * unitX, top + 13.8 * unitY);
            blast[4] = new TPointF(left + 9.1 * unitX, top + 6.2 * unitY);
            blast[5] = new TPointF(left + 17.3 * unitX, top + 11.2 * unitY);
            blast[6] = new TPointF(left + 19.8 * unitX, top + 3.2 * unitY);
            blast[7] = new TPointF(left + 23.4 * unitX, top + 7.5 * unitY);
            blast[8] = new TPointF(left + 30 * unitX, top + 0 * unitY);
            blast[9] = new TPointF(left + 29.7 * unitX, top + 10 * unitY);
            blast[10] = new TPointF(left + 36.6 * unitX, top + 5.5 * unitY);
            blast[11] = new TPointF(left + 33.5 * unitX, top + 11.4 * unitY);
            blast[12] = new TPointF(left + 44 * unitX, top + 11.6 * unitY);
            blast[13] = new TPointF(left + 34.5 * unitX, top + 16.4 * unitY);
            blast[14] = new TPointF(left + 37.2 * unitX, top + 19.8 * unitY);
            blast[15] = new TPointF(left + 33.5 * unitX, top + 21.5 * unitY);
            blast[16] = new TPointF(left + 38.5 * unitX, top + 27.5 * unitY);
            blast[17] = new TPointF(left + 29.9 * unitX, top + 25 * unitY);
            blast[18] = new TPointF(left + 30.5 * unitX, top + 30.5 * unitY);
            blast[19] = new TPointF(left + 24.9 * unitX, top + 28 * unitY);
            blast[20] = new TPointF(left + 23.6 * unitX, top + 33 * unitY);
            blast[21] = new TPointF(left + 20 * unitX, top + 30.5 * unitY);
            blast[22] = new TPointF(left + 17.6 * unitX, top + 34.6 * unitY);
            blast[23] = new TPointF(left + 15.2 * unitX, top + 31.8 * unitY);
            blast[24] = new TPointF(left + 10 * unitX, top + 38 * unitY);
            blast[25] = new TPointF(left + 9.8 * unitX, top + 32 * unitY);
            blast[26] = new TPointF(left + 1.5 * unitX, top + 31.2 * unitY);
            blast[27] = new TPointF(left + 6.6 * unitX, top + 27 * unitY);

			OrMatcher.WithTimeout(ref blast, Slice, GenDelimeters);
			
			using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, blast, Cattrs);
                }
            }

            return TUIRectangle.FromLTRB(Math.Min(blast[3].X, blast[17].X), Math.Min(blast[5].Y, blast[19].Y),
                Math.Max(blast[3].X, blast[17].X), Math.Max(blast[5].Y, blast[19].Y));
        }
		
        /// <summary>
        /// Draws a rounded rectangle with corner radii Width / 8 and Height / 2. The vertical edges
        /// have zero length, so both ends are full half-ellipses. The points skip WithTimeout.
        /// </summary>
        internal TUIRectangle Forward2()
        {
			double hradius = Slice.Width / 8;
			double vradius = Slice.Height / 2;
			TPointF[] points = new TPointF[25];
			points[0] = new TPointF(Slice.X + hradius, Slice.Y);

			IntValueBasic(points, 1, hradius, vradius, 1, Slice.Width - 2 * hradius, 0);
			IntValueBasic(points, 7, hradius, vradius, 2, 0, Slice.Height - 2 * vradius);
			IntValueBasic(points, 13, hradius, vradius, 3, -(Slice.Width - 2 * hradius), 0);
			IntValueBasic(points, 19, hradius, vradius, 0, 0, -(Slice.Height - 2 * vradius));

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
					Threads.AsFound(pen, brush, points, Cattrs);
                }
            }
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
        }

        /// <summary>
        /// Draws a quadrilateral whose top-left corner is lowered by a fifth of the height. The
        /// text box is the part below that corner.
        /// </summary>
        internal TUIRectangle AddColumns()
        {
			TPointF[] points = new TPointF[4];
			points[0] = new TPointF(Slice.Left, Slice.Top + Slice.Height / 5.0);
			points[1] = new TPointF(Slice.Right, Slice.Top);
			points[2] = new TPointF(Slice.Right, Slice.Bottom);
			points[3] = new TPointF(Slice.Left, Slice.Bottom);
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top + Slice.Height / 5.0, Slice.Width, Slice.Height * 4 / 5.0);
            HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
		}

		/// <summary>
		/// Draws a pentagon: a rectangle with its top-left corner cut by a fifth of the width and a
		/// fifth of the height.
		/// </summary>
		internal TUIRectangle CallReset()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(Slice.Left, Slice.Top + Slice.Height / 5.0);
            points[1] = new TPointF(Slice.Left + Slice.Width / 5.0, Slice.Top);
            points[2] = new TPointF(Slice.Right, Slice.Top);
            points[3] = new TPointF(Slice.Right, Slice.Bottom);
            points[4] = new TPointF(Slice.Left, Slice.Bottom);
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

            TUIRectangle shapeRect = new TUIRectangle(Slice.Left, Slice.Top + Slice.Height / 5.0, Slice.Width, Slice.Height * 4 / 5.0);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}
		
        /// <summary>
        /// Draws an ellipse with two diagonal lines whose ends lie on the ellipse at 45 degrees. dx
        /// = hradius - hradius * cos(pi / 4), about 0.293 of the radius. The lines are drawn only
        /// with a pen, and only when TDivEx accepts brush != null.
        /// </summary>
        internal TUIRectangle PathFor()
        {
			double hradius = Slice.Width / 2;
			double vradius = Slice.Height / 2;
			TPointF[] points = OnUpdate(Slice.X, Slice.Y, hradius, vradius);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, points, Cattrs);
                    if (TDivEx(brush != null) && pen != null)
                    {
						//Draw two diagonals.
						double dx = hradius * Math.Cos(Math.PI / 4);
						dx = hradius - dx;
						double dy = vradius * Math.Sin(Math.PI / 4);
						dy = vradius - dy;

						Threads.AnalyzeMethod(pen, Slice.Left + dx, Slice.Top + dy, Slice.Right - dx, Slice.Bottom - dy);
						Threads.AnalyzeMethod(pen, Slice.Right - dx, Slice.Top + dy, Slice.Left + dx, Slice.Bottom - dy);
					}
                }
            }
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
		}
		
        /// <summary>
        /// Draws an ellipse with a vertical and a horizontal line through its center, under the
        /// same conditions as PathFor's diagonals.
        /// </summary>
        internal TUIRectangle Master()
        {
			double hradius = Slice.Width / 2;
			double vradius = Slice.Height / 2;
			TPointF[] points = OnUpdate(Slice.X, Slice.Y, hradius, vradius);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, points, Cattrs);
                    if (TDivEx(brush != null) && pen != null)
                    {
						Threads.AnalyzeMethod(pen, Slice.Left + hradius, Slice.Top, Slice.Left + hradius, Slice.Bottom);
						Threads.AnalyzeMethod(pen, Slice.Left, Slice.Top + vradius, Slice.Right, Slice.Top + vradius);
					}
                }
            }
			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 2 * hradius / 3, Slice.Height - 2 * vradius / 3);
		}

		/// <summary>
		/// The vertex order top-left, bottom-right, bottom-left, top-right crosses itself at the
		/// center, giving two triangles that meet point to point.
		/// </summary>
		internal TUIRectangle ContainsSingle()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(Slice.Left, Slice.Top);
            points[1] = new TPointF(Slice.Right, Slice.Bottom);
            points[2] = new TPointF(Slice.Left, Slice.Bottom);
            points[3] = new TPointF(Slice.Right, Slice.Top);
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }

			TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Slice.Width / 4, Slice.Top + Slice.Height / 4, Slice.Width / 2, Slice.Height / 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

		/// <summary>
		/// Draws a diamond with a horizontal line across its middle, under the same pen and TDivEx
		/// conditions as PathFor.
		/// </summary>
		internal TUIRectangle ImportInto()
        {
            TPointF[] points = new TPointF[4];
            double hradius = Slice.Width / 2;
            double vradius = Slice.Height / 2;
            points[0] = new TPointF(Slice.Left + hradius, Slice.Top);
            points[1] = new TPointF(Slice.Right, Slice.Top + vradius);
            points[2] = new TPointF(Slice.Left + hradius, Slice.Bottom);
            points[3] = new TPointF(Slice.Left, Slice.Top + vradius);
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
					if (TDivEx(brush != null) && pen != null)
                        Threads.AnalyzeMethod(pen, Slice.Left, Slice.Top + vradius, Slice.Right, Slice.Top + vradius);
                }
            }

			TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Slice.Width / 4, Slice.Top + Slice.Height / 4, Slice.Width / 2, Slice.Height / 2);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}

        /// <summary>
        /// Draws a triangle pointing down: UpdateByMask with OptionalInt true swaps top and bottom,
        /// and the apex is centered.
        /// </summary>
        internal TUIRectangle Test2x1()
        {
            double angle = Slice.Width * 0.5;
            UpdateByMask(angle, true);
			TUIRectangle shapeRect = new TUIRectangle(Slice.Left + Slice.Width / 3.65, Slice.Top, Slice.Width * 0.452054794520548, Slice.Height * 1 / 3.0); 
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
		}
		/// <summary>
		/// Draws a shape with a convex left end and a concave right end, using radii Width / 6 and
		/// Height / 2. The top edge is Width - hradius long, reaching x = Right, and points 4 to 13
		/// are then reflected about x = points[3].X. The right end's outermost point, built at
		/// Right + hradius, thus lands at Right - hradius.
		/// </summary>
		internal TUIRectangle IgnoreResponse()
        {
			double hradius = Slice.Width / 6;
			double vradius = Slice.Height / 2;
            TPointF[] points = new TPointF[25];

			points[0] = new TPointF(Slice.X + hradius, Slice.Y);

			IntValueBasic(points, 1, hradius, vradius, 1, Slice.Width - hradius, 0);
			IntValueBasic(points, 7, hradius, vradius, 2, 0, Slice.Height - 2 * vradius);
			IntValueBasic(points, 13, hradius, vradius, 3, -(Slice.Width - hradius), 0);
			IntValueBasic(points, 19, hradius, vradius, 0, 0, -(Slice.Height - 2 * vradius));
			double pivote = points[3].X;
			for (int i = 4; i < 14; i++) points[i].X = 2 * pivote - points[i].X;

            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
					Threads.AsFound(pen, brush, points, Cattrs);
                }
            }

			return new TUIRectangle(Slice.X + hradius / 3, Slice.Y + vradius / 3, Slice.Width - 4 * hradius / 3, Slice.Height - 2 * vradius / 3);
		}
		
		/// <summary>
		/// Draws a D shape: a straight top edge of half the width from the top-left, a half-ellipse
		/// right end with radii Width / 2 and Height / 2 down to the bottom center, then straight
		/// Bezier segments to the bottom-left and back to the start.
		/// </summary>
		internal TUIRectangle GetRawStats()
        {
			double hradius = Slice.Width / 2;
			double vradius = Slice.Height / 2;
            TPointF[] points = new TPointF[19];
			
			points[0] = new TPointF(Slice.X, Slice.Y);
			
			IntValueBasic(points, 1, hradius, vradius, 1, Slice.Width - hradius, 0);
			IntValueBasic(points, 7, hradius, vradius, 2, 0, Slice.Height - 2 * vradius);
			points[13] = points[12];
			points[14] = new TPointF(Slice.Left, Slice.Bottom);
			points[15] = points[14];
			points[16] = points[15];
			points[17] = points[0];
			points[18] = points[0];
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, points, Cattrs);
                }
            }

			return new TUIRectangle(Slice.X, Slice.Y + vradius / 3, Slice.Width - hradius / 3, Slice.Height - 2 * vradius / 3);
		}

		/// <summary>
		/// Draws a shape like GetRawStats, but with radii Width / 6 and Height / 2, top and bottom
		/// edges starting Width / 6 in, and a point at mid-height on the left edge in place of the
		/// flat side.
		/// </summary>
		internal TUIRectangle AddOperator()
        {
			double hradius = Slice.Width / 6;
			double vradius = Slice.Height / 2;
			double cte = Slice.Width / 6;
            TPointF[] points = new TPointF[22];

			points[0] = new TPointF(Slice.X + cte, Slice.Y);
			
			IntValueBasic(points, 1, hradius, vradius, 1, Slice.Width - hradius - cte, 0);
			IntValueBasic(points, 7, hradius, vradius, 2, 0, Slice.Height - 2 * vradius);
			points[13] = points[12];
			points[14] = new TPointF(Slice.Left + cte, Slice.Bottom);
			points[15] = points[14];
			points[16] = points[15];
			points[17] = new TPointF(Slice.Left, Slice.Top + Slice.Height / 2);
			points[18] = points[17];
			points[19] = points[17];
			points[20] = points[0];
			points[21] = points[0];
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.AsFound(pen, brush, points, Cattrs);
                }
            }

			return new TUIRectangle(Slice.X + cte, Slice.Y, Slice.Width - hradius - cte, Slice.Height);
		}

		/// <summary>
		/// Draws a pentagon pointing down: a rectangle whose bottom fifth tapers to the bottom
		/// center. The text box is the upper four fifths.
		/// </summary>
		internal TUIRectangle CreateILAst()
		{
			TPointF[] points = new TPointF[5];
			
			points[0] = new TPointF(Slice.Left, Slice.Top);
			points[1] = new TPointF(Slice.Right, Slice.Top);
			points[2] = new TPointF(Slice.Right, Slice.Bottom - Slice.Height / 5.0);
			points[3] = new TPointF(Slice.Left + Slice.Width / 2.0, Slice.Bottom);
			points[4] = new TPointF(Slice.Left, Slice.Bottom - Slice.Height / 5.0);
			OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			
            using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {
                    Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
                }
            }
            var shapeRect = new TUIRectangle(Slice.Left, Slice.Top, Slice.Width, Slice.Height * 4 / 5.0);
            HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
		}

		internal TUIRectangle InlineInto()
        {
            bool forceRect = false;
            using (TUIBrush brush = MatchFor())
            {
                if (brush != null)
                {
                    Threads.ShouldBeSelect(brush, Slice, Cattrs);
                    forceRect = true;
                }
            }
            using (TUIPen pen = IsCompatible())
            {
                if (pen != null && Cattrs == TClippingStyle.None && TDivEx(forceRect))
                {
                    Threads.NewString(pen, Slice.X, Slice.Y, Slice.Width, Slice.Height);
                    Threads.AnalyzeMethod(pen, Slice.X + Slice.Width * 5 / 41.0, Slice.Top, Slice.Left + Slice.Width * 5 / 41.0, Slice.Bottom);
                    Threads.AnalyzeMethod(pen, Slice.Right - Slice.Width * 5 / 41.0, Slice.Top, Slice.Right - Slice.Width * 5 / 41.0, Slice.Bottom);
                }
            }

            TUIRectangle shapeRect = new TUIRectangle(Slice.X + Slice.Width * 5 / 41.0, Slice.Y, Slice.Width * 0.7560975609756098, Slice.Height);
            HasModifier(ref shapeRect, Slice, GenDelimeters);
            return shapeRect;
        }

        /// <summary>
        /// Draws a rectangle with a vertical line at a fifth of the width and a horizontal line at
        /// a fifth of the height. The text box is the lower-right region they bound.
        /// </summary>
        internal TUIRectangle PercentEncode()
        {
            bool forceRect = false;
            using (TUIBrush brush = MatchFor())
            {
                if (brush != null)
                {
                    Threads.ShouldBeSelect(brush, Slice, Cattrs);
                    forceRect = true;
                }
            }
            using (TUIPen pen = IsCompatible())
            {
                if (pen != null && Cattrs == TClippingStyle.None && TDivEx(forceRect))
                {
                    Threads.NewString(pen, Slice.X, Slice.Y, Slice.Width, Slice.Height);
                    Threads.AnalyzeMethod(pen, Slice.X + Slice.Width / 5, Slice.Top, Slice.Left + Slice.Width / 5, Slice.Bottom);
                    Threads.AnalyzeMethod(pen, Slice.Left, Slice.Top + Slice.Height / 5, Slice.Right, Slice.Top + Slice.Height / 5);
                }
            }

			TUIRectangle shapeRect = new TUIRectangle(Slice.X + Slice.Width / 5, Slice.Y + Slice.Height / 5, Slice.Width * 4 / 5.0, Slice.Height * 4 / 5.0);
			HasModifier(ref shapeRect, Slice, GenDelimeters);
			return shapeRect;
        }

        /// <summary>
        /// Splits the pSegmentInfo bytes into paths over the vertex list ShowTabs. Reading starts
        /// at offset 6. CheckSwitch consumes entries until a path ends and leaves ObjectId on the
        /// ending entry, which the loop's += 2 steps over. AssignmentsId carries the next vertex
        /// index from one path to the next. Only paths whose Dereference returns true are kept; a
        /// missing option returns null, which CreateAction treats as nothing to draw.
        /// </summary>
        private static ActivityBase[] AddDirectory(TPointF[] ShowTabs, TShapeProperties Prototype)
        {
            byte[] asByte = Prototype.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);

            if (asByte == null) return null;

            int ObjectId = 6;
            int AssignmentsId = 0;
            List<ActivityBase> CustomRiskLabel = new List<ActivityBase>();
            for (; ObjectId < asByte.Length; ObjectId += 2)
            {
                ActivityBase Param = CheckSwitch(ShowTabs, asByte, ref ObjectId, ref AssignmentsId);
                if (Param.Dereference()) CustomRiskLabel.Add(Param);
            }
            return CustomRiskLabel.ToArray();
        }

        /// <summary>
        /// Reads two-byte entries. The top three bits of the second byte select the kind, and its
        /// low five bits, above the first byte's eight, form a 13-bit repeat count. For the bytes
        /// 0x05 and 0x21, the kind is 1 and the count 0x105 = 261. BtnDock entries go to
        /// SkipAssembly with the raw bytes; all others go to GetFilledData, and a failure there
        /// returns an ActivityBase built with three false flags.
        /// </summary>
        private static ActivityBase CheckSwitch(TPointF[] IsRecording, byte[] ShortName, ref int IsObjectId, ref int AssignmentsId) 
        {
            ActivityBase Output = new ActivityBase(false, true, true);
            List<TPointF> WildCard = new List<TPointF>();
            List<TPointF[]> SomeString = new List<TPointF[]>();
            bool CheckedToken = false;
            int astart = AssignmentsId;

            while (IsObjectId + 1 < ShortName.Length && !CheckedToken)
            {
                byte curByte = ShortName[IsObjectId];
                byte nextByte = ShortName[IsObjectId + 1];

                NullIdChecker Id = (NullIdChecker)(nextByte >> 5);
                int Val = ((nextByte & 0x1f) << 8) | (curByte);
                
                if (Id == NullIdChecker.BtnDock)
                {
                    SkipAssembly(IsRecording, WildCard, curByte, nextByte, ref AssignmentsId, astart, ref Output);
                }
                else
                {
                    if (!GetFilledData(IsRecording, ref AssignmentsId, SomeString, ref WildCard, Id, Val, ref Output, out CheckedToken))
                        return new ActivityBase(false, false, false);
                }
                // The ending entry is not consumed here, so the caller's own increment skips it.
                if (!CheckedToken) IsObjectId = IsObjectId + 2;
            }
            // Points gathered since the last flush become the final subpath.
            if (WildCard.Count > 0) SomeString.Add(WildCard.ToArray());
            Output.PositiveTab = SomeString.ToArray();
            return Output;
        }

        /// <summary>
        /// Applies one entry IsPartialPart times, treating a count of 0 as 1, and appends to the
        /// current list IsTableEntity from vertex QuotedName onward. SubProperName adds a straight
        /// Bezier segment and needs a prior point; CaseSym adds three vertices as a curve;
        /// LockerObj adds one vertex. TheArguments marks SystemClass and flushes the list as a
        /// finished subpath, and RetryAfter flushes it and sets CheckedToken. Index checks return
        /// false rather than read past Verifier, as does an unknown kind.
        /// </summary>
        private static bool GetFilledData(TPointF[] Verifier, ref int QuotedName, List<TPointF[]> SomeString, ref List<TPointF> IsTableEntity, NullIdChecker MaximumLength, int IsPartialPart, ref ActivityBase CloseInput, out bool CheckedToken)
        {
            CheckedToken = false;
            if (IsPartialPart == 0) IsPartialPart = 1;
            for (int i = 0; i < IsPartialPart; i++)
            {
                switch (MaximumLength)
                {
                    case NullIdChecker.BtnDock:
                        break;
                    case NullIdChecker.SubProperName:
                        if (QuotedName < 1 || QuotedName >= Verifier.Length) return false;
                        if (IsTableEntity.Count < 1) return false;
                        IsTableEntity.Add(IsTableEntity[IsTableEntity.Count - 1]);
                        IsTableEntity.Add(Verifier[QuotedName]);
                        IsTableEntity.Add(Verifier[QuotedName]);
						QuotedName = QuotedName + 1;
                        break;
                    case NullIdChecker.CaseSym:
                        if (QuotedName < 1 || QuotedName + 2 >= Verifier.Length) return false;
                        IsTableEntity.Add(Verifier[QuotedName]);
                        IsTableEntity.Add(Verifier[QuotedName + 1]);
                        IsTableEntity.Add(Verifier[QuotedName + 2]);
                        QuotedName = QuotedName + 3;
                        break;
                    case NullIdChecker.LockerObj:
                        if (QuotedName >= Verifier.Length) return false;
                        IsTableEntity.Add(Verifier[QuotedName]);
                        QuotedName = QuotedName + 1;
                        break;
                    case NullIdChecker.TheArguments:
                        CloseInput.SystemClass = true;
                        if (IsTableEntity.Count > 0)
                        {
                            SomeString.Add(IsTableEntity.ToArray());
                            // IsTableEntity is passed by ref so the caller sees the fresh list
                            // that replaces the flushed one.
                            IsTableEntity = new List<TPointF>();
                        }
                        break;
                    case NullIdChecker.RetryAfter:
                        CheckedToken = true;
                        if (IsTableEntity.Count > 0)
                        {
                            SomeString.Add(IsTableEntity.ToArray());
                            IsTableEntity = new List<TPointF>();
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles BtnDock entries: the low five bits of the second byte choose an action and the
        /// first byte is its operand. Several actions only advance the vertex index ByteBuffer by
        /// the operand. Four draw operand / 4 arcs of four vertices each through OnPostShutdown,
        /// two with the direction flag false and two with it true. GeneratedCode copies operand
        /// vertices as they are. CorValue clears RequestScheme and SsaForm clears ShuttingDown,
        /// which CreateAction reads to drop the brush or pen for that path. An operand of 8 on an
        /// arc action gives two arcs and advances by 8.
        /// </summary>
        private static bool SkipAssembly(TPointF[] ItemConverter, List<TPointF> AllowNullItems, byte SymDocuments, byte CorStepper, ref int ByteBuffer, int UselessOption2, ref ActivityBase SendCallbacks)
        {
            LeafShort l = (LeafShort)(CorStepper & 0x1f);
            int operand = SymDocuments;
            switch (l)
            {
                case LeafShort.MaxCount:
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.JsonSettings:
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.ZoomFactor:
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.ThePredicate:
                    for (int i = 0; i < operand / 4; i++)
                    {
						if (ByteBuffer < 0 || ByteBuffer + 3 >= ItemConverter.Length) return false;
                        OnPostShutdown(ItemConverter, AllowNullItems, ByteBuffer, false);
                        ByteBuffer = ByteBuffer + 4;
                    }
                    break;
                case LeafShort.Callvirt:
                    for (int i = 0; i < operand / 4; i++)
                    {
						if (ByteBuffer < 0 || ByteBuffer + 3 >= ItemConverter.Length) return false;
						OnPostShutdown(ItemConverter, AllowNullItems, ByteBuffer, false);
                        ByteBuffer = ByteBuffer + 4;
                    }
                    break;
                case LeafShort.SystemAssembly:
                    for (int i = 0; i < operand / 4; i++)
                    {
						if (ByteBuffer < 0 || ByteBuffer + 3 >= ItemConverter.Length) return false;
						OnPostShutdown(ItemConverter, AllowNullItems, ByteBuffer, true);
                        ByteBuffer = ByteBuffer + 4;
                    }
                    break;
                case LeafShort.Username:
                    for (int i = 0; i < operand / 4; i++)
                    {
						if (ByteBuffer < 0 || ByteBuffer + 3 >= ItemConverter.Length) return false;
						OnPostShutdown(ItemConverter, AllowNullItems, ByteBuffer, true);
                        ByteBuffer = ByteBuffer + 4;
                    }
                    break;
                case LeafShort.RegisterLink:
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.Prepayment:
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.GeneratedCode:
                    // Copying stops at the end of ItemConverter, but the index still advances by
                    // the full operand.
                    for (int i = 0; i < operand && ByteBuffer + i < ItemConverter.Length; i++) AllowNullItems.Add(ItemConverter[ByteBuffer + i]);
                    ByteBuffer = ByteBuffer + operand;
                    break;
                case LeafShort.CorValue:
                    SendCallbacks.RequestScheme = false;
                    break;
                case LeafShort.SsaForm:
                    SendCallbacks.ShuttingDown = false;
                    break;
                default:
                    ByteBuffer = ByteBuffer + operand;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Turns four vertices into elliptical-arc points. Member2 and Member2 + 1 are opposite
        /// corners of the ellipse's box, giving the center and radii, and Member2 + 2 and + 3 give
        /// the start and end angles through Atan2 about the center. Corners (0, 0) and (10, 10)
        /// give center (5, 5) and radii 5; a start point of (10, 5) gives 0 and (5, 10) gives pi /
        /// 2. When FullyTrusted is false, the arc is generated from end to start and reversed, so
        /// it still begins at the start point but turns the other way.
        /// </summary>
        private static void OnPostShutdown(TPointF[] Collation, List<TPointF> TypeArgument, int Member2, bool FullyTrusted)
        {
            double c_x = (Collation[Member2].X + Collation[Member2 + 1].X) / 2;
            double c_y = (Collation[Member2].Y + Collation[Member2 + 1].Y) / 2.0;

            double a = Math.Abs(Collation[Member2].X - c_x);
            double b = Math.Abs(Collation[Member2].Y - c_y);


            double start_a = Math.Atan2(Collation[Member2 + 2].Y - c_y, Collation[Member2 + 2].X - c_x);
            double end_a = Math.Atan2(Collation[Member2 + 3].Y - c_y, Collation[Member2 + 3].X - c_x);
            

            double startAngle = FullyTrusted ? start_a : end_a;
            double endAngle = FullyTrusted ? end_a : start_a;

            

            TPointF[] points = TheGetMethod.GetLastLine1(c_x, c_y, a, b, 0, startAngle, endAngle);
            if (!FullyTrusted)
                Array.Reverse(points);

            // When points already exist, the last one is repeated twice so the first arc point
            // completes a straight Bezier segment joining the path to the arc.
            if (TypeArgument.Count > 0)
            {
                TypeArgument.Add(TypeArgument[TypeArgument.Count - 1]);
                TypeArgument.Add(TypeArgument[TypeArgument.Count - 1]);
            }
            else
            {
                TypeArgument.AddRange(points);
                return;
            }
            TypeArgument.AddRange(points);
        }

        /// <summary>
        /// Draws a custom geometry. The vertices come from pVertices (count as Int16 at offset 0,
        /// element size code as UInt16 at offset 4, data from offset 6) in the geoLeft..geoRight by
        /// geoTop..geoBottom space, which defaults to 0..21600. Any coordinate may name a pGuides
        /// formula for AssertGlobal to evaluate. The shapePath option, default 4, then selects how
        /// the list is drawn. Missing vertices, a zero-size space, six bytes or fewer, or a
        /// negative count return Slice without drawing.
        /// </summary>
        internal TUIRectangle CreateAction()
        {
            double myLeft = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double myRight = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double myTop = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double myBottom = GenDelimeters.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
            double myW = myRight - myLeft;
            double myH = myBottom - myTop;

            byte[] pVertices = GenDelimeters.ShapeOptions.AsByteArray(TShapeOption.pVertices);

            if (pVertices == null || myW == 0 || myH == 0 || pVertices.Length <= 6) return Slice;

            // elemSize is a size code from the header. RoundToOdd understands 2, 4, 8 and 0xFFF0
            // and returns (0, 0) for any other code.
            int elemSize = BitConverter.ToUInt16(pVertices, 4);

            byte[] pGuides = GenDelimeters.ShapeOptions.AsByteArray(TShapeOption.pGuides);

            // A count larger than the data is accepted: vertices past the end read as (0, 0) in
            // guide space.
            int vertexCount = BitConverter.ToInt16(pVertices, 0);
            if (vertexCount < 0) return Slice;

            TPointF[] points = new TPointF[vertexCount];
            for (int i = 0; i < points.Length; i++)
            {
                TPoint Current = RoundToOdd(pVertices, i, elemSize);
                // Maps guide space onto Slice: with geo 0..21600, x = 10800 on a Slice starting at
                // 50 and 200 wide lands at 50 + 200 * 0.5 = 150.
                points[i] = new TPointF(Slice.Left + Slice.Width * (AssertGlobal(Current.X, pGuides, 0, GenDelimeters, Slice, myW, myH) - myLeft) / myW, Slice.Top + Slice.Height * (AssertGlobal(Current.Y, pGuides, 0, GenDelimeters, Slice, myW, myH) - myTop) / myH); 
            }

            OrMatcher.WithTimeout(ref points, Slice, GenDelimeters);
			

			using (TUIBrush brush = MatchFor())
            {
                using (TUIPen pen = IsCompatible())
                {

					PluginLoader customShapePath = (PluginLoader)(int)GenDelimeters.ShapeOptions.AsLong(TShapeOption.shapePath, 4L);
					switch (customShapePath)
                    {

                        // Redostack: the open polyline is stroked only without clipping, filled
                        // separately with no pen, and given arrowheads.
                        case PluginLoader.Redostack:
							if (Cattrs == TClippingStyle.None)
							{
								Threads.WithHeaders(pen, points);
							}
							if (brush != null) Threads.ShouldBeEmpty(null, brush, points, Cattrs);
							if (pen != null) Input3(Threads, pen, GenDelimeters, points, Cattrs);
							break;

						// ComboMap: one straight-edged pass with pen and brush together.
						case PluginLoader.ComboMap:
                            Threads.ShouldBeEmpty(pen, brush, points, Cattrs);
							break;

						// NewLineChars: the same three steps as Redostack, but on the Bezier form
						// through AsFound.
						case PluginLoader.NewLineChars:
							Threads.AsFound(pen, null, points, Cattrs);
							if (brush != null) Threads.AsFound(null, brush, points, Cattrs);
							if (pen != null) Input3(Threads, pen, GenDelimeters, points, Cattrs);
							break;
						// SubFactories: one Bezier pass with pen and brush together. shapePath
						// values not listed here draw nothing.
						case PluginLoader.SubFactories:
							Threads.AsFound(pen, brush, points, Cattrs);
							break;
						// SingleInstance: each subpath from pSegmentInfo keeps the pen or brush
						// only if its flags allow. Arrowheads are added for each stroked subpath
						// not marked SystemClass, each time using the full vertex list.
						case PluginLoader.SingleInstance: 
							ActivityBase[] myInstructions = AddDirectory(points, GenDelimeters);

                            if (myInstructions == null) return Slice;

                            for (int j = 0; j < myInstructions.Length; j++)
							{
                                ActivityBase Anchor = myInstructions[j];
								TUIPen mPen = Anchor.ShuttingDown ? pen : null;
                                TUIBrush mBrush = Anchor.RequestScheme ? brush : null;
								// A null subpath array stops drawing there and returns Slice;
								// subpaths already drawn stay drawn.
								if (Anchor.PositiveTab == null) return Slice;
								Threads.CheckModifier(mPen, mBrush, Anchor.PositiveTab, Cattrs);
								if (mPen != null && !Anchor.SystemClass) 
									Input3(Threads, pen, GenDelimeters, points, Cattrs);
							}
							break;
					}
                }
            }
            return Slice;
        }
        /// <summary>
        /// Evaluates one coordinate. Plain values return unchanged. Formula references 0 to 127
        /// read an eight-byte record from IsFixed at 6 + 8 * index, resolve its three arguments
        /// through TestAddGet, and combine them according to the formula type in the low 13 bits.
        /// CompensationId counts nesting; past 128 levels the result is 0, so formulas that refer
        /// to each other in a loop stop. Missing guides, or a record past the array's end, give 0.
        /// </summary>
        private static double AssertGlobal(int ArrayIndex, byte[] IsFixed, int CompensationId, TShapeProperties FlowDirection, TUIRectangle ParentControls, double IsNonUserCode, double MappedType)
        {
            if (CompensationId > 128) return 0;
            // Negative int coordinates become uint values above the formula range, so they return
            // as plain values: -5 becomes 0xFFFFFFFB and returns -5.
            uint operand = unchecked((uint)ArrayIndex);

            //Values below 0x80000000 are plain values; 0x80000000 - 0x8000007f reference a formula.
            const uint LowestFormulaId = 0x80000000;
            if (operand < LowestFormulaId || operand > LowestFormulaId + 0x0000007f) return ArrayIndex;
            operand -= LowestFormulaId;

            if (IsFixed == null) return 0;
            // For example, formula 2 starts at byte 6 + 16 = 22.
            int fIter = 6 + (int)operand * 8;
            if (fIter + 8 > IsFixed.Length) return 0;
            ushort type1 = BitConverter.ToUInt16(IsFixed, fIter);
            ushort arg1 = BitConverter.ToUInt16(IsFixed, fIter + 2);
            ushort arg2 = BitConverter.ToUInt16(IsFixed, fIter + 4);
            ushort arg3 = BitConverter.ToUInt16(IsFixed, fIter + 6);
            SubDictionary Cor3FormulaType = (SubDictionary)(type1 & 0x1fff);
            // The top three bits of type1 mark which of arg1, arg2 and arg3 are references rather
            // than literals.
            bool isRef1 = (type1 & 0x2000) != 0;
            bool isRef2 = (type1 & 0x4000) != 0;
            bool isRef3 = (type1 & 0x8000) != 0;

            double val1 = TestAddGet(arg1, isRef1, IsFixed, CompensationId, FlowDirection, ParentControls, IsNonUserCode, MappedType);
            double val2 = TestAddGet(arg2, isRef2, IsFixed, CompensationId, FlowDirection, ParentControls, IsNonUserCode, MappedType);
            double val3 = TestAddGet(arg3, isRef3, IsFixed, CompensationId, FlowDirection, ParentControls, IsNonUserCode, MappedType);

            switch (Cor3FormulaType)
            {
                case SubDictionary.Classtype:
                    // Each case combines val1, val2 and val3 arithmetically; formula types not
                    // listed return 0.
                    return val1 + val2 - val3;

                case SubDictionary.UnaryNegation:
                    // A zero divisor returns 0 instead of dividing.
                    if (val3 == 0) return 0;
                    return val1 * val2 / val3;

                case SubDictionary.FallbackValue:
                    return (val1 + val2) / 2;

                case SubDictionary.IMPLICIT:
                    return Math.Abs(val1);

                case SubDictionary.Orange:
                    return Math.Min(val1, val2);

                case SubDictionary.BlockIdPrefix:
                    return Math.Max(val1, val2);

                case SubDictionary.BooleanUpper:
                    if (val1 > 0) return val2;
                    return val3;

                case SubDictionary.LazyColumns:
                    return Math.Sqrt(Math.Pow(val1, 2) + Math.Pow(val2, 2) + Math.Pow(val3, 2));

                case SubDictionary.RaiseEventRole:
                    return Math.Atan2(EmitEmbedded(val2), EmitEmbedded(val1));

                case SubDictionary.BeginObject:
                    return val1 * Math.Sin(EmitEmbedded(val2));

                case SubDictionary.Container:
                    return val1 * Math.Cos(EmitEmbedded(val2));

                case SubDictionary.Components:
                    return val1 * Math.Cos(Math.Atan2(EmitEmbedded(val3), EmitEmbedded(val2)));

                case SubDictionary.SqlQuery:
                    return val1 * Math.Sin(Math.Atan2(EmitEmbedded(val3), EmitEmbedded(val2)));

                case SubDictionary.Dictionary:
                    return Math.Sqrt(val1);

                case SubDictionary.SingleLine:
                    // The second and third values are multiplied by 65536 before being combined
                    // with the first.
                    return val1 + val2 * 65536 - val3 * 65536;

                case SubDictionary.WaitTime:
                    return val3 * Math.Sqrt(1 - Math.Pow(val1 / val2, 2));

                case SubDictionary.StartLocation:
                    return val1 * Math.Tan(EmitEmbedded(val2));
            }
            return 0;
        }

        /// <summary>
        /// Passes the value through TShapeOptionList.TestSetMaxSize and multiplies by pi / 180, the
        /// degree-to-radian factor, so the trigonometric formulas work in radians.
        /// </summary>
        private static double EmitEmbedded(double Configuration)
        {
            return TShapeOptionList.TestSetMaxSize((long)Configuration) * Math.PI / 180;
        }

        /// <summary>
        /// Resolves one formula argument. A literal is returned as is. A reference selects a value:
        /// 0x140 to 0x143 give half or all of RawValues and HasBeenSet, which CreateAction fills
        /// with the guide-space width and height. 0x147 to 0x14e give the eight adjust options,
        /// 0x153 and 0x154 the xLimo and yLimo options, and 0x4f8 three quarters of SliceOffset's
        /// width. 0x400 to 0x47f evaluate another formula one level deeper. Everything else,
        /// including 0x1fc and 0x4f7, gives 0.
        /// </summary>
        private static double TestAddGet(ushort IsRecurContext, bool RepeatInterval, byte[] Abstract, int Signum, TShapeProperties BreakAfter, TUIRectangle SliceOffset, double RawValues, double HasBeenSet)
        {
            if (!RepeatInterval) return IsRecurContext;
            double tmpDouble = 0;
            switch (IsRecurContext)
            {
                case 0x140:
                    return RawValues / 2;
                case 0x141:
                    return HasBeenSet / 2;
                case 0x142:
                    return RawValues;
                case 0x143:
                    return HasBeenSet;
                case 0x147:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
                case 0x148:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
                case 0x149:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
                case 0x14a:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
                case 0x14b:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
                case 0x14c:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
                case 0x14d:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
                case 0x14e:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
                case 0x153:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000L);
                case 0x154:
                    return BreakAfter.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000L);
                case 0x1fc:
                case 0x4f7:
                    return tmpDouble;
				case 0x4f8:
					return SliceOffset.Width / (4.0 / 3.0);
				default:
                    // Reference 0x405 means formula 5: 0x80000000 + 5 falls inside AssertGlobal's
                    // formula range.
                    if (IsRecurContext >= 0x400 && IsRecurContext <= 0x47f)
                        return AssertGlobal((int)(uint)(0x80000000 + (IsRecurContext - 0x400)), Abstract, Signum + 1, BreakAfter, SliceOffset, RawValues, HasBeenSet);
                    
                    return 0;
            }
        }

        private static TPoint RoundToOdd(byte[] FooterView, int MyCollection, int HasParameters)
        {
            TPoint Returned;
            switch (HasParameters)
            {
                case 0x0002:     //signed bytes.
                    if (!FitsInBuffer(FooterView, 6 + MyCollection * 2, 2)) { Returned = new TPoint(0, 0); break; }
                    Returned = new TPoint((sbyte)FooterView[6 + MyCollection * 2], (sbyte)FooterView[6 + MyCollection * 2 + 1]);
                    break;

                case 0xFFF0:     //unsigned 16 bit values.
                    if (!FitsInBuffer(FooterView, 6 + MyCollection * 4, 4)) { Returned = new TPoint(0, 0); break; }
                    Returned = new TPoint(BitConverter.ToUInt16(FooterView, 6 + MyCollection * 4), BitConverter.ToUInt16(FooterView, 6 + MyCollection * 4 + 2));
                    break;

                case 0x0004:     //signed 16 bit values.
                    if (!FitsInBuffer(FooterView, 6 + MyCollection * 4, 4)) { Returned = new TPoint(0, 0); break; }
                    Returned = new TPoint(BitConverter.ToInt16(FooterView, 6 + MyCollection * 4), BitConverter.ToInt16(FooterView, 6 + MyCollection * 4 + 2));
                    break;

                case 0x0008:     //signed 32 bit values.
                    if (!FitsInBuffer(FooterView, 6 + MyCollection * 8, 8)) { Returned = new TPoint(0, 0); break; }
                    Returned = new TPoint(BitConverter.ToInt32(FooterView, 6 + MyCollection * 8), BitConverter.ToInt32(FooterView, 6 + MyCollection * 8 + 4));
                    break;

                default:
                    Returned = new TPoint(0, 0);
                    break;
            }
            return Returned;
        }

        private static bool FitsInBuffer(byte[] Buffer, int Offset, int Size)
        {
            return Offset >= 0 && Size >= 0 && Offset <= Buffer.Length - Size;
        }

		public TUIRectangle TestUpload(int TenantName)
		{
			double sc = 4.5*ShardRouter;
			double wh = 2 * sc;
			double sc2 = sc/2.5;
			double sc3 = sc/2;
			double sc4 = (Slice.Top + Slice.Bottom) / 2 - 1;
			double sc5 = Slice.Left + 3* ShardRouter;
			TCheckboxState checkBoxValue = PutRequest.GetCheckboxState(TenantName, GenDelimeters.ObjectPath);
			using (TUIBrush uiBrush = OnInvertCase(checkBoxValue))
			{
				Threads.AddEntry(Threads.SelectLambda, uiBrush, sc5, sc4 - sc, wh, wh);
			}
			if (checkBoxValue == TCheckboxState.Checked)
			{
				using (TUIPen uiPen = TUIPen.Create(Colors.Black, 1.5))
				{
					Threads.WithHeaders(uiPen, new TPointF[] { new TPointF(sc5 + sc2, sc4), new TPointF(sc5 + sc, sc4 + sc3), new TPointF(sc5 + wh-sc2, sc4-sc3) });
				}
			}
			double dw = 4*ShardRouter + wh;
			return new TUIRectangle(Slice.Left + dw, Slice.Top, Slice.Width - dw, Slice.Height);
		}

		private static TUIBrush OnInvertCase(TCheckboxState state)
		{
			switch (state)
			{
				case TCheckboxState.Indeterminate:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
				default:
					return TUISolidBrush.Create(Colors.White);
			}
		}

		public TUIRectangle WriteFlood(int ExprClassName)
		{
			double sc = 4.5 * ShardRouter;
			double sc2 = (Slice.Top + Slice.Bottom) / 2 - 1;
			double sc3 = Slice.Left + 3 * ShardRouter + sc;
			bool i15 = PutRequest.GetRadioButtonState(ExprClassName, GenDelimeters.ObjectPath);
			TPointF[] points1 = TheGetMethod.GetLastLine1(sc3, sc2, sc, sc, 0, 0, 2 * Math.PI);
			Threads.ReadContents(Threads.SelectLambda, Threads.Quantity, points1);
			if (i15)
			{
				double scB = sc / 2;
				TPointF[] points2 = TheGetMethod.GetLastLine1(sc3, sc2, scB, scB, 0, 0, 2 * Math.PI);
				Threads.ReadContents(Threads.SelectLambda, Threads.SelectionLayer, points2);
			}
			double dw = 4*ShardRouter + 2*sc;
			return new TUIRectangle(Slice.Left + dw, Slice.Top, Slice.Width - dw, Slice.Height);
		}

		public TUIRectangle GetAccessors(int Replacement)
		{
			if (GenDelimeters.Text == null || GenDelimeters.Text.Length == 0)
			{
				using (TUIPen uiPen = ParsePaths(false))
					Threads.NewString(uiPen, Slice.Left, Slice.Top, Slice.Width, Slice.Height);
				return Slice;
			}
			String typeface = "Arial";
			double fontSize = 10;
			if (GenDelimeters.Text.ParagraphCount > 0)
			{
				if (GenDelimeters.Text.Paragraph(0).TextRunCount > 0)
				{
					TDrawingTextProperties rProps = GenDelimeters.Text.Paragraph(0).TextRun(0).TextProperties;
					if (rProps.Attributes.Size > 0)
						fontSize = rProps.Attributes.Size / 100.0;
					if (rProps.Latin.HasValue)
						typeface = rProps.Latin.Value.TypefaceName(PutRequest);
				}
			}
			using (TUIFont uiFont = TUIFont.Create(typeface, fontSize))
			{
				double dx = 5;
				string text = GenDelimeters.Text.ToString();
				TRichString letRe = new TRichString(text);
				CV_PMFR32_NVMA fsLetRe = new CV_PMFR32_NVMA(letRe, TFlxReadingOrder.Context);
				TUISize tSize = Threads.GetNextFolding(fsLetRe, uiFont, null);
				TUIRectangle textBounds = new TUIRectangle(Slice.Left + dx * ShardRouter, Slice.Top - tSize.Height/2 * ShardRouter, tSize.Width * ShardRouter, tSize.Height * ShardRouter);
				using (TUIPen uiPen = ParsePaths(false))
				{
					Threads.AnalyzeMethod(uiPen, Slice.Left, Slice.Bottom, Slice.Right, Slice.Bottom);
					Threads.AnalyzeMethod(uiPen, Slice.Left, Slice.Bottom, Slice.Left, Slice.Top);
					Threads.AnalyzeMethod(uiPen, Slice.Right, Slice.Bottom, Slice.Right, Slice.Top);
					Threads.AnalyzeMethod(uiPen, Slice.Left, Slice.Top, textBounds.Left, Slice.Top);
					Threads.AnalyzeMethod(uiPen, textBounds.Right, Slice.Top, Slice.Right, Slice.Top);
				}
				return textBounds;
			}
		}

		public TUIRectangle DocumentQuery(int ImplicitAuth, EofReached ErrorReporting, bool SaveAll, MemberExpr OutputValues)
		{
			TUIRectangle restoredRect;
			using (TUIPen silverPen = TUIPen.Create(Colors.Silver))
			{
				Threads.AddEntry(silverPen, Threads.Quantity, Slice.Left, Slice.Top, Slice.Width, Slice.Height);
				double scaleBase = Slice.Height;
				if (Slice.Width < scaleBase) scaleBase = Slice.Width;
				restoredRect = TestAppend(Threads, ShardRouter, Slice, silverPen, scaleBase, false, false);
			}
			int objSel = PutRequest.GetObjectSelection(ImplicitAuth, GenDelimeters.ObjectPath);
			if (objSel <= 0) return Slice;
			TCellAddressRange cRange = PutRequest.GetObjectInputRange(ImplicitAuth, GenDelimeters.ObjectPath);
			if (cRange == null) return Slice;
			int startIndex = cRange.TopLeft.Row;
			int endIndex = cRange.BottomRight.Row;
			int selectedRowIndex = startIndex + objSel - 1;
			if (selectedRowIndex > endIndex) return Slice;
			int xf2 = -1;
			int sheetIndex = string.IsNullOrEmpty(cRange.TopLeft.Sheet) ? PutRequest.ActiveSheet : PutRequest.GetSheetIndex(cRange.TopLeft.Sheet);
			TRichString RV = (TRichString) TFlxNumberFormat.FormatValue(PutRequest.GetCellValue(sheetIndex, selectedRowIndex, cRange.TopLeft.Col, ref xf2), PutRequest.GetFormat(xf2).Format, PutRequest);
			if (RV == null) return restoredRect;
			GetChars(Threads, PutRequest, ShardRouter, ErrorReporting, SaveAll, OutputValues, ref restoredRect, RV);
			return restoredRect;
		}

		private static void GetChars(ScaleFactor  TabsToSpaces, ExcelFile Translation, double ThisVariable, EofReached CallMethod, bool RetentionDays, MemberExpr IsAcquired, ref TUIRectangle PageRanges, TRichString CurrentChar)
		{
			CurrentChar = new TRichString(CurrentChar.ToString().Replace(Environment.NewLine, "\n"));
			CV_PMFR32_NVMA fsText = new CV_PMFR32_NVMA(CurrentChar, TFlxReadingOrder.Context);
			TabsToSpaces.Failure();
			try
			{
				TUIColor color = Colors.Black;
				TFlxFont font = new TFlxFont();
				font.Name = "Tahoma";
				font.Size20 = 160;
                ParentMenuAuto fontStyle = new ParentMenuAuto(TFlxFontStyles.None);
				PrincipalRoles extrusionLevel = PrincipalRoles.MaxFileAge;
				AcceptElement horizontalExtrusionColor = AcceptElement.OffCod;

				ConventionPack.PopBlock(Translation, TabsToSpaces, CallMethod, ThisVariable, RetentionDays, IsAcquired, -1,
						-1, ref PageRanges, ref PageRanges, null, true, false, 0, false, false,
						THFlxAlignment.left, TVFlxAlignment.center, 0, false, font, ref color, ref fontStyle,
						ref extrusionLevel, horizontalExtrusionColor, 0, fsText, false,
						true, 0, null, false, false);
			}
			finally
			{
				TabsToSpaces.EndExecute();
			}
		}

		public TUIRectangle DeleteFolder(int AsBsonMinKey, EofReached DefaultPoint, bool BlobStorage, MemberExpr Department)
		{
            using (TUIPen silverPen = TUIPen.Create(Colors.Silver))
            {
				Threads.AddEntry(silverPen, Threads.Quantity, Slice.Left, Slice.Top, Slice.Width, Slice.Height);
            }

			int objSel = PutRequest.GetObjectSelection(AsBsonMinKey, GenDelimeters.ObjectPath);
			TCellAddressRange cRange = PutRequest.GetObjectInputRange(AsBsonMinKey, GenDelimeters.ObjectPath);
			if (cRange == null) return Slice;

			double hLines = 9.5;

			int nLines = (int)Math.Truncate(Slice.Height / hLines);
			int startIndex = cRange.TopLeft.Row;
			int endIndex = cRange.BottomRight.Row;
			int startIndexShow = objSel - nLines;
			if (startIndexShow < 0) startIndexShow = 0;
			int selectedRowIndex = startIndex + objSel - 1;
			TUIRectangle textRect = new TUIRectangle(Slice.Left + 5*ShardRouter, Slice.Top, Slice.Width - 10*ShardRouter, hLines);
			for (int i = startIndex + startIndexShow;  i < Math.Min(endIndex + 1, startIndex + startIndexShow + nLines); i++)
			{
				if (i == selectedRowIndex)
                {
                    using (var myBrush = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        Threads.AddEntry(null, myBrush, textRect.X - 5*ShardRouter, textRect.Y, textRect.Width + 10*ShardRouter, textRect.Height);                            
                    }
                }

				int xf2 = -1;
				TUIColor fontColor = TUIColor.Empty;
				int sheetIndex = string.IsNullOrEmpty(cRange.TopLeft.Sheet) ? PutRequest.ActiveSheet : PutRequest.GetSheetIndex(cRange.TopLeft.Sheet);
				TRichString RV = TFlxNumberFormat.FormatValue(PutRequest.GetCellValue(sheetIndex, i, cRange.TopLeft.Col, ref xf2), PutRequest.GetFormat(xf2).Format, ref fontColor, PutRequest);
				if (!String.IsNullOrEmpty((string)RV))
				{
					GetChars(Threads, PutRequest, ShardRouter, DefaultPoint, BlobStorage, Department, ref textRect, RV);
				}
				textRect.Y += hLines;
			}
			return Slice;
		}

		public TUIRectangle InDevelopment(int OptAttributes, EofReached FooValue, bool PingWindow, MemberExpr PrimitiveValue)
		{
			using (TUIPen silverPen = TUIPen.Create(Colors.Silver))
			{

				double side = Slice.Width;
				TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Left, Slice.Top, side, Slice.Height / 2), silverPen, side, true, false);
				TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Left, Slice.Top + Slice.Height / 2, side, Slice.Height / 2), silverPen, side, false, false);
			}
			return Slice;
		}

		public TUIRectangle AddFieldRVA(int VimData, EofReached MethodInfos, bool TabStrip, MemberExpr Secret)
		{
			using (TUIPen silverPen = TUIPen.Create(Colors.Silver))
			{
				Threads.AddEntry(silverPen, Threads.Quantity, Slice.Left, Slice.Top, Slice.Width, Slice.Height);
				TSpinProperties spinProperties = PutRequest.GetObjectSpinProperties(VimData, GenDelimeters.ObjectPath);
				bool isSpinH = spinProperties.IsHorizontal;
				double side = isSpinH ? Slice.Height : Slice.Width;
				double oSide = isSpinH ? Slice.Width : Slice.Height;

				if (isSpinH)
				{
					TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Left, Slice.Top, side, side), silverPen, side, true, isSpinH);
					TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Right - side, Slice.Top, side, side), silverPen, side, false, isSpinH);
				}
				else
				{
					TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Left, Slice.Top, side, side), silverPen, side, true, isSpinH);
					TestAppend(Threads, ShardRouter, new TUIRectangle(Slice.Left, Slice.Bottom - side, side, side), silverPen, side, false, isSpinH);
				}
				
				double minimum = spinProperties.Min;
				double maximum = spinProperties.Max;
				double value = PutRequest.GetObjectSpinValue(VimData, GenDelimeters.ObjectPath);
				double cte = 2 * ShardRouter;
				double pos = (isSpinH ? Slice.Left : Slice.Top) + side + cte;

				if (maximum - minimum > 0 && value >= minimum && value <= maximum)
				{
					pos += (oSide - 2 * side - 2 * cte)*(value - minimum)/(maximum - minimum);
					using (TUIBrush brush = TUISolidBrush.Create(Colors.Azure))
					{
						if (isSpinH)
						{
							Threads.AddEntry(silverPen, brush, pos - cte, Slice.Top, 2 * cte, Slice.Height);
						}
						else
						{
							Threads.AddEntry(silverPen, brush, Slice.Left, pos - cte, Slice.Width, 2 * cte);
						}
					}
				}
			}	

			return Slice;
		}

        private static TUIRectangle TestAppend(ScaleFactor PreviousLine, double CacheDecorator, TUIRectangle CurrentUser, TUIPen SetMethod, double PropertyNotSet, bool ModelResult, bool TrueBool)
        {
			double f = ModelResult ? -8 : 8;
			using (TUIBrush brush = TUISolidBrush.Create(Colors.Gainsboro))
			{
				if (TrueBool)
				{
					PreviousLine.AddEntry(SetMethod, brush, CurrentUser.Left, CurrentUser.Bottom - PropertyNotSet, CurrentUser.Height, PropertyNotSet);
				}
				else
				{
					PreviousLine.AddEntry(SetMethod, brush, CurrentUser.Right - PropertyNotSet, CurrentUser.Top, PropertyNotSet, CurrentUser.Height);
				}
			}
			if (TrueBool)
			{
				PreviousLine.StreamCopyTo(PreviousLine.SelectLambda, PreviousLine.SelectionLayer, new TPointF[] { new TPointF((CurrentUser.Left + CurrentUser.Right) / 2 - PropertyNotSet / f, CurrentUser.Bottom - PropertyNotSet * 3 / 4.0), new TPointF((CurrentUser.Left + CurrentUser.Right) / 2 - PropertyNotSet / f, CurrentUser.Bottom - PropertyNotSet / 4.0), new TPointF((CurrentUser.Left + CurrentUser.Right) / 2 + PropertyNotSet / f, CurrentUser.Bottom - PropertyNotSet / 2.0) });
                return new TUIRectangle(CurrentUser.Left, CurrentUser.Top + 5*CacheDecorator, CurrentUser.Width, CurrentUser.Height - PropertyNotSet - 10*CacheDecorator);
			}
			else
			{
				PreviousLine.StreamCopyTo(PreviousLine.SelectLambda, PreviousLine.SelectionLayer, new TPointF[] { new TPointF(CurrentUser.Right - PropertyNotSet * 3 / 4.0, (CurrentUser.Top + CurrentUser.Bottom) / 2 - PropertyNotSet / f), new TPointF(CurrentUser.Right - PropertyNotSet / 4.0, (CurrentUser.Top + CurrentUser.Bottom) / 2 - PropertyNotSet / f), new TPointF(CurrentUser.Right - PropertyNotSet / 2.0, (CurrentUser.Top + CurrentUser.Bottom) / 2 + PropertyNotSet / f) });
                return new TUIRectangle(CurrentUser.Left + 5 * CacheDecorator, CurrentUser.Top, CurrentUser.Width - PropertyNotSet - 10 * CacheDecorator, CurrentUser.Height);
			}
		}

		public TUIRectangle TestGuid()
		{
			return TestAddRange(Threads, Slice, TClippingStyle.None, 0.1, Threads.Quantity, Threads.SelectLambda);
		}
	}
}
