/*
 * Draws shapes, pictures and worksheet form controls onto an IconBarManager canvas held in the
 * inherited CallFilters member. Most instance methods follow one pattern. They derive point lists
 * from the BasicName rectangle and the adjust values in RequestTraces.ShapeOptions, usually pass
 * them through TopicSettings.StopStopwatch, and draw them with the brush from StructComplex and
 * the pen from ReadNDigits under the clipping style GetNameButton. They then return a text
 * rectangle, which is usually passed through TopicSettings.TryProcess. Curved outlines share one
 * layout, a start point followed by groups of three points, which TestMonth, BubbleClicked and
 * IdsAre all write. ReadRegex builds freeform geometry from vertex, guide and segment byte
 * buffers. The controls read their state through OnSave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Internal implementation for the shape types.
	/// </summary>
	internal class Input1Checker : TopicSettings
	{
		/// <summary>
		/// Passes every argument straight to TopicSettings. The instance methods below work through
		/// inherited members such as BasicName, RequestTraces, CallFilters, GetNameButton,
		/// PrepareRecord, OnSave and MarkerElement, which this constructor does not touch.
		/// </summary>
		public Input1Checker(IconBarManager MovesCurDir, ExcelFile SupportedChrome, TShapeProperties ParcelNoAffix, UserDatabase Editor, TUIRectangle ShapeBounds, double ActualWidthrv, TClippingStyle EditorDesigner): base(MovesCurDir, SupportedChrome, ParcelNoAffix, Editor, ShapeBounds, ActualWidthrv, EditorDesigner)
		{
		}

		/// <summary>
		/// Decodes the picture bytes, applies cropping, the optional grayscale and bi-level
		/// conversions and mirroring, and hands the result to Canvas.ValidatePath. Crop values are
		/// fractions of the image size in 1/65536 units per side. ExternalException and
		/// FlexCelException raised while decoding or drawing are reported through FlexCelTrace when
		/// its flag is set and are not rethrown, so a broken picture does not abort the surrounding
		/// render.
		/// </summary>
		internal static void IEnumToArray(IconBarManager Canvas, TCropArea Crop, long TransparentColor, int Brightness, int Contrast, int Gamma, TUIColor ImageColor, bool BiLevel, bool Grayscale, TUIRectangle Coords, MemoryStream ImageData, bool FlipH, bool FlipV)
		{
			// The stream may already have been written or read. Rewinding makes
			// TUIImage.FromStream inside AddEdgeToSEL start at the first byte.
			ImageData.Position = 0;
			// AddEdgeToSEL may return a rasterized replacement instead of the loaded metafile. The
			// using block disposes whichever image came back.
			using (TUIImage Img = AddEdgeToSEL(ImageData, Coords))
			{
				try
				{
					bool Visible = true;
					// With no crop at all, the source is the whole image.
					TUIRectangle SrcRect = new TUIRectangle(0, 0, Img.Width, Img.Height);
					// A non-zero value on any side switches to a scaled source rectangle. All four
					// at zero keep the full image.
					if (Crop.CropFromLeft != 0 || Crop.CropFromRight != 0 || Crop.CropFromTop != 0 || Crop.CropFromBottom != 0)
					{
						double ImgHeight = Img.Height;
						// Worked example: on a 200-pixel-high image, YScale is 200/65536, so
						// CropFromTop = 16384 gives SrcTop = 16384*200/65536 = 50 pixels.
						// CropFromBottom = 16384 likewise gives SrcBottom = 150.
						double YScale = ImgHeight / 65536.0;
						double ImgWidth = Img.Width;
						double XScale = ImgWidth / 65536.0;
						double SrcLeft = Crop.CropFromLeft * XScale;
						double SrcTop = Crop.CropFromTop * YScale;
						double SrcRight = ImgWidth - Crop.CropFromRight * XScale;
						double SrcBottom = ImgHeight - Crop.CropFromBottom * YScale;
						// Crops that pass the far edge, or opposite crops that overlap, leave
						// nothing to draw. For example, CropFromLeft = CropFromRight = 40000 on a
						// 100-pixel-wide image give SrcLeft ≈ 61.0 and SrcRight ≈ 39.0, so the
						// third test clears Visible.
						if (SrcLeft > ImgWidth) Visible = false;
						if (SrcTop > ImgHeight) Visible = false;
						if (SrcRight < SrcLeft) Visible = false;
						if (SrcBottom < SrcTop) Visible = false;
						// The rectangle is built even when Visible is false. The test that follows
						// stops it from being used.
						SrcRect = new TUIRectangle(SrcLeft, SrcTop, SrcRight - SrcLeft, SrcBottom - SrcTop);
					}

					// A zero width or height is also skipped. That happens, for example, when the
					// left and right crops meet exactly.
					if (Visible && SrcRect.Width > 0 && SrcRect.Height > 0)
					{
						// DrawImg starts as the decoded image and is replaced by converted copies.
						// Only those copies are disposed in this method, because the outer using
						// owns Img.
						TUIImage DrawImg = Img;
						try
						{
							if (Grayscale)
							{
								DrawImg = Img.ConvertToGrayscale();
								// After a pixel conversion the encoded bytes would still describe
								// the unconverted picture. Clearing ImageData makes ValidatePath
								// receive null alongside the converted image.
								ImageData = null;
							}

							if (BiLevel)
							{
								ImageData = null;
								TUIImage BiLevelImg = DrawImg;
								try
								{
									// When Grayscale was also set, the bi-level conversion starts
									// from the grayscale copy, not from the original image.
									BiLevelImg = DrawImg.ConvertToBiLevel();
								}
								finally
								{
									// Disposes the grayscale intermediate once the bi-level copy
									// exists. The original Img is never disposed here, because of
									// the reference check.
									if (!ReferenceEquals(DrawImg, Img)) DrawImg.Dispose();
									DrawImg = BiLevelImg;
								}
							}

							// With no flip, BreakLease returns Coords unchanged and leaves the
							// canvas alone. With a flip, it mirrors the canvas and returns the
							// destination expressed in the mirrored coordinates.
							TUIRectangle DestRect = BreakLease(Canvas, Coords, FlipH, FlipV);
							try
							{
								Canvas.ValidatePath(DrawImg, DestRect, SrcRect, TransparentColor, Brightness, Contrast, Gamma, ImageColor, ImageData);
							}
							finally
							{
								// Equality3 runs only when BreakLease called ConvertFrom, which
								// keeps the pair balanced even if ValidatePath throws.
								if (FlipH || FlipV) Canvas.Equality3();
							}
						}
						finally
						{
							// Disposes whichever converted copy is current, the grayscale or the
							// bi-level image. This finally also runs when drawing throws.
							if (!ReferenceEquals(DrawImg, Img))
							{
								DrawImg.Dispose();
								DrawImg = null;
							}
						}
					}
				}
				catch (ExternalException ex)
				{
					// Decoding failures become trace entries, and only when the FlexCelTrace flag
					// is on. Nothing propagates to the caller.
					if (FlexCelTrace.CustomerÆøå) FlexCelTrace.ReadInt8(new TRenderCorruptImageError(ex.Message));
				}
				catch (FlexCelException ex)
				{
					if (FlexCelTrace.CustomerÆøå) FlexCelTrace.ReadInt8(new TRenderCorruptImageError(ex.Message));
				}
			}
		}

		/// <summary>
		/// Prepares the canvas for a mirrored picture and returns the rectangle to draw into. It
		/// calls Canvas.ConvertFrom before CalcLevels, so any flipped call must later be matched by
		/// Canvas.Equality3, as IEnumToArray does. The corner handed to PreCompute is the one
		/// opposite each flipped axis: right-top for FlipH alone, left-bottom for FlipV alone, and
		/// right-bottom for both. The matrix carries -1 on the same axes that CalcLevels receives.
		/// Width and height are kept unchanged.
		/// </summary>
		private static TUIRectangle BreakLease(IconBarManager Canvas, TUIRectangle Coords, bool FlipH, bool FlipV)
		{
			// An early return with no canvas change. Callers must not run Equality3 in this case.
			if (!FlipH && !FlipV) return Coords;

			Canvas.ConvertFrom();
			TPointF NewOrigin;
			if (FlipH)
			{
				if (FlipV)
				{
					Canvas.CalcLevels(-1, -1);
					double[] Matrix = new double[] { -1, 0, 0, -1, 0, 0 };
					NewOrigin = Canvas.PreCompute(new TPointF(Coords.Right, Coords.Bottom), Matrix);
				}
				else
				{
					Canvas.CalcLevels(-1, 1);
					double[] Matrix = new double[] { -1, 0, 0, 1, 0, 0 };
					NewOrigin = Canvas.PreCompute(new TPointF(Coords.Right, Coords.Top), Matrix);
				}
			}
			else
			{
				Canvas.CalcLevels(1, -1);
				double[] Matrix = new double[] { 1, 0, 0, -1, 0, 0 };
				NewOrigin = Canvas.PreCompute(new TPointF(Coords.Left, Coords.Bottom), Matrix);
			}

			// Only the origin moves, so the destination size matches the unflipped Coords.
			return new TUIRectangle(NewOrigin.X, NewOrigin.Y, Coords.Width, Coords.Height);
		}

		/// <summary>
		/// Loads an image from the stream. When it is a metafile more than twice as wide or twice
		/// as high as Coords, it is replaced by a raster copy sized for Coords. For example, a
		/// 1000-unit-wide metafile drawn into a 300-wide rectangle exceeds 600 and is rasterized,
		/// while one drawn into a 600-wide rectangle is kept. If anything throws, the loaded image
		/// is disposed before the exception continues, so the caller never gets a half-built image.
		/// </summary>
		private static TUIImage AddEdgeToSEL(MemoryStream ImageData, TUIRectangle Coords)
		{
			TUIImage Img = TUIImage.FromStream(ImageData);
			try
			{
				// Images with no size skip the metafile test and are returned as loaded.
				if (Img.Width <= 0 || Img.Height <= 0) return Img;
				if (Img.IsMetafile)
				{
					if (Img.Width > Coords.Width * 2 || Img.Height > Coords.Height * 2)
					{
						try
						{
							// The finally disposes the metafile both after RasterMetafile succeeds
							// and when it fails. Setting Img to null keeps the catch below from
							// disposing it a second time.
							return Img.RasterMetafile(Coords);
						}
						finally
						{
							Img.Dispose();
							Img = null;
						}
					}
				}
			}
			catch
			{
				// Reached only before the raster branch, or after it has already nulled Img, so
				// each image is disposed at most once before rethrowing.
				if (Img != null) Img.Dispose();
				throw;
			}
			return Img;
		}

		/// <summary>
		/// Copies the four crop options into a new TCropArea. A side whose option is absent keeps
		/// whatever a fresh TCropArea holds.
		/// </summary>
		private static TCropArea PointInCanvas(TShapeOptionList ShapeOptions)
		{
			TCropArea Result = new TCropArea();
			Conical Option = ShapeOptions[TShapeOption.cropFromRight];
			if (Option != null) Result.CropFromRight = (int)Option.DeclaredKeys;
			Option = ShapeOptions[TShapeOption.cropFromTop];
			if (Option != null) Result.CropFromTop = (int)Option.DeclaredKeys;
			Option = ShapeOptions[TShapeOption.cropFromLeft];
			if (Option != null) Result.CropFromLeft = (int)Option.DeclaredKeys;
			Option = ShapeOptions[TShapeOption.cropFromBottom];
			if (Option != null) Result.CropFromBottom = (int)Option.DeclaredKeys;
			return Result;
		}

		/// <summary>
		/// Draws a picture shape with index AverageColor. The picture bytes are fetched into a
		/// memory stream, then fill, picture and outline are drawn. When PrepareRecord.CaretOpacity
		/// is zero, the method fills with the brush, draws the untinted picture, and outlines with
		/// the pen. Otherwise, a shape that has a pen only gets the fill call and no picture. A
		/// shape without a pen gets the picture tinted with the brush's solid color, or gray. A
		/// FileNotFoundException from fetching or drawing is reported through FlexCelTrace instead
		/// of escaping.
		/// </summary>
		internal void CreateCtor(IEmbeddedObjects FireTimestamp, int AverageColor)
		{
			// NumberOffset is passed by ref to GetImage. The drawing calls below run only if
			// GetImage changed it from Unknown.
			TXlsImgType NumberOffset = TXlsImgType.Unknown;
			using (MemoryStream RawOptions = new MemoryStream())
			{
				try
				{
					FireTimestamp.GetImage(AverageColor, RequestTraces.ObjectPath, ref NumberOffset, RawOptions, true);
					// Rewinds after GetImage wrote into the stream. IEnumToArray also rewinds
					// before decoding.
					RawOptions.Position = 0;

					// Either the pen or the brush can be null, and each is tested before use
					// below.
					using (TUIPen ConsumerSecret = PrintDecimal(false))
					{
						using (TUIBrush OldPersona = DrawHistogram(true))
						{
							if (PrepareRecord.CaretOpacity == 0)
							{
								// Fills the frame first so the picture is drawn over it.
								if (OldPersona != null) CallFilters.OnCodeChanging(OldPersona, BasicName);

								// The shape options map onto IEnumToArray's parameters with these
								// defaults: transparent color -1, brightness 0, contrast 0x10000
								// and gamma 0. pictureActive read with mask 0x1 becomes BiLevel,
								// and read with mask 0x2 becomes Grayscale. The tint is
								// TUIColor.Empty, so no color is applied.
								if (NumberOffset != TXlsImgType.Unknown) IEnumToArray(CallFilters, PointInCanvas(RequestTraces.ShapeOptions), RequestTraces.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty, RequestTraces.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x1), RequestTraces.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x2), BasicName, RawOptions, RequestTraces.FlipH, RequestTraces.FlipV);
								// The outline is drawn after the picture so it stays on top of it.
								if (ConsumerSecret != null) CallFilters.SetBatchSize(ConsumerSecret, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
							}
							else
							{
								// With a pen present, this branch calls OnCodeChanging with the
								// brush as it is, even when it is null, and no picture is drawn.
								if (ConsumerSecret != null) CallFilters.OnCodeChanging(OldPersona, BasicName);
								else if (NumberOffset != TXlsImgType.Unknown) 
								{
									// FT starts as gray and takes the brush's color only when the
									// brush is a TUISolidBrush. A null or non-solid brush leaves
									// the tint gray.
									TUIColor FT = Colors.Gray;
									TUISolidBrush ValA = OldPersona as TUISolidBrush;
									if (ValA != null) FT = ValA.Color;

									IEnumToArray(CallFilters, PointInCanvas(RequestTraces.ShapeOptions), RequestTraces.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), RequestTraces.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), FT, RequestTraces.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x1), RequestTraces.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 0x2), BasicName, RawOptions, RequestTraces.FlipH, RequestTraces.FlipV);
								}
							}
						}
					}
				}
				catch (FileNotFoundException Exception)
				{
					// A missing linked picture file is logged, not thrown, and only when the
					// FlexCelTrace flag is on.
					if (FlexCelTrace.CustomerÆøå) FlexCelTrace.ReadInt8(new TRenderErrorDrawingImageError(Exception.Message));
				}
			}
		}

		/// <summary>
		/// Draws an ellipse centered on (CenterX, CenterY), filled with a solid brush in the pen's
		/// color, for the Oval arrowhead. Nothing is drawn when the pen is null.
		/// </summary>
		private static void InterpretToken(IconBarManager PrimeNumber, TUIPen UniqueId, double CenterX, double CenterY, double RadiusX, double RadiusY)
		{
			// LogOnAsync takes the top-left corner of the bounding box, so the center is moved
			// back by the radii. For example, center (50,20) with radii 3 and 2 starts the box at
			// (47,18).
			TPointF[] HistoricSamples = LogOnAsync(CenterX - RadiusX, CenterY - RadiusY, RadiusX, RadiusY);
			if (UniqueId != null)
			{
				// The brush exists only for this call and is disposed right after RunQuery.
				using (TUIBrush ColumnMapper = TUISolidBrush.Create(UniqueId.Color))
				{
					PrimeNumber.RunQuery(UniqueId, ColumnMapper, HistoricSamples);
				}
			}
		}

		/// <summary>
		/// Draws one arrowhead whose tip is at (X2, Y2), oriented along the direction from (X1,
		/// Y1). AlreadyDisposed scales distances along that direction and DetailPrint scales
		/// distances across it. Both come from GetIndex and are 1.8, 2.8 or 4.2. Open heads are
		/// drawn with GetDocuments only when there is no clipping. Other closed styles are filled
		/// with the pen color through GetCookies, and Oval goes to InterpretToken.
		/// </summary>
		private static void MyEquals(IconBarManager PostParams, TUIPen SrcFolder, double X1, double Y1, double X2, double Y2, TArrowStyle Typemax, double AlreadyDisposed, double DetailPrint, TClippingStyle Deactivating)
		{
			// Style 0 means no arrowhead.
			if (Typemax == 0)
				return;

			// SmokeTest0x0 is the segment length, and the two components below form the unit
			// direction. For example, from (0,0) to (3,4) the length is 5 and the direction is
			// (0.6, 0.8).
			double SmokeTest0x0 = Math.Sqrt((X2 - X1) * (X2 - X1) + (Y2 - Y1) * (Y2 - Y1));
			double SeniorValidateResult = 0;
			// Each component is divided only when its coordinates differ. A zero-length segment
			// therefore yields a (0,0) direction instead of 0/0, and the arrowhead collapses onto
			// the tip.
			if (X2 != X1) SeniorValidateResult = (X2 - X1) / SmokeTest0x0;

			double ConvertToNamed = 0;
			if (Y2 != Y1) ConvertToNamed = (Y2 - Y1) / SmokeTest0x0;

			// Oval heads are centered on the tip, with radii equal to the length and width
			// multipliers.
			if (Typemax == TArrowStyle.Oval)
			{
				InterpretToken(PostParams, SrcFolder, X2, Y2, AlreadyDisposed, DetailPrint);
				return;
			}
			// Stealth and Diamond need a fourth point. The other polygon styles use three.
			int MyTclassLenght = 3;
			if (Typemax == TArrowStyle.Stealth || Typemax == TArrowStyle.Diamond) MyTclassLenght = 4;

			TPointF[] LogProc = new TPointF[MyTclassLenght];
			if (Typemax == TArrowStyle.Diamond)
			{
				// Diamond corners lie DetailPrint to either side of the tip and AlreadyDisposed
				// ahead of and behind it along the line, so the diamond is centered on (X2, Y2)
				// rather than ending there.
				LogProc[0] = new TPointF(X2 + DetailPrint * ConvertToNamed, Y2 - DetailPrint * SeniorValidateResult);
				LogProc[1] = new TPointF(X2 + AlreadyDisposed * SeniorValidateResult, Y2 + AlreadyDisposed * ConvertToNamed);
				LogProc[2] = new TPointF(X2 - DetailPrint * ConvertToNamed, Y2 + DetailPrint * SeniorValidateResult);
				LogProc[3] = new TPointF(X2 - AlreadyDisposed * SeniorValidateResult, Y2 - AlreadyDisposed * ConvertToNamed);
			}
			else
			{
				// The barbs sit 2*AlreadyDisposed back from the tip along the line and DetailPrint
				// to either side of it. For example, tip (10,0), direction (1,0) and both
				// multipliers 2.8 put the barbs at (4.4, -2.8) and (4.4, 2.8).
				LogProc[0] = new TPointF(X2 - 2 * AlreadyDisposed * SeniorValidateResult + DetailPrint * ConvertToNamed, Y2 - 2 * AlreadyDisposed * ConvertToNamed - DetailPrint * SeniorValidateResult);
				LogProc[1] = new TPointF(X2, Y2);
				LogProc[2] = new TPointF(X2 - 2 * AlreadyDisposed * SeniorValidateResult - DetailPrint * ConvertToNamed, Y2 - 2 * AlreadyDisposed * ConvertToNamed + DetailPrint * SeniorValidateResult);
			}

			if (Typemax == TArrowStyle.Stealth)
			{
				// Stealth adds a fourth point two thirds of AlreadyDisposed back on the
				// centerline. It lies between the tip and the barb base, which notches the back of
				// the triangle.
				LogProc[3] = new TPointF(X2 - AlreadyDisposed * 2.0/3 * SeniorValidateResult, Y2 - AlreadyDisposed * 2.0/3 * ConvertToNamed);
			}

			if (Typemax == TArrowStyle.Open)
			{
				// Open heads get only the pen through GetDocuments and are skipped entirely under
				// clipping. The early return keeps them from being filled.
				if (Deactivating == TClippingStyle.None) PostParams.GetDocuments(SrcFolder, LogProc);

				return;
			}

			if (SrcFolder != null)
			{
				// Closed heads are filled with a temporary solid brush matching the pen color. A
				// null pen means nothing is drawn at all.
				using (TUIBrush Host = TUISolidBrush.Create(SrcFolder.Color))
				{
					PostParams.GetCookies(SrcFolder, Host, LogProc);
				}
			}
		}

		/// <summary>
		/// Draws a plain rectangle. DeleteToken fills it with the brush under the current clipping
		/// style, and SetBatchSize outlines it with the pen only when there is no clipping.
		/// </summary>
		internal void CreateInsert()
		{
			using (TUIBrush CompiledModule = StructComplex())
			{
				if (CompiledModule != null) CallFilters.DeleteToken(CompiledModule, BasicName, GetNameButton);
			}

			using (TUIPen ConvertToTable = ReadNDigits())
			{
				if (ConvertToTable != null && GetNameButton == TClippingStyle.None) CallFilters.SetBatchSize(ConvertToTable, BasicName.X, BasicName.Y, BasicName.Width, BasicName.Height);
			}
		}

		/// <summary>
		/// Writes one quarter-ellipse segment into slots ElapsedMs through ElapsedMs+2, continuing
		/// from the point already in slot ElapsedMs-1. StrictnessFlags picks the quadrant. Flags 0
		/// and 1 move right and flags 2 and 3 move left. Flags 0 and 3 move toward smaller y and
		/// flags 1 and 2 toward larger y. Flags 1 and 3 leave the start horizontally, while 0 and 2
		/// leave it vertically. Example: previous point (10,0), radii 10 and 5, flag 1 give an end
		/// at (20,5), a first inner point at (15.541,0) and a second at (20,2.2295).
		/// </summary>
		private static void TestMonth(TPointF[] AllEntries, int ElapsedMs, double BaseSymbolTable, double ExtraURLSecure, int StrictnessFlags)
		{
			// GetStatus is the x sign, +1 for flags 0 and 1 and -1 for flags 2 and 3.
			double GetStatus = StrictnessFlags <= 1 ? 1 : -1;
			// DataStores is +1 for flags 0 and 3. The end point's y change is -DataStores times
			// the y radius, so those flags move toward smaller y.
			int DataStores = StrictnessFlags == 0 || StrictnessFlags == 3 ? 1 : -1;
			// Vertical is 0 for flags 1 and 3 and 1 for flags 0 and 2. It decides which axis each
			// inner point is offset along, so the two inner points always use different axes.
			int Vertical = StrictnessFlags == 1 || StrictnessFlags == 3 ? 0 : 1;
			// The inner-point offsets are 0.5541 times each radius. Their signs are chosen so that
			// each offset points toward the segment's far end.
			double ResetUserState = 0.5541 * BaseSymbolTable * -DataStores;
			double CanEvaluateHostname = 0.5541 * ExtraURLSecure * -GetStatus;
			
			// The end point is written first because the second inner point is offset from it.
			AllEntries[ElapsedMs+2] = new TPointF(AllEntries[ElapsedMs-1].X + BaseSymbolTable * GetStatus, AllEntries[ElapsedMs-1].Y + ExtraURLSecure * -DataStores);
			// The first inner point is offset from the start along the axis chosen by Vertical.
			AllEntries[ElapsedMs] = new TPointF(AllEntries[ElapsedMs-1].X + ResetUserState * (1 - Vertical), AllEntries[ElapsedMs-1].Y + CanEvaluateHostname * Vertical);
			// The second inner point is offset from the end along the other axis.
			AllEntries[ElapsedMs+1] = new TPointF(AllEntries[ElapsedMs+2].X + ResetUserState * Vertical, AllEntries[ElapsedMs+2].Y + CanEvaluateHostname * (1 - Vertical));
		}

		/// <summary>
		/// Builds a closed 13-point ellipse inside the box whose top-left corner is
		/// (ExtendWithNulls, QueryDataExCache) and whose radii are IEnumElements and
		/// ReadSelectDataEx. The outline is a start point at the top center followed by four
		/// TestMonth quarters. On a y-down canvas it runs right, down, left and back up, so slot 12
		/// returns to slot 0. For example, a box at (0,0) with radii 10 and 5 starts at (10,0) and
		/// passes (20,5), (10,10) and (0,5).
		/// </summary>
		private static TPointF[] LogOnAsync(double ExtendWithNulls, double QueryDataExCache, double IEnumElements, double ReadSelectDataEx)
		{
			TPointF[] AppErrorMessage = new TPointF[13];

			AppErrorMessage[0] = new TPointF(ExtendWithNulls + IEnumElements, QueryDataExCache);  //start point

			//Circle Top right
			TestMonth(AppErrorMessage, 1, IEnumElements, ReadSelectDataEx, 1);

			//circle Bottom right.
			TestMonth(AppErrorMessage, 4, IEnumElements, ReadSelectDataEx, 2);

			//circle bottom left.
			TestMonth(AppErrorMessage, 7, IEnumElements, ReadSelectDataEx, 3);

			//circle top left
			TestMonth(AppErrorMessage, 10, IEnumElements, ReadSelectDataEx, 0);

			// Callers get a fresh array each time, so they may mirror or transform it freely.
			return AppErrorMessage;
		}

		/// <summary>
		/// Appends one three-point group for a straight run: the current last point, the new point,
		/// and the new point again. The group fits the same layout TestMonth writes, with its inner
		/// points sitting on the run's ends. An empty list throws ArgumentOutOfRangeException,
		/// because the first Add reads index -1.
		/// </summary>
		private static void BubbleClicked(List<TPointF> BrakeRequested, double UserFieldIndex, double MyPoint)
		{
			BrakeRequested.Add(BrakeRequested[BrakeRequested.Count - 1]); BrakeRequested.Add(new TPointF(UserFieldIndex, MyPoint)); BrakeRequested.Add(BrakeRequested[BrakeRequested.Count - 1]);
		}

		/// <summary>
		/// Rounded corner with equal radii on both axes.
		/// </summary>
		private static void InsertMany(List<TPointF> KnowsAs, double DataDef2, double FitMode, double AttName, int Corner)
		{
			ScrollToEnd(KnowsAs, DataDef2, FitMode, AttName, AttName, Corner);
		}

		/// <summary>
		/// Appends the straight run up to the start of a rounded corner, then the corner's quarter
		/// arc. The run stops short of (FetchSizeID, ImportAs) by the radius. Corner 1 pulls x back
		/// by IsUINT32, corner 2 pulls y back by SurfTemperature, corner 3 pushes x forward, and
		/// corner 0 pushes y forward. For example, corner 1 at (100,0) with radius 10 adds a run to
		/// (90,0) and then an arc ending at (100,10).
		/// </summary>
		private static void ScrollToEnd(List<TPointF> SureBinding, double FetchSizeID, double ImportAs, double IsUINT32, double SurfTemperature, int ProjectDll)
		{
			int IOPI_COAp;
			// The two switches turn the corner number into the signs of the x and y pull-back.
			// Each corner moves only one axis.
			switch(ProjectDll)
			{
				case 3: IOPI_COAp = 1; break;
				case 1: IOPI_COAp = -1; break;
				default: IOPI_COAp = 0; break;
			}
			int UnicodeUnixPort;
			switch(ProjectDll)
			{
				case 2: UnicodeUnixPort = -1; break;
				case 0: UnicodeUnixPort = 1; break;
				default: UnicodeUnixPort = 0; break;
			}

			// With a zero radius the offsets vanish, and the run goes straight to the corner
			// point.
			BubbleClicked(SureBinding, FetchSizeID + IOPI_COAp * IsUINT32, ImportAs + UnicodeUnixPort * SurfTemperature);
			// The arc is added only when both radii are positive, so square corners keep exactly
			// one group.
			if (IsUINT32 > 0 && SurfTemperature > 0)
			{
				// A scratch array lets TestMonth read the current last point from slot 0. Only
				// slots 1 to 3 are copied back, so that point is not added twice.
				TPointF[] Arc = new TPointF[4];
				Arc[0] = SureBinding[SureBinding.Count - 1];
				TestMonth(Arc, 1, IsUINT32, SurfTemperature, ProjectDll);
				for (int i = 1; i < Arc.Length; i++) SureBinding.Add(Arc[i]);
			}
		}

		/// <summary>
		/// Rounded edge with equal radii on both axes.
		/// </summary>
		private static void GetSchemaTable(TPointF[] Points, int Index, double Radius, int Corner, double Dx, double Dy)
		{
			IdsAre(Points, Index, Radius, Radius, Corner, Dx, Dy);
		}

		/// <summary>
		/// Writes six points starting at Index. First comes a straight run of length (Dx, Dy) from
		/// the point at Index-1, in BubbleClicked's three-point layout. Then comes the quarter arc
		/// for Corner through TestMonth. The array must already hold slot Index-1 and have room up
		/// to Index+5. Four calls after a start point fill 1 + 4*6 = 25 slots, which is the size
		/// the rounded-rectangle builders allocate.
		/// </summary>
		private static void IdsAre(TPointF[] Points, int Index, double RadiusX, double RadiusY, int Corner, double Dx, double Dy)
		{
			// The run's first inner point repeats its start.
			Points[Index] = Points[Index - 1];
			// The run ends at the start plus (Dx, Dy). A zero offset gives a run of zero length,
			// as for the vertical sides in CountDown.
			Points[Index + 1] = new TPointF(Points[Index - 1].X + Dx, Points[Index - 1].Y + Dy);
			Points[Index + 2] = Points[Index + 1];
			// The arc continues from slot Index+2, the end of the run.
			TestMonth(Points, Index + 3, RadiusX, RadiusY, Corner);
		}

		/// <summary>
		/// Rounded rectangle. adjustValue (default 3424) is divided by 10800 to give the corner
		/// radius as a fraction of half the shorter side.
		/// </summary>
		internal TUIRectangle ValidateCookie()
		{
			// For example, the default gives 3424/10800 ≈ 0.317, so a 100x60 shape gets a radius
			// of 30*0.317 ≈ 9.5.
			double NewModule = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;

			using (TUIBrush CompiledModule = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					// The brush and pen are disposed after GoHome returns, and its text rectangle
					// is passed through unchanged.
					return GoHome(CallFilters, BasicName, GetNameButton, NewModule, CompiledModule, ConvertToTable);
				}
			}
		}

		/// <summary>
		/// Builds and draws a 25-point rounded rectangle with ErrorLog as the radius ratio. The
		/// outline starts on the top edge just right of the top-left radius and walks right, down,
		/// left and up, with each straight edge followed by the next corner. The returned text
		/// rectangle is inset by a third of the radius on every side. Pen and brush come in as
		/// parameters, so the caller owns them.
		/// </summary>
		public static TUIRectangle GoHome(IconBarManager ScalesItem, TUIRectangle ElapsedMemStart, TClippingStyle ConvertSettings, double ErrorLog, TUIBrush WriteLog, TUIPen BakPort)
		{
			// The radius is half the shorter side times the ratio. For example, a 100x40 rectangle
			// with ratio 0.1 gets radius 2.
			double WhilteToConfig = Math.Min(ElapsedMemStart.Width, ElapsedMemStart.Height) / 2 * ErrorLog;
			TPointF[] HistoricSamples = new TPointF[25];
			HistoricSamples[0] = new TPointF(ElapsedMemStart.X + WhilteToConfig, ElapsedMemStart.Y);

			// Each call fills six slots, with slots 1, 7, 13 and 19 beginning the top, right,
			// bottom and left edges. The edge lengths are Width or Height minus twice the radius,
			// and the corner numbers 1, 2, 3 and 0 follow TestMonth's quadrant order for a
			// clockwise walk.
			GetSchemaTable(HistoricSamples, 1, WhilteToConfig, 1, ElapsedMemStart.Width - 2 * WhilteToConfig, 0);
			GetSchemaTable(HistoricSamples, 7, WhilteToConfig, 2, 0, ElapsedMemStart.Height - 2 * WhilteToConfig);
			GetSchemaTable(HistoricSamples, 13, WhilteToConfig, 3, -(ElapsedMemStart.Width - 2 * WhilteToConfig), 0);
			GetSchemaTable(HistoricSamples, 19, WhilteToConfig, 0, 0, -(ElapsedMemStart.Height - 2 * WhilteToConfig));

			// MaskAvg receives the start-plus-triples list built above.
			ScalesItem.MaskAvg(BakPort, WriteLog, HistoricSamples, ConvertSettings);

			// For example, radius 9 insets the text by 3 on each side.
			return new TUIRectangle(ElapsedMemStart.X + WhilteToConfig / 3, ElapsedMemStart.Y + WhilteToConfig / 3, ElapsedMemStart.Width - WhilteToConfig * 2 / 3, ElapsedMemStart.Height - WhilteToConfig * 2 / 3);
		}
	
		/// <summary>
		/// Triangle with its flat side on the lower edge.
		/// </summary>
		internal void DisableAsync(double YVals)
		{
			CreateDB(YVals, false);
		}

		/// <summary>
		/// Draws a three-point outline. The first point sits DefLogStart in from the starting x
		/// edge, on one horizontal edge. The other two are the two corners of the opposite
		/// horizontal edge. FlipH swaps the x edges and negates the offset. FlipV XOR BufferOffset
		/// swaps the horizontal edges, so BufferOffset true draws the same shape upside down. For
		/// example, with BasicName (0,0)-(100,50), DefLogStart 30 and no flips, the points are
		/// (30,0), (0,50) and (100,50).
		/// </summary>
		internal void CreateDB(double DefLogStart, bool BufferOffset)
		{
			TPointF[] daErrorLog = new TPointF[3];
			// PgeCode is the edge the offset is measured from, and TopCodes is the far corner's x.
			double PgeCode = RequestTraces.FlipH ?  BasicName.Right : BasicName.Left;
			double TopCodes = RequestTraces.FlipH ?  BasicName.Left : BasicName.Right;
			// The XOR means a vertical flip and BufferOffset cancel each other.
			double BottomSymbolTable = ((RequestTraces.FlipV ^ BufferOffset) ?  BasicName.Bottom : BasicName.Top);
			double TopSymbolTable = ((RequestTraces.FlipV ^ BufferOffset)  ? BasicName.Top : BasicName.Bottom);
			// Under FlipH the offset is measured leftward from the right edge, so the apex mirrors
			// too.
			double Po1 = RequestTraces.FlipH ? -DefLogStart : DefLogStart;
  
			// The apex. The next two points share the opposite edge, which makes a triangle.
			daErrorLog[0] = new TPointF(PgeCode + Po1, BottomSymbolTable);
			daErrorLog[1] = new TPointF(PgeCode, TopSymbolTable);
			daErrorLog[2] = new TPointF(TopCodes, TopSymbolTable);

			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					// One polygon call draws the fill and the outline under the current clipping
					// style.
					CallFilters.ForAccessToken(ConvertToTable, OldPersona, daErrorLog, GetNameButton);
				}
			}
		}

		/// <summary>
		/// Triangle whose apex sits at adjustValue/21600 of the width, half by default. For
		/// example, adjust 5400 on a 100-wide shape puts the apex 25 from the left.
		/// </summary>
		internal TUIRectangle Process32Next()
		{
			// The default 10800 gives Adjust = 0.5, a centered apex.
			double Adjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double MewClick = BasicName.Width * Adjust;

			// DisableAsync draws the triangle. The rest of the method only computes the text
			// rectangle.
			DisableAsync(MewClick);

			// The text rectangle has a fixed size relative to the shape and slides by (Adjust -
			// 0.5)*Width/2, so it follows the apex. With the default Adjust of 0.5 the slide is
			// zero.
			TUIRectangle HasOpacity = new TUIRectangle(BasicName.Left + (Adjust - 0.5) * BasicName.Width / 2 + BasicName.Width / 3.65, BasicName.Top + BasicName.Height / 2, BasicName.Width * 0.452054794520548, BasicName.Height / 3.0);
			TopicSettings.TryProcess(ref HasOpacity, BasicName, RequestTraces);
			return HasOpacity;
		}
        
		/// <summary>
		/// Triangle with a zero apex offset, so the apex sits directly above the left corner of the
		/// base and the right angle is at that corner.
		/// </summary>
		internal TUIRectangle BindTake()
		{
			DisableAsync(0);

			// The text box sits in the lower-left part of the triangle, where it is widest.
			TUIRectangle AsUnicodeValue2 = new TUIRectangle(BasicName.Left + BasicName.Width / 8, BasicName.Top + BasicName.Height * 0.58, BasicName.Width * 0.45, BasicName.Height * 0.325);
			TopicSettings.TryProcess(ref AsUnicodeValue2, BasicName, RequestTraces);
			return AsUnicodeValue2;
		}

		/// <summary>
		/// Ellipse filling the rectangle.
		/// </summary>
		internal TUIRectangle OptimizePng()
		{
			double MBToStr = BasicName.Width / 2;
			double SpecialParamTest = BasicName.Height / 2;

			// Half of Width and Height are the radii, and BasicName's corner is the box origin.
			TPointF[] HistoricSamples = LogOnAsync(BasicName.X, BasicName.Y, MBToStr, SpecialParamTest);

			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}

			// The text box is inset by a third of each radius.
			return new TUIRectangle(BasicName.X + MBToStr / 3, BasicName.Y + SpecialParamTest / 3, BasicName.Width - 2 * MBToStr / 3, BasicName.Height - 2 * SpecialParamTest / 3);
		}

		/// <summary>
		/// Same mapping as GetIndex, used for arrowhead lengths.
		/// </summary>
		private static double InsertAsLeft(long ArrowLength)
		{
			return GetIndex(ArrowLength);
		}

		/// <summary>
		/// Maps an arrowhead size option to a multiplier: 0 gives 1.8, 2 gives 4.2, and every other
		/// value, including the default 1, gives 2.8. MyEquals uses it for both the length and the
		/// width of a head.
		/// </summary>
		private static double GetIndex(long ArrowSize)
		{
			double Result = 2.8;
			if (ArrowSize == 0) Result = 1.8;
			else if (ArrowSize == 2) Result = 4.2;
			return Result;
		}

		/// <summary>
		/// Arrowheads for a straight line. The start head is oriented from (X2, Y2) toward its tip
		/// at (X1, Y1), and the end head from (X1, Y1) toward its tip at (X2, Y2).
		/// </summary>
		internal static void PrependNode(IconBarManager Canvas, TUIPen Pen, TShapeProperties ShProp, double X1, double Y1, double X2, double Y2, TClippingStyle Clipping)
		{
			FromStringTest(Canvas, Pen, ShProp, X1, Y1, X2, Y2, X2, Y2, X1, Y1, Clipping);
		}

		/// <summary>
		/// Arrowheads for a point list. Each head's direction is taken from the nearest point that
		/// differs from its endpoint, because the three-point layout repeats points and a repeated
		/// point would give a zero-length direction. For example, the points A, A, A, B give First
		/// = 3, so the start head is oriented from B toward A. Lists with fewer than two points get
		/// no heads.
		/// </summary>
		internal static void AppendRecordTo(IconBarManager Canvas, TUIPen Pen, TShapeProperties ShProp, TPointF[] Points, TClippingStyle Clipping)
		{
			int Count = Points.Length;
			// One point has no direction, so nothing is drawn.
			if (Count < 2) return;

			// The scan stops at Count-1 even if every point equals the first. A fully degenerate
			// list then yields a zero direction, which MyEquals handles.
			int First = 1;
			while (First < Count - 1 && Points[First] == Points[0]) First++;

			// The scan from the end stops at index 0 for the same reason.
			int Last = Count - 1;
			while (Last > 0 && Points[Last] == Points[Count - 1]) Last--;

			// The end head is oriented from Points[Last] to the final point, and the start head
			// from Points[First] to the first point.
			FromStringTest(Canvas, Pen, ShProp, Points[Last].X, Points[Last].Y, Points[Count - 1].X, Points[Count - 1].Y, Points[First].X, Points[First].Y, Points[0].X, Points[0].Y, Clipping);
		}

		/// <summary>
		/// Reads the start and end arrowhead options from the shape properties and draws each
		/// non-zero style through MyEquals. Length and width options default to 1, which GetIndex
		/// maps to 2.8. The end head is drawn after the start head.
		/// </summary>
		internal static void FromStringTest(IconBarManager Canvas, TUIPen Pen, TShapeProperties ShProp, double EndFromX, double EndFromY, double EndToX, double EndToY, double StartFromX, double StartFromY, double StartToX, double StartToY, TClippingStyle Clipping)
		{
			TArrowStyle Arrow = (TArrowStyle)ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (Arrow != 0)
			{
				double ArrowLength = InsertAsLeft(ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
				double ArrowWidth = GetIndex(ShProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
				// The tip is the second point pair, StartTo, so the start head lands on the line's
				// first point.
				MyEquals(Canvas, Pen, StartFromX, StartFromY, StartToX, StartToY, Arrow, ArrowLength, ArrowWidth, Clipping);
			}

			Arrow = (TArrowStyle)ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if (Arrow != 0)
			{
				double ArrowLength = InsertAsLeft(ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
				double ArrowWidth = GetIndex(ShProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
				MyEquals(Canvas, Pen, EndFromX, EndFromY, EndToX, EndToY, Arrow, ArrowLength, ArrowWidth, Clipping);
			}
		}

		/// <summary>
		/// Line across the rectangle's diagonal. The flips swap which corner is the start and which
		/// is the end, so arrowheads follow the flipped direction. The line itself is drawn only
		/// without clipping, but the arrowheads go through PrependNode with the clipping style. The
		/// full rectangle is returned as the text area.
		/// </summary>
		internal TUIRectangle Verify()
		{
			// Without flips the line runs from top-left to bottom-right.
			double X1 = RequestTraces.FlipH ? BasicName.Right : BasicName.Left;
			double X2 = RequestTraces.FlipH ? BasicName.Left : BasicName.Right;
			double Y1 = RequestTraces.FlipV ? BasicName.Bottom : BasicName.Top;
			double Y2 = RequestTraces.FlipV ? BasicName.Top : BasicName.Bottom;

			using (TUIPen Pen = ReadNDigits())
			{
				if (GetNameButton == TClippingStyle.None) CallFilters.GetReadPoint(Pen, X1, Y1, X2, Y2);
				// Arrowheads are drawn after the line so they cover its ends.
				PrependNode(CallFilters, Pen, RequestTraces, X1, Y1, X2, Y2, GetNameButton);
			}
			return BasicName;
		}

		/// <summary>
		/// Diamond through the midpoints of the four edges. The text box is the central half of the
		/// rectangle.
		/// </summary>
		internal TUIRectangle IsKnownType()
		{
			TPointF[] Points = new TPointF[4];
			Points[0] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right, BasicName.Top + BasicName.Height / 2);
			Points[2] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Bottom);
			Points[3] = new TPointF(BasicName.Left, BasicName.Top + BasicName.Height / 2);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// The text box covers the middle quarter of the area: half of each dimension,
			// centered.
			TUIRectangle Result = new TUIRectangle(BasicName.Left + BasicName.Width / 4, BasicName.Top + BasicName.Height / 4, BasicName.Width / 2, BasicName.Height / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Parallelogram. The top edge is shifted right by Offset and the bottom edge left by the
		/// same amount. For example, DefaultAdjust 5400 on width 100 gives Offset 25, so the top
		/// runs from 25 to 100 and the bottom from 0 to 75. The text box is the band between the
		/// two slanted sides.
		/// </summary>
		internal TUIRectangle CheckModifiers(long DefaultAdjust)
		{
			// The option is read as a signed value, so a negative adjust slants the sides the
			// other way.
			double Offset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdjust) * BasicName.Width / 21600.0;
			TPointF[] Points = new TPointF[4];
			Points[0] = new TPointF(BasicName.Left + Offset, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right - Offset, BasicName.Bottom);
			Points[3] = new TPointF(BasicName.Left, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Offset, BasicName.Top, BasicName.Width - 2 * Offset, BasicName.Height);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Trapezoid whose top edge spans the full width and whose bottom edge is inset by Offset
		/// on both sides. When Inverted is set, the points also go through TopicSettings.HttpUrl
		/// after StopStopwatch.
		/// </summary>
		internal TUIRectangle RunBottles(long DefaultAdjust, bool Inverted)
		{
			// Same adjust-to-offset scaling as CheckModifiers: value times width over 21600.
			double Offset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdjust) * BasicName.Width / 21600.0;
			TPointF[] Points = new TPointF[4];
			Points[0] = new TPointF(BasicName.Left, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right - Offset, BasicName.Bottom);
			Points[3] = new TPointF(BasicName.Left + Offset, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);
			// HttpUrl runs only for the inverted variant, after StopStopwatch.
			if (Inverted) TopicSettings.HttpUrl(ref Points, BasicName);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Offset, BasicName.Top, BasicName.Width - 2 * Offset, BasicName.Height);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Octagon whose corners are cut by Offset on both axes. Offset is measured on the shorter
		/// side, so the cuts stay square on a long rectangle.
		/// </summary>
		internal TUIRectangle UpdateKey()
		{
			double MinSide = Math.Min(BasicName.Width, BasicName.Height);
			// For example, the default 6171 on a shorter side of 100 gives about 28.6.
			double Offset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * MinSide / 21600.0;
			TPointF[] Points = new TPointF[8];
			Points[0] = new TPointF(BasicName.Left + Offset, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right - Offset, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right, BasicName.Top + Offset);
			Points[3] = new TPointF(BasicName.Right, BasicName.Bottom - Offset);
			Points[4] = new TPointF(BasicName.Right - Offset, BasicName.Bottom);
			Points[5] = new TPointF(BasicName.Left + Offset, BasicName.Bottom);
			Points[6] = new TPointF(BasicName.Left, BasicName.Bottom - Offset);
			Points[7] = new TPointF(BasicName.Left, BasicName.Top + Offset);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Offset / 2, BasicName.Top + Offset / 2, BasicName.Width - Offset, BasicName.Height - Offset);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Hexagon with points at mid-height on the left and right edges and the top and bottom
		/// edges inset by Offset.
		/// </summary>
		internal TUIRectangle Previous(long DefaultAdjust)
		{
			// For example, adjust 5400 on width 80 insets each end of the top and bottom edges by
			// 20.
			double Offset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdjust) * BasicName.Width / 21600.0;
			TPointF[] Points = new TPointF[6];
			Points[0] = new TPointF(BasicName.Left + Offset, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right - Offset, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right, BasicName.Top + BasicName.Height / 2);
			Points[3] = new TPointF(BasicName.Right - Offset, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left + Offset, BasicName.Bottom);
			Points[5] = new TPointF(BasicName.Left, BasicName.Top + BasicName.Height / 2);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Offset / 2, BasicName.Top + Offset / 2, BasicName.Width - Offset, BasicName.Height - Offset);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Pentagon with its apex at the top center, side points at 3/8 of the height and a base
		/// inset by 6/31 of the width at each end. The text box starts at the side inset and two
		/// thirds of the way down to the side points.
		/// </summary>
		internal TUIRectangle QueueResize()
		{
			// SideY and BottomInset are fixed fractions and are not read from shape options.
			double SideY = BasicName.Height * 3 / 8;
			double BottomInset = BasicName.Width * 6 / 31;
			TPointF[] Points = new TPointF[5];
			Points[0] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right, BasicName.Top + SideY);
			Points[2] = new TPointF(BasicName.Right - BottomInset, BasicName.Bottom);
			Points[3] = new TPointF(BasicName.Left + BottomInset, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left, BasicName.Top + SideY);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + BottomInset, BasicName.Top + SideY * 2 / 3, BasicName.Width - 2 * BottomInset, BasicName.Height - SideY * 2 / 3);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Twelve-point cross made by cutting an Offset square out of each corner. The text box is
		/// the central rectangle inside the four notches.
		/// </summary>
		internal TUIRectangle InSearch2()
		{
			double MinSide = Math.Min(BasicName.Width, BasicName.Height);
			// For example, the default 5400 is a quarter of the shorter side, so 40 on a 160x200
			// shape.
			double Offset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * MinSide / 21600.0;
			TPointF[] Points = new TPointF[12];
			Points[0] = new TPointF(BasicName.Left + Offset, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right - Offset, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right - Offset, BasicName.Top + Offset);
			Points[3] = new TPointF(BasicName.Right, BasicName.Top + Offset);
			Points[4] = new TPointF(BasicName.Right, BasicName.Bottom - Offset);
			Points[5] = new TPointF(BasicName.Right - Offset, BasicName.Bottom - Offset);
			Points[6] = new TPointF(BasicName.Right - Offset, BasicName.Bottom);
			Points[7] = new TPointF(BasicName.Left + Offset, BasicName.Bottom);
			Points[8] = new TPointF(BasicName.Left + Offset, BasicName.Bottom - Offset);
			Points[9] = new TPointF(BasicName.Left, BasicName.Bottom - Offset);
			Points[10] = new TPointF(BasicName.Left, BasicName.Top + Offset);
			Points[11] = new TPointF(BasicName.Left + Offset, BasicName.Top + Offset);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Offset, BasicName.Top + Offset, BasicName.Width - 2 * Offset, BasicName.Height - 2 * Offset);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Cylinder drawn as two curves. Body is the full outline: up the left side, over the top
		/// half-ellipse, down the right side, and round the bottom. Lid is the lower half of the
		/// top ellipse, drawn over Body with the pen only. Lid is drawn only when SendEof returns
		/// true for whether a brush exists.
		/// </summary>
		internal TUIRectangle TestTwoInts()
		{
			// TopHeight is the height of the top ellipse. For example, the default 5400 on height
			// 200 gives 50, so each cap's vertical radius is 25.
			double TopHeight = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * BasicName.Height / 21600.0;
			TPointF[] Body = new TPointF[19];
			// Body starts on the left edge where the bottom ellipse meets the side.
			Body[0] = new TPointF(BasicName.X, BasicName.Bottom - TopHeight / 2);
			IdsAre(Body, 1, BasicName.Width / 2, TopHeight / 2, 0, 0, -(BasicName.Height - TopHeight));
			TestMonth(Body, 7, BasicName.Width / 2, TopHeight / 2, 1);
			IdsAre(Body, 10, BasicName.Width / 2, TopHeight / 2, 2, 0, BasicName.Height - TopHeight);
			TestMonth(Body, 16, BasicName.Width / 2, TopHeight / 2, 3);
			TopicSettings.StopStopwatch(ref Body, BasicName, RequestTraces);

			// Lid starts at the right end of the top ellipse and runs two quarters, left-down then
			// left-up, which traces its lower half.
			TPointF[] Lid = new TPointF[7];
			Lid[0] = new TPointF(BasicName.Right, BasicName.Top + TopHeight / 2);
			TestMonth(Lid, 1, BasicName.Width / 2, TopHeight / 2, 2);
			TestMonth(Lid, 4, BasicName.Width / 2, TopHeight / 2, 3);
			TopicSettings.StopStopwatch(ref Lid, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Body, GetNameButton);
					// Lid is an open curve, so it is drawn without a brush.
					if (SendEof(Brush != null)) CallFilters.MaskAvg(Pen, null, Lid, GetNameButton);
				}
			}

			// The text box starts below the top cap and stops above the bottom cap's lower half.
			TUIRectangle Result = new TUIRectangle(BasicName.Left, BasicName.Top + TopHeight, BasicName.Width, BasicName.Height - TopHeight * 3 / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Shades one color channel and clamps the result to 0..255. Any Shade value other than 2,
		/// 1, -1 and -2 keeps the channel unchanged. With 100 as input: shade 2 gives round(101.49
		/// + 60.47) = 162, shade 1 gives ceil(100 + 50 - 20) = 130, shade -1 gives round(80.42) =
		/// 80, and shade -2 gives round(59.88) = 60.
		/// </summary>
		internal static int DeleteAllAsync(int ColorComponent, int Shade)
		{
			// Defaults to the input, so unknown shades pass through.
			int Result = ColorComponent;
			switch (Shade)
			{
				case 2: Result = (int)Math.Round(101.49 + ColorComponent * 0.6047); break;
				case 1: Result = (int)Math.Ceiling(ColorComponent + 50 - ColorComponent / 5.0); break;
				case -1: Result = (int)Math.Round(0.1113 + ColorComponent * 0.8031); break;
				case -2: Result = (int)Math.Round(-0.1184 + ColorComponent * 0.6); break;
			}

			// Shade 2 on 255 gives about 255.7, which rounds to 256 and is clamped here.
			if (Result > 255) return 255;
			if (Result < 0) return 0;
			return Result;
		}

		/// <summary>
		/// Calls WriteCache with one fixed Company value as GradientKind instead of
		/// PrepareRecord.CaretOpacity, so shading depends only on that fixed value and the brush
		/// type.
		/// </summary>
		private static TUIBrush ExecuteAction(TUIBrush Brush, ref TUIBrush NewBrush, int Shade)
		{
			return WriteCache(Brush, ref NewBrush, Shade, Company.PicasaWeb);
		}

		/// <summary>
		/// Returns the brush for a shaded face. When GradientKind is zero and the brush is solid,
		/// it creates a new solid brush with each RGB channel passed through DeleteAllAsync and
		/// alpha kept, stores it in NewBrush and returns it. Otherwise it returns the original
		/// brush, which may be null, and leaves NewBrush as passed. Callers dispose only NewBrush,
		/// in a finally, never the returned value.
		/// </summary>
		private static TUIBrush WriteCache(TUIBrush Brush, ref TUIBrush NewBrush, int Shade, Company GradientKind)
		{
			// A non-zero kind skips shading, so every face uses the same brush.
			if (GradientKind != 0) return Brush;
			TUISolidBrush SolidBrush = Brush as TUISolidBrush;
			if (SolidBrush != null)
			{
				TUIColor Color = SolidBrush.Color;
				// A new brush is created, so the caller's brush is never changed.
				NewBrush = TUISolidBrush.Create(TUIColor.FromArgb(Color.A, DeleteAllAsync(Color.R, Shade), DeleteAllAsync(Color.G, Shade), DeleteAllAsync(Color.B, Shade)));
				return NewBrush;
			}
			return Brush;
		}

		/// <summary>
		/// Box drawn as three faces: a front rectangle, a top face slanting back by Depth, and a
		/// right side face. The top face is shaded with 1 and the side with -1 through WriteCache.
		/// The text box is the front face.
		/// </summary>
		internal TUIRectangle DrawBackground()
		{
			double MinSide = Math.Min(BasicName.Width, BasicName.Height);
			// For example, the default 5400 on a shorter side of 80 gives Depth 20.
			double Depth = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * MinSide / 21600.0;

			// The front face loses Depth at the top and right, where the other faces sit.
			TPointF[] Front = new TPointF[4];
			Front[0] = new TPointF(BasicName.Left, BasicName.Top + Depth);
			Front[1] = new TPointF(BasicName.Right - Depth, BasicName.Top + Depth);
			Front[2] = new TPointF(BasicName.Right - Depth, BasicName.Bottom);
			Front[3] = new TPointF(BasicName.Left, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref Front, BasicName, RequestTraces);

			// The top face joins the front's top edge to the back edge, which is shifted right by
			// Depth.
			TPointF[] TopFace = new TPointF[4];
			TopFace[0] = new TPointF(BasicName.Left, BasicName.Top + Depth);
			TopFace[1] = new TPointF(BasicName.Right - Depth, BasicName.Top + Depth);
			TopFace[2] = new TPointF(BasicName.Right, BasicName.Top);
			TopFace[3] = new TPointF(BasicName.Left + Depth, BasicName.Top);
			TopicSettings.StopStopwatch(ref TopFace, BasicName, RequestTraces);

			// The side face joins the front's right edge to the back-right edge, shifted up by
			// Depth.
			TPointF[] SideFace = new TPointF[4];
			SideFace[0] = new TPointF(BasicName.Right - Depth, BasicName.Top + Depth);
			SideFace[1] = new TPointF(BasicName.Right, BasicName.Top);
			SideFace[2] = new TPointF(BasicName.Right, BasicName.Bottom - Depth);
			SideFace[3] = new TPointF(BasicName.Right - Depth, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref SideFace, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Front, GetNameButton);

					// LightBrush starts null, so the finally disposes it only if WriteCache
					// created one.
					TUIBrush LightBrush = null;
					try
					{
						// PrepareRecord.CaretOpacity is passed as the gradient kind, so a non-zero
						// value draws all faces with the plain brush.
						TUIBrush TopBrush = WriteCache(Brush, ref LightBrush, 1, PrepareRecord.CaretOpacity);
						CallFilters.ForAccessToken(Pen, TopBrush, TopFace, GetNameButton);
					}
					finally
					{
						if (LightBrush != null) LightBrush.Dispose();
					}

					TUIBrush DarkBrush = null;
					try
					{
						// Same pattern with shade -1 for the side face.
						TUIBrush SideBrush = WriteCache(Brush, ref DarkBrush, -1, PrepareRecord.CaretOpacity);
						CallFilters.ForAccessToken(Pen, SideBrush, SideFace, GetNameButton);
					}
					finally
					{
						if (DarkBrush != null) DarkBrush.Dispose();
					}
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left, BasicName.Top + Depth, BasicName.Width - Depth, BasicName.Height - Depth);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Beveled rectangle. When PrepareRecord.CaretOpacity is zero, the center and four sloped
		/// borders are drawn as separate polygons with shades 1 for the top, -2 for the right, -1
		/// for the bottom and 2 for the left. Top and right shading use CaretOpacity as the
		/// gradient kind, while bottom and left go through ExecuteAction's fixed value. With a
		/// non-zero CaretOpacity, the whole rectangle is drawn once with the plain brush. In both
		/// cases the text box is the inner face.
		/// </summary>
		internal TUIRectangle MakeUsingScope()
		{
			double MinSide = Math.Min(BasicName.Width, BasicName.Height);
			// For example, the default 2700 is an eighth of the shorter side, so 10 on an 80x120
			// shape.
			double Bevel = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * MinSide / 21600.0;

			// The bevel points are built only in this branch because the other branch does not use
			// them.
			if (PrepareRecord.CaretOpacity == 0)
			{
				TPointF[] Center = new TPointF[4];
				Center[0] = new TPointF(BasicName.Left + Bevel, BasicName.Top + Bevel);
				Center[1] = new TPointF(BasicName.Right - Bevel, BasicName.Top + Bevel);
				Center[2] = new TPointF(BasicName.Right - Bevel, BasicName.Bottom - Bevel);
				Center[3] = new TPointF(BasicName.Left + Bevel, BasicName.Bottom - Bevel);
				TopicSettings.StopStopwatch(ref Center, BasicName, RequestTraces);

				TPointF[] TopSide = new TPointF[4];
				TopSide[0] = new TPointF(BasicName.Left, BasicName.Top);
				TopSide[1] = new TPointF(BasicName.Right, BasicName.Top);
				TopSide[2] = new TPointF(BasicName.Right - Bevel, BasicName.Top + Bevel);
				TopSide[3] = new TPointF(BasicName.Left + Bevel, BasicName.Top + Bevel);
				TopicSettings.StopStopwatch(ref TopSide, BasicName, RequestTraces);

				TPointF[] RightSide = new TPointF[4];
				RightSide[0] = new TPointF(BasicName.Right, BasicName.Top);
				RightSide[1] = new TPointF(BasicName.Right, BasicName.Bottom);
				RightSide[2] = new TPointF(BasicName.Right - Bevel, BasicName.Bottom - Bevel);
				RightSide[3] = new TPointF(BasicName.Right - Bevel, BasicName.Top + Bevel);
				TopicSettings.StopStopwatch(ref RightSide, BasicName, RequestTraces);

				TPointF[] BottomSide = new TPointF[4];
				BottomSide[0] = new TPointF(BasicName.Right, BasicName.Bottom);
				BottomSide[1] = new TPointF(BasicName.Left, BasicName.Bottom);
				BottomSide[2] = new TPointF(BasicName.Left + Bevel, BasicName.Bottom - Bevel);
				BottomSide[3] = new TPointF(BasicName.Right - Bevel, BasicName.Bottom - Bevel);
				TopicSettings.StopStopwatch(ref BottomSide, BasicName, RequestTraces);

				TPointF[] LeftSide = new TPointF[4];
				LeftSide[0] = new TPointF(BasicName.Left, BasicName.Bottom);
				LeftSide[1] = new TPointF(BasicName.Left, BasicName.Top);
				LeftSide[2] = new TPointF(BasicName.Left + Bevel, BasicName.Top + Bevel);
				LeftSide[3] = new TPointF(BasicName.Left + Bevel, BasicName.Bottom - Bevel);
				TopicSettings.StopStopwatch(ref LeftSide, BasicName, RequestTraces);

				using (TUIBrush Brush = StructComplex())
				{
					using (TUIPen Pen = ReadNDigits())
					{
						// The inner face is drawn first with the unshaded brush, and each border
						// is drawn after it.
						CallFilters.ForAccessToken(Pen, Brush, Center, GetNameButton);

						TUIBrush TopBrush = null;
						try
						{
							TUIBrush ShadedBrush = WriteCache(Brush, ref TopBrush, 1, PrepareRecord.CaretOpacity);
							CallFilters.ForAccessToken(Pen, ShadedBrush, TopSide, GetNameButton);
						}
						finally
						{
							if (TopBrush != null) TopBrush.Dispose();
						}

						TUIBrush RightBrush = null;
						try
						{
							TUIBrush ShadedBrush = WriteCache(Brush, ref RightBrush, -2, PrepareRecord.CaretOpacity);
							CallFilters.ForAccessToken(Pen, ShadedBrush, RightSide, GetNameButton);
						}
						finally
						{
							if (RightBrush != null) RightBrush.Dispose();
						}

						TUIBrush BottomBrush = null;
						try
						{
							// Unlike the top and right borders, bottom and left ignore
							// CaretOpacity and use ExecuteAction's fixed gradient kind.
							TUIBrush ShadedBrush = ExecuteAction(Brush, ref BottomBrush, -1);
							CallFilters.ForAccessToken(Pen, ShadedBrush, BottomSide, GetNameButton);
						}
						finally
						{
							if (BottomBrush != null) BottomBrush.Dispose();
						}

						TUIBrush LeftBrush = null;
						try
						{
							TUIBrush ShadedBrush = ExecuteAction(Brush, ref LeftBrush, 2);
							CallFilters.ForAccessToken(Pen, ShadedBrush, LeftSide, GetNameButton);
						}
						finally
						{
							if (LeftBrush != null) LeftBrush.Dispose();
						}
					}
				}
			}
			else
			{
				// One plain rectangle with no bevel faces. These points are not passed through
				// StopStopwatch.
				TPointF[] Points = new TPointF[4];
				Points[0] = new TPointF(BasicName.Left, BasicName.Top);
				Points[1] = new TPointF(BasicName.Right, BasicName.Top);
				Points[2] = new TPointF(BasicName.Right, BasicName.Bottom);
				Points[3] = new TPointF(BasicName.Left, BasicName.Bottom);
				using (TUIBrush Brush = StructComplex())
				{
					using (TUIPen Pen = ReadNDigits())
					{
						CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
					}
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Bevel, BasicName.Top + Bevel, BasicName.Width - 2 * Bevel, BasicName.Height - 2 * Bevel);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Page with a folded corner. The outline is a pentagon with the bottom-right corner cut by
		/// FoldX and FoldY. The fold is a separate curve drawn with a darker brush, and only when
		/// SendEof returns true for whether a brush exists. The text box stops above the fold.
		/// </summary>
		internal TUIRectangle TestGreenInfo()
		{
			// Ratio is the folded fraction. For example, the default 18900 gives 1 - 0.875 =
			// 0.125, so a 160x80 page folds 20 by 10.
			double Ratio = 1 - RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
			double FoldX = Ratio * BasicName.Width;
			double FoldY = Ratio * BasicName.Height;

			TPointF[] Points = new TPointF[5];
			Points[0] = new TPointF(BasicName.Left, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right, BasicName.Bottom - FoldY);
			Points[3] = new TPointF(BasicName.Right - FoldX, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			// Fold is a start point and two three-point groups. The first group curves from the
			// cut's upper end. The second repeats its points, so it runs straight to the cut's
			// lower end.
			TPointF[] Fold = new TPointF[7];
			Fold[0] = new TPointF(BasicName.Right, BasicName.Bottom - FoldY);
			Fold[1] = new TPointF(BasicName.Right - FoldX * 2 / 4, BasicName.Bottom - FoldY * 3 / 4);
			Fold[2] = new TPointF(BasicName.Right - FoldX * 3 / 4, BasicName.Bottom - FoldY * 7 / 8);
			Fold[3] = new TPointF(BasicName.Right - FoldX * 3 / 4, BasicName.Bottom - FoldY);
			Fold[4] = Fold[3];
			Fold[5] = new TPointF(BasicName.Right - FoldX, BasicName.Bottom);
			Fold[6] = Fold[5];
			TopicSettings.StopStopwatch(ref Fold, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
					// The fold is skipped when there is no fill for it to sit on, as reported by
					// SendEof.
					if (SendEof(Brush != null))
					{
						TUIBrush DarkBrush = null;
						try
						{
							TUIBrush FoldBrush = ExecuteAction(Brush, ref DarkBrush, -1);
							CallFilters.MaskAvg(Pen, FoldBrush, Fold, GetNameButton);
						}
						finally
						{
							if (DarkBrush != null) DarkBrush.Dispose();
						}
					}
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height - FoldY);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Face made of an outer ellipse, two eye ellipses and a mouth curve. The eyes and the
		/// mouth are drawn only when SendEof returns true for whether a brush exists. The eyes use
		/// a darker brush and the mouth uses the pen only. The text box is inset by a third of each
		/// radius and is not passed through TryProcess.
		/// </summary>
		internal TUIRectangle MakeCodedRID()
		{
			// Smile is the mouth's vertical bend. For example, the default 17400 gives (17400 -
			// 16500)/10000 = 0.09 of the height, so 9 on a height of 100. Values below 16500 make
			// it negative.
			double Smile = (RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * BasicName.Height;
			double RadiusX = BasicName.Width / 2;
			double RadiusY = BasicName.Height / 2;
			TPointF[] Face = LogOnAsync(BasicName.X, BasicName.Y, RadiusX, RadiusY);

			// Eye radii are 2/17 of the face radii.
			double EyeRadiusX = RadiusX * 2 / 17;
			double EyeRadiusY = RadiusY * 2 / 17;
			TPointF[] LeftEye = LogOnAsync(BasicName.X + BasicName.Width * 0.2903225806451613, BasicName.Y + BasicName.Height * 0.29411764705882354, EyeRadiusX, EyeRadiusY);
			// The right eye mirrors the left across the vertical center: x' = Left + Right - x.
			TPointF[] RightEye = new TPointF[LeftEye.Length];
			for (int i = 0; i < LeftEye.Length; i++)
			{
				RightEye[i] = new TPointF(BasicName.Left + BasicName.Right - LeftEye[i].X, LeftEye[i].Y);
			}
			TopicSettings.StopStopwatch(ref LeftEye, BasicName, RequestTraces);
			TopicSettings.StopStopwatch(ref RightEye, BasicName, RequestTraces);

			double MouthInset = BasicName.Width / 4;
			// A negative Smile starts the mouth on the left and uses corners 0 then 1, which rise
			// and fall. A positive Smile starts on the right and uses corners 2 then 3, which dip
			// and rise. A zero Smile has a zero bend, so the mouth is a flat line.
			double MouthStart = Smile < 0 ? BasicName.Left + MouthInset : BasicName.Right - MouthInset;
			TPointF[] Mouth = new TPointF[7];
			Mouth[0] = new TPointF(MouthStart, BasicName.Top + BasicName.Height * 3 / 4);
			// For example, Smile 9 on a 100x100 face starts the mouth at (75,75), reaches (50,84)
			// and ends at (25,75).
			int FirstCorner = Smile < 0 ? 0 : 2;
			int SecondCorner = Smile < 0 ? 1 : 3;
			TestMonth(Mouth, 1, BasicName.Width / 2 - MouthInset, Math.Abs(Smile), FirstCorner);
			TestMonth(Mouth, 4, BasicName.Width / 2 - MouthInset, Math.Abs(Smile), SecondCorner);
			// The outermost inner points are moved onto the mouth's two ends. The curve then
			// leaves and enters each end along the line toward the inner points rather than
			// horizontally.
			Mouth[1] = Mouth[0];
			Mouth[Mouth.Length - 2] = Mouth[Mouth.Length - 1];
			TopicSettings.StopStopwatch(ref Mouth, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Face, GetNameButton);
					if (SendEof(Brush != null))
					{
						// The mouth is an open curve, so it gets the pen only.
						CallFilters.MaskAvg(Pen, null, Mouth, GetNameButton);
						TUIBrush DarkBrush = null;
						try
						{
							TUIBrush EyeBrush = ExecuteAction(Brush, ref DarkBrush, -1);
							CallFilters.MaskAvg(Pen, EyeBrush, LeftEye, GetNameButton);
							CallFilters.MaskAvg(Pen, EyeBrush, RightEye, GetNameButton);
						}
						finally
						{
							if (DarkBrush != null) DarkBrush.Dispose();
						}
					}
				}
			}

			return new TUIRectangle(BasicName.X + RadiusX / 3, BasicName.Y + RadiusY / 3, BasicName.Width - 2 * RadiusX / 3, BasicName.Height - 2 * RadiusY / 3);
		}

		/// <summary>
		/// Ring made of an outer ellipse with an inner ellipse cut out. InnerRatio gives the hole's
		/// radius as a fraction of the full size. For example, the default 5400 gives 0.25, so a
		/// 100-wide ring has a hole radius of 25 against an outer radius of 50. The text box is
		/// inset by a third of the outer radii.
		/// </summary>
		internal TUIRectangle SetPoolSize()
		{
			double RadiusX = BasicName.Width / 2;
			double RadiusY = BasicName.Height / 2;
			// The hole is centered by offsetting its box from the center by its own radii.
			double InnerRatio = 0.5 - RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double InnerRadiusX = InnerRatio * BasicName.Width;
			double InnerRadiusY = InnerRatio * BasicName.Height;
			TPointF[] Outer = LogOnAsync(BasicName.X, BasicName.Y, RadiusX, RadiusY);
			TPointF[] Inner = LogOnAsync(BasicName.X + RadiusX - InnerRadiusX, BasicName.Y + RadiusY - InnerRadiusY, InnerRadiusX, InnerRadiusY);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					// The drawing order depends on the clipping style.
					switch (GetNameButton)
					{
						// When building an include clip, the outer ellipse is added and the hole
						// is excluded.
						case TClippingStyle.Include:
							CallFilters.MaskAvg(Pen, Brush, Outer, GetNameButton);
							CallFilters.MaskAvg(Pen, Brush, Inner, TClippingStyle.Exclude);
							break;
						// Exclude clipping draws nothing for this shape.
						case TClippingStyle.Exclude:
							break;
						// For normal drawing, the hole is first applied with
						// TClippingStyle.Exclude so the outer fill leaves it empty. Equality3 in
						// the finally closes the ConvertFrom bracket even on failure. The hole's
						// edge is then outlined separately with the pen only.
						default:
							CallFilters.ConvertFrom();
							try
							{
								CallFilters.MaskAvg(Pen, Brush, Inner, TClippingStyle.Exclude);
								CallFilters.MaskAvg(Pen, Brush, Outer, GetNameButton);
							}
							finally
							{
								CallFilters.Equality3();
							}
							// Runs after Equality3, so the inner outline is not affected by the
							// exclusion.
							CallFilters.MaskAvg(Pen, null, Inner, GetNameButton);
							break;
					}
				}
			}

			return new TUIRectangle(BasicName.X + RadiusX / 3, BasicName.Y + RadiusY / 3, BasicName.Width - 2 * RadiusX / 3, BasicName.Height - 2 * RadiusY / 3);
		}

		/// <summary>
		/// Ring with a diagonal bar across the hole. It uses the same outer and inner ellipses as
		/// SetPoolSize, but the ring thickness comes from adjustValue. Under normal drawing, three
		/// ConvertFrom/Equality3 brackets run in turn. The first draws the ring with the hole
		/// excluded. The second outlines the hole's edge with the bar excluded. The third fills the
		/// bar clipped to the hole.
		/// </summary>
		internal TUIRectangle TryPeek()
		{
			double RadiusX = BasicName.Width / 2;
			double RadiusY = BasicName.Height / 2;
			// Thickness is a fraction of the full size. For example, the default 2400 gives
			// 2400/21600*2 ≈ 0.222, so a 90-wide shape has an inner radius of 0.778*45 = 35 and a
			// ring width of 10.
			double Thickness = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
			double InnerRadiusX = (1 - Thickness) * BasicName.Width / 2;
			double InnerRadiusY = (1 - Thickness) * BasicName.Height / 2;
			TPointF[] Outer = LogOnAsync(BasicName.X, BasicName.Y, RadiusX, RadiusY);
			TPointF[] Inner = LogOnAsync(BasicName.X + RadiusX - InnerRadiusX, BasicName.Y + RadiusY - InnerRadiusY, InnerRadiusX, InnerRadiusY);

			TPointF[] Bar = new TPointF[4];
			// The bar's corner offsets are two thirds of the ring width: about 6.67 in the example
			// above.
			double BarX = (RadiusX - InnerRadiusX) * 2 / 3;
			double BarY = (RadiusY - InnerRadiusY) * 2 / 3;
			Bar[0] = new TPointF(BasicName.Left + BarX, BasicName.Top);
			Bar[1] = new TPointF(BasicName.Right, BasicName.Bottom - BarY);
			Bar[2] = new TPointF(BasicName.Right - BarX, BasicName.Bottom);
			Bar[3] = new TPointF(BasicName.Left, BasicName.Top + BarY);
			TopicSettings.StopStopwatch(ref Bar, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					// Include and Exclude clipping handle only the ring, and Exclude draws
					// nothing.
					switch (GetNameButton)
					{
						case TClippingStyle.Include:
							CallFilters.MaskAvg(Pen, Brush, Outer, GetNameButton);
							CallFilters.MaskAvg(Pen, Brush, Inner, TClippingStyle.Exclude);
							break;
						case TClippingStyle.Exclude:
							break;
						default:
							// First bracket: fill and outline the ring with the hole excluded.
							CallFilters.ConvertFrom();
							try
							{
								CallFilters.MaskAvg(Pen, Brush, Inner, TClippingStyle.Exclude);
								CallFilters.MaskAvg(Pen, Brush, Outer, GetNameButton);
							}
							finally
							{
								CallFilters.Equality3();
							}

							// Second bracket: outline the hole's edge everywhere except under the
							// bar, using the canvas's OutputFiles brush for the excluded polygon.
							CallFilters.ConvertFrom();
							try
							{
								CallFilters.ForAccessToken(Pen, CallFilters.OutputFiles, Bar, TClippingStyle.Exclude);
								CallFilters.MaskAvg(Pen, null, Inner, GetNameButton);
							}
							finally
							{
								CallFilters.Equality3();
							}

							// Third bracket: fill and outline the bar, restricted to the inside of
							// the hole.
							CallFilters.ConvertFrom();
							try
							{
								CallFilters.MaskAvg(Pen, CallFilters.OutputFiles, Inner, TClippingStyle.Include);
								CallFilters.ForAccessToken(Pen, Brush, Bar, GetNameButton);
							}
							finally
							{
								CallFilters.Equality3();
							}
							break;
					}
				}
			}

			return new TUIRectangle(BasicName.X + RadiusX / 3, BasicName.Y + RadiusY / 3, BasicName.Width - 2 * RadiusX / 3, BasicName.Height - 2 * RadiusY / 3);
		}

		/// <summary>
		/// Closed 25-point curve in the start-plus-triples layout. Slots 0 to 12 trace the left
		/// half from the bottom center up to the top center, using repeated points where a run
		/// should be straight. Slots 13 to 24 mirror that half.
		/// </summary>
		internal TUIRectangle OpenSCManager()
		{
			TPointF[] Points = new TPointF[25];
			Points[0] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Bottom);
			Points[1] = Points[0];
			Points[2] = new TPointF(BasicName.Left + BasicName.Width / 40, BasicName.Top + BasicName.Height * 17 / 48);
			Points[3] = Points[2];
			Points[4] = new TPointF(BasicName.Left, BasicName.Top + BasicName.Height * 13 / 48);
			Points[5] = new TPointF(BasicName.Left + BasicName.Width * 0 / 80, BasicName.Top + BasicName.Height * 8 / 48);
			Points[6] = new TPointF(BasicName.Left + BasicName.Width * 7 / 80, BasicName.Top + BasicName.Height * 3 / 48);
			Points[7] = new TPointF(BasicName.Left + BasicName.Width * 14 / 80, BasicName.Top + BasicName.Height * 1 / 48);
			Points[8] = new TPointF(BasicName.Left + BasicName.Width / 4, BasicName.Top);
			Points[9] = new TPointF(BasicName.Left + BasicName.Width / 4, BasicName.Top);
			Points[10] = new TPointF(BasicName.Left + BasicName.Width / 4, BasicName.Top);
			Points[11] = new TPointF(BasicName.Left + BasicName.Width * 64 / 160, BasicName.Top);
			Points[12] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Top + BasicName.Height * 5 / 48);

			// Each mirrored slot i copies slot 24 - i reflected across the vertical center, so the
			// right half runs back down in reverse order. Slot 12 lies on the center line and is
			// left as is, and slot 24 lands on slot 0.
			for (int i = (Points.Length + 1) / 2; i < Points.Length; i++)
			{
				Points[i] = new TPointF(BasicName.Left + BasicName.Right - Points[Points.Length - 1 - i].X, Points[Points.Length - 1 - i].Y);
			}
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.X + BasicName.Width / 4, BasicName.Y + BasicName.Height / 8, BasicName.Width / 2, BasicName.Height / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Eleven-point polygon whose vertices are fixed positions on a 58 by 44 grid scaled to the
		/// rectangle. The text box is a fixed part of that grid.
		/// </summary>
		internal TUIRectangle GetTableLength()
		{
			TPointF[] Points = new TPointF[11];
			Points[0] = new TPointF(BasicName.Left, BasicName.Top + BasicName.Height * 8 / 44);
			Points[1] = new TPointF(BasicName.Left + BasicName.Width * 22.8 / 58, BasicName.Top);
			Points[2] = new TPointF(BasicName.Left + BasicName.Width * 34.5 / 58, BasicName.Top + BasicName.Height * 12.2 / 44);
			Points[3] = new TPointF(BasicName.Left + BasicName.Width * 29.8 / 58, BasicName.Top + BasicName.Height * 13.9 / 44);
			Points[4] = new TPointF(BasicName.Left + BasicName.Width * 44.5 / 58, BasicName.Top + BasicName.Height * 24.4 / 44);
			Points[5] = new TPointF(BasicName.Left + BasicName.Width * 39.6 / 58, BasicName.Top + BasicName.Height * 26.1 / 44);
			Points[6] = new TPointF(BasicName.Right, BasicName.Bottom);
			Points[7] = new TPointF(BasicName.Left + BasicName.Width * 26.9 / 58, BasicName.Top + BasicName.Height * 30.2 / 44);
			Points[8] = new TPointF(BasicName.Left + BasicName.Width * 32.6 / 58, BasicName.Top + BasicName.Height * 28.2 / 44);
			Points[9] = new TPointF(BasicName.Left + BasicName.Width * 13.5 / 58, BasicName.Top + BasicName.Height * 19.6 / 44);
			Points[10] = new TPointF(BasicName.Left + BasicName.Width * 20.3 / 58, BasicName.Top + BasicName.Height * 17 / 44);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.X + BasicName.Width * 13 / 32, BasicName.Y + BasicName.Height / 2.96, BasicName.Width * 0.245, BasicName.Height / 3.2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Rotates each Source point about (CenterX, CenterY) by Angle into Dest. The cross terms
		/// are scaled by the two aspect ratios, so the rotation acts as if the rectangle were
		/// square and is then stretched back: a point at the top of a wide rectangle rotated 90
		/// degrees lands on its right edge. Dest must have at least Source.Length elements. Only
		/// its elements are written, although it is passed by ref.
		/// </summary>
		private static void TestUnaryMinus(TPointF[] Source, ref TPointF[] Dest, double CenterX, double CenterY, double Angle, double HeightToWidth, double WidthToHeight)
		{
			double Sin = Math.Sin(Angle);
			double Cos = Math.Cos(Angle);
			for (int i = 0; i < Source.Length; i++)
			{
				// Both coordinates are computed from Source, so Source and Dest must not be the
				// same array.
				Dest[i].X = CenterX + (Source[i].X - CenterX) * Cos - (Source[i].Y - CenterY) * Sin * WidthToHeight;
				Dest[i].Y = CenterY + (Source[i].X - CenterX) * Sin * HeightToWidth + (Source[i].Y - CenterY) * Cos;
			}
		}

		/// <summary>
		/// Circle surrounded by eight triangular rays. The circle is inset from the rectangle by
		/// the ray length on each side. One ray is built at the top center and drawn seven more
		/// times rotated by 45-degree steps around the center. The text box is inset further by a
		/// third of the circle's radii.
		/// </summary>
		internal TUIRectangle Describe()
		{
			double Adjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double RadiusX = (0.5 - Adjust) * BasicName.Width;
			double RadiusY = (0.5 - Adjust) * BasicName.Height;
			double RayX = Adjust * BasicName.Width;
			double RayY = Adjust * BasicName.Height;
			// For example, the default 5400 gives Adjust 0.25, so a 100-wide shape has rays 25
			// long and a circle radius of 25.
			TPointF[] Circle = LogOnAsync(BasicName.X + RayX, BasicName.Y + RayY, RadiusX, RadiusY);

			// The ray's base is half the circle's radius wide, and its base sits at four fifths of
			// the ray length.
			TPointF[] Ray = new TPointF[3];
			Ray[0] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Top);
			Ray[1] = new TPointF(BasicName.Left + BasicName.Width / 2 - RadiusX / 4, BasicName.Top + RayY * 4 / 5);
			Ray[2] = new TPointF(BasicName.Left + BasicName.Width / 2 + RadiusX / 4, BasicName.Top + RayY * 4 / 5);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Circle, GetNameButton);
					CallFilters.ForAccessToken(Pen, Brush, Ray, GetNameButton);

					TPointF[] RotatedRay = new TPointF[3];
					// A zero side gives a zero ratio instead of dividing by zero. The rotated rays
					// then collapse onto the center line on that axis.
					double HeightToWidth = BasicName.Width > 0 ? BasicName.Height / BasicName.Width : 0;
					double WidthToHeight = BasicName.Height > 0 ? BasicName.Width / BasicName.Height : 0;
					// The loop starts at 1 because the unrotated ray was drawn just before it.
					for (int i = 1; i < 8; i++)
					{
						double Angle = i * Math.PI / 4;
						TestUnaryMinus(Ray, ref RotatedRay, BasicName.Left + BasicName.Width / 2, BasicName.Top + BasicName.Height / 2, Angle, HeightToWidth, WidthToHeight);
						CallFilters.ForAccessToken(Pen, Brush, RotatedRay, GetNameButton);
					}
				}
			}

			return new TUIRectangle(BasicName.X + RayX + RadiusX / 3, BasicName.Y + RayY + RadiusY / 3, BasicName.Width - 2 * RayX - 2 * RadiusX / 3, BasicName.Height - 2 * RayY - 2 * RadiusY / 3);
		}

		/// <summary>
		/// Crescent made of an outer half-ellipse and a shallower inner one. Both are built bulging
		/// toward the left edge. For example, the default adjust 10800 gives an inner horizontal
		/// radius of half the width, while the outer radius is the full width.
		/// </summary>
		internal TUIRectangle MakeExpression()
		{
			// A larger adjust gives a smaller inner radius and therefore a thicker crescent.
			double Adjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double InnerRadiusX = (1 - Adjust) * BasicName.Width;
			double OuterRadiusX = BasicName.Width;
			double RadiusY = BasicName.Height / 2;

			// Slots 1 to 6 trace the outer curve from the bottom-right corner round to the
			// top-right corner. Slots 7 to 12 trace the inner curve from the top back down, first
			// bulging to the right.
			TPointF[] Points = new TPointF[13];
			Points[0] = new TPointF(BasicName.Left + OuterRadiusX, BasicName.Bottom);
			TestMonth(Points, 1, OuterRadiusX, RadiusY, 3);
			TestMonth(Points, 4, OuterRadiusX, RadiusY, 0);
			TestMonth(Points, 7, InnerRadiusX, RadiusY, 1);
			TestMonth(Points, 10, InnerRadiusX, RadiusY, 2);

			// Reflecting slots 7 to 12 across x = Points[6].X, which is the right edge, turns the
			// inner curve to bulge left so it carves the crescent's hollow.
			double MirrorX = Points[6].X;
			for (int i = 7; i < Points.Length; i++)
			{
				Points[i].X = 2 * MirrorX - Points[i].X;
			}
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.X + OuterRadiusX / 6, BasicName.Y + BasicName.Height / 4, BasicName.Width - InnerRadiusX - OuterRadiusX / 6, BasicName.Height / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Quarter-ellipse arc spanning the whole rectangle. With a brush, three extra points close
		/// the arc to the corner at (X1, Y2), making a filled wedge. The start arrowhead is
		/// oriented along the top edge toward (X1, Y1) and the end arrowhead along the side toward
		/// (X2, Y2). The full rectangle is returned.
		/// </summary>
		internal TUIRectangle CalculateTotal()
		{
			double X1 = RequestTraces.FlipH ? BasicName.Right : BasicName.Left;
			double X2 = RequestTraces.FlipH ? BasicName.Left : BasicName.Right;
			double Y1 = RequestTraces.FlipV ? BasicName.Bottom : BasicName.Top;
			double Y2 = RequestTraces.FlipV ? BasicName.Top : BasicName.Bottom;

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					// The three extra slots exist only when there is something to fill.
					int FillPoints = Brush != null ? 3 : 0;
					TPointF[] Points = new TPointF[4 + FillPoints];
					int Corner;
					// The corner is picked from the flipped direction of travel so the arc keeps
					// its position in the rectangle. For example, without flips X1 <= X2 and Y2 >
					// Y1, so corner 1 runs from the top-left toward the bottom-right.
					if (X1 <= X2)
					{
						Corner = Y2 > Y1 ? 1 : 2;
					}
					else
					{
						Corner = Y2 > Y1 ? 0 : 3;
					}

					// Corners 1 and 3 start at (X1, Y1). Corners 0 and 2 run the other way,
					// starting at (X2, Y2) and ending at (X1, Y1).
					if (Corner == 1 || Corner == 3) Points[0] = new TPointF(X1, Y1);
					else Points[0] = new TPointF(X2, Y2);

					// The radii are the full width and height, so one quarter spans the whole
					// rectangle.
					TestMonth(Points, 1, BasicName.Width, BasicName.Height, Corner);
					// A repeated group that runs straight to (X1, Y2), so the fill closes through
					// that corner.
					if (FillPoints > 0)
					{
						Points[4] = new TPointF(X1, Y2);
						Points[5] = new TPointF(X1, Y2);
						Points[6] = new TPointF(X1, Y2);
					}

					CallFilters.MaskAvg(Pen, Brush, Points, GetNameButton);

					// The start head is oriented from (X2, Y1) toward (X1, Y1), along the arc's
					// tangent at that end.
					TArrowStyle ArrowStyle = (TArrowStyle)RequestTraces.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
					if (ArrowStyle != 0)
					{
						double ArrowLength = InsertAsLeft(RequestTraces.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
						double ArrowWidth = GetIndex(RequestTraces.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
						MyEquals(CallFilters, Pen, X2, Y1, X1, Y1, ArrowStyle, ArrowLength, ArrowWidth, GetNameButton);
					}

					// The end head is oriented from (X2, Y1) toward (X2, Y2), along the tangent at
					// the other end.
					ArrowStyle = (TArrowStyle)RequestTraces.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
					if (ArrowStyle != 0)
					{
						double ArrowLength = InsertAsLeft(RequestTraces.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
						double ArrowWidth = GetIndex(RequestTraces.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
						MyEquals(CallFilters, Pen, X2, Y1, X2, Y2, ArrowStyle, ArrowLength, ArrowWidth, GetNameButton);
					}
				}
			}

			return BasicName;
		}

		/// <summary>
		/// Rounded rectangle like GoHome, but traced the other way round: from the top edge near
		/// the right corner, leftward, then down, right and up. The text box is inset by two thirds
		/// of the radius instead of a third.
		/// </summary>
		internal TUIRectangle OnRenamed()
		{
			// Same ratio rule and default as ValidateCookie.
			double Adjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			double Radius = Math.Min(BasicName.Width, BasicName.Height) / 2 * Adjust;

			// Each GetSchemaTable call fills six of the 25 slots, walking left, down, right and up
			// with corners 2, 1, 0 and 3.
			TPointF[] Points = new TPointF[25];
			Points[0] = new TPointF(BasicName.Right - Radius, BasicName.Y);
			GetSchemaTable(Points, 1, Radius, 2, -(BasicName.Width - 2 * Radius), 0);
			GetSchemaTable(Points, 7, Radius, 1, 0, BasicName.Height - 2 * Radius);
			GetSchemaTable(Points, 13, Radius, 0, BasicName.Width - 2 * Radius, 0);
			GetSchemaTable(Points, 19, Radius, 3, 0, -(BasicName.Height - 2 * Radius));

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.MaskAvg(Pen, Brush, Points, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X + Radius * 2 / 3, BasicName.Y + Radius * 2 / 3, BasicName.Width - 2 * Radius * 2 / 3, BasicName.Height - 2 * Radius * 2 / 3);
		}

		/// <summary>
		/// Appends a callout tail on the top or bottom edge. The tail's base spans 7/12 to 5/6 of
		/// the width when the tip lies right of the middle, and 1/6 to 5/12 otherwise. The three
		/// straight runs go to the base start, then to the tip, then to the base end.
		/// </summary>
		internal static void GetPdbFileName(List<TPointF> Points, TUIRectangle Coords, double TipX, double TipY, bool AtTop)
		{
			// TipX is relative to Coords, so it is compared with half the width, not with an
			// absolute center.
			double Start = TipX > Coords.Width / 2 ? Coords.X + Coords.Width * 7.0 / 12.0 : Coords.X + Coords.Width / 6.0;
			double End = TipX > Coords.Width / 2 ? Coords.X + Coords.Width * 5.0 / 6.0 : Coords.X + Coords.Width * 5.0 / 12.0;

			// The bottom edge is walked right to left, so the base ends are swapped to keep the
			// tail in walking order.
			if (!AtTop)
			{
				double Tmp = Start;
				Start = End;
				End = Tmp;
			}

			// For example, a 120-wide box with a tip at x 30 on the bottom edge gets a base from x
			// 50 to x 20 on the bottom line.
			double Edge = AtTop ? Coords.Y : Coords.Bottom;
			BubbleClicked(Points, Start, Edge);
			BubbleClicked(Points, Coords.X + TipX, Coords.Y + TipY);
			BubbleClicked(Points, End, Edge);
		}

		/// <summary>
		/// Appends a callout tail on the right edge (QueryTemp true) or the left edge (false),
		/// mirroring GetPdbFileName with the axes swapped. The base spans 7/12 to 5/6 of the height
		/// when the tip is below the middle, and 1/6 to 5/12 otherwise.
		/// </summary>
		internal static void UpdateCalendar(List<TPointF> ArgTypes, TUIRectangle DiamKey, double WhilteToConfig, double AccelerationLog, bool QueryTemp)
		{
			// AccelerationLog is the tip's y relative to the rectangle.
			double NRotations = AccelerationLog > DiamKey.Height / 2 ? DiamKey.Y + DiamKey.Height * 7.0 / 12.0 : DiamKey.Y + DiamKey.Height * 1.0 / 6.0;
			double LogExist = AccelerationLog > DiamKey.Height / 2 ? DiamKey.Y + DiamKey.Height * 5.0 / 6.0 : DiamKey.Y + DiamKey.Height * 5.0 / 12.0;

			if (!QueryTemp)
			{
				double FuncCallerUrl = NRotations;
				NRotations = LogExist;
				LogExist = FuncCallerUrl;
			}

			// The right edge is walked downward and the left edge upward, so the base ends were
			// swapped above for the left edge.
			double TUID = QueryTemp ?  DiamKey.Right : DiamKey.Left;

			BubbleClicked(ArgTypes, TUID, NRotations);
			BubbleClicked(ArgTypes, DiamKey.X + WhilteToConfig, DiamKey.Y + AccelerationLog);
			BubbleClicked(ArgTypes, TUID, LogExist);
		}

		/// <summary>
		/// Classifies where a callout tip lies relative to Coords. Inside gives WhitelistHosts.
		/// Outside, the diagonals through the center pick top (TotalCommits), right (Dictionary),
		/// bottom (Preferred) or left (IsCached); that mapping is how AddRequired uses the results.
		/// For example, a 200x100 box with a tip at (250, 50) is right of the box, and (100, -50)
		/// is above it.
		/// </summary>
		internal static ClientBase Unmap1(TUIRectangle Coords, double TipX, double TipY)
		{
			// A zero height cannot give a ratio, so only above or below is decided.
			if (Coords.Height == 0)
			{
				if (TipY < 0) return ClientBase.TotalCommits;
				return ClientBase.Preferred;
			}

			// Ratio scales y so the diagonals run corner to corner, rather than at 45 degrees, on
			// non-square boxes.
			double Ratio = Coords.Width / Coords.Height;
			// A tip inside the box matches none of the four edge cases in AddRequired, so no tail
			// is drawn.
			if (TipX >= 0 && TipX <= Coords.Width && TipY >= 0 && TipY <= Coords.Height) return ClientBase.WhitelistHosts;

			// The tip is moved to be relative to the center for the diagonal tests.
			TipX -= Coords.Width / 2;
			TipY -= Coords.Height / 2;
			// Right of or below the anti-diagonal. For example, a relative tip of (150, 0) in the
			// 200x100 box passes 150 >= 0 and then 150 >= 0, which gives the right side.
			if (TipX >= -TipY * Ratio)
			{
				if (TipX >= TipY * Ratio) return ClientBase.Dictionary;
				return ClientBase.Preferred;
			}

			if (TipX >= TipY * Ratio) return ClientBase.TotalCommits;
			return ClientBase.IsCached;
		}

		/// <summary>
		/// Callout box with a tail toward a tip point. The outline runs clockwise from the
		/// top-left. At each edge, the tail is inserted when Unmap1 reports the tip on that side,
		/// and then the next corner is added, square or rounded. With the defaults on a 100x100
		/// shape, the tip is at (6.25, 120), below the box, so the tail is drawn on the bottom edge
		/// between x 41.67 and 16.67.
		/// </summary>
		internal TUIRectangle AddRequired(bool Rounded)
		{
			// The defaults put the tip near the left edge and 1.2 heights down, outside the box.
			long DefaultTipX = 1350;
			long DefaultTipY = 25920;
			double TipX = (int)RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultTipX) * BasicName.Width / 21600.0;
			double TipY = (int)RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, DefaultTipY) * BasicName.Height / 21600.0;

			// Flips mirror the tip within the box before classifying it.
			if (RequestTraces.FlipH) TipX = BasicName.Width - TipX;
			if (RequestTraces.FlipV) TipY = BasicName.Height - TipY;

			// Square corners use radius 0, for which ScrollToEnd adds no arcs.
			double Radius = 0;
			if (Rounded)
			{
				// Equal to 3424/10800, the default ratio used by ValidateCookie.
				double RoundRatio = 0.31703703703703706;
				Radius = Math.Min(BasicName.Width, BasicName.Height) / 2 * RoundRatio;
			}

			// The side is decided once, and each edge below compares against it.
			ClientBase TipSide = Unmap1(BasicName, TipX, TipY);
			List<TPointF> Points = new List<TPointF>();
			// The outline starts just right of the top-left corner radius, the point where the
			// final corner 0 ends.
			Points.Add(new TPointF(BasicName.X + Radius, BasicName.Y));
			if (TipSide == ClientBase.TotalCommits) GetPdbFileName(Points, BasicName, TipX, TipY, true);
			InsertMany(Points, BasicName.Right, BasicName.Y, Radius, 1);
			if (TipSide == ClientBase.Dictionary) UpdateCalendar(Points, BasicName, TipX, TipY, true);
			InsertMany(Points, BasicName.Right, BasicName.Bottom, Radius, 2);
			if (TipSide == ClientBase.Preferred) GetPdbFileName(Points, BasicName, TipX, TipY, false);
			InsertMany(Points, BasicName.Left, BasicName.Bottom, Radius, 3);
			if (TipSide == ClientBase.IsCached) UpdateCalendar(Points, BasicName, TipX, TipY, false);
			InsertMany(Points, BasicName.X, BasicName.Y, Radius, 0);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					TPointF[] PointArray = Points.ToArray();
					CallFilters.MaskAvg(Pen, Brush, PointArray, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X + Radius / 3, BasicName.Y + Radius / 3, BasicName.Width - 2 * Radius / 3, BasicName.Height - 2 * Radius / 3);
		}

		/// <summary>
		/// Horizontal block arrow pointing right, or left when PointsLeft is set. adjustValue sets
		/// where the head starts and adjust2Value sets the shaft inset from the top and bottom. For
		/// example, a right arrow on 100x40 with defaults has HeadStart 75 and ShaftInset 10. The
		/// text box is the shaft plus the part of the head at least as tall as the shaft.
		/// </summary>
		internal TUIRectangle SetClusterDns(bool PointsLeft)
		{
			// A left arrow's default 5400 becomes 75 after the subtraction below, the same as the
			// right arrow's 16200.
			long DefaultHead = PointsLeft ? 5400 : 16200;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * BasicName.Height / 21600.0;
			double Side = 0;
			// Side shifts the text box to the far end when the arrow points left.
			if (PointsLeft)
			{
				Side = 1;
				HeadStart = BasicName.Width - HeadStart;
			}

			TPointF[] Points = new TPointF[7];
			// FlipH XOR PointsLeft decides the drawn direction, so a flipped left arrow points
			// right.
			SendRunnerPage(ref Points, 0, 1, BasicName, HeadStart, ShaftInset, PointsLeft ^ RequestTraces.FlipH);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// HeadExtra is how far into the head the shaft-height band still fits. In the example,
			// 10*25/(40/2) = 12.5, so the text box is 87.5 wide and 20 high. A zero height leaves
			// HeadExtra at 0.
			double HeadExtra = 0;
			double HeadLength = BasicName.Width - HeadStart;
			if (BasicName.Height > 0) HeadExtra = ShaftInset * HeadLength / (BasicName.Height / 2);

			TUIRectangle Result = new TUIRectangle(BasicName.Left + Side * (HeadLength - HeadExtra), BasicName.Top + ShaftInset, HeadStart + HeadExtra, BasicName.Height - ShaftInset * 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Writes the seven outline points of a horizontal arrow at Start, Start+Step and so on up
		/// to Start+6*Step. Without Flipped, the points for rect (0,0,100,40), HeadStart 75 and
		/// inset 10 are (0,10), (75,10), (75,0), (100,20), (75,40), (75,30) and (0,30). Step -1
		/// writes the points in reverse so two arrows can share one array.
		/// </summary>
		internal static void SendRunnerPage(ref TPointF[] Points, int Start, int Step, TUIRectangle Coords, double HeadStart, double ShaftInset, bool Flipped)
		{
			double X1 = Flipped ? Coords.Right : Coords.Left;
			double X2 = Flipped ? Coords.Left : Coords.Right;
			double Y1 = Coords.Top;
			double Y2 = Coords.Bottom;
			// When flipped, X1 is the right edge and HeadStart is negated, so the head is measured
			// leftward.
			if (Flipped) HeadStart = -HeadStart;

			// Start may equal the array length when Step is -1. The first point is then skipped,
			// because the partner arrow already put a point there.
			if (Start < Points.Length) Points[Start] = new TPointF(X1, Y1 + ShaftInset);
			Points[Start + Step] = new TPointF(X1 + HeadStart, Y1 + ShaftInset);
			Points[Start + 2 * Step] = new TPointF(X1 + HeadStart, Y1);
			Points[Start + 3 * Step] = new TPointF(X2, Y1 + Coords.Height / 2);
			Points[Start + 4 * Step] = new TPointF(X1 + HeadStart, Y2);
			Points[Start + 5 * Step] = new TPointF(X1 + HeadStart, Y2 - ShaftInset);
			Points[Start + 6 * Step] = new TPointF(X1, Y2 - ShaftInset);
		}

		/// <summary>
		/// Vertical block arrow pointing down, or up when PointsUp is set: SetClusterDns with the
		/// axes swapped. adjust2Value sets the shaft inset from the sides and adjustValue sets the
		/// head start.
		/// </summary>
		internal TUIRectangle TestBool(bool PointsUp)
		{
			long DefaultHead = PointsUp ? 5400 : 16200;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * BasicName.Width / 21600.0;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Height / 21600.0;
			double Side = 0;
			if (PointsUp)
			{
				Side = 1;
				HeadStart = BasicName.Height - HeadStart;
			}

			TPointF[] Points = new TPointF[7];
			// FlipV XOR PointsUp decides the drawn direction.
			AddNextItems(ref Points, 0, 1, BasicName, ShaftInset, HeadStart, PointsUp ^ RequestTraces.FlipV);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadExtra = 0;
			double HeadLength = BasicName.Height - HeadStart;
			if (BasicName.Width > 0) HeadExtra = ShaftInset * HeadLength / (BasicName.Width / 2);

			TUIRectangle Result = new TUIRectangle(BasicName.Left + ShaftInset, BasicName.Top + Side * (HeadLength - HeadExtra), BasicName.Width - ShaftInset * 2, HeadStart + HeadExtra);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Writes the seven outline points of a vertical arrow at Start, Start+Step and so on up to
		/// Start+6*Step. Flipped measures from the bottom edge and points the head up. Step -1
		/// writes in reverse so a mirrored partner can share the array.
		/// </summary>
		internal static void AddNextItems(ref TPointF[] Points, int Start, int Step, TUIRectangle Coords, double ShaftInset, double HeadStart, bool Flipped)
		{
			double X1 = Coords.Left;
			double X2 = Coords.Right;
			double Y1 = Flipped ? Coords.Bottom : Coords.Top;
			double Y2 = Flipped ? Coords.Top : Coords.Bottom;
			if (Flipped) HeadStart = -HeadStart;

			if (Start < Points.Length) Points[Start] = new TPointF(X1 + ShaftInset, Y1);
			Points[Start + Step] = new TPointF(X1 + ShaftInset, Y1 + HeadStart);
			Points[Start + 2 * Step] = new TPointF(X1, Y1 + HeadStart);
			Points[Start + 3 * Step] = new TPointF(X1 + Coords.Width / 2, Y2);
			Points[Start + 4 * Step] = new TPointF(X2, Y1 + HeadStart);
			Points[Start + 5 * Step] = new TPointF(X2 - ShaftInset, Y1 + HeadStart);
			Points[Start + 6 * Step] = new TPointF(X2 - ShaftInset, Y1);
		}

		/// <summary>
		/// Double-headed horizontal arrow built from two half-arrows. The right half is written
		/// forward into slots 0 to 6. The left half is flipped and written backward from slot 11 to
		/// slot 6. Both halves put the same shaft point in slot 6, and the skipped slot 12 would
		/// coincide with slot 0.
		/// </summary>
		internal TUIRectangle WriteJsonDates()
		{
			long DefaultHead = 5400;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * BasicName.Height / 21600.0;
			// HeadLength keeps the raw head size, and HeadStart becomes the shaft length within
			// each half. For example, width 100 with the default 5400 gives HeadLength 25 and
			// HeadStart 25.
			double HeadLength = HeadStart;
			HeadStart = BasicName.Width / 2 - HeadStart;

			TPointF[] Points = new TPointF[12];
			// The half rectangles share the center line, where the two shafts meet.
			TUIRectangle HalfRect = new TUIRectangle(BasicName.X + BasicName.Width / 2, BasicName.Y, BasicName.Width / 2, BasicName.Height);
			SendRunnerPage(ref Points, 0, 1, HalfRect, HeadStart, ShaftInset, false);
			HalfRect.X = BasicName.X;
			// Start 12 with Step -1 skips the out-of-range first point (see SendRunnerPage).
			SendRunnerPage(ref Points, 12, -1, HalfRect, HeadStart, ShaftInset, true);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadExtra = 0;
			if (BasicName.Height > 0) HeadExtra = ShaftInset * HeadLength / (BasicName.Height / 2);

			return new TUIRectangle(BasicName.Left + (HeadLength - HeadExtra), BasicName.Top + ShaftInset, 2 * HeadStart + 2 * HeadExtra, BasicName.Height - ShaftInset * 2);
		}

		/// <summary>
		/// Double-headed vertical arrow: WriteJsonDates with the axes swapped, using AddNextItems.
		/// Here adjustValue sets the shaft inset and adjust2Value sets the head length.
		/// </summary>
		internal TUIRectangle TestPrimaryKey()
		{
			long DefaultHead = 5400;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * BasicName.Width / 21600.0;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, DefaultHead) * BasicName.Height / 21600.0;
			double HeadLength = HeadStart;
			HeadStart = BasicName.Height / 2 - HeadStart;

			TPointF[] Points = new TPointF[12];
			TUIRectangle HalfRect = new TUIRectangle(BasicName.X, BasicName.Y + BasicName.Height / 2, BasicName.Width, BasicName.Height / 2);
			// Lower half first, pointing down; then the upper half flipped and written backward
			// from slot 11.
			AddNextItems(ref Points, 0, 1, HalfRect, ShaftInset, HeadStart, false);
			HalfRect.Y = BasicName.Y;
			AddNextItems(ref Points, 12, -1, HalfRect, ShaftInset, HeadStart, true);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadExtra = 0;
			if (BasicName.Width > 0) HeadExtra = ShaftInset * HeadLength / (BasicName.Width / 2);

			return new TUIRectangle(BasicName.Left + ShaftInset, BasicName.Top + (HeadLength - HeadExtra), BasicName.Width - ShaftInset * 2, 2 * HeadStart + 2 * HeadExtra);
		}

		/// <summary>
		/// Four-way arrow made of four half-arrows written into one 24-point outline: up (slots 0
		/// to 6), right (6 to 12), down (backward from 18 to 12) and left (backward from 23 to 18).
		/// Adjacent arrows share slots 6, 12 and 18, and the later call's value is kept. Three
		/// adjust values set the head width, the shaft half-thickness and the head length.
		/// </summary>
		internal TUIRectangle IntersectEdges()
		{
			long HeadWidthAdjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double HeadInsetX = HeadWidthAdjust * BasicName.Width / 21600.0;
			double HeadInsetY = HeadWidthAdjust * BasicName.Height / 21600.0;
			double ShaftAdjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double ShaftX = ShaftAdjust * BasicName.Width / 21600.0;
			double ShaftY = ShaftAdjust * BasicName.Height / 21600.0;
			double HeadAdjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double HeadY = HeadAdjust * BasicName.Height / 21600.0;
			double HeadX = HeadAdjust * BasicName.Width / 21600.0;
			double ShaftWidth = BasicName.Width - 2 * ShaftX;
			double ShaftHeight = BasicName.Height - 2 * ShaftY;
			double VerticalArm = BasicName.Height / 2 - HeadY;
			double HorizontalArm = BasicName.Width / 2 - HeadX;

			// The last call starts at 24 with Step -1, so its first point is skipped.
			TPointF[] Points = new TPointF[24];
			TUIRectangle VerticalRect = TUIRectangle.FromLTRB(BasicName.X + HeadInsetX, BasicName.Y, BasicName.Right - HeadInsetX, (BasicName.Top + BasicName.Bottom - ShaftHeight) / 2);
			// The up arrow's rectangle spans the top part down to the shaft's upper edge. It is
			// narrowed by HeadInsetX on each side so the heads can be narrower than the box.
			AddNextItems(ref Points, 0, 1, VerticalRect, ShaftX - HeadInsetX, VerticalArm - ShaftHeight / 2, true);
			TUIRectangle HorizontalRect = TUIRectangle.FromLTRB((BasicName.Left + BasicName.Right + ShaftWidth) / 2, BasicName.Y + HeadInsetY, BasicName.Right, BasicName.Bottom - HeadInsetY);
			SendRunnerPage(ref Points, 6, 1, HorizontalRect, HorizontalArm - ShaftWidth / 2, ShaftY - HeadInsetY, false);
			VerticalRect.Y += (BasicName.Height + ShaftHeight) / 2;
			AddNextItems(ref Points, 18, -1, VerticalRect, ShaftX - HeadInsetX, VerticalArm - ShaftHeight / 2, false);
			HorizontalRect.X -= (BasicName.Width + ShaftWidth) / 2;
			// The left arrow reuses the right arrow's rectangle, shifted left so its right edge
			// meets the shaft.
			SendRunnerPage(ref Points, 24, -1, HorizontalRect, HorizontalArm - ShaftWidth / 2, ShaftY - HeadInsetY, true);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadExtra = 0;
			if (BasicName.Height > 0) HeadExtra = (HeadInsetX - HeadInsetX) * HeadX / (BasicName.Height / 2);

			return new TUIRectangle(BasicName.Left + (HeadX - HeadExtra), BasicName.Top + ShaftY, 2 * HorizontalArm + 2 * HeadExtra, BasicName.Height - ShaftY * 2);
		}

		/// <summary>
		/// Right block arrow with a V notch cut into its tail. The seven SendRunnerPage points are
		/// followed by an eighth at mid-height, NotchDepth in from the tail. For example, on 100x40
		/// with HeadStart 75 and ShaftInset 10, HeadLength is 25 and NotchDepth is (40 - 20)*25/40
		/// = 12.5.
		/// </summary>
		internal TUIRectangle ToNativeColor()
		{
			long DefaultHead = 16200;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * BasicName.Height / 21600.0;

			TPointF[] Points = new TPointF[8];
			SendRunnerPage(ref Points, 0, 1, BasicName, HeadStart, ShaftInset, RequestTraces.FlipH);

			// NotchDepth scales the head's slope down to the shaft height.
			double HeadLength = BasicName.Width - HeadStart;
			double NotchBase = RequestTraces.FlipH ? BasicName.Right : BasicName.Left;
			// A zero height gives NotchDepth 0 instead of dividing by zero, so the tail is flat.
			double NotchDepth = (BasicName.Height - 2 * ShaftInset) * HeadLength;
			if (BasicName.Height > 0) NotchDepth /= BasicName.Height;
			else NotchDepth = 0;
			double NotchOffset = RequestTraces.FlipH ? -NotchDepth : NotchDepth;
			// Slot 7 closes the outline back toward slot 0 through the notch.
			Points[7] = new TPointF(NotchBase + NotchOffset, (BasicName.Top + BasicName.Bottom) / 2);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadExtra = 0;
			if (BasicName.Height > 0) HeadExtra = ShaftInset * HeadLength / (BasicName.Height / 2);

			TUIRectangle Result = new TUIRectangle(BasicName.Left + NotchDepth, BasicName.Top + ShaftInset, HeadStart + HeadExtra - NotchDepth, BasicName.Height - ShaftInset * 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Right block arrow with two thin bars in front of its tail. The arrow is laid out in a
		/// rectangle that starts 5/32 of the width in, so HeadStart is reduced by that amount to
		/// stay at the same absolute x. The bars are 1/32 and 1/16 wide, at the left edge and at
		/// 1/16 of the width.
		/// </summary>
		internal TUIRectangle EmitMain()
		{
			long DefaultHead = 16200;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;
			double ShaftInset = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * BasicName.Height / 21600.0;

			TPointF[] Points = new TPointF[7];
			// For example, width 320 gives a 50-wide stripe area: one bar 10 wide at x 0 and one
			// 20 wide at x 20.
			double StripesWidth = BasicName.Width * 5 / 32;
			TUIRectangle ArrowRect = new TUIRectangle(BasicName.Left + StripesWidth, BasicName.Top, BasicName.Width - StripesWidth, BasicName.Height);
			// HeadStart is relative to ArrowRect, so the stripe width is subtracted.
			SendRunnerPage(ref Points, 0, 1, ArrowRect, HeadStart - StripesWidth, ShaftInset, false);

			// The stripes match the shaft's height, inset by ShaftInset top and bottom.
			TUIRectangle Stripe1 = new TUIRectangle(BasicName.Left, BasicName.Top + ShaftInset, BasicName.Width / 32, BasicName.Height - 2 * ShaftInset);
			TUIRectangle Stripe2 = new TUIRectangle(BasicName.Left + BasicName.Width / 16, BasicName.Top + ShaftInset, BasicName.Width / 16, BasicName.Height - 2 * ShaftInset);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);
			TopicSettings.TryProcess(ref Stripe1, BasicName, RequestTraces);
			TopicSettings.TryProcess(ref Stripe2, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
					CallFilters.OnCodeChanging(Brush, Stripe1);
					CallFilters.SetBatchSize(Pen, Stripe1.Left, Stripe1.Top, Stripe1.Width, Stripe1.Height);
					CallFilters.OnCodeChanging(Brush, Stripe2);
					CallFilters.SetBatchSize(Pen, Stripe2.Left, Stripe2.Top, Stripe2.Width, Stripe2.Height);
				}
			}

			double HeadExtra = 0;
			if (BasicName.Height > 0)
			{
				double HeadLength = BasicName.Width - HeadStart;
				HeadExtra = ShaftInset * HeadLength / (BasicName.Height / 2);
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + StripesWidth, BasicName.Top + ShaftInset, HeadStart + HeadExtra - StripesWidth, BasicName.Height - ShaftInset * 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Pentagon arrow with a flat tail and a pointed head starting at HeadStart. The text box
		/// drops the outer half of the head.
		/// </summary>
		internal TUIRectangle ReadXmlString()
		{
			long DefaultHead = 16200;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;

			TPointF[] Points = new TPointF[5];
			Points[0] = new TPointF(BasicName.Left, BasicName.Top);
			Points[1] = new TPointF(BasicName.Left + HeadStart, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right, BasicName.Top + BasicName.Height / 2);
			Points[3] = new TPointF(BasicName.Left + HeadStart, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left, BasicName.Bottom);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadLength = BasicName.Width - HeadStart;
			// For example, width 100 with the default 16200 gives HeadLength 25, so the text box
			// is 87.5 wide.
			TUIRectangle Result = new TUIRectangle(BasicName.Left, BasicName.Top, BasicName.Width - HeadLength / 2, BasicName.Height);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Chevron: ReadXmlString's pentagon with a sixth point notching the tail.
		/// </summary>
		internal TUIRectangle DependsOnMsSql()
		{
			long DefaultHead = 16200;
			double HeadStart = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultHead) * BasicName.Width / 21600.0;

			TPointF[] Points = new TPointF[6];
			Points[0] = new TPointF(BasicName.Left, BasicName.Top);
			Points[1] = new TPointF(BasicName.Left + HeadStart, BasicName.Top);
			Points[2] = new TPointF(BasicName.Right, BasicName.Top + BasicName.Height / 2);
			Points[3] = new TPointF(BasicName.Left + HeadStart, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left, BasicName.Bottom);
			// The notch depth equals the head length. For example, with the default on width 100
			// the notch reaches x 25.
			Points[5] = new TPointF(BasicName.Right - HeadStart, BasicName.Top + BasicName.Height / 2);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			double HeadLength = BasicName.Width - HeadStart;
			TUIRectangle Result = new TUIRectangle(BasicName.Left, BasicName.Top, BasicName.Width - HeadLength / 2, BasicName.Height);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Star with 4*PointCount tips alternating with inner points, starting at angle 0 on the
		/// right of the center. The tips lie on the outer ellipse and the inner points on an
		/// ellipse shrunk by Adjust. For example, PointCount 1 gives four tips at 0, 90, 180 and
		/// 270 degrees with inner points at 45, 135, 225 and 315.
		/// </summary>
		internal TUIRectangle GetHosting(int PointCount, int DefaultAdjust)
		{
			// For example, adjust 8100 gives 0.375, so the inner radius is 0.125 of the size.
			double Adjust = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdjust) / 21600.0;
			double CenterX = BasicName.Left + BasicName.Width / 2;
			double CenterY = BasicName.Top + BasicName.Height / 2;
			double OuterRadiusX = BasicName.Width / 2;
			double OuterRadiusY = BasicName.Height / 2;
			double InnerRadiusX = (0.5 - Adjust) * BasicName.Width;
			double InnerRadiusY = (0.5 - Adjust) * BasicName.Height;

			// Two slots per step over 4*PointCount steps, which covers the full turn.
			TPointF[] Points = new TPointF[PointCount * 8];
			// Angles grow with i, which on a y-down canvas moves clockwise on screen.
			for (int i = 0; i < PointCount * 4; i++)
			{
				double Angle = Math.PI / 2 / PointCount * i;
				Points[i * 2] = new TPointF(CenterX + OuterRadiusX * Math.Cos(Angle), CenterY + OuterRadiusY * Math.Sin(Angle));
				Angle += Math.PI / 4 / PointCount;
				Points[i * 2 + 1] = new TPointF(CenterX + InnerRadiusX * Math.Cos(Angle), CenterY + InnerRadiusY * Math.Sin(Angle));
			}

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// The text box inset grows with Adjust. For example, Adjust 0.25 gives an inset of 1/6
			// + 1/6 = 1/3 on each side.
			double Inset = 1.0 / 6 + 2 * Adjust / 3;
			return new TUIRectangle(BasicName.X + BasicName.Width * Inset, BasicName.Y + BasicName.Height * Inset, BasicName.Width * (1 - 2 * Inset), BasicName.Height * (1 - 2 * Inset));
		}

		/// <summary>
		/// Ten-point star with vertices at fixed fractions of the rectangle. It takes no adjust
		/// value.
		/// </summary>
		internal TUIRectangle SetLimit()
		{
			TPointF[] Points = new TPointF[10];
			double W = BasicName.Width;
			double H = BasicName.Height;
			double CenterX = BasicName.Left + W / 2;
			Points[0] = new TPointF(CenterX, BasicName.Top);
			Points[1] = new TPointF(BasicName.Right - W * 5 / 13, BasicName.Top + H * 3 / 8);
			Points[2] = new TPointF(BasicName.Right, BasicName.Top + H * 3 / 8);
			Points[3] = new TPointF(BasicName.Left + W * 9 / 13, BasicName.Top + H * 5 / 8);
			Points[4] = new TPointF(BasicName.Left + W * 25 / 31, BasicName.Bottom);
			Points[5] = new TPointF(CenterX, BasicName.Top + H * 14 / 17);
			Points[6] = new TPointF(BasicName.Left + W * 6 / 31, BasicName.Bottom);
			Points[7] = new TPointF(BasicName.Left + W * 4 / 13, BasicName.Top + H * 5 / 8);
			Points[8] = new TPointF(BasicName.Left, BasicName.Top + H * 3 / 8);
			Points[9] = new TPointF(BasicName.Left + W * 5 / 13, BasicName.Top + H * 3 / 8);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// Fixed text box insets, not passed through TryProcess.
			double InsetX = 0.3076923076923077;
			double InsetY = 0.375;
			return new TUIRectangle(BasicName.X + BasicName.Width * InsetX, BasicName.Y + BasicName.Height * InsetY, BasicName.Width * (1 - 2 * InsetX), BasicName.Height * 0.4);
		}

		/// <summary>
		/// Twenty-four-point jagged outline with vertices on a 44 by 38 grid scaled to the
		/// rectangle.
		/// </summary>
		internal TUIRectangle AddTagSet()
		{
			TPointF[] Points = new TPointF[24];
			// Sx and Sy are one grid unit in each direction.
			double Sx = BasicName.Width / 44;
			double Sy = BasicName.Height / 38;
			double L = BasicName.Left;
			double T = BasicName.Top;
			Points[0] = new TPointF(L + 0.9 * Sx, T + 4 * Sy);
			Points[1] = new TPointF(L + 15 * Sx, T + 11 * Sy);
			Points[2] = new TPointF(L + 17 * Sx, T + 4 * Sy);
			Points[3] = new TPointF(L + 22 * Sx, T + 10 * Sy);
			Points[4] = new TPointF(L + 29.5 * Sx, T + 0 * Sy);
			Points[5] = new TPointF(L + 28.9 * Sx, T + 9.4 * Sy);
			Points[6] = new TPointF(L + 37.5 * Sx, T + 7.8 * Sy);
			Points[7] = new TPointF(L + 34 * Sx, T + 12.9 * Sy);
			Points[8] = new TPointF(L + 43 * Sx, T + 14.2 * Sy);
			Points[9] = new TPointF(L + 36 * Sx, T + 18.5 * Sy);
			Points[10] = new TPointF(L + 44 * Sx, T + 23.2 * Sy);
			Points[11] = new TPointF(L + 34.4 * Sx, T + 22.6 * Sy);
			Points[12] = new TPointF(L + 37 * Sx, T + 31.8 * Sy);
			Points[13] = new TPointF(L + 28.5 * Sx, T + 25.4 * Sy);
			Points[14] = new TPointF(L + 27 * Sx, T + 34.5 * Sy);
			Points[15] = new TPointF(L + 21.4 * Sx, T + 26.2 * Sy);
			Points[16] = new TPointF(L + 17.2 * Sx, T + 38 * Sy);
			Points[17] = new TPointF(L + 15.8 * Sx, T + 27.5 * Sy);
			Points[18] = new TPointF(L + 9.6 * Sx, T + 31 * Sy);
			Points[19] = new TPointF(L + 11.5 * Sx, T + 24.5 * Sy);
			Points[20] = new TPointF(L + 0.2 * Sx, T + 25.5 * Sy);
			Points[21] = new TPointF(L + 7.5 * Sx, T + 20.5 * Sy);
			Points[22] = new TPointF(L + 0 * Sx, T + 15 * Sy);
			Points[23] = new TPointF(L + 9.4 * Sx, T + 13.4 * Sy);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// The text box corners are taken from four vertices after StopStopwatch, so the box
			// follows any change that call made.
			return TUIRectangle.FromLTRB(Points[23].X, Points[1].Y, Points[7].X, Points[19].Y);
		}

		/// <summary>
		/// Twenty-eight-point jagged outline on the same 44 by 38 grid. Its text box is again read
		/// from transformed vertices.
		/// </summary>
		internal TUIRectangle ExtractDate()
		{
			TPointF[] Points = new TPointF[28];
			double Sx = BasicName.Width / 44;
			double Sy = BasicName.Height / 38;
			double L = BasicName.Left;
			double T = BasicName.Top;
			Points[0] = new TPointF(L, T + 22.5 * Sy);
			Points[1] = new TPointF(L + 8 * Sx, T + 20.2 * Sy);
			Points[2] = new TPointF(L + 2.4 * Sx, T + 14.4 * Sy);
			Points[3] = new TPointF(L + 11 * Sx, T + 13.8 * Sy);
			Points[4] = new TPointF(L + 9.1 * Sx, T + 6.2 * Sy);
			Points[5] = new TPointF(L + 17.3 * Sx, T + 11.2 * Sy);
			Points[6] = new TPointF(L + 19.8 * Sx, T + 3.2 * Sy);
			Points[7] = new TPointF(L + 23.4 * Sx, T + 7.5 * Sy);
			Points[8] = new TPointF(L + 30 * Sx, T + 0 * Sy);
			Points[9] = new TPointF(L + 29.7 * Sx, T + 10 * Sy);
			Points[10] = new TPointF(L + 36.6 * Sx, T + 5.5 * Sy);
			Points[11] = new TPointF(L + 33.5 * Sx, T + 11.4 * Sy);
			Points[12] = new TPointF(L + 44 * Sx, T + 11.6 * Sy);
			Points[13] = new TPointF(L + 34.5 * Sx, T + 16.4 * Sy);
			Points[14] = new TPointF(L + 37.2 * Sx, T + 19.8 * Sy);
			Points[15] = new TPointF(L + 33.5 * Sx, T + 21.5 * Sy);
			Points[16] = new TPointF(L + 38.5 * Sx, T + 27.5 * Sy);
			Points[17] = new TPointF(L + 29.9 * Sx, T + 25 * Sy);
			Points[18] = new TPointF(L + 30.5 * Sx, T + 30.5 * Sy);
			Points[19] = new TPointF(L + 24.9 * Sx, T + 28 * Sy);
			Points[20] = new TPointF(L + 23.6 * Sx, T + 33 * Sy);
			Points[21] = new TPointF(L + 20 * Sx, T + 30.5 * Sy);
			Points[22] = new TPointF(L + 17.6 * Sx, T + 34.6 * Sy);
			Points[23] = new TPointF(L + 15.2 * Sx, T + 31.8 * Sy);
			Points[24] = new TPointF(L + 10 * Sx, T + 38 * Sy);
			Points[25] = new TPointF(L + 9.8 * Sx, T + 32 * Sy);
			Points[26] = new TPointF(L + 1.5 * Sx, T + 31.2 * Sy);
			Points[27] = new TPointF(L + 6.6 * Sx, T + 27 * Sy);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			// Text box from the transformed points 3, 5, 17 and 19.
			return TUIRectangle.FromLTRB(Points[3].X, Points[5].Y, Points[17].X, Points[19].Y);
		}

		/// <summary>
		/// Rounded outline with horizontal radius Width/8 and vertical radius Height/2. The
		/// vertical runs therefore have zero length and the ends are half-ellipses. The text box is
		/// inset by a third of each radius.
		/// </summary>
		internal TUIRectangle CountDown()
		{
			double NMap = BasicName.Width / 8.0;
			double RealmName = BasicName.Height / 2.0;

			TPointF[] HistoricSamples = new TPointF[25];

			//start point
			HistoricSamples[0] = new TPointF(BasicName.X + NMap, BasicName.Y);
			// Each IdsAre call still writes its six slots, even where the run length is zero.
			IdsAre(HistoricSamples, 1,NMap, RealmName, 1, BasicName.Width - 2*NMap, 0);
			IdsAre(HistoricSamples, 7, NMap, RealmName, 2, 0, BasicName.Height - 2 * RealmName);

			IdsAre(HistoricSamples, 13, NMap, RealmName, 3, -(BasicName.Width - 2 * NMap), 0);
			IdsAre(HistoricSamples, 19, NMap, RealmName, 0, 0, -(BasicName.Height - 2 * RealmName));


			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X + NMap / 3, BasicName.Y + RealmName / 3, BasicName.Width - 2 * NMap / 3, BasicName.Height - 2 * RealmName / 3);
		}

		/// <summary>
		/// Quadrilateral whose top edge slopes up from 1/5 of the height on the left to the
		/// top-right corner. The text box is the part below the lower end of that slope.
		/// </summary>
		internal TUIRectangle OnMouseUp()
		{
			TPointF[] HistoricSamples = new TPointF[4];
			HistoricSamples[0] = new TPointF(BasicName.X, BasicName.Y + BasicName.Height / 5);
			HistoricSamples[1] = new TPointF(BasicName.Right, BasicName.Y);
			HistoricSamples[2] = new TPointF(BasicName.Right, BasicName.Bottom);
			HistoricSamples[3] = new TPointF(BasicName.Left, BasicName.Bottom);

			TopicSettings.StopStopwatch(ref HistoricSamples, BasicName, RequestTraces);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.ForAccessToken(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}
			TUIRectangle Result = new TUIRectangle(BasicName.X, BasicName.Y + BasicName.Height / 5, BasicName.Width, BasicName.Height * 4 / 5);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Pentagon with the top-left corner cut from (Left, 1/5 height) to (1/5 width, Top).
		/// </summary>
		internal TUIRectangle CaretOpacity1()
		{
			TPointF[] HistoricSamples = new TPointF[5];
			HistoricSamples[0] = new TPointF(BasicName.X, BasicName.Y + BasicName.Height / 5);
			HistoricSamples[1] = new TPointF(BasicName.Left + BasicName.Width / 5, BasicName.Y);
			HistoricSamples[2] = new TPointF(BasicName.Right, BasicName.Top);
			HistoricSamples[3] = new TPointF(BasicName.Right, BasicName.Bottom);
			HistoricSamples[4] = new TPointF(BasicName.Left, BasicName.Bottom);

			TopicSettings.StopStopwatch(ref HistoricSamples, BasicName, RequestTraces);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.ForAccessToken(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}
			TUIRectangle Result = new TUIRectangle(BasicName.X, BasicName.Y + BasicName.Height / 5, BasicName.Width, BasicName.Height * 4 / 5);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Ellipse with an X through it. The diagonals end on the ellipse at 45 degrees from the
		/// center. They are drawn only with a pen and when SendEof returns true for whether a brush
		/// exists.
		/// </summary>
		internal TUIRectangle FindPreferred()
		{
			double MBStartOff = BasicName.Width / 2;
			double NVTableError = BasicName.Height / 2;

			TPointF[] HistoricSamples = LogOnAsync(BasicName.X, BasicName.Y, MBStartOff, NVTableError);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
                
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
					// The ellipse is drawn first so the cross lies on top of the fill.
					if (SendEof(OldPersona != null) && ConvertToTable != null)
					{
						// Mt and Er are the gaps between the rectangle edges and the ellipse
						// points at 45 degrees. For example, a horizontal radius of 50 gives 50*(1
						// - 0.7071) ≈ 14.64.
						double Mt = MBStartOff * Math.Cos(Math.PI / 4);
						Mt = MBStartOff - Mt;
						double Er = NVTableError * Math.Sin(Math.PI / 4);
						Er = NVTableError - Er;

						CallFilters.GetReadPoint(ConvertToTable, BasicName.Left + Mt, BasicName.Top + Er, BasicName.Right - Mt , BasicName.Bottom - Er);
						CallFilters.GetReadPoint(ConvertToTable, BasicName.Right - Mt, BasicName.Top + Er, BasicName.Left + Mt, BasicName.Bottom - Er);

					}
				}
			}

			return new TUIRectangle(BasicName.X + MBStartOff / 3, BasicName.Y + NVTableError / 3, BasicName.Width - 2 * MBStartOff / 3, BasicName.Height - 2 * NVTableError / 3);
		}

		/// <summary>
		/// Ellipse with a plus sign through its center, drawn under the same conditions as
		/// FindPreferred.
		/// </summary>
		internal TUIRectangle FlushLog()
		{
			double MBStartOff = BasicName.Width / 2;
			double NVTableError = BasicName.Height / 2;

			TPointF[] HistoricSamples = LogOnAsync(BasicName.X, BasicName.Y, MBStartOff, NVTableError);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
					if (SendEof(OldPersona != null) && ConvertToTable != null)
					{
						CallFilters.GetReadPoint(ConvertToTable, BasicName.Left + MBStartOff, BasicName.Top, BasicName.Left + MBStartOff, BasicName.Bottom);
						CallFilters.GetReadPoint(ConvertToTable, BasicName.Left, BasicName.Top + NVTableError, BasicName.Right, BasicName.Top + NVTableError);
					}
				}
			}

			return new TUIRectangle(BasicName.X + MBStartOff / 3, BasicName.Y + NVTableError / 3, BasicName.Width - 2 * MBStartOff / 3, BasicName.Height - 2 * NVTableError / 3);
		}

		/// <summary>
		/// Four-point crossing polygon. The order top-left, bottom-right, bottom-left, top-right
		/// makes the two diagonals cross, forming two triangles joined at the center, closed by the
		/// top and bottom edges.
		/// </summary>
		internal TUIRectangle ExecuteBatch()
		{
			TPointF[] HistoricSamples = new TPointF[4];
			HistoricSamples[0] = new TPointF(BasicName.Left,  BasicName.Top);
			HistoricSamples[1] = new TPointF(BasicName.Right,  BasicName.Bottom);
			HistoricSamples[2] = new TPointF(BasicName.Left,  BasicName.Bottom);
			HistoricSamples[3] = new TPointF(BasicName.Right,  BasicName.Top);


			TopicSettings.StopStopwatch(ref HistoricSamples, BasicName, RequestTraces);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.ForAccessToken(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}


			TUIRectangle Result = new TUIRectangle(BasicName.Left + BasicName.Width / 4, BasicName.Top + BasicName.Height / 4, BasicName.Width / 2, BasicName.Height / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Diamond through the edge midpoints with a horizontal line across its middle. The line is
		/// drawn only with a pen and when SendEof returns true for whether a brush exists.
		/// </summary>
		internal TUIRectangle Test0x0()
		{
			double MBStartOff = BasicName.Width / 2;
			double NVTableError = BasicName.Height / 2;

			TPointF[] HistoricSamples = new TPointF[4];
			HistoricSamples[0] = new TPointF(BasicName.Left + MBStartOff,  BasicName.Top);
			HistoricSamples[1] = new TPointF(BasicName.Right, BasicName.Top + NVTableError);
			HistoricSamples[2] = new TPointF(BasicName.Left + MBStartOff, BasicName.Bottom);
			HistoricSamples[3] = new TPointF(BasicName.Left, BasicName.Top + NVTableError);
            
			TopicSettings.StopStopwatch(ref HistoricSamples, BasicName, RequestTraces);
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.ForAccessToken(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
					if (SendEof(OldPersona != null) && ConvertToTable != null)
					{
						CallFilters.GetReadPoint(ConvertToTable, BasicName.Left, BasicName.Top + NVTableError, BasicName.Right, BasicName.Top + NVTableError);
					}
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.Left + BasicName.Width / 4, BasicName.Top + BasicName.Height / 4, BasicName.Width / 2, BasicName.Height / 2);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Triangle like DisableAsync but with BufferOffset true, so the apex sits on the lower
		/// edge, half the width in from the start.
		/// </summary>
		internal TUIRectangle LongStringTest()
		{
			double Offset = BasicName.Width * 0.5;
			CreateDB(Offset, true);

			TUIRectangle Result = new TUIRectangle(BasicName.Left + BasicName.Width / 3.65, BasicName.Top, BasicName.Width * 0.452054794520548, BasicName.Height / 3.0);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Outline whose left end bulges outward and whose right end curves inward. It is first
		/// built as a rounded shape whose right arcs bulge past the right edge by arrowWidth, then
		/// those slots are reflected.
		/// </summary>
		internal TUIRectangle HashElements()
		{
			double arrowWidth = BasicName.Width/6;
			double arrowHeight = BasicName.Height/2;

			TPointF[] HistoricSamples = new TPointF[25];

			HistoricSamples[0] = new TPointF(BasicName.X + arrowWidth, BasicName.Y);
			IdsAre(HistoricSamples, 1, arrowWidth, arrowHeight, 1, BasicName.Width - arrowWidth, 0);
			IdsAre(HistoricSamples, 7, arrowWidth, arrowHeight, 2, 0, BasicName.Height - 2 * arrowHeight);

			IdsAre(HistoricSamples, 13, arrowWidth, arrowHeight, 3, -(BasicName.Width - arrowWidth), 0);
			IdsAre(HistoricSamples, 19, arrowWidth, arrowHeight, 0, 0, -(BasicName.Height - 2 * arrowHeight));

			// Points[3] lies on the right edge, because the top run covers Width - arrowWidth from
			// x + arrowWidth.
			double  TempVar = HistoricSamples[3].X;
			// Slots 4 to 13 hold the right-hand arcs and the zero-length run between them.
			// Reflecting them across the right edge turns the outward bulge inward. Points on the
			// axis stay where they are.
			for (int j = 4; j < 14; j++ ) HistoricSamples[j].X = TempVar *2- HistoricSamples[j].X;
			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X + arrowWidth / 3, BasicName.Y + arrowHeight / 3, BasicName.Width - 4 * arrowWidth / 3, BasicName.Height - 2.0 * arrowHeight / 3);
		}

		/// <summary>
		/// Outline with a straight top-left and bottom-left and a half-ellipse on the right. It is
		/// built from two rounded corners of radius half the width, then straight groups back along
		/// the bottom and up the left side. The nineteen slots keep the start-plus-triples layout.
		/// </summary>
		internal TUIRectangle MiDarkBlue()
		{
			double MBToStr = BasicName.Width / 2;
			double SpecialParamTest = BasicName.Height / 2;

			TPointF[] HistoricSamples = new TPointF[19];
			HistoricSamples[0] = new TPointF(BasicName.X, BasicName.Y);
			IdsAre(HistoricSamples, 1, MBToStr, SpecialParamTest, 1, BasicName.Width - MBToStr, 0);
			IdsAre(HistoricSamples, 7, MBToStr, SpecialParamTest, 2, 0, BasicName.Height - 2 * SpecialParamTest);

			// Slots 13 to 15 run straight to the bottom-left corner, and slots 16 to 18 run
			// straight back to the start.
			HistoricSamples[13] = HistoricSamples[12];
			HistoricSamples[14] = new TPointF(BasicName.Left , BasicName.Bottom);
			HistoricSamples[15] = HistoricSamples[14];
			HistoricSamples[16] = HistoricSamples[15];
			HistoricSamples[17] = HistoricSamples[0];
			HistoricSamples[18] = HistoricSamples[0];

			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X, BasicName.Y + SpecialParamTest / 3, BasicName.Width - MBToStr / 3, BasicName.Height - 2 * SpecialParamTest / 3);
		}
		
		/// <summary>
		/// Outline with a rounded right end and a left side that meets in a point at mid-height.
		/// The right corners use radius Width/6, and the flat top and bottom start Width/6 in from
		/// the left. There are 22 slots: the start, four six-slot corner pieces minus two, and
		/// straight groups to the bottom-left, the left point and back to the start.
		/// </summary>
		internal TUIRectangle OnModulesAdded()
		{
			double MBToStr = BasicName.Width / 6;
			double SpecialParamTest = BasicName.Height / 2;

			double LogSetup = BasicName.Width/6;

			// 4*3 + 10 = 22, matching the highest slot written, 21.
			TPointF[] HistoricSamples = new TPointF[(4) * 3 + 10];
			HistoricSamples[0] = new TPointF(BasicName.X + LogSetup, BasicName.Y);
			IdsAre(HistoricSamples, 1, MBToStr, SpecialParamTest, 1, BasicName.Width - MBToStr - LogSetup, 0);
			IdsAre(HistoricSamples, 7, MBToStr, SpecialParamTest, 2, 0, BasicName.Height - 2 * SpecialParamTest);

			HistoricSamples[13] = HistoricSamples[12];
			HistoricSamples[14] = new TPointF(BasicName.Left + LogSetup, BasicName.Bottom);
			HistoricSamples[15] = HistoricSamples[14];
			HistoricSamples[16] = HistoricSamples[15];
			HistoricSamples[17] = new TPointF(BasicName.Left , BasicName.Top + BasicName.Height/2);
			HistoricSamples[18] = HistoricSamples[17];
			HistoricSamples[19] = HistoricSamples[17];
			HistoricSamples[20] = HistoricSamples[0];
			HistoricSamples[21] = HistoricSamples[0];


			using (TUIBrush OldPersona = StructComplex())
			{
				using (TUIPen ConvertToTable = ReadNDigits())
				{
					CallFilters.MaskAvg(ConvertToTable, OldPersona, HistoricSamples, GetNameButton);
				}
			}

			return new TUIRectangle(BasicName.X + LogSetup, BasicName.Y, BasicName.Width - MBToStr - LogSetup, BasicName.Height);
		}

		/// <summary>
		/// Pentagon whose lower edges meet in a point at the bottom center, 1/5 of the height below
		/// the sides. The text box is the rectangular upper four fifths.
		/// </summary>
		internal TUIRectangle BitCount()
		{
			TPointF[] Points = new TPointF[5];
			Points[0] = new TPointF(BasicName.X, BasicName.Y);
			Points[1] = new TPointF(BasicName.Right, BasicName.Y);
			Points[2] = new TPointF(BasicName.Right, BasicName.Bottom - BasicName.Height / 5);
			Points[3] = new TPointF(BasicName.Left + BasicName.Width / 2, BasicName.Bottom);
			Points[4] = new TPointF(BasicName.Left, BasicName.Bottom - BasicName.Height / 5);
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
				}
			}

			TUIRectangle Result = new TUIRectangle(BasicName.X, BasicName.Y, BasicName.Width, BasicName.Height * 4 / 5);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		internal TUIRectangle HasCondition()
		{
			bool DidBrush = false;
			using (TUIBrush OldPersona = StructComplex())
			{
				if (OldPersona != null) 
				{
					CallFilters.DeleteToken(OldPersona, BasicName, GetNameButton);
					DidBrush = true;
				}
			}

			using (TUIPen ConvertToTable = ReadNDigits())
			{
				// DidBrush records whether a fill was actually drawn, for SendEof.
				if (ConvertToTable != null && GetNameButton == TClippingStyle.None && SendEof(DidBrush))
				{
					CallFilters.SetBatchSize(ConvertToTable, BasicName.X, BasicName.Y, BasicName.Width, BasicName.Height);
					CallFilters.GetReadPoint(ConvertToTable, BasicName.X + BasicName.Width * 5.0 / 41, BasicName.Top, BasicName.Left + BasicName.Width * 5.0 / 41, BasicName.Bottom);
					CallFilters.GetReadPoint(ConvertToTable, BasicName.Right - BasicName.Width * 5.0 / 41, BasicName.Top, BasicName.Right - BasicName.Width * 5.0 / 41, BasicName.Bottom);
				}
			}
			// 0.7560975609756098 equals 1 - 2*5/41, the width left between the two lines.
			TUIRectangle Result = new TUIRectangle(BasicName.X + BasicName.Width * 5.0 / 41, BasicName.Y, BasicName.Width * 0.7560975609756098, BasicName.Height);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Rectangle with a vertical line at 1/5 of the width and a horizontal line at 1/5 of the
		/// height. The text box is the area right of and below them, drawn under the same
		/// conditions as HasCondition.
		/// </summary>
		internal TUIRectangle NameChange()
		{
			bool DidBrush = false;
			using (TUIBrush OldPersona = StructComplex())
			{
				if (OldPersona != null) 
				{
					CallFilters.DeleteToken(OldPersona, BasicName, GetNameButton);
					DidBrush = true;
				}
			}

			using (TUIPen ConvertToTable = ReadNDigits())
			{
				if (ConvertToTable != null && GetNameButton == TClippingStyle.None && SendEof(DidBrush))
				{
					CallFilters.SetBatchSize(ConvertToTable, BasicName.X, BasicName.Y, BasicName.Width, BasicName.Height);
					CallFilters.GetReadPoint(ConvertToTable, BasicName.X + BasicName.Width / 5, BasicName.Top, BasicName.Left + BasicName.Width / 5, BasicName.Bottom);
					CallFilters.GetReadPoint(ConvertToTable, BasicName.Left, BasicName.Top + BasicName.Height / 5, BasicName.Right, BasicName.Top + BasicName.Height / 5);
				}
			}
			TUIRectangle Result = new TUIRectangle(BasicName.X + BasicName.Width / 5, BasicName.Y + BasicName.Height / 5, BasicName.Width * 4.0 / 5, BasicName.Height * 4.0 / 5);
			TopicSettings.TryProcess(ref Result, BasicName, RequestTraces);
			return Result;
		}

		/// <summary>
		/// Splits the pSegmentInfo byte buffer into path segments over the already-scaled vertex
		/// points. Entries are two bytes each and start at offset 6. Each DecodeCookie call
		/// consumes entries up to an end entry, and the loop's += 2 then steps past it. Only
		/// segments whose FatalTest returns true are kept. A missing buffer gives null, which
		/// ReadRegex treats as nothing to draw.
		/// </summary>
		private static SystemStart[] TestCAsA(TPointF[] IsVerified, TShapeProperties TestConnection)
		{
			// Null means the shape has no segment information.
			byte[] Buff = TestConnection.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (Buff == null) return null;

			// Offset 6 skips the buffer header, the same layout as the vertex buffer.
			int MustUpdate = 6;
			int CreatePopUp = 0;
			List<SystemStart> IsDataSync = new List<SystemStart>();
			// CreatePopUp is the vertex cursor, shared by ref so each segment continues where the
			// previous one stopped.
			for(;MustUpdate < Buff.Length; MustUpdate +=2 )
			{
				SystemStart YesResized = DecodeCookie(IsVerified, Buff, ref MustUpdate, ref CreatePopUp);
				// Segments that fail decoding come back as an all-false SystemStart.
				if (YesResized.FatalTest())
				{
					IsDataSync.Add(YesResized);
				}
			}

			return IsDataSync.ToArray();
		}

		/// <summary>
		/// Decodes one segment into point lists in the start-plus-triples layout. Each entry's high
		/// 3 bits of the second byte give the kind, and the remaining 13 bits with the first byte
		/// give a count; for example, bytes 0x03 and 0x20 give kind 1 and count 3. ChunkHeader
		/// entries go to Base64Member and all other kinds to GetCertificate. A GetCertificate
		/// failure abandons the segment. The result's Prepare1 holds one array per closed or
		/// finished sub-path.
		/// </summary>
		private static SystemStart DecodeCookie(TPointF[] HookLast, byte[] ChildId, ref int PerCopySize, ref int StrLast)
		{
			// By default the segment is treated as both stroked and filled, unless escape entries
			// clear those flags.
			SystemStart SpeedDoneValue = new SystemStart(false, true, true);
			List<TPointF> FineForStart = new List<TPointF>();
			List<TPointF[]> LinStyle = new List<TPointF[]>();
			bool UrlToken = false;

			int OraFormIndex = StrLast;
			// Stops at the end of the buffer or at an end entry, which GetCertificate reports
			// through UrlToken.
			while (PerCopySize + 1 < ChildId.Length && !UrlToken)
			{
				byte PopupObjSize = ChildId[PerCopySize];
				byte DataForSec = ChildId[PerCopySize+1];
				// Kind is the top three bits of the second byte.
				CompileTask HelpTopic = (CompileTask)(DataForSec >> 5);
				// Count uses 13 bits, so it can reach 8191.
				int CompiledProperty = ((DataForSec & 0x1f) << 8) | PopupObjSize;
				if (HelpTopic == CompileTask.ChunkHeader)
				{
					Base64Member(HookLast, FineForStart, PopupObjSize, DataForSec, ref StrLast, OraFormIndex, ref SpeedDoneValue);
				}
				else if(! GetCertificate(HookLast, ref  StrLast, LinStyle, ref FineForStart, HelpTopic, CompiledProperty, ref SpeedDoneValue, out UrlToken)) return new SystemStart(false, false, false);

				// The cursor is not advanced past an end entry, so TestCAsA's += 2 moves past it.
				if (! UrlToken) PerCopySize = PerCopySize + 2;
			}

			// Points still pending when the segment ends become its last sub-path.
			if (FineForStart.Count > 0) LinStyle.Add(FineForStart.ToArray());			
			SpeedDoneValue.Prepare1 = LinStyle.ToArray();
			
			return SpeedDoneValue;
		}


		/// <summary>
		/// Applies one non-escape entry TabsDisc times. BufferStream adds a straight group to the
		/// next vertex. CaseClauseRole adds the next three vertices as a group. Lpart adds one
		/// vertex as a new start. MinusRole marks UrlTemplate and closes the current sub-path.
		/// TargetObject closes it and sets RenderImpl to end the segment. It returns false on an
		/// unknown kind or when the vertex index leaves the array, and DecodeCookie then drops the
		/// segment.
		/// </summary>
		private static bool GetCertificate(TPointF[] FixControl, ref int Tetransformidx, List<TPointF[]> CountTables, ref List<TPointF> Shared, CompileTask SignalHaveDataOld, int TabsDisc, ref SystemStart InLastSeen, out bool RenderImpl)
		{
			RenderImpl = false;

			// A count of zero still applies the entry once.
			if (TabsDisc == 0) TabsDisc = 1;
			
			for (int j = 0; j < TabsDisc; j++)
			{
				switch(SignalHaveDataOld)
				{
					case CompileTask.ChunkHeader: 
						break;
					// A straight group needs an existing point to start from, so an empty sub-path
					// or vertex index 0 fails.
					case CompileTask.BufferStream:
						if (Tetransformidx < 1 || Tetransformidx >= FixControl.Length) return false;
					
						if (Shared.Count < 1) return false;

						Shared.Add(Shared[Shared.Count - 1]);
						Shared.Add(FixControl[Tetransformidx]);
						Shared.Add(FixControl[Tetransformidx]);
						Tetransformidx++;
						break;
					// A three-vertex group must fit entirely in the array.
					case CompileTask.CaseClauseRole:
						if (Tetransformidx < 1 || Tetransformidx + 2 >= FixControl.Length) return false;
										
						Shared.Add(FixControl[Tetransformidx]);
						Shared.Add(FixControl[Tetransformidx+1]);
						Shared.Add(FixControl[Tetransformidx+2]);
						
						Tetransformidx += 3;
						
						break;
					// Adds a single vertex, which begins a sub-path.
					case CompileTask.Lpart:
						
						if (Tetransformidx >= FixControl.Length) return false;
										
						Shared.Add(FixControl[Tetransformidx]);
						Tetransformidx++;
						
						break;
					// Shared is replaced, not cleared, because the finished array already went
					// into CountTables. The parameter is passed by ref for that reason.
					case CompileTask.MinusRole:
						
						InLastSeen.UrlTemplate = true;
						if (Shared.Count > 0)
						{
							CountTables.Add(Shared.ToArray());
							Shared = new List<TPointF>();
						}
						break;
					// Ends the segment. The current sub-path is stored so nothing is lost.
					case CompileTask.TargetObject:
						
						RenderImpl = true;
						if (Shared.Count > 0)
						{
							CountTables.Add(Shared.ToArray());
							Shared = new List<TPointF>();
						}
						break;
					// Any other kind is treated as invalid data.
					default:

						return false;
				}
			
			}

			return true;
		}

		/// <summary>
		/// Handles an escape entry. The low 5 bits of the second byte pick the escape and End is
		/// its count. Several escapes just skip End vertices. CtorInfo and CLSCompliant add End/4
		/// arcs built from four vertices each, swept one way, while SaveFinished and MarginControl
		/// sweep the other way. NameComparer copies End vertices as they are. SubjFillType clears
		/// the segment's fill flag and InlineType clears its stroke flag, which ReadRegex checks
		/// through Network and WithEvents.
		/// </summary>
		private static bool Base64Member(TPointF[] MaxSearchIndex, List<TPointF> WriteTo, byte End, byte Distinct, ref int MinSearchIndex, int FirstIndex, ref SystemStart NextMatch)
		{
			// Only the low 5 bits matter here. The top 3 are the ChunkHeader kind that routed the
			// entry to this method.
			GradientType Unknown = (GradientType)(Distinct & 0x1f);
			int PopupWriteNCBaseline = End;
			switch(Unknown)
			{
				// These escapes carry no drawing data but still consume End vertices.
				case GradientType.LastLineStart:
				case GradientType.StackBefore:
				case GradientType.StateExpanded:
					MinSearchIndex = MinSearchIndex + PopupWriteNCBaseline; 
					break;
				// Each arc consumes four vertices. The range check stops before reading past the
				// array.
				case GradientType.CtorInfo:
				case GradientType.CLSCompliant:
					for (int a = 0; a < PopupWriteNCBaseline/4; a++ )
					{
						if (MinSearchIndex < 0 || MinSearchIndex + 3 >= MaxSearchIndex.Length) 
						{
							return false;
						}

						OnViewCreate(MaxSearchIndex, WriteTo, MinSearchIndex, false);
						
						MinSearchIndex = MinSearchIndex + 4;
					}
					break;
				// Same as above but with StartToEnd true, so the sweep direction differs.
				case GradientType.SaveFinished:
				case GradientType.MarginControl:
					for (int a = 0; a < PopupWriteNCBaseline/4; a++ )
					{
						if (MinSearchIndex < 0 || MinSearchIndex + 3 >= MaxSearchIndex.Length) 
						{
							return false;
						}
						OnViewCreate(MaxSearchIndex, WriteTo, MinSearchIndex, true);
						
						MinSearchIndex = MinSearchIndex + 4;
					}
					break;
				// Also skipped, consuming End vertices.
				case GradientType.ByRefSym:
				case GradientType.ColonAssign:
					MinSearchIndex = MinSearchIndex + PopupWriteNCBaseline;
					break;
				// Copies raw vertices straight into the path, stopping early at the end of the
				// array.
				case GradientType.NameComparer:
					for (int a = 0; a < PopupWriteNCBaseline && MinSearchIndex + a < MaxSearchIndex.Length; a++)
					{
						WriteTo.Add(MaxSearchIndex[MinSearchIndex + a]);
					}
					MinSearchIndex = MinSearchIndex + PopupWriteNCBaseline;
					break;
				// Clears the fill flag, so ReadRegex passes a null brush for this segment.
				case GradientType.SubjFillType:
					NextMatch.Network = false;
					break;
				// Clears the stroke flag, so ReadRegex passes a null pen for this segment.
				case GradientType.InlineType:
					NextMatch.WithEvents = false;
					break;
				default:
					MinSearchIndex = MinSearchIndex + PopupWriteNCBaseline;
					break;
			}
			return true;
		}

		/// <summary>
		/// Appends an elliptical arc defined by four vertices. The first two are opposite corners
		/// of the bounding box, and the third and fourth fix the start and end angles, measured
		/// from the center. For example, box (0,0)-(20,10) gives center (10,5) and radii 10 and 5.
		/// </summary>
		private static void OnViewCreate(TPointF[] Points, List<TPointF> Path, int Index, bool StartToEnd)
		{
			// The center is the midpoint of the two box corners.
			double CenterX = (Points[Index].X + Points[Index + 1].X) / 2;
			double CenterY = (Points[Index].Y + Points[Index + 1].Y) / 2;
			double RadiusX = Math.Abs(Points[Index].X - CenterX);
			double RadiusY = Math.Abs(Points[Index].Y - CenterY);
			// Atan2 takes dy first, so the angles follow the canvas's y-down axis.
			double StartAngle = Math.Atan2(Points[Index + 2].Y - CenterY, Points[Index + 2].X - CenterX);
			double EndAngle = Math.Atan2(Points[Index + 3].Y - CenterY, Points[Index + 3].X - CenterX);
			double FromAngle = StartToEnd ? StartAngle : EndAngle;
			double ToAngle = StartToEnd ? EndAngle : StartAngle;

			// GatherVisitor.NoColumnMapper returns the arc's points. ReadRegex's other calls use
			// it with 0 to 2π for full circles.
			TPointF[] Arc = GatherVisitor.NoColumnMapper(CenterX, CenterY, RadiusX, RadiusY, 0, FromAngle, ToAngle);
			// Generated from EndAngle to StartAngle and then reversed, so the list still begins at
			// the StartAngle end.
			if (!StartToEnd) Array.Reverse(Arc);

			// A non-empty path gets a straight group ending at the arc's first point: two copies
			// of the current last point, then the arc's start. An empty path gets the arc's start
			// three times, so the layout stays start-plus-triples either way.
			if (Path.Count > 0)
			{
				Path.Add(Path[Path.Count - 1]);
				Path.Add(Path[Path.Count - 1]);
			}
			else
			{
				Path.Add(Arc[0]);
				Path.Add(Arc[0]);
				Path.Add(Arc[0]);
			}
			Path.AddRange(Arc);
		}

		/// <summary>
		/// Draws a freeform shape from its vertex buffer. Vertices are read by element size, each
		/// coordinate may name a guide resolved by HandleWShown, and they are mapped from the
		/// geometry box into BasicName. shapePath (default 4) then picks how they are drawn. The
		/// full rectangle is always returned.
		/// </summary>
		internal TUIRectangle ReadRegex()
		{
			// The geometry box defaults to 0..21600 on both axes. For example, a vertex at 10800
			// on a 200-wide shape maps to Left + 100.
			double GeoLeft = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double GeoRight = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double GeoTop = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double GeoBottom = RequestTraces.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);
			double GeoWidth = GeoRight - GeoLeft;
			double GeoHeight = GeoBottom - GeoTop;

			byte[] Vertices = RequestTraces.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			// A degenerate geometry box or a buffer with no data after its 6-byte header draws
			// nothing.
			if (Vertices == null || GeoWidth == 0 || GeoHeight == 0 || Vertices.Length <= 6) return BasicName;

			// The element size is the 16-bit value at offset 4, and the count is at offset 0.
			int VertexSize = BitConverter.ToUInt16(Vertices, 4);
			byte[] Guides = RequestTraces.ShapeOptions.AsByteArray(TShapeOption.pGuides);
			// A negative count is treated as zero.
			int VertexCount = BitConverter.ToInt16(Vertices, 0);
			if (VertexCount < 0) VertexCount = 0;
			// BytesPerVertex is 0 for an unknown element size. The count is then not limited, and
			// GetDialogUrl returns (0,0) for every vertex without reading.
			int BytesPerVertex = VertexSize == 2 ? 2 : VertexSize == 8 ? 8 : (VertexSize == 4 || VertexSize == 0xFFF0) ? 4 : 0;
			// Limits the count to what the buffer holds. For example, 30 data bytes with 4-byte
			// vertices allow at most 7.
			if (BytesPerVertex > 0 && VertexCount > (Vertices.Length - 6) / BytesPerVertex) VertexCount = (Vertices.Length - 6) / BytesPerVertex;
			TPointF[] Points = new TPointF[VertexCount];
			for (int i = 0; i < Points.Length; i++)
			{
				TPoint Vertex = GetDialogUrl(Vertices, i, VertexSize);
				// Each coordinate is resolved, then shifted by the box origin and scaled by shape
				// size over box size.
				Points[i] = new TPointF(BasicName.Left + BasicName.Width * (HandleWShown(Vertex.X, Guides, 0, RequestTraces, BasicName, GeoWidth, GeoHeight) - GeoLeft) / GeoWidth, BasicName.Top + BasicName.Height * (HandleWShown(Vertex.Y, Guides, 0, RequestTraces, BasicName, GeoWidth, GeoHeight) - GeoTop) / GeoHeight);
			}
			TopicSettings.StopStopwatch(ref Points, BasicName, RequestTraces);

			using (TUIBrush Brush = StructComplex())
			{
				using (TUIPen Pen = ReadNDigits())
				{
					// The cases differ in whether the outline goes through GetDocuments,
					// ForAccessToken, MaskAvg or the segment path, and in whether arrowheads are
					// added.
					RegisterAbout PathKind = (RegisterAbout)RequestTraces.ShapeOptions.AsLong(TShapeOption.shapePath, 4);
					switch (PathKind)
					{
						// Fill and outline are drawn separately: the outline only without
						// clipping, the fill with a null pen, and then arrowheads.
						case RegisterAbout.BottomHeight:
							if (GetNameButton == TClippingStyle.None) CallFilters.GetDocuments(Pen, Points);
							if (Brush != null) CallFilters.ForAccessToken(null, Brush, Points, GetNameButton);
							if (Pen != null) AppendRecordTo(CallFilters, Pen, RequestTraces, Points, GetNameButton);
							break;

						// One call draws both fill and outline.
						case RegisterAbout.CachedInterest:
							CallFilters.ForAccessToken(Pen, Brush, Points, GetNameButton);
							break;

						// Curve outline first with the pen, then a brush-only fill, then
						// arrowheads.
						case RegisterAbout.Radius:
							CallFilters.MaskAvg(Pen, null, Points, GetNameButton);
							if (Brush != null) CallFilters.MaskAvg(null, Brush, Points, GetNameButton);
							if (Pen != null) AppendRecordTo(CallFilters, Pen, RequestTraces, Points, GetNameButton);
							break;

						// One curve call with both pen and brush.
						case RegisterAbout.InstanceOnly:
							CallFilters.MaskAvg(Pen, Brush, Points, GetNameButton);
							break;

						// Segment-based drawing. Each segment gets the pen and brush only if its
						// stroke and fill flags are still set.
						case RegisterAbout.DesiredLength:
							SystemStart[] Segments = TestCAsA(Points, RequestTraces);
							if (Segments == null) return BasicName;
							for (int i = 0; i < Segments.Length; i++)
							{
								SystemStart Segment = Segments[i];
								// A segment that cleared its stroke flag is filled only and gets
								// no arrowheads.
								TUIPen SegmentPen = Segment.WithEvents ? Pen : null;
								TUIBrush SegmentBrush = Segment.Network ? Brush : null;
								if (Segment.Prepare1 == null) return BasicName;
								CallFilters.BindAll(SegmentPen, SegmentBrush, Segment.Prepare1, GetNameButton);
								if (SegmentPen != null && !Segment.UrlTemplate) AppendRecordTo(CallFilters, Pen, RequestTraces, Points, GetNameButton);
							}
							break;
					}
				}
			}

			return BasicName;
		}

		/// <summary>
		/// Resolves a vertex or guide value. Values from 0x80000000 to 0x8000007F (as unsigned)
		/// name guide 0 to 127. Any other value is returned as a literal. A guide is eight bytes at
		/// offset 6 + index*8: an operation word, then three 16-bit parameters. A missing or short
		/// guide buffer gives 0. Only 32-bit vertices can carry a guide reference, because the
		/// smaller element sizes never produce values in that range.
		/// </summary>
		private static double HandleWShown(int hasChecked, byte[] TrachScript, int ConverterIndexF, TShapeProperties LinkedService, TUIRectangle FlexProps, double ShowErrorLogic, double ErrorIsProcess)
		{
			// Depth beyond 128 returns 0, which ends chains of guides that refer to each other.
			if (ConverterIndexF > 128) return 0; //Recursive...

			uint SourceContext = (uint)hasChecked;
			// The unsigned cast lets negative ints such as (int)0x80000001 fall inside the guide
			// range, here guide 1.
			if (SourceContext < 0x80000000 || SourceContext > 0x8000007F)
			{
				return hasChecked;
			}

			// The index is now the guide number.
			SourceContext-=0x80000000;
			if (TrachScript == null) return 0;
			
			// For example, guide 2 occupies bytes 22 to 29.
			int MyTclassLenght = 6 + (int) SourceContext*8;
			if (MyTclassLenght + 8 > TrachScript.Length) return 0;
			ushort TagResult = BitConverter.ToUInt16(TrachScript, MyTclassLenght);
			// The low 13 bits select the operation.
			FakeViewEngine NestedOption = (FakeViewEngine) (TagResult & 0x1FFF);
			// Bits 13, 14 and 15 mark whether the first, second and third parameters are
			// references that FileSearch must resolve, rather than literal numbers.
			bool CurrTag = ((TagResult >> 13) & 1) != 0;
			bool LinCnt = ((TagResult >> 14) & 1) != 0;
			bool ConvertLayer = ((TagResult >> 15) & 1) != 0;
			// All three parameters are resolved before the operation is chosen, even ones it
			// ignores.
			double LogNo1 = FileSearch(BitConverter.ToUInt16(TrachScript, MyTclassLenght + 2), CurrTag, TrachScript, ConverterIndexF, LinkedService, FlexProps, ShowErrorLogic, ErrorIsProcess);
			double LogNo2 = FileSearch(BitConverter.ToUInt16(TrachScript, MyTclassLenght + 4), LinCnt, TrachScript, ConverterIndexF, LinkedService, FlexProps, ShowErrorLogic, ErrorIsProcess);
			double LogNo3 = FileSearch(BitConverter.ToUInt16(TrachScript, MyTclassLenght + 6), ConvertLayer, TrachScript, ConverterIndexF, LinkedService, FlexProps, ShowErrorLogic, ErrorIsProcess);

			switch( NestedOption )
			{
				case  FakeViewEngine.QueryFlags: return LogNo1 + LogNo2 - LogNo3;
				// A zero divisor gives 0 instead of infinity.
				case  FakeViewEngine.ColumnIntProp1: return LogNo3 == 0 ? 0 : LogNo1 *LogNo2 / LogNo3;
				case  FakeViewEngine.Baseline: return (LogNo1 + LogNo2) / 2;
				case  FakeViewEngine.Streams: return Math.Abs(LogNo1);
				case  FakeViewEngine.SymbolReader: return Math.Min(LogNo1, LogNo2);
				case  FakeViewEngine.UpperBound: return Math.Max(LogNo1, LogNo2);
				case  FakeViewEngine.MaxToken: return (LogNo1 > 0) ? LogNo2 : LogNo3;
				case  FakeViewEngine.LightResource: return Math.Sqrt(Math.Pow(LogNo1, 2) + Math.Pow(LogNo2, 2) + Math.Pow(LogNo3, 2));
				// Angle inputs go through FindTool before the trigonometric functions. Unknown
				// operations fall through and return 0.
				case  FakeViewEngine.Master: return Math.Atan2(FindTool(LogNo2), FindTool(LogNo1));
				case  FakeViewEngine.FakeDnsEntries: return LogNo1 * Math.Sin(FindTool(LogNo2));
				case  FakeViewEngine.ServerRegex: return LogNo1 *Math.Cos(FindTool(LogNo2));
				case  FakeViewEngine.StringField4: return LogNo1 *Math.Cos(Math.Atan2(FindTool(LogNo3), FindTool(LogNo2)));
				case  FakeViewEngine.TypeResolver: return LogNo1 *Math.Sin(Math.Atan2(FindTool(LogNo3), FindTool(LogNo2)));
				case FakeViewEngine.AlphaChannel: return Math.Sqrt(LogNo1);
				case FakeViewEngine.MarkerPen: return LogNo1 + (LogNo2 * 0x10000) - (LogNo3 * 0x10000);
				case FakeViewEngine.AddBundles: return LogNo3 * Math.Sqrt(1 - Math.Pow(LogNo1 / LogNo2, 2));
				case FakeViewEngine.Command: return LogNo1 * Math.Tan(FindTool(LogNo2));
			} 

			return 0;
		}

		/// <summary>
		/// Passes the value through TShapeOptionList.EmitWriteField and multiplies by π/180, so the
		/// result is used as radians. For example, if EmitWriteField returned 90, the result would
		/// be π/2.
		/// </summary>
		private static double FindTool(double sResult) 
		{
			return TShapeOptionList.EmitWriteField((long) sResult) * (Math.PI)/180;
		}

		/// <summary>
		/// Resolves one guide parameter. A parameter not flagged as a reference is its literal
		/// 16-bit value. A reference returns one of several values: half or all of the geometry
		/// width or height (320 to 323), one of the eight adjust values (327 to 334), xLimo or
		/// yLimo (339, 340), 0 (508, 1271), or the shape width divided by 1.3333333333333333
		/// (1272). Codes 0x400 to 0x47F point to another guide.
		/// </summary>
		private static double FileSearch(ushort LogNo1, bool SNCategory, byte[] Item2, int Depth, TShapeProperties UserClose, TUIRectangle SharedWith, double IsInherited, double EVTYPE_UPDATE) 
		{
			// Literal parameters are passed through unchanged.
			if (SNCategory == false) return LogNo1;
			double SecretName = 0;
			switch(LogNo1)
			{
				// IsInherited and EVTYPE_UPDATE hold the geometry width and height handed down
				// from ReadRegex.
				case 320: return IsInherited / 2;
				case 321: return EVTYPE_UPDATE / 2;
				case 322: return IsInherited;
				case 323: return EVTYPE_UPDATE;
				// Adjust values default to 0 here, unlike the shape methods above, which supply
				// their own defaults.
				case 327: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
				case 328: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
				case 329: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
				case 330: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
				case 331: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
				case 332: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
				case 333: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
				case 334: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
				// The default 0x80000000 would itself fall in the guide-reference range if it were
				// resolved again.
				case 339: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
				case 340: return UserClose.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);
				// SecretName is never assigned, so both codes return 0.
				case 508: return SecretName;
				case 1271: return SecretName;
				case 1272: return SharedWith.Width / 1.3333333333333333;

				default:
				// For example, code 0x402 resolves guide 2 one level deeper, so the depth check in
				// HandleWShown bounds the recursion.
				if (LogNo1 >= 0x400 && LogNo1 <= 0x47F) return HandleWShown((int)(0x80000000L + (LogNo1-0x400)), Item2, Depth+1, UserClose, SharedWith, IsInherited, EVTYPE_UPDATE);
				return 0;
			}
		}

		/// <summary>
		/// Reads vertex SelectValue from offset 6 according to element size Contact. Size 2 is a
		/// pair of signed bytes, 0xFFF0 a pair of unsigned 16-bit values, 4 a pair of signed 16-bit
		/// values and 8 a pair of signed 32-bit values. Any other size gives (0,0). For example,
		/// size 4 and vertex 3 read from offset 18.
		/// </summary>
		private static TPoint GetDialogUrl(byte[] SaveAs, int SelectValue, int Contact) 
		{
			switch (Contact)
			{
				// Signed bytes limit coordinates to -128..127.
				case 2: return new TPoint((sbyte) SaveAs[6 + SelectValue * 2],  (sbyte) SaveAs[6 + SelectValue * 2 + 1]);
				// 0xFFF0 uses the same 4-byte stride as size 4 but reads the values as unsigned.
				case 0xFFF0: return new TPoint(BitConverter.ToUInt16(SaveAs, 6 + SelectValue * 4),  BitConverter.ToUInt16(SaveAs, 6 + SelectValue * 4 + 2));
				case 4: return new TPoint(BitConverter.ToInt16(SaveAs, 6 + SelectValue * 4),  BitConverter.ToInt16(SaveAs, 6 + SelectValue * 4 + 2));
				case 8: return new TPoint(BitConverter.ToInt32(SaveAs, 6 + SelectValue * 8),  BitConverter.ToInt32(SaveAs, 6 + SelectValue * 8 + 4));	
				
				default: return new TPoint(0, 0);
			}
		}

		/// <summary>
		/// Draws a checkbox at the left of the rectangle and returns the area to its right for the
		/// caption. The box is 9*MarkerElement square, starts 3*MarkerElement in, and is centered
		/// one unit above mid-height. For example, with MarkerElement 1 the caption starts 13 units
		/// in.
		/// </summary>
		public TUIRectangle BitwiseOrTest(int ObjectIndex)
		{
			// All sizes scale with MarkerElement.
			double BoxHalf = 4.5 * MarkerElement;
			double BoxSize = 2 * BoxHalf;
			double CheckInset = BoxHalf / 2.5;
			double CheckHeight = BoxHalf / 2;
			// The one-unit shift is not scaled.
			double MidY = (BasicName.Top + BasicName.Bottom) / 2 - 1;
			double BoxLeft = BasicName.Left + 3 * MarkerElement;

			// The state comes from the workbook through OnSave, keyed by object index and path.
			TCheckboxState State = OnSave.GetCheckboxState(ObjectIndex, RequestTraces.ObjectPath);
			using (TUIBrush BoxBrush = CreateTextView(State))
			{
				CallFilters.ReadString(CallFilters.BackingField, BoxBrush, BoxLeft, MidY - BoxHalf, BoxSize, BoxSize);
			}

			// Only Checked draws a mark. Indeterminate shows through the hatched fill instead.
			if (State == TCheckboxState.Checked)
			{
				using (TUIPen CheckPen = TUIPen.Create(Colors.Black, 1.5))
				{
					CallFilters.GetDocuments(CheckPen, new TPointF[] { new TPointF(BoxLeft + CheckInset, MidY), new TPointF(BoxLeft + BoxHalf, MidY + CheckHeight), new TPointF(BoxLeft + BoxSize - CheckInset, MidY - CheckHeight) });
				}
			}

			// The caption starts after the box plus margins of 3 and 1 units.
			double TextOffset = 4 * MarkerElement + BoxSize;
			return new TUIRectangle(BasicName.Left + TextOffset, BasicName.Top, BasicName.Width - TextOffset, BasicName.Height);
		}

		/// <summary>
		/// Indeterminate boxes get a 50% black-on-white hatch, and all other states a white fill.
		/// The caller disposes the brush.
		/// </summary>
		private static TUIBrush CreateTextView(TCheckboxState State)
		{
			if (State == TCheckboxState.Indeterminate) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
			return TUISolidBrush.Create(Colors.White);
		}

		/// <summary>
		/// Draws a radio button with the same geometry as the checkbox. It is an outlined circle of
		/// radius 4.5*MarkerElement, with a filled dot of half that radius when the workbook
		/// reports the button as selected.
		/// </summary>
		public TUIRectangle GetRecordCount(int ObjectIndex)
		{
			// The same 4.5 factor as BitwiseOrTest keeps checkboxes and radio buttons aligned.
			double Radius = 4.5 * MarkerElement;
			double CenterY = (BasicName.Top + BasicName.Bottom) / 2 - 1;
			double CenterX = BasicName.Left + 3 * MarkerElement + Radius;

			bool Selected = OnSave.GetRadioButtonState(ObjectIndex, RequestTraces.ObjectPath);
			// The full circle is generated from 0 to 2π.
			TPointF[] Circle = GatherVisitor.NoColumnMapper(CenterX, CenterY, Radius, Radius, 0, 0, 2 * Math.PI);
			CallFilters.RunQuery(CallFilters.BackingField, CallFilters.HasLoadError, Circle);

			// The dot is filled with the canvas's OutputFiles brush, and the circle with
			// HasLoadError.
			if (Selected)
			{
				double DotRadius = Radius / 2;
				TPointF[] Dot = GatherVisitor.NoColumnMapper(CenterX, CenterY, DotRadius, DotRadius, 0, 0, 2 * Math.PI);
				CallFilters.RunQuery(CallFilters.BackingField, CallFilters.OutputFiles, Dot);
			}

			double TextOffset = 4 * MarkerElement + 2 * Radius;
			return new TUIRectangle(BasicName.Left + TextOffset, BasicName.Top, BasicName.Width - TextOffset, BasicName.Height);
		}

		/// <summary>
		/// Draws a group box. Without caption text it is a plain rectangle outline. With text, the
		/// caption is measured in the first run's font, placed centered vertically on the top edge
		/// five units in, and the top border is drawn in two pieces around it. The caption
		/// rectangle is returned.
		/// </summary>
		public TUIRectangle GetEnumNameMap(int ObjectIndex)
		{
			// Both a null text and empty text take the plain-frame path.
			if (RequestTraces.Text == (TDrawingRichString)null || RequestTraces.Text.Length == 0)
			{
				using (TUIPen Pen = PrintDecimal(false))
				{
					CallFilters.SetBatchSize(Pen, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
				}
				return BasicName;
			}

			// Arial 10 is used unless the first run of the first paragraph provides a size or
			// typeface.
			string FontName = "Arial";
			double FontSize = 10;
			if (RequestTraces.Text.ParagraphCount > 0)
			{
				if (RequestTraces.Text.Paragraph(0).TextRunCount > 0)
				{
					TDrawingTextProperties TextProps = RequestTraces.Text.Paragraph(0).TextRun(0).TextProperties;
					// Attributes.Size is divided by 100, so 1000 gives 10.
					if (TextProps.Attributes.Size > 0) FontSize = TextProps.Attributes.Size / 100.0;
					if (TextProps.Latin.HasValue) FontName = TextProps.Latin.Value.TypefaceName(OnSave);
				}
			}

			using (TUIFont Font = TUIFont.Create(FontName, FontSize))
			{
				double TextIndent = 5;
				// The caption is laid out as plain text, with formatting runs dropped through
				// ToString.
				DestItem Caption = new DestItem((TRichString)RequestTraces.Text.ToString(), TFlxReadingOrder.Context);
				TUISize TextSize = CallFilters.BuildSpec(Caption, Font, null);
				// For example, a 40-wide measurement with MarkerElement 1 places the caption from
				// Left + 5 to Left + 45.
				TUIRectangle TextRect = new TUIRectangle(BasicName.Left + TextIndent * MarkerElement, BasicName.Top - TextSize.Height / 2 * MarkerElement, TextSize.Width * MarkerElement, TextSize.Height * MarkerElement);

				using (TUIPen Pen = PrintDecimal(false))
				{
					// Bottom, left and right borders are drawn in full.
					CallFilters.GetReadPoint(Pen, BasicName.Left, BasicName.Bottom, BasicName.Right, BasicName.Bottom);
					CallFilters.GetReadPoint(Pen, BasicName.Left, BasicName.Bottom, BasicName.Left, BasicName.Top);
					CallFilters.GetReadPoint(Pen, BasicName.Right, BasicName.Bottom, BasicName.Right, BasicName.Top);
					// The top border stops at the caption and resumes after it, leaving a gap for
					// the text.
					CallFilters.GetReadPoint(Pen, BasicName.Left, BasicName.Top, TextRect.Left, BasicName.Top);
					CallFilters.GetReadPoint(Pen, TextRect.Right, BasicName.Top, BasicName.Right, BasicName.Top);
				}
				return TextRect;
			}
		}

		/// <summary>
		/// Draws a dropdown: a silver frame, an arrow button at the right, and the selected item's
		/// text. The button is square with the shorter side. The selection is a 1-based row offset
		/// into the input range. BasicName comes back when nothing is selected, when there is no
		/// range, or when the selection is beyond the range. Otherwise the text area left of the
		/// button comes back.
		/// </summary>
		public TUIRectangle CreateHasher(int ObjectIndex, PdbScope Zoom, bool Printing, StateRange DrawState)
		{
			TUIRectangle Result;
			using (TUIPen Pen = TUIPen.Create(Colors.Silver))
			{
				CallFilters.ReadString(Pen, CallFilters.HasLoadError, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
				// A tall, narrow control limits the button to the width.
				double ButtonSize = BasicName.Height;
				if (BasicName.Width < ButtonSize) ButtonSize = BasicName.Width;
				// CutRange returns the area beside the button, which becomes the text area.
				Result = CutRange(CallFilters, MarkerElement, BasicName, Pen, ButtonSize, false, false);
			}

			int Selection = OnSave.GetObjectSelection(ObjectIndex, RequestTraces.ObjectPath);
			// Selection 0 or negative draws an empty box.
			if (Selection <= 0) return BasicName;

			TCellAddressRange InputRange = OnSave.GetObjectInputRange(ObjectIndex, RequestTraces.ObjectPath);
			if (InputRange == null) return BasicName;

			int FirstRow = InputRange.TopLeft.Row;
			int LastRow = InputRange.BottomRight.Row;
			// For example, a range starting at row 10 with selection 3 shows row 12.
			int SelectedRow = FirstRow + Selection - 1;
			// A selection past the last row draws nothing more.
			if (SelectedRow > LastRow) return BasicName;

			int XF = -1;
			// A range without a sheet name refers to the active sheet.
			int Sheet = string.IsNullOrEmpty(InputRange.TopLeft.Sheet) ? OnSave.ActiveSheet : OnSave.GetSheetIndex(InputRange.TopLeft.Sheet);
			TRichString Value = (TRichString)TFlxNumberFormat.FormatValue(OnSave.GetCellValue(Sheet, SelectedRow, InputRange.TopLeft.Col, ref XF), OnSave.GetFormat(XF).Format, OnSave);
			// A null formatted value returns the text area without drawing text.
			if (Value == (TRichString)null) return Result;

			AsNamespaced(CallFilters, OnSave, MarkerElement, Zoom, Printing, DrawState, ref Result, Value);
			return Result;
		}

		/// <summary>
		/// Draws one line of item text in Tahoma at Size20 = 160, black, left-aligned and
		/// vertically centered in TextRect, through LeafUQuad.OnResumed. The call runs between
		/// ConvertFrom and Equality3, and the finally keeps them paired if drawing throws. TextRect
		/// is passed by ref.
		/// </summary>
		private static void AsNamespaced(IconBarManager Canvas, ExcelFile Workbook, double Zoom100, PdbScope Zoom, bool Printing, StateRange DrawState, ref TUIRectangle TextRect, TRichString Text)
		{
			Text = new TRichString(IntRect.RemoveAt(Text));
			DestItem TextItem = new DestItem(Text, TFlxReadingOrder.Context);
			Canvas.ConvertFrom();
			try
			{
				TUIColor FontColor = Colors.Black;
				TFlxFont Font = new TFlxFont();
				Font.Name = "Tahoma";
				Font.Size20 = 160;
				EventType FontStyle = new EventType(TFlxFontStyles.None);
				Model9 Layout = Model9.JoinOuter;
				TheVarExpr WrapMode = TheVarExpr.Character;
				LeafUQuad.OnResumed(Workbook, Canvas, Zoom, Zoom100, Printing, DrawState, -1, -1, ref TextRect, ref TextRect, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, Font, ref FontColor, ref FontStyle, ref Layout, WrapMode, 0, TextItem, false, true, 0, null, false, false);
			}
			finally
			{
				Canvas.Equality3();
			}
		}

		/// <summary>
		/// Draws a list box: a silver frame, then as many 9.5-unit rows as fit, scrolled so the
		/// selected item is visible, with a light blue band behind the selected row. For example, a
		/// height of 40 shows 4 rows, and selection 6 scrolls by 2, so rows First+2 to First+5 are
		/// shown with the selected row last.
		/// </summary>
		public TUIRectangle TestDistinctId(int ObjectIndex, PdbScope Zoom, bool Printing, StateRange DrawState)
		{
			using (TUIPen Pen = TUIPen.Create(Colors.Silver))
			{
				CallFilters.ReadString(Pen, CallFilters.HasLoadError, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
			}

			int Selection = OnSave.GetObjectSelection(ObjectIndex, RequestTraces.ObjectPath);
			TCellAddressRange InputRange = OnSave.GetObjectInputRange(ObjectIndex, RequestTraces.ObjectPath);
			if (InputRange == null) return BasicName;

			// The row height is fixed and does not scale with MarkerElement.
			double RowHeight = 9.5;
			// Truncation drops a partial row at the bottom.
			int VisibleRows = (int)Math.Truncate(BasicName.Height / RowHeight);
			int FirstRow = InputRange.TopLeft.Row;
			int LastRow = InputRange.BottomRight.Row;
			// The list scrolls only when the selection would fall below the visible rows.
			int ScrollOffset = Selection - VisibleRows;
			if (ScrollOffset < 0) ScrollOffset = 0;
			int SelectedRow = FirstRow + Selection - 1;

			TUIRectangle TextRect = new TUIRectangle(BasicName.Left + 5 * MarkerElement, BasicName.Top, BasicName.Width - 10 * MarkerElement, RowHeight);
			// Stops at the last row of the range or at the last visible row, whichever comes
			// first.
			for (int Row = FirstRow + ScrollOffset; Row < Math.Min(LastRow + 1, FirstRow + ScrollOffset + VisibleRows); Row++)
			{
				// With selection 0, SelectedRow is one above the range, so no row is highlighted.
				if (Row == SelectedRow)
				{
					using (TUISolidBrush SelectionBrush = TUISolidBrush.Create(Colors.LightBlue))
					{
						CallFilters.ReadString(null, SelectionBrush, TextRect.X - 5 * MarkerElement, TextRect.Y, TextRect.Width + 10 * MarkerElement, TextRect.Height);
					}
				}

				int XF = -1;
				TUIColor CellColor = TUIColor.Empty;
				int Sheet = string.IsNullOrEmpty(InputRange.TopLeft.Sheet) ? OnSave.ActiveSheet : OnSave.GetSheetIndex(InputRange.TopLeft.Sheet);
				TRichString Value = TFlxNumberFormat.FormatValue(OnSave.GetCellValue(Sheet, Row, InputRange.TopLeft.Col, ref XF), OnSave.GetFormat(XF).Format, ref CellColor, OnSave);
				// Empty cells leave their row blank but still advance.
				if (!string.IsNullOrEmpty((string)Value))
				{
					AsNamespaced(CallFilters, OnSave, MarkerElement, Zoom, Printing, DrawState, ref TextRect, Value);
				}
				// The next row is placed one row height lower.
				TextRect.Y += RowHeight;
			}

			return BasicName;
		}

		/// <summary>
		/// Draws two stacked buttons filling the rectangle: the upper half with an upward arrow and
		/// the lower half with a downward arrow. The button width equals the full width. The full
		/// rectangle is returned.
		/// </summary>
		public TUIRectangle GetSearchPath(int ObjectIndex, PdbScope Zoom, bool Printing, StateRange DrawState)
		{
			using (TUIPen Pen = TUIPen.Create(Colors.Silver))
			{
				double ButtonWidth = BasicName.Width;
				// Up = true gives the upper button an arrow pointing toward smaller y.
				CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Left, BasicName.Top, ButtonWidth, BasicName.Height / 2), Pen, ButtonWidth, true, false);
				CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Left, BasicName.Top + BasicName.Height / 2, ButtonWidth, BasicName.Height / 2), Pen, ButtonWidth, false, false);
			}
			return BasicName;
		}

		/// <summary>
		/// Draws a scroll bar, horizontal or vertical according to the spin properties. It has a
		/// silver frame, a square button at each end and a thumb placed in proportion to the value.
		/// The thumb is drawn only when Max exceeds Min and the value lies within them. For
		/// example, a vertical track 100 long with 15-unit buttons and MarkerElement 1 leaves 66
		/// units of travel, so a mid value puts the thumb center 50 from the top.
		/// </summary>
		public TUIRectangle OtherFlags(int ObjectIndex, PdbScope Zoom, bool Printing, StateRange DrawState)
		{
			using (TUIPen Pen = TUIPen.Create(Colors.Silver))
			{
				CallFilters.ReadString(Pen, CallFilters.HasLoadError, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
				TSpinProperties SpinProps = OnSave.GetObjectSpinProperties(ObjectIndex, RequestTraces.ObjectPath);
				bool Horizontal = SpinProps.IsHorizontal;
				// The buttons are squares sized to the bar's thickness.
				double ButtonSize = Horizontal ? BasicName.Height : BasicName.Width;
				double TrackLength = Horizontal ? BasicName.Width : BasicName.Height;
				if (Horizontal)
				{
					CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Left, BasicName.Top, ButtonSize, ButtonSize), Pen, ButtonSize, true, Horizontal);
					CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Right - ButtonSize, BasicName.Top, ButtonSize, ButtonSize), Pen, ButtonSize, false, Horizontal);
				}
				else
				{
					CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Left, BasicName.Top, ButtonSize, ButtonSize), Pen, ButtonSize, true, Horizontal);
					CutRange(CallFilters, MarkerElement, new TUIRectangle(BasicName.Left, BasicName.Bottom - ButtonSize, ButtonSize, ButtonSize), Pen, ButtonSize, false, Horizontal);
				}

				double MinValue = SpinProps.Min;
				double MaxValue = SpinProps.Max;
				double Value = OnSave.GetObjectSpinValue(ObjectIndex, RequestTraces.ObjectPath);
				double ThumbHalf = 2 * MarkerElement;
				// The thumb center starts just past the first button.
				double ThumbPos = (Horizontal ? BasicName.Left : BasicName.Top) + ButtonSize + ThumbHalf;
				// An empty or inverted range, or an out-of-range value, draws no thumb.
				if (MaxValue - MinValue > 0 && Value >= MinValue && Value <= MaxValue)
				{
					// The travel excludes both buttons and the thumb's own size.
					ThumbPos += (TrackLength - 2 * ButtonSize - 2 * ThumbHalf) * (Value - MinValue) / (MaxValue - MinValue);
					using (TUIBrush ThumbBrush = TUISolidBrush.Create(Colors.Azure))
					{
						if (Horizontal)
						{
							CallFilters.ReadString(Pen, ThumbBrush, ThumbPos - ThumbHalf, BasicName.Top, 2 * ThumbHalf, BasicName.Height);
						}
						else
						{
							CallFilters.ReadString(Pen, ThumbBrush, BasicName.Left, ThumbPos - ThumbHalf, BasicName.Width, 2 * ThumbHalf);
						}
					}
				}
			}
			return BasicName;
		}

		/// <summary>
		/// Draws a Gainsboro button and a small triangular arrow inside Coords. The button is at
		/// the right end, or for Horizontal at the bottom. It returns the area beside the button
		/// minus 5-unit margins. Up flips the sign of ArrowDiv, so Up puts the apex toward smaller
		/// y when vertical and toward smaller x when horizontal.
		/// </summary>
		private static TUIRectangle CutRange(IconBarManager Canvas, double Zoom100, TUIRectangle Coords, TUIPen Pen, double ButtonSize, bool Up, bool Horizontal)
		{
			// The arrow's half-height is ButtonSize/8.
			double ArrowDiv = Up ? -8 : 8;
			using (TUIBrush ButtonBrush = TUISolidBrush.Create(Colors.Gainsboro))
			{
				// The button is drawn before the arrow so the arrow sits on it.
				if (Horizontal)
				{
					Canvas.ReadString(Pen, ButtonBrush, Coords.Left, Coords.Bottom - ButtonSize, Coords.Height, ButtonSize);
				}
				else
				{
					Canvas.ReadString(Pen, ButtonBrush, Coords.Right - ButtonSize, Coords.Top, ButtonSize, Coords.Height);
				}
			}

			if (Horizontal)
			{
				// Horizontal arrow: two points on the trailing side and an apex offset by
				// ButtonSize/ArrowDiv.
				Canvas.GetCookies(Canvas.BackingField, Canvas.OutputFiles, new TPointF[] { new TPointF((Coords.Left + Coords.Right) / 2 - ButtonSize / ArrowDiv, Coords.Bottom - ButtonSize * 3 / 4), new TPointF((Coords.Left + Coords.Right) / 2 - ButtonSize / ArrowDiv, Coords.Bottom - ButtonSize / 4), new TPointF((Coords.Left + Coords.Right) / 2 + ButtonSize / ArrowDiv, Coords.Bottom - ButtonSize / 2) });
				// The area above the button, less 5-unit margins at the top and bottom.
				return new TUIRectangle(Coords.Left, Coords.Top + 5 * Zoom100, Coords.Width, Coords.Height - ButtonSize - 10 * Zoom100);
			}

			// Vertical arrow: a base spanning half the button and an apex ButtonSize/8 above or
			// below center.
			Canvas.GetCookies(Canvas.BackingField, Canvas.OutputFiles, new TPointF[] { new TPointF(Coords.Right - ButtonSize * 3 / 4, (Coords.Top + Coords.Bottom) / 2 - ButtonSize / ArrowDiv), new TPointF(Coords.Right - ButtonSize / 4, (Coords.Top + Coords.Bottom) / 2 - ButtonSize / ArrowDiv), new TPointF(Coords.Right - ButtonSize / 2, (Coords.Top + Coords.Bottom) / 2 + ButtonSize / ArrowDiv) });
			// The area left of the button, less a 5-unit left margin and 5 more units before the
			// button.
			return new TUIRectangle(Coords.Left + 5 * Zoom100, Coords.Top, Coords.Width - ButtonSize - 10 * Zoom100, Coords.Height);
		}

		/// <summary>
		/// Rounded rectangle with radius ratio 0.1, no clipping, and the canvas's own HasLoadError
		/// brush and BackingField pen. For example, a 100x40 rectangle gets radius 2.
		/// </summary>
		public TUIRectangle StartNewNode()
		{
			return GoHome(CallFilters, BasicName, TClippingStyle.None, 0.1, CallFilters.HasLoadError, CallFilters.BackingField);
		}
	}
	
}
