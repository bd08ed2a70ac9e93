/*
 * Renders spreadsheet drawing objects onto an HttpRoute canvas: embedded pictures, a large set of
 * preset geometric shapes, lines with arrowheads, freeform paths read from binary shape options,
 * and form controls such as check boxes, list boxes and scroll bars. Instance methods read
 * inherited members: ReadOnlyS is the canvas, CommitCountCmd the rectangle the shape is laid out
 * in, LogimelnoTrale the shape properties whose ShapeOptions hold adjust values, and QuotedRegEx
 * the clipping style. A typical shape method builds vertex arrays from the rectangle and adjust
 * values, passes them through GetAndSet, draws them with the brush from IsNotEmpty and the pen
 * from OnErrorMessage, and returns an inner rectangle that it usually passes through
 * ContentLength. Static helpers build elliptic arcs as a start point followed by triples of
 * points, draw arrowheads, and decode vertex, segment and formula byte arrays. Brushes and pens
 * are created per call and disposed by using blocks or finally clauses.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.InteropServices;
using System.IO;

namespace FlexCel.Render
{
	/// <summary>
	/// Instance methods read only inherited state: ReadOnlyS receives every drawing call,
	/// CommitCountCmd supplies the layout rectangle, LogimelnoTrale supplies flips and
	/// ShapeOptions, QuotedRegEx is passed as the clipping style, and ShuttingDown and
	/// PartialContent are used by the form-control methods.
	/// </summary>
	internal class TransformData: PluginFinder
	{
		/// <summary>
		/// Forwards every argument unchanged to the PluginFinder constructor; this class adds no
		/// fields of its own.
		/// </summary>
		public TransformData(HttpRoute Canvas, ExcelFile Workbook, TShapeProperties ShapeProps, SearchMode Mode, TUIRectangle Coords, double Zoom, TClippingStyle Clipping)
			: base(Canvas, Workbook, ShapeProps, Mode, Coords, Zoom, Clipping)
		{
		}

		#region Images
		/// <summary>
		/// Draws a picture held in ImageData into Coords. The image is loaded (a large metafile may
		/// be rasterized first), a source rectangle is cut out using the crop values, optional
		/// grayscale and bilevel conversions are applied in that order, and the result goes to
		/// Canvas.TryRequireSsl with the brightness, contrast, gamma, tint and transparency values.
		/// ExternalException and FlexCelPdfException are reported through FlexCelTrace and
		/// swallowed so the rest of the sheet still renders; other exceptions propagate.
		/// </summary>
		internal static void GetEvent(HttpRoute Canvas, TCropArea Crop, long TransparentColor, int Brightness, int Contrast, int Gamma, TUIColor Tint, bool BiLevel, bool Grayscale, TUIRectangle Coords, MemoryStream ImageData)
		{
			// LoadImage reads from the current stream position, and RunUpdate has just written the
			// bytes into this stream, so it must be rewound before loading.
			ImageData.Position = 0;
			// The using block owns Img, whether it is the decoded picture or the raster copy
			// LoadImage made of a metafile.
			using (TUIImage Img = LoadImage(ImageData, Coords))
			{
				try
				{
					bool Visible = true;
					// Without cropping the whole image is the source rectangle.
					TUIRectangle SourceRect = new TUIRectangle(0, 0, Img.Width, Img.Height);
					// Crop amounts are fractions of the image size scaled by 65536. For example,
					// CropFromLeft 16384 on a 400 pixel wide image gives 16384 * 400 / 65536 = 100
					// pixels removed on the left.
					if (Crop.CropFromLeft != 0 || Crop.CropFromRight != 0 || Crop.CropFromTop != 0 || Crop.CropFromBottom != 0)
					{
						double ImgHeight = Img.Height;
						double ScaleY = ImgHeight / 65536.0;
						double ImgWidth = Img.Width;
						double ScaleX = ImgWidth / 65536.0;
						double CropLeft = Crop.CropFromLeft * ScaleX;
						double CropTop = Crop.CropFromTop * ScaleY;
						// Right and bottom crops are measured from the far edge. With
						// CropFromRight 8192 on the same 400 pixel image, CropRight is 400 - 50 =
						// 350, so with a left crop of 100 the source width is 250.
						double CropRight = ImgWidth - Crop.CropFromRight * ScaleX;
						double CropBottom = ImgHeight - Crop.CropFromBottom * ScaleY;
						// The image is treated as hidden when the crops leave nothing: the left
						// cut lies beyond the width, the top cut beyond the height, or the
						// remaining edges cross over.
						if (CropLeft > ImgWidth) Visible = false;
						if (CropTop > ImgHeight) Visible = false;
						if (CropRight < CropLeft) Visible = false;
						if (CropBottom < CropTop) Visible = false;
						// When the edges have crossed this rectangle has a negative width or
						// height; the check below keeps it from being drawn.
						SourceRect = new TUIRectangle(CropLeft, CropTop, CropRight - CropLeft, CropBottom - CropTop);
					}

					// Nothing is drawn for a hidden image or a source rectangle of zero or
					// negative size, but Img is still disposed by the using block.
					if (Visible && SourceRect.Width > 0 && SourceRect.Height > 0)
					{
						// FinalImg follows whichever image will be drawn. It is compared with Img
						// by reference so that converted copies are disposed here while Img is
						// left to the using block.
						TUIImage FinalImg = Img;
						try
						{
							// After a conversion ImageData is set to null, so TryRequireSsl gets
							// the original stream only when the pixels it would describe are
							// unchanged.
							if (Grayscale)
							{
								FinalImg = Img.ConvertToGrayscale();
								ImageData = null;
							}
							// Bilevel conversion runs after grayscale, on the grayscale copy when
							// both flags are set.
							if (BiLevel)
							{
								ImageData = null;
								// BiLevelImg starts as FinalImg so that, whatever happens,
								// FinalImg ends up pointing at an image object that the outer
								// finally can test.
								TUIImage BiLevelImg = FinalImg;
								try
								{
									BiLevelImg = FinalImg.ConvertToBiLevel();
								}
								finally
								{
									// On success the grayscale intermediate, if one was made, is
									// disposed as soon as the bilevel copy exists; Img itself is
									// not disposed here.
									if (!ReferenceEquals(FinalImg, Img)) FinalImg.Dispose();
									FinalImg = BiLevelImg;
								}
							}
							// The source rectangle selects the cropped part of FinalImg and Coords
							// is where it lands on the canvas.
							Canvas.TryRequireSsl(FinalImg, Coords, SourceRect, TransparentColor, Brightness, Contrast, Gamma, Tint, ImageData);
						}
						finally
						{
							// Disposes the converted copy after drawing; the unconverted Img is
							// left to the using block at 21.
							if (!ReferenceEquals(FinalImg, Img))
							{
								FinalImg.Dispose();
								FinalImg = null;
							}
						}
					}
				}
				catch (ExternalException E)
				{
					// A corrupt or unsupported picture is logged as TRenderCorruptImageError when
					// FlexCelTrace.AdapterType is true and otherwise skipped silently.
					if (FlexCelTrace.AdapterType) FlexCelTrace.CronSchedule(new TRenderCorruptImageError(E.Message));
				}
				catch (FlexCel.Pdf.FlexCelPdfException E)
				{
					if (FlexCelTrace.AdapterType) FlexCelTrace.CronSchedule(new TRenderCorruptImageError(E.Message));
				}
			}
		}

		/// <summary>
		/// Decodes the stream into a TUIImage. A metafile wider or taller than twice the target is
		/// replaced by a raster copy made for Coords; for example, with Coords 100 x 50 a 300 x 80
		/// metafile is rasterized because 300 &gt; 200. Bitmaps are returned at their own size
		/// whatever it is.
		/// </summary>
		private static TUIImage LoadImage(MemoryStream ImageData, TUIRectangle Coords)
		{
			TUIImage Result = TUIImage.FromStream(ImageData);
			try
			{
				// Images with no positive size are returned untouched and the size test below is
				// skipped.
				if (Result.Width <= 0 || Result.Height <= 0) return Result;
				if (Result.Width > Coords.Width * 2 || Result.Height > Coords.Height * 2)
				{
					if (Result.IsMetafile)
					{
						// The try/finally disposes the metafile even if RasterMetafile throws, and
						// clears Result so the catch below does not dispose it a second time.
						try
						{
							return Result.RasterMetafile(Coords);
						}
						finally
						{
							Result.Dispose();
							Result = null;
						}
					}
				}
			}
			catch
			{
				// Any failure after decoding disposes the partly used image before rethrowing,
				// because the caller's using block is never reached.
				if (Result != null) Result.Dispose();
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Collects the four crop options into a TCropArea; an option that is absent leaves that
		/// side at the TCropArea default.
		/// </summary>
		private static TCropArea GetCropArea(TShapeOptionList Options)
		{
			TCropArea Result = new TCropArea();
			MoneyFormatter Opt = Options[TShapeOption.cropFromRight];
			if (Opt != null) Result.CropFromRight = (int)Opt.AsInt64;
			Opt = Options[TShapeOption.cropFromTop];
			if (Opt != null) Result.CropFromTop = (int)Opt.AsInt64;
			Opt = Options[TShapeOption.cropFromLeft];
			if (Opt != null) Result.CropFromLeft = (int)Opt.AsInt64;
			Opt = Options[TShapeOption.cropFromBottom];
			if (Opt != null) Result.CropFromBottom = (int)Opt.AsInt64;
			return Result;
		}

		/// <summary>
		/// Draws picture number ImageIndex for the current shape. The picture bytes are copied into
		/// a memory stream, then the drawing depends on SelectClause.Temporary: when it equals
		/// EventExpr.KeyComparer the background brush, untinted picture and outline pen are drawn
		/// in that order; otherwise the picture is drawn with a tint taken from the brush, or gray,
		/// unless a pen exists. A FileNotFoundException from the lookup is reported through
		/// FlexCelTrace.
		/// </summary>
		internal void RunUpdate(int ImageIndex)
		{
			// Type stays Unknown unless GetImage sets it; the picture is drawn only when Type has
			// been changed, so the brush and pen can still be drawn for a shape with no usable
			// picture.
			TXlsImgType Type = TXlsImgType.Unknown;

			using ( MemoryStream Ms = new MemoryStream())
			{
				try 
				{
					PartialContent.GetImage(ImageIndex, LogimelnoTrale.ObjectPath, ref Type, Ms, true);
					
					// GetImage leaves the position at the end of the written data; it is rewound
					// here as well as in GetEvent.
					Ms.Position = 0;
					// Both the pen from GetStringIndex and the brush from Register0 may be null,
					// and every use below is guarded; they are disposed when the picture is
					// finished.
					using (TUIPen FColor = GetStringIndex(false))
					using (TUIBrush Br = Register0(true))			
					{
						if (SelectClause.Temporary == EventExpr.KeyComparer)
						{
							// In this mode the brush is painted under the picture first, then the
							// picture, then the pen frame on top.
							if (Br != null) ReadOnlyS.SerializeType(Br, CommitCountCmd);
							// Option defaults used when the shape does not set them: transparent
							// color -1, brightness 0, contrast 0x10000, gamma 0. pictureActive is
							// read twice, with 1 giving the BiLevel flag and 2 the Grayscale flag,
							// and no tint is applied in this mode.
							if (Type != TXlsImgType.Unknown) GetEvent(ReadOnlyS, GetCropArea(LogimelnoTrale.ShapeOptions), LogimelnoTrale.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), TUIColor.Empty,  LogimelnoTrale.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1),  LogimelnoTrale.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), CommitCountCmd, Ms);
							if (FColor != null) ReadOnlyS.MakeCamelCase(FColor, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
						}
						else
						{
							if (FColor != null) ReadOnlyS.SerializeType(Br, CommitCountCmd);
							else if (Type != TXlsImgType.Unknown)
							{
								// The picture is tinted with the brush color when the brush is a
								// solid brush, and with gray otherwise.
								TUIColor tint = Colors.Gray;
								TUISolidBrush sb = Br as TUISolidBrush;
								if (sb != null) tint = sb.Color;

								GetEvent(ReadOnlyS, GetCropArea(LogimelnoTrale.ShapeOptions), LogimelnoTrale.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 0x10000), LogimelnoTrale.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0), tint, LogimelnoTrale.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), LogimelnoTrale.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2), CommitCountCmd, Ms);
							}
						}
					}
				} 
				catch (FileNotFoundException E)
				{
					// A missing picture file is logged as TRenderErrorDrawingImageError; the
					// stream is still disposed by its using block.
					if (FlexCelTrace.AdapterType) FlexCelTrace.CronSchedule(new TRenderErrorDrawingImageError(E.Message));
				}
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Draws an oval arrowhead centered on (X, Y). GetEllipse expects the top-left corner of
		/// the bounding box, hence the subtraction of the radii. The oval is filled with the pen
		/// color, and nothing is drawn when Pen is null.
		/// </summary>
		private static void DrawOvalArrow(HttpRoute Canvas, TUIPen Pen, double X, double Y, double RadiusX, double RadiusY)
		{
			TPointF[] Vertices = GetEllipse(X - RadiusX, Y - RadiusY, RadiusX, RadiusY);
			if (Pen != null)
			{
				using (TUIBrush FillBrush = TUISolidBrush.Create(Pen.Color))
					Canvas.LineDown(Pen, FillBrush, Vertices);
			}
		}

		/// <summary>
		/// Draws one arrowhead whose tip is at (X2, Y2) and whose direction runs from (X1, Y1) to
		/// the tip. Length and Width come from ArrowLength and ArrowWidth. Open heads are stroked
		/// only and only when Clipping is None; other styles are filled and outlined with the pen
		/// color.
		/// </summary>
		private static void DrawArrow(HttpRoute Canvas, TUIPen Pen, double X1, double Y1, double X2, double Y2, TArrowStyle Style, double Length, double Width, TClippingStyle Clipping)
		{
			if (Style == TArrowStyle.None) return;

			// For (0,0) to (3,4), Dl is 5 and the unit direction becomes (0.6, 0.8).
			double Dl = Math.Sqrt((X2 - X1) * (X2 - X1) + (Y2 - Y1) * (Y2 - Y1));

			// Each component is divided only when its coordinates differ, so two equal points give
			// a zero direction instead of dividing by zero, and the head collapses onto the tip.
			double UnitX = 0;
			if (X2 != X1) UnitX = (X2 - X1) / Dl;
			
			double UnitY = 0;
			if (Y2 != Y1) UnitY = (Y2 - Y1) / Dl;

			// An oval head uses Length and Width as radii and ignores the direction.
			if (Style == TArrowStyle.Oval)
			{
				DrawOvalArrow(Canvas, Pen, X2, Y2, Length, Width);
				return;
			}

			// Stealth and diamond heads need a fourth point; the other styles are triangles.
			int Len = 3;
			if (Style == TArrowStyle.Stealth || Style == TArrowStyle.Diamond) Len = 4;
			
			TPointF[] V = new TPointF[Len];

			// The diamond is centered on the tip. With direction (1,0), tip (10,0) and Length =
			// Width = 2.8 the points are (10,-2.8), (12.8,0), (10,2.8) and (7.2,0).
			if (Style == TArrowStyle.Diamond)
			{
				V[0] = new TPointF(X2 + Width * UnitY, Y2 - Width * UnitX);
				V[1] = new TPointF(X2 + Length * UnitX, Y2 + Length * UnitY);
				V[2] = new TPointF(X2 - Width * UnitY, Y2 + Width * UnitX);
				V[3] = new TPointF(X2 - Length * UnitX, Y2 - Length * UnitY);
			}
			else
			{
				// The triangle has its tip at (X2, Y2) and its two base corners 2 * Length back
				// along the line, offset by Width on either side. With direction (1,0), tip (10,0)
				// and Length = Width = 2.8 this gives (4.4,-2.8), (10,0), (4.4,2.8).
				V[0] = new TPointF(X2 - 2 * Length * UnitX + Width * UnitY, Y2 - 2 * Length * UnitY - Width * UnitX);
				V[1] = new TPointF(X2, Y2);
				V[2] = new TPointF(X2 - 2 * Length * UnitX - Width * UnitY, Y2 - 2 * Length * UnitY + Width * UnitX);
			}


			// The stealth head adds a point two thirds of Length behind the tip, which forms the
			// notch; in the example above it is about (8.13, 0).
			if (Style == TArrowStyle.Stealth) V[3] = new TPointF(X2 - Length * 2 / 3.0 * UnitX, Y2 - Length * 2 / 3.0 * UnitY);

			// An open head is a two-stroke polyline with no fill; under any clipping style nothing
			// is drawn for it.
			if (Style == TArrowStyle.Open) 
			{
				if (Clipping == TClippingStyle.None)
					Canvas.MakeLookupKey(Pen, V);
				return;
			}

			// Closed heads are filled with a solid brush in the pen color, which is disposed
			// straight after the call.
			if (Pen != null) using (TUIBrush FillBrush = TUISolidBrush.Create(Pen.Color)) Canvas.DoesFileExist(Pen, FillBrush, V);
		}


		#endregion

		#region Rectangle

		/// <summary>
		/// Draws a plain rectangle. The fill is passed to HandleDragOver with the clipping style,
		/// while the outline is drawn with MakeCamelCase only when there is no clipping. The brush
		/// is disposed before the pen is created.
		/// </summary>
		internal void Logical1()
		{
			using (TUIBrush Fill = IsNotEmpty())
			{
				if (Fill != null) ReadOnlyS.HandleDragOver(Fill, CommitCountCmd, QuotedRegEx);
			}

			using (TUIPen OutLn = OnErrorMessage())
			{
				if (OutLn != null && QuotedRegEx == TClippingStyle.None)
				{
					ReadOnlyS.MakeCamelCase(OutLn, CommitCountCmd.X, CommitCountCmd.Y, CommitCountCmd.Width, CommitCountCmd.Height);
				}
			}
		}
		#endregion

		/// <summary>
		/// Writes one quarter of an ellipse into Vertices[Start] to Vertices[Start + 2] as two
		/// control points and an end point, starting from Vertices[Start - 1], which must already
		/// be set. Quadrant chooses the direction: 0 up-right, 1 down-right, 2 down-left, 3
		/// up-left, with y growing downward. For example Quadrant 1 from (0,0) with both radii 10
		/// gives controls (5.541, 0) and (10, 4.459) and ends at (10, 10), leaving horizontally and
		/// arriving vertically.
		/// </summary>
		private static void AddQuarterEllipse(TPointF[] Vertices, int Start, double RadiusX, double RadiusY, int Quadrant)
		{
			// Quadrants 0 and 1 move right and 2 and 3 move left; quadrants 0 and 3 move up and 1
			// and 2 move down.
			int DirX = Quadrant <= 1 ? 1 : -1;
			int DirY = (Quadrant == 0 || Quadrant == 3) ? -1 : 1;

			// Dn picks which tangent is horizontal: with Dn 0 the arc leaves horizontally and
			// arrives vertically, with Dn 1 the other way round, so consecutive quarters join
			// smoothly.
			int Dn = (Quadrant == 1 || Quadrant == 3) ? 0 : 1;

			// The control points sit 0.5541 of a radius from the ends; the sign products point
			// them toward the curve's corner for each quadrant.
			double Width = 0.5541 * RadiusX * DirY;
			double Height = -0.5541 * RadiusY * DirX;

			// The end point is written first because the second control point is measured from it.
			Vertices[Start + 2] = new TPointF(Vertices[Start - 1].X + RadiusX * DirX, Vertices[Start - 1].Y + RadiusY * DirY);
			Vertices[Start] = new TPointF(Vertices[Start - 1].X + Width * (1 - Dn), Vertices[Start - 1].Y + Height * Dn);
			Vertices[Start + 1] = new TPointF(Vertices[Start + 2].X + Width * Dn, Vertices[Start + 2].Y + Height * (1 - Dn));
		}

		/// <summary>
		/// Returns a closed ellipse of 13 points whose bounding box has its top-left corner at
		/// (OffsetX, OffsetY). It starts at the top middle and runs clockwise through quadrants 1,
		/// 2, 3 and 0. With offset (0,0) and radii 10 and 5 the end points are (10,0), (20,5),
		/// (10,10), (0,5) and back to (10,0).
		/// </summary>
		private static TPointF[] GetEllipse(double OffsetX, double OffsetY, double RadiusX, double RadiusY)
		{
			TPointF[] Result = new TPointF[13];
			Result[0] = new TPointF(OffsetX + RadiusX, OffsetY);

			AddQuarterEllipse(Result, 1, RadiusX, RadiusY, 1);
			AddQuarterEllipse(Result, 4, RadiusX, RadiusY, 2);
			AddQuarterEllipse(Result, 7, RadiusX, RadiusY, 3);
			AddQuarterEllipse(Result, 10, RadiusX, RadiusY, 0);

			return Result;
		}

		/// <summary>
		/// Appends a straight segment in the same triple layout used by the arcs: the previous
		/// point as first control, and the target as both second control and end point. The list
		/// must not be empty.
		/// </summary>
		private static void AddLine(List<TPointF> Vertices, double X1, double Y1)
		{
			Vertices.Add(Vertices[Vertices.Count - 1]);
			Vertices.Add(new TPointF(X1, Y1));
			Vertices.Add(Vertices[Vertices.Count - 1]);

		}

		/// <summary>
		/// Circular form of AddEllipticCorner, with both radii equal.
		/// </summary>
		private static void AddRoundCorner(List<TPointF> Vertices, double X, double Y, double Radius, int Quadrant)
		{
			AddEllipticCorner(Vertices, X, Y, Radius, Radius, Quadrant);
		}

		/// <summary>
		/// Appends a straight line that stops one radius before the corner (X, Y), then the quarter
		/// arc round that corner. The line ends at (X - RadiusX, Y) for quadrant 1, (X, Y -
		/// RadiusY) for 2, (X + RadiusX, Y) for 3 and (X, Y + RadiusY) for 0.
		/// </summary>
		private static void AddEllipticCorner(List<TPointF> Vertices, double X, double Y, double RadiusX, double RadiusY, int Quadrant)
		{
			int Dm = Quadrant == 3 ? 1 : (Quadrant == 1 ? -1 : 0);
			int Z1 = Quadrant == 2 ? -1 : (Quadrant == 0 ? 1 : 0);
			
			AddLine(Vertices, X + Dm * RadiusX, Y + Z1 * RadiusY);
			// With a zero or negative radius only the line is added, and it reaches the corner
			// point exactly, giving a sharp corner.
			if (RadiusX > 0 && RadiusY > 0)
			{
				TPointF[] V = new TPointF[4];
				// V[0] seeds the arc with the line's end; only V[1] to V[3] are appended so that
				// point is not repeated.
				V[0] = Vertices[Vertices.Count - 1];

				AddQuarterEllipse(V, 1, RadiusX, RadiusY, Quadrant);

				for (int i = 1; i < V.Length; i++) Vertices.Add(V[i]);
			}
		}

		/// <summary>
		/// Circular form of AddLineAndEllipticCorner.
		/// </summary>
		private static void AddLineAndCorner(TPointF[] V, int Start, double Radius, int Quadrant, double DX, double DY)
		{
			AddLineAndEllipticCorner(V, Start, Radius, Radius, Quadrant, DX, DY);
		}

		/// <summary>
		/// Writes six entries from Start: a straight segment moving (DX, DY) from V[Start - 1] in
		/// triple form, then a quarter arc. Calls at 1, 7, 13 and 19 therefore fill a 25-point
		/// array after the start point.
		/// </summary>
		private static void AddLineAndEllipticCorner(TPointF[] V, int Start, double RadiusX, double RadiusY, int Quadrant, double DX, double DY)
		{
			V[Start] = V[Start - 1];
			V[Start + 1] = new TPointF(V[Start - 1].X + DX, V[Start - 1].Y + DY);
			V[Start + 2] = V[Start + 1];

			AddQuarterEllipse(V, Start + 3, RadiusX, RadiusY, Quadrant);
		}

		/// <summary>
		/// Draws a rounded rectangle whose corner size comes from adjustValue divided by 10800,
		/// default 3424, and returns the inner rectangle computed by GetActiveChain.
		/// </summary>
		internal TUIRectangle CultureService()
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				return GetActiveChain(ReadOnlyS, CommitCountCmd, QuotedRegEx, Adj, Fill, OutLn);
			}
		}

		/// <summary>
		/// Draws a rounded rectangle in Shp and returns it inset by a third of the corner radius.
		/// The radius is half the shorter side times Adj: a 200 x 100 shape with Adj 3424/10800
		/// gives about 15.85, and the returned rectangle is inset about 5.28 on each side.
		/// </summary>
		public static TUIRectangle GetActiveChain(HttpRoute Canvas, TUIRectangle Shp, TClippingStyle Clipping, double Adj, TUIBrush Fill, TUIPen OutLn)
		{
			double VDw = Math.Min(Shp.Width, Shp.Height) / 2 * Adj;
			// One start point plus four groups of six (a line and a corner) makes 25.
			TPointF[] Vertices = new TPointF[25];

			Vertices[0] = new TPointF(Shp.X + VDw, Shp.Y);
			// The path runs clockwise from just right of the top-left corner: top edge, top-right
			// corner, right edge, and so on back to the start.
			AddLineAndCorner(Vertices, 1, VDw, 1, Shp.Width - 2 * VDw, 0);
			AddLineAndCorner(Vertices, 7, VDw, 2, 0, Shp.Height - 2 * VDw);
			AddLineAndCorner(Vertices, 13, VDw, 3, -(Shp.Width - 2 * VDw), 0);
			AddLineAndCorner(Vertices, 19, VDw, 0, 0, -(Shp.Height - 2 * VDw));

			// Passed as pen then brush, and either may be null.
			Canvas.ForUpdate(OutLn, Fill, Vertices, Clipping);
			return new TUIRectangle(Shp.X + VDw / 3f, Shp.Y + VDw / 3f, Shp.Width - 2 * VDw / 3f, Shp.Height - 2 * VDw / 3f);
		}

		/// <summary>
		/// Draws the upright triangle through TestHue without inverting it.
		/// </summary>
		internal void AssertError(double Along)
		{
			TestHue(Along, false);
		}
		/// <summary>
		/// Draws a triangle with its apex Along units in from the left on one horizontal edge and
		/// its base on the other. FlipH swaps left and right, and the vertical flip is XORed with
		/// Inverted, so an inverted triangle that is also flipped vertically stands upright again.
		/// </summary>
		internal void TestHue(double Along, bool Inverted)
		{
			TPointF[] Vertices = new TPointF[3];
			// Under FlipH the apex is measured from the right edge: with Left 0, Right 100 and
			// Along 30 it lands at x = 70.
			double L = LogimelnoTrale.FlipH ? CommitCountCmd.Right : CommitCountCmd.Left;
			double R = LogimelnoTrale.FlipH ? CommitCountCmd.Left : CommitCountCmd.Right;
			double T = LogimelnoTrale.FlipV ^ Inverted ? CommitCountCmd.Bottom : CommitCountCmd.Top;
			double B = LogimelnoTrale.FlipV ^ Inverted ? CommitCountCmd.Top : CommitCountCmd.Bottom;

			double RealAlong = LogimelnoTrale.FlipH ? -Along : Along;
			Vertices[0] = new TPointF(L + RealAlong, T);
			Vertices[1] = new TPointF(L, B);
			Vertices[2] = new TPointF(R, B);

			// The vertices are not passed through GetAndSet here; flips are applied by the edge
			// swaps above.
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
		}

		/// <summary>
		/// Draws an isosceles-style triangle with apex at Adj of the width, where Adj is
		/// adjustValue/21600 (default 10800, so 0.5 and a centered apex). The returned rectangle
		/// lies in the lower part and shifts with the apex.
		/// </summary>
		internal TUIRectangle FromStream()
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double Along = CommitCountCmd.Width * Adj;

			AssertError(Along);
			// For width 146 and Adj 0.5 the inner box starts 146/3.65 = 40 from the left and is
			// 146 * 660/1460 = 66 wide; it starts at half height and is a third of the height
			// tall.
			TUIRectangle R = new TUIRectangle(CommitCountCmd.Left + (Adj - 0.5) * CommitCountCmd.Width / 2 + CommitCountCmd.Width / 3.65, CommitCountCmd.Top + CommitCountCmd.Height / 2,
				CommitCountCmd.Width * (660.0 / 1460.0), CommitCountCmd.Height * 1.0 / 3.0);
			ContentLength(ref R, CommitCountCmd, LogimelnoTrale);
			return R;

		}

		/// <summary>
		/// Draws a right triangle (apex above the left corner) and returns a fixed-proportion box
		/// near the bottom left.
		/// </summary>
		internal TUIRectangle Restart()
		{
			AssertError(0);
			TUIRectangle Rectangle = new TUIRectangle(CommitCountCmd.Left + CommitCountCmd.Width / 8, CommitCountCmd.Top + CommitCountCmd.Height * .58, CommitCountCmd.Width * .45, CommitCountCmd.Height * .325);
			ContentLength(ref Rectangle, CommitCountCmd, LogimelnoTrale);
			return Rectangle;
		}

		/// <summary>
		/// Draws an ellipse filling the rectangle. The returned box is inset by a third of each
		/// radius: for 90 x 60 it is inset 15 and 10, giving 60 x 40.
		/// </summary>
		internal TUIRectangle AppendCount()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;

			TPointF[] Vertices = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y, OffsetX, OffsetY);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);

			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3f, CommitCountCmd.Y + OffsetY / 3f, CommitCountCmd.Width - 2 * OffsetX / 3f, CommitCountCmd.Height - 2 * OffsetY / 3f);
		}

		/// <summary>
		/// Arrow length uses the same size table as ArrowWidth.
		/// </summary>
		private static double ArrowLength(long Size)
		{
			return ArrowWidth(Size);
		}

		private static double ArrowWidth(long Size)
		{
			// Size code 0 gives 1.8, 2 gives 4.2, and every other value, including the default 1,
			// gives 2.8.
			return Size == 0 ? 1.8 : (Size == 2 ? 4.2 : 2.8);
		}

		/// <summary>
		/// Arrowheads for a straight line: the end head points from (X1, Y1) to (X2, Y2) and the
		/// start head from (X2, Y2) back to (X1, Y1), so each tip sits on its own end point.
		/// </summary>
		internal static void AsJson(HttpRoute Canvas, TUIPen OutLn, TShapeProperties Props, double X1, double Y1, double X2, double Y2, TClippingStyle Clipping)
		{
			SetCultureInfo(Canvas, OutLn, Props, X1, Y1, X2, Y2, X2, Y2, X1, Y1, Clipping);
		}

		/// <summary>
		/// Arrowheads for a polyline. Repeated points at either end are skipped so each head gets a
		/// direction from a point distinct from its tip; for [A, A, B, ..., C, C, D] the start head
		/// points from B to A and the end head from C to D.
		/// </summary>
		internal static void AddTypeLib(HttpRoute Canvas, TUIPen OutLn, TShapeProperties Props, TPointF[] Vertices, TClippingStyle Clipping)
		{
			// Fewer than two points draws no arrowheads.
			int Len = Vertices.Length;
			if (Len < 2) return;

			int i = 1;
			// The scans stop before running past the array, so if all points coincide the
			// direction is zero and DrawArrow collapses the head onto its tip.
			for (; i < Len - 1 && Vertices[i] == Vertices[0] ; i++) { }

			int j = Len - 1;
			for (; j > 0 && Vertices[j] == Vertices[Len - 1] ; j--) { }

			SetCultureInfo(Canvas, OutLn, Props, Vertices[j].X, Vertices[j].Y, Vertices[Len-1].X, Vertices[Len-1].Y, Vertices[i].X, Vertices[i].Y, Vertices[0].X, Vertices[0].Y, Clipping);
		}
		
		/// <summary>
		/// Draws the start and end arrowheads configured in Props. The start head has its tip at
		/// (StartX2, StartY2) and the end head at (EndX2, EndY2). Each end is drawn only when its
		/// style is not None, and its length and width codes default to 1, which gives 2.8.
		/// </summary>
		internal static void SetCultureInfo(HttpRoute Canvas, TUIPen OutLn, TShapeProperties Props, double EndX1, double EndY1, double EndX2, double EndY2, double StartX1, double StartY1, double StartX2, double StartY2, TClippingStyle Clipping)
		{
			//Start arrow
			TArrowStyle Arrow = (TArrowStyle)Props.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);
			if (Arrow != TArrowStyle.None)
			{
				// The length code is read first, then ArrowSize is reused for the width code.
				long ArrowSize = Props.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1);
				double Len = ArrowLength(ArrowSize);
				ArrowSize = Props.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1);
				double Wid = ArrowWidth(ArrowSize);
				DrawArrow(Canvas, OutLn, StartX1, StartY1, StartX2, StartY2, Arrow, Len, Wid, Clipping);
			}

			//End arrow
			Arrow = (TArrowStyle)Props.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);
			if (Arrow != TArrowStyle.None)
			{
				long ArrowSize = Props.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1);
				double Len = ArrowLength(ArrowSize);
				ArrowSize = Props.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1);
				double Wid = ArrowWidth(ArrowSize);
				DrawArrow(Canvas, OutLn, EndX1, EndY1, EndX2, EndY2, Arrow, Len, Wid, Clipping);
			}
		}

		/// <summary>
		/// Draws a straight line between opposite corners of the rectangle, choosing which corners
		/// from the flips, then its arrowheads. The line itself is drawn only without clipping,
		/// while arrowheads are still passed on because DrawArrow applies its own clipping rule.
		/// The rectangle is returned unchanged.
		/// </summary>
		internal TUIRectangle SetIndexSize()
		{
			double Left = LogimelnoTrale.FlipH ? CommitCountCmd.Right : CommitCountCmd.Left;
			double Right = LogimelnoTrale.FlipH ? CommitCountCmd.Left : CommitCountCmd.Right;
			double Over = LogimelnoTrale.FlipV ? CommitCountCmd.Bottom : CommitCountCmd.Top;
			double Bottom = LogimelnoTrale.FlipV ? CommitCountCmd.Top : CommitCountCmd.Bottom;

			using ( TUIPen OutLn = OnErrorMessage())
			{
				if (QuotedRegEx == TClippingStyle.None) ReadOnlyS.Unicode(OutLn,Left, Over,Right,Bottom);

				AsJson(ReadOnlyS, OutLn, LogimelnoTrale, Left, Over, Right, Bottom, QuotedRegEx);
			}
			return CommitCountCmd;

		}

		/// <summary>
		/// Draws a diamond touching the middle of each side and returns the central box of half
		/// width and half height.
		/// </summary>
		internal TUIRectangle FromUInt32()
		{
			TPointF[] vertices = new TPointF[4];

			vertices[0] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + CommitCountCmd.Height / 2);
			vertices[2] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Bottom);
			vertices[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height / 2);

			// GetAndSet may replace the array through the ref parameter, so it runs before
			// drawing.
			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + CommitCountCmd.Width / 4, CommitCountCmd.Top + CommitCountCmd.Height / 4, CommitCountCmd.Width / 2, CommitCountCmd.Height / 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a parallelogram whose top edge is shifted right by Adj and bottom edge left by
		/// Adj. Adj is adjustValue * width / 21600; for width 216 and adjust 5400 it is 54.
		/// </summary>
		internal TUIRectangle OnLayerRemoved(long DefaultAdj)
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdj) * CommitCountCmd.Width / 21600;
			TPointF[] vertices = new TPointF[4];

			vertices[0] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			vertices[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom);
			vertices[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);
			// The returned box keeps the full height and is inset horizontally by Adj on both
			// sides.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj, CommitCountCmd.Top, CommitCountCmd.Width - 2 * Adj, CommitCountCmd.Height);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

	
		/// <summary>
		/// Draws a trapezoid with a full-width top and a bottom narrowed by Adj on each side,
		/// computed as in OnLayerRemoved. When PostProcessVertices is true PostProcess runs after
		/// GetAndSet, so it works on the already transformed points.
		/// </summary>
		internal TUIRectangle FromObjectUri(long DefaultAdj, bool PostProcessVertices)
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdj) * CommitCountCmd.Width / 21600;
			TPointF[] vertices = new TPointF[4];


			vertices[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			vertices[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom);
			vertices[3] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			if (PostProcessVertices) PostProcess(ref vertices, CommitCountCmd);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);

			// The returned box is inset by Adj on both sides at full height.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj, CommitCountCmd.Top, CommitCountCmd.Width - 2 * Adj, CommitCountCmd.Height);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws an octagon whose corners are cut by Adj measured on the shorter side. For 216 x
		/// 108 with the default 6171, Adj is 6171 * 108 / 21600 = 30.855.
		/// </summary>
		internal TUIRectangle GenerateNewId()
		{
			double menor = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height);
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171) * menor / 21600;
			TPointF[] vertices = new TPointF[8];

			vertices[0] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top);
			vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + Adj);
			vertices[3] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - Adj);
			vertices[4] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom);
			vertices[5] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom);
			vertices[6] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom - Adj);
			vertices[7] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + Adj);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);

			// The returned box is inset by half of Adj on every side.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj/2, CommitCountCmd.Top + Adj/2, CommitCountCmd.Width - Adj, CommitCountCmd.Height - Adj);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a hexagon with points at mid-height on the left and right, Adj in from each side
		/// horizontally; adjustValue is scaled by the width only.
		/// </summary>
		internal TUIRectangle CompoundTest(long DefaultAdj)
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdj) * CommitCountCmd.Width / 21600;
			TPointF[] vertices = new TPointF[6];

			vertices[0] = new TPointF(CommitCountCmd.Left  + Adj, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top);
			vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + CommitCountCmd.Height / 2 );
			vertices[3] = new TPointF(CommitCountCmd.Right - Adj , CommitCountCmd.Bottom);
			vertices[4] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom);
			vertices[5] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height / 2 );

			GetAndSet(ref vertices, CommitCountCmd,LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);
			// The inset of Adj/2 is applied vertically too, although Adj was derived from the
			// width.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj / 2, CommitCountCmd.Top + Adj / 2, CommitCountCmd.Width - Adj, CommitCountCmd.Height - Adj);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a pentagon with fixed proportions: shoulders 3/8 of the way down, bottom corners
		/// 6/31 of the width in from each side.
		/// </summary>
		internal TUIRectangle ShouldCheckMap()
		{
			double Sy = CommitCountCmd.Height * 3 / 8;
			double Sz = CommitCountCmd.Width * 6 / 31;

			TPointF[] vertices = new TPointF[5];

			vertices[0] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Top );
			vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + Sy);
			vertices[2] = new TPointF(CommitCountCmd.Right - Sz, CommitCountCmd.Bottom);
			vertices[3] = new TPointF(CommitCountCmd.Left + Sz, CommitCountCmd.Bottom);
			vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + Sy);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);
			// The returned box lies between the bottom corners and starts two thirds of the way
			// down to the shoulders.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Sz, CommitCountCmd.Top + Sy * 2 / 3, CommitCountCmd.Width - 2 * Sz, CommitCountCmd.Height - Sy * 2 / 3);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Draws a plus-shaped outline of 12 points notched by Adj at every corner, with Adj scaled
		/// on the shorter side (default 5400). The returned box is the central square where the
		/// arms cross.
		/// </summary>
		internal TUIRectangle TestSetByName()
		{
			double MinSide = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height);
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * MinSide / 21600;

			TPointF[] vertices = new TPointF[12];

			vertices[0] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top);
			vertices[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
			vertices[3] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + Adj);
			vertices[4] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - Adj);
			vertices[5] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom - Adj);
			vertices[6] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom );
			vertices[7] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom);
			vertices[8] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom - Adj);
			vertices[9] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom - Adj);
			vertices[10] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + Adj);
			vertices[11] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj, CommitCountCmd.Width - 2 * Adj, CommitCountCmd.Height - 2 * Adj);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Draws a cylinder. The body outline runs from the lower left up the left side, over the
		/// top half of the top ellipse, down the right side and along the bottom half of the bottom
		/// ellipse. A second open path adds the lower half of the top ellipse so the top reads as a
		/// full ellipse. HW is the ellipse height, adjustValue * height / 21600 with default 5400.
		/// </summary>
		internal TUIRectangle AddPutRoute()
		{
			double HW = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * CommitCountCmd.Height / 21600;
			TPointF[] vertices = new TPointF[19];


			// The body starts at the left edge, half an ellipse height above the bottom, where the
			// bottom arc ends, so the path closes on itself.
			vertices[0] = new TPointF(CommitCountCmd.X, CommitCountCmd.Bottom - HW / 2);
			// Index 1: up the left side by the body height, then quadrant 0 up-right to the top
			// center.
			AddLineAndEllipticCorner(vertices, 1, CommitCountCmd.Width / 2, HW / 2, 0, 0, - (CommitCountCmd.Height - HW));
			// Quadrant 1 continues from the top center down to the right end of the top ellipse.
			AddQuarterEllipse(vertices, 7, CommitCountCmd.Width / 2, HW / 2, 1);
			// Down the right side, then quadrant 2 to the bottom center.
			AddLineAndEllipticCorner(vertices, 10, CommitCountCmd.Width / 2, HW / 2, 2, 0, CommitCountCmd.Height - HW);
			// Quadrant 3 returns to the start point: 1 + 6 + 3 + 6 + 3 = 19 points.
			AddQuarterEllipse(vertices, 16, CommitCountCmd.Width / 2, HW / 2, 3);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			// The rim path starts at the right end of the top ellipse and runs through the bottom
			// of that ellipse to its left end.
			TPointF[] hat = new TPointF[7];
			hat[0] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + HW / 2);
			AddQuarterEllipse(hat, 1, CommitCountCmd.Width / 2, HW / 2, 2);
			AddQuarterEllipse(hat, 4, CommitCountCmd.Width / 2, HW / 2, 3);
			GetAndSet(ref hat, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, vertices, QuotedRegEx);
				// The rim is stroked with no fill, and only when IsElement returns true for
				// whether a fill exists.
				if (IsElement(Fill != null))
					ReadOnlyS.ForUpdate(OutLn, null, hat, QuotedRegEx);
			}

			// The returned box starts a full HW below the top and is 1.5 HW shorter than the
			// shape.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top + HW, CommitCountCmd.Width, CommitCountCmd.Height - 3 * HW / 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Maps one 0 to 255 color channel to a lighter (Shade 1 or 2) or darker (Shade -1 or -2)
		/// level; other Shade values leave it unchanged. The result is clamped to 0..255. For Value
		/// 200 the results are 222 for 2, 210 for 1, 161 for -1 and 120 for -2.
		/// </summary>
		internal static int GetFunctions(int Value, int Shade)
		{
			int Result = Value;
			switch (Shade)
			{
				// Shade 2 lifts dark channels the most: 0 becomes 101, and 255 computes to 256 and
				// is clamped to 255.
				case 2:
					Result = (int)Math.Round(101.49 + Value * 0.6047);
					break;

				// Moves the channel a fifth of the way toward 250, rounding up: 200 gives
				// ceiling(200 + 50 - 40) = 210.
				case 1:
					Result = (int)Math.Ceiling(Value + 50 - Value / 5.0);
					break;

				// About 80% of the original level.
				case -1:
					Result = (int)Math.Round(0.1113 + Value * 0.8031);
					break;

				// About 60% of the original level.
				case -2:
					Result = (int)Math.Round(-0.1184 + Value * 0.6000);
					break;
			}

			if (Result > 255) return 255;
			if (Result < 0) return 0;
			return Result;	
		}

		/// <summary>
		/// Shades in KeyComparer mode, so callers using this overload get a shaded brush whenever
		/// the brush is solid.
		/// </summary>
		private static TUIBrush ShadeBrush(TUIBrush Brush, ref TUIBrush Created, int Shade)
		{
			return ShadeBrush(Brush, ref Created, Shade, EventExpr.KeyComparer);
		}

		/// <summary>
		/// Returns a shaded copy of a solid brush, or Brush itself when Mode is not KeyComparer or
		/// the brush is not solid (including null). A new brush is also stored in Created, and the
		/// caller must dispose it; Created is left untouched otherwise, which is why callers start
		/// it at null and dispose only non-null values.
		/// </summary>
		private static TUIBrush ShadeBrush(TUIBrush Brush, ref TUIBrush Created, int Shade, EventExpr Mode)
		{
			if (Mode != EventExpr.KeyComparer) return Brush;

			TUISolidBrush SolidBrush = Brush as TUISolidBrush;
			if (SolidBrush != null)
			{
				TUIColor BrushColor = SolidBrush.Color;
				// Alpha is kept and each of red, green and blue goes through GetFunctions with the
				// same Shade.
				Created = TUISolidBrush.Create(TUIColor.FromArgb(BrushColor.A, GetFunctions(BrushColor.R, Shade), GetFunctions(BrushColor.G, Shade), GetFunctions(BrushColor.B, Shade)));
				return Created;
			}
			return Brush;
		}

		/// <summary>
		/// Draws a cube: a front face, a top face shaded with level 1 and a right face shaded with
		/// level -1, with the depth Adj scaled on the shorter side (default 5400). Shading only
		/// happens when SelectClause.Temporary is KeyComparer. The returned box is the front face.
		/// </summary>
		internal TUIRectangle OnPreVisiting()
		{
			double MinSide = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height);
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * MinSide / 21600;

			// All three faces go through GetAndSet separately so flips apply to each.
			TPointF[] Front = new TPointF[4];
			Front[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + Adj);
			Front[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
			Front[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom);
			Front[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			GetAndSet(ref Front, CommitCountCmd, LogimelnoTrale);

			TPointF[] TopSide = new TPointF[4];
			TopSide[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + Adj);
			TopSide[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
			TopSide[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			TopSide[3] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top);
			GetAndSet(ref TopSide, CommitCountCmd, LogimelnoTrale);

			TPointF[] RightSide = new TPointF[4];
			RightSide[0] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
			RightSide[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			RightSide[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - Adj);
			RightSide[3] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom);
			GetAndSet(ref RightSide, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Front, QuotedRegEx);

				TUIBrush TopBrush = null;
				try
				{
					// The shaded brush, if one was made, is disposed in finally even if drawing
					// throws.
					ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref TopBrush, 1, SelectClause.Temporary), TopSide, QuotedRegEx);
				}
				finally
				{
					if (TopBrush != null) TopBrush.Dispose();
				}

				TUIBrush RightBrush = null;
				try
				{
					ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref RightBrush, -1, SelectClause.Temporary), RightSide, QuotedRegEx);
				}
				finally
				{
					if (RightBrush != null) RightBrush.Dispose();
				}
			}

			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top + Adj, CommitCountCmd.Width - Adj, CommitCountCmd.Height - Adj);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a bevel when SelectClause.Temporary is KeyComparer: an inner face inset by Adj
		/// (default 2700, scaled on the shorter side) and four trapezoid sides shaded 1 for top, -2
		/// for right, -1 for bottom and 2 for left. In other modes it draws a plain rectangle. The
		/// returned box is the inner face in both cases.
		/// </summary>
		internal TUIRectangle TestQtz259()
		{
			double MinSide = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height);
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700) * MinSide / 21600;

			if (SelectClause.Temporary == EventExpr.KeyComparer)
			{
				TPointF[] Front = new TPointF[4];
				Front[0] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj);
				Front[1] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
				Front[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom - Adj);
				Front[3] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom - Adj);
				GetAndSet(ref Front, CommitCountCmd, LogimelnoTrale);

				TPointF[] TopSide = new TPointF[4];
				TopSide[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
				TopSide[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
				TopSide[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
				TopSide[3] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj);
				GetAndSet(ref TopSide, CommitCountCmd, LogimelnoTrale);

				TPointF[] RightSide = new TPointF[4];
				RightSide[0] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
				RightSide[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
				RightSide[2] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom - Adj);
				RightSide[3] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Top + Adj);
				GetAndSet(ref RightSide, CommitCountCmd, LogimelnoTrale);

				TPointF[] BottomSide = new TPointF[4];
				BottomSide[0] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
				BottomSide[1] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
				BottomSide[2] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom - Adj);
				BottomSide[3] = new TPointF(CommitCountCmd.Right - Adj, CommitCountCmd.Bottom - Adj);
				GetAndSet(ref BottomSide, CommitCountCmd, LogimelnoTrale);

				TPointF[] LeftSide = new TPointF[4];
				LeftSide[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
				LeftSide[1] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
				LeftSide[2] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj);
				LeftSide[3] = new TPointF(CommitCountCmd.Left + Adj, CommitCountCmd.Bottom - Adj);
				GetAndSet(ref LeftSide, CommitCountCmd, LogimelnoTrale);

				using (TUIBrush Fill = IsNotEmpty())
				using (TUIPen OutLn = OnErrorMessage())
				{
					ReadOnlyS.InsertBatch(OutLn, Fill, Front, QuotedRegEx);

					TUIBrush TopBrush = null;
					try
					{
						// The top and right sides pass SelectClause.Temporary explicitly, while
						// bottom and left use the overload that always shades; inside this branch
						// the mode is KeyComparer, so all four are shaded.
						ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref TopBrush, 1, SelectClause.Temporary), TopSide, QuotedRegEx);
					}
					finally
					{
						if (TopBrush != null) TopBrush.Dispose();
					}

					TUIBrush RightBrush = null;
					try
					{
						ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref RightBrush, -2, SelectClause.Temporary), RightSide, QuotedRegEx);
					}
					finally
					{
						if (RightBrush != null) RightBrush.Dispose();
					}

					TUIBrush BottomBrush = null;
					try
					{
						ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref BottomBrush, -1), BottomSide, QuotedRegEx);
					}
					finally
					{
						if (BottomBrush != null) BottomBrush.Dispose();
					}

					TUIBrush LeftBrush = null;
					try
					{
						ReadOnlyS.InsertBatch(OutLn, ShadeBrush(Fill, ref LeftBrush, 2), LeftSide, QuotedRegEx);
					}
					finally
					{
						if (LeftBrush != null) LeftBrush.Dispose();
					}
				}
			}
			else
			{
				// Without the bevel the shape is the bare rectangle, drawn as a polygon with the
				// same fill and pen.
				TPointF[] Rect = new TPointF[4];
				Rect[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
				Rect[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
				Rect[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
				Rect[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);

				using (TUIBrush Fill = IsNotEmpty())
				using (TUIPen OutLn = OnErrorMessage())
					ReadOnlyS.InsertBatch(OutLn, Fill, Rect, QuotedRegEx);
			}

			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left + Adj, CommitCountCmd.Top + Adj, CommitCountCmd.Width - 2 * Adj, CommitCountCmd.Height - 2 * Adj);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a rectangle with a folded bottom-right corner. The fold size is (1 -
		/// adjustValue/21600) of each dimension; the default 18900 gives 0.125, so a 200 x 100
		/// shape has a 25 x 12.5 fold. The body is a pentagon with that corner cut off and the fold
		/// is a curved path shaded darker.
		/// </summary>
		internal TUIRectangle ExplicitType()
		{
			double Adj = 1 - LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900) / 21600.0;
			double FoldW = Adj * CommitCountCmd.Width;
			double FoldH = Adj * CommitCountCmd.Height;

			TPointF[] Vertices = new TPointF[5];
			Vertices[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
			Vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - FoldH);
			Vertices[3] = new TPointF(CommitCountCmd.Right - FoldW, CommitCountCmd.Bottom);
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			// Fold is a start point plus two triples: a curved segment to (Right - 3/4 FoldW,
			// Bottom - FoldH), then a straight segment, written by repeating points, to the cut
			// corner's lower end.
			TPointF[] Fold = new TPointF[7];
			Fold[0] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - FoldH);
			Fold[1] = new TPointF(CommitCountCmd.Right - FoldW * 2 / 4, CommitCountCmd.Bottom - FoldH * 3 / 4);
			Fold[2] = new TPointF(CommitCountCmd.Right - FoldW * 3 / 4, CommitCountCmd.Bottom - FoldH * 7 / 8);
			Fold[3] = new TPointF(CommitCountCmd.Right - FoldW * 3 / 4, CommitCountCmd.Bottom - FoldH);
			Fold[4] = Fold[3];
			Fold[5] = new TPointF(CommitCountCmd.Right - FoldW, CommitCountCmd.Bottom);
			Fold[6] = Fold[5];
			GetAndSet(ref Fold, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
				// The fold is drawn only when IsElement returns true for whether a fill exists,
				// with a brush shaded -1 that is disposed in finally.
				if (IsElement(Fill != null))
				{
					TUIBrush FoldBrush = null;
					try
					{
						ReadOnlyS.ForUpdate(OutLn, ShadeBrush(Fill, ref FoldBrush, -1), Fold, QuotedRegEx);
					}
					finally
					{
						if (FoldBrush != null) FoldBrush.Dispose();
					}
				}
			}

			// The returned box excludes the fold height at the bottom.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height - FoldH);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a smiley face: an ellipse, two small eye ellipses and a mouth arc. Smile is
		/// (adjustValue - 16500) / 10000 of the height; the default 17400 gives 0.09 of the height
		/// and a positive value curves the mouth downward in the middle, a negative one upward.
		/// Eyes and mouth are drawn only when IsElement returns true for whether a fill exists.
		/// </summary>
		internal TUIRectangle GetAddressKind()
		{
			double Smile = (LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500) / 10000.0 * CommitCountCmd.Height;
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;

			// The face outline is not passed through GetAndSet, while the eyes and mouth are.
			TPointF[] Face = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y, OffsetX, OffsetY);

			double EyeX = OffsetX * 2 / 17;
			double EyeY = OffsetY * 2 / 17;
			// The eye ellipses have radii 2/17 of the face radii and the left one's bounding box
			// starts 9/31 across and 5/17 down.
			TPointF[] LeftEye = GetEllipse(CommitCountCmd.X + CommitCountCmd.Width * (9.0 / 31.0), CommitCountCmd.Y + CommitCountCmd.Height * (5.0 / 17.0), EyeX, EyeY);
			TPointF[] RightEye = new TPointF[LeftEye.Length];
			for (int i = 0; i < LeftEye.Length; i++)
			{
				// The right eye is the left one mirrored across the vertical center: x becomes
				// Left + Right - x.
				RightEye[i] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Right - LeftEye[i].X, LeftEye[i].Y);
			}
			GetAndSet(ref LeftEye, CommitCountCmd, LogimelnoTrale);
			GetAndSet(ref RightEye, CommitCountCmd, LogimelnoTrale);

			double MouthX = CommitCountCmd.Width / 4;
			// A non-negative Smile starts the mouth a quarter width in from the right and runs
			// left; a negative one starts a quarter width in from the left and runs right.
			double MouthStart = Smile < 0 ? CommitCountCmd.Left + MouthX : CommitCountCmd.Right - MouthX;
			TPointF[] Mouth = new TPointF[7];
			Mouth[0] = new TPointF(MouthStart, CommitCountCmd.Top + CommitCountCmd.Height * 3 / 4);
			// Quadrants 2 then 3 dip down and come back up; quadrants 0 then 1 rise and come back
			// down.
			int Quadrant1 = Smile < 0 ? 0 : 2;
			int Quadrant2 = Smile < 0 ? 1 : 3;
			AddQuarterEllipse(Mouth, 1, CommitCountCmd.Width / 2 - MouthX, Math.Abs(Smile), Quadrant1);
			AddQuarterEllipse(Mouth, 4, CommitCountCmd.Width / 2 - MouthX, Math.Abs(Smile), Quadrant2);
			// The outer control points are replaced by the end points themselves, flattening the
			// mouth where it starts and ends.
			Mouth[1] = Mouth[0];
			Mouth[Mouth.Length - 2] = Mouth[Mouth.Length - 1];
			GetAndSet(ref Mouth, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Face, QuotedRegEx);
				if (IsElement(Fill != null))
				{
					ReadOnlyS.ForUpdate(OutLn, null, Mouth, QuotedRegEx);
					TUIBrush EyeBrush = null;
					try
					{
						// One shaded brush serves both eyes and is disposed in finally.
						TUIBrush Eyes = ShadeBrush(Fill, ref EyeBrush, -1);
						ReadOnlyS.ForUpdate(OutLn, Eyes, LeftEye, QuotedRegEx);
						ReadOnlyS.ForUpdate(OutLn, Eyes, RightEye, QuotedRegEx);
					}
					finally
					{
						if (EyeBrush != null) EyeBrush.Dispose();
					}
				}
			}

			// The returned box is inset by a third of each face radius.
			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);
		}

		/// <summary>
		/// Draws a ring. Adj is 0.5 - adjustValue/21600; the default 5400 gives 0.25, so the hole
		/// has radii of a quarter width and height while the outer edge has half. The hole is
		/// centered in the shape. How it is drawn depends on the clipping style.
		/// </summary>
		internal TUIRectangle GetNumberToken()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;
			double Adj = 0.5 - LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double InnerX = Adj * CommitCountCmd.Width;
			double InnerY = Adj * CommitCountCmd.Height;

			TPointF[] Outer = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y, OffsetX, OffsetY);
			TPointF[] Inner = GetEllipse(CommitCountCmd.X + OffsetX - InnerX, CommitCountCmd.Y + OffsetY - InnerY, InnerX, InnerY);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				switch (QuotedRegEx)
				{
					// With Include, the outer ellipse is added and the hole is excluded.
					case TClippingStyle.Include:
						ReadOnlyS.ForUpdate(OutLn, Fill, Outer, QuotedRegEx);
						ReadOnlyS.ForUpdate(OutLn, Fill, Inner, TClippingStyle.Exclude);
						break;

					// With Exclude nothing is drawn for this shape.
					case TClippingStyle.Exclude:
						break;

					// Without clipping, the fill is drawn between EnableMenuItem and SetAttributes
					// with the hole excluded first, then the hole's outline is stroked on its own
					// with no brush.
					default:
						ReadOnlyS.EnableMenuItem();
						try
						{
							ReadOnlyS.ForUpdate(OutLn, Fill, Inner, TClippingStyle.Exclude);
							ReadOnlyS.ForUpdate(OutLn, Fill, Outer, QuotedRegEx);
						}
						finally
						{
							// SetAttributes is in finally so it is paired with EnableMenuItem even
							// if drawing throws.
							ReadOnlyS.SetAttributes();
						}
						ReadOnlyS.ForUpdate(OutLn, null, Inner, QuotedRegEx);
						break;
				}
			}

			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);
		}

		/// <summary>
		/// Draws a circle with a diagonal bar from top left to bottom right. Ring thickness is 2 *
		/// adjustValue/21600 of the radius; the default 2400 gives about 0.222, so the inner radius
		/// is about 0.778 of the outer. The default path uses three bracketed steps to fill the
		/// ring, draw the bar's surroundings and then the bar clipped to the inside.
		/// </summary>
		internal TUIRectangle GetListRoot()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
			double InnerX = (1 - Adj) * CommitCountCmd.Width / 2;
			double InnerY = (1 - Adj) * CommitCountCmd.Height / 2;

			TPointF[] Outer = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y, OffsetX, OffsetY);
			TPointF[] Inner = GetEllipse(CommitCountCmd.X + OffsetX - InnerX, CommitCountCmd.Y + OffsetY - InnerY, InnerX, InnerY);

			TPointF[] Bar = new TPointF[4];
			// The bar's half-thickness is two thirds of the ring thickness.
			double BarX = (OffsetX - InnerX) * 2 / 3;
			double BarY = (OffsetY - InnerY) * 2 / 3;
			// The bar is a four-point polygon running from near the top-left corner to near the
			// bottom-right corner.
			Bar[0] = new TPointF(CommitCountCmd.Left + BarX, CommitCountCmd.Top);
			Bar[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - BarY);
			Bar[2] = new TPointF(CommitCountCmd.Right - BarX, CommitCountCmd.Bottom);
			Bar[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + BarY);
			GetAndSet(ref Bar, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				switch (QuotedRegEx)
				{
					case TClippingStyle.Include:
						ReadOnlyS.ForUpdate(OutLn, Fill, Outer, QuotedRegEx);
						ReadOnlyS.ForUpdate(OutLn, Fill, Inner, TClippingStyle.Exclude);
						break;

					case TClippingStyle.Exclude:
						break;

					default:
						ReadOnlyS.EnableMenuItem();
						try
						{
							ReadOnlyS.ForUpdate(OutLn, Fill, Inner, TClippingStyle.Exclude);
							ReadOnlyS.ForUpdate(OutLn, Fill, Outer, QuotedRegEx);
						}
						finally
						{
							ReadOnlyS.SetAttributes();
						}

						// The bar is excluded using ReadOnlyS.ConsumedData as its brush, and the
						// inner ellipse outline is stroked.
						ReadOnlyS.EnableMenuItem();
						try
						{
							ReadOnlyS.InsertBatch(OutLn, ReadOnlyS.ConsumedData, Bar, TClippingStyle.Exclude);
							ReadOnlyS.ForUpdate(OutLn, null, Inner, QuotedRegEx);
						}
						finally
						{
							ReadOnlyS.SetAttributes();
						}

						// The inner ellipse is then included as a region so the bar fill is drawn
						// inside it.
						ReadOnlyS.EnableMenuItem();
						try
						{
							ReadOnlyS.ForUpdate(OutLn, ReadOnlyS.ConsumedData, Inner, TClippingStyle.Include);
							ReadOnlyS.InsertBatch(OutLn, Fill, Bar, QuotedRegEx);
						}
						finally
						{
							ReadOnlyS.SetAttributes();
						}
						break;
				}
			}

			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);
		}

		/// <summary>
		/// Draws a heart. The left half is given as 13 points from the bottom tip up to the top
		/// center, and the right half is mirrored from it. The returned box sits in the upper
		/// middle.
		/// </summary>
		internal TUIRectangle ForOutput()
		{
			TPointF[] Vertices = new TPointF[25];

			// Points 0 and 1, 2 and 3, and 8 to 10 repeat positions so the list can be read in
			// start-plus-triples form with straight pieces.
			Vertices[0] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Bottom);
			Vertices[1] = Vertices[0];
			Vertices[2] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 40, CommitCountCmd.Top + CommitCountCmd.Height * 17 / 48);
			Vertices[3] = Vertices[2];
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height * 13 / 48);
			Vertices[5] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height * 8 / 48);
			Vertices[6] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 7 / 80, CommitCountCmd.Top + CommitCountCmd.Height * 3 / 48);
			Vertices[7] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 14 / 80, CommitCountCmd.Top);
			Vertices[8] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 4, CommitCountCmd.Top);
			Vertices[9] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 4, CommitCountCmd.Top);
			Vertices[10] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 4, CommitCountCmd.Top);
			Vertices[11] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 64 / 160, CommitCountCmd.Top);
			Vertices[12] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Top + CommitCountCmd.Height * 5 / 48);

			// For a 25-point array the loop starts at 13; point i mirrors point 24 - i, so 13
			// copies 11 and 24 copies 0, bringing the path back to the bottom tip.
			for (int i = (Vertices.Length + 1) / 2; i < Vertices.Length; i++)
			{
				TPointF Mirror = Vertices[Vertices.Length - 1 - i];
				// Mirroring across the vertical center uses x' = Left + Right - x.
				Vertices[i] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Right - Mirror.X, Mirror.Y);
			}

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);

			TUIRectangle Result = new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width / 4, CommitCountCmd.Y + CommitCountCmd.Height / 8, CommitCountCmd.Width / 2, CommitCountCmd.Height / 2);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a lightning bolt as an 11-point polygon laid out on a 58 by 44 grid over the
		/// rectangle, and returns a fixed-proportion box inside it.
		/// </summary>
		internal TUIRectangle ReadSemantics()
		{
			TPointF[] Vertices = new TPointF[11];

			Vertices[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height * 8 / 44);
			Vertices[1] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 22.8 / 58, CommitCountCmd.Top);
			Vertices[2] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 34.5 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 12.2 / 44);
			Vertices[3] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 29.8 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 13.9 / 44);
			Vertices[4] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 44.5 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 24.4 / 44);
			Vertices[5] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 39.6 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 26.1 / 44);
			Vertices[6] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
			Vertices[7] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 26.9 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 30.2 / 44);
			Vertices[8] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 32.6 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 28.2 / 44);
			Vertices[9] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 13.5 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 19.6 / 44);
			Vertices[10] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width * 20.3 / 58, CommitCountCmd.Top + CommitCountCmd.Height * 17 / 44);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			TUIRectangle Result = new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width * 13 / 32, CommitCountCmd.Y + CommitCountCmd.Height / 2.96, CommitCountCmd.Width * 0.245, CommitCountCmd.Height / 3.2);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Rotates each Source point about (CenterX, CenterY) by Angle into the same index of Dest,
		/// which must be at least as long. The cross terms are scaled by WidthRatio and HeightRatio
		/// so points move along an ellipse matching the shape. For a 200 x 100 shape and a 90
		/// degree turn, a point 50 above the center lands 100 to its right.
		/// </summary>
		private static void RotatePoints(TPointF[] Source, ref TPointF[] Dest, double CenterX, double CenterY, double Angle, double HeightRatio, double WidthRatio)
		{
			double SinA = Math.Sin(Angle);
			double CosA = Math.Cos(Angle);
			for (int i = 0; i < Source.Length; i++)
			{
				Dest[i].X = CenterX + (Source[i].X - CenterX) * CosA - (Source[i].Y - CenterY) * SinA * WidthRatio;
				Dest[i].Y = CenterY + (Source[i].X - CenterX) * SinA * HeightRatio + (Source[i].Y - CenterY) * CosA;
			}
		}

		/// <summary>
		/// Draws a sun: a central ellipse and eight triangular rays. Adj is adjustValue/21600
		/// (default 5400 gives 0.25); the rays occupy Adj of each dimension at the edges and the
		/// sun's radii are (0.5 - Adj) of them.
		/// </summary>
		internal TUIRectangle TodayAt()
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) / 21600.0;
			double SunX = (0.5 - Adj) * CommitCountCmd.Width;
			double SunY = (0.5 - Adj) * CommitCountCmd.Height;
			double RayX = Adj * CommitCountCmd.Width;
			double RayY = Adj * CommitCountCmd.Height;

			// The sun's bounding box starts RayX and RayY in from the corner.
			TPointF[] Sun = GetEllipse(CommitCountCmd.X + RayX, CommitCountCmd.Y + RayY, SunX, SunY);

			// The first ray points straight up from the top edge, with its base four fifths of the
			// ray band down and half the sun radius wide.
			TPointF[] Ray = new TPointF[3];
			Ray[0] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Top);
			Ray[1] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2 - SunX / 4, CommitCountCmd.Top + RayY * 4 / 5);
			Ray[2] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2 + SunX / 4, CommitCountCmd.Top + RayY * 4 / 5);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Sun, QuotedRegEx);
				ReadOnlyS.InsertBatch(OutLn, Fill, Ray, QuotedRegEx);

				TPointF[] Rotated = new TPointF[3];
				// A zero width or height sets the ratio to zero instead of dividing by zero.
				double HeightRatio = CommitCountCmd.Width > 0 ? CommitCountCmd.Height / CommitCountCmd.Width : 0;
				double WidthRatio = CommitCountCmd.Height > 0 ? CommitCountCmd.Width / CommitCountCmd.Height : 0;
				// The other seven rays are the first one turned by 45 degree steps; Rotated is
				// reused for each.
				for (int i = 1; i < 8; i++)
				{
					double Angle = i * Math.PI / 4;
					RotatePoints(Ray, ref Rotated, CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Top + CommitCountCmd.Height / 2, Angle, HeightRatio, WidthRatio);
					ReadOnlyS.InsertBatch(OutLn, Fill, Rotated, QuotedRegEx);
				}
			}

			// The returned box is inside the sun, a third of its radius in from its edge.
			return new TUIRectangle(CommitCountCmd.X + RayX + SunX / 3, CommitCountCmd.Y + RayY + SunY / 3, CommitCountCmd.Width - 2 * RayX - 2 * SunX / 3, CommitCountCmd.Height - 2 * RayY - 2 * SunY / 3);
		}

		/// <summary>
		/// Draws a crescent. The outer edge is a half ellipse as wide as the shape; the inner edge
		/// is another half ellipse of width (1 - adjustValue/21600) times the shape width, mirrored
		/// so it bows the same way. The default 10800 makes the inner width half the shape width.
		/// </summary>
		internal TUIRectangle EmitThis()
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
			double InnerW = (1 - Adj) * CommitCountCmd.Width;
			double OuterW = CommitCountCmd.Width;
			double HalfH = CommitCountCmd.Height / 2;

			TPointF[] Vertices = new TPointF[13];
			// The path starts at the bottom right, arcs through the left middle to the top right
			// with quadrants 3 and 0, then comes back down with quadrants 1 and 2.
			Vertices[0] = new TPointF(CommitCountCmd.Left + OuterW, CommitCountCmd.Bottom);
			AddQuarterEllipse(Vertices, 1, OuterW, HalfH, 3);
			AddQuarterEllipse(Vertices, 4, OuterW, HalfH, 0);
			AddQuarterEllipse(Vertices, 7, InnerW, HalfH, 1);
			AddQuarterEllipse(Vertices, 10, InnerW, HalfH, 2);

			// Vertices[6] is the top right; reflecting points 7 to 12 across its x turns the inner
			// arc leftward into the shape.
			double MirrorX = Vertices[6].X;
			for (int i = 7; i < Vertices.Length; i++)
				Vertices[i].X = 2 * MirrorX - Vertices[i].X;

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);

			// The returned box starts a sixth of the width in and stops short of the inner arc.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.X + OuterW / 6, CommitCountCmd.Y + CommitCountCmd.Height / 4, CommitCountCmd.Width - InnerW - OuterW / 6, CommitCountCmd.Height / 2);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a quarter-ellipse arc spanning the whole rectangle, with arrowheads at both ends.
		/// The flips decide which quadrant is used and which end it starts from. When a fill
		/// exists, three more points close the path to the (Left, Bottom) corner as a straight
		/// segment so it can be filled. The rectangle is returned unchanged.
		/// </summary>
		internal TUIRectangle CreateRule()
		{
			double Left = LogimelnoTrale.FlipH ? CommitCountCmd.Right : CommitCountCmd.Left;
			double Right = LogimelnoTrale.FlipH ? CommitCountCmd.Left : CommitCountCmd.Right;
			double Over = LogimelnoTrale.FlipV ? CommitCountCmd.Bottom : CommitCountCmd.Top;
			double Bottom = LogimelnoTrale.FlipV ? CommitCountCmd.Top : CommitCountCmd.Bottom;

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				int Extra = Fill != null ? 3 : 0;
				TPointF[] Vertices = new TPointF[4 + Extra];

				int Quadrant;
				// Without flips Left <= Right and Bottom > Over, giving quadrant 1: the arc leaves
				// (Left, Over) horizontally and reaches (Right, Bottom) vertically.
				if (Left <= Right)
				{
					Quadrant = Bottom > Over ? 1 : 2;
				}
				else
				{
					Quadrant = Bottom > Over ? 0 : 3;
				}

				// Quadrants 1 and 3 start at (Left, Over); quadrants 0 and 2 start at (Right,
				// Bottom), which is where they finish their turn from the other end.
				if (Quadrant == 1 || Quadrant == 3) Vertices[0] = new TPointF(Left, Over);
				else Vertices[0] = new TPointF(Right, Bottom);

				AddQuarterEllipse(Vertices, 1, CommitCountCmd.Width, CommitCountCmd.Height, Quadrant);
				if (Extra > 0)
				{
					Vertices[4] = new TPointF(Left, Bottom);
					Vertices[5] = new TPointF(Left, Bottom);
					Vertices[6] = new TPointF(Left, Bottom);
				}

				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
				// The arrows use the arc's end tangents: the start head points from (Right, Over)
				// to (Left, Over) and the end head from (Right, Over) to (Right, Bottom).
				SetCultureInfo(ReadOnlyS, OutLn, LogimelnoTrale, Right, Over, Right, Bottom, Right, Over, Left, Over, QuotedRegEx);
			}
			return CommitCountCmd;
		}

		/// <summary>
		/// Draws the same rounded rectangle as GetActiveChain but in the opposite direction,
		/// starting just left of the top-right corner, and returns a box inset by two thirds of the
		/// corner radius.
		/// </summary>
		internal TUIRectangle EvaluateTest()
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;
			double VDw = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height) / 2 * Adj;
			TPointF[] Vertices = new TPointF[25];

			// With the default 3424 on a 200 x 100 shape VDw is about 15.85, so the returned box
			// is inset about 10.6 on each side.
			Vertices[0] = new TPointF(CommitCountCmd.Right - VDw, CommitCountCmd.Y);
			AddLineAndCorner(Vertices, 1, VDw, 2, -(CommitCountCmd.Width - 2 * VDw), 0);
			AddLineAndCorner(Vertices, 7, VDw, 1, 0, CommitCountCmd.Height - 2 * VDw);
			AddLineAndCorner(Vertices, 13, VDw, 0, CommitCountCmd.Width - 2 * VDw, 0);
			AddLineAndCorner(Vertices, 19, VDw, 3, 0, -(CommitCountCmd.Height - 2 * VDw));

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);

			return new TUIRectangle(CommitCountCmd.X + VDw * 2 / 3, CommitCountCmd.Y + VDw * 2 / 3, CommitCountCmd.Width - 2 * VDw * 2 / 3, CommitCountCmd.Height - 2 * VDw * 2 / 3);
		}

		#region Arrow.

		/// <summary>
		/// Adds a callout pointer on the top edge (Back true) or the bottom edge (Back false). The
		/// pointer's base spans 7/12 to 5/6 of the width when the tip is right of center, and 1/6
		/// to 5/12 otherwise. It then runs from the first base point to the tip at Shp.X + X, Shp.Y
		/// + Y and back to the second base point.
		/// </summary>
		internal static void TestAppend(List<TPointF> Vertices, TUIRectangle Shp, double X, double Y, bool Back)
		{
			double pX1 = X > Shp.Width / 2 ? Shp.X + Shp.Width * 7 / 12 : Shp.X + Shp.Width / 6;
			double pX2 = X > Shp.Width / 2 ? Shp.X + Shp.Width * 5 / 6 : Shp.X + Shp.Width * 5 / 12;

			// The bottom edge is traversed right to left, so the base points are swapped to keep
			// the path moving the same way.
			if (!Back) { double Swap1 = pX1; pX1 = pX2; pX2 = Swap1;}

			double pY1 = Back ? Shp.Y : Shp.Bottom;
		
			AddLine(Vertices, pX1, pY1);
			AddLine(Vertices, Shp.X + X, Shp.Y + Y);
			AddLine(Vertices, pX2, pY1);
		}

		/// <summary>
		/// Side-edge counterpart of TestAppend: Back true puts the pointer on the right edge, false
		/// on the left, with the base at 7/12 to 5/6 or 1/6 to 5/12 of the height depending on
		/// where the tip is.
		/// </summary>
		internal static void Rounding(List<TPointF> Vertices, TUIRectangle Shp, double X, double Y, bool Back)
		{
			double pY1 = Y > Shp.Height / 2 ? Shp.Y + Shp.Height * 7 / 12 : Shp.Y + Shp.Height / 6;
			double pY2 = Y > Shp.Height / 2 ? Shp.Y + Shp.Height * 5 / 6 : Shp.Y + Shp.Height * 5 / 12;

			if (!Back) {double Swap1 = pY1; pY1 = pY2; pY2 = Swap1;}

			double pX1 = Back ? Shp.Right : Shp.X;

			AddLine(Vertices, pX1, pY1);
			AddLine(Vertices, Shp.X + X, Shp.Y + Y);
			AddLine(Vertices, pX1, pY2);

		}

		/// <summary>
		/// Decides where a callout tip (X, Y), given relative to the rectangle's corner, lies.
		/// Inside or on the rectangle gives EventId0. Outside, the point is compared with the two
		/// diagonals through the center: DbName to the right, AutoShowDelay below, Locked above and
		/// ViewedSegment to the left. For a 200 x 100 box, (100, -30) is 80 above the center with x
		/// offset 0 and gives Locked.
		/// </summary>
		internal static TLegendRenderer ReadEvents(TUIRectangle Shp, double X, double Y)
		{
			// A zero height cannot give a diagonal ratio, so the tip is placed above when Y is
			// negative and below otherwise.
			if (Shp.Height == 0)
			{
				if (Y < 0) return TLegendRenderer.Locked;
				return TLegendRenderer.AutoShowDelay;
			}

			// The ratio lets the tests below follow the rectangle's diagonals rather than 45
			// degree lines.
			double dRatio = Shp.Width / Shp.Height;

			if (X >= 0 && X <= Shp.Width  && Y >= 0 && Y <= Shp.Height) return TLegendRenderer.EventId0;

			X = X - Shp.Width /2;
			Y = Y - Shp.Height /2;

			if (X >= -Y * dRatio)
				if (X >= Y * dRatio) return TLegendRenderer.DbName;
				else return TLegendRenderer.AutoShowDelay;
			else if (X >= Y * dRatio) return TLegendRenderer.Locked;
			else return TLegendRenderer.ViewedSegment;
		}

		/// <summary>
		/// Draws a rectangular callout, with rounded corners when Rounded is set, and a pointer on
		/// the side facing the tip. The tip comes from adjustValue and adjust2Value scaled by width
		/// and height over 21600; the defaults put it 1350/21600 across and 1.2 heights down, below
		/// the shape. The returned box is inset by a third of the corner radius, or is the
		/// rectangle when not rounded.
		/// </summary>
		internal TUIRectangle GetJson2(bool Rounded)
		{
			long dAdj1 = 1350;
			long dAdj2 = 25920;

			// With width 216 and height 108 the default tip is (13.5, 129.6) from the corner,
			// below the box, so the pointer goes on the bottom edge.
			double X = (int) LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dAdj1) *  CommitCountCmd.Width / 21600; //X
			double Y = (int) LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, dAdj2) * CommitCountCmd.Height / 21600; //Y

			// Flips mirror the tip position inside the box rather than reading a different adjust
			// value.
			if (LogimelnoTrale.FlipH) X = CommitCountCmd.Width - X;
			if (LogimelnoTrale.FlipV) Y = CommitCountCmd.Height - Y;

			double d = 0;
			// Rounded corners use 0.317... of half the shorter side as radius; square ones use 0,
			// which AddEllipticCorner turns into sharp corners.
			if (Rounded)
			{
				double dRatio = 0.31703703703703706;
				d = Math.Min(CommitCountCmd.Width, CommitCountCmd.Height)/2*dRatio;
			}

			// The region decides which edge gets the pointer; a tip inside the box gives no
			// pointer at all.
			TLegendRenderer Rgn = ReadEvents(CommitCountCmd, X, Y);
			List<TPointF> Temp = new List<TPointF>();

			// The outline runs clockwise from the top-left corner; each pointer is inserted on its
			// edge before the corner that ends that edge.
			Temp.Add(new TPointF(CommitCountCmd.X + d, CommitCountCmd.Y));
			if (Rgn == TLegendRenderer.Locked)  TestAppend(Temp, CommitCountCmd, X, Y, true);
			AddRoundCorner(Temp, CommitCountCmd.Right, CommitCountCmd.Y, d, 1);

			if (Rgn == TLegendRenderer.DbName)  Rounding(Temp, CommitCountCmd, X, Y, true);
			AddRoundCorner(Temp, CommitCountCmd.Right, CommitCountCmd.Bottom, d, 2);

			if (Rgn == TLegendRenderer.AutoShowDelay)  TestAppend(Temp, CommitCountCmd, X, Y, false);
			AddRoundCorner(Temp, CommitCountCmd.Left, CommitCountCmd.Bottom, d, 3);

			if (Rgn == TLegendRenderer.ViewedSegment)  Rounding(Temp, CommitCountCmd, X, Y, false);
			AddRoundCorner(Temp, CommitCountCmd.X, CommitCountCmd.Y, d, 0);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				TPointF[] Vertices = Temp.ToArray();
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
			}

			return new TUIRectangle( CommitCountCmd.X + d/3,  CommitCountCmd.Y + d/3,  CommitCountCmd.Width - 2*d/3,  CommitCountCmd.Height - 2*d/3);
		}

		/// <summary>
		/// Draws a block arrow pointing right, or left when Flipped is true. X is where the head
		/// starts along the width and Y is the shaft's inset from top and bottom. The unflipped
		/// default 16200 and the flipped default 5400 mirrored both put the head three quarters of
		/// the way along.
		/// </summary>
		internal TUIRectangle ProcessEndRead(bool Flipped)
		{

			// Flipped shapes read the adjust value from the other side, so a stored 5400 becomes X
			// = width - 0.25 width.
			long dk = Flipped ? 5400 : 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * CommitCountCmd.Height / 21600;
			double FlpA = 0;

			if (Flipped)
			{
				FlpA = 1;
				X = CommitCountCmd.Width- X;
			}

			TPointF[] Vertices = new TPointF[7];
			// FromBgra mirrors the points when exactly one of Flipped and FlipH is true.
			FromBgra(ref Vertices, 0, 1, CommitCountCmd, X, Y, Flipped ^ LogimelnoTrale.FlipH);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			double DW = 0;
			double outside = CommitCountCmd.Width - X;
			// DW extends the returned box into the head, shrinking with the shaft inset. For 200 x
			// 100 with defaults, X = 150, Y = 25, outside = 50 and DW = 25 * 50 / 50 = 25, so the
			// box is 175 x 50 starting 25 down.
			if (CommitCountCmd.Height > 0) DW = Y * outside / (CommitCountCmd.Height/2);

			// For a flipped arrow the box is shifted right by outside - DW so it stays on the
			// shaft side.
			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + FlpA * (outside - DW),  CommitCountCmd.Top + Y, X + DW,  CommitCountCmd.Height - Y * 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		
		/// <summary>
		/// Writes the seven points of a horizontal arrow into Vs starting at Start and moving Step
		/// each time. X is the head start measured from the tail side and Y the shaft inset. Flip
		/// swaps the tail to the right edge and negates X so the arrow points left. A Step of -1
		/// fills backwards, which lets two halves share one array.
		/// </summary>
		internal static void FromBgra(ref TPointF[] Vs, int Start, int Step, TUIRectangle Shp, double X, double Y, bool Flip)
		{
			// Top and bottom are never swapped here; only the horizontal direction changes.
			double LeftChk = Flip ? Shp.Right : Shp.Left;
			double RightChk = Flip ? Shp.Left: Shp.Right;
			double TopChk = Shp.Top;
			double BottomChk = Shp.Bottom;

			if (Flip) X = -X;

			// The first point is skipped when Start lies beyond the array, which happens for
			// backward fills that start at the length, for example 12 in a 12-point array.
			if (Start < Vs.Length) Vs[Start] = new TPointF(LeftChk, TopChk + Y);
			Vs[Start + Step] = new TPointF(LeftChk + X, TopChk + Y);
			Vs[Start + 2 * Step] = new TPointF(LeftChk + X, TopChk);
			Vs[Start + 3 * Step] = new TPointF(RightChk, TopChk + Shp.Height / 2);
			Vs[Start + 4 * Step] = new TPointF(LeftChk + X, BottomChk);
			Vs[Start + 5 * Step] = new TPointF(LeftChk + X, BottomChk - Y);
			Vs[Start + 6 * Step] = new TPointF(LeftChk , BottomChk - Y);

		}
		
		/// <summary>
		/// Vertical counterpart of ProcessEndRead: the arrow points down, or up when Flipped is
		/// true, with X the shaft inset from each side (default 5400) and Y where the head starts
		/// (default 16200, three quarters of the height).
		/// </summary>
		internal TUIRectangle ShouldHandle(bool Flipped)
		{
			long dk = Flipped ? 5400 : 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Height / 21600;
			double FlpA = 0;

			if (Flipped)
			{
				FlpA = 1;
				Y = CommitCountCmd.Height- Y;
			}

			TPointF[] Vertices = new TPointF[7];
			// TagType mirrors vertically when exactly one of Flipped and FlipV is true.
			TagType(ref Vertices, 0, 1, CommitCountCmd, X, Y, Flipped ^ LogimelnoTrale.FlipV);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			double DH = 0;
			double outside = CommitCountCmd.Height - Y;
			// DH extends the returned box into the head, as DW does for the horizontal arrow.
			if (CommitCountCmd.Width > 0) DH = X * outside / (CommitCountCmd.Width/2);

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + X,  CommitCountCmd.Top + FlpA * (outside - DH),  CommitCountCmd.Width - X * 2, Y + DH);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Writes the seven points of a vertical arrow into Vs starting at Start and moving Step
		/// each time, with X the shaft inset and Y the head start from the top. Flip swaps top and
		/// bottom and negates Y so it points up. The tip is at the horizontal center of Shp on the
		/// far edge.
		/// </summary>
		internal static void TagType(ref TPointF[] Vs, int Start, int Step, TUIRectangle Shp, double X, double Y, bool Flip)
		{
			double LeftChk = Shp.Left;
			double RightChk = Shp.Right;
			double TopChk = Flip ? Shp.Bottom : Shp.Top;
			double BottomChk = Flip ? Shp.Top : Shp.Bottom;

			if (Flip) Y = -Y;
			
			// The first point is skipped when Start lies beyond the array, as in FromBgra.
			if (Start < Vs.Length) Vs[Start] = new TPointF(LeftChk + X, TopChk);
			Vs[Start + Step] = new TPointF(LeftChk + X, TopChk + Y);
			Vs[Start + 2 * Step] = new TPointF(LeftChk , TopChk + Y);
			Vs[Start + 3 * Step] = new TPointF(LeftChk + Shp.Width / 2 , BottomChk);
			Vs[Start + 4 * Step] = new TPointF(RightChk, TopChk + Y);
			Vs[Start + 5 * Step] = new TPointF(RightChk - X, TopChk + Y);
			Vs[Start + 6 * Step] = new TPointF(RightChk - X, TopChk);

		}

		/// <summary>
		/// Draws a double arrow pointing left and right. It is built as two half-width arrows from
		/// FromBgra sharing one 12-point array.
		/// </summary>
		internal TUIRectangle Positive()
		{
			long dk = 5400;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * CommitCountCmd.Height / 21600;
			// D keeps the head length; X becomes the shaft length measured from the center to the
			// head on each side.
			double D = X;
			X = CommitCountCmd.Width / 2 - X;

			TPointF[] Vertices = new TPointF[12];
			// The first half covers the right half of the shape and fills indices 0 to 6.
			TUIRectangle UseShp = new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width / 2, CommitCountCmd.Y, CommitCountCmd.Width / 2, CommitCountCmd.Height);
			FromBgra(ref Vertices, 0, 1, UseShp, X, Y, false);
			// Moving the box to the left half and filling backwards from 12 writes indices 11 down
			// to 6; index 12 is skipped and index 6 gets the same shaft point from both halves.
			UseShp.X = CommitCountCmd.X ;
			FromBgra(ref Vertices, 12, -1, UseShp, X, Y, true);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			double DW = 0;
			// DW widens the returned box into the heads in proportion to the shaft inset.
			if (CommitCountCmd.Height > 0) DW = Y * D / (CommitCountCmd.Height/2);

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + (D - DW),  CommitCountCmd.Top + Y, 2 * X + 2 * DW,  CommitCountCmd.Height - Y * 2);
			return Result;

		}
		/// <summary>
		/// Vertical counterpart of Positive: a double arrow pointing up and down, built from two
		/// half-height TagType arrows that share a 12-point array.
		/// </summary>
		internal TUIRectangle WaitForResult()
		{
			long dk = 5400;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, dk) * CommitCountCmd.Height / 21600;
			double D = Y;
			// D keeps the head length; Y becomes the shaft length from the center to each head.
			Y = CommitCountCmd.Height/2- Y;

			TPointF[] Vertices = new TPointF[12];
			TUIRectangle UseShp = new TUIRectangle(CommitCountCmd.X, CommitCountCmd.Y + CommitCountCmd.Height /2, CommitCountCmd.Width, CommitCountCmd.Height / 2);
			// The lower half fills indices 0 to 6, then the upper half fills backwards from 12,
			// writing 11 to 6.
			TagType(ref Vertices, 0, 1, UseShp, X, Y, false);
			UseShp.Y = CommitCountCmd.Y ;
			TagType(ref Vertices, 12, -1, UseShp, X, Y, true);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			double DW = 0;
			if (CommitCountCmd.Width > 0) DW = X * D / (CommitCountCmd.Width/2);

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + X,  CommitCountCmd.Top + (D - DW),  CommitCountCmd.Width - X * 2, 2 * Y + 2 * DW);
			return Result;
		}


		/// <summary>
		/// Draws a four-way arrow as a 24-point polygon made of four arrows around a central cross.
		/// The three adjust values (defaults 6480, 8640 and 4320) are each scaled by both width and
		/// height to give the sizes of the arms.
		/// </summary>
		internal TUIRectangle GetTaskAsync()
		{
			long dk = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
			double X1 = dk * CommitCountCmd.Width / 21600;
			double Y1 = dk * CommitCountCmd.Height / 21600;

			double dk1 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
			double X2 = dk1 * CommitCountCmd.Width / 21600;
			double Y2 = dk1 * CommitCountCmd.Height / 21600;

			double dk2 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
			double Y4 = dk2 * CommitCountCmd.Height / 21600;
			double X4 = dk2 * CommitCountCmd.Width / 21600;

			// Wi and He are the width and height of the central cross.
			double Wi = CommitCountCmd.Width - 2 * X2;
			double He = CommitCountCmd.Height - 2 * Y2;
			double chH = CommitCountCmd.Height  / 2 - Y4;
			double chW = CommitCountCmd.Width  / 2 - X4;


			TPointF[] Vertices = new TPointF[24];

			// The top arm is a TagType arrow flipped to point up, filling indices 0 to 6.
			TUIRectangle UseShp = TUIRectangle.FromLTRB(CommitCountCmd.X + X1, CommitCountCmd.Y, CommitCountCmd.Right - X1, (CommitCountCmd.Top + CommitCountCmd.Bottom - He)/2);
			TagType(ref Vertices, 0, 1, UseShp, X2 - X1, chH - He/2, true);

			TUIRectangle UseShp2 = TUIRectangle.FromLTRB((CommitCountCmd.Left + CommitCountCmd.Right + Wi)/2, CommitCountCmd.Y + Y1, CommitCountCmd.Right, CommitCountCmd.Bottom - Y1);
			// The right arm is a FromBgra arrow filling 6 to 12, so index 6 joins it to the top
			// arm.
			FromBgra(ref Vertices, 6, 1, UseShp2, chW - Wi / 2, Y2 - Y1, false);

			// Moving the box below the center gives the bottom arm, filled backwards from 18 to
			// 12.
			UseShp.Y = UseShp.Y + (CommitCountCmd.Height + He)/2;
			TagType(ref Vertices, 18, -1, UseShp, X2 - X1, chH - He/2, false);

			// Moving the side box to the left gives the left arm, filled backwards from 24, where
			// index 24 is skipped, through 18 to close the outline.
			UseShp2.X = UseShp2.X - (CommitCountCmd.Width + Wi)/2 ;
			FromBgra(ref Vertices, 24, -1, UseShp2, chW - Wi / 2, Y2 - Y1, true);
			
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			double DW = 0;
			if (CommitCountCmd.Height > 0) DW = (X1-X1) * X4 / (CommitCountCmd.Height/2);

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + (X4 - DW),  CommitCountCmd.Top + Y2, 2 * chW + 2 * DW,  CommitCountCmd.Height - Y2 * 2);

			return Result;
		}


		/// <summary>
		/// Draws a right-pointing block arrow with a notch cut into its tail. The seven FromBgra
		/// points are followed by an eighth at mid-height, OffX in from the tail. For 200 x 100
		/// with defaults, X = 150 and Y = 25, so the head length w1 is 50, the shaft height h1 is
		/// 50, and OffX = 50 * 50 / 100 = 25.
		/// </summary>
		internal TUIRectangle AssetPaths()
		{
			long dk = 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * CommitCountCmd.Height / 21600;

			TPointF[] Vertices = new TPointF[8];
			// FromBgra mirrors the arrow when FlipH is set, and the notch below is mirrored to
			// match.
			FromBgra(ref Vertices, 0, 1, CommitCountCmd, X, Y, LogimelnoTrale.FlipH);

			double w1 = CommitCountCmd.Width - X;
			double RightX = LogimelnoTrale.FlipH ? CommitCountCmd.Right : CommitCountCmd.Left;
			// A zero height sets OffX to zero rather than dividing by it.
			double h1 = CommitCountCmd.Height - 2 * Y;

			double OffX = h1 * w1;
			if (CommitCountCmd.Height > 0 ) OffX = OffX / CommitCountCmd.Height;
			else OffX = 0;

			double OffP = LogimelnoTrale.FlipH ? - OffX : OffX;

			// The notch point closes the polygon back to the tail.
			Vertices[7] = new TPointF(RightX + OffP, (CommitCountCmd.Top + CommitCountCmd.Bottom)/2);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			double DW = 0;
			if (CommitCountCmd.Height > 0)  DW = Y * w1 / (CommitCountCmd.Height/2);

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + OffX ,  CommitCountCmd.Top + Y, X + DW - OffX,  CommitCountCmd.Height - Y * 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Draws a right-pointing block arrow whose tail starts 5/32 of the width in, preceded by
		/// two filled and outlined stripes, one 1/32 wide at the left edge and one 1/16 wide
		/// starting 1/16 in, both as tall as the shaft.
		/// </summary>
		internal TUIRectangle GetWriteLock()
		{

			long dk = 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;
			double Y = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * CommitCountCmd.Height / 21600;

			TPointF[] Vertices = new TPointF[7];
			
			double dw = CommitCountCmd.Width * 5 / 32;

			// The arrow uses a rectangle shifted right by dw, so X is reduced by dw to keep the
			// head in the same place.
			TUIRectangle Shp = new TUIRectangle(CommitCountCmd.Left + dw, CommitCountCmd.Top, CommitCountCmd.Width - dw, CommitCountCmd.Height);
			FromBgra(ref Vertices, 0, 1, Shp, X - dw, Y, false);

			// The stripes span the shaft height, Y in from the top and bottom.
			TUIRectangle rDiffCell = new TUIRectangle(CommitCountCmd.Left  , CommitCountCmd.Top + Y, CommitCountCmd.Width / 32, CommitCountCmd.Height - 2 * Y);
			TUIRectangle rSameCell = new TUIRectangle(CommitCountCmd.Left + CommitCountCmd.Width/16 , CommitCountCmd.Top + Y, CommitCountCmd.Width / 16, CommitCountCmd.Height - 2 * Y);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			ContentLength(ref rDiffCell, CommitCountCmd, LogimelnoTrale);
			ContentLength(ref rSameCell, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
				// Stripes are filled with SerializeType and outlined with MakeCamelCase, after the
				// arrow.
				ReadOnlyS.SerializeType(Fill, rDiffCell);
				ReadOnlyS.MakeCamelCase(OutLn, rDiffCell.Left, rDiffCell.Top, rDiffCell.Width,rDiffCell.Height);


				ReadOnlyS.SerializeType(Fill, rSameCell);
				ReadOnlyS.MakeCamelCase(OutLn,rSameCell.Left, rSameCell.Top, rSameCell.Width,rSameCell.Height);
			}
			double DW = 0;
			if (CommitCountCmd.Height > 0)
			{
				double Wt = CommitCountCmd.Width - X;
				DW = Y * Wt / (CommitCountCmd.Height/2);
			}
			
			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + dw ,  CommitCountCmd.Top + Y, X + DW - dw,  CommitCountCmd.Height - Y * 2);
			ContentLength(ref Result, CommitCountCmd, LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Draws a pentagon arrow: a rectangle whose right end is a point, with the slope starting
		/// X along (default 16200, three quarters of the width). The returned box extends halfway
		/// into the point.
		/// </summary>
		internal TUIRectangle StartRender()
		{
			long dk = 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;

			TPointF[] Vertices = new TPointF[5];
			
			Vertices[0] = new TPointF(CommitCountCmd.Left , CommitCountCmd.Top);
			Vertices[1] = new TPointF(CommitCountCmd.Left + X, CommitCountCmd.Top);
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + CommitCountCmd.Height / 2);
			Vertices[3] = new TPointF(CommitCountCmd.Left + X, CommitCountCmd.Bottom);
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			// With width 200 and the default, DW is 50 and the box is 175 wide.
			double DW = CommitCountCmd.Width - X;


			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left,  CommitCountCmd.Top,  CommitCountCmd.Width - DW /2, 
				CommitCountCmd.Height);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		/// <summary>
		/// Draws a chevron: the pentagon arrow of StartRender plus a notch in the left end, as deep
		/// as the point.
		/// </summary>
		internal TUIRectangle AbortCopy()
		{
			long dk = 16200;

			double X = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, dk) * CommitCountCmd.Width / 21600;

			TPointF[] Vertices = new TPointF[6];
			
			Vertices[0] = new TPointF(CommitCountCmd.Left , CommitCountCmd.Top);
			Vertices[1] = new TPointF(CommitCountCmd.Left + X, CommitCountCmd.Top);
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + CommitCountCmd.Height / 2);
			Vertices[3] = new TPointF(CommitCountCmd.Left + X, CommitCountCmd.Bottom);
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			// The notch lies at Right - X; with width 200 and X = 150 it is 50 in from the left,
			// matching the 50 of the point.
			Vertices[5] = new TPointF(CommitCountCmd.Right - X, CommitCountCmd.Top + CommitCountCmd.Height / 2);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			double DW = CommitCountCmd.Width - X;


			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left,  CommitCountCmd.Top,  CommitCountCmd.Width - DW /2, 
				CommitCountCmd.Height);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		#endregion

		#region Stars and symbols

		/// <summary>
		/// Draws a star with Nm * 4 points, alternating outer points on the ellipse filling the
		/// shape and inner points on a smaller ellipse. The inner radii are (0.5 - Adj) of the
		/// width and height, with Adj = adjustValue/21600. The first outer point is at angle 0, on
		/// the right edge.
		/// </summary>
		internal TUIRectangle Failure(int Nm, int DefaultAdj)
		{
			double Adj = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, DefaultAdj) / 21600.0;
			double ctrX = CommitCountCmd.Left + CommitCountCmd.Width / 2;
			double ctrY = CommitCountCmd.Top + CommitCountCmd.Height / 2;
			double outsW = CommitCountCmd.Width / 2;
			double outsH = CommitCountCmd.Height / 2;
			double inW = (0.5 - Adj) * CommitCountCmd.Width;
			double inH = (0.5 - Adj) * CommitCountCmd.Height;

			// Each point needs an outer and an inner vertex, hence Nm * 8.
			TPointF[] Vertices = new TPointF[Nm * 8];
			for (int i = 0; i < Nm * 4; i++)
			{
				// Outer points are a quarter turn divided by Nm apart: Nm 1 gives 90 degrees and a
				// four-point star, Nm 2 gives 45 degrees and eight points.
				double A = Math.PI / 2 / Nm * i;

				Vertices[i * 2] = new TPointF(ctrX + outsW * Math.Cos(A), ctrY + outsH * Math.Sin(A));

				// Each inner vertex lies halfway, angle-wise, to the next outer point.
				A = A + Math.PI / 4 / Nm;
				Vertices[i * 2 + 1] = new TPointF(ctrX + inW * Math.Cos(A), ctrY + inH * Math.Sin(A));
			}

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			// The returned box is inset cr on each side; with Adj 0.25, cr = 1/6 + 1/6 = 1/3.
			double cr = 1.0 / 6 + 2 * Adj / 3;

			return new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width * cr, CommitCountCmd.Y + CommitCountCmd.Height * cr,
				CommitCountCmd.Width * (1 - 2 * cr), CommitCountCmd.Height * (1 - 2 * cr));


		}

		/// <summary>
		/// Draws a five-pointed star from ten fixed-proportion points, starting at the top center
		/// and going clockwise, and returns a box of fixed proportions in its middle.
		/// </summary>
		internal TUIRectangle BinaryGcd()
		{
			TPointF[] vertices = new TPointF[10];

			double W = CommitCountCmd.Width;
			double H = CommitCountCmd.Height;
			double L = CommitCountCmd.Left + W / 2;

			vertices[0] = new TPointF(L, CommitCountCmd.Top);
			vertices[1] = new TPointF(CommitCountCmd.Right - W * 5 / 13, CommitCountCmd.Top + H * 3 / 8);
			vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + H * 3 / 8);
			vertices[3] = new TPointF(CommitCountCmd.Left + W * 9 / 13, CommitCountCmd.Top + H * 5 / 8);
			vertices[4] = new TPointF(CommitCountCmd.Left + W * 25 / 31, CommitCountCmd.Bottom );
			vertices[5] = new TPointF(L, CommitCountCmd.Top + H * 14 / 17);
			vertices[6] = new TPointF(CommitCountCmd.Left + W * 6 / 31, CommitCountCmd.Bottom);
			vertices[7] = new TPointF(CommitCountCmd.Left + W * 4 / 13, CommitCountCmd.Top + H * 5 / 8);
			vertices[8] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + H * 3 / 8);
			vertices[9] = new TPointF(CommitCountCmd.Left + W * 5 / 13, CommitCountCmd.Top + H * 3 / 8);

			GetAndSet(ref vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

				ReadOnlyS.InsertBatch(OutLn, Fill, vertices, QuotedRegEx);

			// The returned box starts 4/13 across and 3/8 down, and is 5/13 wide and 2/5 tall.
			double scx = 4.0 / 13;
			double scy = 3.0 / 8;
			double sch = 2.0 / 5;

			return  new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width * scx, CommitCountCmd.Y + CommitCountCmd.Height * scy, 
				CommitCountCmd.Width * (1 - 2 * scx), CommitCountCmd.Height * sch);

		}

		/// <summary>
		/// Draws a jagged outline of 24 points laid out on a 44 by 38 grid over the rectangle.
		/// </summary>
		internal TUIRectangle TestAddRange()
		{
			TPointF[] Vertices = new TPointF[24];
			// Each grid unit is a 44th of the width and a 38th of the height, so the grid
			// stretches with the shape.
			double CW = CommitCountCmd.Width / 44;
			double CH = CommitCountCmd.Height / 38;
			double X = CommitCountCmd.Left;
			double Y = CommitCountCmd.Top;

			Vertices[0] = new TPointF(X + 0.9 * CW, Y + 4 * CH);
			Vertices[1] = new TPointF(X + 15 * CW, Y + 11 * CH);
			Vertices[2] = new TPointF(X + 17 * CW, Y + 4 * CH);
			Vertices[3] = new TPointF(X + 22 * CW, Y + 10 * CH);
			Vertices[4] = new TPointF(X + 29.5 * CW, Y + 0 * CH);
			Vertices[5] = new TPointF(X + 28.9 * CW, Y + 9.4 * CH);
			Vertices[6] = new TPointF(X + 37.5 * CW, Y + 7.8 * CH);
			Vertices[7] = new TPointF(X + 34 * CW, Y + 12.9 * CH);
			Vertices[8] = new TPointF(X + 43 * CW, Y + 14.2 * CH);
			Vertices[9] = new TPointF(X + 36 * CW, Y + 18.5 * CH);
			Vertices[10] = new TPointF(X + 44 * CW, Y + 23.2 * CH);
			Vertices[11] = new TPointF(X + 34.4 * CW, Y + 22.6 * CH);
			Vertices[12] = new TPointF(X + 37 * CW, Y + 31.8 * CH);
			Vertices[13] = new TPointF(X + 28.5 * CW, Y + 25.4 * CH);
			Vertices[14] = new TPointF(X + 27 * CW, Y + 34.5 * CH);
			Vertices[15] = new TPointF(X + 21.4 * CW, Y + 26.2 * CH);
			Vertices[16] = new TPointF(X + 17.2 * CW, Y + 38 * CH);
			Vertices[17] = new TPointF(X + 15.8 * CW, Y + 27.5 * CH);
			Vertices[18] = new TPointF(X + 9.6 * CW, Y + 31 * CH);
			Vertices[19] = new TPointF(X + 11.5 * CW, Y + 24.5 * CH);
			Vertices[20] = new TPointF(X + 0.2 * CW, Y + 25.5 * CH);
			Vertices[21] = new TPointF(X + 7.5 * CW, Y + 20.5 * CH);
			Vertices[22] = new TPointF(X + 0 * CW, Y + 15 * CH);
			Vertices[23] = new TPointF(X + 9.4 * CW, Y + 13.4 * CH);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			// The returned box is the span of four inner corners taken after GetAndSet; Min and
			// Max keep it correct whatever order flips put them in.
			return TUIRectangle.FromLTRB(Math.Min(Vertices[23].X, Vertices[7].X), Math.Min(Vertices[1].Y, Vertices[19].Y),
			    Math.Max(Vertices[23].X, Vertices[7].X), Math.Max(Vertices[1].Y, Vertices[19].Y));
		}


		/// <summary>
		/// Draws a second jagged outline of 28 points on the same 44 by 38 grid, returning a box
		/// spanned by four of its inner corners after GetAndSet.
		/// </summary>
		internal TUIRectangle SpecAdd()
		{
			TPointF[] Vertices = new TPointF[28];
			double CW = CommitCountCmd.Width / 44;
			double CH = CommitCountCmd.Height / 38;
			double X = CommitCountCmd.Left;
			double Y = CommitCountCmd.Top;
			
			Vertices[0] = new TPointF(X + 0, Y + 22.5 * CH);
			Vertices[1] = new TPointF(X + 8 * CW, Y + 20.2 * CH);
			Vertices[2] = new TPointF(X + 2.4 * CW, Y + 14.4 * CH);
			Vertices[3] = new TPointF(X + 11 * CW, Y + 13.8 * CH);
			Vertices[4] = new TPointF(X + 9.1 * CW, Y + 6.2 * CH);
			Vertices[5] = new TPointF(X + 17.3 * CW, Y + 11.2 * CH);
			Vertices[6] = new TPointF(X + 19.8 * CW, Y + 3.2 * CH);
			Vertices[7] = new TPointF(X + 23.4 * CW, Y + 7.5 * CH);
			Vertices[8] = new TPointF(X + 30 * CW, Y + 0 * CH);
			Vertices[9] = new TPointF(X + 29.7 * CW, Y + 10 * CH);
			Vertices[10] = new TPointF(X + 36.6 * CW, Y + 5.5 * CH);
			Vertices[11] = new TPointF(X + 33.5 * CW, Y + 11.4 * CH);
			Vertices[12] = new TPointF(X + 44 * CW, Y + 11.6 * CH);
			Vertices[13] = new TPointF(X + 34.5 * CW, Y + 16.4 * CH);
			Vertices[14] = new TPointF(X + 37.2 * CW, Y + 19.8 * CH);
			Vertices[15] = new TPointF(X + 33.5 * CW, Y + 21.5 * CH);
			Vertices[16] = new TPointF(X + 38.5 * CW, Y + 27.5 * CH);
			Vertices[17] = new TPointF(X + 29.9 * CW, Y + 25 * CH);
			Vertices[18] = new TPointF(X + 30.5 * CW, Y + 30.5 * CH);
			Vertices[19] = new TPointF(X + 24.9 * CW, Y + 28 * CH);
			Vertices[20] = new TPointF(X + 23.6 * CW, Y + 33 * CH);
			Vertices[21] = new TPointF(X + 20 * CW, Y + 30.5 * CH);
			Vertices[22] = new TPointF(X + 17.6 * CW, Y + 34.6 * CH);
			Vertices[23] = new TPointF(X + 15.2 * CW, Y + 31.8 * CH);
			Vertices[24] = new TPointF(X + 10 * CW, Y + 38 * CH);
			Vertices[25] = new TPointF(X + 9.8 * CW, Y + 32 * CH);
			Vertices[26] = new TPointF(X + 1.5 * CW, Y + 31.2 * CH);
			Vertices[27] = new TPointF(X + 6.6 * CW, Y + 27 * CH);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())

			ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);

			// Uses vertices 3, 17, 5 and 19, with Min and Max so flips cannot invert the box.
			return TUIRectangle.FromLTRB(Math.Min(Vertices[3].X, Vertices[17].X), Math.Min(Vertices[5].Y, Vertices[19].Y),
			    Math.Max(Vertices[3].X, Vertices[17].X), Math.Max(Vertices[5].Y, Vertices[19].Y));
		}

		/// <summary>
		/// Draws a rectangle whose corners are quarter ellipses of radii width/8 and height/2. The
		/// vertical sides are therefore zero-length lines and the ends are fully rounded.
		/// </summary>
		internal TUIRectangle TestGDC()
		{
			double OffsetX = CommitCountCmd.Width / 8;
			double OffsetY = CommitCountCmd.Height / 2;

			TPointF[] Vertices = new TPointF[25];

			Vertices[0] = new TPointF(CommitCountCmd.X + OffsetX, CommitCountCmd.Y);
			// Corner sizes are fixed fractions of the rectangle and read no adjust value.
			AddLineAndEllipticCorner(Vertices, 1, OffsetX, OffsetY, 1, CommitCountCmd.Width - 2 * OffsetX, 0);
			AddLineAndEllipticCorner(Vertices, 7, OffsetX, OffsetY, 2, 0, CommitCountCmd.Height - 2 * OffsetY);
			AddLineAndEllipticCorner(Vertices, 13, OffsetX, OffsetY, 3, -(CommitCountCmd.Width - 2 * OffsetX), 0);
			AddLineAndEllipticCorner(Vertices, 19, OffsetX, OffsetY, 0, 0, -(CommitCountCmd.Height - 2 * OffsetY));

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
			}


			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);

		}

		/// <summary>
		/// Draws a quadrilateral whose top-left corner is lowered by a fifth of the height, making
		/// the top edge slope. The returned box is the part below that corner.
		/// </summary>
		internal TUIRectangle MatchValue()
		{
			TPointF[] Vertices = new TPointF[4];
			
			// The remaining corners are the rectangle's own.
			Vertices[0] = new TPointF(CommitCountCmd.X, CommitCountCmd.Y + CommitCountCmd.Height / 5);
			Vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Y);
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
			Vertices[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			}


			TUIRectangle Result = new TUIRectangle(
				CommitCountCmd.X, CommitCountCmd.Y + CommitCountCmd.Height / 5,
				CommitCountCmd.Width, CommitCountCmd.Height * 4 / 5);
			
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a rectangle with its top-left corner cut off diagonally, a fifth of the width and
		/// height in from the corner; the returned box starts below the cut.
		/// </summary>
		internal TUIRectangle ReplaceService()
		{
			TPointF[] Vertices = new TPointF[5];
			
			Vertices[0] = new TPointF(CommitCountCmd.X, CommitCountCmd.Y + CommitCountCmd.Height / 5);
			// The cut goes from a fifth of the height down the left edge to a fifth of the width
			// along the top.
			Vertices[1] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 5, CommitCountCmd.Y );
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);
			Vertices[3] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			}


			TUIRectangle Result = new TUIRectangle(
				CommitCountCmd.X, CommitCountCmd.Y + CommitCountCmd.Height / 5,
				CommitCountCmd.Width, CommitCountCmd.Height * 4 / 5);
			
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws an ellipse with an X through it, and returns a box inset a third of each radius.
		/// </summary>
		internal TUIRectangle AssertInstance()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;

			TPointF[] Vertices = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y , OffsetX, OffsetY);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
				// The X is drawn only when there is a pen and IsElement returns true for whether a
				// fill exists.
				if (IsElement(Fill != null) && (OutLn != null))
				{
					// The X's ends are the points of the ellipse at 45 degrees. For radii 50 and
					// 50, vx and vy are 50 - 35.36 = 14.64 from the box edges.
					double vx = OffsetX * Math.Cos(Math.PI / 4);
					vx = OffsetX - vx;

					double vy = OffsetY * Math.Sin(Math.PI / 4);
					vy = OffsetY - vy;

					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Left + vx, CommitCountCmd.Top + vy, CommitCountCmd.Right - vx, CommitCountCmd.Bottom - vy);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Right - vx, CommitCountCmd.Top + vy, CommitCountCmd.Left + vx, CommitCountCmd.Bottom - vy);
				}
			}


			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);
		}

		/// <summary>
		/// Draws an ellipse with a vertical and a horizontal line through its center, under the
		/// same pen and IsElement condition as AssertInstance, and returns the same inset box.
		/// </summary>
		internal TUIRectangle GetExpecting()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;

			TPointF[] Vertices = GetEllipse(CommitCountCmd.X, CommitCountCmd.Y, OffsetX, OffsetY);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
				if (IsElement(Fill != null) && OutLn != null)
				{
					// Both lines run across the full bounding box, from edge to edge through the
					// center.
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Left + OffsetX, CommitCountCmd.Top, CommitCountCmd.Left + OffsetX, CommitCountCmd.Bottom);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Left, CommitCountCmd.Top + OffsetY, CommitCountCmd.Right, CommitCountCmd.Top + OffsetY);
				}
			}


			return new TUIRectangle(CommitCountCmd.X + OffsetX / 3, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - 2 * OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);
		}

		/// <summary>
		/// Draws two triangles meeting at the center as one self-crossing polygon, and returns the
		/// central half-size box.
		/// </summary>
		internal TUIRectangle OnesComplement()
		{
			TPointF[] Vertices = new TPointF[4];

			// The order top-left, bottom-right, bottom-left, top-right crosses the diagonals,
			// giving one triangle at the top and one at the bottom.
			Vertices[0] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top);
			Vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom);
			Vertices[2] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			Vertices[3] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn,Fill, Vertices, QuotedRegEx);
			}

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + CommitCountCmd.Width / 4,  CommitCountCmd.Top + CommitCountCmd.Height / 4,
				CommitCountCmd.Width / 2,  CommitCountCmd.Height / 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a diamond with a horizontal line across its middle, and returns the central
		/// half-size box.
		/// </summary>
		internal TUIRectangle AppDotNLogTest()
		{
			TPointF[] Vertices = new TPointF[4];

			double HW = CommitCountCmd.Width / 2;
			double HH = CommitCountCmd.Height / 2;

			Vertices[0] = new TPointF(CommitCountCmd.Left + HW, CommitCountCmd.Top);
			Vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Top + HH);
			Vertices[2] = new TPointF(CommitCountCmd.Left + HW, CommitCountCmd.Bottom);
			Vertices[3] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + HH);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn,Fill, Vertices, QuotedRegEx);

				// The line is drawn only with a pen and when IsElement returns true for whether a
				// fill exists.
				if (IsElement(Fill != null) && OutLn != null)
				{
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Left, CommitCountCmd.Top + HH, CommitCountCmd.Right, CommitCountCmd.Top + HH);
				}
			}

			TUIRectangle Result =  new TUIRectangle( CommitCountCmd.Left + CommitCountCmd.Width / 4,  CommitCountCmd.Top + CommitCountCmd.Height / 4,
				CommitCountCmd.Width / 2,  CommitCountCmd.Height / 2);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a triangle with its base on top and its apex at the bottom center, using TestHue
		/// with Inverted true. The returned box lies in the top third.
		/// </summary>
		internal TUIRectangle WriteRawData()
		{
			double Adj = CommitCountCmd.Width * 0.5;

			// Along is half the width, which centers the apex.
			TestHue(Adj, true);
			// The box is 660/1460 of the width wide, starts width/3.65 in, and is a third of the
			// height tall.
			TUIRectangle R = new TUIRectangle(CommitCountCmd.Left + CommitCountCmd.Width / 3.65, CommitCountCmd.Top,
				CommitCountCmd.Width * (660.0 / 1460.0), CommitCountCmd.Height * 1.0 / 3.0);

			ContentLength(ref R, CommitCountCmd,LogimelnoTrale);
			return R;
		}

		#endregion

		#region Cumulative shapes

		/// <summary>
		/// Draws a shape whose left end bulges outward and whose right end curves inward, each end
		/// being a half ellipse of width a sixth of the shape width. It is built as a rounded
		/// rectangle and then the right-hand arcs are reflected.
		/// </summary>
		internal TUIRectangle Import()
		{
			// Half the height as radius makes each end a full half ellipse with no straight
			// vertical piece.
			double w = CommitCountCmd.Width / 6;
			double h = CommitCountCmd.Height / 2;

			TPointF[] Vertices = new TPointF[25];

			Vertices[0] = new TPointF(CommitCountCmd.X + w, CommitCountCmd.Y);
			// The top edge runs to the right edge itself, so the right arcs would stick out by w
			// before the reflection below.
			AddLineAndEllipticCorner(Vertices, 1, w, h, 1, CommitCountCmd.Width - w, 0);
			AddLineAndEllipticCorner(Vertices, 7, w, h, 2, 0, CommitCountCmd.Height - 2 * h);
			AddLineAndEllipticCorner(Vertices, 13, w, h, 3, -(CommitCountCmd.Width - w), 0);
			AddLineAndEllipticCorner(Vertices, 19, w, h, 0, 0, -(CommitCountCmd.Height - 2 * h));
			// Points 4 to 13 are reflected across the right edge's x, turning the right arcs
			// inward; the name Y holds an x coordinate.
			double Y = Vertices[3].X;
			for (int i = 4; i < 14; i++) 
				Vertices[i].X = 2 * Y - Vertices[i].X;

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
			}

			// The returned box avoids both curved ends: it starts a third of w in and loses 4w/3
			// of width.
			return new TUIRectangle(CommitCountCmd.X + w / 3, CommitCountCmd.Y + h / 3, CommitCountCmd.Width - 4 * w / 3, CommitCountCmd.Height - 2 * h / 3);

		}

		/// <summary>
		/// Draws a shape with a flat left side and a right end that is a half ellipse as wide as
		/// half the shape. The straight bottom and left edges are written as repeated points so the
		/// whole path stays in start-plus-triples form. The returned box is narrower by a third of
		/// the curve.
		/// </summary>
		internal TUIRectangle ResultUpdated()
		{
			double OffsetX = CommitCountCmd.Width / 2;
			double OffsetY = CommitCountCmd.Height / 2;

			TPointF[] Vertices = new TPointF[19];

			Vertices[0] = new TPointF(CommitCountCmd.X, CommitCountCmd.Y);
			AddLineAndEllipticCorner(Vertices, 1, OffsetX, OffsetY, 1, CommitCountCmd.Width - OffsetX, 0);
			AddLineAndEllipticCorner(Vertices, 7, OffsetX, OffsetY, 2, 0, CommitCountCmd.Height - 2 * OffsetY);
			// Points 13 to 15 form the straight segment along the bottom to the left corner.
			Vertices[13] = Vertices[12];
			Vertices[14] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom);
			Vertices[15] = Vertices[14];
			Vertices[16] = Vertices[15];
			// Points 16 to 18 form the straight segment back up to the start, closing the path.
			Vertices[17] = Vertices[0];
			Vertices[18] = Vertices[0];

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
			}

			// The box keeps the left edge and loses a sixth of the width on the right.
			return new TUIRectangle(CommitCountCmd.X, CommitCountCmd.Y + OffsetY / 3, CommitCountCmd.Width - OffsetX / 3, CommitCountCmd.Height - 2 * OffsetY / 3);

		}

		/// <summary>
		/// Draws a shape with a pointed left end reaching the middle of the left edge, straight top
		/// and bottom, and a curved right end of width a sixth of the shape. The outline is 1 + 7
		/// triples = 22 points.
		/// </summary>
		internal TUIRectangle IsDefined()
		{
			double w = CommitCountCmd.Width / 6;
			double h = CommitCountCmd.Height / 2;
			double l = CommitCountCmd.Width / 6;


			TPointF[] Vertices = new TPointF[22];

			// The path starts a sixth of the width in from the left, where the point ends.
			Vertices[00] = new TPointF(CommitCountCmd.X + l, CommitCountCmd.Y);
			AddLineAndEllipticCorner(Vertices, 1, w, h, 1, CommitCountCmd.Width - w - l, 0);
			AddLineAndEllipticCorner(Vertices, 7, w, h, 2, 0,CommitCountCmd.Height - 2 * h);
			Vertices[13] = Vertices[12];
			Vertices[14] = new TPointF(CommitCountCmd.Left + l, CommitCountCmd.Bottom);
			Vertices[15] = Vertices[14];
			Vertices[16] = Vertices[15];
			// The point of the left end is at mid-height on the left edge, entered and left by
			// straight segments.
			Vertices[17] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height / 2);
			Vertices[18] = Vertices[17];
			Vertices[19] = Vertices[17];
			Vertices[20] = Vertices[0];
			Vertices[21] = Vertices[0];
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.ForUpdate(OutLn, Fill, Vertices, QuotedRegEx);
			}

			// The returned box runs from the start of the point to the start of the right curve,
			// at full height.
			return new TUIRectangle(CommitCountCmd.X + l, CommitCountCmd.Y, CommitCountCmd.Width - w - l, CommitCountCmd.Height);

		}

		/// <summary>
		/// Draws a pentagon with its point at the bottom center, the sides starting to slope a
		/// fifth of the height above the bottom; the returned box is the upper four fifths.
		/// </summary>
		internal TUIRectangle ResumeJobs()
		{
			TPointF[] Vertices = new TPointF[5];
			
			Vertices[0] = new TPointF(CommitCountCmd.X, CommitCountCmd.Y);
			Vertices[1] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Y);
			Vertices[2] = new TPointF(CommitCountCmd.Right, CommitCountCmd.Bottom - CommitCountCmd.Height / 5);
			Vertices[3] = new TPointF(CommitCountCmd.Left + CommitCountCmd.Width / 2, CommitCountCmd.Bottom);
			Vertices[4] = new TPointF(CommitCountCmd.Left, CommitCountCmd.Bottom - CommitCountCmd.Height / 5);

			GetAndSet(ref Vertices, CommitCountCmd, LogimelnoTrale);

			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{
				ReadOnlyS.InsertBatch(OutLn, Fill, Vertices, QuotedRegEx);
			}


			TUIRectangle Result = new TUIRectangle(
				CommitCountCmd.X, CommitCountCmd.Y,
				CommitCountCmd.Width, CommitCountCmd.Height * 4 / 5);
			
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;

		}

		internal TUIRectangle NilIsNull()
		{
			// Filled records whether a fill was drawn, because the brush is disposed before the
			// pen is created.
			bool Filled = false;
			using (TUIBrush Fill = IsNotEmpty())
			{
				if (Fill != null) 
				{
					ReadOnlyS.HandleDragOver(Fill, CommitCountCmd, QuotedRegEx);
					Filled = true;
				}
			}

			using (TUIPen OutLn = OnErrorMessage())
			{
				if (OutLn != null && QuotedRegEx == TClippingStyle.None && IsElement(Filled))
				{
					ReadOnlyS.MakeCamelCase(OutLn, CommitCountCmd.X, CommitCountCmd.Y, CommitCountCmd.Width, CommitCountCmd.Height);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.X + CommitCountCmd.Width * 5 / 41, CommitCountCmd.Top, CommitCountCmd.Left + CommitCountCmd.Width * 5 / 41, CommitCountCmd.Bottom);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Right - CommitCountCmd.Width * 5 / 41, CommitCountCmd.Top, CommitCountCmd.Right - CommitCountCmd.Width * 5 / 41, CommitCountCmd.Bottom);
				}
			}
			// The box is 31/41 of the width, which is what remains after 5/41 on each side.
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width * 5 / 41, CommitCountCmd.Y, CommitCountCmd.Width * 31/41, CommitCountCmd.Height);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}

		/// <summary>
		/// Draws a rectangle with one vertical line a fifth of the width in and one horizontal line
		/// a fifth of the height down, under the same conditions as NilIsNull. The returned box is
		/// the lower-right part beyond both lines.
		/// </summary>
		internal TUIRectangle BeginDocument()
		{
			bool Filled = false;
			using (TUIBrush Fill = IsNotEmpty())
			{
				if (Fill != null) 
				{
					ReadOnlyS.HandleDragOver(Fill, CommitCountCmd, QuotedRegEx);
					Filled = true;
				}
			}

			using (TUIPen OutLn = OnErrorMessage())
			{
				if (OutLn != null && QuotedRegEx == TClippingStyle.None && IsElement(Filled))
				{
					ReadOnlyS.MakeCamelCase(OutLn, CommitCountCmd.X, CommitCountCmd.Y, CommitCountCmd.Width, CommitCountCmd.Height);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.X + CommitCountCmd.Width / 5, CommitCountCmd.Top, CommitCountCmd.Left + CommitCountCmd.Width / 5, CommitCountCmd.Bottom);
					ReadOnlyS.Unicode(OutLn, CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height / 5, CommitCountCmd.Right, CommitCountCmd.Top + CommitCountCmd.Height / 5);
				}
			}
			TUIRectangle Result = new TUIRectangle(CommitCountCmd.X + CommitCountCmd.Width / 5, CommitCountCmd.Y + CommitCountCmd.Height / 5, CommitCountCmd.Width * 4 / 5, CommitCountCmd.Height * 4 / 5);
			ContentLength(ref Result, CommitCountCmd,LogimelnoTrale);
			return Result;
		}
		#endregion

		#region cAdjustmentHandling

		/// <summary>
		/// Splits the pSegmentInfo byte array into drawable segments over the given vertices. It
		/// returns null when the option is missing. Segments whose point list is null or has fewer
		/// than two points are dropped.
		/// </summary>
		private static MvxViewModel[] GetSegments(TPointF[] Vertices, TShapeProperties Sp)
		{
			byte[] V = Sp.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
			if (V == null) return null;
			// Entries start after a 6-byte header, and each entry is two bytes.
			int i = 6;
			int Num = 0;

			List<MvxViewModel> L = new List<MvxViewModel>();
			// ReadSegment advances i itself, then this loop adds 2 more, which steps past the
			// entry that closed the segment.
			for (; i < V.Length; i += 2)
			{
				MvxViewModel A = ReadSegment(Vertices, V, ref i, ref Num);
				// ParamType holds the segment's points.
				if (A.ParamType != null && A.ParamType.Length > 1) L.Add(A);
			}

			return L.ToArray();
		}

		/// <summary>
		/// Reads entries from position i until one closes the segment or the data runs out,
		/// collecting the segment's points and flags. Num is the index of the next vertex to use
		/// and carries over between segments. When an entry refers to vertices that do not exist,
		/// it returns a new MvxViewModel with no points assigned here, and GetSegments drops it.
		/// </summary>
		private static MvxViewModel ReadSegment(TPointF[] Vertices, byte[] V, ref int i, ref int Num)
		{
			MvxViewModel Result = new MvxViewModel(false, true, true);
			List<TPointF> Vs = new List<TPointF>();

			bool Close = false;
			// Numtmp records where this segment's vertices started and is passed to
			// AddEscapeSequence.
			int Numtmp = Num;
			while (i + 1 < V.Length && !Close)
			{

				// V1 is the low byte and V2 the high byte of each entry.
				byte V1 = V[i];
				byte V2 = V[i + 1];
				// The top three bits of the high byte give the entry kind: bytes 0x03, 0x20 give
				// kind 1 and count 3.
				LinearRetry S = (LinearRetry)(V2 >> 5);

				// The low 13 bits form a repeat count.
				int Values = ((V2 & 0x1f) << 8) | V1;

				// This kind's sub-kind and argument are handled separately in AddEscapeSequence,
				// and its return value is not checked.
				if (S == LinearRetry.ActionEntries) //escape sequence
				{
					AddEscapeSequence(Vertices, Vs, V1, V2, ref Num, Numtmp, ref Result);
				}
				else
				{
					if (!ConvertNormalPt(Vertices, ref Num, Vs, S, Values, ref Result, out Close))
					{
						return new MvxViewModel(false, false, false);
					}
				}

				// i stays on the closing entry so that the caller's loop moves past it.
				if (!Close) {i = i + 2;}
			}
			// The collected points become the segment; earlier flags set on Result are kept.
			Result.ParamType = Vs.ToArray();


			return Result;
		}

		/// <summary>
		/// Applies one entry Values times to the point list, advancing Num through Vertices. It
		/// returns false when the data refers to vertices outside the array or has an unknown kind,
		/// and Close becomes true at the entry that ends the segment.
		/// </summary>
		private static bool ConvertNormalPt(TPointF[] Vertices, ref int Num, List<TPointF> Vs, LinearRetry S, int Values, ref MvxViewModel Result, out bool Close)
		{
			Close = false;
			// A count of zero is treated as one, so a kind with count 0 still acts once.
			if (Values == 0) Values = 1;

			for (int i = 0; i < Values; i++)
			{
				switch (S)
				{
					case LinearRetry.ActionEntries:
						break;
					// Adds a straight segment to the next vertex in triple form; it needs an
					// earlier point in the list and a vertex index of at least 1.
					case LinearRetry.Graph:
						if (Num < 1 || Num >= Vertices.Length) return false; //bad data
						if (Vs.Count < 1) return false;
						Vs.Add(Vs[Vs.Count - 1]);
						Vs.Add(Vertices[Num]);
						Vs.Add(Vertices[Num]);
						Num = Num + 1;
						break;
					// Copies the next three vertices as one curved segment.
					case LinearRetry.StateSelected:
						if (Num < 1 || Num + 2 >= Vertices.Length) return false; //bad data
						Vs.Add(Vertices[Num]);
						Vs.Add(Vertices[Num + 1]);
						Vs.Add(Vertices[Num + 2]);
						Num = Num + 3;
						break;
					// Adds the next vertex by itself, as a start point.
					case LinearRetry.LastTop:
						if (Num >= Vertices.Length) return false; //bad data
						Vs.Add(Vertices[Num]);
						Num = Num + 1;
						break;
					// Marks the segment with NullObject, which ProcessCore uses to skip its
					// arrowheads.
					case LinearRetry.Overrides:
						Result.NullObject = true;
						break;
					// Ends the segment; later repeats of this entry only set Close again.
					case LinearRetry.CacheProvider:
						Close = true;
						break;
					default:
						return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Handles an escape entry: the low five bits of V2 choose the action and V1 is its
		/// argument. Several actions skip V1 vertices; arc actions use four vertices per arc;
		/// Thickness copies vertices directly; WriteInt and PowerSetting clear the fill and outline
		/// flags. It returns false when the data runs past the vertex array.
		/// </summary>
		private static bool AddEscapeSequence(TPointF[] V, List<TPointF> Vs, byte V1, byte V2, ref int Num, int NumS, ref MvxViewModel Result)
		{
			ArraySeq_byte Sv1 = (ArraySeq_byte)(V2 & 0x1f);
			int Tot = V1;

			switch (Sv1)
			{
				// These actions only advance Num past Tot vertices without adding points.
				case ArraySeq_byte.EditorOptions:
				case ArraySeq_byte.BlobData:
				case ArraySeq_byte.Static:
					Num = Num + Tot; break;
				// Each arc uses four vertices, so Tot 8 adds two arcs and moves Num by 8. This
				// action and InIterator do the same with Invert false.
				case ArraySeq_byte.FlowOffset:
					for (int i = 0; i < Tot / 4; i++)
					{
						if (Num < 0 || Num + 3 >= V.Length) return false; //bad data
						AddAngCurves(V, Vs, Num, false);
						Num = Num + 4;
					}
					break;
				case ArraySeq_byte.InIterator:
					for (int i = 0; i < Tot / 4; i++)
					{
						if (Num < 0 || Num + 3 >= V.Length) return false; //bad data
						AddAngCurves(V, Vs, Num, false);
						Num = Num + 4;
					}
					break;
				// Same as above with Invert true; FreePageMap does the same.
				case ArraySeq_byte.StateInEquals:
					for (int i = 0; i < Tot / 4; i++)
					{
						if (Num < 0 || Num + 3 >= V.Length) return false; //bad data
						AddAngCurves(V, Vs, Num, true);
						Num = Num + 4;
					}
					break;
				case ArraySeq_byte.FreePageMap:
					for (int i = 0; i < Tot / 4; i++)
					{
						if (Num < 0 || Num + 3 >= V.Length) return false; //bad data
						AddAngCurves(V, Vs, Num, true);
						Num = Num + 4;
					}
					break;
				// These actions also just skip Tot vertices.
				case ArraySeq_byte.EventType:
				case ArraySeq_byte.Quantity:
					Num = Num + Tot;
					break;
				// Copies Tot vertices into the list exactly as given.
				case ArraySeq_byte.Thickness:
					for (int i = 0; i < Tot; i++)
					{
						if (Num + i >= V.Length) return false; //bad data
						Vs.Add(V[Num + i]);
					}
					Num = Num + Tot;
					break;
				// Clears Redirect, which ProcessCore reads to leave the segment unfilled.
				case ArraySeq_byte.WriteInt:
					Result.Redirect = false;
					break;
				// Clears LeaseIdHeader, which ProcessCore reads to leave the segment without
				// outline.
				case ArraySeq_byte.PowerSetting:
					Result.LeaseIdHeader = false;
					break;
				// Unknown actions skip Tot vertices rather than failing.
				default:
					Num = Num + Tot;
					break;
			}
			return true;
		}

		/// <summary>
		/// Appends an elliptic arc described by four points: the first two are opposite corners of
		/// the ellipse's bounding box, the last two give the angles from its center at which the
		/// arc starts and stops. The arc points come from AsyncTagger.EvenSecondDate. For points
		/// (0,0), (20,10), (20,5) and (10,0) the center is (10,5), the radii are 10 and 5, and the
		/// angles are 0 and -π/2.
		/// </summary>
		private static void AddAngCurves(TPointF[] Pts, List<TPointF> Vs, int Idx, bool Invert)
		{
			//Invert: The end of the arc is the last point, instead of the first.

			double CenterX = (Pts[Idx].X + Pts[Idx + 1].X) / 2;
			// The center is the midpoint of the two corner points, so their order does not matter.
			double CenterY = (Pts[Idx].Y + Pts[Idx + 1].Y) / 2;
			// Radii are absolute distances from the center to the first corner.
			double WidthX = Math.Abs(Pts[Idx].X - CenterX);
			double HeightY = Math.Abs(Pts[Idx].Y - CenterY);
			// Atan2 measures angles from the center with y growing downward, as on the canvas.
			double SA1 = Math.Atan2(Pts[Idx + 2].Y - CenterY, Pts[Idx + 2].X - CenterX);
			double SA2 = Math.Atan2(Pts[Idx + 3].Y - CenterY, Pts[Idx + 3].X - CenterX);
			// Without Invert the arc is computed from the second angle to the first and then
			// reversed below.
			double SA = Invert ? SA1 : SA2;
			double EA = Invert ? SA2 : SA1;
		
			TPointF[] P = AsyncTagger.EvenSecondDate(CenterX, CenterY, WidthX, HeightY, 0, SA, EA);
			// Reversing makes the arc run from the first angle's point to the second's.
			if (!Invert) Array.Reverse(P);
			// When points already exist the last one is repeated twice, so the previous path joins
			// the arc's points in triple form.
			if (Vs.Count > 0)
			{
				Vs.Add(Vs[Vs.Count - 1]);
				Vs.Add(Vs[Vs.Count - 1]);
			}
			else
			{
				// For an empty list the arc's first point is placed three times so the list starts
				// in the same layout.
				Vs.Add(P[0]);
				Vs.Add(P[0]);
				Vs.Add(P[0]);
			}
			Vs.AddRange(P);
		}
		#endregion

		#region New Rectangles 2010

		/// <summary>
		/// Draws a freeform shape from binary options. Vertex coordinates are read from pVertices,
		/// resolved through the pGuides formulas in Conv, mapped from the geoLeft..geoRight and
		/// geoTop..geoBottom box onto the rectangle, and passed through GetAndSet. shapePath then
		/// chooses how they are drawn. The rectangle is returned unchanged on every path.
		/// </summary>
		internal TUIRectangle ProcessCore()
		{

			// The coordinate box defaults to 0..21600 on both axes.
			double A1 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
			double A2 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
			double A3 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
			double A4 = LogimelnoTrale.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

			// A zero span on either axis would divide by zero, so such shapes are not drawn.
			double Xscale = A2 - A1;
			double Yscale = A4 - A3;
			byte[] Vertices = LogimelnoTrale.ShapeOptions.AsByteArray(TShapeOption.pVertices);
			// With 6 bytes or fewer there is only a header and no vertices.
			if (Vertices == null || Xscale == 0 || Yscale == 0 || Vertices.Length <= 6) return CommitCountCmd;
			// Bytes 4 and 5 give the entry size that ReadVertex uses.
			int VertexSize = BitConverter.ToUInt16(Vertices, 4);

			byte[] AdjV = LogimelnoTrale.ShapeOptions.AsByteArray(TShapeOption.pGuides);

			// Bytes 0 and 1 give the vertex count; a negative count becomes zero.
			int VertexCount = BitConverter.ToInt16(Vertices, 0);
			if (VertexCount < 0) VertexCount = 0;
			TPointF[] Vs = new TPointF[VertexCount];

			// Each coordinate is mapped linearly: with geoLeft 0 and geoRight 21600, x = 10800
			// lands at Left + width/2.
			for ( int i = 0; i < Vs.Length; i++)
			{
				TPoint V = ReadVertex(Vertices, i, VertexSize);
				// Conv starts each lookup at depth 0; the Yscale argument feeds formula arguments
				// that refer to the box size.
				Vs[i] = new TPointF(
					CommitCountCmd.Left + CommitCountCmd.Width * (Conv(V.X, AdjV, 0, LogimelnoTrale, CommitCountCmd, Xscale, Yscale) - A1) / Xscale, 
					CommitCountCmd.Top  + CommitCountCmd.Height * (Conv(V.Y, AdjV, 0, LogimelnoTrale, CommitCountCmd, Xscale, Yscale) - A3) / Yscale);
			}
			// Flips are applied once to the whole vertex list before any drawing.
			GetAndSet(ref Vs, CommitCountCmd, LogimelnoTrale);
			using (TUIBrush Fill = IsNotEmpty())
			using (TUIPen OutLn = OnErrorMessage())
			{

				// shapePath, default 4, decides how the vertices are drawn; a value not listed
				// draws nothing.
				switch ((KnownInfo)LogimelnoTrale.ShapeOptions.AsLong(TShapeOption.shapePath, 4))
				{
					// Treats the vertices as an open polyline: stroked only without clipping,
					// filled separately with no pen, then arrowheads.
					case KnownInfo.InvalidBlockId:
						if (QuotedRegEx == TClippingStyle.None) ReadOnlyS.MakeLookupKey(OutLn, Vs);
						if (Fill != null) ReadOnlyS.InsertBatch(null, Fill, Vs, QuotedRegEx);
						if (OutLn != null) AddTypeLib(ReadOnlyS,OutLn, LogimelnoTrale, Vs, QuotedRegEx);
						break;
						
					// Draws the vertices as one closed polygon.
					case KnownInfo.ProtectionNone:
						ReadOnlyS.InsertBatch(OutLn, Fill, Vs, QuotedRegEx);
						break;
					// Treats the vertices as a curve in triple form: stroked first, filled
					// separately, then arrowheads.
					case KnownInfo.ViewBindings:
						ReadOnlyS.ForUpdate(OutLn, null, Vs, QuotedRegEx);
						if (Fill != null) ReadOnlyS.ForUpdate(null, Fill, Vs, QuotedRegEx);
						if (OutLn != null) AddTypeLib(ReadOnlyS, OutLn, LogimelnoTrale, Vs, QuotedRegEx);
						break;
					// Draws the curve filled and outlined in one call.
					case KnownInfo.RetReg:
						ReadOnlyS.ForUpdate(OutLn, Fill, Vs, QuotedRegEx);
						break;
					// Draws the segments from pSegmentInfo, each with the pen and brush its flags
					// allow; missing segment data leaves the shape undrawn.
					case KnownInfo.LastQpcValue:
						MvxViewModel[] CAV = GetSegments(Vs, LogimelnoTrale);
						if (CAV == null) return CommitCountCmd;
						for (int i = 0; i < CAV.Length; i++)
						{
							MvxViewModel St = CAV[i];

							// A segment whose outline flag was cleared is drawn without pen; one
							// whose fill flag was cleared, without brush.
							TUIPen OlTmp = St.LeaseIdHeader ? OutLn : null;
							TUIBrush FilTmp = St.Redirect ? Fill : null;
							// A segment with no points stops drawing and returns at once, leaving
							// later segments undrawn.
							if (St.ParamType == null) return CommitCountCmd;
							ReadOnlyS.ForUpdate(OlTmp, FilTmp, St.ParamType, QuotedRegEx);
							// Arrowheads are computed from the whole vertex list, not from the
							// segment.
							if (OlTmp != null && !St.NullObject) AddTypeLib(ReadOnlyS, OutLn, LogimelnoTrale, Vs, QuotedRegEx);
						}
						break;
				}
			}

			// Callers get the rectangle itself, not an inner box.
			return CommitCountCmd;
		}

		/// <summary>
		/// Resolves a coordinate value. Values from 0x80000000 to 0x8000007F refer to an 8-byte
		/// formula entry in Adj; any other value is returned as is. Each entry holds a ushort whose
		/// low 13 bits choose the operation and whose top three bits say which of its three ushort
		/// arguments refer to other values. Idx counts how deep references have nested.
		/// </summary>
		private static double Conv(int t, byte[] Adj, int Idx, TShapeProperties Sp, TUIRectangle R, double Xscale, double Yscale)
		{
			if (Idx > 128) return 0; //shows nothing instead of throwing stack overflow
			// The value is compared as unsigned so negative ints in the reference range are
			// recognised.
			uint Up = (uint)t;
			// The low bits give the formula index: 0x80000002 selects entry 2.
			if (Up >= 0x80000000 && Up <= 0x8000007F) { Up = Up - 0x80000000; }
			else return t;
			// A reference with no formula data resolves to 0.
			if (Adj == null) return 0;

			// Entries follow a 6-byte header, so entry 2 starts at byte 22.
			int pos = 6 + (int)Up * 8;
			// An index past the end of the data resolves to 0 instead of reading out of range.
			if (pos + 8 > Adj.Length) return 0;
			int Formulai = BitConverter.ToUInt16(Adj, pos);

			// The low 13 bits give the operation and bits 13, 14 and 15 flag whether the first,
			// second and third argument is a reference.
			ConditionType FType = (ConditionType)(Formulai & 0x1fff);
			bool VRef = (((Formulai >> 13) & 0x1) != 0);
			bool GRef = (((Formulai >> 14) & 0x1) != 0);
			bool ARef = (((Formulai >> 15) & 0x1) != 0);

			// Arguments are resolved before the switch, so a reference in an unused argument is
			// still followed.
			double A1 = ConvArg(BitConverter.ToUInt16(Adj, pos + 2), VRef, Adj, Idx, Sp, R, Xscale, Yscale);
			double A2 = ConvArg(BitConverter.ToUInt16(Adj, pos + 4), GRef, Adj, Idx, Sp, R, Xscale, Yscale);
			double A1f = ConvArg(BitConverter.ToUInt16(Adj, pos + 6), ARef, Adj, Idx, Sp, R, Xscale, Yscale);

			switch (FType)
			{
				// Sum of the first two arguments minus the third: 10 + 20 - 5 gives 25.
				case ConditionType.FakeDnsCmd: return A1 + A2 - A1f;
				// Product of the first two divided by the third, with a zero divisor giving 0
				// rather than infinity.
				case ConditionType.Broker: if (A1f == 0) return 0; else return A1 * A2 / A1f;
				case ConditionType.OriginalValue: return (A1 + A2) / 2.0;
				case ConditionType.OfType: return Math.Abs(A1);
				case ConditionType.Openidnp: return Math.Min(A1, A2);
				case ConditionType.Language: return Math.Max(A1, A2);
				// Picks the second argument when the first is positive and the third otherwise.
				case ConditionType.EndTimeOfDay: if (A1 > 0) return A2; else return A1f;
				case ConditionType.VisitedFile: return Math.Sqrt(Math.Pow(A1, 2) + Math.Pow(A2, 2) + Math.Pow(A1f, 2));
				// The angle cases convert their inputs with ToRadians before the trigonometric
				// call.
				case ConditionType.Matcher: return Math.Atan2(ToRadians(A2), ToRadians(A1));
				case ConditionType.QueueStats:  return A1 * Math.Sin(ToRadians(A2));
				case ConditionType.Authorizor: return A1 * Math.Cos(ToRadians(A2));
				case ConditionType.EmptyNode : return A1 * Math.Cos(Math.Atan2(ToRadians(A1f), ToRadians(A2)));
				case ConditionType.SpecialName: return A1 * Math.Sin(Math.Atan2(ToRadians(A1f), ToRadians(A2)));
				case ConditionType.Argument: return Math.Sqrt(A1);
				// Combines the arguments with factors of 65536 on the second and third.
				case ConditionType.CompileLock: return A1 + A2 * 65536 - A1f * 65536;
				case ConditionType.Underline: return A1f * Math.Sqrt(1 - Math.Pow(A1 / A2, 2));
				case ConditionType.MetricsName: return A1 * Math.Tan(ToRadians(A2));
				// An operation not listed resolves to 0.
				default: return 0;
			}

		}

		/// <summary>
		/// Converts an argument to radians: the value is truncated to long, passed through
		/// TShapeOptionList.InvokeMethod, and multiplied by π/180.
		/// </summary>
		private static double ToRadians(double v)
		{
			return TShapeOptionList.InvokeMethod((long)v) * Math.PI / 180;
		}

		/// <summary>
		/// Resolves one formula argument. A plain argument is returned as its number. A reference
		/// selects a value: 0x140 to 0x143 give half or all of the coordinate spans, 0x147 to 0x14E
		/// the eight adjust values (default 0), 0x153 and 0x154 the xLimo and yLimo options, 0x4F8
		/// three quarters of the rectangle width, and 0x400 to 0x47F another formula entry. Any
		/// other tag gives 0.
		/// </summary>
		private static double ConvArg(ushort HTag, bool IsReference, byte[] Adj, int Idx, TShapeProperties Sp, TUIRectangle R, double Xscale, double Yscale)
		{
			// A plain argument can only be 0..65535 because it arrives as a ushort.
			if (!IsReference) return HTag;
			
			double Z = 0;
			switch (HTag)
			{
				// These give half and full spans of the coordinate box, not of the rectangle on
				// the canvas.
				case 0x140:	return Xscale / 2;
				case 0x141: return Yscale / 2;
				case 0x142: return Xscale;
				case 0x143: return Yscale;
				// Adjust values are signed; one that is not set gives 0.
				case 0x147:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 0);
				case 0x148:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 0);
				case 0x149:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 0);
				case 0x14a:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, 0);
				case 0x14b:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value, 0);
				case 0x14c:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, 0);
				case 0x14d:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, 0);
				case 0x14e: return Sp.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, 0);
				// xLimo and yLimo default to 0x80000000 when absent.
				case 0x153:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000L);
				case 0x154:	return Sp.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000L);
				// Both tags resolve to zero.
				case 0x1fc: return Z;
				case 0x4f7: return Z;
				// Dividing by 4/3 multiplies the rectangle width by 0.75.
				case 0x4f8: return R.Width / (4.0 / 3.0);
				default: 
					// Tags from 0x400 to 0x47F point to formula entries 0 to 127: 0x403 becomes a
					// lookup of entry 3 one level deeper.
					if (HTag >= 0x400 && HTag <= 0x47f)
					{
						// Building the value through uint gives the negative int that Conv
						// recognises as a reference.
						uint Idx2 = (uint)(0x80000000 + (HTag - 0x400));
						return Conv((int)Idx2, Adj, Idx + 1, Sp, R, Xscale, Yscale);
					}
					else
						return 0;
			}
		}

		/// <summary>
		/// Reads vertex number Idx from the pVertices bytes after the 6-byte header. The entry size
		/// selects the format: 2 gives two signed bytes, 4 two signed 16-bit values, 0xFFF0 two
		/// unsigned 16-bit values in 4 bytes, and 8 two 32-bit values. An index past the data or an
		/// unknown size gives (0, 0).
		/// </summary>
		private static TPoint ReadVertex(byte[] Data, int Idx, int VertexSize)
		{
			switch (VertexSize)
			{
				// With size 2, vertex 3 is read from bytes 12 and 13.
				case 2:
					if (Idx < 0 || 6 + Idx * 2 + 2 > Data.Length) return new TPoint(0, 0);
					return new TPoint((sbyte)Data[6 + Idx * 2], (sbyte)Data[6 + Idx * 2 + 1]);
				// This size uses 4 bytes per vertex like size 4 but reads the halves as unsigned.
				case 0xFFF0:
					if (Idx < 0 || 6 + Idx * 4 + 4 > Data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToUInt16(Data, 6 + Idx * 4), BitConverter.ToUInt16(Data, 6 + Idx * 4 + 2));
				// With size 4, vertex 3 reads x from bytes 18 and 19 and y from 20 and 21.
				case 4:
					if (Idx < 0 || 6 + Idx * 4 + 4 > Data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToInt16(Data, 6 + Idx * 4), BitConverter.ToInt16(Data, 6 + Idx * 4 + 2));
				// 32-bit coordinates, 8 bytes per vertex.
				case 8:
					if (Idx < 0 || 6 + Idx * 8 + 8 > Data.Length) return new TPoint(0, 0);
					return new TPoint(BitConverter.ToInt32(Data, 6 + Idx * 8), BitConverter.ToInt32(Data, 6 + Idx * 8 + 4));
				// An unrecognised size makes every vertex (0, 0), so the path collapses onto the
				// box's origin.
				default:
					return new TPoint(0, 0);
			}
		}


		#endregion

		#region Form controls

		/// <summary>
		/// Draws a check box: a square at the left, vertically centered, filled white or hatched
		/// for the indeterminate state, with a check mark when checked. It returns the area to the
		/// right of the box. Sizes scale with ShuttingDown: at 1 the box is 9 x 9 and starts 3 in
		/// from the left.
		/// </summary>
		public TUIRectangle GetStatistics(int ObjectIndex)
		{
			// ckSize is half the box size; the check mark points are placed from it.
			double ckSize=4.5*ShuttingDown;
			double allSize = 2 * ckSize;
			double ckInexact = ckSize / 2.5;
			double ckExact = ckSize / 2;
			// The box is centered on the mid-height one unit higher.
			double y = (CommitCountCmd.Top + CommitCountCmd.Bottom) / 2 - 1;
			double x = CommitCountCmd.Left + ShuttingDown * 3;
			// The state is read from the workbook for this object index and path.
			TCheckboxState St = PartialContent.GetCheckboxState(ObjectIndex, LogimelnoTrale.ObjectPath);

			// The box is outlined with ReadOnlyS.ToplevelTypes and the brush is disposed after the
			// call.
			using (TUIBrush backBrush = GetCheckboxBrush(St))
				ReadOnlyS.PrintToken(ReadOnlyS.ToplevelTypes, backBrush, x, y - ckSize, allSize, allSize);

			// The check mark is a three-point polyline with a black pen of width 1.5, drawn only
			// for the Checked state.
			if (St == TCheckboxState.Checked)
				using (TUIPen checkPen = TUIPen.Create(Colors.Black, 1.5))
					ReadOnlyS.MakeLookupKey(checkPen,
						new TPointF[] {new TPointF(x + ckInexact, y), new TPointF(x + ckSize, y + ckExact),new TPointF(x + allSize - ckInexact, y - ckExact)});

			// The returned area starts past the box plus 4 units; at scale 1 that is 13 in from
			// the left.
			double DW=4 * ShuttingDown  + allSize;
						
			return new TUIRectangle( CommitCountCmd.Left + DW, CommitCountCmd.Top, CommitCountCmd.Width - DW, CommitCountCmd.Height);

		}

		/// <summary>
		/// Returns a white brush for every state but Indeterminate, which gets a 50% black-on-white
		/// hatch. The caller owns the brush and must dispose it.
		/// </summary>
		private static TUIBrush GetCheckboxBrush(TCheckboxState St)
		{

			if (St != TCheckboxState.Indeterminate) return TUISolidBrush.Create(Colors.White);

			return TUIHatchBrush.Create(TUIHatchStyle.Percent50,Colors.Black, Colors.White);
		}

		/// <summary>
		/// Draws a radio button as a circle of radius 4.5 * ShuttingDown, vertically centered, with
		/// a dot of half that radius when the button is selected. It returns the area to the right
		/// of the circle.
		/// </summary>
		public TUIRectangle ResetPassword(int ObjectIndex)
		{
			// ckSize is a radius here, so the circle is twice as wide as ckSize.
			double ckSize=4.5*ShuttingDown;

			double y = (CommitCountCmd.Top + CommitCountCmd.Bottom)/2 - 1;
			// x is the circle's center, one radius past the 3-unit margin.
			double x = CommitCountCmd.Left + ShuttingDown * 3 + ckSize;
			bool B = PartialContent.GetRadioButtonState(ObjectIndex, LogimelnoTrale.ObjectPath);
			
			// The circle points come from AsyncTagger.EvenSecondDate over a full turn from 0 to
			// 2π.
			TPointF[] V = AsyncTagger.EvenSecondDate(x, y, ckSize, ckSize, 0, 0, Math.PI * 2);

			ReadOnlyS.LineDown(ReadOnlyS.ToplevelTypes, ReadOnlyS.SelectColumns, V);
			// The inner dot is drawn with ReadOnlyS.ConsumedData as its brush.
			if (B)
			{
				double sSize=ckSize/2;
				TPointF[] sV = AsyncTagger.EvenSecondDate(x, y, sSize, sSize, 0, 0, Math.PI * 2);
				ReadOnlyS.LineDown(ReadOnlyS.ToplevelTypes, ReadOnlyS.ConsumedData, sV);

			}

			// The returned area starts past the circle's width plus 4 units.
			double DW=4 * ShuttingDown  + ckSize * 2;

			return new TUIRectangle( CommitCountCmd.Left + DW, CommitCountCmd.Top, CommitCountCmd.Width - DW, CommitCountCmd.Height);
			
		}

		/// <summary>
		/// Draws a group box. Without text it draws the rectangle and returns it. With text it
		/// measures the string in the font of the first text run, draws the left, right and bottom
		/// sides and the top side with a gap for the text, and returns the rectangle where the text
		/// goes.
		/// </summary>
		public TUIRectangle GetCount(int ObjectIndex)
		{
			// Null or empty text gives a plain framed rectangle.
			if (LogimelnoTrale.Text == null || LogimelnoTrale.Text.Length == 0) 
			{
				using (TUIPen C = GetStringIndex(false))
					ReadOnlyS.MakeCamelCase(C, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
				return CommitCountCmd;
			}

			string DefaultName = "Arial";
			double DefaultSize = 10.0;

			// Font name and size fall back to the built-in defaults when there is no paragraph or
			// run, or when the run gives no size or typeface.
			if (LogimelnoTrale.Text.ParagraphCount > 0)
			{
				TDrawingTextParagraph Paragraph = LogimelnoTrale.Text.Paragraph(0);
				if (Paragraph.TextRunCount > 0)
				{
					TDrawingTextProperties tp = Paragraph.TextRun(0).TextProperties;
					// The size attribute is divided by 100, so 1200 gives 12.0.
					if (tp.Attributes.Size > 0) DefaultSize = tp.Attributes.Size / 100.0;
					if (tp.Latin != null) DefaultName = tp.Latin.Value.TypefaceName(PartialContent);
				}
			}

			// The font is created just for measuring and disposed afterwards.
			using (TUIFont f = TUIFont.Create(DefaultName, DefaultSize))
			{
				double NumOffsetX= 5f;
			
				// The measured size is multiplied by ShuttingDown below, so the text box scales
				// with the drawing.
				TUISize s = ReadOnlyS.EvalException(LogimelnoTrale.Text.ToString(), f);
				// The text box starts 5 scaled units from the left and is centered vertically on
				// the top edge.
				TUIRectangle rec = new TUIRectangle(CommitCountCmd.Left + NumOffsetX * ShuttingDown, CommitCountCmd.Top - s.Height / 2 * ShuttingDown, s.Width * ShuttingDown, s.Height * ShuttingDown); 
			
				using (TUIPen cs = GetStringIndex(false))
				{
					ReadOnlyS.Unicode(cs, CommitCountCmd.Left, CommitCountCmd.Bottom, CommitCountCmd.Right, CommitCountCmd.Bottom);
					ReadOnlyS.Unicode(cs, CommitCountCmd.Left, CommitCountCmd.Bottom, CommitCountCmd.Left, CommitCountCmd.Top);
					ReadOnlyS.Unicode(cs, CommitCountCmd.Right, CommitCountCmd.Bottom, CommitCountCmd.Right, CommitCountCmd.Top);
					// The top side is drawn in two pieces that stop at the text box's left and
					// right.
					ReadOnlyS.Unicode(cs, CommitCountCmd.Left, CommitCountCmd.Top, rec.Left, CommitCountCmd.Top);
					ReadOnlyS.Unicode(cs, rec.Right, CommitCountCmd.Top, CommitCountCmd.Right, CommitCountCmd.Top);
				}
				return rec; 
			}
		}

		/// <summary>
		/// Draws a drop-down list: a silver frame and a button on the right, then the currently
		/// selected item. The selection is a 1-based position in the input range's rows. Without a
		/// selection, with no range, or with a position past the range it returns the whole
		/// rectangle; otherwise it returns the area left of the button, with the cell text drawn in
		/// it when formatting gives text.
		/// </summary>
		public TUIRectangle GroupContains(int ObjectIndex, Browser ObjectCache, bool Option, TabGlyphRun GlyphInfo)
		{
			TUIRectangle Context;
			// The silver pen is disposed when the frame and button are done.
			using (TUIPen P = TUIPen.Create(Colors.Silver))
			{
				ReadOnlyS.PrintToken(P, ReadOnlyS.SelectColumns, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
				// The button is square, sized by the smaller of the height and width.
				double size = CommitCountCmd.Height;
				if (CommitCountCmd.Width < size) size = CommitCountCmd.Width;
				Context = DrawScrollButton(ReadOnlyS, ShuttingDown, CommitCountCmd, P, size, false);
			}

			// A selection of 0 or less means no item is shown.
			int ObjVal = PartialContent.GetObjectSelection(ObjectIndex, LogimelnoTrale.ObjectPath);
			if (ObjVal <= 0) return CommitCountCmd;

			TCellAddressRange Range = PartialContent.GetObjectInputRange(ObjectIndex, LogimelnoTrale.ObjectPath);
			if (Range == null) return CommitCountCmd;

			// Only the first column of the input range is read.
			int RangeMin = Range.TopLeft.Row;
			int RangeMax = Range.BottomRight.Row;
			// The selection counts from 1: rows 5 to 9 with selection 3 give row 7.
			int ObjRow = RangeMin + ObjVal - 1;
			if (ObjRow > RangeMax)
				return CommitCountCmd;

			int Xf = -1;
			// An empty sheet name means the active sheet.
			int SheetNum = string.IsNullOrEmpty(Range.TopLeft.Sheet) ? PartialContent.ActiveSheet : PartialContent.GetSheetIndex(Range.TopLeft.Sheet);
			object Val = PartialContent.GetCellValue(SheetNum, ObjRow, Range.TopLeft.Col, ref Xf);
			TFlxFormat Format = PartialContent.GetFormat(Xf);
			// Xf from GetCellValue selects the format used to render the value.
			TRichString Display = (TRichString)TFlxNumberFormat.FormatValue(Val, Format.Format, PartialContent);
			// When formatting gives no text the button area is still returned.
			if (Display == null) return Context;

			DrawCellText(ReadOnlyS, PartialContent, ShuttingDown, ObjectCache, Option, GlyphInfo, ref Context, Display);
			return Context;
		}

		/// <summary>
		/// Draws one cell's text into Context between EnableMenuItem and SetAttributes, with a
		/// fixed font and color. The text is left aligned and vertically centered. SetAttributes
		/// runs in finally even if drawing fails.
		/// </summary>
		private static void DrawCellText(HttpRoute Canvas, ExcelFile Workbook, double Scale, Browser ObjectCache, bool Option, TabGlyphRun GlyphInfo, ref TUIRectangle Context, TRichString Display)
		{
			// The text is first rebuilt from the string returned by RealTimer.NoSemiColon3.
			Display = new TRichString(RealTimer.NoSemiColon3(Display));

			// The bracket keeps whatever the text drawing changes inside it.
			Canvas.EnableMenuItem();
			try
			{
				TUIColor TextColor = Colors.Black;
				TFlxFont TextFont = new TFlxFont();
				TextFont.Name = "Tahoma";
				TextFont.Size20 = 160;

				QuartzServer Wpos = new QuartzServer(TFlxFontStyles.None);
				LeafFriendFcn Dirty = LeafFriendFcn.StartLocation;
				CaretData EncodingParameters = CaretData.JtMiter;

				// Context is passed by ref twice, so the call may adjust the rectangle the caller
				// keeps using.
				Service1.MakeResult(
					Workbook, Canvas, ObjectCache, Scale, Option, GlyphInfo,
					-1, -1, ref Context, ref Context, null, true, false, 0,
					false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, TextFont, ref TextColor,
					ref Wpos, ref Dirty, EncodingParameters, 0, Display, false, true, 0, null, TFlxReadingOrder.Context);
			}
			finally
			{
				Canvas.SetAttributes();
			}
		}

		/// <summary>
		/// Draws a list box: a silver frame and as many rows of the input range as fit at 9.5 units
		/// each, scrolled so the selected row is the last visible one when it would otherwise be
		/// off the bottom. The selected row gets a light blue band. It returns the whole rectangle.
		/// </summary>
		public TUIRectangle BeforeAfter(int ObjectIndex, Browser ObjectCache, bool Option, TabGlyphRun GlyphInfo)
		{
			using (TUIPen P = TUIPen.Create(Colors.Silver))
			{
				ReadOnlyS.PrintToken(P, ReadOnlyS.SelectColumns, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
			}

			// The selection is read before the range; without a range nothing but the frame is
			// drawn.
			int ObjVal = PartialContent.GetObjectSelection(ObjectIndex, LogimelnoTrale.ObjectPath);
			{
				TCellAddressRange Range = PartialContent.GetObjectInputRange(ObjectIndex, LogimelnoTrale.ObjectPath);
				if (Range == null) return CommitCountCmd;

				// The row height is a fixed 9.5 and is not multiplied by ShuttingDown.
				const double itemH = 9.5;
				// Truncating means a partly fitting row is not drawn: a height of 40 shows 4 rows.
				int NumItems = (int)Math.Truncate(CommitCountCmd.Height / itemH);

				int RangeMin = Range.TopLeft.Row;
				int RangeMax = Range.BottomRight.Row;
				// With 4 visible rows and selection 6, Row is 2, so rows RangeMin + 2 to RangeMin
				// + 5 are shown and the selected one is at the bottom.
				int Row = ObjVal - NumItems;
				if (Row < 0) Row = 0;
				// A selection of 0 gives a row before the range, so no row is highlighted.
				int ObjRow = RangeMin + ObjVal - 1;

				// Each row's text area is inset 5 scaled units on both sides.
				TUIRectangle Context = new TUIRectangle(CommitCountCmd.Left + 5 * ShuttingDown, CommitCountCmd.Top, CommitCountCmd.Width - 10 * ShuttingDown, itemH);
				// The loop stops at the end of the range or when the visible rows run out,
				// whichever comes first.
				for (int i = RangeMin + Row; i < Math.Min(RangeMax + 1, RangeMin + Row + NumItems); i++)
				{
					// The highlight band extends back over the 5-unit insets so it spans the full
					// width.
					if (i == ObjRow)
						using (TUISolidBrush Br = TUISolidBrush.Create(Colors.LightBlue))
							ReadOnlyS.PrintToken(null, Br, Context.X - 5 * ShuttingDown, Context.Y, Context.Width + 10 * ShuttingDown, Context.Height);

					int Xf = -1;
					TUIColor TextColor = TUIColor.Empty;

					int SheetNum = string.IsNullOrEmpty(Range.TopLeft.Sheet) ? PartialContent.ActiveSheet : PartialContent.GetSheetIndex(Range.TopLeft.Sheet);
					object val = PartialContent.GetCellValue(SheetNum, i, Range.TopLeft.Col, ref Xf);

					// TextColor is filled in by the formatter but not used when drawing.
					TRichString Display = TFlxNumberFormat.FormatValue(val, PartialContent.GetFormat(Xf).Format, ref TextColor, PartialContent);
					// Empty text is skipped, but the row position still advances so the rows stay
					// aligned.
					if (!string.IsNullOrEmpty((string)Display))
					{
						DrawCellText(ReadOnlyS, PartialContent, ShuttingDown, ObjectCache, Option, GlyphInfo, ref Context, Display);
					}
					// Rows stack downward from the top by a fixed step.
					Context.Y = Context.Y + itemH;
				}
			}
			// Callers always get the full rectangle back.
			return CommitCountCmd;
		}

		/// <summary>
		/// Draws a spin button: an up button in the top half and a down button in the bottom half,
		/// each as wide as the shape. It returns the whole rectangle.
		/// </summary>
		public TUIRectangle AddBeforeStart(int ObjectIndex, Browser ObjectCache, bool Option, TabGlyphRun GlyphInfo)
		{
			using (TUIPen P = TUIPen.Create(Colors.Silver))
			{
				double MaxWidth = CommitCountCmd.Width;

				// The button width equals the full width, so each button fills its half.
				DrawScrollButton(ReadOnlyS, ShuttingDown, new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top, MaxWidth, CommitCountCmd.Height/2), P, MaxWidth, true);
				DrawScrollButton(ReadOnlyS, ShuttingDown, new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top + CommitCountCmd.Height/2, MaxWidth, CommitCountCmd.Height/2), P, MaxWidth, false);

			}

			return CommitCountCmd;
		}

		/// <summary>
		/// Draws a vertical scroll bar: a silver frame, square up and down buttons at the ends, and
		/// a thumb placed by the value's position between Min and Max. It returns the whole
		/// rectangle.
		/// </summary>
		public TUIRectangle CreateAsync(int ObjectIndex, Browser ObjectCache, bool Option, TabGlyphRun GlyphInfo)
		{
			using (TUIPen P = TUIPen.Create(Colors.Silver))
			{
				ReadOnlyS.PrintToken(P, ReadOnlyS.SelectColumns, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
				double MaxWidth = CommitCountCmd.Width;

				// Both buttons are squares as wide as the bar.
				DrawScrollButton(ReadOnlyS, ShuttingDown, new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Top, MaxWidth, MaxWidth), P, MaxWidth, true);
				DrawScrollButton(ReadOnlyS, ShuttingDown, new TUIRectangle(CommitCountCmd.Left, CommitCountCmd.Bottom - MaxWidth, MaxWidth, MaxWidth), P, MaxWidth, false);
				TSpinProperties sp = PartialContent.GetObjectSpinProperties(ObjectIndex, LogimelnoTrale.ObjectPath);
				double Min = sp.Min;
				double Max = sp.Max;
				double Value = PartialContent.GetObjectSpinValue(ObjectIndex, LogimelnoTrale.ObjectPath);

				//thumb
				double srHeight = 2 * ShuttingDown;
				// The thumb's center starts just below the top button plus its half-height,
				// srHeight.
				double sY = CommitCountCmd.Top + MaxWidth + srHeight;

				// The thumb is not drawn when Max is not above Min or the value lies outside the
				// range.
				if (Max - Min > 0 && Value >= Min && Value <= Max)
				{
					// For height 100, width 10, scale 1, Min 0, Max 100 and value 50, the track
					// runs 76 units and the thumb's center is 12 + 38 = 50.
					sY = sY + (CommitCountCmd.Height - 2 * MaxWidth - 2 * srHeight) * (Value - Min) / (Max - Min);

					using (TUIBrush brush = TUISolidBrush.Create(Colors.Azure))
						ReadOnlyS.PrintToken(P, brush, CommitCountCmd.Left, sY - srHeight, CommitCountCmd.Width, 2 * srHeight);
				}
			}
			return CommitCountCmd;
		}

		/// <summary>
		/// Draws a square button of side MaxWidth at the right end of Context, with a triangle
		/// pointing up when UseArrowUp is true and down otherwise. It returns the part of Context
		/// to the left of the button, inset 5 scaled units on each side.
		/// </summary>
		private static TUIRectangle DrawScrollButton(HttpRoute Canvas, double Scale, TUIRectangle Context, TUIPen P, double MaxWidth, bool UseArrowUp)
		{
			// The sign flips the triangle: with MaxWidth 16 and 8 the base sits 2 above the middle
			// and the point 2 below.
			double TriangleMultiplier = UseArrowUp ? -8 : 8;
			using (TUIBrush bb = TUISolidBrush.Create(Colors.Gainsboro ))
				Canvas.PrintToken(P, bb, Context.Right - MaxWidth, Context.Top, MaxWidth, Context.Height);
			// The triangle is filled with ReadOnlyS.ConsumedData and outlined with
			// ReadOnlyS.ToplevelTypes.
			Canvas.DoesFileExist(Canvas.ToplevelTypes, Canvas.ConsumedData, new TPointF[]{
																			new TPointF(Context.Right - MaxWidth*3/4,(Context.Top+Context.Bottom)/2 - MaxWidth/TriangleMultiplier),
																			new TPointF(Context.Right - MaxWidth/4,(Context.Top+Context.Bottom)/2 - MaxWidth/TriangleMultiplier),
																			new TPointF(Context.Right - MaxWidth/2,(Context.Top+Context.Bottom)/2 + MaxWidth/TriangleMultiplier)});
			// The returned width leaves out the button and 10 scaled units of insets.
			return new TUIRectangle(Context.Left + 5 * Scale, Context.Top, Context.Width - MaxWidth - 10*Scale, Context.Height);
		}

		/// <summary>
		/// Draws a rounded rectangle with a corner factor of 0.1, no clipping,
		/// ReadOnlyS.SelectColumns as brush and ReadOnlyS.ToplevelTypes as pen, and returns the
		/// inner box GetActiveChain computes.
		/// </summary>
		public TUIRectangle JsonBody()
		{
			return GetActiveChain(ReadOnlyS, CommitCountCmd, TClippingStyle.None, .1, ReadOnlyS.SelectColumns, ReadOnlyS.ToplevelTypes);
		}
		#endregion
	}
}
