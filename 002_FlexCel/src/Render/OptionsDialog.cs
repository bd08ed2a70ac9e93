/*
 * Draws workbook drawing objects on a canvas: pictures with crop, color conversion and mirroring,
 * preset outlines, arrowheads, freeform geometry decoded from vertex, segment and guide bytes, and
 * form controls. Shape methods take their bounds from OnStage and their settings from
 * ProcID.ShapeOptions, mostly adjust values read as fractions of 21600. They build a point array,
 * pass it through IsValidName, and draw it on ResponseBytes with the BuildUp brush, the BindWhere
 * pen and the InvalidSecond clipping style. Curved outlines hold a start point followed by three
 * points per piece; a straight piece is its start repeated, then its end twice. Most methods
 * return a text rectangle, and GetMemberMap calls are closed by BlockAndBail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal class OptionsDialog : Response
	{
        /// <summary>
        /// Passes every argument to the Response base unchanged. This class declares no fields of
        /// its own, so all drawing state comes from what the base keeps.
        /// </summary>
        public OptionsDialog(SC_ACTION_TYPE canvas, ExcelFile workbook, TShapeProperties shapeProperties, OrderDTO shapeInfo, TUIRectangle coords, double scale, TClippingStyle clippingStyle): base(canvas, workbook, shapeProperties, shapeInfo, coords, scale, clippingStyle)
        {
        }

		/// <summary>
		/// Crops the picture from imageData, optionally converts it to grayscale and then bi-level,
		/// and sets up mirroring. It then hands the image to canvas.GetBundles together with the
		/// brightness, contrast, gamma, transparent color and back color. LoadImage runs outside
		/// the try block, so its errors reach the caller. After loading, ExternalException and
		/// FlexCelException are turned into trace reports instead of propagating. The loaded image
		/// is disposed by the using block, and any converted copy is disposed by the inner finally.
		/// </summary>
		internal static void GetActionGroup(SC_ACTION_TYPE canvas, TCropArea cropArea, long transparentColor, int brightness, int contrast, int gamma, TUIColor backColor, bool biLevel, bool grayscale, TUIRectangle coords, MemoryStream imageData, bool flipH, bool flipV)
		{
			// Rewinds the stream so decoding starts at its first byte, wherever the caller left
			// the position.
			imageData.Position = 0;
            using (TUIImage image = LoadImage(imageData, coords))
			{
				try
				{
					bool isOk = true;
                    // Without crop values the whole image is used.
                    TUIRectangle crop = new TUIRectangle(0, 0, image.Width, image.Height);

					// Crop amounts are fractions of the image size in units of 1/65536. For a 400
					// by 200 image with CropFromLeft and CropFromRight both 16384, rw is
					// 400/65536, so l is 100 and r is 300, giving a crop 200 pixels wide. Top and
					// bottom are measured against the height in the same way.
					if (cropArea.CropFromLeft != 0 || cropArea.CropFromRight != 0 || cropArea.CropFromTop != 0 || cropArea.CropFromBottom != 0)
					{
                        double h = image.Height;
                        double rh = h / 65536.0;

                        double w = image.Width;
                        double rw = w / 65536.0;

                        double l = cropArea.CropFromLeft * rw;
                        double t = cropArea.CropFromTop * rh;
                        double r = w - cropArea.CropFromRight * rw;
                        double b = h - cropArea.CropFromBottom * rh;

						// A crop that starts past the far edge, or whose sides overlap, marks the
						// picture invalid. On a 400-wide image, 40000 from the left and 40000 from
						// the right give l of about 244 and r of about 156, so r < l and nothing
						// is drawn.
						if (l > w) isOk = false;
						if (t > h) isOk = false;
						if (r < l) isOk = false;
						if (b < t) isOk = false;

                        crop = new TUIRectangle(l, t, r - l, b - t);
					}

					// Returns without drawing for an invalid crop or one with zero width or
					// height. Because the comparisons are negated, a NaN size is rejected as well.
					if (!isOk || !(crop.Width > 0) || !(crop.Height > 0)) return;

                    // imageToUse starts as the loaded image and is replaced by converted copies.
                    // Only the copies are disposed here, because the original belongs to the
                    // enclosing using block.
                    TUIImage imageToUse = image;

                    try
                    {
					    if (grayscale)
					    {
						    imageToUse = image.ConvertToGrayscale();
						    // After conversion the original bytes no longer describe the pixels
						    // being drawn, so null is passed on to GetBundles instead of the
						    // stream.
						    imageData = null;				//not needed anymore;
					    }

					    if (biLevel)
					    {
						    imageData = null;				// not needed anymore;
                            // When both flags are set, the bi-level conversion runs on the
                            // grayscale copy. The finally disposes that intermediate copy, but not
                            // the original image, and then makes the bi-level result the image to
                            // draw.
                            TUIImage biLevelImage = imageToUse;
                            try
						    {
							    biLevelImage = imageToUse.ConvertToBiLevel();
						    }
                            finally
                            {
                                if ((object)imageToUse != (object)image) imageToUse.Dispose();
                                imageToUse = biLevelImage;
                            }
					    }

					    // The target rectangle is coords itself when nothing is mirrored.
					    // Otherwise it is a rectangle of the same size placed at the point that
					    // SetupFlip gets back from the canvas.
					    TUIRectangle rect = SetupFlip(canvas, coords, flipH, flipV);

					    try
					    {
						    canvas.GetBundles(imageToUse, rect, crop, transparentColor, brightness, contrast, gamma, backColor, imageData);
					    }
					    finally
					    {
						    // This matches SetupFlip, which calls GetMemberMap under the same
						    // flipH or flipV condition. The two conditions have to change together
						    // or the canvas state is left open or closed twice.
						    if (flipH | flipV)
						    {
							    canvas.BlockAndBail();
						    }
					    }
				    }
                    finally
                    {
                        // Disposes whichever converted copy ended up in imageToUse, whether
                        // drawing succeeded or threw. The reference check leaves the original to
                        // the using block.
                        if ((object)imageToUse != (object)image) imageToUse.Dispose();
                    }
				}
				catch (ExternalException ex)
				{
                    // Both catch blocks report through FlexCelTrace.TestSkip only when
                    // FlexCelTrace.MimeType is set. Otherwise the exception is dropped, so a
                    // damaged picture does not stop the caller.
                    if (FlexCelTrace.MimeType) FlexCelTrace.TestSkip(new TRenderCorruptImageError(ex.Message));
				}
				catch (FlexCelException ex)
				{
                    if (FlexCelTrace.MimeType) FlexCelTrace.TestSkip(new TRenderCorruptImageError(ex.Message));
				}
			}
		}

        /// <summary>
        /// Returns coords unchanged when neither axis is flipped. Otherwise it calls
        /// canvas.GetMemberMap and passes the flip signs to SetHeight. It then maps the corner on
        /// the flipped side or sides through HasTable, using a six-value matrix that holds -1 for
        /// each mirrored axis. The mapped point becomes the origin of a rectangle with the original
        /// width and height. The caller must issue the BlockAndBail that matches GetMemberMap.
        /// </summary>
        private static TUIRectangle SetupFlip(SC_ACTION_TYPE canvas, TUIRectangle coords, bool flipH, bool flipV)
		{
			if (!flipH && !flipV) return coords;

            canvas.GetMemberMap();

		    TPointF p;
            // Flipping both axes uses the bottom-right corner, only horizontal uses the top-right
            // corner, and only vertical uses the bottom-left corner. The first and fourth matrix
            // values carry the same signs that are passed to SetHeight.
            if (flipH)
            {
                if (flipV)
                {
                    canvas.SetHeight(-1, -1);
                    p = canvas.HasTable(new TPointF(coords.Right, coords.Bottom), new double[] { -1, 0, 0, -1, 0, 0 });
                } else
                {
                    canvas.SetHeight(-1, 1);
                    p = canvas.HasTable(new TPointF(coords.Right, coords.Top), new double[] { -1, 0, 0, 1, 0, 0 });
                }
            } else
            {
                canvas.SetHeight(1, -1);
                p = canvas.HasTable(new TPointF(coords.Left, coords.Bottom), new double[] { 1, 0, 0, -1, 0, 0 });
            }

            return new TUIRectangle(p.X, p.Y, coords.Width, coords.Height);
		}

		/// <summary>
		/// Loads the picture. A metafile more than twice as wide or tall as the target rectangle is
		/// swapped for a copy rasterized at coords. A 1000-wide metafile drawn into a 300-wide
		/// rectangle exceeds 600 and is rasterized, while a 500-wide one is kept as it is. The
		/// caller owns whichever image is returned.
		/// </summary>
		private static TUIImage LoadImage(MemoryStream imageData, TUIRectangle coords)
		{
            TUIImage im = TUIImage.FromStream(imageData);
			try
			{
				// An image that reports a zero or negative size is handed back untouched, skipping
				// the metafile check.
				if (im.Width <= 0 || im.Height <= 0) return im;
				if (im.IsMetafile && (im.Width > coords.Width * 2 || im.Height > coords.Height * 2))
				{
					try
					{
						TUIImage im2 = im.RasterMetafile(coords);
						return im2;
					}
					finally
					{
						// The source metafile is disposed whether rasterizing succeeds or throws.
						// Setting im to null keeps the catch below from disposing it a second time
						// when RasterMetafile throws.
						im.Dispose();
						im = null;
					}
				}
			}
			catch
			{
				// Any failure after FromStream releases the image that is still held before the
				// exception continues to the caller.
				if (im != null) im.Dispose();
				throw;
			}

			return im;
		}

        /// <summary>
        /// Reads the four crop sides from the shape options. A missing option leaves that side as
        /// the new TCropArea holds it, and each stored value is truncated to int.
        /// </summary>
        private static TCropArea GetCropArea(TShapeOptionList options)
		{
			TCropArea c = new TCropArea();
            ProjectedList o;
            o = options[TShapeOption.cropFromRight];
		    if (o != null) c.CropFromRight = (int) o.YadisLocation;

            o = options[TShapeOption.cropFromTop];
            if (o != null) c.CropFromTop = (int)o.YadisLocation;

            o = options[TShapeOption.cropFromLeft];
            if (o != null) c.CropFromLeft = (int)o.YadisLocation;

            o = options[TShapeOption.cropFromBottom];
            if (o != null) c.CropFromBottom = (int)o.YadisLocation;

			return c;
		}

        /// <summary>
        /// Draws a picture shape. It fetches the embedded image for objectIndex into a memory
        /// stream and then draws fill, picture and border using settings from ProcID.ShapeOptions.
        /// When the image type comes back as Unknown, no picture is drawn. A FileNotFoundException
        /// from any step is reported through the trace instead of being thrown.
        /// </summary>
        internal void OnEndRequest(IEmbeddedObjects images, int objectIndex)
		{
			TXlsImgType imgType = TXlsImgType.Unknown;

			using (MemoryStream ms = new MemoryStream())
			{
				try
				{
					// Rewound because writing into the MemoryStream leaves its position after the
					// last written byte.
					images.GetImage(objectIndex, ProcID.ObjectPath, ref imgType, ms, true);
					ms.Position = 0;

                    using (TUIPen pen = OnLoggedIn(false))
                    using (TUIBrush brush = LoadDefinition(true))
					{
						// When Observable.LineBottom is 0 the order is fill, then picture, then
						// border, so the border is painted over the picture's edge. Any other
						// value takes the second branch. That branch draws the fill when there is
						// a pen, and otherwise draws the picture over a single background color.
						if (Observable.LineBottom == 0)
						{
                            if (brush != null) ResponseBytes.ToReading(brush, OnStage);
							
                            // Defaults: transparent color -1, brightness 0, contrast 65536 and
                            // gamma 0. pictureActive is read twice: bit 1 becomes the bi-level
                            // flag and bit 2 the grayscale flag, matching GetActionGroup's
                            // parameter order. This branch passes TUIColor.Empty as the back
                            // color.
                            if (imgType != TXlsImgType.Unknown) GetActionGroup(ResponseBytes, GetCropArea(ProcID.ShapeOptions), ProcID.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                ProcID.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), ProcID.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), ProcID.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                TUIColor.Empty, ProcID.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), ProcID.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
								OnStage, ms, ProcID.FlipH, ProcID.FlipV);

							if (pen != null) ResponseBytes.AsObservable(pen, OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height);
						}
						else
						{
							if (pen != null) ResponseBytes.ToReading(brush, OnStage);
                            else if (imgType != TXlsImgType.Unknown)
                            {
                                // The picture's back color is the brush color when the brush is
                                // solid, and gray for any other brush or for no brush.
                                TUIColor grayCol = Colors.Gray;
                                TUISolidBrush b = brush as TUISolidBrush;
                                if (b != null) grayCol = b.Color;

                                GetActionGroup(ResponseBytes, GetCropArea(ProcID.ShapeOptions), ProcID.ShapeOptions.AsLong(TShapeOption.pictureTransparent, -1),
                                ProcID.ShapeOptions.AsInt32(TShapeOption.pictureBrightness, 0), ProcID.ShapeOptions.AsInt32(TShapeOption.pictureContrast, 65536), ProcID.ShapeOptions.AsInt32(TShapeOption.pictureGamma, 0),
                                grayCol, ProcID.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 1), ProcID.ShapeOptions.AsBool(TShapeOption.pictureActive, false, 2),
								OnStage, ms, ProcID.FlipH, ProcID.FlipV);
                            }
						}
					}
				}
				catch (FileNotFoundException ex)
				{
                    if (FlexCelTrace.MimeType) FlexCelTrace.TestSkip(new TRenderErrorDrawingImageError(ex.Message));
				}
			
			}
		}

		/// <summary>
		/// Fills an ellipse centered on the arrow tip (x, y) with radii width and height; the shift
		/// is needed because GetEllipsePoints takes a top-left corner. Stroke and fill both use the
		/// pen's color, and nothing is drawn without a pen.
		/// </summary>
		private static void DrawOvalArrow(SC_ACTION_TYPE canvas, TUIPen pen, double x, double y, double width, double height)
		{
			TPointF[] p = GetEllipsePoints(x - width, y - height, width, height);

            if (pen != null)
            {
                using (TUIBrush bb = TUISolidBrush.Create(pen.Color))
                {
                    canvas.CreateTables(pen, bb, p);
                }
            }
		}

        /// <summary>
        /// Draws one arrowhead with its tip at (x2, y2), pointing along the direction from (x1,
        /// y1). The direction is a unit vector, and each component stays 0 when the two points
        /// share that coordinate. Equal endpoints therefore give a zero vector rather than a
        /// division by zero. Oval heads go to DrawOvalArrow; Diamond and Stealth use four points,
        /// and the other styles use three.
        /// </summary>
        private static void DrawArrow(SC_ACTION_TYPE canvas, TUIPen pen, double x1, double y1, double x2, double y2, TArrowStyle style, double arrowLength, double arrowWidth, TClippingStyle clippingStyle)
		{
			if (style == TArrowStyle.None) return;

			double dist = Math.Sqrt((x2 - x1)*(x2 - x1) + (y2 - y1)*(y2 - y1));
			double dirX = 0;
            if (x2 != x1) dirX = (x2 - x1) / dist;
			
			double dirY = 0;
            if (y2 != y1) dirY = (y2 - y1) / dist;

			if (style == TArrowStyle.Oval)
			{
                DrawOvalArrow(canvas, pen, x2, y2, arrowLength, arrowWidth);
				return;
			}

			int num = 3;
			if (style == TArrowStyle.Stealth || style == TArrowStyle.Diamond) num = 4;

			TPointF[] points = new TPointF[num];

			// The diamond is centered on the tip. Its side points lie arrowWidth away across the
			// line, and its front and back points lie arrowLength along it.
			if (style == TArrowStyle.Diamond)
			{
				points[0] = new TPointF(x2 + arrowWidth * dirY, y2 - arrowWidth * dirX);
				points[1] = new TPointF(x2 + arrowLength * dirX, y2 + arrowLength * dirY);
				points[2] = new TPointF(x2 - arrowWidth * dirY, y2 + arrowWidth * dirX);
				points[3] = new TPointF(x2 - arrowLength * dirX, y2 - arrowLength * dirY);
			}
			else
			{
				// Triangle heads put the tip at (x2, y2) and the base 2 * arrowLength back, with
				// half-width arrowWidth. For a line from (0, 0) to (10, 0) with length and width
				// 2.8, the points are (4.4, -2.8), (10, 0) and (4.4, 2.8).
				points[0] = new TPointF(x2 - 2 * arrowLength * dirX + arrowWidth*dirY, y2 - 2*arrowLength*dirY - arrowWidth*dirX);
				points[1] = new TPointF(x2, y2);
				points[2] = new TPointF(x2 - 2 * arrowLength * dirX - arrowWidth * dirY, y2 - 2 * arrowLength * dirY + arrowWidth * dirX);
			}
			if (style == TArrowStyle.Stealth)
			{
				// Stealth adds a fourth point on the line, 2/3 of arrowLength behind the tip,
				// which pulls the base inward. In the example above it is (8.13, 0).
				points[3] = new TPointF(x2 - arrowLength*2/3.0 * dirX, y2 - arrowLength*2/3.0 * dirY);
			}
            // Open heads go to SetTagCache with the pen alone, and only when clippingStyle is 0.
            // The other styles are filled and stroked with a brush made from the pen color, and
            // they are skipped when there is no pen.
            if (style == TArrowStyle.Open)
            {
                if (clippingStyle == 0) canvas.SetTagCache(pen, points);
            } else
            {
                if (pen != null)
                {
                    using (TUIBrush bb = TUISolidBrush.Create(pen.Color))
                    {
                        canvas.CreateEndNode(pen, bb, points);
                    }
                }
            }
		}

		/// <summary>
		/// Plain rectangle. It fills OnStage through GetDomainBase with the clipping style, then
		/// strokes the border only when InvalidSecond is 0. A null brush or pen skips that step.
		/// </summary>
		internal void ReadProperty()
		{
            using (TUIBrush b = BuildUp())
			{
				if (b != null) ResponseBytes.GetDomainBase(b, OnStage, InvalidSecond );
			}

            using (TUIPen p = BindWhere())
			{
                if (p != null && InvalidSecond==0) ResponseBytes.AsObservable(p, OnStage.X, OnStage.Y, OnStage.Width, OnStage.Height);
			}
		}

        /// <summary>
        /// Writes one quarter ellipse as three points after points[index - 1], which must already
        /// hold the quarter's start. The end point at index + 2 is the start plus (width, height),
        /// with signs set by the quadrant: 1 goes right and down, 2 left and down, 3 left and up,
        /// and 0 right and up, with y growing downward. The two middle points sit 0.5541 of a
        /// radius from the start and the end. The curve leaves horizontally in quadrants 1 and 3
        /// and vertically in 0 and 2.
        /// </summary>
        private static void AddQuarterEllipse(TPointF[] points, int index, double width, double height, int quadrant)
		{
			int signX = 1;
            if (quadrant > 1) signX = -1;

            int signY = (quadrant == 0 || quadrant == 3) ? 1 : -1;
            int vertical = (quadrant == 1 || quadrant == 3) ? 0 : 1;

			double offset = 0.5541 * width * -signY;
			double offsetY = 0.5541 * height * -signX;

			// Example: start (100, 0), width 100, height 50 and quadrant 1 give the end (200, 50)
			// and the middle points (155.41, 0) and (200, 22.3).
			points[index + 2] = new TPointF(points[index - 1].X + width * signX, points[index - 1].Y + height * -signY);

			points[index] = new TPointF(points[index - 1].X + offset * (1 - vertical), points[index - 1].Y + offsetY * vertical);
			points[index + 1] = new TPointF(points[index + 2].X + offset * vertical, points[index + 2].Y + offsetY * (1 - vertical));
		}

        /// <summary>
        /// Builds a closed 13-point ellipse inside the box with top-left (x, y) and size 2 * rx by
        /// 2 * ry. It starts at the top center and runs right, down, left and back up, so the last
        /// point equals the first. For x 0, y 0, rx 100 and ry 50, the quarter ends are (200, 50),
        /// (100, 100), (0, 50) and (100, 0).
        /// </summary>
        private static TPointF[] GetEllipsePoints(double x, double y, double rx, double ry)
		{
			TPointF[] points = new TPointF[13];

			points[0] = new TPointF(x + rx, y);

			AddQuarterEllipse(points, 1, rx, ry, 1);
			AddQuarterEllipse(points, 4, rx, ry, 2);
			AddQuarterEllipse(points, 7, rx, ry, 3);
			AddQuarterEllipse(points, 10, rx, ry, 0);

			return points;
		}

        /// <summary>
        /// Appends a straight piece in the three-point layout: the current last point again, then
        /// the target twice. The list must already hold at least one point.
        /// </summary>
        private static void AddLinePoint(List<TPointF> points, double x, double y)
		{
            points.Add(points[points.Count - 1]);
            points.Add(new TPointF(x, y));
            points.Add(points[points.Count - 1]);
		}

        private static void AddRoundCorner(List<TPointF> points, double x, double y, double radius, int quadrant)
        {
            AddEllipticCorner(points, x, y, radius, radius, quadrant);
        }

        /// <summary>
        /// Adds a straight piece to the corner's tangent point, then a quarter ellipse around the
        /// corner when both radii are positive. m1 and m2 pull the tangent point back from (x, y)
        /// along the edge being walked: quadrant 1 moves it left by rx, 2 up by ry, 3 right by rx
        /// and 0 down by ry.
        /// </summary>
        private static void AddEllipticCorner(List<TPointF> points, double x, double y, double rx, double ry, int quadrant)
		{
			int m1 = quadrant == 3 ? 1 : (quadrant == 1) ? -1 : 0;
            int m2 = quadrant == 2 ? -1 : (quadrant == 0) ? 1 : 0;

			AddLinePoint(points, x + m1 * rx, y + m2 * ry);

			// With a zero radius only the straight piece is added and the corner stays sharp. The
			// temporary four-point array seeds the quarter with the current last point, and only
			// its three new points are copied into the list.
			if (rx > 0 && ry > 0)
			{
				TPointF[] d = new TPointF[4];
                d[0] = points[points.Count - 1];
                AddQuarterEllipse(d, 1, rx, ry, quadrant);
                for (int i = 1; i < d.Length; i++) points.Add(d[i]);    
			}
		}

        private static void AddRoundedSide(TPointF[] points, int index, double radius, int quadrant, double dx, double dy)
		{
            AddEllipticSide(points, index, radius, radius, quadrant, dx, dy);
		}

        /// <summary>
        /// Writes a straight piece of (dx, dy) from points[index - 1] into index to index + 2, then
        /// a quarter ellipse into index + 3 to index + 5, so each call fills six slots. When dx and
        /// dy are 0, the three line points still get written and simply coincide.
        /// </summary>
        private static void AddEllipticSide(TPointF[] points, int index, double rx, double ry, int quadrant, double dx, double dy)
		{
            points[index] = points[index - 1];
            points[index + 1] = new TPointF(points[index - 1].X + dx, points[index - 1].Y + dy);
            points[index + 2] = points[index + 1];

            AddQuarterEllipse(points, index + 3, rx, ry, quadrant);
		}

        /// <summary>
        /// Rounded rectangle whose roundness is the adjust value over 10800; the default 3424 gives
        /// about 0.317. GenericMethod does the drawing and returns the text rectangle.
        /// </summary>
        internal TUIRectangle QueryFormatter()
		{
            double pt = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424) / 10800.0;

            using (TUIBrush b = BuildUp())
            using (TUIPen p = BindWhere())
            {
                return GenericMethod(ResponseBytes, OnStage, InvalidSecond, pt, b, p);
            }
		}

        /// <summary>
        /// Draws a rounded rectangle as 25 points, clockwise. It starts at the left end of the top
        /// edge and adds four six-point pieces, each a straight side followed by a corner. The
        /// corner radius is half the shorter side times roundness, so a 200 by 100 box with
        /// roundness 0.317 gets radius 15.85. The returned text rectangle is inset by a third of
        /// the radius on every side. With roundness 1 the straight pieces along the shorter side
        /// shrink to zero length.
        /// </summary>
        public static TUIRectangle GenericMethod(SC_ACTION_TYPE canvas, TUIRectangle coords, TClippingStyle clippingStyle, double roundness, TUIBrush brush, TUIPen pen)
		{
		    double radius = Math.Min(coords.Width, coords.Height) / 2 * roundness;

		    TPointF[] d = new TPointF[25];

            d[0] = new TPointF(coords.X + radius, coords.Y);

            AddRoundedSide(d, 1, radius, 1, coords.Width - 2 * radius, 0);
            AddRoundedSide(d, 7, radius, 2, 0, coords.Height - 2 * radius);
            AddRoundedSide(d, 13, radius, 3, -(coords.Width - 2 * radius), 0);
            AddRoundedSide(d, 19, radius, 0, 0, -(coords.Height - 2 * radius));

            canvas.GetSearchUrl(pen, brush, d, clippingStyle);

            return new TUIRectangle(coords.X + radius / 3.0, coords.Y + radius / 3.0, coords.Width - 2 * radius / 3.0,
                                    coords.Height - 2 * radius / 3.0);
		}

        internal void LoadArgs(double offset)
        {
            ReplyError(offset, false);
        }

        /// <summary>
        /// Draws a triangle with its apex on the y1 edge, offset in from x1, and its base along the
        /// y2 edge. FlipH starts from the right edge and negates the offset, which mirrors the apex
        /// position. invertVertical XOR FlipV moves the apex to the bottom edge. For a 100-wide box
        /// at Left 0 with offset 50, the points are (50, Top), (0, Bottom) and (100, Bottom).
        /// </summary>
        internal void ReplyError(double offset, bool invertVertical)
		{
			TPointF[] p = new TPointF[3];

			double x1 = ProcID.FlipH ? OnStage.Right : OnStage.Left;
			double x2 = ProcID.FlipH ? OnStage.Left : OnStage.Right;

			double y1 = (ProcID.FlipV ^ invertVertical) ? OnStage.Bottom : OnStage.Top;
			double y2 = (ProcID.FlipV ^ invertVertical) ? OnStage.Top : OnStage.Bottom;

			double sign = ProcID.FlipH ? -offset : offset;

			p[0] = new TPointF(x1 + sign, y1);
			p[1] = new TPointF(x1, y2) ;
			p[2] = new TPointF(x2, y2);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, p, InvalidSecond);
			}
		}

        /// <summary>
        /// Triangle whose apex sits at the adjust value over 21600 of the width; the default 10800
        /// gives 0.5, the middle. The text rectangle sits in the lower half and slides sideways
        /// with the apex by (pt - 0.5) * Width / 2.
        /// </summary>
        internal TUIRectangle GetJobBuilder()
        {
            double pt = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800) / 21600.0;
            double x = OnStage.Width * pt;

            LoadArgs(x);

            TUIRectangle result = new TUIRectangle(OnStage.Left + (pt - 0.5) * OnStage.Width / 2 + OnStage.Width / 3.65, OnStage.Top + OnStage.Height / 2, OnStage.Width * 0.452054794520548, OnStage.Height * 1 / 3);
            TestMinKey(ref result, OnStage, ProcID);
            return result;
		}

        /// <summary>
        /// Offset 0 puts the apex directly above the base's starting corner, giving a right
        /// triangle.
        /// </summary>
        internal TUIRectangle BuildStatement()
        {
			LoadArgs(0);

            TUIRectangle r = new TUIRectangle(OnStage.Left + OnStage.Width / 8, OnStage.Top + OnStage.Height * 0.58, OnStage.Width * 0.45, OnStage.Height * .325);

			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Ellipse filling OnStage. The text rectangle is inset by a third of each radius, so a 120
        /// by 60 box gives an inner box of 80 by 40.
        /// </summary>
        internal TUIRectangle CreateNullable()
		{
			double width = OnStage.Width / 2;
			double height = OnStage.Height / 2;

			TPointF[] d = GetEllipsePoints(OnStage.X, OnStage.Y, width, height);

            using (TUIBrush b = BuildUp())
            using (TUIPen p = BindWhere())
			{
                ResponseBytes.GetSearchUrl(p, b, d, InvalidSecond);
			}

            return new TUIRectangle(OnStage.X + width / 3, OnStage.Y + height / 3, OnStage.Width - 2 * width / 3, OnStage.Height - 2 * height / 3);
		}

		/// <summary>
		/// Length uses the same size table as the width.
		/// </summary>
		private static double ArrowLength(long value)
		{
			return ArrowWidth(value);
		}

		/// <summary>
		/// Option value 0 gives 1.8, 2 gives 4.2, and 1 or any other value gives 2.8.
		/// </summary>
		private static double ArrowWidth(long value)
		{
			double res = 2.8;
			if (value == 0) res = 1.8;
			else if (value == 2) res = 4.2;

			return res;
		}

        /// <summary>
        /// Draws arrowheads for a straight line from (x1, y1) to (x2, y2). The start arrow's tip is
        /// (x1, y1), aimed from (x2, y2), and the end arrow's tip is (x2, y2), aimed from (x1, y1).
        /// </summary>
        internal static void MakeMacro(SC_ACTION_TYPE canvas, TUIPen pen, TShapeProperties shProp, double x1, double y1, double x2, double y2, TClippingStyle clippingStyle)
		{
            MakeAvailable(canvas, pen, shProp, x1, y1, x2, y2, x2, y2, x1, y1, clippingStyle);
		}

        /// <summary>
        /// Draws arrowheads for a path in the three-point layout. Because the layout repeats
        /// points, it searches inward from each end for the first point that differs, so the arrow
        /// gets a real direction. For points A, A, A, B, …, C, C, the start direction comes from B
        /// and the end direction from the last point before the run of C. Fewer than two points
        /// draws nothing.
        /// </summary>
        internal static void OnRemove(SC_ACTION_TYPE canvas, TUIPen pen, TShapeProperties shProp, TPointF[] points, TClippingStyle clippingStyle)
		{
			int cnt = points.Length;
			if (cnt < 2) return;

			// The loops stop at cnt - 1 and at 0, so a path whose points are all equal still
			// yields valid indexes.
			int first = 1;
			while (first < cnt - 1 && points[first] == points[0]) first++;

			int last = cnt - 1;
			while (last > 0 && points[last] == points[cnt - 1]) last--;

            MakeAvailable(canvas, pen, shProp, points[last].X, points[last].Y, points[cnt - 1].X, points[cnt - 1].Y, points[first].X, points[first].Y, points[0].X, points[0].Y, clippingStyle);
		}

        /// <summary>
        /// Reads the start and end arrowhead styles, each defaulting to 0, and draws each one with
        /// its own length and width options, which default to 1 (size 2.8). The start arrow's tip
        /// is (startToX, startToY) and the end arrow's tip is (endToX, endToY). The From points
        /// only set the direction.
        /// </summary>
        internal static void MakeAvailable(SC_ACTION_TYPE canvas, TUIPen pen, TShapeProperties shProp, double endFromX, double endFromY, double endToX, double endToY, double startFromX, double startFromY, double startToX, double startToY, TClippingStyle clippingStyle)
		{
			TArrowStyle arrow = (TArrowStyle) (int) shProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);

			if (arrow != TArrowStyle.None)
			{
				double length = ArrowLength(shProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
				double width = ArrowWidth(shProp.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                DrawArrow(canvas, pen, startFromX, startFromY, startToX, startToY, arrow, length, width, clippingStyle);
			}

            arrow = (TArrowStyle)(int)shProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

			if (arrow != TArrowStyle.None)
			{
                double length = ArrowLength(shProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                double width = ArrowWidth(shProp.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                DrawArrow(canvas, pen, endFromX, endFromY, endToX, endToY, arrow, length, width, clippingStyle);
			}
		}

        /// <summary>
        /// Straight line between opposite corners of OnStage, with FlipH and FlipV swapping the
        /// ends. The line itself is drawn only when InvalidSecond is 0, while MakeMacro adds
        /// arrowheads in every case. The whole rectangle is returned.
        /// </summary>
        internal TUIRectangle MoreParens()
        {
		    double x1 = ProcID.FlipH ? OnStage.Right : OnStage.Left;
		    double x2 = ProcID.FlipH ? OnStage.Left : OnStage.Right;
		    double y1 = ProcID.FlipV ? OnStage.Bottom : OnStage.Top;
		    double y2 = ProcID.FlipV ? OnStage.Top : OnStage.Bottom;

            using (TUIPen pen = BindWhere())
			{
                if (InvalidSecond == 0) ResponseBytes.CharLeft(pen, x1, y1, x2, y2);
                MakeMacro(ResponseBytes, pen, ProcID, x1, y1, x2, y2, InvalidSecond);
			}

			return OnStage;
		}

        /// <summary>
        /// Diamond through the midpoints of the four sides. Text goes in the middle half of each
        /// dimension.
        /// </summary>
        internal TUIRectangle ExtractDate()
		{
            TPointF[] p = new TPointF[4];

			p[0] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Top);
			p[1] = new TPointF(OnStage.Right, OnStage.Top + OnStage.Height / 2);
			p[2] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Bottom);
			p[3] = new TPointF(OnStage.Left, OnStage.Top + OnStage.Height / 2);
			IsValidName(ref p, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, p, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + OnStage.Width / 4, OnStage.Top + OnStage.Height / 4, OnStage.Width / 2, OnStage.Height / 2);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Parallelogram. The top edge starts p in from the left and the bottom edge ends p in from
        /// the right, where p is the adjust value times the width over 21600. The text rectangle
        /// leaves out the slanted parts by insetting p on both sides.
        /// </summary>
        internal TUIRectangle HandleOrderBy(long defaultAdjust)
		{
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * OnStage.Width / 21600;
            TPointF[] pt = new TPointF[4];

			pt[0] = new TPointF(OnStage.Left + p, OnStage.Top);
			pt[1] = new TPointF(OnStage.Right, OnStage.Top);
			pt[2] = new TPointF(OnStage.Right - p, OnStage.Bottom);
			pt[3] = new TPointF(OnStage.Left , OnStage.Bottom);
            IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + p, OnStage.Top, OnStage.Width - 2 * p, OnStage.Height);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Trapezoid with the full width at the top and the bottom inset by p at each end. When
        /// invert is set, the points go through MatchThis after IsValidName and before drawing.
        /// </summary>
        internal TUIRectangle ParseSpan(long defaultAdjust, bool invert)
		{
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * OnStage.Width / 21600;
            TPointF[] d = new TPointF[4];

			d[0] = new TPointF(OnStage.Left, OnStage.Top);
			d[1] = new TPointF(OnStage.Right, OnStage.Top);
			d[2] = new TPointF(OnStage.Right - p, OnStage.Bottom);
			d[3] = new TPointF(OnStage.Left + p, OnStage.Bottom);
            IsValidName(ref d, OnStage, ProcID);

            if (invert) MatchThis(ref d, OnStage);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, d, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + p, OnStage.Top, OnStage.Width - 2 * p, OnStage.Height);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Octagon with corners cut by p, which scales with the shorter side. The default 6171 on a
        /// shorter side of 100 gives p of about 28.6. The text rectangle is inset by p / 2.
        /// </summary>
        internal TUIRectangle TestReverse()
        {
			double width = Math.Min(OnStage.Width, OnStage.Height);
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6171)  * width / 21600;
            TPointF[] pt = new TPointF[8];

			pt[0] = new TPointF(OnStage.Left + p, OnStage.Top);
			pt[1] = new TPointF(OnStage.Right - p, OnStage.Top);
			pt[2] = new TPointF(OnStage.Right , OnStage.Top + p);
			pt[3] = new TPointF(OnStage.Right , OnStage.Bottom - p);
			pt[4] = new TPointF(OnStage.Right - p, OnStage.Bottom);
			pt[5] = new TPointF(OnStage.Left + p, OnStage.Bottom);
			pt[6] = new TPointF(OnStage.Left , OnStage.Bottom - p);
			pt[7] = new TPointF(OnStage.Left , OnStage.Top + p);
            IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

			TUIRectangle r = new TUIRectangle(OnStage.Left + p / 2, OnStage.Top + p / 2, OnStage.Width - p, OnStage.Height - p);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Hexagon with points at the middle of the left and right sides. The top and bottom edges
        /// are inset by p, a fraction of the width.
        /// </summary>
        internal TUIRectangle CloseBlock(long defaultAdjust)
		{
			double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) * OnStage.Width / 21600;
            TPointF[] pt = new TPointF[6];

			pt[0] = new TPointF(OnStage.Left + p, OnStage.Top);
			pt[1] = new TPointF(OnStage.Right - p, OnStage.Top);
			pt[2] = new TPointF(OnStage.Right, OnStage.Top + OnStage.Height / 2);
			pt[3] = new TPointF(OnStage.Right - p, OnStage.Bottom);
			pt[4] = new TPointF(OnStage.Left + p, OnStage.Bottom);
			pt[5] = new TPointF(OnStage.Left, OnStage.Top + OnStage.Height / 2);
            IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + p / 2, OnStage.Top + p / 2, OnStage.Width - p, OnStage.Height - p);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Pentagon with its apex at the top center, side corners 3/8 of the way down, and base
        /// corners 6/31 of the width in from each side.
        /// </summary>
        internal TUIRectangle Serializers()
        {
		    double yHeight = OnStage.Height * 3.0 / 8.0;

            double xWidth = OnStage.Width * 6 / 31.0;
            TPointF[] pt = new TPointF[5];

            pt[0] = new TPointF(OnStage.Left + OnStage.Width / 2.0, OnStage.Top);
            pt[1] = new TPointF(OnStage.Right, OnStage.Top + yHeight);
            pt[2] = new TPointF(OnStage.Right - xWidth, OnStage.Bottom);
            pt[3] = new TPointF(OnStage.Left + xWidth, OnStage.Bottom);
            pt[4] = new TPointF(OnStage.Left, OnStage.Top + yHeight);
			IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + xWidth, OnStage.Top + yHeight * 2 / 3.0, OnStage.Width - 2 * xWidth, OnStage.Height - yHeight * 2 / 3.0);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Plus sign of 12 points. p-by-p squares are cut from each corner, with p taken from the
        /// shorter side (the default 5400 gives a quarter). On a 100 by 80 box p is 20, and the
        /// text goes in the center square, inset 20 on every side.
        /// </summary>
        internal TUIRectangle SetCapped()
        {
			double width = Math.Min(OnStage.Width, OnStage.Height);
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)  * width / 21600;
            TPointF[] pt = new TPointF[12];

			pt[0] = new TPointF(OnStage.Left + p, OnStage.Top);
			pt[1] = new TPointF(OnStage.Right - p, OnStage.Top);
			pt[2] = new TPointF(OnStage.Right - p, OnStage.Top + p);
			pt[3] = new TPointF(OnStage.Right, OnStage.Top + p);
			pt[4] = new TPointF(OnStage.Right, OnStage.Bottom - p);
			pt[5] = new TPointF(OnStage.Right - p, OnStage.Bottom - p);
			pt[6] = new TPointF(OnStage.Right - p, OnStage.Bottom );
			pt[7] = new TPointF(OnStage.Left + p, OnStage.Bottom );
			pt[8] = new TPointF(OnStage.Left + p, OnStage.Bottom - p);
			pt[9] = new TPointF(OnStage.Left, OnStage.Bottom - p);
			pt[10] = new TPointF(OnStage.Left, OnStage.Top + p);
			pt[11] = new TPointF(OnStage.Left + p, OnStage.Top + p);
            IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left + p, OnStage.Top + p, OnStage.Width - 2 * p, OnStage.Height - 2 * p);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Cylinder with ellipse height p, the adjust value times the height (a quarter by
        /// default). d is the 19-point body: it starts on the left side level with the bottom
        /// ellipse's center, goes up, over the back of the top ellipse, down the right side and
        /// round the front of the bottom. top is the front half of the top ellipse. It is stroked
        /// without a brush after the body, only when OnRowChanging allows.
        /// </summary>
        internal TUIRectangle HasWildcards()
        {
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * OnStage.Height / 21600;
            TPointF[] d = new TPointF[19];

			d[0] = new TPointF(OnStage.X, OnStage.Bottom - p / 2);
			AddEllipticSide(d, 1, OnStage.Width / 2, p / 2, 0, 0, -(OnStage.Height-p));
			AddQuarterEllipse(d, 7, OnStage.Width / 2, p / 2, 1);
			AddEllipticSide(d, 10, OnStage.Width / 2, p / 2, 2, 0, OnStage.Height - p);
			AddQuarterEllipse(d, 16, OnStage.Width / 2, p / 2, 3);
            IsValidName(ref d, OnStage, ProcID);

            TPointF[] top = new TPointF[7];
            top[0] = new TPointF(OnStage.Right, OnStage.Top + p/2);
            AddQuarterEllipse(top, 1, OnStage.Width/2, p/2, 2);
            AddQuarterEllipse(top,4, OnStage.Width/2, p/2, 3);
            IsValidName(ref top, OnStage, ProcID);
			
            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, d, InvalidSecond);
				if (OnRowChanging(b != null))
				{
                    ResponseBytes.GetSearchUrl(pen, null, top, InvalidSecond);
				}
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left, OnStage.Top + p, OnStage.Width, OnStage.Height - p * 3 / 2);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Lightens or darkens one 0 to 255 color channel. Shades 1 and 2 lighten, -1 and -2
        /// darken, any other shade keeps the value, and the result is clamped to 0..255. For a
        /// channel of 100, shade 2 gives 162, shade 1 gives 130, shade -1 gives 80 and shade -2
        /// gives 60.
        /// </summary>
        internal static int ToTypeSystem(int colorComponent, int shade)
        {
            int result = colorComponent;
            switch (shade)
            {
                    case 2:
                    result = (int) Math.Round(101.49 + colorComponent * 0.6047);
                    break;
                
                    case 1:
                    result = (int) Math.Ceiling(colorComponent + 50 - colorComponent/5.0);
                    break;
                
                    case -1:
                    result = (int)Math.Round(0.1113 + colorComponent * .8031);
                    break;

                    case -2:
                    result = (int)Math.Round(-0.1184 + colorComponent * 0.6);
                    break;
            }

            if (result > 255) return 255;
            if (result < 0) return 0;
            return result;
        } 
 
        /// <summary>
        /// Same as GetShadedBrushIfNeeded with the mode fixed to BehaviorSpec.MissCount.
        /// </summary>
        private static TUIBrush GetShadedBrush(TUIBrush brush, ref TUIBrush newBrush, int shade)
        {
            return GetShadedBrushIfNeeded(brush, ref newBrush, shade, BehaviorSpec.MissCount);
        }

        /// <summary>
        /// Returns brush unchanged unless mode is BehaviorSpec.ModelName and the brush is solid. In
        /// that case it creates a shaded copy with the same alpha, stores it in newBrush and
        /// returns it. Callers pass newBrush as null and dispose it afterwards when it has been
        /// set. In every other case the returned value is the caller's own brush and must not be
        /// disposed.
        /// </summary>
        private static TUIBrush GetShadedBrushIfNeeded(TUIBrush brush, ref TUIBrush newBrush, int shade, BehaviorSpec mode)
        {
            if (mode != BehaviorSpec.ModelName) return brush;

			TUISolidBrush sb = brush as TUISolidBrush;

            if (sb != null)
            {
                TUIColor col = sb.Color;
                newBrush = TUISolidBrush.Create(TUIColor.FromArgb(col.A,
                    ToTypeSystem(col.R, shade),
                    ToTypeSystem(col.G, shade),
                    ToTypeSystem(col.B, shade)));
                
                return newBrush;
            }
            return brush;
        }

        /// <summary>
        /// Cube: a front face, then a top face shaded +1 and a right face shaded -1 when
        /// Observable.LineBottom is the ModelName mode; otherwise all faces use the plain brush. p
        /// is the depth, the adjust value times the shorter side (a quarter by default). The text
        /// goes in the front face.
        /// </summary>
        internal TUIRectangle SetBoundary()
        {
			double width = Math.Min(OnStage.Width, OnStage.Height);
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * width / 21600;
            TPointF[] pt = new TPointF[4];

			pt[0] = new TPointF(OnStage.Left, OnStage.Top + p);
			pt[1] = new TPointF(OnStage.Right - p, OnStage.Top + p);
			pt[2] = new TPointF(OnStage.Right - p, OnStage.Bottom);
			pt[3] = new TPointF(OnStage.Left, OnStage.Bottom);
            IsValidName(ref pt, OnStage, ProcID);

            TPointF[] p2 = new TPointF[4];
            p2[0] = new TPointF(OnStage.Left, OnStage.Top + p);
            p2[1] = new TPointF(OnStage.Right - p, OnStage.Top + p);
            p2[2] = new  TPointF(OnStage.Right, OnStage.Top);
            p2[3] = new TPointF(OnStage.Left + p, OnStage.Top);
            IsValidName(ref p2, OnStage, ProcID);

            TPointF[] p3 = new TPointF[4];
            p3[0] = new TPointF(OnStage.Right-p, OnStage.Top + p);
            p3[1] = new TPointF(OnStage.Right, OnStage.Top);
            p3[2] = new TPointF(OnStage.Right, OnStage.Bottom - p);
            p3[3] = new TPointF(OnStage.Right - p, OnStage.Bottom);
            IsValidName(ref p3, OnStage, ProcID);

			
            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);

                // Each shaded face has its own try/finally, so a created brush is disposed even
                // when drawing throws. shaded is reset to null before reuse so that a finally
                // never disposes the same brush twice.
                TUIBrush shaded = null;
                try
                {
                    TUIBrush b2 = GetShadedBrushIfNeeded(b, ref shaded, 1, Observable.LineBottom);
                    ResponseBytes.AppRelative(pen, b2, p2, InvalidSecond);
                }
                finally
                {
                    if (shaded != null) shaded.Dispose();
                }

                shaded = null;
                try
                {
                    TUIBrush b3 = GetShadedBrushIfNeeded(b, ref shaded, -1, Observable.LineBottom);
                    ResponseBytes.AppRelative(pen, b3, p3, InvalidSecond);
                }
                finally
                {
                    if (shaded != null) shaded.Dispose();
                }
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left, OnStage.Top + p, OnStage.Width - p, OnStage.Height - p);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Bevel. When Observable.LineBottom is 0 it draws an inner rectangle inset by p and four
        /// edge trapezoids in different shades; otherwise it draws only the outer rectangle. p
        /// defaults to 2700/21600 of the shorter side, so a shorter side of 80 gives 10.
        /// </summary>
        internal TUIRectangle SpeedTest()
        {
			double width = Math.Min(OnStage.Width, OnStage.Height);
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2700)  * width / 21600;

            if (Observable.LineBottom == 0)
            {
                TPointF[] pt = new TPointF[4];

                pt[0] = new TPointF(OnStage.Left + p, OnStage.Top + p);
                pt[1] = new TPointF(OnStage.Right - p, OnStage.Top + p);
                pt[2] = new TPointF(OnStage.Right - p, OnStage.Bottom - p);
                pt[3] = new TPointF(OnStage.Left + p, OnStage.Bottom - p);
                IsValidName(ref pt, OnStage, ProcID);

                TPointF[] p2 = new TPointF[4];
                p2[0] = new TPointF(OnStage.Left, OnStage.Top);
                p2[1] = new TPointF(OnStage.Right, OnStage.Top);
                p2[2] = new TPointF(OnStage.Right - p, OnStage.Top + p);
                p2[3] = new TPointF(OnStage.Left + p, OnStage.Top + p);
                IsValidName(ref p2, OnStage, ProcID);

                TPointF[] p3 = new TPointF[4];
                p3[0] = new TPointF(OnStage.Right, OnStage.Top);
                p3[1] = new TPointF(OnStage.Right, OnStage.Bottom);
                p3[2] = new TPointF(OnStage.Right - p, OnStage.Bottom - p);
                p3[3] = new TPointF(OnStage.Right - p, OnStage.Top + p);
                IsValidName(ref p3, OnStage, ProcID);

                TPointF[] p4 = new TPointF[4];
                p4[0] = new TPointF(OnStage.Right, OnStage.Bottom);
                p4[1] = new TPointF(OnStage.Left, OnStage.Bottom);
                p4[2] = new TPointF(OnStage.Left + p, OnStage.Bottom - p);
                p4[3] = new TPointF(OnStage.Right - p, OnStage.Bottom - p);
                IsValidName(ref p4, OnStage, ProcID);

                TPointF[] p5 = new TPointF[4];
                p5[0] = new TPointF(OnStage.Left, OnStage.Bottom);
                p5[1] = new TPointF(OnStage.Left, OnStage.Top);
                p5[2] = new TPointF(OnStage.Left + p, OnStage.Top + p);
                p5[3] = new TPointF(OnStage.Left + p, OnStage.Bottom - p);
                IsValidName(ref p5, OnStage, ProcID);


                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
                {
                    ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);

                    // The top face uses shade 1 and the right face shade -2 through the mode test.
                    // The bottom (-1) and left (2) faces go through GetShadedBrush with its fixed
                    // mode.
                    TUIBrush shaded = null;
                    try
                    {
                        TUIBrush b2 = GetShadedBrushIfNeeded(b, ref shaded, 1, Observable.LineBottom);
                        ResponseBytes.AppRelative(pen, b2, p2, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }

                    shaded = null;
                    try
                    {
                        TUIBrush b3 = GetShadedBrushIfNeeded(b, ref shaded, -2, Observable.LineBottom);
                        ResponseBytes.AppRelative(pen, b3, p3, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }

                    shaded = null;
                    try
                    {
                        TUIBrush b4 = GetShadedBrush(b, ref shaded, -1);
                        ResponseBytes.AppRelative(pen, b4, p4, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }

                    shaded = null;
                    try
                    {
                        TUIBrush b5 = GetShadedBrush(b, ref shaded, 2);
                        ResponseBytes.AppRelative(pen, b5, p5, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }
                }
            }
            else
            {
                TPointF[] gray = new TPointF[4];
                gray[0] = new TPointF(OnStage.Left, OnStage.Top);
                gray[1] = new TPointF(OnStage.Right, OnStage.Top);
                gray[2] = new TPointF(OnStage.Right, OnStage.Bottom);
                gray[3] = new TPointF(OnStage.Left, OnStage.Bottom);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
                {
                    ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
                }
            }

            TUIRectangle r = new TUIRectangle(OnStage.Left + p, OnStage.Top + p, OnStage.Width - 2 * p, OnStage.Height - 2 * p);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Rectangle with a folded bottom-right corner. The default adjust 18900 gives max = 1 -
        /// 18900/21600 = 0.125, so the fold takes an eighth of the width and height. pt is the
        /// outline with that corner cut off, and the text rectangle leaves out the fold's height.
        /// </summary>
        internal TUIRectangle ShowMenu()
        {
			double max = 1 - ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 18900)/21600.0;

			double xOffset = max * OnStage.Width;
			double yOffset = max * OnStage.Height;

            TPointF[] pt = new TPointF[5];

            pt[0] = new TPointF(OnStage.Left, OnStage.Top);
			pt[1] = new TPointF(OnStage.Right, OnStage.Top);
			pt[2] = new TPointF(OnStage.Right, OnStage.Bottom - yOffset);
			pt[3] = new TPointF(OnStage.Right - xOffset, OnStage.Bottom);
			pt[4] = new TPointF(OnStage.Left , OnStage.Bottom); 
            IsValidName(ref pt, OnStage, ProcID);

			
			// The fold flap is one curved piece from the cut's upper end, followed by a straight
			// piece written as a repeated point, an end point and the end again. It is drawn with
			// shade -1 only when OnRowChanging allows.
			TPointF[] ptS = new TPointF[7];
			ptS[0] = new TPointF(OnStage.Right, OnStage.Bottom - yOffset);
			ptS[1] = new TPointF(OnStage.Right - xOffset * 2/4.0, OnStage.Bottom - yOffset * 3/4.0);
			ptS[2] = new TPointF(OnStage.Right - xOffset * 3/4.0, OnStage.Bottom - yOffset * 7/8.0);
			ptS[3] = new TPointF(OnStage.Right - xOffset * 3/4.0, OnStage.Bottom - yOffset);
			ptS[4] = ptS[3];
			ptS[5] = new TPointF(OnStage.Right - xOffset, OnStage.Bottom);
			ptS[6] = ptS[5];

			IsValidName(ref ptS, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
				if (OnRowChanging(b != null))
				{
                    TUIBrush shaded = null;
                    try
                    {
                        TUIBrush b2 = GetShadedBrush(b, ref shaded, -1);
                        ResponseBytes.GetSearchUrl(pen, b2, ptS, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }
				}
			}

            TUIRectangle r = new TUIRectangle(OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height - yOffset);
			TestMinKey(ref r, OnStage, ProcID);
			return r;
		}

        /// <summary>
        /// Smiley face: an outer ellipse, two eyes and a mouth. smileOffset is (adjust - 16500) /
        /// 10000 times the height. The default 17400 gives 0.09 of the height: a positive value
        /// makes a smile that dips below the mouth line at 3/4 height, and a negative value makes a
        /// frown that rises above it.
        /// </summary>
        internal TUIRectangle BusyTimeout()
        {
			double smileOffset = (ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 17400) - 16500)/10000.0 * OnStage.Height;

            double w = OnStage.Width / 2;
            double h = OnStage.Height / 2;

            TPointF[] d = GetEllipsePoints(OnStage.X, OnStage.Y, w, h);
            double dist13 = w * 2 / 17;
            double dist13b = h * 2 / 17;

            // The left eye's box starts at 9/31 of the width and 5/17 of the height, with radii
            // 2/17 of the half-width and half-height. The right eye mirrors each point across the
            // vertical center line using x' = Left + Right - x, before both eyes go through
            // IsValidName.
            TPointF[] f3 = GetEllipsePoints(OnStage.X + OnStage.Width * 9.0 / 31, OnStage.Y + OnStage.Height * 5.0 / 17, dist13, dist13b);
            TPointF[] f4 = new TPointF[f3.Length];

            for (int i = 0; i < f3.Length; i++)
            {
                f4[i] = new TPointF(OnStage.Left + OnStage.Right - f3[i].X, f3[i].Y);
            }

            IsValidName(ref f3, OnStage, ProcID);
            IsValidName(ref f4, OnStage, ProcID);

            double offsetXface = OnStage.Width / 4;
            // The mouth is two quarter ellipses, each a quarter of the width wide and
            // |smileOffset| tall, running from one side to the middle and back out. A smile starts
            // on the right with quadrants 2 then 3, curving down and back up. A frown starts on
            // the left with quadrants 0 then 1.
            double xface = smileOffset < 0 ? OnStage.Left + offsetXface : OnStage.Right -offsetXface;

            TPointF[] face = new TPointF[7]; 
            face[0] = new TPointF(xface, OnStage.Top + OnStage.Height * 3.0/4);
            int start = smileOffset < 0 ? 0 : 2;
            int end = smileOffset < 0 ? 1 : 3;

            AddQuarterEllipse(face, 1, OnStage.Width / 2 - offsetXface, Math.Abs(smileOffset), start);
            AddQuarterEllipse(face, 4, OnStage.Width / 2 - offsetXface, Math.Abs(smileOffset), end);
            // Places the outer middle points on the mouth's two end points, so the curve has no
            // pull at its corners.
            face[1] = face[0];
            face[face.Length - 2] = face[face.Length - 1];
            IsValidName(ref face, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
				ResponseBytes.GetSearchUrl(pen, b, d, InvalidSecond);
				if (OnRowChanging(b != null))
				{
					ResponseBytes.GetSearchUrl(pen, null, face, InvalidSecond);
                    TUIBrush shaded = null;
                    try
                    {
                        TUIBrush b2 = GetShadedBrush(b, ref shaded, -1);                    
                        ResponseBytes.GetSearchUrl(pen, b2, f3, InvalidSecond);
                        ResponseBytes.GetSearchUrl(pen, b2, f4, InvalidSecond);
                    }
                    finally
                    {
                        if (shaded != null) shaded.Dispose();
                    }
				}
			}

            return new TUIRectangle(OnStage.X + w/3, OnStage.Y + h/3, OnStage.Width - 2 * w/3, OnStage.Height - 2 * h/3);
		}

        /// <summary>
        /// Ring: the outer ellipse with the inner one cut out. p = 0.5 - adjust / 21600; the
        /// default 5400 gives 0.25, so the inner radii are a quarter of the width and height. The
        /// inner box starts at the center minus those radii.
        /// </summary>
        internal TUIRectangle SendMsgMessage()
        {
            double w = OnStage.Width / 2;
            double h = OnStage.Height / 2;
			double p = 0.5 - ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)/21600.0;
			double p2 = p * OnStage.Width;
			double p3 = p * OnStage.Height;

            TPointF[] d1 = GetEllipsePoints(OnStage.X, OnStage.Y, w, h);
            TPointF[] d2 = GetEllipsePoints(OnStage.X + w - p2, OnStage.Y + h - p3, p2, p3);

			using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                // With Include, the outer ellipse is added and the inner one is added with
                // Exclude. With Exclude, nothing is drawn. Any other style opens a canvas state,
                // excludes the inner ellipse, draws the outer one and closes the state. It then
                // strokes the inner ellipse on its own without a brush, so the hole also gets an
                // outline.
                switch (InvalidSecond)
				{
                    case TClippingStyle.Include:
                        ResponseBytes.GetSearchUrl(pen, b, d1, InvalidSecond);
                        ResponseBytes.GetSearchUrl(pen, b, d2, TClippingStyle.Exclude);
						break;


                    case TClippingStyle.Exclude:
						break;

					default:
                        ResponseBytes.GetMemberMap();
						try
						{
                            ResponseBytes.GetSearchUrl(pen, b, d2, TClippingStyle.Exclude);
                            ResponseBytes.GetSearchUrl(pen, b, d1, InvalidSecond);
						} finally
						{
                            ResponseBytes.BlockAndBail();
						}

                        ResponseBytes.GetSearchUrl(pen, null, d2, InvalidSecond);
												
						break;
				}
			}

            return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 2 * w / 3, OnStage.Height - 2 * h / 3);
		}

        /// <summary>
        /// No-entry symbol: a ring as in SendMsgMessage plus a diagonal bar. The ring thickness is
        /// 2 * adjust / 21600 of the half size. The default 2400 gives about 0.222, so the inner
        /// radii are about 0.778 of the outer ones.
        /// </summary>
        internal TUIRectangle BogusOneInput()
        {
            double w = OnStage.Width / 2;
            double h = OnStage.Height / 2;
			double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0 * 2;
			double p2 = (1 - p) * OnStage.Width/2;
			double p3 = (1 - p) * OnStage.Height/2;

            TPointF[] d1 = GetEllipsePoints(OnStage.X, OnStage.Y, w, h);
            TPointF[] d2 = GetEllipsePoints(OnStage.X + w-p2, OnStage.Y + h - p3, p2, p3);

			// The bar is a four-point band from top-left to bottom-right. Its corner offsets p4
			// and p5 are 2/3 of the ring thickness in each direction.
			TPointF[] upper = new TPointF[4];
            double p4 = (w - p2)*2/3;
            double p5 = (h - p3)*2/3;

			upper[0] = new TPointF(OnStage.Left + p4, OnStage.Top);
			upper[1] = new TPointF(OnStage.Right, OnStage.Bottom - p5);
			upper[2] = new TPointF(OnStage.Right - p4, OnStage.Bottom);
            upper[3] = new TPointF(OnStage.Left, OnStage.Top + p5);
            IsValidName(ref upper, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
				switch (InvalidSecond)
				{
					case TClippingStyle.Include:
						ResponseBytes.GetSearchUrl(pen, b, d1, InvalidSecond);
						ResponseBytes.GetSearchUrl(pen, b, d2, TClippingStyle.Exclude);
						break;

					case TClippingStyle.Exclude:
						break;

					// For any other clipping style, three canvas states are used in turn. The
					// first draws the ring as the outer ellipse with the inner one excluded. The
					// second strokes the inner ellipse with the bar excluded. The third draws the
					// bar after the inner ellipse is added with Include. Each GetMemberMap has its
					// BlockAndBail in a finally.
					default:
                        ResponseBytes.GetMemberMap();
						try
						{
                            ResponseBytes.GetSearchUrl(pen, b, d2, TClippingStyle.Exclude);
                            ResponseBytes.GetSearchUrl(pen, b, d1, InvalidSecond);
						} finally
						{
                            ResponseBytes.BlockAndBail();
						}

                        ResponseBytes.GetMemberMap();
						try
						{
                            ResponseBytes.AppRelative(pen, ResponseBytes.Operands, upper, TClippingStyle.Exclude);
                            ResponseBytes.GetSearchUrl(pen, null, d2, InvalidSecond);
						}
						finally
						{
                            ResponseBytes.BlockAndBail();
						}

                        ResponseBytes.GetMemberMap();
						try
						{
                            ResponseBytes.GetSearchUrl(pen, ResponseBytes.Operands, d2, TClippingStyle.Include);
                            ResponseBytes.AppRelative(pen, b, upper, InvalidSecond);						
						}
						finally
						{
                            ResponseBytes.BlockAndBail();
						}
						break;
				}
			}

            return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 2 * w / 3, OnStage.Height - 2 * h / 3);
		}

        /// <summary>
        /// Heart. The first 13 points trace the left half, from the bottom tip over the left lobe
        /// to the top center notch. The loop fills the remaining points with mirror images, so the
        /// right half retraces the left in reverse and ends back at the tip. The text rectangle
        /// covers the middle half of the width, starting 1/8 of the height down.
        /// </summary>
        internal TUIRectangle Commands1()
        {
			TPointF[] pt = new TPointF[25];

			pt[0] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Bottom);
			pt[1] = pt[0];

			pt[2] = new TPointF(OnStage.Left + OnStage.Width / 40, OnStage.Top + OnStage.Height * 17.0 / 48);
			pt[3] = pt[2];
			pt[4] = new TPointF(OnStage.Left, OnStage.Top + OnStage.Height * 13.0 / 48);

			pt[5] = new TPointF(OnStage.Left + OnStage.Width * 0 / 80.0, OnStage.Top + OnStage.Height * 8.0 / 48);
			pt[6] = new TPointF(OnStage.Left + OnStage.Width * 7 / 80.0, OnStage.Top + OnStage.Height * 3.0 / 48);
			pt[7] = new TPointF(OnStage.Left + OnStage.Width * 14 / 80.0, OnStage.Top + OnStage.Height * 1.0 / 48);

			pt[8] = new TPointF(OnStage.Left + OnStage.Width / 4, OnStage.Top);
			pt[9] = new TPointF(OnStage.Left + OnStage.Width / 4, OnStage.Top);
			pt[10] = new TPointF(OnStage.Left + OnStage.Width / 4, OnStage.Top);
			pt[11] = new TPointF(OnStage.Left + OnStage.Width * 64 / 160.0, OnStage.Top);
			pt[12] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Top + OnStage.Height * 5 / 48.0);

            // The loop starts at (25 + 1) / 2 = 13. Point j copies point 24 - j with x mirrored as
            // Left + Right - x, so point 13 mirrors point 11 and point 24 mirrors the tip at point
            // 0.
            for (int j = (pt.Length + 1) / 2; j < pt.Length; j++)
            {
                pt[j] = new TPointF(OnStage.Left + OnStage.Right - pt[pt.Length - 1 - j].X, pt[pt.Length - 1 - j].Y);
            }

			IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
			    
                ResponseBytes.GetSearchUrl(pen, b, pt, InvalidSecond);
			}

            TUIRectangle result = new TUIRectangle(OnStage.X + OnStage.Width / 4, OnStage.Y + OnStage.Height / 8, OnStage.Width / 2, OnStage.Height / 2);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Lightning bolt: 11 fixed points on a 58 by 44 grid scaled to OnStage and drawn as one
        /// polygon. The text goes in a small box near the middle.
        /// </summary>
        internal TUIRectangle GenerateCall()
        {
			TPointF[] pt = new TPointF[11];
			pt[0] = new TPointF(OnStage.Left, OnStage.Top + OnStage.Height * 8.0 / 44);
			pt[1] = new TPointF(OnStage.Left + OnStage.Width * 22.8 / 58, OnStage.Top);
			pt[2] = new TPointF(OnStage.Left + OnStage.Width * 34.5 / 58, OnStage.Top + OnStage.Height * 12.2 / 44);
			pt[3] = new TPointF(OnStage.Left + OnStage.Width * 29.8 / 58, OnStage.Top + OnStage.Height * 13.9 / 44);
			pt[4] = new TPointF(OnStage.Left + OnStage.Width * 44.5 / 58, OnStage.Top + OnStage.Height *24.4 / 44);
			pt[5] = new TPointF(OnStage.Left + OnStage.Width * 39.6 / 58, OnStage.Top + OnStage.Height * 26.1 / 44);
			pt[6] = new TPointF(OnStage.Right, OnStage.Bottom);
			pt[7] = new TPointF(OnStage.Left + OnStage.Width * 26.9 / 58, OnStage.Top + OnStage.Height * 30.2 / 44);
			pt[8] = new TPointF(OnStage.Left + OnStage.Width * 32.6 / 58, OnStage.Top + OnStage.Height * 28.2 / 44);
			pt[9] = new TPointF(OnStage.Left + OnStage.Width * 13.5 / 58, OnStage.Top + OnStage.Height * 19.6 / 44);
			pt[10] = new TPointF(OnStage.Left + OnStage.Width * 20.3 / 58, OnStage.Top + OnStage.Height * 17 / 44);

			IsValidName(ref pt, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            TUIRectangle result = new TUIRectangle(OnStage.X + OnStage.Width * 13.0 / 32, OnStage.Y + OnStage.Height / 2.96, OnStage.Width * 0.245, OnStage.Height / 3.2);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Rotates each source point by angle radians about (centerX, centerY) and writes the
        /// result into dest, which must be at least as long as source. The sine terms are scaled by
        /// xScale and yScale so the rotation follows the box's aspect ratio. In a 200 by 100 box
        /// with xScale 2 and yScale 0.5, a point 50 above the center turned by 90 degrees lands 100
        /// to its right, on the right edge.
        /// </summary>
        private static void RotatePoints(TPointF[] source, ref TPointF[] dest, double centerX, double centerY, double angle, double yScale, double xScale)
		{
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);

			for (int i = 0; i < source.Length; i++)
			{
				dest[i].X = centerX + (source[i].X - centerX) * cos - (source[i].Y - centerY) * sin * xScale;
				dest[i].Y = centerY + (source[i].X - centerX) * sin * yScale + (source[i].Y - centerY) * cos;
			}		
		}

        /// <summary>
        /// Sun: a central circle and eight ray triangles. With the default p of 0.25, the circle's
        /// radii are a quarter of the width and height and its box starts a quarter in, which
        /// centers it. The top ray's tip is at the top center, and its base lies 4/5 of the way
        /// down to the circle with half-width xOffset / 4. The loop draws seven rotated copies at
        /// 45-degree steps.
        /// </summary>
        internal TUIRectangle MediaBubbling2()
		{
            double p = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)/21600.0;

            double xOffset = (0.5 - p) * OnStage.Width;
            double yOffset = (0.5 - p) * OnStage.Height;

            double w2 = p * OnStage.Width;
            double h2 = p * OnStage.Height;

            TPointF[] circle = GetEllipsePoints(OnStage.X + w2, OnStage.Y + h2, xOffset, yOffset);
            TPointF[] ptS = new TPointF[3];
			ptS[0] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Top);
			ptS[1] = new TPointF(OnStage.Left + OnStage.Width / 2 - xOffset / 4, OnStage.Top +  h2 * 4.0/5);
			ptS[2] = new TPointF(OnStage.Left + OnStage.Width / 2 + xOffset / 4, OnStage.Top + h2 * 4.0 / 5);


            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{				
				ResponseBytes.GetSearchUrl(pen, b, circle, InvalidSecond);
                ResponseBytes.AppRelative(pen, b, ptS, InvalidSecond);

                TPointF[] temp = new TPointF[3];

                // Aspect ratios for RotatePoints. A zero width or height gives 0 instead of
                // dividing by zero.
                double ry = OnStage.Width > 0? OnStage.Height / OnStage.Width:0;
                double rx = OnStage.Height > 0 ? OnStage.Width / OnStage.Height : 0;

				// Starts at 1 because the unrotated top ray was already drawn, so i = 1 to 7
				// covers the other seven directions.
				for(int i = 1; i < 8; i++)
				{
					double rad = i*Math.PI/4;
					RotatePoints(ptS, ref temp, OnStage.Left + OnStage.Width/2, OnStage.Top + OnStage.Height/2, rad, ry, rx);
                    ResponseBytes.AppRelative(pen, b, temp, InvalidSecond);
				}
			}

            return new TUIRectangle(OnStage.X + w2 + xOffset/3, OnStage.Y + h2 + yOffset/3, OnStage.Width - 2*w2 - 2*xOffset/3, OnStage.Height - 2*h2 - 2*yOffset/3);
		}

		/// <summary>
		/// Crescent moon: an outer half ellipse spanning the full width on the left, and an inner
		/// arc (1 - p1) of the width wide, mirrored so it also bulges left. With the default p1 of
		/// 0.5, the inner arc reaches the middle of the box.
		/// </summary>
		internal TUIRectangle AddBefore()
		{
			double p1 = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800)/21600.0;

            double offsetLeft = (1 - p1) * OnStage.Width;

            TPointF[] ptF = new TPointF[13];

            double x1 = OnStage.Width;
			double y1 = OnStage.Height/2;
			ptF[0] = new TPointF(OnStage.Left + x1, OnStage.Bottom);
			AddQuarterEllipse(ptF, 1, x1, y1, 3);
			AddQuarterEllipse(ptF, 4, x1, y1, 0);

			double x2 = offsetLeft;

			AddQuarterEllipse(ptF, 7, x2, y1, 1);
			AddQuarterEllipse(ptF, 10, x2, y1, 2);

			// ptF[6] is the top-right corner, where the outer half ellipse ends. Reflecting points
			// 7 to 12 about its x turns the inner quarters, which were built going right, into
			// ones that bulge left.
			double mRef = ptF[6].X;
            int num = ptF.Length;
			for (int i = 7; i < num; i++)
			{
                ptF[i].X = 2 * mRef - ptF[i].X;
			}

            IsValidName(ref ptF, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, ptF, InvalidSecond);
			}

			// The text box starts a sixth of the width in and ends where the inner arc reaches
			// furthest left, covering the middle half of the height.
			TUIRectangle result = new TUIRectangle(OnStage.X + x1 / 6, OnStage.Y + OnStage.Height / 4, OnStage.Width - offsetLeft - x1 / 6, OnStage.Height / 2);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Curved connector: a quarter ellipse spanning OnStage from (x1, y1) to (x2, y2), with
        /// FlipH and FlipV swapping the corners. The quadrant is chosen so the arc always leaves
        /// (x1, y1) horizontally and meets (x2, y2) vertically. For that reason the start arrow is
        /// aimed along y1 and the end arrow down x2. The whole rectangle is returned.
        /// </summary>
        internal TUIRectangle NextLeaf()
        {
            double x1 = ProcID.FlipH ? OnStage.Right : OnStage.Left;
            double x2 = ProcID.FlipH ? OnStage.Left : OnStage.Right;

            double y1 = ProcID.FlipV ? OnStage.Bottom : OnStage.Top;
            double y2 = ProcID.FlipV ? OnStage.Top : OnStage.Bottom;

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                // With a brush, three more points continue the path to the corner (x1, y2) before
                // it closes. Without a brush the array holds only the start point and one quarter.
                int num = b != null ? 3 : 0;
                TPointF[] d = new TPointF[4 + num];

				int quadrant = 0;
				if (x1 <= x2)
				{	
					//first is from left
                    if (y2 > y1) quadrant = 1;
                    else quadrant = 2;
				}
				else
				{
                   if (y2 > y1) quadrant = 0;
                   else quadrant = 3;
				}

				if (quadrant == 1 || quadrant == 3)
				{
					d[0] = new TPointF(x1, y1);
				}
				else
				{
					d[0] = new TPointF(x2, y2);
				}

				AddQuarterEllipse(d, 1, OnStage.Width, OnStage.Height, quadrant);     
        
				if (num > 0) // create first segment again for arrows
                {
                    d[4] = new TPointF(x1, y2);
                    d[5] = new TPointF(x1, y2);
                    d[6] = new TPointF(x1, y2);
                }

                ResponseBytes.GetSearchUrl(pen, b, d, InvalidSecond);

                TArrowStyle arrow = (TArrowStyle) (int) ProcID.ShapeOptions.AsLong(TShapeOption.lineStartArrowhead, 0);

				if (arrow != TArrowStyle.None)
				{
                    double aLength = ArrowLength(ProcID.ShapeOptions.AsLong(TShapeOption.lineStartArrowLength, 1));
                    double aWidth = ArrowWidth(ProcID.ShapeOptions.AsLong(TShapeOption.lineStartArrowWidth, 1));
                    DrawArrow(ResponseBytes, pen, x2, y1, x1, y1, arrow, aLength, aWidth, InvalidSecond);
				}

                arrow = (TArrowStyle) (int) ProcID.ShapeOptions.AsLong(TShapeOption.lineEndArrowhead, 0);

				if (arrow != TArrowStyle.None)
				{
                    double aLength = ArrowLength(ProcID.ShapeOptions.AsLong(TShapeOption.lineEndArrowLength, 1));
                    double aWidth = ArrowWidth(ProcID.ShapeOptions.AsLong(TShapeOption.lineEndArrowWidth, 1));
                    DrawArrow(ResponseBytes, pen, x2, y1, x2, y2, arrow, aLength, aWidth, InvalidSecond);
				}
			}

			return OnStage;
		}

        /// <summary>
        /// Rounded rectangle traced in the opposite direction from GenericMethod: it starts at the
        /// right end of the top edge and runs left first. The corner radius is half the shorter
        /// side times adjust / 10800 (default 3424). The text rectangle is inset by 2/3 of the
        /// radius.
        /// </summary>
        internal TUIRectangle ArrayULong()
        {
		    double si = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424)/10800.0;
            double d = Math.Min(OnStage.Width, OnStage.Height) / 2 * si;

            TPointF[] p = new TPointF[25];

            p[0] = new TPointF(OnStage.Right - d, OnStage.Y);
            AddRoundedSide(p, 1, d, 2, -(OnStage.Width - 2 * d), 0);
            AddRoundedSide(p, 7, d, 1, 0, OnStage.Height - 2 * d);
            AddRoundedSide(p, 13, d, 0, OnStage.Width - 2 * d, 0);
            AddRoundedSide(p, 19, d, 3, 0, -(OnStage.Height - 2 * d));

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.GetSearchUrl(pen, b, p, InvalidSecond);
            }

            return new TUIRectangle(OnStage.X + d * 2 / 3, OnStage.Y + d * 2 / 3, OnStage.Width - 2 * d * 2 / 3,
                                    OnStage.Height - 2 * d * 2 / 3);
        }

        /// <summary>
        /// Inserts a callout pointer into a horizontal edge. It adds straight pieces to the start
        /// of the base, out to the tip at (x, y) relative to the box, and back to the end of the
        /// base on the edge. The base spans 7/12 to 5/6 of the width when the tip is in the right
        /// half, and 1/6 to 5/12 otherwise. For a 120-wide box at X 0 with the tip at x 100, the
        /// base runs from 70 to 100.
        /// </summary>
        internal static void GetIndentation(List<TPointF> points, TUIRectangle coords, double x, double y, bool top)
        {
            double x1 = x > coords.Width / 2 ? coords.X + coords.Width * 7 / 12.0 : coords.X + coords.Width / 6.0;
            double x2 = x > coords.Width / 2 ? coords.X + coords.Width * 5 / 6.0 : coords.X + coords.Width * 5 / 12.0;

            // The bottom edge is walked from right to left, so the base ends are swapped to keep
            // the points in the outline's order.
            if (!top)
            {
                double p = x1;
                x1 = x2;
                x2 = p;
            }

            double yEdge = top ? coords.Y : coords.Bottom;
            AddLinePoint(points, x1, yEdge);
            AddLinePoint(points, coords.X + x, coords.Y + y);
            AddLinePoint(points, x2, yEdge);
        }

        /// <summary>
        /// Vertical counterpart of GetIndentation. The base is chosen in the upper or lower half by
        /// the tip's y, and the base ends are swapped on the left edge, which the outline walks
        /// upward.
        /// </summary>
        internal static void FromJsonBytes(List<TPointF> points, TUIRectangle coords, double x, double y, bool right)
        {
            double a = y > coords.Height / 2 ? coords.Y + coords.Height * 7 / 12.0 : coords.Y + coords.Height / 6.0;
            double b = y > coords.Height / 2 ? coords.Y + coords.Height * 5 / 6.0 : coords.Y + coords.Height * 5 / 12.0;

            if (!right)
            {
                double p = a;
                a = b;
                b = p;
            }

            double xEdge = right ? coords.Right : coords.X;

            AddLinePoint(points, xEdge, a);
            AddLinePoint(points, coords.X + x, coords.Y + y);
            AddLinePoint(points, xEdge, b);
        }

        /// <summary>
        /// Classifies a point given relative to the box's top-left. A point inside the box, edges
        /// included, gives LineSeparator. Outside, the box diagonals, scaled by the aspect ratio m,
        /// split the plane into four sectors, which ToName maps to edges: GetByOID right,
        /// LeftPadding bottom, LoadFrom left, SysInfo top. For a 200 by 100 box and the point (100,
        /// -50), centering gives (0, -100) with m = 2. Then x &lt; -y * m and x &gt;= y * m, so the
        /// result is SysInfo.
        /// </summary>
        internal static ErrorContext IdentitySingle(TUIRectangle coords, double x, double y)
        {
            double s = coords.Width;
            double h = coords.Height;
            // A zero-height box has no usable ratio. A point above it goes to the top edge and any
            // other point to the bottom edge, which avoids dividing by h.
            if (h == 0)
            {
                if (y < 0) return ErrorContext.SysInfo;
                return ErrorContext.LeftPadding;
            }

            double m = s / h;

            if (x >= 0 && x <= s && y >= 0 && y <= h) return ErrorContext.LineSeparator;

            x -= s / 2;
            y -= h / 2;

            if (x >= -y * m)
            {
                if (x >= y * m) return ErrorContext.GetByOID;
                else return ErrorContext.LeftPadding;
            }
            else
            {
                if (x >= y * m) return ErrorContext.SysInfo;
                else return ErrorContext.LoadFrom;
            }
        }

        /// <summary>
        /// Rectangular callout, optionally with rounded corners. adjust and adjust2 give the
        /// pointer tip as fractions of 21600 of the width and height. The defaults, 1350 and 25920,
        /// put it 1/16 of the way across and 1.2 heights down, below the box. The outline runs
        /// clockwise from the top-left, and the pointer is inserted on the edge that IdentitySingle
        /// picks. A tip inside the box adds no pointer.
        /// </summary>
        internal TUIRectangle ToName(bool rounded)
        {
            long defaultValue = 1350;
            long defaultValue2 = 25920;

            double offset = (int)ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
            double offsetHeight = (int)ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultValue2) * OnStage.Height / 21600;

            // Flipping mirrors the tip position inside the box, so with FlipH a tip 1/16 of the
            // way across moves to 15/16.
            if (ProcID.FlipH) offset = OnStage.Width - offset;
            if (ProcID.FlipV) offsetHeight = OnStage.Height - offsetHeight;

            double sf = 0;
            if (rounded)
            {
                // The rounded variant uses half the shorter side times this factor as the corner
                // radius, the same ratio as QueryFormatter's default of 3424/10800. With rounded
                // false the radius is 0, and AddRoundCorner adds only straight pieces.
                double f = 0.31703703703703706;
                sf = Math.Min(OnStage.Width, OnStage.Height) / 2 * f;
            }

            ErrorContext placement = IdentitySingle(OnStage, offset, offsetHeight);

            List<TPointF> pt = new List<TPointF>();
            pt.Add(new TPointF(OnStage.X + sf, OnStage.Y));

            if (placement == ErrorContext.SysInfo) GetIndentation(pt, OnStage, offset, offsetHeight, true);

            AddRoundCorner(pt, OnStage.Right, OnStage.Y, sf, 1);

            if (placement == ErrorContext.GetByOID) FromJsonBytes(pt, OnStage, offset, offsetHeight, true);

            AddRoundCorner(pt, OnStage.Right, OnStage.Bottom, sf, 2);

            if (placement == ErrorContext.LeftPadding) GetIndentation(pt, OnStage, offset, offsetHeight, false);
            
            AddRoundCorner(pt, OnStage.Left, OnStage.Bottom, sf, 3);

            if (placement == ErrorContext.LoadFrom) FromJsonBytes(pt, OnStage, offset, offsetHeight, false);

            AddRoundCorner(pt, OnStage.X, OnStage.Y, sf, 0);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                TPointF[] d = pt.ToArray();
                ResponseBytes.GetSearchUrl(pen, b, d, InvalidSecond);
            }

            return new TUIRectangle(OnStage.X + sf / 3, OnStage.Y + sf / 3, OnStage.Width - 2 * sf / 3, OnStage.Height - 2 * sf / 3);
        }

        /// <summary>
        /// Left or right block arrow. x is where the head starts, measured from the tail, and y is
        /// the shaft's inset from the top and bottom. The left variant's adjust value is measured
        /// from the other side, so it is turned into Width - x. GetJsonPadding mirrors the arrow
        /// when left and FlipH differ.
        /// </summary>
        internal TUIRectangle ResolveSetter(bool left)
        {
		    long defaultValue = left ? 5400 : 16200;
		    double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
		    double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * OnStage.Height / 21600;

            double offseti = 0;

            if (left)
            {
                offseti = 1;
                x = OnStage.Width - x;
            }

            TPointF[] gray = new TPointF[7];
		    GetJsonPadding(ref gray, 0, 1, OnStage, x, y, left ^ ProcID.FlipH);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

		    double relight = 0;

            double w = OnStage.Width - x;
            // relight is the distance from the head's base to where its sloped side crosses the
            // shaft's edge, which lets the text reach into the head. For a 100 by 50 box with x 75
            // and y 12.5, the head is 25 long and relight is 12.5. The text rectangle is then 87.5
            // wide and 25 tall, starting at y 12.5.
            if (OnStage.Height > 0) relight = y * w / (OnStage.Height / 2);
            
            // For the left variant offseti is 1, which shifts the text area right by w - relight
            // so it stays over the shaft.
            TUIRectangle result = new TUIRectangle(OnStage.Left + offseti * (w - relight), OnStage.Top + y, x + relight, OnStage.Height -
				y*2);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Writes a seven-point horizontal block arrow that points toward the side opposite x1. The
        /// points are the shaft's top-left, the head's top base, the head's top corner, the tip at
        /// the middle of the far side, then their mirror images below. For coords 0..100 by 0..50,
        /// x 75 and y 12.5, unflipped: (0, 12.5), (75, 12.5), (75, 0), (100, 25), (75, 50), (75,
        /// 37.5), (0, 37.5). flip swaps the sides and negates x.
        /// </summary>
        internal static void GetJsonPadding(ref TPointF[] points, int start, int step, TUIRectangle coords, double x, double y, bool flip)
		{

            double x1 = flip ? coords.Right : coords.Left;
            double x2 = flip ? coords.Left : coords.Right;
            double y1 = coords.Top ;
            double y2 = coords.Bottom ;

            if (flip) x = -x;
            // The first point is written only when start lies inside the array. With start equal
            // to points.Length and step -1, a caller fills indexes start - 1 down to start - 6
            // with the arrow traced backwards, as AsNumberValue does to close its outline.
            if (start < points.Length) points[start] = new TPointF(x1, y1 + y);
			points[start + step] = new TPointF(x1 + x, y1 + y);
			points[start + 2*step] = new TPointF(x1 + x, y1);
			points[start + 3*step] = new TPointF(x2,  y1 + coords.Height/2 );
			points[start + 4*step] = new TPointF(x1 + x, y2);
			points[start + 5*step] = new TPointF(x1 + x, y2 -
				y);
			points[start + 6*step] = new TPointF(x1, y2 - y);
		}

        /// <summary>
        /// Up or down block arrow built by Except. x is the shaft's inset from the sides (adjust2,
        /// default 5400), and y is where the head starts, measured from the tail. The up variant
        /// turns y into Height - y and mirrors when up and FlipV differ. relight extends the text
        /// area into the head, as in ResolveSetter.
        /// </summary>
        internal TUIRectangle TranslatedAdd(bool up)
        {
		    long defaultValue = up? 5400 : 16200;
		    double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * OnStage.Width / 21600;
		    double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue)*OnStage.Height/21600;

            double offseti = 0;
			
			if (up){
                offseti = 1;
				y = OnStage.Height - y;
			}

            TPointF[] gray = new TPointF[7];
		    Except(ref gray, 0, 1, OnStage,x,y, up^ProcID.FlipV);


            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}


		    double relight = 0;

            double h = OnStage.Height - y;
            if (OnStage.Width > 0)
            {
                relight = x * h / (OnStage.Width / 2);
            }
            
            TUIRectangle result = new TUIRectangle(OnStage.Left + x,
                OnStage.Top + offseti * (h - relight),
				OnStage.Width - x*2,
				y + relight);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Vertical counterpart of GetJsonPadding: seven points for an arrow pointing at y2, where
        /// x is the shaft's inset on both sides and y is where the head starts, measured from y1.
        /// For coords 0..50 by 0..100, x 12.5 and y 75, unflipped: (12.5, 0), (12.5, 75), (0, 75),
        /// (25, 100), (50, 75), (37.5, 75), (37.5, 0). flip swaps top and bottom and negates y. The
        /// first point uses the same start guard.
        /// </summary>
        internal static void Except(ref TPointF[] points, int start, int step, TUIRectangle coords, double x, double y, bool flip)
        {
            double x1 = coords.Left;
            double x2 = coords.Right;
            double y1 = flip ? coords.Bottom : coords.Top;
            double y2 = flip ? coords.Top : coords.Bottom;

            if (flip) y = -y;

            if (start < points.Length) points[start] = new TPointF(x1 + x, y1);

            points[start + step] = new TPointF(x1 + x, y1 + y);
            points[start + 2 * step] = new TPointF(x1, y1 + y);
            points[start + 3 * step] = new TPointF(x1 + coords.Width / 2, y2);
            points[start + 4 * step] = new TPointF(x2, y1 + y);
            points[start + 5 * step] = new TPointF(x2 - x, y1 + y);
            points[start + 6 * step] = new TPointF(x2 - x, y1);
        }

        /// <summary>
        /// Left-right double arrow. The right half box gets a forward arrow in points 0 to 6. The
        /// left half gets a mirrored arrow written backwards into points 11 down to 6, and both
        /// write the same lower middle shaft point at 6. r is the head length and x the shaft
        /// length within each half. For a 200-wide box with the default 5400, r and x are both 50.
        /// </summary>
        internal TUIRectangle AsNumberValue()
		{
 			long defaultValue = 5400;
 			
            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
            double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * OnStage.Height / 21600;

            double r = x;

            x = OnStage.Width / 2 - x;

            TPointF[] gray = new TPointF[12];
            TUIRectangle copy = new TUIRectangle(OnStage.X + OnStage.Width / 2, OnStage.Y, OnStage.Width / 2, OnStage.Height);
		    GetJsonPadding(ref gray, 0, 1, copy,x,y,false);

            copy.X = OnStage.X;
		    GetJsonPadding(ref gray,12,  -1, copy,x, y, true);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

		    double relight = 0;

            if (OnStage.Height > 0) relight = y * r / (OnStage.Height / 2);
            
            return new TUIRectangle(OnStage.Left + (r - relight), OnStage.Top + y, 2 * x + 2 * relight, OnStage.Height - 2 * 
				y);			
		}

        /// <summary>
        /// Up-down double arrow, the vertical counterpart of AsNumberValue. Except fills points 0
        /// to 6 from the lower half box and points 11 down to 6 from the upper half. relight holds
        /// the head length taken from adjust2.
        /// </summary>
        internal TUIRectangle GetCookieName()
        {
			long defaultValue = 5400;
			
			
            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400) * OnStage.Width / 21600;
            double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultValue) * OnStage.Height / 21600;

            double relight = y;

            y = OnStage.Height / 2 - y;

            TPointF[] gray = new TPointF[12];

            TUIRectangle copy = new TUIRectangle(OnStage.X, OnStage.Y + OnStage.Height / 2, OnStage.Width, OnStage.Height / 2);
            Except(ref gray, 0, 1, copy, x, y, false);

            copy.Y = OnStage.Y;
            Except(ref gray, 12, -1, copy, x, y, true);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
            }

            double snapped = 0;

            if (OnStage.Width > 0) snapped = x * relight / (OnStage.Width / 2);

            return new TUIRectangle(OnStage.Left + x, OnStage.Top + (relight - snapped), OnStage.Width - 2 * x, 2 * y + 2 * snapped);			
		}

        /// <summary>
        /// Four-way arrow in 24 points. Two Except calls draw the top and bottom heads on a box
        /// narrowed at the sides. Two GetJsonPadding calls draw the side heads on a box narrowed at
        /// the top and bottom. The third and fourth calls write backwards from the end so the
        /// outline closes. adjust, adjust2 and adjust3 (defaults 6480, 8640 and 4320) each scale
        /// both dimensions.
        /// </summary>
        internal TUIRectangle IsAccessibleAs()
        {
            long xValue = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
            double x = xValue * OnStage.Width / 21600;
            double y = xValue * OnStage.Height / 21600;

            long yValue = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
            double x2 = yValue * OnStage.Width / 21600;
            double y2 = yValue * OnStage.Height / 21600;

            long etValue = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
            double xo = etValue * OnStage.Height / 21600;
            double yo = etValue * OnStage.Width / 21600;

            double w = OnStage.Width - 2 * x2;
            double h = OnStage.Height - 2 * y2;

            double yField = OnStage.Height / 2 - xo;
            double xField = OnStage.Width / 2 - yo;

            TPointF[] gray = new TPointF[24];

            TUIRectangle copy = TUIRectangle.FromLTRB(OnStage.X + x, OnStage.Y, OnStage.Right - x, (OnStage.Top + OnStage.Bottom - h) / 2);
            Except(ref gray, 0, 1, copy, x2 - x, yField - h / 2, true);

            TUIRectangle sideCopy = TUIRectangle.FromLTRB((OnStage.Left + OnStage.Right + w) / 2, OnStage.Y + y, OnStage.Right, OnStage.Bottom - y);
            GetJsonPadding(ref gray, 6, 1, sideCopy, xField - w / 2, y2 - y, false);


            copy.Y += (OnStage.Height + h) / 2;
            Except(ref gray, 18, -1, copy, x2 - x, yField - h / 2, false);

            sideCopy.X -= (OnStage.Width + w) / 2;
            GetJsonPadding(ref gray, 24, -1, sideCopy, xField - w / 2, y2 - y, true);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
            }

            double ls = 0;

            if (OnStage.Height > 0) ls = (x - x) * yo / (OnStage.Height / 2);

            return new TUIRectangle(OnStage.Left + yo - ls, OnStage.Top + y2, 2 * xField + 2 * ls, OnStage.Height - y2 * 2);
		}

        /// <summary>
        /// Notched right arrow. GetJsonPadding writes the seven arrow points, and point 7 adds a
        /// notch into the tail at mid-height. The notch depth mm is (Height - 2y) * (Width - x) /
        /// Height. For a 100 by 50 box with x 75 and y 12.5 it is 12.5, and the text area starts
        /// after the notch. A zero height gives no notch.
        /// </summary>
        internal TUIRectangle TestBit()
        {
		    long defaultValue = 16200;
            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
            double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * OnStage.Height / 21600;

            TPointF[] gray = new TPointF[8];
		    GetJsonPadding(ref gray,0, 1,OnStage,x,y,ProcID.FlipH);

            double w = OnStage.Width - x;
                                                                        
            double xO = ProcID.FlipH ? OnStage.Right : OnStage.Left;
            double mm = (OnStage.Height - 2*y)*w;
            if (OnStage.Height > 0) mm = mm/OnStage.Height;
            else mm = 0;

            double mf2 = ProcID.FlipH ? -mm : mm;

            gray[7] = new TPointF(xO + mf2, (OnStage.Top + OnStage.Bottom)/2);
			
            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
				ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

            double relight = 0;

            if (OnStage.Height > 0) relight = y*w/(OnStage.Height /2);

            TUIRectangle result = new TUIRectangle(OnStage.Left + mm, OnStage.Top + y, x + relight - mm, OnStage.Height - y *
				2);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Striped right arrow. The arrow body starts 5/32 of the width in, and two stripes as tall
        /// as the shaft sit before it: one W/32 wide at the left edge and one W/16 wide starting at
        /// W/16. For a 320-wide box the body starts at 50, and the stripes cover 0 to 10 and 20 to
        /// 40.
        /// </summary>
        internal TUIRectangle Invariants()
        {
		    long defaultValue = 16200;

            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
            double y = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) * OnStage.Height / 21600;

            TPointF[] gray = new TPointF[7];
            double offset = OnStage.Width * 5.0 / 32.0;

            TUIRectangle copy = new TUIRectangle(OnStage.Left + offset, OnStage.Top, OnStage.Width - offset, OnStage.Height);

            GetJsonPadding(ref gray, 0, 1, copy, x - offset, y, false);
            TUIRectangle left = new TUIRectangle(OnStage.Left, OnStage.Top + y, OnStage.Width / 32, OnStage.Height - 2 * y);
            TUIRectangle rightDash = new TUIRectangle(OnStage.Left + OnStage.Width / 16, OnStage.Top + y, OnStage.Width / 16, OnStage.Height - 2 * y);

            IsValidName(ref gray, OnStage, ProcID);
            TestMinKey(ref left, OnStage, ProcID);
            TestMinKey(ref rightDash, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
                ResponseBytes.ToReading(b, left);
                ResponseBytes.AsObservable(pen, left.Left, left.Top, left.Width, left.Height);
                ResponseBytes.ToReading(b, rightDash);
                ResponseBytes.AsObservable(pen, rightDash.Left, rightDash.Top, rightDash.Width, rightDash.Height);
            }

            double relight = 0;
            if (OnStage.Height > 0)
            {
                double w = OnStage.Width - x;
                relight = y*w/(OnStage.Height /2);
            }

            TUIRectangle result = new TUIRectangle(OnStage.Left + offset, OnStage.Top + y, x + relight - offset, OnStage.Height - y * 2);
            TestMinKey(ref result, OnStage, ProcID);
            return result;
        }

        /// <summary>
        /// Pentagon arrow: a rectangle out to x with a point at the middle of the right edge. The
        /// text rectangle keeps half of the point's length.
        /// </summary>
        internal TUIRectangle GetBodyBytes()
        {
			long defaultValue = 16200;
            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
            
            TPointF[] gray = new TPointF[5];

            gray[0] = new TPointF(OnStage.Left, OnStage.Top);
            gray[1] = new TPointF(OnStage.Left + x, OnStage.Top);
            gray[2] = new TPointF(OnStage.Right, OnStage.Top + OnStage.Height / 2);
            gray[3] = new TPointF(OnStage.Left + x, OnStage.Bottom);
            gray[4] = new TPointF(OnStage.Left, OnStage.Bottom);
            IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

            double w = OnStage.Width - x;
            TUIRectangle result = new TUIRectangle(OnStage.Left, OnStage.Top, OnStage.Width - w/2, OnStage.Height);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Chevron: the pentagon arrow plus a sixth point that notches the left side at Right - x.
        /// This makes the notch as deep as the point is long.
        /// </summary>
        internal TUIRectangle EmptyIndexer()
        {
			long defaultValue = 16200;
            double x = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultValue) * OnStage.Width / 21600;
		    
            TPointF[] gray = new TPointF[6];
            gray[0] = new TPointF(OnStage.Left, OnStage.Top);
            gray[1] = new TPointF(OnStage.Left + x, OnStage.Top);
            gray[2] = new TPointF(OnStage.Right, OnStage.Top + OnStage.Height / 2);
            gray[3] = new TPointF(OnStage.Left + x, OnStage.Bottom);
            gray[4] = new TPointF(OnStage.Left, OnStage.Bottom);
            gray[5] = new TPointF(OnStage.Right - x, OnStage.Top + OnStage.Height / 2);
            IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

            double w = OnStage.Width - x;
            TUIRectangle result = new TUIRectangle(OnStage.Left, OnStage.Top, OnStage.Width - w/2, OnStage.Height);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Star with 4 * pointCount tips. The loop alternates an outer point, on the ellipse
        /// through the side midpoints, with an inner point at radius (0.5 - an) of the width and
        /// height, half a step further round. With pointCount 2 there are 8 tips 45 degrees apart,
        /// with inner points 22.5 degrees after each. The text rectangle is inset by 1/6 + 2/3 * an
        /// of each side, which is a third when an is 0.25.
        /// </summary>
        internal TUIRectangle LocateOrder(int pointCount, int defaultAdjust)
        {
		    double an = ProcID.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultAdjust) / 21600.0;

            double mLeft = OnStage.Left + OnStage.Width / 2;
            double mTop = OnStage.Top + OnStage.Height / 2;

            double mWidth = OnStage.Width / 2;
            double mHeight = OnStage.Height / 2;

            double xOffset = (0.5 - an) * OnStage.Width;
            double yOffset = (0.5 - an) * OnStage.Height;

            TPointF[] pt = new TPointF[pointCount * 8];

            for (int i = 0; i < pointCount * 4; i++)
            {
                double r = (Math.PI / 2) / pointCount * i;

                pt[i * 2 + 0] = new TPointF(mLeft + mWidth * Math.Cos(r), mTop + mHeight * Math.Sin(r));
                r += (Math.PI / 4) / pointCount;
                pt[i * 2 + 1] = new TPointF(mLeft + xOffset * Math.Cos(r), mTop + yOffset * Math.Sin(r));
            }

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, pt, InvalidSecond);
			}

            double p1 = 1.0 / 6 + an * 2.0 / 3;

            return new TUIRectangle(OnStage.X + OnStage.Width * p1, OnStage.Y + OnStage.Height * p1,
                OnStage.Width * (1 - 2 * p1), OnStage.Height * (1 - 2 * p1));
		}

        /// <summary>
        /// Five-pointed star built from fixed fractions of the box, with the top tip at the top
        /// center. The text sits in a band starting 3/8 of the way down.
        /// </summary>
        internal TUIRectangle DumpObject()
        {
            TPointF[] gray = new TPointF[10];

            double w = OnStage.Width;
            double h = OnStage.Height;
            double left2 = OnStage.Left + w / 2;
            gray[0] = new TPointF(left2, OnStage.Top);
            gray[1] = new TPointF(OnStage.Right - w * 5 / 13.0, OnStage.Top + h * 3 / 8.0);
            gray[2] = new TPointF(OnStage.Right, OnStage.Top + h * 3 / 8.0);
            gray[3] = new TPointF(OnStage.Left + w * 9 / 13.0, OnStage.Top + h * 5 / 8.0);
            gray[4] = new TPointF(OnStage.Left + w * 25 / 31.0, OnStage.Bottom);
            gray[5] = new TPointF(left2, OnStage.Top + h * 14 / 17.0);
            gray[6] = new TPointF(OnStage.Left + w * 6 / 31.0, OnStage.Bottom);
            gray[7] = new TPointF(OnStage.Left + w * 4 / 13.0, OnStage.Top + h * 5 / 8.0);
            gray[8] = new TPointF(OnStage.Left, OnStage.Top + h * 3 / 8.0);
            gray[9] = new TPointF(OnStage.Left + w * 5 / 13.0, OnStage.Top + h * 3 / 8.0);
            IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

            double p1 = 4.0 / 13;
            double p2 = 3.0 / 8;

            return new TUIRectangle(OnStage.X + OnStage.Width * p1, OnStage.Y + OnStage.Height * p2, OnStage.Width * (1 - 2 * p1), OnStage.Height * 0.4);
		}

        /// <summary>
        /// Explosion with 24 points on a 44 by 38 grid. The text rectangle is read from four
        /// vertices after IsValidName has processed them.
        /// </summary>
        internal TUIRectangle FuncForWrapper()
        {
		    TPointF[] gray = new TPointF[24];

			double x1 = OnStage.Width / 44;
			double y1 = OnStage.Height / 38;

			double leftX = OnStage.Left;
			double topX = OnStage.Top;

			gray[0] = new TPointF(leftX + 0.9 * x1, topX + 4 * y1);
			gray[1] = new TPointF(leftX + 15 * x1, topX + 11 * y1);
			gray[2] = new TPointF(leftX + 17 * x1, topX + 4 * y1);
			gray[3] = new TPointF(leftX + 22 * x1, topX + 10 * y1);
			gray[4] = new TPointF(leftX + 29.5 * x1, topX + 0 * y1);
			gray[5] = new TPointF(leftX + 28.9 * x1, topX + 9.4 * y1);
			gray[6] = new TPointF(leftX + 37.5 * x1, topX + 7.8 * y1);
			gray[7] = new TPointF(leftX + 34 * x1, topX + 12.9 * y1);
			gray[8] = new TPointF(leftX + 43 * x1, topX + 14.2 * y1);
			gray[9] = new TPointF(leftX + 36 * x1, topX + 18.5 * y1);
			gray[10] = new TPointF(leftX + 44 * x1, topX + 23.2 * y1);
			gray[11] = new TPointF(leftX + 34.4 * x1, topX + 22.6 * y1);
			gray[12] = new TPointF(leftX + 37 * x1, topX + 31.8 * y1);
			gray[13] = new TPointF(leftX + 28.5 * x1, topX + 25.4 * y1);
			gray[14] = new TPointF(leftX + 27 * x1, topX + 34.5 * y1);
			gray[15] = new TPointF(leftX + 21.4 * x1, topX + 26.2 * y1);
			gray[16] = new TPointF(leftX + 17.2 * x1, topX + 38 * y1);
			gray[17] = new TPointF(leftX + 15.8 * x1, topX + 27.5 * y1);
			gray[18] = new TPointF(leftX + 9.6 * x1, topX + 31 * y1);
			gray[19] = new TPointF(leftX + 11.5 * x1, topX + 24.5 * y1);
			gray[20] = new TPointF(leftX + 0.2 * x1, topX + 25.5 * y1);
			gray[21] = new TPointF(leftX + 7.5 * x1, topX + 20.5 * y1);
			gray[22] = new TPointF(leftX + 0 * x1, topX + 15 * y1);
			gray[23] = new TPointF(leftX + 9.4 * x1, topX + 13.4 * y1);

			IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

		    return TUIRectangle.FromLTRB(gray[23].X, gray[1].Y, gray[7].X, gray[19].Y);
		}

        /// <summary>
        /// Second explosion with 28 points on the same 44 by 38 grid. The text rectangle is read
        /// from vertices 3, 5, 17 and 19.
        /// </summary>
        internal TUIRectangle CompareType()
        {
		    TPointF[] gray = new TPointF[28];

			double x1 = OnStage.Width / 44;
			double y1 = OnStage.Height / 38;
			double leftX = OnStage.Left;
			double topX = OnStage.Top;

			gray[0] = new TPointF(leftX + 0, topX + 22.5 * y1);
			gray[1] = new TPointF(leftX + 8 * x1, topX + 20.2 * y1);
			gray[2] = new TPointF(leftX + 2.4 * x1, topX + 14.4 * y1);
			gray[3] = new TPointF(leftX + 11 * x1, topX + 13.8 * y1);
			gray[4] = new TPointF(leftX + 9.1 * x1, topX + 6.2 * y1);
			gray[5] = new TPointF(leftX + 17.3 * x1, topX + 11.2 * y1);
			gray[6] = new TPointF(leftX + 19.8 * x1, topX + 3.2 * y1);
			gray[7] = new TPointF(leftX + 23.4 * x1, topX + 7.5 * y1);
			gray[8] = new TPointF(leftX + 30 * x1, topX + 0 * y1);
			gray[9] = new TPointF(leftX + 29.7 * x1, topX + 10 * y1);
			gray[10] = new TPointF(leftX + 36.6 * x1, topX + 5.5 * y1);
			gray[11] = new TPointF(leftX + 33.5 * x1, topX + 11.4 * y1);
			gray[12] = new TPointF(leftX + 44 * x1, topX + 11.6 * y1);
			gray[13] = new TPointF(leftX + 34.5 * x1, topX + 16.4 * y1);
			gray[14] = new TPointF(leftX + 37.2 * x1, topX + 19.8 * y1);
			gray[15] = new TPointF(leftX + 33.5 * x1, topX + 21.5 * y1);
			gray[16] = new TPointF(leftX + 38.5 * x1, topX + 27.5 * y1);
			gray[17] = new TPointF(leftX + 29.9 * x1, topX + 25 * y1);
			gray[18] = new TPointF(leftX + 30.5 * x1, topX + 30.5 * y1);
			gray[19] = new TPointF(leftX + 24.9 * x1, topX + 28 * y1);
			gray[20] = new TPointF(leftX + 23.6 * x1, topX + 33 * y1);
			gray[21] = new TPointF(leftX + 20 * x1, topX + 30.5 * y1);
			gray[22] = new TPointF(leftX + 17.6 * x1, topX + 34.6 * y1);
			gray[23] = new TPointF(leftX + 15.2 * x1, topX + 31.8 * y1);
			gray[24] = new TPointF(leftX + 10 * x1, topX + 38 * y1);
			gray[25] = new TPointF(leftX + 9.8 * x1, topX + 32 * y1);
			gray[26] = new TPointF(leftX + 1.5 * x1, topX + 31.2 * y1);
			gray[27] = new TPointF(leftX + 6.6 * x1, topX + 27 * y1);
			
			IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

		    return TUIRectangle.FromLTRB(gray[3].X,  gray[5].Y, gray[17].X,  gray[19].Y);
		}

        /// <summary>
        /// Terminator: a box with half-ellipse ends W/8 wide and the full height. The vertical
        /// straight pieces have length Height - 2h, which is 0, so each end is two quarter ellipses
        /// meeting at mid-height.
        /// </summary>
        internal TUIRectangle IsEvaluator()
        {
		    double w = OnStage.Width / 8;
            double h = OnStage.Height / 2;

		    TPointF[] gray = new TPointF[25];

		    gray[0] = new TPointF(OnStage.X + w, OnStage.Y);

		    AddEllipticSide(gray,1, w, h, 1, OnStage.Width - 2 * w, 0);
            AddEllipticSide(gray, 7, w, h, 2, 0, OnStage.Height - 2 * h);
            AddEllipticSide(gray,13, w, h, 3, -(OnStage.Width - 2 * w), 0);
		    AddEllipticSide(gray, 19, w, h, 0, 0, -(OnStage.Height - 2 * h));

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
			}

            return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 2 * w / 3, OnStage.Height - 2 * h / 3);
		}

        /// <summary>
        /// Quadrilateral with its top-left corner lowered by a fifth of the height. The text goes
        /// below that corner.
        /// </summary>
        internal TUIRectangle TryGetByFirst()
			{
                TPointF[] gray = new TPointF[4];
	
			    gray[0] = new TPointF(OnStage.X, OnStage.Y + OnStage.Height / 5.0);
                gray[1] = new TPointF(OnStage.Right, OnStage.Y);
                gray[2] = new TPointF(OnStage.Right, OnStage.Bottom);
                gray[3] = new TPointF(OnStage.Left, OnStage.Bottom);
			
				IsValidName(ref gray, OnStage, ProcID);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
				{
                    ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
				}

            TUIRectangle result = new TUIRectangle(OnStage.X, OnStage.Y + OnStage.Height / 5.0, OnStage.Width, OnStage.Height * 4 / 5.0);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
		    }

        /// <summary>
        /// Rectangle with its top-left corner cut diagonally by a fifth of the width and a fifth of
        /// the height.
        /// </summary>
        internal TUIRectangle RemoveCalendar()
			{
                TPointF[] gray = new TPointF[5];

				gray[0] = new TPointF(OnStage.X, OnStage.Y + OnStage.Height / 5.0);
                gray[1] = new TPointF(OnStage.Left + OnStage.Width / 5.0, OnStage.Y);
                gray[2] = new TPointF(OnStage.Right, OnStage.Top);
                gray[3] = new TPointF(OnStage.Right, OnStage.Bottom);
                gray[4] = new TPointF(OnStage.Left, OnStage.Bottom);
				
				IsValidName(ref gray, OnStage, ProcID);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
				{
                    ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
				}

            TUIRectangle result = new TUIRectangle(OnStage.X, OnStage.Y + OnStage.Height / 5.0, OnStage.Width, OnStage.Height * 4 / 5.0);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
		    }

        /// <summary>
        /// Ellipse with a cross. The lines join the points where the ellipse meets its 45-degree
        /// directions, found by moving w(1 - cos 45°) and h(1 - sin 45°), about 0.293 of each
        /// radius, in from the box corners. They are drawn only with a pen and when OnRowChanging
        /// allows.
        /// </summary>
        internal TUIRectangle IdForType()
		    {
                double w = OnStage.Width / 2;
                double h = OnStage.Height / 2;
                TPointF[] gray = GetEllipsePoints(OnStage.X, OnStage.Y, w, h);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
                {
                    ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
                    if (OnRowChanging(b != null) && pen != null)
                    {
                        double dif = w * Math.Cos(Math.PI / 4);
                        dif = w - dif;
                        double dif2 = h * Math.Sin(Math.PI / 4);
                        dif2 = h - dif2;                                                        

                        ResponseBytes.CharLeft(pen, OnStage.Left + dif, OnStage.Top + dif2, OnStage.Right - dif, OnStage.Bottom - dif2);
                        ResponseBytes.CharLeft(pen, OnStage.Right - dif, OnStage.Top + dif2, OnStage.Left + dif, OnStage.Bottom - dif2);
                    }
                }

                return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 2 * w / 3, OnStage.Height - 2 * h / 3);
		    }

        /// <summary>
        /// Ellipse with a plus: a vertical and a horizontal line through the center, each spanning
        /// the box.
        /// </summary>
        internal TUIRectangle AppendMessage()
		    {
                double w = OnStage.Width / 2;
                double h = OnStage.Height / 2;
                TPointF[] gray = GetEllipsePoints(OnStage.X, OnStage.Y, w, h);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
                {
                    ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
                    if (OnRowChanging(b != null) && pen != null)
                    {
                        ResponseBytes.CharLeft(pen, OnStage.Left + w, OnStage.Top, OnStage.Left + w, OnStage.Bottom);
                        ResponseBytes.CharLeft(pen, OnStage.Left, OnStage.Top + h, OnStage.Right, OnStage.Top + h);
                    }
                }

                return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 2 * w / 3, OnStage.Height - 2 * h / 3);
		    }

        /// <summary>
        /// Hourglass. The points are listed in crossing order (top-left, bottom-right, bottom-left,
        /// top-right), so the polygon's edges cross at the center and form two triangles.
        /// </summary>
        internal TUIRectangle TestIndexOf()
			{
                TPointF[] gray = new TPointF[4];

				gray[0] = new TPointF(OnStage.Left, OnStage.Top);
                gray[1] = new TPointF(OnStage.Right, OnStage.Bottom);
                gray[2] = new TPointF(OnStage.Left, OnStage.Bottom);
                gray[3] = new TPointF(OnStage.Right, OnStage.Top);
				
				IsValidName(ref gray, OnStage, ProcID);
                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
				{
                    ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
				}

            TUIRectangle result = new TUIRectangle(OnStage.Left + OnStage.Width / 4, OnStage.Top + OnStage.Height / 4, OnStage.Width / 2, OnStage.Height / 2);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
			}
 
        /// <summary>
        /// Diamond with a horizontal line through its middle, drawn under the same pen and
        /// OnRowChanging condition as the ellipse variants.
        /// </summary>
        internal TUIRectangle SearchMulti()
			{
                TPointF[] gray = new TPointF[4];

                double w = OnStage.Width / 2;
                double h = OnStage.Height / 2;

				gray[0] = new TPointF(OnStage.Left + w, OnStage.Top);
                gray[1] = new TPointF(OnStage.Right, OnStage.Top + h);
                gray[2] = new TPointF(OnStage.Left + w, OnStage.Bottom);
                gray[3] = new TPointF(OnStage.Left, OnStage.Top + h);
				
				IsValidName(ref gray, OnStage, ProcID);

                using (TUIBrush b = BuildUp())
                using (TUIPen pen = BindWhere())
				{
                    ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
                    if (OnRowChanging(b != null) && pen != null)
                    {
                        ResponseBytes.CharLeft(pen, OnStage.Left, OnStage.Top + h, OnStage.Right, OnStage.Top + h);
                    }
				}

            TUIRectangle result = new TUIRectangle(OnStage.Left + OnStage.Width / 4, OnStage.Top + OnStage.Height / 4, OnStage.Width / 2, OnStage.Height / 2);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
			}
 
        /// <summary>
        /// Downward triangle: ReplyError with an offset of half the width and invertVertical set.
        /// This puts the base along the top edge and the apex at the bottom center; the text fits
        /// in the upper band.
        /// </summary>
        internal TUIRectangle DoSend()
        {
            double d = OnStage.Width * 0.5;
            ReplyError(d, true);

            TUIRectangle result = new TUIRectangle(OnStage.Left + OnStage.Width / 3.65, OnStage.Top, OnStage.Width * 0.452054794520548, OnStage.Height * 1 / 3);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}

        /// <summary>
        /// Rounded ends W/6 wide and the full height tall. Points 4 to 13 are reflected about
        /// gray[3].X, the top-right corner, so the right end curves into the shape instead of out
        /// of it. The text rectangle stops at the deepest point of that concave end.
        /// </summary>
        internal TUIRectangle RunUpdate()
        {
			double w = OnStage.Width / 6;
            double h = OnStage.Height / 2;

			TPointF[] gray = new TPointF[25];

			gray[0] = new TPointF(OnStage.X + w, OnStage.Y);

			AddEllipticSide(gray, 1, w, h, 1, OnStage.Width - w, 0);
			AddEllipticSide(gray, 7, w, h, 2, 0, OnStage.Height - 2 * h);
			AddEllipticSide(gray, 13, w, h, 3, -(OnStage.Width - w), 0);

			AddEllipticSide(gray, 19, w, h, 0, 0, -(OnStage.Height - 2 * h));
				
			double left = gray[3].X;
			for (int i = 4; i < 14; i++)
			{
                gray[i].X = 2 * left - gray[i].X;
			}

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
			}

            return new TUIRectangle(OnStage.X + w / 3, OnStage.Y + h / 3, OnStage.Width - 4 * w / 3, OnStage.Height - 2 * h / 3);
		}

        /// <summary>
        /// D shape: a straight top half, a half ellipse down the right side, and straight lines
        /// back along the bottom and up the left side.
        /// </summary>
        internal TUIRectangle JsonAndHtml()
        {
			double w = OnStage.Width / 2;
            double h = OnStage.Height / 2;

			TPointF[] gray = new TPointF[19];

			gray[0] = new TPointF(OnStage.X, OnStage.Y);

			AddEllipticSide(gray, 1, w, h, 1, OnStage.Width - w, 0);
			AddEllipticSide(gray, 7, w, h, 2, 0, OnStage.Height - 2 * h);

			// Points 13 to 18 form two straight pieces in the three-point layout: one to the
			// bottom-left corner and one back to the start.
			gray[13] = gray[12];
			gray[14] = new TPointF(OnStage.Left, OnStage.Bottom);
			gray[15] = gray[14];
			gray[16] = gray[15];
			gray[17] = gray[0];
			gray[18] = gray[0];

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
			}

            return new TUIRectangle(OnStage.X, OnStage.Y + h / 3, OnStage.Width - w / 3, OnStage.Height - 2 * h / 3);
		}

        /// <summary>
        /// Like JsonAndHtml on the right side, but the left side is two straight lines meeting at
        /// the middle of the left edge. This gives a pointed left end W/6 deep.
        /// </summary>
        internal TUIRectangle GetIndent()
		{
            double w = OnStage.Width / 6;
            double h = OnStage.Height / 2;
            double xOffset = OnStage.Width / 6;

			TPointF[] gray = new TPointF[22];

			gray[0] = new TPointF(OnStage.X + xOffset, OnStage.Y);

			AddEllipticSide(gray, 1, w, h, 1, OnStage.Width - w - xOffset, 0);
			AddEllipticSide(gray, 7, w, h, 2, 0, OnStage.Height - 2 * h);

			gray[13] = gray[12];
			gray[14] = new TPointF(OnStage.Left + xOffset, OnStage.Bottom);
			gray[15] = gray[14];
			gray[16] = gray[15];
			gray[17] = new TPointF(OnStage.Left, OnStage.Top + OnStage.Height / 2);
			gray[18] = gray[17];
			gray[19] = gray[17];
			gray[20] = gray[0];
			gray[21] = gray[0];

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.GetSearchUrl(pen, b, gray, InvalidSecond);
			}

            return new TUIRectangle(OnStage.X + xOffset, OnStage.Y, OnStage.Width - w - xOffset, OnStage.Height);
		}

        /// <summary>
        /// Pentagon with the bottom tip at the bottom center and the sides ending a fifth of the
        /// height above it.
        /// </summary>
        internal TUIRectangle GetCaretPoint()
        {
			TPointF[] gray = new TPointF[5];

			gray[0] = new TPointF(OnStage.X , OnStage.Y);
			gray[1] = new TPointF(OnStage.Right, OnStage.Y);
			gray[2] = new TPointF(OnStage.Right, OnStage.Bottom - OnStage.Height / 5);
			gray[3] = new TPointF(OnStage.Left + OnStage.Width / 2, OnStage.Bottom);
			gray[4] = new TPointF(OnStage.Left, OnStage.Bottom - OnStage.Height / 5);
			
			IsValidName(ref gray, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
			{
                ResponseBytes.AppRelative(pen, b, gray, InvalidSecond);
			}

            TUIRectangle result = new TUIRectangle(OnStage.X, OnStage.Y, OnStage.Width, OnStage.Height * 4 / 5);
			TestMinKey(ref result, OnStage, ProcID);
			return result;
		}
        internal TUIRectangle TestDivideInt()
			{
				bool backisFilled = false;
                using (TUIBrush fb = BuildUp())
				{
					if (fb!=null)
					{
                        ResponseBytes.GetDomainBase(fb, OnStage, InvalidSecond);
						backisFilled = true;
					}
				}

                using (TUIPen pen = BindWhere())
				{
                    if (pen != null && InvalidSecond == 0 && OnRowChanging(backisFilled))
					{
                        ResponseBytes.AsObservable(pen, OnStage.X, OnStage.Y, OnStage.Width, OnStage.Height);
                        ResponseBytes.CharLeft(pen, OnStage.X + OnStage.Width * 5 / 41, OnStage.Top, OnStage.Left + OnStage.Width * 5 / 41, OnStage.Bottom);
                        ResponseBytes.CharLeft(pen, OnStage.Right - OnStage.Width * 5 / 41, OnStage.Top, OnStage.Right - OnStage.Width * 5 / 41, OnStage.Bottom);
					}
				}
                TUIRectangle result = new TUIRectangle(OnStage.X + OnStage.Width * 5 / 41.0, OnStage.Y, OnStage.Width * 31 / 41.0, OnStage.Height);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
		    }

        /// <summary>
        /// Rectangle with a vertical line a fifth of the width in from the left and a horizontal
        /// line a fifth of the height down. Text goes in the lower-right area that remains.
        /// </summary>
        internal TUIRectangle AssertMapping()
			{
				bool backisFilled = false;
                using (TUIBrush fb = BuildUp())
				{
					if (fb!=null)
					{
                        ResponseBytes.GetDomainBase(fb, OnStage, InvalidSecond);
						backisFilled = true;
					}
				}

                using (TUIPen pen = BindWhere())
				{
                    if (pen != null && InvalidSecond == 0 && OnRowChanging(backisFilled))
					{
                        ResponseBytes.AsObservable(pen, OnStage.X, OnStage.Y, OnStage.Width, OnStage.Height);
                        ResponseBytes.CharLeft(pen, OnStage.X + OnStage.Width / 5.0, OnStage.Top, OnStage.Left + OnStage.Width / 5.0, OnStage.Bottom);
                        ResponseBytes.CharLeft(pen, OnStage.Left, OnStage.Top + OnStage.Height / 5.0, OnStage.Right, OnStage.Top + OnStage.Height / 5.0);
					}
				}
                TUIRectangle result = new TUIRectangle(OnStage.X + OnStage.Width / 5.0, OnStage.Y + OnStage.Height / 5.0, OnStage.Width * 4 / 5.0, OnStage.Height * 4 / 5.0);
				TestMinKey(ref result, OnStage, ProcID);
				return result;
		    }

		/// <summary>
		/// Splits the freeform vertices into segments described by the pSegmentInfo option,
		/// returning null when that option is missing. After skipping the first 6 bytes,
		/// ReadSegment consumes two-byte commands until each segment ends. Segments whose ReadLong
		/// is false are dropped.
		/// </summary>
		private static LogEnabler[] GetSegments(TPointF[] vertices, TShapeProperties shProp)
		{
		    byte[] info = shProp.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
		    if (info == null) return null;

			int vertexIndex = 0;
			// vertexIndex carries over between segments, so each segment continues from the vertex
			// where the previous one stopped.
			int position = 6;

            List<LogEnabler> result = new List<LogEnabler>();

			while (position < info.Length)
			{
				LogEnabler segment = ReadSegment(vertices, info, ref position, ref vertexIndex);
				if (segment.ReadLong()) result.Add(segment);
				// ReadSegment leaves position on the command that ended the segment, so this step
				// of 2 moves past it.
				position += 2;
			}
			return result.ToArray();
		}

		/// <summary>
		/// Builds one segment's paths by applying each two-byte command in turn. It stops at an
		/// ending command, when the bytes run out, or on a failure, which returns a segment built
		/// with all flags false. Paths closed by commands are collected in options, and the
		/// unfinished path is added at the end. The collected paths are stored in TheHash.
		/// </summary>
		private static LogEnabler ReadSegment(TPointF[] vertices, byte[] segmentInfo, ref int position, ref int vertexIndex)
		{
		    LogEnabler l = new LogEnabler(false, true, true);
			List<TPointF> currList = new List<TPointF>();
            List<TPointF[]> options = new List<TPointF[]>();

		    bool done = false;
		    int firstVertex = vertexIndex;

            while (position + 1 < segmentInfo.Length && !done)
			{
			    byte low = segmentInfo[position];
			    byte hi = segmentInfo[position + 1];

                // The top 3 bits of the second byte select the command, and its other 5 bits with
                // the first byte form a 13-bit repeat count. The bytes 0x03 and 0x40 mean command
                // 2 with count 3.
                MetroImage v = (MetroImage)(hi >> 5);
                int count = ((hi & 31) << 8) | low;

				// A HeightSpinner command is an escape whose kind comes from the low 5 bits of hi,
				// so count is not used for it.
				if (v == MetroImage.HeightSpinner)
				{
					ProcessEscapeCommand(vertices, currList, low, hi, ref vertexIndex, firstVertex, ref l);
				}
                else if (!ProcessSegmentCommand(vertices, ref vertexIndex, options, ref currList, v, count, ref l, out done))
				{
					return new LogEnabler(false, false, false);
				}
				// The ending command is not stepped over here; GetSegments steps over it.
				if (!done) position += 2;
			}

            if (currList.Count > 0) options.Add(currList.ToArray());
			
            l.TheHash = options.ToArray();
			return l;
		}

        /// <summary>
        /// Applies one command count times, treating a count of 0 as 1. Path commands add to
        /// currentPath in the three-point layout and advance vertexIndex. Closing commands move the
        /// current path into paths and start a new list. An unknown command, or a vertex index out
        /// of range, returns false and aborts the segment.
        /// </summary>
        private static bool ProcessSegmentCommand(TPointF[] vertices, ref int vertexIndex, List<TPointF[]> paths, ref List<TPointF> currentPath, MetroImage command, int count, ref LogEnabler segment, out bool finished)
		{
			finished = false;
            if (count == 0) count = 1; //whenReps =0 means 1
			for (int interval = 0; interval < count; interval ++){
                switch (command)
	            {
		            case MetroImage.HeightSpinner: break;

		            case MetroImage.GenericAll:
						// Straight piece to the next vertex. It needs a point already in the path
						// and vertexIndex of at least 1.
						if (vertexIndex < 1 || vertexIndex >= vertices.Length) return false;
			            if (currentPath.Count < 1) return false;

						currentPath.Add(currentPath[currentPath.Count - 1]);
						currentPath.Add(vertices[vertexIndex]);
						currentPath.Add(vertices[vertexIndex]);
			            vertexIndex++;
			            
                        break;

		            case MetroImage.VirtualAddress:

                        // Curve piece taken from three consecutive vertices.
                        if (vertexIndex < 1 || vertexIndex + 2 >= vertices.Length) return false;
						currentPath.Add(vertices[vertexIndex]);
						currentPath.Add(vertices[vertexIndex + 1]);
						currentPath.Add(vertices[vertexIndex + 2]);
			            vertexIndex+=3;

			            break;

		            case MetroImage.HTTOPRIGHT:

                        // Starts a path at a single vertex.
                        if (vertexIndex >= vertices.Length) return false;
						currentPath.Add(vertices[vertexIndex]);
			            vertexIndex++;

			            break;

		            // Closes the current path and sets ShowVersionEnv, which makes JobsResumed
		            // skip arrowheads for this segment.
		            case MetroImage.DesiredSize:
						segment.ShowVersionEnv = true;
						if (currentPath.Count > 0)
						{
							paths.Add(currentPath.ToArray());
							currentPath = new List<TPointF>();
						}
			            break;

		            // Ends the segment after saving any open path; finished stops ReadSegment's
		            // loop.
		            case MetroImage.InactiveCode:
                        
                        finished = true;
						if (currentPath.Count > 0)
						{
							paths.Add(currentPath.ToArray());
							currentPath = new List<TPointF>();
						}
                        
                        break;

		            default:
			            return false;
	            }
            }

		    return true;
		}

        /// <summary>
        /// Handles an escape whose kind is the low 5 bits of hi, with low used as a count. Arc
        /// kinds draw low / 4 arcs, four vertices each, in one direction or the other.
        /// ColumnJobName copies low vertices straight into the path. FixedVariable turns off the
        /// segment's fill and StandardValues its stroke, as JobsResumed reads them. Every other
        /// kind skips low vertices. A low of 8 on an arc kind draws two arcs from eight vertices.
        /// </summary>
        private static bool ProcessEscapeCommand(TPointF[] vertices, List<TPointF> currentPath, byte low, byte hi, ref int vertexIndex, int firstVertex, ref
			LogEnabler segment)
		{
            TSVGFillAttributeName y = (TSVGFillAttributeName)(hi & 31);

			int datauint = low;

			switch (y)
			{
				case TSVGFillAttributeName.NextId:
					vertexIndex += datauint;
                    break;
		

				case TSVGFillAttributeName.ElementTrie:
					vertexIndex += datauint;
                    break;
			

				case TSVGFillAttributeName.EndtimeField:  
					vertexIndex += datauint;
                    break;

				case TSVGFillAttributeName.ExecuteSubject:                    
                    for (int i = 0; i < datauint/4; i++)
					{
			            if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
                        AddArc(vertices, currentPath, vertexIndex, false);
			            vertexIndex+=4;
					}

					break;

				case TSVGFillAttributeName.CurrentList:
				    for (int i = 0; i < datauint/4; i++)
					{
			            if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
                        AddArc(vertices, currentPath, vertexIndex, false);
			            vertexIndex+=4;
					}
	
					break;

				case TSVGFillAttributeName.Ignored:

                    for (int i = 0; i < datauint / 4; i++)
					{
			            if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
                        AddArc(vertices, currentPath, vertexIndex, true);
			            vertexIndex+=4;
					}

					break;

				case TSVGFillAttributeName.SatFactor:
					for (int i = 0; i < datauint/4; i++)
					{
			            if (vertexIndex < 0 || vertexIndex + 3 >= vertices.Length) return false;
                        AddArc(vertices, currentPath, vertexIndex, true);
			            vertexIndex+=4;
					}	
	
					break;

				case TSVGFillAttributeName.Strength:
					vertexIndex += datauint;
                    break;
	

				case TSVGFillAttributeName.PInvokeMethod: 
					vertexIndex += datauint;
                    break;

				case TSVGFillAttributeName.ColumnJobName: 
					// Copies vertices starting at vertexIndex, and advances past them.
					if (vertexIndex + datauint > vertices.Length) return false;
					for (int i = 0; i < datauint; i++)
					{
			            currentPath.Add(vertices[vertexIndex + i]);
					}
					vertexIndex += datauint;
					break;

                case TSVGFillAttributeName.FixedVariable:
                    segment.Pdbver2 = false;
                    break;

                case TSVGFillAttributeName.StandardValues:
					segment.IoDispatcher = false;
			        break;
       
				default:
					vertexIndex += datauint;
	                break;
			}
		
			return true;
		}

        /// <summary>
        /// Appends an elliptical arc. Vertices index and index + 1 are opposite corners of the
        /// ellipse's box, so the center is their midpoint and the radii are the half extents.
        /// Vertices index + 2 and index + 3 give the start and end directions from the center
        /// through Atan2. ClassD.StatusMessage5 returns the points between the two angles. When
        /// clockwise is false, the angles are swapped and the points reversed, so the path still
        /// runs from start to end.
        /// </summary>
        private static void AddArc(TPointF[] vertices, List<TPointF> path, int index, bool clockwise)
		{
            double x = (vertices[index].X + vertices[index + 1].X) / 2;
            double y = (vertices[index].Y + vertices[index + 1].Y) / 2;

            double rx = Math.Abs(vertices[index].X - x);
            double ry = Math.Abs(vertices[index].Y - y);

            double startArc = Math.Atan2(vertices[index + 2].Y - y, vertices[index + 2].X - x);
            double endArc = Math.Atan2(vertices[index + 3].Y - y, vertices[index + 3].X - x);

            double s1 = clockwise ? startArc : endArc;
            double s2 = clockwise ? endArc : startArc;

            TPointF[] segment = ClassD.StatusMessage5(x, y, rx, ry, 0, s1, s2);
			if (!clockwise) Array.Reverse(segment);

            // Joins the arc to the path. With an existing path, two copies of its last point plus
            // the arc's first point make a straight piece in the three-point layout. An empty path
            // first gets three copies of the arc's first point, so the arc follows a valid start.
            if (path.Count > 0)
            {
                path.Add(path[path.Count - 1]);
                path.Add(path[path.Count - 1]);
            } else
            {
                path.Add(segment[0]);
                path.Add(segment[0]);
                path.Add(segment[0]);
            }

			path.AddRange(segment);
		}

		/// <summary>
		/// Freeform shape. Vertex coordinates, which may be guide references, are evaluated and
		/// mapped from the geometry box (geoLeft..geoRight by geoTop..geoBottom, default 0 to
		/// 21600) onto OnStage. They are then drawn according to the shapePath option. With the
		/// default box, a vertex x of 10800 on a 200-wide shape at Left 0 lands at 100. Missing
		/// vertices, an empty geometry box or too few bytes leave the shape undrawn and return
		/// OnStage.
		/// </summary>
		internal TUIRectangle JobsResumed()
        {
            double geoLeft = ProcID.ShapeOptions.AsSignedLong(TShapeOption.geoLeft, 0);
            double geoRight = ProcID.ShapeOptions.AsSignedLong(TShapeOption.geoRight, 21600);
            double geoTop = ProcID.ShapeOptions.AsSignedLong(TShapeOption.geoTop, 0);
            double geoBottom = ProcID.ShapeOptions.AsSignedLong(TShapeOption.geoBottom, 21600);

            double dx = geoRight - geoLeft;
            double dy = geoBottom - geoTop;
            byte[] pv = ProcID.ShapeOptions.AsByteArray(TShapeOption.pVertices);
            if (pv == null || dx == 0 || dy == 0 || pv.Length <= 6) return OnStage;

			// The vertex data holds a 16-bit count at byte 0 and an element size code at byte 4,
			// with vertices from byte 6. A count of 10 with size 4 needs 6 + 40 = 46 bytes. The
			// product is computed as a long before it is compared.
			int vertexSize = BitConverter.ToUInt16(pv, 4);
			byte[] pg = ProcID.ShapeOptions.AsByteArray(TShapeOption.pGuides);
            int vertexCount = BitConverter.ToInt16(pv, 0);
            if (vertexCount < 0 || 6L + (long)vertexCount * VertexByteSize(vertexSize) > pv.Length) return OnStage;
            TPointF[] points = new TPointF[vertexCount];

			for (int i = 0; i < points.Length; i++)
			{
                TPoint p = GetVertex(pv, i, vertexSize);
                // The width and height passed to EvalGuide are the geometry box extents, which
                // guide arguments 0x140 to 0x143 read.
                points[i] = new TPointF(OnStage.Left + OnStage.Width * (EvalGuide(p.X, pg, 0, ProcID, OnStage, dx, dy) - geoLeft)/dx,
                    OnStage.Top + OnStage.Height*(EvalGuide(p.Y, pg, 0, ProcID, OnStage, dx, dy) - geoTop)/dy);
			}

            IsValidName(ref points, OnStage, ProcID);

            using (TUIBrush b = BuildUp())
            using (TUIPen pen = BindWhere())
            {
                // shapePath defaults to 4, and the cases differ in how stroke and fill are split.
                // Binders strokes the points through SetTagCache only at clipping style 0 and
                // fills them separately with AppRelative. GettingContent does both in one
                // AppRelative call. Months and MapFunc do the same with GetSearchUrl, Months in
                // two calls. Macros draws per segment from GetSegments. The cases that stroke
                // separately add arrowheads through OnRemove, and an unlisted value draws nothing.
                ChainSearch op = (ChainSearch)ProcID.ShapeOptions.AsLong(TShapeOption.shapePath, 4);

                switch (op)
                {
                    case ChainSearch.Binders:
                        if (InvalidSecond == 0) ResponseBytes.SetTagCache(pen, points);
                        if (b != null) ResponseBytes.AppRelative(null, b, points, InvalidSecond);
                        if (pen != null) OnRemove(ResponseBytes, pen, ProcID, points, InvalidSecond);
                        break;

                    case ChainSearch.GettingContent:
                        ResponseBytes.AppRelative(pen, b, points, InvalidSecond);
                        break;

                    case ChainSearch.Months:
                        ResponseBytes.GetSearchUrl(pen, null, points, InvalidSecond);
                        if (b != null) ResponseBytes.GetSearchUrl(null, b, points, InvalidSecond);
                        if (pen != null) OnRemove(ResponseBytes, pen, ProcID, points, InvalidSecond);
                        break;

                    case ChainSearch.MapFunc:
                        ResponseBytes.GetSearchUrl(pen, b, points, InvalidSecond);
                        break;

                    case ChainSearch.Macros:

                        LogEnabler[] segments = GetSegments(points, ProcID);
                        if (segments == null) return OnStage;

                        for (int i = 0; i < segments.Length; i++ )
                        {
                            LogEnabler segment = segments[i];
                            // Each segment takes its pen and brush from its own flags. Stroked
                            // segments get arrowheads unless the segment's ShowVersionEnv flag was
                            // set.
                            TUIPen segmentPen = segment.IoDispatcher ? pen : null;
							TUIBrush segmentBrush = segment.Pdbver2 ? b : null;
							
                            // A segment without paths ends the drawing early, and the segments
                            // already drawn stay on the canvas.
                            if (segment.TheHash == null) return OnStage;


                            ResponseBytes.ApplyRules(segmentPen, segmentBrush, segment.TheHash, InvalidSecond);

                            if (segmentPen != null && !segment.ShowVersionEnv) OnRemove(ResponseBytes, pen, ProcID, points, InvalidSecond); 
                        }
                        break;
                }


                return OnStage;
            }
        }

        /// <summary>
        /// Evaluates a vertex coordinate that may be a guide reference. Values 0x80000000 to
        /// 0x8000007F refer to guides 0 to 127, which follow a 6-byte header at 8 bytes each. Each
        /// guide holds a 16-bit word, with the operation in its low 13 bits and one flag per
        /// argument in bits 13 to 15, then three 16-bit arguments. EvalArg resolves flagged
        /// arguments and may refer to another guide; level counts that depth, and past 128 the
        /// result is 0.
        /// </summary>
        private static double EvalGuide(int value, byte[] guides, int level, TShapeProperties shProp, TUIRectangle coords, double width, double height)
        {
            if (level > 128) return 0;

            uint mVal = (uint)value;
            // A negative value such as -5 is 0xFFFFFFFB as a uint, above the guide range, so it
            // comes back as -5.
            if (mVal < 0x80000000 || mVal > 0x8000007f) return value; //return signed
            mVal -= 0x80000000;

            if (guides == null) return 0;

            // Guide 2 starts at byte 6 + 2 * 8 = 22. A guide lying past the end of the array
            // evaluates to 0, and so does every reference when there is no guide data.
            int pt = 6 + ((int)mVal * 8);
            if (pt + 8 > guides.Length) return 0;

            ushort m = BitConverter.ToUInt16(guides, pt);
            CodeTimer geoCode = (CodeTimer)(m & 0x1FFF);

            bool v1 = (m & (1 << 13)) != 0;
            bool v2 = (m & (1 << 14)) != 0;
            bool v3 = (m & (1 << 15)) != 0;

            double arg1 = EvalArg(BitConverter.ToUInt16(guides, pt + 2), v1, guides, level, shProp, coords, width, height);
            double arg2 = EvalArg(BitConverter.ToUInt16(guides, pt + 4), v2, guides, level, shProp, coords, width, height);
            double arg3 = EvalArg(BitConverter.ToUInt16(guides, pt + 6), v3, guides, level, shProp, coords, width, height);

            switch (geoCode)
            {
                case CodeTimer.AuthDeny403:
                    return arg1 + arg2 - arg3;

                case CodeTimer.Milliseconds:
                    // A zero divisor returns 0; the arguments 10800, 200 and 21600 give 100.
                    if (arg3 == 0) return 0;
                    return arg1 * arg2 / arg3;

                case CodeTimer.HorizJoins:
                    return (arg1 + arg2) / 2;

                case CodeTimer.Dispatch:
                    return Math.Abs(arg1);

                case CodeTimer.TheRequest:
                    return Math.Min(arg1, arg2);

                case CodeTimer.ScrollPause:
                    return Math.Max(arg1, arg2);

                case CodeTimer.CorModule:
                    if (arg1 > 0) return arg2;
                    else return arg3;

                case CodeTimer.StreamDeleted:
                    return Math.Sqrt(Math.Pow(arg1, 2) + Math.Pow(arg2, 2) + Math.Pow(arg3, 2));

                case CodeTimer.BottomHeight:
                    return Math.Atan2(ToRadians(arg2), ToRadians(arg1));
                
                case CodeTimer.EnvVar1Value:
                    return arg1 * Math.Sin(ToRadians(arg2));

                case CodeTimer.ReadForStage:
                    return arg1 * Math.Cos(ToRadians(arg2));

                case CodeTimer.Admin:
                    return arg1 * Math.Cos(Math.Atan2(ToRadians(arg3), ToRadians(arg2)));

                case CodeTimer.OpenSocial:
                    return arg1 * Math.Sin(Math.Atan2(ToRadians(arg3), ToRadians(arg2)));

                case CodeTimer.NormalModeImpl:
                    return Math.Sqrt(arg1);

                case CodeTimer.NewAlias:
                    return arg1 + arg2*65536 - arg3*65536;

                case CodeTimer.BadOtp:
                    return arg3 * Math.Sqrt(1 - Math.Pow(arg1 / arg2, 2));

                case CodeTimer.PackageIds:
                    return arg1 * Math.Tan(ToRadians(arg2));
                default:
                    return 0;

            }
        }

        /// <summary>
        /// Converts a stored angle to radians: the value is truncated to long, passed through
        /// TShapeOptionList.GetPackages, and scaled by π / 180.
        /// </summary>
        private static double ToRadians(double value)
        {
            return TShapeOptionList.GetPackages((long)value) * Math.PI / 180;
        }

        /// <summary>
        /// Resolves one guide argument; an unflagged argument is a plain number from 0 to 65535.
        /// Flagged 0x140 to 0x143 give half or full geometry width or height, and 0x147 to 0x14E
        /// the adjust values 1 to 8, defaulting to 0. 0x153 and 0x154 read two other shape options,
        /// and 0x4F8 gives the rectangle width divided by 4/3. 0x400 to 0x47F refer to guides 0 to
        /// 127, evaluated one level deeper. Anything else, including 0x1FC and 0x4F7, gives 0.
        /// </summary>
        private static double EvalArg(ushort value, bool isSpecial, byte[] guides, int level, TShapeProperties shProp, TUIRectangle coords, double width, double height)
        {
            if (!isSpecial) return value;
            double defVal = 0;

            switch (value)
            {
                case 0x140: return width / 2;
                case 0x141: return height / 2;
                case 0x142: return width;
                case 0x143: return height;

                case 0x147: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, (int)defVal);
                case 0x148: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, (int)defVal);
                case 0x149: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, (int)defVal);
                case 0x14a: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust4Value, (int)defVal);
                case 0x14b: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust5Value,(int)defVal);
                case 0x14c: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust6Value, (int)defVal);
                case 0x14d: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust7Value, (int)defVal);
                case 0x14e: return shProp.ShapeOptions.AsSignedLong(TShapeOption.adjust8Value, (int)defVal);

                case 0x153: return shProp.ShapeOptions.AsSignedLong(TShapeOption.xLimo, 0x80000000);
                case 0x154: return shProp.ShapeOptions.AsSignedLong(TShapeOption.yLimo, 0x80000000);

                case 0x1fc: return defVal;
                case 0x4f7: return defVal;
                case 0x4f8: return coords.Width / 1.3333333333333333;

                default:
                    // For example, 0x402 refers to guide 2 and is turned back into the reference
                    // value 0x80000002 for EvalGuide.
                    if (value >= 0x400 && value <= 0x47f)
                        return EvalGuide((int)(0x80000000 + (value - 0x400)), guides, level + 1, shProp, coords, width, height);
                    else return 0;
            }
        }

        /// <summary>
        /// Bytes per vertex for the header's size code: 2 for code 2, 4 for code 4 or 0xFFF0, and 8
        /// for code 8. Any other code gives 0, which lets any count pass JobsResumed's length
        /// check; GetVertex then returns (0, 0) for every vertex.
        /// </summary>
        private static int VertexByteSize(int size)
        {
            switch (size)
            {
                case 2: return 2;
                case 0xFFF0: return 4;
                case 4: return 4;
                case 8: return 8;
                default: return 0;
            }
        }

        /// <summary>
        /// Reads one vertex from the data after the 6-byte header. Size 2 is read as two signed
        /// bytes, 4 as two signed 16-bit values, 0xFFF0 as two unsigned 16-bit values, and 8 as two
        /// signed 32-bit values. With size 4, vertex 3 starts at byte 6 + 12 = 18.
        /// </summary>
        private static TPoint GetVertex(byte[] vertices, int index, int size)
        {
            switch (size)
            {
                case 2: return new TPoint((sbyte)vertices[6 + index * 2 + 0], (sbyte)vertices[6 + index * 2 + 1]);
                case 0xFFF0: return new TPoint(BitConverter.ToUInt16(vertices, 6 + index * 4 + 0), BitConverter.ToUInt16(vertices, 6 + index * 4 + 2));
                case 4: return new TPoint(BitConverter.ToInt16(vertices, 6 + index * 4 + 0), BitConverter.ToInt16(vertices, 6 + index * 4 + 2));
                case 8: return new TPoint(BitConverter.ToInt32(vertices, 6 + index * 8 + 0), BitConverter.ToInt32(vertices, 6 + index * 8 + 4));

                default: return new TPoint(0, 0);
            }

        }

		/// <summary>
		/// Checkbox. It draws a square 9 * DefaultDebug wide with its left edge 3 * DefaultDebug
		/// into OnStage and its middle 1 unit above the vertical center. The fill follows the state
		/// read from MaxAgeToken for objectIndex, and a checked box adds a tick drawn with a
		/// 1.5-wide black pen. The returned text area starts 13 * DefaultDebug in, after the box
		/// and a gap.
		/// </summary>
		public TUIRectangle IsInRole(int objectIndex)
		{
            double radioRadius = 4.5 * DefaultDebug;
            double radiusCheck = 2 * radioRadius;

		    double w = radioRadius/2.5;
            double c = radioRadius / 2;

            double cy = (OnStage.Top + OnStage.Bottom) / 2 - 1;

            double cx = OnStage.Left + 3*DefaultDebug;

            TCheckboxState chk = MaxAgeToken.GetCheckboxState(objectIndex, ProcID.ObjectPath);

		    using (TUIBrush brush = GetCheckboxBrush(chk))
		    {            
				ResponseBytes.ProcessObject(ResponseBytes.UserStackFrame, brush, cx, cy - radioRadius, radiusCheck, radiusCheck);
		    }			

			if (chk == TCheckboxState.Checked)
			{
                using (TUIPen pen = TUIPen.Create(Colors.Black, 1.5))
			    {
			        // The tick starts radius / 2.5 in from the box's left edge at mid-height,
			        // drops half a radius at the box center, and rises to half a radius above
			        // mid-height near the right edge.
			        ResponseBytes.SetTagCache(pen, 
						new TPointF[]{new TPointF(cx + w, cy),
                            new TPointF(cx + radioRadius, cy + c),
						    new TPointF(cx + radiusCheck -  w, cy - c)});
			    }
			}

		    double offset = 4 * DefaultDebug + radiusCheck;
		    TUIRectangle result = new TUIRectangle(OnStage.Left + offset, OnStage.Top,
			                                            OnStage.Width - offset, OnStage.Height);

			return result;

		}

		/// <summary>
		/// An indeterminate checkbox gets a 50 percent black-and-white hatch, and any other state
		/// plain white. The caller disposes the brush.
		/// </summary>
		private static TUIBrush GetCheckboxBrush(TCheckboxState state)
		{
            if (state == TCheckboxState.Indeterminate)
            {
                return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.Black, Colors.White);
            }
            return TUISolidBrush.Create(Colors.White);
		}

		/// <summary>
		/// Radio button: a circle of radius 4.5 * DefaultDebug whose left edge is 3 * DefaultDebug
		/// in, plus a dot of half that radius when selected. Both circles come from
		/// ClassD.StatusMessage5 over the full range 0 to 2π. The text area starts 13 *
		/// DefaultDebug in.
		/// </summary>
		public TUIRectangle EnumWindows(int objectIndex)
        {
		    double radioRadius = 4.5 * DefaultDebug;
		    double cy = (OnStage.Top + OnStage.Bottom)/2 - 1;

            double cx = OnStage.Left + 3 * DefaultDebug + radioRadius;

		    bool chk = MaxAgeToken.GetRadioButtonState(objectIndex, ProcID.ObjectPath);

            TPointF[] d = ClassD.StatusMessage5(cx, cy, radioRadius, radioRadius, 0, 0, 2 * Math.PI);
		    ResponseBytes.CreateTables(ResponseBytes.UserStackFrame, ResponseBytes.AssignToken, d);
			

		    if (chk)
		    {
		        double ps = radioRadius/2;
                TPointF[] f = ClassD.StatusMessage5(cx, cy, ps, ps, 0, 0, 2 * Math.PI);
		        ResponseBytes.CreateTables(ResponseBytes.UserStackFrame, ResponseBytes.Operands, f);
		    }

		    double offset = 4 * DefaultDebug + 2 * radioRadius;
		    TUIRectangle result = new TUIRectangle(OnStage.Left + offset, OnStage.Top,
		                                            OnStage.Width - offset, OnStage.Height);

            return result;
		}

		/// <summary>
		/// Group box. With no text it strokes OnStage and returns it. With text, the font comes
		/// from the first run's typeface and size, defaulting to Arial 10. The caption box is
		/// centered on the top edge, 5 * DefaultDebug from the left. The frame is drawn as five
		/// lines so the top edge has a gap for the caption, and the caption box is returned.
		/// </summary>
		public TUIRectangle FindBaseEvents(int objectIndex)
		{
			if (ProcID.Text == null || ProcID.Text.Length == 0)
			{
                using (TUIPen p = OnLoggedIn(false))
                {
                    ResponseBytes.AsObservable(p, OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height);
				}
				return OnStage;
			}

            string name = "Arial";
            double fHeight = 10;

            if (ProcID.Text.ParagraphCount > 0)
            {
                if (ProcID.Text.Paragraph(0).TextRunCount > 0)
                {
                    TDrawingTextProperties tp = ProcID.Text.Paragraph(0).TextRun(0).TextProperties;
                    // Sizes are stored in hundredths, so 1100 becomes 11. A zero or negative size
                    // keeps the default.
                    if (tp.Attributes.Size > 0) fHeight = tp.Attributes.Size/100.0;
                    if (tp.Latin != null) name = tp.Latin.Value.TypefaceName(MaxAgeToken);
                }
            }

            double offset = 5;
            using (TUIFont f = TUIFont.Create(name, fHeight))
            {
                Create rich = new Create((TRichString)ProcID.Text.ToString(), TFlxReadingOrder.Context);
                TUISize textSize = ResponseBytes.GetEventRecord(rich, f, null);
                TUIRectangle result = new TUIRectangle(OnStage.Left + offset * DefaultDebug, OnStage.Top - textSize.Height / 2 * DefaultDebug, textSize.Width * DefaultDebug, textSize.Height * DefaultDebug);

                using (TUIPen p = OnLoggedIn(false))
                {
                    ResponseBytes.CharLeft(p, OnStage.Left, OnStage.Bottom, OnStage.Right, OnStage.Bottom);
                    ResponseBytes.CharLeft(p, OnStage.Left, OnStage.Bottom, OnStage.Left, OnStage.Top);
                    ResponseBytes.CharLeft(p, OnStage.Right, OnStage.Bottom, OnStage.Right, OnStage.Top);
                    ResponseBytes.CharLeft(p, OnStage.Left, OnStage.Top, result.Left, OnStage.Top);
                    ResponseBytes.CharLeft(p, result.Right, OnStage.Top, OnStage.Right, OnStage.Top);
                }

                return result;
            }
		}
        

        /// <summary>
        /// Combo box: a silver frame, a drop-down button sized to the smaller of the box's height
        /// and width, and the selected entry's cell text in the remaining area. selected counts
        /// from 1 within the input range. A value of 0 or less, no range, or an index past the
        /// range's last row returns OnStage with only the frame and button drawn.
        /// </summary>
        public TUIRectangle StringRepeat(int objectIndex, FindByCommand renderInfo, bool isPrinting, SearchPane textOptions)
        {
            TUIRectangle textArea;
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ResponseBytes.ProcessObject(p, ResponseBytes.AssignToken, OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height);
                double buttonSize = OnStage.Height;
                if (OnStage.Width < buttonSize) buttonSize = OnStage.Width;

                textArea = DrawScrollButton(ResponseBytes, DefaultDebug, OnStage, p, buttonSize, false, false);
            }

            int selected = MaxAgeToken.GetObjectSelection(objectIndex, ProcID.ObjectPath);
            if (selected <= 0) return OnStage;

            TCellAddressRange ns = MaxAgeToken.GetObjectInputRange(objectIndex, ProcID.ObjectPath);
            if (ns == null) return OnStage;

            int s1 = ns.TopLeft.Row;
            int s2 = ns.BottomRight.Row;
            // With an input range of rows 10 to 20 and selected 3, the row shown is 12.
            int ss = s1 + selected - 1;
            if (ss > s2) return OnStage;

            int xf = -1;
            // A range without a sheet name reads from the active sheet.
            int sheet1 = string.IsNullOrEmpty(ns.TopLeft.Sheet) ? MaxAgeToken.ActiveSheet : MaxAgeToken.GetSheetIndex(ns.TopLeft.Sheet);

            // The cell at the selected row in the range's first column is formatted with its own
            // number format, which is found through the xf that GetCellValue returns.
            TRichString rs = (TRichString)TFlxNumberFormat.FormatValue(MaxAgeToken.GetCellValue(sheet1, ss, ns.TopLeft.Col, ref xf), MaxAgeToken.GetFormat(xf).Format, MaxAgeToken);
            if (rs == null) return textArea;
            DrawListText(ResponseBytes, MaxAgeToken, DefaultDebug, renderInfo, isPrinting, textOptions, ref textArea, rs);
            return textArea;
        }

        /// <summary>
        /// Draws one line of list text through TextEngine.ImplicitCast, left-aligned and vertically
        /// centered in coords. The defaults are a Tahoma font with Size20 160 and black text. The
        /// text first passes through OrMatcher.BindSelect, and the drawing is wrapped in
        /// GetMemberMap with BlockAndBail in a finally.
        /// </summary>
        private static void DrawListText(SC_ACTION_TYPE canvas, ExcelFile workbook, double scale, FindByCommand renderInfo, bool isPrinting, SearchPane textOptions, ref TUIRectangle coords, TRichString text)
        {
            text = new TRichString(OrMatcher.BindSelect(text));
            Create e = new Create(text, TFlxReadingOrder.Context);

            canvas.GetMemberMap();
            try
            {
                TUIColor defColor = Colors.Black;
                TFlxFont defaultFont = new TFlxFont();
                defaultFont.Name = "Tahoma";
                defaultFont.Size20 = 160;
                MyWrapper fontStyle = new MyWrapper(TFlxFontStyles.None);
                HtmlStylizer stylizer = HtmlStylizer.NButton;
                TextEngine.ImplicitCast(workbook, canvas, renderInfo, scale, isPrinting, textOptions, -1, -1,
                                       ref coords, ref coords, null, true, false, 0, false, false,
                                       THFlxAlignment.left, TVFlxAlignment.center, 0,
                                       false, defaultFont, ref defColor, ref fontStyle, ref stylizer,
                                       Errors.Position1,
                                       0,
                                       e,
                                       false, true, 0, null, false, false);
            }
            finally
            {
                canvas.BlockAndBail();
            }
        }



        /// <summary>
        /// List box: a silver frame, then as many 9.5-high rows as fit, scrolled so the selected
        /// row is visible and drawn on a light blue band. No rows are drawn past the end of the
        /// input range, and the frame rectangle is what is returned.
        /// </summary>
        public TUIRectangle SignRequest(int objectIndex, FindByCommand renderInfo, bool isPrinting, SearchPane textOptions)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ResponseBytes.ProcessObject(p, ResponseBytes.AssignToken, OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height);
            }

            int selected = MaxAgeToken.GetObjectSelection(objectIndex, ProcID.ObjectPath);
            TCellAddressRange ns = MaxAgeToken.GetObjectInputRange(objectIndex, ProcID.ObjectPath);
            if (ns == null) return OnStage;

            const double rowHeight = 9.5;
            // The row count is truncated, so a box 40 high holds 4 rows.
            int rowCount = (int)Math.Truncate(OnStage.Height / rowHeight);

            int s1 = ns.TopLeft.Row;
            int s2 = ns.BottomRight.Row;
            // The first visible row is chosen so an entry further down appears as the last row.
            // With 4 rows and selected 6, offsets 2 to 5 are shown, and the selected entry at
            // offset 5 is last. An early selection makes topRow negative, and it is clamped to 0.
            int topRow = selected - rowCount;
            if (topRow < 0) topRow = 0;

            int ss = s1 + selected - 1;
            TUIRectangle rc = new TUIRectangle(OnStage.Left + 5 * DefaultDebug, OnStage.Top, OnStage.Width - 10 * DefaultDebug, rowHeight);

            // Stops at whichever comes first, the end of the range or the last row that fits.
            for (int i = s1 + topRow; i < Math.Min(s2 + 1, s1 + topRow + rowCount); i++)
            {
                if (i == ss)
                {
                    using (TUIBrush br = TUISolidBrush.Create(Colors.LightBlue))
                    {
                        ResponseBytes.ProcessObject(null, br, rc.X - 5 * DefaultDebug, rc.Y, rc.Width + 10 * DefaultDebug, rc.Height);
                    }
                }

                int xf = -1;
                TUIColor color = TUIColor.Empty;
                int sheet1 = string.IsNullOrEmpty(ns.TopLeft.Sheet) ? MaxAgeToken.ActiveSheet : MaxAgeToken.GetSheetIndex(ns.TopLeft.Sheet);
                TRichString rs = TFlxNumberFormat.FormatValue(MaxAgeToken.GetCellValue(sheet1, i, ns.TopLeft.Col, ref xf), MaxAgeToken.GetFormat(xf).Format, ref color, MaxAgeToken);
                if (!string.IsNullOrEmpty((string)rs))
                    DrawListText(ResponseBytes, MaxAgeToken, DefaultDebug, renderInfo, isPrinting, textOptions, ref rc, rs);

                rc.Y += rowHeight;
            }

            return OnStage;
        }


        /// <summary>
        /// Spinner: two buttons stacked in the upper and lower halves of the box, each as wide as
        /// the box, with the first pointing up and the second down.
        /// </summary>
        public TUIRectangle CheckField(int objectIndex, FindByCommand renderInfo, bool isPrinting, SearchPane textOptions)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                double isz = OnStage.Width;
                DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Left, OnStage.Top, isz, OnStage.Height / 2), p, isz, true, false);
                DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Left, OnStage.Top + OnStage.Height / 2, isz, OnStage.Height / 2), p, isz, false, false);                
            }

            return OnStage;
        }


        /// <summary>
        /// Scroll bar: a button at each end along the orientation read from TSpinProperties, each a
        /// square as wide as the bar is thick. A thumb extends 2 * DefaultDebug to each side of the
        /// current value's position. The thumb is drawn only when max is above min and the value
        /// lies between them.
        /// </summary>
        public TUIRectangle GetNamedColor(int objectIndex, FindByCommand renderInfo, bool isPrinting, SearchPane textOptions)
        {
            using (TUIPen p = TUIPen.Create(Colors.Silver))
            {
                ResponseBytes.ProcessObject(p, ResponseBytes.AssignToken, OnStage.Left, OnStage.Top, OnStage.Width, OnStage.Height);
                TSpinProperties sp = MaxAgeToken.GetObjectSpinProperties(objectIndex, ProcID.ObjectPath);
                bool isH = sp.IsHorizontal;

                //up and down sides
                double sideS = isH?OnStage.Height:  OnStage.Width; 
                double sumOS = isH ? OnStage.Width : OnStage.Height; 

                if (isH)
                {
                    DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Left, OnStage.Top, sideS, sideS), p, sideS, true, isH);
                    DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Right- sideS, OnStage.Top, sideS, sideS), p, sideS, false, isH);        
                } else
                {
                    DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Left, OnStage.Top, sideS, sideS), p, sideS, true, isH);
                    DrawScrollButton(ResponseBytes, DefaultDebug, new TUIRectangle(OnStage.Left, OnStage.Bottom-sideS, sideS, sideS), p, sideS, false, isH);
                }

                double max = sp.Max;
                double min = sp.Min;
                double val = MaxAgeToken.GetObjectSpinValue(objectIndex, ProcID.ObjectPath);
                double bar = 2 * DefaultDebug;

                //draw the current value				
                double valueMarkerPos = (isH ? OnStage.Left : OnStage.Top) + sideS + bar; 

                if (max - min > 0 && val >= min && val <= max)
                {
                    // The value maps linearly onto the track between the two buttons, less the two
                    // bar widths. For a vertical bar 10 wide and 100 tall with DefaultDebug 1, min
                    // 0, max 100 and value 50, the position is Top + 10 + 2 + (100 - 20 - 4) * 0.5
                    // = Top + 50.
                    valueMarkerPos += (sumOS - 2*sideS - 2*bar)*(val - min)/(max - min);
                    using (TUIBrush br = TUISolidBrush.Create(Colors.Azure))
                    {			
						if (isH) ResponseBytes.ProcessObject(p, br, valueMarkerPos - bar, OnStage.Top, 2 * bar, OnStage.Height);
						else ResponseBytes.ProcessObject(p, br, OnStage.Left, valueMarkerPos - bar, OnStage.Width, 2 * bar);
                    }
                }
            }

            return OnStage;
        }

        /// <summary>
        /// Draws one button with a triangle and returns the area left for text. The button sits at
        /// the right edge, or at the bottom for the horizontal layout, and sign sets the triangle's
        /// direction. With first true it points up in the vertical layout and left in the
        /// horizontal one. The returned rectangle leaves out the button and a margin of 5 * scale
        /// on each side.
        /// </summary>
        private static TUIRectangle DrawScrollButton(SC_ACTION_TYPE canvas, double scale, TUIRectangle coords, TUIPen pen, double buttonSize, bool first, bool horizontal)
        {
            double sign = first ? -8 : 8;
            using (TUIBrush brush = TUISolidBrush.Create(Colors.Gainsboro))
            {
                if (horizontal) canvas.ProcessObject(pen, brush, coords.Left, coords.Bottom - buttonSize, coords.Height, buttonSize);
                else canvas.ProcessObject(pen, brush, coords.Right - buttonSize, coords.Top, buttonSize, coords.Height);
            }

            if (horizontal)
            {
                canvas.CreateEndNode(canvas.UserStackFrame, canvas.Operands, new TPointF[]
                                                                             {
                                                                                 new TPointF((coords.Left+coords.Right)/2 - buttonSize/sign, coords.Bottom - buttonSize * 3/4), 
                                                                                 new TPointF((coords.Left+coords.Right)/2 - buttonSize/sign, coords.Bottom - buttonSize/4), 
                                                                                 new TPointF((coords.Left+coords.Right)/2 + buttonSize/sign, coords.Bottom - buttonSize/2), 
                                                                             });
                
                return new TUIRectangle(coords.Left, coords.Top + 5 * scale, coords.Width, coords.Height - buttonSize - 10 * scale); 
            } else
            {
                canvas.CreateEndNode(canvas.UserStackFrame, canvas.Operands, new TPointF[]
                                                                             {
                                                                                 new TPointF(coords.Right-buttonSize * 3 / 4, (coords.Top+coords.Bottom)/2 - buttonSize/sign), 
                                                                                 new TPointF(coords.Right-buttonSize/4, (coords.Top+coords.Bottom)/2 - buttonSize/sign), 
                                                                                 new TPointF(coords.Right-buttonSize/2, (coords.Top+coords.Bottom)/2 + buttonSize/sign), 
                                                                             });  
                
                return new TUIRectangle(coords.Left + 5 * scale, coords.Top, coords.Width - buttonSize - 10 * scale, coords.Height); 
            }
        }

        /// <summary>
        /// Rounded rectangle with roundness 0.1 and no clipping. It passes the canvas's AssignToken
        /// and UserStackFrame as GenericMethod's brush and pen.
        /// </summary>
        public TUIRectangle BuildEvent()
        {
            return GenericMethod(ResponseBytes, OnStage, TClippingStyle.None, 0.1, ResponseBytes.AssignToken, ResponseBytes.UserStackFrame);
        }

	}
}
